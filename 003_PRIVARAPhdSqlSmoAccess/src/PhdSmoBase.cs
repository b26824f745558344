/*
 * Wraps an SMO Server built from a PhdSqlConnStrCl and offers admin helpers on it: running
 * scripts, creating databases, finding the default data, log and backup folders, probing rights,
 * reading and setting the CLR option and checking recovery mode. SetupServer makes the server
 * lazily on first need, using Windows login or the stored user name and password. CurrentDatabase
 * looks a database up by name and keeps it in the protected currentDatabase field. The script,
 * create and derived scripting methods then run against that field, so a lookup has to come before
 * them.
 */
using System;
using System.Collections.Generic;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System.Diagnostics;
using System.IO;
using System.Data.SqlClient;

namespace PRIVARA.PhdSql.SmoAccess
{
    using Microsoft.SqlServer.Management.Common;
    using Microsoft.SqlServer.Management.Smo;
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.IO;
    using PRIVARA.Common;
    using PRIVARA.Constants;

    public class PhdSmoBase
    {
        /// <summary>
        /// Trace source that receives the exceptions caught by SetupServer, GetDatabasePath and
        /// GetLogfilePath.
        /// </summary>
        private static readonly TraceSource ts = TraceSourcesCl.MakeTraceSource("CreateDbTrace");
        protected SqlConnectionStringBuilder connStrBuild;
        protected PhdSqlConnStrCl connStr;
        protected Server server;
        protected Database db;
        protected ServerConnection sc;
        /// <summary>
        /// Last database looked up by CurrentDatabase, shared by the execute, create and derived
        /// scripting methods; null when the name given matched no database.
        /// </summary>
        protected Database currentDatabase;

        /// <summary>
        /// Gives the server, creating it on first use; if SetupServer failed it is still null.
        /// </summary>
        public Server CurrentServer
        {
            get
            {
                if (server == null)
                    SetupServer();

                return server;
            }
        }

        /// <summary>
        /// Looks the name up in the server's Databases collection and stores the result in
        /// currentDatabase as well as returning it; callers get null when no database has that
        /// name.
        /// </summary>
        public Database CurrentDatabase(string dbLabel)
        {
            if (server == null)
                SetupServer();

            currentDatabase = server.Databases[dbLabel];

            return currentDatabase;
        }

        public String DefaultBackupPath
        {
            get
            {
                if (server == null)
                    SetupServer();

                // With no backup directory on the server, the Settings value is used next, then the
                // default data file location, as in BkupRestoreBase.
                if (server.BackupDirectory == null || server.BackupDirectory == String.Empty)
                {
                    if (server.Settings.BackupDirectory == null || server.Settings.BackupDirectory == String.Empty)
                        return server.DefaultFile;
                    return server.Settings.BackupDirectory;
                }
                return server.BackupDirectory;
            }
        }

        public PhdSmoBase(PhdSqlConnStrCl cStr)
        {
            connStr = cStr;
        }


        /// <summary>
        /// Chooses integrated security or a SQL login from connStr. Any exception is only traced,
        /// leaving server as it was, so callers that read server members straight after this can
        /// throw.
        /// </summary>
        protected void SetupServer()
        {
            try
            {
                if (connStr.IntegratedSecurity)
                {
                    sc = new ServerConnection(connStr.SrvLabel);
                }
                else
                {
                    sc = new ServerConnection(connStr.SrvLabel, connStr.UserName, connStr.PassW);
                }

                server = new Microsoft.SqlServer.Management.Smo.Server(sc);

            }
            catch (Exception ex)
            {
                ts.TraceInformation("Set up Server Exception -> " + ex.Message);
            }
        }

