/*
 * Tracks which ListBox items are scrolled into view and switches their view models off the
 * collapsed template once they are seen. OnAttached starts from the ScrollViewer and finds the
 * items panel inside its content presenter and the nearest ListBox ancestor. It subscribes to
 * ScrollChanged only when both are found. On each scroll, every ListBoxItem in the panel gets a
 * Render-priority dispatcher work item, which tests the item against the ListBox with
 * IsUserVisible and writes the result to UseCollapsedTemplate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using PRIVARA.Utilities;

namespace PRIVARA.Behaviors
{
    /// <summary>
    /// Enables us to see which items are visible in a ListBox.  When they are visible we shift the state of there visibility so
    /// we can update our Binding that is on the ListBoxItem DataTemplate.
    /// </summary>
    public class VisibleListBoxItemBehavior : BehaviorBase<ScrollViewer>
    {
        #region Fields

        /// <summary>
        /// Items host panel whose children are read on every scroll; it is set in OnAttached and is
        /// non-null whenever the scroll handler is subscribed.
        /// </summary>
        private Panel panel;
        private ListBox listbox;

        #endregion

        #region DependencyProperties

        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(object), typeof(VisibleListBoxItemBehavior), new PropertyMetadata(OnDataSourceChanged));

        private static void OnDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// How deep into the recursive called PRIVARA.ViewModels do we go and check for UseCollapsedTempate to be true
        /// </summary>
        public static readonly DependencyProperty VisibleDataDepthProperty =
            DependencyProperty.Register("VisibleDataDepth", typeof(int), typeof(VisibleListBoxItemBehavior), new PropertyMetadata(0));

        public object DataSource
        {
            get { return GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public int VisibleDataDepth
        {
            get { return (int)GetValue(VisibleDataDepthProperty); }
            set { SetValue(VisibleDataDepthProperty, value); }
        }

        #endregion //DependencyProperties

        #region BehaviorBase Overrides

        protected override void OnAttached()
        {
            base.OnAttached();

            var presenter = AssociatedObject.FindVisualChild<ScrollContentPresenter>();
            if (presenter == null)
                return;

            //Bind the PanelChildrenCollection to the scrollviewer to get back our items
            panel = presenter.FindVisualChild<Panel>();
            if (panel == null)
                return;

            // The visibility test measures items against this ListBox, so it must be an ancestor
            // of the items; the lookup starts at the ScrollViewer's parent.
            listbox = FindParent<ListBox>(AssociatedObject);
            if (listbox == null)
                return;

            AssociatedObject.ScrollChanged += AssociatedObjectScrollChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.ScrollChanged -= AssociatedObjectScrollChanged;
        }
        #endregion //BehaviorBase Overrides

        #region Event Handlers

        private void AssociatedObjectScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // ToList snapshots the children on the calling thread, and the parallel body only
            // queues work, so all visual-tree access and view-model writes happen on the
            // dispatcher.
            Parallel.ForEach(panel.Children.OfType<ListBoxItem>().ToList(), (listBoxItemDataContext) =>
            {
                Dispatcher.BeginInvoke(() =>
                {
                    // Only WellboreCompletionCl view models are touched; items with any other
                    // DataContext, or a null one, are skipped.
                    if (!(listBoxItemDataContext.DataContext is ViewModels.WellboreCompletionCl vmItem))
                        return;

                    //Only going to allow this to happen on Expanded items. 
                    if (!vmItem.UseCollapsedTemplate || (vmItem.UseCollapsedTemplate && !vmItem.IsExpanded))
                        return;

                    //We should be good now.
                    if (!vmItem.IsExpanded)
                    {
                        vmItem.UseCollapsedTemplate = true;
                        return;
                    }

                    // This line runs only when the item is expanded and still on the collapsed
                    // template. If the item is visible, the flag becomes false, and on later
                    // scrolls the first check returns early, so an item that has been seen keeps
                    // the full template.
                    vmItem.UseCollapsedTemplate = !IsUserVisible(listBoxItemDataContext, listbox);
                }, DispatcherPriority.Render, null);
            });

            // Leaves the routed ScrollChanged event unhandled so it keeps bubbling to outer
            // handlers.
            e.Handled = false;
        }

        
        #endregion //Event Handlers

        #region Private Methods

        private bool IsUserVisible(FrameworkElement element, FrameworkElement container)
        {
            var bounds = element.TransformToAncestor(container)
                .TransformBounds(new Rect(0.0, 0.0, element.ActualWidth, element.ActualHeight));

            var rect = new Rect(0.0, 0.0, container.ActualWidth, container.ActualHeight);

            // An item counts as visible when either corner lies inside the container. With a
            // container 300 high, an item spanning y 280 to 380 is visible, but one spanning y -50
            // to 350 is not, because neither corner is inside.
            return rect.Contains(bounds.TopLeft) || rect.Contains(bounds.BottomRight);
        }

        private static T FindParent<T>(DependencyObject dependencyObject)
            where T : DependencyObject
        {
            // Walks up the visual tree recursively from the parent and returns the nearest
            // ancestor of type T, or null at the root.
            var parent = VisualTreeHelper.GetParent(dependencyObject);

            if (parent == null)
                return null;

            T parentOfType = parent as T;
            if (parentOfType == null)
                parentOfType = FindParent<T>(parent);

            return parentOfType;
        }
        #endregion //Private Methods

        /// <summary>
        /// Repeats the OnAttached lookup on any ScrollViewer. It returns null, not an empty
        /// sequence, when the presenter or panel is missing, and the OfType sequence reads the
        /// children lazily when enumerated.
        /// </summary>
        public IEnumerable<T> GetScrollViewerItems<T>(ScrollViewer sv)
        {
            var presenter = sv.FindVisualChild<ScrollContentPresenter>();
            if (presenter == null)
                return null;

            //Bind the PanelChildrenCollection to the scrollviewer to get back our items
            var panel = presenter.FindVisualChild<Panel>();
            if (panel == null)
                return null;

            return panel.Children.OfType<T>();
        }
    }
}
