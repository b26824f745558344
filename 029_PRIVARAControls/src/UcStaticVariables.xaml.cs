/*
 * Code-behind for a WPF user control that lists static variables in two Infragistics data grids,
 * AllStatVarDataGrid and StatVarList, and adds new ones through a drop-down menu whose items bind
 * to commands by name. The constructor subscribes to the static-variable Added event through a
 * local event object. When that event carries a CorpStaticVariableCl, the grid activates the new
 * record's Label cell and opens it for editing. As each record initializes, the EditValue cell
 * gets a numeric or date editor chosen by the variable's type. Dispose unsubscribes and releases
 * the event object, and OnFormDeactivated commits edits still in progress.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.DockManager.Events;
using PRIVARA.Common;
using PRIVARA.Common.Events;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.ViewModels;
using PRIVARA.EventManager;
using PRIVARA.Utilities;

namespace PRIVARA.Controls
{
    public partial class UcStaticVariables : ISearchableFormComponent
    {
        /// <summary>
        /// Held in a field so Dispose can pass this same registered delegate to removeEventHandler
        /// and then clear it.
        /// </summary>
        private Func<object, PhdEventArgs<string>, bool> _onStatVarAdded;
        private localEventCl _lclEvent;

        public UcStaticVariables()
        {
            InitializeComponent();
            _lclEvent = new localEventCl();
            _onStatVarAdded = OnStatVarAdded;
            _lclEvent.addEventItem(EventList.StaticVariables.Added, _onStatVarAdded);

            // The menu is built only when no drop-down exists yet; each binding has just a path,
            // so the command is looked up by that name on the menu item's DataContext.
            if (AddStatVarButton.DropDown == null)
            {
                var newContMenu = new ContextMenu();

                var dateMenuItem = new MenuItem { Header = "Date" };
                dateMenuItem.SetValue(MenuItem.CommandProperty, new Binding("AddDateCommand"));
                newContMenu.Items.Add(dateMenuItem);

                var numMenuItem = new MenuItem { Header = "Numeric" };
                numMenuItem.SetValue(MenuItem.CommandProperty, new Binding("AddNumericCommand"));
                newContMenu.Items.Add(numMenuItem);

                var multiMenuItem = new MenuItem { Header = "Multi-Segment" };
                multiMenuItem.SetValue(MenuItem.CommandProperty, new Binding("AddMultiCommand"));
                newContMenu.Items.Add(multiMenuItem);

                var modelMenuItem = new MenuItem { Header = "Model" };
                modelMenuItem.SetValue(MenuItem.CommandProperty, new Binding("AddModelCommand"));
                newContMenu.Items.Add(modelMenuItem);

                AddStatVarButton.DropDown = newContMenu;
            }
        }

        public void Dispose()
        {
            DialogWindow.DetachBehaviors(AllStatVarDataGrid);
            DialogWindow.DetachBehaviors(TabGroupPane);
            // After the first call the event object is null, so a repeat call skips unsubscribing,
            // although DetachBehaviors still runs each time.
            if (_lclEvent != null)
            {
                _lclEvent.removeEventHandler(_onStatVarAdded);
                _lclEvent.Dispose();
                _lclEvent = null;
                _onStatVarAdded = null;
            }
        }

        /// <summary>
        /// Commits any open cell edit in both grids, so typed values reach their data items before
        /// the form loses activation.
        /// </summary>
        public void OnFormDeactivated()
        {
            AllStatVarDataGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndCommitRecord);
            StatVarList.ExecuteCommand(DataPresenterCommands.EndEditModeAndCommitRecord);
        }

        /// <summary>
        /// Returns true only when a FilterTextBox is found under StatVarContent and its own
        /// ActivateSearch returns true.
        /// </summary>
        public bool ActivateSearch()
        {
            if (StatVarContent != null)
            {
                var foundFilter = StatVarContent.FindVisualChild<FilterTextBox>();
                if (foundFilter != null)
                    return foundFilter.ActivateSearch();
            }
            return false;
        }

        #region Event Handlers
        private void ControlContentSizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Date and SingleNumeric share the "Segments" layout and MultiNumeric uses "MultiSegment";
        /// any other type, or an item that is not a StaticVariableDeckCl, keeps whatever layout the
        /// grid assigned.
        /// </summary>
        private void XamGridGridAssigningFieldLayoutToItem(object sender, AssigningFieldLayoutToItemEventArgs e)
        {
            if (e.Item == null)
                return;
            var statVar = e.Item as StaticVariableDeckCl;
            if (statVar == null)
                return;

            if (statVar.TypeOf == StaticVarTypeEnum.Date)
                e.FieldLayout = ((XamDataGrid)sender).FieldLayouts["Segments"];

            if (statVar.TypeOf == StaticVarTypeEnum.SingleNumeric)
                e.FieldLayout = ((XamDataGrid)sender).FieldLayouts["Segments"];

            if (statVar.TypeOf == StaticVarTypeEnum.MultiNumeric)
                e.FieldLayout = ((XamDataGrid)sender).FieldLayouts["MultiSegment"];
        }

        private void IdListInitializeRecord(object sender, InitializeRecordEventArgs e)
        {
            // Group-by rows are expanded and then skipped, since only data records carry an
            // EditValue cell.
            var grpRec = e.Record as GroupByRecord;
            if (grpRec != null)
            {
                grpRec.IsExpanded = true;
                return;
            }

            var record = e.Record as DataRecord;
            if (record == null) 
                return;

            // Expand record
            record.IsExpanded = true;

            var selView = record.DataItem as StaticVariableDeckCl;
            if (selView == null) 
                return;

            // Records whose layout has no EditValue field are left alone, so the cell lookup below
            // only runs when that field exists.
            if (record.Cells.All(x =>
                        x.Field.Name.ToString(CultureInfo.InvariantCulture) != "EditValue"))
                return;

            // Set the editor for the value cell by the variable's type
            var eVal = record.Cells["EditValue"];
            if (eVal == null)
                return;

            // Types other than SingleNumeric and Date keep the grid's default editor for
            // EditValue.
            switch (selView.TypeOf)
            {
                case StaticVarTypeEnum.SingleNumeric:
                    // Based on the resource style for the numeric editor, so its look is kept and
                    // only the setters below are added.
                    var sStyle = new Style(typeof(Infragistics.Windows.Editors.XamNumericEditor),
                        (Style)FindResource(typeof(Infragistics.Windows.Editors.XamNumericEditor)));
                    // Reaches the variable's EditValue through DataItem; with LostFocus the source
                    // is updated only when the editor loses focus, not on each keystroke.
                    var viewBinding = new Binding
                    {
                        Path = new PropertyPath("DataItem.EditValue"),
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
                    };

                    sStyle.Setters.Add(new Setter(Infragistics.Windows.Editors.XamNumericEditor.ValueProperty, viewBinding));
                    // This Infragistics mask accepts a sign, up to 9 integer digits and 8
                    // fractional digits; trimming zeros shows 1.5 rather than 1.50000000.
                    sStyle.Setters.Add(new Setter(Infragistics.Windows.Editors.XamNumericEditor.MaskProperty,
                        "{double:-9.8}"));
                    sStyle.Setters.Add(new Setter(Infragistics.Windows.Editors.XamNumericEditor.TrimFractionalZerosProperty,
                        true));
                    sStyle.Setters.Add(new Setter(Infragistics.Windows.Editors.XamNumericEditor.HorizontalAlignmentProperty,
                        HorizontalAlignment.Stretch));
                    sStyle.Setters.Add(new Setter(Infragistics.Windows.Editors.XamNumericEditor.HorizontalContentAlignmentProperty,
                        HorizontalAlignment.Left));
                    eVal.EditorStyle = sStyle;
                    eVal.EditAsType = typeof(double);
                    break;
                case StaticVarTypeEnum.Date:
                    var dtStyle = new Style(typeof(Infragistics.Windows.Editors.XamDateTimeEditor),
                        (Style)FindResource(typeof(Infragistics.Windows.Editors.XamDateTimeEditor)));
                    var dtViewBinding = new Binding
                    {
                        Path = new PropertyPath("DataItem.EditValue"),
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
                    };

                    dtStyle.Setters.Add(new Setter(Infragistics.Windows.Editors.XamDateTimeEditor.ValueProperty, dtViewBinding));
                    dtStyle.Setters.Add(new Setter(Infragistics.Windows.Editors.XamDateTimeEditor.HorizontalAlignmentProperty,
                        HorizontalAlignment.Stretch));
                    dtStyle.Setters.Add(new Setter(Infragistics.Windows.Editors.XamDateTimeEditor.HorizontalContentAlignmentProperty,
                        HorizontalAlignment.Left));
                    dtStyle.Setters.Add(new Setter(Control.PaddingProperty, new Thickness(4, 0, 4, 0)));
                    // The mask governs typed input with two-digit month and day, while the format
                    // governs display and drops leading zeros.
                    dtStyle.Setters.Add(new Setter(Infragistics.Windows.Editors.XamDateTimeEditor.MaskProperty, "mm/dd/yyyy"));
                    dtStyle.Setters.Add(new Setter(Infragistics.Windows.Editors.XamDateTimeEditor.FormatProperty, "M/d/yyyy"));
                    eVal.EditorStyle = dtStyle;
                    eVal.EditAsType = typeof(DateTime);
                    break;
            }
        }

        private void ExpandMenuItemClick(object sender, RoutedEventArgs e)
        {
            // Does nothing when the grid is missing or has no records; the true argument expands
            // nested records as well.
            if (StatVarList == null || StatVarList.Records.Count <= 0)
                return;
            StatVarList.Records.ExpandAll(true);
        }

        private void ContractMenuItemClick(object sender, RoutedEventArgs e)
        {
            StatVarList.Records.CollapseAll(true);
        }


        #endregion

        private void StatVarDockMgrPaneDragStarting(object sender, PaneDragStartingEventArgs e)
        {
            // Cancelling every drag start keeps the pane fixed in place.
            e.Cancel = true;
        }

        private void StatVarListPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var grd = (XamDataGrid)sender;
            if (grd.ActiveCell == null)
                return;

            // Return during an edit moves to the cell below, and the StartEditMode that follows
            // opens that cell, so Return steps down a column while editing.
            if (e.Key == Key.Return && grd.ActiveCell.IsInEditMode)
                grd.ExecuteCommand(DataPresenterCommands.CellBelow);

            // Make f2 go immediately into an edit cell mode
            grd.ExecuteCommand(DataPresenterCommands.StartEditMode);

            // Eat f2 as it does something else
            if (e.Key == Key.F2)
                e.Handled = true;
        }

        /// <summary>
        /// Returns false on every path. Non-CorpStaticVariableCl payloads are ignored, and focus is
        /// never taken from a cell the user is editing.
        /// </summary>
        private bool OnStatVarAdded(object sender, PhdEventArgs<string> ea)
        {
            if (!(ea.Data is CorpStaticVariableCl)) return false;

            // Only move focus when a cell is not being edited
            if (AllStatVarDataGrid.ActiveCell != null && AllStatVarDataGrid.ActiveCell.IsInEditMode)
                return false;

            AllStatVarDataGrid.Focus();

            // Create record in xamDataGrid
            var newRecord = AllStatVarDataGrid.GetRecordFromDataItem(ea.Data, true) as DataRecord;
            if (newRecord == null)
                return false;

            AllStatVarDataGrid.ActiveRecord = newRecord;
            // Activating the Label cell, scrolling the item into view and then starting edit mode
            // lets the user type the new variable's label at once.
            AllStatVarDataGrid.ActiveCell = newRecord.Cells["Label"];
            AllStatVarDataGrid.BringDataItemIntoView(ea.Data, true);
            AllStatVarDataGrid.ExecuteCommand(DataPresenterCommands.StartEditMode);

            return false;
        }
    }
}
