/*
 * Cancels every pane drag on the attached dock manager, so panes stay where the layout puts them.
 */
using System.Windows.Interactivity;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;

namespace PRIVARA.Behaviors.IGDockManager
{
    /// <summary>
    /// Not allow panes to be dragged
    /// </summary>
    public class StopPaneDraggingBehavior : Behavior<XamDockManager>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PaneDragStarting += OnAssociatedObjectPaneDragStarting;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PaneDragStarting -= OnAssociatedObjectPaneDragStarting;
        }

        /// <summary>
        /// Virtual, so a subclass can override it and decide per drag whether to cancel instead of
        /// blocking all of them.
        /// </summary>
        protected virtual void OnAssociatedObjectPaneDragStarting(object sender, PaneDragStartingEventArgs e)
        {
            // Cancel the event:
            e.Cancel = true;
        }
    }
}
