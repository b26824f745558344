/*
 * Adds a drag-fill handle to an Infragistics data grid. After each selection, scroll, visibility
 * or layout change, UpdateDragAdorner calls SetSelectedCells, which turns the grid's selected
 * cells or records into a rectangle held in SelectedRecords and SelectedColumns, and then shows or
 * hides an adorner that reads its rectangle back through GetSelectionBounds. Dragging the handle
 * rebuilds DragRecords from the vertical offset, scrolls rows into view and draws an overlay from
 * GetDragSelectionBounds. On release or double-click, ApplyDragFill copies values, or extends
 * numbers and dates by a step taken from the selected rows, into those rows and reselects the
 * resulting range. Each call to SetSelectedCells clears DragRecords, so the drag handler blocks
 * the activation and scroll handlers while it runs.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.Utilities;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.GridEditor;

namespace PRIVARA.Behaviors.IGGrid
{
	public class GridDragFillBehavior : GridEditBaseBehavior
	{
		public const string OVERRIDE_GLOBAL_MOUSE_DOWN = "GridDragFillBehaviorOverride";
		/// <summary>
		/// Fallback height for rows that have no presenter, such as virtualized rows out of view;
		/// GetRecordHeight replaces it with the last measured height above 16.
		/// </summary>
		private double _defaultRowHeight = 20;
		/// <summary>
		/// Cache for LastFixedFieldIndex; -1 means not yet found, so a layout with no visible fixed
		/// field is searched again on every read.
		/// </summary>
		private int _lastFixedFieldIndex = -1;
		/// <summary>
		/// These two flags record whether this behavior put the handle or the overlay on the
		/// adorner layer, so that Show/Hide add or remove at most once and otherwise only ask the
		/// layer to update.
		/// </summary>
		bool _dragHandleIsVisible = false;
		bool _dragOverlayIsVisible = false;
		/// <summary>
		/// Per-column step values, keyed by Field.Index and rebuilt by InitializeMultipliers before
		/// each fill; the int map also holds date steps in days or months.
		/// </summary>
		Dictionary<int, double> _doubleMultipliers = new Dictionary<int, double>();
		Dictionary<int, int> _intMultipliers = new Dictionary<int, int>();
		private GridDragFillAdorner _selectionAdorner = null;
		private GridDragFillOverlayAdorner _overlayAdorner = null;
		private FrameworkElement _scrollableContent = null;
		private bool _scrollViewerLoaded = false;
		/// <summary>
		/// VerticalChange from the previous DragDelta, compared with the current one to tell
		/// whether the pointer is moving up.
		/// </summary>
		private double _lastDragOffset = 0;
		private Rect _emptyRect = new Rect(0, 0, 0, 0);
		private AdornerLayer _dataGridAdornerLayer = null;
		/// <summary>
		/// Set when a plain click leaves exactly one cell selected, so the following mouse-up can
		/// put that cell into edit mode.
		/// </summary>
		private bool _activateCellOnSelectionChanged = false;
		/// <summary>
		/// Nesting depth whose rows take part in a hierarchical selection when selection does not
		/// span layouts; 0 otherwise.
		/// </summary>
		private int _defaultNestingDepth = 0;
		/// <summary>
		/// True while OnDragHandleDelta runs, so the CellActivated and ScrollChanged handlers do
		/// not call UpdateDragAdorner, which would clear DragRecords in the middle of a drag.
		/// </summary>
		private bool _processingThumbDrag = false;
		/// <summary>
		/// Second corner of a cell range when selection spans layouts; SetSelectedCells adds it to
		/// the cells used to build the rectangle.
		/// </summary>
		private Cell _pivotCell = null;

		/// <summary>
		/// When true, dates step by whole months, both when measuring the step between selected
		/// rows and when applying it.
		/// </summary>
		public static readonly DependencyProperty DragFillDateByMonthsProperty = DependencyProperty.Register("DragFillDateByMonths", typeof(bool), typeof(GridEditBaseBehavior), new PropertyMetadata(false));
		/// <summary>
		/// When true, dates are copied unchanged: the measured step is 1 and CopyCellDate adds
		/// nothing to the source date.
		/// </summary>
		public static readonly DependencyProperty DragFillDateDuplicatesProperty = DependencyProperty.Register("DragFillDateDuplicates", typeof(bool), typeof(GridEditBaseBehavior), new PropertyMetadata(false));
		/// <summary>
		/// Most handlers return immediately when this is false, so the handle is neither refreshed
		/// nor acted on.
		/// </summary>
		public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(GridEditBaseBehavior), new PropertyMetadata(true));
		/// <summary>
		/// Read in OnAttached and OnDetaching to hook expand and collapse, and elsewhere to switch
		/// ordering and depth filtering to the tree-aware code paths.
		/// </summary>
		public static readonly DependencyProperty IsHierarchicalGridProperty = DependencyProperty.Register("IsHierarchicalGrid", typeof(bool), typeof(GridEditBaseBehavior), new PropertyMetadata(false));
		/// <summary>
		/// When true, the rectangle is built only from cells (including the pivot cell), at any
		/// nesting depth, and whole-record selection is ignored; plain and modified clicks are also
		/// handled in OnDataGridPreviewMouseLeftButtonDown.
		/// </summary>
		public static readonly DependencyProperty ExtendCellSelectonAcrossLayoutsProperty = DependencyProperty.Register("ExtendCellSelectonAcrossLayouts", typeof(bool), typeof(GridEditBaseBehavior), new PropertyMetadata(false));
		/// <summary>
		/// When true and the selected records have index gaps, those records are tagged and the
		/// adorner draws a thin line instead of a bold one.
		/// </summary>
		public static readonly DependencyProperty SupportNonContiguousGridEditorRecordProperty = DependencyProperty.Register("SupportNonContiguousGridEditorRecord", typeof(bool), typeof(GridEditBaseBehavior), new PropertyMetadata(false));
		public static readonly DependencyProperty DisableDoubleClickFillProperty = DependencyProperty.Register("DisableDoubleClickFill", typeof(bool), typeof(GridEditBaseBehavior), new PropertyMetadata(false));

		/// <summary>
		/// Records that were tagged for a non-contiguous selection;
		/// ClearNonContiguousGridEditorRecords untags them at the start of the next bounds
		/// calculation.
		/// </summary>
		public List<Record> NonContiguousGridEditorRecords { get; private set; } = new List<Record>();

		public bool DragFillDateByMonths
		{
			get
			{
				return (bool)GetValue(DragFillDateByMonthsProperty);
			}
			set
			{
				SetValue(DragFillDateByMonthsProperty, value);
			}
		}

		public bool DragFillDateDuplicates
		{
			get
			{
				return (bool)GetValue(DragFillDateDuplicatesProperty);
			}
			set
			{
				SetValue(DragFillDateDuplicatesProperty, value);
			}
		}

		public bool IsEnabled
		{
			get
			{
				return (bool)GetValue(IsEnabledProperty);
			}
			set
			{
				SetValue(IsEnabledProperty, value);
			}
		}

		public bool IsHierarchicalGrid
		{
			get
			{
				return (bool)GetValue(IsHierarchicalGridProperty);
			}
			set
			{
				SetValue(IsHierarchicalGridProperty, value);
			}
		}

		public bool ExtendCellSelectonAcrossLayouts
		{
			get
			{
				return (bool)GetValue(ExtendCellSelectonAcrossLayoutsProperty);
			}
			set
			{
				SetValue(ExtendCellSelectonAcrossLayoutsProperty, value);
			}
		}

		public bool SupportNonContiguousGridEditorRecord
		{
			get
			{
				return (bool)GetValue(SupportNonContiguousGridEditorRecordProperty);
			}
			set
			{
				SetValue(SupportNonContiguousGridEditorRecordProperty, value);
			}
		}

		public bool DisableDoubleClickFill
		{
			get
			{
				return (bool)GetValue(DisableDoubleClickFillProperty);
			}
			set
			{
				SetValue(DisableDoubleClickFillProperty, value);
			}
		}

		/// <summary>
		/// Rows covered by the current drag, kept top to bottom. When dragging up this list can
		/// include selected rows themselves, which is how ApplyDragFill tells a shrinking drag from
		/// one that extends upward.
		/// </summary>
		private List<Record> DragRecords { get; } = new List<Record>();

		/// <summary>
		/// Field indexes of the columns in the fill rectangle, in the order they were added.
		/// </summary>
		private List<int> SelectedColumns { get; } = new List<int>();

		/// <summary>
		/// Data records from the first to the last selected row, in display order, limited to the
		/// working nesting depth unless selection spans layouts.
		/// </summary>
		private List<DataRecord> SelectedRecords { get; } = new List<DataRecord>();

		private Record FirstDragRecord
		{
			get
			{
				if (DragRecords.Any() == false)
				{
					return null;
				}
				return DragRecords.First();
			}
		}

		private Record LastDragRecord
		{
			get
			{
				if (DragRecords.Any() == false)
				{
					return null;
				}
				return DragRecords.Last();
			}
		}

		private bool HasCellSelection
		{
			get
			{
				return SelectedRecords.Any() || SelectedColumns.Any();
			}
		}

		private bool HasDragSelection
		{
			get
			{
				return DragRecords.Any();
			}
		}

		private FrameworkElement ScrollableContent
		{
			get
			{
				if (_scrollableContent == null)
				{
					// Looked up lazily because the visual tree may not exist yet; while it is
					// missing the search is repeated on each access and the result stays null.
					RecordListControl list = PHDWinWPFHelper.FindVisualChild<RecordListControl>(AssociatedObject);
					if (list != null)
					{
						_scrollableContent = PHDWinWPFHelper.FindVisualChild<ScrollContentPresenter>(list);
					}
				}
				return _scrollableContent;
			}
		}

		private AdornerLayer DataGridAdornerLayer
		{
			get
			{
				return _dataGridAdornerLayer ?? (_dataGridAdornerLayer = AdornerLayer.GetAdornerLayer(AssociatedObject));
			}
		}

		private int LastFixedFieldIndex
		{
			get
			{
				if (_lastFixedFieldIndex < 0)
				{
					// Uses the last visible fixed field, so that GetFixedBoundary can find the
					// right edge of the frozen area.
					var v = AssociatedObject.DefaultFieldLayout.Fields.LastOrDefault(f => f.VisibilityResolved == Visibility.Visible && f.IsFixed);
					if (v != null)
					{
						_lastFixedFieldIndex = v.Index;
					}
				}
				return _lastFixedFieldIndex;
			}
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.IsVisibleChanged += OnDataGridIsVisibleChanged;
			AssociatedObject.SelectedItemsChanged += OnDataGridSelectedItemsChanged;
			AssociatedObject.CellActivated += OnDataGridCellActivated;
			AssociatedObject.CellDeactivating += OnDataGridCellDeactivating;
			AssociatedObject.RecordsInViewChanged += OnDataGridCellRecordsInViewChanged;
			AssociatedObject.PreviewMouseLeftButtonUp += OnDataGridMouseButtonUp;
			// Handler subscription depends on the property values at attach time; OnDetaching
			// reads them again to decide what to unsubscribe.
			if (ExtendCellSelectonAcrossLayouts)
			{
				// SET THIS TAG VALUE FOR THE GRIDS THAT DON'T NEED THE GLOBAL MOUSE DOWN ACTION CALLED (SUCH AS THE SEARCH VIEW IN OUTLINE WINDOW, 
				// BECAUSE IT HAS ITS OWN GLOBAL MOUSE DOWN IN SEARCHVIEWMODEL TO MOVE THE SELECTION.
				if ((AssociatedObject).Tag == null)
				{
					(AssociatedObject).Tag = OVERRIDE_GLOBAL_MOUSE_DOWN;
				}
				// With spanning selection enabled, clicks are handled here before the grid's own
				// handling, to set the pivot cell or start a fresh single-cell selection.
				AssociatedObject.PreviewMouseLeftButtonDown += OnDataGridPreviewMouseLeftButtonDown;
			}
			if (IsHierarchicalGrid)
			{
				AssociatedObject.RecordExpanded += OnDataGridRecordExpanded;
				AssociatedObject.RecordCollapsed += OnDataGridRecordCollapsed;
			}
			// Forces the fixed-field lookup to run again against the layout that is now attached.
			_lastFixedFieldIndex = -1;
			// If the grid has already loaded, the Loaded notification has passed, so the adorners
			// are created now.
			if (AssociatedObject.IsLoaded)
			{
				OnDataGridLoaded();
			}
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			AssociatedObject.IsVisibleChanged -= OnDataGridIsVisibleChanged;
			AssociatedObject.SelectedItemsChanged -= OnDataGridSelectedItemsChanged;
			AssociatedObject.CellActivated -= OnDataGridCellActivated;
			AssociatedObject.CellDeactivating -= OnDataGridCellDeactivating;
			AssociatedObject.RecordsInViewChanged -= OnDataGridCellRecordsInViewChanged;
			AssociatedObject.PreviewMouseLeftButtonUp -= OnDataGridMouseButtonUp;
			if (ExtendCellSelectonAcrossLayouts)
			{
				AssociatedObject.PreviewMouseLeftButtonDown -= OnDataGridPreviewMouseLeftButtonDown;
			}
			if (IsHierarchicalGrid)
			{
				AssociatedObject.RecordExpanded -= OnDataGridRecordExpanded;
				AssociatedObject.RecordCollapsed -= OnDataGridRecordCollapsed;
			}
			// A non-null handle adorner means OnDataGridLoaded ran, so its adorners, thumb
			// handlers and scroll subscription are torn down here as well.
			if (_selectionAdorner != null)
			{
				OnDataGridUnloaded();
			}
			_lastFixedFieldIndex = -1;
		}

		protected override void OnDataGridLoaded()
		{
			base.OnDataGridLoaded();
			// ScrollOwner can still be null at load time; the flag stops a second subscription
			// when Loaded fires again.
			if (_scrollViewerLoaded == false && AssociatedObject.ScrollInfo != null && AssociatedObject.ScrollInfo.ScrollOwner != null)
			{
				AssociatedObject.ScrollInfo.ScrollOwner.ScrollChanged += OnDataGridScrollChanged;
				_scrollViewerLoaded = true;
			}
			// Loaded can fire more than once; the existing adorners and their thumb handlers are
			// reused rather than created twice.
			if (_selectionAdorner != null)
			{
				return;
			}
			// The adorners ask this behavior for their rectangles through these delegates on every
			// render, so they always draw from the current SelectedRecords, SelectedColumns and
			// DragRecords.
			_selectionAdorner = new GridDragFillAdorner(AssociatedObject) { GetClippedBounds = GetClippedBounds, GetSelectionBounds = GetSelectionBounds };
			_selectionAdorner.DragHandle.DragStarted += OnDragHandleStarted;
			_selectionAdorner.DragHandle.DragCompleted += OnDragHandleCompleted;
			_selectionAdorner.DragHandle.DragDelta += OnDragHandleDelta;
			_selectionAdorner.DragHandle.MouseDoubleClick += OnDragHandleDoubleClick;
			_overlayAdorner = new GridDragFillOverlayAdorner(AssociatedObject) { GetClippedBounds = GetClippedBounds, GetDragSelectionBounds = GetDragSelectionBounds, GetDragDeselectionBounds = GetDragDeselectionBounds };
			UpdateDragAdorner();
		}

		protected override void OnDataGridUnloaded()
		{
			// Each adorner is removed only if it is still on the layer, since Hide methods or
			// Reset may already have taken it off.
			AdornerLayer adornerLayer = DataGridAdornerLayer;
			if (_selectionAdorner != null)
			{
				if (HasAdorner(adornerLayer, _selectionAdorner))
				{
					adornerLayer.Remove(_selectionAdorner);
				}
				_selectionAdorner.DragHandle.DragStarted -= OnDragHandleStarted;
				_selectionAdorner.DragHandle.DragCompleted -= OnDragHandleCompleted;
				_selectionAdorner.DragHandle.DragDelta -= OnDragHandleDelta;
				_selectionAdorner.DragHandle.MouseDoubleClick -= OnDragHandleDoubleClick;
				_selectionAdorner = null;
			}
			if (HasAdorner(adornerLayer, _overlayAdorner))
			{
				adornerLayer.Remove(_overlayAdorner);
			}
			_overlayAdorner = null;
			// Unsubscribes only if OnDataGridLoaded subscribed, and resets the flag so a later
			// load subscribes again.
			if (_scrollViewerLoaded && AssociatedObject.ScrollInfo != null && AssociatedObject.ScrollInfo.ScrollOwner != null)
			{
				_scrollViewerLoaded = false;
				AssociatedObject.ScrollInfo.ScrollOwner.ScrollChanged -= OnDataGridScrollChanged;
			}
			base.OnDataGridUnloaded();
		}

		private void OnDataGridIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			UpdateDragAdorner();
		}

		/// <summary>
		/// Expanding or collapsing changes which rows sit at each depth, so the pivot, the computed
		/// rectangle, the grid selection and the active cell are all dropped.
		/// </summary>
		private void OnDataGridRecordExpanded(object sender, RecordExpandedEventArgs e)
		{
			ClearPivotCell();
			SelectionReset();
			AssociatedObject.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
			AssociatedObject.ActiveCell = null;
		}

		private void OnDataGridRecordCollapsed(object sender, RecordCollapsedEventArgs e)
		{
			ClearPivotCell();
			SelectionReset();
			AssociatedObject.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
			AssociatedObject.ActiveCell = null;
		}

		private void OnDataGridSelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
		{
			if (IsEnabled == false)
			{
				return;
			}
			// The pending edit flag is cleared first so a previous click cannot start editing
			// after a later selection change.
			_activateCellOnSelectionChanged = false;
			ClearPivotCell();
			UpdateDragAdorner();
			// The remaining checks apply only to a plain left-button click that leaves exactly one
			// cell selected and no cell already editing; only then does the following mouse-up
			// start edit mode.
			if (Mouse.LeftButton != MouseButtonState.Pressed)
			{
				return;
			}
			if (IsModKeyDown())
			{
				return;
			}
			if (AssociatedObject.SelectedItems.Cells.Count != 1)
			{
				return;
			}
			if (AssociatedObject.ActiveCell == null)
			{
				// Without an active cell the grid would have nothing to start editing, so the
				// clicked cell is made active.
				AssociatedObject.ActiveCell = AssociatedObject.SelectedItems.Cells[0];
			}
			else if (AssociatedObject.ActiveCell.IsInEditMode)
			{
				return;
			}
			_activateCellOnSelectionChanged = true;
		}

		private void OnDataGridCellActivated(object sender, CellActivatedEventArgs e)
		{
			if (IsEnabled == false)
			{
				return;
			}
			// Skipped during a thumb drag, because scrolling rows into view can activate cells and
			// the update would clear DragRecords.
			if (_processingThumbDrag)
			{
				return;
			}
			ClearPivotCell();
			UpdateDragAdorner();
		}

		private void OnDataGridCellDeactivating(object sender, CellDeactivatingEventArgs e)
		{
			// With Shift or Ctrl held, the cell that is losing activation stays selected, so
			// clicks add to the selection instead of replacing it.
			if ((e.Cell != null) && (IsModKeyDown()))
			{
				e.Cell.IsSelected = true;
			}
		}

		private void OnDataGridCellRecordsInViewChanged(object sender, RecordsInViewChangedEventArgs e)
		{
			UpdateDragAdorner();
		}

		private void OnDataGridPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (IsEnabled == false)
			{
				return;
			}
			if (e.OriginalSource is Visual)
			{
				try
				{
					// Walks up from the clicked element to its cell presenter; clicks outside any
					// cell are left to the grid.
					var c = PHDWinWPFHelper.GetVisualParent<CellValuePresenter>((Visual)e.OriginalSource);
					if (c == null)
					{
						return;
					}
					var cell = c.Record.Cells[c.Field];
					if (cell != null)
					{
						// A modified click with an active cell keeps the active cell as one corner
						// and makes the clicked cell the other, which SetSelectedCells then spans.
						if (AssociatedObject.ActiveCell != null && IsModKeyDown())
						{
							SetPivotCell(cell); // EXTEND CELL SELECTION ACROSS RECORDS/LAYOUTS
						}
						else if (cell != AssociatedObject.ActiveCell)
						{
							// A plain click on a different cell replaces the whole selection with
							// that cell; clicking the active cell again changes nothing here.
							ClearPivotCell(); // SELECT NEW CELL WITHIN ONE LAYOUT
							AssociatedObject.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
							AssociatedObject.ActiveCell = cell;
							cell.IsSelected = true;
						}
					}
				}
				catch
				{
				}
			}
		}

		private void OnDataGridMouseButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (IsEnabled == false)
			{
				return;
			}
			// Consumes the flag set by OnDataGridSelectedItemsChanged, so one qualifying click
			// opens the editor once, on button release.
			if (_activateCellOnSelectionChanged)
			{
				_activateCellOnSelectionChanged = false;
				AssociatedObject.ExecuteCommand(DataPresenterCommands.StartEditMode);
			}
		}

		private void OnDragHandleDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (DisableDoubleClickFill || IsEnabled == false)
			{
				// Marking the event handled keeps the double-click from going further once fill on
				// double-click is turned off.
				e.Handled = true;
				return;
			}
			// Double-click fills from the last selected record downward through each sibling that
			// GetNextSiblingRecord returns, until it returns null, then applies the fill as if
			// those rows had been dragged over.
			HideDragHandleOverlay();
			DragSelectionReset();
			if (HasCellSelection)
			{
				for (Record nr = DataGridHelper.GetNextSiblingRecord(SelectedRecords.Last()); nr != null; nr = DataGridHelper.GetNextSiblingRecord(nr))
				{
					DragRecords.Add(nr);
				}
				ApplyDragFill();
			}
		}

		private void OnDataGridScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			if (IsEnabled == false)
			{
				return;
			}
			if (_processingThumbDrag)
			{
				return;
			}
			UpdateDragAdorner();
		}

		protected override void OnDataGridRecordsCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (IsEnabled == false)
			{
				return;
			}
			// Only a Reset of the records collection rebuilds the rectangle; other collection
			// changes keep the current handle.
			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				ClearPivotCell();
				UpdateDragAdorner();
			}
		}

		private void OnDragHandleStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
		{
			if (IsEnabled == false)
			{
				return;
			}
			// A new drag starts from a zero offset, an empty DragRecords list and a visible
			// overlay; DragDelta does nothing while the overlay is hidden.
			_lastDragOffset = 0;
			DragSelectionReset();
			ShowDragHandleOverlay();
		}

		private void OnDragHandleCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
		{
			if (IsEnabled == false)
			{
				return;
			}
			// The overlay is removed before filling; ApplyDragFill then empties DragRecords
			// whether or not it writes anything.
			HideDragHandleOverlay();
			ApplyDragFill();
		}

		private void OnDragHandleDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
		{
			if (IsEnabled == false)
			{
				return;
			}
			try
			{
				_processingThumbDrag = true;
				if ((_selectionAdorner.DragHandle.IsDragging == false) || (_dragOverlayIsVisible == false))
				{
					return;
				}
				// Offsets under 8 pixels in either direction are ignored and only refresh the
				// overlay, so small pointer jitter selects no rows.
				if (!HasCellSelection || Math.Abs(e.VerticalChange) < 8)
				{
					ShowDragHandleOverlay();
					return;
				}
				// SetDragSelectionRows rebuilds DragRecords from scratch on each event, so
				// e.VerticalChange is used as the total offset since the drag began, not as an
				// increment.
				SetDragSelectionRows(e.VerticalChange);
				if (!HasCellSelection)
				{
					ShowDragHandleOverlay();
					return;
				}
				// The pointer is treated as moving up when this offset is smaller than the
				// previous one; for example, going from 60 to 45 scrolls toward earlier rows.
				ScrollDragFillSelection(e.VerticalChange < _lastDragOffset);
				_lastDragOffset = e.VerticalChange;
				AdornerLayer layer = DataGridAdornerLayer;
				if (layer != null)
				{
					// Forces the adorners to re-query their bounds delegates so the overlay
					// follows the new drag rows.
					layer.Update(AssociatedObject);
				}
			}
			catch
			{
				// IGNORE
			}
			finally
			{
				_processingThumbDrag = false;
			}
		}

		private void SelectionReset()
		{
			DragSelectionReset();
			SelectedColumns.Clear();
			SelectedRecords.Clear();
		}

		private void DragSelectionReset()
		{
			DragRecords.Clear();
		}

		public bool SetSelectedCells()
		{
			// Starts from empty lists on each call, so a hidden grid or an empty selection leaves
			// no rectangle and no drag rows.
			SelectionReset();
			if (AssociatedObject.IsVisible == false)
			{
				return false;
			}
			// Whole-record selection is used only when selection does not span layouts; otherwise
			// the rectangle comes only from cells.
			int recordsSelected = ExtendCellSelectonAcrossLayouts ? 0 : AssociatedObject.SelectedItems.Records.Count;
			List<Cell> cellsSelected = new List<Cell>();
			foreach (Cell cell in AssociatedObject.SelectedItems.Cells)
			{
				cellsSelected.Add(cell);
			}
			// The active cell and the pivot cell count as selected even if the grid has not marked
			// them, so a single active cell or a two-corner range still yields a rectangle.
			if ((AssociatedObject.ActiveCell != null) && (cellsSelected.Contains(AssociatedObject.ActiveCell) == false))
			{
				cellsSelected.Add(AssociatedObject.ActiveCell);
			}
			if (ExtendCellSelectonAcrossLayouts && (_pivotCell != null) && (cellsSelected.Contains(_pivotCell) == false))
			{
				cellsSelected.Add(_pivotCell);
			}
			if (cellsSelected.Any() == false && recordsSelected == 0)
			{
				return false;
			}

			// FIRST PASS: GET DEFAULT AND ANCESTOR NESTING DEPTHS
			_defaultNestingDepth = 0;
			// For a hierarchical grid without spanning, the working depth is the deepest visible
			// depth, then follows first children further down; with no visible rows there is
			// nothing to anchor it, so no rectangle is built.
			if (IsHierarchicalGrid && ExtendCellSelectonAcrossLayouts == false)
			{
				var visibleRecords = AssociatedObject.GetRecordsInView(false);
				if ((visibleRecords != null) && visibleRecords.Any())
				{
					_defaultNestingDepth = visibleRecords.Max(r => r.NestingDepth);
					var child = visibleRecords.FirstOrDefault(r => r.NestingDepth == _defaultNestingDepth);
					// The check against the same record stops the loop if GetChildRecord returns
					// its argument.
					while (child != null && child.HasChildren)
					{
						var grandChild = DataGridHelper.GetChildRecord(child, false);
						if ((grandChild == null) || (grandChild == child))
						{
							child = null;
						}
						else
						{
							_defaultNestingDepth = grandChild.NestingDepth;
							child = grandChild;
						}
					}
				}
				else
				{
					return false;
				}
			}

			// SECOND PASS: SELECT ITEMS TO DRAG
			if (recordsSelected > 0)
			{
				DataRecord firstRecord = null, lastRecord = null;
				foreach (Record selectedRecord in AssociatedObject.SelectedItems.Records)
				{
					if (selectedRecord.Index >= 0)
					{
						if (selectedRecord is DataRecord dr)
						{
							// A whole-record selection that includes a row at another depth gives
							// no rectangle at all.
							if (IsHierarchicalGrid && ExtendCellSelectonAcrossLayouts == false)
							{
								if (dr.NestingDepth != _defaultNestingDepth)
								{
									return false;
								}
							}
							// Tracks the earliest and latest selected record by display order,
							// using RecordIsAfter so that nested rows are ordered correctly.
							if ((firstRecord == null) && (lastRecord == null))
							{
								firstRecord = lastRecord = dr;
							}
							else
							{
								if (RecordIsAfter(firstRecord, selectedRecord))
								{
									firstRecord = dr;
								}
								else if (RecordIsAfter(selectedRecord, lastRecord))
								{
									lastRecord = dr;
								}
							}
						}
					}
				}
				if ((firstRecord == null) || (lastRecord == null))
				{
					return false;
				}
				// Walks in display order from the first to the last record and keeps only data
				// records at the working depth; header or group rows in between are skipped but do
				// not break the range.
				for (Record r = firstRecord; r != null; r = DataGridHelper.GetNextRecord(r))
				{
					bool gridEditorRow = r is DataRecord;
					if (ExtendCellSelectonAcrossLayouts == false && r.NestingDepth != _defaultNestingDepth)
					{
						gridEditorRow = false;
					}
					if (gridEditorRow)
					{
						SelectedRecords.Add((DataRecord)r);
					}
					if (r == lastRecord)
					{
						break;
					}
				}
				if (SelectedRecords.Any() == false)
				{
					return false;
				}
				// Record selection covers every visible editable column of the first record.
				SetVisibleRecordColumns(SelectedRecords.First());
			}
			else
			{
				DataRecord firstRecord = null, lastRecord = null;
				foreach (Cell c in cellsSelected)
				{
					// Only cells that pass IsValidRecordCell add their column and widen the row
					// range; for example, cells in columns 3 and 5 on rows 10 and 12 give
					// SelectedColumns {3, 5} and rows 10 to 12.
					if (IsValidRecordCell(c))
					{
						if (!SelectedColumns.Contains(c.Field.Index))
						{
							SelectedColumns.Add(c.Field.Index);
						}
						if ((firstRecord == null) && (lastRecord == null))
						{
							firstRecord = lastRecord = c.Record;
						}
						else
						{
							if (RecordIsAfter(firstRecord, c.Record))
							{
								firstRecord = c.Record;
							}
							else if (RecordIsAfter(c.Record, lastRecord))
							{
								lastRecord = c.Record;
							}
						}
					}
				}
				if ((firstRecord == null) || (lastRecord == null))
				{
					// SelectedColumns is cleared on each failure path so HasCellSelection cannot
					// report a rectangle that has no rows.
					SelectedColumns.Clear();
					return false;
				}
				for (Record r = firstRecord; r != null; r = DataGridHelper.GetNextRecord(r))
				{
					bool gridEditorRow = r is DataRecord;
					if (ExtendCellSelectonAcrossLayouts == false && r.NestingDepth != _defaultNestingDepth)
					{
						gridEditorRow = false;
					}
					if (gridEditorRow)
					{
						SelectedRecords.Add((DataRecord)r);
					}
					if (r == lastRecord)
					{
						break;
					}
				}
				if (SelectedRecords.Any() == false)
				{
					SelectedColumns.Clear();
					return false;
				}
			}
			return HasCellSelection;
		}

		private void SetPivotCell(Cell pivotCell, Cell activeCell = null)
		{
			if (ExtendCellSelectonAcrossLayouts == false)
			{
				return;
			}
			if (activeCell != null)
			{
				// When an active cell is given, this becomes a new two-corner range: the grid
				// selection is cleared and the active cell moves before the pivot is stored.
				AssociatedObject.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
				AssociatedObject.ActiveCell = activeCell;
			}
			_pivotCell = pivotCell;
			// Recomputes the rectangle so the handle moves to the new range right away.
			UpdateDragAdorner();
		}

		private void ClearPivotCell()
		{
			_pivotCell = null;
		}

		private Rect GetClippedBounds()
		{
			Point location = new Point(0, 0);
			// Without the scroll content presenter the clip is the grid's desired size from the
			// origin.
			Point size = new Point(AssociatedObject.DesiredSize.Width, AssociatedObject.DesiredSize.Height);
			try
			{
				if (ScrollableContent != null)
				{
					// The clip runs from the content presenter's top-left to its bottom-right
					// corner in grid coordinates; Rect is built from two corner points, not from a
					// location and a size.
					GeneralTransform transform = ScrollableContent.TransformToAncestor(AssociatedObject);
					location = transform.Transform(location);
					size.X = ScrollableContent.ActualWidth;
					size.Y = ScrollableContent.ActualHeight;
					size = transform.Transform(size);
				}
				// MAKE SURE THE ADORNER DOES NOT OVERLAP THE TOP OF THE DATA GRID, I.E. THE SCROLLOWNER IN CASE THE BOUNDARIES OF THE GRID ARE BIGGER
				var records = AssociatedObject.GetRecordsInView(false);
				if ((records != null) && records.Any())
				{
					var viewableRecord = records.FirstOrDefault(r => r is DataRecord);
					if (viewableRecord != null)
					{
						RecordPresenter presenter = RecordPresenter.FromRecord(viewableRecord);
						if (presenter != null)
						{
							Point ptLocal = presenter.TransformToAncestor(AssociatedObject).Transform(new Point(0, 0));
							// The top edge moves down to the first visible data row so the
							// adorners do not draw over headers above the rows.
							location.Y = ptLocal.Y;
						}
					}
				}
			}
			catch
			{
				// FAIL
			}
			return new Rect(location, size);
		}

		public Rect GetSelectionBounds()
		{
			Rect? bounds = GetSelectedCellsBounds();
			if (bounds == null)
			{
				// Callers that need a non-nullable rectangle get a zero-sized one when nothing is
				// selected or nothing can be measured.
				return _emptyRect;
			}
			return bounds.Value;
		}

		public Rect? GetSelectedCellsBounds()
		{
			// XAMDATAGRID 16.1 BUG/i.e. BALANCE IMPORT RULES GRID
			// THIS FIXES A BUG WHERE RECORDS CLICKED IN THE LAYOUT ARE HIGHLIGHTED EVEN AFTER SELECTING A DIFFERENT CELL.
			// ONLY HAPPENS WHEN SHIFT AND CONTROL KEYS AREN'T DOWN, ALSO HAPPENS WHEN USING BEHAVIORS INSTEAD OF MODIFYING THE DATA GRID DIRECTLY.
			ClearNonContiguousGridEditorRecords();
			if (HasCellSelection == false)
			{
				return null;
			}
			Record[] visibleRecords = AssociatedObject.GetRecordsInView(false);
			if ((visibleRecords == null) || (visibleRecords.Any() == false))
			{
				return null;
			}
			// The rectangle starts as the first selected cell, by column position, in the first
			// selected record; GetCellBounds can place it outside the view when that row is
			// scrolled away.
			var cells = GetSelectedRecordCells(SelectedRecords.First());
			if ((cells == null) || (cells.Any() == false))
			{
				return null;
			}
			var firstCell = cells.First();
			Rect? bounds = GetCellBounds(firstCell);
			if ((bounds == null))
			{
				return null;
			}
			if (SelectedRecords.Count > 1)
			{
				// Each selected record is tagged and kept so the next call can untag it, and the
				// handle switches to a thin line.
				if (SupportNonContiguousGridEditorRecord && SelectedRecordsAreNonContiguous)
				{
					foreach (var r in AssociatedObject.SelectedItems.Records)
					{
						r.Tag = "***";
						NonContiguousGridEditorRecords.Add(r);
					}
					_selectionAdorner.UseBoldLine = false;
				}
				cells = GetSelectedRecordCells(SelectedRecords.Last());
			}
			if ((cells == null) || (cells.Any() == false))
			{
				return null;
			}
			Cell drawTo = null;
			if ((cells.Count == 1) && (SelectedRecords.Count == 1))
			{
				// With a single cell the rectangle is that cell alone.
				drawTo = firstCell;
			}
			else
			{
				var cellsInView = AssociatedObject.GetCellsInView();
				if ((cellsInView != null) && cellsInView.Any() && cellsInView[0].Fields.Any())
				{
					// Searches SelectedColumns from the end for a cell in the last record whose
					// field has no name or appears among the fields of the cells in view; that
					// cell becomes the far corner.
					for (int i = SelectedColumns.Count - 1; i >= 0; i--)
					{
						int fieldIndex = SelectedColumns[i];
						var cell = cells.FirstOrDefault(c => c.Field.Index == fieldIndex);
						if (cell != null)
						{
							if (string.IsNullOrEmpty(cell.Field.Name))
							{
								drawTo = cell; break;
							}
							else
							{
								foreach (var vb in cellsInView)
								{
									if (vb.Fields.Any(f => f.Name == cell.Field.Name))
									{
										drawTo = cell; break;
									}
								}
								if (drawTo != null)
								{
									break;
								}
							}
						}
					}
				}
				else
				{
					drawTo = cells.Last();
				}
				if (drawTo == null)
				{
					return null;
				}
				if (firstCell != drawTo)
				{
					var bounds2 = GetCellBounds(drawTo);
					if (bounds2 != null)
					{
						// The far corner is widened so that neither of its side edges is left of
						// the matching edge of the first cell, keeping the union from ending short
						// on the right when columns differ in position.
						bool modify = false;
						double left = bounds2.Value.Left;
						if (left < bounds.Value.Left)
						{
							left = bounds.Value.Left;
							modify = true;
						}
						double right = bounds2.Value.Right;
						if (right < bounds.Value.Right)
						{
							right = bounds.Value.Right;
							modify = true;
						}
						if (modify)
						{
							bounds2 = new Rect(new Point(left, bounds2.Value.Top), new Point(right, bounds2.Value.Bottom));
						}
						bounds = Rect.Union(bounds.Value, bounds2.Value);
					}
				}
			}

			// Make sure this doesn't select past the given boundary
			Point topLeft = bounds.Value.TopLeft;
			Point bottomRight = bounds.Value.BottomRight;
			// Under frozen columns, a rectangle that starts or ends in a scrolling column is
			// pushed right to the frozen edge; for example, a boundary at x=150 with a rectangle
			// from 90 to 300 becomes 150 to 300.
			double fixedBoundary = GetFixedBoundary();
			if (LastFixedFieldIndex >= 0 && double.IsNaN(fixedBoundary) == false)
			{
				if ((firstCell.Field.Index > LastFixedFieldIndex) && (topLeft.X < fixedBoundary))
				{
					topLeft.X = fixedBoundary;
				}
				if ((drawTo.Field.Index > LastFixedFieldIndex) && (bottomRight.X < fixedBoundary))
				{
					bottomRight.X = fixedBoundary;
				}
				if (bottomRight.X < topLeft.X)
				{
					bottomRight.X = topLeft.X;
				}
				// Two pixels or less of width means the selected cells are all hidden behind the
				// frozen columns.
				if (bottomRight.X <= topLeft.X + 2)
				{
					// THERE'S NO SELECTABLE CELLS
					return null;
				}
				if (bottomRight.Y < bounds.Value.Bottom)
				{
					bottomRight.Y = bounds.Value.Bottom;
				}
				bounds = new Rect(topLeft, bottomRight);
			}
			return bounds;
		}

		public Rect GetDragSelectionBounds()
		{
			if ((HasCellSelection == false) || (HasDragSelection == false))
			{
				return Rect.Empty;
			}
			var startRecord = SelectedRecords.First();
			var endRecord = SelectedRecords.Last();
			// When the drag rows are exactly the selected rows there is no change to preview.
			if ((FirstDragRecord == startRecord) && (LastDragRecord == endRecord))
			{
				// NO NEED TO DRAW A VISIBLE SELECTION
				return Rect.Empty;
			}
			Rect b = GetSelectionBounds();
			if ((b.IsEmpty) || (Utils.NumberEqualsZero(b.Width)) || (Utils.NumberEqualsZero(b.Height)))
			{
				return b;
			}
			// NOW ADJUST THE Y RECT FOR VERT SCROLLING THROUGH THE DRAG HANDLE
			if (RecordIsAfter(startRecord, FirstDragRecord))
			{
				var drag = GetRowBounds(FirstDragRecord);
				if (drag != null)
				{
					if (b.Bottom > drag.Value.Top) // CHANGING TO BOTTOM OF ACTIVE CELL RECORD
					{
						b = new Rect(b.Left, drag.Value.Top, b.Width, b.Bottom - drag.Value.Top);
					}
				}
			}
			else if (RecordIsAfter(LastDragRecord, endRecord))
			{
				var drag = GetRowBounds(LastDragRecord);
				if (drag != null)
				{
					if (drag.Value.Bottom > b.Top) // CHANGING TO BOTTOM OF LAST DRAG RECORD
					{
						b = new Rect(b.Left, b.Top, b.Width, drag.Value.Bottom - b.Top);
					}
				}
			}
			else if ((RecordIsAfter(FirstDragRecord, startRecord) && LastDragRecord == endRecord)) // DRAGGING UP
			{
				var drag = GetRowBounds(FirstDragRecord);
				if (drag != null)
				{
					if (drag.Value.Top > b.Top) // CHANGING TO TOP OF FIRST DRAG RECORD
					{
						b = new Rect(b.Left, b.Top, b.Width, drag.Value.Top - b.Top);
					}
				}
			}
			return b;
		}

		public Rect GetDragDeselectionBounds()
		{
			return Rect.Empty;
		}

		private void ScrollDragFillSelection(bool scrollingUp)
		{
			Record[] visibleRecords = AssociatedObject.GetRecordsInView(false);
			if ((visibleRecords == null) || (visibleRecords.Any() == false) || (HasCellSelection == false) || (HasDragSelection == false))
			{
				return;
			}
			var endRecord = SelectedRecords.Last();
			if (scrollingUp)
			{
				// Dragging up past the selection: brings the row above the first drag row into
				// view once it is above the first visible row.
				if (LastDragRecord == endRecord)
				{
					Record prev = DataGridHelper.GetPreviousRecord(FirstDragRecord);
					if ((prev != null) && RecordIsAfter(visibleRecords.First(), prev))
					{
						AssociatedObject.BringRecordIntoView(prev);
					}
				}
				else if (RecordIsAfter(LastDragRecord, endRecord))
				{
					Record prev = DataGridHelper.GetPreviousRecord(LastDragRecord);
					if ((prev != null) && RecordIsAfter(visibleRecords.First(), prev))
					{
						AssociatedObject.BringRecordIntoView(prev);
					}
				}
			}
			else
			{
				// Dragging down while the drag rows lie inside the selection and start below the
				// last visible row: brings the first drag row into view.
				if (RecordIsAfter(FirstDragRecord, visibleRecords.Last()) && LastDragRecord == endRecord)
				{
					AssociatedObject.BringRecordIntoView(FirstDragRecord);
				}
				else if (RecordIsAfter(LastDragRecord, endRecord))
				{
					// Dragging down past the selection: brings the next row into view once it is
					// past the last visible row, so the grid scrolls one row per event.
					Record next = DataGridHelper.GetNextRecord(LastDragRecord);
					if ((next != null) && RecordIsAfter(next, visibleRecords.Last()))
					{
						AssociatedObject.BringRecordIntoView(next);
					}
				}
			}
		}

		public void SetDragSelectionRows(double dragOffset)
		{
			DragSelectionReset();
			if (!HasCellSelection)
			{
				return;
			}

			// I. FIRST ELIMINATE THE DEFECTIVE CASES
			if (SelectedRecords.First() == null)
			{
				return;
			}
			var lastRecord = SelectedRecords.Last();
			if (lastRecord == null)
			{
				return;
			}

			double defSize, halfDefSize, offy = 0;
			Record record;
			// A row counts once the offset covers more than half its height. Going up, the walk
			// starts at the last selected row itself; for example, with 20-pixel rows an offset of
			// -30 includes only the last selected row, which ApplyDragFill treats as removing it
			// from the selection.
			if (dragOffset < 0) // SCROLLING UP
			{
				dragOffset = Math.Abs(dragOffset);
				record = lastRecord;
				while (dragOffset > offy)
				{
					defSize = GetRecordHeight(record);
					halfDefSize = (defSize / 2.0);
					if (dragOffset - offy > halfDefSize)
					{
						if (record is DataRecord dr)
						{
							// Inserted at the front so DragRecords stays ordered top to bottom.
							DragRecords.Insert(0, dr);
						}
					}
					offy += defSize;
					record = DataGridHelper.GetPreviousRecord(record);
					if (record == null)
					{
						// Reaching the first row of the grid ends the walk with the rows found so
						// far.
						return;
					}
				}
			}
			else // SCROLLING DOWN
			{
				// Going down, the walk starts below the last selected row; for example, with
				// 20-pixel rows an offset of 50 covers two rows (50 > 10, then 30 > 10) and stops
				// at the third (10 is not > 10).
				record = lastRecord;
				while (dragOffset > offy)
				{
					record = DataGridHelper.GetNextRecord(record);
					if (record == null)
					{
						break;
					}
					defSize = GetRecordHeight(record);
					halfDefSize = (defSize / 2.0);
					if (dragOffset - offy > halfDefSize)
					{
						if (record is DataRecord dr)
						{
							DragRecords.Add(dr);
						}
					}
					offy += defSize;
				}
			}
		}

		private void ApplyDragFill()
		{
			// START HANDLER
			if (HasDragSelection == false || HasCellSelection == false || IsReadOnly)
			{
				return;
			}
			try
			{
				MultiCellEditAction = true;
				// Pending edits are committed first so the fill reads the cell's current value; if
				// the editor refuses to close, nothing is filled and the finally block still
				// resets state.
				if ((AssociatedObject.ActiveCell != null) && (AssociatedObject.ActiveCell.IsInEditMode == true))
				{
					if (AssociatedObject.ActiveCell.EndEditMode() == false)
					{
						return; // CANNOT CONTINUE TO EDIT THE CELLS BECAUSE THE ACTIVE CELL FAILED TO LEAVE EDIT MODE
					}
				}
				List<DataRecord> copiedRecords = new List<DataRecord>();
				bool isPositiveFill = true;
				// Drag rows that are all selected rows, but fewer than the selection, mean the
				// drag shrank it: the kept rows are the selected rows outside DragRecords and no
				// values are written.
				if ((DragRecords.Count < SelectedRecords.Count) && DragRecords.All(r => SelectedRecords.Contains(r)))
				{
					foreach (DataRecord dr in SelectedRecords)
					{
						if (DragRecords.Contains(dr) == false)
						{
							copiedRecords.Add(dr);
						}
					}
				}
				else
				{
					// Otherwise the selected rows are the source: they stay in the new selection
					// and are removed from DragRecords, so only rows outside the selection receive
					// values.
					foreach (DataRecord dr in SelectedRecords)
					{
						copiedRecords.Add(dr);
						if (DragRecords.Contains(dr))
						{
							DragRecords.Remove(dr);
						}
					}
					ValidateColumns();
					InitializeMultipliers();
					var firstLocationXY = SelectedRecords.First();
					var lastLocationXY = SelectedRecords.Last();
					// Ctrl held when the drag ends forces a plain copy, bypassing the step values
					// in DragFillNumbers.
					bool forceCopy = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
					int dragIncrement = 0;
					int pivotIndex = -1;
					if (AssociatedObject.ActiveCell != null)
					{
						// Only when the active cell's field allows incrementing does the step
						// counter start at 1 and grow per filled row; at 0, stepped columns repeat
						// the edge row's value.
						if ((bool?)AssociatedObject.ActiveCell.Field?.GetValue(DragIncrement.AllowIncrementProperty) == true)
						{
							dragIncrement = 1;
						}
					}
					List<Record> sortedDragSelection = DragRecords.Where(r => RecordIsAfter(firstLocationXY, r)).Reverse().Concat(DragRecords.Where(r => !RecordIsAfter(firstLocationXY, r))).ToList();
					// DragRecords is ordered top to bottom, so rows above the selection are
					// taken in reverse, nearest first, and pass a negative increment.
					foreach (Record r in sortedDragSelection)
					{
						if (RecordIsAfter(firstLocationXY, r))
						{
							isPositiveFill = false;
							// pivotIndex cycles through the selected rows so copied values repeat
							// the selection pattern. Example: going up, 3 selected rows copy as
							// rows 2, 1, 0, 2, 1, ...
							pivotIndex++;
							if (pivotIndex < 0 || pivotIndex >= SelectedRecords.Count)
							{
								pivotIndex = 0;
							}
							// Rows above take values from the first selected row, with a negative
							// counter, and from selected rows counted up from the bottom for plain
							// copies; each filled row is put at the front of copiedRecords so it
							// stays top to bottom.
							if (r is DataRecord dr && DragFillNumbers(dr, firstLocationXY, SelectedRecords[SelectedRecords.Count - 1 - pivotIndex], -dragIncrement, forceCopy))
							{
								int idx = dragIncrement - 1;
								if (AssociatedObject.ActiveCell != null)
								{
									if ((bool?)AssociatedObject.ActiveCell.Field?.GetValue(DragIncrement.AllowIncrementProperty) == true)
									{
										if (idx >= copiedRecords.Count)
										{
											copiedRecords.Insert(0, dr);
										}
										else
										{
											copiedRecords.Insert(0, dr);
										}
										dragIncrement++;
										continue;
									}
								}
								copiedRecords.Insert(0, dr);
							}
						}
						else if (RecordIsAfter(r, lastLocationXY))
						{
							pivotIndex++;
							if (pivotIndex < 0 || pivotIndex >= SelectedRecords.Count)
							{
								pivotIndex = 0;
							}
							// Rows below take values from the last selected row; with steps of 10
							// (selected 10, 20) and incrementing on, the next rows get 30, then
							// 40, and pivotIndex cycles 0, 1, 0, 1 for plain copies.
							if (r is DataRecord dr && DragFillNumbers(dr, lastLocationXY, SelectedRecords[pivotIndex], dragIncrement, forceCopy))
							{
								if (AssociatedObject.ActiveCell != null)
								{
									if ((bool?)AssociatedObject.ActiveCell.Field?.GetValue(DragIncrement.AllowIncrementProperty) == true)
									{
										dragIncrement++;
									}
								}
								copiedRecords.Add(dr);
							}
						}
					}
				}
				if (AssociatedObject.Dispatcher != null && copiedRecords.Any())
				{
					// With spanning selection the new range is set through the active and pivot
					// cells at opposite corners of copiedRecords, swapped for an upward fill so
					// the active cell lands at the top.
					if (ExtendCellSelectonAcrossLayouts)
					{
						if (SelectedColumns.Any() == false)
						{
							return;
						}
						Cell activeCell = null;
						Cell pivotCell = null;
						if (isPositiveFill)
						{
							pivotCell = GetCell(copiedRecords.First(), SelectedColumns.First());
							activeCell = GetCell(copiedRecords.Last(), SelectedColumns.Last());
						}
						else
						{
							activeCell = GetCell(copiedRecords.First(), SelectedColumns.First());
							pivotCell = GetCell(copiedRecords.Last(), SelectedColumns.Last());
						}
						if ((pivotCell != null) && (activeCell != null))
						{
							AssociatedObject.Dispatcher.Invoke(() => SetPivotCell(pivotCell, activeCell));
						}
					}
					else
					{
						// Without spanning, the grid selection is replaced by the selected
						// columns' cells in every kept or filled row.
						List<Cell> cellsToSelect = new List<Cell>();
						foreach (DataRecord dr in copiedRecords)
						{
							var cells = GetSelectedRecordCells(dr);
							if (cells != null)
							{
								foreach (var cell in cells)
								{
									cellsToSelect.Add(cell);
								}
							}
						}
						if (cellsToSelect.Any())
						{
							AssociatedObject.Dispatcher.Invoke(() =>
							{
								AssociatedObject.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
								SelectCells(cellsToSelect.ToArray());
							});
						}
					}
				}
			}
			finally
			{
				// END HANDLER
				DragSelectionReset();
				// Both the flag and the pending edit flag are reset so the reselection that
				// follows this fill is not treated as a click.
				MultiCellEditAction = false;
				_activateCellOnSelectionChanged = false;
			}
		}

		private void ValidateColumns()
		{
			if (HasCellSelection == false)
			{
				return;
			}
			// CHECK THE TOP RECORD TO SEE IF THE ENTIRE COLUMN SELECTION (MAYBE FOR MULTIPLE RECORDS) IS VALID, OTHERWISE RE-SELECT THE CELLS
			int minColSelected = SelectedColumns.Min();
			int maxColSelected = SelectedColumns.Max();
			var topRecord = SelectedRecords.First();
			var topRecordCells = GetVisibleRecordCells(topRecord);
			if (topRecordCells == null)
			{
				return;
			}
			SelectedColumns.Clear();
			foreach (var c in topRecordCells)
			{
				if (c.Field.Index >= minColSelected && c.Field.Index <= maxColSelected)
				{
					SelectedColumns.Add(c.Field.Index);
				}
			}
		}

		private void InitializeMultipliers()
		{
			_doubleMultipliers.Clear();
			_intMultipliers.Clear();
			// A step needs at least two selected rows; with one row every column is a plain copy.
			if (SelectedRecords.Count <= 1)
			{
				return;
			}
			DataRecord firstRecord = SelectedRecords.First();
			foreach (int c in SelectedColumns)
			{
				var cell = GetCell(firstRecord, c);
				if (cell == null)
				{
					continue;
				}
				if (cell.Field.DataType == typeof(double))
				{
					// A zero step means no steady difference was found, so the column is left out
					// and copied instead.
					var getIncrement = GetCommonColumnMultiplier<double>(c);
					if (!NumberEquals(getIncrement, 0.0))
					{
						_doubleMultipliers.Add(c, getIncrement);
					}
				}
				else if (cell.Field.DataType == typeof(int))
				{
					var getIncrement = GetCommonColumnMultiplier<int>(c);
					if (!NumberEquals(getIncrement, 0))
					{
						_intMultipliers.Add(c, getIncrement);
					}
				}
				else if (DataGridClipboardHelper.GetCellDataType(cell) == TypeCode.DateTime)
				{
					var getIncrement = GetDateTimeColumnMultiplier(c);
					// A date step of 1 is left out because DragFillNumbers already uses 1 when the
					// column has no entry.
					if (getIncrement != 1)
					{
						_intMultipliers.Add(c, getIncrement);
					}
				}
			}
		}

		private T GetCommonColumnMultiplier<T>(int columnIndex) where T : struct
		{
			if (SelectedRecords.Count <= 1)
			{
				return new T();
			}
			bool first = false;
			bool second = false;
			T firstNumber = new T();
			T secondNumber = new T();
			T currentNumber = new T();
			foreach (DataRecord r in SelectedRecords)
			{
				var cell = GetCell(r, columnIndex);
				// Any missing value or a field of another type gives no step for the whole column.
				if (cell == null || cell.Value == null || cell.Value == DBNull.Value || cell.Field.DataType != typeof(T))
				{
					return default(T);
				}
				T val = (T)cell.Value;
				if (!first)
				{
					first = true;
					firstNumber = val;
				}
				else
				{
					// The step is the difference between the first two rows, and each later row
					// must equal the previous one plus that step; for example, 5, 8, 11 gives 3,
					// while 5, 8, 12 gives 0 because 12 - 3 = 9 is not 8.
					if (!second)
					{
						second = true;
						var v = val;
						currentNumber = val;
						secondNumber = NumberSubtract(v, firstNumber);
						continue;
					}
					if (!NumberEquals(NumberSubtract(val, secondNumber), currentNumber))
					{
						return default(T);
					}
					currentNumber = (T)cell.Value;
				}
			}
			return secondNumber;
		}

		private int GetDateTimeColumnMultiplier(int columnIndex)
		{
			if (SelectedRecords.Count <= 1)
			{
				return 1;
			}
			DateTime? firstDate = null;
			DateTime? secondDate = null;
			int dateMultiplier = 1;
			foreach (DataRecord r in SelectedRecords)
			{
				var cell = GetCell(r, columnIndex);
				// A missing value anywhere in the column gives the neutral step 1.
				if (cell == null || cell.Value == null || cell.Value == DBNull.Value)
				{
					return 1;
				}
				var testDate = GetDateFromCell(cell);
				if (testDate != null)
				{
					if (firstDate == null)
					{
						firstDate = testDate;
					}
					else if (secondDate == null)
					{
						// Only the first two parseable dates set the step; later rows are not
						// compared.
						secondDate = testDate;
						dateMultiplier = GetDateDifference(secondDate, firstDate);
					}
				}
			}
			return dateMultiplier;
		}

		private int GetDateDifference(DateTime? end, DateTime? start)
		{
			if (end == null || start == null)
			{
				return 1;
			}
			try
			{
				if (DragFillDateDuplicates == true)
				{
					return 1;
				}
				else if (DragFillDateByMonths == true)
				{
					// Whole months between the two dates, ignoring days: a start in month 11 and
					// an end in month 2 of the next year gives 12 * 1 + 2 - 11 = 3.
					return ((12 * (end.Value.Year - start.Value.Year)) + end.Value.Month - start.Value.Month);
				}
				else
				{
					var diff = (end.Value - start.Value);
					// Whole days between the two dates; two dates a week apart give 7.
					return diff.Days;
				}
			}
			catch
			{
				// IGNORE
			}
			return 1;
		}

		private bool DragFillNumbers(DataRecord dragRow, DataRecord pivotRow, DataRecord copyRow, int dragIncrement, bool forceCopy)
		{
			// Returns true whenever both rows exist, even if every column was skipped; the caller
			// then still adds the row to the new selection.
			if (dragRow == null || pivotRow == null)
			{
				return false;
			}
			var allCols = SelectedColumns.ToList();
			foreach (int colIdx in allCols)
			{
				var selectedRecordCell = GetCell(dragRow, colIdx);
				if (selectedRecordCell == null)
				{
					continue;
				}
				// Target cells are skipped when the field or the on-screen editor does not allow
				// editing.
				if (selectedRecordCell.Field.AllowEditResolved == false)
				{
					continue;
				}
				var cellValPres = CellValuePresenter.FromCell(selectedRecordCell);
				if (cellValPres != null && cellValPres.Editor != null)
				{
					if (!cellValPres.Editor.IsEnabled || cellValPres.Editor.IsReadOnly)
					{
						continue;
					}
				}
				var cell = GetCell(pivotRow, colIdx);
				// A source cell with no value writes nothing, so a blank stays as it is in the
				// target.
				if ((cell == null) || (cell.Value == null) || cell.Value == DBNull.Value)
				{
					continue;
				}
				var multiplyBy = false;
				object val = null;
				var cellDataType = DataGridClipboardHelper.GetCellDataType(cell);
				if (!forceCopy)
				{
					switch (cellDataType)
					{
						case TypeCode.UInt16:
						case TypeCode.UInt32:
						case TypeCode.Decimal:
							break;
						// String cells are plain copies, except the literal "N/A", which is not
						// copied at all.
						case TypeCode.String:
							if (cell.Value is string)
							{
								if ((string)cell.Value == "N/A")
								{
									continue;
								}
							}
							break;
						case TypeCode.Double:
							if (_doubleMultipliers.Any() && _doubleMultipliers.ContainsKey(colIdx))
							{
								multiplyBy = true;
								double x = _doubleMultipliers[colIdx];
								// Stepped value is the source plus counter times step, kept within
								// the target's limits by ConstrainValue; for example, source 20,
								// step 10 and counter -2 give 0 when filling upward.
								val = DataGridClipboardCellData.ConstrainValue((double)cell.Value + (dragIncrement * x), selectedRecordCell);
							}
							break;
						case TypeCode.Int16:
						case TypeCode.Int32:
						case TypeCode.Int64:
							if (_intMultipliers.Any() && _intMultipliers.ContainsKey(colIdx))
							{
								multiplyBy = true;
								int x = _intMultipliers[colIdx];
								val = DataGridClipboardCellData.ConstrainValue((int)cell.Value + (dragIncrement * x), selectedRecordCell);
							}
							break;
						case TypeCode.DateTime:
							bool cancel;
							int extraAmountToDrag = 1;
							if (_intMultipliers.Any() && _intMultipliers.ContainsKey(colIdx))
							{
								extraAmountToDrag = _intMultipliers[colIdx];
							}
							// Date step is counter times measured step; with no measured step each
							// row moves one day or month further.
							val = CopyCellDate(selectedRecordCell, cell, dragIncrement * extraAmountToDrag, out cancel);
							if (cancel)
							{
								continue;
							}
							// A date that cannot be parsed yields no value, which sends the cell
							// through the plain copy path below.
							multiplyBy = val != null;
							break;
						case TypeCode.Object:
							// CORP CUSTOM DATA TYPES SUCH AS CORP LINK DATE, PROBABLY OTHER TYPES TOO
							if (selectedRecordCell.Field.DataType == typeof(CorpLinkDateCl) && selectedRecordCell.Value is CorpLinkDateCl && cell.Value is CorpLinkDateCl pivotCL)
							{
								// For a fixed date the hard date steps by the counter in days or
								// months; a linked date is copied as is.
								if (pivotCL.LinkType == Link_DatesEnum.None)
								{
									if (DragFillDateDuplicates == true)
									{
										val = pivotCL.HardDate;
									}
									else if (DragFillDateByMonths == true)
									{
										val = pivotCL.HardDate.AddMonths(dragIncrement);
									}
									else
									{
										val = pivotCL.HardDate.AddDays(dragIncrement);
									}
								}
								else
								{
									val = pivotCL;
								}
								multiplyBy = true;
							}
							break;
					}
				}
				if (!multiplyBy)
				{
					// A plain copy takes the value from the selected row chosen by the caller's
					// cycling index, so a pattern of rows repeats instead of the edge row being
					// copied over and over.
					if (SelectedRecords.Count > 1)
					{
						// DOUBLE-CHECK THE ROWS ARE THE SAME IN ORDER TO PERFORM A COPY. THIS ARE ROWS THAT HAPPEN TO HAVE THE FIRST 2 RECORDS WITH THE SAME VALUE, NOT GOOD...
						Cell cellInBottomRow = GetCell(copyRow, colIdx);
						if (cellInBottomRow != null)
						{
							cell = cellInBottomRow;
						}
					}
					multiplyBy = true; val = cell.Value;
				}
				// The cell is marked dirty only when CopyCellData reports that it wrote the value.
				if (multiplyBy && DataGridClipboardCellData.CopyCellData(selectedRecordCell, val, cellDataType))
				{
					DataGridHelper.SetDirty(selectedRecordCell);
				}
			}
			return true;
		}

		private DateTime? GetDateFromCell(Cell cell)
		{
			if (cell == null)
			{
				return null;
			}
			var d = cell.Value;
			if (d is DateTime)
			{
				return (DateTime)cell.Value;
			}
			else if (d is string && DateTime.TryParse((string)d, out DateTime dt))
			{
				return dt;
			}
			return null;
		}

		private object CopyCellDate(Cell cell, Cell pivotCell, int dragIncrement, out bool cancel)
		{
			cancel = false;
			var testDate = GetDateFromCell(pivotCell);
			if (testDate == null)
			{
				return null;
			}
			// SKIP DATES THAT ARE TOO EARLY TO BE STORED.
			if (testDate.Value.Year <= 1799)
			{
				cancel = true;
				return null;
			}
			if (DragFillDateDuplicates == false)
			{
				if (DragFillDateByMonths == true)
				{
					testDate = testDate.Value.AddMonths(dragIncrement);
				}
				else
				{
					testDate = testDate.Value.AddDays(dragIncrement);
				}
			}
			object val = null;
			// The stepped date is constrained to the target cell's limits before it is formatted.
			testDate = DataGridClipboardCellData.ConstrainValue(testDate.Value, cell);
			// DateTime fields get the value itself; other fields get text, month and year only
			// when stepping by months.
			if (cell.Field.DataType == typeof(DateTime))
			{
				val = testDate;
			}
			else if (DragFillDateByMonths)
			{
				val = testDate.Value.ToString("MM/yyyy");
			}
			else
			{
				val = testDate.Value.ToString("MM/dd/yyyy");
			}
			return val;
		}

		public void Reset()
		{
			_lastFixedFieldIndex = -1;
			AdornerLayer adornerLayer = DataGridAdornerLayer;
			// Removing both adorners lets UpdateDragAdorner add the handle again, because
			// ShowDragHandler adds it whenever the layer no longer holds it, whatever the visible
			// flag says.
			if (HasAdorner(adornerLayer, _selectionAdorner))
			{
				adornerLayer.Remove(_selectionAdorner);
			}
			if (HasAdorner(adornerLayer, _overlayAdorner))
			{
				adornerLayer.Remove(_overlayAdorner);
			}
			UpdateDragAdorner();
		}

		private void UpdateDragAdorner()
		{
			if ((IsEnabled == false) || ((AssociatedObject == null)))
			{
				return;
			}
			try
			{
				// A grid that is not loaded or not visible loses its handle without recomputing
				// the selection.
				if (AssociatedObject.IsLoaded == false || AssociatedObject.IsVisible == false)
				{
					HideDragHandler();
					return;
				}
				if (SetSelectedCells())
				{
					ShowDragHandler();
				}
				else
				{
					HideDragHandler();
				}
			}
			catch
			{
				//IGNORE
			}
		}

		private void ShowDragHandler()
		{
			if (_selectionAdorner == null)
			{
				return;
			}
			AdornerLayer layer = DataGridAdornerLayer;
			if (layer == null)
			{
				return;
			}
			bool addsAdorner = HasAdorner(layer, _selectionAdorner);
			// The adorner is added only if missing; if it is already shown the layer is asked to
			// update so it re-reads its bounds.
			if (_dragHandleIsVisible == false || addsAdorner == false)
			{
				if (addsAdorner == false)
				{
					layer.Add(_selectionAdorner);
				}
				_dragHandleIsVisible = true;
			}
			else
			{
				layer.Update(AssociatedObject);
			}
			AssociatedObject.InvalidateVisual();
		}

		private void HideDragHandler()
		{
			if (_selectionAdorner == null)
			{
				return;
			}
			if (_dragHandleIsVisible == true)
			{
				AdornerLayer layer = DataGridAdornerLayer;
				if (layer == null)
				{
					return;
				}
				// Removes every handle adorner on this grid, not only the one this behavior holds.
				ClearAdorners<GridDragFillAdorner>(layer);
				_dragHandleIsVisible = false;
			}
			AssociatedObject.InvalidateVisual();
		}

		private void ShowDragHandleOverlay()
		{
			AdornerLayer layer = DataGridAdornerLayer;
			if (layer == null)
			{
				return;
			}
			// Called on each small drag move, so it adds the overlay once and afterwards only
			// updates the layer.
			if (_dragOverlayIsVisible == false)
			{
				if (HasAdorner(layer, _overlayAdorner) == false)
				{
					layer.Add(_overlayAdorner);
				}
				_dragOverlayIsVisible = true;
			}
			else
			{
				layer.Update(AssociatedObject);
			}
		}

		private void HideDragHandleOverlay()
		{
			if (_dragOverlayIsVisible == true)
			{
				AdornerLayer layer = DataGridAdornerLayer;
				if (layer == null)
				{
					return;
				}
				ClearAdorners<GridDragFillOverlayAdorner>(layer);
				_dragOverlayIsVisible = false;
			}
		}

		private bool HasAdorner(AdornerLayer layer, Adorner adornerToLookFor)
		{
			if ((layer == null) || (adornerToLookFor == null))
			{
				return false;
			}
			Adorner[] adorners = layer.GetAdorners(AssociatedObject);
			if ((adorners != null) && (adorners.Any()))
			{
				foreach (var a in adorners)
				{
					if (a == adornerToLookFor)
					{
						return true;
					}
				}
			}
			return false;
		}

		private void ClearAdorners<T>(AdornerLayer layer)
		{
			Adorner[] adorners = layer.GetAdorners(AssociatedObject);
			if ((adorners != null) && (adorners.Any()))
			{
				// Works on a reversed copy so the layer can be changed while the loop runs.
				foreach (var a in Enumerable.Reverse(adorners).ToList())
				{
					if (a is T)
					{
						layer.Remove(a);
					}
				}
			}
		}

		private Cell GetCell(DataRecord record, int index)
		{
			if (record == null)
			{
				return null;
			}
			// Looks cells up by Field.Index rather than by position in Cells, so hidden or
			// reordered fields do not shift the result.
			return record.Cells.FirstOrDefault(c => c.Field.Index == index);
		}

		private bool IsValidRecordCell(Cell cell)
		{
			// A cell is usable only if its record has a non-negative index, its field is visible
			// and, in a hierarchical grid without spanning, its row is at the working depth.
			if ((cell == null) || (cell.Record == null) || (cell.Record.Index < 0))
			{
				return false;
			}
			if (cell.Field.VisibilityResolved != Visibility.Visible)
			{
				return false;
			}
			if (IsHierarchicalGrid && ExtendCellSelectonAcrossLayouts == false && cell.Record.NestingDepth != _defaultNestingDepth)
			{
				return false;
			}
			// Fields without a resolved editor count only for the link date type or for listed
			// numeric, date and string types that hold a value; fields with an editor always
			// count.
			if (cell.Field.EditorTypeResolved == null)
			{
				if (cell.Field.DataType == typeof(CorpLinkDateCl))
				{
					return true;
				}
				switch (DataGridClipboardHelper.GetCellDataType(cell))
				{
					case TypeCode.Int16:
					case TypeCode.UInt16:
					case TypeCode.Int32:
					case TypeCode.UInt32:
					case TypeCode.Int64:
					case TypeCode.UInt64:
					case TypeCode.Double:
					case TypeCode.Decimal:
					case TypeCode.DateTime:
					case TypeCode.String:
						if (cell.Value != null && cell.Value != DBNull.Value)
						{
							return true;
						}
						break;
				}
				return false;
			}
			return true;
		}

		private List<Cell> GetSelectedRecordCells(DataRecord record)
		{
			if (record == null)
			{
				return null;
			}
			// Cells come back ordered by on-screen column position, so First and Last are the
			// leftmost and rightmost selected cells.
			return record.Cells.Where(c => IsValidRecordCell(c) && SelectedColumns.Contains(c.Field.Index)).OrderBy(c => c.Field.ActualPosition.Column).ToList();
		}

		private List<Cell> GetVisibleRecordCells(DataRecord record)
		{
			return record.Cells.Where(c => IsValidRecordCell(c)).OrderBy(c => c.Field.ActualPosition.Column).ToList();
		}

		private void SetVisibleRecordColumns(DataRecord record)
		{
			SelectedColumns.Clear();
			foreach (var c in GetVisibleRecordCells(record))
			{
				// Guarded again by visibility, though GetVisibleRecordCells only returns visible
				// fields.
				if (c.Field.VisibilityResolved == Visibility.Visible)
				{
					SelectedColumns.Add(c.Field.Index);
				}
			}
		}

		private bool RecordIsAfter(Record afterRecord, Record record)
		{
			if (afterRecord == null || record == null || afterRecord == record)
			{
				return false;
			}
			// Flat grids compare Index only, so both records must belong to the same list.
			if (IsHierarchicalGrid == false)
			{
				return afterRecord.Index > record.Index;
			}
			//CASE ONE: THEY HAVE UNEQUAL NESTING DEPTHS
			if (afterRecord.NestingDepth > record.NestingDepth)
			{
				while (afterRecord != null && afterRecord.NestingDepth > record.NestingDepth)
				{
					afterRecord = DataGridHelper.GetParentRecord(afterRecord);
				}
				if (afterRecord == record)
				{
					return true;
				}
			}
			else if (afterRecord.NestingDepth < record.NestingDepth)
			{
				while (record != null && afterRecord.NestingDepth < record.NestingDepth)
				{
					record = DataGridHelper.GetParentRecord(record);
				}
			}
			if (afterRecord == null || record == null || afterRecord == record)
			{
				return false;
			}
			//CASE TWO: THEY HAVE EQUAL NESTING DEPTHS BUT UNEQUAL PARENTS
			if (afterRecord.NestingDepth == record.NestingDepth)
			{
				// At equal depth both climb together until they share a parent or reach the top
				// level, then their Index values decide; for example, children of parents at
				// indexes 2 and 5 compare as 2 against 5.
				while (afterRecord != null && record != null && afterRecord != record)
				{
					if (afterRecord.NestingDepth == 0 || DataGridHelper.GetParentRecord(afterRecord) == DataGridHelper.GetParentRecord(record))
					{
						return afterRecord.Index > record.Index;
					}
					afterRecord = DataGridHelper.GetParentRecord(afterRecord);
					record = DataGridHelper.GetParentRecord(record);
				}
			}
			return false;
		}

		private double GetFixedBoundary()
		{
			double x = Double.NaN;
			if (LastFixedFieldIndex >= 0)
			{
				Record[] visibleRecords = AssociatedObject.GetRecordsInView(false);
				if ((visibleRecords != null) && visibleRecords.Any())
				{
					DataRecord r = visibleRecords.FirstOrDefault(vr => vr is DataRecord) as DataRecord;
					if (r != null)
					{
						// Index is checked against Cells.Count before GetCell looks the cell up by
						// Field.Index in the first visible data record.
						if (LastFixedFieldIndex < r.Cells.Count)
						{
							Cell c = GetCell(r, LastFixedFieldIndex);
							if (c != null)
							{
								Rect? bounds = GetCellBounds(c);
								if (bounds != null)
								{
									// The frozen area ends at the right edge of the last fixed
									// cell; NaN means there is no frozen area or it could not be
									// measured.
									x = bounds.Value.Right;
								}
							}
						}
					}
				}
			}
			return x;
		}

		private double GetRecordHeight(Record record)
		{
			RecordPresenter recordPresenter = RecordPresenter.FromRecord(record);
			if (recordPresenter != null)
			{
				if (recordPresenter.ActualHeight > 16)
				{
					_defaultRowHeight = recordPresenter.ActualHeight;
				}
				return recordPresenter.ActualHeight;
			}
			return _defaultRowHeight;
		}

		private Rect? GetCellBounds(Cell cell)
		{
			if (cell == null)
			{
				return null;
			}
			try
			{
				Record[] visibleRecords = AssociatedObject.GetRecordsInView(false);
				if ((visibleRecords == null) || (visibleRecords.Any() == false))
				{
					return null;
				}
				var recordIndexes = visibleRecords.Where(r => r is DataRecord).Select(r => r.Index).ToList();
				if (recordIndexes.Any() == false)
				{
					return null;
				}
				// A cell whose row is out of view is measured through the same field in the first
				// visible data row, then shifted by the index difference; for example, row 3
				// against visible row 10 with 20-pixel rows moves the rectangle up by 140 so
				// GetClippedBounds can clip it.
				var cell2 = recordIndexes.Contains(cell.Record.Index) ? cell : base.GetCell(recordIndexes.First(), cell.Field.Index);
				if (cell2 == null)
				{
					return null;
				}
				var presenter = CellValuePresenter.FromCell(cell2);
				if ((presenter == null) || (presenter.IsVisible == false))
				{
					return null;
				}
				GeneralTransform transform = presenter.TransformToAncestor(AssociatedObject);
				var topLeft = transform.Transform(new Point(0, 0));
				var bottomRight = transform.Transform(new Point(presenter.ActualWidth, presenter.ActualHeight));
				var rect = new Rect(topLeft, bottomRight);
				if (cell2.Record.Index != cell.Record.Index)
				{
					// Assumes rows between the two indexes all have the measured row's height.
					double correctedY = (cell.Record.Index - cell2.Record.Index) * presenter.ActualHeight;
					rect.Y += correctedY;
				}
				return rect;
			}
			catch
			{
				//FAIL
			}
			return null;
		}

		private Rect? GetRowBounds(Record record)
		{
			if (record == null)
			{
				return null;
			}
			try
			{
				RecordPresenter presenter = RecordPresenter.FromRecord(record);
				if (presenter == null)
				{
					return null;
				}
				GeneralTransform transform = presenter.TransformToAncestor(AssociatedObject);
				Point topLeft = transform.Transform(new Point(0, 0));
				Point bottomRight = transform.Transform(new Point(presenter.ActualWidth, presenter.ActualHeight));
				Rect rect = new Rect(topLeft, bottomRight);
				return rect;
			}
			catch
			{
				//FAIL
			}
			return null;
		}

		/// <summary>
		/// Supports only int and double, by type name; any other type gives its default value.
		/// </summary>
		public static T NumberSubtract<T>(T a, T b) where T : struct
		{
			switch (typeof(T).Name)
			{
				case "Int32":
					return (T)(object)((int)(object)a - (int)(object)b);
				case "Double":
					return (T)(object)((double)(object)a - (double)(object)b);
			}
			return new T();
		}

		public static bool NumberEquals<T>(T a, T b) where T : struct
		{
			switch (typeof(T).Name)
			{
				case "Int32":
					return ((int)(object)a == (int)(object)b);
				case "Double":
					// Doubles count as equal only when their difference is below double.Epsilon,
					// the smallest positive double.
					return Math.Abs((double)(object)a - (double)(object)b) < double.Epsilon;
			}
			return false;
		}

		private static bool IsModKeyDown()
		{
			return PHDWinWPFHelper.ShiftKeyIsDown || PHDWinWPFHelper.ControlKeyIsDown;
		}

		private bool SelectedRecordsAreNonContiguous
		{
			get
			{
				// I KNOW THAT THIS SEEMS WEIRED BUT I BELIEVE THAT DUE TO VIEWMODEL BASE DEPENDENCY INJECTION WE NEED TO BE CAREFUL ABOUT NULLS.
				if (AssociatedObject != null && AssociatedObject.SelectedItems.Records.Count > 1)
				{
					// Sorted by index, any gap larger than one means non-contiguous; for example,
					// 2, 3, 5 is non-contiguous while 2, 3, 3, 4 is not.
					var records = AssociatedObject.SelectedItems.Records.OfType<DataRecord>().OrderBy(r => r.Index).ToList();
					int v = records.First().Index;
					foreach (var r in records.Skip(1))
					{
						if (r.Index != v && r.Index != v + 1)
						{
							return true;
						}
						v = r.Index;
					}
				}
				return false;
			}
		}

		private void ClearNonContiguousGridEditorRecords()
		{
			// XAMDATAGRID 16.1 BUG/i.e. BALANCE IMPORT RULES GRID
			// THIS FIXES A BUG WHERE RECORDS CLICKED IN THE LAYOUT ARE HIGHLIGHTED EVEN AFTER SELECTING A DIFFERENT CELL
			// ONLY HAPPENS WHEN SHIFT AND CONTROL KEYS AREN'T DOWN
			// ALSO HAPPENS WHEN USING BEHAVIORS INSTEAD OF MODIFYING THE DATA GRID DIRECTLY
			if (SupportNonContiguousGridEditorRecord && NonContiguousGridEditorRecords.Any())
			{
				// Restores the bold line before untagging, so the handle looks normal again unless
				// this pass finds gaps once more.
				_selectionAdorner.UseBoldLine = true;
				foreach (var record in NonContiguousGridEditorRecords)
				{
					record.Tag = null;
				}
				NonContiguousGridEditorRecords.Clear();
			}
		}
	}
}
