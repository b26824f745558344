// Stands in for the Clarion.NET runtime: Clarion.RTL, where the generated global classes register
// their thread start/finish handlers, and the data-binding helper of the generated queues.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Clarion.RTL
{
    /// <summary>Handlers to run when a Clarion thread starts or finishes.</summary>
    public static class CThreadSupport
    {
        private static readonly List<EventHandler> onStart = new List<EventHandler>();
        private static readonly List<EventHandler> onFinish = new List<EventHandler>();

        public static void AddOnStartHandler(EventHandler h) { lock (onStart) onStart.Add(h); }
        public static void AddOnFinishHandler(EventHandler h) { lock (onFinish) onFinish.Add(h); }
    }

    public static class CDataBindingSupport
    {
        /// <summary>The properties a grid binds to for records of type tp.</summary>
        public static PropertyDescriptorCollection GenPropertyList(Type tp) { return TypeDescriptor.GetProperties(tp); }
    }
}
