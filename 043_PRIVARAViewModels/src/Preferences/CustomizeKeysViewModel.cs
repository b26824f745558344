/*
 * Builds and edits two kinds of keyboard customization for the application: ribbon key tips, found
 * by walking a XamRibbon, and hot keys, built from defaults written in code. Both are overlaid
 * with database defaults and user overrides, which come from a HotKeysKeyTips instance or from
 * preference strings. Load must run first. It fills the static _dalData, builds KeyTipData and
 * HotKeys on the singleton, and pushes key tips onto the ribbon. ShowDialog then prepares the
 * instance for display, shows it, and on Yes saves to the DAL, falling back to preference strings
 * when that write cannot happen; on Cancel it drops pending edits. Static helpers convert between
 * Key values and display strings, find the action bound to a key chord, and route per-context
 * handlers for dynamic hot keys.
 */
using Infragistics.Windows.Ribbon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;

namespace PRIVARA.ViewModels.Preferences
{
    public partial class CustomizeKeysViewModel : DialogViewModel
    {
        /// <summary>
        /// Tab indices stored in CurrentViewIndex. The display and filter properties test only for
        /// KeyTipsView, so any other index behaves as the hot-key tab there. SetToDefaults instead
        /// tests for HotKeysView, so there any other index is treated as the key-tip tab.
        /// </summary>
        public const int HotKeysView = 0;
        public const int KeyTipsView = 1;
        /// <summary>
        /// Context ids for hot-key groups. Each Load...HotKeys method gives its parent item one of
        /// these as Id, and the same string is the key used for dynamic-hot-key handlers, for
        /// ParentId matching in saved overrides and for the context filter of GetHotKeyItemId.
        /// </summary>
        public const string Universal = "Universal";
        public const string Graph = "Graph";
        public const string ActiveGraph = "ActiveGraph";
        public const string GraphSegments = "GraphSegments";
        public const string ForecastMode = "ForecastMode";
        public const string WalkMode = "WalkMode";
        public const string PhaseConfigurations = "PhaseConfigurations";
        public const string Views = "Views";
        public const string Reports = "Reports";
        public const string Sorts = "Sorts";
        public const string Filters = "Filters";
        #region Static Properties

        /// <summary>
        /// Created on first read of Instance and never replaced, so edits, sort state and loaded
        /// data persist between openings of the dialog. Every static helper below works through
        /// this one object.
        /// </summary>
        private static CustomizeKeysViewModel _instance;

        public static CustomizeKeysViewModel Instance
        {
            get { return _instance ?? (_instance = new CustomizeKeysViewModel()); }
        }

        /// <summary>
        /// Delegate handed in by Load. It is kept static so code holding no instance reference can
        /// reach it.
        /// </summary>
        public static ShowKeyItemsSelectorDialog ShowSelectorDialog { get; private set; }
        
        /// <summary>
        /// Three registries keyed by context id, kept in step by AddDynamicHotKeysHandlers and
        /// ClearDynamicHotKeysHandlers. The load function returns the items that
        /// InitializeDynamicHotKeys merges into the matching group. The save action receives that
        /// group's keys in SaveDynamicHotKeys. The launch function is called by
        /// LaunchDynamicHotKeyAction.
        /// </summary>
        private static Dictionary<string, Func<List<object>>> _loadDynamicKeyItems = new Dictionary<string, Func<List<object>>>();
        private static Dictionary<string, Action<List<DynamicHotKey>>> _saveDynamicKeys = new Dictionary<string, Action<List<DynamicHotKey>>>();
        private static Dictionary<string, Func<DynamicHotKey, bool>> _launchDynamicKeyActions = new Dictionary<string, Func<DynamicHotKey, bool>>();

        /// <summary>
        /// Shared converter used by HotKeyToString for letters, digits and F1 to F12, and by
        /// StringToHotKey for any text it does not map itself.
        /// </summary>
        private static KeyConverter _keyConverter = new KeyConverter();

        /// <summary>
        /// Ribbon refresh callback from Load. It runs at the end of Load and again at the end of
        /// SaveToDal.
        /// </summary>
        private Action UpdateRibbonAction { get; set; }

        #endregion

        /// <summary>
        /// Database defaults and overrides read in Load. InitializeKeyTipDataItem and
        /// AddDefaultHotKey read it while the item lists are built. FindDefaultHotKey dereferences
        /// it without a null check, so the hot-key defaults can only be built after Load has
        /// assigned it.
        /// </summary>
        private static HotKeysKeyTips _dalData = null;
        /// <summary>
        /// View passed to Reset; it is null while the dialog is closed. The validators use it to
        /// expand groups and select the offending item, and they skip those steps when it is null.
        /// </summary>
        private ICustomizeKeysView _view;
        private int _currentViewIndex;
        /// <summary>
        /// Sort state per column, read by OnSortKeyTipItems: null keeps the loaded order, false
        /// sorts ascending, true sorts descending. Choosing one column sets the other column's
        /// state back to null.
        /// </summary>
        private bool? _sortKeyTipLabels = null;
        private bool? _sortKeyTips = null;

        /// <summary>
        /// Same three-state sort flags as the key-tip pair, read by OnSortHotKeyItems.
        /// </summary>
        private bool? _sortHotKeys = null;
        private bool? _sortHotKeyLabels = null;
        /// <summary>
        /// Filter state for the hot-key tab. While the filter text is blank the tree is shown;
        /// otherwise the flat FilteredHotKeys list is shown. The three FilterBy flags are shared by
        /// both tabs.
        /// </summary>
        private string _hotKeyFilterString;
        private bool _filterByLabel = true;
        private bool _filterByDefault = true;
        private bool _filterByCustom = true;
        private bool _showHotKeyTree;
        private bool _showFilteredHotKeys = false;

        /// <summary>
        /// Filter text and tree/list toggle for the key-tip tab, managed by the KeyTipFilterString
        /// setter in the same way as the hot-key pair.
        /// </summary>
        private string _keyTipFilterString;
        private bool _showKeyTipTree;
        private bool _showFilteredKeyTips = false;

        private List<KeyTipDataItem> _sortedKeyTips;
        private List<HotKeyParentDataItem> _sortedHotKeys;
        private string _currentError;

        /// <summary>
        /// Snapshot of the key combination the item being edited had when EditModeHotKeyItem was
        /// set. HotKeysAreValid copies it back onto that item when an edit is rejected, or onto the
        /// conflicting item when the user agrees to a swap.
        /// </summary>
        private List<Key> _keyEdit = new List<Key>();
        private HotKeyDataItem _keyEditItem;
        private bool _controlKeyEdit;
        private bool _shiftKeyEdit;

        /// <summary>
        /// Private so that the only instance is the one created by Instance. It fixes the dialog's
        /// sizing and wires the commands to private handlers.
        /// </summary>
        private CustomizeKeysViewModel()
            : base()
        {
            CanResize = true;
            DialogTitle = UIResources.KeyOptionsTitle;

            DefaultHeight = 622;
            DefaultWidth = 420;

            MinimumHeight = 275;
            MinimumWidth = 440;

            // SetToDefaultCommand acts on the current tab only. The four sort commands re-sort
            // from whatever sort state the bound properties hold at the time of the call.
            SaveCommand = new DelegateCommand(Save);
            SetToDefaultCommand = new DelegateCommand(SetToDefaults);
            SortKeyTipsCommand = new DelegateCommand(OnSortKeyTips);
            SortKeyTipLabelsCommand = new DelegateCommand(OnSortKeyTipLabels);
            SortHotKeysCommand = new DelegateCommand(OnSortHotKeys);
            SortHotKeyLabelsCommand = new DelegateCommand(OnSortHotKeyLabels);

            // Created once and exposed through get-only properties. The filter methods clear and
            // refill these same collections rather than replacing them, so bindings keep one
            // instance.
            FilteredHotKeys = new ObservableCollection<HotKeyDataItem>();
            FilteredKeyTips = new ObservableCollection<KeyTipDataItem>();
        }

        /// <summary>
        /// Entry point that must run before ShowDialog. Order matters: the DAL data is read first
        /// because key-tip and hot-key construction both consult its defaults, then ribbon key tips
        /// and hot keys are built with their overrides. updateRibbonAction is invoked directly, so
        /// it must not be null. Calling Load again replaces _dalData and rebuilds both lists.
        /// </summary>
        public void Load(XamRibbon ribbon, List<string> ribbonKeyOverridePreferences, List<string> hotKeyOverridePreferences, Action updateRibbonAction, ShowKeyItemsSelectorDialog showSelectorDialog)
        {
            ShowSelectorDialog = showSelectorDialog;
            UpdateRibbonAction = updateRibbonAction;
            _dalData = new HotKeysKeyTips();
            _dalData.ReadHotKeys();

            LoadRibbonCustomizations(ribbon, ribbonKeyOverridePreferences);
            LoadHotKeyCustomizations(hotKeyOverridePreferences);

            UpdateRibbonAction.Invoke();
        }

        /// <summary>
        /// Gathers key-tip overrides from two sources into one list of (element id, key tip) pairs.
        /// Preference strings come first, and the DAL entries are appended after them.
        /// SetKeyDataOverides takes the first pair for an id, so a preference entry wins over a DAL
        /// entry. For example, the preference "FileTab:F" plus a DAL row (FileTab, G) gives
        /// [(FileTab, F), (FileTab, G)], and the ribbon gets F.
        /// </summary>
        private void LoadRibbonCustomizations(XamRibbon ribbon, List<string> ribbonKeyOverridePreferences)
        {
            List<KeyTipDataItem> keyTips = GetRibbonKeyTips(ribbon);
            // Called without defaults, so this pass only walks the tree. Per-item database
            // defaults were already applied in InitializeKeyTipDataItem while GetRibbonKeyTips
            // built the items.
            InitializeRibbonKeyTips(keyTips);

            List<(string, string)> overrides = new List<(string, string)>();
            if (ribbonKeyOverridePreferences != null)
            {
                foreach (string item in ribbonKeyOverridePreferences)
                {
                    // Only strings that split into exactly two parts are accepted. An entry with
                    // no colon, or whose key tip itself contains a colon, is ignored.
                    string[] items = item.Split(':');
                    if (items != null && items.Length == 2)
                    {
                        overrides.Add((items[0], items[1]));
                    }
                }
            }

            if (_dalData?.KeyTipOverrides != null)
            {
                foreach (keyTipConfiguration keyConfig in _dalData.KeyTipOverrides)
                {
                    overrides.Add((keyConfig.ElementId, keyConfig.KeyTip));
                }
            }


            SetKeyData(keyTips, overrides);
        }

        /// <summary>
        /// Chooses the default key tip for a ribbon element. The tip read from the ribbon is used
        /// unless the DAL defaults hold a non-empty tip for the same id that differs from it. For
        /// example, the ribbon tip "H" with a database default "HM" for that id yields an item
        /// whose KeyTip is "HM".
        /// </summary>
        private static KeyTipDataItem InitializeKeyTipDataItem(KeyTipDataItem parent, FrameworkElement element, string id, string label, string keyTip)
        {
            if (_dalData != null && _dalData.KeyTipDefaults != null)
            {
                keyTipConfiguration defaultConfig = _dalData.KeyTipDefaults.FirstOrDefault(k => k.ElementId == id && !string.IsNullOrEmpty(k.KeyTip) && k.KeyTip != keyTip);
                if (defaultConfig != null)
                {
                    keyTip = defaultConfig.KeyTip;
                }
            }

            return new KeyTipDataItem(parent, element, id, label, keyTip);
        }

        /// <summary>
        /// Collects hot-key overrides, DAL rows first and then those parsed from preference
        /// strings, and applies them to the default groups. Entries are applied in list order, so a
        /// preference entry for the same action is applied after the DAL row.
        /// </summary>
        private void LoadHotKeyCustomizations(List<string> preferenceOverrides)
        {
            List<HotKeyParentDataItem> hotKeys = GetHotKeysDefaults();
            List<hotKeyConfiguration> overrides;
            if (_dalData != null && _dalData.HotKeyOverrides != null)
            {
                overrides = _dalData.HotKeyOverrides;
            }
            else
            {
                overrides = new List<hotKeyConfiguration>();
            }

            if (preferenceOverrides != null && preferenceOverrides.Any())
            {
                foreach (string item in preferenceOverrides)
                {
                    // Malformed strings, such as one with no key part, come back as null and are
                    // skipped.
                    hotKeyConfiguration keyConfig = StringToConfiguration(item);
                    if (keyConfig != null)
                    {
                        overrides.Add(keyConfig);
                    }
                }
            }

            SetHotKeyData(hotKeys, overrides);
        }

        #region Properties

        #region Hot Keys

        /// <summary>
        /// Master list of hot-key groups, assigned by SetHotKeyData. SortedHotKeys is either this
        /// same list or a reordered copy holding the same group objects, so edits made through
        /// either one reach the other.
        /// </summary>
        public List<HotKeyParentDataItem> HotKeys { get; private set; }
        public List<HotKeyParentDataItem> SortedHotKeys
        {
            get
            {
                return _sortedHotKeys;
            }
            private set
            {
                _sortedHotKeys = value;
                OnPropertyChanged("SortedHotKeys");
            }
        }
        /// <summary>
        /// Flat list of matching child hot keys, filled only while the hot-key filter text is not
        /// blank.
        /// </summary>
        public ObservableCollection<HotKeyDataItem> FilteredHotKeys { get; }

        #endregion

        #region Key Tips

        /// <summary>
        /// Root key-tip items. Tabs and the application menu sit at the root, and tools hang below
        /// them through Children.
        /// </summary>
        public List<KeyTipDataItem> KeyTipData { get; private set; }
        public List<KeyTipDataItem> SortedKeyTips
        {
            get
            {
                return _sortedKeyTips;
            }
            private set
            {
                _sortedKeyTips = value;
                OnPropertyChanged("SortedKeyTips");
            }
        }
        /// <summary>
        /// Flat list of matching key-tip items taken from every level of the tree, filled only
        /// while the key-tip filter text is not blank.
        /// </summary>
        public ObservableCollection<KeyTipDataItem> FilteredKeyTips { get; }

        #endregion

        #region Sorting

        public bool? SortKeyTipLabels
        {
            get
            {
                return _sortKeyTipLabels;
            }
            set
            {
                _sortKeyTipLabels = value;
                OnPropertyChanged("SortKeyTipLabels");
            }
        }

        public bool? SortKeyTips
        {
            get
            {
                return _sortKeyTips;
            }
            set
            {
                _sortKeyTips = value;
                OnPropertyChanged("SortKeyTips");
            }
        }

        public bool? SortHotKeyLabels
        {
            get
            {
                return _sortHotKeyLabels;
            }
            set
            {
                _sortHotKeyLabels = value;
                OnPropertyChanged("SortHotKeyLabels");
            }
        }

        public bool? SortHotKeys
        {
            get
            {
                return _sortHotKeys;
            }
            set
            {
                _sortHotKeys = value;
                OnPropertyChanged("SortHotKeys");
            }
        }

        public ICommand SortKeyTipsCommand { get; }
        public ICommand SortKeyTipLabelsCommand { get; }
        public ICommand SortHotKeysCommand { get; }
        public ICommand SortHotKeyLabelsCommand { get; }

