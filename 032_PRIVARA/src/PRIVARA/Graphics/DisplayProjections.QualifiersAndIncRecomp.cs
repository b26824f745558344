using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.Resources;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels;


namespace PRIVARA.Graphics
{
    public partial class DisplayProjections
    {
        /// <summary>
        /// Redraws scenario-qualifier curves for productToDraw, or for every product when it is
        /// null (redrawAll). In rate-time style the graph end date must be readable and is stored
        /// in GraphEndDate first; if it cannot be read, nothing is drawn. The -1 ids mean no
        /// scenario or qualifier has been picked yet; both are set inside the qualifier loop before
        /// they are used.
        /// </summary>
        public void DrawScenarioQualifer(GraphProductViewModel productToDraw)
        {
            int corpScenarioIdToDraw = -1;
            int corpQualifierIdToDraw = -1;
            bool redrawAll = (productToDraw == null);

            if (_graph.GraphStyle == GraphStyleEnum.rateTime)
            {
                if (!_graph.GraphData.GetGraphEndDate(out var date))
                {
                    return;
                }
                GraphEndDate = date;
            }

            // Scenarios are visited in tree order, and null entries are skipped.
            for (var i = 0; i < _graph.CaseData.ScenarioTreeList.ScenarioTreeList.Count; i++)
            {
                var scen = _graph.CaseData.ScenarioTreeList.ScenarioTreeList[i];
                if (scen == null)
                    continue;

                // When only effective qualifiers are redrawn, the default scenario is left out.
                // Scenarios with no selected qualifier are also skipped, as are scenarios whose
                // IsSelectedScenario is false; a null IsSelectedScenario counts as selected.
                if (GraphManager.RedrawEffectiveQualifiers && scen.IsDefault)
                    continue;

                if (!scen.QualifierList.Any(q => q.IsSelected))
                    continue;

                if (scen.IsSelectedScenario != null)
                {
                    if ((bool)!scen.IsSelectedScenario)
                        continue;
                }

                // Finds the ScenarioList entry that receives this scenario's abbreviation and
                // name, and later the qualifier name and abbreviation. Entries whose
                // corpScenarioId is below 1 are skipped.
                var scenarioToCopyInto = ScenarioList.FirstOrDefault(s => s.corpScenarioId == scen.CorpScenarioId);

                int ind1;
                if (scenarioToCopyInto.corpScenarioId >= 1)
                {
                    // IndexOf returns the first position that holds scen, and every later read of
                    // the tree list uses that position. A negative result skips the scenario.
                    ind1 = _graph.CaseData.ScenarioTreeList.ScenarioTreeList.IndexOf(scen);
                    if (ind1 < 0)
                    {
                        continue;
                    }
                    scenarioToCopyInto.scenarioAbbr = _graph.CaseData.ScenarioTreeList.ScenarioTreeList[ind1].ScenarioAbbr;
                    scenarioToCopyInto.scenarioName = _graph.CaseData.ScenarioTreeList.ScenarioTreeList[ind1].ScenarioName;
                }
                else
                {
                    continue;
                }

                // The _qualifierList field is replaced with this scenario's qualifiers.
                // SortQualifierListByDefault fills outList from them, and outList, not the tree
                // list, drives the loop below.
                _qualifierList = _graph.CaseData.ScenarioTreeList.ScenarioTreeList[ind1].QualifierList;

                SortableObservableCollection<QualifierTreeCl> outList = new SortableObservableCollection<QualifierTreeCl>();
                SortQualifierListByDefault(_qualifierList, ref outList);

                foreach (var qual in outList)
                {
#pragma warning disable S2583 // Conditionally executed code should be reachable
                    // The two tests keep one kind of qualifier per scenario type. For a
                    // non-default scenario, only its default qualifier passes: the first test
                    // drops non-default qualifiers, and the second test cannot fire because the
                    // qualifier is default and the scenario is not. For the default scenario, only
                    // selected non-default qualifiers pass: the second test drops its default
                    // qualifier and any unselected non-default one.
                    if (!scen.IsDefault && !qual.IsDefault)
                        continue;

                    // check whether this is default qualifier for default scenario - no options
                    if ((!qual.IsSelected && !qual.IsDefault) || (scen.IsDefault && qual.IsDefault))
                        continue;
#pragma warning restore S2583 // Conditionally executed code should be reachable

                    // The default qualifier is always drawn as qualifier id 0, whatever its
                    // CorpQualifierId. For example, a default qualifier with id 7 is opened, drawn
                    // and closed as 0.
                    scenarioToCopyInto.qualifierName = qual.QualifierName;
                    scenarioToCopyInto.qualifierAbbr = qual.QualifierAbbr;
                    corpScenarioIdToDraw = _graph.CaseData.ScenarioTreeList.ScenarioTreeList[ind1].CorpScenarioId;
                    corpQualifierIdToDraw = qual.IsDefault ? 0 : qual.CorpQualifierId;

                    // IsBaseCase, baseProdDates and prodDatesList are reset for each qualifier, so
                    // values left over from an earlier qualifier are never reused.
                    IsBaseCase = false;
                    ProdDates baseProdDates = new ProdDates();
                    Dictionary<int, ProdDates> prodDatesList = new Dictionary<int, ProdDates>();

                    // Base-case projections are drawn only while all qualifiers are redrawn. They
                    // use _graph.BaseCaseId with qualifier 0, and the dates of every product are
                    // fetched at once into prodDatesList, keyed by product id. An OpenCase failure
                    // is logged, but the fetch still runs.
                    if (qual.IsBaseCaseProjection)
                    {
                        if (!GraphManager.RedrawAllQualifiers)
                            continue;

                        IsBaseCase = true;
                        corpQualifierIdToDraw = 0;

                        if (!CaseEco.Instance.OpenCase(_graph.BaseCaseId, corpScenarioIdToDraw, corpQualifierIdToDraw, false))
                        {
                            LogCl.Instance.GraphLogError(
                                "DisplayProjections.DrawRTProjections OpenCase failed. EcoEngine error: " +
                                CaseEco.Instance.LastError, true, LogSubsysEnum.Graphics, LogLevelEnum.Error);
                        }
                        CaseEco.Instance.GetAllProdDates(_graph.BaseCaseId, corpScenarioIdToDraw, corpQualifierIdToDraw, out prodDatesList);
                    }
                    else
                    {
                        IsBaseCase = false;
                        // The active scenario with qualifier 0 is not opened here. The close step
                        // after the product loop skips the same combination, so opens and closes
                        // stay paired.
                        if (corpQualifierIdToDraw != 0 || corpScenarioIdToDraw != GraphManager.ActiveScenario)
                        {
                            if (!CaseEco.Instance.OpenCase(_graph.CaseId, corpScenarioIdToDraw, corpQualifierIdToDraw, false))
                            {
                                LogCl.Instance.GraphLogError(
                                    "DisplayProjections.DrawRTProjections OpenCase failed. EcoEngine error: " +
                                    CaseEco.Instance.LastError, true, LogSubsysEnum.Graphics, LogLevelEnum.Error);
                            }
                        }
                    }

                    foreach (var product in _graph.Products)
                    {
                        // Unless redrawAll is set, only the product whose UniqueKey matches
                        // productToDraw is handled.
                        if (!redrawAll && product.UniqueKey != productToDraw.UniqueKey)
                            continue;

                        // Old segments for this scenario and qualifier are removed before any skip
                        // test. A product skipped just below therefore has those segments cleared
                        // and not redrawn; this happens when another product is being dragged, or
                        // the product is normalized or non-base.
                        _graph.RemoveScenQualSegments(product, corpScenarioIdToDraw, corpQualifierIdToDraw);

                        if (GraphManager.DraggingSegment && product != GraphManager.ActiveProduct)
                            continue;

                        // Under the default scenario, a product with no segments is skipped unless
                        // this is the base case.
                        if (product.Segments.Count == 0 && !IsBaseCase && scen.IsDefault)
                            continue;

                        if (product.IsNormalized || product.IsNonBaseProduct)
                            continue;

                        _graph.Titles.UpdateAllProductTitles();
                        if (product.ProjectionBasis == ProjectionBasisEnum.TimeBased || product.ProjectionBasis == ProjectionBasisEnum.TimeBased)
                        {
                            // The product's projection window is refreshed from the engine when it
                            // is invalid, empty or reversed, or when LockMajEUR is set. Base-case
                            // projections ask CaseEco for the base case directly; other qualifiers
                            // go through GraphManager.GetProdDates with the case data. If the
                            // fetch fails, the product is skipped.
                            if (!product.MinProjectionDate.DateIsValid() || !product.MaxProjectionDate.DateIsValid() || product.MinProjectionDate >= product.MaxProjectionDate || product.LockMajEUR)
                            {
                                ProdDates prodDates;
                                var ret = false;
                                if (qual.IsBaseCaseProjection)
                                {
                                    ret = CaseEco.Instance.GetProdDates(_graph.BaseCaseId, corpScenarioIdToDraw, corpQualifierIdToDraw, product.ProductId, false, out prodDates);
                                }
                                else
                                {
                                    ret = GraphManager.GetProdDates(_graph.CaseData, corpScenarioIdToDraw, corpQualifierIdToDraw, product.ProductId, false, out prodDates);
                                }
                                if (!ret)
                                {
                                    continue;
                                }

                                // If the engine's window is unusable, the window falls back to the
                                // existing segments, from the first segment's SegmentDate to the
                                // last segment's SegmentEnd. A product with no segments is skipped
                                // instead.
                                if (!prodDates.minProjDate.DateIsValid() || prodDates.minProjDate >= prodDates.maxProjDate)
                                {
                                    if (product.Segments.Count <= 0)
                                        continue;

                                    product.MinProjectionDate = product.Segments.First().SegmentDate;
                                    product.MaxProjectionDate = product.Segments.Last().SegmentEnd;
                                }
                                else
                                {
                                    product.MinProjectionDate = prodDates.minProjDate;
                                    product.MaxProjectionDate = prodDates.maxProjDate;
                                }
                            }
                        }
                        // Records on the scenario entry whether the curve drawn for it comes from
                        // the base case.
                        scenarioToCopyInto.isBaseCaseProjectionOnIncremental = IsBaseCase;

                        // There are three drawing routes. The base case draws only with qualifier
                        // 0; it takes the product's entry from prodDatesList, or a new ProdDates
                        // when the product has no entry. The default qualifier of the active
                        // scenario redraws the product's editable segments. Any other qualifier
                        // draws only while a redraw flag is set or the output is a report.
                        if (IsBaseCase)
                        {
                            if (corpQualifierIdToDraw == 0)
                            {
                                if (prodDatesList.ContainsKey(product.ProductId))
                                {
                                    baseProdDates = prodDatesList[product.ProductId];
                                }
                                DrawBaseQualifier(product, baseProdDates, scenarioToCopyInto, _graph.BaseCaseId, corpScenarioIdToDraw, corpQualifierIdToDraw, qual);
                            }
                        }

                        else if (qual.IsDefault && corpScenarioIdToDraw == GraphManager.ActiveScenario)
                        {
                            if (product.GraphForecast)
                            {
                                // Segments whose type is None or lower are skipped. qualId becomes
                                // 0 when the qualifier is the active one, and its own id
                                // otherwise.
                                for (var j = 0; j < product.Segments.Count; j++)
                                {
                                    if (product.Segments[j].SegmentType <= Projection_TypesEnum.None)
                                        continue;

                                    var lastSegment = false;
                                    var qualId = qual.CorpQualifierId == GraphManager.ActiveQualifier ? 0 : qual.CorpQualifierId;
                                    DrawRTSegment(product, j, !_graph.DraggingSegment, qualId, out lastSegment, _graph.CaseId);
                                }
                            }
                            // On this route the entry's qualifier id is set to 0, the same id the
                            // default qualifier uses everywhere else in this method.
                            scenarioToCopyInto.corpQualifierId = 0;
                        }
                        else if ((GraphManager.RedrawAllQualifiers || GraphManager.RedrawEffectiveQualifiers || _graph.Output == GraphOutputMode.Report))
                        {
                            // A qualifier curve needs a valid, non-empty projection window from
                            // GraphManager.GetProdDates; without one the product is skipped.
                            // DrawQualifiersRTSegment receives the entry by ref together with the
                            // window bounds.
                            var ret = GraphManager.GetProdDates(_graph.CaseData, corpScenarioIdToDraw, corpQualifierIdToDraw, product.ProductId, false, out var prodDates, false);
                            if (!ret || !prodDates.minProjDate.DateIsValid() || prodDates.minProjDate >= prodDates.maxProjDate)
                            {
                                continue;
                            }
                            DrawQualifiersRTSegment(product, corpQualifierIdToDraw, ref scenarioToCopyInto, prodDates.minProjDate, prodDates.maxProjDate);
                        }
                    }

                    // Closes the case that was opened for this qualifier. For a base-case
                    // projection this is the base case; otherwise it is the scenario case, except
                    // for the active scenario with qualifier 0, which was never opened above. A
                    // failed close is logged only.
                    if (qual.IsBaseCaseProjection)
                    {
                        if (!CaseEco.Instance.CloseCase(_graph.BaseCaseId, corpScenarioIdToDraw, corpQualifierIdToDraw))
                        {
                            LogCl.Instance.GraphLogError(
                                "DisplayProjections.DrawScenarioQualifier CloseCase failed. EcoEngine error: " +
                                CaseEco.Instance.LastError, true, LogSubsysEnum.Graphics, LogLevelEnum.Error);
                        }
                    }

                    else if (scenarioToCopyInto.corpScenarioId != GraphManager.ActiveScenario || corpQualifierIdToDraw != 0)
                    {
                        if (!CaseEco.Instance.CloseCase(_graph.CaseId, scenarioToCopyInto.corpScenarioId, corpQualifierIdToDraw))
                        {
                            LogCl.Instance.GraphLogError(
                                "DisplayProjections.DrawScenarioQualifier CloseCase failed. EcoEngine error: " +
                                CaseEco.Instance.LastError, true, LogSubsysEnum.Graphics, LogLevelEnum.Error);
                        }
                    }

                }
            }
        }



