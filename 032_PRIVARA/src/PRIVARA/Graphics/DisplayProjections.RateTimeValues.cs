/*
 * Builds the plotted points for one projection segment of a product on a rate-time graph and
 * reports through a bool whether the segment could be processed. GetXandYValues first works out
 * the segment's start and end dates from the product's projection basis (time, cumulative or
 * formula), then narrows them against the production history range and, when that setting is on,
 * the ECL date. It then fills the caller's lists along one of several paths: values computed per
 * plot date or read from the case engine, a walk over a scheduled list, or a stepping loop that
 * asks for each rate and then moves the date on. dates and rates are cleared on entry and describe
 * only this segment, but xValues and yValues are not cleared here, so points from several segments
 * can build up in one pair of lists. InsertMinMaxY is called from the computed-value path to add a
 * point where the curve crosses just inside the product's Y maximum or minimum.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using EcoIface;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Constants;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.Utilities.Extensions;
using PRIVARA.Core;
using PRIVARA.Graphics.Utility;
using PRIVARA.Graphics.ViewModels;
using System.Windows;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.Utilities;

namespace PRIVARA.Graphics
{
    public partial class DisplayProjections
    {
        /// <summary>
        /// Gets list of projection X and Y values for the product that is passed to the function.
        /// </summary>
        /// <param name="product">The graph product for which to calculate the X and Y values</param>
        /// <param name="segNdx">Index used to get the type of curve needed to use in gathering proper projection data.</param>
        /// <param name="xValues">List of X values to be filled by this function</param>
        /// <param name="yValues">List of projection Y values to be calculated for the given product.</param>
        /// <param name="thisCase">CaseId: comparison or current</param>
        private bool GetXandYValues(GraphProductViewModel product, ForecastProductViewModel majorProduct, int segNdx, int segId, ref bool didPenUp,
                                     ref List<double> xValues, ref List<double> yValues,
                                     ref List<DateTime> dates, ref List<double> rates, int thisCase, bool isZeroSegment)
        {
            // Only the per-segment dates and rates lists are reset; xValues and yValues keep
            // whatever the caller already put in them, and new points are appended after those.
            dates.Clear();
            rates.Clear();
            // Formula products have no segment to check. For the other bases, a segment whose
            // curve type maps to a different projection basis than the product's returns false,
            // and no points are produced for it.
            if (product.ProjectionBasis != ProjectionBasisEnum.Formula)
            {
                if (GraphUtil.TypeCurveToProjectionBasis(product.Segments[segNdx].SegmentType) != product.ProjectionBasis)
                {
                    return false;
                }
            }

            if (product.ProjectionBasis != ProjectionBasisEnum.Formula)
            {
                // An index at or past the segment count returns false before any segment date is
                // read below.
                if (segNdx >= product.Segments.Count)
                {
                    return false;
                }
            }


            //只有projectionBasis不为None的segment才会绘图
            var fixedSegmentDate = CurrentUser.DefaultDate;
            var fixedSegmentEnd = CurrentUser.DefaultDate;
            // Each basis sets fixedSegmentDate and fixedSegmentEnd from a different source. The
            // default case leaves both at CurrentUser.DefaultDate.
            switch (product.ProjectionBasis)
            {
                case ProjectionBasisEnum.TimeBased:
                    fixedSegmentDate = product.Segments[segNdx].SegmentDate;
                    fixedSegmentEnd = product.Segments[segNdx].SegmentEnd;

                    // A time range with an invalid date, or an end before its start, returns true
                    // with no points added. This differs from the false returns, which signal a
                    // failure rather than an empty segment.
                    if (!fixedSegmentDate.DateIsValid() || !fixedSegmentEnd.DateIsValid() || fixedSegmentEnd < fixedSegmentDate)
                    {
                        return true;
                    }
                    else
                    {
                        // On a days x-axis the first segment starts one month later. Example: a
                        // segment from Jan 10 to Feb 5 gives Jan 10 + 1 month = Feb 10, which is
                        // on or after Feb 5, so the segment is skipped with true.
                        if (_graph.IsXAxisDays() && segNdx == 0)
                        {
                            if (fixedSegmentDate.AddMonths(1) >= fixedSegmentEnd)
                            {
                                return true;
                            }
                            fixedSegmentDate = fixedSegmentDate.AddMonths(1);
                           
                        }
                    }

                    // With LockMajEUR set, the last segment's end is stretched to the major
                    // product's maximum projection date. Report output reads that date from the
                    // graph's own CaseData; other output reads it from
                    // GraphManager.CurrentCaseData.
                    if (product.LockMajEUR && segNdx == product.Segments.Count - 1 && majorProduct != null)
                    {
                        var maxProjDate = CurrentUser.DefaultDate;
                        var getProdDatesOk = false;
                        ProdDates prodDates;
                        if (_graph.Output == GraphOutputMode.Report)
                        {
                            getProdDatesOk = GraphManager.GetProdDates(_graph.CaseData, GraphManager.ActiveScenario, 0, majorProduct.ProductId, false, out prodDates, false);
                        }
                        else
                        {
                            getProdDatesOk = GraphManager.GetProdDates(GraphManager.CurrentCaseData, GraphManager.ActiveScenario, 0, majorProduct.ProductId, false, out prodDates, false);
                        }
                        if (getProdDatesOk)
                        {
                            // The dates just read are copied onto majorProduct, but only when they
                            // differ from what it already holds.
                            if (majorProduct.MinProjectionDate != prodDates.minProjDate)
                            {
                                majorProduct.MinProjectionDate = prodDates.minProjDate;
                            }

                            if (majorProduct.MaxProjectionDate != prodDates.maxProjDate)
                            {
                                majorProduct.MaxProjectionDate = prodDates.maxProjDate;
                            }
                            maxProjDate = prodDates.maxProjDate;
                        }
                        else
                        {
                            return false;
                        }

                        // Scheduled and deck segments end on a first of the month. Example: a max
                        // projection date of Mar 17 gives Apr 1, and Mar 1 stays Mar 1. These use
                        // majorProduct.MaxProjectionDate, which was just set to the same value as
                        // maxProjDate. All other segment types end exactly on maxProjDate.
                        if (maxProjDate.DateIsValid())
                        {
                            if (product.Segments[segNdx].SegmentType == Projection_TypesEnum.Proj_ProjSched ||
                                product.Segments[segNdx].SegmentType == Projection_TypesEnum.Proj_DeckProjection)
                            {
                                if (maxProjDate.Day == 1)
                                {
                                    fixedSegmentEnd = new DateTime(majorProduct.MaxProjectionDate.Year, majorProduct.MaxProjectionDate.Month, 1);
                                }
                                else
                                {
                                    var segEnd = new DateTime(majorProduct.MaxProjectionDate.Year, majorProduct.MaxProjectionDate.Month, 1);
                                    fixedSegmentEnd = segEnd.AddMonths(1);
                                }
                            }
                            else
                            {
                                fixedSegmentEnd = maxProjDate;
                            }
                        }
                    }

                    break;
                case ProjectionBasisEnum.CumBased:
                    {
                        // A missing pre-cum value is logged and returns false, since the segment's
                        // start cum can't be worked out without it.
                        var preCumValue = ProductsUtil.GetPreCumValue(product);
                        if (!preCumValue.HasValue)
                        {
                            LogCl.Instance.GraphLogError("DisplayProjections.DrawRTSegment GetPreCumValue returned false");
                            return false;
                        }
                        // The start cum is the larger of the pre-cum value and the segment's
                        // BegCum. Example: a pre-cum of 5000 with a BegCum of 3000 gives 5000.
                        var begCum = preCumValue.GetValueOrDefault() > product.Segments[segNdx].BegCum ? preCumValue.Value : product.Segments[segNdx].BegCum;
                        // While a segment is being dragged, both dates come from cumulative
                        // volumes, converted through GetDateAtCum on the graph's major phase
                        // product. Otherwise the product's own projection date range is used.
                        if (GraphManager.DraggingSegment)
                        {
                            if (!CaseEco.Instance.GetDateAtCum(thisCase, product.ScenarioId, (int)InvestEnum.NA, _graph.MajorPhaseProductId, begCum, Precedence.Case, out fixedSegmentDate))
                            {
                                LogCl.Instance.GraphLogError($"DisplayProjections.DrawRTSegment GetDateAtCum error:{CaseEco.Instance.LastError}");
                                return false;
                            }

                            // endCum is the major product's historical cum up to its MaxFormDate.
                            // A GraphProductViewModel major passes its own stream id and interest;
                            // any other major passes zero for both.
                            var endCum = -1.0;
                            if (majorProduct is GraphProductViewModel graphProduct)
                            {
                                CaseEco.Instance.GetProductValue(thisCase, graphProduct.ScenarioId, (int)InvestEnum.NA, graphProduct.ProductId, graphProduct.StreamId, (int)graphProduct.StreamInterest, CurrentUser.DefaultDate,
                                    graphProduct.MaxFormDate, Precedence.History, out endCum);
                            }
                            else
                            {
                                CaseEco.Instance.GetProductValue(thisCase, majorProduct.ScenarioId, (int)InvestEnum.NA, majorProduct.ProductId, 0, 0, CurrentUser.DefaultDate,
                                    majorProduct.MaxFormDate, Precedence.History, out endCum);
                            }

                            // An EndCum equal to -1, or a locked EUR, ends the segment at the
                            // major product's MaxFormDate.
                            if (Utils.NumberEquals(product.Segments[segNdx].EndCum, -1.0, 0.000000000001) || product.LockMajEUR)
                            {
                                fixedSegmentEnd = majorProduct.MaxFormDate;
                            }
                            else
                            {
                                // Otherwise the segment ends at the date of the smaller of the
                                // historical cum and the segment's EndCum, and never later than
                                // MaxFormDate. Example: a historical cum of 8000 with an EndCum of
                                // 10000 looks up the date at 8000.
                                var minCum = endCum < product.Segments[segNdx].EndCum ? endCum : product.Segments[segNdx].EndCum;
                                if (!CaseEco.Instance.GetDateAtCum(thisCase, product.ScenarioId, (int)InvestEnum.NA, _graph.MajorPhaseProductId, minCum, Precedence.Case, out fixedSegmentEnd))
                                {
                                    LogCl.Instance.GraphLogError($"DisplayProjections.DrawRTSegment GetDateAtCum error:{CaseEco.Instance.LastError}");
                                    return false;
                                }
                                if (fixedSegmentEnd > majorProduct.MaxFormDate)
                                {
                                    fixedSegmentEnd = majorProduct.MaxFormDate;
                                }
                            }
                        }
                        else
                        {
                            ProdDates prodDates;
                            if (_graph.Output == GraphOutputMode.Report)
                            {
                                // Report output uses the active scenario's CorpScenarioId with the
                                // graph's CaseData; other output uses the product's scenario with
                                // the current case data.
                                if (!GraphManager.GetProdDates(_graph.CaseData, _graph.CaseData.ActiveScenario.CorpScenarioId, 0, product.ProductId, true, out prodDates, false))
                                {
                                    LogCl.Instance.GraphLogError($"DisplayProjections.DrawRTSegment GetProdDates error:{CaseEco.Instance.LastError}");
                                    return false;
                                }
                            }
                            else
                            {
                                if (!GraphManager.GetProdDates(GraphManager.CurrentCaseData, product.ScenarioId, 0, product.ProductId, true, out prodDates, false))
                                {
                                    LogCl.Instance.GraphLogError($"DisplayProjections.DrawRTSegment GetProdDates error:{CaseEco.Instance.LastError}");
                                    return false;
                                }
                            }
                            fixedSegmentDate = prodDates.minProjDate;
                            fixedSegmentEnd = prodDates.maxProjDate;
                        }
                        break;
                    }
                case ProjectionBasisEnum.Formula:
                    {
                        var getProdDatesOk = false;
                        ProdDates prodDates;
                        // The date source depends on two things. For the current case it comes
                        // from GraphManager with the graph's CaseData; for any other case id (such
                        // as a comparison case) it comes straight from CaseEco. The scenario is
                        // the corporate one in report output and the product's own otherwise.
                        if (_graph.Output == GraphOutputMode.Report)
                        {
                            if (thisCase == CurrentCaseCl.Instance.CaseId)
                            {
                                getProdDatesOk = GraphManager.GetProdDates(_graph.CaseData, _graph.CaseData.ActiveScenario.CorpScenarioId, 0, product.ProductId, true, out prodDates, false);
                            }
                            else
                            {
                                getProdDatesOk = CaseEco.Instance.GetProdDates(thisCase, _graph.CaseData.ActiveScenario.CorpScenarioId, 0, product.ProductId, true, out prodDates);
                            }
                        }
                        else
                        {
                            if (thisCase == CurrentCaseCl.Instance.CaseId)
                            {
                                getProdDatesOk = GraphManager.GetProdDates(_graph.CaseData, product.ScenarioId, 0, product.ProductId, true, out prodDates, false);
                            }
                            else
                            {
                                getProdDatesOk = CaseEco.Instance.GetProdDates(thisCase, product.ScenarioId, 0, product.ProductId, true, out prodDates);
                            }
                        }
                        // If the lookup fails, the product's stored MinProjectionDate and
                        // MaxProjectionDate are used instead of aborting.
                        if (getProdDatesOk)
                        {
                            fixedSegmentDate = prodDates.minProjDate;
                            fixedSegmentEnd = prodDates.maxProjDate;
                        }
                        else
                        {
                            fixedSegmentDate = product.MinProjectionDate;
                            fixedSegmentEnd = product.MaxProjectionDate;
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            // This flag is true when the product isn't set to project over history and either the
            // output isn't Default or the graph is in Normal mode. When it is true, the segment is
            // trimmed so it doesn't draw over the historical data. The same flag later makes
            // computed segment types use the curve value at every date.
            var drawOpeningForcast =
                (_graph.Output != GraphOutputMode.Default || GraphManager.GraphMode == GraphModeEnum.Normal) &&
                product.GetProjOverHist() == false;
            if (drawOpeningForcast)
            {
                ProdDates prodDates;
                if (_graph.Output == GraphOutputMode.Report)
                {
                    if (!GraphManager.GetProdDates(_graph.CaseData, _graph.CaseData.ActiveScenario.CorpScenarioId, 0, product.ProductId, true, out prodDates, false))
                    {
                        LogCl.Instance.GraphLogError($"DisplayProjections.DrawRTSegment GetProdDates error:{CaseEco.Instance.LastError}");
                        return false;
                    }
                }
                else
                {
                    if (!GraphManager.GetProdDates(GraphManager.CurrentCaseData, product.ScenarioId, 0, product.ProductId, true, out prodDates, false))
                    {
                        LogCl.Instance.GraphLogError($"DisplayProjections.DrawRTSegment GetProdDates error:{CaseEco.Instance.LastError}");
                        return false;
                    }
                }

                // The trimming only applies when both history bounds are valid dates.
                if (prodDates.minHistDate.DateIsValid() && prodDates.maxHistDate.DateIsValid())
                {
                    // A segment lying wholly inside the history range produces no points and
                    // returns true.
                    if (fixedSegmentDate >= prodDates.minHistDate && fixedSegmentEnd <= prodDates.maxHistDate)
                    {
                        return true;
                    }

                    // A segment that crosses the end of history starts again on the 15th of the
                    // month before maxHistDate. Example: a maxHistDate of 2020-06-30 gives a start
                    // of 2020-05-15, so the projection overlaps the history by about a month and
                    // joins it.
                    if (fixedSegmentDate < prodDates.maxHistDate && fixedSegmentEnd > prodDates.maxHistDate)
                    {
                        var segBegin = prodDates.maxHistDate.AddMonths(-1);
                        fixedSegmentDate = new DateTime(segBegin.Year, segBegin.Month, 15);
                    }

                    // A segment that crosses the start of history ends on the 15th of the month
                    // after minHistDate. Example: 2015-03-01 gives 2015-04-15. A segment spanning
                    // all of history gets both of these adjustments.
                    if (fixedSegmentEnd > prodDates.minHistDate && fixedSegmentDate < prodDates.minHistDate)
                    {
                        var segEnd = prodDates.minHistDate.AddMonths(+1);
                        fixedSegmentEnd = new DateTime(segEnd.Year, segEnd.Month, 15);
                    }
                }
            }

            // After all the adjustments, an invalid or empty range returns true with nothing
            // plotted.
            if (!fixedSegmentDate.DateIsValid() || !fixedSegmentEnd.DateIsValid() || fixedSegmentDate >= fixedSegmentEnd)
            {
                return true;
            }

            // dateInc is the date cursor for the stepping loop. arrayIndex walks
            // DeckProjectionList and mIndex walks ScheduledSegmentList. secondPass alternates the
            // two steps made for each deck entry. mMinRate stays 0 and is only passed on to
            // GetProjectionRateRT.
            var dateInc = fixedSegmentDate;
            double rate = 0;
            double convertedRate = 0;
            double ypos = 0;
            bool doBreak = true;
            bool endOfSegment = false;
            dateInc = fixedSegmentDate;
            rate = 0;
            ypos = 0;
            doBreak = true;
            endOfSegment = false;
            double mMinRate = 0; //Ignore IDE0059
            int arrayIndex = 0;
            bool secondPass = false; // Initialized to false. Hardcoded forecast date fix 1145.
            int mIndex = 0;

            // This volume-stream test is computed once and passed to every GetProjectionRateRT
            // call in the loop.
            var gasOrOilRT = GraphUtil.IsVolumeStream(product.ProductType, product.StreamId, product.StreamCategoryId);
            SegmentViewModel segmentViewModel = null;
            // For the Formula basis segmentViewModel stays null; the computed-value loop below
            // checks for null before using it.
            if (product.ProjectionBasis != ProjectionBasisEnum.Formula)
            {
                segmentViewModel = product.Segments[segNdx];
            }

            // ECL truncation applies only when the setting is checked, the graph tab isn't active
            // and the graph isn't in Forecast mode. A failed ECL lookup returns false.
            if (GraphSettingsViewModel.Instance.TruncateAtECLIsChecked && GraphManager.IsGraphTabActive == false &&
                GraphManager.GraphMode != GraphModeEnum.Forecast)
            {
                if (!CaseEco.Instance.GetECLDate(thisCase, product.ScenarioId, (int)InvestEnum.NA, out var eclStruct))
                {
                    return false;
                }

                // Report output caps the end at the ECL date from eclStruct. If that date is
                // invalid, the end becomes the earlier of the case start date and the report date.
                // Example: a case start of 2019-01-01 and a report date of 2020-01-01 give an end
                // of 2019-01-01.
                if (_graph.Output == GraphOutputMode.Report)
                {
                    if (eclStruct.eclDate.DateIsValid())
                    {
                        if (fixedSegmentEnd > eclStruct.eclDate)
                        {
                            fixedSegmentEnd = eclStruct.eclDate;
                        }
                    }
                    else
                    {
                        var calcedEcl = eclStruct.caseStartDate < _graph.CaseData.ReportDate ? eclStruct.caseStartDate : _graph.CaseData.ReportDate;
                        if (!calcedEcl.DateIsValid())
                        {
                            return false;
                        }
                        fixedSegmentEnd = calcedEcl;
                        // If that fallback end leaves no range, false is returned, which is a
                        // failure here and not an empty segment.
                        if (fixedSegmentDate >= fixedSegmentEnd)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    // Other output caps the end at the current case's Ecl instead, using the same
                    // earlier-of fallback when it is invalid. An empty range afterwards returns
                    // false whichever way the end was set.
                    if (CurrentCaseCl.Instance.Ecl.DateIsValid())
                    {
                        if (fixedSegmentEnd > CurrentCaseCl.Instance.Ecl)
                        {
                            fixedSegmentEnd = CurrentCaseCl.Instance.Ecl;
                        }
                    }
                    else
                    {
                        var calcedEcl = eclStruct.caseStartDate < _graph.CaseData.ReportDate ? eclStruct.caseStartDate : _graph.CaseData.ReportDate;
                        if (!calcedEcl.DateIsValid())
                        {
                            return false;
                        }
                        fixedSegmentEnd = calcedEcl;
                    }
                    if (fixedSegmentDate >= fixedSegmentEnd)
                    {
                        return false;
                    }
                }
            }

            // NeedsSurrogate is stored on the product. The deck stepping below and InsertMinMaxY
            // read it later, so it has to be set before any points are built.
            if (product.ProjectionBasis == ProjectionBasisEnum.Formula)
            {
                product.NeedsSurrogate = false;
            }
            else
            {
                product.NeedsSurrogate = IsSurrogateNeeded(product, segmentViewModel);
            }

            // This first path covers Formula and CumBased products, plus segments of the
            // ProjSched, Formula and MatBal types. Their points fall on plot dates from
            // FillPlotDates, or on three fixed dates for a zero segment, rather than on a stepped
            // date.
            if (product.ProjectionBasis == ProjectionBasisEnum.Formula || product.ProjectionBasis == ProjectionBasisEnum.CumBased ||
                segmentViewModel.SegmentType == Projection_TypesEnum.Proj_ProjSched ||
                segmentViewModel.SegmentType == Projection_TypesEnum.Proj_Formula ||
                segmentViewModel.SegmentType == Projection_TypesEnum.Proj_MatBal)
            {
                List<PHD.EcoEngine.MonthValue> valsFromCaseEco;
                var newListDates = new List<DateTime> { }; ;

                // A zero segment is drawn flat at MinY through three points: its start, its
                // midpoint and 3 seconds before its end. For later segments the start is moved 1
                // second so it doesn't land on the previous segment's last point.
                if (isZeroSegment)
                {
                    if (segNdx > 0)
                    {
                        fixedSegmentDate = fixedSegmentDate.AddSeconds(1);
                    }
                    newListDates.Add(fixedSegmentDate);
                    if (!GraphUtil.GetMidDate(fixedSegmentDate, fixedSegmentEnd, out var middleDate))
                    {
                        return false;
                    }
                    newListDates.Add(middleDate);
                    newListDates.Add(fixedSegmentEnd.AddSeconds(-3));
                    foreach (var newListDate in newListDates)
                    {
                        rates.Add(product.MinY);
                        dates.Add(newListDate);
                        AddXandYValues(product, newListDate, product.MinY, ref xValues, ref yValues, segmentViewModel.SegmentType, GraphUtil.IsExponential(segmentViewModel.BFactor));
                    }
                }
                else
                {
                    // Later segments start 3 seconds late and every segment stops 3 seconds early,
                    // which keeps the boundary points of neighbouring segments from sharing a
                    // date.
                    if (segNdx > 0)
                    {
                        fixedSegmentDate = fixedSegmentDate.AddSeconds(3);
                    }
                    newListDates = GraphUtil.FillPlotDates(_graph, fixedSegmentDate, fixedSegmentEnd.AddSeconds(-3), null, _graph.ZoomMode, false, false);
                    IList<IGraphInfo> refList = GraphUtil.EmptyRefList;
                    // While dragging, the case engine is given a reference list built from the
                    // product's ForecastData; otherwise it gets the empty list.
                    if (GraphManager.DraggingSegment)
                    {
                        GraphUtil.UpdateRefList(product.ForecastData);
                        refList = GraphUtil.RefList;
                    }
                    if (segmentViewModel != null)
                    {
                        // These segment types are worked out here from the segment's decline
                        // parameters, one GetYValue call per plot date. Any GetYValue failure
                        // returns false.
                        if (segmentViewModel.SegmentType == Projection_TypesEnum.Proj_ProjSched ||
                        segmentViewModel.SegmentType == Projection_TypesEnum.Proj_Formula ||
                        segmentViewModel.SegmentType == Projection_TypesEnum.Proj_MatBal)
                        {
                            for (var index = 0; index < newListDates.Count; index++)
                            {
                                var dateTime = newListDates[index];
                                var yValue = 0.0;
                                if (drawOpeningForcast)
                                {
                                    if (!GraphManager.GetYValue(segmentViewModel.SegmentType, dateTime, segmentViewModel.SegmentDate, CurrentUser.DefaultDate, segmentViewModel.BegQ, 
                                        segmentViewModel.Decline, segmentViewModel.BFactor, segmentViewModel.MinDecline, ref yValue))
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    // When the history trimming is off, the first and last dates
                                    // are pinned to BegQ and EndQ, so the curve meets the
                                    // segment's stated endpoints exactly. Only the dates between
                                    // them are computed.
                                    if (index == 0)
                                    {
                                        yValue = segmentViewModel.BegQ;
                                    }
                                    else if (index == newListDates.Count - 1)
                                    {
                                        yValue = segmentViewModel.EndQ;
                                    }
                                    else
                                    {
                                        if (!GraphManager.GetYValue(segmentViewModel.SegmentType, dateTime, segmentViewModel.SegmentDate, CurrentUser.DefaultDate, segmentViewModel.BegQ, 
                                            segmentViewModel.Decline, segmentViewModel.BFactor, segmentViewModel.MinDecline, ref yValue))
                                        {
                                            return false;
                                        }
                                    }
                                }
                                // A value equal to MaxY or MinY is nudged 0.01% inward. Example: a
                                // MaxY of 1000 gives 999.9.
                                if (Utils.NumberEquals(yValue, product.MaxY, 0.000000000001))
                                {
                                    yValue = product.MaxY * .9999;
                                }
                                else if (Utils.NumberEquals(yValue, product.MinY, 0.000000000001))
                                {
                                    yValue = product.MinY * 1.0001;
                                }
                                else
                                {
                                    // When the segment itself ends on MinY or MaxY, the walk stops
                                    // at the first value past that bound, so no points are added
                                    // beyond the axis limit.
                                    if (Utils.NumberEquals(segmentViewModel.EndQ, product.MinY, 0.000000000001) && yValue < product.MinY) break;
                                    if (Utils.NumberEquals(segmentViewModel.EndQ, product.MaxY, 0.000000000001) && yValue > product.MaxY) break;
                                }
                                // Before a value that crosses a bound, InsertMinMaxY may add a
                                // crossing point. It gets the next plot date, or
                                // CurrentUser.DefaultDate for the last date, and its failure
                                // returns false.
                                if (NeedsYMinMaxVal(yValue, product, yValues))
                                {
                                    var nextDate = index < newListDates.Count - 1 ? newListDates[index + 1] : CurrentUser.DefaultDate;
                                    if (!InsertMinMaxY(product, nextDate, dateTime, segmentViewModel, yValue, ref dates, ref rates, ref xValues, ref yValues))
                                    {
                                        return false;
                                    }
                                }
                                rates.Add(yValue);
                                dates.Add(dateTime);
                                AddXandYValues(product, dateTime, yValue, ref xValues, ref yValues, segmentViewModel.SegmentType, false);
                            }
                            // These computed types return here, so they never reach the
                            // case-engine read below.
                            return VerifyXYValues(ref xValues, ref yValues, isZeroSegment);
                        }
                    }

                    // Formula and cumulative products take monthly rates from the case engine for
                    // the plot dates. Formula products have no segment, so None is passed as the
                    // type. If the call fails, nothing is added and the result comes from
                    // VerifyXYValues on the lists as they stand.
                    if (CaseEco.Instance.GetMonthlyValues(thisCase, product.ScenarioId, (int)InvestEnum.NA, product.ProductId, product.StreamId,
                        (int)product.StreamInterest, Precedence.Case, Precedence.Case, 1, ref refList, ref newListDates, out valsFromCaseEco))
                    {
                        var segType = product.ProjectionBasis == ProjectionBasisEnum.Formula ? Projection_TypesEnum.None : segmentViewModel.SegmentType;
                        foreach (var monthValue in valsFromCaseEco)
                        {
                            rates.Add(monthValue.rate);
                            dates.Add(monthValue.date);
                            AddXandYValues(product, monthValue.date, monthValue.rate, ref xValues, ref yValues, segType, false);
                        }
                    }
                }
            }
            else if (segmentViewModel.SegmentType == Projection_TypesEnum.Proj_ProjSched)
            {
                // Entries are walked in list order. On a days axis the first entry is skipped, and
                // the first entry dated after the segment end stops the walk.
                for (var segListNdx = 0; segListNdx < segmentViewModel.ScheduledSegmentList.Count; segListNdx++)
                {
                    var scheduledSegment = segmentViewModel.ScheduledSegmentList[segListNdx];
                    if (_graph.IsXAxisDays() && segListNdx == 0)
                    {
                        continue;
                    }
                    if (scheduledSegment.ProductDate > fixedSegmentEnd)
                    {
                        break;
                    }
                    var scheduledSegmentRate = scheduledSegment.ProductValue;
                    // A zero segment keeps each entry's date but plots MinY.
                    if (isZeroSegment)
                    {
                        scheduledSegmentRate = product.MinY;
                    }
                    // The rates list holds the value divided by YConversionFactor, while
                    // AddXandYValues is passed it undivided. On a non-day axis the point is placed
                    // on the 15th of the month, but dates keeps the entry's own date.
                    rates.Add(scheduledSegmentRate / product.YConversionFactor);
                    var dateTime = scheduledSegment.ProductDate;
                    dates.Add(dateTime);
                    if (!_graph.IsXAxisDays())
                    {
                        dateTime = new DateTime(scheduledSegment.ProductDate.Year, scheduledSegment.ProductDate.Month, 15);
                    }
                    AddXandYValues(product, dateTime, scheduledSegmentRate, ref xValues, ref yValues, segmentViewModel.SegmentType, false);
                }
            }
            else
            {
                // Each pass gets a rate for dateInc, appends one x and y point (or a gap), records
                // the date and rate, then moves dateInc on. The loop ends by break or once dateInc
                // passes the segment end.
                do
                {
                    // ProjSched dates other than the segment's first and last are forced to
                    // GlobalConst.MonthlySchedDay.
                    if (dateInc != fixedSegmentDate && dateInc != fixedSegmentEnd && dateInc.Day != GlobalConst.MonthlySchedDay &&
                        product.Segments[segNdx].SegmentType == Projection_TypesEnum.Proj_ProjSched)
                    {
                        dateInc = GraphUtil.ForceDayOfMonth(dateInc, GlobalConst.MonthlySchedDay);
                    }

                    doBreak = true;
                    double yValue = double.NaN;
                    if (doBreak)
                    {
                        // Deck segments take the value of the current deck entry, with MinY
                        // standing in for a zero value or a zero segment. A missing list, or
                        // running past its last entry, ends the walk.
                        if (product.Segments[segNdx].SegmentType == Projection_TypesEnum.Proj_DeckProjection)
                        {
                            if (product.Segments[segNdx].DeckProjectionList == null)
                            {
                                break;
                            }

                            var arraySize = product.Segments[segNdx].DeckProjectionList.Count;
                            if (arrayIndex <= arraySize - 1)
                            {
                                if (isZeroSegment || product.Segments[segNdx].DeckProjectionList[arrayIndex].DeckValue.NumberEqualsZero())
                                {
                                    yValue = product.MinY;
                                }
                                else
                                {
                                    yValue = product.Segments[segNdx].DeckProjectionList[arrayIndex].DeckValue;
                                }
                                doBreak = true;
                            }
                            else
                            {
                                doBreak = false;
                                break;
                            }
                        }
                        else if (product.Segments[segNdx].SegmentType == Projection_TypesEnum.Proj_ProjSched)
                        {
                            // Scheduled segments step mIndex through the list, converting each
                            // value by YConversionFactor. Once the list runs out, the last value
                            // is used one more time, and the next pass ends the walk. Example: a
                            // 3-entry list gives values for passes 1 to 4 and stops on pass 5.
                            var arraySize = product.Segments[segNdx].ScheduledSegmentList.Count;

                            if (isZeroSegment)
                            {

                                yValue = product.MinY;
                            }
                            else if (mIndex < arraySize)
                            {
                                yValue = product.Segments[segNdx].ScheduledSegmentList[mIndex].ProductValue / product.YConversionFactor;
                                mIndex++;
                                doBreak = true;
                            }
                            else if (mIndex == arraySize)
                            {
                                if (product.Segments[segNdx].ScheduledSegmentList.Count > 0)
                                {
                                    yValue = product.Segments[segNdx].ScheduledSegmentList[mIndex - 1].ProductValue / product.YConversionFactor;
                                }
                                doBreak = true;
                            }
                            else
                            {
                                doBreak = false;
                                break;
                            }
                        }
                        else
                        {
                            // Any other type gets its rate from GetProjectionRateRT. Its return
                            // value decides whether a point is plotted for this date.
                            PHD.EcoEngine.CaseEco caseEco = null;
                            try
                            {
                                caseEco = GraphManager.CaseEcoInstance;
                            }
                            catch
                            {
                                LogCl.Instance.GraphLogError("error getting caseeco in DrawRTSegment.");
                                return false;
                            }

                            doBreak = GetProjectionRateRT(product, majorProduct, caseEco, dateInc, fixedSegmentDate, fixedSegmentEnd, segNdx, gasOrOilRT, ref yValue, mMinRate, arrayIndex);
                        }
                    }
                    // Only a plotted rate changes convertedRate, which is the rate NextPlotDateRT
                    // is given to choose the next step.
                    if (doBreak)
                    {
                        convertedRate = yValue;
                        ypos = _graph.MonthlyRateToYPos(yValue, product, true, ProdRoleEnum.projection);
                    }

                    if (doBreak)
                    {
                        var addDate = false;
                        // A log y-axis can't show a non-positive position. For non-deck segments a
                        // single NaN is added instead, which breaks the line, and didPenUp is set.
                        // If the last y value is already NaN, neither x nor y is added, so the two
                        // lists keep the same length.
                        if (isZeroSegment)
                        {
                            yValues.Add(product.MinY);
                        }
                        else if (_graph.IsYAxisLog() && ypos <= 0 && product.Segments[segNdx].SegmentType != Projection_TypesEnum.Proj_DeckProjection)
                        {
                            //Add double.NaN
                            if (yValues.Count > 0 && !double.IsNaN(yValues.Last()))
                            {
                                yValues.Add(double.NaN);
                                didPenUp = true;
                            }
                            else
                            {
                                //Don't add date if double.NaN already in last position.
                                addDate = true;
                            }

                        }
                        else if (product.Segments[segNdx].SegmentType == Projection_TypesEnum.Proj_DeckProjection && ypos < 0)
                        {
                            // Negative deck positions are drawn at 0.
                            yValues.Add(0);
                        }
                        else
                        {
                            yValues.Add(ypos * GraphManager.GetRatioYConvFactor(product));
                        }
                        if (!addDate)
                        {
                            double xpos;
                            // The MonthsOfs axis style positions dates through DateToRTXPosMBT;
                            // every other style measures them from GraphStartDate.
                            if ((_graph.GraphData.RtAxisStyle == RTXAxisStyleEnum.MonthsOfs) &&
                                (_graph.GraphStyle == GraphStyleEnum.rateTime || _graph.GraphStyle == GraphStyleEnum.rateTime))
                            {
                                xpos = DateToRTXPosMBT(dateInc, ypos);
                            }
                            else
                            {
                                xpos = _graph.DateToRTXPos(dateInc, GraphStartDate);
                            }

                            // A log x-axis can't show zero or negative positions, so those are
                            // replaced by the smallest positive double.
                            if (xpos <= 0 && _graph.IsXAxisLog())
                            {
                                xpos = double.Epsilon; //very small
                            }
                            xValues.Add(xpos);
                        }
                    }
                    // The date and rate are recorded on every pass, even when no point was
                    // plotted, in which case the rate can be NaN.
                    dates.Add(dateInc);
                    rates.Add(yValue);
                    // Once the end has been plotted, the walk stops.
                    if (endOfSegment || dateInc > fixedSegmentEnd)
                    {
                        break;
                    }

                    // Deck segments move on by their own rules here and skip NextPlotDateRT. A
                    // continue goes to the loop condition, so the walk still stops once dateInc
                    // passes the segment end.
                    if (product.Segments[segNdx].SegmentType == Projection_TypesEnum.Proj_DeckProjection)
                    {
                        // With a surrogate, dates move in GranularIncrement-day steps when zoomed,
                        // clamped to the current entry's EndDate, or by whole months otherwise.
                        if (product.NeedsSurrogate)
                        {
                            // For zoomed dates, if new date is past segment date, just set the date to the segment date. The graph will connect the last 2 points.
                            if (_graph.ZoomMode)
                            {
                                var newDate = dateInc.AddDays(GraphConst.GranularIncrement);
                                if (newDate > product.Segments[segNdx].DeckProjectionList[arrayIndex].EndDate)
                                {
                                    dateInc = product.Segments[segNdx].DeckProjectionList[arrayIndex].EndDate;
                                }
                                else
                                {
                                    dateInc = newDate;
                                }
                            }
                            else
                            {
                                dateInc = dateInc.AddMonths(1);
                            }

                            // The walk moves to the next deck entry only when the date lands
                            // exactly on this entry's EndDate. Before it does, the position of the
                            // entry's last x value is stored in deckPointsEndIndex.
                            if (dateInc != product.Segments[segNdx].DeckProjectionList[arrayIndex].EndDate || (arrayIndex == product.Segments[segNdx].DeckProjectionList.Count - 1 && GraphUtil.DateNotEquals(dates.Last(), product.Segments[segNdx].DeckProjectionList[arrayIndex].EndDate)))
                            {
                                continue;
                            }

                            //get Index for SegmentEnd
                            product.Segments[segNdx].DeckProjectionList[arrayIndex].deckPointsEndIndex = xValues.Count - 1;
                            arrayIndex += 1;
                            continue;
                        }

                        // Without a surrogate, each deck entry takes two passes, giving a
                        // step-shaped line. The first pass moves the date on by the entry's
                        // MonthOffset; the second moves to the next entry without changing the
                        // date. Example: from Jan 1, entries of 100 for 3 months and then 50 for 2
                        // months plot (Jan 1, 100), (Apr 1, 100), (Apr 1, 50) and (Jun 1, 50).
                        var addToEUR = false;

                        if (secondPass)
                        {
                            xValues.GetRange(arrayIndex * 2, 2);
                            yValues.GetRange(arrayIndex * 2, 2);
                            arrayIndex += 1;
                            addToEUR = true;
                            secondPass = false;
                        }
                        else
                        {
                            addToEUR = false;
                            secondPass = true;
                        }

                        var arraySize = product.Segments[segNdx].DeckProjectionList.Count - 1;
                        if (arrayIndex <= arraySize)
                        {
                            if (addToEUR)
                            {
                                continue;
                            }

                            var deckInfo = product.Segments[segNdx].DeckProjectionList[arrayIndex];
                            // A MonthOffset of 120000 or more in either direction ends the walk.
                            if (deckInfo.MonthOffset >= 120000 || deckInfo.MonthOffset <= -120000)
                            {
                                break;
                            }

                            // An offset of -1, or one that would pass the segment end, moves the
                            // date to the segment end so the final step closes there.
                            if (deckInfo.MonthOffset == -1 || dateInc.AddMonths(deckInfo.MonthOffset) > fixedSegmentEnd)
                            {
                                dateInc = fixedSegmentEnd;
                            }
                            else
                            {
                                dateInc = dateInc.AddMonths(deckInfo.MonthOffset);
                            }
                            continue;
                        }
                        // After the last entry, arrayIndex is set back to 0 and the walk ends.
                        arrayIndex = 0;
                        break;
                    }

                    // For all other types NextPlotDateRT moves dateInc on, given the last plotted
                    // rate and the PlotCum setting. A false return ends the walk.
                    if (!NextPlotDateRT(product, segNdx, convertedRate, product.PlotCum, ref dateInc))
                    {
                        break;
                    }

                    // Reaching the end day clamps the date to the exact segment end and flags it,
                    // so the end is plotted once and the next check stops the loop. ProjSched
                    // segments are not clamped this way.
                    if (dateInc.Date >= fixedSegmentEnd.Date && product.Segments[segNdx].SegmentType != Projection_TypesEnum.Proj_ProjSched)
                    {
                        dateInc = fixedSegmentEnd;
                        endOfSegment = true;
                    }

                } while (dateInc <= fixedSegmentEnd);
            }

            // The result comes from VerifyXYValues, which checks the lists built for this segment.
            return VerifyXYValues(ref xValues, ref yValues, isZeroSegment);
        }

        /// <summary>
        /// Adds a crossing point before findDate when the curve passes just inside MaxY or MinY.
        /// The thresholds are MaxY times 0.9999 and MinY times 1.0001; for example, a MaxY of 1000
        /// gives 999.9. A crossing means the new value, converted to daily, and the last y value
        /// lie on opposite sides of a threshold. The max threshold is checked first, and the min
        /// one only if max isn't crossed. A log y-axis with a linear x-axis and a valid nextDate
        /// uses FindInsertPoint; anything else uses FindInsertPointIterative. The result is false
        /// only when the chosen helper fails, and true when there is no crossing or no surrogate.
        /// </summary>
        private bool InsertMinMaxY(GraphProductViewModel product, DateTime nextDate, DateTime findDate, SegmentViewModel segment, double yVal, ref List<DateTime> dates, ref List<double> rates, ref List<double> xValues, ref List<double> yValues)
        {
            // Nothing is done without a surrogate or before any date has been recorded, because
            // the crossing is found between the last recorded date and findDate.
            if (product.NeedsSurrogate && dates.Any())
            {
                var currentDate = dates.Last();
                var eur = findDate;
                var maxVal = product.MaxY * .9999;
                var minVal = product.MinY * 1.0001;
                var yValDaily = ConvertMonthlyToDaily(product, segment.SegmentType, findDate, yVal);
                if (yValDaily < maxVal && yValues.Last() > maxVal || yValDaily > maxVal && yValues.Last() < maxVal)
                {
                    if (_graph.IsYAxisLog() && _graph.IsXAxisLinear() && nextDate.DateIsValid())
                    {
                        if (!FindInsertPoint(currentDate, eur, findDate, nextDate, product, segment, maxVal, ref rates, ref dates, ref xValues, ref yValues))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (!FindInsertPointIterative(currentDate, eur, findDate, product, segment, maxVal, ref rates, ref dates, ref xValues, ref yValues))
                        {
                            return false;
                        }
                    }
                }
                else if (yValDaily < minVal && yValues.Last() > minVal || yValDaily > minVal && yValues.Last() < minVal)
                {
                    if (_graph.IsYAxisLog() && _graph.IsXAxisLinear() && nextDate.DateIsValid())
                    {
                        if (!FindInsertPoint(currentDate, eur, findDate, nextDate, product, segment, minVal, ref rates, ref dates, ref xValues, ref yValues))
                        {
                            return false;
                        }

                    }
                    else
                    {
                        if (!FindInsertPointIterative(currentDate, eur, findDate, product, segment, minVal, ref rates, ref dates, ref xValues, ref yValues))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }
    }
}
