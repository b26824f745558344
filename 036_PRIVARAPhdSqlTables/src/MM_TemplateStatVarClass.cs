using System;
using System.Text;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;


namespace PRIVARA.PhdSql.Tables
{
 	/// <summary>
 	/// The class designed to process data of MM_TemplateStatVar table.
 	/// </summary>
	public class MM_TemplateStatVarClass : phdSqlBaseTable<MM_TemplateStatVarStruc>
 	{
		#region Class Variables
        /// <summary>
        /// Singleton instance for the MM_TemplateStatVar table.
        /// </summary>
        private readonly static MM_TemplateStatVarClass instance = new MM_TemplateStatVarClass();
		/// <summary>
		/// This lock guards the shared ado parameters, SqlStr, TempOrderBy and workStruct for this
		/// instance. Each instance, including the singleton, has its own lock.
		/// </summary>
		private Object lockObj;
		/// <summary>
		/// Singleton instance for the MM_TemplateStatVar table.
		/// </summary>
		public static MM_TemplateStatVarClass MM_TemplateStatVarClassInstance
		{
			get { return instance; }
		}
		/// <summary>
		/// Returns a new instance of the class, separate from the singleton object.
		/// </summary>
		/// <param name="dalLabel">refers to the Configuration file's connection string section.</param>
		public static MM_TemplateStatVarClass MM_TemplateStatVarClassNewInstance(String dalLabel)
		{
		    return new MM_TemplateStatVarClass(dalLabel);
		}
		public int NextInsertedId
		{
		    get { return WorkList.NextInsertedId; }
		}
		#endregion

 		#region Constructors
		/// <summary>
		/// Default constructor. Uses the default connection string.
		/// </summary>
		internal MM_TemplateStatVarClass():base()
		{
			// The SQL text and table schema are built once for each instance. This has to happen
			// before any read or write uses baseSelect or the batch statements.
			setupSqlStatements();
            lockObj = new Object();
		}

		/// <summary>
		/// Constructor that allows a specific connection string to be used.
		/// </summary>
		/// <param name="dalLabel">Bn entry in the xml Configuration file, that indicates a connection string.</param>
		internal MM_TemplateStatVarClass(string dalLabel):base(dalLabel)
		{
			setupSqlStatements();
            lockObj = new Object();
		}
		#endregion

		#region Cluster and PK methods
		/// <summary>
		/// Gets all MM_TemplateStatVarStruc rows.
		/// </summary>
		/// <remarks>
		/// Since this method will instantiate a new PhdAdoClass object taking it out of a transaction,
		/// be sure not to use it within a transaction spanning more than one table object.  What this would mean is 
		/// if this method is called from within a different PHD table object's transaction then the called method's
		/// table also being within a transaction that is needed by the called method will loose its transaction and data integrity
		/// will be compromised.  e.g, transmit calling getBy... 
		/// </remarks>
		public override phdBaseListCl<MM_TemplateStatVarStruc> getAll()
		{
			MM_TemplateStatVarStruc strucSentIn = new MM_TemplateStatVarStruc();
			// Clear() is expected to leave every key field negative, so buildPkWhereClause adds no
			// condition and getByPk returns all rows. If Clear() set keys to zero, this would look
			// for rows whose keys are zero instead.
			strucSentIn.Clear();
			return getByPk(strucSentIn);
		}

		/// <summary>
		/// Gets a specific MM_TemplateStatVarStruc based on its primary key.
		/// This method will instantiate a new PhdAdoClass object taking it out of a transaction,
		/// be sure not to use it within a transaction spanning more than one table object.  What this would mean is 
		/// if this method is called from within a different PHD table object's transaction then the called method's
		/// table also in a transaction and that the calling method needs will loose its transaction, and data integrity
		/// will be compromised.  e.g, transmit calling getBy... 
		/// </summary>
		/// <param name="struc">MM_TemplateStatVarStruc to be used as the PK where clause.</param>
		public virtual phdBaseListCl<MM_TemplateStatVarStruc> getById(MM_TemplateStatVarStruc struc)
		{
		    return getByPk(struc);
		}

