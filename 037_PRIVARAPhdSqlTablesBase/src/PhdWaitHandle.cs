using System;
using System.Threading;

namespace PRIVARA.PhdSql.Tables.Base
{
    /// <summary>
    /// Wraps a manual-reset EventWaitHandle; a named handle can be shared with other processes by
    /// name.
    /// </summary>
    public class PhdWaitHandle
    {
        private EventWaitHandle phdWait = null;
        private string handleName;

        /// <summary>
        /// A zero timeout makes WaitOne test the state and return immediately.
        /// </summary>
        public static Int32 NoWait = 0;

        public string HandleName
        {
            get { return handleName; }
        }

        public PhdWaitHandle()
        {
            // Unnamed and created signaled, so waits pass until Reset is called.
            phdWait = new EventWaitHandle(true, EventResetMode.ManualReset);
            handleName = String.Empty;
        }

        public PhdWaitHandle(string hName)
        {
            if ((hName == null) || (hName == String.Empty))
            {
                throw new Exception("Attempt to create a named wait handle with a missing or null string input.");
            }

            try
            {
                // Joins an existing handle of this name if there is one. If none exists it creates
                // one, signaled; handleName is set only in that case, so it stays null after a
                // successful open.
                phdWait = EventWaitHandle.OpenExisting(hName);
            }
            catch (Exception)
            {
                phdWait = new EventWaitHandle(true, EventResetMode.ManualReset, hName);
                this.handleName = hName;
            }
        }

        public PhdWaitHandle(string hName, bool initialState)
        {
            if ((hName == null) || (hName == String.Empty))
            {
                throw new Exception("Attempt to create a named wait handle with a missing or null string input.");
            }

            this.handleName = hName;
            // If the name already exists, the existing event is used and initialState is ignored.
            phdWait = new EventWaitHandle(initialState, EventResetMode.ManualReset, hName);
        }

        public PhdWaitHandle(string hName, bool initialState, out bool wasCreated)
        {
            if ((hName == null) || (hName == String.Empty))
            {
                throw new Exception("Attempt to create a named wait handle with a missing or null string input.");
            }

            this.handleName = hName;
            bool created;
            // created tells the caller whether this call made the event or joined an existing one.
            phdWait = new EventWaitHandle(initialState, EventResetMode.ManualReset, hName, out created);

            if (created == true)
            {
                wasCreated = true;
            }
            else
            {
                wasCreated = false;
            }
        }

        /// <summary>
        /// Returns true if the wait handle is in the signaled state, false otherwise.
        /// </summary>
        /// <returns></returns>

        public bool IsSignaled()
        {
            // With manual reset, testing the state does not clear the signal.
            return phdWait.WaitOne(PhdWaitHandle.NoWait);
        }

        /// <summary>
        /// Signals the wait handle.  Returns true if able to signal the wait handle.
        /// </summary>
        /// <returns></returns>

        public bool Set()
        {
            return phdWait.Set();
        }

        public bool Reset()
        {
            return phdWait.Reset();
        }
        /// <summary>
        /// Waits a given time for a declared wait handle.  Returns false if timeout
        /// occurs while waiting, true if wait handle is singaled.
        /// </summary>
        /// <param name="timeDelay"></param>
        /// <returns></returns>

        public bool WaitFor(int timeDelay)
        {
            return phdWait.WaitOne(timeDelay);
        }

        /// <summary>
        /// Free up the unmanaged wait handle associated with the class member phdWait.
        /// </summary>

        public void closeWaitHandle()
        {
            phdWait.Close();
        }
    }
}
