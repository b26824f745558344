/*
 * Applies the same protection-level cycle as CycleAccessBehavior to a FrameworkContentElement's
 * IAccessable data context on each left-button press, without the tooltip setup on attach.
 */
namespace PRIVARA.Behaviors
{
    using System.Windows;
    using PRIVARA.Common;
    using PRIVARA.ViewModels;
    using PRIVARA.ViewModels.Interfaces;

    public class CycleAccessContentBehavior : System.Windows.Interactivity.Behavior<FrameworkContentElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObjectClick;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObjectClick;
        }

        private void AssociatedObjectClick(object sender, RoutedEventArgs e)
        {
            // A data context that is not IAccessable, or one whose CanChangeAccessType is false,
            // is ignored.
            IAccessable accessItem = AssociatedObject.DataContext as IAccessable;

            if (accessItem == null ||
                !accessItem.CanChangeAccessType)
            {
                return;
            }

            // Public goes to Private and Private goes to All; a level not listed here is left as
            // it is.
            switch (accessItem.ProtectionLevel)
            {
                case ProtectionLevels.Public:
                    accessItem.ProtectionLevel = ProtectionLevels.Private;
                    break;

                case ProtectionLevels.Private:
                    accessItem.ProtectionLevel = ProtectionLevels.All;
                    break;

                case ProtectionLevels.All:
                    // From All, a clean IDirty item stays put; otherwise it returns to Private if
                    // that was its initial level, else to Public.
                    if (accessItem is IDirty pdirty && pdirty.Dirty == RecordStatus.Clean)
                    {
                        return;
                    }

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
