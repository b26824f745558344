/*
 * Backs the case list grid. It loads the "TotalBlind" and "CaseList" tables from the shared
 * CaseListDataUtilities on a background worker, publishes them as TableData and ClTableData, and
 * keeps track of the current case, the multi-selection, the expanded blind rows, bookmarks and
 * text-search hits. LoadData starts each load; while Loading is set it stores the latest
 * sort/filter request instead. LoadBackground builds the DataSet under LoadLock, and
 * LoadBackgroundCompleted restores the current case, reselects the earlier case ids and replays
 * any queued request. Commands and menu items built in the constructor, together with events
 * registered on LclEvent, reach this state through the Instance singleton. Delete, duplicate, add
 * and compile run behind a confirmation or save check first. Incremental and recompletion helpers
 * rewrite case-name suffixes and flags on the cached rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.Ribbon;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.GlobalEditor;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.IRR;
using PRIVARA.ProjectsProspects;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.Resources.Properties;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.GroupEconomics;
using PRIVARA.ViewModels.IncRec;
using PRIVARA.ViewModels.Interfaces;
using PRIVARA.ViewModels.Preferences;
using PRIVARA.ViewModels.Reports;
using PRIVARA.ViewModels.ViewModels.CaseList;

namespace PRIVARA.ViewModels.CaseList
{
    /// <summary>
    /// Singleton view model. Its private constructor builds helpers, commands, menus and event
    /// hooks once, and Instance creates it lazily on first access.
    /// </summary>
    public class CaseListViewModel : PhdBaseViewModel
    {
        #region Private Fields

        /// <summary>
        /// Backing store for Instance. The public setter can replace it, and IsUnLinkedScenario
        /// reads it directly.
        /// </summary>
        private static CaseListViewModel _instance;

        /// <summary>
        /// Created on first read of DropCasesCommand and reused after that.
        /// </summary>
        private ICommand _dropCasesCommand;

        /// <summary>
        /// Guards the Loading flag and also the work inside LoadBackground and
        /// LoadDataWithoutThread. Another thread that reads Loading therefore waits while a load
        /// block holds this lock.
        /// </summary>
        public static readonly object LoadLock = new object();
        /// <summary>
        /// Regex template for whole-word search. (?-i) turns off case-insensitive matching inside
        /// the pattern, \b marks word boundaries, and {0} receives the escaped search text. For
        /// example, "Well" becomes (?-i)\bWell\b, which matches "Well 7" but not "Wells".
        /// </summary>
        private const string MatchWholeWordExpression = @"(?-i)\b{0}\b";
        /// <summary>
        /// Pixels of header indentation added for each visible data level beyond the first; see
        /// UpdateHeaderIndentation.
        /// </summary>
        private const int GridRecordIndentationInterval = 16;

        /// <summary>
        /// Both delete flows pass this key to BeginInteraction and EndInteraction, so the
        /// confirmation they close is the one they opened.
        /// </summary>
        public const string DeleteInteractionKey = "CaseListDeleteKey"; 
        
        /// <summary>
        /// Bookmark dialog view model, reused on every OpenBookmarks call. Its SelectCallback
        /// routes back into SelectCases.
        /// </summary>
        private readonly ManageBookmarksViewModel _bookmarksViewModel;
        /// <summary>
        /// Builds the MenuItemViewModel objects for the row and group context menus.
        /// </summary>
        private readonly CaseListUtilities _utility;
        /// <summary>
        /// Shared case-data cache. Every load, lookup, bookmark, delete and expansion change goes
        /// through it.
        /// </summary>
        private readonly CaseListDataUtilities _caseListData;
        /// <summary>
        /// Owns the selected-case dictionary and its change events. SelectedCases, SelectedCount
        /// and FireChangedEvents pass through to it.
        /// </summary>
        private readonly CaseListSelectionProvider _selectionProvider;

        /// <summary>
        /// Holds the "TotalBlind" table of the last completed load. It is null while a reload runs.
        /// </summary>
        private DataTable _tableData;
        /// <summary>
        /// Holds the "CaseList" table of the last completed load. FindCases searches it and
        /// FindNextCase scrolls within it.
        /// </summary>
        private DataTable _clTableData;
        /// <summary>
        /// Written by the load code and read only after LoadBackground has finished with it.
        /// </summary>
        private DataSet _caseListDataSet;
        /// <summary>
        /// The sort fields computed on the worker thread. They are copied into SortedFields only at
        /// completion, so bindings see the new sort at the same time as the new tables.
        /// </summary>
        private SortFieldViewModelCollection _sortedFieldsTemp;
        private SortFieldViewModelCollection _sortedFields;

        private bool _loaded;
        /// <summary>
        /// Reset to false after every load.
        /// </summary>
        private bool _headerInDataRows;
        private bool _loading;
        /// <summary>
        /// Set when LoadData is called during a running load. LoadBackgroundCompleted clears it
        /// once it has taken the longer completion path.
        /// </summary>
        private bool _reload;
        private bool _isScenarioLinked;

        /// <summary>
        /// Sort and filter ids that LoadData stores for LoadBackground; -1 in both means a forced
        /// refresh.
        /// </summary>
        private int _sortId;
        private int _filterId;
        private int _currentCaseIndex;
        private int _visibleDataDepth;
        private int _headerIndentation;
        /// <summary>
        /// Position in _foundCases for FindNextCase. It wraps back to 0 after the last hit.
        /// </summary>
        private int _searchIndex;
        private int _searchId;
        /// <summary>
        /// Case ids collected by CompileGroupCaseExecute and handed to the compile worker.
        /// CompileBackgroundCompleted empties the list.
        /// </summary>
        List<int> _caseIdsToCompile;

        /// <summary>
        /// The handler delegates registered with LclEvent in RegisterEvents are kept in these
        /// fields.
        /// </summary>
        private Func<object, PhdEventArgs<string>, bool> _onFilterChanged;
        private Func<object, PhdEventArgs<string>, bool> _onSortChanged;
        private Func<object, PhdEventArgs<string>, bool> _onCaseSelected;
        private Func<object, PhdEventArgs<string>, bool> _onRefreshCaselist;
        private Func<object, PhdEventArgs<string>, bool> _onCurrentThemeChanged;
        private Func<object, PhdEventArgs<string>, bool> _onCaseSaved;

        /// <summary>
        /// Worker that runs CompileGroup off the UI thread. Its handlers are attached once, in the
        /// constructor.
        /// </summary>
        private readonly BackgroundWorker _compileCaseData;


        /// <summary>
        /// When the sort has groups, holds the list of blind rows that UpdateCurrentCase gets for
        /// the current case.
        /// </summary>
        private IList<DataRow> _currentCaseMap;        
        /// <summary>
        /// Rows matched by the last FindCases call, in table order. It is null before the first
        /// search, and SearchCount reports 0 then.
        /// </summary>
        private IList<DataRow> _foundCases;
        /// <summary>
        /// Expanded blind rows. Changes to this collection write IsExpanded on the rows through
        /// ExpandedItemsCollectionChanged.
        /// </summary>
        private ObservableCollection<DataRow> _expandedItems;
        private DataRow _currentCase;
        private object _scrollTo;
        #region State Fields & Constructors

        /// <summary>
        /// _isFromDelete marks a reload caused by deleting the current case; it holds back the
        /// sort-order events and is cleared at the end of load completion. _reloadCase makes load
        /// completion fire VM_LoadCase. _compileCase means a compile is waiting for the current
        /// case to finish saving.
        /// </summary>
        private bool _isFromDelete, _reloadCase, _compileCase;

        /// <summary>
        /// Chooses between add and remove for the combined bookmark command. UpdateAddingBookmarks
        /// recomputes it from the selection.
        /// </summary>
        bool _addingBookmarks;
        string _addBookmarkLabel, _removeBookmarkLabel;

        /// <summary>
        /// Only the most recent request made during a running load is kept; each new one overwrites
        /// the last.
        /// </summary>
        private ReloadRequest _queuedRequest;
        /// <summary>
        /// Icons looked up once through TryFindResource. A lookup that finds nothing leaves the
        /// field null, so it is tried again on the next read.
        /// </summary>
        private object _addBookmarkIcon, _removeBookmarkIcon;

        #endregion
        private ICommand _pressF11Command;
        private bool _deleting;
        /// <summary>
        /// Set by NewCaseAdd so that the next load completion keeps the new case current instead of
        /// switching to the first case.
        /// </summary>
        private bool _isFromAdd;
        /// <summary>
        /// Case ids stored by SavePriorSelection and consumed by RestorePriorSelection.
        /// </summary>
        private HashSet<int> priorSelection;
        #endregion

        #region Singleton

        /// <summary>
        /// Creates the single instance on first read. The setter lets callers swap or reset it.
        /// </summary>
        public static CaseListViewModel Instance
        {
            get { return _instance ?? (_instance = new CaseListViewModel()); }
            set { _instance = value; }
        }

        /// <summary>
        /// The order of steps matters. Fields and helpers come first, then commands, then menus
        /// that reference those commands, and finally the compile worker wiring.
        /// </summary>
        private CaseListViewModel()
        {
            // Starts in add mode; the labels and icon then show the add variant.
            AddingBookmarks = true;

            _currentCase = null;
            #region InitializeFields

            _utility = new CaseListUtilities();

            _caseListData = CaseListDataUtilities.Instance;

            // Gives the shared economics engine instance an API object before any group compile
            // runs through CaseEco.Instance.
            PRIVARA.PHD.EcoEngine.CaseEco.Instance.PetroToPhdWinAPI = new PetroToPhdWinAPI();

            // The bookmark dialog selects cases by calling back into SelectCases with case ids.
            _bookmarksViewModel = new ManageBookmarksViewModel(_caseListData)
            {
                SelectCallback = SelectCases
            };

            _selectionProvider = new CaseListSelectionProvider(_caseListData);

            // Assigned through the property so that the CollectionChanged handler is attached.
            ExpandedItems = new ObservableCollection<DataRow>();

            HeaderInDataRows = false;
            _loaded = false;

            #endregion

            // Must run before PopulateRowMenuItems and PopulateGroupMenuItems. Those pass
            // AddBookmarkCommand, DeleteCommand, RefreshCommand and others, which would still be
            // null otherwise.
            InitializeCommands();
            RegisterEvents();

            PopulateRowMenuItems();
            PopulateGroupMenuItems();

            _compileCaseData = new BackgroundWorker();
            _compileCaseData.DoWork += CompileBackground;
            _compileCaseData.RunWorkerCompleted += CompileBackgroundCompleted;

            HeaderIndentation = 0;
            // Lets bindings read the search count of 0 at startup.
            OnPropertyChanged("SearchCount");
        }

        #endregion

        #region Properties

        /// <summary>
        /// The "TotalBlind" table shown by the grouped grid. It is set to null at the start of each
        /// load and replaced when the load completes.
        /// </summary>
        public DataTable TableData
        {
            get { return _tableData; }
            set
            {
                _tableData = value;
                OnPropertyChanged("TableData");
            }
        }

        /// <summary>
        /// The "CaseList" table of case rows. FindCases returns 0 while it is null.
        /// </summary>
        public DataTable ClTableData
        {
            get { return _clTableData; }
            set
            {
                _clTableData = value;
                OnPropertyChanged("ClTableData");
            }
        }

        /// <summary>
        /// Published once per completed load. HasGroups chooses between the grouped and flat
        /// lookups in UpdateCurrentCase and SelectCases.
        /// </summary>
        public SortFieldViewModelCollection SortedFields
        {
            get { return _sortedFields; }
            set
            {
                _sortedFields = value;
                OnPropertyChanged("SortedFields");
            }
        }
        /// <summary>
        /// True while the combined command should add bookmarks. It is true when nothing is
        /// selected or any selected row is not bookmarked.
        /// </summary>
        public bool AddingBookmarks
        {
            get { return _addingBookmarks; }
            private set
            {
                _addingBookmarks = value;
                OnPropertyChanged("AddingBookmarks");                
            }
        }
        /// <summary>
        /// Falls back to the singular resource text until UpdateAddingBookmarks sets a label.
        /// </summary>
        public string AddBookmarkLabel
        {
            get
            {
                return string.IsNullOrEmpty(_addBookmarkLabel) ? UIResources.CaseListRowAddBookmarkMenuItemText : _addBookmarkLabel;
            }
            private set
            {
                _addBookmarkLabel = value;
                OnPropertyChanged("AddBookmarkLabel");                
            }
        }
        public string RemoveBookmarkLabel
        {
            get 
            { 
                return string.IsNullOrEmpty(_removeBookmarkLabel) ? UIResources.CaseListRowRemoveBookmarkMenuItemText : _removeBookmarkLabel;
            }
            private set
            {
                _removeBookmarkLabel = value;
                OnPropertyChanged("RemoveBookmarkLabel");                
            }
        }
        /// <summary>
        /// Short verb for the combined bookmark button, taken from the add or remove resource text
        /// according to AddingBookmarks.
        /// </summary>
        public string AddRemoveBookmarkLabel
        {
            get
            {
                return AddingBookmarks ? UIResources.Add : UIResources.Remove;
            }
        }
        /// <summary>
        /// Label plus hotkey of the matching row menu item. For example, label "X" with hotkey "K"
        /// gives "X (K)". A null or empty hotkey gives the label alone.
        /// </summary>
        public string AddRemoveBookmarkHeader
        {
            get
            {
                string text, key;

                if (AddingBookmarks)
                {
                    text = AddBookmarkLabel;
                    key = CaseAddBookmarkMenuItem?.HotKey;
                }
                else
                {
                    text = RemoveBookmarkLabel;
                    key = CaseRemoveBookmarkMenuItem?.HotKey;
                }
                return !String.IsNullOrEmpty(key) ? $"{text} ({key})" : text;
            }
        }
        /// <summary>
        /// Ribbon icon for adding a bookmark, cached after the first successful resource lookup.
        /// </summary>
        public object MainAddBookmarkIcon
        {
            get
            {
                if (_addBookmarkIcon == null)
                {
                    _addBookmarkIcon = Application.Current.TryFindResource("RibbonAddBookmarkIcon");
                }

                return _addBookmarkIcon;
            }
        }
        public object MainRemoveBookmarkIcon
        {
            get
            {
                if (_removeBookmarkIcon == null)
                {
                    _removeBookmarkIcon = Application.Current.TryFindResource("RibbonRemoveBookmarkIcon");
                }

                return _removeBookmarkIcon;
            }
        }
        /// <summary>
        /// Follows AddingBookmarks; UpdateMainBookmarkTitle raises a change for it.
        /// </summary>
        public object AddRemoveBookmarkIcon
        {
            get
            {
                return AddingBookmarks ? MainAddBookmarkIcon : MainRemoveBookmarkIcon;
            }
        }
       
        /// <summary>
        /// Optional check supplied from outside. CaseSelectChildrenCanExecute consults it only when
        /// RowIsGroupCase returns false.
        /// </summary>
        public Func<DataRowView, bool> OptimizedIsParentRecord { get; set; }
        public ICommand AddRemoveBookmarkCommand { get; private set; }
        public ICommand AddBookmarkCommand { get; private set; }
        public ICommand RemoveBookmarkCommand { get; private set; }
        public ICommand ToggleBookmarkCommand { get; private set; }
        public ICommand OpenBookmarksCommand { get; private set; }
        public ICommand InvertSelectionCommand { get; private set; }
        public ICommand SelectActiveCommand { get; private set; }
        public ICommand RefreshCommand { get; private set; }
        public ICommand DuplicateCommand { get; private set; }
        public ICommand CreateIncrementalCommand { get; private set; }
        public ICommand CreateRecompletionCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand AddNewSumPlotCaseCommand { get; private set; }
        public ICommand AddNewNormCurveCaseCommand { get; private set; }
        public ICommand AddNewUnitCaseCommand { get; private set; }
        public ICommand AddNewCaseCommand { get; private set; }
        public ICommand SelectBlindCommand { get; private set; }
        public ICommand SearchCaseListCommand { get; set; }
        public ICommand CompileGroupCaseCommand { get; private set; }
        public ICommand DropCasesCommand
        {
            get
            {

                if (_dropCasesCommand == null)
                {
                    _dropCasesCommand = new DelegateCommand<DropCommandParameterNew>(
                        DropCases, CanDropCases);

                }
                return _dropCasesCommand;
            }
        }
        private void DropCases(DropCommandParameterNew parameter)
        {
            if (parameter != null && parameter.Data != null)
            {

                object targetObject = parameter.TargetObject;
            }
        }
        private bool CanDropCases(DropCommandParameterNew parameter)
        {
            return false;
        }
        #endregion

        #region Group Menu Items

        public MenuItemViewModel BlindDeleteMenuItem { get; private set; }
        public MenuItemViewModel BlindExpandMenuItem { get; private set; }
        public MenuItemViewModel BlindCollapseMenuItem { get; private set; }
        public MenuItemViewModel BlindPrintMenuItem { get; private set; }
        public MenuItemViewModel BlindRefreshMenuItem { get; private set; }
        public MenuItemViewModel BlindSelectAllMenuItem { get; private set; }
        public MenuItemViewModel BlindCollapseAllMenuItem { get; private set; }
        public MenuItemViewModel BlindExpandAllMenuItem { get; private set; }
        #endregion

        #region Row Menu Items

        public MenuItemViewModel CaseActivateMenuItem { get; private set; }
        public MenuItemViewModel CaseAddBookmarkMenuItem { get; private set; }
        public MenuItemViewModel CaseRemoveBookmarkMenuItem { get; private set; }
        public MenuItemViewModel CaseDeleteMenuItem { get; private set; }
        public MenuItemViewModel CaseDuplicateMenuItem { get; private set; }
        public MenuItemViewModel CreateIncrementalMenuItem { get; private set; }
        public MenuItemViewModel CreateRecompletionMenuItem { get; private set; }
        /// <summary>
        /// Built on first read from the economic case types; later reads return the same
        /// collection.
        /// </summary>
        public ObservableCollection<MenuItem> EconomicGroupMenuItems
        {
            get { return _economicGroupMenuItems ?? (_economicGroupMenuItems = GenerateNewCaseMenuItems()); }
            private set
            {
                _economicGroupMenuItems = value;
            }
        }

        /// <summary>
        /// Same as EconomicGroupMenuItems, but for case types whose description is "NONECONOMIC".
        /// </summary>
        public ObservableCollection<MenuItem> NonEconomicGroupMenuItems
        {
            get { return _noneconomicGroupMenuItems ?? (_noneconomicGroupMenuItems = GenerateNewCaseMenuItems(false)); }
            private set
            {
                _noneconomicGroupMenuItems = value;
            }
        }

        /// <summary>
        /// Ribbon buttons for the economic case types, built on first read and reused after that.
        /// </summary>
        public ObservableCollection<ButtonTool> EconomicGroupButtonTools
        {
            get { return _economicGroupButtonTools ?? (_economicGroupButtonTools = GenerateNewCaseButtonTools()); }
            private set
            {
                _economicGroupButtonTools = value;
            }
        }

        public ObservableCollection<ButtonTool> NonEconomicGroupButtonTools
        {
            get { return _noneconomicGroupButtonTools ?? (_noneconomicGroupButtonTools = GenerateNewCaseButtonTools(false)); }
            private set
            {
                _noneconomicGroupButtonTools = value;
            }
        }
        public MenuItemViewModel CaseEditAutoUpdateMenuItem { get; private set; }
        public MenuItemViewModel CasePrintMenuItem { get; private set; }
        public MenuItemViewModel CaseRefreshMenuItem { get; private set; }
        public MenuItemViewModel CaseSelectAllMenuItem { get; private set; }
        public MenuItemViewModel CaseSelectChildrenMenuItem { get; private set; }
        public MenuItemViewModel CaseViewPropertiesMenuItem { get; private set; }
        #endregion

        #region ReportTestMenuItems

        public MenuItemViewModel SingleReportMenuItem { get; private set; }
        public MenuItemViewModel MultiReportMenuItem { get; private set; }

        #endregion

        #region Public Properties

        /// <summary>
        /// Path of blind rows for the current case in grouped mode. UpdateCurrentCase writes the
        /// backing field directly and raises the change itself.
        /// </summary>
        public IList<DataRow> CurrentCaseMap
        {
            get { return _currentCaseMap; }
            set
            {
                _currentCaseMap = value;
                OnPropertyChanged("CurrentCaseMap");
            }
        }
        /// <summary>
        /// Position of the current case in flat mode. Setting the same value raises no
        /// notification.
        /// </summary>
        public int CurrentCaseIndex
        {
            get { return _currentCaseIndex; }
            set
            {
                if (_currentCaseIndex == value) return;
                _currentCaseIndex = value;
                OnPropertyChanged("CurrentCaseIndex");                
            }
        }
        /// <summary>
        /// Swapping the collection moves the CollectionChanged subscription, so only the current
        /// collection drives the IsExpanded values on rows.
        /// </summary>
        public ObservableCollection<DataRow> ExpandedItems
        {
            get { return _expandedItems; }
            set
            {
                if (_expandedItems != null)
                {
                    _expandedItems.CollectionChanged -= ExpandedItemsCollectionChanged;
                }
                _expandedItems = value;
                if (_expandedItems != null)
                {
                    _expandedItems.CollectionChanged += ExpandedItemsCollectionChanged;
                }
            }
        }

        /// <summary>
        /// Setting it replaces the provider's dictionary and raises both SelectedCases and
        /// SelectedCount.
        /// </summary>
        public Dictionary<int, DataRow> SelectedCases
        {
            get { return _selectionProvider.SelectedCases; }
            set
            {
                _selectionProvider.SelectedCases = value;
                OnPropertyChanged("SelectedCases");
                OnPropertyChanged("SelectedCount");
            }
        }

        public int SelectedCount
        {
            get
            {
                return _selectionProvider.SelectedCaseCount;
            }
        }

        /// <summary>
        /// Case ids of the current selection, collected from the keys of the provider's dictionary.
        /// </summary>
        public HashSet<int> SelectedCaseIds
        {
            get { return _selectionProvider.SelectedCases.Keys.ToHashSet(); }
        }

        public bool HeaderInDataRows
        {
            get { return _headerInDataRows; }
            set
            {
                _headerInDataRows = value;
                OnPropertyChanged("HeaderInDataRows");
            }
        }

        /// <summary>
        /// Changes the active case after the save check in CaseUtilities.ChangeCurrentCase. If the
        /// current case has unsaved changes and the user cancels, the change is abandoned.
        /// </summary>
        public DataRow CurrentCase
        {
            get { return _currentCase; }
            set
            {
                // Ignores null, rows from any table other than "CaseList", the row that is already
                // current, and every change while the loading overlay is up.
                if (value == null || value.Table.TableName != "CaseList" || _currentCase == value) return;
                if (LoadingViewModel.Instance.Loading) return;

                var caseId = _caseListData.GetCaseIdByRow(value);
                // A row that is no longer in AllCases is replaced by the first cached case, so the
                // current case always refers to a live row.
                if (!_caseListData.AllCases.Contains(value))
                {
                    value = _caseListData.AllCases.First();
                    caseId = _caseListData.GetCaseIdByRow(value);
                }
                var result = CaseUtilities.Instance.ChangeCurrentCase(caseId);
                // A cancel is honoured only when the current case is dirty. A clean case moves on
                // whatever the dialog result was.
                if (CurrentCaseCl.Instance.Dirty != RecordStatus.Clean && result == PrivaraDialogResults.Cancel) return;
                // UpdateCurrentCase also sets _currentCase from the map lookup; the next line then
                // sets it to the row that was passed in.
                UpdateCurrentCase(caseId);
                _currentCase = value;                
                OnPropertyChanged("CurrentCase");
            }
        }

        /// <summary>
        /// Raises a change on every set, even for the same value. Callers set it to null first so
        /// the final assignment always counts as a change.
        /// </summary>
        public object ScrollTo
        {
            get { return _scrollTo; }
            set
            {
                _scrollTo = value;
                OnPropertyChanged("ScrollTo");
            }
        }

        /// <summary>
        /// Read and written under LoadLock. While set, LoadData queues requests and Refresh does
        /// nothing.
        /// </summary>
        public bool Loading
        {
            get { lock (LoadLock) { return _loading; } }
            set
            {
                lock (LoadLock)
                {
                    _loading = value;
                    OnPropertyChanged("Loading");
                }
            }
        }

        /// <summary>
        /// Recomputes HeaderIndentation whenever the depth really changes.
        /// </summary>
        public int VisibleDataDepth
        {
            get { return _visibleDataDepth; }
            set
            {
                if (_visibleDataDepth == value) return;
                _visibleDataDepth = value;
                OnPropertyChanged("VisibleDataDepth");
                UpdateHeaderIndentation();
            }
        }

        public int HeaderIndentation
        {
            get { return _headerIndentation; }
            set
            {
                if (_headerIndentation == value) return;
                _headerIndentation = value;
                OnPropertyChanged("HeaderIndentation");
            }
        }

        /// <summary>
        /// Set by LoadBackground after the first load and raises no notification. LoadData fires
        /// CaseList_SortOrderPreProcess only once it is true.
        /// </summary>
        public bool Loaded
        {
            get { return _loaded; }
            set
            {
                _loaded = value;
            }
        }
        /// <summary>
        /// Number of rows in the last search result, or 0 before any search.
        /// </summary>
        public int SearchCount
        {
            get { return _foundCases == null ? 0 : _foundCases.Count; }
        }

        public bool IsScenarioLinked
        {
            get { return _isScenarioLinked; }
            set
            {
                _isScenarioLinked = value;
                OnPropertyChanged("IsScenarioLinked");
            }
        }
        #endregion

        #region Icon Properties

        /// <summary>
        /// Each icon getter looks up the current resource on every read. Raising a change after a
        /// theme switch (OnCurrentThemeChanged) therefore makes bindings pick up the new image.
        /// </summary>
        public ImageSource CaseDeleteIcon { get { return PHDWinWPFHelper.GetIconImageFromResource("DeleteMenuIconImage"); } }
        public ImageSource CaseIncrementalIcon { get { return PHDWinWPFHelper.GetIconImageFromResource("CaseIncrementalIconImage"); } }
        public ImageSource CaseRecompletionIcon { get { return PHDWinWPFHelper.GetIconImageFromResource("CaseRecompletionIconImage"); } }
        public ImageSource CaseGelUnitIcon { get { return PHDWinWPFHelper.GetIconImageFromResource("CaseGelUnitIconImage"); } }
        public ImageSource CaseAllocationGelUnitIcon { get { return PHDWinWPFHelper.GetIconImageFromResource("CaseAllocationGelUnitIconImage"); } }
        public ImageSource CaseNonGelAllocationUnitIcon { get { return PHDWinWPFHelper.GetIconImageFromResource("CaseNonGelAllocationUnitIconImage"); } }
        public ImageSource CaseNonGelUnitIcon { get { return PHDWinWPFHelper.GetIconImageFromResource("CaseNonGelIconImage"); } }
        public ImageSource CaseProjectionUnitIcon { get { return PHDWinWPFHelper.GetIconImageFromResource("CaseProjectionUnitIconImage"); } }
        public ImageSource CaseAggregateUnitIcon { get { return PHDWinWPFHelper.GetIconImageFromResource("CaseAggregateUnitIconImage"); } }
        public ImageSource CaseSummaryPlotIcon { get { return PHDWinWPFHelper.GetIconImageFromResource("CaseSummaryPlotMenuIconImage"); } }
        public ImageSource CaseNormalizedCurveIcon { get { return PHDWinWPFHelper.GetIconImageFromResource("CaseNormalizedCurveMenuIconImage"); } }
        public ImageSource CaseIncomeTaxIcon { get { return PHDWinWPFHelper.GetIconImageFromResource("CaseIncomeTaxIconImage"); } }
        public ImageSource CaseGasPlantIcon { get { return PHDWinWPFHelper.GetIconImageFromResource("CaseGasPlantIconImage"); } }
        public ImageSource RefreshCaseIcon { get { return PHDWinWPFHelper.GetIconImageFromResource("UndoChangesMenuIconImage"); } }
        public ImageSource SelectAllIcon { get { return PHDWinWPFHelper.GetIconImageFromResource("SelectAllMenuIconImage"); } }
        public ImageSource ExpandIcon { get { return PHDWinWPFHelper.GetIconImageFromResource("ExpandMenuIconImage"); } }
        public ImageSource CollapseIcon { get { return PHDWinWPFHelper.GetIconImageFromResource("CollapseMenuIconImage"); } }
        public ImageSource AddBookmarkIcon { get { return PHDWinWPFHelper.GetIconImageFromResource("AddBookmarkMenuIconImage"); } }
        public ImageSource RemoveBookmarkIcon { get { return PHDWinWPFHelper.GetIconImageFromResource("RemoveBookmarkMenuIconImage"); } }
        #endregion

        #region Data Update

        /// <summary>
        /// Refreshes the cached row of the current case and then announces it. The event is fired
        /// even when no row is found, with a null row.
        /// </summary>
        public void UpdateCurrentCaseData()
        {
            var row = CaseListDataUtilities.Instance.GetCaseById(CurrentUser.CurrentCaseId);
            if (row != null)
            {
                CaseListDataUtilities.Instance.UpdateListCaseByRow(row);
            }

            EventMgr.Fire("CaseList_CurrentCaseListDataUpdated", this
                , new PhdEventArgs<DataRow>("Case List Data Updated", row));
        }
        /// <summary>
        /// Writes one column of the current case row. Value types are always written. Reference
        /// types are written only when the old and new values have the same type and differ, so "A"
        /// to "B" is written, while a DBNull cell is left as it is for a string because the types
        /// differ.
        /// </summary>
        public void UpdateCurrentCaseColumn(string column, object value)
        {
            var row = CaseListDataUtilities.Instance.GetCaseById(CurrentUser.CurrentCaseId);
            if (row != null && row.Table.Columns.Contains(column))
            {
                var oldVal = row[column];
                if (oldVal.GetType().IsValueType && value.GetType().IsValueType)
                {
                    row[column] = value; // Simple assignment for value types
                }
                else if (oldVal.GetType() == value.GetType() && !oldVal.Equals(value))
                {
                    row[column] = value;
                }

            }
        }
        /// <summary>
        /// Gives each listed case the recompletion flag, Reservoir8Sec, when its table has a Flags
        /// column.
        /// </summary>
        public void UpdateRecompletionIcon(IList<int> caseIds)
        {
            foreach (var caseId in caseIds)
            {
                var row = _caseListData.GetCaseById(caseId);
                if (row.Table.Columns.Contains("Flags"))
                    row["Flags"] = GroupTypesEnum.Reservoir8Sec;
            }
        }

        /// <summary>
        /// Sets or clears the isIncremental flag on each listed case. On clear it also removes the
        /// "(Incr n)" suffix from the name and tells the current case that its interactive state
        /// changed.
        /// </summary>
        public void UpdateIncrementalIcon(IList<int> caseIds, bool value)
        {
            foreach (var caseId in caseIds)
            {
                var row = _caseListData.GetCaseById(caseId);
                if (row != null && row.Table.Columns.Contains("isIncremental")) 
                {
                    row["isIncremental"] = value;

                    if(!value)
                    {
                        string caseName = row["Case Name"].ToString().Trim();
                        if (caseName.Contains("(Incr "))
                        {                           
                            // Example: "Well A (Incr 2) (Rcmp 1)" loses "(Incr 2)", giving "Well A
                            // (Rcmp 1)". The double-space replace turns that into "Well A (Rcmp
                            // 1)", which is padded to 60 characters.
                            string suffix = GetIncrRcmpSuffixFromCaseName(caseName, "(Incr ");
                            row["Case Name"] = caseName.Replace(suffix, "").Replace("  ", " ").PadRight(60);
                            EventMgr.Fire("CaseList_CurrentCaseListDataUpdated", this
                            , new PhdEventArgs<DataRow>("Case List Data Updated", row));
                        }
                        // Only the active case needs to refresh its interactive state.
                        if (caseId == CurrentUser.CurrentCaseId)
                            EventMgr.Fire("CurrentCaseIsInteractiveChanged", this, new PhdEventArgs<string>("CurrentCaseIsInteractiveChanged", 0));
                    }
                }
            }
        }

        /// <summary>
        /// Writes the given group type into Flags for each listed case that has the column.
        /// </summary>
        public void UpdateFlags(IList<int> caseIds, GroupTypesEnum value)
        {
            foreach (var caseId in caseIds)
            {
                DataRow row = _caseListData.GetCaseById(caseId);
                if (row.Table.Columns.Contains("Flags"))
                    row["Flags"] = value;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Makes a case current by id, and optionally adds it to the selection. Ids below 1, an
        /// empty cache and unknown ids are ignored.
        /// </summary>
        public void SelectCaseById(int pCaseId, bool selectCase = false)
        {
            if (pCaseId < 1 || _caseListData.CaseCount <= 0) return;

            var caseRow = _caseListData.GetCaseById(pCaseId);

            if (caseRow == null) return;

            CurrentCase = caseRow;
            if (selectCase)
            {
                _selectionProvider.SelectCase(caseRow);
            }
        }

        /// <summary>
        /// Selects the rows for the given ids and scrolls to the first selected row. When exactly
        /// one id arrives and no case is current yet, it also fires Case_Loaded for that id.
        /// </summary>
        public void SelectCases(IList<int> caseIds)
        {

            if (caseIds == null || (caseIds != null && caseIds.Count == 0)) return;

            // Duplicate ids are dropped before the lookup, so each row is selected once.
            var cases = _caseListData.GetCasesById(caseIds.Distinct().ToList());

            if (cases != null && cases.Count > 0)
            {
                _selectionProvider.SelectCases(cases);
            }

            // Scrolls to the first entry of the provider's selection, which can include rows that
            // were already selected before this call.
            if (_selectionProvider.SelectedCases.Any())
            {
                ScrollTo = _selectionProvider.SelectedCases.First().Value;
            }

            if (caseIds.Count == 1 && CurrentUser.CurrentCaseId == 0)
            {
                EventMgr.Fire("Case_Loaded", this, new PhdEventArgs<string>("Case Loaded", caseIds.FirstOrDefault()));
            }
        }

        /// <summary>
        /// Searches the chosen column indexes of ClTableData for a string on a worker thread and
        /// stores each matching row once in _foundCases. It returns the number of hits and, when
        /// selectCase is true, selects, scrolls to and activates the first hit. An empty search
        /// string or no loaded table returns 0.
        /// </summary>
        public async Task<int> FindCases(string pSearchString, IList<int> pColumns, bool pCaseSensitive, bool pWholeWord, bool selectCase = true)
        {
            if (pSearchString.Length < 1 || ClTableData == null) return 0;

            // A new list replaces the previous results before the search starts, so SearchCount
            // covers only this search.
            _foundCases = new List<DataRow>();

            var clientRows = ClTableData.AsEnumerable();

            // Every access to _foundCases inside the task goes through this lock.
            var lockMe = new object();

            await Task.Run(() =>
            {
                foreach (var clientRow in clientRows)
                {
                    var contains = false;                    
                    
                    // Rows already found are skipped before any column is checked.
                    lock(lockMe)
                    {
                        contains = _foundCases.Contains(clientRow);
                    }
                    if ( !contains)
                    {
                        foreach (var columnIndex in pColumns)
                        {
                            lock (lockMe)
                            {
                                // Once a column matched and this row became the last hit, the
                                // remaining columns are skipped, so one row is added only once
                                // even if several columns match.
                                if (_foundCases.Count > 0 && _foundCases[_foundCases.Count - 1] == clientRow) break;
                            }
                            if (pCaseSensitive)
                            {
                                if (pWholeWord)
                                {
                                    // Case-sensitive whole word: the trimmed search text is
                                    // regex-escaped, so characters such as "(" or "." match
                                    // literally.
                                    var l_RegularExpression = String.Format(MatchWholeWordExpression, Regex.Escape(pSearchString.Trim()));
                                    if (Regex.IsMatch(clientRow.ItemArray[columnIndex].ToString().Trim(), l_RegularExpression))
                                    {
                                        lock (lockMe)
                                        {
                                            _foundCases.Add(clientRow);
                                        }
                                    }
                                }
                                else
                                {
                                    // Case-sensitive substring test. It is applied only when the
                                    // column index exists in the row.
                                    if (clientRow != null && clientRow.ItemArray.Length > columnIndex && clientRow.ItemArray[columnIndex].ToString().Contains(pSearchString))
                                    {
                                        lock (lockMe)
                                        {
                                            _foundCases.Add(clientRow);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (pWholeWord)
                                {
                                    // Case-insensitive whole word: the search text and the cell
                                    // are both upper-cased, so the (?-i) inside the pattern does
                                    // not affect the result.
                                    var l_RegularExpression = String.Format(MatchWholeWordExpression, Regex.Escape(pSearchString.Trim().ToUpper()));
                                    if (Regex.IsMatch(clientRow.ItemArray[columnIndex].ToString().Trim().ToUpper(), l_RegularExpression))
                                    {
                                        lock (lockMe)
                                        {
                                            _foundCases.Add(clientRow);
                                        }
                                    }
                                }
                                else
                                {
                                    // Case-insensitive substring test on upper-cased copies of the
                                    // cell and the search text.
                                    if (clientRow != null && clientRow.ItemArray.Length > columnIndex && clientRow.ItemArray[columnIndex].ToString().ToUpper().Contains(pSearchString.ToUpper()))
                                    {
                                        lock (lockMe)
                                        {
                                            _foundCases.Add(clientRow);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            });
            // Raised after the task finishes, so the count reflects every hit.
            OnPropertyChanged("SearchCount");

            if (!_foundCases.Any()) return 0;
            if (selectCase)
            {
                // Resets navigation to the first hit. Clearing ScrollTo before setting it makes
                // the grid scroll even when the first hit was the previous target.
                _searchIndex = 0;
                _searchId = (int)_foundCases.First()["CaseCaseId"];
                var firstRow = _foundCases.First();
                ScrollTo = null;
                _selectionProvider.SelectCase(firstRow);
                ScrollTo = firstRow;
                CurrentCase = firstRow;                
            }
            return _foundCases.Count;
        }

        public void BookmarkFoundCases()
        {
            if (_foundCases == null || _foundCases.Count == 0) return;
            _caseListData.AddBookmarks(_foundCases);
        }

        /// <summary>
        /// Moves to the next search hit and wraps at the end. For example, with 3 hits and
        /// _searchIndex at 2 the index becomes 3, then wraps to 0, and the grid first scrolls to
        /// the top row.
        /// </summary>
        public void FindNextCase()
        {
            if (_foundCases == null || _foundCases.Count == 0) return;
            _searchIndex++;
            if (_searchIndex >= _foundCases.Count)
            {
                _searchIndex = 0;
                ScrollTo = null;
                ScrollTo = ClTableData?.Rows[0];
            }
            var row = _foundCases[_searchIndex];
            ScrollTo = null;
            _selectionProvider.SelectCase(row);
            // The parent blind row of the hit is expanded so that the hit is visible in the
            // grouped grid before it is scrolled to.
            var blindRow = CaseListDataUtilities.Instance.GetCaseParentBlind(row);
            var t = blindRow.Table;
            var blindRowView = t.DefaultView[t.Rows.IndexOf(blindRow)];
            BlindExpand(blindRowView);
            ScrollTo = row;
            CurrentCase = row;
        }

        /// <summary>
        /// Empties the results but keeps the list object, so SearchCount drops to 0.
        /// </summary>
        public void ClearFoundCases()
        {
            if (_foundCases == null) return;
            _foundCases.Clear();
            OnPropertyChanged("SearchCount");
        }

        /// <summary>
        /// Bookmarks each id in turn. A null or empty list does nothing.
        /// </summary>
        public void BookmarkCases(IList<int> caseIds)
        {

            if (caseIds == null || caseIds.Count == 0) return;

            foreach (var caseId in caseIds)
            {
                _caseListData.AddBookmark(caseId);
            }
        }


        /// <summary>
        /// Created on first read. The parameter is the pane to activate before the key press.
        /// </summary>
        public ICommand PressF11Command
        {
            get
            {
                return _pressF11Command ?? (_pressF11Command = new DelegateCommand<ContentPane>(OnFllPress));                
            }
        }
        /// <summary>
        /// Activates the pane and then sends F11 with SendKeys.SendWait, which waits until the key
        /// has been processed.
        /// </summary>
        private static void OnFllPress(ContentPane parameter)
        {
            parameter?.Activate();
            System.Windows.Forms.SendKeys.SendWait("{F11}");
        }
        #endregion
        
        #region Private Ribbon Menu Methods
       

        /// <summary>
        /// Ignored while a load runs. Otherwise it reloads with sort and filter ids of -1, which
        /// triggers ForceRefresh and clears the list of new cases.
        /// </summary>
        public void Refresh()
        {
            if (Loading) return;
            LoadData(sortId: -1, filterId: -1, clearNewCases: true);
        }
        #endregion

        #region Private Bookmark Methods

        /// <summary>
        /// Fills the reused bookmark dialog with the current bookmarks and sort fields, clears its
        /// old selection, sets size limits and shows it.
        /// </summary>
        void OpenBookmarks()
        {
            var bookmarks = _caseListData.GetBookmarks();
            _bookmarksViewModel.SortedFields = SortedFields;            
            _bookmarksViewModel.Bookmarks = new ObservableCollection<DataRow>(bookmarks);
            _bookmarksViewModel.SelectedBookmarks.Clear();
            _bookmarksViewModel.CanResize = true;
            _bookmarksViewModel.DefaultWidth = 640;
            _bookmarksViewModel.DefaultHeight = 480;
            _bookmarksViewModel.MinimumWidth = 480;
            _bookmarksViewModel.MinimumHeight = 280;                       
            // After the dialog closes, bookmarks may have changed, so the add/remove state is
            // recomputed.
            _bookmarksViewModel.OnDialogClosed = (obj) => UpdateAddingBookmarks();

            DialogService.Instance.Show(_bookmarksViewModel);
        }
        /// <summary>
        /// The open-bookmarks command is available only while at least one bookmark exists.
        /// </summary>
        bool CanOpenBookmarks()
        {
            return _caseListData.BookmarkCount > 0;
        }
        void AddRemoveBookmark()
        {
            if(AddingBookmarks)
            {
                AddBookmark();
                return;
            }
            RemoveBookmark();
        }
        /// <summary>
        /// Bookmarks the selected cases, or the current case when nothing is selected.
        /// </summary>
        void AddBookmark()
        {
            if (_selectionProvider.SelectedCases.Any())
            {
                _caseListData.AddBookmarks(_selectionProvider.SelectedCases.Values);
            }
            else
            {
                _caseListData.AddBookmark(CurrentUser.CurrentCaseId);
            }
            UpdateAddingBookmarks();
        }
        /// <summary>
        /// Removes bookmarks from the selected cases only. With nothing selected, the call receives
        /// an empty set.
        /// </summary>
        void RemoveBookmark()
        {
            _caseListData.DeleteBookmarks(_selectionProvider.SelectedCases.Values);
            UpdateAddingBookmarks();
        }
        /// <summary>
        /// Toggles the bookmark state of every selected case, then updates the menu labels.
        /// </summary>
        void ToggleBookmark()
        {
            _caseListData.ToggleBookmarks(_selectionProvider.SelectedCases.Values);
            UpdateAddingBookmarks();
        }
        #endregion


        #region Private Group Menu Methods

        /// <summary>
        /// Asks for confirmation and then deletes a blind row together with its cases. If the
        /// current case was among them, the first remaining case becomes current and is loaded.
        /// </summary>
        void BlindDelete(object parameter)
        {
            var blind = parameter as DataRowView;

            // Rows without a view and detached rows are ignored, because the text of the
            // confirmation message is read from the row.
            if (blind == null || blind.Row.RowState == DataRowState.Detached) return;

            //Added space between sentences to avoid added ..

            var dialogMessage = String.Format(UIResources.CaseListGroupDeleteConfirmationText + "  " 
                + Environment.NewLine + UIResources.CaseListCannotBeUndoneText, 
                blind["Value"].ToString().Trim());

            // Work runs in the dialog callback. The interaction is ended on both the confirm path
            // and the cancel path.
            var confirmDialog = new ConfirmInteractionViewModel
            {
                Message = dialogMessage,
                ResultCallback = dialog =>
                {
                    if (dialog.Result == true)
                    {
                        LoadingViewModel.Instance.StartLoading(Application.Current.MainWindow);
                        var caseId = CurrentUser.CurrentCaseId;
                        // The current case id is saved before the delete, so the code can tell
                        // whether it was removed.
                        var deletedCases = _caseListData.DeleteBlind(blind.Row);
                        if (CurrentCaseCl.Instance.CaseId > 0)
                        {
                            CurrentCaseCl.Instance.EventMgr.Fire("CurrentCaseIsInteractiveChanged", this, new PhdEventArgs<string>());
                        }
                        _selectionProvider.ClearSelection();

                        // When no case remains, no new current case is chosen, and CurrentCaseCl
                        // keeps its delete flag.
                        CurrentCaseCl.Instance.IsFromCaseListDelete = deletedCases.Contains(caseId);
                        // If the current case was deleted, the first surviving case becomes
                        // current; when no case remains, none is chosen.
                        if (CurrentCaseCl.Instance.IsFromCaseListDelete)
                        {
                            // Get the first case that was not deleted
                            var remainingCases = _caseListData.QueryableCases.Where(
                                qc => !deletedCases.Any(dc => dc == qc.Key));
                            if (remainingCases.Any())
                            {
                                var newCaseId = remainingCases.First().Key;
                                // Populate the CaseListViewModel's CurrentCase with the new one
                                UpdateCurrentCase(caseId: newCaseId);
                                CurrentCaseCl.Instance.ForceRefresh = true;
                                // Populate CurrentCaseCl's Case (this will populate
                                // also the respective CaseListViewModel field of course)
                                CurrentCaseCl.Instance.Load(newCaseId);
                            }
                        }

                        CurrentCaseCl.Instance.EventMgr.Fire("CaseList_Delete", this, new PhdEventArgs<string>("DeletedCases", deletedCases));

                        LoadingViewModel.Instance.StopLoading(Application.Current.MainWindow);
                    }

                    // Ends the confirmation opened below with the same key, whatever the dialog
                    // result.
                    InteractionService.Instance.EndInteraction(DeleteInteractionKey);
                }
            };

            InteractionService.Instance.BeginInteraction(DeleteInteractionKey, confirmDialog);
        }
        /// <summary>
        /// Adds the blind row and each of its child blinds that are not already present to
        /// ExpandedItems. Each addition sets IsExpanded on the row.
        /// </summary>
        void BlindExpand(object parameter)
        {
            var blind = parameter as DataRowView;

            if (blind == null || blind.Row.RowState == DataRowState.Detached) return;

            var drBlind = blind.Row;
            var childBlinds = _caseListData.GetChildBlinds(drBlind);
            ExpandedItems.Add(drBlind);
            foreach (var childBlind in childBlinds)
            {
                if (!ExpandedItems.Contains(childBlind)) ExpandedItems.Add(childBlind);
            }
        }
        /// <summary>
        /// Reverses BlindExpand: removes the blind row and any of its child blinds from
        /// ExpandedItems, which sets IsExpanded to false.
        /// </summary>
        void BlindCollapse(object parameter)
        {
            var blind = parameter as DataRowView;

            if (blind == null || blind.Row.RowState == DataRowState.Detached) return;

            var drBlind = blind.Row;
            var childBlinds = _caseListData.GetChildBlinds(drBlind);
            ExpandedItems.Remove(drBlind);
            foreach (var childBlind in childBlinds)
            {
                if (ExpandedItems.Contains(childBlind)) ExpandedItems.Remove(childBlind);
            }
        }
        /// <summary>
        /// Flips the selection state of every case under the given blind row.
        /// </summary>
        void BlindInvertSelection(object parameter)
        {
            
            var blind = parameter as DataRowView;

            if (blind == null) return;

            _selectionProvider.InvertGroupSelection(blind.Row);
        }
        void BlindPrint(object parameter)
        {
        }
        /// <summary>
        /// Makes the first case under a blind row current and selected, scrolls to it, and fires
        /// VM_LoadCase and CaseListSelection_Changed with its id. A blind row without cases does
        /// nothing.
        /// </summary>
        public void BlindSelectFirst(object parameter)   //Select First Case
        {
            var blind = parameter as DataRowView;

            if (blind == null || blind.Row.RowState == DataRowState.Detached) return;

            var firstCases = _caseListData.GetCasesByBlind(blind.Row);
            var caseListCl = CaseListCl.Instance;

            if (firstCases.Count == 0) return;

            var firstCase = firstCases.First();
            // The case id is read from the first column of the row.
            CurrentUserClass.Instance.CurrentCaseId = (int)firstCase.ItemArray[0];

            UpdateCurrentCase(CurrentUserClass.Instance.CurrentCaseId);



            // The row is found again in CaseListTable by id, so the selection and the scroll use
            // the table's own row object.
            var selected = caseListCl.CaseListTable.Select("CaseCaseId = '" + CurrentUser.CurrentCaseId.ToString(CultureInfo.InvariantCulture) + "'");
            var rowIndex = caseListCl.CaseListTable.Rows.IndexOf(selected[0]);
            var row = caseListCl.CaseListTable.Rows[rowIndex];

            if (row == null) return;
            ScrollTo = null;
            try
            {
                _selectionProvider.SelectCase(row);
                ScrollTo = row;
            }
            catch (Exception ex)
            {
                LogCl.Instance.Error(LogSubsysEnum.CaseList, "CaseListViewModel.BlindSelectFirst", ex.ExceptionInfo(true), true);
            }

            // Loading the case and announcing the selection happen after the scroll, even when
            // selection threw and was logged.
            EventMgr.Fire("VM_LoadCase", this, new PhdEventArgs<string>("Load Case", CurrentUserClass.Instance.CurrentCaseId));
            var eventArgs = new PhdEventArgs<string>("CaseListSelection_Changed", firstCase.ItemArray[0].ToString());
            EventMgr.Fire("CaseListSelection_Changed", this, eventArgs);
        }
        /// <summary>
        /// Handles the select-blind command. The total row selects every case. Any other blind
        /// applies the requested selection type and expands that blind.
        /// </summary>
        void SelectBlindExecute(SelectGroupParameter parameter)
        {
            if (parameter == null || parameter.BlindRowView == null) return;

            // "TotalBlind" is the table of the top total row, as the load code publishes it.
            if (parameter.BlindRowView.Row.Table.TableName == "TotalBlind")
            {
                _selectionProvider.SelectAll(parameter.BlindRowView.Row);
                return;
            }
            _selectionProvider.SelectGroup(parameter.BlindRowView.Row, parameter.SelectionType);
            BlindExpand(parameter.BlindRowView);
        }
        /// <summary>
        /// Context menu form of SelectBlindExecute, fixed to GroupSelectionType.Select.
        /// </summary>
        void BlindMenuSelectAll(object parameter)
        {
            var blind = parameter as DataRowView;

            if (blind == null) return;

            if (blind.Row.Table.TableName == "TotalBlind")
            {
                _selectionProvider.SelectAll(blind.Row);
                return;
            }
            _selectionProvider.SelectGroup(blind.Row, GroupSelectionType.Select);
            BlindExpand(blind);
        }
        /// <summary>
        /// Expands every blind row the cache knows, skipping rows already expanded.
        /// </summary>
        void BlindExpandAll(object parameter)
        {
            var blinds = _caseListData.GetAllBlinds();
            foreach (var blind in blinds)
            {
                if (!ExpandedItems.Contains(blind)) ExpandedItems.Add(blind);
            }
        }

        //Test Report
        void TestSingleCaseReport(object parameter)
        {
            // Builds a report request for the current case only.
            List<int> caseList = new List<int>
            { 
                CurrentUserClass.Instance.CurrentCaseId
            };

            EventMgr.Fire("Report.Requested", this, new PhdEventArgs<string>("SingleReport.Requested", caseList));
        }

        /// <summary>
        /// Requests a report for every selected case. It is skipped while the loading overlay is
        /// shown.
        /// </summary>
        void TestMultiCaseReport(object parameter)
        {
            if (LoadingViewModel.Instance.Loading)
            {
                return;
            }
            var cases = SelectedCaseIds.ToList();
            EventMgr.Fire("Report.Requested", this, new PhdEventArgs<string>("Report.Requested", cases));
        }

        /// <summary>
        /// Removes the items one at a time from the end. Each removal raises a Remove change with
        /// OldItems, so IsExpanded is reset on every row; Clear would raise only Reset.
        /// </summary>
        void BlindCollapseAll(object parameter)
        {
            for (var i = ExpandedItems.Count - 1; i >= 0; i--)
            {
                ExpandedItems.RemoveAt(i);
            }
        }
        #endregion


        #region Private Row Menu Methods

        /// <summary>
        /// Flips selection across all cases.
        /// </summary>
        void InvertSelectionExecute()
        {
            _selectionProvider.InvertGlobalSelection();
        }
        /// <summary>
        /// Makes the right-clicked row the current case through the CurrentCase setter and its save
        /// check. Detached rows are ignored.
        /// </summary>
        void CaseActivate(object parameter)
        {
            var caseRow = parameter as DataRowView;

            if (caseRow == null || caseRow.Row.RowState == DataRowState.Detached) return;

            CurrentCase = caseRow.Row;
        }

        void CaseEditAutoUpdateOptions(object parameter)
        {
            
        }
        void CasePrint(object parameter)
        {
        }
        /// <summary>
        /// Selects every cached case.
        /// </summary>
        void CaseSelectAll(object parameter)
        {
            _selectionProvider.SelectCases(_caseListData.AllCases);
        }
        void CaseViewProperties(object parameter)
        {
        }
        

        /// <summary>
        /// Copies the selected cases after the save prompt. A cancel stops it, and "Yes" saves
        /// first. The copy runs on a worker thread, and the new case is made current and the list
        /// refreshed on the UI thread.
        /// </summary>
        void CaseDuplicate()
        {
            // The callback is async, so the loader stays up until the copy and refresh have
            // finished.
            CaseUtilities.Instance.CheckForSave(async result =>
            {
                if (result == PrivaraDialogResults.Cancel) return;

                MouseManager.SetCursor();
                if (result == PrivaraDialogResults.Yes)
                {
                    CurrentCaseCl.Instance.Save(false, false, true);
                }

                var caseList = CaseListCl.Instance;
                int newCaseId = 1;

                ShowLoader(true);
                await Task.Run(() =>
                {
                    newCaseId = caseList.CopyCases(
                            CurrentUser.ScenarioId,
                            SelectedCases.Values.ToArray());

                    // Changing the current case and refreshing touch bound data, so they run
                    // through the dispatcher.
                    Application.Current.Dispatcher.Invoke(() =>
                    {                        
                        CaseUtilities.Instance.ChangeCurrentCaseOverride(newCaseId);
                        Refresh();
                    });
                });
                ShowLoader(false);
                MouseManager.SetCursor(false);
            });
        }

        /// <summary>
        /// Passes the selected rows to the incremental creation form and then opens that form.
        /// Before the form is initialized the rows wait in CasesToAdd; after that they go through
        /// AddCases.
        /// </summary>
        void CreateIncremental()
        {
            if (!IncrementalCreationFormVM.Instance.IsInitialized)
            {
                foreach (var row in SelectedCases.Values)
                {
                    IncrementalCreationFormVM.Instance.CasesToAdd.Add(row);
                }
            }
            else
            {
                IncrementalCreationFormVM.Instance.AddCases(SelectedCases.Values.ToList());
            }
            // Open The Incremental Creation Form VM
            ViewFormsViewModel.Instance.OpenViewForm(21);
        }

        /// <summary>
        /// Same pattern as CreateIncremental, for the recompletion creation form.
        /// </summary>
        void CreateRecompletion()
        {
            if (!RecompletionCreationFormVM.Instance.IsInitialized)
            {
                foreach (var row in SelectedCases.Values)
                {
                    RecompletionCreationFormVM.Instance.CasesToAdd.Add(row);
                }
            }
            else
            {
                RecompletionCreationFormVM.Instance.AddCases(SelectedCases.Values.ToList());
            }
            // Open The RecompletionCreationFormVM
            ViewFormsViewModel.Instance.OpenViewForm(22);
        }

        /// <summary>
        /// True when a row follows the current case in CaseListTable. For example, a current case
        /// at index 4 of 10 rows gives true, and one at index 9 gives false.
        /// </summary>
        bool CanMoveNext()
        {
            if (CaseListDataUtilities.Instance.CaseCount <= 0) return false;

            if (CaseListCl.Instance.CaseListTable.Rows.Count == 0) return false;

            var selected = CaseListCl.Instance.CaseListTable.Select("CaseCaseId = '" + CurrentUser.CurrentCaseId.ToString(CultureInfo.InvariantCulture) + "'");
            var rowIndex = CaseListCl.Instance.CaseListTable.Rows.IndexOf(selected[0]);
            var nextCaseIndex = rowIndex + 1;
            if (nextCaseIndex >= CaseListCl.Instance.CaseListTable.Rows.Count) return false;
            if (CaseListCl.Instance.CaseListTable.Rows[nextCaseIndex] == null) return false;
            return true;
        }

        /// <summary>
        /// Confirms and deletes the selected cases. If the current case was deleted, it then moves
        /// to the case now at the old position, clamped to the end, or announces that no case
        /// remains.
        /// </summary>
        void CaseDelete()
        {

            // Skipped when nothing is selected or when the Deleting flag is set.
            if (_selectionProvider.SelectedCases == null || !_selectionProvider.SelectedCases.Any() || Deleting)
            {
                return;
            }

            var caseRow = _selectionProvider.SelectedCases.Values.First();
            var caseName = _caseListData.GetCaseNameByRow(caseRow).Trim();
            // One case names it in the message; several cases give only the count.
            var dialogMessage = SelectedCaseIds.Count == 1
                ? string.Format(UIResources.CaseListSingleRowDeleteConfirmationText + " " + UIResources.CaseListCannotBeUndoneText, caseName)
                : string.Format(UIResources.CaseListMultipleRowDeleteConfirmationText + " " + UIResources.CaseListCannotBeUndoneText, SelectedCaseIds.Count);
            
            var confirmDialog = new ConfirmInteractionViewModel
            {
                Message = dialogMessage,
                ResultCallback = dialog =>
                {
                    // The interaction ends before the result is checked, so a cancel closes it
                    // too.
                    InteractionService.Instance.EndInteraction(DeleteInteractionKey);
                    if (dialog.Result != true) return;

                    LoadingViewModel.Instance.StartLoading(Application.Current.MainWindow);

                    // The delete work is posted through the dispatcher and runs after the dialog
                    // callback returns.
                    var currentDispatcher = Application.Current?.Dispatcher;
                    currentDispatcher?.BeginInvoke(new Action(() =>
                    {
                        var caseBlindIndex = -1;

                        var caseId = CurrentUser.CurrentCaseId;
                        // True when the current case is among the deleted ones. The load code also
                        // reads this field.
                        _isFromDelete = SelectedCaseIds.Contains(caseId);
                        var caseList = CaseListCl.Instance.CaseListTable;
                        var moveNext = false;
                        if (caseId > 0)
                        {
                            var grabRows = caseList.Select("CaseCaseId = '" + caseId.ToString(CultureInfo.InvariantCulture) + "'");
                            if (grabRows.Length > 0)
                            {
                                // The row index of the current case is stored before the delete,
                                // because the rows shift afterwards.
                                caseBlindIndex = caseList.Rows.IndexOf(grabRows[0]);
                            }
                            // Moving to the next case is considered only when the current case is
                            // deleted and at least one other case survives.
                            if (_isFromDelete && _caseListData.CaseCount > SelectedCaseIds.Count)
                            {
                                if (CanMoveNext())
                                {
                                    moveNext = true;
                                }
                            }
                        }
                        // The ids are copied before the selection is cleared, so the event still
                        // lists them.
                        var deletedCases = SelectedCaseIds.ToList();
                        _caseListData.DeleteCases(_isFromDelete);
                        _selectionProvider.ClearSelection();

                        CurrentCaseCl.Instance.IsFromCaseListDelete = _isFromDelete;
                        CurrentCaseCl.Instance.EventMgr.Fire("CaseList_Delete", this, new PhdEventArgs<string>("DeletedCases", deletedCases));

                        LoadingViewModel.Instance.StopLoading(Application.Current.MainWindow);

                        if (_isFromDelete)
                        {
                            var caseCount = _caseListData.CaseCount;
                            if (caseCount > 0)
                            {
                                // After a delete the following row slides into the old index. For
                                // example, current at 4 of 10 with one deleted gives
                                // MoveToCasebyIndex(4), the former row 5.
                                if (moveNext && caseBlindIndex >= 0 && caseBlindIndex < caseCount)
                                {
                                    CurrentCaseCl.Instance.MoveToCasebyIndex(caseBlindIndex);
                                }
                                else if (caseBlindIndex > 0)
                                {
                                    // Clamp: a current case at index 9 of 10 with one deleted
                                    // gives a count of 9, so newIndex becomes 8.
                                    var newIndex = caseBlindIndex;
                                    if (newIndex >= caseCount) newIndex = caseCount - 1;
                                    CurrentCaseCl.Instance.MoveToCasebyIndex(newIndex);
                                }
                                else
                                {
                                    CurrentCaseCl.Instance.MoveToCasebyIndex(0);
                                }
                            }
                            else
                            {
                                // No case is left, so Case_Changed fires with id 0.
                                var eventArgs = new PhdEventArgs<string>("Case_Changed", 0);
                                EventMgr.Fire("Case_Changed", this, eventArgs);
                            }
                        }
                    }),DispatcherPriority.Normal, null);
                }
            };
            InteractionService.Instance.BeginInteraction(DeleteInteractionKey, confirmDialog);
        }

        /// <summary>
        /// Set by outside callers. While true, CaseDelete does nothing.
        /// </summary>
        public bool Deleting { get { return _deleting; } set { _deleting = value; } }

        #endregion

        /// <summary>
        /// Selects the current case and scrolls to it. Clearing ScrollTo first makes the scroll
        /// happen even when the row is already the target.
        /// </summary>
        void CaseSelectActive()
        {
            if (CurrentCase == null) return;

            ScrollTo = null;
            _selectionProvider.SelectCase(CurrentCase);
            ScrollTo = CurrentCase;
        }
        /// <summary>
        /// Enabled for group cases, or for rows that the external OptimizedIsParentRecord check
        /// reports as parents. Detached rows and rows without a view are excluded.
        /// </summary>
        bool CaseSelectChildrenCanExecute(object parameter)
        {
            var caseRow = parameter as DataRowView;
            if (caseRow == null || caseRow.Row.RowState == DataRowState.Detached) 
                return false;
                        
            var result = _caseListData.RowIsGroupCase(caseRow.Row);
            if(!result && OptimizedIsParentRecord != null)
            {
                result = OptimizedIsParentRecord(caseRow);
            }
            return result;
        }
        /// <summary>
        /// Selects the child cases of the given row.
        /// </summary>
        void CaseSelectChildren(object parameter)
        {
            var caseRow = parameter as DataRowView;
            if (caseRow == null || caseRow.Row.RowState == DataRowState.Detached) return;
            var cases = _caseListData.GetChildCases(caseRow.Row);
            _selectionProvider.SelectCases(cases);
        }
        
        /// <summary>
        /// Adds a case of the given type after the save prompt, places it at the bottom, reloads
        /// the list and makes the new case current. For group types it also raises
        /// AnyUnitCaseCreated with the selected ids.
        /// </summary>
        void NewCaseAdd(GroupTypesEnum caseType)
        {
            CaseUtilities.Instance.CheckForSave(result =>
            {
                if (result == PrivaraDialogResults.Cancel) return;

                if (result == PrivaraDialogResults.Yes)
                {
                    CurrentCaseCl.Instance.Save(false, false, true);
                }

                // Name, database insert and cache row are created in that order; the cache needs
                // the id returned by AddCase.
                var name = CaseListCl.Instance.NewCaseName();
                var caseId = CaseCasesClass.CaseCasesClassInstance.AddCase(name, caseType);
                CaseListCl.Instance.NewCaseToBottom(caseId, name, caseType);
                var rowCount = TableData.Rows.Count;

                OnPropertyChanged("TableData");
                OnPropertyChanged("ClTableData");

				// Only these group types notify AnyUnitCaseCreated, and only when cases are
				// selected.
				if (caseType == GroupTypesEnum.Projection || caseType == GroupTypesEnum.NormalizedCurve 
                    || caseType == GroupTypesEnum.Gel || caseType == GroupTypesEnum.Aggregate
                    || caseType == GroupTypesEnum.Allocation || caseType == GroupTypesEnum.GelAllocation
					|| caseType == GroupTypesEnum.Comparison || caseType == GroupTypesEnum.GasPlant
					|| caseType == GroupTypesEnum.Incomes || caseType == GroupTypesEnum.Injection
					|| caseType == GroupTypesEnum.IncomeTax)
				{
					if(SelectedCaseIds != null && SelectedCaseIds.Count > 0)
						OnAnyUnitCaseCreated(SelectedCaseIds.ToList());
				}
                // Tells the next load completion to keep the new case instead of falling back to
                // the first case.
                _isFromAdd = true;
                // The "Scenario Changed" label makes OnRefreshCaselist set _reloadCase, so the
                // case is reloaded after the list.
                EventMgr.Fire("RefreshCaselist", this, new PhdEventArgs<string>("Scenario Changed", CurrentUser.ScenarioId));
                CaseUtilities.Instance.ChangeCurrentCaseOverride(caseId);
            });
        }
        /// <summary>
        /// New cases are blocked while the scenario is linked.
        /// </summary>
        bool NewCaseCanAdd(GroupTypesEnum caseType)
        {
            //if the scenario is linked then you are not allowed to add any new cases
            return !IsScenarioLinked;
        }

        /// <summary>
        /// Compiles the selected cases whose Flags value is non-zero. If the current case is among
        /// them, the compile waits: the case is saved first, and OnCaseSaved starts the worker.
        /// </summary>
        void CompileGroupCaseExecute()
        {
            List<DataRow> casesToUpdate = SelectedCases.Values.Where(r => {
                var flags = GroupTypesEnum.General;
                object fc = r["Flags"];
                // A non-int Flags value, such as DBNull, leaves flags at GroupTypesEnum.General.
                if(fc is int)
                {
                    flags = (GroupTypesEnum)(int)fc;
                }
                return (uint)flags != 0; 
            }).ToList();
            if (casesToUpdate.Count > 0)
            {
                ShowLoader(true);
                _caseIdsToCompile = casesToUpdate.Select(r => CaseListDataUtilities.Instance.GetCaseIdByRow(r)).ToList();
                // The loader stays visible across the save and is hidden by
                // CompileBackgroundCompleted.
                if(casesToUpdate.Any(r => r == CurrentCase))
                {
                    _compileCase = true;
                    CurrentCaseCl.Instance.Save(true, true, false);
                    return;
                }
                // BackgroundWorker.RunWorkerAsync requires the worker to be idle; a busy worker
                // throws InvalidOperationException.
                _compileCaseData.RunWorkerAsync();
            }
        }

        bool CasesSelected()
        {
            return true;
        }
        /// <summary>
        /// Used as CanExecute for delete, duplicate, incremental and recompletion. Each time it
        /// runs it also rewrites the tooltips and descriptions of those menu items to show whether
        /// the scenario is linked.
        /// </summary>
        bool IsUnLinkedScenario()
        {
            if (_instance != null && _instance.IsScenarioLinked)
            {
                CaseDeleteMenuItem.ToolTip = "This scenario is linked." + Environment.NewLine + "Edit the data in the parent scenario.";
                CaseDuplicateMenuItem.ToolTip = "This scenario is linked." + Environment.NewLine + "Edit the data in the parent scenario.";
                CreateIncrementalMenuItem.ToolTip = "This scenario is linked." + Environment.NewLine + "Edit the data in the parent scenario.";
                CreateRecompletionMenuItem.ToolTip = "This scenario is linked." + Environment.NewLine + "Edit the data in the parent scenario.";
                CreateIncrementalMenuItem.Description = UIResources.CaseListRowIncrementalMenuItemText + " (linked scenario)";
                CreateRecompletionMenuItem.Description = UIResources.CaseListRowRecompletionMenuItemText + " (linked scenario)";
                CaseDuplicateMenuItem.Description = UIResources.CaseListRowDuplicateMenuItemText + " (linked scenario)";
                CaseDeleteMenuItem.Description = UIResources.CaseListRowDeleteMenuItemText + " (linked scenario)";
            }
            else
            {
                CaseDeleteMenuItem.ToolTip = UIResources.CaseListRowDeleteMenuItemText;
                CaseDuplicateMenuItem.ToolTip = UIResources.CaseListRowDuplicateMenuItemText;
                CreateIncrementalMenuItem.ToolTip = UIResources.CaseListRowIncrementalMenuItemText;
                CreateRecompletionMenuItem.ToolTip = UIResources.CaseListRowRecompletionMenuItemText;
                CreateIncrementalMenuItem.Description = UIResources.CaseListRowIncrementalMenuItemText;
                CreateRecompletionMenuItem.Description = UIResources.CaseListRowRecompletionMenuItemText;
                CaseDuplicateMenuItem.Description = UIResources.CaseListRowDuplicateMenuItemText;
                CaseDeleteMenuItem.Description = UIResources.CaseListRowDeleteMenuItemText;
            }
            return !IsScenarioLinked;
        }

        bool BlindDeleteCanExecute(object parameter)
        {
            return !IsScenarioLinked;
        }
        bool HasSingleSelection(object parameter)
        {
            return _selectionProvider.SelectedCaseCount == 1;
        }

        /// <summary>
        /// Enables the refresh command only while no load is running.
        /// </summary>
        public bool IsLoading()
        {
            return !Loading;
        }

        /// <summary>
        /// Enabled when any selected live row has a non-zero Flags value. Detached and deleted rows
        /// are skipped before their values are read.
        /// </summary>
        bool CompileGroupCaseCanExecute()
        {
            return SelectedCases.Values.Any(r => {
                if(r.RowState != DataRowState.Detached && r.RowState != DataRowState.Deleted)
                {
                    var flags = GroupTypesEnum.General;
                    object fc = r["Flags"];
                    if (fc is int)
                    {
                        flags = (GroupTypesEnum)(int)fc;
                    }
                    return (uint)flags != 0;
                }
                return false;
            });
        }
        #region Private Methods

        #region Event Handlers
       
        /// <summary>
        /// Mirrors ExpandedItems into the IsExpanded column. AcceptChanges keeps these writes from
        /// leaving the rows marked as modified.
        /// </summary>
        void ExpandedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset carries no OldItems, so the cache clears expansion itself.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                _caseListData.ClearExpansion();
            }
            if(e.NewItems != null)
            {
                foreach(DataRow row in e.NewItems)
                {
                    // Deleted and detached rows are skipped before the write.
                    if (row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Detached)
                        continue;
                    row["IsExpanded"] = true;
                    row.AcceptChanges();
                }
            }
            if(e.OldItems != null)
            {
                foreach (DataRow row in e.OldItems)
                {
                    if (row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Detached)
                        continue;
                    row["IsExpanded"] = false;
                    row.AcceptChanges();
                }
            }
        }

        /// <summary>
        /// Reloads the list for a positive filter id and clears the current case. Other ids are
        /// ignored. Returning false leaves the event's result unchanged.
        /// </summary>
        bool OnFilterChanged(object sender, PhdEventArgs<string> ea)
        {
            
            if ((int) ea.Data <= 0) return false;
            LoadData(sortId: -1, filterId: (int) ea.Data);
            ClearCurrentCase();
            return false;
        }
        /// <summary>
        /// Reloads the list for a positive sort id; isFromSortChanged is passed on to the
        /// pre-process event.
        /// </summary>
        bool OnSortChanged(object sender, PhdEventArgs<string> ea)
        {

            if ((int)ea.Data <= 0) return false;
            LoadData(sortId: (int)ea.Data, filterId: -1, isFromSortChanged: true);
            return false;
        }

        /// <summary>
        /// Updates the current case from an int or string id. It does nothing while a load runs.
        /// </summary>
        bool OnCaseSelected(object sender, PhdEventArgs<string> ea)
        {
            if (Loading) return false;
            int caseId = -1;
            if(ea.Data is int)
            {
                caseId = (int)ea.Data;
            }
            else if (ea.Data == null || (ea.Data is string) || !int.TryParse((string)ea.Data, out caseId))
            {
                caseId = Convert.ToInt32((string)ea.Data);
                if (caseId <= 0) return false;
            }
            UpdateCurrentCase(caseId);
            return false;
        }

        /// <summary>
        /// Turns the selection provider's change events on or off. The load paths turn them off
        /// while they reselect cases.
        /// </summary>
        public bool FireChangedEvents
        {
            get { return _selectionProvider.FireChangedEvents; }
            set
            {
                _selectionProvider.FireChangedEvents = value;
            }
        }

        /// <summary>
        /// Reloads with the user's stored sort and filter. Scenario changes and incremental or
        /// recompletion updates also ask load completion to reload the current case.
        /// </summary>
        bool OnRefreshCaselist(object arg1, PhdEventArgs<string> arg2)
        {
            _reloadCase = (arg2.SenderLabel == "Scenario Changed" || arg2.SenderLabel == "Recompletions" || arg2.SenderLabel == "Incrementals");
            // LoadData only starts the background load, so this pause covers the start only. Load
            // completion pauses the events again while it reselects cases.
            _selectionProvider.FireChangedEvents = false;
            LoadData(CurrentUserClass.Instance.SortId, CurrentUserClass.Instance.FilterId);
            _selectionProvider.FireChangedEvents = true;
            ProspectsViewModel.Instance.Saving = false;
            return false;
        }

        /// <summary>
        /// Synchronous reload on the calling thread, always with a case reload.
        /// </summary>
        public void RefreshCaseList()
        {
            _reloadCase = true;
            LoadDataWithoutThread(PRIVARA.Common.CurrentUserClass.Instance.SortId, PRIVARA.Common.CurrentUserClass.Instance.FilterId);
            ProspectsViewModel.Instance.Saving = false;
        }

        /// <summary>
        /// Raises a change for each listed icon property so that bindings read the images of the
        /// new theme.
        /// </summary>
        bool OnCurrentThemeChanged(object sender, PhdEventArgs<string> ea)
        {

            #region Update Icons
            OnPropertyChanged("CaseNonGelAllocationUnitIcon");
            OnPropertyChanged("CaseAllocationGelUnitIcon");
            OnPropertyChanged("CaseIncrementalIcon");
            OnPropertyChanged("CaseRecompletionIcon");
            OnPropertyChanged("CaseSummaryPlotIcon");
            OnPropertyChanged("CaseNormalizedCurveIcon");
            OnPropertyChanged("CaseIncomeTaxIcon");
            OnPropertyChanged("CaseGasPlantIcon");
            OnPropertyChanged("CaseDeleteIcon");
            OnPropertyChanged("RefreshCaseIcon");
            OnPropertyChanged("SelectAllIcon");
            OnPropertyChanged("ExpandIcon");
            OnPropertyChanged("CollapseIcon");
            OnPropertyChanged("AddBookmarkIcon");
            OnPropertyChanged("RemoveBookmarkIcon");
            
            #endregion
            
            return true;
        }
        /// <summary>
        /// Recomputes the bookmark mode and raises the selection properties whenever the provider's
        /// selection changes.
        /// </summary>
        bool OnSelectedCasesChanged(object sender, PhdEventArgs<Dictionary<int, DataRow>> ea)
        {
          
            UpdateAddingBookmarks();
            OnPropertyChanged("SelectedCases");
            OnPropertyChanged("SelectedCount");
            OnPropertyChanged("SelectedCaseIds");
            return true;
        }
        #endregion

        #region Events
        public event EventHandler<EventArgs<List<int>>> AnyUnitCaseCreated;

        /// <summary>
        /// Raises AnyUnitCaseCreated with the selected ids; nothing happens when no handler is
        /// attached.
        /// </summary>
        void OnAnyUnitCaseCreated(List<int> selectedCaseIds)
		{
            EventArgs<List<int>> e = new EventArgs<List<int>>(selectedCaseIds);
			AnyUnitCaseCreated?.Invoke(this, e);
		}
        
        #endregion

        #region Initialize Methods

        /// <summary>
        /// Creates every command. The four add-case commands share NewCaseAdd, and the case type
        /// comes in as the command parameter.
        /// </summary>
        void InitializeCommands()
        {
            InvertSelectionCommand = new DelegateCommand(InvertSelectionExecute);
            AddNewCaseCommand = new DelegateCommand<GroupTypesEnum>(NewCaseAdd, NewCaseCanAdd);
            AddNewSumPlotCaseCommand = new DelegateCommand<GroupTypesEnum>(NewCaseAdd, NewCaseCanAdd);
            AddNewUnitCaseCommand = new DelegateCommand<GroupTypesEnum>(NewCaseAdd, NewCaseCanAdd);
            AddNewNormCurveCaseCommand = new DelegateCommand<GroupTypesEnum>(NewCaseAdd, NewCaseCanAdd);
            AddRemoveBookmarkCommand = new DelegateCommand(AddRemoveBookmark, CasesSelected);
            AddBookmarkCommand = new DelegateCommand(AddBookmark, CasesSelected);
            RemoveBookmarkCommand = new DelegateCommand(RemoveBookmark, CasesSelected);
            ToggleBookmarkCommand = new DelegateCommand(ToggleBookmark, CasesSelected);
            OpenBookmarksCommand = new DelegateCommand(OpenBookmarks, CanOpenBookmarks);
            SelectActiveCommand = new DelegateCommand(CaseSelectActive);
            DeleteCommand = new DelegateCommand(CaseDelete, IsUnLinkedScenario);
            DuplicateCommand = new DelegateCommand(CaseDuplicate, IsUnLinkedScenario);
            CreateIncrementalCommand = new DelegateCommand(CreateIncremental,IsUnLinkedScenario);
            CreateRecompletionCommand = new DelegateCommand(CreateRecompletion,IsUnLinkedScenario);
            RefreshCommand = new DelegateCommand(Refresh, IsLoading);
            CompileGroupCaseCommand = new DelegateCommand(CompileGroupCaseExecute, CompileGroupCaseCanExecute);
            SelectBlindCommand = new DelegateCommand<SelectGroupParameter>(SelectBlindExecute);
        }

        /// <summary>
        /// Id of the first cached case, read from its CaseCaseId column.
        /// </summary>
        public int GetFirstCaseId()
        {
            return (int)_caseListData.GetFirstCase()["CaseCaseId"];
        }
        
        /// <summary>
        /// Clears the existing LclEvent handlers and then registers this instance's handlers.
        /// Case_Changed is routed to OnCaseSaved, which starts a pending compile.
        /// </summary>
        void RegisterEvents()
        {
            LclEvent.removeEventHandlers();
            _onCaseSelected = OnCaseSelected;
            LclEvent.addEventItem("CaseListSelection_Changed", _onCaseSelected);
            _onSortChanged = OnSortChanged;
            LclEvent.addEventItem("CaseListSort_Changing", _onSortChanged);
            _onFilterChanged = OnFilterChanged;
            LclEvent.addEventItem("CaseListFilter_Changing", _onFilterChanged);
            _onRefreshCaselist = OnRefreshCaselist;
            LclEvent.addEventItem("RefreshCaselist", _onRefreshCaselist);
            _onCurrentThemeChanged = OnCurrentThemeChanged;
            LclEvent.addEventItem("ThemeChanged", _onCurrentThemeChanged);
            LclEvent.addEventItem("CaseList_SelectedCases", new Func<object, PhdEventArgs<Dictionary<int, DataRow>>, bool>(OnSelectedCasesChanged));
            _onCaseSaved = OnCaseSaved;
            LclEvent.addEventItem("Case_Changed", _onCaseSaved);
        }

        /// <summary>
        /// Builds the context menu for blind rows and the report test items. The refresh item
        /// reuses RefreshCommand, so it is disabled during loads.
        /// </summary>
        void PopulateGroupMenuItems()
        {
            BlindDeleteMenuItem = _utility.GenerateMenuItemViewModel(UIResources.CaseListGroupDeleteMenuItemText, new DelegateCommand<object>(BlindDelete, BlindDeleteCanExecute));
            BlindDeleteMenuItem.HotKey = "Delete";
            BlindExpandMenuItem = _utility.GenerateMenuItemViewModel(UIResources.CaseListGroupExpandMenuItemText, new DelegateCommand<object>(BlindExpand));
            BlindCollapseMenuItem = _utility.GenerateMenuItemViewModel(UIResources.CaseListGroupCollapseMenuItemText, new DelegateCommand<object>(BlindCollapse));
            BlindPrintMenuItem = _utility.GenerateMenuItemViewModel(UIResources.CaseListGroupPrintMenuItemText, new DelegateCommand<object>(BlindPrint));
            BlindRefreshMenuItem = _utility.GenerateMenuItemViewModel(UIResources.CaseListGroupRefreshMenuItemText, RefreshCommand);
            BlindSelectAllMenuItem = _utility.GenerateMenuItemViewModel(UIResources.CaseListGroupSelectAllMenuItemText, new DelegateCommand<object>(BlindMenuSelectAll));
            BlindSelectAllMenuItem.HotKey = "Ctrl+A";
            BlindCollapseAllMenuItem = _utility.GenerateMenuItemViewModel(UIResources.CaseListGroupCollapseAllMenuItemText, new DelegateCommand<object>(BlindCollapseAll));
            BlindExpandAllMenuItem = _utility.GenerateMenuItemViewModel(UIResources.CaseListGroupExpandAllMenuItemText, new DelegateCommand<object>(BlindExpandAll));

            SingleReportMenuItem = _utility.GenerateMenuItemViewModel("Test Current Case Report",
                new DelegateCommand<object>(TestSingleCaseReport, HasSingleSelection));
            MultiReportMenuItem = _utility.GenerateMenuItemViewModel("Test Multi Case Report",
                new DelegateCommand<object>(TestMultiCaseReport));
        }

        private ObservableCollection<MenuItem> _economicGroupMenuItems;
        private ObservableCollection<MenuItem> _noneconomicGroupMenuItems;
        /// <summary>
        /// Builds one menu item for each case type whose description matches the economic or
        /// non-economic set, leaving out NonGelAllocation. Each item binds to the singleton's
        /// AddNewCaseCommand with its type as the parameter.
        /// </summary>
        ObservableCollection<MenuItem> GenerateNewCaseMenuItems(bool pEconomic = true)
        {
            IEnumerable<MenuItem> CaseMenuItems = new List<MenuItem>();
            var uiOptions = new ObservableCollection<GroupEconomicsViewModel.UiGroupCaseOption>(
                new GroupCasePropertyLists().CaseTypeList.Select(
                    ct => new GroupEconomicsViewModel.UiGroupCaseOption(ct.Label, ct)));

            foreach (var uiOption in uiOptions)
            {
                // The description is compared in upper case against exactly "ECONOMIC" or
                // "NONECONOMIC".
                if (uiOption.Data.Description.ToUpper() == (pEconomic ? "ECONOMIC" : "NONECONOMIC"))
                {
                    if (uiOption.Data.EnumValue != (int)GroupTypesEnum.NonGelAllocation)
                    {
                        var newCaseMenuItem = new MenuItem();
                        newCaseMenuItem.Header = uiOption.Label;

                        // Bound through a Binding to Instance, so the command's CanExecute, which
                        // checks for a linked scenario, controls the item.
                        newCaseMenuItem.SetBinding(MenuItem.CommandProperty, new Binding("AddNewCaseCommand") { Source = Instance });
                        newCaseMenuItem.CommandParameter = (GroupTypesEnum)uiOption.Data.EnumValue;
                        newCaseMenuItem.ToolTip = uiOption.Data.TooTip;
                        newCaseMenuItem.Icon = new System.Windows.Controls.Image { Source = GetIcon((GroupTypesEnum)uiOption.Data.EnumValue) };
                        CaseMenuItems = CaseMenuItems.Append(newCaseMenuItem);
                    }
                }
            }

            return new ObservableCollection<MenuItem>(CaseMenuItems);
        }

        private ObservableCollection<ButtonTool> _economicGroupButtonTools;
        private ObservableCollection<ButtonTool> _noneconomicGroupButtonTools;
        /// <summary>
        /// Ribbon form of GenerateNewCaseMenuItems. It uses the same filter and command, and adds
        /// key tips and resource-referenced images.
        /// </summary>
        ObservableCollection<ButtonTool> GenerateNewCaseButtonTools(bool pEconomic = true)
        {
            IEnumerable<ButtonTool> CaseButtonTools = new List<ButtonTool>();
            var uiOptions = new ObservableCollection<GroupEconomicsViewModel.UiGroupCaseOption>(
                new GroupCasePropertyLists().CaseTypeList.Select(
                    ct => new GroupEconomicsViewModel.UiGroupCaseOption(ct.Label, ct)));

            foreach (var uiOption in uiOptions)
            {
                if (uiOption.Data.Description.ToUpper() == (pEconomic ? "ECONOMIC" : "NONECONOMIC"))
                {
                    if (uiOption.Data.EnumValue != (int)GroupTypesEnum.NonGelAllocation)
                    {
                        var newCaseButtonTool = new ButtonTool();
                        newCaseButtonTool.Caption = uiOption.Label;
                        // The name keeps only the letters of the label; for example, "Gel Unit"
                        // gives "GelUnitButton". The same string becomes the tool Id.
                        newCaseButtonTool.Name = new string(uiOption.Label.Where(Char.IsLetter).ToArray()).Replace(" ", "") + "Button";
                        newCaseButtonTool.Id = newCaseButtonTool.Name;
                        newCaseButtonTool.SetValue(RibbonOverride.ScreenToolTipProperty, uiOption.Data.TooTip);


                        newCaseButtonTool.SetBinding(MenuItem.CommandProperty, new Binding("AddNewCaseCommand") { Source = Instance });
                        newCaseButtonTool.CommandParameter = (GroupTypesEnum)uiOption.Data.EnumValue;
                        newCaseButtonTool.SetResourceReference(ButtonTool.SmallImageProperty, GetRibbonIcon((GroupTypesEnum)uiOption.Data.EnumValue));
                        newCaseButtonTool.KeyTip = GetKeyTip((GroupTypesEnum)uiOption.Data.EnumValue);
                        CaseButtonTools = CaseButtonTools.Append(newCaseButtonTool);
                    }
                }
            }

            return new ObservableCollection<ButtonTool>(CaseButtonTools);
        }

        /// <summary>
        /// Ribbon key tip letter for a case type. Any type not listed gets an empty key tip.
        /// </summary>
        private string GetKeyTip(GroupTypesEnum pType)
        {
            switch (pType)
            {
                case GroupTypesEnum.Incremental:
                    return "I";
                case GroupTypesEnum.Reservoir8Sec:
                    return "R";
                case GroupTypesEnum.Gel:
                    return "G";
                case GroupTypesEnum.GelAllocation:
                    return "A";
                case GroupTypesEnum.Projection:
                    return "P";
                case GroupTypesEnum.Aggregate:
                    return "R";
                case GroupTypesEnum.Injection:
                    return "I";
                case GroupTypesEnum.IncomeTax:
                    return "T";
                case GroupTypesEnum.Incomes:
                    return "T";
                case GroupTypesEnum.GasPlant:     
                    return "N";            
                case GroupTypesEnum.Allocation:
                    return "S";
                case GroupTypesEnum.NormalizedCurve:
                    return "N";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Menu image for a case type. Any type not listed gets the Gel unit icon.
        /// </summary>
        ImageSource GetIcon(GroupTypesEnum pType)
        {
            switch (pType)
            {
                case GroupTypesEnum.Incremental:
                    return CaseIncrementalIcon;
                case GroupTypesEnum.Reservoir8Sec:
                    return CaseRecompletionIcon;
                case GroupTypesEnum.Gel:
                    return CaseGelUnitIcon;
                case GroupTypesEnum.NonGelAllocation:
                    return CaseNonGelAllocationUnitIcon;
               case GroupTypesEnum.GelAllocation:
                    return CaseAllocationGelUnitIcon;
                case GroupTypesEnum.Projection:
                    return CaseProjectionUnitIcon;
                case GroupTypesEnum.Aggregate:
                    return CaseAggregateUnitIcon;
                case GroupTypesEnum.Incomes:
                    return CaseProjectionUnitIcon;
                case GroupTypesEnum.GasPlant:
                    return CaseNonGelUnitIcon;
                case GroupTypesEnum.Allocation:
                    return CaseSummaryPlotIcon;
                case GroupTypesEnum.NormalizedCurve:
                    return CaseNormalizedCurveIcon;
                default:
                    return CaseGelUnitIcon;
            }
        }
        /// <summary>
        /// Returns resource key names instead of images. SetResourceReference then follows theme
        /// changes. Any type not listed gets the projection unit key.
        /// </summary>
        string GetRibbonIcon(GroupTypesEnum pType)
        {
            switch (pType)
            {
                case GroupTypesEnum.Gel:
                    return "CaseGelUnitIconImage";
                case GroupTypesEnum.NonGelAllocation:
                    return "CaseNonGelAllocationUnitRibbonIconImage";
                case GroupTypesEnum.GelAllocation:
                    return "CaseAllocationGelUnitRibbonIconImage";
                case GroupTypesEnum.Projection:
                    return "CaseProjectionUnitIconImage";
                case GroupTypesEnum.Aggregate:
                    return "CaseAggregateUnitIconImage";
                case GroupTypesEnum.Incomes:
                    return "CaseProjectionUnitIconImage";
                case GroupTypesEnum.GasPlant:
                    return "CaseNonGelIconImage";
                case GroupTypesEnum.Allocation:
                    return "CaseSummaryPlotRibbonIconImage";
                case GroupTypesEnum.NormalizedCurve:
                    return "CaseNormalizedCurveRibbonIconImage";
                default:
                    return "CaseProjectionUnitIconImage";
            }
        }

        /// <summary>
        /// Builds the row context menu. Several items reuse the public commands, so it must run
        /// after InitializeCommands.
        /// </summary>
        void PopulateRowMenuItems()
        {
           

            CaseActivateMenuItem = _utility.GenerateMenuItemViewModel(UIResources.CaseListRowActivateMenuItemText, new DelegateCommand<object>(CaseActivate, HasSingleSelection));
            CaseAddBookmarkMenuItem = _utility.GenerateMenuItemViewModel(UIResources.CaseListRowAddBookmarkMenuItemText, AddBookmarkCommand);
            CaseRemoveBookmarkMenuItem = _utility.GenerateMenuItemViewModel(UIResources.CaseListRowRemoveBookmarkMenuItemText, RemoveBookmarkCommand);
            CaseDeleteMenuItem = _utility.GenerateMenuItemViewModel(UIResources.CaseListRowDeleteMenuItemText, DeleteCommand);
            CaseDeleteMenuItem.HotKey = "Delete";
            CaseDuplicateMenuItem = _utility.GenerateMenuItemViewModel(UIResources.CaseListRowDuplicateMenuItemText, DuplicateCommand);
            CreateIncrementalMenuItem = _utility.GenerateMenuItemViewModel(UIResources.CaseListRowIncrementalMenuItemText, CreateIncrementalCommand);
            CreateRecompletionMenuItem = _utility.GenerateMenuItemViewModel(UIResources.CaseListRowRecompletionMenuItemText, CreateRecompletionCommand);
            CaseEditAutoUpdateMenuItem = _utility.GenerateMenuItemViewModel(UIResources.CaseListRowEditAutoUpdateMenuItemText, new DelegateCommand<object>(CaseEditAutoUpdateOptions, HasSingleSelection));
            CasePrintMenuItem = _utility.GenerateMenuItemViewModel(UIResources.CaseListRowPrintMenuItemText, new DelegateCommand<object>(CasePrint));
            CaseRefreshMenuItem = _utility.GenerateMenuItemViewModel(UIResources.CaseListRowRefreshMenuItemText, RefreshCommand);
            CaseSelectAllMenuItem = _utility.GenerateMenuItemViewModel(UIResources.CaseListRowSelectAllMenuItemText, new DelegateCommand<object>(CaseSelectAll));
            CaseSelectAllMenuItem.HotKey = "Ctrl+A";
            CaseSelectChildrenMenuItem = _utility.GenerateMenuItemViewModel(UIResources.CaseListSelectChildrenMenuItemText, new DelegateCommand<object>(CaseSelectChildren,CaseSelectChildrenCanExecute));
            CaseViewPropertiesMenuItem = _utility.GenerateMenuItemViewModel(UIResources.CaseListRowCasePropertiesMenuItemText, new DelegateCommand<object>(CaseViewProperties, HasSingleSelection));

            SingleReportMenuItem = _utility.GenerateMenuItemViewModel("Test Current Case Report",
                new DelegateCommand<object>(TestSingleCaseReport, HasSingleSelection));

            MultiReportMenuItem = _utility.GenerateMenuItemViewModel("Test Multi Case Report",
                new DelegateCommand<object>(TestMultiCaseReport));
        }
        #endregion

        #region Load

        /// <summary>
        /// Starts an asynchronous reload. During a running load the request is stored in
        /// _queuedRequest instead, and only the newest request survives.
        /// </summary>
        void LoadData(int sortId, int filterId, bool clearNewCases = false, bool isFromSortChanged = false)
        {
 
            if (Loading)
            {
                _queuedRequest = new ReloadRequest
                {
                    FilterId = filterId,
                    SortId = sortId
                };
                _reload = true;
                return;
            }

            Loading = true;
            LoadingViewModel.Instance.StartLoading(Application.Current.MainWindow, "Loading");
            // Sort and filter both at -1 means a plain refresh. The cache is forced to reload, and
            // when clearNewCases is true the list of new cases is cleared too.
            if (sortId == -1 && filterId == -1)
            {
                _caseListData.ForceRefresh(clearNewCases);
            }
            // The tables are cleared before the load so the grid does not show stale rows in the
            // meantime.
            TableData = null;
            ClTableData = null;

            _sortId = sortId;
            _filterId = filterId;

            // The pre-process event goes out only after the first load, and not for reloads caused
            // by deleting the current case.
            if (Loaded && !_isFromDelete)
            {
                CurrentCaseCl.Instance.EventMgr.Fire("CaseList_SortOrderPreProcess", this, new PhdEventArgs<bool>("CaseList_SortOrderPreProcess", isFromSortChanged));
            }
            // A new worker is created per load. Its completion handler runs on the thread that
            // started it, when that thread has a synchronization context such as the UI
            // dispatcher.
            var bgLoadData = new BackgroundWorker();
            bgLoadData.DoWork += LoadBackground;
            bgLoadData.RunWorkerCompleted += LoadBackgroundCompleted;
            bgLoadData.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread under LoadLock. It applies the sort and filter, loads the
        /// DataSet, marks the list as loaded, computes the sort fields and builds the table
        /// relations. The results stay in fields until completion.
        /// </summary>
        void LoadBackground(object sender, DoWorkEventArgs e)
        {
            lock (LoadLock)
            {
                var globalEditor = GlobalEditors.Instance;
                Trace.WriteLine($"PRIVARA.ViewModels.CaseList.CaseListViewModel.LoadBackground: before update sort and filter {System.Threading.Thread.CurrentThread.ManagedThreadId.ToString()}");
                _caseListData.UpdateSortAndFilter(_sortId, _filterId);
                _caseListDataSet = _caseListData.LoadCases();
                if (!_loaded)
                {
                    _loaded = true;
                }
                _sortedFieldsTemp = _caseListData.GetSortedFields();

                // Relations depend on whether the sort has groups and whether only the grand total
                // has subtotals.
                _caseListData.EnsureRelations(_caseListDataSet, _sortedFieldsTemp.HasGroups, _sortedFieldsTemp.OnlyGrandTotalHasSubTotals);
            }
        }

        /// <summary>
        /// Publishes the loaded tables, restores or chooses the current case, fires the sort and
        /// loaded events and replays a queued request. The finally block hides the loader, turns
        /// the selection events back on and reselects the earlier cases.
        /// </summary>
        void LoadBackgroundCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var caseIds = new List<int>();

            try
            {
                // On failure the message is shown and the method returns. The finally block still
                // runs and reselects the earlier cases.
                if (e.Error != null)
                {
                    Loading = false;
                    LogCl.Instance.GuiLogMsg(e.Error.ExceptionInfo(true), false, LogSubsysEnum.DataLayer, LogLevelEnum.Error);
                    DialogService.Instance.ShowMessage(
                        "There was a problem loading the Case List: " + Environment.NewLine +
                        e.Error.Message + Environment.NewLine +
                        " Try to refresh the Case List, if this problem persists contact Tech Support."
                        , "Error");
                    return;
                }

                // ClTableData and SortedFields are set before TableData, so listeners of TableData
                // already see the matching case table and sort.
                ClTableData = _caseListDataSet.Tables["CaseList"];
                SortedFields = _sortedFieldsTemp;
                TableData = _caseListDataSet.Tables["TotalBlind"];

                SelectedCaseIds.RemoveWhere(s => s <= 0);
                caseIds = SelectedCaseIds.Distinct().ToList();
                // Selection events stay off until the finally block, so restoring the selection
                // here does not echo back as user changes.
                _selectionProvider.FireChangedEvents = false;
                if (_foundCases != null && _foundCases.Any())
                {
                    CurrentCaseCl.Instance.EventMgr.Fire("RefreshSearchCount", this, new PhdEventArgs<string>("RefreshSearchCount", 0));
                }
                HeaderInDataRows = false;
                var eventArgs = new PhdEventArgs<SortFieldViewModelCollection>("CaseList_SortOrderLoaded", SortedFields);
                // Sort events are held back for reloads caused by deleting the current case.
                if (!_isFromDelete)
                {
                    CurrentCaseCl.Instance.EventMgr.Fire("CaseList_SortOrderLoaded", this, eventArgs);
                    CurrentCaseCl.Instance.EventMgr.Fire("CaseList_SortOrderPostProcess", this, eventArgs);
                }
                // The whole current-case restore is skipped in single-user mode.
                if (!CurrentUserClass.Instance.InSingleUser)
                {
                    // Restores the stored current case unless this is a delete reload that still
                    // has a valid case. A forced case reload restores it even after a delete.
                    if (!_isFromDelete || CurrentCaseCl.Instance.CaseId <= 0 || (CurrentUser.CurrentCaseId > 0 && _reloadCase))
                    {
                        UpdateCurrentCase(caseId: CurrentUser.CurrentCaseId);
                        if (caseIds.Count <= 0 && CurrentUser.CurrentCaseId >0)
                        {
                            caseIds.Add(CurrentUser.CurrentCaseId);
                        }
                        if (CurrentCase == null && CurrentUser.CurrentCaseId > 0)
                        {
                            SelectCaseById(CurrentUser.CurrentCaseId, true);
                        }
                    }
                    // When no current case exists but rows do, the first case becomes current,
                    // unless the reload followed NewCaseAdd.
                    if (_currentCase == null &&
                        _caseListDataSet.Tables.Contains("CaseList") &&
                        _caseListDataSet.Tables["CaseList"].Rows.Count > 0)
                    {
                        if (!_isFromAdd)
                        {
                            CurrentUser.CurrentCaseId = (int)_caseListData.GetFirstCase()["CaseCaseId"];
                            caseIds.Add(CurrentUser.CurrentCaseId);
                        }
                        if (CurrentUser.CurrentCaseId > 0 && !_isFromDelete)
                        {
                            UpdateCurrentCase(caseId: CurrentUser.CurrentCaseId);
                        }
                        // The first case is loaded here only when it was just chosen by this block
                        // and no case reload is pending; the block below handles that case.
                        if (!_isFromAdd && !_reloadCase)
                        {
                            EventMgr.Fire("VM_LoadCase", this, new PhdEventArgs<string>("Load Case", CurrentUser.CurrentCaseId));
                        }
                        _isFromAdd = false;
                    }

                    //Set currentCase to something
                    var cid = _caseListData.GetCaseIdByRow(CurrentCase);
                    // Falls back to the first case when the current row no longer resolves to a
                    // cached case.
                    if (_caseListData.GetCaseById(cid) == null)
                    {
                        cid = _caseListData.GetCaseIdByRow(_caseListData.GetFirstCase());
                    }
                    // With no cases, or no id that resolves, the stored current case id is reset
                    // to 0.
                    if (_caseListData.CaseCount <= 0 || cid == -1)
                    {
                        CurrentUser.CurrentCaseId = 0;
                        CurrentCaseCl.Instance.CaseId = 0;
                    }
                    // Fires VM_LoadCase for an empty or invalid id, or when a case reload was
                    // requested, and then consumes that request.
                    if (cid <= 0 || (cid > 0 && _reloadCase))
                    {
                        EventMgr.Fire("VM_LoadCase", this, new PhdEventArgs<string>("Load Case", cid));
                        _reloadCase = false;
                    }
                }
                Loading = false;
                ProspectsViewModel.Instance.Cancel();
                // Without a pending reload and with no loaded case, the list is reported loaded
                // and the method returns early. The finally block still runs.
                if (!_reload && CurrentCaseCl.Instance.CaseId <= 0)
                {
                    CurrentCaseCl.Instance.EventMgr.Fire("CaseList_Loaded", this,
                        new PhdEventArgs<string>("CaseList Loaded"));
                    LoadingViewModel.Instance.StopLoading(Application.Current.MainWindow);
                    return;
                }
                _reload = false;
                
                // With no queued request, the loaded event is fired and the overlay is hidden
                // through the dispatcher.
                if (_queuedRequest == null)
                {
                    CurrentCaseCl.Instance.EventMgr.Fire("CaseList_Loaded", this, new PhdEventArgs<string>("CaseList Loaded"));
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        LoadingViewModel.Instance.StopLoading(Application.Current.MainWindow);
                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        LoadingViewModel.Instance.StopLoading(Application.Current.MainWindow);
                    });
                    // Loading was set to false above, so this call starts a new load at once
                    // instead of queuing the request again.
                    LoadData(_queuedRequest.SortId, _queuedRequest.FilterId);
                    _queuedRequest = null;
                    _isFromDelete = false;
                    CurrentCaseCl.Instance.EventMgr.Fire("CaseList_Loaded", this, new PhdEventArgs<string>("CaseList Loaded"));                    
                }


            }
            finally
            {
                // Each exit path, including errors, ends the mouse transaction and hides the
                // loader.
                MouseManager.EndTransaction();

                Application.Current.Dispatcher.Invoke(() =>
                {
                    LoadingViewModel.Instance.StopLoading(Application.Current.MainWindow);
                });
                _selectionProvider.FireChangedEvents = true;
                _isFromDelete = false;
                // Reselects the ids gathered before the reload. If none of them survive, the
                // current case is selected instead.
                var cases = _caseListData.GetCasesById(caseIds.Distinct().ToList());
                if (cases != null && cases.Count <= 0)
                {
                    cases = _caseListData.GetCasesById(new List<int>() { CurrentUser.CurrentCaseId });
                }
                ReportViewModel.Instance.ManualSelection = false;
                SelectCases(cases);
            }
        }
        
        /// <summary>
        /// Same load on the calling thread without a background worker. Sort events always fire,
        /// and the earlier selection is cleared and then reapplied.
        /// </summary>
        void LoadDataWithoutThread(int sortId, int filterId, bool clearNewCases = false)
        {
            // Always clears new cases, whatever value clearNewCases has.
            _caseListData.ForceRefresh(clearNewCases: true);
            TableData = null;
            ClTableData = null;

            _sortId = sortId;
            _filterId = filterId;

            CurrentCaseCl.Instance.EventMgr.Fire("CaseList_SortOrderPreProcess", this, new PhdEventArgs<bool>("CaseList_SortOrderPreProcess", false));

            Loading = true;
            
            // Holds LoadLock while the tables are rebuilt and published, so other load work waits.
            lock (LoadLock)
            {
                _caseListData.UpdateSortAndFilter(_sortId, _filterId);
                _caseListDataSet = _caseListData.LoadCases();
                _sortedFieldsTemp = _caseListData.GetSortedFields();

                _caseListData.EnsureRelations(_caseListDataSet, _sortedFieldsTemp.HasGroups, _sortedFieldsTemp.OnlyGrandTotalHasSubTotals);

                ClTableData = _caseListDataSet.Tables["CaseList"];
                SortedFields = _sortedFieldsTemp;
                TableData = _caseListDataSet.Tables["TotalBlind"];

                SelectedCaseIds.RemoveWhere(s => s <= 0);
                var caseIds = SelectedCaseIds.Distinct().ToList();
                // Selection is cleared after the ids are captured; they are reapplied at the end
                // of this block.
                _selectionProvider.ClearSelection();
                if (_foundCases != null && _foundCases.Any())
                {
                    CurrentCaseCl.Instance.EventMgr.Fire("RefreshSearchCount", this, new PhdEventArgs<string>("RefreshSearchCount", 0));
                }
                HeaderInDataRows = false;
                var eventArgs = new PhdEventArgs<SortFieldViewModelCollection>("CaseList_SortOrderLoaded", SortedFields);
                CurrentCaseCl.Instance.EventMgr.Fire("CaseList_SortOrderLoaded", this, eventArgs);
                CurrentCaseCl.Instance.EventMgr.Fire("CaseList_SortOrderPostProcess", this, eventArgs);


                // With no current case, the first case is made current and loaded; otherwise the
                // stored current case is looked up again in the new tables.
                if (_currentCase == null &&
                    _caseListDataSet.Tables.Contains("CaseList") &&
                    _caseListDataSet.Tables["CaseList"].Rows.Count > 0)
                {
                    CurrentUser.CurrentCaseId = (int)_caseListData.GetFirstCase()["CaseCaseId"];
                    if (CurrentUser.CurrentCaseId > 0)
                    {
                        UpdateCurrentCase(caseId: CurrentUser.CurrentCaseId);
                    }
                    EventMgr.Fire("VM_LoadCase", this, new PhdEventArgs<string>("Load Case", CurrentUser.CurrentCaseId));
                }
                else
                {
                    UpdateCurrentCase(caseId: CurrentUser.CurrentCaseId);
                }


                //Set currentCase to something
                var cid = _caseListData.GetCaseIdByRow(CurrentCase);
                if (_caseListData.GetCaseById(cid) == null)
                {
                    cid = _caseListData.GetCaseIdByRow(_caseListData.GetFirstCase());
                }
                if (_caseListData.CaseCount <= 0 || cid == -1)
                {
                    CurrentUser.CurrentCaseId = 0;
                    CurrentCaseCl.Instance.CaseId = 0;
                }

                var cases = _caseListData.GetCasesById(caseIds.Distinct().ToList());

                
                SelectCases(cases);
            }
            Loading = false;
            ProspectsViewModel.Instance.Cancel();
            CurrentCaseCl.Instance.EventMgr.Fire("CaseList_Loaded", this, new PhdEventArgs<string>("CaseList Loaded"));
        }
        #endregion

        /// <summary>
        /// Drops the current row without the save check or lookup in the CurrentCase setter.
        /// </summary>
        void ClearCurrentCase()
        {
            _currentCase = null;
            OnPropertyChanged("CurrentCase");
        }

        /// <summary>
        /// Selects loaded rows. In grouped mode it also expands the blind path of the first row so
        /// that it is visible. Errors are logged at debug level and not rethrown.
        /// </summary>
        void SelectCases(IEnumerable<DataRow> rows)
        {
            try
            {
                if (rows == null) return;
                _selectionProvider.SelectCases(rows);
                // Only the first row's path is expanded; rows in other blinds stay collapsed.
                if (rows.Any() && SortedFields.HasGroups)
                {
                    var firstCase = rows.First();
                    var caseMap = _caseListData.GetBlindCaseMapByRow(firstCase);
                    foreach (var item in caseMap.Value)
                    {
                        if (!ExpandedItems.Contains(item))
                        {
                            ExpandedItems.Add(item);
                        }
                    }
                }
                OnPropertyChanged("SelectedCases");
                OnPropertyChanged("SelectedCount");
                if (_selectionProvider.SelectedCases.Any())
                {
                    ScrollTo = _selectionProvider.SelectedCases.First();
                }
            }
            catch(Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.DataLayer, LogLevelEnum.Debug);
            }
        }

        /// <summary>
        /// Chooses add or remove mode and singular or plural labels. For example, 3 selected with 2
        /// bookmarked gives add mode and plural labels; all 3 bookmarked gives remove mode.
        /// </summary>
        void UpdateAddingBookmarks()
        {            
            var selectedCount = _selectionProvider.SelectedCaseCount;
            if (selectedCount == 0) AddingBookmarks = true;
            else
            {
                var caseRows = _selectionProvider.SelectedCases.Values;
                try
                {
                    // The BookMark column is read as bool, so a non-bool value throws; the
                    // exception is swallowed and the previous mode is kept.
                    AddingBookmarks = caseRows.Any(caseRow => !((bool)caseRow["BookMark"]));
                }
                catch { } // To avoid error when fast clicking.
            }
            
            if(selectedCount > 1)
            {
                AddBookmarkLabel = UIResources.CaseListRowAddBookmarksMenuItemText;
                RemoveBookmarkLabel = UIResources.CaseListRowRemoveBookmarksMenuItemText;
            }
            else
            {
                AddBookmarkLabel = UIResources.CaseListRowAddBookmarkMenuItemText;
                RemoveBookmarkLabel = UIResources.CaseListRowRemoveBookmarkMenuItemText;
            }
            UpdateMainBookmarkTitle();
        }
        /// <summary>
        /// Makes bindings re-read the combined bookmark label, header and icon.
        /// </summary>
        public void UpdateMainBookmarkTitle()
        {            
            OnPropertyChanged("AddRemoveBookmarkLabel");
            OnPropertyChanged("AddRemoveBookmarkHeader");
            OnPropertyChanged("AddRemoveBookmarkIcon");
        }
        /// <summary>
        /// Finds the current case by id. Grouped sorts store the case row and its blind path; flat
        /// sorts store the row and its index. All three properties are raised either way.
        /// </summary>
        public void UpdateCurrentCase(int caseId, bool propertyChanged = true)
        {
            if (SortedFields.HasGroups)
            {
                var result = _caseListData.GetBlindCaseMapById(caseId);
                _currentCaseMap = result.Value;
                _currentCase = result.Key;
            }
            else
            {
                var result = _caseListData.GetFlatCaseMap(caseId);
                _currentCaseIndex = result.Value;
                _currentCase = result.Key;
            }
            OnPropertyChanged("CurrentCaseMap");
            OnPropertyChanged("CurrentCaseIndex");
            OnPropertyChanged("CurrentCase");
        }

        /// <summary>
        /// Indentation is one interval per level beyond the first. For example, depth 3 gives level
        /// 2 and 32 pixels; depth 0 or 1 gives 0.
        /// </summary>
        void UpdateHeaderIndentation()
        {
            var level = VisibleDataDepth < 1 ? 0 : VisibleDataDepth - 1;
            HeaderIndentation = _visibleDataDepth < 0 ? 0 : level * GridRecordIndentationInterval;
        }
        #endregion
        
        /// <summary>
        /// Runs on Case_Changed. When a compile is waiting for the current case's save, this starts
        /// it.
        /// </summary>
        bool OnCaseSaved(object sender, PhdEventArgs<string> ea)
        {
            if (_compileCase)
            {
                _compileCaseData.RunWorkerAsync();
            }
            return true;
        }
        /// <summary>
        /// Clears the pending-compile flag and the id list and hides the loader, whether or not the
        /// compile succeeded.
        /// </summary>
        void CompileBackgroundCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if(_compileCase)
            {
                _compileCase = false;
            }
            _caseIdsToCompile.Clear();
            ShowLoader(false);
        }
        /// <summary>
        /// Compiles the stored case ids on the worker thread. On failure the engine's last error is
        /// logged.
        /// </summary>
        void CompileBackground(object sender, DoWorkEventArgs e)
        { 
            if (!PRIVARA.PHD.EcoEngine.CaseEco.Instance.CompileGroup(_caseIdsToCompile))
            {
                LogCl.Instance.GuiLogError(PRIVARA.PHD.EcoEngine.CaseEco.Instance.LastError, false, LogSubsysEnum.DataLayer, LogLevelEnum.Debug);
            }
        }
        /// <summary>
        /// Shows or hides the loading overlay on the main window.
        /// </summary>
        void ShowLoader(bool show, string message="Processing")
        {
            Window currentWindow = Application.Current.MainWindow;

            if (show)
            {
                LoadingViewModel.Instance.StartLoading(currentWindow, message);
            }
            else
            {
                LoadingViewModel.Instance.StopLoading(currentWindow);
            }
        }

		/// <summary>
		/// Routed-command handler that selects every case.
		/// </summary>
		public void CaseSelectAllCommand(object sender, ExecutedRoutedEventArgs e)
		{
            CaseSelectAll(this);
		}

        #region IncRec V2

        /// <summary>
        /// Marks a row as a recompletion. When the link level is above 3, it also renames the case
        /// with an "(Rcmp n)" suffix and announces the updated row.
        /// </summary>
        public DataRow UpdateRecompletionSuffix(DataRow incRow, short linkLevel)
        {
            if (incRow != null && incRow is DataRow recompRow && recompRow.Table.Columns.Contains("Flags"))
            {
                // Update the recompletion case name in the Case List
                if (linkLevel > 3)
                {
                    // For example, link level 4 gives "(Rcmp 1)"; see GetNewRcmpCaseName.
                    recompRow["Case Name"] = GetNewRcmpCaseName(recompRow, linkLevel);
                    EventMgr.Fire("CaseList_CurrentCaseListDataUpdated", this
                      , new PhdEventArgs<DataRow>("Case List Data Updated", incRow));
                }
                recompRow["Flags"] = GroupTypesEnum.Reservoir8Sec;
            }
            return incRow;
        }
        /// <summary>
        /// Lazy iterator: rows are renamed and flagged only as the result is enumerated. Rows that
        /// have no matching entry in the recompletions list are yielded unchanged.
        /// </summary>
        public IEnumerable<DataRow> UpdateRecompletionSuffix(List<DataRow> children, List<RecompletionStruct> recompletions)
		{
			foreach (var rcmpRow in children)
			{
                if (rcmpRow != null && rcmpRow.Table.Columns.Contains("Flags")) 
                {
                    int caseId = (int)rcmpRow["CaseCaseId"];
                    // The recompletion entry is matched by the case id in the row.
                    var recomp = recompletions.FirstOrDefault(i => i.caseId == caseId);
                    if(recomp != null)
                    {
                        rcmpRow["Flags"] = GroupTypesEnum.Reservoir8Sec;
                        rcmpRow["Case Name"] = GetNewRcmpCaseName(rcmpRow,recomp.LinkLevel);
                        EventMgr.Fire("CaseList_CurrentCaseListDataUpdated", this
                          , new PhdEventArgs<DataRow>("Case List Data Updated", rcmpRow));
                    }

                }
                    // Each element of children is yielded, including null rows and rows without a
                    // Flags column.
                    yield return rcmpRow;
			}
		}

		/// <summary>
		/// Builds "name (Rcmp n) [incremental suffix]" padded to 60 characters. Any "(Incr n)" part
		/// is moved to the end.
		/// </summary>
		private string GetNewRcmpCaseName(DataRow row, short linkLevel)
		{
			var rcmpSuffix = "";
			var rowCaseName = row["Case Name"].ToString().Trim();
			if (rowCaseName.Contains("(Incr "))
			{
				rcmpSuffix = GetIncrRcmpSuffixFromCaseName(rowCaseName, "(Incr ");
				rowCaseName = rowCaseName.Replace(rcmpSuffix, "").Trim();
			}
			StringBuilder sb = new StringBuilder();
			sb.Append(rowCaseName);
			sb.Append(" (Rcmp ");
			// The suffix number is the link level minus 3. For example, "Well A (Incr 1)" at link
			// level 5 becomes "Well A (Rcmp 2) (Incr 1)".
			var level = linkLevel - 3;
			sb.Append(level.ToString());
			sb.Append(")");
			if (!String.IsNullOrEmpty(rcmpSuffix))
			{
				sb.Append(" ");
				sb.Append(rcmpSuffix);
			}
			return sb.ToString().PadRight(60);
		}

		/// <summary>
		/// Marks a row as incremental. When the link level is above 3, it also renames the case
		/// with an "(Incr n)" suffix and announces the row.
		/// </summary>
		public DataRow UpdateIncrSuffix(DataRow incRow, short linkLevel)
        {
            if (incRow != null && incRow is DataRow incrRow && incRow.Table.Columns.Contains("isIncremental"))
            {
				// Update the incremental case name in the Case List
				if (linkLevel > 3)
				{
					incrRow["Case Name"] = GetNewIncrCaseName(incrRow, linkLevel);
					EventMgr.Fire("CaseList_CurrentCaseListDataUpdated", this
					  , new PhdEventArgs<DataRow>("Case List Data Updated", incRow));
				}
                incrRow["isIncremental"] = true;
            }
            return incRow;
        }
        /// <summary>
        /// Lazy iterator like the recompletion form, but only rows that have an isIncremental
        /// column are yielded.
        /// </summary>
        public IEnumerable<DataRow> UpdateIncrSuffix(List<DataRow> children, List<IncrementalStruct> incrementalStructs)
        {
			foreach (var incrRow in children)
			{
                if (incrRow != null && incrRow.Table.Columns.Contains("isIncremental")) 
                {
	                var caseId = (int)incrRow["CaseCaseId"];
                    var incr = incrementalStructs.FirstOrDefault(i=>i.caseId ==caseId);
                    if(incr != null)
                    {
						incrRow["isIncremental"] = true;
						incrRow["Case Name"] = GetNewIncrCaseName(incrRow,incr.LinkLevel);
						EventMgr.Fire("CaseList_CurrentCaseListDataUpdated", this
						  , new PhdEventArgs<DataRow>("Case List Data Updated", incrRow));
                    }
                    yield return incrRow;
                }
				
			}
		}

        /// <summary>
        /// Appends " (Incr n)" with n equal to the link level minus 3, then pads. For example,
        /// "Well A" at level 5 becomes "Well A (Incr 2)" padded to 60.
        /// </summary>
        private string GetNewIncrCaseName(DataRow row, short linkLevel)
		{
            var suffix = " (Incr " + (linkLevel - 3).ToString() +")";
            return (row["Case Name"].ToString().Trim() + suffix).PadRight(60);
		}

        /// <summary>
        /// Removes the "(Rcmp n)" suffix from the case name, if present, and sets Flags back to
        /// General.
        /// </summary>
        public void RemoveRecompletion(RecompletionCreationViewModel child)
        {
            var row = _caseListData.GetCaseById(child.CaseId);
            if (row != null && row.Table.Columns.Contains("Flags")) { 
                var caseName = row["Case Name"].ToString().Trim();
                if (caseName.Contains("(Rcmp "))
                {
                    string suffix = GetIncrRcmpSuffixFromCaseName(caseName, "(Rcmp ");
                    // Removing the suffix can leave two spaces, which the replace collapses before
                    // padding back to 60.
                    row["Case Name"] = caseName.Replace(suffix, "").Replace("  ", " ").PadRight(60);
                    EventMgr.Fire("CaseList_CurrentCaseListDataUpdated", this
                    , new PhdEventArgs<DataRow>("Case List Data Updated",row));
                }
                row["Flags"] = (int)GroupTypesEnum.General;
            }
        }

        /// <summary>
        /// List form of the method above. A null list does nothing, and unknown ids are skipped.
        /// </summary>
        public void RemoveRecompletion(IList<int> ids)
        {
            if (ids == null) return;
            foreach (var caseId in ids)
            {
                var row = _caseListData.GetCaseById(caseId);
                if (row != null && row.Table.Columns.Contains("Flags"))
                {
                    var caseName = row["Case Name"].ToString().Trim();
                    if (caseName.Contains("(Rcmp "))
                    {
                        string suffix = GetIncrRcmpSuffixFromCaseName(caseName, "(Rcmp ");
                        row["Case Name"] = caseName.Replace(suffix, "").Replace("  ", " ").PadRight(60);
                        EventMgr.Fire("CaseList_CurrentCaseListDataUpdated", this
                        , new PhdEventArgs<DataRow>("Case List Data Updated", row));
                    }
                    row["Flags"] = (int)GroupTypesEnum.General;
                }
            }
        }

        /// <summary>
        /// Stores the current selection's ids for RestorePriorSelection.
        /// </summary>
        public void SavePriorSelection()
        {
            priorSelection = SelectedCaseIds;
        }

        /// <summary>
        /// Reselects the stored ids and clears the store. With no stored ids it falls back to
        /// selecting the current case, or resets the current case id to 0 when no cases exist.
        /// </summary>
        public void RestorePriorSelection()
        {
            if (priorSelection != null && priorSelection.Count > 0)
            {
                // With no cases left, both the stored ids and the provider's dictionary are
                // emptied.
                if(_caseListData.CaseCount <= 0)
                {
                    priorSelection.Clear();
                    _selectionProvider.SelectedCases.Clear();
                }
                else
                {
                    SelectCases(priorSelection.ToList());
                    priorSelection.Clear();
                }
            }
            else
            {
                _selectionProvider.ClearSelection();                
                if(CaseListDataUtilities.Instance.CaseCount == 0)
                {
                    CurrentUser.CurrentCaseId = 0;                    
                    return;
                }
                var result = CaseListDataUtilities.Instance.GetCasesById(new List<int>() { CurrentUser.CurrentCaseId });
                if(result != null && result.Count > 0)
                    SelectCases(new List<int>() {CurrentUser.CurrentCaseId });                
            }
        }
        /// <summary>
        /// True when a live row has the recompletion flag or isIncremental is true. Flags and the
        /// incremental value may arrive boxed or as strings; a string that does not parse leaves
        /// the default.
        /// </summary>
        public bool IsRecompletionOrIncrementalCase(int caseId)
        {
            var flags = 0;
            var row = _caseListData.GetCaseById(caseId);
            
            if (row == null) return false;
            if (row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Detached)
            {
                return false;
            }
            if (row.Table.Columns.Contains("Flags"))
            {
                object value = row["Flags"];
                if (value is int)
                {
                    flags = (int)value;
                }
                else
                {
                    int.TryParse(value.ToString(), out flags);
                }
            }
            var isIncr = false;
            if (row.Table.Columns.Contains("Flags"))
            {
                object value = row["isIncremental"];
                if (value is bool)
                {
                    isIncr = (bool)value;
                }
                else
                {
                    bool.TryParse(value.ToString(),out isIncr);
                }
            }
            
            return ((flags == (int)GroupTypesEnum.Reservoir8Sec || isIncr));
        }

        /// <summary>
        /// True when the row's Flags value is one of the group types in the switch. With normOrSum
        /// set, only NormalizedCurve and Allocation count. Missing, deleted or detached rows return
        /// false.
        /// </summary>
        public bool IsGroupCase(int caseId, bool normOrSum = false)
        {
            var flags = 0;
            var row = _caseListData.GetCaseById(caseId);
            if (row == null) return false;
            if (row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Detached)
            {
                return false;
            }
            if (row.Table.Columns.Contains("Flags"))
            {
                object value = row["Flags"];
                if (value is int)
                {
                    flags = (int)value;
                }
                else 
                {
                    int.TryParse(value.ToString(),out flags);
                }
            }
            // The narrow test replaces the switch entirely, so Gel and the other types return
            // false here.
            if(normOrSum)
            {
                return flags == (int)GroupTypesEnum.NormalizedCurve || flags == (int)GroupTypesEnum.Allocation;
            }
            switch (flags)
            {
                case (int)GroupTypesEnum.Gel:
                case (int)GroupTypesEnum.IncomeTax:
                case (int)GroupTypesEnum.GelAllocation:
                case (int)GroupTypesEnum.NormalizedCurve:
                case (int)GroupTypesEnum.Comparison:
				case (int)GroupTypesEnum.Projection:
	            case (int)GroupTypesEnum.Aggregate:
	            case (int)GroupTypesEnum.Allocation:
	            case (int)GroupTypesEnum.GasPlant:
	            case (int)GroupTypesEnum.Injection:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Cuts out the text from the marker through the first following ")". For example, "Well A
        /// (Incr 2) x" with marker "(Incr " gives "(Incr 2)". A name without the marker gives an
        /// empty string.
        /// </summary>
        private string GetIncrRcmpSuffixFromCaseName(string caseName,string suffix)
        {
            var tempSuffix = "";
            if(caseName.Contains(suffix))
            {
                var start = caseName.IndexOf(suffix);
                var end = caseName.Substring(start).IndexOf(")");
                tempSuffix = caseName.Substring(start, end + 1);
            }
            
            return tempSuffix;
        }
		#endregion
	}
}
