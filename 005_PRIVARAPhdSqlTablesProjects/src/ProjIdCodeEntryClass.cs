using System.Collections.Generic;
using System.Data;
using System.Text;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

using System;

namespace PRIVARA.PhdSql.Tables.Projects {
	/// <summary>
	///  This is a table class for the Proj_IdCodeEntry table.
	/// </summary>
	public class ProjIdCodeEntryClass : phdSqlBaseTable<ProjIdCodeEntryStruc> {
		#region Public Static Methods
		/// <summary>
		///  This is the instance of this object.  The default empty constructor is called.
		/// </summary>
		public static ProjIdCodeEntryClass ProjIdCodeEntryClassInstance {
			get {
				return instance;
			}
		}
		#endregion Public Static Methods

		#region Not Used Public Static Methods
#pragma warning disable 1591
		/// <summary>
		///	Creates an instance of this object when the database object needs to be independent of another
		/// database object.  Use the connectionString in the constructor below when using with another
		/// database object.
		/// </summary>
		public static ProjIdCodeEntryClass ProjIdCodeEntryClassNewInstance(string dalLabel) {
			return new ProjIdCodeEntryClass(dalLabel);
		}

#pragma warning restore 1591
		#endregion Not Used Public Static Methods

		#region Get Method

		/// <summary>Returns the next value that a key value that will be assigned to a new entity if not temporarily 
		///  designated a new value 
		///  the Insert method is called.
		/// </summary>
		public int NextInsertedId {
			get { return WorkList.NextInsertedId; }
		}
		/// <summary>
		///  This method returns all the records in the ProjIdCodeEntry database table in the order as
		///  specified in the default order by clause that's defined at the top of this
		///  class file.
		/// </summary>
		/// <returns>This method returns a ProjIdCodeEntryStruc constant container sorted in the order specified by the order by clause.</returns>
		public override phdBaseListCl<ProjIdCodeEntryStruc> getAll() {
			ProjIdCodeEntryStruc struc = new ProjIdCodeEntryStruc();
			struc.Clear();

			// The structure is cleared so that no key is set. This yields the whole table only if
			// the cleared key is negative.
			return getByPk(struc);
		}

		/// <summary>
		///  The structure of this table is made up of the primary key (PK) field(s), the
		///  cluster field(s) and the default field(s).  A primary key is a unique number that is
		///  used to identify a single record.  A cluster is a group of fields that can be
		///  used to locate one or more records.  A default is a group of fields that will locate
		///  one or more records using the field(s) in the default order by clause.  This method
		///  returns a record based on the unique value of the primary key field(s) for the row 
		///  that you want.  If the row is not found, the returned container will be empty.
		/// </summary>
		/// <param name="struc">This object contains the primary key (PK) field(s) that locate
		/// a specific record.  A primary key is a unique number.</param>
		/// <returns>
		///  This method returns a ProjIdCodeEntry constant container sorted in the order specified by the order by
		///  clause for the unique record located by the values within the (PK) field(s) in the supplied container.
		///  If the row is not found, the returned container will be empty.</returns>
		public virtual phdBaseListCl<ProjIdCodeEntryStruc> getById(ProjIdCodeEntryStruc struc) {
			return getByPk(struc);
		}

		/// <summary>
		///  The structure of this table is made up of the primary key (PK) field(s), the
		///  cluster field(s) and the default field(s).  A primary key is a unique number that is
		///  used to identify a single record.  A cluster is a group of fields that can be
		///  used to locate one or more records.  A default is a group of fields that will locate
		///  one or more records using the field(s) in the default order by clause.  This method
		///  returns a record based on the unique value of the primary key field(s) for the row 
		///  that you want.  If the row is not found, the returned container will be empty.
		/// </summary>
		/// <param name="struc">This object contains the primary key (PK) field(s) that locate
		/// a specific record.  A primary key is a unique number.</param>
		/// <returns>
		///  This method returns a ProjIdCodeEntry constant container sorted in the order specified by the order by
		///  clause for the unique record located by the values within the (PK) field(s) in the supplied container.
		///  If the row is not found, the returned container will be empty.</returns>
		public override phdBaseListCl<ProjIdCodeEntryStruc> getByPk(ProjIdCodeEntryStruc struc) {
			phdBaseListCl<ProjIdCodeEntryStruc> retList = new phdBaseListCl<ProjIdCodeEntryStruc>();

			lock (lockObj) {
				PhdAdoClass.clearParameters();
				buildPkSelectStatement(buildPkWhereClause(struc));
				try {
					// Rows read are merged into the working list as well as returned.
					BaseExecuteReader(retList);
					MergeLists(retList);
				} catch (PhdDbException excpt) {
					// Only the message is kept when the exception is rethrown.
					throw new PhdDbException(excpt.Message);
				}
			}
			return retList;
		}

