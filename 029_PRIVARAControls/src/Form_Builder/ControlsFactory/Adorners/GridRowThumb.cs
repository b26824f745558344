/*
 * Marks the divider between two rows of a Grid. The thumb records the rows above and below and
 * draws a horizontal line with a triangular marker at its left end. It also keeps the rect it was
 * last arranged in, so that GridAdorner can hit-test pointer positions against it.
 */
namespace PRIVARA.Controls.Form_Builder.ControlsFactory.Adorners
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;

    public class GridRowThumb : Thumb
    {
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(GridRowThumb), new UIPropertyMetadata(Brushes.CornflowerBlue));
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(GridRowThumb), new UIPropertyMetadata(Brushes.White));

        /// <summary>
        /// Both definitions may be null, as with GridAdorner's tracking marker.
        /// </summary>
        public GridRowThumb(Grid grid, RowDefinition aboveRowDefinition = null, RowDefinition belowRowDefinition = null)
        {
            Grid = grid;  
            AboveRowDefinition = aboveRowDefinition;
            BelowRowDefinition = belowRowDefinition;
            // Not hit-testable, so pointer input passes through to what lies beneath, such as the
            // adorner's left bar.
            IsHitTestVisible = false;
        }

        #region Public Properties 

        public RowDefinition AboveRowDefinition { get; private set; }

        public RowDefinition BelowRowDefinition { get; private set; }

        public Grid Grid { get; private set; }

        public Brush Stroke
        {
            get
            {
                return (Brush)GetValue(StrokeProperty);
            }
            set
            {
                SetValue(StrokeProperty, value);
            }
        }

        public Brush Fill
        {
            get
            {
                return (Brush)GetValue(FillProperty);
            }
            set
            {
                SetValue(FillProperty, value);
            }
        }
        #endregion

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // The line starts at x = 9, where the triangle's tip is. Example: a height of 8 puts
            // the tip and the line at y = 4.
            var start = new Point(9, ActualHeight / 2);
            var end = new Point(ActualWidth, ActualHeight / 2);

            var pen = new Pen(Stroke, 1);
            drawingContext.DrawLine(pen, start, end);

            // A closed triangle from the top-left to the tip and down to the bottom-left, filled
            // with Fill and outlined with Stroke.
            var geometry = new PathGeometry();
            var figure = new PathFigure();
            figure.Segments.Add(new LineSegment(new Point(0.5, 0), true));
            figure.Segments.Add(new LineSegment(start, true));
            figure.Segments.Add(new LineSegment(new Point(0.5, ActualHeight), true));
            figure.Segments.Add(new LineSegment(new Point(0.5, 0), true));
            figure.IsFilled = true;
            geometry.Figures.Add(figure);

            drawingContext.DrawGeometry(Fill, pen, geometry);
        }

        /// <summary>
        /// This hides FrameworkElement.Arrange rather than overriding it, so LayoutRect updates
        /// only when Arrange is called through a GridRowThumb-typed reference, as GridAdorner does.
        /// </summary>
        public new void Arrange(Rect finalRect) {
            base.Arrange(finalRect);
            this.LayoutRect = finalRect;
        }

        /// <summary>
        /// All zeros until Arrange has been called through this type.
        /// </summary>
        public Rect LayoutRect { get; private set; }

    }
}
