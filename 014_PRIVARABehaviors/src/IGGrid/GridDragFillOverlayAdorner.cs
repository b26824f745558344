/*
 * Draws the drag-fill overlay on top of a XamDataGrid. The drag-selection area gets an outlined
 * rectangle and the deselection area gets a filled one, clipped to a bounds rectangle. All three
 * rectangles are pulled from the delegates on every render. The owning code must set all three
 * delegates before the adorner first renders, and must invalidate the adorner to redraw it.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Infragistics.Windows.DataPresenter;

namespace PRIVARA.Behaviors.IGGrid
{
    public class GridDragFillOverlayAdorner : Adorner
    {
        private readonly Pen _adornerPen;
        private readonly Brush _adornerBackground;

        public GridDragFillOverlayAdorner(XamDataGrid adornedElement) : base(adornedElement)
        {
            // The outline brush comes from the grid's resources; when the resource is missing, a
            // brush is built from a fixed color string.
            var tempColor = adornedElement.TryFindResource("MainAccentBrush") as Brush;

            if (tempColor == null)
            {
                var accentValue = ColorConverter.ConvertFromString("#CCFFFFFF");
                if (accentValue is Color accentColor)
                    tempColor = new SolidColorBrush(accentColor);
            }

            // Pen 3 units thick, used for the selection outline.
            _adornerPen = new Pen(tempColor, 3d);

            // The deselection fill follows the same pattern: a resource lookup first, then a
            // fixed-color fallback.
            _adornerBackground = adornedElement.TryFindResource("DragFillOverlayBrush") as Brush;
            if (_adornerBackground == null)
            {
                var backgroundValue = ColorConverter.ConvertFromString("#99F4F4F4");
                if (backgroundValue is Color backgroundColor)
                    _adornerBackground = new SolidColorBrush(backgroundColor);
            }
        }

        public Func<Rect> GetClippedBounds { get; set; }

        public Func<Rect> GetDragSelectionBounds { get; set; }

        public Func<Rect> GetDragDeselectionBounds { get; set; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var clippedBounds = GetClippedBounds();
            var dragSelectionBounds = GetDragSelectionBounds();
            var dragDeselectBounds = GetDragDeselectionBounds();

            // The clip is pushed only when a selection rectangle exists. It is popped under the
            // same condition, so push and pop stay balanced.
            var success = !dragSelectionBounds.IsEmpty && (!dragSelectionBounds.IsEmpty || !dragDeselectBounds.IsEmpty);
            if (success)
                drawingContext.PushClip(new RectangleGeometry(clippedBounds));

            if(!dragSelectionBounds.IsEmpty)
                drawingContext.DrawRectangle(null, _adornerPen, dragSelectionBounds);
            // The deselection rectangle is filled but has no outline.
            if(!dragDeselectBounds.IsEmpty)
                drawingContext.DrawRectangle(_adornerBackground, null, dragDeselectBounds);

            if(success)
                drawingContext.Pop();
        }
    }
}