        #endregion

        #region Commands

        public ICommand SaveCommand { get; }
        public ICommand SetToDefaultCommand { get; }
        public ICommand ImportCommand { get; }
        public ICommand ExportCommand { get; }

        #endregion

        #region Current Tab

        /// <summary>
        /// Besides its own notification, the setter raises change for every property whose value
        /// depends on the tab. This lets the shared search box, labels and minimum width switch
        /// when the tab changes.
        /// </summary>
        public int CurrentViewIndex
        {
            get { return _currentViewIndex; }
            set
            {
                _currentViewIndex = value;
                OnPropertyChanged("CurrentViewIndex");
                RaisePropertyChanged("SearchDescription");
                RaisePropertyChanged("SetToDefaultDescription");
                RaisePropertyChanged("MainFilterByLabel");
                RaisePropertyChanged("FilterString");
                RaisePropertyChanged("MinDialogWidth");
            }
        }

        /// <summary>
        /// Evaluates to 486 on the key-tip tab and 586 on any other index.
        /// </summary>
        public double MinDialogWidth
        {
            get
            {
                return CurrentViewIndex == KeyTipsView ? 486 : 586;
            }
        }

        public string SearchDescription
        {
            get
            {
                return CurrentViewIndex == KeyTipsView ? UIResources.KeyOptionsSearchRibbonItems : UIResources.KeyOptionsSearchHotKeys;
            }
        }

        public string SetToDefaultDescription
        {
            get
            {
                return CurrentViewIndex == KeyTipsView ? UIResources.KeyTipsSetToDefaults : UIResources.HotKeysSetToDefaults;
            }
        }

        public string MainFilterByLabel
        {
            get
            {
                return CurrentViewIndex == KeyTipsView ? UIResources.KeyOptionsKeyTipTarget : UIResources.KeyOptionsHotKeyAction;
            }
        }

        #endregion

        #region Filter Strings

        /// <summary>
        /// One search box serves both tabs. Reads and writes are routed to the current tab's own
        /// filter string, so switching tabs shows that tab's last filter rather than carrying text
        /// across.
        /// </summary>
        public string FilterString
        {
            get
            {
                return CurrentViewIndex == KeyTipsView ? KeyTipFilterString : HotKeyFilterString;
            }
            set
            {
                if (CurrentViewIndex == KeyTipsView)
                {
                    KeyTipFilterString = value;
                }
                else
                {
                    HotKeyFilterString = value;
                }
                OnPropertyChanged("FilterString");
            }
        }

        /// <summary>
        /// Blank or whitespace text switches the tab back to tree mode and empties the results. Any
        /// other text switches to the flat list and recomputes it. The shared FilterString
        /// notification is raised too, so the search box follows changes made in code, such as the
        /// reset in the validators.
        /// </summary>
        public string HotKeyFilterString
        {
            get
            {
                return _hotKeyFilterString;
            }
            set
            {
                _hotKeyFilterString = value;
                if (string.IsNullOrWhiteSpace(_hotKeyFilterString))
                {
                    ShowHotKeyTree = true;
                    ShowFilteredHotKeys = false;
                    FilteredHotKeys.Clear();
                }
                else
                {
                    ShowHotKeyTree = false;
                    ShowFilteredHotKeys = true;
                    UpdateFilteredHotKeys();
                }
                OnPropertyChanged("HotKeyFilterString");
                RaisePropertyChanged("FilterString");
            }
        }

        /// <summary>
        /// Same tree/list switching as HotKeyFilterString, applied to the key-tip tree.
        /// </summary>
        public string KeyTipFilterString
        {
            get
            {
                return _keyTipFilterString;
            }
            set
            {
                _keyTipFilterString = value;
                if (string.IsNullOrWhiteSpace(_keyTipFilterString))
                {
                    ShowKeyTipTree = true;
                    ShowFilteredKeyTips = false;
                    FilteredKeyTips.Clear();
                }
                else
                {
                    ShowKeyTipTree = false;
                    ShowFilteredKeyTips = true;
                    UpdateFilteredKeyTips();
                }
                OnPropertyChanged("KeyTipFilterString");
                RaisePropertyChanged("FilterString");
            }
        }

        /// <summary>
        /// Each of the three FilterBy setters first calls OnFilterByChanged, which may re-enable
        /// label matching and then recomputes the current tab's list.
        /// </summary>
        public bool FilterByLabel
        {
            get
            {
                return _filterByLabel;
            }
            set
            {
                _filterByLabel = value;
                OnFilterByChanged();
                OnPropertyChanged("FilterByLabel");
            }
        }

        public bool FilterByDefault
        {
            get
            {
                return _filterByDefault;
            }
            set
            {
                _filterByDefault = value;
                OnFilterByChanged();
                OnPropertyChanged("FilterByDefault");
            }
        }

        public bool FilterByCustom
        {
            get
            {
                return _filterByCustom;
            }
            set
            {
                _filterByCustom = value;
                OnFilterByChanged();
                OnPropertyChanged("FilterByCustom");
            }
        }

        /// <summary>
        /// Keeps at least one match criterion active. If the change would leave all three flags
        /// off, label matching is turned back on through the field. For example, with Default and
        /// Custom already off, unchecking Label leaves Label on. Results are recomputed only when
        /// there is filter text, and only for the visible tab.
        /// </summary>
        private void OnFilterByChanged()
        {
            if (!FilterByLabel && !FilterByDefault && !FilterByCustom)
            {
                _filterByLabel = true;
            }

            if (!string.IsNullOrWhiteSpace(FilterString))
            {
                if (CurrentViewIndex == KeyTipsView)
                {
                    UpdateFilteredKeyTips();
                }
                else
                {
                    UpdateFilteredHotKeys();
                }
            }
        }

        #endregion

        #region Tree/Grid Toggles

        public bool ShowHotKeyTree
        {
            get
            {
                return _showHotKeyTree;
            }
            set
            {
                _showHotKeyTree = value;
                OnPropertyChanged("ShowHotKeyTree");
            }
        }

        public bool ShowFilteredHotKeys
        {
            get
            {
                return _showFilteredHotKeys;
            }
            set
            {
                _showFilteredHotKeys = value;
                OnPropertyChanged("ShowFilteredHotKeys");
            }
        }

        public bool ShowKeyTipTree
        {
            get
            {
                return _showKeyTipTree;
            }
            set
            {
                _showKeyTipTree = value;
                OnPropertyChanged("ShowKeyTipTree");
            }
        }

        public bool ShowFilteredKeyTips
        {
            get
            {
                return _showFilteredKeyTips;
            }
            set
            {
                _showFilteredKeyTips = value;
                OnPropertyChanged("ShowFilteredKeyTips");
            }
        }

        #endregion

        #region Error Handling

        /// <summary>
        /// ShowCurrentError is derived from this value, so both notifications are raised together.
        /// </summary>
        public string CurrentError
        {
            get
            {
                return _currentError;
            }
            set
            {
                _currentError = value;
                OnPropertyChanged("CurrentError");
                OnPropertyChanged("ShowCurrentError");
            }
        }

        public bool ShowCurrentError
        {
            get
            {
                return !string.IsNullOrEmpty(CurrentError);
            }
        }

        /// <summary>
        /// Reports an error either in a modal dialog, clearing any inline message so the two are
        /// not shown at once, or inline through CurrentError.
        /// </summary>
        private void ShowError(string error, bool showDialog)
        {
            if (showDialog)
            {
                CurrentError = null;
                DialogService.Instance.Error(error, "Error");
            }
            else
            {
                CurrentError = error;
            }
        }

        #endregion

        /// <summary>
        /// Setting the item takes a snapshot of its key combination into _keyEdit and the two
        /// modifier flags. Pending edit keys are used when HasValidKeys is true, otherwise the
        /// override when IsOverridden, otherwise the defaults. Key.None entries are dropped, so a
        /// default of Key.None gives an empty snapshot. Setting null clears the snapshot;
        /// ValidateHotKeys then treats the call as outside key-edit mode.
        /// </summary>
        public HotKeyDataItem EditModeHotKeyItem
        {
            get
            {
                return _keyEditItem;
            }
            set
            {
                _keyEditItem = value;
                _keyEdit.Clear();
                if (_keyEditItem == null)
                {
                    _controlKeyEdit = false;
                    _shiftKeyEdit = false;
                }
                else
                {
                    foreach (Key key in _keyEditItem.HasValidKeys ? _keyEditItem.KeyEdit : (_keyEditItem.IsOverridden ? _keyEditItem.KeyOverride : _keyEditItem.Keys))
                    {
                        if (key != Key.None)
                        {
                            _keyEdit.Add(key);
                        }
                    }
                    _controlKeyEdit = _keyEditItem.HasValidKeys ? _keyEditItem.ControlKeyEdit : (_keyEditItem.IsOverridden ? _keyEditItem.ControlKeyOverride : _keyEditItem.ControlKey);
                    _shiftKeyEdit = _keyEditItem.HasValidKeys ? _keyEditItem.ShiftKeyEdit : (_keyEditItem.IsOverridden ? _keyEditItem.ShiftKeyOverride : _keyEditItem.ShiftKey);
                }
            }
        }

        /// <summary>
        /// The filter is upper-cased once and the search walks SortedHotKeys, so results follow the
        /// current sort. Only child hot keys are tested; group rows are never added.
        /// </summary>
        private void UpdateFilteredHotKeys()
        {
            FilteredHotKeys.Clear();

            if (string.IsNullOrWhiteSpace(HotKeyFilterString))
            {
                return;
            }

            if (SortedHotKeys == null)
            {
                return;
            }
            string filter = HotKeyFilterString.ToUpper();
            foreach (HotKeyParentDataItem parent in SortedHotKeys)
            {
                UpdateFilteredHotKeys(parent, filter);
            }
        }

        /// <summary>
        /// A child matches when any enabled criterion contains the filter text. Both sides are
        /// upper-cased, so matching ignores case: the label "Save" with filter "av" becomes "SAVE"
        /// and "AV" and matches. The criteria are combined with OR, so each child is added at most
        /// once.
        /// </summary>
        private void UpdateFilteredHotKeys(HotKeyParentDataItem item, string filter)
        {

            foreach (HotKeyDataItem child in item.Children)
            {
                bool filterMatch = false;

                if (FilterByLabel && !string.IsNullOrEmpty(child.Label) && child.Label.ToUpper().Contains(filter))
                {
                    filterMatch = true;
                }

                if (FilterByDefault && !string.IsNullOrEmpty(child.DefaultConfiguration) && child.DefaultConfiguration.ToUpper().Contains(filter))
                {
                    filterMatch = true;
                }

                if (FilterByCustom && !string.IsNullOrEmpty(child.EditKeyString) && child.EditKeyString.ToUpper().Contains(filter))
                {
                    filterMatch = true;
                }

                if (filterMatch)
                {
                    FilteredHotKeys.Add(child);
                }
            }
        }

        /// <summary>
        /// Walks the current sort order of the key-tip roots; UpdateFilteredKeyTips then descends
        /// into each subtree.
        /// </summary>
        private void UpdateFilteredKeyTips()
        {
            FilteredKeyTips.Clear();

            if (string.IsNullOrWhiteSpace(KeyTipFilterString))
            {
                return;
            }

            if (SortedKeyTips == null)
            {
                return;
            }
            string filter = KeyTipFilterString.ToUpper();
            foreach (KeyTipDataItem child in SortedKeyTips)
            {
                UpdateFilteredKeyTips(child, filter);
            }
        }

