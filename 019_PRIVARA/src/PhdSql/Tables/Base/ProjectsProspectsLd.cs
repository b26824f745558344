/*
 * Reads and rewrites the link dates of prospect cases for the current scenario through one
 * IPhdAdo, which is reused for every command: parameters are cleared and a new command text set
 * before each one. A caller's case table is filtered by fillCaseIdTable into caseIds, which goes
 * to the database as a RptData.CaseIdType table parameter. Reference dates come back from
 * findReferenceDate or readReferenceDates. The update paths first load the matching corp.LinkDate
 * rows into adjustedLinkDates, then readTypeIds fetches the Eco Start, ECL and Abandonment ids
 * that the update statement uses. Separately, readCasesAdded loads this app's Prospects.casesAdded
 * rows into a work table exposed as CasesAddDt.
 */
using System;


using System.Data;

using PRIVARA.Common;

using PRIVARA.PhdSql.CreateDal;

using PRIVARA.PhdSql.Framework.Dal;

using PRIVARA.PhdSql.Tables.Base;



namespace PRIVARA.PhdSql.Tables.Base
{
  static class ProjectsProspectsLdConst
  {
    internal const string caseIdLbl = "caseId";

    internal const string readReference = "PROSPECTS.casesAddedReadRefDatesOffsets";
  }


  public class ProjectsProspectsLd
  {


    /// <summary>
    /// Built on the first readCasesAdded call from the database definition of TableName in
    /// SchemaName; later reads reuse it and only clear its rows.
    /// </summary>
    private WorkTableCl casesAdded;
    public DateTime refDate { get; set; }


    public DataTable CasesAddDt
    {
      get { return casesAddedDt; }
    }


    /// <summary>
    /// Null until readCasesAdded or createCasesAdded runs, so CasesAddedCount throws a
    /// NullReferenceException before then.
    /// </summary>
    private DataTable casesAddedDt;
    public int CasesAddedCount
    {
      get { return casesAddedDt.Rows.Count; }
    }

    public string TableName 
    { 
      internal set { tableName = value; }
      get { return tableName; } 
    }
    private string tableName = "CasesAdded";

    public string SchemaName
    {
      get { return schemaName; }
    }
    private string schemaName = "Prospects";

    public string FullTableName
    {
      // Gives Prospects.CasesAdded unless TableName has been changed through its internal setter.
      get { return this.schemaName + "." + this.tableName; }
    }

    /// <summary>
    /// Set only by the string constructor; the other constructors leave it null. createCasesAdded
    /// passes this field, not its parameter, to the work table.
    /// </summary>
    private string dbName;

    /// <summary>
    /// These three ids are filled by readTypeIds before each update and stay 0 until then.
    /// </summary>
    private int eclTypeId;
    private int ecoStartId;
    private int abandonCatId;
    /// <summary>
    /// Holds the corp.LinkDate rows to update, with columns in adjustedLinkDatePos order; it is
    /// sent as the prospects.updateLinkDatesType table parameter.
    /// </summary>
    private DataTable adjustedLinkDates;
    /// <summary>
    /// One-column table of case ids, rebuilt by makeCaseIdTable and filled by fillCaseIdTable; it
    /// is sent as RptData.CaseIdType.
    /// </summary>
    private DataTable caseIds;
    private IPhdAdo ado;

    public ProjectsProspectsLd()
      : base()
    {
      // Builds a private data access object through phdSqlDalCl, leaving dbName null.
      ado = phdSqlDalCl.CreatePhdSqlDal(false, "");
    }


    public ProjectsProspectsLd(string dbName)
      : base()
    {
      ado = phdSqlDalCl.CreatePhdSqlDal(false, "");
      this.dbName = dbName;
    }


    public ProjectsProspectsLd(IPhdAdo ado)
    {
      // Shares the caller's data access object, so every command of this class runs on it, as
      // CreateSeries does between its BeginTransaction and EndTransaction.
      this.ado = ado;
    }


