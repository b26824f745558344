#region Using

using System;
using System.Collections.Generic;
using System.Data;
using System.Text;


using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.EventManager;

#endregion

namespace PRIVARA.PhdSql.Tables
{
    using Base;

    /// <summary>
    /// Contains routines for manipulating Cases.ProductProjection table
    /// </summary>
    public class CaseProductProjectionClass : phdSqlBaseTable<CaseProductProjectionStruc>
    {

        #region Class Constructors

        internal CaseProductProjectionClass()
        {
            setupSqlStatements();
            lockObj = new object();
        }

        internal CaseProductProjectionClass(string dalLabel) : base(dalLabel)
        {
            setupSqlStatements();
            lockObj = new object();
        }

        #endregion

        #region Class Properties

        /// <summary>
        /// Returns singleton pattern for the class
        /// </summary>
        public static CaseProductProjectionClass CaseProductProjectionClassInstance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Returns a instance of the class using the dalLabel as 
        /// a constructor.
        /// </summary>
        /// <param name="dalLabel">string containing connection string label in app.config/client.config file</param>
        /// <returns>new database object</returns>
        public static CaseProductProjectionClass CaseProductProjectionClassNewInstance(string dalLabel)
        {
            return new CaseProductProjectionClass(dalLabel);
        }

        /// <summary>
        /// Gets the next inserted number.
        /// </summary>
        public int NextInsertedId => WorkList.NextInsertedId;

        #endregion

        #region Public


        /// <summary>
        /// Gets all rows from the table.
        /// </summary>
        /// <returns>list with all table rows</returns>
        public override phdBaseListCl<CaseProductProjectionStruc> getAll()
        {
            CaseProductProjectionStruc struc = new CaseProductProjectionStruc();

            // A cleared struct is used as the key so the primary key test can leave the where
            // clause empty and return every row.
            struc.Clear();
            return getByPk(struc);
        }

        /// <summary>
        /// Gets all rows that match the primary key sort order
        /// for the structure passed to the method. Populated key 
        /// fields are used in the query.
        /// </summary>
        /// <param name="struc">structure containing data</param>
        /// <returns>list with all populated key fields for each matching table row</returns>
        public virtual phdBaseListCl<CaseProductProjectionStruc> getById(CaseProductProjectionStruc struc)
        {
            return getByPk(struc);        
        }


        /// <inheritdoc />
        /// <summary>
        /// Gets all rows that match the primary key sort order
        /// for the structure passed to the method. Populated key 
        /// fields are used in the query.
        /// </summary>
        /// <param name="struc">structure containing data</param>
        /// <returns>list with all populated key fields for each matching table row</returns>
        public override phdBaseListCl<CaseProductProjectionStruc> getByPk(CaseProductProjectionStruc struc)
        {
            phdBaseListCl<CaseProductProjectionStruc> retList = new phdBaseListCl<CaseProductProjectionStruc>();
            lock (lockObj)
            {

                // Parameters from any earlier query on this shared ado are cleared before the new
                // where clause adds its own.
                PhdAdoClass.clearParameters();

                buildPkSelectStatement(buildPkWhereClause(struc));
                try
                {

                    BaseExecuteReader(retList);
                    // Read rows are merged into the instance's work list as well as returned to
                    // the caller.
                    MergeLists(retList);
                }
                catch (PhdDbException e)
                {
                    // Only the message is kept when the exception is rethrown; the original stack
                    // trace and any inner exception are lost.
                    throw new PhdDbException(e.Message);
                }
            }
            return retList;
        }


        /// <summary>
        /// Gets all rows that match the primary key sort order
        /// for the structure passed to the method. Populated key 
        /// fields are used in the query. The orderBy string contains
        /// the order list for sorting.
        /// </summary>
        /// <param name="struc">structure containing data</param>
        /// <param name="orderBy">the string containing the column list to order by</param>
        /// <returns>list with all populated key fields for each matching table row</returns>
        public virtual phdBaseListCl<CaseProductProjectionStruc> getByPk(CaseProductProjectionStruc struc, string orderBy)
        {
            phdBaseListCl<CaseProductProjectionStruc> retList;
            lock (lockObj)
            {
                // The order list is held only for the length of the inner call and cleared
                // afterwards, so it does not carry over into later queries; the lock is
                // re-entrant, so the nested lock in getByPk does not block.
                TempOrderBy = orderBy;
                retList = getByPk(struc);
                TempOrderBy = String.Empty;
            }
            return retList;
        }

