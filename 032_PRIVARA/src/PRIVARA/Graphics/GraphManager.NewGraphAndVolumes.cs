/*
 * Builds new graph records for the current case and computes the numbers the graph editor shows
 * while forecast segments are edited. NewGraph fills a GraphStruc with common defaults, then with
 * style-specific axis rules and products for rate-time, spaghetti and rate-cum graphs. It then
 * applies specialty 1/Q overrides and an optional template, adds the graph to
 * CurrentCaseData.Graphs and fires Case_GraphAdded. UpdateSegmentVolume asks CaseEco for
 * cumulative and remaining volumes, scales them with ScaleVolumes and pushes them to the Editor
 * labels. The rest covers projection start limits, end-point label flags, and the B-factor bend
 * mode of ActiveGraph and its selected segment.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.EventManager;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.GraphProducts;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.Graphics.Projections;

namespace PRIVARA.Graphics
{
    /// <summary>
    ///     Contains all the public functionality for manipulating graphs from the CurrentCaseData
    /// </summary>
    public static partial class GraphManager
    {
        #region Projections

        #region Graphs

        /// <summary>
        ///     Create a new graph.  Should be a RC, RA or RT style graph. Preferably use CurrentCaseData funtions rather than this
        ///     one to create new graphs
        /// </summary>
        /// <param name="newGraphStyle">RA, RC or RT</param>
        /// <param name="specialtyGraphEnum">ando one of the specialty graphs</param>
        /// <param name="label">Graph label</param>
        /// <param name="setDirty">Mark the case dirty</param>
        /// <param name="slotNumber">Order of the graph in the case</param>
        /// <param name="graphTemplateId">Apply a template to the new graph</param>
        /// <param name="productId">Select product for reverse graph</param>
        /// <param name="saveNewGraphAsTemplate">If True will make this graph that can be saved as a new graph template</param>
        /// <returns></returns>
        public static int NewGraph(GraphStyleEnum newGraphStyle,
            SpecialtyGraphEnum specialtyGraphEnum,
            string label,
            bool setDirty = true,
            int slotNumber = -1,
            int graphTemplateId = 0,
            int productId = -1,
            bool saveNewGraphAsTemplate = false)
        {
            // The struct is cleared before use, so every field not set below keeps whatever Clear
            // gives it.
            var newGraph = new GraphStruc();
            newGraph.Clear();
            // New graphs get a temporary negative ID one below the smallest existing ID, or -1
            // when every ID is positive. With IDs {5, -2} the new ID is -3; with {3, 7} it is -1.
            // The order is slotNumber when given, or one past the highest order: orders {0, 1, 2}
            // give 3.
            if (CurrentCaseData.Graphs.Any())
            {
                var minGraphId = CurrentCaseData.Graphs.Min(g => g.GraphId);
                var maxOrder = CurrentCaseData.Graphs.Max(g => g.GraphOrder);
                if (minGraphId > 0)
                    newGraph.GraphId = -1;
                else
                    newGraph.GraphId = minGraphId - 1;
                if (slotNumber >= 0)
                    newGraph.GraphOrder = slotNumber;
                else
                {
                    // A negative highest order restarts numbering at 0 rather than continuing
                    // below zero.
                    if (maxOrder < 0)
                        newGraph.GraphOrder = 0;
                    else
                        newGraph.GraphOrder = maxOrder + 1;
                }
            }
            else
            {
                // An empty graph list starts both the temporary ID sequence and the ordering.
                newGraph.GraphId = -1;
                newGraph.GraphOrder = 0;
            }
            newGraph.BaseUnit = (byte)GraphBaseUnitEnum.VolPerMonth; // default to time
            newGraph.CaseCaseId = CurrentCaseId;
            newGraph.ComPsize = 97;
            newGraph.ComVsize = 97;
            newGraph.GraphOpacity = 1.0;
            newGraph.GraphStartColor = Colors.White;
            newGraph.GraphEndColor = Colors.White;
            // The background is an opaque light gray, and the end color copies the start color so
            // the fill has no gradient.
            newGraph.BackStartColor = Color.FromArgb(255, 192, 192, 192);
            newGraph.BackEndColor = newGraph.BackStartColor;
            newGraph.BackOpacity = 1.0;
            newGraph.GraphTemplateId = 0;
            newGraph.GridColor = Colors.Black;
            newGraph.IsIpPlot = false;
            newGraph.PointSize = 1;
            newGraph.TemplateVersion = new Guid();
            newGraph.Status = RecordStatus.Clean;
            newGraph.TitleQualifierIdOne = 0;
            newGraph.TitleQualifierIdTwo = 0;
            newGraph.TitleScenarioIdOne = 1;
            newGraph.TitleScenarioIdTwo = 0;

            // When creating a new graph, Save the graph as a new Graph Template on Case Graph Close.
            if (saveNewGraphAsTemplate)
                GraphIdsToCreateTemplatesFrom.Add(newGraph.GraphId);

            // This placeholder is replaced in each style branch before it is added to
            // GraphStartEndList.
            var gse = new GraphStartEndStruc();
            DateTime d;
            // Only these three styles get a label, axis rules and products here; any other style
            // keeps only the common defaults set above.
            switch (newGraphStyle)
            {
                case GraphStyleEnum.rateTime:
                    newGraph.Label = label;
                    newGraph.GraphStyle = (int)GraphStyleEnum.rateTime;
                    newGraph.GraphType = (int)GraphTypeEnum.semilog;
                    newGraph.NumLogCycles = 4;
                    newGraph.RCXMax = 0.0d;
                    newGraph.RCXMin = 0.0d;
                    newGraph.RCXProd = 0;
                    newGraph.RtAxisStyle = RTXAxisStyleEnum.MonthsOfs;
                    newGraph.RTNumberYears = 50;
                    // The first year is three years before the report date. For a report date in
                    // year Y, RTStartYear is Y-3. If the report date is invalid, the fallback is
                    // January 1 ten years before the current year, so with current year Y the
                    // start year is Y-13.
                    d = CurrentCaseData.ReportDate;
                    if (!GraphUtil.DateIsValid(d))
                    {
                        var today = DateTime.Today;
                        today = new DateTime(today.Year, 1, 1);
                        d = today.AddYears(-10);
                    }
                    d = d.AddYears(-3);
                    newGraph.RTStartYear = d.Year;

                    // The axis span is stored as rules rather than fixed dates: the start follows
                    // the report date with offset 10, and the end is a fixed number of years with
                    // offset 30. Both rules point at the new graph's temporary ID.
                    newGraph.GraphStartEndList.Clear();
                    gse = new GraphStartEndStruc
                    {
                        GraphStartOrEnd = GraphStartOrEndEnum.Start,
                        GraphRuleOffset = 10,
                        GraphStartEndId = -1,
                        GraphStartEndRule = GraphStartEndRuleEnum.ReportDate,
                        ParentId = newGraph.GraphId,
                        Status = RecordStatus.Clean
                    };
                    newGraph.GraphStartEndList.Add(gse);
                    gse = new GraphStartEndStruc
                    {
                        GraphStartOrEnd = GraphStartOrEndEnum.End,
                        GraphRuleOffset = 30,
                        GraphStartEndId = -1,
                        GraphStartEndRule = GraphStartEndRuleEnum.FixedNumberOfYears,
                        ParentId = newGraph.GraphId,
                        Status = RecordStatus.Clean
                    };
                    newGraph.GraphStartEndList.Add(gse);

                    // Corporate product 1 goes on the left axis at order 0 with graph product ID
                    // -1, and product 2 goes on the right axis at order 1 with ID -2. NumLogCycles
                    // is already set at this point, and AddRTProduct needs it for normalized Y
                    // ranges.
                    AddRTProduct(-1, 1, 0, TitlePositionEnum.Left, ref newGraph);
                    AddRTProduct(-2, 2, 1, TitlePositionEnum.Right, ref newGraph);
                    break;
                case GraphStyleEnum.spaghettiPlot:
                    newGraph.Label = label;
                    newGraph.GraphStyle = (int)GraphStyleEnum.spaghettiPlot;
                    newGraph.GraphType = (int)GraphTypeEnum.semilog;
                    newGraph.NumLogCycles = 5;
                    newGraph.RCXMax = 0.0d;
                    newGraph.RCXMin = 0.0d;
                    // RCXProd takes productId exactly as passed, before the -1 substitution
                    // further down.
                    newGraph.RCXProd = productId;
                    newGraph.RtAxisStyle = RTXAxisStyleEnum.MonthsOfs;
                    newGraph.RTNumberYears = 31;
                    // The start year is one year before 1900, so RTStartYear is 1899. It then
                    // becomes the hard-date offset of the start rule, and RTNumberYears (31)
                    // becomes the offset of the fixed-years end rule.
                    var i = new DateTime(1900, 1, 1);
                    d = i.AddYears(-1);
                    newGraph.RTStartYear = d.Year;

                    gse = new GraphStartEndStruc();
                    gse.Clear();
                    gse.ParentId = newGraph.GraphId;
                    gse.GraphStartEndRule = GraphStartEndRuleEnum.HardDate;
                    gse.GraphRuleOffset = newGraph.RTStartYear;
                    gse.GraphStartOrEnd = GraphStartOrEndEnum.Start;
                    gse.Status = RecordStatus.Clean;
                    newGraph.GraphStartEndList.Add(gse);
                    gse = new GraphStartEndStruc();
                    gse.Clear();
                    gse.ParentId = newGraph.GraphId;
                    gse.GraphStartEndRule = GraphStartEndRuleEnum.FixedNumberOfYears;
                    gse.GraphRuleOffset = newGraph.RTNumberYears;
                    gse.GraphStartOrEnd = GraphStartOrEndEnum.End;
                    gse.Status = RecordStatus.Clean;
                    newGraph.GraphStartEndList.Add(gse);

                    // A productId of -1 means the left-axis product is the major phase product.
                    if (productId == -1)
                        productId = MajorPhaseProductId;
                    AddRTProduct(-1,
                        productId,
                        0,
                                            TitlePositionEnum.Left, ref newGraph);
                    // Corporate product 4 goes on the right axis. In a normalized curve case
                    // AddRTProduct gives it a MinY of 0.1 instead of 1000.
                    AddRTProduct(-2, 4, 1, TitlePositionEnum.Right, ref newGraph);

                    #region Update spaghetti plot info

                    // Each product is registered with the spaghetti plot view model once. Its data
                    // slot is keyed by product and then by the current case ID, starting as an
                    // empty list. Normalized values are then loaded for scenario -1.
                    if (!SpaghettiPlotViewModel.Instance.ProductsToPlot.Contains(productId))
                    {
                        SpaghettiPlotViewModel.Instance.ProductsToPlot.Add(productId);

                        if (!SpaghettiPlotViewModel.Instance.ProductDataToDraw.ContainsKey(productId))
                        {
                            var productValueCompleteCaseDictionary = new SortedDictionary<int, List<double>>();
                            productValueCompleteCaseDictionary.Add(CurrentCaseCl.Instance.CaseId, new List<double>());
                            SpaghettiPlotViewModel.Instance.ProductDataToDraw.Add(productId, productValueCompleteCaseDictionary);
                        }

                        ObservableCollection<int> scenarioIdsList = new ObservableCollection<int>() { -1 };
                        GetNormalizedValues(productId, scenarioIdsList);
                    }

                    #endregion

                    break;

                // Unlike the rate-time branch, products are added before the start/end rules here.
                // Both rules are hard dates, with offsets 0 and 10.
                case GraphStyleEnum.rateCum:
                    newGraph.Label = label;
                    newGraph.GraphStyle = (int)GraphStyleEnum.rateCum;
                    newGraph.GraphType = (int)GraphTypeEnum.semilog;
                    newGraph.NumLogCycles = 4;
                    newGraph.RCXMax = 0d;
                    newGraph.RCXMin = 0d;
                    newGraph.RCXProd = MajorPhaseProductId;
                    newGraph.RtAxisStyle = RTXAxisStyleEnum.MonthsOfs;
                    newGraph.RTNumberYears = 0;
                    newGraph.RTStartYear = 0;

                    AddRCProduct(-1,
                        1,
                        0,
                        TitlePositionEnum.Left, ref newGraph);
                    AddRCProduct(-2, 2, 1, TitlePositionEnum.Right, ref newGraph);

                    newGraph.GraphStartEndList.Clear();
                    gse = new GraphStartEndStruc
                    {
                        GraphStartOrEnd = GraphStartOrEndEnum.Start,
                        GraphRuleOffset = 0,
                        GraphStartEndId = -1,
                        GraphStartEndRule = GraphStartEndRuleEnum.HardDate,
                        ParentId = newGraph.GraphId,
                        Status = RecordStatus.Clean
                    };
                    newGraph.GraphStartEndList.Add(gse);
                    gse = new GraphStartEndStruc
                    {
                        GraphStartOrEnd = GraphStartOrEndEnum.End,
                        GraphRuleOffset = 10,
                        GraphStartEndId = -1,
                        GraphStartEndRule = GraphStartEndRuleEnum.HardDate,
                        ParentId = newGraph.GraphId,
                        Status = RecordStatus.Clean
                    };
                    newGraph.GraphStartEndList.Add(gse);

                    break;
            }

            // Specialty settings run after the style branch and override its base unit, label,
            // graph type, log cycles and axis style. Any other enum value leaves the style
            // settings as they are.
            switch (specialtyGraphEnum)
            {
                case SpecialtyGraphEnum.OneOverQ:
                    NewOneOverQGraph(ref newGraph);
                    break;
                case SpecialtyGraphEnum.OneOverQLog:
                    NewOneOverQLogGraph(ref newGraph);
                    break;
            }

            // Reverse graphs should never be created from template
            if (newGraphStyle != GraphStyleEnum.spaghettiPlot)
                ApplyTemplate(ref newGraph, graphTemplateId);

            // Marking the list dirty is separate from the case-wide IsDirty flag, which only
            // changes when setDirty is true. The searchable graph list is then reloaded so it
            // includes the new graph.
            CurrentCaseData.Graphs.Add(newGraph);
            CurrentCaseData.Graphs.ListDirty = true;
            if (setDirty)
                IsDirty = true;
            SearchableGraphsViewModel.Instance.LoadData();

            // Listeners receive the struct and its GraphOrder in the event arguments.
            PhdEventArgs<string> phdEventsArgs = new PhdEventArgs<string>("Graph Added", newGraph.GraphOrder);
            EventManager.Fire("Case_GraphAdded", newGraph, phdEventsArgs);

            // This is the ID of the struct as it stands after any template was applied.
            return newGraph.GraphId;
        }

        /// <summary>
        /// Templates are reloaded with getAll before each copy. The whole struct is then replaced
        /// by outGraph, so the earlier settings survive only as far as CopyTemplateToGraphStruct
        /// carries them over. The label, name and protection outputs are discarded.
        /// </summary>
        private static void ApplyTemplate(ref GraphStruc newGraph, int templateId)
        {
            GraphTemplateClass.GraphTemplateClassInstance.getAll();
            GraphTemplateManager.CopyTemplateToGraphStruct(
                newGraph,
                templateId,
                out string outLabel,
                out int templNameXmlId,
                out ProtectionLevels outPreservation,
                true,
                false,
                out GraphStruc outGraph);
            newGraph = outGraph;
        }

        /// <summary>
        /// Appends product data built by the case for the given graph and corporate product, with
        /// no changes to its Y range.
        /// </summary>
        private static void AddRCProduct(int graphProductId, int corpProductId, int productOrder, TitlePositionEnum titlePosition,
            ref GraphStruc newGraph)
        {
            var gpd = CurrentCaseData.GetNewGraphProductData(newGraph.GraphId,
                graphProductId,
                corpProductId,
                productOrder,
                titlePosition);
            newGraph.productList.Add(gpd);
        }

        /// <summary>
        /// Like AddRCProduct, except that normalized curve cases get a fixed Y range of
        /// NumLogCycles decades. With 4 cycles and MinY 1000, MaxY is 10,000,000. With product 4 on
        /// 5 cycles, the range is 0.1 to 10,000. NumLogCycles must therefore be set before this is
        /// called.
        /// </summary>
        private static void AddRTProduct(int graphProductId, int corpProductId, int productOrder, TitlePositionEnum titlePosition,
            ref GraphStruc newGraph)
        {
            var gpd = CurrentCaseData.GetNewGraphProductData(newGraph.GraphId,
                graphProductId,
                corpProductId,
                productOrder,
                titlePosition);
            if (CurrentCaseData.IsNormalizedCurveCase)
            {
                if (corpProductId == 4)
                    gpd.MinY = 0.1;
                else
                    gpd.MinY = 1000;

                gpd.MaxY = gpd.MinY * Math.Pow(10, newGraph.NumLogCycles);
            }
            newGraph.productList.Add(gpd);
        }

        /// <summary>
        /// Replaces the caller's label with the resource name and switches to a cartesian graph in
        /// daily rate units on a material balance time axis.
        /// </summary>
        private static void NewOneOverQGraph(ref GraphStruc newGraph)
        {
            newGraph.BaseUnit = (byte)GraphBaseUnitEnum.VolPerDay; // default to Rate;
            newGraph.Label = UIResources.NewOneOverQGraphName;
            newGraph.GraphType = (int)GraphTypeEnum.cartesian;
            newGraph.NumLogCycles = 3;
            newGraph.RtAxisStyle = RTXAxisStyleEnum.MatBalTime;
        }

        /// <summary>
        /// Same overrides as NewOneOverQGraph, except that the graph type is cartLog and the
        /// resource label is different.
        /// </summary>
        private static void NewOneOverQLogGraph(ref GraphStruc newGraph)
        {
            newGraph.BaseUnit = (byte)GraphBaseUnitEnum.VolPerDay; // default to Rate;
            newGraph.Label = UIResources.NewOneOverQLogGraphName;
            newGraph.GraphType = (int)GraphTypeEnum.cartLog;
            newGraph.NumLogCycles = 3;
            newGraph.RtAxisStyle = RTXAxisStyleEnum.MatBalTime;
        }


        #endregion

        #region Modes

        /// <summary>
        ///     Called by graph control ASAP setup to turn off whatever mode the active graph is in.
        /// </summary>
        public static void ResetGraphMode()
        {
            // The editor owns the active graph's mode, so setting Normal clears any mode that is
            // active.
            Editor.SetGraphMode(GraphModeEnum.Normal);
        }


        #endregion

        #region Segment and fixed point drag and update

        /// <summary>
        /// Recomputes the cumulative, remaining and reserve volumes shown for a product while its
        /// segments are edited. It returns early when segment volume updates are switched off, when
        /// the product is null, or when the product is not a volume stream.
        /// </summary>
        public static void UpdateSegmentVolume(
            GraphViewModel graph,
            ForecastProductViewModel product,
            SegmentViewModel segment,
            bool isMouseUp)
        {
            if (!UpdateSegmentVolumes)
                return;

            if (product == null)
                return;

            if (!GraphUtil.IsVolumeStream(product.ProductType, product.StreamId, product.StreamCategoryId))
                return;

            if (graph != null)
            {
                // The graph's reserve totals are reset before any early return, and the unit
                // factor is the inverse of the product's Y conversion factor.
                graph.ProdReserves = 0.0d;
                graph.ProdUltimate = 0.0d;
                graph.UnitFactorForProdReserves = 0.0d;
                graph.UnitFactorForProdReserves = 1 / product.YConversionFactor;

                graph.UnitFactorForProdReserves = 1 / product.YConversionFactor;

                // Non-base products get no volume figures. Their labels are cleared only when the
                // graph belongs to the current case, and the method returns without computing.
                if (!GraphUtil.IsVolumeStream(product.ProductType, product.StreamId, product.StreamCategoryId) ||
                    product.IsNonBaseProduct)
                {
                    if (graph.CaseData.IsCurrentCase)
                        Editor.ClearVolumeLabels();

                    return;
                }

                graph.UnitFactorForProdReserves = (1 / product.YConversionFactor);
            }

            double
                cumValue = 0,
                remValue = 0;

            // Incremental cases take cum and remaining EURs directly from the engine. If that call
            // fails, the method returns without touching the labels.
            if (CurrentCaseData.IsIncremental)
            {
                if (!CaseEco.Instance.GetProductEURs(CurrentCaseId,
                        product.ScenarioId,
                        0,
                        product.ProductId,
                        true,
                        out cumValue,
                        out remValue))
                    return;
            }
            else
            {
                // The cumulative cut-off is the max form date from GetProdDates for the active
                // scenario, or the product's own MaxFormDate when that lookup fails.
                DateTime startDate = CurrentUser.DefaultDate;

                ProdDates prodDates;
                if (GetProdDates(CurrentCaseData, ActiveScenario, 0, product.ProductId, false, out prodDates, false))
                {
                    startDate = prodDates.maxFormDate;
                }
                else
                {
                    startDate = product.MaxFormDate;
                }

                var precedence = ((CurrentCaseCl.Instance.ProjectionHasPrecedence)
                    ? Precedence.Projection
                    : Precedence.History);

                // After the mouse is released, with no segment drag in progress, the engine
                // computes both values from its stored data: cum up to the start date and
                // remaining up to the report date.
                if (isMouseUp && !DraggingSegment)
                {
                    CaseEco.Instance.GetProductValue(CurrentCaseId,
                        product.ScenarioId,
                        0,
                        product.ProductId,
                        product.StreamId,
                        (int)product.StreamInterest,
                        CurrentUser.DefaultDate,
                        startDate,
                        precedence,
                        out cumValue);
                    CaseEco.Instance.GetProductValue(CurrentCaseId,
                        product.ScenarioId,
                        0,
                        product.ProductId,
                        product.StreamId,
                        (int)product.StreamInterest,
                        CurrentUser.DefaultDate,
                        CurrentCaseData.ReportDate,
                        precedence,
                        out remValue);
                }
                else
                {
                    // During editing, the in-memory segments are passed by ref so the engine uses
                    // the shapes being dragged. The cum end date moves out to the last segment's
                    // end when that is later than the start date.
                    IList<IGraphInfo> segments = product.ForecastData.Segments.Cast<IGraphInfo>().ToList();
                    var endDate = startDate;
                    if (segments.Any() && segments.Last().SegmentEnd > endDate)
                        endDate = segments.Last().SegmentEnd;
                    CaseEco.Instance.GetProductValue(CurrentCaseId,
                        product.ScenarioId,
                        0,
                        product.ProductId,
                        product.StreamId,
                        (int)product.StreamInterest,
                        CurrentUser.DefaultDate,
                        endDate,
                        precedence,
                        ref segments,
                        out cumValue);
                    CaseEco.Instance.GetProductValue(CurrentCaseId,
                        product.ScenarioId,
                        0,
                        product.ProductId,
                        product.StreamId,
                        (int)product.StreamInterest,
                        CurrentUser.DefaultDate,
                        CurrentCaseData.ReportDate,
                        precedence,
                        ref segments,
                        out remValue);
                    double segVolume = 0;
                    bool retStatus = false;
                    // The selected segment's own volume is taken between its start and end dates,
                    // with projection precedence. It is 0 when there is no segment or the engine
                    // call fails, and the result goes to the segment editor if one is open.
                    if (segment != null)
                    {
                        retStatus = CaseEco.Instance.GetProductValue(product.CaseId,
                            product.ScenarioId,
                            0,
                            product.ProductId,
                            product.StreamId,
                            (int)product.StreamInterest,
                            segment.SegmentDate,
                            segment.SegmentEnd,
                            Precedence.Projection,
                            ref segments,
                            out segVolume);
                    }
                    if (!retStatus)
                        segVolume = 0;
                    if (Editor.SelectedSegmentEditor != null)
                    {
                        Editor.SelectedSegmentEditor.UpdateSegmentVolume(segVolume);
                    }
                }
            }

            // The difference is taken before scaling. Cum 500 and remaining 200 give 300, and a
            // factor of 0.001 turns the three values into 0.5, 0.2 and 0.3.
            var productSuppValue = cumValue - remValue;
            ScaleVolumes(product.ProductId, ref remValue, ref productSuppValue, ref cumValue);

            // Both paths show remaining, cum minus remaining, and cum. With a graph, the last two
            // are also stored as ProdReserves and ProdUltimate.
            if (graph == null)
            {
                double prodCumValue = cumValue,
                    prodRemValue = remValue,
                    prodSuppValue = prodCumValue - prodRemValue;
                Editor.UpdateVolumeLabels(prodRemValue, prodSuppValue, prodCumValue);
            }
            else
            {
                graph.ProdUltimate = cumValue;
                remValue = remValue;
                graph.ProdReserves = graph.ProdUltimate - remValue;

                Editor.UpdateVolumeLabels(remValue, graph.ProdReserves, graph.ProdUltimate);
            }

            Editor.UpdateUnitString();
        }

        /// <summary>
        /// Multiplies all three values by the Y conversion factor of the active graph's product
        /// with the same ID. Because every value gets the same factor, the order of the arguments
        /// does not change the result. The values are left unchanged when there is no active graph
        /// or no matching product.
        /// </summary>
        public static void ScaleVolumes(int productId, ref double cumValue, ref double remValue, ref double eurValue)
        {
            if (ActiveGraph == null)
                return;

            var gp = ActiveGraph.Products.FirstOrDefault(p => p.ProductId == productId);

            if (gp == null)
                return;

            cumValue *= gp.YConversionFactor;
            remValue *= gp.YConversionFactor;
            eurValue *= gp.YConversionFactor;
        }

        /// <summary>
        /// Returns 1 for a null product, a negative product ID or a product that is not a ratio.
        /// Otherwise it looks up the factor for the case's corporate convention.
        /// </summary>
        public static double GetRatioYConvFactor(ForecastProductViewModel product)
        {
            if (product == null || product.ProductId < 0 || product.ProductType != Product_TypesEnum.Ratio)
                return 1;

            return ProductsFunc.GetRatioYConvFactor(CurrentCaseCl.Instance.CorpConventionId, product.ProductId);
        }

        /// <summary>
        /// Both x-axis precedence modes and any unlisted mode follow the major phase product's
        /// precedence flag. trueForXAxisProduct also returns true when the product is the major
        /// phase product itself. majorPhaseProduct must be non-null except in alwaysTrue mode.
        /// </summary>
        public static bool ProjectionDrawXAxisPrecedence(ForecastProductViewModel product, ForecastProductViewModel majorPhaseProduct)
        {
            switch (ProjectionDrawMode)
            {
                case RCProjDrawMode.xAxisPrecedenceNoShortCut:
                case RCProjDrawMode.xAxisPrecedenceWithShortCut:
                    return majorPhaseProduct.ProjHasPrecedence;
                case RCProjDrawMode.alwaysTrue:
                    return true;
                case RCProjDrawMode.trueForXAxisProduct:
                    if (product.ProductId == majorPhaseProduct.ProductId)
                        return true;
                    return majorPhaseProduct.ProjHasPrecedence;
                default:
                    return majorPhaseProduct.ProjHasPrecedence;
            }
        }

        /// <summary>
        /// Get MaxStartDate and MaxStartcum.
        /// </summary>
        /// <param name="maxStartDate"></param>
        /// <param name="maxStartCum"></param>
        public static void GetStartLimits(this ForecastProductViewModel product, ProjectionBasisEnum projectionBasis, ref DateTime maxStartDate, ref double maxStartCum, ref string unitString)
        {
            // Case data comes from the graph product's model when the product is a
            // GraphProductViewModel, and from the current case otherwise. If that case has no
            // phase data, all ref values are left unchanged.
            var graphProduct = product as GraphProductViewModel;
            var majorPhaseProduct = GetMajorPhaseProduct(product, null);

            var casePhaseInfo = (graphProduct == null ? CurrentCaseData : graphProduct.Model.CaseData).GetCurrentCaseClassData();

            if (casePhaseInfo == null)
                return;

            maxStartCum = GraphConst.DefaultMaxStartCum;
            // Time-based projections start at the user's default date, and maxStartCum keeps its
            // default unless the phase is a gas plant with a major phase product.
            if (projectionBasis == ProjectionBasisEnum.TimeBased)
            {
                maxStartDate = CurrentUser.DefaultDate;
                if (casePhaseInfo.ModelPhaseData.PhaseAttribute == PhaseAttributesEnum.GasPlant && majorPhaseProduct != null)
                {
                    #region Get the PreCum value manually if wells haven't been added.

                    // When the major phase product has no valid history range, the cum comes from
                    // its pre-cum value, if one exists, and the unit label from its units. The
                    // method returns before the engine is queried.
                    if (majorPhaseProduct is GraphProductViewModel)
                    {
                        if (!GraphUtil.DateIsValid(majorPhaseProduct.MaxHistoryDate) ||
                            !GraphUtil.DateIsValid(majorPhaseProduct.MinHistoryDate))
                        {
                            var gpMajorPhase = (GraphProductViewModel)majorPhaseProduct;

                            var preCumValue = ProductsUtil.GetPreCumValue(gpMajorPhase);
                            if (preCumValue.HasValue)
                                maxStartCum = preCumValue.Value;

                            unitString = UnitsCls.GetUnitsByID(majorPhaseProduct.UnitsN).Label;

                            return;
                        }
                    }

                    #endregion

                    // Otherwise the cum is the engine's case-precedence value of the major phase
                    // product up to its last history date. A failure shows a fatal error and
                    // returns.
                    if (!CaseEcoInstance.GetProductValue(product.CaseId, product.ScenarioId, 0, GraphManager.MajorPhaseProductId,
                        0, 0, CurrentUser.DefaultDate, majorPhaseProduct.MaxHistoryDate, Precedence.Case, out maxStartCum))
                    {
                        ShowFatalError($"Eco Engine GetProductValue error: {CaseEcoInstance.LastError}");
                        return;
                    }
                }
            }
            else if (projectionBasis == ProjectionBasisEnum.CumBased)
            {
                // Cum-based projections start from zero cum. maxStartDate is only moved for
                // product 18 in a gas plant phase whose last history date equals the default date;
                // in all other cases it keeps the caller's value.
                maxStartCum = 0;
                if (product.ProductId == 18 && casePhaseInfo.ModelPhaseData.PhaseAttribute == PhaseAttributesEnum.GasPlant && product.MaxHistoryDate == CurrentUser.DefaultDate)
                {
                    #region Get the Preform value manually if wells haven't been added.

                    maxStartDate = product.MaxHistoryDate;

                    #endregion                    
                }
            }
        }


        #endregion

        /// <summary>
        /// Updates EndPointLabel property of each GraphProducts.
        /// </summary>
        public static void UpdateEndPointLabelProperty()
        {
            // Counts the selected qualifiers of the default scenario (1 when there is none) and
            // the tree scenarios whose selection flag is not false. When either count exceeds one,
            // end labels are switched on for every product of the active graph, and products with
            // unsaved changes are saved. Labels are never switched off here.
            if (ActiveGraph == null)
                return;

            var forecastedRatios = 1;
            var numScenariosCurrentlyByTreeSelection = ActiveGraph.CaseData.ScenarioTreeList.ScenarioTreeList.Count(s => s.IsSelectedScenario != false);

            var defaultScenario = ActiveGraph.CaseData.ScenarioTreeList.ScenarioTreeList.FirstOrDefault(s => s.IsDefault);
            if (defaultScenario != null && defaultScenario.QualifierList != null)
                forecastedRatios = defaultScenario.QualifierList.Count(x => x.IsSelected);

            if (forecastedRatios > 1 || numScenariosCurrentlyByTreeSelection > 1)
            {
                foreach (var gp in ActiveGraph.Products)
                {
                    gp.GraphEndLabel = true;
                    if (gp.GraphProductDataIsDirty)
                        gp.SaveGraphProduct();
                }
            }
        }

        /// <summary>
        ///     <para>Updates the ScenarioInfo member of end point labels that are on top of a scenario other than the default.</para>
        /// </summary>
        public static void UpdateEndPointLabels(GraphProductViewModel graphProduct, GraphViewModel batchGraph = null)
        {
            // Without a batch graph the product is matched in every graph the manager holds; with
            // one, only that graph is checked.
            if (graphProduct == null)
                return;

            if (batchGraph == null)
            {
                foreach (var graph in Graphs)
                {
                    UpdateGraphEndPointLabels(graphProduct, graph);
                }
            }
            else
            {
                UpdateGraphEndPointLabels(graphProduct, batchGraph);
            }
        }

        /// <summary>
        /// Products are matched by UniqueKey, and only products with end labels enabled are
        /// updated. Graphs with no scenario list are skipped.
        /// </summary>
        private static void UpdateGraphEndPointLabels(GraphProductViewModel graphProduct, GraphViewModel graph)
        {
            if (graph.DisplayProjections.ScenarioList == null)
                return;

            var matchingGraphProduct =
                graph.Products.FirstOrDefault(p => p.UniqueKey == graphProduct.UniqueKey);
            if (matchingGraphProduct == null)
                return;

            if (matchingGraphProduct.GraphEndLabel)
            {
                var activeScenario = graph.DisplayProjections.ScenarioList.FirstOrDefault(s => s.corpScenarioId == ActiveScenario);
                // ScenarioInfoStruct is a struct, so FirstOrDefault returns a default value with
                // corpScenarioId 0 when no scenario matches, and then there is nothing to update.
                if (activeScenario.corpScenarioId < 1)
                    return;
                // The scenario tree must also contain the active scenario with a positive ID;
                // otherwise nothing is changed.
                var qualifierSelected = graph.CaseData.ScenarioTreeList.ScenarioTreeList.FirstOrDefault(s => s.CorpScenarioId == ActiveScenario);
                if (qualifierSelected == null || qualifierSelected.CorpScenarioId < 1)
                    return;

                activeScenario.scenarioAbbr = qualifierSelected.ScenarioAbbr;
                activeScenario.scenarioName = qualifierSelected.ScenarioName;
                activeScenario.corpQualifierId = 0;
            }
        }

        /// <summary>
        /// The B-factor bend applies only when the active graph's selected segment is of the SEDM
        /// or ARPS projection type.
        /// </summary>
        public static bool CanToggleBFactorMode()
        {
            return ActiveGraph != null && ActiveGraph.SelectedSegment != null && (ActiveGraph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_SEDM || ActiveGraph.SelectedSegment.SegmentType == Projection_TypesEnum.Proj_ARPS);
        }

        /// <summary>
        /// Turning bend mode off redraws the bend hot points. In both directions the bend date is
        /// reset before the zoom is refreshed, because SetZoomBendDate runs after the new bend date
        /// is set.
        /// </summary>
        public static void ToggleBFactorMode()
        {
            if (ActiveGraph == null || ActiveGraph.SelectedSegment == null)
                return;

            if (ActiveGraph.BetaBendMode)
            {
                ActiveGraph.BetaBendMode = false;
                ActiveGraph.BetaBend.RedrawHotPoints();
            }
            else
            {
                ActiveGraph.BetaBendMode = true;
            }

            InitializeBFactorBendDate();
            ActiveGraph.FlexChartControl.SetZoomBendDate(ActiveGraph.ZoomMode);
        }

        /// <summary>
        /// In bend mode the bend date is the midpoint of the selected segment when both of its
        /// dates are valid; otherwise it is the user's default date. If GetMidDate fails, the
        /// previous bend date is kept. ActiveGraph and its selected segment must be non-null.
        /// </summary>
        static void InitializeBFactorBendDate()
        {
            var betaBendDate = CurrentUser.DefaultDate;
            if (ActiveGraph.BetaBendMode && GraphUtil.DateIsValid(ActiveGraph.SelectedSegment.SegmentDate) && GraphUtil.DateIsValid(ActiveGraph.SelectedSegment.SegmentEnd))
            {
                DateTime tempDate;
                if (!GraphUtil.GetMidDate(ActiveGraph.SelectedSegment.SegmentDate, ActiveGraph.SelectedSegment.SegmentEnd, out tempDate))
                    return;
                betaBendDate = tempDate;
            }

            ActiveGraph.BetaBend.BetaBendDate = betaBendDate;
        }

        #endregion

        public static bool ForceUpdateHistory { get; private set; }
    }
}