    #region "reads"


    /// <summary>
    /// Returns one caseId/linkDate row for each linked case of dt that is marked Insert or Change,
    /// as readReferenceDates builds it.
    /// </summary>
    public DataTable readReferenceDateDroppedCases(int scenId, DataTable dt)
    {
      makeCaseIdTable();
      fillCaseIdTable(dt);

      return this.readReferenceDates(scenId, dt);
    }



    public void readCasesAdded()
    {
      // The first call builds the work table and its DataTable; later calls empty the existing
      // rows so results are not appended to an earlier read.
      if(casesAdded == null)
      {
        createCasesAdded(dbName);
      }
      else
      {
        casesAddedDt.Clear();
      }

      ado.clearParameters();
      // Only rows for the running application's AppId are loaded.
      ado.AddInputParameter<Guid>("inAppId", TableIdCl.AppId);

      ado.CmdType = CommandType.Text;
      ado.CmdText = "select ca.AppId, ca.Caseid, ca.failureCase, ca.linkedToProject" +
                                    "\r\n       from Prospects.casesAdded ca" +
                                    "\r\n       where ca.AppId = @inAppId;";

      // Unlike the update methods, this read opens and closes its own connection.
      ado.openConnection();
      ado.ExecuteReader();

      fillDataTable();

      ado.closeConnection();
    }


    /// <summary>
    /// Copies each reader row into the work table by position, so the select's column order must
    /// match casesAddedPos: AppId, Caseid, failureCase, linkedToProject.
    /// </summary>
    private void fillDataTable()
    {
      while(ado.Read())
      {
        DataRow dtRow = casesAdded.NewDtRow();
        dtRow[(int)casesAddedPos.AppId] = ado.GetGuid((int)casesAddedPos.AppId);
        dtRow[(int)casesAddedPos.Caseid] = ado.GetInt32((int)casesAddedPos.Caseid);
        dtRow[(int)casesAddedPos.failureCase] = ado.GetBoolean((int)casesAddedPos.failureCase);
        dtRow[(int)casesAddedPos.linkedToProject] = ado.GetBoolean((int)casesAddedPos.linkedToProject);

        casesAddedDt.Rows.Add(dtRow);
      }
    }


    #endregion // end of reads


    #region "CasesAdded"

    public void createCasesAdded(string dbName)
    {
      casesAdded = new WorkTableCl(TableName, schemaName);
      casesAddedDt = casesAdded.createWorkTableFromDb(this.dbName);
    }


    /// <summary>
    /// Removes every casesAdded row of this AppId. It opens no connection, so it relies on the
    /// caller's, as CreateSeries does after opening one and beginning its transaction.
    /// </summary>
    public void deleteCasesAdded()
    {
      ado.clearParameters();
      ado.AddInputParameter<Guid>("inAppId", TableIdCl.AppId);

      ado.CmdType = CommandType.Text;
      ado.CmdText = "delete from prospects.casesAdded where appId = @inAppId";

      ado.ExecuteNonQuery();
      ado.CloseReader();
    }

    #endregion // end of CasesAdded




    #region "update dates"




    /// <summary>
    /// Puts the case's reference date into refDate, loads the investment link dates of the
    /// casesAdded cases whose failureCase equals successOrFailure, then rewrites them against
    /// projDate and that date. Only findReferenceDate opens a connection, and it closes only one it
    /// opened; the later read and update open none of their own.
    /// </summary>
    public void processInvestmentLinkDates(DateTime projDate, int caseId, bool successOrFailure)
    {
      findReferenceDate(CurrentUserClass.Instance.ScenarioId, caseId);
      this.readInvestmentLinkdates(successOrFailure);
      this.setInvestmentLinkDates(projDate, this.refDate);

    }


