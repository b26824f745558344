using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using PRIVARA.ViewModels;

namespace PRIVARA.Behaviors.IGGrid
{
	/// <summary>
	/// Keeps the expanded rows of a grid and a bound list of data items in step in both directions,
	/// and can drive an "expand all" toggle from the expansion state of the records.
	/// </summary>
	public class ExpandedRecordsBehavior<T> : CollectionMonitorBehavior<DataPresenterBase, T>
		where T: class, INotifyCollectionChanged, IList
	{
		/// <summary>
		/// Static, so it is shared by every instance of every closed generic type of this behavior.
		/// Entries are matched by reference to a grid's DataContext, so all grids sharing one
		/// DataContext see the same "changed by user" state.
		/// </summary>
		private static List<object> _allExpandedChangedByUserDataContextItems = new List<object>();

		public enum ExpandAction
		{
			Expand,
			Collapse
		}

		/// <summary>
		/// Gets or sets a flag indicating whether the grid or the associated collection is updating
		/// the other in response to a change on the other. This flag is used to prevent stack overflows.
		/// </summary>
		protected bool UpdatingCollectionFromGrid { get; set; }

		/// <summary>
		/// Gets or sets a flag indicating whether the grid or the associated collection is updating
		/// the other in response to a change on the other. This flag is used to prevent stack overflows.
		/// </summary>
		protected bool UpdatingGridFromCollection { get; set; }

		/// <summary>
		/// Indicates whether the AllExpanded DP has been updated in response to a recordexpanded or recordcollapsed event
		/// </summary>
		protected bool AllExpandedUpdatedOnSync { get; private set; }
		/// <summary>
		/// Indicates whether AllExpanded DP has been changed by the user, should not be confused with AllExpandedUpdatedOnSync
		/// AllExpandedChangedByUser can be true on same context only once, when new context is assigned it should be false. <see cref="_allExpandedChangedByUserDataContextItems"/>
		/// </summary>
		protected bool AllExpandedChangedByUser
		{
			get
			{
				// True only while this grid's current DataContext is in the shared list, so
				// assigning a new DataContext reads as false.
				return GetAllExpandedChangedByUserIndex() != null; ;
			}
			set
			{
				if (AssociatedObject == null) return;
				var index = GetAllExpandedChangedByUserIndex();
				if (value)
				{
					if (index == null)
					{
						// Adds the DataContext at most once, because the index lookup above guards
						// against duplicates. A null DataContext always yields a null index, so it
						// would be added again on every set to true.
						_allExpandedChangedByUserDataContextItems.Add(((FrameworkElement)AssociatedObject).DataContext);
					}
				}
				else
				{
					if (index != null)
					{
						// Removes only the entry for this grid's current DataContext. If the
						// DataContext changed between set true and set false, the old entry stays
						// in the shared list.
						_allExpandedChangedByUserDataContextItems.RemoveAt(index.Value);
					}
				}
			}
		}
		private int? GetAllExpandedChangedByUserIndex()
		{
			if (AssociatedObject == null || ((FrameworkElement)AssociatedObject).DataContext == null)
			{
				return null;
			}
			for (int i = 0; i < _allExpandedChangedByUserDataContextItems.Count; i++)
			{
				// Compares by reference, not with Equals, so two equal but distinct context
				// objects count as different.
				if (((FrameworkElement)AssociatedObject).DataContext == _allExpandedChangedByUserDataContextItems[i])
				{
					return i;
				}
			}
			return null;
		}
        #region Dependency properties

        #region TrackExpandAll
        public static readonly DependencyProperty TrackExpandAllProperty =
			DependencyProperty.Register("TrackExpandAll", typeof(bool), typeof(ExpandedRecordsBehavior<T>),
				new PropertyMetadata(false, OnTrackExpandAllChanged));

		private static void OnTrackExpandAllChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var behavior = d as ExpandedRecordsBehavior<T>;
			if (behavior == null)
				return;

			// Only switching tracking on recomputes AllExpanded. Switching it off leaves the last
			// value in place.
			if ((bool)e.NewValue)
				behavior.UpdateExpandAllState();
		}

