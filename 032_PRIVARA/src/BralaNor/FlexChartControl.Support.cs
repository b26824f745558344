/*
 * Holds the chart control's shared settings and helpers: fonts, brushes and text measuring, view
 * state, x-axis setup and plot margin, zoom, reference-line selection and the dimming of products.
 * Zoom saves the x range in two fields on the first step, and each product's y range on the
 * product, so that ClearZoom can put them back; each zoom step and each clear ends in a Refresh.
 * Reference lines live both as chart series and in a list of name and type pairs, which adding and
 * removing keep in step. Selecting a line thickens its stroke and thins the one selected before.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using C1.WPF.Chart;
using PRIVARA.Common;
using PRIVARA.Graphics;

namespace BralaNor
{
    /// <summary>
    /// Fonts, brushes and sizes of the chart, its x axis, zoom, tool tip and reference-line
    /// selection, and the dimming of products.
    /// </summary>
    public partial class FlexChartControl
    {
        #region Fonts, brushes and sizes

        /// <summary>
        /// Reference lines draw at twice this width (1.0) and at twice BoldGridLineThickness (2.0)
        /// while selected.
        /// </summary>
        public const double GridLineThickness = 0.5;
        public const double BoldGridLineThickness = 1.0;
        public const double DefaultAxisFontSize = 11.0;
        public const double DefaultYAxisWidth = 60.0;
        private const double DefaultFontSize = 12.0;
        private const double DynamicEditFontSize = 12.0;
        private const double BetaBendHotPointFontSize = 14.0;
        /// <summary>
        /// Half the side of the square drawn around each walk point by DrawWalkMarker.
        /// </summary>
        private const double SurrogateHalfWidthHeight = 5.0;
        private const double MultiPointLineThickness = 1.0;
        /// <summary>
        /// Added to the header height to give the top plot margin, leaving room for marker labels
        /// and y-axis titles.
        /// </summary>
        private const double MarkerAreaHeight = 20.0;
        /// <summary>
        /// The bottom margin for an untitled x axis; XAxisMarginHeight replaces it when the axis
        /// has a title.
        /// </summary>
        private const double XAxisDefaultHeight = 30.0;
        /// <summary>
        /// Also the depth of the band below the plot in which MouseIsOnAxis reports the x axis.
        /// </summary>
        private const double XAxisMarginHeight = 40.0;
        private const int DimSeriesTimerInterval = 30;
        private static FontWeight DefaultMarkerHeaderWeight => FontWeights.Bold;
        private static Brush DefaultMarkerForegruoundBrush => Brushes.Black;

        public FontFamily DefaultFont { get; } = new FontFamily("Segoe UI");
        private FontFamily DefaultNoteFont => DefaultFont;
        private FontFamily DefaultTitlesFont => DefaultFont;
        private FontFamily HotPointBetaSymbolFont { get; } = new FontFamily("Cambria Math");
        /// <summary>
        /// A new Typeface is built on each read.
        /// </summary>
        public Typeface DefaultNoteTypeface => new Typeface(DefaultNoteFont, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
        private Typeface DefaultTitlesTypeface => new Typeface(DefaultTitlesFont, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

        /// <summary>Titles print at the graph's annotation font size; on screen at the default size.</summary>
        private double CurrentTitlesFontSize { get; set; } = DefaultFontSize;

        /// <summary>
        /// Left and top place the first title, and right places the right-hand titles; the bottom
        /// value is not read in the shown layout code.
        /// </summary>
        private Thickness TitlesMargin { get; } = new Thickness(5, 5, 5, 3);

        public Brush GridLineBrush { get; set; } = new SolidColorBrush(Colors.LightGray);
        private Brush ImageBorderBrush { get; set; } = Brushes.Black;
        private Brush MultiPointBrush { get; } = Brushes.Blue;
        private Brush CullDataBrush { get; } = Brushes.Red;
        private Brush _batchTitlesForegroundBrush;

        private void UpdateCurrentFontSize()
        {
            // Only a print graph with a positive annotation print size uses that size; screen
            // graphs and a zero or missing size fall back to 12.
            CurrentTitlesFontSize = IsPrintGraph && GraphManager.ActiveGraph?.GraphData != null && GraphManager.ActiveGraph.GraphData.AnnotationPrintFontSize > 0
                ? GraphManager.ActiveGraph.GraphData.AnnotationPrintFontSize
                : DefaultFontSize;
        }

        public void UpdateGridAxisLineColors()
        {
            GridLineBrush = new SolidColorBrush(FontsColorsViewModel.Instance.GridLineColor);
            // AxisProducts are y axes; the x axis is appended so that all grid lines get the same
            // new brush, and the null checks skip axes without grid styles.
            foreach (var axis in AxisProducts.Cast<Axis>().Concat(new[] { Chart.AxisX }))
            {
                if (axis?.MajorGridStyle != null) axis.MajorGridStyle.Stroke = GridLineBrush;
                if (axis?.MinorGridStyle != null) axis.MinorGridStyle.Stroke = GridLineBrush;
            }
            // Forces a render pass now, so the new colour shows before the method returns.
            DispatcherRefresh(DispatcherPriority.Render);
        }

        /// <summary>The border takes the application brush of the given resource key.</summary>
        public void SetGraphBorder(string brushResourceKey)
        {
            // A missing key or a resource that is not a Brush leaves the border unchanged.
            if (Application.Current?.TryFindResource(brushResourceKey) is Brush brush)
            {
                _borderBrush = brush;
                Chart.BorderBrush = brush;
            }
        }

        /// <summary>Width of the text in the default font at the axis font size.</summary>
        public double GetTextWidth(string text) => GetTextWidthHeight(text).Width;

        /// <summary>Size of the text in the font given (the default font and size when none); empty for no text.</summary>
        public Size GetTextWidthHeight(string text, Typeface typeface = null, double? fontSize = null, FontWeight? fontWeight = null, FontStyle? fontStyle = null)
        {
            // Size.Empty has negative-infinity width and height, so callers must test for it
            // before using its size in arithmetic.
            if (string.IsNullOrEmpty(text))
                return Size.Empty;

            typeface = typeface ?? new Typeface(DefaultFont, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
            // A weight or style override builds a new typeface that keeps the family and stretch
            // of the given one.
            if (fontWeight.HasValue || fontStyle.HasValue)
                typeface = new Typeface(typeface.FontFamily, fontStyle ?? typeface.Style, fontWeight ?? typeface.Weight, typeface.Stretch);

            // Pixels per dip is fixed at 1.0; measuring WidthIncludingTrailingWhitespace means
            // trailing spaces count toward the width.
            var formatted = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize ?? DefaultAxisFontSize, Brushes.Black, 1.0);
            return new Size(formatted.WidthIncludingTrailingWhitespace, formatted.Height);
        }

        /// <summary>
        /// An axis value as a label: whole powers of ten on a log axis of many cycles in
        /// exponent form, else the value with the decimals its size needs.
        /// </summary>
        public static string GetValueLabel(double value, bool isLog, int numLogCycles, bool showThousandsSeparator, bool forceDecimals)
        {
            // Example: on a log axis of 7 cycles, 1000 has Log10 exactly 3 and gives "1E3"; at 6
            // cycles or fewer, or for 500, the value falls through to the decimal format.
            if (isLog && numLogCycles > 6 && value > 0 && Math.Abs(Math.Log10(value) - Math.Round(Math.Log10(value))) < 1e-9)
                return "1E" + Math.Round(Math.Log10(value)).ToString(CultureInfo.CurrentCulture);

            double abs = Math.Abs(value);
            // Examples: 1234 gives 0 decimals; 2.5 gives 1; 0.05 gives ceil(1.30)+1 = 3, so
            // "0.050"; values below 1e-5 are capped at 6. forceDecimals always gives 2.
            int decimals = forceDecimals ? 2 : abs == 0 || abs >= 10 ? 0 : abs >= 1 ? 1 : Math.Min(6, (int)Math.Ceiling(-Math.Log10(abs)) + 1);
            // "N" adds group separators in the current culture, "F" does not.
            return value.ToString((showThousandsSeparator ? "N" : "F") + decimals, CultureInfo.CurrentCulture);
        }

        #endregion

        #region State

        public bool ChartIsLoaded => Chart.IsLoaded;
        public bool SavingImage { get; set; }
        public bool IsReadOnly { get; set; }
        public bool InBendMode { get; set; }
        private bool IsMouseMove { get; set; }
        public Point MouseDownPoint { get; set; }
        private Point? MouseWheelPoint { get; set; }
        private Point? MouseWheelDataPoint { get; set; }
        /// <summary>
        /// -1 means no override; only a positive value shifts the y test of hot points in
        /// MouseIsOnSeriesHotPoint.
        /// </summary>
        private double HotPointHitTestYOffsetOverride { get; set; } = -1d;
        private bool segmentSelectedCheckRefLine;
        private double AnnotationMouseDownXData { get; set; }
        private double AnnotationMouseDownYData { get; set; }
        private DateTime? AnnotationMouseDownDate { get; set; }

        public ContextMenu DefaultContextMenu { get; set; }
        public ContextMenu HotPointContextMenu { get; set; }

        /// <summary>The x axis title, supplied by the graph.</summary>
        public Func<string> GetXAxisTitle { get; set; }

        /// <summary>Where a product's minimum-decline marker is, supplied by the graph.</summary>
        public Func<IGraphProductViewModel, Point?> GetDMinPoint { get; set; }

        public event MouseButtonEventHandler MouseDown;

        /// <summary>Free space around the plot; NaN sides are left to the chart.</summary>
        public Thickness PlotMargin { get; private set; } = new Thickness(double.NaN);

        /// <summary>The plot rectangle; null before the chart has laid it out.</summary>
        public Rect? PlotArea => Chart.PlotRect.IsEmpty ? (Rect?)null : Chart.PlotRect;

        private string _chartToolTip;

        public string ChartToolTip
        {
            get => _chartToolTip;
            set
            {
                _chartToolTip = value;
                // An empty text sets the chart tool tip to null so that no empty tool tip pops up,
                // while the property itself keeps the empty string.
                Chart.ToolTip = string.IsNullOrEmpty(value) ? null : value;
                OnPropertyChanged(nameof(ChartToolTip));
            }
        }

        public void ClearToolTip() => ChartToolTip = null;

        /// <summary>Redraws the chart; with updateLayout its layout (plot area, axes) is measured again first.</summary>
        public void Refresh(bool updateLayout = true)
        {
            // Measure is invalidated first so that the plot rectangle and axes are recomputed
            // before the redraw uses them.
            if (updateLayout)
                Chart.InvalidateMeasure();
            Chart.InvalidateVisual();
        }

        /// <summary>Lets the chart redraw by running the dispatcher down to the priority given.</summary>
        public void DispatcherRefresh(DispatcherPriority priority)
        {
            Chart.InvalidateVisual();
            // Invoking an empty action synchronously at this priority returns only after queued
            // work of higher priority, such as the render just requested, has run.
            Chart.Dispatcher.Invoke(priority, new Action(() => { }));
        }

        private bool PointIsOffPlotArea(Point point, Size? size = null)
        {
            double width = size?.Width ?? 0, height = size?.Height ?? 0;
            // With a size, the point is the box's bottom-left corner and the box grows right and
            // up; for example, a 10×10 box at (PlotRight-5, y) counts as off the plot.
            return point.X < PlotLeft || point.X + width > PlotRight || point.Y - height < PlotTop || point.Y > PlotBottom;
        }

        #endregion

        #region X axis

        public double XAxisMin { get => Chart.AxisX.Min; set => Chart.AxisX.Min = value; }
        public double XAxisMax { get => Chart.AxisX.Max; set => Chart.AxisX.Max = value; }
        public double XAxisMajorUnit { get => Chart.AxisX.MajorUnit; set => Chart.AxisX.MajorUnit = value; }
        public double XAxisMinorUnit { get => Chart.AxisX.MinorUnit; set => Chart.AxisX.MinorUnit = value; }

        /// <summary>
        /// LogBase is 10 on a log axis and NaN otherwise, as UpdateXAxisLogBase sets it.
        /// </summary>
        public bool IsXAxisLog => !double.IsNaN(Chart.AxisX.LogBase);

        public ObservableCollection<AxisLabel> XAxisLabels { get; } = new ObservableCollection<AxisLabel>();

        public void UpdateXAxisLogBase(bool isLog)
        {
            Chart.AxisX.LogBase = isLog ? 10 : double.NaN;
        }

        public void UpdateXAxisLabels()
        {
            // The axis gets a copy, so later edits to XAxisLabels show only after another call.
            Chart.AxisX.ItemsSource = XAxisLabels.ToList();
            DispatcherRefresh(DispatcherPriority.Render);
        }

        private void SetXAxisTitle()
        {
            // A missing delegate or a null title gives an empty string, which UpdatePlotMargin
            // reads to choose the shorter bottom margin.
            Chart.AxisX.Title = GetXAxisTitle?.Invoke() ?? string.Empty;
        }

        /// <summary>
        /// Room above the plot for the header and the marker labels and y-axis titles, and below it
        /// for the x axis (with its title) and the footer; the chart lays its plot out inside it.
        /// </summary>
        private void UpdatePlotMargin()
        {
            // Call after SetXAxisTitle, since the title decides the height; for example, a titled
            // axis with a 20-pixel footer gives a bottom margin of 60.
            double bottom = (string.IsNullOrEmpty(Chart.AxisX.Title) ? XAxisDefaultHeight : XAxisMarginHeight) + FooterHeight;
            // NaN left and right sides leave the y-axis space to the chart's own layout.
            PlotMargin = new Thickness(double.NaN, HeaderHeight + MarkerAreaHeight, double.NaN, bottom);
            Chart.PlotMargin = PlotMargin;
        }

        #endregion

        #region Zoom

        private double? _unzoomedXMin;
        private double? _unzoomedXMax;

        public bool IsZoomed { get; private set; }

        /// <summary>
        /// Anchor below zero keeps min, above zero keeps max, and zero keeps the centre; for
        /// example, 0..100 with factor 0.5 becomes 25..75, or 0..50 when anchored at min.
        /// </summary>
        private static void Narrow(ref double min, ref double max, bool log, double factor, int anchor)
        {
            // A log range is narrowed in exponent space, so 1..10000 at 0.5 about the centre
            // becomes 10..1000; a non-positive bound falls back to the linear rule.
            if (log && min > 0 && max > 0)
            {
                double lmin = Math.Log10(min), lmax = Math.Log10(max);
                Narrow(ref lmin, ref lmax, false, factor, anchor);
                min = Math.Pow(10, lmin);
                max = Math.Pow(10, lmax);
                return;
            }

            double newWidth = (max - min) * factor;
            if (anchor < 0)
                max = min + newWidth;
            else if (anchor > 0)
                min = max - newWidth;
            else
            {
                double center = (min + max) / 2;
                min = center - newWidth / 2;
                max = center + newWidth / 2;
            }
        }

        private void ZoomBy(bool xAxis, bool yAxis, double factor, Key? key)
        {
            // NaN bounds skip the x axis entirely.
            if (xAxis && !double.IsNaN(XAxisMin) && !double.IsNaN(XAxisMax))
            {
                // The range is saved only before the first zoom, so ClearZoom returns to the view
                // that existed before any zooming.
                if (!IsZoomed)
                {
                    _unzoomedXMin = XAxisMin;
                    _unzoomedXMax = XAxisMax;
                }

                double min = XAxisMin, max = XAxisMax;
                // Left arrow keeps the left edge and Right keeps the right edge; other keys and
                // null zoom about the centre.
                Narrow(ref min, ref max, IsXAxisLog, factor, key == Key.Left ? -1 : key == Key.Right ? 1 : 0);
                XAxisMin = min;
                XAxisMax = max;
            }

            if (yAxis)
            {
                foreach (var product in AxisProducts.Select(a => a.Product).Where(p => p != null))
                {
                    // The first zoom seeds ZoomedYVals from the product's current MinY and MaxY
                    // and marks the product as zoomed.
                    if (!product.Zoomed)
                    {
                        product.ZoomedYVals = new PRIVARA.Graphics.ViewModels.GraphProductViewModel.MinMaxY { YMin = product.MinY, YMax = product.MaxY };
                        product.Zoomed = true;
                    }

                    double min = product.ZoomedYVals.YMin, max = product.ZoomedYVals.YMax;
                    // Down keeps the bottom and Up keeps the top, mirroring the x-axis keys.
                    Narrow(ref min, ref max, product.IsYAxisLog, factor, key == Key.Down ? -1 : key == Key.Up ? 1 : 0);
                    product.SetAxis(min, max);
                }
            }

            // Set even when neither axis was changed, for example when both flags are false.
            IsZoomed = true;
            OnPropertyChanged(nameof(IsZoomed));
            Refresh();
        }

        /// <summary>Halves the axes shown, about the centre or, for an arrow key, toward that side.</summary>
        public void ZoomIn(bool xAxis, bool yAxis, Key? key) => ZoomBy(xAxis, yAxis, 0.5, key);

        /// <summary>
        /// Doubles each range about its centre; zooming out never uses an anchor.
        /// </summary>
        public void ZoomOut(bool xAxis, bool yAxis) => ZoomBy(xAxis, yAxis, 2.0, null);

        public void ClearZoom()
        {
            // The x range is restored only when a zoom saved it; the y axes are reset by each
            // product.
            if (_unzoomedXMin.HasValue && _unzoomedXMax.HasValue)
            {
                XAxisMin = _unzoomedXMin.Value;
                XAxisMax = _unzoomedXMax.Value;
            }
            _unzoomedXMin = _unzoomedXMax = null;

            foreach (var product in AxisProducts.Select(a => a.Product).Where(p => p != null))
                product.ResetAxisUnzoom();

            IsZoomed = false;
            OnPropertyChanged(nameof(IsZoomed));
            Refresh();
        }

        public void SetZoomBendDate(bool zoomed)
        {
            foreach (var product in AxisProducts.Select(a => a.Product).Where(p => p != null))
                product.SetZoomBendDate(zoomed);
        }

        #endregion

        #region Reference lines

        private Series GetReferenceLineSeries(string name) => Chart.Series.FirstOrDefault(s => s.SeriesName == name);

        /// <summary>
        /// When no entry has this type, the default tuple has a null name; when several do, the
        /// first is used.
        /// </summary>
        private Series GetReferenceLineSeries(ReferenceLineType lineType)
        {
            var entry = _referenceLineNames.FirstOrDefault(r => r.LineType == lineType);
            return entry.SeriesName == null ? null : GetReferenceLineSeries(entry.SeriesName);
        }

        private void SelectReferenceLineSeries(Series series)
        {
            // The previous line goes back to the unselected width before the new one is thickened;
            // a null series only clears the selection.
            if (_selectedReferenceLine != null && _selectedReferenceLine.Style != null)
                _selectedReferenceLine.Style.StrokeThickness = GridLineThickness * 2;
            _selectedReferenceLine = series;
            if (series?.Style != null)
                series.Style.StrokeThickness = BoldGridLineThickness * 2;
            Refresh();
        }

        /// <summary>Draws a reference line, or redraws it with new points when it is drawn already.</summary>
        public void AddReferenceLine(string name, ReferenceLineType lineType, IGraphProductViewModel product, bool hasFocus, Brush brush, List<double> xValues, List<double> yValues)
        {
            var series = GetReferenceLineSeries(name);
            // An existing series keeps its axis and brush, and only its points are replaced; a new
            // one is also recorded with its type for lookup by type and for cycling.
            if (series == null)
            {
                series = new Series
                {
                    SeriesName = name,
                    ChartType = C1.Chart.ChartType.Line,
                    AxisY = GetProductAxis(product),
                    Style = new ChartStyle { Stroke = brush, StrokeThickness = GridLineThickness * 2 },
                };
                Chart.Series.Add(series);
                _referenceLineNames.Add((name, lineType));
            }

            var points = new SeriesData();
            // The points are wrapped in SeriesData and bound through SegmentDataPoint's X and Y,
            // so the series reads them as segment points.
            points.AssignData(xValues, yValues);
            series.ItemsSource = points;
            series.BindingX = nameof(SegmentDataPoint.X);
            series.Binding = nameof(SegmentDataPoint.Y);

            // SelectReferenceLineSeries refreshes too, so each path ends in exactly one Refresh.
            if (hasFocus)
                SelectReferenceLineSeries(series);
            else
                Refresh();
        }

        public void RemoveReferenceLine(ReferenceLineType lineType)
        {
            // Every entry of the type is removed, and the selection is cleared when it was one of
            // them; ToList lets the loop change the list.
            foreach (var entry in _referenceLineNames.Where(r => r.LineType == lineType).ToList())
            {
                var series = GetReferenceLineSeries(entry.SeriesName);
                if (series != null)
                {
                    if (series == _selectedReferenceLine)
                        _selectedReferenceLine = null;
                    Chart.Series.Remove(series);
                }
                _referenceLineNames.Remove(entry);
            }
            Refresh();
        }

        public void RemoveAllReferenceLines()
        {
            // Distinct types are copied first because RemoveReferenceLine edits the list being
            // read.
            foreach (var lineType in _referenceLineNames.Select(r => r.LineType).Distinct().ToList())
                RemoveReferenceLine(lineType);
        }

        public void SelectReferenceLine(ReferenceLineType lineType) => SelectReferenceLineSeries(GetReferenceLineSeries(lineType));

        public void ClearReferenceLineSelection() => SelectReferenceLineSeries(null);

        private void SelectReferenceLineByOffset(int offset)
        {
            if (!_referenceLineNames.Any())
                return;

            // A selected series that is not in the list also yields -1.
            int index = _selectedReferenceLine == null ? -1 : _referenceLineNames.FindIndex(r => r.SeriesName == _selectedReferenceLine.SeriesName);
            int count = _referenceLineNames.Count;
            // With no match, forward starts at the first line and backward at the last; otherwise
            // the index wraps, so with 3 lines index 0 and offset -1 give ((-1 % 3) + 3) % 3 = 2.
            int next = index < 0 ? (offset > 0 ? 0 : count - 1) : ((index + offset) % count + count) % count;
            SelectReferenceLineSeries(GetReferenceLineSeries(_referenceLineNames[next].SeriesName));
        }

        public void SelectNextReferenceLine() => SelectReferenceLineByOffset(1);

        public void SelectPreviousReferenceLine() => SelectReferenceLineByOffset(-1);

        #endregion

        #region Dimming

        /// <summary>Dims (or brings back) a product's history and projections.</summary>
        public void DimProjectionsAndHistory(bool dim, IGraphProductViewModel product, bool isActiveProduct, bool isActiveGraph)
        {
            // A null result means there is nothing to dim for this product, and nothing changes.
            var dimParameters = GetProductDimParameters(dim, product, isActiveGraph);
            if (dimParameters == null)
                return;

            dimParameters.HSeries = GetHistorySeries(product);
            dimParameters.HSeriesDaily = GetDailySeries(product);
            // The active product keeps its projections at full colour; only its history series are
            // dimmed or restored.
            dimParameters.SSeries = isActiveProduct ? null : GetProductProjectionSeries(product);
            if (dim)
                dimParameters.DimSegmentColors();
            else
                dimParameters.RestoreSegmentColors();
        }

        /// <summary>Dims (or brings back) the projections of a product while another qualifier is the primary one.</summary>
        public void DimPrimaryQualifierProjections(bool dim, IGraphProductViewModel product)
        {
            var dimParameters = GetProductDimParameters(dim, product, true);
            if (dimParameters == null)
                return;

            // Only the projections take part here; history stays as it is.
            dimParameters.HSeries = null;
            dimParameters.HSeriesDaily = null;
            dimParameters.SSeries = GetProductProjectionSeries(product);
            if (dim)
                dimParameters.DimSegmentColors();
            else
                dimParameters.RestoreSegmentColors();
        }

        /// <summary>Removes the points added by hand in multi-point and cull-data modes.</summary>
        public void ClearDynamicDataPoints()
        {
            // Each product's DynamicEditData is emptied, and then one Refresh follows for all of
            // them.
            foreach (var product in AxisProducts.Select(a => a.Product).Where(p => p != null))
                product.DynamicEditData.Clear();
            Refresh();
        }

        #endregion

        public partial class MouseAction
        {
            /// <summary>Redraws the chart the action happened on.</summary>
            public void RefreshGraph() => _control?.Refresh();
        }
    }
}