    private void readInvestmentLinkdates(bool successOrFailure)
    {
      // Reuses adjustedLinkDates with its rows cleared, so only this read's rows are updated next.
      makeAdjustmentTable();

      ado.clearParameters();
      ado.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
      ado.AddInputParameter<bool>("inSuccessCase", successOrFailure);

      ado.CmdType = CommandType.Text;
      // Selects the link date of each investment whose qualifier type is 6, for cases in
      // Prospects.casesAdded with the given failureCase flag that have a project 1 scenario row
      // with Deleted = 0. The column order matches adjustedLinkDatePos.
      ado.CmdText = "select ld.LinkDateId, ld.LinkDate, ld.Offset, ld.LinkType" +
        "\r\n        from cases.Cases c" +
        "\r\n        inner join Prospects.casesAdded ca on " +
        "\r\n          ca.CaseId = c.CaseCaseId and " +
        "\r\n          /* ca.linkedToProject = 1 and for this step we want all the cases linked or not */" +
        "\r\n          ca.failureCase = @inSuccessCase" +
        "\r\n        inner join cases.Scenario s on " +
        "\r\n          s.ProjProjectId = 1 and " +
        "\r\n          s.CorpScenarioId = @inScenId and " +
        "\r\n          s.CaseCaseId = c.CaseCaseId and " +
        "\r\n          s.Deleted = 0" +
        "\r\n        inner join cases.Investment i on " +
        "\r\n          i.CaseCaseId = c.CaseCaseId" +
        "\r\n        inner join cases.Qualifier q on " +
        "\r\n          q.CorpScenarioId = @inScenId and " +
        "\r\n          q.CaseCaseId = c.CaseCaseId and " +
        "\r\n          q.CorpQualifierTypeId = 6 and " +       // investment
        "\r\n          q.QualifierHasData = i.CorpQualifierId" +
        "\r\n        inner join corp.LinkDate ld on " +
        "\r\n          ld.LinkDateId = i.CorpLinkDateId;" ;

      ado.ExecuteReader();

      while (ado.Read())
      {
        DataRow dtRow = adjustedLinkDates.NewRow();
        dtRow[(int)adjustedLinkDatePos.LinkDateId] = ado.GetInt32((int)adjustedLinkDatePos.LinkDateId);
        dtRow[(int)adjustedLinkDatePos.LinkDate] = ado.GetDateTime((int)adjustedLinkDatePos.LinkDate);
        dtRow[(int)adjustedLinkDatePos.Offset] = ado.GetInt32((int)adjustedLinkDatePos.Offset);
        dtRow[(int)adjustedLinkDatePos.LinkType] = ado.GetInt32((int)adjustedLinkDatePos.LinkType);
        adjustedLinkDates.Rows.Add(dtRow);
      }

      ado.CloseReader();
    }




