using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Utilities
{
    /// <summary>
    /// Walking the visual and logical trees, moving the focus, and the screen a window is on.
    /// </summary>
    public static partial class PHDWinWPFHelper
    {
        public static bool AltKeyIsDown => Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt);

        /// <summary>
        /// A month and year mask (no day part), such as "mm/yyyy", sets mmOption.
        /// </summary>
        public static string GetCurrentCultureMask(string mask, out bool mmOption)
        {
            var lower = (mask ?? string.Empty).ToLowerInvariant();
            mmOption = lower.Contains("m") && !lower.Contains("d");
            return GetCurrentCultureMask(mask);
        }

        /// <summary>
        /// The first element of type T below parent in the visual tree; null when none.
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            return Utils.FindVisualChild<T>(parent);
        }

        /// <summary>
        /// The nearest element of type T above child in the visual tree; null when none.
        /// </summary>
        public static T GetVisualParent<T>(this DependencyObject child) where T : DependencyObject
        {
            return PRIVARA.Utilities.VisualTreeHelperExtensions.GetAncestorByType<T>(child);
        }

        /// <summary>
        /// The nearest element of type T above child, through content, logical and visual
        /// parents; null when none.
        /// </summary>
        public static T TryFindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            var parent = GetParentObject(child);
            while (parent != null && !(parent is T))
            {
                parent = GetParentObject(parent);
            }
            return parent as T;
        }

        /// <summary>
        /// The parent of an element: a content element's content or logical parent, else a
        /// framework element's logical parent, else its visual parent.
        /// </summary>
        public static DependencyObject GetParentObject(this DependencyObject child)
        {
            if (child == null) return null;
            if (child is ContentElement contentElement)
            {
                return ContentOperations.GetParent(contentElement) ?? (contentElement as FrameworkContentElement)?.Parent;
            }
            if (child is FrameworkElement frameworkElement && frameworkElement.Parent != null)
            {
                return frameworkElement.Parent;
            }
            return child is Visual || child is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(child) : null;
        }

        /// <summary>
        /// The element named name below parent; null when none.
        /// </summary>
        public static FrameworkElement GetDescendantByName(DependencyObject parent, string name)
        {
            return VisualTreeHelperExtensions.GetDescendantByName(parent, name);
        }

        /// <summary>
        /// True when the element is shown in a popup rather than in a window.
        /// </summary>
        public static bool ElementIsInPopup(Visual element)
        {
            DependencyObject root = element;
            while (root != null && VisualTreeHelper.GetParent(root) != null)
            {
                root = VisualTreeHelper.GetParent(root);
            }
            return (root as FrameworkElement)?.Parent is Popup;
        }

        /// <summary>
        /// Moves the keyboard focus from the element to the next (or previous) control; false when
        /// it could not move.
        /// </summary>
        public static bool TabToNextControl(UIElement element, FocusNavigationDirection direction)
        {
            return element != null && element.MoveFocus(new TraversalRequest(direction));
        }

        /// <summary>
        /// The bounds of the screen that shows the visual.
        /// </summary>
        public static Rect GetScreenBounds(Visual visual)
        {
            var source = visual == null ? null : PresentationSource.FromVisual(visual) as HwndSource;
            var screen = source == null ? System.Windows.Forms.Screen.PrimaryScreen : System.Windows.Forms.Screen.FromHandle(source.Handle);
            var bounds = screen.Bounds;
            return new Rect(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
        }

        /// <summary>
        /// The place of the window when shown normally: while it is maximized or minimized, the
        /// place it returns to.
        /// </summary>
        public static Point GetWindowLocation(this Window window)
        {
            if (window.WindowState != WindowState.Normal && !window.RestoreBounds.IsEmpty)
            {
                return window.RestoreBounds.Location;
            }
            return new Point(window.Left, window.Top);
        }
    }
}
