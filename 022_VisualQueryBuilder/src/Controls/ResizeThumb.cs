/*
 * Resizes the selected top-level designer items on a canvas when the user drags a thumb whose
 * alignment marks which edge it sits on. On each drag step the handler first computes shared
 * limits over the whole selection. Then, for every selected item without a parent, it turns the
 * clamped pixel change into a scale factor and passes that to one edge routine per axis. Each edge
 * routine scales all group members of that item about the opposite edge of the dragged item,
 * setting Canvas position and size together. Both alignment switches run on every step, so a thumb
 * aligned on both axes resizes width and height at once.
 */
namespace VisualQueryBuilder.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using VisualQueryBuilder.DesignerItems;

    public class ResizeThumb : Thumb
    {
        public ResizeThumb()
        {
            // The handler is attached once, and it reads its target from DataContext on each step,
            // so the thumb acts on whatever item it is bound to at that moment.
            DragDelta += ResizeThumb_DragDelta;
        }

        private void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Only resize the element if it's a designer item and it's selected
            var designerItem = DataContext as DesignerItem;
            // The item must be a direct child of a DesignerCanvas, because the selection service
            // used below comes from that canvas; otherwise nothing happens and the event stays
            // unhandled.
            var designer = designerItem != null ? VisualTreeHelper.GetParent(designerItem) as DesignerCanvas : null;
            if (designerItem != null && designer != null && designerItem.IsSelected)
            {
                var selectedItems = designer.SelectionService.CurrentSelection.OfType<DesignerItem>();
                double minLeft;
                double minTop;
                double minDeltaHorizontal;
                double minDeltaVertical;
                // The limits come from the whole selection, so every item gets the same clamped
                // change and the selection resizes in step.
                CalculateDragLimits(selectedItems, out minLeft, out minTop, out minDeltaHorizontal, out minDeltaVertical);

                foreach (var item in selectedItems)
                {
                    // do not resize children items
                    if (item == null || item.ParentID != Guid.Empty) continue;

                    switch (VerticalAlignment)
                    {
                        case VerticalAlignment.Bottom:
                        {
                            var oldHeight = item.ActualHeight;

                            // Dragging the bottom edge down gives a negative change, which grows
                            // the item: height 100 moved down 10 gives scale 110/100. Shrinking is
                            // capped by the smallest room above MinHeight in the selection; with
                            // 20 of room, an upward drag of 30 gives scale 80/100.
                            var verticalChange = Math.Min(-e.VerticalChange, minDeltaVertical);
                            var scale = (oldHeight - verticalChange) / oldHeight;

                            DragBottom(scale, item, designer.SelectionService);
                            break;
                        }

                        case VerticalAlignment.Top:
                        {
                            // Moving the top edge up is also capped by the smallest Canvas.Top in
                            // the selection, so no item goes above zero: with minTop 15, an upward
                            // drag of 40 is cut to 15, giving scale (h + 15) / h.
                            var verticalChange = Math.Min(Math.Max(-minTop, e.VerticalChange), minDeltaVertical);
                            var scale = (item.ActualHeight - verticalChange) / item.ActualHeight;

                            DragTop(scale, item, designer.SelectionService);
                            break;
                        }
                    }

                    switch (HorizontalAlignment)
                    {
                        case HorizontalAlignment.Left:
                        {
                            // This is the same rule as the top edge, applied on the horizontal
                            // axis with the smallest Canvas.Left.
                            var horizontalChange = Math.Min(Math.Max(-minLeft, e.HorizontalChange), minDeltaHorizontal);
                            var scale = (item.ActualWidth - horizontalChange) / item.ActualWidth;

                            DragLeft(scale, item, designer.SelectionService);
                            break;
                        }

                        case HorizontalAlignment.Right:
                        {
                            var horizontalChange = Math.Min(-e.HorizontalChange, minDeltaHorizontal);
                            var scale = (item.ActualWidth - horizontalChange) / item.ActualWidth;
                            DragRight(scale, item, designer.SelectionService);
                            break;
                        }
                    }
                }

                // Marking the event handled stops this drag step from reaching outer handlers.
                e.Handled = true;
            }
        }

        private void DragLeft(double scale, DesignerItem item, SelectionService selectionService)
        {
            // Anchors on the right edge of the dragged item, so each group member keeps its
            // distance ratio to that edge. Example: left 100, width 50 and scale 1.2 give anchor
            // 150 and diff 10, so the new left is 90 and the new width 60, and the right edge
            // stays at 150.
            var groupStuff = selectionService.GetGroupMembers(item).Cast<DesignerItem>();
            //the right most edge of the left item
            var delta = Canvas.GetLeft(item) + item.Width;
            foreach (var groupedItem in groupStuff)
            {
                var previousLeft = Canvas.GetLeft(groupedItem);
                var diff = (delta - previousLeft) * (scale - 1d);
                Canvas.SetLeft(groupedItem, previousLeft - diff);
                groupedItem.Width = groupedItem.ActualWidth * scale;
            }
        }

        private void DragTop(double scale, DesignerItem item, SelectionService selectionService)
        {
            // Vertical twin of DragLeft: the bottom edge of the dragged item stays fixed while the
            // members move and grow around it.
            var groupStuff = selectionService.GetGroupMembers(item).Cast<DesignerItem>();
            //the bottom most side of the top element
            var delta = Canvas.GetTop(item) + item.Height;
            foreach (var groupedItem in groupStuff)
            {
                var previousTop = Canvas.GetTop(groupedItem);
                var diff = (delta - previousTop) * (scale - 1d);
                Canvas.SetTop(groupedItem, previousTop - diff);
                groupedItem.Height = groupedItem.ActualHeight * scale;
            }
        }

        private void DragRight(double scale, DesignerItem item, SelectionService selectionService)
        {
            // Anchors on the dragged item's left edge: a member at that edge keeps its left, and a
            // member further right moves away by its offset times (scale - 1).
            var groupStuff = selectionService.GetGroupMembers(item).Cast<DesignerItem>();
            //the left edge of the right item
            var delta = Canvas.GetLeft(item);
            foreach (var groupedItem in groupStuff)
            {
                var previousLeft = Canvas.GetLeft(groupedItem);
                var diff = (previousLeft - delta) * (scale - 1d);
                Canvas.SetLeft(groupedItem, previousLeft + diff);
                groupedItem.Width = groupedItem.ActualWidth * scale;
            }
        }

        private void DragBottom(double scale, DesignerItem item, SelectionService selectionService)
        {
            // Vertical twin of DragRight, anchored on the dragged item's top edge.
            var groupStuff = selectionService.GetGroupMembers(item).Cast<DesignerItem>();
            //the top edge of the bottom element
            var delta = Canvas.GetTop(item);
            foreach (var groupedItem in groupStuff)
            {
                var previousTop = Canvas.GetTop(groupedItem);
                var diff = (previousTop - delta) * (scale - 1d);
                Canvas.SetTop(groupedItem, previousTop + diff);
                groupedItem.Height = groupedItem.ActualHeight * scale;
            }
        }

        private void CalculateDragLimits(IEnumerable<DesignerItem> selectedItems, out double minLeft, out double minTop,
            out double minDeltaHorizontal, out double minDeltaVertical)
        {
            // Starting at MaxValue means an empty selection leaves every limit unbounded.
            minLeft = double.MaxValue;
            minTop = double.MaxValue;
            minDeltaHorizontal = double.MaxValue;
            minDeltaVertical = double.MaxValue;

            // drag limits are set by these parameters: canvas top, canvas left, minHeight, minWidth
            // calculate min value for each parameter for each item
            foreach (var item in selectedItems)
            {
                double left = Canvas.GetLeft(item);
                double top = Canvas.GetTop(item);

                // An item with no Canvas.Left reads NaN, which forces the limit to 0, so left-edge
                // drags can no longer move anything left.
                minLeft = double.IsNaN(left) ? 0 : Math.Min(left, minLeft);
                minTop = double.IsNaN(top) ? 0 : Math.Min(top, minTop);

                // This is the room left before the tightest item reaches its minimum size, and a
                // drag step can shrink by at most this much.
                minDeltaVertical = Math.Min(minDeltaVertical, item.ActualHeight - item.MinHeight);
                minDeltaHorizontal = Math.Min(minDeltaHorizontal, item.ActualWidth - item.MinWidth);
            }
        }
    }
}
