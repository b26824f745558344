/*
 * Calls InitializeExtension on the XamDockManager when the behavior attaches and DetachExtension
 * when it detaches. The extension therefore stays in place only as long as the behavior is
 * attached.
 */
using System.Windows.Interactivity;
using Infragistics.Windows.DockManager;
using PRIVARA.Extensions;

namespace PRIVARA.Behaviors
{
    public class XamDockManagerDragFormBehavior : Behavior<XamDockManager>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.InitializeExtension();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.DetachExtension();
        }
    }
}
