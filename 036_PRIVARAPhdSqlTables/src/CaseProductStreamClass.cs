/*
 * Reads and writes rows of the case product stream table for CaseProductStreamStruc records, on
 * top of the generic phdSqlBaseTable. Queries select six columns from Cases.ProductStream,
 * filtered by primary key or by any mix of case, product and stream ids, and fillWorkStruct turns
 * each reader row into a struc in a list. Writes go either through one upsert stored procedure
 * call per record or by staging work-list rows in a ten-column work table sent to
 * IUD_CaseProductStream. All methods share the base class's PhdAdoClass, SqlStr, TempOrderBy and
 * work list, and serialize on lockObj. The IPhdAdo overloads swap in or use a caller's connection
 * object instead.
 */
using System;
using System.Data;
using System.Text;
using PRIVARA.PhdSql.Framework.Dal;
using System.Data.OleDb;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Common;
using PRIVARA.EventManager;
using System.Data.Common;

namespace PRIVARA.PhdSql.Tables {
    public class CaseProductStreamClass : phdSqlBaseTable<CaseProductStreamStruc> {
        /// <summary>
        /// Shared default instance built with the parameterless constructor;
        /// CaseProductStreamClassNewInstance instead returns a separate object bound to the given
        /// dal label, with its own lock.
        /// </summary>
        private static readonly CaseProductStreamClass instance = new CaseProductStreamClass();
        /// <summary>
        /// Guards the shared parameter set, SqlStr and TempOrderBy, which one query builds and the
        /// next would overwrite. Monitor locks are reentrant, so the orderBy overloads can lock and
        /// then call methods that lock the same object on the same thread.
        /// </summary>
        private object lockObj;

        public static CaseProductStreamClass CaseProductStreamClassInstance {
            get { return instance; }
        }

        public static CaseProductStreamClass CaseProductStreamClassNewInstance(string dalLabel ) {
            return new CaseProductStreamClass( dalLabel );
        }

        public int NextInsertedId {
            get { return WorkList.NextInsertedId; }
        }


        #region constructors and primers

        internal CaseProductStreamClass()
        {
            // Must run before any query, because it sets baseSelect, the default order and where
            // clauses, and the work table schema that later calls rely on.
            setupSqlStatements();
            lockObj = new object();
        }

        internal CaseProductStreamClass( string dalLabel)
            : base(dalLabel)
        {
            setupSqlStatements();
            lockObj = new object();
        }
        #endregion

        #region Gets

        /// <summary>
        /// Returns every row only if Clear leaves CaseProductStreamId negative, since
        /// buildPkWhereClause adds the key filter for any value of zero or more.
        /// </summary>
        public override phdBaseListCl<CaseProductStreamStruc> getAll() {
            CaseProductStreamStruc struc = new CaseProductStreamStruc();
            struc.Clear();
            return getByPk( struc );
        }

        public virtual phdBaseListCl<CaseProductStreamStruc> getById(CaseProductStreamStruc struc) {
            return getByPk( struc );
        }

        public override phdBaseListCl<CaseProductStreamStruc> getByPk(CaseProductStreamStruc struc) {
            phdBaseListCl<CaseProductStreamStruc> list = new phdBaseListCl<CaseProductStreamStruc>();

            lock ( lockObj ) {
                // Parameters from an earlier call on the shared connection object are dropped
                // first so they cannot leak into this statement.
                PhdAdoClass.clearParameters();
                buildPkSelectStatement( buildPkWhereClause( struc ) );

                try {
                    BaseExecuteReader( list );
                    // Rows read into the returned list are also handed to the base MergeLists,
                    // unlike getByFk, which does not merge.
                    MergeLists( list );
                }
                catch ( PhdDbException x ) {
                    // Callers receive a new PhdDbException carrying only the message text of the
                    // one caught.
                    throw new PhdDbException( x.Message );
                }
            }
            return list;
        }

        public virtual phdBaseListCl<CaseProductStreamStruc> getByPk(CaseProductStreamStruc struc, string orderBy) {
            phdBaseListCl<CaseProductStreamStruc> retList;
            lock ( lockObj ) {
                // TempOrderBy is set only for the nested getByPk call and reset to empty
                // afterwards, inside the same lock so no other thread sees the temporary sort.
                TempOrderBy = orderBy;
                retList = getByPk( struc );
                TempOrderBy = string.Empty;
            }
            return retList;
        }

