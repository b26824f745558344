/*
 * Keeps projects, the scenarios linked to them, scenario qualifier types and qualifiers, and
 * scenario cases in DataTables, loads them with the SQL held in grpSelectStatments, and writes
 * changes back through phdAdo with plain SQL, stored procedures and whole-table IUD calls.
 * LoadProjects builds the tables into the inherited GroupDs the first time it runs and only
 * empties them on later calls. A second set of "Lb" tables in ScenarioLbDs backs the scenario
 * listboxes: LoadScenariosLb builds and fills them, LoadTypesAndQualifierLb loads one scenario,
 * AddQualiferToScenarioLb edits rows only in memory, and SaveScenarioLb writes the scenario and
 * its qualifier links in one transaction. All methods share phdAdo's single command and
 * connection, so each clears parameters before building a command, and several open a connection
 * and transaction only when none is open, which lets them join a caller's transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

using PRIVARA.Resources.Properties;

using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Projects;

using PRIVARA.EventManager;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.CaseList.ReportGroups  {
  // ------------------------------------------------------
  // This class is specific to the Project scenario case - 
  // where multiple projects can have a scenario. Hence
  // the use of the Modified Total command. There is atually
  // minamal changes here from the parent.
  public class ScenarioListUi : GroupHeadersCl {
    /// <summary>
    /// This is needed to prevent deleting all the qualifiers.
    /// </summary>
    private List<int> qualTypeList;

    /// <summary>
    /// MakeProjectTable sets these to 1, 2 and 17 (the last column, Status); they stay 0 until a
    /// project table has been built, and being static they are shared by every instance.
    /// </summary>
    public static int ProjectIdPos, ProjectLabelPos, ProjectStatusPos;

    /// <summary>
    /// These index scenario rows. BlindDt and ScenarioLbTable share the same first nine columns (1
    /// CorpScenarioId, 4 MaxEcoYears, 6 Label, 7 Abbr, 8 DoNotDelete); index 9 is Status only in
    /// ScenarioLbTable and AllCases in BlindDt.
    /// </summary>
    public const int CorpScenarioIdPos = 1, CorpScenarioLabelPos = 6,
      CorpScenarioAbbrPos = 7, CorpScenarioDoNotDeletePos = 8, CorpScenarioMainGroupIdPos = 4,
      CorpScenarioStatusPos = 9;
    /// <summary>
    /// The CorpQualifier positions follow the column order of qualifiersTable, QualifiersLbTable
    /// and select statement 3: 0 id, 1 Name, 2 Abbr, 3 DoNotDelete, 4 CorpScenarioId, 5
    /// CorpQualifierTypeId, 6 QualifierSequence, 7 Status, 8 SysId. fillLinkTableLb reads the same
    /// indexes as bare numbers.
    /// </summary>
    private const int ReportGroupIdPos = 0, ReportGroupLabelPos = 1,
      ReportGroupGpPos = 2, CorpQualifierIdPos = 0, CorpQualifierLabelPos = 1,
      CorpQualifierAbbrPos = 2, CorpQualifierDoNotDeletePos = 3, CorpQualifierCorpScenarioIdPos = 4,
      CorpQualifierCorpQualifierTypeIdPos = 5, CorpQualifierQualifierSequencePos = 6,
      CorpQualifierStatusPos = 7, CorpQualifierSysIdPos = 8;
    /// <summary>
    /// fillLinkTableLb sets this to the scenario id of the last row it copies, SaveQualifiersLb
    /// passes it to the renumber and has-data procedures, and a successful SaveScenarioLb resets it
    /// to 0.
    /// </summary>
    private int updateScenarioId;
    /// <summary>
    /// Equals the index of the AllCases column in BlindDt.
    /// </summary>
    public const int AllCasesPos = 9;

    // --------------------------------
    // ScenarioListUi constructor.
    public ScenarioListUi() {
      // The select statements have to exist before any Load method runs, so the constructor fills
      // all four slots.
      FillGroupSelects(NumberGroupSelects);
      lockObj = new object();
      SortId = 0;
    }

    // ---------------------------
    // lockObj is needed for the evMgr
    private Object lockObj;

    public bool ReorderQualifiers { get; set; }

    /// <summary>
    /// Taken once from the static EventManager property when the object is created.
    /// </summary>
    private PRIVARA.EventManager.PhdEventMgrCl evMgr = PRIVARA.EventManager.PhdEventMgrCl.EventManager;
    #region Properties

    // -------------------------------
    // Cases are more complicated and not a single table. 
    public DataTable CasesTable {
      get {
        // Stays null until MakeCaseTable has run.
        return CasesDt;
      }
    }

    public DataTable MainHeader {
      get {
        // The index properties depend on the order BuildDataSet adds tables (0 Header, 1 Projects,
        // 2 BlindDt, 3 qualifier types, 4 qualifiers, 5 cases), so they work only after
        // LoadProjects has built the DataSet.
        return GroupDs.Tables[0];
      }
    }

    public DataTable QualifierTypesTable {
      get {
        return qualifierTypes;
      }
    }

    public DataTable QualifierTable {
      get {
        return qualifiersTable;
      }
    }

    public DataTable ProjectTable {
      get {
        // Index 1 is projectTable, the same object LoadProjectData fills.
        return GroupDs.Tables[1];
      }
    }

    public DataTable ScenarioTable {
      get {
        // Index 2 is BlindDt, so rows added or deleted through ScenarioTable are BlindDt rows.
        return GroupDs.Tables[2];
      }
    }

    #endregion properties

    #region Declarations

    /// <summary>
    /// CorpScenario is in OtherGroups; CorpQualifierType is in OtherQualifierTypes; 
    /// CorpQualifier is in OtherQualifiers; and the Case are in Cases. The Main group 
    /// is the empty group so that the appropriate velues are loaded.
    /// </summary>
    protected DataTable MainGroupHeader, projectTable, qualifierTypes, qualifiersTable;

    /// <summary>
    /// These are the datatable used for just the loading of the listboxes in the 
    /// Scenario screen.
    /// </summary>
    public DataTable ScenarioLbTable, QualifierTypesLbTable, QualifiersLbTable;

    /// <summary>
    /// BuildTables replaces this with a new DataSet each time LoadScenariosLb runs.
    /// </summary>
    public DataSet ScenarioLbDs;

    /// <summary>
    /// Input table for the update/delete of cases.
    /// </summary>
    private DataTable AddCasesTable;

    /// <summary>
    /// One slot for each of statements 0 to 3: projects, project scenarios, qualifier types and
    /// qualifiers.
    /// </summary>
    private const int NumberGroupSelects = 4;

    // -----------------
    // The all cases from the parent control screen
    public bool AllCases { get; set; }


    /// <summary>
    /// The count of in the project, -1 if noCases
    /// </summary>
    public int CaseCount { get; internal set; }
    #endregion Declarations

    // ------------------------------------
    // Initialize the default to Scenario
    public void LoadScenarios() {
      // Scenarios come only as part of the project load, so this just runs that load.
      LoadProjects();
    }

    // -------------------------------
    // The load for Projects
    public void LoadProjects() {
      // MainGroupHeader stays null until the first load, so it marks whether the tables and
      // DataSet exist yet.
      if (MainGroupHeader == null) {
        MakeHeaderTable();
        MakeTables();
        BuildDataSet();
      }
      else {
        // Related child tables are cleared before their parents (cases and qualifiers before
        // qualifier types, then BlindDt, then projects). The header row is kept because it never
        // comes from the database.
        CasesDt.Rows.Clear();
        QualifierTable.Rows.Clear();
        QualifierTypesTable.Rows.Clear();
        BlindDt.Rows.Clear();
        projectTable.Rows.Clear();
      }

      // Both the first load and a reload end by refilling projects and project scenarios from the
      // database.
      LoadProjectData();
    }

    // -------------------------------------------
    // For project portion of the load
    protected void LoadProjectData() {
      // The command is shared with every other method, so parameters left by an earlier call are
      // removed first.
      phdAdo.clearParameters();
      phdAdo.CmdType = CommandType.Text;

      // 0 - Project
      phdAdo.CmdText = grpSelectStatments[0].ToString();

      // The adapter holds phdAdo's command object. The second Fill below assigns no new
      // SelectCommand and depends on CmdText changing that same command.
      adapter.SelectCommand = (SqlCommand) phdAdo.Command;

      try {
        phdAdo.openConnection();

        // Fill matches result columns to table columns by name, so MainGroupId and Status keep
        // their defaults of 0 and Clean, and each project hangs under the single header row, whose
        // id is 0.
        adapter.Fill(projectTable);

        // 1 - ProjectScenario
        phdAdo.CmdText = grpSelectStatments[1].ToString();
        // Statement 1 fills BlindDt with every ProjectScenario row joined to its Corp.Scenario
        // label, abbreviation and DoNotDelete flag.
        adapter.Fill(BlindDt);
      }
      catch (Exception ex) {
        // Any failure in either fill is rethrown with the resource message, and the original
        // exception is kept as the inner exception.
        throw new Exception(UIResources.ProjScenLoadFailed, ex);
      }
      finally {
        // The connection is closed only if it is still open, so a failure that happened before it
        // opened does not cause a second error here.
        if (phdAdo.State != ConnectionState.Closed) {
          phdAdo.closeConnection();
        }
      }
    }

    protected override void BuildDataSet() {
      // The name lookup returns null until the Header table has been added, so the tables and
      // relations are added only once for the life of GroupDs.
      if (GroupDs.Tables["Header"] == null) {
        GroupDs.Tables.Add(MainGroupHeader);
        GroupDs.Tables.Add(projectTable);
        GroupDs.Tables.Add(BlindDt);
        GroupDs.Tables.Add(qualifierTypes);
        GroupDs.Tables.Add(qualifiersTable);

        GroupDs.Tables.Add(CasesDt);

        // Create relations between master & group tables
        // Projects
        DataColumn parentCol = MainGroupHeader.Columns[0],
          childCol = projectTable.Columns[0];
        DataRelation relation = new DataRelation("MainToProjects", parentCol, childCol);

        // Scenarios
        parentCol = projectTable.Columns[1];
        childCol = BlindDt.Columns[0];
        relation = new DataRelation("ProjectsToScenarios", parentCol, childCol);

        // Qualifier Types
        parentCol = BlindDt.Columns[0];
        childCol = qualifierTypes.Columns[3];
        relation = new DataRelation("ScenarioToQualTypes", parentCol, childCol);
        GroupDs.Relations.Add(relation);

        // Qualifiers
        QuailifierRelations();

        // Cases
        parentCol = BlindDt.Columns[0];
        childCol = CasesDt.Columns[0];
        relation = new DataRelation("ScenarioToCases", parentCol, childCol);
        GroupDs.Relations.Add(relation);
        // With constraints off, rows whose keys have no matching parent can still be loaded or
        // added without an exception.
        GroupDs.EnforceConstraints = false;
      }

    }

    protected void QuailifierRelations() {
      // Qualifiers
      DataColumn[] parentCols = new DataColumn[2] { qualifierTypes.Columns[3], qualifierTypes.Columns[0] };
      DataColumn[] childCols = new DataColumn[2] { qualifiersTable.Columns[4], qualifiersTable.Columns[5] };
      DataRelation relation = new DataRelation("QualTypesToQualifiers", parentCols, childCols);
      GroupDs.Relations.Add(relation);
    }

    // --------------------
    // Input table of cases and pubulation of the case data
    private void MakeCaseTable() {
      DataColumn col;

      // The first call creates the three base case columns; later calls reuse the table.
      if (CasesDt == null) {
        // For Cases
        CasesDt = new DataTable("ScenarioCases");

        col = new DataColumn("CorpScenarioId", Type.GetType("System.Int32"));
        CasesDt.Columns.Add(col);
        col = new DataColumn(ReportGroupUiConst.CaseIdColLbl, Type.GetType("System.Int32"));
        col.DefaultValue = 0; CasesDt.Columns.Add(col);
        col = new DataColumn(ReportGroupUiConst.CaseNameColLbl, Type.GetType("System.String"));
        col.DefaultValue = string.Empty; CasesDt.Columns.Add(col);
      }
      else {
        // On reuse the rows are dropped and every column at index 4 or above is removed. The loop
        // runs from the end so removing a column does not shift the indexes still to be visited.
        CasesDt.Rows.Clear();
        // 3 must be the number of preceeding columns in the datatable.
        for (int i = CasesDt.Columns.Count - 1; i > 3; i--) {
          col = CasesDt.Columns[i];
          CasesDt.Columns.Remove(col);
        }
      }

      // AddCasesTable is built once. DeleteCases and AddMembers fill it by position: 0 project id,
      // 1 scenario id, 2 case id, 3 row action.
      if (AddCasesTable == null) {
        AddCasesTable = new DataTable("AddCases");
        col = new DataColumn("ProjProjectId", Type.GetType("System.Int32"));
        AddCasesTable.Columns.Add(col);
        col = new DataColumn("CorpScenarioId", Type.GetType("System.Int32"));
        AddCasesTable.Columns.Add(col);
        col = new DataColumn("CaseId", Type.GetType("System.Int32"));
        AddCasesTable.Columns.Add(col);
        col = new DataColumn("RowAction", Type.GetType("System.Int32"));
        AddCasesTable.Columns.Add(col);
      }
    }

    #region QualifierTypeQualifier

    /// <summary>
    /// SetupLoadQualTypes points the adapter at statement 2. Clearing first makes the fill replace
    /// the rows instead of adding to them, and Fill opens and closes the connection itself when it
    /// is closed.
    /// </summary>
    public void LoadQualifierType(int scenId) {
      SetupLoadQualTypes(scenId);
      qualifierTypes.Rows.Clear();
      phdAdo.SetInputParameter<int>("inScenId", scenId);
      adapter.Fill(qualifierTypes);
    }

    /// <summary>
    /// Statement 3 returns rows ordered by type and then sequence, and SaveQualifiers depends on
    /// that grouping by type.
    /// </summary>
    public void LoadQualifiers(int scenId) {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inScenId", scenId);

      adapter.SelectCommand = (SqlCommand) phdAdo.Command;
      adapter.SelectCommand.CommandType = CommandType.Text;
      adapter.SelectCommand.CommandText = grpSelectStatments[3].ToString();

      // Any unsaved Status changes in the table are lost when it is reloaded.
      qualifiersTable.Rows.Clear();
      adapter.Fill(qualifiersTable);
    }

    // ------------------------------------------
    // Get the scenario qualifiers
    public virtual void SetupLoadQualTypes(int scenId) {
      // This is virtual, so a derived class can swap in its own qualifier-type query. Both
      // LoadQualifierType and LoadQualifierTypeLb call it before filling.
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inScenId", scenId);

      adapter.SelectCommand = (SqlCommand) phdAdo.Command;
      adapter.SelectCommand.CommandType = CommandType.Text;
      adapter.SelectCommand.CommandText = grpSelectStatments[2].ToString();
    }
    #endregion 

    // -------------------------------
    // SQL Selects for the loads
    protected override void FillGroupSelects(int numberOfElements) {
      // The base runs first, then this class sets slots 0 to 3 with its own queries.
      base.FillGroupSelects(numberOfElements);
      grpSelectStatments[0] = new StringBuilder();
      // Returns every project ordered by label, with literal zeros where the other fields are
      // commented out and the ten present-worth columns PWA to PWJ.
      grpSelectStatments[0].Append(
            @"select proj.ProjProjectId, proj.Label, 0, --proj.CashAccural, 
             0, 0, 0, 0, --proj.Discounting, proj.NumberOfDiscounts, proj.EconomicBasis,
             0, --proj.MaxEcoYears, 
             0, --proj.PrimaryDiscountFactor,
             proj.PWA, proj.pwb, proj.pwc, proj.pwd, proj.pwe,
             proj.PWF, proj.pwg, proj.pwh, proj.pwi, proj.pwj
             from dbo.ProjProject proj 
             order by proj.Label;");

      // Scenario for the project
      grpSelectStatments[1] = new StringBuilder();
      // Returns each project-scenario link joined to its scenario; AllCases is selected twice.
      grpSelectStatments[1].Append(@"select ps.ProjProjectId, ps.CorpScenarioId, ps.ReportDate, ps.AllCases,
                         cs.Label, cs.Abbr, cs.DoNotDelete, ps.AllCases
             from dbo.ProjectScenario ps
             inner join Corp.Scenario cs on 
               ps.CorpScenarioId = cs.CorpScenarioId;");

      // 2 - QualifierType
      grpSelectStatments[2] = new StringBuilder();
      // Returns every qualifier type with an id above 0, whatever the scenario; @inScenId only
      // fills the CorpScenarioId column so the rows can be related to the scenario.
      grpSelectStatments[2].Append(@"select cqt.CorpQualifierTypeId, cqt.Label [Type Name], cqt.DoNotDelete, @inScenId [CorpScenarioId]
                  from Corp.QualifierType cqt 
                  where cqt.CorpQualifierTypeId > 0;");

      // 3 - Qualifier 
      grpSelectStatments[3] = new StringBuilder();
      // Returns only the qualifiers linked to @inScenId with a type id above 0. Status comes back
      // as a literal 0 and SysId identifies the link row for later updates and deletes.
      grpSelectStatments[3].Append(@"select cq.CorpQualifierId, cq.Label [Name], cq.Abbr, cq.DoNotDelete, 
                         csql.CorpScenarioId, csql.CorpQualifierTypeId, csql.QualifierSequence, 0 [Status], csql.SysId
                  from Corp.Qualifier cq 
                  inner join Corp.ScenarioQualifierLink csql on 
                    csql.CorpScenarioId = @inScenId and 
                    csql.CorpQualifierId = cq.CorpQualifierId and 
                    csql.CorpQualifierTypeId > 0
                  order by csql.CorpScenarioId, csql.CorpQualifierTypeId, csql.QualifierSequence;");
    }

    /// <summary>
    /// Builds the case-list select for one project and scenario: scenario id, case id and case
    /// name, followed by any report columns the query builder adds.
    /// </summary>
    protected override void CaseSpecificSql(C_ListQueryBuilder queryBuilder) {
      queryBuilder.selectStr = new StringBuilder();
      queryBuilder.selectStr.Append(@"select cs.CorpScenarioId, cs.CaseCaseId [CaseId], cc.Label [Case Name]");
      // The comma is added only when there is more than one sort field, which is when
      // AddRptSelectColumns appends more columns after the case name.
      if (caseList.SortOrder.sortFields.Count > 1) {
        queryBuilder.selectStr.Append(",");
      }

      queryBuilder.AddRptSelectColumns();  //This brings in from CaseListUi

      // The inner joins keep only non-deleted cases of this project and scenario that also have
      // both a scenarioSettings row and a ScenarioReport row. The joins inside the SQL block
      // comment do not run.
      queryBuilder.selectStr.Append(@" from Cases.Cases cc
                  inner join Cases.Scenario cs on 
                    cs.ProjProjectId = @inProjectId and
                    cs.CorpScenarioId = @inScenId and  
                    cs.CaseCaseId = cc.CaseCaseId and 
                    cs.Deleted = 0  
                  inner join cases.scenarioSettings ss on 
                    ss.corpScenarioId = cs.corpScenarioId and 
                    ss.casecaseId = cs.caseCaseId
                  inner join cases.ScenarioReport sr on
                    sr.ScenarioId = cs.corpScenarioId and
                    sr.CaseId = cs.caseCaseId
                  /*inner join Cases.Qualifier cq on 
                    cq.CorpScenarioId = cs.CorpScenarioId and 
                    cq.CaseCaseId = cs.CaseCaseId and 
                    cq.CorpQualifierTypeId = 1 -- dbo.GetQualifierTypeIdByLabel('Projections')
                  inner join Cases.ProjectionQualifier cpq on 
                    cpq.CaseCaseId = cs.CaseCaseId and 
                    cpq.CorpQualifierId = cq.QualifierHasData
                  inner join Model.PhaseConfiguration mpc on
                    mpc.ModelPhaseConfigurationId = cpq.ModelPhaseConfigurationId */ ");
    }

    private void AddParametersCases(int projId) {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inProjectId", projId);
      // The scenario id comes from currentUser.ScenarioId, not from an argument.
      phdAdo.AddInputParameter<int>("inScenId", currentUser.ScenarioId);


      // Sort parameters are added only when the query builder has any.
      if (queryBuilder.sortParamsList.Count > 0) {
        queryBuilder.addParameters((SqlCommand) phdAdo.Command, false);
      }
    }

    #region ProjectsScenario

    /// <summary>
    /// Opens a connection only when none is open. Inside WriteScenario the connection is already
    /// open, so the insert runs in that method's transaction.
    /// </summary>
    private void AddProjectScenario(int projId, int scenId, bool AllCases = false) {
      bool newConnection = false;
      if (phdAdo.State != ConnectionState.Open) {
        phdAdo.openConnection();
        newConnection = true;
      }
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inProjId", projId);
      phdAdo.AddInputParameter<int>("inScenId", scenId);
      phdAdo.AddInputParameter<bool>("inAllCases", AllCases);
      // ReportDate is not supplied, so the database decides its value.
      phdAdo.CmdText = "insert into dbo.ProjectScenario(ProjProjectId, CorpScenarioId, AllCases) values(@inProjId, @inScenId, @inAllCases);";
      phdAdo.CmdType = CommandType.Text;
      phdAdo.ExecuteNonQuery();
      // Only a connection opened by this method is closed here, so a caller's open transaction is
      // left as it was.
      if (newConnection)
        phdAdo.closeConnection();
    }

    /// <summary>
    /// Opens no connection of its own. WriteScenario calls it inside its open transaction, right
    /// after the new scenario id is known.
    /// </summary>
    private void AddScenarioLinks(int scenId) {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inScenId", scenId);
      phdAdo.CmdText = "corp.Ins_NewLinkFromScenario";
      phdAdo.CmdType = CommandType.StoredProcedure;

      phdAdo.ExecuteNonQuery();
    }

    /// <summary>
    /// Removes only the project link; the Corp.Scenario row stays.
    /// </summary>
    public void DeleteScenarioFromProject(int projectId, DataRow dr) {
      DeleteProjectScenario(projectId, dr.Field<int>(CorpScenarioIdPos));
      // Delete followed by AcceptChanges removes the row from ScenarioTable outright rather than
      // leaving it marked Deleted.
      dr.Delete();
      ScenarioTable.AcceptChanges();
    }

    /// <summary>
    /// Removes the project link, then sends the scenario itself through corp.Upsert_CorpScenario
    /// with a Delete row action.
    /// </summary>
    public void DeleteScenario(int projectId, DataRow dr) {
      DeleteProjectScenario(projectId, dr.Field<int>(CorpScenarioIdPos));

      // The label and abbreviation are placeholders, because a delete needs only the id and the
      // row action.
      SetupScenarioParameters(dr.Field<int>(CorpScenarioIdPos), "del", "del", RecordStatus.Delete);
      // When no connection was open, DeleteProjectScenario has already ended its own transaction,
      // so this write runs in a second transaction of its own.
      WriteScenario(false, projectId, false);
      dr.Delete();
      ScenarioTable.AcceptChanges();
    }

    /// <summary>
    /// Starts a transaction only when it opened the connection itself, so it can also run inside a
    /// caller's transaction.
    /// </summary>
    private void DeleteProjectScenario(int projId, int scenId) {
      bool newConnection = false;
      try {
        if (phdAdo.State != ConnectionState.Open) {
          phdAdo.openConnection();
          phdAdo.BeginTransaction();
          newConnection = true;
        }

        phdAdo.clearParameters();
        phdAdo.AddInputParameter<int>("inProjId", projId);
        phdAdo.AddInputParameter<int>("inScenId", scenId);
        phdAdo.CmdText = "delete from dbo.ProjectScenario where ProjProjectId = @inProjId and CorpScenarioId = @inScenId;";
        phdAdo.CmdType = CommandType.Text;
        phdAdo.ExecuteNonQuery();

      }
      catch (Exception ex) {
        // Marks the shared transaction as failed before EndTransaction runs in the finally block.
        phdAdo.TransactionError = true;
        throw new Exception(UIResources.ProjScenDeleteFailed, ex);
      }
      finally {
        // Only the method that opened the connection ends the transaction and closes it.
        if (newConnection) {
          phdAdo.EndTransaction();
          phdAdo.closeConnection();
        }
      }
    }

    #endregion Project Scenario

    #region "Scenario"

    /// <summary>
    /// Adds a scenario row to ScenarioTable in memory only; nothing is written to the database.
    /// </summary>
    private DataRow AddNewScenarioRow(int projId, int newId, string newLabel, string newAbbr) {
      // The Abbr column has MaxLength 10, so setting a longer abbreviation on this row throws.
      DataRow dr = ScenarioTable.NewRow();
      //0 - ProjId
      dr.SetField<int>(ProjectIdPos, projId);
      //1 - CorpScenarioPos
      dr.SetField<int>(CorpScenarioIdPos, newId);
      //6 - label
      dr.SetField<string>(CorpScenarioLabelPos, newLabel);
      //7 - Abbr
      dr.SetField<string>(CorpScenarioAbbrPos, newAbbr);
      // 8 - DoNotDelete
      dr.SetField<bool>(CorpScenarioDoNotDeletePos, false);
      //4 - Main Group Id
      dr.SetField<int>(CorpScenarioMainGroupIdPos, 0);

      ScenarioTable.Rows.Add(dr);

      return dr;
    }

    /// <summary>
    /// Expects SetupScenarioParameters to have loaded phdAdo's parameters. Returns the new scenario
    /// id for an insert, or -1 for an update or delete.
    /// </summary>
    int WriteScenario(bool addRow, int projectid, bool fromCopy) {
      string errorMsg;
      int returnVal = -1;

      try {
        phdAdo.openConnection();
        phdAdo.BeginTransaction();

        if (addRow) {
          // The last parameter added is outAutoId, so Count - 1 selects it; with the six
          // parameters from SetupScenarioParameters that is index 5.
          returnVal = phdAdo.ExecuteNonQueryOut("corp.Upsert_CorpScenario", CommandType.StoredProcedure, phdAdo.Command.Parameters.Count - 1);
          // fromCopy skips the default qualifier links; the call passes the id just generated.
          if (!fromCopy)
            AddScenarioLinks(returnVal);

          // The project link is inserted in the same transaction, so a failure rolls back with the
          // scenario insert rather than leaving a scenario with no project.
          AddProjectScenario(projectid, returnVal, false);
        }
        else {
          // For an update or delete, the same procedure runs with the parameters already set, and
          // the row action tells it what to do.
          phdAdo.CmdType = CommandType.StoredProcedure;
          phdAdo.CmdText = "corp.Upsert_CorpScenario";
          phdAdo.ExecuteNonQuery();
        }

      }
      catch (Exception ex) {
        // The error message depends on whether an add or an update failed; the original exception
        // is kept as the inner exception.
        phdAdo.TransactionError = true;
        if (addRow) {
          errorMsg = UIResources.ProjScenAddFailed;
        }
        else {
          errorMsg = UIResources.ProjScenUpdateFailed;
        }
        throw new Exception(errorMsg, ex);
      }
      finally {
        // Runs on success and failure alike; the TransactionError flag set in the catch is what
        // distinguishes the two.
        phdAdo.EndTransaction();
        phdAdo.closeConnection();
      }

      return returnVal;
    }


    /// <summary>
    /// Same as the overload above but links the new scenario to no project. label and abbr only
    /// pick the overload, because the values sent come from the parameters already set.
    /// </summary>
    int WriteScenario(bool addRow, string label, string abbr, bool fromCopy = false) {
      string errorMsg;
      int returnVal = -1;

      try {
        phdAdo.openConnection();
        phdAdo.BeginTransaction();

        if (addRow) {
          // Returns the scope-generated id from outAutoId, the last parameter.
          returnVal = phdAdo.ExecuteNonQueryOut("corp.Upsert_CorpScenario", CommandType.StoredProcedure, phdAdo.Command.Parameters.Count - 1);
          if (!fromCopy)
            AddScenarioLinks(returnVal);
        }
        else {
          phdAdo.CmdType = CommandType.StoredProcedure;
          phdAdo.CmdText = "corp.Upsert_CorpScenario";
          phdAdo.ExecuteNonQuery();
        }
      }
      catch (Exception ex) {
        phdAdo.TransactionError = true;
        if (addRow) {
          errorMsg = UIResources.ProjScenAddFailed;
        }
        else {
          errorMsg = UIResources.ProjScenUpdateFailed;
        }
        throw new Exception(errorMsg, ex);
      }
      finally {
        phdAdo.EndTransaction();
        phdAdo.closeConnection();
      }

      return returnVal;
    }

    /// <summary>
    /// The order of the Add calls matters: WriteScenario reads the last parameter, outAutoId, as
    /// the output. DoNotDelete is always sent as false.
    /// </summary>
    private void SetupScenarioParameters(int newId, string newLabel, string newAbbr, RecordStatus stat) {
      // 0 - newId
      // 1 - label
      // 2 - abbr
      // 3 - Do Not Delete
      // 4 - RowAction
      // 5 - autoId
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inCorpScenarioId", newId);
      phdAdo.AddInputParameter<string>("inLabel", newLabel);
      phdAdo.AddInputParameter<string>("inAbbr", newAbbr);
      phdAdo.AddInputParameter<bool>("inDoNotDelete", false);
      phdAdo.AddInputParameter<int>("inRowAction", (int) stat);
      phdAdo.AddOutputParameter<int>("outAutoId");
    }

    /// <summary>
    /// Checks to see if the label for the scenario already exists, and if so will add a number
    /// after the label and that number will be in the abbr. 
    /// </summary>
    /// <param name="newLabel"></param>
    /// <param name="newAbbr"></param>
    private void CheckLabelMatch(ref string newLabel, ref string newAbbr) {
      // This is not the best way to do this. It would be nice not to have
      // to read the phblScenario table.

      CorpScenarioClass csc = CorpScenarioClass.CorpScenarioClassInstance;
      string label;
      int labelMatch = 0;
      string ndxStr;
      int ndx;
      int maxVal = 0;

      // Loads every scenario into the shared CorpScenarioClass WorkList so the labels can be
      // compared.
      csc.getAll();

      // Counts every label that contains newLabel and keeps the largest number found after its
      // last space.
      for (int i = 0; i < csc.Count; i++) {
        label = csc.WorkList[i].Label;
        // Check if label contains the newLabel
        if (label.Contains(newLabel)) {
          labelMatch++;
          ndx = label.LastIndexOf(" ");
          // Only a space after index 3 counts. Example: for newLabel "Base", the label "Base" has
          // no space and only adds to the match count, while "Base Case 2" has its last space at
          // index 9 and gives the token "2".
          if (ndx > 3) {
            ndxStr = label.Substring(ndx + 1, label.Length - ndx - 1);
            int valOut;
            int val;
            // A token that is not an integer counts as 1, so "Base Case X" pushes maxVal to at
            // least 1.
            if (int.TryParse(ndxStr, out valOut)) {
              val = Convert.ToInt32(ndxStr);
            }
            else
              val = 1;

            if (val > maxVal)
              maxVal = val;
          }
        }
      }

      // With "Base" as the only match, maxVal stays 0 and the result is "Base_1" with " 1" added
      // to the abbreviation; with "Base Case 2" also present the suffix is 3.
      if (labelMatch > 0) {
        newLabel = newLabel + "_" + (maxVal + 1).ToString();
        newAbbr = newAbbr + " " + (maxVal + 1).ToString();
      }

    }

    /// <summary>
    /// Finds the first unused label out of newLabel, newLabel_1, newLabel_2 and so on. newAbbr is
    /// not changed.
    /// </summary>
    private void CheckLabelMatchA(ref string newLabel, ref string newAbbr) {
      CorpScenarioClass csc = CorpScenarioClass.CorpScenarioClassInstance;
      CorpScenarioStruc corpScenario = new CorpScenarioStruc(); // Use for binary search
      string originalLabel;

      int newLabelMatch = 0;
      int itersSoFar = 0;
      bool foundMatch = true;   // Set up a while loop in case "_2" already exists, jump to 3

      // getAll fills the shared WorkList, and the Sort below reorders it in place for
      // BinarySearch.
      csc.getAll();   // Create a sorted and writable List with Label field to use .BinarySearch

      // Sort and BinarySearch both use the element type's default comparison, and the probe struct
      // has only Label set after Clear.
      csc.WorkList.Sort();   // Sort using Label as sorting field
      originalLabel = newLabel;
      // Example: with "Scenario" and "Scenario_1" present, the first probe hits and tries
      // "Scenario_1", which also hits; "Scenario_2" misses and becomes the result.
      while (foundMatch) {
        corpScenario.Clear();
        corpScenario.Label = newLabel;

        if (csc.WorkList.BinarySearch(corpScenario) >= 0) {   // Find a match, add number to label and reset while loop
          newLabelMatch++;
          newLabel = originalLabel + "_" + (newLabelMatch).ToString();
        }
        else {   // We don't have a match, assign newLabel to label and leave while loop
          foundMatch = false;
        }
        // At most Count + 1 probes are made. With N existing labels at most N candidates can be
        // taken, so the cap stops the loop without cutting off a search that would still find a
        // free label.
        if (++itersSoFar > csc.WorkList.Count) {   // Dont want to be in the while loop forever, break
          break;
        }
      }
    }

    #endregion  "Scenario"

    /// <summary>
    /// Perform the adding of a Qualifier and the checking of the maximum length of the name
    /// strings.
    /// <param name="name"></param>
    /// <param name="abbr"></param>
    /// </summary>
    public DataRow AddQualifier(string label, string abbr) {
      // Delegates with an id of 0.
      int id = 0;
      return AddQualifier(id, label, abbr);
    }

    /// <summary>
    /// Inserts one Corp qualifier through the stored procedure and returns a new, empty
    /// qualifiersTable row when an id comes back, or null otherwise.
    /// </summary>
    private DataRow AddQualifier(int corpScenarioId, string label, string abbr) {
      DataRow dr = null;

      // Parameter order matters, because ExecuteNonQueryOut reads the last one, outAutoId at index
      // 6, as the result.
      phdAdo.clearParameters();
      // 0 - CorpQualifierId
      phdAdo.AddInOutputParameter<int>("inQualId", -1);
      // 1 - Label
      phdAdo.AddInputParameter<string>("inLabel", label);
      // 2 - Abbr
      phdAdo.AddInputParameter<string>("inAbbr", abbr);
      // 3 - DoNotDelete
      phdAdo.AddInputParameter<bool>("inDoNotDelete", false);
      // 4 -  Notes
      phdAdo.AddInputParameter<string>("inNotes", "");
      // 5 - RowAction
      phdAdo.AddInOutputParameter<int>("inRowAction", (int) RecordStatus.Insert);
      // 6 - Autoid
      phdAdo.AddOutputParameter<int>("outAutoId");

      try {
        phdAdo.openConnection();
        phdAdo.BeginTransaction();

        // A positive generated id means the insert succeeded.
        if (phdAdo.ExecuteNonQueryOut("dbo.Upsert_CorpQualifer", CommandType.StoredProcedure, phdAdo.Command.Parameters.Count - 1) > 0) {
          // NewRow only creates the row: it is not added to qualifiersTable, and its fields hold
          // column defaults rather than the new qualifier's values.
          dr = qualifiersTable.NewRow();
        }
      }
      catch (Exception ex) {
        // The connection is still ended and closed by the finally block after this throw.
        throw new Exception("Unable to add Qualifier.", ex);
      }
      finally {
        phdAdo.EndTransaction();
        phdAdo.closeConnection();
      }

      return dr;
    }

    /// <summary>
    /// Only marks the row. It stays in the table, and SaveQualifiers later sends the Delete status
    /// as the row action.
    /// </summary>
    public void DeleteQualifierFromScenario(DataRow dr) {
      if (dr == null) {
        throw new Exception("Attempt to delete a row from a null Data Table.");
      }
      else {
        dr.SetField<int>(CorpQualifierStatusPos, (int) RecordStatus.Delete);
      }
    }

    /// <summary>
    /// Adds a qualifier link row to qualifiersTable in memory, at sequence 1 with Insert status and
    /// SysId -1. Unlike the Lb version it does no duplicate check and does not shift other
    /// sequences.
    /// </summary>
    public DataRow AddQualiferToScenario(int corpScenarioId, int corpQualifierId,
      int qualiferTypeId) {
      DataRow dr = qualifiersTable.NewRow();
      CorpQualifierClass cq = CorpQualifierClass.CorpQualifierClassInstance;

      // 0 - CorpQualifierId
      CorpQualifierStruc cqs = new CorpQualifierStruc();
      // The qualifier class is a shared instance, so Clear runs first and WorkList holds only this
      // lookup's result.
      cqs.CorpQualifierId = corpQualifierId;
      cq.Clear();
      cq.getByPk(cqs);
      // An id that is not in the database throws before any row is added.
      if (cq.WorkList.Count < 1) {
        throw new Exception("Invalid Qualifier Id was input, cannot locate Qualifier data.");
      }

      // 1 - name
      dr.SetField<string>(CorpQualifierLabelPos, cq.WorkList[0].Label);
      // 2 - abbr
      dr.SetField<string>(CorpQualifierAbbrPos, cq.WorkList[0].Abbr);
      // 3 - DoNotDelete
      dr.SetField<bool>(CorpQualifierDoNotDeletePos, false);
      // 0 - CorpQualifierId
      dr.SetField<int>(CorpQualifierIdPos, corpQualifierId);
      // 4 - Scenario Id
      dr.SetField<int>(CorpQualifierCorpScenarioIdPos, corpScenarioId);
      // 5 - Qualifier Type Id
      dr.SetField<int>(CorpQualifierCorpQualifierTypeIdPos, qualiferTypeId);
      // 6 - Qualifier Sequence
      dr.SetField<int>(CorpQualifierQualifierSequencePos, 1);
      // 7 - Status
      dr.SetField<int>(CorpQualifierStatusPos, (int) RecordStatus.Insert);
      // 8 - SysId
      dr.SetField<int>(CorpQualifierSysIdPos, -1);

      // The row is added with Added row state; its Status column, not the row state, tells
      // SaveQualifiers what to write.
      qualifiersTable.Rows.Add(dr);

      return dr;
    }

    /// <summary>
    /// Returns true when QualifiersLbTable already has a row for this scenario, type and qualifier.
    /// Rows marked for delete in Status are still present, so they also count.
    /// </summary>
    public bool IsDuplicateQualifierLb(int corpScenarioId, int corpQualifierId,
      int qualiferTypeId) {
      bool dup = false;
      // All three values are integers, so the filter needs no quoting.
      string find = "CorpScenarioId = " + corpScenarioId.ToString() + " and CorpQualifierTypeId = " + qualiferTypeId.ToString() + " and corpQualifierId = " + corpQualifierId.ToString();
      DataRow[] dr = QualifiersLbTable.Select(find);

      if (dr.Length > 0)
        dup = true;

      return dup;
    }

    /// <summary>
    /// Adds a qualifier to the listbox tables at sequence 1, pushes the type's other qualifiers
    /// down one place, and keeps all pending work in the Status column only.
    /// </summary>
    public DataRow AddQualiferToScenarioLb(int corpScenarioId, int corpQualifierId,
      int qualiferTypeId) {

      DataRow dr = QualifiersLbTable.NewRow();
      CorpQualifierClass cq = CorpQualifierClass.CorpQualifierClassInstance;

      // 0 - CorpQualifierId
      CorpQualifierStruc cqs = new CorpQualifierStruc();
      cqs.CorpQualifierId = corpQualifierId;
      cq.Clear();
      // Fails if the qualifier id does not exist, then if it is already linked, and in both cases
      // before any row is touched.
      cq.getByPk(cqs);
      if (cq.WorkList.Count < 1) {
        throw new Exception("Invalid Qualifier Id was input, cannot locate Qualifier data.");
      }

      if (IsDuplicateQualifierLb(corpScenarioId, corpQualifierId, qualiferTypeId)) {
        throw new Exception("Duplicate Qualifier, The Qualifier already exists in this Scenario for this Type of Qualifier.");
      }

      // Here we need to locate all lowest numbered qualifiers of the type, and if the sequence is zero
      // increment them, then the newly added qualifier. We only increment the 1 since the Qualifierss at 
      // Zero will be readded as kind:=dependent on that qualifier. Now I'm thinking there should be an
      // explcicit indicator of that.
      // Find the lowest number across all the qualifier Types. We need to increment the lowest, then the
      // next lowest, etc.
      int qualSeq;

      // Does a newly add zero a second zero if a zero is already in the table.
      for (int i = QualifiersLbTable.Rows.Count - 1; i >= 0; i--) {
        // Every row of this type moves down one place. Example: sequences 1 and 2 become 2 and 3,
        // and the new row takes 1.
        if (QualifiersLbTable.Rows[i].Field<int>(CorpQualifierCorpQualifierTypeIdPos) == qualiferTypeId) {
          // The table holds one scenario's rows after LoadQualifiersLb, so matching on type alone
          // selects that scenario's qualifiers of the type.
          qualSeq = QualifiersLbTable.Rows[i].Field<int>(CorpQualifierQualifierSequencePos);
          qualSeq += 1;
          QualifiersLbTable.Rows[i].SetField<int>(CorpQualifierQualifierSequencePos, qualSeq);
          // A pending insert or delete keeps its status; only a saved row becomes a change.
          if (QualifiersLbTable.Rows[i].Field<int>(CorpQualifierStatusPos) == (int) RecordStatus.Clean)
            QualifiersLbTable.Rows[i].SetField<int>(CorpQualifierStatusPos, (int) RecordStatus.Change);
        }
      }


      // 1 - name
      dr.SetField<string>(CorpQualifierLabelPos, cq.WorkList[0].Label);
      // 2 - abbr
      dr.SetField<string>(CorpQualifierAbbrPos, cq.WorkList[0].Abbr);
      // 3 - DoNotDelete
      dr.SetField<bool>(CorpQualifierDoNotDeletePos, false);
      // 0 - CorpQualifierId
      dr.SetField<int>(CorpQualifierIdPos, corpQualifierId);
      // 4 - Scenario Id
      dr.SetField<int>(CorpQualifierCorpScenarioIdPos, corpScenarioId);
      // 5 - Qualifier Type Id
      dr.SetField<int>(CorpQualifierCorpQualifierTypeIdPos, qualiferTypeId);
      // 6 - Qualifier Sequence
      dr.SetField<int>(CorpQualifierQualifierSequencePos, 1);
      // 7 - Status
      dr.SetField<int>(CorpQualifierStatusPos, (int) RecordStatus.Insert);
      // 8 - SysId
      dr.SetField<int>(CorpQualifierSysIdPos, -1);

      QualifiersLbTable.Rows.Add(dr);
      // AcceptChanges resets every DataRow state to Unchanged. The Insert and Change markers live
      // only in the Status column, which is what fillLinkTableLb reads.
      QualifiersLbTable.AcceptChanges();


      return dr;
    }

    /// <summary>
    /// Sends one row to dbo.Upsert_ScenarioQualifierLink with its stored sequence and its Status as
    /// the row action. It opens no connection, so SaveQualifiers must have one open.
    /// </summary>
    private void WriteScenarioQualifierLink(DataRow dr, int ndx) {
      // chec if we have a new qualifier Sequence Number.
      int corpScenarioId, corpQualifierId, qualTypeId;

      corpScenarioId = dr.Field<int>(CorpQualifierCorpScenarioIdPos);
      corpQualifierId = dr.Field<int>(CorpQualifierIdPos);
      qualTypeId = dr.Field<int>(CorpQualifierCorpQualifierTypeIdPos);

      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inCorpScenarioId", dr.Field<int>(CorpQualifierCorpScenarioIdPos));
      phdAdo.AddInputParameter<int>("inCorpQualifierId", dr.Field<int>(CorpQualifierIdPos));
      phdAdo.AddInputParameter<int>("inCorpQualifierTypeId", dr.Field<int>(CorpQualifierCorpQualifierTypeIdPos));
      phdAdo.AddInputParameter<int>("inQualifierSequence", dr.Field<int>(CorpQualifierQualifierSequencePos));
      // The Status values double as row actions for the procedure: Insert, Change, Delete or
      // Clean.
      phdAdo.AddInputParameter<int>("inRowAction", dr.Field<int>(CorpQualifierStatusPos));
      phdAdo.AddOutputParameter<int>("outAutoId");
      phdAdo.CmdType = CommandType.StoredProcedure;
      phdAdo.CmdText = "dbo.Upsert_ScenarioQualifierLink";
      try {
        // A failure is rethrown with its own message and the original kept as the inner exception.
        phdAdo.ExecuteNonQuery();
      }
      catch (Exception ex) {
        throw new Exception("Adding Scenario Qualifier Link failed.", ex);
      }
    }

    /// <summary>
    /// Save the scenario Qualifer data to the database
    /// </summary>
    public void SaveQualifiers() {
      // workQualType starts at 0, which matches no loaded type, because types above 0 are the only
      // ones selected.
      int ndx = 0, curQualTypeId;
      int workQualType = 0;
      try {
        phdAdo.openConnection();

        // Opens the connection without a transaction, so each link is written on its own, and a
        // failure partway leaves the earlier writes in place.
        for (int i = 0; i < QualifierTable.Rows.Count; i++) {
          curQualTypeId = QualifierTable.Rows[i].Field<int>(CorpQualifierCorpQualifierTypeIdPos);
          // ndx restarts at 1 whenever the type changes. This needs rows grouped by type, as
          // statement 3's ORDER BY gives them.
          if (curQualTypeId != workQualType) {
            ndx = 1;
            workQualType = curQualTypeId;
          }
          WriteScenarioQualifierLink(QualifierTable.Rows[i], ndx);
          // Deleted rows do not advance ndx. Example: types 2, 2 (deleted), 2, 5 give ndx values
          // 1, 2, 2, 1.
          if (QualifierTable.Rows[i].Field<int>(CorpQualifierStatusPos) != (int) RecordStatus.Delete) {
            ndx++;
          }
        }
      }
      catch (Exception ex) {
        throw new Exception("Unable to save the Qualifier changes.", ex);
      }
      finally {
        phdAdo.closeConnection();

      }
    }

    /// <summary>
    /// Copies every existing AddCasesTable row once for each linked member scenario, replacing only
    /// the scenario id.
    /// </summary>
    void AddMembers(List<int> members) {
      DataRow newRow;
      DataRow curRow;
      // The count is taken before the loop, so copies added here are not copied again. Example: 2
      // rows and members 7 and 9 give 2 + 4 = 6 rows.
      int rowCount = AddCasesTable.Rows.Count;

      for (int i = 0; i < members.Count; i++) {
        for (int j = 0; j < rowCount; j++) {
          newRow = AddCasesTable.NewRow();
          curRow = AddCasesTable.Rows[j];
          newRow[0] = curRow[0];
          newRow[1] = members[i];
          newRow[2] = curRow[2];
          newRow[3] = curRow[3];
          AddCasesTable.Rows.Add(newRow);
        }
      }


    }

    /// <summary>
    /// Reads the scenario id from the first AddCasesTable row, so that table must already hold at
    /// least one row.
    /// </summary>
    List<int> GetLinkedMemebers() {
      List<int> ids = new List<int>();
      int scenId;
      DataRow firstRow = AddCasesTable.Rows[0];
      scenId = firstRow.Field<int>(1);

      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inScenId", scenId);
      phdAdo.CmdType = CommandType.StoredProcedure;
      phdAdo.CmdText = "corp.LinkedScenarioMembers";

      try {
        phdAdo.openConnection();
        // Collects the first column of each row returned by corp.LinkedScenarioMembers as an
        // integer id.
        phdAdo.ExecuteReader();
        while (phdAdo.Read()) {
          ids.Add(phdAdo.GetInt32(0));
        }
      }
      catch (Exception ex) {
        throw new Exception("Unable to load Linked Scenario Membership.", ex);
      }
      finally {
        if (phdAdo.State != ConnectionState.Closed) {
          phdAdo.closeConnection();
        }
      }
      return ids;
    }

    /// <summary>
    /// rows selected from the ListView that need to be deleted.
    /// </summary>
    /// <param name="rows"></param>
    public void DeleteCases(DataRow[] rows, int projId, int scenId) {
      // Removes the selected cases from the scenario, and from every scenario linked to it, in one
      // table call.
      DataRow dr;
      List<int> members;
      LinkedScenariosClass lsc = LinkedScenariosClass.LinkedScenariosClassInstance;


      // Holds only this call's rows.
      AddCasesTable.Rows.Clear();
      for (int i = 0; i < rows.Length; i++) {
        dr = AddCasesTable.NewRow();
        dr.SetField<int>(0, projId);
        dr.SetField<int>(1, scenId);
        dr.SetField<int>(2, rows[i].Field<int>(1));
        // Every row is sent with the Insert action to cases.Delete_CaseScenario; the procedure
        // name decides that they are removed.
        dr.SetField<int>(3, (int) RecordStatus.Insert);
        AddCasesTable.Rows.Add(dr);
      }

      try {
        // With no selected rows, Rows[0] throws inside the try, so an empty selection surfaces as
        // the "Deleting Cases" exception.
        members = lsc.GetLinkedMemebers(AddCasesTable.Rows[0].Field<int>(1));

        // Copies for linked scenarios are added only when there are members.
        if (members.Count > 0)
          AddMembers(members);


        phdAdo.openConnection();

        // The whole table goes in one call; no transaction is started here.
        phdAdo.IUD_Table("cases.Delete_CaseScenario", "inTable", AddCasesTable, false);
      }
      catch (Exception ex) {
        throw new Exception("Deleting Cases to the Scenario failed.", ex);
      }
      finally {
        if (phdAdo.State != ConnectionState.Closed) {
          phdAdo.closeConnection();
        }
      }

    }
    /// <summary>
    /// Add a project Row to the Projects table. There is an error trap in case there is
    /// a problem adding it to the table.
    /// </summary>
    public DataRow AddProject(bool autoSave = false) {
      // The default name comes from the resources. Matches are counted case-insensitively by
      // substring.
      string newLabel = UIResources.ProjScenNewProject;
      // idNum starts at 1 and grows by one for each match, so with no matches the label ends in "
      // 1" and with two matches it ends in " 3".
      int idNum = 1;
      DataRow dr;
      // check for a number on the end of Label
      for (int i = 0; i < projectTable.Rows.Count; i++) {
        if (projectTable.Rows[i].Field<string>(ProjectLabelPos).ToUpper().Contains(newLabel.ToUpper())) {
          // We found that the new project name already exists, check if number exists
          idNum++;
        }
      }

      // idNum is at least 1, so a number is appended in every case.
      if (idNum > 0) {
        newLabel = newLabel.Trim() + " " + idNum.ToString();
      }


      // A new project gets id -1 and Insert status, and every other column takes its default
      // (MainGroupId 0 and the PW rates).
      dr = projectTable.NewRow();
      dr.SetField<int>(ProjectIdPos, -1);
      dr.SetField<string>(ProjectLabelPos, newLabel);
      dr.SetField<int>(ProjectStatusPos, (int) RecordStatus.Insert);
      projectTable.Rows.Add(dr);

      // With autoSave the row is written at once. AcceptChanges then commits the row state of
      // every row in projectTable, not just this one.
      if (autoSave) {
        SaveProject(dr);
        dr.SetField<int>(ProjectStatusPos, (int) RecordStatus.Clean);
        projectTable.AcceptChanges();
      }
      return dr;
    }

    /// <summary>
    /// Update the label on the Project table and set it for needing an update.
    /// </summary>
    /// <param name="idNum"></param>
    /// <param name="newLabel"></param>
    /// <param name="dr"></param>
    public void UpdateProjectLabel(string newLabel, DataRow dr, bool autoSave = false) {

      // Sets the label, and marks the row for update when autoSave is false.
      dr.SetField<string>(ProjectLabelPos, newLabel);
      // A row that is not yet saved keeps Insert so it is still inserted rather than updated.
      if (dr.Field<int>(ProjectStatusPos) != (int) RecordStatus.Insert)
        dr.SetField<int>(ProjectStatusPos, (int) RecordStatus.Change);

      if (autoSave) {
        SaveProject(dr);
        dr.SetField<int>(ProjectStatusPos, (int) RecordStatus.Clean);
        projectTable.AcceptChanges();
      }

    }

    public void DeleteProject(DataRow dr, bool autoSave = false) {
      // The row stays in projectTable with Delete status; even with autoSave it is not removed
      // from the table.
      dr.SetField<int>(ProjectStatusPos, (int) RecordStatus.Delete);
      if (autoSave) {
        SaveProject(dr);
        projectTable.AcceptChanges();
      }
    }

    /// <summary>
    /// Writes one project row through ProjectPropertiesClass.setById, choosing insert, update or
    /// delete from the row's Status.
    /// </summary>
    public void SaveProject(DataRow dr) {
      ProjectPropertiesClass pp = ProjectPropertiesClass.ProjectPropertiesClassInstance;
      ProjectPropertiesStruc par = new ProjectPropertiesStruc();
      // make a temp Table and add this row and save it.
      DataTable dt = projectTable.Clone();
      // The copy goes into a schema-only clone of projectTable, so the original row's state is not
      // touched while the values are read.
      DataRow drNew = dt.NewRow();
      for (int i = 0; i < dt.Columns.Count; i++) {
        drNew[i] = dr[i];
      }

      dt.Rows.Add(drNew);

      try {
        // Example: an Insert row goes out with id -1, and a positive id in the returned struct is
        // written back to the original row.
        if (drNew.Field<int>(ProjectStatusPos) == (int) RecordStatus.Insert) {
          par.ProjProjectId = -1;
          par.Label = drNew.Field<string>(ProjectLabelPos);
          par.Status = RecordStatus.Insert;
          par = pp.setById(par);
          // The id goes into dr, not the copy, so the table row shown to the user carries the new
          // database id.
          if (par.ProjProjectId > 0) {
            // update the ProjectId.
            dr.SetField<int>(ProjectIdPos, par.ProjProjectId);
          }
        }
        else if (drNew.Field<int>(ProjectStatusPos) == (int) RecordStatus.Change) {
          // An update sends the existing id and the new label.
          par.ProjProjectId = drNew.Field<int>(ProjectIdPos);
          par.Label = drNew.Field<string>(ProjectLabelPos);
          // write update
          par.Status = RecordStatus.Change;
          pp.setById(par);
        }
        else {
          // Delete, one needs to delete the BlindTable first.
          par.ProjProjectId = drNew.Field<int>(ProjectIdPos);
          // Every status other than Insert and Change takes this branch and is sent as a delete.
          par.Status = RecordStatus.Delete;
          pp.setById(par);
        }
      }
      catch (Exception ex) {
        throw new Exception("Update of Project failed.", ex);
      }
    }

    /// <summary>
    /// Sends the whole projectTable in one IUD call inside a transaction.
    /// </summary>
    public void SaveProjects() {
      // We need to Save any projects that need to be saved.
      try {
        phdAdo.openConnection();
        phdAdo.BeginTransaction();

        // Each row's Status column travels with the table.
        phdAdo.IUD_Table("dbo.IUD_ProjProject", "inTable", projectTable, true);
      }
      catch (Exception ex) {
        phdAdo.TransactionError = true;
        throw new Exception("Update of Project failed.", ex);
      }
      finally {
        if (phdAdo.State != ConnectionState.Closed) {
          phdAdo.EndTransaction();
          phdAdo.closeConnection();
        }
      }
    }

    /// <summary>
    /// Updates only the scenario's label and abbreviation, in a transaction of its own.
    /// </summary>
    public void SaveScenario(DataRow dr) {
      // The abbreviation is trimmed before its length is checked.
      string abbr = dr.Field<string>(CorpScenarioAbbrPos).Trim();

      // An abbreviation longer than 10 characters is cut to its first 9; one of exactly 10 is
      // kept.
      if (abbr.Length > 10)
        abbr = abbr.Substring(0, 9);
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inScenId", dr.Field<int>(CorpScenarioIdPos));
      phdAdo.AddInputParameter<string>("inLabel", dr.Field<string>(CorpScenarioLabelPos).Trim());
      phdAdo.AddInputParameter<string>("inAbbr", abbr);
      phdAdo.CmdType = CommandType.Text;
      phdAdo.CmdText = @"update Corp.Scenario 
            set Label = @inLabel, Abbr = @inAbbr
          where (CorpScenarioId = @inScenId);";
      try {
        phdAdo.openConnection();
        phdAdo.BeginTransaction();
        phdAdo.ExecuteNonQuery();
      }
      catch (Exception ex) {
        phdAdo.TransactionError = true;
        throw new Exception("Update of Corp. Scenario failed.", ex);
      }
      finally {
        if (phdAdo.State != ConnectionState.Closed) {
          phdAdo.EndTransaction();
          phdAdo.closeConnection();
        }

      }
    }

    #region Private

    /// <summary>
    /// Build up all the tables
    /// </summary>
    protected override void MakeTables() {
      // Each of the first four calls creates a fresh table; MakeCaseTable reuses CasesDt if it
      // already exists.
      MakeProjectTable();

      BuildProjectScenarioTable();

      MakeQualifierTypeTable();

      MakeQualifierTable();

      MakeCaseTable();
    }

    /// <summary>
    /// Just a simple header table with one column, the ID.
    /// </summary>
    private void MakeHeaderTable() {
      // The header has one row with id 0, which is the default MainGroupId of every project row.
      MainGroupHeader = new DataTable("Header");
      DataColumn idCol = new DataColumn("MainGroupId", Type.GetType("System.Int32"));
      MainGroupHeader.Columns.Add(idCol);
      idCol = new DataColumn("Main Group", Type.GetType("System.String"));
      MainGroupHeader.Columns.Add(idCol);

      DataRow header = MainGroupHeader.NewRow();

      // The header label comes from the resources.
      header[0] = 0;
      header[1] = UIResources.ProjScenMainHeader;
      MainGroupHeader.Rows.Add(header);
    }

    /// <summary>
    /// Table to show select Scenarios.
    /// </summary>
    private void MakeProjectTable() {
      // Column order fixes the position fields: 0 MainGroupId, 1 ProjProjectId, 2 Label, 3 to 6
      // the integer settings, 7 to 16 PWA to PWJ, and 17 Status.
      projectTable = new DataTable("Projects");

      DataColumn pos = new DataColumn("MainGroupId", Type.GetType("System.Int32"));
      pos.DefaultValue = 0;
      projectTable.Columns.Add(pos);

      pos = new DataColumn("ProjProjectId", Type.GetType("System.Int32"));
      projectTable.Columns.Add(pos);
      // The position fields are set as columns are added, so ProjectLabelPos and ProjectStatusPos
      // are right only after this method has run.
      ProjectIdPos = 1;

      pos = new DataColumn("Label", Type.GetType("System.String"));
      projectTable.Columns.Add(pos);
      ProjectLabelPos = 2;

      // CashAccural
      pos = new DataColumn("DiscountMethod", Type.GetType("System.Int32"));
      pos.DefaultValue = 2;
      projectTable.Columns.Add(pos);
      //Discounting
      pos = new DataColumn("NumberCompound", Type.GetType("System.Int32"));
      pos.DefaultValue = 0;
      projectTable.Columns.Add(pos);
      // EconomicBasis
      pos = new DataColumn("FiscalEco", Type.GetType("System.Int32"));
      pos.DefaultValue = 0;
      projectTable.Columns.Add(pos);
      // NumberOfDiscounts;
      pos = new DataColumn("EndMonthEco", Type.GetType("System.Int32"));
      pos.DefaultValue = 0;
      projectTable.Columns.Add(pos);

      // pw default values.
      pos = new DataColumn("PWA", Type.GetType("System.Double"));
      // The default present-worth rates rise from 0.05 to 0.5 in steps of 0.05.
      pos.DefaultValue = 0.05;
      projectTable.Columns.Add(pos);
      pos = new DataColumn("PWB", Type.GetType("System.Double"));
      pos.DefaultValue = 0.1;
      projectTable.Columns.Add(pos);
      pos = new DataColumn("PWC", Type.GetType("System.Double"));
      pos.DefaultValue = 0.15;
      projectTable.Columns.Add(pos);
      pos = new DataColumn("PWD", Type.GetType("System.Double"));
      pos.DefaultValue = 0.20;
      projectTable.Columns.Add(pos);
      pos = new DataColumn("PWE", Type.GetType("System.Double"));
      pos.DefaultValue = 0.25;
      projectTable.Columns.Add(pos);
      pos = new DataColumn("PWF", Type.GetType("System.Double"));
      pos.DefaultValue = 0.3;
      projectTable.Columns.Add(pos);
      pos = new DataColumn("PWG", Type.GetType("System.Double"));
      pos.DefaultValue = 0.35;
      projectTable.Columns.Add(pos);
      pos = new DataColumn("PWH", Type.GetType("System.Double"));
      pos.DefaultValue = 0.4;
      projectTable.Columns.Add(pos);
      pos = new DataColumn("PWI", Type.GetType("System.Double"));
      pos.DefaultValue = 0.45;
      projectTable.Columns.Add(pos);
      pos = new DataColumn("PWJ", Type.GetType("System.Double"));
      pos.DefaultValue = 0.5;
      projectTable.Columns.Add(pos);

      pos = new DataColumn("Status", Type.GetType("System.Int32"));
      pos.DefaultValue = (int) RecordStatus.Clean;
      projectTable.Columns.Add(pos);
      // Status is the last column, so its index is Count - 1, which is 17.
      ProjectStatusPos = projectTable.Columns.Count - 1;
    }


    /// <summary>
    /// Busness Model Scenarios
    /// </summary>
    private void BuildProjectScenarioTable() {
      // This is BlindDt, the project-scenario table. Its column order matches the CorpScenario
      // position constants, with AllCases at index 9.
      BlindDt = new DataTable("Scenarios");

      DataColumn id = new DataColumn("ProjProjectId", Type.GetType("System.Int32"));
      BlindDt.Columns.Add(id);

      id = new DataColumn("CorpScenarioId", Type.GetType("System.Int32"));
      BlindDt.Columns.Add(id);

      // Do not need to add the MaxEcoYears or the NumberMonthsEco
      id = new DataColumn("DiscountFactor", Type.GetType("System.Double"));
      id.DefaultValue = 0.0d;
      BlindDt.Columns.Add(id);

      id = new DataColumn("ReportDate", Type.GetType("System.DateTime"));
      // A DefaultValue is fixed when it is set, so every new row gets the time this table was
      // built, not the time the row was added.
      id.DefaultValue = DateTime.Now;
      BlindDt.Columns.Add(id);

      id = new DataColumn("MaxEcoYears", Type.GetType("System.Int32"));
      id.DefaultValue = 50;
      BlindDt.Columns.Add(id);

      id = new DataColumn("NumberMonthsEco", Type.GetType("System.Int32"));
      id.DefaultValue = 0;
      BlindDt.Columns.Add(id);

      id = new DataColumn("Label", Type.GetType("System.String"));
      BlindDt.Columns.Add(id);

      id = new DataColumn("Abbr", Type.GetType("System.String"));
      // Values longer than 10 characters are rejected when they are set on a row.
      id.MaxLength = 10;
      BlindDt.Columns.Add(id);

      id = new DataColumn("DoNotDelete", Type.GetType("System.Boolean"));
      id.DefaultValue = 0;
      BlindDt.Columns.Add(id);

      // AllCases sits at AllCasesPos, 9.
      id = new DataColumn("AllCases", Type.GetType("System.Boolean"));
      id.DefaultValue = 0;
      BlindDt.Columns.Add(id);
    }

    #region QualifierTypeQualifier

    protected void MakeQualifierTypeTable() {
      qualifierTypes = new DataTable("QualifierType");

      DataColumn col = new DataColumn("CorpQualifierTypeId", Type.GetType("System.Int32"));
      qualifierTypes.Columns.Add(col);
      col = new DataColumn("Type Name", Type.GetType("System.String"));
      qualifierTypes.Columns.Add(col);
      col = new DataColumn("DoNotDelete", Type.GetType("System.Boolean"));
      col.DefaultValue = 0;
      qualifierTypes.Columns.Add(col);
      // Index 3 is what BuildDataSet and QuailifierRelations use.
      col = new DataColumn("CorpScenarioId", Type.GetType("System.Int32"));
      col.DefaultValue = 0;
      qualifierTypes.Columns.Add(col);
    }

    /// <summary>
    /// Same layout as QualifiersLbTable and statement 3, so the CorpQualifier position constants
    /// work for both tables.
    /// </summary>
    protected void MakeQualifierTable() {
      qualifiersTable = new DataTable("Qualifiers");

      DataColumn col = new DataColumn("CorpQualifierId", Type.GetType("System.Int32"));
      qualifiersTable.Columns.Add(col);
      col = new DataColumn("Name", Type.GetType("System.String"));
      qualifiersTable.Columns.Add(col);
      col = new DataColumn("Abbr", Type.GetType("System.String"));
      qualifiersTable.Columns.Add(col);
      col = new DataColumn("DoNotDelete", Type.GetType("System.Boolean"));
      col.DefaultValue = 0;
      qualifiersTable.Columns.Add(col);
      col = new DataColumn("CorpScenarioId", Type.GetType("System.Int32"));
      col.DefaultValue = 0;
      qualifiersTable.Columns.Add(col);
      col = new DataColumn("CorpQualifierTypeId", Type.GetType("System.Int32"));
      col.DefaultValue = 0;
      qualifiersTable.Columns.Add(col);
      col = new DataColumn("QualifierSequence", Type.GetType("System.Int32"));
      col.DefaultValue = 0;
      qualifiersTable.Columns.Add(col);
      // New rows start as Clean, which marks them as needing no write.
      col = new DataColumn("Status", Type.GetType("System.Int32"));
      col.DefaultValue = RecordStatus.Clean;
      qualifiersTable.Columns.Add(col);
      col = new DataColumn("SysId", Type.GetType("System.Int32"));
      qualifiersTable.Columns.Add(col);
    }
    /// <summary>
    /// Gets all the qualifiers that are not in a scenario, but in the qualifiers.
    /// </summary>
    public phdBaseListCl<CorpQualifierStruc> getAllQualifiers(int scenId, int qualTypeId) {
      // Returns the qualifiers with an id above 1 that are not yet linked to this scenario under
      // this type, ordered by label.
      CorpQualifierStruc cqs = new CorpQualifierStruc();
      phdBaseListCl<CorpQualifierStruc> pl = new phdBaseListCl<CorpQualifierStruc>();
      string sqlStr, cType;

      sqlStr = phdAdo.CmdText;
      cType = phdAdo.CmdType.ToString();

      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inScenId", scenId);
      phdAdo.AddInputParameter<int>("inQualTypeId", qualTypeId);

      // The NOT EXISTS runs once for each qualifier and checks both the scenario and the type, so
      // a qualifier already linked under another type is still listed.
      phdAdo.CmdText = @"select cq.CorpQualifierId, cq.Label,cq.Abbr, cq.DoNotDelete, cq.Notes
          from Corp.Qualifier cq
          where cq.CorpQualifierId > 1 and 
          not exists(
            select * 
            from Corp.ScenarioQualifierLink csql 
              inner join Corp.Scenario cs on 
            cs.CorpScenarioId = csql.CorpScenarioId and 
            cs.CorpScenarioId = @inScenId and 
            csql.CorpQualifierTypeId = @inQualTypeId and 
            csql.CorpQualifierId = cq.CorpQualifierId)
          order by cq.Label;";

      phdAdo.CmdType = CommandType.Text;


      try {
        phdAdo.openConnection();
        phdAdo.ExecuteReader();
        while (phdAdo.Read()) {
          cqs = fillWorkStructB();
          pl.AddFromRead(cqs);
        }
      }
      catch (Exception ex) {
        throw new Exception("Unable to load Qualifiers.", ex);
      }
      finally {
        if (phdAdo.State != ConnectionState.Closed)
          phdAdo.closeConnection();
      }
      return pl;
    }

    /// <summary>
    /// Reads the current reader row by position in the select's column order and trims the three
    /// strings.
    /// </summary>
    private CorpQualifierStruc fillWorkStructB() {
      return new CorpQualifierStruc() {
        CorpQualifierId = phdAdo.GetInt32(0),
        Label = phdAdo.GetString(1).Trim(),
        Abbr = phdAdo.GetString(2).Trim(),
        DoNotDelete = phdAdo.GetBoolean(3),
        Notes = phdAdo.GetString(4).Trim()
      };
    }

    #endregion

    #endregion

    #region Load Listboxes

    /// <summary>
    /// BuildTables replaces the listbox DataSet and all three tables, so earlier listbox rows and
    /// pending changes are dropped.
    /// </summary>
    public void LoadScenariosLb() {
      BuildTables();

      LoadScenarioLbData();
    }

    // -------------------------------------------
    // For project portion of the load
    protected void LoadScenarioLbData() {
      // Loads every Corp.Scenario row with no project filter; the leading literals fill the
      // project and settings positions.
      string laodStmt = @"select 0, cs.CorpScenarioId, 0, 
                 getDate(), 0, 0, 
                 cs.Label, cs.Abbr, cs.DoNotDelete
          from Corp.Scenario cs;";

      phdAdo.clearParameters();
      phdAdo.CmdType = CommandType.Text;
      try {
        phdAdo.openConnection();

        // 1 - Scenario
        phdAdo.CmdText = laodStmt;

        adapter.Fill(ScenarioLbTable);

      }
      catch (Exception ex) {
        throw new Exception(UIResources.ProjScenLoadFailed, ex);
      }
      finally {
        if (phdAdo.State != ConnectionState.Closed) {
          phdAdo.closeConnection();
        }
      }
    }

    /// <summary>
    /// Types first and then qualifiers, both for the same scenario.
    /// </summary>
    public void LoadTypesAndQualifierLb(int scenId) {
      LoadQualifierTypeLb(scenId);
      LoadQualifiersLb(scenId);
    }

    /// <summary>
    /// Uses the same statement 2 as LoadQualifierType but fills the listbox table.
    /// </summary>
    public void LoadQualifierTypeLb(int scenId) {
      SetupLoadQualTypes(scenId);
      QualifierTypesLbTable.Rows.Clear();
      phdAdo.SetInputParameter<int>("inScenId", scenId);
      adapter.Fill(QualifierTypesLbTable);
    }

    /// <summary>
    /// Uses statement 3, so rows come ordered by type and sequence; AddQualiferToScenarioLb then
    /// adds rows after them.
    /// </summary>
    public void LoadQualifiersLb(int scenId) {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inScenId", scenId);

      adapter.SelectCommand = (SqlCommand) phdAdo.Command;
      adapter.SelectCommand.CommandType = CommandType.Text;
      adapter.SelectCommand.CommandText = grpSelectStatments[3].ToString();


      // Clearing discards any unsaved Status changes in the listbox qualifiers.
      QualifiersLbTable.Rows.Clear();
      adapter.Fill(QualifiersLbTable);
    }

    #endregion Load Listboxes

    #region SaveScenario
    /// <summary>
    /// Opens the connection and transaction first, so updateScenarioRow and SaveQualifiersLb, which
    /// opens only when closed, run in this one transaction.
    /// </summary>
    public void SaveScenarioLb(DataRow dr) {
      try {
        phdAdo.openConnection();
        phdAdo.BeginTransaction();



        // The scenario row is written before its qualifier links.
        updateScenarioRow(dr);
        SaveQualifiersLb();
      }
      catch (Exception ex) {
        phdAdo.TransactionError = true;
        throw new Exception("Saving the Scenario failed.", ex);
      }
      finally {
        phdAdo.EndTransaction();
        phdAdo.closeConnection();
      }
      // Reached only on success, because the catch rethrows.
      updateScenarioId = 0;
    }
    #endregion SaveScenario

    #region SaveQualifiersLb

    /// <summary>
    /// Writes the listbox qualifier links, renumbers their sequences and refreshes the has-data
    /// flags, then empties the work table.
    /// </summary>
    public void SaveQualifiersLb() {
      bool newConnection = false;
      // An empty table returns at once, and qualTypeList is not rebuilt.
      if (QualifiersLbTable.Rows.Count <= 0)
        return;

      DataTable linkTable = MakeLinkTable();

      try {
        // When SaveScenarioLb has already opened the connection, this joins its transaction and
        // leaves ending it to the caller.
        if (phdAdo.State != ConnectionState.Open) {
          phdAdo.openConnection();
          phdAdo.BeginTransaction();
          newConnection = true;
        }
        // fillLinkTableLb also deletes the links marked Delete, sets updateScenarioId and rebuilds
        // qualTypeList, and all three are needed by the calls below.
        fillLinkTableLb(ref linkTable);
        // The rows not marked Delete, Clean ones included, go in one table call with their Status
        // as the row action.
        phdAdo.IUD_Table("corp.IUD_CorpScenarioQualifierLink", "inTable", linkTable, true);
        // Runs only after the database call returns, so a failure leaves the Status values in
        // place for another attempt.
        QualifiersLbTable.AcceptChanges();

        // the the connection so that during the transaction the qualifiers are properly ordered.
        renumberQualifiers(updateScenarioId);
        // Runs after the renumber inside the same transaction. If every row was a delete,
        // updateScenarioId keeps its earlier value, because fillLinkTableLb only sets it for rows
        // it copies.
        updateQualifiersWithData(updateScenarioId);
        // there are changes so clear the work list.
        QualifiersLbTable.Clear();
      }
      catch (Exception ex) {
        phdAdo.TransactionError = true;
        throw new Exception("Unable to save the Qualifier Assignment changes.", ex);
      }
      finally {
        if (newConnection) {
          phdAdo.EndTransaction();
          if (phdAdo.State != ConnectionState.Closed) {
            phdAdo.closeConnection();
          }
        }

      }
    }

    /// <summary>
    /// Calls QualWd.Update_CaseQualifierHasData once for each type in qualTypeList, so
    /// fillLinkTableLb must have run first.
    /// </summary>
    public void updateQualifiersWithData(int scenId) {
      bool newConnection = false;
      // this calls QualWd.Update_CaseQualifierHasData
      // for all qualifiertypeIds that had changes made ot them.
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inScenId", scenId);
      // Added as a placeholder so that SetInputParameter can change its value on each pass.
      phdAdo.AddInputParameter<int>("inQualTypeId", 0);
      phdAdo.CmdType = CommandType.StoredProcedure;
      phdAdo.CmdText = "QualWd.Update_CaseQualifierHasData";
      try {
        if (phdAdo.State != ConnectionState.Open) {
          phdAdo.openConnection();
          phdAdo.BeginTransaction();
          newConnection = true;
        }

        // If fillLinkTableLb has never run, qualTypeList is null, and the resulting exception is
        // wrapped by the catch below.
        for (int i = 0; i < qualTypeList.Count; i++) {
          phdAdo.SetInputParameter<int>("inQualTypeId", qualTypeList[i]);
          phdAdo.ExecuteNonQuery();
        }

      }
      catch (Exception ex) {
        throw new Exception("Unable to update qualifiers with data.", ex);
      }
      finally {
        if (newConnection) {
          phdAdo.EndTransaction();
          if (phdAdo.State != ConnectionState.Closed) {
            phdAdo.closeConnection();
          }
        }
      }
    }

    /// <summary>
    /// Renumber the Qualifier Sequence
    /// </summary>
    /// <returns></returns>
    public void renumberQualifiers(int scenId) {
      // Opens no connection, so the caller must have one open; in SaveQualifiersLb it runs inside
      // that transaction.
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inScenId", scenId);
      phdAdo.CmdType = CommandType.StoredProcedure;
      phdAdo.CmdText = "corp.RenumberQualifierId";
      try {
        phdAdo.ExecuteNonQuery();
      }
      catch (Exception ex) {
        throw new Exception("Unable to renumber the qualifier sequence.", ex);
      }


    }

    #endregion saveQualifiersLb

    #region Private


    /// <summary>
    /// Inserts the row's label and abbreviation into Corp.Scenario and reads the new id through
    /// scope_Identity.
    /// </summary>
    private void insertScenarioRow(DataRow dr) {
      int outVal;
      string insertAutoId =
        @"insert into Corp.Scenario(Label, Abbr)  
            values (@inLabel, @inAbbr);
          select @outAutoId = scope_Identity();";


      // insert the row first
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<string>("inLabel", dr.Field<string>(CorpScenarioLabelPos));
      phdAdo.AddInputParameter<string>("inAbbr", dr.Field<string>(CorpScenarioAbbrPos));
      phdAdo.AddOutputParameter<int>("outAutoId");
      // outAutoId was added third, so index 2 is the output read back.
      outVal = phdAdo.ExecuteNonQueryOut(insertAutoId, CommandType.Text, 2);

      // The generated id is written back to the row at CorpScenarioMainGroupIdPos only when it is
      // positive.
      if (outVal > 0) {
        // Put back into the table the generated scenario id.
        dr.SetField<int>(CorpScenarioMainGroupIdPos, outVal);
      }
      // The row is marked Clean whether or not an id came back.
      dr.SetField<int>(CorpScenarioStatusPos, (int) RecordStatus.Clean);
    }


    // This is the one to use for updating a scenario label and abbr
    private void updateScenarioRow(DataRow dr) {
      // get the action called from
      int scenId = dr.Field<int>(CorpScenarioIdPos);
      // Opens no connection; SaveScenarioLb calls it inside its transaction.
      phdAdo.clearParameters();

      // A scenario id of 0 or less means the row is new, so it is inserted with DoNotDelete 0; no
      // generated id is read back.
      if (scenId <= 0) {
        // Do an insert of the new record and then a select of the scenarioid.
        phdAdo.AddInputParameter<string>("inLabel", dr.Field<string>(CorpScenarioLabelPos));
        phdAdo.AddInputParameter<string>("inAbbr", dr.Field<string>(CorpScenarioAbbrPos));
        phdAdo.CmdText = @"insert into Corp.Scenario(Label, Abbr, DoNotDelete)
             values(@inLabel, @inAbbr, 0);";
      }
      else {
        // An existing scenario gets only its label and abbreviation updated.
        phdAdo.AddInputParameter<int>("inScenId", dr.Field<int>(CorpScenarioIdPos));
        phdAdo.AddInputParameter<string>("inLabel", dr.Field<string>(CorpScenarioLabelPos));
        phdAdo.AddInputParameter<string>("inAbbr", dr.Field<string>(CorpScenarioAbbrPos));
        phdAdo.CmdType = CommandType.Text;
        phdAdo.CmdText = @"update Corp.Scenario 
            set Label = @inLabel, Abbr = @inAbbr
          where (CorpScenarioId = @inScenId);";
      }
      phdAdo.ExecuteNonQuery();
    }

    private void DeleteScenarioRow(DataRow dr) {
      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inScenId", dr.Field<int>(CorpScenarioIdPos));
      phdAdo.CmdType = CommandType.Text;
      phdAdo.CmdText = @"delete from Corp.Scenario
            where (@inScenId = CorpScenarioId);";
      // Deletes the Corp.Scenario row by id; the caller must already have the connection open.
      phdAdo.ExecuteNonQuery();
    }

    /// <summary>
    /// Every call makes a new DataSet and new tables, then rebuilds the relations.
    /// </summary>
    private void BuildTables() {
      ScenarioLbDs = new DataSet();
      BuildScenarioLbTable();
      BuildQualifierTypeLbTable();
      BuildQualifierLbTable();

      BuildLbDataSet();
    }

    // Changes might be need if we later choose to just have this used
    // by project scenarios.
    private void BuildScenarioLbTable() {
      // The first nine columns line up with BlindDt, so the CorpScenario position constants work
      // on both tables.
      ScenarioLbTable = new DataTable("Scenarios");

      DataColumn id = new DataColumn("ProjProjectId", Type.GetType("System.Int32"));
      ScenarioLbTable.Columns.Add(id);

      id = new DataColumn("CorpScenarioId", Type.GetType("System.Int32"));
      ScenarioLbTable.Columns.Add(id);

      // Do not need to add the MaxEcoYears or the NumberMonthsEco
      id = new DataColumn("DiscountFactor", Type.GetType("System.Double"));
      ScenarioLbTable.Columns.Add(id);

      id = new DataColumn("ReportDate", Type.GetType("System.DateTime"));
      ScenarioLbTable.Columns.Add(id);

      id = new DataColumn("MaxEcoYears", Type.GetType("System.Int32"));
      ScenarioLbTable.Columns.Add(id);

      id = new DataColumn("NumberMonthsEco", Type.GetType("System.Int32"));
      ScenarioLbTable.Columns.Add(id);

      id = new DataColumn("Label", Type.GetType("System.String"));
      ScenarioLbTable.Columns.Add(id);

      id = new DataColumn("Abbr", Type.GetType("System.String"));
      ScenarioLbTable.Columns.Add(id);

      id = new DataColumn("DoNotDelete", Type.GetType("System.Boolean"));
      id.DefaultValue = 0;
      ScenarioLbTable.Columns.Add(id);

      // Status sits at index 9, which is CorpScenarioStatusPos.
      id = new DataColumn("Status", Type.GetType("System.Int32"));
      id.DefaultValue = (int) RecordStatus.Clean;
      ScenarioLbTable.Columns.Add(id);
    }
    /// <summary>
    /// Same layout as qualifierTypes; column 3 is the parent side of the qualifier relation.
    /// </summary>
    protected void BuildQualifierTypeLbTable() {
      QualifierTypesLbTable = new DataTable("QualifierType");

      DataColumn col = new DataColumn("CorpQualifierTypeId", Type.GetType("System.Int32"));
      QualifierTypesLbTable.Columns.Add(col);
      col = new DataColumn("Type Name", Type.GetType("System.String"));
      QualifierTypesLbTable.Columns.Add(col);
      col = new DataColumn("DoNotDelete", Type.GetType("System.Boolean"));
      col.DefaultValue = 0;
      QualifierTypesLbTable.Columns.Add(col);
      col = new DataColumn("CorpScenarioId", Type.GetType("System.Int32"));
      col.DefaultValue = 0;
      QualifierTypesLbTable.Columns.Add(col);
    }

    /// <summary>
    /// Same nine-column layout as qualifiersTable, so the CorpQualifier position constants and the
    /// bare indexes in fillLinkTableLb both apply.
    /// </summary>
    protected void BuildQualifierLbTable() {
      QualifiersLbTable = new DataTable("Qualifiers");

      DataColumn col = new DataColumn("CorpQualifierId", Type.GetType("System.Int32"));
      QualifiersLbTable.Columns.Add(col);
      col = new DataColumn("Name", Type.GetType("System.String"));
      QualifiersLbTable.Columns.Add(col);
      col = new DataColumn("Abbr", Type.GetType("System.String"));
      QualifiersLbTable.Columns.Add(col);
      col = new DataColumn("DoNotDelete", Type.GetType("System.Boolean"));
      col.DefaultValue = 0;
      QualifiersLbTable.Columns.Add(col);

      DataColumn[] cols = new DataColumn[3];
      cols[0] = col = new DataColumn("CorpScenarioId", Type.GetType("System.Int32"));
      col.DefaultValue = 0;
      QualifiersLbTable.Columns.Add(col);

      cols[1] = col = new DataColumn("CorpQualifierTypeId", Type.GetType("System.Int32"));
      col.DefaultValue = 0;
      QualifiersLbTable.Columns.Add(col);

      cols[2] = col = new DataColumn("QualifierSequence", Type.GetType("System.Int32"));
      col.DefaultValue = 0;
      QualifiersLbTable.Columns.Add(col);

      col = new DataColumn("Status", Type.GetType("System.Int32"));
      col.DefaultValue = RecordStatus.Clean;
      QualifiersLbTable.Columns.Add(col);

      col = new DataColumn("SysId", Type.GetType("System.Int32"));
      QualifiersLbTable.Columns.Add(col);
    }

    /// <summary>
    /// Tables must be added to the DataSet before relations between them can be created.
    /// </summary>
    protected void BuildLbDataSet() {

      ScenarioLbDs.Tables.Add(ScenarioLbTable);
      ScenarioLbDs.Tables.Add(QualifierTypesLbTable);
      ScenarioLbDs.Tables.Add(QualifiersLbTable);

      // Relations

      // Qualifier Types
      DataColumn parentCol = ScenarioLbTable.Columns[0],
        childCol = QualifierTypesLbTable.Columns[3];
      DataRelation relation = new DataRelation("ScenarioToQualTypes", parentCol, childCol);
      ScenarioLbDs.Relations.Add(relation);

      // Qualifiers
      QuailifierLbRelations();

      // Constraint checks are turned off so rows whose keys do not match a parent can still be
      // loaded and edited.
      ScenarioLbDs.EnforceConstraints = false;
    }

    /// <summary>
    /// The same two-column key as QuailifierRelations, but on the listbox tables.
    /// </summary>
    protected void QuailifierLbRelations() {
      // Qualifiers
      DataColumn[] parentCols = new DataColumn[2] { QualifierTypesLbTable.Columns[3], QualifierTypesLbTable.Columns[0] };
      DataColumn[] childCols = new DataColumn[2] { QualifiersLbTable.Columns[4], QualifiersLbTable.Columns[5] };
      DataRelation relation = new DataRelation("QualTypesToQualifiers", parentCols, childCols);
      ScenarioLbDs.Relations.Add(relation);
    }

    /// <summary>
    /// Returns the trimmed labels of the projects that use this scenario, or an empty list when
    /// none do.
    /// </summary>
    public List<string> CheckForProjects(int scenId) {
      List<string> projs = new List<string>();

      phdAdo.clearParameters();
      phdAdo.AddInputParameter<int>("inScenId", scenId);
      phdAdo.CmdType = CommandType.Text;
      phdAdo.CmdText = @"select proj.Label
          from dbo.ProjectScenario ps
            inner join dbo.ProjProject proj on 
              proj.ProjProjectId = ps.ProjProjectId
          where ps.CorpScenarioId = @inScenId";
      try {
        phdAdo.openConnection();
        phdAdo.ExecuteReader();

        while (phdAdo.Read()) {
          projs.Add(phdAdo.GetString(0).Trim());
        }
      }
      catch (Exception ex) {
        throw new Exception("Unable to read Project names.", ex);
      }
      finally {
        if (phdAdo.State != ConnectionState.Closed)
          phdAdo.closeConnection();
      }

      return projs;
    }

    // phblScenarioQualifierLink.
    #region LinkTable

    private DataTable MakeLinkTable() {
      // The column order matches the positions fillLinkTableLb writes: scenario, qualifier, type,
      // sequence, row action and SysId.
      DataTable dt = new DataTable("ScenQualifierLink");
      DataColumn col;

      col = new DataColumn("CorpScenarioId", Type.GetType("System.Int32"));
      dt.Columns.Add(col);
      col = new DataColumn("CorpQualifierId", Type.GetType("System.Int32"));
      dt.Columns.Add(col);
      col = new DataColumn("CorpQualifierTypeId", Type.GetType("System.Int32"));
      dt.Columns.Add(col);
      col = new DataColumn("QualifierSequence", Type.GetType("System.Int32"));
      dt.Columns.Add(col);
      col = new DataColumn("RowAction", Type.GetType("System.Int32"));
      dt.Columns.Add(col);
      col = new DataColumn("SysId", Type.GetType("System.Int32"));
      dt.Columns.Add(col);

      return dt;
    }

    /// <summary>
    /// Turns QualifiersLbTable into link rows, deletes the links marked Delete, and records the
    /// changed types in qualTypeList.
    /// </summary>
    private void fillLinkTableLb(ref DataTable dt) {
      DataRow dr, row;
      StringBuilder sb = new StringBuilder();
      int rs;
      int curQualTypeId;
      int workQualType = -1;
      // Rebuilt on every call, so updateQualifiersWithData only sees types from this save.
      qualTypeList = new List<int>();

      int rData, rDataQ;

      // This function will fill out the link table and build up
      // a string for any rows that are deleted from the link table. 
      for (int i = 0; i < QualifiersLbTable.Rows.Count; i++) {
        row = QualifiersLbTable.Rows[i];
        // for each RecordStatus not Idle.
        if ((RecordStatus) row[7] != RecordStatus.Clean) {
          // Only rows whose Status is not Clean add their type.
          curQualTypeId = row.Field<int>(5);

          // A type is added when BinarySearch does not find it in the list.
          if (qualTypeList.BinarySearch(curQualTypeId) < 0) {
            qualTypeList.Add(curQualTypeId);
          }
        }
      }

      rDataQ = 1;
      for (int i = 0; i < QualifiersLbTable.Rows.Count; i++) {
        row = QualifiersLbTable.Rows[i];
        // Example: rows A (Clean, SysId 10), B (Delete, SysId 11) and C (Insert) give the delete
        // list "11", while A goes out with SysId 10 and C with -1.
        if ((RecordStatus) row[7] == RecordStatus.Delete) {
          if (sb.Length > 0)
            sb.Append(", ");

          // Deleted links are collected by SysId into a comma-separated list rather than being
          // sent in the link table.
          sb.Append(row.Field<int>(8).ToString());
        }
        else {
          // Every row not marked Delete, Clean ones included, becomes a link row.
          dr = dt.NewRow();

          // CorpScenarioId
          updateScenarioId = row.Field<int>(4);
          // Each copied row also sets updateScenarioId, so it ends up holding the last copied
          // row's scenario.
          dr[0] = row.Field<int>(4);
          // corpQualifierId,
          dr[1] = row.Field<int>(0);

          // corpQualifierTypeId
          dr[2] = row.Field<int>(5);

          curQualTypeId = row.Field<int>(5);
          if (curQualTypeId != workQualType) {
            workQualType = curQualTypeId;
          }

          rData = row.Field<int>(6);

          rs = (int) row[8];

          // qualifierSequence,
          dr[3] = row.Field<int>(6);
          rDataQ++;
          // The Status value is sent as the row action.
          dr[4] = row[7];

          // SysId,
          if ((RecordStatus) row[7] == RecordStatus.Insert) {
            // A new link has no SysId yet, so -1 is sent.
            dr[5] = -1;
          }
          else {
            dr[5] = row[8];
          }

          dt.Rows.Add(dr);
        }
      }
      // The deletes run before the IUD call in SaveQualifiersLb, on the same connection.
      DeleteQualifers(sb);
    }

    /// <summary>
    /// Runs nothing when the list is empty. The list holds only integers converted with ToString.
    /// </summary>
    private void DeleteQualifers(StringBuilder sb) {
      if (sb.Length > 0) {
        phdAdo.clearParameters();
        phdAdo.CmdType = CommandType.Text;
        phdAdo.CmdText = @"delete from Corp.ScenarioQualifierLink 
            where (SysId in (" + sb.ToString() + "));";
        phdAdo.ExecuteNonQuery();
      }
    }
    #endregion LinkTable

    /// <summary>
    /// Creates a Corp scenario with a unique default label and adds it to ScenarioLbTable with
    /// project id 0; returns null when no id comes back.
    /// </summary>
    public DataRow AddScenarioLb() {
      DataRow dr = null;
      string newAbbr = UIResources.ProjScenAbbr;
      string newLabel = UIResources.ProjScenTitle;
      // Only the label gets a numeric suffix; the abbreviation stays the resource default.
      CheckLabelMatchA(ref newLabel, ref newAbbr);
      // An id of -1 with Insert lets the upsert procedure create the scenario and return its new
      // id through outAutoId.
      SetupScenarioParameters(-1, newLabel, newAbbr, RecordStatus.Insert);

      // This overload adds the default qualifier links but no project link.
      int newId = WriteScenario(true, newLabel, newAbbr);
      // The row is added only when a positive id is returned.
      if (newId > 0) {
        dr = AddNewScenarioRowLb(0, newId, newLabel, newAbbr);
        ScenarioLbTable.AcceptChanges();
      }
      return dr;
    }

    /// <summary>
    /// Creates a scenario and links it to projectId in the same transaction, then adds it to
    /// ScenarioLbTable.
    /// </summary>
    public DataRow AddScenarioLb(int projectId) {
      // add a qualifier to the selected scenario.
      DataRow dr = null;
      string newAbbr = UIResources.ProjScenAbbr;
      string newLabel = UIResources.ProjScenTitle;
      CheckLabelMatchA(ref newLabel, ref newAbbr);
      SetupScenarioParameters(-1, newLabel, newAbbr, RecordStatus.Insert);

      // This overload also inserts the ProjectScenario row inside the write's transaction.
      int newId = WriteScenario(true, projectId, false);
      if (newId > 0) {
        dr = AddNewScenarioRowLb(projectId, newId, newLabel, newAbbr);
        ScenarioTable.AcceptChanges();
      }
      return dr;
    }

    // If this function is called, the Scenario and corresponding qualifier has been 
    // is created already.
    public DataRow AddScenarioLb(int projectId, int ScenId) {
      // Links an existing scenario to a project and adds its listbox row; no Corp.Scenario write
      // takes place.
      CorpScenarioClass csc = CorpScenarioClass.CorpScenarioClassInstance;
      CorpScenarioStruc csw = new CorpScenarioStruc();
      csw.CorpScenarioId = ScenId;
      csc.Clear();
      // The shared class instance is cleared first so WorkList holds only this lookup.
      csc.getByPk(csw);

      // If the id is not found, WorkList is empty and indexing it throws.
      string newLabel = csc.WorkList[0].Label;
      string newAbbr = csc.WorkList[0].Abbr;

      SetupScenarioParameters(ScenId, newLabel, newAbbr, RecordStatus.Insert);

      DataRow dr = AddNewScenarioRowLb(projectId, ScenId, newLabel, newAbbr);
      ScenarioTable.AcceptChanges();
      // AddProjectScenario opens its own connection when none is open, so the link insert runs
      // outside any transaction.
      AddProjectScenario(projectId, ScenId, false);

      return dr;
    }

    /// <summary>
    /// Adds a row to ScenarioLbTable only; its Status stays at the default Clean, and columns not
    /// set here stay null.
    /// </summary>
    private DataRow AddNewScenarioRowLb(int projId, int newId, string newLabel, string newAbbr) {
      DataRow dr = ScenarioLbTable.NewRow();
      //0 - ProjId
      dr.SetField<int>(ProjectIdPos, projId);
      //1 - CorpScenarioPos
      dr.SetField<int>(CorpScenarioIdPos, newId);
      //6 - label
      dr.SetField<string>(CorpScenarioLabelPos, newLabel);
      //7 - Abbr
      dr.SetField<string>(CorpScenarioAbbrPos, newAbbr);
      // 8 - DoNotDelete
      dr.SetField<bool>(CorpScenarioDoNotDeletePos, false);
      //4 - Main Group Id
      dr.SetField<int>(CorpScenarioMainGroupIdPos, 0);

      ScenarioLbTable.Rows.Add(dr);

      return dr;
    }

    #endregion
  }
}
