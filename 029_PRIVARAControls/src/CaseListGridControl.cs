/*
 * Hosts a case list in a template-supplied XamDataGrid whose rows come from a DataTable and are
 * grouped under a grand-total row, blind rows, subtotal rows and case rows through named child
 * relations. SortedFields decides both the hierarchy shape and the case columns, and Configure
 * rebuilds all field layouts from it. SetDataSource then attaches the table. Records are cached by
 * row hash as the grid initializes them, so selection, expansion and active-row changes coming
 * from bound properties can be mapped back to grid records. Several boolean flags break the
 * feedback loops between the grid's events and those properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Interactivity;
using Infragistics.DragDrop;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Virtualization;

using PRIVARA.Behaviors;
using PRIVARA.Behaviors.CaseList;
using PRIVARA.Controls.Persistence;
using PRIVARA.Core.Extensions;
using PRIVARA.Converters;
using PRIVARA.Utilities;
using PRIVARA.Constants;

using PRIVARA.EventManager;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.ViewModels.GridEditor;
using PRIVARA.ViewModels.Reports;
using PRIVARA.UiCore.Interfaces;

namespace PRIVARA.Controls
{
    /// <summary>
    /// CaseList Interactive Grid Template
    /// </summary>
    [TemplatePart(Name = "PART_PrimaryGrid", Type = typeof(XamDataGrid))]
    [TemplatePart(Name = "PART_DragCanvas", Type = typeof(Canvas))]
    [TemplatePart(Name = "PART_DragIndicator", Type = typeof(Rectangle))]
    public class CaseListGridControl : Control, IDragDropDataRowGrid, IPersistenceContainer, IDisposable
    {
        /// <summary>
        /// Holds this instance's subscriptions to named application events; it is disposed and
        /// nulled in Dispose.
        /// </summary>
        private localEventCl _lclEvent;

        /// <summary>
        /// Only collections, flags and handler delegates are set up here; grid parts and layouts
        /// wait for OnApplyTemplate. The handlers are kept in readonly fields so the same delegate
        /// instance can be passed to removeEventHandler later, as PrimaryGridLoaded does with
        /// _onLoginAttempt before adding it again.
        /// </summary>
        public CaseListGridControl()
        {
            _updatingView = false;
            _updatingExpansionProperty = false;
            _orderedFields = new List<SortFieldViewModel>();
            _primaryBlindCollection = new Dictionary<int, DataRecord>();
            _primarySubTotalCollection = new Dictionary<int, Record>();
            _primaryCaseCollection = new Dictionary<int, Record>();
            _primaryLockedItems = new List<DataRowView>();
            _onLoginAttempt = OnLoginAttempt;
            _onClearSelection = OnClearSelection;

            _lclEvent = new localEventCl();
            // Passes the clear-selection handler to the local event object under the name
            // "CaseList_ClearSelection".
            _lclEvent.addEventItem("CaseList_ClearSelection", _onClearSelection);
        }

        /// <summary>
        /// Handler registered for "Login_Success" in PrimaryGridLoaded. It empties the control's
        /// selection dictionary and the view model's selected ids, then clears the grid's
        /// selection. It always returns false.
        /// </summary>
        private bool OnLoginAttempt(object sender, PhdEventArgs<string> ea)
        {
            SelectedItems.Clear();
            CaseListViewModel.Instance.SelectedCaseIds.Clear();
            _primaryGrid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
            return false;
        }
        /// <summary>
        /// Clears the shared selection dictionary and the grid's selection. The null-conditional
        /// call lets this run before a template has been applied.
        /// </summary>
        private bool OnClearSelection(object sender, PhdEventArgs<string> ea)
        {
            SelectedItems.Clear();
            _primaryGrid?.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
            return false;
        }

        /// <summary>
        /// The finalizer and Dispose both end in Dispose(bool), which disposes the local event
        /// object whatever the flag is.
        /// </summary>
        ~CaseListGridControl()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// Nulling _lclEvent makes a second call harmless, and the null-conditional calls in
        /// PrimaryGridLoaded then skip event registration.
        /// </summary>
        private void Dispose(bool b)
        {
            _lclEvent?.Dispose();
            _lclEvent = null;
        }
        #region Dependency Properties [Fields, Definition, And Accessors]
        /// <summary>
        /// Identifies the <see cref="HeaderBehavior"/> dependency property.
        /// </summary>
        public static DependencyProperty HeaderBehaviorProperty =
            DependencyProperty.Register("HeaderBehavior", typeof(ReplicateHeaderBehavior),
            typeof(CaseListGridControl));

        /// <summary>
        /// Gets or sets the internal header replica behavior for this instance.
        /// </summary>
        /// <value>The header replica behavior.</value>
        public ReplicateHeaderBehavior HeaderBehavior
        {
            get { return (ReplicateHeaderBehavior)GetValue(HeaderBehaviorProperty); }
            set { SetValue(HeaderBehaviorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DataGrid"/> dependency property.
        /// </summary>
        public static DependencyProperty DataGridProperty =
            DependencyProperty.Register("DataGrid",
            typeof(XamDataGrid), typeof(CaseListGridControl));

        /// <summary>
        /// Gets or sets the internal grid for this instance.
        /// </summary>
        /// <value>The grid.</value>
        public XamDataGrid DataGrid
        {
            get { return (XamDataGrid)GetValue(DataGridProperty); }
            set { SetValue(DataGridProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="HeaderInData"/> dependency property.
        /// </summary>
        public static DependencyProperty HeaderInDataProperty =
            DependencyProperty.Register("HeaderInData", typeof(Boolean),
            typeof(CaseListGridControl),
            new PropertyMetadata(OnHeaderInDataChanged));

        /// <summary>
        /// Applies a HeaderInData change to a case layout that already exists. Before the first
        /// Configure there is no layout, and InitializeCaseFieldLayout and GenerateCaseFieldLayout
        /// read HeaderInData themselves. True puts labels in the data area (Default); false uses a
        /// separate header.
        /// </summary>
        private static void OnHeaderInDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cl = d as CaseListGridControl;
            if (cl == null)
                return;
            if (cl._primaryCaseFieldLayout == null)
                return;
            if ((bool)e.NewValue)
                cl._primaryCaseFieldLayout.Settings.LabelLocation = LabelLocation.Default;
            else
                cl._primaryCaseFieldLayout.Settings.LabelLocation = LabelLocation.SeparateHeader;
        }

        /// <summary>
        /// Gets or sets a value indicating where the header should be when the behavior is used
        /// </summary>
        public Boolean HeaderInData
        {
            get { return (Boolean)GetValue(HeaderInDataProperty); }
            set { SetValue(HeaderInDataProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ScrollTo"/> dependency property.
        /// </summary>
        public static DependencyProperty ScrollToProperty =
            DependencyProperty.Register("ScrollTo", typeof(Object),
            typeof(CaseListGridControl),
            new PropertyMetadata(OnScrollToChanged));

        /// <summary>
        /// A null value is ignored. Any other value goes to ScrollIntoView, which casts it to
        /// DataRow, so a value that is not a DataRow ends up as null there and nothing scrolls.
        /// </summary>
        private static void OnScrollToChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var cl = d as CaseListGridControl;
            if (cl == null)
                return;

            if (e.NewValue == null)
                return;

            cl.ScrollIntoView(e.NewValue);
        }

        /// <summary>
        /// Gets or sets the record to scroll to.
        /// </summary>
        /// <value>The scroll to.</value>
        public Object ScrollTo
        {
            get { return GetValue(ScrollToProperty); }
            set { SetValue(ScrollToProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ActiveItem"/> dependency property.
        /// </summary>
        public static DependencyProperty ActiveItemProperty =
            DependencyProperty.Register("ActiveItem", typeof(DataRow),
            typeof(CaseListGridControl),
            new PropertyMetadata(OnActiveItemChanged));
        /// <summary>
        /// The &amp;&amp; chain means UpdateActiveInGrids runs only after the grid has layouts.
        /// Scrolling also waits until the grid has loaded; before that, PrimaryGridLoaded's finally
        /// block scrolls to ActiveItem. UpdateActiveInGrids returns false when the change came from
        /// a double-click, so a case opened by double-clicking is not scrolled again.
        /// </summary>
        private static void OnActiveItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cl = d as CaseListGridControl;
            if (cl == null)
                return;

            if (cl._primaryGrid != null
                && cl._primaryGrid.FieldLayouts.Count > 0 && cl.UpdateActiveInGrids(e.NewValue as DataRow) && cl._primaryGridLoaded)
                cl.ScrollIntoView(e.NewValue);
        }
        /// <summary>
        /// Gets or sets the active item.
        /// </summary>
        /// <value>The active item.</value>
        public DataRow ActiveItem
        {
            get { return (DataRow)GetValue(ActiveItemProperty); }
            set { SetValue(ActiveItemProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ActiveItemMap"/> dependency property.
        /// </summary>
        public static DependencyProperty ActiveItemMapProperty =
            DependencyProperty.Register("ActiveItemMap", typeof(List<DataRow>),
            typeof(CaseListGridControl));
        /// <summary>
        /// Gets or sets the active item.
        /// </summary>
        /// <value>The active item.</value>
        public List<DataRow> ActiveItemMap
        {
            get { return (List<DataRow>)GetValue(ActiveItemMapProperty); }
            set { SetValue(ActiveItemMapProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ItemsSource"/> dependency property.
        /// </summary>
        public static DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(DataTable),
            typeof(CaseListGridControl),
            new PropertyMetadata(OnItemsSourceChanged));
        /// <summary>
        /// Sets _scrollToTop so the next ScrollIntoView moves the target row near the top of the
        /// view. If the template is not applied yet, only the flag is set, and OnApplyTemplate
        /// attaches ItemsSource later.
        /// </summary>
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cl = d as CaseListGridControl;
            if (cl == null)
                return;

            cl._scrollToTop = true;
            if (cl._primaryGrid != null)
                cl.SetDataSource(e.NewValue as DataTable);
        }

        /// <summary>
        /// Gets or sets the items source.
        /// </summary>
        /// <value>The items source.</value>
        public DataTable ItemsSource
        {
            get { return (DataTable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="SortedFields"/> dependency property.
        /// </summary>
        public static DependencyProperty SortedFieldsProperty =
            DependencyProperty.Register("SortedFields", typeof(SortFieldViewModelCollection),
                typeof(CaseListGridControl),
                new PropertyMetadata(OnSortedFieldsChanged));
        /// <summary>
        /// GenerateOrderedFields runs before Configure because GenerateCaseFieldLayout reads
        /// _orderedFields. The active record is cleared before the layouts it belongs to are thrown
        /// away. Configure leaves the grid's DataSource null.
        /// </summary>
        private static void OnSortedFieldsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cl = d as CaseListGridControl;
            if (cl == null)
                return;

            if (!(e.NewValue is SortFieldViewModelCollection col))
                return;

            cl.GenerateOrderedFields();
            if (cl._primaryGrid == null)
                return;

           cl._primaryGrid.ActiveRecord = null;
           cl.Configure();
        }
        /// <summary>
        /// Gets or sets the sorted fields.
        /// </summary>
        /// <value>The sorted fields.</value>
        public SortFieldViewModelCollection SortedFields
        {
            get { return (SortFieldViewModelCollection)GetValue(SortedFieldsProperty); }
            set { SetValue(SortedFieldsProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="SelectedItemsProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register("SelectedItems", typeof(List<DataRow>),
                typeof(CaseListGridControl), new PropertyMetadata(null, OnSelectedItemsChanged));

        /// <summary>
        /// This callback runs only when the dependency property is set, for example by a binding.
        /// The CLR property SelectedItems does not touch it; it reads and writes
        /// CaseListViewModel.Instance.SelectedCases. Changes are ignored while a dialog is open,
        /// while the grid itself is pushing a selection, and when the new list is null or empty, so
        /// an empty list never clears the grid.
        /// </summary>
        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == e.NewValue)
                return;

            if (DialogService.Instance.DialogOpen())
                return;

            var cl = d as CaseListGridControl;
            if (cl == null)
                return;

            if (cl._selectionChangedByGrid)
                return;

            if (e.NewValue is List<DataRow> rows && rows.Count != 0)
            {
                if (cl._primaryGrid == null)
                    return;
                // Stops grid_SelectedItemsChanged from treating the grid events raised by
                // MakeSelection as a user selection. MakeSelection resets the flag at its end.
                cl._selectionChangedProgramatically = true;

                cl.MakeSelection(rows);
            }
        }



        /// <summary>
        /// Replaces the grid selection with the given rows. It removes null, deleted and detached
        /// rows from the caller's list in place. It maps the remaining rows to cached records by
        /// row hash and adds them to the grid's selection. It then publishes the filtered list to
        /// ReportViewModel. Rows whose records were never cached by CachePrimaryRecord are left out
        /// of the grid selection.
        /// </summary>
        private void MakeSelection(List<DataRow> selectedItems)
        {
            if (selectedItems == null || selectedItems.Count <= 0)
                return;

            _primaryGrid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);

            selectedItems.RemoveAll(s => s == null || (s.RowState == DataRowState.Deleted || s.RowState == DataRowState.Detached));
            // FireChangedEvents is switched off on the view model while the grid selection is
            // rebuilt and switched back on after ReportViewModel is updated.
            CaseListViewModel.Instance.FireChangedEvents = false;

            // GetRecordsFromDataItems yields lazily; ToArray below forces the dictionary lookups
            // all at once.
            var primaryRecords = GetRecordsFromDataItems(selectedItems, _primaryGrid);

            if (primaryRecords != null)
                _primaryGrid.SelectedItems.Records.AddRange(primaryRecords.ToArray<Record>());

            ReportViewModel.Instance.SelectedCases = selectedItems;

            CaseListViewModel.Instance.FireChangedEvents = true;
            _selectionChangedProgramatically = false;
        }

        /// <summary>
        /// Gets or sets the selected items. (never NULL)
        /// </summary>
        /// <value>The selected cases.</value>
        public Dictionary<int, DataRow> SelectedItems
        {
            // Returns the view model's dictionary, keyed by the integer in each case row's first
            // column, as built in ResetSelectedCases.
            get
            {
                return CaseListViewModel.Instance.SelectedCases;
            }
            // Writes both view models: the dictionary goes to CaseListViewModel and a list of its
            // rows to ReportViewModel.
            set
            {
                CaseListViewModel.Instance.SelectedCases = value;
                ReportViewModel.Instance.SelectedCases = value.Values.ToList();
            }
        }

        /// <summary>
        /// Identifies the <see cref="ExpandedItems"/> dependency property.
        /// </summary>
        public static DependencyProperty ExpandedItemsProperty =
            DependencyProperty.Register("ExpandedItems",
            typeof(ObservableCollection<DataRow>),
            typeof(CaseListGridControl),
            new PropertyMetadata(OnExpandedItemsChanged));

        /// <summary>
        /// Moves the CollectionChanged subscription from the old collection to the new one.
        /// Removing the handler before adding it means one collection never holds the handler
        /// twice, even if it is assigned again.
        /// </summary>
        private static void OnExpandedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cl = d as CaseListGridControl;
            if (cl == null)
                return;

            if (e.OldValue is ObservableCollection<DataRow> oldValue)
                oldValue.CollectionChanged -= cl.ExpandedItemsCollectionChanged;

            if (e.NewValue is ObservableCollection<DataRow> newValue)
            {
                newValue.CollectionChanged -= cl.ExpandedItemsCollectionChanged;
                newValue.CollectionChanged += cl.ExpandedItemsCollectionChanged;
            }
        }
        /// <summary>
        /// Gets or sets the expanded items.
        /// </summary>
        /// <value>The expanded items.</value>
        public ObservableCollection<DataRow> ExpandedItems
        {
            get { return (ObservableCollection<DataRow>)GetValue(ExpandedItemsProperty); }
            set { SetValue(ExpandedItemsProperty, value); }
        }

        public static readonly DependencyProperty DeleteCommandProperty =
            DependencyProperty.Register("DeleteCommand", typeof(ICommand), typeof(CaseListGridControl),
                new PropertyMetadata(null));


        public ICommand DeleteCommand
        {
            get { return (ICommand)GetValue(DeleteCommandProperty); }
            set { SetValue(DeleteCommandProperty, value); }
        }

        /// <summary>
        /// Read-only access to the case-level layout built by the most recent Configure; it is null
        /// until the first Configure.
        /// </summary>
        public FieldLayout PrimaryCaseFieldLayout
        {
            get { return _primaryCaseFieldLayout; }
        }

        public void  SetPrimaryCaseListKeyboardFocus()
        {
            _primaryGrid?.Focus();
        }
        /// <summary>
        /// True only when the control is loaded and OnApplyTemplate has found the grid part.
        /// </summary>
        public bool TemplateIsLoaded
        {
            get { return IsLoaded && _primaryGrid != null; }
        }

        #endregion Dependency Properties

        #region Events [Overridden, Subscriptions, And Methods]
        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Each missing template part throws at once. Every event hookup removes the handler
            // before adding it, so applying the template again does not double up handlers. The
            // grid is configured and filled only when SortedFields is already set. Otherwise
            // OnSortedFieldsChanged calls Configure later, and the data is attached on the next
            // ItemsSource change.
            base.OnApplyTemplate();

            // Locate Template Parts


            var primaryGrid = this.GetTemplateChild(PrimaryGridPartName) as XamDataGrid;
            if (primaryGrid == null)
                throw new Exception("Primary grid part not found.");
            _primaryGrid = primaryGrid;
            // Publishes the grid through the DataGrid dependency property so outside code can
            // reach it.
            DataGrid = _primaryGrid;
            _primaryGrid.Tag = PrimaryGridPartName;

            // Register Display Only
            if (PRIVARA.Behaviors.CaseLock.GetMustDisable(this))
                PRIVARA.Behaviors.CaseLock.SetMustDisable(DataGrid, true);
            // primary grid
            _primaryGrid.Loaded -= PrimaryGridLoaded;
            // Record initialization feeds the row-hash caches that every later lookup depends on.
            _primaryGrid.InitializeRecord -= PrimaryGridInitializeRecord;
            _primaryGrid.SizeChanged -= OnDataGridSizeChanged;
            _primaryGrid.SelectedItemsChanging -= _primaryGrid_SelectedItemsChanging;
            _primaryGrid.SelectedItemsChanged -= grid_SelectedItemsChanged;

            _primaryGrid.Loaded += PrimaryGridLoaded;
            _primaryGrid.InitializeRecord += PrimaryGridInitializeRecord;
            _primaryGrid.SizeChanged += OnDataGridSizeChanged;
            _primaryGrid.SelectedItemsChanging += _primaryGrid_SelectedItemsChanging;
            _primaryGrid.SelectedItemsChanged += grid_SelectedItemsChanged;


            var dragCanvas = (GetTemplateChild(DragCanvasPartName) as Canvas);
            if (dragCanvas == null)
                throw new Exception("Drag canvas part not found.");
            _dragCanvas = dragCanvas;
            _dragCanvas.MouseLeftButtonUp -= DragCanvasMouseLeftButtonUp;
            _dragCanvas.DragLeave -= DragCanvasDragLeave;
            _dragCanvas.MouseEnter -= DragCanvasMouseEnter;
            _dragCanvas.MouseLeftButtonUp += DragCanvasMouseLeftButtonUp;
            _dragCanvas.DragLeave += DragCanvasDragLeave;
            _dragCanvas.MouseEnter += DragCanvasMouseEnter;

            var dragIndicator = GetTemplateChild(DragIndicatorPartName) as Rectangle;
            if (dragIndicator == null)
                throw new Exception("Drag indicator part not found.");
            _dragIndicator = dragIndicator;

            this.SizeChanged -= CaseListGridControlSizeChanged;
            this.SizeChanged += CaseListGridControlSizeChanged;

            // Setup Grid
            SubscribeToEvents(_primaryGrid);

            // Binds the Delete key on the grid to DeleteCommand only if the command is already set
            // when the template is applied.
            if (DeleteCommand != null && _primaryGrid != null)
                _primaryGrid.InputBindings.Add(new KeyBinding(DeleteCommand, Key.Delete, ModifierKeys.None));

            if (SortedFields == null)
                return;
            // Configure leaves the grid's DataSource null, so SetDataSource must follow it. The
            // order matters because layouts have to exist before records are generated from the
            // table.
            Configure();
            SetDataSource(ItemsSource);

            UpdateActiveInGrids(ActiveItem);
            // Locates and expands the path to the current case. Its Tag is set to "ReadOnly" or
            // "Active" from the current case's read-only state.
            _lastActiveRecordPrimary = LocateActiveCaseRecordFromMap(_primaryGrid, true);

            if (this._lastActiveRecordPrimary != null)
                this._lastActiveRecordPrimary.Tag = CurrentCaseCl.Instance.IsReadOnly ? "ReadOnly" : "Active";
        }

        /// <summary>
        /// Gatekeeper for selection changes the grid starts itself. The first change after a user
        /// selection (ManualSelection) passes unchecked and consumes the flag. Otherwise the change
        /// goes through as soon as one newly selected case row has an id (first column, cast to
        /// int) that is not already in SelectedItems. In every other case it is cancelled,
        /// including a new selection with no records or with rows that are all already selected.
        /// </summary>
        private void _primaryGrid_SelectedItemsChanging(object sender, SelectedItemsChangingEventArgs e)
        {
            if (ReportViewModel.Instance.ManualSelection)
            {
                // This is used to fix zoom set to won't keep selections
                ReportViewModel.Instance.ManualSelection = false;
                return;
            }

            // better to make this targeted to the main case list
            if ((!(sender is XamDataGrid)))
                return;

            foreach (var record in e.NewSelection.Records)
            {
                if (record != null)
                {
                    if (record is DataRecord dataRecord)
                        if (dataRecord.DataItem is System.Data.DataRowView dView)
                        {
                            var id = (int)dView.Row[0];
                            if (!SelectedItems.ContainsKey(id))
                                return;
                        }
                }
            }
            e.Cancel = true;
        }

        /// <summary>
        /// Only user-driven changes are copied back into SelectedItems. Changes made by
        /// MakeSelection are skipped through _selectionChangedProgramatically. Setting
        /// ManualSelection lets the next SelectedItemsChanging pass through once.
        /// </summary>
        private void grid_SelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
        {
            var grid = sender as XamDataGrid;
            if (!_selectionChangedProgramatically)
            {
                ReportViewModel.Instance.ManualSelection = true;
                ResetSelectedCases(grid);
            }
        }

        /// <summary>
        /// Builds a new selection dictionary from the grid's selected records. Non-data records and
        /// deleted or detached rows are skipped. A row already added is not added again. Each row
        /// is keyed by its first column cast to int. An empty result leaves SelectedItems
        /// unchanged. The assignment is wrapped in _selectionChangedByGrid so
        /// OnSelectedItemsChanged does not push the same selection back into the grid.
        /// </summary>
        private void ResetSelectedCases(XamDataGrid grid)
        {
            if (grid == null)
                return;


            Dictionary<int, DataRow> selectedCases = new Dictionary<int, DataRow>();

            if (grid.SelectedItems != null)
            {
                foreach (Record record in grid.SelectedItems.Records)
                {
                    var dataRecord = record as DataRecord;
                    if (dataRecord == null)
                        continue;

                    if (dataRecord.DataItem is System.Data.DataRowView dView
                        && dView.Row.RowState != DataRowState.Detached && dView.Row.RowState != DataRowState.Deleted)
                        if (!selectedCases.ContainsValue(dView.Row))
                        {
                            // Fetches the record again for the row's data item and marks it
                            // selected before the row is added to the dictionary.
                            var record2 = grid.GetRecordFromDataItem(dataRecord.DataItem, true) as Record;
                            record2.IsSelected = true;
                            selectedCases.Add((int)dView.Row.ItemArray[0], dView.Row);
                        }

                }
            }

            if (selectedCases.Count > 0)
            {
                _selectionChangedByGrid = true;
                SelectedItems = selectedCases;
                _selectionChangedByGrid = false;
            }
        }

        /// <summary>
        /// Each resize of the grid triggers a clip pass over its visible records.
        /// </summary>
        private void OnDataGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // See http://www.igniteui.com/help/xamdatagrid-clipping-issue
            ClipVisibleRecords(sender as XamDataGrid);
        }

        /// <summary>
        /// Clips the records panel to a whole number of row heights so a partly visible last row is
        /// not drawn. The row height is the tallest visible child, or 20 if none is taller. The
        /// height starts at children × unitStep + 1 and drops one unitStep at a time until it fits
        /// the panel. Example: with 25 children, row height 22 and a panel 410 tall, 551 drops to
        /// 397, so the clip is 397 high. No clip is set when scrolled to the bottom, when the panel
        /// fits one row or less, or when the result is a single row.
        /// </summary>
        private void ClipVisibleRecords(XamDataGrid dataGrid)
        {
            // Optimization: only do this logic while the grid is visible (current active tab or while loading).
            if (dataGrid == null || !dataGrid.IsVisible || dataGrid.ActualHeight < 2d)
                return;

            var panel = dataGrid.ScrollInfo as Panel;
            if (panel == null)
                return;

            // If the vertical offset equals the scroll wheel, just unclip.
            var verticalMax = dataGrid.ScrollInfo.ExtentHeight - dataGrid.ScrollInfo.ViewportHeight;
            if (dataGrid.ScrollInfo.VerticalOffset >= verticalMax)
            {
                panel.Clip = null;
                return;
            }

            // Calculate clip rect.
            IList children;
            // A recycling panel keeps its realized rows in ChildElements rather than Children, so
            // the element list is read from whichever the panel type provides.
            var virtualizingPanel = panel as RecyclingItemsPanel;
            if (virtualizingPanel != null)
            {
                children = virtualizingPanel.ChildElements;
            }
            else
            {
                children = panel.Children;
            }

            double unitStep = 20;

            foreach (var child in children)
            {
                var elem = child as FrameworkElement;
                if (elem != null && elem.IsVisible && elem.ActualHeight > unitStep)
                    unitStep = elem.ActualHeight;
            }

            if (panel.ActualHeight <= unitStep)
            {
                panel.Clip = null;
                return;
            }

            var height = panel.ActualHeight;

            // Select a variable that is a factor of children.Count + nearest multiple of unitHeight to visibleheight.
            var heightVisible = (unitStep * children.Count) + 1;
            while (heightVisible > height)
                heightVisible = heightVisible - unitStep;

            if (heightVisible <= unitStep)
            {
                panel.Clip = null;
                return;
            }

            // Get the rect geometry to clip to and freeze it for performance.
            var clip = new RectangleGeometry(new Rect(0, 0, panel.ActualWidth, heightVisible));
            // Freezing makes the geometry read-only before it is assigned as the panel's clip.
            clip.Freeze();

            panel.Clip = clip;
        }

        /// <summary>
        /// True only after SetIsMainWindowCasesList. When false, the context menu is suppressed,
        /// persistence is disabled through the grid Tag, and Ctrl+A is routed to the view model
        /// command.
        /// </summary>
        private bool _isMainWindowCasesList;

        /// <summary>
        /// Sets the main window cases list.  For persistence and keyboard navigation.
        /// </summary>
        public void SetIsMainWindowCasesList()
        {
            // Adds a persistence behavior that uses DataGridPersistenceProvider.Instance to the
            // control's Interaction behaviors. It is added each time this method is called and the
            // behavior collection exists.
            _isMainWindowCasesList = true;
            var behaviors = Interaction.GetBehaviors(this);

            if (behaviors != null)
            {
                var persistenceBehavior = new CasesListPersistenceBehavior();
                persistenceBehavior.Providers.Add(DataGridPersistenceProvider.Instance);
                behaviors.Add(persistenceBehavior);
            }
        }

        /// <summary>
        /// Setting Handled stops the menu from opening. This always happens during a drag, and
        /// after the base call it happens for every instance other than the main window list.
        /// </summary>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            if (DragDropManager.IsDragging)
            {
                e.Handled = true;
                return;
            }

            base.OnContextMenuOpening(e);

            if (!_isMainWindowCasesList)
                e.Handled = true;
        }

        /// <summary>
        /// Runs its set-up once per control, guarded by _primaryGridLoaded. It registers the login
        /// handler, finds the scroll viewer and vertical scroll bar inside the grid's visual tree,
        /// sizes the drag indicator and initializes the header behavior. A failure is logged rather
        /// than thrown. In every case, including the early return when HeaderBehavior is null, the
        /// finally block scrolls to ActiveItem.
        /// </summary>
        private void PrimaryGridLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_primaryGridLoaded)
                    return;

                var _case = _primaryCaseCollection.Count;
                _primaryGridLoaded = true;
                _scrollToTop = true;
                // The handler is removed before it is added so "Login_Success" is never registered
                // twice for this control.
                _lclEvent?.removeEventHandler(_onLoginAttempt);
                _lclEvent?.addEventItem("Login_Success", _onLoginAttempt);

                if (!_isMainWindowCasesList)
                {
                    // disable persistence when in report pane
                    _primaryGrid.Tag = "NoPersistence";

                    // handle select all outside of the component
                    CommandBindings.Add(new CommandBinding(SelectAll, (CaseListViewModel.Instance.CaseSelectAllCommand)));
                    // SelectAll is a static command, so this gesture goes onto the shared command
                    // each time a non-main instance loads for the first time.
                    SelectAll.InputGestures.Add(new KeyGesture(Key.A, ModifierKeys.Control));
                }

                var scrollViewer = VisualTreeHelperExtensions.GetDescendantByName(_primaryGrid, PrimaryScrollViewerPartName) as ScrollViewer;
                if (scrollViewer == null)
                    throw new Exception("Primary scroll viewer part not found.");
                
                _primaryScrollViewer = scrollViewer;

                var verticalScrollBar = VisualTreeHelperExtensions.GetDescendantByName(_primaryGrid, VerticalScrollBarPartName) as ScrollBar;
                if (verticalScrollBar == null)
                    throw new Exception("Primary vertical scroll bar not found.");
                
                _primaryVerticalScrollBar = verticalScrollBar;

                // Needs _primaryVerticalScrollBar, so it can only do anything once the scroll bar
                // has been found above.
                UpdateDragIndicatorWidth();
                if (HeaderBehavior == null)
                    return;

                HeaderBehavior.Initialize();
            }
            catch (Exception exp)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, nameof(CaseListGridControl) + ".PrimaryGridLoaded", new StackFrame(0, true).GetFileLineNumber(), exp);
            }
            finally
            {
                if (ActiveItem != null)
                    ScrollIntoView(ActiveItem);

            }
        }

        /// <summary>
        /// Caches every data record the grid initializes. Only root records (nesting depth 0),
        /// which is where the grand-total row sits, are pinned to the top and expanded so the whole
        /// hierarchy below them is reachable.
        /// </summary>
        private void PrimaryGridInitializeRecord(object sender, InitializeRecordEventArgs e)
        {
            if (!(sender is XamDataGrid))
                return;

            var dataRecord = e.Record as DataRecord;
            if (dataRecord == null)
                return;

            CachePrimaryRecord(dataRecord);

            if (e.Record.NestingDepth != 0)
                return;

            e.Record.FixedLocation = FixedRecordLocation.FixedTop;
            e.Record.IsExpanded = true;

        }

        /// <summary>
        /// Stores the record in the dictionary for its table ("Blinds", "SubTotals" or "CaseList").
        /// The key is DataRowComparer's hash of the row's values, so a record is found later only
        /// while the row's values still hash the same. Rows with equal values share one entry, and
        /// the last one cached wins. Rows whose hash is 0, rows from other tables, and deleted or
        /// detached rows are not cached.
        /// </summary>
        private void CachePrimaryRecord(DataRecord dataRecord)
        {
            if (dataRecord == null)
                return;

            try
            {
                var item = dataRecord.DataItem as DataRowView;
                if (item == null || item.Row == null ||
                    item.Row.RowState == DataRowState.Detached || item.Row.RowState == DataRowState.Deleted)
                {
                    return;
                }

                var rowHash = DataRowComparer.Default.GetHashCode(item.Row);

                if (rowHash == 0)
                    return;

                var rowKey = item.Row.Table.TableName;
                if (rowKey == "Blinds")
                {
                    // Removing the entry before adding it makes this a replace, because a
                    // re-initialized record for the same row must not make Add throw on a
                    // duplicate key.
                    if (_primaryBlindCollection.ContainsKey(rowHash))
                        _primaryBlindCollection.Remove(rowHash);

                    _primaryBlindCollection.Add(rowHash, dataRecord);

                    // While the blind row's saved IsExpanded value is applied, the row sits in
                    // _primaryLockedItems. GridRecordExpanded and GridRecordCollapsed then ignore
                    // the event it raises and do not write it back into ExpandedItems.
                    if (!_primaryLockedItems.Contains(item))
                    {
                        _primaryLockedItems.Add(item);
                        dataRecord.IsExpanded = (bool)item["IsExpanded"];
                        _primaryLockedItems.Remove(item);
                    }
                }
                else if (rowKey == "SubTotals")
                {
                    if (_primarySubTotalCollection.ContainsKey(rowHash))
                        _primarySubTotalCollection.Remove(rowHash);

                    _primarySubTotalCollection.Add(rowHash, dataRecord);
                    // For subtotals, _updatingView is used as the guard instead of the locked
                    // list. The restored expansion state therefore does not reach
                    // UpdateExpandedItemsProperty, and a nested initialization does not reset the
                    // flag early.
                    if (!_updatingView)
                    {
                        _updatingView = true;
                        dataRecord.IsExpanded = (bool)item["IsExpanded"];
                        _updatingView = false;
                    }

                }
                else if (rowKey == "CaseList")
                {
                    if (_primaryCaseCollection.ContainsKey(rowHash))
                        _primaryCaseCollection.Remove(rowHash);

                    _primaryCaseCollection.Add(rowHash, dataRecord);
                }
            }
            catch (Exception exp)
            {
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, nameof(CaseListGridControl) + ".CachePrimaryRecord", new StackFrame(0, true).GetFileLineNumber(), exp);
            }
        }

        /// <summary>
        /// The drag indicator width tracks the control width minus the vertical scroll bar.
        /// </summary>
        private void CaseListGridControlSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateDragIndicatorWidth();
        }

        /// <summary>
        /// Applies outside changes to ExpandedItems to the cached grid records. Changes made by
        /// UpdateExpandedItemsProperty are skipped. _updatingView is held so the expand and
        /// collapse events raised here are not copied back. Reset collapses all records. Add and
        /// Remove act only on rows found in the caches. Other actions change nothing.
        /// </summary>
        private void ExpandedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_updatingExpansionProperty)
                return;

            _updatingView = true;

            if (e.Action == NotifyCollectionChangedAction.Reset)
                _primaryGrid.Records.CollapseAll(true);
            else if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
            {
                foreach (DataRow row in e.NewItems)
                {
                    Record record = GetRecordFromDictionary(row, _primaryGrid);
                    if (record != null)
                        record.IsExpanded = true;
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
            {
                foreach (DataRow row in e.OldItems)
                {
                    Record record = GetRecordFromDictionary(row, _primaryGrid);
                    if (record != null)
                        record.IsExpanded = false;
                }
            }

            _updatingView = false;
        }

        /// <summary>
        /// Cancels every sort request from the grid, so column order and sorting come only from
        /// SortedFields.
        /// </summary>
        private void GridSorting(object sender, SortingEventArgs e)
        {
            e.Cancel = true;
        }

        private bool IsKeyboardNavigationKey(Key key)
        {
            return key == Key.Prior
                || key == Key.Next
                || key == Key.Home
                || key == Key.End
                || key == Key.Return;
        }

        /// <summary>
        /// Replaces the grid's own handling of PgUp, PgDn, Home, End and Enter for this hierarchy.
        /// PgUp and PgDn with Shift or Ctrl are left to the grid. Enter makes the active case
        /// current but is not marked handled, so the grid still sees it.
        /// </summary>
        private void GridKeyDown(object sender, KeyEventArgs e)
        {
            var grid = sender as XamDataGrid;
            if (grid == null)
                return;

            if (!IsKeyboardNavigationKey(e.Key))
                return;

            var hasGroups = SortedFields != null && SortedFields.HasGroups;
            var scrollViewer = _primaryScrollViewer; // best effort - may not be completely accurate
            switch (e.Key)
            {
                case Key.Prior: // PgUp
                    if (PHDWinWPFHelper.ShiftKeyIsDown || PHDWinWPFHelper.ControlKeyIsDown)
                        return;

                    grid.ExecuteCommand(DataPresenterCommands.RecordPageAbove);
                    e.Handled = true;
                    break;
                case Key.Next: // PgDn
                    if (PHDWinWPFHelper.ShiftKeyIsDown || PHDWinWPFHelper.ControlKeyIsDown)
                        return;

                    // Example: ScrollableHeight 100 and ViewportHeight 20 give a threshold of 81.
                    // An offset of 85 counts as at the end and jumps to the last record overall,
                    // while 50 takes the page-by-page path below.
                    if (scrollViewer != null && (scrollViewer.VerticalOffset > scrollViewer.ScrollableHeight - scrollViewer.ViewportHeight + 1))
                    {
                        // Even when there are records extending beyond the view, if we are at the bottom of the scrollbar
                        // then we can move to the end of the scrollbar (RecordLastOverall). Scrolling to more records down
                        // from the bottom has a delay becuase the infragistics control is so slow. It may be at the
                        // bottom already, but the indicator jets down from a timer being recalculated with how many
                        // records it might display with a delay. So if we are at the end and tap once again 700ms later,
                        // for example, there could be a new set of records displayed as they get to the scroll end and
                        // more records become visible into view. This prevents that.
                        grid.ExecuteCommand(DataPresenterCommands.RecordLastOverall);
                    }
                    else
                    {
                        // Infragistics recipe: https://code.infragistics.com/online/default.aspx?page=WPFDP_ScrollActiveRecordOnScreen
                        // Purpose: If I select from the bottom by pressing the down key, the grid will not scroll down
                        // to the next page. Select the last record in view. Move active record down one. Scroll to the
                        // next page up. The selection moves but the grid does not scroll. Select the first record
                        // in view, move one higher, and the grid will scroll to the selected record. The selection
                        // will now be centered in the grid.
                        grid.ExecuteCommand(DataPresenterCommands.RecordLastDisplayed);
                        grid.ExecuteCommand(DataPresenterCommands.RecordPageBelow);
                        grid.ExecuteCommand(DataPresenterCommands.RecordFirstDisplayed);
                        grid.ExecuteCommand(DataPresenterCommands.RecordPrevious);
                    }
                    e.Handled = true;
                    break;
                case Key.Home: // Ctrl + Home
                    // The shortcut applies only with grouping on and a scrollable height above
                    // 1000. Otherwise the command goes to the first record overall and then one
                    // further.
                    if (hasGroups && scrollViewer != null && scrollViewer.ScrollableHeight > 1000)
                    {
                        // Optimization: when display toggled, grouping can be 1m+ records long and Home is slow.
                        grid.ExecuteCommand(DataPresenterCommands.RecordFirstDisplayed);
                    }
                    else
                    {
                        // RecordNext leaves the active record on the one after the first record
                        // overall.
                        grid.ExecuteCommand(DataPresenterCommands.RecordFirstOverall);
                        grid.ExecuteCommand(DataPresenterCommands.RecordNext);
                    }
                    e.Handled = true;
                    break;
                case Key.End: // Ctrl + End
                    if (hasGroups && scrollViewer != null && scrollViewer.ScrollableHeight > 1000)
                    {
                        // Optimization: when display toggled, grouping can be 1m+ records long and End is slow.
                        grid.ExecuteCommand(DataPresenterCommands.RecordLastDisplayed);
                    }
                    else
                    {
                        grid.ExecuteCommand(DataPresenterCommands.RecordLastOverall);
                    }
                    e.Handled = true;
                    break;
                case Key.Return: // Ctrl + Enter
                    UpdateActiveItemProperty(grid);
                    break;
            }
        }

        /// <summary>
        /// When false, a double-click still activates the record in the grid but does not change
        /// ActiveItem.
        /// </summary>
        public bool AllowCaseChange
        {
            get { return _allowCaseChange; }
            set { _allowCaseChange = value; }
        }

        /// <summary>
        /// Double-clicks on a Rectangle or Path, on header records, on records with no data item
        /// and during a drag are ignored. Otherwise the record becomes the grid's active item and
        /// _doubleClick is set. UpdateActiveInGrids consumes that flag and then skips scrolling.
        /// The flag is set even when AllowCaseChange stops the ActiveItem update, and it stays set
        /// until the next UpdateActiveInGrids or UpdateInterActiveInGrids call.
        /// </summary>
        private void GridMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (DragDropManager.IsDragging)
            {
                e.Handled = true;
                return;
            }

            var dependencyObject = e.OriginalSource as DependencyObject;
            if (dependencyObject == null ||
                dependencyObject.IsTypeOf<Rectangle>() ||
                dependencyObject.IsTypeOf<System.Windows.Shapes.Path>())
            {
                return;
            }

            var grid = (XamDataGrid)sender;
            if (grid == null)
                return;

            var recordPresenter = Utils.FindAncestor<DataRecordPresenter>(dependencyObject);
            if (recordPresenter == null)
                return;

            if (recordPresenter.DataRecord.RecordType == RecordType.HeaderRecord)
                return;

            var dataItem = recordPresenter.DataRecord.DataItem;
            if (dataItem == null)
                return;

            grid.ActiveDataItem = dataItem;
            _doubleClick = true;

            if (!AllowCaseChange)
                return;

            UpdateActiveItemProperty(sender as XamDataGrid);
        }

        /// <summary>
        /// Right-clicking an unselected case row makes it the only selected and active record
        /// before the context menu opens, so menu commands act on that row. Headers, group-by rows,
        /// rows already selected in the grid or flagged by their IsSelected column, rows without
        /// that column, and rows from other tables leave the selection alone.
        /// </summary>
        private void GridMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (DragDropManager.IsDragging)
            {
                e.Handled = true;
                return;
            }

            var grid = sender as XamDataGrid;
            if (grid == null)
                return;

            var dependencyObject = e.OriginalSource as DependencyObject;
            if (dependencyObject == null)
                return;

            RecordPresenter recordPresenter = dependencyObject.GetAncestorByType<RecordPresenter, RecordListControl>();
            if (recordPresenter == null || recordPresenter.Record is HeaderRecord || recordPresenter.Record is GroupByRecord)
                return;

            DataRecord dataRecord = recordPresenter.Record as DataRecord;
            if (dataRecord == null)
                return;

            // if row already selected, leave alone
            if (dataRecord.IsSelected)
                return;

            var item = dataRecord.DataItem as DataRowView;
            if (item == null || item.Row == null || !DataGridHelper.HasColumn(item.Row, "IsSelected")
                || (item.Row.RowState == DataRowState.Detached || item.Row.RowState == DataRowState.Deleted))
            {
                return;
            }

            if ((bool)item.Row["IsSelected"])
                return;

            if (item.Row.Table.TableName != "CaseList")
                return;

            grid.SelectedItems.Records.Clear();
            dataRecord.IsSelected = true;
            dataRecord.IsActive = true;
        }

        /// <summary>
        /// Expansion changes are written to ExpandedItems unless CachePrimaryRecord is restoring a
        /// locked blind row or _updatingView marks the change as coming from this control.
        /// </summary>
        private void GridRecordCollapsed(object sender, RecordCollapsedEventArgs e)
        {
            DataRecord rec = e.Record as DataRecord;
            if (rec != null)
            {
                DataRowView item = rec.DataItem as DataRowView;
                if (item != null && (item.Row.RowState != DataRowState.Deleted && item.Row.RowState != DataRowState.Detached) && _primaryLockedItems.Contains(item))
                {
                    return;
                }
            }

            if (!_updatingView)
                UpdateExpandedItemsProperty(sender as XamDataGrid, e.Record);
        }

        private void GridRecordExpanded(object sender, RecordExpandedEventArgs e)
        {
            DataRecord rec = e.Record as DataRecord;
            if (rec != null)
            {
                DataRowView item = rec.DataItem as DataRowView;
                if (item != null && (item.Row.RowState != DataRowState.Deleted && item.Row.RowState != DataRowState.Detached) && _primaryLockedItems.Contains(item))
                {
                    return;
                }
            }

            if (!_updatingView)
                UpdateExpandedItemsProperty(sender as XamDataGrid, e.Record);
        }

        /// <summary>
        /// Releasing the left button over the drag canvas collapses it.
        /// </summary>
        private void DragCanvasMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _dragCanvas.Visibility = Visibility.Collapsed;
        }

        private void DragCanvasDragLeave(object sender, DragEventArgs e)
        {
            _dragIndicator.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Entering the canvas while _dragging is set ends that state and collapses the canvas.
        /// </summary>
        private void DragCanvasMouseEnter(object sender, MouseEventArgs e)
        {
            if (!_dragging)
                return;

            _dragging = false;
            _dragCanvas.Visibility = Visibility.Collapsed;
        }


        /// <summary>
        /// Rows from the "Blinds" and "TotalBlind" tables count as parents; rows from every other
        /// table, cases included, do not.
        /// </summary>
        public bool IsParentRecord(DataRowView dataRow)
        {
            if (dataRow.Row.Table.TableName == "Blinds"
                || dataRow.Row.Table.TableName == "TotalBlind")
                return true;

            return false;
        }

        /// <summary>
        /// Binds the enclosing cell panel's Width to the ActualWidth of the blind cell's
        /// "BlindCellMainLayout" element, so the panel follows that element's size. The handler is
        /// attached to the blind cell style in InitializeBlindFieldLayout.
        /// </summary>
        private void BlindCellLoaded(object sender, RoutedEventArgs e)
        {
            var cell = sender as FrameworkElement;
            if (cell == null)
                return;

            var blindCellMainLayout = PHDWinWPFHelper.GetDescendantByName(cell, "BlindCellMainLayout");
            if (blindCellMainLayout == null)
                return;

            var panel = PHDWinWPFHelper.GetVisualParent<VirtualizingDataRecordCellPanel>(blindCellMainLayout);
            if (panel == null)
                return;

            panel.SetBinding(FrameworkElement.WidthProperty, new Binding
            {
                Source = blindCellMainLayout,
                Path = new PropertyPath("ActualWidth")
            });
        }

        /// <summary>
        /// Removes the width binding set in BlindCellLoaded so the panel no longer follows an
        /// element that has left the tree.
        /// </summary>
        private void BlindCellUnloaded(object sender, RoutedEventArgs e)
        {
            var cell = sender as FrameworkElement;
            if (cell == null)
                return;

            var blindCellMainLayout = PHDWinWPFHelper.GetDescendantByName(cell, "BlindCellMainLayout");
            if (blindCellMainLayout == null)
                return;

            var panel = PHDWinWPFHelper.GetVisualParent<VirtualizingDataRecordCellPanel>(blindCellMainLayout);
            if (panel == null)
                return;

            // Clear the binding on the panel
            BindingOperations.ClearBinding(panel, FrameworkElement.WidthProperty);
        }

        #endregion Events

        #region Unique Methods

        /// <summary>
        /// Rebuilds the grid's layouts from SortedFields. It clears sorting on the old case layout,
        /// detaches the data, drops all layouts, creates new ones with their parent links, adds the
        /// case columns and then registers the layouts for the current grouping mode. The grid
        /// shows no rows until SetDataSource runs again.
        /// </summary>
        private void Configure()
        {
            CleanCaseFieldLayout(_primaryCaseFieldLayout);
            _primaryGrid.DataSource = null;
            _primaryGrid.FieldLayouts.Clear();
            InitializeLayouts();
                GenerateCaseFieldLayout(_primaryCaseFieldLayout);
            AddFieldLayouts(_primaryGrid, _primaryTotalFieldLayoutGrouped, _primaryTotalFieldLayoutUnGrouped,
                           _primaryTotalSubTotalFieldLayout, _primaryBlindFieldLayout, _primarySubTotalFieldLayout, _primaryCaseFieldLayout);
        }

        /// <summary>
        /// Both total layouts use the key "TotalBlind", differing only in their relation fields.
        /// The blind layout carries relations to subtotals, nested blinds and cases.
        /// </summary>
        private void InitializeLayouts()
        {
            _primaryCaseFieldLayout = new FieldLayout();
            _primaryBlindFieldLayout = new FieldLayout();
            _primarySubTotalFieldLayout = new FieldLayout();
            _primaryTotalFieldLayoutGrouped = new FieldLayout();
            _primaryTotalFieldLayoutUnGrouped = new FieldLayout();
            _primaryTotalSubTotalFieldLayout = new FieldLayout();

            InitializeBlindFieldLayout(_primaryTotalFieldLayoutUnGrouped, "TotalBlind", new[] { "TotalBlind_To_SubTotals", "TotalBlind_To_Case" });
            InitializeBlindFieldLayout(_primaryTotalFieldLayoutGrouped, "TotalBlind", new[] { "TotalBlind_To_SubTotals", "TotalBlind_To_Blind" });
            InitializeSubTotalFieldLayout(_primaryTotalSubTotalFieldLayout, "SubTotals");

            InitializeBlindFieldLayout(_primaryBlindFieldLayout, "Blinds", new[]{"Blind_To_SubTotals", "Blind_To_Blind", "Blind_To_Case" });
            InitializeSubTotalFieldLayout(_primarySubTotalFieldLayout, "SubTotals");

            InitializeCaseFieldLayout(_primaryCaseFieldLayout);

            SetParentKeys();
        }

        /// <summary>
        /// Links each child layout to its parent layout key and relation name for the current mode.
        /// With groups: total → blinds and total subtotals, blinds → subtotals and cases. With
        /// subtotals only on the grand total: total → subtotals and cases. Otherwise only cases
        /// hang off the total. Both total layouts have the key "TotalBlind", so the last branch
        /// matches either one.
        /// </summary>
        private void SetParentKeys()
        {

            if (this.SortedFields.HasGroups)
            {
                _primaryBlindFieldLayout.ParentFieldLayoutKey =
                    _primaryTotalFieldLayoutGrouped.Key;
                _primaryBlindFieldLayout.ParentFieldName = "TotalBlind_To_Blind";

                _primaryTotalSubTotalFieldLayout.ParentFieldLayoutKey =
                    _primaryTotalFieldLayoutGrouped.Key;
                _primaryTotalSubTotalFieldLayout.ParentFieldName = "TotalBlind_To_SubTotals";

                _primarySubTotalFieldLayout.ParentFieldLayoutKey = _primaryBlindFieldLayout.Key;
                _primarySubTotalFieldLayout.ParentFieldName = "Blind_To_SubTotals";

                _primaryCaseFieldLayout.ParentFieldLayoutKey = _primaryBlindFieldLayout.Key;
                _primaryCaseFieldLayout.ParentFieldName = "Blind_To_Case";
                return;
            }

            if (this.SortedFields.OnlyGrandTotalHasSubTotals)
            {
                _primaryTotalSubTotalFieldLayout.ParentFieldLayoutKey =
                    _primaryTotalFieldLayoutUnGrouped.Key;
                _primaryTotalSubTotalFieldLayout.ParentFieldName = "TotalBlind_To_SubTotals";

                _primaryCaseFieldLayout.ParentFieldLayoutKey = _primaryTotalFieldLayoutUnGrouped.Key;
                _primaryCaseFieldLayout.ParentFieldName = "TotalBlind_To_Case";
                return;
            }

            _primaryCaseFieldLayout.ParentFieldLayoutKey =
                    _primaryTotalFieldLayoutGrouped.Key;
            _primaryCaseFieldLayout.ParentFieldName = "TotalBlind_To_Case";
        }

        /// <summary>
        /// Clears any sort state held by the previous case layout before it is replaced; before the
        /// first Configure there is none and nothing happens.
        /// </summary>
        private void CleanCaseFieldLayout(FieldLayout caseLayout)
        {
            if (caseLayout == null || caseLayout.Fields == null)
                return;

            caseLayout.SortedFields.Clear();
        }
        /// <summary>
        /// Adds one 150-pixel column per ordered sort field other than the fixed "Case Name", bound
        /// by ColumnIndex. The four percentage columns get the "P2" format, but a later check sets
        /// "0.00" on every double column, so "P2" is kept only when the column is not double in
        /// ClTableData. Date columns get a string converter. B-factor and decline columns also get
        /// NumericConverter.
        /// </summary>
        private void GenerateCaseFieldLayout(FieldLayout caseLayout)
        {
            caseLayout.Settings.LabelLocation = HeaderInData
                    ? LabelLocation.Default
                    : LabelLocation.SeparateHeader;
            caseLayout.Settings.AllowFieldMoving = AllowFieldMoving.Yes;

            foreach (SortFieldViewModel sfield in _orderedFields)
            {
                // Skip Case Name as this is a fixed field
                if (sfield.ColumnLabel == "Case Name")
                    continue;

                Field field = new Field
                {
                    Name = sfield.ColumnLabel,
                    Column = sfield.ColumnIndex,
                    Width = new FieldLength(150, FieldLengthUnitType.Pixel)
                };

                field.Format = sfield.ColumnLabel == "Gas Diff (%)" ||
                               sfield.ColumnLabel == "Oil Diff (%)" ||
                               sfield.ColumnLabel == "NGL Diff (%)" ||
                               sfield.ColumnLabel == "Gas Shrinkage (%)" ? "P2" : "";

                Field fieldLayoutField = field;
                if (ColumnIsNumber(sfield.ColumnLabel))
                {
                    fieldLayoutField.Settings.EditAsType = typeof(double?);

                    if (isBFactorOrDeclineColumn(sfield.ColumnLabel))
                    {
                        // Only these attached columns need to be converted to pretty format
                        fieldLayoutField.Converter = new NumericConverter();
                    }

                    fieldLayoutField.Format = "0.00";
                }

                if (ColumnIsDate(sfield.ColumnLabel))
                {
                    fieldLayoutField.Converter = new DateToStringConverter();
                    fieldLayoutField.ConverterParameter = "string";
                }

                caseLayout.Fields.Add(fieldLayoutField);
            }

            // Move fields to their correct places after all fields have been created
            foreach (SortFieldViewModel sortField in _orderedFields)
                caseLayout.Fields.Move(caseLayout.Fields[sortField.ColumnLabel].Index, sortField.Sequence);

        }
        /// <summary>
        /// Substring match, so any label containing "BFactor", "Initial Decline" or "Rpt Date
        /// Decline" qualifies.
        /// </summary>
        private bool isBFactorOrDeclineColumn(string colName)
        {
            return colName.Contains("BFactor")
                || colName.Contains("Initial Decline")
                || colName.Contains("Rpt Date Decline");
        }

        /// <summary>
        /// Looks up the column by exact name in the view model's table. It returns true only for
        /// columns typed double; other numeric types, missing columns and a null table give false.
        /// </summary>
        private bool ColumnIsNumber(string columnName)
        {
            bool retval = false;
            DataTable tableData = CaseListViewModel.Instance.ClTableData; // could be null
            if (tableData != null)
            {
                foreach (DataColumn col in tableData.Columns)
                {
                    if (col.ColumnName == columnName)
                    {
                        if (col.DataType == typeof(double))
                            retval = true;
                        break;
                    }
                }
            }
            return retval;
        }
        /// <summary>
        /// Same lookup as ColumnIsNumber, but true only for columns typed DateTime.
        /// </summary>
        private bool ColumnIsDate(string columnName)
        {
            bool retval = false;
            DataTable tableData = CaseListViewModel.Instance.ClTableData; // could be null
            if (tableData != null)
            {
                foreach (DataColumn col in tableData.Columns)
                {
                    if (col.ColumnName == columnName)
                    {
                        if (col.DataType == typeof(DateTime))
                            retval = true;
                        break;
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// The total-subtotal layout is always added. The other layouts depend on the mode: with
        /// groups, the grouped total, blind and subtotal layouts; with subtotals only on the grand
        /// total, the subtotal and ungrouped total layouts; otherwise just the ungrouped total. The
        /// case layout is always added last.
        /// </summary>
        private void AddFieldLayouts(XamDataGrid grid, FieldLayout totalFieldLayoutGrouped, FieldLayout totalFieldLayoutUnGrouped, FieldLayout totalSubTotalLayout,
                                     FieldLayout blindFieldLayout, FieldLayout subTotalFieldLayout, FieldLayout caseFieldLayout)
        {
            grid.FieldLayouts.Add(totalSubTotalLayout);

            if (SortedFields.HasGroups)
            {
                grid.FieldLayouts.Add(totalFieldLayoutGrouped);
                grid.FieldLayouts.Add(blindFieldLayout);
                grid.FieldLayouts.Add(subTotalFieldLayout);
            }
            else if (SortedFields.OnlyGrandTotalHasSubTotals)
            {
                grid.FieldLayouts.Add(subTotalFieldLayout);
                grid.FieldLayouts.Add(totalFieldLayoutUnGrouped);
            }
            else
            {
                grid.FieldLayouts.Add(totalFieldLayoutUnGrouped);
            }

            grid.FieldLayouts.Add(caseFieldLayout);


        }

        /// <summary>
        /// Sets up a non-selectable layout whose first field is an unbound star-width column fixed
        /// to the near edge. One named field is added per relation so the grid can expand into
        /// those child collections. The first field uses the blind cell style, if the resource
        /// exists.
        /// </summary>
        private void InitializeBlindFieldLayout(FieldLayout layout, string key, IEnumerable<string> relationFieldNames)
        {
            layout.Key = key;

            layout.Settings.SelectionTypeCell = SelectionType.None;
            layout.Settings.SelectionTypeField = SelectionType.None;
            layout.Settings.SelectionTypeRecord = SelectionType.None;
            layout.Settings.LabelLocation = LabelLocation.SeparateHeader;
            layout.FieldSettings.AllowResize = false;
            layout.Settings.AllowRecordFixing = AllowRecordFixing.Top;

            Field field = new Field();
            field.BindingType = BindingType.Unbound;
            field.Width = new FieldLength(1, FieldLengthUnitType.Star);
            field.FixedLocation = FixedFieldLocation.FixedToNearEdge;

            layout.Fields.Add(field);
            foreach (var relationFieldName in relationFieldNames)
                layout.Fields.Add(new Field { Name = relationFieldName });

            Style style = this.TryFindResource(BlindCellStyleName) as Style;
            if (style == null)
                return;

            // The style resource is shared, so the Loaded and Unloaded setters are added only
            // while it has no EventSetter at all; repeated Configure calls do not stack them.
            if (!style.Setters.Any(s => s is EventSetter))
            {
                style.Setters.Add(new EventSetter(Control.LoadedEvent, new RoutedEventHandler(BlindCellLoaded)));
                style.Setters.Add(new EventSetter(Control.UnloadedEvent, new RoutedEventHandler(BlindCellUnloaded)));
            }

            field.Settings.CellValuePresenterStyle = style;
        }

        /// <summary>
        /// Like the blind layout, but with expansion indicators shown only once a record is
        /// expanded (CheckOnExpand). The "SubTotals To SubTotals" child field is added only with
        /// groups or grand-total subtotals. Parent keys are set here only when parentLayout is
        /// passed.
        /// </summary>
        private void InitializeSubTotalFieldLayout(FieldLayout layout, string key, string parentLayout = null, string parentField = null)
        {
            layout.Key = key;

            layout.Settings.SelectionTypeRecord = SelectionType.None;
            layout.Settings.SelectionTypeCell = SelectionType.None;
            layout.Settings.SelectionTypeField = SelectionType.None;
            layout.Settings.LabelLocation = LabelLocation.SeparateHeader;
            layout.Settings.ExpansionIndicatorDisplayMode = ExpansionIndicatorDisplayMode.CheckOnExpand;
            layout.FieldSettings.AllowResize = false;

            if (parentLayout != null)
            {
                layout.ParentFieldName = parentField;
                layout.ParentFieldLayoutKey = parentLayout;
            }

            Field field = new Field();
            field.BindingType = BindingType.Unbound;
            field.Width = new FieldLength(1, FieldLengthUnitType.Star);
            field.FixedLocation = FixedFieldLocation.FixedToNearEdge;

            layout.Fields.Add(field);

            if (SortedFields.HasGroups || SortedFields.OnlyGrandTotalHasSubTotals)
                layout.Fields.Add(new Field("SubTotals To SubTotals"));

            var o = this.TryFindResource(SubTotalCellStyleName);
            if (o == null)
                return;

            field.Settings.CellValuePresenterStyle = o as Style;
        }

        /// <summary>
        /// The only layout with record selection (Extended), so only case rows can be selected. It
        /// starts with the fixed, unbound "Case Name" column at 250 pixels wide and at least 100;
        /// GenerateCaseFieldLayout adds the other columns.
        /// </summary>
        private void InitializeCaseFieldLayout(FieldLayout layout)
        {
            layout.Key = "CaseList";

            layout.Settings.SelectionTypeCell = SelectionType.None;
            layout.Settings.SelectionTypeField = SelectionType.None;
            layout.Settings.SelectionTypeRecord = SelectionType.Extended;
            layout.Settings.LabelLocation = HeaderInData
                    ? LabelLocation.Default
                    : LabelLocation.SeparateHeader;

            Field field = new Field();
            field.BindingType = BindingType.Unbound;
            field.Name = "Case Name";
            field.Width = new FieldLength(250, FieldLengthUnitType.Pixel);
            field.FixedLocation = FixedFieldLocation.FixedToNearEdge;
            field.Settings.CellMinWidth = 100;

            layout.Fields.Add(field);

            var o = this.TryFindResource(CaseNameCellStyleName);
            if (o == null)
                return;

            field.Settings.CellValuePresenterStyle = o as Style;
        }

        /// <summary>
        /// Generates the ordered fields.
        /// </summary>
        private void GenerateOrderedFields()
        {
            // Sorts the fields by Sequence and renumbers them from 0 without gaps. For example,
            // sequences 5, 2 and 9 become 0, 1 and 2 in that order. The renumbering changes the
            // SortFieldViewModel objects themselves.
            if (SortedFields == null)
                return;

            _orderedFields = SortedFields.OrderBy(field => field.Sequence).ToList();
            var size = _orderedFields.Count;
            for (int i = 0; i < size; i++)
            {
                _orderedFields[i].Sequence = i; // best effort
            }
        }

        /// <summary>
        /// Updates the expanded items property.
        /// </summary>
        /// <param name="record">The record.</param>
        private void UpdateExpandedItemsProperty(XamDataGrid grid, Record record)
        {
            //  Skip this logic when we are programatically changing the expanded property
            _updatingExpansionProperty = true;
            // Both flags are set for the whole update. _updatingExpansionProperty makes
            // ExpandedItemsCollectionChanged skip the Add or Remove made below, and _updatingView
            // stops the cached record's IsExpanded change from coming back here.
            _updatingView = true;

            XamDataGrid dataGrid = _primaryGrid;

            DataRecord dataRecord = record as DataRecord;
            if (dataRecord != null)
            {
                DataRowView item = dataRecord.DataItem as DataRowView;
                if (item != null && (item.Row.RowState != DataRowState.Deleted && item.Row.RowState != DataRowState.Detached))
                {
                    // Copies the expansion state onto the cached record for the same row, which
                    // may be a different Record object from the one that raised the event.
                    Record _rec = GetRecordFromDictionary(item.Row, dataGrid);
                    if (_rec != null)
                        _rec.IsExpanded = record.IsExpanded;

                    if (record.IsExpanded)
                        ExpandedItems.Add(item.Row);
                    else
                        ExpandedItems.Remove(item.Row);
                }
            }

            _updatingView = false;
            _updatingExpansionProperty = false;
        }

        /// <summary>
        /// Updates the active item property.
        /// </summary>
        /// <param name="grid">The grid.</param>
        private void UpdateActiveItemProperty(XamDataGrid grid)
        {
            // Makes the grid's active case row the control's ActiveItem. If the active row is a
            // blind, the record is expanded and the view model picks its first case instead. Rows
            // from other tables, deleted or detached rows, and non-data records are ignored.
            if (grid == null)
                return;

            if (grid.ActiveDataItem == null || !(grid.ActiveRecord is DataRecord))
            {
                return;
            }

            var item = grid.ActiveDataItem as DataRowView;
            if (item == null || (item.Row.RowState == DataRowState.Deleted || item.Row.RowState == DataRowState.Detached))
                return;

            if (item.Row.Table.TableName != "CaseList")
            {
                if (item.Row.Table.TableName == "Blinds")
                {
                    grid.ActiveRecord.IsExpanded = true;
                    CaseListViewModel.Instance.BlindSelectFirst(item);
                }
                return;
            }

            ActiveItem = item.Row;
        }



        /// <summary>
        /// Public counterpart of UpdateActiveInGrids. It also consumes _doubleClick and moves the
        /// Tag from the previous active record to the new one. The new Tag is "ReadOnly" or
        /// "Active" from the current case's state, and there is no retry timer. It returns true
        /// only when the call is not a double-click and the grid has records.
        /// </summary>
        public bool UpdateInterActiveInGrids(DataRow dataItem)
        {
            if (_primaryGrid == null)
                return false;

            bool noupdate = _doubleClick;
            _doubleClick = false;

            if (_lastActiveRecordPrimary != null)
                _lastActiveRecordPrimary.Tag = string.Empty;

            if (dataItem == null)
                return false;

            _lastActiveRecordPrimary = LocateActiveCaseRecordFromMap(_primaryGrid, true);

            if (this._lastActiveRecordPrimary != null)
                this._lastActiveRecordPrimary.Tag = CurrentCaseCl.Instance.IsReadOnly ? "ReadOnly" : "Active";

            if (noupdate)
                return false;

            return _primaryGrid.Records.Count > 0;
        }
        /// <summary>
        /// Updates the active in grids.
        /// </summary>
        /// <param name="dataItem">The data item.</param>
        private bool UpdateActiveInGrids(DataRow dataItem)
        {
            // A non-null row always starts a lookup of the active case record. If the record
            // cannot be found yet, for example because records have not been generated, a
            // 0.1-second timer retries the lookup and stops once the record is found and tagged
            // "Active". The return value tells OnActiveItemChanged whether to scroll.
            bool noupdate = _doubleClick;
            _doubleClick = false;

            if (_lastActiveRecordPrimary != null)
                _lastActiveRecordPrimary.Tag = string.Empty;

            if (dataItem == null)
                return false;

            _lastActiveRecordPrimary = LocateActiveCaseRecordFromMap(_primaryGrid, true);

            if (this._lastActiveRecordPrimary != null)
                this._lastActiveRecordPrimary.Tag = "Active";
            else
            {
                var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(.1) };
                timer.Start();
                timer.Tick += (s, args) =>
                    {
                        _lastActiveRecordPrimary = LocateActiveCaseRecordFromMap(_primaryGrid, true);
                        if (this._lastActiveRecordPrimary == null)
                            return;

                        this._lastActiveRecordPrimary.Tag = "Active";
                        timer.Stop();
                    };
            }

            if (noupdate)
                return false;

            return _primaryGrid.Records.Count > 0;
        }

        /// <summary>
        /// Subscribes to events for a XamDataGrid.
        /// </summary>
        /// <param name="grid">The grid.</param>
        private void SubscribeToEvents(XamDataGrid grid)
        {
            // Each grid handler is removed before it is added so calling this again on the same
            // grid leaves one subscription per event.
            grid.Sorting -= GridSorting;
            grid.MouseDoubleClick -= GridMouseDoubleClick;
            grid.MouseRightButtonDown -= GridMouseRightButtonDown;

            grid.PreviewKeyDown -= GridKeyDown;

            grid.RecordExpanded -= GridRecordExpanded;
            grid.RecordCollapsed -= GridRecordCollapsed;

            grid.Sorting += GridSorting;
            grid.MouseDoubleClick += GridMouseDoubleClick;
            grid.MouseRightButtonDown += GridMouseRightButtonDown;
            grid.PreviewKeyDown += GridKeyDown;
            grid.RecordExpanded += GridRecordExpanded;
            grid.RecordCollapsed += GridRecordCollapsed;
        }

        /// <summary>
        /// The record caches are cleared because the grid builds new records for the new view and
        /// re-caches them during InitializeRecord. A null source becomes an empty table's view, so
        /// the grid shows no rows instead of the old data.
        /// </summary>
        private void SetDataSource(object newDataSource)
        {
            // note: These collections are used to keep track of records regardless
            // of their association with the grids themselves. (Performance Improvement)
            _primaryBlindCollection.Clear();
            _primarySubTotalCollection.Clear();
            _primaryCaseCollection.Clear();

            if (newDataSource == null)
            {
                _primaryGrid.DataSource = new DataTable().DefaultView;
                return;
            }

            _primaryGrid.DataSource = ((DataTable)newDataSource).DefaultView;
        }

        /// <summary>
        /// Example: a control 500 wide with a scroll bar 17 wide gives 500 − 17 − 2 = 481. Results
        /// of 2 or less fall back to a width of 2.
        /// </summary>
        private void UpdateDragIndicatorWidth()
        {
            if (_primaryVerticalScrollBar == null)
                return;

            if (ActualWidth - _primaryVerticalScrollBar.ActualWidth - 2 > 2)
                _dragIndicator.Width = (ActualWidth - _primaryVerticalScrollBar.ActualWidth - 2);
            else
                _dragIndicator.Width = 2;
        }

        private void ScrollIntoView(object dataItem)
        {
            DataRow ltDataRow = dataItem as DataRow;
            ScrollIntoView(_primaryGrid, ltDataRow);
        }
        /// <summary>
        /// Polls every 0.1 seconds until the grid has laid out its extent; a near-zero extent on a
        /// grid taller than 52 means layout has not finished. It then brings the case record into
        /// view. If the record was not visible, or was in the last two visible positions, or
        /// _scrollToTop was set, the vertical offset is raised by index − 1. For example, a record
        /// at index 5 adds 4 to the offset.
        /// </summary>
        private void ScrollIntoView(XamDataGrid dataGrid, DataRow dataItem)
        {

            if (dataGrid == null || dataItem == null || dataGrid.Records.Count <= 0)
                return;

            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(.1) };
            timer.Start();
            timer.Tick += (s, args) =>
            {
                if (dataGrid.ScrollInfo.ExtentHeight <= 1 && dataGrid.ActualHeight > 52)
                    return;

                timer.Stop();
                var record = LocateActiveCaseRecordFromMap(dataGrid, false, dataItem);
                // The timer is already stopped here, so a record that cannot be found ends the
                // polling and leaves _scrollToTop unchanged for the next call.
                if (record == null)
                    return; // check whether record is collapsed

                var records = dataGrid.GetRecordsInView(true);

                var index = records.ToList().IndexOf(record);
                if (index < 0 || index >= records.Count() - 2)
                    _scrollToTop = true;

                dataGrid.BringRecordIntoView(record); // this is jumpy - so we scroll manually

                if (_scrollToTop)
                {
                    records = dataGrid.GetRecordsInView(true);
                    index = records.ToList().IndexOf(record);
                    if (index > 0)
                    {
                        var currVertOffset = dataGrid.ScrollInfo.VerticalOffset;
                        dataGrid.ScrollInfo.SetVerticalOffset(currVertOffset + index - 1); // offset 1 from the top
                    }
                }
                _scrollToTop = false; // only scroll manually once on dataitem refresh when record does not become visible in view (not collapsed)
            };
        }

        /// <summary>
        /// Locates the active record from map.
        /// </summary>
        /// <param name="grid">The grid.</param>
        /// <param name="expandRecords">if set to <c>true</c> [expand records].</param>
        /// <returns></returns>
        private DataRecord LocateActiveCaseRecordFromMap(XamDataGrid grid, bool expandRecords, DataRow item = null)
        {
            // Finds the grid record of a case row by following the blind hierarchy under the
            // grand-total record. Without groups, the case is searched directly in the total's
            // "TotalBlind_To_Case" children. With groups, each entry of ActiveItemMap is a blind
            // at the next depth. For a map [A, B], A is found and optionally expanded, the search
            // moves into A's "Blind_To_Blind" children, B is found, and the case is searched in
            // B's "Blind_To_Case" children. Any exception, such as a missing child collection,
            // returns null.
            try
            {
                // first record must contain all other records
                if (grid.Records.Count == 0 || ((DataRecord)grid.Records[0]).ChildRecords.Count == 0)
                    return null;

                if (item == null)
                    item = ActiveItem;

                if (!this.SortedFields.HasGroups)
                {
                    RecordCollectionBase firstLevelCase = ((DataRecord)grid.Records[0]).ChildRecords["TotalBlind_To_Case"].ChildRecords;
                    return GetRecordFromCollection(firstLevelCase, item);
                }

                RecordCollectionBase firstLevelChildren = ((DataRecord)grid.Records[0]).ChildRecords["TotalBlind_To_Blind"].ChildRecords;
                if (this.ActiveItemMap == null)
                    this.ActiveItemMap = CaseListViewModel.Instance.CurrentCaseMap.ToList();

                var mapSize = ActiveItemMap?.Count ?? 0;
                DataRecord record = null;
                for (int i = 0; i < mapSize; i++)
                {
                    record = GetRecordFromCollection(firstLevelChildren, ActiveItemMap[i]);
                    // A blind that is not found keeps the search at the same level for the next
                    // entry. If the last entry is not found, record ends up null and the method
                    // returns null.
                    if (record == null)
                        continue;

                    if (expandRecords && !record.IsExpanded)
                        record.IsExpanded = true;

                    if (i != mapSize - 1)
                        firstLevelChildren = record.ChildRecords["Blind_To_Blind"].ChildRecords;
                }

                if (record == null)
                    return null;

                RecordCollectionBase caseCollection = record.ChildRecords["Blind_To_Case"].ChildRecords;
                return GetRecordFromCollection(caseCollection, item);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same walk as LocateActiveCaseRecordFromMap, with an explicit path. The pair's value
        /// lists the blind rows from the top level down, and its key is the case row searched in
        /// the last blind's cases. There is no exception handling here.
        /// </summary>
        private DataRecord LocateRecordFromMap(XamDataGrid grid, bool expandRecords, KeyValuePair<DataRow, List<DataRow>> map)
        {
            if (grid.Records.Count <= 0 || ((DataRecord)grid.Records[0]).ChildRecords.Count <= 0)
                return null;

            RecordCollectionBase firstLevelChildren = ((DataRecord)grid.Records[0]).ChildRecords["TotalBlind_To_Blind"].ChildRecords;
            var mapSize = map.Value.Count;
            DataRecord record = null;
            for (int i = 0; i < mapSize; i++)
            {
                record = GetRecordFromCollection(firstLevelChildren, map.Value[i]);
                if (record == null)
                    continue;

                if (expandRecords && !record.IsExpanded)
                    record.IsExpanded = true;

                if (i != mapSize - 1)
                    firstLevelChildren = record.ChildRecords["Blind_To_Blind"].ChildRecords;
            }

            if (record == null)
                return null;

            firstLevelChildren = record.ChildRecords["Blind_To_Case"].ChildRecords;
            return GetRecordFromCollection(firstLevelChildren, map.Key); ;
        }

        /// <summary>
        /// Walks the same blind path but returns the last blind record reached, or null when the
        /// last entry is not found.
        /// </summary>
        private DataRecord LocateBlindRecordFromMap(XamDataGrid grid, bool expandRecords, List<DataRow> map)
        {
            if (grid.Records.Count <= 0 || ((DataRecord)grid.Records[0]).ChildRecords.Count <= 0)
                return null;

            RecordCollectionBase firstLevelChildren = ((DataRecord)grid.Records[0]).ChildRecords["TotalBlind_To_Blind"].ChildRecords;
            var mapSize = map.Count;
            DataRecord record = null;
            for (int i = 0; i < mapSize; i++)
            {
                record = GetRecordFromCollection(firstLevelChildren, map[i]);
                if (record == null)
                    continue;

                if (expandRecords && !record.IsExpanded)
                    record.IsExpanded = true;

                if (i != mapSize - 1)
                    firstLevelChildren = record.ChildRecords["Blind_To_Blind"].ChildRecords;
            }

            return record;
        }

        /// <summary>
        /// Linear search comparing DataRow references. Deleted and detached rows never match, and
        /// null is returned when nothing matches.
        /// </summary>
        private DataRecord GetRecordFromCollection(IEnumerable<Record> collection, DataRow dataItem)
        {
            return collection.OfType<DataRecord>().FirstOrDefault(dRecord =>
            {
                var item = dRecord.DataItem as DataRowView;
                if (item == null || (item.Row.RowState == DataRowState.Deleted || item.Row.RowState == DataRowState.Detached))
                    return false;

                return (item.Row == dataItem);
            });
        }

        /// <summary>
        /// Looks up the cached record for a row using the same value hash as CachePrimaryRecord. It
        /// returns null for deleted or detached rows, a hash of 0, tables other than the three
        /// cached ones and rows never cached. Any exception is logged and also gives null.
        /// </summary>
        private Record GetRecordFromDictionary(DataRow row, XamDataGrid grid)
        {
            var rowKey = row.Table.TableName;
            {
                try
                {
                    if (row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Detached)
                        return null;

                    var rowHash = DataRowComparer.Default.GetHashCode(row);
                    if (rowHash == 0)
                        return null;

                    if (rowKey == "CaseList" && _primaryCaseCollection.ContainsKey(rowHash))
                        return _primaryCaseCollection[rowHash];
                    else
                        if (rowKey == "SubTotals" && _primarySubTotalCollection.ContainsKey(rowHash))
                        return _primarySubTotalCollection[rowHash];
                    else
                        if (rowKey == "Blinds" && _primaryBlindCollection.ContainsKey(rowHash))
                        return _primaryBlindCollection[rowHash];
                }
                catch (Exception exp)
                {
                    LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, nameof(CaseListGridControl) + ".GetRecordFromDictionary", new StackFrame(0, true).GetFileLineNumber(), exp);
                }
            }
            return null;
        }

        /// <summary>
        /// Yields only the rows that have a cached record, in input order.
        /// </summary>
        private IEnumerable<Record> GetRecordsFromDataItems(List<DataRow> rows, XamDataGrid grid)
        {
            foreach (DataRow row in rows)
            {
                Record record = GetRecordFromDictionary(row, grid);
                if (record != null)
                    yield return record;
            }
        }

        /// <summary>
        /// Returns null for non-data records and records without a data item.
        /// </summary>
        private DataRow GetDataRowFromRecord(Record record)
        {
            DataRecord dRecord = record as DataRecord;
            if (dRecord == null || dRecord.DataItem == null)
                return null;

            return (dRecord.DataItem as DataRowView).Row;
        }

        #endregion Unique Methods

        #region Static Resources

        /// <summary>
        /// Keys of resources looked up with TryFindResource for the case, blind and subtotal cell
        /// styles; if a key is not found, that layout keeps the default cell style.
        /// </summary>
        private const string CaseNameCellStyleName = "CaseNameCellValuePresenterStyle";
        private const string BlindCellStyleName = "BlindCellValuePresenterStyle";
        private const string SubTotalCellStyleName = "SubTotalCellValuePresenterStyle";

        // Keep this in sync with the XAML parts.
        private const string PrimaryGridPartName = "PART_PrimaryGrid";
        /// <summary>
        /// Drag canvas and indicator are required template parts, and OnApplyTemplate throws if
        /// either is missing.
        /// </summary>
        private const string DragCanvasPartName = "PART_DragCanvas";
        private const string DragIndicatorPartName = "PART_DragIndicator";
        /// <summary>
        /// Found by name inside the grid's visual tree in PrimaryGridLoaded, not through
        /// GetTemplateChild.
        /// </summary>
        private const string PrimaryScrollViewerPartName = "PART_PrimaryScrollViewer";
        private const string VerticalScrollBarPartName = "PART_VerticalScrollBar";

        #endregion Static Resources

        #region Layout Definition

        /// <summary>
        /// The six layouts are replaced by every Configure; which ones reach the grid depends on
        /// SortedFields.
        /// </summary>
        private FieldLayout _primaryCaseFieldLayout;
        private FieldLayout _primaryBlindFieldLayout;
        private FieldLayout _primarySubTotalFieldLayout;
        private FieldLayout _primaryTotalFieldLayoutGrouped;
        private FieldLayout _primaryTotalFieldLayoutUnGrouped;
        private FieldLayout _primaryTotalSubTotalFieldLayout;

        #endregion Layout Definition

        #region Data Members
        /// <summary>
        /// Shared by all instances; non-main lists bind it to the view model's select-all command.
        /// </summary>
        public static RoutedCommand SelectAll = new RoutedCommand();
        #endregion

        #region Internal Data Members

        /// <summary>
        /// Set while this control changes record expansion itself, so the resulting expand and
        /// collapse events are not written back to ExpandedItems.
        /// </summary>
        private bool _updatingView;
        /// <summary>
        /// Set while UpdateExpandedItemsProperty edits ExpandedItems, so
        /// ExpandedItemsCollectionChanged ignores that edit.
        /// </summary>
        private bool _updatingExpansionProperty;
        /// <summary>
        /// Set by new data or a record outside the view, and cleared by every ScrollIntoView pass
        /// that finds its record.
        /// </summary>
        private bool _scrollToTop;
        private bool _primaryGridLoaded;
        /// <summary>
        /// Set by a double-click and consumed by the next UpdateActiveInGrids or
        /// UpdateInterActiveInGrids call, which then reports no scroll.
        /// </summary>
        private bool _doubleClick;
        private bool _dragging;

        /// <summary>
        /// Set while MakeSelection pushes a selection into the grid, so grid_SelectedItemsChanged
        /// ignores it.
        /// </summary>
        private bool _selectionChangedProgramatically;
        /// <summary>
        /// Set while ResetSelectedCases assigns SelectedItems, so OnSelectedItemsChanged ignores
        /// it.
        /// </summary>
        private bool _selectionChangedByGrid;

        /// <summary>
        /// The record whose Tag was last set; its Tag is cleared before the next active record is
        /// tagged.
        /// </summary>
        private Record _lastActiveRecordPrimary;
        private IList<SortFieldViewModel> _orderedFields;
        /// <summary>
        /// Blind rows whose expansion is being restored in CachePrimaryRecord; expand and collapse
        /// events for them are ignored.
        /// </summary>
        private readonly IList<DataRowView> _primaryLockedItems;
        private readonly Func<object, PhdEventArgs<string>, bool> _onLoginAttempt;
        private readonly Func<object, PhdEventArgs<string>, bool> _onClearSelection;
        private bool _allowCaseChange = true;
        /// <summary>
        /// Caches of grid records keyed by row-value hash, one per table, filled by
        /// CachePrimaryRecord and emptied by SetDataSource.
        /// </summary>
        private readonly Dictionary<int, DataRecord> _primaryBlindCollection;
        private readonly Dictionary<int, Record> _primarySubTotalCollection;
        private readonly Dictionary<int, Record> _primaryCaseCollection;

        private XamDataGrid _primaryGrid;
        private ScrollViewer _primaryScrollViewer;
        private Canvas _dragCanvas;
        private Rectangle _dragIndicator;
        private ScrollBar _primaryVerticalScrollBar;


        #endregion Internal Data Members
    }
}