       public virtual CaseProductStreamStruc primePkFields( int inCaseProductStreamId ) {
            CaseProductStreamStruc struc = new CaseProductStreamStruc();
            struc.Clear();
            struc.CaseProductStreamId = inCaseProductStreamId;

            return struc;
        }

        public override phdBaseListCl<CaseProductStreamStruc> getByCluster(CaseProductStreamStruc struc) {
            phdBaseListCl<CaseProductStreamStruc> list = new phdBaseListCl<CaseProductStreamStruc>();

            // Cluster queries are answered by getByFk, so they filter by case, product and stream
            // ids.
            return getByFk( struc );
        }

        internal virtual phdBaseListCl<CaseProductStreamStruc> getByCluster(IPhdAdo ado, CaseProductStreamStruc struc) {
            lock ( lockObj ) {
                IPhdAdo saveAdo = PhdAdoClass;
                // The caller's connection object replaces the shared one only for this query; the
                // finally block restores the saved one even when the read throws.
                PhdAdoClass = ado;
                phdBaseListCl<CaseProductStreamStruc> list;
                try {
                    list = getByCluster( struc );
                }
                finally {
                    PhdAdoClass = saveAdo;
                }
                return list;
            }
        }

        /// <summary>
        /// Reads from a reader already positioned on the caller's ado, so the columns of that
        /// result must be in the same order as baseSelect for fillWorkStruct's ordinals to match.
        /// </summary>
        internal phdBaseListCl<CaseProductStreamStruc> readRows( IPhdAdo ado ) {
            phdBaseListCl<CaseProductStreamStruc> list = new phdBaseListCl<CaseProductStreamStruc>();

            lock ( lockObj ) {
                IPhdAdo saveAdo = PhdAdoClass;
                PhdAdoClass = ado;
                try {

                while ( PhdAdoClass.Read() ) {
                    // fillWorkStruct makes a new struc each row, so every list entry is a distinct
                    // object.
                    fillWorkStruct();
                    list.AddFromRead( workStruct );
                }

                MergeLists( list );
                } finally {
                    PhdAdoClass = saveAdo;
                }

            }

            return list;
        }

        public virtual phdBaseListCl<CaseProductStreamStruc> getByCluster(CaseProductStreamStruc struc, string orderBy) {
            phdBaseListCl<CaseProductStreamStruc> retList;
            lock ( lockObj ) {
                TempOrderBy = orderBy;
                retList = getByCluster( struc );
                TempOrderBy = string.Empty;
            }
            return retList;
        }

        public virtual CaseProductStreamStruc primeClusterFields() {
            CaseProductStreamStruc struc = new CaseProductStreamStruc();
            struc.Clear();

            return struc;
        }

        public virtual phdBaseListCl<CaseProductStreamStruc> getByFk(CaseProductStreamStruc struc) {
            phdBaseListCl<CaseProductStreamStruc> list = new phdBaseListCl<CaseProductStreamStruc>();
            lock ( lockObj ) {
                StringBuilder sb = new StringBuilder();
                string joiner = " where ";
                PhdAdoClass.clearParameters();

                sb.Append( baseSelect );
                if ( struc.CaseId > 0 ) {
                    PhdAdoClass.AddInputParameter<int>( "inCaseId",struc.CaseId );
                    sb.Append( joiner + "(CaseId = @inCaseId) " );
                    joiner = " and ";
                }
                if ( struc.CorpProductId > 0 ) {
                    PhdAdoClass.AddInputParameter<int>( "inProductId",struc.CorpProductId );
                    sb.Append( joiner + "(CorpProductId = @inProductId) " );
                    joiner = " and ";
                }

                if ( struc.CorpStreamId > 0 ) {
                    PhdAdoClass.AddInputParameter<int>( "inStreamId",struc.CorpStreamId );
                    sb.Append( joiner + "(CorpStreamId = @inStreamId) " );
                }

                // The sort order here is fixed in the SQL text, always case, then product, then
                // stream.
                sb.Append( " order by CaseId, CorpProductId, CorpStreamId;");

                SqlStr = sb.ToString();
                // The work list is emptied before the read.
                workList.Clear();
                try {
                    BaseExecuteReader( list );
                }
                catch ( PhdDbException x ) {
                    throw new PhdDbException( x.Message );
                }

                TempOrderBy = string.Empty;
            }
            return list;
        }

