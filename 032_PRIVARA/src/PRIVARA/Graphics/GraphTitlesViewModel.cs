/*
 * Runs the graph-titles dialog as one shared view model. Loaded builds a filtered, sorted list of
 * title tokens for the current case, picks the default titles from that list, and loads the
 * graph's saved title record into four columns: top and bottom, each split left and right. The
 * user adds, drags, duplicates, removes, clears or resets titles through commands. Each column's
 * TitleOrder values keep a fixed parity: even for left and odd for right. On save, the columns are
 * merged back into the record's line list, marking inserts, changes and deletes, and the record is
 * written only when something differs. Loaded must run before the commands, because the choice
 * list, the defaults and the columns all depend on the graph it sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Constants;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Resources.Properties;
using PRIVARA.UiCore;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using static PRIVARA.Common.RecordStatus;
using static PRIVARA.Constants.LogLevelEnum;
using static PRIVARA.Constants.LogSubsysEnum;
using static PRIVARA.Graphics.Properties.Resources;

namespace PRIVARA.Graphics {
    /// <summary>
    /// Also serves as IDataErrorInfo for its view. Reading the indexer clears the stored error for
    /// that column, so only errors added in between are counted by GetErrorCount.
    /// </summary>
    public class GraphTitlesViewModel : NotifiableDataViewModel, IDataErrorInfo {
        #region Constants, Singleton Members and DAL Layouts

        /// <summary>
        /// Lock object used only while the singleton instance is first created.
        /// </summary>
        private static readonly object StopLock = new object();

        /// <summary>
        /// Pairs a titles configuration value with the label shown for it; Loaded builds the four
        /// entries of TitlesConfigList from these.
        /// </summary>
        public class ConfigLayout {
            public TitlesConfigEnum Config { get; set; }
            public string Label { get; set; }
        }

        /// <summary>
        /// Orders choice tokens by GroupLabel, then by TokenLabel, both ordinal and so
        /// case-sensitive. For example ("A","Z") sorts before ("B","A"), and within group "A" the
        /// token "Y" comes before "b".
        /// </summary>
        private class TitleLineComparer : IComparer<TitleLineCl>
        {
            public int Compare(TitleLineCl x, TitleLineCl y)
            {
                int groupCompare = String.CompareOrdinal(x.GroupLabel, y.GroupLabel);
                if (groupCompare == 0) {
                    groupCompare = String.CompareOrdinal(x.TokenLabel, y.TokenLabel);
                }
                return groupCompare;
            }
        }

        /// <summary>
        /// TitleId of the sentinel line that CopyTitleList saves when every title was cleared;
        /// LoadTitles stops when it finds this value, leaving all four columns empty.
        /// </summary>
        public const int ShowNoTitlesIdentifier = 9200;

        #endregion

        #region Private properties

        /// <summary>
        /// Marked volatile so the unlocked null check in Instance sees a fully constructed object
        /// written by another thread.
        /// </summary>
        private static volatile GraphTitlesViewModel _vm;

        /// <summary>
        /// Token choices for the case in _choiceListBuiltforCaseId; BuildChoiceList reuses the list
        /// until the case id changes or the list is empty.
        /// </summary>
        private SortableObservableCollection<TitleLineCl> _choiceList;
        private int _choiceListBuiltforCaseId;

        private string _filterstring;
        private bool _expanded;
        private string _titlesTopFreeText;
        private string _titlesBottomFreeText;
        private bool _bottomFreeTextIsVisible;
        private bool _topFreeTextIsVisible;
        private GraphViewModel _currentGraph;
        private bool _showTitles;
        private TitlesConfigEnum _titlesConfig;

        /// <summary>
        /// Maps a column name to its error text; each entry adds one to GetErrorCount and so blocks
        /// CanSave.
        /// </summary>
        private readonly Dictionary<string, string> UIErrorList = new Dictionary<string, string>(20);

        /// <summary>
        /// Default titles with their section and side, rebuilt by GetDefaults on each Loaded and
        /// applied in order by SetToDefaults.
        /// </summary>
        private List<(TitleLineCl title, TitlesLocationEnum titleLocation, bool isLeft)> _defaultItems;

        #endregion

        #region Singleton

        /// <summary>
        /// Double-checked creation: the second null test inside the lock stops two threads that
        /// both passed the first test from each building an instance.
        /// </summary>
        public static GraphTitlesViewModel Instance { get {
                if (null == _vm) {
                    lock (StopLock) {
                        if (null == _vm) {  // if someone didnt beat me to it
                            _vm = new GraphTitlesViewModel();
                        }
                    }
                }
                return _vm;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Private, so Instance is the only way to get the view model. Save and SaveAndClose are
        /// gated by CanSave; each delete command is enabled only while its section holds titles.
        /// </summary>
        private GraphTitlesViewModel() {
            TopLeftTitles = new ObservableCollection<GraphTitleLinesCl>();
            TopRightTitles = new ObservableCollection<GraphTitleLinesCl>();
            BottomLeftTitles = new ObservableCollection<GraphTitleLinesCl>();
            BottomRightTitles = new ObservableCollection<GraphTitleLinesCl>();
            CancelCommand = new DelegateCommand(CancelChanges);
            SaveCommand = new DelegateCommand(Save, CanSave);
            SaveAndCloseCommand = new DelegateCommand(SaveAndClose, CanSave);
            ToggleShowTitlesCommand = new DelegateCommand(ToggleShowTitles);
            DefaultsCommand = new DelegateCommand(SetToDefaults);
            DeleteTopTitlesCommand = new DelegateCommand(DeleteTopTitles,CanDeleteTopTitles);
            DeleteBottomTitlesCommand = new DelegateCommand(DeleteBottomTitles, CanDeleteBottomTitles);
            RemoveTitleCommand = new DelegateCommand<GraphTitleLinesCl>(RemoveTitle);
            DropTitlesCommand = new DelegateCommand<DropCommandParameterNew>(AddOrMoveDraggedTitle);
        }

        #endregion

        #region Public Properties

        public ICommand SaveCommand { get; }

        public ICommand SaveAndCloseCommand { get; }

        public ICommand CancelCommand { get; }

        public ICommand ToggleShowTitlesCommand{ get; }

        public ICommand DefaultsCommand { get; }

        public DelegateCommand DeleteTopTitlesCommand { get; }

        public DelegateCommand DeleteBottomTitlesCommand { get; }

        public ICommand RemoveTitleCommand { get; }

        public ICommand DropTitlesCommand { get; }

        /// <summary>
        /// Falls back to GraphManager.ActiveGraph while no graph has been set; setting null
        /// restores that fallback.
        /// </summary>
        public GraphViewModel CurrentGraph {
            get => _currentGraph ?? GraphManager.ActiveGraph;
            set {
                _currentGraph = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Changing the configuration also re-raises BottomTitlesEnabled, which is true only for
        /// the Regular configuration.
        /// </summary>
        public TitlesConfigEnum TitlesConfig {
            get => _titlesConfig;
            set {
                if (_titlesConfig == value) { return; }

                _titlesConfig = value;
                OnPropertyChanged();
                RaisePropertyChanged(nameof(BottomTitlesEnabled));
            }
        }

        public bool BottomTitlesEnabled => TitlesConfig == TitlesConfigEnum.Regular;

        public ObservableCollection<ConfigLayout> TitlesConfigList { get; set; }

        /// <summary>
        /// Writes the value through to the current user model and refreshes the dialog background
        /// only when the model differs. When Loaded copies the model's own value back in, nothing
        /// is repainted.
        /// </summary>
        public bool ShowTitles
        {
            get => _showTitles;
            set
            {
                if (_showTitles == value) { return; }
                _showTitles = value;
                OnPropertyChanged();
                // The label property is raised after the model update so the toggle text matches
                // the new state.
                if (GraphManager.CurrentUserModel.ShowGraphTitles != _showTitles)
                {
                    GraphManager.CurrentUserModel.ShowGraphTitles = _showTitles;
                    UpdateDialogBackground();
                }

                RaisePropertyChanged(nameof(ShowTitlesLabel));
            }
        }

        public string ShowTitlesLabel => ShowTitles ? "Hide Titles" : "Show Titles";

        public string TitlesTopFreeText 
        {
            get => _titlesTopFreeText;
            set
            {
                _titlesTopFreeText = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ShowTopFreeTextMessage));
            }
        }

        /// <summary>
        /// True when the top free-text row is shown but holds nothing but white space; both the
        /// text setter and the visibility setter raise it because it depends on both.
        /// </summary>
        public bool ShowTopFreeTextMessage => TopFreeTextIsVisible && string.IsNullOrWhiteSpace(TitlesTopFreeText);

        public bool TopFreeTextIsVisible 
        {
            get => _topFreeTextIsVisible;
            set
            {
                _topFreeTextIsVisible = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ShowTopFreeTextMessage));
            }
        }

        public string TitlesBottomFreeText 
        {
            get => _titlesBottomFreeText;
            set
            {
                _titlesBottomFreeText = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ShowBottomFreeTextMessage));
            }
        }

        /// <summary>
        /// Same rule as the top message, applied to the bottom free text and its visibility.
        /// </summary>
        public bool ShowBottomFreeTextMessage => BottomFreeTextIsVisible && string.IsNullOrWhiteSpace(TitlesBottomFreeText);

        public bool BottomFreeTextIsVisible 
        {
            get => _bottomFreeTextIsVisible;
            set
            {
                _bottomFreeTextIsVisible = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ShowBottomFreeTextMessage));
            }
        }

        public ObservableCollection<GraphTitleLinesCl> TopLeftTitles { get; }

        public ObservableCollection<GraphTitleLinesCl> TopRightTitles { get; }

        public ObservableCollection<GraphTitleLinesCl> BottomLeftTitles { get; }

        public ObservableCollection<GraphTitleLinesCl> BottomRightTitles { get; }

        /// <summary>
        /// Null until BuildChoiceList has created the choice list, so callers check for null before
        /// refreshing it or setting its filter.
        /// </summary>
        public ListCollectionView ChoiceListView {
            get {
                if (null != _choiceList) {
                    if (null != _choiceList.CollectionView) {
                        return _choiceList.CollectionView;
                    }
                }
                return null;
            }
        }

        public bool Expanded { 
            get => _expanded;
            set 
            { 
                _expanded = value; 
                OnPropertyChanged(); 
            } 
        }

        /// <summary>
        /// The old value is kept before it is overwritten so ExpandItemsOnSearch can tell whether
        /// the search moved between empty and non-empty.
        /// </summary>
        public string FilterString {
            get => _filterstring;
            set {
                var old = _filterstring;
                _filterstring = value;
                OnPropertyChanged();
                if (null != ChoiceListView) {
                    // Refresh re-runs TokenFilter against the new string over every token.
                    ChoiceListView.Refresh();
                }
                ExpandItemsOnSearch(_filterstring, old);
            }
        }

        /// <summary>
        /// With a callback set, the first argument says whether to expand, and the second is true
        /// only when the search crosses between blank and non-blank. Examples: "" to "a" gives
        /// (true, true); "a" to "" gives (false, true); "a" to "ab" gives (true, false); blank to
        /// blank makes no call. Without a callback, Expanded follows the new text, using
        /// IsNullOrEmpty, so a string of spaces still expands.
        /// </summary>
        private void ExpandItemsOnSearch(string newSearch, string oldSearch)
        {
            if (null != ExpandCollapseChoices) {
                var newSearchNotBlank = !string.IsNullOrWhiteSpace(newSearch);
                var oldSearchNotBlank = !string.IsNullOrWhiteSpace(oldSearch);
                var newStartingSearch = (newSearchNotBlank && !oldSearchNotBlank);
                var newClearingSearch = (!newSearchNotBlank && oldSearchNotBlank);
                var continuingSearch = (newSearchNotBlank && oldSearchNotBlank);

                //focus is based on the combination of the new and old search strings going to/from empty
                if (newClearingSearch) {
                    ExpandCollapseChoices(false, true);
                } else if (newStartingSearch) {
                    ExpandCollapseChoices(true, true);
                } else if (continuingSearch) {
                    ExpandCollapseChoices(true, false);
                }
                
            } else {
                Expanded = !string.IsNullOrEmpty(newSearch);
            }
        }
        

        /// <summary>
        /// Accepts only TitleLineCl items. An empty filter accepts all of them; otherwise an item
        /// matches when its token or group label contains the filter, both upper-cased. For
        /// example, filter "ab" matches token "Tab" or group "LABELS".
        /// </summary>
        private bool TokenFilter(object item) {
            if (!(item is TitleLineCl token)) { return false; }
            if (string.IsNullOrEmpty(_filterstring)) { return true; }
            if (token.TokenLabel.ToUpper().Contains(_filterstring.ToUpper())) { return true; }
            if (token.GroupLabel.ToUpper().Contains(_filterstring.ToUpper())) { return true; }
            return false;
        }
        
        
        /// <summary>
        /// Set by the view. It is invoked after AddTitle or a drop with the title that was placed
        /// and the column it went into.
        /// </summary>
        public Action<GraphTitleLinesCl, ObservableCollection<GraphTitleLinesCl>> SelectAction { get; set; }

        /// <summary>
        /// Set by the view; called by ExpandItemsOnSearch with the expand flag and the crossing
        /// flag.
        /// </summary>
        public Action<bool, bool> ExpandCollapseChoices { get; set; }

        /// <summary>
        /// Read when the drop happens, so holding Ctrl at release time decides between a move and a
        /// duplicate.
        /// </summary>
        private bool ControlKeyDown => (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;

        #endregion

        #region Public Methods

        /// <summary>
        /// Does nothing unless the graph, the active graph and the current user model all exist; in
        /// that case no earlier state is reset. The order matters: CurrentGraph must be set before
        /// BuildChoiceList reads its case id, GetDefaults needs the built choice list, and
        /// EnableDisableFreeText needs the loaded columns.
        /// </summary>
        public void Loaded(GraphViewModel graph) {

            if (graph is null || GraphManager.ActiveGraph is null || GraphManager.CurrentUserModel is null) { 
                return;
            }

            CurrentGraph = graph;

            BuildChoiceList();

            GetDefaults();

            BuildTitlesLists();

            EnableDisableFreeText();

            // Set filter
            _filterstring = "";

            // Populate the Filter control so that is sets the filter predicate
            if (null != ChoiceListView) {
                // The filter field was set directly above to skip the setter's refresh and expand
                // handling. DeferRefresh makes assigning the predicate cost a single refresh when
                // the block ends.
                using (ChoiceListView.DeferRefresh()) {
                    ChoiceListView.Filter = TokenFilter;
                }
                OnPropertyChanged(nameof(ChoiceListView));
            }

            // Rebuilt on every Loaded. The labels come from the resource strings and the order
            // sets the order of the radio buttons.
            TitlesConfigList = new ObservableCollection<ConfigLayout>
            {
                new ConfigLayout{Config = TitlesConfigEnum.Segment,Label = UIResources.GraphTitles_SegmentRadio},
                new ConfigLayout{Config = TitlesConfigEnum.AsOf,Label = UIResources.GraphTitles_CaseEffectiveDateRadio},
                new ConfigLayout{Config = TitlesConfigEnum.Qualifier,Label = UIResources.GraphTitles_QualifiersRadio},
                new ConfigLayout{Config = TitlesConfigEnum.Regular,Label = UIResources.GraphTitles_NormalLabelsRadio}
            };

            // Pulls the saved preference into the dialog; the setter does not write back, because
            // the model already holds this value.
            ShowTitles = GraphManager.CurrentUserModel.ShowGraphTitles;

            /// <summary>Setting expanded scrolls to the top of the list and
            /// eliminates the issue with the scroll bar not resetting when
            /// tuning the dialog off and back on.
            /// </summary>
            Expanded = false;
            // These raises refresh bindings whose backing fields were set without notification,
            // such as the filter text cleared above.
            OnPropertyChanged(nameof(FilterString));
            OnPropertyChanged(nameof(TitlesConfigList));
            OnPropertyChanged("WindowTitle");
            OnPropertyChanged(nameof(ShowTitles));
            OnPropertyChanged(nameof(TitlesConfig));
        }

        private void EnableDisableFreeText()
        {
            //free text visibility
            bool showTopFreeText = false;
            // The top row shows when either top column holds a free-text title, and the bottom row
            // likewise for the bottom columns. Both values are assigned through the properties so
            // their message flags update too.
            bool showBottomFreeText = false;
            for (var i = 0; i < 6; i++)
            {
                if (TopLeftTitles.Any(x => x.IsFreeText))
                {
                    showTopFreeText = true;
                }
                if (TopRightTitles.Any(x => x.IsFreeText))
                {
                    showTopFreeText = true;
                }
                if (BottomLeftTitles.Any(x => x.IsFreeText))
                {
                    showBottomFreeText = true;
                }
                if (BottomRightTitles.Any(x => x.IsFreeText))
                {
                    showBottomFreeText = true;
                }
            }
            TopFreeTextIsVisible = showTopFreeText;
            BottomFreeTextIsVisible = showBottomFreeText;
        }

        /// <summary>
        /// Both free texts are emptied before loading, so a graph with no saved record, or a failed
        /// load, shows blank text rather than the previous graph's.
        /// </summary>
        private void BuildTitlesLists() {
            TopLeftTitles.Clear();
            TopRightTitles.Clear();
            BottomLeftTitles.Clear();
            BottomRightTitles.Clear();
            TitlesTopFreeText = string.Empty;
            TitlesBottomFreeText = string.Empty;

            LoadTitles();
        }

        /// <summary>
        /// Builds a fresh record for a graph that has no saved titles. GraphTitleId -1 and status
        /// Insert mark it as new, with the Regular configuration, a 12.0 Arial black font, empty
        /// free texts and a line list created with capacity 12.
        /// </summary>
        private void CreateGraphTitleStruc(int graphId, out GraphTitleStruc defs) {
            defs = new GraphTitleStruc
            {
                titleLines = new phdBaseListCl<GraphTitleLinesStruc>(12),
                FontColor = Colors.Black,
                FonstSize = 12.0,
                FontFamily = "Arial",
                GraphId = graphId,
                GraphTitleId = -1,
                Status = Insert,
                TitleType = 0,
                TitlesConfig = (int)TitlesConfigEnum.Regular,
                TitlesTopFreeText = string.Empty,
                TitlesBottomFreeText = string.Empty
            };
        }

        /// <summary>
        /// Reads the saved record; if none exists, the cleared columns stay empty. Lines are sorted
        /// by location and then order, so each column receives its lines in TitleOrder sequence.
        /// For example, top orders 0, 1, 4 send 0 and 4 to the left and 1 to the right;
        /// ReorderTitles then renumbers the left column to 0, 2.
        /// </summary>
        private void LoadTitles() {
            if (null == CurrentGraph) { return; }

            try {
                var tlg = CurrentGraph.GraphData.GetGraphTitles();

                // A missing record leaves TitlesConfig at its previous value, since nothing below
                // runs.
                if(!tlg.HasValue)
                    return;

                // gts is a struct copy, so sorting through ref reorders only this copy's line
                // list.
                var gts = tlg.Value;
                
                SortTitles(ref gts);

                // The configuration is taken from the TitlesConfig the record holds.
                TitlesConfig = (TitlesConfigEnum)gts.TitlesConfig;

                //free text
                TitlesTopFreeText = gts.TitlesTopFreeText == "''" || gts.TitlesTopFreeText == "'" || string.IsNullOrEmpty(gts.TitlesTopFreeText) ? string.Empty : gts.TitlesTopFreeText;
                // The one-quote and two-quote values are read as empty, the same as null or "".
                TitlesBottomFreeText = gts.TitlesBottomFreeText == "''" || gts.TitlesBottomFreeText == "'" || string.IsNullOrEmpty(gts.TitlesBottomFreeText) ? string.Empty : gts.TitlesBottomFreeText;

                //check for "no titles" marker
                if (gts.titleLines.Any(t => t.TitleId == ShowNoTitlesIdentifier)) {
                    // The configuration and free texts above are still applied when the sentinel
                    // line is present.
                    return;
                }

                foreach (var titleLine in gts.titleLines) {
                    // Lines already marked Delete and lines with no label never reach the columns.
                    if (titleLine.Status == Delete) { continue; }
                    var tl = (GraphTitleLinesCl)titleLine;
                    if (string.IsNullOrEmpty(tl.TitleLabel)) { continue; }

                    // Gives each row's delete button the shared command, which routes to
                    // RemoveTitle.
                    tl.DeleteTitleCommand = RemoveTitleCommand;
                    if (titleLine.TitleLocation == (byte)TitlesLocationEnum.TopTitles)
                    {
                        // An even TitleOrder puts the line in the left column and an odd one in
                        // the right.
                        if(titleLine.TitleOrder%2==0)
                            TopLeftTitles.Add(tl);
                        else
                            TopRightTitles.Add(tl);
                    }
                    else
                    {
                        if (titleLine.TitleOrder % 2 == 0)
                            BottomLeftTitles.Add(tl);
                        else
                            BottomRightTitles.Add(tl);
                    }
                }

                // Renumbering makes each column's orders run 0,2,4… on the left and 1,3,5… on the
                // right with no gaps.
                ReorderTitles(TopLeftTitles, true);
                ReorderTitles(TopRightTitles, false);
                ReorderTitles(BottomLeftTitles, true);
                ReorderTitles(BottomRightTitles, false);
            }
            catch (Exception ex) {
                // Errors are only logged, so any columns filled before the failure stay as they
                // are.
                LogCl.Instance.GraphLogError(ex);
            }
        }

        /// <summary>
        /// Rebuilds the line list in place in location-then-order sequence. The struct is passed by
        /// ref so the caller's copy holds the new order.
        /// </summary>
        private void SortTitles(ref GraphTitleStruc graphTitles)
        {
            var orderedList = graphTitles.titleLines.OrderBy(t=>t.TitleLocation).ThenBy(t=>t.TitleOrder).ToList();
            graphTitles.titleLines.Clear();
            foreach (var title in orderedList)
            {
                graphTitles.titleLines.Add(title);
            }
        }

        /// <summary>
        /// A negative dalIdx makes a blank line through EmptyTitleLine, which consumes and
        /// decrements nextLineId; any other value reuses that record line. The new row goes left
        /// for an even order and right for an odd one, in the section given by location.
        /// </summary>
        private void AddTitleLine(GraphTitleStruc tl, int dalIdx, TitlesLocationEnum location, int titleOrder, ref int nextLineId) {
            GraphTitleLinesStruc gts;
            if (dalIdx < 0) {
                EmptyTitleLine(out gts, tl.GraphTitleId, ref nextLineId, location, titleOrder);
            } else {
                gts = tl.titleLines[dalIdx];
            }

            var titleLine = (GraphTitleLinesCl)gts;
            titleLine.DeleteTitleCommand = RemoveTitleCommand;

            if (titleOrder % 2 == 0)
            {
                if (location == TitlesLocationEnum.TopTitles)
                    TopLeftTitles.Add(titleLine);
                else
                    BottomLeftTitles.Add(titleLine);
            }
            else
            {
                if (location == TitlesLocationEnum.TopTitles)
                    TopRightTitles.Add(titleLine);
                else
                    BottomRightTitles.Add(titleLine);
            }
        }

        /// <summary>
        /// Builds a placeholder line marked Insert with TitleId 0, which RemoveBlankLines would
        /// drop on save. Lowering nextLineId gives each call a distinct id; starting from -1,
        /// successive calls get -1, then -2.
        /// </summary>
        private void EmptyTitleLine(out GraphTitleLinesStruc gts, int graphTitleId, ref int nextLineId, TitlesLocationEnum location, int titleOrder) {
            gts = new GraphTitleLinesStruc {
                CorpIdCodeId = 0,
                GraphTitleId = graphTitleId,
                GraphTitleLinesId = nextLineId,
                Status = Insert,
                TitleCategory = (int)TitlesCategoryEnum.Regular,
                TitleId = 0,
                TitleLabelFlag = false,
                TitleLocation = (byte)location,
                TitleOrder = (byte)titleOrder
            };
            nextLineId--;
        }

        /// <summary>
        /// Determines if there are UI errors
        /// </summary>
        /// <returns></returns>
        private bool CanSave() {
            // Counts title-level errors plus the entries in UIErrorList; any error disables both
            // save commands.
            return GetErrorCount() <= 0;
        }

        /// <summary>
        /// The graph's global titles are updated and the graph is rebuilt only when SaveToDal
        /// succeeds. Because SaveToDal also returns true when nothing changed, the rebuild runs
        /// after every save that did not fail.
        /// </summary>
        private void Save() {
            if (null == CurrentGraph) { return; }
            if (SaveToDal()) {
                CurrentGraph.CaseData.UpdateGlobalTitles();
                CurrentGraph.MakeDirty();
                CurrentGraph.RebuildIfDirty();
            }
        }

        /// <summary>
        /// Closes the dialog even when the save failed and its error was only logged.
        /// </summary>
        private void SaveAndClose() {
            Save();
            Close(true);
        }

        /// <summary>
        /// Closes without writing; the edited columns stay in this shared instance until the next
        /// Loaded reloads them.
        /// </summary>
        private void CancelChanges() {
            Close(false);
        }

        /// <summary>
        /// Picks the first column with fewer than three titles, in the order top-left, top-right,
        /// bottom-left, bottom-right. When all four already hold three or more, the starting values
        /// send the title to the top-left column anyway.
        /// </summary>
        public void TryAddTitle(TitleLineCl title)
        {
            if (title == null)
                return;

            TitlesLocationEnum titleSection = TitlesLocationEnum.TopTitles;
            bool colOnLeft = true;
            const int maxTitlesInCol = 3;
            if (TopLeftTitles.Count < maxTitlesInCol)
            {
                titleSection = TitlesLocationEnum.TopTitles;
                colOnLeft = true;
            }
            else if (TopRightTitles.Count < maxTitlesInCol)
            {
                titleSection = TitlesLocationEnum.TopTitles;
                colOnLeft = false;
            }
            else if (BottomLeftTitles.Count < maxTitlesInCol)
            {
                titleSection = TitlesLocationEnum.BottomTitles;
                colOnLeft = true;
            }
            else if (BottomRightTitles.Count < maxTitlesInCol)
            {
                titleSection = TitlesLocationEnum.BottomTitles;
                colOnLeft = false;
            }

            AddTitle(title, titleSection, colOnLeft);
        }

        /// <summary>
        /// Appends the converted title to the chosen column. ReorderTitles then gives it the
        /// TitleOrder whose parity matches the side, and TitleChanged and SelectAction run after
        /// the order is final.
        /// </summary>
        public void AddTitle(TitleLineCl title, TitlesLocationEnum location, bool onLeft) {
            if (title == null) {
                return;
            }
            var whichList = GetTitlesList(location, onLeft);
            var tl = (GraphTitleLinesCl)title;
            tl.DeleteTitleCommand = RemoveTitleCommand;
            tl.TitleLocation = (byte)location;

            whichList.Add(tl);
            ReorderTitles(whichList, onLeft);
            tl.TitleChanged();
            SelectAction?.Invoke(tl, whichList);
        }

        /// <summary>
        /// Handles drops from the choice list and from the title grids. Only the first item of a
        /// dropped list is used. A TitleLineCl from the choice list is converted and has no source
        /// column; a GraphTitleLinesCl is looked up in the four columns for its source index.
        /// </summary>
        private void AddOrMoveDraggedTitle(DropCommandParameterNew parameter) {

            if(parameter == null || parameter.Data == null || parameter.TargetObject==null)
                return;

            try
            {
                object firstDataObject = null;
                
                if(parameter.Data is IList)
                {
                    var dropItemsList = (IList)parameter.Data;
                    if (dropItemsList.Count > 0)
                    {
                        firstDataObject = dropItemsList[0];
                    }
                }
                else
                {
                    firstDataObject = parameter.Data;
                }

                GraphTitleLinesCl draggedTitle = null;

                int dragItemIdx = -1;
                bool? isDragItemLeft = null;
                TitlesLocationEnum? dragItemTitleLocation = null;
                ObservableCollection<GraphTitleLinesCl> dragItemTitlesList = null;

                if (firstDataObject is TitleLineCl tl)
                {
                    draggedTitle = (GraphTitleLinesCl)tl;
                }
                else if (firstDataObject is GraphTitleLinesCl)
                {
                    draggedTitle = (GraphTitleLinesCl)firstDataObject;
                    dragItemIdx = GetTitleInfo(draggedTitle,out dragItemTitleLocation,out isDragItemLeft,out dragItemTitlesList);
                }

                // Any other kind of dragged data ends the drop without change.
                if (draggedTitle == null)
                {
                    return;
                }

                int dropItemIdx = -1;
                bool? isDropItemLeft = null;
                TitlesLocationEnum? dropItemTitleLocation = null;
                ObservableCollection<GraphTitleLinesCl> dropItemTitlesList = null;

                // Dropping a title onto itself changes nothing.
                if (parameter.TargetObject is GraphTitleLinesCl dropTitle)
                {
                    if (dropTitle == draggedTitle)
                    {
                        return;
                    }
                    dropItemIdx = GetTitleInfo(dropTitle, out dropItemTitleLocation, out isDropItemLeft, out dropItemTitlesList);
                }
                else if (parameter.TargetObject == this && parameter.Arguments is XamDataGrid grid)
                {
                    //this handles the case where the command is executed by dropping onto an empty xamDataGrid
                    dropItemTitlesList = ((DataPresenterBase)grid).DataSource as ObservableCollection<GraphTitleLinesCl >;
                    // A drop on an empty grid passes the view model as the target and the grid as
                    // the argument. The grid's data source is matched to a column, and the index
                    // is set to one past the end.
                    if (dropItemTitlesList == TopLeftTitles)
                    {
                        isDropItemLeft = true;
                        dropItemTitleLocation = TitlesLocationEnum.TopTitles;
                        dropItemIdx = dropItemTitlesList.Count;
                    }
                    else if (dropItemTitlesList == TopRightTitles)
                    {
                        isDropItemLeft = false;
                        dropItemTitleLocation = TitlesLocationEnum.TopTitles;
                        dropItemIdx = dropItemTitlesList.Count;
                    }
                    else if (dropItemTitlesList == BottomLeftTitles)
                    {
                        isDropItemLeft = true;
                        dropItemTitleLocation = TitlesLocationEnum.BottomTitles;
                        dropItemIdx = dropItemTitlesList.Count;
                    }
                    else if (dropItemTitlesList == BottomRightTitles)
                    {
                        isDropItemLeft = false;
                        dropItemTitleLocation = TitlesLocationEnum.BottomTitles;
                        dropItemIdx = dropItemTitlesList.Count;
                    }
                }

                // A target that is neither a title row nor a known column grid ends the drop here.
                if (dropItemTitlesList == null || isDropItemLeft == null || dropItemTitleLocation == null || dropItemIdx < 0)
                {
                    return;
                }

                bool isMove = false;
                if (dragItemTitlesList != null) 
                {
                    if (dragItemTitlesList == dropItemTitlesList)
                    {
                        // In the same column, dropping onto the item itself or onto the next item
                        // leaves the order unchanged. For example, dragging index 0 onto index 1
                        // returns.
                        if (dragItemIdx == dropItemIdx || dragItemIdx + 1 == dropItemIdx)
                        {
                            //no change, just return
                            return;
                        }
                    
                        //The target drop item may be blank filler and ObservableCollection.Move doesn't seem to let us drop on a dummy item so we have to adjust for it.
                        //Drop should be on the last item but we are forcing it
                        if (dropItemIdx >= dropItemTitlesList.Count)
                        {
                            // Move cannot target the end position, so an end drop is clamped to
                            // the last index. For example, moving index 0 in a three-item column
                            // to position 3 becomes Move(0, 2).
                            dropItemIdx = dropItemTitlesList.Count - 1;
                        }

                        dropItemTitlesList.Move(dragItemIdx, dropItemIdx);
                        isMove = true;
                    }
                    //if this item is being moved then we just re-order that titles list. We don't want to move it because we just want to update the
                    //drop-on titles list since we are replacing one item in that collection with the newly provided item.
                    else
                    {
                        // Across columns, Ctrl leaves the source column untouched and round-trips
                        // the title through GraphTitleLinesStruc before it is placed in the target
                        // column. Without Ctrl, the title is removed from its source and that
                        // column is renumbered.
                        if (ControlKeyDown)
                        {
                            //Holding control key while dropping will leave
                            //the item in the current list as i.e. duplicate
                            draggedTitle = (GraphTitleLinesCl)(GraphTitleLinesStruc)draggedTitle;
                        }
                        else
                        {
                            dragItemTitlesList.Remove(draggedTitle);
                            ReorderTitles(dragItemTitlesList, isDragItemLeft.Value);
                        }
                    }
                }

                if (!isMove)
                {
                    // Titles coming from the choice list or from another column get the delete
                    // command here; a move within one column already has it.
                    draggedTitle.DeleteTitleCommand = RemoveTitleCommand;

                    //The target drop item may be blank filler and ObservableCollection.Move doesn't seem to let us drop on a dummy item so we have to adjust for it.
                    //Drop should be on the last item but we are forcing it
                    if (dropItemIdx >= dropItemTitlesList.Count)
                    {
                        // For an end drop, the first row with an empty label is reused, if there
                        // is one.
                        for (var i = 0; i < dropItemTitlesList.Count; i++)
                        {
                            if (string.IsNullOrEmpty(dropItemTitlesList[i].TitleLabel))
                            {
                                dropItemIdx = i;
                                break;
                            }
                        }
                    }

                    //no pre-existing dummy titles, add to the end
                    if (dropItemIdx >= dropItemTitlesList.Count)
                    {
                        // With no blank row to reuse, the title is appended. Otherwise the row at
                        // the drop index is replaced: dropping C onto B in column [A, B] gives [A,
                        // C].
                        dropItemTitlesList.Add(draggedTitle);
                    }
                    //replace item marked with the drop location
                    else
                    {
                        dropItemTitlesList.RemoveAt(dropItemIdx);
                        dropItemTitlesList.Insert(dropItemIdx, draggedTitle);
                    }
                }
                
                //make sure drop destination location always matches the target location that it was dropped upon
                draggedTitle.TitleLocation = (byte)dropItemTitleLocation.Value;
                
                // The location was set to the target section just above. Renumbering then sets the
                // parity to the target side, and only after that are TitleChanged and SelectAction
                // run.
                ReorderTitles(dropItemTitlesList, isDropItemLeft.Value);
                draggedTitle.TitleChanged();
                SelectAction?.Invoke(draggedTitle, dropItemTitlesList);
            }
            catch (Exception ex)
            {
                // A failure partway through is only logged, so the columns can be left partly
                // changed.
                LogCl.Instance.GraphLogError(ex);
            }
        }

        /// <summary>
        /// Searches the columns in the order top-left, top-right, bottom-left, bottom-right and
        /// reports the first match. When the title is in none of them, it returns -1 and sets all
        /// three outputs to null.
        /// </summary>
        private int GetTitleInfo(GraphTitleLinesCl title, out TitlesLocationEnum? titleLocation, out bool? isLeft, out ObservableCollection<GraphTitleLinesCl> titlesList)
        { 
            int idx = TopLeftTitles.IndexOf(title);
            if (idx >= 0)
            {
                isLeft = true;
                titleLocation = TitlesLocationEnum.TopTitles;
                titlesList = TopLeftTitles;
                return idx;
            }

            idx = TopRightTitles.IndexOf(title);
            if (idx >= 0)
            {
                isLeft = false;
                titleLocation = TitlesLocationEnum.TopTitles;
                titlesList = TopRightTitles;
                return idx;
            }

            idx = BottomLeftTitles.IndexOf(title);
            if (idx >= 0)
            {
                isLeft = true;
                titleLocation = TitlesLocationEnum.BottomTitles;
                titlesList = BottomLeftTitles;
                return idx;
            }

            idx = BottomRightTitles.IndexOf(title);
            if (idx >= 0)
            {
                isLeft = false;
                titleLocation = TitlesLocationEnum.BottomTitles;
                titlesList = BottomRightTitles;
                return idx;
            }

            isLeft = null;
            titleLocation = null;
            titlesList = null;
            return -1;
        }

        /// <summary>
        /// Merges the dialog state into the saved record, or into a new record when none exists.
        /// Returns false only when an exception is caught and logged; a save with nothing to write
        /// still returns true.
        /// </summary>
        public bool SaveToDal() {
            
            try {
                var tlNullable = CurrentGraph.GraphData.GetGraphTitles();

                GraphTitleStruc tl;
                if (!tlNullable.HasValue) {
                    CreateGraphTitleStruc(CurrentGraph.GraphId, out tl);
                } else {
                    tl = tlNullable.Value;
                }
                    
                tl.GraphId = CurrentGraph.GraphId;
                // Free text is kept only while its row is visible, and it is trimmed; a hidden row
                // saves an empty string.
                var topText = TopFreeTextIsVisible && TitlesTopFreeText!=null ? TitlesTopFreeText.Trim() : String.Empty;
                var bottomText = BottomFreeTextIsVisible && TitlesBottomFreeText!=null ? TitlesBottomFreeText.Trim() : string.Empty;
                // Compared before the new values are assigned, so a change to the configuration or
                // to either free text forces a write even when no line changed.
                var headerChanged = tl.TitlesConfig != (int)TitlesConfig || tl.TitlesTopFreeText != topText || tl.TitlesBottomFreeText != bottomText;
                tl.TitlesConfig = (int)TitlesConfig;
                tl.TitlesTopFreeText = topText;
                tl.TitlesBottomFreeText = bottomText;

                //The titles record is still here because we need to know
                //what lines already existed so that we can tell if 
                //we are going to delete one. If we didnt have it then
                //a deletion would look like an insertion

                if (tl.Status != Insert) {
                    // A new record keeps Insert, and an existing one becomes Change. The record is
                    // reused rather than rebuilt so CopyTitleList can see which lines already
                    // existed.
                    tl.Status = Change;
                }
                
                // Remove any blank lines
                RemoveBlankLines(TopLeftTitles);
                // Rows with TitleId 0 or below are removed from the columns before the merge, so
                // they are never written and their record lines count as deleted.
                RemoveBlankLines(TopRightTitles);
                RemoveBlankLines(BottomLeftTitles);
                RemoveBlankLines(BottomRightTitles);

                // The graph is marked dirty only when the merge or the configuration and free text report a change.
                var titlesChanged = CopyTitleList(tl.titleLines, tl.GraphTitleId);
                if (titlesChanged || headerChanged) {
                    CurrentGraph.GraphData.SaveGraphTitles(tl);
                    GraphManager.IsDirty = true;
                }
            }
            catch (Exception ex) {
                LogCl.Instance.GraphLogError(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift rows that have not been checked yet. Removed
        /// rows lose their delete command first.
        /// </summary>
        private void RemoveBlankLines(ObservableCollection<GraphTitleLinesCl> tl) {
            for (var i = tl.Count - 1; i >= 0; i--) {
                if (tl[i].TitleId <= 0) {
                    tl[i].DeleteTitleCommand = null;
                    tl.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Merges the four columns into the record's lines and reports whether anything changed.
        /// Titles whose saved id is in the record are matched by id. Unmatched record lines get a
        /// second match on code id, category and title id, and are removed when both matches fail.
        /// Titles still left over are added with ids -1, -2 and so on.
        /// </summary>
        private bool CopyTitleList(phdBaseListCl<GraphTitleLinesStruc> dalTitles, int parentId) {
            var (uiKnownTitles, uiNewTitles) = GetAllTitles(dalTitles);
            // When the columns are empty and the record holds only the sentinel line, nothing
            // changes and nothing is written.
            if (!uiKnownTitles.Any() && !uiNewTitles.Any() && dalTitles.Count == 1) {
                if (dalTitles[0].TitleId == ShowNoTitlesIdentifier) {
                    return false;  //no change coming, just leave function
                }
                
            }

            var changed = false;
            var deleteDalTitles = new Stack<int>();

            for (var i = 0; i < dalTitles.Count; i++) {
                
                var knownTitle = uiKnownTitles.FirstOrDefault(t => t.GraphTitleLinesId == dalTitles[i].GraphTitleLinesId);
                if (null != knownTitle) {
                    uiKnownTitles.Remove(knownTitle);
                    var dval = CopyTitle(knownTitle, dalTitles[i], parentId);
                    if (dval != null) {
                        dalTitles[i] = dval.Value;
                        changed = true;
                    }
                } else {
                    // Indices go onto a stack so they come back highest first, and RemoveAt below
                    // never shifts an index still waiting to be handled.
                    deleteDalTitles.Push(i);
                }
            }
            //remaining newly added titles made it through the GraphTitleLinesId match nonsense
            foreach (var tl in uiKnownTitles) {
                // Known titles that no record line claimed are handled as new titles.
                uiNewTitles.Add(tl);
            }


            while (deleteDalTitles.Count > 0) {
                var idx = deleteDalTitles.Pop();
                // Guards an index that is no longer within the list.
                if (idx >= dalTitles.Count) {
                    continue;
                }

                //last retry for matching graphTitleLine with client title
                var matchTitles = uiNewTitles.FirstOrDefault(t => t.CorpIdCodeId == dalTitles[idx].CorpIdCodeId && t.TitleCategory == dalTitles[idx].TitleCategory && t.TitleId == dalTitles[idx].TitleId);
                if (null != matchTitles) {
                    uiNewTitles.Remove(matchTitles);
                    var dval = CopyTitle(matchTitles, dalTitles[idx], parentId);
                    if (dval != null) {
                        dalTitles[idx] = dval.Value;
                        changed = true;
                    }
                } else {
                    //user deleted it
                    var title = dalTitles[idx];
                    title.Status = Delete;
                    dalTitles[idx] = title;
                    // The line is taken out of the record's list after its status is set to
                    // Delete.
                    dalTitles.RemoveAt(idx);
                    changed = true;
                }
            }

            //final part of punt and delete and resent ids logic that lost all verification separate functions to keep loops understandable
            var newId = -1;
            // Ids start at -1 and drop by one for each added line, giving new lines distinct
            // non-positive ids. For example, three new titles get -1, -2 and -3.
            foreach (var tl in uiNewTitles) {
                var dval = CopyTitle(tl, null, parentId, newId);
                if (dval != null) {
                    dalTitles.Add(dval.Value);
                    changed = true;
                    newId--;
                }
            }

            if (dalTitles.Count == 0)
            {
                //case where delete-all was accepted on a graph that had titles
                //we save a record with a special value to indicate that the user
                //has cleared the list of titles and that we shouldn't restore
                //the default set, as would be the case for a graph with no saved titles yet
                changed = true;
                // Saving a record whose list becomes empty stores this sentinel line, so a graph
                // cleared by the user stays cleared.
                dalTitles.Add(new GraphTitleLinesStruc()
                {
                    GraphTitleLinesId = -1,
                    GraphTitleId = parentId,
                    TitleLocation = (byte)TitlesLocationEnum.TopTitles,
                    TitleOrder = 0,
                    TitleId = ShowNoTitlesIdentifier,//identifier for 'no titles'
                    Status = Insert
                });
            }
            

            return changed;
        }

        /// <summary>
        /// A location that is neither top nor bottom falls back to the top columns.
        /// </summary>
        private ObservableCollection<GraphTitleLinesCl> GetTitlesList(TitlesLocationEnum location, bool onLeft)
        {
            switch (location)
            {
                case TitlesLocationEnum.TopTitles:
                    return onLeft ? TopLeftTitles : TopRightTitles;

                case TitlesLocationEnum.BottomTitles:
                    return onLeft ? BottomLeftTitles : BottomRightTitles;

                default:
                    return onLeft ? TopLeftTitles : TopRightTitles;
            }
        }

        /// <summary>
        /// Known titles need a positive saved id that appears in the record, and only the first
        /// title with a given id counts. Later titles with the same id go to the new list. Titles
        /// with empty labels go to neither list.
        /// </summary>
        private (List<GraphTitleLinesCl>, List<GraphTitleLinesCl>) GetAllTitles(phdBaseListCl<GraphTitleLinesStruc> dalTitles)
        {
            var knownTitles = new List<GraphTitleLinesCl>(); //already in the mode and not deleted
            var newTitles = new List<GraphTitleLinesCl>();   //just added
            var lists = new List<ObservableCollection<GraphTitleLinesCl>>{TopLeftTitles, TopRightTitles, BottomLeftTitles, BottomRightTitles};
            foreach (var list in lists)
            {
                foreach (var title in list)
                {
                    if(string.IsNullOrEmpty(title.TitleLabel))
                        continue;
                    if (title.GraphTitleLinesId > 0 //if it had been saved, it would have a title_line_id>0
                        && !knownTitles.Any(t => t.GraphTitleLinesId == title.GraphTitleLinesId)
                        && dalTitles.Any(d => d.GraphTitleLinesId == title.GraphTitleLinesId))
                    {
                        knownTitles.Add(title);
                    }
                    else
                        newTitles.Add(title);
                }
            }
            return (knownTitles, newTitles);
        }

        /// <summary>
        /// Returns the position of the first record line with that GraphTitleLinesId, or null when
        /// no line has it.
        /// </summary>
        private int? GetDalTitleIndex(phdBaseListCl<GraphTitleLinesStruc> dalList, int itemId) {
            for (var i = 0; i < dalList.Count; i++) {
                if (dalList[i].GraphTitleLinesId == itemId) {
                    return i;
                }
            }
            return null;
        }

        /// <summary>
        /// When a record line is given, returns null if every compared field already equals the
        /// title's; otherwise marks it Change and takes the title's id. With no record line, it
        /// returns a new Insert line with id newId. In both cases the copied fields come from the
        /// title and the parent id.
        /// </summary>
        private GraphTitleLinesStruc? CopyTitle(GraphTitleLinesCl title, GraphTitleLinesStruc? dalStruct, int parentId, int newId = -1) {

            var destStruc = dalStruct ?? new GraphTitleLinesStruc {GraphTitleLinesId = newId, Status = Insert};
            if (dalStruct != null) {  // Did copy into self, set status trigger
                if (destStruc.GraphTitleLinesId == title.GraphTitleLinesId 
                    && destStruc.GraphTitleId == parentId 
                    && destStruc.CorpIdCodeId == title.CorpIdCodeId 
                    && destStruc.TitleCategory == title.TitleCategory 
                    && destStruc.TitleId == title.TitleId 
                    && destStruc.TitleLabelFlag == title.TitleLabelFlag 
                    && destStruc.TitleLocation == title.TitleLocation
                    && destStruc.TitleOrder == title.TitleOrder)
                {
                    return null;  // no change
                }
                destStruc.Status = Change;
                destStruc.GraphTitleLinesId = title.GraphTitleLinesId;
            }
            destStruc.GraphTitleId = parentId;
            destStruc.CorpIdCodeId = title.CorpIdCodeId;
            destStruc.TitleCategory = title.TitleCategory; 
            destStruc.TitleId = title.TitleId;
            destStruc.TitleLabelFlag = title.TitleLabelFlag;
            destStruc.TitleLocation = title.TitleLocation;
            destStruc.TitleOrder = title.TitleOrder;
            return destStruc;
        }

        /// <summary>
        /// Rebuilds the choice list only when a current graph exists; BuildChoiceList still reuses
        /// the list unless it is empty or the case changed.
        /// </summary>
        public void UpdateAvailableGraphTitlesList()
        {
            if (null != CurrentGraph) {

                BuildChoiceList();
            }
        }

        /// <summary>
        /// CurrentGraph must not be null, because its CaseId is read first. Each GraphTitleCodeEnum
        /// value that GetRegularLabel accepts becomes a token, except those in the Fluids and
        /// Volumetrics groups. The case's id codes are added after them, and the whole list is
        /// sorted by group and label.
        /// </summary>
        private bool BuildChoiceList()
        {
            if (null == _choiceList || _choiceList.Count == 0 || _choiceListBuiltforCaseId != CurrentGraph.CaseId) {
                _choiceListBuiltforCaseId = CurrentGraph.CaseId;
                _choiceList = new SortableObservableCollection<TitleLineCl>();

                foreach (var t in Enum.GetValues(typeof(GraphTitleCodeEnum))) {
                    var ti = (int)t;
                    if (GraphTitleLinesCl.GetRegularLabel(ti, out var str, out var grp, out var gLabel)) {
                        if (gLabel == TitleGrpEnum.Fluids || gLabel == TitleGrpEnum.Volumetrics) {
                            continue; //no volumetric or fluid titles
                        }
                        TitleLineCl tl = new TitleLineCl
                        {
                            TokenId = ti,
                            TokenLabel = str,
                            GroupId = gLabel,
                            IdCodeId = 0,
                            GroupLabel = grp,
                        };
                        switch (gLabel)
                        {
                            case TitleGrpEnum.IdCodes:
                                tl.CategoryId = TitlesCategoryEnum.IDCodes;
                                break;
                            case TitleGrpEnum.Fluids:
                                tl.CategoryId = TitlesCategoryEnum.Fluids;
                                break;
                            case TitleGrpEnum.Volumetrics:
                                tl.CategoryId = TitlesCategoryEnum.Volumetrics;
                                break;
                            default:
                                tl.CategoryId = TitlesCategoryEnum.Regular;
                                break;
                        }
                        _choiceList.Add(tl);
                    }
                }

                
                phdBaseListCl<CaseIdCodeEntryStruc> cics;
                try {
                    // A failure while reading id codes is ignored, and the list then holds only
                    // the regular tokens.
                    cics = GraphManager.CurrentCaseData.GetTitlesIdCodes(CurrentGraph.GraphId);
                } catch {
                    cics = null;
                }

                if (null != cics)
                {
                    foreach (var ici in cics) {
                        var tl = new TitleLineCl
                        {
                            TokenId = (int)GraphTitleCodeEnum.CaseIdCode,
                            TokenLabel = ici.CorpIdCodeLabel,
                            GroupId = TitleGrpEnum.IdCodes,
                            IdCodeId = ici.CorpIdCodeId,
                            GroupLabel = TitleLabelGroupIdCodes,
                            CategoryId = TitlesCategoryEnum.IDCodes
                        };
                        _choiceList.Add(tl);
                    }
                }
                
                // Sorting after all tokens are added keeps id codes and regular tokens in one
                // group and label order.
                _choiceList.Sort(new TitleLineComparer());

                OnPropertyChanged(nameof(ChoiceListView));
            }
            return true;
        }

        /// <summary>
        /// Collects up to six default tokens: case name, operator and county/state for the top-left
        /// column, then phase product, field and reservoir for the top-right column. Any token
        /// missing from the choice list is skipped. A null choice list leaves the defaults empty.
        /// </summary>
        private void GetDefaults()
        {
            _defaultItems = new List<(TitleLineCl title, TitlesLocationEnum titleLocation, bool isLeft)>();
            if(_choiceList == null)
                return;

            TitleLineCl titleItem = _choiceList.FirstOrDefault(c => c.TokenId == ((int)GraphTitleCodeEnum.CaseName));
            if (titleItem != null)
            {
                _defaultItems.Add(new ValueTuple<TitleLineCl, TitlesLocationEnum, bool>(titleItem, TitlesLocationEnum.TopTitles, true));   
            }

            titleItem = _choiceList.FirstOrDefault(c => c.TokenId == ((int)GraphTitleCodeEnum.OperatorName));
            if (titleItem != null)
            {
                _defaultItems.Add(new ValueTuple<TitleLineCl, TitlesLocationEnum, bool>(titleItem, TitlesLocationEnum.TopTitles, true));
            }

            titleItem = _choiceList.FirstOrDefault(c => c.TokenId == ((int)GraphTitleCodeEnum.CountyState));
            if (titleItem != null)
            {
                _defaultItems.Add(new ValueTuple<TitleLineCl, TitlesLocationEnum, bool>(titleItem, TitlesLocationEnum.TopTitles, true));
            }

            titleItem = _choiceList.FirstOrDefault(c => c.TokenId == ((int)GraphTitleCodeEnum.CaseMajorPhaseProductName));
            if (titleItem != null)
            {
                _defaultItems.Add(new ValueTuple<TitleLineCl, TitlesLocationEnum, bool>(titleItem, TitlesLocationEnum.TopTitles, false));
            }

            titleItem = _choiceList.FirstOrDefault(c => c.TokenId == ((int)GraphTitleCodeEnum.FieldName));
            if (titleItem != null)
            {
                _defaultItems.Add(new ValueTuple<TitleLineCl, TitlesLocationEnum, bool>(titleItem, TitlesLocationEnum.TopTitles, false));
            }

            titleItem = _choiceList.FirstOrDefault(c => c.TokenId == ((int)GraphTitleCodeEnum.ReservoirName));
            if (titleItem != null)
            {
                _defaultItems.Add(new ValueTuple<TitleLineCl, TitlesLocationEnum, bool>(titleItem, TitlesLocationEnum.TopTitles, false));
            }
        }

        private void ToggleShowTitles()
        {
            // Goes through the ShowTitles setter, so the user preference and the background are
            // updated as well.
            ShowTitles = !ShowTitles;
        }

        public void UpdateDialogBackground()
        {
            // When the graph's pane sits in a floating tool window, ViewManager switches that pane
            // instead of the dialog overlay.
            bool overlaidDengeousWalls = false;
            //if this dialog is floating, this is not an overlaid dialog so make the floating docking tabs window appear blue
            if (CurrentGraph != null && CurrentGraph.WindowContentPane != null && 
                DockManagerUtilities.GetParentToolWindow(CurrentGraph.WindowContentPane) != null )
            {
                ViewManager.EnableDisableFloatingPane(CurrentGraph.WindowContentPane,ShowTitles);
                overlaidDengeousWalls = true;
            }

            // Otherwise the dialog overlay is lightened to 0.10 opacity while titles show and
            // darkened to 0.50 while they are hidden.
            if (!overlaidDengeousWalls)
            {
                //Show Hide Opacity must co-ordinate with the XAML values
                DialogWindow.BackgroundOverlayOpacity = ShowTitles ? 0.10 : 0.50;
            }
        }

        /// <summary>
        /// Primary title method, replaces current titles with default ones
        /// </summary>
        private void SetToDefaults() {
            // With no defaults, the current titles are kept rather than cleared.
            if(_defaultItems == null || !_defaultItems.Any())
                return;

            // Both sections are cleared first. Each AddTitle then renumbers its column, so the
            // three left defaults get orders 0, 2, 4 and the three right defaults get 1, 3, 5.
            DeleteTopTitles();
            DeleteBottomTitles();

            foreach (var defaultItem in _defaultItems)
            {
                AddTitle(defaultItem.title,defaultItem.titleLocation,defaultItem.isLeft);
            }
        }

        private void DeleteSectionTitles(TitlesLocationEnum section)
        {
            // An already empty section is left alone, so no command or free-text refresh happens.
            if (!CanDeleteSectionTitles(section))
                return;
            
            switch (section)
            {
                case TitlesLocationEnum.TopTitles:
                    // Each row's delete command is detached before the column is cleared.
                    foreach (var title in TopLeftTitles) { title.DeleteTitleCommand = null; }
                    TopLeftTitles.Clear();
                    foreach (var title in TopRightTitles) { title.DeleteTitleCommand = null; }
                    TopRightTitles.Clear();
                    // The command is told to re-query because the section it guards is now empty.
                    DeleteTopTitlesCommand.RaiseCanExecuteChanged();
                    break;
                case TitlesLocationEnum.BottomTitles:
                    foreach (var title in BottomLeftTitles) { title.DeleteTitleCommand = null; }
                    BottomLeftTitles.Clear();
                    foreach (var title in BottomRightTitles) { title.DeleteTitleCommand = null; }
                    BottomRightTitles.Clear();
                    DeleteBottomTitlesCommand.RaiseCanExecuteChanged();
                    break;
            }
            // Clearing a section can remove its last free-text title, so row visibility is
            // recomputed.
            EnableDisableFreeText();
        }

        private bool CanDeleteSectionTitles(TitlesLocationEnum section)
        {
            switch (section)
            {
                case TitlesLocationEnum.TopTitles:
                    // A section can be deleted when either of its columns holds at least one
                    // title.
                    if (TopLeftTitles != null && TopLeftTitles.Any())
                        return true;
                    if (TopRightTitles != null && TopRightTitles.Any())
                        return true;
                    break;
                case TitlesLocationEnum.BottomTitles:
                    if (BottomLeftTitles != null && BottomLeftTitles.Any())
                        return true;
                    if (BottomRightTitles != null && BottomRightTitles.Any())
                        return true;
                    break;
            }
            return false;
        }

        private void DeleteTopTitles()
        {
            DeleteSectionTitles(TitlesLocationEnum.TopTitles);
        }

        private bool CanDeleteTopTitles()
        {
            return CanDeleteSectionTitles(TitlesLocationEnum.TopTitles);
        }

        private void DeleteBottomTitles()
        {
            DeleteSectionTitles(TitlesLocationEnum.BottomTitles);
        }

        private bool CanDeleteBottomTitles()
        {
            return CanDeleteSectionTitles(TitlesLocationEnum.BottomTitles);
        }

        /// <summary>
        /// Finds the column from the title's own location and TitleOrder parity, which relies on
        /// ReorderTitles keeping the parity in step with the side. Any location other than top is
        /// treated as bottom.
        /// </summary>
        public void RemoveTitle(GraphTitleLinesCl title) {

            ObservableCollection<GraphTitleLinesCl> target;
            var isLeft = (title.TitleOrder % 2 == 0);
            if (title.TitleLocation == (int)TitlesLocationEnum.TopTitles) {
                target = isLeft ? TopLeftTitles : TopRightTitles;
            } else {
                target = isLeft ? BottomLeftTitles : BottomRightTitles;
            }
            if (target != null) {
                title.DeleteTitleCommand = null;
                target.Remove(title);
                // Renumbering closes the gap; removing the middle of orders 0, 2, 4 leaves 0, 2.
                ReorderTitles(target, isLeft);
            }
        }
        


        /// <summary>
        /// Numbers the titles by position, so a left column gets 0, 2, 4 and a right column gets 1,
        /// 3, 5. It then refreshes free-text visibility and both delete commands, so every change
        /// routed through here keeps them current.
        /// </summary>
        private void ReorderTitles(IEnumerable<GraphTitleLinesCl> titleList, bool isLeft) {
            int order = isLeft ? 0 : 1;
            foreach (var title in titleList) {
                title.TitleOrder = (byte)order;
                order += 2;
            }
            EnableDisableFreeText();
            DeleteTopTitlesCommand.RaiseCanExecuteChanged();
            DeleteBottomTitlesCommand.RaiseCanExecuteChanged();
        }

        public void Close(bool dialogResult) {
            // Closes whichever dialog the DialogService has bound to this view model.
            DialogService.Instance.CloseDialogByViewModel(this);
        }

        public int GetErrorCount()
        {
            // TopLeftTitles is the only collection checked for null; a null there returns zero
            // errors.
            if (TopLeftTitles == null)
                return 0;
            
            var tTRT = TopRightTitles.Where(t => t.GetErrorCount() > 0);
            var tTLT = TopLeftTitles.Where(t => t.GetErrorCount() > 0);
            var tBRT = BottomRightTitles.Where(t => t.GetErrorCount() > 0);
            var tBLT = BottomLeftTitles.Where(t => t.GetErrorCount() > 0);

            // Counts titles that report at least one error, not the errors themselves, and adds
            // the number of UI error entries.
            return tTRT.Count() + tTLT.Count() + tBRT.Count() + tBLT.Count() + UIErrorList.Count;
        }

        public bool HasError(ref string columnName)
        {
            // True only when an error is currently stored for that column name.
            return (UIErrorList.ContainsKey(columnName));
        }

        private void RemoveError(ref string columnName)
        {
            if (UIErrorList.ContainsKey(columnName))
            {
                UIErrorList.Remove(columnName);
            }
        }

        private void AddError(ref string columnName, ref string errorstr)
        {
            // Dictionary.Add throws when the column already has an entry, so a second error for
            // the same column needs RemoveError first.
            UIErrorList.Add(columnName, errorstr);
        }

        /// <summary>
        /// Returns the error and is provided for IDataInfoError Intf.
        /// </summary>
        public string Error { get { return (String.Empty); } }

        /// <summary>
        /// Provided for IDataInfoError Intf. Clears the error.
        /// and returns null, so that if any one asks later,
        /// no error will be found.
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        // ReSharper disable once UnusedParameter.Local
        public string this[string columnName]
        {
            // Every read removes the stored error for the column and reports none, so the view
            // never shows an error through this indexer.
            get
            {
                RemoveError(ref columnName);
                return null;
            }
        }

        #endregion
    }
}
