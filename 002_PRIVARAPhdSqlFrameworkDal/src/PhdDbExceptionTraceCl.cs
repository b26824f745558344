/*
 * Sends the data layer's trace output to a log file in the user's personal folder, through a
 * single shared instance. The private constructor deletes any earlier log and opens a fresh file
 * stream. It then registers a TextWriterTraceListener on the global Trace listeners, turns on
 * autoflush and writes a header with the user, machine, OS, date and time. traceException and
 * writeLine both forward to Trace.WriteLine, so anything else in the process that writes to Trace
 * also lands in this file.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;

namespace PRIVARA.PhdSql.Framework.Dal
{
    using PRIVARA.Constants;

    public class PhdDbExceptionTraceCl                                                              // Trace class.  (Contains the hard-coded trace messages)
    {
        /// <summary>
        /// The static initializer runs the constructor once per application domain, so the log is
        /// reset once per run, not on each access.
        /// </summary>
        private static readonly PhdDbExceptionTraceCl instance = new PhdDbExceptionTraceCl();       // Instantiate the singleton class
        private string logPath;                                                                     // Where to put the debug log
        private string fileName;                                                                    // The debug filename
        private TextWriterTraceListener ExceptionListner = null;
        private FileStream exFile = null;

        private PhdDbExceptionTraceCl()                                                             // Initialize the Trace and Error Debug classes
        {
            logPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // The leading backslash is needed because GetFolderPath returns the folder without a
            // trailing separator.
            fileName = "\\phdsql.log";

            if (File.Exists(logPath + fileName) == true)
                    File.Delete(logPath + fileName);

            // The file was just deleted, so Append creates it empty; the listener keeps this
            // stream open for later writes.
            exFile = new FileStream(logPath + fileName, FileMode.Append);

            ExceptionListner = new TextWriterTraceListener(exFile);
            Trace.Listeners.Add(ExceptionListner);
            Trace.AutoFlush = true;
            writeLogHeader();
        }

        public static PhdDbExceptionTraceCl PhdDbExcepTrace { get { return instance; } }

        internal void traceException(String exMsg)
        {
            Trace.WriteLine(exMsg);
        }

        public void sendLog(PhdSqlConnStrCl conStr)
        {
        }

        private void writeLogHeader()
        {
            Trace.WriteLine("");
            Trace.WriteLine("User Name: " + System.Environment.UserName);
            Trace.WriteLine("Machine Name: " + System.Environment.MachineName);
            Trace.WriteLine("");
            Trace.WriteLine("OS: " + System.Environment.OSVersion.ToString());
            Trace.WriteLine("");
            writeDateTime();
            Trace.WriteLine("");
        }

        private void writeDateTime()
        {
            Trace.WriteLine(System.DateTime.Now.ToShortDateString() + " " + System.DateTime.Now.ToShortTimeString());
            Trace.WriteLine("");
        }

        public void writeLine(string exMsg)
        {
            Trace.WriteLine(exMsg);
        }
    }
}