		/// <summary>
		/// This method returns a list of rows in the Proj_IdCodeEntry table
		/// sorted using a local order by clause.  This table has a primary key on the 
		/// ProjIdCodeEntryId field.  The return list will either be empty if the row was 
		/// not found or it will contain the row(s) that meet the search criteria.  The local
		/// orderBy variable will override the default order by clause as defined at the
		/// top of this file.
		/// </summary>
		/// <param name="struc">This device returns rows from the database table that match the primary
		/// key values within the the primary key fields declared in this structure.</param>
		/// <param name="orderBy">This is a local override to and ignores the 
		/// default order by clause at the top of this table definition.  An example of
		/// an orderBy string is as follows:   " order by field1, field2 desc, field3". 
		/// Note the blank space before order by and before the closing quote.</param>
		/// <returns>This method returns a list of rows from the database table as read using the supplied
		/// local order by string.</returns>
		public virtual phdBaseListCl<ProjIdCodeEntryStruc> getByPk(ProjIdCodeEntryStruc struc, string orderBy) {

			phdBaseListCl<ProjIdCodeEntryStruc> retList;

			lock (lockObj) {
				TempOrderBy = orderBy;
				retList = getByPk(struc);
				// TempOrderBy is cleared right after the read so the next call goes back to the
				// default order.
				TempOrderBy = string.Empty;
			}
			return retList;
		}

		/// <summary>
		///  This method populates the primary key values within a ProjIdCodeEntry object structure.
		/// </summary>
		/// <param name="inProjIdCodeEntryId">
		///   This is the primary key field associated with the ProjIdCodeEntry table. 
		/// </param>
		/// <returns></returns>
		public virtual ProjIdCodeEntryStruc primePkFields(int inProjIdCodeEntryId) {
			ProjIdCodeEntryStruc retStruc = new ProjIdCodeEntryStruc();
			retStruc.Clear();

			retStruc.ProjIdCodeEntryId = inProjIdCodeEntryId;

			return retStruc;
		}
		/// <summary>
		///  The structure of this table is made up of the primary key (PK) field(s), the
		///  cluster field(s) and the default field(s).  A primary key is a unique number that is
		///  used to identify a single record.  A cluster is a group of fields that can be
		///  used to locate one or more records.  A default is a group of fields that will locate
		///  one or more records using the field(s) in the default order by clause.  This method
		///  returns a list of records based on the unique value of the cluster field(s) for the row 
		///  that you want.  If the row is not found, the returned container will be empty.
		/// </summary>
		/// <param name="struc">This object contains the cluster field(s) that locate
		/// a specific record or record(s).  A cluster is a group of fields that can be used
		/// to locate one or more records.</param>
		/// <returns>
		///  This method returns a ProjIdCodeEntry constant container that was the cluster field values within
		///  the supplied container used to locate the row(s).  If the row is not found, the returned
		///  container will be empty.</returns>
		public override phdBaseListCl<ProjIdCodeEntryStruc> getByCluster(ProjIdCodeEntryStruc struc) {
			phdBaseListCl<ProjIdCodeEntryStruc> retList = new phdBaseListCl<ProjIdCodeEntryStruc>();
			lock (lockObj) {
				PhdAdoClass.clearParameters();
				buildClusterSelectStatement(buildClusterWhereClause(struc));
				try {
					BaseExecuteReader(retList);
					MergeLists(retList);
				} catch (PhdDbException excpt) {
					throw new PhdDbException(excpt.Message);
				}
			}
			return retList;
		}
		/// <summary>
		///  This is a supporting method used within a transaction loop that was opened by the calling method.
		///  It passes the ado of the calling method, temporarily stores it, calls getByCluster, and then puts
		///  back the original ado.
		/// </summary>
		/// <param name="ado"></param>
		/// <param name="struc"></param>
		/// <returns></returns>
		internal virtual phdBaseListCl<ProjIdCodeEntryStruc> getByCluster(IPhdAdo ado, ProjIdCodeEntryStruc struc) {
			// The caller's ado is swapped in so the read runs on its connection and transaction,
			// and the previous ado is put back afterwards.
			lock (lockObj) {
				IPhdAdo temp = PhdAdoClass;
				PhdAdoClass = ado;
				try {
					return getByCluster(struc);
				} finally {
					PhdAdoClass = temp;
				}
			}

		}

