/*
 * ObservableCollection subclass that attaches PropertyChanged handlers to its items, tracks a
 * dirty flag, and reports adds and removals through the shared PhdEventMgrCl. _handlers lists the
 * handlers that InsertItem attaches to each item implementing INotifyPropertyChanged; it starts
 * with OnPropertyChanged, so any item property change sets ListDirty. A second handler set, the
 * class's own PropertyChanged event, is attached by Add, Insert, AddRange, SetItem and
 * AddPropertyHandler. Add, change and delete notifications start switched off and only fire, and
 * mark the list dirty, after EnableEvents. Sorting is done with Move calls, and current-item
 * navigation goes through the WPF default collection view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using PRIVARA.Common;
using PRIVARA.Core.Extensions;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.ViewModels
{
    public class SortableObservableCollection<T> : ObservableCollection<T>, IDisposable, IDirty
    {
        /// <summary>
        /// Handlers to attach to every notifying item; removal methods detach exactly these.
        /// </summary>
        private ObservableCollection<PropertyChangedEventHandler> _handlers;
        /// <summary>
        /// Separate from _handlers: this event's delegate is attached directly to items and is not
        /// detached by Remove, RemoveAt or RemoveRange.
        /// </summary>
        protected override event PropertyChangedEventHandler PropertyChanged;
        public PhdEventMgrCl EventMgr;
        public localEventCl LclEvent;

        public SortableObservableCollection()
        {
            _handlers = new ObservableCollection<PropertyChangedEventHandler>();
            Initialize();
        }

        private void Initialize()
        {
            EventMgr = PhdEventMgrCl.EventManager;
            LclEvent = new localEventCl();

            // Turn off events
            AddEventsOff = true;
            ChangeEventsOff = true;
            DeleteEventsOff = true;

            // Add this class's handler explicitly. This allows the manual
            // clearing of handlers.
            if (!_handlers.Contains(OnPropertyChanged))
                _handlers.Add(OnPropertyChanged);
        }

        /// <summary>
        /// Runs Dispose(false), which detaches handlers and disposes LclEvent just as Dispose()
        /// does.
        /// </summary>
        ~SortableObservableCollection()
        {
            Dispose(false);
        }

        /// <summary>
        /// Unsubscribing first keeps pHandler from being attached twice when the same handler is
        /// added again.
        /// </summary>
        public void AddPropertyHandler(PropertyChangedEventHandler pHandler)
        {
            PropertyChanged -= pHandler;
            PropertyChanged += pHandler;
            LclEvent.addEventItem("CollectionChanged", PropertyChanged);
            // Restores OnPropertyChanged after RemoveAllHandlers has emptied _handlers.
            if (!_handlers.Contains(OnPropertyChanged))
                _handlers.Add(OnPropertyChanged);

            // Reattaches the whole combined PropertyChanged delegate to every notifying item; the
            // removal before adding keeps each item from holding it twice.
            for (var ndx = Count; ndx >= 1; ndx--)
                if (PropertyChanged != null && this[ndx - 1] is INotifyPropertyChanged)
                {
                    ((INotifyPropertyChanged)this[ndx - 1]).PropertyChanged
                        -= PropertyChanged;
                    ((INotifyPropertyChanged)this[ndx - 1]).PropertyChanged
                        += PropertyChanged;
                }
        }

        /// <summary>
        /// Null converts to null. Items are copied through Add, so InsertItem attaches
        /// OnPropertyChanged to each one; the settings below repeat those the constructor already
        /// made, including a fresh LclEvent.
        /// </summary>
        public static implicit operator SortableObservableCollection<T>(phdBaseListCl<T> x)
        {
            if (x == null)
                return null;

            var y = x;
            var sx = new SortableObservableCollection<T>();

            foreach (var item in y) sx.Add(item);

            sx.EventMgr = PhdEventMgrCl.EventManager;
            sx.LclEvent = new localEventCl();

            // Turn off events
            sx.AddEventsOff = true;
            sx.ChangeEventsOff = true;
            sx.DeleteEventsOff = true;
            return sx;
        }

        /// <summary>
        /// Copies only the items; handlers, event switches and the dirty flag are not carried over.
        /// </summary>
        public static implicit operator phdBaseListCl<T>(SortableObservableCollection<T> x)
        {
            if (x == null)
                return null;

            var y = x;
            var sx = new phdBaseListCl<T>();

            foreach (var item in y) sx.Add(item);

            return sx;
        }

        public bool AddEventsOff { get; set; }
        public bool ChangeEventsOff { get; set; }
        public bool DeleteEventsOff { get; set; }
        public bool ListDirty { get; set; }

        /// <summary>
        /// Derived from ListDirty alone; assigning Dirty has no effect, so setting it to Clean
        /// leaves a dirty list reported as Change.
        /// </summary>
        public RecordStatus Dirty
        {
            get => ListDirty ? RecordStatus.Change : RecordStatus.Clean;
            set { }
        }

        /// <summary>
        /// Static, so one counter is shared by every collection with the same T.
        /// </summary>
        private static long _isLoading;

        public long IncLoading()
        {
            return Interlocked.Increment(ref _isLoading);
        }

        public long DecLoading()
        {
            var newVal = Interlocked.Decrement(ref _isLoading);
            // A count below zero is reset to 0 before throwing, so later calls start from a
            // consistent value.
            if (newVal < 0)
            {
                Interlocked.Exchange(ref _isLoading, 0);
                throw new Exception("SortableObservableCollection.IsLoading was decremented below 0. A Mismatch exists.");
            }

            return newVal;
        }

        public long IsLoading => Interlocked.Read(ref _isLoading);

        public void AddRange(IEnumerable<T> collection)
        {
            if (collection == null)
                throw new ArgumentNullException("collection");

            var oldVal = AddEventsOff;
            // Suppresses the per-item add events that base.Add raises through InsertItem, so one
            // add event and one Reset are raised after the loop.
            AddEventsOff = true;
            foreach (var item in collection)
            {
                if (PropertyChanged != null)
                {
                    var notifyPropertyChanged = item as INotifyPropertyChanged;
                    if (notifyPropertyChanged != null)
                        notifyPropertyChanged.PropertyChanged += PropertyChanged;
                }

                base.Add(item);
            }

            AddEventsOff = oldVal;
            OnAddEvent(Count - 1);
            OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// base.Add goes through the overridden InsertItem, which attaches every _handlers entry
        /// and raises the add event.
        /// </summary>
        public new void Add(T item)
        {
            if (PropertyChanged != null)
            {
                var notifyPropertyChanged = item as INotifyPropertyChanged;
                if (notifyPropertyChanged != null)
                    notifyPropertyChanged.PropertyChanged += PropertyChanged;
            }


            base.Add(item);
            OnAddEvent(Count - 1);
        }

        /// <summary>
        /// Attached to items through _handlers, so any item property change marks the whole list
        /// dirty.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ListDirty = true;
        }

        public new void Insert(int ndx, T item)
        {
            try
            {
                base.Insert(ndx, item);
            }
            catch (ArgumentOutOfRangeException)
            {
                // The bounds check in Collection<T>.Insert rejects indexes below 0 or above Count;
                // the exception is rethrown with the index in its message.
                throw new ArgumentOutOfRangeException("Index, Value " + ndx.ToString(System.Globalization.CultureInfo.InvariantCulture), " RemoveAt");
            }

            if (PropertyChanged != null)
            {
                var notifyPropertyChanged = item as INotifyPropertyChanged;
                if (notifyPropertyChanged != null)
                    notifyPropertyChanged.PropertyChanged += PropertyChanged;
            }

            OnAddEvent(ndx);
        }

        /// <summary>
        /// The delete event is raised even when the item was not in the list.
        /// </summary>
        public new void Remove(T item)
        {
            // Only items that raise PropertyChanged carry handlers. After the constructor,
            // _handlers always holds at least OnPropertyChanged.
            if (item is INotifyPropertyChanged pcItem && _handlers.Count > 0)
                foreach (var handler in _handlers.Where(handler => handler != null))
                    pcItem.PropertyChanged -= handler;

            base.Remove(item);
            OnDeleteEvent();
        }

        public void RemoveRange(IEnumerable<T> collection)
        {
            if (collection == null)
                throw new ArgumentNullException("collection");

            var oldVal = DeleteEventsOff;
            DeleteEventsOff = true;
            // The input is materialised once because it is enumerated twice, first to detach
            // handlers and then to remove items.
            var itemArray = collection as T[] ?? collection.ToArray();

            if (_handlers.Count > 0)
                foreach (var handler in _handlers.Where(handler => handler != null))
                    itemArray.OfType<INotifyPropertyChanged>().ForEach(x => x.PropertyChanged -= handler);

            foreach (var item in itemArray) base.Remove(item);

            DeleteEventsOff = oldVal;
            OnDeleteEvent();
        }

        public void RemoveAll()
        {
            // Walking from the end keeps the remaining indexes valid during removal; unlike Clear,
            // the items are not disposed.
            for (var i = Items.Count - 1; i >= 0; i--)
            {
                var item = Items[i];

                if (item is INotifyPropertyChanged pcItem && _handlers.Count > 0)
                    foreach (var handler in _handlers.Where(handler => handler != null))
                        pcItem.PropertyChanged -= handler;

                base.Remove(item);
            }

            OnDeleteEvent();
        }

        /// <summary>
        ///     Removes the item at the specified index of the System.Collections.ObjectModel.Collection`1.
        /// </summary>
        /// <param name="ndx">The zero-based index of the element to remove.</param>
        public new void RemoveAt(int ndx)
        {
            // An index out of range throws from Items before any handler is touched.
            if (Items[ndx] is INotifyPropertyChanged pcItem && _handlers.Count > 0)
                foreach (var handler in _handlers.Where(handler => handler != null))
                    pcItem.PropertyChanged -= handler;

            base.RemoveAt(ndx);
            OnDeleteEvent();
        }

        protected void OnAddEvent(int ndx)
        {
            if (AddEventsOff)
                return;

            // The shared manager is notified first, then AddElementEvent receives the item at ndx,
            // and only then is the list marked dirty.
            EventMgr.Fire("CollectionChanged", this, new PropertyChangedEventArgs("CollectionChanged"));
            AddElementEvent?.Invoke(this, this[ndx]);
            ListDirty = true;
        }

        protected void OnChangeEvent(int ndx)
        {
            if (ChangeEventsOff) return;

            EventMgr.Fire("CollectionChanged", this, new PropertyChangedEventArgs("CollectionChanged"));
            ChangeElementEvent?.Invoke(this, this[ndx]);

            ListDirty = true;
        }

        protected void OnDeleteEvent()
        {
            if (DeleteEventsOff)
                return;

            EventMgr.Fire("CollectionChanged", this, new PropertyChangedEventArgs("CollectionChanged"));

            ListDirty = true;
        }

        protected override void InsertItem(int index, T item)
        {
            // A negative index or null item is dropped silently; since Add inserts at Count,
            // Add(null) leaves Count unchanged.
            if (index < 0 || item == null) return;

            base.InsertItem(index, item);

            // Add all applicable handlers to the new item
            if (item is INotifyPropertyChanged pcItem && _handlers != null && _handlers.Count > 0)
                foreach (var handler in _handlers.Where(handler => handler != null))
                    pcItem.PropertyChanged += handler;

            OnAddEvent(index);
        }

        /// <summary>
        /// Replacing an item (this[index] = item) moves the handlers from the replaced item to the
        /// new one.
        /// </summary>
        protected override void SetItem(int index, T item)
        {
            // Swaps handlers from the old item to the new one; no add or change event is raised
            // and ListDirty is left as it was.
            if (Items[index] is INotifyPropertyChanged oldItem)
            {
                foreach (var handler in _handlers.Where(handler => handler != null))
                    oldItem.PropertyChanged -= handler;
                if (PropertyChanged != null)
                    oldItem.PropertyChanged -= PropertyChanged;
            }

            if (item is INotifyPropertyChanged newItem)
            {
                foreach (var handler in _handlers.Where(handler => handler != null))
                    newItem.PropertyChanged += handler;
                if (PropertyChanged != null)
                    newItem.PropertyChanged += PropertyChanged;
            }

            base.SetItem(index, item);
        }

        public SortableObservableCollection(SortableObservableCollection<T> list) : base(list)
        {
            _handlers = new ObservableCollection<PropertyChangedEventHandler>();
            Initialize();
        }

        public SortableObservableCollection(IEnumerable<T> collection) : base(collection)
        {
            _handlers = new ObservableCollection<PropertyChangedEventHandler>();
            Initialize();
        }

        /// <summary>
        /// A handler already in _handlers is ignored; for a new one, removing before adding leaves
        /// each item with exactly one subscription.
        /// </summary>
        public void AddHandler(PropertyChangedEventHandler pHandler)
        {
            if (_handlers.Contains(pHandler))
                return;
            _handlers.Add(pHandler);
            foreach (var item in this.Items.Where(x => x is INotifyPropertyChanged))
            {
                var y = ((INotifyPropertyChanged)item);
                y.PropertyChanged -= pHandler;
                y.PropertyChanged += pHandler;
            }

        }

        public void RemoveHandler(PropertyChangedEventHandler pHandler)
        {
            if (!_handlers.Contains(pHandler))
                return;

            _handlers.Remove(pHandler);

            foreach (var item in this.Items.Where(x => x is INotifyPropertyChanged))
                ((INotifyPropertyChanged)item).PropertyChanged -= pHandler;
        }

        /// <summary>
        /// Sort the items in the given direction based on the lambda expression
        /// </summary>
        /// <param name="keySelector">ie. (x => x.ScenarioId)</param>
        public void Sort<TKey>(Func<T, TKey> keySelector, ListSortDirection direction = ListSortDirection.Ascending)
        {
            // Both directions build a sorted sequence and hand it to ApplySort, which reorders
            // items in place.
            switch (direction)
            {
                case ListSortDirection.Ascending:
                    this.ApplySort(this.Items.OrderBy(keySelector));
                    break;

                case ListSortDirection.Descending:
                    this.ApplySort(this.Items.OrderByDescending(keySelector));
                    break;
            }
        }

        public void Sort<TKey>(Func<T, TKey> keySelector, IComparer<TKey> comparer)
        {
            this.ApplySort(this.Items.OrderBy(keySelector, comparer));
        }

        public void Sort<TKey>(IComparer<TKey> comparer)
        {
            var list = this.Items.ToList();
            // The comparer must also implement IComparer<T>, otherwise this cast throws
            // InvalidCastException.
            list.Sort((IComparer<T>)comparer);
            this.ApplySort(list);
        }

        /// <summary>
        /// Items are placed in target order, so each Move puts one item in its final slot. For
        /// example, [c,a,b] sorted to [a,b,c] moves a from 1 to 0 giving [a,c,b], then b from 2 to
        /// 1, and c stays at 2. Each Move raises a Move notification rather than a Reset.
        /// </summary>
        private void ApplySort(IEnumerable<T> sortedItems)
        {
            var sortedItemsList = sortedItems.ToList();

            foreach (var item in sortedItemsList)
                this.Move(this.IndexOf(item), sortedItemsList.IndexOf(item));
        }

        /// <summary>
        /// Returns the first match in list order, or default(T) when nothing matches.
        /// </summary>
        public T Find(Predicate<T> match)
        {
            if (match == null)
            {
                throw new ArgumentNullException("match");
            }

            foreach (T i in this.Items)
            {
                if (match(i))
                {
                    return i;
                }
            }

            return default(T);
        }

        public int BinarySearch<TKey>(T index, IComparer<TKey> comparer)
        {
            // Searches a copy with T's default comparer, so the list must already be sorted by
            // that order; a miss returns the bitwise complement of the insertion point.
            var list = this.Items.ToList();
            return list.BinarySearch(index);
        }

        public event elementUpdateEvent<T> AddElementEvent;
        public event elementUpdateEvent<T> ChangeElementEvent;

        private ListCollectionView GetDefaultView()
        {
            // Every navigation member uses this same default view, so the current position
            // persists between calls.
            return (ListCollectionView)CollectionViewSource.GetDefaultView(this);
        }

        /// <summary>
        ///     Get the position of the current item
        /// </summary>
        public int CurrentItem => GetDefaultView().CurrentPosition;

        public object CurrentObject => GetDefaultView().CurrentItem;

        /// <summary>
        ///     Move the current item pointer to the first item in the DataView
        /// </summary>
        public void MoveCurrentToFirst()
        {
            GetDefaultView().MoveCurrentToFirst();
        }

        /// <summary>
        ///     Move the current item pointer to the previous item in the DataView
        /// </summary>
        public void MoveCurrentToPrevious()
        {
            GetDefaultView().MoveCurrentToPrevious();
        }

        /// <summary>
        /// Move the current item pointer to the next item in the DataView
        /// </summary>
        public void MoveCurrentToNext()
        {
            GetDefaultView().MoveCurrentToNext();
        }

        /// <summary>
        /// Move the current item pointer to a specified record
        /// </summary>
        public void MoveCurrentTo(object pItem)
        {
            GetDefaultView().MoveCurrentTo(pItem);
        }

        /// <summary>
        ///     Get the item at the specified index, or null if the index is out of range
        /// </summary>
        public object GetItemAt(int index)
        {
            // Out-of-range indexes return null instead of throwing.
            if (index >= 0 && index < Items.Count)
                return Items[index];
            return null;
        }

        public ListCollectionView CollectionView => (ListCollectionView)CollectionViewSource.GetDefaultView(this);

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Detaches _handlers from items and disposes every disposable item. The list is emptied
        /// only on the application's dispatcher thread; elsewhere, or with no Application, the
        /// detached and disposed items stay in the list.
        /// </summary>
        public new void Clear()
        {
            for (var i = _handlers.Count - 1; i >= 0; i--)
            {
                var currentHandler = _handlers[i];
                if (!_handlers.Contains(currentHandler))
                    continue;
                foreach (var item in Items.Where(x => x is INotifyPropertyChanged))
                    ((INotifyPropertyChanged)item).PropertyChanged -= currentHandler;
            }

            foreach (var item in Items.Where(x => x is IDisposable))
                ((IDisposable)item).Dispose();

            if (Thread.CurrentThread == System.Windows.Application.Current?.Dispatcher.Thread)
                base.Clear();
        }

        /// <summary>
        /// Detaches handlers and disposes LclEvent but leaves the items in the list.
        /// </summary>
        protected virtual void Dispose(bool native)
        {
            RemoveAllHandlers();
            LclEvent?.Dispose();
        }

        private void RemoveAllHandlers()
        {
            if (_handlers == null || _handlers.Count <= 0) return;

            for (var i = _handlers.Count - 1; i >= 0; i--)
            {
                var currentHandler = _handlers[i];
                if (!_handlers.Contains(currentHandler))
                    continue;
                foreach (var item in Items.Where(x => x is INotifyPropertyChanged))
                    ((INotifyPropertyChanged)item).PropertyChanged -= currentHandler;
            }

            // After this reset, new items get no handlers until AddHandler or AddPropertyHandler
            // adds some again.
            _handlers = new ObservableCollection<PropertyChangedEventHandler>();
        }


        /// <summary>
        /// Until this is called, add, change and delete notifications do nothing and do not set
        /// ListDirty.
        /// </summary>
        public void EnableEvents()
        {
            AddEventsOff = false;
            ChangeEventsOff = false;
            DeleteEventsOff = false;
        }

        public void DisableEvents()
        {
            AddEventsOff = true;
            ChangeEventsOff = true;
            DeleteEventsOff = true;
        }
    }
}
