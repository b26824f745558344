using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.Utilities;
using PRIVARA.ViewModels.Preferences;

namespace PRIVARA.Controls;

public partial class UcCustomizeKeys : ICustomizeKeysView
{
	#region CurrentHotKey
	private class CurrentHotKey
	{
		private TextBox _hotKeyElement;

		/// <summary>
		/// Focus moving into a KeyEditField keeps the tracked field. Focus moving to any other
		/// element forgets it, so a later edit counts as new.
		/// </summary>
		public void ClearCurrentHotKey(object element)
		{
			// One of the edit controls has focus, so don't clear the current property
			if (element is TextBox {Name: "KeyEditField"})
				return;

			_hotKeyElement = null;
		}

		/// <summary>
		/// Returns true only the first time a given TextBox is seen since the last clear. Repeated
		/// calls with the same field return false.
		/// </summary>
		public bool IsNewEdit(FrameworkElement element)
		{
			if (element is not TextBox hotKeyElement)
				return false;
			
			if (_hotKeyElement is null || hotKeyElement != _hotKeyElement)
			{
				_hotKeyElement = hotKeyElement;
				return true;
			}

			return false;
		}
	}
	#endregion

	#region Member declarations...
	private readonly ExtendedHotKeyAction _multipleKeysAction;
	private CurrentHotKey _currentHotKey = new();
	private DispatcherTimer _actionTimer;
	#endregion

	#region Constructor...
	public UcCustomizeKeys()
	{
		InitializeComponent();
		_multipleKeysAction = new ExtendedHotKeyAction(OnAddHotKeyAction, 3);
		// Resets the shared view model singleton for this view every time a new instance is
		// constructed.
		CustomizeKeysViewModel.Instance.Reset(this); // Force recreate of hotkeys and tips.
	}
	#endregion
	
