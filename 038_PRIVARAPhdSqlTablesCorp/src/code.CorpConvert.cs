/*
 * Loads, looks up and saves rows of the Corp.ConvertBase table through a cached workList of
 * CorpConvertStruc records. Reads go getAll → PrepRead → doTheRead → ReadRows → PrimeOrdinals and
 * fillWorkStruct, which refill workList with every table row ordered by label. Writes go setAll or
 * setById → SetRow → UpsertTable → SetupUpdate. setAll first sends one delete for rows marked for
 * removal, then writes changed rows, then new ones. Reads and writes on one instance take lockObj,
 * and a static singleton serves callers that need no DAL label of their own.
 */
namespace PRIVARA.PhdSql.Tables.Corp {
    #region << using >>
    
    using System;
    using System.Data;
    using System.Linq;
    using System.Text;
    using PRIVARA.Common;
    using PRIVARA.EventManager;
    using PRIVARA.PhdSql.Tables.Base;
    using PRIVARA.PhdSql.Framework.Dal;
    
    #endregion
    
    /// <summary>
    ///                 Data access for the Corp.ConvertBase table
    /// </summary>
    public class CorpConvertClass :  phdSqlBaseTable< CorpConvertStruc > {
        /// <summary>
        /// Guards workList and the command state on PhdAdoClass. C# locks are re-entrant, so
        /// doTheRead can take it again while getAll already holds it.
        /// </summary>
        private object lockObj;
        /// <summary>
        /// Created for every instance in setupSqlStatements, with both arguments -1.
        /// </summary>
        public SequenceGenerator seqGenerator;
        
        /// <summary>
        /// Built once when the type initializes, through the parameterless constructor rather than
        /// a DAL label.
        /// </summary>
        private static readonly CorpConvertClass instance = new CorpConvertClass();
        
        public static CorpConvertClass CorpConvertClassInstance {
            get {
                return instance;
            }
        }
        
        /// <summary>
        /// Each call builds a separate instance with its own lockObj, so its calls never wait on
        /// the singleton's lock.
        /// </summary>
        public static CorpConvertClass CorpConvertClassNewInstance(string dalLabel){
            return new CorpConvertClass(dalLabel);
        }
        
        /// <summary>
        /// setupSqlStatements runs before lockObj is assigned, so nothing it calls may take the
        /// lock.
        /// </summary>
        internal CorpConvertClass() : base() {
            this.setupSqlStatements();
            lockObj = new object();
        }
        
        internal CorpConvertClass(string dalLabel) : base(dalLabel) {
            this.setupSqlStatements();
            lockObj = new object();
        }
        
        #region getAll
        /// <summary>
        /// Re-queries the whole table on every call and returns workList, the same field every read
        /// on this instance refills.
        /// </summary>
        public override phdBaseListCl< CorpConvertStruc > getAll() {
            lock (lockObj) {
                PrepRead();
                doTheRead();
            }
            return workList;
        }
        #endregion
        
        #region getByPk
        /// <summary>
        /// Reloads the full table through getAll, then scans it linearly and stops at the first row
        /// whose CorpConvertId matches. The result is a new list holding zero or one row, while
        /// workList still holds every row.
        /// </summary>
        public override phdBaseListCl< CorpConvertStruc > getByPk(CorpConvertStruc struc) {
            phdBaseListCl< CorpConvertStruc > getWorkList = new phdBaseListCl< CorpConvertStruc >();
            getAll();
            for (int idx = 0; idx < workList.Count; idx++) {
                if (struc.CorpConvertId == workList[idx].CorpConvertId) {
                    getWorkList.Add(workList[idx]);
                    break;
                }
            }
            return getWorkList;
        }
        #endregion
        
        #region getByLabel
        /// <summary>
        /// Uses only the struc's Label and ignores its other fields.
        /// </summary>
        public CorpConvertStruc getByLabel(CorpConvertStruc struc) {
            return this.getByLabel(struc.Label);
        }
        