        public virtual phdBaseListCl<CaseProductStreamStruc> getByFk(CaseProductStreamStruc struc, string orderBy) {
            phdBaseListCl<CaseProductStreamStruc> retList;
            lock ( lockObj ) {
                TempOrderBy = orderBy;
                retList = getByFk( struc );
                TempOrderBy = string.Empty;
            }
            return retList;
        }
        #endregion

        #region Sets

        /// <summary>
        /// Saves one record through the upsert stored procedure, sending the current user's
        /// scenario id with the record's ids and flags. inCaseProductId is always sent as 0.
        /// </summary>
        public override CaseProductStreamStruc setById(CaseProductStreamStruc struc) {
            bool closeConn = false;
            CaseProductStreamStruc retStruc = new CaseProductStreamStruc();
            PhdAdoClass.clearParameters();

            PhdAdoClass.AddInputParameter<int>( "inScenId",PRIVARA.Common.CurrentUserClass.Instance.ScenarioId );
            PhdAdoClass.AddInputParameter<int>( "inCaseProductStreamId",struc.CaseProductStreamId );
            PhdAdoClass.AddInputParameter<int>( "inCaseProductId",0 );
            PhdAdoClass.AddInputParameter<int>( "inCaseId",struc.CaseId );
            PhdAdoClass.AddInputParameter<int>( "inCorpProductId",struc.CorpProductId );
            PhdAdoClass.AddInputParameter<int>( "inCorpStreamId",struc.CorpStreamId );
            PhdAdoClass.AddInputParameter<int>( "inAffectEcl",struc.AffectEcl );
            PhdAdoClass.AddInputParameter<int>( "inCombinedMode",struc.CombinedMode );
            // The output parameter is added last, so its index, Count minus 1, is what
            // ExecuteNonQueryOut is told to return as the record's id.
            PhdAdoClass.AddOutputParameter<int>( "outAutoId" );

            lock ( lockObj ) {
                try {
                    // The connection is opened only if it is not already open, and the finally
                    // block closes it only in that case, leaving a caller's open connection or
                    // transaction alone.
                    if ( PhdAdoClass.State != ConnectionState.Open ) {
                        PhdAdoClass.openConnection();
                        closeConn = true;
                    }
                    retStruc = struc;
                    // The id returned by the procedure is written back into the record, and it is
                    // marked Clean so a later setAll skips it.
                    retStruc.CaseProductStreamId = PhdAdoClass.ExecuteNonQueryOut( "dbo.Upsert_CaseProductStream",CommandType.StoredProcedure,PhdAdoClass.Command.Parameters.Count - 1 );
                    retStruc.Status = RecordStatus.Clean;
                }
                catch ( PhdDbException x ) {
                    throw new PhdDbException( x.Message );
                }
                finally {
                    if ( closeConn )
                        PhdAdoClass.closeConnection();
                }
            }
            return retStruc;
        }

        /// <summary>
        /// Stages this one record in the work table and sends it through the caller's ado without
        /// opening or closing any connection. Insert rows use IUD_TableWithId so the new key comes
        /// back in LastAutoInc and is copied into the record; other statuses use IUD_Table, and the
        /// existing key is kept.
        /// </summary>
        internal virtual CaseProductStreamStruc setById(IPhdAdo ado, CaseProductStreamStruc struc) {
            CaseProductStreamStruc retStruc = new CaseProductStreamStruc();
            lock ( lockObj ) {
                try {
                    // Clearing first keeps rows from an earlier batch out of this one-record call.
                    PhdAdoClass.ClearRows();
                    addRowToIUDTable( struc );
                    if ( struc.Status == RecordStatus.Insert ) {
                        LastAutoInc = ado.IUD_TableWithId("IUD_CaseProductStream", "InTable", PhdAdoClass.WorkTable);
                    }
                    else {
                        ado.IUD_Table("IUD_CaseProductStream", "InTable", PhdAdoClass.WorkTable, true);
                    }

                    retStruc = struc;

                    if ( struc.Status == RecordStatus.Insert )
                        retStruc.CaseProductStreamId = LastAutoInc;

                    retStruc.Status = RecordStatus.Clean;
                }
                catch ( PhdDbException x ) {
                    throw new PhdDbException( x.Message );
                }
            }
            return retStruc;
        }

