/*
 * Computes and places rate-versus-time projection points on a graph: it evaluates forecast
 * segments at dates, converts rates between monthly and daily units, turns dates and rates into
 * x/y coordinates, and picks the next date to plot. NextPlotDateRT chooses each next date, and
 * CheckSkipListRT pulls it back onto pending end dates in the shared _noSkipRtList;
 * ResetNoSkipList clears their used flags so the list can be walked again. GetProjectionRateRT
 * evaluates and normalizes a segment's value at a date. AddXandYValues turns a date and monthly
 * rate into an x/y pair, widens the product's plotted rate range, and calls DateToRTXPosMBT on
 * material-balance-time axes. FindInsertPoint, with its bisection fallback, adds a point where a
 * segment reaches a target rate, while VerifyXYValues, ApplyDaysXAxisScaleOffset and AttachData
 * clean, shift and hand the point lists to the product; DrawProjSym adds yearly-average projection
 * symbols.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.Constants;
using PRIVARA.Core.Interfaces;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Graphics
{
    public partial class DisplayProjections
    {
        #region RT
        /// <summary>
        /// Appends one point where the segment's rate reaches findY, between the last point already
        /// in the lists and nextDate, assuming the rate changes log-linearly over that span: the
        /// fraction (log findY − log lastRate) / (log nextRate − log lastRate) of the tick gap is
        /// added to the last date. Example: lastRate 100, rate at nextDate 10 and findY 10^1.5 ≈
        /// 31.6 give (1.5 − 2) / (1 − 2) = 0.5, so the point lands halfway. dates and yValues must
        /// be non-empty, since Last() throws on an empty list.
        /// </summary>
        private bool FindInsertPoint(DateTime minDate, DateTime maxDate, DateTime findDate,
            DateTime nextDate, GraphProductViewModel product, SegmentViewModel segment,
            double findY, ref List<double> rates, ref List<DateTime> dates, ref List<double> xValues, ref List<double> yValues)
        {
            DateTime lastDate = dates.Last();
            double lastRate = yValues.Last();
            DateTime nextMoDate = nextDate;
            double nextMoRate = 0;
            // The segment's rate at nextDate comes back in monthly units through nextMoRate; if it
            // cannot be evaluated, the insert is abandoned and none of the lists change.
            if (!GraphManager.GetYValue(segment.SegmentType, nextDate, segment.SegmentDate, CurrentUser.DefaultDate, segment.BegQ, segment.Decline,
                                            segment.BFactor, segment.MinDecline, ref nextMoRate))
            {
                return false;
            }
            // The segment gives a monthly rate; the last point and findY are in the plotted unit.
            nextMoRate = ConvertMonthlyToDaily(product, segment.SegmentType, nextDate, nextMoRate);
            // A logarithm of zero is undefined, so a rate treated as zero at either end switches
            // to the bisection search over minDate..maxDate instead of interpolating.
            if (Utils.NumberEqualsZero(lastRate) || Utils.NumberEqualsZero(nextMoRate))
            {
                return FindInsertPointIterative(minDate, maxDate, findDate, product, segment,
                    findY, ref rates, ref dates, ref xValues, ref yValues);
            }
            double logFindY = findY, delTime = nextMoDate.Ticks - lastDate.Ticks;
            double logYLast = Math.Log10(lastRate), logYNext = Math.Log10(nextMoRate);
            double delTicks = ((Math.Log10(logFindY) - logYLast) / (logYNext - logYLast)) * delTime;
            // The tick offset is truncated to a whole tick. A findY outside the two end rates
            // gives a fraction outside 0..1, and so a date outside the span.
            DateTime newDate = lastDate.AddTicks((long)delTicks);
            // The stored rate is findY converted back to monthly at findDate, not the segment
            // re-evaluated at newDate, so the point sits exactly on the target value.
            double newRate = ConvertDailyToMonthly(product, segment.SegmentType, findDate, findY);

            // rates and dates always gain an entry here, while AddXandYValues can leave xValues
            // and yValues unchanged when the x position passes its cutoff.
            rates.Add(newRate);
            dates.Add(newDate);
            AddXandYValues(product, newDate, newRate, ref xValues, ref yValues, segment.SegmentType);
            return true;

        }
        /// <summary>
        /// Bisects minDate..maxDate for the date where the segment's rate, converted to daily,
        /// equals findY, assuming the rate falls as time advances: a midpoint rate below findY
        /// means the crossing is earlier, so maxDate moves in. Each pass halves the span, so a
        /// 30-year span of about 9.5e8 seconds drops below one second after about 30 of the 35
        /// allowed passes. Returns false if a midpoint or segment rate cannot be computed, or if no
        /// stop condition is met within 35 passes.
        /// </summary>
        private bool FindInsertPointIterative(DateTime minDate, DateTime maxDate, DateTime findDate, GraphProductViewModel product,
            SegmentViewModel segment, double findY, ref List<double> rates, ref List<DateTime> dates, ref List<double> xValues, ref List<double> yValues)
        {
            bool success = false;
            int count = 0;
            double iteratorY = 0;
            while (!success && count < 35)
            {
                DateTime midDate;
                if (!GraphUtil.GetMidDate(minDate, maxDate, out midDate)) { return false; }
                if (!GraphManager.GetYValue(segment.SegmentType, midDate, segment.SegmentDate, CurrentUser.DefaultDate, segment.BegQ, segment.Decline,
                    segment.BFactor, segment.MinDecline, ref iteratorY))
                {
                    return false;
                }
                // The conversion uses findDate's day count rather than midDate's, so a ProjSched
                // segment is divided by the same number on every pass.
                double dailyY = ConvertMonthlyToDaily(product, segment.SegmentType, findDate, iteratorY);
                // return iteratorY here and not dailyY, as we could time out while returning a daily Y value
                // instead of the return iteratorYval then the ppeline is drawn in the wrong spot
                if (Utils.NumberEquals(dailyY, findY, 1e-12))
                {
                    // On an exact match the monthly value is rebuilt from dailyY, keeping the
                    // rates list in monthly units.
                    iteratorY = ConvertDailyToMonthly(product, segment.SegmentType, findDate, dailyY);
                    rates.Add(iteratorY);
                    dates.Add(midDate);
                    AddXandYValues(product, midDate, iteratorY, ref xValues, ref yValues, segment.SegmentType);
                    success = true;
                    break;
                }
                else if ((maxDate - minDate).TotalSeconds < 1)
                {
                    // Once the span is under one second the search stops and records findY itself,
                    // converted to monthly, at the current midpoint, even if the curve value there
                    // differs slightly.
                    iteratorY = ConvertDailyToMonthly(product, segment.SegmentType, findDate, findY);
                    rates.Add(iteratorY);
                    dates.Add(midDate);
                    AddXandYValues(product, midDate, iteratorY, ref xValues, ref yValues, segment.SegmentType);
                    success = true;
                    break;
                }
                else if (dailyY < findY)
                {
                    // The midpoint is already below the target, so the crossing lies between
                    // minDate and midDate.
                    maxDate = midDate;
                }
                else if (dailyY > findY)
                {
                    // If dailyY is NaN, neither bound moves; the pass only counts, and the loop
                    // ends unsuccessfully after 35 passes.
                    minDate = midDate;
                }
                count++;
            }
            return success;
        }


        /// <summary>
        /// Turns a daily rate back into a monthly one only when the product plots daily; otherwise
        /// the value passes through. ProjSched segments multiply by _graph.GetDays for findDate,
        /// and every other segment type by GlobalConst.DAYS_PER_MONTH. It inverts
        /// ConvertMonthlyToDaily for the same product, type and date; for example, if GetDays
        /// returns 31, a daily 10 becomes 310.
        /// </summary>
        private double ConvertDailyToMonthly(GraphProductViewModel product, Projection_TypesEnum segmentType, DateTime findDate, double dailyY)
        {
            double returnYVal = dailyY;
            if (product.DayFactor == DayFactorEnum.plotDaily)
            {
                if (segmentType == Projection_TypesEnum.Proj_ProjSched)
                {
                    returnYVal = dailyY * _graph.GetDays(product, findDate);
                }
                else
                {
                    returnYVal = dailyY * GlobalConst.DAYS_PER_MONTH;
                }
            }
            return returnYVal;
        }

        /// <summary>
        /// Mirrors ConvertDailyToMonthly with division: values pass through unless the product
        /// plots daily, ProjSched divides by the day count _graph.GetDays gives for findDate, and
        /// other types divide by GlobalConst.DAYS_PER_MONTH.
        /// </summary>
        private double ConvertMonthlyToDaily(GraphProductViewModel product, Projection_TypesEnum segmentType, DateTime findDate, double monthlyY)
        {
            double returnYVal = monthlyY;
            if (product.DayFactor == DayFactorEnum.plotDaily)
            {
                if (segmentType == Projection_TypesEnum.Proj_ProjSched)
                {
                    returnYVal = monthlyY / _graph.GetDays(product, findDate);
                }
                else
                {
                    returnYVal = monthlyY / GlobalConst.DAYS_PER_MONTH;
                }
            }
            return returnYVal;
        }

        /// <summary>
        /// Only ARPS segments compute a date: GetArpsYears fills outDateMonths, which is added to
        /// SegmentDate as outDateMonths × 365 days at 864000000000 ticks per day, so 2.5 gives
        /// 912.5 days. LinTim, SEDM, any other type, and a failed ARPS solve all leave
        /// CurrentUser.DefaultDate in maxYDate. The return value is whatever GraphUtil.DateIsValid
        /// says about the result.
        /// </summary>
        private bool GetDateAtYVal(ref SegmentViewModel segment, double yVal, out DateTime maxYDate)
        {
            maxYDate = CurrentUser.DefaultDate;
            double outDateMonths = 0;
            switch (segment.SegmentType)
            {
                case Projection_TypesEnum.Proj_ARPS:
                    if (ParametricFunctions.GetArpsYears(segment.BegQ, yVal, segment.BFactor, segment.Decline, segment.MinDecline, ref outDateMonths))
                    {
                        maxYDate = segment.SegmentDate.AddTicks((long)(outDateMonths * 365 * 864000000000L));
                    }
                    break;
                case Projection_TypesEnum.Proj_LinTim:
                    break;
                case Projection_TypesEnum.Proj_SEDM:
                    break;
            }
            return GraphUtil.DateIsValid(maxYDate);
        }

        /// <summary>
        /// Checks that the paired lists can be plotted and trims them in place. It fails if their
        /// counts differ, or if neither list holds a non-NaN value. On a log axis a zero counts as
        /// invalid and is first turned into NaN. Each scan stops at its first valid value, so only
        /// the zeros before it are replaced.
        /// </summary>
        public bool VerifyXYValues(ref List<double> xValues, ref List<double> yValues, bool isZeroSegment = false)
        {
            bool xValid = false, yValid = false;
            if (xValues.Count != yValues.Count)
            {
                return false;
            }
            for (int i = 0; i < xValues.Count; i++)
            {
                if (_graph.IsXAxisLog() && Utils.NumberEqualsZero(xValues[i]))
                {
                    xValues[i] = double.NaN;
                }
                if (!double.IsNaN(xValues[i]) && !xValid)
                {
                    xValid = true;
                    break;
                }
            }
            for (int i = 0; i < yValues.Count; i++)
            {
                if (_graph.IsYAxisLog() && Utils.NumberEqualsZero(yValues[i]))
                {
                    yValues[i] = double.NaN;
                }

                // With isZeroSegment set, the y scan neither breaks nor needs a real value, so it
                // passes even when every y is NaN and converts all log-axis zeros. It still fails
                // on an empty list.
                if (isZeroSegment)
                {
                    yValid = true;
                }
                else if (!double.IsNaN(yValues[i]) && !yValid)
                {
                    yValid = true;
                    break;
                }
            }
            if (!yValid || !xValid)
            {
                return false;
            }

            // Walks back from the end: trailing NaN pairs are removed from both lists at the same
            // index, trailing values below 1e-10 (negatives included) are raised to 1e-10, and the
            // walk stops at the first ordinary value. Example: y = [5, 0.5, 1e-12, NaN] becomes
            // [5, 0.5, 1e-10], and the last x is dropped.
            for (int i = yValues.Count - 1; i >= 0; i--)
            {
                if (double.IsNaN(yValues[i]))
                {
                    yValues.RemoveAt(i);
                    xValues.RemoveAt(i);
                    continue;
                }

                if (yValues[i] < 1e-10)
                {
                    yValues[i] = 1e-10;
                    continue;
                }
                break;

            }
            return true;
        }

        /// <summary>
        /// Converts one date and monthly rate into a plotted x/y pair and appends it. First it
        /// widens product.MinPlotY and MaxPlotY with the raw rate, where double.MaxValue and
        /// double.MinValue act as unset markers. Any non-zero rate counts, and for LinTim segments
        /// a zero rate counts as well.
        /// </summary>
        private void AddXandYValues(GraphProductViewModel product, DateTime date, double rate, ref List<double> xValues,
                ref List<double> yValues, Projection_TypesEnum projectionType, bool isExponential = false)
        {

            // store max y val
            if ((projectionType == Projection_TypesEnum.Proj_LinTim && rate >= 0) || !Utils.NumberEqualsZero(rate))
            {
                if (product.MaxPlotY == double.MinValue || rate > product.MaxPlotY)
                {
                    product.MaxPlotY = rate;
                }
                if (product.MinPlotY == double.MaxValue || rate < product.MinPlotY)
                {
                    product.MinPlotY = rate;
                }
            }
            double Y = 0;
            double xVal = 0;
            if (projectionType == null)// TCTypeNone
            {
                Y = _graph.MonthlyRateToYPos(rate, product, true, ProdRoleEnum.projection);
            }
            else
            {
                // Otherwise y is the monthly rate times the product's YConversionFactor, divided
                // by the day count from GetDays (ProjSched) or DAYS_PER_MONTH when plotting daily.
                // These are the same divisors ConvertMonthlyToDaily uses.
                Y = rate * product.YConversionFactor;
                if (product.DayFactor == DayFactorEnum.plotDaily)
                {
                    if (projectionType == Projection_TypesEnum.Proj_ProjSched)
                    {
                        Y /= _graph.GetDays(product, date);
                    }
                    else
                    {
                        Y /= GlobalConst.DAYS_PER_MONTH;
                    }
                }
            }
            // for tan controls
            if (projectionType != Projection_TypesEnum.Proj_LinTim && _graph.IsYAxisLog() && Y <= 0)
            {
                // A log y axis cannot show zero or negative values, so such a y becomes NaN, which
                // VerifyXYValues can later trim from the end. LinTim points keep their value.
                Y = double.NaN;
            }

            if (product.ProductType == Product_TypesEnum.Ratio)
            {
                // The ratio factor is applied after the log check, so a NaN stays NaN.
                Y *= GraphManager.GetRatioYConvFactor(product);
            }
            // On a material-balance-time axis the x position depends on the rate as well as the
            // date, through DateToRTXPosMBT. Other axis styles map the date only.
            if (_graph.GraphData.RtAxisStyle == RTXAxisStyleEnum.MatBalTime)
            {
                if (_graph.GraphStyle == GraphStyleEnum.rateTime || _graph.GraphStyle == GraphStyleEnum.rateTime)
                {
                    xVal = DateToRTXPosMBT(date, rate /= 1d);
                }
                else
                {
                    xVal = _graph.DateToRTXPos(date, GraphStartDate);
                }
            }
            else
            {
                xVal = _graph.DateToRTXPos(date, GraphStartDate);
            }

            if (xVal <= 0 && _graph.IsXAxisLog())
            {
                // A log x axis cannot show zero or negative positions, so they are replaced by
                // double.Epsilon, the smallest positive double.
                xVal = double.Epsilon;
            }
            // Points more than ten times the axis maximum to the right are dropped unless
            // isExponential is set; with XAxisMax 500, any x above 5000 is skipped. Neither list
            // changes, so x and y stay paired.
            if (xVal > _graph.XAxisMax * 10 && !isExponential)
            {
                return;
            }
            xValues.Add(xVal);
            yValues.Add(Y);
        }

        /// <summary>
        /// Computes a material-balance-time x value: the major phase product's cumulative volume,
        /// with History precedence, up to the first day of the month after plotDate, divided by
        /// qValue / 30.4375. Example: a cumulative value of 10000 and a qValue of 3043.75 give
        /// 10000 / 100 = 100. Returns NaN when there is no major phase product id, when its
        /// forecast is missing, or when qValue is treated as zero.
        /// </summary>
        public double DateToRTXPosMBT(DateTime plotDate, double qValue)
        {
            int majorPhaseId = _graph.MajorPhaseProductId;
            double valToBeReturned = double.NaN;

            if (majorPhaseId >= 0)
            {
                ForecastProductViewModel majorPhaseForecast = _graph.MajorPhaseProduct;
                if (majorPhaseForecast == null)
                {
                    return double.NaN;
                }
                List<IGraphInfo> segments = majorPhaseForecast.ForecastData.Segments.Cast<IGraphInfo>().ToList();
                // A date on the 10th of a month moves to the 1st of the next month, and a December
                // date to January 1 of the following year.
                plotDate = plotDate.AddMonths(1);
                plotDate = new DateTime(plotDate.Year, plotDate.Month, 1);
                double outCumVal;
                CaseEco.Instance.GetCumVDate(_graph.CaseId, GraphManager.ActiveScenario, 0, majorPhaseId, plotDate, Precedence.History, out outCumVal);
                valToBeReturned = Utils.NumberEqualsZero(qValue) ? double.NaN : outCumVal / (qValue / 30.4375);
            }
            return valToBeReturned;
        }
        /// <summary>
        /// Advances plotDate to the next date to evaluate on a rate-time graph. It returns false
        /// for any other graph style or for a segment index outside product.Segments. Time-based
        /// projections step 15 days; cumulative plots and x-axis styles other than MonthsOfs and
        /// SQRTDays step _monthlyIncrement months. Otherwise shortcuts can reduce a segment to a
        /// few dates, and log-y ARPS segments may shorten the step. Steps end in CheckSkipListRT,
        /// so they do not pass an unused skip-list end date; the midpoint returns do not.
        /// </summary>
        public bool NextPlotDateRT(GraphProductViewModel product, int segNdx, double lastQValue, bool plotCum, ref DateTime plotDate)
        {
            // days starts as the month count _monthlyIncrement, and the ARPS branch divides it to
            // get a shorter step.
            double days = _monthlyIncrement;
            int monthsToAdd = _monthlyIncrement;
            if (segNdx < 0 || segNdx >= product.Segments.Count)
            {
                return false;
            }
            Projection_TypesEnum type = product.Segments[segNdx].SegmentType;

            if (_graph.GraphStyle == GraphStyleEnum.rateTime || _graph.GraphStyle == GraphStyleEnum.rateTime)
            {
                if (product.ProjectionBasis == ProjectionBasisEnum.TimeBased)
                {
                    plotDate = plotDate.AddDays(15);
                    CheckSkipListRT(ref plotDate);
                    return true;
                }
                if (plotCum || (_graph.GraphData.RtAxisStyle != RTXAxisStyleEnum.MonthsOfs && _graph.GraphData.RtAxisStyle != RTXAxisStyleEnum.SQRTDays))
                {
                    plotDate = plotDate.AddMonths(_monthlyIncrement);
                    CheckSkipListRT(ref plotDate);
                    return true;
                }

                // With shortcuts allowed, a zero-decline LinTim or ARPS segment needs only a few
                // dates: a plotDate exactly at SegmentDate moves to the midpoint of
                // SegmentDate..SegmentEnd, and any other plotDate jumps to SegmentEnd.
                if (_graph.NormalizeRateHelper.AllowProjectionDrawingShortcuts(product))
                {
                    if (type == Projection_TypesEnum.Proj_LinTim || type == Projection_TypesEnum.Proj_ARPS)
                    {
                        if (product.Segments[segNdx].Decline == 0)
                        {
                            if (plotDate == product.Segments[segNdx].SegmentDate)
                            {
                                if (GraphUtil.GetMidDate(product.Segments[segNdx].SegmentDate, product.Segments[segNdx].SegmentEnd, out DateTime midDate))
                                {
                                    plotDate = midDate;
                                    return true;
                                }
                            }

                            plotDate = product.Segments[segNdx].SegmentEnd;
                            CheckSkipListRT(ref plotDate);
                            return true;
                        }
                    }
                }

                // Borrowed from previous Graphing code:
                //Moved from drawRTSegment for release 1.5, because this also applies to a single month segment
                if (_graph.NormalizeRateHelper.AllowProjectionDrawingShortcuts(product))
                {
                    // On linear axes a LinTim segment takes the same midpoint step from its start,
                    // then jumps to SegmentEnd only when EndQ is at least the yQMin computed
                    // below; otherwise it falls through to the later rules.
                    if (_graph.IsYAxisLinear() && _graph.IsXAxisLinear() && product.Segments[segNdx].SegmentType == Projection_TypesEnum.Proj_LinTim)
                    {
                        if (plotDate == product.Segments[segNdx].SegmentDate)
                        {
                            if (GraphUtil.GetMidDate(product.Segments[segNdx].SegmentDate, product.Segments[segNdx].SegmentEnd, out DateTime midDate))
                            {
                                plotDate = midDate;
                                return true;
                            }
                        }

                        double yQMin = 0;
                        double yNormQmin = GraphViewModel.YPosToMonthlyRate(product.MinY, product, true);    // this is normalized rate
                        yQMin = _graph.NormalizeRateHelper.DenormalizeRate(product, yQMin, CurrentUser.DefaultDate, out bool _);

                        if (product.Segments[segNdx].EndQ >= yQMin)
                        {
                            plotDate = product.Segments[segNdx].SegmentEnd;
                            CheckSkipListRT(ref plotDate);
                            return true;
                        }
                    }

                    // On a log y, linear x graph, an SEDM segment with BFactor 1 (within 1e-12)
                    // uses the same midpoint-then-end pattern. Here yQMin is the monthly rate at
                    // product.MinY, and the jump also needs DenormalizeRate to report success.
                    if (_graph.IsYAxisLog() && _graph.IsXAxisLinear() && type == Projection_TypesEnum.Proj_SEDM
                        && Utils.NumberEquals(product.Segments[segNdx].BFactor, 1, 1e-12))
                    {
                        if (plotDate == product.Segments[segNdx].SegmentDate)
                        {
                            if (GraphUtil.GetMidDate(product.Segments[segNdx].SegmentDate, product.Segments[segNdx].SegmentEnd, out DateTime midDate))
                            {
                                plotDate = midDate;
                                return true;
                            }
                        }

                        double yQMin = GraphViewModel.YPosToMonthlyRate(product.MinY, product, true);  // this is normalized rate
                        _graph.NormalizeRateHelper.DenormalizeRate(product, yQMin, CurrentUser.DefaultDate, out bool success);
                        if (success && product.Segments[segNdx].EndQ >= yQMin)
                        {
                            plotDate = product.Segments[segNdx].SegmentEnd;
                            CheckSkipListRT(ref plotDate);
                            return true;
                        }
                    }
                }
                if (_graph.IsYAxisLog() && _graph.IsXAxisLinear())
                {
                    if ((type == Projection_TypesEnum.Proj_ARPS))
                    {
                        // Now makes wider steps the smaller the decline
                        double bfactor = product.Segments[segNdx].BFactor;
                        double existsEndDecline = product.Segments[segNdx].Decline;
                        double cutoffMinDecline = product.Segments[segNdx].MinDecline;
                        // An exponential ARPS segment, when GetProjOverHist is true, follows the
                        // midpoint-then-end pattern with shortcuts allowed. The jump to SegmentEnd
                        // needs DenormalizeRate success and EndQ at least yQMin.
                        if (GraphUtil.IsExponential(bfactor) && product.GetProjOverHist()) // we are exponential
                        {
                            if (_graph.NormalizeRateHelper.AllowProjectionDrawingShortcuts(product))  //Exponentials are too slow to fit their lines, take a shortcut
                            {
                                if (plotDate == product.Segments[segNdx].SegmentDate)
                                {
                                    if (GraphUtil.GetMidDate(product.Segments[segNdx].SegmentDate, product.Segments[segNdx].SegmentEnd, out DateTime midDate))
                                    {
                                        plotDate = midDate;
                                        return true;
                                    }
                                }

                                double yQMin = 0;
                                double yNormQmin = GraphViewModel.YPosToMonthlyRate(product.MinY, product, true);    // this is normalized rate
                                _graph.NormalizeRateHelper.DenormalizeRate(product, yQMin, CurrentUser.DefaultDate, out bool success);
                                if (success && product.Segments[segNdx].EndQ >= yQMin)
                                {
                                    plotDate = product.Segments[segNdx].SegmentEnd;
                                    CheckSkipListRT(ref plotDate);
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            double declInst = 0;
                            // declInst is filled by GetArpsIDecl from lastQValue, the segment's
                            // Decline, its BegQ and bfactor. When shortcuts are allowed, Decline
                            // is positive and declInst is below MinDecline, the segment takes the
                            // midpoint-then-end path.
                            ParametricFunctions.GetArpsIDecl(lastQValue, existsEndDecline, product.Segments[segNdx].BegQ, bfactor, ref declInst);
                            if (_graph.NormalizeRateHelper.AllowProjectionDrawingShortcuts(product) && existsEndDecline > 0 && declInst < cutoffMinDecline)
                            {
                                if (plotDate == product.Segments[segNdx].SegmentDate)
                                {
                                    if (GraphUtil.GetMidDate(product.Segments[segNdx].SegmentDate, product.Segments[segNdx].SegmentEnd, out DateTime midDate))
                                    {
                                        plotDate = midDate;
                                        return true;
                                    }
                                }
                                plotDate = product.Segments[segNdx].SegmentEnd;
                                CheckSkipListRT(ref plotDate);
                                return true;
                            }
                            else if (_monthlyIncrement > _maximumPointDensity)
                            {
                                // Changed the Alpha cutoff
                                double cutoffAlpha = GraphUtil.ConvertTanEffectiveToNominalDecline(50);
                                // For bfactor above 0.7, the month step shrinks as declInst grows
                                // against cutoffAlpha: divided by 12 beyond it, by 4 beyond half
                                // of it, by 2 beyond a quarter, with negative declines tested the
                                // same way. It is then floored and held at no less than
                                // _maximumPointDensity and 1. Example: _monthlyIncrement 12,
                                // _maximumPointDensity 3, declInst above cutoffAlpha: 12 / 12 = 1,
                                // raised to 3 months.
                                if (bfactor > 0.7)
                                {
                                    if (declInst > cutoffAlpha)
                                    {
                                        days /= 12;
                                    }
                                    else if (declInst > cutoffAlpha / 2)
                                    {
                                        days /= 4;
                                    }
                                    else if (declInst > cutoffAlpha / 4)
                                    {
                                        days /= 2;
                                    }

                                    if (declInst < -cutoffAlpha)
                                    {
                                        days /= 12;
                                    }
                                    else if (declInst < -cutoffAlpha / 2)
                                    {
                                        days /= 4;
                                    }
                                    else if (declInst < -cutoffAlpha / 4)
                                    {
                                        days /= 2;
                                    }
                                    days = Math.Floor(days);
                                    if (days < _maximumPointDensity)
                                    {
                                        days = _maximumPointDensity;
                                    }
                                    if (days < 1)
                                    {
                                        days = 1;
                                    }
                                    monthsToAdd = (int)days;
                                    plotDate = plotDate.AddMonths(monthsToAdd);
                                    CheckSkipListRT(ref plotDate);
                                    return true;
                                }
                                else if (bfactor < -0.7)
                                {
                                    // For bfactor below −0.7 the same divisors apply, with the
                                    // negative thresholds tested first. A bfactor between −0.7 and
                                    // 0.7 falls through to the default step.
                                    if (declInst < -cutoffAlpha)
                                    {
                                        days /= 12;
                                    }
                                    else if (declInst < -cutoffAlpha / 2)
                                    {
                                        days /= 4;
                                    }
                                    else if (declInst < -cutoffAlpha / 4)
                                    {
                                        days /= 2;
                                    }

                                    if (declInst > cutoffAlpha)
                                    {
                                        days /= 12;
                                    }
                                    else if (declInst > cutoffAlpha / 2)
                                    {
                                        days /= 4;
                                    }
                                    else if (declInst > cutoffAlpha / 4)
                                    {
                                        days /= 2;
                                    }
                                    days = Math.Floor(days);
                                    if (days < _maximumPointDensity)
                                    {
                                        days = _maximumPointDensity;
                                    }
                                    if (days < 1)
                                    {
                                        days = 1;
                                    }
                                    monthsToAdd = (int)days;
                                    // set x position
                                    plotDate = plotDate.AddMonths(monthsToAdd);
                                    CheckSkipListRT(ref plotDate);
                                    return true;
                                }
                            }
                        }
                    }
                }

                // The default step is _monthlyIncrement months, clamped by the skip list.
                plotDate = plotDate.AddMonths(_monthlyIncrement);
                CheckSkipListRT(ref plotDate);
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Pulls plotDate back onto stored end dates so a step does not jump past one. Used entries
        /// are passed over. Each unused entry whose endDate is at or before plotDate clamps
        /// plotDate to that endDate and is marked used, and the first unused entry still ahead ends
        /// the walk. Example: unused end dates on day 60 and day 150 with plotDate on day 100 give
        /// day 60, and the day-150 entry stays unused.
        /// </summary>
        public void CheckSkipListRT(ref DateTime plotDate)
        {
            if (_noSkipRtList.Count > 0)
            {
                NoSkipInfoStruct work = new NoSkipInfoStruct();
                for (int i = 0; i < _noSkipRtList.Count; i++)
                {
                    if (!_noSkipRtList[i].used)
                    {
                        if (plotDate >= _noSkipRtList[i].endDate)
                        {
                            plotDate = _noSkipRtList[i].endDate;
                            // The entry is copied out, its used flag set, and the copy stored back
                            // at the same index.
                            work = _noSkipRtList[i];
                            work.used = true;
                            _noSkipRtList[i] = work;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clears every used flag, so a later walk through NextPlotDateRT can clamp to the same end
        /// dates again.
        /// </summary>
        public void ResetNoSkipList()
        {
            NoSkipInfoStruct work = new NoSkipInfoStruct();
            for (int i = 0; i < _noSkipRtList.Count; i++)
            {
                if (_noSkipRtList[i].used)
                {
                    work = _noSkipRtList[i];
                    work.used = false;
                    _noSkipRtList[i] = work;
                }
            }
        }

        #endregion
    
        /// <summary>
        /// ApplyDaysXAxisScaleOffset computes this only while it equals int.MinValue, and reuses
        /// the stored value after that.
        /// </summary>
        public double HistDaysOffset { get; set; }

        /// <summary>
        /// Shifts day-based x values so projection points line up with an axis anchored on the 15th
        /// of the first history month. Production dates for the major phase product come from the
        /// base case's corporate scenario in report output, and from the active scenario otherwise.
        /// If they cannot be read, or the first history date is invalid, the values are left
        /// unchanged. Only Projection precedence applies the offset; other precedences use 0,
        /// leaving only the log-axis first-value fix.
        /// </summary>
        public void ApplyDaysXAxisScaleOffset(Precedence precedence, int productId, ref List<double> XValues)
        {
            double xAxisOffset = 0;
            ProdDates prodDates;
            if (_graph.Output == GraphOutputMode.Report)    // We need minHist date from base case.
            {
                if (!GraphManager.GetProdDates(_graph.CaseData, _graph.CaseData.ActiveScenario.CorpScenarioId, 0, _graph.MajorPhaseProductId, false, out prodDates))
                {
                    return;
                }
            }
            else if (!GraphManager.GetProdDates(_graph.CaseData, GraphManager.ActiveScenario, 0, _graph.MajorPhaseProductId, false, out prodDates))
            {
                return;
            }

            // Example: first history on the 1st gives an offset of 14 days, and on the 20th it
            // gives −5.
            DateTime axisMinDate = new DateTime(prodDates.minHistDate.Year, prodDates.minHistDate.Month, 15);

            if (GraphUtil.DateIsValid(prodDates.minHistDate))
            {
                if (HistDaysOffset == int.MinValue)
                {
                    HistDaysOffset = (axisMinDate - prodDates.minHistDate).Days;
                }
            }
            else
            {
                return;
            }
            if (precedence == Precedence.Projection)
            {
                xAxisOffset = HistDaysOffset;
            }
            // The offset is transformed like the axis: 14 becomes 196 on DaysSquared and about
            // 3.74 on SQRTDays.
            if (_graph.GraphData.RtAxisStyle == RTXAxisStyleEnum.DaysSquared)
            {
                xAxisOffset = Math.Pow(xAxisOffset, 2);
            }
            else if (_graph.GraphData.RtAxisStyle == RTXAxisStyleEnum.SQRTDays)
            {
                xAxisOffset = Math.Pow(xAxisOffset, 0.5);
            }
            if (!Utils.NumberEqualsZero(xAxisOffset))
            {
                // Values pushed below zero become double.Epsilon; a value that lands exactly on
                // zero stays zero.
                for (int j = 0; j < XValues.Count; j++)
                {
                    XValues[j] = XValues[j] - xAxisOffset;
                    if (XValues[j] < 0)
                    {
                        XValues[j] = double.Epsilon;
                    }
                }
            }
            // A zero first x cannot sit on a log axis, so it is moved to 1.
            if (_graph.IsXAxisLog() && XValues.Count > 0 && Utils.NumberEqualsZero(XValues[0]))
            {
                XValues[0] = 1;
            }

        }

        /// <summary>
        /// Adds projection symbols at July 1 of each year, valued at that year's time-averaged
        /// rate, when GetProjSym allows them for the daily or monthly mode. Time-based projections
        /// take their range from production dates (the base case scenario in report output). Others
        /// use the product's MinProjectionDate and MaxProjectionDate. The end is capped at the
        /// graph end date.
        /// </summary>
        private void DrawProjSym(GraphProductViewModel product, int segId, bool isDaily)
        {
            if (!product.GetProjSym(isDaily))
            {
                return;
            }

            DateTime startDate = product.MinProjectionDate;
            DateTime endDate = product.MaxProjectionDate;
            DateTime minProjectionDate = startDate;

            if (product.ProjectionBasis == ProjectionBasisEnum.TimeBased)
            {


                if (_graph.Output == GraphOutputMode.Report)    // We need minHist date from base case.
                {
                    if (GraphManager.GetProdDates(_graph.CaseData, _graph.CaseData.ActiveScenario.CorpScenarioId, 0, product.ProductId, true, out ProdDates prodDates))
                    {
                        startDate = prodDates.minProjDate;
                        minProjectionDate = prodDates.minProjDate;
                        endDate = prodDates.maxProjDate;
                    }
                }
                else if (GraphManager.GetProdDates(_graph.CaseData, product.ScenarioId, 0, product.ProductId, true, out ProdDates prodDates))
                {
                    startDate = prodDates.minProjDate;
                    minProjectionDate = prodDates.minProjDate;
                    endDate = prodDates.maxProjDate;
                }
            }

            DateTime graphEndDate;
            if (!_graph.GraphData.GetGraphEndDate(out graphEndDate))
            {
                return;
            }

            if (endDate > graphEndDate)
            {
                endDate = graphEndDate;
            }

            DateTime minDate = product.MaxHistoryDate;
            if (product.ProjHasPrecedence && minProjectionDate < minDate)
            {
                minDate = minProjectionDate;
            }

            bool first = false;
            var yVal = new List<double>(600);
            var longTime = new List<double>(600);

            while (startDate <= endDate)
            {
                double avgVal = 0;
                double longTimeVal = 0;

                // Each year is anchored on July 1; prodEnd is January 1 and prodBegin December 31
                // of that same year.
                startDate = new DateTime(startDate.Year, 7, 1);
                DateTime prodEnd = new DateTime(startDate.Year, 1, 1);
                DateTime prodBegin = new DateTime(startDate.Year, 12, 31);
                if (startDate > endDate)
                {
                    break;
                }

                // Years whose July 1 falls before the first projection date are skipped. Adding
                // 367 days from July 1 lands in the next year, and the next pass snaps back to
                // July 1.
                if (startDate < minProjectionDate)
                {
                    startDate = startDate.AddDays(367);
                    continue;
                }

                // For the year that contains the first projection date: when the projection starts
                // after the last history, the average runs from minProjectionDate to December 31.
                // Otherwise it is taken only if endDate also falls in that year, from January 1 to
                // endDate; failing both, avgVal stays 0.
                if (prodEnd < minProjectionDate && prodBegin > minProjectionDate)
                {
                    if (minProjectionDate > product.MaxHistoryDate)
                    {
                        avgVal = GraphUtil.GetTimeAve(product, minProjectionDate, prodBegin, true, product.MaxHistoryDate, product.MinHistoryDate);
                    }
                    else if (prodEnd < endDate && prodBegin > endDate)
                    {
                        avgVal = GraphUtil.GetTimeAve(product, prodEnd, endDate, true, product.MaxHistoryDate, product.MinHistoryDate);
                    }
                }
                else if (startDate.Year == endDate.Year)
                {
                    // The final year is averaged only up to endDate, and full years from January 1
                    // to December 31.
                    avgVal = GraphUtil.GetTimeAve(product, prodEnd, endDate, true, product.MaxHistoryDate, product.MinHistoryDate);
                }
                else
                {
                    avgVal = GraphUtil.GetTimeAve(product, prodEnd, prodBegin, true, product.MaxHistoryDate, product.MinHistoryDate);
                }

                // An average above −1 counts as usable. Once a usable year has been seen, the
                // first unusable year ends the loop.
                if (avgVal > -1)
                {
                    first = true;
                    bool success;
                    // The normalized value is discarded; only the success flag decides whether the
                    // raw average is plotted.
                    _graph.NormalizeRateHelper.NormalizedRate(product, avgVal, startDate, out success);
                    if (success)
                    {
                        avgVal = _graph.MonthlyRateToYPos(avgVal, product, true, ProdRoleEnum.projection);
                        if (avgVal <= 0)
                        {
                            avgVal = double.NaN;
                        }
                        // Without a graph start date the method returns without adding any
                        // symbols, including years already collected.
                        if (!_graph.GraphData.GetGraphStartDate(out DateTime graphStartDate))
                        {
                            return;
                        }
                        longTimeVal = _graph.DateToRTXPos(startDate, graphStartDate);

                        yVal.Add(avgVal);
                        longTime.Add(longTimeVal);
                    }
                }
                else if (first)
                {
                    break;
                }
                startDate = startDate.AddYears(1);
            }
            if (yVal.Count > 0)
            {
                // All collected symbols are added in one call after the loop.
                product.AddProjectionSymbolsSeriesPoints(longTime, yVal, GraphStartDate);
            }
        }

        /// <summary>
        /// Evaluates segment segNdx at plotDate into yPos, then normalizes it. Cumulative plots
        /// read the cumulative value directly. Otherwise each segment type has its own evaluator:
        /// ARPS, SEDM and LinTim are parametric in time, Formula reads the stored product value,
        /// LogCum, LinCum and MatBal work from the major phase cumulative and OrigUlt, Deck takes a
        /// deck value, and ProjSched a schedule value. Returns false for an empty list or bad
        /// index, a failed evaluation, or failed normalization; yPos may already have changed.
        /// </summary>
        public bool GetProjectionRateRT(GraphProductViewModel product, ForecastProductViewModel majorProduct, CaseEco caseEco, DateTime plotDate,
                    DateTime startPlotDate, DateTime endPlotDate, int segNdx, bool isVolumeProduct, ref double yPos, double cumXValue = -1, int deckNdx = -1)
        {
            if (!product.Segments.Any() || segNdx < 0 || segNdx > product.Segments.Count - 1)
            {
                return false;
            }
            SegmentViewModel segment = product.Segments[segNdx];

            bool success = false;
            if (product.PlotCum)
            {
                if (!ProductsUtil.GetCumVDateParametric(product, SpecialDatesEnum.SpecifiedDate, plotDate, true, ref yPos))
                {
                    success = false;
                }
                else
                {
                    success = true;
                }
            }
            else
            {
                double rateCum = -1;
                success = true;

                // cumXValue equal to −1 (within 1e-12) means none was supplied, and the cumulative
                // is read from the major product instead. Only LogCum, LinCum and MatBal use
                // rateCum and this success; the time-based types overwrite success.
                if (product.ProjectionBasis == ProjectionBasisEnum.CumBased)
                {
                    if (Utils.NumberNotEquals(cumXValue, -1, 1e-12))
                    {
                        rateCum = cumXValue;
                    }
                    else
                    {
                        Precedence precedence = majorProduct.ProjHasPrecedence ? Precedence.History : Precedence.Projection;
                        if (!caseEco.GetCumVDate(majorProduct.CaseId, majorProduct.ScenarioId, 0, majorProduct.ProductId, plotDate, precedence, out rateCum))
                        {
                            success = false;
                            rateCum = -1;
                        }
                    }
                }

                ForecastProductViewModel majorPhaseProduct = _graph.MajorPhaseProduct;

                switch (product.Segments[segNdx].SegmentType)
                {
                    case Projection_TypesEnum.Proj_ARPS:
                        success = ParametricFunctions.GetArpsQt(plotDate, segment.SegmentDate, segment.BegQ, segment.Decline, segment.BFactor, segment.MinDecline, ref yPos);
                        break;
                    case Projection_TypesEnum.Proj_SEDM:
                        success = ParametricFunctions.GetSEDMQt(segment.BegQ, segment.SegmentDate, plotDate, segment.Decline, segment.BFactor, ref yPos);
                        break;
                    case Projection_TypesEnum.Proj_LinTim:
                        success = ParametricFunctions.GetLinTimQt(plotDate, segment.SegmentDate, segment.BegQ, segment.Decline, ref yPos);
                        break;
                    case Projection_TypesEnum.Proj_Formula:
                        double work = 0;
                        yPos = 0;
                        success = caseEco.GetProductValue(product.CaseId, product.ScenarioId, 0,
                                                product.ProductId, product.StreamId, (int)product.StreamInterest, plotDate,
                                                CurrentUser.DefaultDate, Precedence.History, out work);
                        if (!success)
                        {
                            break;
                        }
                        yPos = work;
                        break;

                    case Projection_TypesEnum.Proj_LogCum:
                        // With no major phase product the call fails at once, skipping
                        // normalization.
                        if (majorPhaseProduct == null)
                        {
                            return false;
                        }
                        if (success)
                        {
                            success = ProductsUtil.GetLogCumVCum_calcLCPoint(product, rateCum, majorPhaseProduct.OrigUlt, ref yPos);
                        }
                        break;
                    case Projection_TypesEnum.Proj_LinCum:
                    case Projection_TypesEnum.Proj_MatBal:
                        if (majorPhaseProduct == null)
                        {
                            return false;
                        }
                        if (success)
                        {
                            success = ProductsUtil.GetLinCumVCum_calcLCPoint(product, rateCum, majorPhaseProduct.OrigUlt, ref yPos);
                        }
                        break;
                    case Projection_TypesEnum.Proj_DeckProjection:    // Deck
                        try
                        {
                            // The segment's SelectedDeckIndex replaces the deckNdx argument. An
                            // index past the list fails, a negative one searches the deck by date,
                            // and any exception is caught and counted as failure.
                            deckNdx = segment.SelectedDeckIndex;
                            if (deckNdx >= segment.DeckProjectionList.Count)
                            {
                                success = false;
                            }
                            else if (deckNdx < 0)
                            {
                                success = GetDeckIndex(segment, plotDate, ref yPos);
                            }
                            else
                            {
                                yPos = segment.DeckProjectionList[deckNdx].DeckValue;
                                success = true;
                            }
                        }
                        catch
                        {
                            success = false;
                        }
                        break;
                    case Projection_TypesEnum.Proj_ProjSched:    // schedule
                        // A negative schedule value counts as a failed evaluation.
                        yPos = GraphUtil.GetSegmentProjSched(segment, plotDate, plotDate);
                        if (yPos >= 0)
                        {
                            success = true;
                        }
                        else
                        {
                            success = false;
                        }
                        break;
                    default:
                        // For an unhandled type the error is logged and success keeps its earlier
                        // value, so yPos goes on to normalization as it was.
                        LogCl.Instance.Error(LogSubsysEnum.GUI, "DisplayProjections.GetProjectionRateRT", "typecurve not implemented in drawRTSegment.   " + product.Segments[segNdx].SegmentType.ToString(), true);
                        break;
                }
            }


            if (success)
            {
                bool slipFlag;
                // NormalizedRate replaces yPos, and a false slipFlag turns the whole call into a
                // failure.
                yPos = _graph.NormalizeRateHelper.NormalizedRate(product, yPos, plotDate, out slipFlag);
                if (!slipFlag)
                {
                    success = false;
                }
            }
            return success;
        }

        /// <summary>
        /// Returns the value of the first deck entry whose StartDate..EndDate range, inclusive at
        /// both ends, contains plotDate, so on overlaps the earlier entry wins. With no match yPos
        /// is left unchanged and the result is false.
        /// </summary>
        private bool GetDeckIndex(SegmentViewModel segment, DateTime plotDate, ref double yPos)
        {
            for (int i = 0; i < segment.DeckProjectionList.Count; i++)
            {
                DeckSegmentViewModel deckSegment = segment.DeckProjectionList[i];
                if (plotDate >= deckSegment.StartDate && plotDate <= deckSegment.EndDate)
                {
                    yPos = deckSegment.DeckValue;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Hands a finished point list to the product; a negative segment index or an empty x list
        /// does nothing. CheckForSinglePointLine runs first with yMin. Time-based projections are
        /// then added with no segment, and others with the segment at segNdx, provided the product
        /// has segments.
        /// </summary>
        private void AttachData(ref List<double> XValues, ref List<double> YValues, int segId, GraphProductViewModel product,
                bool allowGaps, int segNdx, double yMin, bool isBaseCase, int caseId, int corpQualifierIdToDraw, double opacity = 1, bool isZeroSegment = false)
        {
            if (segNdx < 0)
            {
                return;
            }
            if (XValues.Count <= 0)
            {
                return;
            }
            GraphUtil.CheckForSinglePointLine(true, ref XValues, ref YValues, yMin);
            if (product.ProjectionBasis == ProjectionBasisEnum.TimeBased)
            {
                product.AddSegmentData(_graph, product, null, XValues, YValues);
            }
            else
            {
                if (product.Segments.Any())
                {
                    product.AddSegmentData(_graph, product, product.Segments[segNdx], XValues, YValues, isZeroSegment);
                }
            }
        }

        private void AttachDeckData(List<double> XValues, List<double> YValues, int segId, GraphProductViewModel product,
            bool allowGaps, int segNdx, double yMin, bool isBaseCase, int deckCount, int corpQualifierIdToDraw = -1)
        {
            int count = XValues.Count;
        }
    }
}