    /// <summary>
    /// Same read as readInvestmentLinkdates, but for the linked, inserted or changed cases of
    /// casesDt instead of the casesAdded rows.
    /// </summary>
    private void readInvestmentLinkdatesDrop(DataTable casesDt, bool successOrFailure)
    {
      makeAdjustmentTable();
      makeCaseIdTable();
      fillCaseIdTable(casesDt);

      ado.clearParameters();
      ado.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
      ado.AddTableParameterByType<DataTable>("inTable", "RptData.CaseIdType", caseIds);
      // As in readInvestmentLinkdates, true selects the failure cases; a case with no casesAdded
      // row counts as a success case.
      ado.AddInputParameter<bool>("inSuccessCase", successOrFailure);

      ado.CmdType = CommandType.Text;
      // A link date whose year is before 1800 is replaced by the case's start date link from
      // ScenarioSettings; the left join keeps cases absent from casesAdded.
      ado.CmdText = "select ld.LinkDateId, " +
        "\r\n\t         case when (year(ld.LinkDate) < 1800) then ld2.LinkDate else ld.LinkDate end, " +
        "\r\n\t\t\t     ld.Offset, ld.LinkType" +
        "\r\n        from cases.Cases c" +
        "\r\n        inner join @inTable it on " +
        "\r\n          it.CaseId = c.CaseCaseId" +
        "\r\n        inner join cases.Scenario s on " +
        "\r\n          s.ProjProjectId = 1 and " +
        "\r\n          s.CorpScenarioId = @inScenId and " +
        "\r\n          s.CaseCaseId = c.CaseCaseId and " +
        "\r\n          s.Deleted = 0" +
        "\r\n\t\tinner join cases.ScenarioSettings ss on " +
        "\r\n\t\t  ss.CorpScenarioId = @inScenId and " +
        "\r\n\t\t  ss.CaseCaseId = c.CaseCaseId" +
        "\r\n        inner join cases.Investment i on " +
        "\r\n          i.CaseCaseId = c.CaseCaseId" +
        "\r\n        inner join cases.Qualifier q on " +
        "\r\n          q.CorpScenarioId = @inScenId and " +
        "\r\n          q.CaseCaseId = c.CaseCaseId and " +
        "\r\n          q.CorpQualifierTypeId = 6 and " +       // investment
        "\r\n          q.QualifierHasData = i.CorpQualifierId" +
        "\r\n        inner join corp.LinkDate ld on " +
        "\r\n          ld.LinkDateId = i.CorpLinkDateId" +
        "\r\n       inner join corp.LinkDate ld2 on " +
        "\r\n\t\t    ld2.LinkDateId = ss.StartDateLinkId" +
        "\r\n        left join Prospects.casesAdded ca on " +
        "\r\n          ca.CaseId = c.CaseCaseId" +
        "\r\n        where isnull(ca.failureCase, 0) = @inSuccessCase;";


      ado.ExecuteReader();

      while (ado.Read())
      {
        DataRow dtRow = adjustedLinkDates.NewRow();
        dtRow[(int)adjustedLinkDatePos.LinkDateId] = ado.GetInt32((int)adjustedLinkDatePos.LinkDateId);
        dtRow[(int)adjustedLinkDatePos.LinkDate] = ado.GetDateTime((int)adjustedLinkDatePos.LinkDate);
        dtRow[(int)adjustedLinkDatePos.Offset] = ado.GetInt32((int)adjustedLinkDatePos.Offset);
        dtRow[(int)adjustedLinkDatePos.LinkType] = ado.GetInt32((int)adjustedLinkDatePos.LinkType);
        adjustedLinkDates.Rows.Add(dtRow);
      }

      ado.CloseReader();
    }




    /// <summary>
    /// With false, the read keeps cases not marked as failures, including those missing from
    /// casesAdded. Each updated row is then measured against the date refDt holds for its case.
    /// </summary>
    public void setInvestmentLinkDates(DataTable casesDt, DateTime projDate, DataTable refDt)
    {
      readInvestmentLinkdatesDrop(casesDt, false);

      // No link rows means no type-id read and no update.
      if (adjustedLinkDates.Rows.Count <= 0)
      {
        return;
      }

      readTypeIds();

      // Parameters are rebuilt here because readTypeIds cleared them for its own query.
      ado.clearParameters();
      ado.AddInOutputParameter<int>("inAbandonCatid", this.abandonCatId);
      ado.AddInOutputParameter<int>("inEclTypeid", this.eclTypeId);
      ado.AddInOutputParameter<int>("inEcoStartId", this.ecoStartId);
      ado.AddInOutputParameter<DateTime>("inProjDate", projDate);
      ado.AddTableParameterByType<DataTable>("inLinkdates", "prospects.updateLinkDatesType", adjustedLinkDates);
      ado.AddTableParameterByType<DataTable>("inRefDates", "prospects.referenceDatesType", refDt);
      ado.CmdType = CommandType.Text;
      // Every matched row gets linkDate = projDate. Abandonment-category investments become ECL
      // type with offset 0; others become Eco Start, and their offset is the days from projDate to
      // the case's reference date when projDate is earlier, else 0. A reference date 30 days after
      // projDate gives offset 30; one 10 days before gives 0. Rows whose case has no refDt row
      // drop out of the inner join and stay unchanged.
      ado.CmdText = "update corp.LinkDate " +
      "\r\n          set LinkType = case when (i.DepreciationCatId = @inAbandonCatid) then @inEclTypeid else @inEcoStartId end,"+
      "\r\n              linkDate = @inProjDate,"+
      "\r\n\t            offset = " +
      "\r\n                case when i.DepreciationCatId = @inAbandonCatid then 0" +
      "\r\n\t\t                 when (@inProjDate > rd.linkDate) then 0   " +
      "\r\n                     when (@inProjDate < rd.linkDate) then datediff(day, @inProjDate, rd.linkDate) \t\t\t\t        "+
      "\r\n                     else 0 end" +
      "\r\n        from corp.LinkDate ld" +
      "\r\n        inner join @inLinkdates ild on " +
      "\r\n          ild.LinkDateId = ld.LinkDateId" +
      "\r\n        inner join cases.investment i on " +
      "\r\n          i.CorpLinkDateId = ild.linkdateid" +
      "\r\n        inner join @inRefDates rd on "+
      "\r\n          rd.caseId = i.caseCaseId" +
      "\r\n        inner join corp.InvestmentCat ic on " +
      "\r\n          ic.InvestmentCatId = i.DepreciationCatId;";

      ado.ExecuteNonQuery();
      ado.CloseReader();
    }


