/*
 * Maps rows of the Model.ProjSegment table to ModelProjSegmentStruc records and writes changes
 * back. Reads build a where clause from the fields set on a probe struct, run the base reader into
 * a new list and merge that list into the shared work list. Writes go one record at a time through
 * setById and the insertRow, updateRow and deleteRow methods, or in a batch through setAll. setAll
 * stages queued deletes, changed rows and new rows in an in-memory table and applies each group
 * with one set-based statement. Most paths hold one per-instance lock while they share the
 * connection object, SqlStr and TempOrderBy, and some swap PhdAdoClass or TempOrderBy for the
 * length of one call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
    public class ModelProjSegmentClass : phdSqlBaseTable<ModelProjSegmentStruc>
    {
        /// <summary>
        /// Shared instance, built with the parameterless constructor and so with the base class's
        /// default DAL setup.
        /// </summary>
        private static readonly ModelProjSegmentClass instance = new ModelProjSegmentClass();
        /// <summary>
        /// Per-instance monitor that serializes use of the shared connection object, its parameter
        /// list, the generated SQL and TempOrderBy. The lock is re-entrant, so the orderBy
        /// overloads can call the plain overloads while already holding it.
        /// </summary>
        private Object lockObj;

        /// <summary>
        /// An explicit static constructor keeps the type from being marked beforefieldinit, so the
        /// singleton is created on first use of the class rather than at an arbitrary earlier time.
        /// </summary>
        static ModelProjSegmentClass()
        {
        }

        public static ModelProjSegmentClass ModelProjSegmentClassInstance
        {
            get { return instance; }
        }

        /// <summary>
        /// Returns a separate instance whose base is built from dalLabel. It has its own lock
        /// object, so it does not serialize against the shared instance.
        /// </summary>
        public static ModelProjSegmentClass ModelProjSegmentClassNewInstance(string dalLabel)
        {
            return new ModelProjSegmentClass(dalLabel);
        }

        public int NextInsertedId
        {
            get
            {
                return WorkList.NextInsertedId;
            }
        }

        /// <summary>
        /// setupSqlStatements does not lock, so it is safe to run before lockObj is assigned. Every
        /// public method needs lockObj, so it must be set before the constructor returns.
        /// </summary>
        internal ModelProjSegmentClass()
            : base()
        {
            setupSqlStatements();
            lockObj = new Object();
        }

        internal ModelProjSegmentClass(string dalLabel)
            : base(dalLabel)
        {
            setupSqlStatements();
            lockObj = new Object();
        }

        public override phdBaseListCl<ModelProjSegmentStruc> getAll()
        {
            // Returns every row only when the cleared struct's ModelProjSegmentId is negative,
            // because buildPkWhereClause adds a filter for any id of 0 or more.
            ModelProjSegmentStruc struc = new ModelProjSegmentStruc();
            struc.Clear();
            return this.getByPk(struc);
        }

        public virtual phdBaseListCl<ModelProjSegmentStruc> getById(ModelProjSegmentStruc struc)
        {
            return this.getByPk(struc);
        }

        public override phdBaseListCl<ModelProjSegmentStruc> getByPk(ModelProjSegmentStruc struc)
        {
            phdBaseListCl<ModelProjSegmentStruc> list = new phdBaseListCl<ModelProjSegmentStruc>();
            lock (lockObj)
            {
                // Parameters left over from an earlier statement on the same connection object are
                // removed before the new where clause adds its own.
                PhdAdoClass.clearParameters();
                this.buildPkSelectStatement(this.buildPkWhereClause(struc));
                try
                {
                    // Rows are read into a fresh list, then merged into the work list, so the
                    // caller gets only this query's rows.
                    this.BaseExecuteReader(list);
                    this.MergeLists(list);
                }
                catch (PhdDbException ex)
                {
                    // Rethrows as a new PhdDbException that carries only the original message.
                    throw new PhdDbException(ex.Message);
                }
            }
            return list;
        }

        public virtual phdBaseListCl<ModelProjSegmentStruc> getByPk(ModelProjSegmentStruc struc, string orderBy)
        {
            phdBaseListCl<ModelProjSegmentStruc> list;
            lock (lockObj)
            {
                // TempOrderBy holds the caller's ordering only for the nested getByPk call and is
                // reset to empty after that call returns normally.
                TempOrderBy = orderBy;
                list = this.getByPk(struc);
                TempOrderBy = string.Empty;
            }
            return list;
        }

        /// <summary>
        /// Builds a probe struct for getByPk with only the primary key set.
        /// </summary>
        public virtual ModelProjSegmentStruc primePkFields(Int32 inModelProjSegmentId)
        {
            ModelProjSegmentStruc inStruc = new ModelProjSegmentStruc();
            inStruc.Clear();
            inStruc.ModelProjSegmentId = inModelProjSegmentId;
            return inStruc;
        }

        public override phdBaseListCl<ModelProjSegmentStruc> getByCluster(ModelProjSegmentStruc struc)
        {
            phdBaseListCl<ModelProjSegmentStruc> list = new phdBaseListCl<ModelProjSegmentStruc>();
            lock (lockObj)
            {
                PhdAdoClass.clearParameters();
                this.buildClusterSelectStatement(this.buildClusterWhereClause(struc));
                try
                {
                    this.BaseExecuteReader(list);
                    this.MergeLists(list);
                }
                catch (PhdDbException ex)
                {
                    throw new PhdDbException(ex.Message);
                }
            }
            return list;
        }

        /// <summary>
        /// Runs the cluster query on a connection object supplied by the caller, for example one
        /// that is already inside a transaction. Holding the lock during the swap keeps other
        /// threads on this instance from using the borrowed connection.
        /// </summary>
        internal virtual phdBaseListCl<ModelProjSegmentStruc> getByCluster(IPhdAdo ado, ModelProjSegmentStruc struc)
        {
            phdBaseListCl<ModelProjSegmentStruc> list;
            lock (lockObj)
            {
                IPhdAdo holdAdo = this.PhdAdoClass;
                // The swap is restored even if getByCluster throws.
                PhdAdoClass = ado;
                try
                {
                    list = this.getByCluster(struc);
                }
                finally
                {
                    PhdAdoClass = holdAdo;
                }
            }
            return list;
        }

        /// <summary>
        /// Builds no query of its own. It drains a reader that the caller has already executed on
        /// ado, so that result set must have the twelve columns in the order fillWorkStruct reads
        /// them.
        /// </summary>
        internal phdBaseListCl<ModelProjSegmentStruc> readRows(IPhdAdo ado)
        {
            phdBaseListCl<ModelProjSegmentStruc> list = new phdBaseListCl<ModelProjSegmentStruc>();
            lock (lockObj)
            {
                IPhdAdo holdAdo = PhdAdoClass;
                PhdAdoClass = ado;
                try
                {
                    while (PhdAdoClass.Read())
                    {
                        this.fillWorkStruct();
                        list.AddFromRead(workStruct);
                    }
                    // Rows read this way join the shared work list in the same way as rows
                    // returned by the query methods.
                    this.MergeLists(list);
                }
                finally
                {
                    PhdAdoClass = holdAdo;
                }
            }
            return list;
        }

        public virtual phdBaseListCl<ModelProjSegmentStruc> getByCluster(ModelProjSegmentStruc struc, string orderBy)
        {
            phdBaseListCl<ModelProjSegmentStruc> list;
            lock (lockObj)
            {
                TempOrderBy = orderBy;
                list = this.getByCluster(struc);
                TempOrderBy = string.Empty;
            }
            return list;
        }

        /// <summary>
        /// Only fields greater than zero become filters. For example, primeClusterFields(7, 2, 0)
        /// filters on ModelProjectionId 7 and Segment 2 and ignores ProjectionType.
        /// </summary>
        public virtual ModelProjSegmentStruc primeClusterFields(Int32 inModelProjectionId, Int32 inSegment, Int32 inProjectionType)
        {
            ModelProjSegmentStruc inStruc = new ModelProjSegmentStruc();
            inStruc.Clear();
            inStruc.ModelProjectionId = inModelProjectionId;
            inStruc.Segment = inSegment;
            inStruc.ProjectionType = inProjectionType;
            return inStruc;
        }

        /// <summary>
        /// The where text is built directly into sb. If ModelProjectionId is not positive, sb stays
        /// empty and buildFkSelect selects the whole table.
        /// </summary>
        public virtual phdBaseListCl<ModelProjSegmentStruc> getByFk(ModelProjSegmentStruc struc)
        {
            phdBaseListCl<ModelProjSegmentStruc> list = new phdBaseListCl<ModelProjSegmentStruc>();
            lock (lockObj)
            {
                StringBuilder sb = new StringBuilder();
                PhdAdoClass.clearParameters();
                this.addFkToWhereClause(sb, struc);
                this.buildFkSelect(sb);
                try
                {
                    this.BaseExecuteReader(list);
                    this.MergeLists(list);
                }
                catch (PhdDbException ex)
                {
                    throw new PhdDbException(ex.Message);
                }
                // When the read succeeds, this clears the ModelProjectionId that
                // addFkToWhereClause appended, so it does not carry over to the next query.
                TempOrderBy = string.Empty;
            }
            return list;
        }

        public virtual phdBaseListCl<ModelProjSegmentStruc> getByFk(ModelProjSegmentStruc struc, string orderBy)
        {
            phdBaseListCl<ModelProjSegmentStruc> list;
            lock (lockObj)
            {
                TempOrderBy = orderBy;
                list = this.getByFk(struc);
                TempOrderBy = string.Empty;
            }
            return list;
        }

        public override ModelProjSegmentStruc setById(ModelProjSegmentStruc struc)
        {
            Boolean adoOpened = false;
            Boolean transOpened = false;
            ModelProjSegmentStruc retStruc = new ModelProjSegmentStruc();

            // Clean records need no database work and are returned unchanged without opening the
            // connection.
            if (struc.Status == RecordStatus.Clean) return struc;

            // A connection that the caller already opened is reused and left open. Only a
            // connection opened here is closed in the finally block.
            if (PhdAdoClass.State != ConnectionState.Open)
            {
                PhdAdoClass.openConnection();
                adoOpened = true;
            }

            try
            {
                switch (struc.Status)
                {
                    // Insert runs without a transaction started here, while Change and Delete each
                    // begin one. For Delete, the returned value is the newly constructed struct
                    // rather than the input.
                    case PRIVARA.Common.RecordStatus.Insert:
                        retStruc = insertRow(struc);
                        break;
                    case PRIVARA.Common.RecordStatus.Change:
                        PhdAdoClass.BeginTransaction();
                        transOpened = true;
                        retStruc = this.updateRow(struc);
                        break;
                    case PRIVARA.Common.RecordStatus.Delete:
                        PhdAdoClass.BeginTransaction();
                        transOpened = true;
                        this.deleteRow(struc);
                        break;
                    default:
                        throw new PhdDbException("Invalid value for the RecordStatus field during an update of the Convention table.");
                }
            }
            catch (PhdDbException ex)
            {
                throw new PhdDbException(ex.Message);
            }
            finally
            {
                // EndTransaction runs for any transaction begun here, including after a failure.
                // In that case the row method has already set TransactionError on the connection.
                if (transOpened)
                {
                    PhdAdoClass.EndTransaction();
                }
                if (adoOpened)
                {
                    PhdAdoClass.closeConnection();
                }
            }

            return retStruc;
        }

        public override void setAll()
        {
            Boolean connectionOpened = false;
            lock (lockObj)
            {
                // The transaction is started only when this method opens the connection. With an
                // already open connection the batch runs in the caller's context and is neither
                // ended nor closed here.
                if (PhdAdoClass.State != ConnectionState.Open)
                {
                    PhdAdoClass.openConnection();
                    PhdAdoClass.BeginTransaction();
                    connectionOpened = true;
                }
                try
                {
                    // Queued deletes run first, then changed rows, then new rows. Each step clears
                    // and refills the same staging table.
                    this.deleteAllFromList();
                    this.updateAllFromList();
                    this.insertAllFromList();
                }
                catch (PhdDbException ex)
                {
                    // TransactionError is set before the rethrow so that the EndTransaction in the
                    // finally block sees the failure.
                    PhdAdoClass.TransactionError = true;
                    throw new PhdDbException(ex.Message);
                }
                finally
                {

                    if (connectionOpened)
                    {
                        PhdAdoClass.EndTransaction();
                        PhdAdoClass.closeConnection();
                    }
                }
            }
        }

        private string buildPkWhereClause(ModelProjSegmentStruc struc)
        {
            StringBuilder sb = new StringBuilder();
            // The primary key filter accepts 0, unlike the cluster and foreign key filters, which
            // accept only values above zero.
            if (struc.ModelProjSegmentId >= 0)
            {
                this.addFieldToWhereClause<Int32>("ModelProjSegmentId", sb, struc.ModelProjSegmentId);
            }
            if (sb.Length > 0)
            {
                return " (" + sb.ToString() + ") ";
            }
            else
            {
                return string.Empty;
            }
        }

        private string buildClusterWhereClause(ModelProjSegmentStruc struc)
        {
            StringBuilder sb = new StringBuilder();
            // Each positive field adds one condition. A struct with ModelProjectionId 5, Segment 0
            // and ProjectionType 3 filters on ModelProjectionId and ProjectionType only.
            if (struc.ModelProjectionId > 0)
            {
                this.addFieldToWhereClause<Int32>("ModelProjectionId", sb, struc.ModelProjectionId);
            }
            if (struc.Segment > 0)
            {
                this.addFieldToWhereClause<Int32>("Segment", sb, struc.Segment);
            }
            if (struc.ProjectionType > 0)
            {
                this.addFieldToWhereClause<Int32>("ProjectionType", sb, struc.ProjectionType);
            }
            // An empty result means no filter, and the select then covers every row.
            if (sb.Length > 0)
            {
                return " (" + sb.ToString() + ") ";
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// This always uses DefaultOrderBy, so rows come back ordered by ModelProjectionId, Segment
        /// and ProjectionType.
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
        /// Virtual so that a derived class can add more foreign key columns. It also extends
        /// TempOrderBy; for example, "Segment " becomes "Segment, ModelProjectionId".
        /// </summary>
        protected virtual void addFkToWhereClause(StringBuilder sb, ModelProjSegmentStruc struc)
        {
            if (struc.ModelProjectionId > 0)
            {
                this.addFieldToWhereClause<Int32>("ModelProjectionId", sb, struc.ModelProjectionId);
                if (TempOrderBy.Length > 0)
                {
                    TempOrderBy = TempOrderBy.Trim() + ", ModelProjectionId";
                }
                else
                {
                    TempOrderBy = "ModelProjectionId";
                }
            }
        }

        private void setupSqlStatements()
        {
            // Sets the table identity, the select text, the ordering and the three batch
            // statements, then builds the staging table schema.
            TableId = TableIdCl.TableId("ModelProjSegment");
            TableName = "ModelProjSegment";
            // The column order here fixes the ordinals 0 to 11 that fillWorkStruct reads.
            this.baseSelect = @"select ModelProjSegmentId, ModelProjectionId, Segment,
 ProjectionType, SegmentLength, Qi,
 Qf, Decline, BFactor,
 SegmentCum, DMin, SolveFor
  from Model.ProjSegment";
            DefaultOrderBy = " order by ModelProjectionId, Segment, ProjectionType";
            this.PkDefaultOrderBy = " order by ModelProjSegmentId";
            // defaultWhere and defaultRange name parameters that are bound elsewhere,
            // @InModelProjSegmentId and the Start and End pair.
            this.defaultWhere = "  where (ModelProjSegmentId = @InModelProjSegmentId)";
            this.defaultRange = " where (ModelProjSegmentId >= @StartModelProjSegmentId and ModelProjSegmentId <= @EndModelProjSegmentId)";
            // ModelProjSegmentId is left out of the insert column list, so the database supplies
            // the key for batch-inserted rows.
            InsertRowsSql = @"insert into Model.ProjSegment(ModelProjectionId, Segment, ProjectionType, 
SegmentLength, Qi, Qf, Decline, 
BFactor, SegmentCum, DMin, SolveFor) 
select inTbl.ModelProjectionId, inTbl.Segment, inTbl.ProjectionType, 
inTbl.SegmentLength, inTbl.Qi, inTbl.Qf, inTbl.Decline, 
inTbl.BFactor, inTbl.SegmentCum, inTbl.DMin, inTbl.SolveFor from @InTable as inTbl";
            // The update and delete statements match staged rows to table rows only by
            // ModelProjSegmentId.
            UpdateRowsSql = @"update Model.ProjSegment
 set ModelProjectionId = inTbl.ModelProjectionId, Segment = inTbl.Segment, 
ProjectionType = inTbl.ProjectionType, SegmentLength = inTbl.SegmentLength, 
Qi = inTbl.Qi, Qf = inTbl.Qf, 
Decline = inTbl.Decline, BFactor = inTbl.BFactor, 
SegmentCum = inTbl.SegmentCum, DMin = inTbl.DMin, 
SolveFor = inTbl.SolveFor from Model.ProjSegment
 inner join @inTable inTbl on 
Model.ProjSegment.ModelProjSegmentId = inTbl.ModelProjSegmentId";
            DeleteRowsSql = @"delete Model.ProjSegment
 from Model.ProjSegment
 inner join @inTable inTbl on 
Model.ProjSegment.ModelProjSegmentId = inTbl.ModelProjSegmentId";

            this.buildTableSchema();
        }

        private void insertAllFromList()
        {
            // Clearing the staging rows first keeps rows from the preceding update step out of the
            // insert batch.
            PhdAdoClass.ClearRows();
            // Passes 0, the position of ModelProjSegmentId in the row array built by
            // addInsertRowToTable.
            this.addListToTable(RecordStatus.Insert, 0);
            PhdAdoClass.UpdateRows(TableTypeName, InsertRowsSql);
        }

        private void updateAllFromList()
        {
            PhdAdoClass.ClearRows();
            this.addListToTable(RecordStatus.Change);
            PhdAdoClass.UpdateRows(TableTypeName, UpdateRowsSql);
        }

        /// <summary>
        /// Stages only work list entries with the requested status, passing the key column position
        /// along for inserts.
        /// </summary>
        private void addListToTable(RecordStatus stat, Int32 autoColNumber)
        {
            for (int i = 0; i < workList.Count; ++i)
            {
                if (workList[i].Status == stat)
                {
                    this.addInsertRowToTable(workList[i], autoColNumber);
                }
            }
        }

        /// <summary>
        /// Stages changed rows with all twelve values, the key included, so the update can join on
        /// it.
        /// </summary>
        private void addListToTable(RecordStatus stat)
        {
            for (int i = 0; i < workList.Count; ++i)
            {
                if (workList[i].Status == stat)
                {
                    this.addRowToTable(workList[i]);
                }
            }
        }

        /// <summary>
        /// The records staged here come from WorkList.DeletedList, which ListChangeEventHandler
        /// fills with records marked for deletion.
        /// </summary>
        private void deleteAllFromList()
        {
            int numDeleted = 0;

            PhdAdoClass.ClearRows();

            numDeleted = WorkList.DeletedList.Count;
            for (int i = 0; i < WorkList.DeletedList.Count; ++i)
            {
                this.addDeleteToRowTable(WorkList.DeletedList[i]);
            }

            // The number of deleted rows must equal the number queued. For example, 3 queued and 2
            // deleted throws, and because the queue is cleared only after this check, all 3 stay
            // queued.
            if (this.PhdAdoClass.DeleteRows(this.TableTypeName, this.DeleteRowsSql) != numDeleted)
            {
                throw new PhdDbException("Number of rows do not match");
            }
            
            WorkList.DeletedList.Clear();
        }

        protected override void fillWorkStruct()
        {
            // Ordinals follow the baseSelect column order. SegmentLength is the only 64-bit
            // column, matching "long" in the staging schema.
            workStruct.ModelProjSegmentId = PhdAdoClass.GetInt32(0);
            workStruct.ModelProjectionId = PhdAdoClass.GetInt32(1);
            workStruct.Segment = PhdAdoClass.GetInt32(2);
            workStruct.ProjectionType = PhdAdoClass.GetInt32(3);
            workStruct.SegmentLength = PhdAdoClass.GetInt64(4);
            workStruct.Qi = PhdAdoClass.GetDouble(5);
            workStruct.Qf = PhdAdoClass.GetDouble(6);
            workStruct.Decline = PhdAdoClass.GetDouble(7);
            workStruct.BFactor = PhdAdoClass.GetDouble(8);
            workStruct.SegmentCum = PhdAdoClass.GetDouble(9);
            workStruct.DMin = PhdAdoClass.GetDouble(10);
            workStruct.SolveFor = PhdAdoClass.GetInt32(11);
        }

        //
        // methods to add, update, and delete one record on the database
        //
        public ModelProjSegmentStruc insertRow(ModelProjSegmentStruc struc)
        {
            ModelProjSegmentStruc rstruc = new ModelProjSegmentStruc();
            lock (lockObj)
            {
                // The public single-row methods use the instance's own connection under the lock.
                // The overloads that take an IPhdAdo do not lock.
                rstruc = this.insertRow(struc, PhdAdoClass);
            }
            return rstruc;
        }

        public ModelProjSegmentStruc updateRow(ModelProjSegmentStruc struc)
        {
            ModelProjSegmentStruc retStruc = new ModelProjSegmentStruc();
            lock (lockObj)
            {
                retStruc = this.updateRow(struc, PhdAdoClass);
            }
            return retStruc;
        }

        public void deleteRow(ModelProjSegmentStruc struc)
        {
            lock (lockObj)
            {
                this.deleteRow(struc, PhdAdoClass);
            }
        }

        //
        // methods to add, update, and delete one record on the database using
        // the specified PhdAdo object
        //
        public ModelProjSegmentStruc insertRow(ModelProjSegmentStruc struc, IPhdAdo ado)
        {
            // Calls a stored procedure rather than inline SQL. The twelfth argument, autoId, is
            // the output slot at index 11, which receives the new key.
            const string sqlCommand = "Ins_ModelProjSegment";

            int autoId = 0;

            ModelProjSegmentStruc retStruc = new ModelProjSegmentStruc();

            try
            {
                autoId = ado.callSpOut<Int32>(sqlCommand, new object[] { 
                    struc.ModelProjectionId,
                    struc.Segment,
                    struc.ProjectionType,
                    struc.SegmentLength,
                    struc.Qi,
                    struc.Qf,
                    struc.Decline,
                    struc.BFactor,
                    struc.SegmentCum,
                    struc.DMin,
                    struc.SolveFor,
                    autoId
                }, 11);

                // A key of 0 or less counts as failure. On success the struct is marked Clean,
                // given the new id, and that id is recorded in LastAutoInc.
                if (autoId > 0)
                {
                    retStruc = struc;
                    retStruc.NextInsertedId = 0;
                    retStruc.Status = RecordStatus.Clean;
                    retStruc.ModelProjSegmentId = autoId;
                    this.LastAutoInc = autoId;
                }
                else
                {
                    // The PhdDbException thrown here is caught by the handler below, which sets
                    // TransactionError again and rethrows the same message.
                    ado.TransactionError = true;
                    throw new PhdDbException("Insert failed");
                }
            }
            catch (PhdDbException ex)
            {
                ado.TransactionError = true;
                throw new PhdDbException(ex.Message);
            }
            return retStruc;
        }

        public ModelProjSegmentStruc updateRow(ModelProjSegmentStruc struc, IPhdAdo ado)
        {
            string sqlCommand = @"update Model.ProjSegment set modelProjectionId = @InModelProjectionId, 
segment = @InSegment, 
projectionType = @InProjectionType, 
segmentLength = @InSegmentLength, 
qi = @InQi, 
qf = @InQf, 
decline = @InDecline, 
bFactor = @InBFactor, 
segmentCum = @InSegmentCum, 
dMin = @InDMin, 
solveFor = @InSolveFor
 where(modelProjSegmentId = @InModelProjSegmentId)";

            ModelProjSegmentStruc retStruc = new ModelProjSegmentStruc();

            try
            {
                // Parameters are cleared first because the connection object may still hold
                // parameters from an earlier statement.
                ado.clearParameters();
                ado.AddInputParameter<Int32>("InModelProjectionId", struc.ModelProjectionId);
                ado.AddInputParameter<Int32>("InSegment", struc.Segment);
                ado.AddInputParameter<Int32>("InProjectionType", struc.ProjectionType);
                ado.AddInputParameter<Int64>("InSegmentLength", struc.SegmentLength);
                ado.AddInputParameter<Double>("InQi", struc.Qi);
                ado.AddInputParameter<Double>("InQf", struc.Qf);
                ado.AddInputParameter<Double>("InDecline", struc.Decline);
                ado.AddInputParameter<Double>("InBFactor", struc.BFactor);
                ado.AddInputParameter<Double>("InSegmentCum", struc.SegmentCum);
                ado.AddInputParameter<Double>("InDMin", struc.DMin);
                ado.AddInputParameter<Int32>("InSolveFor", struc.SolveFor);
                ado.AddInputParameter<Int32>("InmodelProjSegmentId", struc.ModelProjSegmentId);

                // Success means at least one row changed. The Clean record then replaces the struc
                // entry in the work list.
                if (ado.ExecuteNonQuery(sqlCommand) > 0)
                {
                    retStruc = struc;
                    retStruc.Status = RecordStatus.Clean;
                    workList[struc] = retStruc;
                }
                else
                {
                    // Zero rows affected, for example an id that no longer exists, is treated as
                    // an error and marks the transaction failed.
                    ado.TransactionError = true;
                    throw new PhdDbException("No rows updated");
                }
            }
            catch (PhdDbException ex)
            {
                ado.TransactionError = true;
                throw new PhdDbException(ex.Message);
            }
            return retStruc;
        }

        private void deleteRow(ModelProjSegmentStruc struc, IPhdAdo ado)
        {
            string sqlCommand = @"delete from Model.ProjSegment
 where(modelProjSegmentId = @InModelProjSegmentId)";

            try
            {
                ado.clearParameters();
                ado.AddInputParameter<Int32>("InModelProjSegmentId", struc.ModelProjSegmentId);

                // The record leaves the work list only after the database reports at least one
                // deleted row.
                if (ado.ExecuteNonQuery(sqlCommand) > 0)
                {
                    WorkList.Remove(struc);
                }
                else
                {
                    ado.TransactionError = true;
                    throw new PhdDbException("No rows deleted");
                }
            }
            catch (PhdDbException ex)
            {
                ado.TransactionError = true;
                throw new PhdDbException(ex.Message);
            }
        }


        /// <summary>
        /// Stamps the new record with the work list's next inserted id, announces the change, and
        /// marks the list dirty for a later setAll.
        /// </summary>
        protected override void ListAddEventHandler(object sender, ModelProjSegmentStruc data)
        {
            data.NextInsertedId = workList.NextInsertedId;
            PRIVARA.EventManager.PhdDbEventArgs<ModelProjSegmentStruc> args = new PRIVARA.EventManager.PhdDbEventArgs<ModelProjSegmentStruc>(data, "ModelProjSegmentList");
            this.evMgr.Fire<ModelProjSegmentEvEnum, PRIVARA.EventManager.PhdDbEventArgs<ModelProjSegmentStruc>>(ModelProjSegmentEvEnum.ModelProjSegmentListChanged, this, args);
            workList.ListDirty = true;
        }

        protected override void ListChangeEventHandler(object sender, ModelProjSegmentStruc data)
        {
            PRIVARA.EventManager.PhdDbEventArgs<ModelProjSegmentStruc> args = new PRIVARA.EventManager.PhdDbEventArgs<ModelProjSegmentStruc>(data, "ModelProjSegmentList");
            this.evMgr.Fire<ModelProjSegmentEvEnum, PRIVARA.EventManager.PhdDbEventArgs<ModelProjSegmentStruc>>(ModelProjSegmentEvEnum.ModelProjSegmentListChanged, this, args);

            // Records whose status is Delete are queued in the deleted list, which
            // deleteAllFromList sends to the database in the next setAll.
            if (data.Status == RecordStatus.Delete)
            {
                WorkList.saveToDeleted(data);
            }
            workList.ListDirty = true;
        }

        /// <summary>
        /// Raises the deleted event instead of the changed event, and marks the list dirty.
        /// </summary>
        protected override void ListDeleteEventHandler(object sender, ModelProjSegmentStruc data)
        {
            PRIVARA.EventManager.PhdDbEventArgs<ModelProjSegmentStruc> args = new PRIVARA.EventManager.PhdDbEventArgs<ModelProjSegmentStruc>(data, "ModelProjSegmentList");
            this.evMgr.Fire<ModelProjSegmentEvEnum, PRIVARA.EventManager.PhdDbEventArgs<ModelProjSegmentStruc>>(ModelProjSegmentEvEnum.ModelProjSegmentListDeleted, this, args);
            workList.ListDirty = true;
        }

        //
        // adds a row to an internal table of rows that are used for batch updates
        //

        protected void addDeleteToRowTable(ModelProjSegmentStruc struc)
        {
            // A delete row holds only the key, because DeleteRowsSql joins on ModelProjSegmentId
            // alone.
            base.addRowToTable(new object[] { struc.ModelProjSegmentId });
        }

        /// <summary>
        /// The value order must match the column order set in buildTableSchema. autoColNumber
        /// points at the key column.
        /// </summary>
        protected void addInsertRowToTable(ModelProjSegmentStruc struc, Int32 autoColNumber)
        {
            base.addRowToTable(new object[] {
                struc.ModelProjSegmentId,
                struc.ModelProjectionId,
                struc.Segment,
                struc.ProjectionType,
                struc.SegmentLength,
                struc.Qi,
                struc.Qf,
                struc.Decline,
                struc.BFactor,
                struc.SegmentCum,
                struc.DMin,
                struc.SolveFor
                }, autoColNumber);
        }

        /// <summary>
        /// Stages the same twelve values as the insert version but without a key column position,
        /// for the update batch.
        /// </summary>
        protected void addRowToTable(ModelProjSegmentStruc struc)
        {
            base.addRowToTable(
                new object[] { struc.ModelProjSegmentId,
                struc.ModelProjectionId,
                struc.Segment,
                struc.ProjectionType,
                struc.SegmentLength,
                struc.Qi,
                struc.Qf,
                struc.Decline,
                struc.BFactor,
                struc.SegmentCum,
                struc.DMin,
                struc.SolveFor }
                );
        }

        //
        // methods to create the temporary tables (sql & ado.net) used for the batch updates
        //
        protected void buildTableSchema()
        {
            // Column order and types here must match the row arrays and the batch statements. Only
            // ModelProjSegmentId is created with the extra true flag.
            base.createDataTable("ModelProjSegment");

            this.buildTableSchema("ModelProjSegmentId", "int", true);
            this.buildTableSchema("ModelProjectionId", "int");
            this.buildTableSchema("Segment", "int");
            this.buildTableSchema("ProjectionType", "int");
            this.buildTableSchema("SegmentLength", "long");
            this.buildTableSchema("Qi", "double");
            this.buildTableSchema("Qf", "double");
            this.buildTableSchema("Decline", "double");
            this.buildTableSchema("BFactor", "double");
            this.buildTableSchema("SegmentCum", "double");
            this.buildTableSchema("DMin", "double");
            this.buildTableSchema("SolveFor", "int");
        }

        //
        // Methods for loading data into the database.
        //
        public void ImportData()
        {
            try
            {
                // Opens the connection unconditionally and closes it in the finally block even
                // when the import fails. Unlike the query and batch methods, this does not take
                // the lock.
                PhdAdoClass.openConnection();
                PhdAdoClass.ImportTable(this.TableName, "dbo.import_ModelProjSegment");
            }
            catch (PhdDbException ex)
            {
                throw new PhdDbException(ex.Message);
            }
            finally
            {
                PhdAdoClass.closeConnection();
            }
        }
    }
}
