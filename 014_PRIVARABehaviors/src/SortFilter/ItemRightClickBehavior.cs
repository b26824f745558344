using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using PRIVARA.ViewModels.SortFilter.Shared;

namespace PRIVARA.Behaviors.SortFilter
{
    /// <summary>
    /// When added to a control, this will select an attribute if it is the target of a mousedown earlier than other behaviors respond.
    /// This is because a control such as a Context menu will check destination of mousedown to know how to respond.
    /// For example: right mouse click on an item.
    /// Order of mouse down: window => selection behavior => this => context menu
    /// If this not in place, then the save menu item will not be enabled until another mouse down has occured
    /// (or the Updated command will not work unless the control is the second target) as the context menu will
    /// execute based on current values on the mouse down.
    /// </summary>
    public class ItemRightClickBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseRightButtonDown += OnMouseRightButtonDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseRightButtonDown -= OnMouseRightButtonDown;
        }

        /// <summary>
        /// Selects on the bubbling right-button press, before the context menu reads the selection;
        /// it only sets IsSelected and leaves other items as they are.
        /// </summary>
        private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is not FrameworkElement element)
            {
                return;
            }
            if (element.DataContext is not FieldViewModel attribute)
            {
                return;
            }
            attribute.IsSelected = true;
        }
    }
}
