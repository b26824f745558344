/*
 * Holds chart series as lists of observable points, with subclasses for case curves and for
 * projection segments, plus the label items and Y axis used to plot them. AssignData reuses the
 * existing point objects when the point count is unchanged and rebuilds the list only when it
 * differs. GraphSegmentData then splits its points into child segments, either by deck boundaries
 * or into consecutive pairs. The children share the parent's point objects, so an edit made
 * through a child moves the parent curve. YAxisProduct takes its range, log mode, colours and
 * labels from the product when it is constructed.
 */
using C1.Chart;
using C1.WPF.Chart;
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Graphics;
using PRIVARA.Graphics.ViewModels;
using PRIVARA.ViewModels;
using System.Collections.ObjectModel;
using System.Windows;

namespace BralaNor
{
    /// <summary>
    /// List of chart points with in-place update helpers; subclasses add the identity of what the
    /// curve represents.
    /// </summary>
    public class SeriesData : List<SegmentDataPoint>
    {
        /// <summary>
        /// Pairs values index by index up to the shorter list, so extra values in the longer list
        /// are ignored. Returns true only when the list was rebuilt. Example: with 3 existing
        /// points, 5 x values and 3 y values, the points are updated in place and the result is
        /// false. The surrogate arguments are unused here and serve the GraphSegmentData override.
        /// </summary>
        public virtual bool AssignData(List<double> xValues, List<double> yValues, bool needsSurrogate = false, ObservableCollection<DeckSegmentViewModel> deckProjectionList = null)
        {
            int minCount = Math.Min(xValues.Count, yValues.Count);
            // Empty input clears the series and reports no rebuild.
            if (minCount == 0)
            {
                Clear();
                return false;
            }

            // This will optimize the updateing of the series data. It will only remove or add points necessary.
            int thisCount = Count;
            // A count change forces a full rebuild with new point objects, so any earlier
            // references to the old points no longer belong to this list.
            if (thisCount != minCount)
            {
                Clear();
                for (int idx = 0; idx < minCount; idx++)
                    Add(new SegmentDataPoint(xValues[idx], yValues[idx]));
                return true;
            }

            // Same count: each setter raises its own change notification, so the chart sees the
            // new values without a collection reset.
            for (int i = 0; i < minCount; i++)
            {
                this[i].X = xValues[i];
                this[i].Y = yValues[i];
            }
            return false;
        }

        public void Update()
        {
            foreach (SegmentDataPoint pt in this)
            {
                pt.Update();
            }
        }

        /// <summary>
        /// The test is an inclusive square of ±matchOffset on each axis, not a distance. Example:
        /// (10, 5) with offset 0.1 matches a point at (10.1, 4.9).
        /// </summary>
        public bool HasMatchingPoint(Point pt, double matchOffset = 0.1)
        {
            foreach (SegmentDataPoint pt2 in this)
            {
                if ((pt2.X >= (pt.X - matchOffset)) && (pt2.X <= (pt.X + matchOffset)) &&
                    (pt2.Y >= (pt.Y - matchOffset)) && (pt2.Y <= (pt.Y + matchOffset)))
                {
                    return true;
                }
            }
            return false;
        }

        public string EndPointLabel { get; set; }
    }

    public class CaseSeriesData : SeriesData
    {
        public CaseSeriesData(IGraphProductViewModel product, int caseId, bool isIncRecomp = false, double opacity = 1.0, bool isHistory = false, bool isDailyData = false, bool isTestData = false, int? completionId = null, bool isCum = false, bool isStreamCat = false)
        {
            Product = product;
            CaseId = caseId;
            IsIncRecomp = isIncRecomp;
            Opacity = opacity;
            IsHistory = isHistory;
            IsDailyData = isDailyData;
            IsTestData = isTestData;
            TestCompletionId = completionId;
            IsCum = isCum;
            IsStreamCat = isStreamCat;
            // Full and zero opacity pass through unchanged; any other value is divided by
            // GraphConst.OpacityFactor, so a 0.5 curve gets a label opacity of 0.5 /
            // OpacityFactor.
            EndPointLabelOpacity = ((opacity == 1.0) || (opacity == 0.0)) ? opacity : opacity / GraphConst.OpacityFactor;
        }

