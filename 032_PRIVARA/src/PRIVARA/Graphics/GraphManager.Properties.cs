/*
 * Holds the static state shared by the graphing layer: the current case data, the open graph view
 * models, reference lines, cached indices, settings flags and the spaghetti plot commands.
 * Handlers for group economic case list events keep SpaghettiPlotViewModel's per-product draw
 * data, projections and selection in step with that list. Every delete path, whether from an event
 * or a command, ends in DeleteSpaghettiPlotCases, which prunes the data, notifies
 * GroupEconomicsViewModel and clears the selection. Registry values for grid colour, history line
 * thickness and paste behaviour are read into static properties. Further helpers derive an axis
 * ceiling from the major-phase volume, build axis unit labels and snap projected values to a
 * product's Y limits.
 */
namespace PRIVARA.Graphics;

using Microsoft.Win32;
using Projections;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using ViewModels;
using PRIVARA.Common;
using PRIVARA.Common.Utilities;
using PRIVARA.Controls;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.Graphics.ProjectSettings;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.GraphProducts;
using PRIVARA.PhdSql.Tables.Rpt;
using PRIVARA.Resources.Properties;
using PRIVARA.Utilities;
using PRIVARA.ViewModels.GroupEconomics;
using Window = System.Windows.Window;

public static partial class GraphManager
{
    #region Properties
    private static readonly localEventCl LocalEvent = new();
    /// <summary>
    /// Tri-state flag that starts as null, so "not yet set" stays distinct from an explicit true or
    /// false.
    /// </summary>
    private static bool? _delayCursorOnKeyDown = null;
    public static GraphsCaseDataModel CurrentCaseData { get; } = new();
    public static bool DimmingAllowed { get; set; } = true;
    public static DateTime BdfStartDate { get; set; } = CurrentUser.DefaultDate;
    public static List<DateTime> HalfDates { get; set; } = [];
    public static List<DateTime> QuarterDates { get; set; } = [];
    public static bool MidPointDrag { get; set; } = false;
    public static bool RedrawStaticData { get; set; } = true;

    public static RCProjDrawMode ProjectionDrawMode = RCProjDrawMode.alwaysTrue;
    public static List<CaseScenarioProductDateStruct> ProductDateDictList { get; } = new List<CaseScenarioProductDateStruct>();
    public static CaseScenarioProductDateStructComparer CaseScenarioProductDateStructComparer { get; } = new();
    public static List<GraphViewModel> Graphs { get; } = [];

    private static List<RibbonForecastProduct> _qualifierRibbonProducts = [];

    /// <summary>
    /// Six entries: the quarter, half and unit slope lines, once for the DaysOfs x-axis style and
    /// once for MatBalTime, so each axis style has its own copy of each line.
    /// </summary>
    public static List<ReferenceLine> GraphReferenceLines { get; private set; } =
    [
        new(
            UIResources.GraphReferenceLineQuarterSlope,
            ReferenceLineType.Quarter
        )
        {
            XAxisType = RTXAxisStyleEnum.DaysOfs
        },
        new(
            UIResources.GraphReferenceLineHalfSlope,
            ReferenceLineType.Half
        )
        {
            XAxisType = RTXAxisStyleEnum.DaysOfs
        },
        new(
            UIResources.GraphReferenceLineUnitSlope,
            ReferenceLineType.Unit
        )
        {
            XAxisType = RTXAxisStyleEnum.DaysOfs
        },
        new(
            UIResources.GraphReferenceLineQuarterSlope,
            ReferenceLineType.Quarter
        )
        {
            XAxisType = RTXAxisStyleEnum.MatBalTime
        },
        new(
            UIResources.GraphReferenceLineHalfSlope,
            ReferenceLineType.Half
        )
        {
            XAxisType = RTXAxisStyleEnum.MatBalTime
        },
        new(
            UIResources.GraphReferenceLineUnitSlope,
            ReferenceLineType.Unit
        )
        {
            XAxisType = RTXAxisStyleEnum.MatBalTime
        },
    ];

