/*
 * Reads and writes rows of the CaseGeneralPurpose table through a shared PhdAdoClass data-access
 * object and keeps a work list of the rows it has loaded. Read methods build a select from a key
 * struct, run it and merge the results into the shared work list. Writes go one of two ways.
 * setById sends a single row by its Status. setAll pushes the work list's pending deletes, then
 * changes, then inserts, each as a batch through a table-valued parameter. List add, change and
 * delete events fire through evMgr and mark the list dirty, and changed rows marked Delete are
 * queued for the next setAll. Public entry points take a per-instance lock because they share
 * PhdAdoClass parameters, TempOrderBy and the work list.
 */
namespace PRIVARA.PhdSql.Tables
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;

    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;

    using PRIVARA.EventManager;
    using PRIVARA.Common;
    #endregion

    /// <summary>
    /// Table class for CaseGeneralPurpose. The static readonly instance is created once by the type
    /// initializer against the default database, and CaseGeneralPurposeClassNewInstance creates
    /// separate instances bound to a named DAL label.
    /// </summary>
    public class CaseGeneralPurposeClass : phdSqlBaseTable<CaseGeneralPurposeStruc>
    {
        // static field to implement the 'singleton' pattern in C#
        private static readonly CaseGeneralPurposeClass instance = new CaseGeneralPurposeClass();
        /// <summary>
        /// Per-instance lock that serialises access to PhdAdoClass, TempOrderBy and the work list.
        /// C# locks are re-entrant, so the orderBy overloads can call getByPk or getByFk while
        /// already holding it.
        /// </summary>
        private object lockObj;

        #region Constructors

        // Constructors to be used for get all the rows from the DB (Factory construction)

        internal CaseGeneralPurposeClass()
            : base()
        { 
            // Must run before any query or batch write, because it sets the SQL text, the table id
            // and the DataTable schema the other methods rely on.
            setupSqlStatements();
            lockObj = new object();
        }

        internal CaseGeneralPurposeClass(string dalLabel)
            : base(dalLabel)
        { 
            // Same setup as the default constructor; only the DAL connection chosen by the base
            // constructor differs.
            setupSqlStatements(); 
            lockObj = new object();
        }
        #endregion

        #region Static public methods
        /// <summary>
        /// Get the singleton instance with default dataThread
        /// </summary>
        /// <returns>CaseGeneralPurposeClass instance, default database</returns>
        public static CaseGeneralPurposeClass CaseGeneralPurposeClassInstance
        {
            get { return instance; }
        }

        /// <summary>
        /// Get an instance using in a designated database
        /// </summary>
        /// <param name="dalLabel">As defined in the app.config files</param>
        /// <returns></returns>
        public static CaseGeneralPurposeClass CaseGeneralPurposeClassNewInstance(string dalLabel)
        {
            // Each call returns a new object with its own lock and work list, so it shares no
            // state with the singleton or with other instances.
            return new CaseGeneralPurposeClass(dalLabel);
        }
        #endregion

        #region Properties

        public int NextInsertedId
        {
            // Read straight from the base work list, so the value reflects that list's own counter
            // at the moment of the call.
            get { return WorkList.NextInsertedId; }
        }
        #endregion

        #region Base methods Overrides
        /// <summary>
        /// Get all rows from the Table. (Base methord override)
        /// </summary>
        /// <returns></returns>
        public override phdBaseListCl<CaseGeneralPurposeStruc> getAll() 
        {
            // getAll reuses the key query with a cleared struct. It returns every row only if
            // Clear leaves CaseCaseId negative, since buildPkWhereClause adds the key for any
            // value of 0 or more.
            CaseGeneralPurposeStruc struc = new CaseGeneralPurposeStruc();
            struc.Clear();

            return (getByPk(struc));
        }

        /// <summary>
        /// Base method override (required for use by phdBaseListCl)
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        public virtual phdBaseListCl<CaseGeneralPurposeStruc> getById(CaseGeneralPurposeStruc struc)
        {
            return (getByPk(struc));
        }

        /// <summary>
        /// Get a list from the Table from the 'pk'. (Base method overrride)
        /// </summary>
        /// <returns></returns>
        public override phdBaseListCl<CaseGeneralPurposeStruc> getByPk(CaseGeneralPurposeStruc struc)
        {
            // A fresh list for this call's results; the rows are then merged into the shared work
            // list as well.
            phdBaseListCl<CaseGeneralPurposeStruc> workList = new phdBaseListCl<CaseGeneralPurposeStruc>();

            lock (lockObj)
            {
                // Parameters left over from an earlier query on the shared ado object would
                // otherwise be sent with this select.
                PhdAdoClass.clearParameters();
                // An empty where string from buildPkWhereClause leaves the select unfiltered.
                buildPkSelectStatement(buildPkWhereClause(struc));

                try
                {
                    // The reader fills the local list first, and MergeLists then folds those rows
                    // into the shared work list.
                    BaseExecuteReader(workList);
                    MergeLists(workList);
                }
                catch (PhdDbException pDe)
                {
                    // Only the message is carried into the new exception, so callers see a
                    // PhdDbException with the same text.
                    throw new PhdDbException(pDe.Message);
                }
            }

            return (workList);

        }

        public virtual phdBaseListCl<CaseGeneralPurposeStruc> getByPk(CaseGeneralPurposeStruc struc,
        string orderBy)
        {
            phdBaseListCl<CaseGeneralPurposeStruc> workList;

            lock (lockObj)
            {
                // TempOrderBy is instance state read during the select, so it is set and cleared
                // inside the same lock as the query.
                TempOrderBy = orderBy;
                workList = getByPk(struc);
                TempOrderBy = string.Empty;
            }

            return (workList);
        }

        /// <summary>
        /// Builds a key-only struct for getByPk or getByCluster: the struct is cleared and only
        /// CaseCaseId is set, so only the key takes part in the where clause.
        /// </summary>
        public virtual CaseGeneralPurposeStruc primePkFields(int inCaseCaseId)
        {

            CaseGeneralPurposeStruc struc = new CaseGeneralPurposeStruc();
            struc.Clear();
            struc.CaseCaseId = inCaseCaseId;
            return (struc);

        }
        /// <summary>
        /// Base method override (required for use by phdBaseListCl)
        /// </summary>
        /// <param name="struc"></param>
        /// <returns></returns>
        /// 
        public override phdBaseListCl<CaseGeneralPurposeStruc> getByCluster(CaseGeneralPurposeStruc struc)
        {
            // The cluster key is the primary key here, so a cluster read is the same query as a
            // key read.
            return (this.getByPk(struc));
        }

        internal virtual phdBaseListCl<CaseGeneralPurposeStruc> getByCluster(IPhdAdo ado, CaseGeneralPurposeStruc struc)
        {
            phdBaseListCl<CaseGeneralPurposeStruc> workList;
            lock (lockObj)
            {
                // The caller's ado object is swapped in for the duration of the read. The finally
                // block restores the previous one even if the query throws, so later calls on this
                // instance use their usual connection.
                IPhdAdo tmpAdo = PhdAdoClass;
                PhdAdoClass = ado;
                try
                {
                    workList = this.getByCluster(struc);
                }
                finally
                {
                    PhdAdoClass = tmpAdo;
                }
            }

            return (workList);
        }

        /// <summary>
        /// Consumes a reader the caller has already executed on its own ado object, adding each row
        /// to the shared work list. No SQL is built or run here.
        /// </summary>
        internal void readRows(IPhdAdo ado)
        {

            lock (lockObj)
            {
                IPhdAdo tmpAdo = PhdAdoClass;
                PhdAdoClass = ado;
                try
                {
                // Each Read advances one row until it returns false. fillWorkStruct reads columns
                // from PhdAdoClass, which is why the caller's ado has been swapped in.
                while (ado.Read())
                {
                    fillWorkStruct();
                    // workStruct is the single buffer filled by fillWorkStruct; AddFromRead
                    // receives it for each row before the next Read overwrites it.
                    WorkList.AddFromRead(workStruct);
                }
                }
                finally
                {
                    PhdAdoClass = tmpAdo;
                }
            }

        }

        public virtual phdBaseListCl<CaseGeneralPurposeStruc> getByCluster(CaseGeneralPurposeStruc struc,
        string orderBy)
        {
            phdBaseListCl<CaseGeneralPurposeStruc> workList;

            lock (lockObj)
            {
                TempOrderBy = orderBy;
                workList = getByCluster(struc);
                TempOrderBy = string.Empty;
            }

            return (workList);
        }

        public virtual CaseGeneralPurposeStruc primeClusterFields(int inCaseCaseId)
        {

            // The cluster key and the primary key are both CaseCaseId, so the same primed struct
            // serves both.
            return (this.primePkFields(inCaseCaseId));

        } 

        /// <summary>
        /// Select rows by foreign key. (Base method overrride)
        /// </summary>
        /// <returns></returns>
        public virtual phdBaseListCl<CaseGeneralPurposeStruc> getByFk(CaseGeneralPurposeStruc struc)
        {

            // Unlike the key query, the foreign-key filter only applies when CaseCaseId is above
            // 0. For example, CaseCaseId 0 gives an unfiltered select of all rows here, but a
            // CaseCaseId = 0 filter in getByPk.
            phdBaseListCl<CaseGeneralPurposeStruc> workList = 
                     new phdBaseListCl<CaseGeneralPurposeStruc>();
            lock (lockObj)
            {
                StringBuilder sb = new StringBuilder();

                PhdAdoClass.clearParameters();
                // addFkToWhereClause also appends CaseCaseId to TempOrderBy when it adds the
                // filter, so it must run before the select is built.
                addFkToWhereClause(sb, struc);

                buildFkSelect(sb);

                try
                {
                    BaseExecuteReader(workList);
                    MergeLists(workList);
                }
                catch (PhdDbException pDe)
                {
                    throw new PhdDbException(pDe.Message);
                }
                // Clears any order-by text that addFkToWhereClause or the orderBy overload set, so
                // the next query starts without it.
                TempOrderBy = string.Empty;
            }

            return (workList);

        }

        public virtual phdBaseListCl<CaseGeneralPurposeStruc> getByFk(CaseGeneralPurposeStruc struc, 
                                                                      string orderBy)
        {

            phdBaseListCl<CaseGeneralPurposeStruc> workList;
            lock (lockObj)
            {
                // The caller's order-by is placed in TempOrderBy before getByFk runs, and
                // addFkToWhereClause appends CaseCaseId to it.
                TempOrderBy = orderBy;

                workList = getByFk(struc);
                TempOrderBy = string.Empty;
            }

            return (workList);
        }
        public override CaseGeneralPurposeStruc setById(CaseGeneralPurposeStruc struc)
        {

            // Writes one row according to its Status. A Clean row is returned unchanged with no
            // database access. Insert runs without a transaction of its own, while Change and
            // Delete each open one. Any other status throws.
            bool connectionOpened = false;
            bool transactionOpened = false;
            // For a Delete this empty struct is what gets returned, because deleteRow returns
            // nothing.
            CaseGeneralPurposeStruc retReferenceStruc = new CaseGeneralPurposeStruc();

            // Check the status field of the structure
            // If UnChanted, go back with nothing to do
            if (struc.Status == RecordStatus.Clean)
                return (struc);


            // If the connectiion is not open, then open it now
            // and mark it to be closed upon return.
            if (PhdAdoClass.State != ConnectionState.Open)
            {
                // The connection is opened here only when it was closed. connectionOpened records
                // that, so the finally block closes just what this call opened and leaves a
                // caller's open connection alone.
                PhdAdoClass.openConnection();
                connectionOpened = true;
            }

            try
            {
                switch (struc.Status)
                {
                    case RecordStatus.Insert:
                        retReferenceStruc = insertRow(struc);
                        break;

                    case RecordStatus.Change:
                        PhdAdoClass.BeginTransaction();
                        transactionOpened = true;
                        retReferenceStruc = updateRow(struc);
                        break;

                    case RecordStatus.Delete:
                        PhdAdoClass.BeginTransaction();
                        transactionOpened = true;
                        deleteRow(struc);
                        break;

                    default:
                        throw new PhdDbException("Invalid value for the RecordStatus field during an update of the Convention table.");
                }
            }
            catch (PhdDbException pExp)
            {
                throw new PhdDbException(pExp.Message);
            }
            finally
            {
                // The transaction is ended before the connection is closed, and both steps run
                // whether the write succeeded or threw.
                if (transactionOpened)
                    PhdAdoClass.EndTransaction();

                if (connectionOpened)
                    PhdAdoClass.closeConnection();
            }

            return (retReferenceStruc);

        }

        /// <summary>
        /// Sends every pending change in the work list as three batches. When the connection is
        /// already open, no transaction is started here and the batches join whatever the caller
        /// has open.
        /// </summary>
        public override void setAll()
        {

            bool transactionOpened = false;

            lock (lockObj)
            {
                if (PhdAdoClass.State != ConnectionState.Open)
                {
                    PhdAdoClass.openConnection();
                    PhdAdoClass.BeginTransaction();
                    transactionOpened = true;
                }

                try
                {
                    // Deletes go first, then updates, then inserts. deleteAllFromList also checks
                    // the affected-row count and throws on a mismatch.
                    deleteAllFromList();
                    updateAllFromList();
                    insertAllFromList(); 
                }
                catch (PhdDbException pExp)
                {
                    // The failure is recorded on the ado object before the finally block calls
                    // EndTransaction.
                    PhdAdoClass.TransactionError = true;
                    throw new PhdDbException(pExp.Message);
                }
                finally
                {
                    // The connection is closed only when this call opened it together with its
                    // transaction.
                    if (transactionOpened)
                    {
                        PhdAdoClass.EndTransaction();
                        PhdAdoClass.closeConnection();
                    }
                }
            }
        }
        #endregion

        #region Where clause methods

        private string buildPkWhereClause(CaseGeneralPurposeStruc struc)
        {

            StringBuilder sb = new StringBuilder();

            // A negative CaseCaseId means no key filter, and 0 or any positive id is filtered. For
            // example, -1 returns an empty string and the select reads all rows.
            if (struc.CaseCaseId>=0) { addFieldToWhereClause<int>("CaseCaseId", sb, struc.CaseCaseId); }

            if (sb.Length > 0)
            {
                // The condition is wrapped in parentheses with surrounding spaces so it can be
                // joined to other select text.
                return " ("+sb.ToString()+") ";
            }
            else { return (string.Empty); }
        }

        private string buildClusterWhereClause(CaseGeneralPurposeStruc struc)
        {
            return (buildPkWhereClause(struc));
        }

        private void buildFkSelect(StringBuilder sb)
        {
            // An empty builder means addFkToWhereClause added no condition, so the select runs
            // without a where clause.
            if (sb.Length > 1)
            {
                // The order comes from DefaultOrderBy here.
                SqlStr = baseSelect + " where (" + sb.ToString() + ")" + DefaultOrderBy;
            }
            else
            {
                SqlStr = baseSelect + DefaultOrderBy;
            }
        }

        /// <summary>
        /// Virtual so a derived class can add more foreign-key conditions to the same builder.
        /// </summary>
        protected virtual void addFkToWhereClause(StringBuilder sb, CaseGeneralPurposeStruc struc)
        {

            if (struc.CaseCaseId > 0)
            {
                addFieldToWhereClause<int>("CaseCaseId", sb, struc.CaseCaseId);
                // The key column is added after any order-by already set. For example, TempOrderBy
                // "Latitude " becomes "Latitude, CaseCaseId", and an empty one becomes
                // "CaseCaseId".
                if (TempOrderBy.Length > 0) { TempOrderBy = TempOrderBy.Trim() + ", CaseCaseId"; }
                else { TempOrderBy = "CaseCaseId"; }
            }
        }

        #endregion

        
        #region Public Methods

        #endregion

        #region Private Methods

        #region Setup methods
        
        private void setupSqlStatements()
        {
            TableId = TableIdCl.TableId("CaseGeneralPurpose");
            TableName = "CaseGeneralPurpose";


            // The column order here is relied on by fillWorkStruct, which reads ordinals 0 to 10
            // in exactly this sequence.
            baseSelect = "select CaseCaseId, Latitude, Longitude,\r\n"
                           + " Location, Gradient, TubingInnerDiameter,\r\n"
                           + " TotalDepth, Azimuth, GasGather,\r\n OilGather, Area\r\n"
                           + "  from dbo.CaseGeneralPurpose";

                // Default orderby; used when the other orderBy property is set to Empty
            DefaultOrderBy   = " order by CaseGeneralPurpose.CaseCaseId";
            // Used when other order-by settings are empty; unlike DefaultOrderBy it names the
            // column without the table prefix.
            PkDefaultOrderBy = " order by CaseCaseId";

                // Used for key searches; primary and alternate.
            defaultWhere = "  where (CaseCaseId = @InCaseCaseId)";

            // Key range search using start and end parameters, both ends included.
            defaultRange = " where (CaseCaseId >= @StartCaseCaseId and CaseCaseId <= @EndCaseCaseId)";

            // Batch insert that copies every row of the table-valued parameter @InTable, column
            // for column, into the table.
            InsertRowsSql = "insert into dbo.CaseGeneralPurpose(\r\n"
                + "CaseCaseId, Latitude, Longitude, Location, \r\n"
                + "Gradient, TubingInnerDiameter, TotalDepth, Azimuth, \r\n"
                + "GasGather, OilGather, Area) \r\n"
                + "select \r\n"
                + "inTbl.CaseCaseId, inTbl.Latitude, inTbl.Longitude, inTbl.Location, \r\n"
                + "inTbl.Gradient, inTbl.TubingInnerDiameter, inTbl.TotalDepth, inTbl.Azimuth, \r\n"
                + "inTbl.GasGather, inTbl.OilGather, inTbl.Area from @InTable as inTbl";

            // Batch update that joins the table-valued parameter on CaseCaseId. Only rows whose
            // key already exists in the table are changed.
            UpdateRowsSql = "update dbo.CaseGeneralPurpose\r\n set "
                + "CaseCaseId = inTbl.CaseCaseId, \r\n"
                + "Latitude = inTbl.Latitude, Longitude = inTbl.Longitude, \r\n"
                + "Location = inTbl.Location, Gradient = inTbl.Gradient, \r\n"
                + "TubingInnerDiameter = inTbl.TubingInnerDiameter, TotalDepth = inTbl.TotalDepth, \r\n"
                + "Azimuth = inTbl.Azimuth, GasGather = inTbl.GasGather, \r\n"
                + "OilGather = inTbl.OilGather, Area = inTbl.Area\r\n"
                + " from dbo.CaseGeneralPurpose\r\n"
                + " inner join @inTable inTbl on \r\n"
                + "dbo.CaseGeneralPurpose.CaseCaseId = inTbl.CaseCaseId";

            // Batch delete by key. Only CaseCaseId needs to be present in the rows sent, which is
            // what addDeleteToRowTable supplies.
            DeleteRowsSql = "delete dbo.CaseGeneralPurpose\r\n"
                + " from dbo.CaseGeneralPurpose\r\n"
                + " inner join @inTable inTbl on \r\n"
                + "dbo.CaseGeneralPurpose.CaseCaseId = inTbl.CaseCaseId";
            // Builds the DataTable that the batch methods fill; its columns follow the same order
            // as the row arrays in addRowToTable.
            buildTableSchema();
        }

        private void insertAllFromList()
        {
            // Rows staged for an earlier batch are cleared so they are not sent again with this
            // one.
            PhdAdoClass.ClearRows();
            // Only work-list rows whose Status is Insert are staged.
            addListToTable(RecordStatus.Insert);
            PhdAdoClass.UpdateRows(TableTypeName, InsertRowsSql);
        }

        private void updateAllFromList()
        {
            PhdAdoClass.ClearRows();
            // Only rows whose Status is Change are staged for the join-based update.
            addListToTable(RecordStatus.Change);
            PhdAdoClass.UpdateRows(TableTypeName, UpdateRowsSql);
        }

        private void addListToTable(RecordStatus stat, int autoColNumber)
        {
            for (int ii = 0; ii < workList.Count; ii++)
            {
                if (workList[ii].Status == stat)
                {
                    addInsertRowToTable(workList[ii], autoColNumber);
                }
            }
        }

        /// <summary>
        /// Stages every work-list row that has the given status, with all eleven columns in schema
        /// order.
        /// </summary>
        private void addListToTable(RecordStatus stat)
        {
            for (int ii = 0; ii < workList.Count; ii++)
            {
                if (workList[ii].Status == stat)
                {
                    addRowToTable(workList[ii]);
                }
            }
        }
        /// <summary>
        /// Sends the deleted-rows list as one batch, checks that the database removed exactly that
        /// many rows, and only then empties the list. If the counts differ the exception leaves
        /// DeletedList intact. With no pending deletes the expected count is 0.
        /// </summary>
        private void deleteAllFromList()
        {
            int verifyRowsAffected;
            int listCount = 0;

            PhdAdoClass.ClearRows();

            // Add the deleted list first
            listCount += WorkList.DeletedList.Count;
            // DeletedList holds rows that ListChangeEventHandler saved with Delete status; they
            // are no longer in the main work list.
            for (int ii = 0; ii < WorkList.DeletedList.Count; ii++)
            {
                addDeleteToRowTable(WorkList.DeletedList[ii]);
            }

            // DeleteRows returns the rows the database removed; for example, 3 queued keys with
            // only 2 matching rows gives 2 against 3 and throws.
            verifyRowsAffected = PhdAdoClass.DeleteRows(TableTypeName, DeleteRowsSql); 
            if (verifyRowsAffected != listCount)
            {
                throw new PhdDbException("Number of rows do not match");
            }

            WorkList.DeletedList.Clear();
        }
        #endregion

        #region Fill methods

        /// <summary>
        /// Fill the struc with the current database row (Required, overidden
        /// from the base class).
        /// </summary>
        protected override void fillWorkStruct()
        {

            // Reads the current reader row into workStruct by ordinal, so the indexes must follow
            // the baseSelect column list. The three text columns are trimmed of surrounding
            // whitespace.
            workStruct.CaseCaseId = PhdAdoClass.GetInt32(0);
            workStruct.Latitude = PhdAdoClass.GetDouble(1);
            workStruct.Longitude = PhdAdoClass.GetDouble(2);
            workStruct.Location = PhdAdoClass.GetString(3).Trim();
            workStruct.Gradient = PhdAdoClass.GetDouble(4);
            workStruct.TubingInnerDiameter = PhdAdoClass.GetDouble(5);
            workStruct.TotalDepth = PhdAdoClass.GetDouble(6);
            workStruct.Azimuth = PhdAdoClass.GetDouble(7);
            workStruct.GasGather = PhdAdoClass.GetString(8).Trim();
            workStruct.OilGather = PhdAdoClass.GetString(9).Trim();
            workStruct.Area = PhdAdoClass.GetDouble(10);
        }
        #endregion

        #endregion

        #region Insert, Update, Delete methods

        public CaseGeneralPurposeStruc insertRow(CaseGeneralPurposeStruc struc)
        {
            lock (lockObj)
            {
                // The single-row insert, update and delete wrappers take the lock and pass the
                // instance's own PhdAdoClass to the overloads that accept an ado object.
                return (this.insertRow(struc, PhdAdoClass));
            }
        }

        public CaseGeneralPurposeStruc updateRow(CaseGeneralPurposeStruc struc)
        {
            lock (lockObj)
            {
                return (this.updateRow(struc, PhdAdoClass));
            }
        }

        public void deleteRow(CaseGeneralPurposeStruc struc)
        {
            lock (lockObj)
            {
                this.deleteRow(struc, PhdAdoClass);
            }
        }

        /// <summary>
        /// Insert a new row into the table from the given work struct (single row).
        /// </summary>
        /// <param name="struc"></param>
        /// <param name="ado"></param>
        /// <returns>An empty work struct.</returns>
        public CaseGeneralPurposeStruc insertRow(CaseGeneralPurposeStruc struc, IPhdAdo ado)
        {
            // An empty struct is returned; the inserted values are not read back from the
            // database.
            CaseGeneralPurposeStruc retStruct = new CaseGeneralPurposeStruc();

            try 
            {
                // The stored procedure receives the values positionally, in the same column order
                // as the table schema.
                ado.callSp("Ins_CaseGeneralPurpose",
                            new object[] { struc.CaseCaseId,struc.Latitude,struc.Longitude,struc.Location,struc.Gradient,struc.TubingInnerDiameter,struc.TotalDepth,struc.Azimuth,struc.GasGather,struc.OilGather,struc.Area });
            }
            catch (PhdDbException pExp) 
            {
                // The failure is flagged on the ado object that was used, so a transaction running
                // on it can see the error.
                ado.TransactionError = true;
                throw new PhdDbException(pExp.Message);
            }
            return (retStruct);

        }

        /// <summary>
        /// Update a row into the table from the given work struct (single row).
        /// </summary>
        /// <param name="struc"></param>
        /// <returns>The updated work struct.</returns>
        public CaseGeneralPurposeStruc updateRow(CaseGeneralPurposeStruc struc, IPhdAdo ado)
        {
            #region SQL string

            // Updates every non-key column of one row, located by its CaseCaseId.
            string sqlStr = "update dbo.CaseGeneralPurpose set latitude = @InLatitude, \r\n" +
"longitude = @InLongitude, \r\n" +
"location = @InLocation, \r\n" +
"gradient = @InGradient, \r\n" +
"tubingInnerDiameter = @InTubingInnerDiameter, \r\n" +
"totalDepth = @InTotalDepth, \r\n" +
"azimuth = @InAzimuth, \r\n" +
"gasGather = @InGasGather, \r\n" +
"oilGather = @InOilGather, \r\n" +
"area = @InArea\r\n" +
" where(caseCaseId = @InCaseCaseId)";

            #endregion

            CaseGeneralPurposeStruc returnStruc = new CaseGeneralPurposeStruc();
            try
            {
                // Parameters from an earlier command on the same ado object are removed first.
                ado.clearParameters();
                ado.AddInputParameter<double>("InLatitude", struc.Latitude);
                ado.AddInputParameter<double>("InLongitude", struc.Longitude);
                ado.AddInputParameter<string>("InLocation", struc.Location);
                ado.AddInputParameter<double>("InGradient", struc.Gradient);
                ado.AddInputParameter<double>("InTubingInnerDiameter", struc.TubingInnerDiameter);
                ado.AddInputParameter<double>("InTotalDepth", struc.TotalDepth);
                ado.AddInputParameter<double>("InAzimuth", struc.Azimuth);
                ado.AddInputParameter<string>("InGasGather", struc.GasGather);
                ado.AddInputParameter<string>("InOilGather", struc.OilGather);
                ado.AddInputParameter<double>("InArea", struc.Area);
                ado.AddInputParameter<int>("IncaseCaseId", struc.CaseCaseId);

                // Execute the SQL and check for and update errors.
                int rowsAffected = ado.ExecuteNonQuery(sqlStr);
                // Zero affected rows means no row with that key exists. That case is treated as an
                // error and thrown, and the catch below flags the ado object again before
                // rethrowing.
                if (rowsAffected <= 0)
                {
                    ado.TransactionError = true;
                    throw new PhdDbException("No rows updated");
                }


                // Change the status of the row in the array
                returnStruc = struc;
                // After a successful update the row is marked Clean and written back into the work
                // list at the entry for struc, so a later setAll does not send it again.
                returnStruc.Status = RecordStatus.Clean;
                workList[struc] = returnStruc;
            }
            catch (PhdDbException pExp)
            {
                ado.TransactionError = true;
                throw new PhdDbException(pExp.Message);
            }
            return (returnStruc);

        }

        /// <summary>
        /// Delete the designated row.
        /// </summary>
        /// <param name="struc"></param>
        private void deleteRow(CaseGeneralPurposeStruc struc, IPhdAdo ado)
        {
            #region SQL String

        // Deletes the single row with the given CaseCaseId; on success the row is also removed
        // from the shared work list.
        string sqlStr = "delete from dbo.CaseGeneralPurpose\r\n" +
" where(caseCaseId = @InCaseCaseId)";

            #endregion

            try
            {
                ado.clearParameters();
                ado.AddInputParameter<int>("InCaseCaseId", struc.CaseCaseId);
                // Execute the SQL and check for and update errors.
                int rowsAffected = ado.ExecuteNonQuery(sqlStr);
                // Zero affected rows means the key was not found; that is flagged and thrown in
                // the same way as in updateRow.
                if (rowsAffected <= 0)
                {
                    ado.TransactionError = true;
                    throw new PhdDbException("No rows deleted");
                }

                // Delete the row from the array
                WorkList.Remove(struc);
            }
            catch (PhdDbException pExp)
            {
                ado.TransactionError = true;
                throw new PhdDbException(pExp.Message);
            }
            return;
        }
        #endregion

        // Event handlers

        #region Event handlers
        /// <summary>
        /// Handle the 'add' event from the list
        /// </summary>
        /// <param name="sender">Should be the list object</param>
        /// <param name="data">The added structure</param>
        protected override void ListAddEventHandler(object sender, CaseGeneralPurposeStruc data)
        {
                // Add the appropriate class instance to the event handler argument

            data.NextInsertedId = workList.NextInsertedId;

                // Instantiate the event handler event argument
            PhdDbEventArgs<CaseGeneralPurposeStruc> eArg =
                        new PhdDbEventArgs<CaseGeneralPurposeStruc>(data, "CaseGeneralPurposeList");
                
                // Fire all event handlers registered with the event (See Events.cs)
            evMgr.Fire(CaseGeneralPurposeEvEnum.CaseGeneralPurposeListChanged, this, eArg);
            // After stamping the added row with the list's next inserted id and firing the
            // list-changed event, the list is marked dirty.
            workList.ListDirty = true;
        }


        /// <summary>
        /// Fires the list-changed event for an edited row. When its status is Delete, the row is
        /// moved into the deleted list so deleteAllFromList can send it with the next setAll.
        /// </summary>
        protected override void ListChangeEventHandler(object sender, CaseGeneralPurposeStruc data)
        {
            PhdDbEventArgs<CaseGeneralPurposeStruc> eArg =
                        new PhdDbEventArgs<CaseGeneralPurposeStruc>(data, "CaseGeneralPurposeList");

            evMgr.Fire(CaseGeneralPurposeEvEnum.CaseGeneralPurposeListChanged, this, eArg);

            // Rows with any other status stay in the work list and are picked up by their status
            // during setAll.
            if (data.Status == RecordStatus.Delete)
            {
                base.WorkList.saveToDeleted(data);
            }
            workList.ListDirty = true;
        }

        /// <summary>
        /// Fires the list-deleted event with the removed row and marks the list dirty; it does not
        /// queue the row for a database delete.
        /// </summary>
        protected override void ListDeleteEventHandler(object sender, CaseGeneralPurposeStruc data)
        {
            PhdDbEventArgs<CaseGeneralPurposeStruc> eArg =
                        new PhdDbEventArgs<CaseGeneralPurposeStruc>(data, "CaseGeneralPurposeList");

            evMgr.Fire(CaseGeneralPurposeEvEnum.CaseGeneralPurposeListDeleted, this, eArg);
            workList.ListDirty = true;
        }        
        #endregion

        // Helper methods

        protected void addDeleteToRowTable(CaseGeneralPurposeStruc struc)
        {
            // Delete batches need only the key, so the staged row holds just CaseCaseId.
            addRowToTable(
                             new object[] { struc.CaseCaseId });
        }

        protected void addInsertRowToTable(CaseGeneralPurposeStruc struc, int autoColNumber)
        {
            // Stages all eleven columns plus the autoColNumber argument through the base overload.
            base.addRowToTable(
                             new object[] { struc.CaseCaseId, struc.Latitude, struc.Longitude, struc.Location, struc.Gradient, struc.TubingInnerDiameter, struc.TotalDepth, struc.Azimuth, struc.GasGather, struc.OilGather, struc.Area }, autoColNumber);
        }

        protected void addRowToTable(CaseGeneralPurposeStruc struc)
        {
            // Stages all eleven columns in the same order as buildTableSchema defines them.
            addRowToTable(
                             new object[] { struc.CaseCaseId, struc.Latitude, struc.Longitude, struc.Location, struc.Gradient, struc.TubingInnerDiameter, struc.TotalDepth, struc.Azimuth, struc.GasGather, struc.OilGather, struc.Area });
        }

        protected void buildTableSchema()
        {
            // Column names and types are declared in the order the row arrays supply values, and
            // the batch SQL expects these names.
            createDataTable("CaseGeneralPurpose");
            buildTableSchema("CaseCaseId", "int");
            buildTableSchema("Latitude", "double");
            buildTableSchema("Longitude", "double");
            buildTableSchema("Location", "string");
            buildTableSchema("Gradient", "double");
            buildTableSchema("TubingInnerDiameter", "double");
            buildTableSchema("TotalDepth", "double");
            buildTableSchema("Azimuth", "double");
            buildTableSchema("GasGather", "string");
            buildTableSchema("OilGather", "string");
            buildTableSchema("Area", "double");
        }

        public void ImportData()
        {
            try
            {
                // Opens the connection unconditionally for the import and closes it in the finally
                // block, even if the import throws.
                PhdAdoClass.openConnection();
                // Hands the table name and the import object name to PhdAdoClass.ImportTable.
                PhdAdoClass.ImportTable(TableName, "dbo.import_CaseGeneralPurpose");

            }
            catch (PhdDbException pde)
            {
                throw new PhdDbException(pde.Message);
            }

            finally
            {
                PhdAdoClass.closeConnection();
            }
        }

        public CaseGeneralPurposeStruc updateDeletetRow(CaseGeneralPurposeStruc struc, IPhdAdo ado)
        {
            return (new CaseGeneralPurposeStruc());
        }
    }
}
