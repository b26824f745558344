/*
 * Keeps one shared form model that shows the current case's recompletions as a tree of view models
 * built from the RecompletionCases work list. InitializeViewModel subscribes to case and scenario
 * changes and loads the tree. Those events, and a deferred case-list load, lead to LoadCases,
 * which reloads the data layer and rebuilds the tree. Dropped or queued case-list rows are written
 * through the data layer on a background task; then the tree is rebuilt and a case-list refresh
 * event is fired. Dispose releases the tree and events and clears the shared instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.IRR;
using PRIVARA.Resources.Properties;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels.IncRec
{
    /// <summary>
    /// Recompletion counterpart of IncrementalCreationFormVM: the recompletion tree of the current
    /// case. Case-list rows dropped on the form, or queued in CasesToAdd before the form opens,
    /// become recompletion cases; the tree is rebuilt when the case or the scenario changes.
    /// </summary>
    public class RecompletionCreationFormVM : IRecompletionCreationFormVM
    {
        private static RecompletionCreationFormVM _instance;

        private RecompletionCases _recompletionsDAL;
        private localEventCl _lclEvent;
        private PhdEventMgrCl _eventMgr;
        /// <summary>
        /// Handlers registered with the local event object are kept in fields, so OnCaseListLoaded
        /// can be removed and re-added by the same reference.
        /// </summary>
        private Func<object, PhdEventArgs<string>, bool> _onCaseChanging, _onScenarioChanged, _onCaseListLoaded;
        private IList<DataRow> _casesToAdd;
        private ObservableCollection<object> _expandedItems;
        private ICollectionView _recompletionsDataView;
        private object[] _selectedCases;
        private string _filterText;
        private bool _allExpanded;
        private bool? _expansionState;
        private int _activeCaseId;

        private RecompletionCreationFormVM()
        {
            // Dropping needs both an unlinked recompletion set and a current case that is not
            // read-only; deleting checks only the link.
            DropCommand = new DelegateCommand<DropCommandParameterNew>(DropExecute, parameter => IsEditable && !CurrentCaseCl.Instance.IsReadOnly);
            DeleteCaseCommand = new DelegateCommand<RecompletionCreationViewModel>(DeleteCaseExecuted, recompletion => IsEditable);
            // As on the incremental form, the move commands do nothing.
            MoveLeftCommand = new DelegateCommand(() => { });
            MoveRightCommand = new DelegateCommand(() => { });
            ToggleAllExpandedCommand = new DelegateCommand<bool>(expand => ExpansionState = expand);
        }

        public static RecompletionCreationFormVM Instance => _instance ?? (_instance = new RecompletionCreationFormVM());

        /// <summary>
        /// Pushes the current case's new name into the tree; does nothing before the form exists.
        /// </summary>
        public static void UpdateCurrentCaseData()
        {
            // Reads _instance rather than Instance, so no form is created here. FindCaseRecursive
            // also returns null while Recompletions is still null, before the first load or after
            // Dispose.
            var viewModel = _instance?.FindCaseRecursive(_instance.Recompletions, CurrentUserClass.Instance.CurrentCaseId);
            if (viewModel != null)
                viewModel.Casename = CurrentCaseCl.Instance.CaseName;
        }

        #region Properties

        public ICommand DropCommand { get; }
        public ICommand DeleteCaseCommand { get; }
        public ICommand MoveLeftCommand { get; }
        public ICommand MoveRightCommand { get; }
        public ICommand ToggleAllExpandedCommand { get; }

        public ObservableCollection<IRecompletionCreationViewModel> Recompletions { get; private set; }

        public ICollectionView RecompletionsDataView
        {
            get { return _recompletionsDataView; }
            private set
            {
                _recompletionsDataView = value;
                // The filter is attached to each new view, since LoadRecompletions replaces both
                // the collection and its default view.
                _recompletionsDataView.Filter = CaseDataFilter;
                OnPropertyChanged();
            }
        }

        public string FilterText
        {
            get { return _filterText; }
            set
            {
                // Equal text skips the refresh. Refresh re-runs CaseDataFilter over the view and
                // is skipped while no view exists yet.
                if (_filterText == value) return;
                _filterText = value;
                OnPropertyChanged();
                _recompletionsDataView?.Refresh();
            }
        }

        public ObservableCollection<object> ExpandedItems
        {
            // Created on first read, so bindings get a collection before InitializeViewModel runs.
            get { return _expandedItems ?? (_expandedItems = new ObservableCollection<object>()); }
            set { _expandedItems = value; OnPropertyChanged(); }
        }

        public object[] SelectedCases
        {
            get { return _selectedCases; }
            set { _selectedCases = value; OnPropertyChanged(); }
        }

        public bool IsInitialized { get; set; }

        public bool AllExpanded
        {
            get { return _allExpanded; }
            set { _allExpanded = value; OnPropertyChanged(); }
        }

        /// <summary>A null state leaves AllExpanded as it is.</summary>
        public bool? ExpansionState
        {
            get { return _expansionState; }
            set
            {
                if (value != null)
                    AllExpanded = value.Value;
                _expansionState = value;
                OnPropertyChanged();
            }
        }

        // Column header toggles of the form.
        public bool SelectAllColumnCheck { get; set; }
        public bool DailyColumnCheck { get; set; }
        public bool EcoOptionsColumnCheck { get; set; }
        public bool FiscalModelsColumnCheck { get; set; }
        public bool GeneralInfoColumnCheck { get; set; }
        public bool InvestmentsColumnCheck { get; set; }
        public bool MonthlyProductionColumnCheck { get; set; }
        public bool OwnershipColumnCheck { get; set; }
        public bool ProductionTestsColumnCheck { get; set; }
        public bool ExpenseColumnCheck { get; set; }
        public bool RevenueColumnCheck { get; set; }
        public bool ShrinkageColumnCheck { get; set; }

        public string PendingChangesLabel => UIResources.PendingChangesLabel;

        /// <summary>Case-list rows waiting for the form to open.</summary>
        public IList<DataRow> CasesToAdd => _casesToAdd ?? (_casesToAdd = new List<DataRow>());

        /// <summary>Editable until the recompletions are linked to another scenario's.</summary>
        public bool IsEditable => _recompletionsDAL == null || !_recompletionsDAL.IsLinked;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Methods

        public void InitializeViewModel()
        {
            ExpandedItems = new ObservableCollection<object>();
            _eventMgr = PhdEventMgrCl.EventManager;
            _lclEvent = new localEventCl();
            // Registration happens here, not in the constructor, so an Instance that is never
            // initialized receives no case or scenario events.
            _onCaseChanging = OnCaseChanging;
            _onScenarioChanged = OnScenarioChanged;
            _onCaseListLoaded = OnCaseListLoaded;
            _lclEvent.addEventItem("Case_Changed", _onCaseChanging);
            _lclEvent.addEventItem("Scenario_Changed", _onScenarioChanged);
            // Remembered so that OnCaseChanging can ignore a Case_Changed event for the case
            // already shown.
            _activeCaseId = CurrentCaseCl.Instance.CaseId;

            // LoadRecompletions returns to this method at its first await. When cases are queued,
            // IsInitialized therefore becomes true before they are created and the tree is built.
            LoadRecompletions();

            IsInitialized = true;
            OnPropertyChanged(nameof(IsEditable));
        }

        /// <summary>
        /// Reads the current case's recompletions; queued rows are made recompletion cases first.
        /// </summary>
        private async void LoadRecompletions()
        {
            if (_recompletionsDAL == null)
                _recompletionsDAL = new RecompletionCases();
            _recompletionsDAL.LoadCases(CurrentUser.CurrentCaseId);

            // A fresh collection and view replace any earlier ones; the view's setter attaches the
            // filter and raises its own change notice.
            Recompletions = new ObservableCollection<IRecompletionCreationViewModel>();
            RecompletionsDataView = CollectionViewSource.GetDefaultView(Recompletions);
            OnPropertyChanged(nameof(Recompletions));

            // Queued rows are written before the first tree build, so the new cases appear in it;
            // the queue is cleared only after the write finishes.
            if (CasesToAdd.Count > 0)
            {
                await CreateCases(CasesToAdd.ToArray());
                CasesToAdd.Clear();
            }
            // true expands each node, top-level or child, as it is added.
            RebuildTree(true);
        }

        /// <summary>
        /// The tree is rebuilt collapsed; then ExpandedItems is cleared and only the added cases
        /// are expanded. A case missing from the rebuilt tree comes back as null, which ExpandCase
        /// ignores. Each row needs an int CaseCaseId value, or Field&lt;int&gt; throws.
        /// </summary>
        public async void AddCases(IList<DataRow> cases)
        {
            await CreateCases(cases.ToArray());
            RebuildTree(false);
            ExpandedItems.Clear();
            foreach (var row in cases)
                ExpandCase(FindCaseRecursive(Recompletions, row.Field<int>("CaseCaseId")));
        }

        private async Task CreateCases(DataRow[] rows)
        {
            // The loader covers only the background write; the event after it tells the case list
            // to refresh for the current scenario.
            ShowLoader(true);
            // The data layer's AddCases runs on a thread-pool thread; the rest of the method
            // resumes on the caller's context after the await.
            await Task.Run(() => _recompletionsDAL.AddCases(rows));
            ShowLoader(false);
            _eventMgr.Fire("RefreshCaselist", this, new PhdEventArgs<string>("Recompletions", CurrentUser.ScenarioId));
        }

        private void RebuildTree(bool expandCases)
        {
            // Old view models are disposed, children before parents, before the list is emptied
            // and refilled from the data layer's work list.
            DisposeChildren(Recompletions);
            Recompletions.Clear();
            LoadIntoVMRecursive(Recompletions, _recompletionsDAL.WorkList, expandCases);
        }

        /// <summary>
        /// One view model per work-list node, children below their parent; the current case is
        /// listed first and a case already listed is skipped with its subtree.
        /// </summary>
        private void LoadIntoVMRecursive(ObservableCollection<IRecompletionCreationViewModel> baseList, phdBaseListCl<IRRBaseStruct> workList, bool expandCases)
        {
            foreach (var rec in workList)
            {
                // IsLoading stays true while the node's children are added and the node is
                // expanded; it is cleared once the node is complete.
                var recVM = new RecompletionCreationViewModel((RecompletionStruct)rec, _recompletionsDAL) { IsLoading = true };
                // The check covers only the list being filled at this level, so the same case can
                // still appear under another parent.
                if (baseList.Any(x => x.CaseId == recVM.CaseId))
                    continue;
                // Insert at 0 puts the current case first, whatever its position in the work list.
                if (recVM.CaseId == CurrentUser.CurrentCaseId)
                    baseList.Insert(0, recVM);
                else
                    baseList.Add(recVM);
                if (rec.Descendants.Count > 0)
                    LoadIntoVMRecursive(recVM.ChildRows, rec.Descendants, expandCases);
                if (expandCases)
                    ExpandCase(recVM);
                recVM.IsLoading = false;
            }
        }

        /// <summary>
        /// Case-list rows dropped on the form become recompletion cases of the current case.
        /// </summary>
        private void DropExecute(DropCommandParameterNew parameter)
        {
            if (parameter?.Data == null)
                return;
            var rows = new List<DataRow>();
            // Accepts a single DataRow, a DataRowView (unwrapped to its row), or a list mixing
            // both. Other items in a list are dropped; for example, three items of which one is a
            // string yield two rows.
            if (parameter.Data is DataRow row)
                rows.Add(row);
            else if (parameter.Data is DataRowView rowView)
                rows.Add(rowView.Row);
            else if (parameter.Data is IEnumerable<object> items)
                rows.AddRange(items.Select(item => item as DataRow ?? (item as DataRowView)?.Row).Where(item => item != null));
            if (rows.Count > 0)
                AddCases(rows);
        }

        /// <summary>
        /// Deletes the case with its recompletions; the current case is reloaded when it was one
        /// of them.
        /// </summary>
        private void DeleteCaseExecuted(RecompletionCreationViewModel recompletion)
        {
            if (recompletion == null)
                return;
            _recompletionsDAL.DeleteCase(recompletion.BaseStruct);
            // When the deleted case was the current one, the current case is force-reloaded and
            // the case list's copy of its data is updated before the tree is rebuilt.
            if (recompletion.IsCurrentCase)
            {
                CurrentCaseCl.Instance.ForceRefresh = true;
                CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId);
                CaseListViewModel.Instance.UpdateCurrentCaseData();
            }
            RebuildTree(false);
            _eventMgr.Fire("RefreshCaselist", this, new PhdEventArgs<string>("Recompletions", CurrentUser.ScenarioId));
        }

        /// <summary>
        /// Reloads the tree for the current case; while the case list loads it waits for it.
        /// </summary>
        private void LoadCases()
        {
            // While the case list is still loading, the reload is deferred: OnCaseListLoaded is
            // registered again for CaseList_Loaded and calls this method once that event fires.
            if (CaseListViewModel.Instance.Loading)
            {
                _lclEvent.removeEventHandler(_onCaseListLoaded);
                _lclEvent.addEventItem("CaseList_Loaded", _onCaseListLoaded);
                return;
            }
            if (_recompletionsDAL == null)
                return;
            _recompletionsDAL.Clear();
            // In single-user mode the data layer is left empty. The method then returns before the
            // tree is rebuilt, before IsEditable is re-announced and before the tree is expanded.
            if (CurrentUserClass.Instance.InSingleUser)
                return;
            try
            {
                _recompletionsDAL.LoadCases(CurrentCaseCl.Instance.CaseId);
                RebuildTree(true);
            }
            catch (Exception ex)
            {
                // A failed load or rebuild is logged and not rethrown; the notices below still
                // run.
                LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI, LogLevelEnum.Error);
            }
            OnPropertyChanged(nameof(IsEditable));
            ExpansionState = true;
        }

        private bool OnCaseChanging(object sender, PhdEventArgs<string> ea)
        {
            // Example: with _activeCaseId 12, an event carrying 12 returns false and reloads
            // nothing, while one carrying 15 stores 15 and reloads. Non-int data is ignored.
            if (!IsInitialized || !(ea.Data is int caseId) || caseId == _activeCaseId)
                return false;
            _activeCaseId = caseId;
            LoadCases();
            return true;
        }

        private bool OnScenarioChanged(object sender, PhdEventArgs<string> ea)
        {
            // A scenario change reloads even when the case id is unchanged; this handler returns
            // false in every case.
            if (IsInitialized)
                LoadCases();
            return false;
        }

        private bool OnCaseListLoaded(object sender, PhdEventArgs<string> ea)
        {
            // One-shot: the handler unregisters itself before reloading, so a later
            // CaseList_Loaded does not reload again.
            _lclEvent.removeEventHandler(_onCaseListLoaded);
            LoadCases();
            return true;
        }

        private void ExpandCase(IRecompletionCreationViewModel viewModel)
        {
            if (viewModel != null && !ExpandedItems.Contains(viewModel))
                ExpandedItems.Add(viewModel);
        }

        private IRecompletionCreationViewModel FindCaseRecursive(ObservableCollection<IRecompletionCreationViewModel> list, int caseId)
        {
            if (list == null)
                return null;
            foreach (var item in list)
            {
                if (item.CaseId == caseId)
                    return item;
                var found = FindCaseRecursive(item.ChildRows, caseId);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// A blank filter shows every case; otherwise a top-level case shows when its name or a
        /// direct child's name holds the text, ignoring case.
        /// </summary>
        private bool CaseDataFilter(object item)
        {
            // Applies to the top-level list only, as the view wraps Recompletions; grandchildren
            // are not searched. Example: filter " Well " becomes "well" and keeps a top-level "Pad
            // A" whose child is "Well 3".
            if (string.IsNullOrWhiteSpace(_filterText))
                return true;
            if (!(item is IRecompletionCreationViewModel viewModel))
                return false;
            var text = _filterText.Trim().ToLower();
            return NameOf(viewModel).Contains(text) || viewModel.ChildRows.Any(child => NameOf(child).Contains(text));
        }

        private static string NameOf(IRecompletionCreationViewModel viewModel) => (viewModel.Casename ?? string.Empty).Trim().ToLower();

        private static void ShowLoader(bool show)
        {
            // Needs a running WPF application with a main window; the same window is passed to
            // start and to stop.
            var window = System.Windows.Application.Current.MainWindow;
            if (show)
                LoadingViewModel.Instance.StartLoading(window, "Processing");
            else
                LoadingViewModel.Instance.StopLoading(window);
        }

        private static void DisposeChildren(ObservableCollection<IRecompletionCreationViewModel> items)
        {
            foreach (var item in items)
            {
                if (item.ChildRows != null && item.ChildRows.Count > 0)
                    DisposeChildren(item.ChildRows);
                item.Dispose();
            }
        }

        /// <summary>
        /// Releases the tree and the events; the next Instance access builds a new form.
        /// </summary>
        public void Dispose()
        {
            if (_recompletionsDAL != null)
            {
                if (_recompletionsDAL.Count > 0)
                    _recompletionsDAL.removeWithoutDescendant(0);
                _recompletionsDAL.CleanUp();
                _recompletionsDAL = null;
            }
            if (Recompletions != null)
            {
                DisposeChildren(Recompletions);
                Recompletions = null;
            }
            if (_lclEvent != null)
            {
                _lclEvent.removeEventHandlers();
                _lclEvent.Dispose();
                _lclEvent = null;
            }
            IsInitialized = false;
            // Clearing the shared instance makes the next Instance read build a new, uninitialized
            // form that needs InitializeViewModel again.
            _instance = null;
        }

        #endregion
    }
}
