using System;
using System.Collections.Generic;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.EventManager
{
    /// <summary>
    /// 	Summary Description	:   Singleton provider object for events in the system.  Provides all the services for adding/managing
    ///                         LIST and FIRE events.
    /// 	Base Class			: 	None
    /// 	Creation Date		: 	06/02/2012
    /// </summary>
    public class PhdEventMgrCl
    {
        /// <summary>
        /// Private lock object used when locking a thread.
        /// </summary>
        private object lockObj = new object();

        /// <summary>
        /// Event spy to capture event activity.
        /// </summary>
        private EventSpyCl _es;

        /// <summary>
        /// Singleton instance.
        /// </summary>
        private static PhdEventMgrCl instance;

        /// <summary>
        /// Private storage object for firing events.
        /// </summary>
        private FireEventCl fireEv;

        /// <summary>
        /// Private storage for the event list.
        /// </summary>
        private Dictionary<string, MulticastDelegate> eventList;

        /// <summary>
        /// 	Default constructor (private since we are using the singleton pattern) that will initialize the event
        ///     list and fire event objects.
        ///     <seealso cref="eventList"/>
        ///     <seealso cref="fireEv"/>
        /// 	Base Class				: None
        /// 	Creation Date			: 	06/02/2012
        /// </summary>
        private PhdEventMgrCl()
        {
            // The spy is fetched once and kept; registrations and fires are mirrored to it.
            _es = EventSpyCl.Instance;

            eventList = new Dictionary<string, MulticastDelegate>();

            if(eventList == null)
            {
                throw new PhdDbException("Event List object was not created, this is a fatal error.");
            }

            // Create an internal fire event object.
            fireEv = new FireEventCl();
            if(fireEv == null)
            {
                throw new PhdDbException("Fire Event object was not created, this is a fatal error.");
            }
        }

        /// <summary>
        /// 	Use this property method to get the instance of the singleton object.
        /// 	Base Class				: None
        /// 	Creation Date			: 	06/02/2012
        /// </summary>
        public static PhdEventMgrCl EventManager
        {
            get
            {
                // Created on first access and then shared by every caller, including each
                // localEventCl.
                if(instance == null)
                {
                    instance = new PhdEventMgrCl();
                }

                if(instance == null)
                {
                    throw new PhdDbException("Unable to allocate an instance of the Event Manager, this is a fatal error.");
                }

                return instance;
            }
        }

        /// <summary>
        /// 	Adds a single event name to the event list.
        /// </summary>
        /// <param name="evName">String with the event name</param>
        public virtual void addEvent(string evName)
        {
            // An unknown name gets an empty (null) slot; a name that already exists keeps its
            // handlers.
            if (!eventList.ContainsKey(evName))
            {
                eventList.Add(evName, null);
            }

            // The spy is told in every case, with no delegate, so it records the name without a
            // listener.
            _es.AddEvent(evName, null);
        }

        /// <summary>
        /// 	Use this method to add an event in the Enumeration class.  For example:
        ///     <code language="C#">
        ///         public enum myChoices
        ///         {
        ///             Choice1,
        ///             Choice2,
        ///             Choice3
        ///         }
        ///     </code>
        /// 	Where we invoke the method like the following method:
        ///     <code language="C#">
        ///         somePhdEventMgr.addEvent(myChoices);
        ///     </code>
        /// 	Base Class				: None
        /// 	Creation Date			: 	06/02/2012
        /// </summary>
        /// <typeparam name="t"></typeparam>
        /// <param name="evName"></param>
        public virtual void addEvent<t>(t evName)
        {
            // Only the enum type matters; the value passed is ignored and every member name of t
            // is registered.
            var events = Enum.GetNames(typeof(t));
            addEvent(events);
            // addEvent(string[]) has already reported these names, and the spy skips names it
            // holds, so repeating the report adds nothing.
            _es.AddEvent(events);
        }

        /// <summary>
        /// 	<inheritdoc cref="addEvent{t}(t)"/>
        /// </summary>
        /// <param name="evNames"></param>
        public virtual void addEvent(Type evNames)
        {
            // evNames must be an enum type, or Enum.GetNames throws ArgumentException.
            var events = Enum.GetNames(evNames);
            addEvent(events);
            _es.AddEvent(events);
        }

        /// <summary>
        /// <inheritdoc cref="addEvent{t}(t)"/>
        /// </summary>
        /// <param name="evNames"></param>
        public virtual void addEvent(String[] evNames)
        {
            // Names that are already present keep their handlers.
            foreach(String e in evNames)
            {
                addEvent(e);
            }

            _es.AddEvent(evNames);
        }

        /// <summary>
        /// 	Use this method of the event manager to associate a delegate (.NET) event handler with an event.  Then when the
        ///     the {@link PhdEventMgrCl.Fire} method is called (with the same event name), the .NET delegate (MulticastDelegate)
        ///     call back will occur.  For example, see the example code snippet below.  Note:  If the method has a generic
        ///     type <t>, then the event is restricted to only be called with an EventArgs<t> type (or derived type).
        ///     Note: This method ensures that an event item is seen in the event collection.  If the indexer of the collection
        ///     doesn't return a reference, that indicates the event handler wasn't registered, then the index for the event and
        ///     a value of null is inserted before the event handler is added (or erroneously reinserted, if an exception was
        ///     raised).
        ///     Related topics: {@link PhdEventMgrCl.Fire}, {@link PhdEventMgrCl.removeEventListener}
        /// 	Base Class				: None
        /// 	Creation Date			: 	06/02/2012
        /// </summary>
        /// <typeparam name="t"></typeparam>
        /// <param name="eventName"></param>
        /// <param name="f"></param>
        /// <example>
        ///     <code language="C#">
        ///         eventManager.addEventListner(PhdEvents.BeforeSaveOperation, new EventHandler&lt;commonDataAccessEvents&gt;(upsertData));
        ///         eventManager.addEventListner(PhdEvents.BeforeSaveOperation, new EventHandler&lt;CopyEvents&gt;(localCopyComplete));
        ///     </code>
        /// </example>
        public virtual void addEventListner<t>(t eventName, Delegate f)
        {
            // The enum member name is the dictionary key, so the same event can be reached by enum
            // or by string.
            addEventListner(GetEnumName<t>(eventName), f);
        }

        /// <summary>
        /// <inheritdoc cref="addEventListner{t}(t,Delegate)"/>
        /// </summary>
        /// <param name="eventName">Event name</param>
        /// <param name="eventHandler">Delegate type.</param>
        public virtual void addEventListner(string eventName, Delegate eventHandler)
        {
            MulticastDelegate dummyDel = null;
            // There are three cases: a known name with handlers is combined, a known name with a
            // null slot takes the handler, and an unknown name is registered here.
            if (eventList.ContainsKey(eventName))
            {
                dummyDel = eventList[eventName];
                if (dummyDel != null)
                {
                    try
                    {
                        // Delegate.Combine needs both delegates to be of the same type; a
                        // different handler type throws, and that error is rethrown as a plain
                        // Exception with its message from ExceptionInfo(true).
                        dummyDel = (MulticastDelegate) Delegate.Combine(dummyDel, eventHandler);
                        eventList[eventName] = dummyDel;
                        // The spy gets the combined delegate; the Target of a multicast delegate
                        // is the target of its last handler, which is the one just added.
                        _es.AddListener(eventName, dummyDel);
                    }
                    catch (Exception exc)
                    {
                        throw new Exception(exc.ExceptionInfo(true));
                    }
                }
                else
                {
                    // The cast succeeds for any delegate declared in C#, since those all derive
                    // from MulticastDelegate.
                    dummyDel = (MulticastDelegate) eventHandler;
                    eventList[eventName] = dummyDel;
                    _es.AddListener(eventName, dummyDel);
                }
            }
            else
            {
                dummyDel = (MulticastDelegate) eventHandler;
                eventList.Add(eventName, dummyDel);
                // For an unknown name the spy gets AddEvent instead of AddListener, so the target
                // is stored as the event's first listener name but no listener record is created.
                _es.AddEvent(eventName, dummyDel);
            }
        }

        /// <summary>
        /// 	Another version of the addEventListner method, this method also has generic data (which might not be necessary
        ///     since the returned data is void (per the 0verloaded function signature)).
        /// 	Base Class				: None
        /// 	Creation Date			: 	06/02/2012
        /// </summary>
        /// <typeparam name="t"></typeparam>
        /// <typeparam name="y"></typeparam>
        /// <param name="eventName"></param>
        /// <param name="eventHandler"></param>
        /// <returns></returns>
        public virtual MulticastDelegate addEventListner<t, y>(y eventName, EventHandler<t> eventHandler) where t: PhdEventArgs<t>
        {
            return this.addEventListner<t>(GetEnumName<y>(eventName), eventHandler);
        }

        /// <summary>
        /// 	<inheritdoc cref="addEventListner{t, y}(y, EventHandler{t})"/>
        /// </summary>
        /// <typeparam name="t"></typeparam>
        /// <param name="eventName">Event Name</param>
        /// <param name="eventHandler">Typed delegate.</param>
        /// <returns>The delegate that was created to hold the event handler.</returns>
        public virtual MulticastDelegate<t> addEventListner<t>(string eventName, EventHandler<t> eventHandler) where t: EventArgs
        {
            MulticastDelegate<t> del = null;
            MulticastDelegate<t> dummyDel = null;

            if (eventList.ContainsKey(eventName))
            {
                dummyDel = (MulticastDelegate<t>) eventList[eventName];
                if (dummyDel != null)
                {
                    dummyDel += del;
                    eventList[eventName] = dummyDel;
                    _es.AddListener(eventName, dummyDel);
                }
                else
                {
                    eventList[eventName] = del;
                    _es.AddListener(eventName, dummyDel);
                }
            }
            else
            {
                eventList.Add(eventName, del);
                _es.AddEvent(eventName, dummyDel);
            }

            return del;
        }

        /// <summary>
        /// 	Method to remove an event listener from an event item in the collection.
        /// 	Base Class				: None
        /// 	Creation Date			: 	06/02/2012
        /// </summary>
        /// <typeparam name="t">Typed parameter to objectify the event handler (delegate).</typeparam>
        /// <param name="evName">String that has the event name</param>
        /// <param name="evHandler">Delegate to remove from the collection.</param>
        public virtual void removeEventListener<t>(t evName, Delegate evHandler)
        {
            // Forwards by enum member name, matching the key used when adding.
            removeEventListener(GetEnumName<t>(evName), evHandler);
        }

        /// <summary>
        /// 	<inheritdoc cref="removeEventListener{t}(t, Delegate)"/>
        /// </summary>
        /// <param name="evName">Event Name</param>
        /// <param name="evHandler">Delegate type for the event.</param>
        public virtual void removeEventListener(string evName, Delegate evHandler)
        {
            MulticastDelegate del = null;
            if (eventList.ContainsKey(evName))
            {
                del = eventList[evName];
                // Delegate.Remove drops the last occurrence of evHandler; if it was never
                // subscribed, the delegate comes back unchanged.
                del = (MulticastDelegate) Delegate.Remove(del, evHandler);
                // When the last handler goes, the name itself is dropped, and later fires of it do
                // nothing until it is added again; a name with a null slot is dropped the same
                // way.
                if (del == null)
                {
                    eventList.Remove(evName);
                }
                else
                {
                    eventList[evName] = del;
                }
            }
        }

        /// <summary>
        /// 	Removes a typed event listener from an event identified by an enum member.
        /// </summary>
        /// <param name="evName">Event Identifier.</param>
        /// <param name="evHandler">Multicast delegate for the event.</param>
        public virtual void removeEventListener<y, t>(y evName, MulticastDelegate<t> evHandler) where t: PhdEventArgs<t>
        {
            this.removeEventListener<t>(GetEnumName<y>(evName), evHandler);
        }

        /// <summary>
        /// 	Removes a typed event listener from an event identified by name.
        /// </summary>
        /// <typeparam name="t"></typeparam>
        /// <param name="evName">Event identifier</param>
        /// <param name="evHandler">Delegate for the event.</param>
        public virtual void removeEventListener<t>(string evName, MulticastDelegate<t> evHandler) where t: PhdEventArgs<t>
        {
            MulticastDelegate mulDel;
            // Unlike the untyped overload, a slot emptied here keeps its key, with a null value.
            if (eventList.TryGetValue(evName, out mulDel))
            {
                if (mulDel != null)
                {
                    mulDel = (MulticastDelegate<t>) Delegate.Remove(mulDel, evHandler);
                    eventList[evName] = mulDel;
                }
            }
        }

        /// <summary>
        /// 	Here is the Fire method for the generic event manager system.  This code processes the list of events in the
        ///     multicast delegate that call back to the listener(s) bound to the event.  Note:  The event identifier is sent
        ///     as a generic type.  This code performs a lookup with the appropriate event identifier (as a string) in the event
        ///     collection and calls MulticastDelegate.GetInvocationList() to return a Delegate list of call backs to make to each
        ///     listener.  The return types are Void and the type of the inserted argument is inferred to return the EventArgs type
        ///     param.
        /// 	Base Class				: None
        /// 	Creation Date			: 	06/02/2012
        /// </summary>
        /// <typeparam name="t">Any enum type that holds the a collection of flags (must be BIT OR's, i.e., 0x01, 0x02, 0x04,
        /// 0x08, and so on).</typeparam>
        /// <typeparam name="y">Type of the EventArgs to fire with, i.e., must be a EventArgs.  <see cref="PhdEventArgs&lt;t&gt;"/></typeparam>
        /// <param name="eventName">Name (string) of the event to fire via identifier.</param>
        /// <param name="sender">The object that is the sender, i.e., the 'this' parameter.</param>
        /// <param name="args">The typed <see cref="PhdEventArgs&lt;t&gt;"/> that carries the arguments.</param>
        public virtual void Fire<t, y>(t eventName, object sender, y args) where y: EventArgs
        {
            // The enum member name selects the event; see GetEnumName.
            Fire<y>(GetEnumName<t>(eventName), sender, args);
        }

        /// <summary>
        /// 	<inheritdoc cref="Fire{t, y}"/>
        /// </summary>
        /// <typeparam name="t"><inheritdoc cref="Fire{t, y}" path="/typeparam[@name='y']"/></typeparam>
        /// <param name="eventName">Event name as a string.</param>
        /// <param name="sender">Object that is the sender, i.e., this.</param>
        /// <param name="args">Typed argument of EventArgs.</param>
        public virtual void Fire<t>(string eventName, object sender, t args) where t: EventArgs
        {
            // Unknown names and empty slots fire nothing and are not reported to the spy.
            if (eventList.ContainsKey(eventName))
            {
                MulticastDelegate del = eventList[eventName];
                if (del != null)
                {
                    // Handlers run synchronously on the caller's thread; the spy is told only
                    // after they all return, so an exception in a handler skips the report.
                    fireEv.Fire(del, sender, args);
                    _es.Fire(eventName, sender);
                }
            }
        }


        public string GetEnumName< T >(T enumItem)
        {
            // Returns null for a value that is not a defined member, such as (dbListEvents)999,
            // and a null key then makes the dictionary lookup throw; T must be an enum type.
            return Enum.GetName(typeof(T), enumItem);
        }
    }
}