		/// <summary>
		///  This is a supporting method to the generic.  It is meant for callers that open their own transaction
		///  and then call generics method.  This reads outstanding rows and saves them in a temporary list,
		///  merges it with the working list and then returns the temporary list.  The calling method will
		///  know what rows are being temporarily returned to it.
		/// </summary>
		/// <param name="ado"></param>
		/// <returns></returns>
		internal phdBaseListCl<ProjIdCodeEntryStruc> readRows(IPhdAdo ado) {
			phdBaseListCl<ProjIdCodeEntryStruc> retList = new phdBaseListCl<ProjIdCodeEntryStruc>();
			lock (lockObj) {
				// Rows are read from a result already open on the caller's ado. This method does
				// not run a query itself.
				IPhdAdo saveado = this.PhdAdoClass;
				this.PhdAdoClass = ado;
				while (PhdAdoClass.Read()) {
					fillWorkStruct();
					retList.AddFromRead(workStruct);
				}
				// The rows are merged into the working list as well as returned to the caller.
				MergeLists(retList);
				this.PhdAdoClass = saveado;
			}
			return retList;
		}
		/// <summary>
		///  This method returns the rows for the cluster number indicated in the ProjIdCodeEntry container
		///  passed to the method.  The return list will either be empty if the rows were
		///  not found or it will contain the row(s) that meet the search criteria.  This table
		///  has one cluster for the ProjIdCodeEntry table.
		/// </summary>
		/// <param name="struc">This container must at a minimum contain the cluster field indicated
		/// above.  This container initializes the where clause that will be used to return the
		/// row or rows.</param>
		/// <returns>
		///  This method returns a ProjIdCodeEntry constant container for the cluster field values within the
		///  supplied container that are used to locate the row(s).  If the row is not found, the
		///  returned container will be empty.</returns>
		public virtual phdBaseListCl<ProjIdCodeEntryStruc> getByCluster(ProjIdCodeEntryStruc struc, string orderBy) {
			phdBaseListCl<ProjIdCodeEntryStruc> retList;

			lock (lockObj) {
				TempOrderBy = orderBy;
				retList = getByCluster(struc);
				TempOrderBy = string.Empty;
			}
			return retList;
		}

		/// <summary>
		///  This method populates the cluster values within a ProjIdCodeEntry object structure.
		/// </summary>
		/// <param name="inProjProjectId">
		///   This is a cluster field associated with the ProjIdCodeEntry table. 
		/// </param>
		/// <param name="inCorpIdCodeId">
		///   This is a cluster field associated with the ProjIdCodeEntry table. 
		/// </param>
		/// <returns></returns>
		public virtual ProjIdCodeEntryStruc primeClusterFields(int inProjProjectId, int inCorpIdCodeId) {
			ProjIdCodeEntryStruc retStruc = new ProjIdCodeEntryStruc();
			retStruc.Clear();

			retStruc.ProjProjectId = inProjProjectId;

			retStruc.CorpIdCodeId = inCorpIdCodeId;

			return retStruc;
		}
		/// <summary>
		///  The structure of this table is made up of the primary key (PK) field(s), the
		///  cluster field(s) and the default field(s).  A primary key is a unique number that is
		///  used to identify a single record.  A cluster is a group of fields that can be
		///  used to locate one or more records.  A default is a group of fields that will locate
		///  one or more records using the field(s) in the default order by clause.  This method
		///  returns a single record based on the values of the default fields(s) for the row 
		///  that you want.  If the row is not found, the returned container will be empty.
		/// </summary>
		/// <param name="struc">This object contains the default field(s) that locate
		/// a specific record.</param>
		/// <returns>
		///  This method returns a ProjIdCodeEntry constant container that has the default field values within
		///  the supplied container and is ordered by the order by clause.  If the row is not found, the returned
		///  container will be empty.</returns>
		public virtual phdBaseListCl<ProjIdCodeEntryStruc> getByFk(ProjIdCodeEntryStruc struc) {

			phdBaseListCl<ProjIdCodeEntryStruc> retList = new phdBaseListCl<ProjIdCodeEntryStruc>();
			lock (lockObj) {
				StringBuilder sb = new StringBuilder();

				PhdAdoClass.clearParameters();
				addFkToWhereClause(sb, struc);
				buildFkSelect(sb);
				try {
					BaseExecuteReader(retList);
					MergeLists(retList);
				} catch (PhdDbException excpt) {
					throw new PhdDbException(excpt.Message);
				}
				// TempOrderBy was extended by addFkToWhereClause, so it is reset here even when no
				// order was passed in.
				TempOrderBy = string.Empty;
			}
			return retList;
		}
		/// <summary>
		/// This method returns a list of rows in the ProjIdCodeEntry table
		/// sorted using a local order by clause.  The return list will either be empty if the
		/// row was not found or it will contain the row(s) that meet the search criteria.  This method
		/// is based on the getByFk method except that you are passing in an order by clause that can
		/// be different than the default order by clause as found in the table class.
		/// </summary>
		/// <param name="struc">This container must at a minimum contain the foreign key field indicated
		/// above.  This container initializes the where clause that will be used to as the where clause for the select.</param>
		/// <param name="orderBy">This is a local override to and ignores the 
		/// default order by clause at the top of this table definition.  An example of
		/// an orderBy string is as follows:   " order by field1, field2 desc, field3". 
		/// Note the blank space before order by and before the closing quote.</param>
		/// <returns></returns>
		public virtual phdBaseListCl<ProjIdCodeEntryStruc> getByFk(ProjIdCodeEntryStruc struc, string orderBy) {
			phdBaseListCl<ProjIdCodeEntryStruc> retList;

			lock (lockObj) {
				TempOrderBy = orderBy;
				retList = getByFk(struc);
				TempOrderBy = string.Empty;
			}
			return retList;
		}

