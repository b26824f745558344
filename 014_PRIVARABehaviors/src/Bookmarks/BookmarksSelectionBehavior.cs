/*
 * Keeps the grid's selected records and a bound ObservableCollection of DataRow in step in both
 * directions. Reset and Add changes on the collection are pushed into the grid's selection. Grid
 * selection changes rebuild the collection from the DataRow items of the selected data records.
 * The flags _updatingView and _updatingProperty are raised around each side's writes, so the
 * echoing events from the other side are ignored and no feedback loop forms. Replacing the
 * collection moves the CollectionChanged subscription and resyncs the grid if the behavior is
 * attached.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Windows;
using System.Windows.Interactivity;

namespace PRIVARA.Behaviors.Bookmarks
{
	public class BookmarksSelectionBehavior : Behavior<XamDataGrid>

	{
		public static DependencyProperty SelectedItemsProperty = DependencyProperty.Register("SelectedItems",
			typeof(ObservableCollection<DataRow>),
			typeof(BookmarksSelectionBehavior),
			new PropertyMetadata(OnSelectedItemsChanged));

		private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var self = d as BookmarksSelectionBehavior;
			if (self == null)
			{
				return;
			}
			// Only the current collection stays subscribed, so a replaced collection no longer
			// drives the grid.
			if (e.OldValue is ObservableCollection<DataRow>)
			{
				(e.OldValue as ObservableCollection<DataRow>).CollectionChanged -= self.SelectedItemsCollectionChanged;
			}
			if (e.NewValue is ObservableCollection<DataRow>)
			{
				(e.NewValue as ObservableCollection<DataRow>).CollectionChanged += self.SelectedItemsCollectionChanged;
			}
			if (self.AssociatedObject != null)
				self.UpdateSelectionFromSelectedItems();
		}

		public ObservableCollection<DataRow> SelectedItems
		{
			get { return (ObservableCollection<DataRow>)GetValue(SelectedItemsProperty); }
			set { SetValue(SelectedItemsProperty, value); }
		}

		private bool _updatingView;
		private bool _updatingProperty;

		protected override void OnAttached()
		{
			AssociatedObject.SelectedItemsChanged += AssociatedObjectSelectedItemsChanged;
		}

		private void SelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (_updatingProperty)
				return;
			_updatingView = true;
			// Only Reset and Add are handled; Remove, Replace and Move leave the grid selection as
			// it is.
			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				AssociatedObject.SelectedItems.Records.Clear();
			}
			else if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
			{
				// The first layout's group-by state supplies the second lookup argument. Items
				// with no matching record are skipped.
				var hasGroups = AssociatedObject.FieldLayouts[0].HasGroupBySortFields;
				foreach (var item in e.NewItems)
				{
					var record = AssociatedObject.GetRecordFromDataItem(item, hasGroups);
					if (record != null)
					{
						AssociatedObject.SelectedItems.Records.Add(record);
					}
				}
			}
			_updatingView = false;
		}

		private void AssociatedObjectSelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
		{
			if (_updatingView == false)
				UpdateSelectedItems(AssociatedObject.SelectedItems.Records);
		}

		private void UpdateSelectedItems(SelectedRecordCollection records)
		{
			if (SelectedItems == null)
				return;
			_updatingProperty = true;
			// Clearing and re-adding raise Reset and Add events, which
			// SelectedItemsCollectionChanged ignores while _updatingProperty is set.
			SelectedItems.Clear();
			foreach (var record in records)
			{
				// Records that are not DataRecords, and data items that are not DataRow, are left
				// out.
				var dataRecord = record as DataRecord;
				if (dataRecord != null)
				{
					var row = dataRecord.DataItem as DataRow;
					if (row != null)
					{
						SelectedItems.Add(row);
					}
				}
			}
			_updatingProperty = false;
		}

		private void UpdateSelectionFromSelectedItems()
		{
			_updatingView = true;
			AssociatedObject.SelectedItems.Records.Clear();
			// The grid selection is cleared first, so a null or empty collection leaves nothing
			// selected.
			if ((SelectedItems == null) || (SelectedItems.Count == 0))
			{
				_updatingView = false;
				return;
			}

			foreach (var row in SelectedItems)
			{
				var record = AssociatedObject.GetRecordFromDataItem(row, true) as DataRecord;
				if (record != null)
				{
					AssociatedObject.SelectedItems.Records.Add(record);
				}
			}
			_updatingView = false;
		}
	}
}
