using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;
using PRIVARA.Common;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.GridEditor;
using PRIVARA.ViewModels.IncRec;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcIncrementalCreationForm.xaml
    /// </summary>
    public partial class UcIncrementalCreationForm : ISearchableFormComponent
    {
        /// <summary>
        /// The view model is a shared singleton, so every instance of this control works on the
        /// same state; Dispose below disposes that shared instance.
        /// </summary>
        private readonly IncrementalCreationFormVM _vm = IncrementalCreationFormVM.Instance;

        public UcIncrementalCreationForm()
        {
            InitializeComponent();
            // The view model is initialized before it becomes the DataContext so bindings resolve
            // against prepared data.
            _vm.InitializeViewModel();
            
            DataContext = _vm;
            
            //Add the converters for copy to clipboard - done in code since they refer to a cell delegate func
            DataGridClipboardHelper.AddCustomCellTypeConverter(IncrementalsDataGrid, "Classification", GridEditorDataHelper.CopyCellDataForClipboard, ValidateCellPaste);
            DataGridClipboardHelper.AddCustomCellTypeConverter(IncrementalsDataGrid, "Category", GridEditorDataHelper.CopyCellDataForClipboard, ValidateCellPaste);
            DataGridClipboardHelper.AddCustomCellTypeConverter(IncrementalsDataGrid, "Subcategory", GridEditorDataHelper.CopyCellDataForClipboard, ValidateCellPaste);
        }

        public void Dispose()
        {
            // Converters are removed before the view model is disposed so no clipboard callback
            // can reach a disposed view model.
            DataGridClipboardHelper.RemoveCustomCellTypeConverters(IncrementalsDataGrid);
            _vm.Dispose();
            DataContext = null;
        }

        #region ISearchableFormComponent

        public void OnFormDeactivated()
        {
        }

        public bool ActivateSearch()
        {
            return SearchBox.ActivateSearch();
        }

        #endregion

        #region XamDataGrid

        private void IncrementalsDataGrid_AssigningFieldLayoutToItem(object sender, Infragistics.Windows.DataPresenter.Events.AssigningFieldLayoutToItemEventArgs e)
        {
            // Top-level records keep the layout chosen by the XAML; only nested records are
            // reassigned here.
            if (e.ParentExpandableFieldRecord == null)
                return;

            var dummyLayout = IncrementalsDataGrid.FieldLayouts["ChildIncremental"];
            if (dummyLayout == null)
                return;

            var nestingDepth = e.ParentExpandableFieldRecord.NestingDepth;
            const int minimumNestingDepth = 2;
            // Depths 1 and 2 share the XAML child layout unchanged, so generated layouts exist
            // only from depth 3 upward.
            if (nestingDepth <= minimumNestingDepth)
            {
                //use the same field layout for the second level.  There are no more children and they don't need to indent
                e.FieldLayout = dummyLayout;
                return;
            }

            //for each additional level we need to subtract 10px from the Casename width so the rows align with the top levels while still filling the screen
            //It is necessary to create a new field layout ouside of the xaml to programmatically tweak the widths
            var newKey = "ChildIncrementals" + nestingDepth;
            // Layouts are cached by depth key, so each depth is built once and reused for every
            // record at that depth.
            if (IncrementalsDataGrid.FieldLayouts.Exists(newKey))
            {
                e.FieldLayout = IncrementalsDataGrid.FieldLayouts[newKey];
                return;
            }

            var newFieldLayout = CopyFieldLayout(dummyLayout, newKey, nestingDepth);
            IncrementalsDataGrid.FieldLayouts.Add(newFieldLayout);
            e.FieldLayout = newFieldLayout;
        }

        /// <summary>
        /// Builds a copy of the child layout under a new key, carrying over per-field sizing,
        /// editing, style and click settings, and narrowing only the Casename column.
        /// </summary>
        private FieldLayout CopyFieldLayout(FieldLayout defaultChildLayout, string key, int nestingDepth)
        {
            var retval = new FieldLayout() {Key = key };
            retval.Settings.LabelLocation = LabelLocation.SeparateHeader;

            //copy over the fields to the new field layout
            foreach (var field in defaultChildLayout.Fields)
            {
                var newField = new Field(field.Name, field.Label)
                {
                    Width = field.Width, 
                    FixedLocation = field.FixedLocation, 
                    BindingType = field.BindingType, 
                    AllowResize = field.AllowResize
                };
                newField.Settings.AllowEdit = field.Settings.AllowEdit;
                newField.Settings.AllowResize = field.Settings.AllowResize;
                newField.Settings.EditorStyle = field.Settings.EditorStyle;
                newField.Settings.CellValuePresenterStyle = field.Settings.CellValuePresenterStyle;
                newField.Settings.CellClickAction = field.Settings.CellClickAction;

                if (field.Name == "Casename")
                {
                    //subtract 10px for each nesting depth unless it's the first level
                    newField.Width = nestingDepth == 1 ? new FieldLength(327) : new FieldLength(327 - 10 * ((nestingDepth - 1) / 2));
                }

                retval.FieldItems.Add(newField);
            }
            return retval;
        }

        private void OnIncrementalsDataGridEditModeStarted(object sender, EditModeStartedEventArgs e)
        {
            if (e.Editor is not XamComboEditor) return;
            var editor = (XamComboEditor) e.Editor;

            // Marking the event handled when the combo cannot be edited stops the dropdown from
            // being forced open below.
            if (editor.IsReadOnly || !editor.IsEnabled)
            {
                e.Handled = true;
                return;
            }

            try
            {
                // An empty combo starts on its first item so the dropdown never opens with no
                // selection.
                if (editor.Value == null || editor.Value == DBNull.Value)
                {
                    editor.SelectedIndex = 0;
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                // ReSharper disable once AsyncVoidLambda
                Dispatcher.BeginInvoke(new Action(() => { editor.IsDropDownOpen = true; }));
            }
        }

        private void OnIncrementalsDataGridEditModeStarting(object sender, EditModeStartingEventArgs e)
        {
            if (e.Editor is not XamComboEditor) return;

            // ReSharper disable once ConvertIfStatementToSwitchStatement
            if (e.Editor.IsReadOnly || !e.Editor.IsEnabled)
            {
                // Cancelling here keeps read-only or disabled combo cells from entering edit mode
                // at all.
                e.Cancel = true;
            }
        }

        #region Copy & Paste

        /// <summary>
        /// Returning null for a missing cell or view model blocks the paste; returning the current
        /// value when not editable leaves the cell unchanged.
        /// </summary>
        private object ValidateCellPaste(Cell cell, object newValue)
        {
            //Always make sure that no invalid cells are updated if using the clipboard.  (CELL_1A for instance is used for input of number of hours)
            if (cell == null || _vm == null)
                return null;

            if (!_vm.IsEditable)
            {
                return cell.Value;
            }

            return newValue;
        }

        #endregion //Copy & Paste

        #endregion
    }
}
