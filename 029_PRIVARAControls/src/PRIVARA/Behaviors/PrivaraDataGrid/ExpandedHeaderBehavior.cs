/*
 * Records each group expander's state in its PrivaraDataGrid. On Expanded or Collapsed, it finds
 * the grid among the expander's visual ancestors and stores true or false in the grid's Expanded
 * map under the group's name. The group comes from the expander's content, an ItemsPresenter whose
 * templated parent is the ContentControl holding the CollectionViewGroup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;
using System.Windows.Media;
using PRIVARA.Controls;

namespace PRIVARA.Behaviors.PrivaraDataGrid
{
    public class ExpandedHeaderBehavior : Behavior<Expander>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.Expanded += this.AssociatedObject_Expanded;
            this.AssociatedObject.Collapsed += this.AssociatedObject_Collapsed;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            this.AssociatedObject.Expanded -= this.AssociatedObject_Expanded;
            this.AssociatedObject.Collapsed -= this.AssociatedObject_Collapsed;
        }

        private void AssociatedObject_Collapsed(object sender, RoutedEventArgs e)
        {
            this.SetExpandedState(sender, false);
        }

        private void AssociatedObject_Expanded(object sender, RoutedEventArgs e)
        {
            this.SetExpandedState(sender, true);
        }

        private void SetExpandedState(object sender, bool isExpanded)
        {
            var parent = VisualTreeHelper.GetParent(this.AssociatedObject);

            // The Expander must be inside a PrivaraDataGrid's visual tree; the search starts at
            // its grandparent.
            do
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            while (!(parent is PRIVARA.Controls.PrivaraDataGrid));

            var dataGrid = (PRIVARA.Controls.PrivaraDataGrid)parent;
            // The casts require this exact template shape. The Expander's content must be an
            // ItemsPresenter whose templated parent is a ContentControl holding the group.
            var contentControl = (ContentControl)((ItemsPresenter)((Expander)sender).Content).TemplatedParent;
            var group = (CollectionViewGroup)contentControl.Content;

            // Group names must be strings for this cast. A later event for the same name
            // overwrites the stored value.
            dataGrid.Expanded[(string)group.Name] = isExpanded;
        }
    }
}