        /// <summary>
        /// Fills in the primary key fields of the structure. This does not 
        /// fill in the other fields.
        /// </summary>
        /// <param name="inCaseProductProjectionId">int with input value</param>
        /// <returns>struc with fields that make up the primary key filled in</returns>
        public virtual CaseProductProjectionStruc primePkFields(int inCaseProductProjectionId)
        {
            CaseProductProjectionStruc struc = new CaseProductProjectionStruc();

            struc.Clear();
            struc.CaseProductProjectionId = inCaseProductProjectionId;
            return struc;
        }

        /// <inheritdoc />
        /// <summary>
        /// Gets all rows that match the partial key sort order
        /// for the structure passed to the method. Populated key 
        /// fields are used in the query.
        /// </summary>
        /// <param name="struc">structure containing data</param>
        /// <returns>list with all populated key fields for each matching table row</returns>
        public override phdBaseListCl<CaseProductProjectionStruc> getByCluster(CaseProductProjectionStruc struc)
        {

            phdBaseListCl<CaseProductProjectionStruc> retList = new phdBaseListCl<CaseProductProjectionStruc>();

            lock (lockObj)
            {
                PhdAdoClass.clearParameters();

                buildClusterSelectStatement(buildClusterWhereClause(struc));
                try
                {

                    BaseExecuteReader(retList);
                    MergeLists(retList);
                }
                catch (PhdDbException e)
                {
                    throw new PhdDbException(e.Message);
                }
            }
            return retList;
        }

        /// <summary>
        /// Builds the list from the ado passed in.
        /// </summary>
        /// <param name="ado">IPhdAdo with state information to build the list from</param>
        /// <param name="struc">structure containing data</param>
        /// <returns>list with all populated key fields for each matching table row</returns>
        internal virtual phdBaseListCl<CaseProductProjectionStruc> getByCluster(IPhdAdo ado, CaseProductProjectionStruc struc)
        {
            // The instance's own ado is swapped out for the call, under the lock, and put back
            // afterwards even if getByCluster throws.
            phdBaseListCl<CaseProductProjectionStruc> list;
            lock (lockObj)
            {
                IPhdAdo tempAdo = PhdAdoClass;
                PhdAdoClass = ado;
                try
                {
                    list = getByCluster(struc);
                }
                finally
                {
                    PhdAdoClass = tempAdo;
                }
            }
            return list;
        }

        internal phdBaseListCl<CaseProductProjectionStruc> readRows(IPhdAdo ado)
        {
            phdBaseListCl<CaseProductProjectionStruc> retList = new phdBaseListCl<CaseProductProjectionStruc>();
            lock (lockObj)
            {
                // Rows are read from a reader the caller has already run; this method issues no
                // query of its own.
                IPhdAdo tempAdo = PhdAdoClass;
                PhdAdoClass = ado;
                try
                {
                while (PhdAdoClass.Read())
                {
                    fillWorkStruct();
                    retList.AddFromRead(workStruct);
                }
                MergeLists(retList);
                // The original ado is put back after MergeLists, or when reading throws.
                }
                finally
                {
                    PhdAdoClass = tempAdo;
                }
            }
            return retList;
        }



        /// <summary>
        /// Gets all rows that match the partial key sort order
        /// for the structure passed to the method. Populated key 
        /// fields are used in the query. The orderBy string contains
        /// the orderBy list for the sorting.
        /// </summary>
        /// <param name="struc">structure containing data</param>
        /// <param name="orderBy">the string containing the column list to order by</param>
        /// <returns>list with all populated key fields for each matching table row</returns>
        public virtual phdBaseListCl<CaseProductProjectionStruc> getByCluster(CaseProductProjectionStruc struc, string orderBy)
        {
            phdBaseListCl<CaseProductProjectionStruc> retList;
            lock (lockObj)
            {
                // The order list is set just for this call and then cleared, as in the getByPk
                // overload.
                TempOrderBy = orderBy;
                retList = getByCluster(struc);
                TempOrderBy = String.Empty;
            }
            return retList;
        }