        public IGraphProductViewModel Product { get; }
        public int CaseId { get; }
        public int ScenarioId { get; set; }
        public int QualifierId { get; set; }
        public bool IsIncRecomp { get; }
        public double Opacity { get; }
        public double EndPointLabelOpacity { get; }
        public bool IsHistory { get; }
        public bool IsDailyData { get; }
        public bool IsTestData { get; }
        public int? TestCompletionId { get; }
        public bool IsCum { get; set; }
        public bool IsStreamCat { get; set; }
    }

    /// <summary>
    /// Segment curve whose points may be split into child segments that reference the same point
    /// objects.
    /// </summary>
    public class GraphSegmentData : SeriesData
    {
        public GraphSegmentData(IGraphProductViewModel product, Projection_TypesEnum segmentType, int segmentIndex, int segmentId, bool isZeroSegment)
        {
            Product = product;
            ParentSegment = null;
            SegmentType = segmentType;
            SegmentIndex = segmentIndex;
            SegmentId = segmentId;
            IsZeroSegment = isZeroSegment;
            // Only deck projection segments get a Children list. All other types leave it null, so
            // AssignData skips child splitting for them.
            if (SegmentType == Projection_TypesEnum.Proj_DeckProjection)      // A RemReserve segment,
            {
                Children = new List<GraphSegmentData>();
            }
        }

        /// <summary>
        /// Child constructor copies the parent's identity. Children get no Children list of their
        /// own and keep the default DeckIndex and IsZeroSegment.
        /// </summary>
        private GraphSegmentData(GraphSegmentData parentSegment)
        {
            ParentSegment = parentSegment;
            
            Product = ParentSegment.Product;
            SegmentType = ParentSegment.SegmentType;
            SegmentIndex = ParentSegment.SegmentIndex;
            SegmentId = ParentSegment.SegmentId;
        }

        public IGraphProductViewModel Product { get; }
        public Projection_TypesEnum SegmentType { get; }
        public int SegmentIndex { get; set; }
        public int SegmentId { get; }
        /// <summary>
        /// Formula segments are always read-only, as is every segment of a product without
        /// segment-editing support.
        /// </summary>
        public bool IsReadOnly => (SegmentType == Projection_TypesEnum.Proj_Formula) || !Product.SupportsSegmentEditing;

        public GraphSegmentData ParentSegment { get; }
        public List<GraphSegmentData> Children { get; }
        public int DeckIndex { get; set; }
        public bool IsZeroSegment { get; set; }

