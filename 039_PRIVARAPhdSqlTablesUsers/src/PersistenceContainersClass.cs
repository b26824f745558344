/*
 * Saves and loads per-view, per-form persistence data (a container keyed by ViewId and FormId, its
 * controls, and each control's settings) in SQL Server, and rebuilds it as a nested object graph.
 * Writes flatten the graph into three DataTables built once in the constructor and send them as
 * table-valued parameters to a stored procedure over a transactional connection. Reads run a
 * stored procedure that returns a flat result set with container, control and setting columns on
 * every row, then rebuild the hierarchy by watching for key changes between consecutive rows.
 * Deletes use either inline SQL or a stored procedure. Each database operation resets the shared
 * PhdAdoClass parameters and command text while holding lockObj, then executes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.CreateDal;
using System.Reflection;
using System.Text;

namespace PRIVARA.PhdSql.Tables.Users
{
    [Serializable]
    public class PersistenceContainersClass : phdSqlBaseTable<PersistenceContainersStruc>
    {
        /// <summary>
        /// Serializes use of the single PhdAdoClass command object reached through the base class,
        /// whose parameters, command text and reader every method here shares; each public database
        /// method holds it from parameter setup through execution.
        /// </summary>
        private object lockObj;
        /// <summary>
        /// Work tables are reused for every write. Their column order, fixed in buildTableSchema,
        /// is what the row builders index by position and what the table-valued parameters carry.
        /// </summary>
        private DataTable PersistenceContainersTable;
        private DataTable PersistenceControlsTable;
        private DataTable PersistenceSettingsTable;

        #region constructors

        /// <summary>
        /// Both constructors build the work tables before any write can run, since the fill methods
        /// dereference them.
        /// </summary>
        public PersistenceContainersClass() : base()
        {
            this.setupSqlStatements();
            lockObj = new object();
        }

        public PersistenceContainersClass(string dalLabel) : base(dalLabel)
        {
            this.setupSqlStatements();
            lockObj = new object();
        }

        /// <summary>
        /// If the container exists, it's updated, else it's added.
        /// The Persistence Controls List, the Control Settings, and the Persistence Container are inserted or updated.
        /// </summary>
        /// <param name="struc">The Persistence Container with its Persistence Controls List and the Setting List.</param>
        /// 
        public virtual PersistenceContainersStruc setContainer(PersistenceContainersStruc struc)
        {
            // Opens a transactional connection and sends the whole container, its controls and
            // their settings in one stored procedure call. It returns the same struc, now carrying
            // the ViewId, FormId and control ids that fillPersistenceContainersTable copied down
            // into its children.
            bool TransRunning = false;

            lock (lockObj)
            {
                try
                {
                    // The value OpenConn returns is kept so the finally block hands it back to
                    // CloseConn; it stays false if OpenConn itself throws.
                    TransRunning = base.OpenConn(true);
                    this.UpsertTable(ref struc);
                }
                catch (Exception e)
                {
                    // Setting TransactionError before rethrowing lets CloseConn, which runs next
                    // in finally, see that the work failed.
                    base.PhdAdoClass.TransactionError = true;
                    throw new Exception("Update of the Persistence Containers failed.", e);
                }
                finally
                {
                    base.CloseConn(TransRunning, true);
                }
            }

            return struc;
        }


        public void deleteContainer(int viewId, string formId)
        {
            // Deletes the container row that matches both ViewId and FormId, using inline SQL
            // inside its own transactional connection.
            bool TransRunning = false;

            lock (lockObj)
            {
                // Parameters are set up inside the lock, so two threads sharing this instance
                // cannot overwrite each other's parameters.
                base.PhdAdoClass.clearParameters();

                base.PhdAdoClass.AddInputParameter("inViewId", viewId);
                base.PhdAdoClass.AddInputParameter("inFormId", formId);

                base.PhdAdoClass.CmdType = CommandType.Text; ;
                base.PhdAdoClass.CmdText = @"delete from phdUser.PersistenceContainers 
          where ViewId = @inViewId and 
                FormId = @inFormId; ";

                try
                {
                    TransRunning = base.OpenConn(true);
                    base.PhdAdoClass.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    base.PhdAdoClass.TransactionError = true;
                    throw new Exception("Update of the Persistence Containers failed.", e);
                }
                finally
                {
                    base.CloseConn(TransRunning, true);
                }
            }
        }

        
        /// <summary>
        /// Sends all three tables in one call, so the procedure receives the container, every
        /// control and every setting together. The parameter names and SQL table type names must
        /// match what phdUser.Upsert_Container declares.
        /// </summary>
        private void UpsertTable(ref PersistenceContainersStruc struc)
        {
            fillPersistenceContainersTable(struc);
            // Parameters are cleared after the tables are filled and before the three table
            // parameters are added, so nothing from an earlier command reaches the procedure.
            base.PhdAdoClass.clearParameters();
            base.PhdAdoClass.AddTableParameterByType("@inPersistenceContainersTable", "PhdUser.PersistenceContainersType", this.PersistenceContainersTable);
            base.PhdAdoClass.AddTableParameterByType("@inPersistenceControlsTable", "PhdUser.PersistenceControlsType", this.PersistenceControlsTable);
            base.PhdAdoClass.AddTableParameterByType("@inPersistenceSettingsTable", "PhdUser.PersistenceSettingsType", this.PersistenceSettingsTable);

            base.PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
            base.PhdAdoClass.CmdText = @"phdUser.Upsert_Container";
            base.PhdAdoClass.ExecuteNonQuery();
        }

        /// <summary>
        /// Single-control variant. It sends one control row and the current contents of
        /// PersistenceSettingsTable to phdUser.upsert_Controls, then marks the control Clean once
        /// the call returns without throwing.
        /// </summary>
        private void UpsertTable(ref PersistenceControlsStruc struc)
        {
            fillPersistenceControlsTable(struc);
            base.PhdAdoClass.clearParameters();
            base.PhdAdoClass.AddTableParameterByType("@inPersistenceControlsTable", "PhdUser.PersistenceControlsType", this.PersistenceControlsTable);
            base.PhdAdoClass.AddTableParameterByType("@inPersistenceSettingsTable", "PhdUser.PersistenceSettingsType", this.PersistenceSettingsTable);

            base.PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
            base.PhdAdoClass.CmdText = @"phdUser.upsert_Controls";
            base.PhdAdoClass.ExecuteNonQuery();
            struc.Status = RecordStatus.Clean;
        }


        /// <summary>
        /// Sends one settings row to phdUser.upsert_Settings and marks that setting Clean once the
        /// call returns without throwing.
        /// </summary>
        private void UpsertTable(ref PersistenceSettingsStruc struc)
        {
            fillPersistenceSettingsTable(struc);
            base.PhdAdoClass.clearParameters();
            base.PhdAdoClass.AddTableParameterByType("@inPersistenceSettingsTable", "PhdUser.PersistenceSettingsType", this.PersistenceSettingsTable);

            base.PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
            base.PhdAdoClass.CmdText = @"phdUser.upsert_Settings";
            base.PhdAdoClass.ExecuteNonQuery();
            struc.Status = RecordStatus.Clean;
        }


        /// <summary>
        /// Rebuilds all three work tables for one container: one container row, then for each
        /// control its row followed by its settings rows. Keys are copied downward first, so each
        /// control carries its container's ViewId and FormId, and each setting carries its
        /// control's PersistenceControlId, whatever the caller set. Example: container (7, "F1")
        /// with two controls of two settings each yields 1, 2 and 4 rows.
        /// </summary>
        private void fillPersistenceContainersTable(PersistenceContainersStruc struc)
        {
            // All three tables are emptied first, so rows from an earlier call on this instance
            // are not sent again.
            PersistenceContainersTable.Clear();
            PersistenceControlsTable.Rows.Clear();
            PersistenceSettingsTable.Rows.Clear();

            AddPersistenceContainersdRow(struc);
            for (int x = 0; x < struc.PersistenceControlsList.Count; x++)
            {
                struc.PersistenceControlsList[x].ViewId = struc.ViewId;
                struc.PersistenceControlsList[x].FormId = struc.FormId;
                AddPersistenceControlsdRow(struc.PersistenceControlsList[x]);
                for (int y = 0; y < struc.PersistenceControlsList[x].PersistenceSettingsList.Count; y++)
                {
                    struc.PersistenceControlsList[x].PersistenceSettingsList[y].PersistanceControlId = struc.PersistenceControlsList[x].PersistenceControlId;
                    AddPersistenceSettingsdRow(struc.PersistenceControlsList[x].PersistenceSettingsList[y]);
                }
            }
        }

        private void AddPersistenceContainersdRow(PersistenceContainersStruc struc)
        {
            DataRow newRow = this.PersistenceContainersTable.NewRow();
            // Indexes 0 and 1 follow the ViewId, FormId column order built in buildTableSchema.
            newRow[0] = struc.ViewId;
            newRow[1] = struc.FormId;
            this.PersistenceContainersTable.Rows.Add(newRow);
        }

        /// <summary>
        /// Resets only the controls table, then adds the one control.
        /// </summary>
        private void fillPersistenceControlsTable(PersistenceControlsStruc struc)
        {
            PersistenceControlsTable.Rows.Clear();
            AddPersistenceControlsdRow(struc);
        }

        private void AddPersistenceControlsdRow(PersistenceControlsStruc struc)
        {
            DataRow newRow = this.PersistenceControlsTable.NewRow();
            // Positions 0 to 5 must stay in step with the PersistenceControlsTable columns in
            // buildTableSchema, because table-valued parameter columns are matched by position.
            newRow[0] = struc.ViewId;
            newRow[1] = struc.FormId;
            newRow[2] = struc.PersistenceControlId;
            newRow[3] = struc.SortId;
            newRow[4] = struc.ControlMap;
            newRow[5] = struc.ControlType;

            this.PersistenceControlsTable.Rows.Add(newRow);
        }

        private void fillPersistenceSettingsTable(PersistenceSettingsStruc struc)
        {
            PersistenceSettingsTable.Rows.Clear();
            AddPersistenceSettingsdRow(struc);
        }

        private void AddPersistenceSettingsdRow(PersistenceSettingsStruc struc)
        {
            DataRow newRow = this.PersistenceSettingsTable.NewRow();
            // Positions 0 to 4 follow the PersistenceSettingsTable column order in
            // buildTableSchema.
            newRow[0] = struc.PersistanceControlId;
            newRow[1] = struc.Id;
            newRow[2] = struc.PropertyInfo;
            newRow[3] = struc.Value;
            newRow[4] = struc.ProviderType;

            this.PersistenceSettingsTable.Rows.Add(newRow);
        }

        public PersistenceContainersStruc getContainer(PersistenceContainersStruc struc)
        {
            // Only ViewId and FormId of the given struc are used for the lookup.
            return this.getContainer(struc.ViewId, struc.FormId);
        }

        public PersistenceContainersStruc getContainer(int viewId, string formId)
        {
            // Loads with phdUser.LoadPersistence and returns the first container ReadRows rebuilt,
            // or null when the result set is empty; any further containers are discarded.
            phdBaseListCl<PersistenceContainersStruc> settingsList = new phdBaseListCl<PersistenceContainersStruc>();
            // doTheRead takes the same lock again. C# locks are re-entrant for the owning thread,
            // so the nesting does not deadlock, and the parameters staged here cannot be replaced
            // before the read runs.
            lock (lockObj)
            {
                base.PhdAdoClass.clearParameters();
                base.PhdAdoClass.AddInputParameter("inViewId", viewId);
                base.PhdAdoClass.AddInputParameter("inFormId", formId);
                base.PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure; ;
                base.PhdAdoClass.CmdText = "phdUser.LoadPersistence";
                this.doTheRead(settingsList);
            }

            if (settingsList.Count > 0)
            {
                return settingsList[0];
            }
            else
            {
                return null;
            }
        }

        public PersistenceContainersStruc getContainer(int viewId, string formId, int[] sortIds)
        {
            // Narrows the read by sort ids. One id selects LoadPersistenceBySortId; two or more
            // select LoadPersistenceByTwoSortId with only the first two. Example: {4} calls the
            // single-id procedure with 4, and {4, 9, 12} calls the two-id procedure with 4 and 9.
            // sortIds needs at least one element, or sortIds[0] throws.
            phdBaseListCl<PersistenceContainersStruc> settingsList = new phdBaseListCl<PersistenceContainersStruc>();

            lock (lockObj)
            {
                // workList is created on first use here because clearLists reads its Count.
                if (workList == null)
                    workList = new phdBaseListCl<PersistenceContainersStruc>();

                this.clearLists();

                if (sortIds.Length > 1)
                    this.PrepRead(viewId, formId, sortIds[0], sortIds[1]);
                else
                    this.PrepRead(viewId, formId, sortIds[0]);

                this.doTheRead(settingsList);
            }

            if (settingsList.Count > 0)
            {
                return settingsList[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Only stages parameters and command text; the caller runs doTheRead while still holding
        /// lockObj.
        /// </summary>
        private void PrepRead(int viewId, string formId, int sortId, int secondSortId)
        {
            base.PhdAdoClass.clearParameters();
            base.PhdAdoClass.AddInputParameter("inViewId", viewId);
            base.PhdAdoClass.AddInputParameter("inFormId", formId);
            base.PhdAdoClass.AddInputParameter("inSortId", sortId);
            base.PhdAdoClass.AddInputParameter("inSecondSortId", secondSortId);

            base.PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
            base.PhdAdoClass.CmdText = "phdUser.LoadPersistenceByTwoSortId";

        }

        /// <summary>
        /// Single-sort-id counterpart of the method above; it likewise only stages the command.
        /// </summary>
        private void PrepRead(int viewId, string formId, int sortId)
        {
            base.PhdAdoClass.clearParameters();
            base.PhdAdoClass.AddInputParameter("inViewId", viewId);
            base.PhdAdoClass.AddInputParameter("inFormId", formId);
            base.PhdAdoClass.AddInputParameter("inSortId", sortId);

            base.PhdAdoClass.CmdType = System.Data.CommandType.StoredProcedure;
            base.PhdAdoClass.CmdText = "phdUser.LoadPersistenceBySortId";
        }

        /// <summary>
        /// Builds a cleared, key-only container holding just ViewId and FormId, usable with
        /// getContainer(struc), without any database call.
        /// </summary>
        public PersistenceContainersStruc primePkFields(int inViewId, string inFormId)
        {
            PersistenceContainersStruc returnStruc = new PersistenceContainersStruc();
            returnStruc.Clear();
            returnStruc.ViewId = inViewId;
            returnStruc.FormId = inFormId;
            return returnStruc;
        }

        private void doTheRead(phdBaseListCl<PersistenceContainersStruc> readList)
        {

            // Shared read path. It opens a non-transactional connection, lets ReadRows consume the
            // reader into readList, and closes the connection in finally. No TransactionError is
            // set on failure.
            bool TransRunning = false;

            lock (lockObj)
            {
                // Results go into readList; the base WorkList is only cleared here.
                base.WorkList.Clear();

                try
                {
                    TransRunning = base.OpenConn(false);
                    this.ReadRows(readList);

                }
                catch (Exception e)
                {
                    throw new Exception("Unable to read the Persistence Containers table.", e);
                }
                finally
                {
                    base.CloseConn(TransRunning, false);
                }
            }
        }

        private void ReadRows(phdBaseListCl<PersistenceContainersStruc> readList)
        {
            // Rebuilds the nested graph from rows that each repeat container, control and setting
            // columns. A new container starts when ViewId or FormId differs from the previous row,
            // a new control when PersistenceControlId differs, and a new setting when the setting
            // Id differs. The grouping relies on the procedure returning each container's and each
            // control's rows adjacent. Example: rows (1,"A",c1,s1), (1,"A",c1,s2), (1,"A",c2,s3)
            // give one container, with c1 holding s1 and s2, and c2 holding s3.
            bool NextRow = false;

            int hold_ViewIdPos = 0;
            string hold_FormIdPos = string.Empty;

            Guid hold_pct_PersistenceControlIdPos = Guid.Empty;

            Guid hold_ps_IdPos = Guid.Empty;

            PersistenceContainersStruc thisStruc = null;
            PersistenceControlsStruc thisControlsStruc;
            phdBaseListCl<PersistenceControlsStruc> thisControlsList = null;
            PersistenceSettingsStruc thisSettingsStruc;
            phdBaseListCl<PersistenceSettingsStruc> thisSettingsList = null;

            base.PhdAdoClass.ExecuteReader();
            // Ordinals are looked up after ExecuteReader, since GetOrdinal needs the open reader's
            // schema.
            this.PrimeOrdinals();

            NextRow = base.PhdAdoClass.Read();

            int workInt;
            string workString;
            Guid workGuid;
            Guid workGuid1;

            while (NextRow)
            {
                workInt = base.PhdAdoClass.GetInt32(PersistenceContainersClassConst.pc_ViewIdPos);
                // FormId is trimmed before comparing, matching the trimmed value stored in the
                // struc, so trailing padding does not split one container into two.
                workString = base.PhdAdoClass.GetString(PersistenceContainersClassConst.pc_FormIdPos).Trim();
                if (workInt != hold_ViewIdPos || workString != hold_FormIdPos)
                {
                    thisStruc = this.fillPersistenceContainersWorkStruct();
                    // Controls from later rows attach to this container's list until the container
                    // key changes.
                    thisControlsList = thisStruc.PersistenceControlsList;
                    readList.AddFromRead(thisStruc);
                    hold_ViewIdPos = workInt;
                    hold_FormIdPos = workString;
                }
                workGuid = base.PhdAdoClass.GetGuid(PersistenceContainersClassConst.pct_PersistenceControlIdPos);
                if (workGuid != hold_pct_PersistenceControlIdPos)
                {
                    thisControlsStruc = this.fillPersistenceControlsWorkStruct();
                    thisControlsList.AddFromRead(thisControlsStruc);
                    hold_pct_PersistenceControlIdPos = workGuid;
                    // Settings from later rows go to this control until a different control id
                    // appears.
                    thisSettingsList = thisControlsStruc.PersistenceSettingsList;
                }
                workGuid1 = base.PhdAdoClass.GetGuid(PersistenceContainersClassConst.ps_IdPos);
                if (workGuid1 != hold_ps_IdPos)
                {
                    thisSettingsStruc = this.fillPersistenceSettingsWorkStruct();
                    thisSettingsList.AddFromRead(thisSettingsStruc);
                    hold_ps_IdPos = workGuid1;
                }


                NextRow = base.PhdAdoClass.Read();
            }
        }



        protected PersistenceContainersStruc fillPersistenceContainersWorkStruct()
        {
            // Reads only the key columns of the current row; ReadRows attaches controls
            // afterwards.
            PersistenceContainersStruc thisStruc = new PersistenceContainersStruc();

            thisStruc.ViewId = base.PhdAdoClass.GetInt32(PersistenceContainersClassConst.pc_ViewIdPos);
            thisStruc.FormId = base.PhdAdoClass.GetString(PersistenceContainersClassConst.pc_FormIdPos).Trim();
            return thisStruc;

        }


        protected PersistenceControlsStruc fillPersistenceControlsWorkStruct()
        {
            // Reads the control columns of the current row through the pct_ ordinals and trims
            // every string column.
            PersistenceControlsStruc thisStruc = new PersistenceControlsStruc();

            thisStruc.ViewId = base.PhdAdoClass.GetInt32(PersistenceContainersClassConst.pct_ViewIdPos);
            thisStruc.FormId = base.PhdAdoClass.GetString(PersistenceContainersClassConst.pct_FormIdPos).Trim();
            thisStruc.PersistenceControlId = base.PhdAdoClass.GetGuid(PersistenceContainersClassConst.pct_PersistenceControlIdPos);
            thisStruc.SortId = base.PhdAdoClass.GetInt32(PersistenceContainersClassConst.pct_SortIdPos);
            thisStruc.ControlMap = base.PhdAdoClass.GetString(PersistenceContainersClassConst.pct_ControlMapPos).Trim();
            thisStruc.ControlType = base.PhdAdoClass.GetString(PersistenceContainersClassConst.pct_ControlTypePos).Trim();
            return thisStruc;

        }

        protected PersistenceSettingsStruc fillPersistenceSettingsWorkStruct()
        {
            // Reads the setting columns of the current row through the ps_ ordinals and trims
            // every string column.
            PersistenceSettingsStruc thisStruc = new PersistenceSettingsStruc();

            thisStruc.PersistanceControlId = base.PhdAdoClass.GetGuid(PersistenceContainersClassConst.ps_PersistanceControlIdPos);
            thisStruc.Id = base.PhdAdoClass.GetGuid(PersistenceContainersClassConst.ps_IdPos);
            thisStruc.PropertyInfo = base.PhdAdoClass.GetString(PersistenceContainersClassConst.ps_PropertyInfoPos).Trim();
            thisStruc.Value = base.PhdAdoClass.GetString(PersistenceContainersClassConst.ps_ValuePos).Trim();
            thisStruc.ProviderType = base.PhdAdoClass.GetString(PersistenceContainersClassConst.ps_ProviderTypePos).Trim();

            return thisStruc;
        }

        private void PrimeOrdinals()
        {
            // Column positions are stored in static members of PersistenceContainersClassConst, so
            // they are refreshed on every read and shared by all instances. The fill methods
            // depend on them matching the current reader.
            PersistenceContainersClassConst.pc_ViewIdPos = base.PhdAdoClass.GetOrdinal("pc_ViewId");
            PersistenceContainersClassConst.pc_FormIdPos = base.PhdAdoClass.GetOrdinal("pc_FormId");
            PersistenceContainersClassConst.pct_ViewIdPos = base.PhdAdoClass.GetOrdinal("pct_ViewId");
            PersistenceContainersClassConst.pct_FormIdPos = base.PhdAdoClass.GetOrdinal("pct_FormId");
            PersistenceContainersClassConst.pct_PersistenceControlIdPos = base.PhdAdoClass.GetOrdinal("pct_PersistenceControlId");
            PersistenceContainersClassConst.pct_SortIdPos = base.PhdAdoClass.GetOrdinal("pct_SortId");
            PersistenceContainersClassConst.pct_ControlMapPos = base.PhdAdoClass.GetOrdinal("pct_ControlMap");
            PersistenceContainersClassConst.pct_ControlTypePos = base.PhdAdoClass.GetOrdinal("pct_ControlType");
            PersistenceContainersClassConst.ps_PersistanceControlIdPos = base.PhdAdoClass.GetOrdinal("ps_PersistanceControlId");
            PersistenceContainersClassConst.ps_IdPos = base.PhdAdoClass.GetOrdinal("ps_Id");
            PersistenceContainersClassConst.ps_PropertyInfoPos = base.PhdAdoClass.GetOrdinal("ps_PropertyInfo");
            PersistenceContainersClassConst.ps_ValuePos = base.PhdAdoClass.GetOrdinal("ps_Value");
            PersistenceContainersClassConst.ps_ProviderTypePos = base.PhdAdoClass.GetOrdinal("ps_ProviderType");
        }

        #endregion constructors


        #region delete

        public void DeleteByViewId(int viewId)
        {
            // Removes every container row with the given ViewId, whatever its FormId, using inline
            // SQL in its own transactional connection.
            bool TransRunning = false;

            lock (lockObj)
            {
                this.PhdAdoClass.clearParameters();
                this.PhdAdoClass.AddInputParameter("inViewId", viewId);
                this.PhdAdoClass.CmdType = CommandType.Text;
                this.PhdAdoClass.CmdText = @"delete from phdUser.PersistenceContainers where viewId = @inViewId; ";

                try
                {
                    TransRunning = this.OpenConn(true);
                    this.PhdAdoClass.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    this.PhdAdoClass.TransactionError = true;
                    throw new Exception("Unable to delete the View.", e);
                }
                finally
                {
                    this.CloseConn(TransRunning, true);
                }
            }
        }


        public void DeleteBySortId(int sortId)
        {
            // Deletes from phdUser.PersistenceControls, not PersistenceContainers, matching SortId
            // across all views and forms.
            bool TransRunning = false;

            lock (lockObj)
            {
                this.PhdAdoClass.clearParameters();
                this.PhdAdoClass.AddInputParameter("inSortId", sortId);
                this.PhdAdoClass.CmdType = CommandType.Text;
                this.PhdAdoClass.CmdText 
                    = @"delete from phdUser.PersistenceControls where sortId = @inSortId; ";

                try
                {
                    TransRunning = this.OpenConn(true);
                    this.PhdAdoClass.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    this.PhdAdoClass.TransactionError = true;
                    throw new Exception("Unable to delete the View.", e);
                }
                finally
                {
                    this.CloseConn(TransRunning, true);
                }
            }
        }

        public void DeleteByFormId(string formId)
        {
            // Hands the delete to the phdUser.DeleteByFormId procedure with only the FormId
            // parameter, in its own transactional connection.
            bool TransRunning = false;

            lock (lockObj)
            {
                this.PhdAdoClass.clearParameters();
                this.PhdAdoClass.AddInputParameter("inFormId", formId);
                this.PhdAdoClass.CmdType = CommandType.StoredProcedure;
                this.PhdAdoClass.CmdText = "phdUser.DeleteByFormId " ;

                try
                {
                    TransRunning = this.OpenConn(true);
                    this.PhdAdoClass.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    this.PhdAdoClass.TransactionError = true;
                    throw new Exception("Unable to delete the View for the Form input.", e);
                }
                finally
                {
                    this.CloseConn(TransRunning, true);
                }
            }
        }
        #endregion delete

        #region Setup

        private void setupSqlStatements()
        {
            // Called from both constructors; it sets the base TableName and then builds the three
            // work tables.
            base.TableName = "PersistenceContainers";
            this.buildTableSchema();
        }

        private void clearLists()
        {
            // Empties the nested lists of workList[0] only, then workList itself. workList must be
            // non-null, which getContainer with sort ids ensures before calling.
            if (workList.Count > 0)
            {
                for (int y = 0; y < workList[0].PersistenceControlsList.Count; y++)
                {
                    workList[0].PersistenceControlsList[y].PersistenceSettingsList.Clear();
                    for (int z = 0; z < workList[0].PersistenceControlsList.Count; z++)
                    {
                        workList[0].PersistenceControlsList.Clear();
                    }
                }
                workList.Clear();
            }
        }


        #endregion Setup

        #region table variables


        protected void buildTableSchema()
        {
            // Defines the columns, in order, for the three work tables. This order is what the row
            // builders write by index and what the SQL table types must declare.
            this.PersistenceContainersTable = new DataTable();
            base.buildTableSchema("ViewId", "int", ref PersistenceContainersTable);
            base.buildTableSchema("FormId", "string", ref PersistenceContainersTable);

            this.PersistenceControlsTable = new DataTable();
            base.buildTableSchema("ViewId", "int", ref PersistenceControlsTable);
            base.buildTableSchema("FormId", "string", ref PersistenceControlsTable);
            base.buildTableSchema("PersistenceControlId", "Guid", ref PersistenceControlsTable);
            base.buildTableSchema("SortId", "int", ref PersistenceControlsTable);
            base.buildTableSchema("ControlMap", "string", ref PersistenceControlsTable);
            base.buildTableSchema("ControlType", "string", ref PersistenceControlsTable);

            this.PersistenceSettingsTable = new DataTable();
            base.buildTableSchema("PersistenceControlsId", "Guid", ref PersistenceSettingsTable);
            base.buildTableSchema("Id", "Guid", ref PersistenceSettingsTable);
            base.buildTableSchema("PropertyInfo", "string", ref PersistenceSettingsTable);
            base.buildTableSchema("Value", "string", ref PersistenceSettingsTable);
            base.buildTableSchema("ProviderType", "string", ref PersistenceSettingsTable);
        }
        #endregion table variables

    }
}
