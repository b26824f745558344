/*
 * Builds and runs SMO full, differential and log backups of the database named in the connection
 * string. CreateBackup connects through the base class and calls makeBackup, which may first
 * prepare a log backup and then configures the database backup and its file device; doThebackup
 * then runs what was prepared, so makeBackup must come first. IncrementalBackup and AppendBackup
 * decide whether the backup file is overwritten, and CheckForFullBackup downgrades a requested
 * differential backup to a full one when no full backup file is on disk. SMO errors are rewrapped
 * together with the messages of their inner exceptions.
 */
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using PRIVARA.Constants;


namespace PRIVARA.PhdSql.ManageDatabase.BkupRestore
{
    /// <summary>
    /// This class is used to create a standard SMO backup.  It
    /// uses the phdServer and phdSqlConnStrBld classes to process
    /// the backup
    /// </summary>
    public class backupDb : BkupRestoreBase
    {
        public string FileExtension
        {
            get; set;
        }

        public bool IncrementalBackup
        {
            get; set;
        }

        public bool AppendBackup
        {
            get; set;
        }

        /// <summary>
        /// Alias for the base dbDestination; setting it changes where every later device item is
        /// placed.
        /// </summary>
        public string backupDirectory
        {
            get { return dbDestination; }
            set { dbDestination = value; }
        }

        public string BackupFileNameWithPath
        {
            get { return backupFileNameWithPath; }
        }

        /// <summary>
        /// Prepared by makeBackup and run by doThebackup.
        /// </summary>
        private Microsoft.SqlServer.Management.Smo.Backup dbBackup;
        /// <summary>
        /// Set by makeLogBackup; doThebackup skips it while it is null.
        /// </summary>
        private Microsoft.SqlServer.Management.Smo.Backup logBackup;

        #region constructors

        /// <summary>
        /// The constructor with only the connStr argument
        /// is used merely as a way to query the server.
        /// </summary>
        /// <param name="cs"></param>
        public backupDb(PhdSqlConnStrCl cs)
            : base(cs)
        {
        }


        /// <summary>
        /// This constructor allows for setup to use phdBkupRestoreBase 
        /// inheretance attributes  (dbDestination)
        /// </summary>
        /// <param name="cs"></param>
        /// <param name="destination"></param>
        public backupDb(PhdSqlConnStrCl cs, string destination)
            : base(cs)
        {
            // Assigned here because this constructor chains to the base constructor that takes no
            // destination.
            dbDestination = destination;
        }

        public backupDb(PhdSqlConnStrCl cs, string destination, string pw)
            : base(cs, destination, pw)
        {
            dbDestination = destination;
        }
        #endregion

        /// <summary>
        /// This function is used to start using SMO to create a backup.
        /// </summary>
        /// <param name="isSimple"></param>
        /// <returns></returns>
        public bool CreateBackup(bool isSimple)
        {
            // Always true when the method returns; failures surface as exceptions instead, and
            // ReThrowSMOException always throws here because its title is non-empty.
            bool retVal = true;
            try
            {
                // Connects and resolves the database first, since makeBackup and
                // CheckForFullBackup read server and db.
                CreateServerDb();
                makeBackup(isSimple);
            }
            catch (SmoException SMOex)
            {
                ReThrowSMOException(@"Backup failed.  ", SMOex);
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to create the backup process.", ex);
            }
            return retVal;
        }

        public bool CheckIOPermission(string backupPath)
        {
            // Reads permissions, so CreateServerDb, normally through CreateBackup, must have run
            // first.
            return permissions.hasFileIOPermission(backupPath, SqlServerIsLocal());
        }

        /// <summary>
        /// This function was abstracted so it could be
        /// used by other classes.
        /// </summary>
        /// <param name="title"></param>
        /// <param name="smoex"></param>
        public void ReThrowSMOException(string title, SmoException smoex)
        {
            // Builds the title, then the SMO message, then one line per inner message. The loop
            // appends currException.InnerException, so for a chain smoex, A, B, C the text holds
            // the messages of B and C but not A.
            StringBuilder excErMsg = new StringBuilder();
            excErMsg.Append(title);
            if (!string.IsNullOrEmpty(smoex.Message))
            {
                excErMsg.Append(smoex.Message);
            }
            for (Exception currException = smoex.InnerException;
                 currException != null && currException.InnerException != null;
                 currException = currException.InnerException)
            {
                excErMsg.Append("\r\n");
                excErMsg.Append(currException.InnerException.Message.Trim());
            }
            // With an empty title and no messages nothing is thrown and control returns to the
            // caller's catch block.
            if (excErMsg.Length > 0)
            {
                throw new Exception(excErMsg.ToString(), smoex);
            }
        }


        /// <summary>
        /// Creates a server object for a merge backup.
        /// </summary>
        /// <param name="objConnStr"></param>
        public void doMregeBackup(PhdSqlConnStrCl objConnStr)
        {
            try
            {
                // Forms a name of the shape [server].database and tries to construct an SMO Server
                // from it; SMO failures are rewrapped like the other operations.
                string loginName = "[" + objConnStr.SrvLabel + "]." + objConnStr.DataBaseLabel;
                new Server(loginName);
            }
            catch (SmoException SMOex)
            {
                ReThrowSMOException(string.Empty, SMOex);
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to create the Merge Backup process.", ex);
            }
        }