        /// <summary>
        /// Draws one incremental or recompletion case as a non-editable series on each product, or
        /// only on the product with a matching UniqueKey when UniqueKey is not -1. ess supplies the
        /// case's economic status and its start and ECL dates, which cap the drawn range. The case
        /// is closed once, after all products, for the active scenario and qualifier 0.
        /// </summary>
        private void DrawIncRecomp(int caseId, Incr_RecomEnum incrRecom, double opacity, EcoStatusStruct ess, long UniqueKey)
        {
            foreach (var product in _graph.Products)
            {
                if (UniqueKey != -1 && product.UniqueKey != UniqueKey)
                    continue;

                // ForceEndpointLabels turns on GraphEndLabel, and saves it, for each product the
                // loop reaches. The flag is cleared after the loop, so it applies to a single call
                // only.
                if (GraphManager.ForceEndpointLabels && !product.GraphEndLabel)
                {
                    product.GraphEndLabel = true;
                    product.SaveGraphProduct();
                }

                ProdDates prodDates;
                // Report output reads the dates for the case data's active scenario; screen output
                // reads them for GraphManager.ActiveScenario. Both use qualifier 0, and a product
                // with no dates is skipped.
                if (_graph.Output == GraphOutputMode.Report)
                {
                    if (!CaseEco.Instance.GetProdDates(caseId, _graph.CaseData.ActiveScenario.CorpScenarioId, 0, product.ProductId, false, out prodDates))
                        continue;
                }
                else
                {
                    if (!CaseEco.Instance.GetProdDates(caseId, GraphManager.ActiveScenario, 0, product.ProductId, false, out prodDates))
                        continue;
                }

                // Opacities of exactly 1.0 or 0.0 are kept as given; any other value is multiplied
                // by GraphConst.OpacityFactor. For example, 0.5 becomes 0.5 times that factor.
                var caseData = new BralaNor.CaseSeriesData(product, caseId, true, opacity == 1.0 || opacity == 0.0 ? opacity : opacity * GraphConst.OpacityFactor, isHistory: false, isDailyData: false, isTestData: false,
                    completionId: null, isCum: false, isStreamCat: false);

                // Non-base products take their own drawing path, which receives the unscaled
                // opacity, and then skip the rest of this loop.
                if (product.IsNonBaseProduct)
                {
                    DrawIncRecompNonBaseProduct(caseId, product, prodDates, opacity, incrRecom);
                    continue;
                }

                List<double> yValues = new List<double>();
                List<double> xValues = new List<double>();

                var minProdDate = prodDates.minProjDate;
                var maxProdDate = prodDates.maxProjDate;
                //ensures that we draw only up to the case start date or the ECL date
                if (ess.ecoStatus != EcoStatus.Commercial)
                {
                    if (!ess.caseStartDate.DateIsValid())
                        continue;
                    maxProdDate = ess.caseStartDate;

                }
                else
                {
                    if (!ess.eclDate.DateIsValid())
                        continue;

                    if (maxProdDate > ess.eclDate)
                    {
                        maxProdDate = ess.eclDate;
                    }

                }

                // An empty or reversed window, or an invalid bound, skips the product.
                if (minProdDate >= maxProdDate)
                    continue;

                if (!minProdDate.DateIsValid() || !maxProdDate.DateIsValid())
                    continue;


                List<MonthValue> outList;
                // FillPlotDates builds the dates to sample. GetMonthlyValues fills outList for
                // those dates with projection precedence on both sides, and each returned month
                // becomes one point.
                var datesToPlot = GraphUtil.FillPlotDates(_graph, minProdDate, maxProdDate);

                var ratioConvFactor = GraphManager.GetRatioYConvFactor(product);

                if (CaseEco.Instance.GetMonthlyValues(caseId, GraphManager.ActiveScenario, 0, product.ProductId,
                    product.StreamId, (int) product.StreamInterest, Precedence.Projection, Precedence.Projection, 1,
                    ref GraphUtil.EmptyRefList, ref datesToPlot, out outList))
                {
                    foreach (var monthVal in outList)
                    {
                        var plotVal = _graph.MonthlyRateToYPos(monthVal.rate, product, true, ProdRoleEnum.projection);
                        // On a logarithmic Y axis a non-positive value cannot be placed, so it
                        // becomes NaN, and it stays NaN after the ratio factor.
                        if (_graph.IsYAxisLog() && plotVal <= 0)
                        {
                            plotVal = double.NaN;
                        }
                        // The ratio factor from GetRatioYConvFactor scales the computed Y
                        // position, not the raw rate.
                        plotVal *= ratioConvFactor;
                        yValues.Add(plotVal);
                        var xVal = _graph.DateToRTXPos(monthVal.date, GraphStartDate);
                        xValues.Add(xVal);
                        caseData.Add(new BralaNor.SegmentDataPoint(xVal, plotVal));
                    }
                }

                // Only data that VerifyXYValues accepts gets a label and is stored in
                // NonEditableSegments. The chart label itself is added only when ShowEndPointLabel
                // is set.
                if (VerifyXYValues(ref xValues, ref yValues, false))
                {
                    SetEndPointLabelText(ref caseData, product, incrRecom, caseId);
                    if (product.ShowEndPointLabel)
                    {
                        _graph.FlexChartControl.AddNonEditableSegmentEndPointLabel(product, caseData);
                    }
                    product.NonEditableSegments.Add(caseData);
                }
            }

            GraphManager.ForceEndpointLabels = false;

            // This single close covers the case used for every product in the loop; a failure is
            // logged.
            if (!CaseEco.Instance.CloseCase(caseId, GraphManager.ActiveScenario, 0))
            {
                LogCl.Instance.GraphLogError(
                    "DisplayProjections.DrawIncRecomp CloseCase failed. EcoEngine error: " + CaseEco.Instance.LastError,
                    true, LogSubsysEnum.Graphics, LogLevelEnum.Error);
            }
        }