		/// <summary>
		/// Gets MM_TemplateStatVarStruc based on the PK of the struc
		///  </summary>
		/// <remarks>
		/// Since this method will instantiate a new PhdAdoClass object taking it out of a transaction,
		/// be sure not to use it within a transaction spanning more than one table object.  What this would mean is 
		/// if this method is called from within a different PHD table object's transaction then the called method's
		/// table also being within a transaction that is needed by the called method will loose its transaction and data integrity
		/// will be compromised.  e.g, transmit calling getBy... 
		/// </remarks>
		/// <param name="struc">to add to the where clause.</param>
        public override phdBaseListCl<MM_TemplateStatVarStruc> getByPk(MM_TemplateStatVarStruc struc)
		{
            phdBaseListCl<MM_TemplateStatVarStruc> retList = new phdBaseListCl<MM_TemplateStatVarStruc>();
            // clearParameters, building SqlStr and executing all work on state shared by the
            // instance. The lock keeps another thread's parameters or SQL from getting mixed into
            // this query.
            lock (lockObj)
            {
                PhdAdoClass.clearParameters();
                buildPkSelectStatement(buildPkWhereClause(struc));

                try
                {
                    BaseExecuteReader(retList);

                    // The rows read are merged into the cached work list, so every read also
                    // refreshes the shared cache for this table.
                    MergeLists(retList);
                }
                catch (PhdDbException e)
                {
                    // Only PhdDbException is caught and thrown again with the same message. Its
                    // original stack trace and any inner exception are lost, and other exception
                    // types pass through unchanged.
                    throw new PhdDbException(e.Message);
                }
            }

			return retList;
		}

		/// <summary>
		/// Gets MM_TemplateStatVarStruc based on the PK of the struc
		/// </summary>
		/// <remarks>
		/// Since this method will instantiate a new PhdAdoClass object taking it out of a transaction,
		/// be sure not to use it within a transaction spanning more than one table object.  What this would mean is 
		/// if this method is called from within a different PHD table object's transaction then the called method's
		/// table also being within a transaction that is needed by the called method will loose its transaction and data integrity
		/// will be compromised.  e.g, transmit calling getBy... 
		/// </remarks>
		/// <param name="struc">to add to the where clause.</param>
		/// <param name="orderBy">String that defines the order of the result set.</param>
        public virtual phdBaseListCl<MM_TemplateStatVarStruc> getByPk(MM_TemplateStatVarStruc struc, string orderBy)
		{
			phdBaseListCl<MM_TemplateStatVarStruc> retList;

            lock (lockObj)
            {
                // TempOrderBy is state shared by the whole instance. It is set and cleared inside
                // the lock so another thread's read cannot pick up this caller's order. The lock
                // lets the same thread back in, so calling getByPk inside it does not deadlock.
                TempOrderBy = orderBy;
                retList = getByPk(struc);
                TempOrderBy = String.Empty;
            }

			return retList;
		}
        /// <summary>
        /// Returns an MM_TemplateStatVarStruc based on all of the primary key values.
        /// </summary>
        /// <param name="inCorpStaticVariableId">Pk field.</param>
        /// <param name="inModelCashTemplateId">Pk field.</param>
        /// <param name="inModelDeckId">Pk field.</param>
        /// <returns>MM_TemplateStatVarStruc</returns>
		public virtual MM_TemplateStatVarStruc primePkFields(int inCorpStaticVariableId, int inModelCashTemplateId, int inModelDeckId)
        {
          MM_TemplateStatVarStruc struc = new MM_TemplateStatVarStruc();
          struc.Clear();
          struc.CorpStaticVariableId = inCorpStaticVariableId;
          struc.ModelCashTemplateId = inModelCashTemplateId;
          struc.ModelDeckId = inModelDeckId;
          return struc;
        }

		/// <summary>
		/// Gets MM_TemplateStatVarStruc based on the unqiue cluster of the struc.
		///  </summary>
		/// <remarks>
		/// Since this method will instantiate a new PhdAdoClass object taking it out of a transaction,
		/// be sure not to use it within a transaction spanning more than one table object.  What this would mean is 
		/// if this method is called from within a different PHD table object's transaction then the called method's
		/// table also being within a transaction that is needed by the called method will loose its transaction and data integrity
		/// will be compromised.  e.g, transmit calling getBy... 
		/// </remarks>
		/// <param name="struc">to add to the where clause.</param>
		public override phdBaseListCl<MM_TemplateStatVarStruc> getByCluster(MM_TemplateStatVarStruc struc)
		{
		    return getByPk(struc);
		}

		/// <summary>
		/// Gets MM_TemplateStatVarStruc based on the unqiue cluster of the struc.
        /// This version allows you to pass an adoObject.
		///  </summary>
		/// <remarks> Used by other table objects to enlist their transactions into another table object.</remarks>
		/// <param name="struc">to add to the where clause.</param>
		internal virtual phdBaseListCl<MM_TemplateStatVarStruc> getByCluster(IPhdAdo ado, MM_TemplateStatVarStruc struc)
		{
		    // The caller's ado is swapped in for the nested read so it runs on that caller's
		    // connection and transaction, and then the old one is put back. The swap is made
		    // under lockObj and undone even if the read throws.
			phdBaseListCl<MM_TemplateStatVarStruc> rList;
			lock (lockObj)
			{
				IPhdAdo storeAdo = PhdAdoClass;
				PhdAdoClass = ado;
				try
				{
					rList = getByCluster(struc);
				}
				finally
				{
					PhdAdoClass = storeAdo;
				}
			}
			return rList;
		}