    /// <summary>
    /// Single-date form used by processInvestmentLinkDates: the same update, but every row is
    /// measured against refDate instead of a per-case table.
    /// </summary>
    private void setInvestmentLinkDates(DateTime projDate, DateTime refDate)
    {
      readTypeIds();

      ado.clearParameters();
      ado.AddInOutputParameter<int>("inAbandonCatid", this.abandonCatId);
      ado.AddInOutputParameter<int>("inEclTypeid", this.eclTypeId);
      ado.AddInOutputParameter<int>("inEcoStartId", this.ecoStartId);
      ado.AddInOutputParameter<DateTime>("inProjDate", projDate);
      ado.AddInOutputParameter<DateTime>("inRefDate", refDate);
      ado.AddTableParameterByType<DataTable>("inLinkdates", "prospects.updateLinkDatesType", adjustedLinkDates);
      ado.CmdType = CommandType.Text;
      ado.CmdText = "update corp.LinkDate " +
      "\r\n          set LinkType = case when (i.DepreciationCatId = @inAbandonCatid) then @inEclTypeid else @inEcoStartId end,"+
      "\r\n              linkDate = @inProjDate,"+
      "\r\n\t            offset = " +
      "\r\n                case when i.DepreciationCatId = @inAbandonCatid then 0" +
      "\r\n\t\t                 when (@inProjDate > @inRefDate) then 0   " +
      "\r\n                     when (@inProjDate < @inRefDate) then datediff(day, @inProjDate, @inRefDate) \t\t\t\t        "+
      "\r\n                     else 0 end" +
      "\r\n        from corp.LinkDate ld" +
      "\r\n        inner join @inLinkdates ild on " +
      "\r\n          ild.LinkDateId = ld.LinkDateId" +
      "\r\n        inner join cases.investment i on " +
      "\r\n          i.CorpLinkDateId = ild.linkdateid" +
      "\r\n        inner join corp.InvestmentCat ic on " +
      "\r\n          ic.InvestmentCatId = i.DepreciationCatId;";

      ado.ExecuteNonQuery();
      ado.CloseReader();
    }


