using System;
using System.Linq;
using PRIVARA.Constants;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Base
{
    /// <summary>
    /// Runs one sql_depend process per application. Its handle name is fixed by the GUID made on
    /// the first start.
    /// </summary>
    public static class SqlDependCtrl
    {
        private static phdMutexCl deleteMutex = null;
        private static int processId;
        public static string GuidLabel { get; set; }

        public static void startSql_Depend(PhdSqlConnStrCl cstr)
        {
            ProcessStartInfo startArgs = new ProcessStartInfo();

            // A second call while the mutex exists returns at once without starting another
            // process.
            if (deleteMutex == null)
            {
                deleteMutex = new phdMutexCl();
                GuidLabel = Guid.NewGuid().ToString();

                // The mutex and the handle name passed to the process share the same
                // "CaseScenario" + GUID without dashes, so both ends use one name.
                if (!deleteMutex.OpenExisting("CaseScenario" + GuidLabel.ToString().Replace("-",""), true))
                {
                    System.Diagnostics.Trace.WriteLine("Mutex in PHDwin was NOT opened.");
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine("PHDwin opened the Delete Mutex.");
                    System.Diagnostics.Trace.WriteLine("");
                }
            }
            else
            {
                return;
            }

            // The executable is looked for in the current working directory, which is not
            // necessarily the application folder.
            startArgs.FileName = Directory.GetCurrentDirectory().Trim() + "\\sql_depend.exe";

            // With SQL authentication the user id is passed on the command line and the password
            // is written to the process's standard input, so it is not on the command line that
            // other processes can read. Values are quoted so spaces or quotes in them stay in one
            // argument.
            if (!cstr.IntegratedSecurity)
            startArgs.Arguments = "/server:" + QuoteArg(cstr.SrvLabel.Trim()) + " /database:" + QuoteArg(cstr.DataBaseLabel.Trim()) +" /userId:" + QuoteArg(cstr.UserName) +" /sqlcode:\"select s.deleted from Cases.Scenario s; \" /handleName:CaseScenario" + GuidLabel.Replace("-", ""); 
            else
            startArgs.Arguments = "/server:" + QuoteArg(cstr.SrvLabel.Trim()) + " /database:" + QuoteArg(cstr.DataBaseLabel.Trim()) + " /sqlcode:\"select s.deleted from Cases.Scenario s; \" /handleName:CaseScenario" + GuidLabel.Replace("-", "");

            Process sqlDependProcled = new Process();
            startArgs.CreateNoWindow = true;
            startArgs.UseShellExecute = false;
            startArgs.RedirectStandardInput = !cstr.IntegratedSecurity;
            
            sqlDependProcled.StartInfo = startArgs;
            sqlDependProcled.Start();

            if (!cstr.IntegratedSecurity)
            {
                byte[] pw = new UTF8Encoding(false).GetBytes(cstr.PassW + "\n");
                sqlDependProcled.StandardInput.BaseStream.Write(pw, 0, pw.Length);
                sqlDependProcled.StandardInput.Close();
            }

            processId = sqlDependProcled.Id;
        }

        public static void KillSqlDepend()
        {
            if (processId == 0)
            {
                return;
            }

            try
            {
                // Throws if the process has exited; the catch swallows that, and the finally still
                // resets the state.
                Process process = Process.GetProcessById(processId);

                if (process == null)
                {
                    return;
                }

                process.Kill();
            }
            catch { }
            finally
            {
                // Clearing the process id and the mutex lets a later startSql_Depend start a new
                // process.
                processId = 0;

                if (null != deleteMutex)
                {
                    deleteMutex.release(true);
                    deleteMutex.Close();
                    deleteMutex = null;
                }
            }
            return;
        }

        /// <summary>
        /// Quotes one value by the Windows command-line rules: backslashes are doubled only before a
        /// quote or the closing quote, and inner quotes are escaped; null becomes "".
        /// </summary>
        public static string QuoteArg(string value)
        {
            string s = Regex.Replace(value ?? string.Empty, @"(\\*)""", @"$1$1\""");
            return "\"" + Regex.Replace(s, @"(\\+)$", @"$1$1") + "\"";
        }
    }
}
