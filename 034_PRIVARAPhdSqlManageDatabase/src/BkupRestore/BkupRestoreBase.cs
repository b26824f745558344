/*
 * Holds the state shared by SMO backup and restore: a connection string built from a
 * PhdSqlConnStrCl, the SMO Server and Database objects, and the folder and file name used to build
 * backup device items. Derived classes call CreateServerDb before anything that reads server or
 * db, since DefaultBackupPath and the device builders read the server field. The device-item
 * builders choose a file path from dbDestination, BackupFileName or the server's default backup
 * folder, record it in backupFileNameWithPath and wrap it as a file device. ProcessComplete turns
 * an error carried by a server message event into an exception.
 */
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System;
using System.Data.SqlClient;
using PRIVARA.Constants;

namespace PRIVARA.PhdSql.ManageDatabase.BkupRestore
{
    /// <summary>
    /// This is a base class for backup and restore.  It should no
    /// be used on it's own as it doesn't prove all the functionality
    /// needed for backup and restore.
    /// </summary>
    public class BkupRestoreBase
    {
        const string transferExt = ".phzV3Tansfer";
        const string backupExt = ".bak";

        /// <summary>
        /// Full path of the last device item built by either createDeviceItem overload; backupDb
        /// exposes it read-only.
        /// </summary>
        protected string backupFileNameWithPath { get; set; }

        /// <summary>
        /// Created in CreateServerDb from the same Server object, so it is null until
        /// CreateServerDb has run; backupDb.CheckIOPermission depends on it.
        /// </summary>
        protected SqlPermissions permissions;

        protected SqlConnectionStringBuilder connStrBuild;
        protected Microsoft.SqlServer.Management.Smo.Server server;
        protected Microsoft.SqlServer.Management.Smo.Database db;
        private Microsoft.SqlServer.Management.Smo.BackupDeviceItem bdi;
        protected int percentReport;
        /// <summary>
        /// Target folder for backups; when null or empty the server's default backup path is used
        /// instead. createDeviceItemRestore treats it as a full file path rather than a folder.
        /// </summary>
        protected string dbDestination;
        protected string pw;
        /// <summary>
        /// Extension appended to generated backup file names; backupDb sets it to .bak whenever it
        /// is still null or empty.
        /// </summary>
        protected string defaultExt;
        /// <summary>
        /// Optional file name, not a path, placed under DefaultBackupPath by the one-argument
        /// createDeviceItem when no dbDestination is set; no extension is added to it.
        /// </summary>
        public string BackupFileName;

        public int PercentReport
        {
            get
            {
                return percentReport;
            }
            // Negative values are clamped, so -3 stores 0 while 10 stores 10.
            set
            {
                if (value < 0)
                {
                    percentReport = 0;
                }
                else
                {
                    percentReport = value;
                }
            }
        }

        /// <summary>
        /// Prefers the server's BackupDirectory; when that is empty it falls back to the Settings
        /// backup folder and then to the server's default data file folder. Every branch reads
        /// server, so CreateServer must have run first.
        /// </summary>
        public string DefaultBackupPath
        {
            get
            {
                if (this.server.BackupDirectory == "" || this.server.BackupDirectory=="")
                {
                    if (server.Settings.BackupDirectory == null || server.Settings.BackupDirectory == string.Empty)
                        return server.DefaultFile;
                    return server.Settings.BackupDirectory;
                }
                else
                {
                    return server.BackupDirectory;
                }
            }
        }

        /// <summary>
        /// Only copies server, database and the security choice into the builder; user name and
        /// password are set only for SQL authentication, and no connection is opened here.
        /// </summary>
        public BkupRestoreBase(PhdSqlConnStrCl cs)
        {
            connStrBuild = new SqlConnectionStringBuilder();

            connStrBuild.DataSource = cs.SrvLabel;
            connStrBuild.InitialCatalog = cs.DataBaseLabel;
            connStrBuild.IntegratedSecurity = cs.IntegratedSecurity;
            if (!connStrBuild.IntegratedSecurity)
            {
                connStrBuild.UserID = cs.UserName;
                connStrBuild.Password = cs.PassW;
            }
            // init the size of the report percentage.
            PercentReport = 5;
        }

        /// <summary>
        /// Chains to the first constructor, then records the password and the destination folder.
        /// </summary>
        public BkupRestoreBase(PhdSqlConnStrCl cs, string destination, string pw)
            : this(cs)
        {
            this.pw = pw;
            this.dbDestination = destination;
        }

        //
        // 9/11/2018 Put in functions to get the SQL server computer name and determine if we
        // are running on that Server so we can determine what to pass to the File I/O routines
        //

