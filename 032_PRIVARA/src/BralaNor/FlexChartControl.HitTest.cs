using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using C1.WPF.Chart;
using PRIVARA.Graphics;

namespace BralaNor
{
    /// <summary>
    /// What lies under the mouse: axes, segments, other cases' lines, reference lines and the hot
    /// points (start, middle, end) of the selected line. Positions are chart pixels.
    /// </summary>
    public partial class FlexChartControl
    {
        /// <summary>How near (pixels) the mouse must be to a line or a point to hit it.</summary>
        private const double HitTolerance = 5.0;

        private const double HotPointTolerance = 7.0;

        private static bool MousePointIsOnSymbolPoint(Point mousePoint, Point symbolPoint, double offset) =>
            Math.Abs(mousePoint.X - symbolPoint.X) <= offset && Math.Abs(mousePoint.Y - symbolPoint.Y) <= offset;

        /// <summary>Whether the point is within the hit tolerance of the line from start to end; dist is its distance to it.</summary>
        private static bool MouseIsOnLine(Point point, Point start, Point end, out double dist)
        {
            Vector line = end - start;
            double lengthSquared = line.LengthSquared;
            double t = lengthSquared > 0 ? Math.Max(0, Math.Min(1, Vector.Multiply(point - start, line) / lengthSquared)) : 0;
            dist = (point - (start + t * line)).Length;
            return dist <= HitTolerance;
        }

        /// <summary>The smallest distance from the point to the series' line; infinity when the data has no drawable point.</summary>
        private double DistanceToSeriesData(Point point, IEnumerable<SegmentDataPoint> data, Axis yAxis)
        {
            double best = double.PositiveInfinity;
            Point? previous = null;
            foreach (var dataPoint in data)
            {
                var p = DataToPoint(dataPoint.GetPoint(), yAxis);
                if (double.IsNaN(p.X) || double.IsNaN(p.Y))
                {
                    previous = null;
                    continue;
                }

                double dist;
                if (previous.HasValue)
                    MouseIsOnLine(point, previous.Value, p, out dist);
                else
                    dist = (point - p).Length;
                best = Math.Min(best, dist);
                previous = p;
            }
            return best;
        }

        private IEnumerable<IGraphProductViewModel> ChartProducts => AxisProducts.Select(a => a.Product).Where(p => p != null);

        /// <summary>The (editable) segment the point is on, the nearest when several are; clickCount is not counted here.</summary>
        private GraphSegmentData MouseIsOnSegment(Point point, out int? clickCount)
        {
            clickCount = null;
            GraphSegmentData hit = null;
            double best = HitTolerance;
            foreach (var product in ChartProducts)
            {
                var axis = GetProductAxis(product);
                foreach (var segmentData in product.GraphSegmentDataPoints)
                {
                    double dist = DistanceToSeriesData(point, segmentData, axis);
                    if (dist <= best)
                    {
                        best = dist;
                        hit = segmentData;
                    }
                }
            }
            return hit;
        }

        private CaseSeriesData MouseIsOnProductCaseSegment(Point point, IGraphProductViewModel product, out double distance)
        {
            distance = double.PositiveInfinity;
            CaseSeriesData hit = null;
            var axis = GetProductAxis(product);
            foreach (var caseSeries in product.NonEditableSegments)
            {
                double dist = DistanceToSeriesData(point, caseSeries, axis);
                if (dist <= HitTolerance && dist < distance)
                {
                    distance = dist;
                    hit = caseSeries;
                }
            }
            return hit;
        }

        /// <summary>The other case's line the point is on, the nearest over all products.</summary>
        private CaseSeriesData MouseIsOnCaseSegment(Point point)
        {
            CaseSeriesData hit = null;
            double best = double.PositiveInfinity;
            foreach (var product in ChartProducts)
            {
                var caseSeries = MouseIsOnProductCaseSegment(point, product, out double dist);
                if (caseSeries != null && dist < best)
                {
                    best = dist;
                    hit = caseSeries;
                }
            }
            return hit;
        }

        /// <summary>The non-base product (drawn from its values, not segments) whose history line the point is on.</summary>
        private IGraphProductViewModel MouseIsOnNonBaseProduct(Point point)
        {
            foreach (var product in ChartProducts.Where(p => p.IsNonBaseProduct && p.HistoryData != null))
            {
                if (DistanceToSeriesData(point, product.HistoryData, GetProductAxis(product)) <= HitTolerance)
                    return product;
            }
            return null;
        }

        /// <summary>The x axis below the plot, or the y axis of the product whose side the point is on.</summary>
        private ChartHitTestData MouseIsOnAxis(Point point)
        {
            if (Chart.PlotRect.IsEmpty)
                return null;

            if (point.X >= PlotLeft && point.X <= PlotRight && point.Y > PlotBottom && point.Y <= PlotBottom + XAxisMarginHeight)
                return new ChartHitTestData(HitTestElement.AxisX, Chart.AxisX);

            if (point.Y < PlotTop || point.Y > PlotBottom)
                return null;

            if (point.X < PlotLeft)
            {
                var axis = AxisProducts.LastOrDefault(a => a.Position != C1.Chart.Position.Right);
                return axis == null ? null : new ChartHitTestData(HitTestElement.AxisY, axis);
            }

            if (point.X > PlotRight)
            {
                var axis = AxisProducts.FirstOrDefault(a => a.Position == C1.Chart.Position.Right);
                return axis == null ? null : new ChartHitTestData(HitTestElement.AxisY, axis);
            }
            return null;
        }