        /// <summary>
        /// Sends every pending change in one IUD_Table call. Changed live rows, meaning neither
        /// Delete nor Clean, come from the work list, and deleted ones come from its DeletedList.
        /// For example, rows with statuses Insert, Clean and Update plus one deleted row stage 3
        /// rows.
        /// </summary>
        public override void setAll() {
            string opName = "IUD_CaseProductStream";
            bool closeConn = false;
            lock ( lockObj ) {
                try {
                    if ( PhdAdoClass.State != ConnectionState.Open ) {
                        PhdAdoClass.openConnection();
                        closeConn = true;
                    }

                    PhdAdoClass.ClearRows();
                    // for each struc in the workList that is marked for update, add them to the
                    // tableWork table in dalAdo
                    for ( int i = 0; i < WorkList.Count; i++ ) {
                        if ( workList[ i ].Status != RecordStatus.Delete && workList[ i ].Status != RecordStatus.Clean ) {
                            addRowToIUDTable( workList[ i ] );
                        }
                    }

                    for ( int i = 0; i < WorkList.DeletedList.Count; i++ ) {
                        addRowToIUDTable( workList.DeletedList[ i ] );
                    }

                    PhdAdoClass.IUD_Table( "IUD_CaseProductStream",opName );
                }
                catch ( PhdDbException x ) {
                    // Flags the connection object's transaction as failed before rethrowing, so
                    // code holding the transaction can see the error.
                    PhdAdoClass.TransactionError = true;
                    throw new PhdDbException( x.Message );
                }
                finally {
                    if ( closeConn )
                        PhdAdoClass.closeConnection();
                }
            }
        }

        /// <summary>
        /// Same staging as setAll, but the batch goes through the caller's ado with no connection
        /// handling here.
        /// </summary>
        internal virtual void setAlla( IPhdAdo ado) {
            lock ( lockObj ) {
                try {
                    PhdAdoClass.ClearRows();
                    // for each struc in the workList that is marked for update, add them to the
                    // tableWork table in dalAdo
                    for ( int i = 0; i < workList.Count; i++ ) {
                        if ( workList[ i ].Status != RecordStatus.Delete && workList[ i ].Status != RecordStatus.Clean ) {
                            addRowToIUDTable( workList[ i ] );
                        }
                    }

                    for ( int i = 0; i < WorkList.DeletedList.Count; i++ ) {
                        addRowToIUDTable( workList.DeletedList[ i ] );
                    }

                    ado.IUD_Table( "IUD_CaseProductStream","InTable",PhdAdoClass.WorkTable,true );
                }
                catch ( PhdDbException x ) {
                    PhdAdoClass.TransactionError = true;
                    throw new PhdDbException( x.Message );
                }
            }
        }

        /// <summary>
        /// Clean records add nothing. Other records supply ten values in the work table's column
        /// order, with Status last in the RowAction column. Insert rows pass an extra 0 to
        /// addRowToTable, and all other statuses use the overload without it.
        /// </summary>
        protected void addRowToIUDTable(CaseProductStreamStruc struc) {
            if ( struc.Status == RecordStatus.Clean )
                return;

            if ( struc.Status == RecordStatus.Insert ) {
                addRowToTable( new object[] {
                    struc.CaseProductStreamId, 
					struc.CaseProductId, 
					struc.CorpStreamId, 
					struc.NetInterest, 
					struc.AffectEcl, 
					struc.EclInterest, 
					struc.CombinedMode, 
					struc.InputStream, 
					struc.InputIntType, 
					struc.Status
                }, 0 );
            }
            else {
                addRowToTable( new object[] {
                    struc.CaseProductStreamId,// needed for update but do not return
					struc.CaseProductId, 
					struc.CorpStreamId, 
					struc.NetInterest, 
					struc.AffectEcl, 
					struc.EclInterest, 
					struc.CombinedMode, 
					struc.InputStream, 
					struc.InputIntType, 
					struc.Status    // needed for update but do not return
                } );
            }
        }
        #endregion  // End Sets