        /// <summary>
        /// Sets the series' EndPointLabel to the trimmed product label followed by the case label
        /// in braces. For example, product label " Gas " with case label "Inc A" gives "Gas{Inc
        /// A}". Incremental cases look up their label in _graph.Incrementals, and every other
        /// incrRecom value looks in _graph.Recompletions. With no match the braces are empty, as in
        /// "Gas{}".
        /// </summary>
        private void SetEndPointLabelText(ref BralaNor.CaseSeriesData caseSeriesData, GraphProductViewModel graphProduct, Incr_RecomEnum incrRecom, int caseId)
        {
            var caseLabel = string.Empty;
            if (incrRecom == Incr_RecomEnum.Incremental)
            {
                var inc = _graph.Incrementals.FirstOrDefault(n => n.CaseId == caseId);
                if (inc != null)
                {
                    caseLabel = inc.CaseLabel;

                }
            }
            else
            {
                var rec = _graph.Recompletions.FirstOrDefault(n => n.CaseId == caseId);
                if (rec != null)
                {
                    caseLabel = rec.CaseLabel;
                }
            }
            caseSeriesData.EndPointLabel = graphProduct.Label.Trim() + "{" + caseLabel + "}";
        }


        /// <summary>
        /// Draws a non-base product of an incremental or recompletion case, using one of three
        /// sources. When PlotCum is set, it uses cumulative engine values. Otherwise it uses
        /// monthly-schedule history from HistDataCls, for products whose StreamId is 0 or more, or
        /// whose StreamId and StreamCategoryId are both negative. Any other product uses
        /// stream-category values between the case start and ECL dates. The series is flagged as a
        /// stream category, keeps the opacity as passed, and is stored only if it has points.
        /// </summary>
        private void DrawIncRecompNonBaseProduct(int caseId, GraphProductViewModel graphProduct, ProdDates prodDates, double opacity, Incr_RecomEnum incrRecom)
        {
            var caseData = new BralaNor.CaseSeriesData(graphProduct, caseId, true, opacity, isHistory: false, isDailyData: false, isTestData: false,
                completionId: null, isCum: false, isStreamCat: true);
            SetEndPointLabelText(ref caseData, graphProduct, incrRecom, caseId);
            List<double> yValues = new List<double>();
            List<double> xValues = new List<double>();

            DateTime minProdDate = CurrentUser.DefaultDate;
            DateTime maxProdDate = CurrentUser.DefaultDate;
            // The graph start and end dates are both required; if either cannot be read, the
            // method returns.
            if (!_graph.GraphData.GetGraphStartDate(out var graphStartDate))
            {
                return;
            }
            if (!_graph.GraphData.GetGraphEndDate(out var graphEndDate))
            {
                return;
            }

            var startPos = 0;
            var endPos = 0;
            var posStep = 1;
            var count = 0;
            double maxRCPosition = 0;
            double minRCPosition = 0;

            DateTime curDate;
            BatchCumVDateCls batchCumVDates = null;
            var batchFailed = true;

            ForecastProductViewModel fc = _graph.MajorPhaseProduct;

            // In rate-time style the window starts at the case data's start date, or at the graph
            // start when that date is invalid, and ends at the graph end.
            if (_graph.GraphStyle == GraphStyleEnum.rateTime)
            {
                minProdDate = _graph.CaseData.StartDate;
                if (!minProdDate.DateIsValid())
                {
                    if (!_graph.GraphData.GetGraphStartDate(out minProdDate))
                    {
                        return;
                    }
                }

                if (!_graph.GraphData.GetGraphEndDate(out maxProdDate))
                {
                    return;
                }

                // For StreamId 0 with a valid form window, the window becomes the overlap of the
                // form and graph windows. For example, a form window wider than the graph on both
                // sides gives exactly the graph window, while a form end inside the graph ends the
                // curve at that form end.
                if (graphProduct.StreamId == 0 && prodDates.minFormDate.DateIsValid() && prodDates.maxFormDate > prodDates.minFormDate
                    && graphStartDate.DateIsValid() && graphEndDate > graphStartDate)
                {
                    minProdDate = prodDates.minFormDate > graphStartDate ? prodDates.minFormDate : graphStartDate;
                    maxProdDate = prodDates.maxFormDate < graphEndDate ? prodDates.maxFormDate : graphEndDate;
                }

                // A readable, valid ECL date further caps the end of the window.
                if (CaseEco.Instance.GetECLDate(caseId, GraphManager.ActiveScenario, 0,
                        out EcoStatusStruct ecoStatusStruct) && ecoStatusStruct.eclDate.DateIsValid())
                {
                    if (maxProdDate > ecoStatusStruct.eclDate)
                    {
                        maxProdDate = ecoStatusStruct.eclDate;
                    }
                }
            }

            if (minProdDate >= maxProdDate)
                return;

            if (!minProdDate.DateIsValid() || !maxProdDate.DateIsValid())
                return;



            // Cumulative plots use projection precedence when the product's projection has
            // precedence, and history precedence otherwise. X positions come from
            // PlotRenderer.GetXValues, spread over the window for as many values as the engine
            // returned. A count mismatch is logged, and the loop still follows the X count.
            if (graphProduct.PlotCum)
            {
                Precedence plotPrec = graphProduct.ProjHasPrecedence ? Precedence.Projection : Precedence.History;
                if (!CaseEco.Instance.GetMonthlyCumValues(caseId, GraphManager.ActiveScenario, 0, graphProduct.ProductId,
                    graphProduct.StreamId, graphProduct.StreamCategoryId, (int)graphProduct.StreamInterest,
                    minProdDate, maxProdDate, (int)plotPrec, out var plotVals))
                {
                    return;
                }
                var xVals = _graph.PlotRenderer.GetXValues(graphProduct, minProdDate, maxProdDate, plotVals.Length);
                if (xVals.Count != plotVals.Length)
                {
                    LogCl.Instance.DbgError(LogSubsysEnum.Graphics, "Load_Data.DrawStreamCat", "XValue and YValue count do not match");
                }
                for (int i = 0; i < xVals.Count; i++)
                {
                    double yVal = 0;
                    yVal = _graph.MonthlyRateToYPos(plotVals[i], graphProduct, true, ProdRoleEnum.projection);
                    yValues.Add(yVal);
                    double xVal = xVals[i];
                    xValues.Add(xVal);
                    caseData.Add(new BralaNor.SegmentDataPoint(xVal, yVal));
                }
            }
            else
            {
                // History is read as a monthly schedule, seeded with the product's PreCumValue.
                // Rate-cum style takes every history point. Other styles let CountHistoryPoints
                // choose the start, end, count and step between the window's bounding months.
                var hdata = new HistDataCls(graphProduct, GraphProdTypeEnum.MonthlySched, -1, false, graphProduct.PreCumValue);
                if (hdata.Count > 0)
                {
                    if (_graph.GraphStyle == GraphStyleEnum.rateCum)
                    {
                        startPos = 0;
                        endPos = hdata.Count - 1;
                        count = endPos - startPos + 1;
                        posStep = 1;
                    }

                    else
                    {
                        // Each bound keeps its year and month, and its day is replaced by
                        // GlobalConst.MonthlySchedDay, so two bounds in the same month map to the
                        // same schedule date.
                        var extMinProdDate = new DateTime(minProdDate.Year, minProdDate.Month, GlobalConst.MonthlySchedDay);
                        var extMaxProdDate = new DateTime(maxProdDate.Year, maxProdDate.Month, GlobalConst.MonthlySchedDay);

                        if (!minProdDate.DateIsValid() || !maxProdDate.DateIsValid() || maxProdDate <= minProdDate)
                            return;
                        _graph.PlotRenderer.CountHistoryPoints(out startPos, out endPos, out count, out posStep, ref hdata, extMinProdDate, extMaxProdDate);
                    }
                }

                if (graphProduct.StreamId >= 0 || (graphProduct.StreamId < 0 && graphProduct.StreamCategoryId < 0))
                {
                    if (_graph.GraphStyle == GraphStyleEnum.rateCum)
                    {
                        if (fc == null)
                            return;

                        // In rate-cum style the X axis is the cumulative of the major phase
                        // product fc, so nothing is drawn without it. Every sampled date is queued
                        // in BatchCumVDateCls, and all their cumulatives are requested in one
                        // FetchCums call.
                        batchCumVDates = new BatchCumVDateCls(fc, false);
                        for (var i = startPos; i <= endPos; i += posStep)
                        {
                            // The first and last history points are moved onto the window bounds
                            // when they differ, and the drawing loop below repeats this so both
                            // loops use the same dates.
                            curDate = hdata.ProdDate(i);
                            if (i == 0 && curDate != minProdDate && minProdDate.DateIsValid())
                                curDate = minProdDate;
                            else if (i == hdata.Count - 1 && curDate != maxProdDate && maxProdDate.DateIsValid())
                                curDate = maxProdDate;
                            batchCumVDates.AddDate(curDate);
                        }

                        if (!batchCumVDates.FetchCums())
                            batchFailed = true;
                    }

                    double data1Val = 0;
                    double data2Val = 0;

                    for (var i = startPos; i <= endPos; i += posStep)
                    {
                        curDate = hdata.ProdDate(i);
                        if (i == 0 && curDate != minProdDate && minProdDate.DateIsValid())
                            curDate = minProdDate;
                        else if (i == hdata.Count - 1 && curDate != maxProdDate && maxProdDate.DateIsValid())
                            curDate = maxProdDate;


                        if (graphProduct.PlotCum)
                            data1Val = hdata.CumValue(i);
                        else
                            data1Val = hdata.ProdValue(i);

                        // Only positive values are normalized and converted to Y positions. A
                        // failed normalization gives 0, and zero or negative values keep their raw
                        // value with no conversion.
                        if (data1Val > 0)
                        {
                            data1Val = _graph.NormalizeRateHelper.NormalizedRate(graphProduct, data1Val, curDate, out bool success);
                            if (!success)
                                data1Val = 0;
                        }

                        if (data1Val > 0)
                            data1Val = _graph.MonthlyRateToYPos(data1Val, curDate, graphProduct, true, ProdRoleEnum.history);

                        // The Y value is clamped to the product's MinY..MaxY range multiplied by
                        // YConversionFactor. For example, MaxY 500 with a factor of 2 caps the
                        // value at 1000.
                        if (data1Val > (graphProduct.MaxY * graphProduct.YConversionFactor))
                            data1Val = (graphProduct.MaxY * graphProduct.YConversionFactor);
                        else if (data1Val < (graphProduct.MinY * graphProduct.YConversionFactor))
                            data1Val = (graphProduct.MinY * graphProduct.YConversionFactor);

                        // In rate-cum style, X comes from the cumulative at the point's date,
                        // mapped to a position by XCumToRCXPos. When batchFailed is set,
                        // GetCumVDateParametric supplies it and a failed call drops the point.
                        // Otherwise the batch supplies it, and -1 or a value outside
                        // minRCPosition..maxRCPosition drops the point. Other styles place the
                        // date against the graph start.
                        if (_graph.GraphStyle == GraphStyleEnum.rateCum)
                        {
                            double cum = 0;
                            if (batchFailed)
                            {
                                if (!ProductsUtil.GetCumVDateParametric(fc, SpecialDatesEnum.SpecifiedDate, curDate, false, ref cum))
                                {
                                    continue;
                                }
                            }

                            else
                            {
                                cum = batchCumVDates.GetCum(curDate);
                                if (cum == -1 || cum < minRCPosition || cum > maxRCPosition)
                                    continue;
                            }
                            data2Val = _graph.XCumToRCXPos(cum);
                        }
                        else
                        {
                            if (!_graph.GraphData.GetGraphStartDate(out var startDate))
                            {
                                return;
                            }
                            data2Val = _graph.DateToRTXPos(curDate, startDate);
                        }
                        yValues.Add(data1Val);
                        xValues.Add(data2Val);
                        caseData.Add(new BralaNor.SegmentDataPoint(data2Val, data1Val));

                    }
                }
                else
                {
                    // Stream-category values need a readable ECL date and a case start date, both
                    // later than CurrentUser.DefaultDate. They are fetched monthly from case start
                    // to ECL date for the product's own ScenarioId rather than the active
                    // scenario. X positions are spread across that range, and a count mismatch is
                    // logged.
                    if (!CaseEco.Instance.GetECLDate(caseId, graphProduct.ScenarioId, 0,
                            out EcoStatusStruct ecoStatusStruct) ||
                        ecoStatusStruct.eclDate <= CurrentUser.DefaultDate ||
                        ecoStatusStruct.caseStartDate <= CurrentUser.DefaultDate)
                    {
                        return;
                    }

                    var eclDate = ecoStatusStruct.eclDate;
                    var caseStartDate = ecoStatusStruct.caseStartDate;
                    double[] outVals;
                    CaseEco.Instance.GetMonthlyStreamCatValues(caseId, graphProduct.ScenarioId, graphProduct.ProductId, graphProduct.StreamCategoryId,
                    (int)graphProduct.StreamInterest, caseStartDate, eclDate, out outVals);
                    var xvals = _graph.PlotRenderer.GetXValues(graphProduct, caseStartDate, eclDate, outVals.Length);
                    if (xvals.Count != outVals.Length)
                    {
                        LogCl.Instance.DbgError(LogSubsysEnum.Graphics, "Load_Data.DrawStreamCat", "XValue and YValue count do not match");
                    }
                    for (var i = 0; i < xvals.Count; i++)
                    {
                        double data1Val = 0;
                        data1Val = _graph.MonthlyRateToYPos(outVals[i], graphProduct, true, ProdRoleEnum.projection);
                        yValues.Add(data1Val);
                        double data2Val = xvals[i];
                        xValues.Add(data2Val);
                        caseData.Add(new BralaNor.SegmentDataPoint(data2Val, data1Val));
                    }
                }
            }

            // The series is stored, and labelled when ShowEndPointLabel is set, only if it has
            // points.
            if (yValues.Count > 0 && xValues.Count > 0)
            {
                graphProduct.NonEditableSegments.Add(caseData);
                if (graphProduct.ShowEndPointLabel)
                {
                    _graph.FlexChartControl.AddNonEditableSegmentEndPointLabel(graphProduct, caseData);
                }
            }
        }

