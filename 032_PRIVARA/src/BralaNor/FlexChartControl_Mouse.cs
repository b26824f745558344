/*
 * Turns mouse input on the chart into FlexChartMouseAction events raised through MouseInteraction,
 * after hit testing annotations, axes, segment hot points, Dmin markers, reference lines, case
 * segments, shaded markers, walk points and symbols. The HandleMouseDownOn… methods store the hit
 * in _mouseActionData, set its DataPoint to the press position and usually capture the mouse. The
 * drag handlers (axis scrolls, annotation drag, segment, Dmin and walk point actions) read that
 * shared state and move DataPoint to the latest processed position, so the next movement is
 * measured from there. Dynamic edit mode keeps its own _interactionPoint and ends by raising
 * DynamicEditApply. Most handlers return whether they consumed the event.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using C1.WPF.Chart;
using PRIVARA.Common;
using PRIVARA.Graphics;
using PRIVARA.Utilities;
using Axis = C1.WPF.Chart.Axis;
using MouseButtonState = System.Windows.Input.MouseButtonState;

namespace BralaNor
{
    public partial class FlexChartControl
    {
        /// <summary>
        /// Scrolls the axis of the product under the drag, but only once the pointer has moved more
        /// than 8 pixels vertically from the last applied point. Each step runs from the stored Y
        /// to the current Y. For example, with DataPoint.Y = 100, a move to Y = 105 does nothing,
        /// and a move to Y = 110 scrolls from 100 to 110 and stores 110. Smaller moves therefore
        /// add up until they pass the threshold.
        /// </summary>
        private void OnYAxisScroll(Point mousePoint)
        {
            if (_mouseActionData != null && _mouseActionData.IsYAxis)
            {
                if (_mouseActionData.DataPoint.HasValue)
                {
                    if (Math.Abs(_mouseActionData.DataPoint.Value.Y - mousePoint.Y) > 8D)
                    {
                        // The drag notification is raised before the scroll, and only on moves
                        // that pass the threshold.
                        MouseInteraction?.Invoke(this, new GraphMouseActionArgs(new FlexChartMouseAction(this, MouseActionPosition.YAxisMouseDrag)));
                        // The Control key state is read at the moment of each move and passed on,
                        // so pressing or releasing it mid-drag changes how later steps scroll.
                        _mouseActionData.GraphProduct.ScrollAxis(_mouseActionData.DataPoint.Value.Y, mousePoint.Y, PHDWinWPFHelper.ControlKeyIsDown);
                        // Resetting the anchor makes every scroll step relative to the previous
                        // one rather than to the original press point.
                        _mouseActionData.DataPoint = new Point(mousePoint.X, mousePoint.Y);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the Y axis, there is no movement threshold here: every call raises XAxisMouseDrag
        /// with the raw pixel coordinates, and the subscriber does the actual axis work.
        /// </summary>
        private void OnXAxisScroll(Point mousePoint)
        {
            if (_mouseActionData != null && _mouseActionData.IsXAxis)
            {
                MouseInteraction?.Invoke(this, new GraphMouseActionArgs(new FlexChartMouseAction(this, MouseActionPosition.XAxisMouseDrag) { X = mousePoint.X, Y = mousePoint.Y }));
                _mouseActionData.DataPoint = new Point(mousePoint.X, mousePoint.Y);
            }
        }

        /// <summary>
        /// Raises the given action position together with the walk point's product and the pixel
        /// coordinates. HandleMouseDownOnWalkPoint calls it with WalkPointMouseDown or
        /// WalkPointDoubleClick after storing the hit. Nothing is raised unless the stored hit is a
        /// walk point.
        /// </summary>
        private void OnWalkPointMouseAction(Point mousePoint, MouseActionPosition actionPos)
        {
            if (_mouseActionData != null && _mouseActionData.IsWalkPoint)
            {
                MouseInteraction?.Invoke(this, new GraphMouseActionArgs(_mouseActionData.GraphProduct, new FlexChartMouseAction(this, actionPos) { X = mousePoint.X, Y = mousePoint.Y }));
                _mouseActionData.DataPoint = new Point(mousePoint.X, mousePoint.Y);

            }
        }

        /// <summary>
        /// Builds a segment or reference line edit action from the stored hot point hit and raises
        /// it. It returns true only when the event was actually raised. A missing hit, a hit that
        /// is neither a segment nor a reference line, no y axis, IsSegmentEditAction being false,
        /// no subscriber, or any exception all give false. The hand cursor is set before these
        /// checks, so it stays set even when the method then returns false.
        /// </summary>
        private Boolean OnSegmentMouseAction(Point mousePoint, MouseActionPosition mousePosition, Boolean isReferenceLine = false)
        {
            if (_mouseActionData == null)
            {
                return false;
            }

            if (!_mouseActionData.IsSegment && !_mouseActionData.IsReferenceLine)
            {
                return false;
            }

            try
            {
                Chart.Cursor = Cursors.Hand;
                // Keeps the point at least 6 pixels inside PlotRect on each axis. For example,
                // with PlotRect.Left = 50, an X of 53 fails 53 - 5 >= 50 and becomes 56. Point is
                // a struct, so only this local copy changes, not the caller's value.
                if (mousePoint.X - 5 < Chart.PlotRect.Left)
                {
                    mousePoint.X = Chart.PlotRect.Left + 5 + 1;
                }
                else if (mousePoint.X + 5 > Chart.PlotRect.Right)
                {
                    mousePoint.X = Chart.PlotRect.Right - 5 - 1;
                }
                if (mousePoint.Y - 5 < Chart.PlotRect.Top)
                {
                    mousePoint.Y = Chart.PlotRect.Top + 5 + 1;
                }
                else if (mousePoint.Y + 5 > Chart.PlotRect.Bottom)
                {
                    mousePoint.Y = Chart.PlotRect.Bottom - 5 - 1;
                }

                Axis yAxis;
                // A selected reference line brings its own y axis. Otherwise the axis comes from
                // the product of the stored segment, and a segment without a product ends the
                // action.
                if (isReferenceLine && this.ReferenceLineIsSelected)
                {
                    yAxis = this._selectedReferenceLine.AxisY;
                }
                else
                {
                    IGraphProductViewModel product = _mouseActionData.SegmentData.Product;
                    if (product == null)
                    {
                        return false;
                    }
                    yAxis = GetSegmentAxis(product);
                }
                
                if (yAxis == null)
                {
                    return false;
                }

                if (IsSegmentEditAction)
                {
                    // The action carries the hot point being dragged and the surrogate flag from
                    // the stored hit, so the subscriber knows which end of the segment or line to
                    // move.
                    FlexChartMouseAction mouseAction = new FlexChartMouseAction(this, yAxis, _mouseActionData.HotPoint, mousePosition, isReferenceLine, _mouseActionData.IsSurrogate) { X = mousePoint.X, Y = mousePoint.Y };

                    // Pixel coordinates are converted to data values on the chosen axes. DataPt is
                    // set only when both conversions yield a value; otherwise the action carries
                    // pixel X and Y only.
                    double? xValue = mouseAction.XAxisDoubleToData(mousePoint.X);
                    double? yValue = mouseAction.YAxisDoubleToData(mousePoint.Y);
                    if (xValue.HasValue && yValue.HasValue)
                    {
                        mouseAction.DataPt = new Point(xValue.Value, yValue.Value);
                    }

                    if (MouseInteraction != null)
                    {
                        MouseInteraction(this, new GraphMouseActionArgs(_mouseActionData.SegmentData, mouseAction));
                        return true;
                    }
                }
            }
            catch 
            {
            }

            return false;
        }

        /// <summary>
        /// Raises the Dmin marker action for the stored hit and moves the drag anchor to the
        /// current point. Unlike the segment path, it returns true even when there is no
        /// subscriber, as long as the stored hit is flagged IsDmin. An exception from a subscriber
        /// makes it return false.
        /// </summary>
        private Boolean OnDminMarkerMouseAction(Point mousePoint, MouseActionPosition actionPos)
        {
            if (_mouseActionData == null)
            {
                return false;
            }

            if (!_mouseActionData.IsDmin)
            {
                return false;
            }

            try
            {
                if (MouseInteraction != null)
                {
                    FlexChartMouseAction mouseAction = new FlexChartMouseAction(this, actionPos) { X = mousePoint.X, Y = mousePoint.Y };

                    MouseInteraction(this, new GraphMouseActionArgs(_mouseActionData.GraphProduct, mouseAction));
                }
                _mouseActionData.DataPoint = new Point(mousePoint.X, mousePoint.Y);
                return true;
            }
            catch 
            {
            }
            return false;
        }

        /// <summary>
        /// On a click over a note, it records the note's data X and Y, and its x-axis date when the
        /// note has both a date and a selected product. DragAnnotation later passes these to
        /// DragNote as the reference for moving the note. A note already in edit mode takes the
        /// click with no other effect. Otherwise the edit mode of the selected annotation ends, and
        /// a double-click opens the note editor. A single click stores drag state with the resize
        /// part that was hit, selects the note and captures the mouse.
        /// </summary>
        private Boolean HandleMouseDownOnAnnotation(MouseEventArgs e, Point mouseDownPoint, Boolean isDoubleClick)
        {
            var tuple = MouseIsOnAnnotation(e);
            if (tuple.Item1 != null)
            {
                AnnotationMouseDownXData = tuple.Item1.ViewModel.Data.X;
                AnnotationMouseDownYData = tuple.Item1.ViewModel.Data.Y;
                if (tuple.Item1.ViewModel.XAxisDate.HasValue && tuple.Item1.ViewModel.SelectedProduct != null)
                {
                    AnnotationMouseDownDate = tuple.Item1.ViewModel.XAxisDate.Value;
                }
                else
                {
                    AnnotationMouseDownDate = null;
                }

                if (tuple.Item1.IsInEditMode)
                {
                    return true;
                }
                // Ending edit mode here, and again on the no-hit path below, means any click
                // outside an editing note leaves that note's edit mode.
                EndEditModeOnSelectedAnnotation();

                if (isDoubleClick)
                {
                    tuple.Item1.EditNote();
                }
                else
                {
                    // AnnotationPart decides whether DragAnnotation moves the whole note (None) or
                    // resizes it from an edge or corner.
                    _mouseActionData = new ChartHitTestData(HitTestElement.Annotation, tuple.Item1) { DataPoint = new Point(mouseDownPoint.X, mouseDownPoint.Y), AnnotationPart = tuple.Item2 };
                    
                    SelectAnnotation(tuple.Item1, true);

                    Chart.CaptureMouse();
                }
                return true;
            }
            EndEditModeOnSelectedAnnotation();
            return false;
        }

        /// <summary>
        /// A double-click counts as a title click only outside the plot band. That is above PlotTop
        /// minus the marker area, or below PlotBottom plus the x-axis margin. For example, with
        /// PlotTop = 60 and MarkerAreaHeight = 20, Y = 35 qualifies and Y = 45 does not. It does
        /// nothing without an active graph.
        /// </summary>
        private Boolean HandleMouseDownOnTitles(Point mouseDownPoint, Boolean isDoubleClick)
        {
            if (isDoubleClick)
            {
                if (mouseDownPoint.Y < PlotTop - MarkerAreaHeight || mouseDownPoint.Y > PlotBottom + XAxisMarginHeight)
                {
                    if (GraphManager.ActiveGraph != null)
                    {
                        GraphManager.EditGraphTitles(GraphManager.ActiveGraph);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// During cull mode, while the selected product already has dynamic edit points, it tracks
        /// the pointer position whenever the pointer is strictly inside the plot. In any other case
        /// it clears a previously tracked point once. It returns true whenever _interactionPoint
        /// was set or cleared, and false only when there was nothing to clear.
        /// </summary>
        private Boolean HandleDynamicInteractionOnMouseMove(Point mousePoint)
        {
            if (IsCullDataMode && this.SelectedProduct != null && this.SelectedProduct.DynamicEditData.Any()
                   && mousePoint.X > PlotLeft && mousePoint.X < PlotRight && mousePoint.Y > PlotTop && mousePoint.Y < PlotBottom)
            {
                _interactionPoint = new Point(mousePoint.X, mousePoint.Y);
                return true;
            }
            else if (_interactionPoint.HasValue)
            {
                _interactionPoint = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds a dynamic edit point at the clicked pixel position. The tracked point is cleared
        /// first, whatever the outcome. The point must be strictly inside the plot bounds, so a
        /// click exactly on an edge is rejected. It returns true only when DynamicEditAddPoint was
        /// raised.
        /// </summary>
        private Boolean HandleDynamicInteraction(Point mousePoint)
        {
            _interactionPoint = null;
            if (!this.InDynamicEditMode)
            {
                return false;
            }

            if (this.SelectedProduct == null)
            {
                return false;
            }

            if (mousePoint.X <= PlotLeft || mousePoint.X >= PlotRight)
            {
                return false;
            }

            if (mousePoint.Y <= PlotTop || mousePoint.Y >= PlotBottom)
            {
                return false;
            }

            if (this.MouseInteraction == null)
            {
                return false;
            }

            this.MouseInteraction(this, new GraphMouseActionArgs(this.SelectedProduct, new FlexChartMouseAction(this, MouseActionPosition.DynamicEditAddPoint) { X = mousePoint.X, Y = mousePoint.Y }));
            return true;
        }

        /// <summary>
        /// A right-click finishes a dynamic edit. In cull mode it first adds the clicked point, and
        /// it applies only if that add was raised and the selected product then holds at least 3
        /// edit points. For example, a right-click that brings the count to 2 only adds the point,
        /// and one that brings it to 3 adds and applies. Outside cull mode it applies at once. The
        /// tooltip is cleared in every case.
        /// </summary>
        private void HandleDynamicInteractionOnRightClick(MouseButtonEventArgs e)
        {
            this.ClearToolTip();
            if (SelectedProduct == null)
            {
                return;
            }
            if (IsCullDataMode)
            {
                if (!HandleDynamicInteraction(e.GetPosition(this.Chart)))
                {
                    return;
                }

                // The count is read after the add event has been raised, so it reflects whatever
                // the subscriber did with that event.
                if (SelectedProduct.DynamicEditData.Count < 3)
                {
                    return;
                }
            }
            CompleteDynamicInteraction();
        }

        /// <summary>
        /// Raises DynamicEditApply with no coordinates, after clearing the tracked point. The same
        /// checks on edit mode, selected product and subscriber as for adding a point decide
        /// whether it raises anything and returns true.
        /// </summary>
        private Boolean CompleteDynamicInteraction()
        {
            _interactionPoint = null;
            if (!this.InDynamicEditMode)
            {
                return false;
            }

            if (this.SelectedProduct == null)
            {
                return false;
            }

            if (this.MouseInteraction == null)
            {
                return false;
            }

            this.MouseInteraction(this, new GraphMouseActionArgs(this.SelectedProduct, new FlexChartMouseAction(this, MouseActionPosition.DynamicEditApply)));
            return true;
        }

        /// <summary>
        /// Handles mouse moves while a note is held, either moving it or resizing it from the part
        /// chosen at mouse down. All deltas are measured from the stored DataPoint, which is
        /// updated only when a change is applied. Drag state must exist with an editor, a view
        /// model and an anchor point, or nothing happens.
        /// </summary>
        private void DragAnnotation(Point mousePoint)
        {
            if (_mouseActionData != null && _mouseActionData.AnnotationEditor != null && _mouseActionData.AnnotationEditor.ViewModel != null && _mouseActionData.DataPoint.HasValue)
            {
                GraphNoteControl noteControl = _mouseActionData.AnnotationEditor;
                double curWidth = noteControl.ActualWidth;
                double curHeight = noteControl.ActualHeight;
                double x = mousePoint.X;
                double y = mousePoint.Y;
                // The pointer is kept inside the plot, leaving 40 pixels on the right and
                // DynamicEditFontSize on the bottom, so the note's anchor cannot be pushed past
                // those edges.
                if (x < PlotLeft)
                {
                    x = PlotLeft;
                }else if (x + 40 > PlotRight)
                {
                    x = PlotRight - 40;
                }
                if (y < PlotTop)
                {
                    y = PlotTop;
                }else if (y + DynamicEditFontSize > PlotBottom)
                {
                    y = PlotBottom - DynamicEditFontSize;
                }
                double changeX = x - _mouseActionData.DataPoint.Value.X;
                double changeY = y - _mouseActionData.DataPoint.Value.Y;
                if (changeX == 0 && changeY == 0)
                {
                    return;
                }

                // A whole-note move begins only when either delta exceeds 8 pixels. Because the
                // anchor is left in place until then, small jitters add up instead of being lost.
                // For example, anchor (100,100) and pointer (105,103) do nothing, while pointer
                // (110,103) drags the note by (10,3) and makes (110,103) the new anchor.
                if (_mouseActionData.AnnotationPart == AnnotationDataPointer.None)
                {
                    if (Math.Abs(changeX) > 8 || Math.Abs(changeY) > 8)
                    {
                        FlexChartMouseAction mouseAction = new FlexChartMouseAction(this, MouseActionPosition.AnnotationDrag) { X = x, Y = y };
                        noteControl.ViewModel.DragNote(mouseAction, this.MouseDownPoint, AnnotationMouseDownXData, AnnotationMouseDownYData, AnnotationMouseDownDate, changeX, changeY);
                        _mouseActionData.DataPoint = new Point(x, y);
                        // ActionStarted marks that the press turned into a real drag rather than a
                        // plain click.
                        _mouseActionData.ActionStarted = true;
                    }
                }
                else
                {
                    // Resizing has no movement threshold. Left and top handles shrink the note as
                    // the pointer moves right or down, and they flag that the note must also move
                    // so its opposite edge stays put. For example, the TopLeft handle with width
                    // 200 and changeX = +10 asks for width 190 and an X reposition.
                    double? setWidth = null;
                    double? setHeight = null;
                    Boolean rePositionOnX = false;
                    Boolean rePositionOnY = false;

                    // The raw pointer deltas are kept apart from changeX and changeY, which are
                    // rewritten below as size changes. RepositionNote needs the pointer movement,
                    // not the size change.
                    Double mouseX = changeX;
                    Double mouseY = changeY;

                    switch (_mouseActionData.AnnotationPart)
                    {
                        case AnnotationDataPointer.TopLeft:
                            rePositionOnX = true;
                            setWidth = curWidth - changeX;
                            rePositionOnY = true;
                            setHeight = curHeight - changeY;
                            break;
                        case AnnotationDataPointer.Top:
                            rePositionOnY = true;
                            setHeight = curHeight - changeY;
                            break;
                        case AnnotationDataPointer.TopRight:
                            setWidth = curWidth + changeX;
                            rePositionOnY = true;
                            setHeight = curHeight - changeY;
                            break;
                        case AnnotationDataPointer.Left:
                            rePositionOnX = true;
                            setWidth = curWidth - changeX;
                            break;
                        case AnnotationDataPointer.Right:
                            setWidth = curWidth + changeX;
                            break;
                        case AnnotationDataPointer.BottomLeft:
                            rePositionOnX = true;
                            setWidth = curWidth - changeX;
                            setHeight = curHeight + changeY;
                            break;
                        case AnnotationDataPointer.Bottom:
                            setHeight = curHeight + changeY;
                            break;
                        case AnnotationDataPointer.BottomRight:
                            setWidth = curWidth + changeX;
                            setHeight = curHeight + changeY;
                            break;
                    }

                    Boolean changed = false;
                    // A size below the control's minimum is rejected for that axis only. Zeroing
                    // both deltas for that axis stops the anchor and the note from shifting along
                    // it, while the other axis can still resize.
                    if (setWidth != null && setWidth >= noteControl.MinWidth)
                    {
                        noteControl.ViewModel.Width = setWidth.Value;
                        // changeX becomes the signed size change. For a left handle that is minus
                        // the pointer delta, which the reposition branch below subtracts again.
                        changeX = setWidth.Value - curWidth;
                        changed = true;
                    }
                    else
                    {
                        changeX = 0;
                        mouseX = 0;
                    }

                    if (setHeight != null && setHeight >= noteControl.MinHeight)
                    {
                        noteControl.ViewModel.Height = setHeight.Value;
                        changeY = setHeight.Value - curHeight;
                        changed = true;
                    }
                    else
                    {
                        changeY = 0;
                        mouseY = 0;
                    }

                    if (changed)
                    {
                        // In either case the new anchor follows the pointer. With anchor X = 300
                        // and a move of +10: a left handle gives width 190, changeX = -10 and x =
                        // 300 - (-10) = 310; a right handle gives changeX = +10 and x = 310.
                        if (rePositionOnX)
                        {
                            x = _mouseActionData.DataPoint.Value.X - changeX;
                        }
                        else
                        {
                            x = _mouseActionData.DataPoint.Value.X + changeX;
                        }
                        if (rePositionOnY)
                        {
                            y = _mouseActionData.DataPoint.Value.Y - changeY;
                        }
                        else
                        {
                            y = _mouseActionData.DataPoint.Value.Y + changeY;
                        }
                        // Here the anchor is clamped to the full plot bounds, without the 40-pixel
                        // and font-size margins used for the pointer above.
                        if (x < PlotLeft)
                        {
                            x = PlotLeft;
                        }else if (x > PlotRight)
                        {
                            x = PlotRight;
                        }
                        if (y < PlotTop)
                        {
                            y = PlotTop;
                        }else if (y > PlotBottom)
                        {
                            y = PlotBottom;
                        }

                        if (rePositionOnX || rePositionOnY)
                        {
                            // Only the axes whose near edge moved get a position shift. A TopRight
                            // resize, for example, sends X = 0 and the vertical pointer delta.
                            FlexChartMouseAction mouseAction = new FlexChartMouseAction(this, MouseActionPosition.AnnotationDrag) { X = rePositionOnX ? mouseX : 0, Y = rePositionOnY ? mouseY : 0 };
                            noteControl.ViewModel.RepositionNote(mouseAction, true);
                            _mouseActionData.ActionStarted = true;
                        }

                        _mouseActionData.DataPoint = new Point(x, y);
                    }
                    
                }
            }

        }

        /// <summary>
        /// Finds the note control that holds the event's original source and reports which resize
        /// part the pointer is on. The resize grips lie on a rectangle inset 22 pixels from the
        /// control's edges. Corners are 7-pixel squares and are tested before the 5-pixel edge
        /// bands, so they take priority. For example, on a 200x100 note the inset rectangle spans
        /// (22,22) to (178,78): point (25,25) is TopLeft, (25,50) is Left, and (100,50) is None,
        /// which means the body. A note in edit mode is still returned, with part None.
        /// </summary>
        private (GraphNoteControl, AnnotationDataPointer) MouseIsOnAnnotation(MouseEventArgs e)
        {
            GraphNoteControl graphNote = null;
            AnnotationDataPointer onAnnotationPart = AnnotationDataPointer.None;

            if (e.OriginalSource is DependencyObject)
            {
                graphNote = PHDWinWPFHelper.TryFindParent<GraphNoteControl>((DependencyObject)e.OriginalSource);
                if (graphNote != null && !graphNote.IsInEditMode)
                {
                    Rect r = new Rect(0, 0, graphNote.ActualWidth, graphNote.ActualHeight);
                    r.Inflate(-22, -22);
                    Point p = e.GetPosition(graphNote);
                    if (p.X >= r.Left && p.X < r.Left + 7 && p.Y >= r.Top && p.Y < r.Top + 7)
                    {
                        onAnnotationPart = AnnotationDataPointer.TopLeft;
                    }else if (p.X > r.Right - 7 && p.X <= r.Right && p.Y >= r.Top && p.Y < r.Top + 7)
                    {
                        onAnnotationPart = AnnotationDataPointer.TopRight;
                    }else if (p.X >= r.Left && p.X < r.Left + 7 && p.Y > r.Bottom - 7 && p.Y <= r.Bottom)
                    {
                        onAnnotationPart = AnnotationDataPointer.BottomLeft;
                    }else if (p.X > r.Right - 7 && p.X <= r.Right && p.Y > r.Bottom - 7 && p.Y <= r.Bottom)
                    {
                        onAnnotationPart = AnnotationDataPointer.BottomRight;
                    }else if (p.X >= r.Left && p.X < r.Left + 5)
                    {
                        onAnnotationPart = AnnotationDataPointer.Left;
                    }
                    else if (p.X > r.Right - 5 && p.X <= r.Right)
                    {
                        onAnnotationPart = AnnotationDataPointer.Right;
                    }
                    else if (p.Y >= r.Top && p.Y < r.Top + 5)
                    {
                        onAnnotationPart = AnnotationDataPointer.Top;
                    }
                    else if (p.Y > r.Bottom - 5 && p.Y <= r.Bottom)
                    {
                        onAnnotationPart = AnnotationDataPointer.Bottom;
                    }
                }
            }
            return (graphNote, onAnnotationPart);
        }

        /// <summary>
        /// Sets the cursor for the annotation part under the pointer: a hand and an edit hint for
        /// the body, and the matching diagonal, vertical or horizontal sizing cursor for corners
        /// and edges. It returns true whenever the pointer is over a note. A note in edit mode is
        /// reported as handled without changing the cursor.
        /// </summary>
        private Boolean HandleMouseOverAnnotation(MouseEventArgs e)
        {
            var tuple = MouseIsOnAnnotation(e);
            if (tuple.Item1 != null)
            {
                if (tuple.Item1.IsInEditMode)
                {
                    return true;
                }
                switch (tuple.Item2)
                {
                    case AnnotationDataPointer.None:
                        Chart.Cursor = Cursors.Hand;
                        this.ChartToolTip = "Double-click to edit note.";

                        break;
                    case AnnotationDataPointer.TopLeft:
                    case AnnotationDataPointer.BottomRight:
                        Chart.Cursor = Cursors.SizeNWSE;
                        break;
                    case AnnotationDataPointer.TopRight:
                    case AnnotationDataPointer.BottomLeft:
                        Chart.Cursor = Cursors.SizeNESW;
                        break;
                    case AnnotationDataPointer.Top:
                    case AnnotationDataPointer.Bottom:
                        Chart.Cursor = Cursors.SizeNS;
                        break;
                    case AnnotationDataPointer.Left:
                    case AnnotationDataPointer.Right:
                        Chart.Cursor = Cursors.SizeWE;
                        break;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shows a tooltip for the first described symbol within 10 pixels of the pointer. Products
        /// are checked in AxisProducts order, and within each product the history, then daily, then
        /// projection symbols, each only when shown. Each product is passed as the y axis used to
        /// turn symbol data into pixels.
        /// </summary>
        private Boolean HandleMouseOverSymbol(Point mousePoint)
        {
            foreach (YAxisProduct yAxisProduct in AxisProducts)
            {
                if (yAxisProduct.Product.ShowHistorySymbols && ShowToolTipOnPoint(mousePoint, yAxisProduct.Product.HistorySymbolPoints, yAxisProduct, 10))
                {
                    return true;
                }
                else if (yAxisProduct.Product.ShowDailySymbols && ShowToolTipOnPoint(mousePoint, yAxisProduct.Product.DailySymbolPoints, yAxisProduct, 10))
                {
                    return true;
                }
                else if (yAxisProduct.Product.ShowProjectionSymbols && ShowToolTipOnPoint(mousePoint, yAxisProduct.Product.ProjectionSymbolPoints, yAxisProduct, 10))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks the points in order and stops at the first match. Points without a description can
        /// never show a tooltip, and points that map outside the plot area are skipped, so hidden
        /// symbols do not react.
        /// </summary>
        private Boolean ShowToolTipOnPoint(Point mousePoint, SeriesData data, Axis yAxis, double offset)
        {
            foreach (SegmentDataPoint dataPoint in data)
            {
                if (!string.IsNullOrEmpty(dataPoint.Description))
                {
                    Point p = DataToPoint(dataPoint.GetPoint(), yAxis);
                    if (!PointIsOffPlotArea(p))
                    {
                        if (MousePointIsOnSymbolPoint(mousePoint, p, offset))
                        {
                            ChartToolTip = dataPoint.Description;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Handles a click on an axis. A click on a y-axis title asks to edit that product, on a
        /// single or a double click alike. A double-click on a y axis asks for a reset, and one on
        /// the x axis calls OnXAxisDoubleClick. A single click stores the hit as drag state
        /// anchored at the press point and captures the mouse, so the drag keeps getting mouse
        /// events outside the chart. It returns true for any axis hit, even when no event is
        /// raised.
        /// </summary>
        private Boolean HandleMouseDownOnAxis(Point mouseDownPoint, Boolean isDoubleClick)
        {
            ChartHitTestData mouseAction = MouseIsOnAxis(mouseDownPoint);
            if (mouseAction != null)
            {
                if (mouseAction.IsYAxisTitle)
                {
                    if (this.MouseInteraction != null)
                    {
                        this.MouseInteraction(this, new GraphMouseActionArgs(mouseAction.GraphProduct, new FlexChartMouseAction(this, MouseActionPosition.EditProduct)));
                    }
                }
                else
                {
                    if (isDoubleClick)
                    {
                        if (mouseAction.IsYAxis)
                        {
                            if (this.MouseInteraction != null)
                            {
                                this.MouseInteraction(this, new GraphMouseActionArgs(mouseAction.GraphProduct, new FlexChartMouseAction(this, MouseActionPosition.ResetYAxis)));
                            }
                        }
                        else if (mouseAction.IsXAxis)
                        {
                            OnXAxisDoubleClick(mouseAction.ChartAxis);
                        }
                    }
                    else
                    {
                        _mouseActionData = mouseAction;
                        _mouseActionData.DataPoint = new Point(mouseDownPoint.X, mouseDownPoint.Y);
                        if (_mouseActionData.IsYAxis)
                        {
                            if (MouseInteraction != null)
                            {
                                // The press position is handed to the product before Select is
                                // raised. This happens only when there is a subscriber.
                                mouseAction.GraphProduct.SetMouseDownInfo(mouseDownPoint.Y);
                                MouseInteraction(this, new GraphMouseActionArgs(mouseAction.GraphProduct, new FlexChartMouseAction(this, MouseActionPosition.Select )));
                            }
                        }
                        else if (_mouseActionData.IsXAxis)
                        {
                            if (MouseInteraction != null)
                            {
                                FlexChartMouseAction mouseAction2 = new FlexChartMouseAction(this, MouseActionPosition.XAxisMouseDown) { X = mouseDownPoint.X, Y = mouseDownPoint.Y };
                                MouseInteraction(this, new GraphMouseActionArgs(mouseAction2));
                            }
                        }
                        this.Chart.CaptureMouse();
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts a segment edit from a hot point of the selected series. It is skipped in walk
        /// mode. A hit on a zero segment is taken without any action. A double-click clears the
        /// drag state once the event is raised, and a single click keeps it and captures the mouse
        /// for the following moves.
        /// </summary>
        private Boolean HandleMouseDownOnHotPoint(Point mouseDownPoint, Boolean isDoubleClick)
        {
            if (InWalkMode)
            {
                return false;
            }
            
            ChartHitTestData mouseAction = MouseIsOnSelectedSeriesHotPoint(mouseDownPoint);
            if (mouseAction != null && mouseAction.HotPoint != HotPointPosition.None && this.SelectedSegment != null)
            {
                if (this.SelectedSegment.IsZeroSegment)
                {
                    return true;
                }
                _mouseActionData = mouseAction;
                // When SeriesAreSequential holds for the selected segment and the hit segment, in
                // the order used here, the hit is rewritten onto the selected segment with the
                // opposite hot point. A point shared by two joined segments is then edited as part
                // of the selected one.
                if (_mouseActionData.HotPoint == HotPointPosition.Left)
                {
                    if (SeriesAreSequential(this.SelectedSegment, _mouseActionData.SegmentData))
                    {
                        _mouseActionData.HotPoint = HotPointPosition.Right;
                        _mouseActionData.SegmentData = SelectedSegment;
                    }
                }
                else if (_mouseActionData.HotPoint == HotPointPosition.Right)
                {
                    if (SeriesAreSequential(_mouseActionData.SegmentData, this.SelectedSegment))
                    {
                        _mouseActionData.HotPoint = HotPointPosition.Left;
                        _mouseActionData.SegmentData = SelectedSegment;
                    }
                }

                MouseActionPosition mousePosition = isDoubleClick ? MouseActionPosition.SegmentDoubleClick : MouseActionPosition.SegmentMouseDown;

                if (IsSegmentEditAction)
                {
                    if (OnSegmentMouseAction(mouseDownPoint, mousePosition))
                    {
                        if (isDoubleClick)
                        {
                            _mouseActionData = null;
                        }
                        else
                        {
                            this.Chart.CaptureMouse();
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Starts a Dmin marker drag, skipped in walk mode and only while a segment is selected.
        /// The stored hit is flagged IsDmin, because OnDminMarkerMouseAction rejects hits without
        /// that flag.
        /// </summary>
        private Boolean HandleMouseDownOnDMinMarker(Point mouseDownPoint)
        {
            if (InWalkMode)
            {
                return false;
            }
            ChartHitTestData mouseAction = MouseIsOnDMinMarker(mouseDownPoint);
            if (mouseAction != null && this.SelectedSegment != null)
            {
                _mouseActionData = mouseAction;
                _mouseActionData.IsDmin = true;

                if (OnDminMarkerMouseAction(mouseDownPoint, MouseActionPosition.DminMouseDown))
                {
                    this.Chart.CaptureMouse();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Works only while a reference line is selected. Passing true makes OnSegmentMouseAction
        /// take the y axis from that line rather than from a segment product, and the mouse is
        /// captured only when the action was raised.
        /// </summary>
        private Boolean HandleMouseDownOnSelectedReferenceLineHotPoint(Point mouseDownPoint)
        {
            if (!ReferenceLineIsSelected)
            {
                return false;
            }

            ChartHitTestData mouseAction = MouseIsOnSelectedReferenceLineHotPoint(mouseDownPoint);
            if (mouseAction != null && mouseAction.HotPoint != HotPointPosition.None)
            {
                _mouseActionData = mouseAction;

                if (IsReferenceLineEditAction)
                {
                    if (OnSegmentMouseAction(mouseDownPoint, MouseActionPosition.SegmentMouseDown, true))
                    {
                        this.Chart.CaptureMouse();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Selects the segment under the pointer and forwards the click count from the hit test. A
        /// click on the segment that is already selected is not consumed while any reference lines
        /// exist, so other handlers can take it. Any other segment hit first deselects a selected
        /// reference line and returns true, even without a subscriber. If no segment is hit, a
        /// non-base product hit raises Select and returns true only when a subscriber exists.
        /// </summary>
        private Boolean HandleMouseDownOnSegment(Point mouseDownPoint)
        {
            Int32? clickCount;
            GraphSegmentData mouseHit = MouseIsOnSegment(mouseDownPoint, out clickCount);
            if (mouseHit != null)
            {
                if (mouseHit.Product == this.SelectedProduct && mouseHit == SelectedSegment)
                {
                    if (_referenceLineNames.Any())
                    {
                        return false;
                    }
                }
                if (ReferenceLineIsSelected) SelectReferenceLineSeries(null);
                if (this.MouseInteraction != null)
                {
                    this.MouseInteraction(this, new GraphMouseActionArgs(mouseHit, new FlexChartMouseAction(this, MouseActionPosition.Select), clickCount));
                    return true;
                }
                return true;
            }
            IGraphProductViewModel mouseProductHit = MouseIsOnNonBaseProduct(mouseDownPoint);
            if (mouseProductHit != null)
            {
                if (this.MouseInteraction != null)
                {
                    this.MouseInteraction(this, new GraphMouseActionArgs(mouseProductHit, new FlexChartMouseAction(this, MouseActionPosition.Select)));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A click on another case's segment toggles it: SelectCase if it is not selected yet,
        /// otherwise DeselectCase, with the case id attached. A click on the current case is not
        /// consumed. Any other case hit returns true, even without a subscriber.
        /// </summary>
        private Boolean HandleMouseDownOnCaseSegment(Point mouseDownPoint)
        {
            CaseSeriesData mouseHit = MouseIsOnCaseSegment(mouseDownPoint);
            if (mouseHit != null)
            {
                if (mouseHit.CaseId == GraphManager.CurrentCaseId)
                {
                    return false;
                }
                if (this.MouseInteraction != null)
                {
                    MouseActionPosition mouseAction = MouseActionPosition.SelectCase;
                    if (CaseSegmentIsSelected(mouseHit.Product, mouseHit.CaseId))
                    {
                        mouseAction = MouseActionPosition.DeselectCase;
                    }

                    this.MouseInteraction(this, new GraphMouseActionArgs(mouseHit.Product, new FlexChartMouseAction(this, mouseAction) { CaseId = mouseHit.CaseId }));
                    return true;
                }
                return true;
            }
            return false; 
        }


        /// <summary>
        /// Finds the first reference line, in _referenceLineNames order, whose hot point or body is
        /// under the pointer. The body test uses only the first and last data points, as one
        /// straight line between them, so lines with fewer than two points can be hit only through
        /// a hot point. With no match, the result falls back to segmentSelectedCheckRefLine. The
        /// finally block resets that flag on every exit, exceptions included, so it affects a
        /// single click only.
        /// </summary>
        private Boolean HandleMouseDownOnReferenceLine(Point mouseDownPoint)
        {
            try
            {
                String selectedRefLineName = null;

                foreach ((String name, ReferenceLineType type) in _referenceLineNames)
                {
                    Series refLine = GetReferenceLineSeries(name);
                    if (refLine != null)
                    {
                        if (MouseIsOnSeriesHotPoint(mouseDownPoint, refLine) != HotPointPosition.None)
                        {
                            selectedRefLineName = name;
                            break;
                        }
                        else
                        {
                            SeriesData data = refLine.ItemsSource as SeriesData;
                            if (data != null && data.Count >= 2)
                            {
                                Point startPt = DataToPoint(data[0].GetPoint(), refLine);
                                Point endPt = DataToPoint(data[data.Count - 1].GetPoint(), refLine);
                                Double dist;
                                if (MouseIsOnLine(mouseDownPoint, startPt, endPt, out dist))
                                {
                                    selectedRefLineName = name;
                                    break;
                                }
                            }
                        }
                    }
                }


                if (!String.IsNullOrEmpty(selectedRefLineName))
                {
                    if (MouseInteraction != null)
                    {
                        MouseInteraction(this, new GraphMouseActionArgs(selectedRefLineName, new FlexChartMouseAction(this, MouseActionPosition.Select)));
                        return true;
                    }
                }
                if (segmentSelectedCheckRefLine)
                {
                    return true;
                }
                return false;

            }
            finally
            {
                segmentSelectedCheckRefLine = false;
            }
        }

        /// <summary>
        /// Raises a click with the label of the first marker in ShadedMarkers whose bounds contain
        /// the point. Where markers overlap, list order decides which one wins. With no subscriber
        /// it returns false without testing any marker.
        /// </summary>
        private Boolean HandleMouseDownOnShadedMarkers(Point mouseDownPoint)
        {
            if (MouseInteraction == null)
            {
                return false;
            }

            foreach (ShadedMarkerData markerData in ShadedMarkers)
            {
                if (markerData.PointIsInBounds(mouseDownPoint))
                {
                    this.MouseInteraction(this, new GraphMouseActionArgs(markerData.Label, new FlexChartMouseAction(this, MouseActionPosition.ShadedMarkerClick)));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Stores a walk point hit and raises its mouse-down or double-click action. A double-click
        /// then clears the drag state, and a single click captures the mouse so the walk point can
        /// be dragged.
        /// </summary>
        private Boolean HandleMouseDownOnWalkPoint(Point mouseDownPoint, Boolean isDoubleClick)
        {
            ChartHitTestData mouseAction = MouseIsOnWalkPoint(mouseDownPoint);
            if (mouseAction != null && mouseAction.IsWalkPoint)
            {
                _mouseActionData = mouseAction;
                MouseActionPosition mousePosition = isDoubleClick ? MouseActionPosition.WalkPointDoubleClick : MouseActionPosition.WalkPointMouseDown;
                OnWalkPointMouseAction(mouseDownPoint, mousePosition);
                if (isDoubleClick)
                {
                    _mouseActionData = null;
                }
                else
                {
                    this.Chart.CaptureMouse();
                }
                return true;
            }
            return false; 
        }
    }
}
