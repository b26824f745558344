#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;

#endregion

namespace PRIVARA.PhdSql.Tables
{
	public class GraphQualifierClass : phdSqlBaseTable<GraphQualifierStruc>
	{
		/// <summary>
		/// This shared instance uses the default base constructor, while
		/// GraphQualifierClassNewInstance builds a separate instance bound to the given dal label.
		/// </summary>
		private static readonly GraphQualifierClass instance = new GraphQualifierClass();
		public static GraphQualifierClass GraphQualifierClassInstance
		{
			get{ return instance; }
		}
		public static GraphQualifierClass GraphQualifierClassNewInstance(string dalLabel)
		{
			return new GraphQualifierClass(dalLabel);
		}

	    /// <summary>
	    /// Each instance has its own lock, so two instances do not serialise against each other.
	    /// </summary>
	    private Object lockObj;

		/// <summary>
		/// Gets the next inserted id.
		/// </summary>
		/// <value>
		/// The next inserted id.
		/// </value>
		public int NextInsertedId
		{
			get { return WorkList.NextInsertedId; }
		}
		
		private CurrentUserClass currentUser = CurrentUserClass.Instance;

		/// <summary>
		/// Prevents a default instance of the GraphQualifierClass class from being created.
		/// </summary>
		internal GraphQualifierClass()
		{
			setupSqlStatements();
		    lockObj = new Object();
		}

		/// <summary>
		/// Initializes a new instance of the GraphQualifierClass class.
		/// </summary>
		/// <param name="dalLabel">The dal label.</param>
		internal GraphQualifierClass(string dalLabel) 
            : base (dalLabel)
		{
			setupSqlStatements();
            lockObj = new Object();
		}

		public override phdBaseListCl<GraphQualifierStruc> getAll()
		{
		    GraphQualifierStruc struc = new GraphQualifierStruc();
			struc.Clear();
			return getByPk(struc);
		}

		/// <summary>
		/// Gets the By id.
		/// </summary>
		/// <param name="struc">The struc.</param>
		/// <returns></returns>
		public virtual phdBaseListCl<GraphQualifierStruc> getById(GraphQualifierStruc struc)
		{
			return (getByPk(struc));
		}

		/// <summary>
		/// Gets a list of value structures from the db according to the primary keys contained in
		/// the struc passed in.
		/// </summary>
		/// <param name="struc">This structure contains the primary key values of the row to be read.</param>
		/// <returns>Returns a list structure containing a list of value structures populated with the rows read from the db.</returns>
		public override phdBaseListCl<GraphQualifierStruc> getByPk(GraphQualifierStruc struc)
		{
			phdBaseListCl<GraphQualifierStruc> values = new phdBaseListCl<GraphQualifierStruc>();

		    lock (lockObj)
		    {
		        PhdAdoClass.clearParameters();
		        buildPkSelectStatement(buildPkWhereClause(struc));

		        try
		        {
		            BaseExecuteReader(values);
		            MergeLists(values);
		        }
		        catch (PhdDbException ex)
		        {
		            throw new PhdDbException(ex.Message);
		        }
		    }

			return (values);
		}

		/// <summary>
		/// Gets a list of value structures from the db according to the primary keys contained in
		/// the struc passed in and orders them based on the parameter.
		/// </summary>
		/// <param name="struc">This structure contains the primary key values of the row to be read.</param>
		/// <param name="orderBy">This is the order by clause used in the select statement.</param>
		/// <returns>Returns a list structure containing a list of value structures populated with the rows read from the db.</returns>
		public virtual phdBaseListCl<GraphQualifierStruc> getByPk(GraphQualifierStruc struc, string orderBy)
		{
			phdBaseListCl<GraphQualifierStruc> values;

            lock (lockObj)
            {
                // TempOrderBy is shared instance state, so it is set, used and reset under the
                // lock. The nested getByPk takes the same lock again, which works because Monitor
                // locks are re-entrant.
                TempOrderBy = orderBy;
                values = getByPk(struc);
                TempOrderBy = string.Empty;
            }

			return (values);
		}

		/// <summary>
		/// This method initializes a structure with the primary keys values.
		/// </summary>
		/// <param name="inGraphQualifierId">The in graph qualifier id.</param>
		/// <returns>Returns a structure primed with the primary key values.</returns>
		public virtual GraphQualifierStruc primePkFields(int inGraphQualifierId)
		{
		    GraphQualifierStruc struc = new GraphQualifierStruc();
			struc.Clear();
			struc.GraphQualifierId = inGraphQualifierId;
			return (struc);
		}

