/*
 * Gives backup and restore managers shared access to one SQL Server instance: connection details,
 * permission checks, the server's default backup folder and its access rights, lists of backup
 * files and databases, and drop, existence and recovery-model queries. The constructor chooses
 * integrated or SQL login, and that choice is carried into connStr, each DbPermissions and the
 * master connection used to drop a database. DefaultBackupPath and UserAccess are filled lazily on
 * first read, and getBackupFiles depends on both through doesUserHaveAccess. The ado field is
 * shared by getDatabaseNames, doesDbExist and readRecoveryMode, while getBackupFiles and
 * DropDatabase build and destroy their own labeled data access. setupWaitHandle lets subclasses
 * refuse a second backup or restore while another holds the named handle.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.Text;
using System.Data;
using System.Security.AccessControl;

using PRIVARA.PhdSql.SmoAccess;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.ManageDatabase;

using PRIVARA.Common;
using PRIVARA.Constants;
using System.IO;

namespace PRIVARA.PhdSql.ManageDatabase.BkupRestore
{
    public class dbMgrBase
    {
        /// <summary>
        /// Shared data access from makeDataAccess; each user resets its parameters and command text
        /// before running, so the last setup always wins.
        /// </summary>
        protected IPhdAdo ado;
        string srvName;
        protected string dbName;
        protected string userName;
        protected string pw;
        protected PhdSqlConnStrCl connStr;
        protected const string backupExtSearch = "*.bak";
        protected const string backupExt = ".bak";
        /// <summary>
        /// Null until DefaultBackupPath fetches it from SMO; readRows and setupBkFileRead read this
        /// field directly, not the property.
        /// </summary>
        string defaultBackupPath = null;
        /// <summary>
        /// 0 means no rights recorded yet, and that value makes the UserAccess getter run the
        /// folder check.
        /// </summary>
        FileSystemRights userAccess = 0;
        protected PhdWaitHandle hWait = null;
        /// <summary>
        /// Null on a plain dbMgrBase; dbMgrRestore creates the list, and setupWaitHandle adds
        /// messages to it.
        /// </summary>
        protected List<string> errors = null;

        public List<string> Errors
        {
            get { return errors; }
        }

        public FileSystemRights UserAccess
        {
            get
            {
                // A check that sets no rights leaves the value at 0, so every later read runs the
                // folder check again.
                if (userAccess == 0)
                {
                    CheckBackupFolderPermissions();
                }
                return userAccess;
            }
            internal set { userAccess = value; }
        }
        public string DefaultBackupPath
        {
            get
            {
                // A null or empty path is read from the server through SMO and stored through the
                // internal setter.
                if (defaultBackupPath == null || defaultBackupPath == String.Empty)
                    setBackupPath();
                return defaultBackupPath;
            }
            internal set { defaultBackupPath = value; }
        }
        /// <summary>
        /// Windows authentication: userName and pw stay null, and the permission methods pick the
        /// two-argument DbPermissions from the IntegratedSecurity flag.
        /// </summary>
        public dbMgrBase(string srvName, string dbName)
        {
            this.srvName = srvName;
            this.dbName = dbName;
            connStr = new PhdSqlConnStrCl(srvName, dbName, true);
            connStr.IntegratedSecurity = true;
        }   // constructor

        /// <summary>
        /// SQL login: the same credentials go into connStr, then into each DbPermissions and into
        /// DropDatabase's master connection.
        /// </summary>
        public dbMgrBase(string srvName, string dbName, string userName, string pw)
        {
            this.srvName = srvName;
            this.dbName = dbName;
            this.userName = userName;
            this.pw = pw;
            connStr = new PhdSqlConnStrCl(srvName, dbName, true);
            connStr.IntegratedSecurity = false;
            connStr.UserName = userName;
            connStr.PassW = pw;
        }   // constructor

        /// <summary>
        /// Each permission method builds a fresh DbPermissions with the same login choice as
        /// connStr and asks it one question; nothing is cached between calls.
        /// </summary>
        public bool hasBackupPermission()
        {
            DbPermissions perm;
            if (connStr.IntegratedSecurity)
            {
                perm = new DbPermissions(srvName, dbName);
            }
            else perm = new DbPermissions(srvName, dbName, userName, pw);
            return perm.HasBackupDbPermission();
        } // has backup permission

        public bool hasRestorePermission()
        {
            DbPermissions perm;
            if (connStr.IntegratedSecurity)
            {
                perm = new DbPermissions(srvName, dbName);
            }
            else perm = new DbPermissions(srvName, dbName, userName, pw);
            return perm.HasRestorePermission();
        } // has restore permission

        public bool hasCreateDatabasePermission()
        {
            DbPermissions perm;
            if (connStr.IntegratedSecurity)
            {
                perm = new DbPermissions(srvName, dbName);
            }
            else perm = new DbPermissions(srvName, dbName, userName, pw);
            return perm.HasBaseCreatePermission();
        }   // has only create database permission.

        /// <summary>
        /// An empty directoryPath means the default backup folder, which may trigger the SMO
        /// lookup. The rules read include explicit and inherited entries, resolved to NT account
        /// names.
        /// </summary>
        public bool CheckBackupFolderPermissions(string directoryPath = "")
        {
            bool status = false;
            try
            {
                System.Security.AccessControl.DirectorySecurity ds;
                if (directoryPath == "")
                    ds = System.IO.Directory.GetAccessControl(DefaultBackupPath);
                else ds = System.IO.Directory.GetAccessControl(directoryPath);
                foreach (FileSystemAccessRule rule in ds.GetAccessRules(true, true, typeof(System.Security.Principal.NTAccount)))
                {
                    // Make sure we have Full Control, no other access is enough
                    status = checkRuleFull(rule);
                    // An allow rule holding every FullControl bit ends the search with true and
                    // UserAccess set to FullControl.
                    if (status) break;

                    // if rule is write then have some access; get out if full is included
                    if (checkRuleReadWrite(rule) && userAccess == 0)// exit if full
                    {
                        status = true;
                        break;  // exit if some
                    }
                } // end for each rule
            }   // try

            catch (System.Exception)
            {
                // A missing folder or an access list that cannot be read lands here and reports no
                // access.
                status = false;
            }   // catch

            return status;
        }   // check folder access

        private bool checkRuleReadWrite(FileSystemAccessRule rule)
        {
            bool status = true;

            // Check if read/write or list
            if ((rule.FileSystemRights & (FileSystemRights.Write | FileSystemRights.CreateFiles | FileSystemRights.CreateDirectories)) > 0)
            {
                // Any of Write, CreateFiles or CreateDirectories in the rule counts as write
                // access.
                this.UserAccess = this.userAccess & FileSystemRights.Write;
                status = true;
            }

            // Check if read/list
            if ((rule.FileSystemRights & FileSystemRights.Read) > 0)
            {
                // Any Read bit in the rule counts as read access.
                this.UserAccess = this.userAccess & FileSystemRights.Read;
                status = true;
            }

            return status;
        }   // check rule

        /// <summary>
        /// Only an allow rule carrying all of the FullControl bits sets full control.
        /// </summary>
        private bool checkRuleFull(FileSystemAccessRule rule)
        {
            // A deny rule, or an allow rule missing any FullControl bit, returns false and leaves
            // UserAccess as it was.
            bool status = false;

            if (rule.AccessControlType == AccessControlType.Allow && (rule.FileSystemRights & FileSystemRights.FullControl) == FileSystemRights.FullControl)
            {
                this.UserAccess = FileSystemRights.FullControl;
                status = true;
            }
            return status;
        }

        public phdBaseListCl<BackupFiles> getBackupFiles()
        {
            IPhdAdo localAdo;
            PhdSqlConnStrCl bkupStr = new PhdSqlConnStrCl();
            phdBaseListCl<BackupFiles> readList = new phdBaseListCl<BackupFiles>();

            // Without access an empty list comes back and no query runs; reading UserAccess here
            // may run the folder check first.
            if (!doesUserHaveAccess()) return new phdBaseListCl<BackupFiles>();
            // This read uses the program's default connection string, not this manager's login,
            // under the label backupFiles that finally destroys.
            bkupStr = phdSqlDalCl.GetDefaultConnStr();
            localAdo = phdSqlDalCl.CreatePhdSqlDal("backupFiles", bkupStr);
            setupBkFileRead(localAdo);
            try
            {
                localAdo.openConnection();
                localAdo.ExecuteReader();
                readRows(ref readList, localAdo);
            }

            catch (System.Exception ex)
            {
                // Operator needs to see the exact message in this instance.
                throw new System.Exception("Read of backup files failed. " + ex.Message);
            }
            finally
            {
                // The connection closes and the labeled data access is destroyed on success and
                // failure alike.
                if (localAdo.State != ConnectionState.Closed) localAdo.closeConnection();
                phdSqlDalCl.DestroyPhdSqlDal("backupFiles");
            }

            return readList;
        }   // get backup files

        /// <summary>
        /// Each row's first column is a file name; the full path joins it to defaultBackupPath with
        /// a backslash, so D:\Bak and Sales.bak give D:\Bak\Sales.bak, and the date is that path's
        /// creation time read through the local file system.
        /// </summary>
        void readRows(ref phdBaseListCl<BackupFiles> readList, IPhdAdo ado)
        {
            while (ado.Read())
            {
                BackupFiles bkup = new BackupFiles();
                bkup.DatabaseName = String.Empty;
                bkup.displayName = ado.GetString(0).Trim();
                bkup.fullName = this.defaultBackupPath + "\\" + bkup.displayName;
                bkup.backupDate = System.IO.File.GetCreationTime(bkup.fullName);
                readList.AddFromRead(bkup);
            }
        }
        void setupBkFileRead(IPhdAdo ado)
        {
            ado.clearParameters();
            // The procedure gets the field as it stands, so DefaultBackupPath must already have
            // filled it for a real path to be sent.
            ado.AddInputParameter<string>("@inDefaultPath", this.defaultBackupPath);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "corp.readBackupFilePaths";
        }

        public phdBaseListCl<dbMgrDbNames> getDatabaseNames()
        {
            phdBaseListCl<dbMgrDbNames> readList = new phdBaseListCl<dbMgrDbNames>();

            // Creates ado on first use, then points it at the stored procedure; any failure is
            // rethrown with the original as the inner exception.
            prepReadDbBNames();
            try
            {
                ado.openConnection();
                ado.ExecuteReader();
                readDbNames(ref readList);
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("Unable to load the database names.", ex);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed) ado.closeConnection();
            }

            return readList;
        }

        void readDbNames(ref phdBaseListCl<dbMgrDbNames> readList)
        {
            while (ado.Read())
            {
                dbMgrDbNames dbRead = fillStruc();
                readList.AddFromRead(dbRead);
            }
        }

        void prepReadDbBNames()
        {
            if (ado == null)
                makeDataAccess();
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "corp.readDbNames";    // reads data from master
            ado.clearParameters();
        }

        public bool DeleteBackup(string filePath)
        {
            // A file already absent counts as deleted and returns true; false comes only when the
            // file is still there after Delete. Exceptions from File.Delete are not caught.
            bool status = true;
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
                if (File.Exists(filePath)) status = false;
            }
            return status;
        }

        /// <summary>
        /// Connects to master with this manager's login, so the target database is not in use by
        /// this connection. Setting single user with rollback immediate ends other sessions first;
        /// any failure returns false.
        /// </summary>
        public bool DropDatabase(string dbName)
        {
            bool status = true;
            IPhdAdo localado;
            PhdSqlConnStrCl localCs = new PhdSqlConnStrCl(connStr.SrvLabel, "master", true);
            localCs.IntegratedSecurity = connStr.IntegratedSecurity;
            localCs.UserName = connStr.UserName;
            localCs.PassW = connStr.PassW;
            // The label dropDb pairs this creation with DestroyPhdSqlDal in finally.
            localado = phdSqlDalCl.CreatePhdSqlDal("dropDb", localCs);
            localado.clearParameters();
            localado.CmdType = CommandType.Text;

            // Doubling ] inside brackets and ' inside quotes keeps the name whole: a]b becomes
            // [a]]b], and O'Neil becomes N'O''Neil'. The batch runs in order: single user, back to
            // multi user, clear msdb backup history, drop.
            localado.CmdText = "alter database [" + sqlIdentifier(dbName) + "] set single_user with rollback immediate;"
                              + "alter database [" + sqlIdentifier(dbName) + "] set multi_user;"
                              + "exec msdb.dbo.sp_delete_database_backuphistory @database_name = N'" + sqlLiteral(dbName) + "';"
                              + "drop database [" + sqlIdentifier(dbName) + "]; ";

            try
            {
                localado.openConnection();
                // Any failure, including a name that does not exist, returns false instead of
                // throwing.
                localado.ExecuteNonQuery();
            }
            catch (System.Exception)
            {
                status = false;
            }
            finally
            {
                if (localado.State != ConnectionState.Closed) localado.closeConnection();
                phdSqlDalCl.DestroyPhdSqlDal("dropDb");
            }
            return status;
        }

        public bool doesDbExist(string dbName)
        {
            bool exists = false;

            // Creates the shared ado on first use, as prepReadDbBNames does.
            if (ado == null)
                makeDataAccess();
            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            ado.CmdText = "select db_id('" + sqlLiteral(dbName) + "')";

            ado.openConnection();
            ado.ExecuteReader();
            // db_id gives NULL for an unknown name, so the DBNull test must come before GetInt32.
            if (ado.Read() && !(ado.GetValue(0) is DBNull) && ado.GetInt32(0) > 0)
                exists = true;

            ado.closeConnection();
            return exists;
        }

        protected bool readRecoveryMode(string dbName = "")
        {
            byte retCode = 0;
            bool status = false;
            string cmdTxt = @"select d.recovery_model
          from sys.databases d
          where name = '#dbName#'; ";

            // ado must already exist; unlike doesDbExist this method does not create it.
            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            // An empty name reads the PhdReports database.
            if (dbName == String.Empty)
                ado.CmdText = cmdTxt.Replace("#dbName#", "PhdReports");
            else ado.CmdText = cmdTxt.Replace("#dbName#", sqlLiteral(dbName));
            try
            {
                ado.openConnection();
                ado.ExecuteReader();
                // With no matching row retCode stays 0, which is no model, so the result is false.
                if (ado.Read())
                {
                    retCode = ado.GetByte(0);
                }
            }
            catch (System.Exception)
            {
                throw new System.Exception("Cannot read");
            }
            finally
            {
                if (ado.State != ConnectionState.Closed) ado.closeConnection();
            }

            // 3 is the simple recovery model (see recoveryModelEnum). status starts false, so only
            // the simple model returns true.
            if (retCode == (int)recoveryModelEnum.simple)   // simple
                status = true;
            return status;
        }   // read recovery mode

        private bool doesUserHaveAccess()
        {
            bool status = false;
            // FullControl or no recorded rights (0) count as access; any other mix, such as read
            // and write without full control, returns false.
            if (UserAccess == FileSystemRights.FullControl)
                status = true;
            else if (UserAccess == 0)
                status = true;
            return status;
        }

        void setBackupPath()
        {
            // Asks SMO, over the same connection string, for the server's default backup folder.
            PhdSmoBase smo = new PhdSmoBase(connStr);
            DefaultBackupPath = smo.DefaultBackupPath;
        }

        /// <summary>
        /// Columns by position: 0 full name, 1 display name, 2 owner, 3 creation date; the strings
        /// are trimmed.
        /// </summary>
        dbMgrDbNames fillStruc()
        {
            dbMgrDbNames retStruc = new dbMgrDbNames();
            retStruc.FullName = ado.GetString(0).Trim();
            retStruc.DisplayName = ado.GetString(1).Trim();
            retStruc.Owner = ado.GetString(2).Trim();
            retStruc.CreationDate = ado.GetDateTime(3);
            return retStruc;
        }

        protected void makeDataAccess()
        {
            // Builds unlabeled data access on this manager's connection string, unlike the labeled
            // per-call ones.
            ado = phdSqlDalCl.CreatePhdSqlDal(connStr);
        }

        protected static string sqlLiteral(string value)
        {
            // Doubles single quotes for use inside a quoted SQL literal; null becomes empty, and
            // O'Neil gives O''Neil.
            return (value ?? String.Empty).Replace("'", "''");
        }

        protected static string sqlIdentifier(string value)
        {
            // Doubles ] for use inside a bracketed SQL identifier; null becomes empty, and a]b
            // gives a]]b.
            return (value ?? String.Empty).Replace("]", "]]");
        }

        /// <summary>
        /// Returns true when the backup or restore must not proceed: another one holds the handle,
        /// or the handle could not be set. Needs errors to be non-null; dbMgrBackup and
        /// dbMgrRestore set it.
        /// </summary>
        protected bool setupWaitHandle()
        {
            bool retStatus = false;
            bool hWaitWasCreated;
            string appId = TableIdCl.AppId.ToString().Replace("-", "");   // dashes are not allowed. guid matches db

            try
            {
                // The name joins a fixed prefix to the dashless app id, so each app id has its own
                // handle.
                hWait = new PhdWaitHandle("BackupRestoreNaae" + appId, false, out hWaitWasCreated);
                if (!hWaitWasCreated)
                {
                    // Another backup or restore holds the handle; this one lets go of it so the
                    // lock ends when that operation ends.
                    hWait.closeWaitHandle();
                    errors.Add("A backup or restore is already in progress, please wait until that process completes.");
                    retStatus = true;
                }       // wait handle already existed
            }   //try
            catch (System.Exception ex)
            {
                errors.Add("Synchronization could not be set, System Error -> " + ex.Message);
                retStatus = true;
            }
            return retStatus;   // hwait is created and events are open.
        }   // setup hWait
    }   // db support class for backup and restore
}   // namespace
