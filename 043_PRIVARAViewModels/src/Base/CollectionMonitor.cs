using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;

namespace PRIVARA.Core
{
    /// <summary>
    /// Watches a collection: passes on its CollectionChanged and, when MonitorPropertyChanged is
    /// set, the PropertyChanged of each item (the item is the sender).
    /// </summary>
    public class CollectionMonitor<T> : IDisposable where T : class, IEnumerable, INotifyCollectionChanged
    {
        private T _collection;

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        public bool MonitorPropertyChanged { get; set; }

        public T Collection
        {
            get { return _collection; }
            set
            {
                // Setting the same instance does nothing, so no Reset is raised and no handler is
                // added twice.
                if (ReferenceEquals(_collection, value)) return;
                // Detach must run while _collection still holds the old collection, so the old
                // collection and its items are unsubscribed.
                Detach();
                _collection = value;
                Attach();
                // Listeners get a Reset on every change of collection, including a change to null.
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        private void Attach()
        {
            if (_collection == null) return;
            _collection.CollectionChanged += OnCollectionChanged;
            foreach (object item in _collection) AttachItem(item);
        }

        private void Detach()
        {
            if (_collection == null) return;
            _collection.CollectionChanged -= OnCollectionChanged;
            foreach (object item in _collection) DetachItem(item);
        }

        private void AttachItem(object item)
        {
            if (MonitorPropertyChanged && item is INotifyPropertyChanged notifying)
            {
                // Removing first keeps a handler single even when an item is attached again, as a
                // Reset does for items already attached.
                notifying.PropertyChanged -= OnItemPropertyChanged;
                notifying.PropertyChanged += OnItemPropertyChanged;
            }
        }

        private void DetachItem(object item)
        {
            // Detaching ignores MonitorPropertyChanged, so items attached before the flag was
            // cleared are still released.
            if (item is INotifyPropertyChanged notifying) notifying.PropertyChanged -= OnItemPropertyChanged;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (object item in e.OldItems) DetachItem(item);
            if (e.NewItems != null)
                foreach (object item in e.NewItems) AttachItem(item);
            // A reset leaves no list of the removed items: every current item is attached again.
            if (e.Action == NotifyCollectionChangedAction.Reset)
                foreach (object item in _collection) AttachItem(item);
            CollectionChanged?.Invoke(sender, e);
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(sender, e);
        }

        public void Dispose()
        {
            Detach();
            _collection = null;
        }
    }
}