		public bool TrackExpandAll
		{
			get { return (bool)GetValue(TrackExpandAllProperty); }
			set { SetValue(TrackExpandAllProperty, value); }
		}
		#endregion

		#region AllExpanded
		public static readonly DependencyProperty AllExpandedProperty =
			DependencyProperty.Register("AllExpanded", typeof(bool?), typeof(ExpandedRecordsBehavior<T>),
				new PropertyMetadata(OnAllExpandedChanged));

		private static void OnAllExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var behavior = d as ExpandedRecordsBehavior<T>;
			if (behavior == null)
				return;

			behavior.OnAllExpandedChanged((bool?)e.NewValue);
		}

		public bool? AllExpanded
		{
			get { return (bool?)GetValue(AllExpandedProperty); }
			set { SetValue(AllExpandedProperty, value); }
		}
		#endregion

		#region SuspendUpdates
		public static readonly DependencyProperty SuspendUpdatesProperty =
			DependencyProperty.Register("SuspendUpdates", typeof(bool), typeof(ExpandedRecordsBehavior<T>),
				new PropertyMetadata(false));

		public bool SuspendUpdates
		{
			get { return (bool)GetValue(SuspendUpdatesProperty); }
			set { SetValue(SuspendUpdatesProperty, value); }
		}
		#endregion

		#region ResetStatesWhenLoaded
		public static readonly DependencyProperty ResetStatesWhenLoadedProperty =
			DependencyProperty.Register("ResetStatesWhenLoaded", typeof(bool), typeof(ExpandedRecordsBehavior<T>),
				new PropertyMetadata(true));

		public bool ResetStatesWhenLoaded
		{
			get { return (bool)GetValue(ResetStatesWhenLoadedProperty); }
			set { SetValue(ResetStatesWhenLoadedProperty, value); }
		}
		#endregion

        #endregion

        protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.RecordExpanded += AssociatedObjectRecordExpanded;
			AssociatedObject.RecordCollapsed += AssociatedObjectRecordCollapsed;


			((FrameworkElement)AssociatedObject).Loaded += AssociatedObjectLoaded;
		}

		

		protected override void OnDetaching()
		{
			base.OnDetaching();

			AssociatedObject.RecordExpanded -= AssociatedObjectRecordExpanded;
			AssociatedObject.RecordCollapsed -= AssociatedObjectRecordCollapsed;
			((FrameworkElement)AssociatedObject).Loaded -= AssociatedObjectLoaded;
		}

		private void AssociatedObjectLoaded(object sender, RoutedEventArgs e)
		{
			if (ResetStatesWhenLoaded)
			{
				// Reapplies the bound list to the grid once records exist, because
				// OnItemsPropertyChanged does nothing before the grid is loaded.
				OnItemsPropertyChanged(Items);
			}            
		}

		protected virtual void AssociatedObjectRecordCollapsed(object sender, RecordCollapsedEventArgs e)
		{                                    
			// While a user-driven expand all is running, or updates are suspended, per-record
			// events neither touch the list nor recompute AllExpanded.
			if (AllExpandedChangedByUser || SuspendUpdates)
			{
				return;
			}
            
			if (TrackExpandAll)
			{
				UpdateExpandAllState();
			}

			// AllExpanded is still recomputed when the grid change came from the list. Only the
			// write back to the list is skipped, to avoid re-entering ItemsCollectionChanged.
			if (UpdatingGridFromCollection)
			{
				return;
			}

			UpdatingCollectionFromGrid = true;
			UpdateCollection(e.Record, ExpandAction.Collapse);
			UpdatingCollectionFromGrid = false;
		}

		protected virtual void AssociatedObjectRecordExpanded(object sender, RecordExpandedEventArgs e)
		{
			if (AllExpandedChangedByUser || SuspendUpdates)
			{
				return;
			}

			if (TrackExpandAll)
			{
				UpdateExpandAllState();
			}

			if (UpdatingGridFromCollection)
			{
				return;
			}

			// The flag is cleared without try/finally, so UpdateCollection swallowing its own
			// exceptions is what keeps it from staying set.
			UpdatingCollectionFromGrid = true;
			UpdateCollection(e.Record, ExpandAction.Expand);
			UpdatingCollectionFromGrid = false;
		}

		protected override void ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			base.ItemsCollectionChanged(sender, e);

			if (UpdatingCollectionFromGrid || AllExpandedChangedByUser || SuspendUpdates)
			{
				return;
			}

			UpdatingGridFromCollection = true;

			// A Reset carries no OldItems, so every record is collapsed rather than only the ones
			// removed. Items still in the list after the reset are not re-expanded here.
			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				ChangeAllRecordStates(AssociatedObject.Records, ExpandAction.Collapse);
			}
			else
			{
				// Collapses before expanding, so an item in both OldItems and NewItems, as in a
				// Replace of the same item, ends up expanded.
				ChangeRecordStates(e.OldItems, ExpandAction.Collapse);
				ChangeRecordStates(e.NewItems, ExpandAction.Expand);
			}

			UpdatingGridFromCollection = false;
		}

		protected override void OnItemsPropertyChanged(T newCollection)
		{
			base.OnItemsPropertyChanged(newCollection);

			// Before Loaded the grid has no records to change, so the sync is deferred to
			// AssociatedObjectLoaded.
			if (!AssociatedObject.IsLoaded)
			{
				return;
			}

			UpdatingGridFromCollection = true;
			// Collapses the whole tree first so that only items in the new collection stay
			// expanded afterwards. A null collection leaves everything collapsed.
			ChangeAllRecordStates(AssociatedObject.Records, ExpandAction.Collapse);
			ChangeRecordStates(newCollection, ExpandAction.Expand);
			UpdatingGridFromCollection = false;
			
		}
		protected virtual void UpdateCollection(Record record, ExpandAction action)
		{
			if (Collection == null)
			{
				return;
			}

			try
			{
				var dataRecord = record as DataRecord;
				// Records without children are never added to the list, so it holds only
				// expandable data items.
				if (dataRecord == null || !dataRecord.HasChildren)
				{
					return;
				}

				var dataItem = dataRecord.DataItem;
				// The Contains checks keep the list free of duplicates and make removal of an
				// absent item a no-op.
				if (action == ExpandAction.Expand && !Collection.Contains(dataItem))
				{
					Collection.Add(dataRecord.DataItem);
				}
				else if (action == ExpandAction.Collapse && Collection.Contains(dataItem))
				{
					Collection.Remove(dataRecord.DataItem);
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// Called when AllExpanded is changed by a user, expands or collapses all the records.  Only applies if TrackExpandAll is turned on.
		/// </summary>
		/// <param name="expand">The new value of AllExpanded</param>
		private void OnAllExpandedChanged(bool? expand)
		{
			if (AssociatedObject == null || !TrackExpandAll || expand == null)
			{
				return;
			}

			// AllExpandedUpdatedOnSync stops the value written by UpdateExpandAllState from being
			// treated as a user request and toggling every record.
			if (AllExpandedChangedByUser || AllExpandedUpdatedOnSync)
			{
				return;
			}

			// While this flag is set, record events and collection changes are ignored. ToggleAll
			// therefore writes the list itself through UpdateCollection.
			AllExpandedChangedByUser = true;
			try
			{
				ToggleAll(AssociatedObject.Records, expand.GetValueOrDefault() ? ExpandAction.Expand : ExpandAction.Collapse);
			}
			finally
			{
				AllExpandedChangedByUser = false;
			}
		}
		/// <summary>
		///Updates the state of AllExpanded when a record has been expanded or collapsed. 
		/// If all records are expanded then AllExpanded = true, otherwise AllExpanded = false.
		///Only applies if TrackExpandAll is turned on.
		/// </summary>
		protected void UpdateExpandAllState()
		{
			if (Collection == null || AllExpandedChangedByUser || AllExpandedUpdatedOnSync)
			{
				return;
			}

			AllExpandedUpdatedOnSync = true;

			try
			{
				if (AssociatedObject.Records != null)
				{
					// Any collapsed top-level record gives false. Leaf records also count at this
					// level because HasChildren is not filtered here, so a single childless record
					// that is not expanded makes the result false.
					if (AssociatedObject.Records.All(record => record.IsExpanded))
					{
						// Reached only when every top-level record is expanded, so this is true
						// whenever that holds, including when no record has children.
						AllExpanded = AssociatedObject.Records.Where(r => r.HasChildren).All(r => r.IsExpanded);
						return;
					}					
				}
				AllExpanded = false;
			}
			finally
			{
				AllExpandedUpdatedOnSync = false;
			}
		}

		/// <summary>
		/// Traverses the Viewable Child Records to expand or collapse records depending on the action.
		/// </summary>
		private void ToggleAll(IEnumerable<Record> records, ExpandAction action)
		{
			if (records == null)
				return;

			// Before the grid is loaded neither records nor the list are changed, even though
			// AllExpanded already holds the new value.
			if (!AssociatedObject.IsLoaded)
				return;

			foreach (var record in records)
			{
				if (record.HasChildren)
				{
					ChangeRecordState(record, action);
					UpdateCollection(record, action);
					// Recurses only into visible child records, so children hidden by filtering or
					// not yet created are left as they are.
					ToggleAll(record.ViewableChildRecords, action);
				}
			}
		}

		/// <summary>
		/// Traverses the entire tree of records to bring the state of the grid into that which is specified by the action
		/// parameter.
		/// </summary>
		/// <param name="records">A list of records to update</param>
		/// <param name="action">The updated state of the records</param>
		private void ChangeAllRecordStates(IEnumerable<Record> records, ExpandAction action)
		{
			if (records == null)
			{
				return;
			}

			foreach (var record in records)
			{
				if (record.HasChildren)
				{
					ChangeRecordState(record, action);
					ChangeAllRecordStates(record.ViewableChildRecords, action);
				}
			}
		}

		/// <summary>
		/// Changes the records state to the specified action.
		/// </summary>
		/// <param name="dataItems">The data items to change</param>
		/// <param name="action">The result action</param>
		private void ChangeRecordStates(IList dataItems, ExpandAction action)
		{
			if (dataItems == null)
			{
				return;
			}

			for (int i = 0; i < dataItems.Count; i++)
			{
				var dataItem = dataItems[i];
				// The second argument lets the grid look deeper than the top level. Items with no
				// matching record are skipped without error.
				var record = AssociatedObject.GetRecordFromDataItem(dataItem, true);
				if (record != null)
					ChangeRecordState(record, action);
			}
		}

		/// <summary>
		/// Change the state of the specified record to the state described by the action parameter.
		/// </summary>
		/// <param name="record">The record to change</param>
		/// <param name="action">The resulting record state</param>
		private void ChangeRecordState(Record record, ExpandAction action)
		{
			switch (action)
			{
				case ExpandAction.Expand:
					if (!record.IsExpanded)
						record.IsExpanded = true;
					break;
				case ExpandAction.Collapse:
					if (record.IsExpanded)
						record.IsExpanded = false;
					break;
			}

			var dataRecord = record as DataRecord;
			if (dataRecord == null)
				return;

			if (dataRecord.DataItem == null)
				return;

			var dataItemExpandable = dataRecord.DataItem as IExpandable;
			if (dataItemExpandable == null)
				return;

			// Copies the record's final state onto the data item when it implements IExpandable,
			// so the item matches the grid even when the record state did not change.
			if (dataItemExpandable.IsExpanded != record.IsExpanded)
				dataItemExpandable.IsExpanded = record.IsExpanded;
		}
	}
}
