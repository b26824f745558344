/*
 * Creates two named, manual-reset wait handles when the class is first used; because they are
 * named, other processes opening the same names share the same events.
 */
using System.Threading;

namespace PRIVARA.Common
{
    public static class DeletCaseWh
    {
        public static EventWaitHandle DeleteCase;
        public static EventWaitHandle EndDeleteCase;
        public static string DeleteCaseLbl = "DeleteCaseLabel";
        public static string EndDeleteCaseLbl = "EndDeleteCaseLabel";
        static DeletCaseWh()
        {
            DeleteCase = new EventWaitHandle(false, EventResetMode.ManualReset, DeleteCaseLbl);
            EndDeleteCase = new EventWaitHandle(false, EventResetMode.ManualReset, EndDeleteCaseLbl);
        }

        public static void SignalEnd()
        {
                // EndDeleteCase is set first, so a waiter woken by DeleteCase already finds
                // EndDeleteCase signaled; both stay signaled until something resets them.
                EndDeleteCase.Set();
                DeleteCase.Set();
        }
    }
}
