using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.PhdSql.CaseList.ReportGroups {
    /// <summary>
    /// Holds the cases of each scenario, plus two pending-change tables that are sent to the
    /// database: CasesUpdateTable holds label, case id and action, and CasesCopyTable holds label,
    /// case id and source scenario.
    /// </summary>
    public class ScenarioMembership : GroupHeadersCl {
        PhdEventMgrCl evMgr = PhdEventMgrCl.EventManager;
        public ScenarioMembership() {  // aka Case Collection
            lockObj = new object();
            SortId = 0;
            // This builds CasesDt, CasesUpdateTable and CasesCopyTable, so every later method can
            // assume they are non-null.
            MakeCaseTable();
        }
        // subset (if any) to use for computing aggregates
        public const  int AllCasesPos = 9;
        public DataTable CasesTable {
            get { return CasesDt; }
        }
        public bool AllCases { get; set; }
        public int CaseCount {
            get {
                return CasesDt.Rows.Count;
            }
        }
        private object lockObj;
        /// <summary>
        /// When the registry holds no "ScenarioRows" value, this is the row count at which SetCases
        /// switches to a temp table, e.g. 4000 pending rows or more.
        /// </summary>
        private static int maxRowsTableParameter = 4000; // default for the Registry value of the table parameter

        private bool useTempTable;     // used when the number of cases to add is greater than maxRowsTableParameter
        /// <summary>
        /// The '#' prefix makes this a session-local SQL Server temp table, so it exists only on
        /// the connection that created it.
        /// </summary>
        private const string addScenarioCases = "#addScenarioCases";    // temp table for the added cases
        private const string addChildScenarioCases = "#childTable"; // temp table for update child

        // scenario case management tables
        private DataTable CasesUpdateTable;
        public DataTable CasesCopyTable;

        // keeps track of Sort Order columns and ids for cases added by the user
        private int[] sortCols;
        private int currentScenarioId;
        private int currentProjectId;
        /// <summary>
        /// This is a per-scenario cache keyed by scenario id. LoadCase reuses an entry instead of
        /// querying again, so a scenario's rows reflect its first load until Clear empties the
        /// cache.
        /// </summary>
        private SortedList<int, DataTable> caseDataTables;       // secnario ids with cases from that scenario
        public DataTable LoadCase(int projId, int scenId) {
            int index = 0;
            currentProjectId = projId;
            if (caseDataTables == null) {
                caseDataTables = new SortedList<int, DataTable>();
            }
            // if loaded, copy to CasesDt
            index = caseDataTables.IndexOfKey(scenId);
            if (index >= 0) {
                // A cache hit makes CasesDt the cached table itself, not a copy, so rows added
                // later through CasesDt also change the cached entry.
                CasesDt = caseDataTables.Values[index];
            }
            else {
                // not loaded -- load cases from this scenario
                loadScenarioCases(scenId);
            }
            return CasesDt;
        }

        // read the database
        private void loadScenarioCases(int scenId) {
            // set up CasesDt for each
            if (caseDataTables.ContainsValue(CasesDt)) {
                CasesDt = CasesDt.Clone();
            }
            MakeCaseTable();
            // The argument passed here is the project id given to LoadCase. AddParametersCases also binds
            // inScenId_1 from currentUser.ScenarioId, and the next line sets it again to scenId.
            SetupLoadCases(currentProjectId);
            phdAdo.SetInputParameter<int>("inScenId_1", scenId);
            fillDataTable();
			updateCaseNames(scenId);
            // Names must be adjusted before the snapshot below is taken, so the cache stores the
            // adjusted names.
            currentScenarioId = scenId;
            // make a copy of current state of CasesDt and save this info
            addScenarioToTablesList(scenId);
        }

        // secnario ids with cases from that scenario
        private void addScenarioToTablesList(int scenId) {
            DataTable dt = new DataTable();
            // must use copy since the scenario name will need to be changed for each scenario sometimes
            dt = CasesDt.Copy();
            // SortedList.Add throws on a duplicate key. This is only reached when LoadCase found
            // no entry for scenId.
            caseDataTables.Add(scenId, dt);
        }

        // return true if this scenario is linked to a parent
        private bool isLinkedChild(int scenId) {
            bool childWithParent = false;
            bool conClosed = false;
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inScenId", scenId);
            phdAdo.CmdType = CommandType.StoredProcedure;
            phdAdo.CmdText = "corp.isLinkedChild";
            // The connection is opened here only if it was not already open, and only in that case
            // is it closed again. A connection the caller opened stays open, and only its reader
            // is closed.
            if (phdAdo.State != ConnectionState.Open) {
                phdAdo.openConnection();
                conClosed = true;
            }
            phdAdo.ExecuteReader();
            if (phdAdo.Read()) {
                // A scenario counts as a linked child only when the procedure's first column
                // echoes back the same scenario id.
                if (phdAdo.GetInt32(0) == scenId) {
                    childWithParent = true;
                }
            }
            if (conClosed) {
                phdAdo.closeConnection();
            }
            else {
                phdAdo.CloseReader();
            }
            return childWithParent;
        }
        // read database into caseDt
        private void fillDataTable() {
            adapter.Fill(CasesTable);
            AdjustCaseNames();
        }

        private void AdjustCaseNames() {
            IncrCaseNames.readIncrNames();
            IncrCaseNames.updateCaseNames(CasesTable, "");
        }

        // escape a text value for use in a DataTable filter expression
        private static string filterText(string text) {
            // Doubling single quotes keeps labels such as O'Neil from breaking the quoted Select
            // filters below. A null label becomes an empty string.
            return text == null ? String.Empty : text.Replace("'", "''");
        }

        public void AddCases(DataRow[] rows, int scenId, string scenLabel="") {    
            if (scenLabel == null || scenLabel == String.Empty) {
                throw new Exception("The Scenario name is required.");
            }
            DataRow row;
            int nameIx;
            int sortCnt;
            LinkedScenariosClass lsClass = LinkedScenariosClass.LinkedScenariosClassInstance;
            // store sort col indexes for added cases
            this.sortCols = new int[3] {0, 0, 0};
            // This fills sortCols with the CaseListTable indexes of up to three sort columns,
            // skipping case id columns, and returns how many were stored.
            sortCnt = countSortOrderCols(this.sortCols);
            nameIx = caseList.CaseListTable.Columns.IndexOf("Case Name");

            int addIx = caseList.CaseListTable.Columns.IndexOf("RowAction");

            for (int i = 0; i < rows.Length; i++) {
                // Each incoming row must have the case id in column 0 and the name in the "Case
                // Name" column of the case list table.
                row = PrimeNewRowStatic(rows[i], scenId, nameIx);
                PrimeNewRowVariable(row, rows[i], sortCnt);
                CasesDt.Rows.Add(row);
                // Every added case is queued as a Recordsela action under the scenario label, so
                // SetCases can send it later.
                AddToUpdateTable(rows[i], scenId, scenLabel, RecordStatus.Clean);
            }

            // add any linked scenariox to the update table
            List<int> members = lsClass.GetLinkedMemebers(scenId);
            if (members.Count > 0) {
                AddMembers(members, rows, RecordStatus.Clean);
            }
        }
        // add cases from on scenario to another
        public void AddCases(List<DataRow> rows, int scenId, int srcScenId, string scenLabel="") {    
            if (scenLabel == null || scenLabel == String.Empty) {
                throw new Exception("The Scenario name is required.");
            }
            DataRow row;
            LinkedScenariosClass lsClass = LinkedScenariosClass.LinkedScenariosClassInstance;
            // store sort col indexes for added cases
            if (this.sortCols == null) {
                this.sortCols = new int[3] { 0, 0, 0 };
            }
            for (int i = 0; i < rows.Count; i++) {
                // Cases already in CasesDt for this scenario are skipped, so copying the same case
                // twice queues it only once.
                if (!isDuplicate(rows[i], scenId, 1)) {      // 1 = index of of case id in rows[i]
                    row = CasesDt.NewRow();
                    row[0] = scenId;
                    row[1] = rows[i].Field<int>(1);     // cases id index
                    row[2] = rows[i].Field<string>(2);  // case name index
                    CasesDt.Rows.Add(row);
                    // Copied cases go to CasesCopyTable, not CasesUpdateTable, so they are saved
                    // by SetCopyCases rather than SetCases.
                    AddToUpdateTable2(rows[i], scenLabel, srcScenId);
                }
            }
            // adding any children to parent happens in the database when they are shown
        }

        // these must be updated whle the labels can be changed
        public void ScenarioRenamed(string oldLabel, string newLabel) {
            // Pending rows are keyed by label rather than scenario id, so a rename must be applied
            // here or those rows would be saved under the old name.
            foreach (DataRow row in CasesUpdateTable.Select("Label = '"+ filterText(oldLabel)+"'")) {
                row["Label"] = newLabel;
            }
            CasesUpdateTable.AcceptChanges();

            foreach (DataRow row in CasesCopyTable.Select("Label = '" + filterText(oldLabel) + "'")) {
                row["Label"] = newLabel;
            }
            CasesCopyTable.AcceptChanges();
        }
        // remove cases to be added from scenario that was just removed
        public void ScenarioRemoved(string scenarioLabel) {
            // Rows are collected by Select before any are removed, so removing them inside the
            // loop does not disturb the enumeration.
            foreach (DataRow row in CasesUpdateTable.Select("Label = '" + filterText(scenarioLabel) + "'")) {
                CasesUpdateTable.Rows.Remove(row);
            }
            CasesUpdateTable.AcceptChanges();

            foreach (DataRow row in CasesCopyTable.Select("Label = '" + filterText(scenarioLabel) + "'")) {
                CasesCopyTable.Rows.Remove(row);
            }
            CasesCopyTable.AcceptChanges();
        }

        // used for Forecast and Rollup Cases
        public void AddCases(DataRow[] rows, int scenId) {
        }

        // add the updates to the table that is sent to the database
        private void AddToUpdateTable(DataRow[] row, int scenId, string scenLabel, PRIVARA.Common.RecordStatus action) {
            for (int i = 0; i < row.Length; i++) {
                AddToUpdateTable(row[i], scenId, scenLabel, action);
            }
        }
        private void AddToUpdateTable(DataRow row, int scenId, string scenLabel, PRIVARA.Common.RecordStatus action) {
            DataRow newRow;
            DataRow[] rowUpdate;
            if (action == RecordStatus.Delete) {     // delete case from scenario
                // if this case was added (and is in the update table), remove it from the uopdate table
                rowUpdate = CasesUpdateTable.Select("Label = '" + filterText(scenLabel) + "' and CaseId = " + row.Field<int>(0).ToString());
                if (rowUpdate.Length > 0) {
                    // If a pending add is deleted, the two cancel out: the row is dropped and
                    // nothing reaches the database.
                    if ((RecordStatus)rowUpdate[0].ItemArray[2] == RecordStatus.Clean) {
                        CasesUpdateTable.Rows.Remove(rowUpdate[0]);
                        return; // nothing to delete
                    }
                    else {
                        // Any other pending action for this case is overwritten with the delete,
                        // so at most one row per label and case stays queued.
                        rowUpdate[0].SetField<int>(2, (int)action);
                        // already in update table simple update for delete
                        return;
                    }
                }
                newRow = CasesUpdateTable.NewRow();        // new action add or dlete but not in update table
                newRow[0] = scenLabel;
                newRow[1] = row.Field<int>(0);
                newRow[2] = (int)action;
                CasesUpdateTable.Rows.Add(newRow);
            }
            else {       //  add case to scenario
                 // if action found in database (one sided delete), remove from database (delete from update table)
                rowUpdate = CasesUpdateTable.Select("Label = '" + filterText(scenLabel) + "' and CaseId = " + row.Field<int>(0).ToString());
                if (rowUpdate.Length > 0 && (string)rowUpdate[0].ItemArray[0] == scenLabel) {
                    // Re-adding a case that has a pending delete just cancels the delete. If an
                    // add is already pending, nothing changes, so no duplicate row is queued.
                    if ((RecordStatus)rowUpdate[0].ItemArray[2] == RecordStatus.Delete) {
                        CasesUpdateTable.Rows.Remove(rowUpdate[0]);     // putting it back (in downloaded table)
                    }
                    return;
                }
                // new action in update table or update case in update table
                newRow = CasesUpdateTable.NewRow();        // new add or update
                newRow[0] = scenLabel;
                newRow[1] = row.Field<int>(0);
                newRow[2] = (int)action;
                CasesUpdateTable.Rows.Add(newRow);
            }
        }

        // add row to table of cases to add to another scenario
        private void AddToUpdateTable2(DataRow row, string scenLabel, int srcScenarioId) {
            DataRow newRow = CasesCopyTable.NewRow();
            newRow[0] = scenLabel;
            newRow[1] = row.Field<int>(1);
            newRow[2] = srcScenarioId;
            CasesCopyTable.Rows.Add(newRow);
        }

        // construct a row for CasesDc
        private DataRow PrimeNewRowStatic(DataRow row, int scenId, int nameIndex) {
            DataRow newRow = CasesDt.NewRow();
            newRow[0] = scenId;
            newRow[1] = row.Field<int>(0);          // case id
            newRow[2] = row.Field<string>(nameIndex); // default case name
            return newRow;
        }
        private void PrimeNewRowVariable(DataRow destRow, DataRow srcRow, int sortColCount) {
            int cnt = 0;
            for (int i = 0; i < sortColCount; i++) {
                // A case id column in the destination shifts the loop forward one column and
                // extends the count, so the case id itself is never copied as a sort value.
                if (destRow.Table.Columns[3 + i].ColumnName.ToUpper().Contains("CASEID") || destRow.Table.Columns[3 + i].ColumnName.ToUpper().Contains("CASE ID")) {
                    sortColCount++; 
                    i++;
                }
                // Columns 0 to 2 of CasesDt are scenario id, case id and name, so sort values
                // start at column 3. A match in source column 0 is treated as not found and falls
                // back to sortCols.
                int ix = srcRow.Table.Columns.IndexOf(destRow.Table.Columns[3 + i].ColumnName);  // 3 = number of sort columns in database
                if (ix > 0) {
                    destRow[3 + i] = srcRow[ix];
                } else {
                    destRow[3 + i] = srcRow[sortCols[cnt]];
                }
                cnt++;
            }
        }
        // add cases for a blind
        public bool AddCases(DataRow blindRow, int scenId, string scenLabel) {
            bool soFar = false;
            CaseListCl caseClInstance = CaseListCl.Instance;
            // Only rows from a table named "Blinds" (in any letter case) are accepted; any other
            // row returns false without changes.
            if (String.Compare(blindRow.Table.TableName, "Blinds", ignoreCase:true) != 0) {
                return soFar;
            }
            if (scenLabel == null || scenLabel == String.Empty) {
                throw new Exception("The Scenario name is required.");
            }
            DataRow[] theseRows;
            DataTable tempCases;
            long bId = blindRow.Field<long>(0);
            // A blind id of 0 means all cases in the project.
            if (bId == 0) {     // add all
                addAllCases(scenId, scenLabel);
            } else {        // imort  cases in the blind
                int cases = blindRow.Field<int>(2);
                int endCase;
                int begCase = findCaseIndex(bId);
                // This assumes a blind's cases are contiguous in CaseListTable. For example, a
                // start index of 40 and a count of 5 imports rows 40 to 44.
                endCase = cases + begCase;
                tempCases = caseClInstance.caseListTable.CaseListTable.Clone();
                for (int i = begCase; i < endCase; i++) {
                    tempCases.ImportRow(caseClInstance.caseListTable.CaseListTable.Rows[i]);
                }
                theseRows = tempCases.Select();
                AddCases(theseRows, scenId, scenLabel);
                // The rows were imported into a clone, so clearing it leaves the case list
                // untouched.
                tempCases.Rows.Clear();
            }
            return true;
        }
        // add all cases in the projecct
        private void addAllCases(int scenId, string scenLabel) {
            DataRow[] theseRows = caseList.caseListTable.CaseListTable.Select();
            AddCases(theseRows, scenId, scenLabel);
        }
        // remove cases from scenario -- tagged for delete
        public void DeleteCases(DataRow[] rows, int projId, int scenId, string scenLabel="") {
            CaseIdIndexCl caseIdIx = new CaseIdIndexCl(0, 0);
            if (scenLabel == null || scenLabel == String.Empty) {
                throw new Exception("The Scenario name is required.");
            }
            // A negative scenario id means the scenario is not yet in the database, so only its
            // pending update rows are dropped.
            if (scenId < 0) {
                removeFromUpdateTable(rows, scenId, scenLabel);
                return;
            }
            LinkedScenariosClass lsClass = LinkedScenariosClass.LinkedScenariosClassInstance;
            AddToUpdateTable(rows, scenId, scenLabel, RecordStatus.Delete);
          
            // also delete any linked scenarioy to the update table
            List<int> members = lsClass.GetLinkedMemebers(scenId);
            if (members.Count > 0) {
                AddMembers(members, rows, RecordStatus.Delete);
            }

            CasesTable.AcceptChanges();
            return;
        }
        // remove cases that are in the update table the have been dropped
        private void removeFromUpdateTable(DataRow[] rows, int scenId, string scenLabel) {
            DataRow[] updRow;
            for (int i=0; i < rows.Length; i++) {
                updRow = CasesUpdateTable.Select("Label = '" + filterText(scenLabel.Trim()) + "' and CaseId = " + rows[i].Field<int>(0).ToString());
                if (updRow.Length > 0) {
                    updRow[0].Delete();
                    CasesUpdateTable.AcceptChanges();
                }
            }
        }

        // update the database with the update table -- cases to add, delete or update
        public void SetCases(IPhdAdo ado) {
            if (CasesUpdateTable.Rows.Count > 0) {
                // This must run before the table parameter is bound: above the row limit, the rows
                // are first bulk-inserted into #addScenarioCases on the connection.
                checkMaxRows(ado);
                ado.clearParameters();
                // The value -200 is always sent as inSrcScenId for label-based adds, both here and
                // in the child update.
                ado.AddInputParameter<int>("inSrcScenId", -200);
                ado.AddTableParameterByType("@inTable", "cases.Add_CaseScenarioLabelType", CasesUpdateTable);
                ado.AddInputParameter<bool>("inUseTempTable", useTempTable);
                ado.CmdType = CommandType.StoredProcedure;
                ado.CmdText = "Cases.Add_CaseScenario";
                try {
                    ado.ExecuteNonQuery();
                    ado.CloseReader();
                    if (this.useTempTable) {
                        clearTempTable(ado, addScenarioCases);
                    }
                    // Child scenarios are updated only after the parent's procedure succeeds. Any
                    // failure is rethrown with the original exception as the inner exception, and
                    // the pending rows are kept.
                    addCasesToChildScenario(ado);
                    CasesUpdateTable.Rows.Clear();
                }
                catch (Exception exc) {
                    throw new Exception("Adding cases to the Scenario failed.", exc);
                }
            }
        }
        // use a temp table when the number of cases to update reaches the maximum rows
        private void checkMaxRows(IPhdAdo ado) {
            int maxRows = 0;
            PHDRegistryCurrentUser currReg = new PHDRegistryCurrentUser(PRIVARA.PhdSql.Tables.Base.Phd_WinEnum.PhdCurrentUser);
            maxRows = currReg.GetValue("ScenarioRows", maxRowsTableParameter);
            // The limit is read from the current user's registry on every save. The comparison is
            // >=, so a count equal to the limit already uses the temp table.
            if (CasesUpdateTable.Rows.Count >= maxRows) {
                this.useTempTable = true;
                setupTempTable(ado, addScenarioCases);
                return;
            }
            this.useTempTable = false;
        }

        // add cases to any child scenario for the scenario that was aupdated (parent scenario
        void addCasesToChildScenario(IPhdAdo ado) {
            if (this.useTempTable) {
                // On the temp table path, the child procedure reads the same rows again from
                // #childTable.
                createTempTable(ado, addChildScenarioCases);
                ado.bulkInsert(addChildScenarioCases, CasesUpdateTable, false);    // uses ado.outconn
            }
            ado.clearParameters();
            ado.AddInputParameter<int>("inSrcScenId", -200);
            ado.AddTableParameterByType("@inTable", "cases.Add_CaseScenarioLabelType", CasesUpdateTable);
            ado.AddInputParameter<bool>("inUseTempTable", useTempTable);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "Cases.Add_CaseToChildScenario";
            try {
                ado.ExecuteNonQuery();
                ado.CloseReader();
                // This is the only place the pending rows are cleared before SetCases clears them
                // again, so a retry after a child failure resends the parent rows too.
                CasesUpdateTable.Rows.Clear();
            }
            catch (Exception exc) {
                throw new Exception("Adding cases to the Scenario failed.", exc);
            }
        }

        void clearTempTable(IPhdAdo ado, string tName) {
            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            // The table name is concatenated directly into the SQL, so only the constant temp
            // table names in this class are passed in.
            ado.CmdText = "truncate table " + tName + ";";
            ado.ExecuteNonQuery();
            ado.CloseReader();
        }

        private void setupTempTable(IPhdAdo ado, string tName) {
            try {
                createTempTable(ado, tName);
            }
            catch (Exception exc) {
                throw new Exception("Creating the temporary table for adding cases failed. No Cases will be added.", exc);
            }
            ado.bulkInsert(tName, CasesUpdateTable, false);    // uses ado.outconn
        }

        private void createTempTable(IPhdAdo ado, string tName) {
            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            // The columns follow the order of CasesUpdateTable (label, caseId, rowAction). Labels
            // are nchar(60), so longer labels do not fit.
            ado.CmdText = @"create table #tableName#(label nchar(60) not null, caseId int not null, rowAction int not null primary key(label, caseId, rowAction));
        create nonclustered index Cr on #tableName# (CaseId, rowAction);
        create nonclustered index Ra on #tableName# (rowAction);".Replace("#tableName#", tName);
            ado.ExecuteNonQuery();
            ado.CloseReader();
        }


        // update the database with copied cases  -- copied from one GR Copyset to another 
        public void SetCopyCases(IPhdAdo ado) {
            if (CasesCopyTable.Rows.Count > 0) { 
                ado.clearParameters();
                ado.AddTableParameterByType("@inTable", "cases.Copy_CaseScenarioLabelType", CasesCopyTable);
                ado.CmdType = CommandType.StoredProcedure;
                ado.CmdText = "Cases.Copy_CaseScenario";
                try {
                    ado.ExecuteNonQuery();
                    ado.CloseReader();
                    CasesCopyTable.Rows.Clear();
                }
                catch (Exception exc) {
                    throw new Exception("Adding cases to the Scenario failed.", exc);
                }
            }
        }
        // add the linked scenario members to the update table
        private void AddMembers(List<int> members, DataRow[] rows, RecordStatus action) {
            CorpScenarioClass corpScen = CorpScenarioClass.CorpScenarioClassInstance;
            string memberLabel;
            int numRows = rows.Length;
            for (int i = 0; i < members.Count; i++) {
                memberLabel = corpScen.getSingleLabel(members[i]);
                for (int j = 0; j < numRows; j++) {
                    // Each case is queued under the member scenario's own label with the parent's
                    // action, so a pending row of the member is kept, cancelled or replaced as for
                    // the parent.
                    AddToUpdateTable(rows[j], members[i], memberLabel, action);
                }
            }
        }

        private void updateCaseNames(int scenId) {  // called from load case -only
            Trace.WriteLine("Begin Call Read Incr names Scenario Membership " + Thread.CurrentThread.ManagedThreadId.ToString());
            IncrCaseNames.readIncrNames(scenId);
            IncrCaseNames.updateCaseNames(CasesDt);
            Trace.WriteLine("End Call Read Incr names Scenario Membership " + Thread.CurrentThread.ManagedThreadId.ToString());
        }

		protected override void CaseSpecificSql(C_ListQueryBuilder queryBuilder) {
            queryBuilder.selectStr = new StringBuilder();
            queryBuilder.selectStr.Append(
              "select cs.CorpScenarioId, cs.CaseCaseId [CaseId], \r\n \t                                    case when(clm.lblMsg is null) then cc.label else rtrim(cc.label) + clm.lblMsg\r\n                                      end [Case Name], ss.IsIncremental ");

            if (caseList.SortOrder.sortFields.Count > 1) {
                switch (caseList.SortOrder.sortFields.Count) {      // sortfields(0) = caseId
                    case 2:
                        if (caseList.SortOrder.sortFields[1].ColumnLabel.ToLower() != "case name") {
                            queryBuilder.selectStr.Append(", ");
                        } 
                        break;
                    case 3:
                        queryBuilder.selectStr.Append(", ");
                        break;
                    default:
                        queryBuilder.selectStr.Append(", ");
                        break;
                }
            }
            queryBuilder.AddRptSelectColumns();

            queryBuilder.selectStr.Append(" from Cases.Cases cc\r\n                  inner join Cases.Scenario cs on \r\n                    cs.ProjProjectId = @inProjectId and\r\n                    cs.CorpScenarioId = @inScenId_1 and  \r\n                    cs.CaseCaseId = cc.CaseCaseId and \r\n                    cs.Deleted = 0  \r\n                  inner join cases.scenarioSettings ss on \r\n                    ss.corpScenarioId = cs.corpScenarioId and \r\n                    ss.casecaseId = cs.caseCaseId\r\n                  inner join cases.ScenarioReport sr on\r\n                    sr.ScenarioId = cs.corpScenarioId and\r\n                    sr.CaseId = cs.caseCaseId\r\n                  left outer join cases.caselevelMsgs(@inScenId_1) clm on \r\n                    clm.caseId = cc.caseCaseId ");
        }

        protected bool CreateCaseListInstance() {
            bool rebuild = false;
            // rebuild when the sort order of the user has changed
            if (currentUser.SortId != SortId) {
                SortId = currentUser.SortId;
                rebuild = true;
            }
            if (rebuild) {
                CasesDt.Rows.Clear();   // clear out rows
                DataColumn col;
                // The first three columns (scenario id, case id, name) are kept, and everything
                // after them is rebuilt for the new sort order.
                for (int i = CasesDt.Columns.Count - 1; i > 2; i--) { // remove and recreate the sort columns
                    col = CasesDt.Columns[i];
                    CasesDt.Columns.Remove(col);
                }
                // create table to fill with data
                SortId = currentUser.SortId;
                FilterId = currentUser.FilterId;
                queryBuilder.setSortFilter(caseList.SortOrder, caseList.Filter);
                queryBuilder.selectStr = new StringBuilder();
                CaseSpecificSql(queryBuilder);
                caseList.caseListTable.AddColumnsToTable(CasesDt);
                col = new DataColumn(ReportGroupUiConst.IsIncrementalColLbl, System.Type.GetType("System.Boolean"));
                col.DefaultValue = false;
                CasesDt.Columns.Add(col);
            }
            return rebuild;
        }

        // CreateCaseListInstance
        public void SetupLoadCases(int projId) {
            if (CreateCaseListInstance()) {
                adapter.SelectCommand = (SqlCommand)phdAdo.Command;
                // The select command is rebuilt only when the sort order changed. Otherwise the
                // command text from the last build is reused.
                queryBuilder.buildCaseScenSqlStatement(adapter.SelectCommand);
                phdAdo.CloseReader();
            }
            adapter.SelectCommand.CommandType = CommandType.Text;
            adapter.SelectCommand.CommandText = queryBuilder.getSelectStatement(false);
            AddParametersCases(projId);
        }
        private void AddParametersCases(int projId) {
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inProjectId", projId);
            phdAdo.AddInputParameter<int>("inScenId_1", currentUser.ScenarioId);
            if (queryBuilder.sortParamsList.Count > 0) {
                queryBuilder.addParameters((SqlCommand)phdAdo.Command, false);
            }
        }
        public void Clear() {
            if (this.CasesUpdateTable != null) {
                this.CasesUpdateTable.Rows.Clear();
            }
            if (this.caseDataTables != null) {
                this.caseDataTables.Clear();
            }
            if (this.CasesCopyTable != null) {
                this.CasesCopyTable.Clear();
            }
        }
        // return index of first Blinded case in blind (or first case greater than the blind)
        int findCaseIndex(long BlindId) {
            DataRow[] rows;
            for (long i = BlindId; i < int.MaxValue; i++) {
                // This searches upward from BlindId for the first id that has rows, and can scan
                // many ids if none exist. It returns 0 when nothing is found.
                rows = caseList.CaseListTable.Select("BlindId = " + i.ToString());
                if (rows.Length > 0) {
                    return caseList.CaseListTable.Rows.IndexOf(rows[0]);
                }
            }
            return 0;
        }

        // count of sort order colimns and set sortCols array to column indexes of these case
        int countSortOrderCols(int[] sortCols) { // used in AddCases
            int sortColCols = 0;
            if (this.sortCols == null) {
                this.sortCols = new int[3] { 0, 0, 0 };
            }
            int extraCol = 1;   // accounts for casteid cols
            for (int i = 1; i < caseList.sortOrder.sortFields.Count; i++) {      // 1 = case id
                // Column ids 7 and 6 are the case id and study case id. They have no table column
                // lookup, so they shift the slot index instead of using a slot.
                if (caseList.sortOrder.sortFields[i].C_ListColumnsId == 7 || caseList.SortOrder.sortFields[i].C_ListColumnsId == 6) {   // case id, study case id
                    extraCol++; // skip caseid's -- they have no lookup (table location) and must be index 
                    continue;
                }
                sortCols[i - extraCol] = caseList.CaseListTable.Columns.IndexOf(caseList.sortOrder.sortFields[i].ColumnLabel);
                sortColCols++;
                // max of 3
                if (i - extraCol >= 2) {
                    break;
                }
            }
            return sortColCols;
        }

        // return true if a case is already in the scenario
        bool isDuplicate(DataRow dr, int scenId, int caseIdPos) {
            bool isDup = false;
            // construct an expression to find the case
            string findExpression = 
                "CorpScenarioId = " + scenId.ToString()
                + " and " 
                + ReportGroupUiConst.CaseIdColLbl
                + " = "
                + dr.Field<int>(caseIdPos).ToString();
            if (CasesTable.Select(findExpression).Length > 0) {
                isDup = true;
            }
            return isDup;
        }

        protected override void MakeTables() {
            MakeCaseTable();
        }

        // CasesDt, update table and copy table
        private void MakeCaseTable() {
            DataColumn col;
            if (CasesDt == null) {
                CasesDt = new DataTable("ScenarioCases");
                col = new DataColumn("CorpScenarioId", System.Type.GetType("System.Int32"));
                CasesDt.Columns.Add(col);
                col = new DataColumn(ReportGroupUiConst.CaseIdColLbl, System.Type.GetType("System.Int32"));
                col.DefaultValue = 0;
                CasesDt.Columns.Add(col);
                col = new DataColumn(ReportGroupUiConst.CaseNameColLbl, System.Type.GetType("System.String"));
                col.DefaultValue = string.Empty; ;
                CasesDt.Columns.Add(col);
            }
            else {
                CasesDt.Rows.Clear();
            }
            if (CasesUpdateTable == null) {
                CasesUpdateTable = new DataTable("AddCases");
                col = new DataColumn("Label", System.Type.GetType("System.String"));
                CasesUpdateTable.Columns.Add(col);
                col = new DataColumn("CaseId", System.Type.GetType("System.Int32"));
                CasesUpdateTable.Columns.Add(col);
                col = new DataColumn("RowAction", System.Type.GetType("System.Int32"));
                CasesUpdateTable.Columns.Add(col);
            }
            if (CasesCopyTable == null) {
                CasesCopyTable = new DataTable("CopyCases");
                col = new DataColumn("Label", System.Type.GetType("System.String"));
                CasesCopyTable.Columns.Add(col);
                col = new DataColumn("CaseId", System.Type.GetType("System.Int32"));
                CasesCopyTable.Columns.Add(col);
                col = new DataColumn("SrcScenarioId", System.Type.GetType("System.Int32"));
                CasesCopyTable.Columns.Add(col);
            }
        }
    }
}
