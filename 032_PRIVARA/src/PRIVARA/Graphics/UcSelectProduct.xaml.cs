/*
 * Code-behind for a product-selection view that binds to the shared SelectProductViewModel
 * instance. It also gives the view model a callback that expands or collapses the group records of
 * the available-products grid. Double-clicking a selected record in that grid passes its
 * GraphProdListItem to the view model's AddProduct. An expand with persistence records which
 * groups are open, and a later collapse with persistence reopens only those groups instead of
 * collapsing all. Dispose clears the delegate, detaches the grid behaviors and removes the drop
 * targets, so the shared view model no longer calls into this control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using PRIVARA.Utilities;
using PRIVARA.Controls.Controls;
using Infragistics.Windows.DataPresenter;
using PRIVARA.ViewModels;
using Infragistics.DragDrop;
using PRIVARA.Controls.Custom_Controls;

namespace PRIVARA.Graphics
{
	public partial class UcSelectProduct
	{
		/// <summary>
		/// Set only while the deferred clear in OnProductsGridSelectionChanged runs, so the
		/// SelectionChanged raised by that clear returns early.
		/// </summary>
		private bool _managingProductsSelection;
		/// <summary>
		/// Group names with their counter suffix removed, filled by an expand with persistence and
		/// matched by prefix on a later collapse with persistence.
		/// </summary>
		private readonly List<string> _cachedRecordNames = new List<string>();

		public UcSelectProduct()
		{
			InitializeComponent();
			DataContext = SelectProductViewModel.Instance;

			// The view model calls this delegate to expand or collapse groups; Dispose sets it
			// back to null.
			SelectProductViewModel.Instance.ExpandCollapseAvailableProducts = ExpandCollapseAll;
		}

		public void Dispose()
		{
			SelectProductViewModel.Instance.ExpandCollapseAvailableProducts = null;

			this.DataContext = null;

			DialogWindow.DetachBehaviors(AvailProductDataGrid);
			DialogWindow.RemoveCustomCellValuePresenterStyles(AvailProductDataGrid);

			DialogWindow.DetachBehaviors(LeftProductsDataGrid);
			DialogWindow.DetachBehaviors(RightProductsDataGrid);

			DragDropManager.SetDropTarget(LeftProductsDataGrid, null);
			DragDropManager.SetDropTarget(RightProductsDataGrid, null);
		}
		
		public SelectProductViewModel ViewModel
		{
			get => DataContext as SelectProductViewModel;
			set => DataContext = value;
		}

		private void SelectProductLoaded(object sender, RoutedEventArgs e)
		{
			var parentWindow = PHDWinWPFHelper.GetVisualParent<UcDialogHostControl>(this);

			parentWindow?.SetSecondaryTitleBinding(nameof(ViewModel.GraphName), ViewModel);
		}

		private void ProductListBoxMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			var availProductDataGrid = sender as XamDataGrid;
			if (availProductDataGrid == null || !availProductDataGrid.SelectedItems.Any()) return;

			// A double-click that lands on a scrollbar is ignored, so scrolling quickly does not
			// add the selected product.
			if (PHDWinWPFHelper.GetVisualParent<ScrollBar>(e.OriginalSource as Visual) != null) return;

			var record = availProductDataGrid.SelectedItems.First() as DataRecord;
			if (record == null) return;

			var item = record.DataItem as GraphProdListItem;
			if (item == null) return;

			ViewModel.AddProduct(item);
		}

		private void ProdListMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// The clicked record becomes both selected and active, whether the sender is a
			// DataRecord or a DataRecordPresenter.
			var record = sender as DataRecord;
			if (record != null)
			{
				record.IsSelected = true;
				record.IsActive = true;
			}

			var dataRecordPresenter = sender as DataRecordPresenter;
			if (dataRecordPresenter == null) return;

			dataRecordPresenter.DataRecord.IsActive = true;
			dataRecordPresenter.DataRecord.IsSelected = true;
		}

		private void ExpandMenuItemClick(object sender, RoutedEventArgs e)
		{
			ExpandCollapseAll(true, false);
		}

		private void ContractMenuItemClick(object sender, RoutedEventArgs e)
		{
			ExpandCollapseAll(false, false);
		}

		private void OnProductsGridSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (_managingProductsSelection) return;

			var dataGrid = sender as ListBox;
			if (dataGrid == null) return;

			// The clear is queued on the dispatcher so it runs after the current selection change
			// finishes, which leaves these lists with no lasting selection.
			Dispatcher.BeginInvoke(new Action(() =>
			{
				_managingProductsSelection = true;
				if (dataGrid.SelectedItems.Count > 0)
				{
					dataGrid.SelectedItems.Clear();
					dataGrid.Focus();
				}
				_managingProductsSelection = false;
			}));
		}

		private void OnAvailProductDataGridLoaded(object sender, RoutedEventArgs e)
		{
			foreach (var record in AvailProductDataGrid.Records)
			{
				if (record.RecordType != RecordType.GroupByRecord) continue;
				var groupRecord = record as GroupByRecord;
				// When the grid loads, only groups whose description starts with "Products" are
				// opened; the other groups keep their default state.
				if (groupRecord?.Description != null && groupRecord.Description.StartsWith("Products"))
				{
					groupRecord.IsExpanded = true;
				}
			}
		}

		private void ExpandCollapseAll(bool expand, bool persistExpandedItems)
		{
			if (AvailProductDataGrid == null || AvailProductDataGrid.Records.Count <= 0) return;

			if (expand)
			{
				//Cache names of only (user) expanded groups.
				if (persistExpandedItems)
				{
					_cachedRecordNames.Clear();

					foreach (var record in AvailProductDataGrid.Records)
					{
						if (record.RecordType != RecordType.GroupByRecord) continue;

						var groupRecord = record as GroupByRecord;
						if (groupRecord == null || !groupRecord.IsExpanded || groupRecord.Description == null) continue;

						//Remove counter info. before adding to cached list.
						string groupName;
						// For example, "Products (3)" has '(' at index 9, which is more than 4, so
						// "Products" is cached. A '(' at index 4 or lower keeps the whole
						// description.
						var index = groupRecord.Description.IndexOf('(');
						if (index > 4) { groupName = groupRecord.Description.Substring(0, index).Trim(); }
						else { groupName = groupRecord.Description; }

						_cachedRecordNames.Add(groupName);
					}
				}

				AvailProductDataGrid.Records.ExpandAll(true);
			}
			else
			{
				if (persistExpandedItems && _cachedRecordNames.Any())
				{
					foreach (var record in AvailProductDataGrid.Records)
					{
						if (record.RecordType != RecordType.GroupByRecord) continue;

						var groupRecord = record as GroupByRecord;
						if (groupRecord?.Description == null) continue;

						// A group stays open if its description starts with any cached name, so
						// "Products" also matches "Products (5)". All other groups close.
						groupRecord.IsExpanded = _cachedRecordNames.Any(g => groupRecord.Description.StartsWith(g));
					}
				}
				else
				{
					// This branch runs without persistence or when no names were cached, and then
					// every group collapses.
					AvailProductDataGrid.Records.CollapseAll(true);
				}
			}
		}
	}
}
