using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Common;
using PRIVARA.EventManager;

using System.Data;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    // Generated July 25, 2018 3:17:08 PM
    /// </summary>
    public class ModelProjectionClass : phdSqlBaseTable<ModelProjectionStruc>
    {
        /// <summary>
        /// Shared instance built with the default constructor. Callers that need another dal label
        /// use ModelProjectionClassNewInstance, which gives them a separate object with its own
        /// lock and list.
        /// </summary>
        private static readonly ModelProjectionClass instance = new ModelProjectionClass();
        private object lockObj;

        public static ModelProjectionClass ModelProjectionClassInstance
        {
            get { return instance; }
        }

        /// <summary>
        /// Instantiator for ModelProjectionClass object
        /// </summary>
        public static ModelProjectionClass ModelProjectionClassNewInstance(string dalLabel)
        {
            // Each call returns a new object, so list state and lockObj are not shared with the
            // singleton or with other labelled instances.
            return new ModelProjectionClass(dalLabel);
        }

        /// <summary>
        /// Get the next inserted auto increment id
        /// </summary>
        public int NextInsertedId 
        {
            get{ return WorkList.NextInsertedId;}
        }

        /// <summary>
        /// Default Constructor for the class. Initializes the class with the connection string
        /// and a blank where string.
        /// </summary>
        internal ModelProjectionClass() :base()
        {
            setupSqlStatements();
            lockObj = new object();
        }

        internal ModelProjectionClass(string dalLabel) : base(dalLabel)
        {
            setupSqlStatements();
            lockObj = new object();
        }

        #region Select methods
        /// <summary>
        // Get all rows
        /// </summary>
        /// <returns>Returns a list of type ModelProjectionStruc
        /// </returns>
        public override phdBaseListCl<ModelProjectionStruc> getAll()
        {
            ModelProjectionStruc workStruc = new ModelProjectionStruc();
            workStruc.Clear();
            // getAll passes a freshly cleared struct through the primary-key path, so the rows
            // returned depend on buildPkWhereClause adding no filter for the cleared id.
            return getByPk(workStruc);
        }

        /// <summary>
        // Get all rows by the primary key.
        /// </summary>
        /// <param name="ModelProjectionStruc">Struct of type ModelProjectionStruc containing a where clause</param>
        /// <returns>Returns a list of type ModelProjectionStruc
        /// </returns>
        public virtual phdBaseListCl<ModelProjectionStruc> getById(ModelProjectionStruc struc)
        {
            return getByPk(struc);
        }

        /// <summary>
        // Get all rows by the primary key.
        /// </summary>
        /// <param name="ModelProjectionStruc">Struct of type ModelProjectionStruc containing a where clause</param>
        /// <returns>Returns a list of type ModelProjectionStruc
        /// </returns>
        public override phdBaseListCl<ModelProjectionStruc> getByPk(ModelProjectionStruc struc)
        {
            var resList = new phdBaseListCl<ModelProjectionStruc>();

            // The statement text, the parameter collection and the work list are per-instance
            // state, so building the select and reading the results must happen under the same
            // lock.
            lock (lockObj)
            {
                PhdAdoClass.clearParameters();
                // If the where clause comes back empty, the select is issued unfiltered and
                // returns every row.
                buildPkSelectStatement(buildPkWhereClause(struc));

                try
                {
                    base.BaseExecuteReader(resList);
                    // Rows read here are merged into the in-memory work list as well as being
                    // returned to the caller.
                    MergeLists(resList);
                }
                catch (PhdDbException e)
                {
                    // Only the message is carried into the new exception.
                    throw new PhdDbException(e.Message);
                }

            }
            return resList;
        }

        /// <summary>
        // Get all rows by the primary key. Supports an order by clause
        /// </summary>
        /// <param name="ModelProjectionStruc">Struct of type ModelProjectionStruc containing a where clause</param>
        /// <param name="String">Containing an order by clause</param>
        /// <returns>Returns a list of type ModelProjectionStruc</returns>
        
        public virtual phdBaseListCl<ModelProjectionStruc> getByPk(ModelProjectionStruc struc, string orderBy)
        {
            phdBaseListCl<ModelProjectionStruc> resList;

            lock (lockObj)
            {
                // TempOrderBy is instance state that getByPk picks up. It is set and cleared
                // inside the lock so concurrent callers cannot see each other's order by. The
                // nested getByPk takes the same lock again, which is allowed because C# locks are
                // re-entrant for the owning thread.
                base.TempOrderBy = orderBy;
                resList = getByPk(struc);
                base.TempOrderBy = string.Empty;
            }
            return resList;
        }



        /// <summary>
        // Load a ModelProjection struct with primary keys
        /// </summary>
        /// <param name="(InModelProjectionId">value of type int</param>
        /// <returns>Returns a ModelProjectionStruc
        /// </returns>
        public virtual ModelProjectionStruc primePkFields
            (int  inModelProjectionId )
        {
            ModelProjectionStruc struc =  new ModelProjectionStruc();

            struc.Clear();
            struc.ModelProjectionId = inModelProjectionId;
            return struc;
        }

        /// <summary>
        // Get all rows by the cluster key.
        /// </summary>
        /// <param name="ModelProjectionStruc">Struct of type ModelProjectionStruc containing a where clause</param>
        /// <returns>Returns a list of type ModelProjectionStruc
        /// </returns>
        public override phdBaseListCl<ModelProjectionStruc> getByCluster(ModelProjectionStruc struc)
        {
            // The cluster key is the same single id column as the primary key, so the cluster
            // lookup delegates to getByPk.
            return getByPk(struc);
        }

        /// <summary>
        // Get all rows by the cluster key.
        /// </summary>
        /// <param name="IPhdAdo">ADO object to use.</param>
        /// <param name="ModelProjectionStruc">Struct of type ModelProjectionStruc containing a where clause</param>
        /// <returns>Returns a list of type ModelProjectionStruc
        /// </returns>
        internal virtual phdBaseListCl<ModelProjectionStruc> getByCluster(IPhdAdo ado, ModelProjectionStruc struc)
        {
            // Routes the lookup through the given ADO object and then puts the instance's own one
            // back, under lockObj and even if the lookup throws.
            phdBaseListCl<ModelProjectionStruc> resList;
            lock (lockObj)
            {
                IPhdAdo oldAdo = PhdAdoClass;
                PhdAdoClass = ado;
                try
                {
                    resList = getByCluster(struc);
                }
                finally
                {
                    PhdAdoClass = oldAdo;
                }
            }
            return resList;
        }

        /// <summary>
        // Read rows
        /// </summary>
        /// <param name="IPhdAdo">ADO object to use.</param>
        /// <returns>Returns a list of type ModelProjectionStruc
        /// </returns>
        internal phdBaseListCl<ModelProjectionStruc> readRows(IPhdAdo ado)
        {
            var resList = new phdBaseListCl<ModelProjectionStruc>();

            lock (lockObj)
            {
                // The caller's ADO object must already be positioned on an open reader. This
                // method only walks it and neither opens nor closes anything.
                IPhdAdo oldAdo = PhdAdoClass;
                PhdAdoClass = ado;
                try
                {
                    while (PhdAdoClass.Read())
                    {
                        // fillWorkStruct reads through PhdAdoClass, which is why the given ADO object
                        // is swapped in before the loop.
                        fillWorkStruct();
                        resList.AddFromRead(workStruct);
                    }

                    // Merge happens before the original ADO object is restored, while the lock is
                    // still held.
                    MergeLists(resList);
                }
                finally
                {
                    PhdAdoClass = oldAdo;
                }
            }
            return resList;
        }

        /// <summary>
        // Get all rows by the cluster key. Supports an order by clause.
        /// </summary>
        /// <param name="ModelProjectionStruc">Struct of type ModelProjectionStruc containing a where clause</param>
        /// <param name="String">Containing an order by clause</param>
        /// <returns>Returns a list of type ModelProjectionStruc</returns>

        public virtual phdBaseListCl<ModelProjectionStruc> getByCluster(ModelProjectionStruc struc, string orderBy)
        {
            phdBaseListCl<ModelProjectionStruc> resList;

            lock (lockObj)
            {
                base.TempOrderBy = orderBy;
                resList = getByCluster(struc);
                base.TempOrderBy = string.Empty;
            }
            return resList;
        }

        /// <summary>
        // Load a ModelProjection struct with cluster keys
        /// </summary>
        /// <param name="(InModelProjectionId">value of type int</param>
        /// <returns>Returns a ModelProjectionStruc
        /// </returns>
        public virtual ModelProjectionStruc primeClusterFields
            (int  inModelProjectionId )
        {
            // Cluster fields are the same as the primary key fields.
            return primePkFields(inModelProjectionId);
        }

        /// <summary>
        // Get all rows by the label.
        /// </summary>
        /// <param name="ModelProjectionStruc">Struct of type ModelProjectionStruc containing a where clause</param>
        /// <returns>Returns a list of type ModelProjectionStruc
        /// </returns>
        public override phdBaseListCl<ModelProjectionStruc> getByLabel(ModelProjectionStruc struc)
        {
            var resList = new phdBaseListCl<ModelProjectionStruc>();

            lock (lockObj)
            {
                // Upper-casing both sides makes the match case-insensitive. The label travels as a
                // parameter rather than being spliced into the SQL text.
                SqlStr = baseSelect + " where (upper(ModelProjection.Label) = upper(@InLabel)) order by ModelProjection.Label";
                PhdAdoClass.clearParameters();
                PhdAdoClass.AddInputParameter("InLabel", struc.Label);

                try
                {
                    base.BaseExecuteReader(resList);
                    MergeLists(resList);
                }
                catch (PhdDbException e)
                {
                    throw new PhdDbException(e.Message);
                }
            }
            return resList;
        }
        #endregion Select Methods

        #region Update methods
        
        /// <summary>
        // Set a struct by status
        /// </summary>
        /// <param name="ModelProjectionStruc">Database struct from ModelProjection row</param>
        public override ModelProjectionStruc setById(ModelProjectionStruc struc)
        {
            var transFlag = false;
            var closeFlag = false;
            var retStruc = new ModelProjectionStruc();
            
            // Unchanged rows return the same struct without opening a connection or touching the
            // database.
            if (struc.Status == RecordStatus.Clean)
                return struc;
            
            // The connection is closed in finally only when this call opened it. A connection the
            // caller opened is left open.
            if (PhdAdoClass.State != System.Data.ConnectionState.Open)
            {
                PhdAdoClass.openConnection();
                closeFlag = true;
            }

            try
            {
                switch (struc.Status)
                {
                    // No transaction is begun for a new row. Modified and deleted rows each run
                    // inside a transaction begun here.
                    case RecordStatus.Insert:
                        retStruc = insertRow(struc);
                        break;
                    case RecordStatus.Change:
                        PhdAdoClass.BeginTransaction();
                        transFlag = true;
                        retStruc = updateRow(struc);
                        break;
                    case RecordStatus.Delete:
                        PhdAdoClass.BeginTransaction();
                        transFlag = true;
                        deleteRow(struc);
                        break;
                    default:
                        // Any status other than NewRow, Modified or Deleted ends up here and is
                        // reported as an exception.
                        throw new PhdDbException("Invalid value for the RecordStatus field during an update of the Convention table.");
                }
            }
            catch (PhdDbException e)
            {
                throw new PhdDbException(e.Message);
            }
            finally
            {
                // The finally block always ends a transaction begun here, including after a
                // failure. The failing helpers set TransactionError before they throw.
                if (transFlag)
                    PhdAdoClass.EndTransaction();
                if (closeFlag)
                    PhdAdoClass.closeConnection();
            }
             
            return retStruc;
        }

        /// <summary>
        // Update the list
        /// </summary>
        public override void setAll()
        {
            var transFlag = false;
            lock (lockObj)
            {
                // The transaction is begun here only when this call opens the connection. If the
                // caller already had it open, the caller owns both the connection and the
                // transaction and must end them.
                if (PhdAdoClass.State != System.Data.ConnectionState.Open)
                {
                    PhdAdoClass.openConnection();
                    PhdAdoClass.BeginTransaction();
                    transFlag = true;
                }

                try
                {
                    // Order matters. Deletes are sent first from DeletedList, then rows marked
                    // Modified, then rows marked NewRow. All three go in the same transaction when
                    // one was begun here.
                    deleteAllFromList();
                    updateAllFromList();
                    insertAllFromList();
                }
                catch (PhdDbException e)
                {
                    // Flags the ADO object before rethrowing so that EndTransaction in finally
                    // sees the failure.
                    PhdAdoClass.TransactionError = true;
                    throw new PhdDbException(e.Message);
                }
                finally
                {
                     if (transFlag)
                     {
                         PhdAdoClass.EndTransaction();
                         PhdAdoClass.closeConnection();
                     }
                }
            }
        }

        #region Helpers

        /// <summary>
        // Build a where clause 
        /// </summary>
        /// <param name="ModelProjectionStruc">Consists of the columns that make up the primary key.</param>
        /// <returns>Returns a string with the where clause to determine select, update, and delete statments.
        /// </returns>
        string buildPkWhereClause(ModelProjectionStruc struc)
        {
            var fullWhere = new StringBuilder();

            // Only a non-negative id adds a filter. A negative id gives an empty where clause and
            // therefore an unfiltered statement.
            if (struc.ModelProjectionId >= 0)
                this.addFieldToWhereClause<int>("ModelProjectionId", fullWhere, struc.ModelProjectionId);

            // Wrapping the clause in parentheses with spaces lets the caller append it directly
            // after "where".
            if (fullWhere.Length > 0)
                return " (" + fullWhere.ToString() + ") ";
            return string.Empty;
        }

        /// <summary>
        // Build a where clause 
        /// </summary>
        /// <param name="ModelProjectionStruc">Consists of the columns that make up a cluster key.</param>
        /// <returns>Returns a string with the where clause to determine select, update, and delete statments.
        /// </returns>
        string buildClusterWhereClause(ModelProjectionStruc struc)
        {
            return buildPkWhereClause(struc);
        }

        /// <summary>
        /// Complete a select statement by adding a where clause.
        /// <param name="SB">StringBuilder object containing the where clause for the select statement.</param>
       /// </summary>
        void buildFkSelect(StringBuilder sb)
        {
            // A builder holding at most one character is treated as no filter, and the select
            // falls back to the default order.
            if (sb.Length > 1)
                SqlStr = baseSelect + " where (" + sb.ToString() + ")" + DefaultOrderBy;        
            else
                SqlStr = baseSelect + DefaultOrderBy;
        }

        /// <summary>
        /// Adds foreign key info to a where clause.
        /// </summary>
        /// <param name="StringBuilder">Pointer to the string builder class containing the text built up to this point.</param>
        /// <param name="ModelProjectionStruc">The struc to build from.</param>
        protected virtual void addFkToWhereClause(StringBuilder sb, ModelProjectionStruc struc)
        {
        }

        /// <summary>
        /// Setup sql statements for insert, update, and delete.
        /// </summary>
        void setupSqlStatements()
        {
            TableId = TableIdCl.TableId("ModelProjection");
            TableName = "ModelProjection";
            // Column order here fixes the reader ordinals used in fillWorkStruct: 0 is the id and
            // 5 is BeginCum.
            baseSelect = "select ModelProjectionId, CumXProductId, Protection,\r\n Label, StartDate, BeginCum\r\n  from Model.Projection";
            DefaultOrderBy = " order by ModelProjectionId";
            PkDefaultOrderBy = " order by ModelProjectionId";
            defaultWhere = "  where (ModelProjectionId = @InModelProjectionId)";
            defaultRange = " where (ModelProjectionId >= @StartModelProjectionId and ModelProjectionId <= @EndModelProjectionId)"; 

            // The insert omits ModelProjectionId, so the database assigns the id. The table-valued
            // parameter still carries that column.
            InsertRowsSql = "insert into Model.Projection(CumXProductId, Protection, Label, \r\nStartDate, BeginCum) \r\nselect inTbl.CumXProductId, inTbl.Protection, inTbl.Label, \r\ninTbl.StartDate, inTbl.BeginCum from @InTable as inTbl"; 
            // The update and delete statements join on ModelProjectionId, so every row sent must
            // carry its real id.
            UpdateRowsSql = "update Model.Projection\r\n set CumXProductId = inTbl.CumXProductId, Protection = inTbl.Protection, \r\nLabel = inTbl.Label, StartDate = inTbl.StartDate, \r\nBeginCum = inTbl.BeginCum from Model.Projection\r\n inner join @inTable inTbl on \r\nModel.Projection.ModelProjectionId = inTbl.ModelProjectionId"; 
            DeleteRowsSql = "delete Model.Projection\r\n from Model.Projection\r\n inner join @inTable inTbl on \r\nModel.Projection.ModelProjectionId = inTbl.ModelProjectionId"; 

            // The schema must be built after TableName and the SQL strings are set, because
            // setupSqlStatements runs from both constructors before any use.
            buildTableSchema();
        }

        /// <summary>
        /// Insert all in the list.
        /// </summary>
        void insertAllFromList()
        {
            PhdAdoClass.ClearRows();
            // The 0 is passed as the auto column number and matches ModelProjectionId, the first
            // column in the schema.
            addListToTable(RecordStatus.Insert, 0);

            PhdAdoClass.UpdateRows(TableTypeName, InsertRowsSql);
        }

        /// <summary>
        /// Update all in the list.
        /// </summary>
        void updateAllFromList()
        {
            PhdAdoClass.ClearRows();
            addListToTable(RecordStatus.Change);

            PhdAdoClass.UpdateRows(TableTypeName, UpdateRowsSql);
        }

        /// <summary>
        /// Add list to DataTable, given a status
        /// </summary>
        void addListToTable(RecordStatus stat, int autoColNumber)
        {
            // Only rows whose status equals the requested one are copied. A list holding none
            // still sends an empty batch.
            for (int i = 0; i < workList.Count; i++)
            {
                if (workList[i].Status == stat)
                    addInsertRowToTable(workList[i], autoColNumber);
            }
        }

        /// <summary>
        /// Add list to DataTable, given a status
        /// </summary>
        void addListToTable(RecordStatus stat)
        {
            for (int i = 0; i < workList.Count; i++)
            {
                if (workList[i].Status == stat)
                    addRowToTable(workList[i]);
            }
        }

        /// <summary>
        /// Delete all rows in the list
        /// </summary>
        void deleteAllFromList()
        {
            var deleteRows = 0;

            PhdAdoClass.ClearRows();
            // The expected count is taken before rows are queued. The database must report exactly
            // this many deletions.
            deleteRows += WorkList.DeletedList.Count;
 
             for (int i = 0; i < WorkList.DeletedList.Count; i++)
                addDeleteToRowTable(WorkList.DeletedList[i]);
           
            // Any mismatch throws before DeletedList is cleared, so the pending deletes stay
            // queued.
            if (PhdAdoClass.DeleteRows(TableTypeName, DeleteRowsSql) != deleteRows)
                throw new PhdDbException("Number of rows do not match");
             // Clearing only after a matching count means a later setAll resends nothing already
             // deleted.
             WorkList.DeletedList.Clear();
        }

        /// <summary>
        // Fill a work struct with data from an open ADO object.
        /// </summary>
        protected override void fillWorkStruct()
        {
            // Ordinals follow the column order of baseSelect. Column 2 is read into IsPublished.
            workStruct.ModelProjectionId = PhdAdoClass.GetInt32(0); 
            workStruct.CumXProductId = PhdAdoClass.GetInt32(1); 
            workStruct.IsPublished = PhdAdoClass.GetBoolean(2); 
            // Trim strips padding so later label comparisons are not thrown off by trailing
            // blanks.
            workStruct.Label = PhdAdoClass.GetString(3).Trim(); 
            workStruct.StartDate.LinkDate = PhdAdoClass.GetDateTime(4); 
            workStruct.BeginCum = PhdAdoClass.GetDouble(5); 
        }
        #endregion Helpers

        #endregion Update methods

        #region List Functions

        /// <summary>
        /// Given a struc, try to find it in the list using the primary key.
        /// </summary>
        /// <param name="ModelProjectionStruc">The structure to use for searching with. </param>
        /// <returns>
        /// The found row or an empty structure. If an empty structure is returned
        /// the caller should check to see if the found structure is empty
        /// </returns>
        public override ModelProjectionStruc findByLabel(ModelProjectionStruc idToFind)
        { 
            var retStruc = new ModelProjectionStruc();

            // An empty list throws rather than returning an empty struct.
            if (workList.Count <= 0)
                throw new PhdDbException("Attempt to locate a record with an empty list. Reload the list and try again.");

            for (int index = 0; index < workList.Count; index++)
            {
                // The comparison ignores case, in keeping with the upper() comparison in
                // getByLabel. The first match wins when labels repeat.
                if (String.Compare(workList[index].Label, idToFind.Label, true) == 0)
                {
                    retStruc = workList[index];
                    break;
                }
            }
            // When nothing matches, the caller gets a new default struct and has to test it for
            // emptiness.
            return retStruc;
        }

        #endregion List Functions

        #region CRUD methods

        /// <summary>
        // Insert a ModelProjection row inside a lock.
        /// </summary>
        /// <param name="struc">Database struct from ModelProjection row</param>
        /// <returns>returns a database struct for the object inserted.</returns>
        public ModelProjectionStruc insertRow(ModelProjectionStruc struc)
        {
            ModelProjectionStruc retStruc = new ModelProjectionStruc();

            lock (lockObj)
            {
                // The public wrapper only adds the lock. The ado overload can be called directly
                // with a caller's own ADO object.
                retStruc = insertRow(struc, PhdAdoClass);
            }
            return retStruc;
        }

        /// Update a ModelProjection row inside a lock.
        /// </summary>
        /// <param name="ModelProjectionStruc">Database struct from ModelProjection row</param>
        /// <returns>returns a database struct for the object updated.</returns>
        public ModelProjectionStruc updateRow(ModelProjectionStruc struc)
        {
            var retStruc = new ModelProjectionStruc();

            lock (lockObj)
            {
                retStruc = updateRow(struc, PhdAdoClass);
            }
            return retStruc;
        }
 
        /// <summary>
        // Delete a ModelProjection row inside a lock..
        /// </summary>
        /// <param name="ModelProjectionStruc">Database struct from ModelProjection row</param>
        public void deleteRow(ModelProjectionStruc struc)
        {
            lock (lockObj)
            {
                deleteRow(struc, PhdAdoClass);
            }
        }

        #region Helpers

        /// <summary>
        // Insert a ModelProjection row.
        /// </summary>
        /// <param name="ModelProjectionStruc">Database struct from ModelProjection row</param>
        /// <param name="IPhdAdo">ADO class to use for access</param>
        /// <returns>returns a database struct for the object updated.</returns>
        public ModelProjectionStruc insertRow(ModelProjectionStruc struc, IPhdAdo ado)
        {
            int autoInc = 0;
            ModelProjectionStruc retStruc = new ModelProjectionStruc();

            try
            {
                // The final argument, 5, is the index of autoInc in the argument array, which is
                // the slot read back as the new id.
                autoInc = ado.callSpOut<int>("Ins_ModelProjection", new object[] { struc.CumXProductId,  struc.IsPublished,  struc.Label,  struc.StartDate,  struc.BeginCum,  autoInc }, 5);
                // Only a positive returned id counts as success. Zero or a negative value marks
                // the transaction as failed and throws.
                if (autoInc > 0)
                {
                    retStruc = struc;
                    // A successfully inserted struct is marked Unchanged and stamped with the
                    // database id. LastAutoInc records that id for the table.
                    retStruc.NextInsertedId = 0;
                    retStruc.Status = RecordStatus.Clean;
                    retStruc.ModelProjectionId = autoInc;
                    LastAutoInc = autoInc;
                }
                else
                {
                    ado.TransactionError = true;
                    throw new PhdDbException("Insert failed");
                }
            }
            catch (PhdDbException e)
            {
                ado.TransactionError = true;
                throw new PhdDbException(e.Message);
            }   
            return retStruc;
        }

        /// <summary>
        // Update a ModelProjection row.
        /// </summary>
        /// <param name="ModelProjectionStruc">Database struct from ModelProjection row</param>
        /// <param name="IPhdAdo">ADO class to use for access</param>
        /// <returns>returns a database struct for the object updated.</returns>
        public ModelProjectionStruc updateRow(ModelProjectionStruc struc, IPhdAdo ado)
        {
            var updateQuery = "update Model.Projection set cumXProductId = @InCumXProductId, \r\nProtection = @InIsPublished, \r\nlabel = @InLabel, \r\nstartDate = @InStartDate, \r\nbeginCum = @InBeginCum\r\n where(modelProjectionId = @InModelProjectionId)";
            var retStruc = new ModelProjectionStruc();

            try {
                ado.clearParameters();
                ado.AddInputParameter("InCumXProductId", struc.CumXProductId);
                ado.AddInputParameter("InIsPublished", struc.IsPublished);
                ado.AddInputParameter("InLabel", struc.Label);
                ado.AddInputParameter("InStartDate", struc.StartDate.LinkDate);
                ado.AddInputParameter("InBeginCum", struc.BeginCum);
                ado.AddInputParameter("InmodelProjectionId", struc.ModelProjectionId);
                // Zero rows affected means no row had that id, and it is treated as an error
                // rather than a silent no-op.
                if (ado.ExecuteNonQuery(updateQuery) <= 0)
                {
                    ado.TransactionError = true;
                    throw new PhdDbException("No rows updated");
                }
                retStruc = struc;        
                retStruc.Status = RecordStatus.Clean;
                // The list entry matching struc is replaced so the in-memory copy shows the saved,
                // Unchanged state.
                workList[struc] = retStruc;
            }
            catch(PhdDbException e)
            {
                ado.TransactionError = true;
                throw new PhdDbException(e.Message);
            }
            return retStruc;
        }
 
        /// <summary>
        // Delete a ModelProjection row.
        /// </summary>
        /// <param name="ModelProjectionStruc">Database struct from ModelProjection row</param>
        /// <param name="IPhdAdo">ADO class to use for access</param>
        void deleteRow(ModelProjectionStruc struc, IPhdAdo ado)
        {
            var deleteQuery = "delete from Model.Projection\r\n where(modelProjectionId = @InModelProjectionId)";

            try {
                ado.clearParameters();
                ado.AddInputParameter("InModelProjectionId", struc.ModelProjectionId);
                // As with update, deleting zero rows is an error.
                if (ado.ExecuteNonQuery(deleteQuery) <= 0)
                {
                    ado.TransactionError = true;
                    throw new PhdDbException("No rows deleted");
                }
                // The row leaves the work list only after the database delete succeeded.
                WorkList.Remove(struc);
            }
            catch (PhdDbException e)
            {
                ado.TransactionError = true;
                throw new PhdDbException(e.Message);
            }
        }

        #endregion Helpers

        #endregion CRUD methods

        #region Events

        /// <summary>
        /// Event handler for the listAdd event.
        /// </summary>
        protected override void ListAddEventHandler(object sender, ModelProjectionStruc data)
        {
            // Subscribers receive the added row stamped with the list's next inserted id.
            data.NextInsertedId = workList.NextInsertedId;
            var eventArgs = new PhdDbEventArgs<ModelProjectionStruc>(data, "ModelProjectionList");
            evMgr.Fire(ModelProjectionEvEnum.ModelProjectionListChanged, this, eventArgs);
            workList.ListDirty = true;
        }

        /// <summary>
        /// Event handler for the listChange event.
        /// </summary>
        protected override void ListChangeEventHandler(object sender, ModelProjectionStruc data)
        {
            var eventArgs = new PhdDbEventArgs<ModelProjectionStruc>(data, "ModelProjectionList");
            evMgr.Fire(ModelProjectionEvEnum.ModelProjectionListChanged, this, eventArgs);
            // A row switched to Deleted is parked in DeletedList so that the next setAll sends it
            // through deleteAllFromList.
            if (data.Status == RecordStatus.Delete)
                WorkList.saveToDeleted(data);
            // Every list event marks the list dirty.
            workList.ListDirty = true;
        }

        /// <summary>
        /// Event handler for the listDelete event.
        /// </summary>
        protected override void ListDeleteEventHandler(object sender, ModelProjectionStruc data)
        {
            var eventArgs = new PhdDbEventArgs<ModelProjectionStruc>(data, "ModelProjectionList");
            evMgr.Fire(ModelProjectionEvEnum.ModelProjectionListDeleted, this, eventArgs);
            workList.ListDirty = true;
        }
        #endregion Events

        #region Table setup

        /// <summary>
        /// Adds the primary key info to a datatable to delete important for autoupdate.
        /// </summary>
        /// <param name="ModelProjectionStruc">The structure to add to the table.</param>
        protected void addDeleteToRowTable(ModelProjectionStruc struc)
        {
            // Only the key is sent for deletes, because DeleteRowsSql joins on ModelProjectionId
            // alone.
            base.addRowToTable(new object[]
            {
                struc.ModelProjectionId
            });
        }

        /// <summary>
        /// Add row with auto
        /// </summary>
        protected void addInsertRowToTable(ModelProjectionStruc struc, int autoColNumber)
        {
   
            // Value order must follow the schema columns built in buildTableSchema.
            base.addRowToTable(new object[]
            {
                struc.ModelProjectionId,
                struc.CumXProductId,
                struc.IsPublished,
                struc.Label,
                struc.StartDate,
                struc.BeginCum
            }, autoColNumber);
        }

        /// <summary>
        // Add a ModelProjection structure to the table
        /// </summary>
        /// <param name="ModelProjectionStruc">Database struct from ModelProjection row</param>
        protected void addRowToTable(ModelProjectionStruc struc)
        {
            // Same column order as buildTableSchema. A row with values out of order would be bound
            // to the wrong columns in the batch SQL.
            base.addRowToTable(new object[]
            {
            	struc.ModelProjectionId,
                struc.CumXProductId,
                struc.IsPublished,
                struc.Label,
                struc.StartDate,
                struc.BeginCum
            });
        }

        /// <summary>
        /// Build a table schema for inserting and updating.
        /// </summary>

        protected void buildTableSchema()
        {
            

            createDataTable("ModelProjection");
            // The schema defines column order for every batched row. The true flag sits on
            // ModelProjectionId, the column the insert leaves to the database.
            buildTableSchema("ModelProjectionId", "int", true);
            buildTableSchema("CumXProductId", "int");
            buildTableSchema("Protection", "bool");
            buildTableSchema("Label", "string");
            buildTableSchema("StartDate", "DateTime");
            buildTableSchema("BeginCum", "double");
        }
        #endregion Table setup

        #region handy

        /// <summary>
        // Import data: Bulk load data using ADO import
        /// </summary>
        public void ImportData()
        {
            try
            {
                // The connection is always opened here and always closed in finally, whatever
                // state it was in before.
                PhdAdoClass.openConnection();
                PhdAdoClass.ImportTable(TableName, "dbo.import_ModelProjection");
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
        
        #endregion handy
    }
}
