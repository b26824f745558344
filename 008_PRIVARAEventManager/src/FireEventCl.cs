using System;

namespace PRIVARA.EventManager
{
    /// <summary>
    /// 	Summary Description    : Internal use object that defines routines to fire events in the event manager
    /// 	Base Class				: None
    /// 	Implemented Interfaces	: None
    /// 	Creation Date			: 	06/02/2012
    /// </summary>
    [Serializable()]
    internal class FireEventCl
    {
        /// <summary>
        /// 	The Fire method that is used to perform call backs to listener events.  The call backs are made via the invocation
        ///     list of the event delegate and using dynamic invoke so that the compiler will bind the function signature at
        ///     run time.
        /// 	Base Class				: None
        /// 	Implemented Interfaces	: None
        /// 	Creation Date			: 	06/02/2012
        /// </summary>
        /// <param name="d">.NET multicast delegate forthe event to fire</param>
        /// <param name="p">Array of parameters (variadic) that apply to the event</param>
        public void Fire(MulticastDelegate d, params object[] p)
        {
            // GetInvocationList returns a snapshot array, so handlers added or removed during the
            // loop do not change who is called in this fire.
            var invocationList = d.GetInvocationList();
            foreach (Delegate h in invocationList)
            {
                if (h != null)
                {
                    // DynamicInvoke binds p to the handler's signature at run time; a wrong count
                    // or type throws, and the handlers after it in the list are not called.
                    h.DynamicInvoke(p);
                }
            }
        }

        /// <summary>
        /// 	The Fire method that is used to perform call backs to listener events.  The call backs are made via the invocation
        ///     list of the event delegate and using dynamic invoke so that the compiler will bind the function signature at
        ///     run time.  This is an optimized version designed to carry two event parameters.
        /// 	Base Class				: None
        /// 	Implemented Interfaces	: None
        /// 	Creation Date			: 	06/02/2012
        /// </summary>
        /// <param name="d">.NET multicast delegate forthe event to fire</param>
        /// <param name="sender">Event sender</param>
        /// <param name="data">Event data</param> 
        public void Fire(MulticastDelegate d, object sender, object data)
        {
            var invocationList = d.GetInvocationList();
            // Handlers run synchronously, in the order they were combined.
            foreach (var b in invocationList)
            {
                // Every handler must take exactly two parameters (sender, data); any other
                // signature throws at this call.
                b.DynamicInvoke(sender, data);
            }
        }
    }
}
