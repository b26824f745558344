/*
 * Once the TabGroupPane has loaded, looks up four named parts in its control template: the close
 * button, the files menu, the navigator button and the header area. Each part found with the
 * expected type is collapsed. The lookup waits for Loaded because Template.FindName finds parts
 * only after the template has been applied to the pane. A part that is missing, or that has
 * another type, yields null from the as-cast and is skipped.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Infragistics.Windows.DockManager;

namespace PRIVARA.Behaviors.Product_Configuration
{
    public class TabGroupPaneHideTabBehavior : Behavior<TabGroupPane>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObjectLoaded;
        }

        private void AssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            var closeBtn = ((sender as TabGroupPane).Template.FindName("closeBtn", sender as TabGroupPane) as Button);
            if (closeBtn != null)
            {
                closeBtn.Visibility = Visibility.Collapsed;
            }

            var filesMenu = ((sender as TabGroupPane).Template.FindName("filesMenu", sender as TabGroupPane) as Menu);
            if (filesMenu != null)
            {
                filesMenu.Visibility = Visibility.Collapsed;
            }

            var navigatorButton = ((sender as TabGroupPane).Template.FindName("showNavigatorButton", sender as TabGroupPane) as Button);
            if (navigatorButton != null)
            {
                navigatorButton.Visibility = Visibility.Collapsed;
            }

            // Unlike the other three parts, this one is a DockPanel, and collapsing it hides the
            // pane's header area as a whole rather than single buttons in it.
            var tabArea = ((sender as TabGroupPane).Template.FindName("PART_HeaderArea", sender as TabGroupPane) as DockPanel);
            if (tabArea != null)
            {
                tabArea.Visibility = Visibility.Collapsed;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Unhooking Loaded stops a later reload from collapsing the parts again once the
            // behavior is removed.
            AssociatedObject.Loaded -= AssociatedObjectLoaded;
        }
    }
}
