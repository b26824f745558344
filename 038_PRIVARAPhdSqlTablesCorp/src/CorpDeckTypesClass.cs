/*
 * Caches the corp deck-type rows in an in-memory work list and writes edits back to the database.
 * Reads run one select ordered by model deck label and sort order. They fill structs through
 * column ordinals looked up on each read, and they note the first escalation and differential sort
 * ids. Lookups by key or label search the cached list, reloading it first when the update-guid
 * check reports it stale or the list is empty. Writes go through setAll or setById under a shared
 * lock: deletes first, then changed rows, then inserts, each through an upsert that returns the
 * new id.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using System.Text;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp {
    public class CorpDeckTypesClass : phdSqlBaseTable<CorpDeckTypesStruc> {
        /// <summary>
        /// Built at type initialization with the constructor that takes no data-access label;
        /// CorpDeckTypesClassNewInstance instead gives a separate object bound to the named label,
        /// with its own work list and lock.
        /// </summary>
        private static readonly CorpDeckTypesClass instance = new CorpDeckTypesClass();
        /// <summary>
        /// Serializes setAll, setById and doTheRead on this object, so a write and a reload never
        /// work on the list or connection at the same time.
        /// </summary>
        private object lockObj = null;
        public SequenceGenerator seqGenerator;
        /// <summary>
        /// Holds the first SortOrderId seen on a row whose label contains "Escalation" (difSortId
        /// likewise for "Differential"). Zero means none seen yet, and both are reset at the start
        /// of every read.
        /// </summary>
        private int escSortId = default(int);
        private int difSortId = default(int);
        private DeckTypeSortOrder currentSortDirection;

        #region properties

        public static CorpDeckTypesClass CorpDeckTypesClassInstance {
            get { return instance; }
        }

        public static CorpDeckTypesClass CorpDeckTypesClassNewInstance(string dalLabel) {
            return new CorpDeckTypesClass(dalLabel);
        }

        public DeckTypeSortOrder CurrentSortDirection {
            get { return currentSortDirection; }
            set {
                // Any value other than the two recognized orders is ignored, and the current
                // direction stays as it is.
                if(value != DeckTypeSortOrder.Escalation && 
                   value != DeckTypeSortOrder.Differential)
                    return;

                // Only a real change does any work. The database renumbers first. Clearing the
                // list then makes hasBeenLoaded false, so getAll rereads the rows in their new
                // order instead of returning the old cache.
                if(value != currentSortDirection) {
                    currentSortDirection = value;
                    RenumberSortOrder();
                    workList.Clear();
                    getAll();
                }
            }
        }

        #endregion

        #region constructors

        internal CorpDeckTypesClass() {
            setupSqlStatements();
            lockObj = new object();
        }

        internal CorpDeckTypesClass(string dalLabel) : base(dalLabel) {
            setupSqlStatements();
            lockObj = new object();
        }

        #endregion

        #region get modules

        /// <summary>
        /// The list counts as loaded only when the guid check reports corp DeckTypes current and at
        /// least one row is cached. An empty table is therefore reread on every call.
        /// </summary>
        public bool hasBeenLoaded() {
            bool rVal = UpdateGuidList.readIsCurrent("corp", "DeckTypes");
            if(rVal) {
                if(workList == null || workList.Count < 1)
                    rVal = false;
            }
            return rVal;
        }

        public override phdBaseListCl<CorpDeckTypesStruc> getAll() {
            if(hasBeenLoaded()) {
                return workList;
            }

            PrepRead();
            doTheRead();

            return workList;
        }

        /// <summary>
        /// Unlike the other getters, this always rereads the whole table and replaces the cache. It
        /// then copies the rows whose CorpQualifierTypeId matches; no match gives an empty list.
        /// </summary>
        public phdBaseListCl<CorpDeckTypesStruc> getByQualifierType(int qualifierTypeId) {
            phdBaseListCl<CorpDeckTypesStruc> outList = new phdBaseListCl<CorpDeckTypesStruc>();

            PrepRead();
            doTheRead();

            for(int i = 0; i < workList.Count; i++) {
                if(workList[i].CorpQualifierTypeId == qualifierTypeId) {
                    outList.AddFromRead(workList[i]);
                }
            }

            return outList;
        }

        /// <summary>
        /// Searches the cached list linearly by CorpDeckTypesId. The result always holds exactly
        /// one entry, which is a new default struct when no id matches, so callers must check the
        /// id, not the count.
        /// </summary>
        public override phdBaseListCl<CorpDeckTypesStruc> getByPk(CorpDeckTypesStruc struc) {
            if(!hasBeenLoaded()) {
                this.getAll();
            }

            CorpDeckTypesStruc _struc = new CorpDeckTypesStruc();
            phdBaseListCl<CorpDeckTypesStruc> _workList = new phdBaseListCl<CorpDeckTypesStruc>();
            for(int i = 0; i < workList.Count; i++) {
                if(workList[i].CorpDeckTypesId == struc.CorpDeckTypesId) {
                    _struc = workList[i];
                    break;
                }
            }
            _workList.AddFromRead(_struc);
            return _workList;
        }

        public override phdBaseListCl<CorpDeckTypesStruc> getByLabel(CorpDeckTypesStruc struc) {
            return getByLabel(struc.Label);
        }

        /// <summary>
        /// Returns the same single-entry result as getByPk, matched on Label ignoring case, and the
        /// first hit wins. For example, "escalation" finds "Escalation".
        /// </summary>
        public virtual phdBaseListCl<CorpDeckTypesStruc> getByLabel(string inLabel) {
            if(!hasBeenLoaded()) {
                this.getAll();
            }

            CorpDeckTypesStruc _struc = new CorpDeckTypesStruc();
            phdBaseListCl<CorpDeckTypesStruc> _workList = new phdBaseListCl<CorpDeckTypesStruc>();
            for(int i = 0; i < workList.Count; i++) {
                if(String.Compare(workList[i].Label, inLabel, true) == 0) {
                    _struc = workList[i];
                    break;
                }
            }
            _workList.AddFromRead(_struc);
            return _workList;
        }

        #endregion

        /// <summary>
        /// The order matters: deletes run first, then every Change row, then every Insert row, all
        /// on one connection that is closed in finally. Each written row is assigned back into the
        /// list after SetRow, which takes it by ref.
        /// </summary>
        public override void setAll() {
            CorpDeckTypesStruc _struc = new CorpDeckTypesStruc();
            
            bool wasOpen = false;
            lock(lockObj) {
                try {
                    wasOpen = base.OpenConn(true);
                    // We're doing deletes a little differently on this table.
                    DeleteByPk();
                    for(int i = 0; i < workList.Count; i++) {
                        if(workList[i].Status == RecordStatus.Change) {
                            _struc = workList[i];
                            SetRow(ref _struc);
                            workList[i] = _struc;
                        }
                    }
                    for(int i = 0; i < workList.Count; i++) {
                        if(workList[i].Status == RecordStatus.Insert) {
                            _struc = workList[i];
                            SetRow(ref _struc);
                            workList[i] = _struc;
                        }
                    }
                }
                catch(Exception ex) {
                    // Flags the shared data-access object before rethrowing, and the new exception
                    // carries only the original message.
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(ex.Message);
                }
                finally {
                    base.CloseConn(wasOpen, true);
                }
            }
        }

        /// <summary>
        /// Gathers ids from the deleted list plus any rows still flagged Delete into one
        /// comma-separated string, for example "12, 15, 3". It then removes them all in one
        /// statement that joins on dbo.DelimitedSplit; nothing runs when there are no ids.
        /// </summary>
        private void DeleteByPk() {
            StringBuilder idList = new StringBuilder();
            
            for(int i = 0; i < workList.DeletedList.Count; i++) {
                if(idList.Length > 0) {
                    idList.Append(", ");
                }
                idList.Append(workList.DeletedList[i].CorpDeckTypesId.ToString());
            }

            // Catch deletes that we may have missed
            for(int i = (workList.Count - 1); i >= 0; i--) {
                if(workList[i].Status == RecordStatus.Delete) {
                    if(idList.Length > 0) {
                        idList.Append(", ");
                    }
                    idList.Append(workList[i].CorpDeckTypesId.ToString());
                    workList.RemoveAt(i);
                }
            }

            if(idList.Length > 0) {
                PhdAdoClass.clearParameters();
                PhdAdoClass.CmdType = CommandType.Text;
                PhdAdoClass.AddInputParameter("idStr", idList.ToString());
                PhdAdoClass.CmdText = "delete from Corp.DeckTypes\r\n          from Corp.DeckTypes t \r\n          inner join dbo.DelimitedSplit(@idStr, ',') ds on \r\n            ds.Item = t.CorpDeckTypesId; ";
                PhdAdoClass.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Writes one struct according to its status, with the same lock and connection pattern as
        /// setAll. It returns the struct marked Clean and, after an insert, carrying the new id.
        /// </summary>
        public CorpDeckTypesStruc setById(CorpDeckTypesStruc struc) {
            bool wasOpen = false;
            lock(lockObj) {
                try {
                    wasOpen = base.OpenConn(true);
                    SetRow(ref struc);
                }
                catch(Exception ex) {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(ex.Message);
                }
                finally {
                    base.CloseConn(wasOpen, true);
                }
            }
            return struc;
        }

        /// <summary>
        /// Insert stores the id returned by the upsert, and Change discards it. Delete issues a
        /// single-row delete by key, and any other status writes nothing.
        /// </summary>
        private void SetRow(ref CorpDeckTypesStruc struc) {
            switch(struc.Status) {
                case RecordStatus.Insert:
                    struc.CorpDeckTypesId = UpsertTable(ref struc, base.PhdAdoClass);
                    break;
                case RecordStatus.Change:
                    UpsertTable(ref struc, base.PhdAdoClass);
                    break;
                case RecordStatus.Delete:
                    deleteByPk(struc);
                    break;
            }
        }

        private void deleteByPk(CorpDeckTypesStruc struc) {
            base.PhdAdoClass.clearParameters();
            base.PhdAdoClass.AddInputParameter("inCorpDeckTypesId", struc.CorpDeckTypesId);
            base.PhdAdoClass.CmdType = CommandType.Text;
            base.PhdAdoClass.CmdText = "delete from Corp.DeckTypes where (CorpDeckTypesId = @inCorpDeckTypesId);";
            try {
                base.PhdAdoClass.ExecuteNonQuery();
            }
            catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// The output parameter must stay last, because UpsertTable passes the parameter count
        /// minus one as the index of the value to return.
        /// </summary>
        private void SetupUpdate(CorpDeckTypesStruc struc, IPhdAdo phdAdo) {
            phdAdo.clearParameters();
            phdAdo.AddInputParameter("inCorpDeckTypesId", struc.CorpDeckTypesId);
            phdAdo.AddInputParameter("inSortOrderId", struc.SortOrderId);
            phdAdo.AddInputParameter("inCorpQualifierTypeId", struc.CorpQualifierTypeId);
            phdAdo.AddInputParameter("inDisplayLabel", struc.DisplayLabel);
            phdAdo.AddInputParameter("inAbbr", struc.Abbr);
            phdAdo.AddInputParameter("inLabel", struc.Label);
            phdAdo.AddInputParameter("inDoNotDelete", struc.DoNotDelete);
            phdAdo.AddInputParameter("inModelDeckLabel", struc.ModelDeckLabel);
            phdAdo.AddOutputParameter<int>("outAutoId");
        }

        /// <summary>
        /// For example, eight inputs plus outAutoId make nine parameters, so index 8 reads
        /// outAutoId back as the id. The struct is marked Clean only after the statement returns.
        /// </summary>
        private int UpsertTable(ref CorpDeckTypesStruc struc, IPhdAdo phdAdo) {
            SetupUpdate(struc, phdAdo);

            int newId = phdAdo.ExecuteNonQueryOut(PhdSqlCode.UpsertStatement, CommandType.Text, PhdAdoClass.Command.Parameters.Count - 1);

            struc.Status = RecordStatus.Clean;
            return newId;
        }

        private void PrepRead() {
            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.Text;
            // The cdt alias matches the one given to BuildSelectStatment in setupSqlStatements.
            PhdAdoClass.CmdText = base.PhdSqlCode.BaseSelect + " order by cdt.ModelDeckLabel, cdt.SortOrderId; ";
        }

        /// <summary>
        /// The label and id variants narrow the same select to one value, passed as a parameter.
        /// </summary>
        private void PrepRead(string inLabel) {
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<string>("inLabel", inLabel);
            PhdAdoClass.CmdType = CommandType.Text;
            PhdAdoClass.CmdText = base.PhdSqlCode.BaseSelect + " where (cdt.Label = @inLabel)";
        }

        private void PrepRead(int inId) {
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>("inId", inId);
            PhdAdoClass.CmdType = CommandType.Text;
            PhdAdoClass.CmdText = base.PhdSqlCode.BaseSelect + " where (cdt.CorpDeckTypesId = @inId)";
        }

        /// <summary>
        /// Rows arrive ordered by model deck label, then sort order, so the kept ids come from the
        /// first matching row in that order, and Contains is case-sensitive. For example, if the
        /// first row whose label contains "Escalation" has SortOrderId 4, escSortId ends as 4 and
        /// later matches are ignored.
        /// </summary>
        private void ReadRows() {
            escSortId = 0;
            difSortId = 0;

            PhdAdoClass.ExecuteReader();
            // Ordinals must be looked up after ExecuteReader and before fillWorkStruct, which
            // reads columns by the positions stored in DeckTypeConst.
            PrimeOrdinals();
            while(PhdAdoClass.Read()) {
                fillWorkStruct();
                workList.Add(workStruct);
                if(escSortId == 0 && workStruct.Label.Contains("Escalation")) {
                    escSortId = workStruct.SortOrderId;
                }
                if(difSortId == 0 && workStruct.Label.Contains("Differential")) {
                    difSortId = workStruct.SortOrderId;
                }
            }
        }

        /// <summary>
        /// Creates a new struct for each row so list entries are independent, and trims padding
        /// from the string columns.
        /// </summary>
        protected override void fillWorkStruct() {
            workStruct = new CorpDeckTypesStruc();
            workStruct.CorpDeckTypesId = PhdAdoClass.GetInt32(DeckTypeConst.CorpDeckTypesIdPos);
            workStruct.SortOrderId = PhdAdoClass.GetInt32(DeckTypeConst.SortOrderIdPos);
            workStruct.CorpQualifierTypeId = PhdAdoClass.GetInt32(DeckTypeConst.CorpQualifierTypeIdPos);
            workStruct.DisplayLabel = PhdAdoClass.GetString(DeckTypeConst.DisplayLabelPos).Trim();
            workStruct.Abbr = PhdAdoClass.GetString(DeckTypeConst.AbbrPos).Trim();
            workStruct.Label = PhdAdoClass.GetString(DeckTypeConst.LabelPos).Trim();
            workStruct.DoNotDelete = PhdAdoClass.GetBoolean(DeckTypeConst.DoNotDeletePos);
            workStruct.ModelDeckLabel = PhdAdoClass.GetString(DeckTypeConst.ModelDeckLabelPos).Trim();
        }

        private void PrimeOrdinals() {
            DeckTypeConst.CorpDeckTypesIdPos = PhdAdoClass.GetOrdinal("CorpDeckTypesId");
            DeckTypeConst.SortOrderIdPos = PhdAdoClass.GetOrdinal("SortOrderId");
            DeckTypeConst.CorpQualifierTypeIdPos = PhdAdoClass.GetOrdinal("CorpQualifierTypeId");

            DeckTypeConst.DisplayLabelPos = PhdAdoClass.GetOrdinal("DisplayLabel");
            DeckTypeConst.AbbrPos = PhdAdoClass.GetOrdinal("Abbr");
            DeckTypeConst.LabelPos = PhdAdoClass.GetOrdinal("Label");

            DeckTypeConst.DoNotDeletePos = PhdAdoClass.GetOrdinal( "DoNotDelete" );
            DeckTypeConst.ModelDeckLabelPos = PhdAdoClass.GetOrdinal( "ModelDeckLabel" );
        }

        private void doTheRead() {
            bool wasOpen = false;

            lock(lockObj) {
                // Clearing first makes a reload replace the cache instead of appending to it; if
                // the read fails, the list stays empty.
                WorkList.Clear();

                try {
                    wasOpen = OpenConn(false);
                    ReadRows();
                }
                catch(Exception ex) {
                    // Unlike the write paths, this keeps the original exception as the inner
                    // exception.
                    throw new Exception("Unable to read the Corp. Deck Types table.", ex);
                }
                finally {
                    CloseConn(wasOpen, false);
                }
            }
        }

        /// <summary>
        /// Runs from both constructors. It builds the select and upsert text for corp DeckTypes
        /// with alias cdt, defines the DataTable columns and creates the sequence generator.
        /// </summary>
        private void setupSqlStatements() {
            TableName = "DeckTypes";
            try {
                PhdSqlCode.BuildSelectStatment(TableName, "corp", "cdt");
                PhdSqlCode.BuildUpsertStatment(TableName, "corp", "cdt");
            }
            catch(Exception ex) {
                throw new Exception(ex.Message);
            }

            buildTableSchema();

            seqGenerator = new SequenceGenerator(-1, -1);
        }

        /// <summary>
        /// Sends the new direction as its integer value to corp.RenumberDeckSortOrder. It runs
        /// outside lockObj and opens the connection with true, like the write paths.
        /// </summary>
        private void RenumberSortOrder() {
            bool wasOpen = false;
            PhdAdoClass.clearParameters();

            PhdAdoClass.AddInputParameter<int>("inNewSortDir", (int)(CurrentSortDirection));
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "corp.RenumberDeckSortOrder";

            try {
                wasOpen = OpenConn(true);
                PhdAdoClass.ExecuteNonQuery();
            }
            catch(Exception ex) {
                PhdAdoClass.TransactionError = true;
                throw new Exception("Unable to adjust the deck type sort order.", ex);
            }
            finally {
                CloseConn(wasOpen, true);
            }
        }

        /// <summary>
        /// Each list handler fires the matching event with the list name and marks the list dirty.
        /// </summary>
        protected override void ListAddEventHandler(object sender, CorpDeckTypesStruc data) {
            var args = new PhdDbEventArgs<CorpDeckTypesStruc>(data, "CorpDeckTypesList");
            this.evMgr.Fire(CorpDeckTypesEvEnum.CorpDeckTypesListAdded, this, args);
            workList.ListDirty = true;
        }

        protected override void ListChangeEventHandler(object sender, CorpDeckTypesStruc data) {
            var args = new PhdDbEventArgs<CorpDeckTypesStruc>(data, "CorpDeckTypesList");
            this.evMgr.Fire(CorpDeckTypesEvEnum.CorpDeckTypesListChanged, this, args);
            // A row switched to Delete is copied into the deleted list, which DeleteByPk reads on
            // the next setAll.
            if(data.Status == RecordStatus.Delete) {
                base.WorkList.saveToDeleted(data);
            }
            workList.ListDirty = true;
        }

        protected override void ListDeleteEventHandler(object sender, CorpDeckTypesStruc data) {
            var args = new PhdDbEventArgs<CorpDeckTypesStruc>(data, "CorpDeckTypesList");
            this.evMgr.Fire(CorpDeckTypesEvEnum.CorpDeckTypesListDeleted, this, args);
            workList.ListDirty = true;
        }

        /// <summary>
        /// CorpDeckTypesId is passed true as its third argument, and SortOrderId and ModelDeckLabel
        /// are not among these columns.
        /// </summary>
        protected void buildTableSchema() {
            base.createDataTable("CorpDeckTypes");
            base.buildTableSchema("CorpDeckTypesId", "int", true);
            base.buildTableSchema("CorpQualifierTypeId", "int");
            base.buildTableSchema("DisplayLabel", "string" );
            base.buildTableSchema("Abbr", "string");
            base.buildTableSchema("Label", "string");
            base.buildTableSchema("DoNotDelete", "bool");
            base.buildTableSchema("RowAction", "int");
        }
    }
}
