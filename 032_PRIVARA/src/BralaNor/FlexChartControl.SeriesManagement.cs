/*
 * Keeps the FlexChart's series in step with the product view models and draws extra visuals around
 * each chart render. Property and collection change handlers turn Add, Remove, Replace and Reset
 * notifications into series removal and addition. Series are found either by the SeriesName a
 * product builds for each SegmentDataType or by reference to their ItemsSource. InsertChartSeries
 * and RemoveChartSeries update _seriesMap together with Chart.Series, so later inserts get
 * positions from the current set. The render handlers draw before and after the chart: log-axis
 * history areas first, then markers, header, footer, selected-segment hot points and the DMin
 * marker.
 */
using C1.Chart;
using C1.WPF.Chart;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Graphics;
using PRIVARA.ViewModels;
using System.Windows.Data;

namespace BralaNor
{
    #region FlexChartControl

    /// <summary>
    /// Data model for the FlexChart graph control.
    /// </summary>
    public partial class FlexChartControl : NotifiableDataViewModel
    {
        #region Private Methods

        /// <summary>
        /// Removes each projection series bound to the segment or to one of its children, found
        /// through GetSegmentSeries. If there are any and updateGhostSeries is true and the segment
        /// has a product, it then removes that product's ghost line series. If the segment has no
        /// series, it returns early and the ghost lines are left alone.
        /// </summary>
        private void RemoveSeries(GraphSegmentData segmentData, bool updateGhostSeries = true)
        {
            if (segmentData == null) return;
            var removeSeriesItems = GetSegmentSeries(segmentData);
            if (removeSeriesItems == null || !removeSeriesItems.Any())
                return;
            foreach (var s in removeSeriesItems)
            {
                RemoveSeries(s);
            }
            if (updateGhostSeries && segmentData.Product != null)
            {
                var ghostSeriesName = segmentData.Product.GetProductSeriesName(SegmentDataType.GhostLines);
                // Ghost series are matched by name alone, so every ghost line of the product is
                // removed, not only the ones for this segment.
                removeSeriesItems = Chart.Series.Where(s => s.SeriesName == ghostSeriesName).ToList();
                if (!removeSeriesItems.Any())
                    return;
                foreach (var s in removeSeriesItems)
                {
                    RemoveSeries(s);
                }
            }
        }

        /// <summary>
        /// Unhooks OnSeriesSymbolRendered so the series no longer calls this control once it is off
        /// the chart; AddHistorySeries is where the handler is attached.
        /// </summary>
        private void RemoveSeries(Series series)
        {
            if (series == null)
                return;
            series.SymbolRendered -= OnSeriesSymbolRendered;
            RemoveChartSeries(series);
        }
        /// <summary>
        /// A Reset notification carries no old items, so the owning product is found by comparing
        /// each axis product's NonEditableSegments with the sender by reference; only the first
        /// match is cleared.
        /// </summary>
        private void RemoveAllCaseSeries(ObservableCollection<CaseSeriesData> collection)
        {
            if (collection == null)
                return;
            foreach (var axis in AxisProducts)
            {
                if (ReferenceEquals(axis.Product.NonEditableSegments, collection))
                {
                    RemoveAllCaseSeries(axis.Product);
                    break;
                }
            }
        }
        /// <summary>
        /// Removes the product's daily history and non-editable series, matched against the two
        /// names the product builds for those types.
        /// </summary>
        private void RemoveAllCaseSeries(IGraphProductViewModel product)
        {

            var dailyHistoryName = product.GetProductSeriesName(SegmentDataType.DailyHistory);
            var nonEditableName = product.GetProductSeriesName(SegmentDataType.NonEditable);

            var removeSeriesNames = new Func<Series, bool>((s) =>
            {
                var name = s.SeriesName;
                return name == dailyHistoryName || name == nonEditableName;
            });

            // ToList takes a snapshot first, because RemoveCaseSeries removes items from
            // Chart.Series while this loop runs.
            var removeSeriesItems = Chart.Series.Where(removeSeriesNames).ToList();
            foreach (var item in removeSeriesItems)
            {
                // A series whose ItemsSource is not CaseSeriesData yields null here, and
                // RemoveCaseSeries returns without doing anything for it.
                RemoveCaseSeries(item.ItemsSource as CaseSeriesData);
            }
        }
        /// <summary>
        /// Removes only the first series bound by reference to this data object, along with its end
        /// point label; if no series is bound to it, the label is left untouched too.
        /// </summary>
        private void RemoveCaseSeries(CaseSeriesData seriesData)
        {
            if (seriesData == null)
                return;
            var series = Chart.Series.FirstOrDefault(s => ReferenceEquals(s.ItemsSource, seriesData));
            if (series != null)
            {
                RemoveChartSeries(series);
                RemoveEndPointLabel(seriesData.Product, seriesData);
            }
        }
        /// <summary>
        /// Same reference lookup as the case-series Reset path, but against GraphSegmentDataPoints;
        /// the match clears that product's segments and ghost lines.
        /// </summary>
        private void RemoveAllSeries(ObservableCollection<GraphSegmentData> collection)
        {
            if (collection == null) return;
            foreach (var axis in AxisProducts)
            {
                if (ReferenceEquals(axis.Product.GraphSegmentDataPoints, collection))
                {
                    RemoveProductSegmentsAndGhostLines(axis.Product);
                    break;
                }
            }
        }

