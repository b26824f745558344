/*
 * Turns production history and chart products into plotted points and axis state, and routes mouse
 * actions from the chart control back into the view model. FillXYValues maps history months to
 * chart X/Y points after a history cutoff and Y-range clamping, and LoadProducts rebuilds Products
 * and their pre-cumulative values before InitializeChartProducts pushes them to the chart.
 * GetDMinPoint is handed to the chart as a callback and works out where the minimum-decline marker
 * sits for the selected segment. OnFlexChartMouseInteraction is the single dispatcher for chart
 * mouse events and relies on shared fields such as SelectedSegment, GraphState and the mouse-down
 * X-axis values set between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using PRIVARA.Common;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.Graphics.ProjectSettings;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.ViewModels;
using PRIVARA.Utilities.Extensions;
using PRIVARA.Constants;
using BralaNor;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.PhdSql.GraphPrint;
using System.Windows.Media;
using SegmentViewModel = PRIVARA.Graphics.ViewModels.SegmentViewModel;


namespace PRIVARA.Graphics
{
    public partial class GraphViewModel : NotifiableDataViewModel
    {
        /// <summary>
        /// Appends one chart point per kept history value to caseSeriesData. It returns without
        /// adding anything when there is no product, no values, or no valid graph start date.
        /// Values must be in month order, because the cutoff is measured back from the last
        /// element.
        /// </summary>
        public void FillXYValues(GraphProductViewModel matchingProduct, List<ProductionValue> productionValues,
            bool isDaily, CaseSeriesData caseSeriesData)
        {
            if (matchingProduct == null)
            {
                return;
            }

            if (!productionValues.Any())
            {
                return;
            }

            if (!GraphData.GetGraphStartDate(out DateTime graphStartDate))
            {
                return;
            }

            // The cutoff starts at the first month, so by default every value is kept. A positive
            // DailyMonths or TestMonths moves it back from the last month instead. For example, a
            // last value in June with a setting of 6 gives a cutoff of the preceding December, and
            // earlier points are skipped.
            var keepHistory = productionValues[0].ProductionMonth;
            if (isDaily)
            {
                if (GraphSettingsViewModel.Instance.DailyMonths > 0)
                {
                    keepHistory = productionValues[productionValues.Count - 1].ProductionMonth
                        .AddMonths(-GraphSettingsViewModel.Instance.DailyMonths);
                }
            }
            else
            {
                if (GraphSettingsViewModel.Instance.TestMonths > 0)
                {
                    keepHistory = productionValues[productionValues.Count - 1].ProductionMonth
                        .AddMonths(-GraphSettingsViewModel.Instance.TestMonths);
                }
            }

            foreach (var pdData in productionValues)
            {
                // X and Y start at -1 so that a point whose position is never set fails the
                // positive check at the end and is dropped.
                var x = -1.0;
                var y = -1.0;
                var rate = pdData.ProductionAmount;
                var d = pdData.ProductionMonth;
                if (d < keepHistory)
                {
                    continue;
                }

                // Get X and Y position
                if (GraphData.RtAxisStyle == RTXAxisStyleEnum.MatBalTime)
                {
                    x = DisplayProjections.DateToRTXPosMBT(d, rate = rate / 1);
                    y = MonthlyRateToYPos(rate, d, matchingProduct, true,
                        ProdRoleEnum.history);
                }
                else
                {
                    x = DateToRTXPos(d, graphStartDate, true);
                }

                // The rate is scaled into display units before the clamping tests, so those tests
                // compare it against MinY and MaxY scaled by the same factor.
                rate *= matchingProduct.YConversionFactor;

                // Daily values shown on a volume-per-month axis are multiplied by the number of
                // days GetDays returns for that product and month.
                if (isDaily && (GraphBaseUnitEnum)GraphData.BaseUnit == GraphBaseUnitEnum.VolPerMonth)
                {
                    rate *= GetDays(matchingProduct, d);
                }

                // Zero or negative rates cannot be drawn as they are. With out-of-bounds display
                // on, they sit just under the scaled minimum, at 99 percent of it. Otherwise they
                // go to a tenth of the unscaled MinY.
                if (rate <= 0)
                {
                    if (GraphManager.ShowOOBYValues)
                    {
                        // Values that have reached zero must have YPos filled in properly
                        y = matchingProduct.MinY * matchingProduct.YConversionFactor * .99;
                    }
                    else
                    {
                        y = matchingProduct.MinY * .1;
                    }
                }
                else if (rate > (matchingProduct.MaxY * matchingProduct.YConversionFactor) && GraphManager.ShowOOBYValues)
                {
                    y = matchingProduct.MaxY * matchingProduct.YConversionFactor;
                }
                else if (rate < (matchingProduct.MinY * matchingProduct.YConversionFactor) && GraphManager.ShowOOBYValues)
                {
                    y = matchingProduct.MinY * matchingProduct.YConversionFactor;

                }
                else
                {
                    y = rate;
                }

                // Only points with both coordinates positive are added.
                if (y > 0 && x > 0)
                {
                    caseSeriesData.Add(new SegmentDataPoint(x, y));
                }
            }


        }

        /// <summary>
        /// Replaces Products, either reloading them from GraphData or taking the existing list, and
        /// clears product and segment selection. It then gives each product a pre-cumulative value
        /// and sets XAxisPreCumValue from the major phase product.
        /// </summary>
        public void LoadProducts(bool reloadProducts)
        {
            ReferenceLineType? selectedRefLine = null;

            // The reference line selected on the chart is read before the reload, so it can be
            // selected again once the new products and lines are in place.
            if (reloadProducts)
            {
                selectedRefLine = FlexChartControl.SelectedReferenceLineType;
            }

            Products = reloadProducts ? GraphData.LoadGraphProducts() : GraphData.GetGraphProducts();

            SelectedProduct = null;
            SelectedSegment = null;

            // Only the interactive output mode tells the editor that the selection is now empty.
            if (Output == GraphOutputMode.Default)
            {
                GraphManager.Editor?.OnGraphSelected(null, null);
            }

            double? majorProdCum = null;
            double? cumValue = 0;

            // Base products get their own pre-cumulative value, with null treated as 0. Non-base
            // products take whatever cumValue is left from the most recent base product before
            // them in the list, or 0 if none came before.
            foreach (var product in Products)
            {
                if (!product.IsNonBaseProduct)
                {
                    cumValue = ProductsUtil.GetPreCumValue(product);
                    if (!cumValue.HasValue)
                    {
                        cumValue = 0;
                    }
                    else if (product.ProductId == MajorPhaseProductId)
                    {
                        majorProdCum = cumValue.Value;
                    }
                }

                product.PreCumValue = cumValue.Value;
            }

            // In rate-versus-cum style the major phase product is looked up directly when the loop
            // did not record its cumulative value. If that still yields nothing, XAxisPreCumValue
            // falls back to 0.
            if (GraphStyle == GraphStyleEnum.rateCum && majorProdCum == null)
            {
                if (MajorPhaseProduct is GraphProductViewModel graphProd)
                {
                    majorProdCum = ProductsUtil.GetPreCumValue(graphProd);
                }
            }

            XAxisPreCumValue = majorProdCum ?? 0;

            // The reselection is queued on the UI dispatcher instead of running inline. The lambda
            // searches ReferenceLines only when it runs, after the work now in progress has
            // finished.
            if (reloadProducts && selectedRefLine.HasValue)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        SelectReferenceLine(ReferenceLines.FirstOrDefault(r => r.LineType == selectedRefLine.Value));
                    }));
            }
        }

        /// <summary>
        /// Selects a reference line on the chart only if lines can be drawn and that line type is
        /// active on this graph. Focus and selection are set first. Hot points are drawn only when
        /// the line has at least two X values and was built for the current X-axis style.
        /// </summary>
        private void SelectReferenceLine(ReferenceLine refLine)
        {
            if (refLine == null || !CanDrawReferenceLines)
            {
                return;
            }
            if (!IsRefLineActiveOnGraph(refLine.LineType))
            {
                return;
            }
            refLine.HasFocus = true;
            FlexChartControl.SelectReferenceLine(refLine.LineType);
            GraphManager.SelectedReferenceLine = (int)refLine.LineType;
            if (refLine.XValues == null || refLine.XValues.Count < 2 || refLine.XAxisType != GraphData.RtAxisStyle)
            {
                return;
            }
            DisplayProjections.DrawReferenceLineHotPoints(refLine.XValues, refLine.YValues, refLine);
        }

        /// <summary>
        /// Rebuilds the chart's product series from scratch. A product is added only when SetScales
        /// accepts it. End-point labels are loaded after every product has been added.
        /// </summary>
        public void InitializeChartProducts()
        {
            FlexChartControl.RemoveAllProducts();
            YAxisLabelsData.ClearTitles();
            foreach (var product in Products)
            {
                if (YAxisLabelsData.SetScales(product, evaluateStartEndData: true))
                {
                    FlexChartControl.AddProduct(product);
                }
            }

            FlexChartControl.LoadEndPointLabels();
        }

        /// <summary>
        /// Returns null when either the product ID or the segment index has no match, and the first
        /// match when there are several.
        /// </summary>
        public SegmentViewModel FindSegment(int productId, int segmentIndex)
        {
            var prod = Products.FirstOrDefault(p => p.ProductId == productId);
            if (prod != null)
            {
                var seg = prod.Segments.FirstOrDefault(s => s.SegmentIndex == segmentIndex);
                if (seg != null)
                {
                    return seg;
                }
            }
            return null;
        }

        /// <summary>
        /// Renumbers ProductOrder to 0..n-1 following the current order, which closes any gaps or
        /// duplicates. With more than three products, if more than three titles end up on the same
        /// side, every title is reassigned alternately Right, Left, Right and so on. For example,
        /// five products with four on the Right become R, L, R, L, R.
        /// </summary>
        public void ValidateAxisTiTles()
        {
            var products = Products.OrderBy(p => p.ProductOrder).ToList();
            for (var i = 0; i < products.Count; i++)
            {
                products[i].ProductOrder = i;
            }

            const int maxSamePositions = 3;
            if (products.Count <= maxSamePositions)
            {
                return;
            }
            // The names topCount and bottomCount stand for titles on the Right and titles anywhere
            // else.
            var topCount = products.Count(p => p.TitlePosition == TitlePositionEnum.Right);
            var bottomCount = products.Count - topCount;
            if (topCount <= maxSamePositions && bottomCount <= maxSamePositions)
            {
                return;
            }

            var newPos = TitlePositionEnum.Right;
            foreach (var product in products)
            {
                product.TitlePosition = newPos;
                newPos = newPos == TitlePositionEnum.Right ? TitlePositionEnum.Left : TitlePositionEnum.Right;
            }

        }

        /// <summary>
        /// Picks a power-of-ten divisor for X-axis labels from _lastYearsValue divided by
        /// _gridFrequency. Below 1000 the factor is 1. From 1000 up it is 1000, and above one
        /// billion it is 1,000,000. For example, 2500 gives 1000. The factor is passed to a label
        /// converter built for this axis style and is also returned.
        /// </summary>
        public double GetScaleFactor(RTXAxisStyleEnum axisStyle)
        {
            var scaleFactor = 1.0;
            var converter = new XAxisLabelConverter(this, _labelFrequency, _lastYearsValue, 10, IsXAxisLog(), axisStyle);
            var exp = 0;
            var workValue = _lastYearsValue / _gridFrequency;

            if (workValue >= 1000)
            {
                exp = 3;
            }

            if (workValue > 1000000000)
            {
                exp = 6;
            }

            if (exp > 0)
            {
                scaleFactor = Math.Pow(10, exp);
                converter.SetScaleFactor(scaleFactor);
            }

            return scaleFactor;
        }

        /// <summary>
        /// Mouse handlers and the DMin callback are attached only when a chart control exists and
        /// the graph is in the default interactive output mode.
        /// </summary>
        private void HookUpEventsInConstructor()
        {

            if (FlexChartControl != null && Output == GraphOutputMode.Default)
            {
                FlexChartControl.MouseDown += OnFlexChartControlMouseLeftButtonDown;
                FlexChartControl.MouseInteraction += OnFlexChartMouseInteraction;
                FlexChartControl.GetDMinPoint = GetDMinPoint;
            }
        }

        /// <summary>
        /// Returns the chart position of the minimum-decline point, or null when it should not be
        /// drawn. The point is drawn only for the selected base product that the chart is asking
        /// about, and only when a DMin date can be found strictly inside the selected segment.
        /// </summary>
        private Point? GetDMinPoint(IGraphProductViewModel graphProductViewModel)
        {
            // The DMin point is only drawn for the selected product and segment.
            if (SelectedSegment == null)
            {
                return null;
            }
            if (SelectedProduct == null || SelectedProduct.IsNonBaseProduct)
            {
                return null;
            }

            if (graphProductViewModel.UniqueKey != SelectedProduct.UniqueKey)
            {
                return null;
            }
            var graphProduct = Products.FirstOrDefault(p => p.ProductId == graphProductViewModel.ProductId);
            if (graphProduct == null)
            {
                return null;
            }

            var X = -1.0;
            var Y = -1.0;
            var dMinDate = CurrentUser.DefaultDate;
            // In forecast decline mode, we have the date already. It is in MouseDownDminDate. So no calculation is necessary.
            // otherwise, we do the calculation using Arps equation parameteric functions.
            if (GraphManager.ForecastDeclineMode && GraphUtil.DateIsValid(MouseDownDminDate))
            {
                dMinDate = MouseDownDminDate;
            }
            else if (SelectedSegment.BFactor != 0 && SelectedSegment.MinDecline != 0)
            {
                ParametricFunctions.GetArpsDminDate(SelectedSegment.SegmentDate, SelectedSegment.SegmentEnd,
                    SelectedSegment.Decline, SelectedSegment.MinDecline, SelectedSegment.BegQ, SelectedSegment.BFactor,
                    ref dMinDate);
            }
            // The DMin date must be a real date that falls strictly after the segment start and
            // strictly before the segment end.
            if (dMinDate <= CurrentUser.DefaultDate || dMinDate <= SelectedSegment.SegmentDate || dMinDate >= SelectedSegment.SegmentEnd)
            {
                return null;
            }
            // In rate-versus-cum and spaghetti styles, X is taken from the date position. In the
            // other styles, X is the product's cumulative volume at the DMin date, shifted and
            // scaled to axis units.
            if (GraphStyle == GraphStyleEnum.rateCum || GraphStyle == GraphStyleEnum.spaghettiPlot)
            {
                if (!GraphData.GetGraphStartDate(out DateTime graphStartDate))
                {
                    return null;
                }
                X = DateToRTXPos(dMinDate, graphStartDate);
            }
            else
            {
                ProductsUtil.GetCumVDateParametric(graphProduct, SpecialDatesEnum.SpecifiedDate, dMinDate, true, ref X);
                if (GraphManager.GetMajorPhaseProduct(graphProduct, this) == null)
                {
                    return null;
                }

                GraphUtil.UpdateRefList(graphProduct.ForecastData);
                var tempRef = GraphUtil.RefList;
                if (!DisplayProjections.GetCumShift(graphProduct, ref tempRef, out var offset))
                {
                    return null;
                }
                // The cumulative shift is removed first, then the value is divided by 1000 to the
                // power GraphXUnits. For example, a cum of 250000, an offset of 50000 and
                // GraphXUnits of 1 give X = 200.
                X = (X - offset) / Math.Pow(1000, GraphXUnits);
            }

            var maxEnum = false;
            // Get Y Value
            GraphUtil.GetArpRateVDate(dMinDate, SelectedSegment, ref Y);
            // The Arps rate at the DMin date is normalized for the product and then converted to
            // display units, in the same way as the plotted forecast.
            Y = NormalizeRateHelper.NormalizedRate(graphProduct, Y, dMinDate, out maxEnum);
            Y *= graphProduct.YConversionFactor;

            // On a per-day axis the rate is divided by the number of days in the segment's end
            // month.
            if (GraphData.BaseUnit == (int)GraphBaseUnitEnum.VolPerDay)
            {
                var days = DateTime.DaysInMonth(SelectedSegment.SegmentEnd.Year, SelectedSegment.SegmentEnd.Month);
                Y /= days;

            }
            return new Point(X, Y);
        }

        /// <summary>
        /// Builds the X-axis title text. Rate-versus-cum uses the major phase label and its scaled
        /// units, spaghetti plots use a fixed normalized title, and time axes describe the day
        /// measure relative to the SOP or projection start date.
        /// </summary>
        private string GetXAxisTitle()
        {

            if (GraphStyle == GraphStyleEnum.rateCum)
            {
                var unitsCls = MajorPhaseProduct;
                if (unitsCls == null)
                {
                    return string.Empty;
                }
                // When GetScaledUnits returns an empty string, the parenthesized units are left
                // off the title.
                var scaledUnits = unitsCls == null
                    ? string.Empty
                    : UnitsCls.GetScaledUnits(1,
                        UnitsCls.GetUnitID(UnitsCls.GetCurrentUnits(unitsCls.BaseUnitN, unitsCls.BaseUnitD)), 0, false);
                string retVal;
                if (scaledUnits == string.Empty)
                {
                    retVal = Graphics.Properties.Resources.CumulativeLblStr + " " + unitsCls.Label.Trim();
                }
                else
                {
                    retVal = Graphics.Properties.Resources.CumulativeLblStr + " " + unitsCls.Label.Trim() + " (" +
                             scaledUnits + ")";
                }

                return retVal;
            }

            if (GraphStyle == GraphStyleEnum.spaghettiPlot)
            {
                return Graphics.Properties.Resources.NormalizedGraphXAxisTitle;
            }

            // The string stays empty for any axis style that none of the cases below cover.
            var xAxisLabel = string.Empty;
            var max = _lastYearsValue / _gridFrequency;

            // Need SOP date for the end date on the x-axis. If SOP is not found, we should show MPP date.
            var sopLabel = string.Empty;
            var sopDateValue = string.Empty;

            if (GetSOPDate(ref sopLabel, out var sopDate))
            {
                sopDateValue = "(" + sopDate.ToString("d") + ")";
            }

            // GetSOPDate runs before the switch, so sopLabel and sopDateValue are ready for every
            // time-axis case.
            switch (GraphData.RtAxisStyle)
            {
                case RTXAxisStyleEnum.DaysOfs:
                    // When no valid SOP or projection date exists, the title falls back to the
                    // active scenario's economic start date, and drops the date in parentheses if
                    // that date is unavailable.
                    if (GraphUtil.DateIsValid(sopDate))
                    {
                        xAxisLabel = Graphics.Properties.Resources.DaysSince + " " + CaseData.MajorPhaseLabel + sopLabel + sopDateValue;

                    }
                    else
                    {
                        string lblDate;
                        if (CaseData.ActiveScenario.StartDate != null)
                        {
                            lblDate = CaseData.ActiveScenario.StartDate.LinkDate.ToString("d") ?? string.Empty;
                        }
                        else
                        {
                            lblDate = string.Empty;
                        }
                        if (string.IsNullOrEmpty(lblDate))
                        {
                            xAxisLabel = Graphics.Properties.Resources.DaysSince + " Economic Start Date";
                        }
                        else
                        {
                            xAxisLabel = Graphics.Properties.Resources.DaysSince + " Economic Start Date (" + lblDate + ")";
                        }
                    }

                    break;
                // Squared days grow quickly, so large axis values get a suffix such as "/ 1,000"
                // when the grid-scaled maximum reaches 1000, or "/ 1,000,000" above one billion.
                case RTXAxisStyleEnum.DaysSquared:

                    var scaleFactor = 1.0;
                    var exp = 0;
                    var roundTo = 2;

                    if (max >= 1000)
                    {
                        exp = 3;
                    }

                    if (max > 1000000000)
                    {
                        exp = 6;
                    }

                    roundTo = roundTo + exp;
                    max = Math.Round(Math.Ceiling(max / Math.Pow(10, roundTo)) * (Math.Pow(10, roundTo)), 0);

                    if (exp > 0)
                    {
                        scaleFactor = Math.Pow(10, exp);
                    }

                    xAxisLabel = Graphics.Properties.Resources.DaysSinceSquared + " " + CaseData.MajorPhaseLabel + sopLabel + sopDateValue;
                    if (scaleFactor > 1)
                    {
                        xAxisLabel = xAxisLabel + " / " + scaleFactor.ToString("N0");
                    }
                    break;
                case RTXAxisStyleEnum.SQRTDays:
                    xAxisLabel = Graphics.Properties.Resources.DaysSinceSQRT + " " + CaseData.MajorPhaseLabel + sopLabel + sopDateValue;
                    break;
                case RTXAxisStyleEnum.MatBalTime:
                    xAxisLabel = Graphics.Properties.Resources.MatBalLabel + " (" + Graphics.Properties.Resources.Days + ")";
                    break;

            }

            return xAxisLabel;
        }

        /// <summary>
        /// Returns false only when there is no major phase product. Otherwise it returns true and
        /// prefers the minimum history date (SOP) over the minimum projection date. If neither date
        /// is valid, sopDate stays at the default date and sopLabel is left unchanged, so callers
        /// still check the date's validity.
        /// </summary>
        private bool GetSOPDate(ref string sopLabel, out DateTime sopDate)
        {
            var majorPhaseProd = MajorPhaseProduct;
            sopDate = CurrentUser.DefaultDate;
            if (majorPhaseProd == null)
            {
                return false;
            }

            if (GraphUtil.DateIsValid(majorPhaseProd.MinHistoryDate))
            {
                sopLabel = " SOP ";
                sopDate = majorPhaseProd.MinHistoryDate;
            }
            else if (GraphUtil.DateIsValid(majorPhaseProd.MinProjectionDate))
            {
                sopLabel = " Projection Start Date ";
                sopDate = majorPhaseProd.MinProjectionDate;
            }

            return true;
        }

        /// <summary>
        /// Product selection goes through GraphManager, so graph-wide selection handling applies to
        /// it.
        /// </summary>
        private void ChangeProduct(GraphProductViewModel product)
        {
            GraphManager.OnProductSelected(product);
        }


        public double MouseDownMinX { get; set; }

        /// <summary>
        /// Handles every mouse action the chart reports. Any exception is logged and not rethrown,
        /// so a failing action cannot take down the UI event loop.
        /// </summary>
        public void OnFlexChartMouseInteraction(object sender, FlexChartControl.GraphMouseActionArgs e)
        {
            try
            {

                // Any interaction on a graph in normal mode first switches it into forecast mode.
                if (GraphManager.GraphMode == GraphModeEnum.Normal)
                {
                    GraphManager.SelectForecastMode();
                }

                switch (e.Action.MousePosition)
                {
                    // A click selects the first match in this order: a segment, then a product,
                    // then a reference line whose name appears in the clicked element's name.
                    // Segment and product selection also clear the selected reference line.
                    case FlexChartControl.MouseActionPosition.Select:
                        if (e.SegmentData != null)
                        {
                            GraphManager.SelectedReferenceLine = -1;
                                SelectSegment(e.SegmentData, e.DeckIndex);
                                FlexChartControl.SelectForecast(e.SegmentData, SelectedProduct, e.DeckIndex);
                        }
                        else if (e.Product is GraphProductViewModel prod)
                        {
                            GraphManager.SelectedReferenceLine = -1;
                            ChangeProduct(prod);
                        }

                        else if (CanDrawReferenceLines && !string.IsNullOrEmpty(e.Name))
                        {
                            var line = ReferenceLines.FirstOrDefault(r => e.Name.Contains(r.Name));
                            SelectReferenceLine(line);
                        }

                        break;
                    case FlexChartControl.MouseActionPosition.SelectCase:
                        if (e.Product is GraphProductViewModel)
                        {
                            ChangeCaseSelectionState(e.Action.CaseId, true);
                        }

                        break;
                    case FlexChartControl.MouseActionPosition.DeselectCase:
                        if (e.Product is GraphProductViewModel)
                        {
                            ChangeCaseSelectionState(e.Action.CaseId, false);
                        }
                        break;
                    case FlexChartControl.MouseActionPosition.ShadedMarkerClick:
                        AutoFitOnShadedReferenceLineLabelClick(e.Name);
                        break;
                    case FlexChartControl.MouseActionPosition.EditProduct:
                        if (e.Product is GraphProductViewModel prodEd)
                        {
                            ChangeProduct(prodEd);
                            e.Product.OnEditProductTitle();
                        }
                        break;
                    case FlexChartControl.MouseActionPosition.ResetYAxis:
                        if (e.Product is GraphProductViewModel prodReset)
                        {
                            ChangeProduct(prodReset);
                            e.Product.ResetAxis();
                        }
                        break;
                    // In cull or multi-point mode, each click adds one point to the product's edit
                    // list, up to 100 points, and ignores points already present.
                    case FlexChartControl.MouseActionPosition.DynamicEditAddPoint:
                        switch (GraphState)
                        {
                            case GraphStateEnum.MultiPointMode:
                            case GraphStateEnum.CullDataMode:
                                if (e.Product != null && e.Product.DynamicEditData.Count < 100)
                                {
                                    var p = e.Action.MousePointToData();
                                    if (p != null && !(e.Product.DynamicEditData.HasMatchingPoint(p.Value)))
                                    {
                                        // Adding the first point turns off cull and multi-point
                                        // mode on every other graph, so only one graph collects
                                        // points at a time.
                                        if (e.Product.DynamicEditData.Count == 0)
                                        {
                                            foreach (var g in GraphManager.Graphs)
                                            {
                                                if (g != this)
                                                {
                                                    g.CullOrMultiPointModeOff(true, true);
                                                }
                                            }
                                        }
                                        e.Product.DynamicEditData.Add(new SegmentDataPoint(p.Value));
                                        e.Action.RefreshGraph();
                                    }
                                }

                                break;
                        }
                        break;
                    case FlexChartControl.MouseActionPosition.DynamicEditApply:
                        switch (GraphState)
                        {
                            case GraphStateEnum.MultiPointMode:
                            case GraphStateEnum.CullDataMode:
                                // Culling needs at least three points and multi-point fitting
                                // needs two, and the product must be a forecast product.
                                var min = GraphState == GraphStateEnum.CullDataMode ? 3 : 2;
                                if (e.Product != null && e.Product.DynamicEditData.Count >= min && e.Product is ForecastProductViewModel f)
                                {
                                    // The shared cull list is cleared before it is filled and
                                    // again after CallAutoFit, so the fit sees only this product's
                                    // points and none are left for the next use.
                                    CullMultiPointData.CullDataList.Clear();
                                    foreach (var pt in e.Product.DynamicEditData)
                                    {
                                        CullMultiPointData.AddCullDataStruct(pt.GetPoint(), false);
                                    }
                                    CallAutoFit(f);
                                    CullMultiPointData.CullDataList.Clear();
                                }
                                // The dynamic points and the graph state are reset even when there
                                // were too few points to fit.
                                FlexChartControl.ClearDynamicDataPoints();
                                GraphState = GraphStateEnum.Normal;
                                break;
                        }
                        break;
                    case FlexChartControl.MouseActionPosition.SegmentDoubleClick:

                        // A double-click on the middle hot point toggles B-factor mode for Arps
                        // and SEDM segments. A double-click on an end hot point toggles the
                        // constant-decline lock for the decline and cumulative segment types
                        // listed.
                        if (e.Action.HotPoint == HotPointPosition.Middle)
                        {
                            if (SelectedSegment != null)
                            {
                                if (SelectedSegment.SegmentType == Projection_TypesEnum.Proj_ARPS ||
                                    SelectedSegment.SegmentType == Projection_TypesEnum.Proj_SEDM)
                                {
                                    GraphManager.ToggleBFactorMode();
                                }
                            }
                        }
                        else if (e.Action.HotPoint == HotPointPosition.Left || e.Action.HotPoint == HotPointPosition.Right)
                        {
                            if (SelectedSegment != null)
                            {
                                if (SelectedSegment.SegmentType == Projection_TypesEnum.Proj_ARPS ||
                                    SelectedSegment.SegmentType == Projection_TypesEnum.Proj_SEDM ||
                                    SelectedSegment.SegmentType == Projection_TypesEnum.Proj_LinTim ||
                                    SelectedSegment.SegmentType == Projection_TypesEnum.Proj_LogCum ||
                                    SelectedSegment.SegmentType == Projection_TypesEnum.Proj_LinCum)
                                {
                                    GraphManager.Editor.ToggleConstDeclineLockIsChecked();
                                }
                            }
                        }
                        break;
                    case FlexChartControl.MouseActionPosition.SegmentMouseDown:
                    case FlexChartControl.MouseActionPosition.SegmentMouseDrag:
                    case FlexChartControl.MouseActionPosition.SegmentMouseUp:
                        // For deck projections, the segment's selected deck index is synced with
                        // the chart's before the segment interaction is handled.
                        if (SelectedSegment != null && SelectedSegment.SegmentType == Projection_TypesEnum.Proj_DeckProjection)
                        {
                            if (FlexChartControl.SelectedDeckIndex.HasValue)
                            {
                                if (SelectedSegment.SelectedDeckIndex != FlexChartControl.SelectedDeckIndex.Value)
                                {
                                    SelectedSegment.SelectedDeckIndex = FlexChartControl.SelectedDeckIndex.Value;
                                }
                            }
                        }
                        OnSegmentInteraction(e.Action);
                        break;
                    case FlexChartControl.MouseActionPosition.ResetXAxis:
                        _xAxisScrollChangesMade = false;

                        break;
                    case FlexChartControl.MouseActionPosition.ToggleBiggieSize:
                        MakeBiggieSize(!GraphData.FitToWindow);
                        break;
                    // Saves the drag anchor: the pixel point, its data X value, the log cycles in
                    // effect (the actual ones when the setting is 0), the axis minimum and RCXMax.
                    // The drag case later scrolls relative to mouseDownXPos.
                    case FlexChartControl.MouseActionPosition.XAxisMouseDown:
                        // While a model is applied, all three X-axis mouse steps are ignored.
                        if (IsModelApplied)
                        {
                            break;
                        }

                        _xAxisScrollChangesMade = false;
                        mouseDownPoint = e.Action.MousePoint;
                        PreviousXPos = mouseDownPoint.X;
                        var dataPt = e.Action.XAxisDoubleToData(mouseDownPoint.X);
                        if (dataPt.HasValue)
                        {
                            mouseDownXPos = dataPt.Value;
                        }

                        MouseDownXLogCycles = GraphData.XLogCycles == 0 ? ActualXLogCycles : GraphData.XLogCycles;
                        MouseDownMinX = ChartXAxisMin;
                        mouseDownRCXMax = GraphData.RCXMax;
                        break;
                    case FlexChartControl.MouseActionPosition.XAxisMouseDrag:
                        if (IsModelApplied)
                        {
                            break;
                        }

                        mouseCurrentPoint = e.Action.MousePoint;
                        var currentData = e.Action.XAxisDoubleToData(mouseCurrentPoint.X);
                        if (!currentData.HasValue)
                        {
                            break;
                        }

                        GraphManager.DraggingAxis = true;
                        // Labels are recomputed and the chart is refreshed only when OnScrollXAxis
                        // reports a change. That change flag then decides whether mouse-up
                        // rebuilds the graph.
                        if (OnScrollXAxis(mouseDownXPos, currentData.Value))
                        {
                            _xAxisScrollChangesMade = true;
                            X_Labels(null);
                            FlexChartControl.Refresh();
                        }

                        break;
                    case FlexChartControl.MouseActionPosition.XAxisMouseUp:
                        if (IsModelApplied)
                        {
                            break;
                        }

                        // A completed scroll marks the graph dirty and rebuilds it once on
                        // release. GraphManager is marked dirty only in the interactive output
                        // mode.
                        if (_xAxisScrollChangesMade)
                        {
                            _xAxisScrollChangesMade = false;
                            if (Output == GraphOutputMode.Default)
                            {
                                GraphManager.IsDirty = true;
                            }

                            MakeDirty();
                            RebuildIfDirty(false);
                            _xAxisScrollChangesMade = false;
                        }

                        // DraggingAxis is cleared on every X-axis release, whether or not the axis
                        // moved.
                        GraphManager.DraggingAxis = false;
                        break;
                    case FlexChartControl.MouseActionPosition.YAxisMouseDrag:
                        GraphManager.DraggingAxis = true;
                        DraggingYAxis = true;
                        break;
                    case FlexChartControl.MouseActionPosition.YAxisMouseUp:
                        GraphManager.DraggingAxis = false;
                        DraggingYAxis = false;
                        break;

                    case FlexChartControl.MouseActionPosition.WalkPointMouseDown:
                    case FlexChartControl.MouseActionPosition.WalkPointMouseDrag:
                    case FlexChartControl.MouseActionPosition.WalkPointMouseUp:
                    case FlexChartControl.MouseActionPosition.WalkPointDoubleClick:

                        // Walk-point and DMin actions pass the product on only if it is a
                        // GraphProductViewModel. Otherwise those handlers receive null.
                        OnWalkPointInteraction(e.Action, e.Product as GraphProductViewModel);
                        break;
                    case FlexChartControl.MouseActionPosition.DminMouseDown:
                    case FlexChartControl.MouseActionPosition.DminMouseDrag:
                    case FlexChartControl.MouseActionPosition.DminMouseUp:

                        OnDminInteraction(e.Action, e.Product as GraphProductViewModel);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GraphLogError(ex, true, LogSubsysEnum.Graphics, LogLevelEnum.Error, 0, 0);
            }
        }
    }
}
