// Stands in for the Infragistics WPF v21.2 DataPresenter library: records and their collections.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Infragistics.Windows.DataPresenter
{
    /// <summary>One row of the grid: a data record, a group-by row, an expandable field row...</summary>
    public abstract class Record : PropertyChangeNotifier, Infragistics.Windows.Selection.ISelectableItem
    {
        private protected bool isExpanded;
        private bool isSelected;
        private Visibility visibility = Visibility.Visible;
        private object tag;
        private string description;
        private bool isEnabled = true;
        private FixedRecordLocation fixedLocation;

        internal Record(FieldLayout fieldLayout, RecordCollectionBase parentCollection)
        {
            FieldLayout = fieldLayout;
            ParentCollection = parentCollection;
        }

        public abstract RecordType RecordType { get; }

        public FieldLayout FieldLayout { get; internal set; }

        public RecordCollectionBase ParentCollection { get; internal set; }

        public Record ParentRecord => ParentCollection?.ParentRecord;

        public DataRecord ParentDataRecord
        {
            get
            {
                for (Record r = ParentRecord; r != null; r = r.ParentRecord)
                    if (r is DataRecord dr) return dr;
                return null;
            }
        }

        public GroupByRecord TopLevelGroup
        {
            get
            {
                GroupByRecord top = null;
                for (Record r = ParentRecord; r != null; r = r.ParentRecord)
                    if (r is GroupByRecord g) top = g;
                return top;
            }
        }

        public DataPresenterBase DataPresenter => ParentCollection?.DataPresenter ?? FieldLayout?.DataPresenter;

        public int Index => ParentCollection?.IndexOf(this) ?? -1;

        public int VisibleIndex => ParentCollection?.ViewableRecords.IndexOf(this) ?? -1;

        public int NestingDepth
        {
            get
            {
                int depth = 0;
                for (Record r = ParentRecord; r != null; r = r.ParentRecord)
                    depth++;
                return depth;
            }
        }


        public virtual bool HasChildren => false;

        public virtual ViewableRecordCollection ViewableChildRecords => null;

        public Visibility ExpansionIndicatorVisibility => HasChildren ? Visibility.Visible : Visibility.Collapsed;

        public object Tag { get => tag; set => SetField(ref tag, value); }

        public virtual string Description { get => description; set => SetField(ref description, value); }

        public bool IsEnabled { get => isEnabled; set => SetField(ref isEnabled, value); }

        /// <summary>Whether the record is kept at the top or bottom instead of scrolling.</summary>
        public FixedRecordLocation FixedLocation { get => fixedLocation; set { if (SetField(ref fixedLocation, value)) RaisePropertyChangedEvent(nameof(IsFixed)); } }

        public bool IsFixed
        {
            get => fixedLocation != FixedRecordLocation.Scrollable;
            set { if (value != IsFixed) FixedLocation = value ? FixedRecordLocation.FixedToTop : FixedRecordLocation.Scrollable; }
        }

        /// <summary>Moves the record to where the current sort order puts it.</summary>
        public void RefreshSortPosition() => (ParentCollection as RecordCollection)?.Rebuild();

        public Visibility Visibility
        {
            get => visibility;
            set => SetField(ref visibility, value);
        }

        /// <summary>Expands or collapses the record; the grid's RecordExpanding/RecordCollapsing events may cancel.</summary>
        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                if (isExpanded == value)
                    return;
                DataPresenterBase presenter = DataPresenter;
                if (presenter != null && !presenter.OnRecordExpansionChanging(this, value))
                    return;
                isExpanded = value;
                RaisePropertyChangedEvent(nameof(IsExpanded));
                presenter?.OnRecordExpansionChanged(this, value);
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected == value)
                    return;
                DataPresenterBase presenter = DataPresenter;
                if (presenter != null)
                {
                    if (value) presenter.SelectedItems.Records.Add(this);
                    else presenter.SelectedItems.Records.Remove(this);
                }
                else
                {
                    SetSelectedCore(value);
                }
            }
        }

        internal void SetSelectedCore(bool value)
        {
            if (isSelected == value) return;
            isSelected = value;
            RaisePropertyChangedEvent(nameof(IsSelected));
        }

        public bool IsActive
        {
            get => DataPresenter?.ActiveRecord == this;
            set
            {
                DataPresenterBase presenter = DataPresenter;
                if (presenter == null) return;
                if (value) presenter.ActiveRecord = this;
                else if (presenter.ActiveRecord == this) presenter.ActiveRecord = null;
            }
        }

        internal void RaiseIsActiveChanged() => RaisePropertyChangedEvent(nameof(IsActive));

        public override string ToString() => GetType().Name + " " + Index;
    }

    /// <summary>A record showing one item of the data source.</summary>
    public class DataRecord : Record
    {
        private readonly Dictionary<Field, object> unboundValues = new Dictionary<Field, object>();
        private CellCollection cells;
        private ExpandableFieldRecordCollection childRecords;
        private bool isDataChanged;

        internal DataRecord(FieldLayout fieldLayout, RecordCollectionBase parentCollection, object dataItem) : base(fieldLayout, parentCollection)
        {
            DataItem = dataItem;
        }

        public override RecordType RecordType => RecordType.DataRecord;

        public object DataItem { get; internal set; }

        public int DataItemIndex
        {
            get
            {
                if (ParentCollection?.SourceItems is IList list) return list.IndexOf(DataItem);
                int i = 0;
                if (ParentCollection?.SourceItems != null)
                    foreach (object item in ParentCollection.SourceItems)
                    {
                        if (Equals(item, DataItem)) return i;
                        i++;
                    }
                return -1;
            }
        }

        public bool IsAddRecord { get; internal set; }

        public bool IsDataChanged { get => isDataChanged; private set => SetField(ref isDataChanged, value); }

        public CellCollection Cells => cells ?? (cells = new CellCollection(this));

        /// <summary>One ExpandableFieldRecord per expandable (collection) field of the item.</summary>
        public ExpandableFieldRecordCollection ChildRecords
        {
            get
            {
                if (childRecords == null)
                {
                    childRecords = new ExpandableFieldRecordCollection(this);
                    if (FieldLayout != null)
                        foreach (Field expandable in FieldLayout.Fields.Where(f => f.IsExpandableResolved && f.Visibility != Visibility.Collapsed))
                            childRecords.AddRecord(new ExpandableFieldRecord(FieldLayout, childRecords, expandable));
                }
                return childRecords;
            }
        }

        public override bool HasChildren => ChildRecords.Count > 0;

        internal bool HasChildRecordsAllocated => childRecords != null;

        public override ViewableRecordCollection ViewableChildRecords => ChildRecords.ViewableRecords;

        /// <summary>Stops the record's child collections following their data once the record is dropped.</summary>
        internal void Unhook()
        {
            if (childRecords != null)
                foreach (ExpandableFieldRecord child in childRecords.OfType<ExpandableFieldRecord>()) child.Unhook();
        }

        /// <summary>Reads the value shown in the cell of <paramref name="field"/>.</summary>
        public object GetCellValue(Field field) => GetCellValue(field, false);

        public object GetCellValue(Field field, bool useConverter)
        {
            if (field == null) throw new ArgumentNullException(nameof(field));
            object value;
            if (field.BindingType == BindingType.Unbound || field.BindingType == BindingType.UnboundDataValue)
                value = unboundValues.TryGetValue(field, out object stored) ? stored : null;
            else if (field.BindingType == BindingType.PassThru)
                value = DataItem;
            else
                value = ReadProperty(DataItem, field.Name);
            if (useConverter && field.Converter != null)
                value = field.Converter.Convert(value, field.DataType ?? typeof(object), field.ConverterParameter, System.Globalization.CultureInfo.CurrentCulture);
            return value;
        }

        public object GetCellValue(string fieldName) => GetCellValue(FieldLayout.Fields[fieldName] ?? throw new ArgumentException("No field named " + fieldName, nameof(fieldName)));

        public bool SetCellValue(Field field, object value) => SetCellValue(field, value, false);

        /// <summary>Writes the value of a cell to the data item (or to the record for unbound fields).</summary>
        public bool SetCellValue(Field field, object value, bool suppressErrorMessagePrompt)
        {
            if (field == null) throw new ArgumentNullException(nameof(field));
            object oldValue = GetCellValue(field);
            if (field.BindingType == BindingType.Unbound || field.BindingType == BindingType.UnboundDataValue)
            {
                unboundValues[field] = value;
            }
            else
            {
                if (DataItem is IEditableObject editable && !isDataChanged)
                    editable.BeginEdit();
                // In this stub a value the data item rejects only makes this method return false,
                // and suppressErrorMessagePrompt is never read, so no error prompt appears
                // whatever it is set to; in the Infragistics grid that argument decides whether an
                // error prompt is shown.
                if (!WriteProperty(DataItem, field.Name, value))
                    return false;
            }
            IsDataChanged = true;
            Cells.GetCellIfAllocated(field)?.RaiseValueChanged();
            DataPresenter?.OnCellValueChanged(this, field, oldValue, value);
            return true;
        }

        /// <summary>Commits the pending changes of the data item.</summary>
        public bool Update()
        {
            if (DataItem is IEditableObject editable && isDataChanged)
                editable.EndEdit();
            IsDataChanged = false;
            return true;
        }

        internal static object ReadProperty(object item, string name)
        {
            if (item == null || string.IsNullOrEmpty(name)) return null;
            PropertyDescriptor property = TypeDescriptor.GetProperties(item)[name];
            return property?.GetValue(item);
        }

        internal static bool WriteProperty(object item, string name, object value)
        {
            if (item == null || string.IsNullOrEmpty(name)) return false;
            PropertyDescriptor property = TypeDescriptor.GetProperties(item)[name];
            if (property == null || property.IsReadOnly) return false;
            if (value != null && !property.PropertyType.IsInstanceOfType(value))
            {
                Type target = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                try { value = value is string s && s.Length == 0 && target != typeof(string) ? null : Convert.ChangeType(value, target, System.Globalization.CultureInfo.CurrentCulture); }
                catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException) { return false; }
            }
            property.SetValue(item, value);
            return true;
        }

        public override string ToString() => "DataRecord: " + DataItem;
    }

    /// <summary>The row of an expandable field: it holds the records of the child collection.</summary>
    public class ExpandableFieldRecord : Record
    {
        private RecordCollection childRecords;

        /// <summary>Starts expanded, so a data record's child records show when it is expanded.</summary>
        internal ExpandableFieldRecord(FieldLayout fieldLayout, RecordCollectionBase parentCollection, Field field) : base(fieldLayout, parentCollection)
        {
            Field = field;
            isExpanded = true;
        }

        public override RecordType RecordType => RecordType.ExpandableFieldRecord;

        public Field Field { get; }


        public IEnumerable ChildItems => DataRecord.ReadProperty((ParentRecord as DataRecord)?.DataItem, Field.Name) as IEnumerable;

        public RecordCollection ChildRecords
        {
            get
            {
                if (childRecords == null)
                {
                    childRecords = new RecordCollection(DataPresenter, this);
                    childRecords.Bind(ChildItems, Field);
                }
                return childRecords;
            }
        }

        public override bool HasChildren => ChildRecords.Count > 0;

        public override ViewableRecordCollection ViewableChildRecords => ChildRecords.ViewableRecords;

        internal void Unhook() => childRecords?.Unbind();

        public override string Description { get => base.Description ?? Field.Label?.ToString() ?? Field.Name; set => base.Description = value; }
    }

    /// <summary>A row heading the records that share one value of a group-by field.</summary>
    public class GroupByRecord : Record
    {
        internal GroupByRecord(FieldLayout fieldLayout, RecordCollectionBase parentCollection, Field groupByField, object value) : base(fieldLayout, parentCollection)
        {
            GroupByField = groupByField;
            Value = value;
            ChildRecords = new RecordCollection(parentCollection?.DataPresenter, this);
        }

        public override RecordType RecordType => GroupByField != null ? RecordType.GroupByField : RecordType.GroupByFieldLayout;

        public Field GroupByField { get; }

        public object Value { get; }

        public RecordCollection ChildRecords { get; }

        public override bool HasChildren => ChildRecords.Count > 0;

        public override ViewableRecordCollection ViewableChildRecords => ChildRecords.ViewableRecords;

        public override string Description
        {
            get => base.Description ?? ((GroupByField?.Label ?? GroupByField?.Name) + ": " + Value + " (" + ChildRecords.Count + " items)");
            set => base.Description = value;
        }
    }

    public class SummaryRecord : Record
    {
        internal SummaryRecord(FieldLayout fieldLayout, RecordCollectionBase parentCollection) : base(fieldLayout, parentCollection) { }

        public override RecordType RecordType => RecordType.SummaryRecord;
    }

    /// <summary>The label row shown above a record.</summary>
    public class HeaderRecord : Record
    {
        internal HeaderRecord(FieldLayout fieldLayout, Record attachedToRecord) : base(fieldLayout, attachedToRecord?.ParentCollection)
        {
            AttachedToRecord = attachedToRecord;
        }

        public override RecordType RecordType => RecordType.HeaderRecord;

        public Record AttachedToRecord { get; }
    }

    /// <summary>Base list of records.</summary>
    public abstract class RecordCollectionBase : IList<Record>, IList, INotifyCollectionChanged
    {
        private readonly List<Record> records = new List<Record>();
        private ViewableRecordCollection viewable;

        internal RecordCollectionBase(DataPresenterBase dataPresenter, Record parentRecord)
        {
            DataPresenter = dataPresenter;
            ParentRecord = parentRecord;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public DataPresenterBase DataPresenter { get; internal set; }

        public Record ParentRecord { get; }

        public DataRecord ParentDataRecord => ParentRecord as DataRecord ?? ParentRecord?.ParentDataRecord;

        internal IEnumerable SourceItems { get; set; }

        public ViewableRecordCollection ViewableRecords => viewable ?? (viewable = new ViewableRecordCollection(this));

        public int Count => records.Count;

        public bool IsReadOnly => true;

        public Record this[int index] => records[index];

        Record IList<Record>.this[int index] { get => records[index]; set => throw new NotSupportedException(); }

        object IList.this[int index] { get => records[index]; set => throw new NotSupportedException(); }

        public int IndexOf(Record item) => records.IndexOf(item);

        public bool Contains(Record item) => records.Contains(item);

        public void CopyTo(Record[] array, int arrayIndex) => records.CopyTo(array, arrayIndex);

        public IEnumerator<Record> GetEnumerator() => records.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => records.GetEnumerator();

        /// <summary>Expands every record (and with <paramref name="expandChildrenRecursively"/> every descendant).</summary>
        public void ExpandAll(bool expandChildrenRecursively) => SetExpanded(true, expandChildrenRecursively);

        public void CollapseAll(bool collapseChildrenRecursively) => SetExpanded(false, collapseChildrenRecursively);

        private void SetExpanded(bool expanded, bool recursive)
        {
            foreach (Record record in records.ToList())
            {
                if (record.HasChildren || !expanded)
                    record.IsExpanded = expanded;
                // Collapsing does not make child records that were never shown.
                if (recursive && (expanded || !(record is DataRecord dr) || dr.HasChildRecordsAllocated))
                    ChildCollectionOf(record)?.SetExpanded(expanded, true);
            }
        }

        internal static RecordCollectionBase ChildCollectionOf(Record record)
        {
            switch (record)
            {
                case DataRecord dr: return dr.ChildRecords;
                case ExpandableFieldRecord er: return er.ChildRecords;
                case GroupByRecord gr: return gr.ChildRecords;
                default: return null;
            }
        }

        internal void AddRecord(Record record) => InsertRecord(records.Count, record);

        internal void InsertRecord(int index, Record record)
        {
            record.ParentCollection = this;
            records.Insert(index, record);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, record, index));
        }

        internal void ResetRecords(IEnumerable<Record> newRecords)
        {
            records.Clear();
            foreach (Record record in newRecords)
            {
                record.ParentCollection = this;
                records.Add(record);
            }
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        void ICollection<Record>.Add(Record item) => throw new NotSupportedException();
        void ICollection<Record>.Clear() => throw new NotSupportedException();
        bool ICollection<Record>.Remove(Record item) => throw new NotSupportedException();
        void IList<Record>.Insert(int index, Record item) => throw new NotSupportedException();
        void IList<Record>.RemoveAt(int index) => throw new NotSupportedException();
        int IList.Add(object value) => throw new NotSupportedException();
        void IList.Clear() => throw new NotSupportedException();
        bool IList.Contains(object value) => value is Record r && Contains(r);
        int IList.IndexOf(object value) => value is Record r ? IndexOf(r) : -1;
        void IList.Insert(int index, object value) => throw new NotSupportedException();
        void IList.Remove(object value) => throw new NotSupportedException();
        void IList.RemoveAt(int index) => throw new NotSupportedException();
        bool IList.IsFixedSize => false;
        void ICollection.CopyTo(Array array, int index) => ((ICollection)records).CopyTo(array, index);
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => this;
    }

    /// <summary>Records made from a list of data items (top level, groups, or the items of an expandable field).</summary>
    public class RecordCollection : RecordCollectionBase
    {
        private INotifyCollectionChanged observedSource;
        private IBindingList observedList;
        private Field parentField;
        private volatile bool rebuildPending;

        internal RecordCollection(DataPresenterBase dataPresenter, Record parentRecord) : base(dataPresenter, parentRecord) { }


        /// <summary>Builds one DataRecord per item (grouping when the layout has group-by fields), keeping the records of items already shown.</summary>
        internal void Bind(IEnumerable items, Field ownerField)
        {
            parentField = ownerField;
            if (!ReferenceEquals(SourceItems, items))
            {
                Unobserve();
                observedSource = items as INotifyCollectionChanged;
                if (observedSource != null) observedSource.CollectionChanged += OnSourceChanged;
                else if ((observedList = items as IBindingList) != null) observedList.ListChanged += OnSourceListChanged;
            }
            SourceItems = items;
            Rebuild();
        }

        private void Unobserve()
        {
            if (observedSource != null) observedSource.CollectionChanged -= OnSourceChanged;
            if (observedList != null) observedList.ListChanged -= OnSourceListChanged;
            observedSource = null;
            observedList = null;
        }

        internal void Unbind()
        {
            foreach (DataRecord record in AllDataRecords(this).ToList()) record.Unhook();
            Unobserve();
            SourceItems = null;
            ResetRecords(Enumerable.Empty<Record>());
        }

        private void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e) => RebuildOnDispatcher();

        private void OnSourceListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType != ListChangedType.ItemChanged) RebuildOnDispatcher();
        }

        /// <summary>Rebuilds at once on the grid's thread; changes raised on another thread rebuild once on the grid's Dispatcher.</summary>
        private void RebuildOnDispatcher()
        {
            System.Windows.Threading.Dispatcher dispatcher = DataPresenter?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess()) { Rebuild(); return; }
            if (rebuildPending) return;
            rebuildPending = true;
            dispatcher.BeginInvoke(new Action(() =>
            {
                rebuildPending = false;
                if (SourceItems != null) Rebuild();
            }));
        }

        internal void Rebuild()
        {
            Dictionary<object, DataRecord> existing = new Dictionary<object, DataRecord>(ReferenceEqualityComparer.Instance);
            foreach (DataRecord record in AllDataRecords(this))
                if (record.DataItem != null && !existing.ContainsKey(record.DataItem))
                    existing[record.DataItem] = record;

            List<DataRecord> dataRecords = new List<DataRecord>();
            if (SourceItems != null)
            {
                foreach (object item in SourceItems)
                {
                    if (item == null) continue;
                    if (!existing.TryGetValue(item, out DataRecord record))
                    {
                        FieldLayout layout = DataPresenter?.ResolveFieldLayout(item, this) ?? new FieldLayout();
                        record = new DataRecord(layout, this, item);
                        existing[item] = record;
                        DataPresenter?.OnRecordInitialized(record, false);
                    }
                    dataRecords.Add(record);
                }
            }

            foreach (DataRecord dropped in AllDataRecords(this).Except(dataRecords).ToList())
                dropped.Unhook();

            FieldLayout firstLayout = dataRecords.FirstOrDefault()?.FieldLayout;
            IEnumerable<DataRecord> ordered = Sort(dataRecords, firstLayout);
            List<FieldSortDescription> groupBy = firstLayout?.SortedFields.Where(s => s.IsGroupBy).ToList() ?? new List<FieldSortDescription>();
            ResetRecords(groupBy.Count > 0 ? Group(ordered, firstLayout, groupBy, 0, this) : ordered.Cast<Record>());
            DataPresenter?.OnRecordsChanged(this);
        }

        private static IEnumerable<DataRecord> AllDataRecords(RecordCollectionBase collection)
        {
            foreach (Record record in collection)
            {
                if (record is DataRecord dr) yield return dr;
                else if (record is GroupByRecord gr)
                    foreach (DataRecord inner in AllDataRecords(gr.ChildRecords)) yield return inner;
            }
        }

        private static IEnumerable<DataRecord> Sort(List<DataRecord> records, FieldLayout layout)
        {
            if (layout == null || layout.SortedFields.Count == 0)
                return records;
            IOrderedEnumerable<DataRecord> ordered = null;
            foreach (FieldSortDescription sort in layout.SortedFields)
            {
                Field field = sort.Field ?? layout.Fields[sort.FieldName];
                if (field == null) continue;
                Func<DataRecord, object> key = r => r.GetCellValue(field);
                bool descending = sort.Direction == ListSortDirection.Descending;
                IComparer custom = sort.IsGroupBy ? (field.Settings.GroupByComparer ?? field.Settings.SortComparer) : field.Settings.SortComparer;
                IComparer<object> comparer = custom != null ? new RecordComparer(custom, field) : ValueComparer.Instance;
                if (custom != null) key = r => r;
                ordered = ordered == null
                    ? (descending ? records.OrderByDescending(key, comparer) : records.OrderBy(key, comparer))
                    : (descending ? ordered.ThenByDescending(key, comparer) : ordered.ThenBy(key, comparer));
            }
            return (IEnumerable<DataRecord>)ordered ?? records;
        }

        private static IEnumerable<Record> Group(IEnumerable<DataRecord> records, FieldLayout layout, List<FieldSortDescription> groupBy, int level, RecordCollectionBase parent)
        {
            Field field = groupBy[level].Field ?? layout.Fields[groupBy[level].FieldName];
            if (field == null)
                return records;
            List<Record> groups = new List<Record>();
            foreach (IGrouping<object, DataRecord> grouping in records.GroupBy(r => r.GetCellValue(field)))
            {
                GroupByRecord group = new GroupByRecord(layout, parent, field, grouping.Key);
                IEnumerable<Record> children = level + 1 < groupBy.Count ? Group(grouping, layout, groupBy, level + 1, group.ChildRecords) : grouping;
                group.ChildRecords.ResetRecords(children);
                groups.Add(group);
            }
            return groups;
        }

        private sealed class ReferenceEqualityComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceEqualityComparer Instance = new ReferenceEqualityComparer();
            bool IEqualityComparer<object>.Equals(object x, object y) => ReferenceEquals(x, y);
            public int GetHashCode(object obj) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
        }
    }

    /// <summary>Hands a field's own comparer the cells being compared (as the real grid does).</summary>
    internal sealed class RecordComparer : IComparer<object>
    {
        private readonly IComparer comparer;
        private readonly Field field;

        public RecordComparer(IComparer comparer, Field field)
        {
            this.comparer = comparer;
            this.field = field;
        }

        public int Compare(object x, object y) => comparer.Compare(((DataRecord)x).Cells[field], ((DataRecord)y).Cells[field]);
    }

    /// <summary>Compares cell values: nulls first, then IComparable, then text.</summary>
    internal sealed class ValueComparer : IComparer<object>
    {
        public static readonly ValueComparer Instance = new ValueComparer();

        public int Compare(object x, object y)
        {
            if (x == null) return y == null ? 0 : -1;
            if (y == null) return 1;
            if (x is IComparable cx && x.GetType() == y.GetType()) return cx.CompareTo(y);
            return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCulture);
        }
    }

    /// <summary>The ExpandableFieldRecords of a DataRecord.</summary>
    public class ExpandableFieldRecordCollection : RecordCollectionBase
    {
        internal ExpandableFieldRecordCollection(DataRecord parentRecord) : base(parentRecord.DataPresenter, parentRecord) { }

        public ExpandableFieldRecord this[string fieldName] => this.OfType<ExpandableFieldRecord>().FirstOrDefault(r => r.Field.Name == fieldName);

        public ExpandableFieldRecord this[Field field] => this.OfType<ExpandableFieldRecord>().FirstOrDefault(r => r.Field == field);
    }

    /// <summary>The records of a collection that are shown: visible ones, in order.</summary>
    public class ViewableRecordCollection : IList<Record>, IList, INotifyCollectionChanged
    {
        private readonly RecordCollectionBase source;

        internal ViewableRecordCollection(RecordCollectionBase source)
        {
            this.source = source;
            source.CollectionChanged += (s, e) => CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// This stub lists only the collection's own records that are Visible and pass the record
        /// filters. The Infragistics viewable collection also holds special records such as the add
        /// record and summary records, which this stub never adds.
        /// </summary>
        private List<Record> Items => source.Where(r => r.Visibility == Visibility.Visible && !IsFilteredOut(r)).ToList();

        private static bool IsFilteredOut(Record record)
        {
            if (!(record is DataRecord dr) || dr.FieldLayout == null) return false;
            List<bool> results = new List<bool>();
            foreach (RecordFilter filter in dr.FieldLayout.RecordFilters)
            {
                Field field = filter.Field ?? dr.FieldLayout.Fields[filter.FieldName];
                if (field != null)
                    results.Add(filter.MeetsCriteria(dr.GetCellValue(field)));
            }
            if (results.Count == 0) return false;
            bool matchAny = dr.FieldLayout.Settings.RecordFiltersLogicalOperator == Infragistics.Windows.Controls.LogicalOperator.Or;
            return matchAny ? !results.Contains(true) : results.Contains(false);
        }

        public int Count => Items.Count;

        public bool IsReadOnly => true;

        public Record this[int index] => Items[index];

        Record IList<Record>.this[int index] { get => this[index]; set => throw new NotSupportedException(); }

        object IList.this[int index] { get => this[index]; set => throw new NotSupportedException(); }

        public int IndexOf(Record item) => Items.IndexOf(item);

        public bool Contains(Record item) => Items.Contains(item);

        public void CopyTo(Record[] array, int arrayIndex) => Items.CopyTo(array, arrayIndex);

        public IEnumerator<Record> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        void ICollection<Record>.Add(Record item) => throw new NotSupportedException();
        void ICollection<Record>.Clear() => throw new NotSupportedException();
        bool ICollection<Record>.Remove(Record item) => throw new NotSupportedException();
        void IList<Record>.Insert(int index, Record item) => throw new NotSupportedException();
        void IList<Record>.RemoveAt(int index) => throw new NotSupportedException();
        int IList.Add(object value) => throw new NotSupportedException();
        void IList.Clear() => throw new NotSupportedException();
        bool IList.Contains(object value) => value is Record r && Contains(r);
        int IList.IndexOf(object value) => value is Record r ? IndexOf(r) : -1;
        void IList.Insert(int index, object value) => throw new NotSupportedException();
        void IList.Remove(object value) => throw new NotSupportedException();
        void IList.RemoveAt(int index) => throw new NotSupportedException();
        bool IList.IsFixedSize => false;
        void ICollection.CopyTo(Array array, int index) => ((ICollection)Items).CopyTo(array, index);
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => this;
    }
}