		/// <summary>
		/// This method returns a list of value structures based on the values in the key fields.
		/// </summary>
		/// <param name="struc">This structure contains the values used to build the where clause
		/// for the select statement and directly relates to the clustered indexes defined for the table.</param>
		/// <returns>Returns a list structure containing the value structures built from the select statement.</returns>
		public override phdBaseListCl<GraphQualifierStruc> getByCluster(GraphQualifierStruc struc)
		{
			phdBaseListCl<GraphQualifierStruc> values = new phdBaseListCl<GraphQualifierStruc>();

            lock (lockObj)
            {
                PhdAdoClass.clearParameters();
                buildClusterSelectStatement(buildClusterWhereClause(struc));

                try
                {
                    BaseExecuteReader(values);
                    MergeLists(values);
                }
                catch (PhdDbException ex)
                {
                    throw new PhdDbException(ex.Message);
                }
            }

			return (values);
		}

		/// <summary>
		/// This method returns a list of value structures based on the values in the key fields.
		/// </summary>
		/// <param name="ado">The ado.</param>
		/// <param name="struc">This structure contains the values used to build the where clause
		/// for the select statement and directly relates to the clustered indexes defined for the table.</param>
		/// <returns>
		/// Returns a list structure containing the value structures built from the select statement.
		/// </returns>
		internal virtual phdBaseListCl<GraphQualifierStruc> getByCluster(IPhdAdo ado, 
			GraphQualifierStruc struc)
		{
			// The instance's ado is swapped for the caller's and then put back. The swap is made
			// under the instance lock and the original ado is put back even if getByCluster throws.
			phdBaseListCl<GraphQualifierStruc> values;
			lock (lockObj)
			{
				IPhdAdo savePhdAdo = PhdAdoClass;
				PhdAdoClass = ado;
				try
				{
					values = getByCluster(struc);
				}
				finally
				{
					PhdAdoClass = savePhdAdo;
				}
			}
			return (values);
		}

		/// <summary>
		/// This method is used to read a value struc from a table after an execute reader has been called.
		/// This allows value structures to be read using any IPhdAdo object after other databas access has occurred,
		/// such as an insert or update that may have generated a transaction.
		/// </summary>
		/// <param name="ado">This parameter contains the open reader that contains the value structure
		/// to be returned.</param>
		/// <returns>
		/// Returns a list of value structures that that contains the structure read or an empty if end of file has been reached.
		/// </returns>
		internal phdBaseListCl<GraphQualifierStruc> readRows(IPhdAdo ado)
		{
		    phdBaseListCl<GraphQualifierStruc> values;

            lock (lockObj)
            {
                values = new phdBaseListCl<GraphQualifierStruc>();
                // The caller's reader is read to its end, and the instance's own ado is put back
                // afterwards.
                IPhdAdo savePhdAdo = PhdAdoClass;
                PhdAdoClass = ado;
                while (PhdAdoClass.Read())
                {
                    // Every row goes through the shared workStruct, which is copied into the
                    // result list by AddFromRead.
                    fillWorkStruct();
                    values.AddFromRead(workStruct);
                }

                MergeLists(values);
                PhdAdoClass = savePhdAdo;
            }

			return (values);
		}

		/// <summary>
		/// This method returns a list of value structures based on the values in the key fields.
		/// </summary>
		/// <param name="struc">This structure contains the values used to build the where clause
		/// for the select statement and directly relates to the clustered indexes defined for the table.</param>
		/// <param name="orderBy">This is the order by clause used for the select statement.</param>
		/// <returns>
		/// Returns a list structure containing the value structures built from the select statement.
		/// </returns>
		public virtual phdBaseListCl<GraphQualifierStruc> getByCluster(GraphQualifierStruc struc, string orderBy)
		{
            phdBaseListCl<GraphQualifierStruc> values;

            lock (lockObj)
            {
                TempOrderBy = orderBy;
                values = getByCluster(struc);
                TempOrderBy = string.Empty;
            }

			return (values);
		}

