/*
 * Groups HotKeyDataItem entries under one labeled, expandable heading and exposes them through
 * Children, either in insertion order or sorted by label or by key sort string. New items are
 * appended to the private unsorted list. While a sort order is active, Children is a sorted copy
 * of that list, so adds and removals re-run SortChildren with the remembered settings. Change
 * notification for Children is raised only by SortChildren.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace PRIVARA.ViewModels.Preferences
{
    public class HotKeyParentDataItem : NotifiableDataViewModel
    {

        #region Members
        private List<HotKeyDataItem> _unsortedChildren;
        /// <summary>
        /// Null keeps insertion order, true sorts descending and false ascending; it is stored so
        /// adds and removals can repeat the last sort.
        /// </summary>
        private bool? _sortOrder;
        /// <summary>
        /// When false, sorting uses each child's GetHotKeySortString instead of its Label.
        /// </summary>
        private bool _sortByLabel;
        private bool _isExpanded;
        #endregion


        #region Properties

        /// <summary>
        /// Label of the shortcut to display in the main screen
        /// </summary>
        public string Label { get; }

        /// <summary>
        /// Description of the shortcut
        /// </summary>
        public string Description { get; }

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                _isExpanded = value;
                // Raised so bindings pick up expansion changes made from code.
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        /// <summary>
        /// Id for this key, typically a path for the related command or action
        /// </summary>
        public string Id { get; }

        public List<HotKeyDataItem> Children { get; private set; }
        #endregion


        #region Constructor
        public HotKeyParentDataItem(string id, string label, string description, bool isExpanded = false)
        {
            Label = label;
            Description = description;
            Id = id;
            Children = new List<HotKeyDataItem>();
            // Both fields start as the same list object, so while no sort is active, items added
            // to the unsorted list appear in Children at once.
            _unsortedChildren = Children;
            _sortOrder = null;
            _sortByLabel = true;
            _isExpanded = isExpanded;
        }

        public HotKeyDataItem AddHotKey(string id, string label, string description, Key key1, Key? key2 = null, Key? key3 = null, bool control = false, bool shift = false, bool isReadOnly = false, bool isUniversalContext = true, bool isDynamic = false)
        {
            // The new item is built with this group as its Parent, unlike items passed to
            // AddHotKeys, which keep whatever Parent they were constructed with.
            HotKeyDataItem item = new HotKeyDataItem(this,
                                                          id,
                                                          label,
                                                          description,
                                                          key1,
                                                          key2,
                                                          key3,
                                                          control,
                                                          shift,
                                                          isReadOnly, 
                                                          isUniversalContext,
                                                          isDynamic);
            _unsortedChildren.Add(item);
            // With a sort active, Children is a separate copy, so it must be rebuilt before the
            // new item shows.
            if (_sortOrder != null)
            {
                SortChildren(_sortOrder, _sortByLabel);
            }
            return item;
        }

        /// <summary>
        /// Adds the HotKeyDataItems in the specified collection to the list of children
        /// </summary>
        /// <param name="items"></param>
        public void AddHotKeys(List<HotKeyDataItem> items)
        {
            // Null or empty input returns before any re-sort.
            if (items == null || items.Any() == false)
            {
                return;
            }
            foreach (HotKeyDataItem item in items)
            {
                _unsortedChildren.Add(item);
            }
            if (_sortOrder != null)
            {
                SortChildren(_sortOrder, _sortByLabel);
            }
        }

        /// <summary>
        /// Removes the item from the list of children
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool RemoveHotKey(HotKeyDataItem item)
        {
            // When a sort order is active, Children is a copy, so it is rebuilt without the
            // removed item.
            bool removed = _unsortedChildren.Remove(item);
            if (removed && _sortOrder != null)
            {
                SortChildren(_sortOrder, _sortByLabel);
            }
            return removed;
        }


        #endregion

        #region Sort Methods
        public void SortChildren(bool? sortOrder, bool byLabel)
        {
            _sortOrder = sortOrder;
            _sortByLabel = byLabel;
            if (_sortOrder == null)
            {
                // Restores the shared list itself rather than a copy, so Children again tracks
                // additions directly.
                Children = _unsortedChildren;
            }
            else if ((bool)_sortOrder)
            {
                // LINQ OrderBy is stable, so children with equal keys keep their insertion order;
                // an item whose key sort string is empty, which GetHotKeySortString returns for no
                // keys or a failed conversion, sorts last here and first in the ascending branch.
                Children = (from y in _unsortedChildren orderby _sortByLabel ? y.Label : y.GetHotKeySortString descending select y).ToList();
            }
            else
            {
                Children = (from y in _unsortedChildren orderby _sortByLabel ? y.Label : y.GetHotKeySortString select y).ToList();
            }
            // Raised on every call, including when Children is reset to the unsorted list, so
            // bound views re-read the collection.
            RaisePropertyChanged(nameof(Children));
        }
        #endregion

    }
}
