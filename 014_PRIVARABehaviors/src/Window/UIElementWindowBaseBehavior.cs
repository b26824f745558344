/*
 * Base for behaviors that let a FrameworkElement act on a bound Window. Setting AssociatedWindow
 * moves a ResizeMode listener from the old window to the new one and captures the new window's
 * HwndSource. It also shows NonResizeCursor on the element while the window cannot be resized and
 * restores the element's own cursor otherwise. Derived classes get the message constants, the
 * WINDOWPOS layout and a SendMessage import, and may override AssociatedWindowUpdated to react to
 * each window change.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Interop;

namespace PRIVARA.Behaviors.Window
{
    public abstract class UIElementWindowBaseBehavior : Behavior<FrameworkElement>
    {
        protected const int WM_SYSCOMMAND = 0x112;
        protected const int START_POINTER = 0xF000;

        protected const int SwpNoMove = 2;
        protected const int SWP_NO_SIZE = 1;

        internal enum WM
        {
            WINDOWPOSCHANGING = 0x46
        }

        /// <summary>
        /// Sequential layout keeps the fields in declared order, so the struct can be marshalled to
        /// and from the native structure of the same name.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct WINDOWPOS
        {
            public IntPtr hwnd;
            public IntPtr hwndInsertAfter;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public int flags;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        protected static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Stays null until a window is assigned. It is also null when the window has no
        /// presentation source yet, because FromVisual then returns null.
        /// </summary>
        protected HwndSource HwndSource;
        
        public static readonly DependencyProperty AssociatedWindowProperty = DependencyProperty.Register(
            nameof(AssociatedWindow),
            typeof(System.Windows.Window),
            typeof(UIElementWindowBaseBehavior),
            new PropertyMetadata(null, OnAssociatedWindowPropertyChanged));

        public System.Windows.Window AssociatedWindow
        {
            get => (System.Windows.Window)GetValue(AssociatedWindowProperty);
            set => SetValue(AssociatedWindowProperty, value);
        }

        public Cursor NonResizeCursor
        {
            get;
            set;
        }

        /// <summary>
        /// Captured the first time the cursor is checked with both a window and an element present,
        /// so the element's own cursor can be restored when resizing is allowed again.
        /// </summary>
        private Cursor _originalCursor;

        protected UIElementWindowBaseBehavior()
        {
            // Arrow is the default cursor shown while the window's ResizeMode is NoResize.
            NonResizeCursor = Cursors.Arrow;
        }

        private static void OnAssociatedWindowPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var visual = e.NewValue as System.Windows.Media.Visual;
            var behavior = sender as UIElementWindowBaseBehavior;
            if (behavior == null)
            {
                return;
            }

            if (e.OldValue != null)
            {
                // The previous window is unhooked because AddValueChanged keeps its listener
                // registered. Without this, a replaced window would still change this element's
                // cursor.
                if (e.OldValue is System.Windows.Window oldWindow)
                {
                    DependencyPropertyDescriptor.FromProperty(System.Windows.Window.ResizeModeProperty, typeof(System.Windows.Window))
                                                .RemoveValueChanged(oldWindow, behavior.OnWindowResizeModeChanged);
                }
            }

            if (visual != null)
            {
                DependencyPropertyDescriptor.FromProperty(System.Windows.Window.ResizeModeProperty, typeof(System.Windows.Window))
                                            .AddValueChanged(behavior.AssociatedWindow, behavior.OnWindowResizeModeChanged);
                behavior.HwndSource = PresentationSource.FromVisual(visual) as HwndSource;
                behavior.CheckResizeCursor();
            }
            // Runs on every change of AssociatedWindow, including when it is cleared to null.
            behavior.AssociatedWindowUpdated();
        }

        private void CheckResizeCursor()
        {
            if (AssociatedWindow != null && AssociatedObject != null)
            {
                if (_originalCursor == null)
                {
                    _originalCursor = AssociatedObject.Cursor;
                }

                // Example: a window switched to NoResize shows NonResizeCursor, and switching it
                // back to CanResize restores the captured original cursor.
                var newCursor = (AssociatedWindow.ResizeMode == ResizeMode.NoResize) ? NonResizeCursor : _originalCursor;
                if (AssociatedObject.Cursor != newCursor)
                {
                    AssociatedObject.Cursor = newCursor;
                }
            }
        }

        private void OnWindowResizeModeChanged(object sender, EventArgs eventArgs)
        {
            CheckResizeCursor();
        }

        /// <summary>
        /// OnAssociatedWindowPropertyChanged의 의해 호출됨
        /// AssociatedWindow 속정이 바뀌어서 추가 작업이 필요할 경우 대비
        /// </summary>
        protected virtual void AssociatedWindowUpdated()
        {
        }
    }
}
