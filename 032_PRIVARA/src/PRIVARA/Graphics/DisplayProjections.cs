/*
 * Draws forecast projections onto a graph view model in rate-versus-time, rate-versus-cumulative
 * and spaghetti styles. DrawProjections is the entry point: it either redraws qualifier overlays
 * or picks a drawing path by graph style, and then redraws the hot points of the selected segment.
 * DrawRTProjections walks the scenario tree, opens each needed scenario and qualifier case in
 * CaseEco, draws each eligible product's segments and closes the case again. Incremental and
 * recompletion cases go instead through DrawIncRecompSegments, which draws each displayed linked
 * case and then redraws the current case through DrawProductProjection and DrawProductSegment.
 * ScenarioList, filled by BuildScenariosList, supplies the entries that the drawing loop labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BralaNor;
using PRIVARA.ViewModels;

using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Controls;

using PRIVARA.Core;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.Graphics.ProjectSettings;



using PRIVARA.Utilities.Extensions;


using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.UiCore;
using Environment = System.Environment;

namespace PRIVARA.Graphics
{
    using System.Windows;
    using PRIVARA.Resources;

    // Class for managing event projections
    public partial class DisplayProjections
    {
        /// <summary>
        /// Graph being drawn on; every drawing method reads its style, output mode, case data and
        /// products, so the constructor's argument must be set before any draw call.
        /// </summary>
        private GraphViewModel _graph;
        private int _maximumPointDensity;
        /// <summary>
        /// Scenario entries for the current case, initial capacity 6; BuildScenariosList replaces
        /// the whole list, and DrawRTProjections draws only scenarios that have a matching entry
        /// here.
        /// </summary>
        public List<ScenarioInfoStruct> ScenarioList = new List<ScenarioInfoStruct>(6);
        /// <summary>
        /// Qualifier list of the scenario being drawn; DrawRTProjections reassigns it to the tree's
        /// list for each scenario it visits.
        /// </summary>
        private SortableObservableCollection<QualifierTreeCl> _qualifierList = new SortableObservableCollection<QualifierTreeCl>();

        public bool AdjustedForProjOverHist;
        public bool checkProjOverHist;

        public bool checkForceHistCum;
        public bool forceHistCum;
        private double diff;

        public bool majorPhaseChanged;

        public bool ShortCutCum;
        public double GraphStartCum;
        public double GraphEndCum;

        /// <summary>
        /// Starts at the user's default date and is overwritten with the graph end date each time
        /// DrawRTProjections gets past its date checks.
        /// </summary>
        public DateTime GraphEndDate { get; set; } = CurrentUser.DefaultDate;

        public DisplayProjections(GraphViewModel graphViewModel)
        {
            HistDaysOffset = Int32.MinValue;
            // The graph view model is kept by reference, so later changes to its products and case
            // data show in the next draw.
            _graph = graphViewModel;
        }

        /// <summary>
        /// Linear search over ScenarioList that returns the index of the first entry with the given
        /// id, or -1 when none matches or the list is empty; for example ids 4, 9, 9 with 9
        /// requested give 1.
        /// </summary>
        public int FindInScenarioList(int corpScenarioId)
        {
            for (int i = 0; i < ScenarioList.Count; i++)
            {
                if (ScenarioList[i].corpScenarioId == corpScenarioId)
                    return i;
            }

            return -1;
        }
       
        public void BuildScenariosList(GraphsCaseDataModel caseDataModel, bool reload)
        {
               // The list is replaced first so the tree update below works from the freshly loaded
               // scenarios.
               ScenarioList = _graph.GraphData.GetGraphScenariosList(caseDataModel, reload);
            if (caseDataModel != null )
            {
                // The scenario tree is refreshed from ScenarioList only when the case or the
                // scenario is not the current one; when both are current the tree is left as it
                // is.
                if (!caseDataModel.IsCurrentCase || (!caseDataModel.IsCurrentScenario))
                    caseDataModel.ScenarioTreeList.UpdateScenarioTreeList(ScenarioList, caseDataModel);
            }
        }

        int _monthlyIncrement = 1;
        private readonly List<NoSkipInfoStruct> _noSkipRtList = new List<NoSkipInfoStruct>();
        private double lastPlotCum = -1d;
        private int xAxisScale = -1;

        // The draw projections task entry function 
        public bool DrawProjections(int corpScenarioId, int corpQualifierId, bool allScenarios, GraphProductViewModel product, bool allProducts, DateTime operationTimeStamp, bool draggingSegment)
        {
            // Qualifier-only redraw: in this mode no style-specific projection is drawn and the
            // method returns true before the final hot-point redraw.
            if (GraphManager.RedrawEffectiveQualifiers)
            {
                if (_graph.GraphStyle == GraphStyleEnum.rateCum)
                {
                    // Rate-versus-cumulative graphs redraw their qualifiers through
                    // RedrawCumQualifiers; all other styles draw a scenario qualifier per product.
                    RedrawCumQualifiers(false);
                }
                else
                {
                    if (_graph.Output == GraphOutputMode.Report)
                    {
                        // In report output the scenario tree is updated before the qualifiers are
                        // drawn from it.
                        _graph.GraphData.UpdateScenarioTree();
                    }

                    // With allProducts set, the product argument is ignored and every product on
                    // the graph is drawn.
                    if (allProducts)
                    {
                        foreach (GraphProductViewModel p in _graph.Products)
                            DrawScenarioQualifer(p);
                    }
                    else
                        DrawScenarioQualifer(product);
                }

                return true;
            }
            // A missing product without allProducts stops the draw only in report output; in
            // interactive output the style dispatch still runs.
            if (product == null && !allProducts)
            {
                if (_graph.Output == GraphOutputMode.Report) 
                    return false;
            }
            bool retv = false;

            // retv stays false for any style other than the three handled here, and the hot points
            // are still redrawn below.
            switch (_graph.GraphStyle)
            {
                case GraphStyleEnum.rateTime:
                    retv = DrawRTProjections(product, corpScenarioId, corpQualifierId, allScenarios, allProducts, operationTimeStamp);
                    break;

                case GraphStyleEnum.rateCum:
                    retv = DrawRCProjections(product, corpScenarioId, corpQualifierId, allScenarios, allProducts, operationTimeStamp);
                    break;

                case GraphStyleEnum.spaghettiPlot:
                    // Spaghetti curves are rebuilt only when no segment is being dragged, and only
                    // for the base product whose id equals RCXProd; the ordinary rate-time
                    // projections are then drawn on top.
                    if (!draggingSegment)
                    {
                        foreach (GraphProductViewModel p in _graph.Products)
                        {
                            if (p.ProductId == _graph.GraphData.RCXProd && !p.IsNonBaseProduct)
                            {
                                DrawSpaghettiProjections(p);
                            }
                        }
                    }

                    retv = DrawRTProjections(product, corpScenarioId, corpQualifierId, allScenarios, allProducts, operationTimeStamp);

                    break;
            }
            // Hot points are redrawn after every style path so they stay in step with the segments
            // just drawn.
            _graph.DrawHotPoints(_graph.SelectedSegment);
            return retv;
        }

        /// <summary>
        /// Rebuilds a product's non-editable spaghetti curves, one per entry in the spaghetti
        /// plot's data for that product; nothing is drawn while a segment is dragged or when the
        /// product has no data.
        /// </summary>
        public void DrawSpaghettiProjections(GraphProductViewModel product)
        {
            if(GraphManager.DraggingSegment ) return;
            if (product == null) return;
            // Old curves are cleared before the lookup, so a product with no spaghetti data ends
            // up with none drawn.
            product.NonEditableSegments.Clear();
            SortedDictionary<int, List<double>> data;
            if(!SpaghettiPlotViewModel.Instance.ProductDataToDraw.TryGetValue(product.ProductId, out data)) return;
            foreach (var d in data)
            {
                // The first curve that cannot be placed stops the loop, so curves added before it
                // stay and later ones are not drawn.
                if (!DrawSpaghettiSegment(product, d))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Converts one case's monthly rates into a CaseSeriesData keyed by caseData.Key, placing
        /// value i at the month i after SpaghettiStartDate; for example i = 2 is drawn two months
        /// after that start date.
        /// </summary>
        private bool DrawSpaghettiSegment(GraphProductViewModel product, KeyValuePair<int, List<double>> caseData)
        {
            var xData = new List<double>();
            var yData = new List<double>();

            var segment = new CaseSeriesData(product, caseData.Key);
            segment.EndPointLabel = String.Empty;
            for (int i = 0; i < caseData.Value.Count; i++)
            {
                var yPos = _graph.MonthlyRateToYPos(caseData.Value[i], product, true);
                // Rates above the axis maximum are clamped to it only when out-of-bounds values
                // are shown; otherwise the computed position is kept.
                if (yPos > product.MaxY * product.YConversionFactor)
                {
                    if (GraphManager.ShowOOBYValues)
                        yPos = product.MaxY * product.YConversionFactor;
                }
                else if (yPos < product.MinY * product.YConversionFactor)
                {
                    // Below the axis minimum, the value is clamped to the minimum when
                    // out-of-bounds values are shown, and is otherwise set to one tenth of MinY.
                    if (GraphManager.ShowOOBYValues)
                        yPos = product.MinY * product.YConversionFactor;
                    else
                    {
                        yPos = product.MinY * 0.1;
                    }
                }

                // xData holds the rate positions and yData the date positions; each point is built
                // from yData[i] and xData[i], so both lists must grow in step with i.
                xData.Add(yPos);
                var date = GraphConst.SpaghettiStartDate.AddMonths(i);
                // The graph start date is read for every point, and a failure returns false before
                // the segment is added, so a partly built curve is dropped.
                if(!_graph.GraphData.GetGraphStartDate(out var gsd)) return false;
                var xPos = _graph.DateToRTXPos(date, gsd, false);
                yData.Add(xPos);
                segment.Add(new SegmentDataPoint(yData[i], xData[i]));
            }
            // The curve is added only once every value has been placed.
            product.NonEditableSegments.Add(segment);
            return true;
        }

        /// <summary>
        /// Only rate-time and spaghetti graphs use a start date from the graph data, and the
        /// success flag of that call is ignored; any other style, or a missing graph, gives the
        /// user's default date.
        /// </summary>
        public DateTime GraphStartDate
        {
            get
            {
                if (_graph != null)
                {
                    if ((_graph.GraphStyle == GraphStyleEnum.rateTime) || (_graph.GraphStyle == GraphStyleEnum.spaghettiPlot))
                    {
                        _graph.GraphData.GetGraphStartDate(out var retVal);
                        return retVal;
                    }
                }

                return CurrentUser.DefaultDate;
            }
        }


        /// <summary>
        /// When set, the next full DrawRTProjections updates the scenario tree in report output;
        /// that method clears it again at its end.
        /// </summary>
        public bool RefreshQualifierCheckStates { get; set; }


        /// <summary>
        /// Set by DrawRTProjections for each qualifier: true only while a base-case projection
        /// qualifier is being drawn.
        /// </summary>
        public bool IsBaseCase { get; set; }

       /// <summary>
       /// Draws rate-time projections and returns false when the graph is missing, has another
       /// style, or its start or end date cannot be read. It has three paths: redrawing only the
       /// dragged product, handing incremental and recompletion cases to DrawIncRecompSegments, or
       /// drawing every selected scenario and qualifier.
       /// </summary>
       public bool DrawRTProjections(GraphProductViewModel product, int corpScenarioIdToDraw, int corpQualifierIdToDraw, bool allScenarios, bool allProducts, DateTime operationTimeStamp)
        {
            if (( _graph == null ) || ((_graph.GraphStyle != GraphStyleEnum.rateTime) && (_graph.GraphStyle != GraphStyleEnum.spaghettiPlot)))                                        
                return false;

            if (!_graph.GraphData.GetGraphStartDate(out DateTime graphStartDate)) return false;
            if (!_graph.GraphData.GetGraphEndDate(out DateTime lGraphEndDate)) return false;
            GraphEndDate = lGraphEndDate;
            // While a single product is dragged, only that product's forecast segments are redrawn
            // with its own qualifier, and the scenario loop is skipped entirely.
            if (GraphManager.DraggingSegment && !allProducts)
            {
                for (int i = 0; i < product.Segments.Count; i++)
                {
                    if (product.Segments[i].SegmentType > Projection_TypesEnum.None)
                    {
                        bool ignore;
                        DrawRTSegment(product, i, false,product.QualifierId, out ignore, _graph.CaseId);
                    }
                }

                if (product.GraphEndLabel)
                    GraphManager.UpdateEndPointLabels(product);

                return true;
            }
            // Report output takes the incremental or recompletion flags from the case data, while
            // interactive output takes them from the linked data and also needs ShowIncrRecomp; in
            // either case the method returns DrawIncRecompSegments' result without running the
            // scenario loop.
            if (_graph.Output == GraphOutputMode.Report)
            {
                // In report output the old incremental and recompletion segments are removed for
                // every case, even when the case is neither kind.
                _graph.RemoveIncRecompSegments(-1);
                if (_graph.CaseData.IsIncremental || _graph.CaseData.IsRecompletionCase)
                {
                    return DrawIncRecompSegments();
                }
            }
            else
            {
                if (LinkedDataViewModel.Instance.CaseIsIncremental || LinkedDataViewModel.Instance.CaseIsRecompletion )
                {
                    _graph.RemoveIncRecompSegments(-1);
                    if (_graph.GraphData.ShowIncrRecomp)
                    {
                        return DrawIncRecompSegments();
                    }
                }
            }

            if (RefreshQualifierCheckStates || GraphManager.RedrawAllQualifiers)
            {
                if (_graph.Output == GraphOutputMode.Report)
                {
                    _graph.GraphData.UpdateScenarioTree();
                }
            }
            
            // Segments of scenarios and qualifiers that are no longer active are removed before
            // the loop redraws the selected ones.
            _graph.RemoveNonActiveScenQualSegments();
            int requestedScenarioId = corpScenarioIdToDraw;
            int requestedQualifierId = corpQualifierIdToDraw;
            
            for (int i = 0; i < _graph.CaseData.ScenarioTreeList.ScenarioTreeList.Count; i++)
            {
                var scen = _graph.CaseData.ScenarioTreeList.ScenarioTreeList[i];
                if (scen == null) continue;
                if (!allScenarios)
                {
                    // With one scenario requested, other scenarios are skipped only when a
                    // qualifier id was also requested; with qualifier 0 every scenario passes. For
                    // example, requested scenario 5 with qualifier 3 skips scenario 7, while
                    // qualifier 0 keeps it.
                    if (requestedScenarioId != scen.CorpScenarioId && requestedQualifierId != 0)
                        continue;
                }
                
                // A scenario is drawn only if at least one of its qualifiers is selected and it is
                // not explicitly unselected; a null IsSelectedScenario does not exclude it.
                if (!scen.QualifierList.Any(q => q.IsSelected)) continue;
                if (scen.IsSelectedScenario.HasValue)
                {
                    if (!scen.IsSelectedScenario.Value)
                        continue;
                }

                var ssi = ScenarioList.FirstOrDefault(s => s.corpScenarioId == scen.CorpScenarioId);

                // Scenarios without a ScenarioList entry that has a positive id are not drawn.
                if (ssi.corpScenarioId < 1) continue;

               var ndx = _graph.CaseData.ScenarioTreeList.ScenarioTreeList.IndexOf(scen);
                if (ndx < 0)
                    continue;

                ssi.scenarioAbbr = _graph.CaseData.ScenarioTreeList.ScenarioTreeList[ndx].ScenarioAbbr;
                ssi.scenarioName = _graph.CaseData.ScenarioTreeList.ScenarioTreeList[ndx].ScenarioName;

                // The scenario and qualifier abbreviations are published to GraphManager before
                // the products are drawn with them.
                GraphManager.ScenarioAbbr = ssi.scenarioAbbr;
                _qualifierList = _graph.CaseData.ScenarioTreeList.ScenarioTreeList[ndx].QualifierList;
                SortableObservableCollection<QualifierTreeCl> tempQual = new SortableObservableCollection<QualifierTreeCl>();
                // Qualifiers are visited in the order SortQualifierListByDefault writes into
                // tempQual.
                SortQualifierListByDefault(_qualifierList, ref tempQual);

                foreach(QualifierTreeCl qual in tempQual)
                {
                    // In a non-default scenario only the default qualifier is drawn; in the
                    // default scenario, a qualifier is drawn when it is selected or is the
                    // default.
                    if (!scen.IsDefault && !qual.IsDefault) continue;

                    if (!qual.IsSelected && !qual.IsDefault) continue;
                    ssi.qualifierName = qual.QualifierName;

                    ssi.qualifierAbbr = qual.QualifierAbbr;

                    GraphManager.QualAbbr = ssi.qualifierAbbr;
                    corpScenarioIdToDraw = _graph.CaseData.ScenarioTreeList.ScenarioTreeList[ndx].CorpScenarioId;
                  
                    // The default qualifier is always drawn with qualifier id 0.
                    corpQualifierIdToDraw = qual.IsDefault ? 0 : qual.CorpQualifierId;

                    IsBaseCase = false;
                    ProdDates baseProdDates = new ProdDates();
                    Dictionary<int,ProdDates> baseProdDatesAll = new Dictionary<int, ProdDates>();
                    if (qual.IsBaseCaseProjection)
                    {
                        // Base-case projection qualifiers are drawn only during a full qualifier
                        // redraw, from the base case with qualifier 0, and all of that case's
                        // product dates are fetched at once.
                        if (!GraphManager.RedrawAllQualifiers) continue;
                        IsBaseCase = true;
                        corpQualifierIdToDraw = 0;
                        if (!CaseEco.Instance.OpenCase(_graph.BaseCaseId, corpScenarioIdToDraw, corpQualifierIdToDraw,
                            false))
                        {
                            // A failed OpenCase is logged but does not stop the draw.
                            LogCl.Instance.GraphLogError(
                                "DisplayProjections.DrawRTProjections OpenCase failed. EcoEngine error: " +
                                CaseEco.Instance.LastError);
                        }

                        CaseEco.Instance.GetAllProdDates(_graph.BaseCaseId, corpScenarioIdToDraw,
                            corpQualifierIdToDraw, out baseProdDatesAll);
                    }
                    else
                    {
                        IsBaseCase = false;
                        // The case is opened only for a non-default qualifier or a scenario other
                        // than the active one; with qualifier 0 and the active scenario it is
                        // already open. For example, scenario 5 with qualifier 0, where 5 is
                        // active in both places, opens nothing.
                        if ((corpQualifierIdToDraw != 0) || (corpScenarioIdToDraw != GraphManager.ActiveScenario) ||
                            (corpScenarioIdToDraw !=
                             _graph.CaseData.ActiveScenario.CorpScenarioId))
                        {
                            if (!CaseEco.Instance.OpenCase(_graph.CaseId, corpScenarioIdToDraw, corpQualifierIdToDraw,
                                false))
                            {
                                LogCl.Instance.GraphLogError(
                                    "DisplayProjections.DrawRTProjections OpenCase failed. EcoEngine error: " +
                                    CaseEco.Instance.LastError);
                            }
                        }
                    }

                    foreach (GraphProductViewModel p in _graph.Products)
                    {
                        // While a segment is dragged, only the active product is redrawn unless
                        // allProducts is set; normalized and non-base products are never drawn
                        // here.
                        if (GraphManager.DraggingSegment && !allProducts && p != GraphManager.ActiveProduct)
                            continue;

                        if (p.IsNormalized) continue;

                        if (p.IsNonBaseProduct) continue;

                        _graph.Titles.UpdateAllProductTitles();

                        if (p.ProjectionBasis == ProjectionBasisEnum.TimeBased ||
                            p.ProjectionBasis == ProjectionBasisEnum.CumBased)
                        {
                            bool minDateIsValid = GraphUtil.DateIsValid(p.MinProjectionDate);
                            bool maxDateIsValid = GraphUtil.DateIsValid(p.MaxProjectionDate);
                            // Projection dates are reloaded when either is invalid, they are out
                            // of order, or LockMajEUR is set; base-case qualifiers read them from
                            // the base case and others through GraphManager.
                            if (!minDateIsValid || !maxDateIsValid || p.MinProjectionDate >= p.MaxProjectionDate || p.LockMajEUR)
                            {
                                ProdDates prodDates;
                                bool gotProdDates = false;
                                if (qual.IsBaseCaseProjection)
                                {
                                    gotProdDates = CaseEco.Instance.GetProdDates(_graph.BaseCaseId, corpScenarioIdToDraw,
                                        corpQualifierIdToDraw, p.ProductId, false, out prodDates);
                                }
                                else
                                {
                                    gotProdDates = GraphManager.GetProdDates(_graph.CaseData, corpScenarioIdToDraw,
                                        corpQualifierIdToDraw, p.ProductId, false, out prodDates);
                                }

                                // A product whose dates cannot be read is skipped for this
                                // qualifier.
                                if (!gotProdDates) continue;
                                if (!GraphUtil.DateIsValid(prodDates.minProjDate) ||
                                    prodDates.minProjDate >= prodDates.maxProjDate)
                                {
                                    // When the loaded dates are unusable, the range falls back to
                                    // the first segment's start and the last segment's end; a
                                    // product without segments is skipped.
                                    if (p.Segments.Count <= 0) continue;
                                    p.MinProjectionDate = p.Segments.First().SegmentDate;
                                    p.MaxProjectionDate = p.Segments.Last().SegmentEnd;
                                }
                                else
                                {
                                    p.MinProjectionDate = prodDates.minProjDate;
                                    p.MaxProjectionDate = prodDates.maxProjDate;
                                }
                            }
                        }

                        // Records on the scenario entry whether the qualifier now being drawn is a
                        // base-case projection.
                        ssi.isBaseCaseProjectionOnIncremental = IsBaseCase;
        // drawing base case projection and data only once when base case projection used for everything
                        if (IsBaseCase)
                        {
                            if (corpQualifierIdToDraw == 0)
                            {
                                // A product missing from the base dates is drawn with an empty
                                // ProdDates.
                                if(baseProdDatesAll.ContainsKey(p.ProductId))
                                    baseProdDates = baseProdDatesAll[p.ProductId];
                                DrawBaseQualifier(p, baseProdDates, ssi, _graph.BaseCaseId, corpScenarioIdToDraw, corpQualifierIdToDraw, qual);
                            }
                        }
                        else if ((qual.IsDefault) && (corpScenarioIdToDraw == GraphManager.ActiveScenario))
                        {
                            // The default qualifier of the active scenario is drawn as the live
                            // forecast, and only for products with GraphForecast set.
                            if (p.GraphForecast)
                            {
                                p.GraphSegmentDataPoints.Clear();
                                var ignoreValue = false;
                                // A qualifier equal to the active qualifier is drawn as qualifier
                                // 0.
                                var qId = qual.CorpQualifierId == GraphManager.ActiveQualifier ? 0 : qual.CorpQualifierId;
                                if (p.ProjectionBasis == ProjectionBasisEnum.CumBased)
                                {
                                    // Cum-based products draw only segment 0; if that fails the
                                    // product is skipped, including the reset of the entry's
                                    // qualifier id below.
                                    if (!DrawRTSegment(p, 0, !_graph.DraggingSegment,qId, out ignoreValue, _graph.CaseId))
                                        continue;
                                }
                                else
                                {
                                    // draw forecast segments
                                    for (int j = 0; j < p.Segments.Count; j++)
                                    {
                                        if (p.Segments[j].SegmentType > Projection_TypesEnum.None)
                                        {
                                            DrawRTSegment(p, j, !_graph.DraggingSegment,qId, out ignoreValue, _graph.CaseId);
                                        }
                                    }
                                }
                            }

                            // The scenario entry is marked as holding the default qualifier.
                            ssi.corpQualifierId = 0;
                        }
                        else if ((GraphManager.RedrawAllQualifiers) || (_graph.Output == GraphOutputMode.Report))
                        {
                            // Other qualifiers are drawn only during a full redraw or in report
                            // output, and only when their production dates are valid with the
                            // start before the end.
                            if (GraphManager.GetProdDates(_graph.CaseData, corpScenarioIdToDraw, corpQualifierIdToDraw,
                                    p.ProductId, false, out ProdDates p3ProdDates))
                            {
                                if (GraphUtil.DateIsValid(p3ProdDates.minProjDate) &&
                                    (p3ProdDates.minProjDate < p3ProdDates.maxProjDate))
                                    DrawQualifiersRTSegment(p, corpQualifierIdToDraw, ref ssi, p3ProdDates.minProjDate, p3ProdDates.maxProjDate);
                            }
                        }
                    }

                    // The case opened for this qualifier is closed again before the next one;
                    // report output closes it unless the active scenario with qualifier 0 was
                    // drawn from the graph's own case.
                    if (_graph.Output == GraphOutputMode.Report)
                    {
                        if ((corpScenarioIdToDraw != _graph.CaseData.ActiveScenario.CorpScenarioId) ||
                            (corpQualifierIdToDraw != 0) || _graph.CaseId != _graph.CaseData.CaseId)
                        {
                            // The close uses the entry's scenario id, and a failure is only
                            // logged.
                            if (!CaseEco.Instance.CloseCase(_graph.CaseId, ssi.corpScenarioId, corpQualifierIdToDraw))
                            {
                                LogCl.Instance.GraphLogError(
                                    "DisplayProjections.DrawRTProjections CloseCase failed. EcoEngine error: " +
                                    CaseEco.Instance.LastError);
                            }
                        }
                    }
                    else
                    {
                        // In interactive output a base-case qualifier is always closed, and other
                        // qualifiers are closed when they are not the default qualifier of the
                        // active scenario.
                        if (qual.IsBaseCaseProjection)
                        {
                            if (!CaseEco.Instance.CloseCase(_graph.CaseId, corpScenarioIdToDraw, corpQualifierIdToDraw))
                            {
                                LogCl.Instance.GraphLogError(
                                    "DisplayProjections.DrawRTProjections CloseCase failed. EcoEngine error: " +
                                    CaseEco.Instance.LastError);
                            }
                        }
                        else if ((ssi.corpScenarioId != GraphManager.ActiveScenario) || (corpQualifierIdToDraw != 0) ||
                                 (corpScenarioIdToDraw != _graph.CaseData.ActiveScenario.CorpScenarioId))
                        {
                            if (!CaseEco.Instance.CloseCase(_graph.CaseId, ssi.corpScenarioId, corpQualifierIdToDraw))
                            {
                                LogCl.Instance.GraphLogError(
                                    "DisplayProjections.DrawRTProjections CloseCase failed. EcoEngine error: " +
                                    CaseEco.Instance.LastError);
                            }
                        }
                    }
                }
            }


            // Only the full scenario path clears the refresh flag; the drag and incremental paths
            // return before this line.
            RefreshQualifierCheckStates = false;
            return true;
        }

        /// <summary>
        /// Draws the linked recompletion and incremental cases, but only when static data is being
        /// redrawn, and then redraws the base products of the current case unless drawProjections
        /// is false. UniqueKey is passed through to DrawIncRecomp.
        /// </summary>
        public bool DrawIncRecompSegments(bool drawProjections = true, long UniqueKey = -1)
        {
            if (GraphManager.RedrawStaticData)
            {
                if (_graph.CaseData.IsRecompletionCase)
                {
                    // Each displayed recompletion is opened in the active scenario with qualifier
                    // 0, and its ECL status is passed to DrawIncRecomp.
                    foreach (var data in _graph.Recompletions)
                    {
                        if (data.Display )
                        {
                            // A failed OpenCase ends the whole method with false, so later linked
                            // cases and the current case's projections are not drawn.
                            if (!CaseEco.Instance.OpenCase(data.CaseId, GraphManager.ActiveScenario, 0, false))
                            {
                                LogCl.Instance.GraphLogError("DisplayProjections.DrawRTProjections OpenCase failed. EcoEngine error: " + CaseEco.Instance.LastError);
                                return false;
                            }

                            // When GetECLDate fails, that linked case is left undrawn and the loop
                            // goes on.
                            if(CaseEco.Instance.GetECLDate( data.CaseId, GraphManager.ActiveScenario, 0,
                                out EcoStatusStruct retVal))
                            {
                                DrawIncRecomp(data.CaseId, data.IncrRecomp, data.SelectedOpacity, retVal, UniqueKey);
                            }
                            
                        }
                    }
                }

                if (_graph.CaseData.IsIncremental)
                {
                    foreach (var data in _graph.Incrementals)
                    {
                        // Incrementals also need DrawProjection set, not just Display.
                        if (data.Display  && data.DrawProjection)
                        {
                            if (!CaseEco.Instance.OpenCase(data.CaseId, GraphManager.ActiveScenario, 0, false))
                            {
                                LogCl.Instance.GraphLogError("DisplayProjections.DrawRTProjections OpenCase failed. EcoEngine error: " + CaseEco.Instance.LastError);
                                return false;
                            }

                            if (CaseEco.Instance.GetECLDate(data.CaseId, GraphManager.ActiveScenario, 0,
                                out EcoStatusStruct retVal))
                            {
                                DrawIncRecomp(data.CaseId, data.IncrRecomp, data.SelectedOpacity, retVal, UniqueKey);
                            }

                        }
                    }
                }

            }

            if (!drawProjections) return true;
            // switch back to current case
            foreach (GraphProductViewModel p in _graph.Products)
            {
                if (p.IsNonBaseProduct) continue;
                // Each base product is redrawn against the graph's own case after the linked cases
                // have been drawn.
                DrawProductProjection(p, _graph.CaseId);
            }
            return true;
        }


        /// <summary>
        /// Clears a product's plotted points and redraws its forecast for the given case. A
        /// cum-based product draws only segment 0, while other products draw each segment whose
        /// type is above None.
        /// </summary>
        public void DrawProductProjection(GraphProductViewModel graphProduct, int thisCase)
        {
            _graph.UpdateScenQualLabels();
            graphProduct.GraphSegmentDataPoints.Clear();

            if (graphProduct.ProjectionBasis == ProjectionBasisEnum.CumBased)
            {
               DrawProductSegment(graphProduct, thisCase, 0);
                return;
            }

            // loop thru the forecast segments only
            for (int i = 0; i < graphProduct.Segments.Count; i++)
            {
                if (graphProduct.Segments[i].SegmentType > Projection_TypesEnum.None)
                {
                    DrawProductSegment(graphProduct, thisCase, i);
                }
            }
        }

        /// <summary>
        /// Draws one segment with the product's own qualifier in the active scenario, using the
        /// rate-time or rate-cum drawer according to graph style, then updates end labels and hot
        /// points. Nothing is drawn when the product's production dates cannot be updated, and a
        /// failed draw returns before the labels are touched.
        /// </summary>
        private void DrawProductSegment(GraphProductViewModel graphProduct, int thisCase, int segNdx)
        {
            bool segOverHist;
            if (!_graph.UpdateProductProdDates(graphProduct)) return;

            if (_graph.GraphStyle == GraphStyleEnum.rateTime || _graph.GraphStyle == GraphStyleEnum.spaghettiPlot)
            {
                //// Draw the segment when Time v. Rate graph
                if (!DrawRTSegment(graphProduct, segNdx, !_graph.DraggingSegment,graphProduct.QualifierId, out segOverHist, thisCase))
                    return;
            }
            else if (_graph.GraphStyle == GraphStyleEnum.rateCum)
            {
                if (!DrawRCSegment(graphProduct, segNdx, graphProduct.QualifierId, GraphManager.ActiveScenario, out segOverHist))
                    return;
            }

            // Report output updates end labels against this graph and returns without redrawing
            // hot points.
            if (_graph.Output == GraphOutputMode.Report)
            {
                if (graphProduct.GraphEndLabel)
                    GraphManager.UpdateEndPointLabels(graphProduct, _graph);
                return;
            }

            if (graphProduct.GraphEndLabel)
                GraphManager.UpdateEndPointLabels(graphProduct);

            // Hot points are redrawn only when this graph is the active one.
            if (GraphManager.ActiveGraph != null && _graph.GraphId == GraphManager.ActiveGraph.GraphId)
            {
                _graph.DrawHotPoints(_graph.SelectedSegment);
            }
        }
    }
}