        private ChartHitTestData MouseIsOnWalkPoint(Point point)
        {
            if (!InWalkMode)
                return null;

            foreach (var product in ChartProducts.Where(p => p.WalkPointPosition.HasValue))
            {
                var p = DataToPoint(product.WalkPointPosition.Value, product);
                if (MousePointIsOnSymbolPoint(point, p, HotPointTolerance))
                    return new ChartHitTestData(HitTestElement.WalkPoint, product) { DataPoint = point };
            }
            return null;
        }

        /// <summary>The minimum-decline marker of the selected segment (a bar 10 pixels high above its point).</summary>
        private ChartHitTestData MouseIsOnDMinMarker(Point point)
        {
            var series = GetSelectedSeries();
            if (SelectedSegment?.Product == null || GetDMinPoint == null || series == null || series.Count == 0)
                return null;

            var dMin = GetDMinPoint(SelectedSegment.Product);
            if (!dMin.HasValue)
                return null;

            var marker = DataToPoint(dMin.Value, series.First());
            if (point.X >= marker.X - HitTolerance && point.X <= marker.X + 2 + HitTolerance && point.Y >= marker.Y - 10 - HitTolerance && point.Y <= marker.Y + HitTolerance)
                return new ChartHitTestData(HitTestElement.DminMarkerPoint, SelectedSegment) { DataPoint = point, IsDmin = true };
            return null;
        }

        /// <summary>The middle point of the series, in pixels: the point flagged as middle, else the middle one; null when there are none.</summary>
        private Point? GetSeriesMidPoint(List<Series> seriesList, bool useMiddleIndex)
        {
            var points = seriesList?.Where(s => s != null).SelectMany(s => (s.ItemsSource as IEnumerable<SegmentDataPoint> ?? Enumerable.Empty<SegmentDataPoint>())
                .Select(p => (Point: p, Series: s))).ToList();
            if (points == null || points.Count == 0)
                return null;

            var middle = useMiddleIndex ? points.FirstOrDefault(p => p.Point.IsMiddleIndex) : default;
            if (middle.Series == null)
                middle = points[points.Count / 2];
            return DataToPoint(middle.Point.GetPoint(), middle.Series);
        }

        /// <summary>Which hot point (first, middle or last point) of the series the point is on.</summary>
        private HotPointPosition MouseIsOnSeriesHotPoint(Point point, Series series)
        {
            var data = (series?.ItemsSource as IEnumerable<SegmentDataPoint>)?.ToList();
            if (data == null || data.Count == 0)
                return HotPointPosition.None;

            double yOffset = HotPointHitTestYOffsetOverride > 0 ? HotPointHitTestYOffsetOverride : 0;
            bool IsOn(SegmentDataPoint p)
            {
                var pixel = DataToPoint(p.GetPoint(), series);
                return Math.Abs(point.X - pixel.X) <= HotPointTolerance && Math.Abs(point.Y - pixel.Y + yOffset) <= HotPointTolerance;
            }

            if (IsOn(data[0]))
                return HotPointPosition.Left;
            if (IsOn(data[data.Count - 1]))
                return HotPointPosition.Right;
            var middle = data.FirstOrDefault(p => p.IsMiddleIndex) ?? data[data.Count / 2];
            return IsOn(middle) ? HotPointPosition.Middle : HotPointPosition.None;
        }

        /// <summary>The hot point of the selected segment's line the point is on; null when none.</summary>
        private ChartHitTestData MouseIsOnSelectedSeriesHotPoint(Point point)
        {
            var seriesList = GetSelectedSeries();
            if (seriesList == null || SelectedSegment == null)
                return null;

            foreach (var series in seriesList)
            {
                var hotPoint = MouseIsOnSeriesHotPoint(point, series);
                if (hotPoint == HotPointPosition.None)
                    continue;

                var element = hotPoint == HotPointPosition.Left ? HitTestElement.SegmentStartPoint
                    : hotPoint == HotPointPosition.Right ? HitTestElement.SegmentEndPoint : HitTestElement.SegmentMidPoint;
                return new ChartHitTestData(element, SelectedSegment) { DataPoint = point, HotPoint = hotPoint };
            }
            return null;
        }

        private ChartHitTestData MouseIsOnSelectedReferenceLineHotPoint(Point point)
        {
            if (_selectedReferenceLine == null)
                return null;

            var hotPoint = MouseIsOnSeriesHotPoint(point, _selectedReferenceLine);
            if (hotPoint == HotPointPosition.None)
                return null;

            return new ChartHitTestData(HitTestElement.None, _selectedReferenceLine.AxisY) { DataPoint = point, HotPoint = hotPoint, IsReferenceLine = true };
        }

        /// <summary>Index of the point of the segment nearest the bend's x, between the displayed ends; false when outside them.</summary>
        private bool FindMiddleIndex(double bendXPos, int leftIndex, int rightIndex, ref GraphSegmentData segmentData, out int middleIndex)
        {
            middleIndex = -1;
            if (segmentData == null || leftIndex < 0 || rightIndex >= segmentData.Count || rightIndex <= leftIndex)
                return false;

            double best = double.PositiveInfinity;
            for (int i = leftIndex; i <= rightIndex; i++)
            {
                double dist = Math.Abs(segmentData[i].X - bendXPos);
                if (dist < best)
                {
                    best = dist;
                    middleIndex = i;
                }
            }
            return middleIndex > leftIndex && middleIndex < rightIndex;
        }
    }
}
