/*
 * Supplies the DataContext of the drag source's host element as the drag data, or null when the
 * host is not a FrameworkElement.
 */
using System.Windows;

namespace PRIVARA.Behaviors.DragDropNew
{
    public class FrameworkElementDragBehavior : DragBehaviorBase
    {
        protected override object GetDragData()
        {
            var element = AssociatedObject.AssociatedObject as FrameworkElement;
            if (element == null)
            {
                return null;
            }
            return element.DataContext;
        }
    }
}
