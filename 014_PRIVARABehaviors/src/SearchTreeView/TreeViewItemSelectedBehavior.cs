/*
 * Scrolls a selected TreeViewItem into view, unless its header is a TreenodeViewModel marked as a
 * category.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;
using PRIVARA.ViewModels;

namespace PRIVARA.Behaviors.SearchTreeView
{
    public class TreeViewItemSelectedBehavior : Behavior<TreeViewItem>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Selected += AssociatedObjectSelected;
        }

        private void AssociatedObjectSelected(object sender, System.Windows.RoutedEventArgs e)
        {
            // Selected is a bubbling routed event, so ancestor items also receive it; this check
            // ignores selections raised by a descendant item.
            if (sender != e.OriginalSource)
            {
                return;
            }

            TreeViewItem item = e.OriginalSource as TreeViewItem;
            if (item != null)
            {
                if (item.Header is TreenodeViewModel)
                {
                    if ((item.Header as TreenodeViewModel).IsCategory == true)
                    {
                        return;
                    }
                    item.BringIntoView();
                }
            }
        }
    }
}
