/*
 * Resizes a design-surface element with eight thumbs placed over its corners and edges, and
 * carries the new size to other selected items and to a container's children. Each thumb's
 * DragDelta handler first fills in a missing size with the rendered size. It then works out the
 * new width and height from the drag change, copies that size to related items and refreshes the
 * designer's view model from the element. During a drag the handlers store the element and the
 * dragged handle in _element and _position. The PreviewMouseUp handler reads these to snap
 * position and size to a 10-unit grid, then resets them, while PreviewMouseDown and PreviewMouseUp
 * switch SurfaceViewModel.IsResizing on and off around the drag.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using PRIVARA.Controls.Form_Builder.ControlsFactory.Adorners;
using PRIVARA.Controls.Windows.Surface;
using PRIVARA.Core.Extensions;

namespace PRIVARA.Controls.Windows.Adorners
{
    /// <summary>
    /// Adorner for one element, which is passed to the base constructor together with the surface
    /// view model; ArrangeOverride places the thumbs again on every layout pass using the element's
    /// actual size.
    /// </summary>
    public class ResizeAllAdorner : DesignerAdorner
    {
        /// <summary>
        /// Names the handle being dragged; SnapToGrid uses it to decide whether to round the
        /// height, the width or both.
        /// </summary>
        private enum AdornedPosition
        {
            TopLeft,
            TopRight,
            BottomRight,
            BottomLeft,
            Top,
            Bottom,
            Left,
            Right
        }

        /// <summary>
        /// Used as the snapping step, as the smallest element size at which thumbs are arranged,
        /// and as the inset of the edge thumbs.
        /// </summary>
        private const int MinimumCellSize = 10;
        /// <summary>
        /// Element changed by the current drag. Every DragDelta handler sets it and mouse up clears
        /// it, so null means no drag changed anything.
        /// </summary>
        private UIElement _element;
        private readonly Thumb _topLeft;
        private readonly Thumb _topRight;
        private readonly Thumb _bottomLeft;
        private readonly Thumb _bottomRight;
        private readonly Thumb _left;
        private readonly Thumb _top;
        private readonly Thumb _right;
        private readonly Thumb _bottom;
        /// <summary>
        /// Last dragged handle. HandleTop never assigns it, so a top-edge drag depends on this
        /// default and on MouseUpHandler resetting it to Top.
        /// </summary>
        private AdornedPosition _position = AdornedPosition.Top;

        public ResizeAllAdorner(UIElement adornedElement, DesignSurfaceViewModel surfaceViewModel)
            : base(adornedElement, surfaceViewModel)
        {
            _topLeft = BuildAdornerCorner(AdornedPosition.TopLeft);
            _topRight = BuildAdornerCorner(AdornedPosition.TopRight);
            _bottomRight = BuildAdornerCorner(AdornedPosition.BottomRight);
            _bottomLeft = BuildAdornerCorner(AdornedPosition.BottomLeft);

            _left = BuildAdornerEdge(AdornedPosition.Left);
            _top = BuildAdornerEdge(AdornedPosition.Top);
            _right = BuildAdornerEdge(AdornedPosition.Right);
            _bottom = BuildAdornerEdge(AdornedPosition.Bottom);

            // BuildAdornerCorner already attached these two handlers to the bottom-right thumb, so
            // for that thumb each one runs twice; the second MouseUpHandler call returns early
            // because _element is already null.
            _bottomRight.PreviewMouseDown += MouseDownHandler;
            _bottomRight.PreviewMouseUp += MouseUpHandler;
            _bottomLeft.DragDelta += HandleBottomLeft;
            _bottomRight.DragDelta += HandleBottomRight;
            _topLeft.DragDelta += HandleTopLeft;
            _topRight.DragDelta += HandleTopRight;
            _right.DragDelta += HandleRight;
            _top.DragDelta += HandleTop;
            _left.DragDelta += HandleLeft;
            _bottom.DragDelta += HandleBottom;
        }

        private void MouseUpHandler(object sender, MouseButtonEventArgs e)
        {
            // Cleared before the null check, so the flag is reset even when the mouse goes down
            // and up without any drag.
            SurfaceViewModel.IsResizing = false;

            if (_element == null)
                return;

            // Snapping happens once, on release, so the element follows the mouse freely and only
            // its final position and size land on the grid.
            SnapToGrid(_element, _position);
            _position = AdornedPosition.Top;
            _element = null;
        }

        private void MouseDownHandler(object sender, MouseButtonEventArgs e)
        {
            SurfaceViewModel.IsResizing = true;
        }


        /// <summary>
        /// Walks a container's content and sets each child's width and height to its current
        /// ActualWidth and ActualHeight, recursing into children that are containers themselves.
        /// Non-container elements return at once. Sections are walked through each Section's
        /// ChildItemsContainer; other containers go through the Grid or ChildItemsContainer
        /// returned by GetContainerContentElement, and any other content is left alone.
        /// </summary>
        private void ResizeParentChildObjects(FrameworkElement element)
        {
            // ***************************************************
            // resize the container related elements 
            // when container manual resize occurs
            // ***************************************************
            // project: to make all the chiled objects resize
            // equal to container size
            // ***************************************************
            if (!element.IsContainerElement())
                return;

            // elements inside the container
            if (element is Sections sections)
            {
                foreach (var section in sections.Items)
                {
                    // A Section whose content is not a ChildItemsContainer is skipped.
                    if (((Section) section).Content is ChildItemsContainer container)
                    {
                        foreach (FrameworkElement item in container.Items)
                        {
                            // Turns the child's current rendered size into its set size, without
                            // the flag that the handlers pass when a left or top edge moves.
                            item.SetWidth(item.ActualWidth, false);
                            item.SetHeight(item.ActualHeight, false);

                            // resize the related containers child objects
                            ResizeParentChildObjects(item);
                        }
                    }
                }

                // Sections are fully handled above, so they never reach the general container path
                // below.
                return;
            }

            // For other containers the content element decides the walk: the children of a Grid,
            // or the items of a ChildItemsContainer.
            var containerContentElement = element.GetContainerContentElement();

            if (containerContentElement is Grid grid)
            {
                foreach (FrameworkElement item in grid.Children)
                {
                    item.SetWidth(item.ActualWidth, false);
                    item.SetHeight(item.ActualHeight, false);

                    // resize the related containers child objects
                    ResizeParentChildObjects(item);
                }
            }
            else if (containerContentElement is ChildItemsContainer container)
            {
                // resize the container children
                foreach (FrameworkElement item in container.Items)
                {
                    item.SetWidth(item.ActualWidth, false);
                    item.SetHeight(item.ActualHeight, false);

                    // resize the related containers child objects
                    ResizeParentChildObjects(item);
                }
            }
        }

        /// <summary>
        /// Handles what follows from a resize. First the adorned element's own container children
        /// are refreshed. Then every other selected object that can be resized and is not locked
        /// takes on the adorned element's width and height. resizeLeft and resizeUp are the flags
        /// that the calling handler passed for its own moved edge.
        /// </summary>
        private void ResizeRelatedItems(FrameworkElement adornedElement, bool resizeLeft, bool resizeUp)
        {
            ResizeParentChildObjects(adornedElement);

            // ***************************************************
            // resize the non container related elements inside
            // container, this similar to multi-select resizing 
            // i.e. when container manual resize occurs
            // ***************************************************
            SurfaceViewModel.SelectedObjects
                .Cast<FrameworkElement>()
                .Where(item => !adornedElement.Name.Equals(item.Name) &&
                               item.CanBeResized() &&
                               !item.IsLocked())
                .ForEach(item =>
                {
                    // Each item receives the adorned element's full size, not a change in size.
                    // For example, if the adorned element is 120x40 after the drag, a selected
                    // 80x30 item also becomes 120x40.
                    item.SetWidth(adornedElement.GetWidth(), resizeLeft);
                    item.SetHeight(adornedElement.GetHeight(), resizeUp);
                });
        }

        private void HandleTop(object sender, DragDeltaEventArgs e)
        {
            var adornedElement = AdornedElement as FrameworkElement;
            var dragThumb = sender as Thumb;

            if (adornedElement == null || dragThumb == null)
                return;

            // Gives Width and Height concrete values before the size math below reads and changes
            // them.
            VerifyAdornedElementRequiredSizeSettings(adornedElement);

            //Ensure that the Elements top is not above the top border

            var top = adornedElement.GetTop();

            // Clamps the drag so the top cannot go above zero. Example: top 5 and VerticalChange
            // -8 gives Math.Max(-3, 0) - 5 = -5, so the height grows by 5, not 8. Dragging down by
            // 8 gives +8 and the height shrinks by 8.
            double deltaVertical = Math.Max(top + e.VerticalChange, 0) - top;

            // Moving the top edge down shrinks the height; Math.Max stops it from going below
            // zero.
            double adornedElementHeight = Math.Max(adornedElement.GetHeight() - deltaVertical, 0);
            adornedElement.SetHeight(adornedElementHeight, true);
            // resizeUp is true because the top edge is the one that moved.
            ResizeRelatedItems(adornedElement, false, true);
            // Writes the new UI size back into the designer's view model on every DragDelta, not
            // only on release.
            SurfaceViewModel.Designer.RefreshViewModelFromUiElement(adornedElement);

            // Marks the element for snapping on mouse up; _position is left unchanged here.
            _element = adornedElement;
        }

        private void HandleBottom(object sender, DragDeltaEventArgs e)
        {
            var adornedElement = AdornedElement as FrameworkElement;
            var dragThumb = sender as Thumb;

            if (adornedElement == null || dragThumb == null)
                return;

            VerifyAdornedElementRequiredSizeSettings(adornedElement);

            //Ensure that the height stays positive
            double deltaVertical = Math.Max(adornedElement.GetHeight() + e.VerticalChange, 0);
            // Height follows the drag directly. Example: height 50 with VerticalChange 12 gives
            // 62, while -70 clamps to 0.
            adornedElement.SetHeight(deltaVertical);

            // Neither flag is set, because only the bottom edge moved.
            ResizeRelatedItems(adornedElement, false, false);
            SurfaceViewModel.Designer.RefreshViewModelFromUiElement(adornedElement);

            _position = AdornedPosition.Bottom;
            _element = adornedElement;
        }

        private void HandleRight(object sender, DragDeltaEventArgs e)
        {
            var adornedElement = AdornedElement as FrameworkElement;
            var dragThumb = sender as Thumb;

            if (adornedElement == null || dragThumb == null)
                return;

            VerifyAdornedElementRequiredSizeSettings(adornedElement);

            //Ensure that the width stays positive
            double deltaHorizontal = Math.Max(adornedElement.GetWidth() + e.HorizontalChange, 0);
            // Width follows the drag directly. Example: width 100 with HorizontalChange -30 gives
            // 70.
            adornedElement.SetWidth(deltaHorizontal);

            ResizeRelatedItems(adornedElement, false, false);
            SurfaceViewModel.Designer.RefreshViewModelFromUiElement(adornedElement);

            _position = AdornedPosition.Right;
            _element = adornedElement;
        }

        private void HandleLeft(object sender, DragDeltaEventArgs e)
        {
            var adornedElement = AdornedElement as FrameworkElement;
            var dragThumb = sender as Thumb;

            if (adornedElement == null || dragThumb == null)
                return;

            VerifyAdornedElementRequiredSizeSettings(adornedElement);

            //Ensure that the Elements left are not outside the the left border

            double left = adornedElement.GetLeft();
            double xLocation = left + e.HorizontalChange;
            // A negative x is clamped to 0, except inside a Grid when the element is not in column
            // 0, where the left edge may go past zero.
            if (xLocation < 0)
            {
                if (adornedElement.Parent is Grid)
                {
                    if (Grid.GetColumn(adornedElement) == 0)
                    {
                        xLocation = 0;
                    }
                }
                else
                {
                    xLocation = 0;
                }
            }

            // Example: left 4 and HorizontalChange -10 gives xLocation 0 outside a Grid, so the
            // delta is -4 and the width grows by 4. In Grid column 2 the delta stays -10 and the
            // width grows by 10.
            double deltaHorizontal = xLocation - left;

            double adornedElementWidth = Math.Max(adornedElement.GetWidth() - deltaHorizontal, 0);
            // true marks that the left edge moved.
            adornedElement.SetWidth(adornedElementWidth, true);
            ResizeRelatedItems(adornedElement, true, false);
            SurfaceViewModel.Designer.RefreshViewModelFromUiElement(adornedElement);
            _position = AdornedPosition.Left;
            _element = adornedElement;
        }

        private void HandleBottomRight(object sender, DragDeltaEventArgs e)
        {
            var adornedElement = AdornedElement as FrameworkElement;
            var dragThumb = sender as Thumb;

            if (adornedElement == null || dragThumb == null)
                return;

            VerifyAdornedElementRequiredSizeSettings(adornedElement);

            //Ensure that the width and height stays positive
            double deltaHorizontal = Math.Max(adornedElement.GetWidth() + e.HorizontalChange, 0);
            double deltaVertical = Math.Max(adornedElement.GetHeight() + e.VerticalChange, 0);
            // Both dimensions follow the drag directly; no flags are needed, because the top-left
            // corner stays in place.
            adornedElement.SetWidth(deltaHorizontal);
            adornedElement.SetHeight(deltaVertical);

            ResizeRelatedItems(adornedElement, false, false);
            SurfaceViewModel.Designer.RefreshViewModelFromUiElement(adornedElement);
            _position = AdornedPosition.BottomRight;
            _element = adornedElement;
        }

        private void HandleBottomLeft(object sender, DragDeltaEventArgs e)
        {
            var adornedElement = AdornedElement as FrameworkElement;
            var dragThumb = sender as Thumb;

            if (adornedElement == null || dragThumb == null)
                return;

            VerifyAdornedElementRequiredSizeSettings(adornedElement);

            //Ensure that the Elements left are not outside the the left border

            double left = adornedElement.GetLeft();
            // Uses the same left-edge clamp as HandleLeft; the bottom edge then follows the
            // vertical drag directly.
            double xLocation = left + e.HorizontalChange;
            if (xLocation < 0)
            {
                if (adornedElement.Parent is Grid)
                {
                    if (Grid.GetColumn(adornedElement) == 0)
                    {
                        xLocation = 0;
                    }
                }
                else
                {
                    xLocation = 0;
                }
            }

            double deltaHorizontal = xLocation - left;

            double adornedElementWidth = Math.Max(adornedElement.GetWidth() - deltaHorizontal, 0);
            double adornedElementHeight = Math.Max(adornedElement.GetHeight() + e.VerticalChange, 0);
            adornedElement.SetWidth(adornedElementWidth, true);
            adornedElement.SetHeight(adornedElementHeight);

            // Only resizeLeft is set, because moving the bottom edge needs no flag.
            ResizeRelatedItems(adornedElement, true, false);

            SurfaceViewModel.Designer.RefreshViewModelFromUiElement(adornedElement);
            _position = AdornedPosition.BottomLeft;
            _element = adornedElement;
        }

        private void HandleTopRight(object sender, DragDeltaEventArgs e)
        {
            var adornedElement = AdornedElement as FrameworkElement;
            var dragThumb = sender as Thumb;

            if (adornedElement == null || dragThumb == null)
                return;

            VerifyAdornedElementRequiredSizeSettings(adornedElement);

            //Ensure that the Elements top is not above the top border

            var top = adornedElement.GetTop();

            // Uses the same top clamp as HandleTop; the right edge then follows the horizontal
            // drag directly.
            double deltaVertical = Math.Max(top + e.VerticalChange, 0) - top;

            double adornedElementHeight = Math.Max(adornedElement.GetHeight() - deltaVertical, 0);

            double adornedElementWidth = Math.Max(adornedElement.GetWidth() + e.HorizontalChange, 0);

            // Width takes no flag because the right edge moved; height takes true because the top
            // edge moved.
            adornedElement.SetWidth(adornedElementWidth);

            adornedElement.SetHeight(adornedElementHeight, true);

            ResizeRelatedItems(adornedElement, false, true);
            SurfaceViewModel.Designer.RefreshViewModelFromUiElement(adornedElement);
            _position = AdornedPosition.TopRight;
            _element = adornedElement;
        }

        private void HandleTopLeft(object sender, DragDeltaEventArgs e)
        {
            var adornedElement = AdornedElement as FrameworkElement;
            var dragThumb = sender as Thumb;

            if (adornedElement == null || dragThumb == null)
                return;

            VerifyAdornedElementRequiredSizeSettings(adornedElement);

            var top = adornedElement.GetTop();
            var left = adornedElement.GetLeft();

            double yLocation = top + e.VerticalChange;
            double xLocation = left + e.HorizontalChange;
            // Unlike HandleTop and HandleLeft, there is no clamp at zero here, so the deltas equal
            // the raw drag change. VerticalChange -8 always grows the height by 8, whatever the
            // top is.
            double deltaVertical = yLocation - top;
            double deltaHorizontal = xLocation - left;


            double adornedElementHeight = Math.Max(adornedElement.GetHeight() - deltaVertical, 0);

            double adornedElementWidth = Math.Max(adornedElement.GetWidth() - deltaHorizontal, 0);

            adornedElement.SetWidth(adornedElementWidth, true);

            adornedElement.SetHeight(adornedElementHeight, true);

            // Both flags are set, because the top and left edges moved.
            ResizeRelatedItems(adornedElement, true, true);
            SurfaceViewModel.Designer.RefreshViewModelFromUiElement(adornedElement);
            _position = AdornedPosition.TopLeft;
            _element = adornedElement;
        }

        /// <summary>
        ///  this code area maintains the objects' left and top to have 
        ///  the value end with zero only such as 0, 10, etc.
        /// </summary>
        private void SnapToGrid(UIElement element, AdornedPosition position)
        {
            if (SurfaceViewModel.SnapToGridSelected && SurfaceViewModel.SnapToGridEnabled)
            {
                var left = element.GetLeft();
                var top = element.GetTop();
                // Math.Round uses banker's rounding by default, so halves go to the even step: 23
                // becomes 20, 25 becomes 20 and 35 becomes 40.
                left = Math.Round(left / MinimumCellSize) * MinimumCellSize;
                top = Math.Round(top / MinimumCellSize) * MinimumCellSize;
                element.SetLeft(left, true, false);
                element.SetTop(top, true, false);
            }

            // Same condition again; here the size is rounded, but only in the dimensions that the
            // dragged handle changed.
            if (SurfaceViewModel.SnapToGridSelected && SurfaceViewModel.SnapToGridEnabled)
            {
                var height = element.GetHeight();
                var width = element.GetWidth();
                var roundedWidth = Math.Round(width / MinimumCellSize);
                var roundedHeight = Math.Round(height / MinimumCellSize);

                // Example: width 147 and height 63. After a right-edge drag the width becomes 150
                // and the height stays 63; after a corner drag both are rounded, to 150 and 60.
                switch (position)
                {
                    case AdornedPosition.Top:
                    case AdornedPosition.Bottom:
                        height = roundedHeight * MinimumCellSize;
                        break;
                    case AdornedPosition.Left:
                    case AdornedPosition.Right:
                        width = roundedWidth * MinimumCellSize;
                        break;
                    case AdornedPosition.TopLeft:
                    case AdornedPosition.TopRight:
                    case AdornedPosition.BottomRight:
                    case AdornedPosition.BottomLeft:
                        height = roundedHeight * MinimumCellSize;
                        width = roundedWidth * MinimumCellSize;
                        break;
                }

                // Both setters run even for a dimension that was not rounded, which then gets its
                // current value back.
                element.SetHeight(height);
                element.SetWidth(width);
            }
        }

        /// <summary>
        /// Returns finalSize unchanged; its only work is placing the thumbs relative to the adorned
        /// element.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var desiredWidth = AdornedElement.DesiredSize.Width;
            var desiredHeight = AdornedElement.DesiredSize.Height;
            // For framework elements the rendered ActualWidth and ActualHeight replace
            // DesiredSize, so the thumbs follow the size the element actually received.
            if (AdornedElement is FrameworkElement fe)
            {
                desiredWidth = fe.ActualWidth;
                desiredHeight = fe.ActualHeight;
            }


            PositionThumb(_topLeft, AdornedPosition.TopLeft, desiredHeight, desiredWidth);
            PositionThumb(_topRight, AdornedPosition.TopRight, desiredHeight, desiredWidth);
            PositionThumb(_bottomRight, AdornedPosition.BottomRight, desiredHeight, desiredWidth);
            PositionThumb(_bottomLeft, AdornedPosition.BottomLeft, desiredHeight, desiredWidth);

            PositionThumb(_left, AdornedPosition.Left, desiredHeight, desiredWidth);
            PositionThumb(_top, AdornedPosition.Top, desiredHeight, desiredWidth);
            PositionThumb(_right, AdornedPosition.Right, desiredHeight, desiredWidth);
            PositionThumb(_bottom, AdornedPosition.Bottom, desiredHeight, desiredWidth);


            return finalSize;
        }

        /// <summary>
        /// Arranges one thumb in adorner coordinates, whose origin is the adorned element's
        /// top-left corner.
        /// </summary>
        private static void PositionThumb(Thumb thumb, AdornedPosition position, double adornedElementHeight, double adornedElementWidth)
        {
            var thumbHeight = thumb.ActualHeight;
            var thumbWidth = thumb.ActualWidth;

            // If the element is 10 or less in either dimension, no thumb is arranged. This also
            // keeps the edge lengths below, size minus 10, above zero, since Rect rejects negative
            // sizes.
            if (adornedElementHeight <= MinimumCellSize)
                return;

            if (adornedElementWidth <= MinimumCellSize)
                return;

            Rect rect;

            switch (position)
            {
                // Corner thumbs are centred on the element's corners by offsetting them by half
                // their own size. Example: an 8x8 thumb on a 100x50 element puts TopLeft at (-4,
                // -4) and BottomRight at (96, 46).
                case AdornedPosition.TopLeft:
                    rect = new Rect(thumbWidth / 2 * -1, thumbHeight / 2 * -1, thumbWidth, thumbHeight);
                    break;

                case AdornedPosition.TopRight:
                    rect = new Rect(adornedElementWidth - thumbWidth / 2, thumbHeight / 2 * -1, thumbWidth, thumbHeight);
                    break;

                case AdornedPosition.BottomRight:
                    rect = new Rect(adornedElementWidth - thumbWidth / 2, adornedElementHeight - thumbHeight / 2, thumbWidth, thumbHeight);
                    break;

                case AdornedPosition.BottomLeft:
                    rect = new Rect(thumbWidth / 2 * -1, adornedElementHeight - thumbHeight / 2, thumbWidth, thumbHeight);
                    break;

                // Edge thumbs are fixed 6-unit strips. Left and Right start 10 down and run height
                // minus 10; Top and Bottom start 5 in and run width minus 10, so on a 100x50
                // element the top strip spans 5 to 95.
                case AdornedPosition.Left:
                    rect = new Rect(1, MinimumCellSize, 6, adornedElementHeight - MinimumCellSize);
                    break;

                case AdornedPosition.Top:
                    rect = new Rect(5, 2, adornedElementWidth - MinimumCellSize, 6);
                    break;

                case AdornedPosition.Right:
                    rect = new Rect(adornedElementWidth - 2, MinimumCellSize, 6, adornedElementHeight - MinimumCellSize);
                    break;

                case AdornedPosition.Bottom:
                    rect = new Rect(5, adornedElementHeight - 2, adornedElementWidth - MinimumCellSize, 6);
                    break;

                default:
                    return;
            }

            thumb.Arrange(rect);
        }

        /// <summary>
        /// Creates a corner thumb with a diagonal resize cursor, adds it to VisualChildren and
        /// attaches the shared mouse handlers; the constructor attaches the DragDelta handler.
        /// </summary>
        private Thumb BuildAdornerCorner(AdornedPosition position)
        {
            var cornerThumb = new Thumb();
            // SetResourceReference looks up the style as a DynamicResource, so it is resolved from
            // the element tree and follows later changes to that resource.
            cornerThumb.SetResourceReference(StyleProperty, "ResizeAdornerThumbStyle");

            switch (position)
            {
                case AdornedPosition.TopLeft:
                    cornerThumb.Cursor = Cursors.SizeNWSE;
                    break;
                case AdornedPosition.TopRight:
                    cornerThumb.Cursor = Cursors.SizeNESW;
                    break;
                case AdornedPosition.BottomRight:
                    cornerThumb.Cursor = Cursors.SizeNWSE;
                    break;
                case AdornedPosition.BottomLeft:
                    cornerThumb.Cursor = Cursors.SizeNESW;
                    break;
            }

            VisualChildren.Add(cornerThumb);

            cornerThumb.PreviewMouseDown += MouseDownHandler;
            cornerThumb.PreviewMouseUp += MouseUpHandler;
            return cornerThumb;
        }

        private Thumb BuildAdornerEdge(AdornedPosition position)
        {
            var edgeThumb = new Thumb();

            // Left uses the same style as Right, and Bottom uses the same style as Top.
            if (position == AdornedPosition.Right || position == AdornedPosition.Left)
                edgeThumb.SetResourceReference(StyleProperty, "ResizeAdornerRightEdgeThumbStyle");
            else
                edgeThumb.SetResourceReference(StyleProperty, "ResizeAdornerTopEdgeThumbStyle");

            switch (position)
            {
                case AdornedPosition.Left:
                    edgeThumb.Cursor = Cursors.SizeWE;
                    break;
                case AdornedPosition.Top:
                    edgeThumb.Cursor = Cursors.SizeNS;
                    break;
                case AdornedPosition.Right:
                    edgeThumb.Cursor = Cursors.SizeWE;
                    break;
                case AdornedPosition.Bottom:
                    edgeThumb.Cursor = Cursors.SizeNS;
                    break;
            }

            VisualChildren.Add(edgeThumb);

            // Every edge thumb shares the same IsResizing toggle and mouse-up snapping as the
            // corners.
            edgeThumb.PreviewMouseDown += MouseDownHandler;
            edgeThumb.PreviewMouseUp += MouseUpHandler;
            return edgeThumb;
        }

        /// <summary>
        /// Where the element is not stretched in a dimension, replaces an Auto (NaN) Width or
        /// Height with the rendered size, so the handlers have a fixed size to change. Stretched
        /// dimensions are left as they are.
        /// </summary>
        private void VerifyAdornedElementRequiredSizeSettings(FrameworkElement adornedElement)
        {
            if (adornedElement.HorizontalAlignment != HorizontalAlignment.Stretch)
            {
                // Equals is used because NaN == NaN is false, while double.Equals treats NaN as
                // equal to itself.
                if (adornedElement.Width.Equals(double.NaN))
                {
                    adornedElement.Width = adornedElement.RenderSize.Width;
                }
            }
            if (adornedElement.VerticalAlignment != VerticalAlignment.Stretch)
            {
                if (adornedElement.Height.Equals(double.NaN))
                {
                    adornedElement.Height = adornedElement.RenderSize.Height;
                }
            }
        }
    }
}
