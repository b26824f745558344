/*
 * Turns a double click on a Border into a window command: close the window, toggle it between
 * minimized and normal, or toggle it between maximized and normal. AssociatedWindow and the attach
 * and detach hooks come from UIElementWindowBaseBehavior. OnAttached subscribes to the mouse and
 * OnDetaching unsubscribes. The click handler picks an action from AssociatedAction and calls
 * CenterWindowOnScreen. That method finds the screen holding the window's centre through
 * CurrentScreen and moves the window to the middle of that screen's working area.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using Point = System.Windows.Point;
using Screen = System.Windows.Forms.Screen;

namespace PRIVARA.Behaviors.Window
{
    public class AssociatedBorderActionBehavior : UIElementWindowBaseBehavior
    {
        #region Constants
        /// <summary>
        /// Dependency Exception error message for incorrect Behavior association.
        /// </summary>
        private const string TypeErrorExceptionMessage = "Behavior can only be associated with a Button.";
        #endregion

        #region Behavior Bag
        /// <summary>
        /// Represents the Window Action that the behavior applies.
        /// </summary>
        public WindowAction AssociatedAction { get; set; }
        #endregion

        #region Private Fields
        /// <summary>
        /// Reference to associated border.
        /// </summary>
        private Border _border;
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
        /// Attaches behavior to associated <see cref="Border"/>.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            // The behavior must sit on a Border; any other element makes attaching throw
            // InvalidOperationException.
            if (AssociatedObject is Border)
            {
                _border = AssociatedObject as Border;
                _border.MouseLeftButtonDown += OnAssociatedObjectButtonClicked;
            }
            else
            {
                throw new InvalidOperationException(TypeErrorExceptionMessage);
            }
        }

        /// <summary>
        /// Detaches behavior from associated <see cref="Border"/>.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (_border != null)
            {
                // Dropping the reference after unsubscribing lets a second detach skip this block.
                _border.MouseLeftButtonDown -= OnAssociatedObjectButtonClicked;
                _border = null;
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Called when associated <see cref="Border"/> is clicked.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event Arguments.</param>
        private void OnAssociatedObjectButtonClicked(object sender, MouseButtonEventArgs e)
        {
            // The base class may not have resolved a window yet; clicks before then do nothing.
            if (AssociatedWindow == null)
            {
                return;
            }

            // Only a double click acts. A single press, or a third press with ClickCount 3, is
            // ignored.
            if (e.ClickCount == 2)
            {

                switch (AssociatedAction)
                {
                    case WindowAction.Close:
                        AssociatedWindow.Close();
                        break;
                    case WindowAction.Minimize:
                        AssociatedWindow.WindowState = AssociatedWindow.WindowState == System.Windows.WindowState.Minimized ? System.Windows.WindowState.Normal : System.Windows.WindowState.Minimized;
                        CenterWindowOnScreen();
                        break;
                    case WindowAction.Maximize:
                        // Centring runs before the toggle and again when the result is Normal, so
                        // a restored window ends up centred on the screen that held its centre.
                        CenterWindowOnScreen();
                        AssociatedWindow.WindowState = AssociatedWindow.WindowState == System.Windows.WindowState.Maximized ? System.Windows.WindowState.Normal : System.Windows.WindowState.Maximized;
                        if (AssociatedWindow.WindowState == System.Windows.WindowState.Normal)
                        {
                            CenterWindowOnScreen();
                        }
                        break;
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
            Screen screen = CurrentScreen(AssociatedWindow);
            var screenWidth = screen.WorkingArea.Width;
            var screenHeight = screen.WorkingArea.Height;
            var windowWidth = AssociatedWindow.Width;
            var windowHeight = AssociatedWindow.Height;
            // Example: working area 1920x1040 at (0,0) and window 800x600 give p = (560, 220). On
            // a second screen whose working area starts at Left 1920, Left becomes 2480.
            var p = new Point((screenWidth - windowWidth) / 2, (screenHeight - windowHeight) / 2);
            var screenPosition = new Point(screen.WorkingArea.Left + p.X, screen.WorkingArea.Top + p.Y);
            AssociatedWindow.Left = screenPosition.X;
            AssociatedWindow.Top = screenPosition.Y;

        }

        public static Screen CurrentScreen(System.Windows.Window window)
        {
            // The window's centre is truncated to whole units. For example, Left 100 and Width 801
            // give X 500. Screen.FromPoint returns the screen that contains that point, or the
            // nearest one.
            return Screen.FromPoint(new System.Drawing.Point((int)(window.Left + window.Width / 2), (int)(window.Top + window.Height / 2)));
        }

        #endregion Private Methods
    }
}
