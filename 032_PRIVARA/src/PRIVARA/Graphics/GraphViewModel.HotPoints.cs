/*
 * Adds the forecast-editing and report-date overlays to the graph view model. DrawHotPoints first
 * checks whether the selected segment may be edited in the current graph state, and clears the hot
 * points if it may not. If it may, it works out three handle positions (left, middle and right)
 * along the segment, in date or cumulative-volume x coordinates. DrawReportEclLines chooses
 * whether the report-date (as-of) and ECL lines appear and stores their x positions and distances
 * in AasOfEclLineInfo. ShowHideMarkers later turns those stored values into chart markers.
 * GetReportDateLineLabelString builds the text for the report-date line from the case's economic
 * status, its recompletion flag and the abandon date.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.Graphics.ProjectSettings;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Rpt;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.UiCore;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using GraphDataModel = PRIVARA.Graphics.ProjectSettings.GraphDataModel;
using Utils = PRIVARA.ViewModels.Classes.Utils;

namespace PRIVARA.Graphics
{
    using PRIVARA.Graphics.Properties;

    public partial class GraphViewModel : NotifiableDataViewModel
    {
        /// <summary>
        /// Returns true when the graph state calls for no hot points (they are cleared first) or
        /// when all three positions have been worked out. Returns false when data the calculation
        /// needs is missing or invalid: a null segment or product, no major phase product, a
        /// default start date or a negative begin rate. The checks run from general to specific:
        /// editor state, graph mode, axis style, then the product, then the segment. Several later
        /// failures return without clearing.
        /// </summary>
        public bool DrawHotPoints(SegmentViewModel segment)
        {
            //Do not allow mouse drag or the regeneration of Hot Points for a read-only forecast
            if (GraphManager.Editor.ForecastIsReadOnly)
            {
                ClearHotPoints();
                return true;
            }

            if (GraphManager.Editor.GraphMode != GraphModeEnum.Forecast) // let it manage its own hotpoints
            {
                ClearHotPoints();
                return true;
            }

            // Rate-time graphs support hot points only when the x axis uses the MonthsOfs style,
            // so any other rate-time axis style clears them.
            if (GraphData.GraphStyle == GraphStyleEnum.rateTime && GraphData.RtAxisStyle != RTXAxisStyleEnum.MonthsOfs)
            {
                ClearHotPoints();
                return true;
            }

            // When reference lines can be drawn, the method returns before any clearing, so any
            // hot points already present are left alone.
            if (CanDrawReferenceLines) return true;

            // A null segment or product is reported as a failure (false), not as a deliberate
            // "nothing to show" (true).
            if ((segment == null) || (segment.GraphProduct == null))
            {
                ClearHotPoints();
                return false;
            }

            // Only the active graph gets hot points, and only in forecast mode for a case not
            // linked on projections. Both GraphManager's mode and this graph's own mode were
            // checked.
            if (GraphManager.ActiveGraph == null || this.GraphMode != GraphModeEnum.Forecast ||
                this.CaseData.IsLinkedOnProjections || this != GraphManager.ActiveGraph)
            {
                ClearHotPoints();
                return true;
            }

            GraphProductViewModel prod = segment.GraphProduct;
            // The product's projection basis must match the active graph's x axis: time-based for
            // rate-time and cum-based for rate-cum. Other graph styles pass through this switch
            // unchecked.
            switch (GraphManager.ActiveGraph.GraphStyle)
            {
                case GraphStyleEnum.rateTime:
                    if (prod.ProjectionBasis != ProjectionBasisEnum.TimeBased)
                    {
                        ClearHotPoints();
                        return true;
                    }

                    break;
                case GraphStyleEnum.rateCum:
                    if (prod.ProjectionBasis != ProjectionBasisEnum.CumBased)
                    {
                        ClearHotPoints();
                        return true;
                    }

                    break;
            }

            if (prod.IsNonBaseProduct || prod.IsNormalized)
            {
                ClearHotPoints(); // no hot points for non base or normalized products
                return true;
            }

            if (!prod.GraphForecast)
            {
                ClearHotPoints(); // graph forecast not enabled
                return true;
            }

            // On rate-time graphs majProdId stays -1 and projHasPrecedence stays false. Otherwise
            // both come from the major phase product and drive the rate-cum ownership check and
            // every cum/date conversion below.
            var majProdId = -1;
            bool projHasPrecedence = false;
            // if in recovery
            if (this.GraphStyle == GraphStyleEnum.rateTime ||
                this.GraphStyle == GraphStyleEnum.rateTime)
            {
                // On rate-time graphs only time-based products continue; anything else fails here.
                if (prod.ProjectionBasis != ProjectionBasisEnum.TimeBased)
                {
                    ClearHotPoints();
                    return false;
                }
            }
            else
            {
                // On non-rate-time styles the major phase product is required, because cumulative
                // x positions are measured on its production.
                ForecastProductViewModel mp = MajorPhaseProduct;
                if (mp == null)
                {
                    ClearHotPoints();
                    return false;
                }

                majProdId = mp.ProductId;
                // The precedence flag is passed to every later cum-to-date and date-to-cum
                // conversion, so all three points use the same history-versus-projection choice.
                projHasPrecedence =
                    GraphManager.ProjectionDrawXAxisPrecedence(prod,
                        mp); // does the projection have precedence? This controls the way the points are allocated in the graph
            }

            // A negative segment index means no real segment is selected, so there is nothing to
            // attach handles to.
            if (segment.SegmentIndex < 0)
            {
                ClearHotPoints();
                return true;
            }

            if (segment.isZeroSegment)
            {
                ClearHotPoints();
                return true;
            }

            // Time-based segments need a real start date and a nonnegative begin rate. On rate-cum
            // graphs they must also belong to the major phase product and must not be
            // linear-in-time. Cum-based segments are rejected on rate-time graphs, and any other
            // basis fails.
            ProjectionBasisEnum basis = prod.ProjectionBasis;
            switch (basis)
            {
                case ProjectionBasisEnum.TimeBased:
                    if ((segment.SegmentDate == CurrentUser.DefaultDate) || (segment.BegQ < 0))
                    {
                        ClearHotPoints();
                        return false;
                    }

                    if (this.GraphStyle == GraphStyleEnum.rateCum)
                    {
                        if ((segment.SegmentType == Projection_TypesEnum.Proj_LinTim) ||
                            (majProdId != prod.ProductId))
                        {
                            ClearHotPoints();
                            return false;
                        }
                    }

                    break;
                case ProjectionBasisEnum.CumBased:
                    if (this.GraphStyle == GraphStyleEnum.rateTime ||
                        this.GraphStyle == GraphStyleEnum.rateTime)
                    {
                        ClearHotPoints();
                        return false;
                    }

                    break;
                default:
                    ClearHotPoints();
                    return false;
            }

            // These values carry state across the three passes: date and yPos hold the current
            // point, xPosCum its cumulative x, and cum2XPos the cumulative value at the segment
            // end. In rate-time mode some middle-point branches add a half span to the date left
            // by the first pass.
            int count = default;
            DateTime date = CurrentUser.DefaultDate;
            double xPosCum = default, yPos = default, cum2XPos = default;
            // Pass 0, 1 and 2 map to the Left, Middle and Right positions. count below follows the
            // same order, running 1 to 3.
            for (int i = 0; i < 3; i++)
            {
                HotPointPosition location =
                    i switch
                    {
                        0 => HotPointPosition.Left,
                        1 => HotPointPosition.Middle,
                        _ => HotPointPosition.Right
                    };
                // Every handle is a rectangle except one case: the middle handle of an ARPS or
                // SEDM segment on the active graph in BetaBendMode becomes a bend handle. Any
                // other segment type, or a non-active graph, switches BetaBendMode off, and that
                // change outlasts this call.
                var styleType = HotPointStyle.Rectangle;
                if (GraphManager.ActiveGraph == this)
                {
                    if (segment.SegmentType is Projection_TypesEnum.Proj_ARPS or Projection_TypesEnum.Proj_SEDM)
                    {
                        if (BetaBendMode && location == HotPointPosition.Middle)
                        {
                            if (segment.SegmentType == Projection_TypesEnum.Proj_ARPS)
                            {
                                styleType = HotPointStyle.BetaBend;
                            }
                            else
                                styleType = HotPointStyle.SedmBend;
                        }
                    }
                    else
                    {
                        BetaBendMode = false;
                    }
                }
                else
                {
                    BetaBendMode = false;
                }

                // count is incremented before the switch, so the first pass sees count == 1
                // (left), the second 2 (middle) and the third 3 (right).
                count += 1;
                // expectedCum stays -1 unless the rate-cum middle point finds a cumulative
                // midpoint. Its sign is tested later in pass 2 to decide whether that midpoint can
                // be reused as the x position.
                double expectedCum = -1.0;
                double qualifiedYPos;
                switch (segment.SegmentType)
                {
                    // Rate-type segments are placed by date first. The date is then turned into a
                    // months-offset or cumulative x, depending on the graph style.
                    case Projection_TypesEnum.Proj_ARPS:
                    case Projection_TypesEnum.Proj_LinTim:
                    case Projection_TypesEnum.Proj_ProjSched:
                    case Projection_TypesEnum.Proj_SEDM:
                    case Projection_TypesEnum.Proj_DeckProjection:
                        // Left point: the start of the selected deck (or of the first deck entry),
                        // or the first schedule entry moved to the 15th of its month, or otherwise
                        // the segment start and begin rate.
                        if (count == 1)
                        {
                            if (segment.SegmentType == Projection_TypesEnum.Proj_DeckProjection &&
                                segment.DeckProjectionList.Count() != 0)
                            {
                                if (segment.SelectedDeck == null)
                                {
                                    yPos = segment.DeckProjectionList.First().DeckValue;
                                    date = segment.SegmentDate;
                                }
                                else
                                {
                                    yPos = segment.SelectedDeck.DeckValue;
                                    date = segment.SelectedDeck.StartDate;
                                }
                            }
                            else if (segment.SegmentType == Projection_TypesEnum.Proj_ProjSched &&
                                     segment.ScheduledSegmentList.Count() != 0)
                            {
                                var sched = segment.ScheduledSegmentList.First();
                                yPos = sched.ProductValue;
                                date = new DateTime(sched.ProductDate.Year, sched.ProductDate.Month, 15);
                            }
                            else
                            {
                                yPos = segment.BegQ;
                                date = segment.SegmentDate;
                            }
                        }
                        else if (count == 2)
                        {
                            // For a bend handle, the middle date is halfway between the segment
                            // start and the date where the Arps decline reaches the minimum
                            // decline. If the b factor or minimum decline is zero, or no valid
                            // date results, BetaBend.BetaBendDate is used instead.
                            if ((styleType == HotPointStyle.BetaBend || styleType == HotPointStyle.SedmBend) &&
                                BetaBend.BetaBendDateValid)
                            {
                                DateTime beta = CurrentUser.DefaultDate;
                                if (!Utils.NumberEqualsZero(segment.BFactor) &&
                                    !Utils.NumberEqualsZero(segment.MinDecline))
                                {
                                    ParametricFunctions.GetArpsDminDate(segment.SegmentDate, segment.SegmentEnd,
                                        segment.Decline,
                                        segment.MinDecline, segment.BegQ, segment.BFactor, ref beta);
                                }

                                if (GraphUtil.DateIsValid(beta))
                                {
                                    // Example: a start of Jan 1 and a minimum-decline date 365
                                    // days later give 182.5 days, which places the handle at noon
                                    // on Jul 2.
                                    date = segment.SegmentDate + TimeSpan.FromDays((beta - segment.SegmentDate).TotalDays / 2);
                                }
                                else
                                {
                                    date = BetaBend.BetaBendDate;
                                }
                            }
                            else
                            {
                                // On rate-cum graphs the middle point is halfway in cumulative
                                // volume, not in time. The major product's cumulative values at
                                // the segment start and end are averaged and converted back to a
                                // date. For example, 1000 and 3000 give 2000.
                                if (GraphStyle == GraphStyleEnum.rateCum)
                                {
                                    double cumDateLeft = -1,
                                        cumDateRight = -1; //Continue to get the dates from Cum and QVsTime because of the custom settings HorzMoveOnly, HorzYMove and default move both
                                    ForecastProductViewModel forecastProductViewModel = MajorPhaseProduct;
                                    if (forecastProductViewModel == null)
                                    {
                                        ClearHotPoints();
                                        return false;
                                    }

                                    if (ProductsUtil.GetCumVDateParametric(forecastProductViewModel,
                                        SpecialDatesEnum.SpecifiedDate, segment.SegmentDate, projHasPrecedence,
                                        ref cumDateLeft)
                                        && ProductsUtil.GetCumVDateParametric(forecastProductViewModel,
                                            SpecialDatesEnum.SpecifiedDate, segment.SegmentEnd, projHasPrecedence,
                                            ref cumDateRight)
                                        && ProductsUtil.GetDateAtCumParametric(forecastProductViewModel,
                                            cumDateRight / 2 + cumDateLeft / 2, projHasPrecedence, ref date))
                                    {
                                        // Recording the cumulative midpoint lets pass 2's x
                                        // position use it directly, instead of converting the date
                                        // back to a cumulative value.
                                        expectedCum = cumDateRight / 2 + cumDateLeft / 2;
                                        // The same cum-to-date conversion runs again. If it fails
                                        // or yields an invalid date, the calendar midpoint of the
                                        // segment is used.
                                        if (!ProductsUtil.GetDateAtCumParametric(forecastProductViewModel,
                                            expectedCum, projHasPrecedence, ref date)
                                            || !GraphUtil.DateIsValid(date))
                                        {
                                            date = segment.SegmentDate;
                                            date = date + TimeSpan.FromDays((segment.SegmentEnd - segment.SegmentDate).TotalDays / 2);
                                        }
                                    }
                                    else
                                    {
                                        date = segment.SegmentDate;
                                        date = date + TimeSpan.FromDays((segment.SegmentEnd - segment.SegmentDate).TotalDays / 2);
                                    }
                                }
                                else
                                {
                                    // Rate-time middle point. For deck and schedule segments, half
                                    // a span is added to the date still held from the left point,
                                    // so a selected deck's middle is measured from that deck's
                                    // start date, not from the segment start.
                                    if (segment.SegmentType == Projection_TypesEnum.Proj_DeckProjection &&
                                        segment.DeckProjectionList.Count != 0)
                                    {
                                        if (segment.SelectedDeck == null)
                                        {
                                            date = date + TimeSpan.FromDays((segment.SegmentEnd - segment.SegmentDate).TotalDays / 2);
                                        }
                                        else
                                        {
                                            date = date + TimeSpan.FromDays((segment.SelectedDeck.EndDate - segment.SelectedDeck.StartDate).TotalDays / 2);
                                        }
                                    }
                                    else if (segment.SegmentType == Projection_TypesEnum.Proj_ProjSched &&
                                             segment.ScheduledSegmentList.Count() != 0)
                                    {
                                        var begDate = segment.SegmentDate;
                                        // Both ends are moved to the 15th so the half span is
                                        // measured between month midpoints. For example, Mar 3 to
                                        // Sep 28 becomes Mar 15 to Sep 15, which is 184 days, so
                                        // 92 days are added.
                                        begDate = new DateTime(begDate.Year, begDate.Month, 15);
                                        var endDate = segment.SegmentEnd;
                                        endDate = new DateTime(endDate.Year, endDate.Month, 15);
                                        date = date + TimeSpan.FromDays((endDate - begDate).TotalDays / 2);
                                    }
                                    else
                                    {
                                        date = segment.SegmentDate;
                                        date = date + TimeSpan.FromDays((segment.SegmentEnd - segment.SegmentDate).TotalDays / 2);
                                    }
                                }
                            }

                            // The middle rate comes from the segment's own model at the chosen
                            // date: the Arps or SEDM functions, linear-in-time, a schedule lookup,
                            // or deck values.
                            switch (segment.SegmentType)
                            {
                                case (Projection_TypesEnum.Proj_ARPS):
                                    var b = segment.BFactor;
                                    Double dec = segment.Decline;
                                    Double minDec = segment.MinDecline;
                                    ParametricFunctions.GetArpsQt(date, segment.SegmentDate, segment.BegQ, dec, b,
                                        minDec, ref yPos);
                                    break;
                                case (Projection_TypesEnum.Proj_SEDM):
                                    ParametricFunctions.GetSEDMQt(segment.BegQ, segment.SegmentDate, date,
                                        segment.Decline, segment.BFactor,
                                        ref yPos);
                                    break;
                                case (Projection_TypesEnum.Proj_LinTim):
                                    yPos = GraphUtil.GetLinTimeVDate(date, CurrentUser.DefaultDate,
                                        segment.ForecastProduct);
                                    break;
                                case Projection_TypesEnum.Proj_ProjSched:
                                    // Schedules with two or fewer entries make continue skip the
                                    // rest of this pass. The middle point then gets no
                                    // normalisation or y conversion.
                                    if (segment.ScheduledSegmentList.Count <= 2) continue;
                                    // Schedule entries are matched on first-of-month dates. The
                                    // lookup reads prod.Segments[SelectedSegmentIndex], not the
                                    // segment argument's own list.
                                    date = new DateTime(date.Year, date.Month, 1);

                                    if (prod.Segments[SelectedSegmentIndex].ScheduledSegmentList != null && (prod
                                        .Segments[SelectedSegmentIndex].ScheduledSegmentList.Count > 0))
                                    {
                                        for (int x = 0; x !=
                                                        prod.Segments[SelectedSegmentIndex].ScheduledSegmentList.Count;
                                            x++)
                                        {
                                            // The first matching entry sets the rate. If nothing
                                            // matches, yPos keeps the left point's rate from pass
                                            // 1.
                                            if (GraphUtil.DateEquals(date,
                                                prod.Segments[SelectedSegmentIndex].ScheduledSegmentList[x]
                                                    .ProductDate))
                                            {
                                                {
                                                    yPos = prod.Segments[SelectedSegmentIndex].ScheduledSegmentList[x]
                                                        .ProductValue;
                                                    break;
                                                }
                                            }
                                        }

                                        // After the lookup the date is put back on the 15th,
                                        // matching how the left and right schedule points are
                                        // placed.
                                        date = new DateTime(date.Year, date.Month, 15);
                                    }

                                    break;
                                case (Projection_TypesEnum.Proj_DeckProjection):
                                    // A selected deck supplies its own value. Without one,
                                    // linear-y graphs use the arithmetic mean of the first and
                                    // last deck values, and log-y graphs use the geometric mean.
                                    // For 100 and 10000 that is 5050 versus 1000. On other graph
                                    // types yPos is left unchanged.
                                    if (segment.DeckProjectionList.Count() != 0)
                                    {
                                        if (segment.SelectedDeck == null)
                                        {
                                            if (GraphManager.ActiveGraph.GraphType ==
                                                    GraphTypeEnum.cartesian ||
                                                GraphManager.ActiveGraph.GraphType ==
                                                GraphTypeEnum.cartLog)
                                            {
                                                if (segment.DeckProjectionList.Count() > 1)
                                                {
                                                    yPos =
                                                        (segment.DeckProjectionList
                                                             .First().DeckValue +
                                                         segment.DeckProjectionList.Last()
                                                             .DeckValue) /
                                                        2.0;
                                                }
                                                else
                                                {
                                                    yPos = segment.DeckProjectionList.First().DeckValue;
                                                }
                                            }
                                            else if (GraphManager.ActiveGraph.GraphType ==
                                                         GraphTypeEnum.semilog ||
                                                     GraphManager.ActiveGraph.GraphType ==
                                                     GraphTypeEnum.loglog)
                                            {
                                                if (segment.DeckProjectionList.Count() > 1)
                                                {
                                                    if (segment.SelectedDeck == null)
                                                    {
                                                        // The mean of the logarithms, exponentiated, sits
                                                        // visually halfway between the two values on a
                                                        // logarithmic axis.
                                                        yPos = Math.Exp(
                                                            (Math.Log(
                                                                 segment.DeckProjectionList
                                                                     .Last().DeckValue) +
                                                             Math.Log(
                                                                 segment.DeckProjectionList.First()
                                                                     .DeckValue)) / 2.0);
                                                    }
                                                    else
                                                    {
                                                        yPos = segment.SelectedDeck.DeckValue;
                                                    }
                                                }
                                                else
                                                {
                                                    yPos = segment.DeckProjectionList.First().DeckValue;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            yPos = segment.SelectedDeck.DeckValue;
                                        }
                                    }

                                    break;
                                default:
                                    break;
                            }
                        }
                        else if (count == 3)
                        {
                            // Right point: the end of the selected deck (or the last deck value at
                            // the segment end), or the last schedule entry on the 15th of its
                            // month, or otherwise the segment end and end rate.
                            if (segment.SegmentType == Projection_TypesEnum.Proj_DeckProjection &&
                                segment.DeckProjectionList.Count() != 0)
                                {
                                    if (segment.SelectedDeck == null)
                                    {
                                        yPos = segment.DeckProjectionList.Last().DeckValue;
                                        date = segment.SegmentEnd;
                                    }
                                    else
                                    {
                                        yPos = segment.SelectedDeck.DeckValue;
                                        date = segment.SelectedDeck.EndDate;
                                    }
                                }
                                else if (segment.SegmentType == Projection_TypesEnum.Proj_ProjSched &&
                                         segment.ScheduledSegmentList.Count() != 0)
                                {
                                    var date2 = segment.ScheduledSegmentList.Last().ProductDate;
                                    date = new DateTime(date2.Year, date2.Month, 15);
                                    yPos = segment.ScheduledSegmentList.Last().ProductValue;
                                }
                                else
                                {
                                    date = segment.SegmentEnd;
                                    yPos = segment.EndQ;
                                }
                        }

                        // On rate-cum graphs the x coordinate is the major phase product's
                        // cumulative volume at the point's date, with -1 when conversion fails.
                        // Pass 2 reuses expectedCum when it was set. Pass 3 converts SegmentEnd,
                        // not the right point's date.
                        if (GraphStyle == GraphStyleEnum.rateCum)
                        {
                            ForecastProductViewModel prodView = MajorPhaseProduct;
                            if (prodView == null)
                            {
                                ClearHotPoints();
                                return false;
                            }

                            switch (count)
                            {
                                // The conversion runs inside the case guard. On success it writes
                                // xPosCum through ref and no case body runs; on failure the body
                                // sets -1.
                                case 1 when !ProductsUtil.GetCumVDateParametric(prodView, SpecialDatesEnum.SpecifiedDate,
                                    date, projHasPrecedence,
                                    ref xPosCum):
                                    xPosCum = -1;
                                    break;
                                case 2 when expectedCum < 0:
                                    if (!ProductsUtil.GetCumVDateParametric(prodView,
                                        SpecialDatesEnum.SpecifiedDate, date, projHasPrecedence,
                                        ref xPosCum))
                                    {
                                        xPosCum = -1;
                                    }

                                    break;
                                case 2:
                                    xPosCum = expectedCum;
                                    break;
                                case 3:
                                    if (!ProductsUtil.GetCumVDateParametric(prodView,
                                        SpecialDatesEnum.SpecifiedDate, segment.SegmentEnd, projHasPrecedence,
                                        ref cum2XPos))
                                    {
                                        cum2XPos = -1;
                                    }

                                    xPosCum = cum2XPos;
                                    break;
                            }

                            // The rate is normalised, negative values are clipped to zero, and the
                            // result is mapped to a y position. continue then skips the brush and
                            // ratio steps, so those apply only on rate-time graphs.
                            yPos = NormalizeRateHelper.NormalizedRate(prod, yPos, date, out var _);
                            if (yPos < 0)
                            {
                                yPos = 0; //clip the line to the bottom
                            }

                            qualifiedYPos = 0;
                            qualifiedYPos = MonthlyRateToYPos(yPos, prod);
                            continue;
                        }
                        else
                        {
                            // Rate-time x positions are month offsets from the graph start date.
                            // Without a start date the method returns false and leaves existing
                            // hot points in place.
                            yPos = NormalizeRateHelper.NormalizedRate(prod, yPos, date, out var _);
                            if (!GraphData.GetGraphStartDate(out DateTime graphStartDate))
                            {
                                return false;
                            }

                            var xPosRT = DateToRTXPos(date, graphStartDate);
                            qualifiedYPos = 0;
                            qualifiedYPos = MonthlyRateToYPos(yPos, prod);
                        }

                        // When only horizontal moves are allowed and the product has LockMajEUR,
                        // the middle and right handles get the same colour with alpha 105 of 255.
                        // That makes them about 41% opaque.
                        Brush hotPointColorBrush = GetProductColor(prod, false);

                        if (location == HotPointPosition.Right || location == HotPointPosition.Middle)
                        {
                            if (GraphManager.Editor.HorzMoveOnly)
                            {
                                if (prod.LockMajEUR && hotPointColorBrush is SolidColorBrush brush)
                                {
                                    var color = brush.Color;
                                    color.A = 105;
                                    hotPointColorBrush = new SolidColorBrush(color);
                                }
                            }
                        }

                        // Ratio products are plotted on their own scale, so the y position is
                        // multiplied by the product's ratio conversion factor.
                        if (prod.ProductType == Product_TypesEnum.Ratio)
                        {
                            qualifiedYPos = qualifiedYPos * GraphManager.GetRatioYConvFactor(prod);
                        }

                        break;
                    // Cum-based segments take their x positions straight from the segment's
                    // cumulative bounds, with no date conversion.
                    case Projection_TypesEnum.Proj_LinCum:
                    case Projection_TypesEnum.Proj_LogCum:
                    case Projection_TypesEnum.Proj_MatBal:
                        ForecastProductViewModel forecastProduct =
                            GraphManager.GetCumXForecastData(segment.ForecastProduct);
                        switch (count)
                        {
                            case 1:
                                xPosCum = segment.BegCum;
                                // A rate of zero or less is replaced by double.Epsilon, the
                                // smallest positive double, which keeps the left rate above zero.
                                if (segment.BegQ <= 0)
                                {
                                    yPos = double.Epsilon;
                                }
                                else
                                {
                                    yPos = segment.BegQ;
                                }

                                break;
                            case 2:
                                // An EndCum equal to -1 (within 1e-12) means no end cumulative
                                // value is set, so the ultimate recovery (OrigUlt) of the cum-x
                                // forecast data is used. Without that data the method returns
                                // false without clearing.
                                if (Utils.NumberEquals(segment.EndCum, -1, 1e-12))
                                {
                                    if (forecastProduct == null)
                                    {
                                        return false;
                                    }

                                    cum2XPos = forecastProduct.OrigUlt;
                                }
                                else
                                {
                                    cum2XPos = segment.EndCum;
                                }

                                // x is the cumulative midpoint; for example, BegCum 2000 and end
                                // 6000 give 4000. The rate there comes from the linear-cum
                                // function for LinCum and MatBal, and from the log-cum function
                                // for LogCum.
                                xPosCum = (cum2XPos + segment.BegCum) / 2;
                                switch (segment.SegmentType)
                                {
                                    case Projection_TypesEnum.Proj_LinCum:
                                    case Projection_TypesEnum.Proj_MatBal:
                                        ParametricFunctions.GetLinCumVCum(
                                            segment.BegQ,
                                            segment.EndQ,
                                            xPosCum,
                                            segment.BegCum,
                                            cum2XPos,
                                            ref yPos);
                                        break;
                                    case Projection_TypesEnum.Proj_LogCum:
                                        ParametricFunctions.GetLogCumVCum(
                                            segment.BegQ,
                                            segment.EndQ,
                                            xPosCum,
                                            segment.BegCum,
                                            cum2XPos,
                                            ref yPos);
                                        break;
                                }

                                break;
                            case 3:
                                yPos = segment.EndQ;

                                // If the rate is Zero, then set it to 1 to handle the case when we have an infinite slope
                                if (segment.SegmentType == Projection_TypesEnum.Proj_MatBal &&
                                    Utils.NumberEqualsZero(yPos))
                                {
                                    yPos = 1;
                                }

                                // The right point uses the same end-cumulative rule as the middle
                                // point. cum2XPos holds the segment's right edge in cumulative
                                // units.
                                if (Utils.NumberEquals(segment.EndCum, -1, 1e-12))
                                {
                                    if (forecastProduct == null)
                                    {
                                        return false;
                                    }

                                    cum2XPos = forecastProduct.OrigUlt;
                                }
                                else
                                {
                                    cum2XPos = segment.EndCum;
                                }

                                break;
                        }

                        // date is never assigned in this branch, so NormalizedRate receives the
                        // initial DefaultDate. Here the ratio factor is applied to every product
                        // type, not only to ratio products.
                        qualifiedYPos = 0;
                        yPos = NormalizeRateHelper.NormalizedRate(prod, yPos, date, out var _);
                        qualifiedYPos = MonthlyRateToYPos(yPos, prod);
                        qualifiedYPos = qualifiedYPos * GraphManager.GetRatioYConvFactor(prod);
                        break;
                }
            }

            // Reached only after all three passes complete without an early exit.
            return true;
        }

        /// <summary>
        /// Clears AasOfEclLineInfo, then decides whether the as-of and ECL lines should appear and
        /// sets the abandon day. It then computes the line positions for rate-time or rate-cum
        /// graphs and shows or hides them. Reference-line indicators are handled last, and only
        /// when no earlier return occurred.
        /// </summary>
        public void DrawReportEclLines()
        {
            AasOfEclLineInfo.Clear();
            var noEcl = false;
            // For report output, visibility depends only on the display setting and on case data
            // being present. The abandon day is the case's own EclDate.
            if (Output == GraphOutputMode.Report)
            {
                if (!GraphSettingsViewModel.Instance.DispRptECLIsChecked)
                {
                    noEcl = true;
                }
                if ((CaseData == null) | noEcl)
                {
                    HideRptEclLines();
                    return;
                }

                AasOfEclLineInfo.AbandonDay = CaseData.EclDate;
            }
            else
            {
                // Interactive output: the first matching reason in this chain hides the lines. The
                // display setting then overrides that result: when checked it forces the lines on,
                // and when unchecked any non-forecast mode hides them.
                var currentCaseData = GraphManager.CurrentCaseData;
                if (currentCaseData != null && currentCaseData.IsNormalizedCurveCase)
                {
                    noEcl = true;
                }
                else if (!SysPref.AsofEcl)
                {
                    noEcl = true;
                }
                else if (GraphData.RtAxisStyle == RTXAxisStyleEnum.MatBalTime)
                {
                    noEcl = true;
                }
                else if (Output == GraphOutputMode.Default && GraphMode == GraphModeEnum.Normal)
                {
                    noEcl = true;
                }
                else if (Output == GraphOutputMode.Report)
                {
                    noEcl = true;
                }

                if (GraphSettingsViewModel.Instance.DispRptECLIsChecked)
                {
                    noEcl = false;
                }
                else if (GraphManager.GraphMode != GraphModeEnum.Forecast)
                {
                    noEcl = true;
                }

                // Outside report output the abandon day comes from GraphManager.ECL, not from the
                // case data.
                AasOfEclLineInfo.AbandonDay = GraphManager.ECL;
            }

            if (noEcl)
            {
                HideRptEclLines();
                return;
            }

            // eclSpanXMax stays 0 unless the ECL line lies to the right of the chart's minimum x.
            // It is used in the as-of-to-ECL distance.
            var eclSpanXMax = 0.0;
            var forecastChartXMin = ChartXAxisMin;
            // Rate-time positions are in months from the graph start. A missing start date or a
            // nonpositive year count returns without showing or hiding the lines.
            if (GraphStyle == GraphStyleEnum.rateTime)
            {
                if (!GraphData.GetGraphStartDate(out var graphStartDate))
                {
                    return;
                }

                if (GraphData.RTNumberYears <= 0)
                {
                    return;
                }

                AasOfEclLineInfo.AsofXPos = DateToRTXPos(CaseData.ReportDate, graphStartDate);
                // The ECL x is set only when the abandon day is a real date, differs from the
                // report date and falls after the graph start. Otherwise it keeps the value left
                // by Clear.
                if ((AasOfEclLineInfo.AbandonDay != CurrentUser.DefaultDate) &&
                    (AasOfEclLineInfo.AbandonDay != CaseData.ReportDate) &&
                    (AasOfEclLineInfo.AbandonDay > graphStartDate))
                {
                    AasOfEclLineInfo.EclXPos = DateToRTXPos(AasOfEclLineInfo.AbandonDay, graphStartDate);
                }

                // Distances are measured in months, and the axis spans RTNumberYears * 12. For
                // example, 10 years gives 120 months. An as-of line at 36 then has 84 to its
                // right, and an ECL line at 60 has 60 to its right and is 24 from the as-of line.
                if (AasOfEclLineInfo.AsofXPos > forecastChartXMin)
                {
                    AasOfEclLineInfo.AsofXDist = AasOfEclLineInfo.AsofXPos;
                    AasOfEclLineInfo.AsofRxDist = (GraphData.RTNumberYears * 12) - AasOfEclLineInfo.AsofXPos;
                }

                if (AasOfEclLineInfo.EclXPos > forecastChartXMin)
                {
                    eclSpanXMax = AasOfEclLineInfo.EclXPos;
                    AasOfEclLineInfo.EclRxDist = (GraphData.RTNumberYears * 12) - AasOfEclLineInfo.EclXPos;
                }

                AasOfEclLineInfo.AsEclXDist = Math.Abs(eclSpanXMax - AasOfEclLineInfo.AsofXDist);
                ShowRptEclLines(forecastChartXMin);
            }
            else if (GraphStyle == GraphStyleEnum.rateCum)
            {
                // On rate-cum graphs only the ECL position is computed, and -1 means no ECL line.
                // The major phase product and its production dates are required.
                AasOfEclLineInfo.EclXPos = -1;
                if (MajorPhaseProduct == null)
                {
                    return;
                }

                if (!UpdateProductProdDates(MajorPhaseProduct))
                {
                    return;
                }

                ForecastProductViewModel fcast = MajorPhaseProduct;
                if (fcast != null)
                {
                    // The cumulative value at the product's MaxFormDate is requested with the
                    // product's own precedence. A positive result is placed on the cumulative x
                    // axis.
                    Precedence projPrecedence = fcast.ProjHasPrecedence ? Precedence.Projection : Precedence.History;
                    var calcCumMax = 0.0;
                    // display the cum() max date by altering the  submitted date and the precedence
                    // this will yield a cum max date from the system
                    if (CaseEco.Instance.GetCumVDate(CaseId, GraphManager.ActiveScenario, 0,
                            GraphManager.MajorPhaseProductId,
                            fcast.MaxFormDate, projPrecedence, out calcCumMax))
                    {
                        if (calcCumMax > 0)
                        {
                            AasOfEclLineInfo.EclXPos = XCumToRCXPos(calcCumMax);
                        }
                    }

                    ShowRptEclLines(forecastChartXMin);
                }
                else
                {
                    HideRptEclLines();
                }
            }

            // Indicators are requested only for an active unit reference line with its shading
            // checked, and only when it has exactly two x values.
            if (CanDrawReferenceLineIndicators)
            {
                ReferenceLine rl =
                    GraphManager.GetReferenceLine(GraphData.RtAxisStyle, ReferenceLineType.Unit);

                if (rl != null && rl.HasData && IsRefLineActiveOnGraph(ReferenceLineType.Unit))
                {
                    if (ReferenceLineCheckState.UnitSlopeShadeIsChecked)
                    {
                        if (rl.XValues.Count == 2) // we can only do indicators for 2 date values
                        {
                            DisplayProjections.GetIndicatorDates(rl, out _);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each marker is handled on its own. It is placed at its stored x position with its text
        /// when it is visible and has non-empty text, and removed otherwise.
        /// </summary>
        public void ShowHideMarkers()
        {
            if (AasOfEclLineInfo.EclIsVisible && !string.IsNullOrEmpty(AasOfEclLineInfo.EclText))
            {
                FlexChartControl.SetMarkerData(EclDateMarker, AasOfEclLineInfo.EclXPos, AasOfEclLineInfo.EclText);
            }
            else
            {
                FlexChartControl.RemoveMarker(EclDateMarker);
            }

            if (AasOfEclLineInfo.AsofIsVisible && !string.IsNullOrEmpty(AasOfEclLineInfo.AsofText))
            {
                FlexChartControl.SetMarkerData(ReportDateMarker, AasOfEclLineInfo.AsofXPos, AasOfEclLineInfo.AsofText);
            }
            else
            {
                FlexChartControl.RemoveMarker(ReportDateMarker);
            }
        }

        /// <summary>
        /// Non-economic cases get the as-of text plus a non-economic suffix, except for LegoReserve
        /// cases. With an invalid abandon day, a shut-in PDP category check can supply the text.
        /// Otherwise recompletion cases use RecompReportDateString and all others use the as-of
        /// text with the short report date.
        /// </summary>
        public string GetReportDateLineLabelString(DateTime abandonDay, double asofXDist,
            double asofRxDist, double asEclXDist, double padLen)
        {
            //Economic Status for case = Uneconomic gives a different report date text
            if (CaseData.EconomicStatus == EcoStatus.NonEconomic)
            {
                // If the case type is Recompletion, we display the same as any other case type
                string text1 = Resources.AsOfMarker_AsOfPlusDate + " " + CaseData.ReportDate.ToShortDateString();
                if (CaseData.CaseType != GroupTypesEnum.LegoReserve)
                {
                    text1 += " " + Resources.NonEconomic;
                }

                return text1;
            }

            // Only an invalid abandon day consults the shut-in PDP category list. A valid one goes
            // straight to the recompletion or as-of text below.
            if (!GraphUtil.DateIsValid(abandonDay))
            {
                if (AutoFitUtil.PDPCatCheck(CaseId, PDPCatListToCheckID.eShutInList, out var textPDPCat))
                {
                    return textPDPCat;
                }
                else
                {
                    if (!CaseData.IsRecompletionCase)
                    {
                        return Resources.AsOfMarker_AsOfPlusDate + " " + CaseData.ReportDate.ToShortDateString();
                    }

                    return RecompReportDateString;
                }
            }
            else
            {
                if (!CaseData.IsRecompletionCase)
                {
                    return Resources.AsOfMarker_AsOfPlusDate + " " + CaseData.ReportDate.ToShortDateString();
                }

                return RecompReportDateString;
            }
        }
    }
}