        public override bool AssignData(List<double> xValues, List<double> yValues, bool needsSurrogate = false, ObservableCollection<DeckSegmentViewModel> deckProjectionList = null)
        {
            // The base result is true when the point list was rebuilt, false when it was updated
            // in place or emptied.
            bool hasMatchingPoints = base.AssignData(xValues, yValues);

            if (needsSurrogate &&
                (deckProjectionList != null) &&
                deckProjectionList.Any())
            {
                if (Children != null)
                {
                    Children.Clear();

                    // Children receive references to the parent's points, not copies.
                    int childStart = 0;
                    int childEnd = 0;

                    for (int i = 0; i < deckProjectionList.Count; i++)
                    {
                        Children.Add(new GraphSegmentData(this));

                        if (Product.Zoomed)
                        {
                            // In the zoomed mode if the graph data was resized (points deleted to increaset the rate of the decline)
                            // then the childEnd needs to be set to match the point index at the end of wach deck
                            childEnd = deckProjectionList[i].deckPointsEndIndex;
                        }
                        else
                        {
                            // Unzoomed, each deck spans MonthOffset consecutive points. Example:
                            // offsets 12 and 6 give child 0 points 0–11 and child 1 points 12–17.
                            childEnd = childStart + deckProjectionList[i].MonthOffset - 1;
                        }
                        // A deck ending past the last point stops the split and returns false,
                        // leaving only the children built so far.
                        if (childEnd > (this.Count - 1))
                        {
                            return false;
                        }

                        for (int j = childStart; j <= childEnd; j++)
                        {
                            Children[i].Add(this[j]);
                        }

                        childStart = childEnd + 1;
                    }
                }
            }
            else
            {
                // Without deck data the points are split into pairs, one child per pair.
                int counter = 0;
                if (Children != null)
                {
                    // Integer division drops an odd final point. Example: 5 points give 2 children
                    // covering points 0–3, and point 4 belongs to no child.
                    int newChildCnt = Count / 2;
                    int childCount = Children.Count;

                    if (newChildCnt == 0)
                    {
                        Children.Clear();
                    }
                    else if (childCount > newChildCnt)
                    {
                        int diff = childCount - newChildCnt;
                        Children.RemoveRange(newChildCnt, diff);
                    }
                    else if (newChildCnt > childCount)
                    {
                        int diff = newChildCnt - childCount;
                        for (int idx = 0; idx < diff; idx++)
                        {
                            Children.Add(new GraphSegmentData(this));
                        }
                    }
                    else if (!hasMatchingPoints)
                    {
                        return hasMatchingPoints;
                    }

                    // childCount now holds the parent's point count, which bounds the pair
                    // indexes.
                    childCount = Count;
                    // Each child is cleared and refilled in order, child 0 with points 0 and 1,
                    // child 1 with points 2 and 3, and so on.
                    foreach (GraphSegmentData child in Children)
                    {
                        child.Clear();
                        if (counter >= childCount)
                            break;

                        child.Add(this[counter++]);
                        if (counter >= childCount)
                            break;

                        child.Add(this[counter++]);
                    }
                    return true;
                }
            }

            // Reached when Children is null or the deck split completed, so the base rebuild flag
            // is returned.
            return hasMatchingPoints;
        }

        /// <summary>
        /// Returns a plain SeriesData whose points are new objects with the same coordinates.
        /// Segment identity, children and EndPointLabel are not carried over.
        /// </summary>
        public SeriesData Clone()
        {
            var ret = new SeriesData();
            foreach (var pt in this)
            {
                ret.Add(pt.Clone());
            }
            return ret;
        }
    }

    /// <summary>
    /// Bindable chart point wrapping a Point struct, which the X and Y setters modify in place.
    /// </summary>
    public class SegmentDataPoint : NotifiableDataViewModel
    {
        private Point _data;

        public SegmentDataPoint(double x, double y)
        {
            _data = new Point(x, y);
        }

        public SegmentDataPoint(Point pt)
        {
            _data = pt;
        }

        public void Update()
        {
            // Needed after batch updates without resetting the collection.
            OnPropertyChanged(nameof(X));
            OnPropertyChanged(nameof(Y));
        }

        public double X
        {
            get => _data.X;
            set
            {
                _data.X = value;
                OnPropertyChanged("X");
            }
        }

        public double Y
        {
            get => _data.Y;
            set
            {
                _data.Y = value;
                OnPropertyChanged("Y");
            }
        }

        /// <summary>
        /// Point is a struct, so callers get a copy and changing it does not move this point.
        /// </summary>
        public Point GetPoint() => _data;

        public SegmentDataPoint Clone()
            => new SegmentDataPoint(_data);

        public string Description { get; set; }
        public bool IsMiddleIndex { get; set; } = false;
    }

    /// <summary>
    /// Item type for axis label collections; the axis reads its Value and DisplayText through the
    /// Binding string set in YAxisProduct.
    /// </summary>
    public class AxisLabel : NotifiableDataViewModel
    {
        protected string _displayText;
        protected double _value;

