using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Read CorpIdCodeEntry data
    /// </summary>
    public class CorpIdCodeEntryClass : phdSqlBaseTable<CorpIdCodeEntryStruc>
    {
        #region Declarations

        /// <summary>
        /// Singleton instance of the class. 
        /// </summary>
        /// <remarks>
        /// Each process that references PHD Library gets one instance of this class.
        /// 
        /// There are two ways to instantiate this class, from within the suite
        /// by accessing CorpIdCodeEntryClassInstance, or from outside the suite by
        /// using the PRIVARA.PhdSql.CreateDal.CreateDal.CreateCorpIdCodeEntryClassInstance method.
        /// If created from outside the suite (for use by trusted accessories), the suite 
        /// related functions are not functional.
        /// </remarks>
        private static readonly CorpIdCodeEntryClass instance = new CorpIdCodeEntryClass();

        /// <summary>
        /// Lock object to implement thread safe.
        /// </summary>
        private Object lockObj;

        /// <summary>
        /// gets an instance of this class.
        /// </summary>
        public static CorpIdCodeEntryClass CorpIdCodeEntryClassInstance
        {
            get { return instance; }
        }

        /// <summary>
        /// gets a new instance of this class.
        /// </summary>
        /// <remarks>
        /// This method is used when multiple concurrent access to the database is needed.
        /// In other words, replication or making a system snapshot.
        /// </remarks>
        /// <param name="dalLabel">The specific data source (defined in the connections tables) for this instance.</param>
        /// <returns>A new instance of CorpIdCodeEntryClass.</returns>
        public static CorpIdCodeEntryClass CorpIdCodeEntryClassNewInstance(string dalLabel)
        {
            // Each new instance has its own lock and data source, so it can run alongside the
            // singleton.
            return new CorpIdCodeEntryClass(dalLabel);
        }

        /// <summary>
        /// gets the next to be inserted id
        /// </summary>
        public int NextInsertedId
        {
            get { return WorkList.NextInsertedId;}
        }

        #endregion

        #region Constructors

        internal CorpIdCodeEntryClass()
        {
            setupSqlStatements(); 
            lockObj = new Object();
        }

        internal CorpIdCodeEntryClass(string dalLabel)
            : base(dalLabel)
        {
            setupSqlStatements(); 
            lockObj = new Object();
        }

        #endregion

        #region Get Methods

        /// <summary>
        /// Get all records from the CorpIdCodeEntry table.
        /// </summary>
        /// <returns>A workCorpIdCodeEntryList object containing the all records from the CorpIdCodeEntry table.</returns>
        public override phdBaseListCl<CorpIdCodeEntryStruc> getAll()
        {
            // getByPk reads every row only when the id is below zero, because buildPkWhereClause
            // filters on any id of 0 or more. Clear() must leave the id there for this to return
            // the whole table.
            CorpIdCodeEntryStruc inStruc = new CorpIdCodeEntryStruc();
            inStruc.Clear();
            return getByPk(inStruc);
        }
        
        /// <summary>
        /// Gets records from the CorpIdCodeEntry file by the primary key with the caller
        /// supplying the struct.
        /// </summary>
        /// <param name="struc">One or more fields in this struct are used to 
        /// supply the where caluse. Call the method clear() on the struc before assigning
        /// any values.</param>
        /// <returns>A work list containing the queried records.</returns> 
        public virtual phdBaseListCl<CorpIdCodeEntryStruc> getById(CorpIdCodeEntryStruc struc)
        {
            return getByPk(struc);
        }

        /// <summary>
        /// Gets records from the CorpIdCodeEntry file by the primary key with the caller
        /// supplying the struct.
        /// </summary>
        /// <param name="struc">One or more fields in this struct are used to 
        /// supply the where caluse. Call the method clear() on the struc before assigning
        /// any values.</param>
        /// <returns>A work list containing the queried records.</returns> 
        public override phdBaseListCl<CorpIdCodeEntryStruc> getByPk(
            CorpIdCodeEntryStruc struc)
        {
            phdBaseListCl<CorpIdCodeEntryStruc> primeList = new phdBaseListCl<CorpIdCodeEntryStruc>();
            // The lock is per instance, so the singleton and each instance from
            // CorpIdCodeEntryClassNewInstance do not block one another. Parameters are cleared
            // before the where clause is built so that values from a previous command are not
            // carried into this one.
            lock (lockObj)
            {

                PhdAdoClass.clearParameters();

                buildPkSelectStatement(buildPkWhereClause(struc));
                
                try
                {
                    BaseExecuteReader(primeList);
                    
                    // Results come back in a fresh list and are also merged into the shared work
                    // list.
                    MergeLists(primeList);
                }
                catch (PhdDbException e)
                {
                    throw new PhdDbException(e.Message);
                }
            }
            return primeList;
        }

        /// <summary>
        /// Gets records from the CorpIdCodeEntry file by the primary key with the caller
        /// supplying the struct and the order by clause.
        /// </summary>
        /// <param name="struc">One or more fields in this struc are used to 
        /// supply the where caluse. Call clear() on the struc before assigning
        /// any values.</param>
        /// <param name="orderBy">The order by clause. This must start with order by.</param>
        /// <returns>A work list containing the queried records.</returns> 
        public virtual phdBaseListCl<CorpIdCodeEntryStruc> getByPk(CorpIdCodeEntryStruc struc, string orderBy)
        {
            phdBaseListCl<CorpIdCodeEntryStruc> primeList;
            lock (lockObj)
            {
                // The lock is held across setting the order, the read and the reset, so no other
                // thread's query picks up this order clause. The nested lock in getByPk re-enters
                // because Monitor locks are reentrant.
                TempOrderBy = orderBy;
 
                primeList = getByPk(struc);

                TempOrderBy = string.Empty;
            }
            return primeList;
        }

        /// <summary>
        /// Prime the primary key fields then supply that structure to getByPk
        /// </summary>
        /// <param name="inCorpIdCodeEntryId">Part of primary key</param>
        /// <returns>CorpIdCodeEntry structure with the primary key fields set</returns>
        public virtual CorpIdCodeEntryStruc primePkFields(int inCorpIdCodeEntryId)
        {
            CorpIdCodeEntryStruc returnStruc = new CorpIdCodeEntryStruc();
            returnStruc.Clear();

            returnStruc.CorpIdCodeEntryId = inCorpIdCodeEntryId;
            return returnStruc;
        }

        /// <summary>
        /// Gets records from the CorpIdCodeEntry file by the cluster with the caller
        /// supplying the struct.
        /// </summary>
        /// <param name="struc">One or more fields in this struc are used to 
        /// supply the where caluse. Call clear() on the struc before assigning
        /// any values.</param>
        /// <returns>A work list containing the queried records.</returns> 
        public override phdBaseListCl<CorpIdCodeEntryStruc> getByCluster(
            CorpIdCodeEntryStruc struc)
        {
            phdBaseListCl<CorpIdCodeEntryStruc> primeList = new phdBaseListCl<CorpIdCodeEntryStruc>();
            lock (lockObj)
            {

                PhdAdoClass.clearParameters();

                buildClusterSelectStatement(buildClusterWhereClause(struc));
                
                try
                {
                    BaseExecuteReader(primeList);
                    
                    MergeLists(primeList);
                }
                catch (PhdDbException e)
                {
                    throw new PhdDbException(e.Message);
                }
            }
            return primeList;
        }

        /// <summary>
        /// Gets records from the CorpIdCodeEntry file by the cluster with the caller
        /// supplying the struct and a separate ado class.
        /// </summary>
        /// <param name="ado">The caller supplied ado class.</param>
        /// <param name="struc">One or more fields in this struc are used to 
        /// supply the where caluse. Call clear() on the struc before assigning
        /// any values.</param>
        /// <returns>A work list containing the queried records.</returns> 
        internal virtual phdBaseListCl<CorpIdCodeEntryStruc> getByCluster(IPhdAdo ado, CorpIdCodeEntryStruc struc)
        {
            phdBaseListCl<CorpIdCodeEntryStruc> primeList;
            lock (lockObj)
            {
                IPhdAdo savedAdo = PhdAdoClass;
                // The caller's ado is swapped in so the query runs on its connection, and then the
                // instance's own ado is put back.
                PhdAdoClass = ado;

                try
                {
                    primeList = getByCluster(struc);
                }
                finally
                {
                    PhdAdoClass = savedAdo;
                }
            }

            return primeList;
        }

        /// <summary>
        /// Read the result set.
        /// </summary>
        /// <param name="ado">The ado class to use to read the result.</param>
        /// <returns>A work list containing the queried records.</returns>
        internal phdBaseListCl<CorpIdCodeEntryStruc> readRows(IPhdAdo ado)
        {
            phdBaseListCl<CorpIdCodeEntryStruc> primeList = new phdBaseListCl<CorpIdCodeEntryStruc>();
            lock (lockObj)
            { 
                // Expects ado to hold an open result set whose columns follow baseSelect. Rows are
                // read in order and then merged into the shared list, the same as after a query.
                IPhdAdo savedAdo = PhdAdoClass;
                PhdAdoClass = ado;
  
                while (PhdAdoClass.Read())
                {
                    fillWorkStruct();

                    primeList.AddFromRead(workStruct);
                }

                MergeLists(primeList);

                PhdAdoClass = savedAdo;
            }
            return primeList;
        }

        /// <summary>
        /// Gets records from the CorpIdCodeEntry file by the cluster with the caller
        /// supplying the struct and with the order by clause.
        /// </summary>
        /// <param name="struc">One or more fields in this struc are used to 
        /// supply the where caluse. Call clear() on the struc before assigning
        /// any values.</param>
        /// <param name="orderBy">The order by clause. This must start with order by.</param>
        /// <returns>A work list containing the queried records.</returns> 
        public virtual phdBaseListCl<CorpIdCodeEntryStruc> getByCluster(CorpIdCodeEntryStruc struc, string orderBy)
        {
            phdBaseListCl<CorpIdCodeEntryStruc> primeList;
            lock (lockObj)
            {
                TempOrderBy = orderBy;
 
                primeList = getByCluster(struc);

                TempOrderBy = string.Empty;
            }
            return primeList;
        }

        /// <summary>
        /// Prime the cluster fields then supply that structure to getByCluster
        /// </summary>
        /// <param name="inCorpIdCodeId">Part of cluster</param>
        /// <returns>CorpIdCodeEntry structure with the clustered fields set</returns>
        public virtual CorpIdCodeEntryStruc primeClusterFields(int inCorpIdCodeId)
        {
            CorpIdCodeEntryStruc returnStruc = new CorpIdCodeEntryStruc();
            returnStruc.Clear();

            returnStruc.CorpIdCodeId = inCorpIdCodeId;
            return returnStruc;
        }

        /// <summary>
        /// Gets records from the CorpIdCodeEntry file by the foreign key with
        /// the caller supplying the struct.
        /// </summary>
        /// <param name="struc">One or more fields in this struc are used to 
        /// supply the where caluse. Call clear() on the struc before assigning
        /// any values.</param>
        /// <returns>A work list containing the queried records.</returns>
        public virtual phdBaseListCl<CorpIdCodeEntryStruc> getByFk(CorpIdCodeEntryStruc struc)
        {
            phdBaseListCl<CorpIdCodeEntryStruc> primeList = new phdBaseListCl<CorpIdCodeEntryStruc>();
            lock (lockObj)
            {
                StringBuilder sb = new StringBuilder();

                PhdAdoClass.clearParameters();

                addFkToWhereClause(sb, struc);

                buildFkSelect(sb);

                try
                {
                    BaseExecuteReader(primeList);
                    
                    MergeLists(primeList);
                }
                catch (PhdDbException e)
                {
                    throw new PhdDbException(e.Message);
                }
 
                // addFkToWhereClause appends CorpIdCodeId to TempOrderBy, so it is cleared after
                // the read to keep that column out of later queries.
                TempOrderBy = string.Empty; 
            }
            return primeList;
        }

        /// <summary>
        /// Gets records from the CorpIdCodeEntry file by the foreign key with
        /// the caller supplying the struct and an orderby clause.
        /// </summary>
        /// <param name="struc">One or more fields in this struc are used to 
        /// supply the where caluse. Call clear() on the struc before assigning
        /// any values.</param>
        /// <param name="orderBy">The order by clause. This must start with order by.</param>
        /// <returns>A work list containing the queried records.</returns>
        public virtual phdBaseListCl<CorpIdCodeEntryStruc> getByFk(
            CorpIdCodeEntryStruc struc, string orderBy)
        {
            phdBaseListCl<CorpIdCodeEntryStruc> primeList;
            lock (lockObj)
            {
                TempOrderBy = orderBy;
 
                primeList = getByFk(struc);

                TempOrderBy = string.Empty;
            }
            return primeList;
        }
        #endregion

        #region Set methods

        /// <summary>
        /// Sets a single instance of the CorpIdCodeEntry table.
        /// Based on the recordStatus value a record is inserted, 
        /// updated or deleted.
        /// </summary>
        /// <returns>When a record is inserted or updated this contains the resulting
        /// record. When deleted an empty record is returned.</returns>
        public override CorpIdCodeEntryStruc setById(CorpIdCodeEntryStruc struc)
        { 
            bool savedConnection = false;
            bool savedTransaction = false;
 
            CorpIdCodeEntryStruc returnStruc = new CorpIdCodeEntryStruc();

            // UNDEFINED means nothing is pending, so the struct is returned as given and the
            // database is not touched.
            if (struc.Status == Common.RecordStatus.Clean)
                return struc;
 
            // Only a connection opened here is closed in the finally block. A connection the
            // caller already opened is left open.
            if (PhdAdoClass.State != System.Data.ConnectionState.Open)
            {
                PhdAdoClass.openConnection();
                savedConnection = true;
            }

            try
            {
                switch (struc.Status)
                {
                    // Inserts run without a transaction of their own. Updates and deletes begin
                    // one, which the finally block ends. The failing helper sets TransactionError
                    // before throwing, so EndTransaction runs after the flag is set.
                    case Common.RecordStatus.Insert:
                    {
                        returnStruc = insertRow(struc);
                        break;
                    }
                    case Common.RecordStatus.Change:
                    {
                        PhdAdoClass.BeginTransaction();
                        savedTransaction = true;
 
                        returnStruc = updateRow(struc);
                        break;
                    }
                    case Common.RecordStatus.Delete:
                    {
                        PhdAdoClass.BeginTransaction();
                        savedTransaction = true;


                        deleteRow(struc);
                        break;
                    }
                    default:
                        {
                            throw new PhdDbException("Invalid value for the RecordStatus field during " +
                                "an update of the Convention table.");
                        }
                }
            }
            catch (PhdDbException e)
            {
                throw new PhdDbException(e.Message);
            }
            finally
            {
                if (savedTransaction)
                    PhdAdoClass.EndTransaction();

                if (savedConnection)
                    PhdAdoClass.closeConnection();
            }
            return returnStruc;
        }

        /// <summary>
        /// Sets all records based on the list state. Any DELETED record is 
        /// deleted, UPDATED records are updated, INSERTED records are inserted.
        /// </summary>
        public override void setAll()
        { 
            bool savedConnection = false;

            lock (lockObj)
            {
                if (PhdAdoClass.State != System.Data.ConnectionState.Open)
                {
                    PhdAdoClass.openConnection();
                    PhdAdoClass.BeginTransaction();

                    savedConnection = true;
                }
 
                try
                {
                    // Deletes run before updates, and updates before inserts. Each batch reloads
                    // the shared row table through ClearRows. When this method opened the
                    // connection, all three batches share the one transaction it began. When the
                    // connection was already open, no transaction is begun here and the caller's
                    // setup governs.
                    deleteAllFromList();

                    updateAllFromList();

                    insertAllFromList();
                }
                catch (PhdDbException e)
                {
                    // The transaction is flagged before rethrowing so that EndTransaction in the
                    // finally block runs with the failure recorded.
                    PhdAdoClass.TransactionError = true;
                    throw new PhdDbException(e.Message);
                }
                finally
                {
                    if (savedConnection)
                    {
                        PhdAdoClass.EndTransaction();
                        PhdAdoClass.closeConnection();
                    }
                }
            }
        }
        #endregion

        #region Build Where Clause

        /// <summary>
        /// Builds a where clause based on the caller supplying the struct and the 
        /// primary key. 
        /// </summary>
        /// <param name="struc">Structure containing data to build the where clause from.</param>
        private string buildPkWhereClause(CorpIdCodeEntryStruc struc)
        {
            StringBuilder sb = new StringBuilder();

            // Zero is a valid id filter here. The cluster and foreign key builders differ: they
            // skip CorpIdCodeId when it is 0. A negative id adds no condition, so the select
            // covers the whole table.
            if (struc.CorpIdCodeEntryId >= 0)
            {
                addFieldToWhereClause("CorpIdCodeEntryId", sb, struc.CorpIdCodeEntryId);
            }

            if (sb.Length > 0)
                return " (" + sb.ToString() + ") ";
            else
                return string.Empty;
        }

        /// <summary>
        /// Builds a where clause based on the caller supplying the struct and the 
        /// cluster columns. 
        /// </summary>
        /// <param name="struc">Structure containing data to build the where clause from.</param>
        private string buildClusterWhereClause(CorpIdCodeEntryStruc struc)
        {
            StringBuilder sb = new StringBuilder();

            if (struc.CorpIdCodeId > 0)
            {
                addFieldToWhereClause("CorpIdCodeId", sb, struc.CorpIdCodeId);
            }

            if (sb.Length > 0)
                return " (" + sb.ToString() + ") ";
            else
                return string.Empty;
        }

        /// <summary>
        /// Build foreign key select statment based on the stringbuilder having at
        /// least one fk.
        /// </summary>
        /// <param name="sb">Stringbuilder containing the where clause.</param>
        private void buildFkSelect(StringBuilder sb)
        {
            // Any condition added by addFkToWhereClause is longer than one character. An empty
            // builder means no foreign key was set, and every row is selected in DefaultOrderBy
            // order.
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
        /// Add parent columns will contain fk fields.
        /// </summary>
        /// <param name="sb">Stringbuilder containing the where clause.</param>
        /// <param name="struc">CorpIdCodeEntry record</param>
        protected virtual void addFkToWhereClause(
            StringBuilder sb, CorpIdCodeEntryStruc struc)
        { 
            if (struc.CorpIdCodeId > 0)
            {
                addFieldToWhereClause("CorpIdCodeId", sb, struc.CorpIdCodeId);
                // A caller order of "order by IdCodeValue " becomes "order by IdCodeValue,
                // CorpIdCodeId". With no caller order it becomes just "CorpIdCodeId".
                if (TempOrderBy.Length > 0)
                    TempOrderBy = TempOrderBy.Trim() + ", CorpIdCodeId";
                else
                    TempOrderBy = "CorpIdCodeId";
            }
        }
        #endregion

        #region Sql And Table setup

        /// <summary>
        /// Sets up all the sql statements for this class.
        /// </summary>
        /// Members that are set:
        /// baseSelect
        /// DefaultOrderBy
        /// PkDefaultOrderBy
        /// defaultWhere
        /// defaultRange
        /// InsertRowsSql
        /// UpdateRowsSql
        /// DeleteRowsSql
        ///   
        /// The where clause is not complete this must be generated from using buildPkSelectStatement.
        private void setupSqlStatements()
        {
            TableId = TableIdCl.TableId("CorpIdCodeEntry");
 
            TableName = "CorpIdCodeEntry";
            baseSelect = "select CorpIdCodeEntryId, CorpIdCodeId, IdCodeValue\r\n" +
                "  from Corp.IdCodeEntry";
            DefaultOrderBy = " order by CorpIdCodeId";
            PkDefaultOrderBy = " order by CorpIdCodeEntryId";
            
            defaultWhere = "  where (CorpIdCodeEntryId = @InCorpIdCodeEntryId)";
            // Both ends are inclusive: a start of 10 and an end of 20 covers ids 10 through 20.
            defaultRange = " where (CorpIdCodeEntryId >= @StartCorpIdCodeEntryId and " +
            "CorpIdCodeEntryId <= @EndCorpIdCodeEntryId)";
 
            // The insert omits CorpIdCodeEntryId so the server assigns it. The update and delete
            // statements match rows on that id through the join with the passed table.
            InsertRowsSql = "insert into Corp.IdCodeEntry(CorpIdCodeId, IdCodeValue) " + 
"\r\n" +
"select inTbl.CorpIdCodeId, inTbl.IdCodeValue from @InTable as inTbl";
 
            UpdateRowsSql = "update Corp.IdCodeEntry\r\n" + 
" set CorpIdCodeId = inTbl.CorpIdCodeId, IdCodeValue = " +
"inTbl.IdCodeValue\r\n" +
" from Corp.IdCodeEntry\r\n" +
" inner join @inTable inTbl on \r\n" +
"Corp.IdCodeEntry.CorpIdCodeEntryId = inTbl.CorpIdCodeEntryId";
 
            DeleteRowsSql = "delete Corp.IdCodeEntry\r\n" +
 " from Corp.IdCodeEntry\r\n" +
 " inner join @inTable inTbl on \r\n" +
"Corp.IdCodeEntry.CorpIdCodeEntryId = inTbl.CorpIdCodeEntryId";
 
            // The schema columns, in the order id, CorpIdCodeId, IdCodeValue, must match the
            // object arrays built by addInsertRowToTable and addRowToTable.
            buildTableSchema();
        }

        /// <summary>
        /// Inserts all INSERTED records in the list into table.
        /// </summary>
        private void insertAllFromList()
        {
            PhdAdoClass.ClearRows();

            // Column 0 is CorpIdCodeEntryId, passed as the auto-increment column. InsertRowsSql
            // leaves it out, so the server assigns the new ids.
            addListToTable(Common.RecordStatus.Insert, 0);

            PhdAdoClass.UpdateRows(TableTypeName, InsertRowsSql);
         }

        /// <summary>
        /// Updates all UPDATED records int he list intp a table.
        /// </summary>
        private void updateAllFromList()
        {
            // Updated rows go in with their existing ids, which UpdateRowsSql joins on.
            PhdAdoClass.ClearRows();


            addListToTable(Common.RecordStatus.Change);

            PhdAdoClass.UpdateRows(TableTypeName, UpdateRowsSql);
         }

        /// <summary>
        /// Adds records to table.
        /// </summary>
        /// <param name="stat">Type of record to add to table</param>
        /// <param name="autoColNumber">Column number of auto-increment column.</param>
        private void addListToTable(Common.RecordStatus stat, int autoColNumber)
        {
            for (int i = 0; i < workList.Count; i++)
            {
                if (workList[i].Status == stat)
                    addInsertRowToTable(workList[i], autoColNumber);
            }
        }

        /// <summary>
        /// Adds Inserted or Updated records to the both tables.
        /// </summary>
        /// <param name="stat">Type of record to add to tables</param>
        private void addListToTable(Common.RecordStatus stat)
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
        /// Deletes all DELETED records in the list.
        /// </summary>
        private void deleteAllFromList()
        {
            int startCount = 0;

            PhdAdoClass.ClearRows();


            // Add from list
            startCount += WorkList.DeletedList.Count;
            // ListChangeEventHandler fills DeletedList when an entry's status turns DELETED. Rows
            // are matched on CorpIdCodeEntryId alone, which is the only value addDeleteToRowTable
            // puts in the table.
            for (int i = 0; i < WorkList.DeletedList.Count; i++)
                addDeleteToRowTable(WorkList.DeletedList[i]);

            // The database must report exactly as many deleted rows as were queued. With 3 queued
            // and only 2 removed, the mismatch throws before DeletedList is cleared, so all 3 stay
            // queued for the next attempt. An empty DeletedList gives a startCount of 0.
            if (PhdAdoClass.DeleteRows(TableTypeName, DeleteRowsSql) != startCount)
            {
                throw new PhdDbException("Number of rows do not match");
            }

            WorkList.DeletedList.Clear();
        }

        /// <summary>
        /// Fill work structure from the ado class.
        /// </summary>
        protected override void fillWorkStruct()
        {
            // Ordinals 0 to 2 follow the column order of baseSelect, so reorder both together.
            // Blanks are trimmed, so a stored "AB  " is read as "AB".
            workStruct.CorpIdCodeEntryId = PhdAdoClass.GetInt32(0);
            workStruct.CorpIdCodeId = PhdAdoClass.GetInt32(1);
            workStruct.IdCodeValue = PhdAdoClass.GetString(2).Trim();
        }

        #endregion
		
		#region Insert/Update/Delete Methods

        /// <summary>
        /// Insert a CorpIdCodeEntry row
        /// </summary>
        /// <param name="struc">The CorpIdCodeEntry record to insert.</param>
        /// <returns>Inserted CorpIdCodeEntry struct.</returns>
        public CorpIdCodeEntryStruc insertRow(CorpIdCodeEntryStruc struc)
        {
            CorpIdCodeEntryStruc returnStruc = new CorpIdCodeEntryStruc();
            lock (lockObj)
            {
                returnStruc = insertRow(struc, PhdAdoClass);
            }
            return returnStruc;
        }
		
        /// <summary>
        /// Updates a CorpIdCodeEntry row.
        /// </summary>
        /// <param name="struc">CorpIdCodeEntry structure containing data used to update a row in the CorpIdCodeEntry table.</param>
        /// <returns>CorpIdCodeEntry structure after the update.</returns>
        public CorpIdCodeEntryStruc updateRow(CorpIdCodeEntryStruc struc)
        {
            CorpIdCodeEntryStruc returnStruc = new CorpIdCodeEntryStruc();
            lock (lockObj)
            {
                returnStruc = updateRow(struc, PhdAdoClass);
            }
            return returnStruc;
        }

        /// <summary>
        /// Deletes a CorpIdCodeEntry row.
        /// </summary>
        /// <param name="struc">CorpIdCodeEntry structure containing data used to delete a row in the CorpIdCodeEntry table.</param>
        public void deleteRow(CorpIdCodeEntryStruc struc)
        {
            lock (lockObj)
            {
                deleteRow(struc, PhdAdoClass);
            }
        }
		
 		#endregion

        #region Insert, Update, Delete methods with caller supplied ado class

        /// <summary>
        /// Insert a CorpIdCodeEntry row. This method is usually used for anonymous transactions.
        /// </summary>
        /// <param name="struc">The CorpIdCodeEntry struc.</param>
        /// <param name="ado">The ado class to use for the insert (anonymous transaction).</param>
        /// <returns>Inserted CorpIdCodeEntry struc</returns> 
        public CorpIdCodeEntryStruc insertRow(CorpIdCodeEntryStruc struc, IPhdAdo ado)
        {
            string sql = "insert into Corp.IdCodeEntry(corpIdCodeId, idCodeValue) \r\n" +
        "        values(@IncorpIdCodeId, @InidCodeValue); \r\n" +
        "        set @retv = scope_identity(); ";

            int autoIncValue = 0;
            CorpIdCodeEntryStruc returnStruc = new CorpIdCodeEntryStruc();

            ado.clearParameters();

            ado.AddInputParameter<int>("InCorpIdCodeId", struc.CorpIdCodeId);
            ado.AddInputParameter<string>("InIdCodeValue", struc.IdCodeValue);
            ado.AddOutputParameter<int>("retv");

            try
            {
                // Return auto increment value from the ado class
                autoIncValue = ado.ExecuteNonQueryOut(sql, System.Data.CommandType.Text, 2);

                // scope_identity gives the id generated in this statement's scope. A value of 0 or
                // less is treated as a failed insert. On success the struct gets the new id and
                // its status becomes UNDEFINED, so a later setById skips it. LastAutoInc records
                // the id.
                if (autoIncValue > 0)
                {
                    returnStruc = struc;
                    returnStruc.NextInsertedId = 0;
                    returnStruc.Status = PRIVARA.Common.RecordStatus.Clean;
                    returnStruc.CorpIdCodeEntryId = autoIncValue;
                    LastAutoInc = autoIncValue;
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
            return returnStruc;
        }

        /// <summary>
        /// Update a CorpIdCodeEntry row. This method is usually used for anonymous transactions.
        /// </summary>
        /// <param name="struc">The CorpIdCodeEntry struc.</param>
        /// <param name="ado">The ado class to use to update the row (anonymous transaction).</param>
        /// <returns>Updated CorpIdCodeEntry struc</returns>
        public CorpIdCodeEntryStruc updateRow(CorpIdCodeEntryStruc struc, IPhdAdo ado)
        {
            string sql = "update Corp.IdCodeEntry set corpIdCodeId = @InCorpIdCodeId, \r\n" +
"idCodeValue = @InIdCodeValue\r\n" +
" where(corpIdCodeEntryId = @InCorpIdCodeEntryId)";

            CorpIdCodeEntryStruc returnStruc = new CorpIdCodeEntryStruc();

            try
            {
                ado.clearParameters();

                ado.AddInputParameter<int>("InCorpIdCodeId", struc.CorpIdCodeId);
                ado.AddInputParameter<string>("InIdCodeValue", struc.IdCodeValue);
                ado.AddInputParameter<int>("IncorpIdCodeEntryId", struc.CorpIdCodeEntryId);

                // A row count of 0 means no row has the given CorpIdCodeEntryId, and that is
                // reported as an error rather than ignored.
                if (ado.ExecuteNonQuery(sql) <= 0)
                {
                    ado.TransactionError = true;
                    throw new PhdDbException("No rows updated");
                }

                returnStruc = struc;
                returnStruc.Status = PRIVARA.Common.RecordStatus.Clean;

                // The cached entry matching struc is replaced, so the list holds the saved values
                // with status UNDEFINED.
                workList[struc] = returnStruc; 
            }
            catch (PhdDbException e)
            {
                ado.TransactionError = true;
                throw new PhdDbException(e.Message);
            }

            return returnStruc;
       }

        /// <summary>
        /// Delete a row in the table. This method is usually used for anonymous transactions.
        /// </summary>
        /// <remarks>
        /// This method is treated differently than insert and update since 
        /// this method is called from the public setById and and setAll member functions.
        /// In other words it is private and a caller (anonymous transaction) never calls it directly.
        /// </remarks>
        /// <param name="struc">A CorpIdCodeEntryStruc containing the data to use to delete the row.</param>
        /// <param name="ado">The ado class to use to delete the row.</param>
        private void deleteRow(CorpIdCodeEntryStruc struc, IPhdAdo ado)
        {
            string sql = "delete from Corp.IdCodeEntry\r\n" +
" where(corpIdCodeEntryId = @InCorpIdCodeEntryId)";

            try
            {
                ado.clearParameters();

                ado.AddInputParameter<int>("InCorpIdCodeEntryId", struc.CorpIdCodeEntryId);

                if (ado.ExecuteNonQuery(sql) <= 0)
                {
                    ado.TransactionError = true;
                    throw new PhdDbException("No rows deleted");
                }

                // The entry leaves the cached list only after the database confirms the delete.
                WorkList.Remove(struc);
            }
            catch (PhdDbException e)
            {
                ado.TransactionError = true;
                throw new PhdDbException(e.Message);
            }
         }
       #endregion

        #region List events

        /// <summary>
        /// Called when a CorpIdCodeEntry has been added to the list.
        /// </summary>
        /// <param name="sender">The object that called this method.</param>
        /// <param name="data">Data pertaining to the item being added.</param>
        protected override void ListAddEventHandler(object sender, CorpIdCodeEntryStruc data)
        {
            // NextInsertedId is stamped before the event fires so that listeners see it on the new
            // entry.
            data.NextInsertedId = workList.NextInsertedId;

            PhdDbEventArgs<CorpIdCodeEntryStruc> args = new PhdDbEventArgs<CorpIdCodeEntryStruc>(data, "CorpIdCodeEntryList");

            evMgr.Fire<CorpIdCodeEntryEvEnum, PhdDbEventArgs<CorpIdCodeEntryStruc>>(
                CorpIdCodeEntryEvEnum.CorpIdCodeEntryListChanged, this, args);

            workList.ListDirty = true;
        }

        /// <summary>
        /// Called when a CorpIdCodeEntry has been changed in the list.
        /// </summary>
        /// <param name="sender">The object that called this method.</param>
        /// <param name="data">Data pertaining to the item being changed.</param>
        protected override void ListChangeEventHandler(object sender, CorpIdCodeEntryStruc data)
        {
            PhdDbEventArgs<CorpIdCodeEntryStruc> args = new PhdDbEventArgs<CorpIdCodeEntryStruc>(data, "CorpIdCodeEntryList");

            evMgr.Fire<CorpIdCodeEntryEvEnum, PhdDbEventArgs<CorpIdCodeEntryStruc>>(
                CorpIdCodeEntryEvEnum.CorpIdCodeEntryListChanged, this, args);

            // Marking an entry DELETED queues it on DeletedList, and deleteAllFromList removes
            // those rows on the next setAll.
            if (data.Status == PRIVARA.Common.RecordStatus.Delete)
            {
                WorkList.saveToDeleted(data);
            }

            workList.ListDirty = true;
        }

        /// <summary>
        /// Called when a CorpIdCodeEntry has been deleted from the list.
        /// </summary>
        /// <param name="sender">The object that called this method.</param>
        /// <param name="data">Data pertaining to the item being deleted.</param>
        protected override void ListDeleteEventHandler(object sender, CorpIdCodeEntryStruc data)
        {
            PhdDbEventArgs<CorpIdCodeEntryStruc> args = new PhdDbEventArgs<CorpIdCodeEntryStruc>(data, "CorpIdCodeEntryList");

            evMgr.Fire<CorpIdCodeEntryEvEnum, PhdDbEventArgs<CorpIdCodeEntryStruc>>(
                CorpIdCodeEntryEvEnum.CorpIdCodeEntryListDeleted, this, args);

            workList.ListDirty = true;
        }
        #endregion

        #region createDataTable

        /// <summary>
        /// Add a record to the processing table for a delete.
        /// </summary>
        /// <param name="struc">CorpIdCodeEntry struct</param> 
        protected void addDeleteToRowTable(CorpIdCodeEntryStruc struc)
        {
            addRowToTable(new object[] {
                                struc.CorpIdCodeEntryId});
        }

        /// <summary>
        /// Add a record to the processing table for a pending insert.
        /// </summary>
        /// <param name="struc">CorpIdCodeEntry struct</param>
        /// <param name="autoColNumber">Column number the auto-increment column.</param>
        protected void addInsertRowToTable(CorpIdCodeEntryStruc struc, int autoColNumber)
        {
            addRowToTable(new object[] {
                                struc.CorpIdCodeEntryId,
                                struc.CorpIdCodeId,
                                struc.IdCodeValue},
                                autoColNumber);
        }

        /// <summary>
        /// Add a record to the processing table for a pending update.
        /// </summary>
        /// <param name="struc">CorpIdCodeEntry struct</param>
        protected void addRowToTable(CorpIdCodeEntryStruc struc)
        {
            addRowToTable(new object[] {
                                struc.CorpIdCodeEntryId,
                                struc.CorpIdCodeId,
                                struc.IdCodeValue});
        }

        /// <summary>
        /// Builds the columns that make up bulk data table.
        /// </summary>
        protected void buildTableSchema()
        {
            createDataTable("CorpIdCodeEntry");
            // Column order here must match the arrays passed in the addRowToTable overloads. The
            // delete row fills only the id column.
            buildTableSchema("CorpIdCodeEntryId", "int", true);
            buildTableSchema("CorpIdCodeId", "int");
            buildTableSchema("IdCodeValue", "string");
        }

        /// <summary>
        /// Import data from permanent storage table into this table.
        /// </summary>
        public void ImportData()
        {
            try
            {
                PhdAdoClass.openConnection();
                // The connection is always closed afterwards, even if it was open before the call.
                PhdAdoClass.ImportTable(TableName, "dbo.import_CorpIdCodeEntry");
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
