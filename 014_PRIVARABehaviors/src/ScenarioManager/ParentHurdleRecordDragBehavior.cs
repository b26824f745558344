/*
 * Supplies drag data for a grid record: the data item behind the DataRecordPresenter that the drag
 * source is attached to, or null otherwise.
 */
namespace PRIVARA.Behaviors.ScenarioManager
{
    using Infragistics.Windows.DataPresenter;
    using PRIVARA.Behaviors.DragDropNew;
    using PRIVARA.ViewModels.ScenarioManager;

    /// <summary>
    /// The parent level hurdle record drag behavior.
    /// </summary>
    public class ParentHurdleRecordDragBehavior : DragBehaviorBase
    {
        protected override object GetDragData()
        {
            // The drag source's own associated element must be a record presenter; any other
            // element yields no drag data.
            if (!(AssociatedObject.AssociatedObject is DataRecordPresenter recordPresenter))
            {
                return null;
            }

            return recordPresenter.DataRecord.DataItem;
        }

        protected override void OnAssociatedObjectDragStart(object? sender, Infragistics.DragDrop.DragDropStartEventArgs e)
        {
            GetDragData();
        }
    }
}
