// Stand-in for the ComponentOne WPF FlexChart control (namespace C1.WPF.Chart): the chart control,
// its series, axes and styles hold the values the program sets. It draws no series of its own:
// when arranged it sets its plot rectangle (the area less its axes' room), and when rendered it
// raises Rendering/Rendered with an engine that draws onto its drawing context. Axis conversion is
// plain linear (or logarithmic, when LogBase is set) arithmetic over the chart's plot rectangle.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using C1.Chart;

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
        private Axis _axisX;
        private Axis _axisY;

        public FlexChart()
        {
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
        }

        public ObservableCollection<Series> Series { get; } = new ObservableCollection<Series>();

        public Axis AxisX { get => _axisX; set { _axisX = value; if (value != null) value.Chart = this; } }
        public Axis AxisY { get => _axisY; set { _axisY = value; if (value != null) value.Chart = this; } }

        public ChartType ChartType { get; set; }

        /// <summary>The plot area in control coordinates, set by the layout of the chart.</summary>
        public Rect PlotRect { get; set; } = Rect.Empty;

        public RenderMode RenderMode { get; set; }

        public event EventHandler<RenderEventArgs> Rendering;
        public event EventHandler<RenderEventArgs> Rendered;
        protected internal void OnRendering(RenderEventArgs e) => Rendering?.Invoke(this, e);
        protected internal void OnRendered(RenderEventArgs e) => Rendered?.Invoke(this, e);

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            var size = base.ArrangeOverride(arrangeBounds);
            var yAxes = new[] { AxisY }.Concat(Series.Select(s => s.AxisY)).Where(a => a != null).Distinct().ToList();
            double left = yAxes.Where(a => a.Position != Position.Right).Sum(a => a.GetHeight(null, size.Height));
            double right = yAxes.Where(a => a.Position == Position.Right).Sum(a => a.GetHeight(null, size.Height));
            double bottom = AxisX?.GetHeight(null, size.Width) ?? 0;
            PlotRect = new Rect(left, 0, Math.Max(0, size.Width - left - right), Math.Max(0, size.Height - bottom));
            return size;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The chart's surface takes the mouse even where nothing is drawn.
            drawingContext.DrawRectangle(Background ?? Brushes.Transparent, null, new Rect(RenderSize));
            var args = new RenderEventArgs(new DrawingContextEngine(drawingContext, VisualTreeHelper.GetDpi(this).PixelsPerDip), RenderSize.Width, RenderSize.Height);
            OnRendering(args);
            OnRendered(args);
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
