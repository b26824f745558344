/*
 * Holds the shared state of the graph views and keeps it in step with the current case.
 * InitializeEvents stores the main window, attaches key handlers and registers handlers for named
 * local events, and the subscriptions happen only once. InitializeOnCaseChanged reloads the case
 * data. When there is no case it tears every graph down; otherwise it goes through Initialize and
 * Reset and rebuilds the graphs. The save handlers clear the dirty flag and redraw graphs in
 * place. The static properties expose derived state: the active graph (a print graph takes
 * precedence), the read-only test, ribbon product lists and resources that are looked up lazily.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.Graphics.Projections;
using PRIVARA.Graphics.ProjectSettings;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.GraphProducts;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.GroupEconomics;
using PRIVARA.ViewModels.ScenarioManager;

namespace PRIVARA.Graphics
{
    public static partial class GraphManager
    {
        #region Events
        /// <summary>
        /// Guards InitializeEvents so the key handlers and event items are attached only on the
        /// first call.
        /// </summary>
        private static bool _eventsInitialized = false;
        /// <summary>
        /// Each handler delegate is kept in a static field, and that same instance is passed to
        /// LocalEvent.addEventItem, so every registration stays referenced by the class.
        /// </summary>
        private static Func<object, PhdEventArgs<string>, bool> _onCaseSaved = null;
        private static Func<object, PhdEventArgs<string>, bool> _onCaseSaving = null;
        private static Action<object, PhdEventArgs<string>> _onCaseReadOnlyChanged = null;
        private static Func<object, PhdEventArgs<EcoStatusStruct>, bool> _onEclChanged = null;
        private static Func<object, PhdEventArgs<string>, bool> _onCorpProductDisplayListChanged = null;
        private static Func<object, PhdEventArgs<int>, bool> _onCaseTypeChanged = null;
        private static Func<object, PhdEventArgs<List<int>>, bool> _onSelectedCasesChanged = null;
        private static Func<object, PhdEventArgs<object>, bool> _onNormalizedOnChanged = null;
        private static Func<object, PhdEventArgs<object>, bool> _onGatherUntilChanged = null;
        private static Func<object, PhdEventArgs<object>, bool> _onBeginNormalizationChanged = null;
        private static Func<object, PhdEventArgs<List<int>>, bool> _onCasesAdded = null;
        private static Func<object, PhdEventArgs<List<int>>, bool> _onCasesDeleted = null;
        private static Func<object, PhdEventArgs<object>, bool> _onAllCasesDeleted = null;

        private static Func<object, PhdEventArgs<string>, bool> _onCaseMonthlyHistoryChanged = null;
        private static Func<object, PhdEventArgs<string>, bool> _onCaseDailyHistoryChanged = null;
        private static Func<object, PhdEventArgs<string>, bool> _onCaseTestHistoryChanged = null;

        private static Func<object, PhdEventArgs<string>, bool> _onCurrentThemeChanged = null;

        private static Func<object, PhdEventArgs<string>, bool> _onEcoStartChanged = null;

        /// <summary>
        /// These two handlers, like _onCaseReadOnlyChanged, are Actions with no return value; the
        /// rest are Funcs that return bool.
        /// </summary>
        private static Action<object, PhdEventArgs<string>> _onDisplayQualifierChanged = null;
        private static Action<object, PhdEventArgs<string>> _onReloadQualifier = null;

        private static Func<object, PhdEventArgs<string>, bool> _onCaseChangesCanceled = null;
        #endregion

        #region Setup
        /// <summary>
        /// Must run before anything that needs MainWindow, such as the cursor properties.
        /// MainWindow and its DPI are refreshed on every call, but the subscriptions are made only
        /// once, so calling it again never doubles the handlers.
        /// </summary>
        public static void InitializeEvents(Window window)
        {
            MainWindow = window;
            // PixelsPerDip is the window DPI divided by 96. For example, 144 DPI (150% scaling)
            // gives 1.5.
            MainWindowDpi = VisualTreeHelper.GetDpi(MainWindow).PixelsPerDip;
            if (_eventsInitialized)
            {
                return;
            }

            // The flag is set before subscribing, so a call made while the subscriptions are being
            // set up also returns early.
            _eventsInitialized = true;

            // Preview events tunnel from the window downward, so graph key handling sees a key
            // before the focused child control does.
            MainWindow.PreviewKeyDown += OnGraphKeyDown;
            MainWindow.PreviewKeyUp += OnGraphKeyUp;

            _onCaseSaved = OnCaseSaved;
            _onCaseSaving = OnCaseSaving;
            _onCaseReadOnlyChanged = OnCaseReadOnlyChanged;
            _onEclChanged = OnEclChanged;
            _onCorpProductDisplayListChanged = OnProductDisplayListChanged;
            _onCaseTypeChanged = OnCaseTypeChanged;
            _onCasesAdded = OnCasesAdded;
            _onCasesDeleted = OnCasesDeleted;
            _onSelectedCasesChanged = OnSelectedCasesChanged;
            _onNormalizedOnChanged = OnNormalizedOnChanged;
            _onBeginNormalizationChanged = OnBeginNormalizationChanged;
            _onGatherUntilChanged = OnGatherUntilChanged;
            _onAllCasesDeleted = OnAllCasesDeleted;

            _onCaseMonthlyHistoryChanged = OnCaseMonthlyHistoryChanged;
            _onCaseDailyHistoryChanged = OnCaseDailyHistoryChanged;
            _onCaseTestHistoryChanged = OnCaseTestHistoryChanged;

            _onCurrentThemeChanged = OnCurrentThemeChanged;

            _onEcoStartChanged = OnEcoStartChanged;

            _onDisplayQualifierChanged = OnDisplayQualifierChanged;

            _onReloadQualifier = OnReloadQualifier;

            _onCaseChangesCanceled = OnCaseChangesCanceled;

            // The string names must match the names used by whoever raises each event. A name with
            // no raiser simply never fires.
            LocalEvent.addEventItem("Case_Saved", _onCaseSaved);
            LocalEvent.addEventItem("Case_Saving", _onCaseSaving);
            LocalEvent.addEventItem("CurrentCaseIsInteractiveChanged", _onCaseReadOnlyChanged);
            LocalEvent.addEventItem("NewECL", _onEclChanged);
            LocalEvent.addEventItem("CorpProductDisplayRefreshNeeded", _onCorpProductDisplayListChanged);
            LocalEvent.addEventItem("CaseTypeChanged", _onCaseTypeChanged);
            LocalEvent.addEventItem("GroupEcoCasesAdded", _onCasesAdded);
            LocalEvent.addEventItem("GroupEcoCasesDeleted", _onCasesDeleted);
            LocalEvent.addEventItem("GroupEcoAllCasesDeleted", _onAllCasesDeleted);
            LocalEvent.addEventItem("SelectedCasesChanged", _onSelectedCasesChanged);
            LocalEvent.addEventItem("NormalizedOnChanged", _onNormalizedOnChanged);
            LocalEvent.addEventItem("BeginNormalizationChanged", _onBeginNormalizationChanged);
            LocalEvent.addEventItem("GatherUntilChanged", _onGatherUntilChanged);

            LocalEvent.addEventItem("Case_MonthlyHistoryChanged", _onCaseMonthlyHistoryChanged);
            LocalEvent.addEventItem("Case_DailyHistoryChanged", _onCaseDailyHistoryChanged);
            LocalEvent.addEventItem("Case_TestHistoryChanged", _onCaseTestHistoryChanged);

            LocalEvent.addEventItem("ThemeChanged", _onCurrentThemeChanged);

            LocalEvent.addEventItem("EcoStartChanged", _onEcoStartChanged);

            LocalEvent.addEventItem("DisplayQualifierChanged", _onDisplayQualifierChanged);

            LocalEvent.addEventItem("ReloadQualifier", _onReloadQualifier);

            LocalEvent.addEventItem("Case_Refreshed", _onCaseChangesCanceled);
        }

        /// <summary>
        /// Called when the current case changes. It loads the new case's data and then either tears
        /// down all graph state (no usable case) or resets the editor, rebuilds the graphs and
        /// reloads spaghetti, reference-line, grid, paste and title settings.
        /// </summary>
        public static void InitializeOnCaseChanged(int caseId)
        {
            // While the group economics view is recompiling, case changes are ignored entirely.
            if (GroupEconomicsViewModel.Instance.Recompiling)
            {
                return;
            }
            // Without an interactive case, any requested id is treated as 0, which sends control
            // down the teardown branch below.
            if (CaseEco.Instance.InteractiveCase <= 0)
            {
                caseId = 0;
            }

            // Marks a case switch in progress; the flag is cleared after Initialize on the branch
            // that loads a case.
            CaseChangingToNewCase = true;
            // Goes through the ActiveGraph setter, which visually deactivates the old graph and
            // tells the editor that no graph is selected.
            ActiveGraph = null;
            CurrentCaseData.ClearProdDates();
            CurrentCaseData.LoadCaseData(caseId, true, null);
            Editor.CurrentCaseIsReadOnly = GraphsAreReadOnly;
            BetaBendModeEnabled = false;
            CacheSegmentValues.ClearCachedSegmentValues(null);
            CacheSegmentValues.ClearCachedCumSegmentValues(null);
            if (caseId <= 0)
            {
                // A snapshot is taken so Graphs is already empty before each graph is disposed,
                // and the loop does not iterate the collection being cleared.
                var ToDispose = Graphs.ToList();
                Graphs.Clear();
                foreach (var graph in ToDispose)
                {
                    graph.Dispose();
                }
                SpaghettiPlotViewModel.Instance.Clear();
                Editor.Initialize();
                ResetReferenceLines();
                IsDirty = false;
                _hideComments = false;
                FormBeingDragged = false;
                ProductDateDictList.Clear();
                ProductsUtil.ClearPreCumCache();
                return;
            }
            // Switching to a case other than the one whose product selection is cached drops the
            // selected product and segment and resets the cached indexes. It also sets ClearLocks,
            // so the next ClearSegmentLocks call releases any segment locks.
            if (caseId != CachedProductCaseId)
            {
                Editor.SelectedProduct = null;
                Editor.SelectedSegment = null;
                CachedDeckIndex = 0;
                CachedSegmentIndex = 0;
                CachedProductCaseId = -1;
                SelectedReferenceLine = -1;
                ClearLocks = true;
            }
            // Reloads products and rebuilds all graphs for the new case; the flag above is only
            // cleared after this returns.
            Initialize(true);
            CaseChangingToNewCase = false;

            SpaghettiPlotViewModel.Instance.Clear();
            // Normalized-curve cases also drive the spaghetti plot, which is refilled only for
            // that case type after being cleared.
            bool spaghetti = CurrentCaseData.IsNormalizedCurveCase;
            SpaghettiPlotViewModel.Instance.CaseTypeChanged(spaghetti);
            if (spaghetti)
            {
                LoadSpaghettiProductsToPlot();
                LoadSpaghettiData(true);
            }
            LoadReferenceLineInfo();
            ClearGraphsToSaveAsTemplatesList();
            SetGridColorInt();
            SetHistoryStrokeThickness();
            SetPasteOptions();
            UpdateActiveScenarioAbbrs();
            GraphTitlesViewModel.Instance.UpdateAvailableGraphTitlesList();
        }

        /// <summary>
        /// Rebuilds the scenario id to abbreviation map from the scenario manager's data, leaving
        /// it empty when there is no data or no scenarios.
        /// </summary>
        private static void UpdateActiveScenarioAbbrs()
        {
            ScenarioAbbrs.Clear();
            if (ScenarioManagerViewModel.ScenariosData != null && ScenarioManagerViewModel.ScenariosData.Scenarios.Count() > 0)
            {
                var scenarios = ScenarioManagerViewModel.ScenariosData.Scenarios;
                for (int i = 0; i < scenarios.Count; i++)
                {
                    ScenarioAbbrs.Add(scenarios[i].Id, scenarios[i].Abbreviation);
                }
            }
        }

        /// <summary>
        /// Extension used by the case-change path to empty the base production dates before new
        /// case data is loaded.
        /// </summary>
        private static void ClearProdDates(this GraphsCaseDataModel caseData)
        {
            caseData.AllBaseProdDates.Clear();
        }

        /// <summary>
        /// Recomputes production dates, then resets. A failed Reset leaves the editor read-only.
        /// With rebuildAllGraphs set, it also validates the graph manager and updates dependency
        /// products, passing -1.
        /// </summary>
        public static void Initialize(bool rebuildAllGraphs)
        {
            UpdateAllProdDates(CurrentCaseData);
            if (!Reset(rebuildAllGraphs))
            {
                Editor.CurrentCaseIsReadOnly = true;
            }
            if (rebuildAllGraphs)
            {
                ValidateGraphMgr();
                UpdateDependencyProducts(CurrentCaseData, -1);
            }
        }

        /// <summary>
        /// Clears point, horizontal, vertical and constant-decline locks only when a case switch
        /// requested it through ClearLocks or the caller forces it. Resetting ClearLocks makes the
        /// automatic clear happen once per switch.
        /// </summary>
        public static void ClearSegmentLocks(bool forceClear = false)
        {
            if (ClearLocks || forceClear)
            {
                if (Editor != null)
                {
                    Editor.LockPoints = false;
                    Editor.HorzMoveOnly = false;
                    Editor.VertMoveOnly = false;
                }
                var segmentEditor = Editor.SelectedSegmentEditor as SegmentEditorViewModel;
                if (segmentEditor != null)
                {
                    segmentEditor.ConstDeclineLockIsChecked = false;
                }
                ClearLocks = false;
            }
        }

        /// <summary>
        /// Returns false when anything in the try block throws (the error is logged) or when the
        /// case, user or active scenario id is 0. Only on success does it force a refresh of
        /// product info for all scenarios.
        /// </summary>
        private static bool Reset(bool reloadProducts)
        {
            // These caches are cleared even if the rest of the reset fails, so stale product dates
            // never survive a reset.
            FormBeingDragged = false;
            ProductDateDictList.Clear();
            ProductsUtil.ClearPreCumCache();
            try
            {
                if (reloadProducts)
                {
                    Editor.Initialize();
                    ResetReferenceLines();
                    IsDirty = false;
                }
                CurrentCaseClass currentCase = CurrentCaseData.GetCurrentCaseClassData();
                if (currentCase != null)
                {
                    currentCase.SetSegmentEventsOff();
                    // Copies the case's currency prefix and symbol into the shared unit settings
                    // used for display.
                    UnitsCls.currencyPrefix = currentCase.CurrencyPrefix;
                    UnitsCls.currencySymbol = currentCase.CurrencySymbol;
                }
                // Annotations are hidden whenever the user has turned graph annotations off.
                _hideComments = !CurrentUserModel.ShowGraphAnnotations;
            }
            catch (Exception ex)
            {
                LogCl.Instance.GraphLogError(ex, true, LogSubsysEnum.Graphics, LogLevelEnum.Error, 0, 0);
                return false;
            }
            // Any zero id means there is nothing editable, and Initialize then marks the editor
            // read-only.
            if (CurrentCaseId == 0 || CurrentUserModel.CurrentUserId == 0 || ActiveScenario == 0)
            {
                return false;
            }
            ForceUpdateOfProductInfoAllScenarios();
            return true;
        }

        /// <summary>
        /// Saves any newly created templates before the case itself is written, and records that a
        /// save is under way.
        /// </summary>
        private static bool OnCaseSaving(object sender, PhdEventArgs<string> ea)
        {
            SaveNewTemplates();
            CaseSaving = true;
            return true;
        }

        /// <summary>
        /// After a save, it clears the dirty flag and reloads the case data. It then revalidates
        /// and syncs the selected product's segments and refreshes titles when they are shown.
        /// Every graph that RebuildIfDirty did not rebuild gets its range, projections and
        /// annotations redrawn in place.
        /// </summary>
        private static bool OnCaseSaved(object sender, PhdEventArgs<string> ea)
        {
            IsDirty = false;
            CurrentCaseData.LoadCaseData(CurrentCaseId, false, null);
            if (Editor.SelectedProduct != null && Editor.SelectedProduct.Segments.Any())
            {
                Editor.SelectedProduct.ValidateForecastDataSegmentValues();
                Editor.SelectedProduct.SyncForecastDataSegments();
            }
            if (CurrentUserModel.ShowGraphTitles)
            {
                CurrentCaseData.UpdateGlobalTitles(-1);
                foreach (GraphViewModel graph in Graphs)
                {
                    graph.Titles.Initialize();
                }
            }
            // Set only for the duration of the redraw loop, so projection drawing during it also
            // redraws effective qualifiers; it is reset to false afterwards.
            RedrawEffectiveQualifiers = true;
            foreach (GraphViewModel graph in Graphs)
            {
                // A false result means the graph was not rebuilt, so it is refreshed by hand
                // instead.
                if (!graph.RebuildIfDirty(true, false))
                {
                    graph.RefreshGraphStartEnd();
                    graph.DisplayProjections.DrawProjections(-1, -1, true, null, true, DateTime.Now, false);
                    graph.LoadAnnotations();
                }
            }
            RedrawEffectiveQualifiers = false;
            return false;
        }

        /// <summary>
        /// Registered for "Case_Refreshed"; it only raises the CaseChangesCanceled flag for other
        /// code to act on.
        /// </summary>
        private static bool OnCaseChangesCanceled(object sender, PhdEventArgs<string> ea)
        {
            CaseChangesCanceled = true;
            return true;
        }
        #endregion

        #region Public Variables
        public static PRIVARA.Common.CurrentUserClass CurrentUserModel { get { return CurrentUserClass.Instance; } }

        public static PRIVARA.Graphics.Projections.ForecastEditorViewModel Editor { get { return ForecastEditorViewModel.Instance; } }

        public static CaseEco CaseEcoInstance { get { return CaseEco.Instance; } }

        public static int CurrentCaseId { get { return CurrentCaseCl.Instance.CaseId; } }
        public static int ActiveScenario { get { return CurrentUserModel.ScenarioId; } }
        public static string ScenarioAbbr { get; set; }
        public static string QualAbbr { get; set; }
        public static int ActiveQualifier { get { return CurrentUserModel.ProjectionQualifierId; } }

        public static Window MainWindow { get; private set; }
        public static double MainWindowDpi { get; private set; }

        /// <summary>
        /// True when any of the case, user or scenario ids is 0, when the user or case instance is
        /// null, or when the case itself is read-only. The editor copies this value on each case
        /// change.
        /// </summary>
        public static bool GraphsAreReadOnly
        {
            get
            {
                return CurrentCaseId == 0 || ActiveScenario == 0 || CurrentUserModel == null || CurrentUserModel.CurrentCaseId == 0
                    || CurrentUserModel.CurrentUserId == 0 || ActiveScenario == 0 || CurrentCaseCl.Instance == null || CurrentCaseCl.Instance.IsReadOnly;
            }
        }

        public static bool ReloadingOnCurrentCaseChange { get; private set; }

        /// <summary>
        /// Products that belong to a graph carry their own case data, so they can come from a case
        /// other than the current one; any other product falls back to the current case.
        /// </summary>
        public static GraphsCaseDataModel GetCaseData(this ForecastProductViewModel product)
        {
            var graphProduct = product as GraphProductViewModel;
            if (graphProduct != null)
            {
                return graphProduct.Model.CaseData;
            }
            return CurrentCaseData;
        }

        /// <summary>
        /// Resolution order: the major phase product of the graph that owns a graph product, then
        /// that of the graph passed in, then the current case's ribbon product for
        /// MajorPhaseProductId.
        /// </summary>
        public static ForecastProductViewModel GetMajorPhaseProduct(this ForecastProductViewModel product, GraphViewModel graph = null)
        {
            var graphProduct = product as GraphProductViewModel;
            if (graphProduct != null)
            {
                GraphDataModel model = graphProduct.Model;
                GraphViewModel matchingGraph = FindMatchingGraph(model.CaseData.CaseId, model.GraphId);
                if (matchingGraph != null && matchingGraph.MajorPhaseProduct != null)
                {
                    return matchingGraph.MajorPhaseProduct;
                }
            }
            if (graph != null && graph.MajorPhaseProduct != null)
            {
                return graph.MajorPhaseProduct;
            }
            return CurrentCaseData.GetRibbonProduct(MajorPhaseProductId);
        }

        /// <summary>
        /// Looks up the product's CumXProd id in its owning graph first, and falls back to the
        /// current case's ribbon product with that id when there is no graph or no match.
        /// </summary>
        public static ForecastProductViewModel GetCumXForecastData(this ForecastProductViewModel product)
        {
            var graphProduct = product as GraphProductViewModel;
            if (graphProduct != null)
            {
                GraphDataModel model = graphProduct.Model;
                GraphViewModel matchingGraph = FindMatchingGraph(model.CaseData.CaseId, model.GraphId);
                if (matchingGraph != null)
                {
                    ForecastProductViewModel cumXProduct = matchingGraph.GetForecastProductById(product.CumXProd);
                    if (cumXProduct != null)
                    {
                        return cumXProduct;
                    }
                }
            }
            return CurrentCaseData.GetRibbonProduct(product.CumXProd);
        }

        /// <summary>
        /// The batch graph is checked first, then the graph being printed, then the open graphs. A
        /// matching id pair therefore resolves to the batch or print graph even if an open graph
        /// shares it.
        /// </summary>
        public static GraphViewModel FindMatchingGraph(int caseId, int graphId)
        {
            if (CurrentBatchGraph != null && CurrentBatchGraph.CaseId == caseId && CurrentBatchGraph.GraphId == graphId)
            {
                return CurrentBatchGraph;
            }
            if (_activePrintGraph != null && _activePrintGraph.CaseId == caseId && _activePrintGraph.GraphId == graphId)
            {
                return _activePrintGraph;
            }
            return Graphs.FirstOrDefault(g => g.CaseId == caseId && g.GraphId == graphId);
        }
        #endregion

        #region Private Variables
        private static int _cachedCaseId;
        private static int _cachedScenarioId;
        private static int _arrowKeyActionCount;

        private static PhdEventMgrCl EventManager { get { return PhdEventMgrCl.EventManager; } }

        public static GraphModeEnum GraphMode { get { return Editor.GraphMode; } }
        public static bool WalkPrecedenceIsProjection { get; set; }

        private static bool _forecastPaneIsVisible = false;
        /// <summary>
        /// The editor is notified on every assignment, even when the value does not change.
        /// </summary>
        public static bool ForecastPaneIsVisible
        {
            get { return _forecastPaneIsVisible; }
            set
            {
                _forecastPaneIsVisible = value;
                Editor.OnForecastPaneVisibilityChanged();
            }
        }

        /// <summary>
        /// The cursor resource is looked up on first use. If MainWindow is not set yet or the
        /// resource is missing, the result stays null and the lookup is retried on the next access.
        /// </summary>
        private static Cursor _moveObjectCursor;
        public static Cursor MoveObjectCursor
        {
            get
            {
                if (_moveObjectCursor == null)
                {
                    _moveObjectCursor = MainWindow?.TryFindResource("GraphsMoveCursor") as Cursor;
                }
                return _moveObjectCursor;
            }
        }
        private static Cursor _mouseOverObjectCursor;
        public static Cursor MouseOverObjectCursor
        {
            get
            {
                if (_mouseOverObjectCursor == null)
                {
                    _mouseOverObjectCursor = MainWindow?.TryFindResource("GraphsSelectCursor") as Cursor;
                }
                return _mouseOverObjectCursor;
            }
        }

        /// <summary>
        /// Resolved lazily from application resources; a missing style stays null and is looked up
        /// again on the next access.
        /// </summary>
        private static Style _graphDocumentPaneStyle;
        public static Style GraphDocumentPaneStyle
        {
            get
            {
                if (_graphDocumentPaneStyle == null)
                {
                    _graphDocumentPaneStyle = Application.Current.TryFindResource("GraphContentPaneStyle") as Style;
                }
                return _graphDocumentPaneStyle;
            }
        }

        private static Style _graphToolPanelStyle;
        public static Style GraphToolPanelStyle
        {
            get
            {
                if (_graphToolPanelStyle == null)
                {
                    _graphToolPanelStyle = Application.Current.TryFindResource("FlyoutContentPaneStyle") as Style;
                }
                return _graphToolPanelStyle;
            }
        }
        private static bool _hideComments;
        private static bool _isDirty;
        private static bool _isGraphTabActive;
        /// <summary>
        /// The field is assigned only when the value changes, and nothing is notified either way.
        /// </summary>
        public static bool IsGraphTabActive
        {
            get { return _isGraphTabActive; }
            set
            {
                if (_isGraphTabActive != value)
                {
                    _isGraphTabActive = value;
                }
            }
        }
        /// <summary>
        /// Setting true marks the current case as changed, but only if it was clean, and then asks
        /// WPF to re-evaluate command CanExecute states so commands such as save update. Setting
        /// false leaves the case's own dirty status untouched.
        /// </summary>
        public static bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                _isDirty = value;
                if (_isDirty && CurrentCaseCl.Instance.Dirty == RecordStatus.Clean)
                {
                    CurrentCaseCl.Instance.Dirty = RecordStatus.Change;
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        public static bool ForceRedrawProducts { get; set; }
        public static bool UpdateEndPointLabelsVisibility { get; set; }
        public static bool RedrawGraphAfterAutoFit { get; set; }

        public static RTXAxisStyleEnum FocusedGraphXAxisStyle { get; set; }

        /// <summary>
        /// True while any open graph is dragging a segment.
        /// </summary>
        public static bool DraggingSegment { get { return Enumerable.Any(Graphs, g => g.DraggingSegment); } }

        public static bool LockingSegments { get; set; }

        /// <summary>
        /// Snaps a date to the first of a month. Days 1 to 16 go to the start of the same month,
        /// and days 17 and later go to the start of the next month. For example, the 17th of March
        /// gives the 1st of April, and a late December date rolls into January of the next year
        /// through AddMonths.
        /// </summary>
        public static DateTime RoundDate(DateTime date)
        {
            if (date.Day > 16)
            {
                return new DateTime(date.Year, date.Month, 1).AddMonths(1);
            }
            else
            {
                return new DateTime(date.Year, date.Month, 1);
            }
        }

        public static bool CaseChangingToNewCase { get; set; }

        public static double FocusedGraphMajPhaseYMin { get; set; }

        /// <summary>
        /// Reading reflects only the active graph. Setting true enables the mode on the active
        /// graph alone (nothing happens without one), while setting false turns it off on every
        /// graph.
        /// </summary>
        public static bool BetaBendModeEnabled
        {
            get { return HasActiveGraph && ActiveGraph.BetaBendMode; }
            set
            {
                if (value)
                {
                    if (HasActiveGraph)
                    {
                        ActiveGraph.BetaBendMode = true;
                    }
                }
                else
                {
                    foreach (GraphViewModel graph in Graphs)
                    {
                        graph.BetaBendMode = false;
                    }
                }
            }
        }

        /// <summary>
        /// With no editor or the primary qualifier selected, the products come from the current
        /// case; otherwise they come from the list built by UpdateQualifierRibbonProducts.
        /// </summary>
        public static List<RibbonForecastProduct> RibbonProducts
        {
            get
            {
                if (Editor == null || Editor.PrimaryQualifierSelected)
                {
                    return CurrentCaseData.RibbonProducts;
                }
                return QualifierRibbonProducts;
            }
        }

        public static List<RibbonForecastProduct> QualifierRibbonProducts
        {
            get { return _qualifierRibbonProducts; }
            set {_qualifierRibbonProducts = value;}
        }

        /// <summary>
        /// Clears the qualifier list first, so it stays empty when the primary qualifier is
        /// selected, and the list must already exist for Clear to run. It then reads the alternate
        /// projections for the given qualifier and pairs each ribbon product with the forecast
        /// product that has the same ProductId, or null if there is none.
        /// </summary>
        public static void UpdateQualifierRibbonProducts(int displayQualifierId)
        {
            QualifierRibbonProducts.Clear();
            if (Editor == null || Editor.PrimaryQualifierSelected)
            {
                return;
            }
            var sbStruc = new qualifierStatusBarStruc { QualifierId = displayQualifierId };
            alternateProjectionsStruc alt = new alternateProjectionsStruc();
            alt.sbStruc = sbStruc;
            CurrentCaseClass.CurrentCaseClassInstance.readCaseProjectionsAlternate(ref alt);
            if (alt == null || alt.ribbonProducts.Count == 0)
            {
                return;
            }
            for (int i = 0; i < alt.ribbonProducts.Count; i++)
            {
                var ribbonProduct = alt.ribbonProducts[i];
                var forecastProduct = alt.forecaseProducts.FirstOrDefault(f => f.ProductId == ribbonProduct.ProductId);
                QualifierRibbonProducts.Add(new RibbonForecastProduct(ribbonProduct, forecastProduct));
            }
        }

        public static int MajorPhaseProductId { get { return CurrentCaseData.MajorPhaseId; } }
        public static int MinorPhaseProductId { get { return CurrentCaseData.MinorPhaseId; } }

        public static bool ForceHistCum { get; set; }

        public static bool ForecastDeclineMode { get; set; }

        public static bool RedrawAllQualifiers { get; set; }

        public static bool RedrawEffectiveQualifiers { get; set; }
        #endregion
        /// <summary>
        /// A print graph, while set, overrides the interactive active graph for every reader of
        /// ActiveGraph.
        /// </summary>
        private static GraphViewModel _activeGraph = null;
        private static GraphViewModel _activePrintGraph = null;
        /// <summary>
        /// The getter prefers the print graph. The setter compares only with the interactive graph:
        /// it does nothing for an unchanged value, otherwise it deactivates the old graph before
        /// activating the new one and flags exactly one chart as active. Setting null also resets
        /// the editor's selection and scale display.
        /// </summary>
        public static GraphViewModel ActiveGraph
        {
            get
            {
                if (_activePrintGraph != null)
                {
                    return _activePrintGraph;
                }
                return _activeGraph;
            }
            private set
            {
                if (_activeGraph == value)
                {
                    return;
                }
                VisuallyActivateDeactivateGraph(_activeGraph, false);
                VisuallyActivateDeactivateGraph(value, true);
                _activeGraph = value;

                if (_activeGraph == null)
                {
                    Editor.OnGraphSelected(null, null);
                    Editor.UpdateEditorOnScaleChange();
                }

                foreach (GraphViewModel graph in Graphs)
                {
                    graph.FlexChartControl.IsActiveGraph = graph == _activeGraph;
                }
            }
        }
        public static GraphViewModel CurrentBatchGraph { get; set; }

        public static bool ProcessingBatchGraphPrint { get; set; }
        /// <summary>
        /// Counts the print graph too, since it goes through the ActiveGraph getter.
        /// </summary>
        public static bool HasActiveGraph { get { return ActiveGraph != null; } }
        /// <summary>
        /// Requires an active graph that has both a selected product and a selected segment.
        /// </summary>
        public static bool HasActiveGraphWithSelectedProductSegment { get { return ActiveGraph != null && ActiveGraph.SelectedProduct != null && ActiveGraph.SelectedSegment != null; } }
        public static GraphProductViewModel ActiveProduct { get { return ActiveGraph?.SelectedProduct; } }

        #region Public Graph Parameters
        public static bool FormBeingDragged { get; set; }
        public static bool CanAnyGraphDrawReferenceLines { get { return Enumerable.Any(Graphs, g => g.CanDrawReferenceLines); } }
        public static bool ZeroingSegment { get; set; }

        public const double RefLineIncrPercent = 5.0;
        #endregion
        public static string DebugText { get; set; }

        #region Graph Indexes
        public static bool SkipEcoEngineUpdate { get; set; }

        public static bool NextPreviousCaseAction { get; set; }

        public static bool OpeningGraph { get; set; }
        #endregion
        /// <summary>
        /// The setter is private, so only code in this class can replace the cached economics
        /// status.
        /// </summary>
        public static PRIVARA.PHD.EcoEngine.EcoStatusStruct cachedEcoStatusStruct { get; private set; }
        #region Economics
        /// <summary>
        /// Uses the economic limit date from the cached economics status when GraphUtil considers
        /// it valid, and otherwise falls back to the current case's own ECL date.
        /// </summary>
        public static DateTime ECL { get { return (!GraphUtil.DateIsValid(cachedEcoStatusStruct.eclDate)) ? CurrentCaseData.EclDate : cachedEcoStatusStruct.eclDate; } }

        #endregion
    }
}
