/*
 * Implements Space-plus-drag panning for a ScrollViewer. Holding Space shows a scroll cursor, and
 * a mouse press while Space is held captures the mouse and starts a pan. Each move then scrolls by
 * how far the pointer travelled since the last event, and the release ends the pan and frees the
 * capture. The two fields carry the pan state from press to move to release.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Automation.Peers;

namespace PRIVARA.Controls.Windows.Surface
{
    /// <summary>
    /// Interaction logic for DesignSurfaceView.xaml
    /// </summary>
    public partial class DesignSurfaceView : UserControl
    {
        #region Variables
        /// <summary>
        /// True only between a successful mouse capture on press and the next release; the move and
        /// release handlers do nothing while it is false.
        /// </summary>
        private Boolean panningAction = false;
        /// <summary>
        /// Pointer position relative to the ScrollViewer, updated on each scrolling move so every
        /// scroll step uses only the latest movement.
        /// </summary>
        private Point panningLastMousePoint;
        #endregion

        #region Constructor
        public DesignSurfaceView()
        {
            InitializeComponent();
        }
        #endregion

        private void OnScrollViewerKeyDown(Object sender, KeyEventArgs e)
        {
            if (!(sender is ScrollViewer))
                return;

            if (e.Key == Key.Space)
            {
                (sender as ScrollViewer).Cursor = Cursors.ScrollAll;
            }
        }

        private void OnScrollViewerKeyUp(Object sender, KeyEventArgs e)
        {
            if (!(sender is ScrollViewer))
                return;

            if (e.Key == Key.Space)
            {
                (sender as ScrollViewer).Cursor = Cursors.Arrow;
            }
        }

        private void OnScrollViewerMouseDown(Object sender, MouseButtonEventArgs e)
        {
            if (!(sender is ScrollViewer))
                return;

            // Reset first so that a press without Space, or a failed capture, never leaves an
            // earlier pan active.
            panningAction = false;
            if (!Keyboard.IsKeyDown(Key.Space))
                return;

            // Start capturing the mouse
            if ((sender as ScrollViewer).CaptureMouse() == true)
            {
                // Marked handled only when capture succeeds, so ordinary clicks still reach the
                // content.
                e.Handled = true;
                panningAction = true;
                (sender as ScrollViewer).Cursor = Cursors.ScrollAll;
                panningLastMousePoint = e.GetPosition((sender as ScrollViewer));
            }
        }

        private void OnScrollViewerMouseMove(Object sender, MouseEventArgs e)
        {
            if (panningAction == false)
                return;

            if (!(sender is ScrollViewer))
                return;

            e.Handled = true;

            // If Space is let go mid-drag, the pan stays active and capture is kept, but nothing
            // scrolls until Space is held again or the button is released.
            if (Keyboard.IsKeyDown(Key.Space))
            {
                (sender as ScrollViewer).Cursor = Cursors.ScrollAll;
                Point currentPosition = e.GetPosition((sender as ScrollViewer));
                // Scrolls only on an axis where the content is larger than the viewport. Example:
                // the pointer moves from Y=100 to Y=80, so the vertical offset grows by 20 and the
                // content follows the pointer upward.
                if (((sender as ScrollViewer).ExtentHeight - (sender as ScrollViewer).ViewportHeight) > 0)
                {
                    (sender as ScrollViewer).ScrollToVerticalOffset(((sender as ScrollViewer).VerticalOffset + (panningLastMousePoint.Y - currentPosition.Y)));
                }

                if (((sender as ScrollViewer).ExtentWidth - (sender as ScrollViewer).ViewportWidth) > 0)
                {
                    (sender as ScrollViewer).ScrollToHorizontalOffset(((sender as ScrollViewer).HorizontalOffset + (panningLastMousePoint.X - currentPosition.X)));
                }

                panningLastMousePoint = currentPosition;
            }
            else
            {
                (sender as ScrollViewer).Cursor = Cursors.Arrow;
            }
        }

        private void OnScrollViewerMouseUp(Object sender, MouseButtonEventArgs e)
        {
            if (panningAction == false)
                return;

            // Cleared before the sender check so the pan ends even when the sender is not a
            // ScrollViewer.
            panningAction = false;

            if (!(sender is ScrollViewer))
                return;

            (sender as ScrollViewer).Cursor = Cursors.Arrow;
            (sender as ScrollViewer).ReleaseMouseCapture();
            e.Handled = true;
        }
    }
}
