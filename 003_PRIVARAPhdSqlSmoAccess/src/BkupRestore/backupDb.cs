/*
 * Backs up the connected database through SMO. CreateBackup connects and calls makeBackup, which
 * sets up a full or differential database backup and, for a full backup when the database is not
 * in simple mode, a log backup. doThebackup then runs what was set up, so it has to follow
 * CreateBackup or makeBackup. In synchronous mode it runs the database backup and then the log
 * backup. In asynchronous mode it only starts the database backup and reports through the base
 * class handlers. SMO errors are flattened into one message by ReThrowSMOException.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;

using PRIVARA.Constants;

namespace PRIVARA.PhdSql.SmoAccess.BkupRestore
{
    public class backupDb : BkupRestoreBase
    {
        private Backup dbBackup;
        /// <summary>
        /// Set only by makeLogBackup, and run only by a synchronous doThebackup that is not
        /// differential.
        /// </summary>
        private Backup logBackup;     //sometimes

        public string BackupFileName;
        public string FileExtension { get; set; }
        public bool IncrementalBackup { get; set; }    //differential backup
        public bool AppendBackup { get; set; }         //backup multiple databases to a common media file (this is not what we are doing).
        /// <summary>
        /// Reads and writes dbDestination directly, so setting it changes both the folder
        /// makeBackup uses and the device path it builds.
        /// </summary>
        public string backupDirectory { get { return dbDestination; } set { dbDestination = value; } }

        public string BackupFileNameWithPath { get { return this.backupFileNameWithPath; } }

        public backupDb(PhdSqlConnStrCl cs) : base(cs) 
        {
        }
        public backupDb(PhdSqlConnStrCl cs, string destination) : base(cs)
        {
            dbDestination = destination;
        }
        public backupDb(PhdSqlConnStrCl cs, string destination, string pw) : base(cs, destination, pw)
        {
            dbDestination = destination;
        }


        /// <summary>
        /// Returns true on success; failures throw rather than return false. An exception thrown
        /// from the SmoException handler is not caught by the general handler below it.
        /// </summary>
        public bool CreateBackup(bool isSimple)
        {
            bool returnValue = true;

            try
            {
                this.CreateServerDb();
                this.makeBackup(isSimple);
            }
            catch (SmoException smoex)
            {
                this.ReThrowSMOException("Backup failed.  ", smoex);
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to create the backup process.", ex);
            }

            return returnValue;
        }

        /// <summary>
        /// permissions is created in CreateServerDb, so this needs CreateBackup or CreateServerDb
        /// first. SqlServerIsLocal decides whether a UNC path is required.
        /// </summary>
        public bool CheckIOPermission(string backupPath)
        {
            return permissions.hasFileIOPermission(backupPath, SqlServerIsLocal());
        }

        /// <summary>
        /// Joins title and message, then walks the inner chain. For smoex -&gt; A -&gt; B -&gt; C,
        /// the messages of B and C are appended on new lines, but not A's. When the title and every
        /// message are empty, nothing is thrown and the method simply returns.
        /// </summary>
        public void ReThrowSMOException(string title, SmoException smoex)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(title);

            if (!string.IsNullOrEmpty(smoex.Message))
            {
                sb.Append(smoex.Message);
            }

            for (Exception exception = smoex.InnerException; exception != null && exception.InnerException != null; exception = exception.InnerException)
            {
                sb.Append("\r\n");
                sb.Append(exception.InnerException.Message.Trim());
            }
            if (sb.Length > 0)
            {
                throw new Exception(sb.ToString(), smoex);
            }
        }

        /// <summary>
        /// async defaults to true. That path attaches the progress and completion handlers, starts
        /// the database backup and returns at once; it never runs the log backup.
        /// </summary>
        public void doThebackup(bool async=true)
        {
            try
            {
                if (async)
                {
                    dbBackup.PercentCompleteNotification = this.PercentReport;
                    dbBackup.PercentComplete += ProcessPercentage;
                    dbBackup.Complete += ProcessComplete;
                    dbBackup.SqlBackupAsync(server);
                }
                else
                {
                    dbBackup.SqlBackup(server);
                    // A differential run skips the log backup even when one was built earlier.
                    if (logBackup != null && !IncrementalBackup)
                    {
                        logBackup.SqlBackup(server);
                    }
                }
            }
            catch (SmoException smoex)
            {
                this.ReThrowSMOException(string.Empty, smoex);
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to create the backup process.", ex);
            }
        }

        /// <summary>
        /// The log backup is set up first. Its device call sets backupFileNameWithPath to the _log
        /// file, and the database device added at the end overwrites it, so BackupFileNameWithPath
        /// ends up naming the database file.
        /// </summary>
        public void makeBackup(bool isSimple)
        {

            if (!isSimple && !IncrementalBackup)
            {
                this.makeLogBackup();
            }

            dbBackup = new Backup();

            if (dbDestination != null && dbDestination != string.Empty)
            {
                server.BackupDirectory = dbDestination;
            }

            dbBackup.Action = BackupActionType.Database;
            dbBackup.BackupSetDescription = "Full Backup data from " + connStrBuild.InitialCatalog;
            dbBackup.BackupSetName = "Database Backup";
            dbBackup.Database = connStrBuild.InitialCatalog;

            if (IncrementalBackup)
            {
                // When no full backup file is found, the request falls back to a full backup;
                // IncrementalBackup itself is set to false and stays false for later calls.
                if (!this.CheckForFullBackup())
                {
                    IncrementalBackup = false;
                }
            }

            dbBackup.Incremental = IncrementalBackup;
            
            // Initialize false appends to the existing media (differential or append mode); true
            // overwrites the file.
            if (IncrementalBackup)
            {
                dbBackup.Initialize = false;
            }
            else if (this.AppendBackup)
            {
                dbBackup.Initialize = false;
            }
            else
            {
                dbBackup.Initialize = true;
            }

            dbBackup.LogTruncation = BackupTruncateLogType.Truncate;
            if (this.defaultExt == null || this.defaultExt == String.Empty)
            {
                this.defaultExt = ".bak";
            }
            
            // Either way the file is named after the catalog. For example, dbDestination \\fs\bk
            // and catalog Phd_X give \\fs\bk\Phd_X.bak; with no destination, the server backup
            // folder is used instead.
            if (dbDestination == null || dbDestination == String.Empty)
            {
                dbBackup.Devices.Add(this.createDeviceItem(this.defaultExt));
            }
            else
            {
                dbBackup.Devices.Add(this.createDeviceItem(dbDestination, this.defaultExt));
            }
        }
        /// <summary>
        /// The log goes to the server backup folder as catalog + "_log" + extension, for example
        /// Phd_X_log.bak. Initialize true overwrites that file on every run.
        /// </summary>
        public void makeLogBackup()
        {
            logBackup = new Backup();

            // Sets BackupDirectory only when dbDestination is given.
            if (!string.IsNullOrEmpty(dbDestination))
                server.BackupDirectory = dbDestination;

            logBackup.Action = BackupActionType.Log;
            logBackup.BackupSetDescription = "Log Backup from " + connStrBuild.InitialCatalog;
            logBackup.BackupSetName = "Log Backup";
            logBackup.Database = connStrBuild.InitialCatalog;
            logBackup.Initialize = true;
            logBackup.LogTruncation = BackupTruncateLogType.Truncate;

            if (this.defaultExt == null || this.defaultExt == String.Empty)
            {
                this.defaultExt = ".bak";
            }
            logBackup.Devices.Add(this.createDeviceItem("_log" + this.defaultExt));
        }

        /// <summary>
        /// Checks the path from the calling process with System.IO, using db.Name, so
        /// CreateServerDb must have run first.
        /// </summary>
        private bool CheckForFullBackup()
        {
            bool bRet = true;
            if (!System.IO.File.Exists(dbDestination + @"\" + db.Name + ".bak"))
            {
                bRet = false;
            }

            return bRet;
        }
    }
}