        /// <summary>
        ///  Gets all rows that match the foreign key in the structure
        ///  sorted in partial key order.  Populated fields in the
        ///  structure are used in the query.
        /// </summary>
        /// <param name="struc">structure containing data</param>
        /// <returns>list with all populated key fields for each matching table row</returns>
        public virtual phdBaseListCl<CaseProductProjectionStruc> getByFk(CaseProductProjectionStruc struc)
        {
            phdBaseListCl<CaseProductProjectionStruc> retList = new phdBaseListCl<CaseProductProjectionStruc>();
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
                // Clearing TempOrderBy here stops the qualifier column appended in
                // addFkToWhereClause from leaking into the next query run on this instance.
                TempOrderBy = String.Empty;
            }
            return retList;
        }

        /// <summary>
        ///  Gets all rows that match the foreign key in the structure
        ///  sorted in the order criteria given in the orderBy parameter.  
        ///  Populated fields in the structure are used in the query.
        /// </summary>
        /// <param name="struc">structure containing data</param>
        /// <param name="orderBy">the string containing the column list to order by</param>
        /// <returns>list with all populated key fields for each matching table row</returns>
        public virtual phdBaseListCl<CaseProductProjectionStruc> getByFk(CaseProductProjectionStruc struc, string orderBy)
        {
            phdBaseListCl<CaseProductProjectionStruc> retList;
            lock (lockObj)
            {
                // The order list is cleared here and also inside getByFk, so either path leaves it
                // empty for the next query.
                TempOrderBy = orderBy;
                retList = getByFk(struc);
                TempOrderBy = String.Empty;
            }
            return retList;
        }


        /// <summary>
        /// If the input RecordStatus is set to Added, or Modified then 
        /// that input struct is added or updated to the database. All other structs have
        /// no action. Primarily used by Ado lists.
        /// </summary>
        /// <param name="struc">struct used to set the Status</param>
        /// <returns>The incoming struct along with the identity return.</returns>
        public override CaseProductProjectionStruc setById(CaseProductProjectionStruc struc)
        {
            bool tempConn = false;
            CaseProductProjectionStruc retStruct = new CaseProductProjectionStruc();

            const string iudTable = "IUD_CaseProductProjectionTable";

            lock (lockObj)
            {
                try
                {
                    // ADO for SQL Server opens and closes. Conditional check, used in
                    // case it changes later to keep open.
                    if (PhdAdoClass.State != ConnectionState.Open)
                    {
                        PhdAdoClass.openConnection();
                        tempConn = true;
                    }

                    PhdAdoClass.ClearRows();

                    addRowToIUDTable(struc);
                    // Only added rows read back an identity value; changed and deleted rows use
                    // the call that returns nothing.
                    if (struc.Status == RecordStatus.Insert)
                    {
                        LastAutoInc = PhdAdoClass.IUD_TableWithId("IUD_CaseProductProjection", iudTable);
                    }
                    else
                    {
                        PhdAdoClass.IUD_Table("IUD_CaseProductProjection", iudTable);
                    }
                    // retStruct refers to the caller's struct rather than a copy when the struct
                    // type is a reference type; the id and status changes below then show through
                    // the argument as well.
                    retStruct = struc;
                    // The new identity is copied into the returned struct so later saves of the
                    // same row update it rather than insert it again.
                    if (struc.Status == RecordStatus.Insert)
                    {
                        retStruct.CaseProductProjectionId = LastAutoInc;
                    }

                    // Resetting the status marks the row as saved, so a repeated setAll or setById
                    // does not write it twice.
                    retStruct.Status = RecordStatus.Clean;

                }
                // Catch DbException and wrap it.
                catch (PhdDbException e)
                {
                    throw new PhdDbException(e.Message);
                }

                // close if the state was closed when entering method.
                finally
                {
                    if (tempConn)
                    {
                        PhdAdoClass.closeConnection();
                    }
                }
            }

            return retStruct;
        }

