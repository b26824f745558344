/*
 * Draws a light outline of a grid on the design surface: a solid border around it plus dashed
 * lines between columns and between rows, placed by adding up their rendered sizes. It draws
 * nothing when the grid already has a GridAdorner on its adorner layer, when no layer exists, or
 * when the grid is close to zero size. It is set to show at all times, not only while the grid is
 * selected.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using PRIVARA.Controls.Windows.Surface;
using PRIVARA.Core.Extensions;

namespace PRIVARA.Controls.Form_Builder.ControlsFactory.Adorners
{
    public class GridOutlineAdorner : DesignerAdorner
    {
        public GridOutlineAdorner(PRIVARAGrid adornedElement, DesignSurfaceViewModel surfaceViewModel) : base(adornedElement, surfaceViewModel)
        {
            // Visible at all times, so an empty grid still shows its cell layout in the designer.
            DesignerAdornerVisibility = DesignerAdornerVisibility.Always;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            var grid = AdornedElement.As<Grid>();
            if (grid is null)
            {
                return;
            }

            var layer = AdornerLayer.GetAdornerLayer(grid);
            if (layer is null)
            {
                return;
            }

            // Checks every adorner on the same grid; if any one is a GridAdorner, this outline
            // steps aside.
            var adorners = layer.GetAdorners(grid);
            if (adorners != null)
            {
                foreach (var adorner in adorners)
                {
                    if (adorner is GridAdorner)
                    {
                        //do not draw this, as the GridAdorner class will draw with more information
                        return;
                    }
                }
            }

            double width = grid.ActualWidth;
            double height = grid.ActualHeight;

            // Skips grids of 0.1 units or less in either direction, such as collapsed or not yet
            // measured grids, where an outline would only be a stray dot or line.
            if (width <= 0.1 || height <= 0.1)
            {
                return;
            }

            var brush = new SolidColorBrush(System.Windows.Media.Colors.CornflowerBlue)
            {
                Opacity = 0.8
            };
            Pen pen = new(brush, 1);
            Pen dashedPen = new(brush, 1)
            {
                DashStyle = DashStyles.Dash
            };

            // The transparent fill gives the whole rectangle an area, not just its outline.
            drawingContext.DrawRectangle(Brushes.Transparent, pen, new Rect(0, 0, width, height));

            // Running sums place each divider, and the loop stops once a sum reaches the edge, so
            // the last column adds no line on the border. For widths 100, 50 and 50 in a 200-wide
            // grid, lines are drawn at 100 and 150, and 200 ends the loop.
            double currentX = 0;
            //Draw all separating lines between columns
            foreach (var column in grid.ColumnDefinitions)
            {
                currentX += column.ActualWidth;
                if (currentX >= width)
                {
                    break;
                }
                drawingContext.DrawLine(dashedPen, new Point(currentX, 0), new Point(currentX, height));
            }

            double currentY = 0;
            //Draw all separating lines between rows
            foreach (var row in grid.RowDefinitions)
            {
                currentY += row.ActualHeight;
                if (currentY >= height)
                {
                    break;
                }
                drawingContext.DrawLine(dashedPen, new Point(0, currentY), new Point(width, currentY));
            }
        }
    }
}
