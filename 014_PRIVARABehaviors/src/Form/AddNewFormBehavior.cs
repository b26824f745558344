/*
 * Base behavior that turns a double-click or the Return key on an element into an add-view
 * request. Subclasses decide where a pending-add flag is stored and what adding means. A
 * left-button press clears the flag and sets it again only on the second click of a double-click.
 * The matching button release then clears the flag and calls AddView, so the add happens on
 * release rather than on press. Return calls AddView directly and never touches the flag.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using PRIVARA.Core.Extensions;
using PRIVARA.EventManager;
using PRIVARA.ViewModels;

namespace PRIVARA.Behaviors.Form
{
    public abstract class AddNewFormBehavior<T>: Behavior<T> where T : UIElement
    {
        protected abstract bool GetAddViewFlag(object sender);
        protected abstract void SetAddViewFlag(object sender, bool flag);
        protected abstract void AddView(object sender);

        protected override void OnAttached()
        {
            base.OnAttached();
            // Passing true for handledEventsToo means the press is still seen when the element or
            // one of its children has already marked it handled.
            AssociatedObject.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(AssociatedObjectMouseLeftButtonDown), true);
            AssociatedObject.MouseLeftButtonUp += AssociatedObjectMouseLeftButtonUp;
            AssociatedObject.KeyDown += AssociatedObjectKeyDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseLeftButtonDown -= AssociatedObjectMouseLeftButtonDown;
            AssociatedObject.MouseLeftButtonUp -= AssociatedObjectMouseLeftButtonUp;
            AssociatedObject.KeyDown -= AssociatedObjectKeyDown;
        }

        private void AssociatedObjectMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The flag is cleared on every press so that a stale flag cannot fire on a later
            // single click. For example, ClickCount 1 leaves it false, while ClickCount 2 sets it
            // true before the release.
            SetAddViewFlag(sender, false);
            if (e.ClickCount != 2)
            {
                return;
            }
            SetAddViewFlag(sender, true);
        }

        private void AssociatedObjectMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (GetAddViewFlag(sender))
            {
                SetAddViewFlag(sender, false);
                AddView(sender);
            }
        }

        private void AssociatedObjectKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                AddView(sender);
            }
        }
    }
}
