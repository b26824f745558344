using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Point = System.Windows.Point;
using Screen = System.Windows.Forms.Screen;

namespace PRIVARA.Behaviors.Window
{
    public class AssociatedWindowActionBehavior : UIElementWindowBaseBehavior
    {
        #region Constants
        /// <summary>
        /// Dependency Exception error message for incorrect Behavior association.
        /// </summary>
        private const string TypeErrorExceptionMessage = "Behavior can only be associated with a Button.";
        #endregion

        #region Behavior Bag
        /// <summary>
        /// Represents the style of the Maximize button.
        /// </summary>
        public Style MaximizeStyle
        {
            get { return (Style)GetValue(MaximizeStyleProperty); }
            set { SetValue(MaximizeStyleProperty, value); }
        }

        /// <summary>
        /// Represents the style of the Restore button.
        /// </summary>
        public Style RestoreStyle
        {
            get { return (Style)GetValue(RestoreStyleProperty); }
            set { SetValue(RestoreStyleProperty, value); }
        }

        /// <summary>
        /// Represents the Window Action that the behavior applies.
        /// </summary>
        public WindowAction AssociatedAction { get; set; }

        /// <summary>
        /// Identifies the <see cref="MaximizeStyle"/> Dependency Property.
        /// </summary>
        public static readonly DependencyProperty MaximizeStyleProperty = DependencyProperty.Register("MaximizeStyle", typeof(Style), typeof(AssociatedWindowActionBehavior), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="RestoreStyle"/> Dependency Property.
        /// </summary>
        public static readonly DependencyProperty RestoreStyleProperty = DependencyProperty.Register("RestoreStyle", typeof(Style), typeof(AssociatedWindowActionBehavior), new PropertyMetadata(null));
        #endregion

        #region Private Fields
        /// <summary>
        /// Reference to associated button.
        /// </summary>
        private Button _button;
        #endregion Private Fields

        #region Enumerations
        /// <summary>
        /// Enumeration of possible Window Action that the behavior can apply.
        /// </summary>
        public enum WindowAction
        {
            Close,
            Minimize,
            Maximize,
        }
        #endregion

        #region OnAttached
        /// <summary>
        /// Attaches behavior to associated <see cref="Button"/>.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            // Only a Button can carry this behavior; any other element throws at attach time.
            if (AssociatedObject is Button)
            {
                _button = AssociatedObject as Button;
                _button.Click += OnAssociatedObjectButtonClicked;
            }
            else
            {
                throw new InvalidOperationException(TypeErrorExceptionMessage);
            }
        }

        /// <summary>
        /// Detaches behavior from associated <see cref="Button"/>.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (_button != null)
            {
                _button.Click -= OnAssociatedObjectButtonClicked;
                _button = null;
            }

            // This unsubscribe mirrors the subscription in AssociatedWindowUpdated, which is made
            // only for the Maximize action.
            if (AssociatedAction == WindowAction.Maximize)
            {
                if (AssociatedWindow != null)
                {
                    AssociatedWindow.StateChanged -= OnAssociatedWindowStateChanged;
                }
            }
        }
        #endregion

        /// <summary>
        /// Subscribes to state changes of the associated window when the behavior maximizes it.
        /// </summary>
        protected override void AssociatedWindowUpdated()
        {
            base.AssociatedWindowUpdated();
            if (AssociatedAction == WindowAction.Maximize && AssociatedWindow != null)
            {
                // Each call subscribes again, so the handler may run more than once per state
                // change if the window is updated repeatedly.
                AssociatedWindow.StateChanged += OnAssociatedWindowStateChanged;
            }
        }

        #region Event Handlers

        /// <summary>
        /// Called when associated <see cref="Button"/> is clicked.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event Arguments.</param>
        private void OnAssociatedObjectButtonClicked(object sender, RoutedEventArgs e)
        {
            if (AssociatedWindow == null)
            {
                return;
            }

            switch (AssociatedAction)
            {
                case WindowAction.Close:
                    AssociatedWindow.Close();
                    break;
                case WindowAction.Minimize:
                    // Minimize toggles between Minimized and Normal rather than always minimizing.
                    AssociatedWindow.WindowState = AssociatedWindow.WindowState == System.Windows.WindowState.Minimized ? System.Windows.WindowState.Normal : System.Windows.WindowState.Minimized;
                    CenterWindowOnScreen();
                    break;
                case WindowAction.Maximize:
                    // The window is centred before the state toggles, and again after restoring,
                    // so the restored bounds land centred on the screen that holds the window's
                    // midpoint.
                    CenterWindowOnScreen();
                    AssociatedWindow.WindowState = AssociatedWindow.WindowState == System.Windows.WindowState.Maximized ? System.Windows.WindowState.Normal : System.Windows.WindowState.Maximized;
                    if (AssociatedWindow.WindowState == System.Windows.WindowState.Normal)
                    {
                        CenterWindowOnScreen();
                    }
                    break;
            }
        }

        /// <summary>
        /// Called when associated window state is changed.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event Arguments.</param>
        private void OnAssociatedWindowStateChanged(object sender, EventArgs e)
        {
            var activeWindow = sender as System.Windows.Window;
            if (activeWindow == null || AssociatedObject == null || AssociatedAction != WindowAction.Maximize)
            {
                return;
            }

            if (activeWindow.WindowState == System.Windows.WindowState.Maximized)
            {
                // The tooltip and style swap so that the button offers the opposite of the current
                // state.
                AssociatedObject.ToolTip = "Restore";
                if (RestoreStyle != null)
                {
                    AssociatedObject.Style = RestoreStyle;
                }
            }
            else
            {
                AssociatedObject.ToolTip = "Maximize";
                if (MaximizeStyle != null)
                {
                    AssociatedObject.Style = MaximizeStyle;
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Centers associated window on the screen based on window width and height,
        /// screen width and height and it's coordinates.
        /// </summary>
        private void CenterWindowOnScreen()
        {
            // The screen is the one that contains the window's centre point; working-area sizes
            // are in Windows Forms pixels, while the window size is in WPF units.
            Screen screen = CurrentScreen(AssociatedWindow);
            var screenWidth = screen.WorkingArea.Width;
            var screenHeight = screen.WorkingArea.Height;
            var windowWidth = AssociatedWindow.Width;
            var windowHeight = AssociatedWindow.Height;
            // For example, a 1920x1040 working area and an 800x600 window give an offset of (560,
            // 220).
            var p = new Point((screenWidth - windowWidth) / 2, (screenHeight - windowHeight) / 2);
            // The offset is applied from the working area's origin, so the result is centred on
            // that screen.
            var screenPosition = new Point(screen.WorkingArea.Left + p.X, screen.WorkingArea.Top + p.Y);
            AssociatedWindow.Left = screenPosition.X;
            AssociatedWindow.Top = screenPosition.Y;
            if (AssociatedWindow.WindowState != System.Windows.WindowState.Normal)
            {
                AssociatedWindow.Left = screen.WorkingArea.Left + (screenWidth - windowWidth) / 2;
                AssociatedWindow.Top = screen.WorkingArea.Top + (screenHeight - windowHeight) / 2;
            }

        }

        public static Screen CurrentScreen(System.Windows.Window window)
        {
            // The centre is truncated to whole pixels for Screen.FromPoint; a point outside every
            // screen maps to the nearest one.
            return Screen.FromPoint(new System.Drawing.Point((int)(window.Left + window.Width / 2), (int)(window.Top + window.Height / 2)));
        }

        #endregion Private Methods
    }
}
