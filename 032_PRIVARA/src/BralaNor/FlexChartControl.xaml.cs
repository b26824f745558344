/*
 * Picks and draws the interactive overlays of a FlexChart (hot point handles, product symbols,
 * dynamic edit markers and a fading ghost series), and lays out and draws the header and footer
 * title bands. GetHotPointIndices chooses the left, middle and right handle indices of a graph
 * segment and keeps the last accepted result in CachedHotPointIndices, so repeated mouse-move
 * calls on the same segment skip the search. The draw methods set font, fill and stroke on the
 * shared render engine, and those settings carry over to later draw calls on the same engine.
 * UpdateTitles fills the four title lists and recomputes HeaderHeight and FooterHeight, which
 * DrawHeader and DrawFooter then read. The title brushes are looked up lazily, cached, and cleared
 * by OnThemeChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using C1.WPF.Chart;
using PRIVARA.Common;
using PRIVARA.Graphics;
using PRIVARA.ViewModels;
using IRenderEngine = C1.Chart.IRenderEngine;
using LogicalPoint = C1.Chart._Point;
using LogicalSize = C1.Chart._Size;

namespace BralaNor
{
    #region FlexChartControl Class
    public partial class FlexChartControl : NotifiableDataViewModel
    {
        /// <summary>
        /// Returns true with three distinct indices (left, middle, right) when the segment has at
        /// least two points inside the visible range; otherwise it returns false with all three set
        /// to -1. drawMiddleHotpoint is only ever set to true here and never cleared, so the
        /// caller's value is kept on every false path.
        /// </summary>
        private bool GetHotPointIndices(GraphSegmentData segmentData, out int leftHotpointIndex, out int middleHotpointIndex, out int rightHotpointIndex, ref bool drawMiddleHotpoint)
        {
            // Setting the outputs first means every early return false leaves them at -1.
            leftHotpointIndex = -1;
            rightHotpointIndex = -1;
            middleHotpointIndex = -1;

            // If we are just moving the mouse around, the index for this segment might be cached.
            if (IsMouseMove && CachedHotPointIndices.Match(ref segmentData, SelectedDeckIndex.HasValue ? SelectedDeckIndex.Value : -1))
            {
                leftHotpointIndex = CachedHotPointIndices.LeftIndex;
                middleHotpointIndex = CachedHotPointIndices.MiddleIndex;
                rightHotpointIndex = CachedHotPointIndices.RightIndex;
                return true;
            }

            // Any call that does not hit the cache discards the old entry, and a new entry is
            // stored only on the path that returns true.
            CachedHotPointIndices.Clear();

            // An empty segment has to be rejected here, because First() and Last() further down
            // would throw on it.
            if (segmentData.Product == null || segmentData.Count == 0)
                return false;

            // For a deck projection with no deck selected, the product's own data for this segment
            // index replaces the passed data. With a deck selected, two points or fewer cannot
            // give three distinct handles.
            if (segmentData.SegmentType == Projection_TypesEnum.Proj_DeckProjection)
            {
                if (!SelectedDeckIndex.HasValue)
                {
                    // Without a deck index, use the segment data held by the product
                    segmentData = segmentData.Product.GraphSegmentDataPoints[segmentData.SegmentIndex];
                }
                else if (segmentData.Count <= 2)
                {
                    return false;
                }
            }

            int leftDisplayedIndex = -1;
            int rightDisplayedIndex = -1;

            // The visible y range is in display units. For example, MinY 10, MaxY 50 and a factor
            // of 2 give 20..100. The x range defaults to 0..PlotRight.
            var yMin = segmentData.Product.MinY * segmentData.Product.YConversionFactor;
            var yMax = segmentData.Product.MaxY * segmentData.Product.YConversionFactor;
            var xMin = 0d;
            var xMax = PlotRight;
            // When the chart is zoomed, the zoomed y limits and the current axis x limits replace
            // the defaults. The right end is the last point with X strictly below xMax.
            if (IsZoomed)
            {
                yMin = segmentData.Product.ZoomedYVals.YMin * segmentData.Product.YConversionFactor;
                yMax = segmentData.Product.ZoomedYVals.YMax * segmentData.Product.YConversionFactor;
                xMin = Chart.AxisX.Min;
                xMax = Chart.AxisX.Max;

                var firstDataPoint = segmentData.FirstOrDefault(sd => sd.X >= xMin && sd.Y <= yMax && sd.Y >= yMin);
                leftDisplayedIndex = segmentData.IndexOf(firstDataPoint);
                var lastDataPoint = segmentData.LastOrDefault(sd => sd.X < xMax && sd.Y <= yMax && sd.Y >= yMin);
                rightDisplayedIndex = segmentData.IndexOf(lastDataPoint);
            }
            else
            {
                var firstDataPoint = segmentData.First();
                var lastDataPoint = segmentData.Last();

                // Formula and MatBal segments are bounded by the axis x limits. Other segments use
                // 0..PlotRight, and for those only the right-end test converts X through
                // XAxisDataToDouble.
                if (segmentData.SegmentType == Projection_TypesEnum.Proj_Formula ||
                    segmentData.SegmentType == Projection_TypesEnum.Proj_MatBal)
                {
                    xMin = Chart.AxisX.Min;
                    xMax = Chart.AxisX.Max;
                    firstDataPoint = segmentData.FirstOrDefault(sd => sd.X >= xMin && sd.Y <= yMax && sd.Y >= yMin);
                    lastDataPoint = segmentData.LastOrDefault(sd => sd.X <= xMax && sd.Y <= yMax && sd.Y >= yMin);
                }
                else
                {
                    firstDataPoint = segmentData.FirstOrDefault(sd => sd.X >= xMin && sd.Y <= yMax && sd.Y >= yMin);
                    lastDataPoint = segmentData.LastOrDefault(sd => XAxisDataToDouble(sd.X) <= xMax && sd.Y <= yMax && sd.Y >= yMin);
                }

                leftDisplayedIndex = segmentData.IndexOf(firstDataPoint);
                rightDisplayedIndex = segmentData.IndexOf(lastDataPoint);
            }

            // The middle candidate is the first point flagged IsMiddleIndex, or else Count / 2.
            // For example, 9 points give 4 and 10 points give 5.
            int middleIndex = segmentData.FindIndex(p => p.IsMiddleIndex);
            if (middleIndex < 0)
                middleIndex = segmentData.Count / 2;

            // Both visible ends must be found, with the right end strictly after the left.
            // Otherwise control falls through to the reset and returns false.
            if (leftDisplayedIndex > -1 && rightDisplayedIndex > -1 && rightDisplayedIndex > leftDisplayedIndex)
            {
                leftHotpointIndex = leftDisplayedIndex;
                rightHotpointIndex = rightDisplayedIndex;

                double bendXPos;

                // If InBendMode, the middle hotpoint is the index at the bend position, or else the midpoint between the right and left indexes
                if (InBendMode && segmentData.Product.GetBendXPos(out bendXPos))
                {
                    if (FindMiddleIndex(bendXPos, leftDisplayedIndex, rightDisplayedIndex, ref segmentData, out int newMiddleIndex))
                        middleHotpointIndex = newMiddleIndex;
                    else
                        middleHotpointIndex = (leftDisplayedIndex + rightDisplayedIndex) / 2;
                    drawMiddleHotpoint = true;
                }
                else if ((XAxisDataToDouble(segmentData[middleIndex].X) > PlotRight) ||
                    (XAxisDataToDouble(segmentData[middleIndex].X) < PlotLeft) ||
                    (segmentData[middleIndex].Y < yMin) || (segmentData[middleIndex].Y > yMax))
                {
                    middleHotpointIndex = (rightHotpointIndex + leftHotpointIndex) / 2;
                    drawMiddleHotpoint = true;
                }
                else
                {
                    middleHotpointIndex = middleIndex;
                    drawMiddleHotpoint = true;
                }

                // The midpoint can fall on an end. For example, left 4 and right 5 give middle 4,
                // so the left end moves to 3 unless it is already 0. At most one end is moved.
                if (rightHotpointIndex == middleHotpointIndex && rightHotpointIndex != segmentData.Count - 1)
                    rightHotpointIndex++;
                else if (leftHotpointIndex == middleHotpointIndex && leftHotpointIndex != 0)
                    leftHotpointIndex--;

                // Only three distinct indices are accepted. If the product answers the surrogate
                // query and supports surrogate handles, the ends widen to the segment's first and
                // last points and the middle is kept. If it does not answer, the ends widen and
                // the middle reverts to the stored candidate.
                if (leftHotpointIndex != middleHotpointIndex && leftHotpointIndex != rightHotpointIndex && middleHotpointIndex != rightHotpointIndex)
                {
                    if (segmentData.Product.SegmentSupportsSurrogateHandles(segmentData.SegmentIndex, out bool supportSurrogateHandles))
                    {
                        if (supportSurrogateHandles)
                        {
                            leftHotpointIndex = 0;
                            rightHotpointIndex = segmentData.Count - 1;
                        }
                    }
                    else
                    {
                        leftHotpointIndex = 0;
                        rightHotpointIndex = segmentData.Count - 1;
                        middleHotpointIndex = middleIndex;
                    }

                    // Only the indices returned with true are cached, after any widening.
                    CachedHotPointIndices = new HotPointIndices(GraphManager.CurrentCaseId, segmentData.Product.ProductId, segmentData.SegmentIndex,
                        SelectedDeckIndex.HasValue ? SelectedDeckIndex.Value : -1,
                        leftHotpointIndex, middleHotpointIndex, rightHotpointIndex, segmentData.Count);

                    return true;
                }
            }

            // The outputs may have been partly assigned before the distinctness test failed, so
            // they are reset to the failure values.
            leftHotpointIndex = -1;
            rightHotpointIndex = -1;
            middleHotpointIndex = -1;

            return false;
        }
     
        /// <summary>
        /// Runs for each rendered symbol but acts only on the first and last index of the series
        /// data, and each of those calls draws the whole chosen symbol list. The list is chosen by
        /// comparing the series name with the product's projection, monthly history and daily
        /// history names, and each list is gated by the product's show flag. A series that matches
        /// none of these names draws at its own points.
        /// </summary>
        private void DrawSymbols(Series renderSeries, RenderSymbolEventArgs e)
        {
            var data = renderSeries.ItemsSource as SeriesData;
            if (data == null)
                return;
            if (e.Index != 0 && e.Index != data.Count - 1)
                return;

            var axis = renderSeries.AxisY as YAxisProduct;
            if (axis == null || axis.Product == null)
                return;

            bool semiQuarterlyTimePeriod = false;

            if (renderSeries.SeriesName == axis.Product.GetProductSeriesName(SegmentDataType.Projections))
            {
                if (!axis.Product.ShowProjectionSymbols)
                    return;
                // Projection symbols come only from segment 0, so a product with several
                // projection segments gets one set of symbols.
                if (!(data is GraphSegmentData segmentData) || segmentData.SegmentIndex > 0)
                    return;

                data = axis.Product.ProjectionSymbolPoints;
            }
            else if (renderSeries.SeriesName == axis.Product.GetProductSeriesName(SegmentDataType.MonthlyHistory))
            {
                if (!axis.Product.ShowHistorySymbols)
                    return;

                data = axis.Product.HistorySymbolPoints;
            }
            else if (renderSeries.SeriesName == axis.Product.GetProductSeriesName(SegmentDataType.DailyHistory))
            {
                if (!axis.Product.ShowDailySymbols)
                    return;

                data = axis.Product.DailySymbolPoints;
                // Daily history asks the product for its semi-quarterly symbol variant.
                semiQuarterlyTimePeriod = true;
            }

            if (data == null)
                return;

            foreach (SegmentDataPoint dataPoint in data)
            {
                // Each symbol is drawn offset by +5,+5 from the mapped screen point, and points
                // off the plot area are skipped.
                Point p = DataToPoint(dataPoint.GetPoint(), axis);

                if (PointIsOffPlotArea(p))
                    continue;

                int symbolId = axis.Product.GetProductSymbol(semiQuarterlyTimePeriod);
                DrawProductSymbol(e.Engine, symbolId, axis.Product.GetYAxisColor(IsPrintGraph, false), p.X + 5, p.Y + 5);
            }
        }

        /// <summary>
        /// A pivot point is a strict local extremum, so a flat step is not one. For example, Y
        /// values 3,1,4 make index 1 a pivot, while 3,3,4 do not. The end checks come first so the
        /// neighbour reads stay in range.
        /// </summary>
        private bool IsPivotPoint(SeriesData data, int index)
        {
            // The first and last points always count as pivot points
            if (index <= 0)
                return true;
            if (index >= data.Count - 1)
                return true;

            // A pivot point is greater or less than the datum preceding it *and* the datum after it
            var previousVal = data[index - 1].Y;
            var thisVal = data[index].Y;
            var nextVal = data[index + 1].Y;

            return previousVal > thisVal && nextVal > thisVal || previousVal < thisVal && nextVal < thisVal;
        }

        /// <summary>
        /// The mid point comes from GetSeriesMidPoint with true, while reference lines pass false.
        /// The first series supplies the stroke color for the handle.
        /// </summary>
        private void DrawSelectedSeriesMidHotPoint(IRenderEngine e, List<Series> seriesList)
        {
            if (SavingImage || IsReadOnly || InWalkMode)
                return;

            // Throw out a null or empty seriesList
            if (seriesList == null || !seriesList.Any())
                return;

            // Find the middle point
            var midPoint = GetSeriesMidPoint(seriesList, true);
            if (!midPoint.HasValue)
                return;

            Series first = seriesList.First();
            if (InBendMode)
            {
                // In bend mode, draw a bend symbol instead of the hot point
                if (SelectedSegment.SegmentType == Projection_TypesEnum.Proj_SEDM)
                    DrawStyledText(e, "n", midPoint.Value.X - 8, midPoint.Value.Y - 16, fontStyle: FontStyles.Italic, fontSize: BetaBendHotPointFontSize,
                        fontFamily: HotPointBetaSymbolFont, textColor: first.Style.Stroke);
                else
                    DrawStyledText(e, "𝑏", midPoint.Value.X - 5, midPoint.Value.Y - 18, fontSize: BetaBendHotPointFontSize, fontFamily: HotPointBetaSymbolFont,
                        textColor: first.Style.Stroke);
            }
            else
            {
                // Otherwise, draw a regular mid point
                DrawSeriesHotPoint(e, first, midPoint.Value);
            }
        }

        /// <summary>
        /// The passed hotPoint is used only for the off-plot check; the handle is drawn at the mid
        /// point computed from _selectedReferenceLine.
        /// </summary>
        private void DrawSelectedReferenceLineMidHotPoint(IRenderEngine e, Point hotPoint)
        {
            if (!ReferenceLineIsSelected || SavingImage || IsReadOnly || PointIsOffPlotArea(hotPoint))
                return;

            // Find the middle point
            var midPoint = GetSeriesMidPoint(new List<Series>() { _selectedReferenceLine }, false);
            if (!midPoint.HasValue)
                return;

            DrawSeriesHotPoint(e, _selectedReferenceLine, midPoint.Value);
        }

        /// <summary>
        /// A surrogate handle is a hollow square of side 2 × SurrogateHalfWidthHeight with a
        /// 2-pixel outline drawn in the engine's current stroke. A regular handle is a filled 10×10
        /// square centred on the point, drawn with zero stroke thickness in the series stroke
        /// brush.
        /// </summary>
        private void DrawSeriesHotPoint(IRenderEngine e, Series series, Point hotPoint, bool isSurrogate = false)
        {
            if (series == null || series.Style == null)
                return;
            if (PointIsOffPlotArea(hotPoint))
                return;
            if (InWalkMode)
                return;
            
            Brush brush = series.Style.Stroke;
            if (isSurrogate)
            {
                e.SetStrokeThickness(2);
                e.SetFill(Brushes.Transparent);

                // The corners go clockwise in screen coordinates: top-left, top-right,
                // bottom-right, bottom-left.
                double[] xAry = new double[4];
                double[] yAry = new double[4];
                xAry[0] = hotPoint.X - SurrogateHalfWidthHeight;
                yAry[0] = hotPoint.Y - SurrogateHalfWidthHeight;
                xAry[1] = hotPoint.X + SurrogateHalfWidthHeight;
                yAry[1] = hotPoint.Y - SurrogateHalfWidthHeight;
                xAry[2] = hotPoint.X + SurrogateHalfWidthHeight;
                yAry[2] = hotPoint.Y + SurrogateHalfWidthHeight;
                xAry[3] = hotPoint.X - SurrogateHalfWidthHeight;
                yAry[3] = hotPoint.Y + SurrogateHalfWidthHeight;
                e.DrawPolygon(xAry, yAry);
            }
            else
            {
                e.SetStrokeThickness(0);
                e.SetFill(brush);

                e.DrawRect(hotPoint.X - 5, hotPoint.Y - 5, 10, 10);
            }
        }

        /// <summary>
        /// Any argument left null falls back to DefaultFont, DefaultFontSize, normal weight and
        /// style, and a black fill. The font and fill stay set on the engine for whatever is drawn
        /// after this call.
        /// </summary>
        public void DrawStyledText(IRenderEngine e, string text, double x, double y, System.Windows.Media.FontFamily fontFamily = null, double? fontSize = null,
            FontWeight? fontWeight = null, FontStyle? fontStyle = null, System.Windows.Media.Brush textColor = null)
        {
            // If any of the values are not specified, use the defaults
            var font = new C1.WPF.Chart.XamlFont()
            {
                FontFamily = fontFamily ?? DefaultFont,
                FontSize = fontSize ?? DefaultFontSize,
                FontWeight = fontWeight ?? FontWeights.Normal,
                FontStyle = fontStyle ?? FontStyles.Normal
            };
            e.SetFont(font);
            e.SetFill(textColor ?? Brushes.Black);
            e.DrawString(text, new LogicalPoint(x, y));
        }

        /// <summary>
        /// Uses the same defaults as DrawStyledText, so a measurement with the same arguments
        /// matches what that method draws. The font remains set on the engine afterwards.
        /// </summary>
        public LogicalSize MeasureStyledText(IRenderEngine e, string text, System.Windows.Media.FontFamily fontFamily = null, double? fontSize = null,
           FontWeight? fontWeight = null, FontStyle? fontStyle = null)
        {
            // If any of the values are not specified, use the defaults
            var font = new C1.WPF.Chart.XamlFont()
            {
                FontFamily = fontFamily ?? DefaultFont,
                FontSize = fontSize ?? DefaultFontSize,
                FontWeight = fontWeight ?? FontWeights.Normal,
                FontStyle = fontStyle ?? FontStyles.Normal
            };
            e.SetFont(font);
            
            return e.MeasureString(text);
        }

        private void DrawBoldText(IRenderEngine e, string text, double x, double y)
        {
            DrawStyledText(e, text, x, y, fontWeight: FontWeights.Bold);
        }

        /// <summary>
        /// Draws only in dynamic edit mode on an editable chart that has a selected product with
        /// edit data. Cull mode draws 1-pixel dashed lines (8 on, 8 off) through the points in
        /// order, with a label at each point. Multi-point mode draws a 30-pixel cross with its
        /// label centred below. In neither mode, only the font gets set.
        /// </summary>
        private void DrawDynamicDataPoints(RenderEventArgs e)
        {
            if (SavingImage || IsReadOnly || !InDynamicEditMode || SelectedProduct == null || !SelectedProduct.DynamicEditData.Any())
                return;
            var axis = GetSegmentAxis(SelectedProduct);
            if (axis == null)
                return;

            e.Engine.SetFont(new C1.WPF.Chart.XamlFont() { FontFamily = DefaultFont, FontSize = DynamicEditFontSize });
            if (IsCullDataMode)
            {
                e.Engine.SetStroke(CullDataBrush);
                e.Engine.SetFill(CullDataBrush);
                e.Engine.SetStrokeThickness(1);
                e.Engine.SetStrokePattern(new[] { 8d, 8d });
            }
            else if (IsMultiPointMode)
            {
                e.Engine.SetStroke(MultiPointBrush);
                e.Engine.SetFill(MultiPointBrush);
                e.Engine.SetStrokeThickness(MultiPointLineThickness);
            }
            Point? priorPoint = null;
            for (int i = 0; i < SelectedProduct.DynamicEditData.Count; i++)
            {
                Point p = DataToPoint(SelectedProduct.DynamicEditData[i].GetPoint(), axis);
                if (PointIsOffPlotArea(p))
                    continue;

                // The labels are 1-based, so the first edit point shows "1".
                var s = (i + 1).ToString();
                if (IsCullDataMode)
                {
                    // Write the data index next to each point and draw lines between the points
                    e.Engine.DrawString(s, new LogicalPoint(p.X, p.Y));
                    if (priorPoint.HasValue)
                        e.Engine.DrawLine(priorPoint.Value.X, priorPoint.Value.Y, p.X, p.Y);
                    // An off-plot point is skipped without resetting priorPoint, so the next
                    // visible point joins to the last visible one.
                    priorPoint = p;
                }
                else if (IsMultiPointMode)
                {
                    var x1 = p.X - 15;
                    var x2 = x1 + 30;
                    var y1 = p.Y;
                    var y2 = y1;
                    e.Engine.DrawLine(x1, y1, x2, y2);
                    x1 = x2 = p.X;
                    y1 = p.Y - 15;
                    y2 = y1 + 30;
                    e.Engine.DrawLine(x1, y1, x2, y2);

                    // x1 and x2 now equal p.X, so shifting by half the text width centres the
                    // label. Its top sits at p.Y + 15 + 8, below the cross.
                    var textSize = e.Engine.MeasureString(s);
                    x1 -= (textSize.Width / 2);
                    y1 = y2 + 8;
                    e.Engine.DrawString(s, new LogicalPoint(x1, y1));
                }
            }

            // Draws a rubber band for the point being placed next: label Count + 1 at
            // _interactionPoint, with a line from the last visible edit point. It is skipped when
            // no edit point was visible.
            if (IsCullDataMode && _interactionPoint.HasValue && priorPoint.HasValue)
            {
                var s = (SelectedProduct.DynamicEditData.Count + 1).ToString();
                e.Engine.DrawString(s, new LogicalPoint(_interactionPoint.Value.X, _interactionPoint.Value.Y));
                if (priorPoint.HasValue)
                    e.Engine.DrawLine(priorPoint.Value.X, priorPoint.Value.Y, _interactionPoint.Value.X, _interactionPoint.Value.Y);
            }
        }

        /// <summary>
        /// A null Cursor on a WPF element falls back to the inherited cursor.
        /// </summary>
        private void ResetCursor()
        {
            if (InDynamicEditMode)
                Chart.Cursor = Cursors.Cross;
            else
                Chart.Cursor = null;
        }

        /// <summary>
        /// The timer's Tag carries the series to fade, and anything else stops the timer. Each tick
        /// lowers alpha by 25. For example, 255 goes to 230, 205 … 30, then 5, which is 15 or less,
        /// so alpha becomes 0 and the timer stops. That final tick still repaints the series at
        /// alpha 0.
        /// </summary>
        private void OnGhostSeriesTimerTick(object sender, EventArgs e)
        {
            if (!(_ghostSeriesTimer.Tag is List<Series> series))
            {
                _ghostSeriesTimer.Stop();
                return;
            }

            var alpha = _ghostSeriesColor.A - 25;
            if (alpha <= 15)
            {
                _ghostSeriesColor.A = 0;
                _ghostSeriesTimer.Stop();
                _ghostSeriesTimer.Tag = null;
            }
            else
            {
                _ghostSeriesColor.A = (byte)alpha;
            }
            foreach (var s in series)
            {
                // A new brush is built per series from the mutated color field on every tick, so
                // all ghost series fade together.
                s.Style.Stroke = new SolidColorBrush(_ghostSeriesColor);
            }

            Refresh(false);
        }

        /// <summary>
        /// Replaces all four title lists, dropping any title with a location outside the four
        /// cases. The header and footer heights are recomputed before UpdatePlotMargin and Refresh
        /// run.
        /// </summary>
        public void UpdateTitles(IEnumerable<(string title, GraphTitleLocation location)> titles)
        {
            TopLeftTitles.Clear();
            TopRightTitles.Clear();
            BottomLeftTitles.Clear();
            BottomRightTitles.Clear();

            foreach ((var title, var location) in titles)
            {
                switch (location)
                {
                    case GraphTitleLocation.TopLeft:
                        TopLeftTitles.Add(title);
                        break;
                    case GraphTitleLocation.TopRight:
                        TopRightTitles.Add(title);
                        break;
                    case GraphTitleLocation.BottomLeft:
                        BottomLeftTitles.Add(title);
                        break;
                    case GraphTitleLocation.BottomRight:
                        BottomRightTitles.Add(title);
                        break;
                }
            }

            SetXAxisTitle();
            UpdateHeaderFooterDimensions();
            UpdatePlotMargin();
            Refresh(false);
        }

        /// <summary>
        /// Clearing the cached brushes makes the next getter call look the theme resource up again.
        /// The batch foreground brush is left as it is.
        /// </summary>
        public void OnThemeChanged()
        {
            _borderBrush = null;
            _backgroundBrush = null;
            _foregroundBrush = null;
            Refresh(false);
        }

        /// <summary>
        /// A saved image always gets a white band. A missing resource yields transparent and is not
        /// cached, so it is looked up again on each call.
        /// </summary>
        private Brush GetTitlesBackgroundBrush(double top, double height)
        {
            if (SavingImage)
                return Brushes.White;

            if (_backgroundBrush == null)
                _backgroundBrush = Chart.TryFindResource("MainInputBackgroundBrush") as Brush;
            if (_backgroundBrush == null)
                return Brushes.Transparent;

            // Under Direct2D a linear gradient gets absolute vertical end points spanning
            // top..top+height, so it covers only the band. A frozen brush cannot be changed, so it
            // is cloned, and the clone is cached and reused on later calls.
            if (Chart.RenderMode == RenderMode.Direct2D && _backgroundBrush is LinearGradientBrush brush)
            {
                if (brush.IsFrozen)
                    brush = brush.Clone();
                brush.StartPoint = new Point(0, top);
                brush.EndPoint = new Point(0, top + height);
                _backgroundBrush = brush;
            }

            return _backgroundBrush;
        }

        /// <summary>
        /// Saved images use ImageBorderBrush. Otherwise the result is the cached theme resource,
        /// which stays null, and is looked up again, while the resource is missing.
        /// </summary>
        public Brush TitlesBorderBrush
        {
            get
            {
                if (SavingImage)
                    return ImageBorderBrush;

                if (_borderBrush == null)
                    _borderBrush = Chart.TryFindResource("MainControlBorderBrush") as Brush;
                return _borderBrush;
            }
        }

        /// <summary>
        /// Saved images use the fixed batch brush, and on-screen drawing uses the cached theme
        /// resource.
        /// </summary>
        public Brush TitlesForegroundBrush
        {
            get
            {
                if (SavingImage)
                    return BatchTitlesForegroundBrush;

                if (_foregroundBrush == null)
                    _foregroundBrush = Chart.TryFindResource("MainFontForegroundBrush") as Brush;
                return _foregroundBrush;
            }
        }

        public Brush BatchTitlesForegroundBrush
        {
            get
            {
                if (_batchTitlesForegroundBrush == null)
                    _batchTitlesForegroundBrush = Brushes.Black;
                return _batchTitlesForegroundBrush;
            }
        }

        /// <summary>
        /// Both heights are set only by UpdateHeaderFooterDimensions and are 0 when their band has
        /// no titles.
        /// </summary>
        public double HeaderHeight { get; private set; }
        public double FooterHeight { get; private set; }

        /// <summary>
        /// The row height comes from measuring "W" in the titles typeface. The extra bottom padding
        /// adds 3 above size 10 and 1 above size 8. Each band is top margin + padding + rows × row
        /// height, where rows is the larger of the left and right counts. For example, margins 4/2,
        /// size 12, row height 16 and 3 rows give 4 + 5 + 48 = 57.
        /// </summary>
        private void UpdateHeaderFooterDimensions()
        {
            UpdateCurrentFontSize();
            var sz = GetTextWidthHeight("W", DefaultTitlesTypeface, CurrentTitlesFontSize);
            var extraBottomRow = TitlesMargin.Bottom;
            if (CurrentTitlesFontSize > 10)
                extraBottomRow += 3;
            else if (CurrentTitlesFontSize > 8)
                extraBottomRow += 1;

            var numLines = TopLeftTitles.Count;
            if (TopRightTitles.Count > numLines) numLines = TopRightTitles.Count;
            HeaderHeight = numLines > 0 ? TitlesMargin.Top + extraBottomRow + numLines * sz.Height : 0;

            numLines = BottomLeftTitles.Count;
            if (BottomRightTitles.Count > numLines) numLines = BottomRightTitles.Count;
            FooterHeight = numLines > 0 ? TitlesMargin.Top + extraBottomRow + numLines * sz.Height : 0;
        }

        /// <summary>
        /// Nothing is drawn below 40 pixels of width. The right titles are placed using the
        /// rightmost edge of the left titles. If the widest left title plus the widest right title
        /// exceeds the width, all right titles are dropped.
        /// </summary>
        private void DrawHeader(RenderEventArgs e)
        {
            if (e.Width < 40)
                return;

            var leftTitles = GetLeftTitles(TopLeftTitles);
            var leftMargin = leftTitles.Any() ? leftTitles.Max(t => t.rect.Right) : 0;
            var rightTitles = GetRightTitles(TopRightTitles, leftMargin, e.Width);

            // Save some time -- don't draw the header if there's nothing to draw in it
            if (!leftTitles.Any() && !rightTitles.Any())
                return;

            // Kick out the right titles if they would wrap into the right edge of the left titles
            var widthLeftTitles = GetTitlesWidth(leftTitles);
            var widthRightTitles = GetTitlesWidth(rightTitles);
            if (widthLeftTitles + widthRightTitles > e.Width)
                rightTitles.Clear();

            // The header band runs from 0 to HeaderHeight, with its border line along the bottom
            // edge.
            DrawBackground(e, 0, 0, e.Width, HeaderHeight, false);

            e.Engine.SetFont(new C1.WPF.Chart.XamlFont() { FontFamily = DefaultTitlesFont, FontSize = CurrentTitlesFontSize });
            e.Engine.SetFill(TitlesForegroundBrush);
            foreach (var l in leftTitles)
                e.Engine.DrawString(l.title, new LogicalPoint(l.rect.X, l.rect.Y));
            foreach (var r in rightTitles)
                e.Engine.DrawString(r.title, new LogicalPoint(r.rect.X, r.rect.Y));
        }

        private void DrawFooter(RenderEventArgs e)
        {
            if (e.Width < 40)
                return;

            var leftMargin = 0d;
            var leftTitles = GetLeftTitles(BottomLeftTitles);
            if (leftTitles.Any())
                leftMargin = leftTitles.Max(t => t.rect.Right);
            var rightTitles = GetRightTitles(BottomRightTitles, leftMargin, e.Width);
            if (!leftTitles.Any() && !rightTitles.Any())
                return;

            // The footer band sits at the bottom of the surface, title rectangles are offset by
            // the band top, and the border line runs along the top edge.
            var top = e.Height - FooterHeight;
            DrawBackground(e, 0, top, e.Width, FooterHeight, true);

            // Kick out the right titles if they would wrap into the right edge of the left titles
            var widthLeftTitles = GetTitlesWidth(leftTitles);
            var widthRightTitles = GetTitlesWidth(rightTitles);
            if (widthLeftTitles + widthRightTitles > e.Width)
                rightTitles.Clear();

            e.Engine.SetFont(new C1.WPF.Chart.XamlFont() { FontFamily = DefaultTitlesFont, FontSize = CurrentTitlesFontSize });
            e.Engine.SetFill(TitlesForegroundBrush);
            foreach (var l in leftTitles)
            {
                var pt = new LogicalPoint(l.rect.X, l.rect.Y + top);
                e.Engine.DrawString(l.title, pt);
            }
            foreach (var r in rightTitles)
            {
                var pt = new LogicalPoint(r.rect.X, r.rect.Y + top);
                e.Engine.DrawString(r.title, pt);
            }
        }

        /// <summary>
        /// Returns the width of the widest title, not the sum of their widths, and 0 for an empty
        /// list.
        /// </summary>
        private double GetTitlesWidth(List<(string title, Rect rect)> titles)
        {
            var width = 0d;
            foreach (var t in titles)
                if (t.rect.Width > width) width = t.rect.Width;
            return width;
        }

        /// <summary>
        /// Fills a rectangle inset by one pixel on each side with no outline, then draws a
        /// 0.25-thick line along the top or bottom edge. The line ends at x = width, which is the
        /// full band when left is 0.
        /// </summary>
        private void DrawBackground(RenderEventArgs e, double left, double top, double width, double height, bool borderOnTop)
        {
            e.Engine.SetFill(GetTitlesBackgroundBrush(top, height));
            e.Engine.SetStroke(TitlesBorderBrush);
            e.Engine.SetStrokeThickness(0);
            e.Engine.DrawRect(left + 1, top + 1, width - 2, height - 2);
            e.Engine.SetStrokeThickness(0.25);
            var y = borderOnTop ? top : top + height;
            e.Engine.DrawLine(left, y, width, y);
        }
    }
    #endregion FlexChartControl Class
}
