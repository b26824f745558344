namespace PRIVARA.PhdSql.Tables {
    using PRIVARA.Common;

    using System.Data;
    using System.Text;
    using PRIVARA.EventManager;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;
    using PRIVARA.PhdSql.Tables.GraphProducts;

    /// <summary>
    /// DAL class to support phdGrp.GraphProduct table
    /// </summary>
    public class GraphProductClass : phdSqlBaseTable<GraphProductData> {

        //  Part 1 - Singleton pattern
        private static readonly GraphProductClass instance = new GraphProductClass();
        /// <summary>
        /// Each instance has its own lock, so the singleton and instances made with a dalLabel do
        /// not block one another.
        /// </summary>
        private object lockObj;

        /// <summary>
        /// getter for Instance
        /// </summary>
        public static GraphProductClass GraphProductClassInstance {
            get { return instance; }
        }

        /// <summary>
        /// Returns a separate instance bound to dalLabel, with its own lock and work list. It is
        /// not the shared singleton.
        /// </summary>
        public static GraphProductClass GraphProductClassNewInstance(string dalLabel) {
            return new GraphProductClass(dalLabel);
        }

        private const int offset = 38;

        /// <summary>
        /// Next inserted row auto id, calculated on driver level.
        /// </summary>
        public int NextInsertedId {
            get { return this.WorkList.NextInsertedId; }
        }

        //  Part 2 - Constructor
        internal GraphProductClass() {
            this.setupSqlStatements();
            lockObj = new object();
        }
        internal GraphProductClass(string dalLabel): base(dalLabel) {
            this.setupSqlStatements();
            lockObj = new object();
        }

        #region GraphProductClass pattern

        #region getter methods

        /// <summary>
        /// Get all data.
        /// </summary>
        /// <returns>Returns generic list of struc with all data rows.</returns>
        public override phdBaseListCl<GraphProductData> getAll() {
            // A cleared struc is passed so the key filter is built only from whatever key values
            // Clear leaves in place.
            GraphProductData struc = new GraphProductData();
            struc.Clear();
            return this.getByPk(struc);
        }

        /// <summary>
        /// Get objects by record id.
        /// </summary>
        /// <param name="struc">Struc with the id to use for lookup.</param>
        /// <returns>Returns generic list of struc base class with the object.</returns>
        public virtual phdBaseListCl<GraphProductData> getById(GraphProductData struc) {
            return this.getByPk(struc);
        }

        /// <summary>
        /// Get object with primary key (id) field specified.
        /// </summary>
        /// <param name="struc">Struc with field values to use for where clause.</param>
        /// <returns>Returns generic struc list base class to iterate thru.</returns>
        public override phdBaseListCl<GraphProductData> getByPk(GraphProductData struc) {
            phdBaseListCl<GraphProductData> aList = new phdBaseListCl<GraphProductData>();
            // One lock per instance guards the shared parameters, the SQL string and workStruct.
            // Every query on this instance runs one at a time.
            lock(lockObj) {
                this.PhdAdoClass.clearParameters();
                this.buildPkSelectStatement(this.buildPkWhereClause(struc));
                try {
                    this.BaseExecuteReader(aList);
                    this.MergeLists(aList);
                } catch(PhdDbException phdEx) {
                    throw new PhdDbException(phdEx.Message);
                }
            }
            return aList;
        }

        /// <summary>
        /// Same as base getByPk, but allows single order by temporary override.
        /// </summary>
        /// <param name="struc">Struc holding key fields to use in the where clause.</param>
        /// <param name="orderBy">Order by clause to use in this query only.</param>
        /// <returns>Returns generic list of requested struc instances.</returns>
        public virtual phdBaseListCl<GraphProductData> getByPk(GraphProductData struc, string orderBy) {
            // The order-by override is set and cleared inside one lock. That way no other call on
            // this instance can pick it up in between. The inner getByPk takes the same lock
            // again, which is allowed because C# locks are reentrant on one thread.
            phdBaseListCl<GraphProductData> aList;
            lock(lockObj) {
                this.TempOrderBy = orderBy;
                aList = this.getByPk(struc);
                this.TempOrderBy = string.Empty;
            }
            return aList;
        }

        /// <summary>
        /// Sets key fields into a baseStruc. Saves typing out field names. Only works if the 
        /// key fields are all ids/int.
        /// </summary>
        /// <param name="inGraphId">Graph</param>
        /// <param name="inGraphProductId">GraphProduct</param>
        /// <returns>Returns baseStruc with the fields set.</returns>
        public virtual GraphProductData primePkFields(int inGraphId, int inGraphProductId) {
            // Both keys are set, so the select matches one graph product. Pass a negative value to
            // leave that key out of the filter.
            GraphProductData struc = new GraphProductData();
            struc.Clear();
            struc.GraphId = inGraphId;
            struc.GraphProductId = inGraphProductId;
            return struc;
        }

        /// <summary>
        /// Get object(s) with by cluster key.
        /// </summary>
        /// <param name="struc">Struc holding key fields for where clause.</param>
        /// <returns>Returns generic list of requested struc instances.</returns>
        public override phdBaseListCl<GraphProductData> getByCluster(GraphProductData struc) {
            return getByPk(struc);
        }

        /// <summary>
        /// The caller's ado is swapped in for this one query, and the instance's own connection is
        /// put back afterwards.
        /// </summary>
        internal virtual phdBaseListCl<GraphProductData> getByCluster(IPhdAdo ado, GraphProductData struc) {
            phdBaseListCl<GraphProductData> aList;
            lock(lockObj) {
                IPhdAdo temp = this.PhdAdoClass;
                this.PhdAdoClass = ado;
                try {
                    aList = this.getByCluster(struc);
                } finally {
                    this.PhdAdoClass = temp;
                }
            }
            return aList;
        }

        /// <summary>
        /// Reads the remaining rows from a reader the caller has already executed on ado. The
        /// instance's own connection is restored once all rows are read.
        /// </summary>
        internal phdBaseListCl<GraphProductData> readRows(IPhdAdo ado) {
            phdBaseListCl<GraphProductData> aList = new phdBaseListCl<GraphProductData>();
            lock(lockObj) {
                IPhdAdo temp = this.PhdAdoClass;
                this.PhdAdoClass = ado;
                // workStruct is refilled for every row, so AddFromRead has to take the row's
                // values before the next Read.
                while(this.PhdAdoClass.Read()) {
                    this.fillWorkStruct();
                    aList.AddFromRead(this.workStruct);
                }
                this.MergeLists(aList);
                this.PhdAdoClass = temp;
            }
            return aList;
        }

        /// <summary>
        /// Same as base getByCluster, but allows single order by temporary override.
        /// </summary>
        /// <param name="struc">Struc holding cluster key fields to use in the where clause.</param>
        /// <param name="orderBy">Order by clause to use in this query only.</param>
        /// <returns>Returns generic list of requested struc instances.</returns>
        public virtual phdBaseListCl<GraphProductData> getByCluster(GraphProductData struc, string orderBy) {
            phdBaseListCl<GraphProductData> aList;
            lock(lockObj) {
                this.TempOrderBy = orderBy;
                aList = this.getByCluster(struc);
                this.TempOrderBy = string.Empty;
            }
            return aList;
        }

        /// <summary>
        /// Sets cluster key fields into a baseStruc. Saves typing out field names. Only works 
        /// if the key fields are all ids/int.
        /// </summary>
        /// <param name="inGraphId">Graph</param>
        /// <param name="inGraphProductId">GraphProduct</param>
        /// <returns>Returns baseStruc with the fields set.</returns>
        public virtual GraphProductData primeClusterFields(int inGraphId, int inGraphProductId) {
            return this.primePkFields(inGraphId, inGraphProductId);
        }

        /// <summary>
        /// Gets all record instances for specified field(s). Names and types of fields 
        /// passed must be in the struc.
        /// </summary>
        /// <param name="struc">Struc with fields to be searched for.</param>
        /// <returns>Returns a list of structs.</returns>
        public virtual phdBaseListCl<GraphProductData> getByFk(GraphProductData struc) {
            phdBaseListCl<GraphProductData> aList = new phdBaseListCl<GraphProductData>();
            lock(lockObj) {
                StringBuilder sb = new StringBuilder();
                this.PhdAdoClass.clearParameters();
                this.addFkToWhereClause(sb, struc);
                this.buildFkSelect(sb);
                try {
                    this.BaseExecuteReader(aList);
                    this.MergeLists(aList);
                } catch(PhdDbException phdEx) {
                    throw new PhdDbException(phdEx.Message);
                }
                // TempOrderBy is cleared here because addFkToWhereClause may have appended to it.
                // This keeps the next query on the default order.
                this.TempOrderBy = string.Empty;
            }
            return aList;
        }

        /// <summary>
        /// Same as base getByFk, but allows single order by temporary override.
        /// </summary>
        /// <param name="struc">Struc holding fields to use in the where clause.</param>
        /// <param name="orderBy">Order by clause to use in this query only.</param>
        /// <returns>Returns generic list of requested struc instances.</returns>
        public virtual phdBaseListCl<GraphProductData> getByFk(GraphProductData struc, string orderBy) {
            phdBaseListCl<GraphProductData> aList;
            lock(lockObj) {
                this.TempOrderBy = orderBy;
                aList = this.getByFk(struc);
                this.TempOrderBy = string.Empty;
            }
            return aList;
        }
        #endregion

        #region setter methods
        /// <summary>
        /// This method will insert, update, or delete the record starting in the
        /// record struc passed to it. Exceptions are thrown upward.
        /// </summary>
        /// <param name="struc"></param>
        /// <returns>Return updated struc base object. Need to call base with switch and cast to child.</returns>
        public override GraphProductData setById(GraphProductData struc) {
            bool closePhdAdoClass = false;
            GraphProductData tmpStruc = new GraphProductData();
            string cmdText = "IUD_GraphProductTable";
            lock(lockObj) {
                try {
                    // The connection is opened only when it is not already open. Only a connection
                    // opened here is closed in finally, so a caller's connection is left alone.
                    if(this.PhdAdoClass.State != ConnectionState.Open) {
                        this.PhdAdoClass.openConnection();
                        closePhdAdoClass = true;
                    }
                    this.PhdAdoClass.ClearRows();
                    this.addRowToIUDTable(struc);
                    // Inserts go through the call that returns the new auto id. That id is then
                    // written into GraphProductId of the returned record.
                    if(struc.Status == RecordStatus.Insert) {
                        this.LastAutoInc = this.PhdAdoClass.IUD_TableWithId("IUD_GraphProduct", cmdText);
                    } else {
                        this.PhdAdoClass.IUD_Table("IUD_GraphProduct", cmdText);
                    }
                    tmpStruc = struc;
                    if(struc.Status == RecordStatus.Insert) {
                        tmpStruc.GraphProductId = this.LastAutoInc;
                    }
                    // After a successful write the record is marked OK. addRowToIUDTable skips OK
                    // records, so a later batch does not send it again.
                    tmpStruc.Status = RecordStatus.Clean;
                } catch(PhdDbException phdEx) {
                    throw new PhdDbException(phdEx.Message);
                } finally {
                    if(closePhdAdoClass) {
                        this.PhdAdoClass.closeConnection();
                    }
                }
            }
            return tmpStruc;
        }

        /// <summary>
        /// This method will insert, update or delete the graph product record
        /// depending on its status.
        /// </summary>
        public void setGraphProducts(ref GraphProductData prodStruc) {
            // Records marked OK, or with any other status, are left untouched.
            switch(prodStruc.Status) {
                case RecordStatus.Insert:
                    prodStruc.GraphProductId = this.UpsertGraphProduct(ref prodStruc, this.PhdAdoClass);
                    break;
                case RecordStatus.Change:
                    this.UpsertGraphProduct(ref prodStruc, this.PhdAdoClass);
                    break;
                case RecordStatus.Delete:
                    this.DeleteGraphProduct(ref prodStruc, this.PhdAdoClass);
                    break;
            }
        }

        /// <summary>
        /// This method will call the stored procedure to insert/update the
        /// GraphProduct record.
        /// </summary>
        /// <param name="struc">GraphProduct struc with the record to process.</param>
        /// <param name="phdAdo">Ado connection to use.</param>
        /// <returns>Returns the result of the stored procedure.</returns>
        internal int UpsertGraphProduct(ref GraphProductData struc, IPhdAdo phdAdo) {

            bool localAdo = false;
            phdAdo.clearParameters();
            phdAdo.AddInputParameter("inGraphId", struc.GraphId);
            phdAdo.AddInputParameter("inGraphProductId", struc.GraphProductId);
            phdAdo.AddInputParameter("inProductOrder", struc.ProductOrder);
            phdAdo.AddInputParameter("inGraphHistory", struc.GraphHistory);
            phdAdo.AddInputParameter("inGraphForcast", struc.GraphForcast);
            phdAdo.AddInputParameter("inGraphEndLabel", struc.GraphEndLabel);
            // The struc's CorpProductId and CompletionId are stored in the YPhase and ZoneId
            // columns. fillWorkStruct reads them back from those same columns.
            phdAdo.AddInputParameter("inYPhase", struc.CorpProductId);
            phdAdo.AddInputParameter("inZoneId", struc.CompletionId);
            phdAdo.AddInputParameter("inYAttrib", struc.YAttrib);
            phdAdo.AddInputParameter("inMinY", struc.MinY);
            phdAdo.AddInputParameter("inMaxY", struc.MaxY);
            phdAdo.AddInputParameter("inPlotDaily", struc.PlotDaily);
            phdAdo.AddInputParameter("inPlotCum", struc.PlotCum);
            phdAdo.AddOutputParameter<int>("outAutoId");

            // The connection is opened here only if the caller has not already opened it. Only a
            // connection opened here is closed again, so a caller's open connection, and any
            // transaction on it, stays open.
            if(phdAdo.State != System.Data.ConnectionState.Open) {
                phdAdo.openConnection();
                localAdo = true;
            }

            // The procedure's result is returned to the caller. setGraphProducts stores it as the
            // new GraphProductId only for ADD records.
            int retval = phdAdo.ExecuteNonQueryOut("phdGrp.Upsert_GraphProduct", System.Data.CommandType.StoredProcedure, 19);

            struc.Status = RecordStatus.Clean;

            if(localAdo) {
                phdAdo.closeConnection();
            }
            return retval;
        }

        /// <summary>
        /// The record is matched on GraphProductId alone, so GraphId plays no part in the delete.
        /// The connection is opened here only if it is not already open, and then closed again.
        /// </summary>
        internal void DeleteGraphProduct(ref GraphProductData struc, IPhdAdo phdAdo) {
            bool localAdo = false;
            phdAdo.clearParameters();
            phdAdo.AddInputParameter("inGraphProductId", struc.GraphProductId);
            phdAdo.CmdText = @"delete from phdGrp.Products
             where (GraphProductId = @inGraphProductId);";
            phdAdo.CmdType = CommandType.Text;
            if(phdAdo.State != ConnectionState.Open) {
                phdAdo.openConnection();
                localAdo = true;
            }
            try {
                phdAdo.ExecuteNonQuery();
            } finally {
                if(localAdo) {
                    phdAdo.closeConnection();
                }
            }
        }


        /// <summary>
        /// This method uses an existing adonet connection to update a record. This
        /// method is specific for transacting child records with a parent that 
        /// isn't setByPk.
        /// Returns an updated data structure.
        /// </summary>
        /// <param name="ado">Ado connection already open.</param>
        /// <param name="struc">Struc with change data.</param>
        /// <returns>Updated data structure.</returns>
        internal virtual GraphProductData setById(IPhdAdo ado, GraphProductData struc) {
            // Rows are built in this instance's WorkTable but written through the caller's ado.
            // The caller owns that connection and any transaction on it.
            GraphProductData tmpStruc = new GraphProductData();
            lock(lockObj) {
                try {
                    this.PhdAdoClass.ClearRows();
                    this.addRowToIUDTable(struc);
                    if(struc.Status == RecordStatus.Insert) {
                        this.LastAutoInc = ado.IUD_TableWithId("IUD_GraphProduct", "InTable", this.PhdAdoClass.WorkTable);
                    } else {
                        ado.IUD_Table("IUD_GraphProduct", "InTable", this.PhdAdoClass.WorkTable, true);
                    }
                    tmpStruc = struc;
                    if(struc.Status == RecordStatus.Insert) {
                        tmpStruc.GraphProductId = this.LastAutoInc;
                    }
                    tmpStruc.Status = RecordStatus.Clean;
                } catch(PhdDbException phdEx) {
                    throw new PhdDbException(phdEx.Message);
                }
            }
            return tmpStruc;
        }

        /// <summary>
        /// This method will set all records and transact a sqlbulkcopy to the database.
        /// Will delete, update then insert to avoid unique index issues.
        /// Requires clustered primary key or unique index to detect update/insert.
        /// </summary>
        public override void setAll() {
            // Only a connection opened here is closed again in the finally block. A connection the
            // caller opened is left open.
            bool closePhdAdoClass = false;
            string cmdText = "IUD_GraphProduct";
            lock(lockObj) {
                try {
                    if(this.PhdAdoClass.State != ConnectionState.Open) {
                        this.PhdAdoClass.openConnection();
                        closePhdAdoClass = true;
                    }
                    this.PhdAdoClass.ClearRows();

                    // Records marked OK are unchanged and are not sent. Records marked DEL are
                    // skipped in this loop because they are added from DeletedList below.
                    for(int i = 0; i < workList.Count; i++) {
                        if(this.workList[i].Status != RecordStatus.Delete &&
                            this.workList[i].Status != RecordStatus.Clean) {
                            this.addRowToIUDTable(this.workList[i]);
                        }
                    }
                    // DeletedList holds the records that ListChangeEventHandler saw change to DEL.
                    // Adding them here sends their deletes in the same batch as the inserts and
                    // updates.
                    for(int i = 0; i < this.WorkList.DeletedList.Count; i++) {
                        this.addRowToIUDTable(this.workList.DeletedList[i]);
                    }
                    this.PhdAdoClass.IUD_Table("IUD_GraphProduct", cmdText);
                } catch(PhdDbException phdEx) {
                    // TransactionError is set before rethrowing. This lets whatever owns the
                    // connection see that the batch failed.
                    this.PhdAdoClass.TransactionError = true;
                    throw new PhdDbException(phdEx.Message);
                } finally {
                    if(closePhdAdoClass) {
                        this.PhdAdoClass.closeConnection();
                    }
                }
            }
        }

        /// <summary>
        /// Same batch as setAll, but sent through the caller's ado. The connection is neither
        /// opened nor closed here.
        /// </summary>
        internal virtual void setAlla(IPhdAdo ado) {
            lock(lockObj) {
                try {
                    this.PhdAdoClass.ClearRows();
                    for(int i = 0; i < workList.Count; i++) {
                        if(this.workList[i].Status != RecordStatus.Delete &&
                            this.workList[i].Status != RecordStatus.Clean) {
                            this.addRowToIUDTable(this.workList[i]);
                        }
                    }
                    for(int i = 0; i < this.WorkList.DeletedList.Count; i++) {
                        this.addRowToIUDTable(this.workList.DeletedList[i]);
                    }
                    ado.IUD_Table("IUD_GraphProduct", "InTable", this.PhdAdoClass.WorkTable, true);
                } catch(PhdDbException phdEx) {
                    this.PhdAdoClass.TransactionError = true;
                    throw new PhdDbException(phdEx.Message);
                }
            }
        }
        #endregion
        #endregion

        #region Sql table helper methods
        /// <summary>
        /// Add record to iud test table
        /// </summary>
        /// <param name="struc">Struc holding data to insert.</param>
        protected void addRowToIUDTable(GraphProductData struc) {
            // Unchanged records never reach the work table. ADD rows pass the extra argument 1 to
            // the base method, and all other statuses pass none.
            if(struc.Status == RecordStatus.Clean) {
                return;
            }
            if(struc.Status == RecordStatus.Insert) {
                base.addRowToTable(new object[] {struc.GraphId, struc.GraphProductId, struc.ProductOrder, struc.GraphHistory, struc.GraphForcast, struc.GraphEndLabel, struc.CorpProductId, struc.CompletionId, struc.YAttrib, struc.MinY, struc.MaxY, struc.PlotDaily, struc.PlotCum, struc.Status}, 1);
            } else {
                base.addRowToTable(new object[] {struc.GraphId, struc.GraphProductId, struc.ProductOrder, struc.GraphHistory, struc.GraphForcast, struc.GraphEndLabel, struc.CorpProductId, struc.CompletionId, struc.YAttrib, struc.MinY, struc.MaxY, struc.PlotDaily, struc.PlotCum, struc.Status});
            }
        }

        #endregion

        #region Private helper methods

        /// <summary>
        /// Builds the primary key where clause.
        /// </summary>
        /// <param name="struc">Contains where clause parameters.</param>
        /// <returns>Where clause to pk.</returns>
        private string buildPkWhereClause(GraphProductData struc) {
            StringBuilder sb = new StringBuilder();
            // A key field below zero is left out of the filter. With both key fields left out the
            // clause is empty.
            if(struc.GraphId >= 0) {
                this.addFieldToWhereClause<int>("GraphId", sb, struc.GraphId);
            }
            if(struc.GraphProductId >= 0) {
                this.addFieldToWhereClause<int>("GraphProductId", sb, struc.GraphProductId);
            }
            if(sb.Length > 0) {
                return " (" + sb.ToString() + ") ";
            }
            return string.Empty;
        }
        /// <summary>
        /// Builds the cluster Key where clause.
        /// </summary>
        /// <param name="struc">Contains where clause parameters.</param>
        /// <returns>Where clause for cluster key.</returns>
        private string buildClusterWhereClause(GraphProductData struc) {
            return this.buildPkWhereClause(struc);
        }

        /// <summary>
        /// Helper method to build a selects with a where and order by.
        /// </summary>
        /// <param name="sb">StringBuilder holding the where clause, may be empty.</param>
        private void buildFkSelect(StringBuilder sb) {
            // A where clause is added only when the builder holds more than one character.
            // Otherwise every row is selected in the default order.
            if(sb.Length > 1) {
                this.SqlStr = this.baseSelect + " where (" + sb.ToString() + ")" + this.DefaultOrderBy;
            } else {
                this.SqlStr = this.baseSelect + this.DefaultOrderBy;
            }
        }
        /// <summary>
        /// Helper method to create the fk part of the where clause.
        /// </summary>
        /// <param name="sb">StringBuilder object with existing wherclause to append to, will be empty on first call.</param>
        /// <param name="struc">Data structure containing fk data.</param>
        protected virtual void addFkToWhereClause(StringBuilder sb, GraphProductData struc) {
            // Only a GraphId above zero filters, so zero matches nothing here, unlike in
            // buildPkWhereClause where zero is kept. When it filters, GraphId is appended to
            // TempOrderBy.
            if(struc.GraphId > 0) {
                this.addFieldToWhereClause<int>("GraphId", sb, struc.GraphId);
                if(this.TempOrderBy.Length > 0) {
                    this.TempOrderBy = this.TempOrderBy.Trim() + ", GraphId";
                } else {
                    this.TempOrderBy = "GraphId";
                }
                
            }
        }

        /// <summary>
        /// Initializes internal class fields that are specific for a database
        /// table column data.
        /// </summary>
        private void setupSqlStatements() {
            // Runs from both constructors, so every instance has its SQL text and table schema set
            // before its first use.
            this.TableId = TableIdCl.TableId("GraphProduct");
            this.TableName = "GraphProduct";
            this.baseSelect = @"select GraphId, GraphProductId, GraphTemplateProductId,
 GraphViewProductId, ProductOrder, ShowLabel,
 GraphHistory, GraphForcast, GraphEndLabel,
 PlotMethod, YPhase, ZoneId,
 AutoScale, YAttrib, MinY,
 MaxY, PlotDaily, ProdType,
 PlotCum
  from phdGrp.Products";
            this.DefaultOrderBy = " order by GraphId, GraphProductId";
            this.PkDefaultOrderBy = " order by GraphId, GraphProductId";
            this.defaultWhere = "  where (GraphId = @InGraphId and GraphProductId = @InGraphProductId)";
            this.defaultRange = " where (GraphId >= @StartGraphId and GraphId <= @EndGraphId and GraphProductId = @StartGraphProductId and GraphProductId = @EndGraphProductId)";
            this.InsertRowsSql = string.Empty;
            this.UpdateRowsSql = string.Empty;
            this.DeleteRowsSql = string.Empty;

            this.buildTableSchema();
        }

        /// <summary>
        /// Indexes follow the position of each column in baseSelect. Columns the struc does not
        /// hold are skipped, such as GraphTemplateProductId at 2, ShowLabel at 5 and PlotMethod at
        /// 9.
        /// </summary>
        protected override void fillWorkStruct() {
            this.workStruct.GraphId = this.PhdAdoClass.GetInt32(0);
            this.workStruct.GraphProductId = this.PhdAdoClass.GetInt32(1);
            this.workStruct.ProductOrder = this.PhdAdoClass.GetInt32(4);
            this.workStruct.GraphHistory = this.PhdAdoClass.GetBoolean(6);
            this.workStruct.GraphForcast = this.PhdAdoClass.GetBoolean(7);
            this.workStruct.GraphEndLabel = this.PhdAdoClass.GetBoolean(8);
            this.workStruct.CorpProductId = this.PhdAdoClass.GetInt32(10);
            this.workStruct.CompletionId = this.PhdAdoClass.GetInt32(11);
            this.workStruct.YAttrib = this.PhdAdoClass.GetInt32(13);
            this.workStruct.MinY = this.PhdAdoClass.GetDouble(14);
            this.workStruct.MaxY = this.PhdAdoClass.GetDouble(15);
            this.workStruct.PlotDaily = this.PhdAdoClass.GetBoolean(16);
            this.workStruct.PlotCum = this.PhdAdoClass.GetBoolean(18);
            // These two values have no column in the table, so every row read gets the same fixed
            // values.
            this.workStruct.CorpStreamId = 0;
            this.workStruct.StreamInterest = Stream_InterestEnum.Int_Gross;
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Every change to the list fires the list event and marks the list dirty.
        /// </summary>
        protected override void ListAddEventHandler(object sender, GraphProductData data) {
            PhdDbEventArgs<GraphProductData> eventData = new PhdDbEventArgs<GraphProductData>(data, "GraphProductList");
            this.evMgr.Fire(GraphProductEvEnum.GraphProductListChanged, this, eventData);
            workList.ListDirty = true;
        }

        /// <summary>
        /// A record whose status changes to DEL is saved to the deleted list. Otherwise setAll
        /// would never send its delete.
        /// </summary>
        protected override void ListChangeEventHandler(object sender, GraphProductData data) {
            PhdDbEventArgs<GraphProductData> eventData = new PhdDbEventArgs<GraphProductData>(data, "GraphProductList");
            this.evMgr.Fire(GraphProductEvEnum.GraphProductListChanged, this, eventData);
            if(data.Status == RecordStatus.Delete) {
                this.WorkList.saveToDeleted(data);
            }
            workList.ListDirty = true;
        }

        protected override void ListDeleteEventHandler(object sender, GraphProductData data) {
            PhdDbEventArgs<GraphProductData> eventData = new PhdDbEventArgs<GraphProductData>(data, "GraphProductList");
            this.evMgr.Fire(GraphProductEvEnum.GraphProductListDeleted, this, eventData);
            workList.ListDirty = true;
        }

        /// <summary>
        /// Add record to the work table.
        /// </summary>
        /// <param name="struc">Struc holding data to insert.</param>
        protected void addRowToTable(GraphProductData struc) {
            base.addRowToTable(new object[] {struc.GraphId, struc.GraphProductId, struc.ProductOrder, struc.GraphHistory, struc.GraphForcast, struc.GraphEndLabel, struc.CorpProductId, struc.CompletionId, struc.YAttrib, struc.MinY, struc.MaxY, struc.PlotDaily, struc.PlotCum });
        }

        /// <summary>
        /// Columns are added in the same order as baseSelect, with RowAction last to carry each
        /// row's status. GraphProductId is the only column given the extra true flag.
        /// </summary>
        protected void buildTableSchema() {
            base.createDataTable("GraphProduct");
            base.buildTableSchema("GraphId", "int");
            base.buildTableSchema("GraphProductId", "int", true);
            base.buildTableSchema("GraphTemplateProductId", "int");
            base.buildTableSchema("GraphViewProductId", "int");
            base.buildTableSchema("ProductOrder", "int");
            base.buildTableSchema("ShowLabel", "bool");
            base.buildTableSchema("GraphHistory", "bool");
            base.buildTableSchema("GraphForcast", "bool");
            base.buildTableSchema("GraphEndLabel", "bool");
            base.buildTableSchema("PlotMethod", "short");
            base.buildTableSchema("YPhase", "int");
            base.buildTableSchema("ZoneId", "int");
            base.buildTableSchema("AutoScale", "int");
            base.buildTableSchema("YAttrib", "int");
            base.buildTableSchema("MinY", "double");
            base.buildTableSchema("MaxY", "double");
            base.buildTableSchema("PlotDaily", "bool");
            base.buildTableSchema("ProdType", "int");
            base.buildTableSchema("PlotCum", "bool");
            base.buildTableSchema("RowAction", "int");

        }

        /// <summary>
        /// This always opens the connection and always closes it in finally, so it should not be
        /// called while this instance's connection is already in use.
        /// </summary>
        public void ImportData() {
            try {
                this.PhdAdoClass.openConnection();

                this.PhdAdoClass.ImportTable(TableName, "dbo.import_GraphProduct");
            } catch(PhdDbException phdEx) {
                throw new PhdDbException(phdEx.Message);
            } finally {
                this.PhdAdoClass.closeConnection();
            }
        }
        #endregion

        public int ProductsOffset { get { return offset; } }

        /// <summary>
        /// Reads one product from a wider joined row whose product columns start at offset 38. The
        /// column indexes are the same as in the other fillWorkStruct, shifted by offset, except that
        /// GraphProductId comes first and GraphId second; for example MinY is read at 38 + 14 = 52.
        /// </summary>
        internal GraphProductData fillWorkStruct(IPhdAdo PhdAdoClass) {
            this.workStruct.GraphProductId = PhdAdoClass.GetInt32(offset);
            // A GraphProductId of zero or less means the row carries no product. The other fields
            // are then left as they were and the id is set to -1 so callers can tell.
            if(this.workStruct.GraphProductId > 0) {
                this.workStruct.GraphId = PhdAdoClass.GetInt32(offset + 1);
                this.workStruct.ProductOrder = PhdAdoClass.GetInt32(offset + 4);
                this.workStruct.GraphHistory = PhdAdoClass.GetBoolean(offset + 6);
                this.workStruct.GraphForcast = PhdAdoClass.GetBoolean(offset + 7);
                this.workStruct.GraphEndLabel = PhdAdoClass.GetBoolean(offset + 8);
                this.workStruct.CorpProductId = PhdAdoClass.GetInt32(offset + 10);
                this.workStruct.CompletionId = PhdAdoClass.GetInt32(offset + 11);
                this.workStruct.YAttrib = PhdAdoClass.GetInt32(offset + 13);
                this.workStruct.MinY = PhdAdoClass.GetDouble(offset + 14);
                this.workStruct.MaxY = PhdAdoClass.GetDouble(offset + 15);
                this.workStruct.PlotDaily = PhdAdoClass.GetBoolean(offset + 16);
                this.workStruct.PlotCum = PhdAdoClass.GetBoolean(offset + 18);
            } else {
                this.workStruct.GraphProductId = -1;
            }
            return this.workStruct;
        }
    }
}
