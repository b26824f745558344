/*
 * Restores a database from one backup file through SMO. The constructor stores the file path in
 * dbDestination and keeps its file name, which later supplies the database and file names.
 * CreateRestore must come first: it builds the Restore with a device for that file, connects, and
 * reads the server's default data and log folders. DotheRestore then maps the data and log files
 * into those folders and runs the restore. ReadHeader lists the backup sets in the file; it needs
 * the Restore object that CreateRestore made.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Data;

using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;
using PRIVARA.Constants;

namespace PRIVARA.PhdSql.SmoAccess.BkupRestore
{
    public class restoreDb : BkupRestoreBase
    {

        private Restore restore;
        /// <summary>
        /// Backup file name with its extension, for example Phd_A.bak taken from C:\bk\Phd_A.bak.
        /// </summary>
        private string mdfName;
        private string dbPath;  //default value whichi is kept in the server connection....
        private string logPath;

        public restoreDb(PhdSqlConnStrCl cs, string bkPath) : base(cs)
        {
            this.dbDestination = bkPath;
            this.mdfName = Path.GetFileName(dbDestination);
        }
        public restoreDb(PhdSqlConnStrCl cs, string bkPath, string pw) : base(cs, bkPath, pw)
        {
            this.dbDestination = bkPath;
            mdfName = Path.GetFileName(dbDestination);
        }

        /// <summary>
        /// The device only needs dbDestination, so it can be added before connecting; the folders
        /// need the server, so they are read after CreateServerDb. It returns true, and errors
        /// surface as exceptions.
        /// </summary>
        public bool CreateRestore()
        {
            bool returnValue = true;

            restore = new Restore();
            BackupDeviceItem bdi = this.createDeviceItemRestore();

            restore.Devices.Add(bdi);

            this.CreateServerDb();

            dbPath = this.getDatabasePath();
            logPath = this.getLogFilePath();

            return returnValue;
        }
        public void DotheRestore()
        {
            this.ReallocateFiles();
            this.SetRestoreOptions();

            this.restore.SqlRestore(server);
        }

        private void SetRestoreOptions()
        {
            // The database is named after the backup file without its extension (Phd_A). REPLACE
            // is not used. Recovery is run, so the database is usable once the restore ends.
            restore.Database = Path.GetFileNameWithoutExtension(mdfName);
            restore.Action = RestoreActionType.Database;
            restore.ReplaceDatabase = false;
            restore.NoRecovery = false;
        }
        /// <summary>
        /// Assumes the logical file names inside the backup are the base name and base name +
        /// "_log". For Phd_A.bak with dbPath D:\Data\, the data file goes to D:\Data\Phd_A.bak, and
        /// the log goes to Phd_A.bak_log.ldf in logPath.
        /// </summary>
        private void ReallocateFiles()
        {
            string onlyName;
            
            onlyName = Path.GetFileNameWithoutExtension(mdfName);
            
            RelocateFile rf = new RelocateFile();

            rf.LogicalFileName = onlyName;
            // dbPath is joined by plain concatenation, so it has to end with a separator.
            rf.PhysicalFileName = dbPath + mdfName;                     //makes the database name the same the backup was...in this case because its being used for version control...its preferred this way...
            restore.RelocateFiles.Add(rf);

            rf = new RelocateFile();
            rf.LogicalFileName = onlyName + "_log";
            rf.PhysicalFileName = Path.Combine(logPath, mdfName.Trim() + "_log.ldf");
            restore.RelocateFiles.Add(rf);
        }

        /// <summary>
        /// Uses the server's default data folder, or the master database folder with a separator
        /// appended when no default is set.
        /// </summary>
        private string getDatabasePath()
        {
            string returnPath = server.DefaultFile;

            if (returnPath == null || returnPath == String.Empty)
            {
                returnPath = server.MasterDBPath + @"\\";
            }
            return returnPath;
        }
        /// <summary>
        /// Same rule for the log folder, falling back to the master database's log folder.
        /// </summary>
        private string getLogFilePath()
        {
            string returnPath = server.DefaultLog;

            if (returnPath == null || returnPath == String.Empty)
            {
                returnPath = server.MasterDBLogPath + @"\\";
            }
            return returnPath;
        }

        /// <summary>
        /// Header columns are read by position: 0 name, 1 description, 2 type, 3 expiration, 5
        /// position, 7 user, 9 database, 18 date. The mapping therefore depends on the column order
        /// of the header table.
        /// </summary>
        public List<RestoreMediaCl> ReadHeader()
        {
            DataTable backupHeaderTable;
            RestoreMediaCl curMedia;
            List<RestoreMediaCl> returnList = new List<RestoreMediaCl>();

            this.CreateServerDb();
            backupHeaderTable = this.restore.ReadBackupHeader(this.server);

            for (int idx=0; idx < backupHeaderTable.Rows.Count; idx++)
            {
                curMedia = new RestoreMediaCl();

                curMedia.backupName = backupHeaderTable.Rows[idx].Field<string>(0);
                curMedia.backupDescription = backupHeaderTable.Rows[idx].Field<string>(1);
                // Only an empty description becomes "None"; a null one stays null.
                if (curMedia.backupDescription == "")
                {
                    curMedia.backupDescription = "None";
                }

                // Type 1 maps to Database and 2 to Transaction Log; any other code leaves
                // backupType null.
                switch (backupHeaderTable.Rows[idx].Field<Int16>(2))
                {
                    case 1:
                        curMedia.backupType = "Database";
                        break;
                    case 2:
                        curMedia.backupType = "Transaction Log";
                        break;
                }
          
                // Field<object> yields null for a database null, so a missing date becomes a fixed
                // placeholder date.
                if (backupHeaderTable.Rows[idx].Field<object>(3) == null)
                {
                    curMedia.ExperationDate = new DateTime(1799, 12, 31);
                }
                else
                {
                    curMedia.ExperationDate = backupHeaderTable.Rows[idx].Field<DateTime>(3); 
                }

                curMedia.userName = backupHeaderTable.Rows[idx].Field<string>(7);
                curMedia.dbName = backupHeaderTable.Rows[idx].Field<string>(9);

                if (backupHeaderTable.Rows[idx].Field<object>(18) == null)
                {
                    curMedia.backupDate = new DateTime(1799, 12, 31);
                }
                else
                {
                    curMedia.backupDate = backupHeaderTable.Rows[idx].Field<DateTime>(18);
                }
                curMedia.Position = backupHeaderTable.Rows[idx].Field<Int16>(5);

                returnList.Add(curMedia);
            }

            return returnList;            
        }

        /// <summary>
        /// db_id gives NULL for an unknown name, and isnull turns that into 0, so any result below
        /// 1 means false. Quotes are doubled to keep the name inside the literal: O'Hare becomes
        /// 'O''Hare'. A null name is sent as an empty string. this.db must already be set.
        /// </summary>
        protected bool DoesDbExist(string dbName)
        {
            bool returnValue;
            string sqlCode = @"select isnull(db_id('" + (dbName ?? string.Empty).Replace("'", "''") + "'), 0);";
            
            if (Convert.ToInt32(this.db.ExecuteWithResults(sqlCode).Tables[0].Rows[0][0].ToString()) < 1)
            {
                returnValue = false;
            }
            else
            {
                returnValue = true;
            }

            return returnValue;
        }
    }

    /// <summary>
    /// One backup set read from a file header. Position is the set's index within the backup file.
    /// </summary>
    public class RestoreMediaCl
    {
        public string backupName { get; set; }
        public string backupDescription { get; set; }
        public string backupType { get; set; }
        public Int16 Position { get; set; }
        public string dbName { get; set; }
        public DateTime ExperationDate { get; set; }

        public string userName { get; set; }
        public DateTime backupDate { get; set; }

        public RestoreMediaCl()
        {

        }
    }
}