		/// <summary>
		/// This method initializes a structure with the cluster key field values.
		/// </summary>
		/// <param name="inCaseCaseId">The in case case id.</param>
		/// <param name="inGraphId">The in graph id.</param>
		/// <param name="inCorpQualifierId">The in corp qualifier id.</param>
		/// <returns>
		/// Returns a structure primed with the cluster key values.
		/// </returns>
		public virtual GraphQualifierStruc primeClusterFields(int inCaseCaseId,
			int inGraphId , 
			int inCorpQualifierId)
		{
		    GraphQualifierStruc struc = new GraphQualifierStruc();
			struc.Clear();
			struc.CaseCaseId = inCaseCaseId;
			struc.GraphId = inGraphId;
			struc.CorpQualifierId = inCorpQualifierId;
			return (struc);
		}


		/// <summary>
		/// This method builds the where clause and then creates the query.  It then calls
		/// the base execute reader to read the values from the db and the returns the values
		/// back to the caller.
		/// </summary>
		/// <param name="struc">This structure contains the values to be used to build the
		/// where clause for the select statement.  These values map directly to the defined
		/// foreign keys.</param>
		/// <returns>Returns a list structure that contains a list value structures
		/// that was built from the results of the select.</returns>
		public virtual phdBaseListCl<GraphQualifierStruc> getByFk(GraphQualifierStruc struc) 
		{
		    phdBaseListCl<GraphQualifierStruc> values = new phdBaseListCl<GraphQualifierStruc>();

            lock (lockObj)
            {
                StringBuilder sb = new StringBuilder();
                PhdAdoClass.clearParameters();
                addFkToWhereClause(sb, struc);
                buildFkSelect(sb);

                try
                {
                    BaseExecuteReader(values);
                    MergeLists(values);
                }
                catch (PhdDbException ex)
                {
                    throw new PhdDbException(ex.Message);
                }

                // TempOrderBy is reset here because addFkToWhereClause has grown it, so the next
                // query starts from an empty order.
                TempOrderBy = string.Empty;
            }

			return (values);
		}

		/// <summary>
		/// This method builds the where clause and then creates the query.  It then calls
		/// the base execute reader to read the values from the db and the returns the values
		/// back to the caller.
		/// </summary>
		/// <param name="struc">This structure contains the values to be used to build the
		/// where clause for the select statement.  These values map directly to the defined
		/// foreign keys.</param>
		/// <param name="orderBy">This is the order by clause used for the select statement.</param>
		/// <returns>Returns a list structure that contains a list value structures
		/// that was built from the results of the select.</returns>
		public virtual phdBaseListCl<GraphQualifierStruc> getByFk(GraphQualifierStruc struc, string orderBy) 
		{
            phdBaseListCl<GraphQualifierStruc> values;

            lock (lockObj)
            {
                TempOrderBy = orderBy;
                values = getByFk(struc);
                TempOrderBy = string.Empty;
            }

			return (values);
		}

		/// <summary>
		/// This method sets a db record based on the record status.
		/// </summary>
		/// <param name="struc">This structure contains the data needed to be inserted into the db.</param>
		/// <exception cref="Corelib.PhdDbException">This exception is raised for all value found errors and invalid value
		/// found errors.  The int value of the exception will be FoundError for a value found error
		/// and will be the value found in value (minus 1) for an invalid value found error.</exception>
		/// <remarks>This method will call the proper method associated with the status of the 
		/// value struc passed into it.</remarks>
		/// <returns>Returns the struc passed into this method.</returns>
		public override GraphQualifierStruc setById(GraphQualifierStruc struc)
		{
			bool isOpen = false;
			bool isBegin = false;
			GraphQualifierStruc saveStruc = new GraphQualifierStruc();

			// Unchanged rows return at once without touching the connection.
			if (struc.Status == RecordStatus.Clean)
			{
				return (struc);
			}

			// The connection is closed afterwards only if this call opened it, so a caller's open
			// connection survives.
			if (PhdAdoClass.State != System.Data.ConnectionState.Open)
			{
				PhdAdoClass.openConnection();
				isOpen = true;
			}

		    try
		    {
		        switch (struc.Status)
		        {
		            case RecordStatus.Insert:
		                // Inserts run without a transaction here, while updates and deletes each
		                // get their own transaction that is ended in the finally block.
		                saveStruc = insertRow(struc);
		                break;

		            case RecordStatus.Change:
		                PhdAdoClass.BeginTransaction();
		                isBegin = true;
		                saveStruc = updateRow(struc);
		                break;

		            case RecordStatus.Delete:
		                PhdAdoClass.BeginTransaction();
		                isBegin = true;
		                deleteRow(struc);
		                break;

		            default:
		                throw (new PhdDbException(
		                    "Invalid value for the RecordStatus field during an update of the Convention table."));
		        }
		    }
		    catch (PhdDbException ex)
		    {
		        throw new PhdDbException(ex.Message);
		    }
		    finally
		    {
		        if (isBegin == true)
		        {
		            PhdAdoClass.EndTransaction();
		        }

		        if (isOpen == true)
		        {
		            PhdAdoClass.closeConnection();
		        }
		    }

			return (saveStruc);
		}

