/*
 * Picks the grid field layout for each IncRecDataRowViewModel record as the grid assigns layouts.
 * Top-level records and records with LinkLevel 3 get the ParentCases layout, and records nested up
 * to depth 2 get ChildCases. Deeper records get a per-depth copy of ChildCases, which is built the
 * first time it is needed and added to the grid's FieldLayouts so that later records at the same
 * depth reuse it.
 */
using System.Windows;
using System.Windows.Interactivity;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.ViewModels.IncRec;

namespace PRIVARA.Behaviors.IncRec
{
    public class IncRecLayoutAssignmentBehavior: Behavior<XamDataGrid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.AssigningFieldLayoutToItem += AssociatedObject_AssigningFieldLayoutToItem;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.AssigningFieldLayoutToItem -= AssociatedObject_AssigningFieldLayoutToItem;
        }

		private void AssociatedObject_AssigningFieldLayoutToItem(object sender, AssigningFieldLayoutToItemEventArgs e)
        {
            // Other item types keep whatever layout the grid would assign.
            var rowViewModel = e.Item as IncRecDataRowViewModel;

            if (rowViewModel == null)
            {
                return;
            }

            // This branch sets the layout without marking the event handled.
            if(rowViewModel.LinkLevel == 3 || e.ParentExpandableFieldRecord == null)
            {
                e.FieldLayout = AssociatedObject.FieldLayouts["ParentCases"];
                return;
            }

            var defaultChildLayout = AssociatedObject.FieldLayouts["ChildCases"];
            // Without a ChildCases layout no copy can be made, so the grid's own choice stands.
            if (defaultChildLayout == null)
            {
                return;
            }

            var nestingDepth = e.ParentExpandableFieldRecord.NestingDepth;

            if (nestingDepth <= 2)
            {
                e.FieldLayout = defaultChildLayout;
            }
            else
            {
                // For example, a parent nesting depth of 3 looks for, or creates, the layout keyed
                // ChildCases3.
                var fieldLayoutName = "ChildCases" + nestingDepth.ToString();

                if (AssociatedObject.FieldLayouts.Exists(fieldLayoutName))
                {
                    e.FieldLayout = AssociatedObject.FieldLayouts[fieldLayoutName];
                }
                else
                {
                    var fl = CopyFieldLayout(defaultChildLayout, fieldLayoutName, nestingDepth);
                    AssociatedObject.FieldLayouts.Add(fl);
                    e.FieldLayout = fl;
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Builds a new layout keyed by key, with headers in a separate row. It holds one field for
        /// each field of the default child layout, copying names, labels, widths, fixed location,
        /// binding type, resize, edit, click action and cell style settings. Template fields are
        /// rebuilt as TemplateFields that share the same display and edit templates.
        /// </summary>
        private FieldLayout CopyFieldLayout(FieldLayout defaultChildLayout, string key, int nestingDepth)
        {
            var flNew = new FieldLayout()
            {
                Key = key,
            };

            flNew.Settings.LabelLocation = LabelLocation.SeparateHeader;

            foreach (var fieldDefault in defaultChildLayout.Fields)
            {
                Field newField;

                if (fieldDefault is TemplateField)
                {
                    var original = (TemplateField)fieldDefault;
                    var newTemplateField = new TemplateField()
                    {
                        EditTemplate = original.EditTemplate,
                        DisplayTemplate = original.DisplayTemplate,
                    };

                    newTemplateField.AllowResize = original.AllowResize;
                    newTemplateField.AllowEdit = original.AllowEdit;

                    newField = newTemplateField;
                }
                else
                {
                    newField = new Field();
                }

                newField.Name = fieldDefault.Name;
                newField.Label = fieldDefault.Label;
                newField.Width = fieldDefault.Width;
                newField.FixedLocation = fieldDefault.FixedLocation;
                newField.BindingType = fieldDefault.BindingType;
                newField.AllowResize = fieldDefault.AllowResize;
                newField.Settings.AllowEdit = fieldDefault.Settings.AllowEdit;
                newField.Settings.CellMinWidth = fieldDefault.Settings.CellMinWidth;
                newField.Settings.CellMaxWidth = fieldDefault.Settings.CellMaxWidth;
                newField.Settings.AllowResize = fieldDefault.Settings.AllowResize;
                newField.Settings.CellValuePresenterStyle = fieldDefault.Settings.CellValuePresenterStyle;
                newField.Settings.CellClickAction = fieldDefault.Settings.CellClickAction;

                // CaseName narrows by 10 for every two levels past the first. Depth 3 gives 340 -
                // 10 * (2 / 2) = 330, depth 4 also gives 330 through integer division, and depth 5
                // gives 320.
                if (fieldDefault.Name == "CaseName")
                {
                    newField.Width = new FieldLength(nestingDepth == 1 ? 340 : 340 - (10 * ((nestingDepth - 1) / 2)));
                }

                flNew.FieldItems.Add(newField);
            }

            return flNew;
        }
    }
}
