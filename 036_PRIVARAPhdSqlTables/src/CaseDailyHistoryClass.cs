/*
 * Maps rows of the Cases.DailyHistory table to CaseDailyHistoryStruc records. The select methods
 * build a where clause from whichever key fields of a probe record are set, run it through the
 * shared ADO object and merge the rows into the work list. Writes go the other way: changed
 * records are packed into an in-memory table whose columns buildTableSchema defines, and one IUD
 * call sends that table, with inserts getting back their new id. One lock object serialises every
 * method that uses the shared ADO object, the temporary order-by text or the work record. The list
 * event handlers fire change events, keep deleted rows for setAll and mark the list dirty.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.EventManager;
using System.Data.SqlTypes;
using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
    internal class CaseDailyHistoryClass : phdSqlBaseTable<CaseDailyHistoryStruc>
    {
        #region singleton instance code

        /// <summary>
        /// Shared instance built with the default constructor, so it uses the base class's default
        /// data access setup; the factory below gives a separate instance bound to a given dal
        /// label instead.
        /// </summary>
        static readonly CaseDailyHistoryClass instance = new CaseDailyHistoryClass();
        static CaseDailyHistoryClass CaseDailyHistoryClassInstance
        {
            get
            {
                return instance;
            }
        }

        static CaseDailyHistoryClass CaseDailyHistoryClassNewInstance(string dalLabel)
        {
            return new CaseDailyHistoryClass(dalLabel);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Read straight from the work list, and the same value that ListAddEventHandler stamps on
        /// each record added to it.
        /// </summary>
        public int NextInsertedId { get { return WorkList.NextInsertedId; } }
        #endregion

        /// <summary>
        /// Guards the state this class shares between calls: the ADO object, TempOrderBy,
        /// workStruct and LastAutoInc. C# locks are re-entrant, so the overloads below can take it
        /// and then call another method that takes it again on the same thread.
        /// </summary>
        object lockObj; //DO NOT DELETE!!

        #region public methods

        /// <summary>
        /// Both constructors set up the SQL text and table schema first, so every instance has its
        /// columns defined before any read or write.
        /// </summary>
        internal CaseDailyHistoryClass() : base()
        {
            setupSqlStatements();
            lockObj = new object();
        }

        internal CaseDailyHistoryClass(string dalLabel) 
            : base(dalLabel)
        {
            setupSqlStatements();
            lockObj = new object();
        }

        public override phdBaseListCl<CaseDailyHistoryStruc> getAll()
        {
            // Asks getByPk with a cleared probe record, so the result depends on what Clear leaves
            // in CaseDailyHistoryId: buildPkWhereClause adds the id filter only when that id is
            // zero or more.
            CaseDailyHistoryStruc struc = new CaseDailyHistoryStruc();
            struc.Clear();
            return getByPk(struc);
        }

        /// <summary>
        /// Short Name: GetById
        /// Description: Select individual CaseDailyHistory by Primary Key
        /// 
        /// 
        /// Revisions: BLA01001
        /// 
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public virtual phdBaseListCl<CaseDailyHistoryStruc> getById(CaseDailyHistoryStruc struc)
        {
            return getByPk(struc);
        }

        /// <summary>
        /// Short Name: GetByPk
        /// Description: Select individual CaseDailyHistory by Primary Key
        /// 
        /// 
        /// Revisions: BLA01001
        /// 
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>		
        public override phdBaseListCl<CaseDailyHistoryStruc> getByPk(CaseDailyHistoryStruc struc)
        {
            phdBaseListCl<CaseDailyHistoryStruc> tmpList = new phdBaseListCl<CaseDailyHistoryStruc>();
            lock (lockObj)
            {
                // Parameters from a previous call are cleared first, because the where clause
                // builder adds new ones to the same ADO object.
                PhdAdoClass.clearParameters();
                buildPkSelectStatement(buildPkWhereClause(struc));
                try
                {
                    // Rows are read into a fresh list and then merged into the work list, so the
                    // caller gets only this query's rows while the work list keeps the ones it
                    // already held.
                    BaseExecuteReader(tmpList);
                    MergeLists(tmpList);
                }
                catch (PhdDbException exception)
                {
                    // The database error is thrown again as a new PhdDbException that carries only
                    // the message text.
                    throw new PhdDbException(exception.Message);
                }
            }
            return tmpList;
        }

        public virtual phdBaseListCl<CaseDailyHistoryStruc> getByPk(CaseDailyHistoryStruc struc, string orderBy)
        {
            phdBaseListCl<CaseDailyHistoryStruc> tmpList;
            lock (lockObj)
            {
                // The order-by text is shared state, so it is set, used and reset inside one hold
                // of the lock so that another thread's query cannot pick it up.
                TempOrderBy = orderBy;
                tmpList = getByPk(struc);
                TempOrderBy = string.Empty;
            }
            return tmpList;
        }
        
        /// <summary>
        /// Short Name : PrimePkFields
        /// 
        /// Description : Prime Primary Key Fields
        /// 	
        /// Revisions : BLW01001 
        /// 
        /// </summary>
        /// <param name="inCaseDailyHistoryId"></param>
        /// <returns></returns>
        public virtual CaseDailyHistoryStruc primePkFields(int inCaseDailyHistoryId)
        {
            // Builds a probe record for getByPk. The cleared record carries only the id, so
            // buildPkWhereClause filters on that id alone.
            CaseDailyHistoryStruc struc = new CaseDailyHistoryStruc();
            struc.Clear();
            struc.CaseDailyHistoryId = inCaseDailyHistoryId;
            return struc;
        }

        /// <summary>
        /// Short Name : GetByCluster
        /// 
        /// Description: Select Collection of CaseDailyHistory by Cluster
        /// 
        /// 
        /// 
        /// Revisions: BLA01001
        /// 
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public override phdBaseListCl<CaseDailyHistoryStruc> getByCluster(CaseDailyHistoryStruc struc)
        {
            phdBaseListCl<CaseDailyHistoryStruc> tmpList = new phdBaseListCl<CaseDailyHistoryStruc>();
            lock (lockObj)
            {
                PhdAdoClass.clearParameters();
                // Unlike the key select, the filter comes from buildClusterWhereClause, which
                // looks only at ProductId and ProductionDay.
                buildClusterSelectStatement(buildClusterWhereClause(struc));
                try
                {
                    BaseExecuteReader(tmpList);
                    MergeLists(tmpList);
                }
                catch (PhdDbException exception)
                {
                    throw new PhdDbException(exception.Message);
                }
            }
            return tmpList;
        }

        internal virtual phdBaseListCl<CaseDailyHistoryStruc> getByCluster(IPhdAdo ado, CaseDailyHistoryStruc struc)
        {
            phdBaseListCl<CaseDailyHistoryStruc> newList;
            lock (lockObj)
            {
                // Runs the normal cluster query on a caller-supplied ADO object. The shared one is
                // saved and put back in finally, so later calls on this instance go back to their
                // own connection even if the query throws.
                IPhdAdo prevAdo = PhdAdoClass;
                PhdAdoClass = ado;
                try
                {
                    newList = getByCluster(struc);
                }
                finally
                {
                    PhdAdoClass = prevAdo;
                }
            }
            return newList;
        }

        internal phdBaseListCl<CaseDailyHistoryStruc> readRows(IPhdAdo ado)
        {
            phdBaseListCl<CaseDailyHistoryStruc> tmpList = new phdBaseListCl<CaseDailyHistoryStruc>();
            lock (lockObj)
            {
                // The reader on the given ado must already be positioned on a result set; this
                // method only walks it. The shared ado is put back afterwards, even if the read throws.
                IPhdAdo prevPhdAdoClass = PhdAdoClass;
                PhdAdoClass = ado;
                try
                {
                while (PhdAdoClass.Read())
                {
                    // fillWorkStruct overwrites the single shared workStruct with each row before
                    // it is added to the list.
                    fillWorkStruct();
                    tmpList.AddFromRead(workStruct);
                }

                MergeLists(tmpList);
                }
                finally
                {
                    PhdAdoClass = prevPhdAdoClass;
                }
            }
            return tmpList;
        }

        public virtual phdBaseListCl<CaseDailyHistoryStruc> getByCluster(CaseDailyHistoryStruc struc, string orderBy)
        {
            phdBaseListCl<CaseDailyHistoryStruc> tmpList;
            lock (lockObj)
            {
                // Same pattern as the key select overload: the order-by text lives only for the
                // length of the inner call.
                TempOrderBy = orderBy;
                tmpList = getByCluster(struc);
                TempOrderBy = string.Empty;
            }
            return tmpList;
        }

        /// <summary>
        /// Short Name : PrimeClusterFields
        /// 
        /// Description : Prime Cluster Fields
        /// 	
        /// Revisions : BLW01001 
        /// 
        /// </summary>
        /// <returns></returns>
        public virtual CaseDailyHistoryStruc primeClusterFields()
        {
            // Returns a cleared record with no cluster fields set. Unless the caller sets
            // ProductId above zero, buildClusterWhereClause gives an empty filter.
            CaseDailyHistoryStruc struc = new CaseDailyHistoryStruc();
            struc.Clear();
            return struc;
        }

        /// <summary>
        /// Short Name: GetByFk
        /// Description: Select Collection of CaseDailyHistoryClass by Forign Key
        /// 
        /// 
        /// Revisions: BLA01001
        /// 
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public virtual phdBaseListCl<CaseDailyHistoryStruc> getByFk(CaseDailyHistoryStruc struc)
        {
            phdBaseListCl<CaseDailyHistoryStruc> tmpList = new phdBaseListCl<CaseDailyHistoryStruc>();
            lock (lockObj)
            {
                StringBuilder sb = new StringBuilder();
                PhdAdoClass.clearParameters();
                // addFkToWhereClause fills sb and may add CaseProductId to TempOrderBy.
                // buildFkSelect then uses sb for the where text and DefaultOrderBy for ordering.
                addFkToWhereClause(sb, struc);
                buildFkSelect(sb);
                try
                {
                    BaseExecuteReader(tmpList);
                    MergeLists(tmpList);
                }
                catch (PhdDbException exception)
                {
                    throw new PhdDbException(exception.Message);
                }

                // TempOrderBy is cleared here because addFkToWhereClause may have added to it
                // during this call.
                TempOrderBy = string.Empty;
            }
            return tmpList;
        }

        /// <summary>
        /// Short Name: GetByFk
        /// Description: Select Collection of CaseDailyHistoryClass by Forign Key
        /// 
        /// 
        /// Revisions: BLA01001
        /// 
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public virtual phdBaseListCl<CaseDailyHistoryStruc> getByFk(CaseDailyHistoryStruc struc, string orderBy)
        {
            phdBaseListCl<CaseDailyHistoryStruc> tmpList;
            lock (lockObj)
            {
                // Passes the caller's order-by text in through TempOrderBy, where
                // addFkToWhereClause adds CaseProductId to it.
                TempOrderBy = orderBy;
                tmpList = getByFk(struc);
                TempOrderBy = string.Empty;
            }
            return tmpList;
        }

        /// <summary>
        /// Short Name : SetById
        /// 
        /// Description : Insert, Update or Delete CaseDailyHistory on table by Id
        /// 	
        /// Revisions : BLW01001 
        /// 
        /// </summary>
        /// <param name="struc"> CaseDailyHistoryStruc</param>
        /// <returns> CaseDailyHistoryStruc </returns>
        public override CaseDailyHistoryStruc setById(CaseDailyHistoryStruc struc)
        {
            // Remembers whether this call opened the connection, so the finally block closes only
            // a connection it opened itself and leaves one the caller opened.
            bool localConnection = false;
            CaseDailyHistoryStruc newStruc = new CaseDailyHistoryStruc();
            const string spStr = "IUD_CaseDailyHistoryTable";

            lock (lockObj)
            {
                try
                {
                    if (PhdAdoClass.State != ConnectionState.Open)
                    {
                        PhdAdoClass.openConnection();
                        localConnection = true;
                    }

                    // The in-memory row table is emptied so that only this one record is sent to
                    // the stored procedure.
                    PhdAdoClass.ClearRows();
                    addRowToIUDTable(struc);

                    // Only an insert uses the call that returns the new identity value. It is kept
                    // in LastAutoInc and copied into the returned record's CaseDailyHistoryId.
                    if (struc.Status == RecordStatus.Insert)
                        LastAutoInc = PhdAdoClass.IUD_TableWithId("IUD_CaseDailyProduction", spStr);
                    else
                        PhdAdoClass.IUD_Table("IUD_CaseDailyProduction", spStr);

                    newStruc = struc;

                    if (struc.Status == RecordStatus.Insert)
                        newStruc.CaseDailyHistoryId = LastAutoInc;

                    // The returned record is marked Clean, so passing it to addRowToIUDTable again
                    // adds no row.
                    newStruc.Status = RecordStatus.Clean;
                }
                catch (PhdDbException exception)
                {
                    throw new PhdDbException(exception.Message);


                }
                finally
                {
                    if (localConnection)
                        PhdAdoClass.closeConnection();
                }
            }
            return newStruc;
        }

        /// <summary>
        /// Variant for a caller-supplied ADO object. The row is still built in the shared ADO
        /// object's WorkTable, then sent through the given object as the "InTable" argument. This
        /// method does not open or close any connection, so that is left to whoever owns the ADO
        /// object.
        /// </summary>
        internal virtual CaseDailyHistoryStruc setById(IPhdAdo ado, CaseDailyHistoryStruc struc)
        {
            CaseDailyHistoryStruc newStruc = new CaseDailyHistoryStruc();
            lock (lockObj)
            {
                try
                {
                    PhdAdoClass.ClearRows();
                    addRowToIUDTable(struc);

                    if (struc.Status == RecordStatus.Insert)
                        LastAutoInc = ado.IUD_TableWithId("IUD_CaseDailyProduction", "InTable", PhdAdoClass.WorkTable);
                    else
                        ado.IUD_Table("IUD_CaseDailyProduction", "InTable", PhdAdoClass.WorkTable, true);

                    newStruc = struc;
                    if (struc.Status == RecordStatus.Insert)
                        newStruc.CaseDailyHistoryId = LastAutoInc;

                    newStruc.Status = RecordStatus.Clean;
                }
                catch (PhdDbException exception)
                {
                    throw new PhdDbException(exception.Message);
                }
            }
            return newStruc;
        }

        /// <summary>
        /// Short Name : SetAll
        /// 
        /// Description : Iterate workList and delete or update as needed
        /// 	
        /// Revisions : BLW01003 
        /// 
        /// </summary>
        /// <returns>void</returns>
        public override void setAll()
        {
            bool localConnection = false;
            // Batch write of every pending change in one stored procedure call.
            const string spStr = "IUD_CaseDailyHistory";
            lock (lockObj)
            {
                try
                {
                    if (PhdAdoClass.State != ConnectionState.Open)
                    {
                        PhdAdoClass.openConnection();
                        localConnection = true;
                    }

                    PhdAdoClass.ClearRows();

                    // Only records whose status is not Clean are added. addRowToIUDTable skips
                    // Clean records as well.
                    for (int i = 0; i < workList.Count; i++)
                    {
                        if (workList[i].Status != RecordStatus.Clean)
                            addRowToIUDTable(workList[i]);
                    }

                    // Records the change handler moved to the deleted list are added after the
                    // live ones, so deletions go out in the same batch.
                    for (int i = 0; i < WorkList.DeletedList.Count; i++)
                    {
                        addRowToIUDTable(workList.DeletedList[i]);
                    }
                    PhdAdoClass.IUD_Table("IUD_CaseDailyProduction", spStr);
                }
                catch (PhdDbException exception)
                {
                    // Flags the error on the ADO object before throwing again, so a transaction
                    // that spans several tables can see that this part failed.
                    PhdAdoClass.TransactionError = true;
                    throw new PhdDbException(exception.Message);

                }
                finally
                {
                    if (localConnection)
                        PhdAdoClass.closeConnection();
                }
            }
        }

        /// <summary>
        /// Short Name:  addRowToIUDTable
        /// 
        /// Description: Add a row to the IUD table to be stored
        /// 
        /// Revision: BLW01001
        /// 
        /// </summary>
        /// <param name="struc"></param>
        protected void addRowToIUDTable(CaseDailyHistoryStruc struc)
        {
            // Clean records add nothing, which is why setAll and both setById overloads can pass
            // any record through here.
            if (struc.Status == RecordStatus.Clean)
                return;

            // The seven values follow the schema order from buildTableSchema, with Status going
            // into the RowAction column. Only inserts pass the extra 0 argument to addRowToTable.
            if (struc.Status == RecordStatus.Insert)
                addRowToTable(new object[] { struc.CaseDailyHistoryId, struc.CaseId,
                                      struc.ProductId, struc.CorpScenarioId,
                                      struc.ProductionDay, struc.ProductionValue,
                                      struc.Status}, 0);
            else
                addRowToTable(new object[] { struc.CaseDailyHistoryId, struc.CaseId,
                                      struc.ProductId, struc.CorpScenarioId,
                                      struc.ProductionDay, struc.ProductionValue,
                                      struc.Status});
        }
        #endregion

        #region private methods

        private string buildPkWhereClause(CaseDailyHistoryStruc struc)
        {
            StringBuilder sb = new StringBuilder();

            // Zero counts as a real id here. For example, an id of 5 or 0 adds a
            // CaseDailyHistoryId filter, while -1 leaves sb empty and the method returns an empty
            // string.
            if (struc.CaseDailyHistoryId >= 0)
                addFieldToWhereClause("CaseDailyHistoryId", sb, struc.CaseDailyHistoryId);

            if (sb.Length <= 0)
                return string.Empty;

            // The clause is wrapped in spaces and parentheses so it can be joined to other SQL
            // text without further spacing.
            return " (" + sb.ToString() + ") ";
        }

        private string buildClusterWhereClause(CaseDailyHistoryStruc struc)
        {
            StringBuilder sb = new StringBuilder();

            // Both filters depend on ProductId. With ProductId 7, the clause filters on
            // CaseProductId 7 and on the record's ProductionDay. With ProductId 0, neither is
            // added and the result is an empty string.
            if (struc.ProductId > 0)
                addFieldToWhereClause("CaseProductId", sb, struc.ProductId);

            if (struc.ProductId > 0)
                addFieldToWhereClause("ProductionDay", sb, struc.ProductionDay);

            if (sb.Length <= 0)
                return string.Empty;

            return " (" + sb.ToString() + ") ";
        }

        private void buildFkSelect(StringBuilder sb)
        {
            // When sb holds any filter text longer than one character, it is wrapped in a where
            // clause. Otherwise the base select runs with only the default order.
            if (sb.Length > 1)
                SqlStr = baseSelect + " where (" + sb.ToString() + ")" + DefaultOrderBy;
            else
                SqlStr = baseSelect + DefaultOrderBy;
        }

        protected virtual void addFkToWhereClause(StringBuilder sb, CaseDailyHistoryStruc struc)
        {
            // Only a positive ProductId adds a filter. For example, a TempOrderBy of
            // "ProductionDay " becomes "ProductionDay, CaseProductId", and an empty one becomes
            // "CaseProductId".
            if (struc.ProductId > 0)
            {
                addFieldToWhereClause("CaseProductId", sb, struc.ProductId);
                if (TempOrderBy.Length > 0)
                    TempOrderBy = TempOrderBy.Trim() + ", CaseProductId";
                else
                    TempOrderBy = "CaseProductId";
            }
        }

        private void setupSqlStatements()
        {

            // The table id comes from the shared TableIdCl lookup by name, while TableName is also
            // used by ImportData as the import target.
            TableId = TableIdCl.TableId("CaseDailyHistory");
            TableName = "CaseDailyHistory";
            // The column order here is the ordinal order fillWorkStruct reads from, from 0 to 4.
            // CaseProductId fills the record's ProductId.
            baseSelect = "select CaseDailyHistoryId, CaseProductId, CorpScenarioId,\r\n" +
                        " ProductionDay, ProductionValue\r\n  " +
                        " from Cases.DailyHistory";
            DefaultOrderBy = " order by CaseDailyHistoryId";
            PkDefaultOrderBy = " order by CaseDailyHistoryId";
            // The single-row and range filters name the parameters @InCaseDailyHistoryId,
            // @StartCaseDailyHistoryId and @EndCaseDailyHistoryId, which must be supplied under
            // those names.
            defaultWhere = "  where (CaseDailyHistoryId = @InCaseDailyHistoryId)";
            defaultRange = " where (CaseDailyHistoryId >= @StartCaseDailyHistoryId and CaseDailyHistoryId <= @EndCaseDailyHistoryId)";
            // The insert, update and delete SQL strings are left empty, because writes in this
            // class go through the IUD stored procedure calls instead.
            InsertRowsSql = string.Empty;
            UpdateRowsSql = string.Empty;
            DeleteRowsSql = string.Empty;
            buildTableSchema();
        }

        protected override void fillWorkStruct()
        {
            // Reads by position, so any change to the column order in baseSelect must be matched
            // here. CaseId is not read and keeps whatever value the work record already holds.
            workStruct.CaseDailyHistoryId = PhdAdoClass.GetInt32(0);
            workStruct.ProductId = PhdAdoClass.GetInt32(1);
            workStruct.CorpScenarioId = PhdAdoClass.GetInt32(2);
            workStruct.ProductionDay = PhdAdoClass.GetDateTime(3);
            workStruct.ProductionValue = PhdAdoClass.GetDouble(4);
        }

        protected override void ListAddEventHandler(object sender, CaseDailyHistoryStruc data)
        {
            // Each added record is stamped with the work list's next inserted id before the event
            // fires, so listeners see that value.
            data.NextInsertedId = workList.NextInsertedId;
            PhdDbEventArgs<CaseDailyHistoryStruc> args = new PhdDbEventArgs<CaseDailyHistoryStruc>(data, "CaseDailyHistoryList");
            evMgr.Fire(CaseDailyHistoryEvEnum.CaseDailyHistoryListChanged, this, args);
            workList.ListDirty = true;
        }

        protected override void ListChangeEventHandler(object sender, CaseDailyHistoryStruc data)
        {
            PhdDbEventArgs<CaseDailyHistoryStruc> args = new PhdDbEventArgs<CaseDailyHistoryStruc>(data, "CaseDailyHistoryList");
            evMgr.Fire(CaseDailyHistoryEvEnum.CaseDailyHistoryListChanged, this, args);

            // Records set to Delete are copied to the deleted list, which is where setAll finds
            // them to send.
            if (data.Status == RecordStatus.Delete)
                WorkList.saveToDeleted(data);

            workList.ListDirty = true;
        }

        protected override void ListDeleteEventHandler(object sender, CaseDailyHistoryStruc data)
        {
            PhdDbEventArgs<CaseDailyHistoryStruc> args = new PhdDbEventArgs<CaseDailyHistoryStruc>(data, "CaseDailyHistoryList");
            evMgr.Fire(CaseDailyHistoryEvEnum.CaseDailyHistoryListDeleted, this, args);
            // Like the add and change handlers, marks the list dirty so its holders know there are
            // unsaved changes.
            workList.ListDirty = true;
        }

        protected void addRowToTable(CaseDailyHistoryStruc struc)
        {
            addRowToTable(new object[] { struc.CaseDailyHistoryId, struc.ProductId,
                                      struc.CorpScenarioId,
                                      struc.ProductionDay, struc.ProductionValue});
        }

        protected void buildTableSchema()
        {
            // The in-memory table's seven columns must stay in the same order as the value arrays
            // in addRowToIUDTable. Only CaseDailyHistoryId is created with the extra true flag.
            createDataTable("CaseDailyHistory");
            buildTableSchema("CaseDailyHistoryId", "int", true);
            buildTableSchema("CaseId", "int");
            buildTableSchema("ProductId", "int");
            buildTableSchema("CorpScenarioId", "int");
            buildTableSchema("ProductionDay", "DateTime");
            buildTableSchema("ProductionValue", "double");            
            buildTableSchema("RowAction", "int");
        }

        public void ImportData()
        {
            try
            {
                // Unlike setById and setAll, this method opens the connection without checking its
                // state and always closes it in finally, before the import procedure copies data
                // into TableName.
                PhdAdoClass.openConnection();
                PhdAdoClass.ImportTable(TableName, "dbo.import_CaseDailyHistory");
            }
            catch (PhdDbException exception)
            {
                throw new PhdDbException(exception.Message);
            }
            finally
            {
                PhdAdoClass.closeConnection();
            }
        }
        #endregion //End Private Methods
    }
}
