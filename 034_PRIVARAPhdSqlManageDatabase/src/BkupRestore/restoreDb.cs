/*
 * Restores a SQL Server database from a backup file with SMO's Restore, and reads the headers of
 * the backup sets in a file. CreateRestore must run before DotheRestore: it builds the Restore
 * object with the file as its device, connects to master through the base class and records the
 * server's data and log folders. DotheRestore then moves the data and log files into those folders
 * under the target name and runs the restore. The target name defaults to the backup file name
 * without its extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Data.SqlClient;

using  Microsoft.SqlServer.Management.Smo;

using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;

using PRIVARA.Constants;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.ManageDatabase.BkupRestore

{
    public class restoreDb:BkupRestoreBase
    {
        /// <summary>
        /// Built by CreateRestore; DotheRestore and ReadHeader both need it set first.
        /// </summary>
        Restore restore;    // sql server management collection
        string mdfName;

        public string MdfFileName
        {
            get { return mdfName; }
            set { mdfName = value; }
        }
        public bool ReplaceDatabase { get; set; }
        public string DatabaseName { get; set; }
        string dbPath, logPath;

        public restoreDb(PhdSqlConnStrCl cs, string bkPath)
            : base(cs)
        {
            dbDestination = bkPath;
            // Example: C:\Bak\Sales.bak gives Sales.bak here, and later Sales as the default
            // database name.
            mdfName = Path.GetFileName(dbDestination);
        }   // c'tor

        public restoreDb( PhdSqlConnStrCl cs, string bkPath, string pw): base(cs, bkPath,pw)
        {
            dbDestination = bkPath;
            mdfName = Path.GetFileName(dbDestination);
        }   // c'tor
        public bool CreateRestore()
        {
            bool status = true;
            restore = new Restore();
            BackupDeviceItem devItem = createDeviceItemRestore();
            restore.Devices.Add(devItem);           // setup file for operation
            CreateServerDb();                // sets server (and dbase) to master
 
            // The paths are read after CreateServerDb, since they come from the server object it
            // sets.
            dbPath = getDatabasePath();
            logPath = getLogFilePath();
 
            return status;
        }   // create a restore function

        public void DotheRestore()
        {
            // ReallocateFiles runs first and fills an empty DatabaseName from the file name, so
            // SetRestoreOptions restores under that same name.
            ReallocateFiles();
            SetRestoreOptions();                        
            // SMO raises progress events at 10 percent steps.
            restore.PercentCompleteNotification = 10;

            restore.SqlRestore(server);         // execute restore    
        }   // do the restore

        void SetRestoreOptions()
        {
            if (DatabaseName == null || DatabaseName == String.Empty)
                restore.Database = Path.GetFileNameWithoutExtension(mdfName);   // name of database
            else restore.Database = DatabaseName;

            restore.Action = RestoreActionType.Database;
            // True allows overwriting an existing database of the same name.
            restore.ReplaceDatabase = ReplaceDatabase;
            // False runs the restore with recovery, so the database comes online when it ends.
            restore.NoRecovery = false;
        }   // set restore options to restore cmd

        void ReallocateFiles()
        {
            string newName;
            RelocateFile reloFile;
            // Rows come from RESTORE FILELISTONLY, with the logical name in column 0.
            DataTable dataFileTable = restore.ReadFileList(server);     // read datafile logical names
            // First file is the data file
            if (DatabaseName == null || DatabaseName == String.Empty)
                DatabaseName = Path.GetFileNameWithoutExtension(mdfName);
            newName = DatabaseName;
            reloFile = new RelocateFile();
            // A backup listing fewer than two files throws here. Example: name PhdSales with data
            // folder D:\Data gives D:\Data\PhdSales.mdf.
            reloFile.LogicalFileName = dataFileTable.Rows[0].Field<string>(0);
            reloFile.PhysicalFileName = dbPath + @"\" + newName.Trim() + ".mdf";
            restore.RelocateFiles.Add(reloFile);

            // Second file is the log file
            reloFile = new RelocateFile();
            // Example: log folder L:\Logs and name PhdSales give L:\Logs\PhdSales_log.ldf.
            reloFile.LogicalFileName = dataFileTable.Rows[1].Field<string>(0);
            // logPath may or may not end in a separator. The default from SMO may not, while the
            // fallback adds one.
            reloFile.PhysicalFileName = Path.Combine(logPath, DatabaseName.Trim() + "_log.ldf");
            restore.RelocateFiles.Add(reloFile);
        }   // reallocate log and data file to default folder

        string getDatabasePath()
        {
            // Falls back to the master database folder when the server has no default data folder.
            string rtnPath = server.DefaultFile;    // use restore database creation path
            if (rtnPath == null || rtnPath == String.Empty)
                rtnPath = (server.MasterDBPath) + @"\\";  // use master dbase folder
            return rtnPath;
        }   // database file path

        string getLogFilePath()
        {
            // Falls back to the master log folder when the server has no default log folder.
            string rtnPath = server.DefaultLog;
            if (rtnPath == null || rtnPath == String.Empty)
                rtnPath = server.MasterDBLogPath + @"\\";   // overkill
            return rtnPath;
        }   // path to db log file

        public List<RestoreMediaCl> ReadHeader()
        {
            List<RestoreMediaCl> mediaList = new List<RestoreMediaCl>();

            // Reconnects to master; restore must already hold the device added by CreateRestore.
            CreateServerDb();
            DataTable resultTable = restore.ReadBackupHeader(server);
            RestoreMediaCl media;

            // One row per backup set in the file, with columns read by position.
            for (int i = 0; i < resultTable.Rows.Count; i++)
            {
                media = new RestoreMediaCl();
                media.backupName = resultTable.Rows[i].Field<string>(0);
                media.backupDescription = resultTable.Rows[i].Field<string>(1);
                // An empty description reads as None; a null one stays null.
                if (media.backupDescription == "") media.backupDescription = "None";
                // Type 1 is a database backup and 2 a transaction log backup; any other type
                // leaves backupType unset.
                switch (resultTable.Rows[i].Field<Int16>(2))
                {
                    case 1:
                        media.backupType = "Database";
                        break;

                    case 2:
                        media.backupType = "Transaction Log";
                        break;

                }
                // Field<object> turns a database null into null, which is replaced by 1799-12-31
                // so the field always holds a date.
                if (resultTable.Rows[i].Field<object>(3) == null)
                    media.ExperationDate = new DateTime(1799, 12, 31);      // auxilliary date
                else media.ExperationDate = resultTable.Rows[i].Field<DateTime>(3);
                media.userName = resultTable.Rows[i].Field<string>(7);
                media.dbName = resultTable.Rows[i].Field<string>(9);
                if (resultTable.Rows[i].Field<object>(18) == null)
                    media.backupDate = new DateTime(1799, 12, 31);
                else media.backupDate = resultTable.Rows[i].Field<DateTime>(18);
                media.Position = resultTable.Rows[i].Field<Int16>(5);
                mediaList.Add(media);

            }   // for each result row
                return mediaList;
        }   // read the header

        protected bool DoesDbExist(string dbName)
        {
            bool returnVal;
            // isnull turns an unknown name into 0, so the result always parses; quotes are doubled
            // as in sqlLiteral.
            string cmdTxt = "select isnull(db_id('" + (dbName ?? String.Empty).Replace("'", "''") + "'), 0);";
            if (Convert.ToInt32(db.ExecuteWithResults(cmdTxt).Tables[0].Rows[0][0].ToString()) <= 0)
            {
                returnVal = false;
            }
            else
                returnVal = true;

            return returnVal;
        }   // returns true if the database exists
    }   // end class
}   // end namespace