    public static bool? ReferenceLineDimmingState { get; set; } = false;
    public static DelegateCommand<Tuple<int, string>> EditGraphNameCommand = new(OnEditGraphName);
    public static bool RefreshGraphMinMax { get; set; } = false;
    public static bool ForceEndpointLabels { get; set; } = false;
    public static bool ShowOOBYValues { get; set; } = true;
    public static ScenarioTreeListCl ScenarioTreeList { get; set; } = new();
    public static byte GridColorByte { get; set; } = DefaultGridByte;
    public static int CachedSegmentIndex { get; set; } = 0;
    public static int CachedDeckIndex { get; set; } = 0;
    public static int CachedProductCaseId { get; set; } = -1;
    /// <summary>
    /// Starts at -1, which is outside the index range of GraphReferenceLines.
    /// </summary>
    public static int SelectedReferenceLine { get; set; } = -1;
    public static bool UpdateAvailableGraphTitles { get; set; } = false;
    private static bool ClearLocks { get; set; } = false;
    public static Dictionary<int, string> ScenarioAbbrs { get; set; } = [];
    private static List<int> GraphIdsToCreateTemplatesFrom { get; } = [];

    /// <summary>
    /// The attribute returned by GetProductStreamCat, from which GetUnitString picks its label
    /// format. Price gives currency per unit. Stream and StreamCategory give currency per graph
    /// base unit when a graph is given. Base gives scaled base units.
    /// </summary>
    public enum ProductAttribute
    {
        Stream,
        StreamCategory,
        Price,
        Base,
    }

    public static long LockedProductUniqueKey { get; set; }

    public static DelegateCommand DeleteSelectedCasesCommand { get; } = new(DeleteSelectedCases, CanDeleteSelectedCases);
    public static DelegateCommand DeleteSelectedCasesAndRecompileCommand { get; } = new(DeleteSelectedCasesAndRecompile, CanDeleteSelectedCases);
    public static ICommand DeselectAllCasesCommand { get; } = new DelegateCommand(DeselectAllCases, CanDeselectAllCases);

    public static DateTime BFactorBendDate { get; set; } = CurrentUser.DefaultDate;

    public static DateTime ZoomedBFactortBendDate { get; set; } = CurrentUser.DefaultDate;
    public static bool SkipRibbonProductsListUpdate { get; set; }
    public static bool UpdatingRibbonProductsList { get; internal set; }

    private static bool NotifyEcoEngine { get; set; } = true;
    public static bool UpdateSegmentVolumes { get; set; } = true;
    /// <summary>
    /// Built during static initialization on Application.Current.Dispatcher. The first use of
    /// GraphManager must therefore happen while a WPF Application exists; otherwise the type
    /// initializer throws.
    /// </summary>
    private static DispatcherTimer _arrowKeyActionTimer = new(
        TimeSpan.FromMilliseconds(2),
        DispatcherPriority.Normal,
        ArrowKeyActionTimerTick,
        Application.Current.Dispatcher);
    public static bool QualifierChanging { get; private set; }
    /// <summary>
    /// Fallback axis offset used by InitializeMaxRCCumVal when no usable volume can be found.
    /// </summary>
    private static double defaultOffset = 100000;
    public static byte DefaultGridByte = 204;
    public static double HistoryStrokeThickness { get; set; } = 0.7;
    public static bool ForceReplaceOnPaste { get; set; } = false;

    public static bool IsProductLocked { get; set; } = false;
    public static bool CaseUpdating { get; set; } = false;
    public static bool CaseSaving { get; set; } = false;
    public static bool CaseChangesCanceled { get; set; } = false;
    public static bool ShowDMinExtendedHandle { get; set; } = false;
    public static bool DMinExtendedHandleDrawn { get; set; } = false;
    #endregion
    #region Commands
    /// <summary>
    /// Marks every product of every open graph as Insert. This only applies to graphs that also
    /// exist in CurrentCaseData.Graphs; view graphs without a case data entry are skipped. ToList
    /// iterates a snapshot of Graphs.
    /// </summary>
    private static void ClearGraphProductsStatusOnCaseTypeChange()
    {
        if (!Graphs.Any())
            return;

        foreach (GraphViewModel graph in Graphs.ToList())
        {
            if (CurrentCaseData.Graphs.Any(g => g.GraphId == graph.GraphId))
            {
                foreach (GraphProductData gp in CurrentCaseData.Graphs.FirstOrDefault(g => g.GraphId == graph.GraphId).productList)
                {
                    // The check skips products that are already Insert, so only products in
                    // another status are changed.
                    if (gp.Status != Common.RecordStatus.Insert)
                        gp.Status = Common.RecordStatus.Insert;
                }
            }
        }
    }

