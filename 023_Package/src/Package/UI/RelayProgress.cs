/*
 * Adapts a delegate to IPackageProgress, passing each reported value straight to the callback on
 * the thread that reports it.
 */
using System;

namespace Package.UI
{
    class RelayProgress<T> : IPackageProgress<T>
    {
        private readonly Action<T> m_Callback;

        public RelayProgress(Action<T> callback)
        {
            m_Callback = callback;
        }

        public void Report(T args)
        {
            m_Callback(args);
        }
    }
}