        /// <summary>
        /// Searches the cached workList first and reloads only when the label is missing, so a hit
        /// costs no database call. BinarySearch assumes the list is in the order CorpConvertStruc's
        /// comparison uses. The read orders rows by cc.Label, and the list is sorted again after a
        /// reload. Example: a label not yet cached triggers one getAll, one Sort and a second
        /// search.
        /// </summary>
        public virtual CorpConvertStruc getByLabel(string inLabel) {
            CorpConvertStruc wrkStruc;
            wrkStruc = new CorpConvertStruc();
            wrkStruc.Label = inLabel;
            // A negative index means the label is not in the current cache, which may be empty or
            // older than the table.
            int idx = workList.BinarySearch(wrkStruc);
            if (idx >= 0) {
                wrkStruc = workList[idx];
            } else {
                getAll();
                workList.Sort();
                wrkStruc.Label = inLabel;
                idx = workList.BinarySearch(wrkStruc);
                if (idx >= 0) {
                    wrkStruc = workList[idx];
                } else {
                    // Not found even after reloading, so the probe itself is cleared and returned.
                    // Callers get a cleared record rather than null.
                    wrkStruc.Clear();
                }
            }
            return wrkStruc;
        }
        #endregion
        
        #region setAll
        /// <summary>
        /// Writes all pending edits of workList over one opened connection. Deletions go first
        /// through DeleteByPk, then every row marked Change, then every row marked Insert, each
        /// through SetRow. Rows in any other status are passed over.
        /// </summary>
        public override void setAll() {
            CorpConvertStruc wrkStruc;
            wrkStruc = new CorpConvertStruc();
            // Starts false so that, if OpenConn throws, the finally block still hands CloseConn a
            // defined value.
            bool opened = false;
            lock (lockObj) {
                try {
                    opened = OpenConn(true);
                    // Deleting first also removes Delete-status rows from workList, so the two
                    // loops below never meet them.
                    this.DeleteByPk();
                    for (int pos = 0; pos < workList.Count; pos++) {
                        wrkStruc = workList[pos];
                        if ((wrkStruc.Status == RecordStatus.Change)) {
                            this.SetRow(ref wrkStruc);
                        }
                    }
                    for (int pos = 0; pos < workList.Count; pos++) {
                        wrkStruc = workList[pos];
                        if ((wrkStruc.Status == RecordStatus.Insert)) {
                            this.SetRow(ref wrkStruc);
                        }
                    }
                }            catch (Exception e) {
                    // Flags the shared PhdAdoClass as failed before rethrowing. The new exception
                    // carries only the original message.
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(e.Message);
                }            finally {
                    CloseConn(opened, true);
                }
            }
        }
        #endregion
        
        #region setById
        /// <summary>
        /// Saves one record passed in by the caller, with the same lock and connection handling as
        /// setAll. It returns the struc after SetRow has set its status and, for an insert, its new
        /// id. A record whose status is neither Insert nor Change comes back unchanged, with no
        /// statement run.
        /// </summary>
        public CorpConvertStruc setById(CorpConvertStruc struc) {
            bool opened = false;
            lock (lockObj) {
                try {
                    opened = OpenConn(true);
                    this.SetRow(ref struc);
                }                catch (Exception e) {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(e.Message);
                }                finally {
                    CloseConn(opened, true);
                }
            }
            return struc;
        }
        #endregion
        
        #region SetRow
        /// <summary>
        /// Picks the write by status. An Insert takes the id the upsert returns, a Change keeps its
        /// CorpConvertId and drops the returned value, and any other status writes nothing.
        /// </summary>
        private void SetRow(ref CorpConvertStruc struc) {
            switch (struc.Status) {
                case RecordStatus.Insert:
                    struc.CorpConvertId = this.UpsertTable(ref struc, PhdAdoClass);
                    break;
                case RecordStatus.Change:
                    UpsertTable(ref struc, PhdAdoClass);
                    break;
            }
        }
        #endregion
        