    /// <summary>
    /// Event Handler when selected cases changed on spaghetti plot
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="ea"></param>
    /// <returns></returns>
    private static bool OnSelectedCasesChanged(object sender, PhdEventArgs<List<int>> ea)
    {
        //if the spaghetti plot selection changed, refresh the ribbon panel list with the changes
        SpaghettiPlotViewModel.Instance.GroupEcoCaseListSelectedCasesChanged(ea.Data as List<int>);

        // Always reports the event as handled, whatever the selection held.
        return true;
    }
    /// <summary>
    /// A case or cases were deleted from the Group Economic Case List
    /// </summary>
    /// <returns></returns>
    private static bool OnAllCasesDeleted(object sender, PhdEventArgs<object> ea)
    {
        // Empties the per-case series inside each product entry but keeps the product keys
        // themselves.
        foreach (KeyValuePair<int, SortedDictionary<int, List<double>>> spgDataP in SpaghettiPlotViewModel.Instance.ProductDataToDraw)
        {
            spgDataP.Value.Clear();
        }
        SpaghettiPlotViewModel.Instance.SpaghettiProjections.Clear();
        foreach (KeyValuePair<int, SortedDictionary<int, List<double>>> spgDataP in SpaghettiPlotViewModel.Instance.ProductDataToDraw)
        {
            spgDataP.Value.Clear();
        }
        // The single -1 entry makes the list non-empty, so DeleteSpaghettiPlotCases passes its
        // guard. That lets it still notify GroupEconomicsViewModel and clear
        // SpaghettiPlotViewModel.SelectedCases after the data was emptied above.
        return DeleteSpaghettiPlotCases(new List<int>() { -1 });
    }

    /// <summary>
    /// A case or cases were deleted from the Group Economic Case List
    /// </summary>
    /// <returns></returns>
    private static bool OnCasesDeleted(object sender, PhdEventArgs<List<int>> ea)
    {

        // When the payload is not a List<int>, the cast yields null and the handler returns true
        // without changing anything.
        List<int> deleteList = ea.Data as List<int>;
        if (deleteList != null)
        {
            foreach (int caseId in deleteList)
            {
                SpaghettiPlotViewModel.Instance.SpaghettiProjections.RemoveAll(x => x.CaseId == caseId);
            }

            return DeleteSpaghettiPlotCases(deleteList);

        }
        return true;
    }

