/*
 * Backs up a set of user databases before an upgrade, using a backupData bundle passed in as a
 * plain object. backItUp walks the version list and points the shared connection object at each
 * database in turn. It then calls runBackup, which wraps backupBefore, and records success on each
 * entry. When the loop ends it sets the ManualResetEvent, so a waiting caller knows the results
 * are ready. The remaining classes are small data holders for logged-in users and per-database
 * recovery models.
 */
namespace PRIVARA.PhdSql.ManageDatabase
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using PRIVARA.Constants;
    using PRIVARA.Common;

    public class BackupPool
    {

        #region BackupPool management code
        public BackupPool()
        {
        }
        #endregion

        #region Backup code
        public static void backItUp(object bkData)
        {
            backupData bkUp = (backupData)bkData;
            // Starts as success and changes only when a backup runs, so with skipBackup set every
            // eligible database is marked as passed.
            DatabaseUpgradeEnum upgradeMsg = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;

            for (int i = 0; i < bkUp.versionNumbers.Count; i++)
            {
                String dbChk = bkUp.versionNumbers[i].dbName.Trim().ToLower();
                // The check uses the trimmed lower-case name, so the four named databases are
                // skipped in any casing and their backupPassed flag is left untouched.
                if (dbChk != "phdreports" && dbChk != "phdusers"
                    && dbChk != @"phddefaults" && dbChk != @"phdrules")
                {
                    Trace.WriteLine("PHDwin, Backup User Database, " + bkUp.versionNumbers[i].dbName);
                    // set the specific database name to be updated
                    bkUp.constr.DataBaseLabel = bkUp.versionNumbers[i].dbName;
                    if (!bkUp.skipBackup)
                    {
                        upgradeMsg = runBackup(bkUp.constr, bkUp.versionNumbers[i].VersionStr, bkUp.versionNumbers[i].recoveryModel);
                    }

                    if (upgradeMsg == DatabaseUpgradeEnum.DatabaseUpgradeSuccess)
                    {
                        Trace.WriteLine("PHDwin, Backup User Database for " + bkUp.versionNumbers[i].dbName + " Passed.");
                        bkUp.versionNumbers[i].backupPassed = true;
                    }
                    else
                    {
                        Trace.WriteLine("PHDwin, Backup User Database for " + bkUp.versionNumbers[i].dbName + " Failed.");
                    }
                }
            }
            // Set once, after every entry is processed, so waiters blocking on mre see the final
            // backupPassed flags.
            bkUp.mre.Set();
        }

        protected static DatabaseUpgradeEnum runBackup(PhdSqlConnStrCl connstr, string startVerNumber, recoveryModelEnum recoveryModel)
        {
            DatabaseUpgradeEnum ret = DatabaseUpgradeEnum.DatabaseUpgradeSuccess;

            // backup the database
            if (backupBefore(connstr, startVerNumber, recoveryModel) != 0)
            {
                // backupBefore returns 1 on any exception, so every backup error becomes
                // BackupFailed.
                ret = DatabaseUpgradeEnum.BackupFailed;
            }

            return ret;
        }

        public static int backupBefore(PhdSqlConnStrCl connStr, string startVer, recoveryModelEnum recoveryModel)
        {
            int ret = 0;
            string startVerNum;

            BkupRestore.backupDb bkUp = new BkupRestore.backupDb(connStr);
            bkUp.AppendBackup = false;
            bkUp.IncrementalBackup = false;
            startVerNum = startVer.Replace(@".", "_");
            // For example, label "Wells " and version "3.1.2" give "upgrade_Wells_3_1_2.bak". The
            // label must be set on connStr before this call, as backItUp does.
            bkUp.BackupFileName = "upgrade_" + connStr.DataBaseLabel.Trim() + "_" + startVerNum + ".bak";

            // backup the database
            try
            {
                // The flag passed to CreateBackup is true only for the simple recovery model.
                if (recoveryModel == recoveryModelEnum.simple)
                {
                    bkUp.CreateBackup(true);
                }
                else
                {
                    bkUp.CreateBackup(false);
                }
                bkUp.doThebackup(true);
            }
            catch (Exception)
            {
                // Any exception from creating or running the backup is turned into a return value
                // of 1 instead of propagating.
                ret = 1;
            }

            return ret;
        }
        #endregion
    }

    #region
    /// <summary>
    /// Holds the inputs for backItUp in one object. The versionNumbers entries receive backupPassed
    /// results, and constr has its DataBaseLabel rewritten for each database.
    /// </summary>
    public class backupData
    {
        public List<dbVersionNumbers> versionNumbers;
        public System.Threading.ManualResetEvent mre;
        public PhdSqlConnStrCl constr;
        public bool skipBackup;

        public backupData(PhdSqlConnStrCl constr, List<dbVersionNumbers> versionNumbers, System.Threading.ManualResetEvent mre, bool skipBackup)
        {
            this.constr = constr;
            this.versionNumbers = versionNumbers;
            this.mre = mre;
            this.skipBackup = skipBackup;
        }
    }
    #endregion

    #region class loggedInUser
    public class loggedInUser
    {
        public int userid { get; set; }
        public String userName { get; set; }
        public String dbName { get; set; }
    }
    #endregion

    #region class dbRecoveryModel
    public class dbRecoveryModel : IComparable<dbRecoveryModel>
    {
        public String dbName { get; set; }
        public recoveryModelEnum recoveryModel { get; set; }

        public int CompareTo(dbRecoveryModel struc)
        {
            // Compares dbName ignoring case, so sorting a list of these orders it by name
            // regardless of case.
            return String.Compare(this.dbName, struc.dbName, true);
        }
    }
    #endregion
}
