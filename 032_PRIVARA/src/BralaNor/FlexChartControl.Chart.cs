/*
 * Builds a FlexChart for graph output, gives it a ChartXAxis, adds the notes layer and subscribes
 * the chart's rendering and mouse events. It keeps the graph's selection, notes, markers and title
 * state. It converts between plot pixels and data units through the x axis and a per-product y
 * axis. What a mouse press hits is kept as ChartHitTestData, and the Is…Action properties read it
 * to choose what a drag does. MouseAction and GraphMouseActionArgs carry a mouse action, with the
 * product, segment or series name it concerns, to MouseInteraction subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using C1.WPF.Chart;
using C1.WPF.Chart.Annotation;
using PRIVARA.Common;
using PRIVARA.Graphics;
using PRIVARA.ViewModels;

namespace BralaNor
{
    public partial class FlexChartControl : NotifiableDataViewModel
    {
        public FlexChartControl(GraphOutputMode outputMode = GraphOutputMode.Default)
        {
            OutputMode = outputMode;
            Chart = new FlexChart();
            // The x axis gets whether the output is an image and this control itself; the y axes
            // stay the chart's own until products add theirs.
            Chart.AxisX = new ChartXAxis(outputMode == GraphOutputMode.Image, this);
            Chart.Layers.Add(NotesLayer);
            // Subscribing here ties every rendering pass and mouse gesture on the chart to this
            // control for the control's whole life.
            Chart.Rendering += OnChartControlRendering;
            Chart.Rendered += OnChartControlRendered;
            Chart.MouseDown += OnChartControlMouseDown;
            Chart.MouseMove += OnChartControlMouseMove;
            Chart.MouseUp += OnChartControlMouseUp;
            Chart.MouseWheel += OnChartControlMouseWheel;
        }

        /// <summary>The chart control this model draws on.</summary>
        public FlexChart Chart { get; }

        /// <summary>Notes, the watermark and end-point labels.</summary>
        public AnnotationLayer NotesLayer { get; } = new AnnotationLayer();

        public GraphOutputMode OutputMode { get; }

        /// <summary>
        /// Only the Printer and Report modes count as print output; Default and Image do not.
        /// </summary>
        public bool IsPrintGraph => OutputMode == GraphOutputMode.Printer || OutputMode == GraphOutputMode.Report;

        /// <summary>One y axis per product, in the order the products were added.</summary>
        public List<YAxisProduct> AxisProducts { get; } = new List<YAxisProduct>();

        /// <summary>
        /// Subscribers get GraphMouseActionArgs, which hold the MouseAction and, where one applies,
        /// a product, a segment with its deck index, or a series name.
        /// </summary>
        public event EventHandler<GraphMouseActionArgs> MouseInteraction;

        private IGraphProductViewModel _selectedProduct;
        private GraphSegmentData _selectedSegment;
        private IGraphProductViewModel _selectedCaseProduct;
        private readonly List<int> _selectedCaseIds = new List<int>();
        private Series _selectedReferenceLine;
        /// <summary>
        /// Each reference line series name is stored with its line type, so a hit on a named series
        /// can be matched to its kind of line.
        /// </summary>
        private readonly List<(string SeriesName, ReferenceLineType LineType)> _referenceLineNames = new List<(string SeriesName, ReferenceLineType LineType)>();
        private readonly SeriesMapping _seriesMap = new SeriesMapping();
        private GraphNoteControlViewModel _watermarkAnnotation;
        private readonly List<GraphNoteControlViewModel> _notesList = new List<GraphNoteControlViewModel>();
        private List<EndPointLabelInfo> EndPointLabels { get; } = new List<EndPointLabelInfo>();
        private List<ShadedMarkerData> ShadedMarkers { get; } = new List<ShadedMarkerData>();
        private DispatcherTimer _ghostSeriesTimer;
        private Color _ghostSeriesColor;
        private Point? _interactionPoint;
        private Brush _backgroundBrush;
        private Brush _foregroundBrush;
        private Brush _borderBrush;
        private List<MarkerData> Markers { get; } = new List<MarkerData>();
        private readonly List<DimParameters> _dimProductSegmentTimers = new List<DimParameters>();
        internal HotPointIndices CachedHotPointIndices;
        private List<string> TopLeftTitles { get; } = new List<string>();
        private List<string> TopRightTitles { get; } = new List<string>();
        private List<string> BottomLeftTitles { get; } = new List<string>();
        private List<string> BottomRightTitles { get; } = new List<string>();

        /// <summary>Graph modes the graph sets on its chart.</summary>
        public bool IsMultiPointMode { get; set; }
        public bool IsCullDataMode { get; set; }
        public bool InWalkMode { get; set; }
        public bool PrimaryQualifierSelected { get; set; }

        /// <summary>Points are added by clicking in the multi-point and cull-data modes.</summary>
        public bool InDynamicEditMode => IsMultiPointMode || IsCullDataMode;

        // What the mouse went down on decides what a drag does.
        private bool IsAxisDragAction => _mouseActionData != null && (_mouseActionData.IsXAxis || _mouseActionData.IsYAxis);
        /// <summary>
        /// Each of these is false while no press is held (_mouseActionData null). IsDmin is set
        /// apart from Element, so a dmin drag can also report a segment edit.
        /// </summary>
        private bool IsAnnotationDragAction => _mouseActionData?.AnnotationEditor != null;
        private bool IsSegmentEditAction => _mouseActionData != null && _mouseActionData.IsSegment;
        private bool IsReferenceLineEditAction => _mouseActionData != null && _mouseActionData.IsReferenceLine;
        private bool IsWalkPointDragAction => _mouseActionData != null && _mouseActionData.IsWalkPoint;
        private bool IsDminDragAction => _mouseActionData != null && _mouseActionData.IsDmin;

        /// <summary>The element the graph's user control shows.</summary>
        public FrameworkElement GetContent() => Chart;

        /// <summary>
        /// These are the plot area edges in chart pixels, read fresh from Chart.PlotRect each time,
        /// so they follow layout changes.
        /// </summary>
        public double PlotLeft => Chart.PlotRect.Left;
        public double PlotTop => Chart.PlotRect.Top;
        public double PlotRight => Chart.PlotRect.Right;
        public double PlotBottom => Chart.PlotRect.Bottom;
        public double PlotWidth => Chart.PlotRect.Width;
        public double PlotHeight => Chart.PlotRect.Height;

        /// <summary>
        /// Convert maps a data value to a plot pixel position and ConvertBack maps a pixel back to
        /// data, as DataToPoint and PointToData use them.
        /// </summary>
        public double XAxisDataToDouble(double x) => Chart.AxisX.Convert(x);
        public double XAxisDoubleToData(double x) => Chart.AxisX.ConvertBack(x);
        /// <summary>
        /// The y conversions take the axis explicitly because each product draws on its own y axis.
        /// </summary>
        public double YAxisDataToDouble(double y, Axis yAxis) => yAxis.Convert(y);
        public double YAxisDoubleToData(double y, Axis yAxis) => yAxis.ConvertBack(y);

        /// <summary>
        /// A null y axis falls back to the chart's primary AxisY, so the point is still placed, on
        /// the wrong scale if the product had its own axis.
        /// </summary>
        public Point DataToPoint(Point data, Axis yAxis) => new Point(XAxisDataToDouble(data.X), YAxisDataToDouble(data.Y, yAxis ?? Chart.AxisY));

        /// <summary>
        /// A series with no AxisY of its own goes through the same fallback to Chart.AxisY.
        /// </summary>
        public Point DataToPoint(Point data, Series series) => DataToPoint(data, series.AxisY);

        /// <summary>
        /// If GetProductAxis gives null, the overload above falls back to Chart.AxisY.
        /// </summary>
        public Point DataToPoint(Point data, IGraphProductViewModel product) => DataToPoint(data, GetProductAxis(product));

        /// <summary>A plot position in the product's data units; null when the product has no axis or the position does not convert.</summary>
        public Point? PointToData(Point point, IGraphProductViewModel product)
        {
            // Unlike DataToPoint there is no fallback here; a product without an axis gives null.
            var yAxis = GetProductAxis(product);
            if (yAxis == null)
                return null;

            double x = XAxisDoubleToData(point.X);
            double y = YAxisDoubleToData(point.Y, yAxis);
            // A NaN from either conversion gives null rather than a point with NaN coordinates.
            if (double.IsNaN(x) || double.IsNaN(y))
                return null;

            return new Point(x, y);
        }

        public partial class MouseAction
        {
            protected FlexChartControl _control;
            protected Axis _yAxis;

            /// <summary>
            /// Only the position is set here; the flags start false and CaseId 0 until other code
            /// sets them.
            /// </summary>
            public MouseAction(MouseActionPosition mousePosition)
            {
                MousePosition = mousePosition;
            }

            public MouseActionPosition MousePosition { get; protected set; }
            public HotPointPosition HotPoint { get; protected set; }
            public bool IsReferenceLine { get; protected set; }
            public bool IsSurrogate { get; protected set; }

            /// <summary>Mouse position in chart pixels.</summary>
            public double X { get; set; }
            public double Y { get; set; }

            /// <summary>The mouse position in data units, when the caller converted it.</summary>
            public Point DataPt { get; set; }

            public int CaseId { get; set; }

            /// <summary>
            /// MousePoint is built from the pixel X and Y; DataPt is set separately and is not
            /// derived from them.
            /// </summary>
            public Point MousePoint => new Point(X, Y);

            /// <summary>The mouse position in data units on the action's y axis; null when either value does not convert.</summary>
            public Point? MousePointToData()
            {
                // These are the action's own nullable conversions on its x and y axes, not the
                // control's methods that return double.
                var x = XAxisDoubleToData(X);
                var y = YAxisDoubleToData(Y);
                if (x == null || y == null)
                    return null;

                return new Point(x.Value, y.Value);
            }
        }

        /// <summary>What the mouse went down on, kept while a drag on it lasts.</summary>
        private ChartHitTestData _mouseActionData;

        /// <summary>
        /// A chart element under the mouse and the object it belongs to: a note control, an axis,
        /// a product or a segment.
        /// </summary>
        public class ChartHitTestData
        {
            public ChartHitTestData(HitTestElement element, object item)
            {
                Element = element;
                // Each as-cast keeps the item only when it is of that type, so at most one of
                // these three properties is set and the others stay null.
                AnnotationEditor = item as GraphNoteControl;
                ChartAxis = item as Axis;
                SegmentData = item as GraphSegmentData;
                // The product comes, in order, from a YAxisProduct's Product, then the item
                // itself, then the segment's product. An Axis or note item leaves GraphProduct
                // null.
                GraphProduct = (item as YAxisProduct)?.Product ?? item as IGraphProductViewModel ?? SegmentData?.Product;
            }

            public HitTestElement Element { get; }
            public GraphNoteControl AnnotationEditor { get; }
            public Axis ChartAxis { get; }
            public IGraphProductViewModel GraphProduct { get; }
            /// <summary>
            /// SegmentData can be replaced later, but GraphProduct was computed once in the
            /// constructor and does not follow.
            /// </summary>
            public GraphSegmentData SegmentData { get; set; }

            /// <summary>Where the mouse went down, in chart pixels.</summary>
            public Point? DataPoint { get; set; }

            public AnnotationDataPointer AnnotationPart { get; set; }
            public HotPointPosition HotPoint { get; set; }
            public bool ActionStarted { get; set; }
            public bool IsDmin { get; set; }
            public bool IsReferenceLine { get; set; }
            public bool IsSurrogate { get; set; }

            /// <summary>
            /// These come from Element alone; IsDmin, IsReferenceLine and IsSurrogate are flags set
            /// apart from it.
            /// </summary>
            public bool IsXAxis => Element == HitTestElement.AxisX;
            public bool IsYAxis => Element == HitTestElement.AxisY;
            public bool IsYAxisTitle => Element == HitTestElement.AxisYTitle;
            public bool IsWalkPoint => Element == HitTestElement.WalkPoint;
            /// <summary>
            /// Any of the four segment parts (the line, its start, middle or end point) counts as a
            /// segment hit.
            /// </summary>
            public bool IsSegment => Element == HitTestElement.Segment || Element == HitTestElement.SegmentStartPoint
                                     || Element == HitTestElement.SegmentMidPoint || Element == HitTestElement.SegmentEndPoint;
        }

        public class GraphMouseActionArgs : EventArgs
        {
            public GraphMouseActionArgs(MouseAction action)
            {
                Action = action;
            }

            /// <summary>The action's y axis becomes the product's, so its data conversions use it.</summary>
            public GraphMouseActionArgs(IGraphProductViewModel product, MouseAction action)
                : this(action)
            {
                Product = product;
                // A null product leaves the action's y axis as it was.
                if (product != null)
                    action.UseProduct(product);
            }

            public GraphMouseActionArgs(GraphSegmentData segmentData, MouseAction action, int? deckIndex = null)
                : this(action)
            {
                // A null segment gives null for both Product and SegmentData.
                Product = segmentData?.Product;
                SegmentData = segmentData;
                // DeckIndex stays null unless the caller names a deck.
                DeckIndex = deckIndex;
            }

            /// <summary>A series hit by name: a reference line or a shaded marker label.</summary>
            public GraphMouseActionArgs(string name, MouseAction action)
                : this(action)
            {
                // Only Name is set; Product, SegmentData and DeckIndex stay null.
                Name = name;
            }

            public MouseAction Action { get; }
            public IGraphProductViewModel Product { get; }
            public GraphSegmentData SegmentData { get; }
            public int? DeckIndex { get; }
            public string Name { get; }
        }
    }
}