        public void doThebackup(bool async = true)
        {
            try
            {
                // Both branches run the database backup synchronously; only when async is false is
                // the log backup also run, and then only for non-incremental backups.
                if (async)
                {
                    dbBackup.SqlBackup(server);
                }
                else
                {
                    dbBackup.SqlBackup(server);
                    if (logBackup != null)
                    {
                        if (!this.IncrementalBackup)
                            logBackup.SqlBackup(server);
                    }
                }
            }
            catch (SmoException SMOex)
            {
                ReThrowSMOException(string.Empty, SMOex);
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to create the backup process.", ex);
            }
        }

        /// <summary>
        /// Prepares the log backup first when the database is not in simple recovery and the backup
        /// is not incremental. Assigning server.BackupDirectory also changes what DefaultBackupPath
        /// returns afterwards.
        /// </summary>
        public void makeBackup(bool isSimple)
        {
            if (!isSimple)
                if (!IncrementalBackup)
                    makeLogBackup();

            dbBackup = new Microsoft.SqlServer.Management.Smo.Backup();
            // users can configure the default directory in the SqlServer server
            if (dbDestination != null && dbDestination != string.Empty)
                server.BackupDirectory = dbDestination;

            dbBackup.Action = Microsoft.SqlServer.Management.Smo.BackupActionType.Database;
            dbBackup.BackupSetDescription = "Full Backup data from " + connStrBuild.InitialCatalog;
            dbBackup.BackupSetName = "Database Backup";
            dbBackup.Database = connStrBuild.InitialCatalog;

            // Only phdreports, in any case, gets a normal backup that takes part in the backup
            // sequence; every other database gets a copy-only backup.
            if (connStrBuild.InitialCatalog.ToLower() == "phdreports")
            {
                dbBackup.CopyOnly = false;
            }
            else
            {
                dbBackup.CopyOnly = true;
            }

            // A differential backup needs a full backup to build on; without the full backup file
            // on disk the request becomes a full backup, and IncrementalBackup stays false for
            // later calls.
            if (IncrementalBackup)
            {
                if (CheckForFullBackup() == false)
                    IncrementalBackup = false;
            }

            dbBackup.Incremental = IncrementalBackup;

            // Initialize true overwrites existing backup sets in the file; differential and append
            // backups add a new set to it instead.
            if (IncrementalBackup)
            {
                dbBackup.Initialize = false;
            }
            else if (AppendBackup)
            {
                dbBackup.Initialize = false;
            }
            else
            {
                dbBackup.Initialize = true;
            }
            // Non-simple databases keep their log here, leaving truncation to the log backup;
            // simple ones use TruncateOnly.
            if (!isSimple)
                dbBackup.LogTruncation = Microsoft.SqlServer.Management.Smo.BackupTruncateLogType.NoTruncate;
            else
                dbBackup.LogTruncation = Microsoft.SqlServer.Management.Smo.BackupTruncateLogType.TruncateOnly;

            if (defaultExt == null || defaultExt == string.Empty)
                defaultExt = ".bak";
            // With no destination the device path comes from BackupFileName or the catalog name.
            // With one, dbDestination goes in as deviceName with seqValue 0, so the path is
            // dbDestination\catalog+ext; destination D:\Bak and catalog phdData give
            // D:\Bak\phdData.bak.
            if (dbDestination == null || dbDestination == string.Empty)
                dbBackup.Devices.Add(createDeviceItem(defaultExt));
            else
                dbBackup.Devices.Add(createDeviceItem(dbDestination, defaultExt));
        }

        /// <summary>
        /// The log backup overwrites its file and truncates the log. Its ext is "log"+defaultExt,
        /// so the one-argument builder gives catalog+"log.bak", for example D:\Bak\phdDatalog.bak,
        /// or log_ followed by BackupFileName when a file name is set.
        /// </summary>
        public void makeLogBackup()
        {
            logBackup = new Microsoft.SqlServer.Management.Smo.Backup();
            // users can configure the default directory in the SqlServer server
            if (dbDestination != null && dbDestination != string.Empty)
                server.BackupDirectory = dbDestination;
            logBackup.Action = Microsoft.SqlServer.Management.Smo.BackupActionType.Log;
            logBackup.BackupSetDescription = "Log Backup from " + connStrBuild.InitialCatalog;
            logBackup.BackupSetName = "Log Backup";

            logBackup.CopyOnly = false;

            logBackup.Database = connStrBuild.InitialCatalog;
            logBackup.Initialize = true;
            logBackup.LogTruncation = Microsoft.SqlServer.Management.Smo.BackupTruncateLogType.Truncate;
            if (defaultExt == null || defaultExt == string.Empty)
                defaultExt = ".bak";
            logBackup.Devices.Add(createDeviceItem("log" + defaultExt));
        }

        bool CheckForFullBackup()
        {
            bool back = true;

            // Looks only for dbDestination\<database name>.bak and reads db, so CreateServerDb
            // must have run; an empty dbDestination yields \<name>.bak.
            string fullBak = dbDestination + "\\" + db.Name + ".bak";

            if (File.Exists(fullBak) == false)
                back = false;

            return back;

        }
    }
}
