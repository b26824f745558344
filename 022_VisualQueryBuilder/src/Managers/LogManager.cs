/*
 * Static logging entry points taking a message or an exception, a TraceEventType severity and an
 * optional event id that defaults to 0.
 */
using System;
using System.Diagnostics;

namespace VisualQueryBuilder.Managers
{
    public static class LogManager
    {
        public static void Write(string message, TraceEventType severity, Int32 eventId = 0)
        {
        }

        public static void Write(Exception e, TraceEventType severity, Int32 eventId = 0)
        {
        }
    }
}
