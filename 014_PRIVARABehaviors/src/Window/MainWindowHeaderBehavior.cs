using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;
using Microsoft.Win32;
using PRIVARA.Constants;
using PRIVARA.Utilities.Extensions;


namespace PRIVARA.Behaviors.Window
{
    /// <summary>
    /// Manages <see cref="TextBlock"/> that represents main window header to be positioned in the center over the 
    /// visible window width even when docking system occupies some space in the same window which pushes main 
    /// window header off the center.
    /// </summary>
    public class MainWindowHeaderBehavior : Behavior<TextBlock>
    {
        #region Private Fields

        /// <summary>
        /// Hosts <see cref="TextBlock"/> behavior is attached to, as it's logical parent.
        /// </summary>
        private ContentControl _parentElement;

        /// <summary>
        /// Represents the parent window which this <see cref="TextBlock"/> belongs to.
        /// </summary>
        private System.Windows.Window _parentWindow;

        #endregion

        #region OnAttached
        /// <summary>
        /// Attaches behavior to associated <see cref="TextBlock"/>.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += OnDataGridLoaded;
        }

        /// <summary>
        /// Detaches behavior from associated <see cref="TextBlock"/>.
        /// </summary>
        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= OnDataGridLoaded;

            if (_parentElement != null)
            {
                _parentElement.SizeChanged -= OnParentElementSizeChanged;
            }

            if (_parentWindow != null)
            {
                _parentWindow.Activated -= OnParentWindowActivated;
                _parentWindow.Deactivated -= OnParentWindowDeactivated;
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Called when associated <see cref="TextBlock"/> is loaded.
        /// </summary>
        /// <param name="sender">Event Sender.</param>
        /// <param name="e">Event Arguments.</param>
        private void OnDataGridLoaded(object sender, RoutedEventArgs e)
        {
            // Only a direct visual parent that is a ContentControl is tracked; for any other
            // parent, PositionHeader returns early and the header stays where layout puts it.
            _parentElement = VisualTreeHelper.GetParent(AssociatedObject) as ContentControl;
            // The header is always measured against the application's main window, whichever
            // window hosts the TextBlock.
            _parentWindow = Application.Current.MainWindow;
            if (_parentElement != null)
            {
                _parentElement.SizeChanged += OnParentElementSizeChanged;
            }

            if (_parentWindow != null)
            {
                _parentWindow.Activated += OnParentWindowActivated;
                _parentWindow.Deactivated += OnParentWindowDeactivated;
            }

            // The colour is applied as active on load, so the header is drawn before any Activated
            // event arrives.
            SetHeaderColor(true);
            PositionHeader();
        }

        /// <summary>
        /// Called when size of the parent element is changed.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event Arguments.</param>
        private void OnParentElementSizeChanged(object sender, SizeChangedEventArgs e)
        {
            PositionHeader();
        }

        /// <summary>
        /// Called when parent window is activated.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event Arguments.</param>
        private void OnParentWindowActivated(object sender, EventArgs e)
        {
            SetHeaderColor(true);
        }

        /// <summary>
        /// Called when parent window is deactivated.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event Arguments.</param>
        private void OnParentWindowDeactivated(object sender, EventArgs e)
        {
            SetHeaderColor(false);
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Sets header color based on whether parent window is active or not.
        /// </summary>
        /// <param name="active">True if window is active, false if window is deactivated.</param>
        private void SetHeaderColor(bool active)
        {
            // Windows 10 has transparent caption bar.
            if (IsWindows10())
            {
                // Only on Windows 10 does the text follow the system accent setting; other systems
                // always get white text.
                AssociatedObject.Foreground = GetWindowsBrush(active);
            }
            else
            {
                AssociatedObject.Foreground = Brushes.White;
            }
        }

        /// <summary>
        /// Checks if the operating system is Windows 10.
        /// </summary>
        /// <returns>True if the operating system is Windows 10, else false.</returns>
        private static bool IsWindows10()
        {
            using (var hKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
            {
                var productName = hKey?.GetValue("ProductName");
                if (productName != null)
                {
                    // The version is read from the registry ProductName string, so any product
                    // name not starting with "Windows 10" is treated as another system.
                    return productName.ToString().StartsWith("Windows 10");
                }
            }

            return false;
        }

        /// <summary>
        /// Determines the brush to be used based on ColorPrevalence (Show color on Start, taskbar, action center and title bar) setting and whether window is active or not.
        /// </summary>
        /// <param name="active">True if window is active, false if window is deactivated.</param>
        /// <returns>Brush.</returns>
        private static Brush GetWindowsBrush(bool active)
        {
            try
            {
                using (var hKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\DWM"))
                {
                    if (hKey != null)
                    {
                        var colorPrevalence = hKey.GetValue("ColorPrevalence");
                        // A missing, unparsable or empty accent colour falls through to the system
                        // caption brushes below.
                        if (colorPrevalence != null && colorPrevalence.ToString() == "1")
                        {
                            if (active == false)
                            {
                                return Brushes.Black;
                            }

                            var colorizationColor = hKey.GetValue("ColorizationColor");
                            if (colorizationColor != null)
                            {
                                int colorInt;
                                if (int.TryParse(colorizationColor.ToString(), out colorInt))
                                {
                                    var color = System.Drawing.Color.FromArgb(colorInt);
                                    if (!color.IsEmpty)
                                    {
                                        // 384 is half of the maximum RGB sum of 765, so a dark
                                        // accent gets white text and a light one black. For
                                        // example, R=G=B=100 gives 84, which is greater than 0, so
                                        // the text is white; R=G=B=200 gives -216, so the text is
                                        // black.
                                        var num = 384 - color.R - color.G - color.B;
                                        return num > 0 ? Brushes.White : Brushes.Black;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Registry errors are logged and the system caption brushes are used instead, so
                // reading the accent never stops the window from loading.
                LogCl.Instance.GuiLogError(ex, true);
            }

            if (active == false)
            {
                return SystemColors.InactiveCaptionTextBrush;
            }

            return SystemColors.ActiveCaptionTextBrush;
        }

        /// <summary>
        /// Positions main window header in the center over the visible window width.
        /// </summary>
        private void PositionHeader()
        {
            // NaN widths mean layout has not run yet; the next SizeChanged event tries again.
            if (_parentElement == null || _parentWindow == null || double.IsNaN(_parentWindow.ActualWidth) || double.IsNaN(AssociatedObject.ActualWidth))
            {
                return;
            }

            var leftMargin = 0.0;

            try
            {
                // When the window is no wider than the title, the margin stays at zero.
                if (_parentWindow.ActualWidth > AssociatedObject.ActualWidth)
                {
                    // For example, a window 1000 wide and a title 200 wide give an optimal left of
                    // 400; if the header slot starts at x=150, the margin is 250.
                    var optimalLocationLeft = _parentWindow.ActualWidth / 2 - AssociatedObject.ActualWidth / 2;
                    // determine the relative position of the header slot to the app window:
                    var headerLocationRelativeToWindow = _parentElement.TransformToAncestor(_parentWindow).Transform(new Point(0, 0));
                    if (optimalLocationLeft > headerLocationRelativeToWindow.X)
                    {
                        leftMargin = optimalLocationLeft - headerLocationRelativeToWindow.X;
                    }
                }
            }
            catch (InvalidOperationException)
            {
                // The header slot is not inside the main window, so the margin stays at zero.
            }
            finally
            {
                // This is in a finally block so the margin is always reset, to zero when the
                // transform throws or the title cannot be moved further left.
                AssociatedObject.Margin = new Thickness(leftMargin, 0, 0, 0);
            }
        }

        #endregion
    }
}
