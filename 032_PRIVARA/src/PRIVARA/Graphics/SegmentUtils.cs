/*
 * Provides static helpers that keep a product's forecast segments consistent while they are edited
 * on a graph. They compute a segment's volume, seed a start rate, delete runs of segments, and
 * re-fit neighbouring segments so their rates and dates or cums join up. ResetSegments trims the
 * forecast to a major-phase end date or cum, then passes the last remaining segment to
 * AdjustTimeSegment or AdjustCumSegment. LockDown re-fits the segments around one edited segment
 * according to which handle was dragged, under the shared GraphManager.LockingSegments flag, and
 * saves the forecast on exit unless a drag is in progress. The two Validate methods check and
 * normalise schedule and deck segments and report problems through DialogService.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.Graphics.Projections;
using PRIVARA.Common.Interfaces;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Holds no state of its own. The shared state it touches is GraphManager (LockingSegments,
    /// DraggingSegment, Editor, ActiveGraph, MajorPhaseProductId) and the segment view models,
    /// which are changed in place.
    /// </summary>
    public static class SegmentUtils
    {
        /// <summary>
        /// Calculate the segment volume, set the SegmentViewModel.Volume property
        /// Thus, the volume should not be returned but should be part of the view model.
        /// However, we are having failures updating SegmentViewModel.Volume in the some code paths
        /// so we return the value.
        /// </summary>
        /// <param name="segment"></param>
        /// <param name="useTransient"></param>
        public static int CalculateTimeSegmentVolume(this SegmentViewModel segment, bool useTransient, out double vol)
        {
            // isVol gates all the work. A segment on a graph gets a volume only when its product
            // is a monthly schedule and GraphUtil classes its stream as a volume stream. A segment
            // off the graph gets one only when the forecast product type is Gas, Non_Gas or
            // Cumable_Scalar. Every other segment gets Volume 0 and the 2-digit default.
            bool isVol;
            int numDigits = 0;

            // turn off volumes if (0) it's not an on graph parametric or economic stream
            if (segment.IsSegmentOnGraph)
                isVol = (segment.GraphProduct.ProductDataType == GraphProdTypeEnum.MonthlySched) &&
                         GraphUtil.IsVolumeStream(segment.GraphProduct.ProductType, segment.GraphProduct.StreamId, segment.GraphProduct.StreamCategoryId);
            else
                isVol = segment.ForecastProduct.ProductType == PRIVARA.Common.Product_TypesEnum.Gas ||
                        segment.ForecastProduct.ProductType == PRIVARA.Common.Product_TypesEnum.Non_Gas ||
                        segment.ForecastProduct.ProductType == PRIVARA.Common.Product_TypesEnum.Cumable_Scalar;

            double vol2 = 0.0;
            if (isVol)
            {
                // unitScaleCount is read only for segments on a graph, so an off-graph segment
                // always rounds to 2 digits.
                int unitScaleCount = 0;
                if (segment.IsSegmentOnGraph)
                    unitScaleCount = segment.GraphProduct.UnitScaleCount;

                switch (segment.SegmentType)
                {
                    // Only Arps, linear-in-time and SEDM segments are integrated. Every other
                    // projection type falls to the default case and gets a volume of 0.
                    case Projection_TypesEnum.Proj_ARPS:
                    case Projection_TypesEnum.Proj_LinTim:
                    case Projection_TypesEnum.Proj_SEDM:
                        // A segment with an invalid start or end date, or a negative SegmentIndex,
                        // is given no volume rather than asking the engine about a bad range.
                        if (!GraphUtil.DateIsValid(segment.SegmentDate) ||
                                    !GraphUtil.DateIsValid(segment.SegmentEnd) ||
                                    segment.SegmentIndex < 0)
                            vol2 = 0.0;
                        else
                        {
                            bool res = false;
                            if (useTransient)
                            {
                                // With useTransient, the engine gets a list built from the
                                // product's current in-memory segments, passed by ref, and is
                                // asked with Precedence.Case. The other branch passes no list and
                                // asks with Precedence.Projection. Both query the same case,
                                // scenario, product, stream and interest over SegmentDate to
                                // SegmentEnd.
                                IList<IGraphInfo> segmentsList = segment.ForecastProduct.ForecastData.Segments.Cast<IGraphInfo>().ToList();
                                res = CaseEco.Instance.GetProductValue(segment.ForecastProduct.CaseId, segment.ForecastProduct.ScenarioId, 0,
                                            segment.ForecastProduct.ProductId, segment.ForecastProduct.StreamId, (int)segment.ForecastProduct.StreamInterest, segment.SegmentDate, segment.SegmentEnd, Precedence.Case, ref segmentsList, out vol2);
                            }
                            else
                            {
                                res = CaseEco.Instance.GetProductValue(segment.ForecastProduct.CaseId, segment.ForecastProduct.ScenarioId, 0,
                                            segment.ForecastProduct.ProductId, segment.ForecastProduct.StreamId, (int)segment.ForecastProduct.StreamInterest, segment.SegmentDate, segment.SegmentEnd, Precedence.Projection, out vol2);
                            }
                            // A failed lookup is reported as 0 rather than as whatever the out
                            // value holds.
                            if (!res)
                                vol2 = 0.0;
                        }
                        break;
                    default:
                        vol2 = 0.0;
                        break;
                }


                // Round the volume to 2 decimal places if unit scale is 0, otherwise round to 3 decimals.
                if (unitScaleCount == 0)
                    numDigits = 2;  // This is really bad - but a limitation due to using GraphUnitScaleCount everywhere instead of actual scale
                else
                    numDigits = 3;  // This is really bad - but a limitation due to using GraphUnitScaleCount everywhere instead of actual scale
                // Only a positive total is kept, rounded to numDigits places. For example,
                // 1234.5678 becomes 1234.57 when unitScaleCount is 0 and 1234.568 otherwise. Zero
                // or negative results are stored as 0.
                if (vol2 > 0)
                    segment.Volume = Math.Round(vol2, numDigits);
                else
                    segment.Volume = 0;
            }
            else
            {
                segment.Volume = 0;
                numDigits = 2;
            }

            // vol is read back from segment.Volume after it is set, so the caller gets the same
            // rounded value the view model holds. The return value is the number of decimals used.
            vol = segment.Volume;
            return numDigits;
        }

        /// <summary>
        /// Returns a temp qi used for segment creation by defaults
        /// </summary>
        /// <returns></returns>
        public static double GetTempQi(ForecastProductViewModel product)
        {
            // qi starts at 0, so a product without history goes straight to the graph-based
            // fallback below.
            double qi = 0;
            // A MaxHistoryDate equal to CurrentUser.DefaultDate is taken to mean there is no
            // history to average.
            if (product.MaxHistoryDate != PRIVARA.Common.CurrentUser.DefaultDate)
            {
                // Averages over the 500 days ending at MaxHistoryDate, passing the product's min
                // and max history dates as bounds.
                qi = GraphUtil.GetTimeAve(product, product.MaxHistoryDate.Subtract(new TimeSpan(500, 0, 0, 0)),
                                                    product.MaxHistoryDate, false, product.MaxHistoryDate, product.MinHistoryDate);
            }

            // if either of the above calcs didn't give us a sensible qi start value
            // we make our own here.
            if (qi <= 0)
            {
                // The fallback applies only when the product is a GraphProductViewModel. Any other
                // product returns the GetTimeAve result, or 0, unchanged, even when it is not
                // positive.
                var gProduct = product as GraphProductViewModel;
                if (gProduct != null)
                {
                    // Changes to create the start segment a little bit differently.
                    if (gProduct.IsYAxisLog)
                    {
                        // On a log axis the start rate is a tenth of the axis maximum, so MaxY
                        // 2000 gives qi 200. When MaxY is not positive, it uses the square root of
                        // MaxY times MinY instead.
                        if (gProduct.MaxY > 0)
                            qi = gProduct.MaxY / 10;
                        else
                            qi = Math.Sqrt(gProduct.MaxY * gProduct.MinY);
                    }
                    else
                    {
                        // On a linear axis the start rate is (scale - 1) / scale of MaxY, which is
                        // 80% for scale 5, so MaxY 1000 gives 800. Convert.ToInt32 then rounds to
                        // the nearest whole number, with ties going to even: MaxY 12.3 gives 9.84
                        // and then 10.
                        int scale = 5;
                        qi = Convert.ToInt32((((double)scale - 1) / scale) * gProduct.MaxY);
                    }
                }
            }

            return qi;
        }

        /// <summary>
        /// Deletes the segment at pivotSegmentIndex and every segment before it by calling Delete
        /// on each, highest index first. Because of the i &lt; Count test, a pivot at or past the
        /// end deletes nothing, and so does a negative pivot.
        /// </summary>
        public static void RemoveAllBefore(this ForecastProductViewModel product, int pivotSegmentIndex)
        {
            for (int i = pivotSegmentIndex; i >= 0 && i < product.Segments.Count; i--)
            {
                product.Segments[i].Delete();
            }
        }

        /// <summary>
        /// Deletes from the last segment down to pivotSegmentIndex, one segment at a time, through
        /// GraphManager.Editor in Single mode. If no editor is open, nothing is deleted. A pivot of
        /// 0 or less covers every segment.
        /// </summary>
        public static void RemoveAllSegFrom(this ForecastProductViewModel product, int pivotSegmentIndex)
        {
            for (int i = product.Segments.Count - 1; i >= pivotSegmentIndex; i--)
            {
                if (GraphManager.Editor != null)
                {
                    GraphManager.Editor.DeleteSegment(product.Segments[i], ForecastEditorViewModel.DeleteSegmentMode.Single, false);
                }
            }
        }

        /// <summary>
        /// Adjust the last segment, if necessary so the majEur subscription
        /// can match exactly the End Date, or End Cum of the last segment
        /// </summary>
        /// <param name="majEurDate"></param>
        public static bool ResetSegments(ForecastProductViewModel product, DateTime majEurDate, double majEurVal, bool suppressMessages = false)
        {
            // wasChanged reports whether any segment was deleted or the last one adjusted. The
            // guards below return false with nothing touched unless LockMajEUR is on, there is at
            // least one segment, and the basis is time or cum.
            bool wasChanged = false;

            // Only adjust if User wants to lock the forecast to the major product
            if (!(product.LockMajEUR && product.Segments.Count > 0))
                return wasChanged;

            if (!(product.ProjectionBasis == ProjectionBasisEnum.TimeBased ||
                  product.ProjectionBasis == ProjectionBasisEnum.CumBased))
                return wasChanged;

            // A time-based forecast needs a valid target date.
            if (product.ProjectionBasis == ProjectionBasisEnum.TimeBased && !GraphUtil.DateIsValid(majEurDate))
                return wasChanged;

            // A cum-based forecast needs three things: its first segment has a projection type,
            // its cum axis product is the major phase product, and the target cum is positive.
            if (product.ProjectionBasis == ProjectionBasisEnum.CumBased &&
                (product.Segments[0].SegmentType == Projection_TypesEnum.None || product.CumXProd != GraphManager.MajorPhaseProductId || majEurVal <= 0))
                return wasChanged;

            switch (product.ProjectionBasis)
            {
                case ProjectionBasisEnum.TimeBased:
                    // Scans back from the last segment over those that end after majEurDate. If
                    // one of them is a projection schedule, nothing is trimmed and the method
                    // returns false. In that case, when the schedule's end is not exactly one
                    // calendar month from majEurDate, the lock is switched off and an error naming
                    // the product is shown.
                    for (int i = product.Segments.Count - 1; i >= 0; i--)
                    {
                        if (product.Segments[i].SegmentEnd <= majEurDate)
                            break;

                        if (product.Segments[i].SegmentType == Projection_TypesEnum.Proj_ProjSched)
                        {
                            // Months are compared as Year * 12 + Month and days are ignored. An
                            // end in month 3 against a target in month 2 of the same year gives 1
                            // and keeps the lock, while a difference of 0 or 2 turns the lock off.
                            if (Math.Abs((product.Segments[i].SegmentEnd.Year * 12 + product.Segments[i].SegmentEnd.Month) - (majEurDate.Year * 12 + majEurDate.Month)) != 1)
                            {
                                product.LockMajEUR = false;
                                if (!suppressMessages)
                                    DialogService.Instance.Error(PRIVARA.Graphics.Properties.Resources.LockMajPhaseEur_Changed.Replace("%1", product.Label), "Error");
                            }
                            return wasChanged;
                        }
                    }

                    // Every segment that starts after majEurDate is deleted. Walking from the end
                    // means that if DeleteSegment removes the entry, the indices still to be
                    // visited are unaffected.
                    for (int i = product.Segments.Count - 1; i >= 0; i--)
                    {
                        if (product.Segments[i].SegmentDate > majEurDate)
                        {
                            wasChanged = true;
                            product.DeleteSegment(i);
                        }
                    }
                    // The last remaining segment is then stretched or cut so that it ends on
                    // majEurDate. The short-circuit skips AdjustTimeSegment when the segment
                    // already ends there.
                    if (product.Segments.Count > 0 &&
                        product.Segments.Last().SegmentEnd != majEurDate &&
                        AdjustTimeSegment(product, majEurDate))
                    {
                        wasChanged = true;
                    }
                    break;
                case ProjectionBasisEnum.CumBased:
                    // Cum-based trimming deletes every segment whose BegCum lies beyond majEurVal.
                    // It then re-fits the last remaining segment so that its EndCum meets
                    // majEurVal.
                    for (int si = product.Segments.Count - 1; si >= 0; si--)
                    {
                        if (product.Segments[si].BegCum > majEurVal)
                        {
                            wasChanged = true;
                            product.DeleteSegment(si);
                        }
                    }

                    if (product.Segments.Count > 0 &&
                        product.Segments[product.Segments.Count - 1].EndCum != majEurVal)
                    {
                        if (AdjustCumSegment(product, majEurVal))
                        {
                            wasChanged = true;
                        }
                    }
                    break;
            }

            return wasChanged;
        }

        /// <summary>
        /// Adjust the last segment (in a time based projecion only) if necessary so that the end date matches the majEURDate that the user wants.
        /// This is used if the user wants to lockMajEUR, but the segments never line up correctly.
        /// </summary>
        /// <param name="product"></param>
        /// <param name="majEurDate"></param>
        /// <returns></returns>
        private static bool AdjustTimeSegment(ForecastProductViewModel product, DateTime majEurDate)
        {
            // If it is cum based, there is no way we can adjust the time segments
            //  -this is a time based only function.
            if (product.ProjectionBasis == ProjectionBasisEnum.CumBased)
                return false;

            // get the segment to adjust
            SegmentViewModel s = product.Segments.LastOrDefault();

            // is there even one OK?
            if (s == null)
                return false;

            // res records whether the last segment was actually changed. It decides whether
            // indices are revalidated, earlier dates shifted and the segment saved.
            bool res = false;
            double newQf = 0.0;
            switch (s.SegmentType)
            {
                case Projection_TypesEnum.Proj_ARPS:
                    // For a parametric segment, the rate at majEurDate is evaluated from the
                    // segment's existing start rate and decline parameters. If that fails or the
                    // rate is not positive, the segment is left as it is and false is returned.
                    // Otherwise the end moves to majEurDate and EndQ takes the new rate, so the
                    // curve's shape is kept and only its length changes.
                    if (!ParametricFunctions.GetArpsQt(majEurDate, s.SegmentDate, s.BegQ,
                        s.Decline, s.BFactor, s.MinDecline, ref newQf) || newQf <= 0.0)
                        return false;
                    s.SetSegmentDates(s.SegmentDate, majEurDate);
                    s.EndQ = newQf;
                    res = true;
                    break;

                // Same pattern as Arps, using the SEDM rate function with Decline and BFactor.
                case Projection_TypesEnum.Proj_SEDM:
                    if (!ParametricFunctions.GetSEDMQt(s.BegQ, s.SegmentDate, majEurDate, s.Decline, s.BFactor,
                        ref newQf) || newQf <= 0.0)
                        return false;
                    s.SetSegmentDates(s.SegmentDate, majEurDate);
                    s.EndQ = newQf;
                    res = true;
                    break;

                // Same again for a linear-in-time segment, which uses only BegQ and Decline.
                case Projection_TypesEnum.Proj_LinTim:
                    if (!ParametricFunctions.GetLinTimQt(majEurDate, s.SegmentDate, s.BegQ, s.Decline, ref newQf) || newQf <= 0.0)
                        return false;

                    s.SetSegmentDates(s.SegmentDate, majEurDate);
                    s.EndQ = newQf;
                    res = true;
                    break;

                case Projection_TypesEnum.Proj_ProjSched:
                    // A schedule segment is only shortened, never lengthened. If it already ends
                    // on or before majEurDate, nothing changes and res stays false.
                    if (s.SegmentEnd > majEurDate)
                    {
                        // When majEurDate falls within one month of the start, the segment is cut
                        // to one month, flattened so that EndQ equals BegQ, and its scheduled
                        // points are cleared.
                        if (s.SegmentDate.AddMonths(1) >= majEurDate)
                        {
                            s.SetEndDate(s.SegmentDate.AddMonths(1));
                            s.EndQ = s.BegQ;
                            s.ScheduledSegmentList.Clear();
                            res = true;
                        }

                        if (!res)
                        {
                            // When it falls within two months, the segment keeps two months, EndQ
                            // takes the first scheduled value if there is one, and the list is
                            // cleared.
                            if (s.SegmentDate.AddMonths(2) >= majEurDate)
                            {
                                s.SetEndDate(s.SegmentDate.AddMonths(2));
                                if (s.ScheduledSegmentList.Count > 0)
                                {
                                    s.EndQ = s.ScheduledSegmentList[0].ProductValue;
                                }
                                s.ScheduledSegmentList.Clear();
                                res = true;
                            }
                        }

                        // Otherwise, trailing scheduled points are removed while each point's
                        // month (ProductDate plus one month) reaches majEurDate. Because the loop
                        // runs backward, OverheadSegmentProd ends up holding the value of the
                        // earliest removed point, or 0 if no point was removed.
                        if (!res)
                        {
                            double OverheadSegmentProd = 0.0;
                            for (int i = s.ScheduledSegmentList.Count - 1; i >= 0; i--)
                            {
                                if (s.ScheduledSegmentList[i].ProductDate.AddMonths(1) < majEurDate)
                                    break;

                                OverheadSegmentProd = s.ScheduledSegmentList[i].ProductValue;

                                s.ScheduledSegmentList.RemoveAt(i);
                                res = true;
                            }
                            // If points remain, the segment ends one month after the last
                            // remaining point and EndQ becomes that saved value. If none remain,
                            // it shrinks to a flat one-month segment.
                            if (s.ScheduledSegmentList.Count > 0)
                            {
                                DateTime newSegEndDate =
                                    s.ScheduledSegmentList[s.ScheduledSegmentList.Count - 1].ProductDate.AddMonths(1);
                                s.SetSegmentDates(s.SegmentDate, newSegEndDate);
                                s.EndQ = OverheadSegmentProd;
                                res = true;
                            }
                            else
                            {
                                s.SetSegmentDates(s.SegmentDate, s.SegmentDate.AddMonths(1));
                                s.EndQ = s.BegQ;
                                res = true;
                            }
                        }
                    }
                    break;

                // Formula and material-balance segments, like None and any unlisted type, are left
                // unchanged with res false.
                case Projection_TypesEnum.Proj_Formula:
                    break;
                case Projection_TypesEnum.Proj_MatBal:
                    break;

                case Projection_TypesEnum.Proj_DeckProjection:
                    res = true;
                    // dTemp is the target's distance from the segment start in months, using the
                    // fixed day count per month. It may be fractional or negative.
                    double dTemp = (majEurDate - s.SegmentDate).TotalDays / GlobalConst.DAYS_PER_MONTH;
                    DateTime tempNow;

                    // A target on or before the start empties the deck entries.
                    if (dTemp <= 0)
                    {
                        if (s.DeckProjectionList != null && s.DeckProjectionList.Any())
                        {
                            s.DeckProjectionList.Clear();
                        }
                    }
                    else
                    {
                        if (s.DeckProjectionList != null && s.DeckProjectionList.Any())
                        {
                            int counter = 0;
                            // MonthOffset values are cumulative month steps, and counter adds them
                            // up to find the first entry whose end passes majEurDate. That entry's
                            // offset is shifted by the gap, rounded up when the gap is positive
                            // and down when negative, and all later entries are dropped. For
                            // offsets 4, 4, 4 and dTemp 10.0, counter reaches 12 at the third
                            // entry, the gap is -2, and the offsets become 4, 4, 2.
                            for (int i = 0; i < s.DeckProjectionList.Count; i++)
                            {
                                counter += s.DeckProjectionList[i].MonthOffset;
                                int adjustMonths = 0;

                                if (majEurDate < s.SegmentDate.AddMonths(counter))
                                {
                                    if (dTemp - counter > 0)
                                        adjustMonths = (int)Math.Ceiling(dTemp - counter);
                                    else
                                        adjustMonths = (int)Math.Floor(dTemp - counter);

                                    s.DeckProjectionList[i].MonthOffset += adjustMonths;

                                    int count2 = s.DeckProjectionList.Count;
                                    if (i == count2 - 1)
                                        break;

                                    for (int j = count2 - 1; j > i; j--)
                                    {
                                        s.DeckProjectionList.RemoveAt(j);
                                    }
                                    break;
                                }
                                else if (majEurDate > s.SegmentDate.AddDays(counter) && i == s.DeckProjectionList.Count - 1)
                                {
                                    // On the last entry, when the target was not before its end
                                    // and the else-if test holds, the offset grows by the gap
                                    // rounded up, extending the deck toward the target.
                                    adjustMonths = (int)Math.Ceiling(dTemp - counter);
                                    s.DeckProjectionList[i].MonthOffset += adjustMonths;
                                }
                            }
                        }
                    }
                    // The end is then snapped: an end later than the first day of its month moves
                    // to the first day of the next month, so it lands on a month boundary.
                    tempNow = new DateTime(s.SegmentEnd.Year, s.SegmentEnd.Month, 1);

                    if (s.SegmentEnd > tempNow)
                    {
                        s.SetSegmentDates(s.SegmentDate, tempNow.AddMonths(1));
                    }

                    break;

                case Projection_TypesEnum.None:
                    break;

                default:
                    break;
            }

            // After a change, the product's segment indices are revalidated and earlier segments'
            // dates are shifted to fit. The segment is then saved to all graphs if it is dirty.
            if (res)
            {
                s.ForecastProduct.ValidateSegmentIndices(false);
                s.ShiftPriorSegmentDates();
                if (s.IsDirty)
                    s.Save(SegmentViewModel.SaveOptions.AllGraphs, true);
            }

            // Only the early exits above report false. Reaching this point reports true even when
            // res stayed false, and ResetSegments counts that as a change.
            return true;
        }

        private static bool AdjustCumSegment(ForecastProductViewModel product, double majEurVal)
        {
            bool retRes = false;

            // Works on the last segment. ResetSegments only calls this when at least one segment
            // is present.
            int ndx = product.Segments.Count - 1;
            SegmentViewModel s = product.Segments[ndx];

            double Dt;
            double Qf;
            switch (s.SegmentType)
            {
                case Projection_TypesEnum.Proj_LinCum:
                    // The slope is recomputed over the new cum span while both rates are kept, so
                    // Qf comes out equal to EndQ. Example: BegQ 100, EndQ 50, BegCum 0 and
                    // majEurVal 1000 give Dt -0.05 per unit of cum and Qf 50, and the segment now
                    // ends at cum 1000.
                    Dt = (s.EndQ - s.BegQ) / (majEurVal - s.BegCum);
                    Qf = s.BegQ + Dt * (majEurVal - s.BegCum);
                    break;
                case Projection_TypesEnum.Proj_LogCum:
                    // Same idea in log10 space. Dt is the change in log10 rate per unit of cum,
                    // and Qf is 10 raised to the interpolated log, which again reproduces EndQ.
                    // For BegQ 100, EndQ 10 and a cum span of 500, Dt is -0.002.
                    Dt = (Math.Log10(s.EndQ) - Math.Log10(s.BegQ)) / (majEurVal - s.BegCum);
                    Qf = Math.Pow(10.0, Math.Log10(s.BegQ) + Dt * (majEurVal - s.BegCum));
                    break;
                default:
                    return retRes;
            }

            // A non-positive end rate is replaced by a tiny positive one. EndCum is then moved to
            // where the linear slope reaches that rate, instead of to majEurVal.
            if (Qf <= 0)
            {
                Qf = 1e-6;
                s.EndCum = s.BegCum + (Qf - s.BegQ) / Dt;
            }
            else
            {
                s.EndCum = majEurVal;
            }

            s.EndQ = Qf;
            s.Decline = Dt;
            // Writes the edited segment back into its slot in the product's list.
            product.Segments[ndx] = s;

            retRes = true;

            return retRes;
        }

        public static bool AutoCalculateSegmentFields(this SegmentViewModel segment,
            AutoCalculateType field1,
            AutoCalculateType field2,
            ref double volume,
            out SegmentVolumeUtil.ForceVolResults result)
        {
            // result starts as Success so that it is defined on the null-segment exit, which
            // returns false.
            result = SegmentVolumeUtil.ForceVolResults.Success;

            if (segment == null)
                return false;

            ForecastProductViewModel product = segment.ForecastProduct;

            // Delegates to SegmentVolumeUtil.ForceVolume as an isolated-segment volume, using the
            // segment's own dates, rates and decline parameters and the product's
            // ProjHasPrecedence. volume is passed by ref, so the caller sees any value ForceVolume
            // writes. field1 and field2 are passed through unchanged.
            result = SegmentVolumeUtil.ForceVolume(segment, field1, field2, SegmentVolumeUtil.VolumeTypeEnum.IsolatedSegmentVol,
                                                         ref volume,
                                                         PRIVARA.Common.CurrentUser.DefaultDate,
                                                         segment.SegmentType,
                                                         segment.SegmentDate, segment.SegmentEnd,
                                                         segment.BegQ, segment.EndQ, segment.Decline, segment.MinDecline, segment.BFactor,
                                                         true, product.ProjHasPrecedence);

            // Any result other than Success is reported as false, with the detail left in result.
            if (result == SegmentVolumeUtil.ForceVolResults.Success)
                return true;
            return false;
        }

        public static bool LockDown(ForecastProductViewModel product, HotEventTypeEnum whichPnt, int loadedSegment)
        {
            try
            {
                // LockingSegments is set for the whole call and cleared in finally, which also
                // covers every early return.
                GraphManager.LockingSegments = true;

                // Only the left, middle and right projection handles are processed. Any other
                // event, a missing product, an out-of-range index, or a basis other than time or
                // cum returns false, and still goes through the finally block.
                if (whichPnt != HotEventTypeEnum.LeftProjectionPt &&
                    whichPnt != HotEventTypeEnum.MidProjectionPt &&
                    whichPnt != HotEventTypeEnum.RightProjectionPt)
                    return false;

                if (product == null || loadedSegment < 0 || loadedSegment >= product.Segments.Count)
                    return false;

                SegmentViewModel newSeg = product.Segments[loadedSegment];

                if (product.ProjectionBasis != ProjectionBasisEnum.CumBased &&
                    product.ProjectionBasis != ProjectionBasisEnum.TimeBased)
                    return false;

                switch (whichPnt)
                {
                    case HotEventTypeEnum.LeftProjectionPt:
                        // Left handle: the previous segment is re-fitted to end at this segment's
                        // start rate. This happens only when this is not the first segment, the
                        // two rates differ by more than 1e-12, and neither rate is zero.
                        if (loadedSegment != 0 &&
                                                         Utils.NumberNotEquals(newSeg.BegQ, product.Segments[loadedSegment - 1].EndQ, 1e-12) &&
                                                         Utils.NumberNotEquals(newSeg.BegQ, 0, 1e-12) &&
                                                         Utils.NumberNotEquals(product.Segments[loadedSegment - 1].EndQ, 0, 1e-12))
                        {
                            SegmentViewModel seg = product.Segments[loadedSegment - 1];

                            switch (seg.SegmentType)
                            {
                                // For SEDM, the end rate is set and Decline is re-solved as tau
                                // for the existing dates and BFactor. If solving fails, the old
                                // Decline stays alongside the new EndQ.
                                case Projection_TypesEnum.Proj_SEDM:
                                    double tau = seg.Decline;

                                    seg.EndQ = newSeg.BegQ;

                                    //Labda fixed values
                                    if (ParametricFunctions.GetSEDMTau(seg.BegQ,
                                                                            seg.EndQ,
                                                                            seg.SegmentDate,
                                                                            seg.SegmentEnd,
                                                                            seg.BFactor, ref tau))
                                        seg.Decline = tau;

                                    break;
                                // Arps and linear-in-time do the same: they set the new EndQ and
                                // re-solve Decline over the unchanged dates, keeping the result
                                // only if the solver succeeds.
                                case Projection_TypesEnum.Proj_ARPS:
                                    double testDecline = seg.Decline;

                                    seg.EndQ = newSeg.BegQ;

                                    if (ParametricFunctions.GetArpsDi(seg.SegmentEnd,
                                                                        seg.SegmentDate,
                                                                        seg.BegQ,
                                                                        seg.EndQ,
                                                                        seg.BFactor,
                                                                        seg.MinDecline, ref testDecline))
                                        seg.Decline = testDecline;

                                    break;
                                case Projection_TypesEnum.Proj_LinTim:
                                    seg.EndQ = newSeg.BegQ;
                                    testDecline = seg.Decline;

                                    //Calculate decline for the new segment with the changed beginning
                                    if (ParametricFunctions.GetLinTimDi(seg.SegmentEnd,
                                                                        seg.SegmentDate,
                                                                        seg.BegQ,
                                                                        seg.EndQ, ref testDecline))
                                        seg.Decline = testDecline;
                                    break;
                                // Schedule and deck segments are shifted vertically to meet the
                                // new rate rather than re-solved, and a schedule's Decline is set
                                // to 0.
                                case Projection_TypesEnum.Proj_ProjSched:
                                    seg.Decline = 0;
                                    GraphUtil.VertShiftProjSched(newSeg.BegQ, seg, true);
                                    break;
                                case Projection_TypesEnum.Proj_DeckProjection:
                                    GraphUtil.VertShiftDeckSeg(newSeg.BegQ, seg, true);
                                    break;
                                // Any other type, including the cum-based ones, only has EndQ
                                // copied over, and only when its guards hold.
                                default:
                                    if (!Utils.NumberEqualsZero(seg.EndCum) &&
                                         !Utils.NumberEquals(seg.EndQ, newSeg.BegQ, 1e-12) &&
                                         !Utils.NumberEqualsZero(seg.BegQ) &&
                                         !Utils.NumberEqualsZero(newSeg.EndQ))
                                        seg.EndQ = newSeg.BegQ;
                                    break;
                            }

                            product.Segments[loadedSegment - 1] = seg;
                        }
                        break;
                    case HotEventTypeEnum.MidProjectionPt:
                        double newQi = 0;
                        // Middle handle, backward pass: working from the edited segment toward the
                        // first, each earlier segment whose EndQ does not exactly equal the next
                        // one's BegQ takes that rate as its EndQ. Its start rate is then
                        // back-solved from its existing decline and dates, so the edit ripples
                        // back through the chain.
                        for (int i = loadedSegment; i >= 1; i--)
                        {
                            SegmentViewModel prevSeg = product.Segments[i - 1];

                            if (product.Segments[i].BegQ != product.Segments[i - 1].EndQ)
                            {
                                switch (prevSeg.SegmentType)
                                {
                                    case Projection_TypesEnum.Proj_SEDM:
                                        prevSeg.EndQ = product.Segments[i].BegQ;
                                        newQi = prevSeg.BegQ;

                                        if (ParametricFunctions.GetSEDMQi(prevSeg.EndQ,
                                                                        prevSeg.SegmentDate,
                                                                        prevSeg.SegmentEnd,
                                                                        prevSeg.Decline,
                                                                        prevSeg.BFactor, ref newQi))
                                            prevSeg.BegQ = newQi;
                                        break;
                                    case Projection_TypesEnum.Proj_ARPS:
                                        prevSeg.EndQ = product.Segments[i].BegQ;
                                        newQi = prevSeg.BegQ;

                                        if (ParametricFunctions.GetArpsQi(prevSeg.SegmentDate,
                                                                            prevSeg.SegmentEnd,
                                                                            prevSeg.EndQ,
                                                                            prevSeg.BFactor,
                                                                            prevSeg.Decline,
                                                                            prevSeg.MinDecline, ref newQi))
                                            prevSeg.BegQ = newQi;
                                        break;
                                    case Projection_TypesEnum.Proj_ProjSched:
                                        GraphUtil.VertShiftProjSched(product.Segments[i].BegQ, prevSeg, true);
                                        break;
                                    case Projection_TypesEnum.Proj_LinTim:
                                        prevSeg.EndQ = product.Segments[i].BegQ;
                                        newQi = prevSeg.BegQ;

                                        // A zero end rate is passed to the solver as 1e-15, so the
                                        // linear back-solve never receives exactly 0.
                                        double tempendQSuppl = Utils.NumberEqualsZero(prevSeg.EndQ) ? 1e-15 : prevSeg.EndQ;

                                        if (ParametricFunctions.GetLinTimQi(prevSeg.SegmentEnd,
                                                                            prevSeg.SegmentDate,
                                                                            tempendQSuppl,
                                                                            prevSeg.Decline, ref newQi))
                                            prevSeg.BegQ = newQi;
                                        break;
                                    case Projection_TypesEnum.Proj_DeckProjection:
                                        GraphUtil.VertShiftDeckSeg(product.Segments[i].BegQ, prevSeg, true);
                                        break;
                                    // Cum-based segments are re-fitted only when their guards
                                    // hold. The start rate is solved from the end rate, the cum
                                    // span and Decline.
                                    case Projection_TypesEnum.Proj_LinCum:
                                        if (!Utils.NumberEqualsZero(prevSeg.EndCum) &&
                                        !Utils.NumberEquals(prevSeg.BegQ, newSeg.EndQ, 1e-12) &&
                                        !Utils.NumberEqualsZero(prevSeg.BegQ) &&
                                        !Utils.NumberEqualsZero(newSeg.EndQ))
                                        {
                                            prevSeg.EndQ = newSeg.BegQ;
                                            if (ParametricFunctions.GetLinCumQi(prevSeg.BegCum, prevSeg.EndCum, prevSeg.EndQ, prevSeg.Decline, ref newQi))
                                                prevSeg.BegQ = newQi;
                                        }
                                        break;
                                    case Projection_TypesEnum.Proj_LogCum:
                                        if (!Utils.NumberEqualsZero(prevSeg.EndCum) &&
                                        !Utils.NumberEquals(prevSeg.BegQ, newSeg.EndQ, 1e-12) &&
                                        !Utils.NumberEqualsZero(prevSeg.BegQ) &&
                                        !Utils.NumberEqualsZero(newSeg.EndQ))
                                        {
                                            prevSeg.EndQ = newSeg.BegQ;
                                            if (ParametricFunctions.GetLogCumQi(prevSeg.BegCum, prevSeg.EndCum, prevSeg.EndQ, prevSeg.Decline, ref newQi))
                                                prevSeg.BegQ = newQi;
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                            // The earlier segment is written back whether or not it was changed.
                            product.Segments[i - 1] = prevSeg;
                        }

                        // Forward pass: from the edited segment to the end, each following segment
                        // is made to start at the previous segment's EndQ. Its end rate is then
                        // recomputed from its own decline, so the edit ripples forward.
                        for (int i = loadedSegment; i < product.Segments.Count - 1; i++)
                        {
                            SegmentViewModel currSeg = product.Segments[i + 1];
                            if (currSeg.BegQ != product.Segments[i].EndQ)
                            {
                                double newQf = 0;

                                switch (currSeg.SegmentType)
                                {
                                    case Projection_TypesEnum.Proj_SEDM:
                                        currSeg.BegQ = product.Segments[i].EndQ;

                                        if (ParametricFunctions.GetSEDMQt(currSeg.BegQ,
                                                                            currSeg.SegmentDate,
                                                                            currSeg.SegmentEnd,
                                                                            currSeg.Decline,
                                                                            currSeg.BFactor, ref newQf))
                                            currSeg.EndQ = newQf;
                                        break;
                                    case Projection_TypesEnum.Proj_ARPS:
                                        currSeg.BegQ = product.Segments[i].EndQ;

                                        ParametricFunctions.GetArpsQt(currSeg.SegmentEnd,
                                                                            currSeg.SegmentDate,
                                                                            currSeg.BegQ,
                                                                            currSeg.Decline,
                                                                            currSeg.BFactor,
                                                                            currSeg.MinDecline, ref newQf);
                                        currSeg.EndQ = newQf;

                                        break;
                                    case Projection_TypesEnum.Proj_LinTim:
                                        currSeg.BegQ = product.Segments[i].EndQ;
                                        newQf = currSeg.EndQ;
                                        double tempendQ = Utils.NumberEqualsZero(currSeg.BegQ) ? 1e-15 : currSeg.BegQ;

                                        if (ParametricFunctions.GetLinTimQt(currSeg.SegmentEnd,
                                                                                currSeg.SegmentDate,
                                                                                tempendQ,
                                                                                currSeg.Decline, ref newQf))
                                        {
                                            // A negative end rate means the line would cross zero
                                            // before SegmentEnd. The segment is instead cut where
                                            // the rate reaches zero: EndQ becomes 0 and the end is
                                            // placed the number of years after the start returned
                                            // by GetLinTimYears. If that cannot be solved, the
                                            // method returns false and later segments are left
                                            // unadjusted.
                                            if (newQf < 0)
                                            {
                                                //сalculating end of curve when endQ is equal to zero
                                                double newEnd = 0;
                                                if (currSeg.BegQ <= 0
                                                    || !ParametricFunctions.GetLinTimYears(tempendQ, currSeg.EndQ, currSeg.Decline, ref newEnd)
                                                    || newEnd <= 0)
                                                    return false;

                                                currSeg.EndQ = 0;
                                                currSeg.SetSegmentDates(currSeg.SegmentDate, currSeg.SegmentDate.AddDays(newEnd * GlobalConst.DAYS_PER_YEAR));
                                            }
                                            else
                                            {
                                                currSeg.EndQ = newQf;
                                            }
                                        }
                                        break;
                                    case Projection_TypesEnum.Proj_ProjSched:
                                        GraphUtil.VertShiftProjSched(product.Segments[i].EndQ, currSeg);
                                        break;
                                    case Projection_TypesEnum.Proj_DeckProjection:
                                        GraphUtil.VertShiftDeckSeg(product.Segments[i].EndQ, currSeg, false);
                                        break;
                                    case Projection_TypesEnum.Proj_LinCum:
                                        if (!Utils.NumberEqualsZero(currSeg.EndCum) &&
                                        !Utils.NumberEquals(currSeg.BegQ, product.Segments[i].EndQ, 1e-12) &&
                                        !Utils.NumberEqualsZero(currSeg.BegQ) &&
                                        !Utils.NumberEqualsZero(product.Segments[i].EndQ))
                                        {
                                            // force the BegQ to equal the EndQ of the previous segment
                                            if (ParametricFunctions.GetLinCumQf(product.Segments[i].EndQ, currSeg.BegCum, currSeg.EndCum, currSeg.Decline, ref newQf) && newQf > 0)
                                            {
                                                currSeg.BegQ = product.Segments[i].EndQ;
                                                currSeg.EndQ = newQf;
                                            }
                                            else
                                            {
                                                // When no positive end rate results, the segment is
                                                // cut at the cum where its rate falls to 1e-18, with
                                                // EndQ 0. A failed solve, or an end not past BegCum,
                                                // returns false.
                                                currSeg.BegQ = product.Segments[i].EndQ;
                                                double newQendCum = currSeg.EndCum;

                                                if (currSeg.BegQ <= 0
                                                    || !ParametricFunctions.GetLinCumEndCum(currSeg.BegQ, 1E-18,
                                                                                            currSeg.BegCum, currSeg.Decline,
                                                                                            ref newQendCum) || newQendCum <= currSeg.BegCum)
                                                    return false;

                                                currSeg.EndQ = 0;
                                                currSeg.SetSegmentCums(currSeg.BegCum, newQendCum);
                                            }
                                        }
                                        break;
                                    case Projection_TypesEnum.Proj_LogCum:
                                        if (!Utils.NumberEqualsZero(currSeg.EndCum) &&
                                        !Utils.NumberEquals(currSeg.BegQ, product.Segments[i].EndQ, 1e-12) &&
                                        !Utils.NumberEqualsZero(currSeg.BegQ) &&
                                        !Utils.NumberEqualsZero(product.Segments[i].EndQ))
                                        {
                                            // force the BegQ to equal the EndQ of the previous segment
                                            double newEndQLog = product.Segments[i].EndQ;
                                            // The log-cum case tries the same forward solve first.
                                            // If that fails, it fixes the end rate at 1e-10 and
                                            // back-solves the start rate over the unchanged cum
                                            // span, so BegQ need not then equal the previous EndQ.
                                            // If that also fails, the method returns false.
                                            if (ParametricFunctions.GetLogCumQf(newEndQLog, currSeg.BegCum, currSeg.EndCum, currSeg.Decline, ref newQf) && newQf > 0)
                                            {
                                                currSeg.BegQ = product.Segments[i].EndQ;
                                                currSeg.EndQ = newQf;
                                            }
                                            else
                                            {
                                                double newQfLog = 1e-10;
                                                double newQiLog = newEndQLog;
                                                if (ParametricFunctions.GetLogCumQi(currSeg.BegCum, currSeg.EndCum, newQfLog, currSeg.Decline, ref newQiLog))
                                                {
                                                    currSeg.BegQ = newQiLog;
                                                    currSeg.EndQ = newQfLog;
                                                }
                                                else
                                                {
                                                    return false;
                                                }
                                            }
                                        }
                                        break;
                                }


                                product.Segments[i + 1] = currSeg;
                            }
                        }
                        break;
                    case HotEventTypeEnum.RightProjectionPt:
                        // Right handle: only the next segment is touched, and it is made to start
                        // at this segment's EndQ. This happens only when both of its dates are set
                        // (not DefaultDate), both rates are non-zero, and the rates differ.
                        if (loadedSegment < product.Segments.Count - 1)
                        {
                            int currSeg = loadedSegment + 1;

                            switch (product.Segments[currSeg].SegmentType)
                            {
                                case Projection_TypesEnum.Proj_ARPS:
                                case Projection_TypesEnum.Proj_LinTim:
                                case Projection_TypesEnum.Proj_ProjSched:
                                case Projection_TypesEnum.Proj_SEDM:
                                case Projection_TypesEnum.Proj_DeckProjection:
                                    if (product.Segments[currSeg].SegmentDate != PRIVARA.Common.CurrentUser.DefaultDate
                                        && product.Segments[currSeg].SegmentEnd != PRIVARA.Common.CurrentUser.DefaultDate)
                                    {
                                        if (product.Segments[currSeg].BegQ != 0 &&
                                            newSeg.EndQ != 0 &&
                                            product.Segments[currSeg].BegQ != newSeg.EndQ)
                                        {
                                            // As with the left handle, the decline is re-solved
                                            // for the unchanged dates and end rate, while schedule
                                            // and deck segments are shifted vertically. Cum types
                                            // are left alone in this inner switch.
                                            SegmentViewModel correctingSeg = product.Segments[currSeg];
                                            switch (product.Segments[currSeg].SegmentType)
                                            {
                                                case Projection_TypesEnum.Proj_SEDM:
                                                    double unusedValue = correctingSeg.Decline;
                                                    correctingSeg.BegQ = newSeg.EndQ;
                                                    //Labda fixed values
                                                    if (ParametricFunctions.GetSEDMTau(correctingSeg.BegQ,
                                                                                    correctingSeg.EndQ,
                                                                                    correctingSeg.SegmentDate,
                                                                                    correctingSeg.SegmentEnd,
                                                                                    correctingSeg.BFactor, ref unusedValue))
                                                        correctingSeg.Decline = unusedValue;
                                                    break;
                                                case Projection_TypesEnum.Proj_ARPS:
                                                    double tempcSegDecline = correctingSeg.Decline;

                                                    correctingSeg.BegQ = newSeg.EndQ;
                                                    if (ParametricFunctions.GetArpsDi(correctingSeg.SegmentEnd,
                                                                                        correctingSeg.SegmentDate,
                                                                                        correctingSeg.BegQ,
                                                                                        correctingSeg.EndQ,
                                                                                        correctingSeg.BFactor,
                                                                                        correctingSeg.MinDecline, ref tempcSegDecline))
                                                        correctingSeg.Decline = tempcSegDecline;

                                                    break;
                                                case Projection_TypesEnum.Proj_LinTim:
                                                    //Calculate Decline for the new segment with the changed Beginning
                                                    correctingSeg.BegQ = newSeg.EndQ;
                                                    double tempcSegDecline2 = correctingSeg.Decline;
                                                    if (ParametricFunctions.GetLinTimDi(correctingSeg.SegmentEnd,
                                                                                        correctingSeg.SegmentDate,
                                                                                        correctingSeg.BegQ,
                                                                                        correctingSeg.EndQ, ref tempcSegDecline2))
                                                        correctingSeg.Decline = tempcSegDecline2;
                                                    break;
                                                case Projection_TypesEnum.Proj_ProjSched:
                                                    correctingSeg.Decline = 0;
                                                    GraphUtil.VertShiftProjSched(newSeg.EndQ, correctingSeg);
                                                    break;
                                                case Projection_TypesEnum.Proj_DeckProjection:
                                                    GraphUtil.VertShiftDeckSeg(newSeg.EndQ, correctingSeg);
                                                    break;
                                                case Projection_TypesEnum.Proj_LinCum:
                                                    break;
                                                case Projection_TypesEnum.Proj_LogCum:
                                                    break;
                                            }

                                            product.Segments[currSeg] = correctingSeg;
                                        }
                                    }
                                    break;

                                // Other segment types, the cum-based ones among them, just have
                                // BegQ set. This requires a non-zero EndCum and two non-zero rates
                                // that differ by more than 1e-12.
                                default:
                                    if (!Utils.NumberEqualsZero(product.Segments[currSeg].EndCum)
                                        && !Utils.NumberEquals(product.Segments[currSeg].BegQ, newSeg.EndQ, 1e-12)
                                        && !Utils.NumberEqualsZero(product.Segments[currSeg].BegQ)
                                        && !Utils.NumberEqualsZero(newSeg.EndQ))
                                    {
                                        SegmentViewModel segToUpdate = product.Segments[currSeg];
                                        segToUpdate.BegQ = newSeg.EndQ;
                                        product.Segments[currSeg] = segToUpdate;
                                    }
                                    break;
                            }
                        }
                        break;

                    default:
                        break;
                }

                // Reaching this point means the handle was processed. An early false from the
                // middle pass can leave part of the chain already changed.
                return true;
            }
            finally
            {

                // The forecast is saved on every exit, including exceptions, unless
                // GraphManager.DraggingSegment is set or product is null.
                if (!GraphManager.DraggingSegment && product != null)
                    product.SaveForecastData(true);
                GraphManager.LockingSegments = false;
            }
        }

        public static void SegShiftCumBased(GraphProductViewModel product, int segNdx, double startCum, double endCum)
        {
            // maxCum is the OrigUlt of the linked cum-axis product, when one exists. It is used as
            // the end of open-ended segments, which are marked by an EndCum of -1.
            double maxCum = 0;

            if (product.CumXProd > -1)
            {
                ForecastProductViewModel prod = GraphManager.GetCumXForecastData(product);
                if (prod != null)
                    maxCum = prod.OrigUlt;
            }

            int lastNdx = product.Segments.Count - 1;

            // Nothing happens unless the product is cum-based and the moved segment's endCum is
            // positive.
            if (product.ProjectionBasis != ProjectionBasisEnum.CumBased)
                return;

            if (endCum <= 0)
                return;

            if (segNdx > 0)
            {
                // Segments before segNdx are slid so that each ends where the next one begins,
                // keeping their cum length. Example: if the moved segment now starts at 600, a
                // previous segment spanning 0 to 500 becomes 100 to 600, and the segment before
                // that is then aligned to end at 100.
                for (int i = segNdx - 1; i >= 0; i--)
                {
                    var seg = product.Segments[i];
                    double len = product.Segments[i].EndCum - product.Segments[i].BegCum;
                    if (Utils.NumberNotEquals(seg.EndCum, startCum))
                    {
                        seg.EndCum = startCum;

                        seg.BegCum = seg.EndCum - len;
                        GraphUtil.ProjSchedDateShift(seg);
                    }
                    startCum = seg.BegCum;
                }
            }

            if (segNdx < lastNdx)
            {
                // Segments after segNdx are slid to begin one unit after the previous end, keeping
                // their length. Example: with endCum 1000, a next segment spanning 1200 to 1500
                // becomes 1001 to 1301, and the following one starts at 1302. An EndCum of -1 is
                // measured up to maxCum and, once shifted, gets a concrete EndCum.
                for (int i = segNdx + 1; i <= lastNdx; i++)
                {
                    var seg = product.Segments[i];
                    double mCum;
                    if (Utils.NumberEquals(seg.EndCum, -1))
                    {
                        mCum = maxCum;
                    }
                    else
                    {
                        mCum = product.Segments[i].EndCum;
                    }

                    double len = mCum - product.Segments[i].BegCum;
                    if (Utils.NumberNotEquals(seg.BegCum, endCum + 1))
                    {
                        seg.BegCum = endCum + 1;
                        seg.EndCum = seg.BegCum + len;
                        GraphUtil.ProjSchedDateShift(seg);
                    }
                    endCum = seg.BegCum + len;
                }
            }

            if (segNdx > 0)
            {
                // If earlier segments were slid below zero, leading segments whose EndCum is at or
                // below zero are deleted; the -1 open-ended marker is excluded. Any remaining
                // negative BegCum values are then clamped to 0.
                while (product.Segments.Count > 0
                        && (Utils.NumberNotEquals(product.Segments[0].EndCum, -1) && product.Segments[0].EndCum <= 0))
                {
                    segNdx--;
                    product.Segments[0].Delete();
                    lastNdx = product.Segments.Count - 1;
                }

                for (int i = 0; i <= lastNdx; i++)
                {
                    if (i >= product.Segments.Count)
                        break;
                    var seg = product.Segments[i];

                    if (seg.BegCum < 0)
                        seg.BegCum = 0;
                }
            }
        }

        /// <summary>
        /// Return Segment Label using different types of segments.
        /// </summary>
        /// <param name="typeCurve">Type of curve</param>
        /// <param name="prodType">Type of the graph product</param>
        /// <param name="isReferenceCurve">Whether the segment is a reference forecast</param>
        /// <returns></returns>
        public static string GetSegmentLabel(Projection_TypesEnum typeCurve, GraphProdTypeEnum prodType, bool isReferenceCurve)
        {
            string label = string.Empty;

            // Cum products always get the cum title and reference curves get the reference title.
            // Every other segment gets the name of its projection type.
            if (prodType == GraphProdTypeEnum.Cum)
            {
                label = PRIVARA.Graphics.Properties.Resources.Cum_Val_WindowTitle;
                return label;
            }

            if (isReferenceCurve)
            {
                label += PRIVARA.Graphics.Properties.Resources.ArpsWindowTitle_Reference;
            }
            else
            {
                label = GraphUtil.TypecurveToString(typeCurve);
            }

            return label;
        }

        /// <summary>
        /// Initializes the beginning Qt for a new segment
        /// </summary>
        /// <param name="newSegment"></param>
        public static void InitializeBegQ(SegmentViewModel newSegment)
        {
            // Default value is 1000, but let us find historical or extrapolated Qt

            newSegment.Segment.Q_Beg = 1000;

            // The default of 1000 above is kept only when the product is not a
            // GraphProductViewModel. Otherwise GetTempQi replaces it at once.
            var product = newSegment.ForecastProduct as GraphProductViewModel;
            if (product == null)
                return;

            // First set it nice and safe with the historical/forecast stuff 
            newSegment.Segment.Q_Beg = GetTempQi(product);

            // Beyond the GetTempQi estimate, the rate is refined only when the active graph holds
            // this exact segment in one of its products.
            if (GraphManager.ActiveGraph == null
                || !GraphManager.ActiveGraph.Products.Any(p => p.Segments.Any(s => s == newSegment)))
                return;

            // in a mixed product project graph the min history may extend past the
            // segment we are about to create so get the last value of those maxes
            // in each case.
            if (GraphUtil.DateIsValid(product.MaxHistoryDate))
            {
                double tempQbegin;
                // With a valid MaxHistoryDate, the engine is asked for the product value starting
                // one second before MaxHistoryDate, with DefaultDate as the end argument and
                // Precedence.Case. On success that value replaces the estimate; otherwise the
                // estimate stays.
                if (CaseEco.Instance.GetProductValue(product.CaseId,
                                                                product.ScenarioId,
                                                                0,
                                                                product.ProductId,
                                                                product.StreamId,
                                                                (int)product.StreamInterest,
                                                                product.MaxHistoryDate.AddSeconds(-1), //temporary fix
                                                                PRIVARA.Common.CurrentUser.DefaultDate,
                                                                Precedence.Case,
                                                                out tempQbegin))
                {
                    newSegment.Segment.Q_Beg = tempQbegin;
                }
            }
            else
            {
                // Without valid history, the start rate is set from GetTempQi again.
                newSegment.Segment.Q_Beg = GetTempQi(product);
            }

            // To prevent 0
            if (product.DayFactor == DayFactorEnum.plotDaily)
            {
                // For a daily plot, the rate is multiplied by the fixed days-per-month constant.
                newSegment.Segment.Q_Beg *= GlobalConst.DAYS_PER_MONTH;
            }
        }

        public static bool ValidateScheduledSegments(SegmentViewModel segment)
        {
            // Only a schedule segment with at least one point is validated. Anything else returns
            // false without a message.
            if (segment == null
                || segment.SegmentType != Projection_TypesEnum.Proj_ProjSched)
                return false;

            if (segment.ScheduledSegmentList == null
                || !segment.ScheduledSegmentList.Any())
                return false;

            // An invalid first point date is reported to the user, formatted as month/year, before
            // returning false.
            if (!GraphUtil.DateIsValid(segment.ScheduledSegmentList.First().ProductDate))
            {
                DialogService.Instance.Error(string.Format("{0} {1}",
                    PRIVARA.Graphics.Properties.Resources.InvalidProjSchedDate,
                    segment.ScheduledSegmentList.First().ProductDate.ToString("MM/yyyy")), "Error");
                return false;
            }
            bool newCurveOnGraph = segment.IsSegmentOnGraph;

            var localSegList = segment.ScheduledSegmentList;
            var count = localSegList.Count;

            if (count == 0)
                return false;

            DateTime newSegmentStartDate = localSegList[0].ProductDate;

            // ForceToStart may move the start date through its ref argument. If it returns false,
            // validation fails. The resulting date becomes the segment's link date.
            if (!GraphUtil.ForceToStart(ref newSegmentStartDate))
                return false;
            segment.LinkDate.LinkDate = newSegmentStartDate;

            DateTime overheadSegmentDate = PRIVARA.Common.CurrentUser.DefaultDate;
            DateTime nextMonth = newSegmentStartDate;

            // Points are renumbered to consecutive months from the start: MonthOffset equals the
            // point's position and ProductDate is the first day of its month. With three points
            // and a start in month 5, the dates fall in months 5, 6 and 7, and the end date falls
            // in month 8.
            for (int i = 0; i < count; i++)
            {
                var point = localSegList[i];

                // Negative scheduled values are clamped to 0.
                if (point.ProductValue < 0)
                    point.ProductValue = 0.0;

                point.MonthOffset = i;
                point.ProductDate = GraphUtil.FirstDayOfMonth(nextMonth);
                nextMonth = point.ProductDate.AddMonths(1);

                // The last point sets the segment end to the month after it. For a segment on a
                // graph, it also supplies EndQ.
                if (i == count - 1)
                {
                    overheadSegmentDate = nextMonth;
                    if (newCurveOnGraph)
                    {
                        segment.EndQ = point.ProductValue;
                    }
                }
            }

            #region Segment Start Date/ End Date fixing

            if (!GraphUtil.DateIsValid(newSegmentStartDate))
                newSegmentStartDate = segment.SegmentDate;  // Should not get here... just playing it safe.

            if (!GraphUtil.DateIsValid(overheadSegmentDate))
                overheadSegmentDate = segment.SegmentEnd;  // Should not get here... just playing it safe.

            // This checks the segment's current dates, before they are replaced below, and rejects
            // an end that is not after the start with an error.
            if (segment.SegmentEnd <= segment.SegmentDate)
            {
                // Actually if the user sets the segments first date
                DialogService.Instance.Error(PRIVARA.Graphics.Properties.Resources.OutOfOrderDates, "Error");
                return false;
            }

            if (newSegmentStartDate.Day != 1)
                newSegmentStartDate = GraphUtil.FirstDayOfMonth(newSegmentStartDate);
            if (overheadSegmentDate.Day != 1)
                overheadSegmentDate = GraphUtil.FirstDayOfMonth(overheadSegmentDate);

            // If the computed start or end differs from the segment's dates, both are reset.
            // Otherwise only the neighbouring segments' dates are shifted.
            if (GraphUtil.DateNotEquals(segment.SegmentDate, newSegmentStartDate)
                || GraphUtil.DateNotEquals(segment.SegmentEnd, overheadSegmentDate))
            {
                segment.SetSegmentDates(newSegmentStartDate, overheadSegmentDate);
            }
            else
            {
                // Update all MonthOffsets
                segment.ShiftPriorSegmentDates();
                segment.ShiftSubsequentSegmentDates();
            }

            #endregion

            // BFactor is cleared to 0 on every successful validation.
            segment.BFactor = 0.0;

            return true;
        }

        public static bool ValidateDeckSegments(SegmentViewModel segment)
        {
            // Requires a deck segment with at least one entry and an end after its start. Each
            // failure other than a null or wrong-type segment shows an error before returning
            // false.
            if (segment == null)
                return false;

            if (!(segment.SegmentType == Projection_TypesEnum.Proj_DeckProjection))
                return false;

            if (segment.DeckProjectionList.Count < 1)
            {
                DialogService.Instance.Error("Deck Projections Segments must have at least one entry.", "Error");
                return false;
            }

            if (segment.SegmentEnd <= segment.SegmentDate)
            {
                // Actually if the user sets the segments first date
                DialogService.Instance.Error(PRIVARA.Graphics.Properties.Resources.OutOfOrderDates, "Error");
                return false;
            }

            return true;
        }
    }
}
