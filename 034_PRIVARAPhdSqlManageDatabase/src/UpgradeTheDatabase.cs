/*
 * Runs a database upgrade by launching an executable from the current directory and waiting for it
 * to exit. doTheUpgrade_1 chooses the reports or main variant from the database name, checks that
 * the pre- and post-upgrade scripts and the executable exist, builds the command-line arguments
 * for integrated or SQL authentication, and reports success from the child's exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;


namespace PRIVARA.PhdSql.ManageDatabase
{
    /// <summary>
    /// This is the entry point to phdSql.Exe to update and verify that the phd databases
    /// can be upgraded.  The code for this class was moved here to support version 2, but 
    /// kept in the proper directory for version 1 
    /// </summary>
    class UpgradeTheDatabase
    {
        #region attributes
        /// <summary>
        /// Set by whichever constructor was used; decides whether user name and password are put on
        /// the child's command line.
        /// </summary>
        bool    integratedSecurity;
        string  serverName;
        string  databaseName;
        string  userId;
        string  password;
        string  majorVersion;
        string  minorVersion;
        string  buildNumber;
        string  preReleaseNumber;
        string  snapShotLabel;
        #endregion

        #region constructors
        public UpgradeTheDatabase(string maj, string min, string spec, 
                                  string prerelease, string srvName,
                                  string dbName, string snapShotLbl)
        {
            majorVersion = maj;
            minorVersion = min;
            buildNumber = spec;
            preReleaseNumber = prerelease;
            serverName = srvName;
            databaseName = dbName;
            snapShotLabel = snapShotLbl;
            integratedSecurity = true;
        }

        /// <summary>
        /// SQL-authentication variant: keeps user id and password for the child process's
        /// arguments.
        /// </summary>
        internal UpgradeTheDatabase(string maj, string min, string spec, string preRelease,
                                    string srvName, string dbName, string userId, string password, string snapShotLbl)
        {
           majorVersion = maj;
            minorVersion = min;
            buildNumber = spec;
            preReleaseNumber = preRelease;
            serverName = srvName;
            databaseName = dbName;
            this.userId = userId;
            this.password = password;
            integratedSecurity = false;
            snapShotLabel = snapShotLbl;
        }
        #endregion


        /// <summary>
        /// This starts a new process, wait for it to come back
        /// before moving on.  this is used to process pre and post
        /// script files.
        /// </summary>
        /// <returns></returns>
        public bool doTheUpgrade_1()
        {
            bool retVal = true;
            bool reports = false;
            string post;
            string pre = "";

            Process proc = new Process();
            ProcessStartInfo startInfo = new ProcessStartInfo();

            // Case-sensitive: only a name containing "PhdReports" exactly selects the reports
            // scripts and executable.
            if (databaseName.Contains("PhdReports"))
                reports = true;

            startInfo.CreateNoWindow = true;

            if (reports)
            {
                // Script and executable paths are all resolved against the process's current
                // directory, not the assembly's folder.
                post = Directory.GetCurrentDirectory().Trim() + @"\RptPostupgrade.sql";
                pre = Directory.GetCurrentDirectory().Trim() + @"\Rptpreupgrade.sql";
            }
            else
            {
                post = Directory.GetCurrentDirectory().Trim() + @"\postupgrade.sql";
                pre = Directory.GetCurrentDirectory().Trim() + @"\preupgrade.sql";
            }
            // Any missing file stops the upgrade before a process is started and returns false.
            if (!ValidSnapShotFile(post)) return false;

            if (!ValidSnapShotFile(pre)) return false;

            if (reports)
                startInfo.FileName = Directory.GetCurrentDirectory().Trim() + @"\PhdSql_Rpt.exe";
            else
                startInfo.FileName = Directory.GetCurrentDirectory().Trim() + @"\phdSql.exe";
            if (!ValidSnapShotFile(startInfo.FileName)) return false;

            // setup arguments before start
            if (integratedSecurity)
            {
                // The reports executable receives only server and database; the script paths are
                // passed only to the main executable.
                if (reports)
                    startInfo.Arguments = " /server:" + serverName + " /database:" + databaseName;
                else
                    startInfo.Arguments = formatArguments(post, pre);
            }
            else
            {
                if (reports)
                {                           
                    startInfo.Arguments = " /server:" + serverName + " /database:" + databaseName +
                                          " /username:" + userId + " /password:" + password;
                }
                else
                {
                    // Script paths are quoted so a path containing spaces stays a single argument.
                    startInfo.Arguments = " /server:" + serverName + " /database:" + databaseName +
                                          " /username:" + userId + " /password:" + password +
                                      " /postsql:\"" + post + "\"" +
                                      " /presql:\"" + pre + "\"";
                }
            }
            // CreateNoWindow only takes effect when UseShellExecute is false.
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;

            proc.StartInfo = startInfo;

            proc.Start();
            // Blocks the calling thread until the child exits; any non-zero exit code counts as
            // failure.
            proc.WaitForExit();
            if (proc.ExitCode != 0)
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Server SRV1 and database phdData give " /server:SRV1 /database:phdData
        /// /postsql:"...\postupgrade.sql" /presql:"...\preupgrade.sql"".
        /// </summary>
        private string formatArguments(string postUpdpath, string preUpdpath)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(" /server:" + serverName + " /database:" + databaseName);
            sb.Append(" /postsql:\"" + postUpdpath + "\"");
            sb.Append(" /presql:\"" + preUpdpath + "\"");
            return sb.ToString();
        }


        /// <summary>
        /// SnapShot directory contains two sql files that represent pre and post upgrade
        /// scripts.  These files are required
        /// </summary>
        /// <param name="snapShotPath"></param>
        /// <returns>true if the file exists</returns>
        private bool ValidSnapShotFile(string snapShotPath)
        {
            bool retVal = true;
            // File.Exists also returns false for a null or empty path.
            if (!File.Exists(snapShotPath))
            {
                retVal = false;
            }
            return retVal;
        }
    }
}