        /// <summary>
        /// This overload runs against the caller's ado and neither opens nor closes a connection,
        /// so the caller owns the connection and any transaction around it.
        /// </summary>
        internal virtual CaseProductProjectionStruc setById(IPhdAdo ado, CaseProductProjectionStruc struc)
        {
            CaseProductProjectionStruc retStruct = new CaseProductProjectionStruc();

            lock (lockObj)
            {
                try
                {
                    PhdAdoClass.ClearRows();

                    addRowToIUDTable(struc);
                    if (struc.Status == RecordStatus.Insert)
                    {
                        // Rows are staged in this instance's WorkTable but sent through the passed
                        // ado as the "InTable" parameter.
                        LastAutoInc = ado.IUD_TableWithId("IUD_CaseProductProjection", "InTable", PhdAdoClass.WorkTable);
                    }
                    else
                    {
                        ado.IUD_Table("IUD_CaseProductProjection", "InTable", PhdAdoClass.WorkTable, true);
                    }

                    retStruct = struc;
                    if (struc.Status == RecordStatus.Insert)
                    {
                        retStruct.CaseProductProjectionId = LastAutoInc;
                    }
                    retStruct.Status = RecordStatus.Clean;
                }
                // Catch DbException and wrap it.
                catch (PhdDbException e)
                {
                    throw new PhdDbException(e.Message);
                }
            }
            return retStruct;
        }

        /// <inheritdoc />
        /// <summary>
        /// Adds/Modifies/Deletes all rows based on the status for the structure. 
        /// Primarily used in ado lists.
        /// </summary>
        public override void setAll()
        {
            bool TempConn = false;

            const string iudTable = "IUD_CaseProductProjectionTable";

            lock (lockObj)
            {
                try
                {
                    // ADO for SQL Server opens and closes. Conditional check, used in
                    // case it changes later to keep open.
                    if (PhdAdoClass.State != ConnectionState.Open)
                    {
                        PhdAdoClass.openConnection();
                        TempConn = true;
                    }

                    PhdAdoClass.ClearRows();
                    // Deleted rows are skipped in this loop and unchanged rows are never sent, so
                    // each changed row reaches the IUD table once and the deleted list below
                    // supplies the delete actions.
                    for (int i = 0; i < workList.Count; i++)
                    {
                        // deleted rows are written from the deleted list below
                        if (workList[i].Status == RecordStatus.Delete)
                        {
                            continue;
                        }
                        else if (workList[i].Status != RecordStatus.Clean)
                        {
                            addRowToIUDTable(workList[i]);
                        }
                    }
                    for (int i = 0; i < WorkList.DeletedList.Count; i++)
                    {
                        addRowToIUDTable(workList.DeletedList[i]);
                    }
                    // All added, changed and deleted rows go to the stored procedure in one call;
                    // with no changed rows an empty table is still sent.
                    PhdAdoClass.IUD_Table("IUD_CaseProductProjection", iudTable);
                }
                catch (PhdDbException e)
                {
                    // The transaction error flag is set before rethrowing so a caller sharing this
                    // connection can tell that the batch failed.
                    PhdAdoClass.TransactionError = true;
                    throw new PhdDbException(e.Message);
                }
                finally
                {
                    // The connection is closed only when this method opened it, so a connection
                    // the caller already held open stays open.
                    if (TempConn)
                    {
                        PhdAdoClass.closeConnection();
                    }
                }
            }
        }


        /// <summary>
        /// Loads the input table row to the devart table defined in the 
        /// setById.  Primarily used in ado lists.
        /// </summary>
        /// <param name="struc">structure containing input values</param>
        protected void addRowToIUDTable(CaseProductProjectionStruc struc)
        {
            // Rows with no pending change are dropped here, so callers may pass any row without
            // checking its status first.
            if (struc.Status == RecordStatus.Clean)
            {
                return;
            }
            // Added rows pass a second argument of 0 to the base method; other rows use the
            // one-argument overload.
            if (struc.Status == RecordStatus.Insert)
            {
                base.addRowToTable(new object[]{struc.CaseProductProjectionId, struc.CaseProjectionQualifierId, struc.StartDateOffset, struc.QiOffset, struc.BeginCumOffset, 
                struc.Status}, 0);
            }
            else
            {
                base.addRowToTable(new object[]{struc.CaseProductProjectionId, struc.CaseProjectionQualifierId, struc.StartDateOffset, struc.QiOffset, struc.BeginCumOffset, 
                struc.Status});
            }
        }


        #endregion

        #region Private

