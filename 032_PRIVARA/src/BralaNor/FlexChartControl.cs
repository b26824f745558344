/*
 * Handles mouse input on the chart, draws vertical markers and shaded bands, and manages note
 * annotations and the watermark. A left press runs the handlers in a fixed priority order, and a
 * handler may record the started action in _mouseActionData. Later moves read the Is…Action flags
 * to continue that drag, and the left release finishes it, then clears the action, resets the
 * cursor and releases capture. Markers and bands are added as named scatter series, and their
 * label boxes are worked out and de-overlapped during each render pass. Notes are templated
 * annotations in NotesLayer, tracked through their view models in _notesList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using C1.Chart;
using C1.Chart.Annotation;
using C1.WPF.Chart;
using PRIVARA.Graphics;
using PRIVARA.ViewModels.CaseList;

namespace BralaNor
{
    public partial class FlexChartControl
    {
        /// <summary>
        /// Tries each hit handler in turn, and the first one that returns true takes the press.
        /// Without the primary qualifier, only axis interaction is possible. The result tells the
        /// caller whether the press was used.
        /// </summary>
        private bool OnGraphMouseDown(Point mouseDownPoint, bool isDoubleClick)
        {
            if (!PrimaryQualifierSelected)
            {
                return HandleMouseDownOnAxis(mouseDownPoint, isDoubleClick);
            }

            // The previous action is dropped before any handler can record a new one. In
            // multi-point or cull mode this happens before returning false, so no drag can carry
            // over from an earlier press.
            _mouseActionData = null;
            if (IsMultiPointMode || IsCullDataMode)
            {
                return false;
            }

            // Stored before the handlers run, because the segment-edit drag in OnGraphMouseMove
            // measures its dead zone from this point through WithinTolerance.
            MouseDownPoint = mouseDownPoint;
            // A double-click that the dynamic interaction accepts completes that interaction at
            // once and goes no further down the chain.
            if (isDoubleClick && HandleDynamicInteraction(mouseDownPoint))
            {
                CompleteDynamicInteraction();
                return true;
            }

            if (HandleMouseDownOnHotPoint(mouseDownPoint, isDoubleClick))
            {
                return true;
            }
            if (HandleMouseDownOnDMinMarker(mouseDownPoint))
            {
                return true;
            }
            if (HandleMouseDownOnAxis(mouseDownPoint, isDoubleClick))
            {
                return true;
            }
            if (HandleMouseDownOnWalkPoint(mouseDownPoint, isDoubleClick))
            {
                return true;
            }
            if (HandleMouseDownOnTitles(mouseDownPoint, isDoubleClick))
            {
                return true;
            }
            // A double-click that nothing above took ends here, so the handlers below only ever
            // see single clicks.
            if (isDoubleClick)
            {
                return false;
            }
            if (HandleMouseDownOnSelectedReferenceLineHotPoint(mouseDownPoint))
            {
                return true;
            }
            // With no reference line selected, segments are hit-tested before case segments.
            if (_selectedReferenceLine == null && HandleMouseDownOnSegment(mouseDownPoint))
            {
                return true;
            }
            if (HandleMouseDownOnCaseSegment(mouseDownPoint))
            {
                return true;
            }

            // The order of the last two tests depends on the selection. With a reference line
            // selected, a press on a reference line wins over a segment; otherwise segments come
            // first.
            if (_selectedReferenceLine == null)
            {
                if (HandleMouseDownOnSegment(mouseDownPoint))
                {
                    return true;
                }
                if (HandleMouseDownOnReferenceLine(mouseDownPoint))
                {
                    return true;
                }
            }
            else
            {
                if (HandleMouseDownOnReferenceLine(mouseDownPoint))
                {
                    return true;
                }
                if (HandleMouseDownOnSegment(mouseDownPoint))
                {
                    return true;
                }
            }

            // Shaded bands are tested last, so any other element drawn over a band takes the press
            // first.
            return HandleMouseDownOnShadedMarkers(mouseDownPoint);
        }

        /// <summary>
        /// Works in two ways. With no button down it gives hover feedback only, through the cursor
        /// and the tooltip. With a button down it continues whatever drag the press recorded. It
        /// returns true when the hover or drag was used.
        /// </summary>
        public bool OnGraphMouseMove(MouseEventArgs e, Point mousePoint)
        {
            try
            {
                // Reads the live device state from Mouse rather than from e, so the branch
                // reflects the buttons as they are now.
                if (Mouse.LeftButton != MouseButtonState.Pressed && Mouse.RightButton != MouseButtonState.Pressed)
                {
                    if (HandleMouseOverAnnotation(e))
                    {
                        return true;
                    }

                    if (PrimaryQualifierSelected)
                    {
                        if (MouseIsOnDMinMarker(mousePoint) != null)
                        {
                            // The raised hit-test offset applies only during this one refresh and
                            // is set back to -1 right after it, so later hit tests use the normal
                            // offset.
                            HotPointHitTestYOffsetOverride = 17.5;
                            // The extended DMin handle is shown only when the pointer is on the
                            // DMin marker and also on a hot point of the selected series.
                            GraphManager.ShowDMinExtendedHandle = MouseIsOnSelectedSeriesHotPoint(mousePoint) != null;
                            Refresh(false);
                            HotPointHitTestYOffsetOverride = -1d;
                            Chart.Cursor = Cursors.Hand;
                            return true;
                        }

                        // After the pointer leaves the marker, a handle drawn earlier is hidden
                        // with one more refresh, and the drawn flag is then cleared so this runs
                        // only once.
                        if (GraphManager.DMinExtendedHandleDrawn)
                        {
                            GraphManager.ShowDMinExtendedHandle = false;
                            Refresh(false);
                            GraphManager.DMinExtendedHandleDrawn = false;
                        }

                        if (MouseIsOnSelectedSeriesHotPoint(mousePoint) != null)
                        {
                            Chart.Cursor = Cursors.Hand;
                            return true;
                        }
                    }

                    if (MouseIsOnAxis(mousePoint) != null)
                    {
                        Chart.Cursor = Cursors.Hand;
                        return true;
                    }

                    if (MouseIsOnWalkPoint(mousePoint) != null)
                    {
                        Chart.Cursor = Cursors.Hand;
                        return true;
                    }

                    if (ReferenceLineIsSelected && MouseIsOnSeriesHotPoint(mousePoint, _selectedReferenceLine) != default)
                    {
                        Chart.Cursor = Cursors.Hand;
                        return true;
                    }

                    // The first band that contains the pointer wins. The hand cursor is shown even
                    // when the band has no description, and the tooltip is changed only when it
                    // has one.
                    foreach (ShadedMarkerData shaded in ShadedMarkers)
                    {
                        if (shaded.PointIsInBounds(mousePoint))
                        {
                            if (shaded.HasDescription)
                            {
                                ChartToolTip = shaded.Description;
                            }
                            Chart.Cursor = Cursors.Hand;
                            return true;
                        }
                    }

                    if (HandleMouseOverSymbol(mousePoint))
                    {
                        return true;
                    }

                    // A dynamic interaction that reacts to the move only triggers a refresh and
                    // does not end the hover chain, so the tooltip checks below still run.
                    if (HandleDynamicInteractionOnMouseMove(mousePoint))
                    {
                        Refresh(false);
                    }

                    // For normalized-curve cases, hovering another case's segment of a product
                    // shows that case's name and ID, for example "Name" on one line and "Case ID:
                    // 42" on the next. Products that are null, the current case and cases with an
                    // empty name are skipped, and the search goes on.
                    if (GraphManager.CurrentCaseData.IsNormalizedCurveCase && AxisProducts != null && AxisProducts.Count > 0)
                    {
                        foreach (YAxisProduct axisProduct in AxisProducts)
                        {
                            if (axisProduct.Product == null)
                            {
                                continue;
                            }

                            double distance;
                            CaseSeriesData caseSeries = MouseIsOnProductCaseSegment(mousePoint, axisProduct.Product, out distance);
                            if (caseSeries != null && caseSeries.CaseId != GraphManager.CurrentCaseId)
                            {
                                int caseId = caseSeries.CaseId;
                                string caseName = CaseListDataUtilities.Instance.GetCaseName(caseId);
                                if (!string.IsNullOrEmpty(caseName))
                                {
                                    ChartToolTip = caseName + Environment.NewLine + "Case ID: " + caseId.ToString();
                                    return true;
                                }
                            }
                        }
                    }

                    // Nothing was hit, so the cursor and tooltip go back to their defaults and the
                    // move is reported as not handled.
                    ResetCursor();
                    ClearToolTip();
                    return false;
                }

                // From here a button is down. While zoomed, an axis drag takes the move without
                // scrolling.
                if (IsAxisDragAction)
                {
                    if (IsZoomed)
                    {
                        return true;
                    }
                    if (_mouseActionData.IsXAxis)
                    {
                        Chart.Cursor = Cursors.SizeWE;
                        OnXAxisScroll(mousePoint);
                        return true;
                    }
                    if (_mouseActionData.IsYAxis)
                    {
                        Chart.Cursor = Cursors.SizeNS;
                        OnYAxisScroll(mousePoint);
                        return true;
                    }
                }

                // DMin, walk-point, reference-line and segment drags only go on while the primary
                // qualifier is selected.
                if (PrimaryQualifierSelected)
                {
                    if (IsDminDragAction)
                    {
                        Chart.Cursor = GraphManager.MoveObjectCursor;
                        OnDminMarkerMouseAction(mousePoint, MouseActionPosition.DminMouseDrag);
                        return true;
                    }
                    if (IsWalkPointDragAction)
                    {
                        Chart.Cursor = GraphManager.MoveObjectCursor;
                        OnWalkPointMouseAction(mousePoint, MouseActionPosition.WalkPointMouseDrag);
                        return true;
                    }
                    if (IsReferenceLineEditAction)
                    {
                        return OnSegmentMouseAction(mousePoint, MouseActionPosition.SegmentMouseDrag, true);
                    }
                    if (IsSegmentEditAction)
                    {
                        // Moves that stay within a few pixels of the press are taken but ignored,
                        // so a plain click on a segment does not turn into an edit.
                        if (WithinTolerance(MouseDownPoint, mousePoint))
                        {
                            return true;
                        }
                        return OnSegmentMouseAction(mousePoint, MouseActionPosition.SegmentMouseDrag, false);
                    }
                }

                // An annotation drag moves the note but still reports the move as not handled.
                if (IsAnnotationDragAction)
                {
                    DragAnnotation(mousePoint);
                }
                return false;
            }
            finally
            {
                // Runs on every return path. The wheel anchor is dropped once the pointer is more
                // than 20 px from it on either axis. From a wheel point of (100,100), a move to
                // (100,121) clears it, while a move to (115,115) keeps it.
                if (MouseWheelPoint.HasValue)
                {
                    int tolerance = 20;
                    Point wheelPoint = MouseWheelPoint.Value;
                    if (Math.Abs(wheelPoint.X - mousePoint.X) > tolerance || Math.Abs(wheelPoint.Y - mousePoint.Y) > tolerance)
                    {
                        MouseWheelPoint = null;
                        MouseWheelDataPoint = null;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the two points are close enough to count as no drag. A press point
        /// with X or Y at or below 0 is always treated as within tolerance. The limits are strict:
        /// from a press at (50,50), (52,51) is within, but (53,50) is not.
        /// </summary>
        private bool WithinTolerance(Point mouseDownPoint, Point mousePoint)
        {
            if (mouseDownPoint.X <= 0d || mouseDownPoint.Y <= 0d)
            {
                return true;
            }

            int xTolerance = 3;
            int yTolerance = 2;
            double xDistance = Math.Abs(mouseDownPoint.X - mousePoint.X);
            double yDistance = Math.Abs(mouseDownPoint.Y - mousePoint.Y);
            return xDistance < xTolerance && yDistance < yTolerance;
        }

        /// <summary>
        /// With no drag action active, the release only goes to the dynamic interaction, and the
        /// cleanup at the end is skipped. Otherwise the active action is finished first, then the
        /// shared state is cleared.
        /// </summary>
        public bool OnGraphMouseUp(MouseButtonEventArgs e)
        {
            if (!IsSegmentEditAction && !IsAxisDragAction && !IsAnnotationDragAction && !IsWalkPointDragAction && !IsDminDragAction)
            {
                return HandleDynamicInteraction(e.GetPosition(Chart));
            }

            // Reference-line edits are also finished here. Any exception from the final segment
            // step is swallowed, so the cleanup below still runs.
            if ((IsSegmentEditAction || IsReferenceLineEditAction) && PrimaryQualifierSelected)
            {
                try
                {
                    Point mouseUpPoint = e.GetPosition(Chart);
                    OnSegmentMouseAction(mouseUpPoint, MouseActionPosition.SegmentMouseUp, IsReferenceLineEditAction);
                }
                catch
                {
                }
            }
            else if (IsAnnotationDragAction)
            {
                // Note changes are saved only when the drag actually started, so a press and
                // release without movement saves nothing.
                if (_mouseActionData != null && _mouseActionData.AnnotationEditor != null && _mouseActionData.ActionStarted)
                {
                    _mouseActionData.AnnotationEditor.ViewModel.SaveNoteChanges();
                }
            }
            else if (IsAxisDragAction)
            {
                if (_mouseActionData != null && MouseInteraction != null)
                {
                    Point mouseUpPoint = e.GetPosition(Chart);
                    // The action starts as an X-axis release that carries the release point. For
                    // the Y axis it is replaced by a Y-axis release with no coordinates. If
                    // neither axis is flagged, the method returns early and skips the cleanup.
                    FlexChartMouseAction action = new FlexChartMouseAction(this, MouseActionPosition.XAxisMouseUp);
                    if (_mouseActionData.IsXAxis)
                    {
                        action.X = mouseUpPoint.X;
                        action.Y = mouseUpPoint.Y;
                    }
                    else if (_mouseActionData.IsYAxis)
                    {
                        action = new FlexChartMouseAction(this, MouseActionPosition.YAxisMouseUp);
                    }
                    else
                    {
                        return true;
                    }
                    MouseInteraction(this, new GraphMouseActionArgs(action));
                }
            }
            else if (IsWalkPointDragAction && PrimaryQualifierSelected)
            {
                OnWalkPointMouseAction(e.GetPosition(Chart), MouseActionPosition.WalkPointMouseUp);
            }
            else if (IsDminDragAction && PrimaryQualifierSelected)
            {
                OnDminMarkerMouseAction(e.GetPosition(Chart), MouseActionPosition.DminMouseUp);
            }

            // Ends every finished drag in the same way, so the next press starts from no action
            // with the default cursor and no mouse capture.
            _mouseActionData = null;
            ResetCursor();
            Chart.ReleaseMouseCapture();
            return true;
        }

        /// <summary>
        /// Passes the wheel delta and the pointer position in chart coordinates to the zoom logic.
        /// </summary>
        private void OnChartControlMouseWheel(object sender, MouseWheelEventArgs e)
        {
            Point mousePoint = e.GetPosition(Chart);
            ZoomGraphOnMouseWheelAction(e.Delta, mousePoint);
        }

        /// <summary>
        /// Tells the graph of every press, then lets a left press start on a note or on the chart.
        /// </summary>
        private void OnChartControlMouseDown(object sender, MouseButtonEventArgs e)
        {
            MouseDown?.Invoke(this, e);
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            Point mousePoint = e.GetPosition(Chart);
            // Only a ClickCount of exactly 2 counts as a double-click. A third quick click arrives
            // with a count of 3 and is handled as a single click.
            bool isDoubleClick = e.ClickCount == 2;
            if (!HandleMouseDownOnAnnotation(e, mousePoint, isDoubleClick))
            {
                OnGraphMouseDown(mousePoint, isDoubleClick);
            }
        }

        private void OnChartControlMouseMove(object sender, MouseEventArgs e)
        {
            // The flag is true only while the move is being handled, and the finally block clears
            // it even if a handler throws.
            IsMouseMove = true;
            try
            {
                OnGraphMouseMove(e, e.GetPosition(Chart));
            }
            finally
            {
                IsMouseMove = false;
            }
        }

        /// <summary>
        /// A left release ends the press; a right release applies a dynamic edit, or opens the
        /// hot point menu on a hot point of the selected segment and the graph's menu elsewhere.
        /// </summary>
        private void OnChartControlMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                OnGraphMouseUp(e);
                return;
            }
            if (e.ChangedButton != MouseButton.Right)
            {
                return;
            }

            // In dynamic edit mode the right release goes only to the dynamic interaction, and no
            // context menu opens.
            if (InDynamicEditMode)
            {
                HandleDynamicInteractionOnRightClick(e);
                e.Handled = true;
                return;
            }

            // The hot point menu is considered only with the primary qualifier selected. If
            // GraphManager refuses it, or no hot point was hit, the default menu is tried.
            ChartHitTestData hotPoint = PrimaryQualifierSelected ? MouseIsOnSelectedSeriesHotPoint(e.GetPosition(Chart)) : null;
            System.Windows.Controls.ContextMenu menu = null;
            if (hotPoint != null && GraphManager.CanOpenHotPointContextMenu(HotPointContextMenu, hotPoint.HotPoint))
            {
                menu = HotPointContextMenu;
            }
            else if (GraphManager.CanOpenGraphDefaultContextMenu(DefaultContextMenu))
            {
                menu = DefaultContextMenu;
            }

            // The menu is placed on the chart and opened by hand. Setting e.Handled stops the
            // event from routing any further.
            if (menu != null)
            {
                menu.PlacementTarget = Chart;
                menu.IsOpen = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Draws a vertical line at x as a two-point scatter series that runs from the Y axis
        /// maximum at the time of the call down to 1e-05. The series takes the marker's name, which
        /// is how RemoveMarker finds it again. A duplicate name adds a second marker, and later
        /// removal takes out both.
        /// </summary>
        public void AddMarker(string name, double x, string label)
        {
            SeriesData linedata = new SeriesData()
            {
                new SegmentDataPoint(x, Chart.AxisY.Max),
                new SegmentDataPoint(x, 1e-05)
            };

            Series series = new Series()
            {
                BindingX = "X",
                Binding = "Y",
                SeriesName = name,
                ItemsSource = linedata,
                ChartType = C1.Chart.ChartType.Scatter,
                AxisY = Chart.AxisY,
                Style = new ChartStyle()
                {
                    Stroke = System.Windows.Media.Brushes.Black,
                    StrokeThickness = 5d
                }
            };

            FlexChartControl.MarkerData marker = new MarkerData(name, x, series, label);
            InsertChartSeries(series, SegmentDataType.Markers);
            Markers.Add(marker);
        }

        /// <summary>
        /// Shaded Marker Creation.
        /// </summary>
        /// <param name="name">Unique name of the marker</param>
        /// <param name="label">Header of the maker</param>
        /// <param name="description">Tooltip of the marker</param>
        /// <param name="x1">Starting location of the marker on x-axis</param>
        /// <param name="x2">Ending location of the marker on x-axis</param>
        /// <param name="textBrush">Brush for text</param>
        /// <param name="lineBrush">Brush for boundary lines</param>
        /// <param name="fillBrush">Brush for shaded area.</param>
        public void AddShadedMarker(string name, string label, string description, double x1, double x2,
            System.Windows.Media.Brush textBrush, System.Windows.Media.Brush lineBrush, System.Windows.Media.Brush fillBrush)
        {
            // Creating ShadedMarker structure which helps with holding metadata of the marker i.e., tooltip, labels and brushes etc.
            // Create seperate series for begginging and ending of the line’s boundaries which helps in collecting tooltip from segment in chart. 
            FlexChartControl.ShadedMarkerData shaded = new ShadedMarkerData(name, label, description, x1, x2, textBrush, lineBrush, fillBrush);

            // The start boundary's series carries the description as its tooltip. The end
            // boundary's series does not.
            SeriesData linedata = new SeriesData()
            {
                new SegmentDataPoint(x1, Chart.AxisY.Max),
                new SegmentDataPoint(x1, 1e-05)
            };

            Series startSeries = new Series()
            {
                BindingX = "X",
                Binding = "Y",
                SeriesName = name,
                Tooltip = description,
                ItemsSource = linedata,
                ChartType = C1.Chart.ChartType.Scatter,
                AxisY = Chart.AxisY,
                Style = new ChartStyle()
                {
                    Stroke = shaded.LineBrush,
                    StrokeThickness = 3d
                }
            };

            linedata = new SeriesData()
            {
                new SegmentDataPoint(x2, Chart.AxisY.Max),
                new SegmentDataPoint(x2, 1e-05)
            };

            Series endSeries = new Series()
            {
                BindingX = "X",
                Binding = "Y",
                SeriesName = name,
                ItemsSource = linedata,
                ChartType = C1.Chart.ChartType.Scatter,
                AxisY = Chart.AxisY,
                Style = new ChartStyle()
                {
                    Stroke = shaded.LineBrush,
                    StrokeThickness = 3d
                }
            };

            // Both boundaries share the marker's name, so one RemoveShadedMarker call removes
            // both. No series is added for the fill, which DrawShadedMarker paints during each
            // render.
            InsertChartSeries(startSeries, SegmentDataType.Markers);
            InsertChartSeries(endSeries, SegmentDataType.Markers);
            ShadedMarkers.Add(shaded);
        }

        /// <summary>
        /// Removes every chart series with this name, including a shaded marker's boundaries if it
        /// has the same name. Both lists are copied with ToList before removal so that no
        /// collection changes while it is being enumerated.
        /// </summary>
        public void RemoveMarker(string name)
        {
            foreach (Series series in Chart.Series.Where(s => s.SeriesName == name).ToList())
            {
                RemoveChartSeries(series);
            }

            foreach (MarkerData marker in Markers.Where(m => m.Name == name).ToList())
            {
                Markers.Remove(marker);
            }
        }

        public void RemoveShadedMarker(string name)
        {
            foreach (Series series in Chart.Series.Where(s => s.SeriesName == name).ToList())
            {
                RemoveChartSeries(series);
            }

            foreach (ShadedMarkerData marker in ShadedMarkers.Where(m => m.Name == name).ToList())
            {
                ShadedMarkers.Remove(marker);
            }
        }

        /// <summary>
        /// The names are copied first, because each removal changes the collection being read.
        /// </summary>
        public void ClearMarkers()
        {
            foreach (string name in Markers.Select(m => m.Name).ToList())
            {
                RemoveMarker(name);
            }

            foreach (string name in ShadedMarkers.Select(m => m.Name).ToList())
            {
                RemoveShadedMarker(name);
            }
        }

        /// <summary>
        /// Adds the marker if no marker has this name. Otherwise it moves the existing one by
        /// changing the X of its line points in place. The Y ends and the series object stay the
        /// same.
        /// </summary>
        public void SetMarkerData(string name, double x, string label)
        {
            MarkerData marker = Markers.FirstOrDefault(m => m.Name == name);
            if (marker == null)
            {
                AddMarker(name, x, label);
                return;
            }

            marker.MarkerLineX = x;
            marker.Label = label;
            SeriesData linedata = marker.MarkerSeries.ItemsSource as SeriesData;
            if (linedata != null)
            {
                foreach (SegmentDataPoint point in linedata)
                {
                    point.X = x;
                }
            }
        }

        /// <summary>
        /// Called during rendering. Each label box is worked out first, and only then are overlaps
        /// resolved and text drawn, because DrawMarkerLabels depends on the saved bounds.
        /// </summary>
        private void DrawMarkers(RenderEventArgs e)
        {
            foreach (MarkerData marker in Markers)
            {
                PositionMarkerText(marker, e.Engine);
            }

            foreach (ShadedMarkerData shaded in ShadedMarkers)
            {
                DrawShadedMarker(shaded, e.Engine);
            }

            DrawMarkerLabels(e.Engine);
        }

        /// <summary>
        /// Saves no bounds when the line is outside the plot or when the label plus 8 px is wider
        /// than the plot. The label is centred on the line and kept 2 px inside the plot. The
        /// searched range is how far it may later slide. For a line at 300 with a 40 px label,
        /// searchWidth is 48, the label spans 280 to 320, and the range is 252 to 348, clipped to
        /// the plot.
        /// </summary>
        private void PositionMarkerText(FlexChartControl.MarkerData marker, IRenderEngine e)
        {
            marker.ClearTextBounds();
            double markerPos = XAxisDataToDouble(marker.MarkerLineX);
            if (markerPos < PlotLeft || markerPos > PlotRight)
            {
                return;
            }

            _Size labelSize = MeasureStyledText(e, marker.Label, null, DefaultAxisFontSize, DefaultMarkerHeaderWeight, null);
            double searchWidth = labelSize.Width + 8d;
            if (searchWidth > PlotWidth)
            {
                return;
            }

            double searchedLeft;
            double searchedRight;
            double leftPosition = markerPos - labelSize.Width / 2d;
            if (leftPosition < PlotLeft)
            {
                leftPosition = PlotLeft + 2d;
                searchedLeft = PlotLeft;
            }
            else
            {
                searchedLeft = Math.Max(PlotLeft, markerPos - searchWidth);
            }

            searchedRight = leftPosition + labelSize.Width;
            if (searchedRight > PlotRight)
            {
                leftPosition = PlotRight - (labelSize.Width + 2d);
                searchedRight = PlotRight;
            }
            else
            {
                searchedRight = Math.Min(PlotRight, markerPos + searchWidth);
            }

            // Places the label above the plot area, 3 px above the top of the plot rectangle.
            double topPosition = Chart.PlotRect.Top - 3d - labelSize.Height;
            marker.SaveTextBounds(leftPosition, topPosition, labelSize.Width, labelSize.Height, searchedLeft, searchedRight, markerPos);
        }

        /// <summary>
        /// Helps in creation of shaded tilled rectangle with given start and end positions
        /// </summary>
        private void DrawShadedMarker(FlexChartControl.ShadedMarkerData marker, IRenderEngine e)
        {
            // Saves no bounds when the band lies entirely outside the plot. An edge that sticks
            // out is clamped to the plot, and on that side the searched range is fixed to the plot
            // edge.
            marker.ClearTextBounds();
            double leftVerticalPos = XAxisDataToDouble(marker.MarkerLine1);
            double rightVerticalPos = XAxisDataToDouble(marker.MarkerLine2);
            if (rightVerticalPos <= PlotLeft || leftVerticalPos >= PlotRight)
            {
                return;
            }

            double? searchedLeft = null;
            double? searchedRight = null;
            if (leftVerticalPos < PlotLeft)
            {
                leftVerticalPos = PlotLeft;
                searchedLeft = leftVerticalPos;
            }
            if (rightVerticalPos > PlotRight)
            {
                rightVerticalPos = PlotRight;
                searchedRight = rightVerticalPos;
            }
            // Also gives up when the band's right edge ends up left of its left edge after
            // clamping.
            if (rightVerticalPos < leftVerticalPos)
            {
                return;
            }

            e.SetStrokeThickness(0d);
            // The fill is a fixed colour with low alpha and no stroke. It is inset by the line
            // thickness on each side, so it sits between the two boundary series.
            e.SetFill(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(24, 128, 0, 128)));
            double fillLeft = leftVerticalPos + MultiPointLineThickness;
            double fillRight = rightVerticalPos - MultiPointLineThickness;
            e.DrawRect(fillLeft, Chart.PlotRect.Top, fillRight - fillLeft, Chart.PlotRect.Height);

            _Size labelSize = MeasureStyledText(e, marker.Label, null, DefaultAxisFontSize, DefaultMarkerHeaderWeight, null);
            // The label is centred over the visible part of the band, then nudged to stay at least
            // 1 px inside the plot.
            double labelLeft = leftVerticalPos + (rightVerticalPos - leftVerticalPos) / 2d - labelSize.Width / 2d;
            if (labelLeft >= PlotRight)
            {
                labelLeft = PlotRight - 1d;
            }
            if (labelLeft <= PlotLeft)
            {
                labelLeft = PlotLeft + 1d;
            }

            double topPosition = Chart.PlotRect.Top - 3d - labelSize.Height;
            // The free left range reaches out by the label width or MarkerAreaHeight, whichever is
            // larger. The free right range reaches out by the label width only.
            if (!searchedLeft.HasValue)
            {
                double searchWidth = labelSize.Width < MarkerAreaHeight ? MarkerAreaHeight : labelSize.Width;
                searchedLeft = Math.Max(PlotLeft, leftVerticalPos - searchWidth);
            }
            if (!searchedRight.HasValue)
            {
                searchedRight = Math.Min(PlotRight, rightVerticalPos + labelSize.Width);
            }

            marker.SaveTextBounds(labelLeft, topPosition, labelSize.Width, labelSize.Height, searchedLeft.Value, searchedRight.Value, leftVerticalPos);
        }

        /// <summary>
        /// Calculates overlaps in markers then shifts them either to left or right to avoid overlaps. Furthermore, it also checks for priority of shaded markers over markers.
        /// </summary>
        private void DrawMarkerLabels(IRenderEngine e)
        {
            // Labels are sorted by descending PositionOrder, so every label must have a
            // PositionOrder value. Shaded labels are added first, but only the sort decides the
            // final order.
            List<MarkerBaseClass> labels = ShadedMarkers.Where(m => m.ShowLabel).Cast<MarkerBaseClass>().ToList();
            labels.AddRange(Markers.Where(m => m.ShowLabel).ToList());
            labels = labels.OrderByDescending(m => m.PositionOrder.Value).ToList();

            if (labels.Count > 1) // Looks for overlaps when there are more than 1 markers
            {
                bool adjustLeft = false;
                // Series is sorted with precedence level set earlier ShadedMarker > Markers
                MarkerBaseClass lastLabel = labels.First();
                double rightLimit = PlotRight;
                foreach (var label in labels.Skip(1))
                {
                    if (!label.ShowLabel)
                    {
                        continue;
                    }

                    bool searchLoop = true;
                    Rect lastBounds = lastLabel.Bounds.Value;
                    Rect labelBounds = label.Bounds.Value;
                    bool shiftedLeft = false;
                    bool labelRemoved = false;
                    // On each overlap step, the kept label is offset by +1 px, limited by
                    // rightLimit, and the current label by -1 px. The loop goes on while either of
                    // them can still move.
                    while (searchLoop && lastLabel.Overlaps(label))
                    {
                        // When adjustLeft is set, the kept label may not move in this pair. It is
                        // set when the kept label of the previous pair had to move.
                        bool canSlideLeft = !adjustLeft && lastLabel.Offset(1d, rightLimit);
                        bool slideRight = label.Offset(-1d, null);
                        if (canSlideLeft)
                        {
                            shiftedLeft = true; // Ensures all the markers are shifted to the left
                        }
                        searchLoop = canSlideLeft || slideRight;
                        if (!searchLoop)
                        {
                            // Priority system between shaded markers and markers.
                            if (!lastLabel.HasPriority && label.HasPriority)
                            {
                                lastLabel.ClearTextBounds();
                                label.ResetTextBounds(labelBounds);
                                break;
                            }

                            labelRemoved = true;
                            adjustLeft = false;
                            label.ClearTextBounds();
                            lastLabel.ResetTextBounds(lastBounds);
                            break;
                        }
                    }

                    // A dropped label does not become the kept label, so the next label is
                    // compared with the same survivor. rightLimit becomes the left edge of the
                    // survivor, so later moves cannot run into it.
                    if (!labelRemoved)
                    {
                        if (lastLabel.HasBounds)
                        {
                            rightLimit = lastLabel.Bounds.Value.Left;
                        }
                        lastLabel = label;
                        adjustLeft = shiftedLeft;
                    }
                }
            }

            // Draws every label that is still shown, at its final adjusted bounds.
            foreach (MarkerBaseClass label in labels)
            {
                if (label.ShowLabel)
                {
                    DrawStyledText(e, label.Label, label.Bounds.Value.X, label.Bounds.Value.Y, null,
                        DefaultAxisFontSize, DefaultMarkerHeaderWeight, null, label.TextBrush);
                }
            }
        }

        /// <summary>
        /// The note whose editing is currently active. It is replaced through
        /// AnnotationIsInEditMode.
        /// </summary>
        private IGraphNoteControl ActiveAnnotationEditor { get; set; }

        /// <summary>
        /// The highlighted note. SelectAnnotation and DeselectAnnotations keep at most one set.
        /// </summary>
        private IGraphNoteControl SelectedAnnotationEditor { get; set; }

        /// <summary>
        /// Returns null for a null id, otherwise the first note view model with that NoteId.
        /// </summary>
        public GraphNoteControlViewModel GetNote(int? id)
        {
            if (!id.HasValue)
            {
                return null;
            }

            return _notesList.FirstOrDefault(n => n.NoteId == id.Value);
        }

        /// <summary>
        /// Ignores data that is null or has no NoteId. A note that already exists is only
        /// refreshed, so calling this again never adds a duplicate.
        /// </summary>
        public void DrawAnnotationNote(AnnotationData data)
        {
            if (data == null || !data.NoteId.HasValue)
            {
                return;
            }

            GraphNoteControlViewModel existingNote = GetNote(data.NoteId);
            if (existingNote != null)
            {
                existingNote.Refresh();
                return;
            }

            int? seriesIndex = null;
            if (data.ProductId.HasValue)
            {
                IGraphProductViewModel product = GetProductById(data.ProductId.Value);
                if (product != null)
                {
                    // If the product resolves, the note records that product's monthly history
                    // series; its view model places it in chart pixels either way.
                    seriesIndex = GetSeriesIndexByName(product.GetProductSeriesName(SegmentDataType.MonthlyHistory));
                }
            }

            // The view model is registered before the annotation is built, so lookups by id
            // already find it.
            GraphNoteControlViewModel vm = new GraphNoteControlViewModel(this, data, false);
            _notesList.Add(vm);

            // Builds a sealed DataTemplate whose visual tree is one GraphNoteControlWrapper, with
            // the view model as its DataContext.
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(GraphNoteControlWrapper));
            factory.SetValue(FrameworkElement.DataContextProperty, vm);
            DataTemplate dataTemplate = new DataTemplate() { VisualTree = factory };
            dataTemplate.Seal();

            // The annotation starts centred at the absolute point (0.5, 0.5), and the view model
            // then moves it to its real spot.
            C1.WPF.Chart.Annotation.Template annotation = new C1.WPF.Chart.Annotation.Template()
            {
                Position = AnnotationPosition.Center,
                Location = new Point(0.5, 0.5),
                Attachment = AnnotationAttachment.Absolute,
                AnnoTemplate = dataTemplate,
                Style = new ChartStyle()
                {
                    StrokeThickness = 0d,
                    FontSize = DefaultFontSize,
                    FontFamily = DefaultNoteFont
                }
            };

            if (seriesIndex.HasValue)
            {
                annotation.SeriesIndex = seriesIndex.Value;
            }

            vm.Annotation = annotation;
            NotesLayer.Annotations.Add(annotation);
            // The first refresh is queued at Render priority instead of running now, so it happens
            // after the annotation has been added to the layer.
            Chart.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() => vm.Refresh()));
        }

        /// <summary>
        /// Disposes the watermark and every note, then clears the note list, the layer's
        /// annotations and the end point labels.
        /// </summary>
        private void ClearNotesLayer()
        {
            if (_watermarkAnnotation != null)
            {
                _watermarkAnnotation.Dispose();
                _watermarkAnnotation = null;
            }

            foreach (GraphNoteControlViewModel note in _notesList)
            {
                note.Dispose();
            }

            _notesList.Clear();
            NotesLayer.Annotations.Clear();
            EndPointLabels.Clear();
        }

        /// <summary>
        /// Finds the note by the data's NoteId. Data with no id finds nothing and changes nothing.
        /// A match is disposed, dropped from the list, and its annotation is removed with a
        /// refresh.
        /// </summary>
        public void RemoveAnnotationNote(AnnotationData data)
        {
            if (data == null)
            {
                return;
            }

            GraphNoteControlViewModel note = GetNote(data.NoteId);
            if (note != null)
            {
                note.Dispose();
                _notesList.Remove(note);
                DeleteNote(note.Annotation);
            }
        }

        /// <summary>
        /// Goes through the note's own Data, so removal by id follows the same path as removal by
        /// data.
        /// </summary>
        public void RemoveAnnotationNote(int annotationId)
        {
            GraphNoteControlViewModel note = GetNote(annotationId);
            if (note != null && note.Data != null)
            {
                RemoveAnnotationNote(note.Data);
            }
        }

        /// <summary>
        /// Removes only the notes' own annotations and keeps the watermark and end point labels,
        /// unlike ClearNotesLayer. It then refreshes.
        /// </summary>
        public void RemoveAllAnnotationNotes()
        {
            foreach (GraphNoteControlViewModel note in _notesList)
            {
                note.Dispose();
                if (note.Annotation != null)
                {
                    NotesLayer.Annotations.Remove(note.Annotation);
                }
            }

            _notesList.Clear();
            Refresh(false);
        }

        /// <summary>
        /// The previous selection is always cleared first, even for a null note or select = false.
        /// With select = false the note is unhighlighted and nothing stays selected.
        /// </summary>
        public void SelectAnnotation(IGraphNoteControl note, bool select = true)
        {
            DeselectAnnotations();
            if (note == null)
            {
                return;
            }

            note.HighlightNoteOnMouseAction(select);
            if (select)
            {
                SelectedAnnotationEditor = note;
            }
        }

        /// <summary>
        /// Does nothing when the same NoteId is already active. Otherwise a pending edit is
        /// accepted before the editor is replaced. A null note leaves no active editor.
        /// </summary>
        public void AnnotationIsInEditMode(IGraphNoteControl note)
        {
            if (ActiveAnnotationEditor != null && note != null && ActiveAnnotationEditor.ViewModel.NoteId == note.ViewModel.NoteId)
            {
                return;
            }

            EndEditModeOnSelectedAnnotation();
            ActiveAnnotationEditor = note;
        }

        /// <summary>
        /// Removes one annotation from the layer and refreshes. A null annotation is ignored.
        /// </summary>
        private void DeleteNote(IAnnotationBase annotation)
        {
            if (annotation == null)
            {
                return;
            }

            NotesLayer.Annotations.Remove(annotation);
            Refresh(false);
        }

        /// <summary>
        /// Only the end point labels are loaded here, and only once NotesLayer exists.
        /// </summary>
        private void LoadAnnotations()
        {
            if (NotesLayer == null)
            {
                return;
            }

            LoadEndPointLabels();
        }

        /// <summary>
        /// Accepts the active editor's edit only if it is in edit mode. It always returns false.
        /// </summary>
        private bool EndEditModeOnSelectedAnnotation()
        {
            if (ActiveAnnotationEditor != null && ActiveAnnotationEditor.IsInEditMode)
            {
                ActiveAnnotationEditor.AcceptEdit();
            }
            return false;
        }

        private void DeselectAnnotations()
        {
            if (SelectedAnnotationEditor != null)
            {
                SelectedAnnotationEditor.HighlightNoteOnMouseAction(false);
                SelectedAnnotationEditor = null;
            }
        }

        /// <summary>
        /// Asks the watermark, if present, and every note to recompute their positions, each with
        /// the argument false.
        /// </summary>
        private void UpdateProductNoteLocations()
        {
            if (_watermarkAnnotation != null)
            {
                _watermarkAnnotation.UpdateProductNoteLocation(false);
            }

            foreach (GraphNoteControlViewModel note in _notesList)
            {
                note.UpdateProductNoteLocation(false);
            }
        }

        public string WatermarkText { get; private set; }

        /// <summary>
        /// Always stores the text. With forceUpdate, the watermark is deleted and drawn again, even
        /// for empty text. Without it, empty text deletes the watermark and new text draws one only
        /// if none exists, so an existing watermark keeps its old drawing.
        /// </summary>
        public void SetWatermark(string watermarkText, bool forceUpdate)
        {
            WatermarkText = watermarkText;
            if (forceUpdate)
            {
                DeleteWatermark();
                DrawWatermark(GetWatermarkData());
                return;
            }

            if (string.IsNullOrEmpty(WatermarkText))
            {
                DeleteWatermark();
                return;
            }

            if (_watermarkAnnotation == null)
            {
                DrawWatermark(GetWatermarkData());
            }
        }
    }
}
