/*
 * Draws the rubber-band selection rectangle between a fixed start point and a moving corner. Any
 * drag direction becomes a rectangle with positive size, and the rectangle is clipped at the
 * adorned element's top and left edges.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace PRIVARA.Controls.Windows.Adorners
{
    public class LassoAdorner : Adorner
    {
        private Point _bottomRight;
        private Point _topLeft;
        private readonly Pen _outlinePen;
        private readonly Brush _fillBrush;

        public LassoAdorner(UIElement adornedElement, Point topLeft, bool drawFill = true) : base(adornedElement)
        {
            _topLeft = topLeft;
            _outlinePen = new Pen(TryFindResource("DefaultLassoOutlineBrush") as Brush, 1);
            _fillBrush = drawFill ? TryFindResource("DefaultLassoFillBrush") as Brush : null;
            
            // Hit tests go to the elements underneath rather than to the lasso.
            IsHitTestVisible = false;
        }

        /// <summary>
        /// Setting the corner triggers a redraw. TopLeft can change only through MoveTo.
        /// </summary>
        public Point BottomRight
        {
            get { return _bottomRight; }
            set
            {
                _bottomRight = value;
                InvalidateVisual();
            }
        }

        public Point TopLeft
        {
            get { return _topLeft; }
        }

        public void MoveTo(Point topLeft, Point bottomRight)
        {
            _topLeft = topLeft;
            _bottomRight = bottomRight;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            var postX = _topLeft.X;
            var postY = _topLeft.Y;
            var height = _bottomRight.Y - _topLeft.Y;
            var width = _bottomRight.X - _topLeft.X;


            // Dragging up or left gives a negative size, so the rectangle is flipped to start at
            // the far corner. For example, top-left (50,40) and corner (20,100) give x 20, width
            // 30, y 40, height 60.
            if (height < 0)
            {
                height = height*-1;
                postY = postY - height;
            }

            if (width < 0)
            {
                width = width*-1;
                postX = postX - width;
            }

            // Any part left of or above the origin is cut off. For example, x -20 with width 30
            // becomes x 0 with width 10.
            if (postX < 0)
            {
                var adjust = postX*-1;
                width -= adjust;
                postX = 0;
            }

            if (postY < 0)
            {
                var adjust = postY*-1;
                height -= adjust;
                postY = 0;
            }

            // A rectangle with zero size, or clipped down to nothing, is not drawn.
            if (width > 0 && height > 0)
            {
                var position = new Rect(postX, postY, width, height);
                drawingContext.DrawRectangle(_fillBrush, _outlinePen, position);
            }
        }
    }
}