        /// <summary>
        /// Builds the primary key where clause from the struc fields.
        /// </summary>
        /// <param name="struc">structure containing data</param>
        /// <returns>populated primary key where clause</returns>
        private string buildPkWhereClause(CaseProductProjectionStruc struc)
        {
            StringBuilder sb = new StringBuilder();

            // Zero passes this test, so a struct whose key is zero filters on
            // CaseProductProjectionId = 0; only a negative key leaves the clause empty and selects
            // all rows.
            if (struc.CaseProductProjectionId >= 0)
            {
                addFieldToWhereClause("CaseProductProjectionId", sb, struc.CaseProductProjectionId);
            }
            // An empty builder yields an empty string, which the select builder takes to mean no
            // where clause at all.
            return sb.Length > 0 ? " (" + sb + ") " : String.Empty;
        }

        /// <summary>
        /// Builds the cluster key where clause from the struc fields.
        /// </summary>
        /// <param name="struc">structure containing data</param>
        /// <returns>populated cluster key where clause</returns>
        private string buildClusterWhereClause(CaseProductProjectionStruc struc)
        {
            StringBuilder sb = new StringBuilder();

            // Unlike the primary key test, zero is excluded here, so a zero qualifier id gives an
            // empty clause and getByCluster returns all rows.
            if (struc.CaseProjectionQualifierId > 0)
            {
                addFieldToWhereClause("CaseProjectionQualifierId", sb, struc.CaseProjectionQualifierId);
            }
            return sb.Length > 0 ? " (" + sb + ") " : String.Empty;
        }

        /// <summary>
        /// Builds sql statement with foreign key where clause. If no 
        /// fields are populated then all rows are returned.
        /// </summary>
        /// <param name="sb">StringBuilder containing foreign key where clause</param>
        private void buildFkSelect(StringBuilder sb)
        {
            // The length test is "> 1", not "> 0", so a builder holding a single character is
            // treated as empty and the statement selects every row with only the default ordering.
            SqlStr = sb.Length > 1 ? baseSelect + " where (" + sb + ")" + DefaultOrderBy : baseSelect + DefaultOrderBy;
        }

        /// <summary>
        /// Builds sql statement with foreign key where clause. If no 
        /// fields are populated then nothing is done.
        /// </summary>
        /// <param name="sb">StringBuilder containing where clause</param>
        /// <param name="struc">structure containing data</param>
        protected virtual void addFkToWhereClause(StringBuilder sb, CaseProductProjectionStruc struc)
        {
            // Only a positive qualifier id filters; zero or a negative value adds nothing, so
            // getByFk then returns every row in the table.
            if (struc.CaseProjectionQualifierId > 0)
            {
                addFieldToWhereClause("CaseProjectionQualifierId", sb, struc.CaseProjectionQualifierId);
                // TempOrderBy is appended to rather than replaced, so a caller-supplied order list
                // keeps its columns first and gains CaseProjectionQualifierId as the last sort
                // key, for example "StartDateOffset" becomes "StartDateOffset,
                // CaseProjectionQualifierId".
                if (TempOrderBy.Length > 0)
                {
                    TempOrderBy = TempOrderBy.Trim() + ", CaseProjectionQualifierId";
                }
                else
                {
                    TempOrderBy = "CaseProjectionQualifierId";
                }
            }
        }

        /// <summary>
        /// Defines the sql statements for all methods in the class. 
        /// </summary>
        private void setupSqlStatements()
        {
            TableId = TableIdCl.TableId("CaseProductProjection");
            TableName = "CaseProductProjection";
            baseSelect = "select CaseProductProjectionId, CaseProjectionQualifierId, StartDateOffset,\r\n" +
                         " QiOffset, BeginCumOffset\r\n" +
                         "  from Cases.ProductProjection";
            DefaultOrderBy = " order by CaseProductProjectionId";
            PkDefaultOrderBy = " order by CaseProductProjectionId";
            defaultWhere = "  where (CaseProductProjectionId = @InCaseProductProjectionId)";
            defaultRange = " where (CaseProductProjectionId >= @StartCaseProductProjectionId and CaseProductProjectionId <= @EndCaseProductProjectionId)";
            InsertRowsSql = String.Empty;
            UpdateRowsSql = String.Empty;
            DeleteRowsSql = String.Empty;
            buildTableSchema();
        }

