// Stand-in for the ComponentOne WPF FlexChart control (namespace C1.WPF.Chart): the chart control,
// its series, axes, styles and annotation layers hold the values the program sets. When arranged it
// sets its plot rectangle (the area less its plot margin or its axes' room) and places the content
// of its template annotations; when rendered it raises Rendering, draws its axes' labels and grid
// lines, its series and its text annotations through an engine that draws onto its drawing context,
// and raises Rendered. Axis conversion is plain linear (or logarithmic, when LogBase is set)
// arithmetic over the chart's plot rectangle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using C1.Chart;
using C1.Chart.Annotation;

namespace C1.WPF.Chart
{
    public class ChartStyle
    {
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double StrokeThickness { get; set; } = 1;
        public double FontSize { get; set; }
        public FontFamily FontFamily { get; set; }
    }

    public class XamlFont
    {
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public FontWeight FontWeight { get; set; }
        public FontStyle FontStyle { get; set; }
    }

    public class RenderEventArgs : EventArgs
    {
        public RenderEventArgs(IRenderEngine engine, double width, double height) { Engine = engine; Width = width; Height = height; }
        public IRenderEngine Engine { get; }
        public double Width { get; }
        public double Height { get; }
    }

    public class RenderSymbolEventArgs : RenderEventArgs
    {
        public RenderSymbolEventArgs(IRenderEngine engine, Point point, int index, object item) : base(engine, 0, 0) { Point = point; Index = index; Item = item; }
        public Point Point { get; }
        public int Index { get; }
        public object Item { get; }
        public bool Cancel { get; set; }
    }

    public class Series : DependencyObject
    {
        public string SeriesName { get; set; }
        public string Binding { get; set; }
        public string BindingX { get; set; }
        public IEnumerable ItemsSource { get; set; }
        public ChartType? ChartType { get; set; }
        public Axis AxisX { get; set; }
        public Axis AxisY { get; set; }
        public ChartStyle Style { get; set; }
        public ChartStyle SymbolStyle { get; set; }
        public SymbolMarker SymbolMarker { get; set; }
        public int? SymbolSize { get; set; }
        public object Tooltip { get; set; }
        public event EventHandler<RenderSymbolEventArgs> SymbolRendering;
        public event EventHandler<RenderSymbolEventArgs> SymbolRendered;
        protected internal void OnSymbolRendering(RenderSymbolEventArgs e) => SymbolRendering?.Invoke(this, e);
        protected internal void OnSymbolRendered(RenderSymbolEventArgs e) => SymbolRendered?.Invoke(this, e);
    }

    public class Axis : DependencyObject
    {
        public double Min { get; set; } = double.NaN;
        public double Max { get; set; } = double.NaN;
        public double MajorUnit { get; set; } = double.NaN;
        public double MinorUnit { get; set; } = double.NaN;
        public double LogBase { get; set; } = double.NaN;
        public bool LabelMin { get; set; }
        public bool LabelMax { get; set; }
        public double LabelAngle { get; set; }
        public Position Position { get; set; }
        public bool MajorGrid { get; set; }
        public bool MinorGrid { get; set; }
        public double TickLength { get; set; }
        public TickMark MajorTickMarks { get; set; }
        public TickMark MinorTickMarks { get; set; }
        public ChartStyle MajorGridStyle { get; set; }
        public ChartStyle MinorGridStyle { get; set; }
        public ChartStyle Style { get; set; }
        public string Title { get; set; }
        public string Binding { get; set; }
        public IEnumerable ItemsSource { get; set; }

        /// <summary>The chart whose plot rectangle this axis maps onto.</summary>
        public FlexChart Chart { get; internal set; }

        internal bool IsVertical => Position == Position.Left || Position == Position.Right;

        /// <summary>Data value to a pixel position on the chart's plot rectangle.</summary>
        public double Convert(double value)
        {
            var plot = Chart?.PlotRect ?? Rect.Empty;
            if (plot.IsEmpty || double.IsNaN(Min) || double.IsNaN(Max) || Max == Min)
                return double.NaN;
            double frac = double.IsNaN(LogBase)
                ? (value - Min) / (Max - Min)
                : (Math.Log(value, LogBase) - Math.Log(Min, LogBase)) / (Math.Log(Max, LogBase) - Math.Log(Min, LogBase));
            return IsVertical ? plot.Bottom - frac * plot.Height : plot.Left + frac * plot.Width;
        }

