/*
 * Reads and writes rows of the Cases.ProjectionQualifier table through an IPhdAdo data-access
 * object and maps each row to a CaseProjectionQualifierStruc. Queries build a where clause from
 * whichever key fields of a passed struc are set, run it through BaseExecuteReader and merge the
 * rows into the instance's work list; the orderBy overloads set TempOrderBy around the plain call.
 * Writes turn changed structs into DataTable rows and send them to an IUD stored procedure, and
 * inserts get back the new identity value. Every query and write locks one per-instance object,
 * and the overloads taking an ado swap PhdAdoClass for the length of the call. List add, change
 * and delete handlers fire events through evMgr and mark the list dirty.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Windows;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
    public class CaseProjectionQualifierClass :
        phdSqlBaseTable<CaseProjectionQualifierStruc>
    {
        #region class instances
        /// <summary>
        /// Shared instance built with the parameterless constructor;
        /// CaseProjectionQualifierClassNewInstance instead gives a separate object bound to the
        /// given DAL label, with its own lock object.
        /// </summary>
        private static readonly CaseProjectionQualifierClass
            instance = new CaseProjectionQualifierClass();

        public static CaseProjectionQualifierClass CaseProjectionQualifierClassInstance
        {
            get { return instance; }
        }

        public static CaseProjectionQualifierClass CaseProjectionQualifierClassNewInstance(string dalLabel)
        {
            return new CaseProjectionQualifierClass(dalLabel);
        }
        #endregion

        /// <summary>
        /// The orderBy overloads take this lock and then call the plain getters, which take it
        /// again; C# locks are reentrant on the same thread, so this nesting does not deadlock.
        /// </summary>
        private object lockObj;  // Object to use for locking thread code blocks
        public int NextInsertedId  // Next primary key created by DB server
        {
            get { return WorkList.NextInsertedId; }
        }

        #region constructors
        internal CaseProjectionQualifierClass()
        {
            // setupSqlStatements must run before any query or write, since it sets TableName,
            // baseSelect and the order-by strings and builds the DataTable that writes fill.
            setupSqlStatements();
            lockObj = new object();
        }

        internal CaseProjectionQualifierClass(string dalLabel)
            : base(dalLabel)
        {
            setupSqlStatements();
            lockObj = new object();
        }
        #endregion

        #region getters
        public override phdBaseListCl<CaseProjectionQualifierStruc>
        getAll()
        {
            // Get all Rows
            CaseProjectionQualifierStruc struc = new CaseProjectionQualifierStruc();
            struc.Clear();
            return getByPk(struc);
        }

        public virtual phdBaseListCl<CaseProjectionQualifierStruc> getById(
            CaseProjectionQualifierStruc struc)
        {
            return getByPk(struc);
        }

        public override phdBaseListCl<CaseProjectionQualifierStruc >
        getByPk(
            CaseProjectionQualifierStruc struc)
        {
            phdBaseListCl<CaseProjectionQualifierStruc> _Workl = 
                new phdBaseListCl<CaseProjectionQualifierStruc>();
            lock (lockObj)
            {
                // Parameters left over from an earlier query are cleared before the new statement
                // is built, since all queries share PhdAdoClass.
                PhdAdoClass.clearParameters();
                buildPkSelectStatement(buildPkWhereClause(struc));
                try
                {
                    BaseExecuteReader(_Workl);
                    MergeLists(_Workl);
                }
                catch (PhdDbException e)
                {
                    // Only the message is carried into the new exception; the original stack trace
                    // and inner exception are not kept.
                    throw new PhdDbException(e.Message);
                }
            }
            return _Workl;
        }

        public virtual phdBaseListCl<CaseProjectionQualifierStruc>
        getByPk(
            CaseProjectionQualifierStruc struc, 
            string orderBy)
        {
            phdBaseListCl<CaseProjectionQualifierStruc> _Workl;
            lock (lockObj)
            {
                // TempOrderBy is set only while the inner getByPk runs and is reset to empty
                // afterwards, so later calls fall back to the default ordering.
                TempOrderBy = orderBy;
                _Workl = getByPk(struc);
                TempOrderBy = string.Empty;
            }
            return _Workl;
        }

        public virtual CaseProjectionQualifierStruc
        primePkFields(
            int inCaseProjectionQualifierId)
        {
            // Builds a key-only struc for getByPk; for example, primePkFields(42) yields a where
            // clause on CaseProjectionQualifierId for 42.
            CaseProjectionQualifierStruc struc = new CaseProjectionQualifierStruc();
            struc.Clear();
            struc.CaseProjectionQualifierId = inCaseProjectionQualifierId;
            return struc;
        }

        public override phdBaseListCl<CaseProjectionQualifierStruc>
        getByCluster(
            CaseProjectionQualifierStruc struc)
        {
            phdBaseListCl<CaseProjectionQualifierStruc> _Workl = 
                new phdBaseListCl<CaseProjectionQualifierStruc>();
            lock (lockObj)
            {
                PhdAdoClass.clearParameters();
                buildClusterSelectStatement(buildClusterWhereClause(struc));
                try
                {
                    BaseExecuteReader(_Workl);
                    MergeLists(_Workl);
                }
                catch (PhdDbException e)
                {
                    throw new PhdDbException(e.Message);
                }
            }
            return _Workl;
        }

        internal virtual phdBaseListCl<CaseProjectionQualifierStruc> 
        getByCluster(
            IPhdAdo ado,
            CaseProjectionQualifierStruc struc)
        {
            phdBaseListCl<CaseProjectionQualifierStruc> returnStrucList;
            lock (lockObj)
            {
                // The instance's own ado is held and restored in finally, so even a failing query
                // leaves later calls using their usual connection.
                IPhdAdo holdAdo = PhdAdoClass;
                PhdAdoClass = ado;
                try
                {
                    returnStrucList = getByCluster(struc);
                }
                finally
                {
                    PhdAdoClass = holdAdo;
                }
            }
            return returnStrucList;
        }

        /// <summary>
        /// Consumes rows from a reader already executed on the passed ado instead of issuing a
        /// query; the columns must arrive in baseSelect order, because fillWorkStruct reads them by
        /// position 0 to 4.
        /// </summary>
        internal phdBaseListCl<CaseProjectionQualifierStruc> readRows(
            IPhdAdo ado)
        {
            phdBaseListCl<CaseProjectionQualifierStruc>
                _Workl = new phdBaseListCl<CaseProjectionQualifierStruc>();
            lock (lockObj)
            {
                // read rows from passed ado and put in the returned list
                IPhdAdo holdAdo = PhdAdoClass;
                PhdAdoClass = ado;
                try
                {
                // Each pass overwrites the shared workStruct, and AddFromRead stores it in the
                // list before the next Read.
                while (PhdAdoClass.Read())
                {
                    this.fillWorkStruct();
                    _Workl.AddFromRead(workStruct);
                }
                MergeLists(_Workl);
                }
                finally
                {
                    PhdAdoClass = holdAdo;
                }
            }
            return _Workl;
        }

        public virtual phdBaseListCl<CaseProjectionQualifierStruc>
        getByCluster(
            CaseProjectionQualifierStruc struc,
            string orderBy)
        {
            phdBaseListCl<CaseProjectionQualifierStruc> _Workl;
            lock (lockObj)
            {
                TempOrderBy = orderBy;
                _Workl = getByCluster(struc);
                TempOrderBy = string.Empty;
            }
            return _Workl;
        }

        public virtual CaseProjectionQualifierStruc
        primeClusterFields(
            int inCaseCaseId,
            int inModelPhaseConfigurationId,
            int inCorpQualifierId)
        {
            // Sets only the two fields buildClusterWhereClause looks at; a value of zero or below
            // in either is left out of the filter.
            CaseProjectionQualifierStruc struc = new CaseProjectionQualifierStruc();
            struc.Clear();
            struc.CaseCaseId = inCaseCaseId;
            struc.CorpQualifierId = inCorpQualifierId;
            return struc;
        }

        public virtual phdBaseListCl<CaseProjectionQualifierStruc>
        getByFk(CaseProjectionQualifierStruc struc)
        {
            phdBaseListCl<CaseProjectionQualifierStruc>
                _Workl = new phdBaseListCl<CaseProjectionQualifierStruc>();
            lock (lockObj)
            {
                StringBuilder sb = new StringBuilder();
                // addFkToWhereClause can append CaseCaseId to TempOrderBy, which is cleared after
                // the read.
                PhdAdoClass.clearParameters();
                addFkToWhereClause(sb, struc);
                buildFkSelect(sb);
                try
                {
                    BaseExecuteReader(_Workl);
                    MergeLists(_Workl);
                }
                catch (PhdDbException e)
                {
                    throw new PhdDbException(e.Message);
                }
                TempOrderBy = string.Empty;
            }
            return _Workl;
        }

        public virtual phdBaseListCl<CaseProjectionQualifierStruc>
        getByFk(
            CaseProjectionQualifierStruc struc,
            string orderBy)
        {
            phdBaseListCl<CaseProjectionQualifierStruc> _Workl;
            lock (lockObj)
            {
                TempOrderBy = orderBy;
                _Workl = getByFk(struc);
                TempOrderBy = string.Empty;
            }
            return _Workl;
        }
        #endregion

        #region setters
        public override CaseProjectionQualifierStruc
        setById(CaseProjectionQualifierStruc struc)
        {
            // Tracks whether this call opened the connection, so finally closes only what it
            // opened and a connection the caller keeps open stays open.
            bool adoOpened = false;
            CaseProjectionQualifierStruc returnStruc = new CaseProjectionQualifierStruc();
            string storedProc = "IUD_CaseProjectionQualifierTable";

            lock (lockObj)
            {
                try
                {
                    if (PhdAdoClass.State != ConnectionState.Open)
                    {
                        PhdAdoClass.openConnection();
                        adoOpened = true;
                    }
                    // Clears the work table so that only this one struc is sent to the stored
                    // procedure.
                    PhdAdoClass.ClearRows();

                    addRowToIUDTable(struc);

                    if (struc.Status == PRIVARA.Common.RecordStatus.Insert)
                    {
                        // Inserts use the variant that returns the identity created by the server;
                        // it is kept in LastAutoInc and copied into the returned struc below.
                        LastAutoInc = PhdAdoClass.IUD_TableWithId(
                            "IUD_CaseProjectionQualifier",
                            storedProc);
                    }
                    else
                    {
                        PhdAdoClass.IUD_Table("IUD_CaseProjectionQualifier", storedProc);
                    }
                    returnStruc = struc;
                    if (struc.Status == PRIVARA.Common.RecordStatus.Insert)
                    {
                        returnStruc.CaseProjectionQualifierId = LastAutoInc;
                    }
                    // Marking the struc Clean means addRowToIUDTable will skip it if it is passed
                    // in again.
                    returnStruc.Status = PRIVARA.Common.RecordStatus.Clean;
                }
                catch (PhdDbException pdbe)
                {
                    throw new PhdDbException(pdbe.Message);
                }
                finally
                {
                    if (adoOpened)
                    {
                        PhdAdoClass.closeConnection();
                    }
                }
            }
            return returnStruc;
        }

        internal virtual CaseProjectionQualifierStruc
        setById(
            IPhdAdo ado,
            CaseProjectionQualifierStruc struc)
        {

            // Rows are staged in PhdAdoClass.WorkTable but executed on the passed ado under the
            // parameter name InTable; no connection is opened or closed here, so the caller owns
            // the connection.
            CaseProjectionQualifierStruc returnStruc = new CaseProjectionQualifierStruc();

            lock (lockObj)
            {
                try
                {
                    PhdAdoClass.ClearRows();
                    addRowToIUDTable(struc);

                    if (struc.Status == PRIVARA.Common.RecordStatus.Insert)
                    {
                        LastAutoInc = ado.IUD_TableWithId(
                            "IUD_CaseProjectionQualifier", // Stored procedure
                            "InTable",              // Param name
                            PhdAdoClass.WorkTable);         // Update Datatable
                    }
                    else
                    {
                        ado.IUD_Table(
                            "IUD_CaseProjectionQualifier",     // Stored procedure
                            "InTable",                  // Param name
                            PhdAdoClass.WorkTable,          // Update Datatable
                            true);                      // Keep records in table
                    }
                    returnStruc = struc;
                    if (struc.Status == PRIVARA.Common.RecordStatus.Insert)
                    {
                        returnStruc.CaseProjectionQualifierId = LastAutoInc;
                    }
                    returnStruc.Status = PRIVARA.Common.RecordStatus.Clean;
                }
                catch (PhdDbException pdbe)
                {
                    throw new PhdDbException(pdbe.Message);
                }
            }
            return returnStruc;
        }

        /// <summary>
        /// Sends every pending change in one stored-procedure call. For example, a list holding one
        /// Clean, one Update and one Delete item plus one entry in DeletedList sends two rows: the
        /// Update item and the DeletedList entry.
        /// </summary>
        public override void setAll()
        {
            bool adoOpened = false;
            string storedProc = "IUD_CaseProjectionQualifier";
            lock (lockObj)
            {
                try
                {
                    if (PhdAdoClass.State != ConnectionState.Open)
                    {
                        PhdAdoClass.openConnection();
                        adoOpened = true;
                    }
                    PhdAdoClass.ClearRows();

                    for (int i = 0; i < workList.Count; i++)
                    {
                        // Delete-status items in the main list are skipped here, since
                        // ListChangeEventHandler copies such items into DeletedList and they are
                        // sent from there.
                        if (workList[i].Status != PRIVARA.Common.RecordStatus.Delete)
                        {
                            if (workList[i].Status != PRIVARA.Common.RecordStatus.Clean)
                            {
                                addRowToIUDTable(workList[i]);
                            }
                        }
                    }
                    // Handle records that were inserted into list then deleted
                    for (int i = 0; i < WorkList.DeletedList.Count; i++)
                    {
                        addRowToIUDTable(workList.DeletedList[i]);
                    }
                    PhdAdoClass.IUD_Table("IUD_CaseProjectionQualifier", storedProc);
                }
                catch (PhdDbException pdbe)
                {
                    // The failure is flagged on the shared ado before rethrowing; the single-row
                    // setById paths do not set this flag.
                    PhdAdoClass.TransactionError = true;
                    throw new PhdDbException(pdbe.Message);
                }
                finally
                {
                    if (adoOpened)
                    {
                        PhdAdoClass.closeConnection();
                    }
                }
            }
            return;
        }

        protected void addRowToIUDTable(
            CaseProjectionQualifierStruc struc)
        {
            // Clean structs add nothing, so unchanged rows never reach the stored procedure.
            if (struc.Status == PRIVARA.Common.RecordStatus.Clean)
            {
                return;
            }
            else if (struc.Status == PRIVARA.Common.RecordStatus.Insert)
            {
                // The six values line up with the six columns made by buildTableSchema, with
                // Status going into RowAction; inserts pass an extra 0 to the base method, while
                // other statuses use the two-argument form.
                base.addRowToTable(
                    new object[] {
                        struc.CaseProjectionQualifierId,
                        struc.CaseCaseId,
                        struc.CorpQualifierId,
                        struc.ProjectionHasPrecedence,
                        struc.RecompletionOffset,
                        struc.Status },
                    0);
                return;
            }
            base.addRowToTable(
                new object[] { struc.CaseProjectionQualifierId,
                struc.CaseCaseId,
                struc.CorpQualifierId,
                struc.ProjectionHasPrecedence,
                struc.RecompletionOffset,
                struc.Status });
        }
        #endregion

        #region support methods

        #region WhereClause
        private string buildPkWhereClause(
            CaseProjectionQualifierStruc struc)
        {
            StringBuilder sb = new StringBuilder();

            // Zero passes this test, so an Id of 0 still produces a filter, unlike the cluster
            // fields, which must be above zero.
            if (struc.CaseProjectionQualifierId >= 0)
                addFieldToWhereClause("CaseProjectionQualifierId", sb, struc.CaseProjectionQualifierId);

            if (sb.Length <= 0)
            {
                return string.Empty;
            }
            else
            {
                // The conditions are wrapped in spaced parentheses; for Id 7 the result is the
                // single Id condition inside " ( ... ) ".
                return " (" + sb.ToString() + ") ";
            }
        }

        private string buildClusterWhereClause(
            CaseProjectionQualifierStruc struc)
        {
            StringBuilder sb = new StringBuilder();

            // Each field above zero adds one condition; for CaseCaseId 5 and CorpQualifierId 0
            // only CaseCaseId filters, and with both at zero the clause is empty.
            if (struc.CaseCaseId > 0)
                addFieldToWhereClause("CaseCaseId", sb, struc.CaseCaseId);
            if (struc.CorpQualifierId > 0)
                addFieldToWhereClause("CorpQualifierId", sb, struc.CorpQualifierId);

            if (sb.Length <= 0)
            {
                return string.Empty;
            }
            else
            {
                return " (" + sb.ToString() + ") ";
            }
        }

        private void buildFkSelect(
            StringBuilder sb)
        {
            // Test if selecting by non-pk
            if (sb.Length > 1)
            {
                SqlStr = baseSelect + " where (" + sb.ToString() + ")" + DefaultOrderBy;
            }
            else
            {
                SqlStr = baseSelect + DefaultOrderBy; // blank struc return all
            }
        }

        protected virtual void addFkToWhereClause(
            StringBuilder sb,
            CaseProjectionQualifierStruc struc)
        {

            // Filtering by CaseCaseId also appends it to TempOrderBy; for example, TempOrderBy
            // "RecompletionOffset " becomes "RecompletionOffset, CaseCaseId", and an empty
            // TempOrderBy becomes just "CaseCaseId".
            if (struc.CaseCaseId > 0)
            {
                addFieldToWhereClause("CaseCaseId", sb, struc.CaseCaseId);
                if (TempOrderBy.Length > 0)
                {
                    TempOrderBy = TempOrderBy.Trim() + ", CaseCaseId";
                }
                else
                {
                    TempOrderBy = "CaseCaseId";
                }
            }
            if (struc.CorpQualifierId > 0)
                addFieldToWhereClause("CorpQualifierId", sb, struc.CorpQualifierId);
        }
        #endregion

        #region Sql
        private void setupSqlStatements()
        {
            // TableId is looked up by table name through TableIdCl, while TableName is the name
            // used by ImportData and the DataTable.
            TableId = TableIdCl.TableId("CaseProjectionQualifier");
            TableName = "CaseProjectionQualifier";

            // The column order here fixes the positions 0 to 4 read by both fillWorkStruct
            // methods; the line breaks inside the string are only whitespace in the SQL.
            baseSelect = "select " +
                "CaseProjectionQualifierId, " +
                "CaseCaseId, \r\n " +
                "CorpQualifierId, " +
                "ProjectionHasPrecedence, " +
                "RecompletionOffset\r\n " +
                " from " + "Cases.ProjectionQualifier";
            DefaultOrderBy = " order by CaseCaseId, CorpQualifierId";
            PkDefaultOrderBy = " order by " +
                "CaseProjectionQualifierId";
            defaultWhere = "  where (" +
                "CaseProjectionQualifierId = @InCaseProjectionQualifierId)";
            defaultRange = " where (" +
                "CaseProjectionQualifierId >= @StartCaseProjectionQualifierId and " +
                "CaseProjectionQualifierId <= @EndCaseProjectionQualifierId)";
            
            // These are left empty because every write goes through the IUD stored procedure
            // instead.
            InsertRowsSql = string.Empty;
            UpdateRowsSql = string.Empty;
            DeleteRowsSql = string.Empty;

            buildTableSchema();        // Build empty table
        }
        #endregion

        protected override void fillWorkStruct()
        {
            // Reads the current reader row into the shared workStruct by column position; column 3
            // is read as a boolean even though the DataTable schema declares it int.
            workStruct.CaseProjectionQualifierId = PhdAdoClass.GetInt32(0);
            workStruct.CaseCaseId = PhdAdoClass.GetInt32(1);
            workStruct.CorpQualifierId = PhdAdoClass.GetInt32(2);
            workStruct.ProjectionHasPrecedence = PhdAdoClass.GetBoolean(3);
            workStruct.RecompletionOffset = PhdAdoClass.GetInt32(4);
        }

        protected override void ListAddEventHandler(object sender, CaseProjectionQualifierStruc data)
        {
            // The next identity value is copied onto the newly added item before listeners are
            // told of the change.
            data.NextInsertedId = workList.NextInsertedId;
            PhdDbEventArgs<CaseProjectionQualifierStruc> eArgs =
                new PhdDbEventArgs<CaseProjectionQualifierStruc>(
                    data, "CaseProjectionQualifierList");
            evMgr.Fire<CaseProjectionQualifierEvEnum, PhdDbEventArgs<CaseProjectionQualifierStruc>>(
                    CaseProjectionQualifierEvEnum.CaseProjectionQualifierListChanged, this, eArgs);
            workList.ListDirty = true;
        }

        protected override void ListChangeEventHandler(object sender, CaseProjectionQualifierStruc data)
        {
            PhdDbEventArgs<CaseProjectionQualifierStruc> eArgs =
                new PhdDbEventArgs<CaseProjectionQualifierStruc>(
                    data, "CaseProjectionQualifierList");
            evMgr.Fire<CaseProjectionQualifierEvEnum, PhdDbEventArgs<CaseProjectionQualifierStruc>>(
                    CaseProjectionQualifierEvEnum.CaseProjectionQualifierListChanged, this, eArgs);
            // Items whose status became Delete are copied into DeletedList, which setAll sends
            // separately because its main loop skips Delete items.
            if (data.Status == PRIVARA.Common.RecordStatus.Delete)
            {
                WorkList.saveToDeleted(data);
            }
            workList.ListDirty = true;
        }

        protected override void ListDeleteEventHandler(object sender, CaseProjectionQualifierStruc data)
        {
            // Unlike the change handler, a removal only raises the deleted event and marks the
            // list dirty; nothing is saved to DeletedList here.
            PhdDbEventArgs<CaseProjectionQualifierStruc> eArgs =
                new PhdDbEventArgs<CaseProjectionQualifierStruc>(
                    data, "CaseProjectionQualifierList");
            evMgr.Fire<CaseProjectionQualifierEvEnum, PhdDbEventArgs<CaseProjectionQualifierStruc>>(
                    CaseProjectionQualifierEvEnum.CaseProjectionQualifierListDeleted, this, eArgs);
            workList.ListDirty = true;
        }

        protected void addRowToTable(
            CaseProjectionQualifierStruc struc)
        {
            // Adds five values with no status, unlike addRowToIUDTable, which adds Status as a
            // sixth value for RowAction.
            base.addRowToTable(
                new object[] { struc.CaseProjectionQualifierId,
                struc.CaseCaseId,
                struc.CorpQualifierId,
                struc.ProjectionHasPrecedence,
                struc.RecompletionOffset });
        }

        protected void buildTableSchema()
        {
            // Columns are declared in the same order as the value arrays in addRowToIUDTable; only
            // the Id column gets the extra true flag, and RowAction comes last to receive each
            // struc's Status.
            createDataTable("CaseProjectionQualifier");
            buildTableSchema("CaseProjectionQualifierId", "int", true);
            buildTableSchema("CaseCaseId", "int");
            buildTableSchema("CorpQualifierId", "int");
            buildTableSchema("ProjectionHasPrecedence", "int");
            buildTableSchema("RecompletionOffset", "int");
            buildTableSchema("RowAction", "int");
        }

        public void ImportData()
        {

            try
            {
                // Unlike setById, this always opens and always closes the connection and takes no
                // lock, so it should not run while the same ado is in use elsewhere.
                PhdAdoClass.openConnection();
                PhdAdoClass.ImportTable(TableName, "dbo.import_CaseProjectionQualifier");
            }
            catch (PhdDbException pdbe)
            {
                throw new PhdDbException(pdbe.Message);
            }
            finally
            {
                PhdAdoClass.closeConnection();
            }
        }

        /// <summary>
        /// Fills struc from passed ado
        /// </summary>
        internal CaseProjectionQualifierStruc fillWorkStruct(
            IPhdAdo ado)
        {
            // Returns a new struc instead of filling the shared workStruct, so reading through
            // this method leaves instance state untouched.
            CaseProjectionQualifierStruc struc = new CaseProjectionQualifierStruc();
            struc.CaseProjectionQualifierId = ado.GetInt32(0);
            struc.CaseCaseId = ado.GetInt32(1);
            struc.CorpQualifierId = ado.GetInt32(2);
            struc.ProjectionHasPrecedence = ado.GetBoolean(3);
            struc.RecompletionOffset = ado.GetInt32(4);
            return struc;
        }
        #endregion
    }
}
