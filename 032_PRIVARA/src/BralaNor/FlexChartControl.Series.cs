using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using C1.Chart;
using C1.WPF.Chart;
using PRIVARA.Graphics;

namespace BralaNor
{
    /// <summary>
    /// The series of a product's projections, ghost lines and other cases, and the overlays drawn
    /// after the chart (axis titles, walk marker, product symbols).
    /// </summary>
    public partial class FlexChartControl
    {
        private const double ProjectionStrokeThickness = 1.5;
        private const double ProductSymbolSize = 6.0;

        private Series NewProductSeries(IGraphProductViewModel product, SegmentDataType dataType, object itemsSource, Brush stroke) =>
            new Series
            {
                BindingX = "X",
                Binding = "Y",
                SeriesName = product.GetProductSeriesName(dataType),
                ChartType = C1.Chart.ChartType.Line,
                AxisY = GetProductAxis(product),
                Style = new ChartStyle { Stroke = stroke, StrokeThickness = ProjectionStrokeThickness },
                ItemsSource = itemsSource as System.Collections.IEnumerable,
            };

        /// <summary>
        /// Adds the series of a segment (one per child of a compound segment), drawn as the
        /// selected product's when its product is selected; with updateGhostSeries its ghost line too.
        /// </summary>
        private void AddSeries(GraphSegmentData segmentData, bool updateGhostSeries = true)
        {
            if (segmentData?.Product == null)
                return;

            var product = segmentData.Product;
            var positionType = ReferenceEquals(product, SelectedProduct) ? SegmentDataType.SelectedProjection : SegmentDataType.Projections;
            var parts = segmentData.Children != null && segmentData.Children.Any() ? segmentData.Children : new List<GraphSegmentData> { segmentData };
            foreach (var part in parts)
            {
                var series = NewProductSeries(product, SegmentDataType.Projections, part, product.GetYAxisColor(IsPrintGraph));
                series.SymbolRendered += OnSeriesSymbolRendered;
                InsertChartSeries(series, positionType);
            }

            if (updateGhostSeries && _ghostSeriesTimer != null)
                AddGhostSegment(segmentData, GetSegmentAxis(product));
        }

        /// <summary>A faint copy of the segment as it was, shown while it is dragged.</summary>
        private void AddGhostSegment(GraphSegmentData segmentData, Axis axis)
        {
            var series = NewProductSeries(segmentData.Product, SegmentDataType.GhostLines, segmentData.Clone(), new SolidColorBrush(_ghostSeriesColor));
            series.AxisY = axis;
            InsertChartSeries(series, SegmentDataType.GhostLines);
        }

        /// <summary>History, projections and, when asked, the other cases' lines of a product.</summary>
        private void AddAllSeries(IGraphProductViewModel product, bool addCaseSeries)
        {
            SetHistoryData(product);
            foreach (var segmentData in product.GraphSegmentDataPoints)
                AddSeries(segmentData, false);

            if (addCaseSeries)
            {
                foreach (var caseSeries in product.NonEditableSegments)
                    AddCaseSeries(caseSeries);
            }
        }

        private void AddCaseSeries(CaseSeriesData caseSeries)
        {
            if (caseSeries?.Product == null)
                return;

            var dataType = caseSeries.IsDailyData ? SegmentDataType.DailyHistory : SegmentDataType.NonEditable;
            var brush = GetCaseSegmentBrush(caseSeries.Product, caseSeries.CaseId, CaseSegmentIsSelected(caseSeries.Product, caseSeries.CaseId));
            if (caseSeries.Opacity < 1.0 && brush is SolidColorBrush solid)
            {
                var color = solid.Color;
                color.A = (byte)(255 * Math.Max(0, caseSeries.Opacity));
                brush = new SolidColorBrush(color);
            }

            var series = NewProductSeries(caseSeries.Product, dataType, caseSeries, brush);
            if (caseSeries.IsHistory)
                series.Style.StrokeThickness = GraphManager.HistoryStrokeThickness;
            InsertChartSeries(series, dataType);

            if (caseSeries.Product.ShowEndPointLabel)
                AddNonEditableSegmentEndPointLabel(caseSeries.Product, caseSeries);
        }

        private Series GetCaseSeries(IGraphProductViewModel product, int caseId)
        {
            var name = product.GetProductSeriesName(SegmentDataType.NonEditable);
            return Chart.Series.FirstOrDefault(s => s.SeriesName == name && s.ItemsSource is CaseSeriesData c && c.CaseId == caseId);
        }

