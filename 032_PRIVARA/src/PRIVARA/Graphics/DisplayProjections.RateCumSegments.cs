/*
 * Builds the plotted point lists for one forecast segment on a rate-versus-cumulative graph, with
 * x as a cumulative position and y as a rate position. DrawRCSegment first checks that the segment
 * type fits the product's projection basis. Time-based segments get a list of dates, and
 * GetCumXAndYValues turns it into CaseEco monthly values shifted by GetCumShift. Other segments
 * step through cumulative values with NextPlotDateRC and evaluate a rate at each step. Points with
 * repeated x positions are dropped, and points where the curve crosses a Y limit may be inserted.
 * The lists are then verified, cached unless the output is a report, and passed to AttachData,
 * while the product's min/max fields are widened along the way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Odbc;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.ViewModels;
using BralaNor;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Constants;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.Graphics.ViewModels;
namespace PRIVARA.Graphics;

public partial class DisplayProjections
{
    /// <summary>
    /// Returns true only when the graph is in normal mode or non-default output, and the product
    /// has no projection-over-history flag, no projection precedence, is not a cum data type, and
    /// no adjustment has been made yet.
    /// </summary>
    private bool UseProjOverHist(GraphProductViewModel product)
    {
        if (GraphManager.GraphMode == GraphModeEnum.Normal || _graph.Output != GraphOutputMode.Default)
        {
            if (!product.GetProjOverHist() && !product.ProjHasPrecedence && product.ProductDataType != GraphProdTypeEnum.Cum && !AdjustedForProjOverHist)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true when there is nothing to draw (negative index, no segments, forecast hidden, or
    /// no cum range) and false when a lookup or verification fails. forceEndPointLabelRedraw is
    /// only ever cleared here.
    /// </summary>
    public bool DrawRCSegment(GraphProductViewModel product, int segNdx, int qualifierId, int scenarioId, out bool forceEndPointLabelRedraw)
    {
        int iCaseId = _graph.CaseId;
        int baseCaseId = _graph.BaseCaseId;
        forceEndPointLabelRedraw = false;
        if (segNdx < 0 || product.Segments.Count < 1)
        {
            return true;
        }
        // A segment whose type does not belong to the product's basis is rejected; for example, a
        // LinCum segment on a time-based product returns false.
        if (!SegmentBasisMatch(product.ProjectionBasis, product.Segments[segNdx].SegmentType))
        {
            return false;
        }
        int segmentId = product.Segments[segNdx].SegmentId;
        CaseEco caseEco;
        // A failure to obtain the CaseEco instance is logged and ends drawing as a failure.
        try
        {
            caseEco = GraphManager.CaseEcoInstance;
        }
        catch
        {
            LogCl.Instance.GraphLogError("error getting caseeco in DrawRTSegment.");
            return false;
        }
        // A product whose forecast is not graphed counts as drawn, so it returns true without
        // building points.
        if (!product.GraphForecast)
        {
            return true;
        }
        // The capacity of 600 only presizes the lists; more points are still accepted.
        List<double> xValues = new List<double>(600);
        List<double> yValues = new List<double>(600);
        SegmentViewModel segment = product.Segments[segNdx];
        // NeedsSurrogate is stored on the product here and read later by InsertMinMaxYCum when
        // limit crossings are inserted.
        product.NeedsSurrogate = IsSurrogateNeeded(product, segment);
        ForecastProductViewModel majorPhaseProduct = GraphManager.GetMajorPhaseProduct(product, _graph);
        // While the active product's segment is being dragged, GraphUtil's reference list is
        // refreshed from the live forecast data, with the major phase product first when it is the
        // active one.
        if (GraphManager.DraggingSegment && product.ProductId == GraphManager.ActiveProduct.ProductId)
        {
            if (GraphManager.ActiveProduct.ProductId == majorPhaseProduct.ProductId)
            {
                GraphUtil.UpdateRefList(majorPhaseProduct.ForecastData);
                _ = GraphUtil.RefList;
            }
            GraphUtil.UpdateRefList(product.ForecastData);
            _ = GraphUtil.RefList;
        }
        // Set when a gap point is added, and passed to AttachData.
        bool detailModeAllZeros = false;
        DateTime lFirstDate = CurrentUser.DefaultDate;
        DateTime lLastDate = CurrentUser.DefaultDate;
        if (product.ProjectionBasis == ProjectionBasisEnum.TimeBased || product.ProjectionBasis == ProjectionBasisEnum.TimeBased)
        {
            if (product.ProjectionBasis == ProjectionBasisEnum.TimeBased)
            {
                ProdDates prodDates;
                bool prodDatesFound;
                // Report output uses the active scenario's corporate scenario ID instead of the
                // scenarioId argument. The current case reads dates through GraphManager, and any
                // other case reads them through CaseEco.
                if (_graph.Output == GraphOutputMode.Report)
                {
                    if (iCaseId == CurrentCaseCl.Instance.CaseId)
                    {
                        prodDatesFound = GraphManager.GetProdDates(_graph.CaseData, _graph.CaseData.ActiveScenario.CorpScenarioId, qualifierId, product.ProductId, ignoreHist: false, out prodDates, false);
                    }
                    else
                    {
                        prodDatesFound = CaseEco.Instance.GetProdDates(iCaseId, _graph.CaseData.ActiveScenario.CorpScenarioId, qualifierId, product.ProductId, ignoreHist: false, out prodDates);
                    }
                }
                else if (iCaseId == CurrentCaseCl.Instance.CaseId)
                {
                    prodDatesFound = GraphManager.GetProdDates(_graph.CaseData, scenarioId, qualifierId, product.ProductId, ignoreHist: false, out prodDates, false);
                }
                else
                {
                    prodDatesFound = CaseEco.Instance.GetProdDates(iCaseId, scenarioId, qualifierId, product.ProductId, ignoreHist: false, out prodDates);
                }
                // Existing points are cleared on missing or invalid dates, so an outdated curve is
                // not left attached to the product.
                if (!prodDatesFound)
                {
                    product.GraphSegmentDataPoints.Clear();
                    return false;
                }
                if (!GraphUtil.DateIsValid(prodDates.minProjDate) || !GraphUtil.DateIsValid(prodDates.maxProjDate))
                {
                    product.GraphSegmentDataPoints.Clear();
                    return false;
                }
                lFirstDate = prodDates.minProjDate;
                // Moving the end back one second keeps it inside the projection; for example, a
                // max date of 2030-01-01 00:00 becomes 2029-12-31 23:59:59.
                lLastDate = prodDates.maxProjDate.AddSeconds(-1.0);
            }
            else
            {
                lFirstDate = product.Segments[segNdx].SegmentDate;
                lLastDate = product.Segments[segNdx].SegmentEnd.AddSeconds(-1.0);
            }
            List<DateTime> plotDateList = new List<DateTime>();
            // Schedule segments step monthly from the first date, and the last date is appended if
            // the monthly steps miss it. For example, Jan 15 to Jun 30 23:59:59 gives Jan 15
            // through Jun 15, plus Jun 30 23:59:59.
            if (product.Segments[segNdx].SegmentType == Projection_TypesEnum.Proj_ProjSched)
            {
                for (DateTime lDate = lFirstDate; lDate <= lLastDate; lDate = lDate.AddMonths(1))
                {
                    plotDateList.Add(lDate);
                }
                if (plotDateList[plotDateList.Count - 1] < lLastDate)
                {
                    plotDateList.Add(lLastDate);
                }
            }
            else if (product.Segments[segNdx].SegmentType == Projection_TypesEnum.Proj_DeckProjection)
            {
                // Deck projections plot only the start and end of each deck segment.
                FillDeckCumPlotDates(product.Segments[segNdx].DeckProjectionList, ref plotDateList);
            }
            else
            {
                FillCumPlotDates(lFirstDate, lLastDate, ref plotDateList);
            }
            // Collects the same points as SegmentDataPoints while GetCumXAndYValues fills the x
            // and y lists.
            BralaNor.CaseSeriesData caseSeriesData = new BralaNor.CaseSeriesData(product, iCaseId, isIncRecomp: false, 1.0, isHistory: false, isDailyData: false, isTestData: false, default(int?), isCum: false, isStreamCat: false);
            if (!GetCumXAndYValues(product, qualifierId, scenarioId, plotDateList, ref xValues, ref yValues, ref caseSeriesData))
            {
                return false;
            }
        }
        else
        {
            // Non-time-based products are drawn by stepping a cumulative value from lStartPlotCum
            // to lEndPlotCum and computing a rate at each step.
            double lStartPlotCum = 0.0;
            double lEndPlotCum = 0.0;
            DateTime startCumDate = CurrentUser.DefaultDate;
            DateTime endCumDate = CurrentUser.DefaultDate;
            _ = product.ProductId;
            // Cum-based segments carry their own cum range. Other bases derive the range and its
            // dates, and a failure there returns true, so nothing is drawn but no error is
            // reported.
            if (product.ProjectionBasis == ProjectionBasisEnum.CumBased)
            {
                lStartPlotCum = product.Segments[segNdx].BegCum;
                lEndPlotCum = product.Segments[segNdx].EndCum;
            }
            else if (!SetStartPlotCumEndPlotCum(product, segNdx, ref lStartPlotCum, ref lEndPlotCum, ref startCumDate, ref endCumDate))
            {
                return true;
            }
            bool lDailyCumPlotting = false;
            // Daily plotting differs from the monthly path below only in that it skips the ratio Y
            // conversion factor.
            if (product.DayFactor == DayFactorEnum.plotDaily)
            {
                lDailyCumPlotting = true;
            }
            double lCharCumPoint = lStartPlotCum;
            DateTime lPlotDate = CurrentUser.DefaultDate;
            double lCumRate = 0.0;
            bool validRateFound = true;
            bool decAtCutoff = false;
            bool isYGap = false;
            double lPlotYVal = 0.0;
            BatchCumVDateCls batchCumVDate = null;
            bool hasProjOverHist = false;
            // The x-axis forecast product and the graph's major phase product must both exist
            // before any cum can be placed on the axis.
            ForecastProductViewModel xaxisData = GraphManager.GetCumXForecastData(product);
            ForecastProductViewModel majorPhaseProduct2 = _graph.MajorPhaseProduct;
            if (xaxisData == null || majorPhaseProduct2 == null)
            {
                return false;
            }
            // A cum-versus-date batch is prepared only for cum-based products whose x-axis product
            // is not the major phase product.
            if (product.ProjectionBasis == ProjectionBasisEnum.CumBased)
            {
                if (xaxisData.ProductId != majorPhaseProduct2.ProductId)
                {
                    batchCumVDate = new BatchCumVDateCls(xaxisData, projHasPrecedence: true);
                }
            }
            bool lDrawXAxisPrecedence = GraphManager.ProjectionDrawXAxisPrecedence(product, xaxisData);
            // Gathers every cum that the drawing pass will visit, so the matching dates can be
            // fetched in one batch.
            BatchDateAtCumCls batchDateAtCum = new BatchDateAtCumCls(product, lDrawXAxisPrecedence);
            bool lLastPointCum = false;
            int fillIndex = 0;
            // This first pass runs at least once, so the start cum is always registered, and it
            // walks the same sequence as the drawing pass. It stops at a decline cutoff or when
            // the cum passes the end.
            do
            {
                batchDateAtCum.AddCum(lCharCumPoint);
                fillIndex++;
                if (decAtCutoff)
                {
                    break;
                }
                NextPlotDateRC(product, ref lCharCumPoint, lStartPlotCum, lEndPlotCum, ref decAtCutoff, segNdx, ref isYGap, fillIndex);
            }
            while (lCharCumPoint <= lEndPlotCum);
            if (lLastPointCum && product.ProductDataType == GraphProdTypeEnum.Cum && product.ProductId != majorPhaseProduct2.ProductId)
            {
                BatchCumVDateCls batchCumVDateCls = new BatchCumVDateCls(product, projHasPrecedence: true);
                batchCumVDateCls.SetDateArray(batchDateAtCum.GetDateArray());
                batchCumVDateCls.FetchCums();
            }
            // All stepping state is reset so the drawing pass replays the exact cum sequence from
            // the start.
            ResetNoSkipList();
            lCharCumPoint = lStartPlotCum;
            lPlotDate = CurrentUser.DefaultDate;
            lCumRate = 0.0;
            validRateFound = true;
            decAtCutoff = false;
            isYGap = false;
            lPlotYVal = 0.0;
            detailModeAllZeros = false;
            // The last good cum index and value are passed to GetProjectionRateRC, and -1 marks
            // that none has been found yet.
            int lLastGoodCumIndex = -1;
            double lLastGoodCumVal = -1.0;
            do
            {
                // The -1 sentinel forces a fresh rate to be computed for every step.
                lCumRate = -1.0;
                // At the end cum, the plot date is pinned to the segment end date and the point is
                // marked valid again. This applies for daily plotting, with shortcut cum off, or
                // when the product plots cum.
                if (lDailyCumPlotting || !ShortCutCum || product.PlotCum)
                {
                    if (Utils.NumberEquals(lCharCumPoint, lEndPlotCum))
                    {
                        lPlotDate = product.Segments[segNdx].SegmentEnd;
                        validRateFound = true;
                    }
                }
                // Once a rate lookup fails, validRateFound stays false, so later steps add no
                // points unless the end cum branch above sets it back to true.
                if (validRateFound && Utils.NumberEquals(lCumRate, -1.0))
                {
                    if (hasProjOverHist && lLastGoodCumIndex > 0)
                    {
                        lLastGoodCumVal = batchCumVDate.GetCumByIdx(lLastGoodCumIndex);
                    }
                    SegmentViewModel lSeg = product.Segments[segNdx];
                    // LinCum and LogCum segments use closed-form rates between BegQ and EndQ over
                    // BegCum to EndCum. Every other type is resolved through GetProjectionRateRC
                    // using the plot date and the cum range dates.
                    if (lSeg.SegmentType == Projection_TypesEnum.Proj_LinCum)
                    {
                        if (!ParametricFunctions.GetLinCumVCum(lSeg.BegQ, lSeg.EndQ, lCharCumPoint, lSeg.BegCum, lSeg.EndCum, ref lCumRate))
                        {
                            validRateFound = false;
                        }
                    }
                    else if (lSeg.SegmentType == Projection_TypesEnum.Proj_LogCum)
                    {
                        if (!ParametricFunctions.GetLogCumVCum(lSeg.BegQ, lSeg.EndQ, lCharCumPoint, lSeg.BegCum, lSeg.EndCum, ref lCumRate))
                        {
                            validRateFound = false;
                        }
                    }
                    else if (!GetProjectionRateRC(caseEco, lPlotDate, startCumDate, endCumDate, lCharCumPoint, ShortCutCum, segNdx, product, ref lCumRate, lLastGoodCumVal))
                    {
                        validRateFound = false;
                    }
                }
                if (validRateFound)
                {
                    // The product's plot range is widened with the raw monthly rate, not the
                    // screen position.
                    if (lCumRate < product.MinPlotY)
                    {
                        product.MinPlotY = lCumRate;
                    }
                    if (lCumRate > product.MaxPlotY)
                    {
                        product.MaxPlotY = lCumRate;
                    }
                    if (lDailyCumPlotting)
                    {
                        lPlotYVal = _graph.MonthlyRateToYPos(lCumRate, product, true, ProdRoleEnum.projection);
                        // LinCum points are kept at a zero Y position, but other types need a
                        // strictly positive position.
                        if ((segment.SegmentType == Projection_TypesEnum.Proj_LinCum && lPlotYVal >= 0.0) || lPlotYVal > 0.0)
                        {
                            double lPlotXVal2 = _graph.XCumToRCXPos(lCharCumPoint);
                            // When a point maps to the same x position as the previous one, it is
                            // skipped and the cum is advanced. If the step is already at the end
                            // cum, the loop stops so it cannot spin without progress.
                            if (xValues.Count > 0 && Utils.NumberEquals(xValues[xValues.Count - 1], lPlotXVal2))
                            {
                                if (Utils.NumberEquals(lCharCumPoint, lEndPlotCum))
                                {
                                    break;
                                }
                                NextPlotDateRC(product, ref lCharCumPoint, lStartPlotCum, lEndPlotCum, ref decAtCutoff, segNdx, ref isYGap, xValues.Count);
                                continue;
                            }
                            // If the curve crossed near MaxY or MinY since the previous point, a
                            // crossing point is inserted before this one.
                            if (NeedsYMinMaxVal(lCumRate, product, yValues))
                            {
                                InsertMinMaxYCum(product, segment, lCharCumPoint, lCumRate, ref xValues, ref yValues);
                            }
                            xValues.Add(lPlotXVal2);
                            yValues.Add(lPlotYVal);
                        }
                    }
                    else
                    {
                        // Same logic as the daily branch, except the Y position is also scaled by
                        // the product's ratio conversion factor before being stored.
                        lPlotYVal = _graph.MonthlyRateToYPos(lCumRate, product, true, ProdRoleEnum.projection);
                        if ((segment.SegmentType == Projection_TypesEnum.Proj_LinCum && lPlotYVal >= 0.0) || lPlotYVal > 0.0)
                        {
                            double lPlotXVal = _graph.XCumToRCXPos(lCharCumPoint);
                            if (xValues.Count > 0 && Utils.NumberEquals(xValues[xValues.Count - 1], lPlotXVal))
                            {
                                if (Utils.NumberEquals(lCharCumPoint, lEndPlotCum))
                                {
                                    break;
                                }
                                NextPlotDateRC(product, ref lCharCumPoint, lStartPlotCum, lEndPlotCum, ref decAtCutoff, segNdx, ref isYGap, xValues.Count);
                                continue;
                            }
                            if (NeedsYMinMaxVal(lCumRate, product, yValues))
                            {
                                InsertMinMaxYCum(product, segment, lCharCumPoint, lCumRate, ref xValues, ref yValues);
                            }
                            lPlotYVal *= GraphManager.GetRatioYConvFactor(product);
                            xValues.Add(lPlotXVal);
                            yValues.Add(lPlotYVal);
                        }
                    }
                }
                // A decline cutoff reached while computing the step ends the segment after the
                // current point.
                if (decAtCutoff)
                {
                    break;
                }
                // A gap reported by the step adds a NaN y value with the raw cum as x, which
                // breaks the plotted line at that spot.
                NextPlotDateRC(product, ref lCharCumPoint, lStartPlotCum, lEndPlotCum, ref decAtCutoff, segNdx, ref isYGap, xValues.Count);
                if (isYGap)
                {
                    yValues.Add(double.NaN);
                    xValues.Add(lCharCumPoint);
                    detailModeAllZeros = true;
                }
            }
            while (lCharCumPoint <= lEndPlotCum);
        }
        // Points are checked before anything is cached or attached, and a rejection makes the
        // whole segment fail.
        if (!VerifyXYValues(ref xValues, ref yValues, isZeroSegment: false))
        {
            return false;
        }
        // Report renders do not update the interactive segment cache.
        if (_graph.Output != GraphOutputMode.Report)
        {
            CacheSegmentValues.UpdateCumSegmentValues(product.Segments[segNdx], xValues, yValues);
        }
        // A base case graph attaches the points under the base case ID, and any other graph uses
        // the current case ID.
        AttachData(ref xValues, ref yValues, segmentId, product, detailModeAllZeros, segNdx, product.MinY, IsBaseCase, IsBaseCase ? baseCaseId : iCaseId, qualifierId);
        return true;
    }

    /// <summary>
    /// Returns true when the new rate and the previous point's rate lie on opposite sides of either
    /// limit band, 0.9999 × MaxY or 1.0001 × MinY. For example, with MaxY 1000 the band is 999.9,
    /// so a previous rate of 1005 followed by a new one of 990 returns true. A negative rate, a
    /// null product or an empty list returns false.
    /// </summary>
    private bool NeedsYMinMaxVal(double yPos, GraphProductViewModel product, List<double> yValues)
    {
        if (yPos < 0.0 || product == null || yValues == null || !yValues.Any())
        {
            return false;
        }
        double num = 0.9999 * product.MaxY;
        double num2 = 1.0001 * product.MinY;
        // The previous point is stored as a Y position, so it is converted back to a monthly rate
        // before being compared.
        double lastYRate = GraphViewModel.YPosToMonthlyRate(yValues.Last(), product);
        if ((yPos < num2 && lastYRate > num2) || (yPos < num && lastYRate > num) || (yPos > num2 && lastYRate < num2) || (yPos > num && lastYRate < num))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Used only for products that need a surrogate and already have points. It searches the cum
    /// range between the previous point's cum (highCum) and the new cum (lowCum) for the crossing
    /// of the upper band, or else the lower band, and appends at most one point. It returns false
    /// when the segment type has no closed-form rate, meaning neither LinCum nor LogCum.
    /// </summary>
    private bool InsertMinMaxYCum(GraphProductViewModel product, SegmentViewModel segment, double plotCum, double yVal, ref List<double> xValues, ref List<double> yValues)
    {
        if (product.NeedsSurrogate && xValues.Any())
        {
            bool searching = false;
            double highCum = _graph.RCXPosToXCum(xValues.Last());
            double lowCum = plotCum;
            double currentYRateValue = 0.0;
            int count = 0;
            double max = 0.9999 * product.MaxY;
            double min = 1.0001 * product.MinY;
            double newYPos = _graph.MonthlyRateToYPos(yVal, product, true, ProdRoleEnum.projection);
            if ((newYPos < max && yValues.Last() > max) || (newYPos > max && yValues.Last() < max))
            {
                // The search runs for at most 37 halvings of the cum interval.
                while (!searching && count < 37)
                {
                    double averageCum = (highCum + lowCum) / 2.0;
                    SegmentViewModel lSeg = segment;
                    if (lSeg.SegmentType == Projection_TypesEnum.Proj_LinCum)
                    {
                        if (!ParametricFunctions.GetLinCumVCum(lSeg.BegQ, lSeg.EndQ, plotCum, lSeg.BegCum, lSeg.EndCum, ref currentYRateValue))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (lSeg.SegmentType != Projection_TypesEnum.Proj_LogCum || !ParametricFunctions.GetLogCumVCum(lSeg.BegQ, lSeg.EndQ, plotCum, lSeg.BegCum, lSeg.EndCum, ref currentYRateValue))
                        {
                            return false;
                        }
                    }
                    double xPosForCum = _graph.XCumToRCXPos(averageCum);
                    double currentYPos = _graph.MonthlyRateToYPos(currentYRateValue, product, true, ProdRoleEnum.projection);
                    // A position that matches the limit exactly ends the search with that point
                    // appended.
                    if (Utils.NumberEquals(currentYPos, max))
                    {
                        currentYRateValue = GraphViewModel.YPosToMonthlyRate(currentYPos, product);
                        xValues.Add(xPosForCum);
                        yValues.Add(currentYRateValue);
                        break;
                    }
                    // Once the interval is 1 cum unit or narrower, the limit value itself is
                    // appended at the midpoint's x position.
                    if (Math.Abs(highCum - lowCum) <= 1.0)
                    {
                        currentYRateValue = max;
                        xValues.Add(xPosForCum);
                        yValues.Add(currentYRateValue);
                        break;
                    }
                    // The interval bound on the same side as the midpoint's position is moved to
                    // the midpoint.
                    if (currentYPos < max)
                    {
                        lowCum = averageCum;
                    }
                    else if (currentYPos > max)
                    {
                        highCum = averageCum;
                    }
                    count++;
                }
            }
            else
            {
                // If the lower band is not crossed either, nothing is inserted and the call still
                // returns true.
                if ((!(newYPos < min) || !(yValues.Last() > min)) && (!(newYPos > min) || !(yValues.Last() < min)))
                {
                    return true;
                }
                while (!searching && count < 37)
                {
                    double averageCum2 = (highCum + lowCum) / 2.0;
                    SegmentViewModel lSeg2 = segment;
                    if (lSeg2.SegmentType == Projection_TypesEnum.Proj_LinCum)
                    {
                        if (!ParametricFunctions.GetLinCumVCum(lSeg2.BegQ, lSeg2.EndQ, plotCum, lSeg2.BegCum, lSeg2.EndCum, ref currentYRateValue))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (lSeg2.SegmentType != Projection_TypesEnum.Proj_LogCum || !ParametricFunctions.GetLogCumVCum(lSeg2.BegQ, lSeg2.EndQ, plotCum, lSeg2.BegCum, lSeg2.EndCum, ref currentYRateValue))
                        {
                            return false;
                        }
                    }
                    double xPosForCum2 = _graph.XCumToRCXPos(averageCum2);
                    double currentYPos2 = _graph.MonthlyRateToYPos(currentYRateValue, product, true, ProdRoleEnum.projection);
                    if (Utils.NumberEquals(currentYPos2, min))
                    {
                        currentYRateValue = GraphViewModel.YPosToMonthlyRate(currentYPos2, product);
                        xValues.Add(xPosForCum2);
                        yValues.Add(currentYRateValue);
                        break;
                    }
                    if (Math.Abs(highCum - lowCum) <= 1.0)
                    {
                        currentYRateValue = min;
                        xValues.Add(xPosForCum2);
                        yValues.Add(currentYRateValue);
                        break;
                    }
                    if (currentYPos2 < min)
                    {
                        lowCum = averageCum2;
                    }
                    else if (currentYPos2 > min)
                    {
                        highCum = averageCum2;
                    }
                    count++;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Time-based products accept SEDM, LinTim, ProjSched, ARPS, DeckProjection and Formula
    /// segments. Cum-based products accept LinCum and LogCum segments. Any other basis matches
    /// nothing.
    /// </summary>
    private bool SegmentBasisMatch(ProjectionBasisEnum projectionBasis, Projection_TypesEnum segmentType)
    {
        switch (projectionBasis)
        {
            case ProjectionBasisEnum.TimeBased:
                if (segmentType != Projection_TypesEnum.Proj_SEDM && segmentType != Projection_TypesEnum.Proj_LinTim && segmentType != Projection_TypesEnum.Proj_ProjSched && segmentType != Projection_TypesEnum.Proj_ARPS && segmentType != Projection_TypesEnum.Proj_DeckProjection)
                {
                    return segmentType == Projection_TypesEnum.Proj_Formula;
                }
                return true;
            case ProjectionBasisEnum.CumBased:
                if (segmentType != Projection_TypesEnum.Proj_LinCum)
                {
                    return segmentType == Projection_TypesEnum.Proj_LogCum;
                }
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Adds two dates per deck segment, its start and its end minus one second. For example, a
    /// segment from Jan 1 to Feb 1 gives Jan 1 00:00 and Jan 31 23:59:59.
    /// </summary>
    private void FillDeckCumPlotDates(ObservableCollection<DeckSegmentViewModel> deckProjectionList, ref List<DateTime> dates)
    {
        for (int i = 0; i < deckProjectionList.Count; i++)
        {
            dates.Add(deckProjectionList[i].StartDate);
            dates.Add(deckProjectionList[i].EndDate.AddSeconds(-1.0));
        }
    }

    /// <summary>
    /// X comes from major phase cums minus the cum shift, and Y comes from this product's rates on
    /// the same dates. MinCum is set from the first point and MaxCum from the last. MinPlotY and
    /// MaxPlotY are widened with raw rates, and on a log Y axis any position at or below zero
    /// becomes NaN.
    /// </summary>
    private bool GetCumXAndYValues(GraphProductViewModel product, int qualifierId, int scenarioId, List<DateTime> dates, ref List<double> XValues, ref List<double> YValues, ref BralaNor.CaseSeriesData caseSeriesData)
    {
        if (product == null)
        {
            return false;
        }
        List<MonthValue> lMonthlyValues = new List<MonthValue>();
        // Empty reference lists make CaseEco use stored forecasts. While the product is being
        // dragged, the live forecast data is passed in instead, so the curve follows the drag.
        IList<IGraphInfo> lSegInfoList = GraphUtil.EmptyRefList;
        IList<IGraphInfo> lSegInfoListMP = GraphUtil.EmptyRefList;
        ForecastProductViewModel majorPhaseProduct = GraphManager.GetMajorPhaseProduct(product, _graph);
        if (majorPhaseProduct == null)
        {
            return false;
        }
        if (GraphManager.DraggingSegment && product.ProductId == GraphManager.ActiveProduct.ProductId)
        {
            if (GraphManager.ActiveProduct.ProductId == majorPhaseProduct.ProductId)
            {
                GraphUtil.UpdateRefList(majorPhaseProduct.ForecastData);
                lSegInfoListMP = GraphUtil.RefList;
            }
            GraphUtil.UpdateRefList(product.ForecastData);
            lSegInfoList = GraphUtil.RefList;
        }
        double cumShift = 0.0;
        // The major phase product is its own x axis, so one call returns both cum and rate, and
        // the shift is taken from the product itself.
        if (product.ProductId == _graph.CaseData.MajorPhaseId)
        {
            if (!GetCumShift(product, ref lSegInfoList, out cumShift))
            {
                return false;
            }
            if (!CaseEco.Instance.GetMonthlyValues(product.CaseId, scenarioId, qualifierId, _graph.CaseData.MajorPhaseId, product.StreamId, (int)product.StreamInterest, Precedence.Case, Precedence.Case, 3, ref lSegInfoListMP, ref dates, out lMonthlyValues))
            {
                return false;
            }
            for (int k = 0; k < lMonthlyValues.Count; k++)
            {
                double xVal2 = _graph.XCumToRCXPos(lMonthlyValues[k].cum - cumShift);
                // Exact repeats of the previous x position are skipped.
                if (XValues.Count <= 0 || xVal2 != XValues[XValues.Count - 1])
                {
                    double yVal = _graph.MonthlyRateToYPos(lMonthlyValues[k].rate, product, true, ProdRoleEnum.projection);
                    if (k == 0)
                    {
                        if (lMonthlyValues[k].cum - cumShift < product.MinCum)
                        {
                            product.MinCum = lMonthlyValues[k].cum - cumShift;
                        }
                    }
                    else if (k == lMonthlyValues.Count - 1 && lMonthlyValues[k].cum - cumShift > product.MaxCum)
                    {
                        product.MaxCum = lMonthlyValues[k].cum - cumShift;
                    }
                    if (lMonthlyValues[k].rate < product.MinPlotY)
                    {
                        product.MinPlotY = lMonthlyValues[k].rate;
                    }
                    if (lMonthlyValues[k].rate > product.MaxPlotY)
                    {
                        product.MaxPlotY = lMonthlyValues[k].rate;
                    }
                    if (_graph.IsYAxisLog() && yVal <= 0.0)
                    {
                        yVal = double.NaN;
                    }
                    // Points with a negative x position are dropped after the min/max updates have
                    // already counted them.
                    if (!(xVal2 < 0.0))
                    {
                        XValues.Add(xVal2);
                        YValues.Add(yVal);
                        caseSeriesData.Add(new SegmentDataPoint(xVal2, yVal));
                    }
                }
            }
        }
        else
        {
            // Other products need two calls on the same dates: their own values for rates and the
            // major phase values for cums.
            if (!CaseEco.Instance.GetMonthlyValues(product.CaseId, scenarioId, qualifierId, product.ProductId, product.StreamId, (int)product.StreamInterest, Precedence.Case, Precedence.Case, 1, ref lSegInfoList, ref dates, out lMonthlyValues))
            {
                return false;
            }
            if (!CaseEco.Instance.GetMonthlyValues(product.CaseId, scenarioId, qualifierId, _graph.CaseData.MajorPhaseId, product.StreamId, (int)product.StreamInterest, Precedence.Case, Precedence.Case, 2, ref lSegInfoListMP, ref dates, out var monthlyValuesMP))
            {
                return false;
            }
            // The two lists are paired by index, so their counts must match.
            if (lMonthlyValues.Count != monthlyValuesMP.Count)
            {
                return false;
            }
            // The shift is computed for the major phase product because the x axis is major phase
            // cum.
            if (!GetCumShift(majorPhaseProduct, ref lSegInfoListMP, out cumShift))
            {
                return false;
            }
            double cumPrev = 0.0;
            for (int l = 0; l < monthlyValuesMP.Count; l++)
            {
                // Major phase months with a negative cum are skipped before any range update.
                if (monthlyValuesMP[l].cum < 0.0)
                {
                    continue;
                }
                double xVal = _graph.XCumToRCXPos(monthlyValuesMP[l].cum - cumShift);
                if (l == 0)
                {
                    if (monthlyValuesMP[l].cum - cumShift < product.MinCum)
                    {
                        product.MinCum = monthlyValuesMP[l].cum - cumShift;
                    }
                }
                else if (l == monthlyValuesMP.Count - 1 && monthlyValuesMP[l].cum - cumShift > product.MaxCum)
                {
                    product.MaxCum = monthlyValuesMP[l].cum - cumShift;
                }
                // X positions must strictly increase, and cumPrev holds the last accepted
                // position, so any step that does not move right is dropped.
                if (XValues.Count > 0 && xVal <= cumPrev)
                {
                    continue;
                }
                cumPrev = xVal;
                double monthlyRate = lMonthlyValues[l].rate;
                if (monthlyRate < product.MinPlotY)
                {
                    product.MinPlotY = monthlyRate;
                }
                if (monthlyRate > product.MaxPlotY)
                {
                    product.MaxPlotY = monthlyRate;
                }
                double yVal2 = _graph.MonthlyRateToYPos(monthlyRate, product, true, ProdRoleEnum.projection);
                double ratioYConvFactor = GraphManager.GetRatioYConvFactor(product);
                // The ratio conversion applies only to ratio products with a positive factor.
                if (product.ProductType == Product_TypesEnum.Ratio && ratioYConvFactor > 0.0)
                {
                    yVal2 *= ratioYConvFactor;
                }
                if (_graph.IsYAxisLog() && yVal2 <= 0.0)
                {
                    yVal2 = double.NaN;
                }
                XValues.Add(xVal);
                YValues.Add(yVal2);
                caseSeriesData.Add(new SegmentDataPoint(xVal, yVal2));
            }
        }
        return true;
    }

    /// <summary>
    /// Adds monthly dates from startDate while they are no later than endDate, then appends endDate
    /// minus one second if the steps fell short. For example, Jan 10 to Apr 1 gives Jan 10, Feb 10,
    /// Mar 10 and Mar 31 23:59:59. A start after the end adds nothing.
    /// </summary>
    public void FillCumPlotDates(DateTime startDate, DateTime endDate, ref List<DateTime> dates)
    {
        for (DateTime dateTime = startDate; dateTime <= endDate; dateTime = dateTime.AddMonths(1))
        {
            dates.Add(dateTime);
        }
        if (dates.Any() && dates[dates.Count - 1] < endDate)
        {
            dates.Add(endDate.AddSeconds(-1.0));
        }
    }

    /// <summary>
    /// Appends each monthly cum minus the shift, and always returns true.
    /// </summary>
    private bool FillCumsList(double cumShift, ref List<MonthValue> monthlyValues, ref List<double> cumsList)
    {
        for (int i = 0; i < monthlyValues.Count; i++)
        {
            cumsList.Add(monthlyValues[i].cum - cumShift);
        }
        return true;
    }

    /// <summary>
    /// While dragging, no CaseEco lookup is made and the result is a single default date. Otherwise
    /// the dates at the given cums come from CaseEco, and a failed lookup returns false.
    /// </summary>
    private bool GetCumDates(GraphProductViewModel product, ref IList<IGraphInfo> segInfoList, List<double> cumsList, out List<DateTime> cumDateList)
    {
        cumDateList = new List<DateTime>();
        DateTime[] dateArray;
        double[] cumArray = cumsList.ToArray();
        if (GraphManager.DraggingSegment)
        {
            dateArray = new DateTime[1];
        }
        else if (!CaseEco.Instance.GetDateAtCum(product.CaseId, product.ScenarioId, 0, product.ProductId, Precedence.Case, ref cumArray, out dateArray))
        {
            return false;
        }
        cumDateList = dateArray.ToList();
        return true;
    }

    /// <summary>
    /// Finds the forecast date range and clamps it to the product's history range, taking the later
    /// start and the earlier end. The shift is forecast volume minus history volume over that
    /// overlap. For example, 12000 forecast against 10000 history gives a shift of 2000, so every
    /// plotted cum moves 2000 left. Invalid dates leave the shift at 0 and still return true.
    /// </summary>
    public bool GetCumShift(ForecastProductViewModel product, ref IList<IGraphInfo> segInfoList, out double cumShift)
    {
        cumShift = 0.0;
        if (product == null || segInfoList == null)
        {
            return false;
        }
        DateTime lMinDate = CurrentUser.DefaultDate;
        DateTime lMaxDate = CurrentUser.DefaultDate;
        // With reference entries present, a drag uses the live entries' first start and last end,
        // and otherwise the product's first and last segments. With no entries, the projection
        // dates are used instead.
        if (segInfoList.Count > 0)
        {
            if (GraphManager.DraggingSegment)
            {
                if (GraphUtil.DateIsValid(segInfoList[0].SegmentDate))
                {
                    lMinDate = segInfoList[0].SegmentDate;
                }
                if (GraphUtil.DateIsValid(segInfoList[segInfoList.Count - 1].SegmentEnd))
                {
                    lMaxDate = segInfoList[segInfoList.Count - 1].SegmentEnd;
                }
            }
            else
            {
                if (GraphUtil.DateIsValid(product.Segments[0].SegmentDate))
                {
                    lMinDate = product.Segments[0].SegmentDate;
                }
                if (GraphUtil.DateIsValid(product.Segments[product.Segments.Count - 1].SegmentEnd))
                {
                    lMaxDate = product.Segments[product.Segments.Count - 1].SegmentEnd;
                }
            }
        }
        else
        {
            // Missing projection dates are logged and make the shift fail.
            if (!GraphManager.GetProdDates(_graph.CaseData, _graph.CaseData.ActiveScenario.CorpScenarioId, 0, product.ProductId, ignoreHist: false, out var prodDates))
            {
                LogCl.Instance.GraphLogError("DisplayProjections.GetCumShift GetProdDates error.");
                return false;
            }
            if (GraphUtil.DateIsValid(prodDates.minProjDate))
            {
                lMinDate = prodDates.minProjDate;
            }
            if (GraphUtil.DateIsValid(prodDates.maxProjDate))
            {
                lMaxDate = prodDates.maxProjDate;
            }
        }
        if (GraphUtil.DateIsValid(lMaxDate) && GraphUtil.DateIsValid(lMinDate))
        {
            DateTime histCumFirstDate = ((lMinDate > product.MinHistoryDate) ? lMinDate : product.MinHistoryDate);
            DateTime dateTime = ((lMaxDate > product.MaxHistoryDate) ? product.MaxHistoryDate : lMaxDate);
            double yValForecast = 0.0;
            double yValProjOverHist = 0.0;
            // Only the product being dragged has its forecast volume computed from the live
            // reference entries.
            if (GraphManager.DraggingSegment && product.ProductId == GraphManager.ActiveProduct.ProductId)
            {
                CaseEco.Instance.GetProductValue(product.CaseId, product.ScenarioId, 0, product.ProductId, 0, 0, histCumFirstDate, dateTime, Precedence.Case, ref segInfoList, out yValForecast);
            }
            else
            {
                CaseEco.Instance.GetProductValue(product.CaseId, product.ScenarioId, 0, product.ProductId, 0, 0, histCumFirstDate, dateTime, Precedence.Case, out yValForecast);
            }
            // The history volume over the same overlap is what the forecast volume is compared
            // against.
            CaseEco.Instance.GetProductValue(product.CaseId, product.ScenarioId, 0, product.ProductId, 0, 0, histCumFirstDate, dateTime, Precedence.History, out yValProjOverHist);
            diff = yValForecast - yValProjOverHist;
            cumShift = diff;
        }
        return true;
    }
}