		#endregion Get Method

		#region Set Methods

		/// <summary>
		///  This method updates, deletes, and/or adds a row in the ProjIdCodeEntry
		///  database table depending on the value within the record status field within the container.
		/// </summary>
		/// <param name="struc">This contains the field values that will be used to update, delete, or add
		/// a row.</param>
		/// <returns>Returns the updated or added ProjIdCodeEntryStruc struct.  The row is located using the 
		/// key value within the primary key of the structure.  The ProjIdCodeEntryId is a 
		/// primary key for this table.</returns>
		public override ProjIdCodeEntryStruc setById(ProjIdCodeEntryStruc struc) {
			bool setADOConn = false;
			bool setADOTran = false;
			ProjIdCodeEntryStruc retStruc = new ProjIdCodeEntryStruc();

			// Unchanged rows return at once, without opening a connection or starting a
			// transaction.
			if (struc.Status == RecordStatus.Clean) {
				return struc;
			}
			// The connection is closed in finally only when this method opened it. A connection
			// the caller already opened stays open.
			if (PhdAdoClass.State != ConnectionState.Open) {
				PhdAdoClass.openConnection();
				setADOConn = true;
			}
			try {
				switch (struc.Status) {
					// Inserts run without a transaction started here. Updates and deletes start
					// one that finally ends.
					case RecordStatus.Insert:
						retStruc = insertRow(struc);
						break;
					case RecordStatus.Change:
						PhdAdoClass.BeginTransaction();
						setADOTran = true;
						retStruc = updateRow(struc);
						break;
					case RecordStatus.Delete:
						PhdAdoClass.BeginTransaction();
						setADOTran = true;
						deleteRow(struc);
						break;
					default:
						throw new PhdDbException("Invalid value for the RecordStatus field during an update of the Convention table.");
				}

			}
			catch (PhdDbException e) {
				throw new PhdDbException(e.Message);
			}
			finally {
				if (setADOTran) {
					PhdAdoClass.EndTransaction();
				}
				if (setADOConn) {
					PhdAdoClass.closeConnection();
				}
			}
			return retStruc;
		}
		/// <summary>
		/// This method updates, deletes, and/or adds rows defined in the ProjIdCodeEntry list
		/// to the ProjIdCodeEntry database table.  A list of data exists within this table and 
		/// the status flag property on each object container will determine the type of operation
		/// for that record. 
		/// </summary>
		public override void setAll() {
			bool setADOConn = false;
			// A transaction is started only when this method opens the connection itself.
			// Otherwise the work joins whatever transaction the caller has open on PhdAdoClass.
			lock (this.lockObj) {
				if (PhdAdoClass.State != ConnectionState.Open) {
					PhdAdoClass.openConnection();
					PhdAdoClass.BeginTransaction();
					setADOConn = true;

				}

				// Deletes run first, then updates, then inserts. Each pass clears the shared row
				// table before it fills it.
				try {
					deleteAllFromList();
					updateAllFromList();
					insertAllFromList();
				}
				catch (PhdDbException e) {
					// The transaction is flagged as failed before finally calls EndTransaction.
					PhdAdoClass.TransactionError = true;
					throw new PhdDbException(e.Message);
				}
				finally {
					if (setADOConn) {
						PhdAdoClass.EndTransaction();
						PhdAdoClass.closeConnection();
					}
				}
			}
		}

		#endregion Set Methods

		#region Private and Protected Methods
		private string buildPkWhereClause(ProjIdCodeEntryStruc struc) {
			StringBuilder sb = new StringBuilder();

			// A key of zero or more is put into the where clause. Only a negative key leaves it
			// empty, and an empty clause reads the whole table. getAll depends on this for its
			// cleared structure.
			if (struc.ProjIdCodeEntryId >= 0) {
				addFieldToWhereClause("ProjIdCodeEntryId", sb, struc.ProjIdCodeEntryId);
			}
			if (sb.Length > 0) {
				return " (" + sb.ToString() + ") ";
			}
			return string.Empty;
		}
		private string buildClusterWhereClause(ProjIdCodeEntryStruc struc) {
			StringBuilder sb = new StringBuilder();
			// Only values above zero filter rows, so zero means "any". With both fields at zero
			// the clause is empty and no filter is applied.
			if (struc.ProjProjectId > 0) {
				addFieldToWhereClause("ProjProjectId", sb, struc.ProjProjectId);
			}

			if (struc.CorpIdCodeId > 0) {
				addFieldToWhereClause("CorpIdCodeId", sb, struc.CorpIdCodeId);
			}
			if (sb.Length > 0) {
				return " (" + sb.ToString() + ") ";
			}
			return string.Empty;
		}
		private void buildFkSelect(StringBuilder sb) {

			// The builder is empty when neither key field is above zero. In that case the select
			// has no where clause and returns every row.
			if (sb.Length > 1) {
				SqlStr = baseSelect + " where (" + sb.ToString() + ")" + DefaultOrderBy;
			}
			else {
				SqlStr = baseSelect + DefaultOrderBy;
			}

		}

