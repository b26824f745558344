using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System;


namespace PRIVARA.Behaviors.Window
{
    public class RectangleResizeWindowBehavior : UIElementWindowBaseBehavior
    {
        /// <summary>
        /// Windows already subscribed to the window message processing.
        /// </summary>
        private static List<System.Windows.Window> _hookedWindows = new List<System.Windows.Window>();

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseLeftButtonDown += OnAssociatedObjectPreviewMouseLeftButtonDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseLeftButtonDown -= OnAssociatedObjectPreviewMouseLeftButtonDown;
        }

        /// <summary>
        /// Called when associated rectangle is clicked.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event Arguments.</param>
        private void OnAssociatedObjectPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Determine which rectangle was clicked
            ResizeDirection resizeDirection = ResizeDirectionHelper.GetResizeDirection(AssociatedObject);
            if (resizeDirection != ResizeDirection.None)
            {
                ResizeWindow(resizeDirection);
            }
        }

        /// <summary>
        ///  SC_SIZE is a constant value defined as 0xF000. START_POINTER. The hex value of the point to start the resize
        /// from, mimicking somebody dragging the edge.  For example, RectangleResizeWindowBehavior.START_POINTER+1 is the
        /// Left Arrow, +2 is the Right Arrow, +3 is the Top.
        /// </summary>
        /// <param name="direction"></param>
        private void ResizeWindow(ResizeDirection direction)
        {
            if (HwndSource != null)
            {
                // The direction's integer value is added to the size command base, so the
                // ResizeDirection enum values must match the native edge codes.
                SendMessage(HwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(START_POINTER + (int)direction), IntPtr.Zero);
            }
        }

        #region Private Methods
        /// <summary>
        /// Hide resize rectangles if window is Minimized or set their visibility based whether window is resizable or not.
        /// <remarks>Visibility based on whether window is resizable is set to Collapsed because Hidden would still make 
        /// rectangle occupy its space and cursor change will happen on the non-window portion.</remarks>
        /// </summary>
        protected override void AssociatedWindowUpdated()
        {
            base.AssociatedWindowUpdated();

            if (AssociatedWindow == null)
            {
                return;
            }

            // Tool windows always show their resize edges, whatever their ResizeMode says.
            if (AssociatedWindow.GetType().Name == "ToolWindowHostWindow")
            {
                AssociatedObject.Visibility = Visibility.Visible;
            }
            else
            {
                AssociatedObject.Visibility = AssociatedWindow.ResizeMode == ResizeMode.CanResize ? Visibility.Visible : Visibility.Collapsed;
            }
            SetAssociatedObjectCursor();
            // Minimum width of the window
            if (AssociatedWindow.MinWidth < 120.0)
            {
                AssociatedWindow.MinWidth = 120.0;
            }

            // Minimum height of the window
            if (AssociatedWindow.MinHeight < 62.0)
            {
                AssociatedWindow.MinHeight = 62.0;
            }

            // Check if window has been subscribed to the window message processing
            // AddHook is to intercept the message but still allow the message to be processed normally
            if (HwndSource != null && _hookedWindows.Any(w => w == AssociatedWindow) == false)
            {
                _hookedWindows.Add(AssociatedWindow);
                AssociatedWindow.Closed += OnAssociatedWindowClosed;
                // AddHook don't complete handles the message/wont completely stop it.
                HwndSource.AddHook(WindowMessageCallback);
            }
        }

        /// <summary>
        /// Called when associated window closed to unhook resize rectangle from window message processing 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAssociatedWindowClosed(object sender, EventArgs e)
        {
            var closeWindow = sender as System.Windows.Window;
            if (closeWindow != null)
            {
                closeWindow.Closed -= OnAssociatedWindowClosed;
                if (_hookedWindows.Contains(closeWindow))
                {
                    _hookedWindows.Remove(closeWindow);
                    if (HwndSource != null)
                    {
                        // The hook is removed only when the closing window is still listed, and at
                        // most once per window.
                        HwndSource.RemoveHook(WindowMessageCallback);
                    }
                }
            }
        }

        /// <summary>
        /// Sets resize rectangle cursor and no resize cursor.
        /// </summary>
        /// <remarks>Cursor is set to never change, ForceCursor set to true, which means when cursor enters 
        /// resize rectangle, the cursor stays the same. 
        /// NonResizeCursor is set to Cursor.
        /// </remarks>
        private void SetAssociatedObjectCursor()
        {
            switch (ResizeDirectionHelper.GetResizeDirection(AssociatedObject))
            {
                case ResizeDirection.Left:
                case ResizeDirection.Right:
                    AssociatedObject.Cursor = Cursors.SizeWE;
                    break;
                case ResizeDirection.Top:
                case ResizeDirection.Bottom:
                    AssociatedObject.Cursor = Cursors.SizeNS;
                    break;
                case ResizeDirection.TopLeft:
                case ResizeDirection.BottomRight:
                    AssociatedObject.Cursor = Cursors.SizeNWSE;
                    break;
                case ResizeDirection.TopRight:
                case ResizeDirection.BottomLeft:
                    AssociatedObject.Cursor = Cursors.SizeNESW;
                    break;
            }

            // ForceCursor keeps the resize cursor over the rectangle even when child content
            // requests another cursor.
            AssociatedObject.ForceCursor = true;
            NonResizeCursor = AssociatedObject.Cursor;
        }

        /// <summary>
        /// Window instance can be obtained from <see cref="HwndSource.RootVisual"/>, and the actual changed 
        /// window size can be obtained from WINDOWPOS structure.
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private static IntPtr WindowMessageCallback(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case (int)WM.WINDOWPOSCHANGING:
                    // Marshal the pointer to a more useable WINDOWPOS structure
                    WINDOWPOS wp = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));

                    // Check to see if the window size hasn't changed, then return
                    // http://msdn.microsoft.com/en-us/library/windows/desktop/ms632612(v=vs.85).aspx
                    if ((wp.flags & SWP_NO_SIZE) != 0)
                    {
                        return IntPtr.Zero;
                    }

                    var source = HwndSource.FromHwnd(hwnd);
                    var window = (System.Windows.Window)source?.RootVisual;
                    if (window == null)
                    {
                        return IntPtr.Zero;
                    }

                    var adjustSize = false;

                    // Get the PresentationSource from the window to get the matrix
                    // to convert from WPF units to Device units (pixels) and vice-versa
                    var presentationSource = PresentationSource.FromVisual(window);
                    if (presentationSource == null || presentationSource.CompositionTarget == null)
                    {
                        return IntPtr.Zero;
                    }

                    // The minimum and maximum sizes are in WPF units while WINDOWPOS is in pixels;
                    // M11 and M22 scale them. For example, MinWidth 120 at 150% DPI gives 180
                    // pixels.
                    Matrix matrix = presentationSource.CompositionTarget.TransformToDevice;

                    // Compare the new Width the to Minimum Width and adjust if necessary
                    if (wp.cx < window.MinWidth * matrix.M11)
                    {
                        wp.cx = (int)(window.MinWidth * matrix.M11);
                        adjustSize = true;
                    }
                    // Compare the new Width the to Maximum Width and adjust if necessary
                    else if (wp.cx > window.MaxWidth * matrix.M11)
                    {
                        wp.cx = (int)(window.MaxWidth * matrix.M11);
                        adjustSize = true;
                    }

                    // Compare the new Height the to Minimum Height and adjust if necessary
                    if (wp.cy < window.MinHeight * matrix.M22)
                    {
                        wp.cy = (int)(window.MinHeight * matrix.M22);
                        adjustSize = true;
                    }
                    // Compare the new Height the to Maximum Height and adjust if necessary
                    else if (wp.cy > window.MaxHeight * matrix.M22)
                    {
                        wp.cy = (int)(window.MaxHeight * matrix.M22);
                        adjustSize = true;
                    }

                    if (adjustSize)
                    {
                        // If the WINDOWPOS structure has been adjusted, then
                        // remarshal for processing
                        // https://msdn.microsoft.com/en-us/library/windows/desktop/bb762285(v=vs.85).aspx
                        Marshal.StructureToPtr(wp, lParam, true);

                        // Return 0 to indicate that the message was processed
                        handled = true;
                        return IntPtr.Zero;
                    }

                    break;
            }

            return IntPtr.Zero;
        }
    }
    #endregion
}
