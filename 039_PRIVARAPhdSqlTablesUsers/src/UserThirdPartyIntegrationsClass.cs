/*
 * Reads and writes the current user's third-party integration entries (label, executable, command
 * arguments, run-time folder, notes and icon) through one shared instance. getAll runs a stored
 * procedure filtered by the current user's id and fills the base workList one row at a time.
 * setById writes one record and setAll writes the whole list, each choosing insert, update or
 * delete from the record's Status. Inserts and changes go through one upsert procedure whose
 * scalar result becomes the IntegrationId, while deletes use inline SQL keyed by UserId and
 * IntegrationId. The write helpers run inside a transactional connection that the calling method
 * has already opened.
 */
#region Using directives

using System;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;
using System.Data;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
#endregion
namespace PRIVARA.PhdSql.Tables.Users
{
    public class UserThirdPartyIntegrationsClass : phdSqlBaseTable<UserThirdPartyIntegrationStruc>
    {
        #region setup

        /// <summary>
        /// Created once when the type is initialized; because the constructor is internal, code
        /// outside this assembly reaches the class only through UserThirdPartyIntegrationsInstance.
        /// </summary>
        static readonly UserThirdPartyIntegrationsClass instance = new UserThirdPartyIntegrationsClass();

        /// <summary>
        /// Captured when the instance is built; PrepRead reads CurrentUserId from it on every
        /// getAll.
        /// </summary>
        CurrentUserClass currentUser = CurrentUserClass.Instance;

        string currentDbName;

        public static UserThirdPartyIntegrationsClass UserThirdPartyIntegrationsInstance
        {
            get
            {
                return instance;
            }
        }

        internal UserThirdPartyIntegrationsClass()
        {

        }

        #endregion Setup

        #region Read Methods

        public override phdBaseListCl<UserThirdPartyIntegrationStruc> getAll()
        {
            bool TransRunning = false;
            PhdSqlConnStrCl connStr;

            connStr = phdSqlDalCl.GetDefaultConnStr();
            // currentDbName is refreshed from the default connection string's label on each call.
            currentDbName = connStr.DataBaseLabel;

            this.PrepRead();
            base.Clear();

            try
            {
                TransRunning = base.OpenConn(false);
                this.ReadRows();
            }
            catch (Exception e)
            {

                throw new Exception("Unable to read the Third Party Integrations.", e);
            }
            finally
            {
                base.CloseConn(TransRunning, false);
            }

            // Returns the base workList itself, so the caller and later calls share the same list.
            return workList;
        }


        private void PrepRead()
        {
            base.PhdAdoClass.clearParameters();
            // Filters the read by the current user's id.
            base.PhdAdoClass.AddInputParameter("@inUserId", currentUser.CurrentUserId);

            base.PhdAdoClass.CmdType = CommandType.StoredProcedure;
            base.PhdAdoClass.CmdText = "phdUsers.phdUser.readThirdPartyIntegrations";
        }

        private void ReadRows()
        {
            base.PhdAdoClass.ExecuteReader();

            this.PrimeOrdinals();

            while (base.PhdAdoClass.Read())
            {
                // A fresh workStruct is built for each row before it is added.
                this.fillWorkStruct();
                workList.AddFromRead(workStruct);
            }
        }


        protected
            override void fillWorkStruct()
        {
            workStruct = new UserThirdPartyIntegrationStruc();

            workStruct.UserId = base.PhdAdoClass.GetInt32(ThirdPartyIntegrationOrdinals.UserIdPos);

            workStruct.IntegrationId = base.PhdAdoClass.GetInt32(ThirdPartyIntegrationOrdinals.IntegrationIdPos);

            workStruct.Label = base.PhdAdoClass.GetString(ThirdPartyIntegrationOrdinals.LabelPos).Trim();

            workStruct.Executable = base.PhdAdoClass.GetString(ThirdPartyIntegrationOrdinals.ExecutablePos).Trim();

            workStruct.CmdArgs = base.PhdAdoClass.GetString(ThirdPartyIntegrationOrdinals.CmdArgsPos).Trim();

            workStruct.RunTimeFolder = base.PhdAdoClass.GetString(ThirdPartyIntegrationOrdinals.RunTimeFolderPos).Trim();

            workStruct.Notes = base.PhdAdoClass.GetString(ThirdPartyIntegrationOrdinals.NotesPos).Trim();

            workStruct.Icon = base.PhdAdoClass.GetString(ThirdPartyIntegrationOrdinals.IconPos).Trim();
        }

        /// <summary>
        /// Sets the variables for accessing the dataReader result set columns
        /// </summary>
        private void PrimeOrdinals()
        {
            // Positions go into static members of ThirdPartyIntegrationOrdinals and are refreshed
            // on each read before fillWorkStruct uses them.
            ThirdPartyIntegrationOrdinals.UserIdPos = base.PhdAdoClass.GetOrdinal("UserId");
            ThirdPartyIntegrationOrdinals.IntegrationIdPos = base.PhdAdoClass.GetOrdinal("IntegrationId");
            ThirdPartyIntegrationOrdinals.LabelPos = base.PhdAdoClass.GetOrdinal("Label");
            ThirdPartyIntegrationOrdinals.ExecutablePos = base.PhdAdoClass.GetOrdinal("Executable");
            ThirdPartyIntegrationOrdinals.CmdArgsPos = base.PhdAdoClass.GetOrdinal("CmdArgs");
            ThirdPartyIntegrationOrdinals.RunTimeFolderPos = base.PhdAdoClass.GetOrdinal("RunTimeFolder");
            ThirdPartyIntegrationOrdinals.NotesPos = base.PhdAdoClass.GetOrdinal("Notes");
            ThirdPartyIntegrationOrdinals.IconPos = base.PhdAdoClass.GetOrdinal("Icon");
        }