		/// <summary>
		/// Used by other table objects to read rows from the calling tables' transactions.
		/// </summary>
		/// <param name="ado">Represents a reference to the IPhdAdo object that is servicing the calling object.</param>
		internal phdBaseListCl<MM_TemplateStatVarStruc> readRows(IPhdAdo ado)
		{
		    phdBaseListCl<MM_TemplateStatVarStruc> retList = new phdBaseListCl<MM_TemplateStatVarStruc>();

            lock(lockObj)
            {
                // The reader is owned by the caller's ado and has already been executed there.
                // This method only moves through its rows. The instance's own ado is put back only
                // on the normal path, because there is no finally.
                IPhdAdo storeAdo = PhdAdoClass;
                PhdAdoClass = ado;

                // Each row is read into the shared workStruct before it is added. The lock keeps
                // two readers from overwriting that one struct at the same time.
                while (PhdAdoClass.Read())
                {
                    fillWorkStruct();
                    retList.AddFromRead(workStruct);
                }

                MergeLists(retList);
                PhdAdoClass = storeAdo;
            }

			return retList;
		}

        /// <summary>
        /// Gets MM_TemplateStatVarStruc based on the unqiue cluster of the struc.
        ///  </summary>
        /// <remarks>
        /// Since this method will instantiate a new PhdAdoClass object taking it out of a transaction,
        /// be sure not to use it within a transaction spanning more than one table object.  What this would mean is 
        /// if this method is called from within a different PHD table object's transaction then the called method's
        /// table also being within a transaction that is needed by the called method will loose its transaction and data integrity
        /// will be compromised.  e.g, transmit calling getBy... 
        /// </remarks>
        /// <param name="struc">to add to the where clause.</param>
        /// <param name="orderBy">String that defines the order of the result set.</param>
		public virtual phdBaseListCl<MM_TemplateStatVarStruc> getByCluster(MM_TemplateStatVarStruc struc, string orderBy)
		{
			phdBaseListCl<MM_TemplateStatVarStruc> retList;

		    lock(lockObj)
		    {
			    // As in getByPk with an orderBy, the temporary order lives only for the nested
			    // call and is cleared while the lock is still held.
			    TempOrderBy = orderBy;
			    retList = getByCluster(struc);
			    TempOrderBy = String.Empty;
		    }

			return retList;
		}
        /// <summary>
        /// Returns an MM_TemplateStatVarStruc based on all of the unique cluster values.
        /// </summary>
        /// <param name="inCorpStaticVariableId">Cluster field.</param>
        /// <param name="inModelCashTemplateId">Cluster field.</param>
        /// <param name="inModelDeckId">Cluster field.</param>
        /// <returns>MM_TemplateStatVarStruc</returns>
		public virtual MM_TemplateStatVarStruc primeClusterFields(int inCorpStaticVariableId, int inModelCashTemplateId, int inModelDeckId)
        {
		  return primePkFields(inCorpStaticVariableId, inModelCashTemplateId, inModelDeckId);
        }
		#endregion

        #region FK methods
		/// <summary>
		/// Gets MM_TemplateStatVarStruc based on the FK of the struc.
		///  </summary>
		/// <remarks>
		/// Since this method will instantiate a new PhdAdoClass object taking it out of a transaction,
		/// be sure not to use it within a transaction spanning more than one table object.  What this would mean is 
		/// if this method is called from within a different PHD table object's transaction then the called method's
		/// table also being within a transaction that is needed by the called method will loose its transaction and data integrity
		/// will be compromised.  e.g, transmit calling getBy... 
		/// </remarks>
		/// <param name="struc">to add to the where clause.</param>
		public virtual phdBaseListCl<MM_TemplateStatVarStruc> getByFk(MM_TemplateStatVarStruc struc)
		{
            phdBaseListCl<MM_TemplateStatVarStruc> retList = new phdBaseListCl<MM_TemplateStatVarStruc>();
            lock (lockObj)
            {
                StringBuilder sb = new StringBuilder();
                PhdAdoClass.clearParameters();

                addFkToWhereClause(sb, struc);

                buildFkSelect(sb);

                try
                {
                    BaseExecuteReader(retList);
                    MergeLists(retList);
                }
                catch (PhdDbException e)
                {
                    throw new PhdDbException(e.Message);
                }

                // TempOrderBy is reset here because addFkToWhereClause added to it while building
                // this query. Without the reset, the next read would sort on columns left over
                // from this one.
                TempOrderBy = String.Empty;
            }
			return retList;
		}

