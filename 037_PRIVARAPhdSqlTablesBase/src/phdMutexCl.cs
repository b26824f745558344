/*
 * Wraps one named operating-system mutex so separate processes can coordinate through it. It can
 * create the mutex, optionally taking ownership, or open one that already exists, and then wait on
 * it, release it and close its handle. WasCreated is true only when this instance created the
 * mutex. Until a named constructor or OpenExisting succeeds, the wrapped mutex is null, and
 * waitFor, release and getHandle have nothing to act on.
 */
using System;
using System.Threading;
using System.Diagnostics;
using Microsoft.Win32.SafeHandles;

namespace PRIVARA.PhdSql.Tables.Base
{
    public class phdMutexCl
    {
        private Mutex mutext;
        public  Boolean WasCreated { get; set; }

        public phdMutexCl()
        {
        }

        public phdMutexCl(String mName)
        {   
            bool createdNewMutex;

            // Asks for initial ownership, which the Mutex constructor grants only when this call
            // creates the mutex, so WasCreated also tells whether this thread owns it.
            mutext = new Mutex(true, mName, out createdNewMutex);

            WasCreated = createdNewMutex;   
        }

        public phdMutexCl(String mName, Boolean ownIt = false)
        {   
            bool createdNewMutex;

            mutext = new Mutex(ownIt, mName, out createdNewMutex);

            WasCreated = createdNewMutex;   
        }

        public Mutex GetMutex() { return mutext; }

        public bool OpenExisting(string mName)
        {   
            bool opennedIt = true;

            try   // attempt to open the mutex before one is created.
            {
               // On success the field refers to the existing mutex without owning it. On failure
               // the previous mutex, if any, is kept and false is returned. An access-denied error
               // is not caught here and reaches the caller.
               mutext = Mutex.OpenExisting(mName);
            }
            catch (WaitHandleCannotBeOpenedException ex) // Do nothing.  Expected.
            {
                opennedIt = false;
            }
            return opennedIt;
        }

        public Boolean OpenExisting(string mName, Boolean withCreate)
        {   
            Boolean opennedIt = true;
            bool createdNewMutex;

            try   // attempt to open the mutex before one is created.
            {
               // Unlike the one-argument overload, an access-denied error also counts as not
               // opened, and withCreate then decides whether to try creating the mutex.
               mutext = Mutex.OpenExisting(mName);
            }
            catch (WaitHandleCannotBeOpenedException ex) // Do nothing.  Expected.
            {
                Trace.WriteLine("Delete mutex was not opened cannot be opened exception. Message " + ex.Message);
                Trace.WriteLine("This exception is expected, the mutex should not exist.");
                Trace.WriteLine("");
               opennedIt = false;
            }
            catch (UnauthorizedAccessException ex)  // Do nothing
            {
                Trace.WriteLine("Delete mutex was not opened unauthorized. Message " + ex.Message);
                opennedIt = false;
            }

            if (opennedIt == false)
                if (withCreate)
                {
                    Trace.WriteLine("Attempt to create mutex.");
                    // Creates with initial ownership. If another process made the mutex between
                    // the failed open and this call, the field refers to that mutex without
                    // ownership and false is returned.
                    mutext = new Mutex(true, mName, out createdNewMutex);
                    if (createdNewMutex)
                    {
                        Trace.WriteLine("PHDwin created the mutex and is the owner.");
                        WasCreated = true;
                        opennedIt = true;
                    }
                    else
                    {
                        Trace.WriteLine("PHDwin did NOT create the mutex.");
                        opennedIt = false;
                    }
                }

            return opennedIt;
        }

        /***
         * Wait until the Mutex is signaled or aborted.
         ***/
        public bool waitFor(int waitTime)
        {
            bool worked = true;

            try
            {
                // A timeout returns false. An abandoned mutex also returns false, and in that
                // case the mutex has still been acquired.
                worked = mutext.WaitOne(waitTime);
            }
            catch (AbandonedMutexException ex)
            {
                worked = false;
            }

            return worked;
        }

        public Boolean waitForEver()
        {
            // A timeout of -1 waits with no limit.
            return waitFor(-1);
        }

        public SafeWaitHandle getHandle() { return mutext.SafeWaitHandle; }

        //Release the Mutex
        public void release(Boolean withClose =false)
        {
             // ReleaseMutex throws if the calling thread does not own the mutex, and in that case
             // the close is skipped.
             mutext.ReleaseMutex();
             if( withClose)
                Close();
        }

        public void Close()
        {
            if (mutext != null)
                mutext.Close();

        }
    }
}