        /// <summary>Pixel position on the plot rectangle back to a data value.</summary>
        public double ConvertBack(double value)
        {
            var plot = Chart?.PlotRect ?? Rect.Empty;
            if (plot.IsEmpty || double.IsNaN(Min) || double.IsNaN(Max) || plot.Width == 0 || plot.Height == 0)
                return double.NaN;
            double frac = IsVertical ? (plot.Bottom - value) / plot.Height : (value - plot.Left) / plot.Width;
            return double.IsNaN(LogBase)
                ? Min + frac * (Max - Min)
                : Math.Pow(LogBase, Math.Log(Min, LogBase) + frac * (Math.Log(Max, LogBase) - Math.Log(Min, LogBase)));
        }

        /// <summary>The room the axis takes across its direction; the chart's layout reads it.</summary>
        protected internal virtual double GetHeight(IRenderEngine engine, double maxWidth) => 0;
    }

    public class FlexChart : Control
    {
        public static readonly DependencyProperty PlotMarginProperty = DependencyProperty.Register(nameof(PlotMargin), typeof(Thickness), typeof(FlexChart),
            new FrameworkPropertyMetadata(new Thickness(double.NaN), FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

        private Axis _axisX;
        private Axis _axisY;
        private readonly VisualCollection _annotationContent;
        private readonly Dictionary<Annotation.Template, ContentPresenter> _templates = new Dictionary<Annotation.Template, ContentPresenter>();

        public FlexChart()
        {
            _annotationContent = new VisualCollection(this);
            AxisX = new Axis { Position = Position.Bottom };
            AxisY = new Axis { Position = Position.Left };
            Series.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                    foreach (Series series in e.NewItems)
                    {
                        if (series.AxisX != null) series.AxisX.Chart = this;
                        if (series.AxisY != null) series.AxisY.Chart = this;
                    }
            };
            Layers.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                    foreach (Annotation.AnnotationLayer layer in e.NewItems)
                        layer.Annotations.CollectionChanged += (s2, e2) => UpdateAnnotationContent();
                UpdateAnnotationContent();
            };
        }

        public ObservableCollection<Series> Series { get; } = new ObservableCollection<Series>();

        /// <summary>The annotation layers drawn over the plot: text annotations are drawn, template annotations shown as content.</summary>
        public ObservableCollection<Annotation.AnnotationLayer> Layers { get; } = new ObservableCollection<Annotation.AnnotationLayer>();

        public Axis AxisX { get => _axisX; set { _axisX = value; if (value != null) value.Chart = this; } }
        public Axis AxisY { get => _axisY; set { _axisY = value; if (value != null) value.Chart = this; } }

        public ChartType ChartType { get; set; }

        /// <summary>Room between the control's edges and the plot; a NaN side takes its axes' room (none at the top).</summary>
        public Thickness PlotMargin { get => (Thickness)GetValue(PlotMarginProperty); set => SetValue(PlotMarginProperty, value); }

        /// <summary>The plot area in control coordinates, set by the layout of the chart.</summary>
        public Rect PlotRect { get; set; } = Rect.Empty;

        public RenderMode RenderMode { get; set; }

        public event EventHandler<RenderEventArgs> Rendering;
        public event EventHandler<RenderEventArgs> Rendered;
        protected internal void OnRendering(RenderEventArgs e) => Rendering?.Invoke(this, e);
        protected internal void OnRendered(RenderEventArgs e) => Rendered?.Invoke(this, e);

        private List<Axis> YAxes => new[] { AxisY }.Concat(Series.Select(s => s.AxisY)).Where(a => a != null).Distinct().ToList();

        protected override int VisualChildrenCount => _annotationContent.Count;
        protected override Visual GetVisualChild(int index) => _annotationContent[index];

        /// <summary>Each template annotation of the layers gets its content, in the layers' order.</summary>
        private void UpdateAnnotationContent()
        {
            var templates = Layers.SelectMany(l => l.Annotations).OfType<Annotation.Template>().ToList();
            foreach (var gone in _templates.Keys.Except(templates).ToList())
            {
                _annotationContent.Remove(_templates[gone]);
                _templates.Remove(gone);
            }
            for (int i = 0; i < templates.Count; i++)
                if (!_templates.ContainsKey(templates[i]))
                {
                    _templates[templates[i]] = new ContentPresenter { ContentTemplate = templates[i].AnnoTemplate };
                    _annotationContent.Insert(i, _templates[templates[i]]);
                }
            InvalidateMeasure();
            InvalidateVisual();
        }