		/// <summary>
		/// This method determines what changes in the worklist need to be made to the db and then makes
		/// them in one transaction committing all of them when it has finished.
		/// </summary>
		public override void setAll()
		{
			bool isOpen = false;

            lock (lockObj)
            {
                // The transaction is begun only when this method opens the connection itself; if a
                // caller already holds an open connection, that caller owns the transaction and
                // its end.
                if (PhdAdoClass.State != System.Data.ConnectionState.Open)
                {
                    PhdAdoClass.openConnection();
                    PhdAdoClass.BeginTransaction();
                    isOpen = true;
                }

                try
                {
                    // Deletes run first, then updates, then inserts, all inside one transaction
                    // when this method opened the connection. Deleting first lets a later insert
                    // reuse cluster values that a deleted row held.
                    deleteAllFromList();
                    updateAllFromList();
                    insertAllFromList();
                }
                catch (PhdDbException ex)
                {
                    // Marking the error before rethrowing lets EndTransaction in the finally block
                    // see the failure.
                    PhdAdoClass.TransactionError = true;
                    throw new PhdDbException(ex.Message);
                }
                finally
                {
                    if (isOpen == true)
                    {
                        PhdAdoClass.EndTransaction();
                        PhdAdoClass.closeConnection();
                    }
                }
            }
		}

		/// <summary>
		/// This method builds a where clause based on the primary key fields.
		/// </summary>
		/// <param name="struc">This structure contains the values for the primary key fields.</param>
		/// <returns>
		/// Returns a string which essentially is a where clause.
		/// </returns>
		private string buildPkWhereClause(GraphQualifierStruc struc)
		{
			StringBuilder stmt = new StringBuilder();

            // A key of zero is still added to the where clause; only negative ids are left out,
            // and with no key the select reads every row.
            if (struc.GraphQualifierId >= 0)
            {
                addFieldToWhereClause("GraphQualifierId", stmt, struc.GraphQualifierId);
            }

            if (stmt.Length > 0)
            {
                return " (" + stmt + ") ";
            }

            return string.Empty;
		}

		/// <summary>
		/// This method builds a where clause based on the cluster key fields.
		/// </summary>
		/// <param name="struc">This structure contains the values for the cluster key fields.</param>
		/// <returns>
		/// Returns a string which essentially is a where clause.
		/// </returns>
		private string buildClusterWhereClause(GraphQualifierStruc struc)
		{
			StringBuilder stmt = new StringBuilder();

			// Each cluster field filters only when positive, so zero means "any value"; a struc
			// with all three fields at zero reads the whole table.
			if (struc.CaseCaseId > 0)
			{
				addFieldToWhereClause("CaseCaseId", stmt, struc.CaseCaseId);
			}
			
			if (struc.GraphId > 0)
			{
				addFieldToWhereClause("GraphId", stmt, struc.GraphId);
			}
			
			if (struc.CorpQualifierId > 0)
			{
				addFieldToWhereClause("CorpQualifierId", stmt, struc.CorpQualifierId);
			}
			if (stmt.Length > 0)
			{
				return " (" + stmt + ") ";
			}

			return (string.Empty);
		}

		/// <summary>
		/// Builds the foreign key select statement.
		/// </summary>
		/// <param name="sb">The StringBuilder that contains the where clause.</param>
		private void buildFkSelect(StringBuilder sb)
		{
			// An empty builder means no foreign key was set, so all rows are selected in the
			// default order.
			if (sb.Length > 1)
			{
			    SqlStr = baseSelect + " where (" + sb + ")" + DefaultOrderBy;
			}
			else
			{
			    SqlStr = baseSelect + DefaultOrderBy;
			}
		}