		/// <summary>
		///  This method inserts an addFieldToWhereClause into the string builder sb which is passed in
		/// </summary>
		/// <param name="sb">add string to this sb.</param>
		/// <param name="struc">use this struc to test for open spots</param>
		protected virtual void addFkToWhereClause(StringBuilder sb, ProjIdCodeEntryStruc struc) {
			// Each key used as a filter is also added to TempOrderBy. For example, a TempOrderBy
			// of " order by IdCodeValue " becomes "order by IdCodeValue, CorpIdCodeId", and with
			// both keys set it gains ", ProjProjectId" as well. getByFk clears TempOrderBy
			// afterwards so these columns do not build up across calls.
			if (struc.CorpIdCodeId > 0) {
				addFieldToWhereClause("CorpIdCodeId", sb, struc.CorpIdCodeId);
				if (TempOrderBy.Length > 0) {
					TempOrderBy = TempOrderBy.Trim() + ", CorpIdCodeId";
				}
				else {
					TempOrderBy = "CorpIdCodeId";
				}
			}

			if (struc.ProjProjectId > 0) {
				addFieldToWhereClause("ProjProjectId", sb, struc.ProjProjectId);
				if (TempOrderBy.Length > 0) {
					TempOrderBy = TempOrderBy.Trim() + ", ProjProjectId";
				}
				else {
					TempOrderBy = "ProjProjectId";
				}
			}
			return;
		}
		private void setupSqlStatements() {
			TableId = TableIdCl.TableId("ProjIdCodeEntry");
			TableName = "ProjIdCodeEntry";
			// The column order here is what fillWorkStruct reads by position.
			baseSelect = @"select ProjIdCodeEntryId, ProjProjectId, CorpIdCodeId,
 IdCodeValue
  from dbo.ProjIdCodeEntry";
			DefaultOrderBy = " order by ProjIdCodeEntry.ProjProjectId, ProjIdCodeEntry.CorpIdCodeId";
			PkDefaultOrderBy = " order by ProjIdCodeEntryId";
			defaultWhere = "  where (ProjIdCodeEntryId = @InProjIdCodeEntryId)";
			defaultRange = " where (ProjIdCodeEntryId >= @StartProjIdCodeEntryId and ProjIdCodeEntryId <= @EndProjIdCodeEntryId)";
			// The insert leaves out ProjIdCodeEntryId, so the database assigns the key.
			InsertRowsSql = @"insert into dbo.ProjIdCodeEntry(ProjProjectId, CorpIdCodeId, IdCodeValue) 
select inTbl.ProjProjectId, inTbl.CorpIdCodeId, inTbl.IdCodeValue from @InTable as inTbl";
			UpdateRowsSql = @"update dbo.ProjIdCodeEntry
 set ProjProjectId = inTbl.ProjProjectId, CorpIdCodeId = inTbl.CorpIdCodeId, 
IdCodeValue = inTbl.IdCodeValue from dbo.ProjIdCodeEntry
 inner join @inTable inTbl on 
dbo.ProjIdCodeEntry.ProjIdCodeEntryId = inTbl.ProjIdCodeEntryId";
			DeleteRowsSql = @"delete dbo.ProjIdCodeEntry
 from dbo.ProjIdCodeEntry
 inner join @inTable inTbl on 
dbo.ProjIdCodeEntry.ProjIdCodeEntryId = inTbl.ProjIdCodeEntryId";

			// The schema is built after TableName is set and must list the columns in the same
			// order as the object arrays in addRowToTable and addInsertRowToTable.
			buildTableSchema();
		}

		private void insertAllFromList() {
			PhdAdoClass.ClearRows();

			// The 0 is passed as the auto-number column index for each inserted row.
			addListToTable(RecordStatus.Insert, 0);

			PhdAdoClass.UpdateRows(TableTypeName, InsertRowsSql);

		}

		private void updateAllFromList() {
			PhdAdoClass.ClearRows();

			addListToTable(RecordStatus.Change);

			PhdAdoClass.UpdateRows(TableTypeName, UpdateRowsSql);

		}

