/*
 * Shows the current case's fiscal models in an Infragistics XamDataGrid whose data source is the
 * ChildModelsView of the FiscalModelsClassViewModel singleton, and keeps that grid in step with
 * application-wide events. The constructor registers handlers on a localEventCl for case changing
 * and changed, model checked and unchecked, and display qualifier changes. These handlers commit
 * or discard pending grid edits, and for a checked model they reload the case's static variables.
 * A display qualifier change queues a recalculation of IsReadOnly and its explanatory tooltip.
 * Mouse handlers select a row on right click and remember a row whose expansion indicator was
 * pressed, so that record initialization leaves that row's expansion alone.
 */
#region U CORE Import

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.ComponentModel;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.ViewModels;
using PRIVARA.PhdSql.Tables;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.ViewModels.ScenarioManager;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.Behaviors;
using PRIVARA.Utilities;
using Point = System.Windows.Point;


#endregion

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcFiscalModelsList.xaml
    /// </summary>
    public partial class UcFiscalModelsList : FormBuilderClass, INotifyPropertyChanged, ISearchableComponent
    {
        #region Variables

        /// <summary>
        /// Each handler delegate is kept in a field alongside its registration on _lclEvent.
        /// </summary>
        private Func<Object, PhdEventArgs<string>, Boolean> _onCaseChanging;
        private Func<Object, PhdEventArgs<string>, Boolean> _onModelUnchecked;
        private Func<Object, PhdEventArgs<string>, Boolean> _onModelChecked;
        private Action<Object, PhdEventArgs<string>> _onDisplayQualifierChanged;
        private Func<Object, PhdEventArgs<string>, Boolean> _onCaseChanged;
        /// <summary>
        /// Created only outside design mode and set to null by Dispose; FormIsInitialized reports
        /// whether it is non-null.
        /// </summary>
        private localEventCl _lclEvent;
        /// <summary>
        /// Defaults to false and is written only by UpdateReadOnlyState.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly",
            typeof(bool), typeof(UcFiscalModelsList),
            new FrameworkPropertyMetadata(false));

        #endregion
        #region Constructor/Destructor
        /// <summary>
        /// Constructor
        /// </summary>
    public UcFiscalModelsList()
        {
            // Set before InitializeComponent, so the value is already present while the XAML
            // content is built.
            SetValue(FiscalFormEx.QualifierTypeIdProperty, (int)CorpQualifierTypeEnum.MODEL_COLLECTION);
            InitializeComponent();

            // In the designer no events or view-model bindings are set up, so _lclEvent stays null
            // and FormIsInitialized stays false.
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            _lclEvent = new localEventCl();

            _onCaseChanging = OnCaseChanging;
            // The event named "VM_CaseChanged" is routed to OnCaseChanging, not to OnCaseChanged.
            _lclEvent.addEventItem("VM_CaseChanged", _onCaseChanging);

            _onCaseChanged = OnCaseChanged;
            _lclEvent.addEventItem("Case_Changed", _onCaseChanged);


            _onModelUnchecked = OnModelUnchecked;
            _lclEvent.addEventItem("FiscalModelUnchecked", _onModelUnchecked);

            _onModelChecked = OnModelChecked;
            _lclEvent.addEventItem("FiscalModelChecked", _onModelChecked);
              

            _onDisplayQualifierChanged = OnDisplayQualifierChanged;
            _lclEvent.addEventItem("DisplayQualifierChanged", _onDisplayQualifierChanged);

            SetBinding(DataContextProperty, new Binding { Source = FiscalModelsClassViewModel.Instance });
            FiscalModelsListDataGrid.SetBinding(DataContextProperty, new Binding { Source = FiscalModelsClassViewModel .Instance});
            // The grid's records come from the ChildModelsView property of the same singleton the
            // control is bound to.
            FiscalModelsListDataGrid.SetBinding(DataPresenterBase.DataSourceProperty, new Binding { Source = FiscalModelsClassViewModel.Instance, Path = new PropertyPath("ChildModelsView") });
            ControlWithSideExpander.IsExpanded = true;
        }

        /// <summary>
        /// Clears the DataContext, releases the event registrations, and removes the behaviors and
        /// cell styles that DialogWindow attached to the grid.
        /// </summary>
        public override void Dispose()
        {
            DataContext = null;
            _lclEvent?.Dispose();
            _onCaseChanging = null;
            _onCaseChanged = null;
            _lclEvent = null;
            DialogWindow.DetachBehaviors(this.FiscalModelsListDataGrid);
            DialogWindow.RemoveCustomCellValuePresenterStyles(this.FiscalModelsListDataGrid);

        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        #endregion        


        public override void OnFormDeactivated()
        {

            // Commits any cell still being edited, so leaving the form does not drop the pending
            // value.
            FiscalModelsListDataGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndAcceptChanges);

        }

        /// <summary>
        /// Search is handled entirely by the embedded SearchBox.
        /// </summary>
        public bool ActivateSearch() { return SearchBox.ActivateSearch(); }

        #region Events Handlers

        /// <summary>
        /// Before the case switches, any open edit is thrown away rather than written into the
        /// outgoing case; every handler here returns false.
        /// </summary>
        private bool OnCaseChanging(object sender, PhdEventArgs<string> ea)
        {
            FiscalModelsListDataGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndDiscardChanges);
            return false;
        }

        /// <summary>
        /// Takes no action on a completed case change.
        /// </summary>
        private bool OnCaseChanged(object sender, PhdEventArgs<string> ea)
        {
            return false;
        }

        private bool OnModelUnchecked(object sender, PhdEventArgs<string> ea)
        {
            FiscalModelsListDataGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndAcceptChanges);

            // In the first grid view mode, the check boxes are in the header, so they are no in edit mode.
            // In this case the command above will raise an exception: there is no active record.
            // With this second call the model is updated...
            FiscalModelsListDataGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndAcceptChanges);

            try
            {
                // If the collection view is still in the middle of an add or edit, the grid moves
                // to its first record; any exception from this clears OnlyApplied.
                if (FiscalModelsClassViewModel.Instance.ChildModelsView.IsAddingNew ||
                    FiscalModelsClassViewModel.Instance.ChildModelsView.IsEditingItem)
                    FiscalModelsListDataGrid.ExecuteCommand(DataPresenterCommands.RecordFirstOverall);
            }
            catch { FiscalModelsClassViewModel.Instance.OnlyApplied = false; }

            return false;
        }

        private bool OnModelChecked(object sender, PhdEventArgs<string> ea)
        {
            // Clear out instance value, so updates are correctly set to the new model's overrides
            CurrentCaseCl.Instance.StaticVariablesInternal.Clear();

            // re-read the case, clearing all changes and getting the new model's overrides to load.
            CurrentCaseClass.CurrentCaseClassInstance.readStaticVariableOnly((int)ea.Data);

            // Load new static variable defaults
            CurrentCaseClass.CurrentCaseClassInstance.caseOverRides.staticVariables.ToList().ForEach(c =>
                CurrentCaseCl.Instance.StaticVariablesInternal.Add((CaseOverStaticVarCl)c));

            // Runs after the static variables are reloaded, committing whatever edit the grid
            // still holds.
            FiscalModelsListDataGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndAcceptChanges);
            return false;
        }

        private void OnDisplayQualifierChanged(object sender, PhdEventArgs<string> ea)
        {
            // Only payloads of type QualifierStatusBarCl trigger a recalculation; other payloads
            // are ignored.
            if (!(ea.Data is QualifierStatusBarCl)) return;

            UpdateReadOnlyStateAsync();
        }

        /// <summary>
        /// Asynchronously updates the read-only state of the component.
        /// </summary>
        /// <remarks>
        /// This will Execute AFTER binding to {IsReadOnly} has been applied
        /// </remarks>
        private void UpdateReadOnlyStateAsync()
        {
            // Queued at Background priority, so the event handler returns before the state is
            // recomputed.
            Dispatcher
                .BeginInvoke(UpdateReadOnlyState, DispatcherPriority.Background);
        }

        

        /// <summary>
        /// True from a constructor run outside design mode until Dispose.
        /// </summary>
        public bool FormIsInitialized => _lclEvent != null;

        /// <summary>
        /// Sets {IsReadOnly} to show tooltip
        /// </summary>
        private void UpdateReadOnlyState()
        {
            // Does nothing in the designer or after Dispose.
            if (!FormIsInitialized) return;

            IsReadOnly = GetReadOnlyState();
            // ShowOnDisabled is turned on only when the control is disabled or read-only, so the
            // reason in the tooltip stays visible; it is not turned back off here.
            if (IsEnabled && !IsReadOnly) return;

            SetValue(ToolTipService.ShowOnDisabledProperty, true);
        }
        
        /// <summary>
        /// Returns a value indicating whether the component should be set to read-only.
        /// </summary>
        /// <returns>True if read-only, otherwise False</returns>
        private bool GetReadOnlyState()
        {
            // The tooltip is cleared on every evaluation, so a reason from an earlier state does
            // not linger.
            ClearValue(ToolTipProperty);

            // A locked case always makes the form read-only; the tooltip is set only when
            // CanDisable is true on this control.
            if (CurrentCaseCl.Instance.IsReadOnly)
            {
                // If this can disable, then we set the tooltip, otherwise we don't
                // change the tooltip. (In this event, the case is locked and this
                // form is allowed to update because of the value set to CanDisable. (Model Files).
                if ((bool)GetValue(CaseLock.CanDisableProperty))
                    ToolTip = "The form is disabled because the active case is locked.";

                return true;
            }

            // With no case loaded the form is read-only, with no tooltip.
            if (CurrentCaseClass.CurrentCaseClassInstance == null) return true;

            // Display message it is there is a current display qualifier that isn't the primary
            // qualifier and is not of type model collection
            var isReadOnly = false;
            // Example: a displayed MODEL_COLLECTION qualifier that is not primary gives true plus
            // the tooltip. A primary one, one of another type, or none gives false.
            if (AppStatusBarViewModel.AppStatusBarViewModelInstance.DisplayedQualifier?.QualifierType == CorpQualifierTypeEnum.MODEL_COLLECTION)
            {

                isReadOnly = !AppStatusBarViewModel.AppStatusBarViewModelInstance.DisplayedQualifier.IsPrimary;

                if (isReadOnly)
                    ToolTip = $"A qualifier other than the primary is being displayed.{Environment.NewLine}Edit the data on the primary qualifier.";
            }

            return isReadOnly;
        }

        #endregion


        private void FrameworkElement_OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Only record presenters that carry a data record are handled.
            var rp = sender as DataRecordPresenter;
            if (rp?.DataRecord == null)
                return;

            // Rows that are not FiscalModelsCl have their menu suppressed, but the steps below
            // still run for them.
            if ((rp.DataRecord.DataItem is FiscalModelsCl) == false)
                e.Handled = true;

            if (rp.ContextMenu == null || rp.ContextMenu.Items.Count <= 0) return;

            var mi = rp.ContextMenu.Items[0] as MenuItem;
            if (mi == null)
            {
                e.Handled = true;
                return;
            }

            // The first menu item receives the clicked model as its command parameter, or null
            // when the row holds another type.
            mi.CommandParameter = rp.DataRecord.DataItem as FiscalModelsCl;


        }

        /// <summary>
        /// select the row when right clicking.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void GridMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Finds the record presenter under the click and ignores header and group-by rows. A
            // row that is already selected is left alone, so an existing multi-selection survives.
            // Otherwise the selection is replaced by the clicked record, which is also made
            // active.
            var dataGrid = sender as XamDataGrid;
            if (dataGrid == null)
                return;
            var src = e.OriginalSource as DependencyObject;

            if (src == null)
                return;
            var rp = src.GetAncestorByType<RecordPresenter, RecordListControl>();
            if (rp == null || rp.Record is HeaderRecord || rp.Record is GroupByRecord)
                return;

            var dr = rp.Record as DataRecord;
            if (dr == null)
                return;
            if (dr.IsSelected)
                return;

            dataGrid.SelectedItems.Records.Clear();
            dr.IsSelected = true;
            dr.IsActive = true;

        }
        /// <summary>
        /// Record whose expansion indicator was last pressed; the next InitializeRecord for it
        /// consumes and clears this.
        /// </summary>
        DataRecord lastClicked;
        void PreviewGridMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is XamDataGrid)) return;
            var src = e.OriginalSource as DependencyObject;

            if (src == null)
                return;

            var parent = (DependencyObject)e.OriginalSource;
            if (parent == null) return;

            // Only presses on an ExpansionIndicator, or inside one, are recorded.
            if ((parent as ExpansionIndicator ?? parent.GetAncestorByType<ExpansionIndicator, RecordPresenter>()) == null)
                return;
            var rp = src.GetAncestorByType<RecordPresenter, RecordListControl>();
            if (rp == null || rp.Record is HeaderRecord || rp.Record is GroupByRecord)
                return;

            var dr = rp.Record as DataRecord;
            lastClicked = dr;
        }

        void XamDataGrid1_OnInitializeRecord(object sender, Infragistics.Windows.DataPresenter.Events.InitializeRecordEventArgs e)
        {

             var dr = e.Record as DataRecord;
            // When the user has just toggled this row, its expansion is not overridden, and the
            // marker is cleared so this happens only once.
            if (dr == lastClicked)
            {
                lastClicked = null;
                return;
            }
            if (dr == null)
                return;
  
            var fiscalModel = dr?.DataItem as FiscalModelsCl;
            if (fiscalModel == null)
            {
                var deck = dr?.DataItem as StaticVariableDeckCl;
                // Rows that are not models expand automatically only when they are static variable
                // decks of the Model type.
                if (deck?.TypeOf == PRIVARA.Common.StaticVarTypeEnum.Model)
                    dr.IsExpanded = true;
                return;
            }
            // With OnlyApplied set, applied models are expanded and the rest keep their current
            // state. Otherwise each row mirrors its model's own IsExpanded value.
            if (FiscalModelsClassViewModel.Instance.OnlyApplied )
            {

                if (!fiscalModel.IsApplied)
                    return;
                dr.IsExpanded = true;
            }
            else
                dr.IsExpanded = fiscalModel.IsExpanded;
        }

        /// <summary>
        /// Left empty; data context changes need no handling.
        /// </summary>
        void XamDataGrid1_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        #region INotifyPropertyChanged Members  ...........................................

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(String propertyName)
        {
            // The handler is copied to a local first, so a subscriber removed after the null check
            // cannot cause a null call.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
