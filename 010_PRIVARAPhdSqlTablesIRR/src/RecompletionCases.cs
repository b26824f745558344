/*
 * Keeps an in-memory tree of recompletion cases for the current scenario and writes changes to
 * that tree back to SQL Server. Loading reads rows in hierarchy order into workList: base-level
 * rows become roots, first-child rows attach under the latest root, and deeper rows are placed by
 * findChildList using their level and hierarchy id. Adds, drops and moves are written through
 * stored procedures, and list drops and moves then rebuild workList from the database. Updates are
 * batched in tempUpdateTable, sent as a table-valued parameter and repeated for every linked
 * scenario. Every query runs on the shared connection.Cmd, so methods that build a command clear
 * its parameters before setting their own.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Text;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Common;
using Microsoft.SqlServer.Types;
using PRIVARA.PhdSql.CaseList;

namespace PRIVARA.PhdSql.Tables.IRR
{
  public class wfStatus
  {
    public int caseId { get; set; }
    public bool Projections { get; set; }
    public bool Monthly { get; set; }

  }

  public class RecompletionCases : IRRBase 
  {
    #region Private members
    /// <summary>
    /// Set to true by both AddChildCaseDrop overloads while they run and reset to false before they
    /// return; while it is true, primeDefaultProperties skips loading and looking up the default
    /// properties.
    /// </summary>
    private bool caseDropped = false;
    /// <summary>
    /// Full classification tree returned by getPRMSLabels, each entry holding a label and its
    /// categories with their subcategories; readCategories and readSubCategories search it by
    /// label.
    /// </summary>
    private List<ClassificationLabels> classificationList;
    /// <summary>
    /// Label strings taken from classificationList; once it holds any entries, readClassifications
    /// returns it without fetching the labels again.
    /// </summary>
    private List<string> classificationLabels = null;
    #endregion
    #region Protected members
    /// <summary>
    /// Default entries keyed by GroupType; null until primeDefaults fills it, and after that it is
    /// not reloaded.
    /// </summary>
    protected SortedList<int, RecompletionStruct> DefaultPropertyValues;
    #endregion
    #region Public Accessors
    public phdBaseListCl<IRRBaseStruct> WorkList
    {
      get { return workList; }
    }
    public bool IsLinked { get { return isLinked; } 
      
      internal set { isLinked = value; } 
    }
    #endregion
    #region Constructor/Destructor and Setup functions
    /// <summary>
    /// Passes Incr_RecomEnum.Recompletion to the base constructor; fillTempUpdate writes the same
    /// enum value as the GroupType of every update row.
    /// </summary>
    public RecompletionCases()
      : base(Incr_RecomEnum.Recompletion)
    {


    }
    #endregion

    #region Internal functions
    /// <summary>
    /// Builds workList from the reader and returns true when at least one row was read. Rows must
    /// arrive with every base case ahead of its descendants: a base row is appended as a root, a
    /// first-child row is attached under the last root, and any deeper row goes to findChildList
    /// starting from the root chosen by the most recent first-child row.
    /// </summary>
    protected override bool LoadTheCases(int caseId = 0)
    {
      bool retval = false;
      bool readRec;
      int currIncr = 0;
      // The sequence generator is created only once per instance, seeded with the negated largest
      // case id and a step of -1; for a maximum id of 500 it is seeded with -500 and counts down.
      // AddCaseToMultiTable draws child ids from it.
      if (sg == null)
      {
        int tid = readMaxCaseId();
        tid = tid * -1;
        sg = new PRIVARA.Common.SequenceGenerator(tid, -1);
      }

      connection.ExecuteReader();
      // Ordinals must be read after ExecuteReader and before FillStructure, because FillStructure
      // reads columns at the positions stored here.
      PrimeOrdinals();
      readRec = connection.Reader.Read();
      while (readRec)
      {
        RecompletionStruct rs = new RecompletionStruct();
        FillStructure(rs);
        switch (rs.LinkLevel)
        {
          case IRRBaseConst.baseCaseLevel:
            {

              workList.AddFromRead(rs);
            }
            break;
          case IRRBaseConst.firstChildLevel:
            {
              // Count - 1 is the root just added, since its first-child rows follow it; the index
              // is kept for the deeper rows that come after.
              currIncr = workList.Count - 1;
              workList[currIncr].Descendants.AddFromRead(rs);

            }
            break;
          default:
            {

              var plist = findChildList(workList[currIncr], rs.LinkLevel, rs.hId);
              plist.AddFromRead(rs);
            }
            break;
        }
        readRec = connection.Reader.Read();
        retval = true;
      }

      return retval;
    }

    /// <summary>
    /// Replaces any existing increment suffix with one for the current level, numbered LinkLevel -
    /// 3. For "Well A (Incr 1)" and LinkLevel 5, the text from the space before "(Incr" onward is
    /// cut, leaving "Well A", and the result is "Well A (Incr 2)".
    /// </summary>
    private string formatNameAndLevel(string label, RecompletionStruct struc)
    {
      int pos = label.IndexOf("(Incr");
      if (pos >= 0)
      {
        label = label.Substring(0, pos - 1);
      }

      int inlblpos = CaseListCl.Instance.CaseListTable.Columns.IndexOf("Case Name");
      var an = label.Trim() + " (Incr " + Convert.ToString(struc.LinkLevel - 3) + ")";
      return (an);
    }

    /// <summary>
    /// Applies the same suffix rule to the structure's own Casename, without first removing an
    /// existing suffix.
    /// </summary>
    private string formatNameAndLevel(RecompletionStruct struc)
    {
      int inlblpos = CaseListCl.Instance.CaseListTable.Columns.IndexOf("Case Name");
      var an = struc.Casename.Trim() + " (Incr " + Convert.ToString(struc.LinkLevel - 3) + ")";
      return (an);
    }
    /// <summary>
    /// Runs the base fill first, then adds Offset and Abbr from the positions that PrimeOrdinals
    /// stored in IRRBaseConst.
    /// </summary>
    protected void FillStructure(RecompletionStruct struc)
    {

      base.FillStructure(struc);

      struc.Offset = connection.Reader.GetInt32(IRRBaseConst.OffsetPos);
      struc.Abbr = connection.Reader.GetString(IRRBaseConst.AbbrPos);

    }
    /// <summary>
    /// Adds the recompletion columns to the base ordinals; GetOrdinal fails if the reader lacks any
    /// of these column names.
    /// </summary>
    protected override void PrimeOrdinals()
    {
      base.PrimeOrdinals();
      IRRBaseConst.OffsetPos = connection.Reader.GetOrdinal("Offset");
      IRRBaseConst.ClassificationPos = connection.Reader.GetOrdinal("Classification");
      IRRBaseConst.CategoryPos = connection.Reader.GetOrdinal("Category");
      IRRBaseConst.SubcategoryPos = connection.Reader.GetOrdinal("Subcategory");
      IRRBaseConst.CaseTypePos = connection.Reader.GetOrdinal("CaseType");
      IRRBaseConst.AbbrPos = connection.Reader.GetOrdinal("Abbr");
    }


    /// <summary>
    /// Runs one text batch: dbo.LinksIns_Scenario for the group type and scenario, then a
    /// cases.linksCaseGroup row for the case at its hierarchy node with offset and riskOfcase both
    /// 0.
    /// </summary>
    protected override void insertBaseCase(IRRBaseStruct struc, int scenId)
    {
      var query2 = "exec dbo.LinksIns_Scenario @inGrpType, @inScenId;\r\n" +
                 "        insert into cases.linksCaseGroup(LinkNode, GroupType, CorpScenarioId, CaseId, offset, riskOfcase)\r\n" +
                 "          values(@inLinkNode, @inGrpType, @inScenId, @inCaseId, 0, 0);";


      connection.Cmd.Parameters.Clear();
      connection.Cmd.Parameters.AddWithValue("@inLinkNode", struc.hId);
      // Parameters[0] is @inLinkNode, so this line must stay directly after that parameter is
      // added for the value to go out as a hierarchyId.
      connection.Cmd.Parameters[0].UdtTypeName = "hierarchyId";
      connection.Cmd.Parameters.AddWithValue("@inGrptype", (int)Linktype);
      connection.Cmd.Parameters.AddWithValue("@inScenId", scenId);
      connection.Cmd.Parameters.AddWithValue("@inCaseId", struc.caseId);
      connection.Cmd.CommandType = CommandType.Text;
      connection.Cmd.CommandText = query2;

      connection.Cmd.ExecuteNonQuery();
    }
    /// <summary>
    /// Sends the whole tempUpdateTable as one table-valued parameter to Links.updateRecTempTable.
    /// </summary>
    protected override void setupTempUpdateSpCall()
    {
      connection.Cmd.Parameters.Clear();
      connection.Cmd.Parameters.AddWithValue("@inTable", tempUpdateTable);
      connection.Cmd.Parameters[0].SqlDbType = SqlDbType.Structured;

      connection.Cmd.CommandType = CommandType.StoredProcedure;

      connection.Cmd.CommandText = "Links.updateRecTempTable";
    }
    /// <summary>
    /// Writes the batched rows for the current scenario, then copies them to every linked scenario,
    /// all on one connection opened here and closed in finally. An empty batch returns before
    /// anything is opened; any failure is rethrown as "Unable to update the Case input." with the
    /// original as inner exception.
    /// </summary>
    private void writeChildCases()
    {
      if (tempUpdateTable.Rows.Count <= 0)
        return;

      setupTempUpdateSpCall();

      try
      {
        connection.openConn(false, System.Data.IsolationLevel.ReadCommitted);
        connection.Cmd.ExecuteNonQuery();

        // Must follow the main write, because it reuses connection.Cmd and replaces the parameters
        // and command text set above.
        addCaseToLinkedScenarios();


      }
      catch (Exception e1)
      {

        throw new Exception("Unable to update the Case input.", e1);
      }
      finally
      {
        connection.closeConn(false, false);
      }
    }
    /// <summary>
    /// Sends the same batch once per linked scenario, overwriting the CorpScenarioId of every row
    /// before each call. With linked scenarios 7 and 9 the procedure runs twice, first with rows
    /// tagged 7, then with rows tagged 9, and the rows keep 9 afterwards; with none linked, no call
    /// is made.
    /// </summary>
    private void addCaseToLinkedScenarios()
    {
      List<int> LinkedScenarios = readLinkedScenarios();
      connection.Cmd.Parameters.Clear();
      connection.Cmd.Parameters.AddWithValue("@inScenId", cu.ScenarioId);
      connection.Cmd.Parameters.AddWithValue("@inTable", tempUpdateTable);
      // Index 1 is @inTable; @inScenId stays the current scenario for every call in the loop.
      connection.Cmd.Parameters[1].SqlDbType = SqlDbType.Structured;

      connection.Cmd.CommandType = CommandType.StoredProcedure;
      connection.Cmd.CommandText = "links.updateRecLinkedScenariosTable";
      int pos = tempUpdateTable.Columns.IndexOf("CorpScenarioId");
      for (int i = 0; i < LinkedScenarios.Count; i++)
      {

        foreach (DataRow row in tempUpdateTable.Rows)
          row.SetField<int>(pos, LinkedScenarios[i]);
        connection.Cmd.ExecuteNonQuery();
      }
    }
    /// <summary>
    /// Base-level cases are not written here; any other case replaces the batch with its single row
    /// and writes it at once.
    /// </summary>
    public void UpdateChildCase(RecompletionStruct struc)
    {
      if (struc.LinkLevel == IRRBaseConst.baseCaseLevel)
        return;

      prepUpdateCall(struc);
      writeChildCases();

    }
    /// <summary>
    /// Rebuilds the batch from scratch and writes it in one call. For each root, its descendants
    /// are added depth first with every child after its own subtree, and the root comes last; a
    /// root B with child C and grandchild G yields rows G, C, B.
    /// </summary>
    public void updateAllChildCases()
    {
      createTempParameter();

      for (int i = 0; i < workList.Count; i++)
      {
        var struc = (RecompletionStruct)workList[i];
        addChildToUpdate(struc);
        fillTempUpdate(struc);


      }

      writeChildCases();

    }
    private void addChildToUpdate(RecompletionStruct child)
    {
      if (child.Descendants.Count <= 0)
        return;

      for (int i = 0; i < child.Descendants.Count; i++)
      {

        addChildToUpdate((RecompletionStruct)child.Descendants[i]);
        fillTempUpdate((RecompletionStruct)child.Descendants[i]);
      }


    }
    /// <summary>
    /// Drops several case-list rows onto one parent, reading ids from the "CaseCaseId" column. Rows
    /// whose case already sits in the tree (LinkLevel above 0) are skipped. For the rest, the
    /// single-case overload runs, and it returns null when the case already exists in the database,
    /// so the returned list can hold nulls. Column positions come from rows[0], so rows must not be
    /// empty.
    /// </summary>
    public List<RecompletionStruct> AddChildCaseDrop(RecompletionStruct struc, DataRow[] rows)
    {
      int casePos = rows[0].Table.Columns.IndexOf("CaseCaseId");
      int caseNamePos = rows[0].Table.Columns.IndexOf("Case Name");

      List<RecompletionStruct> retval = new List<RecompletionStruct>();
      caseDropped = true;

      for (int i = 0; i < rows.Length; i++)
      {
        var caseId = rows[i].Field<int>(casePos);
        var foundCase = getCaseNodeAndLevel(caseId);
        if (foundCase.LinkLevel <= 0)
          retval.Add(AddChildCaseDrop(struc, rows[i].Field<int>(casePos), rows[i].Field<string>(caseNamePos)));
      }

      caseDropped = false;

      return retval;
    }
    /// <summary>
    /// Unlike the drop variant, this reads the "Case Id" column and adds every row without checking
    /// the tree; rows[0] supplies the column positions, so an empty array throws.
    /// </summary>
    public void AddChildCase(RecompletionStruct struc, DataRow[] rows)
    {
      int casePos = rows[0].Table.Columns.IndexOf("Case Id");
      int caseNamePos = rows[0].Table.Columns.IndexOf("Case Name");

      for (int i = 0; i < rows.Length; i++)
        AddChildCase(struc, rows[i].Field<int>(casePos), rows[i].Field<string>(caseNamePos));

    }
    /// <summary>
    /// When LoadExistingCase finds the case, its tree is loaded with LoadCases and null is
    /// returned. Otherwise a new child is built under struc, written to the database, then appended
    /// to struc.Descendants. caseDropped stays true throughout, so primeChild skips the default
    /// lookup.
    /// </summary>
    protected RecompletionStruct AddChildCaseDrop(RecompletionStruct struc, int childCaseId, string casename = null)
    {
      RecompletionStruct child = null;
      caseDropped = true;

      var existingCase = LoadExistingCase(childCaseId);
      if (existingCase != null && existingCase.Count > 0)
      {
        LoadCases(childCaseId);
      }
      else
      {
        child = primeChild(struc, childCaseId, casename);


        UpdateChildCase(child);

        struc.Descendants.Add(child);
      }


      caseDropped = false;

      return child;
    }
    private void addChildCaseToLinks()
    {

    }
    /// <summary>
    /// Writes the new child before attaching it, so if the write throws, struc.Descendants is left
    /// unchanged.
    /// </summary>
    public RecompletionStruct AddChildCase(RecompletionStruct struc, int childCaseId, string casename = null)
    {
      var child = primeChild(struc, childCaseId, casename);


      UpdateChildCase(child);

      struc.Descendants.Add(child);

      return child;
    }
    /// <summary>
    /// Gives the child a new hierarchy id under struc, a LinkLevel one deeper, struc's case id as
    /// parent and an empty Descendants list. A null or empty caseName is replaced by the label read
    /// from cases.Cases, and the classification fields start as placeholders.
    /// </summary>
    private RecompletionStruct primeChild(RecompletionStruct struc, int childCaseId, string caseName)
    {
      var child = new RecompletionStruct();

      SqlHierarchyId tid = newChildCaseHId(struc);
      child.hId = tid;
      child.caseId = childCaseId;
      child.parentCaseId = struc.caseId;

      child.LinkLevel = struc.LinkLevel;
      child.LinkLevel += 1;



      if (caseName == null || caseName == string.Empty)
        child.Casename = readChildCaseName(childCaseId);
      else
        child.Casename = caseName;


      primePRMS(struc, child);


      primeDefaultProperties(child);


      child.Descendants = new phdBaseListCl<IRRBaseStruct>();

      return child;
    }
    /// <summary>
    /// Opens and closes its own connection; returns the trimmed Label of the first matching row, or
    /// an empty string when no row matches.
    /// </summary>
    private string readChildCaseName(int caseId)
    {
      string retval = string.Empty;
      connection.Cmd.Parameters.Clear();
      connection.Cmd.Parameters.AddWithValue("@inCaseId", caseId);
      connection.Cmd.CommandType = CommandType.Text;
      connection.Cmd.CommandText = "select c.Label\r\n" +
                                   "         from cases.Cases c\r\n" +
                                   "         where c.CaseCaseId = @inCaseId; ";
      connection.openConn(false, System.Data.IsolationLevel.ReadCommitted);
      connection.ExecuteReader();
      if (connection.Reader.Read())
      {
        retval = connection.Reader.GetString(0).Trim();
      }

      connection.closeConn(false, false);
      return retval;
    }
    /// <summary>
    /// These placeholder values are what fillTempUpdate later writes for a new child.
    /// </summary>
    private void primePRMS(RecompletionStruct struc, RecompletionStruct child)
    {
        // set PRMS to top level
        child.Classification = "Holder";
        child.Category = "Holder";
        child.Subcategory = "Holder";
    }


    /// <summary>
    /// Creates and sets up a connection when none exists yet. Outside a drop, it loads the defaults
    /// once and finds the entry for the case type, falling back to key 0 when that type has no
    /// entry.
    /// </summary>
    public void primeDefaultProperties(RecompletionStruct struc)
    {
      if (connection == null)
      {
        connection = new IRRConnection();
        connection.setupSqlConnection();
      }

      if (!caseDropped)
      {
        primeDefaults();
        int pos = DefaultPropertyValues.IndexOfKey(struc.CaseType);
        if (pos < 0)
          pos = DefaultPropertyValues.IndexOfKey(0);



      }

    }

    /// <summary>
    /// Resets the batch so that only this structure's row is sent.
    /// </summary>
    private void prepUpdateCall(RecompletionStruct struc)
    {
      createTempParameter();
      fillTempUpdate(struc);
    }
    /// <summary>
    /// false runs setup; true runs CleanUp instead.
    /// </summary>
    public void setAll(bool isClosing = false)
    {
      if (!isClosing)
      {
        setup();
      }
      else
        CleanUp();


    }
    #endregion
    #region Protected functions
    /// <summary>
    /// Appends one row to the batch; createTempParameter must have run first, and the
    /// IRRTempTableConst positions must match the column order built there. GroupType is always
    /// Recompletion and the scenario is always cu.ScenarioId, whatever struc.ScenarioId holds.
    /// </summary>
    protected void fillTempUpdate(RecompletionStruct struc)
    {
      var tableCol = tempUpdateTable.NewRow();

      tableCol.SetField<SqlHierarchyId>(IRRTempTableConst.hIdPos, struc.hId);
      tableCol.SetField<int>(IRRTempTableConst.GroupTypePos, (int)Incr_RecomEnum.Recompletion);
      tableCol.SetField<int>(IRRTempTableConst.ScenarioIdPos, cu.ScenarioId);
      tableCol.SetField<int>(IRRTempTableConst.caseIdPos, struc.caseId);
      tableCol.SetField<string>(IRRTempTableConst.ClassificationPos, struc.Classification);
      tableCol.SetField<string>(IRRTempTableConst.CategoryPos, struc.Category);
      tableCol.SetField<string>(IRRTempTableConst.SubcategoryPos, struc.Subcategory);
      tableCol.SetField<int>(IRRTempTableConst.OffsetPos, struc.Offset);

      tempUpdateTable.Rows.Add(tableCol);
    }
    public override void Revert()
    {
      Clear();
    }
    /// <summary>
    /// Queues one row for a multi-case add, storing the hierarchy id as text and taking the child
    /// id from the descending sequence generator, so LoadTheCases must have created sg first.
    /// </summary>
    protected override void AddCaseToMultiTable(SqlHierarchyId hid, int caseId)
    {
      var row = CasesAddMultiTable.NewRow();

      row[IRRBaseConst.HidIndex] = hid.ToString();
      row[IRRBaseConst.LinktypeIndex] = (int)Linktype;
      row[IRRBaseConst.ScenarioIdIndex] = workingScenarioId;
      row[IRRBaseConst.CaseIdIndex] = caseId;
      row[IRRBaseConst.childCaseIdIndex] = sg.NextValue;


      CasesAddMultiTable.Rows.Add(row);

    }
    /// <summary>
    /// Writes the fixed node path \1\1\ and the child id -20, the same values as the overload
    /// without a hierarchy id.
    /// </summary>
    protected override void AddCaseToSingleTable(SqlHierarchyId hid, int caseId)
    {
      var row = CasesAddSingleTable.NewRow();

      row[IRRBaseConst.HidIndex] = "\\1\\1\\";
      row[IRRBaseConst.LinktypeIndex] = (int)Linktype;
      row[IRRBaseConst.ScenarioIdIndex] = workingScenarioId;
      row[IRRBaseConst.CaseIdIndex] = caseId;
      row[IRRBaseConst.childCaseIdIndex] = -20;

      CasesAddSingleTable.Rows.Add(row);

    }
    protected override void AddCaseToSingleTable(int caseId)
    {

      var row = CasesAddSingleTable.NewRow();

      row[IRRBaseConst.HidIndex] = "\\1\\1\\";
      row[IRRBaseConst.LinktypeIndex] = (int)Linktype;
      row[IRRBaseConst.ScenarioIdIndex] = workingScenarioId;
      row[IRRBaseConst.CaseIdIndex] = caseId;
      row[IRRBaseConst.childCaseIdIndex] = -20;

      CasesAddSingleTable.Rows.Add(row);
    }
    /// <summary>
    /// Builds the eight-column batch table on first use and only empties it on later calls, so each
    /// batch starts with no rows. fillTempUpdate writes by position, so the column order here must
    /// not change.
    /// </summary>
    protected override void createTempParameter()
    {
      if (tempUpdateTable == null)
      {
        tempUpdateTable = new DataTable();
        DataColumn dc = new DataColumn("LinkNode", Type.GetType("System.String"));

        tempUpdateTable.Columns.Add(dc);
        dc = new DataColumn("GroupType", Type.GetType("System.Int32"));
        tempUpdateTable.Columns.Add(dc);
        dc = new DataColumn("CorpScenarioId", Type.GetType("System.Int32"));
        tempUpdateTable.Columns.Add(dc);
        dc = new DataColumn("CaseId", Type.GetType("System.Int32"));
        tempUpdateTable.Columns.Add(dc);
        dc = new DataColumn("Classification", Type.GetType("System.String"));
        tempUpdateTable.Columns.Add(dc);
        dc = new DataColumn("Category", Type.GetType("System.String"));
        tempUpdateTable.Columns.Add(dc);
        dc = new DataColumn("SubCategory", Type.GetType("System.String"));
        tempUpdateTable.Columns.Add(dc);
        dc = new DataColumn("Offset", Type.GetType("System.Int32"));
        tempUpdateTable.Columns.Add(dc);
      }
      else
        tempUpdateTable.Rows.Clear();
    }
    #endregion
    #region Private functions
    /// <summary>
    /// Runs once per instance on a connection it opens and closes itself: it loads the defaults
    /// table ordered by GroupType and maps each GroupType to a new RecompletionStruct.
    /// SortedList.Add throws on a repeated GroupType.
    /// </summary>
    private void primeDefaults()
    {
      if (DefaultPropertyValues != null)
        return;

      DefaultPropertyValues = new SortedList<int, RecompletionStruct>();
      connection.Cmd.Parameters.Clear();
      connection.Cmd.CommandType = CommandType.Text;
      connection.Cmd.CommandText = "select ip.Grouptype, ip.DailyData, ip.Investments, ip.MonthlyHistory, ip.Ownership,\r\n" +
                                   "             ip.ProjectionsAll, ip.FiscalModels, ip.EcoOptions,\r\n" +
                                   "\t           ip.GeneralInfo, ip.Prices, ip.Expenses, ip.TestData, ip.Shrinkage\r\n" +
                                   "      from phdDefaults.defaults.IncrementalProperties ip\r\n" +
                                   "      order by ip.GroupType;";

      connection.openConn(false, System.Data.IsolationLevel.ReadCommitted);
      connection.ExecuteReader();
      while (connection.Reader.Read())
      {
        var gt = connection.Reader.GetInt32(0);
        var retval = new RecompletionStruct();

        DefaultPropertyValues.Add(gt, retval);

      }
      connection.closeConn(false, false);
    }
    /// <summary>
    /// Removes the case through DeleteCase before MoveCaseInTree reinserts it under its new parent.
    /// </summary>
    private void deleteBaseCase(RecompletionStruct child)
    {
      DeleteCase(child);

    }
    #endregion
    #region New Additions
    /// <summary>
    /// Places a case dropped from the case list under struc and returns the placed structure, or a
    /// structure with caseId -1 when the drop is refused. A case not yet in the tree is added and
    /// workList reloaded; a root case is moved with its subtree under struc; a case already sitting
    /// below a root is refused.
    /// </summary>
    public RecompletionStruct AddChildCaseDropCaseList(RecompletionStruct struc, int childCaseId)
    {

      var list = new ExistingCaseIds(connection, tempTableName);


      RecompletionStruct child = null;

      IRRBaseStruct childOrigStruc = getCaseNodeAndLevel(childCaseId);
      switch (childOrigStruc.LinkLevel)
      {
        case (short)Linklvl.NotFound:
          child = AddChildCaseDrop(struc, childCaseId);
          refreshWorkList();
          break;
        case IRRBaseConst.baseCaseLevel:
          {
            // SqlHierarchyId.IsDescendantOf also returns true for the node itself, so dropping a
            // root onto itself or onto any case in its own subtree is refused, which keeps cycles
            // out of the tree.
            if (struc.hId.IsDescendantOf(childOrigStruc.hId) == true)
            {
              child = new RecompletionStruct();
              child.caseId = -1;
            }
            else
            {
              // LoadTempList returns the root as its first entry, with its descendants already
              // attached from the database.
              child = (RecompletionStruct)LoadTempList(childCaseId)[0];

              MoveCaseInTree(struc, child);

              refreshWorkList();
            }
          }
          break;
        default:
          child = new RecompletionStruct();
          child.caseId = -1;
          break;

      }


      return child;

    }
    /// <summary>
    /// Re-inserts each child under its parent, then recurses into each child's subtree.
    /// </summary>
    private void addDescendants(RecompletionStruct child)
    {
      if (child.Descendants.Count <= 0)
        return;

      var prevChild = child.Descendants;

      // All children of one node are written before recursing, so each parent row exists before
      // its own children are inserted.
      for (int i = 0; i < child.Descendants.Count; i++)
      {
        addNewChildCase(child, (RecompletionStruct)child.Descendants[i]);
      }

      for (int i = 0; i < prevChild.Count; i++)
        addDescendants((RecompletionStruct)prevChild[i]);


    }
    /// <summary>
    /// Inserts one link row through links.addNewRecCase, naming the parent by case id rather than
    /// by hierarchy node; MoveCaseInTree(child) passes a parent case id of -1. Opens and closes its
    /// own connection.
    /// </summary>
    public void addNewChildCase(RecompletionStruct parentStruc, RecompletionStruct childStruc)
    {
      connection.Cmd.Parameters.Clear();
      connection.Cmd.Parameters.AddWithValue("@inGrpType", Linktype);
      connection.Cmd.Parameters.AddWithValue("@inScenId", CurrentUserClass.Instance.ScenarioId);
      connection.Cmd.Parameters.AddWithValue("@inpCaseId", parentStruc.caseId);
      connection.Cmd.Parameters.AddWithValue("@inchildCaseId", childStruc.caseId);
      connection.Cmd.Parameters.AddWithValue("@inclassification", childStruc.Classification);
      connection.Cmd.Parameters.AddWithValue("@inCategory", childStruc.Category);
      connection.Cmd.Parameters.AddWithValue("@inSubcategory", childStruc.Subcategory);
      connection.Cmd.CommandType = CommandType.StoredProcedure;
      connection.Cmd.CommandText = "links.addNewRecCase";


      connection.openConn(true, IsolationLevel.ReadCommitted);

      connection.Cmd.ExecuteNonQuery();
      connection.closeConn(true, false);
    }
    /// <summary>
    /// Reads one case tree into a new list without touching workList, using the same row-ordering
    /// rules as LoadTheCases; a caseId of zero or less returns an empty list without a query.
    /// Unlike LoadTheCases, it opens and closes the connection itself and does not create the
    /// sequence generator.
    /// </summary>
    protected phdBaseListCl<IRRBaseStruct> LoadTempList(int caseId)
    {
      bool readRec;
      int currIncr = 0;

      if (caseId <= 0)
        return new phdBaseListCl<IRRBaseStruct>();


      SetupLoadCases(caseId);


      connection.openConn(false, System.Data.IsolationLevel.ReadCommitted);
      connection.ExecuteReader();
      PrimeOrdinals();
      readRec = connection.Reader.Read();
      phdBaseListCl<IRRBaseStruct> retval = new phdBaseListCl<IRRBaseStruct>();
      while (readRec)
      {
        RecompletionStruct rs = new RecompletionStruct();
        FillStructure(rs);
        switch (rs.LinkLevel)
        {
          case IRRBaseConst.baseCaseLevel:
            {

              retval.AddFromRead(rs);
            }
            break;
          case IRRBaseConst.firstChildLevel:
            {
              currIncr = retval.Count - 1;
              retval[currIncr].Descendants.AddFromRead(rs);

            }
            break;
          default:
            {

              var plist = findChildList(retval[currIncr], rs.LinkLevel, rs.hId);
              plist.AddFromRead(rs);
            }
            break;
        }
        readRec = connection.Reader.Read();

      }

      connection.closeConn(false, false);
      return retval;
    }
    /// <summary>
    /// Moves a non-root case to the top: it is deleted, reinserted with parent case id -1 and its
    /// descendants rewritten, then workList is reloaded and the case's own tree is loaded. Root
    /// cases are left as they are.
    /// </summary>
    public void MoveCaseInTree(RecompletionStruct child)
    {
      if (child.LinkLevel == IRRBaseConst.baseCaseLevel)
        return;

      DeleteCase(child);

      RecompletionStruct dummyStruct = new RecompletionStruct();

      dummyStruct.caseId = -1;

      addNewChildCase(dummyStruct, child);
      addDescendants(child);

      refreshWorkList();

      LoadCases(child.caseId);
    }
    /// <summary>
    /// Runs the same delete, reinsert and rewrite sequence under an explicit parent, with no check
    /// on the child's level and no extra LoadCases for the child.
    /// </summary>
    public void MoveCaseInTree(RecompletionStruct parent, RecompletionStruct child)
    {

      deleteBaseCase(child);

      addNewChildCase(parent, child);
      addDescendants(child);


      refreshWorkList();

    }

    /// <summary>
    /// Reloads every root from the database by case id, keeping their order; for roots 12 and 40 it
    /// clears workList, then calls LoadCases(12) and LoadCases(40).
    /// </summary>
    private void refreshWorkList()
    {


      List<int> childIds = new List<int>();
      for (int i = 0; i < workList.Count; i++)
      {
        childIds.Add(workList[i].caseId);
      }
      //don't need to continue if no child cases
      if (childIds.Count <= 0)
        return;

      workList.Clear();

      for (int i = 0; i < childIds.Count; i++)
      {
        LoadCases(childIds[i]);
      }
    }
    /// <summary>
    /// Fetches labels from the classification singleton only while the cache is null or empty,
    /// rebuilding both classificationList and classificationLabels in that case.
    /// </summary>
    public List<string> readClassifications()
    {
      var prmsinst = ClassificationClass.ClassificationClassInstance;
      if (classificationList == null)
      {
        classificationList = new List<ClassificationLabels>();
      }

      if (classificationLabels != null && classificationLabels.Count > 0)
        return classificationLabels;

      classificationLabels = new List<string>();

      classificationList = prmsinst.getPRMSLabels();

      for (int i = 0; i < classificationList.Count; i++)
      {
        string lbl;

        lbl = classificationList[i].label;

        classificationLabels.Add(lbl);
      }
      return classificationLabels;
    }
    /// <summary>
    /// Returns the category labels of the first classification whose label matches, ignoring case;
    /// an unknown label yields an empty list. The classification list is loaded first when it is
    /// missing or empty.
    /// </summary>
    public List<string> readCategories(string classLabel)
    {
      List<categoryLabel> categories;
      List<string> lbls = new List<string>(0);
      int classificationType = -1;

      if (classificationList == null || classificationList.Count <= 0)
        readClassifications();



      int i;
      for (i = 0; i < classificationList.Count; i++)
      {
        if (string.Compare(classLabel, classificationList[i].label, true) == 0)
        {
          classificationType = i;
          break;
        }

      }

      if(classificationType>=0)
      {
      categories = classificationList[classificationType].categories;
      i = 0;
      for (; i < categories.Count; i++)
        lbls.Add(categories[i].label);
        }
      
      return lbls;
    }
    /// <summary>
    /// Finds the classification, then the category, both by case-insensitive label match, and
    /// returns that category's subcategory labels; if either lookup fails, the result is an empty
    /// list.
    /// </summary>
    public List<string> readSubCategories(string classLabel, string catLabel)
    {
      List<categoryLabel> categories=null;
      List<subcategoryLabel> subCategories = null;

     List<string> labels = new List<string>();

       int classificationType=-1;
       int catIndx=-1;

      if (classificationList == null || classificationList.Count <= 0)
        readClassifications();
      int i;
      for (i = 0; i < classificationList.Count; i++)
      {
        if (string.Compare(classLabel, classificationList[i].label, true) == 0)
        {
          classificationType = i;
          break;
        }

      }
      if (classificationType < 0)
        return labels;

       categories = classificationList[classificationType].categories;

      
      for ( i=0; i<categories.Count; i++)
      {

        if (string.Compare(categories[i].label, catLabel, true) == 0)
        {
          catIndx = i;
          break;
        }
      }

      if (catIndx >= 0)
        subCategories = classificationList[classificationType].categories[catIndx].subcategories;

      if (subCategories != null)
      {
        for (i = 0; i < subCategories.Count; i++)
        {
          labels.Add(subCategories[i].label);
        }
      }

      return labels;
    }
    #endregion
  }
}
