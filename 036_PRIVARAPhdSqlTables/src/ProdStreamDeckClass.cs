/*
 * Maps the Model.ProdStreamDeck table to lists of ProdStreamDeckStruc rows. It builds select
 * statements from a struct's primary-key, cluster or foreign-key values, reads each result row by
 * column position into workStruct, and writes changed rows back through stored procedures.
 * ProdStreamDeckClassInstance returns one shared instance, while ProdStreamDeckClassNewInstance
 * creates one bound to a given data label. The query and save methods use the shared PhdAdoClass
 * under the per-instance lockObj. List events mark the work list dirty and collect deleted rows,
 * so setAll can send inserts, updates and deletes in one call.
 */
using System;
using System.Text;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables
{
	public class ProdStreamDeckClass:phdSqlBaseTable<ProdStreamDeckStruc>
	{
		// Private fields
		
		private static readonly ProdStreamDeckClass instance = new ProdStreamDeckClass();

		/// <summary>
		/// Guards PhdAdoClass, its parameters, TempOrderBy and workStruct, which all methods of
		/// this instance share. C# locks are reentrant, so the orderBy overloads can hold the lock
		/// while they call the plain overloads.
		/// </summary>
		private object lockObj;

		// Public interface

		public static ProdStreamDeckClass ProdStreamDeckClassInstance 
		{
			get {return instance;}   
		}

		public static ProdStreamDeckClass ProdStreamDeckClassNewInstance(string dalLabel)
		{
			return new ProdStreamDeckClass(dalLabel);
		}

		/// <summary>
		/// This is the same work-list value that ListAddEventHandler stamps on each newly added
		/// row.
		/// </summary>
		public int NextInsertedId
		{
			get { return WorkList.NextInsertedId; }
		}

		// Constructors

		internal ProdStreamDeckClass() : base() 
		{
			// Both constructors set the SQL text and the table schema first, so that baseSelect
			// and the data table are ready before any query method runs.
			setupSqlStatements();
			lockObj = new object();
		}

		internal ProdStreamDeckClass(string dalLabel) :base(dalLabel)
		{
			setupSqlStatements();
			lockObj = new object();
		}

		// select methods
		public override phdBaseListCl<ProdStreamDeckStruc> getAll()
		{
			// The key is a freshly cleared struct, so the result depends on its default
			// ProdStreamDeckId; buildPkWhereClause adds no filter for an id below zero.
			var struc = new ProdStreamDeckStruc();
			struc.Clear();
			return getByPk(struc);
		}

		public virtual phdBaseListCl<ProdStreamDeckStruc> getById(ProdStreamDeckStruc struc)
		{
			return getByPk(struc);
		}

		public override phdBaseListCl<ProdStreamDeckStruc> getByPk(ProdStreamDeckStruc struc)
		{
			var list = new phdBaseListCl<ProdStreamDeckStruc>();
			
			lock(lockObj)
			{
				// Clears any parameters left over from an earlier call before the new statement is
				// built.
				PhdAdoClass.clearParameters();
				buildPkSelectStatement(buildPkWhereClause(struc));
				try
				{
					BaseExecuteReader(list);
					// The rows read are passed to MergeLists as well as being returned to the
					// caller.
					MergeLists(list);
				}
				catch (PhdDbException ex)
				{
					throw new PhdDbException(ex.Message);
				}
			}
			return list;
		}

		public virtual phdBaseListCl<ProdStreamDeckStruc> getByPk(ProdStreamDeckStruc struc, string orderBy)
		{
			//resort in place
			lock(lockObj)
			{
				// TempOrderBy is set and reset while the lock is held, so no other call on this
				// instance runs with this sort order.
				TempOrderBy = orderBy;
				var rtnList = getByPk(struc);
				TempOrderBy = string.Empty;
				return rtnList;
			}
		}

		public virtual ProdStreamDeckStruc primePkFields(int inProdStreamDeckId)
		{
			var struc = new ProdStreamDeckStruc();
			struc.Clear();
			struc.ProdStreamDeckId = inProdStreamDeckId;
			return struc;
		}

		public override phdBaseListCl<ProdStreamDeckStruc> getByCluster(ProdStreamDeckStruc struc)
		{
			var list = new phdBaseListCl<ProdStreamDeckStruc>();
			
			lock(lockObj)
			{
				PhdAdoClass.clearParameters();
				buildClusterSelectStatement(buildClusterWhereClause(struc));
				try
				{
					BaseExecuteReader(list);
					MergeLists(list);
				} 
				catch(PhdDbException ex)
				{
					throw new PhdDbException(ex.Message);
				}
			}
			return list;
		}

		internal virtual phdBaseListCl<ProdStreamDeckStruc> getByCluster(IPhdAdo ado, ProdStreamDeckStruc struc)
		{
			// Swaps in the caller's connection for one call and puts the original back, also
			// when getByCluster throws.
			phdBaseListCl<ProdStreamDeckStruc> list;
			lock (lockObj)
			{
				var holdAdo = PhdAdoClass;
				PhdAdoClass = ado;
				try
				{
					list = getByCluster(struc);
				}
				finally
				{
					PhdAdoClass = holdAdo;
				}
			}
			return list;
		}

		/// <summary>
		/// Reads from a reader already open on the caller's ado. The swap is needed because
		/// fillWorkStruct reads its columns through PhdAdoClass, so during the swap it reads from
		/// ado.
		/// </summary>
		internal phdBaseListCl<ProdStreamDeckStruc> readRows(IPhdAdo ado)
		{
			var list = new phdBaseListCl<ProdStreamDeckStruc>();
			lock (lockObj)
			{
				var holdAdo = PhdAdoClass;
				PhdAdoClass = ado;
				try
				{
					while (PhdAdoClass.Read())
					{
						fillWorkStruct();
						list.AddFromRead(workStruct);
					}
					MergeLists(list);
				}
				finally
				{
					PhdAdoClass = holdAdo;
				}
			}
			return list;
		}

		public virtual phdBaseListCl<ProdStreamDeckStruc> getByCluster(ProdStreamDeckStruc struc, string orderBy)
		{
			//resort in place
			lock (lockObj)
			{
				TempOrderBy = orderBy;
				phdBaseListCl<ProdStreamDeckStruc> rtnList = getByCluster(struc);
				TempOrderBy = string.Empty;
				return rtnList;
			}
		}

		/// <summary>
		/// Builds the key for getByCluster. Each id becomes a filter only when it is above zero, so
		/// passing 0 for one of them leaves it out.
		/// </summary>
		public virtual ProdStreamDeckStruc primeClusterFields(int inCaseProductStreamId, int inCorpQualifierId)
		{
			var struc = new ProdStreamDeckStruc();
			struc.Clear();
			struc.CaseProductStreamId = inCaseProductStreamId;
			struc.CorpQualifierId = inCorpQualifierId;
			return struc;
		}

		public virtual phdBaseListCl<ProdStreamDeckStruc> getByFk(ProdStreamDeckStruc struc)
		{
			var list = new phdBaseListCl<ProdStreamDeckStruc>();
			
			lock(lockObj)
			{
				StringBuilder sb = new StringBuilder();

				PhdAdoClass.clearParameters();
				// Besides adding the filter, this appends CaseProductStreamId to TempOrderBy; the
				// reset after the query removes that addition.
				addFkToWhereClause(sb, struc);
				buildFkSelect(sb);
				try
				{
					BaseExecuteReader(list);
					MergeLists(list);
				}
				catch (PhdDbException ex)
				{
					throw new PhdDbException(ex.Message);
				}
				TempOrderBy = string.Empty;
			} 
			return list;
		}

		public virtual phdBaseListCl<ProdStreamDeckStruc> getByFk(ProdStreamDeckStruc struc, string orderBy)
		{
			//resort in place
			lock(lockObj)
			{
				TempOrderBy = orderBy;
				phdBaseListCl<ProdStreamDeckStruc> rtnList = getByFk(struc);
				TempOrderBy = string.Empty;
				return rtnList;
			}
		}

		// update methods
		public override ProdStreamDeckStruc setById(ProdStreamDeckStruc struc)
		{
			bool openedAdo = false;
			var rtnStruc = new ProdStreamDeckStruc();

			lock(lockObj)
			{
				// Parameters are added under the lock, so calls from other threads cannot
				// interleave with them.
				PhdAdoClass.clearParameters();
				PhdAdoClass.AddInputParameter("inProdStreamDeckId", struc.ProdStreamDeckId);
				PhdAdoClass.AddInputParameter("inCaseProductStreamId", struc.CaseProductStreamId);
				PhdAdoClass.AddInputParameter("inCorpQualifierId", struc.CorpQualifierId);
				PhdAdoClass.AddInputParameter("inSequence", struc.Sequence);
				PhdAdoClass.AddInputParameter("inCorpDeckTypesId", struc.CorpDeckTypesId);
				PhdAdoClass.AddInputParameter("inDeckLabel", struc.CorpDeckLabel);
				// The output parameter is added last, so its index is Parameters.Count - 1. With
				// the six inputs above, that is index 6, and the value returned there becomes the
				// row's id.
				PhdAdoClass.AddOutputParameter<int>("outAutoId");

				try
				{
					// The connection is opened only when it is not already open, and it is closed
					// in finally only when this method opened it, so a connection the caller
					// opened stays open.
					if (PhdAdoClass.State != System.Data.ConnectionState.Open)
					{
						PhdAdoClass.openConnection();
						openedAdo = true;
					}

					struc.ProdStreamDeckId = PhdAdoClass.ExecuteNonQueryOut("dbo.Upsert_ProdStreamDeck", System.Data.CommandType.StoredProcedure, PhdAdoClass.Command.Parameters.Count - 1);

					// The caller's own struct is updated and returned, carrying its new id and a
					// Clean status.
					rtnStruc = struc;
					rtnStruc.Status = RecordStatus.Clean;
				}
				catch (Exception ex)
				{
					throw new Exception(ex.Message);
				}
				finally
				{
					//close connection
					if (openedAdo == true)
					{
						PhdAdoClass.closeConnection();
					}
				}
			}
			return rtnStruc;
		}

		internal virtual ProdStreamDeckStruc setById(IPhdAdo ado, ProdStreamDeckStruc struc)
		{
			var rtnStruc = new ProdStreamDeckStruc();

			lock(lockObj)
			{
				try
				{
					// The row is staged in this instance's work table and then sent through the
					// caller's ado connection.
					PhdAdoClass.ClearRows();
					addRowToIUDTable(struc);

					// Only inserts ask for the generated id, which is kept in LastAutoInc and
					// copied onto the row. Status is set to Clean only after both Insert checks,
					// because clearing it first would skip the id assignment.
					if (struc.Status == RecordStatus.Insert)
					{
						LastAutoInc = ado.IUD_TableWithId("IUD_ProdStreamDeck", "InTable", PhdAdoClass.WorkTable);
					}
					else
					{
						ado.IUD_Table("IUD_ProdStreamDeck", "InTable", PhdAdoClass.WorkTable, true);
					}

					rtnStruc = struc;
					if (struc.Status == RecordStatus.Insert)
					{
						rtnStruc.ProdStreamDeckId = LastAutoInc;
					}
					rtnStruc.Status = RecordStatus.Clean;
				}
				catch (PhdDbException ex)
				{
					throw new PhdDbException(ex.Message);
				}
			}
			return rtnStruc;
		}

		public override void setAll()
		{
			bool openedAdo = false;
			string ProcName = "IUD_ProdStreamDeck";

			lock(lockObj)
			{
				try
				{
					if (PhdAdoClass.State != System.Data.ConnectionState.Open)
					{
						PhdAdoClass.openConnection();
						openedAdo = true;
					}

					PhdAdoClass.ClearRows();
					// Clean rows are skipped, and rows marked Delete are not taken from the live
					// list. Deleted rows are sent from DeletedList instead, where
					// ListChangeEventHandler puts them.
					for(int index = 0; index < workList.Count; index++)
					{
						if (workList[index].Status != RecordStatus.Delete &&
							workList[index].Status != RecordStatus.Clean)
						{	
							addRowToIUDTable(workList[index]);
						}
					}
					for(int index = 0; index < WorkList.DeletedList.Count; index++)
					{
						addRowToIUDTable(workList.DeletedList[index]);
					}
					PhdAdoClass.IUD_Table("IUD_ProdStreamDeck", ProcName);
				}
				catch (PhdDbException ex)
				{
					// TransactionError is flagged on the shared connection object before the
					// exception is thrown again.
					PhdAdoClass.TransactionError = true;
					throw new PhdDbException(ex.Message);
				}
				finally
				{
					//close connection
					if(openedAdo == true)
					{
						PhdAdoClass.closeConnection();
					}
				}
			}
		}

		// to add a row to the insert, update, or delete procedure tables
		protected void addRowToIUDTable(ProdStreamDeckStruc struc)
		{
			// Each staged row holds four values in the order of buildTableSchema's columns, with
			// Status filling RowAction. Clean rows add nothing, and only Insert rows pass the
			// extra 0.
			if(struc.Status == RecordStatus.Clean)
			{
				return;
			}
			else if (struc.Status == RecordStatus.Insert)
			{
				addRowToTable(new object[] {
				   struc.ProdStreamDeckId, 
				   struc.CaseProductStreamId, 
				   struc.CorpQualifierId, 
				   struc.Status }, 0);
				return;
			}
			else
			{
				addRowToTable(new object[] {
				   struc.ProdStreamDeckId, 
				   struc.CaseProductStreamId, 
				   struc.CorpQualifierId, 
				   struc.Status });
				return;
			}
		}

		// private methods
		private string buildPkWhereClause(ProdStreamDeckStruc struc)
		{
			StringBuilder sb = new StringBuilder();

			// An id of 0 still becomes a filter because the test is >= 0; only a negative id
			// yields an empty clause.
			if (struc.ProdStreamDeckId >= 0) 
			{
				addFieldToWhereClause<int>("ProdStreamDeckId", sb, struc.ProdStreamDeckId);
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

		private string buildClusterWhereClause(ProdStreamDeckStruc struc)
		{
			StringBuilder sb = new StringBuilder();

			// Each id becomes a filter only when it is positive; if neither is, an empty string is
			// returned.
			if (struc.CaseProductStreamId > 0) 
			{
				addFieldToWhereClause<int>("CaseProductStreamId", sb, struc.CaseProductStreamId);
			}

			if (struc.CorpQualifierId > 0) 
			{
				addFieldToWhereClause<int>("CorpQualifierId", sb, struc.CorpQualifierId);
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

		void buildFkSelect(StringBuilder sb)
		{
			// Any where text longer than one character is wrapped in parentheses. Otherwise the
			// statement has no where clause and uses DefaultOrderBy.
			if(sb.Length > 1)
			{
				SqlStr = baseSelect + " where (" + sb.ToString() + ")" + DefaultOrderBy;
			}
			else
			{
				SqlStr = baseSelect + DefaultOrderBy;
			}
		}

		protected virtual void addFkToWhereClause(StringBuilder sb,  ProdStreamDeckStruc struc)
		{
			// A positive CaseProductStreamId is also added as the last sort column: a TempOrderBy
			// of "Sequence" becomes "Sequence, CaseProductStreamId".
			if(struc.CaseProductStreamId > 0)
			{
				addFieldToWhereClause<int>("CaseProductStreamId", sb,  struc.CaseProductStreamId);
				if (TempOrderBy.Length > 0)
				{
					TempOrderBy = TempOrderBy.Trim() + ", CaseProductStreamId";
				}
				else
				{
					TempOrderBy = "CaseProductStreamId";
				}
			}

		}

		void setupSqlStatements()
		{
			TableId = TableIdCl.TableId("ProdStreamDeck");
			TableName = "ProdStreamDeck";

			// fillWorkStruct reads these columns by index 0 to 4 in this order, so adding or
			// moving a column means changing both places.
			baseSelect = @"select ProdStreamDeckId, CaseProductStreamId, CorpQualifierId, Sequence, CorpDeckTypesId
           from Model.ProdStreamDeck";

			DefaultOrderBy = " order by ProdStreamDeck.CaseProductStreamId, ProdStreamDeck.CorpQualifierId";
			PkDefaultOrderBy = " order by ProdStreamDeckId";
			defaultWhere = "  where (ProdStreamDeckId = @InProdStreamDeckId)";
			defaultRange = " where (ProdStreamDeckId >= @StartProdStreamDeckId and ProdStreamDeckId <= @EndProdStreamDeckId)";
			InsertRowsSql = string.Empty;
			UpdateRowsSql = string.Empty;
			DeleteRowsSql = string.Empty;
			buildTableSchema();
		}

		protected override void fillWorkStruct()
		{
			workStruct = new ProdStreamDeckStruc();
			workStruct.Clear();
			workStruct.ProdStreamDeckId = PhdAdoClass.GetInt32(0);
			workStruct.CaseProductStreamId = PhdAdoClass.GetInt32(1);
			workStruct.CorpQualifierId = PhdAdoClass.GetInt32(2);
			workStruct.Sequence = PhdAdoClass.GetInt32(3);
			workStruct.CorpDeckTypesId = PhdAdoClass.GetInt32(4);
		}

		protected override void ListAddEventHandler(object sender, ProdStreamDeckStruc data)
		{
			// New rows are given the list's next insert id before the event fires, so handlers see
			// the id the row will carry.
			data.NextInsertedId = workList.NextInsertedId;
			PhdDbEventArgs<ProdStreamDeckStruc> args = new PhdDbEventArgs<ProdStreamDeckStruc>(data, "ProdStreamDeckList");
			evMgr.Fire(ProdStreamDeckEvEnum.ProdStreamDeckListChanged, this, args);
			workList.ListDirty = true;
		}

		protected override void ListChangeEventHandler(object sender, ProdStreamDeckStruc data)
		{
			PhdDbEventArgs<ProdStreamDeckStruc> args = new PhdDbEventArgs<ProdStreamDeckStruc>(data, "ProdStreamDeckList");
			evMgr.Fire(ProdStreamDeckEvEnum.ProdStreamDeckListChanged, this, args);
			// Rows changed to Delete are also copied to the deleted list that setAll sends; other
			// changes only fire the event and mark the list dirty.
			if (data.Status == RecordStatus.Delete)
			{
				WorkList.saveToDeleted(data);
			}
			workList.ListDirty = true;
		}

		protected override void ListDeleteEventHandler(object sender, ProdStreamDeckStruc data)
		{
			PhdDbEventArgs<ProdStreamDeckStruc> args = new PhdDbEventArgs<ProdStreamDeckStruc>(data, "ProdStreamDeckList");
			evMgr.Fire(ProdStreamDeckEvEnum.ProdStreamDeckListDeleted, this, args);
			workList.ListDirty = true;
		}

		protected void addRowToTable(ProdStreamDeckStruc struc)
		{
			addRowToTable(new object[] { 	 
				   struc.ProdStreamDeckId, 
				   struc.CaseProductStreamId, 
				   struc.CorpQualifierId });
		}

		protected void buildTableSchema()
		{
			createDataTable("ProdStreamDeck");
			buildTableSchema("ProdStreamDeckId", "int", true);
			buildTableSchema("CaseProductStreamId", "int");
			buildTableSchema("CorpQualifierId", "int");
			buildTableSchema("RowAction", "int");
		}

		// dal method
		public void ImportData()
		{
			try
			{
				// Opens the connection and closes it in finally, whether or not the import
				// succeeds.
				PhdAdoClass.openConnection();
				PhdAdoClass.ImportTable(TableName, "dbo.import_ProdStreamDeck");
			}
			catch (PhdDbException ex)
			{
				throw new PhdDbException(ex.Message);
			}
			finally
			{
				//close connection
				PhdAdoClass.closeConnection();
			}
		}

		/// <summary>
		/// Reads from an open reader on the given ado without swapping PhdAdoClass, taking the lock
		/// or merging; each row is filled by the ado overload of fillWorkStruct.
		/// </summary>
		internal phdBaseListCl<ProdStreamDeckStruc> readFrpmSp(IPhdAdo ado)
		{
			var list = new phdBaseListCl<ProdStreamDeckStruc>();
			while (ado.Read())
			{
				fillWorkStruct(ado);
				list.AddFromRead(workStruct);
			}
			return list;
		}

		internal virtual void fillWorkStruct(IPhdAdo ado)
		{
			// Starts a fresh cleared workStruct per row and sets only three columns.
			workStruct = new ProdStreamDeckStruc();
			workStruct.Clear();
			workStruct.ProdStreamDeckId = ado.GetInt32(0);
			workStruct.CaseProductStreamId = ado.GetInt32(1);
			workStruct.CorpQualifierId = ado.GetInt32(2);
		}
	}
}
