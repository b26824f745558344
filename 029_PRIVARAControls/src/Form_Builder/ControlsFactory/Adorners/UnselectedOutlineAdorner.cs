/*
 * Draws a dashed grey outline around a designer element while it is not selected. When the element
 * is a Grid, it also draws dashed lines on the inner column and row boundaries. For a PRIVARAGrid
 * the wrapped Content is measured and drawn instead of the wrapper.
 */
namespace PRIVARA.Controls.Form_Builder.ControlsFactory.Adorners
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using PRIVARA.Controls.Windows.Surface;
    using PRIVARA.Core.Extensions;

    public class UnselectedOutlineAdorner : DesignerAdorner
    {
        public UnselectedOutlineAdorner(UIElement adornedElement, DesignSurfaceViewModel surfaceViewModel)
            : base(adornedElement, surfaceViewModel)
        {
            DesignerAdornerVisibility = DesignerAdornerVisibility.OnlyWhenNotSelected;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Beyond the visibility setting, HasSelection also stops drawing here.
            if (HasSelection)
            {
                return;
            }

            // For a PRIVARAGrid the wrapped Content is measured and drawn, not the wrapper
            // itself.
            var element = AdornedElement is PRIVARAGrid
                ? AdornedElement.As<PRIVARAGrid>().Content.As<FrameworkElement>()
                : AdornedElement.As<FrameworkElement>();

            if (element == null)
            {
                return;
            }

            var grid = element.As<Grid>();
            var width = element.ActualWidth;
            var height = element.ActualHeight;

            // Elements that have not been laid out, or that are near zero size, are skipped.
            if (width <= 0.1 || height <= 0.1)
            {
                return;
            }

            var layoutRect = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
            // Thickness overrides the 1.0 given to the constructor, so the pen is 2 wide, dashed,
            // at half opacity.
            var myPen = new Pen(new SolidColorBrush(Colors.DarkGray) { Opacity = 0.5 }, 1.0)
            {
                DashStyle = DashStyles.Dash,
                Thickness = 2
            };
            drawingContext.DrawRectangle(null, myPen, layoutRect);
            if (grid != null)
            {
                // Boundaries are running sums of column widths, and the loop stops once a sum
                // reaches the width so the outer edge is not drawn twice. Example: columns 50 and
                // 50 in a 100-wide grid draw a line at 50 only.
                var initialSumLength = 0.0;
                foreach (var colDefinition in grid.ColumnDefinitions)
                {
                    initialSumLength = initialSumLength + colDefinition.ActualWidth;
                    if (initialSumLength >= width) break;
                    drawingContext.DrawLine(myPen, new Point(initialSumLength, 0), new Point(initialSumLength, height));
                }

                var sumLength = 0.0;
                foreach (var rowDefinition in grid.RowDefinitions)
                {
                    sumLength = sumLength + rowDefinition.ActualHeight;
                    if (sumLength >= (height) ) break;
                    drawingContext.DrawLine(myPen, new Point(0, sumLength), new Point(width, sumLength));
                }
            }
        }
    }
}