    public void setProjectionLinkDates(
      DataTable casesDt, DataTable refDates, DateTime projDate
      )
    {
      makeCaseIdTable();
      fillCaseIdTable(casesDt);

      // Does nothing when no row of casesDt is a linked insert or change; otherwise the stored
      // procedure gets the case ids, the reference dates and projDate for the current scenario.
      if (caseIds.Rows.Count > 0)
      {
        ado.clearParameters();
        ado.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
        ado.AddInputParameter<DateTime>("inProjectDate", projDate);
        ado.AddTableParameterByType<DataTable>("inCaseIds", "RptData.CaseIdType", caseIds);
        ado.AddTableParameterByType<DataTable>("inRefDates", "prospects.referenceDatesType", refDates);

        ado.CmdType = CommandType.StoredProcedure;
        ado.CmdText = "prospects.setProjectionLinkDates";

        ado.ExecuteNonQuery();
        ado.CloseReader();
      }
    }


    /// <summary>
    /// Stores the second column of the procedure's first row in refDate; with no row, refDate keeps
    /// its earlier value. Any failure is rethrown wrapped with a fixed message, and the connection
    /// is closed only if this call opened it.
    /// </summary>
    public void findReferenceDate(int scenId, int caseId)
    {
      bool opened = false;

      ado.clearParameters();
      ado.AddInputParameter<int>("inScenId", scenId);
      ado.AddInputParameter<int>("inCaseId", caseId);

      ado.CmdType = CommandType.StoredProcedure;
      ado.CmdText = "Prospects.findReferenceDate";

      try
      {
        if (ado.State != ConnectionState.Open)
        {
          ado.openConnection();
          opened = true;
        }

        ado.ExecuteReader();

        if (ado.Read())
        {
          this.refDate = ado.GetDateTime(1);
        }
      }
      catch (Exception e)
      {
        throw new Exception("Unable to locate the reference date for the Case input.", e);
      }
      finally
      {
        if (opened)
        {
          ado.closeConnection();
        }

        ado.CloseReader();
      }

    }


    /// <summary>
    /// Returns a new table with one row per returned row, taken from its first two columns. The
    /// names caseId and linkDate are the ones the setInvestmentLinkDates update reads from its
    /// inRefDates table.
    /// </summary>
    public DataTable readReferenceDates(int scenId, DataTable dt)
    {
      DataTable refDates = new DataTable();
      makeCaseIdTable();
      fillCaseIdTable(dt);

      DataColumn dc = new DataColumn("caseId", System.Type.GetType("System.Int32"));
      refDates.Columns.Add(dc);

      dc = new DataColumn("linkDate", System.Type.GetType("System.DateTime"));
      refDates.Columns.Add(dc);

      ado.clearParameters();
      ado.AddInputParameter<int>("inScenId", scenId);
      ado.AddTableParameterByType<DataTable>("@inCaseIds", "RptData.CaseIdType", caseIds);

      ado.CmdType = CommandType.StoredProcedure;
      ado.CmdText = "prospects.findReferenceDateMultiple";

      ado.ExecuteReader();

      while (ado.Read())
      {
        DataRow dataRow = refDates.NewRow();
        dataRow[0] = ado.GetInt32(0);
        dataRow[1] = ado.GetDateTime(1);
        refDates.Rows.Add(dataRow);
      }

      ado.CloseReader();

      return refDates;
    }


    /// <summary>
    /// Replaces caseIds with an empty table; fillCaseIdTable only appends, so this must run before
    /// each fill.
    /// </summary>
    private void makeCaseIdTable()
    {
      this.caseIds = new DataTable();
      this.caseIds.Columns.Add(new DataColumn("caseId", System.Type.GetType("System.Int32")));
    }


    /// <summary>
    /// Builds the table once; later calls keep its columns and drop its rows.
    /// </summary>
    private void makeAdjustmentTable()
    {
      if (adjustedLinkDates != null)
      {
        adjustedLinkDates.Rows.Clear();
        return;
      }

      adjustedLinkDates = new DataTable();
      // linkDateId
      DataColumn dc = new DataColumn("LinkdateId", System.Type.GetType("System.Int32"));
      adjustedLinkDates.Columns.Add(dc);

      // link date
      dc = new DataColumn("LinkDate", System.Type.GetType("System.DateTime"));
      adjustedLinkDates.Columns.Add(dc);

      // offset
      dc = new DataColumn("Offset", System.Type.GetType("System.Int32"));
      adjustedLinkDates.Columns.Add(dc);

      // link Type
      dc = new DataColumn("LinkType", System.Type.GetType("System.Int32"));
      adjustedLinkDates.Columns.Add(dc);
    }



