using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interactivity;
using PRIVARA.Core;

namespace PRIVARA.Behaviors
{
    //For T1 (Behavior target) we want a DependencyObject
    //For T2 (Collection type) we want INotifyCollectionChanged (to monitor for item add/remove)
    public abstract class CollectionMonitorBehavior<T1, T2> : Behavior<T1>
        where T1 : DependencyObject
        where T2 : class, IList, INotifyCollectionChanged
    {
        /// <summary>
        /// Created on first use through the CollectionMonitor property, so Items can be set before
        /// the behaviour is attached.
        /// </summary>
        private CollectionMonitor<T2> _collectionMonitor;
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register("Items", typeof(T2),
            typeof(CollectionMonitorBehavior<T1, T2>), new PropertyMetadata(OnItemsChanged));

        // We need this overridden because we need to attach/detach
        // to the CollectionChanged event
        protected override void OnAttached()
        {
            base.OnAttached();
            CollectionMonitor.CollectionChanged +=
                ItemsCollectionChanged;
            CollectionMonitor.PropertyChanged +=
                ItemPropertyChanged;
        }

        // This is the opposite of OnAttached - so leftover
        // collections aren't monitoring us any longer
        // AND we can also release the IDisposable wrapper
        protected override void OnDetaching()
        {
            base.OnDetaching();
            CollectionMonitor.CollectionChanged -=
                ItemsCollectionChanged;
            CollectionMonitor.PropertyChanged -=
                ItemPropertyChanged;
            // After disposal the field is cleared, so a later attach creates a fresh monitor with
            // no collection set.
            CollectionMonitor.Dispose();
            _collectionMonitor = null;
        }

        private static void OnItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is CollectionMonitorBehavior<T1,T2> behavior))
            {
                return;
            }

            behavior.UpdateItems(e.NewValue as T2);
        }

        private void UpdateItems(T2 newValue)
        {
            // The monitor always takes the new collection, but subclasses are told only once
            // attached.
            CollectionMonitor.Collection = newValue;
            if (AssociatedObject == null)
            {
                return;
            }

            // Passes the monitor's collection, which now holds newValue, or null when the value
            // was not a T2.
            OnItemsPropertyChanged(Collection);
        }

        // For the dependency property Items
        // we want to directly set the property and
        // have the new value piped in automatically
        public T2 Items
        {
            get => (T2) GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public static readonly DependencyProperty MonitorPropertyChangedProperty = DependencyProperty.Register("MonitorPropertyChanged", typeof(bool),
            typeof(CollectionMonitorBehavior<T1, T2>), new PropertyMetadata(false, OnMonitorPropertyChangedChanged));

        private static void OnMonitorPropertyChangedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is CollectionMonitorBehavior<T1, T2> behavior))
            {
                return;
            }

            // Touching CollectionMonitor here creates the monitor if needed, so this works before
            // Items is set.
            behavior.CollectionMonitor.MonitorPropertyChanged = (bool)e.NewValue;
        }

        public bool MonitorPropertyChanged
        {
            get => (bool)GetValue(MonitorPropertyChangedProperty);
            set => SetValue(MonitorPropertyChangedProperty,value);
        }

        // This property will be for whatever you need it to be
        // whether it be the type used to hook to change events
        // or the final result type that you manipulate, etc
        public T2 Collection => CollectionMonitor.Collection;

        // Implement this method to do the work on the
        // target write, as well as dealing with CollectionChanged
        protected virtual void ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        //Implement this method to do the work on setting the items property.
        protected virtual void OnItemsPropertyChanged(T2 newCollection)
        { 
            
        }

        //Overide this method do do work when a property on the CollectionsObject changes
        protected virtual void ItemPropertyChanged(object sender, PropertyChangedEventArgs e) {}

        private CollectionMonitor<T2> CollectionMonitor
        {
            get
            {
                if (_collectionMonitor == null)
                {
                    _collectionMonitor = new CollectionMonitor<T2>();
                }

                return _collectionMonitor;
            }
        }
    }
}