        /// <summary>
        /// Executes general sql scripts.
        /// Does not split at GO.
        /// </summary>
        /// <param name="script"></param>
        /// <param name="dbName"></param>
        /// <param name="setSession">Optional.  true will add the session flag to the script at index 0 session_context</param>
        /// <returns></returns>
        public bool ExecuteSqlScript(string script, string dbName, bool setSession = false)
        {
            bool f = true;

            CurrentDatabase(dbName);

            try
            {
                // Example: with setSession, "select 1" runs as "sys.sp_set_session_context @key =
                // N'Import', @value = '1'; select 1", so the whole batch sees key Import set to
                // '1' in its session context.
                if (setSession)
                    script = "sys.sp_set_session_context @key = N'Import', @value = '1'; " + script;

                currentDatabase.ExecuteNonQuery(script);
            }
            catch (Exception ex)
            {
                f = false;
                throw new Exception("Execute Non-Query failed, Base SMO.", ex);
            }

            return f;
        }

        /// <summary>
        /// Runs the script in master, the usual context for CREATE DATABASE; any failure gives
        /// false and its message is dropped.
        /// </summary>
        public bool CreateNewDatabase(string script)
        {
            bool f = true;

            CurrentDatabase("master");

            try
            {
                currentDatabase.ExecuteNonQuery(script);
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                f = false;
            }

            return f;
        }

        /// <summary>
        /// Same as the one-argument form, but on failure adds the message of the exception and of
        /// each inner exception to msgs, outermost first, so a chain of three exceptions adds three
        /// entries.
        /// </summary>
        public bool CreateNewDatabase(string script, List<string> msgs)
        {
            bool f = true;

            CurrentDatabase("master");

            try
            {
                currentDatabase.ExecuteNonQuery(script);
            }
            catch (Exception ex)
            {
                msgs.Add(ex.Message);
                Exception iEx = ex.InnerException;
                while (iEx != null)
                {
                    msgs.Add(iEx.Message);
                    iEx = iEx.InnerException;
                }

                f = false;
            }

            return f;
        }

        /// <summary>
        /// Uses the server's default data folder, or the folder of master's data file plus a
        /// trailing backslash when none is set; an error is traced and leaves an empty string.
        /// </summary>
        public string GetDatabasePath()
        {
            string dataFile = String.Empty;

            try
            {
                if (server == null)
                    SetupServer();

                dataFile = server.DefaultFile;
                if (dataFile == null || dataFile == String.Empty)
                {
                    dataFile = server.Information.MasterDBPath + @"\";
                }
            }
            catch (Exception ex)
            {
                ts.TraceInformation("GetDatbasePath, Exception -> " + ex.Message);
            }
            return dataFile;
        }

        /// <summary>
        /// Same pattern as GetDatabasePath, but for the log folder, falling back to master's log
        /// folder.
        /// </summary>
        public string GetLogfilePath()
        {
            string logPath = String.Empty;

            try
            {
                if (server == null)
                    SetupServer();

                logPath = server.DefaultLog;
                if (logPath == null || logPath == String.Empty)
                {
                    logPath = server.Information.MasterDBLogPath + @"\";
                }
            }
            catch (Exception ex)
            {
                ts.TraceInformation("GetLogFile, Exception -> " + ex.Message);
            }
            return logPath;
        }

        /// <summary>
        /// Probes rights by really creating a scratch database. 0 means create, alter to
        /// bulk-logged recovery and create table all worked, 1 that the create failed, 2 that only
        /// the alter failed, and 3 that the create table failed (3 replaces 2).
        /// </summary>
        public int hasCreateAlterDatabase()
        {
            int f = 0;
            // A GUID with dashes turned into underscores gives a unique name usable unquoted in
            // the statements below.
            string tmpDbName = "testDb" + System.Guid.NewGuid().ToString().Replace('-', '_');

            if (server == null)
                SetupServer();

            CurrentDatabase("master");

            try
            {
                currentDatabase.ExecuteNonQuery("create database " + tmpDbName + ";");
            }
            catch (Exception)
            {
                f = 1;
                return f;
            }

            try
            {
                currentDatabase.ExecuteNonQuery("alter database " + tmpDbName + " set recovery bulk_logged;");
            }
            catch (Exception)
            {
                f = 2;
            }

            try
            {
                // The table is made inside the scratch database, so currentDatabase switches to it
                // here and back to master before the drop.
                CurrentDatabase(tmpDbName);
                currentDatabase.ExecuteNonQuery("create table testTable(id int); ");
            }
            catch (Exception)
            {
                f = 3;
            }

            // Only reached with 0, 2 or 3, since 1 returned above; the drop is not in a try, so an
            // error there reaches the caller.
            if (f != 1)
            {
                CurrentDatabase("master");

                currentDatabase.ExecuteNonQuery("drop database " + tmpDbName + ";");
            }

            return f;
        }

