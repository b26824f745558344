/*
 * Abstraction over reading the current time and sleeping for a TimeSpan.
 */
using System;

namespace Packager
{
    public interface ITime
    {
        DateTime Now { get; }
        void Sleep(TimeSpan duration);
    }
}
