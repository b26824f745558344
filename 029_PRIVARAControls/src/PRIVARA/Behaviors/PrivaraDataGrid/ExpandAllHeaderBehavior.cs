/*
 * Keeps a toggle button and the group expanders of a PrivaraDataGrid in step. Checking or
 * unchecking the toggle sets IsExpanded on the Expander inside each group's GroupItem.
 * OnExpanderExpanded works the other way, setting the toggle when all found expanders agree. The
 * updatingExpandCollapseState flag stops one direction from re-entering while the other is
 * changing state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using PRIVARA.Controls;
using PRIVARA.Utilities;

namespace PRIVARA.Behaviors.PrivaraDataGrid
{
    public class ExpandAllHeaderBehavior : Behavior<ToggleButton>
    {
        /// <summary>
        /// Registered as an attached property but read through the instance wrapper. With no grid
        /// set, both directions do nothing.
        /// </summary>
        public static readonly DependencyProperty DataGridProperty =
            DependencyProperty.RegisterAttached("DataGrid", typeof(PRIVARA.Controls.PrivaraDataGrid), typeof(ExpandAllHeaderBehavior), new FrameworkPropertyMetadata(null));

        private bool updatingExpandCollapseState;

        public PRIVARA.Controls.PrivaraDataGrid DataGrid
        {
            get { return (PRIVARA.Controls.PrivaraDataGrid)GetValue(DataGridProperty); }
            set { SetValue(DataGridProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Checked += ExpandGroupsOnChecked;
            AssociatedObject.Unchecked += CollapseGroupsOnUnchecked;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Checked -= ExpandGroupsOnChecked;
            AssociatedObject.Unchecked -= CollapseGroupsOnUnchecked;
        }

        private void ExpandGroupsOnChecked(object sender, RoutedEventArgs e)
        {
            ExpandCollapseGroups(true);
        }

        private void CollapseGroupsOnUnchecked(object sender, RoutedEventArgs e)
        {
            ExpandCollapseGroups(false);
        }

        private void ExpandCollapseGroups(bool expand)
        {
            if (DataGrid == null || updatingExpandCollapseState)
                return;

            var listCollectionView = DataGrid.ItemsSource as System.Windows.Data.ListCollectionView;
            // Only a ListCollectionView ItemsSource that has groups is handled. Any other source
            // leaves the expanders untouched.
            if (listCollectionView == null || listCollectionView.Groups == null)
                return;

            // The flag is set before changing expanders, so any call back into this behavior that
            // they cause returns at once instead of re-syncing the toggle mid-loop.
            updatingExpandCollapseState = true;
            try
            {
                foreach (System.Windows.Data.CollectionViewGroup group in listCollectionView.Groups)
                {
                    var groupItem = (GroupItem)DataGrid.ItemContainerGenerator.ContainerFromItem(group);
                    var expander = groupItem.FindVisualChild<Expander>();
                    if (expander != null)
                        expander.IsExpanded = expand;
                }
            }
            finally
            {
                updatingExpandCollapseState = false;
            }
        }

        /// <summary>
        /// Derives the toggle from the expanders. For example, true,true,true checks it,
        /// false,false unchecks it, and true,false leaves it as it is. If no expander is found,
        /// isExpandAllEnabled stays null and the toggle is unchanged.
        /// </summary>
        public void OnExpanderExpanded()
        {
            if (DataGrid == null || updatingExpandCollapseState)
                return;

            var listCollectionView = DataGrid.ItemsSource as System.Windows.Data.ListCollectionView;
            if (listCollectionView == null || listCollectionView.Groups == null)
                return;

            updatingExpandCollapseState = true;
            try
            {
                // "foundFirstExpander" marks the first expander found; its state is the one the expand/collapse all button takes.
                var foundFirstExpander = false;
                bool? isExpandAllEnabled = null;
                foreach (System.Windows.Data.CollectionViewGroup group in listCollectionView.Groups)
                {
                    var groupItem = (GroupItem)DataGrid.ItemContainerGenerator.ContainerFromItem(group);
                    var expander = groupItem.FindVisualChild<Expander>();
                    if (expander != null)
                    {
                        if (!foundFirstExpander)
                        {
                            isExpandAllEnabled = expander.IsExpanded;
                            foundFirstExpander = true;
                        }
                        else
                        {
                            if (expander.IsExpanded != isExpandAllEnabled)
                            {
                                // At least one group is expanded and another is not, so the Expand All toggle is left as it is.
                                isExpandAllEnabled = null;
                                break;
                            }
                        }
                    }
                }

                if (isExpandAllEnabled != null)
                {
                    // Setting IsChecked raises Checked or Unchecked, which reaches
                    // ExpandCollapseGroups. That call returns at once because the flag is still
                    // set, so the expanders are not rewritten.
                    AssociatedObject.IsChecked = isExpandAllEnabled;
                }
            }
            finally
            {
                updatingExpandCollapseState = false;
            }
        }
    }
}
