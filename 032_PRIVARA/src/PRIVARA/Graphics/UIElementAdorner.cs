using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PRIVARA.Graphics
{
    /// <summary>
    /// Shows an element over an adorned element at a movable offset (used to show a dragged item
    /// that follows the pointer).
    /// </summary>
    public class UIElementAdorner : Adorner
    {
        private readonly UIElement _child;
        private double _leftOffset;
        private double _topOffset;

        /// <param name="adornedElement">The element adorned.</param>
        /// <param name="element">The element shown.</param>
        /// <param name="opacity">Opacity of the element shown.</param>
        /// <param name="useVisualBrush">Show a picture of the element instead of the element itself.</param>
        /// <param name="scaleX">Horizontal scale of the element shown.</param>
        /// <param name="scaleY">Vertical scale of the element shown.</param>
        public UIElementAdorner(UIElement adornedElement, UIElement element, double opacity, bool useVisualBrush, double scaleX, double scaleY)
            : base(adornedElement)
        {
            if (useVisualBrush)
            {
                element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                _child = new Rectangle
                {
                    Width = element.DesiredSize.Width,
                    Height = element.DesiredSize.Height,
                    Fill = new VisualBrush(element)
                };
            }
            else
            {
                _child = element;
            }

            _child.Opacity = opacity;
            _child.RenderTransform = new ScaleTransform(scaleX, scaleY);
            IsHitTestVisible = false;
            AddVisualChild(_child);
        }

        public double LeftOffset
        {
            get => _leftOffset;
            set { _leftOffset = value; UpdatePosition(); }
        }

        public double TopOffset
        {
            get => _topOffset;
            set { _topOffset = value; UpdatePosition(); }
        }

        private void UpdatePosition()
        {
            (Parent as AdornerLayer)?.Update(AdornedElement);
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _child;

        protected override Size MeasureOverride(Size constraint)
        {
            _child.Measure(constraint);
            return _child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _child.Arrange(new Rect(_child.DesiredSize));
            return finalSize;
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            result.Children.Add(new TranslateTransform(_leftOffset, _topOffset));
            return result;
        }
    }
}
