/*
 * Auto-scrolls a ScrollViewer vertically while a drag hovers near its top or bottom edge. Update
 * runs on each drag move; near an edge it starts a thread-pool timer that every 100 ms moves the
 * vertical offset by one unit through the UI dispatcher. The timer stops when the pointer leaves
 * the edge bands, when the viewer reaches its end, or when Cancel is called. IsScrolling tracks
 * whether a timer run is active and keeps a second one from starting.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Infragistics.DragDrop;

namespace PRIVARA.Behaviors.DragDropNew
{
    /// <summary>
    /// This drag scroll provider accepts a ScrollViewer whose content is ItemsPresenter for scrolling.
    /// </summary>
    public class ScrollViewerDragScrollProvider : IDragScrollProvider, IDisposable
    {
        private readonly ScrollViewer _scrollViewer;
        private Timer _scrollTimer;
        private readonly System.Windows.Threading.Dispatcher _uiDispatcher;

        public ScrollViewerDragScrollProvider(ScrollViewer scrollViewer)
        {
            if (scrollViewer == null)
            {
                throw new ArgumentNullException("scrollViewer");
            }

            _scrollViewer = scrollViewer;
            // Captured here because the timer callback runs off the UI thread and must marshal
            // offset changes back to it.
            _uiDispatcher = Application.Current.Dispatcher;
        }

        /// <summary>
        /// Determines wether the given object is a scroll provider for the same underlying scroll viewer.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            var scrollViewerDragScrollProvider = obj as ScrollViewerDragScrollProvider;
            if (scrollViewerDragScrollProvider == null)
            {
                return false;
            }

            // Two providers are equal when they wrap the same ScrollViewer instance; GetHashCode
            // follows the same rule.
            return scrollViewerDragScrollProvider._scrollViewer == _scrollViewer;
        }

        public override int GetHashCode()
        {
            return _scrollViewer.GetHashCode();
        }

        #region Private Helpers

        /// <summary>
        /// Only Up and Down scroll; a call made while already scrolling, or already at the matching
        /// end, does nothing.
        /// </summary>
        private void Scroll(ScrollDirection direction)
        {
            if (_scrollViewer == null || IsScrolling)
            {
                return;
            }

            // Return if left or right scrolling
            if (direction == ScrollDirection.Left || direction == ScrollDirection.Right)
            {
                return;
            }

            // If we're at the top or at the bottom already, don't scroll further
            if (direction == ScrollDirection.Down && Math.Abs(_scrollViewer.VerticalOffset - _scrollViewer.ScrollableHeight) < Double.Epsilon)
            {
                return;
            }
            if (direction == ScrollDirection.Up && _scrollViewer.VerticalOffset < Double.Epsilon)
            {
                return;
            }

            // A positive delta moves down and a negative one moves up, one unit per tick.
            var delta = direction == ScrollDirection.Down ? 1 : -1;

            IsScrolling = true;
            _scrollTimer = new Timer(state =>
                                     {
                                         // The end is re-checked on every tick, so scrolling stops
                                         // by itself at the top or bottom.
                                         if (direction == ScrollDirection.Down && Math.Abs(_scrollViewer.VerticalOffset - _scrollViewer.ScrollableHeight) < Double.Epsilon
                                             || direction == ScrollDirection.Up && Math.Abs(_scrollViewer.VerticalOffset - 0) < Double.Epsilon)
                                         {
                                             StopScrolling();
                                             return;
                                         }

                                         _uiDispatcher.Invoke(() =>
                                             {
                                                 _scrollViewer.ScrollToVerticalOffset(_scrollViewer.VerticalOffset + delta);
                                             });
                                     }, null, 0, 100);
        }

        private void StopScrolling()
        {
            IsScrolling = false;
            if (_scrollTimer == null) return;

            // -1 is Timeout.Infinite for both due time and period, which suspends the timer
            // without disposing it.
            _scrollTimer.Change(-1, -1);
        }
        #endregion

        public bool IsScrolling
        {
            get;
            private set;
        }

        public void Update(DragDropMoveEventArgs e)
        {
            // Requires the viewer's Content to be a FrameworkElement, since the cast throws
            // otherwise.
            var scrollViewerExtentHeight = ((FrameworkElement)_scrollViewer.Content).ActualHeight;
            // screenHeight works out to the content's ActualHeight, and the edge bands are 10% of
            // it. Example: content 300 high gives a 30-unit band, so Y up to 30 scrolls up, Y from
            // 270 scrolls down, and anything between stops a running scroll.
            var screenHeight = _scrollViewer.ActualHeight - (_scrollViewer.ActualHeight - scrollViewerExtentHeight);
            Point position = e.GetPosition(_scrollViewer);
            double scrollMargin = 0.1 * screenHeight;

            if (position.Y <= scrollMargin)
            {
                Scroll(ScrollDirection.Up);
            }
            else if (position.Y >= screenHeight - scrollMargin)
            {
                Scroll(ScrollDirection.Down);
            }
            else if (IsScrolling)
            {
                StopScrolling();
            }
        }

        /// <summary>
        /// Stops the timer; DragBehaviorBase calls this when the drop target changes or a drop
        /// happens while scrolling.
        /// </summary>
        public void Cancel()
        {
            StopScrolling();
        }

        #region IDisposable Members

        public void Dispose()
        {
        }
        #endregion
    }
}
