namespace PRIVARA.Behaviors.ScenarioManager
{
    using Infragistics.Windows.DataPresenter;
    using System.Windows;
    using PRIVARA.Behaviors.DragDropNew;
    using PRIVARA.ViewModels.ScenarioManager;

    /// <summary>
    /// Provides the implementation for the drag behaviors on the linked parent objective
    /// </summary>
    public class ParentLinkRecordDragBehavior : DragBehaviorBase
    {
        protected override object GetDragData()
        {
            if (!(this.AssociatedObject.AssociatedObject is DataRecordPresenter recordPresenter))
            {
                return null;
            }

            return recordPresenter.DataRecord.DataItem;
        }

        protected override void OnAssociatedObjectDragStart(object? sender, Infragistics.DragDrop.DragDropStartEventArgs e)
        {
            // Any item that is not a link makes the drag start return here, before the base
            // handler runs.
            if (GetDragData() is not LinkViewModel lvm)
            {
                return;
            }

            // A link that has children cannot be dragged; the cancel flag is set before the base
            // handler sees the event.
            e.Cancel = lvm.HasChildren; // Do not permit dragging with children
            base.OnAssociatedObjectDragStart(sender, e);
        }
    }
}
