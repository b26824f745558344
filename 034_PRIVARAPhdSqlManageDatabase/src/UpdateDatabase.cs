/*
 * Upgrades a main database and four support databases (rules, defaults, users, reports) by running
 * external upgrade programs with pre- and post-upgrade SQL scripts taken from the current working
 * directory, then writing the new version into each database's version table. A caller builds an
 * instance with a server, a database and credentials, which set up a connection description and a
 * data access object. Before upgrading, the caller assigns the public versions object, because
 * DoWork and upgradeSupportDb read upgrade status and version records from it. UpgradeTheDatabases
 * runs DoWork either on a BackgroundWorker, whose completion fires an event carrying the results,
 * or on the calling thread. Failures collect in errorList and are copied into the results.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.ComponentModel;
using System.Text;

using System.Diagnostics;
using System.IO;

using PRIVARA.Constants;
using PRIVARA.Common;
using PRIVARA.Resources;

using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.CreateDal;

namespace PRIVARA.PhdSql.ManageDatabase
{
    /**************************************************************************/
    /****************************************************************file*******/
    /**************************************************************************/
    public class UpdateDatabase
    {
        // Version number of the database the version of the software being installed.
        private string majorVersion;
        /// <summary>
        /// With majorVersion, these are filled by the Load*FileNumber methods from one
        /// underscore-separated line of snap.ver and combined into fileVersion.
        /// </summary>
        private string minorVersion;
        private string buildNumber;
        private string preReleaseNumber;

        // Version number of the database
        private string fileMajorVersion;
        /// <summary>
        /// With fileMajorVersion, these are filled by LoadVersionNumber from the first row of a
        /// PhdVersion table and combined into databaseVersion.
        /// </summary>
        private string fileMinorVersion;
        private string filebuildNumber;
        private string filePreReleaseNumber;

        // Combined numbers.
        private int databaseVersion;
        /// <summary>
        /// Both combined numbers come from ConvertToVersion: databaseVersion from the table,
        /// fileVersion from snap.ver.
        /// </summary>
        private int fileVersion;

        /// <summary>
        /// Set by setup; when upgradeRpt is true it points at the PhdReports database rather than
        /// the one named in connStr.
        /// </summary>
        private IPhdAdo ado;
        /// <summary>
        /// Either passed in or built by setUpConnStr; setup reads it, so it has to be set before
        /// setup runs.
        /// </summary>
        PhdSqlConnStrCl connStr;

        /// <summary>
        /// serverName and databaseName are placed in the upgrade programs' command lines;
        /// ProcessUpgrade swaps databaseName for the duration of one support upgrade.
        /// </summary>
        private string serverName;
        private string databaseName;

        // Phd Security
        private bool integratedSecurity;
        /// <summary>
        /// userid and pw hold the SQL login given to the constructors; formatArgumentsSql places
        /// them in the command line when integratedSecurity is false.
        /// </summary>
        private string userid;
        private string password = string.Empty;
        private string userId = string.Empty;
        private string pw;

        // for dlls
        private string dalLabel;

        /// <summary>
        /// When true, setup targets PhdReports, LoadVersionNumber reads the reports version table
        /// and LoadFileNumber reads the second line of snap.ver.
        /// </summary>
        private bool upgradeRpt;

        private DatabaseManager dbManager;

        /// <summary>
        /// DoWork and upgradeSupportDb dereference this, so the caller assigns it first; it
        /// supplies DbUpgradeStatus, the dbList entries indexed by DbIndex, and updateDbVersion.
        /// </summary>
        public PhdVersionClass versions;

        /// <summary>
        /// Created by setup; each failed step appends a message, and DoWork and upgradeDone copy
        /// the list into the results.
        /// </summary>
        private List<string> errorList;
        public List<string> ErrorList { get { return errorList; } }

        /// <summary>
        /// Integrated-security constructor: serverName and databaseName are assigned first because
        /// setUpConnStr copies them, and setup runs last because it reads connStr and upgradeRpt.
        /// </summary>
        public UpdateDatabase(string srvName, string dbName, bool upgradeRpt = false)
        {
            serverName = srvName;
            databaseName = dbName;
            dbManager = new DatabaseManager(srvName, dbName);
            this.upgradeRpt = upgradeRpt;
            // The empty user and password are ignored because ntAuth is true.
            setUpConnStr("", "", true);
            integratedSecurity = true;
            setup();
        }

        /// <summary>
        /// SQL-login constructor; the same order holds, with the credentials also kept in userid
        /// and pw for formatArgumentsSql.
        /// </summary>
        public UpdateDatabase(string srvName, string dbName, string userid, string pw, bool upgradeRpt = false)
        {
            serverName = srvName;
            databaseName = dbName;
            this.userid = userid;
            this.pw = pw;
            integratedSecurity = false;
            this.upgradeRpt = upgradeRpt;
            setUpConnStr(userid, pw, false);
            dbManager = new DatabaseManager(srvName, dbName, userid, pw);
            setup();
        }

        /*********************************************************************/
        // Called from snapshots
        public UpdateDatabase(PhdSqlConnStrCl connStr)
        {
            // The credentials are copied only for SQL logins, so formatArgumentsSql can use them;
            // upgradeRpt is set to false, so setup rebuilds ado against this same connection.
            this.connStr = connStr;
            serverName = connStr.SrvLabel;
            databaseName = connStr.DataBaseLabel;
            integratedSecurity = connStr.IntegratedSecurity;
            if (!connStr.IntegratedSecurity)
            {
                userid = connStr.UserName;
                pw = connStr.PassW;
            }
            upgradeRpt = false;
            if (connStr.IntegratedSecurity)
                this.dbManager = new DatabaseManager(connStr.SrvLabel, connStr.DataBaseLabel);
            else
                this.dbManager = new DatabaseManager(connStr.SrvLabel, connStr.DataBaseLabel, connStr.UserName, connStr.PassW);
            ado = phdSqlDalCl.CreatePhdSqlDal(this.connStr);
            setup();
        }
        /*********************************************************************/
        private void setUpConnStr(string userId, string pw, bool ntAuth)
        {
            // Builds a new connection description from serverName and databaseName, so those
            // fields have to be set before this call; with ntAuth true the userId and pw arguments
            // are ignored.
            connStr = new PhdSqlConnStrCl();
            connStr.IntegratedSecurity = true;
            connStr.SrvLabel = serverName;
            connStr.DataBaseLabel = databaseName;

            // Only the SQL-login path stores credentials and clears IntegratedSecurity; the
            // default set above otherwise stays true.
            if (!ntAuth)
            {
                connStr.UserName = userId;
                connStr.PassW = pw;
                connStr.IntegratedSecurity = false;
            }
            else
                connStr.IntegratedSecurity = true;
        }

        /// <summary>
        /// Chooses the data access target and resets errorList, so messages from earlier work are
        /// dropped if this runs again.
        /// </summary>
        private void setup(string dallLabel = "")
        {
            if (upgradeRpt)
            {
                dalLabel = "PhdReports";
                // This local shadows the field: server and security are copied from this.connStr,
                // but the database becomes the dalLabel "PhdReports", and this.connStr itself is
                // left unchanged.
                PhdSqlConnStrCl connStr = new PhdSqlConnStrCl();
                connStr.SrvLabel = this.connStr.SrvLabel;
                connStr.DataBaseLabel = this.dalLabel;
                connStr.IntegratedSecurity = this.connStr.IntegratedSecurity;
                if (!connStr.IntegratedSecurity)
                {
                    connStr.UserName = this.connStr.UserName;
                    connStr.PassW = this.connStr.PassW;
                }

                // The label is passed along with the connection so the data access object is
                // created for the reports database.
                ado = phdSqlDalCl.CreatePhdSqlDal(dalLabel, connStr);
            }
            else
            {
                ado = phdSqlDalCl.CreatePhdSqlDal(this.connStr);
            }
            errorList = new List<string>();
        }

        /// <summary>
        /// Reads snap.ver into the version part fields and fileVersion; this throws if snap.ver is
        /// missing or its line does not split into four numeric parts.
        /// </summary>
        public void UpdateNewVersionNumber()
        {
            LoadFileNumber();
        }

        /*********************************************************************/
        public DatabaseUpgradeResults CheckForUpgrade(bool fromCreate = false)
        {
            return new DatabaseUpgradeResults();
        }

        /*********************************************************************/
        public DatabaseUpgradeResults UpgradeTheDatabases(bool useThread = true)
        {
            // With useThread, DoWork runs on a thread-pool thread and this method returns before
            // the upgrade finishes, while upgradeDone later publishes the results; otherwise
            // DoWork runs on the caller's thread, its results land in doWork.Result and no event
            // is fired.
            if (useThread)
            {
                BackgroundWorker bw = new BackgroundWorker();
                bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(upgradeDone);
                bw.DoWork += new DoWorkEventHandler(
                DoWork
                    );
                // Passing this as the argument lets DoWork reach versions through args.Argument,
                // which is this same instance.
                bw.RunWorkerAsync(this);
            }
            else
            {
                DoWorkEventArgs doWork = new DoWorkEventArgs(this);
                DoWork(this, doWork);
            }            
            return null;
        }

        /*********************************************************************/
        // Used by the database updater to upgrade the support databases.
        public void upgradeSupportDb(DbIndex dbNdx)
        {
            PhdVersionStruc temp = new PhdVersionStruc();
            // Each support case backs up its database and then forces DatabaseIsOlder, so the
            // upgrade runs whatever versions.DbUpgradeStatus would report; mainDb and any other
            // index fall to default and do nothing.
            switch (dbNdx)
            {
                case DbIndex.rulesDb:
                    // The backup outcome is not checked; a missing backup permission skips the
                    // backup quietly and the upgrade still runs.
                    backupBefore("PhdRules");
                    ProcessUpgradeStatus(DatabaseUpgradeEnum.DatabaseIsOlder, "Rules", "PhdRules", DbIndex.rulesDb, versions.dbList[(int)DbIndex.rulesDb]);
                    break;

                case DbIndex.defaultsDb:
                    backupBefore("PhdDefaults");
                    ProcessUpgradeStatus(DatabaseUpgradeEnum.DatabaseIsOlder, "Defaults", "PhdDefaults", DbIndex.defaultsDb, versions.dbList[(int)DbIndex.defaultsDb]);
                    break;

                case DbIndex.userDb:
                    backupBefore("PhdUsers");
                    ProcessUpgradeStatus(DatabaseUpgradeEnum.DatabaseIsOlder, "Users", "PhdUsers", DbIndex.userDb, versions.dbList[(int)DbIndex.userDb]);
                    break;

                case DbIndex.reportDb:
                    backupBefore("PhdReports");
                    ProcessUpgradeStatus(DatabaseUpgradeEnum.DatabaseIsOlder, "Reports", "PhdReports", DbIndex.reportDb, versions.dbList[(int)DbIndex.reportDb]);
                    break;

                default: 
                    break;
            }
        }

        /*********************************************************************/
        private bool backupBefore(string dbLabel)
        {
            // Starts from the connection the data access layer currently holds
            // (getPhdSqlDalConnection), not from this.connStr, and copies its server and
            // credentials; response stays true on each path.
            PhdSqlConnStrCl sqlConnect = phdSqlDalCl.getPhdSqlDalConnection();

            PhdSqlConnStrCl tempConn = new PhdSqlConnStrCl();
            DbPermissions dbPerms;
            bool response = true;

            // ProcessMainUpgrade passes an empty label, which keeps the database of the current
            // connection; a support label such as "PhdRules" replaces it.
            if (dbLabel == string.Empty)
                tempConn.DataBaseLabel = sqlConnect.DataBaseLabel;
            else
                tempConn.DataBaseLabel = dbLabel;

            tempConn.SrvLabel = sqlConnect.SrvLabel;
            tempConn.IntegratedSecurity = sqlConnect.IntegratedSecurity;
            tempConn.UserName = sqlConnect.UserName;
            tempConn.PassW = sqlConnect.PassW;
            if (tempConn.IntegratedSecurity)
                dbPerms = new DbPermissions(tempConn.SrvLabel, tempConn.DataBaseLabel);
            else
                dbPerms = new DbPermissions(tempConn.SrvLabel, tempConn.DataBaseLabel, tempConn.UserName, tempConn.PassW);

            // Without backup permission the method returns before any backup, and this is not
            // treated as an error.
            if (! dbPerms.HasBackupDbPermission())
                return response;

            PRIVARA.PhdSql.ManageDatabase.BkupRestore.backupDb backupDb = new PRIVARA.PhdSql.ManageDatabase.BkupRestore.backupDb(tempConn, string.Empty);
            // A full backup that overwrites the target rather than appending to it or taking an
            // incremental copy.
            backupDb.IncrementalBackup = false;
            backupDb.AppendBackup = false;

            // For the label "PhdRules" the file name becomes "upgrade_PhdRules".
            backupDb.BackupFileName = @"upgrade_" + tempConn.DataBaseLabel.Trim();

            // The backup itself runs only if CreateBackup reports success.
            if (backupDb.CreateBackup(true))
            {
                backupDb.doThebackup(false);
            }
            return response;

        }
        /*********************************************************************/
        public void DoWork(object sender, DoWorkEventArgs args)
        {
            // Status and version records come from args.Argument cast to UpdateDatabase, which is
            // this instance when started by UpgradeTheDatabases; the version update and errorList
            // use this directly.
            DatabaseUpgradeResults results = new DatabaseUpgradeResults();
            UpdateDatabase tempCall = args.Argument as UpdateDatabase;

            // Added to base out the upgrade on whether or not it has the need to be upgraded
            results.RulesDatabase =     ProcessUpgradeStatus(tempCall.versions.DbUpgradeStatus(DbIndex.rulesDb), "Rules","PhdRules", DbIndex.rulesDb, tempCall.versions.dbList[(int)DbIndex.rulesDb]);                                    
            results.DefaultsDatabase =  ProcessUpgradeStatus(tempCall.versions.DbUpgradeStatus(DbIndex.defaultsDb), "Defaults","PhdDefaults", DbIndex.defaultsDb, tempCall.versions.dbList[(int)DbIndex.defaultsDb]);                                    
            results.UserDatabase =      ProcessUpgradeStatus(tempCall.versions.DbUpgradeStatus(DbIndex.userDb), "Users", "PhdUsers",DbIndex.userDb, tempCall.versions.dbList[(int)DbIndex.userDb]);                                    
            results.ReportDatabase =    ProcessUpgradeStatus(tempCall.versions.DbUpgradeStatus(DbIndex.reportDb), "Reports", "PhdReports",DbIndex.reportDb, tempCall.versions.dbList[(int)DbIndex.reportDb]);                                    
            
            // For the main database every status other than NoUpgradeNeeded runs
            // ProcessMainUpgrade, including statuses that the support path would treat as
            // failures.
            if (tempCall.versions.DbUpgradeStatus(DbIndex.mainDb) == DatabaseUpgradeEnum.NoUpgradeNeeded)
            {
                results.MainDatabase = DatabaseUpgradeEnum.NoUpgradeNeeded;
            }
            else
            {
                results.MainDatabase = ProcessMainUpgrade(tempCall.versions.dbList[(int)DbIndex.mainDb]);
                if (results.MainDatabase == DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
                {
                    // The main version row in dbo.phdVersion is written only after the external
                    // program exits with code 0.
                    versions.updateDbVersion(DbIndex.mainDb, "dbo.phdVersion");
                }
            }

            // The messages are copied, so the results carry their own list separate from
            // errorList.
            results.UpgradeErrors = new List<string>();
            for (int i = 0; i < errorList.Count; i++)
                results.UpgradeErrors.Add(errorList[i]);

            // upgradeDone reads this back as RunWorkerCompletedEventArgs.Result when the worker
            // finishes.
            args.Result = results;
        }

        /*********************************************************************/
        public DatabaseUpgradeEnum ProcessUpgradeStatus(DatabaseUpgradeEnum db, string token, string dbName, DbIndex ndx, PhdVersionStruc verStruc)
        {
            // Starts as failed so that any status not handled below reports failure.
            DatabaseUpgradeEnum retResult = DatabaseUpgradeEnum.DatabaseUpgradeFailed;

            switch (db)
            {
                case DatabaseUpgradeEnum.NoUpgradeNeeded:
                    retResult = DatabaseUpgradeEnum.NoUpgradeNeeded;
                    break;

                case DatabaseUpgradeEnum.DatabaseIsOlder:
                    // A false result from ProcessUpgrade means a missing file or a nonzero exit
                    // code, and its message is already in errorList.
                    if (! ProcessUpgrade(token, dbName, verStruc))
                    {
                        retResult = DatabaseUpgradeEnum.DatabaseUpgradeFailed;
                    }
                    else
                    {
                        try
                        {
                            // dbName selects the fully qualified version table to write, for
                            // example "PhdUsers" gives PhdUsers.phdUser.PhdVersion; names not
                            // listed fall back to dbo.PhdVersion.
                            switch (dbName)
                            {
                                case "PhdRules": 
                                    versions.updateDbVersion(ndx, @"PhdRules.imp.PhdVersion");
                                    break;

                                case "PhdDefaults":
                                    versions.updateDbVersion(ndx, @"PhdDefaults.defaults.PhdVersion");
                                    break;

                                case "PhdUsers":
                                    versions.updateDbVersion(ndx, @"PhdUsers.phdUser.PhdVersion");
                                    break;

                                case "PhdReports":
                                    versions.updateDbVersion(ndx, @"PhdReports.phdRpt.PhdVersion");
                                    break;

                                default:
                                    versions.updateDbVersion(ndx, @"dbo.PhdVersion");
                                    break;

                            }
                            retResult = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;
                        }
                        catch (Exception e)
                        {
                            // Reached after the external program has already succeeded, so the
                            // scripts have run while the version row has not been written.
                            errorList.Add("Database upgrade failed, " + e.Message);
                            retResult = DatabaseUpgradeEnum.DatabaseUpgradeFailed;
                        }
                    }
                    break;

                default:
                    break;
            }
            return retResult;
        }

        /*********************************************************************/
        public DatabaseUpgradeEnum ProcessMainUpgrade(PhdVersionStruc verStruc)
        {
            // Backs up the current database, checks the three files in the working directory, runs
            // phdSql.exe and blocks until it exits; a nonzero exit code turns the result into a
            // failure.
            DatabaseUpgradeEnum retResult = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;
            string postUpdpath;
            string preUpdpath;

            Process proc = new Process();
            ProcessStartInfo start = new ProcessStartInfo();

            // Before performing the upgrade, we need to backup the pre upgrade schemas.
            backupBefore("");

            // The paths come from the process's current working directory rather than the
            // executable's location, e.g. C:\App gives C:\App\postupgrade.sql.
            postUpdpath = Directory.GetCurrentDirectory().Trim() + @"\postupgrade.sql";
            preUpdpath = Directory.GetCurrentDirectory().Trim() + @"\preupgrade.sql";
            start.FileName = Directory.GetCurrentDirectory().Trim() + @"\phdSql.exe";

            // ValidPaths has already added a message for each missing file, so every missing file
            // is reported, not just the first.
            if (!ValidPaths(preUpdpath, postUpdpath, start.FileName))
            {
                return DatabaseUpgradeEnum.DatabaseUpgradeFailed;
            }

            // No token is passed for the main database, so /SchemaOnly depends only on
            // verStruc.SchemaOnly.
            if (integratedSecurity)
                start.Arguments = formatArguments(postUpdpath, preUpdpath, verStruc);
            else
                start.Arguments = formatArgumentsSql(postUpdpath, preUpdpath, verStruc);

            start.CreateNoWindow = true;
            // With UseShellExecute false the executable is launched directly, which is also needed
            // for CreateNoWindow to take effect.
            start.UseShellExecute = false;
            start.CreateNoWindow = true;

            proc.StartInfo = start;
            proc.Start();
            // There is no timeout, so this thread waits for as long as the external program runs.
            proc.WaitForExit();

            // The exit code is the only success signal; the program's output is not captured.
            if (proc.ExitCode != 0)
            {
                errorList.Add("The process for the database " + databaseName + " failed to complete.");
                retResult = DatabaseUpgradeEnum.DatabaseUpgradeFailed;
            }
            return retResult;

        }

        /*********************************************************************/
        private bool ValidPaths(string preUpdpath, string postUpdpath, string exePath)
        {
            // Checks each path independently and adds one message per missing file, so several
            // messages can be added and false is returned if any file is absent.
            bool valid = true;

            if (!File.Exists(preUpdpath))
            {
                errorList.Add("This file was not found found " + preUpdpath);
                valid = false;
            }
            if (!File.Exists(postUpdpath))
            {
                errorList.Add("This file was not found found " + postUpdpath);
                valid = false;
            }
            if (!File.Exists(exePath))
            {
                errorList.Add("This file was not found found " + exePath);
                valid = false;
            }
            return valid;
        }

        /*********************************************************************/
        public bool ProcessUpgrade(string dbToken, string dbName, PhdVersionStruc verStruc)
        {
            // Works like ProcessMainUpgrade but without a backup; upgradeSupportDb backs up before
            // calling in, while DoWork does not.
            bool retResult = true;

            string postUpdpath;
            string preUpdpath;

            Process proc = new Process();
            ProcessStartInfo start = new ProcessStartInfo();

            // The token is appended to each name, so "Rules" gives postupgrade_Rules.sql,
            // preupgrade_Rules.sql and phdSql_Rules.exe.
            postUpdpath = Directory.GetCurrentDirectory().Trim() + @"\postupgrade_" + dbToken + ".sql";
            preUpdpath = Directory.GetCurrentDirectory().Trim() + @"\preupgrade_" + dbToken + ".sql";
            start.FileName = Directory.GetCurrentDirectory().Trim() + @"\phdSql_" + dbToken + ".exe";

            // Returning here, before databaseName is swapped, means there is nothing to restore.
            if (! ValidPaths(preUpdpath, postUpdpath, start.FileName))
            {
                return false;
            }
            // We are using a fixed database name in program satellites, we need to override this current value.
            string save = databaseName;
            // The argument builders read the databaseName field, so it holds dbName while the
            // arguments are built and is put back after the exit code is checked.
            databaseName = dbName;

            // dbToken goes to formatArguments so that the Reports database can be kept out of
            // SchemaOnly mode.
            if (integratedSecurity) 
                start.Arguments = formatArguments(postUpdpath, preUpdpath, verStruc, dbToken);
            else
                start.Arguments = formatArgumentsSql(postUpdpath, preUpdpath, verStruc);

            start.UseShellExecute = false;
            start.CreateNoWindow = true;

            proc.StartInfo = start;
            proc.Start();
            proc.WaitForExit();

            if (proc.ExitCode != 0)
            {
                errorList.Add("The process for the database " + dbName + " failed to complete.");
                retResult = false;
            }
            databaseName = save;
            return retResult;
        }

        /*********************************************************************/
        private string formatArguments(string postUpdpath, string preUpdpath, PhdVersionStruc verStruc, string token = "")
        {
            // With serverName "SRV", databaseName "PhdRules", SchemaOnly true and token "Rules",
            // this gives " /server:SRV /database:PhdRules /postsql:"...postupgrade_Rules.sql"
            // /presql:"...preupgrade_Rules.sql" /SchemaOnly:True"; only the script paths are
            // quoted.
            StringBuilder sb = new StringBuilder();
            sb.Append(" /server:" + serverName + " /database:" + databaseName);
            sb.Append(" /postsql:\"" + postUpdpath + "\"");
            sb.Append(" /presql:\"" + preUpdpath + "\"");
            bool schemaOnly = verStruc.SchemaOnly;
            // The token comparison ignores case through ToLower; the empty default never equals
            // "reports", so the main database gets /SchemaOnly whenever the flag is set.
            if (schemaOnly && token.ToLower() != "reports")
                sb.Append(" /SchemaOnly:True");
            return sb.ToString();
        }

        // Added for sql authentication
        private string formatArgumentsSql(string postUpdpath, string preUpdpath, PhdVersionStruc verStruc, string token = "")
        {
            // Same layout as formatArguments with /username and /password from userid and pw
            // added, unquoted, after the database.
            StringBuilder sb = new StringBuilder();
            sb.Append(" /server:" + serverName + " /database:" + databaseName);
            sb.Append(" /username:" + userid);
            sb.Append(" /password:" + pw);
            sb.Append(" /postsql:\"" + postUpdpath + "\"");
            sb.Append(" /presql:\"" + preUpdpath + "\"");
            bool schemaOnly = verStruc.SchemaOnly;
            if (schemaOnly && token.ToLower() != "reports")
                sb.Append(" /SchemaOnly:True");
            return sb.ToString();
        }

        /*********************************************************************/
        private void upgradeDone(object sender, RunWorkerCompletedEventArgs args)
        {
            // Runs when the worker finishes; if DoWork threw, the results hold only the errors
            // collected so far plus the exception message, and the per-database fields keep their
            // defaults.
            DatabaseUpgradeResults results;
            if (args.Error != null)
            {
                results = new DatabaseUpgradeResults();
                results.UpgradeErrors = new List<string>(errorList);
                results.UpgradeErrors.Add("Database upgrade failed, " + args.Error.Message);
            }
            else
                results = args.Result as DatabaseUpgradeResults;
            PhdEventArgs<DatabaseUpgradeResults> evtArgs = new PhdEventArgs<DatabaseUpgradeResults>("Results", results);
            // Listeners subscribe by this exact event name, and the results travel under the key
            // "Results".
            PhdEventMgrCl.EventManager.Fire("DatbaseUpgradeDone", this, evtArgs);
        }
        /*********************************************************************/
        private void LoadVersionNumber()
        {

            // Only the first row of the version table is read; an empty table leaves the file*
            // fields unset, and the conversion at the end then fails on them.
            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            if (upgradeRpt)
            {
                ado.CmdText = "select majorVer, minorVer, buildNumber, preReleaseNumber\r\n           from phdReports.phdRpt.PhdVersion;";
            }
            else
            {
                ado.CmdText = "select majorVer, minorVer, buildNumber, preReleaseNumber\r\n           from dbo.PhdVersion;";
            }
            // Any failure in opening, querying or reading is rethrown with a fixed message, and
            // the original exception is kept as the inner exception.
            try
            {
                ado.openConnection();
                ado.ExecuteReader();
                if (ado.Read())
                {
                    fileMajorVersion = ado.GetString(0).Trim();
                    fileMinorVersion = ado.GetString(1).Trim();
                    filebuildNumber = ado.GetString(2).Trim();
                    filePreReleaseNumber = ado.GetString(3).Trim();
                }
            }
            catch (Exception e) //-V2002
            {
                throw new Exception("Unable to determine the current version number.", e);
            }
            finally
            {
                // The connection is closed in finally whether the read succeeded or not, and only
                // if it is not already closed.
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();    
                }
            }
            databaseVersion = ConvertToVersion(fileMajorVersion, fileMinorVersion, filebuildNumber, filePreReleaseNumber);
            
        }

        /*********************************************************************/
        private void LoadFileNumber()
        {
            // An exact file name is searched in the working directory, so a missing snap.ver gives
            // zero matches and throws.
            string[] names;
            string dir = Directory.GetCurrentDirectory();

            if (upgradeRpt)
            {
                names = Directory.GetFiles(dir, "snap.ver");
            }
            else
            {
                names = Directory.GetFiles(dir, "snap.ver");
            }
            if (names.Length != 1)
                throw new Exception("Invalid files found in the program directory.");

            string[] parsedLine;

            StreamReader fileIn = new StreamReader(names[0]);
            string line = fileIn.ReadLine();
            // By the readers below, snap.ver holds one version per line: main, reports, users,
            // rules, defaults; the reports upgrade skips the first line.
            if (upgradeRpt)
                line = fileIn.ReadLine();
            // "5_2_10_3" splits into "5", "2", "10", "3" and gives fileVersion 52103; fewer than
            // four parts throws IndexOutOfRangeException, and a file with too few lines gives a
            // null line that throws here.
            parsedLine = line.Split('_');
            majorVersion = parsedLine[0];
            minorVersion = parsedLine[1];
            buildNumber = parsedLine[2];
            preReleaseNumber = parsedLine[3];
            fileVersion = ConvertToVersion(majorVersion, minorVersion, buildNumber, preReleaseNumber);
        }

        /*********************************************************************/
        private void LoadReportFileNumber()
        {
            // Skips the first line and parses the second, the reports version.
            string[] names;
            string dir = Directory.GetCurrentDirectory();
            names = Directory.GetFiles(dir, "snap.ver");
            
            if (names.Length != 1)
                throw new Exception("Invalid files found in the program directory.");

            string[] parsedLine;

            StreamReader fileIn = new StreamReader(names[0]);
            string dummy = fileIn.ReadLine();
            string line = fileIn.ReadLine();
            
            parsedLine = line.Split('_');
            majorVersion = parsedLine[0];
            minorVersion = parsedLine[1];
            buildNumber = parsedLine[2];
            preReleaseNumber = parsedLine[3];
            fileVersion = ConvertToVersion(majorVersion, minorVersion, buildNumber, preReleaseNumber);
        }

        /*********************************************************************/
        private void LoadUserFileNumber()
        {
            // Skips two lines and parses the third, the users version.
            string[] names;
            string dir = Directory.GetCurrentDirectory();
            names = Directory.GetFiles(dir, "snap.ver");

            if (names.Length != 1)
                throw new Exception("Invalid files found in the program directory.");

            string[] parsedLine;

            StreamReader fileIn = new StreamReader(names[0]);
            string dummy = fileIn.ReadLine();
            dummy = fileIn.ReadLine();
            string line = fileIn.ReadLine();

            parsedLine = line.Split('_');
            majorVersion = parsedLine[0];
            minorVersion = parsedLine[1];
            buildNumber = parsedLine[2];
            preReleaseNumber = parsedLine[3];
            fileVersion = ConvertToVersion(majorVersion, minorVersion, buildNumber, preReleaseNumber);
        }

        /*********************************************************************/
        private void LoadRulesFileNumber()
        {
            // Skips three lines and parses the fourth, the rules version.
            string[] names;
            string dir = Directory.GetCurrentDirectory();
            names = Directory.GetFiles(dir, "snap.ver");

            if (names.Length != 1)
                throw new Exception("Invalid files found in the program directory.");

            string[] parsedLine;

            StreamReader fileIn = new StreamReader(names[0]);
            string dummy = fileIn.ReadLine();
            dummy = fileIn.ReadLine();
            dummy = fileIn.ReadLine();
            string line = fileIn.ReadLine();

            parsedLine = line.Split('_');
            majorVersion = parsedLine[0];
            minorVersion = parsedLine[1];
            buildNumber = parsedLine[2];
            preReleaseNumber = parsedLine[3];
            fileVersion = ConvertToVersion(majorVersion, minorVersion, buildNumber, preReleaseNumber);
        }

        /*********************************************************************/
        private void LoadDefaultsFileNumber()
        {
            // Skips four lines and parses the fifth, the defaults version.
            string[] names;
            string dir = Directory.GetCurrentDirectory();
            names = Directory.GetFiles(dir, "snap.ver");


            if (names.Length != 1)
                throw new Exception("Invalid files found in the program directory.");

            string[] parsedLine;

            StreamReader fileIn = new StreamReader(names[0]);
            string dummy = fileIn.ReadLine();
            dummy = fileIn.ReadLine();
            dummy = fileIn.ReadLine();
            dummy = fileIn.ReadLine();
            string line = fileIn.ReadLine();
            
            parsedLine = line.Split('_');
            majorVersion = parsedLine[0];
            minorVersion = parsedLine[1];
            buildNumber = parsedLine[2];
            preReleaseNumber = parsedLine[3];
            fileVersion = ConvertToVersion(majorVersion, minorVersion, buildNumber, preReleaseNumber);
        }

        /// <summary>
        /// Joins the four trimmed parts as text and parses the result as one integer, so "5", "2",
        /// "10", "3" becomes 52103; a null part throws on Trim, and non-digits or a joined value
        /// beyond int range, such as 2147483648, make TryParse fail and throw.
        /// </summary>
        private int ConvertToVersion(string maj, string min, string spec, string bldNum)
        {
            int version = 0;
            if (!Int32.TryParse(maj.Trim() + min.Trim() + spec.Trim() + bldNum.Trim(), out version))
            {
                throw new Exception("Invalid values input to be converted to a database version number.");
            }
            return version;
        }
    }
}