		/// <summary>
		/// Gets MM_TemplateStatVarStruc based on the FK of the struc.
		/// </summary>
		/// <remarks>
		/// Since this method will instantiate a new PhdAdoClass object taking it out of a transaction,
		/// be sure not to use it within a transaction spanning more than one table object.  What this would mean is 
		/// if this method is called from within a different PHD table object's transaction then the called method's
		/// table also being within a transaction that is needed by the called method will loose its transaction and data integrity
		/// will be compromised.  e.g, transmit calling getBy... 
		/// </remarks>
		/// <param name="struc">to add to the where clause.</param>
		/// <param name="orderBy">String that defines the order of the result set.</param>
		public virtual phdBaseListCl<MM_TemplateStatVarStruc> getByFk(MM_TemplateStatVarStruc struc, string orderBy)
		{
			phdBaseListCl<MM_TemplateStatVarStruc> retList;

            lock (lockObj)
            {
                TempOrderBy = orderBy;
                retList = getByFk(struc);
                TempOrderBy = String.Empty;
            }

			return retList;
		}
		#endregion

        #region Set methods
		/// <summary>
		/// Sets only the current item (i.e. that matches the PK) in the database based
		/// on the RecordStatus of the MM_TemplateStatVarStruc object's RecordStatus.
		/// </summary>
		/// <remarks>
		/// This method will check to see if an Ado object is already associated and if not,
		/// create its own which will put it out of certain transactions.  Use only where necessary.
		/// </remarks>
		/// <param name="struc"></param>
		/// <returns>The MM_TemplateStatVarStruc resulting from the operation.</returns>
        public override MM_TemplateStatVarStruc setById(MM_TemplateStatVarStruc struc)
		{
		    bool enclosingTransaction = false;
		    bool innerTransaction = false;
            MM_TemplateStatVarStruc retStruc = new MM_TemplateStatVarStruc();

            // A Current record has nothing to write, so it is returned as it is without opening a
            // connection.
            if (struc.Status == RecordStatus.Clean)
                return struc;

            // This method opens a connection only when none is open and then closes it itself. If
            // a connection is already open, the caller owns it and any transaction around it.
            if (PhdAdoClass.State != System.Data.ConnectionState.Open)
            {
                PhdAdoClass.openConnection();
                enclosingTransaction = true;
            }

            try
            {
                switch (struc.Status)
                {
                    // An insert begins no transaction of its own here. Updates and deletes wrap
                    // their single statement in one that is ended in the finally block.
                    case RecordStatus.Insert:
                        retStruc = insertRow(struc);
                        break;
                    case RecordStatus.Change:
                        PhdAdoClass.BeginTransaction();
                        innerTransaction = true;
                        retStruc = updateRow(struc);
                        break;
                    case RecordStatus.Delete:
                        PhdAdoClass.BeginTransaction();
                        innerTransaction = true;
                        deleteRow(struc);
                        break;
                    default:
                        throw new PhdDbException("Invalid value for the RecordStatus field during an update of the Convention table.");
                }
            }
            catch (PhdDbException e)
            {
                throw new PhdDbException(e.Message);
            }
            finally
            {
                // The transaction is ended before the connection is closed. Doing it the other way
                // round would close the connection while the transaction is still active.
                if (innerTransaction)
                    PhdAdoClass.EndTransaction();

                if (enclosingTransaction)
                    PhdAdoClass.closeConnection();
            }

			return retStruc;
		}

		/// <summary>
		/// Sets all items in the database based on the RecordStatus of each item.
		/// </summary>
		/// <remarks>
		/// This method can only be called by itself, it opens and closes its connection
		/// and begins and ens its own transactions.
		/// </remarks>
        public override void setAll()
		{
            bool enclosingTransaction = false;

            lock (lockObj)
            {
                // The connection and transaction are begun only when no connection is open yet.
                // Otherwise the writes join the caller's open connection, and the caller is left
                // to end it.
                if (PhdAdoClass.State != System.Data.ConnectionState.Open)
                {
                    PhdAdoClass.openConnection();
                    PhdAdoClass.BeginTransaction();
                    enclosingTransaction = true;
                }

                try
                {
                    // The steps run in a fixed order: deletes first, then updates, then inserts.
                    // Clearing deleted keys first means an insert that reuses a deleted key does
                    // not collide with the old row.
                    deleteAllFromList();
                    updateAllFromList();
                    insertAllFromList();
                }
                catch (PhdDbException e)
                {
                    // TransactionError is set before the exception is thrown again, so the
                    // EndTransaction in the finally block presumably rolls back instead of
                    // committing.
                    PhdAdoClass.TransactionError = true;
                    throw new PhdDbException(e.Message);
                }
                finally
                {
                    if (enclosingTransaction)
                    {
                        PhdAdoClass.EndTransaction();
                        PhdAdoClass.closeConnection();
                    }
                }
            } // end lock

		}
		#endregion