        /// <summary>
        /// Where an annotation of the size given goes: its location is in pixels (Absolute), a fraction
        /// of the plot (Relative) or data through the axes of its series (DataCoordinate); its position
        /// says on which side of the location it stands (Center: centred on it).
        /// </summary>
        private Rect PlaceAnnotation(Annotation.AnnotationBase annotation, Size size)
        {
            var p = annotation.Location;
            if (annotation.Attachment == AnnotationAttachment.Relative)
                p = new Point(PlotRect.Left + p.X * PlotRect.Width, PlotRect.Top + p.Y * PlotRect.Height);
            else if (annotation.Attachment == AnnotationAttachment.DataCoordinate)
            {
                var series = annotation.SeriesIndex >= 0 && annotation.SeriesIndex < Series.Count ? Series[annotation.SeriesIndex] : null;
                p = new Point((series?.AxisX ?? AxisX).Convert(p.X), (series?.AxisY ?? AxisY).Convert(p.Y));
            }
            var at = annotation.Position;
            double x = at.HasFlag(AnnotationPosition.Left) ? p.X - size.Width : at.HasFlag(AnnotationPosition.Right) ? p.X : p.X - size.Width / 2;
            double y = at.HasFlag(AnnotationPosition.Top) ? p.Y - size.Height : at.HasFlag(AnnotationPosition.Bottom) ? p.Y : p.Y - size.Height / 2;
            return IsNumber(x) && IsNumber(y) ? new Rect(x, y, size.Width, size.Height) : new Rect(size);
        }

        private static bool IsNumber(double value) => !double.IsNaN(value) && !double.IsInfinity(value);

