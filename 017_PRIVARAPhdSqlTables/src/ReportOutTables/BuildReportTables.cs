/*
 * Creates, for one report run, the SQL work tables that hold the report's output, and queues the
 * SQL that fills summary rows. The constructor fixes every table name as phdRpt.<Name>_<reportId>,
 * reads all column definitions from rptMeta.ReportDefinitions into LoadedColumnsList, and prepares
 * two summary queries. BuildCaseListTable and BuildRptCaseEco pick column sets out of that list
 * with GetTableList and create each table through WorkTableCl; the economics path also asks
 * BuildSummaryQuery to build update queries and loads the volume-exclude column lists. Two
 * registry flags decide whether primary keys are declared inline when a table is created or added
 * later as unique clustered indexes by BuildIndexes. BuildIndexes therefore only does work when a
 * flag is on, and it expects the tables to exist already.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIVARA.PhdSql.Tables.Base;

using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Rpt;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using Microsoft.Win32;

namespace PRIVARA.PhdSql.Tables.ReportOutTables
{
  
  /// <summary>
  /// Holds one report run's table names, its loaded column definitions, its exclude lists and a
  /// shared data-access object that every method uses, one command at a time.
  /// </summary>
  public class BuildReportTables
  {
    /// <summary>
    /// Each table-name property is set once in the constructor to "phdRpt." plus a base name plus
    /// "_" plus the report id, for example phdRpt.ReportCaseList_42 for report 42.
    /// </summary>
    public string rptConventionsAndUuitsTableName { get; protected set; }
    public string rptCaseListTableName { get; protected set; }
    public string rptProductTechTableName { get; protected set; }
    public string GraphPrintTableName { get; protected set; }
    public string GraphPrintGraphsTableName { get; protected set; }
    public string rptEcoIndicatorsTableName { get; protected set; }
    public string rptSummaryEcoIndicatorsTableName { get; protected set; }
    public string rptInvestmentsTableName { get; protected set; }
    public string rptPwPlotTableName { get; protected set; }
    public string rptBreakPointTableName { get; protected set; }
    public string rptSubtotalsTableName { get; protected set; }
    public string rptSummariesTableName { get; protected set; }
    public string rptBlindLabelsName { get; protected set; }

    /// <summary>
    /// Ready-made SQL that is appended to buildSummaryQuery.queryList by AddConstTables, so it runs
    /// with the other queued queries rather than here.
    /// </summary>
    System.Text.StringBuilder rptProductTechSumQuery;
    /// <summary>
    /// Ready-made SQL that is appended to buildSummaryQuery.queryList by CheckSpecialTables when
    /// the report has an "investments" special table.
    /// </summary>
    System.Text.StringBuilder investmentSumQuery;

    // These lists hold the volumes that should have series data 
    // set to 'excluded' within the respective reports
    public List<VolumeExcludeTable> grossVolumeExcludes;
    /// <summary>
    /// Both exclude lists are recreated or cleared and then refilled each time the single-report
    /// BuildEconOutput runs, one entry per economics output table, in the same order as those
    /// tables.
    /// </summary>
    public List<VolumeExcludeTable> netGrossVolumeExcludes; 

    /// <summary>
    /// Sequence number put into the probe element that GetTableList binary-searches for, together
    /// with the table label.
    /// </summary>
    private const int defaultStartId = 100;
    /// <summary>
    /// Guards the definition read in LoadTableDefinition; it is created per instance, so it only
    /// serialises calls made on this object.
    /// </summary>
    private object lockObj;
    private int ReportId { get; set; }
    private int ReportNameId { get; set; }
    /// <summary>
    /// Filled from ReportSpecialTablesClass by CheckSpecialTables and again by
    /// buildSpecialTablesIndex, replacing whatever it held before.
    /// </summary>
    private PRIVARA.PhdSql.Tables.Base.phdBaseListCl<PRIVARA.PhdSql.Tables.Rpt.ReportSpecialTablesStruc> specialTableList;
    private PRIVARA.Common.CurrentUserClass cu = PRIVARA.Common.CurrentUserClass.Instance;

    /// <summary>
    /// Every definition row for every report table, ordered by Label and then ColumnSequence;
    /// GetTableList depends on that order.
    /// </summary>
    public List<RptTableElement> LoadedColumnsList;
    /// <summary>
    /// Collects the queries that fill the tables; this class adds its own summary queries to its
    /// queryList and hands it per-table update-query work.
    /// </summary>
    public BuildSummaryQuery buildSummaryQuery;
    /// <summary>
    /// Read from the registry in the constructor; when true, economics tables are created without
    /// inline primary keys and BuildIndexes adds unique clustered indexes afterwards.
    /// </summary>
    private bool BuildRptIndexes;
    /// <summary>
    /// Same as BuildRptIndexes, but for the case list, breakpoint, subtotal, summary, blind label
    /// and conventions tables.
    /// </summary>
    private bool BuildNonEcoRptIndexes;
    /// <summary>
    /// One shared connection and command object; callers set parameters, CmdType and CmdText on it
    /// just before each execute, so calls on it must not interleave.
    /// </summary>
    PRIVARA.PhdSql.Framework.Dal.IPhdAdo ado;
    /// <summary>
    /// Set by BuildIndexes and read by BuildRptCaseEcoIndexes, so it only has a meaningful value
    /// while BuildIndexes is running.
    /// </summary>
    private bool runEconmics;

    /// <summary>
    /// Does database work at construction: LoadTableDefinition opens a connection and reads the
    /// full definitions table, so constructing can throw when the report database cannot be
    /// reached.
    /// </summary>
    public BuildReportTables(int rptId, int rptNameId)
    {
      ReportId = rptId;
      ReportNameId = rptNameId;
      // The default connection string supplies DataBaseLabel, which replaces #dbName# in the
      // product tech query so it can join the case database's scenario tables.
      PRIVARA.Constants.PhdSqlConnStrCl connStr = phdSqlDalCl.GetDefaultConnStr();
      rptCaseListTableName = "phdRpt.ReportCaseList_" + rptId.ToString();
      rptProductTechTableName = "phdRpt.RptProductTech_" + rptId.ToString();
      rptEcoIndicatorsTableName = "phdRpt.EcoIndicators_" + rptId.ToString();
      rptSummaryEcoIndicatorsTableName = "phdRpt.SummaryEcoIndicators_" + rptId.ToString();
      rptInvestmentsTableName = "phdRpt.Investments_" + rptId.ToString();
      rptPwPlotTableName = "phdRpt.PwPlot_" + rptId.ToString();
      GraphPrintTableName = "phdRpt.GraphPrint_" + rptId.ToString();
      GraphPrintGraphsTableName = "phdRpt.GraphPrintGraphs_" + rptId.ToString();

      rptBreakPointTableName = "phdRpt.ReportBreakPoints_" + rptId.ToString();
      rptSubtotalsTableName = "phdRpt.ReportSubtotals_" + rptId.ToString();
      rptSummariesTableName = "phdRpt.ReportSummaries_" + rptId.ToString();
      rptBlindLabelsName = "phdRpt.BlindLabels_" + rptId.ToString();
      rptConventionsAndUuitsTableName = "phdRpt.ConventionsAndUnits_" + rptId.ToString();

      // The data-access object targets the PhdReports database; every table built here lives in
      // its phdRpt schema.
      ado = phdSqlDalCl.CreatePhdSqlDal("PhdReports", "phd reports");      
      lockObj = new object();
      // Loaded before any Build method can call GetTableList, which searches this list.
      LoadedColumnsList = LoadTableDefinition();

      // The false argument is passed straight to BuildSummaryQuery; its meaning is defined there.
      this.buildSummaryQuery = new BuildSummaryQuery(rptId, rptNameId, false);
      rptProductTechSumQuery = new System.Text.StringBuilder();
      // First statement: inserts one summary row per (SumCaseId, CorpProductId) into the same
      // product tech table, summing the cumulative and EUR amounts of every member case from
      // ReportSummaries. Scenario, SOP and EOP take the maximum across members, and BaseIncr is 0.
      // For example, member cases holding 200 and 300 for one product under summary case 9 give a
      // new row for case 9 with 500.
      rptProductTechSumQuery.Append(("insert into phdrpt.RptProductTech_#rptId#(RptCaseId, ReportID, CorpProductId, BaseIncr, Scenario, RptDateCum, ActCum, SOP, EOP,\r\n" +
                                  "                                           EconomicEUR, TechnicalEUR, RptDateQi, RptDateDecl, RptDateHyp, ECLQf)\r\n" +
                                  "           select rs.SumCaseId, #rptId#, rpt.CorpProductId, 0, max(rpt.Scenario),\r\n" +
                                  "                  sum(rpt.RptDateCum), sum(rpt.ActCum), max(rpt.sop), max(rpt.eop), sum(rpt.EconomicEUR), sum(rpt.TechnicalEUR),\r\n" +
                                  "           \t   sum(rpt.RptDateQi), sum(rpt.RptDateDecl), sum(rpt.RptDateHyp), sum(rpt.ECLQf)\r\n" +
                                  "           from PhdReports.PhdRpt.ReportSummaries_#rptId# rs\r\n" +
                                  "           inner join phdreports.phdrpt.RptProductTech_#rptId# rpt on \r\n" +
                                  "             rpt.RptCaseId = rs.CaseId\r\n" +
                                  "           group by rs.SumCaseId, rpt.CorpProductId\r\n" +
                                  "           order by rs.SumCaseId, rpt.CorpProductId; ").Replace("#rptId#", ReportId.ToString()));
      // Second statement: looks up the ids of the two "exclude ... from summaries" labels, then
      // sums each product's amounts over cases in scenario 1 whose ExcludeVol is either id, across
      // all such cases. Those totals are subtracted from the summary rows and the result floors at
      // zero. For example, 500 minus 120 gives 380, 500 minus 600 gives 0, and a stored 0 stays 0.
      rptProductTechSumQuery.Append(("declare @allVols int, \r\n" +
                                       "        @grossVols int;\r\n" +
                                       "        select @allVols = ve.ExcludeId\r\n" +
                                       "        from phddefaults.labels.VolExcludes ve\r\n" +
                                       "        where ve.Label = N'Exclude all volumes from summaries';        \r\n" +
                                       "        select @grossVols = ve.ExcludeId\r\n" +
                                       "        from phddefaults.labels.VolExcludes ve\r\n" +
                                       "        where ve.Label = N'Exclude gross volumes from summaries';        \r\n" +
                                       "        with cte as (\r\n" +
                                       "        select rpt.CorpProductId, sum(rpt.RptDateCum) rptDateCum, sum(rpt.ActCum) actCum, sum(rpt.EconomicEUR) econEur, sum(rpt.TechnicalEUR) techEur\r\n" +
                                       "        from phdReports.PhdRpt.RptProductTech_#rptId# rpt\r\n" +
                                       "        inner join #dbName#.cases.ScenarioSettings ss on \r\n" +
                                       "          ss.CorpScenarioId = 1 and \r\n" +
                                       "          ss.CaseCaseId = rpt.RptCaseId \r\n" +
                                       "        inner join #dbName#.cases.ScenarioReport sr on\r\n" +
                                       "          sr.Scenarioid = 1 and\r\n" +
                                       "          sr.CaseId = rpt.RptCaseId and\r\n" +
                                       "          ((sr.ExcludeVol = @allVols) or (sr.ExcludeVol = @grossVols))\r\n" +
                                       "        group by rpt.CorpProductId\r\n" +
                                       "        )\r\n" +
                                       "       update phdReports.PhdRpt.RptProductTech_#rptId#\r\n" +
                                       "         set RptDateCum = case when ((rpt.RptDateCum > 0) and ((rpt.RptDateCum - c.rptDateCum) >= 0)) then rpt.RptDateCum - c.rptDateCum else 0 end,\r\n" +
                                       "             ActCum = case when ((rpt.ActCum > 0) and ((rpt.ActCum - c.actCum) >= 0)) then rpt.ActCum - c.actCum else 0 end,\r\n" +
                                       "       \t  EconomicEUR = case when ((rpt.EconomicEUR > 0) and ((rpt.EconomicEUR - c.EconEUR) >= 0)) then rpt.EconomicEUR - c.econEur else 0 end,\r\n" +
                                       "       \t  TechnicalEUR = case when ((rpt.TechnicalEUR > 0) and ((rpt.TechnicalEUR - c.techEur) >= 0)) then rpt.TechnicalEUR - c.techEur else 0 end\r\n" +
                                       "       from phdReports.PhdRpt.RptProductTech_#rptId# rpt\r\n" +
                                       "       inner join phdReports.PhdRpt.ReportSummaries_#rptId# rs on \r\n" +
                                       "          rs.SumCaseId = rpt.RptCaseId\r\n" +
                                       "       inner join cte c on\r\n" +
                                       "         c.CorpProductId = rpt.CorpProductId; ").Replace("#rptId#", ReportId.ToString()).Replace("#scenId#", Common.CurrentUserClass.Instance.ScenarioId.ToString()).Replace("#dbName#", connStr.DataBaseLabel));
      // Read from the current-user singleton; nothing below uses it.
      string scenarioName = Common.CurrentUserClass.Instance.ScenarioLabel;

      investmentSumQuery = new System.Text.StringBuilder();
      // Takes each member case's investments with usedInEco = 1 and moves every date to the first
      // of its month. It inserts one summed row per summary case, category and month, with
      // CaseInvestmentId 0, BaseIncr 0 and usedInEco 1. For example, invoices of 10 on the 5th and
      // 5 on the 28th of one month in one category become a single row of 15 dated the 1st.
      investmentSumQuery.Append(("with cte as (\r\n" +
                               "       select rs.SumCaseId, 0 b, \r\n" +
                               "              datefromparts(year(i.InvestmentDate), month(i.InvestmentDate), 1) InvoiceDate, i.CategoryId, 0 investmentid, i.GrossTanAmount GrossTanAmount, \r\n" +
                               "       \t\t    i.NetTanAmount NetTanAmount, i.GrossInTanAmount GrossInTanAmount, \r\n" +
                               "       \t\t    i.NetInTanAmount NetInTanAmount, i.usedInEco\r\n" +
                               "       from PhdReports.PhdRpt.ReportSummaries_#rptId# rs\r\n" +
                               "       inner join phdreports.phdrpt.Investments_#rptId# i on \r\n" +
                               "         rs.CaseId = i.ReportRunCaseId\r\n" +
                               "       where i.usedInEco = 1\r\n" +
                               "       )\r\n" +
                               "       insert into phdrpt.Investments_#rptId#(ReportRunCaseId, BaseIncr, InvestmentDate, CategoryId, CaseInvestmentId,\r\n" +
                               "                                         GrossTanAmount, NetTanAmount, GrossInTanAmount, NetInTanAmount, usedInEco)\r\n" +
                               "       select c.SumCaseId, 0 baseIncr, datefromparts(year(c.invoicedate), month(c.InvoiceDate), 1) InvoiceDate, c.CategoryId, 0, sum(c.GrossTanAmount) GrossTanAmount, \r\n" +
                               "              sum(c.NetTanAmount) NetTanAmount, sum(c.GrossInTanAmount) GrossInTanAmount, \r\n" +
                               "       \t   sum(c.NetInTanAmount) NetInTanAmount, 1 usedInEco\r\n" +
                               "       from cte c\r\n" +
                               "       group by c.SumCaseId, c.CategoryId, datefromparts(year(c.invoicedate), month(c.InvoiceDate), 1)\r\n" +
                               "       order by c.SumCaseId, c.CategoryId, datefromparts(year(c.invoicedate), month(c.InvoiceDate), 1); ").Replace("#rptId#", ReportId.ToString()));


      // Registry.GetValue returns the default 0 when the value is absent, or null when the key is
      // absent, and Convert.ToBoolean turns both into false; only a stored non-zero value turns
      // index building on.
      BuildRptIndexes = Convert.ToBoolean(Registry.GetValue("HKEY_CURRENT_USER\\Software\\PRIVARA Consultants\\PHD",
        "BuildRptIndexes", 0));
      BuildNonEcoRptIndexes = Convert.ToBoolean(Registry.GetValue("HKEY_CURRENT_USER\\Software\\PRIVARA Consultants\\PHD",
      "BuildRptNonEcoIndexes", 0));
    }

    /// <summary>
    /// Both calls go to buildSummaryQuery; the exclude lists passed along are the ones filled by
    /// the single-report BuildEconOutput, and they are still null if that has not run for this
    /// instance.
    /// </summary>
    public void WriteSummayQueries(int reportControlId, bool runAsync)
    {
      // Summary queries are written first and the exclude queries after them, for the same report
      // control id and sync mode.
      buildSummaryQuery.WriteSummayQueries(reportControlId, runAsync);
      buildSummaryQuery.writeExcludeQueries(this.grossVolumeExcludes, this.netGrossVolumeExcludes, reportControlId, runAsync);
    }

    /// <summary>
    /// Builds the eight tables every report has whether or not it has economics output. fromMulti
    /// adds a Scenario key column only to the breakpoint, summaries and blind label tables; the
    /// others always get false.
    /// </summary>
    public void BuildCaseListTable(bool fromMulti = false)
    {
      //From the Available columns list, grab all that have a TablelLabel = 'CaseList'
      BuildRptTable(GetTableList("CaseList"), rptCaseListTableName, BuildNonEcoRptIndexes, false);
      BuildRptTable(GetTableList("ReportBreakPoint"), rptBreakPointTableName, BuildNonEcoRptIndexes, fromMulti);
      BuildRptTable(GetTableList("ReportSubTotals"), rptSubtotalsTableName, BuildNonEcoRptIndexes, false);
      BuildRptTable(GetTableList("ReportSummaries"), rptSummariesTableName, BuildNonEcoRptIndexes, fromMulti);
      BuildRptTable(GetTableList("BlindLabels"), rptBlindLabelsName, BuildNonEcoRptIndexes, fromMulti);
      BuildRptTable(GetTableList("ConventionsAndUnits"), rptConventionsAndUuitsTableName, BuildNonEcoRptIndexes, false);
      // The two GraphPrint tables pass false for index building, so their primary keys are always
      // declared inline, and BuildIndexes never indexes them.
      BuildRptTable(GetTableList("GraphPrint"), GraphPrintTableName, false, false);
      BuildRptTable(GetTableList("GraphPrintGraphs"), GraphPrintGraphsTableName, false, false);
    }

    /*************************************************************************
     *   Method:     BuildRptCaseEco
     *   Purpose:    Creates an ECO and ECOTOT table for the current Report Run.
     *   Input:      None
     *   Output:     None
     ************************************************************************* 
     */
    public void BuildRptCaseEco()
    {
      // Reads the report name's EcoOutput flag; when it is false, no economics output tables are
      // created, ProductTech and EcoIndicators are skipped, and the exclude lists are left
      // untouched.
      bool runEcon = this.CheckRunEcon(this.ReportNameId);

      if (runEcon == true)
      {
        ReadEconOutputTables readEco = new ReadEconOutputTables(this.ado);
        List<EconOutTables> outTables = readEco.getEconOutTables(this.ReportNameId);


        BuildEconOutput(outTables);
      }

      // Special tables are built before AddConstTables, so the investment summary query lands in
      // queryList ahead of the product tech summary query.
      CheckSpecialTables(this.ReportNameId);
      this.AddConstTables(runEcon);
    }

    /// <summary>
    /// Multi-scenario form of BuildRptCaseEco: it creates the economics tables through the other
    /// BuildEconOutput overload, which builds no update queries and loads no exclude lists. It
    /// passes fromMulti so the investment and eco indicator tables get a Scenario key column.
    /// </summary>
    public void BuildRptCaseEco(int multiScenRptId, ScenarioGroupOption scenGrpOption, List<int> scenIdList)
    {
      bool runEcon = CheckRunEcon(ReportNameId);

      if (runEcon == true)
      {
        ReadEconOutputTables readEco = new ReadEconOutputTables(this.ado);
        List<EconOutTables> outTables = readEco.getEconOutTables(this.ReportNameId);

        this.BuildEconOutput(outTables, multiScenRptId, scenGrpOption, true);
      }
      
      CheckSpecialTables(this.ReportNameId, true);
      this.AddConstTables(runEcon, true);
    }

    /// <summary>
    /// Turns a list of column definitions into a CREATE TABLE through WorkTableCl, then creates it
    /// for ReportId.
    /// </summary>
    private void BuildRptTable(List<RptTableElement> cols,
                              String tName, bool buldIndexes, bool fromMulti = false)
    {
      WorkTableCl workTable;
      // Stays true unless the definition list already has a column named scenario in any casing,
      // in which case no second Scenario column is added.
      bool checkScenCol = true;

      workTable = new WorkTableCl(this.ado, tName);

      for (int i = 0; i < cols.Count; i++)
      {
        // Key columns are added non-nullable; identity-typed definitions become int identity
        // columns and ignore their stored type.
        if (cols[i].PkCol == true) // Primary (pk or identity
        {
          if (cols[i].colType == "identity")
          {
            workTable.AddRptColumn(cols[i].colLabel, "int", cols[i].MaxSize, true, false);
          }
          else
          {
            workTable.AddRptColumn(cols[i].colLabel, cols[i].colType, cols[i].MaxSize, false, false);
          }
          // When indexes are to be built later, the key column is still created but left out of
          // the primary key, so BuildIndexes can add the unique clustered index without clashing
          // with one.
          if (buldIndexes == false)
          {
            workTable.AddPkColumn(cols[i].colLabel, " asc ");
          }
        }
        else  // Regular columns
        {
          // Every non-key column is added nullable with its stored type and size.
          workTable.AddRptNullableColumn(cols[i].colLabel, cols[i].colType, cols[i].MaxSize);
        }
      }

      if (fromMulti == true)
      {
        //Check to be sure the table doesn't already have a scenario column before adding one.
        for(int i=0; i < workTable.TableColumns.Count; i++)
        {
          if (workTable.TableColumns[i].Label.ToLower() == "scenario")
          {
            checkScenCol = false;
            break;
          }
        }
        if (checkScenCol == true)
        {
          // The added Scenario column is nchar(60); it joins the primary key only under the same
          // condition as the other key columns.
          workTable.AddRptColumn("Scenario", "nchar", 60, false, false);
          if (buldIndexes == false)
          {
            workTable.AddPkColumn("Scenario", " asc ");
          }
        }
      }

      // Nothing is sent to the server until this call, so a bad column type in the definitions
      // surfaces here.
      workTable.CreateTable(ReportId);
    }

    /*********************************************************
     *    Global economics output copied to the report schema
     *********************************************************/
    private void BuildEconOutput(List<EconOutTables> outTables)
    {
      WorkTableCl workTable;
      String tName;

      // Build the Eco Table
      for (int outIdx = 0; outIdx < outTables.Count; outIdx++)
      {
        //Create and fill the Eco table with the data
        tName = outTables[outIdx].tableName + "_" + ReportId.ToString();
        workTable = new WorkTableCl(this.ado, "phdRpt." + tName);

        // Key columns get an inline primary key only when BuildRptIndexes is off; otherwise they
        // fall through to the branches below and become ordinary columns.
        for (int i = 0; i < RptClDefine.DefaultEconColumns.Count; i++)
        {
          if ((RptClDefine.DefaultEconColumns[i].PkCol == true) && (this.BuildRptIndexes == false))
          {
            workTable.AddRptColumn(RptClDefine.DefaultEconColumns[i].colLabel, RptClDefine.DefaultEconColumns[i].colType,
              RptClDefine.DefaultEconColumns[i].MaxSize, false, false);
            workTable.AddPkColumn(RptClDefine.DefaultEconColumns[i].colLabel, " asc ");
          }
          else
            if (RptClDefine.DefaultEconColumns[i].colLabel == "FiscalYears")
            {
              workTable.AddRptColumn(RptClDefine.DefaultEconColumns[i].colLabel, RptClDefine.DefaultEconColumns[i].colType,
              RptClDefine.DefaultEconColumns[i].MaxSize, false, false);
            }
            else
            {
              workTable.AddRptColumn(RptClDefine.DefaultEconColumns[i].colLabel, RptClDefine.DefaultEconColumns[i].colType,
              RptClDefine.DefaultEconColumns[i].MaxSize, false, true);
            }
        }
        // Output columns come from the economics output metadata, not from ReportDefinitions, and
        // are all stored as float.
        for (int j = 0; j < outTables[outIdx].columns.Count; j++)
        {
          workTable.AddRptColumn(outTables[outIdx].columns[j].ColLabel, "float", 0, false, true);
        }
        // The update query is built before the table is created; it is only queued in
        // buildSummaryQuery, not executed.
        this.buildSummaryQuery.BuildUpdateQuery(this.ReportId, this.ReportNameId, "phdRpt." + tName, outTables[outIdx], false);
        workTable.CreateTable(ReportId);
      }

      // Build the EcoTot Table
      for (int outIdx = 0; outIdx < outTables.Count; outIdx++)
      {
        // The Tot table repeats the same column layout as the detail table; only the name suffix
        // and the true flag given to BuildUpdateQuery differ.
        tName = outTables[outIdx].tableName + "Tot_" + ReportId.ToString();
        workTable = new WorkTableCl(this.ado, "phdRpt." + tName);
        for (int i = 0; i < RptClDefine.DefaultEconColumns.Count; i++)
        {
          if ((RptClDefine.DefaultEconColumns[i].PkCol == true) && (this.BuildRptIndexes == false))
          {
            workTable.AddRptColumn(RptClDefine.DefaultEconColumns[i].colLabel, RptClDefine.DefaultEconColumns[i].colType,
              RptClDefine.DefaultEconColumns[i].MaxSize, false, false);
            workTable.AddPkColumn(RptClDefine.DefaultEconColumns[i].colLabel, " asc ");
          }
          else
            if (RptClDefine.DefaultEconColumns[i].colLabel == "FiscalYears")
            {
              workTable.AddRptColumn(RptClDefine.DefaultEconColumns[i].colLabel, RptClDefine.DefaultEconColumns[i].colType,
              RptClDefine.DefaultEconColumns[i].MaxSize, false, false);
            }
            else
            {
              workTable.AddRptColumn(RptClDefine.DefaultEconColumns[i].colLabel, RptClDefine.DefaultEconColumns[i].colType,
              RptClDefine.DefaultEconColumns[i].MaxSize, false, true);
            }
        }
        for (int j = 0; j < outTables[outIdx].columns.Count; j++)
        {
          workTable.AddRptColumn(outTables[outIdx].columns[j].ColLabel, "float", 0, false, true);
        }
        this.buildSummaryQuery.BuildUpdateQuery(this.ReportId, this.ReportNameId, "phdRpt." + tName, outTables[outIdx], true);
        workTable.CreateTable(ReportId);
      }
      
      // The lists are reset here so that a second call on the same instance does not append a
      // second set of entries.
      if (grossVolumeExcludes == null)
      {
        grossVolumeExcludes = new List<VolumeExcludeTable>();
      }
      else
      {
        grossVolumeExcludes.Clear();
      }

      if (this.netGrossVolumeExcludes == null)
      {
        this.netGrossVolumeExcludes = new List<VolumeExcludeTable>();
      }
      else
      {
        this.netGrossVolumeExcludes.Clear();
      }
      
      // Fills both lists with one entry per output table, in outTables order.
      LoadExcludes(outTables);
    }

    /*********************************************************
     *    Same as above, except will be called for coping to a
     *    Single output table from each case in the scenario group
     *********************************************************/
    private void BuildEconOutput(List<EconOutTables> outTables, int multiScenRptId,
                                       ScenarioGroupOption scenGrpOption, bool isDestination)
    {
      WorkTableCl workTable;
      String tName;

      // Build the Eco Table
      for (int outIdx = 0; outIdx < outTables.Count; outIdx++)
      {
        //Create and fill the Eco table with the data
        tName = outTables[outIdx].tableName + "_" + ReportId.ToString();
        workTable = new WorkTableCl(this.ado, "phdRpt." + tName);

        for (int i = 0; i < RptClDefine.DefaultEconColumns.Count; i++)
        {
          if ((RptClDefine.DefaultEconColumns[i].PkCol == true) && (this.BuildRptIndexes == false))
          {
            workTable.AddRptColumn(RptClDefine.DefaultEconColumns[i].colLabel, RptClDefine.DefaultEconColumns[i].colType,
              RptClDefine.DefaultEconColumns[i].MaxSize, false, false);
            workTable.AddPkColumn(RptClDefine.DefaultEconColumns[i].colLabel, " asc ");
          }
          else
          {
            workTable.AddRptColumn(RptClDefine.DefaultEconColumns[i].colLabel, RptClDefine.DefaultEconColumns[i].colType,
            RptClDefine.DefaultEconColumns[i].MaxSize, false, true);
          }
        }
        for (int j = 0; j < outTables[outIdx].columns.Count; j++)
        {
          workTable.AddRptColumn(outTables[outIdx].columns[j].ColLabel, "float", 0, false, true);
        }

        // Each table is created as soon as its columns are set, so a failure partway through
        // leaves the earlier tables in place.
        workTable.CreateTable(ReportId);
      }

      // Build the EcoTot Table
      for (int outIdx = 0; outIdx < outTables.Count; outIdx++)
      {
        tName = outTables[outIdx].tableName + "Tot_" + ReportId.ToString();
        workTable = new WorkTableCl(this.ado, "phdRpt." + tName);
        for (int i = 0; i < RptClDefine.DefaultEconColumns.Count; i++)
        {
          if ((RptClDefine.DefaultEconColumns[i].PkCol == true) && (this.BuildRptIndexes == false))
          {
            workTable.AddRptColumn(RptClDefine.DefaultEconColumns[i].colLabel, RptClDefine.DefaultEconColumns[i].colType,
              RptClDefine.DefaultEconColumns[i].MaxSize, false, false);
            workTable.AddPkColumn(RptClDefine.DefaultEconColumns[i].colLabel, " asc ");
          }
          else
          {
            workTable.AddRptColumn(RptClDefine.DefaultEconColumns[i].colLabel, RptClDefine.DefaultEconColumns[i].colType,
                      RptClDefine.DefaultEconColumns[i].MaxSize, false, true);
          }
        }
        for (int j = 0; j < outTables[outIdx].columns.Count; j++)
        {
          workTable.AddRptColumn(outTables[outIdx].columns[j].ColLabel, "float", 0, false, true);
        }
        workTable.CreateTable(ReportId);
      }
    }

    /// <summary>
    /// Rereads the economics output tables for this instance's ReportNameId and asks
    /// buildSummaryQuery for one set of queries per table. It passes the table's position i so that
    /// class can tell the tables apart. The reportNamesId argument is forwarded, but the table list
    /// comes from the field.
    /// </summary>
    public void buildSeparateQueries(int rptId, int multiScenRptId, int reportNamesId, int scenId, ScenarioGroupOption option, double multiplier)
    {
      ReadEconOutputTables readEco = new ReadEconOutputTables(this.ado);
      List<EconOutTables> outTables = readEco.getEconOutTables(ReportNameId);
      for (int i = 0; i < outTables.Count; i++)
      {
        buildSummaryQuery.buildSeparateQueries(outTables[i], rptId, multiScenRptId, reportNamesId, scenId, i, multiplier);
      }
    }

    /// <summary>
    /// Same loop as buildSeparateQueries, but requests the summed form of the queries for each
    /// output table.
    /// </summary>
    public void buildSummedQueries(int rptId, int multiScenRptId, int reportNamesId, int scenId, ScenarioGroupOption option, double multiplier)
    {
      ReadEconOutputTables readEco = new ReadEconOutputTables(this.ado);
      List<EconOutTables> outTables = readEco.getEconOutTables(ReportNameId);
      for (int i = 0; i < outTables.Count; i++)
      {
        buildSummaryQuery.buildSummedQueries(outTables[i], rptId, multiScenRptId, reportNamesId, scenId, i, multiplier);
      }

    }

    /// <summary>
    /// Same loop as buildSeparateQueries, but requests the summed-separate form of the queries for
    /// each output table.
    /// </summary>
    public void buildSummedSeparateQueries(int rptId, int multiScenRptId, int reportNamesId, int scenId,
                                           ScenarioGroupOption option, double multiplier)
    {
      ReadEconOutputTables readEco = new ReadEconOutputTables(this.ado);
      List<EconOutTables> outTables = readEco.getEconOutTables(ReportNameId);
      for (int i = 0; i < outTables.Count; i++)
      {
        buildSummaryQuery.buildSummedSeparateQueries(outTables[i], rptId, multiScenRptId, reportNamesId, scenId, i, multiplier);
      }
    }

    /// <summary>
    /// Opens the connection once and runs two reads per output table on it, so the readers must
    /// each be closed before the next one starts.
    /// </summary>
    private void LoadExcludes(List<EconOutTables> outTables)
    {
      string dbName;
      PRIVARA.Constants.PhdSqlConnStrCl connStr;

      // The case database name is taken from the default connection string and spliced into the
      // SQL as text, because a database name cannot be passed as a parameter.
      connStr = phdSqlDalCl.GetDefaultConnStr();
      dbName = connStr.DataBaseLabel;

      this.ado.openConnection();

      for (int i = 0; i < outTables.Count; i++)
      {
        this.LoadGrossVolumeExcludes(outTables[i].tableName, PRIVARA.Common.ExcludeVolumesEnum.FromSummaryReports, ReportId, dbName);
        LoadNetGrossVolumeExcludes(outTables[i].tableName, PRIVARA.Common.ExcludeVolumesEnum.GrossVolumeFromSummary, ReportId, dbName);
      }
      // Only reached when every read succeeds; an exception in a load leaves the connection open.
      this.ado.closeConnection();
    }

    /// <summary>
    /// Adds one VolumeExcludeTable for tableName, listing the output columns with InterestType 0
    /// whose product has TypeOf 0 to 2 and whose stream has StreamType 0 or 1. They are listed in
    /// ColumnOrder; an entry is added even when no rows match, with an empty column list.
    /// </summary>
    private void LoadGrossVolumeExcludes(string tableName, PRIVARA.Common.ExcludeVolumesEnum typeExclude, int rptId,
                                         string dbName)
    {
      VolumeExcludeTable t;
      string sqlCmd = "select distinct oc.Label, oc.ColumnOrder\r\n" +
                  "          from #dbName#.Cases.Scenario cs\r\n" +
                  "          inner join phdReports.RptMeta.OutputTables ot on \r\n" +
                  "            ot.Label = @inTableName\r\n" +
                  "          inner join phdReports.RptMeta.OutputCols oc on \r\n" +
                  "            oc.InterestType = 0 and \r\n" +
                  "            oc.OutputTablesId = ot.OutputTablesId          \r\n" +
                  "          inner join #dbName#.Corp.product cp on \r\n" +
                  "            cp.CorpProductId > 0 and \r\n" +
                  "            cp.TypeOf >= 0 and \r\n" +
                  "            cp.TypeOf <= 2 and\r\n" +
                  "            cp.Label = oc.ProductLabel\r\n" +
                  "          inner join #dbName#.corp.Stream s on \r\n" +
                  "            s.StreamType >= 0 and \r\n" +
                  "            s.StreamType <= 1 and \r\n" +
                  "            s.Label = oc.StreamLabel\r\n" +
                  "          order by oc.ColumnOrder; ";

      this.ado.clearParameters();
      // The table label is bound as the @inTableName parameter; only #dbName# is replaced
      // textually.
      this.ado.AddInputParameter<string>("inTableName", tableName);
      this.ado.CmdType = System.Data.CommandType.Text;
      this.ado.CmdText = sqlCmd.Replace("#dbName#", dbName);
      this.ado.ExecuteReader();

      t = new VolumeExcludeTable();
      t.tableName = tableName;
      t.colNames = new List<string>();
      
      while (this.ado.Read())
      {
        // Only the first column, the label, is kept, trimmed of padding; ColumnOrder is selected
        // just so the query can sort on it.
        t.colNames.Add(this.ado.GetString(0).Trim());
      }
      this.grossVolumeExcludes.Add(t);
      this.ado.CloseReader();
    }

    /// <summary>
    /// Same as LoadGrossVolumeExcludes but also takes columns with InterestType 2, so every
    /// gross-exclude column of a table appears here too, along with any InterestType 2 columns.
    /// </summary>
    private void LoadNetGrossVolumeExcludes(string tableName, PRIVARA.Common.ExcludeVolumesEnum typeExclude, int rptId,
                                            string dbName)
    {
      VolumeExcludeTable t;
      string sqlCmd = "select distinct oc.Label, oc.ColumnOrder\r\n" +
                  "          from #dbName#.Cases.Scenario cs\r\n" +
                  "          inner join phdReports.RptMeta.OutputTables ot on \r\n" +
                  "            ot.Label = @inTableName\r\n" +
                  "          inner join phdReports.RptMeta.OutputCols oc on \r\n" +
                  "            ((oc.InterestType = 0) or (oc.InterestType = 2)) and \r\n" +
                  "            oc.OutputTablesId = ot.OutputTablesId\r\n" +
                  "          inner join #dbName#.Corp.product cp on \r\n" +
                  "            cp.CorpProductId > 0 and \r\n" +
                  "            cp.TypeOf >= 0 and \r\n" +
                  "            cp.TypeOf <= 2 and\r\n" +
                  "            cp.Label = oc.ProductLabel\r\n" +
                  "          inner join #dbName#.corp.Stream s on \r\n" +
                  "            s.StreamType >= 0 and \r\n" +
                  "            s.StreamType <= 1 and \r\n" +
                  "            s.Label = oc.StreamLabel\r\n" +
                  "          order by oc.ColumnOrder; ";

      this.ado.clearParameters();
      this.ado.AddInputParameter<string>("inTableName", tableName);
      this.ado.CmdType = System.Data.CommandType.Text;
      this.ado.CmdText = sqlCmd.Replace("#dbName#", dbName);
      this.ado.ExecuteReader();

      t = new VolumeExcludeTable();
      t.tableName = tableName;
      t.colNames = new List<string>();

      while (this.ado.Read())
      {
        t.colNames.Add(this.ado.GetString(0).Trim());
      }
      this.netGrossVolumeExcludes.Add(t);
      this.ado.CloseReader();
    }

    /// <summary>
    /// Builds the tables that exist for every report with economics output, and does nothing when
    /// runEcon is false.
    /// </summary>
    private void AddConstTables(bool runEcon, bool fromMulti = false)
    {
      if (runEcon == true)
      {
        BuildRptTable(GetTableList("ProductTech"), this.rptProductTechTableName, BuildRptIndexes, false);
        // The product tech summary query is queued right after its table is defined; the queue is
        // run elsewhere, after the tables are filled.
        this.buildSummaryQuery.queryList.Add(rptProductTechSumQuery);
        BuildRptTable(GetTableList("EcoIndicators"), rptEcoIndicatorsTableName, BuildRptIndexes, fromMulti);

        // Called last, so the SummaryEcoIndicators table and its index are created after
        // ProductTech and EcoIndicators.
        setupSummaryIndicators();
      }
    }

    /*************************************************
     * Sets up to add query and index for the Summary Indicators
     * table. The Summary Indicators will read data from 
     * rptEcoIndicatorsTableName - evidently for all
     * cases, but also there are null values for some 
     * cases -> therefore there will be no query for the
     * summary indicator table and the index that is
     * added will not be unique.
     * **********************************************/
    private void setupSummaryIndicators()
    {
      // Built with fromMulti left at its default of false, so this table never gets a Scenario
      // column.
      BuildRptTable(GetTableList("SummaryEcoIndicators"), this.rptSummaryEcoIndicatorsTableName, this.BuildRptIndexes);
      ado.clearParameters();
      ado.CmdType = System.Data.CommandType.Text;
      // This index is created at once, not deferred to BuildIndexes, and is non-unique, so several
      // rows per ReportRunCaseId are allowed. For report 42 the statement reads "create
      // nonclustered index SummaryEcoIndicators_42 on phdRpt.SummaryEcoIndicators_42
      // (ReportRunCaseId)".
      ado.CmdText = "create nonclustered index SummaryEcoIndicators_#rptId# on phdRpt.SummaryEcoIndicators_#rptId# (ReportRunCaseId)".Replace("#rptId#",
                    this.ReportId.ToString());
      try
      {
        this.ado.openConnection();
        ado.ExecuteNonQuery();
      }
      catch (Exception ex)
      {
        throw new Exception("Adding  the index for the Summary Indicators table failed.", ex);
      }
      finally
      {
        // The connection is closed whenever it is not already closed, including when it was open
        // before this method ran.
        if (this.ado.State != System.Data.ConnectionState.Closed)
        {
          this.ado.closeConnection();
        }
      }

    }


    /*******************************************************
     *  Determines whether or not the report has economics output.
     *  Used by BuildRptCaseEco and BuildIndexes methods.
     ******************************************************/
    public bool CheckRunEcon(int reportNamesId)
    {
      PRIVARA.PhdSql.Tables.Rpt.ReportNamesClass reports = new ReportNamesClass();
      bool runEcon = false;
      if (reports.getById(reportNamesId).EcoOutput == true)
      {
        runEcon = true;
      }
      return runEcon;
    }




    /// <summary>
    /// Returns the column definitions for one table label in sequence order, and throws when the
    /// label is not found. The binary search only gives a correct result because LoadedColumnsList
    /// comes sorted by Label and ColumnSequence. The probe carries the label with defaultStartId as
    /// its sequence, and a match is decided by the comparison RptTableElement defines.
    /// </summary>
    private List<RptTableElement> GetTableList(string tname)
    {
      int tableIndex;
      int lastSeq = 0;
      List<RptTableElement> tEle = new List<RptTableElement>();
      RptTableElement iRTE = new RptTableElement(tname, BuildReportTables.defaultStartId, string.Empty, string.Empty, 0, false);

      // List.BinarySearch returns a negative number when no element compares equal to the probe,
      // which leads to the exception below.
      tableIndex = this.LoadedColumnsList.BinarySearch(iRTE);
      if (tableIndex >= 0)
      {
        // Walks forward from the match while Sequence keeps rising; the first drop or repeat marks
        // the start of the next label's rows. For example, sequences 100, 101, 102 followed by 100
        // yield three columns. lastSeq starts at 0, so the first row is taken whenever its
        // Sequence is positive.
        for (int lstIdx = tableIndex; lstIdx < this.LoadedColumnsList.Count; lstIdx++)
        {
          iRTE = LoadedColumnsList[lstIdx];
          if (iRTE.Sequence <= lastSeq)
            break;
          lastSeq = iRTE.Sequence;
          // Each element is copied into a new RptTableElement, so callers do not hold the loaded
          // definitions themselves.
          tEle.Add(new RptTableElement(iRTE, iRTE.MaxSize));
        }
      }
      else
      {
        throw new Exception("Request for an invalid table, table name -> " + tname);
      }

      return tEle;
    }

    /// <summary>
    /// Adds the unique clustered indexes that were held back at creation time, and returns at once
    /// when both registry flags are off. It must run after the tables exist. The connection is
    /// opened here only if it is not already open, and closed at the end only in that case.
    /// </summary>
    public void BuildIndexes(int reportId)
    {
      bool openedConn = false;

      if ((this.BuildRptIndexes == false) && (this.BuildNonEcoRptIndexes == false))
        return;

      // Stored in a field rather than a local because BuildRptCaseEcoIndexes, called below, reads
      // it.
      this.runEconmics = CheckRunEcon(this.ReportNameId);

      this.ado.clearParameters();
      // CmdType is set once here; buildIndex only replaces CmdText, so every index statement below
      // relies on this setting.
      this.ado.CmdType = System.Data.CommandType.Text;
      try
      {
        if (ado.State != System.Data.ConnectionState.Open)
        {
          openedConn = true;
          this.ado.openConnection();
        }

        if (this.BuildNonEcoRptIndexes == true)
        {
          // Non-economics tables are indexed by their definition label but by their table base
          // name, for example the "CaseList" keys on ReportCaseList_<id>.
          buildCaseListIndex(reportId);
          buildReportBreakPointIndex(reportId);
          buildReportSubTotalsIndex(reportId);
          buildReportSummariesIndex(reportId);
          buildBlindLabelsIndex(reportId);
        }

        if (this.BuildRptIndexes == true)
        {
          if (this.runEconmics == true)
          {
            buildProductTechIndex(reportId);
            buildEcoIndicatorsIndex(reportId);
          }
          BuildRptCaseEcoIndexes();
          // Special table indexes are tried whenever BuildRptIndexes is on, even when the report
          // has no economics output.
          buildSpecialTablesIndex(ReportNameId);
        }
      }
      catch (Exception ex)
      {
        // Any failure in any index statement is rethrown with this message and the original as
        // inner exception; indexes created before the failure stay in place.
        throw new Exception("Unable to build the report table indexes.", ex);
      }
      finally 
      {
        if ((openedConn == true) && (this.ado.State != System.Data.ConnectionState.Closed))
        {
          this.ado.closeConnection();
        }
      }

    }

    /// <summary>
    /// Joins the labels of a table's key columns in sequence order with ", ", for example "A, B"; a
    /// table with no key columns gives an empty string.
    /// </summary>
    private string getPkColumns(string tName)
    {
      List<RptTableElement> tList;
      StringBuilder colStr = new StringBuilder();
      tList = this.GetTableList(tName);
      for (int i = 0; i < tList.Count; i++)
      {
        if (tList[i].PkCol == true)
        {
          if (colStr.Length > 0)
          {
            colStr.Append(", ");
          }
          colStr.Append(tList[i].colLabel);
        }
      }

      return colStr.ToString();
    }

    /// <summary>
    /// Uses the EcoIndicators definition label for both the key columns and the table base name.
    /// </summary>
    private void buildEcoIndicatorsIndex(int reportId)
    {
      string colStr = getPkColumns("EcoIndicators");
      buildIndex("EcoIndicators", colStr, reportId);
    }

    private void buildCaseListIndex(int reportId)
    {
      string colStr = getPkColumns("CaseList");
      buildIndex("ReportCaseList", colStr, reportId);
    }

    /// <summary>
    /// The definition label is ProductTech but the table base name is RptProductTech, matching
    /// rptProductTechTableName.
    /// </summary>
    private void buildProductTechIndex(int reportId)
    {
      string colStr = getPkColumns("ProductTech");
      buildIndex("RptProductTech", colStr, reportId);
    }

    /// <summary>
    /// The definition label is singular (ReportBreakPoint) while the table base name is plural
    /// (ReportBreakPoints).
    /// </summary>
    private void buildReportBreakPointIndex(int reportId)
    {
      string colStr = getPkColumns("ReportBreakPoint");
      buildIndex("ReportBreakPoints", colStr, reportId);
    }
   
    private void buildReportSubTotalsIndex(int reportId)
    {
      string colStr = getPkColumns("ReportSubTotals");
      buildIndex("ReportSubTotals", colStr, reportId);
    }

    private void buildReportSummariesIndex(int reportId)
    {
      string colStr = getPkColumns("ReportSummaries");
      buildIndex("ReportSummaries", colStr, reportId);
    }

    private void buildBlindLabelsIndex(int reportId)
    {
      string colStr = getPkColumns("BlindLabels");
      buildIndex("BlindLabels", colStr, reportId);

    }

    /// <summary>
    /// Only indexes the economics output tables when runEconmics was set true by BuildIndexes.
    /// </summary>
    private void BuildRptCaseEcoIndexes()
    {
      if (this.runEconmics == true)
      {
        ReadEconOutputTables readEco = new ReadEconOutputTables(this.ado);
        List<EconOutTables> outTables = readEco.getEconOutTables(this.ReportNameId);

        BuildEconIndex(outTables);
      }
    }

    /// <summary>
    /// Both the detail and the Tot table of each output table get a unique clustered index on the
    /// default economics key columns. That key list is built from the PkCol flags alone, whatever
    /// BuildRptIndexes says.
    /// </summary>
    private void BuildEconIndex(List<EconOutTables> outTables)
    {
      System.Text.StringBuilder colStr = new System.Text.StringBuilder();

      // Build the Eco Table
      for (int outIdx = 0; outIdx < outTables.Count; outIdx++)
      {
        // The builder is emptied for each output table, so key columns do not pile up across
        // iterations.
        colStr.Remove(0, colStr.Length);
        for (int i = 0; i < RptClDefine.DefaultEconColumns.Count; i++)
        {
          if (RptClDefine.DefaultEconColumns[i].PkCol == true)
          {
            if (colStr.Length > 0)
            {
              colStr.Append(", ");
            }
            colStr.Append(RptClDefine.DefaultEconColumns[i].colLabel);
          }
        }
        this.ado.CloseReader();

        buildIndex(outTables[outIdx].tableName, colStr.ToString(), ReportId);
        this.ado.CloseReader();
        buildIndex(outTables[outIdx].tableName + "Tot", colStr.ToString(), ReportId);
      }
    }

    /// <summary>
    /// Sends "create unique clustered index c_&lt;tName&gt;&lt;id&gt; on
    /// phdRpt.&lt;tName&gt;_&lt;id&gt;(&lt;cols&gt;)" on the already open connection. For tName
    /// BlindLabels and report 42 the index is c_BlindLabels42 on phdRpt.BlindLabels_42. The
    /// statement is only valid when cols is non-empty.
    /// </summary>
    private void buildIndex(string tName, string cols, int reportId)
    {
      System.Text.StringBuilder idxStr = new System.Text.StringBuilder();
      idxStr.Append("create unique clustered index c_" + tName + reportId.ToString() + " on ");
      idxStr.Append("phdRpt." + tName + "_" + reportId.ToString());
      idxStr.Append("(" + cols + ") ");
      this.ado.CmdText = idxStr.ToString();
      this.ado.ExecuteNonQuery();
      // CloseReader follows the non-query so the shared ado object is in the same state for the
      // next statement.
      this.ado.CloseReader();
    }

    /// <summary>
    /// Matches special table labels after trimming and lowercasing: "pw plot" indexes the PWPlot
    /// table and "investments" the Investments table. Other labels are ignored, and nothing runs
    /// when the report name has no special tables.
    /// </summary>
    private void buildSpecialTablesIndex(int reportNamesId)
    {
      PRIVARA.PhdSql.Tables.Rpt.ReportSpecialTablesClass reportSpecialTableClass = PRIVARA.PhdSql.Tables.Rpt.ReportSpecialTablesClass.ReportSpecialTablesClassInstance;


      this.specialTableList = reportSpecialTableClass.getByReportNamesId(reportNamesId);

      if ((this.specialTableList).Count > 0)
      {
        string colStr;
        for (int i = 0; i < reportSpecialTableClass.Count; i++)
        {
          //Select Special Cases
          switch (reportSpecialTableClass.WorkList[i].Label.Trim().ToLower())
          {
            case "pw plot":
              colStr = getPkColumns("Pw Plot");
              buildIndex("PWPlot", colStr, ReportId);
              break;
            case "investments":
              colStr = getPkColumns("Investments");
              buildIndex("Investments", colStr, ReportId);
              break;
          }
        }
      }
    }

    /// <summary>
    /// Builds the "pw plot" and "investments" special tables for the report name, matching labels
    /// after trimming and lowercasing. Any other label is skipped, and nothing is built when the
    /// report name has none.
    /// </summary>
    private void CheckSpecialTables(int reportNamesId, bool fromMulti = false)
    {
      //Check for Special Report tables 
      PRIVARA.PhdSql.Tables.Rpt.ReportSpecialTablesClass reportSpecialTableClass = PRIVARA.PhdSql.Tables.Rpt.ReportSpecialTablesClass.ReportSpecialTablesClassInstance;

      this.specialTableList = reportSpecialTableClass.getByReportNamesId(reportNamesId);

      if ((this.specialTableList).Count > 0)
      {
        for (int i = 0; i < reportSpecialTableClass.Count; i++)
        {
          //Select Special Cases
          switch (reportSpecialTableClass.WorkList[i].Label.Trim().ToLower())
          {
            case "pw plot":
              // The PW plot table never gets a Scenario column, because fromMulti is not passed
              // on.
              BuildRptTable(GetTableList("Pw Plot"), rptPwPlotTableName, BuildRptIndexes);
              break;
            case "investments":
              BuildRptTable(GetTableList("Investments"), rptInvestmentsTableName, BuildRptIndexes, fromMulti);

              // Each match on "investments" queues the investment summary query, so it runs after
              // the table is filled by the rest of the queue.
              buildSummaryQuery.queryList.Add(investmentSumQuery);
              break;
          }
        }
      }

    }


    /// <summary>
    /// Reads every row of rptMeta.ReportDefinitions in one pass. The Label, ColumnSequence ordering
    /// of the SQL is what lets GetTableList binary-search and then walk the result. Read errors are
    /// rethrown wrapped, and the connection is closed whether or not they occur.
    /// </summary>
    private List<RptTableElement> LoadTableDefinition()
    {
      List<RptTableElement> list = new List<RptTableElement>();

      ado.clearParameters();
      ado.CmdType = System.Data.CommandType.Text;
      ado.CmdText = "select rd.Label, rd.ColumnSequence, rd.ColumnLabel, rd.ColumnType, rd.MaxSize, rd.IsPkField\r\n" +
                    "          from PhdReports.rptMeta.ReportDefinitions rd\r\n" +
                    "          order by rd.Label, rd.ColumnSequence";
      lock (lockObj)
      {
        try
        {
          ado.openConnection();
          ado.ExecuteReader();

          while (ado.Read())
          {
            RptTableElement element = new RptTableElement();

            // Label, column label and type are trimmed so that padded stored values still match
            // the exact strings passed to GetTableList and compared against "identity".
            element.Label = ado.GetString(BuildReportTables.LabelPos).Trim();
            element.Sequence = ado.GetInt32(BuildReportTables.ColumnSequencePos);
            element.colLabel = ado.GetString(BuildReportTables.ColumnLabelPos).Trim();
            element.colType = ado.GetString(BuildReportTables.ColumnTypePos).Trim();
            element.MaxSize = ado.GetInt32(BuildReportTables.MaxSizePos);
            element.PkCol = ado.GetBoolean(BuildReportTables.IsPkFieldPos);

            list.Add(element);
          }

        }
        catch (Exception e)
        {
          throw new Exception("Unable to load the report definitions.", e);
        }
        finally
        {
          if (ado.State != System.Data.ConnectionState.Closed)
          {
            ado.closeConnection();
          }
        }
      }

      return list;
    }

    /// <summary>
    /// These positions follow the column order of the select in LoadTableDefinition; changing that
    /// select means changing them too.
    /// </summary>
    static int LabelPos = 0;
    static int ColumnSequencePos = 1;
    static int ColumnLabelPos = 2;
    static int ColumnTypePos = 3;
    static int MaxSizePos = 4;
    static int IsPkFieldPos = 5;
  }
}
