/*
 * Base behavior that gives each instance its own localEventCl and releases it through the dispose
 * pattern, either from an explicit Dispose call or, failing that, from the finalizer.
 */
namespace PRIVARA.Behaviors
{
    using System;
    using System.Windows;
    using System.Windows.Interactivity;
    using PRIVARA.EventManager;

    public class BehaviorBase<T> : Behavior<T>, IDisposable where T : DependencyObject
    {
        public localEventCl LclEvent;

        public BehaviorBase()
        {
            LclEvent = new localEventCl();
        }

        ~BehaviorBase() => Dispose(false);
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool native)
        {
            LclEvent?.Dispose();
        }
    }
}