        /// <summary>
        /// Handles changes only from products that have an axis in AxisProducts; notifications from
        /// any other sender are ignored.
        /// </summary>
        private void OnProductDataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is IGraphProductViewModel productData))
                return;
            var axis = AxisProducts.FirstOrDefault(x => x.Product == productData);
            if (axis == null)
                return;

            switch (e.PropertyName)
            {
                case "MinY":
                    // Axis limits are in converted units, for example MinY 10 with
                    // YConversionFactor 2.5 sets axis.Min to 25.
                    axis.Min = productData.MinY * productData.YConversionFactor;
                    break;
                case "MaxY":
                    axis.Max = productData.MaxY * productData.YConversionFactor;
                    break;
                case "AxisLabels":
                    // The axis gets the collection returned by CloneAxisLabelCollection rather
                    // than the product's AxisLabels instance itself.
                    axis.ItemsSource = CloneAxisLabelCollection(productData.AxisLabels);
                    break;
                case "HistoryData":
                    SetHistoryData(productData);
                    break;
                case "ShowEndPointLabel":
                    UpdateEndPointLabel(productData);
                    break;
                case "EndPointLabel":
                    UpdateEndPointLabel(productData);
                    break;
                case "WalkPointPosition":
                    UpdateWalkPointVisual();
                    break;
                // A change to any of the three symbol point collections triggers a full Refresh
                // rather than updating a single series.
                case "DailySymbolPoints":
                    Refresh();
                    break;
                case "HistorySymbolPoints":
                    Refresh();
                    break;
                case "ProjectionSymbolPoints":
                    Refresh();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Replace sets both flags, so old items are removed before new ones are added. Move sets
        /// neither flag and changes nothing. Reset clears everything and adds nothing.
        /// </summary>
        private void OnProductSegmentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var doAdd = false;
            var doRemove = false;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    doAdd = true;
                    break;
                case NotifyCollectionChangedAction.Remove:
                    doRemove = true;
                    break;
                case NotifyCollectionChangedAction.Replace:
                    doAdd = true;
                    doRemove = true;
                    break;
                case NotifyCollectionChangedAction.Reset:
                    RemoveAllSeries(sender as ObservableCollection<GraphSegmentData>);
                    break;
            }
            // The first non-null product among the removed or added segments is kept, so the end
            // point label is updated once after all changes instead of once per item.
            IGraphProductViewModel product = null;

            if (doRemove && e.OldItems != null)
            {
                foreach (var oldItem in e.OldItems)
                {
                    if (oldItem is GraphSegmentData segmentData)
                    {
                        product = product ?? segmentData.Product;
                        // Uses the default updateGhostSeries of true, so each removed segment also
                        // clears its product's ghost lines.
                        RemoveSeries(segmentData);
                    }
                }
            }
            if (doAdd && e.NewItems != null)
            {
                foreach (var newItem in e.NewItems)
                {
                    if (newItem is GraphSegmentData segmentData)
                    {
                        product = product ?? segmentData.Product;
                        AddSeries(segmentData);
                    }
                }
            }
            // Passing doRemove tells UpdateEndPointLabel whether this change removed segments;
            // nothing is updated when no item carried a product.
            if (product != null)
                UpdateEndPointLabel(product, doRemove);
        }
        /// <summary>
        /// Same action mapping as the projection handler, applied to non-editable case series.
        /// Items that are not CaseSeriesData become null, and RemoveCaseSeries ignores those.
        /// </summary>
        private void OnNonEditableSegmentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var doAdd = false;
            var doRemove = false;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    doAdd = true;
                    break;
                case NotifyCollectionChangedAction.Remove:
                    doRemove = true;
                    break;
                case NotifyCollectionChangedAction.Replace:
                    doAdd = true;
                    doRemove = true;
                    break;
                case NotifyCollectionChangedAction.Reset:
                    RemoveAllCaseSeries(sender as ObservableCollection<CaseSeriesData>);
                    break;
            }
            if (doRemove && e.OldItems != null)
            {
                foreach (var oldItem in e.OldItems)
                {
                    RemoveCaseSeries(oldItem as CaseSeriesData);
                }
            }
            if (doAdd && e.NewItems != null)
            {
                foreach (var newItem in e.NewItems)
                {
                    AddCaseSeries(newItem as CaseSeriesData);
                }
            }
        }

        /// <summary>
        /// Creates the product's Y axis and immediately adds its monthly history series bound to
        /// it, so every axis built here starts with a history series.
        /// </summary>
        private YAxisProduct InitializeYAxis(IGraphProductViewModel productViewModel)
        {
            var axis = new YAxisProduct(productViewModel, OutputMode, this);
            AddHistorySeries(axis, productViewModel);
            return axis;
        }

        /// <summary>
        /// _seriesMap.Add gives the slot for this series' position type. With no slot, or a slot
        /// past the end, the series is appended; with 5 series, slot 3 inserts at 3 while slot 5
        /// appends.
        /// </summary>
        private void InsertChartSeries(Series series, SegmentDataType positionType)
        {
            var seriesIndex = _seriesMap.Add(series, positionType);
            if (seriesIndex != null && seriesIndex.Value < Chart.Series.Count)
            {
                Chart.Series.Insert(seriesIndex.Value, series);
            }
            else
            {
                Chart.Series.Add(series);
            }
        }

        /// <summary>
        /// The map entry and the chart entry are removed together so that positions from _seriesMap
        /// still line up with Chart.Series.
        /// </summary>
        private void RemoveChartSeries(Series series)
        {
            _seriesMap.Remove(series);
            Chart.Series.Remove(series);
        }

        /// <summary>
        /// Builds the monthly history series for a product: stroke from the product's Y axis
        /// colour, chart type from GetChartType, and a translucent fill when the type is Area.
        /// </summary>
        private void AddHistorySeries(Axis axis, IGraphProductViewModel productViewModel)
        {

            var brush = productViewModel.GetYAxisColor(IsPrintGraph);
            var PlotMethod = GetChartType(productViewModel);

            // isBar is true only for Area series here; it is reused later as the out value telling
            // whether symbols need a fill.
            var isBar = PlotMethod == ChartType.Area;

            var chartStyle = new ChartStyle()
            {
                Stroke = brush,
                StrokeThickness = GraphManager.HistoryStrokeThickness
            };

            if (isBar)
            {
                Brush fill = null;
                if (brush is SolidColorBrush b)
                {
                    var barColor = b.Color;

                    // A solid colour gets alpha 60 of 255 for print and 100 on screen; any other
                    // brush is used as the fill unchanged.
                    if (IsPrintGraph)
                        barColor.A = 60;
                    else
                        barColor.A = 100;
                    fill = new SolidColorBrush() { Color = barColor };
                }
                else
                {
                    fill = brush;
                }

                chartStyle.Fill = fill;
            }
            var positionType = SegmentDataType.MonthlyHistory;   

            var series = new Series()
            {
                BindingX = "X",
                Binding = "Y",
                SeriesName = productViewModel.GetProductSeriesName(positionType),
                ChartType = PlotMethod,
                AxisY = axis,
                Style = chartStyle,
            };
            // Only Line and LineSymbols series get symbols. GetSymbolMarker overwrites isBar with
            // whether the chosen marker needs a filled symbol style.
            if (PlotMethod == ChartType.LineSymbols || PlotMethod == ChartType.Line)
            {
                series.SymbolMarker = GetSymbolMarker(productViewModel, false, out isBar, out var symbolSize);
                series.SymbolSize = symbolSize;

                var symbolStyle = new ChartStyle()
                {
                    Stroke = brush,
                    StrokeThickness = 1.2
                };

                if (isBar)
                {
                    symbolStyle.Fill = brush;
                }

                series.SymbolStyle = symbolStyle;
            }


            // Attached for every history series; RemoveSeries(Series) detaches it again.
            series.SymbolRendered += OnSeriesSymbolRendered;

            //this keeps the productlabels from drawing too high
            if (OutputMode != GraphOutputMode.Default)
                series.ItemsSource = new SeriesData() { new SegmentDataPoint(0, 0) };

            // Placed at the MonthlyHistory position so history keeps its slot relative to the
            // other series types.
            InsertChartSeries(series, positionType);
        }



        /// <summary>
        /// Draws area polygons only for products with a logarithmic Y axis. It covers the monthly
        /// history when GraphHistory is set and the daily series when PlotDaily is set, each only
        /// when that series uses the Area chart type.
        /// </summary>
        private void DrawHistoryArea(RenderEventArgs e)
        {
            foreach (var yAxis in AxisProducts)
            {
                var productViewModel = yAxis.Product;
                if (!productViewModel.IsYAxisLog)
                    continue;
                if (productViewModel.GraphHistory)
                {
                    var series = GetHistorySeries(productViewModel);
                    if (series != null && series.ChartType == ChartType.Area)
                    {
                        DrawSeriesArea(e, yAxis, series);
                    }
                }
                if (productViewModel.PlotDaily)
                {
                    var dailySeries = GetDailySeries(productViewModel);
                    if (dailySeries != null && dailySeries.ChartType == ChartType.Area)
                    {
                        DrawSeriesArea(e, yAxis, dailySeries);
                    }
                }
            }
        }
        /// <summary>
        /// Builds one closed polygon of 2n vertices. The forward pass runs along the data points at
        /// their Y values, and the backward pass returns along the same X values at the axis
        /// minimum. For 3 points the order is p0, p1, p2 at data Y, then p2, p1, p0 on the
        /// baseline. At least two points are needed.
        /// </summary>
        private void DrawSeriesArea(RenderEventArgs e, YAxisProduct yAxis, Series series)
        {
            var seriesData = series.ItemsSource as SeriesData;
            if (seriesData == null || seriesData.Count <= 1)
                return;

            var arrayCount = seriesData.Count * 2;
            if (arrayCount == 0)
                return;
            var xArray = new double[arrayCount];
            var yArray = new double[arrayCount];

            var xAxis = Chart.AxisX;

            var arrayIndex = 0;
            double point;

            for (var i = 0; i < seriesData.Count; i++)
            {
                // A NaN conversion becomes 0 and is then clamped like any other value, so every
                // vertex lies within PlotLeft to PlotRight and PlotTop to PlotBottom.
                point = xAxis.Convert(seriesData[i].X);
                if (double.IsNaN(point))
                {
                    if (IsXAxisLog)
                        point = xAxis.Convert(Chart.AxisX.Min);
                    point = 0;
                }

                if (point < PlotLeft)
                    point = PlotLeft;
                else if (point > PlotRight)
                    point = PlotRight;
                xArray[arrayIndex] = point;

                point = yAxis.Convert(seriesData[i].Y);
                if (double.IsNaN(point))
                {
                    point = 0;
                }

                if (point < PlotTop)
                    point = PlotTop;
                else if (point > PlotBottom)
                    point = PlotBottom;
                yArray[arrayIndex] = point;

                arrayIndex++;
            }

            for (var i = seriesData.Count - 1; i >= 0; i--)
            {
                point = xAxis.Convert(seriesData[i].X);
                if (double.IsNaN(point))
                {
                    if (IsXAxisLog)
                        point = xAxis.Convert(Chart.AxisX.Min);
                    point = 0;
                }

                if (point < PlotLeft)
                    point = PlotLeft;
                else if (point > PlotRight)
                    point = PlotRight;
                xArray[arrayIndex] = point;

                // Every return vertex uses the same baseline, the axis Min converted to pixels and
                // clamped to the plot rectangle.
                point = yAxis.Convert(yAxis.Min);
                if (double.IsNaN(point))
                {
                    point = 0;
                }

                if (point < PlotTop)
                    point = PlotTop;
                else if (point > PlotBottom)
                    point = PlotBottom;
                yArray[arrayIndex] = point;

                arrayIndex++;
            }

            // Fill and stroke come from the series style, with a fixed 0.5 outline regardless of
            // the series' StrokeThickness.
            e.Engine.SetFill(series.Style.Fill);
            e.Engine.SetStroke(series.Style.Stroke);
            e.Engine.SetStrokeThickness(.5);
            e.Engine.DrawPolygon(xArray, yArray);
        }

        /// <summary>
        /// Maps the product's symbol code to a marker, a size and whether the symbol style should
        /// be filled. The defaults are a filled Square of size 5, and any code not listed keeps
        /// them. For example, code 9 gives a filled circle of size 2 and code 8 an unfilled
        /// Triangle of size 3.
        /// </summary>
        private static C1.Chart.SymbolMarker GetSymbolMarker(IGraphProductViewModel productViewModel, bool isDaily, out bool needsFill, out int symbolSize)
        {
            needsFill = true;
            symbolSize = 5;//default diameter
            var symbolMarker = C1.Chart.SymbolMarker.Square;
            var symbol = productViewModel.GetProductSymbol(isDaily);
            switch (symbol)
            {
                case 0:
                    symbolSize = 6;
                    symbolMarker = C1.Chart.SymbolMarker.Circle; //"Jnl_11", "8", "circle outline";
                    break;
                case 1:

                    symbolSize = 6;
                    symbolMarker = C1.Chart.SymbolMarker.Diamond; //"Jnl_14", "7", "diamond outline";
                    break;
                case 2:
                    needsFill = false;
                    symbolMarker = C1.Chart.SymbolMarker.Plus; //"Jnl_15", "6", "plus";
                    break;
                case 4:
                    needsFill = false;
                    symbolMarker = C1.Chart.SymbolMarker.Star; 
                    break;
                case 7:
                    symbolMarker = C1.Chart.SymbolMarker.Cross; //"Jnl_18", "E", "cross";
                    break;
                case 6:
                    needsFill = false;
                    symbolMarker = C1.Chart.SymbolMarker.SelengeCross; //"Jnl_31", "(", "selenge cross";
                    break;
                case 9:
                    symbolSize = 2;
                    symbolMarker = C1.Chart.SymbolMarker.FilledCircle; //"Jnl_109", "q", "bullet";
                    break;
                case 8:
                    symbolSize = 3;
                    needsFill = false;
                    symbolMarker = C1.Chart.SymbolMarker.Triangle; //"Jnl_6", "3", "triangle outline";
                    break;
                case 5:
                    symbolMarker = C1.Chart.SymbolMarker.Heart; //"Jnl_19", "D", "heart";
                    break;
                default:
                    break;
            }

            return symbolMarker;
        }

        /// <summary>
        /// As written, Points_plus_BFL maps to Area, both Area and Points_plus_Line map to
        /// LineSymbols, and every other method falls back to Scatter.
        /// </summary>
        private ChartType GetChartType(IGraphProductViewModel productViewModel)
        {
            var PlotMethod = ChartType.Scatter;
            switch (productViewModel.PlotMethod)
            {
                case PlotMethodEnum.Line:
                    PlotMethod = ChartType.Line;
                    break;
                case PlotMethodEnum.Points_plus_BFL:
                    PlotMethod = ChartType.Area;
                    break;
                case PlotMethodEnum.Area:
                case PlotMethodEnum.Points_plus_Line:
                    PlotMethod = ChartType.LineSymbols;
                    break;
            }
            return PlotMethod;
        }

        /// <summary>
        /// Finds the series by the name the product builds for MonthlyHistory; series with blank
        /// names are skipped before the comparison.
        /// </summary>
        private Series GetHistorySeries(IGraphProductViewModel productViewModel)
        {
            return Chart.Series.FirstOrDefault(s =>
                !string.IsNullOrWhiteSpace(s.SeriesName)
                && s.SeriesName == productViewModel.GetProductSeriesName(SegmentDataType.MonthlyHistory)
            );
        }
        private Series GetDailySeries(IGraphProductViewModel productViewModel)
        {
            return Chart.Series.FirstOrDefault(s =>
                !string.IsNullOrWhiteSpace(s.SeriesName)
                && s.SeriesName == productViewModel.GetProductSeriesName(SegmentDataType.DailyHistory)
            );
        }
        /// <summary>
        /// Rebinds the history series to the product's HistoryData. The end point label is
        /// refreshed here only when the product has no projection or its forecast is not graphed.
        /// </summary>
        private void SetHistoryData(IGraphProductViewModel productViewModel)
        {
            var series = GetHistorySeries(productViewModel);

            if (series == null)
                return;

            series.ItemsSource = productViewModel.HistoryData;

            if (productViewModel != null)
            {
                if (!productViewModel.ProductHasProjection() || !productViewModel.GraphForecast)
                {
                    UpdateEndPointLabel(productViewModel);
                }
            }
        }

        /// <summary>
        /// Applies the product's daily colour and symbol to an existing series. If the brush is
        /// null the line stroke is kept, but the symbol style's stroke is set to that null brush.
        /// </summary>
        private void SetSeriesDailyStroke(IGraphProductViewModel productViewModel, ref Series series)
        {
            var brush = productViewModel.GetYAxisColor(false, true);

            if (brush != null)
            {
                series.Style.Stroke = brush;
            }

            series.SymbolMarker = GetSymbolMarker(productViewModel, true, out var isBar, out var symbolSize);

            var symbolStyle = new C1.WPF.Chart.ChartStyle()
            {
                Stroke = brush,
                StrokeThickness = 1.2
            };

            if (isBar)
            {
                symbolStyle.Fill = brush;
            }

            series.SymbolStyle = symbolStyle;
        }
        /// <summary>
        /// A series counts as history only when it sits on a YAxisProduct with a product and its
        /// name equals that product's MonthlyHistory name.
        /// </summary>
        private bool IsHistorySeries(Series series)
        {
            if (series == null)
                return false;
            var axisProduct = series.AxisY as YAxisProduct;
            if (axisProduct == null || axisProduct.Product == null)
                return false;
            return series.SeriesName == axisProduct.Product.GetProductSeriesName(SegmentDataType.MonthlyHistory);
        }
        /// <summary>
        /// Same test as IsHistorySeries, against the DailyHistory name.
        /// </summary>
        private bool IsDailySeries(Series series)
        {
            if (series == null)
                return false;
            var axisProduct = series.AxisY as YAxisProduct;
            if (axisProduct == null || axisProduct.Product == null)
                return false;
            return series.SeriesName == axisProduct.Product.GetProductSeriesName(SegmentDataType.DailyHistory);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// The GraphSegmentData's decendents are chart series that have been added to the chart's series list.
        /// This routine returns the chart series for the incomming segment data.
        /// </summary>
        /// <param name="segmentData">Segment data that you want the graph series for.</param>
        /// <returns>null or a list of the FlexCharts series that the segmentData refers too.</returns>
        public List<Series> GetSegmentSeries(GraphSegmentData segmentData)
        {
            // Scans every chart series carrying the product's projection name with a
            // GraphSegmentData source. A series matches when it is bound to the segment itself or
            // to a child whose ParentSegment is the segment. A null segment yields an empty list.
            var segmentSeries = new List<Series>();
            if (segmentData != null)
            {
                foreach (var s in Chart.Series)
                {
                    if (s.SeriesName == segmentData.Product.GetProductSeriesName(SegmentDataType.Projections) && s.ItemsSource is GraphSegmentData)
                    {
                        var series = (GraphSegmentData)s.ItemsSource;
                        if (ReferenceEquals(segmentData, series) || (series.ParentSegment != null && ReferenceEquals(segmentData, series.ParentSegment)))
                        {
                            segmentSeries.Add(s);
                        }
                    }
                }
            }
            return segmentSeries;
        }
        /// <summary>
        /// Returns the series being used to render the selected segment.
        /// </summary>
        /// <returns>
        /// A list of FlexCharts series that have been added to this Chart's FlexChart object <see cref="Chart" />
        /// </returns>
        public List<Series> GetSelectedSeries()
        {
            // Returns null when nothing matches, so callers test for null rather than for empty.
            // With a deck selected and a valid SelectedDeckIndex, only that child series is
            // returned: index 2 of 3 gives the third, while an out-of-range index returns all of
            // them.
            var series = GetSegmentSeries(SelectedSegment);
            if (series == null || !series.Any())
                return null;
            if (DeckIsSelected(SelectedSegment.Count))
            {
                if (SelectedDeckIndex.HasValue && SelectedDeckIndex.Value >=0 && SelectedDeckIndex.Value < series.Count)
                    return new List<Series> { series[SelectedDeckIndex.Value] };
            }
            return series;

        }
        /// <summary>
        /// Every series named as the product's projections, in chart order.
        /// </summary>
        private List<Series> GetProductProjectionSeries(IGraphProductViewModel product)
        {
            return Chart.Series.Where(s =>
                !string.IsNullOrWhiteSpace(s.SeriesName)
                && s.SeriesName == product.GetProductSeriesName(SegmentDataType.Projections)
                ).ToList();
        }
        private Axis GetSegmentAxis(IGraphProductViewModel productViewModel)
        {
            return AxisProducts.FirstOrDefault(x => x.Product == productViewModel);
        }
        /// <summary>
        /// Finds the chart index of the projection series bound exactly to this segment; child
        /// series of a deck do not match.
        /// </summary>
        private int? GetSegmentSeriesIndex(GraphSegmentData segmentData)
        {
            if (segmentData == null || segmentData.Product == null)
                return null;
            for (var i = 0; i < Chart.Series.Count; i++)
            {
                var s = Chart.Series[i];
                if (s != null && s.SeriesName == segmentData.Product.GetProductSeriesName(SegmentDataType.Projections) && ReferenceEquals(s.ItemsSource, segmentData))
                    return i;
            }
            return null;
        }
        /// <summary>
        /// First series whose name matches, or null when none does.
        /// </summary>
        private int? GetSeriesIndexByName(string seriesName)
        {
            for (var i = 0; i < Chart.Series.Count; i++)
            {
                var s = Chart.Series[i];
                if (s != null && s.SeriesName == seriesName)
                    return i;
            }
            return null;
        }
        private Axis GetProductAxis(IGraphProductViewModel product)
        {
            foreach (var x in AxisProducts)
            {
                if (x.Product == product)
                    return x;
            }
            return null;
        }

        /// <summary>
        /// True only when both segments belong to the same product by reference and s2 directly
        /// follows s1. Indexes 3 and 4 give true, while 4 and 3 give false, as does any negative
        /// index.
        /// </summary>
        private bool SeriesAreSequential(GraphSegmentData s1, GraphSegmentData s2)
        {
            if (s1 == null || s2 == null || !ReferenceEquals(s1.Product, s2.Product))
                return false;
            var i1 = s1.SegmentIndex;
            var i2 = s2.SegmentIndex;
            if (i1 < 0 || i2 < 0)
                return false;
            return i2 == (i1 + 1);
        }
        /// <summary>
        /// A redraw is needed only in walk mode, because only then is a walk marker drawn.
        /// </summary>
        private void UpdateWalkPointVisual()
        {
            if (InWalkMode)
            {
                Refresh();
            }
        }

        /// <summary>
        /// Rebinds the existing ghost series in order to clones of the current segments, with a
        /// deck segment using one series per child. Once the existing series run out, each further
        /// top-level segment gets a new ghost segment on the product's axis, and the axis is looked
        /// up once. Ghost series beyond the data keep their old sources.
        /// </summary>
        private void UpdateGhostSeriesData(IGraphProductViewModel productViewModel, List<Series> seriesList)
        {
            Axis axis = null;
            var seriesListIndex = 0;
            for (var i = 0; i < productViewModel.GraphSegmentDataPoints.Count; i++)
            {
                var segmentData = productViewModel.GraphSegmentDataPoints[i];
                if (seriesListIndex >= seriesList.Count)
                {
                    if(axis == null)
                        axis = GetSegmentAxis(productViewModel);
                    AddGhostSegment(segmentData, axis);
                    seriesListIndex++;
                    continue;
                }
                if (segmentData.SegmentType == Projection_TypesEnum.Proj_DeckProjection && segmentData.Children != null)
                {
                    foreach (var subSegmentData in segmentData.Children)
                    {
                        if (seriesListIndex >= seriesList.Count)
                            break;
                        seriesList[seriesListIndex].ItemsSource = subSegmentData.Clone();
                        seriesListIndex++;
                    }
                }
                else
                {
                    seriesList[seriesListIndex].ItemsSource = segmentData.Clone();
                    seriesListIndex++;
                }
            }
        }

        /// <summary>
        /// Returns the DimParameters already held for this product. Only when dim is requested is a
        /// new one created, and this method does not add it to _dimProductSegmentTimers; otherwise
        /// null can come back.
        /// </summary>
        private DimParameters GetProductDimParameters(bool dim, IGraphProductViewModel product, bool isActiveGraph)
        {
            var dimParameters =
                _dimProductSegmentTimers.FirstOrDefault(d => d.Product == product);
            if (dimParameters == null && dim)
            {
                dimParameters = new DimParameters(product, this, isActiveGraph);
            }
            return dimParameters;
        }

        /// <summary>
        /// Stops any fade in progress, brings the ghost data up to date and makes every ghost line
        /// nearly opaque. It needs _ghostSeriesTimer to exist.
        /// </summary>
        private void FadeInProductGhostSegments(IGraphProductViewModel productViewModel)
        {

            if (_ghostSeriesTimer == null)
            {
                //no ghost series to fade in
                return;
            }
            var seriesName = productViewModel.GetProductSeriesName(SegmentDataType.GhostLines);

            var seriesList = Chart.Series.Where(s => s.SeriesName == seriesName).ToList();
            if (!seriesList.Any())
                return;
            if (_ghostSeriesTimer.IsEnabled)
            {
                _ghostSeriesTimer.Stop();
            }

            UpdateGhostSeriesData(productViewModel, seriesList);

            // _ghostSeriesColor is a shared Color struct, so each new brush takes the alpha set
            // just before it.
            _ghostSeriesColor.A = 250;
            foreach (var series in seriesList)
            {
                series.Style.Stroke = new SolidColorBrush(_ghostSeriesColor);
            }
        }
        /// <summary>
        /// Starts a fade: the alpha is reset to 255 and the product's ghost series are handed to
        /// the timer through its Tag before it starts.
        /// </summary>
        private void FadeOutProductGhostSegments(IGraphProductViewModel productViewModel)
        {
            if (_ghostSeriesTimer == null)
            {
                //no ghost series to fade out
                return;
            }

            var seriesName = productViewModel.GetProductSeriesName(SegmentDataType.GhostLines);

            var seriesList = Chart.Series.Where(s => s.SeriesName == seriesName).ToList();
            if (!seriesList.Any())
                return;

            _ghostSeriesColor.A = 255;
            _ghostSeriesTimer.Tag = seriesList;
            _ghostSeriesTimer.Start();
        }
        #endregion Public Methods

        public bool IsActiveGraph { get; set; }

        /// <summary>
        /// Runs before the chart draws its content. Plot margins are updated first, and the
        /// log-axis history areas are drawn last in this handler.
        /// </summary>
        void OnChartControlRendering(object sender, RenderEventArgs e)
        {

            UpdatePlotMargin();

            DrawBorder(e);

            DrawEndPointLabels();
            UpdateProductNoteLocations();

            DrawHistoryArea(e);
        }
        /// <summary>
        /// Runs after the chart is drawn, so each overlay here paints over the series and over the
        /// overlays before it.
        /// </summary>
        void OnChartControlRendered(object sender, RenderEventArgs e)
        {
            DrawMarkers(e);

            DrawHeader(e);
            DrawFooter(e);
            DrawAxisLabels(e);

            DrawDynamicDataPoints(e);

            if (InWalkMode)
            {
                DrawWalkMarker(e);
            }

            // The selected segment's handles (its end and mid hot points, its DMin marker) and the
            // selected reference line's mid hot point are drawn over everything else.
            var selectedSeries = GetSelectedSeries();
            if (selectedSeries != null)
            {
                bool drawMiddleHotPoint = false;
                // End hot points are drawn only when GetHotPointIndices succeeds, no image is
                // being saved, the chart is editable and rightIndex lies inside the segment. Both
                // points are converted through the first selected series.
                if (GetHotPointIndices(SelectedSegment, out int leftIndex, out _, out int rightIndex, ref drawMiddleHotPoint)
                    && !SavingImage && !IsReadOnly && rightIndex < SelectedSegment.Count)
                {
                    DrawSeriesHotPoint(e.Engine, selectedSeries.First(), DataToPoint(SelectedSegment[leftIndex].GetPoint(), selectedSeries.First()));
                    DrawSeriesHotPoint(e.Engine, selectedSeries.First(), DataToPoint(SelectedSegment[rightIndex].GetPoint(), selectedSeries.First()));
                }

                if (drawMiddleHotPoint)
                    DrawSelectedSeriesMidHotPoint(e.Engine, selectedSeries);
                DrawDMinMarker(e.Engine);
            }

            // The reference line's midpoint is computed only when a reference line is selected;
            // with no midpoint nothing is drawn.
            var referenceLineMidPoint = _selectedReferenceLine == null ? null : GetSeriesMidPoint(new List<Series> { _selectedReferenceLine }, false);
            if (referenceLineMidPoint.HasValue)
                DrawSelectedReferenceLineMidHotPoint(e.Engine, referenceLineMidPoint.Value);
        }

        /// <summary>
        /// Y axis lines are always drawn. The transparent-filled frame around the whole surface is
        /// added only while saving an image.
        /// </summary>
        void DrawBorder(RenderEventArgs e)
        {
            DrawYAxisLines(e);
            if (SavingImage)
            {
                e.Engine.SetFill(Brushes.Transparent);
                e.Engine.SetStrokeThickness(1);
                e.Engine.SetStroke(ImageBorderBrush);
                e.Engine.DrawRect(0, 0, e.Width, e.Height);
            }
        }


        /// <summary>
        /// Draws a 2-pixel-wide, 10-pixel-tall bar in the selected series' stroke colour, standing
        /// on the DMin point. It is drawn only when GetDMinPoint is set, returns a point, and that
        /// point lies inside the plot area. A point at (100,200) fills x 100 to 102 and y 190 to
        /// 200.
        /// </summary>
        public void DrawDMinMarker(C1.Chart.IRenderEngine e)
        {
            if (SelectedSegment == null || SelectedSegment.IsReadOnly || SelectedSegment.Product == null)
                return;
            var series = GetSelectedSeries();

            if (series == null || series.Count == 0)
                return;

            if (GetDMinPoint == null)
                return;
            var singleSeries = series.First();

            var point = GetDMinPoint(SelectedSegment.Product);

            if (point == null)
                return;

            var markerPoint = DataToPoint(point.Value, singleSeries);

            if (markerPoint.X > PlotRight || markerPoint.X<PlotLeft)
                return;

            if (markerPoint.Y <PlotTop || markerPoint.Y>PlotBottom)
                return;

            var brush = singleSeries.Style.Stroke;

            e.SetStrokeThickness(0);
            e.SetFill(brush);
            e.DrawRect(markerPoint.X, (markerPoint.Y - 10), 2, 10);

            DrawDminExtendedHandle(e, markerPoint);
        }

        /// <summary>
        /// Draws the handle once per request: ShowDMinExtendedHandle is cleared before the
        /// hot-point test, so a later render redraws it only if it is requested again. Nothing is
        /// drawn while either mouse button is pressed.
        /// </summary>
        public void DrawDminExtendedHandle(C1.Chart.IRenderEngine e, Point markerPoint)
        {
            //draw handle if it was requested to be visible

            if (Mouse.LeftButton == MouseButtonState.Pressed || Mouse.RightButton == MouseButtonState.Pressed)
                return;

            if (!GraphManager.ShowDMinExtendedHandle)
                return;
            GraphManager.ShowDMinExtendedHandle = false;

            if (MouseIsOnSelectedSeriesHotPoint(markerPoint) == null)
                return;

            // The handle is a downward triangle above the bar. For a marker at (100,200), br is
            // 191 and tr is 182, giving vertices (97,182), (105,182) and (101,191). When called
            // from DrawDMinMarker it uses the fill and zero stroke thickness set there.
            var width = 8;
            var height = 10;

            var cx = markerPoint.X;
            var cy = markerPoint.Y;
            var br = cy - height + 1;
            var tr = br-height+1;

            var xArray = new double[] { //X axis
                        cx - width / 2+1, cx + width / 2+1, cx+1 };
            var yArray = new double[] { //Y axis
                        tr, tr, br };

            e.DrawPolygon(xArray, yArray);

            // Records that the handle was drawn this render.
            GraphManager.DMinExtendedHandleDrawn = true;
        }
    }

    #endregion FlexChartControl
}
