using System;
using Infragistics.DragDrop;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace PRIVARA.Behaviors.DragDropNew
{
    /// <summary>
    /// A proof-of-concept drag scroll provider which scrolls
    /// a ScrollViewer using the mouse location while dragging.
    /// </summary>
    public class ScrollInfoDragScrollProvider : IDragScrollProvider, IDisposable
    {
        #region Fields

        private readonly IScrollInfo _scrollInfo;
        private readonly ScrollViewer _scrollViewer;

        private Timer _scrollTimer;

        private readonly Dispatcher _uiDispatcher;

        #endregion // Fields

        /// <summary>
        /// Initializes a new ScrollInfoDragScrollProvider
        /// </summary>
        /// <param name="scrollInfo">The IScrollInfo to scroll.</param>
        public ScrollInfoDragScrollProvider(IScrollInfo scrollInfo)
        {
            if (scrollInfo == null)
                throw new ArgumentNullException("scrollInfo");

            this._scrollInfo = scrollInfo;
            this._scrollViewer = scrollInfo.ScrollOwner;
            // Requires Application.Current to exist when the provider is constructed.
            this._uiDispatcher = Application.Current.Dispatcher;
        }

        /// <summary>
        ///  Returns a value indicating whether the specified object is equal to this one.
        /// </summary>
        /// <param name="obj">The specified object.</param>
        public override bool Equals(object obj)
        {
            ScrollInfoDragScrollProvider provider = obj as ScrollInfoDragScrollProvider;
            if (provider == null)
                return false;

            // Two providers are equal when they wrap the same IScrollInfo instance; GetHashCode
            // matches this.
            return provider._scrollInfo == this._scrollInfo;
        }

        /// <summary>
        ///  Returns the hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            return this._scrollInfo.GetHashCode();
        }

        #region Member Methods

        private void Scroll(ScrollDirection direction)
        {
            // HACK: Only allow vertical scrolling of list boxes with horizontal scrollbar current disabled.
            if (this._scrollViewer == null
                || IsScrolling
                || direction == ScrollDirection.Left
                || direction == ScrollDirection.Right
                || (direction == ScrollDirection.Down &&
                        Math.Abs(this._scrollViewer.VerticalOffset - this._scrollViewer.ScrollableHeight) < Double.Epsilon)
                || (direction == ScrollDirection.Up &&
                        this._scrollViewer.VerticalOffset < Double.Epsilon))
                return;

            // One unit per timer tick; with a 100 ms period that is about ten units per second.
            int dir = direction == ScrollDirection.Down ? 1 : -1;

            // Set before the timer starts so that repeated Update calls during the drag do not
            // create a second timer.
            IsScrolling = true;

            // The callback runs on a thread-pool thread, first after 0 ms and then every 100 ms,
            // until StopScrolling parks it.
            _scrollTimer = new Timer(delegate (object state)
            {
                // Reads ScrollViewer offsets from the timer thread rather than through the
                // dispatcher.
                if (((direction == ScrollDirection.Down &&
                            Math.Abs(this._scrollViewer.VerticalOffset - this._scrollViewer.ScrollableHeight) < Double.Epsilon)
                            || (direction == ScrollDirection.Up &&
                                 Math.Abs(this._scrollViewer.VerticalOffset - 0) < Double.Epsilon)))
                {
                    this.StopScrolling();
                }
                else
                {
                    // SetVerticalOffset must run on the UI thread, so it is marshalled through the
                    // application dispatcher captured at construction.
                    _uiDispatcher.Invoke(delegate
                    {
                        _scrollInfo.SetVerticalOffset(_scrollInfo.VerticalOffset + dir);
                    });
                }
            }, null, 0, 100);

        }
        #endregion // Member Methods

        #region IDragScrollProvider Members

        /// <summary>
        /// Gets a value indicating whether scrolling is currently in effect.
        /// </summary>
        public bool IsScrolling { get; private set; }

        /// <summary>
        /// Updates the drag scroll provider.
        /// </summary>
        /// <param name="e">
        /// Event args related to the <see cref="DraggedItemsControl.DragMove"/>
        /// or <see cref="DraggedItemsControl.DropTargetDragMove"/>.
        /// </param>
        public void Update(DragDropMoveEventArgs e)
        {
            // Content is cast to FrameworkElement without a check, so a null or
            // non-FrameworkElement content throws here.
            double listBoxContentHeight = ((FrameworkElement)this._scrollViewer.Content).ActualHeight;
            // Algebraically this reduces to the content's ActualHeight, so the edge bands are
            // measured against the content height, not the viewer's.
            double listBoxHeight = this._scrollViewer.ActualHeight - (this._scrollViewer.ActualHeight - listBoxContentHeight);

            Point position = e.GetPosition(this._scrollViewer);
            // Edge band is 10% of that height; for content 400 high, scrolling starts within 40
            // units of the top or bottom.
            double tolerance = 0.1 * listBoxHeight;

            // Scroll up when close to the top.
            if (position.Y <= tolerance)
            {
                Scroll(ScrollDirection.Up);
                return;
            }

            // Scroll down when close to the bottom.
            if (position.Y >= (listBoxHeight - tolerance))
            {
                Scroll(ScrollDirection.Down);
                return;
            }

            // Pointer is in the middle band, so any running scroll is stopped.
            if (IsScrolling)
                StopScrolling();
        }

        private void StopScrolling()
        {
            IsScrolling = false;

            if (_scrollTimer != null)
            {
                // Infinite due time and period (-1) suspend the timer without disposing it; a
                // later Scroll replaces the field with a new timer.
                _scrollTimer.Change(-1, -1);
            }
        }
        /// <summary>
        /// Called to cancel the current drag scroll.
        /// </summary>
        public void Cancel()
        {
            StopScrolling();
        }
        #endregion // IDragScrollProvider Members

        #region IDisposable Members

        /// <summary>
        /// Releases resources used by the object.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion // IDisposable Members
    }
}
