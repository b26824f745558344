// Stands in for the Infragistics WPF v21.2 DataPresenter library: the grid control (DataPresenterBase, XamDataGrid).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;

namespace Infragistics.Windows.DataPresenter
{
    /// <summary>
    /// Shows the items of DataSource as records laid out by FieldLayouts, with selection, an active
    /// record/cell, edit mode on the active cell and the DataPresenterCommands.
    /// </summary>
    public abstract partial class DataPresenterBase : Control
    {
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(IEnumerable), typeof(DataPresenterBase), new FrameworkPropertyMetadata(null, OnDataSourceChanged));
        public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register("Theme", typeof(string), typeof(DataPresenterBase));
        public static readonly DependencyProperty ScrollingModeProperty = DependencyProperty.Register("ScrollingMode", typeof(ScrollingMode), typeof(DataPresenterBase));
        public static readonly DependencyProperty AutoFitProperty = DependencyProperty.Register("AutoFit", typeof(bool?), typeof(DataPresenterBase));
        public static readonly DependencyProperty IsSynchronizedWithCurrentItemProperty = DependencyProperty.Register("IsSynchronizedWithCurrentItem", typeof(bool), typeof(DataPresenterBase));
        public static readonly DependencyProperty SelectedDataItemsProperty = DependencyProperty.Register("SelectedDataItems", typeof(object[]), typeof(DataPresenterBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedDataItemsChanged));
        public static readonly DependencyProperty ActiveDataItemProperty = DependencyProperty.Register("ActiveDataItem", typeof(object), typeof(DataPresenterBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnActiveDataItemChanged));
        public static readonly DependencyProperty SelectedDataItemProperty = DependencyProperty.Register("SelectedDataItem", typeof(object), typeof(DataPresenterBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedDataItemChanged));
        public static readonly DependencyProperty CalculationAdapterProperty = DependencyProperty.Register("CalculationAdapter", typeof(object), typeof(DataPresenterBase));

        private readonly GridViewPanelFlat panel = new GridViewPanelFlat { Background = System.Windows.Media.Brushes.Transparent };
        private readonly ScrollViewer scrollViewer;
        private bool fillPending;
        private Record narrowSelectionTo;
        private Record toggleSelectionOf;
        private bool toggledFromSelected;
        private readonly Dictionary<Cell, CellValuePresenter> cellPresenters = new Dictionary<Cell, CellValuePresenter>();
        private readonly Dictionary<Record, RecordPresenter> recordPresenters = new Dictionary<Record, RecordPresenter>();
        private readonly Dictionary<(DataRecord, Field), List<DataValueInfo>> valueHistory = new Dictionary<(DataRecord, Field), List<DataValueInfo>>();
        private Record activeRecord;
        private Cell activeCell;
        private bool syncingSelectedDataItems;
        private bool rebuilding;
        private FieldSettings fieldSettings;
        private FieldLayoutSettings fieldLayoutSettings;

