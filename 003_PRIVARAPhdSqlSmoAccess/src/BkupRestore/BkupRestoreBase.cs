/*
 * Base class shared by backup and restore. It builds a connection-string builder from the caller's
 * settings. CreateServerDb then opens the SMO server and wraps it in a SqlIOPermission. Last, it
 * looks up the database whose name is the builder's initial catalog. The createDeviceItem methods
 * build the backup file path from dbDestination, or a server or default folder, plus the trimmed
 * catalog name and an extension. They store that path in backupFileNameWithPath for callers to
 * read. CreateServerDb has to run before createDeviceItem(string), because that overload reads
 * server.BackupDirectory.
 */
using System;
using System.Data.SqlClient;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;
using PRIVARA.Constants;

namespace PRIVARA.PhdSql.SmoAccess.BkupRestore
{
    public class BkupRestoreBase : PhdSmoBase
    {

        private const string transferExt = ".phzV3Tansfer";  //use this if the database is not taken to the file server and isn't being taken to the Historian server.
        private const string backupExt = ".bak";

        protected SqlIOPermission permissions;
        protected string backupFileNameWithPath { get; set; }

        private BackupDeviceItem bdi;

        /// <summary>
        /// Step, in percent, between progress events of an asynchronous backup; the constructor
        /// starts it at 5.
        /// </summary>
        protected int percentReport;

        protected string dbDestination; //this will be whatever was passed in...this is so that if the user wants a specific server or to be stranded we just keep track.
        protected string pw;

        protected string defaultExt;

        /// <summary>
        /// Negative values are clamped to 0, so setting -3 stores 0; there is no upper bound.
        /// </summary>
        public int PercentReport
        {
            get 
            { 
                return this.percentReport; 
            }
            set
            {
                if (value < 0)
                {
                    percentReport = 0;
                }
                else
                {
                    this.percentReport = value; 
                }
            }
        }

        public SqlIOPermission Permissions { get { return this.permissions; } }

        /// <summary>
        /// Copies server, catalog and security mode into connStrBuild; user name and password are
        /// copied only for SQL logins.
        /// </summary>
        public BkupRestoreBase(PhdSqlConnStrCl cs) :base(cs)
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
            this.PercentReport = 5;
        }
        /// <summary>
        /// Runs the one-argument constructor first, so the builder and PercentReport are set before
        /// the destination and password are stored.
        /// </summary>
        public BkupRestoreBase(PhdSqlConnStrCl cs, string destination, string pw) : this(cs)
        {
            this.pw = pw;
            this.dbDestination = destination;
        }

        /// <summary>
        /// The order matters: the permission wrapper needs the server object, and CreateDatabase
        /// throws when the server was never created.
        /// </summary>
        protected void CreateServerDb()
        {
            this.CreateServer();
            permissions = new SqlIOPermission(server);
            this.CreateDatabase();
        }
        protected void CreateServer()
        {
            this.SetupServer();
        }
        protected void CreateDatabase()
        {
            if (server == null)
            {
                throw new Exception("The Server was not allocated, this process cannot continue.");
            }

            db = this.server.Databases[connStrBuild.InitialCatalog];
        }

        /// <summary>
        /// Uses dbDestination when it is set, otherwise the server's backup folder. Example: folder
        /// D:\Bk, catalog " Phd_A " and ext ".bak" give D:\Bk\Phd_A.bak. The path is kept in
        /// backupFileNameWithPath and in bdi.
        /// </summary>
        protected virtual BackupDeviceItem createDeviceItem(string ext)
        {
            string fileName;

            if (this.dbDestination == null || this.dbDestination == string.Empty)
            {
                fileName = server.BackupDirectory + @"\" + connStrBuild.InitialCatalog.Trim() + ext;
            }
            else
            {
                fileName = dbDestination + @"\" + connStrBuild.InitialCatalog.Trim() + ext;
            }
            this.backupFileNameWithPath = fileName;
            bdi = new BackupDeviceItem(fileName, DeviceType.File);

            return bdi;
        }
        /// <summary>
        /// With no destination, this overload writes DefaultBackupPath into dbDestination, so later
        /// calls see a destination as set, and deviceName becomes the file stem. With a
        /// destination, the deviceName argument is replaced by the catalog name.
        /// </summary>
        protected virtual BackupDeviceItem createDeviceItem(string deviceName, string ext)
        {
            if (this.dbDestination == null || this.dbDestination == String.Empty)
            {
                this.dbDestination = this.DefaultBackupPath;
                deviceName = dbDestination + @"\" + deviceName + ext;
            }
            else
            {
                //this next line allows multiple databases to reside in the same directory.
                //if the user wants to use a file per database...its not prohibited...just not automatic.
                deviceName = this.dbDestination + @"\" + connStrBuild.InitialCatalog.Trim() + ext;
            }

            this.backupFileNameWithPath = deviceName;

            bdi = new BackupDeviceItem(deviceName, DeviceType.File);

            return bdi;
        }

        /// <summary>
        /// For a restore, dbDestination holds the full path of the backup file itself, not a
        /// folder.
        /// </summary>
        protected virtual BackupDeviceItem createDeviceItemRestore()
        {
            bdi = new BackupDeviceItem(dbDestination, DeviceType.File);
            return bdi;
        }

        protected void ProcessPercentage(object sender, PercentCompleteEventArgs e)
        {
            int x = e.Percent;
        }
        /// <summary>
        /// Handler for the asynchronous backup's Complete event; an error carried in the server
        /// message is turned into an exception with that message.
        /// </summary>
        protected void ProcessComplete(object sender, ServerMessageEventArgs e)
        {
            if (e.Error != null)
            {
                throw new Exception(e.Error.Message);
            }
        }
    }
}