    /// <summary>
    /// Appends to caseIds the CaseId of each dt row whose rowAction is Insert or Change and whose
    /// LinkedtoProject is true; dt must carry those columns as int, bool and int. For the rows
    /// (Insert, linked, 5), (Delete, linked, 6) and (Change, not linked, 7), only 5 is added.
    /// caseIds must already exist from makeCaseIdTable.
    /// </summary>
    public void fillCaseIdTable(DataTable dt)
    {
      DataRow dtRow;

      RecordStatus rowAction;

      int actionPos = dt.Columns.IndexOf("rowAction");
      int linkedPos = dt.Columns.IndexOf("LinkedtoProject");
      int caseIdPos = dt.Columns.IndexOf("CaseId");

      for (int ind = 0; ind < dt.Rows.Count; ind++)
      {
        rowAction = (RecordStatus)(dt.Rows[ind].Field<int>(actionPos));

        if (rowAction == RecordStatus.Insert ||
            rowAction == RecordStatus.Change)
        {
          if (dt.Rows[ind].Field<bool>(linkedPos))
          {
            dtRow = caseIds.NewRow();
            dtRow[0] = dt.Rows[ind].Field<int>(caseIdPos);
            caseIds.Rows.Add(dtRow);
          }
        }
      }
    }




    /// <summary>
    /// Reads three ids in one batch and assigns them by row position: first Eco Start, then ECL,
    /// then the Abandonment investment category. A missing or repeated label shifts later ids into
    /// the wrong fields, rows past the third are ignored, and an unfilled field keeps its earlier
    /// value.
    /// </summary>
    private void readTypeIds()
    {
      int ind = 0;

      ado.clearParameters();

      ado.AddInputParameter<string>("inEcoStart", "Eco Start");
      ado.AddInputParameter<string>("inEcl", "ECL");
      ado.AddInputParameter<string>("inAbandonment", "Abandonment");


      ado.CmdType = CommandType.Text;


      ado.CmdText = "select ld.LdStringsId" +
      "\r\n        from PhdDefaults.labels.LdStrings ld" +
      "\r\n        where ld.Abbr = @inEcoStart" +
      "\r\n        union all" +
      "\r\n        select ld.LdStringsId" +
      "\r\n        from PhdDefaults.labels.LdStrings ld" +
      "\r\n        where ld.Abbr = @inEcl" +
      "\r\n        union all" +
      "\r\n        select ic.InvestmentCatId" +
      "\r\n        from corp.InvestmentCat ic" +
      "\r\n        where ic.Label = @inAbandonment;";


      ado.ExecuteReader();

      while (ado.Read())
      {
        switch (ind)
        {
          case 0:
            this.ecoStartId = ado.GetInt32(0);
            break;
          case 1:
            this.eclTypeId = ado.GetInt32(0);
            break;
          case 2:
            this.abandonCatId = ado.GetInt32(0);
            break;
        }

        ind++;
      }

      ado.CloseReader();
    }

    #endregion              // end of update dates

  }


  /// <summary>
  /// Column positions shared by the readCasesAdded select and the rows of the casesAdded work
  /// table.
  /// </summary>
  public enum casesAddedPos
  {
    AppId = 0,
    Caseid,
    failureCase,
    linkedToProject
  }


  /// <summary>
  /// Column positions of both the link-date select results and adjustedLinkDates.
  /// </summary>
  public enum adjustedLinkDatePos
  {
    LinkDateId = 0,
    LinkDate,
    Offset,
    LinkType
  }

}