        #endregion Read Methods

        #region Write Methods

        /// <summary>
        /// Writes one record according to its Status in a transactional connection. Insert and
        /// Change upsert and return the struc marked Clean with its IntegrationId; Delete removes
        /// the row and returns an empty struc; any other status returns the struc unchanged without
        /// running a command.
        /// </summary>
        public override UserThirdPartyIntegrationStruc setById(UserThirdPartyIntegrationStruc struc)
        {
            // CloseConn runs in finally, so an exception from the switch still closes the
            // connection, rolling back.
            bool TransRunning = base.OpenConn(true);
            UserThirdPartyIntegrationStruc returnStruc;
            try
            {
            switch (struc.Status)
            {
                case RecordStatus.Insert:
                    struc.IntegrationId = UpsertTable(ref struc, PhdAdoClass);
                    returnStruc = struc;
                    break;
                case RecordStatus.Change:
                    UpsertTable(ref struc, PhdAdoClass);
                    returnStruc = struc;
                    break;
                case RecordStatus.Delete:
                    deleteByPk(struc);
                    returnStruc = new UserThirdPartyIntegrationStruc();
                    break;
                default:
                    returnStruc = struc;
                    break;
            }
            }
            catch (Exception)
            {
                // Flags the failure for CloseConn, then rethrows with a bare throw, so the caller
                // receives the original exception and stack trace.
                base.PhdAdoClass.TransactionError = true;
                throw;
            }
            finally
            {
                base.CloseConn(TransRunning, true);
            }
            return returnStruc;
        }

        /// <summary>
        /// Runs on the connection the caller opened; it neither opens nor closes one.
        /// </summary>
        private void deleteByPk(UserThirdPartyIntegrationStruc struc)
        {
            base.PhdAdoClass.clearParameters();
            base.PhdAdoClass.AddInputParameter("inUserId", struc.UserId);
            base.PhdAdoClass.AddInputParameter("inIntegrationId", struc.IntegrationId);
            base.PhdAdoClass.CmdType = CommandType.Text;
            base.PhdAdoClass.CmdText = "delete from phdUsers.phdUser.ThirdPartyIntegration where UserId = @inUserId and IntegrationId = @inIntegrationId;";
            try
            {
                base.PhdAdoClass.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Applies every pending change in one transactional connection. It first deletes each
        /// entry in DeletedList, then walks workList from the end, upserting Insert and Change
        /// entries and deleting Delete entries; other statuses are skipped.
        /// </summary>
        public override void setAll()
        {
            UserThirdPartyIntegrationStruc savStruc = new UserThirdPartyIntegrationStruc();
            bool TransRunning = false;
            try
            {
                TransRunning = base.OpenConn(true);
                removeDeleteList();
                for (int x = workList.Count - 1; x >= 0; x--)
                {
                    savStruc = this.workList[x];
                    switch (savStruc.Status)
                    {
                        case RecordStatus.Insert:
                            savStruc.IntegrationId = UpsertTable(ref savStruc, base.PhdAdoClass);
                            // Writing savStruc back keeps the new IntegrationId and Clean status
                            // in the list entry, whether the element type is a class or a value
                            // type.
                            this.workList[x] = savStruc;
                            break;

                        case RecordStatus.Change:
                            UpsertTable(ref savStruc, base.PhdAdoClass);
                            this.workList[x] = savStruc;
                            break;

                        case RecordStatus.Delete:
                            deleteByPk(savStruc);
                            break;
                    }
                }

            }
            catch (Exception e)
            {
                // Flags the failure so CloseConn in the finally block sees it.
                base.PhdAdoClass.TransactionError = true;
                throw new Exception(e.Message);
            }
            finally
            {
                base.CloseConn(TransRunning, true);
            }
        }

        private void removeDeleteList()
        {

            for (int x = workList.DeletedList.Count - 1; x >= 0; x--)
            {
                UserThirdPartyIntegrationStruc thisStruc = workList.DeletedList[x];
                deleteByPk(thisStruc);
            }

        }




        /// <summary>
        /// The same full parameter set, IntegrationId included, is sent for both inserts and
        /// changes.
        /// </summary>
        private void SetupUpdate(UserThirdPartyIntegrationStruc struc,IPhdAdo phdAdo)
        {
            phdAdo.clearParameters();
            phdAdo.AddInputParameter("@inIntegrationId", struc.IntegrationId);
            phdAdo.AddInputParameter("@inUserId", struc.UserId);
            phdAdo.AddInputParameter("@inLabel", struc.Label);
            phdAdo.AddInputParameter("@inExecutable", struc.Executable);
            phdAdo.AddInputParameter("@inCmdArgs", struc.CmdArgs);
            phdAdo.AddInputParameter("@inRunTimeFolder", struc.RunTimeFolder);
            phdAdo.AddInputParameter("@inNotes", struc.Notes);
            phdAdo.AddInputParameter("@inIcon", struc.Icon);
        }

        /// <summary>
        /// Returns the int scalar from update_ThirdPartyIntegration, also storing it in
        /// struc.IntegrationId and marking the struc Clean; setById and setAll assign the returned
        /// value again.
        /// </summary>
        private int UpsertTable(ref UserThirdPartyIntegrationStruc struc,IPhdAdo phdAdo)
        {
            this.SetupUpdate(struc,phdAdo);

            int id = phdAdo.ExecuterScalar<int>("phdUsers.PhdUser.update_ThirdPartyIntegration", CommandType.StoredProcedure);
            struc.IntegrationId = id;
            struc.Status = RecordStatus.Clean;
            return id;
        }

        #endregion Write Methods
    }
}
