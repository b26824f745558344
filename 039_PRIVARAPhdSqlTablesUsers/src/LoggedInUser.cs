/*
 * Records the current user's login in a server-side table keyed by a login Guid, and removes it
 * when the session ends. setLoggedInUser(Guid) first compares the default connection target with a
 * static snapshot shared by every instance. If they differ, it deletes the old guid row from the
 * old target, then stores the new guid through setUserGuid. It then starts a background watcher
 * that deletes the row once a named wait handle is acquired or abandoned. Callers and the watcher
 * share one ado, so every use of it is serialized under adoLock.
 */
using System;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Users
{
    public class LoggedInUser
    {
        /// <summary>
        /// Static, so the first instance constructed primes it and checkPrior re-primes it.
        /// checkPrior compares only SrvLabel, DataBaseLabel and UserName, so differences in PassW
        /// or IntegratedSecurity do not trigger a delete.
        /// </summary>
        private static PhdSqlConnStrCl priorConnStr;
        private IPhdAdo ado;
        private readonly object adoLock = new object();
        private CurrentUserClass cu;

        public LoggedInUser()
        {
            this.ado = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(true, "Logged In User");
            this.cu = CurrentUserClass.Instance;

            if (priorConnStr == null) { primePriorConnStr(); }
        }
        /// <summary>
        /// A running watcher thread references this instance through its delegate, so this
        /// finalizer cannot run while that thread is alive.
        /// </summary>
        ~LoggedInUser() { TableIdCl.removeFromList(this.ado); }

        #region Prior Conn Str Functions
        /// <summary>
        /// Copies each field into the static snapshot, so checkPrior later compares against the
        /// values as they were here.
        /// </summary>
        private void primePriorConnStr()
        { 
            if(priorConnStr == null) { priorConnStr = new PhdSqlConnStrCl(); }

            PhdSqlConnStrCl connStr = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.GetDefaultConnStr();
            priorConnStr.SrvLabel = connStr.SrvLabel;
            priorConnStr.DataBaseLabel = connStr.DataBaseLabel;
            priorConnStr.UserName = connStr.UserName;
            priorConnStr.PassW = connStr.PassW;
            priorConnStr.IntegratedSecurity = connStr.IntegratedSecurity;
        }
        #endregion Prior Conn Str Functions

        #region External Functions
        /// <summary>
        /// Re-records the existing LoginGuid without checking the prior target or starting a
        /// watcher.
        /// </summary>
        public void setLoggedInUser()
        {
            setUserGuid();
        }
        public void setLoggedInUser(Guid g, bool useThread = true)
        {
            // Must run before LoginGuid is replaced: deletePriorUser deletes by cu.LoginGuid,
            // which at this point is still the previous session's guid.
            checkPrior();

            this.cu.LoginGuid = g;
            setUserGuid();
            // Each call starts a new watcher thread; IsBackground keeps it from holding the
            // process open while it waits.
            System.Threading.Thread thread = new System.Threading.Thread(ThreadFunc) { IsBackground = true };
            thread.Start(g);
        }
        #endregion External Functions

        #region Thread Function
        private void checkPrior()
        {
            PhdSqlConnStrCl connStr;
            bool delYes = false;
            
            connStr = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.GetDefaultConnStr();

            if (priorConnStr.SrvLabel != connStr.SrvLabel) { delYes = true; }
            if (priorConnStr.DataBaseLabel != connStr.DataBaseLabel) { delYes = true; }
            if (priorConnStr.UserName != connStr.UserName) { delYes = true; }

            if (delYes)
            {
                // Deleting before re-priming means the old row is removed from the old target,
                // since deletePriorUser connects with priorConnStr.
                deletePriorUser();
                primePriorConnStr();
            }
        }
        private void deletePriorUser()
        {
            // A separate ado named priorUser, destroyed in finally, so this delete does not touch
            // the shared ado or adoLock.
            IPhdAdo tmpAdo = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal("priorUser", priorConnStr);
            tmpAdo.clearParameters();
            tmpAdo.AddInputParameter<Guid>("inGuid", this.cu.LoginGuid);
            tmpAdo.CmdType = System.Data.CommandType.StoredProcedure;
            tmpAdo.CmdText = "phdUser.DeleteLoggedInUser";
            try
            {
                tmpAdo.openConnection();
                tmpAdo.ExecuteNonQuery();
            }
            catch (Exception xc)
            {
                throw new Exception("Unable to Delete the Logged In User.", xc);
            }
            finally
            {
                if (tmpAdo.State != System.Data.ConnectionState.Closed) { tmpAdo.closeConnection(); }
                PRIVARA.PhdSql.CreateDal.phdSqlDalCl.DestroyPhdSqlDal("priorUser");
            }
        }
        // this is how receving application tells user has been deleted...
        private void ThreadFunc(object data)
        {
            // The handle name is UserMutex followed by the guid's 32 hex digits with its four
            // dashes removed, so each login guid gets its own handle.
            Guid g = (Guid)data;
            PhdWaitHandle userMutex = new PhdWaitHandle("UserMutex" + g.ToString().Replace("-", ""));
            try
            {
                // unless other app closed improperly, the thread should block indefinately and cause no memory leak.
                userMutex.WaitFor(-1);
                // Every exit path ends in deleteUserGuid. In the catch blocks its own failures are
                // swallowed, because an unhandled exception on this background thread would end
                // the process.
                deleteUserGuid(g);
                userMutex.Reset();
            }
            catch (System.Threading.AbandonedMutexException)
            {
                // the application that held this mutex died so it can be cleaned up
                try { deleteUserGuid(g); }
                catch (Exception) { }
            }
            catch (Exception)
            {
                // Something else went wrong
                try { deleteUserGuid(g); }
                catch (Exception) { }
            }
        }
        #endregion Thead Function

        #region Actions
        /// <summary>
        /// Columns are read by fixed position: 0 as the int user id, 1 as a trimmed string, 2 as
        /// the Guid. With anyCheck the loop stops at the first row belonging to another user.
        /// </summary>
        public phdBaseListCl<LoggedInUserStruc> getLoggedInUsers(bool anyCheck = false)
        {
            phdBaseListCl<LoggedInUserStruc> workList = new phdBaseListCl<LoggedInUserStruc>();
            
            lock (this.adoLock)
            {
                this.ado.clearParameters();

                this.ado.CmdType = System.Data.CommandType.StoredProcedure;
                this.ado.CmdText = "phdUser.ReadLoggedInuSers";

                try
                {
                    this.ado.openConnection();
                    this.ado.ExecuteReader();
                    while (this.ado.Read())
                    {
                        LoggedInUserStruc user;
                        int tmpId = this.ado.GetInt32(0);
                        // Filtering is by user id, so other sessions of the current user are
                        // excluded as well.
                        if (tmpId != this.cu.CurrentUserId)
                        {
                            user = new LoggedInUserStruc(tmpId, this.ado.GetString(1).Trim(), this.ado.GetGuid(2));
                            workList.Add(user);

                            if (anyCheck) { break; }
                        }
                    }
                }
                catch (Exception xc)
                {
                    throw new Exception("Unable to load the list of logged in users.", xc);
                }
                finally
                {
                    if (this.ado.State != System.Data.ConnectionState.Closed) { this.ado.closeConnection(); }
                }
            }

            return workList;
        }
        /// <summary>
        /// True when getLoggedInUsers(true) returns its one row, meaning at least one other user id
        /// is logged in.
        /// </summary>
        public bool AnyUserLoggedIn() 
        {
            bool userLoggedIn = false;
            
            phdBaseListCl<LoggedInUserStruc> workList = getLoggedInUsers(true);
            if (workList.Count > 0) { userLoggedIn = true; }
            
            return userLoggedIn;
        }
        #endregion Actions

        #region SetUserSql
        private void setUserGuid()
        {
            // The lock keeps this parameter setup and execute from interleaving with the watcher
            // thread's delete on the same ado.
            lock (this.adoLock)
            {
                this.ado.clearParameters();
                this.ado.AddInputParameter("inUserId", this.cu.CurrentUserId);
                this.ado.AddInputParameter<Guid>("inGuid", this.cu.LoginGuid);
                this.ado.AddInputParameter("inCaseId", this.cu.CurrentCaseId);

                this.ado.CmdType = System.Data.CommandType.StoredProcedure;
                this.ado.CmdText = "phdUser.setUserGuid";

                try
                {
                    this.ado.openConnection();
                    this.ado.ExecuteNonQuery();
                }
                catch (Exception xc)
                {
                    throw new Exception("Unable to update the Logged In Users Table.", xc);
                }
                finally
                {
                    if (this.ado.State != System.Data.ConnectionState.Closed) { this.ado.closeConnection(); }
                }
            }

            return;
        }
        /// <summary>
        /// Deletes by LoginGuid, so it must be called before the guid is replaced. The watcher
        /// thread deletes its own guid through the same ado, under a lock.
        /// </summary>
        public void DeleteUser()
        {
            deleteUserGuid(this.cu.LoginGuid);
        }
        /// <summary>
        /// Takes the guid as an argument, so the watcher deletes its own login's row even if
        /// cu.LoginGuid has changed since.
        /// </summary>
        private void deleteUserGuid(Guid g)
        {
            lock (this.adoLock)
            {
                this.ado.clearParameters();
 
                this.ado.AddInputParameter<Guid>("inGuid", g);

                this.ado.CmdType = System.Data.CommandType.StoredProcedure;
                this.ado.CmdText = "phdUser.DeleteLoggedInUser";
                try
                {
                    this.ado.openConnection();
                    this.ado.ExecuteNonQuery();
                }
                catch (Exception xc)
                {
                    throw new Exception("Unable to Delete the Logged In User.", xc);
                }
                finally
                {
                    if (this.ado.State != System.Data.ConnectionState.Closed) { this.ado.closeConnection(); }
                }
            }

            return;        
        }
        #endregion SetUserSql
    }
}
