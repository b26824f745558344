/*
 * Loads corp grouping title and label pairs from stored procedures, tagging each row with the
 * group table it came from, and writes edits back through other procedures. getAll always rereads:
 * corp.Read_Groups returns one result set per group type, read in enum order from Forms. The list
 * is then sorted so getByLabel can binary-search it. setAll and setById send both the original and
 * current title and label, then copy the current values into the originals. Connections are opened
 * only when closed and closed only by the call that opened them.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Text;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp {
    public class CorpGroupingsClass : phdSqlBaseTable<CorpGroupingsStruc> {
        private static readonly CorpGroupingsClass instance = new CorpGroupingsClass();
        private object lockObj = null;
        public SequenceGenerator seqGenerator;

        #region variables and constructors

        public static CorpGroupingsClass CorpGroupingsClassInstance {
            get { return instance; }
        }

        public static CorpGroupingsClass CorpGroupingsClassNewInstance(string dalLabel) {
            return new CorpGroupingsClass(dalLabel);
        }

        /// <summary>
        /// The constructors are private, so instances come only from the static singleton or
        /// CorpGroupingsClassNewInstance.
        /// </summary>
        private CorpGroupingsClass() {
            setupSqlStatements();
            lockObj = new object();
        }

        private CorpGroupingsClass(string dalLabel) : base(dalLabel) {
            setupSqlStatements();
            lockObj = new object();
        }

        #endregion

        /// <summary>
        /// There is no cache check: every call clears the list and reads all groups again. Failures
        /// are wrapped, keeping the original as the inner exception.
        /// </summary>
        public override phdBaseListCl<CorpGroupingsStruc> getAll() {

            bool wasOpen = false;

            PrepRead();
            Clear();

            try {
                wasOpen = OpenConn();
                ReadRows();
            }
            catch(Exception ex) {
                throw new Exception("Unable to read the Corp. Grouping tables.", ex);
            }
            finally {
                CloseConn(wasOpen);
            }
            return workList;
        }

        /// <summary>
        /// Reads one group type into a new list and leaves the cached work list unchanged. Every
        /// row is tagged with the given typeId, and this runs outside lockObj.
        /// </summary>
        public phdBaseListCl<CorpGroupingsStruc> getByGroupType(GroupTablesEnum typeId) {
            bool wasOpen = false;
            phdBaseListCl<CorpGroupingsStruc> rVal = new phdBaseListCl<CorpGroupingsStruc>();
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>("inTypeId", (int)typeId);
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "Corp.Read_GroupsByType";

            try {
                wasOpen = OpenConn();
                PhdAdoClass.ExecuteReader();
                while(PhdAdoClass.Read()) {
                    fillWorkStruct(typeId);
                    rVal.AddFromRead(workStruct);
                }
            }
            catch(Exception ex) {
                throw new Exception("Unable to read Groups.", ex);
            }
            finally {
                CloseConn(wasOpen);
            }

            return rVal;
        }

        /// <summary>
        /// The binary search depends on the list being sorted by ReadRows. A miss reloads once and
        /// searches again, and the result is empty if the entry is still not found.
        /// </summary>
        public override phdBaseListCl<CorpGroupingsStruc> getByLabel(CorpGroupingsStruc struc) {
            int _fndPos;
            phdBaseListCl<CorpGroupingsStruc> retVal = new phdBaseListCl<CorpGroupingsStruc>();
            _fndPos = workList.BinarySearch(struc);
            if(_fndPos < 0) {
                this.getAll();
            }

            _fndPos = workList.BinarySearch(struc);
            if(_fndPos >= 0) {
                CorpGroupingsStruc _struc = workList[_fndPos];
                retVal.Add(_struc);
            }

            return retVal;
        }

        /// <summary>
        /// Deletes go first, then each Insert or Change row is upserted. After a save, the
        /// originals take the current values, so the next save or delete sends them as the old
        /// title and label.
        /// </summary>
        public override void setAll() {
            CorpGroupingsStruc _struc = new CorpGroupingsStruc();
            bool wasOpen = false;

            lock(lockObj) {
                try {
                    wasOpen = OpenConn();
                    // We do deletes differently on this table.
                    DeleteByPk();
                    for(int i = 0; i < workList.Count; i++) {
                        _struc = workList[i];
                        switch(_struc.Status) {
                            case RecordStatus.Insert:
                            case RecordStatus.Change:
                                UpsertTable(ref _struc, PhdAdoClass);
                                _struc.origGroupLabel = _struc.GroupLabel;
                                _struc.origLabel = _struc.Label;
                                workList[i] = _struc;
                                break;
                        }
                    }
                }
                catch(Exception ex) {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(ex.Message);
                }
                finally {
                    CloseConn(wasOpen);
                }
            }
        }

        /// <summary>
        /// Deletes every struct in the deleted list, then every row still flagged Delete, walking
        /// backwards so RemoveAt skips nothing. The deleted list is then cleared so the next setAll
        /// does not delete those rows again.
        /// </summary>
        private void DeleteByPk() {
            CorpGroupingsStruc w_struc = new CorpGroupingsStruc(); // w = work

            if(this.WorkList.DeletedList.Count > 0) {
                for(int i = 0; i < workList.DeletedList.Count; i++) {
                    w_struc = this.WorkList.DeletedList[i];
                    this.deleteGrouping(w_struc);
                }
            }

            // Catch deletes that we may have missed
            for(int i = (workList.Count - 1); i >= 0; i--) {
                w_struc = this.workList[i];
                switch(w_struc.Status) {
                    case RecordStatus.Delete:
                        this.deleteGrouping(w_struc);
                        this.workList.RemoveAt(i);
                        break;
                }
            }


            this.workList.DeletedList.Clear();
        }

        /// <summary>
        /// Insert and Change take the same path. Delete calls the delete procedure and does not
        /// touch the work list.
        /// </summary>
        public override CorpGroupingsStruc setById(CorpGroupingsStruc struc) {
            bool wasOpen = false;
            lock(lockObj) {
                try {
                    wasOpen = OpenConn();
                    switch(struc.Status) {
                        case RecordStatus.Insert:
                            UpsertTable(ref struc, PhdAdoClass);
                            struc.origGroupLabel = struc.GroupLabel;
                            struc.origLabel = struc.Label;
                            break;
                        case RecordStatus.Change:
                            UpsertTable(ref struc, PhdAdoClass);
                            struc.origGroupLabel = struc.GroupLabel;
                            struc.origLabel = struc.Label;
                            break;
                        case RecordStatus.Delete:
                            deleteGrouping(struc);
                            break;
                    }
                }
                catch(Exception ex) {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(ex.Message);
                }
                finally {
                    CloseConn(wasOpen);
                }
            }
            return struc;
        }

        /// <summary>
        /// The procedure receives the group id and the original title and label, not the edited
        /// ones.
        /// </summary>
        private void deleteGrouping(CorpGroupingsStruc struc) {
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter("inId", (int)struc.CorpGroupingsId);
            PhdAdoClass.AddInputParameter("inOldTitle", struc.origGroupLabel);
            PhdAdoClass.AddInputParameter("inOldLabel", struc.origLabel);
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "corp.delete_groups";
            PhdAdoClass.ExecuteNonQuery();
        }

        private void SetupUpdate(CorpGroupingsStruc struc, IPhdAdo phdAdo) {
            phdAdo.clearParameters();
            phdAdo.AddInputParameter("inId", (int)struc.CorpGroupingsId);
            // A new row may have no originals yet. Filling them from the current values keeps the
            // old-value parameters from being null.
            if(struc.Status == RecordStatus.Insert) {
                if(struc.origGroupLabel == null) {
                    struc.origGroupLabel = struc.GroupLabel;
                }
                if(struc.origLabel == null) {
                    struc.origLabel = struc.Label;
                }
            }
            phdAdo.AddInputParameter("inOldTitle", struc.origGroupLabel);
            phdAdo.AddInputParameter("inNewTitle", struc.GroupLabel);
            phdAdo.AddInputParameter("inOldLabel", struc.origLabel);
            phdAdo.AddInputParameter("inNewLabel", struc.Label);
        }

        /// <summary>
        /// No id comes back, and the struct is marked Clean only after the procedure returns.
        /// </summary>
        private void UpsertTable(ref CorpGroupingsStruc struc, IPhdAdo phdAdo) {
            SetupUpdate(struc, phdAdo);
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "corp.upsert_groups";
            phdAdo.ExecuteNonQuery();
            struc.Status = RecordStatus.Clean;
        }

        private void PrepRead() {
            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "corp.Read_Groups";
        }

        /// <summary>
        /// The first result set is tagged Forms and each further set the next enum value, so the
        /// procedure must return its sets in enum order. For example, the third set is tagged Forms
        /// plus two.
        /// </summary>
        private void ReadRows() {
            GroupTablesEnum _groupId = GroupTablesEnum.Forms;
            PhdAdoClass.ExecuteReader();
            while(PhdAdoClass.Read()) {
                fillWorkStruct(_groupId);
                workList.AddFromRead(workStruct);
            }
            while(PhdAdoClass.NextResultSet()) {
                _groupId++;
                while(PhdAdoClass.Read()) {
                    fillWorkStruct(_groupId);
                    workList.AddFromRead(workStruct);
                }
            }
            workList.Sort();
        }

        /// <summary>
        /// Reads the title from column 0 and the label from column 1 by position. CorpGroupingsId
        /// holds the group type, not a row id.
        /// </summary>
        protected void fillWorkStruct(GroupTablesEnum groupId) {
            workStruct = new CorpGroupingsStruc();
            workStruct.CorpGroupingsId = groupId;
            workStruct.GroupLabel = PhdAdoClass.GetString(0).Trim();
            workStruct.origGroupLabel = workStruct.GroupLabel;
            workStruct.Label = PhdAdoClass.GetString(1).Trim();
            workStruct.origLabel = workStruct.Label;
        }

        /// <summary>
        /// Returns true only when this call opened the connection. A caller that runs inside an
        /// already open connection therefore leaves it open when CloseConn runs.
        /// </summary>
        private bool OpenConn() {
            bool wasOpened = false;
            if(PhdAdoClass.State != ConnectionState.Open) {
                PhdAdoClass.openConnection();
                wasOpened = true;
            }
            return wasOpened;
        }

        private void CloseConn(bool opened) {
            if(opened && (PhdAdoClass.State == ConnectionState.Open)) {
                PhdAdoClass.closeConnection();
            }
        }

        private void setupSqlStatements() {
            TableName = "Groups";
            buildTableSchema();
            seqGenerator = new SequenceGenerator(-1, -1);
        }

        /// <summary>
        /// The DataTable has only the key, Label and RowAction columns, with CorpGroupingsId passed
        /// true as its third argument.
        /// </summary>
        protected void buildTableSchema() {
            base.createDataTable("CorpGroupings");
            base.buildTableSchema("CorpGroupingsId", "int", true);
            base.buildTableSchema("Label", "string");
            base.buildTableSchema("RowAction", "int");
        }
    }
}