    /// <summary>
    /// Shared delete path for events and commands. A null or empty list returns true at once, with
    /// no notification and no change to the selection. Otherwise it removes each listed case id
    /// from the draw data of each product in ProductsToPlot. Products missing from
    /// ProductDataToDraw are skipped, as are ids they do not hold. It then drops the matching
    /// projections, tells GroupEconomicsViewModel to delete its selected cases and empties the
    /// spaghetti plot selection. It always returns true.
    /// </summary>
    private static bool DeleteSpaghettiPlotCases( List<int> deleteList)
    {
        if (deleteList == null || deleteList.Count == 0)
        {
            return true;
        }
        foreach (int product in SpaghettiPlotViewModel.Instance.ProductsToPlot)
        {
            if (SpaghettiPlotViewModel.Instance.ProductDataToDraw.ContainsKey(product))
            {
                foreach (int caseId in deleteList)
                {
                    if (SpaghettiPlotViewModel.Instance.ProductDataToDraw[product].ContainsKey(caseId))
                    {
                        SpaghettiPlotViewModel.Instance.ProductDataToDraw[product].Remove(caseId);
                    }
                }
            }
        }

        foreach (int caseId in deleteList)
        {
            SpaghettiPlotViewModel.Instance.SpaghettiProjections.RemoveAll(x => x.CaseId == caseId);
        }

        // Runs before SelectedCases is cleared below, so the group economics side still sees the
        // current selection when it acts.
        GroupEconomicsViewModel.Instance.OnDeleteSelectedCases();

        //Clear out the selected case list in the spaghetti plot
        SpaghettiPlotViewModel.Instance.SelectedCases.Clear();

        return true;
    }
    /// <summary>
    /// Cases were added to the Group Economic Case List
    /// </summary>
    /// <returns></returns>
    private static bool OnCasesAdded(object sender, PhdEventArgs<List<int>> ea)
    {
        List<int> addedCases = ea.Data as List<int>;
        if (addedCases is null)
        {
            // Unlike the delete handlers, a payload that is not a List<int> is reported as not
            // handled.
            return false;
        }

        SpaghettiPlotViewModel.Instance.GroupEcoCaseListChanged(addedCases, SpaghettiProjection.SpaghettiProjectionEnum.Add);

        return true;
    }

    private static bool OnBeginNormalizationChanged(object sender, PhdEventArgs<object> ea)
    {
        // Only raises the flag and reports the event as handled; nothing else is recalculated
        // here.
        BeginNormalizationChanged = true;
        return true;
    }
    private static bool OnNormalizedOnChanged(object sender, PhdEventArgs<object> ea)
    {
        NormalizedOnChanged = true;
        return true;
    }
    private static bool OnGatherUntilChanged(object sender, PhdEventArgs<object> ea)
    {
        GatherUntilChanged = true;
        return true;
    }
    /// <summary>
    /// Sorts ascending by GraphOrder and breaks ties by ascending UserId. It returns 0 only when
    /// both values are equal.
    /// </summary>
    public class GraphListSortByGraphOrder : IComparer<GraphStruc>
    {
        public int Compare(GraphStruc x, GraphStruc y)
        {
            if (x.GraphOrder > y.GraphOrder)
                return 1;

            if (x.GraphOrder < y.GraphOrder)
                return -1;
            else
            {
                if (x.UserId > y.UserId)
                    return 1;
                if (x.UserId < y.UserId)
                    return -1;
                else
                    return 0;
            }
        }
    }