        /// <summary>
        /// Draws one product's base-case projection over baseProdDates. It samples monthly values
        /// with GetMonthlyValues for thisCase and the given scenario and qualifier, maps them to
        /// chart positions, and hands them to AttachData tagged with _graph.BaseCaseId. It then
        /// closes _graph.BaseCaseId for that scenario and qualifier. Invalid dates, a failed fetch,
        /// empty lists or data rejected by VerifyXYValues all return before AttachData, and the
        /// case is not closed on those paths.
        /// </summary>
        private void DrawBaseQualifier(GraphProductViewModel product, ProdDates baseProdDates, ScenarioInfoStruct scenarioInfoStruct,
           int thisCase, int corpScenarioIdToDraw, int corpQualifierIdToDraw, QualifierTreeCl qualifier)
        {
            if (!baseProdDates.minProjDate.DateIsValid() || !baseProdDates.maxProjDate.DateIsValid())
                return;

            // The 600-point capacity only presizes the lists; longer series still fit because List
            // grows as needed.
            List<double> yValues = new List<double>(600);
            List<double> xValues = new List<double>(600);

            List<MonthValue> outList;

            var datesToPlot = GraphUtil.FillPlotDates(_graph, baseProdDates.minProjDate, baseProdDates.maxProjDate);

            if (CaseEco.Instance.GetMonthlyValues(thisCase, corpScenarioIdToDraw, corpQualifierIdToDraw,
                product.ProductId, product.StreamId, (int)product.StreamInterest, Precedence.Projection, Precedence.Projection, 1,
               ref GraphUtil.EmptyRefList, ref datesToPlot, out outList))
            {
                // Each returned month gives one X from its date and one Y from its rate. A
                // non-positive Y on a logarithmic axis becomes NaN.
                for (var i = 0; i < outList.Count; i++)
                {
                    xValues.Add(_graph.DateToRTXPos(outList[i].date, GraphStartDate));
                    double yVal = _graph.MonthlyRateToYPos(outList[i].rate, product, true, ProdRoleEnum.projection);
                    if (_graph.IsYAxisLog() && yVal <= 0)
                    {
                        yVal = double.NaN;
                    }
                    yValues.Add(yVal);
                }
            }
            else
            {
                return;
            }

            if (!xValues.Any() || !yValues.Any())
                return;

            if (!VerifyXYValues(ref xValues, ref yValues))
                return;

            if (xValues.Count > 0)
                AttachData(ref xValues, ref yValues, 0, product, true, 0, product.MinY, true, _graph.BaseCaseId,
                    corpQualifierIdToDraw);

            // The entry's corpQualifierId is taken from product.QualifierId, not from
            // corpQualifierIdToDraw.
            scenarioInfoStruct.corpQualifierId = product.QualifierId;
            if (!CaseEco.Instance.CloseCase(_graph.BaseCaseId, corpScenarioIdToDraw, corpQualifierIdToDraw))
            {
                LogCl.Instance.GraphLogError(
                    "DisplayProjections.DrawBaseQualifier CloseCase failed. EcoEngine error: " +
                    CaseEco.Instance.LastError, true, LogSubsysEnum.Graphics, LogLevelEnum.Error);
            }
        }

    }
}
