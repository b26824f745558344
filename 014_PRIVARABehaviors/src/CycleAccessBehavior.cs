/*
 * Cycles the ProtectionLevel of an IAccessable data context on each left-button press, from Public
 * to Private to All and then back from All to its initial level. On attach it also sets or clears
 * a tooltip saying the level can't be changed, but only when the data context is IDirty and Clean
 * at that moment.
 */
namespace PRIVARA.Behaviors
{
    using System.Windows;
    using PRIVARA.Common;
    using PRIVARA.ViewModels;
    using PRIVARA.ViewModels.Interfaces;

    public class CycleAccessBehavior : System.Windows.Interactivity.Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            // The Preview event tunnels, so the cycle runs before the element's own mouse
            // handling; e is not marked handled.
            AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObjectClick;

            var accessItem = AssociatedObject.DataContext as IAccessable;
            if (!(accessItem is IDirty dirty) || dirty.Dirty != RecordStatus.Clean)
            {
                return;
            }

            // Example: a Private item that can change type gets no tooltip, while one already at
            // All gets the message.
            if (accessItem == null ||
                !accessItem.CanChangeAccessType ||
                accessItem.ProtectionLevel == ProtectionLevels.All)
            {
                AssociatedObject.ToolTip = "Protection Level can't be changed.";
            }
            else
            {
                AssociatedObject.ToolTip = null;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObjectClick;
        }

        private void AssociatedObjectClick(object sender, RoutedEventArgs e)
        {
            var accessItem = AssociatedObject.DataContext as IAccessable;

            if (accessItem == null ||
                !accessItem.CanChangeAccessType)
            {
                return;
            }

            switch (accessItem.ProtectionLevel)
            {
                case ProtectionLevels.Public:
                    accessItem.ProtectionLevel = ProtectionLevels.Private;
                    break;

                case ProtectionLevels.Private:
                    accessItem.ProtectionLevel = ProtectionLevels.All;
                    break;

                case ProtectionLevels.All:
                    // A clean IDirty item stays at All; a dirty one, or one that does not track
                    // dirtiness, steps back.
                    if (accessItem is IDirty pdirty && pdirty.Dirty == RecordStatus.Clean)
                    {
                        return;
                    }

                    // Example: an initial level of Private returns to Private; any other initial
                    // level returns to Public.
                    if (accessItem.InitialProtection == ProtectionLevels.Private)
                    {
                        accessItem.ProtectionLevel = ProtectionLevels.Private;
                    }
                    else
                    {
                        accessItem.ProtectionLevel = ProtectionLevels.Public;
                    }

                    break;
            }
        }
    }
}