		/// <summary>
		/// This method appends the filled in foreign key fields to the where clause 
		/// being built in the StringBuilder object.
		/// </summary>
		/// <param name="sb">This parameter contains the sql statement where clause and
		/// this method adds to it the values of the foreign keys filled in the input
		/// structure.</param>
		/// <param name="struc">This parameter contains the values of the foreign key
		/// fields to be included in the where clause.</param>
		protected virtual void addFkToWhereClause(StringBuilder sb, GraphQualifierStruc struc)
		{
			// Each foreign key column used in the filter is appended to TempOrderBy. With orderBy
			// "GraphId" and both keys set, the result is "GraphId, CaseCaseId, GraphId".
			if (struc.CaseCaseId > 0)
			{
				addFieldToWhereClause("CaseCaseId", sb, struc.CaseCaseId);
				if (TempOrderBy.Length > 0)
				{ TempOrderBy = TempOrderBy.Trim() + ", CaseCaseId"; }
				else
				{ TempOrderBy = "CaseCaseId"; }
			}

			if (struc.GraphId > 0)
			{
				addFieldToWhereClause("GraphId", sb, struc.GraphId);
				if (TempOrderBy.Length > 0)
				{ TempOrderBy = TempOrderBy.Trim() + ", GraphId"; }
				else
				{ TempOrderBy = "GraphId"; }
			}

		}

		/// <summary>
		/// This method builds all of the sql statements for all of the methods.
		/// </summary>
		private void setupSqlStatements()
		{
			TableId = TableIdCl.TableId("GraphQualifier");
			TableName = "GraphQualifier";

			baseSelect = "select GraphQualifierId, CaseCaseId, GraphId,\r\n " +
					"CorpQualifierId, IsBaseCaseProjection\r\n  from dbo.GraphQualifier";

				DefaultOrderBy =
					" order by GraphQualifier.CaseCaseId, GraphQualifier.GraphId, " +
						"GraphQualifier.CorpQualifierId";

				PkDefaultOrderBy = " order by GraphQualifierId";

				defaultWhere = "  where (GraphQualifierId = @InGraphQualifierId)";

				// The range filter includes both bounds, so start 10 and end 12 match ids 10, 11
				// and 12.
				defaultRange = " where (GraphQualifierId >= @StartGraphQualifierId and " +
					"GraphQualifierId <= @EndGraphQualifierId)";

				// The bulk statements read from a table-valued parameter. Insert leaves out
				// GraphQualifierId so the database assigns it, while update and delete join on
				// that id.
				InsertRowsSql = "insert into dbo.GraphQualifier(CaseCaseId, GraphId, CorpQualifierId, " +
					"\r\nIsBaseCaseProjection) " +
					"\r\nselect inTbl.CaseCaseId, inTbl.GraphId, inTbl.CorpQualifierId, " +
					"\r\ninTbl.IsBaseCaseProjection from @InTable as inTbl";

				UpdateRowsSql = "update dbo.GraphQualifier" +
					"\r\n set CaseCaseId = inTbl.CaseCaseId, GraphId = inTbl.GraphId, " +
					"\r\nCorpQualifierId = inTbl.CorpQualifierId, IsBaseCaseProjection = " +
					"inTbl.IsBaseCaseProjection" +
					"\r\n from dbo.GraphQualifier" +
					"\r\n inner join @inTable inTbl on \r\ndbo.GraphQualifier.GraphQualifierId "
					+ "= inTbl.GraphQualifierId";

				DeleteRowsSql = "delete dbo.GraphQualifier" +
					"\r\n from dbo.GraphQualifier" +
					"\r\n inner join @inTable inTbl on \r\ndbo.GraphQualifier.GraphQualifierId "
					+ "= inTbl.GraphQualifierId";

			buildTableSchema();
		}

		/// <summary>
		/// This method adds all ok the inserted adds to the table and does the insert.
		/// </summary>
		private void insertAllFromList()
		{
			PhdAdoClass.ClearRows();
			// The 0 given as the auto column number goes with the GraphQualifierId value at
			// position 0 of each row, the identity column.
			addListToTable(RecordStatus.Insert, 0);
			PhdAdoClass.UpdateRows(TableTypeName, InsertRowsSql);
		}

		/// <summary>
		/// Updates all from list.
		/// </summary>
		private void updateAllFromList()
		{
			PhdAdoClass.ClearRows();
			addListToTable(RecordStatus.Change);
			PhdAdoClass.UpdateRows(TableTypeName, UpdateRowsSql);
		}

		/// <summary>
		/// Adds the list to the table.
		/// </summary>
		/// <param name="stat">The stat.</param>
		/// <param name="autoColNumber">The auto col number.</param>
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