        // where clause Method
        private string buildPkWhereClause(CaseProductStreamStruc struc) {
            StringBuilder sb = new StringBuilder();

            // The key filter is used for any id of zero or more, so only a negative id leaves the
            // where clause empty.
            if ( struc.CaseProductStreamId >= 0 )
                addFieldToWhereClause<int>( "CaseProductStreamId",sb,struc.CaseProductStreamId );

            // The conditions are wrapped in parentheses so the base select builder can add them as
            // one clause.
            if ( sb.Length > 0 )
                return " (" + sb.ToString() + ") ";
            return string.Empty;
        }

        private string buildClusterWhereClause(CaseProductStreamStruc struc) {
            StringBuilder sbWhere = new StringBuilder();

            // Nothing is appended to sbWhere, so this returns string.Empty.
            if ( sbWhere.Length > 0 )
                return " (" + sbWhere.ToString() + ") ";

            return string.Empty;
        }

        private void buildFkSelect(StringBuilder sb) {
            // A builder of length 0 or 1 counts as empty, and the select then has only the default
            // order.
            if ( sb.Length > 1 )
                SqlStr = baseSelect + " where (" + sb.ToString() + ")" + DefaultOrderBy;
            else
                SqlStr = baseSelect + DefaultOrderBy;
        }

        /// <summary>
        /// Adds a CorpStreamId condition when it is positive and appends it to the temporary sort.
        /// For example, TempOrderBy "CaseId " becomes "CaseId, CorpStreamId", and an empty one
        /// becomes "CorpStreamId".
        /// </summary>
        protected virtual void addFkToWhereClause(StringBuilder sb,CaseProductStreamStruc struc) {
            if ( struc.CorpStreamId > 0 ) {
                addFieldToWhereClause<int>( "CorpStreamId",sb,struc.CorpStreamId );
                if ( TempOrderBy.Length > 0 )
                    TempOrderBy = TempOrderBy.Trim() + ", CorpStreamId";
                else
                    TempOrderBy = "CorpStreamId";
            }
        }

        #region Common Methods

        private void setupSqlStatements() {
            TableId = TableIdCl.TableId( "CaseProductStream" );
            TableName = "CaseProductStream";

            // The column order here sets the reader ordinals 0 to 5 that fillWorkStruct reads.
            baseSelect = @"select CaseProductStreamId, CaseId, CorpProductId, CorpStreamId,
                AffectEcl, CombinedMode
          from Cases.ProductStream ";

            DefaultOrderBy = " order by CaseProductStreamId";
            PkDefaultOrderBy = " order by CaseProductStreamId";
            // Parameter names in these default clauses are what base-class queries using them must
            // bind.
            defaultWhere = "  where (CaseProductStreamId = @InCaseProductStreamId)";
            defaultRange = " where (CaseProductStreamId >= @StartCaseProductStreamId and CaseProductStreamId <= @EndCaseProductStreamId)";

            // Empty statement text: writes go through the upsert stored procedure or the
            // IUD_CaseProductStream work-table calls instead.
            InsertRowsSql = string.Empty;
            UpdateRowsSql = string.Empty;
            DeleteRowsSql = string.Empty;

            buildTableSchema();
        }

        /// <summary>
        /// Each read makes a new struc, clears it, then fills the six selected columns by ordinal.
        /// The other fields sent on writes, such as NetInterest and InputStream, keep whatever
        /// Clear set.
        /// </summary>
        protected override void fillWorkStruct() {
            workStruct = new CaseProductStreamStruc();
            workStruct.Clear();
            workStruct.CaseProductStreamId = PhdAdoClass.GetInt32( 0 );
            workStruct.CaseId = PhdAdoClass.GetInt32( 1 );
            workStruct.CorpProductId = PhdAdoClass.GetInt32( 2 );
            workStruct.CorpStreamId = PhdAdoClass.GetInt32( 3 );
            workStruct.AffectEcl = PhdAdoClass.GetInt32(4);
            workStruct.CombinedMode = PhdAdoClass.GetInt32( 5 );
        }

