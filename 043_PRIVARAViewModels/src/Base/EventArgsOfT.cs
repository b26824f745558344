using System;

namespace PRIVARA.Core
{
    /// <summary>
    /// Event data holding one value.
    /// </summary>
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
