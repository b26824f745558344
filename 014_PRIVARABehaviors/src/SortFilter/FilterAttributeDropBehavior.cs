/*
 * Resolves drop targets for filter attributes. The drop context is the DataContext of the
 * enclosing ItemsControl, or of the element itself when there is none, while the target object is
 * the data item of the element dropped onto.
 */
using Infragistics.DragDrop;
using PRIVARA.Behaviors.DragDropNew;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Utilities;

namespace PRIVARA.Behaviors.SortFilter
{
    public class FilterAttributeDropBehavior : ControlDropBehavior
    {
        protected override object GetDataContext()
        {
            TargetControl = this.AssociatedObject.AssociatedObject.GetAncestorByType<ItemsControl>() ?? this.AssociatedObject.AssociatedObject as Control;
            return TargetControl?.DataContext;
        }

        protected override object GetTargetObject()
        {
            return ((FrameworkElement)AssociatedObject.AssociatedObject).DataContext;
        }
    }
}
