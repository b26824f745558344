using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;
using PRIVARA.Utilities;

namespace PRIVARA.Behaviors
{
    /// <summary>
    /// This class represents logic that allows a <see cref="FrameworkElement"/> to dock on the 
    /// far right of a <see cref="ScrollViewer"/> when the size of the viewer is greater than 
    /// the width of the viewer's content.
    /// </summary>
    /// <remarks>Right now this only works in HORIZONTAL directions.</remarks>
    public class FixedFarElementBehavior : Behavior<FrameworkElement>
    {
        #region Fields

        private readonly TranslateTransform _transform;
        private ScrollViewer _scrollViewer;
        private ScrollContentPresenter _scrollContent;

        #endregion //Fields

        #region Constructors

        /// <summary>
        /// Creates an instance of a <see cref="FixedFarElementBehavior"/> class
        /// </summary>
        public FixedFarElementBehavior()
        {
            _transform = new TranslateTransform();
        }
        #endregion //Constructors

        #region Base Class Overrides

        protected override void OnAttached()
        {
            base.OnAttached();

            //This gets rid of the binding errors printed in the output window while this behavior is applied
            _scrollContent = AssociatedObject.GetAncestorByType<ScrollContentPresenter>();
            if (_scrollContent == null)
                return;

            _scrollViewer = AssociatedObject.GetAncestorByType<ScrollViewer>();
            if (_scrollViewer == null)
                return;

            AssociatedObject.RenderTransform = _transform;
            _scrollViewer.ScrollChanged += OnScrollViewerScrollChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (_scrollViewer != null)
                _scrollViewer.ScrollChanged -= OnScrollViewerScrollChanged;
        }

        #endregion //Base Class Overrides

        #region Event Handlers

        /// <summary>
        /// Occurs when the <see cref="_scrollViewer"/> has acutally scrolled
        /// </summary>
        private void OnScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (_scrollContent == null || _scrollViewer == null)
                return;

            // The larger of the viewport width and the content extent is used. For example,
            // viewport 300, extent 500 and offset 120 give X = 300 − 500 + 120 = −80.
            var maxWidth = _scrollContent.ActualWidth > _scrollViewer.ExtentWidth ? _scrollContent.ActualWidth : _scrollViewer.ExtentWidth;
            // When the content fits, with viewport 500 and extent 400, maxWidth is 500 and X
            // equals the horizontal offset, which is 0.
            _transform.X = _scrollContent.ActualWidth - maxWidth + _scrollViewer.HorizontalOffset;
        }
        #endregion //Event Handlers
    }
}