        protected override Size MeasureOverride(Size constraint)
        {
            foreach (ContentPresenter content in _templates.Values)
                content.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return new Size();
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            var size = arrangeBounds;
            var yAxes = YAxes;
            var margin = PlotMargin;
            double left = double.IsNaN(margin.Left) ? yAxes.Where(a => a.Position != Position.Right).Sum(a => a.GetHeight(null, size.Height)) : margin.Left;
            double right = double.IsNaN(margin.Right) ? yAxes.Where(a => a.Position == Position.Right).Sum(a => a.GetHeight(null, size.Height)) : margin.Right;
            double top = double.IsNaN(margin.Top) ? 0 : margin.Top;
            double bottom = double.IsNaN(margin.Bottom) ? AxisX?.GetHeight(null, size.Width) ?? 0 : margin.Bottom;
            PlotRect = new Rect(left, top, Math.Max(0, size.Width - left - right), Math.Max(0, size.Height - top - bottom));
            foreach (var template in _templates)
                template.Value.Arrange(PlaceAnnotation(template.Key, template.Value.DesiredSize));
            return size;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The chart's surface takes the mouse even where nothing is drawn.
            drawingContext.DrawRectangle(Background ?? Brushes.Transparent, null, new Rect(RenderSize));
            var engine = new DrawingContextEngine(drawingContext, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            var args = new RenderEventArgs(engine, RenderSize.Width, RenderSize.Height);
            OnRendering(args);
            if (!PlotRect.IsEmpty)
            {
                DrawAxes(engine);
                drawingContext.PushClip(new RectangleGeometry(PlotRect));
                foreach (var series in Series.ToList())
                    DrawSeries(engine, series);
                DrawTextAnnotations(engine);
                drawingContext.Pop();
            }
            OnRendered(args);

            // The render handlers move the annotations; their content follows on the next arrange.
            if (_templates.Any(t => LayoutInformation.GetLayoutSlot(t.Value) != PlaceAnnotation(t.Key, t.Value.DesiredSize)))
                InvalidateArrange();
        }

        /// <summary>A value of an item: the item itself without a path, else its property of that name.</summary>
        private static object ItemValue(object item, string path) => string.IsNullOrEmpty(path) ? item : item?.GetType().GetProperty(path)?.GetValue(item);

        private static double ToDouble(object value) => value is IConvertible c && !(value is string) ? c.ToDouble(CultureInfo.InvariantCulture) : double.NaN;

        /// <summary>
        /// Each axis' labels (the value and text its Binding names in its ItemsSource items) beside
        /// the plot, y axes outward from the plot in their order, and its grid lines across the plot.
        /// </summary>
        private void DrawAxes(DrawingContextEngine engine)
        {
            var plot = PlotRect;
            double leftOffset = 0, rightOffset = 0;
            foreach (var axis in new[] { AxisX }.Concat(YAxes).Where(a => a != null))
            {
                double room = axis.IsVertical ? axis.GetHeight(null, RenderSize.Height) : 0;
                double offset = axis.Position == Position.Right ? rightOffset : leftOffset;
                if (axis.Position == Position.Right) rightOffset += room; else if (axis.IsVertical) leftOffset += room;

                engine.SetStroke(axis.Style?.Stroke ?? Foreground);
                engine.SetStrokeThickness(axis.Style?.StrokeThickness ?? 1);
                if (!axis.IsVertical)
                    engine.DrawLine(plot.Left, plot.Bottom, plot.Right, plot.Bottom);

                if (axis.MinorGrid && !double.IsNaN(axis.LogBase) && axis.Min > 0 && axis.Max > axis.Min)
                    for (double decade = Math.Pow(10, Math.Floor(Math.Log10(axis.Min))); decade < axis.Max; decade *= 10)
                        for (int k = 2; k < 10; k++)
                            DrawGridLine(engine, axis, axis.MinorGridStyle, axis.Convert(k * decade));

                var paths = (axis.Binding ?? string.Empty).Split(',');
                engine.SetFont(new XamlFont { FontFamily = axis.Style?.FontFamily, FontSize = axis.Style?.FontSize ?? 0 });
                foreach (var item in axis.ItemsSource?.Cast<object>().ToList() ?? Enumerable.Empty<object>())
                {
                    double value = ToDouble(ItemValue(item, paths[0]));
                    double pos = axis.Convert(value);
                    if (!IsNumber(pos) || pos < (axis.IsVertical ? plot.Top : plot.Left) - 0.5 || pos > (axis.IsVertical ? plot.Bottom : plot.Right) + 0.5)
                        continue;

                    if (axis.MajorGrid)
                        DrawGridLine(engine, axis, axis.MajorGridStyle, pos);
                    var text = paths.Length > 1 ? ItemValue(item, paths[1])?.ToString() : null;
                    if (string.IsNullOrEmpty(text))
                        text = value.ToString("#,0.####", CultureInfo.CurrentCulture);
                    var size = engine.MeasureString(text);
                    engine.SetFill(axis.Style?.Stroke ?? Foreground);
                    if (!axis.IsVertical)
                        engine.DrawString(text, new _Point(pos - size.Width / 2, plot.Bottom + axis.TickLength + 1));
                    else if (axis.Position == Position.Right)
                        engine.DrawString(text, new _Point(plot.Right + offset + axis.TickLength + 1, pos - size.Height / 2));
                    else
                        engine.DrawString(text, new _Point(plot.Left - offset - axis.TickLength - 1 - size.Width, pos - size.Height / 2));
                }

                if (!axis.IsVertical && !string.IsNullOrEmpty(axis.Title))
                {
                    var size = engine.MeasureString(axis.Title);
                    engine.DrawString(axis.Title, new _Point(plot.Left + (plot.Width - size.Width) / 2, plot.Bottom + axis.TickLength + 1 + size.Height));
                }
            }
        }

        private void DrawGridLine(DrawingContextEngine engine, Axis axis, ChartStyle style, double pos)
        {
            var plot = PlotRect;
            if (style == null || !IsNumber(pos) || pos < (axis.IsVertical ? plot.Top : plot.Left) || pos > (axis.IsVertical ? plot.Bottom : plot.Right))
                return;

            engine.SetStroke(style.Stroke);
            engine.SetStrokeThickness(style.StrokeThickness);
            if (axis.IsVertical)
                engine.DrawLine(plot.Left, pos, plot.Right, pos);
            else
                engine.DrawLine(pos, plot.Top, pos, plot.Bottom);
        }

        /// <summary>
        /// A series' points (its ItemsSource items through BindingX and Binding, on its axes) as a
        /// line, a step line or a line over an area filled down to zero, as its chart type says, with
        /// its style; then, point by point, SymbolRendering, the series' symbol where the chart type
        /// has symbols, and SymbolRendered. Points that do not convert break the line.
        /// </summary>
        private void DrawSeries(DrawingContextEngine engine, Series series)
        {
            if (series.ItemsSource == null)
                return;

            var type = series.ChartType ?? ChartType;
            var axisX = series.AxisX ?? AxisX;
            var axisY = series.AxisY ?? AxisY;
            var items = series.ItemsSource.Cast<object>().ToList();
            var points = items.Select(i => new Point(axisX.Convert(ToDouble(ItemValue(i, series.BindingX))), axisY.Convert(ToDouble(ItemValue(i, series.Binding))))).ToList();
            var style = series.Style ?? new ChartStyle();

            if (type != ChartType.Scatter)
            {
                bool step = type == ChartType.Step || type == ChartType.StepSymbols || type == ChartType.StepArea;
                bool area = type == ChartType.Area || type == ChartType.SplineArea || type == ChartType.StepArea;
                double baseline = axisY.Convert(0);
                var run = new List<Point>();
                foreach (var p in points.Append(new Point(double.NaN, double.NaN)))
                {
                    if (IsNumber(p.X) && IsNumber(p.Y))
                    {
                        if (step && run.Count > 0)
                            run.Add(new Point(p.X, run[run.Count - 1].Y));
                        run.Add(p);
                        continue;
                    }
                    if (run.Count > 1)
                    {
                        engine.SetStrokeThickness(style.StrokeThickness);
                        if (area && IsNumber(baseline))
                        {
                            engine.SetFill(style.Fill);
                            engine.SetStroke(null);
                            engine.DrawPolygon(run.Select(r => r.X).Concat(new[] { run[run.Count - 1].X, run[0].X }).ToArray(),
                                run.Select(r => r.Y).Concat(new[] { baseline, baseline }).ToArray());
                        }
                        engine.SetStroke(style.Stroke);
                        engine.DrawLines(run);
                    }
                    run.Clear();
                }
            }

            bool symbols = type == ChartType.Scatter || type == ChartType.LineSymbols || type == ChartType.SplineSymbols || type == ChartType.StepSymbols;
            for (int i = 0; i < items.Count; i++)
            {
                var e = new RenderSymbolEventArgs(engine, points[i], i, items[i]);
                series.OnSymbolRendering(e);
                if (symbols && !e.Cancel && IsNumber(points[i].X) && IsNumber(points[i].Y))
                    DrawSymbol(engine, series, points[i]);
                series.OnSymbolRendered(e);
            }
        }

        /// <summary>The series' symbol marker centred on the point, in its symbol style (else its style).</summary>
        private static void DrawSymbol(DrawingContextEngine engine, Series series, Point p)
        {
            var style = series.SymbolStyle ?? series.Style ?? new ChartStyle();
            double h = (series.SymbolSize ?? 10) / 2.0;
            engine.SetFill(style.Fill);
            engine.SetStroke(style.Stroke);
            engine.SetStrokeThickness(style.StrokeThickness);
            switch (series.SymbolMarker)
            {
                case SymbolMarker.Box:
                case SymbolMarker.Square:
                    engine.DrawRect(p.X - h, p.Y - h, 2 * h, 2 * h);
                    break;
                case SymbolMarker.Diamond:
                    engine.DrawPolygon(new[] { p.X - h, p.X, p.X + h, p.X }, new[] { p.Y, p.Y - h, p.Y, p.Y + h });
                    break;
                case SymbolMarker.Triangle:
                    engine.DrawPolygon(new[] { p.X - h, p.X + h, p.X }, new[] { p.Y + h, p.Y + h, p.Y - h });
                    break;
                case SymbolMarker.Plus:
                    engine.DrawLine(p.X - h, p.Y, p.X + h, p.Y);
                    engine.DrawLine(p.X, p.Y - h, p.X, p.Y + h);
                    break;
                case SymbolMarker.Cross:
                case SymbolMarker.SelengeCross:
                    engine.DrawLine(p.X - h, p.Y - h, p.X + h, p.Y + h);
                    engine.DrawLine(p.X - h, p.Y + h, p.X + h, p.Y - h);
                    break;
                case SymbolMarker.Star:
                    engine.DrawLine(p.X - h, p.Y, p.X + h, p.Y);
                    engine.DrawLine(p.X, p.Y - h, p.X, p.Y + h);
                    engine.DrawLine(p.X - h, p.Y - h, p.X + h, p.Y + h);
                    engine.DrawLine(p.X - h, p.Y + h, p.X + h, p.Y - h);
                    break;
                default:
                    engine.DrawPolygon(Enumerable.Range(0, 12).Select(k => p.X + h * Math.Cos(k * Math.PI / 6)).ToArray(),
                        Enumerable.Range(0, 12).Select(k => p.Y + h * Math.Sin(k * Math.PI / 6)).ToArray());
                    break;
            }
        }

        /// <summary>The layers' text annotations at their places, in their style's font and (stroke) colour.</summary>
        private void DrawTextAnnotations(DrawingContextEngine engine)
        {
            foreach (var text in Layers.SelectMany(l => l.Annotations).OfType<Annotation.Text>().Where(t => t.IsVisible && !string.IsNullOrEmpty(t.Content)).ToList())
            {
                engine.SetFont(new XamlFont { FontFamily = text.Style?.FontFamily, FontSize = text.Style?.FontSize ?? 0 });
                engine.SetFill(text.Style?.Stroke ?? Foreground);
                var place = PlaceAnnotation(text, engine.MeasureString(text.Content));
                engine.DrawString(text.Content, new _Point(place.X, place.Y));
            }
        }

        /// <summary>The render engine of the stand-in: draws straight onto the chart's drawing context.</summary>
        private class DrawingContextEngine : IRenderEngine
        {
            private readonly DrawingContext _dc;
            private readonly double _pixelsPerDip;
            private Brush _fill;
            private Brush _stroke;
            private double _thickness = 1;
            private DoubleCollection _pattern;
            private FontFamily _fontFamily = new FontFamily("Segoe UI");
            private double _fontSize = 12;
            private FontWeight _fontWeight = FontWeights.Normal;
            private FontStyle _fontStyle = FontStyles.Normal;

            public DrawingContextEngine(DrawingContext dc, double pixelsPerDip)
            {
                _dc = dc;
                _pixelsPerDip = pixelsPerDip;
            }

            public void SetFill(object brush) => _fill = brush as Brush;
            public void SetStroke(object brush) => _stroke = brush as Brush;
            public void SetStrokeThickness(double thickness) => _thickness = thickness;
            public void SetStrokePattern(double[] pattern) => _pattern = pattern == null ? null : new DoubleCollection(pattern);

            public void SetFont(object font)
            {
                if (font is XamlFont f)
                {
                    _fontFamily = f.FontFamily ?? _fontFamily;
                    _fontSize = f.FontSize > 0 ? f.FontSize : _fontSize;
                    _fontWeight = f.FontWeight;
                    _fontStyle = f.FontStyle;
                }
            }

            private Pen Pen => _stroke == null || _thickness <= 0 ? null : new Pen(_stroke, _thickness) { DashStyle = _pattern == null ? DashStyles.Solid : new DashStyle(_pattern, 0) };

            public void DrawLine(double x1, double y1, double x2, double y2)
            {
                if (Pen is Pen pen)
                    _dc.DrawLine(pen, new Point(x1, y1), new Point(x2, y2));
            }

            /// <summary>A polyline through the points, in the stroke set.</summary>
            public void DrawLines(IList<Point> points)
            {
                var geometry = new StreamGeometry();
                using (var context = geometry.Open())
                {
                    context.BeginFigure(points[0], false, false);
                    context.PolyLineTo(points.Skip(1).ToList(), true, true);
                }
                if (Pen is Pen pen)
                    _dc.DrawGeometry(null, pen, geometry);
            }

            public void DrawRect(double x, double y, double w, double h) => _dc.DrawRectangle(_fill, Pen, new Rect(x, y, Math.Max(0, w), Math.Max(0, h)));

            public void DrawPolygon(double[] x, double[] y)
            {
                var figure = new PathFigure { StartPoint = new Point(x[0], y[0]), IsClosed = true };
                for (int i = 1; i < x.Length; i++)
                    figure.Segments.Add(new LineSegment(new Point(x[i], y[i]), true));
                _dc.DrawGeometry(_fill, Pen, new PathGeometry(new[] { figure }));
            }

            public void DrawString(string s, _Point pt) => _dc.DrawText(Format(s), new Point(pt.X, pt.Y));

            public _Size MeasureString(string s)
            {
                var text = Format(s);
                return new _Size(text.WidthIncludingTrailingWhitespace, text.Height);
            }

            private FormattedText Format(string s) => new FormattedText(s ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(_fontFamily, _fontStyle, _fontWeight, FontStretches.Normal), _fontSize, _fill ?? Brushes.Black, _pixelsPerDip);
        }
    }

    public enum RenderMode { Default, Direct2D }
}