		/// <summary>
		/// Adds the list to the table.
		/// </summary>
		/// <param name="stat">The stat.</param>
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
		/// Deletes all from list.
		/// </summary>
		/// <exception cref="System.Exception">Number of rows do not match</exception>
		private void deleteAllFromList()
		{
			int numRecsToBeDeleted = 0;

			PhdAdoClass.ClearRows();

			numRecsToBeDeleted += WorkList.DeletedList.Count;
			for (int i = 0; i < WorkList.DeletedList.Count; i++)
			{
				addDeleteToRowTable(WorkList.DeletedList[i]);
			}

			// DeleteRows must report exactly one affected row per queued key; any other count
			// aborts with a general Exception before the deleted list is cleared, so the queued
			// deletes stay pending for a retry.
			if (PhdAdoClass.DeleteRows(TableTypeName, DeleteRowsSql) != numRecsToBeDeleted)
			{
				PhdAdoClass.TransactionError = true;
				throw (new System.Exception("Number of rows do not match"));
			}

			WorkList.DeletedList.Clear();
		}

		/// <summary>
		/// Fills the work struct which is used by all of the calling methods to populate
		/// the object.
		/// </summary>
		protected override void fillWorkStruct()
		{
			// The ordinals follow the column order of baseSelect; a change to that select must
			// keep these indexes in step.
			workStruct.GraphQualifierId = PhdAdoClass.GetInt32(0);
			workStruct.CaseCaseId = PhdAdoClass.GetInt32(1);
			workStruct.GraphId = PhdAdoClass.GetInt32(2);
			workStruct.CorpQualifierId = PhdAdoClass.GetInt32(3);
			workStruct.IsBaseCaseProjection = PhdAdoClass.GetInt32(4);
		}

		/// <summary>
		/// This method inserts a row into the GraphQualifier
		/// table based on the values in the structure passed in.
		/// </summary>
		/// <param name="struc">The structure is populated with the values to be inserted into the table</param>
		/// <returns> This method returns a populated structure.</returns>
		public GraphQualifierStruc insertRow(GraphQualifierStruc struc)
		{
            GraphQualifierStruc savedStruc = new GraphQualifierStruc();

            lock (lockObj)
            {
                savedStruc = insertRow(struc, PhdAdoClass);
            }

			return (savedStruc);
		}

		/// <summary>
		/// This method updates a row in the table.
		/// </summary>
		/// <param name="struc">Th structure contains the values to updated to.</param>
		/// <returns>This method returns the updated structure which may have a few different field values.</returns>
		public GraphQualifierStruc updateRow(GraphQualifierStruc struc)
		{
            GraphQualifierStruc savedStruc = new GraphQualifierStruc();

            lock (lockObj)
            {
                savedStruc = updateRow(struc, PhdAdoClass);
            }

            return (savedStruc);
		}

		/// <summary>
		/// This method deletes a row in the table.
		/// </summary>
		/// <param name="struc">Th structure contains the values to updated to.</param>
		public void deleteRow(GraphQualifierStruc struc)
		{
		    lock (lockObj)
		    {
		        deleteRow(struc, PhdAdoClass);
		    }
		}

		/// <summary>
		/// This method inserts a row into the GraphQualifier
		/// table based on the values in the structure passed in.
		/// </summary>
		/// <param name="struc">The structure is populated with the values to be inserted into the table</param>
		/// <param name="ado">This parameter contains the ado used to insert the row.</param>
		/// <returns>
		/// Returns a struc populated with the values read back from the row inserted.
		/// </returns>
		public GraphQualifierStruc insertRow(GraphQualifierStruc struc, IPhdAdo ado)
		{
			int newGraphQualifierId = 0;
			GraphQualifierStruc savedStruc = new GraphQualifierStruc();
			try
			{
				// The last array slot is the output parameter for the new identity, and 4 is its
				// index in the array; the stored procedure returns the new id through it.
				newGraphQualifierId = ado.callSpOut<int>(
					"Ins_GraphQualifier",
					new object[]
						{
							struc.CaseCaseId, struc.GraphId, struc.CorpQualifierId, struc.IsBaseCaseProjection,
							newGraphQualifierId
						},
					4);

				// Any id of zero or less counts as a failed insert, because identity values here
				// come back positive.
				if (newGraphQualifierId > 0)
				{
				    // savedStruc is the struc passed in, so its new id and NotModified status are
				    // applied to that same struc.
				    savedStruc = struc;
				    savedStruc.NextInsertedId = 0;
				    savedStruc.Status = RecordStatus.Clean;
				    savedStruc.GraphQualifierId = newGraphQualifierId;
					// LastAutoInc keeps the most recent identity returned by this instance.
					LastAutoInc = newGraphQualifierId;
				}
				else
				{
					ado.TransactionError = true;
					throw (new PhdDbException("Insert failed"));
				}
			}
		    catch (PhdDbException ex)
		    {
		        ado.TransactionError = true;
		        throw new PhdDbException(ex.Message);
		    }

		    return (savedStruc);
		}