		private void addListToTable(RecordStatus stat, int autoColNumber) {
			for (int i = 0; i < workList.Count; i++) {
				if (workList[i].Status == stat) {
					addInsertRowToTable(workList[i], autoColNumber);
				}
			}
			return;
		}



		private void addListToTable(RecordStatus stat) {
			for (int i = 0; i < workList.Count; i++) {
				if (workList[i].Status == stat) {
					addRowToTable(workList[i]);
				}
			}
			return;
		}

		private void deleteAllFromList() {
			int totalrows = 0;

			PhdAdoClass.ClearRows();
			// The number of rows deleted must equal the number of queued deletions, or the batch
			// throws.
			totalrows += WorkList.DeletedList.Count;
			for (int i = 0; i < WorkList.DeletedList.Count; i++) {
				addDeleteToRowTable(WorkList.DeletedList[i]);
			}

			if (PhdAdoClass.DeleteRows(TableTypeName, DeleteRowsSql) != totalrows) {
				throw new PhdDbException("Number of rows do not match");
			}
			// The deleted list is cleared only after the count matches, so a failed batch keeps
			// its deletions queued.
			WorkList.DeletedList.Clear();

		}
		/// <summary>
		///  This method populates the workStruct from the ado call based on the column position.  It must be
		/// overridden in the derived class.
		/// </summary>
		protected override void fillWorkStruct() {
			// Column ordinals follow the column order of baseSelect: 0 is the id, 1 the project, 2
			// the code and 3 the value. Reorder both together.
			workStruct.ProjIdCodeEntryId = PhdAdoClass.GetInt32(0);

			workStruct.ProjProjectId = PhdAdoClass.GetInt32(1);

			workStruct.CorpIdCodeId = PhdAdoClass.GetInt32(2);

			// The value is trimmed on every read, so any padding stored in the column never
			// reaches the list.
			workStruct.IdCodeValue = PhdAdoClass.GetString(3).Trim();

		}
		#endregion Protected Methods

		#region Database Table Access Methods

		/// <summary>
		///  This method inserts a row into the database table.  The purpose of this method is
		///  to be called from within a transaction loop created outside of this object.
		/// </summary>
		/// <param name="struc">Pass in the field values that will be used to insert the row
		/// into the database table.</param>
		/// <returns></returns>
		public ProjIdCodeEntryStruc insertRow(ProjIdCodeEntryStruc struc) {
			ProjIdCodeEntryStruc retStruc = new ProjIdCodeEntryStruc();
			lock (lockObj) {
				retStruc = insertRow(struc, PhdAdoClass);
			}
			return retStruc;
		}


		/// <summary>
		///  This method updates a row into the database table.  The purpose of this method is
		///  to be called from within a transaction loop created outside of this object.
		/// </summary>
		/// <param name="struc">Pass in the field values that will be used to update the row
		/// in the database table.</param>
		/// <returns></returns>
		public ProjIdCodeEntryStruc updateRow(ProjIdCodeEntryStruc struc) {
			ProjIdCodeEntryStruc retStruc = new ProjIdCodeEntryStruc();
			lock (lockObj) {
				retStruc = updateRow(struc, PhdAdoClass);
			}
			return retStruc;
		}

		/// <summary>
		///  This method deletes a row into the database table.  The purpose of this method is
		///  to be called from within a transaction loop created outside of this object.
		/// </summary>
		/// <param name="struc">Pass in the field values that will be used to delete the row
		/// in the database table.</param>
		/// <returns></returns>
		public void deleteRow(ProjIdCodeEntryStruc struc) {
			lock (lockObj) {
				deleteRow(struc, PhdAdoClass);
			}
			return;
		}

