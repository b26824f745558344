/*
 * Hides part of an Infragistics ContentPane's options menu each time it is about to open by
 * collapsing the parent element of the menu's first item. The handler is hooked in OnAttached and
 * unhooked in OnDetaching. It does nothing when the item list is null or empty, when the first
 * item is not a FrameworkElement, or when that item has no UIElement parent.
 */
using System.Windows;
using System.Windows.Interactivity;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;

namespace PRIVARA.Behaviors
{
    public class ContentPaneRemoveContextMenuBehavior : Behavior<ContentPane>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.OptionsMenuOpening += OnContentPaneOptionsMenuOpening;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.OptionsMenuOpening -= OnContentPaneOptionsMenuOpening;
        }

        private void OnContentPaneOptionsMenuOpening(object sender, PaneOptionsMenuOpeningEventArgs e)
        {
            if(e.Items == null || e.Items.Count == 0)
            {
                return;
            }

            var headerMouseDwonGridRow = e.Items[0] as FrameworkElement;
            if (headerMouseDwonGridRow == null)
            {
                return;
            }

            var headerMouseDwonGridRowParent = headerMouseDwonGridRow.Parent as UIElement;
            if (headerMouseDwonGridRowParent == null)
            {
                return;
            }

            // Collapsing the parent hides the whole container that holds the first item, along
            // with any siblings it contains.
            headerMouseDwonGridRowParent.Visibility = Visibility.Collapsed;
        }
    }
}
