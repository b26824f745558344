/*
 * Attaches to a Window and, once its native handle exists, adds a message hook to its HwndSource.
 * The hook returns zero and leaves handled false, so every message still goes through normal
 * processing.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Interop;
using System.Windows.Media;

namespace PRIVARA.Behaviors.Window
{
    public class CustomWindowProcessingBehavior : Behavior<System.Windows.Window>
    {
        #region Private Fields
        /// <summary>
        /// Used to set custom nonclient window message processor. Has reference to window message processing procedure.
        /// </summary>
        private HwndSource _hwndSource;

        #endregion Private Fields

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SourceInitialized += OnAssociatedObjectSourceInitialized;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.SourceInitialized -= OnAssociatedObjectSourceInitialized;
        }

        private void OnAssociatedObjectSourceInitialized(object sender, EventArgs e)
        {
            // SourceInitialized is the first point at which the window has an HwndSource. The cast
            // yields null for any other presentation source, and then no hook is added.
            _hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
            if (_hwndSource != null)
            {
                _hwndSource.AddHook(CustomProcessWindow);
            }
        }

        private IntPtr CustomProcessWindow(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            return IntPtr.Zero;
        }
    }
}
