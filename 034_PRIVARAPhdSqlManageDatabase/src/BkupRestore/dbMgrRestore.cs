/*
 * Restores a database from a backup file on a worker thread. RestoreDatabase takes the named wait
 * handle, stores the file path and target name in fields, and starts threadFunc, which runs
 * restoreDb, checks compatibility mode and, when an existing database was replaced, removes its
 * rows from PhdUsers.PhdUser.UserDb. Failures reach the caller only through RestoreDatabaseError,
 * and the handle is set and closed when the thread ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Data;

using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.CreateDal;

using PRIVARA.Constants;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.ManageDatabase.BkupRestore
{
    public class dbMgrRestore: dbMgrBase
    {
        string srcFilePath;
        string nameToRestore;
        /// <summary>
        /// Reset to null at each start; holds the message once the worker thread fails.
        /// </summary>
        public string RestoreDatabaseError { get; private set; }
        /// <summary>
        /// The base connection always goes to master; errors gets its list here so setupWaitHandle
        /// can add to it.
        /// </summary>
        public dbMgrRestore(string srvName) 
            : base(srvName, "master") 
        {
            errors = new List<string>();
        }
        public dbMgrRestore(string srvName, string dbName, string userName, string pw)
            : base(srvName, "master", userName, pw) 
        {
            errors = new List<string>();
        }

        public bool RestoreDatabase(string srcFilePath, string nameToRestore)
        {
            bool status = true;
            
            RestoreDatabaseError = null;
            this.srcFilePath = srcFilePath;
            this.nameToRestore = nameToRestore;
            // A held handle or a handle failure returns false with the reason in Errors, before
            // any thread starts.
            if (setupWaitHandle()) return false;
            Thread workerThread = new Thread(new ParameterizedThreadStart(threadFunc));
            workerThread.Start(this);
            // True only means the worker started; the outcome is known later from
            // RestoreDatabaseError.
            return status;
        }   // restore database

        private void threadFunc(object val)
        {
            dbMgrRestore mgr = (dbMgrRestore)val;
            // The worker reads the path and name from the fields set before Start.
            restoreDb restore = new restoreDb(this.connStr, mgr.srcFilePath);
            restore.DatabaseName = DatabasePrefix.AddPhdToName(mgr.nameToRestore);    
            try
            {
                // An existing target is restored over with replace; a new name is created fresh.
                if (doesDbExist(restore.DatabaseName))
                    restore.ReplaceDatabase = true;
                else restore.ReplaceDatabase = false;
                restore.CreateRestore();
                restore.DotheRestore();
                checkCompatabilityMode();
                // User rows are removed only when an existing database was replaced; an exception
                // there is caught below like a restore failure.
                if (restore.ReplaceDatabase)
                    deleteUserRow(restore.DatabaseName);
                return;

            }
            catch (System.Exception ex)
            {
                RestoreDatabaseError = "Unable to restore the selected database, other users may be connected. " + ex.Message;
                return;

            }
            finally
            {
                // Signals and closes the handle on every exit path, success or failure.
                mgr.hWait.Set();
                mgr.hWait.closeWaitHandle();
            }
        }

        DatabaseUpgradeEnum checkCompatabilityMode()
        {
            compatabilityMode compMode = new compatabilityMode(connStr);
            return compMode.checkCompatability();
        }   // ensure the backup compatability name is set for the right restore mode
        private void deleteUserRow(string dbName)
        {
            IPhdAdo localAdo;
            PhdSqlConnStrCl localCs= new PhdSqlConnStrCl();
            // Uses the program's default connection string, not this manager's login.
            localCs = phdSqlDalCl.GetDefaultConnStr();
            localAdo = phdSqlDalCl.CreatePhdSqlDal(localCs);
            localAdo.clearParameters();
            localAdo.AddInputParameter<int>("dummy", 10);   // placeholder
            localAdo.CmdType = CommandType.Text;
            // Removes every UserDb row whose DatabaseId matches the id of the restored name.
            localAdo.CmdText = "delete from PhdUsers.PhdUser.UserDb\r\n          where DatabaseId = db_id('" + sqlLiteral(dbName) + "');";

            try
            {
                localAdo.openConnection();
                localAdo.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            {
                throw new System.Exception("Unable to remove the User information for the restored database. This information should be removed manually.  Server Error -> " + ex.Message);
            }
            finally
            {
                if (localAdo.State != ConnectionState.Closed) localAdo.closeConnection();
            }
        }
    }   // end dbMgrRestore class
}   // end namespace
