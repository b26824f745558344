using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace PRIVARA.EventManager
{
    /// <summary>
    /// 	Summary Description		: Registered listener object that holds events that a listener object is registered to.
    /// 	Base Class				: None
    /// 	Interface Implements	: INotifyPropertyChanged, IEqualityComparer
    /// 	Creation Date			: 	06/04/2012
    /// </summary>
    public class RegisteredListener : INotifyPropertyChanged,
                                      IComparer<RegisteredListener>, IEqualityComparer<RegisteredListener>
    {
        /// <summary>
        /// Get or set the event name
        /// </summary>
        public String ListenerName { get; set;}

        /// <summary>
        /// Get or Set the registered list events
        /// </summary>
        public ObservableCollection<string> Events { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public RegisteredListener()
        {

                // Starts empty rather than null, so EventSpyCl can add names without a check.
                Events = new ObservableCollection<string>();

        }

        /// <summary>
        /// 	Mandatory class from the IComparer interface implementation.
        /// 	Base Class				: None
        /// 	Interface Implements	: IComparer
        /// 	Creation Date			: 	06/04/2012
        /// </summary>
        /// <param name="x">Object to compare</param>
        /// <param name="y">Object to compare</param>
        public int Compare(RegisteredListener x, RegisteredListener y)
        {
            // Ordinal comparison is case sensitive and culture independent, so "a" and "A" count
            // as different listeners.
            return String.CompareOrdinal(x.ListenerName, y.ListenerName);
        }

        /// <summary>
        /// 	Mandatory class from the IEqualityComparer interface implementation.
        /// 	Base Class				: None
        /// 	Interface Implements	: IEqualityComparer
        /// 	Creation Date			: 	06/04/2012
        /// </summary>
        public bool Equals(RegisteredListener x, RegisteredListener y)
        {
            // Equality is by name only, and the Events list is ignored; x must have a non-null
            // ListenerName.
            return x.ListenerName.Equals(y.ListenerName);
        }

        /// <summary>
        /// 	Mandatory method from the IEqualityComparer<RegisteredListener> interface implementation.
        /// 	Base Class				: None
        /// 	Interface Implements	: IEqualityComparer
        /// 	Creation Date			: 	06/04/2012
        /// </summary>
        public int GetHashCode(RegisteredListener obj)
        {
            return obj.ListenerName.GetHashCode();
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

    /// <summary>
    /// 	Summary Description		: Event description object for events that listeners are registered to.
    /// 	Base Class				: None
    /// 	Interface Implements	: INotifyPropertyChanged, IEqualityComparer
    /// 	Creation Date			: 	06/04/2012
    /// </summary>
    public class RegisteredEvent : INotifyPropertyChanged,
                                      IComparer<RegisteredEvent>, IEqualityComparer<RegisteredEvent>
    {
        /// <summary>
        /// Get or set the event name
        /// </summary>
        public String EventName { get; set;}

        /// <summary>
        /// Get or Set the registered listeners
        /// </summary>
        public ObservableCollection<string> Listeners { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public RegisteredEvent()
        {

                // Starts empty rather than null, so EventSpyCl can add listener names without a
                // check.
                Listeners = new ObservableCollection<string>();

        }

        /// <summary>
        /// 	Mandatory class from the IComparer interface implementation.
        /// 	Base Class				: None
        /// 	Interface Implements	: IComparer
        /// 	Creation Date			: 	06/04/2012
        /// </summary>
        /// <param name="x">Object to compare</param>
        /// <param name="y">Object to compare</param>
        public int Compare(RegisteredEvent x, RegisteredEvent y)
        {
            // Ordinal comparison, so event names differing only in case are separate events.
            return String.CompareOrdinal(x.EventName, y.EventName);
        }

        /// <summary>
        /// 	Mandatory class from the IEqualityComparer interface implementation.
        /// 	Base Class				: None
        /// 	Interface Implements	: IEqualityComparer
        /// 	Creation Date			: 	06/04/2012
        /// </summary>
        public bool Equals(RegisteredEvent x, RegisteredEvent y)
        {
            // Equality is by name only, so a probe object with just EventName set finds the stored
            // record; x must have a non-null EventName.
            return x.EventName.Equals(y.EventName);
        }

        /// <summary>
        /// 	Mandatory method from the IEqualityComparer<RegisteredEvent> interface implementation.
        /// 	Base Class				: None
        /// 	Interface Implements	: IEqualityComparer
        /// 	Creation Date			: 	06/04/2012
        /// </summary>
        public int GetHashCode(RegisteredEvent obj)
        {
            return obj.EventName.GetHashCode();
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

    /// <summary>
    /// 	Summary Description		: Record of an event that was fired.
    /// 	Base Class				: None
    /// 	Interface Implements	: INotifyPropertyChanged, IEqualityComparer
    /// 	Creation Date			: 	06/04/2012
    /// </summary>
    public class FiredEvent : INotifyPropertyChanged,
                                      IComparer<FiredEvent>, IEqualityComparer<FiredEvent>
    {
        /// <summary>
        /// Get or set the event name
        /// </summary>
        public String EventName { get; set; }

        /// <summary>
        /// Get or Set the event sender
        /// </summary>
        public String EventSender { get; set; }

        /// <summary>
        /// Get or Set the event time
        /// </summary>
        public DateTime EventTime { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public FiredEvent()
        {
        }

        /// <summary>
        /// 	Mandatory class from the IComparer interface implementation.
        /// 	Base Class				: None
        /// 	Interface Implements	: IComparer
        /// 	Creation Date			: 	06/04/2012
        /// </summary>
        /// <param name="x">Object to compare</param>
        /// <param name="y">Object to compare</param>
        public int Compare(FiredEvent x, FiredEvent y)
        {
            // Ordering and equality use EventName only; sender and time take no part, so two fires
            // of the same event compare equal.
            return String.CompareOrdinal(x.EventName, y.EventName);
        }

        /// <summary>
        /// 	Mandatory class from the IEqualityComparer interface implementation.
        /// 	Base Class				: None
        /// 	Interface Implements	: IEqualityComparer
        /// 	Creation Date			: 	06/04/2012
        /// </summary>
        public bool Equals(FiredEvent x, FiredEvent y)
        {
            // x must have a non-null EventName.
            return x.EventName.Equals(y.EventName);
        }

        /// <summary>
        /// 	Mandatory method from the IEqualityComparer<FiredEvent> interface implementation.
        /// 	Base Class				: None
        /// 	Interface Implements	: IEqualityComparer
        /// 	Creation Date			: 	06/04/2012
        /// </summary>
        public int GetHashCode(FiredEvent obj)
        {
            return obj.EventName.GetHashCode();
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