		/// <summary>
		/// This method updates a row in the table.
		/// </summary>
		/// <param name="struc">Th structure contains the values to updated to.</param>
		/// <param name="ado">This paramter contains the ado used to update the row.</param>
		/// <returns>This method returns the updated structure which may have a few different field values.</returns>
		public GraphQualifierStruc updateRow(GraphQualifierStruc struc, IPhdAdo ado)
		{
			string sql = "update dbo.GraphQualifier" +
				" set caseCaseId = @InCaseCaseId, \r\ngraphId = @InGraphId, \r\ncorpQualifierId = " +
					"@InCorpQualifierId, \r\nisBaseCaseProjection = @InIsBaseCaseProjection\r\n" +
					" where(graphQualifierId = @InGraphQualifierId)";
			GraphQualifierStruc savedStruc = new GraphQualifierStruc();

			try
			{
				ado.clearParameters();

				ado.AddInputParameter("InCaseCaseId", struc.CaseCaseId);
				ado.AddInputParameter("InGraphId", struc.GraphId);
				ado.AddInputParameter("InCorpQualifierId", struc.CorpQualifierId);
				ado.AddInputParameter("InIsBaseCaseProjection", struc.IsBaseCaseProjection);

				// SQL Server compares parameter names without regard to case by default, so this
				// name matches @InGraphQualifierId in the statement.
				ado.AddInputParameter("IngraphQualifierId", struc.GraphQualifierId);
				int rows = ado.ExecuteNonQuery(sql);
				
                // Zero rows means no row has that key; the failure is flagged on the ado so an
                // enclosing transaction ends as failed.
                if (rows > 0)
				{
					savedStruc = struc;
					savedStruc.Status = RecordStatus.Clean;
					// The work list entry for this struc is replaced so the list no longer shows
					// it as modified.
					workList[struc] = savedStruc;
				}
				else
				{
					ado.TransactionError = true;
					throw (new PhdDbException("No rows updated"));
				}
			}
		    catch (PhdDbException ex)
		    {
		        ado.TransactionError = true;
		        throw new PhdDbException(ex.Message);
		    }
		    return (savedStruc);
		}

		/// <summary>
		/// This method deletes a row in the table.
		/// </summary>
		/// <param name="struc">This structure contains the values to be deleted..</param>
		/// <exception cref="Corelib.PhdDbException">"No rows deleted</exception>
		/// <param name="ado">The ado.</param>
		private void deleteRow(GraphQualifierStruc struc, IPhdAdo ado)
		{
			string sql = "delete from dbo.GraphQualifier" +
				"\r\n where(graphQualifierId = @InGraphQualifierId)";

			try
			{
				ado.clearParameters();
				ado.AddInputParameter("InGraphQualifierId", struc.GraphQualifierId);

                int rows = ado.ExecuteNonQuery(sql);
				
                if (rows > 0)
				{
					// The row leaves the work list only after the database confirms the delete.
					WorkList.Remove(struc);
				}
				else
				{
					ado.TransactionError = true;
					throw (new PhdDbException("No rows deleted"));
				}
			}
		    catch (PhdDbException ex)
		    {
		        ado.TransactionError = true;
		        throw new PhdDbException(ex.Message);
		    }
		}

		/// <summary>
		/// This method is called from the list's add event.
		/// </summary>
		/// <param name="sender">A reference to the list that called the event.</param>
		/// <param name="data">A reference to the structure whose values are displayed in the property grid.</param>
		protected override void ListAddEventHandler(object sender,
			GraphQualifierStruc data)
		{
			// A newly added struc takes the list's next inserted id before listeners are told
			// about the change.
			data.NextInsertedId = workList.NextInsertedId;
			PhdDbEventArgs<GraphQualifierStruc> args = 
				new PhdDbEventArgs<GraphQualifierStruc>(data, "GraphQualifierList");
			evMgr.Fire(GraphQualifierEvEnum.GraphQualifierListChanged, this, args);
			workList.ListDirty = true;
		}

