using System;
using System.Linq;
using PRIVARA.Constants;
using System.IO;
using System.Diagnostics;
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

            // With SQL authentication the user id and password are passed on the command line.
            if (!cstr.IntegratedSecurity)
            startArgs.Arguments = "/server:" + cstr.SrvLabel.Trim() + " /database:" + cstr.DataBaseLabel.Trim() +" /userId:" + cstr.UserName + " /password:" + cstr.PassW +" /sqlcode:\"select s.deleted from Cases.Scenario s; \" /handleName:CaseScenario" + GuidLabel.Replace("-", ""); 
            else
            startArgs.Arguments = "/server:" + cstr.SrvLabel.Trim() + " /database:" + cstr.DataBaseLabel.Trim() + " /sqlcode:\"select s.deleted from Cases.Scenario s; \" /handleName:CaseScenario" + GuidLabel.Replace("-", "");

            Process sqlDependProcled = new Process();
            startArgs.CreateNoWindow = true;
            startArgs.UseShellExecute = false;
            
            sqlDependProcled.StartInfo = startArgs;
            sqlDependProcled.Start();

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
    }
}
