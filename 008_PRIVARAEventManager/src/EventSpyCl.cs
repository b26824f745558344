using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

namespace PRIVARA.EventManager
{
    /// <summary>
    /// 	Summary Description	:   Singleton object for providing information about registered events, list events,
    ///                         and fired events.
    /// 	Base Class			: 	None
    /// 	Creation Date		: 	06/04/2012
    /// </summary>
    public class EventSpyCl : INotifyPropertyChanged
    {
        /// <summary>
        /// Lock object used when creating the singleton instance.
        /// </summary>
        private static readonly object StopLock = new object();

        /// <summary>
        /// Stores an instance of the event spy
        /// </summary>
        private static volatile EventSpyCl _instance;

        /// <summary>
        /// Delegate for fire event events.
        /// </summary>
        public delegate void _fireDelegate(string eventName, object sender);

        /// <summary>
        /// Delegate to handle the fire event notifications.
        /// </summary>
        public _fireDelegate FireDelegate;

        /// <summary>
        /// Observable collection of registered listeners to connect the event to.
        /// </summary>
        private ObservableCollection<RegisteredListener> _listeners;

        /// <summary>
        /// Registered list events
        /// </summary>
        private ObservableCollection<RegisteredEvent> _events;

        /// <summary>
        /// List of recently fired events.
        /// </summary>
        private ObservableCollection<FiredEvent> _fired;

        /// <summary>
        /// Gets an instance of the event spy object.
        /// </summary>
        public static EventSpyCl Instance
        {
            // Double-checked locking: once the instance exists, the read is cheap and takes no
            // lock; volatile makes a fully built instance visible to other threads.
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }

                lock (StopLock)
                {
                    // Checked again inside the lock, since another thread may have created the
                    // instance between the first check and taking the lock.
                    _instance ??= new EventSpyCl();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Observable collection of registered listeners to connect the event to.
        /// </summary>
        public ObservableCollection<RegisteredListener> Listeners
        {
            get
            {
                // Created on first read, so the getter never returns null, even after the setter
                // was given null.
                return _listeners ?? (_listeners = new ObservableCollection<RegisteredListener>());
            }
            set
            {
                _listeners = value;
            }
        }

        /// <summary>
        /// Registered list events
        /// </summary>
        public ObservableCollection<RegisteredEvent> Events
        {
            get
            {
                return _events ?? (_events = new ObservableCollection<RegisteredEvent>());
            }
            set
            {
                _events = value;
            }
        }

        /// <summary>
        /// List of recently fired events.
        /// </summary>
        public ObservableCollection<FiredEvent> Fired
        {
            get
            {
                return _fired ?? (_fired = new ObservableCollection<FiredEvent>());
            }
            set
            {
                _fired = value;
            }
        }

        /// <summary>
        /// Private constructor since we are using the singleton pattern.
        /// </summary>
        private EventSpyCl()
        {
        }

        /// <summary>
        /// Use this method to register an event in the controller.
        /// </summary>
        /// <param name="eventName">String containing the name of the event</param>
        /// <param name="d">delegate type that has information about the event</param>
        public void AddEvent(string eventName, System.Delegate d)
        {
            // Any exception here is caught and dropped, so the caller is not told when a
            // registration fails part way.
            try
            {
                // Add to the events list.
                RegisteredEvent obj = new RegisteredEvent { EventName = eventName };

                // obj serves as both the item and the comparer; RegisteredEvent compares by
                // EventName only, so this is a lookup by name.
                if (Events.Contains(obj, obj))
                {
                    // A null delegate or a static handler has no target and records the event
                    // without a listener name.
                    if (d?.Target != null)
                    {
                        // Get a reference to the registered event and add the listener, if need be.
                        obj =
                            Events.FirstOrDefault(
                                l => l.EventName == eventName);

                        // ReSharper disable PossibleNullReferenceException
                        if (obj != null && !obj.Listeners.Contains(d.Target.ToString()))
                        // ReSharper restore PossibleNullReferenceException
                        {
                            // Listeners are identified by Target.ToString(), so instances with
                            // equal ToString text share one entry.
                            obj.Listeners.Add(d.Target.ToString());
                        }
                    }
                }
                else
                {
                    if (d != null && d.Target != null)
                    {
                        obj.Listeners.Add(d.Target.ToString());
                    }

                    // A new event is stored with its first listener name already in place.
                    Events.Add(obj);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Bulk registration adds only the names that are not yet present; existing entries keep
        /// their listeners.
        /// </summary>
        public void AddEvent(string[] e)
        {
            // Add the events in a string list.
            foreach (var s in e)
            {
                RegisteredEvent obj = new RegisteredEvent { EventName = s };

                if (!Events.Contains(obj, obj))
                {
                    Events.Add(obj);
                }
            }
        }

        /// <summary>
        /// Use this method to remove a list event from the controller object.  Making
        /// use of this method also removes all the listeners objects associated with the
        /// list event.
        /// </summary>
        /// <param name="eventName">Event name to search for</param>
        public void RemoveEvent(string eventName)
        {
            // An unknown name is ignored.
            RegisteredEvent obj = Events.FirstOrDefault(l => l.EventName == eventName);
            if (obj == null)
            {
                return;
            }

            // Remove the event record from all the related list event objects.
            foreach (var t in obj.Listeners)
            {
                // Each listener is looked up by name so that its reverse link to this event is
                // dropped too, keeping both lists in step.
                RegisteredListener listener = Listeners.FirstOrDefault(l => l.ListenerName == t);

                if (listener != null)
                {
                    listener.Events.Remove(eventName);
                }
            }

            // Remove the list event record.
            Events.Remove(obj);
        }

        /// <summary>
        ///  Use this method to add a new listener to the controller.
        /// </summary>
        /// <param name="eventName">Name of the event to register to</param>
        /// <param name="d">.NET event delegate type object</param>
        public void AddListener(string eventName, System.Delegate d)
        {
            // Sanity check
            if(d?.Target == null)
            {
                // Static handlers and null delegates have no target and are not tracked as
                // listeners.
                return;
            }

            // Add to the events list.
            RegisteredListener obj = new RegisteredListener { ListenerName = d.Target.ToString() };

            // Find an existing record or add a new one.
            if (Listeners.Contains(obj, obj))
            {
                // The probe object is discarded and the stored record is fetched, so the event is
                // added to the instance already in the collection.
                obj =
                    Listeners.FirstOrDefault(
                        l => l.ListenerName == d.Target.ToString());

                // ReSharper disable PossibleNullReferenceException
                if (obj != null && !obj.Events.Contains(eventName))
                {
                    obj.Events.Add(eventName);
                }
                // ReSharper restore PossibleNullReferenceException
            }
            else
            {
                // A new listener starts out with just this one event.
                obj.Events.Add(eventName);
                Listeners.Add(obj);
            }
        }

        /// <summary>
        /// Method to remove a listener from the event spy
        /// </summary>
        /// <param name="d">Delegate of type dynamic containing the listener info</param>
        public void RemoveListener(System.Delegate d)
        {
            // Static handlers and null delegates have no target and are never tracked as listeners.
            if (d?.Target == null)
            {
                return;
            }

            // The listener name is the target's ToString, the same key that AddListener uses.
            string listenerName = d.Target.ToString();
            RegisteredListener listenerListing =
                Listeners.FirstOrDefault(l => l.ListenerName == listenerName);

            if (listenerListing == null)
            {
                return;
            }

            // Remove the listener from the events it is registered to.
            foreach (var eventName in listenerListing.Events)
            {
                // Reverse links are cleared before the listener record is dropped, so no event
                // keeps the name.
                RegisteredEvent listEvent = Events.FirstOrDefault(l => l.EventName == eventName);
                if (listEvent != null)
                {
                    listEvent.Listeners.Remove(listenerName);
                }
            }

            // Remove the listener record.
            Listeners.Remove(listenerListing);
        }

        /// <summary>
        /// Method to add an event to the recently fired event list.
        /// </summary>
        /// <param name="eventName">Event to add.</param>
        /// <param name="sender">Object that is the event sender</param>
        public void Fire(string eventName, object sender)
        {
            // This only forwards to FireDelegate; the Fired collection is not written here.
            AddFiredEvent(eventName, sender);
        }

        /// <summary>
        /// Method to add recently fired events to the FireDelegate.
        /// </summary>
        /// <param name="e">Event Name</param>
        /// <param name="s">Event Sender</param>
        private void AddFiredEvent(string e, object s)
        {
            // With no subscriber, nothing is recorded.
            FireDelegate?.Invoke(e, s);
        }

        /// <summary>
        /// 	PropertyChanged interface event.
        /// 	Base Class				: INotifyPropertyChanged
        /// 	Creation Date			: 	06/07/2012
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
