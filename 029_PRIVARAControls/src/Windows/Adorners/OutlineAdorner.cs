/*
 * Draws a solid outline, optionally filled, over the full area of the adorned element, and ignores
 * hit tests.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace PRIVARA.Controls.Windows.Adorners
{
    public class OutlineAdorner : Adorner
    {
        private readonly Pen _outlinePen;
        private readonly Brush _fillBrush;

        public OutlineAdorner(UIElement adornedElement, bool drawFill = true) : base(adornedElement)
        {
            // The outline is 2 units wide when filled and 3 units wide when not.
            _outlinePen = new Pen(TryFindResource("DefaultAdornerBrush") as Brush, drawFill ? 2 : 3)
            {
                DashStyle = DashStyles.Solid
            };

            // Without a fill the brush is null, so DrawRectangle only strokes the outline.
            _fillBrush = drawFill ? TryFindResource("DefaultAdornerFillBrush") as Brush : null;
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // DesiredSize is the fallback. A FrameworkElement uses its arranged ActualWidth and
            // ActualHeight instead, so the outline matches the laid-out size.
            var height = AdornedElement.DesiredSize.Height;
            var width = AdornedElement.DesiredSize.Width;

            var frameworkElement = AdornedElement as FrameworkElement;
            if (frameworkElement != null)
            {
                height = frameworkElement.ActualHeight;
                width = frameworkElement.ActualWidth;
            }
            
            var position = new Rect(0, 0, width,  height);
            drawingContext.DrawRectangle(_fillBrush, _outlinePen, position);
        }
    }
}