        /// <summary>The current case draws in the product's colour, a selected case too; other cases in dark grey.</summary>
        private Brush GetCaseSegmentBrush(IGraphProductViewModel product, int caseId, bool isSelected) =>
            isSelected || caseId == GraphManager.CurrentCaseId ? product.GetYAxisColor(IsPrintGraph) : Brushes.DarkGray;

        /// <summary>Another case's line can be selected when it is drawn for the product.</summary>
        private bool CaseCanBeSelected(int caseId, int productId)
        {
            var product = ChartProducts.FirstOrDefault(p => p.ProductId == productId);
            return product != null && caseId != GraphManager.CurrentCaseId && GetCaseSeries(product, caseId) != null;
        }

        private bool CaseSegmentIsSelected(IGraphProductViewModel product, int caseId) =>
            ReferenceEquals(_selectedCaseProduct, product) && _selectedCaseIds.Contains(caseId);

        private void RemoveProductSegmentsAndGhostLines(IGraphProductViewModel product)
        {
            var names = new[] { product.GetProductSeriesName(SegmentDataType.Projections), product.GetProductSeriesName(SegmentDataType.GhostLines) };
            foreach (var series in Chart.Series.Where(s => names.Contains(s.SeriesName)).ToList())
                RemoveSeries(series);
        }

        /// <summary>Every series drawn for the product, and its end-point labels.</summary>
        private void RemoveProductSeriesAndAxis(IGraphProductViewModel product)
        {
            var axis = GetProductAxis(product);
            var names = Enum.GetValues(typeof(SegmentDataType)).Cast<SegmentDataType>().Select(t => product.GetProductSeriesName(t)).ToList();
            foreach (var series in Chart.Series.Where(s => names.Contains(s.SeriesName) || (axis != null && ReferenceEquals(s.AxisY, axis))).ToList())
                RemoveSeries(series);

            RemoveEndPointLabel(product);
            foreach (var caseSeries in product.NonEditableSegments)
                RemoveEndPointLabel(product, caseSeries);
        }

        private static List<YAxisLabel> CloneAxisLabelCollection(ObservableCollection<YAxisLabel> labels) =>
            labels?.Select(l => new YAxisLabel { Value = l.Value, DisplayText = l.DisplayText }).ToList() ?? new List<YAxisLabel>();

        /// <summary>The product's history, daily or projection symbols, at its symbol points, as the series renders.</summary>
        private void OnSeriesSymbolRendered(object sender, RenderSymbolEventArgs e)
        {
            if (sender is Series series)
                DrawSymbols(series, e);
        }

        /// <summary>
        /// Draws symbol 1 square, 2 circle, 3 triangle, 4 diamond, 5 plus, 6 cross centred in the symbol box
        /// (GraphConst.SymbolSizeWidth by SymbolSizeHeight) whose bottom-right corner is x, y: the caller passes
        /// its point plus half the box. 0 and others draw nothing.
        /// </summary>
        private void DrawProductSymbol(IRenderEngine engine, int symbolId, Brush brush, double x, double y)
        {
            double h = ProductSymbolSize / 2;
            x -= GraphConst.SymbolSizeWidth / 2;
            y -= GraphConst.SymbolSizeHeight / 2;
            engine.SetStroke(brush);
            engine.SetFill(brush);
            engine.SetStrokeThickness(1);
            switch (symbolId)
            {
                case 1:
                    engine.DrawRect(x - h, y - h, 2 * h, 2 * h);
                    break;
                case 2:
                    var xs = new double[12];
                    var ys = new double[12];
                    for (int i = 0; i < 12; i++)
                    {
                        xs[i] = x + h * Math.Cos(i * Math.PI / 6);
                        ys[i] = y + h * Math.Sin(i * Math.PI / 6);
                    }
                    engine.DrawPolygon(xs, ys);
                    break;
                case 3:
                    engine.DrawPolygon(new[] { x - h, x + h, x }, new[] { y + h, y + h, y - h });
                    break;
                case 4:
                    engine.DrawPolygon(new[] { x - h, x, x + h, x }, new[] { y, y - h, y, y + h });
                    break;
                case 5:
                    engine.DrawLine(x - h, y, x + h, y);
                    engine.DrawLine(x, y - h, x, y + h);
                    break;
                case 6:
                    engine.DrawLine(x - h, y - h, x + h, y + h);
                    engine.DrawLine(x - h, y + h, x + h, y - h);
                    break;
            }
        }

