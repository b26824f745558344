using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Graphics.Projections;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels;
using static PRIVARA.Graphics.ViewModels.SegmentViewModel;
using ProdDates = PRIVARA.PHD.EcoEngine.ProdDates;
using DateTime = System.DateTime;

namespace PRIVARA.Graphics
{
    public static partial class GraphManager
    {
        /// <summary>
        /// Handles one engine status event. Mask value 1 means the ECL changed, 2 means products
        /// changed and 8 forces a full product redraw. The products list names the changed product
        /// ids: a first entry equal to MajorPhaseProductId narrows which graphs are redrawn later,
        /// and a single entry of 0 means all products. For example, mask 3 with products [0] and
        /// truncation at ECL off redraws ECL lines, then fully redraws products, then reinitializes
        /// titles.
        /// </summary>
        private static void RefreshAfterEcoEngineEvent(EcoStatusStruct ecoStatusStruct)
        {
            // The finally block turns the wait cursor off on every exit, including the early
            // returns that happen before it was turned on.
            try
            {
                // for next/prev case action, skip since we will be doing a full refresh soon
                if (NextPreviousCaseAction)
                {
                    // The flag is consumed here so that only one event is skipped; the next event
                    // is processed normally.
                    NextPreviousCaseAction = false;
                    return;
                }

                // if case changed, do full refresh
                if (CaseEco.Instance.InteractiveCase != CurrentCaseId)
                {
                    // Full refresh path for a case change: reinitializes case state, each graph's
                    // data and the editor. Any exception is logged and swallowed, and the method
                    // returns either way, so the partial refresh below never runs after a case
                    // change.
                    try
                    {
                        // first initialize everything
                        InitializeOnCaseChanged(CaseEco.Instance.InteractiveCase);
                        // Each graph is reinitialized before the first graph is made active, so
                        // the active graph starts from fresh data.
                        if (Graphs.Any())
                        {
                            foreach (var g in Graphs)
                            {
                                g.InitializeGraphData(g.GraphId, g.Label);
                            }
                            SetActiveGraph(Graphs[0].GraphId);
                        }

                        // The editor is optional; when it exists it is reinitialized for the new
                        // case.
                        if (Editor != null)
                        {
                            Editor.Initialize();
                        }
                    }
                    catch (Exception exception)
                    {
                        LogCl.Instance.DbgError(LogSubsysEnum.Graphics, "GraphManager.RefreshAfterEcoEngineEvent", exception.ToString());
                    }

                    return;
                }

                // otherwise do partial refresh of graph

                // for normalized curves, repopulate products collection from treeProducts and reload spaghetti curve
                if (CurrentCaseData.IsNormalizedCurveCase)
                {
                    // Normalized-curve cases rebuild the spaghetti product list before the
                    // spaghetti data is reloaded, so the reload sees the current products.
                    LoadSpaghettiProductsToPlot();
                    LoadSpaghettiData(true);
                }

                // The latest status is kept in a shared static field so that other GraphManager
                // code can read it after this handler runs.
                cachedEcoStatusStruct = ecoStatusStruct;

                SetWaitCursor(true, false);

                // Remembers which graph was in beta bend mode so the mode and its hot points can
                // be restored at the end. A value of 0 means none, so the restore only fires for
                // graph ids above zero.
                int betaBendGraphId = 0;
                if (ActiveGraph != null && ActiveGraph.BetaBendMode)
                {
                    betaBendGraphId = ActiveGraph.GraphId;
                }

                if (betaBendGraphId > 0 && ActiveGraph != null && ActiveGraph.GraphId == betaBendGraphId)
                {
                    ActiveGraph.BetaBendMode = true;
                }

                // Asks the drawing code that runs next to redraw all qualifiers rather than only
                // changed ones.
                RedrawAllQualifiers = true;

                CurrentCaseData.UpdateGlobalTitles();

                // mask bit 1: ECL changed
                bool eclDrawn = false;
                // Mask value 1 (ECL changed): ECL lines are redrawn on every graph.
                if ((ecoStatusStruct.mask & 1u) == 1u)
                {
                    foreach (var graph in Graphs)
                    {
                        graph.DrawReportEclLines();
                    }
                    // eclDrawn stops the later branches from drawing the ECL lines a second time
                    // in this event.
                    eclDrawn = true;
                }

                // if major product changed, we may need to redraw multigraphs product lines
                var graphsToCheck = Graphs;
                // The Count check guards the index. When the first changed product is the major
                // phase product, rate-time graphs are fully redrawn here, and graphsToCheck is
                // then narrowed to the remaining graphs. For example, with three graphs of which
                // two are rate-time, the two are redrawn here and only the third is handled by the
                // branches below.
                if (ecoStatusStruct.products.Count > 0 && ecoStatusStruct.products[0] == MajorPhaseProductId)
                {
                    graphsToCheck = Graphs.Where(g => g.GraphData.GraphStyle == GraphStyleEnum.rateTime).ToList();

                    // RedrawStaticData is forced on for these draws and then set back to the
                    // caller's value.
                    var restoreRedrawStaticData = RedrawStaticData;
                    RedrawStaticData = true;
                    foreach (var graph in graphsToCheck)
                    {
                        foreach (var product in graph.Products)
                        {
                            // Base products are drawn one by one here; non-base products are drawn
                            // together by DrawNonBaseProducts after the loop.
                            if (!product.IsNonBaseProduct)
                            {
                                graph.DisplayProjections.DrawProductProjection(product, CurrentCaseId);
                            }
                        }
                        graph.DrawNonBaseProducts();
                        if (graph.GraphStyle == GraphStyleEnum.rateTime && !eclDrawn)
                        {
                            graph.DrawReportEclLines();
                        }
                    }
                    RedrawStaticData = restoreRedrawStaticData;

                    graphsToCheck = Graphs.Where(g => g.GraphData.GraphStyle != GraphStyleEnum.rateTime).ToList();
                }

                // mask bit 2: products changed, mask bit 8: force redraw of products
                if ((ecoStatusStruct.mask & 1u) == 1u
                    && GraphSettingsViewModel.Instance.TruncateAtECLIsChecked)
                {
                    // when truncated at ECL forecasts and ECL changes, we don't refresh product dates so need to refresh products
                    foreach (var graph in graphsToCheck)
                    {
                        // An ECL change with truncation at ECL takes precedence over the
                        // products-changed branch, because product dates are not refreshed in that
                        // case. For example, mask 3 with truncation on only takes this branch, and
                        // the value-2 bit is not acted on.
                        RedrawGraphProducts(graph);
                    }
                }
                else if ((ecoStatusStruct.mask & 2u) == 2u
                    && ecoStatusStruct.products.Count > 0)
                {
                    // if list of changed products contains product "0", or the force redraw bit is set, do complete refresh of products 
                    if ((ecoStatusStruct.mask & 8u) == 8u
                        || (ecoStatusStruct.products.Count == 1 && ecoStatusStruct.products[0] == 0))
                    {
                        // Clearing the cached base product dates makes the redraws below recompute
                        // them.
                        CurrentCaseData?.AllBaseProdDates.Clear();

                        // ForceUpdateHistory stays on only while these graphs are redrawn; the
                        // finally block turns it off even if a redraw throws.
                        ForceUpdateHistory = true;

                        try
                        {
                            foreach (var graph in graphsToCheck)
                            {
                                RedrawGraphProducts(graph);

                                // this was added so historical items would update on Economics Apply
                                if (ecoStatusStruct.products.Count == 1 && ecoStatusStruct.products[0] == 0 && CurrentCaseIsGroupCase())
                                {
                                    // For group cases with the all-products marker, the graph's
                                    // start/end rules are validated and evaluated before the x
                                    // labels are built. History and ECL lines are then drawn
                                    // against the new range.
                                    var bOptions = new BuildGraphOptions();
                                    graph.GraphStartEndData.ValidateStartEndRules();
                                    graph.GraphStartEndData.EvaluateRules(bOptions);
                                    graph.X_Labels(bOptions);
                                    graph.DrawHistory(false);
                                    graph.DrawReportEclLines();
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // A failure is logged and stops the loop, so the graphs after the
                            // failing one are not redrawn in this event.
                            LogCl.Instance.GuiLogError(e, true, LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "RefreshAfterEcoEngineEvent");
                        }
                        finally
                        {
                            ForceUpdateHistory = false;
                        }
                    }
                    else
                    {
                        // for spec changes (p/c/e/t) find list of products dependent on the toplevel products in the changed list and update only those
                        bool redrawAllProducts = true;

                        // dependentProds collects each dependent product id once, across every
                        // changed product.
                        var dependentProds = new List<int>();
                        var dependentProdsOfMajor = new List<int>();
                        // find all dependent prods
                        foreach (var product in ecoStatusStruct.products)
                        {
                            // Dependents are looked up on a projection basis for the active
                            // scenario. A false return is treated as an error and triggers the
                            // fallback in the else branch.
                            if (CaseEco.Instance.GetDependentProducts(CurrentCaseId, ActiveScenario, 0, product, out var depProds, DepBasis.Projection))
                            {
                                if (depProds != null)
                                {
                                    foreach (var p in depProds)
                                    {
                                        if (!dependentProds.Contains(p))
                                        {
                                            dependentProds.Add(p);
                                        }
                                    }

                                    if (product == MajorPhaseProductId)
                                    {
                                        // This assigns the same list object rather than a copy.
                                        // Dependents added for later changed products therefore
                                        // also appear in dependentProdsOfMajor; for example,
                                        // products [5, major, 7] leave it holding the dependents
                                        // of all three.
                                        dependentProdsOfMajor = dependentProds;
                                    }
                                }
                            }
                            else
                            {
                                // if there was an error, refresh everything
                                foreach (var graph in graphsToCheck)
                                {
                                    // On a lookup error every checked graph gets a full product
                                    // redraw. redrawAllProducts is then cleared so the targeted
                                    // redraw below is skipped, and break stops processing the
                                    // remaining changed products.
                                    RedrawGraphProducts(graph);
                                }

                                redrawAllProducts = false;
                                break;
                            }
                        }

                        // The major product's ribbon entry supplies the start date that dependents
                        // are compared against below.
                        var rppMajor1 = CurrentCaseData.GetRibbonProduct(MajorPhaseProductId);
                        // On failure the error is logged, but the out dates are still read. The
                        // DateIsValid check below then decides whether any dependents are
                        // adjusted.
                        if (!GetProdDates(CurrentCaseData, ActiveScenario, 0, MajorPhaseProductId, false, out ProdDates dates, false))
                        {
                            LogCl.Instance.GraphLogError(CaseEcoInstance.LastError, true, LogSubsysEnum.Graphics, LogLevelEnum.Error, 0, 0, "RefreshAfterEcoEngineEvent");
                        }
                        var endDate1 = dates.maxProjDate;
                        if (GraphUtil.DateIsValid(endDate1))
                        {
                            // if the major product's end is locked, update the dependent product list's end date to match the major
                            foreach (var productId in dependentProdsOfMajor)
                            {
                                RibbonForecastProduct rpp = CurrentCaseData.GetRibbonProduct(productId);

                                if (rpp != null)
                                {
                                    // Dependents whose EUR is locked to the major get their
                                    // projection end moved to the major's maximum projection date.
                                    if (rpp.LockMajEUR)
                                    {
                                        UpdateDependentProductEndDateQf(rpp, endDate1);
                                    }

                                    // similarly, apply the major's start date?
                                    if (rpp.ProjectionStartDate.LinkType != Link_DatesEnum.Link_Hard && rpp.ProjectionStartDate.LinkDate != rppMajor1.ProjectionStartDate.LinkDate)
                                    {
                                        // Applied only to dependents that are not hard linked and
                                        // whose start date differs from the major's.
                                        // UpdateDependentProductStartDate itself acts only on
                                        // end-projection links.
                                        UpdateDependentProductStartDate(rpp, rppMajor1.ProjectionStartDate.LinkDate);
                                    }
                                }
                            }
                        }

                        // redrawAllProducts is false only when the dependency lookup failed and
                        // every checked graph was already redrawn.
                        if (redrawAllProducts)
                        {
                            // suspend redraw of static so only proj data is redrawn. Makes Macro playback much faster
                            var restoreRedrawStaticData = RedrawStaticData;
                            RedrawStaticData = true;
                            // This pass walks every graph, not the narrowed graphsToCheck list.
                            foreach (GraphViewModel graph in Graphs)
                            {
                                // always redraw graphs in Individual mode
                                if (graph.GraphStyle == GraphStyleEnum.rateTime && ecoStatusStruct.products.Contains(rppMajor1.ProductId))
                                {
                                    // A rate-time graph whose changed list includes the major
                                    // product has all of its base products redrawn.
                                    foreach (var product in graph.Products)
                                    {
                                        if (!product.IsNonBaseProduct)
                                        {
                                            graph.DisplayProjections.DrawProductProjection(product, CurrentCaseId);
                                        }
                                    }

                                    if (!eclDrawn)
                                    {
                                        graph.DrawReportEclLines();
                                    }
                                }
                                else
                                {
                                    // only redraw products on graphs when affected products are currently plotted
                                    // otherwise crashes b/c active graph has products that are not plotted on some of the other graphs
                                    foreach (var product in graph.Products)
                                    {
                                        if (!product.IsNonBaseProduct)
                                        {
                                            // On the active graph, a base product is redrawn only
                                            // when it is a dependent of a changed product or is
                                            // the active product. On every other graph, all base
                                            // products are redrawn.
                                            if (ActiveGraph != null && ActiveProduct != null && graph == ActiveGraph)
                                            {
                                                if ((dependentProds.Any(p => p == product.ProductId) || product.ProductId == ActiveProduct.ProductId) && graph.Products.Any(p => GraphUtil.GetUniqueProductKey(p) == GraphUtil.GetUniqueProductKey(product)))
                                                {
                                                    graph.DisplayProjections.DrawProductProjection(product, CurrentCaseId);
                                                }
                                            }
                                            else
                                            {
                                                graph.DisplayProjections.DrawProductProjection(product, CurrentCaseId);
                                            }
                                        }
                                    }

                                    // Incremental and recompletion segments are always removed
                                    // first, and are redrawn only when the graph is set to show
                                    // them.
                                    if (LinkedDataViewModel.Instance.CaseIsIncremental || LinkedDataViewModel.Instance.CaseIsRecompletion)
                                    {
                                        graph.RemoveIncRecompSegments();
                                        if (graph.GraphData.ShowIncrRecomp)
                                        {
                                            graph.DisplayProjections.DrawIncRecompSegments(true);
                                        }
                                    }
                                }

                                // Non-base products are redrawn on every graph in this pass.
                                graph.DrawNonBaseProducts();
                            }
                            RedrawStaticData = restoreRedrawStaticData;
                        }
                    }
                }

                // update annotation products
                if ((ecoStatusStruct.mask & 2u) == 2u
                    || (ecoStatusStruct.mask & 1u) == 1u)
                {
                    // Titles depend on product and ECL state, so they are reinitialized when mask
                    // value 1 or 2 is set.
                    foreach (var graph in Graphs)
                    {
                        graph.Titles.Initialize();
                    }
                }

                // restore beta bend mode and its hot points
                if (betaBendGraphId > 0 && ActiveGraph != null && ActiveGraph.GraphId == betaBendGraphId)
                {
                    // Beta bend mode is set again after the redraws, and hot points are drawn only
                    // if a segment is still selected.
                    ActiveGraph.BetaBendMode = true;
                    if (ActiveGraph.SelectedSegment != null)
                    {
                        ActiveGraph.DrawHotPoints(ActiveGraph.SelectedSegment);
                    }
                }

                // The user's show-titles setting also triggers a title reinitialization on every
                // graph.
                if (CurrentUserModel.ShowGraphTitles)
                {
                    foreach (var graph in Graphs)
                    {
                        graph.Titles.Initialize();
                    }
                }

                // update segment editor
                if (Editor != null)
                {
                    // The active graph's selected segment is preferred. Without one, the segment
                    // is taken from whichever editor type is open.
                    var segment = ActiveGraph?.SelectedSegment;
                    var segEditor = Editor.SelectedSegmentEditor;
                    if (segment == null && segEditor != null)
                    {
                        switch (segEditor.EditorType)
                        {
                            case ProjectionSegmentEditorType.ProjSegment:
                                if (Editor.SelectedSegmentEditor is ScheduledSegmentEditorViewModel editor)
                                {
                                    segment = editor.Segment;
                                }

                                break;
                            case ProjectionSegmentEditorType.DeckSegment:
                                if (Editor.SelectedSegmentEditor is DeckSegmentEditorViewModel d)
                                {
                                    segment = d.Segment;
                                }

                                break;
                            case ProjectionSegmentEditorType.Default:
                                if (Editor.SelectedSegmentEditor is SegmentEditorViewModel s)
                                {
                                    segment = s.Segment;
                                    // Only the default segment editor refreshes its own volumes
                                    // here; the volume labels are updated for every editor type
                                    // below.
                                    s.UpdateVolumes();
                                }

                                break;
                        }
                    }

                    // The volume labels are updated only when a segment was found by one of the
                    // routes above.
                    if (segment != null)
                    {
                        var product = segment.ForecastProduct;

                        // update editor volume labels
                        UpdateSegmentVolume(ActiveGraph, product, segment, true);
                    }
                }
            }
            finally
            {
                // Runs after every exit path, including the early returns and the caught
                // exceptions.
                SetWaitCursor(false, false);
            }
        }

        /// <summary>
        /// Casts the current case's attribute value to CaseAttributesEnum and returns true for the
        /// eleven listed kinds; any other value, including ones outside the enum, returns false.
        /// </summary>
        public static bool CurrentCaseIsGroupCase()
        {
            switch ((CaseAttributesEnum)PRIVARA.ViewModels.CurrentCaseCl.Instance.CaseScenarioStruc.CaseAttributes)
            {
                case CaseAttributesEnum.Case:
                case CaseAttributesEnum.Fit:
                case CaseAttributesEnum.FitRate:
                case CaseAttributesEnum.CumPlusTimeDeclineOnly:
                case CaseAttributesEnum.BModel:
                case CaseAttributesEnum.BModelSimple:
                case CaseAttributesEnum.TypeCurve:
                case CaseAttributesEnum.TypeCurveSimple:
                case CaseAttributesEnum.BThenExponential:
                case CaseAttributesEnum.DoubleBThenExp:
                case CaseAttributesEnum.DoubleBThenExpSimple:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Moves a product's projection end to endDate. It finds the segment whose range holds
        /// endDate, lets that segment reach the date, and then changes it according to its
        /// projection type. A null product, an invalid date or a product with no segments leaves
        /// everything unchanged.
        /// </summary>
        private static void UpdateDependentProductEndDateQf(ForecastProductViewModel product, DateTime endDate)
        {
            if (product == null)
            {
                return;
            }

            // we should only be moving a dependent product's quarter minus end date

            // find segment for a given date(need to remove segments and update beg vol of the segments that should remain
            if (!GraphUtil.DateIsValid(endDate) || product.Segments.Count == 0)
            {
                return;
            }

            // The first segment is only a placeholder; it is replaced below by the matching
            // segment or by the last one.
            var sliderSegment = product.Segments[0];

            var segmentsToDelete = new List<SegmentViewModel>();
            bool foundSegment = false;

            // A segment holds endDate when SegmentDate < endDate <= SegmentEnd, and segments after
            // it are collected for deletion. For example, with segments Jan–Jun, Jun–Dec and
            // Dec–Mar and an August end date, the second segment is used and the third is
            // collected.
            foreach (var segment in product.Segments)
            {
                // find the segment that has an end date after the cursor date and after the start date
                if (endDate > segment.SegmentDate && endDate <= segment.SegmentEnd)
                {
                    // found the first segment with an end date later than the markerline date
                    sliderSegment = segment;
                    foundSegment = true;
                }
                else if (foundSegment && segment != sliderSegment)
                {
                    segmentsToDelete.Add(segment);
                }
            }

            // When no segment holds endDate, for instance when it lies past the last segment, the
            // last segment is the one that gets adjusted.
            if (!foundSegment)
            {
                sliderSegment = product.Segments.Last();
            }

            switch (sliderSegment.SegmentType)
            {
                // Deck projections: the last deck point's month offset becomes the month count
                // from its start to endDate, plus one when endDate is not the first of its month.
                // For example, a March start and an end on the 15th of August gives 5 + 1 = 6.
                // Negative results are ignored.
                case Projection_TypesEnum.Proj_DeckProjection:
                    if (sliderSegment.DeckProjectionList.Count > 0)
                    {
                        // move last monthoffset to the number of months between begdate and endDate
                        var sliderPoint = sliderSegment.DeckProjectionList.Last();
                        var monthsDiff = new DateTime(endDate.Year, endDate.Month, 1);
                        int monthOffset = (monthsDiff.Year - sliderPoint.StartDate.Year) * 12 + (monthsDiff.Month - sliderPoint.StartDate.Month);
                        if (endDate != monthsDiff)
                        {
                            monthOffset++;
                        }

                        if (monthOffset >= 0)
                        {
                            sliderPoint.MonthOffset = monthOffset;
                        }
                    }
                    break;
                // Scheduled projections: monthDiff is the month count from the last record's date
                // to endDate's month. A positive count appends that many records; a negative count
                // removes that many trailing records; zero does nothing.
                case Projection_TypesEnum.Proj_ProjSched:
                    if (sliderSegment.ScheduledSegmentList.Count > 0)
                    {
                        // add monthofset records to pad it out to the end date
                        var sliderPoint = sliderSegment.ScheduledSegmentList.Last();
                        var monthsDiff = new DateTime(endDate.Year, endDate.Month, 1);
                        int monthDiff = (monthsDiff.Year - sliderPoint.ProductDate.Year) * 12 + (monthsDiff.Month - sliderPoint.ProductDate.Month);
                        if (monthDiff > 0)
                        {
                            // Editor saves are suspended while records are added, so the segment
                            // is saved once after all of them are in place.
                            Editor.SuspendEditorSaves(true);
                            int monthOffset = 0;
                            var startDate = sliderPoint.ProductDate;
                            // Each added record is one month after the previous one and copies the
                            // last record's value, with MonthOffset counting up from 0. For
                            // example, a last record in May with an August end date adds June,
                            // July and August records with offsets 0, 1 and 2.
                            for (int i = 0; i < monthDiff; i++)
                            {
                                startDate = startDate.AddMonths(1);
                                var monthData = new GraphSchedSegmentInfoStruc();
                                monthData.Clear();
                                monthData.ProdDate = startDate;
                                monthData.ProductValue = sliderPoint.ProductValue;
                                monthData.MonthOffset = monthOffset;
                                monthData.Status = RecordStatus.Insert;
                                sliderSegment.AddScheduledSegment(monthData);
                                monthOffset += 1;
                            }

                            Editor.SuspendEditorSaves(false);
                            sliderSegment.Save(SaveOptions.AllGraphs, true);
                        }
                        else if (monthDiff < 0)
                        {
                            Editor.SuspendEditorSaves(true);
                            for (int i = 0; i < Math.Abs(monthDiff); i++)
                            {
                                // Always removes the current last record, so |monthDiff| passes
                                // trim that many months from the end.
                                sliderSegment.DeleteScheduledSegment(sliderSegment.ScheduledSegmentList.Last());
                            }
                            Editor.SuspendEditorSaves(false);
                            sliderSegment.Save(SaveOptions.AllGraphs, true);
                        }
                    }
                    break;
                default:
                    // if the product is cum based, calculate and set the end cum so we get an accurate rate end
                    if (product.ProjectionBasis == ProjectionBasisEnum.CumBased)
                    {
                        // Cum-based products first get the end cum from the major phase product's
                        // cumulative at endDate. The rate solved below then matches that cum.
                        if (CaseEco.Instance.GetCumVDate(product.CaseId, product.ScenarioId, 0, MajorPhaseProductId, endDate, Precedence.Case, out double endCum))
                        {
                            sliderSegment.EndCum = endCum;
                        }
                    }
                    // solve again for end rate using the new end date and solved for segment params
                    double rate = 0;
                    bool success = false;
                    // Cum-type segments solve the end rate from beginning and end cum; linear-time
                    // segments and all other types (Arps, using b-factor and minimum decline)
                    // solve it from the segment start date and endDate.
                    switch (sliderSegment.SegmentType)
                    {
                        case Projection_TypesEnum.Proj_LinCum:
                            success = ParametricFunctions.GetLinCumQf(sliderSegment.BegQ, sliderSegment.BegCum, sliderSegment.EndCum, sliderSegment.Decline, ref rate);
                            break;
                        case Projection_TypesEnum.Proj_LogCum:
                            success = ParametricFunctions.GetLogCumQf(sliderSegment.BegQ, sliderSegment.BegCum, sliderSegment.EndCum, sliderSegment.Decline, ref rate);
                            break;
                        case Projection_TypesEnum.Proj_LinTim:
                            success = ParametricFunctions.GetLinTimQt(endDate, sliderSegment.SegmentDate, sliderSegment.BegQ, sliderSegment.Decline, ref rate);
                            break;
                        default:
                            success = ParametricFunctions.GetArpsQt(endDate, sliderSegment.SegmentDate, sliderSegment.BegQ, sliderSegment.Decline, sliderSegment.BFactor, sliderSegment.MinDecline, ref rate);
                            break;
                    }

                    if (success)
                    {
                        // Only a successful solve changes the segment; its end is then set by cum
                        // or by date, following the product's projection basis.
                        sliderSegment.EndQ = rate;

                        // now set the segment cums or dates, depending on product.projectionBasis
                        if (product.ProjectionBasis == ProjectionBasisEnum.CumBased)
                        {
                            sliderSegment.SetSegmentCums(sliderSegment.BegCum, sliderSegment.EndCum);
                        }
                        else
                        {
                            sliderSegment.SetSegmentDates(sliderSegment.SegmentDate, endDate);
                        }
                    }

                    // we did not delete segment before because other segment calcs depended on it?
                    foreach (var segToDel in segmentsToDelete)
                    {
                        // Later segments are deleted only after the slider segment has been
                        // recalculated. Only this branch deletes the collected segments.
                        segToDel.Delete();
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets the first segment's start date to startDate, but only for products whose projection
        /// start is linked to the end of the projection. A null product, an invalid date or a
        /// product with no segments is ignored.
        /// </summary>
        private static void UpdateDependentProductStartDate(ForecastProductViewModel product, DateTime startDate)
        {
            if (product == null)
            {
                return;
            }

            if (!GraphUtil.DateIsValid(startDate) || product.Segments.Count == 0)
            {
                return;
            }

            if (product.ProjectionStartDate.LinkType == Link_DatesEnum.Link_EndProj)
            {
                product.Segments[0].SetStartDate(startDate);
            }
        }

        private static void RedrawGraphProducts(GraphViewModel graph)
        {
            // Redraws all projections on one graph for the active scenario and active product,
            // using the current time as the reference date.
            graph.DisplayProjections.DrawProjections(ActiveScenario, 0, true, ActiveProduct, true, DateTime.Now, false);
        }

        public static void UpdateTitlesOnAllGraphs()
        {
            // The editor's title states are updated first so each graph's UpdateTitles reads the
            // new states.
            Editor.UpdateGraphTitlesStates();

            foreach (GraphViewModel g in Graphs)
            {
                g.UpdateTitles();
            }
        }

        /// <summary>
        /// Rebuilds every graph: clears zoom, refreshes the historical date range and start/end,
        /// then rebuilds the graph if it is dirty and visible. Afterwards reference lines are
        /// redrawn, and active graph points are drawn when at least one graph is visible.
        /// </summary>
        public static void RebuildAllGraphs(bool reloadProductDefinitions = false, bool drawActiveGraphPoints = true, bool caseChanged = false)
        {
            foreach (GraphViewModel g in Graphs)
            {
                if (g.FlexChartControl != null)
                {
                    g.FlexChartControl.ClearZoom();
                }

                UpdateMinMaxHistDates(g);
                g.RefreshGraphStartEnd();

                // if new case, don't want to redraw intersect symbols so don't make dirty
                if (!caseChanged)
                {
                    // Not marking graphs dirty on a case change keeps intersect symbols from being
                    // redrawn for the new case.
                    g.MakeDirty();
                }

                // if zoomed, refreshYearRanges will rebuild it later
                if (!g.ZoomMode || caseChanged)
                {
                    g.GraphData.UpdateScenarioTree(); // basically refreshes list of available streams and streamcats
                    g.RebuildIfDirtyAndVisible(reloadProductDefinitions);
                }
            }

            RedrawReferenceLinesOnCaseChange(drawActiveGraphPoints, caseChanged);

            if (drawActiveGraphPoints)
            {
                if (Graphs.Any(g => g.IsVisible))
                {
                    DrawActiveGraphPoints(null);
                }
            }
        }

        /// <summary>
        /// Classifies a product by its stream category id and stream id. Returns false for a null
        /// product or an unmatched pair, leaving the output at Base. Examples: (0,0) is Base,
        /// (-1,-1) is Price, (4,-1) is StreamCategory, (4,2) is Stream, and (4,0) or (0,5) returns
        /// false.
        /// </summary>
        public static bool GetProductStreamCat(ForecastProductViewModel product, out ProductAttribute productAttribute)
        {
            productAttribute = ProductAttribute.Base;

            if (product == null)
            {
                return false;
            }

            var streamCatId = product.StreamCategoryId;
            var streamId = product.StreamId;

            if (streamCatId <= 0 && streamId == 0) // base product
            {
                productAttribute = ProductAttribute.Base;
            }
            else if (streamCatId < 0 && streamId < 0) // price product
            {
                productAttribute = ProductAttribute.Price;
            }
            else if (streamCatId > 0 && streamId < 0) // StreamCat or derived product
            {
                productAttribute = ProductAttribute.StreamCategory;
            }
            else if (streamCatId > 0 && streamId > 0) // LNG/Condensate stream
            {
                productAttribute = ProductAttribute.Stream;
            }
            else
            {
                return false;
            }

            return true;

        }

        public static void ClearGraphsToSaveAsTemplatesList()
        {
            // Empties the list of graph ids queued for saving as templates.
            GraphIdsToCreateTemplatesFrom.Clear();
        }

        /// <summary>
        /// Redraws every product projection, base and non-base, on all graphs, or only on the
        /// active graph when allGraphs is false. With no active graph in that mode, nothing is
        /// drawn.
        /// </summary>
        public static void RedrawProjections(bool allGraphs = true, int productId = -1)
        {
            List<GraphViewModel> graphsToDrawProjsFor = Graphs;
            if (!allGraphs)
            {
                if (ActiveGraph == null)
                {
                    return;
                }

                graphsToDrawProjsFor = new List<GraphViewModel> {ActiveGraph};
            }

            if (graphsToDrawProjsFor == null || graphsToDrawProjsFor.Count == 0)
            {
                return;
            }

            foreach (GraphViewModel g in graphsToDrawProjsFor)
            {
                ObservableCollection<GraphProductViewModel> productsToDrawProjsFor = g.Products;

                if (productsToDrawProjsFor == null || productsToDrawProjsFor.Count == 0)
                {
                    continue;
                }

                foreach (GraphProductViewModel p in productsToDrawProjsFor)
                {
                    g.DisplayProjections.DrawProductProjection(p, CurrentCaseId);
                }
            }
        }

        /// <summary>
        /// Loads the list of reference lines stored in the database. Populates all reference line options lists.
        /// </summary>
        private static void LoadReferenceLineInfo()
        {
            // set reference line default properties (color and line options)
            CorpProductDisplayStruc refLineStruct = CurrentGraphClass.CurrentGraphClassInstance.readRefLineDisplayOptions();
            // Line colour and style defaults are applied before the case checks, so they take
            // effect even when the case has no reference lines.
            ReferenceLineViewModel.Instance.SetLineAttributes(refLineStruct.ProductColor, refLineStruct.ProductLine);

            CurrentCaseClass caseData = CurrentCaseData.GetCurrentCaseClassData();
            if (caseData == null)
            {
                return;
            }

            var caseReferenceLines = caseData.ReferenceLines;
            if (caseReferenceLines == null || caseReferenceLines.Count == 0)
            {
                return;
            }

            // let's just update what has changed
            foreach (var refLine in caseReferenceLines)
            {
                // Case lines are matched to graph lines by line type and x-axis type. Case lines
                // with no graph match are ignored, and graph lines with no case match keep their
                // values.
                var graphReferenceLine = GraphReferenceLines.FirstOrDefault(r => r.LineType == refLine.LineType && r.XAxisType == refLine.XAxisType);
                if (graphReferenceLine != null)
                {
                    // Equal counts are copied element by element. Otherwise the graph's list is
                    // cleared and refilled, for example going from 2 points to 3.
                    if (refLine.XValues.Count == graphReferenceLine.XValues.Count)
                    {
                        // just update, don't clear and replace, this way graph is not redrawn
                        for (int i = 0; i < refLine.XValues.Count; i++)
                        {
                            graphReferenceLine.XValues[i] = refLine.XValues[i];
                        }
                    }
                    else
                    {
                        // clear graph list, create new one
                        graphReferenceLine.XValues.Clear();
                        for (int i = 0; i < refLine.XValues.Count; i++)
                        {
                            graphReferenceLine.XValues.Add(refLine.XValues[i]);
                        }
                    }

                    if (refLine.YValues.Count == graphReferenceLine.YValues.Count)
                    {
                        // just update, don't clear and replace, this way graph is not redrawn
                        for (int i = 0; i < refLine.YValues.Count; i++)
                        {
                            graphReferenceLine.YValues[i] = refLine.YValues[i];
                        }
                    }
                    else
                    {
                        // clear graph list, create new one
                        graphReferenceLine.YValues.Clear();
                        for (int i = 0; i < refLine.YValues.Count; i++)
                        {
                            graphReferenceLine.YValues.Add(refLine.YValues[i]);
                        }
                    }
                }
            }
        }

        private static void ResetReferenceLines()
        {
            // clear all lines
            foreach (var graphReferenceLine in GraphReferenceLines)
            {
                // The reference line objects stay in GraphReferenceLines; only their point values
                // are emptied.
                graphReferenceLine.XValues.Clear();
                graphReferenceLine.YValues.Clear();
            }
        }

        private static void ClearReferenceLineCheckStates()
        {
            foreach (var graph in Graphs)
            {
                // Unchecks the quarter, half and unit slope reference lines on every graph.
                graph.ReferenceLineCheckState.QuarterSlopeIsChecked = false;
                graph.ReferenceLineCheckState.HalfSlopeIsChecked = false;
                graph.ReferenceLineCheckState.UnitSlopeIsChecked = false;
            }
        }

        /// <summary>
        /// Copies a graph reference line's points into the current case's record with the same line
        /// type and axis type, creating a new Insert record when none exists. With
        /// deleteReferenceLine set, an existing record is removed from the case collection instead.
        /// Nothing happens when there is no case data or no reference line collection.
        /// </summary>
        public static void SaveReferenceLineDataToDAL(ReferenceLine refLine, RTXAxisStyleEnum axisType, bool deleteReferenceLine = false)
        {
            CurrentCaseClass caseData = CurrentCaseData.GetCurrentCaseClassData();
            if (caseData == null)
            {
                return;
            }

            var caseReferenceLines = caseData.ReferenceLines;
            if (caseReferenceLines == null)
            {
                return;
            }

            var isNewRefLine = false;
            CaseReferenceLine caseRefLine = caseReferenceLines.FirstOrDefault(r => r.LineType == refLine.LineType && r.XAxisType == axisType);
            if (caseRefLine == null)
            {
                caseRefLine = new CaseReferenceLine {XAxisType = axisType, LineType = refLine.LineType, caseId = CurrentCaseId, Status = RecordStatus.Insert};
                isNewRefLine = true;
            }
            else if (deleteReferenceLine)
            {
                caseReferenceLines.Remove(caseRefLine);
                return;
            }

            // update database record's values with new values
            if (caseRefLine.XValues.Count == refLine.XValues.Count)
            {
                for (int i = 0; i < refLine.XValues.Count; i++)
                {
                    caseRefLine.XValues[i] = refLine.XValues[i];
                }
            }
            else
            {
                // clear db's list and add new
                caseRefLine.XValues.Clear();
                foreach (var v in refLine.XValues)
                {
                    caseRefLine.XValues.Add(v);
                }
            }

            if (caseRefLine.YValues.Count == refLine.YValues.Count)
            {
                for (int i = 0; i < refLine.YValues.Count; i++)
                {
                    caseRefLine.YValues[i] = refLine.YValues[i];
                }
            }
            else
            {
                // clear db's list and add new
                caseRefLine.YValues.Clear();
                foreach (var v in refLine.YValues)
                {
                    caseRefLine.YValues.Add(v);
                }
            }

            // A new record is appended only after its points are filled, so the collection never
            // holds an empty new record.
            if (isNewRefLine)
            {
                // append to collection
                caseReferenceLines.Add(caseRefLine);
            }
            else
            {
                // Only Clean records become Change; records already marked Insert or Change keep
                // their status.
                switch (caseRefLine.Status)
                {
                    case RecordStatus.Clean:
                        caseRefLine.Status = RecordStatus.Change;
                        break;
                }
            }
        }

    }
}