        #region DeleteByPk
        /// <summary>
        /// Builds one comma-separated id list from two sources: the rows in DeletedList and the
        /// rows in workList still marked Delete. It then sends a single delete statement. Example:
        /// DeletedList ids 4 and 9 plus a workList row 12 marked Delete give "delete from
        /// Corp.ConvertBase where CorpConvertId in (4, 9, 12);". With no ids no statement runs, yet
        /// DeletedList is cleared either way.
        /// </summary>
        private void DeleteByPk() {
            StringBuilder pKeys = new StringBuilder();
            for (int idx = 0; idx < workList.DeletedList.Count; idx++) {
                if (pKeys.Length > 0) {
                    pKeys.Append(", ");
                }
                pKeys.Append(workList.DeletedList[idx].CorpConvertId.ToString());
            }
            // Walks backwards so RemoveAt never shifts a row that is still to be visited.
            for (int idx = (workList.Count - 1); (idx >= 0); idx = (idx - 1)) {
                if ((workList[idx].Status == RecordStatus.Delete)) {
                    if (pKeys.Length > 0) {
                        pKeys.Append(", ");
                    }
                    pKeys.Append(workList[idx].CorpConvertId.ToString());
                    workList.RemoveAt(idx);
                }
            }
            if (pKeys.Length > 0) {
                PhdAdoClass.clearParameters();
                PhdAdoClass.CmdType = CommandType.Text;
                PhdAdoClass.CmdText = ("delete from Corp.ConvertBase where CorpConvertId in (" 
                            + (pKeys.ToString() + ");"));
                PhdAdoClass.ExecuteNonQuery();
            }
            workList.DeletedList.Clear();
        }
        #endregion
        
        #region SetupUpdate
        /// <summary>
        ///		Setup the parameters for the Update
        /// </summary>
        /// <param name="struc">
        ///		The struct to update
        ///	</param>
        private void SetupUpdate(CorpConvertStruc struc, IPhdAdo phdAdo) {
            // Clears earlier parameters first, then adds them in a fixed order with outAutoId
            // last. UpsertTable relies on that position to read the returned id.
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inCorpConvertId", struc.CorpConvertId);
            phdAdo.AddInputParameter<string>("inDisplayLabel", struc.DisplayLabel);
            phdAdo.AddInputParameter<string>("inLabel", struc.Label);
            phdAdo.AddInputParameter<int>("inDoNotDelete", struc.DoNotDelete);
            phdAdo.AddOutputParameter<int>("outAutoId");
        }
        #endregion
        
        #region UpsertTable
        /// <summary>
        ///		Update the table for the given struc
        /// </summary>
        /// <param name="struc">
        ///		The struc to update
        ///	</param>
        private int UpsertTable(ref CorpConvertStruc struc, IPhdAdo phdAdo) {
            SetupUpdate(struc, phdAdo);
            // Parameters.Count - 1 is the index of the last parameter SetupUpdate added,
            // outAutoId. The count is read from PhdAdoClass, which is the same object as phdAdo
            // because both SetRow calls pass PhdAdoClass.
            int currentId = phdAdo.ExecuteNonQueryOut(PhdSqlCode.UpsertStatement, CommandType.Text, ((PhdAdoClass.Command.Parameters.Count - 1)));
            // The row is marked Clean only once the statement has returned without throwing.
            struc.Status = RecordStatus.Clean;
            return currentId;
        }
        #endregion
        
        #region PrepRead
        private void PrepRead() {
            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.Text;
            // The cc alias must match the one given to BuildSelectStatment in setupSqlStatements.
            PhdAdoClass.CmdText = (PhdSqlCode.BaseSelect + " order by cc.Label; ");
        }
        #endregion
        
        #region ReadRows
        private void ReadRows() {
            PhdAdoClass.ExecuteReader();
            // Ordinals are looked up after ExecuteReader because they come from the open result
            // set. They are stored in static CorpConvertConst fields that every instance shares,
            // and each read resets them.
            this.PrimeOrdinals();
            while (PhdAdoClass.Read()) {
                this.fillWorkStruct();
                workList.Add(workStruct);
            }
        }
        #endregion
        
        #region fillWorkStruct
        /// <summary>
        ///		Fill the work structure with the current data
        ///	</summary>
        protected override void fillWorkStruct() {
            // Builds a fresh struc for each row and trims both string columns, so labels compare
            // without padding.
            workStruct = new CorpConvertStruc();
            workStruct.CorpConvertId = PhdAdoClass.GetInt32(CorpConvertConst.CorpConvertIdPos);
            workStruct.DisplayLabel = PhdAdoClass.GetString(CorpConvertConst.DisplayLabelPos).Trim();
            workStruct.Label = PhdAdoClass.GetString(CorpConvertConst.LabelPos).Trim();
            workStruct.DoNotDelete = PhdAdoClass.GetInt32(CorpConvertConst.DoNotDeletePos);
        }
        #endregion
        
