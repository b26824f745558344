/*
 * Loads and saves linked-scenario data, where each parent scenario label owns a list of child
 * links with four sync flags, through stored procedures on the shared PhdAdoClass connection.
 * Reads fold the result rows of corp.readLinkedScenarios into one LinkedScenarioStruc per parent
 * label in workList. Writes stage changed child rows in the childLinkedTable DataTable and send it
 * as a table-valued parameter to corp.upsert_LinkedScenarios. The column order of that table is
 * fixed by buildTableSchema and must match the positional writes in AddDataRow. Links inserted or
 * changed during setAll are collected in newLinkedScenarios and passed to ProcessNewLinks after
 * the upserts, and the get and set calls hold lockObj while they run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.ScenarioManager {
    public class LinkedScenariosClass : phdSqlBaseTable<LinkedScenarioStruc> {
        /// <summary>
        /// Shared instance, built once at type initialisation through the parameterless
        /// constructor; LinkedScenariosClassNewInstance gives a separate object bound to another
        /// DAL label.
        /// </summary>
        private static readonly LinkedScenariosClass instance = new LinkedScenariosClass();

        /// <summary>
        /// Collects parent and linked label pairs whose rows were written with Insert or Change
        /// status. AddDataRow writes to it without a null check, so it must exist before any
        /// non-clean child row is added.
        /// </summary>
        private LinkedLabelList newLinkedScenarios = null;

        /// <summary>
        /// Staging table for the table-valued parameter. SetRow empties it after each upsert, so it
        /// only ever holds rows not yet sent.
        /// </summary>
        private DataTable childLinkedTable = null;

        /// <summary>
        /// Every constructor builds the table schema and the lock object before the instance is
        /// used, because SetRow and the get and set calls depend on both.
        /// </summary>
        internal LinkedScenariosClass() {
            setupSqlStatements();
            lockObj = new Object();
        }

        internal LinkedScenariosClass(IPhdAdo ado) {
            setupSqlStatements();
            lockObj = new Object();
            PhdAdoClass = ado;
        }

        internal LinkedScenariosClass(string dalLabel) :
            base(dalLabel) {
            setupSqlStatements();
            lockObj = new Object();
        }

        public static LinkedScenariosClass LinkedScenariosClassInstance => instance;

        public static LinkedScenariosClass LinkedScenariosClassNewInstance(string dalLabel) {
            return new LinkedScenariosClass(dalLabel);
        }

        /// <summary>
        /// Returns the parent scenario id that the stored procedure gives back for scenId, through
        /// callScalar. The connection is opened only if it is not already open, and closed only if
        /// this call opened it, so a caller that already holds an open connection keeps it. Any
        /// failure is rethrown with the original exception as the inner exception.
        /// </summary>
        public int GetLinkedParent(int scenId) {
            var parentScendId = 0;

            PhdAdoClass.clearParameters();
            PhdAdoClass.AddReturnValue("ret", 0);
            PhdAdoClass.AddInputParameter<int>("inScenId", scenId);
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "corp.getLinkedScenarioParentId";
            var didOpen = false;
            try {
                if (PhdAdoClass.State != ConnectionState.Open) {
                    PhdAdoClass.openConnection();
                    didOpen = true;
                }
                parentScendId = PhdAdoClass.callScalar<int>("corp.getLinkedScenarioParentId");
            } catch (Exception e) {
                throw new Exception("Unable to Read the Parent Linked Scenario.", e);
            } finally {
                if (didOpen && PhdAdoClass.State != ConnectionState.Closed) {
                    PhdAdoClass.closeConnection();
                }

            }

            return parentScendId;
        }

        /// <summary>
        /// Streams the ids returned by corp.LinkedScenarioMembers for scenId and keeps only ids
        /// above zero. For example, rows 5, 0 and 7 give the list [5, 7]. The connection is handled
        /// as in GetLinkedParent, so an empty result gives an empty list and not null.
        /// </summary>
        public List<int> GetLinkedMemebers(int scenId) {
            int id;
            var returnList = new List<int>();

            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<int>("inScenId", scenId);
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "corp.LinkedScenarioMembers";
            var didOpen = false;
            try {
                if (PhdAdoClass.State != ConnectionState.Open) {
                    PhdAdoClass.openConnection();
                    didOpen = true;
                }
                PhdAdoClass.ExecuteReader();

                while (PhdAdoClass.Read()) {
                    id = PhdAdoClass.GetInt32(0);
                    if (id > 0) {
                        returnList.Add(id);
                    }
                }
            } catch (Exception e) {
                throw new Exception("Unable to load Linked Scenario Membership.", e);
            } finally {
                if (didOpen && PhdAdoClass.State != ConnectionState.Closed) {
                    PhdAdoClass.closeConnection();
                }

            }

            return returnList;
        }

        /// <summary>
        /// The empty default label passed to PrepRead is sent to the read procedure for the
        /// unfiltered read. The list returned is the shared workList, which the next read clears
        /// and refills.
        /// </summary>
        public override phdBaseListCl<LinkedScenarioStruc> getAll() {
            lock (lockObj) {
                PrepRead();
                doTheRead();
            }

            return workList;
        }

        /// <summary>
        /// Reads only the links of struc.Label into workList, which replaces whatever the list held
        /// before.
        /// </summary>
        public override phdBaseListCl<LinkedScenarioStruc> getByPk(LinkedScenarioStruc struc) {
            lock (lockObj) {
                PrepRead(struc.Label);
                doTheRead();
            }

            return workList;
        }

        /// <summary>
        /// Saves every pending change in workList in a fixed order, all on one connection. First,
        /// parents marked Delete have all their rows removed and leave the list. Next, children of
        /// parents in DeletedList are sent with Delete status in one batch. Then each child row of
        /// each remaining parent is upserted on its own, and set Clean. Last, the new links are
        /// processed. On any error the ado is flagged with TransactionError and the message is
        /// rethrown.
        /// </summary>
        public override void setAll() {
            ChildLinkedScenariosStruc tempStruc;
            var isOpen = false;

            lock (lockObj) {
                try {
                    isOpen = OpenConn(false);
                    DeleteParentRows();
                    FillDataTableDeletedList();
                    SetRow();

                    if (newLinkedScenarios == null) {
                        newLinkedScenarios = new LinkedLabelList();
                    } else {
                        newLinkedScenarios.Clear();
                    }

                    // Each row is sent by its own SetRow call straight after AddDataRow. Clean
                    // children add no row, so SetRow skips the call for them.
                    for (int idx = 0; idx < workList.Count; idx++) {
                        for (int chIdx = 0; chIdx < workList[idx].linkedScenarios.DeletedList.Count; chIdx++) {
                            tempStruc = workList[idx].linkedScenarios.DeletedList[chIdx];
                            AddDataRow(tempStruc);
                            SetRow();
                            tempStruc.Status = RecordStatus.Clean;
                        }

                        for (int chIdx = 0; chIdx < workList[idx].linkedScenarios.Count; chIdx++) {
                            tempStruc = workList[idx].linkedScenarios[chIdx];
                            AddDataRow(tempStruc);
                            SetRow();
                            tempStruc.Status = RecordStatus.Clean;
                        }
                    }

                    // Deleted parents have now been written, so they are dropped and a later
                    // setAll will not send them again.
                    workList.DeletedList.Clear();

                    if (newLinkedScenarios.Count > 0) {
                        newLinkedScenarios.ProcessNewLinks(PhdAdoClass);
                    }
                } catch (Exception ex) {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(ex.Message);
                } finally {
                    CloseConn(isOpen, false);
                }
            }
        }

        /// <summary>
        /// Runs one delete statement per parent marked Delete, by its label, and removes that
        /// parent from workList. The loop walks backwards so that RemoveAt does not shift the
        /// entries still to be visited.
        /// </summary>
        private void DeleteParentRows() {
            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.Text;
            PhdAdoClass.CmdText = "delete from corp.LinkedScenarios where ParentLabel = @inLabel; ";

            for (int idx = workList.Count - 1; idx >= 0; idx--) {
                if (workList[idx].Status == RecordStatus.Delete) {
                    PhdAdoClass.clearParameters();
                    PhdAdoClass.AddInputParameter<string>("inLabel", workList[idx].Label);
                    PhdAdoClass.ExecuteNonQuery();
                    workList.RemoveAt(idx);
                }
            }
        }

        /// <summary>
        /// Writes only the non-clean children of struc, in a single upsert batch. Unlike setAll, it
        /// leaves their statuses unchanged and does not call ProcessNewLinks.
        /// </summary>
        public override LinkedScenarioStruc setById(LinkedScenarioStruc struc) {
            var isOpen = false;

            lock (lockObj) {
                try {
                    FillDataTable(struc);
                    isOpen = OpenConn(false);
                    SetRow();
                } catch (Exception ex) {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(ex.Message);
                } finally {
                    CloseConn(isOpen, false);
                }
            }

            return struc;
        }

        /// <summary>
        /// Does nothing when the table is empty. Otherwise it sends every staged row to
        /// corp.upsert_LinkedScenarios as a Corp.LinkedScenarioType table parameter, and each row
        /// carries its RecordStatus as an int in the RowAction column. The rows are then cleared so
        /// they are not sent a second time.
        /// </summary>
        private void SetRow() {
            if (childLinkedTable.Rows.Count > 0) {
                PhdAdoClass.clearParameters();
                PhdAdoClass.AddTableParameterByType("@inTable", "Corp.LinkedScenarioType", childLinkedTable);
                PhdAdoClass.CmdType = CommandType.StoredProcedure;
                PhdAdoClass.CmdText = "corp.upsert_LinkedScenarios";
                PhdAdoClass.ExecuteNonQuery();

                childLinkedTable.Rows.Clear();
            }
        }

        /// <summary>
        /// Only sets up the command; doTheRead runs it.
        /// </summary>
        private void PrepRead(string parentLabel = "") {
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<string>("inLabel", parentLabel);
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "corp.readLinkedScenarios";
        }

        /// <summary>
        /// Expects the rows to come grouped by ParentLabel. A new parent struct starts each time
        /// the label differs from the previous row, so a label that shows up again later produces a
        /// second parent entry. Every row also yields a child, and a child with an empty linked
        /// label is dropped, which leaves a parent with no links holding an empty child list.
        /// </summary>
        private void ReadRows() {
            ChildLinkedScenariosStruc workChildStruc;
            bool readAll;
            var parentLabel = "";
            var currentLabel = "";

            PhdAdoClass.ExecuteReader();
            // Ordinals must be looked up after ExecuteReader and before any Get call, because all
            // later reads use them.
            PrimeOrdinals();

            readAll = PhdAdoClass.Read();
            while (readAll) {
                currentLabel = PhdAdoClass.GetString(LinkedScenariosConst.ParentLabelPos);
                // The raw label read here is compared with the raw label of the previous row, not
                // the trimmed one kept on the struct.
                if (currentLabel != parentLabel) {
                    fillWorkStruct();
                    workList.AddFromRead(workStruct);
                    parentLabel = currentLabel;
                }
                
                workChildStruc = fillChildWorkStructure();
                if (workChildStruc.LinkedScenarioLabel != String.Empty) {
                    workStruct.linkedScenarios.AddFromRead(workChildStruc);
                }
                
                readAll = PhdAdoClass.Read();
            }
        }

        // ************* Fill the Work Structure(s) *****************
        protected override void fillWorkStruct() {
            // Starts a new parent and leaves it in workStruct, where ReadRows keeps adding
            // children until the label changes.
            workStruct = new LinkedScenarioStruc();
            workStruct.Label = PhdAdoClass.GetString(LinkedScenariosConst.ParentLabelPos).Trim();

            workStruct.linkedScenarios = new phdBaseListCl<ChildLinkedScenariosStruc>();

            return;
        }

        /// <summary>
        /// Builds one child from the current reader row, trimming both labels; the sync flags and
        /// the id are copied as they are.
        /// </summary>
        protected ChildLinkedScenariosStruc fillChildWorkStructure() {
            var workChildStruc = new ChildLinkedScenariosStruc() {
                ScenarioLabel = PhdAdoClass.GetString(LinkedScenariosConst.ParentLabelPos).Trim(),
                LinkedScenarioLabel = PhdAdoClass.GetString(LinkedScenariosConst.LinkedLabelPos).Trim(),
                SyncGroups = PhdAdoClass.GetBoolean(LinkedScenariosConst.SyncGroupsPos),
                SyncIncrementals = PhdAdoClass.GetBoolean(LinkedScenariosConst.SyncIncrementalsPos),
                SyncRecompletions = PhdAdoClass.GetBoolean(LinkedScenariosConst.SyncRecompletionsPos),
                SyncScenarioSettings = PhdAdoClass.GetBoolean(LinkedScenariosConst.SyncScenarioSettingsPos),
                LinkedScenariosId = PhdAdoClass.GetInt32(LinkedScenariosConst.LinkedScenarioIdPos)
            };

            return workChildStruc;
        }

        /// <summary>
        /// The column positions are stored in the static LinkedScenariosConst fields, so every
        /// instance shares them and each read overwrites them.
        /// </summary>
        private void PrimeOrdinals() {
            LinkedScenariosConst.ParentLabelPos = PhdAdoClass.GetOrdinal("ParentLabel");
            LinkedScenariosConst.LinkedLabelPos = PhdAdoClass.GetOrdinal("LinkedLabel");
            LinkedScenariosConst.SyncIncrementalsPos = PhdAdoClass.GetOrdinal("SyncIncrementals");
            LinkedScenariosConst.SyncRecompletionsPos = PhdAdoClass.GetOrdinal("SyncRecompletions");
            LinkedScenariosConst.SyncGroupsPos = PhdAdoClass.GetOrdinal("SyncGroups");
            LinkedScenariosConst.SyncScenarioSettingsPos = PhdAdoClass.GetOrdinal("SyncScenarioSettings");
            LinkedScenariosConst.LinkedScenarioIdPos = PhdAdoClass.GetOrdinal("LinkedScenariosId");
        }

        /// <summary>
        /// Clears the list before reading, so a failed read leaves workList empty. Lock re-entry by
        /// the same thread is allowed, so the nested lock held by getAll and getByPk does not
        /// block.
        /// </summary>
        private void doTheRead() {
            var isOpen = false;

            lock (lockObj) {
                WorkList.Clear();
                try {
                    isOpen = OpenConn(false);
                    ReadRows();
                } catch (Exception ex) {
                    throw new Exception("Unable to read the LinkedScenarios table.", ex);
                } finally {
                    CloseConn(isOpen, false);
                }
            }
        }

        /// <summary>
        /// Sets the table name, creates the staging DataTable, and sets up the sequence generator
        /// that the instance shares.
        /// </summary>
        private void setupSqlStatements() {
            TableName = "LinkedScenarios";
            buildTableSchema();
            seqGenerator = new SequenceGenerator(-1, -1);
        }

        /// <summary>
        /// Scenarios List updated Event Handler
        /// </summary>
        internal void UpdateScenLabels(object sender, PhdDbEventArgs<ScenarioStruc> data) {
            // Compares labels without regard to case. A parent whose label equals OriginalLabel
            // gets the new Label. In each child, a match on ScenarioLabel takes the new label, and
            // LinkedScenarioLabel is then not checked for that child.
            var tempStruc = data.DbData;
            for (var idx = 0; idx < workList.Count; idx++) {
                var linkStruc = workList[idx];
                if (string.Compare(tempStruc.OriginalLabel, linkStruc.Label, true) == 0) {
                    linkStruc.Label = tempStruc.Label;
                }
                    for (int chIdx = 0; chIdx < linkStruc.linkedScenarios.Count; chIdx++) {
                        var linkChilStruc = linkStruc.linkedScenarios[chIdx];
                        if (string.Compare(linkChilStruc.ScenarioLabel, tempStruc.OriginalLabel, true) == 0) {
                            linkChilStruc.ScenarioLabel = tempStruc.label;
                        } else if (string.Compare(linkChilStruc.LinkedScenarioLabel, tempStruc.OriginalLabel, true) == 0) {
                            linkChilStruc.LinkedScenarioLabel = tempStruc.label;
                        }
                    }
            }
        }

        /// <summary>
        /// Each of the three list handlers raises the matching LinkedScenariosEvEnum event with the
        /// struct and then marks workList dirty.
        /// </summary>
        protected override void ListAddEventHandler(object sender, LinkedScenarioStruc data) {
            var eventData = new PhdDbEventArgs<LinkedScenarioStruc>(data, "LinkedScenariosList");
            evMgr.Fire<LinkedScenariosEvEnum, PhdDbEventArgs<LinkedScenarioStruc>>(LinkedScenariosEvEnum.LinkedScenariosListAdded, this, eventData);
            workList.ListDirty = true;
        }

        protected override void ListChangeEventHandler(object sender, LinkedScenarioStruc data) {
            var eventData = new PhdDbEventArgs<LinkedScenarioStruc>(data, "LinkedScenariosList");
            evMgr.Fire<LinkedScenariosEvEnum, PhdDbEventArgs<LinkedScenarioStruc>>(LinkedScenariosEvEnum.LinkedScenariosListChanged, this, eventData);
            workList.ListDirty = true;
        }

        protected override void ListDeleteEventHandler(object sender, LinkedScenarioStruc data) {
            var eventData = new PhdDbEventArgs<LinkedScenarioStruc>(data, "LinkedScenariosList");
            evMgr.Fire<LinkedScenariosEvEnum, PhdDbEventArgs<LinkedScenarioStruc>>(LinkedScenariosEvEnum.LinkedScenariosListDeleted, this, eventData);
            workList.ListDirty = true;
        }

        /// <summary>
        /// The column order here is the order that AddDataRow fills by index 0 to 7. Adding or
        /// moving a column means changing both places.
        /// </summary>
        protected void buildTableSchema() {
            childLinkedTable = new DataTable("LinkedScenarios");

            buildTableSchema("ParentLabel", "string", ref childLinkedTable);
            buildTableSchema("LinkedLabel", "string", ref childLinkedTable);
            buildTableSchema("SyncIncrementals", "bool", ref childLinkedTable);
            buildTableSchema("SyncRecompletions", "bool", ref childLinkedTable);
            buildTableSchema("SyncGroups", "bool", ref childLinkedTable);
            buildTableSchema("SyncScenarioSettings", "bool", ref childLinkedTable);
            buildTableSchema("RowAction", "int", ref childLinkedTable);
            buildTableSchema("LinkedScenarioId", "int", ref childLinkedTable);
        }

        /// <summary>
        /// Stages the non-clean children of a single parent. It creates newLinkedScenarios if it is
        /// missing, because AddDataRow needs it.
        /// </summary>
        private void FillDataTable(LinkedScenarioStruc struc) {
            PrepDataTable();

            if (newLinkedScenarios == null) {
                newLinkedScenarios = new LinkedLabelList();
            }

            for (int idx = 0; idx < struc.linkedScenarios.Count; idx++) {
                var childStruc = struc.linkedScenarios[idx];
                AddDataRow(childStruc);
            }
        }

        /// <summary>
        /// Stages the non-clean children of every parent in workList. newLinkedScenarios must
        /// already exist, because Clear is called on it without a check.
        /// </summary>
        private void FillDataTable() {
            PrepDataTable();
            newLinkedScenarios.Clear();

            for (int idx = 0; idx < workList.Count; idx++) {
                for (int chIdx = 0; chIdx < workList[idx].linkedScenarios.Count; chIdx++) {
                    var childStruc = workList[idx].linkedScenarios[chIdx];

                    AddDataRow(childStruc);
                }
            }
        }

        /// <summary>
        /// Every child of a parent in DeletedList is forced to Delete status, whatever its earlier
        /// status, so AddDataRow will not skip it. The " (Default)" suffix is removed first, so for
        /// example "Base (Default)" is sent as "Base".
        /// </summary>
        private void FillDataTableDeletedList() {
            PrepDataTable();
            for (int idx = 0; idx < workList.DeletedList.Count; idx++) {
                for (int chIdx = 0; chIdx < workList.DeletedList[idx].linkedScenarios.Count; chIdx++) {
                    var childStruc = workList.DeletedList[idx].linkedScenarios[chIdx];
                    if (childStruc.ScenarioLabel.Contains(" (Default)")) {
                        childStruc.ScenarioLabel = childStruc.ScenarioLabel.Replace(" (Default)", string.Empty);
                    }
                    if (childStruc.LinkedScenarioLabel.Contains(" (Default)")) {
                        childStruc.LinkedScenarioLabel = childStruc.LinkedScenarioLabel.Replace(" (Default)", string.Empty);
                    }
                    childStruc.Status = RecordStatus.Delete;
                    AddDataRow(childStruc);
                }
            }
        }

        /******   Clear the Data Table ***********/
        private void PrepDataTable() {
            childLinkedTable.Rows.Clear();
        }

        /// <summary>
        /// Clean children are skipped. The labels are stripped of " (Default)" on the struct
        /// itself, not only in the row. The row values follow the buildTableSchema order, with the
        /// status cast to int for RowAction. Only Insert and Change rows are recorded as new links,
        /// so Delete rows never reach ProcessNewLinks.
        /// </summary>
        private void AddDataRow(ChildLinkedScenariosStruc childStruc) {
            if (childStruc.Status == RecordStatus.Clean) {
                return;
            }
            var workRow = childLinkedTable.NewRow();

            if (childStruc.ScenarioLabel.Contains(" (Default)")) {
                childStruc.ScenarioLabel = childStruc.ScenarioLabel.Replace(" (Default)", string.Empty);
            }
            if (childStruc.LinkedScenarioLabel.Contains(" (Default)")) {
                childStruc.LinkedScenarioLabel = childStruc.LinkedScenarioLabel.Replace(" (Default)", string.Empty);
            }

            workRow[0] = childStruc.ScenarioLabel;
            workRow[1] = childStruc.LinkedScenarioLabel;
            workRow[2] = childStruc.SyncIncrementals;
            workRow[3] = childStruc.SyncRecompletions;
            workRow[4] = childStruc.SyncGroups;
            workRow[5] = childStruc.SyncScenarioSettings;
            workRow[6] = (int)childStruc.Status;
            workRow[7] = childStruc.LinkedScenariosId;

            childLinkedTable.Rows.Add(workRow);
            if (childStruc.Status == RecordStatus.Insert || childStruc.Status == RecordStatus.Change) {
                newLinkedScenarios.addScenarios(childStruc.ScenarioLabel, childStruc.LinkedScenarioLabel);
            }
        }

        /// <summary>
        /// Created in setupSqlStatements with the arguments given there.
        /// </summary>
        public SequenceGenerator seqGenerator;

        /// <summary>
        /// Guards workList and the staging table during reads and writes. Each constructor replaces
        /// this null.
        /// </summary>
        private object lockObj = null;
    }
}