		/// <summary>
		///  This method inserts a row into the database table.  The purpose of this method is
		///  to be called from within a transaction loop created outside of this object.
		/// </summary>
		/// <param name="struc">Pass in the field values that will be used to insert the row
		/// into the database table.</param>
		/// <param name="ado">Pass in the ado object that contains the transaction logic.</param>
		/// <returns></returns>
		public ProjIdCodeEntryStruc insertRow(ProjIdCodeEntryStruc struc, IPhdAdo ado) {
			int autoIncColNum = 0;
			ProjIdCodeEntryStruc retStruc = new ProjIdCodeEntryStruc();

			try {
				// The 3 selects the fourth argument, autoIncColNum, as the output value that
				// receives the new key.
				autoIncColNum = ado.callSpOut<int>(@"Ins_ProjIdCodeEntry", new object[] {
					struc.ProjProjectId, 
					struc.CorpIdCodeId, 
					struc.IdCodeValue, 
					autoIncColNum}, 3);
				// Only a positive new key counts as success. Zero or less flags the transaction
				// and throws.
				if (autoIncColNum > 0) {
					retStruc = struc;
					// The returned row carries the database key and is marked NotModified, so a
					// later setById on it does nothing.
					retStruc.NextInsertedId = 0;
					retStruc.Status = RecordStatus.Clean;
					retStruc.ProjIdCodeEntryId = autoIncColNum;
					// LastAutoInc keeps the most recent key inserted through this object.
					LastAutoInc = autoIncColNum;
				}
				else {
					ado.TransactionError = true;
					throw new PhdDbException("Insert failed");
				}
			}
			catch (PhdDbException e) {
				ado.TransactionError = true;
				throw new PhdDbException(e.Message);
			}

			return retStruc;
		}
		/// <summary>
		///  This method updates a row into the database table.  The purpose of this method is
		///  to be called from within a transaction loop created outside of this object.
		/// </summary>
		/// <param name="struc">Pass in the field values that will be used to update the row
		/// in the database table.</param>
		/// <param name="ado">Pass in the ado object that contains the transaction logic.</param>
		/// <returns></returns>
		public ProjIdCodeEntryStruc updateRow(ProjIdCodeEntryStruc struc, IPhdAdo ado) {
			string sql = @"update dbo.ProjIdCodeEntry set projProjectId = @InProjProjectId, 
corpIdCodeId = @InCorpIdCodeId, 
idCodeValue = @InIdCodeValue
 where(projIdCodeEntryId = @InProjIdCodeEntryId)";
			ProjIdCodeEntryStruc retStruc = new ProjIdCodeEntryStruc();
			try {
				ado.clearParameters();
				ado.AddInputParameter("InProjProjectId", struc.ProjProjectId);

				ado.AddInputParameter("InCorpIdCodeId", struc.CorpIdCodeId);

				ado.AddInputParameter("InIdCodeValue", struc.IdCodeValue);

				ado.AddInputParameter("InprojIdCodeEntryId", struc.ProjIdCodeEntryId);

				// An update that touches no rows is treated as a failure and flags the
				// transaction.
				if (ado.ExecuteNonQuery(sql) <= 0) {
					ado.TransactionError = true;
					throw new PhdDbException("No rows updated");
				}
				retStruc = struc;
				retStruc.Status = RecordStatus.Clean;
				// The list entry is replaced with the NotModified copy, so setAll will not update
				// it again.
				this.workList[struc] = retStruc;
			}
			catch (PhdDbException e) {
				ado.TransactionError = true;
				throw new PhdDbException(e.Message);
			}

			return retStruc;
		}
		/// <summary>
		///  This method deletes a row into the database table.  The purpose of this method is
		///  to be called from within a transaction loop created outside of this object.
		/// </summary>
		/// <param name="struc">Pass in the field values that will be used to delete the row
		/// in the database table.</param>
		/// <param name="ado">Pass in the ado object that contains the transaction logic.</param>
		/// <returns></returns>
		private void deleteRow(ProjIdCodeEntryStruc struc, IPhdAdo ado) {
			string sql = @"delete from dbo.ProjIdCodeEntry
 where(projIdCodeEntryId = @InProjIdCodeEntryId)";

			try {
				ado.clearParameters();

				ado.AddInputParameter("InProjIdCodeEntryId", struc.ProjIdCodeEntryId);

				if (ado.ExecuteNonQuery(sql) <= 0) {
					ado.TransactionError = true;
					throw new PhdDbException("No rows deleted");
				}
				// The row leaves the working list only after the database delete succeeds.
				this.WorkList.Remove(struc);
			}
			catch (PhdDbException e) {
				ado.TransactionError = true;
				throw new PhdDbException(e.Message);
			}

			return;
		}

		#endregion Database Table Access Methods

