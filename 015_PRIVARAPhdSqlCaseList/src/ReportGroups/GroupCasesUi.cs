/*
 * Maintains the list of child cases under one parent case of a report group. The data sits in a
 * working table whose name comes from a GUID shared by every instance. SetUpTempTable creates or
 * empties that table and fills it for a base case; LoadCases then finds the parent's hierarchyid
 * node at level 2 and fills CasesDt with the cases one level below it. Each add or delete stages
 * rows in AddCasesTable, copies them into the session temp table #inTable inside one transaction,
 * runs Groups.Upsert_ChildCases_temp, gathers duplicate economic cases into dupUnitCases and
 * reloads CasesDt. Add and delete calls send nothing to the database while the working scenario
 * differs from the user's scenario.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Documents;

using PRIVARA.Common;
using PRIVARA.PhdSql.CaseList.Report_Groups;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.CaseList.ReportGroups {
	/// <summary>
	/// Everything runs through the inherited phdAdo helper, which carries one command at a time, so
	/// each step clears parameters and sets its own command type and text before it runs.
	/// </summary>
	public class GroupCasesUi : GroupHeadersCl {
		#region Public
		/// <summary>
		/// Refilled by readDuplicateGrps after each write with the case id and trimmed name of
		/// every row the procedure put in #duplicateEconGrp; it is cleared first, not appended
		/// across writes.
		/// </summary>
		public List<duplicateUnitCases> dupUnitCases;
		#endregion
		#region Private
		private object lockObj;
		const int NumberGroupSelects = 1;
		/// <summary>
		/// Scenario whose cases are read: the linked scenario id from CheckForLinked, or the user's
		/// own scenario when none is returned. It holds 0 until CheckForLinked first runs.
		/// </summary>
		int workingScenarioId;
		/// <summary>
		/// Text form of the parent case's hierarchyid node from GetParentHid; empty when the parent
		/// has no level-2 row, and then LoadCases leaves CasesDt empty.
		/// </summary>
		string parentHid;
		/// <summary>
		/// Prefix of the working table; the full name appends tableGuid with hyphens turned into
		/// underscores, since hyphens are not allowed in an unbracketed SQL identifier.
		/// </summary>
		const string tempTableName = "working.groupList_";
		/// <summary>
		/// Staging rows for one write, in the same column order as #inTable: project, scenario,
		/// parent case, case, row action, original row action, economic flag. AddCaseToUpdate fills
		/// it by position.
		/// </summary>
		private DataTable AddCasesTable;
		private string groupTableName;
		private int currentCaseId;
		#endregion

		/// <summary>
		/// True whenever workingScenarioId differs from the user's scenario. Since
		/// workingScenarioId is 0 until LoadCases or SetUpTempTable runs CheckForLinked, this reads
		/// true before then for any nonzero user scenario, and every add and delete method returns
		/// without writing.
		/// </summary>
		public bool IsLinked {
			get {
				if (workingScenarioId == currentUser.ScenarioId)
					return false;
				else
					return true;
			}
		}
		/// <summary>
		/// Returns the CasesDt instance itself, so each later LoadCases clears and refills the
		/// table the caller holds.
		/// </summary>
		public DataTable GroupCases {
			get {
				return CasesDt;
			}
		}
		/// <summary>
		/// Sort passed to CasesDt.Select in fillUpdateTable, where only the number of matches is
		/// used.
		/// </summary>
		private string orderbyCaseLookup = "CorpScenarioId asc, ChildCaseId asc";
		/*********************************************************
	   * Constructors Section
	  *********************************************************/
		public GroupCasesUi() :
		  base(true){

			FillGroupSelects(NumberGroupSelects);
			lockObj = new object();
			MakeTables();
			// Hands the shared static tableGuid to TableIdCl; it is Guid.Empty until createTable
			// first runs in the process, or again after RemoveTable.
			TableIdCl.GroupGuid = tableGuid;
		}
		protected override void MakeTables() {
			MakeHeaderTable();
			MakeCaseTable();
			// Runs last so both tables exist when the data set is built.
			BuildDataSet();
		}
		private void MakeHeaderTable() {
			// One-row header: GroupId holds the user's scenario id, the label is "Cases" and the
			// count starts at 0.
			BlindDt = new DataTable("GroupHeader");
			var colBlindId = new DataColumn("GroupId", Type.GetType("System.Int32"));
			BlindDt.Columns.Add(colBlindId);
			colBlindId = new DataColumn("Main Group", Type.GetType("System.String"));
			BlindDt.Columns.Add(colBlindId);
			colBlindId = new DataColumn("Case Count", Type.GetType("System.Int32"));
			BlindDt.Columns.Add(colBlindId);
			DataRow blindLabelsRow = BlindDt.NewRow();
			blindLabelsRow[0] = currentUser.ScenarioId;
			blindLabelsRow[1] = "Cases";
			blindLabelsRow[2] = 0;
			BlindDt.Rows.Add(blindLabelsRow);
		}
		private void MakeCaseTable() {
			DataColumn col;
			var keys = new DataColumn[2];

			// The first call builds the five base columns; later calls keep them and let
			// RemoveColumns strip the report columns that an earlier fill added after them.
			if (CasesDt == null) {
				CasesDt = new DataTable(ReportGroupUiConst.RptCasesTableName);
				col = new DataColumn("CorpScenarioId", Type.GetType("System.Int32"));
				CasesDt.Columns.Add(col);
				col = new DataColumn("ParentCaseId", Type.GetType("System.Int32"));
				col.DefaultValue = 0;
				CasesDt.Columns.Add(col);
				col = new DataColumn("ChildCaseId", Type.GetType("System.Int32"));
				col.DefaultValue = 0;
				CasesDt.Columns.Add(col);
				col = new DataColumn("Case Name", Type.GetType("System.String"));
				col.DefaultValue = string.Empty;
				CasesDt.Columns.Add(col);
				col = new DataColumn("IsIncremental", Type.GetType("System.Boolean"));
				col.DefaultValue = false;
				CasesDt.Columns.Add(col);
			} else {
				RemoveColumns();
			}
			// Built once; AddCaseToUpdate writes these columns by index, and their order matches
			// #inTable for the bulk copy.
			if (AddCasesTable == null) {
				AddCasesTable = new DataTable("AddCases");
				col = new DataColumn("ProjectId", Type.GetType("System.Int32"));
				col.DefaultValue = 1;
				AddCasesTable.Columns.Add(col);
				col = new DataColumn("scenId", Type.GetType("System.Int32"));
				AddCasesTable.Columns.Add(col);
				keys[0] = col;
				col = new DataColumn("ParentCaseId", Type.GetType("System.Int32"));
				AddCasesTable.Columns.Add(col);
				col = new DataColumn("CaseId", Type.GetType("System.Int32"));
				AddCasesTable.Columns.Add(col);
				keys[0] = col;
				col = new DataColumn("RowAction", Type.GetType("System.Int32"));
				AddCasesTable.Columns.Add(col);
				col = new DataColumn("origRowAction", Type.GetType("System.Int32"));
				AddCasesTable.Columns.Add(col);
				col = new DataColumn("EconomicGrp", Type.GetType("System.Boolean"));
				AddCasesTable.Columns.Add(col);
				AddCasesTable.PrimaryKey = keys;
			}
		}
		/// <summary>
		/// Rebuilds CasesDt for one parent case: clear rows, drop leftover session temp tables,
		/// resolve the working scenario, find the parent node, then build the command. The fill
		/// runs only when a node was found. GetParentHid reads the working table, so SetUpTempTable
		/// must have created it.
		/// </summary>
		public void LoadCases(int caseId) {
			CasesDt.Rows.Clear();
			dropTempTables();
			CheckForLinked();
			parentHid = GetParentHid(caseId);
			SetupLoadCases();
			if (parentHid != String.Empty) {
				// Replaces the 0 placeholder that SetupLoadCases gave inCaseId; the query returns
				// it as ParentCaseId.
				phdAdo.SetInputParameter<int>("inCaseId", caseId);
				adapter.Fill(CasesDt);
				AdjustCaseNames();
			}
		}
		/// <summary>
		/// Rows with no increment name keep their loaded name.
		/// </summary>
		private void AdjustCaseNames() {
			IncrCaseNames.updateCaseNames(CasesDt, "ChildCaseId");
		}
		public override void SetupLoadCases() {
			Trace.WriteLine("Set up load cases group case (override), thread Id " + Thread.CurrentThread.ManagedThreadId.ToString());
			if (CreateCaseListInstance()) {
				adapter.SelectCommand = (SqlCommand)phdAdo.Command;
				Trace.WriteLine("Before group case build SQL, thread Id " + Thread.CurrentThread.ManagedThreadId.ToString());
				queryBuilder.buildGroupCasesSqlStatement(
								  adapter.SelectCommand,
								  " where (cgl.LinkNode.GetAncestor(1) = cast(@idNode as hierarchyid) and cgl.RowAction < 3)");
			}
			adapter.SelectCommand.CommandType = CommandType.Text;
			adapter.SelectCommand.CommandText = queryBuilder.getSelectStatement(true);
			phdAdo.clearParameters();
			phdAdo.AddInputParameter<int>("inCaseId", 0);
			phdAdo.AddInputParameter<int>("inProjectId", currentUser.ProjectId);
			phdAdo.AddInputParameter<int>("inScenId_1", workingScenarioId);
			// Sort parameters from the query builder follow the fixed ones, each added under its
			// label with its value converted to int.
			for (int i = 0; i < queryBuilder.sortParamsList.Count; i++) {
				phdAdo.AddInputParameter<int>(queryBuilder.sortParamsList[i].pLabel,
							 Convert.ToInt32(queryBuilder.sortParamsList[i].pValue));
			}
			phdAdo.AddInputParameter<string>("idNode", parentHid);
		}
		private void CheckForLinked() {
			// Zero or negative from the procedure means no link, so the user's scenario is used
			// and IsLinked turns false.
			workingScenarioId = IsLinkedScenario();
			if (workingScenarioId <= 0)
				workingScenarioId = currentUser.ScenarioId;
		}
		/// <summary>
		/// Calls corp.getLinkedGroupsScenarioId with the user's scenario as inChildId and returns
		/// its return value. It opens the connection only if it is not open and closes only what it
		/// opened, so a caller's open connection survives. Failures are rethrown wrapped, with the
		/// original as inner exception.
		/// </summary>
		private int IsLinkedScenario() {
			int retv = 0;
			bool tempOpen = false;
			phdAdo.clearParameters();
			phdAdo.AddReturnValue<int>("retv", retv);
			phdAdo.AddInputParameter<int>("inChildId", currentUser.ScenarioId);
			try {
				if (phdAdo.State != ConnectionState.Open) {
					phdAdo.openConnection();
					tempOpen = true;
				}
				retv = phdAdo.ExecuteNonQueryOut("corp.getLinkedGroupsScenarioId",
												   CommandType.StoredProcedure,
												   0);
			}
			catch (Exception e) {
				throw new Exception("Attempt to read Linked Scenarios failed.", e);
			}
			finally {
				if (tempOpen && phdAdo.State != ConnectionState.Closed)
					phdAdo.closeConnection();
			}
			return retv;
		}
		/// <summary>
		/// Reads the LinkNode text of the row for caseId at LinkLevel 2 in the working table, for
		/// the working scenario. LinkLevel is the node's GetLevel(), so level 2 is two steps below
		/// the root. Returns the first match or an empty string, and opens and closes the
		/// connection regardless of its prior state.
		/// </summary>
		private string GetParentHid(int caseId) {
			int linkLevel = 2;
			string cmdText, retv;

			cmdText = @"select cgl.LinkNode.ToString()
          from #tableName# cgl
          where (cgl.CorpScenarioId = @inScenId) and 
                (cgl.caseid = @inCaseId and 
                 cgl.LinkLevel = @inLinkLevel);"
			  .Replace("#tableName#", tempTableName + tableGuid.ToString().Replace('-', '_'));
			phdAdo.clearParameters();
			phdAdo.AddInputParameter<int>("inScenId", workingScenarioId);
			phdAdo.AddInputParameter<int>("inCaseId", caseId);
			phdAdo.AddInputParameter<int>("inLinkLevel", linkLevel);
			phdAdo.CmdType = CommandType.Text;
			phdAdo.CmdText = cmdText;
			phdAdo.openConnection();
			phdAdo.ExecuteReader();
			if (phdAdo.Read())
				retv = phdAdo.GetString(0);
			else
				retv = string.Empty;
			phdAdo.closeConnection();
			return retv;
		}
		private string BuildParameterStr() {
			var sb = new StringBuilder();
			sb.Append("@inCaseId int, @inProjectId int, @inScenId int,");
			for (int i = 0; i < queryBuilder.sortParamsList.Count; i++) {
				sb.Append(queryBuilder.sortParamsList[i].pLabel);
			}
			sb.Append("@idNode hierarchyid");
			return sb.ToString();
		}
		/// <summary>
		/// Walks from the last column down to index 5 so a removal never shifts an index still to
		/// be visited; with 8 columns it removes 7, 6 and 5, keeping CorpScenarioId through
		/// IsIncremental.
		/// </summary>
		private void RemoveColumns() {
			CasesDt.Rows.Clear();
			for (int i = CasesDt.Columns.Count - 1; i > 4; i--) {
				var col = CasesDt.Columns[i];
				CasesDt.Columns.Remove(col);
			}
		}
		/// <summary>
		/// After calling create; a call to display the list order should appear.
		/// For group cases, we don't need anything other than the Cases.
		/// </summary>
		protected override void CaseSpecificSql(C_ListQueryBuilder queryBuilder) {
			// Select list: the five base columns, then the report columns from
			// AddRptSelectColumns, then the joins. Case Name appends the case-level message to the
			// trimmed label when one exists. A comma goes before the report columns only when
			// there is more than one sort field. The working table name replaces #tableName#.
			queryBuilder.selectStr = new StringBuilder();
			queryBuilder.selectStr.Append(@"select cgl.CorpScenarioId, @inCaseId [ParentCaseId], cgl.CaseId [ChildCaseId],
                 case when (clm.lblMsg is not null) then rtrim(cc.label) + ' ' + clm.lblMsg else cc.label end [Case Name], ss.isIncremental");


			if (caseList.SortOrder.sortFields.Count > 1) {
				queryBuilder.selectStr.Append(",");
			}
			queryBuilder.AddRptSelectColumns();
			queryBuilder.selectStr.Append(
            @" from #tableName# cgl 
            inner join Cases.Cases cc on 
              cc.CaseCaseId = cgl.CaseId 
            inner join Cases.Scenario cs on 
              cs.ProjProjectId = @inProjectId and
              cs.CorpScenarioId = @inScenId_1 and  
              cs.CaseCaseId = cc.CaseCaseId and 
              cs.Deleted = 0
           inner join cases.scenarioSettings ss on 
             ss.corpScenarioId = cs.corpScenarioId and 
             ss.casecaseId = cs.caseCaseId
           inner join cases.ScenarioReport sr on
             sr.ScenarioId = cs.corpScenarioId and 
             sr.CaseId = cs.caseCaseId
            /* inner join Cases.Qualifier cq on 
               cq.CorpScenarioId = cs.CorpScenarioId and 
               cq.CaseCaseId = cs.CaseCaseId and 
               cq.CorpQualifierTypeId = 1 
             inner join Cases.ProjectionQualifier cpq on 
               cpq.CaseCaseId = cs.CaseCaseId and 
               cpq.CorpQualifierId = cq.QualifierHasData
             inner join Model.PhaseConfiguration mpc on
               mpc.ModelPhaseConfigurationId = cpq.ModelPhaseConfigurationId */
             left outer join cases.caselevelMsgs(@inScenId_1) clm on 
               clm.caseId = cc.caseCaseId")
				.Replace("#tableName#", tempTableName + tableGuid.ToString().Replace('-', '_'));
		}
		/// <summary>
		/// Copies a whole report group's children under cgStruc.CaseId into the working table
		/// through RptGroupInsDrop. Unlike the other add paths it does not reload CasesDt, so
		/// LoadCases must be called to see the result. The null and nonpositive-id checks throw
		/// before the try, so those exceptions are not wrapped.
		/// </summary>
		public void AddCasesReportGroup(ref CaseGroupPropertyStruc cgStruc, int reportGroupId) {
			if (IsLinked)
				return;
			if (cgStruc == null)
				throw new Exception("Attempt to add child group case or cases with an invalid parent.");
			if (reportGroupId <= 0)
				throw new Exception("Attempt to add child group case or cases with an invalid Report Group Id value.");
			try {
				if (CheckParentProperties(ref cgStruc)) {
					RptGroupInsDrop ids = new RptGroupInsDrop();
					ids.InsertGroupChildren(currentUser.ProjectId, currentUser.ScenarioId, reportGroupId, cgStruc.CaseId
					  , tempTableName + tableGuid.ToString().Replace('-', '_'));
				}
			}
			catch (Exception e) {
				throw new Exception("Insert Child Cases failed.", e);
			}
		}
		public void AddCasesReportGroup(ref CaseGroupPropertyStruc cgStruc, DataRow row) {
			DataRow[] dtRows = new DataRow[1];
			if (IsLinked)
				return;
			dtRows[0] = row;
			AddCasesReportGroup(ref cgStruc, dtRows);
		}
		public void AddCasesReportGroup(ref CaseGroupPropertyStruc cgStruc, DataRow[] rows) {
			if (IsLinked)
				return;
			// ReportCaseIdPos names the column of each row that holds the case id.
			WriteTheCases(ref cgStruc, rows, RecordStatus.Insert, ReportGroupUi.ReportCaseIdPos);
		}
		/// <summary>
		/// The parent caseId and the projection caseId cannot be the same
		/// </summary>
		public void AddCase(ref CaseGroupPropertyStruc cgStruc, DataRow row) {
			DataRow[] dtRows = new DataRow[1];
			if (IsLinked)
				return;
			dtRows[0] = row;
			AddCases(ref cgStruc, dtRows);
		}
		/// <summary>
		/// Column 2 is ChildCaseId in CasesDt, the column DeleteCases reads the case id from.
		/// </summary>
		public const int CaseIdPosDelete = 2;
		/// <summary>
		/// Adds a contiguous run of case-list rows starting at the row for the node's BlindId.
		/// blindRow supplies BlindId in column 0 and the run length in column 2: BlindId 40 found
		/// at index 12 with length 5 covers rows 12 to 16. Returns every case id in the run except
		/// the parent, including ones already in the group.
		/// </summary>
		public List<int> AddCasesFromNode(ref CaseGroupPropertyStruc cgStruc, DataRow blindRow) {
			List<int> cases;
			long BlindId = blindRow.Field<long>(0);
			int Length = blindRow.Field<int>(2);
			int endIndex;
			int caseIndex = findCaseIndex(BlindId);
			endIndex = Length + caseIndex;

			// Cleared here because the staged overload of WriteTheCases sends whatever
			// AddCasesTable holds.
			AddCasesTable.Rows.Clear();
			cases = fillUpdateTable(ref cgStruc, caseIndex, endIndex);
			WriteTheCases(ref cgStruc, RecordStatus.Insert, 0);
			return cases;
		}
		/// <summary>
		/// Steps BlindId upward by one until some case-list row matches and returns that row's
		/// index; with no row for 40 but one for 41 it returns the index of 41. The loop has no
		/// upper bound, so a row at or above the given BlindId must exist.
		/// </summary>
		private int findCaseIndex(long BlindId) {
			DataRow[] rows;
			do {
				rows = caseList.CaseListTable.Select("BlindId = " + BlindId.ToString());
				if (rows.Length > 0) break;
				BlindId++;
			} while (true);
			return caseList.CaseListTable.Rows.IndexOf(rows[0]);
		}
		private List<int> fillUpdateTable(ref CaseGroupPropertyStruc cgStruc, int caseIndex, int endIndex) {
			int caseId;
			List<int> queued = new List<int>();
			for (int i = caseIndex; i < endIndex; i++) {
				caseId = caseList.CaseListTable.Rows[i].Field<int>(0);
				// The parent case itself is never returned or staged.
				if (caseId != cgStruc.CaseId) {
					queued.Add(caseList.CaseListTable.Rows[i].Field<int>(0));
					// Stages only cases not already children in the parent's scenario, so
					// repeating the call does not insert them twice.
					if (CasesDt.Select("corpScenarioId = " + cgStruc.CorpScenarioId.ToString() +
										" and childCaseId = " + caseId.ToString(), orderbyCaseLookup).Length == 0) {
						AddCaseToUpdate(caseList.CaseListTable.Rows[i], cgStruc.CorpScenarioId, cgStruc.CaseId,
										RecordStatus.Insert, cgStruc.SumPlot, 0);
					}
				}
			}
			return queued;
		}
		/// <summary>
		/// Returns the column-0 ids of the rows, skipping any equal to the user's current case id.
		/// </summary>
		private List<int> casesAdded(DataRow[] rows, int lastCase) {
			var retv = new List<int>();
			int scenarioId = PRIVARA.Common.CurrentUserClass.Instance.CurrentCaseId;
			for (int i = 0; i < rows.Length; i++) {
				if (rows[i].Field<int>(0) != scenarioId) {
					retv.Add(rows[i].Field<int>(0));
				}
			}
			return retv;
		}
		private List<int> AddCasesToTable(ref CaseGroupPropertyStruc cgStruc, DataRow[] rows, int actualNumberCases) {
			List<int> cases;
			cases = casesAdded(rows, actualNumberCases);
			WriteTheCases(ref cgStruc, rows, RecordStatus.Insert, 0);
			return cases;
		}
		/// <summary>
		/// Adds every case-list row; the returned ids leave out the user's current case, while
		/// AddCaseToUpdate separately skips the parent case. Returns an empty list for a linked
		/// scenario.
		/// </summary>
		public List<int> AddAllCases(ref CaseGroupPropertyStruc cgStruc) {
			if (IsLinked)
				return new List<int>();
			DataRow[] rows = caseList.CaseListTable.Select();
			return AddCasesToTable(ref cgStruc, rows, rows.Length);
		}
		public void AddCases(ref CaseGroupPropertyStruc cgStruc, DataRow[] rows) {
			if (IsLinked)
				return;
			for (int j = 0; j < rows.Length; j++) {
				DataRow row = AddCasesTable.NewRow();
				row[0] = currentUser.ProjectId;
				row[1] = currentUser.ScenarioId;
				row[2] = cgStruc.CaseId;
				row[3] = rows[j].Field<int>(0);
				row[4] = (int)RecordStatus.Insert;
				AddCasesTable.Rows.Add(row);
			}
			// Writes with case ids read from column 0 of the given rows.
			WriteTheCases(ref cgStruc, rows, RecordStatus.Insert, 0);
		}
		public void DeleteCase(ref CaseGroupPropertyStruc cgStruc, DataRow row) {
			DataRow[] dtRows = new DataRow[1];
			if (IsLinked)
				return;
			dtRows[0] = row;
			DeleteCases(ref cgStruc, dtRows);
		}
		public void DeleteCases(ref CaseGroupPropertyStruc cgStruc, DataRow[] rows) {
			if (IsLinked)
				return;
			// Deletion uses the same write path with RecordStatus.Delete.
			WriteTheCases(ref cgStruc, rows, RecordStatus.Delete, CaseIdPosDelete);
		}
		/// <summary>
		/// Sends the rows already staged in AddCasesTable. With none staged it skips the database
		/// and only reloads CasesDt; an Application-type group, for which CheckParentProperties
		/// returns false, skips both.
		/// </summary>
		private void WriteTheCases(ref CaseGroupPropertyStruc cgStruc, RecordStatus stat, int caseIdPos) {
			if (IsLinked)
				return;
			if (cgStruc == null)
				throw new Exception("Attempt to add child group case or cases with an invalid parent.");
			// Command text and type are saved and restored after the write, so a command set
			// before this call is kept.
			string orgCmdText = phdAdo.CmdText;
			CommandType orgCmdType = phdAdo.CmdType;
			if (CheckParentProperties(ref cgStruc)) {
				if (AddCasesTable.Rows.Count > 0) {
					try {
						// Temp table creation, fill, procedure and duplicate read all share this
						// open connection and transaction, because SQL Server # tables are visible
						// only to the session that created them.
						phdAdo.openConnection();
						phdAdo.BeginTransaction();
						addTempables();
						primeTempTables();
						phdAdo.clearParameters();
						// inProjectId is sent as 1 and inScenId as the user's scenario, not
						// workingScenarioId.
						phdAdo.AddInputParameter<int>("inProjectId", 1);
						phdAdo.AddInputParameter<int>("inScenId", currentUser.ScenarioId);
						phdAdo.AddInputParameter<int>("inEconGrp", IsUnitTypeCase(cgStruc.SumPlot));
						phdAdo.AddInputParameter<int>("inBaseCaseId", cgStruc.CaseId);
						phdAdo.AddInputParameter<string>("inTableName", tempTableName + tableGuid.ToString().Replace('-', '_'));
						phdAdo.CmdType = CommandType.StoredProcedure;
						phdAdo.CmdText = "Groups.Upsert_ChildCases_temp";
						phdAdo.ExecuteNonQuery();
						readDuplicateGrps();
					}
					catch (Exception e) {
						// Marks the transaction failed before the finally block calls
						// EndTransaction, then rethrows with the original as inner exception.
						phdAdo.TransactionError = true;
						throw new Exception("Deleting cases from the Group failed.", e);
					}
					finally {
						// The drop, EndTransaction and close run only while the connection is
						// still open, dropping before the transaction ends.
						if (phdAdo.State != ConnectionState.Closed) {
							dropTempTables();
							phdAdo.EndTransaction();
							phdAdo.closeConnection();
						}
					}
					phdAdo.CmdText = orgCmdText;
					phdAdo.CmdType = orgCmdType;
				}
				LoadCases(cgStruc.CaseId);
			}
		}
		/// <summary>
		/// Maps the group type to the 0/1 flag stored as EconomicGrp and sent as inEconGrp: 1 for
		/// EconomicHist, EconomicPlots and WellHeaderFluid, 0 for every other type.
		/// </summary>
		private int IsUnitTypeCase(GroupTypesEnum grpType) {
			int unitType = 0;

			switch (grpType) {
				case GroupTypesEnum.EconomicHist:
					unitType = 1;
					break;
				case GroupTypesEnum.EconomicPlots:
					unitType = 1;
					break;
				case GroupTypesEnum.WellHeaderFluid:
					unitType = 1;
					break;
			}
			return unitType;
		}
		/// <summary>
		/// Creates #inTable, keyed on scenario, parent and case so a case appears once per parent,
		/// and #duplicateEconGrp, which readDuplicateGrps reads. A create fails if the table
		/// already exists in the session, and dropTempTables removes both after each write.
		/// </summary>
		private void addTempables() {
			phdAdo.clearParameters();
			phdAdo.CmdType = CommandType.Text;
			phdAdo.CmdText = @"create table #inTable(projectId int not null, scenId int not null, parentCaseId int not null, caseId int, 
        rowAction int not null, origRowAction int not null, economicGrp bit null
        primary key(scenId, parentCaseId, caseId));
        
        create table #duplicateEconGrp(sysId int identity(1,1) not null, caseId int, casename nchar(60) primary key(sysId));
        create nonclustered index ix_caseIdTemp on #duplicateEconGrp(caseId);";
			phdAdo.ExecuteNonQuery();
			phdAdo.CloseReader();
		}
		/// <summary>
		/// Drops both temp tables if present. On an open connection the reader is closed first,
		/// since a SqlConnection without MARS cannot run another command while a reader is open; a
		/// closed connection is opened and then closed here.
		/// </summary>
		private void dropTempTables() {
			bool isOpen = false;
			if (phdAdo.State != ConnectionState.Open) {
				phdAdo.openConnection();
				isOpen = true;
			} else {
				phdAdo.CloseReader();
			}
			phdAdo.clearParameters();
			phdAdo.CmdType = CommandType.Text;
			phdAdo.CmdText = @"drop table if exists #duplicateEconGrp;
        drop table if exists #inTable";
			phdAdo.ExecuteNonQuery();
			if (isOpen && phdAdo.State != ConnectionState.Closed) {
				phdAdo.closeConnection();
			}
		}
		private void readDuplicateGrps() {
			if (dupUnitCases == null) {
				dupUnitCases = new List<duplicateUnitCases>();
			} else {
				dupUnitCases.Clear();
			}
			phdAdo.CloseReader();
			phdAdo.clearParameters();
			phdAdo.CmdType = CommandType.Text;
			phdAdo.CmdText = @"select deg.CaseId, deg.casename
        from #duplicateEconGrp deg
        order by deg.caseId";
			phdAdo.ExecuteReader();
			while (phdAdo.Read()) {
				var dup = new duplicateUnitCases();
				dup.caseId = phdAdo.GetInt32(0);
				// casename is nchar(60), which is space-padded, hence the Trim.
				dup.caseName = phdAdo.GetString(1).Trim();
				dupUnitCases.Add(dup);
			}
			phdAdo.CloseReader();
		}
		/// <summary>
		/// Builds AddCasesTable from rows and writes them. Staging is cleared first, and rows are
		/// staged after the temp tables exist but before primeTempTables copies them.
		/// AddCaseToUpdate skips deleted or detached rows and the parent case, so if all are
		/// skipped the procedure still runs, with an empty #inTable.
		/// </summary>
		private void WriteTheCases(ref CaseGroupPropertyStruc cgStruc, DataRow[] rows, RecordStatus stat, int caseIdPos) {
			if (IsLinked)
				return;
			if (cgStruc == null)
				throw new Exception("Attempt to add child group case or cases with an invalid parent.");
			if (rows == null)
				throw new Exception("Attempt to add child group case or cases with an invalid Case List.");
			string orgCmdText = phdAdo.CmdText;
			CommandType orgCmdType = phdAdo.CmdType;
			if (CheckParentProperties(ref cgStruc)) {
				AddCasesTable.Rows.Clear();
				try {
					phdAdo.openConnection();
					phdAdo.BeginTransaction();
					addTempables();
					for (int i = 0; i < rows.Length; i++) {
						AddCaseToUpdate(rows[i], cgStruc.CorpScenarioId, cgStruc.CaseId, stat, cgStruc.SumPlot, caseIdPos);
					}
					primeTempTables();
					phdAdo.clearParameters();
					phdAdo.AddInputParameter<int>("inProjectId", 1);
					phdAdo.AddInputParameter<int>("inScenId", currentUser.ScenarioId);
					phdAdo.AddInputParameter<int>("inEconGrp", IsUnitTypeCase(cgStruc.SumPlot));
					phdAdo.AddInputParameter<int>("inBaseCaseId", cgStruc.CaseId);
					phdAdo.AddInputParameter<string>("inTableName", tempTableName + tableGuid.ToString().Replace('-', '_'));
					phdAdo.CmdType = CommandType.StoredProcedure;
					phdAdo.CmdText = "Groups.Upsert_ChildCases_temp";
					phdAdo.ExecuteNonQuery();
					readDuplicateGrps();
				}
				catch (Exception e) {
					phdAdo.TransactionError = true;
					throw new Exception("Deleting cases from the Group failed.", e);
				}
				finally {
					if (phdAdo.State != ConnectionState.Closed) {
						dropTempTables();
						phdAdo.EndTransaction();
						phdAdo.closeConnection();
					}
				}
				phdAdo.CmdText = orgCmdText;
				phdAdo.CmdType = orgCmdType;
				LoadCases(cgStruc.CaseId);
			}
		}
		/// <summary>
		/// Under 10 staged rows use a table-valued parameter of type groups.ChildCaseType and an
		/// insert that fixes projectId at 1, copies rowAction into origRowAction and leaves
		/// economicGrp null. 10 or more go through bulkInsert of the whole table. For example, 3
		/// rows take the parameter path and 12 the bulk path.
		/// </summary>
		private void primeTempTables() {
			if (AddCasesTable.Rows.Count < 10) {
				phdAdo.clearParameters();
				phdAdo.AddTableParameterByType("inTable", "groups.ChildCaseType", AddCasesTable);
				phdAdo.CmdType = CommandType.Text;
				phdAdo.CmdText = @"insert into #intable(projectId, scenId, parentCaseId, caseId, rowAction, origRowAction)
        select 1, corpScenarioId, parentCaseId, caseId, rowAction, rowAction
        from @inTable;";
				phdAdo.ExecuteNonQuery();
				phdAdo.CloseReader();
			} else {
				phdAdo.bulkInsert("#inTable", AddCasesTable, false);
			}
		}
		/// <summary>
		/// Returns false for Application groups and marks them for delete, which makes every write
		/// path skip the database. Otherwise it fills a zero or negative project or scenario id
		/// from currentUser, and the caller sees these changes through the ref parameter.
		/// </summary>
		private bool CheckParentProperties(ref CaseGroupPropertyStruc cgStruc) {
			_ = CaseGroupsClass.CaseGroupsClassInstance;
			bool retv = true;
			if (cgStruc.SumPlot == GroupTypesEnum.Application) {
				retv = false;
				cgStruc.Status = RecordStatus.Delete;
			}
			if (cgStruc.ProjectId <= 0)
				cgStruc.ProjectId = currentUser.ProjectId;
			if (cgStruc.CorpScenarioId <= 0)
				cgStruc.CorpScenarioId = currentUser.ScenarioId;
			return retv;
		}
		private void AddCaseToUpdate(DataRow row, int scenId, int parentCaseId,
									 RecordStatus stat, GroupTypesEnum sumPlot, int caseIdPos) {
			DataRow insRow;
			int projId = currentUser.ProjectId;
			if (row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Detached)  // Assume that projection row does not have Null overhead
				return;
			if (parentCaseId == row.Field<int>(caseIdPos))                                // The projection cannot be the parent case
				return;
			// Stages one row by position; row action and original row action both get stat.
			insRow = AddCasesTable.NewRow();
			insRow.SetField<int>(0, projId);							// current project
			insRow.SetField<int>(1, scenId);							// current scenario
			insRow.SetField<int>(2, parentCaseId);						// parent case Id
			insRow.SetField<int>(3, row.Field<int>(caseIdPos));			// current report  case Id
			insRow.SetField<int>(4, (int)stat);
			insRow.SetField<int>(5, (int)stat);
			insRow.SetField<int>(6, IsUnitTypeCase(sumPlot));
			AddCasesTable.Rows.Add(insRow);
		}
		/// <summary>
		/// At this point the value of the current case id should be set, since it is public
		/// it also can be externally set.
		/// </summary>
		public void SetUpTempTable(int caseId) {
			currentCaseId = caseId;
			groupTableName = string.Empty;
			createTempTable(caseId);
		}

		/// <summary>
		/// Empties the working table if it exists, otherwise creates and registers it, then fills
		/// it through Groups.copyTempData. Failures are rethrown wrapped; finally closes the
		/// connection whenever it is not closed, even if it was open on entry.
		/// </summary>
		private void createTempTable(int caseId) {

			try {
				if (phdAdo.State != ConnectionState.Open) {
					phdAdo.openConnection();
				}
				if (doesTableExist())
					truncateTable();
				else
					createTable();
				CopyCaseData(caseId);
				return;
			}
			catch (Exception e) {
				throw new Exception("Unable to create temporary storage for the Group Cases.", e);
			}
			finally {
				if (phdAdo.State != ConnectionState.Closed)
					phdAdo.closeConnection();
			}
		}

		/// <summary>
		/// Drops the working table if it exists and deletes its row from working.userTables, then
		/// resets the shared tableGuid to Guid.Empty so the next createTable makes a new name. The
		/// reset happens only after the SQL succeeds, and TableIdCl.GroupGuid keeps the old value.
		/// </summary>
		public void RemoveTable() {
			bool isOpen = false;
			string tName = tempTableName.Trim() + tableGuid.ToString().Replace('-', '_');
			phdAdo.clearParameters();
			phdAdo.AddInputParameter<string>("inTName", tName);
			phdAdo.CmdType = CommandType.Text;
			phdAdo.CmdText = "if (object_id('" + tName + "', 'U') is not null) begin drop table " +
				tName + "; end; delete from working.userTables where tableName = @inTName; ";

			try {
				if (phdAdo.State != ConnectionState.Open) {
					phdAdo.openConnection();
					isOpen = true;
				}
				phdAdo.ExecuteNonQuery();

				tableGuid = Guid.Empty;
				return;
			}
			catch (Exception e) {
				throw new Exception("Unable to remove the temporary table used by the Economics Settings.", e);
			}
			finally {
				if (isOpen && phdAdo.State != ConnectionState.Closed)
					phdAdo.closeConnection();
			}
		}
		/// <summary>
		/// Resolves the working scenario first, so a linked scenario is copied when one exists.
		/// </summary>
		private void CopyCaseData(int caseId) {
			CheckForLinked();
			phdAdo.clearParameters();
			phdAdo.AddInputParameter<int>("inScenId", workingScenarioId);
			phdAdo.AddInputParameter<int>("inBaseCaseId", caseId);
			phdAdo.AddInputParameter<string>("inTableName", tempTableName + tableGuid.ToString().Replace('-', '_'));
			phdAdo.CmdType = CommandType.StoredProcedure;
			phdAdo.CmdText = "Groups.copyTempData";
			phdAdo.ExecuteNonQuery();
		}
		/// <summary>
		/// object_id with type 'U' gives NULL when no user table has that name, and isnull turns
		/// that into 0, so only a positive id counts as existing.
		/// </summary>
		private bool doesTableExist() {
			bool retv = false;
			phdAdo.clearParameters();
			phdAdo.AddInputParameter<string>("outTname", tempTableName + tableGuid.ToString().Replace('-', '_'));
			int outval = phdAdo.ExecuterScalar<int>("select isnull(object_id(@outTname, 'U'), 0); ",
				CommandType.Text);
			if (outval > 0)
				retv = true;
			return retv;
		}
		/// <summary>
		/// Empties the table but keeps it and its working.userTables row.
		/// </summary>
		private void truncateTable() {
			string guidname = tableGuid.ToString().Replace('-', '_');
			phdAdo.clearParameters();
			phdAdo.CmdType = CommandType.Text;
			phdAdo.CmdText = "truncate table #tableName#; ".Replace("#tableName#", tempTableName + guidname);
			phdAdo.ExecuteNonQuery();
		}

		/// <summary>
		/// Makes the shared guid on first use and publishes it to TableIdCl. LinkLevel is a
		/// persisted computed column holding the node's depth, which GetParentHid filters on, and
		/// LinkNode is the primary key, so each node appears once. The table is then registered in
		/// working.userTables under TableIdCl.AppId.
		/// </summary>
		private void createTable() {
			if (tableGuid == Guid.Empty) {
				tableGuid = System.Guid.NewGuid();
				TableIdCl.GroupGuid = tableGuid;
			}
			string guidname = tableGuid.ToString().Replace('-', '_');
			phdAdo.clearParameters();
			phdAdo.CmdType = CommandType.Text;
			phdAdo.CmdText = @"create table #tableName# (
      	[LinkNode] [hierarchyid] not null,
      	[LinkLevel]  as ([LinkNode].[GetLevel]()) persisted,
      	[CorpScenarioId] [int] not null,
      	[CaseId] [int] not null,
      	[EconomicGrp] [bit] null default ((0)),
      	[ProjectId] [int] not null,
        [RowAction] [int] not null default((0)),
       constraint [groups.PK_#guid#] primary key nonclustered 
      ([LinkNode] asc)); ".Replace("#tableName#", tempTableName + guidname).Replace("#guid", guidname);
			phdAdo.ExecuteNonQuery();
			phdAdo.CloseReader();
			// The insert reuses the Text command type set above, and its parameters are added
			// after the create ran with none.
			phdAdo.AddInputParameter<Guid>("inAppId", TableIdCl.AppId);
			phdAdo.AddInputParameter<string>("inTablename", tempTableName + guidname);
			phdAdo.CmdText = @"insert into working.userTables(AppId, TableName)
          values(@inAppId, @inTableName);";
			phdAdo.ExecuteNonQuery();
		}

		/// <summary>
		/// Static, so every GroupCasesUi in the process shares one working table name; createTable
		/// sets it and RemoveTable clears it.
		/// </summary>
		private static Guid tableGuid = Guid.Empty;
	} // GroupCasesUi
} // namespace PRIVARA.PhdSql.CaseList.ReportGroups