		/// <summary>
		/// This method is called from the list's change event.
		/// </summary>
		/// <param name="sender">A reference to the list that called the event.</param>
		/// <param name="data">A reference to the structure whose values are displayed in the property grid.</param>
		protected override void ListChangeEventHandler(object sender,
			GraphQualifierStruc data)
		{
			PhdDbEventArgs<GraphQualifierStruc> args = 
				new PhdDbEventArgs<GraphQualifierStruc>(data, "GraphQualifierList");
			evMgr.Fire(GraphQualifierEvEnum.GraphQualifierListChanged, this, args);
			// A struc changed to Deleted is also copied to the deleted list, which is where
			// deleteAllFromList finds the keys it removes in setAll.
			if (data.Status == RecordStatus.Delete)
			{
				WorkList.saveToDeleted(data);
			}

			workList.ListDirty = true;
		}

		/// <summary>
		/// This method is called from the list's delete event.
		/// </summary>
		/// <param name="sender">A reference to the list that called the event.</param>
		/// <param name="data">A reference to the structure whose values are displayed in the property grid.</param>
		protected override void ListDeleteEventHandler(object sender,
			GraphQualifierStruc data)
		{
			PhdDbEventArgs<GraphQualifierStruc> args = 
				new PhdDbEventArgs<GraphQualifierStruc>(data, "GraphQualifierList");
			evMgr.Fire(GraphQualifierEvEnum.GraphQualifierListDeleted, this, args);
			workList.ListDirty = true;
		}

		/// <summary>
		/// This method acds a row to the row table based on the structure sent inas parameters.
		/// </summary>
		/// <param name="struc">This parameters contains the values to be updated into the row.</param>
		protected void addDeleteToRowTable(GraphQualifierStruc struc)
		{
			// A delete row carries only the key, which is all that the delete join reads.
			addRowToTable(new object[] {struc.GraphQualifierId});
		}

		/// <summary>
		/// Adds a row to the row table for doing an insert.  It also adds an auto col number so
		/// the db engine will know what field is to be identified with the identity column value.
		/// </summary>
		/// <param name="struc">This structure contains the values to be added to the row.</param>
		/// <param name="autoColNumber">A numeric value indicating which row in corresponds to
		/// the idemtity column.</param>
		protected void addInsertRowToTable(GraphQualifierStruc struc, int autoColNumber)
		{
			addRowToTable(new object[]
				{
					struc.GraphQualifierId, struc.CaseCaseId, struc.GraphId, struc.CorpQualifierId,
					struc.IsBaseCaseProjection
				}, autoColNumber);
		}

		/// <summary>
		/// Adds a row to the row table for doing an update.
		/// </summary>
		/// <param name="struc">This structure contains the values to be added to the row for updating.</param>
		protected void addRowToTable(GraphQualifierStruc struc)
		{
			addRowToTable(new object[]
				{
					struc.GraphQualifierId, struc.CaseCaseId, struc.GraphId, struc.CorpQualifierId,
					struc.IsBaseCaseProjection
				});
		}

		/// <summary>
		/// Builds a data table schema for the row table by given field a name ans a data type.
		/// </summary>
		protected void buildTableSchema()
		{
			createDataTable("GraphQualifier");
			// The column order here must match the object arrays built in addInsertRowToTable and
			// addRowToTable; the true flag marks the identity column.
			buildTableSchema("GraphQualifierId", "int", true);
			buildTableSchema("CaseCaseId", "int");
			buildTableSchema("GraphId", "int");
			buildTableSchema("CorpQualifierId", "int");
			buildTableSchema("IsBaseCaseProjection", "int");
		}

		/// <summary>
		/// Imports the data from the import text file into the database table.
		/// </summary>
		public void ImportData()
		{
			try
			{
				// The connection is always closed afterwards, even when it was already open before
				// this call.
				PhdAdoClass.openConnection();
				PhdAdoClass.ImportTable(TableName, "dbo.import_GraphQualifier");
			}
			catch (PhdDbException ex)
			{
				throw (new PhdDbException(ex.Message));
			}
			finally
			{
				PhdAdoClass.closeConnection();
			}
		}

		/// <summary>
		/// This method fills the extra fields in the struc during a read in the structure method.
		/// </summary>
		private void fillExtraFields()
		{
			// Ordinals 5 and 6 need a select that returns two more columns than baseSelect.
			workStruct.QualifierLabel = PhdAdoClass.GetString(5).Trim();
			workStruct.QualifierAbbr = PhdAdoClass.GetString(6).Trim();
			workStruct.IsDefault = false;
			workStruct.IsPrimary = false;
		}
	}
}