        public string DisplayText
        {
            get => _displayText;
            set
            {
                _displayText = value;
                OnPropertyChanged("DisplayText");
            }
        }
        public double Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }
    }

    public class YAxisLabel : AxisLabel
    {
        private const bool ShowThousandsSeparator = true;

        /// <summary>
        /// Formats Value with the thousands separator switched on, according to the log mode and
        /// the number of log cycles.
        /// </summary>
        public string GetLabel(bool isLog, int numLogCycles) => FlexChartControl.GetValueLabel(Value, isLog, numLogCycles, ShowThousandsSeparator, false);
    }

    /// <summary>
    /// Y axis built from a product's range, title position, colour and label list.
    /// </summary>
    public class YAxisProduct : Axis
    {
        public YAxisProduct(IGraphProductViewModel product, GraphOutputMode outputMode, FlexChartControl chartControl)
        {
            double boldLineThickness = FlexChartControl.BoldGridLineThickness;

            Product = product;

            Min = Product.MinY;
            Max = Product.MaxY;

            LabelMax = true;
            // A left title puts the axis on the left with labels rotated -90; any other position
            // puts it on the right with +90.
            LabelAngle = Product.TitlePosition == TitlePositionEnum.Left ? -90 : 90;
            Position = Product.TitlePosition == TitlePositionEnum.Left ? Position.Left : Position.Right;
            MajorGrid = true;
            TickLength = 3;
            MajorTickMarks = TickMark.Inside;
            MajorGridStyle = new ChartStyle { StrokeThickness = boldLineThickness, Stroke = chartControl.GridLineBrush };
            MinorTickMarks = TickMark.None;
            MinorGridStyle = new ChartStyle { StrokeThickness = FlexChartControl.GridLineThickness, Stroke = chartControl.GridLineBrush };
            Style = new ChartStyle
            {
                Stroke = Product.GetYAxisColor(outputMode == GraphOutputMode.Printer || outputMode == GraphOutputMode.Report, false),
                StrokeThickness = FlexChartControl.BoldGridLineThickness,
                FontSize = FlexChartControl.DefaultAxisFontSize,
                FontFamily = chartControl.DefaultFont
            };
            // A log axis uses base 10 with minor gridlines; the linear case sets a NaN log base
            // and hides the minor grid.
            if (Product.IsYAxisLog == true)
            {
                LogBase = 10;
                MinorGrid = true;
            }
            else
            {
                LogBase = Double.NaN;
                MinorGrid = false;
            }
            // The axis takes each tick position from Value and its text from DisplayText.
            Binding = nameof(AxisLabel.Value) + "," + nameof(AxisLabel.DisplayText);
            // Labels are refreshed before being assigned, so the axis starts with the current
            // label set.
            Product.UpdateAxisLabels(false);
            ItemsSource = Product.AxisLabels;
            ZoomScale = 0;
        }

        /// <summary>
        /// Detaches the labels and disposes the product; Product is null afterwards.
        /// </summary>
        public void Dispose()
        {
            ItemsSource = null;
            Product?.Dispose();
            Product = null;
        }

        public IGraphProductViewModel Product { get; private set; }
        /// <summary>
        /// Minor gridlines follow the major ones, but only on a log axis.
        /// </summary>
        public bool ShowGridLines
        {
            get => MajorGrid;
            set
            {
                if (value == ShowGridLines)
                {
                    return;
                }

                MajorGrid = value;
                MinorGrid = value && Product.IsYAxisLog;
            }
        }

        public int ZoomScale { get; set; }

        /// <summary>
        /// Always reports the fixed DefaultYAxisWidth, ignoring the render engine and maxWidth.
        /// </summary>
        protected override double GetHeight(IRenderEngine engine, double maxWidth)
        {
            return FlexChartControl.DefaultYAxisWidth;
        }
    }
}
