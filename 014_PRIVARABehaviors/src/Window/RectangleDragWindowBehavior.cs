/*
 * Lets a plain element drag its window. On a left mouse press, the handler releases mouse capture
 * and sends the window handle a non-client button-down aimed at the caption. Windows then moves
 * the window with the mouse as if the title bar had been pressed. SendMessage, HwndSource and
 * AssociatedWindow come from UIElementWindowBaseBehavior.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;

namespace PRIVARA.Behaviors.Window
{
    public class RectangleDragWindowBehavior : UIElementWindowBaseBehavior
    {
        #region Imported Methods
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();
        #endregion Imported Methods

        #region User32 Constants
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;
        public const int WM_LBUTTONUP = 0x0202;
        public const int SC_DRAGMOVE = 0xF012;
        #endregion User32 Constants

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseLeftButtonDown += OnAssociatedObjectMouseLeftButtonDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseLeftButtonDown -= OnAssociatedObjectMouseLeftButtonDown;
        }

        private void OnAssociatedObjectMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The message needs the window's native handle, so nothing happens until both the
            // window and its HwndSource are known.
            if (AssociatedWindow == null || HwndSource == null)
            {
                return;
            }

            // Releasing mouse capture is required otherwise the window would think that user is still dragging the title bar.
            ReleaseCapture();
            // wParam carries the hit-test code HT_CAPTION and lParam is left zero.
            SendMessage(HwndSource.Handle, WM_NCLBUTTONDOWN, new IntPtr(HT_CAPTION), IntPtr.Zero);
        }
    }
}
