/*
 * Handles drops onto a ListBox. While dragging, it shows the above-indicator at the list item
 * under the pointer, or below the last item, and records which object and location the drop
 * command will receive. The ControlDropBehavior base supplies the target control, the indicators
 * and the command parameter. This class only chooses the indicator and builds a scroll provider
 * from the named scroll viewer inside the control, caching it until that control unloads.
 */
using Infragistics.DragDrop;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Core;
using PRIVARA.Utilities;

namespace PRIVARA.Behaviors.DragDropNew
{
    /// <summary>
    /// Drop behavior for drag-data onto <see cref="ListBox"/> controls.
    /// </summary>
    public class ListBoxDropBehavior : ControlDropBehavior
    {
        private IDragScrollProvider _scrollProvider;

        #region Constructors
        public ListBoxDropBehavior()
        {
            // Accepts drops above an item or onto the list itself.
            DropLocation = DropLocation.Above | DropLocation.Over;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns null without caching when no scroll viewer name or control is set. A scroll
        /// viewer that isn't found leaves the cache empty, so the lookup is retried on the next
        /// call.
        /// </summary>
        public override IDragScrollProvider GetScrollProvider()
        {
            if (_scrollProvider == null)
            {
                if (string.IsNullOrWhiteSpace(AssociatedScrollViewerName) || TargetControl == null)
                {
                    return null;
                }

                var scrollViewer = TargetControl.GetDescendantByName(AssociatedScrollViewerName) as ScrollViewer;
                if (scrollViewer != null)
                {
                    _scrollProvider = new ScrollViewerDragScrollProvider(scrollViewer);
                    TargetControl.Unloaded += OnTargetControlUnloaded;
                }
            }

            return _scrollProvider;
        }

        /// <summary>
        /// Clearing the cached provider on unload makes the next call search the control again.
        /// </summary>
        private void OnTargetControlUnloaded(object sender, RoutedEventArgs e)
        {
            _scrollProvider = null;
            var element = sender as FrameworkElement;
            if (element != null)
            {
                element.Unloaded -= OnTargetControlUnloaded;
            }
        }

        protected override UIElement ConfigureDropIndicator(FrameworkElement element, DragDropMoveEventArgs e)
        {
            FrameworkElement indicator;

            ListBoxItem item = null;

            var listbox = TargetControl as ListBox;
            bool indicateAbove = false;
            var indicatorPosition = new Point();

            var topLeft = new Point(0, 0);

            if (listbox != null && listbox.HasItems)
            {
                // Items are tested in index order against their bottom edges. Example: with three
                // 20-pixel items at Y 0, 20 and 40 and the pointer at Y 25, item 0 fails (25 < 20
                // is false) and item 1 matches. The indicator then goes 2 pixels above Y 20, and
                // the drop targets item 1's data.
                Point currentPosition = e.GetPosition(TargetControl);

                // find the item below the current mouse position
                for (int i = 0; i < listbox.Items.Count; i++)
                {
                    item = listbox.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;

                    if (item != null)
                    {
                        indicatorPosition = item.TranslatePoint(topLeft, TargetControl);

                        // Use the current item's bottom edge to determine if the mouse is pointing over the list item
                        if (currentPosition.Y < indicatorPosition.Y + item.ActualHeight)
                        {
                            indicateAbove = true;
                            break;
                        }
                    }
                }
            }

            // If no item matched, item holds the container for the last index, which is null when
            // that container isn't generated. In the matched-less case the indicator goes under
            // that item and GetTargetObject supplies the target.
            if (item != null)
            {
                if (indicateAbove)
                {
                    // appear right at the top of the list item
                    indicatorPosition.Y -= 2;
                    Parameter.TargetObject = item.DataContext;
                    CurrentIndicatorPosition = DropLocation.Above;
                }
                else
                {
                    // appear right at the bottom of the list item
                    indicatorPosition.Y += item.ActualHeight;
                    Parameter.TargetObject = GetTargetObject();
                    CurrentIndicatorPosition = DropLocation.Over;
                }
                indicator = AboveIndicator;
                
                // The right margin makes the indicator end at the item's right edge; the top
                // margin is clamped at 0 for items lying partly above the list.
                double padding = TargetControl.ActualWidth - (indicatorPosition.X + item.ActualWidth);
                indicator.Margin = new Thickness(0, Math.Max(indicatorPosition.Y, 0), padding, 0);
            }
            else
            {
                Parameter.TargetObject = GetTargetObject();
                CurrentIndicatorPosition = DropLocation.Over;
                indicator = OverIndicator;
            }
            return indicator;
        }
        #endregion
    }
}
