// Stands in for the Infragistics WPF v21.2 DataPresenter library: cells and the selection collections.
using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Infragistics.Windows.DataPresenter
{
    /// <summary>The value of one field in one data record.</summary>
    public class Cell : PropertyChangeNotifier, Infragistics.Windows.Selection.ISelectableItem
    {
        private bool isSelected;
        private Style editorStyle;
        private Type editAsType;

        internal Cell(DataRecord record, Field field)
        {
            Record = record;
            Field = field;
        }

        public DataRecord Record { get; }

        public Field Field { get; }

        public DataPresenterBase DataPresenter => Record.DataPresenter;

        public object Value
        {
            get => Record.GetCellValue(Field);
            set => Record.SetCellValue(Field, value);
        }


        public bool IsDataChanged => Record.IsDataChanged;

        public bool IsEnabled => Record.Visibility == Visibility.Visible;

        public bool IsInEditMode => DataPresenter?.IsInEditMode == true && DataPresenter.ActiveCell == this;

        public Style EditorStyle { get => editorStyle ?? Field.EditorStyle; set => SetField(ref editorStyle, value); }

        public Type EditAsType { get => editAsType ?? Field.EditAsTypeResolved; set => SetField(ref editAsType, value); }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected == value) return;
                DataPresenterBase presenter = DataPresenter;
                if (presenter != null)
                {
                    if (value) presenter.SelectedItems.Cells.Add(this);
                    else presenter.SelectedItems.Cells.Remove(this);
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
            get => DataPresenter?.ActiveCell == this;
            set
            {
                DataPresenterBase presenter = DataPresenter;
                if (presenter == null) return;
                if (value) presenter.ActiveCell = this;
                else if (presenter.ActiveCell == this) presenter.ActiveCell = null;
            }
        }

        internal void RaiseIsActiveChanged() => RaisePropertyChangedEvent(nameof(IsActive));

        /// <summary>Ends edit mode on this cell, keeping the edited value; false when the cell is not being edited or ending was cancelled.</summary>
        public bool EndEditMode() => IsInEditMode && DataPresenter.ExecuteCommand(DataPresenterCommands.EndEditModeAndAcceptChanges);

        internal void RaiseValueChanged() => RaisePropertyChangedEvent(nameof(Value));

        public override string ToString() => Field?.Name + ": " + Value;
    }

    /// <summary>The cells of a data record, one per field of its layout, made when first asked for.</summary>
    public class CellCollection : IEnumerable<Cell>
    {
        private readonly DataRecord record;
        private readonly Dictionary<Field, Cell> cells = new Dictionary<Field, Cell>();

        internal CellCollection(DataRecord record)
        {
            this.record = record;
        }

        private FieldCollection Fields => record.FieldLayout?.Fields ?? new FieldCollection();

        public int Count => Fields.Count;

        public Cell this[int index] => this[Fields[index]];

        public Cell this[string fieldName] => this[Fields[fieldName] ?? throw new ArgumentException("No field named " + fieldName, nameof(fieldName))];

        public Cell this[Field field]
        {
            get
            {
                if (field == null) throw new ArgumentNullException(nameof(field));
                if (!cells.TryGetValue(field, out Cell cell))
                {
                    cell = new Cell(record, field);
                    cells[field] = cell;
                }
                return cell;
            }
        }

        public int IndexOf(Cell cell) => cell == null ? -1 : Fields.IndexOf(cell.Field);

        internal Cell GetCellIfAllocated(Field field) => cells.TryGetValue(field, out Cell cell) ? cell : null;

        internal IEnumerable<Cell> AllocatedCells => cells.Values;

        public IEnumerator<Cell> GetEnumerator() => Fields.Select(f => this[f]).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// A list of selected items of one kind. With a grid, adding raises SelectedItemsChanging (which
    /// may refuse), sets the item's IsSelected and raises SelectedItemsChanged; without one it is a plain list.
    /// </summary>
    public abstract class SelectedItemCollectionBase : IList, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly List<object> items = new List<object>();

        internal SelectedItemCollectionBase(DataPresenterBase owner)
        {
            Owner = owner;
        }

        internal DataPresenterBase Owner { get; }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Count => items.Count;

        internal abstract Type ItemType { get; }

        internal abstract void SetSelected(object item, bool value);

        protected object GetItem(int index) => items[index];

        protected bool InsertCore(int index, object item, bool raiseChanging = true)
        {
            if (item == null || items.Contains(item)) return false;
            if (raiseChanging && Owner != null && !Owner.OnSelectionChanging(ItemType, items.Concat(new[] { item }).ToArray())) return false;
            items.Insert(index, item);
            if (Owner != null) SetSelected(item, true);
            Changed(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
            return true;
        }

        protected bool RemoveCore(object item)
        {
            int index = items.IndexOf(item);
            if (index < 0) return false;
            items.RemoveAt(index);
            if (Owner != null) SetSelected(item, false);
            Changed(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            return true;
        }

        public void Clear()
        {
            if (items.Count == 0) return;
            List<object> old = items.ToList();
            items.Clear();
            if (Owner != null) foreach (object item in old) SetSelected(item, false);
            Changed(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void Changed(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
            Owner?.OnSelectionChanged(ItemType);
        }

        protected int IndexOfCore(object item) => items.IndexOf(item);

        protected IEnumerable<object> ItemsCore => items;

        bool IList.IsReadOnly => false;
        bool IList.IsFixedSize => false;
        object IList.this[int index] { get => items[index]; set => throw new NotSupportedException(); }
        int IList.Add(object value) => InsertCore(items.Count, value) ? items.Count - 1 : -1;
        bool IList.Contains(object value) => items.Contains(value);
        int IList.IndexOf(object value) => items.IndexOf(value);
        void IList.Insert(int index, object value) => InsertCore(index, value);
        void IList.Remove(object value) => RemoveCore(value);
        void IList.RemoveAt(int index) => RemoveCore(items[index]);
        void ICollection.CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => this;
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>The typed face of a selection list.</summary>
    public abstract class SelectedItemCollection<T> : SelectedItemCollectionBase, IList<T> where T : class
    {
        internal SelectedItemCollection(DataPresenterBase owner) : base(owner) { }

        internal override Type ItemType => typeof(T);

        public T this[int index] { get => (T)GetItem(index); set => throw new NotSupportedException(); }

        public bool IsReadOnly => false;

        public void Add(T item) => InsertCore(Count, item);

        /// <summary>Adds the items the program selects at once; SelectedItemsChanging is not raised for them.</summary>
        public void AddRange(IEnumerable<T> items)
        {
            foreach (T item in items.ToList())
                InsertCore(Count, item, false);
        }

        public void Insert(int index, T item) => InsertCore(index, item);

        public bool Remove(T item) => RemoveCore(item);

        public void RemoveAt(int index) => RemoveCore(GetItem(index));

        public bool Contains(T item) => IndexOfCore(item) >= 0;

        public int IndexOf(T item) => IndexOfCore(item);

        public void CopyTo(T[] array, int arrayIndex) => ItemsCore.Cast<T>().ToList().CopyTo(array, arrayIndex);

        public IEnumerator<T> GetEnumerator() => ItemsCore.Cast<T>().ToList().GetEnumerator();
    }

    /// <summary>Selected records of a grid.</summary>
    public class SelectedRecordCollection : SelectedItemCollection<Record>
    {
        internal SelectedRecordCollection(DataPresenterBase owner) : base(owner) { }

        public void AddRange(Record[] records, bool ensureRecordsAreInOrder, bool clearExisting)
        {
            if (clearExisting) Clear();
            AddRange(ensureRecordsAreInOrder ? records.OrderBy(r => r.Index) : records);
        }

        internal override void SetSelected(object item, bool value) => ((Record)item).SetSelectedCore(value);
    }

    /// <summary>Selected cells of a grid.</summary>
    public class SelectedCellCollection : SelectedItemCollection<Cell>
    {
        internal SelectedCellCollection(DataPresenterBase owner) : base(owner) { }

        internal override void SetSelected(object item, bool value) => ((Cell)item).SetSelectedCore(value);
    }

    /// <summary>Selected fields of a grid.</summary>
    public class SelectedFieldCollection : SelectedItemCollection<Field>
    {
        internal SelectedFieldCollection(DataPresenterBase owner) : base(owner) { }

        internal override void SetSelected(object item, bool value) => ((Field)item).IsSelected = value;
    }

    /// <summary>What is selected in a grid: records, cells and fields (a holder without a grid is a plain list, as in SelectedItemsChanging).</summary>
    public class SelectedItemHolder : IEnumerable<object>
    {
        internal SelectedItemHolder(DataPresenterBase owner)
        {
            Records = new SelectedRecordCollection(owner);
            Cells = new SelectedCellCollection(owner);
            Fields = new SelectedFieldCollection(owner);
        }

        public SelectedRecordCollection Records { get; }

        public SelectedCellCollection Cells { get; }

        public SelectedFieldCollection Fields { get; }

        public int Count => Records.Count + Cells.Count + Fields.Count;

        public bool HasSelection => Count > 0;

        public void Clear()
        {
            Records.Clear();
            Cells.Clear();
            Fields.Clear();
        }

        /// <summary>The selected records, then cells, then fields.</summary>
        public IEnumerator<object> GetEnumerator() => Records.Cast<object>().Concat(Cells).Concat(Fields).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The fields and records a grid shows for one field layout.</summary>
    public class CellsInViewState
    {
        internal CellsInViewState(FieldLayout fieldLayout, IList<Field> fields, IList<Record> records)
        {
            FieldLayout = fieldLayout;
            Fields = fields;
            Records = records;
        }

        public FieldLayout FieldLayout { get; }

        public IList<Field> Fields { get; }

        public IList<Record> Records { get; }
    }
}