		#region Build SQL
        private string buildPkWhereClause(MM_TemplateStatVarStruc struc)
        {
            StringBuilder sb = new StringBuilder();

            // Only key fields of zero or more join the where clause, so a field left negative by
            // Clear() is left out and matches any value. If all three are negative the clause is
            // empty and the select returns every row, which is how getAll reads the whole table.
            if (struc.CorpStaticVariableId >= 0)
            {
                addFieldToWhereClause<int>("CorpStaticVariableId", sb, struc.CorpStaticVariableId);
            }
            if (struc.ModelCashTemplateId >= 0)
            {
                addFieldToWhereClause<int>("ModelCashTemplateId", sb, struc.ModelCashTemplateId);
            }
            if (struc.ModelDeckId >= 0)
            {
                addFieldToWhereClause<int>("ModelDeckId", sb, struc.ModelDeckId);
            }
            if (sb.Length > 0)
            {
                return " (" + sb.ToString() + ") ";
            }
            else return string.Empty;
        }
        private string buildClusterWhereClause(MM_TemplateStatVarStruc struc)
        {
          return buildPkWhereClause(struc);
        }
        private void buildFkSelect(StringBuilder sb)
        {
            // A length above one is taken to mean the caller added at least one condition. An
            // empty builder falls back to the unfiltered select with the default order.
            if (sb.Length > 1)
            {
                SqlStr = baseSelect + " where (" + sb.ToString() + ")" + DefaultOrderBy;
            }
            else
            {
                SqlStr = baseSelect + DefaultOrderBy;
            }
        }

		protected virtual void addFkToWhereClause(StringBuilder sb, MM_TemplateStatVarStruc struc)
        {
          // Foreign key fields only filter when they are above zero, which is stricter than the
          // primary key test of zero or more. A struc with no positive foreign key gives an empty
          // clause and the select returns every row.
          if (struc.ModelCashTemplateId > 0)
          {
              addFieldToWhereClause<int>("ModelCashTemplateId", sb, struc.ModelCashTemplateId);
              // Each foreign key column that filters is also appended to TempOrderBy. getByFk
              // clears TempOrderBy after the read so these columns do not carry over to the next
              // query on this instance.
              if (TempOrderBy.Length > 0)
                  TempOrderBy = TempOrderBy.Trim() + ", ModelCashTemplateId";
              else
                  TempOrderBy = "ModelCashTemplateId";
          }
          if (struc.ModelDeckId > 0)
          {
              addFieldToWhereClause<int>("ModelDeckId", sb, struc.ModelDeckId);
              if (TempOrderBy.Length > 0)
                  TempOrderBy = TempOrderBy.Trim() + ", ModelDeckId";
              else
                  TempOrderBy = "ModelDeckId";
          }
        }
        #endregion

		#region Setup
		private void setupSqlStatements()
		{
            // TableId is looked up under the same name as TableName. Changing one without the
            // other would make them disagree.
            TableId = TableIdCl.TableId("MM_TemplateStatVar");
            TableName = "MM_TemplateStatVar";

            baseSelect =    "select CorpStaticVariableId, ModelCashTemplateId, ModelDeckId\r\n"
                        +   "  from Cases.MM_TemplateStatVar";

            DefaultOrderBy = " order by MM_TemplateStatVar.CorpStaticVariableId, MM_TemplateStatVar.ModelCashTemplateId, MM_TemplateStatVar.ModelDeckId";

            PkDefaultOrderBy = " order by CorpStaticVariableId, ModelCashTemplateId, ModelDeckId";

            defaultWhere =  "  where (CorpStaticVariableId = @InCorpStaticVariableId and ModelCashTemplateId = @InModelCashTemplateId and ModelDeckId = @InModelDeckId)";

            // The range uses >= and <= only on CorpStaticVariableId. The other two keys are tested
            // for equality against both their start and end values.
            defaultRange = " where (CorpStaticVariableId >= @StartCorpStaticVariableId and CorpStaticVariableId <= @EndCorpStaticVariableId"
                            +  " and ModelCashTemplateId = @StartModelCashTemplateId and ModelCashTemplateId = @EndModelCashTemplateId"
                            +  " and ModelDeckId = @StartModelDeckId and ModelDeckId = @EndModelDeckId)";

            InsertRowsSql = "insert into Cases.MM_TemplateStatVar(\r\n"
                           + "CorpStaticVariableId, ModelCashTemplateId, ModelDeckId) \r\n"
                           + "select \r\n"
                           + "inTbl.CorpStaticVariableId, inTbl.ModelCashTemplateId, inTbl.ModelDeckId from @InTable as inTbl";

            // The batch update joins on all three keys and sets those same keys, so a row in
            // @inTable only changes rows whose keys already equal its own.
            UpdateRowsSql = "update Cases.MM_TemplateStatVar\r\n"
                            +  " set CorpStaticVariableId = inTbl.CorpStaticVariableId, \r\n"
                            +  "ModelCashTemplateId = inTbl.ModelCashTemplateId, ModelDeckId = inTbl.ModelDeckId\r\n"
                            +  " from Cases.MM_TemplateStatVar\r\n"
                            + " inner join @inTable inTbl on \r\n"
                            + "Cases.MM_TemplateStatVar.CorpStaticVariableId = inTbl.CorpStaticVariableId and  \r\n"
                            + "Cases.MM_TemplateStatVar.ModelCashTemplateId = inTbl.ModelCashTemplateId and  \r\n"
                            + "Cases.MM_TemplateStatVar.ModelDeckId = inTbl.ModelDeckId";

            DeleteRowsSql = "delete Cases.MM_TemplateStatVar\r\n" +
                            " from Cases.MM_TemplateStatVar\r\n" +
                            " inner join @inTable inTbl on \r\n" +
                            "Cases.MM_TemplateStatVar.CorpStaticVariableId = inTbl.CorpStaticVariableId and \r\n" +
                            "Cases.MM_TemplateStatVar.ModelCashTemplateId = inTbl.ModelCashTemplateId and \r\n" +
                            "Cases.MM_TemplateStatVar.ModelDeckId = inTbl.ModelDeckId";
			// The table schema has to be built after TableName is set and before any batch or
			// import call, because those write rows into this schema.
			buildTableSchema(); // This one method creates the table type for the PhdAdo object as it prepares for an import.
		}

