/*
 * Drives a grid of static variables whose value column takes a different editor for each
 * variable's type. When the grid assigns a layout, multi-numeric variables get the MultiSegment
 * layout and all others get Segments. When a record is initialized, GenerateStyle builds a
 * numeric, date or read-only text editor style for its EditValue cell, and group and data records
 * are expanded if the shared view model's AllExpanded flag is set. Key handling starts inline
 * editing on the active cell, Dispose removes the grid's attached behaviors and custom cell
 * styles, and deactivation discards any pending edit.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;
using System.Windows.Data;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    #region StandardUserInterface UcStaticVariableEditor

    public partial class UcStaticVariableEditor : IFormBuilderComponent
    {
        public UcStaticVariableEditor()
        {
            InitializeComponent();
        }

        public void Dispose()
        {
            DialogWindow.DetachBehaviors(StatVarList);
            DialogWindow.RemoveCustomCellValuePresenterStyles(StatVarList);
        }

        [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.ToLower", Justification = "Ignoring because this is an enum.")]
        public void OnFormDeactivated()
        {
            // Leaving the form ends editing without committing, so a half-typed value is dropped
            // rather than written to the bound item.
            StatVarList.ExecuteCommand(DataPresenterCommands.EndEditModeAndDiscardChanges);
        }

        #region StatVarList Events

        #region Style Generation
        /// <summary>
        /// Maps a type code to a fresh editor style based on that editor's default style, found by
        /// its type key: "1" gives numeric, "2" gives date and "3" gives text. Any other code
        /// returns an empty Style with no target type or setters.
        /// </summary>
        private Style GenerateStyle(string staticVarType)
        {
            var tbEditStyle = new Style();

            switch (staticVarType)
            {
                case "1":
                {
                    tbEditStyle = new Style(typeof(XamNumericEditor), (Style)FindResource(typeof(XamNumericEditor)));
                    // The two-way binding writes the edited value back to the item's EditValue
                    // when the editor loses focus.
                    var bind12 = new Binding
                    {
                        Path = new PropertyPath("DataItem.EditValue"),
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
                    };

                    var setter12 = new Setter(ValueEditor.ValueProperty, bind12);
                    tbEditStyle.Setters.Add(setter12);
                    var setter13 = new Setter(XamMaskedEditor.MaskProperty, "{double:-9.8}");
                    tbEditStyle.Setters.Add(setter13);
                    var setter14 = new Setter(XamMaskedEditor.TrimFractionalZerosProperty, true);
                    tbEditStyle.Setters.Add(setter14);
                    var setter15 = new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Left);
                    tbEditStyle.Setters.Add(setter15);
                    break;
                }
                case "2":
                {
                    tbEditStyle = new Style(typeof(XamDateTimeEditor), (Style)FindResource(typeof(XamDateTimeEditor)));
                    var bind12 = new Binding
                    {
                        Path = new PropertyPath("DataItem.EditValue"),
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
                    };

                    var setter12 = new Setter(ValueEditor.ValueProperty, bind12);
                    tbEditStyle.Setters.Add(setter12);

                    var setter13 = new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Left);
                    tbEditStyle.Setters.Add(setter13);
                    var setter18 = new Setter(PaddingProperty, new Thickness(4.0, 0.0, 4.0, 0.0));
                    tbEditStyle.Setters.Add(setter18);

                    // The mask shapes what can be typed, while the format controls how the stored
                    // date is shown outside edit mode.
                    var setter15 = new Setter(XamMaskedEditor.MaskProperty, "mm/dd/yyyy");
                    tbEditStyle.Setters.Add(setter15);

                    var setter16 = new Setter(ValueEditor.FormatProperty, "M/d/yyyy");
                    tbEditStyle.Setters.Add(setter16);
                    break;
                }
                case "3":
                {
                    tbEditStyle = new Style(typeof(XamTextEditor), (Style)FindResource(typeof(XamTextEditor)));
                    // Because this binding to DisplayValue is one-way, text typed here is not
                    // written back to the item through it, and the cell only shows the model's
                    // display text.
                    var bind12 = new Binding
                    {
                        Path = new PropertyPath("DataItem.DisplayValue"),
                        Mode = BindingMode.OneWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
                    };

                    var setter12 = new Setter(ValueEditor.ValueProperty, bind12);
                    tbEditStyle.Setters.Add(setter12);

                    var setter13 = new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Left);
                    tbEditStyle.Setters.Add(setter13);
                    var setter18 = new Setter(PaddingProperty, new Thickness(4.0, 0.0, 4.0, 0.0));
                    tbEditStyle.Setters.Add(setter18);
                    break;
                }
            }
            return tbEditStyle;
        }
        #endregion Style Generation

        /// <summary>
        /// Enables inline edit mode on enter if data grid in edit mode
        /// </summary>
        /// <param name="sender">data grid that raised the event</param>
        /// <param name="e">event args for the event</param>
        private void StatVarListPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var dataGridIn = sender as XamDataGrid;

            // Nothing happens unless the sender is a grid with an active cell.
            if (dataGridIn?.ActiveCell == null)
                return;

            // Return while a cell is being edited first moves to the cell below, so the
            // StartEditMode that follows opens editing there. Any other key, or Return outside
            // edit mode, starts editing in the current cell.
            if (e.Key == Key.Return && dataGridIn.ActiveCell.IsInEditMode)
                dataGridIn.ExecuteCommand(DataPresenterCommands.CellBelow);

            dataGridIn.ExecuteCommand(DataPresenterCommands.StartEditMode);
            // F2 is marked handled so the grid does not process it again after edit mode has
            // already been started.
            if (e.Key == Key.F2)
                e.Handled = true;
        }

        private void XamGridGridAssigningFieldLayoutToItem(object sender, AssigningFieldLayoutToItemEventArgs e)
        {
            // Items that are not static variables keep whichever layout the grid would otherwise
            // choose.
            if (!(e.Item is StaticVariableDeckCl staticVar)) return;
            switch (staticVar.TypeOf)
            {
                case StaticVarTypeEnum.MultiNumeric:
                    e.FieldLayout = ((XamDataGrid)sender).FieldLayouts["MultiSegment"];
                    break;

                default:
                    e.FieldLayout = ((XamDataGrid)sender).FieldLayouts["Segments"];
                    break;
            }
        }

        private void IdListInitializeRecord(object sender, InitializeRecordEventArgs e)
        {
            // Group-by rows only need expanding, since they have no value cell to style.
            var groupByRecord = e.Record as GroupByRecord;
            if (groupByRecord != null)
            {
                if (MctStaticVariablesViewModel.Instance.AllExpanded)
                {
                    groupByRecord.IsExpanded = true;
                }
                return;
            }

            if (!(e.Record is DataRecord))
                return;
            var dataRecord = (DataRecord)e.Record;
            var sType = dataRecord.DataItem as StaticVariableDeckCl;
            if (sType == null)
                return;
            // Checks for an EditValue field before using the cell indexer, so records in a layout
            // without that column are left alone.
            bool noMatchet=dataRecord.Cells.All(x => x.Field.Name.ToString(CultureInfo.InvariantCulture)!="EditValue");
            if (noMatchet)
                return;

            var editCell = dataRecord.Cells["EditValue"];
            if (editCell == null)
                return;

            
            // SingleNumeric edits as double, Date as DateTime and Model as string; MultiNumeric
            // and any other type keep the layout's default editor.
            switch (sType.TypeOf)
            {
                case StaticVarTypeEnum.SingleNumeric:
                    editCell.EditorStyle = GenerateStyle("1");
                    editCell.EditAsType = typeof(double);
                    break;

                case StaticVarTypeEnum.Date:

                    editCell.EditorStyle = GenerateStyle("2");
                    editCell.EditAsType = typeof(DateTime);
                    break;

                case StaticVarTypeEnum.Model:

                    editCell.EditorStyle = GenerateStyle("3");
                    editCell.EditAsType = typeof(string);
                    break;
            }

            // Data records are expanded last, after styling, and only when the view model's
            // AllExpanded flag is set; otherwise their expansion state is left unchanged.
            if (MctStaticVariablesViewModel.Instance.AllExpanded)
            {
                dataRecord.IsExpanded = true;
            }
        }

        #endregion StatVarList Events

    }
    #endregion StandardUserInterface

}