        /// <summary>
        /// Tests the item and then each of its descendants independently, so a matching child is
        /// listed even when its parent does not match. The results come out flattened in pre-order,
        /// a parent before its children. Default and custom matching use KeyTip and KeyTipEdit
        /// respectively.
        /// </summary>
        private void UpdateFilteredKeyTips(KeyTipDataItem item, string filter)
        {
            bool filterMatch = false;
            if (FilterByLabel && !string.IsNullOrEmpty(item.Label) && item.Label.ToUpper().Contains(filter))
            {
                filterMatch = true;
            }

            if (FilterByDefault && !string.IsNullOrEmpty(item.KeyTip) && item.KeyTip.ToUpper().Contains(filter))
            {
                filterMatch = true;
            }

            if (FilterByCustom && !string.IsNullOrEmpty(item.KeyTipEdit) && item.KeyTipEdit.ToUpper().Contains(filter))
            {
                filterMatch = true;
            }

            if (filterMatch)
            {
                FilteredKeyTips.Add(item);
            }
            if (item.HasChildren)
            {
                foreach (KeyTipDataItem child in item.Children)
                {
                    UpdateFilteredKeyTips(child, filter);
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns the HotKey text of the first entry whose Id (when isId is set) or Label equals
        /// toMatch. It returns an empty string when the list is null or nothing matches.
        /// </summary>
        public static string HotKeyHasMatch(List<DynamicHotKey> hotKeys, string toMatch, bool isId = false)
        {
            if (hotKeys == null)
            {
                return string.Empty;
            }

            DynamicHotKey match = hotKeys.FirstOrDefault(h => (isId && h.Id == toMatch) || (!isId && h.Label == toMatch));
            if (match != null)
            {
                return match.HotKey;
            }

            return string.Empty;
        }

        /// <summary>
        /// Searches every group for the first child with this Id and returns its
        /// ConfigurationOverride. It returns an empty string when nothing matches or hot keys are
        /// not loaded. Reading Instance creates the singleton if it does not exist yet.
        /// </summary>
        public static string GetHotKeyString(string id)
        {
            if (Instance.HotKeys != null)
            {
                foreach (HotKeyParentDataItem parent in Instance.HotKeys)
                {
                    foreach (HotKeyDataItem child in parent.Children)
                    {
                        if (child.Id == id)
                        {
                            return child.ConfigurationOverride;
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Registers or replaces all three handlers for a context. A second registration for the
        /// same context overwrites the earlier handlers, and a null or empty context is ignored.
        /// The context must equal the Id of a hot-key group, such as Views, for
        /// InitializeDynamicHotKeys to merge its items.
        /// </summary>
        public static void AddDynamicHotKeysHandlers(string context, Func<List<object>> loadMethod, Action<List<DynamicHotKey>> saveMethod, Func<DynamicHotKey, bool> launchMethod)
        {
            if (string.IsNullOrEmpty(context))
            {
                return;
            }

            if (_loadDynamicKeyItems.ContainsKey(context))
            {
                _loadDynamicKeyItems[context] = loadMethod;
            }
            else
            {
                _loadDynamicKeyItems.Add(context, loadMethod);
            }

            if (_saveDynamicKeys.ContainsKey(context))
            {
                _saveDynamicKeys[context] = saveMethod;
            }
            else
            {
                _saveDynamicKeys.Add(context, saveMethod);
            }

            if (_launchDynamicKeyActions.ContainsKey(context))
            {
                _launchDynamicKeyActions[context] = launchMethod;
            }
            else
            {
                _launchDynamicKeyActions.Add(context, launchMethod);
            }
        }

        /// <summary>
        /// Dispatches on the item's ParentId, so the group's context chooses the handler. The
        /// handler receives a new DynamicHotKey carrying the item's current ConfigurationOverride,
        /// and its result is returned. The method returns false when the item has no ParentId or no
        /// handler is registered for it.
        /// </summary>
        public static bool LaunchDynamicHotKeyAction(HotKeyDataItem hotKey)
        {
            if (string.IsNullOrEmpty(hotKey.ParentId) || !_launchDynamicKeyActions.ContainsKey(hotKey.ParentId))
            {
                return false;
            }

            return _launchDynamicKeyActions[hotKey.ParentId].Invoke(new DynamicHotKey() { Id = hotKey.Id, Label = hotKey.Label, HotKey = hotKey.ConfigurationOverride });
        }

        /// <summary>
        /// Returns null when the context is empty, hot keys are not loaded, or no group has that
        /// Id. Otherwise it returns one DynamicHotKey for every child of the group, dynamic or not,
        /// each carrying the child's current ConfigurationOverride.
        /// </summary>
        public static List<DynamicHotKey> GetDynamicHotKeys(string context)
        {
            if (string.IsNullOrEmpty(context) || Instance.HotKeys == null)
            {
                return null;
            }

            List<DynamicHotKey> hotKeys = null;
            HotKeyParentDataItem item = Instance.HotKeys.FirstOrDefault(h => h.Id == context);
            if (item != null)
            {
                hotKeys = new List<DynamicHotKey>();
                foreach (HotKeyDataItem child in item.Children)
                {
                    hotKeys.Add(new DynamicHotKey() { Id = child.Id, Label = child.Label, HotKey = child.ConfigurationOverride });
                }
            }
            return hotKeys;
        }

        /// <summary>
        /// Removes every handler registered for the context. Items already merged into a group stay
        /// there until ClearDynamicHotKeys removes those without an override.
        /// </summary>
        public static void ClearDynamicHotKeysHandlers(string context)
        {
            if (string.IsNullOrEmpty(context))
            {
                return;
            }

            if (_loadDynamicKeyItems.ContainsKey(context))
            {
                _loadDynamicKeyItems.Remove(context);
            }

            if (_saveDynamicKeys.ContainsKey(context))
            {
                _saveDynamicKeys.Remove(context);
            }

            if (_launchDynamicKeyActions.ContainsKey(context))
            {
                _launchDynamicKeyActions.Remove(context);
            }
        }

        public static bool HasValidHotKeyData
        {
            get
            {
                return Instance.HotKeys != null && Instance.HotKeys.Any();
            }
        }

        public static bool HasValidKeyTipData
        {
            get
            {
                return Instance.KeyTipData != null && Instance.KeyTipData.Any();
            }
        }

        /// <summary>
        /// Does nothing unless both key tips and hot keys were loaded. DialogResult is read as soon
        /// as Show returns: Yes persists, Cancel discards pending edits, and any other result does
        /// neither. Reset(null) then clears the filters, drops the view, sets the result back to
        /// Cancel, and removes dynamic keys that have no override.
        /// </summary>
        public static void ShowDialog(int initialView = HotKeysView)
        {
            if (!HasValidKeyTipData || !HasValidHotKeyData)
            {
                return;
            }

            Instance.CurrentViewIndex = initialView;
            Instance.CurrentError = null;
            DialogService.Instance.Show(Instance, HelpId.Keyboard_Shortcuts);

            PrivaraDialogResults result = Instance.DialogResult;
            if (result == PrivaraDialogResults.Yes)
            {
                Instance.SaveToDal();
            }
            else if (result == PrivaraDialogResults.Cancel)
            {
                Instance.CancelEdits();
            }

            Instance.Reset(null);
        }

        /// <summary>
        /// Looks up the action bound to a key chord by building the same display string
        /// HotKeysToString produces and comparing it exactly with each child's
        /// ConfigurationOverride. The first match in group order wins. For example, keys [V, R]
        /// with Control down give the Control label followed by "+V+R". With a context, only
        /// children whose ParentId equals it are considered. The method returns null when nothing
        /// is loaded, no keys are given, or the first key has no display name.
        /// </summary>
        public static HotKeyDataItem GetHotKeyItemId(List<Key> keys, bool controlDown, bool shiftDown, string context = null)
        {
            if (Instance.HotKeys == null || keys == null || !keys.Any())
            {
                return null;
            }

            string keyString = HotKeysToString(keys, controlDown, shiftDown);
            if (string.IsNullOrEmpty(keyString))
            {
                return null;
            }

            bool hasContext = !string.IsNullOrEmpty(context);
            foreach (HotKeyParentDataItem parent in Instance.HotKeys)
            {
                foreach (HotKeyDataItem child in parent.Children)
                {
                    if (child.ConfigurationOverride == keyString && (!hasContext || child.ParentId == context))
                    {
                        return child;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Merges items from each registered load function into the group whose Id is the
        /// registration's context. An item that is a DynamicHotKey with an Id reuses any child with
        /// that Id and refreshes its label and description. An item that is a string serves as both
        /// id and label and reuses only a dynamic child with that label. Items with no match are
        /// created unbound with a generated description. Contexts whose load returns nothing, or
        /// that have no matching group, are left untouched.
        /// </summary>
        private void InitializeDynamicHotKeys()
        {
            foreach (var keyItem in _loadDynamicKeyItems)
            {
                List<object> items = keyItem.Value.Invoke();
                if (items != null && items.Any())
                {

                    HotKeyParentDataItem parent = HotKeys.FirstOrDefault(h => h.Id == keyItem.Key);
                    if (parent != null)
                    {
                        List<HotKeyDataItem> hotKeysToAdd = new List<HotKeyDataItem>();
                        foreach (var item in items)
                        {
                            HotKeyDataItem itemToAdd = null;
                            string id = null;
                            string label = null;
                            string description = null;
                            if (item is DynamicHotKey)
                            {
                                DynamicHotKey dKey = (DynamicHotKey)item;
                                if (!string.IsNullOrEmpty(dKey.Id))
                                {
                                    id = dKey.Id;
                                    label = dKey.Label;
                                    description = dKey.Description;

                                    // Matching is by Id against every child of the group. Label
                                    // and description are updated only when the new value is
                                    // non-empty and differs from the current one.
                                    itemToAdd = parent.Children.FirstOrDefault(p => p.Id == dKey.Id);
                                    if (itemToAdd != null)
                                    {
                                        if (!string.IsNullOrEmpty(label) && itemToAdd.Label != label)
                                        {
                                            itemToAdd.Label = label;
                                        }

                                        if (!string.IsNullOrEmpty(description) && itemToAdd.Description != description)
                                        {
                                            itemToAdd.Description = description;
                                        }
                                    }
                                }
                            }

                            if (itemToAdd == null && item is string)
                            {
                                label = (string)item;

                                id = label;
                                // String items carry no separate id, so the label is the identity,
                                // and only children already marked dynamic can match.
                                itemToAdd = parent.Children.FirstOrDefault(p => p.IsDynamic && p.Label == label);
                            }


                            if (itemToAdd == null)
                            {
                                if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(label))
                                {
                                    // New items get no key, a generated description when none was
                                    // supplied, and the final two arguments set to true, which
                                    // AddDefaultHotKey passes as isUniversalContext and isDynamic.
                                    itemToAdd = new HotKeyDataItem(parent, id, label, string.IsNullOrEmpty(description) ? "Assigns Hot Key to '" + label + "'" : description,
                                        Key.None, null, null, false, false, false, true, true);
                                }
                            }
                            else
                            {
                                // A reused item is taken out of the group so it can be re-added in
                                // the load function's order, and it is marked present again.
                                parent.RemoveHotKey(itemToAdd);
                                itemToAdd.IsMissing = false;
                            }

                            hotKeysToAdd.Add(itemToAdd);
                        }

                        // The dynamic children still in the group at this point are marked missing
                        // and re-added after the current ones. The group ends up with the loaded
                        // items first, in the order the load function gave, followed by missing
                        // entries that keep their bindings.
                        List<HotKeyDataItem> previousDynamic = parent.Children.Where(c => c.IsDynamic).ToList();
                        parent.Children.RemoveAll(c => c.IsDynamic);
                        foreach (var item in previousDynamic)
                        {
                            item.IsMissing = true;
                        }

                        parent.AddHotKeys(hotKeysToAdd);
                        parent.AddHotKeys(previousDynamic);
                    }
                }
            }
        }

        /// <summary>
        /// Hands each registered save action the current keys of its context's group, or null when
        /// there is no such group. It runs inside SaveToDal after the hot keys have been committed.
        /// </summary>
        private void SaveDynamicHotKeys()
        {
            foreach (var hotKeyItem in _saveDynamicKeys)
            {
                hotKeyItem.Value.Invoke(GetDynamicHotKeys(hotKeyItem.Key));
            }
        }

        /// <summary>
        /// Removes dynamic hot keys that have no override, so only bound dynamic entries persist
        /// while the dialog is closed. Removals are collected first because the child lists cannot
        /// change while they are being enumerated. HotKeys must already be loaded.
        /// </summary>
        private void ClearDynamicHotKeys()
        {
            List<HotKeyDataItem> deleteKeys = new List<HotKeyDataItem>();
            foreach (HotKeyParentDataItem parent in HotKeys)
            {
                foreach (HotKeyDataItem child in parent.Children)
                {
                    if (child.IsDynamic && !child.IsOverridden)
                    {
                        deleteKeys.Add(child);
                    }
                }
            }

            foreach (HotKeyDataItem child in deleteKeys)
            {
                child.Parent.Children.Remove(child);
            }
        }

        /// <summary>
        /// Seeds the editable copy of every hot key and of every key tip at every level, so the
        /// dialog opens showing the committed values.
        /// </summary>
        private void InitializeEditValues()
        {
            foreach (HotKeyParentDataItem parent in HotKeys)
            {
                foreach (HotKeyDataItem child in parent.Children)
                {
                    child.InitializeEditValues();
                }
            }

            foreach (var keyTip in KeyTipData)
            {
                InitializeEditValues(keyTip);
            }
        }

        private void InitializeEditValues(KeyTipDataItem dataItem)
        {
            dataItem.InitializeEditValues();

            if (dataItem.HasChildren)
            {
                foreach (KeyTipDataItem child in dataItem.Children)
                {
                    InitializeEditValues(child);
                }
            }
        }

        #region HotKeys

        /// <summary>
        /// Hot-key overrides in preference-string form, rebuilt by SaveHotKeyPreferences.
        /// SaveHotKeys also clears it. StringToConfiguration reads the same format back.
        /// </summary>
        public static List<string> HotKeyOverrides { get; } = new List<string>();

        /// <summary>
        /// Applies overrides to the default groups and stores the result on the singleton. Rows
        /// with no Key1 are skipped. The group is found by ParentId; failing that, the first group
        /// containing the action is used, which follows the order set in GetHotKeysDefaults. A row
        /// with a known group but an unknown action creates an unbound child that uses the action
        /// id as both id and label. A row that matches neither a group nor an action is dropped.
        /// </summary>
        public static void SetHotKeyData(List<HotKeyParentDataItem> hotKeys, List<hotKeyConfiguration> overrides)
        {
            foreach (var overrideItem in overrides)
            {
                if (!string.IsNullOrEmpty(overrideItem.Key1))
                {
                    HotKeyDataItem dataItem = null;
                    HotKeyParentDataItem parent = hotKeys.FirstOrDefault(h => h.Id == overrideItem.ParentId);
                    if (parent == null)
                    {
                        // Find first item that contains the action
                        foreach (HotKeyParentDataItem hotKeyParent in hotKeys)
                        {
                            dataItem = hotKeyParent.Children.FirstOrDefault(h => h.Id == overrideItem.ActionId);
                            if (dataItem != null)
                            {
                                parent = hotKeyParent;
                                break;
                            }
                        }
                    }
                    else
                    {
                        dataItem = parent.Children.FirstOrDefault(h => h.Id == overrideItem.ActionId);
                    }

                    if (parent != null)
                    {
                        if (dataItem == null)
                        {
                            dataItem = parent.AddHotKey(overrideItem.ActionId, overrideItem.ActionId, "Assigns Hot Key to '" + overrideItem.ActionId + "'",
                                        Key.None, null, null, false, false, false, true, true);
                        }
                        // Only keys that parse are kept. A row with no parsable key leaves the
                        // item on its default rather than recording an empty override.
                        List<Key> keyEdit = GetConfigurationKeys(overrideItem);
                        if (keyEdit.Any())
                        {
                            dataItem.AddOverride(keyEdit, overrideItem.Control, overrideItem.Shift);
                        }
                    }

                }
            }

            Instance.HotKeys = hotKeys;
        }

        /// <summary>
        /// Parses up to three key names. Unparsable or empty names are skipped and the rest close
        /// up, so the row (Key1 "??", Key2 "R") yields [R], and the result can hold zero to three
        /// keys.
        /// </summary>
        private static List<Key> GetConfigurationKeys(hotKeyConfiguration config)
        {
            List<Key> keys = new List<Key>();

            Key? key = StringToHotKey(config.Key1);
            if (key != null)
            {
                keys.Add(key.Value);
            }

            key = StringToHotKey(config.Key2);
            if (key != null)
            {
                keys.Add(key.Value);
            }

            key = StringToHotKey(config.Key3);
            if (key != null)
            {
                keys.Add(key.Value);
            }

            return keys;
        }

        /// <summary>
        /// Parses a preference string written by SaveHotKeyPreferences. The first part is the
        /// action id. A "Context" part takes the next part as the parent id, and parts equal to the
        /// Control or Shift labels set those modifiers. Every other part is a key, and keys beyond
        /// the third are dropped. For example, "SaveViewAction", the Control label, "V" and "S"
        /// joined by colons give action SaveViewAction with Control set, Key1 V, Key2 S and no
        /// parent. Strings that are blank, have no colon, or contain no key part return null.
        /// </summary>
        private static hotKeyConfiguration StringToConfiguration(string configString)
        {
            if (string.IsNullOrWhiteSpace(configString))
            {
                return null;
            }

            string[] parts = configString.Split(':');
            if (parts == null || parts.Length <= 1)
            {
                return null;
            }
            string actionId = parts[0];

            List<string> keys = new List<string>();
            string parentId = null;
            bool isControl = false;
            bool isShift = false;

            for (int i = 1; i < parts.Length; i++)
            {
                // "Context" consumes the part after it, so that part is never read as a key. If
                // "Context" is the last part, the parent id stays null.
                if (parts[i] == "Context")
                {
                    i++;
                    if (i < parts.Length)
                    {
                        parentId = parts[i];
                    }
                }
                else if (parts[i] == UIResources.KeyOptionsControlKey)
                {
                    isControl = true;
                }
                else if (parts[i] == UIResources.KeyOptionsShiftKey)
                {
                    isShift = true;
                }
                else
                {
                    keys.Add(parts[i]);
                }
            }

            if (!keys.Any())
            {
                return null;
            }

            return new hotKeyConfiguration()
            {
                ActionId = actionId,
                ParentId = parentId,
                Control = isControl,
                Shift = isShift,
                Key1 = keys[0],
                Key2 = keys.Count > 1 ? keys[1] : null,
                Key3 = keys.Count > 2 ? keys[2] : null
            };
        }

        #endregion

        #region Key Tips

        /// <summary>
        /// KeyTipOverrides holds preference strings of the form "elementId:keyTip", built only in
        /// the fallback path. KeyTipOverridesToSave holds the (id, tip) pairs gathered by
        /// SaveKeyTip on every save and is the source for both the DAL sync and those strings.
        /// </summary>
        public static List<string> KeyTipOverrides { get; } = new List<string>();
        public List<(string, string)> KeyTipOverridesToSave { get; } = new List<(string, string)>();
        /// <summary>
        /// Applies overrides through the whole key-tip tree and stores the roots on the singleton.
        /// A null list becomes an empty list, which still makes HasValidKeyTipData false.
        /// </summary>
        public static void SetKeyData(List<KeyTipDataItem> keyTipData, List<(string, string)> overrides)
        {
            if (keyTipData != null)
            {
                foreach (KeyTipDataItem keyTipItem in keyTipData)
                {
                    SetKeyDataOverides(keyTipItem, overrides);
                }
                Instance.KeyTipData = keyTipData;
            }
            else
            {
                Instance.KeyTipData = new List<KeyTipDataItem>();
            }
        }

        /// <summary>
        /// The first override with a matching id wins, and the override is written to the ribbon
        /// element straight away, so the ribbon shows it before the dialog is ever opened.
        /// </summary>
        private static void SetKeyDataOverides(KeyTipDataItem keyTipItem, List<(string, string)> overrides)
        {
            if (overrides != null && overrides.Any(o => o.Item1 == keyTipItem.Id))
            {
                (string, string) match = overrides.First(o => o.Item1 == keyTipItem.Id);
                keyTipItem.KeyTipOverride = match.Item2;
                ApplyKeyTipToRibbon(keyTipItem.Element, keyTipItem.KeyTipOverride);
            }

            if (keyTipItem.Children != null)
            {
                foreach (var child in keyTipItem.Children)
                {
                    SetKeyDataOverides(child, overrides);
                }
            }
        }

        #endregion

        /// <summary>
        /// Gives the display name used in configuration strings. Punctuation and navigation keys
        /// are mapped here, several of them to localized UIResources names. Letters and digits (the
        /// contiguous D0 to Z range of the Key enumeration) and F1 to F12 go through KeyConverter.
        /// Numeric-keypad digits become plain digits: NumPad7 minus NumPad0 gives "7". Any other
        /// key, such as Escape or F13, yields an empty string and so cannot be shown or stored.
        /// </summary>
        public static string HotKeyToString(Key? key)
        {
            if (key == null)
            {
                return string.Empty;
            }

            try
            {
                switch (key.Value)
                {
                    case Key.Multiply:
                        return "*";
                    case Key.Divide:
                    // Both keys share one name, and StringToHotKey maps "/" back to Divide. A
                    // binding saved with Oem2 therefore reloads as Divide, and OemPlus and
                    // OemMinus likewise reload as Add and Subtract.
                    case Key.Oem2:
                        return "/";
                    case Key.Add:
                    case Key.OemPlus:
                        return UIResources.KeyOptionsPlus;
                    case Key.Subtract:
                    case Key.OemMinus:
                        return UIResources.KeyOptionsMinus;
                    case Key.Oem1:
                        return ";";
                    case Key.Oem4:
                        return "[";
                    case Key.Oem5:
                        return "\\";
                    case Key.Oem6:
                        return "]";
                    case Key.Oem7:
                        return "'";
                    case Key.OemComma:
                        return UIResources.KeyOptionsComma;
                    case Key.OemPeriod:
                        return UIResources.KeyOptionsPeriod;
                    case Key.Oem3:
                        return UIResources.KeyOptionsTilde;
                    case Key.Insert:
                        return UIResources.KeyOptionsInsert;
                    case Key.Home:
                        return UIResources.KeyOptionsHome;
                    case Key.End:
                        return UIResources.KeyOptionsEnd;
                    case Key.Prior:
                        return UIResources.KeyOptionsPageUp;
                    case Key.Next:
                        return UIResources.KeyOptionsPageDown;
                    case Key.Delete:
                        return UIResources.KeyOptionsDelete;
                    case Key.Left:
                        return UIResources.KeyOptionsLeft;
                    case Key.Right:
                        return UIResources.KeyOptionsRight;
                    case Key.Up:
                        return UIResources.KeyOptionsUp;
                    case Key.Down:
                        return UIResources.KeyOptionsDown;
                    case Key.Tab:
                        return "Tab";
                }

                // These range checks depend on the order of the Key enumeration: D0 to D9 are
                // followed directly by A to Z, and F1 to F12 are consecutive.
                if (key.Value >= Key.D0 && key.Value <= Key.Z)
                {
                    return _keyConverter.ConvertToString(key);
                }
                else if (key.Value >= Key.F1 && key.Value <= Key.F12)
                {
                    return _keyConverter.ConvertToString(key);
                }
                else if (key.Value >= Key.NumPad0 && key.Value <= Key.NumPad9)
                {
                    return ((int)key.Value - (int)Key.NumPad0).ToString();
                }
            }
            catch
            {
                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// Inverse of HotKeyToString for stored names. The text is upper-cased, so matching ignores
        /// case, and both symbols and word forms such as "PGUP" or "PAGE UP" are accepted. Anything
        /// else goes to KeyConverter. Blank text or text that cannot be converted returns null
        /// rather than throwing. A localized name produced by HotKeyToString parses back only when
        /// its upper-case form is one of these cases or is accepted by the converter.
        /// </summary>
        public static Key? StringToHotKey(string keyText)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(keyText))
                {
                    return null;
                }

                switch (keyText.ToUpper())
                {
                    case "*":
                        return Key.Multiply;
                    case "/":
                        return Key.Divide;
                    case "PLUS":
                    case "+":
                        return Key.Add;
                    case "MINUS":
                    case "-":
                        return Key.Subtract;
                    case ";":
                        return Key.Oem1;
                    case "[":
                        return Key.Oem4;
                    case "BACKSLASH":
                    case "\\":
                        return Key.Oem5;
                    case "]":
                        return Key.Oem6;
                    case "'":
                        return Key.Oem7;
                    case "COMMA":
                    case ",":
                        return Key.OemComma;
                    case "DOT":
                    case "PERIOD":
                    case ".":
                        return Key.OemPeriod;
                    case "TILDE":
                    case "`":
                    case "~":
                        return Key.Oem3;
                    case "INSERT":
                        return Key.Insert;
                    case "HOME":
                        return Key.Home;
                    case "END":
                        return Key.End;
                    case "PGUP":
                    case "PAGE UP":
                        return Key.Prior;
                    case "PGDN":
                    case "PAGE DOWN":
                        return Key.Next;
                    case "DEL":
                    case "DELETE":
                        return Key.Delete;
                    case "LEFT":
                        return Key.Left;
                    case "RIGHT":
                        return Key.Right;
                    case "UP":
                        return Key.Up;
                    case "DOWN":
                        return Key.Down;
                    default:
                        // The converter throws on unknown text; the catch below turns that into
                        // null.
                        return (Key)_keyConverter.ConvertFromString(keyText);
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Names one key with its modifier prefix. A key with no display name yields an empty
        /// string, so modifiers never produce a string on their own.
        /// </summary>
        public static string HotKeyToString(Key key, bool controlDown, bool shiftDown)
        {
            try
            {
                string keyString = HotKeyToString((Key?)key);
                if (string.IsNullOrWhiteSpace(keyString))
                {
                    return string.Empty;
                }

                return ModifiersToString(controlDown, shiftDown) + keyString;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Joins the key names with "+" after the modifier prefix. The first key must have a name
        /// or the result is empty; later unnamed keys are skipped. For example, [S, Escape] with no
        /// modifiers gives "S", while [Escape, S] gives an empty string.
        /// </summary>
        public static string HotKeysToString(List<Key> keys, bool controlDown, bool shiftDown)
        {
            try
            {
                if (keys == null || !keys.Any())
                {
                    return string.Empty;
                }

                string keyString = HotKeyToString((Key?)keys[0]);
                if (string.IsNullOrWhiteSpace(keyString))
                {
                    return string.Empty;
                }

                for (int i = 1; i < keys.Count; i++)
                {
                    string nextKey = HotKeyToString((Key?)keys[i]);
                    if (!string.IsNullOrWhiteSpace(nextKey))
                    {
                        keyString = keyString + "+" + nextKey;
                    }
                }

                return ModifiersToString(controlDown, shiftDown) + keyString;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Control always comes before Shift, and each is followed by "+". With both down the
        /// result is the Control label, "+", the Shift label, "+".
        /// </summary>
        public static string ModifiersToString(bool controlDown, bool shiftDown)
        {
            string modifiers = string.Empty;
            if (controlDown)
            {
                modifiers = modifiers + UIResources.KeyOptionsControlKey + "+";
            }
            if (shiftDown)
            {
                modifiers = modifiers + UIResources.KeyOptionsShiftKey + "+";
            }
            return modifiers;
        }

        /// <summary>
        /// Commits each hot key's edit and syncs the DAL override list with the result. A record is
        /// built for every overridden child with a non-empty configuration and a first key that has
        /// a name. Missing second and third keys are stored as empty strings. DAL rows with no
        /// record of the same action and parent are marked for deletion; new records are inserted;
        /// existing rows are marked changed only when a field differs. Without a DAL list the
        /// method returns before committing anything, and SaveHotKeyPreferences performs the commit
        /// in the fallback path.
        /// </summary>
        private void SaveHotKeys()
        {
            HotKeyOverrides.Clear();

            if (HotKeys == null)
            {
                return;
            }

            if (_dalData == null || _dalData.HotKeyOverrides == null)
            {
                return;
            }

            List<hotKeyConfiguration> editKeys = new List<hotKeyConfiguration>();
            // Every inserted or updated row is stamped with the current user's id. A row whose
            // only difference is the user id is still marked as changed.
            int userId = CurrentUserClass.Instance.CurrentUserId;
            foreach (HotKeyParentDataItem parent in HotKeys)
            {
                foreach (HotKeyDataItem child in parent.Children)
                {
                    child.Save();
                    if (child.IsOverridden && !string.IsNullOrWhiteSpace(child.ConfigurationOverride))
                    {
                        string key1 = HotKeyToString(child.KeyOverride[0]);
                        if (!string.IsNullOrWhiteSpace(key1))
                        {
                            string key2 = string.Empty;
                            if (child.KeyOverride.Count >= 2)
                            {
                                string key2Attempt = HotKeyToString(child.KeyOverride[1]);
                                if (!string.IsNullOrWhiteSpace(key2Attempt))
                                {
                                    key2 = key2Attempt;
                                }
                            }

                            string key3 = string.Empty;
                            if (child.KeyOverride.Count >= 3)
                            {
                                string key3Attempt = HotKeyToString(child.KeyOverride[2]);
                                if (!string.IsNullOrWhiteSpace(key3Attempt))
                                {
                                    key3 = key3Attempt;
                                }
                            }

                            hotKeyConfiguration keyConfig = new hotKeyConfiguration()
                            {
                                userId = userId,
                                ActionId = child.Id,
                                ParentId = parent.Id,
                                Shift = child.ShiftKeyOverride,
                                Control = child.ControlKeyOverride,
                                Key1 = key1,
                                Key2 = key2,
                                Key3 = key3,
                                Status = RecordStatus.Insert
                            };

                            editKeys.Add(keyConfig);
                        }
                    }
                }
            }

            bool hasDbChanges = false;

            List<hotKeyConfiguration> deleteList = new List<hotKeyConfiguration>();
            foreach (var item in _dalData.HotKeyOverrides)
            {
                // A row is kept only if a record with the same action id and parent id exists.
                // Moving an action to another parent therefore deletes the old row and inserts a
                // new one.
                if (!editKeys.Any(h => h.ActionId == item.ActionId && h.ParentId == item.ParentId))
                {
                    deleteList.Add(item);
                }
            }

            foreach (var item in deleteList)
            {
                item.Status = RecordStatus.Delete;
                hasDbChanges = true;
            }

            foreach (var item in editKeys)
            {
                // Existing rows are matched on the same pair, and only fields that differ are
                // copied, so unchanged overrides produce no database change.
                hotKeyConfiguration dbItem = _dalData.HotKeyOverrides.FirstOrDefault(h => h.ActionId == item.ActionId && h.ParentId == item.ParentId);
                if (dbItem == null)
                {
                    _dalData.HotKeyOverrides.Add(item);
                    hasDbChanges = true;
                }
                else
                {
                    bool edited = false;
                    if (dbItem.userId != item.userId)
                    {
                        dbItem.userId = item.userId;
                        edited = true;
                    }
                    if (dbItem.Shift != item.Shift)
                    {
                        dbItem.Shift = item.Shift;
                        edited = true;
                    }
                    if (dbItem.Control != item.Control)
                    {
                        dbItem.Control = item.Control;
                        edited = true;
                    }
                    if (dbItem.Key1 != item.Key1)
                    {
                        dbItem.Key1 = item.Key1;
                        edited = true;
                    }
                    if (dbItem.Key2 != item.Key2)
                    {
                        dbItem.Key2 = item.Key2;
                        edited = true;
                    }
                    if (dbItem.Key3 != item.Key3)
                    {
                        dbItem.Key3 = item.Key3;
                        edited = true;
                    }

                    if (edited)
                    {
                        dbItem.Status = RecordStatus.Change;
                        hasDbChanges = true;
                    }
                }
            }

            if (hasDbChanges)
            {
                // Marks the list for writing only when some row was inserted, changed or marked
                // for deletion. _dalData.SetHotKeys in SaveToDal performs the write.
                _dalData.HotKeyOverrides.ListDirty = true;
            }
        }

        /// <summary>
        /// Commits each hot key's edit and writes overrides as colon-separated preference strings
        /// in the order StringToConfiguration expects: id, then "Context" and the parent for
        /// dynamic items, then the Control and Shift labels, then the key names. For example,
        /// SaveViewAsAction bound to Control, Shift, V and S becomes the id followed by the Control
        /// label, the Shift label, "V" and "S", all joined by colons.
        /// </summary>
        private void SaveHotKeyPreferences()
        {
            HotKeyOverrides.Clear();

            if (HotKeys == null)
            {
                return;
            }

            foreach (HotKeyParentDataItem parent in HotKeys)
            {
                foreach (HotKeyDataItem child in parent.Children)
                {
                    child.Save();
                    if (child.IsOverridden && !string.IsNullOrWhiteSpace(child.ConfigurationOverride))
                    {
                        string key = HotKeyToString(child.KeyOverride[0]);
                        if (!string.IsNullOrWhiteSpace(key))
                        {
                            // Keys are separated by ":" here, unlike the "+" of the display form,
                            // so StringToConfiguration can split the modifiers and the keys with a
                            // single delimiter. Keys without a name are skipped.
                            for (int i = 1; i < child.KeyOverride.Count; i++)
                            {
                                string keyKey = HotKeyToString(child.KeyOverride[i]);
                                if (!string.IsNullOrWhiteSpace(keyKey))
                                {
                                    key = key + ":" + keyKey;
                                }
                            }

                            string id = child.Id;
                            if (child.IsDynamic && !string.IsNullOrEmpty(child.ParentId))
                            {
                                id = id + ":Context:" + child.ParentId;
                            }
                            if (child.ControlKeyOverride)
                            {
                                id = id + ":" + UIResources.KeyOptionsControlKey;
                            }
                            if (child.ShiftKeyOverride)
                            {
                                id = id + ":" + UIResources.KeyOptionsShiftKey;
                            }

                            id = id + ":" + key;

                            HotKeyOverrides.Add(id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// First commits key-tip edits, collects the overrides and pushes the effective tips onto
        /// the ribbon, which happens even when no DAL data exists. It then syncs the DAL list keyed
        /// by element id alone: missing ids are deleted, new ones inserted, and rows with a
        /// different tip or user are updated.
        /// </summary>
        private void SaveKeyTips()
        {
            KeyTipOverrides.Clear();
            KeyTipOverridesToSave.Clear();

            if (KeyTipData == null)
            {
                return;
            }

            SaveKeyTip(KeyTipData);

            if (_dalData == null || _dalData.KeyTipOverrides == null)
            {
                return;
            }

            bool hasDbChanges = false;

            int userId = CurrentUserClass.Instance.CurrentUserId;
            List<keyTipConfiguration> deleteList = new List<keyTipConfiguration>();
            foreach (var item in _dalData.KeyTipOverrides)
            {
                if (!KeyTipOverridesToSave.Any(h => h.Item1 == item.ElementId))
                {
                    deleteList.Add(item);
                }
            }

            foreach (var item in deleteList)
            {
                item.Status = RecordStatus.Delete;
                hasDbChanges = true;
            }

            foreach ((string ,string) item in KeyTipOverridesToSave)
            {
                keyTipConfiguration dbItem = _dalData.KeyTipOverrides.FirstOrDefault(h => h.ElementId == item.Item1);
                if (dbItem == null)
                {
                    keyTipConfiguration newKeyTip = new keyTipConfiguration()
                    {
                        userId = userId,
                        ElementId = item.Item1,
                        KeyTip = item.Item2,
                        Status = RecordStatus.Insert
                    };
                    
                    _dalData.KeyTipOverrides.Add(newKeyTip);
                    hasDbChanges = true;
                }
                else
                {
                    bool edited = false;
                    if (dbItem.userId != userId)
                    {
                        dbItem.userId = userId;
                        edited = true;
                    }
                    if (dbItem.KeyTip != item.Item2)
                    {
                        dbItem.KeyTip = item.Item2;
                        edited = true;
                    }

                    if (edited)
                    {
                        dbItem.Status = RecordStatus.Change;
                        hasDbChanges = true;
                    }
                }
            }

            if (hasDbChanges)
            {
                _dalData.KeyTipOverrides.ListDirty = true;
            }
        }

        /// <summary>
        /// Writes each collected override as "id:tip". This is the two-part form
        /// LoadRibbonCustomizations accepts when the preferences are read back.
        /// </summary>
        private void SaveKeyTipPreferences()
        {
            KeyTipOverrides.Clear();
            foreach ((string, string) item in KeyTipOverridesToSave)
            {
                KeyTipOverrides.Add(item.Item1 + ":" + item.Item2);
            }
        }

        /// <summary>
        /// Walks the tree in pre-order. Modified edits are committed, overridden items are
        /// collected, and each element gets its override or, when there is none, its default tip.
        /// The ribbon therefore also loses tips that were reverted to default.
        /// </summary>
        private void SaveKeyTip(List<KeyTipDataItem> items)
        {
            if (items == null)
            {
                return;
            }

            foreach (KeyTipDataItem keyTip in items)
            {
                if (keyTip.IsEditModified)
                {
                    keyTip.Save();
                }

                if (keyTip.IsOverridden)
                {
                    KeyTipOverridesToSave.Add((keyTip.Id, keyTip.KeyTipOverride));
                }

                string keyTipText = !string.IsNullOrEmpty(keyTip.KeyTipOverride) ? keyTip.KeyTipOverride : keyTip.KeyTip;
                ApplyKeyTipToRibbon(keyTip.Element, keyTipText);

                SaveKeyTip(keyTip.Children);
            }
        }

        /// <summary>
        /// Writes the tip only when it differs from the element's current one.
        /// </summary>
        private static void ApplyKeyTipToRibbon(FrameworkElement element, string keyTip)
        {
            if (RibbonToolHelper.GetKeyTip(element) != keyTip)
            {
                RibbonToolHelper.SetKeyTip(element, keyTip);
            }
        }

        #region Reset / Cancel / Set To Default / Save

        /// <summary>
        /// With a view, prepares the dialog: dynamic keys are merged, edit values seeded, and both
        /// trees re-sorted with the current label sort state, which also reassigns the sorted
        /// lists. Without a view it tears down by removing unbound dynamic keys. In both cases the
        /// filters are cleared first, returning both tabs to tree mode, and the result defaults to
        /// Cancel, so closing any way other than Save discards edits.
        /// </summary>
        public void Reset(ICustomizeKeysView view)
        {
            _view = view;
            HotKeyFilterString = string.Empty;
            KeyTipFilterString = string.Empty;

            DialogResult = PrivaraDialogResults.Cancel;
            if (view != null)
            {
                InitializeDynamicHotKeys();
                InitializeEditValues();
                OnSortHotKeyLabels();
                OnSortKeyTipLabels();
            }
            else
            {
                ClearDynamicHotKeys();
            }
        }

        /// <summary>
        /// Reverts only the tab being viewed. Hot keys are reverted item by item; key tips are
        /// reverted recursively through ClearKeyTip with its override flag set.
        /// </summary>
        private void SetToDefaults()
        {
            if (_currentViewIndex == HotKeysView)
            {
                if (HotKeys != null)
                {
                    foreach (HotKeyParentDataItem parent in HotKeys)
                    {
                        foreach (HotKeyDataItem child in parent.Children)
                        {
                            child.Revert(true);
                        }
                    }
                }
            }
            else
            {
                if (KeyTipData != null)
                {
                    foreach (KeyTipDataItem item in KeyTipData)
                    {
                        ClearKeyTip(item, true);
                    }
                }
            }
        }

        /// <summary>
        /// Discards pending edits on both tabs but keeps committed overrides. HotKeys and
        /// KeyTipData must both be loaded.
        /// </summary>
        private void CancelEdits()
        {
            foreach (HotKeyParentDataItem parent in HotKeys)
            {
                foreach (HotKeyDataItem child in parent.Children)
                {
                    child.ClearEdit();
                }
            }

            foreach (KeyTipDataItem item in KeyTipData)
            {
                ClearKeyTip(item, false);
            }
        }

        /// <summary>
        /// Applies the same action to the item and its whole subtree: a full revert when
        /// clearOverride is true, otherwise only the pending edit is dropped.
        /// </summary>
        private void ClearKeyTip(KeyTipDataItem item, bool clearOverride)
        {
            if (clearOverride)
            {
                item.Revert(true);
            }
            else
            {
                item.ClearEdit();
            }

            if (item.Children != null)
            {
                foreach (KeyTipDataItem keyTip in item.Children)
                {
                    ClearKeyTip(keyTip, clearOverride);
                }
            }
        }

        /// <summary>
        /// Depth-first search that returns true as soon as any item at any level has a pending edit
        /// or an override.
        /// </summary>
        private bool HasOverrides(List<KeyTipDataItem> children)
        {
            if (children == null)
            {
                return false;
            }

            foreach (KeyTipDataItem keyTip in children)
            {
                if (keyTip.IsEditModified || keyTip.IsOverridden)
                {
                    return true;
                }
                else
                {
                    if (HasOverrides(keyTip.Children))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the current tab's validator first so the first error reported belongs to the
        /// visible tab. It stops at the first failure, because each failing validator switches tabs
        /// and selects its item. showErrorDialogOnSave is true when called from Save.
        /// </summary>
        public bool Validate(bool showErrorDialogOnSave = false)
        {
            List<Func<bool, bool>> order = new List<Func<bool, bool>>();

            if (CurrentViewIndex == HotKeysView)
            {
                order.Add(HotKeysAreValid);
                order.Add(KeyTipsAreValid);
            }
            else
            {
                order.Add(KeyTipsAreValid);
                order.Add(HotKeysAreValid);
            }

            foreach (var validationMethod in order)
            {
                if (!validationMethod(showErrorDialogOnSave))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Closes with Yes only when both tabs validate. Persisting happens afterwards in
        /// ShowDialog, not here.
        /// </summary>
        private void Save()
        {
            if (!Validate(true))
            {
                return;
            }
            DialogResult = PrivaraDialogResults.Yes;
            DialogService.Instance.CloseDialogByViewModel(this);
        }

        /// <summary>
        /// Updates in-memory and DAL state in a fixed order: hot keys, then dynamic-key save
        /// handlers, then key tips. The database write runs only when both DAL lists exist. If they
        /// are missing, or SetHotKeys throws, both override sets are written as preference strings
        /// instead. The ribbon callback runs in every case.
        /// </summary>
        public void SaveToDal()
        {
            SaveHotKeys();
            SaveDynamicHotKeys();
            SaveKeyTips();

            bool saved = false;
            try
            {
                if (_dalData != null && _dalData.KeyTipOverrides != null && _dalData.HotKeyOverrides != null)
                {
                    _dalData.SetHotKeys();
                    saved = true;
                }
            }
            catch
            {
                saved = false;
            }

            if (!saved)
            {
                SaveHotKeyPreferences();
                SaveKeyTipPreferences();
            }

            Instance.UpdateRibbonAction?.Invoke();
        }

        #endregion

        #region Validation

        /// <summary>
        /// Validates the hot keys and drives the UI on failure. Without an error dialog, meaning
        /// while a key is being edited, only the item in key-edit mode is checked. On failure the
        /// filter is cleared so the tree is visible, the tab is switched, the groups are expanded
        /// and the item is selected. Exceptions are swallowed and count as valid, and the finally
        /// block always ends edit mode.
        /// </summary>
        private bool HotKeysAreValid(bool showErrorDialog)
        {
            try
            {
                (HotKeyDataItem editItem, HotKeyDataItem conflictItem, string displayError, bool hasMultipleErrors) = ValidateHotKeys(!showErrorDialog);

                // A non-null editItem means validation failed. displayError is set only on the
                // edit-mode paths, for a swap conflict or a reserved key.
                if (editItem != null)
                {
                    HotKeyFilterString = string.Empty;

                    CurrentViewIndex = HotKeysView;
                    if (_view != null)
                    {
                        if (conflictItem != null && conflictItem.Parent != null)
                        {
                            _view.ExpandCollapseDataItem(conflictItem.Parent, true);
                        }

                        if (editItem.Parent != null)
                        {
                            _view.ExpandCollapseDataItem(editItem.Parent, true);
                        }

                        _view.SelectDataItem(editItem);
                    }

                    if (!string.IsNullOrEmpty(displayError))
                    {
                        if (conflictItem != null)
                        {
                            // For a conflict, accepting the swap gives the conflicting item the
                            // combination the edited item had before editing, while the edited
                            // item keeps its new keys. Declining puts the edited item back to its
                            // snapshot.
                            if (DialogService.Instance.ShowMessage(displayError, "Swap Conflicting Hot Keys?", true, "Swap", null, PrivaraMessageBoxModes.Question))
                            {

                                conflictItem.Copy(_keyEdit, _controlKeyEdit, _shiftKeyEdit);
                            }
                            else
                            {
                                editItem.Copy(_keyEdit, _controlKeyEdit, _shiftKeyEdit);
                            }
                        }
                        else
                        {
                            // A reserved combination cannot be swapped, so the error is shown in a
                            // dialog and the edited item is put back to its snapshot.
                            ShowError(displayError, true);
                            editItem.Copy(_keyEdit, _controlKeyEdit, _shiftKeyEdit);
                        }
                    }
                    else
                    {
                        // In full validation each problem was already recorded on its item. The
                        // specific message is shown only when a single error was found; otherwise
                        // the generic one is used.
                        ShowError((!hasMultipleErrors && !string.IsNullOrEmpty(editItem.Error)) ? editItem.Error : UIResources.KeyOptionsHotKeyErrors, showErrorDialog);
                    }
                    return false;
                }
                else
                {
                    CurrentError = null;
                }
            }
            catch
            {
                // Do not block if there is an exception
            }
            finally
            {
                // Runs on success, failure and exception alike, clearing the snapshot before the
                // next edit.
                EditModeHotKeyItem = null;
            }

            return true;
        }

        /// <summary>
        /// Returns the offending item, any conflicting item, an edit-mode message and whether more
        /// than one error was found. With a live key edit it clears every error and checks only the
        /// edited item. Otherwise it checks every item in group order and stops early only when
        /// ValidateHotKey asks it to, which happens only on edit-mode paths.
        /// </summary>
        private (HotKeyDataItem, HotKeyDataItem, string, bool) ValidateHotKeys(bool inEditMode)
        {
            // Key-edit mode needs edit mode, an item being edited and a non-empty snapshot. An
            // item whose snapshot is empty because it had no keys falls back to the full scan.
            bool inEditKeyMode = inEditMode && EditModeHotKeyItem != null && _keyEdit.Any();
            HotKeyDataItem editItem = null;
            HotKeyDataItem conflictItem = null;
            string displayError = null;
            bool hasMultipleErrors = false;

            List<HotKeyDataItem> allHotKeys = new List<HotKeyDataItem>();
            foreach (HotKeyParentDataItem parent in HotKeys)
            {
                allHotKeys.AddRange(parent.Children);
            }

            if (inEditKeyMode)
            {
                foreach (HotKeyDataItem hotKey in allHotKeys)
                {
                    hotKey.ClearError();
                }
                ValidateHotKey(EditModeHotKeyItem, allHotKeys, true, ref editItem, ref conflictItem, ref displayError, ref hasMultipleErrors);
            }
            else
            {
                foreach (HotKeyDataItem hotKey in allHotKeys)
                {
                    if (ValidateHotKey(hotKey, allHotKeys, inEditMode, ref editItem, ref conflictItem, ref displayError, ref hasMultipleErrors))
                    {
                        break;
                    }
                }
            }

            return (editItem, conflictItem, displayError, hasMultipleErrors);
        }

        /// <summary>
        /// Checks one item's pending configuration. An empty configuration is never checked.
        /// Reserved combinations are tested first, then duplicates against every other item. In
        /// edit mode the first problem returns true with a message; otherwise the error is set on
        /// the item and the scan continues. Each problem found after an earlier one, even on the
        /// same item, sets hasMultipleErrors.
        /// </summary>
        private bool ValidateHotKey(HotKeyDataItem hotKey, List<HotKeyDataItem> allHotKeys, bool inEditMode,
            ref HotKeyDataItem editItem, ref HotKeyDataItem conflictItem, ref string displayError, ref bool hasMultipleErrors)
        {
            hotKey.ClearError();
            string keyString = hotKey.GetEditKeyConfiguration();
            string parentId = hotKey.ParentId;
            bool isUniversalContext = hotKey.IsUniversalContext;

            if (string.IsNullOrEmpty(keyString))
            {
                return false;
            }

            string isReserved = HotKeyIsReserved(hotKey);
            if (!string.IsNullOrEmpty(isReserved))
            {
                if (editItem != null)
                {
                    hasMultipleErrors = true;
                }
                editItem = hotKey;
                // Built from the offending configuration, the reserved-key text and the name of
                // the action that owns the combination.
                string error = "'" + keyString + "' " + UIResources.KeyOptionsReserved + " '" + isReserved + "'. " + UIResources.KeyOptionsSelectNewConfiguration;
                if (inEditMode)
                {
                    displayError = error;
                    return true;
                }
                else
                {
                    hotKey.SetError(error);
                }
            }

            foreach (HotKeyDataItem currentHotKey in allHotKeys)
            {
                if (currentHotKey != hotKey)
                {
                    string currentKeyString = currentHotKey.GetEditKeyConfiguration();
                    if (string.IsNullOrEmpty(currentKeyString))
                    {
                        // Another item with no pending configuration is compared by its default.
                        currentKeyString = currentHotKey.DefaultConfiguration;
                    }
                    // Two items clash when their configurations are equal and either their groups
                    // are the same or their IsUniversalContext flags are equal. For example, two
                    // non-universal items in different groups clash, while a universal item and a
                    // non-universal item in different groups do not.
                    if (currentKeyString == keyString)
                    {
                        // Match in same context
                        if (currentHotKey.ParentId == parentId || currentHotKey.IsUniversalContext == isUniversalContext)
                        {
                            if (editItem != null)
                            {
                                hasMultipleErrors = true;
                            }
                            editItem = hotKey;
                            bool inEditNewKeyMode = inEditMode;
                            if (inEditNewKeyMode)
                            {
                                if (EditModeHotKeyItem == null || !_keyEdit.Any())
                                {
                                    inEditNewKeyMode = false;
                                }
                            }
                            if (inEditNewKeyMode)
                            {
                                conflictItem = currentHotKey;
                                // This message is answered in HotKeysAreValid, where choosing to
                                // swap moves the edited item's earlier combination onto
                                // conflictItem.
                                displayError = "'" + keyString + "' is already assigned to '" + conflictItem.Label + "'. Would you like to swap keyboard shortcuts to avoid the conflict?";
                                return true;
                            }
                            else
                            {
                                hotKey.SetError("'" + hotKey.Label + "' and '" + currentHotKey.Label + "' " + UIResources.KeyOptionsDuplicateHotKey);
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Only single-key combinations can be reserved. Control alone with V, C, X, Z, Y, Tab, F,
        /// A or an arrow is reserved, as is an unmodified arrow, Delete or F1. Any Shift
        /// combination is never reserved. The result is the display name of the owning action, or
        /// null. For example, Control with C returns the copy text, while Control with Shift and C,
        /// or Control with C then X, returns null.
        /// </summary>
        private string HotKeyIsReserved(HotKeyDataItem item)
        {
            if (item.KeyEdit == null || item.KeyEdit.Count != 1)
            {
                return null;
            }

            if (item.ControlKeyEdit && !item.ShiftKeyEdit)
            {
                switch (item.KeyEdit.First())
                {
                    case Key.V:
                        return UIResources.EditPaste;
                    case Key.C:
                        return UIResources.EditCopy;
                    case Key.X:
                        return UIResources.EditCut;
                    case Key.Z:
                        return UIResources.EditUndo;
                    case Key.Y:
                        return UIResources.EditRedo;
                    case Key.Tab:
                        return UIResources.OpenDockNavigator;
                    case Key.F:
                        return UIResources.KeyOptionsFind;
                    case Key.A:
                        return UIResources.EditSelectAll;
                    case Key.Up:
                        return UIResources.KeyOptionsUp;
                    case Key.Down:
                        return UIResources.KeyOptionsDown;
                    case Key.Left:
                        return UIResources.KeyOptionsLeft;
                    case Key.Right:
                        return UIResources.KeyOptionsRight;
                    default:
                        break;
                }
            }

            if (!item.ControlKeyEdit && !item.ShiftKeyEdit)
            {
                switch (item.KeyEdit.First())
                {
                    case Key.Up:
                        return UIResources.KeyOptionsUp;
                    case Key.Down:
                        return UIResources.KeyOptionsDown;
                    case Key.Left:
                        return UIResources.KeyOptionsLeft;
                    case Key.Right:
                        return UIResources.KeyOptionsRight;
                    case Key.Delete:
                        return UIResources.KeyOptionsDelete;
                    case Key.F1:
                        return UIResources.LaunchHelpButtonText;
                    default:
                        break;
                }
            }

            return null;
        }

        /// <summary>
        /// On the first bad key tip the filter is cleared, the key-tip tab is selected, the item's
        /// parent is expanded, and its siblings, or all roots when it has no parent, are collapsed
        /// before it is selected. The generic key-tip error is then shown, in a dialog when
        /// showErrorDialog is set.
        /// </summary>
        private bool KeyTipsAreValid(bool showErrorDialog)
        {
            KeyTipDataItem keyTip = ValidateKeyTips(KeyTipData);
            if (keyTip != null)
            {
                KeyTipFilterString = string.Empty;
                
                CurrentViewIndex = KeyTipsView;
                if (_view != null)
                {
                    List<KeyTipDataItem> siblings = null;
                    if (keyTip.Parent != null)
                    {
                        _view.ExpandCollapseDataItem(keyTip.Parent, true);
                        siblings = keyTip.Parent.Children;
                    }

                    if (siblings == null)
                    {
                        siblings = KeyTipData;
                    }
                    foreach (KeyTipDataItem sibling in siblings)
                    {
                        _view.ExpandCollapseDataItem(sibling, false);
                    }

                    _view.SelectDataItem(keyTip);
                }

                ShowError(UIResources.KeyOptionsKeyTipErrors, showErrorDialog);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks each sibling group separately; items under different parents are never compared.
        /// An item with a pending tip that prefix-matches any sibling gets an error, and every
        /// other item has its error cleared. The first bad item at this level is returned, or else
        /// the first one found in the child groups, in order.
        /// </summary>
        private KeyTipDataItem ValidateKeyTips(List<KeyTipDataItem> items)
        {
            if (items == null || !items.Any())
            {
                return null;
            }

            KeyTipDataItem badDataItem = null;

            foreach (KeyTipDataItem item in items)
            {
                // Only items with a pending tip are checked themselves, but every sibling is
                // compared through its effective tip in EditKeyTipsMatch.
                if (!string.IsNullOrEmpty(item.KeyTipEdit) && items.Any(k => item != k && EditKeyTipsMatch(item.KeyTipEdit, k)))
                {
                    item.SetError("'" + item.Label + "' " + UIResources.KeyOptionsDuplicateKeyTip);
                    if (badDataItem == null)
                    {
                        badDataItem = item;
                    }
                }
                else
                {
                    item.ClearError();
                }
            }

            foreach (KeyTipDataItem child in items)
            {
                KeyTipDataItem childError = ValidateKeyTips(child.Children);
                if (childError != null && badDataItem == null)
                {
                    badDataItem = childError;
                }
            }

            return badDataItem;
        }

        /// <summary>
        /// The other item's effective tip is its pending edit, else its override, else its default.
        /// An item with none of these never matches. The two tips are cut to the shorter length and
        /// compared ignoring case, so one being a prefix of the other counts as a match.
        /// </summary>
        private bool EditKeyTipsMatch(string editKeyTip, KeyTipDataItem itemToMatch)
        {
            if (string.IsNullOrWhiteSpace(editKeyTip))
            {
                return false;
            }

            string itemToMatchTip;
            if (!string.IsNullOrEmpty(itemToMatch.KeyTipEdit))
            {
                itemToMatchTip = itemToMatch.KeyTipEdit;
            }
            else if (!string.IsNullOrEmpty(itemToMatch.KeyTipOverride))
            {
                itemToMatchTip = itemToMatch.KeyTipOverride;
            }
            else if (!string.IsNullOrEmpty(itemToMatch.KeyTip))
            {
                itemToMatchTip = itemToMatch.KeyTip;
            }
            else
            {
                return false;
            }

            string checkKeyTip = editKeyTip;
            // For example, "FP" against "f" compares "F" with "f" and matches; "FP" against "FQ"
            // does not.
            if (checkKeyTip.Length > itemToMatchTip.Length)
            {
                checkKeyTip = checkKeyTip.Substring(0, itemToMatchTip.Length);
            }
            else if (itemToMatchTip.Length > checkKeyTip.Length)
            {
                itemToMatchTip = itemToMatchTip.Substring(0, checkKeyTip.Length);
            }

            return checkKeyTip.Equals(itemToMatchTip, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region Sorting

        private void OnSortKeyTipLabels()
        {
            OnSortKeyTipItems(true);
        }

        private void OnSortKeyTips()
        {
            OnSortKeyTipItems(false);
        }

        /// <summary>
        /// Sorts the key-tip tree by label or by key tip. The other column's sort state is reset to
        /// null. A null state restores the loaded order by reusing KeyTipData itself; otherwise a
        /// sorted copy of the roots is made. Every root sorts its children with the same state, and
        /// the flat list is rebuilt so it keeps the new order.
        /// </summary>
        private void OnSortKeyTipItems(bool byLabel)
        {
            bool? currentSort;
            if (byLabel)
            {
                currentSort = SortKeyTipLabels;
                SortKeyTips = null;
            }
            else
            {
                currentSort = SortKeyTips;
                SortKeyTipLabels = null;
            }

            if (!currentSort.HasValue)
            {
                SortedKeyTips = KeyTipData;
            }
            else if (currentSort.Value == false)
            {
                // Sorting by key tip uses the default KeyTip, not the override or the pending
                // edit.
                SortedKeyTips = KeyTipData.OrderBy(k => byLabel ? k.Label : k.KeyTip).ToList();
            }
            else
            {
                SortedKeyTips = KeyTipData.OrderByDescending(k => byLabel ? k.Label : k.KeyTip).ToList();
            }

            foreach (var keyTip in SortedKeyTips)
            {
                keyTip.SortChildren(currentSort, byLabel);
            }

            if (ShowFilteredKeyTips)
            {
                UpdateFilteredKeyTips();
            }
        }

        private void OnSortHotKeyLabels()
        {
            OnSortHotKeyItems(true);
        }

        private void OnSortHotKeys()
        {
            OnSortHotKeyItems(false);
        }

        /// <summary>
        /// Hot-key counterpart of OnSortKeyTipItems. The groups are always ordered by their Label;
        /// byLabel only decides how each group's children are sorted. The flat list is rebuilt when
        /// it is showing.
        /// </summary>
        private void OnSortHotKeyItems(bool byLabel)
        {
            bool? currentSort;
            if (byLabel)
            {
                currentSort = SortHotKeyLabels;
                SortHotKeys = null;
            }
            else
            {
                currentSort = SortHotKeys;
                SortHotKeyLabels = null;
            }

            if (!currentSort.HasValue)
            {
                SortedHotKeys = HotKeys;
            }
            else if (currentSort.Value == false)
            {
                SortedHotKeys = HotKeys.OrderBy(k => k.Label).ToList();
            }
            else
            {
                SortedHotKeys = HotKeys.OrderByDescending(k => k.Label).ToList();
            }

            foreach (var parent in SortedHotKeys)
            {
                parent.SortChildren(currentSort, byLabel);
            }

            if (ShowFilteredHotKeys)
            {
                UpdateFilteredHotKeys();
            }
        }

        #endregion

        #region Default Values

        /// <summary>
        /// When defaults are given, resets any item whose default tip differs from its current one,
        /// then recurses into the children. Without defaults it only walks the tree.
        /// </summary>
        private static void InitializeRibbonKeyTips(List<KeyTipDataItem> keyTips, IEnumerable<keyTipConfiguration> defaults = null)
        {
            if (keyTips == null)
            {
                return;
            }

            foreach (var keyTip in keyTips)
            {
                if (defaults != null)
                {
                    keyTipConfiguration defaultKeyTip = defaults.FirstOrDefault(k => k.ElementId == keyTip.Id);
                    if (defaultKeyTip != null && defaultKeyTip.KeyTip != keyTip.KeyTip)
                    {
                        keyTip.ResetKeyTip(defaultKeyTip.KeyTip);
                    }
                }

                InitializeRibbonKeyTips(keyTip.Children, defaults);
            }
        }

        /// <summary>
        /// Builds the key-tip tree: the application menu comes first, with its footer toolbar items
        /// added as its children, followed by each tab. The footer is read only when the menu
        /// produced an item.
        /// </summary>
        private static List<KeyTipDataItem> GetRibbonKeyTips(XamRibbon ribbon)
        {
            List<KeyTipDataItem> keyTips = new List<KeyTipDataItem>();
            KeyTipDataItem applicationMenu = GetMenuToolKeyTips(ribbon.ApplicationMenu, null, keyTips);
            if (applicationMenu != null)
            {
                foreach (var child in ribbon.ApplicationMenu.FooterToolbar.Items)
                {
                    GetChildKeyTip(child, applicationMenu, applicationMenu.Children);
                }
            }
            foreach (RibbonTabItem tab in ribbon.Tabs)
            {
                GetChildKeyTip(tab, null, keyTips);
            }
            return keyTips;
        }

        /// <summary>
        /// Dispatches on the element's type. Panels add no node, so their children attach to the
        /// same parent. MenuToolBase is tested before the general tool branch so menus are handled
        /// by GetMenuToolKeyTips, which walks their items. Elements of any other type are ignored.
        /// </summary>
        private static void GetChildKeyTip(object element, KeyTipDataItem parent, List<KeyTipDataItem> keyTips)
        {
            if (element is RibbonTabItem)
            {
                GetRibbonTabItemKeyTips(element as RibbonTabItem, parent, keyTips);
            }
            else if (element is RibbonGroup)
            {
                GetRibbonGroupItemKeyTips(element as RibbonGroup, parent, keyTips);
            }
            else if (element is Panel)
            {
                foreach (var child in (element as Panel).Children)
                {
                    GetChildKeyTip(child, parent, keyTips);
                }
            }
            else if (element is MenuToolBase)
            {
                GetMenuToolKeyTips(element as MenuToolBase, parent, keyTips);
            }
            else if (element is IRibbonTool || element is ToolMenuItem)
            {
                GetToolKeyTip(element as FrameworkElement, parent, keyTips);
            }
        }

        /// <summary>
        /// Creates an item for a tool that has an id and a label. Labels, separators and elements
        /// marked to ignore key tips are skipped. The label falls back in turn to the attached
        /// key-tip label, the screen tip header, a button caption, a string Tag and the general
        /// caption; if all are empty the tool is left out.
        /// </summary>
        private static KeyTipDataItem GetToolKeyTip(FrameworkElement element, KeyTipDataItem parent, List<KeyTipDataItem> keyTips)
        {
            if (element == null || element is LabelTool || element is SeparatorTool)
            {
                return null;
            }

            if (RibbonOverride.GetIgnoreKeyTips(element))
            {
                return null;
            }

            string id = RibbonToolHelper.GetId(element);
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            string keyTip = RibbonToolHelper.GetKeyTip(element);

            string label = RibbonOverride.GetKeyTipLabel(element);
            if (string.IsNullOrEmpty(label))
            {
                label = RibbonOverride.GetScreenToolTipHeader(element);
            }

            if (string.IsNullOrEmpty(label))
            {
                if (element is ButtonTool && !string.IsNullOrEmpty((element as ButtonTool).Caption))
                {
                    label = (element as ButtonTool).Caption;
                }
                else if (element.Tag is string)
                {
                    label = element.Tag.ToString();
                }
                else if (RibbonToolHelper.GetHasCaption(element))
                {
                    label = RibbonToolHelper.GetCaption(element);
                }
            }
            
            if (string.IsNullOrEmpty(label))
            {
                return null;
            }

            KeyTipDataItem keyTipItem = InitializeKeyTipDataItem(parent, element, id, label, keyTip);
            keyTips.Add(keyTipItem);
            return keyTipItem;
        }

        /// <summary>
        /// The menu itself must yield an item, or its whole subtree is skipped. Its items become
        /// that item's children.
        /// </summary>
        private static KeyTipDataItem GetMenuToolKeyTips(MenuToolBase menuTool, KeyTipDataItem parent, List<KeyTipDataItem> keyTips)
        {
            if (menuTool == null)
            {
                return null;
            }

            KeyTipDataItem menu = GetToolKeyTip(menuTool, parent, keyTips);
            if (menu == null)
            {
                return null;
            }

            foreach (var item in menuTool.Items)
            {
                GetChildKeyTip(item, menu, menu.Children);
            }

            return menu;
        }

        /// <summary>
        /// A tab needs a Name, which becomes its id, and a string Header, which becomes its label.
        /// Its groups add no nodes, so their tools become direct children of the tab.
        /// </summary>
        private static void GetRibbonTabItemKeyTips(RibbonTabItem tabItem, KeyTipDataItem parent, List<KeyTipDataItem> keyTips)
        {
            if (tabItem == null || string.IsNullOrEmpty(tabItem.Name))
            {
                return;
            }

            if (RibbonOverride.GetIgnoreKeyTips(tabItem))
            {
                return;
            }

            string label = tabItem.Header as string;
            if (string.IsNullOrWhiteSpace(label))
            {
                return;
            }

            string id = tabItem.Name;
            if (string.IsNullOrEmpty(id))
            {
                id = label;
            }

            KeyTipDataItem tabKeyTip = InitializeKeyTipDataItem(parent, tabItem, id, label, tabItem.KeyTip);
            keyTips.Add(tabKeyTip);

            foreach (RibbonGroup group in tabItem.RibbonGroups)
            {
                GetChildKeyTip(group, tabKeyTip, tabKeyTip.Children);
            }
        }

        /// <summary>
        /// Adds no node of its own: every item of the group attaches to the enclosing parent unless
        /// the group is marked to ignore key tips.
        /// </summary>
        private static void GetRibbonGroupItemKeyTips(RibbonGroup groupItem, KeyTipDataItem parent, List<KeyTipDataItem> keyTips)
        {
            if (groupItem == null)
            {
                return;
            }

            if (RibbonOverride.GetIgnoreKeyTips(groupItem))
            {
                return;
            }

            foreach (var item in groupItem.Items)
            {
                GetChildKeyTip(item, parent, keyTips);
            }
        }

        /// <summary>
        /// Group order here is the order in which groups are displayed when unsorted and searched,
        /// and it decides which group SetHotKeyData and GetHotKeyItemId choose when an action id or
        /// chord appears in more than one.
        /// </summary>
        private static List<HotKeyParentDataItem> GetHotKeysDefaults()
        {
            return new List<HotKeyParentDataItem>()
            {
                LoadUniversalHotKeys(),
                LoadSortsHotKeys(),
                LoadFiltersHotKeys(),
                LoadViewsHotKeys(),
                LoadProductConfigurationHotKeys(),
                LoadForecastHotKeys(),
                LoadGraphHotKeys(),
                LoadGraphSegmentsHotKeys(),
                LoadReportsHotKeys()
            };
        }

        /// <summary>
        /// Adds a default hot key, letting a database default replace the one written in code. The
        /// database row is used only when its Key1 parses to a real key, and then all its key and
        /// modifier fields replace the code values. For example, a code default of Control with V
        /// then R, against a row with Key1 "Q", Control false and no Key2, becomes Q alone.
        /// </summary>
        private static void AddDefaultHotKey(HotKeyParentDataItem parent, string id, string label, string description,
            Key key1, Key? key2 = null, Key? key3 = null, bool control = false, bool shift = false, bool isReadOnly = false, bool isUniversalContext = true, bool isDynamic = false)
        {
            hotKeyConfiguration match = FindDefaultHotKey(parent.Id, id);
            if (match != null)
            {
                Key? keyTakeTwo = StringToHotKey(match.Key1);
                if (keyTakeTwo != null && keyTakeTwo != Key.None)
                {
                    key1 = keyTakeTwo.Value;
                    key2 = StringToHotKey(match.Key2);
                    key3 = StringToHotKey(match.Key3);
                    control = match.Control;
                    shift = match.Shift;
                }
            }

            parent.AddHotKey(id, label, description, key1, key2, key3, control, shift, isReadOnly, isUniversalContext, isDynamic);
        }

        /// <summary>
        /// A database default must match both the group id and the action id.
        /// </summary>
        private static hotKeyConfiguration FindDefaultHotKey(string parentId, string actionId)
        {
            if (_dalData.HotKeyDefaults != null)
            {
                return _dalData.HotKeyDefaults.FirstOrDefault(h => h.ParentId == parentId && h.ActionId == actionId);
            }

            return null;
        }

        /// <summary>
        /// Universal group, created with its fourth argument true. Items flagged read-only keep
        /// their defaults. OpenOptionsDialogAction starts with Key.None, so it has no binding until
        /// one is assigned.
        /// </summary>
        private static HotKeyParentDataItem LoadUniversalHotKeys()
        {
            HotKeyParentDataItem universalParent = new HotKeyParentDataItem(Universal, UIResources.KeyOptionsUniversal, UIResources.KeyOptionsUniversalDesc, true);

            // Read Only
            AddDefaultHotKey(universalParent, "HelpAction", UIResources.LaunchHelpButtonText, UIResources.KeyOptionsHelpDesc,
                Key.F1, isReadOnly: true, control: false, shift: false, isUniversalContext: true);

            // Cases
            AddDefaultHotKey(universalParent, "PreviousSaveCaseAction", UIResources.KeyOptionsCaseSavePrevious, UIResources.KeyOptionsCaseSavePreviousDesc,
                Key.Prior, control: false, shift: false, isUniversalContext: true);
            AddDefaultHotKey(universalParent, "NextSaveCaseAction", UIResources.KeyOptionsCaseSaveNext, UIResources.KeyOptionsCaseSaveNextDesc,
                Key.Next, control: false, shift: false, isUniversalContext: true);
            AddDefaultHotKey(universalParent, "SaveCaseAction", UIResources.Save, UIResources.KeyOptionsCaseSaveDesc,
                Key.S, control: true, shift: false, isUniversalContext: true);
            AddDefaultHotKey(universalParent, "CancelCaseAction", UIResources.Cancel, UIResources.KeyOptionsCaseCancelDesc,
                Key.Delete, control: true, shift: false, isUniversalContext: true);
            AddDefaultHotKey(universalParent, "RefreshCaseAction", UIResources.KeyOptionsCasesRefresh, UIResources.KeyOptionsCasesRefreshDesc,
                Key.R, control: true, shift: false, isUniversalContext: true);
            AddDefaultHotKey(universalParent, "DeleteCaseAction", UIResources.DeleteCaseToolTip, UIResources.KeyOptionsDeleteCaseDesc,
                Key.Delete, isReadOnly: true, control: false, shift: false, isUniversalContext: true);

            AddDefaultHotKey(universalParent, "AddBookmarkAction", UIResources.KeyOptionsBookmarkCase, UIResources.KeyOptionsBookmarkCaseDesc,
                Key.F9, control: false, shift: false, isUniversalContext: true);
            AddDefaultHotKey(universalParent, "PreviousBookmarkAction", UIResources.KeyOptionsPrevBookmarkedCase, UIResources.KeyOptionsPrevBookmarkedCaseDesc,
                Key.F9, control: true, shift: true, isUniversalContext: true);
            AddDefaultHotKey(universalParent, "NextBookmarkAction", UIResources.KeyOptionsNextBookmarkedCase, UIResources.KeyOptionsNextBookmarkedCaseDesc,
                Key.F9, control: true, shift: false, isUniversalContext: true);
            AddDefaultHotKey(universalParent, "RemoveBookmarkAction", UIResources.KeyOptionsRemoveBookmarks, UIResources.KeyOptionsRemoveBookmarksDesc,
                Key.F9, control: false, shift: true, isUniversalContext: true);
            AddDefaultHotKey(universalParent, "ManageBookmarksAction", UIResources.BookmarksManage, UIResources.BookmarksManageDesc,
                Key.B, control: true, shift: true, isUniversalContext: true);

            AddDefaultHotKey(universalParent, "PreviousCaseAction", UIResources.KeyOptionsCasePrevious, UIResources.KeyOptionsCasePreviousDesc,
                Key.Prior, control: true, shift: false, isUniversalContext: true);
            AddDefaultHotKey(universalParent, "NextCaseAction", UIResources.KeyOptionsCaseNext, UIResources.KeyOptionsCaseNextDesc,
                Key.Next, control: true, shift: false, isUniversalContext: true);
            AddDefaultHotKey(universalParent, "NewStandardCaseAction", UIResources.KeyOptionsAddCase, UIResources.CasesAddNew,
                Key.N, control: true, shift: false, isUniversalContext: true);
            AddDefaultHotKey(universalParent, "ImportCasesAction", UIResources.Import, UIResources.CasesImport,
                Key.I, control: true, shift: false, isUniversalContext: true);

            // Two keys with Control give the Control label followed by "+S+C", a string distinct
            // from the Control-S binding of SaveCaseAction, so the two are not duplicates.
            AddDefaultHotKey(universalParent, "OpenScenariosMenuAction", UIResources.KeyOptionsScenarios, UIResources.KeyOptionsScenariosDesc,
                Key.S, Key.C, control: true, shift: false, isUniversalContext: true);
            AddDefaultHotKey(universalParent, "OpenDockNavigatorAction", UIResources.OpenDockNavigator, UIResources.OpenDockNavigatorDesc,
                Key.Tab, isReadOnly: true, control: true, shift: false, isUniversalContext: true);
            AddDefaultHotKey(universalParent, "ToggleCasesListPinAction", UIResources.KeyOptionsToggleCasePin, UIResources.KeyOptionsToggleCasePinDesc,
                Key.L, control: true, shift: true, isUniversalContext: true);
            AddDefaultHotKey(universalParent, "ToggleFormsListPinAction", UIResources.KeyOptionsToggleFormsPin, UIResources.KeyOptionsToggleFormsPinDesc,
                Key.F, control: true, shift: true, isUniversalContext: true);
            AddDefaultHotKey(universalParent, "ToggleMaximizeFormAction", UIResources.KeyOptionsMaximizeForm, UIResources.KeyOptionsMaximizeFormDesc,
                Key.F11, isUniversalContext: true);
            AddDefaultHotKey(universalParent, "SearchCaseAction", UIResources.KeyOptionsFind, UIResources.KeyOptionsFindDesc,
                Key.F, isReadOnly: true, control: true, isUniversalContext: true);
            AddDefaultHotKey(universalParent, "SelectAllAction", UIResources.EditSelectAll, UIResources.KeyOptionsSelectAllDesc,
                Key.A, isReadOnly: true, control: true, isUniversalContext: true);
            AddDefaultHotKey(universalParent, "OpenOptionsDialogAction", UIResources.KeyOptionsOpenOptionsDialog, UIResources.KeyOptionsOpenOptionsDialogDesc,
                Key.None);

            return universalParent;
        }

        private static HotKeyParentDataItem LoadViewsHotKeys()
        {
            // The group is created with its fourth argument false, yet its items pass
            // isUniversalContext true, so in ValidateHotKey they are compared as universal items.
            HotKeyParentDataItem viewsParent = new HotKeyParentDataItem(Views, UIResources.View, UIResources.KeyOptionsViewsDesc, false);

            AddDefaultHotKey(viewsParent, "RefreshViewAction", UIResources.ViewRefreshTitle, UIResources.ViewRefreshDesc,
                Key.V, Key.R, control: true, shift: false, isUniversalContext: true);
            AddDefaultHotKey(viewsParent, "SaveViewAction", UIResources.SaveView, UIResources.KeyOptionsSaveViewDesc,
                Key.V, Key.S, control: true, shift: false, isUniversalContext: true);
            AddDefaultHotKey(viewsParent, "SaveViewAsAction", UIResources.SaveViewAsTitle, UIResources.KeyOptionsSaveViewAsDesc,
                Key.V, Key.S, control: true, shift: true, isUniversalContext: true);

            return viewsParent;
        }

        private static HotKeyParentDataItem LoadSortsHotKeys()
        {
            HotKeyParentDataItem sortParent = new HotKeyParentDataItem(Sorts, UIResources.Sorts, UIResources.KeyOptionsSortsTitleDesc, false);

            AddDefaultHotKey(sortParent, "OpenSortsMenuAction", UIResources.KeyOptionsSorts, UIResources.KeyOptionsSortsDesc,
                Key.S, control: false, shift: true, isUniversalContext: true);

            return sortParent;
        }

        private static HotKeyParentDataItem LoadFiltersHotKeys()
        {
            HotKeyParentDataItem filtersParent = new HotKeyParentDataItem(Filters, UIResources.Filters, UIResources.KeyOptionsFiltersTitleDesc, false);

            AddDefaultHotKey(filtersParent, "OpenFiltersMenuAction", UIResources.KeyOptionsFilters, UIResources.KeyOptionsFiltersDesc,
                Key.F, control: false, shift: true, isUniversalContext: true);

            return filtersParent;
        }

        private static HotKeyParentDataItem LoadProductConfigurationHotKeys()
        {
            HotKeyParentDataItem phaseConfigParent = new HotKeyParentDataItem(PhaseConfigurations, UIResources.RibbonProductsConfigurationLabel, UIResources.KeyOptionsProductConfigDesc, false);

            // Both bindings use the keypad divide key. Because StringToHotKey maps "/" to Divide,
            // they reload unchanged after a save.
            AddDefaultHotKey(phaseConfigParent, "OpenPhaseConfigurationDropDownAction", UIResources.KeyOptionsPhaseConfigurations, UIResources.KeyOptionsPhaseConfigurationsDesc,
                Key.Divide, control: true, shift: false, isUniversalContext: true);
            AddDefaultHotKey(phaseConfigParent, "OpenProductConfigurationsAction", UIResources.KeyOptionsProductsConfiguration, UIResources.KeyOptionsProductsConfigurationDesc,
                Key.Divide, control: true, shift: true, isUniversalContext: true);

            return phaseConfigParent;
        }

        private static HotKeyParentDataItem LoadForecastHotKeys()
        {
            HotKeyParentDataItem forecastParent = new HotKeyParentDataItem(ForecastMode, UIResources.GraphProduct_ForecastLabel, UIResources.KeyOptionsForecastDesc, false);

            // This item is universal while the rest of the group is not, so a clash is checked
            // against universal items only when the groups differ.
            AddDefaultHotKey(forecastParent, "ActivateForecastRibbonAction", UIResources.KeyOptionsSelectForecast, UIResources.KeyOptionsSelectForecastDesc,
                Key.A, control: false, shift: true, isUniversalContext: true);
            AddDefaultHotKey(forecastParent, "OpenGraphProductsDropDownAction", UIResources.KeyOptionsProducts, UIResources.KeyOptionsProductsDesc,
                Key.OemPeriod, control: true, shift: false, isUniversalContext: false);
            AddDefaultHotKey(forecastParent, "SelectPrevGraphProduct", UIResources.SelectPrevGraphProduct, UIResources.SelectPrevGraphProductDesc,
                Key.Y, control: true, shift: true, isUniversalContext: false);
            AddDefaultHotKey(forecastParent, "SelectNextProductAction", UIResources.SelectNextGraphProduct, UIResources.SelectNextGraphProductDesc,
                Key.Y, control: true, shift: false, isUniversalContext: false);
            AddDefaultHotKey(forecastParent, "ToggleGraphTitlesAction", UIResources.ShowHideGraphTitles, UIResources.ShowHideGraphTitlesDesc,
                Key.T, control: true, shift: false, isUniversalContext: false);
            AddDefaultHotKey(forecastParent, "SetPrimQual", UIResources.SetPrimaryQualifier, UIResources.SetPrimaryQualifierDesc,
                Key.F3, control: false, shift: false, isUniversalContext: false);
            AddDefaultHotKey(forecastParent, "SetPrimQualNextCaseList", UIResources.SetPrimaryQualifierNextCaseList, UIResources.SetPrimaryQualifierNextCaseListDesc,
                Key.F4, control: false, shift: false, isUniversalContext: false);
            AddDefaultHotKey(forecastParent, "SetPrimQualNextNotPrimary", UIResources.SetPrimaryQualifierNextNotPrimary, UIResources.SetPrimaryQualifierNextNotPrimaryDesc,
                Key.F5, control: false, shift: false, isUniversalContext: false);

            return forecastParent;
        }

        private static HotKeyParentDataItem LoadGraphHotKeys()
        {
            HotKeyParentDataItem graphParent = new HotKeyParentDataItem(ActiveGraph, UIResources.ActiveGraph, UIResources.KeyOptionsActiveGraphDesc, false);

            AddDefaultHotKey(graphParent, "LockEndDateAction", UIResources.KeyOptionsLockEndDate, UIResources.KeyOptionsLockEndDateDesc,
                Key.M, control: true, shift: false, isUniversalContext: false);
            AddDefaultHotKey(graphParent, "LinkToMajorPhaseAction", UIResources.KeyOptionsLinkToMajorPhase, UIResources.KeyOptionsLinkToMajorPhaseDesc,
                Key.L, control: true, shift: false, isUniversalContext: false);
            AddDefaultHotKey(graphParent, "ForceExponentialProjectionLabel", UIResources.ForceExponentialProjection, UIResources.ForceExpDesc,
                Key.E, control: true, shift: false, isUniversalContext: false);
            AddDefaultHotKey(graphParent, "ToggleConstDeclineLockAction", UIResources.ToggleDeclineLock, UIResources.ToggleDeclineLockDesc,
                Key.D, control: true, shift: false, isUniversalContext: false);
            AddDefaultHotKey(graphParent, "PrintGraphAction", UIResources.KeyOptionsPrintGraph, UIResources.KeyOptionsPrintGraphDesc,
                Key.P, control: true, shift: false, isUniversalContext: false);
            AddDefaultHotKey(graphParent, "PrintGraphToClipboardAction", UIResources.KeyOptionsPrintGraphToClipboard, UIResources.KeyOptionsPrintGraphToClipboardDesc,
                Key.P, control: true, shift: true, isUniversalContext: false);
            AddDefaultHotKey(graphParent, "AddGraphNoteAction", UIResources.KeyOptionsGraphNote, UIResources.KeyOptionsGraphNoteDesc,
                Key.N, control: true, shift: false, isUniversalContext: false);
            AddDefaultHotKey(graphParent, "OpenGraphPropertiesAction", UIResources.KeyOptionsGraphProperties, UIResources.KeyOptionsGraphPropertiesDesc,
                Key.G, control: true, shift: false, isUniversalContext: false);

            // The keypad plus and minus keys are reused under every modifier combination, so each
            // zoom or log-cycle action keeps a distinct configuration string within the group.
            AddDefaultHotKey(graphParent, "IncrementYLogCyclesAction", UIResources.IncrementYAxisLogCycles, UIResources.IncrementYAxisLogCyclesDesc,
                Key.Add, control: true, shift: true, isUniversalContext: false);
            AddDefaultHotKey(graphParent, "DecrementYLogCyclesAction", UIResources.DecrementYAxisLogCycles, UIResources.DecrementYAxisLogCyclesDesc,
                Key.Subtract, control: true, shift: true, isUniversalContext: false);
            AddDefaultHotKey(graphParent, "ZoomInGraphAction", UIResources.ZoomGraphIn, UIResources.ZoomGraphDesc,
                Key.Add, control: false, shift: false, isUniversalContext: false);
            AddDefaultHotKey(graphParent, "ZoomOutGraphAction", UIResources.ZoomGraphOut, UIResources.ZoomGraphDesc,
                Key.Subtract, control: false, shift: false, isUniversalContext: false);
            AddDefaultHotKey(graphParent, "ZoomInGraphXAxisAction", UIResources.ZoomXAxisIn, UIResources.ZoomXAxisDesc,
                Key.Add, control: false, shift: true, isUniversalContext: false);
            AddDefaultHotKey(graphParent, "ZoomOutGraphXAxisAction", UIResources.ZoomXAxisOut, UIResources.ZoomXAxisDesc,
                Key.Subtract, control: false, shift: true, isUniversalContext: false);
            AddDefaultHotKey(graphParent, "ZoomInGraphYAxisAction", UIResources.ZoomYAxisIn, UIResources.ZoomYAxisDesc,
                Key.Add, control: true, shift: false, isUniversalContext: false);
            AddDefaultHotKey(graphParent, "ZoomOutGraphYAxisAction", UIResources.ZoomYAxisOut, UIResources.ZoomYAxisDesc,
                Key.Subtract, control: true, shift: false, isUniversalContext: false);
            AddDefaultHotKey(graphParent, "ScrollZoomedGraphLeftAction", UIResources.ZoomScrollXAxisLeft, UIResources.ZoomScrollXAxisLeftDesc,
                Key.Left, control: true, shift: true, isUniversalContext: false);
            AddDefaultHotKey(graphParent, "ScrollZoomedGraphRightAction", UIResources.ZoomScrollXAxisRight, UIResources.ZoomScrollXAxisRightDesc,
                Key.Right, control: true, shift: true, isUniversalContext: false);
            AddDefaultHotKey(graphParent, "ScrollZoomedGraphUpAction", UIResources.ZoomScrollYAxisUp, UIResources.ZoomScrollYAxisUpDesc,
                Key.Up, control: true, shift: true, isUniversalContext: false);
            AddDefaultHotKey(graphParent, "ScrollZoomedGraphDownAction", UIResources.ZoomScrollYAxisDown, UIResources.ZoomScrollYAxisDownDesc,
                Key.Down, control: true, shift: true, isUniversalContext: false);

            return graphParent;
        }

        private static HotKeyParentDataItem LoadGraphSegmentsHotKeys()
        {
            HotKeyParentDataItem segmentsParent = new HotKeyParentDataItem(GraphSegments, UIResources.KeyOptionsGraphSegments, UIResources.KeyOptionsGraphSegmentsDesc, false);

            // Segment editing actions. Several movement actions below are read-only and reuse
            // unmodified or Control arrow keys within this group.
            AddDefaultHotKey(segmentsParent, "InertSegmentAction", UIResources.AddProjectionSegment, UIResources.AddProjectionSegmentDesc,
                Key.A, control: true, shift: false, isUniversalContext: false);
            AddDefaultHotKey(segmentsParent, "OpenAddSegmentDropDownAction", UIResources.KeyOptionsOpenAddProjectionSegment, UIResources.KeyOptionsOpenAddProjectionSegmentDesc,
                Key.A, control: true, shift: true, isUniversalContext: false);
            AddDefaultHotKey(segmentsParent, "DeleteCurrentSegmentAction", UIResources.DeleteProjectionSegment, UIResources.DeleteProjectionSegmentDesc,
                Key.Delete, isReadOnly: true, control: false, shift: false, isUniversalContext: false);
            AddDefaultHotKey(segmentsParent, "OpenGraphSegmentsDropDownAction", UIResources.KeyOptionsOpenSelectedSegment, UIResources.KeyOptionsOpenSelectedSegmentDesc,
                Key.OemComma, control: true, shift: false, isUniversalContext: false);
            AddDefaultHotKey(segmentsParent, "OpenSegmentTypeDropDownAction", UIResources.KeyOptionsOpenSelectedSegmentType, UIResources.KeyOptionsOpenSelectedSegmentTypeDesc,
                Key.OemComma, control: true, shift: true, isUniversalContext: false);
            AddDefaultHotKey(segmentsParent, "ToggleWalkModeAction", UIResources.WalkMode, UIResources.WalkModeDesc,
                Key.W, control: true, shift: false, isUniversalContext: false);
            AddDefaultHotKey(segmentsParent, "ToggleBFactorModeAction", UIResources.ToggleBFactor, UIResources.ToggleBFactorDesc,
                Key.B, control: true, shift: false, isUniversalContext: false);
            AddDefaultHotKey(segmentsParent, "TruncateSegmentAtEopAction", UIResources.TruncateSegmentAtEopTitle, UIResources.TruncateSegmentAtEopDesc,
                Key.T, control: true, shift: true, isUniversalContext: false);
            AddDefaultHotKey(segmentsParent, "SelectPreviousSegmentAction", UIResources.SelectPreviousSegment, UIResources.SelectPreviousSegmentDesc,
                Key.Oem4, control: true, shift: false, isUniversalContext: false);
            AddDefaultHotKey(segmentsParent, "SelectNextSegmentAction", UIResources.SelectNextSegment, UIResources.SelectNextSegmentDesc,
                Key.Oem6, control: true, shift: false, isUniversalContext: false);

            AddDefaultHotKey(segmentsParent, "MoveSegmentUpMajorAction", UIResources.HotKeysMoveSegmentMajor, UIResources.HotKeysMoveSegmentMajorDesc,
                Key.Up, isReadOnly: true, control: false, shift: false, isUniversalContext: false);
            AddDefaultHotKey(segmentsParent, "MoveSegmentUpMinorAction", UIResources.HotKeysMoveSegmentMinor, UIResources.HotKeysMoveSegmentMinorDesc,
                Key.Up, isReadOnly: true, control: true, shift: false, isUniversalContext: false);
            AddDefaultHotKey(segmentsParent, "MoveSegmentDownMajorAction", UIResources.HotKeysMoveSegmentMajor, UIResources.HotKeysMoveSegmentMajorDesc,
                Key.Down, isReadOnly: true, control: false, shift: false, isUniversalContext: false);
            AddDefaultHotKey(segmentsParent, "MoveSegmentDownMinorAction", UIResources.HotKeysMoveSegmentMinor, UIResources.HotKeysMoveSegmentMinorDesc,
                Key.Down, isReadOnly: true, control: true, shift: false, isUniversalContext: false);
            AddDefaultHotKey(segmentsParent, "MoveSegmentRightMajorAction", UIResources.HotKeysIncreaseSegmentQfMajor, UIResources.HotKeysIncreaseSegmentQfMajorDesc,
                Key.Right, isReadOnly: true, control: false, shift: false, isUniversalContext: false);
            AddDefaultHotKey(segmentsParent, "MoveSegmentRightMinorAction", UIResources.HotKeysIncreaseSegmentQfMinor, UIResources.HotKeysIncreaseSegmentQfMinorDesc,
                Key.Right, isReadOnly: true, control: true, shift: false, isUniversalContext: false);
            AddDefaultHotKey(segmentsParent, "MoveSegmentLeftMajorAction", UIResources.HotKeysDecreaseSegmentQfMajor, UIResources.HotKeysDecreaseSegmentQfMajorDesc,
                Key.Left, isReadOnly: true, control: false, shift: false, isUniversalContext: false);
            AddDefaultHotKey(segmentsParent, "MoveSegmentLeftMinorAction", UIResources.HotKeysDecreaseSegmentQfMinor, UIResources.HotKeysDecreaseSegmentQfMinorDesc,
                Key.Left, isReadOnly: true, control: true, shift: false, isUniversalContext: false);

            // B-Factor
            AddDefaultHotKey(segmentsParent, "MoveSegmentBFactorUpAction", UIResources.HotKeysIncreaseBFactor, UIResources.HotKeysIncreaseBFactorDesc,
                Key.Up, isReadOnly: true, control: false, shift: false, isUniversalContext: false);
            AddDefaultHotKey(segmentsParent, "MoveSegmentBFactorRightAction", UIResources.HotKeysIncreaseBFactor, UIResources.HotKeysIncreaseBFactorDesc,
                Key.Right, isReadOnly: true, control: false, shift: false, isUniversalContext: false);
            AddDefaultHotKey(segmentsParent, "MoveSegmentBFactorDownAction", UIResources.HotKeysDecreaseBFactor, UIResources.HotKeysDecreaseBFactorDesc,
                Key.Down, isReadOnly: true, control: false, shift: false, isUniversalContext: false);
            AddDefaultHotKey(segmentsParent, "MoveSegmentBFactorLeftAction", UIResources.HotKeysDecreaseBFactor, UIResources.HotKeysDecreaseBFactorDesc,
                Key.Left, isReadOnly: true, control: false, shift: false, isUniversalContext: false);

            return segmentsParent;
        }

        private static HotKeyParentDataItem LoadReportsHotKeys()
        {
            // Report actions use two-key Control sequences starting with R, which differ from the
            // Control-R binding of RefreshCaseAction because the strings differ.
            HotKeyParentDataItem reportRibbonParent = new HotKeyParentDataItem(CustomizeKeysViewModel.Reports, UIResources.ReportRibbonTabTitle, UIResources.ReportsHotKeysDesc, false);

            AddDefaultHotKey(reportRibbonParent, "OpenReportsDropDownAction", UIResources.KeyOptionsOpenReports, UIResources.KeyOptionsOpenReportsDesc,
                Key.R, Key.S, control: true, shift: false, isUniversalContext: true);
            AddDefaultHotKey(reportRibbonParent, "OpenReportGroupsDropDownAction", UIResources.KeyOptionsOpenReportGroups, UIResources.KeyOptionsOpenReportGroupsDesc,
                Key.R, Key.G, control: true, shift: false, isUniversalContext: true);

            return reportRibbonParent;

        }

        #endregion
    }
}
