using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables.Corp
{
    /// <summary>
    /// Database support for the CorpUnit table.
    /// </summary>
    public class CorpUnitClass : phdSqlBaseTable<CorpUnitStruc>
    {
        #region properties
        /// <summary>
        /// Reference to the class instance (singleton).
        /// </summary>
        public static CorpUnitClass CorpUnitClassInstance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Creates a new instance 
        /// </summary>
        /// <param name="dalLabel">The dal label to install</param>
        /// <returns>A new class instance</returns>
        public static CorpUnitClass CorpUnitClassNewInstance(String dalLabel)
        {
            // Each call builds a separate instance bound to the given dal label, with its own lock
            // object.
            return new CorpUnitClass(dalLabel);
        }
        #endregion

        #region instance declarations
        /// <summary>
        /// Internal Instance.
        /// </summary>
        static readonly CorpUnitClass instance = new CorpUnitClass();


        /// <summary>
        /// Lock object.
        /// </summary>
        private Object lockObj;

        /// <summary>
        /// Ordinal positions in the data stream.
        /// </summary>
        private static int CorpUnitIdPos;
        /// <summary>
        /// These ordinals are static, so all instances share them, including those from
        /// CorpUnitClassNewInstance. Each load overwrites them.
        /// </summary>
        private static int LabelPos;
        private static int CorpBaseUnitIdPos;
        private static int ScalePos;
        private static int DoNotDeletePos;
        private static int CorpConvertIdPos;
        private static int baseLabelPos;
        #endregion
        /// <summary>
        /// Test to see if the list has been loaded.
        /// </summary>
        /// <returns>true if the list has been loaded, false if not</returns>
        public bool hasBeenLoaded()
        {
            bool rc = false;

            // An empty list counts as not loaded, so a table with no rows is reloaded on every
            // call.
            if (workList != null && workList.Count > 0)
            {
                rc = true;
            }
            return rc;
        }
        #region Constructor
        /// <summary>
        /// an internal constructor.
        /// </summary>
        internal CorpUnitClass()
        {
            setupSqlStatements();
            lockObj = new object();
        }

        /// <summary>
        /// constructor with dal label to bind to
        /// </summary>
        /// <param name="dalLabel">the dal label</param>
        internal CorpUnitClass(String dalLabel)
            : base(dalLabel)
        {
            setupSqlStatements();
            lockObj = new object();
        }
        #endregion

        #region getData
        #region getAll
        /// <summary>
        /// Retrieves all rows:
        /// <para>CorpUnitId.</para>
        /// <para>Label.</para>
        /// <para>CorpBaseUnitId.</para>
        /// <para>Scale.</para>
        /// <para>DoNotDelete.</para>
        /// <para>CorpConvertId.</para>
        /// </summary>
        /// <returns>A reference to a list of structures</returns>
        public override phdBaseListCl<CorpUnitStruc> getAll()
        {
            Boolean connOpen = false;
            lock (lockObj)
            {
                // The check runs inside the lock, so concurrent first calls load the list only
                // once. The list is not cleared here; rows are appended only when it is empty.
                if (!hasBeenLoaded())
                {
                    PhdAdoClass.clearParameters();
                    PhdAdoClass.CmdType = CommandType.StoredProcedure;
                    // The procedure must return BaseLabel as the column right after CorpConvertId,
                    // because primeOrdinals finds that column by position, not by name.
                    PhdAdoClass.CmdText = "Corp.Load_Units";
                    try
                    {
                        connOpen = OpenConn(false);
                        PhdAdoClass.ExecuteReader();
                        primeOrdinals();
                        // Passing PhdAdoClass itself makes the reader swap inside readRows have no
                        // effect.
                        readRows(PhdAdoClass);
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Unable to read the Units.", e);
                    }
                    finally
                    {
                        CloseConn(connOpen, false);
                    }
                }
            }
            return workList;
        }
        #endregion

        /// <summary>
        /// Retrieves a row by its unit id
        /// </summary>
        /// <param name="struc">The struc to search by</param>
        /// <returns>A reference to a list of structures</returns>
        public virtual phdBaseListCl<CorpUnitStruc> getById(CorpUnitStruc struc)
        {
            // This is the same lookup as getByPk.
            return getByPk(struc);
        }

        #region getByPk
        /// <summary>
        /// Retrieves a row by its primary key
        /// </summary>
        /// <param name="struc">The struc to search by</param>
        /// <returns>A reference to a list of structures</returns>
        public override phdBaseListCl<CorpUnitStruc> getByPk(CorpUnitStruc struc)
        {
            CorpUnitStruc holdStruct = new CorpUnitStruc();
            phdBaseListCl<CorpUnitStruc> foundList = new phdBaseListCl<CorpUnitStruc>();

            lock (lockObj)
            {
                if (!hasBeenLoaded())
                {
                    // lock is re-entrant on the same thread, so calling getAll, which takes
                    // lockObj again, does not block here.
                    getAll();
                }
                // This relies on the list being in its default sort order. getByLabel puts that
                // order back before it releases the lock.
                int ndx = workList.BinarySearch(struc);
                if (ndx >= 0)
                {
                    // The fields are copied into a new struc, so callers do not get the cached
                    // entry itself.
                    holdStruct.CorpUnitId = workList[ndx].CorpUnitId;
                    holdStruct.CorpConvertId = workList[ndx].CorpConvertId;
                    holdStruct.CorpBaseUnitId = workList[ndx].CorpBaseUnitId;
                    holdStruct.DoNotDelete = workList[ndx].DoNotDelete;
                    holdStruct.Label = workList[ndx].Label;
                    holdStruct.Scale = workList[ndx].Scale;
                    holdStruct.BaseLabel = workList[ndx].BaseLabel;
                    holdStruct.Status = workList[ndx].Status;
                    foundList.AddFromRead(holdStruct);
                }
                else
                {
                    // On a miss the result still holds one entry, a cleared struc, so callers must
                    // check its fields, not Count.
                    holdStruct.Clear();
                    foundList.AddFromRead(holdStruct);
                }
            }
            return foundList;
        }
        #endregion

        #region readRows
        /// <summary>
        /// read the rows
        /// </summary>
        /// <param name="ado">Data access object to use</param>
        /// <returns></returns>
        internal phdBaseListCl<CorpUnitStruc> readRows(IPhdAdo ado)
        {
            phdBaseListCl<CorpUnitStruc> retList = new phdBaseListCl<CorpUnitStruc>();

            lock (lockObj)
            {
                // fillWorkStruct reads through PhdAdoClass, so the given reader is swapped in for
                // the loop and the previous one is put back afterward, even if the read throws.
                IPhdAdo holdAdo = PhdAdoClass;
                PhdAdoClass = ado;

                try
                {
                    while (PhdAdoClass.Read())
                    {
                        fillWorkStruct();
                        workList.AddFromRead(workStruct);
                    }
                }
                finally
                {
                    PhdAdoClass = holdAdo;
                }
            }
            return workList;
        }
        #endregion

        #region getByLabel
        /// <summary>
        /// Retrieves a row by its label.
        /// </summary>
        /// <param name="struc">The struc to search by</param>
        /// <returns>A reference to a list of structures</returns>
        public override phdBaseListCl<CorpUnitStruc> getByLabel(CorpUnitStruc struc)
        {
            CorpUnitStruc holdStruct = new CorpUnitStruc();
            phdBaseListCl<CorpUnitStruc> foundList = new phdBaseListCl<CorpUnitStruc>();

            lock (lockObj)
            {
                if (!hasBeenLoaded())
                {
                    getAll();
                }

                unitLabelSearch cprLabelSearch = new unitLabelSearch();
                // The shared list is sorted by label, searched, and then sorted back, all inside
                // the lock. Readers that take lockObj therefore never see it in label order. Each
                // call costs two full sorts.
                workList.Sort(cprLabelSearch);
                int ndx = workList.BinarySearch(struc, cprLabelSearch);
                if (ndx >= 0)
                {
                    holdStruct = primeFromList(ndx);
                    foundList.AddFromRead(holdStruct);
                }
                else
                {
                    holdStruct.Clear();
                    foundList.AddFromRead(holdStruct);
                }
                workList.Sort();
            }
            return foundList;
        }
        #endregion
        #endregion

        #region setData
        #region setByPk
        /// <summary>
        /// INSERTs or UPDATES rows.
        /// </summary>
        /// <param name="struc">The struc with the values</param>
        /// <returns>A filled struc.</returns>
        public override CorpUnitStruc setById(CorpUnitStruc struc)
        {
            Boolean connOpen = false;
            int id;
            CorpUnitStruc rstruct = new CorpUnitStruc();
            const string mapName = "IUD_CorpUnitTable";

            lock (lockObj)
            {
                try
                {
                    // open the connection here so that the
                    // scope identity works.
                    if (PhdAdoClass.State != ConnectionState.Open)
                    {
                        PhdAdoClass.openConnection();
                        // BeginTransaction runs only when this call opened the connection.
                        // connOpen then makes this call end the transaction and close the
                        // connection in finally. If the connection was already open, the caller's
                        // transaction is used and left open.
                        PhdAdoClass.BeginTransaction();
                        connOpen = true;
                    }
                    // The staging table is emptied so that only this struc is sent.
                    PhdAdoClass.ClearRows();
                    addRowToIUDTable(struc);
                    if (struc.Status == RecordStatus.Insert)
                    {
                        // Only new rows read back the generated id. For updates and deletes the
                        // returned value is used only as a scratch variable.
                        id = PhdAdoClass.IUD_TableWithId("corp.IUD_CorpUnit", mapName);
                    }
                    else
                    {
                        id = PhdAdoClass.IUD_Table("corp.IUD_CorpUnit", mapName);
                    }

                    rstruct = struc;
                    rstruct.Status = RecordStatus.Clean;
                    if (struc.Status == RecordStatus.Insert)
                    {
                        rstruct.CorpUnitId = id;
                        id = workList.BinarySearch(rstruct);
                        if (id < 0)
                        {
                            // ~id is the insertion point BinarySearch reports for a missing key,
                            // so the list stays in default order. An entry already found is left
                            // as it is.
                            workList.Insert(~id, rstruct);
                        }
                    }
                }
                catch (Exception e)
                {
                    // The transaction is marked failed before EndTransaction runs in finally.
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(e.Message);
                }

                finally
                {
                    if (connOpen)
                    {
                        PhdAdoClass.EndTransaction();
                        PhdAdoClass.closeConnection();
                    }
                }
            }
            return rstruct;
        }


        /// <summary>
        /// This overload works on a connection and transaction owned by the caller. Rows are staged
        /// in this instance's WorkTable and sent through ado as the table parameter InTable.
        /// Nothing is opened, ended or closed here.
        /// </summary>
        internal virtual CorpUnitStruc setById(IPhdAdo ado,  CorpUnitStruc struc)
        {
            int id;
            CorpUnitStruc rstruct = new CorpUnitStruc();
            String tableImport = "InTable";

            lock (lockObj)
            {
                try
                {
                    PhdAdoClass.ClearRows();
                    addRowToIUDTable(struc);
                    if (struc.Status == RecordStatus.Insert)
                    {
                        id = ado.IUD_TableWithId("corp.IUD_CorpUnit", tableImport, PhdAdoClass.WorkTable);
                    }
                    else
                    {
                        id = ado.IUD_Table("corp.IUD_CorpUnit", tableImport, PhdAdoClass.WorkTable, true);
                    }

                    rstruct = struc;
                    if (struc.Status == RecordStatus.Insert)
                    {
                        rstruct.CorpUnitId = id;
                        id = workList.BinarySearch(rstruct);
                        if (id < 0)
                        {
                            workList.Insert(~id, rstruct);
                        }
                    }
                    rstruct.Status = RecordStatus.Clean;
                }
                catch (Exception e)
                {
                    // The failure is flagged on the caller's ado, whose transaction this is.
                    ado.TransactionError = true;
                    throw new Exception(e.Message);
                }
            }
            return rstruct;
        }
        #endregion

        #region setAll
        /// <summary>
        /// INSERTs or UPDATES rows.
        /// </summary>
        public override void setAll()
        {
            Boolean connOpen = false;
            string mapName = "corp.IUD_CorpUnit";

            lock (lockObj)
            {
                try
                {
                    // open the connection here so that the
                    // scope identity works.
                    if (PhdAdoClass.State != ConnectionState.Open)
                    {
                        PhdAdoClass.openConnection();
                        PhdAdoClass.BeginTransaction();
                        connOpen = true;
                    }
                    PhdAdoClass.ClearRows();

                    // add the rows to be changed
                    for (int i = 0; i < workList.Count; i++)
                    {
                        // Only changed rows are staged; addRowToIUDTable skips NoAction rows as
                        // well.
                        if (workList[i].Status != RecordStatus.Clean) // add the records to be updated
                        {
                            addRowToIUDTable(workList[i]);
                        }
                    }
                    for (int i = 0; i < WorkList.DeletedList.Count; i++)  // add the records to be deleted
                    {
                        addRowToIUDTable(workList.DeletedList[i]);
                    }
                    // All pending inserts, updates and deletes go in one call inside the same
                    // transaction.
                    PhdAdoClass.IUD_Table("corp.IUD_CorpUnit", mapName);
                }
                catch (Exception e)
                {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(e.Message);
                }

                finally
                {
                    if (connOpen)
                    {
                        PhdAdoClass.EndTransaction();
                        PhdAdoClass.closeConnection();
                    }
                }
            }
        }
        #endregion

        #region addRowToIUDTable
        /// <summary>
        /// Adds a row to the iud table.
        /// </summary>
        /// <param name="struc">The struc to pull the row values form.</param>
        protected void addRowToIUDTable(CorpUnitStruc struc)
        {
            // add the row to the internal iud table setup
            if (struc.Status == RecordStatus.Clean)  // dont add no action records.
            {
                // NoAction rows are skipped, so callers can pass every row.
                return;
            }
            if (struc.Status == RecordStatus.Insert)
            {
                // The value order must match the column order in buildTableSchema, with Status
                // going into the RowAction column.
                base.addRowToTable(new object[] { struc.CorpUnitId, struc.Label, struc.CorpBaseUnitId, struc.Scale, 
                    struc.DoNotDelete, struc.CorpConvertId, struc.Status},0);
            }
            else
            {
                base.addRowToTable(new object[] { struc.CorpUnitId, struc.Label, struc.CorpBaseUnitId, struc.Scale, 
                    struc.DoNotDelete, struc.CorpConvertId, struc.Status});
            }
        }
        #endregion
        #endregion


        #region sql and loading
        /// <summary>
        /// Setup sql statements.
        /// </summary>
        private void setupSqlStatements()
        {
            buildTableSchema();
        }

        /// <summary>
        /// Fill in the work structure.
        /// </summary>
        protected override void fillWorkStruct()
        {
            // Values are written into the existing workStruct; no new struc is created here.
            workStruct.CorpUnitId = PhdAdoClass.GetInt32(CorpUnitIdPos); // id
            workStruct.Label = PhdAdoClass.GetString(LabelPos).Trim();
            workStruct.CorpBaseUnitId = PhdAdoClass.GetInt32(CorpBaseUnitIdPos);
            workStruct.Scale = PhdAdoClass.GetDouble(ScalePos);
            workStruct.DoNotDelete = PhdAdoClass.GetInt32(DoNotDeletePos);
            workStruct.CorpConvertId = PhdAdoClass.GetInt32(CorpConvertIdPos);
            workStruct.BaseLabel = PhdAdoClass.GetString(baseLabelPos).Trim();
        }


        /// <summary>
        /// Get the ordinal positions in the data stream.
        /// </summary>
        private void primeOrdinals()
        {

            CorpUnitIdPos = PhdAdoClass.GetOrdinal("CorpUnitId");
            LabelPos = PhdAdoClass.GetOrdinal("Label");
            CorpBaseUnitIdPos = PhdAdoClass.GetOrdinal("CorpBaseUnitId");
            ScalePos = PhdAdoClass.GetOrdinal("Scale");
            DoNotDeletePos = PhdAdoClass.GetOrdinal("DoNotDelete");
            CorpConvertIdPos = PhdAdoClass.GetOrdinal("CorpConvertId");
            // BaseLabel is not looked up by name; it is taken as the column right after
            // CorpConvertId.
            baseLabelPos = CorpConvertIdPos + 1;
        }

        /// <summary>
        /// Search for a unit by unit id.
        /// </summary>
        /// <param name="idToFind">The unit search parameter.</param>
        /// <returns>The unit found or null</returns>
        public override CorpUnitStruc findByLabel(CorpUnitStruc idToFind)
        {
            CorpUnitStruc retStruct;
            // This searches the list only as it is already loaded; it neither loads nor takes the
            // lock. A miss returns a new struc that has not been cleared.
            int ndx = workList.findIndex(idToFind);
            if (ndx >= 0)
            {
                retStruct = primeFromList(ndx);
            }
            else
            {
                retStruct = new CorpUnitStruc();
            }
            return retStruct;
        }

        /// <summary>
        /// Reads the struct from the list and copies the strings.
        /// </summary>
        /// <param name="ndx">The index to the list</param>
        /// <returns>The struc</returns>
        private CorpUnitStruc primeFromList(int ndx)
        {
            // A copy is returned so that callers do not hold the cached entry.
            return new CorpUnitStruc()
            {
                CorpUnitId = workList[ndx].CorpUnitId,
                CorpConvertId = workList[ndx].CorpConvertId,
                CorpBaseUnitId = workList[ndx].CorpBaseUnitId,
                DoNotDelete = workList[ndx].DoNotDelete,
                Label = workList[ndx].Label,
                Scale = workList[ndx].Scale,
                BaseLabel = workList[ndx].BaseLabel,
                Status = workList[ndx].Status
            };
        }
        #endregion

        #region events
        /// <summary>
        /// Fires off the list added event.
        /// </summary>
        /// <param name="sender">Object that fired the event.</param>
        /// <param name="data">The data to pass in the fire.</param>
        protected override void ListAddEventHandler(Object sender, CorpUnitStruc data)
        {
            PhdDbEventArgs<CorpUnitStruc> args = new PhdDbEventArgs<CorpUnitStruc>(data, "CorpUnitList");
            evMgr.Fire<CorpUnitEvEnum, PhdDbEventArgs<CorpUnitStruc>>(CorpUnitEvEnum.CorpUnitListChanged, this, args);
            workList.ListDirty = true;
        }

        /// <summary>
        /// Fires off the list change event
        /// </summary>
        /// <param name="sender">Object that fired the event.</param>
        /// <param name="data">The data to pass in the fire.</param>
        protected override void ListChangeEventHandler(Object sender, CorpUnitStruc data)
        {
            PhdDbEventArgs<CorpUnitStruc> args = new PhdDbEventArgs<CorpUnitStruc>(data, "CorpUnitList");
            evMgr.Fire<CorpUnitEvEnum, PhdDbEventArgs<CorpUnitStruc>>(CorpUnitEvEnum.CorpUnitListChanged, this, args);
            if (data.Status == RecordStatus.Delete)
            {
                WorkList.saveToDeleted(data);
            }
            workList.ListDirty = true;
        }

        /// <summary>
        /// Fires off the list delete event
        /// </summary>
        /// <param name="sender">Object that fired the event.</param>
        /// <param name="data">The data to pass in the fire.</param>
        protected override void ListDeleteEventHandler(Object sender, CorpUnitStruc data)
        {
            PhdDbEventArgs<CorpUnitStruc> args = new PhdDbEventArgs<CorpUnitStruc>(data, "CorpUnitList");
            evMgr.Fire<CorpUnitEvEnum, PhdDbEventArgs<CorpUnitStruc>>(CorpUnitEvEnum.CorpUnitListDeleted, this, args);
            workList.ListDirty = true;
        }
        #endregion

        #region schema
        /// <summary>
        /// builds the table schema
        /// </summary>
        protected void buildTableSchema()
        {
            // This column order is the order addRowToIUDTable supplies its values in.
            createDataTable("CorpUnit");
            buildTableSchema("CorpUnitId", "int", true);
            buildTableSchema("Label", "string");
            buildTableSchema("CorpBaseUnitId", "int");
            buildTableSchema("Scale", "double");
            buildTableSchema("DoNotDelete", "int");
            buildTableSchema("CorpConvertId", "int");
            buildTableSchema("RowAction", "int");
        }
        #endregion

        #region search methods
        /// <summary>
        /// Searches the list by base label and scale.  Used for unit conversion.
        /// </summary>
        /// <param name="struc">The structure with the search variables set.</param>
        /// <returns>A bae list of structs</returns>
        public virtual phdBaseListCl<CorpUnitStruc> getByBaseAndScale(CorpUnitStruc struc)
        {
            unitBaseScaleSearch retUnitSearch = new unitBaseScaleSearch();

            if (!hasBeenLoaded())
            {
                getAll();
            }

            // use the separte base list, so that the workList does not get sorted on sortable lists.
            CorpUnitStruc holdStruct;
            // Built once on first use and then reused; it is a snapshot of workList at that
            // moment.
            if (baseScaleList == null)
            {
                baseScaleList = new phdBaseListCl<CorpUnitStruc>();
                for (int i = 0; i < workList.Count; i++)
                {
                    holdStruct = primeFromList(i);
                    baseScaleList.AddFromRead(holdStruct);
                }
                baseScaleList.Sort(retUnitSearch);
            }
            int ndx = baseScaleList.BinarySearch(struc, retUnitSearch);
            if (ndx >= 0)
            {
                holdStruct = primeFrombaseList(ndx);
            }
            else
            {
                // A miss returns a new, uncleared struc. The returned list always holds exactly
                // one entry.
                holdStruct = new CorpUnitStruc();
            }
            phdBaseListCl<CorpUnitStruc> retList = new phdBaseListCl<CorpUnitStruc>();
            retList.AddFromRead(holdStruct);
            return retList;
        }

        /// <summary>
        /// Null until the first call to getByBaseAndScale.
        /// </summary>
        phdBaseListCl<CorpUnitStruc> baseScaleList;

        /// <summary>
        /// Create a struct with the contents of the structure returned.
        /// </summary>
        /// <param name="ndx">The index to the returned list.</param>
        /// <returns>The struct with the data in it.</returns>
        private CorpUnitStruc primeFrombaseList(int ndx)
        {
            return new CorpUnitStruc()
            {
                CorpUnitId = baseScaleList[ndx].CorpUnitId,
                CorpConvertId = baseScaleList[ndx].CorpConvertId,
                CorpBaseUnitId = baseScaleList[ndx].CorpBaseUnitId,
                DoNotDelete = baseScaleList[ndx].DoNotDelete,
                Label = baseScaleList[ndx].Label,
                Scale = baseScaleList[ndx].Scale,
                BaseLabel = baseScaleList[ndx].BaseLabel,
                Status = baseScaleList[ndx].Status
            };
        }
        #endregion

        #region getOneUnit
        /// <summary>
        /// Retrieves a row by its unit id prymary key
        /// </summary>
        /// <param name="struc">The struc to search by</param>
        /// <returns>A  structure</returns>
        public CorpUnitStruc getOneUnit(CorpUnitStruc struc)
        {
            phdBaseListCl<CorpUnitStruc> foundList;
            CorpUnitStruc retStruc = new CorpUnitStruc();

            if (!hasBeenLoaded())
            {
                getAll();
            }
            // Ids of zero or less are never looked up; they return a cleared struc.
            if (struc.CorpUnitId <= 0)
            {
                retStruc.Clear();
                return retStruc;
            }
            try
            {
                // If the indexer throws ArgumentOutOfRangeException, the lookup falls back to
                // getByPk. getByPk returns a cleared struc on a miss.
                retStruc = workList[struc];
            }
            catch (ArgumentOutOfRangeException)
            {
                foundList = getByPk(struc);
                if (foundList.Count > 0)
                {
                    retStruc = foundList[0];
                }
                else
                {
                    retStruc.Clear();
                }
            }
            return retStruc;

        }
        #endregion
    }


    /// <summary>
    /// Used to sort the list by label.
    /// </summary>
    public class unitLabelSearch : IComparer<CorpUnitStruc>
    {
        public int Compare(CorpUnitStruc ls, CorpUnitStruc rs)
        {
            // Case-insensitive, using the current culture.
            return String.Compare(ls.Label, rs.Label, true);
        }
    }

    /// <summary>
    /// Used to sort the list by base label and scale.
    /// </summary>
    public class unitBaseScaleSearch : IComparer<CorpUnitStruc>
    {
        public int Compare(CorpUnitStruc ls, CorpUnitStruc rs)
        {
            // Orders by base unit id, then by scale. Two units with the same base and the same
            // scale compare equal.
            int compRslt = ls.CorpBaseUnitId.CompareTo(rs.CorpBaseUnitId);
            if (compRslt == 0)
            {
                compRslt = ls.Scale.CompareTo(rs.Scale);
            }
            return compRslt;
        }
    }
}
