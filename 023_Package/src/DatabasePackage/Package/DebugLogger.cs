/*
 * Writes timestamped diagnostic lines to a log file for each process, kept under the user's local
 * application data folder. The static constructor opens the file once, on first use of the class.
 * If that fails, a warning goes to the console and the stream stays null, and from then on Log
 * does nothing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace DatabasePackage.Package
{
    public static class DebugLogger
    {
        static StreamWriter s_Stream;

        static DebugLogger()
        {
            try
            {
                OpenLogFile();
            }
            catch (Exception ex)
            {
                Console.WriteLine("WARNING: could not open debug log file: " + ex.Message);
            }
        }

        /// <summary>
        /// The folder name ends in the assembly's major version. The file name joins the assembly
        /// name, the local time to the minute and the process id, so processes running at the same
        /// time get separate files. FileShare.Read lets other programs read the log while it is
        /// open.
        /// </summary>
        private static void OpenLogFile()
        {
            var assemblyName = typeof(DebugLogger).Assembly.GetName();

            var version = assemblyName.Version.Major;
            string localAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var logFolder = Path.Combine(localAppDataFolder, "Bluefield", "Logs", "SQL Packager " + version);
            const string fileFormat = "{0}_{1:yyyy-MM-dd-HHmm}-{2}.log";
            var file = String.Format(fileFormat,
                assemblyName.Name, DateTime.Now, Process.GetCurrentProcess().Id);

            Directory.CreateDirectory(logFolder);
            s_Stream = new StreamWriter(new FileStream(Path.Combine(logFolder, file), FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read));
        }

        public static void Log(string message, Exception exception = null)
        {
            if (s_Stream != null)
            {
                s_Stream.Write(DateTime.Now.ToString("HH:mm:ss"));
                s_Stream.Write(": ");
                s_Stream.WriteLine(message);
                if (exception != null)
                {
                    s_Stream.WriteLine(exception.ToString());
                }
                // Flushing after every entry keeps the file current even if the process ends
                // abruptly.
                s_Stream.Flush();
            }
        }
    }
}
