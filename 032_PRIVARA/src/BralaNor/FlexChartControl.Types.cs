/*
 * Nested helper types for FlexChartControl that track interaction, label layout and fading state
 * for the chart. MouseAction objects convert between axis positions and data values through the
 * owning control and an optional product y axis. The marker classes store padded label rectangles
 * that layout code can shift sideways within limits and test for overlap. SeriesMapping computes
 * where a new series sits in the chart's draw-order stack. DimParameters runs a DispatcherTimer
 * that fades a product's series alpha up or down, registering itself in the control's shared
 * _dimProductSegmentTimers list while a fade is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using System.Printing;
using System.Drawing.Printing;
using System.Windows.Media;

using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Annotations.Storage;

using C1.Chart;
using C1.WPF.Chart;
using C1.WPF.Chart.Annotation;

using PRIVARA.Utilities;

using Win32Graphics = System.Drawing.Graphics;
using Win32Color = System.Drawing.Color;
using Win32Pen = System.Drawing.Pen;
using Win32SmoothingMode = System.Drawing.Drawing2D.SmoothingMode;
using Win32Rect = System.Drawing.Rectangle;

using PRIVARA.ViewModels;
using PRIVARA.Graphics;

namespace BralaNor
{
    public partial class FlexChartControl : NotifiableDataViewModel
    {
        #region public

        #region class MouseAction

        public partial class MouseAction
        {
            /// <summary>
            /// Delegates to the owning control and maps both "no control" and a NaN result to null,
            /// so callers get one signal for "no usable value".
            /// </summary>
            public double? XAxisDoubleToData(double x)
            {
                if (_control == null)
                    return null;

                x = _control.XAxisDoubleToData(x);
                if (double.IsNaN(x))
                    return null;

                return x;
            }

            /// <summary>
            /// Same pattern as XAxisDoubleToData: returns null when there is no control or the
            /// control's conversion yields NaN.
            /// </summary>
            public double? XAxisDataToDouble(double x)
            {
                if (_control == null)
                    return null;

                x = _control.XAxisDataToDouble(x);
                if (double.IsNaN(x))
                    return null;

                return x;
            }

            /// <summary>
            /// Y conversions also need a y axis, so they return null until one is given through the
            /// constructor or UseProduct.
            /// </summary>
            public double? YAxisDoubleToData(double y)
            {
                if (_control == null || _yAxis == null)
                    return null;

                y = _control.YAxisDoubleToData(y, _yAxis);
                if (double.IsNaN(y))
                    return null;

                return y;
            }

            /// <summary>
            /// Returns null when the control or the y axis is missing, or when the control's
            /// conversion produces NaN.
            /// </summary>
            public double? YAxisDataToDouble(double y)
            {
                if (_control == null || _yAxis == null)
                    return null;

                y = _control.YAxisDataToDouble(y, _yAxis);
                if (double.IsNaN(y))
                    return null;

                return y;
            }

            /// <summary>Sets the y axis to the given product.</summary>
            /// <param name="product">IGraphProductViewModel</param>
            /// <returns>True if the Product was Found, else false</returns>
            public bool UseProduct(IGraphProductViewModel product)
            {
                // The stored axis is replaced even when the control returns null, which clears any
                // earlier axis; after that, both Y conversions return null until a later call
                // finds a product axis.
                _yAxis = _control.GetProductAxis(product);

                return _yAxis != null;
            }

        }

        private class FlexChartMouseAction : MouseAction
        {
            /// <summary>
            /// Convenience overload for actions with no hot point: chains to the full constructor
            /// with a null y axis and HotPointPosition.None, so Y conversions return null unless
            /// UseProduct later finds an axis.
            /// </summary>
            public FlexChartMouseAction(FlexChartControl control, MouseActionPosition mousePosition)
                : this(control, null, HotPointPosition.None, mousePosition, isReferenceLine: false, isSurrogate: false)
            {
                IsReferenceLine = false;
            }

            /// <summary>
            /// The base constructor receives mousePosition, and MousePosition is also assigned
            /// here. The control and y axis stored here are what all four conversion methods rely
            /// on.
            /// </summary>
            public FlexChartMouseAction(FlexChartControl control, Axis yAxis, HotPointPosition hotPoint, MouseActionPosition mousePosition, bool isReferenceLine = false, bool isSurrogate = false)
                : base(mousePosition)
            {
                _control = control;
                _yAxis = yAxis;
                HotPoint = hotPoint;
                MousePosition = mousePosition;
                IsReferenceLine = isReferenceLine;
                IsSurrogate = isSurrogate;
            }
        }
        #endregion

        #region enum MouseActionPosition

        /// <summary>
        /// Drag gestures come in Down, Drag and Up groups (segments, x axis, walk points, Dmin).
        /// The y axis group has only Drag and Up.
        /// </summary>
        public enum MouseActionPosition
        {
            ToggleBiggieSize,
            ResetXAxis,
            ResetYAxis,
            SegmentMouseDown,
            SegmentMouseDrag,
            SegmentMouseUp,
            SegmentDoubleClick,
            AnnotationDrag,
            XAxisMouseDown,
            XAxisMouseDrag,
            XAxisMouseUp,
            YAxisMouseDrag,
            YAxisMouseUp,
            WalkPointMouseDown,
            WalkPointMouseDrag,
            WalkPointMouseUp,
            WalkPointDoubleClick,
            Select,
            SelectCase,
            DeselectCase,
            EditProduct,
            DynamicEditAddPoint,
            DynamicEditApply,
            ShadedMarkerClick,
            DminMouseDown,
            DminMouseDrag,
            DminMouseUp
        }

        #endregion

        #region marker stuff

        #region class MarkerBaseClass

        /// <summary>
        /// Layout state for one marker's text label. Bounds is the padded label rectangle. MinLeft
        /// and MaxRight are the horizontal limits Offset may move it within, and PositionOrder is a
        /// value saved alongside them. A label counts as placed only when all four are set.
        /// </summary>
        private abstract class MarkerBaseClass
        {
            public double? MinLeft;
            public double? MaxRight;
            public double? PositionOrder;

            public MarkerBaseClass(string name, string label, Brush textBrush)
            {
                Name = name;
                Label = label;
                TextBrush = textBrush;
            }

            public string Name { get; }

            public string Label { get; set; }

            public virtual bool HasPriority => false;

            public Brush TextBrush { get; }

            public Rect? Bounds { get; protected set; }

            /// <summary>
            /// All four values must be present; ResetTextBounds alone cannot make this true after
            /// ClearTextBounds, because it sets only Bounds.
            /// </summary>
            public bool HasBounds => Bounds.HasValue && MinLeft.HasValue && MaxRight.HasValue && PositionOrder.HasValue;

            public bool ShowLabel => HasBounds;

            /// <summary>
            /// Pads the text box by 2 on every side. For example x=10, y=20, width=30, height=12
            /// gives Rect(8, 18, 34, 16). The limits and order are stored with it.
            /// </summary>
            public void SaveTextBounds(double x, double y, double width, double height, double minLeft, double maxRight, double order)
            {
                MinLeft = minLeft;
                MaxRight = maxRight;
                PositionOrder = order;
                Bounds = new Rect(x - 2, y - 2, width + 2 + 2, height + 2 + 2);
            }

            /// <summary>
            /// Replaces only the rectangle, leaving MinLeft, MaxRight and PositionOrder as they
            /// were.
            /// </summary>
            public void ResetTextBounds(Rect bounds)
            {
                Bounds = bounds;
            }

            public void ClearTextBounds()
            {
                MinLeft = null;
                MaxRight = null;
                Bounds = null;
                PositionOrder = null;
            }

            /// <summary>
            /// Labels without full layout state never overlap. Each rectangle is widened by 2 on
            /// the left and right but not vertically, so labels whose padded boxes are up to 4
            /// units apart horizontally still count as overlapping, because WPF IntersectsWith also
            /// treats touching edges as intersecting.
            /// </summary>
            public bool Overlaps(MarkerBaseClass marker)
            {
                if (!HasBounds || !marker.HasBounds)
                    return false;

                Rect thisBounds = Rect.Inflate(Bounds.Value, 2, 0);
                Rect thatBounds = Rect.Inflate(marker.Bounds.Value, 2, 0);
                return thisBounds.IntersectsWith(thatBounds);
            }

            /// <summary>
            /// Moves the label horizontally only. A move left is accepted while the new Left stays
            /// at or right of MinLeft, and a move right while the new Right stays at or left of
            /// MaxRight and, if given, abosluteRight. For example, Left=50, MinLeft=45, x=-10 would
            /// give Left 40, so the call returns false and Bounds is unchanged. An x of 0 always
            /// returns false.
            /// </summary>
            public bool Offset(double x, double? abosluteRight = null)
            {
                if (HasBounds)
                {
                    Rect offsetBounds = Rect.Offset(Bounds.Value, x, 0);

                    // HasBounds was checked above, so MinLeft and MaxRight are non-null in these
                    // lifted comparisons.
                    if (x < 0 && offsetBounds.Left >= MinLeft || x > 0 && offsetBounds.Right <= MaxRight)
                    {
                        if (abosluteRight.HasValue)
                        {
                            if (x > 0 && offsetBounds.Right > abosluteRight.Value)
                                return false;
                        }

                        Bounds = offsetBounds;
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Needs only Bounds, not the layout limits. The extra inflation of 2 on each side adds
            /// to the 2 already added in SaveTextBounds, so a point up to 4 units outside the text
            /// still hits.
            /// </summary>
            public bool PointIsInBounds(Point point)
            {
                if (!Bounds.HasValue)
                    return false;

                Rect bounds = Rect.Inflate(Bounds.Value, 2, 2);
                return bounds.Contains(point);
            }
        }

        #endregion

        #region class MarkerData

        /// <summary>
        /// A single vertical marker line at MarkerLineX tied to one series; its label always uses
        /// DefaultMarkerForegruoundBrush.
        /// </summary>
        private class MarkerData : MarkerBaseClass
        {
            public MarkerData(string name, double x, Series series, string label)
                : base(name, label, DefaultMarkerForegruoundBrush)
            {
                MarkerLineX = x;
                MarkerSeries = series;
            }

            public double MarkerLineX { get; set; }

            /// <summary>
            /// The null initializer is overwritten by the constructor's assignment.
            /// </summary>
            public Series MarkerSeries { get; } = null;
        }

        #endregion

        #region class ShadedMarkerData

        /// <summary>
        /// A marker spanning two x positions, drawn with its own line and fill brushes. It reports
        /// HasPriority true where the base class reports false.
        /// </summary>
        private class ShadedMarkerData : MarkerBaseClass
        {
            public ShadedMarkerData(string name, string label, string description, double x1, double x2, Brush textBrush, Brush lineBrush, Brush fillBrush)
                : base(name, label, textBrush)
            {
                MarkerLine1 = x1;
                MarkerLine2 = x2;
                Description = description;
                LineBrush = lineBrush;
                ShadedBrush = fillBrush;
            }

            public override bool HasPriority => true;

            public double MarkerLine1 { get; }

            public double MarkerLine2 { get; }

            public string Description { get; }

            /// <summary>
            /// Null and empty descriptions both count as absent.
            /// </summary>
            public bool HasDescription => !string.IsNullOrEmpty(Description);

            public Brush ShadedBrush { get; }

            public Brush LineBrush { get; }
        }

        #endregion
        #region class SeriesMapping

        /// <summary>
        /// Tracks which series were added under each SegmentDataType, so that a new series can be
        /// given its insertion index in the chart's series stack. The dictionary is filled with
        /// every category up front, so lookups by these keys never miss.
        /// </summary>
        private class SeriesMapping
        {
            private Dictionary<SegmentDataType, List<Series>> _map;

            public SeriesMapping()
            {
                _map = new Dictionary<SegmentDataType, List<Series>>
                {
                    { SegmentDataType.Markers, new List<Series>() },
                    { SegmentDataType.MonthlyHistory, new List<Series>() },
                    { SegmentDataType.DailyHistory, new List<Series>() },
                    { SegmentDataType.NonEditable, new List<Series>() },
                    { SegmentDataType.GhostLines, new List<Series>() },
                    { SegmentDataType.Projections, new List<Series>() },
                    { SegmentDataType.ReferenceLines, new List<Series>() },
                    { SegmentDataType.SelectedProjection, new List<Series>() },
                };
            }

            /// <summary>
            /// The index is the total count of the categories ahead of this one, plus this
            /// category's own count, taken before the series is added. For example, with 2 Markers,
            /// 3 MonthlyHistory and 1 DailyHistory series, adding a DailyHistory series returns
            /// 2+3+1 = 6. SelectedProjection series, and any type not listed, return null; unlisted
            /// types are not stored at all. The index reflects the counts at the time of the call
            /// only.
            /// </summary>
            public int? Add(Series series, SegmentDataType dataType)
            {
                int? index = null;
                switch (dataType)
                {
                    // the ChartSeries collection is a stack of series in reverse order by selected draw order so that the last is on bottom
                    // first Transition markers for web, 
                    // then Monthly History,
                    // then Daily History,
                    // then everything else
                    case SegmentDataType.Markers:
                        index = _map[SegmentDataType.Markers].Count;
                        _map[SegmentDataType.Markers].Add(series);
                        break;
                    case SegmentDataType.MonthlyHistory:
                        index = _map[SegmentDataType.Markers].Count + _map[SegmentDataType.MonthlyHistory].Count;
                        _map[SegmentDataType.MonthlyHistory].Add(series);
                        break;
                    case SegmentDataType.DailyHistory:
                        index = _map[SegmentDataType.Markers].Count + _map[SegmentDataType.MonthlyHistory].Count +
                                _map[SegmentDataType.DailyHistory].Count;
                        _map[SegmentDataType.DailyHistory].Add(series);
                        break;
                    // everything else
                    case SegmentDataType.NonEditable:
                        index = _map[SegmentDataType.Markers].Count + _map[SegmentDataType.MonthlyHistory].Count +
                                _map[SegmentDataType.DailyHistory].Count + _map[SegmentDataType.NonEditable].Count;
                        _map[SegmentDataType.NonEditable].Add(series);
                        break;
                    case SegmentDataType.GhostLines:
                        index = _map[SegmentDataType.Markers].Count + _map[SegmentDataType.MonthlyHistory].Count +
                                _map[SegmentDataType.DailyHistory].Count + _map[SegmentDataType.NonEditable].Count +
                                _map[SegmentDataType.GhostLines].Count;
                        _map[SegmentDataType.GhostLines].Add(series);
                        break;
                    case SegmentDataType.Projections:
                        index = _map[SegmentDataType.Markers].Count + _map[SegmentDataType.MonthlyHistory].Count +
                                _map[SegmentDataType.DailyHistory].Count + _map[SegmentDataType.NonEditable].Count +
                                _map[SegmentDataType.GhostLines].Count + _map[SegmentDataType.Projections].Count;
                        _map[SegmentDataType.Projections].Add(series);
                        break;
                    case SegmentDataType.ReferenceLines:
                        index = _map[SegmentDataType.Markers].Count + _map[SegmentDataType.MonthlyHistory].Count +
                                _map[SegmentDataType.DailyHistory].Count + _map[SegmentDataType.NonEditable].Count +
                                _map[SegmentDataType.GhostLines].Count + _map[SegmentDataType.Projections].Count +
                                _map[SegmentDataType.ReferenceLines].Count;
                        _map[SegmentDataType.ReferenceLines].Add(series);
                        break;
                    case SegmentDataType.SelectedProjection:
                        // SelectedProjection is recorded for later GetDataType and Remove calls,
                        // but no index is returned for it.
                        _map[SegmentDataType.SelectedProjection].Add(series);
                        break;
                }

                return index;
            }// end add method

            /// <summary>
            /// Searches the categories in dictionary enumeration order and removes only the first
            /// match, so a series added twice loses one entry per call. Returns false when no
            /// category holds it.
            /// </summary>
            public bool Remove(Series series)
            {
                bool found = false;
                foreach (SegmentDataType key in _map.Keys)
                {
                    if (_map[key].Contains(series))
                    {
                        found = _map[key].Remove(series);
                        if (found)
                        {
                            break;
                        }
                    }
                }// end foreach

                return found;
            }// end remove

            /// <summary>
            /// Returns the first category holding the series, or null when it was never added or
            /// has been removed.
            /// </summary>
            public SegmentDataType? GetDataType(Series series)
            {
                SegmentDataType? result = null;

                foreach (SegmentDataType key in _map.Keys)
                {
                    if (_map[key].Contains(series))
                    {
                        result = key;
                        break;
                    }
                }

                return result;
            }// end GetDataType
        };

        #endregion
        #region struct HotPointStruct

        /// <summary>
        /// A chart point paired with a flag telling whether it needs a surrogate. Being a struct,
        /// it is copied on assignment, so changing a copy's properties leaves the original as it
        /// was.
        /// </summary>
        private struct HotPointStruct
        {
            public HotPointStruct(Point point, bool needsSurrogate)
            {
                Point = point;
                NeedsSurrogate = needsSurrogate;
            }

            public Point Point { get; set; }

            public bool NeedsSurrogate { get; set; }
        }

        #endregion
        #region class LabelPlacement

        /// <summary>
        /// Holds a label string with two _Rect values, H and V. The private setters mean none of
        /// the three can change after construction except from inside the class.
        /// </summary>
        private class LabelPlacement
        {
            public LabelPlacement(string label, _Rect h, _Rect v)
            {
                Label = label;
                H = h;
                V = v;
            }

            public string Label { get; private set; }

            public _Rect H { get; private set; }

            public _Rect V { get; private set; }
        }

        #endregion
        #region class DimParameters

        /// <summary>
        /// Fades one product's series (HSeries, HSeriesDaily and the SSeries list) between two
        /// alpha levels. Dimming is applied at once, while restoring steps alpha up by 10 on each
        /// timer tick. The owner sets the series, colors and alpha targets through the properties
        /// before calling DimSegmentColors.
        /// </summary>
        private class DimParameters
        {
            private DispatcherTimer _timer;
            private bool _dimSegments;
            private FlexChartControl _control;
            private bool _isActiveGraph;

            public DimParameters(IGraphProductViewModel product, FlexChartControl ctrl, bool isActiveGraph)
            {
                Product = product;
                _control = ctrl;
                _isActiveGraph = isActiveGraph;
            }

            /// <summary>
            /// Stops the timer and detaches the tick handler. Because _timer is set to null, a
            /// later DimSegmentColors creates a fresh timer.
            /// </summary>
            public void Dispose()
            {
                if (_timer != null)
                {
                    if (_timer.IsEnabled)
                        _timer.Stop();

                    _timer.Tick -= OnDimSegmentsTimerTick;
                    _timer = null;
                }
            }

            /// <summary>
            /// Halts an in-progress fade without changing the dim or undim mode or removing this
            /// object from the control's list.
            /// </summary>
            public void StopCurrentAction()
            {
                if (_timer != null)
                {
                    if (_timer.IsEnabled)
                        _timer.Stop();
                }
            }

            /// <summary>
            /// Does nothing when no series is set. Otherwise it registers this object once in the
            /// control's shared timer list, stops any running fade or creates the timer, and jumps
            /// every series straight to its dim alpha by passing false, with no ticking. The timer
            /// is created here but not started.
            /// </summary>
            public void DimSegmentColors()
            {
                if (HSeries == null && SSeries == null && HSeriesDaily == null)
                    return;

                if (!TimerIsAddedToAllTimers)
                    _control._dimProductSegmentTimers.Add(this);

                if (_timer != null)
                {
                    if (_timer.IsEnabled)
                        _timer.Stop();
                }
                else
                {
                    _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(DimSeriesTimerInterval) };
                    _timer.Tick += OnDimSegmentsTimerTick;
                }

                _dimSegments = true;
                DimSeriesBrushes(false);
            }

            /// <summary>
            /// Works only after DimSegmentColors has created the timer; otherwise the call is
            /// ignored. It switches to undim mode and starts the timer, so alpha rises by 10 on
            /// each tick until every part reaches its final alpha.
            /// </summary>
            public void RestoreSegmentColors()
            {
                if (_timer != null)
                {
                    if (_timer.IsEnabled)
                        _timer.Stop();

                    _dimSegments = false;
                    _timer.Start();
                }
            }

            public IGraphProductViewModel Product { get; }

            public Series HSeriesDaily { get; set; }

            public Color HColorDaily { get; set; }

            public Series HSeries { get; set; }

            public Color HColor { get; set; }

            public byte HAlphaDim { get; set; }

            public byte HAlphaFinal { get; set; }

            public List<Series> SSeries { get; set; }

            public Color SColor { get; set; }

            public byte SAlphaDim { get; set; }

            public byte SAlphaFinal { get; set; }

            /// <summary>
            /// Matches by reference; the null and Any() checks keep the lookup from failing when
            /// the control's list is missing.
            /// </summary>
            private bool TimerIsAddedToAllTimers => _control._dimProductSegmentTimers != null &&
                                                    _control._dimProductSegmentTimers.Any() &&
                                                    _control._dimProductSegmentTimers.Any(d => d == this);

            /// <summary>
            /// Lowers the color's alpha toward targetAlpha and applies it as the series stroke.
            /// With decrement it steps down 10 at a time, never below the target (255 toward 100
            /// goes 245, 235, ...); without it, alpha jumps to the target. A color already at or
            /// below the target is left unchanged. The result is returned through outColor because
            /// Color is a struct copy. A null series reports false; otherwise the result is whether
            /// alpha now equals the target.
            /// </summary>
            private bool DimSeriesBrush(Color color, byte targetAlpha, Series series, out Color outColor, bool decrement)
            {
                if (color.A > targetAlpha)
                {
                    color.A = decrement ? (byte)Math.Max(targetAlpha, color.A - 10) : targetAlpha;

                    if (series != null && series.Style != null)
                        series.Style.Stroke = new SolidColorBrush(color);
                }

                outColor = color;

                if (series == null)
                {
                    return false;
                }
                else
                {
                    // Line series also draw symbols, so the symbol style is rebuilt with the new
                    // brush. It is filled only when GetSymbolMarker says that product and history
                    // kind uses filled symbols.
                    if (series.ChartType == ChartType.Line || series.ChartType == ChartType.LineSymbols)
                    {
                        if (series.AxisY is YAxisProduct && (series.AxisY as YAxisProduct).Product != null)
                        {
                            IGraphProductViewModel product = (series.AxisY as YAxisProduct).Product;
                            SolidColorBrush brush = new SolidColorBrush(color);
                            // The series counts as daily history when its name matches the
                            // product's DailyHistory series name.
                            bool daily = series.SeriesName == product.GetProductSeriesName(SegmentDataType.DailyHistory);
                            bool fillSymbol;
                            int symbolIndex;
                            GetSymbolMarker(product, daily, out fillSymbol, out symbolIndex);
                            ChartStyle symbolStyle = new ChartStyle { Stroke = brush, StrokeThickness = 1.2 };

                            if (fillSymbol)
                                symbolStyle.Fill = brush;

                            series.SymbolStyle = symbolStyle;
                        }
                    }

                    return color.A == targetAlpha;
                }
            }

            /// <summary>
            /// Mirror of DimSeriesBrush that raises alpha toward targetAlpha, 10 at a time with
            /// increment, never above the target. For example, alpha 100 toward 255 takes 16 steps:
            /// 110, 120 ... 250, then 255.
            /// </summary>
            private bool UndimSeriesBrush(Color color, byte targetAlpha, Series series, out Color outColor, bool increment)
            {
                if (color.A < targetAlpha)
                {
                    color.A = increment ? (byte)Math.Min(targetAlpha, color.A + 10) : targetAlpha;

                    if (series != null && series.Style != null)
                        series.Style.Stroke = new SolidColorBrush(color);
                }

                outColor = color;

                if (series == null)
                {
                    return false;
                }
                else
                {
                    if (series.ChartType == ChartType.Line || series.ChartType == ChartType.LineSymbols)
                    {
                        if (series.AxisY is YAxisProduct && (series.AxisY as YAxisProduct).Product != null)
                        {
                            IGraphProductViewModel product = (series.AxisY as YAxisProduct).Product;
                            SolidColorBrush brush = new SolidColorBrush(color);
                            bool daily = series.SeriesName == product.GetProductSeriesName(SegmentDataType.DailyHistory);
                            bool fillSymbol;
                            int symbolIndex;
                            GetSymbolMarker(product, daily, out fillSymbol, out symbolIndex);
                            ChartStyle symbolStyle = new ChartStyle { Stroke = brush, StrokeThickness = 1.2 };

                            if (fillSymbol)
                                symbolStyle.Fill = brush;

                            series.SymbolStyle = symbolStyle;
                        }
                    }

                    return color.A == targetAlpha;
                }
            }

            /// <summary>
            /// Advances one fade step for the high line, the daily high line and every S series, in
            /// the direction set by _dimSegments. It returns true only when all three parts are
            /// finished. Any part that is null, or whose update throws, counts as finished, so an
            /// error cannot keep the timer running forever.
            /// </summary>
            private bool DimSeriesBrushes(bool incrementDecrement = true)
            {
                bool hComplete;

                if (HSeries == null)
                {
                    hComplete = true;
                }
                else
                {
                    try
                    {
                        Color outColor = HColor;
                        hComplete = _dimSegments ? DimSeriesBrush(HColor, HAlphaDim, HSeries, out outColor, incrementDecrement) : UndimSeriesBrush(HColor, HAlphaFinal, HSeries, out outColor, incrementDecrement);
                        HColor = outColor;
                    }
                    catch
                    {
                        hComplete = true;
                    }
                }

                //Dim or undim the high line in dailyhistory
                bool hDailyComplete;

                if (HSeriesDaily == null)
                {
                    hDailyComplete = true;
                }
                else
                {
                    try
                    {
                        Color outColor = HColorDaily;
                        hDailyComplete = _dimSegments ? DimSeriesBrush(HColorDaily, HAlphaDim, HSeriesDaily, out outColor, incrementDecrement) : UndimSeriesBrush(HColorDaily, HAlphaFinal, HSeriesDaily, out outColor, incrementDecrement);
                        HColorDaily = outColor;
                    }
                    catch
                    {
                        hDailyComplete = true;
                    }
                }

                bool sComplete = false;

                if (SSeries == null)
                {
                    sComplete = true;
                }
                else
                {
                    try
                    {
                        Color outColor = SColor;

                        // Every S series starts from the same SColor and target, so they change
                        // together. SColor takes the last series' outColor, and the group counts
                        // as finished once any of its series reaches the target.
                        foreach (Series ss in SSeries)
                        {
                            if (_dimSegments)
                            {
                                if (DimSeriesBrush(SColor, SAlphaDim, ss, out outColor, incrementDecrement))
                                    sComplete = true;
                            }
                            else
                            {
                                if (UndimSeriesBrush(SColor, SAlphaFinal, ss, out outColor, incrementDecrement))
                                    sComplete = true;
                            }
                        }

                        // An empty SSeries list leaves outColor equal to SColor and sComplete
                        // false.
                        SColor = outColor;
                    }
                    catch
                    {
                        sComplete = true;
                    }
                }

                // Non-active graphs are refreshed explicitly after each step so the changed
                // brushes appear.
                if (!_isActiveGraph)
                    _control.Refresh(false);

                return hComplete && sComplete && hDailyComplete;
            }

            /// <summary>
            /// Stops the timer once every part reaches its target. Only a finished restore tears
            /// the timer down and unregisters; a finished dim leaves it in place so
            /// RestoreSegmentColors can start it again.
            /// </summary>
            private void OnDimSegmentsTimerTick(object sender, EventArgs e)
            {
                if (DimSeriesBrushes())
                {
                    _timer.Stop();

                    if (!_dimSegments)
                        TimerActionCompleted();
                }
            }

            /// <summary>
            /// Dispose must run first because it nulls the timer; removal from the shared list then
            /// lets DimSegmentColors register this object again later.
            /// </summary>
            private void TimerActionCompleted()
            {
                Dispose();

                if (TimerIsAddedToAllTimers)
                    _control._dimProductSegmentTimers.Remove(this);
            }
        }
        #endregion

        #endregion

        #region struct HotPointIndices

        /// <summary>
        /// Identifies one hot point on a segment by case, product, segment and deck, with the left,
        /// middle and right point indices and a count.
        /// </summary>
        public struct HotPointIndices
        {
            public HotPointIndices(int caseId, int productId, int segmentIndex, int deckIndex, int leftIndex, int middleIndex, int rightIndex, int count)
            {
                CaseId = caseId;
                ProductId = productId;
                SegmentIndex = segmentIndex;
                DeckIndex = deckIndex;
                LeftIndex = leftIndex;
                MiddleIndex = middleIndex;
                RightIndex = rightIndex;
                Count = count;
            }

            public int CaseId { get; private set; }

            public int ProductId { get; private set; }

            public int SegmentIndex { get; private set; }

            public int DeckIndex { get; private set; }

            public int LeftIndex { get; private set; }

            public int MiddleIndex { get; private set; }

            public int RightIndex { get; private set; }

            public int Count { get; private set; }

            public bool Match(ref GraphSegmentData segmentData, int selectedDeckIndex)
            {
                return false;
            }

            /// <summary>
            /// Marks every index as unset with -1. Count is left unchanged.
            /// </summary>
            public void Clear()
            {
                CaseId = -1;
                ProductId = -1;
                SegmentIndex = -1;
                DeckIndex = -1;
                LeftIndex = -1;
                MiddleIndex = -1;
                RightIndex = -1;
            }
        }

        #endregion

        #region class ChartXAxis

        /// <summary>
        /// Bottom x axis with labels at both ends, inside major ticks and a major grid. Image
        /// graphs use the bold grid line thickness for the axis, the grid and the axis line, so
        /// lines stay visible when the chart is rendered as an image.
        /// </summary>
        public class ChartXAxis : Axis
        {
            public ChartXAxis(bool isImageGraph, FlexChartControl chartControl)
                : base()
            {
                ChartControl = chartControl;

                double gridLineThickness = isImageGraph ? BoldGridLineThickness : GridLineThickness;

                LabelMin = true;
                LabelMax = true;
                MajorGrid = true;
                TickLength = 3;
                MajorTickMarks = TickMark.Inside;
                MajorGridStyle = new ChartStyle() { StrokeThickness = gridLineThickness, Stroke = chartControl.GridLineBrush };

                MinorGrid = false;
                MinorTickMarks = TickMark.Outside;
                MinorGridStyle = new ChartStyle() { StrokeThickness = gridLineThickness, Stroke = chartControl.GridLineBrush };

                Position = Position.Bottom;
                Style = new ChartStyle()
                {
                    Stroke = Brushes.Black,
                    StrokeThickness = gridLineThickness,
                    FontSize = DefaultAxisFontSize,
                    FontFamily = chartControl.DefaultFont
                };

                Title = string.Empty;
                // Names Value and DisplayText as the members this axis reads from the items that
                // supply its labels.
                Binding = "Value,DisplayText";
            }

            public FlexChartControl ChartControl { get; }

            /// <summary>
            /// Height does not depend on the render engine, maxWidth or label content: it is
            /// XAxisDefaultHeight, plus 6 when a title is set. The constructor sets an empty title,
            /// so by default no extra space is added.
            /// </summary>
            protected override double GetHeight(IRenderEngine engine, double maxWidth)
            {
                double height = XAxisDefaultHeight;
                if (!string.IsNullOrEmpty(Title))
                    height += 6;

                return height;
            }
        }

        #endregion

        /// <summary>
        /// The chart elements a hit test can report, with None when nothing was hit.
        /// </summary>
        public enum HitTestElement
        {
            None,
            AxisX,
            AxisY,
            AxisYTitle,
            Segment,
            SegmentStartPoint,
            SegmentMidPoint,
            SegmentEndPoint,
            WalkPoint,
            Annotation,
            TitlesHeader,
            TitlesFooter,
            DminMarkerPoint,
        }

        #endregion
    }

    #region class EndpointLabelInfo

    /// <summary>
    /// Links an endpoint text annotation to its product and, when case series data is given, to
    /// that case's scenario, qualifier and flags. Without case data the ids stay -1, CaseId is 0
    /// and both flags are false.
    /// </summary>
    internal class EndPointLabelInfo
    {
        public int ScenarioId { get; } = -1;

        public int QualifierId { get; } = -1;

        public EndPointLabelInfo(IGraphProductViewModel graphProductViewModel, C1.WPF.Chart.Annotation.Text annotation, CaseSeriesData caseSeriesData = null)
        {
            Product = graphProductViewModel;
            Annotaton = annotation;

            if (caseSeriesData != null)
            {
                ScenarioId = caseSeriesData.ScenarioId;
                QualifierId = caseSeriesData.QualifierId;
                IsIncRecomp = caseSeriesData.IsIncRecomp;
                IsHistory = caseSeriesData.IsHistory;
                CaseId = caseSeriesData.CaseId;
            }
        }

        #region public

        public IGraphProductViewModel Product { get; }

        public C1.WPF.Chart.Annotation.Text Annotaton { get; }

        /// <summary>
        /// Only true when case data supplied both a scenario id and a qualifier id of 0 or more;
        /// the -1 defaults make it false otherwise.
        /// </summary>
        public bool IsCaseNote => ScenarioId >= 0 && QualifierId >= 0;

        public bool IsIncRecomp { get; }

        public bool IsHistory { get; }

        public int CaseId{ get; }

        /// <summary>
        /// Settable after construction, so bounds can be recorded once the annotation's position is
        /// known.
        /// </summary>
        public Rect? Bounds { get; set; }

        #endregion
    }

    #endregion

    /// <summary>
    /// One zoom state: the x range from StartX to EndX, plus a y range for each product in
    /// ProdMinMaxes. The list is null unless it is assigned.
    /// </summary>
    public struct ZoomData
    {
        public double StartX;
        public double EndX;

        public List<ProdMinMax> ProdMinMaxes {get; set;}
    }

    /// <summary>
    /// The y range for one product, matched by UniqueKey.
    /// </summary>
    public struct ProdMinMax
    {
        public ProdMinMax(long uniqueKey, double minY, double maxY)
        {
            UniqueKey = uniqueKey;
            MinY = minY;
            MaxY = maxY;
        }
        public long UniqueKey { get; set; }
        public double MinY { get; set; }
        public double MaxY { get; set; }
    }

}
