using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace PRIVARA.ViewModels.Classes
{
	/// <summary>
	/// Tree node that mirrors its children's active and expanded state upward. It does this by
	/// listening to each child's PropertyChanged and to each child's ExpandedChildren collection.
	/// </summary>
	public class TreeItemViewModel : PhdBaseViewModel
	{
		#region Private Members

		private ObservableCollection<TreeItemViewModel> _children;
		private TreeItemViewModel _activeChild;
		private string _text;
		private string _toolTip;
		private int _value;
		private bool _isExpanded;
		private bool _isSelected;
		private bool _isActive;

		#endregion Private Members

		#region Public Properties

		public TreeItemViewModel()
		{
			SearchOptions = new List<string>();
			// The Children setter runs here, so the new collection is already subscribed before
			// any child is added.
			Children = new ObservableCollection<TreeItemViewModel>();
			// ExpandedChildren is created after Children. Parents subscribe to it when this node
			// is registered as their child, so it must exist by then.
			ExpandedChildren = new ObservableCollection<TreeItemViewModel>();
		}

		/// <summary>
		/// Collections used for searching purposes
		/// </summary>
		public IList<string> SearchOptions { get; set; }

		/// <summary>
		/// If this property is false, then this item cannot be set as active
		/// </summary>
		public bool IsActivatable { get; set; }

		/// <summary>
		/// Child count
		/// </summary>
		public int ChildCount { get { return Children.Count; } }

		/// <summary>
		/// Has children
		/// </summary>
		public bool HasChildren { get { return ChildCount > 0; } }

		/// <summary>
		/// The child item which currently in the active state
		/// </summary>
		public TreeItemViewModel ActiveChild
		{
			get { return _activeChild; }
			private set
			{
				// The equality check keeps PropertyChanged from firing for an unchanged value.
				// Every ancestor copies ActiveChild on that event, so a repeat would cascade up
				// the tree.
				if (_activeChild == value) return;

				_activeChild = value;
				OnPropertyChanged("ActiveChild");
			}
		}

		/// <summary>
		/// Collection of expanded nodes
		/// </summary>
		public ObservableCollection<TreeItemViewModel> ExpandedChildren { get; private set; }

		/// <summary>
		/// Child items collection
		/// </summary>
		public ObservableCollection<TreeItemViewModel> Children
		{
			get { return _children; }
			set
			{
				// Detaching from the old collection first stops its later changes from reaching
				// this node.
				if (_children != null) UnregisterChildren(_children);
				// Existing items are registered along with the collection, because
				// CollectionChanged reports only future adds and removes.
				if (value != null) RegisterChildren(value);
				_children = value;
				OnPropertyChanged("Children");
			}
		}

		/// <summary>
		/// The text to display together with the item
		/// </summary>
		public string Text
		{
			get { return _text; }
			set
			{
				if (_text == value) return;
				_text = value;
				OnPropertyChanged("Text");
			}
		}

		/// <summary>
		/// Numeric value associated with the item
		/// </summary>
		public int Value
		{
			get { return _value; }
			set
			{
				if (_value == value) return;
				_value = value;
				OnPropertyChanged("Value");
			}
		}

		/// <summary>
		/// Text to display in tooltip
		/// </summary>
		public string ToolTip
		{
			get { return _toolTip; }
			set
			{
				if (_toolTip == value) return;
				_toolTip = value;
				OnPropertyChanged("ToolTip");
			}
		}

		/// <summary>
		/// When 'True' will cause the child items to expand
		/// </summary>
		public bool IsExpanded
		{
			get { return _isExpanded; }
			set
			{
				// There is no equality guard here. Setting the same value still raises the event,
				// and the parent's Contains checks absorb the repeat.
				_isExpanded = value;
				OnPropertyChanged("IsExpanded");
			}
		}

		/// <summary>
		/// Has this item been selected; selecting an activatable item also makes it active
		/// </summary>
		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				_isSelected = value;
				OnPropertyChanged("IsSelected");

				// Only a true selection of an activatable item activates it. Deselecting leaves
				// IsActive as it was.
				if (value && IsActivatable) IsActive = true;
			}
		}

		/// <summary>
		/// Active state of the item, tracked by the parents as their active child
		/// </summary>
		public bool IsActive
		{
			get { return _isActive; }
			set
			{
				// A non-activatable item can still be deactivated, but any attempt to activate it
				// is ignored.
				if (value && !IsActivatable) return;

				_isActive = value;
				OnPropertyChanged("IsActive");
			}
		}

		#endregion Public Properties

		#region Private Methods

		private void ChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Only Add and Remove are handled. Replace and Reset register or unregister nothing,
			// but the count notifications below still fire.
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					if (e.NewItems != null)
					{
						foreach (TreeItemViewModel item in e.NewItems)
						{
							RegisterChild(item);
						}
						break;
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					if (e.OldItems != null)
					{
						foreach (TreeItemViewModel item in e.OldItems)
						{
							UnregisterChild(item);
						}
						break;
					}
					break;
			}
			// Both notifications are raised for every change because HasChildren and ChildCount
			// are computed from Children.Count.
			OnPropertyChanged("HasChildren");
			OnPropertyChanged("ChildCount");
		}

		private void ChildExpandedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// A descendant's expanded nodes are merged into this node's ExpandedChildren. In this
			// way the expanded set of the whole branch gathers at every ancestor.
			UpdateCollection(e, ExpandedChildren);
		}

		private void ChildPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var child = (sender as TreeItemViewModel);
			if (child == null) return;

			// A child that re-raises ActiveChild means a deeper descendant changed, so the active
			// item passes one level further up.
			if (e.PropertyName == "ActiveChild")
			{
				ActiveChild = child.ActiveChild;
			}
			else if (e.PropertyName == "IsExpanded")
			{
				// The Contains checks keep each child in ExpandedChildren at most once.
				if (child.IsExpanded && !ExpandedChildren.Contains(child)) ExpandedChildren.Add(child);
				else if (!child.IsExpanded && ExpandedChildren.Contains(child)) ExpandedChildren.Remove(child);
			}
			else if (e.PropertyName == "IsActive" && child.IsActive)
			{
				ActiveChild = child;
			}
			else if (e.PropertyName == "IsActive" && !child.IsActive)
			{
				// Deactivating a child clears ActiveChild only when that child is the
				// current ActiveChild.
				if (ActiveChild == child) ActiveChild = null;
			}
		}

		private void RegisterChildren(ObservableCollection<TreeItemViewModel> collection)
		{
			if (collection == null)
				return;

			collection.CollectionChanged += ChildrenCollectionChanged;

			foreach (TreeItemViewModel item in collection)
			{
				RegisterChild(item);
			}
		}

		private void UnregisterChildren(ObservableCollection<TreeItemViewModel> collection)
		{
			if (collection == null)
				return;

			collection.CollectionChanged -= ChildrenCollectionChanged;

			foreach (TreeItemViewModel item in collection)
			{
				UnregisterChild(item);
			}
		}

		private void UnregisterChild(TreeItemViewModel child)
		{
			child.PropertyChanged -= ChildPropertyChanged;

			if (child.ExpandedChildren != null)
				child.ExpandedChildren.CollectionChanged -= ChildExpandedItemsChanged;

			// An unregistered child is disposed, so it cannot be reused after being removed from
			// Children.
			child.Dispose();
		}

		private void RegisterChild(TreeItemViewModel child)
		{
			child.PropertyChanged += ChildPropertyChanged;

			if (child.ExpandedChildren != null)
				child.ExpandedChildren.CollectionChanged += ChildExpandedItemsChanged;
		}

		private void UpdateCollection(NotifyCollectionChangedEventArgs e, ICollection<TreeItemViewModel> collection)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					if (e.NewItems == null) return;
					foreach (TreeItemViewModel child in e.NewItems)
					{
						// Duplicates are skipped because the same node can be reported both
						// directly and through a descendant.
						if (!collection.Contains(child)) collection.Add(child);
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					if (e.OldItems == null) return;
					foreach (TreeItemViewModel child in e.OldItems)
					{
						if (collection.Contains(child)) collection.Remove(child);
					}
					break;
			}
		}

		#endregion Private Methods

		/// <summary>
		/// Disposing branch recursively
		/// </summary>
		public override void Dispose()
		{
			if (_children != null)
				UnregisterChildren(_children);

			_children = null;
			base.Dispose();
		}

		~TreeItemViewModel()
		{
			UnregisterChildren(Children);
		}
	}
}
