/*
 * Runs mouse selection for a flat ItemsControl of FilterAttributeViewModel items, where hierarchy
 * exists only through Indentation: a FilterGroupViewModel owns the items that follow it up to the
 * next group at its own or a shallower level. Mouse-down handles plain, Ctrl and Shift clicks, and
 * selecting a group also selects its children. A plain press on an item that is already selected
 * is only recorded, and mouse-up completes it, so the existing selection is still intact while the
 * button is held. IsActive marks the anchor for Shift ranges, and _isGroupSelected carries the
 * group or non-group state from one press to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using PRIVARA.ViewModels.SortFilter.Editing;
using PRIVARA.Utilities;

namespace PRIVARA.Behaviors.SortFilter
{
    public class FilterAttributeSelectionBehavior : Behavior<ItemsControl>
    {
        /// <summary>
        /// True when any group was selected after the previous handled mouse-down. A Ctrl-click is
        /// accepted only for an item of that same kind.
        /// </summary>
        private bool _isGroupSelected;
        /// <summary>
        /// Set by a plain press on a selected item and cleared by the next mouse-up over an item,
        /// which then reduces the selection to that item.
        /// </summary>
        private bool _delaySelection;

        protected override void OnAttached()
        {
            base.OnAttached();
            // Preview (tunnelling) events reach these handlers before the controls inside the item
            // templates handle the click.
            AssociatedObject.PreviewMouseLeftButtonUp += OnAssociatedObjectPreviewMouseLeftButtonUp;
            AssociatedObject.PreviewMouseLeftButtonDown += OnAssociatedObjectPreviewMouseLeftButtonDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseLeftButtonUp -= OnAssociatedObjectPreviewMouseLeftButtonUp;
            AssociatedObject.PreviewMouseLeftButtonDown -= OnAssociatedObjectPreviewMouseLeftButtonDown;
        }

        private void OnAssociatedObjectPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //Deselect all other items if an item has been delayed from selection in previous method.
            var item = GetClickedItem(e.OriginalSource);
            if (item == null)
            {
                return;
            }

            // Without a pending delayed selection the press has already done its work, so mouse-up
            // leaves the selection alone.
            if (!_delaySelection)
            {
                return;
            }

            ClearActive();
            ClearSelection();
            item.IsActive = true;
            _delaySelection = false;
            item.IsSelected = true;
            SelectChildren(item);
        }

        private void OnAssociatedObjectPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var item = GetClickedItem(e.OriginalSource);
            if (item == null)
            {
                return;
            }

            GetKeyboardModifiers(out var control, out var shift);

            // Shift is tested before Ctrl, so a Shift+Ctrl click acts as a Shift-click. IsActive
            // is not changed here, so further Shift-clicks range from the same anchor.
            if (shift)
            {
                // The range replaces the whole selection. With fewer than two items the range is
                // null, and the click only clears the selection.
                var itemsInRange = GetItemsInShiftRange(item);
                ClearSelection();
                foreach (var inRange in itemsInRange ?? Enumerable.Empty<FilterAttributeViewModel>())
                {
                    inRange.IsSelected = true;
                    SelectChildren(inRange);
                }
            }
            else if (control)
            {
                //Cannot select mix of groups and non-groups
                var isGroup = item is FilterGroupViewModel;
                // These two checks reject the click whenever its kind differs from the kind
                // recorded after the previous handled mouse-down.
                if (_isGroupSelected && !isGroup)
                {
                    return;
                }
                if (!_isGroupSelected && isGroup)
                {
                    return;
                }

                //Cannot select group an item from different indentation levels.
                var groups = AssociatedObject.Items.SourceCollection.OfType<FilterGroupViewModel>().Where(group => group.IsSelected).ToList();
                if (groups.Any())
                {
                    // Example: selected groups at indentations 1 and 2 give a minimum of 1, so
                    // Ctrl-clicking an item at indentation 2 is ignored.
                    var minIndentation = groups.Min(group => group.Indentation);
                    if (item.Indentation != minIndentation)
                    {
                        return;
                    }
                }

                var parent = GetParent(item);
                // Only an item with no enclosing group, or whose group is unselected, toggles. An
                // item whose enclosing group is selected keeps its current state.
                if (parent == null || (parent != null && !parent.IsSelected))
                {
                    item.IsSelected = !item.IsSelected;
                }

                // The Ctrl-clicked item becomes the anchor for a following Shift-click.
                ClearActive();
                item.IsActive = true;
                SelectChildren(item);
            }
            else if (item.IsSelected)
            {
                //save the the selection event in PreviewMouseLeftButtonUp because we want to clear
                //all other selection unless current item was dragged.
                _delaySelection = true;
            }
            else
            {
                ClearActive();
                item.IsActive = true;
                ClearSelection();
                item.IsSelected = true;
                SelectChildren(item);
            }
            // Recomputed from the items after each handled press. The early returns above leave
            // the previous value in place.
            _isGroupSelected = AssociatedObject.Items.SourceCollection.OfType<FilterGroupViewModel>().Any(group => group.IsSelected);
        }

        private void ClearSelection()
        {
            foreach (var item in AssociatedObject.Items.SourceCollection.OfType<FilterAttributeViewModel>())
            {
                item.IsSelected = false;
            }
        }

        private void ClearActive()
        {
            foreach (var item in AssociatedObject.Items.SourceCollection.OfType<FilterAttributeViewModel>())
            {
                item.IsActive = false;
            }
        }

        private void SelectChildren(FilterAttributeViewModel attribute)
        {
            // Non-group items yield null and have nothing to select. Children are only ever set
            // selected here, never cleared.
            var children = GetChildren(attribute);
            if (children == null)
            {
                return;
            }
            foreach (var child in children)
            {
                child.IsSelected = true;
            }
        }

        private FilterAttributeViewModel GetClickedItem(object source)
        {
            if (source is not FrameworkElement element)
            {
                return null;
            }

            //CheckBoxes and ToggleButtons do no need any selection changes.
            if (source is ButtonBase)
            {
                return null;
            }
            // A click anywhere inside a button-derived control is ignored too, not only a click on
            // the control itself.
            if (element.GetAncestorByType<ButtonBase>() != null)
            {
                return null;
            }
            // The item comes from the inherited DataContext of the clicked element, so a click on
            // any part of an item's template resolves to that item.
            return element.DataContext as FilterAttributeViewModel;
        }

        private void GetKeyboardModifiers(out bool ctrl, out bool shift)
        {
            ctrl = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            shift = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
        }

        private IEnumerable<FilterAttributeViewModel> GetItemsInShiftRange(FilterAttributeViewModel attribute)
        {
            if (attribute == null)
            {
                return null;
            }

            var items = AssociatedObject.Items.SourceCollection.OfType<FilterAttributeViewModel>().ToList();
            // Needs at least two items; with none active, the third item (or the last one, if
            // fewer) anchors the range.
            if (items.Count <= 1)
            {
                return null;
            }

            //Get the last item clicked or the 3rd item by default
            var rangefinder = items.FirstOrDefault(item => item.IsActive) ?? items[Math.Min(2, items.Count - 1)];
            var lst = new List<FilterAttributeViewModel>();
            var index = items.IndexOf(rangefinder);
            var index2 = items.IndexOf(attribute);
            // start and end order the two indexes so the range works in either direction, and both
            // ends are included.
            var start = (index2 < index) ? index2 : index;
            var end = (index < index2) ? index2 : index;
            for (int i = start; i <= end; i++)
            {
                var item = items[i];
                // Only items at the anchor's indentation are kept. Example: indentations
                // [0,1,1,0,1] with the anchor at 0 and a click at 3 give the range 0..3 and keep
                // items 0 and 3. Children of kept groups are added afterwards by SelectChildren.
                if (item.Indentation == rangefinder.Indentation)
                {
                    lst.Add(item);
                }
            }
            return lst;
        }

        /// <summary>
        /// Gets the a parent item from the attribute.
        /// For groups, only a parent with a smaller indentation is returned.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns></returns>
        private FilterAttributeViewModel GetParent(FilterAttributeViewModel attribute)
        {
            if (attribute == null)
            {
                throw new ArgumentNullException(nameof(attribute));
            }
            var items = AssociatedObject.Items.SourceCollection.OfType<FilterAttributeViewModel>().ToList();
            var index = items.IndexOf(attribute);
            if (index == 0)
            {
                return null;
            }

            // Walks backwards, skipping items at the same or a deeper indentation. The first
            // shallower group is the parent, and shallower non-group items are passed over.
            for (var i = index - 1; i >= 0; i--)
            {
                var sourceItem = items[i];
                if (sourceItem.Indentation >= attribute.Indentation)
                {
                    continue;
                }

                if (sourceItem is FilterGroupViewModel group)
                {
                    return group;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the children of the item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        private IEnumerable<FilterAttributeViewModel> GetChildren(FilterAttributeViewModel item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            if (item is not FilterGroupViewModel group)
            {
                return null;
            }

            var sourceItems = AssociatedObject.Items.SourceCollection.OfType<FilterAttributeViewModel>().ToList();
            var children = new List<FilterAttributeViewModel>();
            var index = sourceItems.IndexOf(group);
            // A group in last position has no children, so an empty list is returned rather than
            // null.
            if (index == sourceItems.Count - 1)
            {
                return children;
            }

            var count = sourceItems.Count;
            var start = index + 1;
            for (var i = start; i < count; i++)
            {
                // Only a group at the same or a shallower indentation ends the run; a shallower
                // non-group item is still added. Example: a group at 0 followed by items at 1, 1
                // and 0 and then a group at 0 gets the first three items as children.
                if (sourceItems[i].Indentation <= group.Indentation)
                {
                    if (sourceItems[i] is FilterGroupViewModel)
                    {
                        return children;
                    }
                }

                children.Add(sourceItems[i]);
            }
            return children;
        }
    }
}
