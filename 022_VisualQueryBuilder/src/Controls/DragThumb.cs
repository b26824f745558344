/*
 * Moves the whole selection on the designer canvas when this thumb is dragged. The thumb's
 * DataContext must be a selected DesignerItem whose visual parent is a DesignerCanvas, and that
 * canvas's SelectionService supplies the items. One offset is clamped for the whole group and then
 * applied to each item, so the items keep their layout relative to each other.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using VisualQueryBuilder.DesignerItems;

namespace DiagramDesigner.Controls
{
    /// <summary>
    /// Moves every selected designer item by the drag distance, never past the canvas's top or
    /// left edge.
    /// </summary>
    public class DragThumb : Thumb
    {
        public DragThumb()
        {
            DragDelta += DragThumb_DragDelta;
        }

        private void DragThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var designerItem = DataContext as DesignerItem;
            var designer = designerItem != null ? VisualTreeHelper.GetParent(designerItem) as DesignerCanvas : null;
            // A thumb on an item that is not selected, or one not sitting directly on a canvas,
            // does not move anything.
            if (designerItem == null || designer == null || !designerItem.IsSelected)
                return;

            var items = designer.SelectionService.CurrentSelection.OfType<DesignerItem>().ToList();
            // The smallest left and top over the whole selection set how far the group may move
            // toward the canvas origin.
            double minLeft = double.MaxValue, minTop = double.MaxValue;
            foreach (var item in items)
            {
                minLeft = Math.Min(Left(item), minLeft);
                minTop = Math.Min(Top(item), minTop);
            }

            // If the leftmost item is at 10 and the drag asks for -25, Max(-10, -25) gives -10, so
            // that item stops at 0 and every other item also moves by -10.
            double deltaHorizontal = Math.Max(-minLeft, e.HorizontalChange);
            double deltaVertical = Math.Max(-minTop, e.VerticalChange);
            foreach (var item in items)
            {
                Canvas.SetLeft(item, Left(item) + deltaHorizontal);
                Canvas.SetTop(item, Top(item) + deltaVertical);
            }
            designer.InvalidateMeasure();
            // Marks the drag step as handled so the event goes no further.
            e.Handled = true;
        }

        // An unset position counts as 0.
        private static double Left(DesignerItem item) => double.IsNaN(Canvas.GetLeft(item)) ? 0 : Canvas.GetLeft(item);

        private static double Top(DesignerItem item) => double.IsNaN(Canvas.GetTop(item)) ? 0 : Canvas.GetTop(item);
    }
}
