/*
 * Reads and writes rows of the Cases.Zones table for one data-access label, keeping them in a
 * typed work list built on phdSqlBaseTable. Read methods turn a partly filled CaseZonesStruc into
 * a where clause on the primary key (CompletionId), the cluster (CorpZoneId, CaseCaseId, ApiCode)
 * or the foreign keys. They run the select and merge the result with changes in the work list that
 * are not yet written. Write methods turn each pending record into a row of a work DataTable and
 * send the whole table in one IUD_Table call. Shared query state (parameters, SqlStr, TempOrderBy)
 * and the current ado are guarded by one per-instance lock. Methods that take an IPhdAdo reuse the
 * caller's connection, while the others open and close their own.
 */
using System;
using System.Text;
using System.Data.SqlTypes;
using System.Data.SqlClient;

using PRIVARA.Common;
using PRIVARA.EventManager;
using EcoIface;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
    internal class CaseZonesClass : phdSqlBaseTable<CaseZonesStruc>
    {
        #region Instantiations

        // Single instance of class in software component -- singleton

        private static readonly CaseZonesClass instance = new CaseZonesClass();
        /// <summary>
        /// Shared instance built with the base class's default label. CaseZonesClassNewInstance
        /// instead gives a separate object with its own label, lock and work list.
        /// </summary>
        public static CaseZonesClass CaseZonesClassInstance
        { get { return instance; } }

        public static CaseZonesClass CaseZonesClassNewInstance(string dalLabel)
        { return new CaseZonesClass(dalLabel); }

        /// <summary>
        /// Per-instance lock around every use of the shared query state and the swapped ado. C#
        /// locks are reentrant on one thread, so the orderBy overloads can hold it while calling
        /// the plain overloads, which lock again.
        /// </summary>
        private object lockObj;

        #endregion Instantiations

        #region Properties

        public int NextInsertedId
        {
            // Comes from the work list, the same counter ListAddEventHandler stamps onto each
            // added record.
            get { return WorkList.NextInsertedId; }
        }
        #endregion Properties

        #region Constructors

        internal CaseZonesClass()
        {
            // Select text, default order and the DataTable schema must be in place before any get
            // or set, so each constructor runs this first.
            setupSqlStatements();
            lockObj = new object();
        } // end of CaseZonesClass


        internal CaseZonesClass(string dalLabel)
            : base(dalLabel)
        {
            // Same setup as the default constructor, after the base class has been given the
            // label.
            setupSqlStatements();
            lockObj = new object();
        } // end of CaseZonesClass

        #endregion Constructors

        #region Base database functionality methods

        public override phdBaseListCl<CaseZonesStruc> getAll()
        {
            // An empty-key struc is passed to getByPk. If Clear leaves CompletionId below zero,
            // buildPkWhereClause adds no condition and the select covers the whole table.
            CaseZonesStruc struc = new CaseZonesStruc();
            struc.Clear(); // Clear all values to some invalid value first

            return getByPk(struc);
        } // end of getAll

        public virtual phdBaseListCl<CaseZonesStruc> getById(CaseZonesStruc struc) // Synonym for primary key method
        {
            return getByPk(struc);
        } // end of getById

        // Method: Get by primary key - primary key is the where clause
        public override phdBaseListCl<CaseZonesStruc> getByPk(CaseZonesStruc struc)
        {
            phdBaseListCl<CaseZonesStruc> localList = new phdBaseListCl<CaseZonesStruc>();

            lock (lockObj)
            {
                // Clears parameters left by an earlier query before the where-clause builder adds
                // this one's.
                PhdAdoClass.clearParameters();
                buildPkSelectStatement(buildPkWhereClause(struc));

                try
                {
                    BaseExecuteReader(localList);
                    // Rows read from the database are reconciled with work-list records that are
                    // added, changed or deleted but not yet written.
                    MergeLists(localList);
                }
                catch (PhdDbException e)
                {
                    // Only the message is carried into the new exception, so the inner exception
                    // and its stack are not kept.
                    throw new PhdDbException(e.Message);
                }
            }

            return localList;
        } // end of getByPk

        // Method: Get by primary key with order by prepended to where clause
        public virtual phdBaseListCl<CaseZonesStruc> getByPk(CaseZonesStruc struc, string orderBy)
        {
            phdBaseListCl<CaseZonesStruc> localList;

            lock (lockObj)
            {
                // TempOrderBy is shared state, so it is set and cleared inside the lock to apply
                // only to this one call.
                TempOrderBy = orderBy;
                localList = getByPk(struc);
                TempOrderBy = string.Empty;
            }

            return localList;
        } // end of getByPk

        // Method: get struct with primary key pre-filled
        public virtual CaseZonesStruc primePkFields(int inCaseZoneId)
        {
            CaseZonesStruc struc = new CaseZonesStruc();
            struc.Clear();


            // The only key column is CompletionId, so the parameter is stored there and every
            // other field keeps its cleared value.
            struc.CompletionId = inCaseZoneId;
            return struc;
        } // end of primePkFields

        // Method: Get by above key - override where clause with where cluster
        public override phdBaseListCl<CaseZonesStruc> getByCluster(CaseZonesStruc struc)
        {
            phdBaseListCl<CaseZonesStruc> localList = new phdBaseListCl<CaseZonesStruc>();

            lock (lockObj)
            {
                PhdAdoClass.clearParameters();
                buildClusterSelectStatement(buildClusterWhereClause(struc));

                try
                {
                    BaseExecuteReader(localList);
                    MergeLists(localList);
                }
                catch (PhdDbException e)
                {
                    throw new PhdDbException(e.Message);
                }
            }

            return localList;
        } // end of getByCluster


        // Method: Used in recursive database selection with a bound ado.
        internal virtual phdBaseListCl<CaseZonesStruc> getByCluster(IPhdAdo ado, CaseZonesStruc struc)
        {
            // The bound ado is swapped in only for the duration of the call; the saved ado is
            // restored even if getByCluster throws.
            IPhdAdo saveado = PhdAdoClass;
            PhdAdoClass = ado;

            phdBaseListCl<CaseZonesStruc> localList;
            try
            {
                // This call takes lockObj itself, so the select runs against the bound ado.
                localList = getByCluster(struc);
            }
            finally
            {
                PhdAdoClass = saveado;
            }

            return localList;
        } // end of getByCluster


        // Method: read rows from current ado result set
        internal phdBaseListCl<CaseZonesStruc> readRows(IPhdAdo ado)
        {
            phdBaseListCl<CaseZonesStruc> localList = new phdBaseListCl<CaseZonesStruc>();

            lock (lockObj)
            {
                // The caller's ado has a result set already open. It is swapped in so
                // fillWorkStruct reads from it, then the saved ado is put back after the loop.
                IPhdAdo savePhdAdoClass = PhdAdoClass;
                PhdAdoClass = ado;

                while (PhdAdoClass.Read())
                {
                    // Each row is loaded into the shared workStruct and then handed to
                    // AddFromRead, so the list receives one entry per Read until the result set
                    // ends.
                    fillWorkStruct();
                    localList.AddFromRead(workStruct);
                }
                MergeLists(localList);

                PhdAdoClass = savePhdAdoClass;
            }

            return localList;
        } // end of readRows



        // Method: Get by partial primary key - override where clause and order by with cluster
        public virtual phdBaseListCl<CaseZonesStruc> getByCluster(CaseZonesStruc struc, string orderBy)
        {
            phdBaseListCl<CaseZonesStruc> localList;

            lock (lockObj)
            {
                TempOrderBy = orderBy;
                localList = getByCluster(struc);
                TempOrderBy = string.Empty;
            }

            return localList;
        } // end of getByCluster

        // Method: get struct with primary key pre-filled
        public virtual CaseZonesStruc primeClusterFields(int inCorpZoneId, int inCaseCaseId, string inApiCode)
        {
            CaseZonesStruc struc = new CaseZonesStruc();
            struc.Clear();


            // Unset values drop out of the cluster where clause. For example,
            // primeClusterFields(5, 0, "") filters on CorpZoneId = 5 only, because 0 fails the > 0
            // test and the empty ApiCode is skipped.
            struc.CorpZoneId = inCorpZoneId;
            struc.CaseCaseId = inCaseCaseId;
            struc.ApiCode = inApiCode;

            return struc;
        } // end of primeClusterFields

        // Method: Get all by any foreign key ...
        public virtual phdBaseListCl<CaseZonesStruc> getByFk(CaseZonesStruc struc)
        {
            phdBaseListCl<CaseZonesStruc> localList = new phdBaseListCl<CaseZonesStruc>();

            lock (lockObj)
            {
                StringBuilder sb = new StringBuilder();

                PhdAdoClass.clearParameters();
                // Besides adding where conditions, this appends each used key column to
                // TempOrderBy.
                addFkToWhereClause(sb, struc);
                // Builds SqlStr from the collected conditions, or selects every row if none were
                // added.
                buildFkSelect(sb);

                try
                {
                    BaseExecuteReader(localList);
                    MergeLists(localList); // Merge with any unwritten adds/changes/deletes
                }
                catch (PhdDbException e)
                {
                    throw new PhdDbException(e.Message);
                }

                // Clears the key columns that addFkToWhereClause appended, so they do not carry
                // into the next query.
                TempOrderBy = string.Empty;
            }
            return localList;
        } // end of getByFk


        // Method: Get all by foreign key with optional Wheres and Order bys prepended
        public virtual phdBaseListCl<CaseZonesStruc> getByFk(CaseZonesStruc struc, string orderBy)
        {
            phdBaseListCl<CaseZonesStruc> localList;

            lock (lockObj)
            {
                TempOrderBy = orderBy;
                localList = getByFk(struc);
                TempOrderBy = string.Empty;
            }

            return localList;
        } // end of getByFk

        // Method: Set a single CaseZonesStruc record
        public override CaseZonesStruc setById (CaseZonesStruc struc)
        {
            bool ownConnection = false;
            CaseZonesStruc retkey = new CaseZonesStruc();

            // Passed as the second argument to both IUD calls below.
            string cmd = "IUD_CaseZonesTable";

            lock (lockObj)
            {
                try
                {
                    // The connection is opened here only if the caller does not already hold it
                    // open. ownConnection records that, so the finally block closes only a
                    // connection this method opened.
                    if (PhdAdoClass.State != System.Data.ConnectionState.Open)
                    {
                        PhdAdoClass.openConnection();
                        ownConnection = true;
                    }

                    // Empties the work table so that only this one record is sent.
                    PhdAdoClass.ClearRows();
                    addRowToIUDTable(struc);

                    if (struc.Status == RecordStatus.Insert)
                    {
                        // For an insert, the call also returns the new identity value, which is
                        // kept in LastAutoInc and written into the returned record's CompletionId.
                        LastAutoInc = PhdAdoClass.IUD_TableWithId("IUD_CaseZones", cmd);
                    }
                    else
                    {
                        PhdAdoClass.IUD_Table("IUD_CaseZones", cmd);
                    }

                    retkey = struc;
                    if (struc.Status == RecordStatus.Insert)
                    {
                        retkey.CompletionId = LastAutoInc;
                    }
                    // The returned record is marked Clean because it now matches the database.
                    retkey.Status = RecordStatus.Clean;
                }
                catch (PhdDbException e)
                {
                    throw new PhdDbException(e.Message);
                }
                finally
                {
                    if (ownConnection)
                    {
                        PhdAdoClass.closeConnection();
                    }
                }
            }

            return retkey;
        } // end of setById

        /// <summary>
        /// Same as setById, but the built work table is sent through the caller's ado as the
        /// "InTable" argument, and no connection is opened or closed here.
        /// </summary>
        internal virtual CaseZonesStruc setById(IPhdAdo ado, CaseZonesStruc struc)
        {
            CaseZonesStruc retkey = new CaseZonesStruc();

            lock (lockObj)
            {
                try
                {
                    PhdAdoClass.ClearRows();
                    addRowToIUDTable(struc);

                    if (struc.Status == RecordStatus.Insert)
                    {
                        // The row goes into this instance's own PhdAdoClass.WorkTable, but the
                        // call is made on the caller's ado.
                        LastAutoInc = ado.IUD_TableWithId("IUD_CaseZones", "InTable", PhdAdoClass.WorkTable);
                    }
                    else
                    {
                        ado.IUD_Table("IUD_CaseZones", "InTable", PhdAdoClass.WorkTable, true);
                    }

                    retkey = struc;
                    if (struc.Status == RecordStatus.Insert)
                    {
                        retkey.CompletionId = LastAutoInc;
                    }
                    retkey.Status = RecordStatus.Clean;
                }
                catch (PhdDbException e)
                {
                    throw new PhdDbException(e.Message);
                }
            }

            return retkey;
        } // end of setById

        // Method: Update all - changed, deleted, added
        public override void setAll()
        {
	        bool		ownConnection = false;
            // Used as both procedure arguments of the single IUD_Table call below.
            string cmd = "IUD_CaseZones";

            lock (lockObj)
            {
                try
                {
                    if (PhdAdoClass.State != System.Data.ConnectionState.Open)
                    {
                        PhdAdoClass.openConnection();
                        ownConnection = true;
                    }

                    // All pending records are collected into one freshly cleared work table and
                    // written in a single call.
                    PhdAdoClass.ClearRows();

                    // Clean records are skipped. For example, a list holding one Clean, one Insert
                    // and one Update record, plus one record in DeletedList, sends three rows.
                    for (int i = 0; i < workList.Count; ++i)
                    {
                        if (workList[i].Status != RecordStatus.Clean)
                        {
                            addRowToIUDTable(workList[i]);
                        }
                    }

                    // Records marked Delete are not in the main list but in DeletedList, where
                    // ListChangeEventHandler put them, so they are added in a second pass.
                    for (int i = 0; i < WorkList.DeletedList.Count; ++i)
                    {
                        addRowToIUDTable(workList.DeletedList[i]);
                    }

                    PhdAdoClass.IUD_Table("IUD_CaseZones", cmd);
                }
                catch (PhdDbException e)
                {
		            // The flag is set on the shared ado before rethrowing, so a caller can see
		            // that this write failed.
		            PhdAdoClass.TransactionError = true;
                    throw new PhdDbException(e.Message);
                }
                finally
                {
                    if (ownConnection)
                    {
                        PhdAdoClass.closeConnection();
                    }
                }
            }
        } // end of setAll

        /// <summary>
        /// Same collection as setAll, sent through the caller's ado with the work table as
        /// "InTable". Connection handling is left to the caller.
        /// </summary>
        internal virtual void setAlla(IPhdAdo ado)
        {
            lock (lockObj)
            {
                try
                {
                    PhdAdoClass.ClearRows();
                    for (int i = 0; i < workList.Count; ++i)
                    {
                        if (workList[i].Status != RecordStatus.Clean)
                        {
                            addRowToIUDTable(workList[i]);
                        }
                    }

                    for (int i = 0; i < WorkList.DeletedList.Count; ++i)
                    {
                        addRowToIUDTable(workList.DeletedList[i]);
                    }

                    ado.IUD_Table("IUD_CaseZones", "InTable", PhdAdoClass.WorkTable, true);
                }
                catch (PhdDbException e)
                {
                    PhdAdoClass.TransactionError = true;
                    throw new PhdDbException(e.Message);
                }
            }
        } // end of setAll
        #endregion Base database functionality methods


        #region workroom methods - not database methods

        protected void addRowToIUDTable(CaseZonesStruc struc)
        {
            // A Clean record has nothing to write, so it adds no row. This keeps the work table
            // limited to inserts, updates and deletes.
            if (struc.Status == RecordStatus.Clean)
                return;

            if (struc.Status == RecordStatus.Insert)
            {
                // The seven values follow the schema column order, with Status last in the
                // RowAction slot. Inserts use the overload with the extra 0 argument, and other
                // statuses use the plain one.
                addRowToTable
                    (
                        new object[]
                        {
                            struc.CompletionId, struc.CorpZoneId, struc.CaseCaseId, 
                            struc.ApiCode, struc.LPref, struc.UPref,
                            struc.Status
                        },
                        0
                    );
	        }
	        else
            {
                addRowToTable
                    (
                        new object[] { struc.CompletionId, struc.CorpZoneId, struc.CaseCaseId, 
                        struc.ApiCode, struc.LPref, struc.UPref,
                        struc.Status }
                    );
	        }
        } // end of addRowToIUDTable

        // Method: Where clause builds
        private string buildPkWhereClause(CaseZonesStruc struc)
        {
            StringBuilder whereclause = new StringBuilder();

            // Zero counts as a key here (>= 0), unlike the cluster and foreign-key builders, which
            // need > 0. CompletionId = 0 therefore produces a condition, while -1 produces none.
            if (struc.CompletionId >= 0)
                addFieldToWhereClause<Int32>("CompletionId", whereclause, struc.CompletionId);

            // Conditions are wrapped in parentheses. With no condition the empty string is
            // returned, and the select runs without a where.
            if (whereclause.Length > 0)
                return " (" + whereclause.ToString() + ") ";
            else
                return string.Empty;
        } // End of buildPkWhereClause


        private string buildClusterWhereClause(CaseZonesStruc struc)
        {
            StringBuilder whereclause = new StringBuilder();

            // Each cluster field is used only when set: ids greater than zero and a non-empty
            // ApiCode. Any combination of the three may appear.
            if (struc.CorpZoneId > 0)
                addFieldToWhereClause<Int32>("CorpZoneId", whereclause, struc.CorpZoneId);

            if (struc.CaseCaseId > 0)
                addFieldToWhereClause<Int32>("CaseCaseId", whereclause, struc.CaseCaseId);

            if (struc.ApiCode != string.Empty)
                addFieldToWhereClause<String>("ApiCode", whereclause, struc.ApiCode);

            if (whereclause.Length > 0)
                return " (" + whereclause.ToString() + ") ";
            else
                return string.Empty;
        } // End of buildClusterWhereClause

        // Method: Add order by clause to query
        private void buildFkSelect(StringBuilder sb)
        {
            // Anything longer than one character counts as a condition. The filtered and
            // unfiltered forms both end with DefaultOrderBy.
            if (sb.Length > 1)
            {
                SqlStr = baseSelect + " where (" + sb
                + ")" + DefaultOrderBy;
            }
            else
            {
                SqlStr = baseSelect + DefaultOrderBy;
            }
        } // End of buildFkSelect

        // Method: Add fields to where clause
        protected virtual void addFkToWhereClause(StringBuilder sb, CaseZonesStruc struc)
        {
            // Each foreign key used is also appended to TempOrderBy. For example, CaseCaseId = 7
            // and CorpZoneId = 3 with TempOrderBy "ApiCode " give "ApiCode, CaseCaseId,
            // CorpZoneId".
            if (struc.CaseCaseId > 0)
            {
                addFieldToWhereClause<Int32>("CaseCaseId", sb, struc.CaseCaseId);

                if (TempOrderBy.Length > 0)
                    TempOrderBy = TempOrderBy.Trim() + ", " + "CaseCaseId";
                else
                    TempOrderBy = "CaseCaseId";
            }

            // Tested independently of CaseCaseId, so either key alone, both, or neither can make
            // up the filter.
            if (struc.CorpZoneId > 0)
            {
                addFieldToWhereClause<Int32>("CorpZoneId", sb, struc.CorpZoneId);

                if (TempOrderBy.Length > 0)
                    TempOrderBy = TempOrderBy.Trim() + ", " + "CorpZoneId";
                else
                    TempOrderBy = "CorpZoneId";
            }

            return;
        }  // End of addFkToWhereClause


        private void setupSqlStatements()
        {
            TableId = TableIdCl.TableId("CaseZones");
            TableName = "CaseZones";

            // The column order here sets the reader ordinals 0 to 5 used in fillWorkStruct, so the
            // two must change together.
            baseSelect
                = @"select CompletionId, CorpZoneId, CaseCaseId,
                  ApiCode, LPref, UPref
           from Cases.Zones";

            DefaultOrderBy
                = " order by CorpZoneId, CaseCaseId, ApiCode";

            PkDefaultOrderBy = " order by CompletionId"; // May not be needed if there is no date or linked structure fields

            // Parameter names here (@InCaseZoneId, @StartCaseZoneId, @EndCaseZoneId) differ from
            // the column name CompletionId. Any code binding them must use these names.
            defaultWhere = "  where (CompletionId = @InCaseZoneId)";

            defaultRange
                = " where (CompletionId >= @StartCaseZoneId and CompletionId <= @EndCaseZoneId)";

            // Left empty. Writes in this class go through the IUD_Table calls, which name the
            // IUD_CaseZones procedure.
            InsertRowsSql = string.Empty;
            UpdateRowsSql = string.Empty;
            DeleteRowsSql = string.Empty;

            buildTableSchema(); // Setup the DataTable schema
        } // End of setupSqlStatements

        // Method: fill a struct with result set
        protected override void fillWorkStruct()
        {
            // Ordinals match the baseSelect column list: 0 CompletionId, 1 CorpZoneId, 2
            // CaseCaseId, 3 ApiCode, 4 LPref, 5 UPref.
            workStruct.CompletionId = PhdAdoClass.GetInt32(0);
            workStruct.CorpZoneId = PhdAdoClass.GetInt32(1);
            workStruct.CaseCaseId = PhdAdoClass.GetInt32(2);
            // Trimmed so trailing spaces from the column do not reach the struc or later ApiCode
            // comparisons.
            workStruct.ApiCode = PhdAdoClass.GetString(3).Trim();
	        workStruct.LPref = PhdAdoClass.GetInt32(4);
            workStruct.UPref = PhdAdoClass.GetInt32(5);
        } // End of fillWorkStruct


        protected override void ListAddEventHandler(object sender, CaseZonesStruc data)
        {
            // The id is stamped before the event fires, so listeners already see it on the record.
            data.NextInsertedId = workList.NextInsertedId; // Give it the ID

            PhdDbEventArgs<CaseZonesStruc> ea
                = new PhdDbEventArgs<CaseZonesStruc>(data, "CaseZonesList");
            evMgr.Fire <CaseZonesEvEnum, PhdDbEventArgs<CaseZonesStruc>>(CaseZonesEvEnum.CaseZonesListChanged, this, ea);

            workList.ListDirty = true;
        } // end of ListAddEventHandler


        protected override void ListChangeEventHandler(object sender, CaseZonesStruc data)
        {
            PhdDbEventArgs<CaseZonesStruc> ea
                = new PhdDbEventArgs<CaseZonesStruc>(data, "CaseZonesList");

            evMgr.Fire<CaseZonesEvEnum, PhdDbEventArgs<CaseZonesStruc>>(CaseZonesEvEnum.CaseZonesListChanged, this, ea);

	        // A change to Delete status moves the record into the deleted list, which is where
	        // setAll and setAlla pick it up for writing.
	        if (data.Status == RecordStatus.Delete)
	        {
                WorkList.saveToDeleted(data);
	        }
            // The list is marked dirty after every change, whatever the new status.
            workList.ListDirty = true;
        } // end of ListChangeEventHandler


        protected override void ListDeleteEventHandler(object sender, CaseZonesStruc data)
        {
            PhdDbEventArgs<CaseZonesStruc> ea
                = new PhdDbEventArgs<CaseZonesStruc>(data, "CaseZonesList");

            // Fires the Deleted event rather than the Changed one used by the add and change
            // handlers.
            evMgr.Fire<CaseZonesEvEnum, PhdDbEventArgs<CaseZonesStruc>>(CaseZonesEvEnum.CaseZonesListDeleted, this, ea);
            workList.ListDirty = true;
        } // end of ListDeleteEventHandler


        // Add row to case zones workTable
        protected void addRowToTable(CaseZonesStruc struc)
        {
            // Writes only the six data columns, without the status value that addRowToIUDTable
            // appends for RowAction.
            addRowToTable
            (
                    new object[] { struc.CompletionId, struc.CorpZoneId, struc.CaseCaseId, 
                    struc.ApiCode, struc.LPref, struc.UPref }
            );
        } // end of addRowToTable

        // Build Data table to service gets - only create once
        protected void buildTableSchema()
        {
            // Column order below must match the object arrays in addRowToIUDTable. CompletionId is
            // the only column flagged as key.
            createDataTable("CaseZones");

            // Column(s) for primary keys
    	    buildTableSchema("CompletionId", "int", true);

            // Foreign Key Fields
            buildTableSchema("CorpZoneId", "int");
            buildTableSchema("CaseCaseId", "int");

            // Field not in Primary Key
            buildTableSchema("ApiCode", "string");

            // Non-key t-sql fields
            buildTableSchema("LPref", "int");
            buildTableSchema("UPref", "int");

            // Needed for IUD operations
            buildTableSchema("RowAction", "int");
        } // end of buildTableSchema


	    #endregion workroom methods - not database methods

	    #region import data from dbo.import_ tables

	    /*
	     * ApiCode - import_CaseZones
	     *    Attribute code - not null
	     * LPref - import_CaseZones
	     */
		public void ImportData()
		{
			// Opens and closes the connection itself whatever its prior state, unlike setById and
			// setAll. It moves the rows of dbo.import_CaseZones into the table named by TableName.
			try
			{
				PhdAdoClass.openConnection();
				PhdAdoClass.ImportTable(TableName, "dbo.import_CaseZones");
			}
			catch (PhdDbException dbe)
			{
				throw new PhdDbException(dbe.Message);
			}
			finally
			{
				PhdAdoClass.closeConnection();
			}
		}
	    
	    #endregion
    }
}