        // helper methods for the above
        protected override void ListAddEventHandler(object sender,CaseProductStreamStruc data) {
            // New records get the list's next insert id before listeners hear of the change, and
            // the list is marked dirty so it counts as needing a save.
            data.NextInsertedId = workList.NextInsertedId;
            PhdDbEventArgs<CaseProductStreamStruc> evData = new PhdDbEventArgs<CaseProductStreamStruc>( data,"CaseProductStreamList" );
            evMgr.Fire<CaseProductStreamEvEnum,PhdDbEventArgs<CaseProductStreamStruc>>( CaseProductStreamEvEnum.CaseProductStreamListChanged,this,evData );
            workList.ListDirty = true;
        }

        protected override void ListChangeEventHandler(object sender,CaseProductStreamStruc data) {
            PhdDbEventArgs<CaseProductStreamStruc> evData = new PhdDbEventArgs<CaseProductStreamStruc>( data,"CaseProductStreamList" );
            evMgr.Fire<CaseProductStreamEvEnum,PhdDbEventArgs<CaseProductStreamStruc>>( CaseProductStreamEvEnum.CaseProductStreamListChanged,this,evData );
            // Records switched to Delete are copied to the deleted list, which is how setAll and
            // setAlla find rows to send for deletion.
            if (data.Status == RecordStatus.Delete) {
                WorkList.saveToDeleted( data );
            }
            workList.ListDirty = true;
        }

        protected override void ListDeleteEventHandler(object sender,CaseProductStreamStruc data) {
            PhdDbEventArgs<CaseProductStreamStruc> evData = new PhdDbEventArgs<CaseProductStreamStruc>( data,"CaseProductStreamList" );
            // Removal fires its own Deleted event rather than the Changed one used by the add and
            // change handlers.
            evMgr.Fire<CaseProductStreamEvEnum,PhdDbEventArgs<CaseProductStreamStruc>>( CaseProductStreamEvEnum.CaseProductStreamListDeleted,this,evData );
            workList.ListDirty = true;
        }

        protected void addRowToTable(CaseProductStreamStruc struc) {
            // Passes nine values without Status, one fewer than the ten columns built in
            // buildTableSchema.
            addRowToTable( new object[] {struc.CaseProductStreamId, 
									struc.CaseProductId, 
									struc.CorpStreamId, 
									struc.NetInterest, 
									struc.AffectEcl, 
									struc.EclInterest, 
									struc.CombinedMode, 
									struc.InputStream, 
									struc.InputIntType}
										
						);
        }

        protected void buildTableSchema() {
            // Builds a work table of ten int columns; only CaseProductStreamId is passed the extra
            // true flag. The order must match the value arrays in addRowToIUDTable, with RowAction
            // last taking the record status.
            createDataTable( "CaseProductStream" );
            buildTableSchema( "CaseProductStreamId", "int", true );
            buildTableSchema( "CaseProductId", "int" );
            buildTableSchema( "CorpStreamId", "int" );
            buildTableSchema( "NetInterest", "int" );
            buildTableSchema( "AffectEcl", "int" );
            buildTableSchema( "EclInterest", "int" );
            buildTableSchema( "CombinedMode", "int" );
            buildTableSchema( "InputStream", "int" );
            buildTableSchema( "InputIntType", "int" );
            buildTableSchema( "RowAction", "int" );
        }
        
        #region Import Methods

        /// <summary>
        /// Loads the table through the dbo.import_CaseProductStream procedure. It opens the
        /// connection unconditionally and always closes it in finally, even one a caller had
        /// opened.
        /// </summary>
        public void ImportData() {
            try {
                PhdAdoClass.openConnection();
                PhdAdoClass.ImportTable( TableName,"dbo.import_" + "CaseProductStream" );
            }
            catch ( PhdDbException dbX ) {
                throw ( new PhdDbException( dbX.Message ) );
            }
            finally {
                PhdAdoClass.closeConnection();
            }
        }

        #endregion

        #endregion

    }
}