		private void insertAllFromList()
		{
            // The rows table is cleared before each batch step, so rows from the delete or update
            // step are not sent again as inserts.
            PhdAdoClass.ClearRows();
			addListToTable(RecordStatus.Insert);
			PhdAdoClass.UpdateRows(TableTypeName, InsertRowsSql);
		}

		private void updateAllFromList()
		{
            PhdAdoClass.ClearRows();
			addListToTable(RecordStatus.Change);
			PhdAdoClass.UpdateRows(TableTypeName, UpdateRowsSql);
		}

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
			for (int i = 0 ; i < workList.Count; i++)
			{
				if (workList[i].Status == stat)
				{
					addRowToTable(workList[i]);
				}
			}
		}

		private void deleteAllFromList()
		{
			// The number of rows deleted must equal the number of entries in the deleted list. Any
			// difference throws, and the deleted list is then left uncleared, so the same deletes
			// can be tried again.
			int delCnt = 0;
            PhdAdoClass.ClearRows();
            delCnt += WorkList.DeletedList.Count;

            for (int k = 0; k < WorkList.DeletedList.Count; k++)
            {
                addDeleteToRowTable(WorkList.DeletedList[k]);
            }

            // The count is compared even when the deleted list is empty. In that case DeleteRows
            // has to return zero for the method to succeed.
            if (PhdAdoClass.DeleteRows(TableTypeName, DeleteRowsSql) != delCnt)
			{
				throw new PhdDbException("Number of rows do not match");
			}

            // The deleted list is cleared only after the database confirms the row count, so the
            // cache and the table stay in step.
            WorkList.DeletedList.Clear();
		}
        #endregion 

		#region Main methods
		/// <summary>
		/// Fills in the attributes of the work structure for the ADO layer to use.
		/// </summary>
		protected override void fillWorkStruct()
		{
			// The column indexes 0, 1 and 2 must match the column order in baseSelect:
			// CorpStaticVariableId, ModelCashTemplateId, ModelDeckId.
			workStruct.CorpStaticVariableId = PhdAdoClass.GetInt32(0);
			workStruct.ModelCashTemplateId = PhdAdoClass.GetInt32(1);
			workStruct.ModelDeckId = PhdAdoClass.GetInt32(2);
		}


		/// <summary>
        /// Inserts a MM_TemplateStatVarStruc item individually.
        /// </summary>
		/// <param name="struc">The MM_TemplateStatVarStruc representing the row being inserted.</param>
		public MM_TemplateStatVarStruc insertRow(MM_TemplateStatVarStruc struc)
		{
            MM_TemplateStatVarStruc retStruc = new MM_TemplateStatVarStruc();

            lock (lockObj)
            {
                retStruc = insertRow(struc, PhdAdoClass);
            }

			return retStruc;
		}

		/// <summary>
        /// Updates a MM_TemplateStatVarStruc item
        /// </summary>
        /// <param name="struc">The MM_TemplateStatVarStruc representing the row being updated.</param>
		public MM_TemplateStatVarStruc updateRow(MM_TemplateStatVarStruc struc)
        {
            MM_TemplateStatVarStruc retStruc = new MM_TemplateStatVarStruc();

            lock (lockObj)
            {
                retStruc = updateRow(struc, PhdAdoClass);
            }
            return retStruc;
        }

