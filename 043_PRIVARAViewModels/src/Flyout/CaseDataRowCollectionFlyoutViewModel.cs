/*
 * Base view models for flyouts that list cases. CaseFlyoutViewModel subscribes to the case-changed
 * and sort-order events through LclEvent, tracks the active case id and holds the command slots.
 * The generic subclass owns the CaseData collection, its filtered view, the selection, the
 * expanded set and a search provider. On a case change or a sort change it snapshots dirty user
 * edits into a CaseIdInfo tree, rebuilds CaseData through LoadCases, re-adds the snapshot cases
 * with AddCases, restores their edits with UpdateFromCachedData, then re-expands and reselects.
 * Initialized is used as a usage count, and teardown happens only when it reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using PRIVARA.Resources.Properties;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.ViewModels.IncRec;

// ReSharper disable once CheckNamespace
namespace PRIVARA.ViewModels.Flyout
{
    // *** Guidelines for making flyouts that follow a case_list_viewmodel model ***
    // Use a variant of this class as the base in most instances where a flyout follows the CaseListViewModel model
    // Never use this class directly - create a child class
    // if the child class is going to act as the base for future children classes declare this abstract and give it a template param using the same name as the childclass
    // when used as a template param it should look like: CaseDataRowCollectionFlyoutViewModel<MyClass>

    public abstract class CaseDataRowCollectionFlyoutViewModel<T> : CaseFlyoutViewModel where T : CaseDataRowViewModel
    {
        #region "Private Vars"

        private ObservableCollection<T> _caseData;
        private ObservableCollection<T> _expandedCases;
        /// <summary>
        /// Holds the current selection; SelectCase and SelectAndView only ever put T items in it,
        /// and callers replace the whole array so that the setter fires.
        /// </summary>
        private object[] _selectedCases;
        private DataRowSearchViewModel<T> _searchProvider;
        private T _bringCaseIntoView;
        private bool _allExpanded;
        private bool _allCases;
        /// <summary>
        /// A nullable flag: null means no all-expanded request is pending, and a non-null value is
        /// copied into AllExpanded when set.
        /// </summary>
        private bool? _dataAllExpandedState;
        private string _filterText;
        private ICollectionView _caseDataView;
        /// <summary>
        /// Snapshot of dirty edits that lives between CacheUnsavedChanges and ReloadUnsavedChanges;
        /// null means there is nothing to restore.
        /// </summary>
        private List<CaseIdInfo> _unsavedChanges;

        #endregion // Private Vars

        #region "Constructors"

        /// <summary>
        /// The base constructor registers the event handlers and reads ignoreSort, so this runs
        /// before any subclass constructor body.
        /// </summary>
        protected CaseDataRowCollectionFlyoutViewModel(bool ignoreSort = false) : base(ignoreSort)
        {
        }

        #endregion // Constructors

        #region CaseIdInfo Class

        /// <summary>
        /// Holds a local copy of changes the user made to this flyout
        /// </summary>
        private class CaseIdInfo
        {
            /// <summary>
            /// One node per cached case: its id, a link to its parent node (null for a top-level
            /// case) and the opaque object from GetCacheData; FindViewModel walks ParentCase links
            /// to locate the rebuilt view model.
            /// </summary>
            public CaseIdInfo(int caseId, CaseIdInfo parent, object data)
            {
                CaseId = caseId;
                ParentCase = parent;
                CachedData = data;
            }

            public int CaseId { get; private set; }
            public CaseIdInfo ParentCase { get; private set; }
            /// <summary>
            /// Stays null for a leaf case; SaveCaseIdInfo fills it only when the row has child
            /// rows.
            /// </summary>
            public List<CaseIdInfo> ChildCaseIds { get; set; }
            /// <summary>
            /// Passed back unchanged to UpdateFromCachedData once the case has been re-added.
            /// </summary>
            public object CachedData { get; private set; }
        }

        #endregion // CaseIdInfo Class

        #region "Protected Abstracts"

        /// <summary>
        /// Add cases to the view model
        /// </summary>
        /// <param name="cases"></param>
        /// <param name="newParent"></param>
        protected abstract void AddCases(IList<DataRow> cases, T newParent = null);

        /// <summary>
        /// Will be called on sort change and after recompletion refresh.  Should we delete base cases that are empty or just any empty cases
        /// </summary>
        /// <param name="deleteOnlyEmptyCases"></param>
        protected abstract void DeleteEmptyBaseCases(bool deleteOnlyEmptyCases = true);

        /// <summary>
        /// Returns any user entered data fields that will need to be preserved locally to be added back after the data is reloaded
        /// </summary>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        protected abstract object GetCacheData(T viewModel);

        /// <summary>
        /// Set any data on this viewModel based on user entered data fields
        /// </summary>
        /// <param name="newViewModel">The new copy of this view model that was created by the refresh</param>
        /// <param name="data">The data from the old view model that we need to restore</param>
        protected abstract void UpdateFromCachedData(T newViewModel, object data);

        public abstract override string InteractionKey { get; }

        #endregion // "Protected Abstracts"

        // **** EVERYTHING BELOW SHOULD GO IN EVERY CASEDATA FLYOUT ***
        #region "Properties"

        // -- Commands -- 
        public ICommand ToggleAllExpandedCommand { get; private set; }

        // -- Other --
        protected ObservableCollection<T> CaseData
        {
            get
            {
                return _caseData;
            }
            set
            {
                // Unhook the old collection so that later changes to a discarded collection no
                // longer mark this flyout dirty.
                if (_caseData != null)
                {
                    _caseData.CollectionChanged -= CaseDataCollectionChanged;
                }
                if (value != null)
                {
                    value.CollectionChanged += CaseDataCollectionChanged;
                    // A new view with CaseDataFilter is built only for a non-null collection;
                    // setting null keeps the previous CaseDataView.
                    CaseDataView = CollectionViewSource.GetDefaultView(value);
                }
                _caseData = value;
                OnPropertyChanged("CaseData");
                // EmptyCases is computed from CaseData, so its binding must be told to re-read.
                OnPropertyChanged("EmptyCases");
                OnPropertyChanged("ActiveCaseId");
            }
        }

        public ICollectionView CaseDataView
        {
            get { return _caseDataView; }
            private set
            {
                _caseDataView = value;
                // DeferRefresh makes the filter assignment refresh the view once, when the using
                // block ends. The setter dereferences value, so it must not be null, and the
                // CaseData setter only passes non-null views.
                using (_caseDataView.DeferRefresh())
                {
                    _caseDataView.Filter = CaseDataFilter;
                }
                OnPropertyChanged("CaseDataView");
            }
        }

        public object[] SelectedCases
        {
            get
            {
                return _selectedCases;
            }
            set
            {
                // Set raw data
                _selectedCases = value;
                OnPropertyChanged("SelectedCases");
                // Subclasses react to selection changes through this hook after the property
                // notification has gone out.
                OnSelectedCasesUpdated();
            }
        }

        public ObservableCollection<T> ExpandedCases
        {
            get
            {
                return _expandedCases;
            }
            set
            {
                _expandedCases = value;
                OnPropertyChanged("ExpandedCases");
            }
        }

        public DataRowSearchViewModel<T> SearchProvider
        {
            get
            {
                return _searchProvider;
            }
            set
            {
                _searchProvider = value;
                OnPropertyChanged("SearchProvider");
            }
        }

        public T BringCaseIntoView
        {
            get
            {
                return _bringCaseIntoView;
            }
            set
            {
                _bringCaseIntoView = value;
                OnPropertyChanged("BringCaseIntoView");
            }
        }

        public bool AllExpanded
        {
            get { return _allExpanded; }
            set
            {
                _allExpanded = value;
                OnPropertyChanged("AllExpanded");
            }
        }

        public bool? DataAllExpandedState
        {
            get { return _dataAllExpandedState; }
            set
            {
                // A null state leaves AllExpanded unchanged. ToggleAllExpandedExecute(true) sets
                // both values to true.
                if (value.HasValue)
                {
                    AllExpanded = value.Value;
                }
                _dataAllExpandedState = value;
                OnPropertyChanged("DataAllExpandedState");
            }
        }


        public string FilterText
        {
            get { return _filterText; }
            set
            {
                // Skipping an unchanged value avoids re-running the filter over every row.
                if (_filterText == value) { return; }
                _filterText = value;
                OnPropertyChanged("FilterText");
                // Refresh the search results, and update the tab text
                _caseDataView.Refresh();
                OnPropertyChanged("CaseData");
            }
        }

        #endregion // Properties

        #region "Commands"

        protected virtual void ToggleAllExpandedExecute(bool allExpanded)
        {
            DataAllExpandedState = allExpanded;
        }

        protected virtual bool ToggleAllExpandedCanExecute(bool allExpanded)
        {
            // True only when at least one case has child rows; a null or empty CaseData gives
            // false.
            if (CaseData != null && CaseData.Count > 0)
            {
                return CaseData.Any(caseVm => caseVm.ChildRows.Count > 0);
            }
            return false;
        }

        #endregion // Commands

        #region "Private Methods"

        protected string GetFormattedCaseName(DataRowViewModel caseViewModel)
        {
            // Reads the "Case Name" column; a null value becomes empty. The result is lower-cased
            // and trimmed the same way CaseDataFilter treats the filter text, so "  Smith V Jones
            // " becomes "smith v jones".
            return ((string)caseViewModel.Row["Case Name"] ?? String.Empty).ToLower().Trim();
        }

        #region "Events"

        /// <summary>
        /// Any add, remove or reset marks the flyout dirty, except on RecompletionsViewModel.
        /// UpdateOnSortChanged later overwrites IsDirty after its own rebuild.
        /// </summary>
        protected virtual void CaseDataCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            //don't set the dirty flag when recompletions adds to the cases to update the Rec Completion flag
            var recompCompalationsViewModel = this as RecompletionsViewModel;
            if (recompCompalationsViewModel == null)
            {
                IsDirty = true;
            }

            OnPropertyChanged("EmptyCases");
            OnPropertyChanged("ActiveCaseId");
        }

        private void SearchProviderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to Results matters here. The first hit is selected only when a
            // selection array already exists.
            if (e.PropertyName == "Results")
            {
                if (SearchProvider.ResultCount > 0 && SelectedCases != null)
                {
                    SelectAndView(SearchProvider.Results[0]);
                }
            }
        }

        #endregion // Events

        #region "Initialization"

        protected override void OnSortChanged(SortFieldViewModelCollection fields)
        {
            base.OnSortChanged(fields);
            // SearchProvider is created in InitializeViewModel, so a sort event that arrives
            // before initialisation only updates the base sort state.
            if (SearchProvider == null)
            {
                return;
            }
            UpdateOnSortChanged();
        }

        protected override void InitializeCommands()
        {
            base.InitializeCommands();
            // The command parameter is the requested state, which the can-execute check ignores.
            ToggleAllExpandedCommand = new DelegateCommand<bool>(ToggleAllExpandedExecute, ToggleAllExpandedCanExecute);
        }

        protected override void OnCaseChanged(int caseId)
        {
            base.OnCaseChanged(caseId);
            // Before initialisation there is no data to rebuild; the base class has already
            // updated the active id.
            if (Initialized == 0 || ExpandedCases == null)
            {
                return;
            }

            // We want to reexpand and highlight the cases we were previously on
            var previousCaseIds = ExpandedCases.Select(expandedCase => expandedCase.CaseId).ToList();
            // Also if we have an incomplete case that we're working on, we want to add it back
            ExpandedCases.Clear();
            // The order matters: edits are cached before ReloadCases disposes the old view models,
            // and restored before ExpandCaseIds so that re-added cases can be found by id.
            // ExpandCaseIds clears the expanded set again itself.
            CacheUnsavedChanges();
            ReloadCases();
            ReloadUnsavedChanges();
            ExpandCaseIds(previousCaseIds);

            SelectCaseOnCaseChanged(caseId);
        }

        private void CacheUnsavedChanges()
        {
            // A snapshot is taken only when the flyout is dirty; otherwise null tells
            // ReloadUnsavedChanges to keep the freshly loaded data.
            if (IsDirty && CaseData != null)
            {
                _unsavedChanges = new List<CaseIdInfo>();
                foreach (var caseVm in CaseData)
                {
                    SaveCaseIdInfo(caseVm, _unsavedChanges, null);
                }
            }
            else
            {
                _unsavedChanges = null;
            }
        }

        private void ReloadUnsavedChanges()
        {
            if (_unsavedChanges == null) { return; }
            // Calls DeleteEmptyBaseCases(false) before the cached cases are re-added, even when
            // the snapshot list is empty.
            DeleteEmptyBaseCases(false);
            if (_unsavedChanges.Any())
            {
                AddCasesRecursively(_unsavedChanges, null);
            }
            // Clearing the snapshot keeps a later reload from applying the same edits twice.
            _unsavedChanges = null;
        }




        #region SaveLocalChanges


        private void SaveCaseIdInfo(CaseDataRowViewModel viewModel, List<CaseIdInfo> infoList, CaseIdInfo parent)
        {
            if (viewModel == null) { return; }

            // GetCacheData receives null when the row is not a T.
            var caseInfo = new CaseIdInfo(viewModel.CaseId, parent, GetCacheData(viewModel as T));
            if (viewModel.ChildRows != null && viewModel.ChildRows.Any())
            {
                // Depth-first: the children are collected into this node's own list, each linked
                // back to it, before the node is added to infoList.
                caseInfo.ChildCaseIds = new List<CaseIdInfo>();
                foreach (var childVm in viewModel.ChildRows)
                {
                    // Child rows that are not CaseDataRowViewModel become null and are skipped by
                    // the null check.
                    SaveCaseIdInfo(childVm as CaseDataRowViewModel, caseInfo.ChildCaseIds, caseInfo);
                }
            }
            infoList.Add(caseInfo);
        }

        private void AddCasesRecursively(List<CaseIdInfo> infoList, CaseDataRowViewModel parent)
        {
            // Ids whose DataRow can no longer be found are left out of AddCases, but they are
            // still visited in the loop below.
            var dataRows = infoList.Select(item => CaseListDataUtilities.Instance.GetCaseById(item.CaseId)).Where(dataRow => dataRow != null).ToList();
            if (dataRows.Any())
            {
                // For a snapshot of case 10 with children 11 and 12, this first adds row 10 at top
                // level, then the recursive call adds rows 11 and 12 under the view model for 10.
                AddCases(dataRows, parent as T);
            }

            foreach (var caseInfo in infoList)
            {
                var caseVm = FindViewModel(caseInfo);
                // UpdateFromCachedData can receive a null view model when the case was not
                // re-added.
                UpdateFromCachedData(caseVm as T, caseInfo.CachedData);


                if (caseInfo.ChildCaseIds != null && caseInfo.ChildCaseIds.Any())
                {
                    // Children are re-added only when their parent view model was found.
                    if (caseVm != null)
                    {
                        AddCasesRecursively(caseInfo.ChildCaseIds, caseVm);
                    }
                }
            }
        }

        private CaseDataRowViewModel FindViewModel(CaseIdInfo caseInfo)
        {
            if (caseInfo == null) { return null; }

            // A top-level node is searched for in CaseData; a child node is searched for in the
            // ChildRows of its recursively resolved parent.
            if (caseInfo.ParentCase == null)
            {
                return CaseData == null ? null : CaseData.FirstOrDefault(c => c.CaseId == caseInfo.CaseId);
            }

            var parent = FindViewModel(caseInfo.ParentCase);
            return parent.ChildRows != null && parent.ChildRows.Any() ? parent.ChildRows.FirstOrDefault(c => c is CaseDataRowViewModel && ((CaseDataRowViewModel)c).CaseId == caseInfo.CaseId) as CaseDataRowViewModel : null;
        }
        #endregion // SaveLocalChanges

        private void SelectCaseOnCaseChanged(int caseId)
        {
            // If we have a good case id we want to select .. otherwise this process is convoluted so don't worry about it
            if (caseId <= 0)
            {
                return;
            }
            // Searches GetCaseSearchData, which subclasses may widen beyond CaseData.
            var data = GetCaseSearchData();
            if (data == null)
            {
                return;
            }
            var flatCase = data.FirstOrDefault(c => c.CaseId == caseId);
            if (flatCase != null)
            {
                ExpandCase(flatCase);
                // SelectCase adds to the existing selection rather than replacing it.
                SelectCase(flatCase);
            }
        }

        protected override void InitializeViewModel()
        {
            // The base class sets SortFields and the active id first, and UpdateOnSortChanged
            // relies on both.
            base.InitializeViewModel();
            ExpandedCases = new ObservableCollection<T>();
            // The provider calls back into GetCaseId and GoToNextCase. It must exist before
            // UpdateOnSortChanged, which dereferences it.
            SearchProvider = new DataRowSearchViewModel<T>(GetCaseId, GoToNextCase);
            SearchProvider.PropertyChanged += SearchProviderPropertyChanged;
            // Performs the first load of CaseData.
            UpdateOnSortChanged();
        }

        #endregion // Initialization

        #region "Destructors"

        protected override void Dispose(bool native)
        {
            // Each Dispose releases one use. Base disposal runs only once the count drops to zero
            // or below, and the count is then clamped to 0.
            Initialized--;

            if (Initialized <= 0)
            {
                // CaseFlyoutViewModel.Dispose forwards only when Initialized <= 0, which holds
                // after the decrement above.
                base.Dispose(native);
                Initialized = 0;

                // Handlers are detached only once the last user releases the flyout.
                if (SearchProvider != null)
                {
                    SearchProvider.PropertyChanged -= SearchProviderPropertyChanged;
                }
                if (CaseData != null)
                {
                    CaseData.CollectionChanged -= CaseDataCollectionChanged;
                }
            }
        }

        #endregion //Destructors

        #endregion // Private Methods

        #region "Protected Methods"

        /// <summary>
        /// ExpandCaseIds, SelectCaseOnCaseChanged and SearchProvider.Data all use this list, so an
        /// override changes what can be found, expanded and selected by id.
        /// </summary>
        protected virtual ObservableCollection<T> GetCaseSearchData()
        {
            return CaseData;
        }

        protected virtual void OnSelectedCasesUpdated() { }

        /// <summary>
        /// Receives filter text that is already lower-cased and trimmed; the default keeps every
        /// row.
        /// </summary>
        protected virtual bool FilterParentCase(T caseViewModel, string filterText)
        {
            return true;
        }

        #endregion // Protected Methods

        // *** Everything below this should go in every CaseData Flyout ***
        #region "Public Properties and Classes"

        public override bool EmptyCases
        {
            get
            {
                // A null collection counts as empty.
                return CaseData == null || CaseData.Count == 0;
            }
        }

        public override bool AllCases
        {
            get { return _allCases; }
            set
            {
                _allCases = value;
                // The hook's return value is ignored here. Setting AllCases does not reload the
                // cases itself.
                OnAllCasesChanged(false);
                OnPropertyChanged("AllCases");
            }
        }


        #endregion // Public Properties

        #region "Public Methods"

        public void ReloadCases()
        {
            var tempCaseData = CaseData; // We're going to set this to null and then reset, so we need a pointer to what this was
            // Setting null unhooks the old collection's change handler before its view models are
            // disposed.
            CaseData = null;
            if (tempCaseData != null)
            {
                foreach (var viewModel in tempCaseData)
                {
                    viewModel.Dispose();
                }
            }
            // LoadCases receives the current AllCases flag; the new collection gets a fresh
            // filtered view through the CaseData setter.
            CaseData = LoadCases(AllCases);
            // SearchProvider must already exist, so this is only valid after InitializeViewModel.
            SearchProvider.Data = GetCaseSearchData();
        }

        protected abstract override int GetCaseId(object dataItem);
        protected abstract ObservableCollection<T> LoadCases(bool allCases);

        protected void SelectCase(T viewModel)
        {
            // Don't select invalid cases, or cases we've already selected
            if (viewModel == null || (SelectedCases != null && SelectedCases.Contains(viewModel))) { return; }
            //process selecting 
            var selectedCases = SelectedCases != null ? SelectedCases.ToList() : new List<object>();
            selectedCases.Add(viewModel);
            SelectedCases = selectedCases.ToArray();
        }
        protected void DeselectCase(T viewModel)
        {
            // Don't deselect invalid cases, or cases we haven't already selected
            if (viewModel == null || SelectedCases == null || !SelectedCases.Contains(viewModel)) { return; }
            //process de-selecting, remove any instances of this view model from the selected cases
            var newSelection = SelectedCases.Where(selected => selected != viewModel);
            SelectedCases = newSelection.ToArray();
        }

        protected void ClearSelectedCases()
        {
            SelectedCases = null;
        }

        protected void ExpandCaseIds(IEnumerable<int> caseIds, bool clearCurrentExpansion = true)
        {
            // Pass false to add to the current expansion instead of replacing it.
            if (clearCurrentExpansion)
            {
                ExpandedCases.Clear();
            }

            var flatCases = GetCaseSearchData();
            foreach (var caseId in caseIds)
            {
                // Ids with no matching row are skipped silently; duplicate ids are absorbed by
                // ExpandCase.
                var matchingCase = flatCases.FirstOrDefault(flatCase => flatCase.CaseId == caseId);
                if (matchingCase != null)
                {
                    ExpandCase(matchingCase);
                }
            }
        }

        protected void ExpandCase(T viewModel)
        {
            // Null or already-expanded rows are ignored, so ExpandedCases never holds duplicates.
            if (viewModel == null || ExpandedCases.Contains(viewModel))
            {
                return;
            }
            ExpandedCases.Add(viewModel);
        }

        protected void CollapseCase(T viewModel)
        {
            // Null rows and rows that are not expanded are ignored.
            if (viewModel == null || !ExpandedCases.Contains(viewModel))
            {
                return;
            }
            ExpandedCases.Remove(viewModel);
        }
        #endregion // Public Methods

        private void UpdateOnSortChanged()
        {
            // Search columns follow the new sort fields before the data is rebuilt.
            SearchProvider.UpdateSearchColumns(SortFields);
            CacheUnsavedChanges();
            // Read before ReloadUnsavedChanges sets the snapshot back to null.
            var hadUnsavedChanges = _unsavedChanges != null;
            ReloadCases();
            ReloadUnsavedChanges();
            // Resets the search provider's selected column once the rebuilt data is in place.
            SearchProvider.ResetSelectedColumn();

            //on sort changed, need to reload case data and try to set the selection on the update row of the current flyout
            SelectCaseOnCaseChanged(CurrentCaseCl.Instance.CaseId);
            // The rebuild itself changes CaseData and sets IsDirty, so it is reset here to
            // whether unsaved edits were restored.
            IsDirty = hadUnsavedChanges;
        }

        #region "Filtering and selecting cases"

        /// <summary>
        /// SearchProviderPropertyChanged must be hooked up to call this method
        ///  -- If this method is called direclty and the results have not yet been updated the selection will fail
        /// </summary>
        /// <param name="dataItem"></param>
        private void SelectAndView(T dataItem)
        {
            // Replaces any multi-selection with this single row and asks the view to scroll to it.
            SelectedCases = new object[1] { dataItem };
            BringCaseIntoView = dataItem;
        }

        private void GoToNextCase()
        {
            if (SearchProvider == null || SearchProvider.Results == null || SearchProvider.Results.Count == 0)
            {
                return;
            }
            // The next hit is chosen after the last selected item and wraps to the first result.
            T selectionTarget = null;
            if (SelectedCases == null || SelectedCases.Length == 0)
            {
                // With no selection, the first result is chosen.
                selectionTarget = SearchProvider.Results[0];
            }
            // We're lucky and just need to select the next result
            else if (SearchProvider.Results.Contains(SelectedCases[SelectedCases.Length - 1]))
            {
                var currentSelectionIndex = SearchProvider.Results.IndexOf(SelectedCases[SelectedCases.Length - 1] as T);
                // When the current item is the last result, the choice wraps to the first result;
                // otherwise the next result is taken.
                selectionTarget = currentSelectionIndex == SearchProvider.ResultCount - 1 ? SearchProvider.Results[0] : SearchProvider.Results[currentSelectionIndex + 1];
            }
            else
            {
                var currentSelection = SelectedCases[SelectedCases.Length - 1] as T;
                // Our current selection is not in the filtered list so we should go to the next in the non-filtered list that is in the filtered list
                var currentIndex = SearchProvider.Data.ToList().IndexOf(currentSelection);
                // A selection that is not in Data leaves the selection unchanged.
                if (currentIndex < 0)
                {
                    return;
                }
                var maxIndex = SearchProvider.Data.Count - 1;

                // A selection on the last Data row wraps to the first result. For example, with D
                // selected, A is chosen.
                if (currentIndex == maxIndex)
                {
                    selectionTarget = SearchProvider.Results[0];
                }
                else
                {
                    var size = SearchProvider.Data.Count;
                    for (int i = currentIndex + 1; i < size; i++)
                    {
                        var dataItem = SearchProvider.Data[i];
                        if (SearchProvider.Results.Contains(dataItem))
                        {
                            selectionTarget = dataItem;
                            break;
                        }
                        // The scan reached the end without a hit, so it wraps to the first result.
                        if (i == maxIndex)
                        {
                            selectionTarget = SearchProvider.Results[0];
                        }
                    }
                }
            }
            if (selectionTarget == null)
            {
                return;
            }
            SelectAndView(selectionTarget);
        }

        private bool CaseDataFilter(object item)
        {
            // Blank or whitespace filter text shows every row.
            if (string.IsNullOrWhiteSpace(_filterText))
            {
                return true;
            }
            var caseViewModel = item as T;
            if (caseViewModel == null)
            {
                // Once a filter is active, items that are not T are hidden.
                return false;
            }
            var filterText = _filterText.ToLower().Trim();         
            return FilterParentCase(caseViewModel, filterText);          
        }

        #endregion // Filtering and selecting cases
    }

    /// <summary>
    /// Registers the sort-order event (unless IgnoreSort is set) and the case-changed event in its
    /// constructor, routes them to the virtual OnSortChanged and OnCaseChanged, tracks
    /// ActiveCaseId, and exposes command properties for subclasses to assign.
    /// </summary>
    public abstract class CaseFlyoutViewModel : FlyoutViewModelBase, IActiveCaseViewModel
    {
        #region "Private Vars"

        private Func<object, PhdEventArgs<SortFieldViewModelCollection>, bool> _sortChangedHandler;
        private Func<object, PhdEventArgs<string>, bool> _caseChangedHandler;
        private int _activeCaseId;
        private SortFieldViewModelCollection _sortFields;
        private string _emptyCasesLabel;
        private ICommand _dropCasesCommand;
        private ICommand _deleteAllCasesCommand;
        private ICommand _deleteCaseCommand;
        private ICommand _activateCaseCommand;
        private ICommand _deleteSelectedCasesCommand;
        private ICommand _editCasesCommand;

        /// <summary>
        /// Counts registrations so that the public RegisterEventHandlers subscribes only once, even
        /// though the constructor also calls it.
        /// </summary>
        private int HandlersRegistered = 0;

        #endregion // Private Vars
        #region "Constructors"

        protected CaseFlyoutViewModel(bool ignoreSort = false)
        {
            // Must be set before RegisterEventHandlers, which reads it to decide whether to
            // subscribe to sort events.
            IgnoreSort = ignoreSort;
            RegisterEventHandlers();
        }

        #endregion // Constructors

        #region "Commands"


        public ICommand EditCasesCommand
        {
            get
            {
                return _editCasesCommand;
            }
            protected set
            {
                _editCasesCommand = value;
                OnPropertyChanged("EditCasesCommand");
            }
        }

        public ICommand DropCasesCommand
        {
            get
            {
                return _dropCasesCommand;
            }
            protected set
            {
                _dropCasesCommand = value;
                OnPropertyChanged("DropCasesCommand");
            }
        }

        public ICommand DeleteAllCasesCommand
        {
            get
            {
                return _deleteAllCasesCommand;
            }
            protected set
            {
                _deleteAllCasesCommand = value;
                OnPropertyChanged("DeleteAllCasesCommand");
            }
        }

        public ICommand DeleteCaseCommand
        {
            get
            {
                return _deleteCaseCommand;
            }
            protected set
            {
                _deleteCaseCommand = value;
                OnPropertyChanged("DeleteCaseCommand");
            }
        }

        public ICommand DeleteSelectedCasesCommand
        {
            get
            {
                return _deleteSelectedCasesCommand;
            }
            protected set
            {
                _deleteSelectedCasesCommand = value;
                OnPropertyChanged("DeleteSelectedCasesCommand");
            }
        }

        public ICommand ActivateCaseCommand
        {
            get
            {
                return _activateCaseCommand;
            }
            set
            {
                _activateCaseCommand = value;
                OnPropertyChanged("ActivateCaseCommand");
            }
        }

        #endregion // Commands

        #region "Public Properties"

        public abstract override string InteractionKey { get; }

        public int ActiveCaseId
        {
            get
            {
                return _activeCaseId;
            }
            set
            {
                // An unchanged id raises no notification.
                if (_activeCaseId == value) { return; }
                _activeCaseId = value;
                OnPropertyChanged("ActiveCaseId");
            }
        }

        public SortFieldViewModelCollection SortFields
        {
            get
            {
                return _sortFields;
            }
            set
            {
                _sortFields = value;
                OnPropertyChanged("SortFields");
            }
        }

        public string EmptyCasesLabel
        {
            get
            {
                return _emptyCasesLabel;
            }
            set
            {
                if (_emptyCasesLabel == value)
                {
                    return;
                }
                _emptyCasesLabel = value;
                OnPropertyChanged("EmptyCasesLabel");
            }
        }

        public string CasesLabel
        {
            get
            {
                // The shared resource text is upper-cased for display.
                return UIResources.Cases.ToUpper();
            }
        }

        public abstract bool EmptyCases
        {
            get;
        }

        public abstract bool AllCases
        {
            get;
            set;
        }

        #endregion // Public Properties

        #region "Protected Properties"

        protected bool IgnoreSort { get; private set; }

        #endregion

        #region "Private Methods"

        private void ActivateCase(object parameter)
        {
            // A null command parameter is ignored.
            if (parameter == null) return;

            //typeof could be a case data viewmodel flyout, incomprec, or recomp flyout row
            var newActiveCaseId = GetCaseId(parameter);

            // Resynchronises ActiveCaseId with the current case before comparing.
            if (ActiveCaseId != CurrentCaseCl.Instance.CaseId)
            {
                ActiveCaseId = CurrentCaseCl.Instance.CaseId;
            }

            // Activating the case that is already current does nothing further.
            if (CurrentCaseCl.Instance.CaseId == newActiveCaseId) { return; }
            // A subclass can block the switch by returning false; the default allows it.
            if (OnAllCasesChanged(true))
            {
                CaseUtilities.Instance.ChangeCurrentCase(newActiveCaseId);
            }
        }

        #region "Events"

        private bool OnSortChangedInternal(object sender, PhdEventArgs<SortFieldViewModelCollection> e)
        {
            // The event payload is passed on as the new sort fields.
            OnSortChanged(e.Data as SortFieldViewModelCollection);
            return false;
        }

        protected virtual void OnSortChanged(SortFieldViewModelCollection fields)
        {
            LoadSort(fields);
            // Set which case is active, in case we get a clear sort notification
            SetActiveId(CurrentCaseCl.Instance.CaseId);
        }

        private bool OnCaseChangedInternal(object sender, PhdEventArgs<string> ea)
        {
            // The payload text is converted to an id; text that cannot be parsed becomes -1.
            var newCaseId = CaseIdFromObject(ea.Data);
            OnCaseChanged(newCaseId);
            return false;
        }

        protected virtual void OnCaseChanged(int caseId)
        {
            SetActiveId(caseId);
        }

        /// <summary>
        /// ActivateCase treats the result as permission to change the current case.
        /// </summary>
        protected virtual bool OnAllCasesChanged(bool activatingCase)
        {
            return true;
        }

        #endregion // Events

        #endregion // Private Methods

        #region "Protected Methods"

        /// <summary>
        /// A hook to adjust the sort fields before LoadSort stores them; the default keeps them as
        /// they are.
        /// </summary>
        protected virtual SortFieldViewModelCollection ProcessSortFields(SortFieldViewModelCollection sortFields)
        {
            return sortFields;
        }

        protected bool DropParameterIsValid(DropCommandParameterNew parameter)
        {
            // Valid only when the parameter, its Data and its TargetObject are all non-null.
            return parameter != null && parameter.Data != null && parameter.TargetObject != null;
        }

        #region "Initialization"

        public void RegisterEventHandlers()
        {
            // A second call, such as an explicit call after the constructor has run, is ignored.
            if (HandlersRegistered > 0) return;

            if (!IgnoreSort)
            {
                _sortChangedHandler = OnSortChangedInternal;
                LclEvent.addEventItem("CaseList_SortOrderLoaded", _sortChangedHandler);
            }
            _caseChangedHandler = OnCaseChangedInternal;
            LclEvent.addEventItem("Case_Changed", _caseChangedHandler);
            HandlersRegistered++;
        }

        protected abstract int GetCaseId(object dataItem);

        protected void SetActiveId(int newId)
        {
            ActiveCaseId = newId;
        }

        /// <summary>
        /// Returns the CaseId if the current object is a valid CaseId, otherwise will return a CaseId of -1
        /// </summary>
        /// <param name="newId"></param>
        protected int CaseIdFromObject(object newId)
        {
            // In this method we're expecting either an integer or a string, so we need to marshall from that input to an int            
            int newActiveCaseId;
            if (newId == null) { return -1; }
            // 42 gives 42, "17" gives 17, and "abc" or null give -1.
            if (newId is int) { newActiveCaseId = (int)newId; }
            else if (!Int32.TryParse(newId.ToString(), out newActiveCaseId)) { newActiveCaseId = -1; }
            return newActiveCaseId;
        }

        protected void LoadSort(SortFieldViewModelCollection fields)
        {
            SortFields = ProcessSortFields(fields);
        }

        protected override void InitializeViewModel()
        {
            base.InitializeViewModel();
            // Starts with an empty label until a subclass sets one.
            EmptyCasesLabel = string.Empty;
            // We need to set SortFields initially
            LoadSort(CaseListViewModel.Instance.SortedFields);
            // Set which case is active
            SetActiveId(CurrentCaseCl.Instance.CaseId);
        }

        protected override void InitializeCommands()
        {
            base.InitializeCommands();
            // The parameter is a row object that subclasses map to an id through GetCaseId.
            ActivateCaseCommand = new DelegateCommand<object>(ActivateCase);
        }

        protected override void Dispose(bool native)
        {
            // Forwards disposal only once the usage count has dropped to zero or below; the
            // generic subclass decrements it first.
            if (Initialized <= 0)
            {
                base.Dispose(native);
            }
        }

        #endregion //Initialization

        #endregion // Protected Methods
    }
}
