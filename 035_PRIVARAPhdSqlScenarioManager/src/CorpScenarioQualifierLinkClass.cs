namespace PRIVARA.PhdSql.ScenarioManager {
    #region CorpScenarioQualifierLinkClass Delegates
    #endregion

    #region Using directives
    using System;
    using System.Data;
    using System.Linq;
    using System.Text;
    using PRIVARA.Common;
    using PRIVARA.PhdSql.Tables.Base;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Corp;
    using PRIVARA.EventManager;
    #endregion

    /// <summary>
    /// CorpScenarioQualifierLinkClass Business Class
    /// </summary>
    internal class CorpScenarioQualifierLinkClass : phdSqlBaseTable<CorpScenarioQualifierLinkStruc> {
        #region CorpScenarioQualifierLinkClass Instance properties
        /// <summary>
        /// Lock object guarding database access.
        /// </summary>
        private object lockObj;

        /// <summary>
        /// CorpScenarioQualifierLink class singleton instance.
        /// </summary>
        private static readonly CorpScenarioQualifierLinkClass instance = new CorpScenarioQualifierLinkClass();

        /// <summary>
        /// CorpScenarioQualifierLink class singleton instance property.
        /// </summary>
        public static CorpScenarioQualifierLinkClass CorpScenarioQualifierLinkClassInstance {
            // The shared instance is built once when the class is first used and serves callers
            // that pass no dalLabel.
            get { return instance; }
        }

        /// <summary>
        /// New instance CorpScenarioQualifierLink class.
        /// </summary>
        /// <returns> A new CorpScenarioQualifierLink instance.</returns>
        public static CorpScenarioQualifierLinkClass CorpScenarioQualifierLinkClassNewInstance(
            string dalLabel) {
            // Each call makes a separate object with its own lock, lists and connection settings,
            // not shared with the singleton.
            return new CorpScenarioQualifierLinkClass(dalLabel);
        }

        public int NextInsertedId {
            get { return WorkList.NextInsertedId; }
        }
        #endregion


        #region CorpScenarioQualifierLinkClass Constructors
        /// <summary>
        /// CorpScenarioQualifierLink Business Class constructor.
        /// </summary>
        internal CorpScenarioQualifierLinkClass() {
            // Every constructor sets up the statements and the lock before anything else uses
            // them.
            setupSqlStatements();
            lockObj = new object();
        }

        /// <summary>
        /// CorpScenarioQualifierLink Business Class constructor.
        /// </summary>
        /// <param name="ado">An IPhdAdo object to be used.</param>
        internal CorpScenarioQualifierLinkClass(IPhdAdo ado) {
            setupSqlStatements();
            lockObj = new object();
            // The given ado replaces the default connection object after setup.
            PhdAdoClass = ado;
        }

        /// <summary>
        /// CorpScenarioQualifierLink Business Class constructor with dalLabel.
        /// </summary>
        /// <param name="dalLabel">A Data Access Layer label to be used.</param>
        internal CorpScenarioQualifierLinkClass(string dalLabel)
            : base(dalLabel) {
            setupSqlStatements();
            lockObj = new object();
        }
        #endregion


        #region CorpScenarioQualifierLinkClass Public Methods
        /// <summary>
        /// gets a list of all corpscenarioqualifierlink structs.
        /// </summary>
        /// <returns>A list of CorpScenarioQualifierLink structs.</returns>
        public override phdBaseListCl<CorpScenarioQualifierLinkStruc> getAll() {
            CorpScenarioQualifierLinkStruc struc = new CorpScenarioQualifierLinkStruc();
            // Clear sets the key fields to values that build no filter, so getByPk returns the
            // whole table.
            struc.Clear();
            return getByPk(struc);
        }

        #region getById Method
        /// <summary>
        /// gets a list byid.
        /// </summary>
        /// <param name="struc">A struct containing the id value to search for.</param>
        /// <returns>A list of CorpScenarioQualifierLink structs.</returns>
        public virtual phdBaseListCl<CorpScenarioQualifierLinkStruc> getById(CorpScenarioQualifierLinkStruc struc) {
            return getByPk(struc);
        }
        #endregion


        #region getByPk Methods
        /// <summary>
        /// gets a list of corpscenarioqualifierlink structs by pk.
        /// </summary>
        /// <param name="struc">A struct containing the pk values to search for.</param>
        /// <returns>A list of CorpScenarioQualifierLink structs.</returns>
        public override phdBaseListCl<CorpScenarioQualifierLinkStruc> getByPk(CorpScenarioQualifierLinkStruc struc) {
            phdBaseListCl<CorpScenarioQualifierLinkStruc> workList = new phdBaseListCl<CorpScenarioQualifierLinkStruc>();
            lock (lockObj) {
                PhdAdoClass.clearParameters();
                buildPkSelectStatement(buildPkWhereClause(struc));
                try {
                    // After reading, the fetched rows are merged into the class's held list so
                    // later saves see them.
                    BaseExecuteReader(workList);
                    MergeLists(workList);
                }
                catch (Exception ex) {
                    // The rethrow keeps only the message; the original exception type and stack
                    // trace are lost to callers.
                    throw new Exception(ex.Message);
                }
            }
            return workList;
        }
        /// <summary>
        /// gets a list of corpscenarioqualifierlink structs by pk.
        /// </summary>
        /// <param name="struc">A struct containing the pk values to search for.</param>  
        /// <param name="orderBy">The record order requested.</param> 
        /// <returns>A list of CorpScenarioQualifierLink structs.</returns>
        public virtual phdBaseListCl<CorpScenarioQualifierLinkStruc> getByPk(CorpScenarioQualifierLinkStruc struc,
               string orderBy) {
            phdBaseListCl<CorpScenarioQualifierLinkStruc> workList;
            lock (lockObj) {
                // TempOrderBy is shared state, so it is set and reset inside the same lock that
                // the inner getByPk takes; the lock is re-entrant on the same thread, so the
                // nested lock does not block.
                TempOrderBy = orderBy;
                workList = getByPk(struc);
                // Resetting to empty keeps this ordering from leaking into later queries that pass
                // no orderBy.
                TempOrderBy = string.Empty;
            }
            return workList;
        }
        /// <summary>
        /// Primes pk fields.
        /// </summary>
        /// <param name="inCorpScenarioId">.</param>        
        /// <param name="inCorpQualifierId">.</param>        
        /// <param name="inCorpQualifierTypeId">.</param>        
        /// <returns>A CorpScenarioQualifierLink struct.</returns>      
        public virtual CorpScenarioQualifierLinkStruc primePkFields(int inCorpScenarioId,
               int inCorpQualifierId,
               int inCorpQualifierTypeId) {
            CorpScenarioQualifierLinkStruc grp = new CorpScenarioQualifierLinkStruc();
            grp.Clear();
            grp.CorpScenarioId = inCorpScenarioId;
            grp.CorpQualifierId = inCorpQualifierId;
            grp.CorpQualifierTypeId = inCorpQualifierTypeId;
            return grp;
        }
        #endregion

        #region getByCluster Methods

        /// <summary>
        /// gets a list of corpscenarioqualifierlink structs by cluster.
        /// </summary>
        /// <param name="struc">A struct containing the cluster values to search for.</param>
        /// <returns>A list of CorpScenarioQualifierLink structs.</returns>
        public override phdBaseListCl<CorpScenarioQualifierLinkStruc> getByCluster(CorpScenarioQualifierLinkStruc struc) {
            // The cluster key equals the primary key, so the lookup is the same.
            return getByPk(struc);
        }

        internal phdBaseListCl<CorpScenarioQualifierLinkStruc> readRows() {
            phdBaseListCl<CorpScenarioQualifierLinkStruc> workList = new phdBaseListCl<CorpScenarioQualifierLinkStruc>();
            lock (lockObj) {
                // Reads the rows of a reader already opened by the caller; it opens and closes no
                // connection.
                while (PhdAdoClass.Read()) {
                    fillWorkStruct();
                    // The same workStruct is filled for each row, so the list gets each row's
                    // values through AddFromRead.
                    workList.AddFromRead(workStruct);
                }
            }

            return workList;
        }

        /// <summary>
        /// gets a list of corpscenarioqualifierlink structs by cluster.
        /// </summary>
        /// <param name="struc">A struct containing the cluster values to search for.</param>
        /// <param name="orderBy">The record order requested.</param>  
        /// <returns>A list of CorpScenarioQualifierLink structs.</returns>
        public virtual phdBaseListCl<CorpScenarioQualifierLinkStruc> getByCluster(CorpScenarioQualifierLinkStruc struc,
               string orderBy) {
            phdBaseListCl<CorpScenarioQualifierLinkStruc> workList;
            lock (lockObj) {
                // Same pattern as getByPk with orderBy: the order applies only to this call and is
                // cleared afterwards.
                TempOrderBy = orderBy;
                workList = getByCluster(struc);
                TempOrderBy = string.Empty;
            }
            return workList;
        }
        /// <summary>
        /// Primes cluster fields.
        /// </summary>
        /// <param name="inCorpScenarioId">.</param> 
        /// <param name="inCorpQualifierId">.</param> 
        /// <param name="inCorpQualifierTypeId">.</param> 
        /// <returns>A CorpScenarioQualifierLink struct.</returns>  
        public virtual CorpScenarioQualifierLinkStruc primeClusterFields(int inCorpScenarioId,
               int inCorpQualifierId,
               int inCorpQualifierTypeId) {
            // Cluster fields are the same as the primary key fields here.
            return primePkFields(inCorpScenarioId, inCorpQualifierId, inCorpQualifierTypeId);
        }
        #endregion

        #region getByFk Methods
        /// <summary>
        /// gets a list by fk.
        /// </summary>
        /// <param name="struc">A struct containing the fk values to search for.</param>
        /// <returns>A list of CorpScenarioQualifierLink structs.</returns>
        public virtual phdBaseListCl<CorpScenarioQualifierLinkStruc> getByFk(CorpScenarioQualifierLinkStruc struc) {
            phdBaseListCl<CorpScenarioQualifierLinkStruc> workList = new phdBaseListCl<CorpScenarioQualifierLinkStruc>();
             lock (lockObj) {
                StringBuilder sb = new StringBuilder();
                PhdAdoClass.clearParameters();
                // Only CorpScenarioId is bound, so every link for that scenario is returned
                // whatever the other fields of struc hold.
                PhdAdoClass.AddInputParameter<int>("InCorpScenarioId", struc.CorpScenarioId);
                PhdAdoClass.CmdType = CommandType.Text;
                PhdAdoClass.CmdText = "select CorpScenarioId, CorpQualifierId, CorpQualifierTypeId, QualifierSequence\r\n" +
                "            from Corp.ScenarioQualifierLink\r\n" +
                "            where (CorpScenarioId = @InCorpScenarioId)\r\n" +
                "            order by CorpScenarioId; ";
                try {
                    // The list is emptied before reading so a repeated call does not append to
                    // earlier results.
                    workList.Clear();
                    OpenConn(false);
                    PhdAdoClass.ExecuteReader();
                    while (PhdAdoClass.Read()) {
                        fillWorkStruct();
                        workList.AddFromRead(workStruct);
                    }
                }
                catch (Exception ex) {
                    throw new Exception(ex.Message);
                }
                finally {
                    // The connection is always closed here, whether or not the read failed.
                    CloseConn(false, false);
                }
            }
            return workList;
        }

        /// <summary>
        /// gets a list by fk.
        /// </summary>
        /// <param name="struc">A struct containing the fk values to search for.</param> 
        /// <param name="orderBy">The record order requested.</param>  
        /// <returns>A list of CorpScenarioQualifierLink structs.</returns>
        public virtual phdBaseListCl<CorpScenarioQualifierLinkStruc> getByFk(CorpScenarioQualifierLinkStruc struc,
               string orderBy) {
            phdBaseListCl<CorpScenarioQualifierLinkStruc> workList;
            lock (lockObj) {
                // The order is set and cleared around the inner call so it lasts only for this
                // query.
                TempOrderBy = orderBy;
                workList = getByFk(struc);
                TempOrderBy = string.Empty;
            }
            return workList;
        }
        #endregion
        #endregion


        #region CorpScenarioQualifierLinkClass Set
        /// <summary>
        /// Sets the data for one row within a table.
        /// </summary>
        /// <param name="struc">The struct of data to save.</param>
        /// <returns>The struct.</returns>
        public override CorpScenarioQualifierLinkStruc setById(CorpScenarioQualifierLinkStruc struc) {
            bool alreadyOpen = false;
            CorpScenarioQualifierLinkStruc workStruc = new CorpScenarioQualifierLinkStruc();
            string sprocName = "corp.IUD_CorpScenarioQualifierLinkTable";
            lock (lockObj) {
                try {
                    // alreadyOpen is set only when this call opens the connection itself, so the
                    // finally block closes only a connection it opened and leaves one opened by
                    // the caller in place.
                    if (PhdAdoClass.State != ConnectionState.Open) {
                        PhdAdoClass.openConnection();
                        alreadyOpen = true;
                    }
                    // Clearing the shared work table first ensures only this one row is sent.
                    PhdAdoClass.WorkTable.Rows.Clear();
                    addRowToIUDTable(struc);
                    if (struc.Status == RecordStatus.Insert) {
                        // New rows go through the id-returning call, and its result is kept in
                        // LastAutoInc so callers can read the generated key after the save.
                        LastAutoInc = PhdAdoClass.IUD_TableWithId("corp.IUD_CorpScenarioQualifierLink", sprocName);
                    }
                    else {
                        PhdAdoClass.IUD_Table("corp.IUD_CorpScenarioQualifierLink", sprocName);
                    }

                    // The returned copy is marked CURRENT; the struct passed in by the caller is
                    // not changed.
                    workStruc = struc;
                    workStruc.Status = RecordStatus.Clean;
                }
                catch (Exception ex) {
                    throw new Exception(ex.Message);
                }
                finally {
                    // Closing here only when this call opened the connection keeps any
                    // caller-owned connection open across several saves.
                    if (alreadyOpen) {
                        PhdAdoClass.closeConnection();
                    }
                }
            }
            return workStruc;
        }

        internal virtual CorpScenarioQualifierLinkStruc setById(IPhdAdo ado, CorpScenarioQualifierLinkStruc struc) {
            CorpScenarioQualifierLinkStruc workStruc = new CorpScenarioQualifierLinkStruc();
            lock (lockObj) {
                try {
                    // Rows are staged in this class's own work table but sent through the ado
                    // passed in, so the caller's connection and transaction are used and this
                    // method never opens or closes one.
                    PhdAdoClass.ClearRows();
                    addRowToIUDTable(struc);
                    if (struc.Status == RecordStatus.Insert) {
                        LastAutoInc = ado.IUD_TableWithId("corp.IUD_CorpScenarioQualifierLink", "InTable", PhdAdoClass.WorkTable);
                    }
                    else {
                        ado.IUD_Table("corp.IUD_CorpScenarioQualifierLink", "InTable", PhdAdoClass.WorkTable, true);
                    }
                    workStruc = struc;
                    workStruc.Status = RecordStatus.Clean;
                }
                catch (Exception ex) {
                    throw new Exception(ex.Message);
                }
            }
            return workStruc;
        }

        /// <summary>
        /// Sets all rows in a list to the server values.
        /// </summary>
        public override void setAll() {
            bool alreadyOpen = false;
            string sprocName = "corp.IUD_CorpScenarioQualifierLinkTable";
            lock (lockObj) {
                try {
                    if (PhdAdoClass.State != ConnectionState.Open) {
                        PhdAdoClass.openConnection();
                        alreadyOpen = true;
                    }
                    // The work table is cleared first so rows left from an earlier save are not
                    // sent again.
                    PhdAdoClass.ClearRows();
                    // Rows marked NOT_CURRENT are skipped, and CURRENT rows send nothing, so only
                    // new or changed rows from the live list reach the work table.
                    for (int i = 0; i < workList.Count; i++) {
                        if (workList[i].Status == RecordStatus.Clean) {
                            continue;
                        }
                        if (workList[i].Status != RecordStatus.Clean) {
                            addRowToIUDTable(workList[i]);
                        }
                    }
                    // Deleted rows sit in a separate list, not in the live list, so they are
                    // appended after the live rows; all of them go to the server in one IUD_Table
                    // call.
                    for (int i = 0; i < WorkList.DeletedList.Count; i++) {
                        addRowToIUDTable(workList.DeletedList[i]);
                    }

                    PhdAdoClass.IUD_Table("corp.IUD_CorpScenarioQualifierLink", sprocName);
                }
                catch (Exception ex) {
                    // TransactionError is set before rethrowing so whoever owns the surrounding
                    // transaction on PhdAdoClass can see the failure.
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(ex.Message);
                }
                finally {
                    if (alreadyOpen) {
                        PhdAdoClass.closeConnection();
                    }
                }
            }
        }

        internal virtual void setAlla(IPhdAdo ado) {
            lock (lockObj) {
                try {
                    PhdAdoClass.ClearRows();
                    for (int i = 0; i < workList.Count; i++) {
                        if (workList[i].Status == RecordStatus.Clean) {
                            continue;
                        }
                        if (workList[i].Status != RecordStatus.Clean) {
                            addRowToIUDTable(workList[i]);
                        }
                    }
                    for (int i = 0; i < WorkList.DeletedList.Count; i++) {
                        addRowToIUDTable(workList.DeletedList[i]);
                    }

                    // The passed-in ado sends all staged rows in one call, so the caller's
                    // transaction covers them.
                    ado.IUD_Table("corp.IUD_CorpScenarioQualifierLink", "InTable", PhdAdoClass.WorkTable, true);
                }
                catch (Exception ex) {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(ex.Message);
                }
            }
        }

        protected void addRowToIUDTable(CorpScenarioQualifierLinkStruc struc) {
            // CURRENT rows already match the server, so they add no row; this is why setById and
            // setAll send nothing for unchanged data.
            if (struc.Status == RecordStatus.Clean) {
                return;
            }

            // The order must match the columns built in buildTableSchema: the three key ids,
            // QualifierSequence, then Status in the RowAction slot and 0 in the SysId slot.
            object[] p =
                   { struc.CorpScenarioId,
                     struc.CorpQualifierId,
                     struc.CorpQualifierTypeId,
                     struc.QualifierSequence,
                     struc.Status,
                     0 };
            if (struc.Status == RecordStatus.Insert) {
                // A new row passes 5 to addRowToTable, pointing at the last slot of p, which lines
                // up with the SysId column; other rows are added with the whole array.
                addRowToTable(p, 5);
            }
            else {
                addRowToTable(p);
            }
        }
        #endregion


        #region CorpScenarioQualifierLinkClass Private Methods
        /// <summary>
        /// Builds the where clause for pk fields.
        /// </summary>
        /// <param name="struc">The struc with the data for the where clause.</param>
        /// <returns>A string containing the where clause.</returns>
        private string buildPkWhereClause(CorpScenarioQualifierLinkStruc struc) {
            StringBuilder sb = new StringBuilder();
            // A key field below zero is left out of the filter, so a cleared struct gives no where
            // clause and getAll returns every row; for example ids 7, -1, -1 select all links for
            // scenario 7.
            if (struc.CorpScenarioId >= 0) {
                addFieldToWhereClause("CorpScenarioId", sb, struc.CorpScenarioId);
            }
            if (struc.CorpQualifierId >= 0) {
                addFieldToWhereClause("CorpQualifierId", sb, struc.CorpQualifierId);
            }
            if (struc.CorpQualifierTypeId >= 0) {
                addFieldToWhereClause("CorpQualifierTypeId", sb, struc.CorpQualifierTypeId);
            }
            // The conditions are wrapped in parentheses only when at least one was added; with
            // none the result is empty, not "()".
            return sb.Length > 0 ? " (" + sb.ToString() + ") " : string.Empty;
        }

        /// <summary>
        /// Builds the where clause for cluster fields.
        /// </summary>
        /// <param name="struc">The struc with the data for the where clause.</param>
        /// <returns>A string containing the where clause.</returns>
        private string buildClusterWhereClause(CorpScenarioQualifierLinkStruc struc) {
            return buildPkWhereClause(struc);
        }

        protected virtual void addFkToWhereClause(StringBuilder sb, CorpScenarioQualifierLinkStruc struc) {
            // Unlike the pk clause, a foreign key value is used only when greater than zero. Each
            // column used is also appended to TempOrderBy, so "CorpScenarioId" becomes
            // "CorpScenarioId, CorpQualifierId" when both are set.
            if (struc.CorpQualifierId > 0) {
                addFieldToWhereClause("CorpQualifierId", sb, struc.CorpQualifierId);
                if (TempOrderBy.Length > 0) {
                    TempOrderBy = TempOrderBy.Trim() + ", CorpQualifierId";
                }
                else {
                    TempOrderBy = "CorpQualifierId";
                }
            }
            if (struc.CorpScenarioId > 0) {
                addFieldToWhereClause("CorpScenarioId", sb, struc.CorpScenarioId);
                if (TempOrderBy.Length > 0) {
                    TempOrderBy = TempOrderBy.Trim() + ", CorpScenarioId";
                }
                else {
                    TempOrderBy = "CorpScenarioId";
                }
            }
        }

        /// <summary>
        /// Sets up the values to access the data in the table.
        /// </summary>
        private void setupSqlStatements() {
            TableId = TableIdCl.TableId("CorpScenarioQualifierLink");
            TableName = "CorpScenarioQualifierLink";
            baseSelect = "select CorpScenarioId, CorpQualifierId, CorpQualifierTypeId,\r\n" +
            " QualifierSequence\r\n" +
            "  from Corp.ScenarioQualifierLink";
            DefaultOrderBy = " order by CorpScenarioId, CorpQualifierId, " +
            "CorpQualifierTypeId";
            PkDefaultOrderBy = " order by CorpScenarioId, CorpQualifierId, CorpQualifierTypeId";
            // defaultWhere expects all three key parameters; a lookup on part of the key goes
            // through buildPkWhereClause instead.
            defaultWhere = "  where (CorpScenarioId = @InCorpScenarioId and CorpQualifierId = @InCorpQualifierId and CorpQualifierTypeId = @InCorpQualifierTypeId)";
            defaultRange = " where (CorpScenarioId >= @StartCorpScenarioId and CorpScenarioId <= @EndCorpScenarioId and " +
            "CorpQualifierId = @StartCorpQualifierId and CorpQualifierId = @EndCorpQualifierId and " +
            "CorpQualifierTypeId = @StartCorpQualifierTypeId and CorpQualifierTypeId = @EndCorpQualifierTypeId)";
            // The insert, update and delete statements are left empty because saves go through the
            // IUD stored procedures.
            InsertRowsSql = string.Empty;
            UpdateRowsSql = string.Empty;
            DeleteRowsSql = string.Empty;
            // The schema is built last, after TableName is set.
            buildTableSchema();
        }

        /// <summary>
        /// Fills the work struct with the row's data.
        /// </summary>
        protected override void fillWorkStruct() {
            // Columns are read by position, so the select lists must keep the order
            // CorpScenarioId, CorpQualifierId, CorpQualifierTypeId, QualifierSequence.
            workStruct.CorpScenarioId = PhdAdoClass.GetInt32(0);
            workStruct.CorpQualifierId = PhdAdoClass.GetInt32(1);
            workStruct.CorpQualifierTypeId = PhdAdoClass.GetInt32(2);
            workStruct.QualifierSequence = PhdAdoClass.GetInt32(3);
        }

        /// <summary>
        /// Adds row data to the IUD table.
        /// </summary>
        /// <param name="sender">The event handler firing the event.</param>
        /// <param name="data">The struct being added to the table.</param>
        protected override void ListAddEventHandler(object sender, CorpScenarioQualifierLinkStruc data) {
            // The new row is stamped with the list's next inserted id before listeners are told of
            // the change.
            data.NextInsertedId = workList.NextInsertedId;
            PhdDbEventArgs<CorpScenarioQualifierLinkStruc> de = new PhdDbEventArgs<CorpScenarioQualifierLinkStruc>(data,
                                                           "CorpScenarioQualifierLinkList");
            evMgr.Fire<CorpScenarioQualifierLinkEvEnum, PhdDbEventArgs<CorpScenarioQualifierLinkStruc>>(
                CorpScenarioQualifierLinkEvEnum.CorpScenarioQualifierLinkListChanged, this, de);
            // Marking the list dirty records that there are unsaved changes.
            workList.ListDirty = true;
        }

        /// <summary>
        /// Changes row data in the IUD table.
        /// </summary>
        /// <param name="sender">The event handler firing the event.</param>
        /// <param name="data">The struct being added to the table.</param>
        protected override void ListChangeEventHandler(object sender, CorpScenarioQualifierLinkStruc data) {
            PhdDbEventArgs<CorpScenarioQualifierLinkStruc> de = new PhdDbEventArgs<CorpScenarioQualifierLinkStruc>(data,
                                                           "CorpScenarioQualifierLinkList");
            evMgr.Fire<CorpScenarioQualifierLinkEvEnum, PhdDbEventArgs<CorpScenarioQualifierLinkStruc>>(CorpScenarioQualifierLinkEvEnum.CorpScenarioQualifierLinkListChanged, this, de);
            // A row whose status changes to DELETED is moved into the deleted list so setAll sends
            // it to the server.
            if (data.Status == RecordStatus.Delete) {
                WorkList.saveToDeleted(data);
            }
            workList.ListDirty = true;
        }

        /// <summary>
        /// Removes row data from the IUD table.
        /// </summary>
        /// <param name="sender">The event handler firing the event.</param>
        /// <param name="data">The struct being added to the table.</param>
        protected override void ListDeleteEventHandler(object sender, CorpScenarioQualifierLinkStruc data) {
            PhdDbEventArgs<CorpScenarioQualifierLinkStruc> de = new PhdDbEventArgs<CorpScenarioQualifierLinkStruc>(data,
                                                           "CorpScenarioQualifierLinkList");
            evMgr.Fire<CorpScenarioQualifierLinkEvEnum, PhdDbEventArgs<CorpScenarioQualifierLinkStruc>>(CorpScenarioQualifierLinkEvEnum.CorpScenarioQualifierLinkListDeleted, this, de);
            workList.ListDirty = true;
        }

        protected void addRowToTable(CorpScenarioQualifierLinkStruc struc) {
            object[] p =
                   { struc.CorpScenarioId,
                     struc.CorpQualifierId,
                     struc.CorpQualifierTypeId,
                     struc.QualifierSequence};
            addRowToTable(p);
        }

        protected void buildTableSchema() {
            createDataTable("CorpScenarioQualifierLink");
            // The six columns must stay in the order used by the arrays built in addRowToIUDTable;
            // RowAction and SysId carry the row status and the inserted id to the procedure.
            buildTableSchema("CorpScenarioId", "int");
            buildTableSchema("CorpQualifierId", "int");
            buildTableSchema("CorpQualifierTypeId", "int");
            buildTableSchema("QualifierSequence", "int");
            buildTableSchema("RowAction", "int");
            buildTableSchema("SysId", "int");
        }
        #endregion

        public void ImportData() {
            try {
                // The import opens its own connection and always closes it, even if the caller had
                // one open.
                PhdAdoClass.openConnection();
                PhdAdoClass.ImportTable(TableName, "dbo.import_CorpScenarioQualifierLink");
            }
            catch (Exception ex) {
                throw new Exception(ex.Message);
            }
            finally {
                PhdAdoClass.closeConnection();
            }
        }
    }

}