		/// <summary>
		/// Deletes a MM_TemplateStatVarStruc item.
        /// </summary>
		/// <param name="struc">The MM_TemplateStatVarStruc representing the row being deleted.</param>
		public void deleteRow(MM_TemplateStatVarStruc struc)
		{
            lock (lockObj)
            {
                deleteRow(struc, PhdAdoClass);
            }
        }

        /// <summary>
        /// Inserts a MM_TemplateStatVarStruc item and allows an existing transaction to be applied.
        /// </summary>
        /// <param name="struc">The MM_TemplateStatVarStruc representing the row being inserted.</param>
        /// <param name="ado">Represents a reference to the IPhdAdo object that is servicing the calling object.</param>
        public MM_TemplateStatVarStruc insertRow(MM_TemplateStatVarStruc struc, IPhdAdo ado)
        {
            MM_TemplateStatVarStruc retStruc = new MM_TemplateStatVarStruc();

            try
            {
                // The insert goes through a stored procedure with the three keys in the same order
                // as baseSelect. The struc returned is a new, empty one, not the one passed in.
                ado.callSp("Ins_MM_TemplateStatVar",
                new object[] { struc.CorpStaticVariableId, struc.ModelCashTemplateId, struc.ModelDeckId });
           	}
            catch (PhdDbException e)
            {
                // TransactionError is set so that the caller's transaction on this ado ends with a
                // rollback instead of a commit.
                ado.TransactionError = true;
                throw new PhdDbException(e.Message);
            }

            return retStruc;
        }

        /// <summary>
        /// Updates a MM_TemplateStatVarStruc item and allows an existing transaction to be applied.
        /// </summary>
        /// <param name="struc">The MM_TemplateStatVarStruc representing the row being updated.</param>
        /// <param name="ado">Represents a reference to the IPhdAdo object that is servicing the calling object.</param>
		public MM_TemplateStatVarStruc updateRow(MM_TemplateStatVarStruc struc, IPhdAdo ado)
        {
		    string sqlCommand = "update Cases.MM_TemplateStatVar" +
                " set corpStaticVariableId = @InCorpStaticVariableId, modelCashTemplateId = @InModelCashTemplateId, modelDeckId = @InModelDeckId\r\n" +
                " where(corpStaticVariableId = @InCorpStaticVariableId and " +
                "modelCashTemplateId = @InModelCashTemplateId and modelDeckId = @InModelDeckId)";

            MM_TemplateStatVarStruc retStruc = new MM_TemplateStatVarStruc();
            try
            {
                ado.clearParameters();

                ado.AddInputParameter<int>("IncorpStaticVariableId", struc.CorpStaticVariableId);
                ado.AddInputParameter<int>("InmodelCashTemplateId", struc.ModelCashTemplateId);
                ado.AddInputParameter<int>("InmodelDeckId", struc.ModelDeckId);
                // Zero rows affected is treated as a failure. It flags the transaction and throws,
                // so the cache is changed only after a row really changed.
                if (ado.ExecuteNonQuery(sqlCommand) <= 0)
                {
                    ado.TransactionError = true;
                    throw new PhdDbException("No rows updated");
                }

                retStruc = struc;
                retStruc.Status = RecordStatus.Clean;
                // The cached entry for this key is replaced with the copy whose status is Current,
                // so a later setAll does not write it again.
                workList[struc] = retStruc;
            }
            catch (PhdDbException e)
            {
                ado.TransactionError = true;
                throw new PhdDbException(e.Message);
            }

            return retStruc;
        }