        /// <summary>
        /// Reads the configured value of the CLR option; any value above zero counts as enabled.
        /// </summary>
        public bool IsClrEnabled()
        {
            if (server == null)
                SetupServer();

            bool isClr;
            if (server.Configuration.IsSqlClrEnabled.ConfigValue > 0)
            {
                isClr = true;
            }
            else
            {
                isClr = false;
            }

            return isClr;
        }

        /// <summary>
        /// Sets the configured value to 1 and saves it with Alter, then reads it back through
        /// IsClrEnabled, so the result shows whether the change was stored.
        /// </summary>
        public bool EnableClr()
        {
            if (server == null)
                SetupServer();

            Microsoft.SqlServer.Management.Smo.Configuration config = server.Configuration;

            config.IsSqlClrEnabled.ConfigValue = 1;
            config.Alter();

            return IsClrEnabled();
        }

        /// <summary>
        /// Does not create the server; before anything else has set it up, this gives an empty
        /// string.
        /// </summary>
        public string GetSqlServerComputerName()
        {
            string computerName = String.Empty;
            if (server != null)
            {
                computerName = server.ComputerNamePhysicalNetBIOS;
            }

            return computerName;
        }

        /// <summary>
        /// True only when the server's physical NetBIOS name equals this machine's name, ignoring
        /// case; an empty name on either side gives false.
        /// </summary>
        public bool SqlServerIsLocal()
        {
            string sqlSvrCompName = GetSqlServerComputerName();
            if (sqlSvrCompName == null || sqlSvrCompName == String.Empty)
                return false;

            string tmpCompName = Environment.MachineName;
            if (tmpCompName == null || tmpCompName == String.Empty)
                return false;

            if (String.Compare(sqlSvrCompName, tmpCompName, true) == 0)
                return true;

            return false;
        }

        /// <summary>
        /// For a remote server (isLocal false), a path not starting with \\ is taken as a
        /// server-side drive and accepted unchecked: D:\Data gives true, while \\host\share is
        /// tested. A tested path must exist and allow creating testfile.txt, which is then closed
        /// and deleted.
        /// </summary>
        public bool hasFileIOPermission(string dirPath, bool isLocal = false)
        {
            bool cnst = true;
            FileStream fs = null;

            if (dirPath == null || dirPath == String.Empty)
                return false;

            if (!isLocal)
            {
                //if not local and is a drive letter then the drive is on the server.
                if (dirPath.Length < 2 || dirPath.Substring(0, 2) != @"\\")
                {
                    cnst = true;
                    return cnst;
                }
            }

            if (!Directory.Exists(dirPath))
            {
                cnst = false;
            }
            else
            {
                try
                {
                    fs = File.Create(dirPath + @"\testfile.txt");
                }
                catch (Exception)
                {
                    cnst = false;
                }
            }

            if (cnst)
            {
                fs.Close();

                File.Delete(dirPath + @"\testfile.txt");
            }

            CurrentDatabase("");

            return cnst;
        }

        /// <summary>
        /// A null or empty name gives false; otherwise the result is true only when that database
        /// uses the Simple recovery model.
        /// </summary>
        public bool inSimpleMode(string dbName)
        {
            bool cnst = false;

            if (dbName == null || dbName == String.Empty)
                return false;

            if (CurrentDatabase(dbName).RecoveryModel == RecoveryModel.Simple)
                cnst = true;

            return cnst;
        }
    }
}