        /// <summary>A cross hair through each product's walk point.</summary>
        private void DrawWalkMarker(RenderEventArgs e)
        {
            foreach (var product in ChartProducts.Where(p => p.WalkPointPosition.HasValue))
            {
                var p = DataToPoint(product.WalkPointPosition.Value, product);
                if (PointIsOffPlotArea(p))
                    continue;

                e.Engine.SetStroke(product.GetYAxisColor(IsPrintGraph));
                e.Engine.SetStrokeThickness(1);
                e.Engine.DrawLine(p.X, PlotTop, p.X, PlotBottom);
                e.Engine.DrawLine(PlotLeft, p.Y, PlotRight, p.Y);
                e.Engine.DrawRect(p.X - SurrogateHalfWidthHeight, p.Y - SurrogateHalfWidthHeight, 2 * SurrogateHalfWidthHeight, 2 * SurrogateHalfWidthHeight);
            }
        }

        /// <summary>The plot's left and right edges, where the y axes stand.</summary>
        private void DrawYAxisLines(RenderEventArgs e)
        {
            if (Chart.PlotRect.IsEmpty)
                return;

            e.Engine.SetStroke(_foregroundBrush ?? Brushes.Black);
            e.Engine.SetStrokeThickness(BoldGridLineThickness);
            e.Engine.DrawLine(PlotLeft, PlotTop, PlotLeft, PlotBottom);
            if (AxisProducts.Any(a => a.Position == Position.Right))
                e.Engine.DrawLine(PlotRight, PlotTop, PlotRight, PlotBottom);
        }

        /// <summary>Each product's y-axis title above the plot, in its colour: left axes from the left edge, right axes from the right.</summary>
        private void DrawAxisLabels(RenderEventArgs e)
        {
            if (Chart.PlotRect.IsEmpty)
                return;

            e.Engine.SetFont(new XamlFont { FontFamily = DefaultFont, FontSize = DefaultAxisFontSize });
            double left = PlotLeft, right = PlotRight;
            foreach (var axis in AxisProducts.Where(a => a.Product != null))
            {
                string label = axis.Product.GetYAxisLabel();
                if (string.IsNullOrEmpty(label))
                    continue;

                var size = GetTextWidthHeight(label);
                double y = PlotTop - size.Height - 2;
                e.Engine.SetFill(axis.Product.GetYAxisColor(IsPrintGraph));
                if (axis.Position == Position.Right)
                {
                    right -= size.Width;
                    e.Engine.DrawString(label, new C1.Chart._Point(right, y));
                    right -= 8;
                }
                else
                {
                    e.Engine.DrawString(label, new C1.Chart._Point(left, y));
                    left += size.Width + 8;
                }
            }
        }

        /// <summary>Titles laid out from the left edge, one line each, below the titles margin.</summary>
        private List<(string title, Rect rect)> GetLeftTitles(List<string> titles)
        {
            var result = new List<(string title, Rect rect)>();
            double y = TitlesMargin.Top;
            foreach (var title in titles.Where(t => !string.IsNullOrEmpty(t)))
            {
                var size = GetTextWidthHeight(title, DefaultTitlesTypeface, CurrentTitlesFontSize);
                result.Add((title, new Rect(TitlesMargin.Left, y, size.Width, size.Height)));
                y += size.Height;
            }
            return result;
        }

        /// <summary>Titles laid out against the right edge, one line each; none that would reach into the left titles' margin.</summary>
        private List<(string title, Rect rect)> GetRightTitles(List<string> titles, double leftMargin, double width)
        {
            var result = new List<(string title, Rect rect)>();
            double y = TitlesMargin.Top;
            foreach (var title in titles.Where(t => !string.IsNullOrEmpty(t)))
            {
                var size = GetTextWidthHeight(title, DefaultTitlesTypeface, CurrentTitlesFontSize);
                double x = width - TitlesMargin.Right - size.Width;
                if (x > leftMargin)
                    result.Add((title, new Rect(x, y, size.Width, size.Height)));
                y += size.Height;
            }
            return result;
        }

        /// <summary>A double click on the x axis asks the graph to reset it.</summary>
        private void OnXAxisDoubleClick(Axis axis)
        {
            MouseInteraction?.Invoke(this, new GraphMouseActionArgs(new FlexChartMouseAction(this, MouseActionPosition.ResetXAxis)));
        }

        /// <summary>The wheel zooms both axes in (away from the user) or out, and keeps where it happened.</summary>
        private void ZoomGraphOnMouseWheelAction(int delta, Point mousePoint)
        {
            if (delta == 0)
                return;

            MouseWheelPoint = mousePoint;
            MouseWheelDataPoint = new Point(XAxisDoubleToData(mousePoint.X), mousePoint.Y);
            if (delta > 0)
                ZoomIn(true, true, null);
            else
                ZoomOut(true, true);
        }
    }
}
