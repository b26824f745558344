using System;

namespace PRIVARA.EventManager
{
    /// <summary>
    /// 	Summary Description    : Internal object used by the localEventCl object.  This object stores the event name
    ///                          and the delegate the object is using for the event.  It also tracks if the event was
    ///                          added to the collection by the localEventCl object as it will remove all events from the
    ///                          event manager when the local event object is destroyed.
    /// 	Base Class				: None
    /// 	Implemented Interfaces	: None
    /// 	Creation Date			: 	10/02/2012
    /// </summary>
    internal sealed class eventItemCl
    {
        /// <summary>
        /// Get the event name
        /// </summary>
        public string EventName => eventName;

        /// <summary>
        /// Get or set the event handler
        /// </summary>
        public Delegate EventHandler
        {
            // The handler can be replaced after construction, but localEventCl only ever passes
            // the stored handler back to the event manager.
            get { return eventHandler; }
            set { eventHandler = value; }
        }

        /// <summary>
        /// Get or set a flag to determine if the event was added to the collection
        /// </summary>
        public bool Added
        {
            // True while the handler is attached to the event manager; localEventCl sets and
            // clears it so that only attached handlers are removed.
            get { return added; }
            set { added = value; }
        }

        /// <summary>
        /// Private storage for the event names
        /// </summary>
        private string eventName;
        
        /// <summary>
        /// Private storage for the event delegate
        /// </summary>
        private Delegate eventHandler;

        /// <summary>
        /// Private flag to determine if the event was added to the collection
        /// </summary>
        private bool added;

        /// <summary>
        /// 	Sets the private members in the object.
        /// 	Base Class				: None
        /// 	Implemented Interfaces	: None
        /// 	Creation Date			: 	10/02/2012
        /// </summary>
        /// <param name="evName">String with the event name</param>
        /// <param name="del">.NET Delegate to insert in the collection</param>
        public eventItemCl(string evName, Delegate del)
        {
            // The name is fixed here and has no setter afterwards.
            eventName = evName;
            // Added starts false; addEventItem sets it right after storing the item.
            eventHandler = del;
        }
    }
}
