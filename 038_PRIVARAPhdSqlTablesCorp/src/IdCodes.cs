using System;
using System.Collections.Generic;
using System.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables.Corp
{
    /// <summary>
    /// A class to provide CRUD operations on the <c>idCodes</c>
    /// table.
    /// </summary>
    public class CorpIdCodesClass : phdSqlBaseTable<CorpIdCodesStruc>
    {
        #region Data Members - Private

        private DataTable idCodesTable;
        private static readonly CorpIdCodesClass instance = new CorpIdCodesClass();
        private readonly object lockObj;

        #endregion Data Members - Private

        #region Properties - Public

        #region CorpIdCodesClassInstance

        /// <summary>
        /// Implements a static <c>CorpIdCodesClass</c> that references 
        /// the <c>PhdAdoClass</c> copy in the DAL layer.
        /// </summary>
        public static CorpIdCodesClass CorpIdCodesClassInstance { get => instance;}

        #endregion CorpIdCodesClassInstance

        #region CorpIdCodesClassNewInstance

        /// <summary>
        /// Creates a new instance of the <c>CorpIdCodesClass</c> with it's own copy of 
        /// the <c>PhdClass</c>.
        /// </summary>
        public static CorpIdCodesClass CorpIdCodesClassNewInstance(string dalLabel)
        {
            return new CorpIdCodesClass(dalLabel);
        }

        #endregion CorpIdCodesClassNewInstance

        #endregion Properties - Public

        #region NextInsertedId

        /// <summary>
        /// Put the next sequential temporary id that will be inserted into the database 
        /// into the List object.
        /// </summary>
        public int NextInsertedId
        {
            get
            {
                // Delegates to the list, so the value is whatever temporary id the list will hand
                // out next; nothing here reserves it.
                return WorkList.NextInsertedId;
            }
        }
        #endregion NextInsertedId

        #region Constructors and Finalizers

        /// <exclude/>
        internal CorpIdCodesClass()
        {
            setupSqlStatements();
            lockObj = new object();
        }

        /// <exclude/>
        internal CorpIdCodesClass(string dalLabel)
            : base(dalLabel)
        {
            setupSqlStatements();
            lockObj = new object();
        }

        #endregion Constructors and Finalizers

        #region Methods - Public

        #region hasBeenLoaded

        /// <summary>
        /// Determines if the ID Codes has already been loaded from the 
        /// database.
        /// </summary>
        /// <returns>A value indicating whether the ID Codes has been loaded from the database.</returns>
        public bool hasBeenLoaded()
        {
            bool hbLoaded = false;

            // The table is treated as loaded only when the update tracker reports the cached copy
            // as current for the corp idCodes entry.
            hbLoaded = UpdateGuidList.readIsCurrent("corp", "idCodes");

            // This check never changes the result: hbLoaded is already true whenever the branch
            // runs, so an empty list with a current flag still counts as loaded.
            if (hbLoaded && workList != null && workList.Count > 0)
            {
                hbLoaded = true;
            }

            return hbLoaded;
        }

        #endregion hasBeenLoaded

        #region getAll

        /// <summary>
        /// Retrieves the master list from the database.
        /// </summary>
        /// <returns>A reference to a List object with all the records in the
        /// master list.</returns>
        public override phdBaseListCl<CorpIdCodesStruc> getAll()
        {
            bool weOpened = false;

            // Returns the cached list without touching the database; callers get the same list
            // instance each time.
            if (hasBeenLoaded())
            {
                return workList;
            }

            #region Prepare For Read

            // Cleared before the read so rows from an earlier load are not duplicated by
            // AddFromRead.
            workList.Clear();

            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "corp.readIdCodes";

            #endregion Prepare For Read

            #region Read IdCodes

            // OpenConn reports whether this call opened the connection, so CloseConn only closes a
            // connection it owns and leaves a caller's open connection alone.
            weOpened = OpenConn(false);
            PhdAdoClass.ExecuteReader();

            while (PhdAdoClass.Read())
            {
                // fillWorkStruct overwrites the shared workStruct for each row; AddFromRead is
                // called immediately so each row is captured before the next read.
                fillWorkStruct();
                workList.AddFromRead(workStruct);
            }

            // Not in a finally block, so an exception from the reader leaves the connection open
            // if this call opened it.
            CloseConn(weOpened, false);

            #endregion Read IdCodes

            return workList;
        }

        #endregion getAll

        #region getById

        /// <summary>
        /// Get a list of <c>Idcodes</c> rows from the database, starting at the ID passed to the method.
        /// </summary>
        /// <param name="struc">A struc whose Id determines which rows will be retrieved
        /// from the database.</param>
        /// <returns>A reference to a <c>List</c> that contains the rows from the database.</returns>
        public virtual phdBaseListCl<CorpIdCodesStruc> getById(CorpIdCodesStruc struc)
        {
            return getByPk(struc);
        }

        #endregion getById

        #region getByPk

        /// <summary>
        /// Gets an instance of the <c>idcodesStruc</c> from the List object
        /// that matches the values passed to the method.
        /// </summary>
        /// <param name="struc">The struc holding the primary key to look up.</param>
        /// <returns>An instance of a <c>idcodesListCl</c> List object.</returns>
        public override phdBaseListCl<CorpIdCodesStruc> getByPk(CorpIdCodesStruc struc)
        {
            // The list is sorted by CorpIdCodeId before the binary search because BinarySearch
            // requires the same ordering as its comparer.
            IdcodePkSort idSort = new IdcodePkSort();
            phdBaseListCl<CorpIdCodesStruc> returnList = new phdBaseListCl<CorpIdCodesStruc>();

            if (!hasBeenLoaded())
            {
                workList.Clear();
                getAll();
            }

            // Sorting reorders the shared cached list in place, so after any lookup its order is
            // by primary key, not by level and label.
            workList.Sort(idSort);
            int pos = workList.BinarySearch(struc, idSort);

            // On a miss the incoming struc itself is returned in the list, so callers cannot tell
            // a miss from a hit by list count; a one-item list is always returned.
            if (pos >= 0)
            {
                struc = workList[pos];
            }
            returnList.AddFromRead(struc);

            return returnList;
        }

        #endregion getByPk

        #region setById

        /// <summary>
        /// Send a new or modified instance of the <c>idCodesStruc</c> to the database.
        /// Also updates the List object. If the struc references an object that does not match one
        /// on the List, the struc is inserted as a new object. If the struc references an object
        /// in the List, then the method executes an update and replaces the contents of
        /// the reference struc on the List.
        /// </summary>
        public override CorpIdCodesStruc setById(CorpIdCodesStruc struc)
        {
            bool weOpened = false;
            CorpIdCodesStruc retStruc = new CorpIdCodesStruc();
            string spName = "IUD_CorpIdCodesTable";

            // Serializes use of the shared idCodesTable and connection between setById and setAll
            // on this instance.
            lock (lockObj)
            {
                try
                {
                    weOpened = OpenConn(false);

                    // Use existing table schema.
                    idCodesTable.Rows.Clear();

                    PhdAdoClass.WorkTable = idCodesTable;
                                        
                    // Add changed rows to the idCodesTable.
                    addRowToIUDTable(struc);

                    // Do insert, etc. with table.
                    if (struc.Status == RecordStatus.Insert)
                    {
                        // Only inserts use the call that returns the new identity; the returned id
                        // replaces the temporary one on the returned struc.
                        LastAutoInc = PhdAdoClass.IUD_TableWithId("IUD_CorpIdCodes", spName);
                    }
                    else
                    {
                        PhdAdoClass.IUD_Table("IUD_CorpIdCodes", spName);
                    }

                    // Copy incoming structure to return structure.
                    retStruc = struc;
                    if (struc.Status == RecordStatus.Insert)
                    {
                        // Tested after the status is still Added; setting NoAction before this
                        // check would lose the new id.
                        retStruc.CorpIdCodeId = LastAutoInc;
                    }
                    retStruc.Status = RecordStatus.Clean;


                }
                catch (Exception ex)
                {
                    // Rewrapping keeps only the message; the original exception type and stack
                    // trace are dropped.
                    throw new Exception(ex.Message);
                }
                finally
                {
                    CloseConn(weOpened, false);
                }
            }
            return retStruc;
        }

        #endregion setById 

        #region setAll

        /// <summary>
        /// Send all changed rows in the <c>List</c> object to the database and
        /// updates the List object. If a struc references an object that does not match one
        /// on the List, the struc is inserted as a new object. If the struc references an object
        /// on the list, then the method executes an update and replaces the contents of
        /// the reference struc on the List.
        /// </summary>
        public override void setAll()
        {
            bool weOpened = false;
            string spName = "IUD_CorpIdCodes";

            lock (lockObj)
            {
                try
                {
                    weOpened = OpenConn(false);

                    // Use existing table schema.
                    idCodesTable.Rows.Clear();

                    PhdAdoClass.WorkTable = idCodesTable;


                    #region Fill IdCodesTable
                    // Add changed rows to the idCodesTable.
                    for (int i = 0; i < workList.Count; i++)
                    {
                        if (workList[i].Status != RecordStatus.Clean)
                        {
                            addRowToIUDTable(workList[i]);
                        }
                    }

                    // Add deleted rows to the idCodesTable.
                    for (int i = 0; i < WorkList.DeletedList.Count; i++)
                    {
                        // Note that rows in the deleted list are marked as deleted.
                        addRowToIUDTable(workList.DeletedList[i]);
                    }

                    #endregion Fill IdCodesTable

                    // Do insert, etc. with table.
                    PhdAdoClass.IUD_Table("IUD_CorpIdCodes", spName);

                    // Sent rows are now current, so they are not sent again on the next call.
                    for (int i = 0; i < workList.Count; i++)
                    {
                        CorpIdCodesStruc struc = workList[i];
                        struc.Status = RecordStatus.Clean;
                        workList[i] = struc;
                    }
                    workList.DeletedList.Clear();
                }
                catch (PhdDbException ex)
                {
                    // Flags the transaction as failed so the owner of the connection rolls back
                    // rather than commits.
                    PhdAdoClass.TransactionError = true;
                    throw new PhdDbException(ex.Message);
                }
                finally
                {
                    CloseConn(weOpened, false);
                }
            }
        }

        #endregion setAll

        #region addRowToIUDTable

        /// <summary>
        /// Adds an incoming struc to the currently stated
        /// datatable.
        /// </summary>
        /// <param name="struc"> The struct sent by the calling api.</param>
        protected void addRowToIUDTable(CorpIdCodesStruc struc)
        {
            if (struc.Status == RecordStatus.Clean)
            {
                return;
            }

            // Both branches pass the same seven values; the added branch passes an extra argument
            // of 0 to the base addRowToTable.
            if (struc.Status == RecordStatus.Insert)
            {
                // Value order must match the column order built in buildTableSchema, with Status
                // filling the RowAction column.
                addRowToTable(new object[]{
                                             struc.CorpIdCodeId,
                                             struc.IdCodeLevel,
                                             struc.GroupLabel,
                                             struc.Label,
                                             struc.TypeIdCode,
                                             struc.DoNotDelete,
                                             struc.Status
                },
                  0);
            }
            else
            {
                addRowToTable(new object[]{
                                             struc.CorpIdCodeId,
                                             struc.IdCodeLevel,
                                             struc.GroupLabel,
                                             struc.Label,
                                             struc.TypeIdCode,
                                             struc.DoNotDelete,
                                             struc.Status
                });
            }
        }

        #endregion addRowToIUDTable

        #endregion Methods - Public

        #region Methods - Protected

        #region setupSqlStatements

        /// <summary>
        /// A method to setup the <c>PhdSqlCode</c> object
        /// with sql.
        /// </summary>
        private void setupSqlStatements()
        {
            TableId = TableIdCl.TableId("IdCodes");
            TableName = "IdCodes";

            // The statement text is stored on the base class; reads in this class go through the
            // corp.readIdCodes stored procedure instead.
            baseSelect = @"select CorpIdCodeId, IdCodeLevel, GroupLabel,
                                 Label, TypeIdCode, DoNotDelete
                          from Corp.IdCodes";

            DefaultOrderBy = @" order by IdCodeLevel, GroupLabel, Label";
            PkDefaultOrderBy = @" order by CorpIdCodeId";
            defaultWhere = @"  where (CorpIdCodeId = @InCorpIdCodeId)";
            defaultRange = @" where (CorpIdCodeId >= @StartCorpIdCodeId and CorpIdCodeId <= @EndCorpIdCodeId)";

            InsertRowsSql = string.Empty;
            UpdateRowsSql = string.Empty;
            DeleteRowsSql = string.Empty;

            // Built once per instance; setById and setAll rely on idCodesTable already existing.
            buildTableSchema();
        }

        #endregion setupSqlStatements

        #region fillWorkStruct

        /// <summary>
        /// Fill the global work struct with values from the database.
        /// </summary>
        protected override void fillWorkStruct()
        {
            workStruct.CorpIdCodeId = PhdAdoClass.GetInt32(0);
            // Integer codes are cast straight to the enums, so a database value with no matching
            // member is kept as an unnamed enum value.
            workStruct.IdCodeLevel = (IdCodeLevelEnum)PhdAdoClass.GetInt32(1);
            // Trimmed because the column may hold padded text; label comparisons elsewhere rely on
            // trimmed values.
            workStruct.GroupLabel = PhdAdoClass.GetString(2).Trim();
            workStruct.Label = PhdAdoClass.GetString(3).Trim();
            workStruct.TypeIdCode = (PhdVariantType)PhdAdoClass.GetInt32(4);
            workStruct.DoNotDelete = PhdAdoClass.GetBoolean(5);
        }
        #endregion fillWorkStruct

        #region findByLabel

        #region findByLabel

        /// <summary>
        /// A method to load a struc with a label that matches the <c>Label</c> from the incoming <c>idToFind</c> struc.
        /// </summary>
        /// <param name="idToFind"> The struc to search the list with.</param>
        /// <returns> The struc that matches the <c>Label</c> in the incoming struc or an empty struc that has
        /// a <c>null</c> object.</returns>
        public override CorpIdCodesStruc findByLabel(CorpIdCodesStruc idToFind)
        {
            CorpIdCodesStruc outStruc = new CorpIdCodesStruc();
            // An empty list raises an exception rather than returning a blank struc, so callers
            // must load first.
            if (workList.Count <= 0)
            {
                throw new PhdDbException("Attempt to locate a record with an empty list. Reload the list and try again.");
            }
            for (int i = 0; i < workList.Count; i++)
            {
                // The match ignores case, and the first match in list order wins when labels
                // differ only by case.
                if (string.Compare(workList[i].Label, idToFind.Label, ignoreCase: true) == 0)
                {
                    outStruc = workList[i];
                    break;
                }
            }
            return outStruc;
        }
        #endregion findByLabel

        #endregion findByLabel

        #region Events and Event Handlers

        #region ListAddEventHandler

        /// <summary>
        /// Implements the ListAddEventHandler.
        /// </summary>
        /// <param name="sender">A reference to the calling class.</param>
        /// <param name="data">The struc where the event occurred.</param>
        protected override void ListAddEventHandler(object sender, CorpIdCodesStruc data)
        {
            // Set the next inserted primary key to the adder.
            data.NextInsertedId = workList.NextInsertedId;

            PhdDbEventArgs<CorpIdCodesStruc> PhdAddEvArgs = new PhdDbEventArgs<CorpIdCodesStruc>(data, "CorpIdCodesList");
            evMgr.Fire(CorpIdCodesEvEnum.CorpIdCodesListChanged, this, PhdAddEvArgs);
            workList.ListDirty = true;
        }
        #endregion ListAddEventHandler

        #region ListChangeEventHandler

        /// <summary>
        /// Implements the ListChangeEventHandler.
        /// </summary>
        /// <param name="sender">A reference to the calling class.</param>
        /// <param name="data">The struc where the event occurred.</param>
        protected override void ListChangeEventHandler(object sender, CorpIdCodesStruc data)
        {
            PhdDbEventArgs<CorpIdCodesStruc> PhdAddEvArgs = new PhdDbEventArgs<CorpIdCodesStruc>(data, "CorpIdCodesList");
            evMgr.Fire(CorpIdCodesEvEnum.CorpIdCodesListChanged, this, PhdAddEvArgs);

            // We don't delete the struc because we need it for an IUD delete later.
            if (data.Status == RecordStatus.Delete)
            {
                WorkList.saveToDeleted(data);
            }
            workList.ListDirty = true;
        }
        #endregion ListChangeEventHandler

        #region ListDeleteEventHandler

        /// <summary>
        /// Implements the ListDeleteEventHandler.
        /// </summary>
        /// <param name="sender">A reference to the calling class.</param>
        /// <param name="data">The struc where the event occurred.</param>
        protected override void ListDeleteEventHandler(object sender, CorpIdCodesStruc data)
        {
            PhdDbEventArgs<CorpIdCodesStruc> PhdAddEvArgs = new PhdDbEventArgs<CorpIdCodesStruc>(data, "CorpIdCodesList");
            evMgr.Fire(CorpIdCodesEvEnum.CorpIdCodesListDeleted, this, PhdAddEvArgs);
            workList.ListDirty = true;
        }
        #endregion ListDeleteEventHandler

        #endregion Events and Event Handlers

        #region addRowToTable

        /// <summary>
        /// Adds an incoming struc to the currently stated
        /// datatable.
        /// </summary>
        /// <param name="struc"> The struct sent by the calling api.</param>
        protected void addRowToTable(CorpIdCodesStruc struc)
        {
            base.addRowToTable(new object[]{
                                              struc.CorpIdCodeId,
                                              struc.IdCodeLevel,
                                              struc.GroupLabel,
                                              struc.Label,
                                              struc.TypeIdCode,
                                              struc.DoNotDelete
            });
        }

        #region buildTableSchema

        /// <summary>
        /// A method to build the table schema used in the
        /// datatable bulk update methods for this specific datatable.
        /// </summary>
        protected void buildTableSchema()
        {
            idCodesTable = new DataTable();
            buildTableSchema("CorpIdCodeId", "int", ref idCodesTable);
            buildTableSchema("IdCodeLevel", "int", ref idCodesTable);
            buildTableSchema("GroupLabel", "string", ref idCodesTable);
            buildTableSchema("Label", "string", ref idCodesTable);
            buildTableSchema("TypeIdCode", "int", ref idCodesTable);
            buildTableSchema("DoNotDelete", "bool", ref idCodesTable);
            buildTableSchema("RowAction", "int", ref idCodesTable);
        }
        #endregion buildTableSchema
        #endregion addRowToTable

        #endregion Methods - Protected

        #region ImportData

        /// <summary>
        /// Import a file into the database.
        /// </summary>
        public void ImportData()
        {
            try
            {
                PhdAdoClass.openConnection();
                PhdAdoClass.ImportTable(TableName, "dbo.import_CorpIdCodes");
            }
            catch (PhdDbException ex)
            {
                throw new PhdDbException(ex.Message);
            }
            finally
            {
                PhdAdoClass.closeConnection();
            }
        }
        #endregion ImportData

        #region getByLevel

        /// <summary>
        /// Depricated.
        /// </summary>
        /// <param name="idLevel">The id code level.</param>
        public phdBaseListCl<CorpIdCodesStruc> getByLevel(IdCodeLevelEnum idLevel)
        {
            throw new NotImplementedException("Get by level has been depricated.");
        }
        #endregion getByLevel
    }


    /// <summary>
    ///  A class to sort idcode structs based on primary key.
    /// </summary>
    public class IdcodePkSort : IComparer<CorpIdCodesStruc>
    {
        /// <summary>
        /// Orders by primary key only; the getByPk sort and search must both use this comparer.
        /// </summary>
        public int Compare(CorpIdCodesStruc ls, CorpIdCodesStruc rs)
        {
            return ls.CorpIdCodeId.CompareTo(rs.CorpIdCodeId);
        }
    }
}
