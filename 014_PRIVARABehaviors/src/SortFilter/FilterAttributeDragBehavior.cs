/*
 * Builds the payload for dragging filter attributes. Every selected FilterAttributeViewModel in
 * the enclosing ItemsControl is carried as a copy operation, not only the element under the
 * pointer, and the whole drag is cancelled when any of those items is locked.
 */
using Infragistics.DragDrop;
using PRIVARA.Behaviors.DragDropNew;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.ViewModels.SortFilter.Editing;
using PRIVARA.Utilities;

namespace PRIVARA.Behaviors.SortFilter
{
    public class FilterAttributeDragBehavior : DragBehaviorBase
    {
        protected override object GetDragData()
        {
            var dataItems = new List<FilterAttributeViewModel>();
            var itemsControl = AssociatedObject.AssociatedObject.GetAncestorByType<ItemsControl>();
            if (itemsControl == null)
            {
                // With no enclosing ItemsControl an empty list is returned rather than null, so
                // the drag still starts with an empty payload.
                return dataItems;
            }
            var selectedItems = itemsControl.Items.SourceCollection.OfType<FilterAttributeViewModel>().Where(item => item.IsSelected).ToList();
            dataItems.AddRange(selectedItems);
            return dataItems;
        }

        protected override void OnAssociatedObjectDragStart(object sender, DragDropStartEventArgs e)
        {
            e.OperationType = OperationType.Copy;
            e.Data = GetDragData();
            if (e.Data is IList<FilterAttributeViewModel> fields)
            {
                // One locked item cancels the whole drag, and the base handler is then skipped.
                if (fields.Any(item => item.IsLocked))
                {
                    e.Cancel = true;
                    return;
                }
            }
            base.OnAssociatedObjectDragStart(sender, e);
        }
    }
}
