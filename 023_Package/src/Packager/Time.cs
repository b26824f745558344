/*
 * Real clock behind ITime: Now reads the local system time and Sleep blocks the calling thread for
 * the given duration.
 */
using System;
using System.Threading;
using Packager;

namespace Packager
{
    public class Time : ITime
    {
        public DateTime Now
        {
            get { return DateTime.Now; }
        }

        public void Sleep(TimeSpan duration)
        {
            Thread.Sleep(duration);
        }
    }
}
