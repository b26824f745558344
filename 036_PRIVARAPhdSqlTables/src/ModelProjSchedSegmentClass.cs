/*
 * Maps rows of the Model.ProjSchedSegment table (an id, a segment id, a month offset and a double
 * product value) to ModelProjSchedSegmentStruc records kept in the base class's work list. Reads
 * build a select from a where clause chosen by primary key, cluster key or foreign key, run it
 * through BaseExecuteReader and merge the results into the work list. Changes made to list entries
 * are queued by the event handlers and written back either one row at a time through setById or in
 * bulk through setAll, which runs deletes, then updates, then inserts as table-valued batches.
 * Public reads and writes serialize on one lock object because they share the connection object
 * PhdAdoClass, its parameters and fields such as SqlStr and TempOrderBy.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;
using System.Data;

namespace PRIVARA.PhdSql.Tables
{
    public class ModelProjSchedSegmentClass : phdSqlBaseTable<ModelProjSchedSegmentStruc>
    {
        /// <summary>
        /// Shared instance built with the parameterless constructor; callers that need a separate
        /// connection label use ModelProjSchedSegmentClassNewInstance instead, which gives an
        /// object with its own lock and work list.
        /// </summary>
        private static readonly ModelProjSchedSegmentClass instance = new ModelProjSchedSegmentClass();

        /// <summary>
        /// Guards the shared PhdAdoClass, its parameter collection and the SQL and order-by fields.
        /// Monitor locks are re-entrant, so overloads that lock and then call another locking
        /// method on the same thread do not deadlock.
        /// </summary>
        private object lockObj;

        public static ModelProjSchedSegmentClass ModelProjSchedSegmentClassInstance
        {
            get { return instance; }
        }

        /// <summary>
        /// Each call builds a fresh object, so nothing is shared with the singleton except what the
        /// base class shares itself.
        /// </summary>
        public static ModelProjSchedSegmentClass ModelProjSchedSegmentClassNewInstance(string dalLabel)
        {
            return new ModelProjSchedSegmentClass(dalLabel);
        }

        public int NextInsertedId
        {
            get { return WorkList.NextInsertedId; }
        }

        internal ModelProjSchedSegmentClass()
            : base()
        {
            // Runs before lockObj is assigned, so setupSqlStatements must not lock.
            setupSqlStatements();
            lockObj = new Object();
        }

        internal ModelProjSchedSegmentClass(String dalLabel)
            : base(dalLabel)
        {
            setupSqlStatements();
            lockObj = new Object();
        }


        /// <summary>
        /// Selects through getByPk with a cleared record. If Clear leaves ModelProjSchedSegmentId
        /// below zero, buildPkWhereClause returns an empty string and the select is not narrowed by
        /// id.
        /// </summary>
        public override phdBaseListCl<ModelProjSchedSegmentStruc> getAll()
        {
            ModelProjSchedSegmentStruc struc = new ModelProjSchedSegmentStruc();
            struc.Clear();
            return getByPk(struc);
        }

        public virtual phdBaseListCl<ModelProjSchedSegmentStruc> getById(ModelProjSchedSegmentStruc struc)
        {
            return getByPk(struc);
        }


        ///<summary>
        ///Get selection based on primary key.
        /// </summary>
        public override phdBaseListCl<ModelProjSchedSegmentStruc> getByPk(ModelProjSchedSegmentStruc struc)
        {
            phdBaseListCl<ModelProjSchedSegmentStruc> _ListStruc = new phdBaseListCl<ModelProjSchedSegmentStruc>();

            // Held across clearing parameters, building SqlStr and reading, so another thread
            // cannot swap the statement or parameters between these steps.
            Monitor.Enter(lockObj);
            try
            {
                PhdAdoClass.clearParameters();
                // buildPkWhereClause yields text such as " (…) " or an empty string, and the base
                // builder turns it into the statement that BaseExecuteReader runs.
                buildPkSelectStatement(buildPkWhereClause(struc));
                
                try
                {
                    BaseExecuteReader(_ListStruc);
                    // Rows are read into the new local list first and then merged into the work
                    // list, so the caller gets only the rows of this select.
                    MergeLists(_ListStruc);
                }
                catch (PhdDbException e)
                {
                    // Rethrown as a new PhdDbException that carries only the message of the caught
                    // one.
                    throw new PhdDbException(e.Message);
                }
                return (_ListStruc);
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
        }


        public virtual phdBaseListCl<ModelProjSchedSegmentStruc> getByPk(ModelProjSchedSegmentStruc struc, String orderBy)
        {
            phdBaseListCl<ModelProjSchedSegmentStruc> result;
            Monitor.Enter(lockObj);
            try
            {
                // TempOrderBy is a field, so the lock keeps it from being changed by another
                // thread before the inner getByPk builds its statement. It is cleared again after
                // a successful call.
                TempOrderBy = orderBy;
                result = getByPk(struc);
                TempOrderBy = String.Empty;
                return result;
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
        }


        ///<summary>
        ///Prime the key fields.
        /// </summary>
        public virtual ModelProjSchedSegmentStruc primePkFields(int inModelProjSchedSegmentId)
        {
            ModelProjSchedSegmentStruc struc = new ModelProjSchedSegmentStruc();
            struc.Clear();
            struc.ModelProjSchedSegmentId = inModelProjSchedSegmentId;
            return (struc);
        }


        ///<summary>
        ///Get selection based on cluster key.
        /// </summary>
        public override phdBaseListCl<ModelProjSchedSegmentStruc> getByCluster(ModelProjSchedSegmentStruc struc)
        {
            phdBaseListCl<ModelProjSchedSegmentStruc> _ListStruc = new phdBaseListCl<ModelProjSchedSegmentStruc>();

            Monitor.Enter(lockObj);
            try
            {
                PhdAdoClass.clearParameters();
                buildClusterSelectStatement(buildClusterWhereClause(struc));
                
                try
                {
                    BaseExecuteReader(_ListStruc);
                    MergeLists(_ListStruc);
                }
                catch (PhdDbException e)
                {
                    throw new PhdDbException(e.Message);
                }
                return (_ListStruc);
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
        }


        /// <summary>
        /// Runs the cluster select against a caller-supplied connection object. PhdAdoClass is
        /// swapped for the duration of the call and restored in finally, so later calls use the
        /// default connection again even if the select throws.
        /// </summary>
        internal virtual phdBaseListCl<ModelProjSchedSegmentStruc> getByCluster(IPhdAdo ado, ModelProjSchedSegmentStruc struc)
        {
            phdBaseListCl<ModelProjSchedSegmentStruc> result;
            lock (lockObj)
            {
                IPhdAdo currentAdo = PhdAdoClass;
                PhdAdoClass = ado;
                try
                {
                    result = getByCluster(struc);
                }
                finally
                {
                    PhdAdoClass = currentAdo;
                }
            }
            return (result);

        }


        /// <summary>
        /// Reads the rows of a reader that is already open on the given connection object, rather
        /// than running a select. Each row is filled into the shared workStruct by fillWorkStruct
        /// and added to the local list, and the local list is then merged into the work list. The
        /// local name shadows the workList field.
        /// </summary>
        internal phdBaseListCl<ModelProjSchedSegmentStruc> readRows(IPhdAdo ado)
        {
            phdBaseListCl<ModelProjSchedSegmentStruc> workList = new phdBaseListCl<ModelProjSchedSegmentStruc>();

            Monitor.Enter(lockObj);
            try
            {
                IPhdAdo currentAdo = PhdAdoClass;
                PhdAdoClass = ado;
                try
                {
                    // Stops when Read returns false, so an empty reader gives an empty list and an
                    // empty merge.
                    while (PhdAdoClass.Read())
                    {
                        fillWorkStruct();
                        workList.AddFromRead(workStruct);
                    }
                    MergeLists(workList);
                }
                finally
                {
                    PhdAdoClass = currentAdo;
                }
           }
            finally
            {
                Monitor.Exit(lockObj);
            }
            return (workList);
        }


        /// <summary>
        /// Same pattern as the ordered getByPk overload. The order-by text is set under the lock
        /// and cleared after the inner select.
        /// </summary>
        public virtual phdBaseListCl<ModelProjSchedSegmentStruc> getByCluster(ModelProjSchedSegmentStruc struc, string orderBy)
        {
            phdBaseListCl<ModelProjSchedSegmentStruc> result;
            Monitor.Enter(lockObj);
            try
            {
                TempOrderBy = orderBy;
                result = getByCluster(struc);
                TempOrderBy = String.Empty;
                return result;
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
        }


        ///<summary>
        ///Prime the cluster fields.
        /// </summary>
        public virtual ModelProjSchedSegmentStruc primeClusterFields(int inModelProjSegmentId, int inMonthOffset)
        {
            ModelProjSchedSegmentStruc struc = new ModelProjSchedSegmentStruc();
            struc.Clear();
            struc.ModelProjSegmentId = inModelProjSegmentId;
            struc.MonthOffset = inMonthOffset;
            return (struc);
        }
 
 
        ///<summary>
        ///Get selection of rows based on the given where clause.
        /// </summary>
        public virtual phdBaseListCl<ModelProjSchedSegmentStruc> getByFk(ModelProjSchedSegmentStruc struc)
        {
            phdBaseListCl<ModelProjSchedSegmentStruc> _ListStruc = new phdBaseListCl<ModelProjSchedSegmentStruc>();

            Monitor.Enter(lockObj);
            try
            {
                StringBuilder sbFkWhere = new StringBuilder();
                PhdAdoClass.clearParameters();
                addFkToWhereClause(sbFkWhere, struc);
                // When no foreign key field was set, the builder is empty and every row of the
                // table is selected.
                buildFkSelect(sbFkWhere);
                try
                {
                    BaseExecuteReader(_ListStruc);
                    MergeLists(_ListStruc);
                }
                catch (PhdDbException e)
                {
                    throw new PhdDbException(e.Message);
                }
                TempOrderBy = String.Empty;
                return (_ListStruc);
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
        }

        public virtual phdBaseListCl<ModelProjSchedSegmentStruc> getByFk(ModelProjSchedSegmentStruc struc, string orderBy)
        {
            phdBaseListCl<ModelProjSchedSegmentStruc> result;
            Monitor.Enter(lockObj);
            try
            {
                TempOrderBy = orderBy;
                result = getByFk(struc);
                TempOrderBy = String.Empty;
                return result;
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
        }

        /// <summary>
        /// Updates a single entry in the database based upon Id.
        /// </summary>
        public override ModelProjSchedSegmentStruc setById(ModelProjSchedSegmentStruc struc)
        {
            Boolean CloseConnection = false;
            Boolean transactionStarted = false;
            ModelProjSchedSegmentStruc result = new ModelProjSchedSegmentStruc();

            if (struc.Status == RecordStatus.Clean)
            {
                return struc;
            }
            // A connection opened here is closed here. If the caller already had it open, it is
            // left open.
            if (PhdAdoClass.State != ConnectionState.Open)
            {
                PhdAdoClass.openConnection();
                CloseConnection = true;
            }
            try
            {
                switch (struc.Status)
                {
                    case RecordStatus.Insert:
                        result = insertRow(struc);
                        break;
                    case RecordStatus.Change:
                        PhdAdoClass.BeginTransaction();
                        transactionStarted = true;
                        result = updateRow(struc);
                        break;
                    // A deleted record returns the freshly constructed result, not the input.
                    case RecordStatus.Delete:
                        PhdAdoClass.BeginTransaction();
                        transactionStarted = true;
                        deleteRow(struc);
                        break;
                    default:
                        // Any status other than Insert, Change or Delete is rejected before
                        // anything is written.
                        throw (new PhdDbException("Invalid value for the RecordStatus field during an update of the Convention table."));
                }
            }
            catch (PhdDbException e)
            {
                throw new PhdDbException(e.Message);
            }
            finally
            {
                if (transactionStarted)
                {
                    PhdAdoClass.EndTransaction();
                }
                if (CloseConnection)
                {
                    PhdAdoClass.closeConnection();
                }
            }
            return (result);
        }

        /// <summary>
        /// Writes every pending change in the work list as three batches, in the order deletes,
        /// updates, inserts. It opens the connection and a transaction only if the connection is
        /// not already open. Otherwise it runs inside whatever connection and transaction the
        /// caller holds, and leaves ending them to the caller.
        /// </summary>
        public override void setAll()
        {
            Boolean CloseConnection = false;
            Monitor.Enter(lockObj);
            try
            {
                if (PhdAdoClass.State != ConnectionState.Open)
                {
                    PhdAdoClass.openConnection();
                    PhdAdoClass.BeginTransaction();
                    CloseConnection = true;
                }
                try
                {
                    deleteAllFromList();
                    updateAllFromList();
                    insertAllFromList();
                }
                catch (PhdDbException e)
                {
                    // The flag is set before the finally runs EndTransaction, so EndTransaction
                    // sees the failure of any of the three batches.
                    PhdAdoClass.TransactionError = true;
                    throw new PhdDbException(e.Message);
                }
                finally
                {
                    if (CloseConnection)
                    {
                        PhdAdoClass.EndTransaction();
                        PhdAdoClass.closeConnection();
                    }
                }
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
        }

        /// <summary>
        /// The primary key filter is added only for ids of zero or more. A negative id gives an
        /// empty string, which leaves the select unfiltered by id.
        /// </summary>
        private string buildPkWhereClause(ModelProjSchedSegmentStruc struc)
        {
            StringBuilder sbPkWhere = new StringBuilder();
            if (struc.ModelProjSchedSegmentId >= 0)
            {
                addFieldToWhereClause("ModelProjSchedSegmentId", sbPkWhere, struc.ModelProjSchedSegmentId);
            }
            if (sbPkWhere.Length > 0)
            {
                return (" (" + sbPkWhere.ToString() + ") ");
            }
            return (string.Empty);
        }

        /// <summary>
        /// Only values greater than zero are filtered, so a month offset of 0 cannot be selected on
        /// its own. For example, segment 7 with offset 0 filters by ModelProjSegmentId alone and
        /// returns every month of segment 7. Segment 0 with offset 0 returns an empty clause.
        /// </summary>
        private string buildClusterWhereClause(ModelProjSchedSegmentStruc struc)
        {
            StringBuilder sbClusterWhere = new StringBuilder();
  
            if (struc.ModelProjSegmentId > 0)
            {
                addFieldToWhereClause("ModelProjSegmentId", sbClusterWhere, struc.ModelProjSegmentId);
            }
            if (struc.MonthOffset > 0)
            {
                addFieldToWhereClause("MonthOffset", sbClusterWhere, struc.MonthOffset);
            }
            if (sbClusterWhere.Length > 0)
            {
                return (" (" + sbClusterWhere.ToString() + ") ");
            }
            return (string.Empty);

        }

 
        /// <summary>
        /// A builder of length 0 or 1 is treated as empty. Anything longer is wrapped in " where
        /// (…)". Both branches append DefaultOrderBy, so rows are ordered by ModelProjSegmentId and
        /// then MonthOffset.
        /// </summary>
        private void buildFkSelect(StringBuilder sb)
        {
            if (sb.Length > 1)
            {
                SqlStr = baseSelect + " where (" + sb.ToString() + ")" + DefaultOrderBy;
            }
            else
            {
                SqlStr = baseSelect + DefaultOrderBy;
            }
        }

        /// <summary>
        /// The only foreign key handled is ModelProjSegmentId, and only when it is greater than
        /// zero. It is also appended to TempOrderBy, for example "MonthOffset" becomes
        /// "MonthOffset, ModelProjSegmentId". Derived classes may override this to add more keys.
        /// </summary>
        protected virtual void addFkToWhereClause(StringBuilder sb, ModelProjSchedSegmentStruc struc)
        {
            if (struc.ModelProjSegmentId > 0)
            {
                addFieldToWhereClause("ModelProjSegmentId", sb, struc.ModelProjSegmentId);
                if (TempOrderBy.Length > 0)
                {
                    TempOrderBy = TempOrderBy.Trim() + ", ModelProjSegmentId";
                }
                else
                {
                    TempOrderBy = "ModelProjSegmentId";
                }
            }
        }

        private void setupSqlStatements()
        {
            TableId = TableIdCl.TableId("ModelProjSchedSegment");
            TableName = "ModelProjSchedSegment";

            // Column order here fixes the ordinals used by fillWorkStruct (0 id, 1 segment id, 2
            // month offset, 3 product value), so both must change together.
            baseSelect = "select ModelProjSchedSegmentId, ModelProjSegmentId, MonthOffset,\r\n" +
               " ProductValue\r\n" +
               "  from Model.ProjSchedSegment";
            DefaultOrderBy = " order by ModelProjSegmentId, " +
               "MonthOffset";
            PkDefaultOrderBy = " order by ModelProjSchedSegmentId";
            defaultWhere = "  where (ModelProjSchedSegmentId = @InModelProjSchedSegmentId)";

            defaultRange = " where (ModelProjSchedSegmentId >= @StartModelProjSchedSegmentId " +
               "and ModelProjSchedSegmentId <= @EndModelProjSchedSegmentId)";

            // The batch insert omits ModelProjSchedSegmentId, so ids come from the database and
            // not from the rows sent in the table parameter.
            InsertRowsSql = "insert into Model.ProjSchedSegment(ModelProjSegmentId, MonthOffset, " +
            "ProductValue) \r\n" +
            "select inTbl.ModelProjSegmentId, inTbl.MonthOffset, " +
            "inTbl.ProductValue from @InTable as inTbl";
            // Batch update and delete match rows to the table parameter by
            // ModelProjSchedSegmentId, so records without a stored id match nothing.
            UpdateRowsSql = "update Model.ProjSchedSegment\r\n set " +
               "ModelProjSegmentId = inTbl.ModelProjSegmentId, " +
               "MonthOffset = inTbl.MonthOffset, \r\n" +
               "ProductValue = inTbl.ProductValue from Model.ProjSchedSegment\r\n inner join " +
               "@inTable inTbl on \r\n" +
               "Model.ProjSchedSegment.ModelProjSchedSegmentId = inTbl.ModelProjSchedSegmentId";
            DeleteRowsSql = "delete Model.ProjSchedSegment\r\n from Model.ProjSchedSegment\r\n " +
               "inner join @inTable inTbl on \r\nModel.ProjSchedSegment.ModelProjSchedSegmentId = " +
               "inTbl.ModelProjSchedSegmentId";
            // Builds the in-memory table whose columns receive the rows added by addRowToTable and
            // its variants. Its column order must match those row arrays.
            buildTableSchema();
        }

        /// <summary>
        /// Insert all modified rows
        /// </summary>
        private void insertAllFromList()
        {
            // Rows left over from the previous batch are cleared before this one is built.
            PhdAdoClass.ClearRows();
            // Passes 0 as autoColNumber, the position of ModelProjSchedSegmentId in the row array
            // and the column flagged in buildTableSchema.
            addListToTable(RecordStatus.Insert, 0);
            PhdAdoClass.UpdateRows(TableTypeName, InsertRowsSql);
        }

        /// <summary>
        /// Update all modified rows
        /// </summary>
        private void updateAllFromList()
        {
            PhdAdoClass.ClearRows();
            addListToTable(RecordStatus.Change);
            PhdAdoClass.UpdateRows(TableTypeName, UpdateRowsSql);
        }

        /// <summary>
        /// Adds only list entries whose status equals stat, keeping the auto column number for the
        /// insert table.
        /// </summary>
        private void addListToTable(RecordStatus stat, int autoColNumber)
        {
            for (int i = 0; i < workList.Count; i++)
            {
                if (workList[i].Status == stat)
                {
                    addInsertRowToTable(workList[i], autoColNumber);
                }
            }
        }

        private void addListToTable(RecordStatus stat)
        {
            for (int i = 0; i < workList.Count; i++)
            {
                if (workList[i].Status == stat)
                {
                    addRowToTable(workList[i]);
                }
            }
        }


        /// <summary>
        /// Delete all rows that are in the deleted list
        /// </summary>
        private void deleteAllFromList()
        {
            // The expected count is taken before the rows are added, from the same DeletedList the
            // loop walks. For example, 3 queued deletes where DeleteRows reports 2 throws, and
            // DeletedList is not cleared.
            Int32 deleteCount = 0;
            PhdAdoClass.ClearRows();
            deleteCount += WorkList.DeletedList.Count;
            for (Int32 i = 0; i < WorkList.DeletedList.Count; i++)
            {
                addDeleteToRowTable(WorkList.DeletedList[i]);
            }
            // A count mismatch throws a PhdDbException, so setAll marks the transaction failed.
            if ((PhdAdoClass.DeleteRows(TableTypeName, DeleteRowsSql)) != deleteCount)
            {
                throw new PhdDbException("Number of rows do not match");
            }
            // Reached only when the counts agree, so a failed batch leaves the queue intact for a
            // later setAll.
            WorkList.DeletedList.Clear();
        }

        /// <summary>
        /// Base fill work struct.
        /// </summary>
        protected override void fillWorkStruct()
        {
            // Ordinals follow the column order of baseSelect.
            workStruct.ModelProjSchedSegmentId = PhdAdoClass.GetInt32(0);
            workStruct.ModelProjSegmentId = PhdAdoClass.GetInt32(1);
            workStruct.MonthOffset = PhdAdoClass.GetInt32(2);
            workStruct.ProductValue = PhdAdoClass.GetDouble(3);
        }
         /// <summary>
        /// Inserts a Model record into the database.
        /// </summary>
        public ModelProjSchedSegmentStruc insertRow(ModelProjSchedSegmentStruc struc)
        {
            ModelProjSchedSegmentStruc result = new ModelProjSchedSegmentStruc();

            Monitor.Enter(lockObj);
            try
            {
                result = insertRow(struc, PhdAdoClass);
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
            return result;
        }

        /// <summary>
        /// Updates a single entry in the database.
        /// </summary>
        public ModelProjSchedSegmentStruc updateRow(ModelProjSchedSegmentStruc struc)
        {
            ModelProjSchedSegmentStruc result = new ModelProjSchedSegmentStruc();

            Monitor.Enter(lockObj);
            try
            {
                result = updateRow(struc, PhdAdoClass);
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
            return result;
        }

        /// <summary>
        /// Deletes a single entry from the database.
        /// </summary>
        public void deleteRow(ModelProjSchedSegmentStruc struc)
        {
            Monitor.Enter(lockObj);
            try
            {
                deleteRow(struc, PhdAdoClass);
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
        }

         /// <summary>
        /// Inserts a model proj sched segment record into the database.
        /// </summary>
        public ModelProjSchedSegmentStruc insertRow(ModelProjSchedSegmentStruc struc, IPhdAdo ado)
        {
            int newID = 0;
            // newID starts at 0 and is placed last in the parameter array. callSpOut is given
            // index param.Length - 1, which is 3, as the position of the output value from the
            // stored procedure.
            ModelProjSchedSegmentStruc result = new ModelProjSchedSegmentStruc();

            try
            {
                object[] param = new object[] {struc.ModelProjSegmentId, struc.MonthOffset, 
               struc.ProductValue, newID};
                newID = ado.callSpOut<int>("Ins_ModelProjSchedSegment", param,
                   param.Length - 1);
                // Only a positive id counts as success. The record is then marked Clean with the
                // new id, and LastAutoInc keeps that id. Zero or a negative id marks the
                // transaction failed and throws.
                if (newID > 0)
                {
                    result = struc;
                    result.NextInsertedId = 0;
                    result.Status = RecordStatus.Clean;
                    result.ModelProjSchedSegmentId = newID;
                    LastAutoInc = newID;
                }
                else
                {
                    ado.TransactionError = true;
                    throw new PhdDbException("Insert failed");
                }
            }
            catch (PhdDbException e)
            {
                // Also catches the "Insert failed" exception thrown just above, so the flag is set
                // again and the message is passed on unchanged.
                ado.TransactionError = true;
                throw new PhdDbException(e.Message);
            }
            return (result);
        }

        /// <summary>
        /// Updates a single entry in the database based on the primary key.
        /// </summary>
        public ModelProjSchedSegmentStruc updateRow(ModelProjSchedSegmentStruc struc,
           IPhdAdo ado)
        {
            // Unlike the batch UpdateRowsSql, this statement is parameterized by name for one row
            // and is run with ExecuteNonQuery.
            string sqlStmt = "update Model.ProjSchedSegment set modelProjSegmentId = " +
            "@InModelProjSegmentId, \r\n" +
            "monthOffset = @InMonthOffset, \r\n" +
            "ProductValue = @InProductValue\r\n" +
            " where(modelProjSchedSegmentId = @InModelProjSchedSegmentId)";

            ModelProjSchedSegmentStruc result = new ModelProjSchedSegmentStruc();

            try
            {
                ado.clearParameters();
                ado.AddInputParameter("InModelProjSegmentId", struc.ModelProjSegmentId);
                ado.AddInputParameter("InMonthOffset", struc.MonthOffset);
                ado.AddInputParameter("InProductValue", struc.ProductValue);
                ado.AddInputParameter("InmodelProjSchedSegmentId", struc.ModelProjSchedSegmentId);

                // Zero affected rows, for example an id that no longer exists, fails the
                // transaction instead of silently succeeding.
                if (ado.ExecuteNonQuery(sqlStmt) <= 0)
                {
                    ado.TransactionError = true;
                    throw new PhdDbException("No rows updated");
                }
                result = struc;
                result.Status = RecordStatus.Clean;
                // The work list entry keyed by the input record is replaced with the Clean copy,
                // so setAll will not send it again as a change.
                workList[struc] = result;
            }
            catch (PhdDbException e)
            {
                ado.TransactionError = true;
                throw new PhdDbException(e.Message);
            }
            return (result);
        }

        /// <summary>
        /// Deletes a single entry based on the primary key.
        /// </summary>
        private void deleteRow(ModelProjSchedSegmentStruc struc, IPhdAdo ado)
        {
            string sqlStmt = "delete from Model.ProjSchedSegment\r\n where(modelProjSchedSegmentId = " +
            "@InModelProjSchedSegmentId)";

            try
            {
                ado.clearParameters();
                ado.AddInputParameter("InModelProjSchedSegmentId", struc.ModelProjSchedSegmentId);

                if (ado.ExecuteNonQuery(sqlStmt) <= 0)
                {
                    ado.TransactionError = true;
                    throw new PhdDbException("No rows deleted");
                }
                // The record leaves the work list only after the database reports at least one
                // deleted row.
                WorkList.Remove(struc);
            }
            catch (PhdDbException e)
            {
                ado.TransactionError = true;
                throw new PhdDbException(e.Message);
            }
        }
 
        /// <summary>
        /// Event raised when a struc is added to the list.
        /// </summary>
        protected override void ListAddEventHandler(Object sender, ModelProjSchedSegmentStruc data)
        {
            // Stamps the new entry with the list's next inserted id before listeners are told of
            // the addition.
            data.NextInsertedId = workList.NextInsertedId;
            PhdDbEventArgs<ModelProjSchedSegmentStruc> phdEventArgs =
                new PhdDbEventArgs<ModelProjSchedSegmentStruc>(data,
                "ModelProjSchedSegmentList");
            evMgr.Fire(ModelProjSchedSegmentEvEnum.ModelProjSchedSegmentListChanged,
                this, phdEventArgs);
            workList.ListDirty = true;
        }

        /// <summary>
        /// Event raised when an element in the list is changed.
        /// </summary>
        protected override void ListChangeEventHandler(Object sender, ModelProjSchedSegmentStruc data)
        {
            PhdDbEventArgs<ModelProjSchedSegmentStruc> phdEventArgs = new
                PhdDbEventArgs<ModelProjSchedSegmentStruc>(data,
                "ModelProjSchedSegmentList");
            evMgr.Fire(ModelProjSchedSegmentEvEnum.ModelProjSchedSegmentListChanged,
                this, phdEventArgs);
            // A status change to Delete queues the record in the deleted list, which
            // deleteAllFromList sends as a batch on the next setAll.
            if (data.Status == RecordStatus.Delete)
            {
                WorkList.saveToDeleted(data);
            }
            // Every add, change or delete marks the list dirty, whether or not a queue changed.
            workList.ListDirty = true;
        }

        /// <summary>
        /// Event raised when an element is deleted from the list.
        /// </summary>
        protected override void ListDeleteEventHandler(Object sender, ModelProjSchedSegmentStruc data)
        {
            PhdDbEventArgs<ModelProjSchedSegmentStruc> phdEventArgs =
               new PhdDbEventArgs<ModelProjSchedSegmentStruc>(data,
                "ModelProjSchedSegmentList");
            evMgr.Fire(ModelProjSchedSegmentEvEnum.ModelProjSchedSegmentListDeleted,
                this, phdEventArgs);
            workList.ListDirty = true;
        }
 
        /// <summary>
        /// Adds a row to the delete table.
        /// </summary>
        protected void addDeleteToRowTable(ModelProjSchedSegmentStruc struc)
        {
            addRowToTable(new Object[] { 
                struc.ModelProjSchedSegmentId});
        }

        /// <summary>
        /// Adds a row to the insert table.
        /// </summary>
        protected void addInsertRowToTable(ModelProjSchedSegmentStruc struc, int autoColNumber)
        {
            // Same column order as the schema built in buildTableSchema. autoColNumber tells the
            // table which position is the database-assigned id.
            addRowToTable(new Object[] { 
                struc.ModelProjSchedSegmentId, struc.ModelProjSegmentId, struc.MonthOffset, 
               struc.ProductValue}, autoColNumber);
        }

        /// <summary>
        /// Adds a row to the table.
        /// </summary>
        protected void addRowToTable(ModelProjSchedSegmentStruc struc)
        {
            addRowToTable(new Object[] { 
                struc.ModelProjSchedSegmentId, struc.ModelProjSegmentId, struc.MonthOffset, 
               struc.ProductValue});
        }

        /// <summary>
        /// Declares the four columns in the order used by the row arrays. Only the id column gets
        /// the third argument set to true.
        /// </summary>
        protected void buildTableSchema()
        {
            createDataTable("ModelProjSchedSegment");
            buildTableSchema("ModelProjSchedSegmentId", "int", true);
            buildTableSchema("ModelProjSegmentId", "int");
            buildTableSchema("MonthOffset", "int");
            buildTableSchema("ProductValue", "double");
        }

        /// <summary>
        /// Imports the data form a test file into the stage, and then through
        /// the stored procedure call, into main.
        /// </summary>
        public void ImportData()
        {
            try
            {
                PhdAdoClass.openConnection();
                // Passes the table name together with the stored procedure that moves the staged
                // rows into the main table.
                PhdAdoClass.ImportTable(TableName, "dbo.import_ModelProjSchedSegment");
            }
            catch (PhdDbException e)
            {
                throw new PhdDbException(e.Message);
            }
            finally
            {
                PhdAdoClass.closeConnection();
            }
        }
    }

   
}