    /// <summary>
    /// Removes graphs by style. When nonMatchItems is true, every graph whose style differs from
    /// graphStyle goes; when false, every graph with that style goes. Ids are gathered first so the
    /// removal loop does not change CurrentCaseData.Graphs while it is being enumerated. For each
    /// id, the matching record is marked Delete with BiggieOn off and then taken out of the list.
    /// The list and the manager are flagged dirty, the view model graph is removed if one is open,
    /// and "GraphRemoved" is fired with the id.
    /// </summary>
    private static void RemoveSpecificGraphs(GraphStyleEnum graphStyle, bool nonMatchItems)
    {
        List<int> graphIdsToRemove = new();
        foreach (GraphStruc gs in CurrentCaseData.Graphs)
        {
            if (nonMatchItems)
            {
                if ((GraphStyleEnum)gs.GraphStyle != graphStyle)
                {
                    graphIdsToRemove.Add(gs.GraphId);
                }
            }
            else if ((GraphStyleEnum)gs.GraphStyle == graphStyle)
            {
                graphIdsToRemove.Add(gs.GraphId);
            }
        }

        foreach (int graphId in graphIdsToRemove)
        {
            for (int i = 0; i < CurrentCaseData.Graphs.Count; i++)
            {
                GraphStruc gs = CurrentCaseData.Graphs[i];
                if (gs.GraphId == graphId)
                {
                    gs.BiggieOn = false;
                    gs.Status = RecordStatus.Delete;
                    CurrentCaseData.Graphs[i] = gs;
                    CurrentCaseData.Graphs.RemoveAt(i);
                    CurrentCaseData.Graphs.ListDirty = true;
                    IsDirty = true;

                    GraphViewModel graph = Graphs.FirstOrDefault(g => g.GraphId == graphId);
                    if (graph != null)
                    {
                        RemoveGraph(graph);
                    }

                    EventManager.Fire("GraphRemoved", Editor, new PhdEventArgs<string>("GraphRemoved", graphId));
                    // Stops at the first record with this id, so each collected id removes one
                    // record.
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Delete the selected cases from the group economic case list
    /// </summary>
    private static void DeleteSelectedCases()
    {
        // Passes a snapshot of the selection, because DeleteSpaghettiPlotCases clears
        // SelectedCases at its end.
        DeleteSpaghettiPlotCases(SpaghettiPlotViewModel.Instance.SelectedCases.ToList());
    }
    /// <summary>
    /// Delete the selected cases from the group economic case list and Recompile Cases
    /// </summary>
    private static void DeleteSelectedCasesAndRecompile()
    {
        // Deletion runs before the compile command is executed.
        DeleteSelectedCases();
        GroupEconomicsViewModel.Instance.OnCompileDataCommandExecuted();
    }
    /// <summary>
    /// Deselect all cases in spagehtti plot select cases
    /// </summary>
    private static void DeselectAllCases()
    {
        // Unmarks each selected case on every spaghetti plot graph. It uses the graph's first
        // product whose ProductId is not 4, and skips the graph when there is none.
        foreach (GraphViewModel graph in GraphManager.Graphs)
        {
            if (graph.GraphStyle == GraphStyleEnum.spaghettiPlot)
            {
                foreach (int caseId in SpaghettiPlotViewModel.Instance.SelectedCases)
                {
                    GraphProductViewModel? product = graph.Products.FirstOrDefault(p => p.ProductId != 4);
                    if (product != null)
                    {
                        graph.MarkCaseSelected(product, false, caseId);
                    }
                }
            }
        }

        // Cleared only after the loops above, which read SelectedCases. The now-empty list is then
        // sent to GroupEconomicsViewModel so both views show no selection.
        SpaghettiPlotViewModel.Instance.SelectedCases.Clear();
        GroupEconomicsViewModel.Instance.SelectCases(SpaghettiPlotViewModel.Instance.SelectedCases);
    }
    #endregion

    #region Methods
    /// <summary>
    /// Does nothing unless normalized curve graphs are in use. The product is removed from
    /// ProductsToPlot only when no graph in CurrentCaseData lists it by CorpProductId.
    /// </summary>
    public static void RemoveProductFromProductsToPlot(int productId)
    {
        if (SpaghettiPlotViewModel.Instance.UseNormalizedCurveGraphs)
        {
            //by default on the spaghettiplot only 1 product (Net Before Tax Cash Flow) is used for the spaghetti plot and it is not visible on any graph, but it is always checked in the ribbon panel
            //So to be able to uncheck it in the ribbon panel we should remove it from the the list of products to plot.
            bool remove = true;
            foreach (GraphStruc gs in CurrentCaseData.Graphs)
            {
                if (gs.productList.Any(p => p.CorpProductId == productId))
                {
                    remove = false;
                    break;
                }
            }
            if (remove)
            {
                SpaghettiPlotViewModel.Instance.ProductsToPlot.Remove(productId);
            }
        }
    }
    /// <summary>
    /// CanExecute method for deleting cases on the spaghetti plot. Determines if we currently have cases selected.
    /// </summary>
    /// <returns></returns>
    private static bool CanDeleteSelectedCases()
    {
        // Same condition as CanDeselectAllCases: both commands are enabled only while at least one
        // spaghetti plot case is selected.
        return SpaghettiPlotViewModel.Instance.SelectedCases.Count > 0;
    }
    /// <summary>
    /// CanExecute method for deselecting all cases on the spaghetti plot. Determines if we currently have cases selected.
    /// </summary>
    /// <returns></returns>
    private static bool CanDeselectAllCases()
    {
        return SpaghettiPlotViewModel.Instance.SelectedCases.Count > 0;
    }

    /// <summary>
    /// Intilalize the maxRCCumVal based on the largest volume
    /// </summary>
    /// <param name="ruleOffset"></param>
    public static void InitializeMaxRCCumVal(ref double ruleOffset)
    {
        ForecastProductViewModel majorPhaseProduct = GetMajorPhaseProduct(ActiveProduct);

        if (majorPhaseProduct == null)
        {
            ruleOffset = defaultOffset;
            return;
        }

        if (!GetProdDates(CurrentCaseData, GraphManager.ActiveScenario, 0,
            majorPhaseProduct.ProductId, false, out ProdDates prodDates))
        {
            ruleOffset = majorPhaseProduct.OrigUlt > 0 ? majorPhaseProduct.OrigUlt : defaultOffset;
            return;
        }

        // Uses projection or history precedence for the lookup, following the current case
        // setting.
        var prec = PRIVARA.ViewModels.CurrentCaseCl.Instance.ProjectionHasPrecedence ? Precedence.Projection : Precedence.History;
        if (!PRIVARA.PHD.EcoEngine.CaseEco.Instance.GetProductValue(
                    CurrentCaseId, GraphManager.ActiveScenario, 0
                                , majorPhaseProduct.ProductId
                                , majorPhaseProduct.StreamId
                                , (int)majorPhaseProduct.StreamInterest
                                , CurrentUser.DefaultDate, prodDates.maxFormDate
                                , prec
                                , out double whatIsThis))
        {
            ruleOffset = majorPhaseProduct.OrigUlt > 0 ? majorPhaseProduct.OrigUlt : defaultOffset;
            return;
        }

        if (whatIsThis <= 0)
        {
            ruleOffset = majorPhaseProduct.OrigUlt > 0 ? majorPhaseProduct.OrigUlt : defaultOffset;
            return;
        }

        // Worked example: a value of 3456 gives logMax 3.54. On a linear x axis, power =
        // ceil(3.54) - 1 = 3, so p = 1000 and the result is ceil(3.456) * 1000 = 4000. On any
        // other axis, or with no active graph, it becomes 10^ceil(3.54) = 10000.
        double logMax = Math.Log10(whatIsThis);

        if (ActiveGraph != null && ActiveGraph.IsXAxisLinear())
        {
            int power = (int)(Math.Ceiling(logMax) - 1);
            double p = Math.Pow(10, power);
            whatIsThis = Math.Ceiling(whatIsThis / p) * p;
        }
        else
        {
            whatIsThis = Math.Pow(10, Math.Ceiling(logMax));
        }

        ruleOffset = whatIsThis;
    }

    /// <summary>
    /// Resets the cached eco status to a default instance.
    /// </summary>
    public static void ClearCachedEcoStatusStruct()
    {
        cachedEcoStatusStruct = new EcoStatusStruct();
    }

    /// <summary>
    /// Reads "GridLineColor" from the registry as a grey level and clamps it to 0–255. A missing
    /// value falls back to DefaultGridByte. A value that is not numeric, or any exception, leaves x
    /// at DefaultGridByte. The finally block still applies x, and only when it differs from
    /// GridColorByte does every open chart redraw its grid and axis lines.
    /// </summary>
    public static void SetGridColorInt()
    {
        byte x = DefaultGridByte;

        try
        {
            string? rgb = RegFunc.GetValue("GridLineColor");

            if (string.IsNullOrEmpty(rgb))
            {
                rgb = x.ToString();
            }

            if (double.TryParse(rgb, out double dX))
            {
                if (dX <= 0)
                {
                    x = 0;
                }
                else if (dX >= 255)
                {
                    x = 255;
                }
                else
                {
                    x = (byte)dX;
                }

                // Darkness is the inverse of the grey level as a percentage. For example, 204
                // gives 100 - 204 / 255 * 100 = 20. It is computed from the parsed value before
                // clamping.
                GraphSettingsViewModel.Instance.GridLineDarknessPercentage = (int)(100 - dX / 255 * 100);
            }
        }
        catch
        {

        }
        finally
        {
            if (x != GridColorByte)
            {
                GridColorByte = x;

                if (Graphs.Any())
                {
                    foreach (GraphViewModel graphVm in Graphs)
                    {
                        graphVm.FlexChartControl.UpdateGridAxisLineColors();
                    }
                }
            }
        }
    }

    /// <summary>
    /// The registry holds the thickness in tenths. For example, "7" gives 0.7, values above 20 give
    /// 2.0, and values of 1 or less give 0.1. A missing value, or one containing a decimal point,
    /// keeps the 0.7 default and writes that default times ten back. Exceptions are swallowed,
    /// leaving whatever thickness was set before the failure.
    /// </summary>
    public static void SetHistoryStrokeThickness()
    {
        HistoryStrokeThickness = 0.7;

        try
        {
            string? historyLineThickness = RegFunc.GetValue("HistoryLineThickness");
            if (string.IsNullOrEmpty(historyLineThickness) || historyLineThickness.Contains('.'))
            {
                RegFunc.SetValue("HistoryLineThickness", HistoryStrokeThickness * 10);
            }
            else if (double.TryParse(historyLineThickness, out double lineThicknessValue))
            {
                if (lineThicknessValue > 20)
                {
                    HistoryStrokeThickness = 2.0;
                }
                else if (lineThicknessValue <= 1)
                {
                    HistoryStrokeThickness = 0.1;
                }
                else
                {
                    HistoryStrokeThickness = lineThicknessValue / 10;
                }
            }
        }
        catch
        {

        }
    }

    public static void SetPasteOptions()
    {
        try
        {
            // TryParse yields false for a missing or non-boolean value, so paste replacement is on
            // only when the registry holds a parsable true.
            _ = bool.TryParse(RegFunc.GetValue("ReplaceOnPaste"), out bool result);
            ForceReplaceOnPaste = result;
        }
        catch
        {
            ForceReplaceOnPaste = false;
        }
    }

    public static void ClearCachedScenarioList()
    {
        ScenarioTreeList.ScenarioTreeList.Clear();
    }

    /// <summary>
    /// Use this method to get the right unit string on graph's axis.
    /// </summary>
    public static string GetUnitString(ForecastProductViewModel? product, GraphViewModel? graph)
    {
        string Result = string.Empty;
        if (product is null)
        {
            return Result;
        }

        // Standard names for unit ids 28 and 30; Stream labels pick between them by the graph's
        // base unit.
        string mcfUnit = UnitsCls.GetUnitStdName(28);
        string mmbtUnit = UnitsCls.GetUnitStdName(30);

        int unitId = -1;
        int dunitId = -1;

        if (CurrentCaseData.GetConventionUnitStruc(product.ProductId, out CorpConventionUnitStruc convTypes))
        {
            if (product.ProductType == Product_TypesEnum.Ratio)
            {
                unitId = convTypes.NUnitId;
                dunitId = convTypes.DUnitId;
            }
            else
            {
                unitId = convTypes.NBaseUnitId;
                dunitId = convTypes.DBaseUnitId;
            }
        }
        else
        {
            return Result;
        }

        GraphProductViewModel? graphProduct = product as GraphProductViewModel;

        if (!GetProductStreamCat(product, out ProductAttribute attr))
        {
            return Result;
        }

        string prefix = string.Empty;
        int unitScaleCount = 0;

        // Without a graph or a graph product, the plain unit name is the result. The Stream and
        // StreamCategory cases below leave it in place when graph is null, so such a label carries
        // no currency.
        if (graph is null || graphProduct is null)
        {
            //This is a history product? get the haders for this product
            Result = UnitsCls.GetUnitName(unitId, dunitId);
        }
        else if (graphProduct != null)
        {
            // The scale prefix is used only when the denominator is not the scaled part.
            // UnitScaleCount is still passed on for Base labels either way.
            if (!graphProduct.ScaleDenominator)
            {
                prefix = GetProductPrefix(graphProduct.UnitScaleCount);
            }
            unitScaleCount = graphProduct.UnitScaleCount;
        }


        switch (attr)
        {
            case ProductAttribute.Price:
                // For example, with UnitScaleCount 2 and ScaleDenominator false, a Price label is
                // "MM", then the currency symbol, "/" and the unit name.
                Result = $"{prefix}{UnitsCls.currencySymbol}/{UnitsCls.GetUnitName(unitId, dunitId)}";
                break;

            case ProductAttribute.Stream:
            case ProductAttribute.StreamCategory:
                if (graph != null)
                {
                    string unit = graph.GraphData.BaseUnit == (int)GraphBaseUnitEnum.VolPerDay ? mcfUnit : mmbtUnit;
                    Result = $"{prefix}{UnitsCls.currencySymbol}/{unit}";
                }
                break;

            // For anything else, just use the base units
            case ProductAttribute.Base:
                Result = UnitsCls.GetScaledUnits(graphProduct, unitId, dunitId, unitScaleCount);
                break;
        }

        return Result;
    }

    /// <summary>
    /// Maps scale counts 1 to 4 onto fixed prefixes; any other count, including 0 and negatives,
    /// gives an empty prefix.
    /// </summary>
    private static string GetProductPrefix(int unitScaleCount)
    {
        string retVal = string.Empty;

        switch (unitScaleCount)
        {
            case 1:
                retVal = "M";
                break;
            case 2:
                retVal = "MM";
                break;
            case 3:
                retVal = "B";
                break;
            case 4:
                retVal = "T";
                break;
        }

        return retVal;
    }

    /// <summary>
    /// Gets the projection-only value of the product on date and snaps it to the product's MinY or
    /// MaxY. It returns false, with q = -1, if the product, segment, date or active graph is
    /// missing or invalid. It also returns false if the value lookup fails or the graph has no
    /// start and end dates.
    /// </summary>
    public static bool GetProductValueTruncate(ForecastProductViewModel? selectedProduct, SegmentViewModel? selectedSegment, ref DateTime date, out double q)
    {
        q = -1;

        if (selectedProduct is null
            || selectedSegment is null
            || !GraphUtil.DateIsValid(date)
            || ActiveGraph is null)
        {
            return false;
        }

        if (!PRIVARA.PHD.EcoEngine.CaseEco.Instance.GetProductValue(
            CurrentCaseId
            , ActiveScenario
            , 0
            , selectedProduct.ProductId
            , selectedProduct.StreamId
            , (int)selectedProduct.StreamInterest
            , date
            , CurrentUser.DefaultDate
            , Precedence.ProjectionOnly
            , out q))
        {
            return false;
        }

        if (!ActiveGraph.GraphData.GetGraphStartEndDates(out DateTime xMinDate, out DateTime xMaxDate))
        {
            return false;
        }

        int month = 1;
        // Within one month of either end of the graph's date range, the unsnapped value is
        // returned.
        if (date <= xMinDate.AddMonths(month) || date >= xMaxDate.AddMonths(-month))
        {
            return true;
        }

        double y1 = selectedProduct.MinY;
        double y2 = selectedProduct.MaxY;

        // Out-of-range values clamp to the nearer limit; values inside the range snap to the
        // closer limit.
        if (q < y1)
        {
            q = y1;
        }
        else if (q > y2)
        {
            q = y2;
        }
        else if (ActiveGraph.IsYAxisLog())
        {
            // On a log Y axis closeness is measured in decades. With MinY 10 and MaxY 1000, q = 50
            // gives 0.70 against 1.30 and snaps to 10, while q = 200 gives 1.30 against 0.70 and
            // snaps to 1000.
            double diff1 = Math.Abs(Math.Log10(q) - Math.Log10(y1));
            double diff2 = Math.Abs(Math.Log10(q) - Math.Log10(y2));
            q = diff1 < diff2 ? y1 : y2;
        }
        else
        {
            // On a linear axis, q = 200 with the same limits gives 190 against 800 and snaps to
            // 10.
            q = Math.Abs(q - y1) < Math.Abs(q - y2) ? y1 : y2;
        }

        return true;
    }

    #endregion
}
