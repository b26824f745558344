using System;

namespace PRIVARA.Core.Extensions;

/// <summary>
/// Extensions for events
/// </summary>
public static class EventExtensions
{
    /// <summary>
    /// Wrapper for the null check of an event
    /// </summary>
    /// <param name="handler">The handler.</param>
    /// <param name="sender">The sender.</param>
    public static void RaiseEventFrom(this EventHandler handler, object sender)
    {
        // A null handler means no subscribers, so raising is a no-op.
        if (handler == null) return;

        handler(sender, EventArgs.Empty);
    }
}