        protected DataPresenterBase()
        {
            FieldLayouts = new FieldLayoutCollection(this);
            FieldLayouts.CollectionChanged += (s, e) => OnFieldLayoutsChanged();
            Records = new RecordCollection(this, null);
            SelectedItems = new SelectedItemHolder(this);
            panel.Owner = this;
            Grid.SetIsSharedSizeScope(panel, true);
            scrollViewer = new ScrollViewer { Name = "PART_PrimaryScrollViewer", Content = panel, CanContentScroll = true, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, Focusable = false, Background = System.Windows.Media.Brushes.Transparent };
            AddVisualChild(scrollViewer);
            AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnRowMouseLeftButtonDown), true);
            foreach (RoutedCommand command in DataPresenterCommands.All)
                CommandBindings.Add(new CommandBinding(command, (s, e) => ExecuteCommand((RoutedCommand)e.Command, e.Parameter), (s, e) => e.CanExecute = CanExecuteCommand((RoutedCommand)e.Command)));
        }

        public IEnumerable DataSource { get => (IEnumerable)GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public string Theme { get => (string)GetValue(ThemeProperty); set => SetValue(ThemeProperty, value); }
        public ScrollingMode ScrollingMode { get => (ScrollingMode)GetValue(ScrollingModeProperty); set => SetValue(ScrollingModeProperty, value); }
        public bool? AutoFit { get => (bool?)GetValue(AutoFitProperty); set => SetValue(AutoFitProperty, value); }
        public bool IsSynchronizedWithCurrentItem { get => (bool)GetValue(IsSynchronizedWithCurrentItemProperty); set => SetValue(IsSynchronizedWithCurrentItemProperty, value); }
        public object[] SelectedDataItems { get => (object[])GetValue(SelectedDataItemsProperty); set => SetValue(SelectedDataItemsProperty, value); }
        /// <summary>The data item of the first selected record; setting it selects that item's record only.</summary>
        public object SelectedDataItem { get => GetValue(SelectedDataItemProperty); set => SetValue(SelectedDataItemProperty, value); }
        public object ActiveDataItem { get => GetValue(ActiveDataItemProperty); set => SetValue(ActiveDataItemProperty, value); }
        public object CalculationAdapter { get => GetValue(CalculationAdapterProperty); set => SetValue(CalculationAdapterProperty, value); }

        public FieldLayoutCollection FieldLayouts { get; }

        public FieldSettings FieldSettings { get => fieldSettings ?? (fieldSettings = new FieldSettings()); set => fieldSettings = value; }

        public FieldLayoutSettings FieldLayoutSettings { get => fieldLayoutSettings ?? (fieldLayoutSettings = new FieldLayoutSettings()); set => fieldLayoutSettings = value; }

        /// <summary>The layout used for items no other layout claims: the one marked IsDefault, else the first.</summary>
        public FieldLayout DefaultFieldLayout
        {
            get => FieldLayouts.FirstOrDefault(l => l.IsDefault) ?? FieldLayouts.FirstOrDefault();
            set
            {
                foreach (FieldLayout layout in FieldLayouts) layout.IsDefault = layout == value;
                if (value != null && !FieldLayouts.Contains(value)) FieldLayouts.Add(value);
            }
        }

        /// <summary>The top-level records, one per item of DataSource (or group-by records).</summary>
        public RecordCollection Records { get; }

        public ViewableRecordCollection ViewableRecords => Records.ViewableRecords;

        public SelectedItemHolder SelectedItems { get; }

        /// <summary>Scrolling of the records; offsets count records.</summary>
        public IScrollInfo ScrollInfo => panel;

        public bool IsInEditMode { get; private set; }

        #region Routed events

        private static RoutedEvent Register<THandler>(string name) => EventManager.RegisterRoutedEvent(name, RoutingStrategy.Direct, typeof(THandler), typeof(DataPresenterBase));

        public static readonly RoutedEvent AssigningFieldLayoutToItemEvent = Register<EventHandler<AssigningFieldLayoutToItemEventArgs>>("AssigningFieldLayoutToItem");
        public static readonly RoutedEvent FieldLayoutInitializingEvent = Register<EventHandler<FieldLayoutInitializingEventArgs>>("FieldLayoutInitializing");
        public static readonly RoutedEvent FieldLayoutInitializedEvent = Register<EventHandler<FieldLayoutInitializedEventArgs>>("FieldLayoutInitialized");
        public static readonly RoutedEvent InitializeRecordEvent = Register<EventHandler<InitializeRecordEventArgs>>("InitializeRecord");
        public static readonly RoutedEvent InitializeCellValuePresenterEvent = Register<EventHandler<InitializeCellValuePresenterEventArgs>>("InitializeCellValuePresenter");
        public static readonly RoutedEvent RecordExpandingEvent = Register<EventHandler<RecordExpandingEventArgs>>("RecordExpanding");
        public static readonly RoutedEvent RecordExpandedEvent = Register<EventHandler<RecordExpandedEventArgs>>("RecordExpanded");
        public static readonly RoutedEvent RecordCollapsingEvent = Register<EventHandler<RecordCollapsingEventArgs>>("RecordCollapsing");
        public static readonly RoutedEvent RecordCollapsedEvent = Register<EventHandler<RecordCollapsedEventArgs>>("RecordCollapsed");
        public static readonly RoutedEvent RecordActivatingEvent = Register<EventHandler<RecordActivatingEventArgs>>("RecordActivating");
        public static readonly RoutedEvent RecordActivatedEvent = Register<EventHandler<RecordActivatedEventArgs>>("RecordActivated");
        public static readonly RoutedEvent CellActivatingEvent = Register<EventHandler<CellActivatingEventArgs>>("CellActivating");
        public static readonly RoutedEvent CellActivatedEvent = Register<EventHandler<CellActivatedEventArgs>>("CellActivated");
        public static readonly RoutedEvent CellDeactivatingEvent = Register<EventHandler<CellDeactivatingEventArgs>>("CellDeactivating");
        public static readonly RoutedEvent CellChangedEvent = Register<EventHandler<CellChangedEventArgs>>("CellChanged");
        public static readonly RoutedEvent DataValueChangedEvent = Register<EventHandler<DataValueChangedEventArgs>>("DataValueChanged");
        public static readonly RoutedEvent EditModeStartingEvent = Register<EventHandler<EditModeStartingEventArgs>>("EditModeStarting");
        public static readonly RoutedEvent EditModeStartedEvent = Register<EventHandler<EditModeStartedEventArgs>>("EditModeStarted");
        public static readonly RoutedEvent EditModeEndingEvent = Register<EventHandler<EditModeEndingEventArgs>>("EditModeEnding");
        public static readonly RoutedEvent EditModeEndedEvent = Register<EventHandler<EditModeEndedEventArgs>>("EditModeEnded");
        public static readonly RoutedEvent EditModeValidationErrorEvent = Register<EventHandler<EditModeValidationErrorEventArgs>>("EditModeValidationError");
        public static readonly RoutedEvent SelectedItemsChangingEvent = Register<EventHandler<SelectedItemsChangingEventArgs>>("SelectedItemsChanging");
        public static readonly RoutedEvent SelectedItemsChangedEvent = Register<EventHandler<SelectedItemsChangedEventArgs>>("SelectedItemsChanged");
        public static readonly RoutedEvent SortingEvent = Register<EventHandler<SortingEventArgs>>("Sorting");
        public static readonly RoutedEvent SortedEvent = Register<EventHandler<SortedEventArgs>>("Sorted");
        public static readonly RoutedEvent RecordsDeletingEvent = Register<EventHandler<RecordsDeletingEventArgs>>("RecordsDeleting");
        public static readonly RoutedEvent RecordsDeletedEvent = Register<EventHandler<RecordsDeletedEventArgs>>("RecordsDeleted");
        public static readonly RoutedEvent RecordsInViewChangedEvent = Register<EventHandler<RecordsInViewChangedEventArgs>>("RecordsInViewChanged");
        public static readonly RoutedEvent ClipboardCopyingEvent = Register<EventHandler<ClipboardCopyingEventArgs>>("ClipboardCopying");
        public static readonly RoutedEvent ClipboardOperationErrorEvent = Register<EventHandler<ClipboardOperationErrorEventArgs>>("ClipboardOperationError");
        public static readonly RoutedEvent FieldPositionChangingEvent = Register<EventHandler<FieldPositionChangingEventArgs>>("FieldPositionChanging");
        public static readonly RoutedEvent FieldPositionChangedEvent = Register<EventHandler<FieldPositionChangedEventArgs>>("FieldPositionChanged");
        public static readonly RoutedEvent FieldChooserOpeningEvent = Register<EventHandler<FieldChooserOpeningEventArgs>>("FieldChooserOpening");
        public static readonly RoutedEvent ExecutingCommandEvent = Register<EventHandler<ExecutingCommandEventArgs>>("ExecutingCommand");
        public static readonly RoutedEvent ExecutedCommandEvent = Register<EventHandler<ExecutedCommandEventArgs>>("ExecutedCommand");
        public static readonly RoutedEvent DataSourceChangedEvent = Register<RoutedPropertyChangedEventHandler<IEnumerable>>("DataSourceChanged");

        public event EventHandler<AssigningFieldLayoutToItemEventArgs> AssigningFieldLayoutToItem { add => AddHandler(AssigningFieldLayoutToItemEvent, value); remove => RemoveHandler(AssigningFieldLayoutToItemEvent, value); }
        public event EventHandler<FieldLayoutInitializingEventArgs> FieldLayoutInitializing { add => AddHandler(FieldLayoutInitializingEvent, value); remove => RemoveHandler(FieldLayoutInitializingEvent, value); }
        public event EventHandler<FieldLayoutInitializedEventArgs> FieldLayoutInitialized { add => AddHandler(FieldLayoutInitializedEvent, value); remove => RemoveHandler(FieldLayoutInitializedEvent, value); }
        public event EventHandler<InitializeRecordEventArgs> InitializeRecord { add => AddHandler(InitializeRecordEvent, value); remove => RemoveHandler(InitializeRecordEvent, value); }
        public event EventHandler<InitializeCellValuePresenterEventArgs> InitializeCellValuePresenter { add => AddHandler(InitializeCellValuePresenterEvent, value); remove => RemoveHandler(InitializeCellValuePresenterEvent, value); }
        public event EventHandler<RecordExpandingEventArgs> RecordExpanding { add => AddHandler(RecordExpandingEvent, value); remove => RemoveHandler(RecordExpandingEvent, value); }
        public event EventHandler<RecordExpandedEventArgs> RecordExpanded { add => AddHandler(RecordExpandedEvent, value); remove => RemoveHandler(RecordExpandedEvent, value); }
        public event EventHandler<RecordCollapsingEventArgs> RecordCollapsing { add => AddHandler(RecordCollapsingEvent, value); remove => RemoveHandler(RecordCollapsingEvent, value); }
        public event EventHandler<RecordCollapsedEventArgs> RecordCollapsed { add => AddHandler(RecordCollapsedEvent, value); remove => RemoveHandler(RecordCollapsedEvent, value); }
        public event EventHandler<RecordActivatingEventArgs> RecordActivating { add => AddHandler(RecordActivatingEvent, value); remove => RemoveHandler(RecordActivatingEvent, value); }
        public event EventHandler<RecordActivatedEventArgs> RecordActivated { add => AddHandler(RecordActivatedEvent, value); remove => RemoveHandler(RecordActivatedEvent, value); }
        public event EventHandler<CellActivatingEventArgs> CellActivating { add => AddHandler(CellActivatingEvent, value); remove => RemoveHandler(CellActivatingEvent, value); }
        public event EventHandler<CellActivatedEventArgs> CellActivated { add => AddHandler(CellActivatedEvent, value); remove => RemoveHandler(CellActivatedEvent, value); }
        public event EventHandler<CellDeactivatingEventArgs> CellDeactivating { add => AddHandler(CellDeactivatingEvent, value); remove => RemoveHandler(CellDeactivatingEvent, value); }
        public event EventHandler<CellChangedEventArgs> CellChanged { add => AddHandler(CellChangedEvent, value); remove => RemoveHandler(CellChangedEvent, value); }
        public event EventHandler<DataValueChangedEventArgs> DataValueChanged { add => AddHandler(DataValueChangedEvent, value); remove => RemoveHandler(DataValueChangedEvent, value); }
        public event EventHandler<EditModeStartingEventArgs> EditModeStarting { add => AddHandler(EditModeStartingEvent, value); remove => RemoveHandler(EditModeStartingEvent, value); }
        public event EventHandler<EditModeStartedEventArgs> EditModeStarted { add => AddHandler(EditModeStartedEvent, value); remove => RemoveHandler(EditModeStartedEvent, value); }
        public event EventHandler<EditModeEndingEventArgs> EditModeEnding { add => AddHandler(EditModeEndingEvent, value); remove => RemoveHandler(EditModeEndingEvent, value); }
        public event EventHandler<EditModeEndedEventArgs> EditModeEnded { add => AddHandler(EditModeEndedEvent, value); remove => RemoveHandler(EditModeEndedEvent, value); }
        public event EventHandler<EditModeValidationErrorEventArgs> EditModeValidationError { add => AddHandler(EditModeValidationErrorEvent, value); remove => RemoveHandler(EditModeValidationErrorEvent, value); }
        public event EventHandler<SelectedItemsChangingEventArgs> SelectedItemsChanging { add => AddHandler(SelectedItemsChangingEvent, value); remove => RemoveHandler(SelectedItemsChangingEvent, value); }
        public event EventHandler<SelectedItemsChangedEventArgs> SelectedItemsChanged { add => AddHandler(SelectedItemsChangedEvent, value); remove => RemoveHandler(SelectedItemsChangedEvent, value); }
        public event EventHandler<SortingEventArgs> Sorting { add => AddHandler(SortingEvent, value); remove => RemoveHandler(SortingEvent, value); }
        public event EventHandler<SortedEventArgs> Sorted { add => AddHandler(SortedEvent, value); remove => RemoveHandler(SortedEvent, value); }
        public event EventHandler<RecordsDeletingEventArgs> RecordsDeleting { add => AddHandler(RecordsDeletingEvent, value); remove => RemoveHandler(RecordsDeletingEvent, value); }
        public event EventHandler<RecordsDeletedEventArgs> RecordsDeleted { add => AddHandler(RecordsDeletedEvent, value); remove => RemoveHandler(RecordsDeletedEvent, value); }
        public event EventHandler<RecordsInViewChangedEventArgs> RecordsInViewChanged { add => AddHandler(RecordsInViewChangedEvent, value); remove => RemoveHandler(RecordsInViewChangedEvent, value); }
        public event EventHandler<ClipboardCopyingEventArgs> ClipboardCopying { add => AddHandler(ClipboardCopyingEvent, value); remove => RemoveHandler(ClipboardCopyingEvent, value); }
        public event EventHandler<ClipboardOperationErrorEventArgs> ClipboardOperationError { add => AddHandler(ClipboardOperationErrorEvent, value); remove => RemoveHandler(ClipboardOperationErrorEvent, value); }
        public event EventHandler<FieldPositionChangingEventArgs> FieldPositionChanging { add => AddHandler(FieldPositionChangingEvent, value); remove => RemoveHandler(FieldPositionChangingEvent, value); }
        public event EventHandler<FieldPositionChangedEventArgs> FieldPositionChanged { add => AddHandler(FieldPositionChangedEvent, value); remove => RemoveHandler(FieldPositionChangedEvent, value); }
        public event EventHandler<FieldChooserOpeningEventArgs> FieldChooserOpening { add => AddHandler(FieldChooserOpeningEvent, value); remove => RemoveHandler(FieldChooserOpeningEvent, value); }
        public event EventHandler<ExecutingCommandEventArgs> ExecutingCommand { add => AddHandler(ExecutingCommandEvent, value); remove => RemoveHandler(ExecutingCommandEvent, value); }
        public event EventHandler<ExecutedCommandEventArgs> ExecutedCommand { add => AddHandler(ExecutedCommandEvent, value); remove => RemoveHandler(ExecutedCommandEvent, value); }
        public event RoutedPropertyChangedEventHandler<IEnumerable> DataSourceChanged { add => AddHandler(DataSourceChangedEvent, value); remove => RemoveHandler(DataSourceChangedEvent, value); }

        private T Raise<T>(T args, RoutedEvent routedEvent) where T : RoutedEventArgs
        {
            args.RoutedEvent = routedEvent;
            args.Source = this;
            RaiseEvent(args);
            return args;
        }

        #endregion

        #region Records and field layouts

        private static void OnDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (DataPresenterBase)d;
            grid.RebuildRecords();
            grid.Raise(new RoutedPropertyChangedEventArgs<IEnumerable>((IEnumerable)e.OldValue, (IEnumerable)e.NewValue), DataSourceChangedEvent);
        }

        /// <summary>Changed layouts make new records (the old ones keep the layouts they were made with).</summary>
        private void OnFieldLayoutsChanged()
        {
            if (rebuilding) return;
            if (Records.Count > 0)
            {
                ActiveRecord = null;
                SelectedItems.Clear();
                Records.Unbind();
            }
            RebuildRecords();
        }

        private void RebuildRecords()
        {
            if (rebuilding) return;
            rebuilding = true;
            try
            {
                if (DataSource == null)
                    Records.Unbind();
                else
                    Records.Bind(DataSource, null);
            }
            finally { rebuilding = false; }
            RequestFill();
        }

        /// <summary>Picks the layout for an item: the one keyed by its type (a DataRowView's by its table's name), the one already used for its type, the default one, or a new one; the AssigningFieldLayoutToItem handlers may choose another.</summary>
        internal FieldLayout ResolveFieldLayout(object item, RecordCollection owner)
        {
            ExpandableFieldRecord parentRecord = owner.ParentRecord as ExpandableFieldRecord;
            string parentFieldName = parentRecord?.Field.Name;
            Type itemType = item.GetType();
            var properties = System.ComponentModel.TypeDescriptor.GetProperties(item);
            bool FieldsMatch(FieldLayout l) => l.Fields.Count > 0 && l.Fields.Where(f => f.BindingType != BindingType.Unbound && f.BindingType != BindingType.UnboundDataValue).All(f => properties[f.Name] != null);
            bool KeyMatches(FieldLayout l) => l.Key is Type t ? t.IsInstanceOfType(item) : l.Key is string k && (k == itemType.Name || k == itemType.FullName || (item as System.Data.DataRowView)?.Row.Table.TableName == k);
            FieldLayout layout = FieldLayouts.FirstOrDefault(KeyMatches)
                ?? FieldLayouts.FirstOrDefault(l => l.ItemType == itemType && l.ParentFieldName == parentFieldName)
                ?? FieldLayouts.FirstOrDefault(l => l.ItemType == null && parentFieldName != null && l.ParentFieldName == parentFieldName)
                ?? FieldLayouts.FirstOrDefault(l => l.ItemType == null && l.ParentFieldName == null && (parentFieldName == null ? l == DefaultFieldLayout || FieldsMatch(l) : FieldsMatch(l)))
                ?? (parentFieldName == null ? FieldLayouts.FirstOrDefault(l => l.ItemType == itemType) : null);

            var assigning = Raise(new AssigningFieldLayoutToItemEventArgs(item, FieldLayouts, parentRecord, layout), AssigningFieldLayoutToItemEvent);
            layout = assigning.FieldLayout ?? new FieldLayout { ParentFieldName = parentFieldName };
            if (!FieldLayouts.Contains(layout))
            {
                // Adding a layout for an item does not rebuild the records being made.
                bool wasRebuilding = rebuilding;
                rebuilding = true;
                try { FieldLayouts.Add(layout); }
                finally { rebuilding = wasRebuilding; }
            }
            if (layout.ItemType == null)
                layout.ItemType = itemType;
            layout.DataPresenter = this;
            if (!layout.IsInitialized)
            {
                Raise(new FieldLayoutInitializingEventArgs(layout), FieldLayoutInitializingEvent);
                if (layout.AutoGenerateFieldsResolved)
                    layout.GenerateFields(item);
                layout.IsInitialized = true;
                Raise(new FieldLayoutInitializedEventArgs(layout), FieldLayoutInitializedEvent);
            }
            return layout;
        }

        /// <summary>Re-sorts (and regroups) the records after the sorted fields of a layout changed, then raises Sorted.</summary>
        internal void OnSortedFieldsChanged(FieldLayout layout, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (rebuilding || DataSource == null) return;
            RebuildRecords();
            FieldSortDescription sort = e.NewItems?.OfType<FieldSortDescription>().FirstOrDefault();
            Field field = sort == null ? null : sort.Field ?? layout.Fields[sort.FieldName];
            Raise(new SortedEventArgs(field), SortedEvent);
        }

        internal void OnRecordInitialized(Record record, bool reInitialize)
            => Raise(new InitializeRecordEventArgs(record, reInitialize), InitializeRecordEvent);

        internal void OnRecordsChanged(RecordCollectionBase collection)
        {
            if (activeRecord != null && activeRecord.ParentCollection != null && !activeRecord.ParentCollection.Contains(activeRecord))
                ActiveRecord = null;
            Raise(new RecordsInViewChangedEventArgs(), RecordsInViewChangedEvent);
            RequestFill();
        }

        internal bool OnRecordExpansionChanging(Record record, bool expanding)
        {
            if (expanding)
                return !Raise(new RecordExpandingEventArgs(record), RecordExpandingEvent).Cancel;
            return !Raise(new RecordCollapsingEventArgs(record), RecordCollapsingEvent).Cancel;
        }

        internal void OnRecordExpansionChanged(Record record, bool expanded)
        {
            if (expanded) Raise(new RecordExpandedEventArgs(record), RecordExpandedEvent);
            else Raise(new RecordCollapsedEventArgs(record), RecordCollapsedEvent);
            Raise(new RecordsInViewChangedEventArgs(), RecordsInViewChangedEvent);
            RequestFill();
        }

        internal void OnCellValueChanged(DataRecord record, Field field, object oldValue, object newValue)
        {
            bool notify = field.Settings.DataValueChangedNotificationsActive ?? field.Owner?.FieldSettings.DataValueChangedNotificationsActive ?? FieldSettings.DataValueChangedNotificationsActive ?? false;
            if (!notify) return;
            if (!valueHistory.TryGetValue((record, field), out List<DataValueInfo> history))
            {
                history = new List<DataValueInfo> { new DataValueInfo(oldValue, DateTime.Now) };
                valueHistory[(record, field)] = history;
            }
            history.Insert(0, new DataValueInfo(newValue, DateTime.Now));
            Raise(new DataValueChangedEventArgs(record, field, history.AsReadOnly()), DataValueChangedEvent);
        }

        /// <summary>Finds the record showing <paramref name="dataItem"/>, looking into child records already made when <paramref name="recursive"/>.</summary>
        public DataRecord GetRecordFromDataItem(object dataItem, bool recursive)
        {
            if (dataItem == null) return null;
            return Find(Records, dataItem, recursive);
        }

        private static DataRecord Find(RecordCollectionBase records, object dataItem, bool recursive)
        {
            foreach (Record record in records)
            {
                if (record is DataRecord dr && Equals(dr.DataItem, dataItem)) return dr;
                if (record is GroupByRecord group)
                {
                    DataRecord found = Find(group.ChildRecords, dataItem, recursive);
                    if (found != null) return found;
                }
                else if (recursive && record is DataRecord parent && parent.HasChildRecordsAllocated)
                {
                    foreach (ExpandableFieldRecord child in parent.ChildRecords.OfType<ExpandableFieldRecord>())
                    {
                        DataRecord found = Find(child.ChildRecords, dataItem, true);
                        if (found != null) return found;
                    }
                }
            }
            return null;
        }

        /// <summary>The records in the viewport: the rows from the scroll offset on that fit, with child records when <paramref name="includeNestedRecords"/>, else top-level ones only.</summary>
        public Record[] GetRecordsInView(bool includeNestedRecords)
            => GetRecordsShown().Skip((int)panel.VerticalOffset).Take(Math.Max(1, (int)panel.ViewportHeight)).Where(r => includeNestedRecords || r.ParentCollection == Records).ToArray();

        /// <summary>The records the panel shows as rows, in or out of the viewport: top-level visible records with the children of expanded ones.</summary>
        internal Record[] GetRecordsShown()
        {
            List<Record> result = new List<Record>();
            Collect(Records.ViewableRecords, true, result);
            return result.ToArray();
        }

        private static void Collect(IEnumerable<Record> records, bool nested, List<Record> result)
        {
            foreach (Record record in records)
            {
                result.Add(record);
                if (nested && record.IsExpanded && record.ViewableChildRecords != null)
                    Collect(record.ViewableChildRecords, true, result);
            }
        }

        public List<CellsInViewState> GetCellsInView()
        {
            return GetRecordsInView(true)
                .Where(r => r.FieldLayout != null)
                .GroupBy(r => r.FieldLayout)
                .Select(g => new CellsInViewState(g.Key, g.Key.Fields.Where(f => f.Visibility == Visibility.Visible).ToList(), g.ToList()))
                .ToList();
        }

        /// <summary>Expands the ancestors of <paramref name="record"/> and scrolls to it.</summary>
        public bool BringRecordIntoView(Record record)
        {
            if (record == null || record.DataPresenter != this) return false;
            for (Record parent = record.ParentRecord; parent != null; parent = parent.ParentRecord)
                parent.IsExpanded = true;
            int index = Array.IndexOf(GetRecordsShown(), record);
            if (index >= 0 && (index < panel.VerticalOffset || index >= panel.VerticalOffset + Math.Max(1, panel.ViewportHeight)))
                panel.SetVerticalOffset(index);
            return index >= 0;
        }

        public bool BringCellIntoView(Cell cell) => cell != null && BringRecordIntoView(cell.Record);

        public bool BringDataItemIntoView(object dataItem) => BringDataItemIntoView(dataItem, false);

        public bool BringDataItemIntoView(object dataItem, bool bringOnTop)
        {
            DataRecord record = GetRecordFromDataItem(dataItem, true);
            if (record == null || !BringRecordIntoView(record)) return false;
            if (bringOnTop) panel.SetVerticalOffset(Array.IndexOf(GetRecordsShown(), record));
            return true;
        }

        #endregion

        #region Activation and selection

        public Record ActiveRecord
        {
            get => activeRecord;
            set
            {
                if (activeRecord == value) return;
                if (value != null && Raise(new RecordActivatingEventArgs(value), RecordActivatingEvent).Cancel) return;
                if (activeCell != null && activeCell.Record != value)
                    ActiveCell = null;
                Record old = activeRecord;
                activeRecord = value;
                old?.RaiseIsActiveChanged();
                value?.RaiseIsActiveChanged();
                SetCurrentValue(ActiveDataItemProperty, (value as DataRecord)?.DataItem);
                if (value != null) Raise(new RecordActivatedEventArgs(value), RecordActivatedEvent);
            }
        }

        public Cell ActiveCell
        {
            get => activeCell;
            set
            {
                if (activeCell == value) return;
                if (activeCell != null)
                {
                    if (Raise(new CellDeactivatingEventArgs(activeCell), CellDeactivatingEvent).Cancel) return;
                    if (IsInEditMode) EndEditMode(true, true);
                }
                if (value != null && Raise(new CellActivatingEventArgs(value), CellActivatingEvent).Cancel) return;
                Cell old = activeCell;
                activeCell = value;
                old?.RaiseIsActiveChanged();
                if (value != null)
                {
                    ActiveRecord = value.Record;
                    value.RaiseIsActiveChanged();
                    Raise(new CellActivatedEventArgs(value), CellActivatedEvent);
                }
            }
        }

        private static void OnActiveDataItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (DataPresenterBase)d;
            if ((grid.activeRecord as DataRecord)?.DataItem == e.NewValue) return;
            grid.ActiveRecord = e.NewValue == null ? null : grid.GetRecordFromDataItem(e.NewValue, true);
        }

        /// <summary>Raises SelectedItemsChanging with what the selection would become; false when a handler cancels.</summary>
        internal bool OnSelectionChanging(Type type, Array newItems)
        {
            var holder = new SelectedItemHolder(null);
            foreach (Record record in type == typeof(Record) ? newItems.Cast<Record>() : SelectedItems.Records) holder.Records.Add(record);
            foreach (Cell cell in type == typeof(Cell) ? newItems.Cast<Cell>() : SelectedItems.Cells) holder.Cells.Add(cell);
            foreach (Field field in type == typeof(Field) ? newItems.Cast<Field>() : SelectedItems.Fields) holder.Fields.Add(field);
            return !Raise(new SelectedItemsChangingEventArgs(type, holder), SelectedItemsChangingEvent).Cancel;
        }

        internal void OnSelectionChanged(Type type)
        {
            if (type == typeof(Record) && !syncingSelectedDataItems)
            {
                syncingSelectedDataItems = true;
                try
                {
                    object[] items = SelectedItems.Records.OfType<DataRecord>().Select(r => r.DataItem).ToArray();
                    SetCurrentValue(SelectedDataItemsProperty, items);
                    SetCurrentValue(SelectedDataItemProperty, items.FirstOrDefault());
                }
                finally { syncingSelectedDataItems = false; }
            }
            Raise(new SelectedItemsChangedEventArgs(type), SelectedItemsChangedEvent);
        }

        private static void OnSelectedDataItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (DataPresenterBase)d;
            if (!grid.syncingSelectedDataItems)
                grid.SelectedDataItems = e.NewValue == null ? new object[0] : new[] { e.NewValue };
        }

        private static void OnSelectedDataItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (DataPresenterBase)d;
            if (grid.syncingSelectedDataItems) return;
            grid.syncingSelectedDataItems = true;
            try
            {
                grid.SelectedItems.Records.Clear();
                if (e.NewValue is object[] items)
                    foreach (object item in items)
                    {
                        DataRecord record = grid.GetRecordFromDataItem(item, true);
                        if (record != null) grid.SelectedItems.Records.Add(record);
                    }
            }
            finally { grid.syncingSelectedDataItems = false; }
        }

        #endregion

        #region Presenters

        internal CellValuePresenter GetCellPresenter(Cell cell) => cell != null && cellPresenters.TryGetValue(cell, out CellValuePresenter p) ? p : null;

        internal void RegisterCellPresenter(Cell cell, CellValuePresenter presenter)
        {
            cellPresenters[cell] = presenter;
            Raise(new InitializeCellValuePresenterEventArgs(presenter, false), InitializeCellValuePresenterEvent);
        }

        internal void UnregisterCellPresenter(Cell cell, CellValuePresenter presenter)
        {
            if (cell != null && cellPresenters.TryGetValue(cell, out CellValuePresenter p) && p == presenter) cellPresenters.Remove(cell);
        }

        internal RecordPresenter GetRecordPresenter(Record record) => record != null && recordPresenters.TryGetValue(record, out RecordPresenter p) ? p : null;

        internal void RegisterRecordPresenter(Record record, RecordPresenter presenter) => recordPresenters[record] = presenter;

        internal void UnregisterRecordPresenter(Record record, RecordPresenter presenter)
        {
            if (record != null && recordPresenters.TryGetValue(record, out RecordPresenter p) && p == presenter) recordPresenters.Remove(record);
        }

        /// <summary>
        /// The stub's only visual child is the scroll viewer built in the constructor, so a
        /// Template set on the grid is never shown. Infragistics, by contrast, builds the grid's
        /// look from its control template.
        /// </summary>
        protected override int VisualChildrenCount => 1;

        protected override System.Windows.Media.Visual GetVisualChild(int index) => scrollViewer;

        protected override Size MeasureOverride(Size constraint)
        {
            scrollViewer.Measure(constraint);
            return scrollViewer.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            scrollViewer.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        /// <summary>Refills the panel once the current changes to the records are done.</summary>
        internal void RequestFill()
        {
            if (fillPending) return;
            fillPending = true;
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.DataBind, new Action(FillPanel));
        }

        /// <summary>Shows a label row for the fields of the records' most used layout, then a presenter per record in view.</summary>
        private void FillPanel()
        {
            fillPending = false;
            if (IsInEditMode) EndEditMode(true, true);
            foreach (CellValuePresenter old in cellPresenters.Values.ToList()) old.Cell = null;
            foreach (RecordPresenter old in recordPresenters.Values.ToList()) old.Record = null;
            panel.Children.Clear();
            Record[] view = GetRecordsShown();
            FieldLayout labelLayout = view.OfType<DataRecord>().GroupBy(r => r.FieldLayout).OrderByDescending(g => g.Count()).FirstOrDefault()?.Key;
            bool labelsShown = labelLayout != null && labelLayout.Settings.LabelLocation != LabelLocation.Hidden;
            panel.Children.Add(MakeRow(labelsShown ? VisibleFields(labelLayout) : new List<Field>(), null, field =>
            {
                var label = new LabelPresenter();
                Style style = field.Settings.LabelPresenterStyle ?? field.Owner?.FieldSettings.LabelPresenterStyle ?? FieldSettings.LabelPresenterStyle;
                if (style != null) label.Style = style;
                label.SetField(field);
                return label;
            }));
            // A presenter is made for every shown record, whether or not it is in the viewport.
            // Infragistics by default virtualizes and generates record presenters only for the
            // records in view.
            foreach (Record record in view)
                panel.Children.Add(MakeRecordPresenter(record));
            panel.SetVerticalOffset(panel.VerticalOffset);
            panel.ScrollOwner?.InvalidateScrollInfo();
        }

        /// <summary>A data record shows its cells in a DataRecordCellArea; other records show their description.</summary>
        private RecordPresenter MakeRecordPresenter(Record record)
        {
            if (!(record is DataRecord dataRecord))
            {
                RecordPresenter other = record is GroupByRecord ? new GroupByRecordPresenter() : new ExpandableFieldRecordPresenter();
                other.Record = record;
                var header = new StackPanel { Orientation = Orientation.Horizontal };
                header.Children.Add(MakeExpansionIndicator(record));
                header.Children.Add(new TextBlock { Text = record.Description });
                other.Content = header;
                return other;
            }
            // A row and its cells take the record as their data context, so cell styles bind DataItem.* paths.
            var presenter = new DataRecordPresenter { DataContext = dataRecord };
            Style presenterStyle = dataRecord.FieldLayout?.Settings.DataRecordPresenterStyle ?? FieldLayoutSettings.DataRecordPresenterStyle;
            if (presenterStyle != null) presenter.Style = presenterStyle;
            presenter.Record = dataRecord;
            var cellArea = new DataRecordCellArea { Record = dataRecord };
            Style cellAreaStyle = dataRecord.FieldLayout?.Settings.DataRecordCellAreaStyle ?? FieldLayoutSettings.DataRecordCellAreaStyle;
            if (cellAreaStyle != null) cellArea.Style = cellAreaStyle;
            cellArea.Content = MakeRow(VisibleFields(dataRecord), dataRecord, field =>
            {
                var cell = new CellValuePresenter();
                Style style = field.Settings.CellValuePresenterStyle ?? field.Owner?.FieldSettings.CellValuePresenterStyle ?? FieldSettings.CellValuePresenterStyle;
                if (style != null) cell.Style = style;
                cell.Cell = dataRecord.Cells[field];
                return cell;
            });
            presenter.Content = cellArea;
            return presenter;
        }

        private static ExpansionIndicator MakeExpansionIndicator(Record record)
        {
            var indicator = new ExpansionIndicator { Content = "+", Visibility = record.HasChildren ? Visibility.Visible : Visibility.Hidden };
            indicator.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding(nameof(Record.IsExpanded)) { Source = record, Mode = System.Windows.Data.BindingMode.TwoWay });
            return indicator;
        }

        /// <summary>A row of one element per field, in columns shared with the other rows showing the same fields; a record's row starts with its expansion indicator.</summary>
        private static Grid MakeRow(List<Field> fields, Record record, Func<Field, UIElement> makeElement)
        {
            var row = new Grid();
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto, SharedSizeGroup = "ExpansionIndicator" });
            if (record != null) row.Children.Add(MakeExpansionIndicator(record));
            foreach (Field field in fields)
            {
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto, MinWidth = field.CellWidthResolved, SharedSizeGroup = "Field" + System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(field) });
                UIElement element = makeElement(field);
                Grid.SetColumn(element, row.ColumnDefinitions.Count - 1);
                row.Children.Add(element);
            }
            return row;
        }

        /// <summary>A left mouse down on a row makes its cell (or record) active and selects the record; a double-click starts edit mode.</summary>
        private void OnRowMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CellValuePresenter cellPresenter = FindPresenter<CellValuePresenter>(e.OriginalSource as DependencyObject);
            Record record = FindPresenter<RecordPresenter>(e.OriginalSource as DependencyObject)?.Record;
            narrowSelectionTo = null;
            toggleSelectionOf = null;
            if (record == null) return;
            Record anchor = activeRecord;
            if (cellPresenter?.Cell != null) ActiveCell = cellPresenter.Cell;
            else ActiveRecord = record;
            if (!IsKeyboardFocusWithin) Focus();
            SelectionType selection = record.FieldLayout?.Settings.SelectionTypeRecord ?? SelectionType.Default;
            if (selection == SelectionType.Default) selection = FieldLayoutSettings.SelectionTypeRecord;
            if (record is DataRecord && selection != SelectionType.None)
            {
                bool multiple = selection != SelectionType.Single;
                Record[] view = GetRecordsShown();
                int from = Array.IndexOf(view, anchor), to = Array.IndexOf(view, record);
                if (multiple && (Keyboard.Modifiers & ModifierKeys.Control) != 0)
                {
                    toggleSelectionOf = record;
                    toggledFromSelected = record.IsSelected;
                }
                else if (multiple && (Keyboard.Modifiers & ModifierKeys.Shift) != 0 && from >= 0)
                {
                    SelectedItems.Records.Clear();
                    for (int i = Math.Min(from, to); i <= Math.Max(from, to); i++)
                        if (view[i] is DataRecord dr && dr.FieldLayout == record.FieldLayout) dr.IsSelected = true;
                }
                else if (!record.IsSelected)
                {
                    SelectedItems.Records.Clear();
                    record.IsSelected = true;
                }
                else if (SelectedItems.Records.Count > 1)
                    narrowSelectionTo = record;
            }
            if (e.ClickCount == 2 && cellPresenter?.Cell != null && !IsInEditMode)
                ExecuteCommand(DataPresenterCommands.StartEditMode, cellPresenter.Cell);
        }

        /// <summary>A click on a row of a multiple selection keeps the selection while it may be dragged; released without a drag, it selects that row only. A Ctrl+click toggles its row on release.</summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (narrowSelectionTo != null && narrowSelectionTo.IsSelected)
            {
                SelectedItems.Records.Clear();
                narrowSelectionTo.IsSelected = true;
            }
            if (toggleSelectionOf != null)
                toggleSelectionOf.IsSelected = !toggledFromSelected;
            narrowSelectionTo = null;
            toggleSelectionOf = null;
        }

        /// <summary>F2 puts the active cell in edit mode, Delete deletes the selected records where the layout allows, Up and Down move the active cell or record; other keys go on to the program's handlers.</summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Only F2, Delete, Up and Down are acted on here. The Infragistics grid also maps
            // other navigation and editing keys, such as Left, Right, Tab and Escape, to its
            // commands.
            base.OnKeyDown(e);
            if (!e.Handled && e.Key == Key.F2 && activeCell != null && !IsInEditMode)
                e.Handled = ExecuteCommand(DataPresenterCommands.StartEditMode);
            else if (!e.Handled && e.Key == Key.Delete && !IsInEditMode && SelectedItems.Records.OfType<DataRecord>().Any(r => r.FieldLayout == null || r.FieldLayout.AllowDeleteResolved))
                e.Handled = ExecuteCommand(DataPresenterCommands.DeleteSelectedDataRecords);
            else if (!e.Handled && (e.Key == Key.Up || e.Key == Key.Down))
                e.Handled = ExecuteCommand(e.Key == Key.Up ? DataPresenterCommands.CellAbove : DataPresenterCommands.CellBelow);
        }

        /// <summary>The nearest <typeparamref name="T"/> above <paramref name="element"/> inside this grid.</summary>
        private T FindPresenter<T>(DependencyObject element) where T : DependencyObject
        {
            while (element != null && element != this && !(element is T))
                element = element is System.Windows.Media.Visual ? System.Windows.Media.VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            return element as T;
        }

        #endregion
    }

    /// <summary>The grid control.</summary>
    public class XamDataGrid : DataPresenterBase
    {
    }
}