        /// <summary>
        /// Deletes a MM_TemplateStatVarStruc item and allows an existing transaction to be applied.
        /// </summary>
        /// <param name="struc">The MM_TemplateStatVarStruc representing the row being deleted.</param>
        /// <param name="ado">Represents a reference to the IPhdAdo object that is servicing the calling object.</param>
        private void deleteRow(MM_TemplateStatVarStruc struc, IPhdAdo ado)
        {
            string sqlCommand = "delete from Cases.MM_TemplateStatVar\r\n" +
             " where(corpStaticVariableId = @InCorpStaticVariableId" +
             " and modelCashTemplateId = @InModelCashTemplateId and modelDeckId = @InModelDeckId)";

            try
            {
                ado.clearParameters();

                ado.AddInputParameter<int>("InCorpStaticVariableId", struc.CorpStaticVariableId);
                ado.AddInputParameter<int>("InModelCashTemplateId", struc.ModelCashTemplateId);
                ado.AddInputParameter<int>("InModelDeckId", struc.ModelDeckId);
                // When no row matches the key, the delete throws and the struc stays in the work
                // list.
                if (ado.ExecuteNonQuery(sqlCommand) <= 0)
                {
                    ado.TransactionError = true;
                    throw new PhdDbException("No rows deleted");
                }

                // The struc leaves the cache only after the database confirms the delete.
                WorkList.Remove(struc);
            }
            catch (PhdDbException e)
            {
                ado.TransactionError = true;
                throw new PhdDbException(e.Message);
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Fires events to update local caches to match the changed list.
        /// </summary>
        /// <param name="data">the MM_TemplateStatVarStruc that changed</param>
        protected override void ListAddEventHandler(object sender, MM_TemplateStatVarStruc data)
        {
            // The next inserted id is copied onto the added record before the event fires, so
            // listeners can see it.
            data.NextInsertedId = workList.NextInsertedId;

            PhdDbEventArgs<MM_TemplateStatVarStruc> args = new PhdDbEventArgs<MM_TemplateStatVarStruc>(
                data, "MM_TemplateStatVarList");
            evMgr.Fire<MM_TemplateStatVarEvEnum, PhdDbEventArgs<MM_TemplateStatVarStruc>>
                (
                    MM_TemplateStatVarEvEnum.MM_TemplateStatVarListChanged,
                    this,
                    args
                );
            // note we're setting Dirty instead of calling markDirty so as to bypass the "send a Globals Modified event"
            // behavior.
            workList.ListDirty = true;
        }
        protected override void ListChangeEventHandler(object sender, MM_TemplateStatVarStruc data)
        {
            PhdDbEventArgs<MM_TemplateStatVarStruc> args = new PhdDbEventArgs<MM_TemplateStatVarStruc>(
                data, "MM_TemplateStatVarList");

            evMgr.Fire<MM_TemplateStatVarEvEnum, PhdDbEventArgs<MM_TemplateStatVarStruc>>
                (
                    MM_TemplateStatVarEvEnum.MM_TemplateStatVarListChanged,
                    this,
                    args
                );
            // A change that marks a record as Deleted moves it to the deleted list. That list is
            // what deleteAllFromList later sends to the database.
            if (data.Status == RecordStatus.Delete)
                WorkList.saveToDeleted(data);
            // note we're setting Dirty instead of calling markDirty so as to bypass the "send a Globals Modified event"
            // behavior.
            workList.ListDirty = true;
        }
        protected override void ListDeleteEventHandler(object sender, MM_TemplateStatVarStruc data)
        {
            PhdDbEventArgs<MM_TemplateStatVarStruc> args = new PhdDbEventArgs<MM_TemplateStatVarStruc>(
                data, "MM_TemplateStatVarList");

            evMgr.Fire<MM_TemplateStatVarEvEnum, PhdDbEventArgs<MM_TemplateStatVarStruc>>
                (
                    MM_TemplateStatVarEvEnum.MM_TemplateStatVarListDeleted,
                    this,
                    args
                );
            // note we're setting Dirty instead of calling markDirty so as to bypass the "send a Globals Modified event"
            // behavior.
            workList.ListDirty = true;
        }

        #endregion

        #region Util methods

        protected void addDeleteToRowTable(MM_TemplateStatVarStruc struc)
        {
          // The values must follow the column order declared in buildTableSchema, because they are
          // written to the table type by position.
          addRowToTable(new object[] {struc.CorpStaticVariableId, struc.ModelCashTemplateId, struc.ModelDeckId});
        }

        protected void addInsertRowToTable(MM_TemplateStatVarStruc struc, int autoColNumber)
        {
          addRowToTable(new object[] { struc.CorpStaticVariableId, struc.ModelCashTemplateId, struc.ModelDeckId}, autoColNumber);
        }

        protected void addRowToTable(MM_TemplateStatVarStruc struc)
        {
          addRowToTable(new object[] {struc.CorpStaticVariableId, struc.ModelCashTemplateId, struc.ModelDeckId});
        }

        protected void buildTableSchema()
        {
            // Columns are declared in the same order that addRowToTable supplies the values.
            createDataTable("MM_TemplateStatVar");
            buildTableSchema("CorpStaticVariableId", "int");
            buildTableSchema("ModelCashTemplateId", "int");
            buildTableSchema("ModelDeckId", "int");
        }
		#endregion

        #region Import methods
        /// <summary>
        /// Method that will work with the PhdAdo object to import all of the rows in the Table(s) member.
        /// </summary>
        public void ImportData()
        {
            try
            {
                // The import always opens its own connection and always closes it in the finally
                // block. It should not be called while a transaction on this ado is open.
                PhdAdoClass.openConnection();
                PhdAdoClass.ImportTable(TableName, "dbo.import_MM_TemplateStatVar");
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
        #endregion

    }
}
