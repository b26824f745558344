/*
 * Design-time adorner for a PRIVARAGrid whose Content is a Grid. It draws an outline, a
 * translucent bar above the grid for columns and one to its left for rows, a thumb on each inner
 * divider, a type toggle button for each column and row, and an orange tracking marker. Pressing
 * on a bar either starts dragging the divider thumb under the pointer or asks the designer's
 * GridHandler to add a column or row at that pixel position. Releasing after a drag passes the
 * thumb's offset to ResizeColumn or ResizeRow. Each change is followed by RepopulateGridInfo and a
 * re-measure of the inner grid. Call InvalidateAdorners after the definitions change so the thumbs
 * are rebuilt.
 */
namespace PRIVARA.Controls.Form_Builder.ControlsFactory.Adorners
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using PRIVARA.Controls.Windows.Surface;
    using PRIVARA.Core;
    using PRIVARA.Core.Extensions;

    public class GridAdorner : DesignerAdorner
    {
        /// <summary>
        /// The brushes are copied into children when PopulateVisualChildren runs, not bound. A
        /// later change reaches only thumbs rebuilt afterwards; the outline and bars keep the brush
        /// they were created with.
        /// </summary>
        public static readonly DependencyProperty AdornerElementStrokeProperty = DependencyProperty.Register("AdornerElementStroke", typeof(Brush), typeof(GridAdorner), new UIPropertyMetadata(Brushes.CornflowerBlue));
        public static readonly DependencyProperty AdornerElementFillProperty = DependencyProperty.Register("AdornerElementFill", typeof(Brush), typeof(GridAdorner), new UIPropertyMetadata(Brushes.White));

        private readonly PRIVARAGrid _adornedGrid;
        /// <summary>
        /// True once this adorner has captured the mouse to the bar, so capture is taken once and
        /// released on mouse up or when the pointer leaves.
        /// </summary>
        private bool _topBarHasMouseCaptured = false;
        private bool _leftBarHasMouseCaptured = false;
        /// <summary>
        /// Pointer position in bar coordinates at mouse down; the drag offset is measured from
        /// here.
        /// </summary>
        private double _lastTopBarMouseDownLeft;
        private double _lastLeftBarMouseDownTop;
        /// <summary>
        /// Index into _columnThumbs (or _rowThumbs) of the divider being dragged, where -1 means no
        /// drag is in progress.
        /// </summary>
        private int _columnDragIndex = -1;
        private int _rowDragIndex = -1;
        private Rectangle _topBar;
        private Rectangle _leftBar;
        private Rectangle _outlineRect;
        private readonly List<GridColumnThumb> _columnThumbs = new List<GridColumnThumb>();
        private readonly List<GridRowThumb> _rowThumbs = new List<GridRowThumb>();
        private readonly List<ColumnTypeToggleButton> _columnTypeButtons = new List<ColumnTypeToggleButton>();
        private readonly List<RowTypeToggleButton> _rowTypeButtons = new List<RowTypeToggleButton>();
        /// <summary>
        /// Hidden orange markers that follow the pointer over empty parts of a bar to preview where
        /// a new column or row would go. They are created once and reused across repopulations.
        /// </summary>
        private GridColumnThumb _columnTrackThumb;
        private GridRowThumb _rowTrackThumb;


        public GridAdorner(PRIVARAGrid adornedElement, DesignSurfaceViewModel surfaceViewModel)
            : base(adornedElement, surfaceViewModel)
        {
            _adornedGrid = adornedElement;
            // Children must exist before the first layout pass, because ArrangeOverride only
            // positions elements already in the lists.
            PopulateVisualChildren();
        }

        #region Dependency Properties

        public Brush AdornerElementStroke
        {
            get
            {
                return (Brush)GetValue(AdornerElementStrokeProperty);
            }
            set
            {
                SetValue(AdornerElementStrokeProperty, value);
            }
        }

        public Brush AdornerElementFill
        {
            get
            {
                return (Brush)GetValue(AdornerElementFillProperty);
            }
            set
            {
                SetValue(AdornerElementFillProperty, value);
            }
        }

        #endregion

        #region Arranging

        /// <summary>
        /// Positions are relative to the adorned element. Each bar is 9 thick and starts 16 outside
        /// the grid, and each divider thumb is centred on a running total of row heights or column
        /// widths. Example: rows of 40 and 60 with a thumb 8 high give the first thumb a rect top
        /// of 40 - 4 = 36.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (_outlineRect != null)
            {
                _outlineRect.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));
            }
            if (_topBar != null)
            {
                _topBar.Arrange(new Rect(0, -16, finalSize.Width, 9));
            }
            if (_leftBar != null)
            {
                _leftBar.Arrange(new Rect(-16, 0, 9, finalSize.Height));
            }

            if (_columnTrackThumb != null)
            {
                // The tracker is always arranged at offset 0; the mouse-move handlers move it with
                // a RenderTransform.
                _columnTrackThumb.Arrange(new Rect(0, -16, _columnTrackThumb.DesiredSize.Width, finalSize.Height + 16));
            }

            if (_rowTrackThumb != null)
            {
                _rowTrackThumb.Arrange(new Rect(-16, 0, finalSize.Width + 16, _rowTrackThumb.DesiredSize.Height));
            }

            // Row thumb i comes after row i, because AboveRowDefinition is row i, so its own row's
            // height is added before it is placed.
            var sumHeight = 0.0;
            foreach (var rowThumb in _rowThumbs)
            {
                sumHeight += rowThumb.AboveRowDefinition.ActualHeight;
                var rect = new Rect(-16, sumHeight - rowThumb.DesiredSize.Height / 2, finalSize.Width + 16, rowThumb.DesiredSize.Height);
                rowThumb.Arrange(rect);
            }

            var sumWidth = 0.0;
            foreach (var columnHeader in _columnThumbs)
            {
                sumWidth += columnHeader.LeftColumnDefinition.ActualWidth;
                var rect = new Rect(sumWidth - columnHeader.DesiredSize.Width / 2, -16, columnHeader.DesiredSize.Width, finalSize.Height + 16);
                columnHeader.Arrange(rect);
            }

            // Type buttons are centred on their row or column, 20 outside the grid. Example:
            // columns 100 and 50 wide with 30-wide buttons give x = 0 + 50 - 15 = 35 and x = 100 +
            // 25 - 15 = 110.
            sumHeight = 0.0;
            foreach (var rowHeader in _rowTypeButtons)
            {
                var buttonHeight = rowHeader.DesiredSize.Height;
                var buttonWidth = rowHeader.DesiredSize.Width;
                var rowHeight = rowHeader.ActualRowHeight;

                // x = -20 - buttonWidth puts the button's right edge 20 left of the grid.
                var rect = new Rect(-20.0 - buttonWidth, sumHeight + (rowHeight / 2) - (buttonHeight / 2), buttonWidth, buttonHeight);
                rowHeader.Arrange(rect);
                sumHeight += rowHeader.ActualRowHeight;
            }

            sumWidth = 0.0;
            foreach (var columnHeader in _columnTypeButtons)
            {
                var buttonHeight = columnHeader.DesiredSize.Height;
                var buttonWidth = columnHeader.DesiredSize.Width;
                var colWidth = columnHeader.ActualColumnWidth;

                var rect = new Rect(sumWidth + (colWidth / 2) - (buttonWidth / 2), -20 - buttonHeight, buttonWidth, buttonHeight);
                columnHeader.Arrange(rect);
                sumWidth += columnHeader.ActualColumnWidth;
            }

            return base.ArrangeOverride(finalSize);
        }

        #endregion

        /// <summary>
        /// Call after rows or columns are added or removed. The grid is invalidated, the thumbs and
        /// buttons are rebuilt from the current definitions, and then this adorner's own layout is
        /// invalidated so ArrangeOverride places the new children.
        /// </summary>
        public void InvalidateAdorners()
        {
            _adornedGrid.InvalidateArrange();
            _adornedGrid.InvalidateMeasure();

            PopulateVisualChildren();
            
            InvalidateAdornerLayout();
        }

        /// <summary>
        /// Only reschedules measure, arrange and render, without rebuilding children. This is
        /// enough when sizes change but the number of definitions does not.
        /// </summary>
        public void InvalidateAdornerLayout() {
            InvalidateArrange();
            InvalidateMeasure();
            InvalidateVisual();
        }

        /// <summary>
        /// Rebuilds the visual children in z-order, since later additions render on top and the
        /// tracking markers go last. The outline, bars and trackers are created once, so their
        /// handlers are attached only once. Divider thumbs and type buttons are recreated on every
        /// call.
        /// </summary>
        private void PopulateVisualChildren()
        {
            VisualChildren.Clear();

            if (_outlineRect == null)
            {
                _outlineRect = new Rectangle
                {
                    Stroke = AdornerElementStroke,
                    StrokeThickness = 1
                };
            }
            VisualChildren.Add(_outlineRect);

            if (_topBar == null)
            {
                _topBar = new Rectangle
                    {
                        Fill = AdornerElementStroke,
                        Opacity = 0.33,
                        Height = 9,
                        Cursor = Cursors.Arrow
                    };
                _topBar.MouseMove += TopBarMouseMoveHandler;
                _topBar.PreviewMouseDown += TopBarMouseDownHandler;
                _topBar.PreviewMouseUp += TopBarMouseUpHandler;
            }
            VisualChildren.Add(_topBar);

            if (_leftBar == null)
            {
                _leftBar = new Rectangle
                {
                    Fill = AdornerElementStroke,
                    Opacity = 0.33,
                    Width = 9
                };
                
                _leftBar.MouseMove += LeftBarMouseMoveHandler;
                _leftBar.PreviewMouseDown += LeftBarMouseDownHandler;
                _leftBar.PreviewMouseUp += LeftBarMouseUpHandler;
            }
            VisualChildren.Add(_leftBar);


            // The thumb lists are emptied even when the content is not a Grid, so a non-grid
            // content gets only the outline and bars.
            _columnThumbs.Clear();
            _rowThumbs.Clear();

            var grid = _adornedGrid.Content.As<Grid>();
            if (grid != null)
            {
                _rowThumbs.Clear();
                // Thumbs go only between neighbouring definitions: N rows give N-1 thumbs, and a
                // single-row grid gets none.
                for (var i = 0; i < grid.RowDefinitions.Count - 1; i++)
                {
                    var rowThumb = new GridRowThumb(
                        grid,
                        grid.RowDefinitions[i],
                        grid.RowDefinitions[i + 1])
                        {
                            Stroke = AdornerElementStroke,
                            Fill = AdornerElementFill
                        };

                    // A resource reference, so the style is looked up by key and follows later
                    // changes to that resource.
                    rowThumb.SetResourceReference(StyleProperty, "GridRowAdornerThumbStyle");
                    VisualChildren.Add(rowThumb);
                    _rowThumbs.Add(rowThumb);
                }

                _columnThumbs.Clear();
                for (var i = 0; i < grid.ColumnDefinitions.Count - 1; i++)
                {
                    var colThumb = new GridColumnThumb(
                        grid,
                        grid.ColumnDefinitions[i],
                        grid.ColumnDefinitions[i + 1])
                        {
                            Stroke = AdornerElementStroke,
                            Fill = AdornerElementFill
                        };

                    colThumb.SetResourceReference(StyleProperty, "GridColumnAdornerThumbStyle");
                    VisualChildren.Add(colThumb);
                    _columnThumbs.Add(colThumb);
                }

                _columnTypeButtons.Clear();
                var idx = 0;
                foreach (var column in grid.ColumnDefinitions)
                {
                    // Each button gets its index together with this adorner and the grid.
                    var button = new ColumnTypeToggleButton(column, idx, this, grid);
                    VisualChildren.Add(button);
                    _columnTypeButtons.Add(button);
                    idx++;
                }

                _rowTypeButtons.Clear();
                idx = 0;
                foreach (var row in grid.RowDefinitions)
                {
                    var button = new RowTypeToggleButton(row, idx, this, grid);
                    VisualChildren.Add(button);
                    _rowTypeButtons.Add(button);
                    idx++;
                }

                // The tracker has null definitions because it marks no existing divider.
                if (_columnTrackThumb == null)
                {
                    _columnTrackThumb = new GridColumnThumb(
                        grid,
                        null,
                        null)
                    {
                        Stroke = Brushes.DarkOrange,
                        Fill = Brushes.DarkOrange,
                        Visibility = Visibility.Hidden
                    };
                    _columnTrackThumb.SetResourceReference(StyleProperty, "GridColumnAdornerThumbStyle");
                }

                VisualChildren.Add(_columnTrackThumb);

                if (_rowTrackThumb == null)
                {
                    _rowTrackThumb = new GridRowThumb(
                        grid)
                    {
                        Stroke = Brushes.DarkOrange,
                        Fill = Brushes.DarkOrange,
                        Visibility = Visibility.Hidden
                    };
                    _rowTrackThumb.SetResourceReference(StyleProperty, "GridRowAdornerThumbStyle");
                }

                VisualChildren.Add(_rowTrackThumb);
            }
        }

        #region Event Handlers
        /// <summary>
        /// Ends a column drag and does nothing when no drag is active. The X of the translation
        /// applied during the move is the pixel delta passed to ResizeColumn.
        /// </summary>
        private void TopBarMouseUpHandler(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (_columnDragIndex != -1)
            {
                var translateTransform = _columnThumbs[_columnDragIndex].RenderTransform.As<TranslateTransform>();
                var translateAmt = translateTransform != null ? translateTransform.X : 0.0;

                // The transform is removed so the thumb goes back to its arranged spot; the next
                // arrange places it at the resized divider.
                _columnThumbs[_columnDragIndex].RenderTransform = null;
                SurfaceViewModel.Designer.GridHandler.ResizeColumn(_adornedGrid, _columnDragIndex, translateAmt);

                Mouse.Capture(null);
                _columnDragIndex = -1;
                _topBarHasMouseCaptured = false;

                // Measuring at the current actual size makes the new definitions take effect at
                // once instead of waiting for the next layout pass.
                SurfaceViewModel.Designer.RepopulateGridInfo();
                if (_adornedGrid.Content != null)
                {
                    var innerGrid = _adornedGrid.Content.As<Grid>();
                    if (innerGrid != null)
                    {
                        innerGrid.InvalidateMeasure();
                        innerGrid.InvalidateArrange();
                        innerGrid.InvalidateVisual();
                        innerGrid.Measure(new Size(innerGrid.ActualWidth, innerGrid.ActualHeight));
                    }
                }
            }
        }

        /// <summary>
        /// Capturing to the top bar keeps move and up events coming while the pointer drags past
        /// the bar.
        /// </summary>
        private void TopBarMouseDownHandler(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (!_topBarHasMouseCaptured)
            {
                Mouse.Capture(_topBar);
                _topBarHasMouseCaptured = true;
            }

            _columnDragIndex = -1;
            var mousePosition = Mouse.GetPosition(_topBar);
            if (double.IsNaN(mousePosition.X))
            {
                return;
            }

            var mouseX = mousePosition.X;
            _lastTopBarMouseDownLeft = mouseX;

            // LayoutRect is in adorner coordinates and mouseX is in top-bar coordinates. Both
            // share x because the bar is arranged at x = 0.
            var anyOverlaps = _columnThumbs.Any(thumb => thumb.LayoutRect.X <= mouseX && thumb.LayoutRect.Right >= mouseX);
            if (anyOverlaps)
            {
                // The index is incremented before each test, so it stops on the first containing
                // thumb. Example: a hit on the second thumb gives 0 and then 1, and breaks at 1.
                // anyOverlaps guarantees the break is reached.
                foreach (var colThumb in _columnThumbs)
                {
                    _columnDragIndex++;
                    if (colThumb.LayoutRect.X <= mouseX)
                    {
                        if (colThumb.LayoutRect.Right >= mouseX)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                // Off every divider, so a press adds a new column at that x instead of starting a
                // drag.
                SurfaceViewModel.Designer.GridHandler.AddColumnAtPixelPosition(_adornedGrid, mouseX);

                SurfaceViewModel.Designer.RepopulateGridInfo();
                if (_adornedGrid.Content != null)
                {
                    var innerGrid = _adornedGrid.Content.As<Grid>();
                    if (innerGrid != null)
                    {
                        innerGrid.InvalidateMeasure();
                        innerGrid.InvalidateArrange();
                        innerGrid.InvalidateVisual();
                        innerGrid.Measure(new Size(innerGrid.ActualWidth, innerGrid.ActualHeight));
                    }
                }
            }

            // Marking the press handled stops it from routing further.
            mouseButtonEventArgs.Handled = true;
        }

        /// <summary>
        /// Because the bar holds capture, moves outside it still arrive here, which is how leaving
        /// is detected. When no drag is active, a pointer more than 4 outside the bar hides the
        /// tracker and releases capture.
        /// </summary>
        private void TopBarMouseMoveHandler(object s, MouseEventArgs e)
        {
            if (_columnTrackThumb == null)
            {
                return;
            }
            
            var mousePosition = Mouse.GetPosition(_topBar);
            if (_columnDragIndex == -1)
            {
                if (double.IsNaN(mousePosition.X) || mousePosition.X < -4 || mousePosition.X > _topBar.ActualWidth + 4 || mousePosition.Y < -4 || mousePosition.Y > _topBar.ActualHeight + 4)
                {
                    _columnTrackThumb.Visibility = Visibility.Hidden;
                    Mouse.Capture(null);
                    _topBarHasMouseCaptured = false;
                    return;
                }
            }

            var mouseX = mousePosition.X;
            if (!_topBarHasMouseCaptured)
            {
                Mouse.Capture(_topBar);
                _topBarHasMouseCaptured = true;
            }

            // Offset that centres the tracker on the pointer.
            var trackThumbOffset = mouseX - (_columnTrackThumb.ActualWidth / 2);

            var anyOverlaps = _columnThumbs.Any(thumb => thumb.LayoutRect.X <= mouseX && thumb.LayoutRect.Right >= mouseX);
            if (_columnDragIndex != -1)
            {
                _columnTrackThumb.Visibility = Visibility.Hidden;
                Mouse.SetCursor(Cursors.SizeWE);

                var columnToMove = _columnThumbs[_columnDragIndex];

                var maxLeft = columnToMove.LeftColumnDefinition.ActualWidth - 5;
                var maxRight = columnToMove.RightColumnDefinition.ActualWidth - 5;
                // The offset is clamped so neither neighbouring column drops below 5. Example: a
                // left column 100 wide, a press at 300 and a pointer at 150 give min(150, 95) =
                // 95, so -95.
                var double2 = mouseX < _lastTopBarMouseDownLeft ? (Math.Min(_lastTopBarMouseDownLeft - mouseX, maxLeft)) * -1 : Math.Min(mouseX - _lastTopBarMouseDownLeft, maxRight);

                // Only the thumb moves while dragging; the grid itself changes on mouse up.
                columnToMove.RenderTransform = new TranslateTransform(double2, 0);
            }
            else if (anyOverlaps)
            {
                Mouse.SetCursor(Cursors.SizeWE);
                _columnTrackThumb.Visibility = Visibility.Hidden;
            }
            else if (mouseX > 0.0 && mouseX < _topBar.ActualWidth - 1.0)
            {
                // Inside the bar and away from any divider, the tracker previews where a click
                // would add a column.
                Mouse.SetCursor(Cursors.Arrow);
                _columnTrackThumb.RenderTransform = new TranslateTransform(trackThumbOffset, 0);
                _columnTrackThumb.Visibility = Visibility.Visible;
            }
            else
            {
                // Falls back to this adorner's own Cursor near the bar ends.
                Mouse.SetCursor(Cursor);
                _columnTrackThumb.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Row version of TopBarMouseUpHandler, using the Y translation and ResizeRow.
        /// </summary>
        private void LeftBarMouseUpHandler(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (_rowDragIndex != -1)
            {
                var translateTransform = _rowThumbs[_rowDragIndex].RenderTransform.As<TranslateTransform>();
                var translateAmt = translateTransform != null ? translateTransform.Y : 0.0;

                _rowThumbs[_rowDragIndex].RenderTransform = null;
                SurfaceViewModel.Designer.GridHandler.ResizeRow(_adornedGrid, _rowDragIndex, translateAmt);
                _rowDragIndex = -1;

                Mouse.Capture(null);
                _leftBarHasMouseCaptured = false;

                SurfaceViewModel.Designer.RepopulateGridInfo();
                if (_adornedGrid.Content != null)
                {
                    var innerGrid = _adornedGrid.Content.As<Grid>();
                    if (innerGrid != null)
                    {
                        innerGrid.InvalidateMeasure();
                        innerGrid.InvalidateArrange();
                        innerGrid.InvalidateVisual();
                        innerGrid.Measure(new Size(innerGrid.ActualWidth, innerGrid.ActualHeight));
                    }
                }
            }
        }

        /// <summary>
        /// Row version of TopBarMouseDownHandler. The left bar is arranged at y = 0, so its Y
        /// matches the thumbs' LayoutRect.Y.
        /// </summary>
        private void LeftBarMouseDownHandler(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (!_leftBarHasMouseCaptured)
            {
                Mouse.Capture(_leftBar);
                _leftBarHasMouseCaptured = true;
            }

            _rowDragIndex = -1;
            var mousePosition = Mouse.GetPosition(_leftBar);
            if (double.IsNaN(mousePosition.Y))
            {
                return;
            }

            var mouseY = mousePosition.Y;
            _lastLeftBarMouseDownTop = mouseY;

            // Picks the thumb under the pointer the same way the column handler does; without a
            // hit, a row is added at mouseY.
            var anyOverlaps = _rowThumbs.Any(thumb => thumb.LayoutRect.Y <= mouseY && thumb.LayoutRect.Bottom >= mouseY);
            if (anyOverlaps)
            {
                foreach (var rowThumb in _rowThumbs)
                {
                    _rowDragIndex++;
                    if (rowThumb.LayoutRect.Y <= mouseY)
                    {
                        if (rowThumb.LayoutRect.Bottom >= mouseY)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                SurfaceViewModel.Designer.GridHandler.AddRowAtPixelPosition(_adornedGrid, mouseY);

                SurfaceViewModel.Designer.RepopulateGridInfo();
                if (_adornedGrid.Content != null)
                {
                    var innerGrid = _adornedGrid.Content.As<Grid>();
                    if (innerGrid != null)
                    {
                        innerGrid.InvalidateMeasure();
                        innerGrid.InvalidateArrange();
                        innerGrid.InvalidateVisual();
                        innerGrid.Measure(new Size(innerGrid.ActualWidth, innerGrid.ActualHeight));
                    }
                }
            }

            mouseButtonEventArgs.Handled = true;
        }
 
        /// <summary>
        /// Row version of TopBarMouseMoveHandler: it shows the row tracker, or drags the chosen row
        /// thumb vertically.
        /// </summary>
        private void LeftBarMouseMoveHandler(object s, MouseEventArgs e)
        {
            if (_rowTrackThumb == null)
            {
                return;
            }

            var mousePosition = Mouse.GetPosition(_leftBar);
            if (_rowDragIndex == -1)
            {
                if (double.IsNaN(mousePosition.X) || mousePosition.X < -4 || mousePosition.X > _leftBar.ActualWidth + 4 || mousePosition.Y < -4 || mousePosition.Y > _leftBar.ActualHeight + 4)
                {
                    _rowTrackThumb.Visibility = Visibility.Hidden;
                    Mouse.Capture(null);
                    _leftBarHasMouseCaptured = false;
                    return;
                }
            }

            var mouseY = mousePosition.Y;
            if (!_leftBarHasMouseCaptured)
            {
                Mouse.Capture(_leftBar);
                _leftBarHasMouseCaptured = true;
            }

            var trackThumbOffset = mouseY - (_rowTrackThumb.ActualHeight / 2);

            var anyOverlaps = _rowThumbs.Any(thumb => thumb.LayoutRect.Y <= mouseY && thumb.LayoutRect.Bottom >= mouseY);
            if (_rowDragIndex != -1)
            {
                _columnTrackThumb.Visibility = Visibility.Hidden;
                Mouse.SetCursor(Cursors.SizeNS);

                var rowToMove = _rowThumbs[_rowDragIndex];

                // Clamped so neither neighbouring row drops below 5 high. Example: a row above 40
                // high lets the pointer move at most 35 up from the press point.
                var maxUp = rowToMove.AboveRowDefinition.ActualHeight - 5;
                var maxDown = rowToMove.BelowRowDefinition.ActualHeight - 5;
                var double2 = mouseY < _lastLeftBarMouseDownTop ? (Math.Min(_lastLeftBarMouseDownTop - mouseY, maxUp)) * -1 : Math.Min(mouseY - _lastLeftBarMouseDownTop, maxDown);

                rowToMove.RenderTransform = new TranslateTransform(0, double2);
            }
            else if (anyOverlaps)
            {
                Mouse.SetCursor(Cursors.SizeNS);
                _rowTrackThumb.Visibility = Visibility.Hidden;
            }
            else if (mouseY > 0 && mouseY < _leftBar.ActualHeight - 1)
            {
                Mouse.SetCursor(Cursors.Arrow);
                _rowTrackThumb.RenderTransform = new TranslateTransform(0, trackThumbOffset);
                _rowTrackThumb.Visibility = Visibility.Visible;
            }
            else
            {
                Mouse.SetCursor(Cursor);
                _rowTrackThumb.Visibility = Visibility.Hidden;
            }
        }
        #endregion
    }
}
