/*
 * Lets a process check for, and wait on, a case-deletion run through two named manual-reset events
 * that any process can open and signal by name. This class only reads them. IsDeleteCasesRunning
 * polls one event, and StartBackgoundWorker blocks a background thread on the other, then raises
 * AfterDeleteCompletedEvent once it is set.
 */
using System.Threading;
using System.ComponentModel;
using System.Windows;

namespace PRIVARA.Common
{
    public static class DeleteCasesWaitHandle
    {
        private static EventWaitHandle caseDeletingWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, "UIDeleteRunning");
        private static EventWaitHandle DeletingCompletedWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, "DeletingCompleted");

        public delegate void AfterDeleteCompleted();
        public static event AfterDeleteCompleted AfterDeleteCompletedEvent;

        public static bool IsDeleteCasesRunning()
        {
            // A zero timeout polls without blocking; true means the event is currently set.
            return caseDeletingWaitHandle.WaitOne(0);
        }

        private static BackgroundWorker bw;
        public static void StartBackgoundWorker()
        {
            bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(DoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(WorkerCompleted);
            bw.RunWorkerAsync();
        }

        static void DoWork(object sender, DoWorkEventArgs args)
        {
            // A timeout of -1 waits without limit, so the worker ends, and the completed handler
            // runs, only after the event is signaled.
            DeletingCompletedWaitHandle.WaitOne(-1);
        }

        static void WorkerCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            if (AfterDeleteCompletedEvent != null) AfterDeleteCompletedEvent();
        }
    }
}
