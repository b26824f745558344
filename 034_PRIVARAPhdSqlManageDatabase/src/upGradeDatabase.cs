/*
 * Upgrades a database and four support databases by running zipped sets of SQL scripts against
 * each one. Each zip is named for a from-version and a to-version. A caller constructs the object,
 * then calls canMainDatabaseUpgrade, which checks compatibility and backup permission and then
 * runs setup. Setup gathers the zips from the current directory and prepares a work folder under
 * local application data; upgradeMainDatabase refuses to run until that setup has passed. For each
 * selected zip, processUpgrades unpacks it into the work folder, reads both versions from its
 * name, takes one backup before the first step unless skipping is requested, and runs four scripts
 * per database between the SmoServer wrapper's begin and end transaction calls. After a database's
 * scripts succeed, a MERGE writes the zip's target version into that database's version table; the
 * work folder, the sorted upgradeFileList and upgradeIndex carry state between these steps.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Framework.Dal;
using SmoServer = PRIVARA.PhdSql.SmoAccess.PhdSmoServer;
using PhdDAL = PRIVARA.PhdSql.CreateDal.phdSqlDalCl;
using PRIVARA.PhdSql.ManageDatabase.BkupRestore;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.Common.Zip;
using PRIVARA.PhdSql.Tables.Base;
using System.Diagnostics;
using PRIVARA.Resources.Properties;

namespace PRIVARA.PhdSql.ManageDatabase
{
    public class upGradeDatabase
    {
        /// <summary>
        /// Positions in the array Directory.GetFiles returns for one database's script pattern.
        /// processDbScripts runs the file at position 2 first, then 3, then 0, then 1. A database
        /// therefore needs at least four matching files, and any file beyond the fourth is not run.
        /// </summary>
        private static int preIndex = 2;
        private static int schemaIndex = 3;
        private static int dataIndex = 0;
        private static int postIndex = 1;

        /// <summary>
        /// Collects exception messages, the outer one first and then each inner one, when a
        /// database's scripts throw; exposed through ErrorList. It is created by the
        /// single-argument constructor.
        /// </summary>
        private List<string> errorList;

        /// <summary>
        /// Gate between the check step and the upgrade step: cleared at construction and at the
        /// start of canMainDatabaseUpgrade, set only when setup finishes every step, and tested by
        /// upgradeMainDatabase.
        /// </summary>
        private bool setUpPassed = false;

        /// <summary>
        /// When true, PhdRules is passed over both in the backup loop and in the support script
        /// loop.
        /// </summary>
        private bool rulesDropped = false;

        /// <summary>
        /// Holds the result of the last backup permission query made by checkBackupPermissions or
        /// checkUpgradePermissions.
        /// </summary>
        private bool backupPermission = false;
        
        private const string defaultZipName = "upgradescripts.zip";
        /// <summary>
        /// Appended to the local application data folder by setWorkPath, so it must start with a
        /// backslash to form a valid path.
        /// </summary>
        private const string workLocation = "\\Phd\\upgradeScripts";
        private bool mainOnly;   // if true just upgrade phd
        private bool skipBackup; // if it must, upgrade with no backups even phd
        /// <summary>
        /// Support databases in the order they are backed up and upgraded, filled by
        /// buildDatabaseList.
        /// </summary>
        private List<supportDbInformation> supportDbNames;

        /// <summary>
        /// Full path file name to the upgrade files, may be more than one.
        /// </summary>
        protected string[] upgradeFiles = null;
       
        /// <summary>
        /// 
        /// </summary>
        private List<upgradeVerNumber> upgradeFileList = null;
        /// <summary>
        /// 
        /// </summary>
        protected PhdSqlConnStrCl connStr;

        /// <summary>
        /// 
        /// </summary>
        protected string workPath;

        private string actualDatabaseName;

        private string databaseVersion;

        private string endVersion;

        /// <summary>
        /// The starting pd.com version that matches this database version. It is the start version.
        /// </summary>
        private upgradeVerNumber dbStartVersion;

        /// <summary>
        /// 
        /// </summary>
        private int upgradeIndex = 0;

        /// <summary>
        /// 
        /// </summary>
        public PhdVersionClass versions = null;

        /// <summary>
        /// upgrade downgrade versions
        /// </summary>
        public string versionUpdates = @"merge #tableName# as target using
     (select @majVer, @minVer, @buildNumber, @PreReleaseNumber) as 
     source(majVer, minVer, buildNumber, PreReleaseNumber) on 
       target.MajorVer is not null 
     when matched then 
       update set 
         target.MajorVer = source.majVer,
         target.MinorVer = source.minVer,
     	   target.BuildNumber = source.buildNumber,
         target.PreReleaseNumber = source.PreReleaseNumber
     when not matched then 
       insert(majorVer, minorVer, buildNumber, PreReleaseNumber)  
       values(source.majVer, source.minVer, source.buildNumber, source.PreReleaseNumber); ";

        public List<string> ErrorList { get { return errorList; } }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="connStr"></param>
        /// <param name="endVer"></param>
        public upGradeDatabase(PhdSqlConnStrCl connStr, string dbVersion, string endVer = "")
        {
            // Copies the connection settings into a new object so later changes to the caller's
            // instance do not reach this upgrade; the user name and password are copied only for
            // SQL authentication.
            this.connStr                      = new PhdSqlConnStrCl();
            this.connStr.SrvLabel             = connStr.SrvLabel;
            this.connStr.DataBaseLabel        = connStr.DataBaseLabel;
            actualDatabaseName                = connStr.DataBaseLabel;
            this.connStr.IntegratedSecurity   = connStr.IntegratedSecurity;
            if (!connStr.IntegratedSecurity)
            {
                this.connStr.UserName = connStr.UserName;
                this.connStr.PassW    = connStr.PassW;
            }

            databaseVersion                   = dbVersion;
            endVersion                        = endVer;
            // The start version is parsed only when an end version is given. The dotted label
            // becomes underscore form for fillDbVersionStruc, so "3.1.20" becomes "3_1_20" and
            // then major 3, minor 1, build 20. fillUpgradeList later searches the sorted list for
            // this value.
            if (endVer != "")
            {
                dbStartVersion = fillDbVersionStruc(dbVersion.Replace('.', '_'));
            }
            // This constructor fixes the work path and the support database list up front, before
            // any setup runs.
            setWorkPath();
            buildDatabaseList();
            setUpPassed = false;
        }

        public upGradeDatabase(PhdSqlConnStrCl connStr)
        {
            // Same copy of connection settings as the other constructor; workPath is filled later
            // by makeWorkPath and the support list by setup, since neither is set here.
            this.connStr                      = new PhdSqlConnStrCl();
            this.connStr.SrvLabel             = connStr.SrvLabel;
            this.connStr.DataBaseLabel        = connStr.DataBaseLabel;
            actualDatabaseName                = connStr.DataBaseLabel;
            this.connStr.IntegratedSecurity   = connStr.IntegratedSecurity;
            if (!connStr.IntegratedSecurity)
            {
                this.connStr.UserName = connStr.UserName;
                this.connStr.PassW    = connStr.PassW;
            }
            errorList = new List<string>();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="startVersion"></param>
        /// <param name="skipBackup"></param>
        /// <returns></returns>
        public DatabaseUpgradeEnum canMainDatabaseUpgrade(PhdVersionStruc startVersion = null, bool skipBackup = false)
        {
            // Readiness check that must run before upgradeMainDatabase. It marks the run as
            // main-database-only, settles the backup choice, checks compatibility and backup
            // permission, and on success runs setup, which is what sets setUpPassed.
            DatabaseUpgradeEnum returnValue = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;

            PHDRegistryCurrentUser reg = new PHDRegistryCurrentUser(Phd_WinEnum.RunTIme);
            int regBackVal = 0;
            mainOnly = true;
            if (reg.openKey(Phd_WinEnum.RunTIme))
            {
                // A registry value of 1 under SkipBackup turns backups off even when the caller
                // asked for them; any other value, or a key that cannot be opened, leaves the
                // argument as given.
                regBackVal = reg.GetValue("SkipBackup", 0);
            }
            if (regBackVal == 1)
            {
                skipBackup = true;
            }
            this.skipBackup = skipBackup;
            
            Trace.WriteLine("Phdwin, Begin can main upgrade.");
            // Cleared first so a previous successful setup cannot carry over into this check.
            setUpPassed = false;
            if (otherUserLoggedIn(""))
            {
                returnValue = DatabaseUpgradeEnum.OtherUserLoggedIn;
            }

            compatabilityMode compTest = new compatabilityMode(connStr);
            returnValue = compTest.checkCompatability();
            Trace.WriteLine("Phdwin, After user check, Result " + returnValue.ToString());
            // Setup runs only when the compatibility check returns success; each failure keeps its
            // own enum value for the caller.
            if (returnValue == DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
            {
                if(!checkBackupPermissions())
                {
                    returnValue = DatabaseUpgradeEnum.NoBackupPermission;
                    Trace.WriteLine("Phdwin, User does not have back up permission.");
                }
                else
                {
                    returnValue = setup(startVersion);
                }
            }
            if (returnValue == DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
            {
                Trace.WriteLine("Phdwin, End can main upgrade, passed.");
            }
            else
            {
                Trace.WriteLine("Phdwin, End can main upgrade, failed.");
            }
            return returnValue;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dbuc"></param>
        /// <returns></returns>
        public DatabaseUpgradeEnum upgradeMainDatabase(bool processAllDatabases = false)
        {
            Trace.WriteLine("Phdwin, Begin upgrade main.");
            // Refuses to run until canMainDatabaseUpgrade has completed setup in this object,
            // because the upgrade list, the work folder and the support list all come from that
            // setup.
            if (!setUpPassed)
            {
                return DatabaseUpgradeEnum.SetupNotCalled;
            }
            DatabaseUpgradeEnum result = processUpgrades(processAllDatabases);
            if (result == DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
            {
                // Runs only after every step has succeeded; its boolean result does not change the
                // value returned.
                setEclStatus();
                Trace.WriteLine("Phdwin, upgrade main passed.");
                return result;
            }
            Trace.WriteLine("Phdwin, upgrade main failed.");
            return result;
        }

        /// <summary>
        /// 
        /// </summary>
        protected bool setEclStatus()
        {
            // Runs the stored procedure cases.unResolveAll through a data access object registered
            // under the name "tempDb"; returns false and writes a trace line if opening or
            // executing throws.
            bool retVal = true;
            IPhdAdo phdTempDal = PhdDAL.CreatePhdSqlDal("tempDb", connStr);
            phdTempDal.clearParameters();
            phdTempDal.CmdType = System.Data.CommandType.StoredProcedure;
            phdTempDal.CmdText = ("cases.unResolveAll");
            try
            {
                phdTempDal.openConnection();
                phdTempDal.ExecuteNonQuery();
            }
            catch (Exception)
            {
                retVal = false;
                Trace.WriteLine("Phdwin, Set Ecl failed.");
            }
            finally
            {
                // Closing and destroying in finally releases the "tempDb" instance on both the
                // success and the failure path.
                phdTempDal.closeConnection();
                PhdDAL.DestroyPhdSqlDal("tempDb");
            }
            return retVal;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private bool checkUpgradePermissions()
        {
            // Requires alter permission first. The backup permission is queried, and stored in
            // backupPermission, only when alter permission holds, and the method returns true only
            // if both do.
            bool result = true;
            DbPermissions dblPerm = new DbPermissions(connStr.SrvLabel, connStr.DataBaseLabel, "rollForward");
            result = dblPerm.AlterDbPermissions();
            if (result == true)
            {
                backupPermission = dblPerm.HasBackupDbPermission();
                result = backupPermission;
            }
            // The name handed to DbPermissions is the one destroyed here once the checks are done.
            PhdDAL.DestroyPhdSqlDal("rollForward");
            return result;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool checkBackupPermissions()
        {
            bool result = true;
            DbPermissions dblPerm = new DbPermissions(connStr.SrvLabel, connStr.DataBaseLabel, "rollForward");
            // Stores the backup permission result in backupPermission for later use.
            backupPermission = dblPerm.HasBackupDbPermission();
            PhdDAL.DestroyPhdSqlDal("rollForward");
            return result;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public bool otherUserLoggedIn(string dbName)
        {
            IPhdAdo adoDal = PhdDAL.CreatePhdSqlDal(this.connStr);
            // Returns true when LoggedInUser reports that any user is logged in.
            LoggedInUser loggedInUser = new LoggedInUser();
            return loggedInUser.AnyUserLoggedIn();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private DatabaseUpgradeEnum setup(PhdVersionStruc startVersion)
        {
            // Steps run in order and stop at the first failure, which leaves setUpPassed false. It
            // confirms the related databases, gathers the upgrade zips, makes sure the work folder
            // exists, and then builds the support list if the constructor did not.
            DatabaseUpgradeEnum returnValue = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;
            
            returnValue = checkForOtherDbs();
            if (returnValue != DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
            {
                return returnValue;
            }

            returnValue = loadZipFiles(startVersion);
            if (returnValue != DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
            {
                return returnValue;
            }

            returnValue = makeWorkPath();
            if (returnValue != DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
            {
                return returnValue;
            }

            if (supportDbNames == null || supportDbNames.Count <= 0)
            {
                buildDatabaseList();
            }

            Trace.WriteLine("Phdwin, End set up result " + returnValue.ToString());
            // Reached only when every step returned success, which is what upgradeMainDatabase
            // checks.
            setUpPassed = true;
            return returnValue;
        }


        /// <summary>
        /// Process all upgrade files file by file.
        /// </summary>
        /// <returns></returns>
        private DatabaseUpgradeEnum processUpgrades(bool processAllDatabases = false)
        {
            // Walks the upgrade list from upgradeIndex to the end; with three files and
            // upgradeIndex 1, files 1 and 2 are run. Each pass reloads the work folder with one
            // zip, so the version lookups that follow read that zip's name.
            DatabaseUpgradeEnum returnValue = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;
            upgradeVerNumber startVerNumber, endVerNumber;
            bool backupDone = false;

            // versions must be filled before the loop because updateVersionNumber reads its
            // pre-release number for every version table it writes.
            if (versions == null)
            {
                versions = new PhdVersionClass(connStr);
            }
            versions.CompareVersion(false);
            Trace.WriteLine("Phdwin, before process loop, processUpgrades.");
            Trace.WriteLine("");
            Trace.WriteLine("Phdwin, processUpgrades server and database " + connStr.SrvLabel.Trim() + " " + connStr.DataBaseLabel.Trim());
            for (int i = upgradeIndex; i < upgradeFileList.Count ; i++)
            {
                Trace.WriteLine("Phdwin, process upgrade script Index value " + i.ToString());
                Trace.WriteLine("");
                Trace.WriteLine("Phdwin, process upgrade script " + upgradeFileList[i].filePath.Trim());
                Trace.WriteLine("");

                // Must come before the version lookups, because both read the single zip copied
                // into the work folder here.
                unzipScriptFiles(i);
                startVerNumber = findStartingVersionNumber();
                Trace.WriteLine("Phdwin, starting version number  " + startVerNumber.majVer.ToString() + "." + startVerNumber.minVer.ToString() + "." + startVerNumber.bldNumber.ToString() );
                endVerNumber = findNextVersionNumber();
                Trace.WriteLine("Phdwin, ending version number  " + endVerNumber.majVer.ToString() + "." + endVerNumber.minVer.ToString() + "." + endVerNumber.bldNumber.ToString());
                // The backup is taken once, before the first step, and is named with that step's
                // from and to versions; later steps run with no new backup. When backups are
                // skipped, returnValue stays at success and the scripts run without any backup.
                if (!skipBackup)
                {
                    if (!backupDone)
                    {
                        returnValue = runBackup(upgradeFileList[i].filePath, startVerNumber, endVerNumber);
                        backupDone = true;
                    }
                }
                // Any earlier failure, from the backup or from a step's scripts, leaves
                // returnValue unsuccessful and no new backup is tried. Every later step is then
                // skipped and that failure is returned.
                if (returnValue == DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
                {
                    Trace.WriteLine("Phdwin, back up passed");
                    backupDone = true;
                    returnValue = runScripts(startVerNumber, processAllDatabases);
                }
                else
                {
                    Trace.WriteLine("Phdwin, first back up failed");                      
                }                
            }
            Trace.WriteLine("Phdwin, End processUpgrades. return value " + returnValue.ToString());
            return returnValue;
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="startVerNumber"></param>
        /// <param name="processAllDatabases"></param>
        /// <returns></returns>
        private DatabaseUpgradeEnum runScripts(upgradeVerNumber startVerNumber, bool processAllDatabases)
        {
            // When the run is not main-only, or all databases are requested, the support databases
            // are upgraded first, and the main database's scripts run only after they report
            // success. A main-only run upgrades just the main database.
            DatabaseUpgradeEnum retCode = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;
            if (!mainOnly || processAllDatabases)
            {
                // process the support dbs scripts.
                // ok with some older versions that the support dbs do not have all files in them, backups, to be
                // done in all databases must be done before running this.
                retCode = processAllScripts(startVerNumber);
                // process the main db scripts.
                // not ok with some older versions that the support dbs do not have all files in them
                if (retCode == DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
                {
                    // PhdMain is the name createSmo maps to the constructor's own connection, so
                    // these scripts run against the database the caller supplied, whatever its
                    // real name.
                    retCode = processDbScripts("PhdMain*.sql", "dbo.phdVersion", "PhdMain");
                }
            }
            else if (mainOnly)
            {
                Trace.WriteLine("Phdwin, before processDbScript.");
                // process the main db scripts.
                // not ok with some older versions that the support dbs do not have all files in them
                retCode = processDbScripts("PhdMain*.sql", "dbo.phdVersion", "PhdMain");
                Trace.WriteLine("Phdwin, after processDbScript, return value " + retCode.ToString());
            }
            return retCode;
        }
        
        /// <summary>
        /// 
        /// </summary>
        /// <param name="startVerNumber"></param>
        /// <returns></returns>
        private DatabaseUpgradeEnum processAllScripts(upgradeVerNumber startVerNumber)
        {
            // Runs each support database's script set in the order of supportDbNames, using that
            // entry's file pattern, version table and database name.
            DatabaseUpgradeEnum returnValue = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;
            for (int i=0; i<supportDbNames.Count; i++)
            {
                // some old upgrades do not run users scripts.
                // can not upgrade rules if rules rules were dropped, because main needs them.
                if (rulesDropped && supportDbNames[i].dbName == "PhdRules")
                { 
                    continue; 
                }
                returnValue = processDbScripts(supportDbNames[i].scriptName, supportDbNames[i].vesionTableName, supportDbNames[i].dbName); 
            }

            return returnValue;
        }

        /// <summary>
        /// Updates version table only if all ok !!!!!!!!
        /// </summary>
        /// <param name="dbLabel"></param>
        /// <param name="versionTableName"></param>
        /// <param name="dbName"></param>
        /// <returns></returns>
        private DatabaseUpgradeEnum processDbScripts(string dbLabel, string versionTableName, string dbName)
        {
            DatabaseUpgradeEnum returnValue = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;
            List<string> filesInOrder;
            int retCode = 0;

            // The pattern is matched only in the work folder, so only scripts from the zip
            // currently unpacked there are found; for PhdUsers the pattern is "PhdUsers*.sql".
            string[] dbScripts = Directory.GetFiles(workPath, dbLabel);
            // With fewer than four matching files the set cannot be ordered, so the database is
            // reported as having no SQL files without connecting to it.
            if (dbScripts.Length < 4)
            {                
                return DatabaseUpgradeEnum.NoSqlFilesFound;
            }


            // Builds the run order from the fixed positions: by field name, pre, schema, data,
            // then post.
            filesInOrder    = new List<string>();
            filesInOrder.Add(dbScripts[preIndex]);
            filesInOrder.Add(dbScripts[schemaIndex]);
            filesInOrder.Add(dbScripts[dataIndex]);
            filesInOrder.Add(dbScripts[postIndex]);

            Trace.WriteLine("Phdwin, before call the SMO");
            try
            {
                retCode = callTheSmo(filesInOrder, versionTableName, dbName);  // makes the version update.
            }
            catch (Exception smoError)
            {
                errorList.Add(smoError.Message);
                Exception innerError;
                // Walks the inner exception chain so every nested message, such as a SQL error
                // under a wrapper exception, reaches errorList.
                for (innerError = smoError.InnerException; innerError != null; innerError = innerError.InnerException)
                {
                    errorList.Add(innerError.Message);
                }
                // Marks the database as failed so the switch below picks its failure code.
                retCode = 1;
            }
            finally
            {
                Trace.WriteLine("Phdwin, after call the SMO " + returnValue.ToString());
            }
            if (retCode != 0)
            {
                // Failure codes are chosen by database name. A name not listed here keeps the
                // success value even with a nonzero retCode, so each support database needs a case
                // here.
                switch (dbName)
                {
                    case "PhdUsers":
                        returnValue = DatabaseUpgradeEnum.UsersUpgradefailed;
                        break;
                    case "PhdRules":
                        returnValue = DatabaseUpgradeEnum.RulesUpgradefailed;
                        break;
                    case "PhdDefaults":
                        returnValue = DatabaseUpgradeEnum.DefaultssUpgradefailed;
                        break;
                    case "PhdReports":
                        returnValue = DatabaseUpgradeEnum.ReportsUpgradefailed;
                        break;
                    case "PhdMain":
                        returnValue = DatabaseUpgradeEnum.DatabaseUpgradeFailed;
                        break;
                    default:
                        break;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        protected SmoServer createSmo(string dbName)
        {   
            // The main database uses the caller's connection, so its real name may differ from
            // "PhdMain"; every other name gets a connection that targets that database on the same
            // server.
            SmoServer result;
            if (dbName == "PhdMain" )
            {
                result = new SmoServer(connStr);
            }
            else
            {
                result = new SmoServer(makeSmoConnStr(dbName));
            }
            return result;
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="filesInOrder"></param>
        /// <param name="tableName"></param>
        /// <param name="dbName"></param>
        private int callTheSmo(List<string> filesInOrder, string tableName, string dbName)
        {
            // Connects, opens a transaction and runs the four files in order. Only when the server
            // object reports no transaction error does it write the new version, and that write
            // happens before endTransaction, inside the same begin and end calls as the scripts.
            SmoServer smoServer;
            int retCode = 0;

            smoServer = createSmo(dbName);
            try
            {
                smoServer.Connect();
                smoServer.beginTransaction();
                Trace.WriteLine("Phdwin, Connect and transaction started");
                    retCode =  smoServer.ExecuteFiles(filesInOrder);
                    if (!smoServer.transactionError)
                    {
                        // The version table name is lower-cased before it goes into the MERGE
                        // text; a nonzero return from the update becomes the method's result.
                        retCode = updateVersionNumber(smoServer, tableName.ToLower());
                    }
            }
            catch (Exception ex)
            {
                // Setting the flag before the finally block runs lets endTransaction see that the
                // run failed. The exception then goes on to processDbScripts, which records its
                // messages.
                smoServer.transactionError = true;
                retCode = 1;
                throw ex;
            }
            finally
            {
                // Runs on both paths, so the transaction is ended and the connection closed even
                // when a script throws.
                smoServer.endTransaction();              
                smoServer.Disconnect();
                smoServer = null; 
            }
            Trace.WriteLine("Phdwin, disconnect and transaction ended");
            return retCode;
        }

        /// <summary>
        /// Builds a connection to a named support database on the caller's server with the same
        /// authentication, copying the user name and password only for SQL authentication.
        /// </summary>
        private PhdSqlConnStrCl makeSmoConnStr(string dbName)
        {
            PhdSqlConnStrCl mySmoConnStr = new PhdSqlConnStrCl();

            mySmoConnStr.SrvLabel           = connStr.SrvLabel;
            mySmoConnStr.DataBaseLabel      = dbName;  // has to match the version table.
            mySmoConnStr.IntegratedSecurity = connStr.IntegratedSecurity;
            if (!connStr.IntegratedSecurity)
            {
                mySmoConnStr.UserName = connStr.UserName;
                mySmoConnStr.PassW    = connStr.PassW;
            }
            return mySmoConnStr;
        }

        /// <summary>
        /// Version number update
        /// </summary>
        /// <param name="smoServer"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private int updateVersionNumber(SmoServer smo, string tableName)
        {
            // Fills the MERGE text by plain string replacement, so the numbers appear as literals
            // in the SQL. For table "dbo.phdversion" and a zip ending at 3_2_5, the source row
            // becomes select 3, 2, 5 and the pre-release value. The MERGE updates every row whose
            // MajorVer is not null, and inserts one row when there is none.
            string localStr;
            // Reads the target version from the zip still sitting in the work folder, so this must
            // run before the next unzip clears it.
            upgradeVerNumber endVerNumber = findNextVersionNumber();

            localStr = versionUpdates.Replace("#tableName#", tableName);
            localStr = localStr.Replace("@majVer", endVerNumber.majVer.ToString());
            localStr = localStr.Replace("@minVer", endVerNumber.minVer.ToString());
            localStr = localStr.Replace("@buildNumber", endVerNumber.bldNumber.ToString());
            // Uses the first entry of versions.CodeList, which processUpgrades prepares before any
            // scripts run; the text is inserted as it stands.
            localStr = localStr.Replace("@PreReleaseNumber", versions.CodeList[0].PreRelaseNumber);

            return smo.ExecuteCommand(localStr);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private upgradeVerNumber findNextVersionNumber()
        {
            // Takes the text after "_To_" in the work folder's zip name. For
            // "3_1_20_To_3_2_5_upgradescripts" that is "3_2_5_upgradescripts", and
            // fillDbVersionStruc reads only its first three parts, giving 3, 2, 5.
            int versionStart;
            string strBuf;

            // Only the first zip found is read, so the work folder should hold exactly one zip;
            // unzipScriptFiles arranges this by clearing the folder first.
            string[] zipFiles = Directory.GetFiles(workPath, "*.zip");
            // curFileName should have just the one zip file
       
            zipFiles[0] = Path.GetFileNameWithoutExtension(zipFiles[0]);
            versionStart = zipFiles[0].IndexOf("_To_");
            strBuf = zipFiles[0].Substring(versionStart + 4);
            return fillDbVersionStruc(strBuf);
        }


        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private upgradeVerNumber findStartingVersionNumber()
        {
            // Takes the text before "_To_"; for "3_1_20_To_3_2_5_upgradescripts" that is "3_1_20",
            // giving 3, 1, 20.
            int versionStart;
            string strBuf;

            string[] zipFiles = Directory.GetFiles(workPath, "*.zip");
            // curFileName should have just the one zip file

            zipFiles[0] = Path.GetFileNameWithoutExtension(zipFiles[0]);
            versionStart = zipFiles[0].IndexOf("_To_");
            strBuf = zipFiles[0].Substring(0, versionStart);
            return fillDbVersionStruc(strBuf);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        private int unzipScriptFiles(int ndx)
        {
            // Empties the work folder, copies the upgrade zip at position ndx of upgradeFileList
            // into it, and unpacks it in place, which leaves the zip beside its scripts for the
            // version lookups. Returns 1 when the copy throws, the unzip throws or the folder is
            // empty afterwards, and 0 otherwise.
            int result = 0;
            
            Trace.WriteLine("Phdwin, begin Unzip");
            PhdZipFiles zip = new PhdZipFiles();
            // Clearing first keeps scripts and zips from an earlier step out of the file patterns
            // used later. It also lets File.Copy succeed, since that overload will not overwrite
            // an existing file.
            cleanWorkDir(workPath);
            try
            {
                    // the curFile is the current upgrade file.
                    Trace.WriteLine("Phdwin, File copy from " + upgradeFileList[ndx].filePath);
                    Trace.WriteLine("Phdwin, File copy to " + workPath + "\\" + Path.GetFileName(upgradeFileList[ndx].filePath));
                    Trace.Write("");
                    File.Copy(upgradeFileList[ndx].filePath, workPath + "\\" + Path.GetFileName(upgradeFileList[ndx].filePath));
                    
            }
            catch (Exception copyFileException)
            {
                Trace.WriteLine("Phdwin, copy file failed, in unzip, System error message -> " + copyFileException.Message);
                result = 1;
            }
            try
            {
                Trace.WriteLine("Phdwin, begin Unzip directory");
                // Unpacks into the same folder the zip was copied to.
                zip.UnZipDirectory(workPath, workPath, "");
                Trace.WriteLine("Phdwin, after Unzip directory");
                // The copied zip itself is counted here, so this count is zero only when the copy
                // also failed.
                if (Directory.GetFiles(workPath, "*.*").Length == 0)
                {
                    Trace.WriteLine("Phdwin, files not found after unzip");
                    result = 1;
                }
            }
            catch (Exception zipError)
            {
                Trace.WriteLine("Phdwin, unzip failed system error -> " + zipError.Message);
                result = 1;
            }
            
            Trace.WriteLine("Phdwin, end Unzip, return value " + result.ToString());
            return result;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public DatabaseUpgradeEnum loadZipFiles(PhdVersionStruc startVersion)
        {
            // With a start version, only zips in the current directory whose name ends in
            // To_<major>_<minor>_<build>_upgradescripts.zip are taken, and the first match becomes
            // the single step, with upgradeIndex 0. Without one, every zip ending in
            // upgradescripts.zip is gathered, and fillUpgradeList filters, sorts and positions
            // them.
            DatabaseUpgradeEnum retCode = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;

            if (startVersion != null)
            {
                // For major 3, minor 2, build 5 the pattern is *To_3_2_5_upgradescripts.zip, so
                // the given version is matched against the target part of the name.
                upgradeFiles = Directory.GetFiles(Environment.CurrentDirectory, "*To_" + startVersion.MajorVer + "_" + startVersion.MinorVer + "_" + startVersion.BuildNumber + "_upgradescripts.zip");
                upgradeIndex = 0;
                // The list is created only once and entries are appended, so a second call adds to
                // what is already there.
                if (upgradeFileList == null)
                {
                    upgradeFileList = new List<upgradeVerNumber>();
                }
                
                upgradeVerNumber dbVersion;
                string buildNumberAsString;
                string tempBuf = Path.GetFileName(upgradeFiles[0]);
                int underScore = tempBuf.IndexOf("_To_");
                // The entry's version is the from part of the name, the text before "_To_".
                buildNumberAsString = tempBuf.Substring(0, underScore);
                dbVersion = fillDbVersionStruc(buildNumberAsString);  // make a method to convert a version to a version number.
                dbVersion.filePath = upgradeFiles[0];
                upgradeFileList.Add(dbVersion);
            }
            else
            {
                upgradeFiles = Directory.GetFiles(Environment.CurrentDirectory, "*upgradescripts.zip");
                // Finding no zips at all stops setup with MissingFiles before any folder or list
                // work.
                if (upgradeFiles.Length == 0)
                {
                    retCode = DatabaseUpgradeEnum.MissingFiles;
                    return retCode;
                }
                retCode = fillUpgradeList();
            }
            return retCode;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected DatabaseUpgradeEnum makeWorkPath()
        {
            // Sets the path if the single-argument constructor left it empty. An existing folder
            // counts as success, and a failed create returns CreateWorkDirFailed.
            DatabaseUpgradeEnum retCode = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;
            if (workPath == null)
            {
                setWorkPath();
            }
            if (Directory.Exists(workPath))
            {
                return retCode;
            }
            try
            {
                Directory.CreateDirectory(workPath);
            }
            catch (Exception)
            {
                retCode = DatabaseUpgradeEnum.CreateWorkDirFailed;
            }
            return retCode;
        }
        
        /// <summary>
        /// Sets the work path under the user's local application data folder.
        /// </summary>
        protected void setWorkPath()
        {
            workPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
                       upGradeDatabase.workLocation;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="FolderName"></param>
        protected void cleanWorkDir(string FolderName)
        {
            // Deletes every file, then recurses into each subfolder before deleting it, because
            // DirectoryInfo.Delete without the recursive flag fails on a folder that still has
            // contents. The top folder itself is kept.
            DirectoryInfo diFolder = new DirectoryInfo(FolderName);
            foreach (FileInfo fiFile in diFolder.GetFiles())
            {
                // Resets the attributes so that read-only files, which FileInfo.Delete refuses,
                // can be removed.
                fiFile.Attributes = FileAttributes.Normal;
                fiFile.Delete();
            }
            //now find all the subfolders and delete files in them and the
            //nested subfolders
            foreach (DirectoryInfo diSubFolder in diFolder.GetDirectories())
            {
                cleanWorkDir(diSubFolder.FullName);
                diSubFolder.Delete();
            }
        }
        
        /// <summary>
        /// Fills the list, removes the files that have already been processed.
        /// </summary>
        /// <returns></returns>
        public DatabaseUpgradeEnum fillUpgradeList()
        {
            // Keeps only zips whose from version, turned into a number by buildNumToInt, is below
            // the number from the application's login build label. It then sorts the list and
            // finds where the database's start version sits; that position becomes upgradeIndex,
            // where processUpgrades begins.
            DatabaseUpgradeEnum retCode = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;
            upgradeVerNumber dbVersion;
            int pos;
            string buildNumberAsString = string.Empty;
            //need to parse as 1.00.1, need as a number in phdlib as 1001
            int bldNumber;
            string appBuildStr = UIResources.LoginBuildLabel;
            bldNumber = buildNumToInt(appBuildStr);
            if (upgradeFileList == null)
            {
                upgradeFileList = new List<upgradeVerNumber>();
            }
            for (int i = 0; i < upgradeFiles.Length; i++)
            {
                string tempBuf = Path.GetFileName(upgradeFiles[i]);
                pos = tempBuf.IndexOf("_To_");
                // The from version is the text before "_To_", for example "3_1_20" from
                // 3_1_20_To_3_2_5_upgradescripts.zip.
                buildNumberAsString = tempBuf.Substring(0, pos);
                if (processFile(buildNumberAsString, bldNumber))
                {
                    dbVersion = fillDbVersionStruc(buildNumberAsString);  // make a method to convert a version to a version number.
                    dbVersion.filePath = upgradeFiles[i];
                    upgradeFileList.Add(dbVersion);
                }
            }
            // Sort and BinarySearch both use upgradeVerNumber's own comparison, so the search is
            // valid only on the sorted list.
            upgradeFileList.Sort();
            // now get upgradeIndex for the place in the list that the database version is.
            upgradeIndex = upgradeFileList.BinarySearch(dbStartVersion);
            if (upgradeIndex < 0)
            { // error could not find the db version.
                return DatabaseUpgradeEnum.BackupListNoIndex;
            }
            return retCode;
        }


        /// <summary>
        /// changes a build label to a build number as int, i.e. 1.00.1 = 1001.
        /// </summary>
        /// <param name="bldNum"></param>
        /// <returns>int buildnumber as in 1.00.1 = 1001</returns>
        public int buildNumToInt(string bldNum)
        {
            // A dotted label loses its last part and its dots, so "2.05.17" becomes "2.05" and
            // then 205. A label with no dot has its underscores removed, so "3_1_20" becomes 3120.
            // Text that does not parse yields 0, because TryParse sets the result to 0 on failure.
            int result = 0;
            string bldLabel;
            
            int lastPeriod = bldNum.LastIndexOf(".");
            if (lastPeriod >= 0)
            {
                bldLabel = bldNum.Substring(0, lastPeriod);
                bldLabel = bldLabel.Replace(".", "");
            }
            else
            {
                bldLabel = bldNum.Replace("_", "");
            }
            Int32.TryParse(bldLabel, out result);
            return result;
        }

        /// <summary>
        /// Only process files that are less than the app build version. only used for the original load of the upgrade list.
        /// </summary>
        /// <param name="bldNum"></param>
        /// <param name="appBuildNumber"></param>
        /// <returns></returns>
        public bool processFile(string bldNum, int appBuildNumber)
        {
            bool result;

            // True only when the file's number is strictly below the application's; an equal
            // number is left out.
            if (buildNumToInt(bldNum) < appBuildNumber)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="numberLabel"></param>
        /// <returns></returns>
        private upgradeVerNumber fillDbVersionStruc(string numberStr)
        {
            // Splits on underscores and reads the first three parts as major, minor and build; any
            // later parts are ignored. Fewer than three parts throws IndexOutOfRangeException, and
            // a non-numeric part makes Convert.ToInt32 throw FormatException.
            upgradeVerNumber dbVersion = new upgradeVerNumber();
            string[] splitVersion = numberStr.Split('_');
            dbVersion.majVer = Convert.ToInt32(splitVersion[0]);
            dbVersion.minVer = Convert.ToInt32(splitVersion[1]);
            dbVersion.bldNumber = Convert.ToInt32(splitVersion[2]);
            return dbVersion;
        }

        /// <summary>
        /// if the db is instance, check for phd
        /// if the db is phd, check for instance
        /// </summary>
        /// <returns></returns>
        public DatabaseUpgradeEnum checkForOtherDbs()
        {
            // Builds the database manager with Windows or SQL credentials to match the connection,
            // then maps a false CheckForOthers to CheckForOthersFailed.
            DatabaseUpgradeEnum retCode = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;
            DatabaseManager dbm;
            if (this.connStr.IntegratedSecurity)
            {
                dbm = new DatabaseManager(connStr.SrvLabel, connStr.DataBaseLabel, false);
            }
            else
            {
                dbm = new DatabaseManager(connStr.SrvLabel, connStr.DataBaseLabel, connStr.UserName, connStr.PassW, false, false);
            }
            if (!dbm.CheckForOthers())
            {
                retCode = DatabaseUpgradeEnum.CheckForOthersFailed;
            }
            return retCode;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="curUpgradeFileIndex"></param>
        /// <param name="startVerNumber"></param>
        /// <param name="endVerNumber"></param>
        /// <returns></returns>
        private DatabaseUpgradeEnum runBackup(string filePath, upgradeVerNumber startVerNumber, upgradeVerNumber endVerNumber)
        {
            // A main-only run backs up just the caller's database. Otherwise every support
            // database is backed up first, stopping at the first failure, and the main database
            // after that; either failure gives BackupFailed.
            DatabaseUpgradeEnum retCode = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;
            if (mainOnly)
            {
                if (backupBefore(connStr, filePath, startVerNumber, endVerNumber) != 0)
                {
                    Trace.WriteLine("Phdwin, backup failed for " + connStr.SrvLabel.Trim() + " " + connStr.DataBaseLabel.Trim() + " " + filePath);
                    return DatabaseUpgradeEnum.BackupFailed;
                }
            }
            else
            {
                if (backupInstanceDatabases(connStr, filePath, startVerNumber, endVerNumber) != 0)
                {
                    return DatabaseUpgradeEnum.BackupFailed;
                }
                if (backupMainDatabase(connStr, filePath, startVerNumber, endVerNumber) != 0)
                {
                    retCode = DatabaseUpgradeEnum.BackupFailed;
                }
            }
            return retCode;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="curUpgradeFileIndex"></param>
        /// <param name="startVerNumber"></param>
        /// <param name="endVerNumber"></param>
        /// <returns></returns>
        public int backupMainDatabase(PhdSqlConnStrCl connStr, string fileName, upgradeVerNumber startVer, upgradeVerNumber endVer)
        {
            // Backs up the database named in the connection passed in, in the same way as any
            // support database.
            return backupBefore(connStr, fileName, startVer, endVer);
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="curUpgradeFileIndex"></param>
        /// <param name="startVerNumber"></param>
        /// <param name="endVerNumber"></param>
        /// <returns></returns>
        public int backupInstanceDatabases(PhdSqlConnStrCl connStr, string fileName, upgradeVerNumber startVer, upgradeVerNumber endVer)
        {
            // Backs up each support database in list order over its own connection, skipping
            // PhdRules when rulesDropped is set. It stops at the first nonzero result and returns
            // it, so 0 means every database in the list was backed up.
            int retCode = 0;
            PhdSqlConnStrCl smoConnStr;
            
            for (int i = 0; i < supportDbNames.Count; i++)
            {
                if (rulesDropped && supportDbNames[i].dbName == "PhdRules")
                { 
                    continue;
                }
                smoConnStr = makeSmoConnStr(supportDbNames[i].dbName);
                retCode = backupBefore(smoConnStr, fileName, startVer, endVer);
                if (retCode != 0)
                {
                    break;
                }
            }
            return retCode;
        }



        /// <summary>
        /// Create a database backup, with a file name from the backup directory and a file name composed of 
        /// name of the upgrade script from and to versions.
        /// </summary>
        /// <returns></returns>
        public int backupBefore(PhdSqlConnStrCl connStr, string fileName, upgradeVerNumber startVer, upgradeVerNumber endVer)
        {
            // Names the backup after the database and the step's versions, then creates and runs
            // it; any exception from the backup calls turns into a return value of 1.
            int retCode = 0;
            int currentFileIndex;
            string versionNumFrom, versionNumTo;
            
            backupDb dbBackup;
            dbBackup = new backupDb(connStr);
            dbBackup.AppendBackup = false;
            dbBackup.IncrementalBackup = false;
            

            string fileNameNoExe   = Path.GetFileNameWithoutExtension(fileName);
            // The zip name must contain "_upg"; otherwise IndexOf gives -1 and Substring throws
            // before the try block is reached.
            currentFileIndex = fileNameNoExe.IndexOf("_upg");
            fileNameNoExe = fileNameNoExe.Substring(0, currentFileIndex);

            versionNumFrom  = startVer.majVer.ToString() + "_" + startVer.minVer.ToString() + "_" + startVer.bldNumber.ToString();
            versionNumTo = endVer.majVer.ToString() + "_" + endVer.minVer.ToString() + "_" + endVer.bldNumber.ToString();
            // For database PhdUsers and a step from 3_1_20 to 3_2_5 this gives
            // upgrade_PhdUsers_3_1_20_To_3_2_5.bak; the label is trimmed so padding does not enter
            // the name.
            dbBackup.BackupFileName = "upgrade_" + connStr.DataBaseLabel.Trim() + "_" + versionNumFrom + "_To_" + versionNumTo + ".bak";

            try
            {
                dbBackup.CreateBackup(true);
                dbBackup.doThebackup(false);
            }
            catch (Exception)
            {
                retCode = 1;
                return retCode;
            }
            return retCode;
        }



        /// <summary>
        /// 
        /// </summary>
        private void buildDatabaseList()
        {
            // Replaces the list with four support databases in the order users, rules, defaults,
            // reports, which is the order of both backups and script runs. Each entry's dbName
            // must match a case in processDbScripts, because that switch, not failureId, chooses
            // the failure code, and its scriptName is the pattern searched in the work folder.
            supportDbNames = new List<supportDbInformation>();
            supportDbInformation supNames = new supportDbInformation();

            supNames.dbName        = "PhdUsers";
            // The version table is given as a three-part name, which callTheSmo lower-cases before
            // writing the new version into it.
            supNames.vesionTableName = "phdUsers.phdUser.PhdVersion";
            supNames.scriptName    = "PhdUsers*.sql";
            supNames.failureId     = DatabaseUpgradeEnum.UsersUpgradefailed;
            supportDbNames.Add(supNames);
            supNames = new supportDbInformation();
            supNames.dbName          = "PhdRules";
            supNames.vesionTableName = "PhdRules.Imp.PhdVersion";
            supNames.scriptName      = "PhdRules*.sql";
            supNames.failureId       = DatabaseUpgradeEnum.RulesUpgradefailed;
            supportDbNames.Add(supNames);

            supNames = new supportDbInformation();
            supNames.dbName = "PhdDefaults";
            supNames.vesionTableName = "phdDefaults.Defaults.PhdVersion";
            supNames.scriptName = "PhdDefaults*.sql";
            supNames.failureId = DatabaseUpgradeEnum.DefaultssUpgradefailed;
            supportDbNames.Add(supNames);

            supNames = new supportDbInformation();
            supNames.dbName = "PhdReports";
            supNames.vesionTableName = "phdReports.PhdRpt.PhdVersion";
            supNames.scriptName = "PhdReports*.sql";
            supNames.failureId = DatabaseUpgradeEnum.ReportsUpgradefailed;
            supportDbNames.Add(supNames);

        }
    }
}
