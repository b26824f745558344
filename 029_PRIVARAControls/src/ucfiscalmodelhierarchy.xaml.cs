/*
 * Shows the child fiscal models of the shared FiscalModelsClassViewModel instance in a
 * XamDataGrid, and adapts a side pane and header label to the view model's selected tab. The
 * constructor subscribes four handlers to named application events through a localEventCl. It also
 * binds SelectedTab and the grid's DataContext and DataSource to the singleton. A SelectedTab
 * change, seen through a DependencyPropertyDescriptor, recomputes the visibility properties and
 * the label and resizes the side column. Case and check events commit, discard or refresh grid
 * edits. The mouse and InitializeRecord handlers share lastClicked so that a record whose
 * expansion indicator was clicked is skipped once by auto-expansion; Dispose undoes the
 * subscriptions.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using PRIVARA.ViewModels;
using PRIVARA.EventManager;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.Common;
using System.ComponentModel;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Utilities;
using PRIVARA.Resources.Properties;
using PRIVARA.Controls.Custom_Controls;

namespace PRIVARA.Controls
{
    public partial class UcFiscalModelHierarchy : FormBuilderClass, ISearchableComponent, INotifyPropertyChanged
    {
        /// <summary>
        /// Handler delegates are held in fields so the instances registered with _lclEvent stay
        /// referenced while the control is subscribed.
        /// </summary>
        private Func<object, PhdEventArgs<string>, bool> _onCaseChanging;
        private Func<object, PhdEventArgs<string>, bool> _onModelUnchecked;
        private Func<object, PhdEventArgs<string>, bool> _onModelChecked;
        private Func<object, PhdEventArgs<string>, bool> _onCaseChanged;

        #region Fields
        /// <summary>
        /// Created only outside design mode, so it is null in the designer; Dispose therefore uses
        /// a null-conditional call.
        /// </summary>
        private localEventCl _lclEvent;
        private Visibility _availableHeaderVisibility;
        /// <summary>
        /// The stat-var pane starts collapsed, while the two fields above start as
        /// default(Visibility), which is Visible.
        /// </summary>
        private Visibility _availableStatVarVisibility = Visibility.Collapsed;
        private Visibility _availableCashTemplateVisibility;
        /// <summary>
        /// Starts with the same label that OnSelectedTabChanged assigns for tab 0.
        /// </summary>
        private string _headerLabel = UIResources.AvailableFormulaEditorHeader;
        #endregion Fields

        #region Properties
        [Description("The SelectedTab of the data edited in this control .")]
        [Category("Fiscal Model Data")]
        [DefaultValue(1)]
        public int SelectedTab
        {
            // Backed by SelectedTabProperty, which the constructor binds to the view model's
            // SelectedTab.
            get { return (int)GetValue(SelectedTabProperty); }
            set { SetValue(SelectedTabProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so the runtime default is 0 (the DefaultValue attribute
        /// only informs designers) and there is no change callback; changes are observed through
        /// RegisterSelectedTabChangeNotification.
        /// </summary>
        public static readonly DependencyProperty SelectedTabProperty =
            DependencyProperty.Register("SelectedTab", typeof(int), typeof(UcFiscalModelHierarchy));
        #endregion Properties

        #region Constructors
        public UcFiscalModelHierarchy()
        {
            InitializeComponent();
            // In the designer the control returns before subscribing or binding to the singleton.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            _lclEvent = new localEventCl();
            _onCaseChanging = OnCaseChanging;
            // VM_CaseChanged is routed to OnCaseChanging (discard edits) and Case_Changed to
            // OnCaseChanged (rebind).
            _lclEvent.addEventItem(PhdEvents.EventPhdGen.VM_CaseChanged.ToString(), _onCaseChanging);
            _onCaseChanged = OnCaseChanged;
            _lclEvent.addEventItem(PhdEvents.EventPhdGen.Case_Changed.ToString(), _onCaseChanged);
            _onModelUnchecked = OnModelUnchecked;
            _lclEvent.addEventItem(PhdEvents.EventCst.FiscalModelUnchecked.ToString(), _onModelUnchecked);
            _onModelChecked = OnModelChecked;
            _lclEvent.addEventItem(PhdEvents.EventCst.FiscalModelChecked.ToString(), _onModelChecked);
            // The change listener is attached before SetBinding, so a bound value that differs
            // from the current one already runs OnSelectedTabChanged.
            RegisterSelectedTabChangeNotification();
            this.SetBinding(SelectedTabProperty, new Binding { Path = new PropertyPath("SelectedTab"), Source = FiscalModelsClassViewModel.Instance });
            FiscalModelsDataGrid.SetBinding(DataContextProperty, new Binding { Source = FiscalModelsClassViewModel.Instance });
            FiscalModelsDataGrid.SetBinding(DataPresenterBase.DataSourceProperty, new Binding { Path = new PropertyPath("ChildModelsView"), Source = FiscalModelsClassViewModel.Instance });
        }
        #endregion Constructors

        #region Event handlers
        /// <summary>
        /// Maps the tab index to the layout: 0 shows the header and cash template with the
        /// formula-editor label; 1 shows the header and stat vars with the static-variables label;
        /// 2 or more collapses all three and empties the label.
        /// </summary>
        protected virtual void OnSelectedTabChanged(object sender, EventArgs e)
        {
            AvailableHeaderVisibility = ((UcFiscalModelHierarchy)sender).SelectedTab <= 1 ? Visibility.Visible : Visibility.Collapsed;
            AvailableCashTemplateVisibility = ((UcFiscalModelHierarchy)sender).SelectedTab == 0 ? Visibility.Visible : Visibility.Collapsed;
            AvailableStatVarVisibility = ((UcFiscalModelHierarchy)sender).SelectedTab == 1 ? Visibility.Visible : Visibility.Collapsed;
            // Set before the override below, so tabs above 1 first get the static-variables label
            // and then an empty string.
            HeaderLabel = ((UcFiscalModelHierarchy)sender).SelectedTab == 0 ? UIResources.AvailableFormulaEditorHeader : UIResources.AvailableStaticVariablesEditorHeader;
            if (((UcFiscalModelHierarchy)sender).SelectedTab > 1)
            {
                HeaderLabel = string.Empty;
            }
            // The side pane and main layout are found by name inside ControlWithSideExpander; when
            // either is not found, its step is skipped.
            Visual header = PHDWinWPFHelper.GetDescendantByName(ControlWithSideExpander, "PART_SidePane");
            if (header != null)
                ((Grid)header).Visibility = AvailableHeaderVisibility;

            // Collapsed means column 0 gets width 0 and MaxWidth 0 so it cannot grow back;
            // otherwise it gets 240 px, capped at 550.
            Visual mainGrid = PHDWinWPFHelper.GetDescendantByName(ControlWithSideExpander, "PART_MainLayout");
            if (mainGrid != null)
                if (AvailableHeaderVisibility == Visibility.Collapsed)
                {
                    ((Grid)mainGrid).ColumnDefinitions[0].Width = new GridLength(0);
                    ((Grid)mainGrid).ColumnDefinitions[0].MaxWidth = 0;
                }
                else
                {
                    ((Grid)mainGrid).ColumnDefinitions[0].Width = new GridLength(240);
                    ((Grid)mainGrid).ColumnDefinitions[0].MaxWidth = 550;
                }
            // HeaderLabel's setter raises no notification, so the label change is announced here
            // once, after every branch has run.
            RaisePropertyChanged("HeaderLabel");

        }

        /// <summary>
        /// The same property, type and handler must be passed to RemoveValueChanged in Dispose.
        /// </summary>
        private void RegisterSelectedTabChangeNotification()
        {
            DependencyPropertyDescriptor
            .FromProperty(SelectedTabProperty, typeof(UcFiscalModelHierarchy))
            .AddValueChanged(this, OnSelectedTabChanged);
        }


        /// <summary>
        /// Cancels any cell edit in progress and discards its changes before the case switches.
        /// </summary>
        private bool OnCaseChanging(object sender, PhdEventArgs<string> ea)
        {
            FiscalModelsDataGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndDiscardChanges);
            return false;
        }

        private bool OnCaseChanged(object sender, PhdEventArgs<string> ea)
        {
            // Reapplies the constructor's bindings so SelectedTab and the grid's data source are
            // read again from the singleton after a case change.
            SetBinding(SelectedTabProperty, new Binding { Path = new PropertyPath("SelectedTab"), Source = FiscalModelsClassViewModel.Instance });
            FiscalModelsDataGrid.SetBinding(DataPresenterBase.DataSourceProperty, new Binding { Path = new PropertyPath("ChildModelsView"), Source = FiscalModelsClassViewModel.Instance });
            return false;
        }

        private bool OnModelUnchecked(object sender, PhdEventArgs<string> ea)
        {
            // Commits any pending cell edit before the view is refreshed.
            FiscalModelsDataGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndAcceptChanges);
            FiscalModelsDataGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndAcceptChanges);
            try
            {
                // A collection view throws on Refresh while an AddNew or EditItem transaction is
                // open, so the grid first moves to its first record when one is open.
                if (FiscalModelsClassViewModel.Instance.ChildModelsView.IsAddingNew || FiscalModelsClassViewModel.Instance.ChildModelsView.IsEditingItem)
                    FiscalModelsDataGrid.ExecuteCommand(DataPresenterCommands.RecordFirstOverall);
                FiscalModelsClassViewModel.Instance.ChildModelsView.Refresh();
                FiscalModelsClassViewModel.Instance.ChildModelsView.MoveCurrentToFirst();
            }
            catch
            {
                // Any failure in the refresh or move is swallowed and OnlyApplied on the view
                // model is set to false.
                FiscalModelsClassViewModel.Instance.OnlyApplied = false;
            }
            return false;
        }

        /// <summary>
        /// Only commits pending edits; unlike unchecking, the view is not refreshed.
        /// </summary>
        private bool OnModelChecked(object sender, PhdEventArgs<string> ea)
        {
            FiscalModelsDataGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndAcceptChanges);
            return false;
        }

        /// <summary>
        /// Suppresses the menu unless the editor's DataContext is a DataRecord and the menu's first
        /// item is a MenuItem; that item then gets the record's FiscalModelsCl, or null for other
        /// item types.
        /// </summary>
        private void XamTextEditor_OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (sender == null || ((Infragistics.Windows.Editors.XamTextEditor)sender).DataContext == null)
            {
                e.Handled = true;
                return;
            }
            if (!(((Infragistics.Windows.Editors.XamTextEditor)sender).DataContext is DataRecord))
            {
                e.Handled = true;
                return;
            }

            ContextMenu menu = ((Infragistics.Windows.Editors.XamTextEditor)sender).ContextMenu;
            if (menu == null || menu.Items.Count <= 0)
            {
                e.Handled = true;
                return;
            }
            MenuItem item = menu.Items[0] as MenuItem;
            if (item == null)
            {
                e.Handled = true;
                return;
            }
            item.CommandParameter = ((DataRecord)((Infragistics.Windows.Editors.XamTextEditor)sender).DataContext).DataItem as FiscalModelsCl;
        }

        /// <summary>
        /// A presenter without a record, or whose menu has no items, returns with the menu left as
        /// is. A record that is not a FiscalModelsCl is marked handled but continues, so the first
        /// item's parameter becomes null.
        /// </summary>
        private void FrameworkElement_OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if ((sender as DataRecordPresenter)?.DataRecord == null) return;
            if (!(((DataRecordPresenter)sender).DataRecord.DataItem is FiscalModelsCl))
            {
                e.Handled = true;
            }
            if (((DataRecordPresenter)sender).ContextMenu == null || ((DataRecordPresenter)sender).ContextMenu.Items.Count <= 0) return;
            MenuItem item = ((DataRecordPresenter)sender).ContextMenu.Items[0] as MenuItem;
            if (item == null)
            {
                e.Handled = true;
                return;
            }
            item.CommandParameter = ((DataRecordPresenter)sender).DataRecord.DataItem as FiscalModelsCl;
        }
        /// <summary>
        /// A right-click on an unselected data record replaces the selection with that record and
        /// makes it active. An already selected record is left alone, so a multi-selection is kept;
        /// header and group-by rows are ignored.
        /// </summary>
        private void GridMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            XamDataGrid grid = sender as XamDataGrid;
            if (grid == null)
                return;
            DependencyObject dep = e.OriginalSource as DependencyObject;
            if (dep == null)
                return;
            var clickedElem = dep.GetAncestorByType<RecordPresenter, RecordListControl>();
            if (clickedElem == null || (clickedElem.Record is HeaderRecord) || (clickedElem.Record is GroupByRecord))
                return;

            var personRecord = clickedElem.Record as DataRecord;
            if (personRecord == null)
                return;
            if (personRecord.IsSelected)
                return;
            grid.SelectedItems.Records.Clear();
            personRecord.IsSelected = true;
            personRecord.IsActive = true;

        }

        /// <summary>
        /// Stores in lastClicked the data record whose expansion indicator was pressed; any other
        /// click returns early and leaves lastClicked unchanged.
        /// </summary>
        private void PreviewGridMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is XamDataGrid)) return;
            DependencyObject dep = e.OriginalSource as DependencyObject;
            if (dep == null)
                return;

            var dependencyObject = (DependencyObject)e.OriginalSource;
            if (dependencyObject == null) return;
            // Matches either the clicked element itself or an indicator among its ancestors.
            var clickedExpIndicator = dependencyObject as Infragistics.Windows.Controls.ExpansionIndicator ??
                                      dependencyObject.GetAncestorByType<Infragistics.Windows.Controls.ExpansionIndicator, RecordPresenter>();
            if (clickedExpIndicator == null)
                return;

            var clickedElem = dep.GetAncestorByType<RecordPresenter, RecordListControl>();
            if (clickedElem == null || (clickedElem.Record is HeaderRecord) || (clickedElem.Record is GroupByRecord))
                return;

            var personRecord = clickedElem.Record as DataRecord;
            // Null when the record is not a DataRecord.
            lastClicked = personRecord;
        }

        /// <summary>
        /// Auto-expands MultiNumeric StaticVariableDeckCl records as they initialize and leaves
        /// FiscalModelsCl records alone. The record stored by the last expansion-indicator click is
        /// skipped once, then lastClicked is cleared.
        /// </summary>
        private void XamDataGrid1_OnInitializeRecord(object sender, InitializeRecordEventArgs e)
        {
            var record = e.Record as DataRecord;
            // Runs before the null check; if both are null this branch just returns.
            if (record == lastClicked)
            {
                lastClicked = null;
                return;
            }
            if (record == null)
                return;
            if (record?.DataItem is FiscalModelsCl)
            {
                return;
            }
            if (record?.DataItem is StaticVariableDeckCl varDeckCl && varDeckCl.TypeOf == StaticVarTypeEnum.MultiNumeric)
            {
                record.IsExpanded = true;
            }
        }

        /// <summary>
        /// Set by PreviewGridMouseLeftButtonDown and consumed and cleared by
        /// XamDataGrid1_OnInitializeRecord.
        /// </summary>
        private Infragistics.Windows.DataPresenter.DataRecord lastClicked = null;
        private void XamDataGrid1_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion Event handlers

        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;

        #region Public properties

        /// <summary>
        /// The setter raises no PropertyChanged; a caller must call
        /// RaisePropertyChanged("HeaderLabel"), as OnSelectedTabChanged does.
        /// </summary>
        public string HeaderLabel
        {
            get
            {
                return _headerLabel;
            }
            set
            {
                _headerLabel = value;
            }
        }
        
        /// <summary>
        /// OnSelectedTabChanged reads this value right after setting it to drive the side pane and
        /// column width.
        /// </summary>
        public Visibility AvailableHeaderVisibility
        {
            get
            {
                return _availableHeaderVisibility;
            }
            set
            {
                _availableHeaderVisibility = value;
                RaisePropertyChanged("AvailableHeaderVisibility");
            }
        }

        public Visibility AvailableStatVarVisibility
        {
            get { return _availableStatVarVisibility; }
            set
            {
                _availableStatVarVisibility = value;
                RaisePropertyChanged("AvailableStatVarVisibility");
            }
        }

        public Visibility AvailableCashTemplateVisibility
        {
            get
            {
                return _availableCashTemplateVisibility;
            }
            set
            {
                _availableCashTemplateVisibility = value;
                RaisePropertyChanged("AvailableCashTemplateVisibility");
            }
        }
        #endregion Public properties

        #region Methods
        /// <summary>
        /// The name is a plain string and must match the property name used by bindings.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Clears the DataContext, disposes the event registry and drops delegates, then detaches
        /// the SelectedTab listener and the grid's behaviors and cell styles.
        /// </summary>
        public override void Dispose()
        {
            this.DataContext = null;
            _lclEvent?.Dispose();
            _onCaseChanging = null;
            _onCaseChanged = null;
            _lclEvent = null;
            // Must mirror the AddValueChanged call from the constructor; otherwise the
            // descriptor's handler table keeps this control alive.
            DependencyPropertyDescriptor
            .FromProperty(SelectedTabProperty, typeof(UcFiscalModelHierarchy))
            .RemoveValueChanged(this, OnSelectedTabChanged);
            Custom_Controls.DialogWindow.DetachBehaviors(FiscalModelsDataGrid);
            Custom_Controls.DialogWindow.RemoveCustomCellValuePresenterStyles(FiscalModelsDataGrid);
        }
        public override void OnFormDeactivated()
        {
        }

        /// <summary>
        /// Satisfies ISearchableComponent by handing the request to the embedded SearchBox.
        /// </summary>
        public bool ActivateSearch()
        {
            return SearchBox.ActivateSearch();
        }
        #endregion Methods
        #endregion INotifyPropertyChanged implementation
    }
}
