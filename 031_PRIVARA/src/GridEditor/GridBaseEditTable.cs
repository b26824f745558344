/*
 * Builds, fills and saves the DataTable behind one grid-editor table, with the grid option
 * deciding how the rows are read and written. GetData usually starts by running the parent-id
 * update procedure and stops quietly if that fails. It then either points a SqlDataAdapter at a
 * SELECT built from the column model or a glbEdit stored procedure and fills the table, or hands
 * loading to a GridLoad* helper. The shared baseQuery.WorkList is the column model: it is read by
 * QueryId, then extended with user-chosen id-code and product columns, and FormatEditTable turns
 * it into typed columns plus trailing status columns. The WorkList must be loaded and extended
 * before FormatEditTable runs, and an adapter must be set up before any Fill; row helpers mark
 * RecordStatus and shift dates, and SetData passes the edited table to the saver for the option.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;

using PRIVARA.Common;
using PRIVARA.GlobalEditor;
using PRIVARA.GlobalEditor.GridEditor;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.GridEditor
{
  /// <summary>
  /// Holds the editable table, the shared data-access object and the column model for one grid
  /// table. The adapter setup, select text, GetData and SetData are virtual, so a derived class can
  /// change how rows are read or saved.
  /// </summary>
  public class GridBaseEditTable
  {
    /// <summary>
    /// Column model shared by every builder here. getByPk loads its WorkList, addAdditionalColumns,
    /// AddIdCodes and the add*Products methods insert into that same list, and FormatEditTable and
    /// BuildFieldList then read it in order.
    /// </summary>
    protected BaseQueryClass baseQuery;
    /// <summary>
    /// Loaded by QueryId in the adapter setup; BuildSelect turns it into the join clause for the
    /// text query.
    /// </summary>
    protected BaseJoinsClass baseJoins;
    /// <summary>
    /// One data-access object serves every command. Each user clears its parameters and adds its
    /// own, and the adapter's SelectCommand is this object's command, so those parameters travel
    /// with the Fill.
    /// </summary>
    protected PRIVARA.PhdSql.Framework.Dal.IPhdAdo ado;
    /// <summary>
    /// The table the grid edits. The Investments, EcoOptions, WellboreCompletions, StaticVariables
    /// and sorted branches of GetData replace it with a new table.
    /// </summary>
    protected DataTable editData;
    /// <summary>
    /// A new adapter is created by both SetupTableAdapter overloads. SetupTableAdapterSecond reuses
    /// the existing one, so it has to run after one of them.
    /// </summary>
    protected System.Data.SqlClient.SqlDataAdapter adapter;
    /// <summary>
    /// Used as the FROM source, aliased grid, in BuildSelect, and handed to the GridLoad* helpers.
    /// </summary>
    protected string gridTableName;
    /// <summary>
    /// Identifies this grid to the saver classes in SetData and becomes the suffix of the type name
    /// in BuildTableCreate.
    /// </summary>
    public Guid GridGuid;
    /// <summary>
    /// Key for both the baseQuery and baseJoins lookups.
    /// </summary>
    protected int QueryId { get; set; }
    internal GridColumns gridColumns;
    protected int TableColumnId;
    /// <summary>
    /// Ordinal of the RecordStatus column, set by FormatEditTable. DeleteRow treats zero or less as
    /// unset and looks the column up by name.
    /// </summary>
    public int RecordStatusColumnPos { get; set; }
    /// <summary>
    /// Ordinal of AdjRecordStatus, the last column FormatEditTable adds.
    /// </summary>
    public int AdjRecordStatusColumnPos { get; set; }
    /// <summary>
    /// Ordinal of the System.Guid column. It is recorded as the column count just before that
    /// column is added; if there are several, the last one wins.
    /// </summary>
    public int GuidColumnPos { get; set; }
    /// <summary>
    /// Its NextValue becomes the key in column 0 of a row copied in the GeneralInfo grid.
    /// </summary>
    private PRIVARA.Common.SequenceGenerator sg;
    private GridUserDisplayList userDisplayList;
    private string tableTypeName;
    /// <summary>
    /// Text written into the "# of Months" column when a Revenue row with Sequence 1 is copied.
    /// </summary>
    private const string DefaultLEngth = "12";
    private const int adjCaseIdPos = 0;
    private const int adjProdLabel = 1;
    private const int adjOwnershipIdPos = 2;
    private const int adjOwnerAdjIdPos = 3;
    private const int adjSequencePos = 5;
    private const int adjWIPos = 9;
    private const int adjRIPos = 10;
    /// <summary>
    /// Its value of 11 is passed as inPrmsQualifierTypeId by the text-query SetupTableAdapter.
    /// </summary>
    private const int adjNRIPos = 11;
    private const int adjORRIPos = 12;

    /// <summary>
    /// tid and qid default to 0. The constructor creates the data-access object first because the
    /// column helper is built on it.
    /// </summary>
    public GridBaseEditTable(string tName, int tid = 0, int qid = 0)
    {
      this.gridTableName = tName;
      this.ado = PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(true, "");
      this.gridColumns = new GridColumns(ado);
      // The table name matters later: updateParentIdInGrid sends DataForEdit.TableName as
      // inTableName.
      this.editData = new DataTable(tName);
      this.TableColumnId = tid;
      this.QueryId = qid;
      this.baseQuery = new BaseQueryClass();
      this.baseJoins = new BaseJoinsClass();
      this.sg = new PRIVARA.Common.SequenceGenerator(-1, -1);
    }
    /// <summary>
    /// The setter replaces the table without recomputing RecordStatusColumnPos,
    /// AdjRecordStatusColumnPos or GuidColumnPos, which still describe the table they were set on.
    /// </summary>
    public DataTable DataForEdit
    {
      get { return this.editData; }
      set { this.editData = value; }
    }
    /// <summary>
    /// Prepares the text-query adapter used by GeneralInfo and the default branch. It loads
    /// baseJoins for QueryId but does not reload baseQuery. Because BuildSelect reads WorkList, the
    /// caller must load it first; GeneralInfo does so, and the default branch relies on whatever
    /// WorkList already holds.
    /// </summary>
    protected virtual void SetupTableAdapter(List<String> idCodeJoins, GridOptions option)
    {
      PhdSql.Tables.BaseQueryStruc key = new PhdSql.Tables.BaseQueryStruc();
      PhdSql.Tables.BaseJoinsStruc key2 = new PhdSql.Tables.BaseJoinsStruc();

      this.adapter = new System.Data.SqlClient.SqlDataAdapter();
      key.BaseQueryId = QueryId;
      key2.BaseQueryId = QueryId;

      this.baseJoins.getByPk(ref key2);

      // Parameters left over from an earlier command on the shared object would otherwise be sent
      // with this query.
      this.ado.clearParameters();
      this.ado.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
      this.ado.AddInputParameter<int>("inPrmsQualifierTypeId", adjNRIPos);

      // The command is cast to SqlCommand and the connection to SqlConnection. Both casts throw
      // InvalidCastException unless the data-access layer is SQL-client based.
      this.adapter.SelectCommand =
        (System.Data.SqlClient.SqlCommand)this.ado.Command;
      this.adapter.SelectCommand.Connection =
        (System.Data.SqlClient.SqlConnection)this.ado.getConnection();
      this.adapter.SelectCommand.CommandType = CommandType.Text;
      // key.BaseQueryId equals QueryId here. BuildSelect appends the id-code joins only when that
      // value is GridQueriesEnum.General.
      this.adapter.SelectCommand.CommandText = BuildSelect(idCodeJoins, key.BaseQueryId);
    }
    /// <summary>
    /// Prepares the stored-procedure adapter for MonthlyHist, DailyData and TestData. It loads
    /// WorkList, inserts any chosen id-code columns after Case Name, and appends product columns.
    /// It then passes the product column labels, the id-code select and join fragments, the table
    /// guid and the culture name as parameters. The procedure is chosen by optId.
    /// </summary>
    protected virtual void SetupTableAdapter(string tGuid, GridOptions optId,
      List<GridUserDisplay> gridDisplayList, List<String> idCodeJoins,
      IDCodeOptionStruc selectedIdCodeOption1, IDCodeOptionStruc selectedIdCodeOption2,
      IDCodeOptionStruc selectedIdCodeOption3)
    {
      StringBuilder sb = new StringBuilder();
      PhdSql.Tables.BaseQueryStruc key = new PhdSql.Tables.BaseQueryStruc();
      PhdSql.Tables.BaseJoinsStruc key2 = new PhdSql.Tables.BaseJoinsStruc();
      // idx is the first WorkList index holding a product column: 4 for monthly and daily data, 7
      // for test data. It is then shifted past any inserted id-code columns.
      int idx = 4;
      string idCodeCols = "";
      string idCodeColsOuter = "";
      string joinStr = "";
      int addlnColCnt = 0;

      this.adapter = new System.Data.SqlClient.SqlDataAdapter();
      key.BaseQueryId = QueryId;
      this.baseQuery.getByPk(ref key);

      // A BaseColumnId of -1 on the first option means no id-code selection, so the column,
      // outer-column and join strings all stay empty.
      if (selectedIdCodeOption1.BaseColumnId != -1)
      {
        idCodeCols = this.addAdditionalColumns(selectedIdCodeOption1,
          selectedIdCodeOption2, selectedIdCodeOption3);
        idCodeColsOuter = this.getColumnsStringOuter(idCodeCols);
        joinStr = this.addAdditionalJoins(idCodeJoins,
          selectedIdCodeOption1, selectedIdCodeOption2, selectedIdCodeOption3, optId);
      }
      // idCodeCols always ends with ", ", so Split yields one more piece than there are columns.
      // For example, "a.X [X], b.Y [Y], " splits into 3 pieces, giving a count of 2.
      if (string.IsNullOrEmpty(idCodeCols))
        addlnColCnt = 0;
      else
        addlnColCnt = idCodeCols.Split(',').Length - 1;

      if (optId == GridOptions.TestData)
        idx = 7;

      idx = idx + addlnColCnt;
      // addProducts works out its own start from the group label. The loop below then lists
      // bc_Label of every WorkList entry from idx onward as bracketed names, e.g. "[A], [B]".
      this.addProducts(this.baseQuery, gridDisplayList, addlnColCnt);

      for (int i = idx; i < this.baseQuery.Count; i++)
      {
        if (sb.Length > 0)
          sb.Append(", ");
        sb.Append("[" + this.baseQuery.WorkList[i].bc_Label + "]");
      }
      key2.BaseQueryId = QueryId;
      this.baseJoins.getByPk(ref key2);

      this.ado.clearParameters();
      this.ado.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
      // ReadTestHistoryData receives no colLabels parameter; the other two procedures do.
      if (optId != GridOptions.TestData)
        this.ado.AddInputParameter<string>("colLabels", sb.ToString());
      this.ado.AddInputParameter<string>("tableGuid", tGuid);
      // Passes the current culture name, such as "en-US".
      this.ado.AddInputParameter<string>("inCountryLabel", CultureInfo.CurrentCulture.Name);
      this.ado.AddInputParameter<string>("inColsStr", idCodeCols);
      this.ado.AddInputParameter<string>("inColsStrOuter", idCodeColsOuter);
      this.ado.AddInputParameter<string>("inJoinsStr", joinStr);

      this.adapter.SelectCommand =
        (System.Data.SqlClient.SqlCommand)this.ado.Command;
      this.adapter.SelectCommand.Connection =
        (System.Data.SqlClient.SqlConnection)this.ado.getConnection();
      this.adapter.SelectCommand.CommandType = CommandType.StoredProcedure;

      // Options other than these three leave CommandText as the command object already had it.
      switch (optId)
      {
        case GridOptions.MonthlyHist:
          this.adapter.SelectCommand.CommandText = "glbEdit.ReadMonthlyHistory";
          break;
        case GridOptions.DailyData:
          this.adapter.SelectCommand.CommandText = "glbEdit.ReadDailyHistory";
          break;
        case GridOptions.TestData:
          this.adapter.SelectCommand.CommandText = "glbEdit.ReadTestHistoryData";
          break;
      }
    }
    /// <summary>
    /// Points the existing adapter at the NoHist variant for daily or monthly data. It sends the
    /// scenario, table guid and id-code column and join strings, but not colLabels, the culture or
    /// the outer columns. It calls addAdditionalColumns again, which inserts the chosen columns
    /// into WorkList again after Case Name.
    /// </summary>
    protected virtual void SetupTableAdapterSecond(string tGuid, GridOptions optId,
      List<String> idCodeJoins,
      IDCodeOptionStruc selectedIdCodeOption1, IDCodeOptionStruc selectedIdCodeOption2,
      IDCodeOptionStruc selectedIdCodeOption3)
    {
      string idCodeCols = "";
      string joinStr = "";

      if (selectedIdCodeOption1.BaseColumnId != -1)
      {
        idCodeCols = this.addAdditionalColumns(selectedIdCodeOption1,
          selectedIdCodeOption2, selectedIdCodeOption3);
        joinStr = this.addAdditionalJoins(idCodeJoins,
          selectedIdCodeOption1, selectedIdCodeOption2, selectedIdCodeOption3, optId);

      }
      this.ado.clearParameters();
      this.ado.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
      this.ado.AddInputParameter<string>("tableGuid", tGuid);
      this.ado.AddInputParameter<string>("inColsStr", idCodeCols);
      this.ado.AddInputParameter<string>("inJoinsStr", joinStr);

      this.adapter.SelectCommand =
        (System.Data.SqlClient.SqlCommand)this.ado.Command;
      this.adapter.SelectCommand.Connection =
        (System.Data.SqlClient.SqlConnection)this.ado.getConnection();
      this.adapter.SelectCommand.CommandType = CommandType.StoredProcedure;

      switch (optId)
      {
        case GridOptions.DailyData:
          this.adapter.SelectCommand.CommandText = "glbEdit.ReadDailyHistoryNoHist";
          break;
        case GridOptions.MonthlyHist:
          this.adapter.SelectCommand.CommandText = "glbEdit.ReadMonthlyHistoryNoHist";
          break;
      }
    }
    /// <summary>
    /// Loads DataForEdit for the chosen option. Most branches first run updateParentIdInGrid and
    /// return with the table untouched if it fails; WellboreCompletions, StaticVariables and the
    /// default branch skip that step. TestData, MonthlyHist, DailyData, Ownership and EcoOptions
    /// index gridDisplayList[0], and GeneralInfo indexes gridDisplayList[1], so those entries must
    /// exist.
    /// </summary>
    public virtual void GetData(List<String> idCodeJoins, GridOptionTypesStruc option, string tGuid,
      List<GridUserDisplay> gridDisplayList,
      IDCodeOptionStruc selectedIdCodeOption1, IDCodeOptionStruc selectedIdCodeOption2,
      IDCodeOptionStruc selectedIdCodeOption3)
    {
      PhdSql.Tables.BaseQueryStruc key = new PhdSql.Tables.BaseQueryStruc();
      DataView dv;
      DataTable dt;
      string idCodeCols = "";
      string joinStr = "";
      int idx = 0;

      switch (option.OptionId)
      {
        case GridOptions.TestData:
          if (!this.updateParentIdInGrid("TestData"))
            return;
          SetupTableAdapter(tGuid, GridOptions.TestData, gridDisplayList, idCodeJoins,
            selectedIdCodeOption1, selectedIdCodeOption2, selectedIdCodeOption3);
          FormatEditTable(option);
          // Filling a Clone keeps the formatted schema while starting with no rows. The DataView
          // sort then yields a new ordered table, and every column in the sort string must exist
          // in that schema or the sort throws.
          dt = DataForEdit.Clone();
          adapter.Fill(dt);
          dv = new DataView(dt);
          dv.ApplyDefaultSort = true;
          dv.Sort = "[Case Id], [CompletionId], [Date], [Time]";
          this.DataForEdit = dv.ToTable();
          for (int i = 0; i < DataForEdit.Columns.Count; i++)
          {
            // Column names and display labels get the same rewrite so they still match; for
            // example, "A_B#C" becomes "A B/C".
            DataForEdit.Columns[i].ColumnName = DataForEdit.Columns[i].ColumnName.Replace('_', ' ').Replace("#", "/");
          }
          for (int i = 0; i < gridDisplayList[0].gridDisplayElement.Count; i++)
          {
            gridDisplayList[0].gridDisplayElement[i].DisplayLabel = gridDisplayList[0].gridDisplayElement[i].DisplayLabel.Replace('_', ' ').Replace("#", "/");
          }
          break;
        case GridOptions.Shrinkage:
          if (!this.updateParentIdInGrid("Shrinkage"))
            return;
          // The key is only read if an id-code column is chosen. FormatEditTable is not called
          // here; the deck loader receives editData as it stands.
          key.BaseQueryId = QueryId;
          this.baseQuery.getByPk(ref key);
          if (selectedIdCodeOption1.BaseColumnId != -1)
          {
            idCodeCols =
            this.addAdditionalColumns(selectedIdCodeOption1, selectedIdCodeOption2,
              selectedIdCodeOption3);
            joinStr = this.addAdditionalJoins(idCodeJoins,
              selectedIdCodeOption1, selectedIdCodeOption2, selectedIdCodeOption3, option.OptionId);
          }
          GridLoadDecks gldSb = new GridLoadDecks(this.editData, this.gridTableName);
          // The deck label differs from the option in two branches: Expenses loads "Expense" and
          // Revenue loads "Price".
          gldSb.LoadDecks("Shrinkage", idCodeCols, joinStr);
          break;
        case GridOptions.Expenses:
          if (!this.updateParentIdInGrid("Expenses"))
            return;
          key.BaseQueryId = QueryId;
          this.baseQuery.getByPk(ref key);
          if (selectedIdCodeOption1.BaseColumnId != -1)
          {
            idCodeCols =
            this.addAdditionalColumns(selectedIdCodeOption1, selectedIdCodeOption2,
              selectedIdCodeOption3);
            joinStr = this.addAdditionalJoins(idCodeJoins,
              selectedIdCodeOption1, selectedIdCodeOption2, selectedIdCodeOption3, option.OptionId);
          }
          GridLoadDecks gldExp = new GridLoadDecks(this.editData, this.gridTableName);
          gldExp.LoadDecks("Expense", idCodeCols, joinStr);
          break;
        case GridOptions.Revenue:
          if (!this.updateParentIdInGrid("Revenue"))
            return;
          key.BaseQueryId = QueryId;
          this.baseQuery.getByPk(ref key);
          if (selectedIdCodeOption1.BaseColumnId != -1)
          {
            idCodeCols =
            this.addAdditionalColumns(selectedIdCodeOption1, selectedIdCodeOption2,
              selectedIdCodeOption3);
            joinStr = this.addAdditionalJoins(idCodeJoins,
              selectedIdCodeOption1, selectedIdCodeOption2, selectedIdCodeOption3, option.OptionId);
          }
          GridLoadDecks gldPrc = new GridLoadDecks(this.editData, this.gridTableName);
          gldPrc.LoadDecks("Price", idCodeCols, joinStr);
          break;
        case GridOptions.Ownership:
          if (!updateParentIdInGrid("Ownership"))
            return;
          key.BaseQueryId = QueryId;
          this.baseQuery.getByPk(ref key);
          if (selectedIdCodeOption1.BaseColumnId != -1)
          {
            idCodeCols =
            this.addAdditionalColumns(selectedIdCodeOption1, selectedIdCodeOption2,
              selectedIdCodeOption3);
            joinStr = this.addAdditionalJoins(idCodeJoins,
              selectedIdCodeOption1, selectedIdCodeOption2, selectedIdCodeOption3, option.OptionId);
          }
          // The count of id-code columns, worked out as in SetupTableAdapter, shifts where
          // addAdjOwnerProducts starts reading (33 plus the count). GridLoadOwnership then fills
          // editData in place.
          if (string.IsNullOrEmpty(idCodeCols))
            idx = 0;
          else
            idx = idCodeCols.Split(',').Length - 1;

          this.addAdjOwnerProducts(this.baseQuery, gridDisplayList, idx);
          FormatEditTable(option);
          GridLoadOwnership gldOwn = new GridLoadOwnership(this.gridTableName);
          gldOwn.LoadOwnership(editData, idCodeCols, joinStr);
          break;
        case GridOptions.Investments:
          if (!this.updateParentIdInGrid("Investments"))
            return;
          key.BaseQueryId = QueryId;
          this.baseQuery.getByPk(ref key);
          if (selectedIdCodeOption1.BaseColumnId != -1)
          {
            idCodeCols =
            this.addAdditionalColumns(selectedIdCodeOption1, selectedIdCodeOption2,
              selectedIdCodeOption3);
            joinStr = this.addAdditionalJoins(idCodeJoins,
              selectedIdCodeOption1, selectedIdCodeOption2, selectedIdCodeOption3, option.OptionId);
          }
          // The table is formatted, then replaced by whatever LoadInvestments returns. The column
          // positions recorded by FormatEditTable stay as they were set.
          FormatEditTable(option);
          GridLoadInvestments gldInv = new GridLoadInvestments(this.gridTableName);
          this.editData = gldInv.LoadInvestments(idCodeCols, joinStr);
          break;
        case GridOptions.MonthlyHist:
          if (!this.updateParentIdInGrid("MonthlyHistory"))
            return;
          SetupTableAdapter(tGuid, GridOptions.MonthlyHist, gridDisplayList, idCodeJoins,
            selectedIdCodeOption1, selectedIdCodeOption2, selectedIdCodeOption3);
          FormatEditTable(option);
          // AddPk puts a Case ID + Date primary key on the formatted table, and Clone copies it.
          // Because a key is present, the second Fill refreshes rows whose key is already there
          // instead of adding duplicates.
          AddPk();
          dt = DataForEdit.Clone();

          this.adapter.Fill(dt);
          // The second Fill pulls rows from the NoHist procedure into the same dt before the sort.
          this.SetupTableAdapterSecond(tGuid, GridOptions.MonthlyHist,
            idCodeJoins,
            selectedIdCodeOption1, selectedIdCodeOption2, selectedIdCodeOption3);

          this.adapter.Fill(dt);
          dv = new DataView(dt);
          dv.ApplyDefaultSort = true;
          dv.Sort = "[Case ID], [Date]";
          this.DataForEdit = dv.ToTable();
          for (int i = 0; i < DataForEdit.Columns.Count; i++)
          {
            // Only underscores are replaced here; '#' is left as it is, unlike in TestData.
            DataForEdit.Columns[i].ColumnName = DataForEdit.Columns[i].ColumnName.Replace('_', ' ');
          }
          for (int i = 0; i < gridDisplayList[0].gridDisplayElement.Count; i++)
          {
            gridDisplayList[0].gridDisplayElement[i].DisplayLabel = gridDisplayList[0].gridDisplayElement[i].DisplayLabel.Replace('_', ' ');
          }

          break;
        case GridOptions.DailyData:
          if (!this.updateParentIdInGrid("DailyData"))
            return;
          SetupTableAdapter(tGuid, GridOptions.DailyData, gridDisplayList, idCodeJoins,
            selectedIdCodeOption1, selectedIdCodeOption2, selectedIdCodeOption3);
          FormatEditTable(option);
          AddPk();
          // Each Fill runs the command and, with the primary key set, merges rows by Case ID +
          // Date. DataForEdit is replaced afterwards by the sorted copy of dt.
          adapter.Fill(this.DataForEdit);
          dt = DataForEdit.Clone();
          this.adapter.Fill(dt);

          this.SetupTableAdapterSecond(tGuid, GridOptions.DailyData,
            idCodeJoins,
            selectedIdCodeOption1, selectedIdCodeOption2, selectedIdCodeOption3);

          this.adapter.Fill(dt);
          dv = new DataView(dt);
          dv.ApplyDefaultSort = true;
          dv.Sort = "[Case ID], [Date]";
          this.DataForEdit = dv.ToTable();
          for (int i = 0; i < DataForEdit.Columns.Count; i++)
          {
            DataForEdit.Columns[i].ColumnName = DataForEdit.Columns[i].ColumnName.Replace('_', ' ');
          }
          for (int i = 0; i < gridDisplayList[0].gridDisplayElement.Count; i++)
          {
            gridDisplayList[0].gridDisplayElement[i].DisplayLabel = gridDisplayList[0].gridDisplayElement[i].DisplayLabel.Replace('_', ' ');
          }
          break;
        case GridOptions.GeneralInfo:
          // GeneralInfo appends id-code columns from gridDisplayList[1], builds the text SELECT,
          // adds the IsLinked column during formatting, and loads through LoadTable, which also
          // rewrites the link dates.
          key.BaseQueryId = QueryId;
          if (!this.updateParentIdInGrid("GeneralInfo"))
            return;
          this.baseQuery.getByPk(ref key);
          this.AddIdCodes(this.baseQuery, gridDisplayList);
          SetupTableAdapter(idCodeJoins, option: GridOptions.GeneralInfo);
          FormatEditTable(option);
          LoadTable();
          for (int i = 0; i < DataForEdit.Columns.Count; i++)
          {
            DataForEdit.Columns[i].ColumnName = DataForEdit.Columns[i].ColumnName.Replace('_', ' ');
          }
          break;
        case GridOptions.EcoOptions:
          if (!this.updateParentIdInGrid("EcoOptions"))
            return;
          key.BaseQueryId = QueryId;
          this.baseQuery.getByPk(ref key);
          if (selectedIdCodeOption1.BaseColumnId != -1)
          {
            idCodeCols = this.addAdditionalColumns(selectedIdCodeOption1, selectedIdCodeOption2,
              selectedIdCodeOption3);
            joinStr = this.addAdditionalJoins(idCodeJoins,
              selectedIdCodeOption1, selectedIdCodeOption2, selectedIdCodeOption3, option.OptionId);
          }
          if (string.IsNullOrEmpty(idCodeCols))
            idx = 0;
          else
            idx = idCodeCols.Split(',').Length - 1;
          // Volume-multiplier columns are inserted starting at index 17 plus the id-code count.
          // The returned table from LoadEcoOptions replaces editData.
          this.addVolumeMultiplierProducts(this.baseQuery, gridDisplayList, idx);
          this.FormatEditTable(option);
          GridLoadEcoOptions gleo = new GridLoadEcoOptions(gridTableName);
          this.editData = gleo.LoadEcoOptions(editData, idCodeCols, joinStr);
          break;
        case GridOptions.WellboreCompletions:
          key.BaseQueryId = QueryId;
          this.baseQuery.getByPk(ref key);
          if (selectedIdCodeOption1.BaseColumnId != -1)
          {
            idCodeCols =
            this.addAdditionalColumns(selectedIdCodeOption1, selectedIdCodeOption2,
              selectedIdCodeOption3);
            joinStr = this.addAdditionalJoins(idCodeJoins,
              selectedIdCodeOption1, selectedIdCodeOption2, selectedIdCodeOption3, option.OptionId);
          }
          // No parent-id update runs for this option; the loader's returned table becomes
          // editData.
          this.FormatEditTable(option);
          GridLoadWbCompletions gldWbc = new GridLoadWbCompletions(this.gridTableName);
          this.editData = gldWbc.LoadWellboreComp(idCodeCols, joinStr);
          break;

        case GridOptions.StaticVariables:
          key.BaseQueryId = QueryId;
          this.baseQuery.getByPk(ref key);
          if (selectedIdCodeOption1.BaseColumnId != -1)
          {
            idCodeCols = this.addAdditionalColumns(selectedIdCodeOption1, selectedIdCodeOption2,
              selectedIdCodeOption3);
            joinStr = this.addAdditionalJoins(idCodeJoins,
              selectedIdCodeOption1, selectedIdCodeOption2, selectedIdCodeOption3, option.OptionId);
          }
          this.FormatEditTable(option);
          gridLoadStaticVars gldStVars = new gridLoadStaticVars(this.gridTableName);
          this.editData = gldStVars.LoadStaticVariables(idCodeCols, joinStr);
          break;
        default:
          // The text query is built from the WorkList as it currently stands, because this branch
          // does not reload it by key.
          SetupTableAdapter(idCodeJoins, option: GridOptions.None);
          FormatEditTable(option);
          LoadTable();
          break;
      }
    }
    /// <summary>
    /// Runs GlbEdit.UpdateParentId with the Incrementals group type, the scenario, the table name
    /// and the option name as inColName. It opens the connection only if it is not open, and closes
    /// only a connection it opened itself, so a caller's open connection stays open. Any exception
    /// is swallowed and returns false, which makes GetData stop without loading.
    /// </summary>
    private bool updateParentIdInGrid(string optionName)
    {
      bool result = true;
      bool opened = false;
      this.ado.clearParameters();
      this.ado.AddInputParameter<int>("inGroupTypeId",
        (int)LinksGroupTypeEnum.Incrementals);
      this.ado.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
      this.ado.AddInputParameter<string>("inTableName", this.DataForEdit.TableName);
      this.ado.AddInputParameter<string>("inColName", optionName);
      this.ado.CmdType = System.Data.CommandType.StoredProcedure;
      this.ado.CmdText = "GlbEdit.UpdateParentId";
      try
      {
        if ((this.ado.State != System.Data.ConnectionState.Open))
        {
          this.ado.openConnection();
          opened = true;
        }

        this.ado.ExecuteNonQuery();
      }
      catch (Exception)
      {
        result = false;
      }
      finally
      {
        if ((opened && (this.ado.State != System.Data.ConnectionState.Closed)))
        {
          this.ado.closeConnection();
        }
      }

      return result;
    }
    /// <summary>
    /// Appends one General-query entry per element of gridDisplayList[1], all with alias "cice" and
    /// bc_Label taken from IdCodeCol. BuildFieldList later joins alias and id-code id, so an entry
    /// with IdCodeId 5 and label Col is read as cice5.Col.
    /// </summary>
    private void AddIdCodes(BaseQueryClass bQuery, List<GridUserDisplay> gridDisplayList)
    {
      GridUserDisplay user = gridDisplayList[1];
      for (int i = 0; i < user.gridDisplayElement.Count; i++)
      {
        PhdSql.Tables.BaseQueryStruc key = new PhdSql.Tables.BaseQueryStruc();
        key.bc_DataType = user.gridDisplayElement[i].DataType;
        key.BaseQueryId = (int)GridQueriesEnum.General;
        key.BaseTableId = 9;
        key.bt_Alias = "cice";
        key.bc_DisplayLabel = user.gridDisplayElement[i].DisplayLabel;
        key.bc_EditControlType = (byte)user.gridDisplayElement[i].EditControl;
        key.bc_editStatus = (int)user.gridDisplayElement[i].EditStatus;
        key.bc_IdCodeId = user.gridDisplayElement[i].IdCodeId;
        key.bc_Label = user.gridDisplayElement[i].IdCodeCol;
        key.Sequence = user.gridDisplayElement[i].Sequence;
        bQuery.WorkList.AddFromRead(key);
      }
    }
    /// <summary>
    /// Appends the product columns of gridDisplayList[0] as Production-query entries with alias
    /// "cmp". The first 4 elements are skipped, or 7 for the "Test Data" and "Production Tests"
    /// groups, plus the id-code count. For example, 10 elements with no id codes in a monthly group
    /// yield entries from elements 4 to 9.
    /// </summary>
    private void addProducts(BaseQueryClass bQuery, List<GridUserDisplay> gridDisplayList, int adnlColCnt = 0)
    {
      GridUserDisplay user;

      int idx = 4 + adnlColCnt;
      user = gridDisplayList[0];
      if (gridDisplayList[0].GroupLabel == "Test Data" ||
        gridDisplayList[0].GroupLabel == "Production Tests")
        idx = 7 + adnlColCnt;

      for (int i = idx; i < user.gridDisplayElement.Count; i++)
      {
        PhdSql.Tables.BaseQueryStruc key = new PhdSql.Tables.BaseQueryStruc();
        key.bc_DataType = user.gridDisplayElement[i].DataType;
        key.BaseQueryId = (int)GridQueriesEnum.Production;
        key.BaseTableId = 9;
        key.bt_Alias = "cmp";
        key.bc_DisplayLabel = user.gridDisplayElement[i].DisplayLabel;
        key.bc_EditControlType = (byte)user.gridDisplayElement[i].EditControl;
        key.bc_editStatus = (int)user.gridDisplayElement[i].EditStatus;
        key.bc_IdCodeId = user.gridDisplayElement[i].IdCodeId;
        key.bc_Label = user.gridDisplayElement[i].IdCodeCol;
        key.Sequence = user.gridDisplayElement[i].Sequence;
        bQuery.WorkList.AddFromRead(key);
      }
    }
    /// <summary>
    /// Walks gridDisplayList[0] from index 17 plus the id-code count and stops at the first display
    /// label containing "sd_". Each entry is inserted at the same index it had in the display list
    /// rather than appended, so List.Insert throws if that index is beyond the current WorkList
    /// count.
    /// </summary>
    private void addVolumeMultiplierProducts(BaseQueryClass bQuery, List<GridUserDisplay> gridDisplayList, int addnlColCnt = 0)
    {
      GridUserDisplay user = gridDisplayList[0];

      int idx = 17 + addnlColCnt;

      for (int i = idx; i < user.gridDisplayElement.Count; i++)
      {
        if (user.gridDisplayElement[i].DisplayLabel.Contains("sd_"))
          break;
        PhdSql.Tables.BaseQueryStruc key = new PhdSql.Tables.BaseQueryStruc();
        key.bc_DataType = user.gridDisplayElement[i].DataType;
        key.BaseQueryId = (int)GridQueriesEnum.EconEditor;
        key.BaseTableId = 1019;
        key.bt_Alias = "vm";
        key.bc_DisplayLabel = user.gridDisplayElement[i].DisplayLabel;
        key.bc_EditControlType = (byte)user.gridDisplayElement[i].EditControl;
        key.bc_editStatus = (int)user.gridDisplayElement[i].EditStatus;
        key.bc_IdCodeId = user.gridDisplayElement[i].IdCodeId;
        key.bc_Label = user.gridDisplayElement[i].IdCodeCol;
        key.Sequence = user.gridDisplayElement[i].Sequence;
        bQuery.WorkList.Insert(i, key);
      }
    }
    /// <summary>
    /// Appends every element of gridDisplayList[0] from index 33 plus the id-code count as
    /// Ownership-query entries on the Interests table with alias "cao".
    /// </summary>
    private void addAdjOwnerProducts(BaseQueryClass bQuery, List<GridUserDisplay> gridDisplayList, int adnlColCnt = 0)
    {
      GridUserDisplay user;

      int idx = 33 + adnlColCnt;
      user = gridDisplayList[0];
      for (int i = idx; i < user.gridDisplayElement.Count; i++)
      {
        PhdSql.Tables.BaseQueryStruc key = new PhdSql.Tables.BaseQueryStruc();
        key.bc_DataType = user.gridDisplayElement[i].DataType;
        key.BaseQueryId = (int)GridQueriesEnum.Ownership;
        key.BaseTableId = (int)BaseTablesEnum.Interests;
        key.bt_Alias = "cao";
        key.bc_DisplayLabel = user.gridDisplayElement[i].DisplayLabel;
        key.bc_EditControlType = (byte)user.gridDisplayElement[i].EditControl;
        key.bc_editStatus = (int)user.gridDisplayElement[i].EditStatus;
        key.bc_IdCodeId = user.gridDisplayElement[i].IdCodeId;
        key.bc_Label = user.gridDisplayElement[i].IdCodeCol;
        key.Sequence = user.gridDisplayElement[i].Sequence;
        bQuery.WorkList.AddFromRead(key);
      }
    }
    /// <summary>
    /// Finds the first WorkList entry whose trimmed, upper-cased label is "CASE NAME" and inserts
    /// the chosen options directly after it. The first option is always used; options two and three
    /// are skipped when null or when BaseColumnId is -1. It also returns a select fragment
    /// "alias.column [Label], ..." ending in ", ". If Case Name has Sequence 3 and two options are
    /// used, they get 4 and 5. With no Case Name entry, the index runs past the end and throws.
    /// </summary>
    private string addAdditionalColumns(IDCodeOptionStruc selectedIdCodeOption1,
      IDCodeOptionStruc selectedIdCodeOption2, IDCodeOptionStruc selectedIdCodeOption3)
    {
      bool found = false;
      int a = 0;
      int seq = 0;
      StringBuilder str = new StringBuilder();
      PhdSql.Tables.BaseQueryStruc colItem = null;

      while (!found)
      {
        PhdSql.Tables.BaseQueryStruc item = this.baseQuery.WorkList[a];

        // Find where to add the id columns to the list
        if (item.bc_DisplayLabel.Trim().ToUpper() == "CASE NAME")
        {
          found = true;
          seq = item.Sequence + 1;
          colItem = new PhdSql.Tables.BaseQueryStruc();
          colItem.BaseQueryId = selectedIdCodeOption1.BaseQueryId;
          colItem.BaseColumnId = selectedIdCodeOption1.BaseColumnId;
          colItem.Sequence = seq;
          colItem.bc_Label = selectedIdCodeOption1.ColumnLabel;
          colItem.bc_DisplayLabel = selectedIdCodeOption1.DisplayLabel;
          colItem.bc_DataType = selectedIdCodeOption1.DataType;
          colItem.bc_editStatus = (int)selectedIdCodeOption1.EditStatus;
          colItem.bc_EditControlType = (byte)selectedIdCodeOption1.EditControlType;
          colItem.bc_IdCodeId = selectedIdCodeOption1.IdCodeId;
          colItem.bc_ControlSource = (byte)selectedIdCodeOption1.ControlSource;
          this.baseQuery.WorkList.Insert(++a, colItem);

          // For an id-code option, underscores in the label become spaces, so "Well_Name" gives "
          // [Well Name]". Other labels are only trimmed. getColumnsStringOuter later extracts this
          // bracketed part.
          string idsLabel = (colItem.bc_IdCodeId > 0) ?
            " [" + selectedIdCodeOption1.DisplayLabel.Replace("_", " ").Trim() + "]" : " [" + selectedIdCodeOption1.DisplayLabel.Trim() + "]";
          str.Append(selectedIdCodeOption1.Alias.Trim() + "." + selectedIdCodeOption1.ColumnLabel.Trim() + idsLabel);

          if (selectedIdCodeOption2 != null)
          {
            if (selectedIdCodeOption2.BaseColumnId != -1)
            {
              colItem = new PhdSql.Tables.BaseQueryStruc();
              colItem.BaseQueryId = selectedIdCodeOption2.BaseQueryId;
              colItem.BaseColumnId = selectedIdCodeOption2.BaseColumnId;
              colItem.Sequence = ++seq;
              colItem.bc_Label = selectedIdCodeOption2.ColumnLabel;
              colItem.bc_DisplayLabel = selectedIdCodeOption2.DisplayLabel;
              colItem.bc_DataType = selectedIdCodeOption2.DataType;
              colItem.bc_editStatus = (int)selectedIdCodeOption2.EditStatus;
              colItem.bc_EditControlType = (byte)selectedIdCodeOption2.EditControlType;
              colItem.bc_IdCodeId = selectedIdCodeOption2.IdCodeId;
              colItem.bc_ControlSource = (byte)selectedIdCodeOption2.ControlSource;
              this.baseQuery.WorkList.Insert(++a, colItem);
              idsLabel = (colItem.bc_IdCodeId > 0) ?
                " [" + selectedIdCodeOption2.DisplayLabel.Replace("_", " ").Trim() + "]" : " [" + selectedIdCodeOption2.DisplayLabel.Trim() + "]";
              str.Append(", " + selectedIdCodeOption2.Alias.Trim() + "." + selectedIdCodeOption2.ColumnLabel.Trim() + idsLabel);
            }

          }
          if (selectedIdCodeOption3 != null)
          {
            if (selectedIdCodeOption3.BaseColumnId != -1)
            {
              colItem = new PhdSql.Tables.BaseQueryStruc();
              colItem.BaseQueryId = selectedIdCodeOption3.BaseQueryId;
              colItem.BaseColumnId = selectedIdCodeOption3.BaseColumnId;
              colItem.Sequence = ++seq;
              colItem.bc_Label = selectedIdCodeOption3.ColumnLabel;
              colItem.bc_DisplayLabel = selectedIdCodeOption3.DisplayLabel;
              colItem.bc_DataType = selectedIdCodeOption3.DataType;
              colItem.bc_editStatus = (int)selectedIdCodeOption3.EditStatus;
              colItem.bc_EditControlType = (byte)selectedIdCodeOption3.EditControlType;
              colItem.bc_IdCodeId = selectedIdCodeOption3.IdCodeId;
              colItem.bc_ControlSource = (byte)selectedIdCodeOption3.ControlSource;
              this.baseQuery.WorkList.Insert(++a, colItem);
              idsLabel = (colItem.bc_IdCodeId > 0) ?
                " [" + selectedIdCodeOption3.DisplayLabel.Replace("_", " ").Trim() + "]" : " [" + selectedIdCodeOption3.DisplayLabel.Trim() + "]";
              str.Append(", " + selectedIdCodeOption3.Alias.Trim() + "." + selectedIdCodeOption3.ColumnLabel.Trim() + idsLabel);
            }

          }
          // The trailing ", " lets callers paste the fragment in front of other columns. It is
          // also why callers subtract one from the Split count.
          str.Append(", ");
        }
        a = a + 1;
      }
      return str.ToString();
    }
    /// <summary>
    /// Joins all the supplied idCodeJoins in order, with nothing added between them. It then adds a
    /// join for each selected option that is not an id code (IdCodeId 0) and whose table is not
    /// Cases.Cases, compared case-insensitively through ToUpper. The first option is dereferenced
    /// without a null check.
    /// </summary>
    private string addAdditionalJoins(List<string> idCodeJoins, IDCodeOptionStruc selectedIdCodeOption1,
      IDCodeOptionStruc selectedIdCodeOption2,
      IDCodeOptionStruc selectedIdCodeOption3, GridOptions option)
    {
      StringBuilder strBld = new StringBuilder();

      foreach (string str in idCodeJoins)
      {
        strBld.Append(str);
      }

      if ((selectedIdCodeOption1.IdCodeId == 0) &&
        (selectedIdCodeOption1.TableName.Trim().ToUpper() != "CASES.CASES"))
      {
        this.switchAddAdnlJoins(selectedIdCodeOption1, strBld, option);
      }
      if (selectedIdCodeOption2 != null)
      {
        if ((selectedIdCodeOption2.IdCodeId == 0) &&
        (selectedIdCodeOption2.TableName.Trim().ToUpper() != "CASES.CASES"))
        {
          this.switchAddAdnlJoins(selectedIdCodeOption2, strBld, option);
        }
      }
      if (selectedIdCodeOption3 != null)
      {
        if ((selectedIdCodeOption3.IdCodeId == 0) &&
        (selectedIdCodeOption3.TableName.Trim().ToUpper() != "CASES.CASES"))
        {
          this.switchAddAdnlJoins(selectedIdCodeOption3, strBld, option);
        }
      }

      return strBld.ToString();
    }
    /// <summary>
    /// Chooses a join fragment by the option's upper-cased display label; labels not listed add
    /// nothing. The fragments refer to the aliases cc and grid, which the receiving query must
    /// define. Phase configuration appends cqp, then cpq, then mpc, since each join refers to the
    /// alias before it.
    /// </summary>
    private void switchAddAdnlJoins(IDCodeOptionStruc struc, StringBuilder sb,
      GridOptions option)
    {
      string prmsJoin = " inner join cases.prmsQualifiersWithLabels(@inScenId, 11) prms on " +
          "prms.caseId = cc.casecaseId ";
      string cqp = " inner join Cases.Qualifier cqp on cqp.CorpScenarioId = grid.CorpScenarioId" +
        " and cqp.CaseCaseId = cc.CaseCaseId and cqp.CorpQualifierTypeId = 1 ";

      string cpq = " inner join Cases.ProjectionQualifier cpq on cpq.CaseCaseId = cc.CaseCaseId" +
        " and cpq.CorpQualifierId = cqp.QualifierHasData ";
      string mpc = " inner join Model.PhaseConfiguration mpc on " +
        " mpc.ModelPhaseConfigurationId = cpq.ModelPhaseConfigurationId ";
      switch (struc.DisplayLabel.Trim().ToUpper())
      {
        case "CONVENTION":
          // The option's own alias names the joined table. For example, alias "cv" gives "inner
          // join Corp.Convention cv on cv.CorpConventionId = cc.CorpConventionId".
          sb.Append(" inner join Corp.Convention " + struc.Alias.Trim() + " on " + struc.Alias.Trim() +
            ".CorpConventionId = cc.CorpConventionId");
          break;
        case "PHASE CONFIGURATION":
          sb.Append(cqp + cpq + mpc);
          break;
        case "WELL TYPE":
          sb.Append(" inner join Corp.WellType " + struc.Alias.Trim() + " on " + struc.Alias.Trim() +
            ".CorpWellTypeId = cc.WellType");
          break;
        case "CURRENCY":
          sb.Append(" inner join Corp.Currency " + struc.Alias.Trim() + " on " + struc.Alias.Trim() +
            ".CorpCurrencyId = cc.CorpCurrencyId");
          break;
        case "CATEGORY":
        case "CLASSIFICATION":
        case "SUBCATEGORY":
          // Category, classification and subcategory share the same prms join. The IndexOf check
          // adds it only once even when two or three of these are selected.
          if (sb.ToString().IndexOf(prmsJoin) == -1)
            sb.Append(prmsJoin);
          break;
      }
    }
    /// <summary>
    /// Keeps only the bracketed alias of each column in the select fragment. Split removes the '[',
    /// so it is put back. For example, "a.X [X], b.Y [Y Z], " becomes "[X], [Y Z], ", and the empty
    /// piece after the last comma is skipped.
    /// </summary>
    private string getColumnsStringOuter(string adnlCols)
    {
      StringBuilder str = new StringBuilder();

      string[] cols = adnlCols.Split(',');
      foreach (string col in cols)
      {
        string[] cParts = col.Trim().Split('[');
        if (cParts.Length > 1)
        {
          str.Append("[" + cParts[1] + ", ");
        }
      }
      return str.ToString();
    }
    /// <summary>
    /// Adds a RecordStatus column that defaults to Clean and records its ordinal as the last
    /// column.
    /// </summary>
    private void addRecordStatus(GridOptionTypesStruc option)
    {
      DataColumn myDataColumn = new DataColumn("RecordStatus",
            Type.GetType("System.Int32"));
      myDataColumn.DefaultValue = (int)RecordStatus.Clean;
      this.editData.Columns.Add(myDataColumn);
      this.RecordStatusColumnPos = this.editData.Columns.Count - 1;
    }
    /// <summary>
    /// Clears all columns and creates one per WorkList entry in order, named by the trimmed display
    /// label and typed by bc_DataType, so column ordinals match WorkList indexes. It then adds
    /// IsLinked (GeneralInfo only), RecordStatus defaulting to Clean, and AdjRecordStatus
    /// defaulting to 0, and records their positions. A repeated name on a column that is not an id
    /// code makes Columns.Add throw DuplicateNameException.
    /// </summary>
    private void FormatEditTable(GridOptionTypesStruc option)
    {
      string colName;
      DataColumn col;
      this.editData.Columns.Clear();
      for (int i = 0; i < this.baseQuery.WorkList.Count; i++)
      {
        switch (this.baseQuery.WorkList[i].bc_DataType)
        {
          case "System.Boolean":
            // Boolean entries become string columns, matching the 'True'/'False' text that
            // BuildFieldList's case expression selects.
            col = new DataColumn(this.baseQuery.WorkList[i].bc_DisplayLabel.Trim(),
              Type.GetType("System.String"));
            if (this.baseQuery.WorkList[i].bc_DefaultValue != string.Empty)
              col.DefaultValue = Convert.ToBoolean(this.baseQuery.WorkList[i].bc_DefaultValue);
            break;
          case "System.Int32":
            // The CaseCaseId column gets no Caption, so its caption stays the column name. Other
            // Int32 columns use the database column label as caption.
            if (this.baseQuery.WorkList[i].bc_Label.Trim() == "CaseCaseId")
            {
              col = new DataColumn(this.baseQuery.WorkList[i].bc_DisplayLabel.Trim(),
              Type.GetType(this.baseQuery.WorkList[i].bc_DataType.Trim()));
            }
            else
            {
              col = new DataColumn(this.baseQuery.WorkList[i].bc_DisplayLabel.Trim(),
                Type.GetType(this.baseQuery.WorkList[i].bc_DataType.Trim()));
              col.Caption = this.baseQuery.WorkList[i].bc_Label.Trim();
            }
            if (this.baseQuery.WorkList[i].bc_DefaultValue != string.Empty)
            {
              if (this.baseQuery.WorkList[i].bc_DefaultValue == "0")
                col.DefaultValue = 0;
              else
                col.DefaultValue = Convert.ToInt32(this.baseQuery.WorkList[i].bc_DefaultValue);
            }
            break;
          case "System.String":
            col = new DataColumn(this.baseQuery.WorkList[i].bc_DisplayLabel.Trim(),
              Type.GetType(this.baseQuery.WorkList[i].bc_DataType.Trim()));
            col.Caption = this.baseQuery.WorkList[i].bc_Label.Trim();
            // String columns take bc_DefaultValue even when it is empty; the other types set a
            // default only when it is not empty.
            col.DefaultValue = this.baseQuery.WorkList[i].bc_DefaultValue;
            break;
          case "System.DateTime":
            col = new DataColumn(this.baseQuery.WorkList[i].bc_DisplayLabel.Trim(),
              Type.GetType(this.baseQuery.WorkList[i].bc_DataType.Trim()));
            // DateTime and TimeSpan columns use the display label as caption instead of bc_Label.
            col.Caption = this.baseQuery.WorkList[i].bc_DisplayLabel.Trim();
            if (this.baseQuery.WorkList[i].bc_DefaultValue != string.Empty)
              col.DefaultValue = Convert.ToDateTime(this.baseQuery.WorkList[i].bc_DefaultValue);
            break;
          case "System.TimeSpan":
            col = new DataColumn(this.baseQuery.WorkList[i].bc_DisplayLabel.Trim(),
              Type.GetType(this.baseQuery.WorkList[i].bc_DataType.Trim()));
            col.Caption = this.baseQuery.WorkList[i].bc_DisplayLabel.Trim();
            col.AllowDBNull = true;
            break;
          case "System.Double":
            col = new DataColumn(this.baseQuery.WorkList[i].bc_DisplayLabel.Trim(),
              Type.GetType(this.baseQuery.WorkList[i].bc_DataType.Trim()));
            col.Caption = this.baseQuery.WorkList[i].bc_Label.Trim();
            if (this.baseQuery.WorkList[i].bc_DefaultValue != string.Empty)
              col.DefaultValue = Convert.ToDouble(this.baseQuery.WorkList[i].bc_DefaultValue);
            col.AllowDBNull = true;
            break;
          case "System.Guid":
            col = new DataColumn(this.baseQuery.WorkList[i].bc_DisplayLabel.Trim(),
              Type.GetType(this.baseQuery.WorkList[i].bc_DataType.Trim()));
            this.GuidColumnPos = this.editData.Columns.Count;
            break;
          default:
            // Any other bc_DataType must be a type name that Type.GetType resolves, because a null
            // type makes the DataColumn constructor throw.
            col = new DataColumn(this.baseQuery.WorkList[i].bc_DisplayLabel.Trim(),
              Type.GetType(this.baseQuery.WorkList[i].bc_DataType.Trim()));
            break;
        }
        // add a (id code) if a column with the same name already exists
        if (this.baseQuery.WorkList[i].bc_IdCodeId > 0)
        {
          colName = col.ColumnName;
          // The check uses the name before underscores are replaced. On a clash, a label such as
          // "Region" becomes the column "Region (Id Code)", and the WorkList display label is
          // rewritten from the new name.
          if (this.editData.Columns.IndexOf(colName) >= 0)
          {
            col.ColumnName = col.ColumnName.Replace("_", " ") + " (Id Code)";
            this.baseQuery.WorkList[i].bc_DisplayLabel = col.ColumnName + " (Id Code)";
          }
          else
          {
            col.ColumnName = col.ColumnName.Replace("_", " ");
          }
        }
        this.editData.Columns.Add(col);
      }
      // add additional fields
      if (option.OptionId == GridOptions.GeneralInfo)
      {
        col = new DataColumn("IsLinked", Type.GetType("System.Boolean"));
        col.DefaultValue = false;
        this.editData.Columns.Add(col);
      }

      // RecordStatus goes after every WorkList column and IsLinked, and AdjRecordStatus goes last.
      // AddNewRow and DeleteRow rely on the stored positions, and the GeneralInfo copy reads the
      // last column by index.
      col = new DataColumn("RecordStatus", Type.GetType("System.Int32"));
      col.DefaultValue = (int)RecordStatus.Clean;
      this.editData.Columns.Add(col);
      this.RecordStatusColumnPos = this.editData.Columns.Count - 1;
      
      col = new DataColumn("AdjRecordStatus", Type.GetType("System.Int32"));
      col.DefaultValue = 0;
      this.editData.Columns.Add(col);
      this.AdjRecordStatusColumnPos = this.editData.Columns.Count - 1;
    }

    // new row functions
    internal DataRow AddNewRow()
    {
      // NewRow fills every column with its default. The row is then marked Insert and appended at
      // the end of the table.
      DataRow dr = this.editData.NewRow();
      dr.SetField<int>(this.RecordStatusColumnPos, (int)RecordStatus.Insert);

      this.editData.Rows.Add(dr);
      return dr;
    }
    /// <summary>
    /// Out-of-range indexes are clamped. With 5 rows, index 9 appends the row at position 5, and
    /// index -2 puts it at position 0. The row must come from this table's NewRow and not be
    /// attached yet, or InsertAt throws.
    /// </summary>
    internal DataRow InsertRow(DataRow dr, int index)
    {
      if ((index >= this.editData.Rows.Count))
      {
        this.editData.Rows.Add(dr);
      }
      else if ((index <= 0))
      {
        this.editData.Rows.InsertAt(dr, 0);
      }
      else
      {
        this.editData.Rows.InsertAt(dr, index);
      }
      return dr;
    }
    /// <summary>
    /// The row is marked Delete rather than removed, so the saver still sees it. A null row is
    /// ignored. If the table has no RecordStatus column, IndexOf returns -1 and SetField throws.
    /// </summary>
    internal void DeleteRow(DataRow dr)
    {
      if (dr != null)
      {
        if (this.RecordStatusColumnPos <= 0)
        {
          this.RecordStatusColumnPos = DataForEdit.Columns.IndexOf("RecordStatus");
        }
        dr.SetField<int>(this.RecordStatusColumnPos, (int)RecordStatus.Delete);
      }
    }
    internal void DeleteRow(int index)
    {
      // Indexes outside the rows are ignored.
      if (index >= 0 && index < this.editData.Rows.Count)
      {
        this.DeleteRow(this.editData.Rows[index]);
      }
    }
    /// <summary>
    /// Copies the flagged columns of row index into dr, then applies option-specific fixes. For
    /// StaticVariables the loop runs to the column count minus one whatever the length of
    /// copyFlags, so copyFlags must have at least that many entries. MonthlyHist and DailyData
    /// shift the copy's date; the other options set RecordStatus to Insert.
    /// </summary>
    internal void CopyDataRow(ref DataRow dr, int index, List<bool> copyFlags, GridOptionTypesStruc option,
      GridAddRowPositionEnum pos)
    {
      int statusCol, seq, lenCol;
      int lastIndex;

      if (option.OptionId == GridOptions.StaticVariables)
        lastIndex = this.editData.Columns.Count - 1;
      else
        lastIndex = copyFlags.Count;

      for (int i = 0; i < lastIndex; i++)
      {
        if (copyFlags[i])
          dr[i] = this.editData.Rows[index][i];
      }
      switch (option.OptionId)
      {
        case GridOptions.MonthlyHist:
          if (pos == GridAddRowPositionEnum.Below)
            AdjustMonthDatesBelow(index, pos, ref dr);
          else
            AdjustMonthDatesAbove(index, pos, ref dr);
          break;
        case GridOptions.DailyData:
          this.AdjustDailyDates(index, pos, dr);
          break;
        case GridOptions.GeneralInfo:
          // Copies the last column (AdjRecordStatus) from the source row, gives the copy a new key
          // from sg in column 0, and marks it Insert.
          dr[dr.Table.Columns.Count - 1] = this.editData.Rows[index][dr.Table.Columns.Count - 1];
          statusCol = DataForEdit.Columns.IndexOf("RecordStatus");
          dr[0] = this.sg.NextValue;
          dr[statusCol] = (int)RecordStatus.Insert;
          break;
        case GridOptions.Revenue:
          statusCol = DataForEdit.Columns.IndexOf("RecordStatus");
          dr[statusCol] = (int)RecordStatus.Insert;
          seq = DataForEdit.Columns.IndexOf("Sequence");
          lenCol = DataForEdit.Columns.IndexOf("# of Months");
          // When the source row's Sequence is 1, "# of Months" gets DefaultLEngth: on the source
          // row if the copy goes below, on the copy if it goes above. Sequence must hold an int,
          // or Field<int> throws.
          if (DataForEdit.Rows[index].Field<int>(seq) == 1)
          {
            if (pos == GridAddRowPositionEnum.Below)
              DataForEdit.Rows[index].SetField<string>(lenCol, DefaultLEngth);
            else
              dr.SetField<string>(lenCol, DefaultLEngth);
          }
          break;
        default:
          statusCol = DataForEdit.Columns.IndexOf("RecordStatus");
          dr[statusCol] = (int)RecordStatus.Insert;
          break;
      }
    }
    /// <summary>
    /// Copies every column after "Deep Water" from row index into dr and sets column 0 to -1. If
    /// there is no "Deep Water" column, IndexOf returns -1, so the copy starts at column 0.
    /// </summary>
    private void CopyIdCodeColumns(int index, DataRow dr)
    {
      int startCol = DataForEdit.Columns.IndexOf("Deep Water") + 1;
      int totalCols = DataForEdit.Columns.Count;

      for (int i = startCol; i < totalCols; i++)
      {
        dr[i] = DataForEdit.Rows[index][i];
      }
      dr[0] = -1;
    }
    /// <summary>
    /// Column 0 holds the case id and rows of one case are expected to be contiguous and
    /// date-ordered, as GetData's sort by Case ID and Date leaves them. For example, with the
    /// source at index 2 and rows 3 and 4 of the same case one and two months later, those rows
    /// move forward a month and are marked Change, and the new row gets the source month plus one.
    /// Then r ends at 5, so row 4 is marked Insert.
    /// </summary>
    private void AdjustMonthDatesBelow(int index, GridAddRowPositionEnum pos, ref DataRow newRow)
    {
      // get all the rows for the case
      DataRow[] d1 = this.editData.Select("[Case ID] = " + editData.Rows[index].Field<int>(0).ToString());
      int r;
      int dateCol, totalRows;
      DateTime d2;
      int statusCol;

      int caseId = editData.Rows[index].Field<int>(0);

      dateCol = editData.Columns.IndexOf("Date");
      statusCol = editData.Columns.IndexOf("RecordStatus");
      newRow.SetField<int>(statusCol, (int)RecordStatus.Change);
      if (index == editData.Rows.Count - 1)   // last row of grid
      {
        // only need to adjust the new row
        d2 = editData.Rows[index].Field<DateTime>(dateCol);
        d2 = d2.AddMonths(1);
        newRow.SetField<DateTime>(dateCol, d2);
        newRow.SetField<int>(statusCol, (int)RecordStatus.Change);
      }
      else   // adjust this row and all below for the case
      {
        r = index + 1;
        totalRows = editData.Rows.Count;

        if (r < totalRows)
        {
          // The loop stops at the first row of another case or at the end of the table. If the
          // next row belongs to another case, nothing shifts and r - 1 equals index.
          while (caseId == editData.Rows[r].Field<int>(0))
          {
            d2 = editData.Rows[r].Field<DateTime>(dateCol);
            editData.Rows[r].SetField<DateTime>(dateCol, d2.AddMonths(1));
            editData.Rows[r].SetField<int>(statusCol, (int)RecordStatus.Change);
            r++;
            if (r >= totalRows)
              break;
          }
        }
        d2 = editData.Rows[index].Field<DateTime>(dateCol);
        if (pos == GridAddRowPositionEnum.Below)
        {
          newRow.SetField<DateTime>(dateCol, d2.AddMonths(1));
        }
        else
        {
          editData.Rows[index].SetField<DateTime>(dateCol, d2);
        }
        // The month that is new to the case is marked as added (status 1): the last shifted row
        // when rows were shifted, else the new row. The source row keeps its status.
        (r - 1 > index ? editData.Rows[r - 1] : newRow).SetField<int>(statusCol, (int)RecordStatus.Insert);
      }
    }
    /// <summary>
    /// Only the new row's date changes: one month before the source row for a copy above, one month
    /// after for a copy below. Other rows of the case are not shifted, and the new row is marked
    /// Change.
    /// </summary>
    private void AdjustMonthDatesAbove(int index, GridAddRowPositionEnum pos, ref DataRow newRow)
    {
      // get all the rows for the case
      DataRow[] d1 = this.editData.Select("[Case Id] = " + editData.Rows[index].Field<int>(0).ToString());
      int caseId = editData.Rows[index].Field<int>(0);
      int dateCol;
      DateTime d2;
      int totalRows;
      int statusCol;

      dateCol = editData.Columns.IndexOf("Date");
      statusCol = editData.Columns.IndexOf("RecordStatus");
      newRow.SetField<int>(statusCol, (int)RecordStatus.Change);
      if (index == 0)
      {
        // adjust only the new row
        d2 = editData.Rows[index].Field<DateTime>(dateCol);
        d2 = d2.AddMonths(-1);
        newRow.SetField<DateTime>(dateCol, d2);
        newRow.SetField<int>(statusCol, (int)RecordStatus.Change);
      }
      else
      {
        totalRows = this.editData.Rows.Count;
        d2 = editData.Rows[index].Field<DateTime>(dateCol);
        if (pos == GridAddRowPositionEnum.Below)
          newRow.SetField<DateTime>(dateCol, d2.AddMonths(1));
        else
          newRow.SetField<DateTime>(dateCol, d2.AddMonths(-1));
      }
    }
    /// <summary>
    /// Sets the new row one day before or after the source row, depending on where it goes. AddDays
    /// carries across month ends, and RecordStatus is not set on this path.
    /// </summary>
    private void AdjustDailyDates(int index, GridAddRowPositionEnum pos, DataRow newRow)
    {
      int dateCol;
      int statusCol;
      DateTime d2;

      dateCol = this.editData.Columns.IndexOf("Date");
      statusCol = this.editData.Columns.IndexOf("RecordStatus");
      if (pos == GridAddRowPositionEnum.Above)
      {
        // adjust only the new row
        d2 = DataForEdit.Rows[index].Field<DateTime>(dateCol);
        d2 = d2.AddDays(-1);
        newRow.SetField<DateTime>(dateCol, d2);
      }
      else
      {
        d2 = DataForEdit.Rows[index].Field<DateTime>(dateCol);
        d2 = d2.AddDays(1);
        newRow.SetField<DateTime>(dateCol, d2);
      }
    }

    private void ProcessGenInfo(DataTable CaseListTable)
    {
    }

    /// <summary>
    /// Clears rows but keeps the columns FormatEditTable built, fills through the adapter prepared
    /// earlier, and then rewrites link dates. Any failure is rethrown wrapped with the load
    /// message. The connection is closed afterwards unless it is already closed.
    /// </summary>
    protected void LoadTable()
    {
      this.editData.Rows.Clear();

      try
      {
        this.ado.openConnection();
        this.adapter.Fill(this.editData);
        this.ProcessLinkDates();
      }
      catch (Exception ex)
      {
        throw new Exception("Load of data for the Grid Editor failed.", ex);
      }
      finally
      {
        if (this.ado.State != ConnectionState.Closed)
        {
          this.ado.closeConnection();
        }
      }
    }
    /// <summary>
    /// Runs only if the table has an ld_LinkDateId column. Each row's ld_* columns are copied into
    /// one reused struct, and its "Link Date" text is replaced by LdToString's text. The other ld_*
    /// columns must then exist and hold non-null values, because Field&lt;int&gt; and
    /// Field&lt;double&gt; throw on DBNull.
    /// </summary>
    private void ProcessLinkDates()
    {
      int pk, ldCol, ldCase, ldProduct, ldOffset, ldType;
      int ldSegment, ldCumVal, ldInvalid;
      DataRow dr;
      DateTime dt;
      string s;
      CorpLinkDateStruc ldStuc = new CorpLinkDateStruc();

      ldCol = DataForEdit.Columns.IndexOf("Link Date");

      ldCase = DataForEdit.Columns.IndexOf("Ld_CaseCaseId");
      ldProduct = DataForEdit.Columns.IndexOf("ld_ProductId");
      ldOffset = DataForEdit.Columns.IndexOf("ld_Offset");
      ldType = DataForEdit.Columns.IndexOf("ld_LinkType");
      ldSegment = DataForEdit.Columns.IndexOf("ld_LinkSegment");
      ldCumVal = DataForEdit.Columns.IndexOf("ld_CumVal");
      pk = DataForEdit.Columns.IndexOf("ld_LinkDateId");
      ldInvalid = DataForEdit.Columns.IndexOf("ld_Invalid");

      if (pk >= 0)
      {
        for (int i = 0; i < DataForEdit.Rows.Count; i++)
        {
          dr = DataForEdit.Rows[i];
          ldStuc.LinkDateId = dr.Field<int>(pk);
          ldStuc.CaseCaseId = dr.Field<int>(ldCase);
          // Link-date text that does not parse is replaced by the current time before formatting.
          if (DateTime.TryParse(dr.Field<string>(ldCol), out dt))
            ldStuc.LinkDate = dt;
          else
            ldStuc.LinkDate = DateTime.Now;
          ldStuc.LinkType = (Link_DatesEnum)dr.Field<int>(ldType);
          ldStuc.Offset = dr.Field<int>(ldOffset);
          ldStuc.ProductId = dr.Field<int>(ldProduct);
          ldStuc.LinkSegment = dr.Field<int>(ldSegment);
          ldStuc.CumVal = dr.Field<double>(ldCumVal);

          s = PRIVARA.PhdSql.Evaluation.LinkDateStrings.LdToString(ldStuc);
          dr.SetField<string>(ldCol, s);
        }
      }
    }

    /// <summary>
    /// Builds one select expression per WorkList entry, in the same order as FormatEditTable's
    /// columns. Each is aliased with its display label, with underscores turned into spaces.
    /// Id-code entries read from a join alias made of bt_Alias plus the id-code id, and Case Name
    /// always comes from grid.casename.
    /// </summary>
    private string BuildFieldList()
    {
      string concatCol;
      StringBuilder sColList = new StringBuilder();
      List<BaseQueryStruc> colList = this.baseQuery.WorkList;
      for (int n = 0; n < colList.Count; n++)
      {
        if (sColList.Length > 0)
          sColList.Append(", ");
        switch (colList[n].bc_DataType)
        {
          case "System.Boolean":
            sColList.Append("case (" + colList[n].bt_Alias + "." + colList[n].bc_Label +
              ") when 1 then 'True' when 0 then 'False' end ");
            sColList.Append(" [" + colList[n].bc_DisplayLabel.Replace("_", " ") + "]");
            break;
          case "System.String":
            if (colList[n].bc_DisplayLabel.Contains("Case Name"))
            {
              sColList.Append(" grid.casename [Case Name] ");
              break;
            }
            // Link-date columns use SQL Server style 101, month/day/year text. A string id-code
            // column with alias cice and id 5 becomes rtrim(isnull(cice5.Label, '')).
            if (colList[n].bc_EditControlType == (int)GridEditControlEnum.LinkDate)
              sColList.Append("convert(varchar(12), " + colList[n].bt_Alias + "." + colList[n].bc_Label + ", 101)");
            else if (colList[n].bc_IdCodeId > 0)
              sColList.Append("rtrim(isnull(" + colList[n].bt_Alias + colList[n].bc_IdCodeId.ToString() + "." +
                colList[n].bc_Label + ", ''))");
            else if (colList[n].bc_Label == "Case Type")
              sColList.Append("isnull(rtrim(grt.label), 'Standard Case') ");
            else if (colList[n].bc_ControlSource == (int)GridEditSourceEnum.ProductsList)
              sColList.Append("rtrim(replace(" + colList[n].bt_Alias + "." + colList[n].bc_Label + ", '_', ' '))");
            else
              sColList.Append("rtrim(" + colList[n].bt_Alias + "." + colList[n].bc_Label + ")");
            // The Case Type label is always aliased [Case Type] and taken from grt.label, which
            // defaults to 'Standard Case' when null.
            if (colList[n].bc_Label == "Case Type")
              sColList.Append(" [Case Type]");
            else
              sColList.Append(" [" + colList[n].bc_DisplayLabel.Replace("_", " ") + "]");
            break;
          case "System.DateTime":
            if (colList[n].bc_IdCodeId > 0)
            {
              concatCol = colList[n].bt_Alias + colList[n].bc_IdCodeId.ToString() + "." + colList[n].bc_Label;
              // Id-code date columns are cast to date and then to varchar(12), so they arrive as
              // text.
              sColList.Append("case " + concatCol + " when null then '' else cast(cast(" +
                concatCol + " as date) as varchar(12)) end ");

            }
            else
              sColList.Append(colList[n].bt_Alias + "." + colList[n].bc_Label);
            sColList.Append(" [" +
            colList[n].bc_DisplayLabel.Replace("_", " ") + "]");
            break;
          default:
            // Numeric id-code columns read 0 where the joined value is null.
            if (colList[n].bc_IdCodeId > 0)
            {
              sColList.Append("isnull(" + colList[n].bt_Alias + colList[n].bc_IdCodeId.ToString() + "." +
                colList[n].bc_Label + ", 0)");
            }
            else
            {
              sColList.Append(colList[n].bt_Alias + "." + colList[n].bc_Label);
            }
            sColList.Append(" [" + colList[n].bc_DisplayLabel.Replace("_", " ") + "]");
            break;
        }
      }
      return sColList.ToString();
    }
    /// <summary>
    /// Builds the full text query. It adds an IsLinked flag that is 1 when grid.Caseid differs from
    /// grid.ParentId, and OrigCaseName from Cases.Cases joined on ParentId. The baseJoins clause
    /// follows, and the id-code joins are added only for the General query.
    /// </summary>
    protected virtual string BuildSelect(List<string> idCodeJoins, int queryId = 0)
    {
      StringBuilder sb = new StringBuilder(50000);
      sb.Append("select ");
      sb.Append(this.BuildFieldList());
      sb.Append(", case when grid.Caseid <> grid.ParentId then 1 else 0 end [IsLinked] ");
      sb.Append(", cc.Label OrigCaseName ");
      sb.Append(" from " + this.gridTableName);
      sb.Append(" grid  \r\n        inner join Cases.Cases cc on \r\n          cc.CaseCaseId = grid.ParentId ");
      sb.Append(this.baseJoins.BuildJoinClause(queryId));
      if (queryId == (int)GridQueriesEnum.General)
      {
        string joinClause = this.BuildIdCodeJoins(idCodeJoins);
        sb.Append(joinClause);
      }
      return sb.ToString();
    }
    /// <summary>
    /// Joins the fragments with no separator, so each must bring its own leading space. The SQL
    /// Server hint option(recompile) ends the text, so nothing can be appended after it.
    /// </summary>
    private string BuildIdCodeJoins(List<string> idCodeJoins)
    {
      StringBuilder joinBld = new StringBuilder(8000);
      for (int i = 0; i < idCodeJoins.Count; i++)
      {
        joinBld.Append(idCodeJoins[i]);
      }
      joinBld.Append(" option(recompile)");
      return joinBld.ToString();
    }
    private void GenInfoTable()
    {
      string s = this.BuildTableCreate("General Info.");
    }
    /// <summary>
    /// Builds a "create type" statement named "PhdQuery." plus idLabel, '_' and GridGuid, and
    /// stores the name in tableTypeName. It adds one column per element of gridDisplayList[0]. For
    /// example, elements (A, Int32) and (B, String, width 20) give "(A int, B nchar(20))".
    /// </summary>
    private string BuildTableCreate(string idLabel)
    {
      StringBuilder str = new StringBuilder();
      List<GridUserDisplayElement> lst;
      this.tableTypeName = "PhdQuery." + idLabel + '_' + this.GridGuid.ToString();
      lst = this.userDisplayList.gridDisplayList[0].gridDisplayElement;
      for (int i = 0; i < lst.Count; i++)
      {
        if (str.Length > 0)
          str.Append(", ");
        str.Append(lst[i].IdCodeCol.Trim() + " ");
        str.Append(this.GetDataType(lst[i].DataType, lst[i].MaxWidth));
      }
      str.Append(")");
      str.Insert(0, "create type " + this.tableTypeName + "(");
      return str.ToString();
    }
    /// <summary>
    /// Maps a .NET type name to a SQL type; any type not listed falls back to int. Strings use
    /// their maximum width as the nchar length.
    /// </summary>
    private string GetDataType(string sysType, int mw)
    {
      string s = "int";
      switch (sysType)
      {
        case "System.Int32":
          s = "int";
          break;
        case "System.Double":
          s = "float";
          break;
        case "System.DateTime":
          s = "datetime";
          break;
        case "System.String":
          s = "nchar(" + mw.ToString() + ")";
          break;
      }
      return s;
    }

    /// <summary>
    /// Passes DataForEdit to the saver for the option; options not listed save nothing. Revenue,
    /// Expenses and Shrinkage share GridPrices with a label, Ownership is keyed by TableIdCl.AppId
    /// rather than GridGuid, and StaticVariables passes 1 instead of projectId.
    /// </summary>
    internal virtual void SetData(int projectId, int scenId, int userId, GridOptionTypesStruc option,
      GridUserDisplayList userDisplayList)
    {
      switch (option.OptionId)
      {
        case GridOptions.Investments:
          GridInvestments gridInvestments = new GridInvestments(this.GridGuid);
          gridInvestments.SetData(projectId, scenId, userId, this.DataForEdit);
          break;
        case GridOptions.GeneralInfo:
          GridGenInfo gridGenInfo = new GridGenInfo(this.GridGuid);
          gridGenInfo.SetData(projectId, scenId, userId, this.DataForEdit);
          break;
        case GridOptions.MonthlyHist:
          GridMonthlyData genMonthlyData = new GridMonthlyData(this.GridGuid);
          genMonthlyData.SetData(projectId, scenId, userId, this.DataForEdit);
          break;
        case GridOptions.TestData:
          GridTestData genTestData = new GridTestData(this.GridGuid);
          genTestData.SetData(projectId, scenId, userId, this.DataForEdit);
          break;
        case GridOptions.DailyData:
          GridDailyData genDailyData = new GridDailyData(this.GridGuid);
          genDailyData.SetData(projectId, scenId, userId, this.DataForEdit);
          break;
        case GridOptions.Ownership:
          GridOwnershipData ownrData =
            new GridOwnershipData(PRIVARA.PhdSql.Framework.Dal.TableIdCl.AppId);
          ownrData.SetData(projectId, scenId, userId, this.DataForEdit);
          break;
        case GridOptions.Revenue:
          GridPrices genPrices = new GridPrices(this.GridGuid, GridOptions.Revenue);
          genPrices.SetData(projectId, scenId, userId, this.DataForEdit, "Prices");
          break;
        case GridOptions.Expenses:
          GridPrices genExpenses = new GridPrices(this.GridGuid, GridOptions.Expenses);
          genExpenses.SetData(projectId, scenId, userId, this.DataForEdit, "Expenses");
          break;
        case GridOptions.Shrinkage:
          GridPrices genShrinkage = new GridPrices(this.GridGuid, GridOptions.Shrinkage);
          genShrinkage.SetData(projectId, scenId, userId, this.DataForEdit, "Shrinkage");
          break;
        case GridOptions.WellboreCompletions:
          GridWbCompletions genWbCompletions =
            new GridWbCompletions(this.GridGuid);
          genWbCompletions.SetData(projectId, scenId, userId, this.DataForEdit);
          break;
        case GridOptions.EcoOptions:
          GridEcoOptions gc = new GridEcoOptions(this.GridGuid);
          gc.SetData(projectId, scenId, userId, this.DataForEdit);
          break;
        case GridOptions.StaticVariables:
          GridStaticVars sv = new GridStaticVars(this.GridGuid);
          sv.SetData(1, scenId, userId, this.DataForEdit);
          break;
      }
    }
    /// <summary>
    /// Turns each row's volume-multiplier columns into (CaseId, ProductLabel, Multiplier) rows. The
    /// case id comes from the current user, not from the row. A product "Gas" is looked up as the
    /// column "VOLUME MULTIPLIER GAS". With no products the result has no columns and no rows, and
    /// a DBNull multiplier makes Field&lt;double&gt; throw.
    /// </summary>
    private DataTable buildVolumeMultipliers(DataTable dt)
    {
      int o;
      DataTable buildDt = new DataTable();
      DataColumn col;
      List<string> vmProducts = getVolumeMultiplierProducts();

      DataRow r;
      if (vmProducts.Count > 0)
      {
        col = new DataColumn("CaseId", Type.GetType("System.Int32"));
        buildDt.Columns.Add(col);
        col = new DataColumn("ProductLabel", Type.GetType("System.String"));
        buildDt.Columns.Add(col);
        col = new DataColumn("Multiplier", Type.GetType("System.Double"));
        buildDt.Columns.Add(col);
      }
      for (int i = 0; i < dt.Rows.Count; i++)
      {
        for (int j = 0; j < vmProducts.Count; j++)
        {
          o = dt.Columns.IndexOf("VOLUME MULTIPLIER " + vmProducts[j].ToUpper());
          if (o >= 0)
          {
            r = buildDt.NewRow();
            r[0] = PRIVARA.Common.CurrentUserClass.Instance.CurrentCaseId;
            r[1] = vmProducts[j];
            r[2] = dt.Rows[i].Field<double>(o);
            buildDt.Rows.Add(r);
          }
        }
      }
      return buildDt;
    }
    /// <summary>
    /// Reads the distinct product labels that have volume multipliers in the current scenario,
    /// trimmed. The GROUP BY collapses repeats. The connection is opened and closed inside this
    /// method.
    /// </summary>
    private List<string> getVolumeMultiplierProducts()
    {
      List<string> retVal = new List<string>();
      this.ado.openConnection();
      this.ado.clearParameters();
      this.ado.AddInputParameter<int>("@inScenarioId", CurrentUserClass.Instance.ScenarioId);
      this.ado.CmdType = CommandType.Text;
      this.ado.CmdText = "select cp.Label\r\n" +
        "          from cases.VolumeMultipliers vm\r\n" +
        "          inner join Corp.product cp on \r\n" +
        "            cp.CorpProductId = vm.CorpProductId\r\n" +
        "          where vm.ScenarioId = @inScenarioId\r\n" +
        "          group by vm.CorpProductId, cp.Label;";
      this.ado.ExecuteReader();
      while (this.ado.Read())
      {
        retVal.Add(this.ado.GetString(0).Trim());
      }
      this.ado.closeConnection();
      return retVal;
    }
    /// <summary>
    /// Sets a two-column primary key of Case ID and Date. If either column is missing, the Columns
    /// lookup returns null and reading Ordinal throws. Both daily and monthly loading rely on this
    /// key so that Fill merges rows.
    /// </summary>
    private void AddPk()
    {
      DataColumn[] keyCols = new DataColumn[2];
      int c1 = this.DataForEdit.Columns["Case ID"].Ordinal;
      keyCols[0] = this.DataForEdit.Columns[c1];
      c1 = this.DataForEdit.Columns["Date"].Ordinal;
      keyCols[1] = this.DataForEdit.Columns[c1];
      this.DataForEdit.PrimaryKey = keyCols;
    }
  }
}
