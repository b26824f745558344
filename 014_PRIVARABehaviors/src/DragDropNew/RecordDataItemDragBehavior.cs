/*
 * Supplies the data item behind the Infragistics DataRecordPresenter that hosts the drag source as
 * the drag data, or null when the host is another kind of element.
 */
using Infragistics.Windows.DataPresenter;

namespace PRIVARA.Behaviors.DragDropNew
{
    public class RecordDataItemDragBehavior : DragBehaviorBase
    {
        protected override object GetDragData()
        {
            var dragItem = AssociatedObject.AssociatedObject as DataRecordPresenter;
            object data = null;
            if (dragItem != null)
            {
                data = dragItem.DataRecord.DataItem;
            }
            return data;
        }
    }
}
