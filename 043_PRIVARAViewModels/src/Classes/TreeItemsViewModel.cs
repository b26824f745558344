/*
 * Keeps a tree's top-level items, a flat list of expanded items and one active item in step with
 * each other. Setting Items subscribes to that collection and to each item's PropertyChanged and
 * ExpandedChildren events; items added later are hooked through ChildrenCollectionChanged, and
 * removed ones are unhooked and disposed. A child's IsExpanded change adds it to or removes it
 * from ExpandedItems, while edits to ExpandedItems push IsExpanded back onto the items, with
 * _updatingExpansion keeping the two directions from feeding each other. A child's ActiveChild or
 * IsActive change sets ActiveItem, which deselects the old item and expands the top-level item
 * that holds the new one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.ViewModels.Classes
{
    public class TreeItemsViewModel :PhdBaseViewModel
    {
        /// <summary>
        /// Set while ExpandedItemsCollectionChanged writes IsExpanded onto items, so
        /// ChildPropertyChanged ignores those IsExpanded notifications instead of editing
        /// ExpandedItems from inside its own change event.
        /// </summary>
        private bool _updatingExpansion;


        private ObservableCollection<TreeItemViewModel> _items;
        public ObservableCollection<TreeItemViewModel> Items
        {
            get { return _items; }
            // Unhooking the old collection also disposes each of its items through
            // UnregisterChild, so a replaced collection's items are finished once this setter
            // runs.
            set
            {
                if (_items != null)
                {
                    UnregisterChildren(_items);
                }
                if (value != null)
                {
                    RegisterChildren(value);
                }
                _items = value;
                OnPropertyChanged("Items");
            }
        }

        private ObservableCollection<TreeItemViewModel> _expandedItems;
        public ObservableCollection<TreeItemViewModel> ExpandedItems
        {
            get { return _expandedItems; }
            // Only the CollectionChanged subscription moves to the new collection; items already
            // in it get no IsExpanded change, because the handler runs only on later edits.
            set
            {
                if (_expandedItems != null)
                {
                    _expandedItems.CollectionChanged -= ExpandedItemsCollectionChanged;
                }
                if (value != null)
                {
                    value.CollectionChanged += ExpandedItemsCollectionChanged;
                }

                _expandedItems = value;
                OnPropertyChanged("ExpandedItems");
            }
        }
  

        private TreeItemViewModel _activeItem;
        public TreeItemViewModel ActiveItem
        {
            get { return _activeItem; }
            // Example: moving from A to B while A.IsActive is true sets A.IsSelected and
            // A.IsActive to false, stores A in LastActiveItem, then selects B. Setting the same
            // item returns early, so LastActiveItem keeps its value.
            set
            {
                if (_activeItem == value) return;
                if (_activeItem != null && _activeItem.IsActive)
                {
                    _activeItem.IsSelected = false; // Label was not being highlighted if the current item was selected
                    _activeItem.IsActive = false;
                }
                LastActiveItem = _activeItem;
                _activeItem = value;
                if (_activeItem != null)
                {
                    _activeItem.IsSelected = true; // Label was not being highlighted if the current item was selected

                    // if the current selection's parent is not expanded, expand it
                    foreach (var item in Items)  //-- for every top-level item..
                    { 
                        // Only the top-level items in Items are checked, matched by reference on
                        // their ActiveChild.
                        if (item.ActiveChild == _activeItem) 
                            item.IsExpanded = true;    //-- Set Expanded property                       
                    }                    
                }
                OnPropertyChanged("ActiveItem");
            }
        }

        public TreeItemViewModel LastActiveItem { get; private set; }
        
        public ISearchStrategy SearchStrategy { get; set; }

        public TreeItemsViewModel()
        {
            Items = new ObservableCollection<TreeItemViewModel>();
            ExpandedItems = new ObservableCollection<TreeItemViewModel>();
        }
        /// <summary>
        /// Raises change notifications for the three bound properties without changing them, so
        /// bindings re-read their current values.
        /// </summary>
        public void UpdateProperties()
        {
            OnPropertyChanged("Items");
            OnPropertyChanged("ExpandedItems");
            OnPropertyChanged("ActiveItem");
        }

        /// <summary>
        /// Only Add and Remove hook or unhook items; Replace, Move and Reset fall to default.
        /// HasChildren and ChildCount are raised for every action.
        /// </summary>
        void ChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch(e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (TreeItemViewModel item in e.NewItems)
                        {
                            RegisterChild(item);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (TreeItemViewModel item in e.OldItems)
                        {
                            UnregisterChild(item);
                        }
                    }
                    break;
                default:
                    break;
            }

            OnPropertyChanged("HasChildren");
            OnPropertyChanged("ChildCount");
        }

        /// <summary>
        /// Mirrors a child's ExpandedChildren edits into ExpandedItems; each addition there then
        /// sets IsExpanded true through ExpandedItemsCollectionChanged.
        /// </summary>
        void ChildExpandedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateCollection(e, ExpandedItems);
        }

        void ChildPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var child = sender as TreeItemViewModel;
            if (child == null) return;

            // ActiveChild reports which item under this child is now active; ActiveItem follows
            // it, even when it is null.
            if (e.PropertyName == "ActiveChild")
            {
                ActiveItem = child.ActiveChild;
            }
            else if (e.PropertyName == "IsExpanded" && !_updatingExpansion)
            {
                // The Contains checks keep ExpandedItems free of duplicates; the Add fires
                // ExpandedItemsCollectionChanged, which sets IsExpanded true again under the
                // guard, so no second entry is made.
                if (child.IsExpanded && !ExpandedItems.Contains(child))
                {
                    ExpandedItems.Add(child);
                }
                else if (!child.IsExpanded && ExpandedItems.Contains(child))
                {
                    ExpandedItems.Remove(child);
                }
            }
            else if (e.PropertyName == "IsActive")
            {
                // Only a child becoming active changes ActiveItem; a child turning inactive leaves
                // ActiveItem as it is.
                if (child.IsActive)
                {
                    ActiveItem = child;
                }
            }
        }
        
        void ExpandedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Added items get IsExpanded true and removed ones false; a Clear raises Reset with no
            // OldItems, so the cleared items keep their IsExpanded value.
            _updatingExpansion = true;
            if (e.NewItems != null)
            {
                foreach (TreeItemViewModel item in e.NewItems)
                {
                    item.IsExpanded = true;
                }
            }
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    ((TreeItemViewModel)item).IsExpanded = false;
                }
            }
            _updatingExpansion = false;
        }

        /// <summary>
        /// Subscribing before hooking the current items means items present now and items added
        /// later both end up registered.
        /// </summary>
        void RegisterChildren(ObservableCollection<TreeItemViewModel> collection)
        {
            collection.CollectionChanged += ChildrenCollectionChanged;
            foreach (TreeItemViewModel item in collection)
            {
                RegisterChild(item);
            }
        }

        void UnregisterChildren(ObservableCollection<TreeItemViewModel> collection)
        {
            collection.CollectionChanged -= ChildrenCollectionChanged;
            foreach (TreeItemViewModel item in collection)
            {
                UnregisterChild(item);
            }
        }

        /// <summary>
        /// Handlers are detached before Dispose, so a disposed child raises nothing back into this
        /// view model.
        /// </summary>
        void UnregisterChild(TreeItemViewModel child)
        {
            child.PropertyChanged -= ChildPropertyChanged;
            if(child.ExpandedChildren != null)
            {
                child.ExpandedChildren.CollectionChanged -= ChildExpandedItemsChanged;
            }
            child.Dispose();
        }

        void RegisterChild(TreeItemViewModel child)
        {
            child.PropertyChanged += ChildPropertyChanged;

            // When ExpandedChildren is null, only the child's property changes are tracked.
            if(child.ExpandedChildren != null)
            {
                child.ExpandedChildren.CollectionChanged += ChildExpandedItemsChanged;
            }
        }

        /// <summary>
        /// Replays one collection's change onto another. The Contains checks make Add and Remove
        /// idempotent: an item already present is not added twice, and an absent one is skipped.
        /// Reset clears the whole target, including entries that came from other children. Replace
        /// and Move change nothing.
        /// </summary>
        void UpdateCollection(NotifyCollectionChangedEventArgs e, ICollection<TreeItemViewModel> collection)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (TreeItemViewModel item in e.NewItems)
                        {
                            if(!collection.Contains(item))
                            {
                                collection.Add(item);
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (TreeItemViewModel item in e.OldItems)
                        {
                            if (collection.Contains(item))
                            {
                                collection.Remove(item);
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    collection.Clear();
                    break;
                default:
                    break;
            }
        }
    }
}
