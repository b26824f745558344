/*
 * Turns WPF data-binding trace output into exceptions: Listen attaches an instance to the binding
 * trace source, each WriteLine throws with the traced message, and Write ignores partial output.
 */
using System;

namespace Package.UI
{
    public class BindingErrorListener : System.Diagnostics.TraceListener
    {
        public static void Listen()
        {
            System.Diagnostics.PresentationTraceSources.DataBindingSource.Listeners.Add(
                new BindingErrorListener());
        }

        public override void Write(string message)
        {
        }

        public override void WriteLine(string message)
        {
            throw new Exception(message);
        }
    }
}
