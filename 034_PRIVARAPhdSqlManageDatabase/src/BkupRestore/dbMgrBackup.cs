/*
 * Backs up a database and then the phdReports database on a worker thread, collecting failures in
 * errors instead of throwing them. BackupDatabase sets up a wait handle and starts threadFunc,
 * which picks the next free sequence number from existing backup file names, backs up the main
 * database under that numbered name, backs up the reports database, and finally signals and closes
 * the handle. Callers learn the outcome through the wait handle and the errors list rather than
 * the return value.
 */
using Microsoft.SqlServer.Management.Smo;
using System;
using System.Collections.Generic;
using System.Threading;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.ManageDatabase.BkupRestore
{
    public class dbMgrBackup : dbMgrBase
    {
        public dbMgrBackup(string srvName, string dbName)
            :base(srvName, dbName)
        {
            // errors is created in both constructors so the worker thread can always add to it.
            errors = new List<string>();
        }

        public dbMgrBackup(string srvName, string dbName, string userName, string pw)
           :base(srvName, dbName, userName, pw)
        {
            errors = new List<string>();
        }

        public bool BackupDatabase()
        {
           
            bool retVal = true;

            // A true result from setupWaitHandle is taken as a failed setup: the error is recorded
            // and no thread is started.
            if (setupWaitHandle())
            {
                errors.Add("Synchronization was not setup correctly.");
                return false;
            }

            // The method returns as soon as the thread starts, so true only means the backup was
            // launched.
            Thread tr = new Thread(new ParameterizedThreadStart(threadFunc));
            tr.Start(this);

            return retVal;
         }

        private void backupReports()
        {
            bool isSimple = false;

            // Targets phdReports on the same server with the same credentials as the main
            // connection.
            PhdSqlConnStrCl reportsCs = new PhdSqlConnStrCl(connStr.SrvLabel, "phdReports", true);
            reportsCs.IntegratedSecurity = connStr.IntegratedSecurity;
            if (!reportsCs.IntegratedSecurity)
            {
                reportsCs.UserName = connStr.UserName;
                reportsCs.PassW = connStr.PassW;
            }
            if (ado == null)
                makeDataAccess();
            try
            {
                // The recovery model decides isSimple; false makes makeBackup also prepare a log
                // backup, which doThebackup(false) then runs.
                isSimple = readRecoveryMode(string.Empty);
            }
            catch (Exception)
            {
                errors.Add(@"Unable to determine the Recovery Model for the Reports database, it will not be backed up.");
                return;
            }

            //
            // 2/23/2017 Now we don't need to try and backup a database to an incomplete path
            backupDb rb = new backupDb(reportsCs, this.DefaultBackupPath);
            try
            {
                // Errors from either step are recorded rather than rethrown, so the worker still
                // reaches its final signal.
                rb.CreateBackup(isSimple);
                rb.doThebackup(false);
            }
            catch (Exception ex)
            {
                errors.Add(@"The backup of the reports database failed. System Error -> " + ex.Message);
            }
            return;
        }

        private void threadFunc(object val)
        {
            dbMgrBackup dbM = (dbMgrBackup)val;
            backupDb bDb;

            int iFind;
            try
            {
                iFind = dbM.findSequence();
            }
            catch (Exception ex)
            {
                // Without the sequence nothing is backed up; the handle is still let go.
                dbM.errors.Add(@"The backup of the " + dbM.connStr.DataBaseLabel.Trim() + " failed. System Error -> " + ex.Message);
                dbM.hWait.Set();
                dbM.hWait.closeWaitHandle();
                return;
            }
            // No destination is given, so the device goes under DefaultBackupPath using
            // BackupFileName.
            bDb = new backupDb(dbM.connStr);
            // Name is "<label> <sequence>" plus backupExt; label phdData and sequence 4 give
            // "phdData 4" followed by the extension. The space is what buildIntList later splits
            // on.
            bDb.BackupFileName = dbM.connStr.DataBaseLabel.Trim() + " " + iFind.ToString() + backupExt;
            try
            {
                // isSimple true: no log backup is prepared and the database backup uses
                // TruncateOnly.
                bDb.CreateBackup(true);
                bDb.doThebackup(false);
            }
            catch (Exception ex)
            {
                dbM.errors.Add(@"The backup of the " + dbM.connStr.DataBaseLabel.Trim() + " failed. System Error -> " + ex.Message);
            }

            // Runs even when the main backup failed.
            dbM.backupReports();

            // Signalled only after both backups finish, so a waiter sees the complete errors list.
            dbM.hWait.Set();
            dbM.hWait.closeWaitHandle();
        }

        #region threadRoutine Calls here
        /// <summary>
        /// Returns one more than the highest numeric suffix among matching backup files, or 1 when
        /// there are none; files "phdData 2.bak" and "phdData 7.bak" give 8.
        /// </summary>
        private int findSequence()
        {
            List<string> fileNameBase = new List<string>();
            phdBaseListCl<BackupFiles> backupFiles;
            List<int> fileSeqs;
            int retv = 1;

            backupFiles = getBackupFiles();
            fileNameBase = fillFileList(backupFiles);
            if (fileNameBase.Count > 0)
            {
                fileSeqs = buildIntList(fileNameBase);
                // The list is sorted ascending, so its last entry is the largest number.
                if (fileSeqs.Count > 0)
                    retv = fileSeqs[fileSeqs.Count - 1] + 1;
            }

            return retv;
        }

        private List<string> fillFileList(phdBaseListCl<BackupFiles> dbFiles)
        {
            List<string> returnVal = new List<string>();

            for (int i = 0; i < dbFiles.Count; ++i)
            {
                // Names lacking a phd_ prefix get one before the case-insensitive substring match
                // against dbName, so "data 3.bak" is compared as "phd_data 3.bak".
                string updDbName = dbFiles[i].displayName.ToLower().StartsWith("phd_")
                                       ? dbFiles[i].displayName
                                       : "phd_" + dbFiles[i].displayName;
                if (updDbName.ToLower().Contains(dbName.ToLower()))
                {
                    //
                    // Skip upgrade snapshot files when checking the database file names.
                    //

                    if (!updDbName.ToLower().Contains(@"upgrade"))
                        returnVal.Add(dbFiles[i].fullName);
                }
            }
            return returnVal;
        }

        private List<int> buildIntList(List<string> files)
        {
            int iFind, iFind2;
            List<int> returnVal = new List<int>();

            for (int i = 0; i < files.Count; ++i)
            {
                iFind = files[i].LastIndexOf(@" ");
                iFind2 = files[i].LastIndexOf(@".");
                if ((iFind > -1) && (iFind2 > -1))
                {
                    // The substring starts at the space itself, so " 12" is parsed; TryParse
                    // accepts the leading white space, and text that is not a number is dropped.
                    string convS = files[i].Substring(iFind, (iFind2 - iFind));
                    int val = 0;
                    if (Int32.TryParse(convS, out val))
                        returnVal.Add(val);
                }
            }
            returnVal.Sort();

            return returnVal;
        }
        #endregion
    }
}
