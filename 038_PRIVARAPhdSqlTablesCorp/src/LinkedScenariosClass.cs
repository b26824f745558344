/*
 * Loads and saves corp.LinkedScenarios rows, each of which links a parent scenario label to one
 * linked label with four sync flags. Reads run a select through the shared PhdAdoClass and regroup
 * the ordered rows inside workList, giving one LinkedScenarioStruc per parent that holds its
 * children. Writes copy non-clean children into childLinkedTable and send that table as a
 * table-valued parameter to one MERGE, which deletes, updates or inserts each row according to its
 * RowAction. Inserted links are collected in newLinkedScenarios and passed on after a full save.
 * Reads and saves serialize on lockObj, and two helpers call stored procedures for a scenario's
 * parent id and member ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables.Corp
{
    public class LinkedScenariosClass : phdSqlBaseTable<LinkedScenarioStruc>
    {
        /// <summary>
        /// Shared instance built through the default base constructor.
        /// LinkedScenariosClassNewInstance instead returns a separate object bound to a named
        /// data-access label, with its own lock and its own data table.
        /// </summary>
        private static readonly LinkedScenariosClass instance = new LinkedScenariosClass();
        public static LinkedScenariosClass LinkedScenariosClassInstance
        {
            get { return instance; }
        }
        
        //===========================0_0===================0_0=========================
        public static LinkedScenariosClass LinkedScenariosClassNewInstance(string dalLabel)
        {
            return new LinkedScenariosClass(dalLabel);
        }


        /// <summary>
        /// Rows are matched on LinkedScenariosId. A Delete row that matches is removed, and a
        /// Change row that matches has both labels and all four flags rewritten. An Insert row is
        /// added only when no existing id matches. A Delete or Change row with no match, or an
        /// Insert row that does match, has no effect. SetRow binds the three action values from
        /// RecordStatus.
        /// </summary>
        private string mergeStatement = @"merge corp.LinkedScenarios as target 
        using @inTable as source
        on target.LinkedScenariosId = source.LinkedScenariosId
        when matched and (source.RowAction = @DeleteAction) then 
          delete
        when matched and (source.RowAction = @ChangeAction) then 
          update set 
            target.ParentLabel = source.ParentLabel,
            target.LinkedLabel = source.LinkedLabel,
            target.SyncIncrementals = source.SyncIncrementals,
            target.SyncRecompletions = source.SyncRecompletions,
            target.SyncGroups = source.SyncGroups,
            target.SyncScenarioSettings = source.SyncScenarioSettings
        when not matched and (source.RowAction = @InsertAction) then
          insert(ParentLabel, LinkedLabel, SyncIncrementals, SyncRecompletions, SyncGroups, SyncScenarioSettings)
          values(source.ParentLabel, source.LinkedLabel, source.SyncIncrementals, source.SyncRecompletions, source.SyncGroups, source.SyncScenarioSettings); ";

        /// <summary>
        /// PrimeOrdinals looks columns up by name, so their order here does not matter. PrepRead
        /// appends either an ordering or a parent filter after the trailing space.
        /// </summary>
        private string SelectStatement = @"select ls.ParentLabel, ls.LinkedLabel,
               ls.SyncIncrementals, ls.SyncRecompletions,
               ls.SyncGroups, ls.SyncScenarioSettings,
               ls.LinkedScenariosId
        from corp.LinkedScenarios ls ";

        /// <summary>
        /// Holds the parent and linked label pairs of children saved with Insert status. It is
        /// created lazily, and a full save clears it before its child pass.
        /// </summary>
        private LinkedLabelList newLinkedScenarios = null;
        /// <summary>
        /// Reusable buffer whose columns, set in buildTableSchema, are filled by position in
        /// AddDataRow. SetRow empties it after each send.
        /// </summary>
        private DataTable childLinkedTable;
        /// <summary>
        /// Per-instance monitor. doTheRead takes it again while getAll or getByPk already hold it,
        /// which C# locks allow on the same thread.
        /// </summary>
        private object lockObj;

        
        // gets the parent for the passed scenario
        public int GetLinkedParent(int scenId)
        {
            int ret = 0;

            // Drops the parameters of any earlier command on the shared PhdAdoClass before this
            // call's return value and input are added.
            PhdAdoClass.clearParameters();

            PhdAdoClass.AddReturnValue<int>("ret", 0);
            PhdAdoClass.AddInputParameter<int>("inScenId", scenId);
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "corp.getLinkedScenarioParentId";

            // The connection is opened only when it is not already open, so a caller that already
            // holds an open connection still has it open afterwards.
            bool didOpen = false;
            try
            {
                if (PhdAdoClass.State != ConnectionState.Open)
                {
                    PhdAdoClass.openConnection();
                    didOpen = true;
                }
                ret = PhdAdoClass.callScalar<int>("corp.getLinkedScenarioParentId");
            }
            catch (Exception exc)
            {
                // Any failure, including one while opening, is wrapped with the original kept as
                // the inner exception.
                throw new Exception("Unable to Read the Parent Linked Scenario.", exc);
            }
            finally
            {
                // The connection is closed only if it was opened here.
                if (didOpen && PhdAdoClass.State != ConnectionState.Closed)
                    PhdAdoClass.closeConnection();
            }

            return ret;
        }

        /// <summary>
        /// Runs corp.LinkedScenarioMembers for scenId and collects the first column of each
        /// returned row.
        /// </summary>
        public List<int> GetLinkedMemebers(int scenId)
        {
            List<int> labels = new List<int>();

            PhdAdoClass.clearParameters();

            PhdAdoClass.AddInputParameter<int>("inScenId", scenId);
            PhdAdoClass.CmdType = CommandType.StoredProcedure;
            PhdAdoClass.CmdText = "corp.LinkedScenarioMembers";

            bool didOpen = false;
            int curId = 0;
            try
            {

                if (PhdAdoClass.State != ConnectionState.Open)
                {
                    PhdAdoClass.openConnection();
                    didOpen = true;
                }

                PhdAdoClass.ExecuteReader();

                while (PhdAdoClass.Read())
                {
                    curId = PhdAdoClass.GetInt32(0);
                    // Only positive ids are kept. For example, rows 5, 0 and 7 yield [5, 7].
                    if (curId > 0)
                        labels.Add(curId);
                }
            }
            catch (Exception exc)
            {
                throw new Exception("Unable to load Linked Scenario Membership.", exc);
            }
            finally
            {
                if (didOpen && PhdAdoClass.State != ConnectionState.Closed)
                    PhdAdoClass.closeConnection();
            }

            return labels;
        }

        /// <summary>
        /// Rebuilds workList from every row, ordered by parent and then by linked label, and
        /// returns it.
        /// </summary>
        public override phdBaseListCl<LinkedScenarioStruc> getAll()
        {
            lock (lockObj)
            {
                PrepRead();
                doTheRead();
            }
            return workList;
        }

        /// <summary>
        /// Only struc.Label is used. The list afterwards holds just the rows whose ParentLabel
        /// matched it, and is empty when none do.
        /// </summary>
        public override phdBaseListCl<LinkedScenarioStruc> getByPk(LinkedScenarioStruc struc)
        {
            lock (lockObj)
            {
                PrepRead(struc.Label);
                doTheRead();
            }
            return workList;
        }

        /// <summary>
        /// Full save, where the order matters. Parents marked Delete are first removed by label.
        /// Children of the deleted list are then merged as Delete rows. Every remaining non-clean
        /// child is merged next, one at a time, and new links are processed last. On any error
        /// TransactionError is set, and the exception is rethrown as a new one that carries only
        /// the message.
        /// </summary>
        public override void setAll()
        {
            LinkedScenarioStruc lsStruc = new LinkedScenarioStruc();
            ChildLinkedScenariosStruc chStruc = null;
            bool DidOpen = false;
            lock (lockObj)
            {
                try
                {
                    DidOpen = base.OpenConn(false);

                    DeleteParentRows();

                    // The deleted children are sent before newLinkedScenarios is created or reset.
                    // Their status is Delete, so AddDataRow adds nothing to that list here.
                    FillDataTableDeletedList();

                    SetRow();

                    if (newLinkedScenarios == null)
                        newLinkedScenarios = new LinkedLabelList();
                    else
                        newLinkedScenarios.Clear();

                    // Each child is merged on its own. AddDataRow skips Clean children, which
                    // leaves the table empty so SetRow sends nothing. For a parent with one Clean,
                    // one Change and one Insert child, two MERGE calls run and one pair is
                    // recorded for ProcessNewLinks.
                    for (int i = 0; i < workList.Count; i++)
                    {
                        for (int j = 0; j < workList[i].linkedScenarios.Count; j++)
                        {
                            chStruc = workList[i].linkedScenarios[j];
                            AddDataRow(chStruc);
                            SetRow();
                        }
                    }

                    // clear the deleted list since everything gets flushed to disk.
                    workList.DeletedList.Clear();

                    // ProcessNewLinks receives the shared PhdAdoClass before the finally block
                    // closes any connection this method opened.
                    if (newLinkedScenarios.Count > 0)
                        newLinkedScenarios.ProcessNewLinks(PhdAdoClass);
                }
                catch (Exception exc)
                {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(exc.Message);
                }
                finally
                {
                    CloseConn(DidOpen, false);
                }
            }
        }

        /// <summary>
        /// Walks workList from the end so that RemoveAt does not shift items not yet visited. Each
        /// parent with Delete status has all its rows removed by ParentLabel in one statement and
        /// is then dropped from workList, so the later child pass never sees it.
        /// </summary>
        private void DeleteParentRows()
        {
            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = CommandType.Text;
            PhdAdoClass.CmdText = "delete from corp.LinkedScenarios where ParentLabel = @inLabel; ";

            for (int i = workList.Count - 1; i >= 0; i--)
            {
                if (workList[i].Status == RecordStatus.Delete)
                {
                    PhdAdoClass.clearParameters();
                    PhdAdoClass.AddInputParameter<string>("inLabel", workList[i].Label);
                    PhdAdoClass.ExecuteNonQuery();
                    workList.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// Saves only the non-clean children of struc, using one MERGE, and leaves workList and its
        /// deleted list untouched. struc is returned as it was passed.
        /// </summary>
        public override LinkedScenarioStruc setById(LinkedScenarioStruc struc)
        {
            bool DidOpen = false;
            lock (lockObj)
            {
                try
                {
                    // The rows are built inside the try block, so a failure while building them
                    // also sets TransactionError.
                    FillDataTable(struc);
                    DidOpen = base.OpenConn(false);
                    SetRow();
                }
                catch (Exception exc)
                {
                    PhdAdoClass.TransactionError = true;
                    throw new Exception(exc.Message);
                }
                finally
                {
                    CloseConn(DidOpen, false);
                }
            }
            return struc;
        }

        /// <summary>
        /// Does nothing when no rows are buffered. Otherwise it binds the three RecordStatus values
        /// that the merge compares with RowAction, sends childLinkedTable as the
        /// Corp.LinkedScenarioType parameter, and clears the rows so a later call does not resend
        /// them.
        /// </summary>
        private void SetRow()
        {

            if (childLinkedTable.Rows.Count > 0)
            {
                PhdAdoClass.clearParameters();

                PhdAdoClass.AddInputParameter<int>("DeleteAction", (int)RecordStatus.Delete);
                PhdAdoClass.AddInputParameter<int>("ChangeAction", (int)RecordStatus.Change);
                PhdAdoClass.AddInputParameter<int>("InsertAction", (int)RecordStatus.Insert);

                PhdAdoClass.IUD_TableText(mergeStatement, "Corp.LinkedScenarioType", childLinkedTable);

                childLinkedTable.Rows.Clear();
            }
        }



        /// <summary>
        /// The ordering by ParentLabel is what lets ReadRows gather each run of equal labels under
        /// one parent.
        /// </summary>
        private void PrepRead()
        {
            PhdAdoClass.clearParameters();
            PhdAdoClass.CmdType = System.Data.CommandType.Text;
            PhdAdoClass.CmdText = SelectStatement
                + " order by ls.ParentLabel, ls.LinkedLabel;";
        }



        /// <summary>
        /// Reads one parent's rows. Unlike the full read, no ordering is appended.
        /// </summary>
        private void PrepRead(string lbl)
        {
            PhdAdoClass.clearParameters();
            PhdAdoClass.AddInputParameter<string>("inLabel", lbl);
            PhdAdoClass.CmdType = CommandType.Text;
            PhdAdoClass.CmdText = SelectStatement
                + " where ls.ParentLabel = @inLabel; ";
        }
        /// <summary>
        /// Expects the command to have been set by PrepRead. A new parent is started whenever
        /// ParentLabel differs from the previous row's value, so rows must arrive grouped by
        /// parent. For rows (A,B), (A,C), (D,E) this builds parent A with children B and C, then
        /// parent D with child E.
        /// </summary>
        private void ReadRows()
        {
            ChildLinkedScenariosStruc readChildStruc;
            bool hasRows;
            string parentScenLabel;

            string oldParentLabel = "";

            PhdAdoClass.ExecuteReader();
            PrimeOrdinals();

            hasRows = PhdAdoClass.Read();
            while (hasRows)
            {
                parentScenLabel = PhdAdoClass.GetString(LinkedScenariosConst.ParentLabelPos);
                // This comparison uses the untrimmed label and is case-sensitive, while the Label
                // stored on the parent is trimmed.
                if (parentScenLabel != oldParentLabel)
                {
                    fillWorkStruct();
                    workList.AddFromRead(workStruct);
                    oldParentLabel = parentScenLabel;
                }
                readChildStruc = fillChildWorkStructure();
                // A row whose linked label trims to empty still creates its parent but adds no
                // child to it.
                if (readChildStruc.LinkedScenarioLabel != string.Empty)
                    workStruct.linkedScenarios.AddFromRead(readChildStruc);

                hasRows = PhdAdoClass.Read();
            }
        }

        /// <summary>
        /// Starts a parent from the current reader row with an empty child list. ReadRows adds that
        /// row's child separately.
        /// </summary>
        protected override void fillWorkStruct()
        {
            workStruct = new LinkedScenarioStruc();
            workStruct.Label = PhdAdoClass.GetString(LinkedScenariosConst.ParentLabelPos).Trim();
            workStruct.linkedScenarios = new phdBaseListCl<ChildLinkedScenariosStruc>();
        }

        /// <summary>
        /// Builds one child from the current row, using the positions cached by PrimeOrdinals. Both
        /// labels are trimmed.
        /// </summary>
        protected ChildLinkedScenariosStruc fillChildWorkStructure()
        {
            ChildLinkedScenariosStruc tmpStruc = new ChildLinkedScenariosStruc()
            {
                ScenarioLabel = PhdAdoClass.GetString(LinkedScenariosConst.ParentLabelPos).Trim(),
                LinkedScenarioLabel = PhdAdoClass.GetString(LinkedScenariosConst.LinkedLabelPos).Trim(),
                SyncGroups = PhdAdoClass.GetBoolean(LinkedScenariosConst.SyncGroupsPos),
                SyncIncrementals = PhdAdoClass.GetBoolean(LinkedScenariosConst.SyncIncrementalsPos),
                SyncRecompletions = PhdAdoClass.GetBoolean(LinkedScenariosConst.SyncRecompletionsPos),
                SyncScenarioSettings = PhdAdoClass.GetBoolean(LinkedScenariosConst.SyncScenarioSettingsPos),
                LinkedScenariosId = PhdAdoClass.GetInt32(LinkedScenariosConst.LinkedScenarioIdPos)
            };

            return tmpStruc;
        }

        /// <summary>
        /// Must run after ExecuteReader and before any column is read. The positions are stored on
        /// LinkedScenariosConst rather than on this instance.
        /// </summary>
        private void PrimeOrdinals()
        {
            LinkedScenariosConst.ParentLabelPos = PhdAdoClass.GetOrdinal("ParentLabel");
            LinkedScenariosConst.LinkedLabelPos = PhdAdoClass.GetOrdinal("LinkedLabel");
            LinkedScenariosConst.SyncIncrementalsPos = PhdAdoClass.GetOrdinal("SyncIncrementals");
            LinkedScenariosConst.SyncRecompletionsPos = PhdAdoClass.GetOrdinal("SyncRecompletions");
            LinkedScenariosConst.SyncGroupsPos = PhdAdoClass.GetOrdinal("SyncGroups");
            LinkedScenariosConst.SyncScenarioSettingsPos = PhdAdoClass.GetOrdinal("SyncScenarioSettings");
            LinkedScenariosConst.LinkedScenarioIdPos = PhdAdoClass.GetOrdinal("LinkedScenariosId");
        }


        /// <summary>
        /// Clears WorkList and then fills it from the command that the caller prepared. Errors are
        /// wrapped with the original kept as the inner exception, and the flag returned by OpenConn
        /// is passed to CloseConn.
        /// </summary>
        private void doTheRead()
        {
            bool DidOpen = false;

            lock (lockObj)
            {
                WorkList.Clear();

                try
                {
                    DidOpen = OpenConn(false);
                    ReadRows();
                }
                catch (Exception exc)
                {
                    throw new Exception("Unable to read the LinkedScenarios table.", exc);
                }
                finally
                {
                    CloseConn(DidOpen, false);
                }
            }
            return;
        }

        public SequenceGenerator seqGenerator;

        #region constructors
        /// <summary>
        /// Each constructor runs setupSqlStatements, which builds childLinkedTable, and creates
        /// lockObj before the object is returned.
        /// </summary>
        internal LinkedScenariosClass()
            : base()
        {
            setupSqlStatements();
            lockObj = new object();
        }



        /// <summary>
        /// Uses the default base setup, then replaces PhdAdoClass with the supplied data-access
        /// object.
        /// </summary>
        internal LinkedScenariosClass(IPhdAdo ado)
            : base()
        {
            setupSqlStatements();
            lockObj = new object();
            PhdAdoClass = ado;
        }

        /// <summary>
        /// Passes dalLabel to the base. LinkedScenariosClassNewInstance uses this constructor.
        /// </summary>
        internal LinkedScenariosClass(string dalLabel)
            : base(dalLabel)
        {
            setupSqlStatements();
            lockObj = new object();
        }
        #endregion

        private void setupSqlStatements()
        {
            TableName = "LinkedScenarios";

            buildTableSchema();

            seqGenerator = new SequenceGenerator(-1, -1);

        }

        /// <summary>
        /// Handles a scenario rename in memory only. Each parent whose label equals OriginalLabel
        /// takes modStruc.Label, while children take modStruc.label. Nothing is written to the
        /// database here.
        /// </summary>
        internal void UpdateScenLabels(object sender, PhdDbEventArgs<ScenarioStruc> data)
        {
            ScenarioStruc modStruc = data.DbData;
            for (int i = 0; i < workList.Count; i++)
            {
                LinkedScenarioStruc lsStruc = workList[i];
                // Match is case-insensitive; the parent label and any matching child labels are
                // renamed from OriginalLabel.
                if (String.Compare(modStruc.OriginalLabel, lsStruc.Label, true) == 0)
                {
                    lsStruc.Label = modStruc.Label;
                }
                    // Runs for every parent, whether or not that parent was renamed above.
                    for (int j = 0; j < lsStruc.linkedScenarios.Count; j++)
                    {
                        ChildLinkedScenariosStruc child = lsStruc.linkedScenarios[j];
                        // If the original label matches the child's own label, its linked label is
                        // not checked in the same pass.
                        if (String.Compare(child.ScenarioLabel, modStruc.OriginalLabel, true) == 0)
                            child.ScenarioLabel = modStruc.label;
                        else if (String.Compare(child.LinkedScenarioLabel, modStruc.OriginalLabel, true) == 0)
                            child.LinkedScenarioLabel = modStruc.label;
                    }
            }
        }

        /// <summary>
        /// Each of the three list handlers fires its matching LinkedScenariosEvEnum event with the
        /// struct and the list name, then marks workList dirty.
        /// </summary>
        protected override void ListAddEventHandler(object sender, LinkedScenarioStruc data)
        {
            PhdDbEventArgs<LinkedScenarioStruc> ev = new PhdDbEventArgs<LinkedScenarioStruc>(data,
                "LinkedScenariosList");
            evMgr.Fire<LinkedScenariosEvEnum, PhdDbEventArgs<LinkedScenarioStruc>>(LinkedScenariosEvEnum.LinkedScenariosListAdded, this, ev);
            workList.ListDirty = true;

        }

        protected override void ListChangeEventHandler(object sender, LinkedScenarioStruc data)
        {
            PhdDbEventArgs<LinkedScenarioStruc> ev = new PhdDbEventArgs<LinkedScenarioStruc>(data,
                "LinkedScenariosList");
            evMgr.Fire<LinkedScenariosEvEnum, PhdDbEventArgs<LinkedScenarioStruc>>(LinkedScenariosEvEnum.LinkedScenariosListChanged, this, ev);
            workList.ListDirty = true;
        }

        protected override void ListDeleteEventHandler(object sender, LinkedScenarioStruc data)
        {
            PhdDbEventArgs<LinkedScenarioStruc> ev = new PhdDbEventArgs<LinkedScenarioStruc>(data,
                "LinkedScenariosList");
            evMgr.Fire<LinkedScenariosEvEnum, PhdDbEventArgs<LinkedScenarioStruc>>(LinkedScenariosEvEnum.LinkedScenariosListDeleted, this, ev);
            workList.ListDirty = true;
        }

        /// <summary>
        /// The column order must match the positional writes in AddDataRow, from 0 for ParentLabel
        /// through 7 for the id.
        /// </summary>
        protected void buildTableSchema()
        {
            childLinkedTable = new DataTable("LinkedScenarios");
            base.buildTableSchema("ParentLabel", "string", ref childLinkedTable);
            base.buildTableSchema("LinkedLabel", "string", ref childLinkedTable);
            base.buildTableSchema("SyncIncrementals", "bool", ref childLinkedTable);
            base.buildTableSchema("SyncRecompletions", "bool", ref childLinkedTable);
            base.buildTableSchema("SyncGroups", "bool", ref childLinkedTable);
            base.buildTableSchema("SyncScenarioSettings", "bool", ref childLinkedTable);
            base.buildTableSchema("RowAction", "int", ref childLinkedTable);
            base.buildTableSchema("LinkedScenarioId", "int", ref childLinkedTable);
        }


        /// <summary>
        /// Buffers only the children of struc. newLinkedScenarios is created if it is missing but
        /// is not cleared, so pairs from earlier calls remain in it.
        /// </summary>
        private void FillDataTable(LinkedScenarioStruc struc)
        {
            // clear the datatable of existing rows
            PrepDataTable();

            if (newLinkedScenarios == null)
                newLinkedScenarios = new LinkedLabelList();

            // iterate the child list
            for (int i = 0; i < struc.linkedScenarios.Count; i++)
            {
                ChildLinkedScenariosStruc childStruc = struc.linkedScenarios[i];
                AddDataRow(childStruc);
            }
        }

        /// <summary>
        /// Clears the pending new links and then buffers every non-clean child of workList in one
        /// table. newLinkedScenarios must already exist, or Clear throws.
        /// </summary>
        private void FillDataTable()
        {
            // clear the datatable of existing rows
            PrepDataTable();

            newLinkedScenarios.Clear();

            for (int i = 0; i < workList.Count; i++)
            {
                // iterate the child list
                for (int j = 0; j < workList[i].linkedScenarios.Count; j++)
                {
                    ChildLinkedScenariosStruc childStruc = workList[i].linkedScenarios[j];
                    AddDataRow(childStruc);
                }
            }
        }

        /// <summary>
        /// Gives every child of each deleted parent Delete status, whatever its earlier status was,
        /// so that the merge removes it by id.
        /// </summary>
        private void FillDataTableDeletedList()
        {
            // clear the datatable of existing rows
            PrepDataTable();

            // iterate the workList and add rows that have been deleted.
            for (int i = 0; i < workList.DeletedList.Count; i++)
            {
                // iterate the child list
                for (int j = 0; j < workList.DeletedList[i].linkedScenarios.Count; j++)
                {
                    ChildLinkedScenariosStruc childStruc = workList.DeletedList[i].linkedScenarios[j];
                    childStruc.Status = RecordStatus.Delete;
                    AddDataRow(childStruc);
                }
            }
        }
        private void PrepDataTable()
        {
            childLinkedTable.Rows.Clear();
        }

        /// <summary>
        /// Clean children are skipped, so the table holds only pending changes. RowAction carries
        /// the status as an int for the merge. Insert children are also recorded in
        /// newLinkedScenarios as a (ScenarioLabel, LinkedScenarioLabel) pair, which requires that
        /// list to exist.
        /// </summary>
        private void AddDataRow(ChildLinkedScenariosStruc childStruc)
        {
            if (childStruc.Status == RecordStatus.Clean)
                return;

            DataRow dRow = childLinkedTable.NewRow();

            dRow[0] = childStruc.ScenarioLabel;
            dRow[1] = childStruc.LinkedScenarioLabel;
            dRow[2] = childStruc.SyncIncrementals;
            dRow[3] = childStruc.SyncRecompletions;
            dRow[4] = childStruc.SyncGroups;
            dRow[5] = childStruc.SyncScenarioSettings;
            dRow[6] = (int)childStruc.Status;
            dRow[7] = childStruc.LinkedScenariosId;

            childLinkedTable.Rows.Add(dRow);

            if (childStruc.Status == RecordStatus.Insert)
                newLinkedScenarios.addScenarios(childStruc.ScenarioLabel, childStruc.LinkedScenarioLabel);
        }
    }
}
