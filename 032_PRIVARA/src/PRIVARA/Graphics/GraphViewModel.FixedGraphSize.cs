/*
 * Computes and undoes "fit to window" axis bounds, so that every product's data fits on the graph,
 * and provides helpers for matching segments, redrawing, showing qualifiers and looking up
 * products. MakeBiggieSize clears any zoom. When leaving fit mode, it restores each product's
 * saved unzoomed Y bounds and the saved graph definition. When fitting, it saves the current
 * definition in NonBiggieValues and widens the X range (cumulative values on rate-cum graphs,
 * years on time-rate graphs) and each product's Y range. GetProductBiggieYVals and
 * FindSegmentMinMaxY supply the Y ranges. Products whose range cannot be worked out go into a
 * staggered-label list; on a log axis they get a fixed span of decades.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.Constants;

namespace PRIVARA.Graphics
{
    public partial class GraphViewModel : NotifiableDataViewModel
    {
        #region FixedGraphSize

        /// <summary>
        /// This method will set the Y and X axes of the graph so that the axes bounaries are sufficient so that the graph
        /// fits into the window during printing
        /// After "BiggieSizing", it will no longer display the project begin and end date lines
        /// </summary>
        public void MakeBiggieSize(bool fitToWindow, bool redraw = true)
        {
            // The finally block runs on every exit, including each early return below, so the
            // editor is always told the zoom mode changed.
            try
            {
                // A zoomed chart is reset before any bounds are read or written, so all later
                // steps work on the unzoomed view.
                if (FlexChartControl.IsZoomed)
                {
                    FlexChartControl.ClearZoom();
                }

                // Emptied on every call; only the time-rate fitting path adds entries again, one
                // per product whose range was computed.
                GraphData.BiggleYValues.Clear();
                bool fitChanged = fitToWindow != GraphData.FitToWindow; // has FitToWindow changed, if it's the same, we don't need to set MakeDirty
                // FitToWindow is set to true again only once fitting has passed its first checks,
                // so the restore path leaves it false.
                GraphData.FitToWindow = false;

                // When fitting starts, each product's current bounds are stored in UnzoomedYVals
                // so a later restore can put them back. The log cycle count is stored as 0 on a
                // linear axis.
                if (fitToWindow)
                {
                    foreach (var product in Products)
                    {
                        product.UnzoomedYVals.YMin = product.MinY;
                        product.UnzoomedYVals.YMax = product.MaxY;
                        product.UnzoomedYVals.NumLogCycles = IsYAxisLog() ? GraphData.NumLogCycles : (byte)0;
                    }
                }
                else
                {
                    foreach (var graphProduct in Products)
                    {
                        // Stored values that are negative or not increasing are replaced by the
                        // range 1 to 10^NumLogCycles. For example, 3 cycles gives 1 to 1000.
                        if (graphProduct.UnzoomedYVals.YMin < 0 || graphProduct.UnzoomedYVals.YMax < 0 || graphProduct.UnzoomedYVals.YMin >= graphProduct.UnzoomedYVals.YMax)
                        {
                            graphProduct.MinY = 1;
                            graphProduct.MaxY = Math.Pow(10, GraphData.NumLogCycles);
                        }
                        else
                        {
                            graphProduct.MinY = graphProduct.UnzoomedYVals.YMin;
                            graphProduct.MaxY = graphProduct.UnzoomedYVals.YMax;
                            // The stored log cycle count is taken only while the graph has none.
                            // The first product with valid stored values supplies it.
                            if (GraphData.NumLogCycles <= 0)
                            {
                                GraphData.NumLogCycles = graphProduct.UnzoomedYVals.NumLogCycles;
                            }
                        }
                        // The flag is cleared for every product, whether or not its stored values
                        // were valid.
                        graphProduct.BiggieSized = false;
                    }
                }

                if (!fitToWindow)
                {
                    // A redraw happens only when the mode actually changed and the caller asked
                    // for it. Otherwise only the axis labels are refreshed.
                    if (fitChanged && redraw)
                    {
                        GraphData.BiggieStartYear = 1799;
                        GraphData.BiggieNumberYears = -1;
                        GraphData.BiggieLogCycles = -1;

                        // On rate-cum graphs, the cumulative X range and log cycles come back from
                        // NonBiggieValues, the definition saved when fitting began.
                        if (GraphStyle == GraphStyleEnum.rateCum)
                        {
                            GraphData.UpdateGraphStartEndCumX(NonBiggieValues.RCXMin, NonBiggieValues.RCXMax);
                            GraphData.NumLogCycles = NonBiggieValues.NumLogCycles;
                        }

                        MakeDirty();
                        RebuildIfDirtyAndVisible(false);
                    }

                    foreach (var product in Products)
                    {
                        // Labels are refreshed even when no redraw happened, so they match the
                        // restored MinY and MaxY.
                        product.UpdateAxisLabels();
                    }

                    return;
                }

                // Fit to Window
                NonBiggieValues = GraphData.GraphDefinitionData;
                // The definition read into NonBiggieValues on the line above is the baseline that
                // fitted ranges are compared with, and the one the restore path uses.
                GraphData.FitToWindow = true;

                // Starts empty and is filled once, on the first non-base product in the time-rate
                // loop.
                var graphStartTime = new DateTime?();
                // Tracks the largest decade count that any product needs. It starts at the current
                // count on a log axis and at 0 on a linear axis.
                var maxLogCycles = IsYAxisLog() ? GraphData.NumLogCycles : 0;
                // Products with no usable range are collected here. On a log axis they later get
                // NumLogCycles decades upward from their MinY.
                var staggeredLabelProducts = new List<GraphProductViewModel>();

                if (GraphStyle == GraphStyleEnum.rateCum)
                {
                    // Rate-cum fitting starts from the saved log cycle count, or 0 on a linear
                    // axis.
                    GraphData.NumLogCycles = IsYAxisLog() ? NonBiggieValues.NumLogCycles : (byte)0;

                    foreach (var product in Products)
                    {
                        var productMinCum = product.MinCum;
                        var productMaxCum = product.MaxCum;
                        // -1 means that no plot range was found; the test after the if-chain
                        // checks for it.
                        var productMinPlotY = -1.0;
                        var productMaxPlotY = -1.0;

                        // A log axis accepts the plot range only when both ends are positive; a
                        // linear axis also accepts zero. Otherwise the first segment's start rate
                        // and the last segment's end rate are used, put in order: BegQ 500 and
                        // EndQ 40 give 40 to 500.
                        if (IsYAxisLog() && product.MinPlotY > 0 && product.MaxPlotY > 0)
                        {
                            productMinPlotY = product.MinPlotY;
                            productMaxPlotY = product.MaxPlotY;
                        }
                        else if (IsYAxisLinear() && product.MinPlotY >= 0 && product.MaxPlotY >= 0)
                        {
                            productMinPlotY = product.MinPlotY;
                            productMaxPlotY = product.MaxPlotY;
                        }
                        else if (product.Segments.Any())
                        {
                            productMinPlotY = Math.Min(product.Segments[0].BegQ, product.Segments.Last().EndQ);
                            productMaxPlotY = Math.Max(product.Segments[0].BegQ, product.Segments.Last().EndQ);
                        }
                        else
                        {
                            staggeredLabelProducts.Add(product);
                            continue;
                        }

                        // A range still at -1, or zero at both ends, cannot be fitted, so the
                        // product goes to the staggered list.
                        if (Utils.NumberEquals(productMinPlotY, -1, 1e-12) ||
                            Utils.NumberEquals(productMaxPlotY, -1, 1e-12) ||
                            (Utils.NumberEqualsZero(productMinPlotY) && Utils.NumberEqualsZero(productMaxPlotY)))
                        {
                            staggeredLabelProducts.Add(product); // the segments product didn't exist, so staggered label
                            continue;
                        }

                        // A product with invalid unzoomed values ends the whole pass here. No
                        // redraw happens, later products are not visited, and FitToWindow stays
                        // true.
                        if (!product.UnzoomedYVals.Valid())
                            return;

                        // These are two separate tests: whether the Y range leaves the stored
                        // unzoomed Y bounds, and whether the cumulative range leaves the saved X
                        // range.
                        bool isMinMaxOutsideGraph = productMinPlotY < product.UnzoomedYVals.YMin || productMaxPlotY > product.UnzoomedYVals.YMax;
                        bool isProdMinMaxOutsideGraph = productMinCum < NonBiggieValues.RCXMin || productMaxCum > NonBiggieValues.RCXMax;

                        if (product.Segments.Any())
                        {
                            // MinCum at double.MaxValue or MaxCum at double.MinValue is treated as
                            // no range. The segments' first start and last end cumulative values
                            // are used instead, and the X range is always refitted.
                            if (Utils.NumberEquals(productMinCum, double.MaxValue, 1e-12) ||
                                Utils.NumberEquals(productMaxCum, double.MinValue, 1e-12))
                            {
                                productMinCum = product.Segments[0].BegCum;
                                productMaxCum = product.Segments.Last().EndCum;
                                isProdMinMaxOutsideGraph = true;
                            }
                        }

                        // if neither the Y nor cum values are outside the current
                        // graph, then there's no need to readjust either
                        if (!isProdMinMaxOutsideGraph && !isMinMaxOutsideGraph)
                        {
                            staggeredLabelProducts.Add(product);
                            continue;
                        }

                        // Only a Y range outside the stored bounds changes this product's MinY and
                        // MaxY.
                        if (isMinMaxOutsideGraph)
                        {
                            if (IsYAxisLog())
                            {
                                // The range is widened to whole decades, never fewer than the
                                // saved count. For example, Y from 0.5 to 2000 gives begExp -1 and
                                // ceil(3.301) = 4, so 5 cycles; MinY becomes 0.1 and MaxY becomes
                                // 0.1 × 10^5 = 10000.
                                var begExp = (int)Math.Floor(Math.Log10(productMinPlotY));
                                var log = (byte)((int)Math.Ceiling(Math.Log10(productMaxPlotY)) - begExp);
                                if (NonBiggieValues.NumLogCycles > log)
                                    log = NonBiggieValues.NumLogCycles;

                                GraphData.NumLogCycles = log;
                                if (log > maxLogCycles)
                                    maxLogCycles = log;

                                product.MinY = 1 * Math.Pow(10, begExp);
                                product.MaxY = product.MinY * Math.Pow(10, log);
                            }
                            else // Linear
                            {
                                // Adds a 10% margin at each end: 100 to 500 becomes 90 to 550.
                                product.MinY = productMinPlotY * 0.9;
                                product.MaxY = productMaxPlotY * 1.1;
                            }
                        }
                        else
                        {
                            // The Y range fits, so the saved log cycles and the stored unzoomed
                            // bounds are used.
                            GraphData.NumLogCycles = NonBiggieValues.NumLogCycles;
                            product.MinY = product.UnzoomedYVals.YMin;
                            product.MaxY = product.UnzoomedYVals.YMax;
                        }
                        
                        if (isProdMinMaxOutsideGraph)
                        {
                            // A linear X axis only ever widens across products. For example,
                            // minCum 1000 against RCXMin 950 lowers RCXMin to 900. A log X axis is
                            // replaced by whole decades around this product: 250 to 80000 gives
                            // begExp 2 and 5 − 2 = 3 cycles, so 100 to 100000.
                            if (IsXAxisLinear())
                            {
                                if (productMinCum * 0.9 < GraphData.RCXMin)
                                    GraphData.RCXMin = productMinCum * 0.9;
                                if (productMaxCum * 1.1 > GraphData.RCXMax)
                                    GraphData.RCXMax = productMaxCum * 1.1;
                            }
                            else // log
                            {
                                var begExp = (int)Math.Floor(Math.Log10(productMinCum));
                                var log = (int)Math.Ceiling(Math.Log10(productMaxCum)) - begExp;
                                if (NonBiggieValues.XLogCycles > log)
                                    log = NonBiggieValues.XLogCycles;

                                GraphData.XLogCycles = log;
                                GraphData.RCXMin = Math.Pow(10, begExp);
                                GraphData.RCXMax = GraphData.RCXMin * Math.Pow(10, log);
                            }
                        }
                        else
                        {
                            // The cumulative range fits, so the X range and X log cycles are set
                            // back to the saved values.
                            GraphData.XLogCycles = NonBiggieValues.XLogCycles;
                            GraphData.RCXMin = NonBiggieValues.RCXMin;
                            GraphData.RCXMax = NonBiggieValues.RCXMax;
                        }
                        product.UpdateAxisLabels();
                    }

                    // rate-cum graphs don't have biggieYVals, so create them from the existing Y boundaries
                    if (IsYAxisLog())
                    {
                        // On a log axis, the largest decade count found is written to both
                        // NumLogCycles and BiggieLogCycles, but only when it is positive.
                        if ((GraphData.NumLogCycles != maxLogCycles) || GraphData.BiggieLogCycles != maxLogCycles)
                        {
                            if (maxLogCycles > 0)
                            {
                                GraphData.NumLogCycles = (byte)maxLogCycles;
                                GraphData.BiggieLogCycles = (byte)maxLogCycles;
                            }
                        }
                    }
                    // Only a log axis changes staggered products: MinY is raised to at least 1,
                    // and MaxY spans NumLogCycles decades. For example, MinY 0 with 3 cycles gives
                    // 1 to 1000.
                    foreach (var graphProduct in staggeredLabelProducts)
                    {
                        if (IsYAxisLog())
                        {
                            if (graphProduct.MinY <= 0)
                                graphProduct.MinY = 1;
                            graphProduct.MaxY = graphProduct.MinY * Math.Pow(10, GraphData.NumLogCycles);
                            graphProduct.UpdateAxisLabels();
                        }
                    }

                    // Every product is marked as fitted, including staggered ones.
                    if (fitToWindow)
                    {
                        foreach (var product in Products)
                        {
                            product.BiggieSized = true;
                        }
                    }

                    // The rate-cum path always redraws, whatever the redraw argument is.
                    MakeDirty();
                    RebuildIfDirtyAndVisible(false);

                    return;
                }

                // Forecast or Time-Rate //
                double minY = 0, maxY = 0;
                // Time-rate fitting first resets the year window and log cycles to the saved
                // definition. Any other graph style returns here without a redraw.
                if (GraphStyle == GraphStyleEnum.rateTime || GraphStyle == GraphStyleEnum.rateTime)
                {
                    GraphData.UpdateGraphStartEnd(NonBiggieValues.RTStartYear, NonBiggieValues.RTNumberYears);

                    // sync graph num log cycles with ProdDataModel num log cycles
                    if (IsYAxisLog())
                    {
                        GraphData.NumLogCycles = NonBiggieValues.NumLogCycles;
                    }
                    else
                    {
                        GraphData.NumLogCycles = 0;
                    }
                }
                else
                {
                    return;
                }

                // Without a valid start and end date, the method returns early with no redraw.
                if (!GraphData.GetGraphStartDate(out var graphMinDate))
                    return;
                if (!GraphData.GetGraphEndDate(out var graphMaxDate))
                    return;

                // The working dates start as the current window and are only ever widened by the
                // products below.
                var updatedMinDate = graphMinDate;
                var updatedMaxDate = graphMaxDate;

                int biggieLogCycles = GraphData.NumLogCycles; // we need this if there are any regressed forecast segments whose Y-range is bigger than the currrent value

                // Set whenever a product widens either date. The year update after the loop
                // requires it.
                var needToUpdateBiggieStartEndYears = false;
                foreach (var product in Products)
                {
                    var needBiggieDate = false;
                    if (product.IsNonBaseProduct) // a forcast product that has regressed against another product
                    {
                        // CaseData.EclDate is read once and reused. An invalid date is cleared,
                        // which sends this and every later non-base product to the staggered list.
                        if (!graphStartTime.HasValue)
                        {
                            // find where history of regressed forecast products begin
                            graphStartTime = CaseData.EclDate;
                            if (graphStartTime.HasValue && !graphStartTime.Value.DateIsValid())
                                graphStartTime = new DateTime?();
                        }

                        if (!graphStartTime.HasValue)
                        {
                            staggeredLabelProducts.Add(product);
                            continue; // leave updatedMinDate and updatedMaxDate with current graph start and end, don't modify updatedStartTime & updatedEndTime
                        }

                        // A non-base product extends the window back to the case start date and
                        // forward to the stored ECL date.
                        if (!updatedMinDate.DateIsValid() || (GraphData.CaseData.GetCaseStartDate().DateIsValid() && GraphData.CaseData.GetCaseStartDate() < updatedMinDate))
                        {
                            updatedMinDate = GraphData.CaseData.GetCaseStartDate();
                            needToUpdateBiggieStartEndYears = true;
                        }

                        if (!updatedMaxDate.DateIsValid() || (graphStartTime.Value > updatedMaxDate))
                        {
                            updatedMaxDate = graphStartTime.Value;
                            needToUpdateBiggieStartEndYears = true;
                        }

                        // at this point we don't need all date values of the Regressed Forecast product, we only need the Y values of the graph start and graph end, so only need to run these two queries
                        // the Y value of the graph start date
                        if (!ProductsUtil.GetRateVDate(product, updatedMinDate, true, ref minY))
                        {
                            staggeredLabelProducts.Add(product);
                            continue;
                        }

                        // A negative rate at the window start also makes the product staggered.
                        // The rate at the window end is read and checked the same way.
                        if (minY < 0)
                        {
                            staggeredLabelProducts.Add(product);
                            continue;
                        }

                        // the Y value of the graph end date
                        if (!ProductsUtil.GetRateVDate(product, updatedMaxDate, true, ref maxY))
                        {
                            staggeredLabelProducts.Add(product);
                            continue;
                        }

                        if (maxY < 0)
                        {
                            staggeredLabelProducts.Add(product);
                            continue;
                        }
                    }
                    else // a non-forecast product that has no regression
                    {
                        // A base product widens the window to its own formation dates when they
                        // are valid. An invalid working date is always replaced.
                        if (!updatedMinDate.DateIsValid() || (product.MinFormDate.DateIsValid() && product.MinFormDate < updatedMinDate))
                        {
                            updatedMinDate = product.MinFormDate;
                            needToUpdateBiggieStartEndYears = true;
                        }

                        if (!updatedMaxDate.DateIsValid() || (product.MaxFormDate.DateIsValid() && product.MaxFormDate > updatedMaxDate))
                        {
                            updatedMaxDate = product.MaxFormDate;
                            needToUpdateBiggieStartEndYears = true;
                        }

                        var needToGetSegmentValues = false;
                        // The product's plot range is used when the axis allows it: a log axis
                        // needs both ends positive, a linear axis needs a nonzero end.
                        // needToGetSegmentValues is set in that case, and the segment lookup below
                        // is then skipped.
                        if (IsYAxisLog())
                        {
                            if (product.MinPlotY > 0 && product.MaxPlotY > 0)
                            {
                                minY = product.MinPlotY;
                                maxY = product.MaxPlotY;
                                needToGetSegmentValues = true;
                            }
                        }
                        else
                        {
                            if (!Utils.NumberEqualsZero(product.MinPlotY) || !Utils.NumberEqualsZero(product.MaxPlotY))
                            {
                                minY = product.MinPlotY;
                                maxY = product.MaxPlotY;
                                needToGetSegmentValues = true;
                            }
                        }

                        // Without a plot range, cached segment rates are tried first. If that
                        // fails, rates are read one second inside each end of the formation date
                        // range, and needBiggieDate records that the values came from dates.
                        if (!needToGetSegmentValues && !FindSegmentMinMaxY(product, ref minY, ref maxY))
                        {
                            if (!ProductsUtil.GetRateVDate(product, product.MinFormDate.AddSeconds(1), true, ref minY))
                            {
                                staggeredLabelProducts.Add(product);
                                continue;
                            }
                            if (minY < 0)
                            {
                                staggeredLabelProducts.Add(product);
                                continue;
                            }

                            if (!ProductsUtil.GetRateVDate(product, product.MaxFormDate.AddSeconds(-1), true, ref maxY))
                            {
                                staggeredLabelProducts.Add(product);
                                continue;
                            }
                            if (maxY < 0)
                            {
                                staggeredLabelProducts.Add(product);
                                continue;
                            }
                            needBiggieDate = true;
                        }
                    }

                    // Min above max sends the product to the staggered list, except for date-read
                    // values, whose order follows the dates rather than the values. The Math.Min
                    // and Math.Max below put them in order.
                    if (minY > maxY && !needBiggieDate)
                    {
                        staggeredLabelProducts.Add(product);
                        continue;
                    }

                    // A log axis needs both ends above zero; a linear axis allows a minimum of 0
                    // but needs a positive maximum.
                    if (IsYAxisLog())
                    {
                        if (minY <= 0 || maxY <= 0)
                        {
                            staggeredLabelProducts.Add(product);
                            continue;
                        }
                    }
                    else
                    {
                        if (minY < 0 || maxY <= 0)
                        {
                            staggeredLabelProducts.Add(product);
                            continue;
                        }
                    }

                    // The range is ordered and scaled. For example, minY 800, maxY 50 and a factor
                    // of 2 give 100 to 1600.
                    var productMinY = Math.Min(minY, maxY) * product.YConversionFactor;
                    var productMaxY = Math.Max(minY, maxY) * product.YConversionFactor;

                    if (!GetProductBiggieYVals(product, productMinY, productMaxY, ref biggieLogCycles)) // the second YConversion occurs in the Function GetProductBiggieYVals
                    {
                        staggeredLabelProducts.Add(product); // there was an error in the equation in Function GetProductBiggieYVals, so make it a staggered label
                    }
                    else
                    {
                        // update latest biggieLogCycles if necessary
                        if (biggieLogCycles > maxLogCycles)
                            maxLogCycles = biggieLogCycles;

                        // The bounds the helper stored on the product are copied into BiggieYVals
                        // and listed on GraphData.
                        product.BiggieYVals.YMin = product.MinY;
                        product.BiggieYVals.YMax = product.MaxY;
                        GraphData.BiggleYValues.Add(product.BiggieYVals);
                    }
                }

                // The years change only when both dates are valid, correctly ordered, and some
                // product widened them.
                if (updatedMinDate.DateIsValid() && updatedMaxDate.DateIsValid() &&
                    (updatedMaxDate > updatedMinDate) && needToUpdateBiggieStartEndYears)
                {
                    // The start year moves only when the earliest date's year, minus one, falls
                    // before RTStartYear. It then moves to two years before that date's year. With
                    // start S and an earliest year of S − 4, the new start is S − 6.
                    var updatedStartYear = GraphData.RTStartYear;
                    // needToUpdateMaxYear holds a year count and is passed as the second argument
                    // to UpdateGraphStartEnd. A span over 200 years uses the selected product's
                    // last formation year plus 3. Otherwise, a last year beyond the shown range
                    // uses that year plus 3. For example, with start S and 20 years shown, the
                    // last shown year is S + 19; a max year of S + 25 gives 28.
                    var needToUpdateMaxYear = GraphData.RTStartYear;
                    if (updatedMinDate.Year - 1 < GraphData.RTStartYear)
                    {
                        updatedStartYear = updatedMinDate.Year - 2;
                    }

                    if ((updatedMaxDate - updatedMinDate).TotalDays / GlobalConst.DAYS_PER_YEAR > 200
                        && SelectedProduct != null && SelectedProduct.MaxFormDate.DateIsValid())
                    {
                        needToUpdateMaxYear = SelectedProduct.MaxFormDate.Year + 3 - GraphData.RTStartYear;
                    }
                    else if (updatedMaxDate.Year > GraphData.RTStartYear + GraphData.RTNumberYears - 1)
                    {
                        needToUpdateMaxYear = updatedMaxDate.Year + 3 - GraphData.RTStartYear;
                    }

                    GraphData.UpdateGraphStartEnd(updatedStartYear, needToUpdateMaxYear);

                    // The resulting time-rate window is recorded as the fitted start year and year
                    // count.
                    GraphData.BiggieStartYear = GraphData.RTStartYear;
                    GraphData.BiggieNumberYears = GraphData.RTNumberYears;
                }

                // On a log axis, the largest decade count is applied if positive. Staggered
                // products then get that many decades upward from a MinY of at least 1.
                if (IsYAxisLog())
                {
                    if ((GraphData.NumLogCycles != maxLogCycles) || GraphData.BiggieLogCycles != maxLogCycles)
                    {
                        if (maxLogCycles > 0)
                        {
                            GraphData.NumLogCycles = (byte)maxLogCycles;
                            GraphData.BiggieLogCycles = (byte)maxLogCycles;
                        }
                    }

                    foreach (var graphProduct in staggeredLabelProducts)
                    {
                        if (graphProduct.MinY <= 0)
                            graphProduct.MinY = 1;
                        graphProduct.MaxY = graphProduct.MinY * Math.Pow(10, GraphData.NumLogCycles);
                        graphProduct.UpdateAxisLabels();
                    }
                }

                // Unlike rate-cum, the time-rate path redraws only when asked, but labels are
                // always refreshed.
                if (redraw)
                {
                    MakeDirty();
                    RebuildIfDirtyAndVisible(false);
                }

                foreach (var product in Products)
                {
                    product.UpdateAxisLabels();
                }
            }
            finally
            {
                // Runs after every exit, including exceptions.
                GraphManager.Editor.OnZoomModeChanged();
            }
        }

        /// <summary>
        /// Takes a range already multiplied by YConversionFactor. It raises numLogCycles to this
        /// range's decade count, sets product.MinY and MaxY, and divides them by the factor so they
        /// are stored unconverted. For example, 3 to 4500 gives decades 0 and 4, so 4 cycles.
        /// </summary>
        private bool GetProductBiggieYVals(GraphProductViewModel product, double minY, double maxY, ref int numLogCycles)
        {
            // we must adjust minY and maxY so that the maximum qualifier will be displayed correctly
            // find out which qualifies has the maximum Y value
            // for W&V linear forecast regression lines, we have to extrapolate all qualifier values, because
            // the base qualifier YValues are not necessarily the fastest increasing or the highest value - we have to extrapolate to see which has
            // the highest values
            double maxLogExp, minLogExp;

            // Floor and ceiling of log10 give the enclosing whole decades. For 3 to 4500, these
            // are 10^0 and 10^4.
            minLogExp = Math.Floor(Math.Log10(minY));
            maxLogExp = Math.Ceiling(Math.Log10(maxY));

            var logCycles = (int)(maxLogExp - minLogExp);
            if (logCycles > numLogCycles)
                numLogCycles = logCycles;

            var modifiedMin = false;
            // The top is adjusted only when the range goes above the product's current MaxY.
            if (maxY > product.MaxY)
            {
                if (IsYAxisLinear())
                {
                    for (int ii = 1; ii <= 50; ii++)
                    {
                        if (product.MaxY * ii > maxY)
                        {
                            product.MaxY = product.MaxY * ii / product.YConversionFactor;
                            break;
                        }
                    }

                    // The linear maximum is rounded up to a multiple of 5 at a scale where it is
                    // at least 10. For example, 23 gives 25. For 0.37, pow is ceil(log10 27.03) =
                    // 2, ceil(37 / 5) × 5 = 40, and 40 / 100 gives 0.4.
                    if (maxY < 1)
                    {
                        var pow = Math.Ceiling(Math.Log10(10 / maxY));
                        var maxTemp = Math.Ceiling(maxY * Math.Pow(10, pow) / 5) * 5;
                        product.MaxY = maxTemp / Math.Pow(10, pow) / product.YConversionFactor;
                    }
                    else
                    {
                        product.MaxY = Math.Ceiling(maxY / 5) * 5 / product.YConversionFactor;
                    }
                }
                else // Log
                {
                    // The selected product keeps its top decade fixed and counts numLogCycles
                    // decades down from it. Other products keep their bottom decade fixed and
                    // count up.
                    if (product.ProductId == SelectedProductId)
                    {
                        product.MaxY = Math.Pow(10, maxLogExp);
                        product.MinY = product.MaxY / Math.Pow(10, numLogCycles);
                    }
                    else
                    {
                        product.MinY = Math.Pow(10, minLogExp);
                        product.MaxY = product.MinY * Math.Pow(10, numLogCycles);
                    }
                    product.MinY /= product.YConversionFactor;
                    product.MaxY /= product.YConversionFactor;
                    // Recording that both bounds were set lets the minimum step below skip
                    // recomputing them.
                    modifiedMin = true;
                }
            }

            var modifiedMax = false;
            // A range below MinY drops a linear minimum to 0. On a log axis, both bounds are
            // recomputed from the bottom decade unless the step above already set them.
            if (minY < product.MinY)
            {
                if (IsYAxisLinear())
                {
                    product.MinY = 0;
                }
                else // Log
                {
                    if (!modifiedMin)
                    {
                        product.MinY = Math.Pow(10, minLogExp);
                        product.MaxY = product.MinY * Math.Pow(10, numLogCycles);
                        product.MinY /= product.YConversionFactor;
                        product.MaxY /= product.YConversionFactor;
                    }
                }
                modifiedMax = true;
            }

            // If neither bound was exceeded on a log axis, the bounds are still snapped to whole
            // decades, the same way as above.
            if (IsYAxisLog() && !modifiedMax && !modifiedMin)
            {
                if (product.ProductId == SelectedProductId)
                {
                    product.MaxY = Math.Pow(10, maxLogExp);
                    product.MinY = product.MaxY / Math.Pow(10, numLogCycles);
                }
                else
                {
                    product.MinY = Math.Pow(10, minLogExp);
                    product.MaxY = product.MinY * Math.Pow(10, numLogCycles);
                }
                product.MinY /= product.YConversionFactor;
                product.MaxY /= product.YConversionFactor;
            }

            return true;
        }

        /// <summary>
        /// Uses the segment cache values if they are available, if not, needs to retrieve the values
        /// the cache flow can change throughout the function, because it might break later if it hits a -1 value
        /// </summary>
        /// <param name="product"></param>
        /// <param name="minDateY"></param>
        /// <param name="maxDateY"></param>
        /// <returns></returns>
        private bool FindSegmentMinMaxY(GraphProductViewModel product, ref double minDateY, ref double maxDateY)
        {
            // -1 stays when no segment has cached rates. The caller's values are only widened,
            // never narrowed.
            double productMinDateY = -1, productMaxDateY = -1;

            foreach (var segment in product.Segments)
            {
                // Segments without cached values, or with an empty rate list, are skipped.
                if (CacheSegmentValues.GetSegmentValues(segment, out _, out var segmentRateList) &&
                    segmentRateList.Count > 0)
                {
                    productMinDateY = segmentRateList.Min();
                    productMaxDateY = segmentRateList.Max();

                    if (productMaxDateY > maxDateY)
                        maxDateY = productMaxDateY;
                    if (productMinDateY < minDateY)
                        minDateY = productMinDateY;
                }
            }
            // False when no segment had cached rates, or when the last segment read had a negative
            // rate. The caller's values may already have been widened in that case.
            if (productMinDateY < 0 || productMaxDateY < 0)
            {
                return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Returns the segment itself when its product is on this graph. Otherwise it returns the
        /// first segment with the same BegDate from a product matched by ProductId or by
        /// SegmentUnion.ProductId, or null when there is none.
        /// </summary>
        public SegmentViewModel HasMatchingSegment(SegmentViewModel segment)
        {
            if (segment == null)
                return null;

            if (segment.GraphProduct != null && Products.Contains(segment.GraphProduct))
            {
                return segment;
            }

            var segmentProductId = segment.ProductId;
            // Products are checked in list order, so the first product with a matching start date
            // wins.
            foreach (var product in Products.Where(p => p.ProductId == segmentProductId || p.SegmentUnion.ProductId == segmentProductId).ToList())
            {
                var seg = product.Segments.FirstOrDefault(s => s.BegDate == segment.BegDate);
                if (seg != null)
                    return seg;
            }

            return null;
        }

        public void UpdateGraph(SegmentViewModel segment)
        {
            // Redraws without history.
            UpdateGraph(false);
        }
        public void UpdateGraph(bool updateHistory)
        {
            // Non-base products are drawn first, before projections, history and labels.
            DrawNonBaseProducts(false, -1);

            // A single calendar time is used as the cutoff for this whole redraw.
            var calendarTime = DateTime.Now; // use current Calendar Time for Calendar Time Cutoff

            if (SelectedProduct != null)
            {
                // Projections are drawn only for a selected product. The dragging flag is passed
                // both as is and negated.
                DisplayProjections.DrawProjections(
                    SelectedProduct.ScenarioId, 0,
                    true, SelectedProduct, !GraphManager.DraggingSegment,
                    calendarTime, GraphManager.DraggingSegment);
            }

            if (updateHistory)
            {
                DrawHistory();
            }

            // Reference line hot points are drawn only on the active graph.
            if (this == GraphManager.ActiveGraph && CanDrawReferenceLines)
                GraphManager.DrawReferenceLineHotPoints();

            if (Titles.AreEnabled)
            {
                Titles.Display(TitlesLocationEnum.TopTitles);
                Titles.Display(TitlesLocationEnum.BottomTitles);
            }

            if (!GraphManager.DraggingSegment)
            {
                // ECL report lines are skipped while a segment is being dragged.
                DrawReportEclLines();
            }
        }

        public void AddDisplayQualifier(int qualifierId)
        {
            // Segments of unselected qualifiers are removed before the editor check, so they go
            // even when there is no editor.
            RemoveNonSelectedQualifierSegments();

            if (GraphManager.Editor == null)
            {
                return;
            }

            // When the primary qualifier is selected, its projections are undimmed, and no other
            // qualifier is drawn.
            if (GraphManager.Editor.PrimaryQualifierSelected)
            {
                if (FlexChartControl != null)
                {
                    foreach (var product in Products)
                    {
                        FlexChartControl.DimPrimaryQualifierProjections(false, product);
                    }
                }

                return;
            }

            // The display entry and the scenario tree entry are both found by the active scenario
            // id.
            var scenarioInfo = DisplayProjections.ScenarioList.FirstOrDefault(s => s.corpScenarioId == GraphManager.ActiveScenario);
            var scenario = CaseData.ScenarioTreeList.ScenarioTreeList.FirstOrDefault(s => s.CorpScenarioId == GraphManager.ActiveScenario);
            if (scenario == null)
                return;

            var qualifierList = scenario.QualifierList;
            if (qualifierList == null || qualifierList.Count == 0)
                return;

            var qualifier = qualifierList.FirstOrDefault(q => q.CorpQualifierId == qualifierId);
            if (qualifier == null)
                return;

            // The qualifier's name and abbreviation are written into the display entry that is
            // passed to the drawing calls.
            scenarioInfo.qualifierName = qualifier.QualifierName;
            scenarioInfo.qualifierAbbr = qualifier.QualifierAbbr;

            foreach (var product in Products)
            {
                // Rate-cum graphs draw the qualifier segment directly. Other styles need
                // projection dates from GetProdDates, and a product without them is skipped.
                if (GraphStyle == GraphStyleEnum.rateCum)
                {
                    product.GraphEndLabel = true; // shows the end label beyond the graph forecast scenarios
                    DisplayProjections.DrawQualifiersRCSegment(product, qualifierId, GraphManager.ActiveScenario, scenarioInfo);
                }
                else
                {
                    if (GraphManager.GetProdDates(CaseData, GraphManager.ActiveScenario, qualifierId, product.ProductId, false, out var prodDates))
                    {
                        product.GraphEndLabel = true; // shows the end label beyond the graph forecast scenarios
                        DisplayProjections.DrawQualifiersRTSegment(product, qualifierId, ref scenarioInfo, prodDates.minProjDate, prodDates.maxProjDate);
                    }
                }
            }

            // Primary projections are dimmed after the qualifier segments are drawn.
            if (FlexChartControl != null)
            {
                foreach (var product in Products)
                {
                    FlexChartControl.DimPrimaryQualifierProjections(true, product);
                }
            }
        }

        // if there is a non-default scenario/qualifier dominant segment, it will need to be removed before drawing a new dominant segment
        // either the removed segment should be redrawn as a non-dominant, or it should be redrawn as the new dominant segment
        public void RemoveNonSelectedQualifierSegments()
        {
            // The scenario tree is refreshed first, so the selection flags read below are current.
            GraphData.UpdateScenarioTree();

            var scenario = CaseData.ScenarioTreeList.ScenarioTreeList.FirstOrDefault(s => s.IsDefault); // there can only ever be 1 default scenario
            if (scenario == null)
                return;

            var qualifierList = scenario.QualifierList;
            if (qualifierList == null)
                return;

            // Each qualifier of the default scenario that is not selected has its segments
            // removed.
            var qualifierIds = qualifierList.Where(q => !q.IsSelected).ToList();
            if (qualifierIds.Count == 0)
                return;

            foreach (var qualifier in qualifierIds)
            {
                RemoveNonActiveScenQualSegments(qualifier.CorpQualifierId);
            }
        }

        public bool UpdateProductProdDates(ForecastProductViewModel product)
        {
            // Uses the active scenario and qualifier 0. The six dates are copied only when the
            // lookup succeeds, and the result is true in both cases.
            if (GraphManager.GetProdDates(CaseData, CaseData.ActiveScenario.CorpScenarioId, 0, product.ProductId, false, out var prodDates))
            {
                product.MinHistoryDate = prodDates.minHistDate;
                product.MaxHistoryDate = prodDates.maxHistDate;
                product.MinProjectionDate = prodDates.minProjDate;
                product.MaxProjectionDate = prodDates.maxProjDate;
                product.MinFormDate = prodDates.minFormDate;
                product.MaxFormDate = prodDates.maxFormDate;
            }
            return true;
        }

        #region FixedGraphSize - need it here for now to access the Products collection needed by MakeBiggieSize() Mothod
        /// <summary>
        /// Resolved through GetForecastProductById using MajorPhaseProductId.
        /// </summary>
        public ForecastProductViewModel MajorPhaseProduct
        {
            get 
            {
                //The MajorPhase Product must be a forecast product, and must support SegmentEditing
                return GetForecastProductById(MajorPhaseProductId);
            }
        }

        /// <summary>
        /// Returns the forecast product with the given id, taken from the graph's products when present,
        /// otherwise from the case data.
        /// </summary>
        /// <returns></returns>
        public ForecastProductViewModel GetForecastProductById(int productId)
        {
            ForecastProductViewModel prod = null;

            // First try to find the forecast product in the products list of forecast products present.
            if (Products != null)
            {
                // Only products on the graph that support segment editing are matched here.
                // Otherwise the case data's ribbon product is returned, which may be null.
                prod = Products.FirstOrDefault(p => p.SupportsSegmentEditing && p.ProductId == productId);
                if (prod != null) return prod;
            }

            prod = CaseData.GetRibbonProduct(productId);
            return prod;
        }
        #endregion
    }
}
