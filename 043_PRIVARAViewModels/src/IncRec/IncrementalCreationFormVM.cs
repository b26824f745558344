/*
 * Backs the incremental-case editor with one shared instance that holds a tree of case view models
 * built from an IncrementalCases data layer. From that tree the user can drop case-list rows onto
 * it or onto a node, move and delete nodes, filter by name and set per-column options across the
 * whole tree. InitializeViewModel must run first; it subscribes to case, scenario and case-list
 * events and builds the tree through LoadIncrementals. Most changes write to the data layer first,
 * often on a worker thread behind a loading overlay, then dispose and rebuild the view models from
 * its WorkList and restore expansion by case id. A shared _isLoading flag stops the column setters
 * from pushing updates while the tree or checkboxes are being reset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Data;
using System.Collections.ObjectModel;
using System.Collections;
using System.Windows.Data;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.IRR;
using PRIVARA.Resources.Properties;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.ViewModels.IncRec
{
    /// <summary>
    /// Reached only through Instance. Dispose clears the static reference, so the next Instance
    /// read creates a fresh object that needs InitializeViewModel again.
    /// </summary>
    public class IncrementalCreationFormVM : IIncrementalCreationFormVM, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Tree node pairing a case id with its parent node and data-layer struct. ChildCaseIds is
        /// not set by the constructor and stays null until assigned.
        /// </summary>
        private class CaseIdInfo
        {
            public CaseIdInfo(int caseId, CaseIdInfo parent, IncrementalStruct incStruct)
            {
                CaseId = caseId;
                ParentCase = parent;
                IncStruct = incStruct;
            }

            public int CaseId { get; private set; }
            public CaseIdInfo ParentCase { get; private set; }
            public List<CaseIdInfo> ChildCaseIds { get; set; }
            public IncrementalStruct IncStruct { get; set; }
        }

        #region Class Fields

        private ICommand _dropCommand;
        private ICommand _dropOnIncRecCommand;
        private ICommand _moveLeftCommand;
        private ICommand _moveRightCommand;
        private ICommand _toggleAllExpanded;
        private ICommand _deleteCaseCommand;
        private ICommand _deleteSelectedCaseCommand;
        private ICommand _activateCaseCommand;
        private ICommand _contextMenuAddIncremental;

        /// <summary>
        /// Owns the incremental tree (WorkList) and performs the creates, moves and deletes; every
        /// rebuild of the view models reads its WorkList. It is null until LoadIncrementals runs
        /// and again after Dispose, and IsEditable treats null as editable.
        /// </summary>
        private IncrementalCases _incrementalsDAL;

        /// <summary>
        /// While true, the column checkbox setters only store and announce their value and skip
        /// SetChildPropertyRecursive, so bulk resets do not push updates to the data layer.
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// Rows queued by callers through CasesToAdd; the next LoadIncrementals turns them into
        /// incremental cases and then empties the list.
        /// </summary>
        private IList<DataRow> _casesToAdd;

        /// <summary>
        /// Kept in fields so the same delegate instance can later be handed to removeEventHandler,
        /// as LoadCases, OnScenarioChanged and OnCaseListLoaded do with _onCasListLoaded.
        /// </summary>
        private Func<object, PhdEventArgs<string>, bool> _onCaseChanging;
        private Func<object, PhdEventArgs<string>, bool> _onCasListLoaded;
        private Func<object, PhdEventArgs<string>, bool> _onScenarioChanged;
        private Action<object, PhdEventArgs<DataRow>> _onCaseDataUpdated;

        private localEventCl _lclEvent;

        private bool _allExpanded;
        /// <summary>
        /// Tri-state: null means no explicit expand or collapse-all choice and leaves _allExpanded
        /// as it is.
        /// </summary>
        private bool? _expansionState;

        /// <summary>
        /// Holds the view model objects currently expanded. A rebuild replaces every object, so
        /// callers convert this set to case ids before clearing it and re-expand by id afterwards.
        /// </summary>
        private ObservableCollection<object> _expandedItems;

        private string _filterText;

        // check bools
        private bool _selectAllColumnCheck;
        private bool _dailyColumnCheck;
        private bool _forecastsColumnCheck;
        private bool _ecoOptionsColumnCheck;
        private bool _fiscalModelsColumnCheck;
        private bool _generalInfoColumnCheck;
        private bool _investmentsColumnCheck;
        private bool _monthlyProductionColumnCheck;
        private bool _ownershipColumnCheck;
        private bool _productionTestsColumnCheck;
        private bool _expenseColumnCheck;
        private bool _revenueColumnCheck;
        private bool _shrinkageColumnCheck;

        private ICollectionView _incrementalsDataView;
        private object[] _selectedCases;

        public PhdEventMgrCl _eventMgr;

        /// <summary>
        /// Case id the form last treated as current; incoming Case_Changed ids are compared with it
        /// to skip redundant reloads.
        /// </summary>
        private int _activeCaseId;

        /// <summary>
        /// Set by ActivateCaseExecuted just before it changes the current case, so OnCaseChanging
        /// or OnCaseListLoaded updates state without rebuilding the tree; those handlers reset it.
        /// </summary>
        private bool _isFromActivateCase = false;

        private static IncrementalCreationFormVM _instance;
        /// <summary>
        /// True when a case or scenario change arrived while the case list was still loading.
        /// OnCaseListLoaded acts only while this is set.
        /// </summary>
        private bool _waitingOnCaseList = false;
        #endregion

        public static IncrementalCreationFormVM Instance
        {
            get
            {
                // Created lazily on first access, and the constructor is private, so this is the
                // only way to get the object. Creating it does not initialize it.
                return _instance ?? (_instance = new IncrementalCreationFormVM());
            }
        }

        /// <summary>
        /// Pushes the current case's name into its tree node. It does nothing when no instance
        /// exists or the current case has no node in the tree.
        /// </summary>
        public static void UpdateCurrentCaseData()
        {
            if(_instance == null)
                return;

            IIncrementalCreationViewModel viewModel = _instance.GetCaseById(CurrentUserClass.Instance.CurrentCaseId);

            if (viewModel == null || viewModel.CaseId != CurrentUserClass.Instance.CurrentCaseId)
                return;

            viewModel.Casename = CurrentCaseCl.Instance.CaseName;
        }

        private IIncrementalCreationViewModel GetCaseById(int pCaseId)
        {
            return GetCaseById(Incrementals, pCaseId);
        }

        /// <summary>
        /// Depth-first, pre-order search: each node is checked before its children and the first
        /// match wins. With duplicate ids, the one reached first from the top of the list is
        /// returned. A null or empty list yields null.
        /// </summary>
        public IIncrementalCreationViewModel GetCaseById(ObservableCollection<IIncrementalCreationViewModel> pIncrementals, int pCaseId)
        {
            if (pIncrementals != null && pIncrementals.Any())
            {
                foreach (var inc in pIncrementals)
                {
                    if (inc.CaseId == pCaseId)
                        return inc;

                    if (inc.ChildRows != null && inc.ChildRows.Any())
                    {
                        var found = GetCaseById(inc.ChildRows, pCaseId);
                        if (found != null)
                            return found;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Private so that Instance is the only way to create the object; it does no setup of its
        /// own.
        /// </summary>
        private IncrementalCreationFormVM()
        {
        }

        #region Commands

        /// <summary>
        /// Each command is created on first read and cached, so bindings always receive the same
        /// instance. DropCommand handles drops onto the tree in general; DropOnIncRecCommand
        /// handles drops onto a specific node.
        /// </summary>
        public ICommand DropCommand
        {
            get
            {
                if (_dropCommand == null)
                {
                    _dropCommand = new DelegateCommand<DropCommandParameterNew>(DropExecute, CanDropCases);
                }
                return _dropCommand;
            }
        }

        public ICommand DropOnIncRecCommand
        {
            get
            {
                if (_dropOnIncRecCommand == null)
                {
                    _dropOnIncRecCommand = new DelegateCommand<DropCommandParameterNew>(DropOnIncRecExecute, DropOnIncRecCanExecute);
                }
                return _dropOnIncRecCommand;
            }
        }

        public ICommand MoveLeftCommand
        {
            get
            {
                if (_moveLeftCommand == null)
                {
                    _moveLeftCommand = new DelegateCommand(MoveLeftExecute, CanMoveLeft);
                }
                return _moveLeftCommand;
            }
        }

        public ICommand MoveRightCommand
        {
            get
            {
                if (_moveRightCommand == null)
                {
                    _moveRightCommand = new DelegateCommand(MoveRightExecute, CanMoveRight);
                }
                return _moveRightCommand;
            }
        }

        public ICommand ToggleAllExpandedCommand
        {
            get
            {
                if (_toggleAllExpanded == null)
                {
                    _toggleAllExpanded = new DelegateCommand<bool>(ToggleAllExpandedExecute);
                }
                return _toggleAllExpanded;
            }
        }

        public ICommand DeleteCaseCommand
        {
            get
            {
                if (_deleteCaseCommand == null)
                {
                    _deleteCaseCommand = new DelegateCommand<IncrementalCreationViewModel>(DeleteCaseExecuted, DeleteCaseCanExecute);
                }
                return _deleteCaseCommand;
            }
        }

        public ICommand DeleteSelectedCaseCommand
        {
            get
            {
                if (_deleteSelectedCaseCommand == null)
                {
                    // Parameterless: it acts on SelectedCases rather than on a command argument.
                    _deleteSelectedCaseCommand = new DelegateCommand(DeleteSelectedCaseExecuted, DeleteCasesCanExecute);
                }
                return _deleteSelectedCaseCommand;
            }
        }

        public ICommand ActivateCaseCommand
        {
            get
            {
                if (_activateCaseCommand == null)
                {
                    _activateCaseCommand = new DelegateCommand<IncrementalCreationViewModel>(ActivateCaseExecuted);
                }
                return _activateCaseCommand;
            }
        }

        /// <summary>
        /// Receives the clicked node as its parameter; execution creates an incremental case for
        /// that node's case.
        /// </summary>
        public ICommand ContextMenuCreateIncremental
        {
            get
            {
                if (_contextMenuAddIncremental == null)
                {
                    _contextMenuAddIncremental = new DelegateCommand<IncrementalCreationViewModel>(ContextMenuAddIncrementalExecuted, ContextMenuAddIncrementalCanExecute);
                }
                return _contextMenuAddIncremental;
            }
        }

        #endregion

        public ObservableCollection<IIncrementalCreationViewModel> Incrementals { get; private set; }

        public ICollectionView IncrementalsDataView
        {
            get { return _incrementalsDataView; }
            // Assigned on each LoadIncrementals with the default view of a new Incrementals
            // collection, so the filter is reattached every time. DeferRefresh holds back the
            // refresh until the using block ends, so setting Filter causes one refresh. Only the
            // top-level collection is viewed, so CaseDataFilter itself looks at child names.
            private set
            {
                _incrementalsDataView = value;
                using (_incrementalsDataView.DeferRefresh())
                {
                    _incrementalsDataView.Filter = CaseDataFilter;
                }

                OnPropertyChanged();
            }
        }

        public string FilterText
        {
            get { return _filterText; }
            // Refresh re-runs CaseDataFilter over the top-level items and needs
            // IncrementalsDataView, which exists only after LoadIncrementals. Raising Incrementals
            // afterwards makes bindings on the collection read it again. Setting the same text
            // returns early and triggers no refresh.
            set
            {
                if (_filterText == value)
                    return;
                _filterText = value;
                OnPropertyChanged();
                _incrementalsDataView.Refresh();

                OnPropertyChanged("Incrementals");
            }
        }

        public bool IsInitialized { get; set; }

        public string PendingChangesLabel
        {
            get { return UIResources.PendingChangesLabel; }
        }

        public IList<DataRow> CasesToAdd
        {
            get
            {
                if (_casesToAdd == null)
                    _casesToAdd = new List<DataRow>();

                return _casesToAdd;
            }
        }

        public bool AllExpanded
        {
            get { return _allExpanded; }
            set
            {
                _allExpanded = value;
                OnPropertyChanged();
            }
        }

        public bool? ExpansionState
        {
            get { return _expansionState; }
            // A non-null value also sets AllExpanded, so both properties notify; null stores and
            // announces only ExpansionState. Example: ToggleAllExpandedExecute(true) sets
            // AllExpanded to true, then ExpansionState to true.
            set
            {
                if (value != null)
                    AllExpanded = (bool)value;
                _expansionState = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<object> ExpandedItems
        {
            get
            {
                if (_expandedItems == null)
                    _expandedItems = new ObservableCollection<object>();
                return _expandedItems;
            }
            set
            {
                _expandedItems = value;
                OnPropertyChanged();
            }
        }

        public object[] SelectedCases
        {
            get { return _selectedCases; }
            set
            {
                _selectedCases = value;
                OnPropertyChanged();
            }
        }

        #region Checkbox Columns

        public bool SelectAllColumnCheck
        { 
            get { return _selectAllColumnCheck; } 
            // Every column setter follows this pattern. When IsEditable is false, the assignment
            // is dropped without notification and the bound checkbox keeps its old state. When the
            // form is editable and not loading, the value is copied by reflection to the named
            // property on every node, and the data layer then updates all child cases once. The
            // string must match a public property of IncrementalCreationViewModel, or GetProperty
            // returns null and SetValue throws.
            set
            {
                if (!IsEditable)
                {
                    return;
                }

                _selectAllColumnCheck = value;
                if (!_isLoading)
                    SetChildPropertyRecursive(Incrementals, "SelectAllOptions", value);
                OnPropertyChanged();
            }
        }

        public bool DailyColumnCheck
        {
            get { return _dailyColumnCheck; }
            set
            {
                if (!IsEditable)
                {
                    return;
                }

                _dailyColumnCheck = value;
                if (!_isLoading)
                    SetChildPropertyRecursive(Incrementals, "DailyData", value);
                OnPropertyChanged();
            }
        }

        public bool ForecastsColumnCheck
        {
            get { return _forecastsColumnCheck; }
            set
            {
                if (!IsEditable)
                {
                    return;
                }

                _forecastsColumnCheck = value;
                if (!_isLoading)
                    SetChildPropertyRecursive(Incrementals, "Forecasts", value);
                OnPropertyChanged();
            }
        }

        public bool EcoOptionsColumnCheck
        {
            get { return _ecoOptionsColumnCheck; }
            set
            {
                if (!IsEditable)
                {
                    return;
                }

                _ecoOptionsColumnCheck = value;
                if (!_isLoading)
                    SetChildPropertyRecursive(Incrementals, "EcoOptions", value);
                OnPropertyChanged();
            }
        }

        public bool FiscalModelsColumnCheck
        {
            get { return _fiscalModelsColumnCheck; }
            set
            {
                if (!IsEditable)
                {
                    return;
                }

                _fiscalModelsColumnCheck = value;
                if (!_isLoading)
                    SetChildPropertyRecursive(Incrementals, "FiscalModels", value);
                OnPropertyChanged();
            }
        }

        public bool GeneralInfoColumnCheck
        {
            get { return _generalInfoColumnCheck; }
            set
            {
                if (!IsEditable)
                {
                    return;
                }

                _generalInfoColumnCheck = value;
                if (!_isLoading)
                    SetChildPropertyRecursive(Incrementals, "GeneralInfo", value);
                OnPropertyChanged();
            }
        }

        public bool InvestmentsColumnCheck
        {
            get { return _investmentsColumnCheck; }
            set {
                if (!IsEditable)
                {
                    return;
                }

                _investmentsColumnCheck = value;
                if (!_isLoading)
                    SetChildPropertyRecursive(Incrementals, "Investments", value);
                OnPropertyChanged();
            }
        }

        public bool MonthlyProductionColumnCheck
        {
            get { return _monthlyProductionColumnCheck; }
            // Maps to the node property Monthlyhistory. The reflection lookup is case-sensitive,
            // so the string must keep that exact spelling.
            set {
                if (!IsEditable)
                {
                    return;
                }

                _monthlyProductionColumnCheck = value;
                if (!_isLoading)
                    SetChildPropertyRecursive(Incrementals, "Monthlyhistory", value);

                OnPropertyChanged();
            }
        }

        public bool OwnershipColumnCheck
        {
            get { return _ownershipColumnCheck; }
            set {
                if (!IsEditable)
                {
                    return;
                }

                _ownershipColumnCheck = value;
                if (!_isLoading)
                    SetChildPropertyRecursive(Incrementals, "Ownership", value);
                OnPropertyChanged();
            }
        }

        public bool ProductionTestsColumnCheck
        {
            get { return _productionTestsColumnCheck; }
            set
            {
                if (!IsEditable)
                {
                    return;
                }

                _productionTestsColumnCheck = value;
                // This column maps to the node property TestData, not to a name derived from the
                // column.
                if (!_isLoading)
                    SetChildPropertyRecursive(Incrementals, "TestData", value);
                OnPropertyChanged();
            }
        }

        public bool ExpenseColumnCheck
        {
            get { return _expenseColumnCheck; }
            set
            {
                if (!IsEditable)
                {
                    return;
                }

                _expenseColumnCheck = value;
                if (!_isLoading)
                    SetChildPropertyRecursive(Incrementals, "Expenses", value);
                OnPropertyChanged();
            }
        }

        public bool RevenueColumnCheck
        {
            get { return _revenueColumnCheck; }
            set {
                if (!IsEditable)
                {
                    return;
                }

                _revenueColumnCheck = value;
                if (!_isLoading)
                    SetChildPropertyRecursive(Incrementals, "Revenue", value);
                OnPropertyChanged();
            }
        }

        public bool ShrinkageColumnCheck
        {
            get { return _shrinkageColumnCheck; }
            set {
                if (!IsEditable)
                {
                    return;
                }

                _shrinkageColumnCheck = value;
                if (!_isLoading)
                    SetChildPropertyRecursive(Incrementals, "Shrinkage", value);
                OnPropertyChanged();
            }
        }

        #endregion

        #region Properties

        public int ActiveCaseId
        {
            get { return _activeCaseId; }
            set
            {
                if (_activeCaseId == value)
                    return;
                _activeCaseId = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Editable unless the data layer reports its cases as linked; before any data layer exists
        /// it reports true. The drop, delete and add-incremental can-execute methods and the column
        /// setters all consult it, so bindings depend on the IsEditable notification raised after
        /// reloads.
        /// </summary>
        public bool IsEditable
        {
            get {
                if (_incrementalsDAL == null)
                    return true;

                return !_incrementalsDAL.IsLinked; 
            }
        }

        #endregion

        #region INotifyPropertyChanged interface

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local before the null check, so an unsubscription between the
        /// check and the call cannot null it. CallerMemberName supplies the calling property's name
        /// when none is passed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var propChanged = PropertyChanged;
            if (propChanged != null)
                propChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Tears down in this order: data layer, view models, event subscriptions. _isLoading is
        /// raised for the whole teardown so the column setters cannot write through.
        /// removeWithoutDescendant(0) runs only when the data layer holds entries, and always
        /// before CleanUp. Clearing _instance makes the next Instance read build a new,
        /// uninitialized object.
        /// </summary>
        public void Dispose()
        {
            _isLoading = true;
            if (_incrementalsDAL != null)
            {
                if (_incrementalsDAL.Count > 0)
                    _incrementalsDAL.removeWithoutDescendant(0);
                _incrementalsDAL.CleanUp();
                _incrementalsDAL = null;
            }

            if (Incrementals != null)
            {
                DisposeChildren(Incrementals);
                Incrementals = null;
            }

            if (_lclEvent != null)
            {
                _lclEvent.removeEventHandlers();
                _lclEvent.Dispose();
                _lclEvent = null;
            }

            _isLoading = false;
            IsInitialized = false;
            _instance = null;
        }

        /// <summary>
        /// Event handlers are registered and ActiveCaseId is taken from the current case before
        /// LoadIncrementals, so OnCaseChanging compares against a real id. Events arriving before
        /// IsInitialized is set are ignored by the handlers that check it. LoadIncrementals is
        /// async void and returns at its first await when CasesToAdd holds rows, so IsInitialized
        /// and _isLoading can change before that branch finishes building the tree.
        /// </summary>
        public void InitializeViewModel()
        {
            _isLoading = true;

            ExpandedItems = new ObservableCollection<object>();

            // set up event handlers
            _eventMgr = PhdEventMgrCl.EventManager;
            _lclEvent = new localEventCl();
            _onCaseChanging = OnCaseChanging;
            _onScenarioChanged = OnScenarioChanged;
            _onCasListLoaded = OnCaseListLoaded;
            _onCaseDataUpdated = OnCaseDataUpdated;
            _lclEvent.addEventItem("Case_Changed", _onCaseChanging);
            _lclEvent.addEventItem("Scenario_Changed", _onScenarioChanged);
            _lclEvent.addEventItem("CaseList_CurrentCaseListDataUpdated", _onCaseDataUpdated);

            // This Action delegate is created inline, so unlike the other handlers no field keeps
            // it for later removal.
            _lclEvent.addEventItem("CaseList_Delete", new Action<Object, PhdEventArgs<String>>(OnCaseListDeleted));
            ActiveCaseId = CurrentCaseCl.Instance.CaseId;

            LoadIncrementals();

            IsInitialized = true;

            OnPropertyChanged("IsEditable");
            
            _isLoading = false;
        }

        /// <summary>
        /// Builds a new Incrementals collection and view on each run; the previous collection is
        /// replaced, not cleared. Passing reloadDal false reuses the data layer's current WorkList,
        /// as DeleteCaseExecuted does after the data layer has already dropped the case. Queued
        /// CasesToAdd rows are created on a worker thread behind the loader. The case list is then
        /// told to refresh and the queue is emptied before the tree is built with every node
        /// expanded.
        /// </summary>
        private async void LoadIncrementals(bool reloadDal = true)
        {
            if (_incrementalsDAL == null)
                _incrementalsDAL = new IncrementalCases();
            if(reloadDal)
                _incrementalsDAL.LoadCases(CurrentUser.CurrentCaseId);

            Incrementals = new ObservableCollection<IIncrementalCreationViewModel>();
            IncrementalsDataView = CollectionViewSource.GetDefaultView(Incrementals);

            if (CasesToAdd.Count > 0)
            {
                ShowLoader(true, "Processing");
                await Task.Run(() => _incrementalsDAL.CreateIncrementalCases(CasesToAdd.ToArray()));
                ShowLoader(false, "Processing");
                _eventMgr.Fire("RefreshCaselist", this, new PhdEventArgs<string>("Incrementals", CurrentUser.ScenarioId));
                CasesToAdd.Clear();
            }

            LoadIncrementalsIntoVMRecursive(Incrementals, _incrementalsDAL.WorkList, true);
        }

        /// <summary>
        /// Needs the data layer created by InitializeViewModel. Creates incremental cases for the
        /// rows on a worker thread, rebuilds the tree without auto-expansion, and then expands only
        /// the added case ids, clearing any earlier expansion. Each row must carry a non-null int
        /// CaseCaseId, or Field&lt;int&gt; throws.
        /// </summary>
        public async void AddCases(IList<DataRow> cases)
        {
            ShowLoader(true, "Processing");
            await Task.Run(() => _incrementalsDAL.CreateIncrementalCases(cases.ToArray()));
            ShowLoader(false, "Processing");

            var addedCaseIds = cases.Select(c => c.Field<int>("CaseCaseId")).ToList();
            DisposeChildren(Incrementals);
            Incrementals.Clear();
            LoadIncrementalsIntoVMRecursive(Incrementals, _incrementalsDAL.WorkList);
            ExpandCaseIds(addedCaseIds, true);
            _eventMgr.Fire("RefreshCaselist", this, new PhdEventArgs<string>("Incrementals", CurrentUser.ScenarioId));
        }

        /// <summary>
        /// Lazily yields consecutive slices of at most batchSize items, with the last slice holding
        /// the remainder. Example: 120 items with the default 50 give ranges 0 to 49, 50 to 99 and
        /// 100 to 119. Each slice is a separate list made by GetRange, and an empty list yields
        /// nothing.
        /// </summary>
        private IEnumerable<IEnumerable<T>> BuildListOfSmallerBatches<T>(List<T> fullList, int batchSize = 50)
        {
            for (int i = 0; i < fullList.Count; i += batchSize)
            {
                if ((fullList.Count - i) >= batchSize)
                    yield return fullList.GetRange(i, batchSize);
                else
                    yield return fullList.GetRange(i, (fullList.Count - i));
            }
        }

        /// <summary>
        /// Builds view models depth first from a work list into baseList. Each item is cast to
        /// IncrementalStruct, so the work list must hold that type. An id already present at the
        /// same level is skipped, and droppedCases, when given, supplies the updated name for
        /// freshly dropped cases. IsLoading stays true on each new node while its name and children
        /// are filled in, and is cleared once the node is complete.
        /// </summary>
        private void LoadIncrementalsIntoVMRecursive(ObservableCollection<IIncrementalCreationViewModel> baseList, 
            phdBaseListCl<IRRBaseStruct> _workList, bool expandCases = false, Dictionary<int, DataRow> droppedCases = null)
        {
            foreach (var inc in _workList)
            {
                var incVM = new IncrementalCreationViewModel((IncrementalStruct)inc, _incrementalsDAL);
                incVM.IsLoading = true;
                if (!baseList.Any(x => x.CaseId == incVM.CaseId))
                {
                    if (incVM.CaseId == CurrentUser.CurrentCaseId)
                    {
                        // Inserting at 0 keeps the current case at the top of its own level,
                        // whatever the work-list order.
                        baseList.Insert(0, incVM);
                    }
                    else
                    {
                        baseList.Add(incVM);
                    }
                    if (droppedCases != null)
                    {
                        if (droppedCases.ContainsKey(incVM.CaseId))
                        {
                            var row = droppedCases[incVM.CaseId];
                            incVM.Casename = row.Field<string>("Case Name");
                        }
                    }
                    if (inc.Descendants.Count > 0)
                    {
                        LoadIncrementalsIntoVMRecursive(incVM.ChildRows, inc.Descendants, expandCases, droppedCases);
                    }
                    // With expandCases, every added node goes into ExpandedItems, and children are
                    // added before their parent because recursion happens first.
                    if (expandCases)
                        ExpandCase(incVM);
                    incVM.IsLoading = false;
                }
            }
        }


        /// <summary>
        /// Reloads the tree for the current case. If the case list is still loading, it only
        /// arranges for OnCaseListLoaded to call back later. Otherwise it clears the data layer; in
        /// single-user mode it stops there, leaving the data layer empty and the shown tree
        /// unchanged. In all other cases it reloads, resets the column checkboxes and rebuilds.
        /// Exceptions are logged, not shown.
        /// </summary>
        private void LoadCases(bool expandCases = false)
        {
            if (CaseListViewModel.Instance.Loading)
            {
                // The handler is detached and then attached again; OnCaseListLoaded detaches it
                // itself once it has run.
                _lclEvent.removeEventHandler(_onCasListLoaded);
                _lclEvent.addEventItem("CaseList_Loaded", _onCasListLoaded);
                _waitingOnCaseList = true;
                return;
            }
            if (_incrementalsDAL == null)
                return;
            _incrementalsDAL.Clear();

            if (CurrentUserClass.Instance.InSingleUser) return;

            // Raised before any checkbox is reset, so the column setters below skip
            // SetChildPropertyRecursive and do not push a database update. It is cleared in the
            // finally block; the early returns above leave it as it was.
            _isLoading = true; // set this true so when checkboxes are reset it doesn't try to update SQL

            try
            {
                _incrementalsDAL.LoadCases(CurrentCaseCl.Instance.CaseId);

                // reset check boxes
                SelectAllColumnCheck = false;
                // In a linked, non-editable state each setter returns early, so these resets leave
                // the previous check states in place.
                DailyColumnCheck = false;
                EcoOptionsColumnCheck = false;
                FiscalModelsColumnCheck = false;
                GeneralInfoColumnCheck = false;
                InvestmentsColumnCheck = false;
                MonthlyProductionColumnCheck = false;
                OwnershipColumnCheck = false;
                ProductionTestsColumnCheck = false;
                ExpenseColumnCheck = false;
                RevenueColumnCheck = false;
                ShrinkageColumnCheck = false;

                // Old view models are disposed, children before parents, before the collection is
                // cleared.
                DisposeChildren(Incrementals);
                Incrementals.Clear();

                // add cases to the view model
                LoadIncrementalsIntoVMRecursive(Incrementals, _incrementalsDAL.WorkList, expandCases);
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI, LogLevelEnum.Error);
            }
            finally
            {
                _isLoading = false;
            }
        }


        #region Command Executions

        /// <summary>
        /// A read-only current case blocks every drop, and an editable tree accepts any other drop
        /// without inspecting the data. When not editable, single rows are refused. A list is
        /// accepted only if its items are DataRow or DataRowView, their table has an isIncremental
        /// column, and each row is incremental or has its CaseCaseId in AllBaseCases. Example: ids
        /// 7 (incremental) and 9 (not incremental, not a base case) are refused because of 9. The
        /// first item decides the type, and any exception means refusal.
        /// </summary>
        private bool CanDropCases(DropCommandParameterNew parameter)
        {
            if (CurrentCaseCl.Instance.IsReadOnly)
            {
                return false;
            }

            if (IsEditable)
                return true;

            try
            {
                if (parameter.Data as DataRow != null)
                    return false;

                if (parameter.Data as DataRowView != null)
                    return false;

                if (parameter.Data as IEnumerable<object> != null)
                {
                    var cases = (parameter.Data as IEnumerable<object>).ToList();
                    if (cases.Count == 0)
                        return false;

                    var firstCase = cases.First();
                    if (firstCase is DataRow)
                    {
                        if (!((DataRow)firstCase).Table.Columns.Contains("isIncremental"))
                            return false;
                        return cases.Cast<DataRow>().All(r => (bool)r["isIncremental"] || _incrementalsDAL.AllBaseCases.Contains((int)r["CaseCaseId"]));
                    }
                    if (firstCase is DataRowView)
                    {
                        if (!((DataRowView)firstCase).Row.Table.Columns.Contains("isIncremental"))
                            return false;
                        return cases.Cast<DataRowView>().All(r => (bool)r.Row["isIncremental"] || _incrementalsDAL.AllBaseCases.Contains((int)r.Row["CaseCaseId"]));
                    }
                    if (firstCase is IIncrementalCreationViewModel)
                        return false;
                }
            }
            catch
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Classifies the payload first. A single DataRow or DataRowView is expanded through
        /// GetCasesByBlind into a row list that is added as base cases. A list of rows adds one
        /// base case with AddBaseCase or several with AddBaseCases. A list of view models moves
        /// only its first entry with MoveCaseInTree and marks it expanded. The first item decides
        /// the list's kind. Afterwards the tree is rebuilt and expansion restored by case id, and
        /// errors show a message and are logged.
        /// </summary>
        private async void DropExecute(DropCommandParameterNew parameter)
        {
            if (parameter == null || parameter.Data == null || parameter.TargetObject == null)
                return;

            bool singular = false;
            DataRow singleCase = null;

            List<object> droppedItems;

            try
            {
                droppedItems = null;
                bool dropDataRow = false, dropDataView = false;
                if (parameter.Data as DataRow != null)
                {
                    singleCase = parameter.Data as DataRow;
                    singular = true;
                    dropDataRow = true;
                }
                else if (parameter.Data as DataRowView != null)
                {
                    singleCase = (parameter.Data as DataRowView).Row;
                    singular = true;
                    dropDataRow = true;
                }
                else if (parameter.Data as IEnumerable<object> != null)
                {
                    var pdata = (parameter.Data as IEnumerable<object>).ToList();
                    if (pdata.Count == 0)
                        return;
                    var type = pdata.First();
                    if (type is DataRow)
                    {
                        droppedItems = pdata.Cast<object>().ToList();
                        dropDataRow = true;
                    }
                    else if (type is DataRowView)
                    {
                        droppedItems = pdata.Cast<DataRowView>().Select(view => (object) view.Row).ToList();
                        dropDataRow = true;
                    }
                    else if (type is IIncrementalCreationViewModel)
                    {
                        droppedItems = pdata.Cast<object>().ToList();
                        dropDataView = true;
                    }
                }
                else
                    return;

                // A list whose first item is none of the three handled kinds leaves droppedItems
                // null and ends the drop here.
                if (droppedItems == null && !singular)
                    return;
                
                // dropping from the case list
                if (!singular && dropDataRow)
                {
                    if (droppedItems.Count == 1)
                    {
                        var incId = (int)((DataRow)droppedItems.First())["CaseCaseId"];
                        ShowLoader(true, "Processing");
                        await Task.Run(() => _incrementalsDAL.AddBaseCase(new IRRBaseStruct() { caseId = incId }));
                        ShowLoader(false, "Processing");
                    }
                    else if (droppedItems.Count > 1)
                    {
                        ShowLoader(true, "Processing");
                        await Task.Run(() => _incrementalsDAL.AddBaseCases(droppedItems.Cast<DataRow>().ToArray()));
                        ShowLoader(false, "Processing");
                    }
                }
                else if (singular)// dropping a single case from the case list
                {
                    var childCases = CaseListDataUtilities.Instance.GetCasesByBlind(singleCase);
                    if (childCases != null && childCases.Count > 0)
                    {
                        ShowLoader(true, "Processing");
                        await Task.Run(() => _incrementalsDAL.AddBaseCases(childCases.ToArray()));
                        ShowLoader(false, "Processing");
                        _eventMgr.Fire("RefreshCaselist", this, new PhdEventArgs<string>("Incrementals", CurrentUser.ScenarioId));
                    }
                }
                else if (dropDataView)// moving cases
                {
                    var droppedInc = (IIncrementalCreationViewModel)droppedItems.First();
                    ShowLoader(true);
                    await Task.Run(() => _incrementalsDAL.MoveCaseInTree(droppedInc.BaseStruct));
                    ShowLoader(false);
                    ExpandedItems.Add(droppedInc);
                }

                // expand the cases
                var savedExpandedItems = ExpandedItems.Select(expandedCase => ((IIncrementalCreationViewModel) expandedCase).CaseId).ToList();
                // The expanded set was just captured as case ids because ExpandedItems holds the
                // old view models, which are disposed and replaced below; ExpandCaseIds reapplies
                // it to the new nodes. Every entry must be an IIncrementalCreationViewModel, or
                // the cast throws.
                ExpandedItems.Clear();
                DisposeChildren(Incrementals);
                Incrementals.Clear();
                LoadIncrementalsIntoVMRecursive(Incrementals, _incrementalsDAL.WorkList, false);
                if (savedExpandedItems != null)
                    ExpandCaseIds(savedExpandedItems);
            }
            catch (Exception ex)
            {
                DialogService.Instance.ShowMessage("There was an error adding cases to the incrementals editor.",
                    "Error", false);
                LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI, LogLevelEnum.Error);
            }
        }

        /// <summary>
        /// A single row or row view is never accepted onto a node. A list needs at least one item
        /// and a tree-node target. For dragged view models, the drop is refused when the target is
        /// one of them or when InParentBranch returns true for them. Whatever passes, including
        /// data of other kinds, is finally subject to IsEditable, and exceptions mean refusal.
        /// </summary>
        private bool DropOnIncRecCanExecute(DropCommandParameterNew parameter)
        {
            if(CurrentCaseCl.Instance.IsReadOnly)
            {
                return false;
            }

            if (parameter == null || parameter.Data == null || parameter.TargetObject == null)
                return false;

            try
            {
                if (parameter.Data as DataRow != null)
                    return false;

                if (parameter.Data as DataRowView != null)
                    return false;

                if (parameter.Data as IEnumerable<object> != null)
                {
                    var cases = (parameter.Data as IEnumerable<object>).ToList();

                    if (cases.Count == 0)
                        return false;

                    var target = parameter.TargetObject as IIncrementalCreationViewModel;
                    if (target == null)
                        return false;

                    var firstCase = cases.First();

                    if (firstCase is IIncrementalCreationViewModel)
                    {
                        var vms = cases.Cast<IIncrementalCreationViewModel>().ToList();
                        if (vms.Contains(target))
                            return false;

                        if (target.InParentBranch(vms))
                            return false;
                    }
                }
            }
            catch
            {
                return false;
            }
            

            return IsEditable;
        }

        /// <summary>
        /// Classifies the payload the same way as DropExecute, but attaches cases under the target
        /// node. Rows from the case list become children through AddChildCaseDropCaseList or
        /// AddChildCaseDrop. Each created child's link level feeds UpdateIncrSuffix, and the
        /// updated rows are collected by CaseCaseId so the rebuilt nodes take their new names. A
        /// dragged view model is moved under the target with MoveCaseInTree. The target is then
        /// expanded and the tree rebuilt.
        /// </summary>
        private async void DropOnIncRecExecute(DropCommandParameterNew parameter)
        {
            if (parameter == null || parameter.Data == null || parameter.TargetObject == null)
                return;

            var target = parameter.TargetObject as IIncrementalCreationViewModel;
            if (target == null)
                return;

            bool singular = false;
            DataRow singleCase = null;

            List<object> droppedItems;

            // Keyed by case id. Dictionary.Add throws on a repeated id, and the catch below turns
            // that into the error message.
            Dictionary<int, DataRow> droppedCases = new Dictionary<int, DataRow>();

            try
            {
                droppedItems = null;
                bool dropDataRow = false, dropDataView = false;
                if (parameter.Data as DataRow != null)
                {
                    singleCase = parameter.Data as DataRow;
                    singular = true;
                    dropDataRow = true;
                }
                else if (parameter.Data as DataRowView != null)
                {
                    singleCase = (parameter.Data as DataRowView).Row;
                    singular = true;
                    dropDataRow = true;
                }
                else if (parameter.Data as IEnumerable<object> != null)
                {
                    var pdata = (parameter.Data as IEnumerable<object>).ToList();
                    if (pdata.Count == 0)
                        return;
                    var type = pdata.First();
                    if (type is DataRow)
                    {
                        droppedItems = pdata.Cast<object>().ToList();
                        dropDataRow = true;
                    }
                    else if (type is DataRowView)
                    {
                        droppedItems = pdata.Cast<DataRowView>().Select(view => view.Row).Cast<object>().ToList();
                        dropDataRow = true;
                    }
                    else if (type is IIncrementalCreationViewModel)
                    {
                        droppedItems = pdata.Cast<object>().ToList();
                        dropDataView = true;
                    }
                }
                else
                    return;

                if(droppedItems == null && !singular)
                    return;
                       
                // dropping from the case list
                if (!singular && dropDataRow)
                {
                    if (droppedItems.Count == 1)
                    {
                        var droppedCaseId = ((DataRow) droppedItems.First()).Field<int>("CaseCaseId");
                        ShowLoader(true, "Processing");
                        IncrementalStruct child = null;
                        // The child is assigned inside the worker lambda and read only after the
                        // await completes. A null result means nothing was added, so no name is
                        // updated.
                        await Task.Run(() => child = _incrementalsDAL.AddChildCaseDropCaseList(target.BaseStruct, droppedCaseId));
                        if (child != null)
                        {
                            var inc = CaseListViewModel.Instance.UpdateIncrSuffix((DataRow) droppedItems.First(), child.LinkLevel);
                            droppedCases.Add(droppedCaseId, inc);
                        }
                        ShowLoader(false, "Processing");
                    }
                    else if (droppedItems.Count > 1)
                    {
                        ShowLoader(true, "Processing");
                        List<IncrementalStruct> children = null;
                        await Task.Run(() => children = _incrementalsDAL.AddChildCaseDrop(target.BaseStruct, droppedItems.Cast<DataRow>().ToArray()));
                        if (children != null)
                        {
                            foreach (var inc in CaseListViewModel.Instance.UpdateIncrSuffix(droppedItems.Cast<DataRow>().ToList(), children))
                            {
                                var id = inc.Field<int>("CaseCaseId");
                                droppedCases.Add(id, inc);
                            }
                        }
                        ShowLoader(false, "Processing");
                    }
                    ExpandedItems.Add(target);
                }
                else if(singular)// dropping a single case from the case list
                {
                    var childCases = CaseListDataUtilities.Instance.GetCasesByBlind(singleCase);
                    if (childCases != null && childCases.Count > 0)
                    {
                        ShowLoader(true, "Processing");
                        List<IncrementalStruct> children = null;
                        await Task.Run(() => children = _incrementalsDAL.AddChildCaseDrop(target.BaseStruct, childCases.ToArray()));

                        if (children != null)
                        {
                            foreach (var inc in CaseListViewModel.Instance.UpdateIncrSuffix(childCases, children))
                            {
                                var id = inc.Field<int>("CaseCaseId");
                                droppedCases.Add(id, inc);
                            }
                        }
                        ShowLoader(false, "Processing");
                        _eventMgr.Fire("RefreshCaselist", this, new PhdEventArgs<string>("Incrementals", CurrentUser.ScenarioId));
                    }
                }
                else if (dropDataView)// dropping a view model onto an inc/base case
                {
                    var droppedInc = (IIncrementalCreationViewModel) droppedItems.First();
                    // Dropping a node onto itself returns before the loader or the rebuild starts.
                    if (target == droppedInc)
                        return;
                    ShowLoader(true, "Processing");
                    await Task.Run(() => _incrementalsDAL.MoveCaseInTree(target.BaseStruct, droppedInc.BaseStruct));
                    ShowLoader(false, "Processing");
                    ExpandedItems.Add(target);
                }
                
                // expand the cases
                var savedExpandedItems = ExpandedItems.Select(expandedCase => ((IIncrementalCreationViewModel) expandedCase).CaseId).ToList();
                // Captured as ids for the same reason as in DropExecute: the old view models are
                // about to be disposed and replaced.
                ExpandedItems.Clear();
                DisposeChildren(Incrementals);
                Incrementals.Clear();
                LoadIncrementalsIntoVMRecursive(Incrementals, _incrementalsDAL.WorkList, false, droppedCases);
                if (savedExpandedItems != null)
                    ExpandCaseIds(savedExpandedItems);

            }
            catch (Exception ex)
            {
                DialogService.Instance.ShowMessage("There was an error adding cases to the incrementals editor.",
                        "Error", false);
                LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI, LogLevelEnum.Error);
            }
        }

        private void MoveRightExecute()
        {
            return;
        }

        private bool CanMoveRight()
        {
            return true;
        }

        private void MoveLeftExecute()
        {
            return;
        }

        private bool CanMoveLeft()
        {
            return true;
        }

        #endregion

        #region Event Monitoring

        /// <summary>
        /// Returns true only when it acted on a new case id. While the case list is loading, it
        /// records the id and sets _waitingOnCaseList so OnCaseListLoaded reloads later; in that
        /// path _isFromActivateCase is left for that handler. A change started by
        /// ActivateCaseExecuted updates ActiveCaseId without rebuilding the tree. Otherwise the
        /// tree is reloaded with all nodes expanded and expand-all is set.
        /// </summary>
        private bool OnCaseChanging(object sender, PhdEventArgs<string> ea)
        {
            if (!IsInitialized)
            {
                return false;
            }
            // The event data is cast to int, so Case_Changed must carry the case id as an int.
            int caseId = (int)ea.Data;
            //we need to check this here because the current case may or may not change
            if (CaseListViewModel.Instance.Loading)
            {
                if (this.ActiveCaseId != caseId)
                {
                    ActiveCaseId = caseId;
                }
                _waitingOnCaseList = true;
                return false;
            }

            if (this.ActiveCaseId == caseId)
            {
                return false;
            }

            ActiveCaseId = caseId;
            //if it is from activate Case do not load
            if (!_isFromActivateCase)
            {
                LoadCases(true);
                // LoadCases(true) already expands every node; this also sets ExpansionState and
                // AllExpanded to true.
                ToggleAllExpandedExecute(true);
            }
            OnPropertyChanged("IsEditable");
            _isFromActivateCase = false;
            return true;
        }

        private void OnCaseDataUpdated(object sender, PhdEventArgs<DataRow> e)
        {
            if (!IsInitialized)
            {
                return;
            }
            // Any payload that is not a DataRow is ignored, and a row whose case has no node in
            // the tree changes nothing.
            var row = e.Data as DataRow;
            if (row == null)
                return;
            int caseId = (int)row["CaseCaseId"]; 
            string name = row["Case Name"].ToString();

            var updatedVM = FindCaseRecursive(Incrementals, caseId);
            if (updatedVM == null) // case wasn't found, can stop here
                return;
            updatedVM.Casename = name;
        }

        /// <summary>
        /// Runs only if a change was deferred. It detaches itself first, so later CaseList_Loaded
        /// events go unhandled until the next deferral. The reload is skipped when the deferred
        /// change came from ActivateCaseExecuted, and that flag is cleared either way.
        /// </summary>
        private bool OnCaseListLoaded(object sender, PhdEventArgs<string> ea)
        {
            if (!_waitingOnCaseList)
                return false;
            _lclEvent.removeEventHandler(_onCasListLoaded);

            if (!_isFromActivateCase)
            {
                LoadCases(true);
                ToggleAllExpandedExecute(true);
                OnPropertyChanged("IsEditable");
            }
            _isFromActivateCase = false;
            return true;
        }

        /// <summary>
        /// Adds a node to the selection if it is not already there. A new array is assigned instead
        /// of changing the old one, so the setter raises PropertyChanged. Example: selection [A]
        /// plus B becomes a new array [A, B]; adding A again does nothing.
        /// </summary>
        protected void SelectCase(IIncrementalCreationViewModel viewModel)
        {
            if (viewModel == null || (SelectedCases != null && SelectedCases.Contains(viewModel)))
                return;

            var selectedCasesList = SelectedCases != null ? SelectedCases.ToList() : new List<object>();
            selectedCasesList.Add(viewModel);
            SelectedCases = selectedCasesList.ToArray();
        }

        /// <summary>
        /// Ids with no node in the current tree are skipped. With clearCurrentExpansion left at its
        /// default of true, only the given ids end up expanded.
        /// </summary>
        protected void ExpandCaseIds(IEnumerable<int> caseIds, bool clearCurrentExpansion = true)
        {
            if (clearCurrentExpansion == true)
                ExpandedItems.Clear();

            foreach (var caseId in caseIds)
            {
                var caseVM = FindCaseRecursive(Incrementals, caseId);
                if (caseVM != null)
                    ExpandCase(caseVM);
            }
        }

        /// <summary>
        /// Guarding with Contains keeps each node in ExpandedItems at most once.
        /// </summary>
        private void ExpandCase(IIncrementalCreationViewModel viewModel)
        {
            if (viewModel == null || ExpandedItems.Contains(viewModel))
                return;
            ExpandedItems.Add(viewModel);
        }

        private void ToggleAllExpandedExecute(bool expand)
        {
            ExpansionState = expand;
        }

        /// <summary>
        /// First brings ActiveCaseId in line with the current case, then returns if the chosen node
        /// already is the current case. Otherwise it sets _isFromActivateCase before
        /// ChangeCurrentCase, so the handler that sees the resulting case change updates state
        /// without reloading the tree.
        /// </summary>
        private void ActivateCaseExecuted(IncrementalCreationViewModel incremental)
        {
            if (incremental == null)
                return;

            if (ActiveCaseId != CurrentCaseCl.Instance.CaseId)
            {
                ActiveCaseId = CurrentCaseCl.Instance.CaseId;
            }

            if (CurrentCaseCl.Instance.CaseId == incremental.CaseId)
                return;
            _isFromActivateCase = true;

            // case changing will hanlde updating the user and ScenarioDAL
            CaseUtilities.Instance.ChangeCurrentCase(incremental.CaseId);

        }

        public bool ContextMenuAddIncrementalCanExecute(IncrementalCreationViewModel incremental)
        {
            return IsEditable;
        }

        /// <summary>
        /// Creates an incremental case from the node's case-list row on a worker thread, then
        /// rebuilds the tree. The rebuild expands every node, but ExpandCaseIds then clears that
        /// and leaves only the chosen case expanded. Afterwards the case list is told to refresh.
        /// </summary>
        private async void ContextMenuAddIncrementalExecuted(IncrementalCreationViewModel incremental)
        {
            ShowLoader(true, "Processing");
            var caseRow = CaseListDataUtilities.Instance.GetCaseById(incremental.CaseId);

            await Task.Run(() => _incrementalsDAL.CreateIncrementalCases(new[] { caseRow }));
            ShowLoader(false, "Processing");

            var incCaseId = new List<int>() { incremental.CaseId };
            DisposeChildren(Incrementals);
            Incrementals.Clear();
            LoadIncrementalsIntoVMRecursive(Incrementals, _incrementalsDAL.WorkList, true);
            ExpandCaseIds(incCaseId);
            _eventMgr.Fire("RefreshCaselist", this, new PhdEventArgs<string>("Incrementals", CurrentUser.ScenarioId));
        }

        private bool DeleteCaseCanExecute(IncrementalCreationViewModel incremental)
        {
            return IsEditable;
        }

        /// <summary>
        /// Deletes from the data layer first, then removes the node from the displayed tree. The
        /// removed node keeps its ChildRows, so its subtree's ids can still be gathered and their
        /// incremental icons in the case list turned off. If the deleted node was the current case,
        /// the current case data is force-reloaded. Finally the tree is rebuilt from the already
        /// updated work list without reloading the data layer.
        /// </summary>
        private void DeleteCaseExecuted(IncrementalCreationViewModel incremental)
        {
            _incrementalsDAL.DeleteCase(incremental.BaseStruct);
            RemoveCaseFromUIRecursive(Incrementals, incremental);

            var caseIds = new List<int> { incremental.CaseId };

            if (incremental.ChildRows != null && incremental.ChildRows.Count > 0)
                caseIds.AddRange(GetAllChildCaseIds(incremental));

            if (caseIds.Count > 0)
            {
                CaseListViewModel.Instance.UpdateIncrementalIcon(caseIds, false);
                caseIds.Clear();
            }

            if (incremental.IsCurrentCase)
            {
                CurrentCaseCl.Instance.ForceRefresh = true;
                CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId);
                CaseListViewModel.Instance.UpdateCurrentCaseData();
            }

            LoadIncrementals(false);
        }

        /// <summary>
        /// Walks parent links by id through FindCaseRecursive until it reaches a base case. It
        /// returns null for a null argument or when the direct parent has no node in the tree.
        /// </summary>
        private IIncrementalCreationViewModel GetTopMostBaseIncremental(IncrementalCreationViewModel incremental)
        {
            if (incremental == null)
                return null;
            if (incremental.IsBaseCase)
                return incremental;

            var inc = FindCaseRecursive(Incrementals, incremental.ParentCaseId);
            if (inc == null)
                return null;
            while (!inc.IsBaseCase)
            {
                inc = FindCaseRecursive(Incrementals, inc.ParentCaseId);
            }
            return inc;
        }

        /// <summary>
        /// Collects descendant ids depth first, each child before its own children, and leaves out
        /// the node's own id. Example: A with children B (whose child is D) and C gives [B, D, C].
        /// A null node or null ChildRows yields an empty list.
        /// </summary>
        private IList<int> GetAllChildCaseIds(IIncrementalCreationViewModel vm)
        {
            var childCaseIds = new List<int>();
            if (vm == null)
                return childCaseIds;
            if (vm.ChildRows == null)
                return childCaseIds;
            foreach (var child in vm.ChildRows)
            {
                childCaseIds.Add(child.CaseId);
                if (child.ChildRows != null && child.ChildRows.Count > 0)
                    childCaseIds.AddRange(GetAllChildCaseIds(child));
            }
            return childCaseIds;
        }

        private bool DeleteCasesCanExecute()
        {
            return IsEditable;
        }

        /// <summary>
        /// Asks for confirmation once, and any result other than No or Cancel proceeds. Only
        /// IncrementalCreationViewModel entries are deleted, each through DeleteCaseExecuted, which
        /// rebuilds the tree after every deletion. The selection array keeps referring to the
        /// earlier objects, and each deletion goes through their BaseStruct.
        /// </summary>
        private void DeleteSelectedCaseExecuted()
        {
            if (CurrentCaseCl.Instance.IsReadOnly)
            {
                return;
            }

            if (SelectedCases == null || SelectedCases.Count() == 0)
                return;

            var msg = UIResources.IncrementalCreationDeleteCaseConfirmation;
            var header = UIResources.IncrementalCreationDeleteConfirmationHeader;

            PrivaraDialogResults result = DialogService.Instance.ShowConfirmationDialog(msg, header, PrivaraMessageBoxButtons.YesNo);
            if (result == PrivaraDialogResults.No || result == PrivaraDialogResults.Cancel)
                return;

            foreach (var selected in SelectedCases)
            {
                if (selected is IncrementalCreationViewModel)
                    DeleteCaseExecuted((IncrementalCreationViewModel)selected);
            }
        }

        /// <summary>
        /// Checks the given property on all child cases.  Setting value accordingly.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="property"></param>
        /// <param name="value"></param>
        /// <param name="isChild"></param>
        private void SetChildPropertyRecursive(ObservableCollection<IIncrementalCreationViewModel> list, string property, bool value, bool isChild = false)
        {
            //check all 
            foreach (var inc in list)
            {
                // The property is looked up on the concrete IncrementalCreationViewModel, so every
                // node must be that type or SetValue throws. IsFromSelectAll is true only while
                // the value is assigned. Children are then set recursively with isChild true.
                PropertyInfo propInfo = typeof(IncrementalCreationViewModel).GetProperty(property);
                inc.IsFromSelectAll = true;
                propInfo.SetValue(inc, value);
                inc.IsFromSelectAll = false;
                SetChildPropertyRecursive(inc.ChildRows, property, value, true);
            }

            if (!isChild)
            {
                // Only the outermost call asks the data layer to update all child cases, once the
                // whole tree has been set.
                _incrementalsDAL.updateAllChildCases();
            }
        }

        /// <summary>
        /// Removes the first node whose CaseId matches, at any depth, from the collection that
        /// holds it, and reports whether one was found. Removal is by instance, so caseToRemove
        /// must be the object in the tree. The loop breaks right after Remove because enumerating a
        /// changed ObservableCollection further would throw. _isLoading is raised during the
        /// search.
        /// </summary>
        private bool RemoveCaseFromUIRecursive(ObservableCollection<IIncrementalCreationViewModel> list, IncrementalCreationViewModel caseToRemove)
        {
            bool removed = false;
            _isLoading = true;
            foreach (var curCase in list)
            {
                if (curCase.CaseId == caseToRemove.CaseId)
                {
                    removed = true;
                    list.Remove(caseToRemove);
                    break;
                }

                // recurse
                if (!removed)
                    removed = RemoveCaseFromUIRecursive(curCase.ChildRows, caseToRemove);

                if (removed)
                    break;
            }
            _isLoading = false;
            return removed;
        }

        /// <summary>
        /// Same depth-first, first-match search as GetCaseById, but without a null check on the
        /// list it receives, so every ChildRows it reaches must be non-null.
        /// </summary>
        private IIncrementalCreationViewModel FindCaseRecursive(ObservableCollection<IIncrementalCreationViewModel> list, int caseId)
        {

            IIncrementalCreationViewModel caseInfo = null;

            foreach (var curCase in list)
            {
                if (curCase.CaseId == caseId)
                {
                    caseInfo = curCase;
                    break;
                }

                // recurse
                if (caseInfo == null)
                    caseInfo = FindCaseRecursive(curCase.ChildRows, caseId);

                if (caseInfo != null)
                    break;
            }

            return caseInfo;
        }

        // Filtering methods

        private bool CaseDataFilter(object item)
        {
            // Blank or whitespace text shows everything. Otherwise the text is trimmed and
            // lower-cased for a case-insensitive match, and items that are not tree nodes are
            // hidden.
            if (String.IsNullOrWhiteSpace(_filterText))
            {
                return true;
            }

            var caseViewModel = item as IIncrementalCreationViewModel;

            if (caseViewModel == null)
            {
                return false;
            }

            var trimmed_lowered_filterText = _filterText.ToLower().Trim();

            return FilterParentCase(caseViewModel, trimmed_lowered_filterText);
        }

        /// <summary>
        /// A top-level node stays visible when its own name or a direct child's name contains the
        /// text; deeper descendants are not checked. Example: the filter "well" keeps a node named
        /// "Base" whose child is "Well 2", but not if "Well 2" were a grandchild.
        /// </summary>
        private bool FilterParentCase(IIncrementalCreationViewModel caseViewModel, string filterText)
        {

            if (caseViewModel == null)
            {
                return false;
            }

            return GetFormattedCaseName(caseViewModel).Contains(filterText) || caseViewModel.ChildRows
                .Any(child => GetFormattedCaseName(child).Contains(filterText));
        }

        private string GetFormattedCaseName(IIncrementalCreationViewModel caseViewModel)
        {
            // Null names become empty so Contains never sees null. ToLower uses the current
            // culture, the same way the filter text is prepared.
            return (caseViewModel.Casename ?? String.Empty).ToLower().Trim();
        }
        #endregion

        /// <summary>
        /// The data must be a List&lt;int&gt; of case ids; anything else is ignored. Only the
        /// displayed tree changes: each found node is removed, and its icon and its descendants'
        /// icons are turned off in the case list. The data layer is not called here.
        /// </summary>
        private void OnCaseListDeleted(object sender, PhdEventArgs<string> ea)
        {
            var caseIds = ea.Data as List<int>;
            if (caseIds == null || caseIds.Count == 0)
                return;

            foreach (var caseId in caseIds)
            {
                var inc = FindCaseRecursive(Incrementals, caseId) as IncrementalCreationViewModel;
                if (inc != null)
                {
                    RemoveCaseFromUIRecursive(Incrementals, inc);
                    var caseIdList = new List<int>();
                    caseIdList.Add(inc.CaseId);
                    if (inc.ChildRows != null && inc.ChildRows.Count > 0)
                        caseIdList.AddRange(GetAllChildCaseIds(inc));

                    if (caseIdList.Count > 0)
                    {
                        CaseListViewModel.Instance.UpdateIncrementalIcon(caseIdList, false);
                        caseIdList.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Always returns false. While the case list loads, it defers the same way LoadCases does;
        /// otherwise it reloads with all nodes expanded, announces IsEditable and sets expand-all.
        /// </summary>
        private bool OnScenarioChanged(object sender, PhdEventArgs<string> ea)
        {
            if (!IsInitialized)
            {
                return false;
            }
            var editMode = IsEditable;
            if (CaseListViewModel.Instance.Loading)
            {
                _lclEvent.removeEventHandler(_onCasListLoaded);
                _lclEvent.addEventItem("CaseList_Loaded", _onCasListLoaded);
                _waitingOnCaseList = true;
                return false;
            }
            LoadCases(true);

            OnPropertyChanged("IsEditable");
            ToggleAllExpandedExecute(true);
            return false;
        }


        /// <summary>
        /// Starts or stops the loading overlay over the application's main window. Callers wrap
        /// each worker-thread data-layer call with a start and a stop.
        /// </summary>
        public void ShowLoader(bool show, string message = "Processing")
        {
            var window = System.Windows.Application.Current.MainWindow;
            if (show)
            {
                LoadingViewModel.Instance.StartLoading(window, message);
            }
            else
            {
                LoadingViewModel.Instance.StopLoading(window);
            }
        }

        /// <summary>
        /// Disposes post-order, children before their parent. The collections themselves are not
        /// emptied, so callers clear Incrementals right afterwards.
        /// </summary>
        private void DisposeChildren(ObservableCollection<IIncrementalCreationViewModel> items)
        {
            foreach (var inc in items)
            {
                if (inc.ChildRows != null && inc.ChildRows.Count > 0)
                {
                    DisposeChildren(inc.ChildRows);
                }
                inc.Dispose();
            }
        }

        #endregion
    }
}
