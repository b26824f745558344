/*
 * After the TabGroupPane loads, finds the close button, the files menu and the navigator button in
 * its control template by name and collapses each one found. The header area itself stays visible.
 * The lookup runs in the Loaded handler so the template has already been applied. Any part that is
 * absent, or that has a different type, comes back null from the as-cast and is left alone.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Infragistics.Windows.DockManager;

namespace PRIVARA.Behaviors.Product_Configuration
{
    public class TabGroupPaneLayoutBehavior : Behavior<TabGroupPane>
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
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Loaded -= AssociatedObjectLoaded;
        }
    }
}