		#region Data Event Handlers
		/// <summary>
		/// Fire an event when a new row is being added to the list for the ProjIdCodeEntry table.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="data">contains the attributes for the added row</param>
		protected override void ListAddEventHandler(Object sender, ProjIdCodeEntryStruc data) {
			// The new row is stamped with the next key the list would assign before listeners see
			// it.
			data.NextInsertedId = workList.NextInsertedId;
			PhdDbEventArgs<ProjIdCodeEntryStruc> eventParms = new
				PhdDbEventArgs<ProjIdCodeEntryStruc>(data, "ProjIdCodeEntryList");
			evMgr.Fire<ProjIdCodeEntryEvEnum, PhdDbEventArgs<ProjIdCodeEntryStruc>>(ProjIdCodeEntryEvEnum.ProjIdCodeEntryListChanged, this, eventParms);
			// ListDirty marks the list as holding changes not yet written.
			workList.ListDirty = true;
			return;
		}
		/// <summary>
		/// Fire an event when a row in the list for the ProjIdCodeEntry table has changed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="data">contains the attributes for the changed row</param>
		protected override void ListChangeEventHandler(Object sender, ProjIdCodeEntryStruc data) {
			PhdDbEventArgs<ProjIdCodeEntryStruc> eventParms = new
				PhdDbEventArgs<ProjIdCodeEntryStruc>(data, "ProjIdCodeEntryList");
			evMgr.Fire<ProjIdCodeEntryEvEnum, PhdDbEventArgs<ProjIdCodeEntryStruc>>(ProjIdCodeEntryEvEnum.ProjIdCodeEntryListChanged, this, eventParms);
			// Rows marked Deleted are saved to the deleted list. That is the list the delete pass
			// in setAll sends to the database.
			if (data.Status == RecordStatus.Delete) {
				WorkList.saveToDeleted(data);
			}
			workList.ListDirty = true;
			return;
		}
		/// <summary>
		/// Fire an event when a row in the list for the ProjIdCodeEntry table has been
		/// deleted from the list.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="data">contains the attributes for the deleted row</param>
		protected override void ListDeleteEventHandler(Object sender, ProjIdCodeEntryStruc data) {
			PhdDbEventArgs<ProjIdCodeEntryStruc> eventParms = new
				PhdDbEventArgs<ProjIdCodeEntryStruc>(data, "ProjIdCodeEntryList");
			evMgr.Fire<ProjIdCodeEntryEvEnum, PhdDbEventArgs<ProjIdCodeEntryStruc>>(ProjIdCodeEntryEvEnum.ProjIdCodeEntryListDeleted, this, eventParms);
			workList.ListDirty = true;
			return;
		}
		#endregion Data Event Handlers


		#region User Defined Methods
		/// <summary>
		/// This method sets a row in the table ready to be deleted.
		/// </summary>
		/// <param name="struc">This parameter includes the information for the row to be deleted.</param>
		protected void addDeleteToRowTable(ProjIdCodeEntryStruc struc) {
			// Only the key is needed to delete a row.
			addRowToTable(new object[] { struc.ProjIdCodeEntryId });
			return;
		}
		/// <summary>
		/// This method sets a new row in the table ready to be inserted.
		/// </summary>
		/// <param name="struc">This parameter includes the information for the row to be inserted.</param>
		protected void addInsertRowToTable(ProjIdCodeEntryStruc struc, int autoColNumber) {
			addRowToTable(new object[] {
				struc.ProjIdCodeEntryId, 
				struc.ProjProjectId, 
				struc.CorpIdCodeId, 
				struc.IdCodeValue
			}
			, autoColNumber);
			return;
		}
		/// <summary>
		/// This method sets a row in the table ready to be updated.
		/// </summary>
		/// <param name="struc">This parameter includes the information for the row to be updated.</param>
		protected void addRowToTable(ProjIdCodeEntryStruc struc) {
			addRowToTable(new object[] { struc.ProjIdCodeEntryId, 
			                             struc.ProjProjectId, 
			                             struc.CorpIdCodeId, 
			                             struc.IdCodeValue});
			return;
		}
		/// <summary>
		/// This method builds the table schema used for the batched row operations.
		/// </summary>
		protected void buildTableSchema() {
			createDataTable("ProjIdCodeEntry");
			
			// The third argument marks the key column. Column order must match the arrays passed
			// to addRowToTable.
			buildTableSchema("ProjIdCodeEntryId", "int", true);
			
			buildTableSchema("ProjProjectId", "int");
			
			buildTableSchema("CorpIdCodeId", "int");
			
			buildTableSchema("IdCodeValue", "string");
			
			
			return;
		}
		/// <summary>
		/// ImportData imports data from the dbo.import_ProjIdCodeEntry table into this table.
		/// </summary>
		public void ImportData() {
			try {
				// The connection is opened here whatever its state and is always closed in
				// finally.
				PhdAdoClass.openConnection();
				
				PhdAdoClass.ImportTable(TableName, "dbo.import_ProjIdCodeEntry");
			}
			catch (PhdDbException e) {
				throw new PhdDbException(e.Message);
			}
			finally {
				PhdAdoClass.closeConnection();
			}
		}
		#endregion User Defined Methods
		#region Instance

		/// <summary>
		/// The shared instance is built with the default constructor and shares one lock across
		/// every caller that uses it.
		/// </summary>
		static readonly ProjIdCodeEntryClass instance = new ProjIdCodeEntryClass();
		#endregion Instance
		#region Constructors and Destructors


		internal ProjIdCodeEntryClass() {
			// The SQL text and table schema are set up before any read or write can run.
			setupSqlStatements();
			this.lockObj = new Object();
		}
		internal ProjIdCodeEntryClass(string dalLabel) : base(dalLabel) {
			setupSqlStatements();
			this.lockObj = new Object();
		}

		#endregion Constructors and Destructors
		#region Private Data
		object lockObj;
		#endregion Private Data
	}
}
