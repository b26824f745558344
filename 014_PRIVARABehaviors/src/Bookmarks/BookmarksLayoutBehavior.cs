/*
 * Builds and rebuilds the XamDataGrid's single field layout from a bound list of sort-field view
 * models. On attach it adds a pinned, unbound "Case Name" column and cancels the grid's own
 * sorting. When SortedFields changes, the data is detached, the fields are renumbered by Sequence,
 * and every column except "Case Name" is removed. It then adds one column per label, moves each to
 * its sequence index and records the sort descriptions. When ItemsSource changes, the layout is
 * attached to the grid if it has none and the new list becomes the data source, so data rebinds
 * onto the rebuilt layout.
 */
using Infragistics.Windows.Behaviors;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using PRIVARA.ViewModels.CaseList;

namespace PRIVARA.Behaviors.Bookmarks
{
	public class BookmarksLayoutBehavior : BehaviorBase<XamDataGrid>
	{
		private const string CaseNameCellStyleName = "CaseNameCellValuePresenterStyle";
		private IList<SortFieldViewModel> _orderedFields;
		private FieldLayout _fieldLayout;

		public static DependencyProperty SortedFieldsProperty = DependencyProperty.Register("SortedFields",
			typeof(IList<SortFieldViewModel>),
			typeof(BookmarksLayoutBehavior),
			new PropertyMetadata(OnSortedFieldsChanged));

		private static void OnSortedFieldsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var self = d as BookmarksLayoutBehavior;
			if (self == null)
			{
				return;
			}
			self.AssociatedObject.DataSource = null;
			self.UpdateLayout();
		}

		public IList<SortFieldViewModel> SortedFields
		{
			get { return (IList<SortFieldViewModel>)GetValue(SortedFieldsProperty); }
			set { SetValue(SortedFieldsProperty, value); }
		}

		public static DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource",
			typeof(IList),
			typeof(BookmarksLayoutBehavior),
			new PropertyMetadata(OnItemsSourceChanged));

		private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var self = d as BookmarksLayoutBehavior;
			if (self == null)
			{
				return;
			}
			// Added only when the grid has no layouts, so repeated ItemsSource changes never add
			// the same layout twice.
			if (self.AssociatedObject.FieldLayouts.Count == 0)
			{
				self.AssociatedObject.FieldLayouts.Add(self._fieldLayout);
			}
			self.AssociatedObject.DataSource = e.NewValue as IList;
		}

		public IList ItemsSource
		{
			get { return (IList)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		protected override void OnAttached()
		{
			AssociatedObject.Sorting += AssociatedObjectSorting;
			InitializeLayout();
		}

		protected override void OnDetaching()
		{
			AssociatedObject.Sorting -= AssociatedObjectSorting;
		}

		// Disable data grid field sorting as we will be providing our own sorting in the view model
		private void AssociatedObjectSorting(object sender, SortingEventArgs e)
		{
			e.Cancel = true;
		}

		private void UpdateLayout()
		{
			if (SortedFields == null)
			{
				return;
			}
			// Copies the fields ordered by Sequence, then renumbers them 0..n-1 on the view models
			// themselves. For example, sequences 2, 5, 5 become 0, 1, 2, and the tie keeps its
			// list order because OrderBy is stable.
			_orderedFields = new List<SortFieldViewModel>(SortedFields.OrderBy(field => field.Sequence));
			var count = _orderedFields.Count;
			for (var counter = 0; counter < count; counter++)
			{
				_orderedFields[counter].Sequence = counter;
			}
			// The grid is emptied before its columns change; data returns only when ItemsSource is
			// set again.
			AssociatedObject.ActiveRecord = null;
			AssociatedObject.DataSource = null;
			CleanFieldLayout();
			GenerateFieldLayout();
			AddSortedFieldsToLayout();
		}

		private void InitializeLayout()
		{
			if (_fieldLayout == null)
			{
				_fieldLayout = new FieldLayout();
			}
			Field caseNameColumnField = new Field { BindingType = BindingType.Unbound, Name = "Case Name", FixedLocation = FixedFieldLocation.FixedToNearEdge, Width = new FieldLength(0, FieldLengthUnitType.Star) };
			// The style is looked up by key and applied only if found; a resource that is not a
			// Style leaves a null style.
			object resource = AssociatedObject.TryFindResource(CaseNameCellStyleName);
			if (resource != null)
			{
				caseNameColumnField.Settings.CellValuePresenterStyle = resource as Style;
			}
			_fieldLayout.Fields.Add(caseNameColumnField);
		}

		private void CleanFieldLayout()
		{
			if ((_fieldLayout == null) || (_fieldLayout.Fields == null))
			{
				return;
			}
			_fieldLayout.SortedFields.Clear();
			// Walks backwards so RemoveAt does not shift the indexes still to be visited.
			for (int counter = _fieldLayout.Fields.Count - 1; counter >= 0; counter--)
			{
				if (_fieldLayout.Fields[counter].Name != "Case Name")
				{
					_fieldLayout.Fields.RemoveAt(counter);
				}
			}
		}

		private void GenerateFieldLayout()
		{
			if (_fieldLayout == null)
			{
				_fieldLayout = new FieldLayout();
			}
			foreach (SortFieldViewModel field in _orderedFields)
			{
				// "Case Name" survives cleaning, so adding it again would create a second field
				// with the same name.
				if (field.ColumnLabel != "Case Name")
				{
					_fieldLayout.Fields.Add(new Field { Name = field.ColumnLabel });
				}
			}
			foreach (SortFieldViewModel field in _orderedFields)
			{
				// Each column is found by name and moved to its renumbered Sequence. A "Case Name"
				// entry in the list repositions the pinned column too.
				_fieldLayout.Fields.Move(_fieldLayout.Fields[field.ColumnLabel].Index, field.Sequence);
			}
		}

		private void AddSortedFieldsToLayout()
		{
			foreach (SortFieldViewModel field in _orderedFields)
			{
				// None adds no sort description, and any direction other than Descending maps to
				// Ascending.
				if (field.SortDirection != CaseListSortDirection.None)
				{
					var sortDirection = ListSortDirection.Ascending;
					if (field.SortDirection == CaseListSortDirection.Descending)
					{
						sortDirection = ListSortDirection.Descending;
					}
					_fieldLayout.SortedFields.Add(new FieldSortDescription(field.ColumnLabel, sortDirection, false));
				}
			}
		}
	}
}