        /// <summary>
        /// Returns the SQL Server computer name
        /// </summary>
        /// <returns></returns>
        public string GetSqlServerComputerName()
        {
            // Stays empty when CreateServer has not run yet, which SqlServerIsLocal then reports
            // as not local.
            string computerName = string.Empty;

            //
            // The server can be null here (no need to deallocate)
            //

            if (this.server != null)
            {
                computerName = this.server.ComputerNamePhysicalNetBIOS;
            }

            return computerName;
        }

        /// <summary>
        /// True only when both names are non-empty and equal ignoring case; backupDb passes the
        /// result to its file I/O permission check.
        /// </summary>
        public bool SqlServerIsLocal()
        {
            string sqlComputerName = GetSqlServerComputerName();
            string localMachineName = System.Environment.MachineName;

            if (string.IsNullOrEmpty(sqlComputerName) || string.IsNullOrEmpty(localMachineName))
            {
                return false;
            }

            if (string.Compare(sqlComputerName, localMachineName, true) == 0)
            {
                return true;
            }

            return false;
        }

        #region functions
        /// <summary>
        /// Order matters: the server must exist before the permissions object is made and before
        /// CreateDatabase, which throws when server is null.
        /// </summary>
        protected void CreateServerDb()
        {
            CreateServer();
            permissions = new SqlPermissions(server);

            CreateDatabase();
        }

        protected void CreateServer()
        {
            ServerConnection sc = new ServerConnection();
            sc.ConnectionString = connStrBuild.ConnectionString;
            server = new Server(sc);
        }

        protected void CreateDatabase()
        {
            if (server == null)
            {
                throw new Exception("The Server was not allocated, this process cannot continue.");
            }
            // Looks up the database named by the connection string's InitialCatalog in the
            // server's database collection.
            db = server.Databases[connStrBuild.InitialCatalog];
        }

        /// <summary>
        /// With dbDestination set the path is dbDestination\catalog+ext; otherwise with no
        /// BackupFileName it is DefaultBackupPath\catalog+ext; otherwise it is
        /// DefaultBackupPath\BackupFileName, prefixed with log_ when ext contains "log" in any
        /// case. For example, default path D:\Bak, BackupFileName "phdData 3.bak" and ext "log.bak"
        /// give D:\Bak\log_phdData 3.bak.
        /// </summary>
        protected virtual BackupDeviceItem createDeviceItem(string ext, int seqValue = 0)
        {
            string fileName;
            if (dbDestination == null || dbDestination == string.Empty)
            {
                if (BackupFileName == null || BackupFileName==string.Empty)
                {
                    fileName = this.DefaultBackupPath +
                                "\\" + connStrBuild.InitialCatalog.Trim() + ext;
                }
                else
                {
                    if (ext.ToLower().Contains("log"))
                    {
                        fileName = this.DefaultBackupPath +
                                   "\\log_" + BackupFileName;
                    }
                    else
                    {
                        fileName = this.DefaultBackupPath +
                                   "\\" + BackupFileName;
                    }
                }
            }
            else
            {
                fileName = dbDestination + "\\" + connStrBuild.InitialCatalog.Trim() + ext;
            }

            this.backupFileNameWithPath = fileName;

            bdi = new BackupDeviceItem(fileName, DeviceType.File);
            return bdi;
        }

        /// <summary>
        /// When dbDestination is empty it is overwritten with DefaultBackupPath, so later calls see
        /// that folder too, and the path is DefaultBackupPath\deviceName+ext. Otherwise a seqValue
        /// of 0 or less discards deviceName and uses dbDestination\catalog+ext, while a positive
        /// seqValue keeps deviceName unchanged as the whole path.
        /// </summary>
        protected virtual BackupDeviceItem createDeviceItem(string deviceName, string ext, int seqValue = 0)
        {
            if (dbDestination == null || dbDestination == string.Empty)
            {
                dbDestination = this.DefaultBackupPath;
                deviceName = dbDestination + "\\" + deviceName + ext;
            }
            else
            {
                if (seqValue <= 0)
                {
                    deviceName = dbDestination + "\\" + connStrBuild.InitialCatalog.Trim() + ext;
                }
            }
            this.backupFileNameWithPath = deviceName;

            bdi = new BackupDeviceItem(deviceName, DeviceType.File);
            return bdi;
        }

        /// <summary>
        /// Uses dbDestination directly as the file to restore from, so for a restore it must hold a
        /// full file path.
        /// </summary>
        protected virtual BackupDeviceItem createDeviceItemRestore()
        {
            bdi = new BackupDeviceItem(dbDestination, DeviceType.File);
            return bdi;
        }

        protected void ProcessPercentage(object sender, PercentCompleteEventArgs e)
        {
            double percentDone = e.Percent;
        }

        /// <summary>
        /// Raises an exception carrying the message of the error attached to the event, if there is
        /// one.
        /// </summary>
        protected void ProcessComplete(object sender, ServerMessageEventArgs e)
        {
            if (e.Error != null)
            {
                throw new Exception(e.Error.Message);
            }
        }
        #endregion
    }
}