        /// <summary>
        /// Fills in the structure with the columns from the 
        /// select statement.
        /// </summary>
        protected override void fillWorkStruct()
        {
            workStruct.CaseProductProjectionId = PhdAdoClass.GetInt32(0);
            workStruct.CaseProjectionQualifierId = PhdAdoClass.GetInt32(1);
            workStruct.StartDateOffset = PhdAdoClass.GetInt64(2);
            workStruct.QiOffset = PhdAdoClass.GetDouble(3);
            workStruct.BeginCumOffset = PhdAdoClass.GetDouble(4);
        }

        /// <inheritdoc />
        /// <summary>
        /// Event handler when an add transaction occurs in the List.
        /// </summary>
        protected override void ListAddEventHandler(object sender, CaseProductProjectionStruc data)
        {
            // The list's next inserted id is stored on the new row before listeners hear of it, so
            // they see the id it will be given.
            data.NextInsertedId = workList.NextInsertedId;
            var args = new PhdDbEventArgs<CaseProductProjectionStruc>(data, "CaseProductProjectionList");
            evMgr.Fire(CaseProductProjectionEvEnum.CaseProductProjectionListChanged, this, args);
            workList.ListDirty = true;
        }

        /// <inheritdoc />
        /// <summary>
        /// Event handler for list modify. If the old record was just an ADD then
        /// don't stor look up from the database. Store delete for what is in the table.
        /// </summary>
        protected override void ListChangeEventHandler(object sender, CaseProductProjectionStruc data)
        {
            var args = new PhdDbEventArgs<CaseProductProjectionStruc>(data, "CaseProductProjectionList");
            evMgr.Fire(CaseProductProjectionEvEnum.CaseProductProjectionListChanged, this, args);
            // A change to Deleted status moves the row to the deleted list, which setAll then
            // sends as deletes.
            if (data.Status == RecordStatus.Delete)
            {
                WorkList.saveToDeleted(data);
                
            }
            workList.ListDirty = true;
        }

        /// <inheritdoc />
        /// <summary>
        /// Event handler when a delete transaction occurs in the List.
        /// </summary>
        protected override void ListDeleteEventHandler(object sender, CaseProductProjectionStruc data)
        {
            var args = new PhdDbEventArgs<CaseProductProjectionStruc>(data, "CaseProductProjectionList");
            evMgr.Fire(CaseProductProjectionEvEnum.CaseProductProjectionListDeleted, this, args);
            workList.ListDirty = true;
        }

        /// <summary>
        /// Loads the input table row to the devart table defined in the 
        /// setById. 
        /// </summary>
        /// <param name="struc">structure containing input values</param>
        protected void addRowToTable(CaseProductProjectionStruc struc)
        {
            base.addRowToTable(new object[]{struc.CaseProductProjectionId, struc.CaseProjectionQualifierId, struc.StartDateOffset, struc.QiOffset, struc.BeginCumOffset});
        }

        /// <summary>
        /// Builds the DataTable schema that is used as the devart IUD table.
        /// </summary>
        protected void buildTableSchema()
        {
            // Columns are defined in the same order as the object arrays built in
            // addRowToIUDTable, with RowAction taking the status value last; reordering either one
            // misaligns the values sent.
            createDataTable("CaseProductProjection");
            base.buildTableSchema("CaseProductProjectionId", "int", true);
            // The second column is created with an empty name but holds CaseProjectionQualifierId
            // in each row.
            base.buildTableSchema("", "int");
            base.buildTableSchema("StartDateOffset", "bigint");
            base.buildTableSchema("QiOffset", "double");
            base.buildTableSchema("BeginCumOffset", "double");
            base.buildTableSchema("RowAction", "int");
        }

        /// <summary>
        /// Internal database utility for importing data during the
        /// beta development.
        /// </summary>
        public void ImportData()
        {
            try
            {
                // The connection is opened and closed here without checking its state, so any
                // connection the caller already held open is closed when this method returns.
                PhdAdoClass.openConnection();
                PhdAdoClass.ImportTable(TableName, "dbo.import_CaseProductProjection");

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

        #region Class Variables


        private object lockObj;

        /// <summary>
        /// The shared instance is built when the type is first used and uses the parameterless
        /// constructor.
        /// </summary>
        private static readonly CaseProductProjectionClass instance = new CaseProductProjectionClass();

        #endregion

    }       // End of Class

}      // End of namespace