        #region PrimeOrdinals
        /// <summary>
        ///		Prime all the postition constants from the reader
        ///	</summary>
        private void PrimeOrdinals() {
            CorpConvertConst.CorpConvertIdPos = PhdAdoClass.GetOrdinal("CorpConvertId");
            CorpConvertConst.DisplayLabelPos = PhdAdoClass.GetOrdinal("DisplayLabel");
            CorpConvertConst.LabelPos = PhdAdoClass.GetOrdinal("Label");
            CorpConvertConst.DoNotDeletePos = PhdAdoClass.GetOrdinal("DoNotDelete");
        }
        #endregion
        
        /// <summary>
        ///		Read the correct rows from the CorpConvert table
        ///		and return the result
        ///	</summary>
        private void doTheRead() {
            bool opened = false;
            lock (lockObj) {
                // WorkList is cleared before the connection opens, and read errors are rethrown
                // with the table name and the original exception as the inner exception.
                WorkList.Clear();
                try {
                    opened = OpenConn(false);
                    this.ReadRows();
                }                catch (Exception e) {
                    throw new Exception("Unable to read the CorpConvert table.", e);
                }                finally {
                    CloseConn(opened, false);
                }
            }
        }
        
        #region setupSqlStatements
        private void setupSqlStatements() {
            // The table name, schema "Corp" and alias "cc" feed both generated statements.
            // BaseSelect and UpsertStatement, used later, come from these builds, and any failure
            // is rethrown with only its message.
            this.TableName = "Convert";
            try {
                this.PhdSqlCode.BuildSelectStatment(this.TableName, "Corp", "cc");
                this.PhdSqlCode.BuildUpsertStatment(this.TableName, "Corp", "cc");
            }            catch (Exception e) {
                throw new Exception(e.Message);
            }
            this.buildTableSchema();
            this.seqGenerator = new SequenceGenerator(-1, -1);
        }
        #endregion
        
        #region create Events
        
        /// <summary>
        /// fires the ChangeEvent using the type of the struc
        /// </summary>
        /// <param name="data">the data to be used in the fire event</param>
        /// <seealso cref="CorpConvertEvEnum"/>
        protected override void ListAddEventHandler(object sender, CorpConvertStruc data) {
            // Each list handler fires its own CorpConvertEvEnum event tagged with the list name
            // CorpConvertList, then sets ListDirty on workList.
            PhdDbEventArgs<CorpConvertStruc> args = new PhdDbEventArgs<CorpConvertStruc>(data, @"CorpConvertList");
            evMgr.Fire(CorpConvertEvEnum.CorpConvertListAdded, this, args);
            workList.ListDirty = true;
        }
        
        /// <summary>
        /// fires the ChangeEvent using the type of the struc
        /// </summary>
        /// <param name="data">the data to be used in the fire event</param>
        /// <seealso cref="CorpConvertEvEnum"/>
        protected override void ListChangeEventHandler(object sender, CorpConvertStruc data) {
            PhdDbEventArgs<CorpConvertStruc> args = new PhdDbEventArgs<CorpConvertStruc>(data, @"CorpConvertList");
            evMgr.Fire(CorpConvertEvEnum.CorpConvertListChanged, this, args);
            // A row whose status has become Delete is also handed to saveToDeleted.
            if ((data.Status == RecordStatus.Delete)) {
                WorkList.saveToDeleted(data);
            }
            workList.ListDirty = true;
        }
        
        /// <summary>
        /// fires the ChangeEvent using the type of the struc
        /// </summary>
        /// <param name="data">the data to be used in the fire event</param>
        /// <seealso cref="CorpConvertEvEnum"/>
        protected override void ListDeleteEventHandler(object sender, CorpConvertStruc data) {
            PhdDbEventArgs<CorpConvertStruc> args = new PhdDbEventArgs<CorpConvertStruc>(data, @"CorpConvertList");
            evMgr.Fire(CorpConvertEvEnum.CorpConvertListDeleted, this, args);
            workList.ListDirty = true;
        }
        
        #endregion
        
        #region dataTable
        
        /// <summary>
        ///		Build the table schema for a data table
        /// </summary>
        protected void buildTableSchema() {
            // Describes a DataTable named CorpConvert with the four struc columns plus RowAction.
            // Only CorpConvertId is given the third argument true.
            this.createDataTable("CorpConvert");
            this.buildTableSchema("CorpConvertId", "int", true);
            this.buildTableSchema("DisplayLabel", "string");
            this.buildTableSchema("Label", "string");
            this.buildTableSchema("DoNotDelete", "int");
            this.buildTableSchema("RowAction", "int");
        }
        #endregion
    }
}
