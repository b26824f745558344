/*
 * A divider marker for a grid adorner: a thumb that keeps the grid and the columns on either side
 * of it, and draws a downward-pointing triangle with a vertical line below. Hit testing is off, so
 * the thumb itself never takes mouse input. Arrange is hidden with new so that it can record the
 * last layout rectangle in LayoutRect.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using PRIVARA.Controls.Windows.Handlers;

namespace PRIVARA.Controls.Form_Builder.ControlsFactory.Adorners
{
    public class GridColumnThumb : Thumb
    {
        public GridColumnThumb(Grid grid, ColumnDefinition leftColumnDefinition = null, ColumnDefinition rightColumnDefinition = null)
        {
            Grid = grid;
            LeftColumnDefinition = leftColumnDefinition;
            RightColumnDefinition = rightColumnDefinition;

            // With hit testing off, mouse events pass through to whatever lies beneath the thumb.
            IsHitTestVisible = false;
        }

        public ColumnDefinition LeftColumnDefinition { get; private set; }

        public ColumnDefinition RightColumnDefinition { get; private set; }

        public Grid Grid { get; private set; }

        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(GridColumnThumb), new UIPropertyMetadata(Brushes.CornflowerBlue));

        public Brush Stroke
        {
            get => (Brush)GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }

        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(GridColumnThumb), new UIPropertyMetadata(Brushes.White));

        public Brush Fill
        {
            get => (Brush)GetValue(FillProperty);
            set => SetValue(FillProperty, value);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // The line runs down the horizontal centre from the triangle's tip at y=9 to the
            // bottom edge; with an ActualWidth of 10 it sits at x=5.
            Point p1 = new(ActualWidth / 2, 9);
            Point p2 = new(ActualWidth / 2, ActualHeight);
            Pen pen = new(Stroke, 1);
            drawingContext.DrawLine(pen, p1, p2);

            // A triangle across the top: it goes to (0,0.5), then to the tip at (ActualWidth/2,
            // 9), then to (ActualWidth,0.5), and back to (0,0.5). It is filled with Fill and
            // outlined with the same Stroke pen.
            PathGeometry pathGeometry = new();
            var pathFigure = new PathFigure();
            pathFigure.Segments.Add(new LineSegment(new Point(0, 0.5), true));
            pathFigure.Segments.Add(new LineSegment(p1, true));
            pathFigure.Segments.Add(new LineSegment(new Point(ActualWidth, 0.5), true));
            pathFigure.Segments.Add(new LineSegment(new Point(0, 0.5), true));
            pathFigure.IsFilled = true;
            pathGeometry.Figures.Add(pathFigure);
            drawingContext.DrawGeometry(Fill, pen, pathGeometry);
        }

        /// <summary>
        /// Because this hides Arrange rather than overriding it, LayoutRect changes only when
        /// Arrange is called through a GridColumnThumb reference, not through a UIElement one.
        /// </summary>
        public new void Arrange(Rect finalRect)
        {
            base.Arrange(finalRect);
            LayoutRect = finalRect;
        }

        public Rect LayoutRect { get; private set; }
    }
}
