/*
 * Reads and writes rows of the Corp.MM_GlobalStatVar table, whose two int columns,
 * CorpStaticVariableId and ModelDeckId, are both the primary key and the cluster. A read builds a
 * where clause from whichever key fields the search struct carries and appends it to baseSelect.
 * It runs the select under lockObj on the shared PhdAdoClass connection and passes the rows to
 * MergeLists as well as returning them. Writes take one of two routes: setById applies one struct
 * by its Status through a stored procedure or a parameterised update or delete, while setAll sends
 * the whole work list as table-valued rows, deletes first, then updates, then inserts. The list
 * event handlers fire change events, mark the list dirty and queue entries changed to Delete
 * status for the bulk delete.
 */
using System;
using System.Data;
using System.Text;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
    public class MM_GlobalStatVarClass: phdSqlBaseTable<MM_GlobalStatVarStruc> 
    {
        /// <summary>
        /// Serialises use of the shared PhdAdoClass connection, its parameter list and TempOrderBy,
        /// so only one read or write runs on this instance at a time.
        /// </summary>
        private object lockObj;
  
    // Singleton paradigm
        internal MM_GlobalStatVarClass()
        {
            // Sets the table name, every SQL string and the row table schema, which all later
            // reads and writes depend on; each constructor calls it.
            setupSqlStatements();
			lockObj = new object();
        }

        /// <summary>
        /// Built once, on first use of the type, with the base class's default connection;
        /// MM_GlobalStatVarClassNewInstance gives a separate instance bound to another data access
        /// label.
        /// </summary>
        private static readonly MM_GlobalStatVarClass instance =
            new MM_GlobalStatVarClass();

        public static MM_GlobalStatVarClass MM_GlobalStatVarClassInstance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Each call returns a new instance with its own lock object, so its locking is independent
        /// of the singleton's.
        /// </summary>
        public static MM_GlobalStatVarClass MM_GlobalStatVarClassNewInstance(string dalLabel)
        {
            return new MM_GlobalStatVarClass(dalLabel);
        }
        
        public int NextInsertedId {
			get
			{
				return WorkList.NextInsertedId;
			}
		}

	    internal MM_GlobalStatVarClass(string dalLabel)
            :base(dalLabel)
        {
            setupSqlStatements();
			lockObj = new object();
        }

        public override phdBaseListCl<MM_GlobalStatVarStruc> getAll()
        {
            // A cleared key is passed to getByPk, and buildPkWhereClause adds a field only when it
            // is zero or more, so every row is read only if Clear leaves both ids negative.
            MM_GlobalStatVarStruc key = new MM_GlobalStatVarStruc();
            key.Clear();
            return getByPk(key);
        }

        public virtual phdBaseListCl<MM_GlobalStatVarStruc> getById(
            MM_GlobalStatVarStruc struc)
        {
            return getByPk(struc);
        }

        public override phdBaseListCl<MM_GlobalStatVarStruc> getByPk(
           MM_GlobalStatVarStruc struc)

        {
           phdBaseListCl<MM_GlobalStatVarStruc> returnList =
               new phdBaseListCl<MM_GlobalStatVarStruc>(); 
           // Parameters are cleared first, so none left on the shared connection by an earlier
           // call are sent with this select.
           lock (lockObj)
            {
                PhdAdoClass.clearParameters();
                // For example, CorpStaticVariableId 5 with ModelDeckId -1 yields a clause on
                // CorpStaticVariableId alone, matching every model deck for that variable.
                buildPkSelectStatement(buildPkWhereClause(struc));
                try
                {
                    BaseExecuteReader(returnList);
                    // The rows are handed to MergeLists besides being returned to the caller.
                    MergeLists(returnList);
                }
                catch (PhdDbException ex)
                {
                    // Rethrown as a new PhdDbException carrying only the message.
                    throw new PhdDbException(ex.Message);
                }
            }
           return returnList;
        }

        public virtual phdBaseListCl<MM_GlobalStatVarStruc> getByPk(
            MM_GlobalStatVarStruc struc,
            string orderBy)
        {
			// The lock is also taken inside getByPk, but C# locks are reentrant on the same
			// thread, so this does not deadlock. It keeps another caller from changing TempOrderBy
			// between the set and the reset.
			lock (lockObj)
			{
				TempOrderBy = orderBy;
				phdBaseListCl<MM_GlobalStatVarStruc> retList = getByPk(struc);
				// Reset so the next read on this instance does not inherit this caller's order.
				TempOrderBy = String.Empty;
				return retList;
			}
        }

		/// <summary>
		/// Builds a key with both ids set, so getByPk or getByCluster matches at most one row.
		/// </summary>
		public virtual MM_GlobalStatVarStruc primePkFields(int inCorpStaticVariableId, int inModelDeckId)
		{
			MM_GlobalStatVarStruc strucKey = new MM_GlobalStatVarStruc();
			strucKey.Clear();
			strucKey.CorpStaticVariableId = inCorpStaticVariableId;
			strucKey.ModelDeckId = inModelDeckId;

			return strucKey;
		}

        public override phdBaseListCl<MM_GlobalStatVarStruc> getByCluster(
          MM_GlobalStatVarStruc  struc)

        {
           return getByPk(struc); // MM_GlobalStatVar's cluster is its primary key.
        }

        internal virtual phdBaseListCl<MM_GlobalStatVarStruc> getByCluster(IPhdAdo ado,
            MM_GlobalStatVarStruc struc)
        {
            // Runs the read on the caller's connection, for example one inside an open
            // transaction, then puts back the instance's own connection, even if getByCluster
            // throws.
            phdBaseListCl<MM_GlobalStatVarStruc> retVals;
            lock (lockObj)
            {
                IPhdAdo altIpda = PhdAdoClass;
                PhdAdoClass = ado;
                try
                {
                    retVals = getByCluster(struc);
                }
                finally
                {
                    PhdAdoClass = altIpda;
                }
            }
            return retVals;
        }

        internal phdBaseListCl<MM_GlobalStatVarStruc> readRows(
            IPhdAdo ado)
        {
            phdBaseListCl<MM_GlobalStatVarStruc> retStruc = new phdBaseListCl<MM_GlobalStatVarStruc>();
            lock (lockObj)
			{
                // The instance's connection is saved so that fillWorkStruct, which reads through
                // PhdAdoClass, reads from the caller's reader, and it is put back after the loop.
                IPhdAdo altIpda = PhdAdoClass;
                PhdAdoClass = ado;
                // Each Read advances the caller's already executed reader, so an empty result set
                // gives an empty list.
                while (PhdAdoClass.Read())
                {
                    fillWorkStruct();
                    retStruc.AddFromRead(workStruct);
                }
                MergeLists(retStruc);
                PhdAdoClass = altIpda;
            }
            return retStruc;
        }

        public virtual phdBaseListCl<MM_GlobalStatVarStruc> getByCluster(
          MM_GlobalStatVarStruc  struc,
          string orderBy)

        {
			// Same pattern as the ordered getByPk: the order is set and reset under the lock,
			// which the inner call takes again on the same thread.
			lock (lockObj)
            {
                TempOrderBy = orderBy;
                phdBaseListCl<MM_GlobalStatVarStruc> retList = getByCluster(struc);
                TempOrderBy = String.Empty;
                return retList;
            }
            
        }

		public virtual MM_GlobalStatVarStruc primeClusterFields(int inCorpStaticVariableId, int inModelDeckId)
		{
			// The cluster key is the primary key, so this returns the same struct as
			// primePkFields.
			return primePkFields(inCorpStaticVariableId, inModelDeckId);
		}

        public virtual phdBaseListCl<MM_GlobalStatVarStruc> getByFk(
            MM_GlobalStatVarStruc struc)

        {
        phdBaseListCl<MM_GlobalStatVarStruc> returnList =
            new phdBaseListCl<MM_GlobalStatVarStruc>();
            lock (lockObj)
            {
                // sb holds only the conditions, and buildFkSelect wraps them with baseSelect and
                // DefaultOrderBy.
                StringBuilder sb = new StringBuilder();
                PhdAdoClass.clearParameters();
                // Besides the conditions, this appends each matched column name to TempOrderBy.
                addFkToWhereClause(sb, struc);
                // The text built here ends with DefaultOrderBy, not with TempOrderBy.
                buildFkSelect(sb);
                try
                {
                    BaseExecuteReader(returnList);
                    MergeLists(returnList);
                }
                catch (PhdDbException ex)
                {
                    throw new PhdDbException(ex.Message);
                }
                // Cleared because addFkToWhereClause appended column names to it during this call.
                TempOrderBy = String.Empty;
            }

        return returnList;
        }

        public virtual phdBaseListCl<MM_GlobalStatVarStruc> getByFk(
            MM_GlobalStatVarStruc struc,
            string orderBy)
        {
			lock (lockObj)
			{
				// Set before the inner call so addFkToWhereClause appends the key columns after
				// it; for example, an orderBy of "Name" becomes "Name, CorpStaticVariableId" when
				// CorpStaticVariableId is set.
				TempOrderBy = orderBy;
				phdBaseListCl<MM_GlobalStatVarStruc> retList = getByFk(struc);
				TempOrderBy = String.Empty;
				return retList;
			}
        				
        }

        public override MM_GlobalStatVarStruc setById(
            MM_GlobalStatVarStruc struc)
        {
            bool selfOpen = false;
            bool holdTransOpen = false;
            MM_GlobalStatVarStruc returnStruc = new MM_GlobalStatVarStruc();
            // A Clean struct has nothing to write, so it is returned unchanged before any
            // connection is opened.
            if (struc.Status == RecordStatus.Clean)
                return struc;
            // The connection is opened only if the caller has not already opened it, and selfOpen
            // makes finally close only a connection this method opened.
            if (PhdAdoClass.State != System.Data.ConnectionState.Open)
            {
               PhdAdoClass.openConnection();
               selfOpen = true;
            }                             
            try
            { 
                switch (struc.Status)
                {                     
                    case RecordStatus.Insert:
                        // Inserts start no transaction here, while updates and deletes below begin
                        // one that finally ends; insertRow returns a newly built struct rather
                        // than struc.
                        returnStruc = insertRow(struc);
                        break;
                    case RecordStatus.Change:
                        PhdAdoClass.BeginTransaction();
                        holdTransOpen = true;
                        returnStruc = updateRow(struc);
                        break;
                    case RecordStatus.Delete:
                        PhdAdoClass.BeginTransaction();
                        holdTransOpen = true; 
                        deleteRow(struc);
                        break;
                    default:
                        // Any status other than Insert, Change or Delete, after Clean has already
                        // returned, is rejected.
                        throw new PhdDbException(
                            "Invalid value for the RecordStatus field " + 
                            "during an update of the Convention table.");
                }
            }
            catch (PhdDbException ex)
            {
                throw new PhdDbException(ex.Message);
            }
            finally
            {
                // Runs on success and failure alike; on failure updateRow and deleteRow have
                // already set TransactionError on the connection.
                if (holdTransOpen)
                    PhdAdoClass.EndTransaction();
                if (selfOpen)
                    PhdAdoClass.closeConnection(); 
            }
                
                       
            return returnStruc;
        } 

        public override void setAll()
        {
            bool selfOpen = false;
			lock (lockObj)
			{
				// When there is no open connection, this method opens one and begins a transaction
				// and ends both in finally; otherwise it runs inside whatever the caller already
				// has open.
				if (PhdAdoClass.State != System.Data.ConnectionState.Open)
				{
					PhdAdoClass.openConnection();
					PhdAdoClass.BeginTransaction();
					selfOpen = true;
				}
				try
				{
					// Deletes run before inserts, so a key that was removed from the list and
					// added again is no longer in the table when the insert runs.
					deleteAllFromList();
					updateAllFromList();
					insertAllFromList();
				}
				catch (PhdDbException ex)
				{
					// The error is recorded on the connection before rethrowing, so whoever ends
					// the transaction can see it.
					PhdAdoClass.TransactionError = true;
					throw new PhdDbException(ex.Message);
				}
				finally
				{
					if (selfOpen)
					{
						PhdAdoClass.EndTransaction();
						PhdAdoClass.closeConnection();
					}
				}
			}
        }


# region SQL Server 2008 table type support
        private void insertAllFromList()
		{
			// Clears the row table that the previous bulk step filled, because deletes, updates
			// and inserts each reuse it in turn.
			PhdAdoClass.ClearRows();
			addListToTable(RecordStatus.Insert);
			// The rows go to the database as the table-valued parameter type named by
			// TableTypeName, and InsertRowsSql selects from it as @InTable.
			PhdAdoClass.UpdateRows(TableTypeName, InsertRowsSql);	
		}

        private void updateAllFromList()
		{
			PhdAdoClass.ClearRows();
			addListToTable(RecordStatus.Change);
			// UpdateRowsSql matches rows on both key columns against @inTable.
			PhdAdoClass.UpdateRows(TableTypeName, UpdateRowsSql);
		}

		private void addListToTable(RecordStatus stat, int autoColNumber)
		{
			for (int i = 0; i < workList.Count; i++)
				if (workList[i].Status == stat)
					addInsertRowToTable(workList[i], autoColNumber);
		}

	    /// <summary>
	    /// Copies only the work-list entries whose Status equals stat; for example, with Insert, a
	    /// list holding one Insert entry and one Clean entry adds one row.
	    /// </summary>
	    private void addListToTable(RecordStatus stat)
		{
			for (int i = 0; i < workList.Count; i++)
				if (workList[i].Status == stat)
					addRowToTable(workList[i]);
		}
         private void deleteAllFromList()
        {
            // rCount is the number of queued deletes, and DeleteRows must report exactly that many
            // rows removed; an empty queue expects zero.
            int rCount = 0;
            PhdAdoClass.ClearRows();
            rCount += WorkList.DeletedList.Count;
            for (int i = 0; i < WorkList.DeletedList.Count; i++)
                addDeleteToRowTable(WorkList.DeletedList[i]);
			
			// A mismatch, such as a queued row that is already gone from the table, throws before
			// the queue is cleared, so setAll marks the transaction as failed.
			if ( PhdAdoClass.DeleteRows(TableTypeName, DeleteRowsSql) != rCount)
                throw new PhdDbException("Number of rows do not match");
            // The queue is emptied only after the counts match, so a failed delete keeps its
            // entries.
            WorkList.DeletedList.Clear();
        }
#endregion

        

#region Private functions
        protected override void fillWorkStruct()
       {
            // Columns are read by position, so their order must follow baseSelect:
            // CorpStaticVariableId first, ModelDeckId second.
            workStruct.CorpStaticVariableId = PhdAdoClass.GetInt32(0); 
            workStruct.ModelDeckId = PhdAdoClass.GetInt32(1); 
        }
# endregion



#region  Select support

        private string buildPkWhereClause(MM_GlobalStatVarStruc struc)
        {
            StringBuilder sb = new StringBuilder();
            // A negative id counts as not set, and zero is a real value that is matched.
            if (struc.CorpStaticVariableId >= 0) 
                addFieldToWhereClause<int>(
                    "CorpStaticVariableId", sb, struc.CorpStaticVariableId);
            if (struc.ModelDeckId >= 0) 
                addFieldToWhereClause<int>(
                    "ModelDeckId", sb, struc.ModelDeckId);
            // The surrounding parentheses are added only when at least one condition exists; with
            // none the result is an empty string.
            if (sb.Length > 0)
                return " (" + sb.ToString() + ") ";
            return string.Empty;
        }


        private string buildClusterWhereClause(MM_GlobalStatVarStruc struc)
        {
            return buildPkWhereClause(struc);
        }

        private void buildFkSelect(StringBuilder sb)
        {
           // A length over 1 means addFkToWhereClause added a condition; with none, the select
           // reads every row in DefaultOrderBy order.
           if (sb.Length > 1)
                SqlStr = baseSelect + " where (" 
                    + sb.ToString() + ")"
                    + DefaultOrderBy;
            else
                SqlStr = baseSelect + DefaultOrderBy;
        }

        protected virtual void addFkToWhereClause(StringBuilder sb, MM_GlobalStatVarStruc struc)
        {
            // Unlike the primary-key lookup, only positive ids are added here, so zero counts as
            // not set.
            if (struc.CorpStaticVariableId > 0)
            {
		        addFieldToWhereClause<int>(
                    "CorpStaticVariableId", sb, struc.CorpStaticVariableId);
                // With both ids set and TempOrderBy empty, TempOrderBy ends as
                // "CorpStaticVariableId, ModelDeckId".
                if (TempOrderBy.Length > 0)
                    TempOrderBy = TempOrderBy.Trim() + ", CorpStaticVariableId";
                else
                    TempOrderBy = "CorpStaticVariableId";
            }
            if (struc.ModelDeckId > 0)
            {
		    addFieldToWhereClause<int>(
                    "ModelDeckId", sb, struc.ModelDeckId);
                if (TempOrderBy.Length > 0)
                    TempOrderBy = TempOrderBy.Trim() + ", ModelDeckId";
                else
                    TempOrderBy = "ModelDeckId";
            }
        }
# endregion

# region Static Sql Statements
        private void setupSqlStatements()
        {
            TableId = TableIdCl.TableId("MM_GlobalStatVar");
            TableName = "MM_GlobalStatVar";
	        baseSelect = "select CorpStaticVariableId, ModelDeckId"
			+ "\r\n  from Corp.MM_GlobalStatVar";
	        // DefaultOrderBy qualifies the columns with the table name, and PkDefaultOrderBy does
	        // not.
	        DefaultOrderBy = " order by MM_GlobalStatVar.CorpStaticVariableId, MM_GlobalStatVar.ModelDeckId";
            PkDefaultOrderBy = " order by CorpStaticVariableId, ModelDeckId";
	        defaultWhere = "  where (CorpStaticVariableId = @InCorpStaticVariableId and ModelDeckId = @InModelDeckId)";
            defaultRange = " where (CorpStaticVariableId >= @StartCorpStaticVariableId and CorpStaticVariableId <= @EndCorpStaticVariableId" +
			" and ModelDeckId = @StartModelDeckId and ModelDeckId = @EndModelDeckId)";
	        // The bulk statements read from the table-valued parameter that the addRowToTable
	        // helpers fill.
	        InsertRowsSql = "insert into Corp.MM_GlobalStatVar(\r\n" +
			"CorpStaticVariableId, ModelDeckId) " +
			"\r\nselect " +
			"\r\ninTbl.CorpStaticVariableId, inTbl.ModelDeckId from @InTable as inTbl";
	        UpdateRowsSql = "update Corp.MM_GlobalStatVar\r\n " +
			"set CorpStaticVariableId = inTbl.CorpStaticVariableId, " +
			"\r\nModelDeckId = inTbl.ModelDeckId from Corp.MM_GlobalStatVar\r\n " +
			"inner join @inTable inTbl on " +
			"\r\nCorp.MM_GlobalStatVar.CorpStaticVariableId = inTbl.CorpStaticVariableId and  " +
			"\r\nCorp.MM_GlobalStatVar.ModelDeckId = inTbl.ModelDeckId";
	        DeleteRowsSql = "delete Corp.MM_GlobalStatVar\r\n " +
			"from Corp.MM_GlobalStatVar\r\n " +
			"inner join @inTable inTbl on \r\nCorp.MM_GlobalStatVar.CorpStaticVariableId = inTbl.CorpStaticVariableId and \r\nCorp.MM_GlobalStatVar.ModelDeckId = inTbl.ModelDeckId";
            // Built last; its column order must match the two-value object arrays the row helpers
            // pass: CorpStaticVariableId, then ModelDeckId.
            buildTableSchema();
        }
#endregion

#region Procedure calls
	    public MM_GlobalStatVarStruc insertRow(
            MM_GlobalStatVarStruc struc)
        {
            MM_GlobalStatVarStruc returnStruc = new MM_GlobalStatVarStruc();
            lock (lockObj)
            {
                // The public wrappers lock and use the instance's own connection, while the
                // overloads that take an IPhdAdo run on whatever connection the caller passes.
                returnStruc = insertRow(struc, PhdAdoClass);
            }
            return returnStruc;
        }

        public MM_GlobalStatVarStruc updateRow(
            MM_GlobalStatVarStruc struc)
        {
            MM_GlobalStatVarStruc returnStruc = new MM_GlobalStatVarStruc();
            lock (lockObj)
            {
                returnStruc = updateRow(struc, PhdAdoClass);
            }
            return returnStruc;
        }

        public void deleteRow(
            MM_GlobalStatVarStruc struc)
        {
            lock (lockObj)
            {
                deleteRow(struc, PhdAdoClass);
            }
        }

        public MM_GlobalStatVarStruc insertRow(MM_GlobalStatVarStruc struc, IPhdAdo ado)
        {
            MM_GlobalStatVarStruc returnStruc = new MM_GlobalStatVarStruc();
            try
            {
                // The stored procedure receives the two ids in this order, and the result is not
                // read back.
                ado.callSp("Ins_MM_GlobalStatVar",
                           new object[] { struc.CorpStaticVariableId,
                           struc.ModelDeckId });
            }
            catch (PhdDbException ex)
            {
                // Marks the connection's transaction as failed before rethrowing.
                ado.TransactionError = true;
                throw new PhdDbException(ex.Message);
            }
            // A newly built struct is returned, and struc's Status and the work list are left as
            // they were.
            return returnStruc;
        }

        public MM_GlobalStatVarStruc updateRow(MM_GlobalStatVarStruc struc, IPhdAdo ado)
        {
            string sqlStr = "update Corp.MM_GlobalStatVar set corpStaticVariableId = @InCorpStaticVariableId, modelDeckId = @InModelDeckId " +
        "\r\n where(corpStaticVariableId = @InCorpStaticVariableId and modelDeckId = @InModelDeckId)";
            MM_GlobalStatVarStruc returnStruc = new MM_GlobalStatVarStruc();
            try
            {
                    ado.clearParameters();
                ado.AddInputParameter<int>("IncorpStaticVariableId", struc.CorpStaticVariableId);
                ado.AddInputParameter<int>("InmodelDeckId", struc.ModelDeckId);
                     
                // Zero rows affected means no row had this key, and that is treated as a failure.
                if (ado.ExecuteNonQuery(sqlStr) <= 0)
                {
                    ado.TransactionError = true;
                    throw new PhdDbException("No rows updated");
                }
                    // On success the struct is marked Clean and written back to the work list, so
                    // setAll, which picks up only Change entries for updates, will not send it
                    // again.
                    returnStruc = struc;
                    returnStruc.Status = RecordStatus.Clean;
                    workList[struc] = returnStruc;
            }
            catch (PhdDbException ex)
            {
                ado.TransactionError = true;
                throw new PhdDbException(ex.Message);
            }
            return returnStruc;
        }

        private void deleteRow(MM_GlobalStatVarStruc struc, IPhdAdo ado)
        {
            string sqlStr = "delete from Corp.MM_GlobalStatVar\r\n where(corpStaticVariableId = @InCorpStaticVariableId and modelDeckId = @InModelDeckId)";
            try
            {
                ado.clearParameters();
                ado.AddInputParameter<int>("InCorpStaticVariableId", struc.CorpStaticVariableId);
                ado.AddInputParameter<int>("InModelDeckId", struc.ModelDeckId);
                     
                // Zero rows deleted throws, so deleting a row that is already gone fails instead
                // of passing silently.
                if (ado.ExecuteNonQuery( sqlStr) <= 0)
                {
                    ado.TransactionError = true;
                    throw new PhdDbException("No rows deleted");
                }
                // The entry leaves the work list only after the database delete succeeds.
                WorkList.Remove(struc);
            }
            catch (PhdDbException ex)
            {
                ado.TransactionError = true;
                throw new PhdDbException(ex.Message);
            }
        }

# endregion

 # region Event handlers

        protected override void ListAddEventHandler(
            object sender,
            MM_GlobalStatVarStruc data)
        {
            // The entry takes the work list's next id before the event fires, so listeners see the
            // id.
            data.NextInsertedId = workList.NextInsertedId;
            PhdDbEventArgs<MM_GlobalStatVarStruc> args =
                new PhdDbEventArgs<MM_GlobalStatVarStruc>(data, "MM_GlobalStatVarList");
            
            evMgr.Fire(MM_GlobalStatVarEvEnum.MM_GlobalStatVarListChanged, 
                this, args);
            workList.ListDirty = true;
        }

        protected override void ListChangeEventHandler(object sender, MM_GlobalStatVarStruc data)
        {
            PhdDbEventArgs<MM_GlobalStatVarStruc> args =
                new PhdDbEventArgs<MM_GlobalStatVarStruc>(data, "MM_GlobalStatVarList");
            
            evMgr.Fire(MM_GlobalStatVarEvEnum.MM_GlobalStatVarListChanged,
                this, args);

            // Only a change to Delete status hands the entry to saveToDeleted; deleteAllFromList
            // later sends WorkList.DeletedList.
            if (data.Status == RecordStatus.Delete)
                WorkList.saveToDeleted(data);
            workList.ListDirty = true;
        }

        protected override void ListDeleteEventHandler(
            object sender,
            MM_GlobalStatVarStruc data)
        {
            PhdDbEventArgs<MM_GlobalStatVarStruc> args =
                new PhdDbEventArgs<MM_GlobalStatVarStruc>(data, "MM_GlobalStatVarList");
            // Removals fire the separate ListDeleted event rather than ListChanged.
            evMgr.Fire(MM_GlobalStatVarEvEnum.MM_GlobalStatVarListDeleted,
                this, args);
            workList.ListDirty = true;
        }
# endregion 

        #region Database table support
		// *** table data support functions
        protected void addDeleteToRowTable(MM_GlobalStatVarStruc struc)
        {
            // Delete rows carry the same two key columns as insert and update rows, so one schema
            // serves all three bulk statements.
            addRowToTable(
                new object[] { struc.CorpStaticVariableId, 
            	struc.ModelDeckId });
        }

		protected void addInsertRowToTable(MM_GlobalStatVarStruc struc, int autoColNumber)
		{
			// Passes autoColNumber on to the base addRowToTable along with the same two values.
			addRowToTable(
                new object[] { struc.CorpStaticVariableId, 
            	struc.ModelDeckId }, autoColNumber);
		}

        protected void addRowToTable( MM_GlobalStatVarStruc struc)
        {
            addRowToTable(
            	new object[] { struc.CorpStaticVariableId, 
            	struc.ModelDeckId });
        }

        protected void buildTableSchema()
        {
            // Creates the row table, then adds its columns in the same order as the object arrays
            // above.
            createDataTable("MM_GlobalStatVar");
            buildTableSchema("CorpStaticVariableId", "int");
            buildTableSchema("ModelDeckId", "int");
        }
# endregion

# region Import support
        public void ImportData()
        {
            try
            {
                // The connection is closed in finally, on failure as well as success.
                PhdAdoClass.openConnection();
                PhdAdoClass.ImportTable(TableName, "dbo.import_MM_GlobalStatVar");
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
# endregion

        }
}