	private void OnCustomizeKeysLoaded(object sender, RoutedEventArgs e)
	{
		// Set min dialog width from view model.
		if (DialogWindow.GetDialog(DataContext) is DialogWindow dialog)
		{
			dialog.MaxWidth = 800;
			// MinWidth follows the view model's MinDialogWidth property through a binding instead
			// of a single copied value.
			dialog.SetBinding(FrameworkElement.MinWidthProperty, new Binding("MinDialogWidth") { Source = DataContext });
		}

		// Create and start the timer.
		// Column headers need to get resized when the editor tabs are loaded.
		_actionTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(24.0), DispatcherPriority.Normal, OnDelayedHeaderUpdate, Dispatcher) { IsEnabled = true };
	}

	#region Columns Header...
	private void OnExpandItemClick(object sender, RoutedEventArgs e)
	{
		// Toggle events can fire while the control is still being built, before the trees are
		// ready.
		if (!IsLoaded)
			return;

		ExpandCollapseTreeItems(true);
	}

	private void OnCollapseItemClick(object sender, RoutedEventArgs e)
	{
		if (!IsLoaded)
			return;
		
		ExpandCollapseTreeItems(false);
	}

	private TreeView CurrentTreeView => MainTabControl.SelectedIndex == 0 ? HotKeysTree : KeyTipTree;
	private ListBox CurrentFilteredList => MainTabControl.SelectedIndex == 0 ? FilteredHotKeys : FilteredKeyTips;
	private FrameworkElement CurrentHeaderToggle => MainTabControl.SelectedIndex == 0 ? HotKeyActionHeader : KeyTipActionHeader;
	
	public void ExpandCollapseTreeItems(bool expandItems)
	{
		foreach (var dataItem in CurrentTreeView.Items)
			ExpandCollapseDataItemAndChildren(dataItem, expandItems);

		if (expandItems)
		{
			// After expanding items, select the first item in the list after an update.
			// Wouldn't mind selecting the focused item, but the EditField controls are replaced by new instances,
			// That means the old will lose focus, making it hard to know which datacontext should be selected.
			Dispatcher.BeginInvoke(SelectFirstTreeItem);
		}
	}

	public void ExpandCollapseDataItem(object dataItem, bool expandItem)
	{
		if (GetTreeViewItem(dataItem) is { } treeItem)
		{
			if (expandItem)
				treeItem.ExpandSubtree();
			else
				treeItem.IsExpanded = false;
		}
	}

	private void ExpandCollapseDataItemAndChildren(object dataItem, bool expandItem)
	{
		if (dataItem is null)
			return;

		ExpandCollapseDataItem(dataItem, expandItem);

		if (GetTreeViewItem(dataItem) is { } treeItem)
		{
			if (expandItem)
			{
				treeItem.ExpandSubtree();
				return;
			}

			treeItem.IsExpanded = false;
		}

		if (GetItemChildren(dataItem) is not { } children)
			return;
		
		foreach (var childItem in children)
			ExpandCollapseDataItemAndChildren(childItem, expandItem);
	}

	private void SelectFirstTreeItem()
	{
		if (CurrentTreeView.Items.Count > 0)
			SelectDataItem(CurrentTreeView.Items[0]);
	}
		
	public void SelectDataItem(object dataItem)
	{
		if (dataItem is null)
			return;

		if (GetTreeViewItem(dataItem) is { } treeItem)
		{
			treeItem.IsSelected = true;
			treeItem.BringIntoView();
		}
	}

	private bool DataItemIsExanded(object dataItem)
	{
		if (GetTreeViewItem(dataItem) is not { } treeItem)
			return false;

		return treeItem.IsExpanded;
	}
	#endregion

	#region Focus...
	private void OnFilterBoxKeyDown(object sender, KeyEventArgs e)
	{
		switch (e.Key)
		{
			case Key.Tab:
			case Key.Return:
				// When the key tip data is not valid, Tab and Enter fall through to default
				// handling instead of jumping into the list.
				if (!CustomizeKeysViewModel.HasValidKeyTipData)
					break;

				// The tree and the filtered list share the same area, so whichever one is visible
				// and has items receives focus.
				if (CurrentTreeView.IsVisible && CurrentTreeView.HasItems)
				{
					FocusDataItem(CurrentTreeView.Items[0]);
					e.Handled = true;
				}
				else if (CurrentFilteredList.IsVisible && CurrentFilteredList.HasItems)
				{
					FocusFilteredItem(CurrentFilteredList.Items[0]);
					e.Handled = true;
				}
				break;
			
			case Key.Escape:
				// Escape is handled only when there is a filter to clear. With an empty filter,
				// the key passes on to the dialog.
				if (!string.IsNullOrEmpty(CustomizeKeysViewModel.Instance.FilterString))
				{
					CustomizeKeysViewModel.Instance.FilterString = string.Empty;
					e.Handled = true;
				}
				break;
		}
	}
	
	private void OnHierarchicalKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key != Key.Return && e.Key != Key.Tab)
			return;

		if (sender is not FrameworkElement uiElement || uiElement.DataContext is null)
			return;

		var shiftKeyIsDown = PHDWinWPFHelper.ShiftKeyIsDown;
		var dataItem = shiftKeyIsDown 
			? GetPreviousVisibleHierarchicalDataItem(uiElement.DataContext) 
			: GetNextVisibleHierarchicalDataItem(uiElement.DataContext);
		
		// Skip parent item
		if (dataItem is HotKeyParentDataItem)
			dataItem = shiftKeyIsDown 
				? GetPreviousVisibleHierarchicalDataItem(dataItem) 
				: GetNextVisibleHierarchicalDataItem(dataItem);

		// Skip anything read only
		while (dataItem is HotKeyDataItem {IsReadOnly: true})
			dataItem = shiftKeyIsDown 
				? GetPreviousVisibleHierarchicalDataItem(dataItem) 
				: GetNextVisibleHierarchicalDataItem(dataItem);

		if (dataItem is null)
			return;
		
		FocusDataItem(dataItem);
		e.Handled = true;
	}

	private void FocusDataItem(object dataItem)
	{
		if (GetTreeViewItem(dataItem) is not { } treeItem)
			return;

		treeItem.IsSelected = true;
		treeItem.BringIntoView();
		FocusItem(treeItem);
	}

	private TreeViewItem GetTreeViewItem(object dataItem)
	{
		// Containers for child items exist only inside the parent's TreeViewItem, so the parent
		// container is resolved first, recursively up to a root. Returns null whenever any
		// container on that path has not been generated, such as under a collapsed parent.
		if (GetItemParent(dataItem) is { } parentItem 
		    && GetTreeViewItem(parentItem) is { } parentTreeItem)
		{
			// Dataitem is a child. Have to ask the treeviewitem of the parent to generate a child container for it.
			return parentTreeItem.ItemContainerGenerator.ContainerFromItem(dataItem) as TreeViewItem;
		}

		// Dataitem is a root element and can get generated from the control's treeview directly
		return CurrentTreeView.ItemContainerGenerator.ContainerFromItem(dataItem) as TreeViewItem;
	}

	private object GetItemParent(object dataItem)
	{
		return dataItem switch
		{
			KeyTipDataItem keyTip => keyTip.Parent,
			HotKeyDataItem hotKey => hotKey.Parent,
			_ => null
		};
	}
	
	private ICollection GetItemChildren(object dataItem)
	{
		return dataItem switch
		{
			KeyTipDataItem keyTip => keyTip.Children,
			HotKeyParentDataItem hotKeyParent => hotKeyParent.Children,
			_ => null
		};
	}

	private object GetNextVisibleHierarchicalDataItem(object dataItem, bool goToNextChildItem = true)
	{
		var siblingItems = GetItemChildren(dataItem);
		
		// An item's first child counts as next only while the item is expanded. Collapsed children
		// are not visible and have no containers to focus.
		if (goToNextChildItem && siblingItems is not null && DataItemIsExanded(dataItem))
		{
			// First child item is next if current item is expanded
			foreach (var childItem in siblingItems)
				return childItem;
		}

		var parentItem = GetItemParent(dataItem);
		if (parentItem is not null)
		{
			// The sibling collection holds the next item now
			siblingItems = GetItemChildren(parentItem);
		}
		else if (CurrentTreeView.IsVisible && CurrentTreeView.HasItems)
		{
			// Otherwise the new sibling collection is the root collection
			siblingItems = CurrentTreeView.Items;
		}
		else
		{
			return null;
		}

		if (siblingItems is null)
			return null;

		// Returns the sibling directly after dataItem. If dataItem is the last sibling or is not
		// in the collection, the loop returns nothing.
		var foundSelf = false;
		foreach (var siblingItem in siblingItems)
		{
			if (foundSelf)
				return siblingItem;

			if (siblingItem == dataItem)
				foundSelf = true;
		}

		// Last child item was selected and there are no more child items.
		// Return the next item to the parent.
		if (parentItem is not null)
			return GetNextVisibleHierarchicalDataItem(parentItem, false);
		
		return null;
	}

	private object GetPreviousVisibleHierarchicalDataItem(object dataItem)
	{
		IList siblingItems = null;
		
		// First check if dataItem has a sibling collection
		var parentItem = GetItemParent(dataItem);
		if (parentItem is not null)
		{
			// Try to get a list interface in case we need to look up an index
			siblingItems = GetItemChildren(parentItem) as IList;
		}
		else if (CurrentTreeView.IsVisible && CurrentTreeView.HasItems)
		{
			// Otherwise the new sibling collection is the root collection
			siblingItems = CurrentTreeView.Items;
		}
		else
		{
			return null;
		}

		if (siblingItems is null)
			return null;
		
		// Get index of current item, so we can get previous item.
		var index = siblingItems.IndexOf(dataItem);
		
		// Return parent in case dataItem was the first item in the sibling collection.
		if (index <= 0)
			return parentItem;
		
		dataItem = siblingItems[index - 1];
		
		// Hierarchical datasources only check one level per call, so parents would be displayed as collapsed.
		// Need to check list of children from previous item, and keep iterating from previous to the last child 
		// until there are no more expanded children
		siblingItems = GetItemChildren(dataItem) as IList;
		// Walks down to the deepest visible descendant of the previous sibling. If that sibling is
		// expanded and its last child is also expanded, the result is the last child of that
		// child, and so on until a collapsed or childless item is reached.
		while (siblingItems is not null && siblingItems.Count > 0 && DataItemIsExanded(dataItem))
		{
			dataItem = siblingItems[siblingItems.Count - 1];
			siblingItems = GetItemChildren(dataItem) as IList;
		}

		return dataItem;
	}

	private void OnPreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
	{
		// Must reset current hotkey when control gets keyboard focus.
		// The HotKeyKeyEditField controls will clear it when editing starts, 
		// but other control gets focus afterwards 
		_currentHotKey.ClearCurrentHotKey(e.OriginalSource);
	}

	private void OnEditKeyTip(object sender, KeyEventArgs e)
	{
		switch (e.Key)
		{
			case Key.Tab:
			case Key.Return:
				OnHierarchicalKeyDown(sender, e);
				break;
			
			case Key.Escape:
				ClearKeyTip(sender, e);
				break;
		}
	}
	
	private void OnEditKeyTipUp(object sender, KeyEventArgs e)
	{
		// Update KeyTip validity when control gets focus or when text of edit field changes
		CustomizeKeysViewModel.Instance.Validate();
	}
	
	private void OnEditFilteredKeyTip(object sender, KeyEventArgs e)
	{
		switch (e.Key)
		{
			case Key.Tab:
			case Key.Return:
				OnListKeyDown(sender, e);
				break;
			
			case Key.Escape:
				ClearKeyTip(sender, e);
				break;
		}
	}

	private void ClearKeyTip(object sender, KeyEventArgs e)
	{
		if (sender is not FrameworkElement uiElement)
			return;

		// Only key tip items can be reverted here. Other contexts leave the Escape key unhandled.
		if (uiElement.DataContext is not KeyTipDataItem { } keyTipDataItem)
			return;

		keyTipDataItem.Revert();
		e.Handled = true;
	}


	private void OnEditHotKey(object sender, KeyEventArgs e)
	{
		// If control key is pressed, we can use the Tab Key or Enter to make multiple key mapping
		// Pressing enter or tab key again will invoke the key down event, so only check for text change
		if (e.Key is Key.Return or Key.Tab &&
		    !PHDWinWPFHelper.ControlKeyIsDown)
		{
			OnHierarchicalKeyDown(sender, e);
			return;
		}
		
		EditHotKey(sender, e);
	}
	
	private void OnEditFilteredHotKey(object sender, KeyEventArgs e)
	{
		// If control key is pressed, we can use the Tab Key or Enter to make multiple key mapping
		// Pressing enter or tab key again will invoke the key down event, so only check for text change
		if (e.Key is Key.Return or Key.Tab &&
		    !PHDWinWPFHelper.ControlKeyIsDown)
		{
			OnListKeyDown(sender, e);
			return;
		}
		
		EditHotKey(sender, e);
	}
	
	private void OnEditKeyUp(object sender, KeyEventArgs e)
	{
		// After a completed multi-key action, the caret goes to the end of the text so the next
		// key extends the mapping rather than replacing a selection.
		if (_multipleKeysAction.OnKeyUp())
		{
			e.Handled = true;
			if (_multipleKeysAction.KeyDownElement is TextBox textBox && !string.IsNullOrEmpty(textBox.Text))
			{
				textBox.SelectionLength = 0;
				textBox.SelectionStart = textBox.Text.Length;
			}
		}
		
		// Update Hotkey validity when control gets focus or when text of edit field changes
		CustomizeKeysViewModel.Instance.Validate();
	}
	
	private void EditHotKey(object sender, KeyEventArgs e)
	{
		if (sender is not FrameworkElement uiElement)
			return;

		if (uiElement.DataContext is not HotKeyDataItem hotKeyItem)
			return;

		if (e.Key == Key.Escape)
		{
			hotKeyItem.Revert();
			e.Handled = true;
			return;
		}

		// Marks this item as the one being edited before the key is captured.
		CustomizeKeysViewModel.Instance.EditModeHotKeyItem = hotKeyItem;
		// A true result starts a new capture, so the old keys are cleared before the captured
		// modifiers and keys are written.
		if (_multipleKeysAction.OnKeyDown(e.Key, uiElement))
		{
			// Clearing existing keys.
			hotKeyItem.ClearEdit();
				
			hotKeyItem.ControlKeyEdit = _multipleKeysAction.ControlKey;
			hotKeyItem.ShiftKeyEdit = _multipleKeysAction.ShiftKey;
			hotKeyItem.KeyEdit = _multipleKeysAction.Keys;
		}

		// Handled for every key, so typed characters never reach the read-only-bound TextBox text
		// directly.
		e.Handled = true;
	}

	/// <summary>
	/// Callback for _multipleKeysAction, created with 3 in the constructor. It applies the captured
	/// keys to the item behind the element that received the key down. Returns false when that
	/// element has no HotKeyDataItem context, or when the keys are invalid.
	/// </summary>
	private bool OnAddHotKeyAction()
	{
	    if (_multipleKeysAction.KeyDownElement is not FrameworkElement uiElement)
		    return false;

	    if (uiElement.DataContext is not HotKeyDataItem hotKeyItem)
		    return false;

	    hotKeyItem.ClearEdit();
		 
	    hotKeyItem.ControlKeyEdit = _multipleKeysAction.ControlKey;
	    hotKeyItem.ShiftKeyEdit = _multipleKeysAction.ShiftKey;
	    hotKeyItem.KeyEdit = _multipleKeysAction.Keys;
	    return hotKeyItem.HasValidKeys;
	}
	
	private void OnListKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key != Key.Return && e.Key != Key.Tab)
			return;

		if (sender is not FrameworkElement uiElement || uiElement.DataContext is null)
			return;

		var dataItem = GetNextFilteredItem(uiElement.DataContext, PHDWinWPFHelper.ShiftKeyIsDown);
		
		// Skip anything read only
		while (dataItem is HotKeyDataItem {IsReadOnly: true})
			dataItem = GetNextFilteredItem(dataItem, PHDWinWPFHelper.ShiftKeyIsDown);

		if (dataItem is null)
			return;
		
		FocusFilteredItem(dataItem);
		e.Handled = true;
	}
	
	private object GetNextFilteredItem(object selectedItem, bool getPrevious)
	{
		// Only items with generated containers can be reached. If virtualization has not generated
		// the neighbouring container, null is returned and navigation stops.
		var itemContainer = CurrentFilteredList.ItemContainerGenerator.ContainerFromItem(selectedItem);
		if (itemContainer is null)
			return null;
		
		var index = CurrentFilteredList.ItemContainerGenerator.IndexFromContainer(itemContainer);
		if (index < 0)
			return null;
		
		if (getPrevious)
		{
			if (index == 0)
				return null;
			
			index--;
		}
		else
		{
			// The last item has no next item, so navigation ends there instead of wrapping to the
			// start.
			if (index >= CurrentFilteredList.Items.Count -1)
				return null;
			
			index++;
		}
		
		itemContainer = CurrentFilteredList.ItemContainerGenerator.ContainerFromIndex(index);
		if (itemContainer is null)
			return null;
		
		return CurrentFilteredList.ItemContainerGenerator.ItemFromContainer(itemContainer);
	}

	private void FocusFilteredItem(object item)
	{
		if (CurrentFilteredList.ItemContainerGenerator.ContainerFromItem(item) is not ListBoxItem listItem)
			return;
		
		CurrentFilteredList.SelectedItem = listItem;
		listItem.BringIntoView();
		FocusItem(listItem);
	}

	private void FocusItem(DependencyObject itemContainer)
	{
		if (itemContainer is null)
			return;
		
		if (itemContainer.FindVisualChildByName<TextBox>("KeyEditField") is not { } textBox)
			return;
		
		// Deferred so focus is set after the selection and scroll above have been processed.
		// Otherwise focus could land on a container that is still being updated.
		Dispatcher.BeginInvoke(() =>
			{
				textBox.Focus();
				textBox.SelectAll();
			});
	}

	private void OnParentTreeItemMouseDown(object sender, MouseButtonEventArgs e)
	{
		if (sender is not FrameworkElement uiElement || uiElement.DataContext is null)
			return;

		// Rows without children are not toggled.
		if (GetTreeViewItem(uiElement.DataContext) is { } treeItem && treeItem.HasItems)
			treeItem.IsExpanded = !treeItem.IsExpanded;
	}
	#endregion

	#region Grid Columns...
	private void OnItemsScrollChanged(object sender, ScrollChangedEventArgs e)
	{
		// Columns will need a resize if vertical scrollbar is visible
		UpdateHeaderColumns();
	}

	private void OnItemsVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
	{
		// Columns will need a resize if visibility changes
		if ((bool)e.NewValue)
			UpdateHeaderColumns();
	}
	
	private void OnHeaderSizeChanged(object sender, SizeChangedEventArgs e)
	{
		UpdateHeaderColumns();
	}
		
	/// <summary>
	/// Each trigger only restarts the same short timer. A burst of scroll, size and visibility
	/// events therefore produces a single header update.
	/// </summary>
	private void UpdateHeaderColumns()
	{
		// Ignored before Loaded has created the timer.
		if (!IsLoaded || _actionTimer is null)
			return;
		
		if (!_actionTimer.IsEnabled)
			_actionTimer.Start();
	}

	private void OnUpdateHeaderColumns()
	{
		// Columns are grids with similar width distribution.
		// Need to update width of headers to fit on top of the grid above
		var actionIndicatorWidth = MainTabControl.SelectedIndex == 0 ? 292 : 170;

		FrameworkElement itemContainer = null;
		var treeview = CurrentTreeView;
		var filteredList = CurrentFilteredList;
		if (treeview.IsVisible && treeview.HasItems)
			itemContainer = treeview.ItemContainerGenerator.ContainerFromIndex(0) as FrameworkElement;
		
		else if (filteredList.IsVisible && filteredList.HasItems)
			itemContainer = filteredList.ItemContainerGenerator.ContainerFromIndex(0) as FrameworkElement;

		// A zero width means the row has not been measured yet, and it would produce a negative
		// header width.
		if (itemContainer is not null && itemContainer.ActualWidth > 0)
			CurrentHeaderToggle.Width = itemContainer.ActualWidth - actionIndicatorWidth;
	}

	private void OnDelayedHeaderUpdate(object sender, EventArgs e)
	{
		// One-shot: the timer is stopped before the update and started again only by
		// UpdateHeaderColumns.
		_actionTimer.Stop();
		OnUpdateHeaderColumns();
	}
	#endregion
}
