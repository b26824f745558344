/*
 * Hosts the static-variable editing grids of a fiscal form and keeps them in step with case
 * events. The constructor registers handlers for the static-variable Added event and for
 * Case_Changed, loads MctStaticVariablesViewModel, and builds the add-button drop-down unless one
 * already exists. When a variable is added, OnStatVarAdded activates its Label cell and sets
 * _inEdit; the next cell presenter initialization clears that flag and queues StartEditMode on the
 * all-variables grid. Per-record handlers pick field layouts and value editors by variable type,
 * and Dispose unregisters both handlers before detaching grid and pane behaviors.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.DockManager.Events;
using PRIVARA.Common;
using PRIVARA.Common.Events;
using PRIVARA.EventManager;
using PRIVARA.Utilities;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcFiscalControls.xaml
    /// </summary>
    public partial class UcFiscalControls : UserControl, IDisposableComponent, ISearchableComponent, ISearchableFormComponent, IFormBuilderComponent, IPhdComponent
    {
        #region Fields
        /// <summary>
        /// Delegates are kept in fields so that Dispose can pass the same instances to
        /// removeEventHandler.
        /// </summary>
        private System.Func<object, PhdEventArgs<string>, bool> _onStatVarAdded = null;
        private System.Func<object, PhdEventArgs<string>, bool> _onCaseChanged = null;
        private localEventCl _lclEvent = null;
        /// <summary>
        /// Set only by OnStatVarAdded and consumed by StatVarListInitializeCellValuePresenter, so
        /// editing starts at most once per added variable.
        /// </summary>
        private bool _inEdit;
        #endregion

        #region ctor
        public UcFiscalControls()
        {
            InitializeComponent();
            _lclEvent = new localEventCl();

            _onStatVarAdded = OnStatVarAdded;
            _lclEvent.addEventItem(PRIVARA.Common.Events.EventList.StaticVariables.Added, _onStatVarAdded);

            // The templates and their static variables are listed when the form opens, and again
            // for each case loaded while it is open.
            _onCaseChanged = OnCaseChanged;
            _lclEvent.addEventItem("Case_Changed", _onCaseChanged);
            MctStaticVariablesViewModel.Instance.Load();

            // A drop-down already assigned, for example from markup, is kept as is and the default
            // menu below is not built.
            if (AddStatVarButton.DropDown != null)
            {
                return;
            }

            // Each item's Command is a Binding by property name, so the commands resolve against
            // whatever DataContext the menu inherits at run time.
            var sender = new ContextMenu();

            var dtMenu = new MenuItem { Header = "Date" };
            dtMenu.SetValue(MenuItem.CommandProperty, new Binding("AddDateCommand"));
            sender.Items.Add(dtMenu);

            var numMenu = new MenuItem { Header = "Numeric" };
            numMenu.SetValue(MenuItem.CommandProperty, new Binding("AddNumericCommand"));
            sender.Items.Add(numMenu);

            var multiMenu = new MenuItem { Header = "Multi-Segment" };
            multiMenu.SetValue(MenuItem.CommandProperty, new Binding("AddMultiCommand"));
            sender.Items.Add(multiMenu);

            var modelMenu = new MenuItem { Header = "Model" };
            modelMenu.SetValue(MenuItem.CommandProperty, new Binding("AddModelCommand"));
            sender.Items.Add(modelMenu);

            AddStatVarButton.DropDown = sender;
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Handlers are removed before the event object is disposed, and the fields are nulled
        /// inside the guard, so a second Dispose call skips the event cleanup.
        /// </summary>
        public void Dispose()
        {
            if (_lclEvent != null)
            {
                _lclEvent.removeEventHandler(_onStatVarAdded);
                _lclEvent.removeEventHandler(_onCaseChanged);
                _lclEvent.Dispose();
                _lclEvent = null;
                _onStatVarAdded = null;
                _onCaseChanged = null;
            }

            Custom_Controls.DialogWindow.DetachBehaviors(AllStatVarDataGrid);
            Custom_Controls.DialogWindow.DetachBehaviors(AllTranchGrid);
            Custom_Controls.DialogWindow.DetachBehaviors(TabGroupPane);
        }
        #endregion

        #region IFormBuilderComponent
        /// <summary>
        /// Explicit implementation forwards to the control's own Template, so setting it through
        /// the interface replaces this UserControl's template.
        /// </summary>
        ControlTemplate IFormBuilderComponent.Template
        {
            get
            {
                return this.Template;
            }
            set
            {
                this.Template = value;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Commits any pending edit in all three grids so typed values reach their data items
        /// before the form loses focus.
        /// </summary>
        public void OnFormDeactivated()
        {
            AllStatVarDataGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndCommitRecord);
            AllTranchGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndCommitRecord);
            StatVarList.ExecuteCommand(DataPresenterCommands.EndEditModeAndCommitRecord);
        }
        #endregion

        #region ISearchableComponent Implementation
        /// <summary>
        /// Returns false when the content or a FilterTextBox among its visual descendants is
        /// missing; otherwise the result is whatever the filter box returns.
        /// </summary>
        public bool ActivateSearch()
        {
            if (StatVarContent == null)
            {
                return false;
            }

            FilterTextBox filter =  PHDWinWPFHelper.FindVisualChild<FilterTextBox>(StatVarContent);
            if (filter == null)
            {
                return false;
            }

            return filter.ActivateSearch();
        }
        #endregion

        #region Event Handlers
        private void ControlContentSizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// SingleNumeric and Date items share the Segments layout, while MultiNumeric uses
        /// MultiSegment. Any other type, or an item that is not a StaticVariableDeckCl, keeps the
        /// layout the grid would assign by default.
        /// </summary>
        private void XamGridGridAssigningFieldLayoutToItem(object sender, AssigningFieldLayoutToItemEventArgs e)
        {
            if (e.Item == null)
            {
                return;
            }

            var stat = e.Item as StaticVariableDeckCl;
            if (stat == null)
            {
                return;
            }

            if (stat.TypeOf == StaticVarTypeEnum.SingleNumeric)
            {
                e.FieldLayout = ((XamDataGrid)sender).FieldLayouts["Segments"];
            }
            if (stat.TypeOf == StaticVarTypeEnum.Date)
            {
                e.FieldLayout = ((XamDataGrid)sender).FieldLayouts["Segments"];
            }
            if (stat.TypeOf == StaticVarTypeEnum.MultiNumeric)
            {
                e.FieldLayout = ((XamDataGrid)sender).FieldLayouts["MultiSegment"];
            }
        }

        /// <summary>
        /// Group rows and data rows are expanded as they initialize. Data rows holding a
        /// StaticVariableDeckCl then get an EditValue editor chosen by type.
        /// </summary>
        private void IdListInitializeRecord(object sender, InitializeRecordEventArgs e)
        {
            var group = e.Record as GroupByRecord;
            if (group != null)
            {
                group.IsExpanded = true;
                return;
            }

            var data = e.Record as DataRecord;
            if (data == null)
            {
                return;
            }

            data.IsExpanded = true;

            var stat = data.DataItem as StaticVariableDeckCl;
            if (stat == null)
            {
                return;
            }

            // Also true when the record has no cells at all, so records without an EditValue field
            // return before the indexer below is used.
            if (data.Cells.All(x => x.Field.Name.ToString(System.Globalization.CultureInfo.InvariantCulture) != "EditValue"))
            {
                return;
            }

            Cell cell = data.Cells["EditValue"];
            if (cell == null)
            {
                return;
            }

            // Only SingleNumeric and Date get a custom editor; MultiNumeric and other types keep
            // the field's default editor.
            switch (stat.TypeOf)
            {
                    case StaticVarTypeEnum.SingleNumeric:
                    {
                        // Basing the new style on the resource keyed by the editor type keeps the
                        // application's default numeric editor look and adds only these setters.
                        var newStyle = new Style(typeof(Infragistics.Windows.Editors.XamNumericEditor),
                            (Style)FindResource(typeof(Infragistics.Windows.Editors.XamNumericEditor)));
                        // LostFocus means EditValue on the data item updates only when the editor
                        // loses focus, not on each keystroke.
                        var ph = new System.Windows.Data.Binding
                        {
                            Path = new PropertyPath("DataItem.EditValue"),
                            Mode = BindingMode.TwoWay,
                            UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
                        };
                        newStyle.Setters.Add(new Setter(Infragistics.Windows.Editors.ValueEditor.ValueProperty, ph));
                        newStyle.Setters.Add(new Setter(Infragistics.Windows.Editors.XamMaskedEditor.MaskProperty,
                            "{double:-9.8}"));
                        // Trailing fractional zeros are hidden, so a stored 2.5 is not padded out
                        // to the full fractional width of the mask.
                        newStyle.Setters.Add(new Setter(Infragistics.Windows.Editors.XamMaskedEditor.TrimFractionalZerosProperty, true));
                        newStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty,
                            HorizontalAlignment.Stretch));
                        newStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty,
                            HorizontalAlignment.Left));
                        cell.EditorStyle = newStyle;
                        cell.EditAsType = typeof(Double);
                        break;
                    }
                    case StaticVarTypeEnum.Date:
                    {
                        // Same pattern as the numeric case, based on the default date-time editor
                        // style.
                        var newStyle = new Style(typeof(Infragistics.Windows.Editors.XamDateTimeEditor),
                            (Style)FindResource(typeof(Infragistics.Windows.Editors.XamDateTimeEditor)));
                        var ph = new System.Windows.Data.Binding
                        {
                            Path = new PropertyPath("DataItem.EditValue"),
                            Mode = BindingMode.TwoWay,
                            UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
                        };
                        newStyle.Setters.Add(new Setter(Infragistics.Windows.Editors.ValueEditor.ValueProperty, ph));
                        // The edit mask uses two-digit month and day positions, while the display
                        // format below uses M/d, which drops leading zeros when the cell is not
                        // being edited.
                        newStyle.Setters.Add(new Setter(Infragistics.Windows.Editors.XamMaskedEditor.MaskProperty,
                            "mm/dd/yyyy"));
                        newStyle.Setters.Add(new Setter(Infragistics.Windows.Editors.ValueEditor.FormatProperty, "M/d/yyyy"));
                        newStyle.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty,
                            HorizontalAlignment.Stretch));
                        newStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty,
                            HorizontalAlignment.Left));
                        cell.EditorStyle = newStyle;
                        cell.EditAsType = typeof(DateTime);
                        break;
                    }
            }
        }

        /// <summary>
        /// ExpandAll with true also expands nested child records, not only the top level.
        /// </summary>
        private void ExpandMenuItemClick(object sender, RoutedEventArgs e)
        {
            if (StatVarList == null || StatVarList.Records.Count <= 0)
            {
                return;
            }
            StatVarList.Records.ExpandAll(true);
        }
        private void ContractMenuItemClick(object sender, RoutedEventArgs e)
        {
            StatVarList.Records.CollapseAll(true);
        }

        /// <summary>
        /// Every drag is cancelled, so the static-variable panes cannot be undocked or moved by the
        /// user.
        /// </summary>
        private void StatVarDockMgrPaneDragStarting(object sender, PaneDragStartingEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// Enter while editing moves to the cell below. Whenever a cell is active, StartEditMode is
        /// then issued for any key, so the grid stays in edit mode as the user moves.
        /// </summary>
        private void StatVarListPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var grd = (XamDataGrid) sender;
            if (grd.ActiveCell == null)
            {
                return;
            }
            if (e.Key == Key.Return && grd.ActiveCell.IsInEditMode)
            {
                grd.ExecuteCommand(DataPresenterCommands.CellBelow);
            }
            grd.ExecuteCommand(DataPresenterCommands.StartEditMode);

            // Marks F2 handled so it stops there after edit mode has already been started above.
            if (e.Key == Key.F2)
            {
                e.Handled = true;
            }
        }
        private void StatVarListInitializeCellValuePresenter(object sender, InitializeCellValuePresenterEventArgs e)
        {
            if (!_inEdit)
            {
                return;
            }

            _inEdit = false;
            // Deferred through the dispatcher so StartEditMode runs after the presenter
            // initialization that raised this event has finished.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                AllStatVarDataGrid.ExecuteCommand(DataPresenterCommands.StartEditMode);
            }));
        }
        /// <summary>
        /// Loads after the fiscal models have selected the new case's applied model (queued at
        /// Normal priority by their own Case_Changed handler), so the list follows that selection.
        /// </summary>
        private bool OnCaseChanged(object sender, PhdEventArgs<string> ea)
        {
            // Background ranks below Normal in the dispatcher queue, so this Load runs after those
            // Normal-priority items.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => MctStaticVariablesViewModel.Instance.Load()));
            return false;
        }

        /// <summary>
        /// Selects a newly added CorpStaticVariableCl in the all-variables grid and arms _inEdit.
        /// Other data, or a cell already in edit mode, leaves the grid untouched.
        /// </summary>
        private bool OnStatVarAdded(object sender, PhdEventArgs<string> ea)
        {
            // If we're editing a stat var, don't try to select it.
            if (!(ea.Data is CorpStaticVariableCl) || 
                (AllStatVarDataGrid.ActiveCell != null && AllStatVarDataGrid.ActiveCell.IsInEditMode))
            {
                return false;
            }

            // Passing true searches nested records as well; null means the item is not shown in
            // this grid and nothing is selected.
            DataRecord record = AllStatVarDataGrid.GetRecordFromDataItem(ea.Data,true);
            if (record == null)
            {
                return false;
            }

            AllStatVarDataGrid.ActiveRecord = record;
            // The Label cell is made active so that the deferred StartEditMode edits the new
            // variable's label first.
            AllStatVarDataGrid.ActiveCell = record.Cells["Label"];
            AllStatVarDataGrid.BringDataItemIntoView(ea.Data, true);

            // Set _inEdit so that we only attempt to start editing the new item
            // if we've just added the new stat var and we're not simply selecting
            // the stat var that is active in the grid
            _inEdit = true;
            return false;
        }
        #endregion
    }
}
