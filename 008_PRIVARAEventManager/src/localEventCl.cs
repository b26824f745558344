using System;
using System.Collections.Generic;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.EventManager
{
    /// <summary>
    /// 	Summary Description    : Local event collection object for encapsulating events in the software application.  In
    ///                          .NET, we need delegates associated with the events to perform clean clean up in the
    ///                          controller and view.  This object encapsulates that process and ensures that events
    ///                          are exposed from the controller and clear up, if disposed is called on the object.
    ///                          <para>
    ///                          Note:  This code makes calls to <see cref="PhdEventMgrCl.addEventListner(string, Delegate)"/>
    ///                                 and <see cref="PhdEventMgrCl.removeEventListener(string, Delegate)"/>
    ///                          </para>
    /// 	Base Class				: None
    /// 	Implemented Interfaces	: IDisposable
    /// 	Creation Date			: 	10/02/2012
    /// </summary>
    public sealed class localEventCl: IDisposable
    {
        /// <summary>
        /// Private list object to hold the events
        /// </summary>
        List<eventItemCl> localEvents;

        /// <summary>
        /// Event manager.  See <see cref="PhdEventMgrCl.addEventListner(string, Delegate)"/>.  
        /// </summary>
        PhdEventMgrCl evMgr;

        /// <summary>
        /// Private flag to determine if object was destroyed explicitly by the user code or via garbage collection.
        /// </summary>
        private Boolean _disposed = false;

        /// <summary>
        /// Private storage of the delegate for the find method.
        /// </summary>
        Delegate findDelegate;

        /// <summary>
        /// 	Default constructor that sets up the local events list and event manager objects.
        /// 	Base Class				: None
        /// 	Implemented Interfaces	: IDisposable
        /// 	Creation Date			: 	10/02/2012
        /// </summary>
        public localEventCl()
        {
            // Reading EventManager creates the shared manager on first use.
            evMgr = PhdEventMgrCl.EventManager;

            if (evMgr == null)
            {
                throw new Exception("Event Manager Primary object was not created.");
            }

            localEvents = new List<eventItemCl>();

            if (evMgr == null)
            {
                throw new Exception("Local Event Manager List object was not created.");
            }
        }

        /// <summary>
        /// 	IDisposable Dispose method (manual cleanup, i.e., not in the finalizer).
        /// 	Base Class				: None
        /// 	Implemented Interfaces	: IDisposable
        /// 	Creation Date			: 	10/02/2012
        /// </summary>
        public void Dispose()
        {
            // Call the clean up method and suppress the finalizer.
            dumpEvents(true);
            // The cleanup has already run in dumpEvents, so the finalizer call is suppressed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 	The clean up method for the local event objects.
        /// 	Base Class				: None
        /// 	Implemented Interfaces	: IDisposable
        /// 	Creation Date			: 	10/02/2012
        /// 	Note:                   : Destroy any local event handlers before clearing local events list.
        /// </summary>
        /// <param name="disposing">Boolean to determine if the context is disposing, is so remove events from list.</param>
        private void dumpEvents(Boolean disposing)
        {
            // Call the clean up only once.
            if (!_disposed)
            {
                // Only the Dispose path does any work; with false, nothing is removed and
                // _disposed stays false.
                if (disposing)
                {
                    // Handlers are detached before the list is cleared, because removal reads each
                    // item's name and delegate from the list.
                    removeEventHandlers();
                    localEvents.Clear();
                    // addEventItem and removeEventHandler test for a null list, so calls made
                    // after disposal are ignored.
                    localEvents = null;
                    // Set last, so a second Dispose does nothing.
                    _disposed = true;
                }
            }
        }

        /// <summary>
        /// <inheritdoc cref="addEventItem(string,Delegate)"/>
        /// </summary>
        /// <typeparam name="t">Any valid type.</typeparam>
        /// <param name="evName">Event name that is a member of enum.</param>
        /// <param name="del">Delegate object to handle the event.</param>
        public void addEventItem<t>(t evName, Delegate del)
        {
            // The enum member's name becomes the event key; for example,
            // dbListEvents.UnitsListAdded registers under "UnitsListAdded".
            addEventItem(evMgr.GetEnumName(evName), del);
        }

        /// <summary>
        /// 	Add the local event item name and event handler.  This method checks to ensure the object has not
        ///     been destroyed and then adds an event item to the collection and configures the event manager.
        /// 	Base Class				: None
        /// 	Implemented Interfaces	: IDisposable
        /// 	Creation Date			: 	10/02/2012
        /// 	Note:                   : If the local events list doesn't exist it has most likely been destroyed,
        ///                               i.e., the Dispose method has been called and events were removed (implicitly)
        ///                               or the Garbage Collector has called the finalizer.  Either way it should
        ///                               be allowed to happen without raising an exception.
        /// </summary>
        /// <param name="evName">The event name</param>
        /// <param name="del">Handler delegate for the event</param>
        public void addEventItem(string evName, Delegate del)
        {
            // Sanity check
            if (this._disposed || localEvents == null)
            {
                // After disposal the call is ignored rather than throwing.
                return;
            }

            // Add a new event item in the local events list.
            localEvents.Add(new eventItemCl(evName, del));
            // Flagged as added so that removeEventHandlers detaches it on dispose.
            localEvents[localEvents.Count - 1].Added = true;

            // Add the event listner to the event manager.
            evMgr.addEventListner(evName, del);
        }

        /// <summary>
        /// Method to add the the remaining event handlers that might not have been added if a user
        /// has called the local destroy method, <code lang="C#">localEventCl.Dispose()</code>.
        /// </summary>
        public void addEventHandlers()
        {
            // Reattaches only the items whose flag was cleared, so repeated calls do not subscribe
            // twice. The list must not be null, which means this is not for use after Dispose.
            for (int idx = 0; idx < localEvents.Count; idx++)
            {
                if (!localEvents[idx].Added)
                {
                    evMgr.addEventListner(localEvents[idx].EventName, localEvents[idx].EventHandler);
                    localEvents[idx].Added = true;
                }
            }
        }

        /// <summary>
        /// Detaches the first item whose handler equals del; the item stays in the list with Added
        /// false, so addEventHandlers can reattach it.
        /// </summary>
        public void removeEventHandler(Delegate del)
        {
            // Sanity check
            if (localEvents == null)
            {
                return;
            }

            int indexOfEvent = -1;
            // FindIndex takes a one-argument predicate, so match reads the delegate to find from
            // this field.
            findDelegate = del;
            indexOfEvent = localEvents.FindIndex(match);
            // -1 means no item holds del, and nothing happens.
            if (indexOfEvent >= 0)
            {
                removeEventHandler(indexOfEvent);
            }
        }

        public void removeEventHandler(int ndx)
        {
            // Detaches without checking Added; ndx must be a valid index into the list.
            evMgr.removeEventListener(localEvents[ndx].EventName, localEvents[ndx].EventHandler);
            localEvents[ndx].Added = false;
        }

        /// <summary>
        /// Removes all added local event handlers from the event manager.
        /// </summary>
        public void removeEventHandlers()
        {
            if (localEvents != null)
            {
                for (int idx = 0; idx < localEvents.Count; idx++)
                {
                    // Only attached items are removed, so handlers detached earlier are not
                    // removed a second time.
                    if (localEvents[idx].Added)
                    {
                        evMgr.removeEventListener(localEvents[idx].EventName, localEvents[idx].EventHandler);
                        localEvents[idx].Added = false;
                    }
                }
            }
        }

        private Boolean match(eventItemCl item)
        {
            Boolean result = false;

            // Delegate equality means the same method and the same target, so a new delegate built
            // from the same instance method matches.
            if (item.EventHandler.Equals(findDelegate))
            {
                result = true;
            }

            return result;
        }
    }
}
