/*
 * Generates and runs SQL that fills a report's summary and multi-scenario output tables from
 * per-case economic output tables. Builder methods each queue one StringBuilder statement into
 * queryList or multiScenarioQueryList, and each statement gets a fresh alias t_N from the shared
 * tableCount counter. ClearWorkers empties both queues and resets that counter. WriteSummayQueries
 * runs queryList one statement at a time through the shared IPhdAdo connection; this class fills
 * multiScenarioQueryList but never executes it. The exclusion path loads excluded case ids, builds
 * MERGE statements that subtract those cases' volumes from the summed rows, and runs each pass as
 * one batch in its own transaction.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Constants;
using System.Linq;
using System.Text;
using System.Data;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.Tables.ReportOutTables
{
    public class BuildSummaryQuery
    {
        /// <summary>
        /// Reports-database access object created in the constructor and shared by every query this
        /// class runs, so each method sets CmdType, CmdText and parameters afresh before use.
        /// </summary>
        IPhdAdo ado;
        /// <summary>
        /// Cache of scenario id and label pairs, loaded lazily by findScenarioLabel and reloaded
        /// whenever it is null or empty.
        /// </summary>
        List<CorpScenarioStruc> scenLabels;
        /// <summary>
        /// Column rules for the current output table, refilled from productTypeList for every
        /// column that addMultiplierToQuery formats.
        /// </summary>
        List<sumMaxByType> sumMaxColumns = null;
        /// <summary>
        /// Alias of the most recent statement built by BuildInsertQueryMulti, held between calls.
        /// </summary>
        string tPrefix;
        /// <summary>
        /// reportId and reportNameId are set once in the constructor and exposed read-only.
        /// </summary>
        private int reportId { get; set; }
        public int ReportId { get { return reportId; } }
        private int reportNameId { get; set; }
        public int ReportNameId { get { return reportNameId; } }
        /// <summary>
        /// Queue of single-report summary statements; WriteSummayQueries runs them in the order
        /// they were added.
        /// </summary>
        public List<StringBuilder> queryList;
        /// <summary>
        /// Queue of multi-scenario statements filled by the multi-scenario builders; this class
        /// never executes it.
        /// </summary>
        public List<StringBuilder> multiScenarioQueryList;
        bool runAsync;
        /// <summary>
        /// Counter behind the t_N aliases: each builder call takes the current value and increments
        /// it, and ClearWorkers resets it to 0.
        /// </summary>
        int tableCount;
        ReadEconOutputTables readEconOutputTables;

        public BuildSummaryQuery(int rptId, int rptNameId, bool runAsync)
        {
            // Every query below goes through this one reports connection, including the
            // cross-database reads of scenarios and cases.
            this.ado = phdSqlDalCl.CreatePhdSqlDal("PhdReports", "reports");
            readEconOutputTables = new ReadEconOutputTables(ado);
            this.runAsync = runAsync;
            reportId = rptId;
            reportNameId = rptNameId;
            // Creates both empty queues so builders can add to them immediately.
            ClearWorkers();
        }

        /// <summary>
        /// Resets the builder state between reports. Existing builders are emptied before the lists
        /// are cleared, so any outside reference to one of them is left holding an empty string
        /// rather than a stale statement.
        /// </summary>
        public void ClearWorkers()
        {
            tableCount = 0;
            if (queryList == null)
            {
                queryList = new List<StringBuilder>();
            }
            else
            {
                for (int ind = 0; ind < queryList.Count; ind++)
                {
                    queryList[ind].Remove(0, queryList[ind].Length);
                }
                queryList.Clear();
            }
            if (multiScenarioQueryList == null)
            {
                multiScenarioQueryList = new List<StringBuilder>();
            }
            else
            {
                for (int ind = 0; ind < multiScenarioQueryList.Count; ind++)
                {
                    multiScenarioQueryList[ind].Remove(0, multiScenarioQueryList[ind].Length);
                }
                multiScenarioQueryList.Clear();
            }
        }

        public void BuildUpdateQuery(int reportControlId, int reportNamesId, string tName, EconOutTables outTable, bool isTotalTable)
        {

            // Template: ## becomes reportControlId, #tableName# becomes tName and #prefix# becomes
            // the alias. tName is both the insert target and the joined source, so the summed rows
            // are written back into the same table, keyed by SumCaseId.
            StringBuilder from = new StringBuilder(@" from phdrpt.ReportSummaries_## rs
          inner join #tableName# #prefix# on 
            #prefix#.ReportRunCaseId = rs.CaseId
          inner join phdrpt.ReportCaseList_## rcl on 
            rcl.ReportRunCaseId = rs.CaseId ");
            // Total tables keep one row per SumCaseId and Scenario, so the select takes max
            // EcoDate and max fiscalYears. Detail tables also group by EcoDate and FiscalYears and
            // keep one row per date.
            string groupBy = @"group by rs.SumCaseId, #prefix#.Scenario";
            string groupBy1 = @"group by rs.SumCaseId, #prefix#.EcoDate, #prefix#.Scenario, #prefix#.FiscalYears ";
            StringBuilder sb = new StringBuilder();
            // Example: with tableCount 2 the alias is t_2, and the next statement gets t_3.
            string prefixValue = "t_" + tableCount.ToString();
            tableCount++;
            sb.Append("declare @rptType char(60);  select @rptType = rn.ReportType  from RptMeta.ReportNames rn where rn.ReportNamesId = " + reportNamesId.ToString() + "; ");
            sb.Append("insert into " + tName + "(ReportRunCaseId, ReportId, EcoDate, BaseIncr, Scenario, FiscalYears, ");
            sb.Append(BuildInsertColumns(outTable));
            sb.Append(BuildSelectColumns(outTable, tName, prefixValue, reportControlId, isTotalTable));
            if (isTotalTable)
            {
                from.Append(groupBy);
            }
            else
            {
                from.Append(groupBy1);
            }
            sb.Append(" ");
            // With reportControlId 12 and alias t_0, the from clause reads ReportSummaries_12 rs
            // joined to tName t_0 and ReportCaseList_12 rcl.
            sb.Append(from.Replace("##", reportControlId.ToString()).Replace("#tableName#", tName).Replace("#prefix#", prefixValue));
            queryList.Add(sb);
        }

        /// <summary>
        /// Queues an insert that copies rows of the report's output table into tName. The source is
        /// tableName_N, or tableNameTot_N when TotalTable is 1. For TotalTable 0 or 1 it also
        /// writes a scenario value. No grouping is applied, and columns flagged for it are scaled
        /// by multiplier.
        /// </summary>
        public void BuildInsertQueryMulti(int multiScenRptId, int reportControlId, int scenarioId, string scenLabel, string tName, EconOutTables outTable, int TotalTable, double multiplier, int colAggFunc, bool fromOption3 = false)
        {
            StringBuilder from;
            StringBuilder sb = new StringBuilder();
            if (TotalTable == 1)
            {
                // #tableName### depends on the replace order below: #tableName# is substituted
                // first, then ##. Example: tableName Prod, TotalTable 1 and reportControlId 12
                // give ProdTot_## and then ProdTot_12. The text ends in a semicolon, which
                // buildSummedSeparateQueries uses to place its where clause.
                from = new StringBuilder(@"from phdReports.phdrpt.#tableName### #prefix#
          inner join phdReports.phdrpt.ReportCaseList_## rcl on
            rcl.ReportRunCaseId = #prefix#.ReportRunCaseId;");
            }
            else // non total's require filtering out the Caseid = 0
            {
                from = new StringBuilder(@"from phdReports.phdrpt.#tableName### #prefix#
          inner join phdReports.phdrpt.ReportCaseList_## rcl on
            rcl.ReportRunCaseId = #prefix#.ReportRunCaseId;");
            }
            // Each call takes a new alias from tableCount, for example t_4 and then t_5 on the
            // next call.
            tPrefix = "t_" + tableCount.ToString();
            tableCount++;
            // Scenario is absent from the fixed columns because BuildInsertColumns(outTable,
            // scenarioId) appends it after the data columns, so the select must end with the
            // scenario value.
            sb.Append("insert into " + tName + "(ReportRunCaseId, ReportId, EcoDate, BaseIncr, FiscalYears, ");
            sb.Append(BuildInsertColumns(outTable, scenarioId));
            switch (TotalTable)
            {
                case 0:
                    // Cases 0 and 1 both pass false to BuildSelectColumnsMulti, so even total rows
                    // are copied as they are, each with its own EcoDate and BaseIncr.
                    sb.Append(BuildSelectColumnsMulti(outTable, tName, tPrefix, reportControlId, false, multiplier, colAggFunc));
                    if (fromOption3)
                    {
                        // 'Combined' replaces the scenario label when called from
                        // buildSummedSeparateQueries.
                        sb.Append(", 'Combined' ");
                    }
                    else
                    {
                        // The label is trimmed and its single quotes are doubled for the SQL
                        // literal: A'B becomes 'A''B'.
                        sb.Append(", '" + scenLabel.Trim().Replace("'", "''") + "'");
                    }
                    break;
                case 1:
                    sb.Append(BuildSelectColumnsMulti(outTable, tName, tPrefix, reportControlId, false, multiplier, colAggFunc));
                    if (fromOption3)
                    {
                        sb.Append(", 'Combined' ");
                    }
                    else
                    {
                        sb.Append(", '" + scenLabel.Trim().Replace("'", "''") + "'");
                    }
                    break;
                case 2:
                    sb.Append(BuildSelectColumnsMulti(outTable, tName, tPrefix, tableCount, false, multiplier, colAggFunc));
                    break;
            }
            sb.Append(" ");
            if (TotalTable == 1)
            {
                sb.Append(from.Replace("#tableName#", outTable.tableName.Trim() + "Tot_").Replace("##", reportControlId.ToString()).Replace("#prefix#", tPrefix));
            }
            else
            {
                sb.Append(from.Replace("#tableName#", outTable.tableName.Trim() + "_").Replace("##", reportControlId.ToString()).Replace("#prefix#", tPrefix));
            }
            multiScenarioQueryList.Add(sb);
        }

        /// <summary>
        /// Builds the separate grouping. It looks up the scenario label, then queues a detail
        /// insert into tableName_multiScenRptId and a total insert into
        /// tableNameTot_multiScenRptId. Both copy from the report's own tables identified by rptId.
        /// It throws when the scenario id has no label.
        /// </summary>
        public void buildSeparateQueries(EconOutTables outTable, int rptId, int multiScenRptId, int reportNamesId, int scenId, int index, double multiplier)
        {
            multiScenRptQueries mr = new multiScenRptQueries();
            string scenarioLabel = findScenarioLabel(scenId);
            if (scenarioLabel == null)
            {
                throw new Exception("Unable to locate the Scenario for the report.");
            }
            BuildInsertQueryMulti(multiScenRptId, rptId, scenId, scenarioLabel, "phdReports.phdRpt." + outTable.tableName + "_" + multiScenRptId.ToString(), outTable, 0, multiplier, 0, false);
            BuildInsertQueryMulti(multiScenRptId, rptId, scenId, scenarioLabel, "phdReports.phdRpt." + outTable.tableName + "Tot_" + multiScenRptId.ToString(), outTable, 1, multiplier, 0, false);
        }

        public void buildSummedQueries(EconOutTables outTable, int rptId, int multiScenRptId, int reportNamesId, int scenId, int index, double multiplier)
        {
            // Summed grouping: OptionTwoQuery builds a merge for the detail table and then one for
            // the total table, both using the month count read for reportNamesId, with an empty
            // label.
            OptionTwoQuery osq = new OptionTwoQuery();
            StringBuilder sb;
            int numberOfMonths;
            numberOfMonths = osq.getNumberMonths(reportNamesId);
            sb = osq.BuildMergeStatementMulti(multiScenRptId, rptId, scenId, "", "phdReports.phdRpt." + outTable.tableName + "_" + multiScenRptId.ToString(), outTable, false, numberOfMonths, multiplier);
            multiScenarioQueryList.Add(sb);
            sb = osq.BuildMergeStatementMulti(multiScenRptId, rptId, scenId, "", "phdReports.phdRpt." + outTable.tableName + "Tot_" + multiScenRptId.ToString(), outTable, true, numberOfMonths, multiplier);
            multiScenarioQueryList.Add(sb);
        }

        public void buildSummedSeparateQueries(EconOutTables outTable, int rptId, int multiScenRptId, int reportNamesId, int scenId, int index, double multiplier)
        {
            // Mixed grouping: rows with ReportRunCaseId below 5000000 are copied by plain inserts
            // labelled 'Combined', and rows at or above it are merged through OptionThreeQuery.
            OptionThreeQuery osq = new OptionThreeQuery();
            StringBuilder sb;
            string scenarioLabel;
            int numberOfMonths, ind, idx;
            int secondUnionStart;
            numberOfMonths = osq.getNumberMonths(reportNamesId);
            // Alias expected inside the OptionThreeQuery statement; the where clause inserted
            // below is written against it.
            string internalQueryAlias = osq.simplePrefix(outTable.tableName).ToLower();
            scenarioLabel = findScenarioLabel(scenId);
            if (scenarioLabel == null)
            {
                throw new Exception("Unable to locate the Scenario for the report.");
            }
            BuildInsertQueryMulti(multiScenRptId, rptId, scenId, scenarioLabel, "phdReports.phdRpt." + outTable.tableName + "_" + multiScenRptId.ToString(), outTable, 0, multiplier, 0, true);
            // The insert just queued is the last element. Its where clause goes right before the
            // first semicolon, which, with only the 'Combined' literal in the text, is the one
            // ending the from clause. Example: '... = t_5.ReportRunCaseId;' becomes '... =
            // t_5.ReportRunCaseId where rcl.ReportRunCaseId < 5000000 ;'.
            ind = multiScenarioQueryList.Count - 1;
            idx = multiScenarioQueryList[ind].ToString().IndexOf(";");
            multiScenarioQueryList[ind].Insert(idx, " where rcl.ReportRunCaseId < 5000000 ");
            BuildInsertQueryMulti(multiScenRptId, rptId, scenId, scenarioLabel, "phdReports.phdRpt." + outTable.tableName + "Tot_" + multiScenRptId.ToString(), outTable, 1, multiplier, 0, true);
            ind = multiScenarioQueryList.Count - 1;
            idx = multiScenarioQueryList[ind].ToString().IndexOf(";");
            multiScenarioQueryList[ind].Insert(idx, " where rcl.ReportRunCaseId < 5000000 ");
            sb = osq.BuildMergeStatementQueryMulti(multiScenRptId, rptId, scenId, scenarioLabel, "phdReports.phdRpt." + outTable.tableName + "_" + multiScenRptId.ToString(), outTable, false, numberOfMonths, multiplier);
            // The filter goes before the first 'group by' in the merge text. If that text is
            // missing, IndexOf returns -1 and StringBuilder.Insert throws.
            secondUnionStart = sb.ToString().IndexOf("group by");
            sb.Insert(secondUnionStart, " where #p#.ReportRunCaseId >= 5000000 ".Replace("#p#", internalQueryAlias));
            multiScenarioQueryList.Add(sb);
            sb = osq.BuildMergeStatementQueryMulti(multiScenRptId, rptId, scenId, scenarioLabel, "phdReports.phdRpt." + outTable.tableName + "Tot_" + multiScenRptId.ToString(), outTable, true, numberOfMonths, multiplier);
            secondUnionStart = sb.ToString().IndexOf("group by");
            sb.Insert(secondUnionStart, " where #p#.ReportRunCaseId >= 5000000 ".Replace("#p#", internalQueryAlias));
            multiScenarioQueryList.Add(sb);
        }

        /// <summary>
        /// Returns the label for scenId from the cache, loading the cache on first use. Returns
        /// null when no scenario matches, and callers turn null into an exception.
        /// </summary>
        private string findScenarioLabel(int scenId)
        {
            string rtn = null;
            CorpScenarioClass instance = CorpScenarioClass.CorpScenarioClassInstance;
            CorpScenarioStruc scenStruc = new CorpScenarioStruc();
            if (scenLabels == null || scenLabels.Count <= 0)
            {
                readScenLabels();
            }
            scenStruc.CorpScenarioId = scenId;
            for (int ind = 0; ind < scenLabels.Count; ind++)
            {
                if (scenLabels[ind].CorpScenarioId == scenId)
                {
                    rtn = scenLabels[ind].Label;
                    break;
                }
            }
            return rtn;
        }

        /// <summary>
        /// Replaces the cache with a fresh list of CorpScenarioId and trimmed Label pairs, opening
        /// and closing the connection itself.
        /// </summary>
        private void readScenLabels()
        {
            string dbName;
            CorpScenarioStruc scenStruc = new CorpScenarioStruc();
            dbName = phdSqlDalCl.GetDefaultConnStr().DataBaseLabel;
            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            // Reads every scenario from the corp schema of the default database, named by its
            // label and ordered by id.
            ado.CmdText = "select corpScenarioId, label\r\n          from " + dbName.Trim() + ".corp.scenario order by corpScenarioId;";
            scenLabels = new List<CorpScenarioStruc>();
            ado.openConnection();
            ado.ExecuteReader();
            while (ado.Read())
            {
                scenStruc.CorpScenarioId = ado.GetInt32(0);
                scenStruc.Label = ado.GetString(1).Trim();
                scenLabels.Add(scenStruc);
            }
            ado.closeConnection();
        }

        /// <summary>
        /// This functions writes out the summary of the outputs
        /// based on the initial info.
        /// </summary>
        /// <param name="reportControlId"></param>
        /// <param name="runAsync"></param>
        public void WriteSummayQueries(int reportControlId, bool runAsync)
        {
            // Records whether this call opened the connection; only then does it own the
            // transaction and close the connection in finally. If the caller already had the
            // connection open, the statements run inside the caller's connection and its
            // transaction is left alone.
            bool startedWithNoConn = false;
            if (queryList == null || queryList.Count == 0)
            {
                return;
            }
            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            try
            {
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                    startedWithNoConn = true;
                    ado.BeginTransaction();
                }

                for (int ind = 0; ind < queryList.Count; ind++)
                {
                    // Each queued statement is sent as its own command, in queue order, and a
                    // failure stops the loop at that statement.
                    ado.CmdText = queryList[ind].ToString();
                    runQuery(runAsync);
                }
            }
            catch (Exception ex)
            {
                // Flags the transaction as failed before finally calls EndTransaction, then
                // rethrows with the original error as the inner exception.
                ado.TransactionError = true;
                throw new Exception("Unable to write the summary values for the report.", ex);
            }
            finally
            {
                if (startedWithNoConn)
                {
                    ado.EndTransaction();
                    if (ado.State != ConnectionState.Closed)
                    {
                        ado.closeConnection();
                    }
                }
            }
        }

        /// <summary>
        /// Subtracts the volumes of excluded cases from the summaries. The FromSummaryReports pass runs
        /// first, then the GrossVolumeFromSummary pass, each with its own case list and its own
        /// transaction.
        /// </summary>
        internal void writeExcludeQueries(List<VolumeExcludeTable> excludeTables, List<VolumeExcludeTable> netExcludeTables, int reportControlId, bool runAsync)
        {
            processExcludeList(excludeTables, reportControlId, PRIVARA.Common.ExcludeVolumesEnum.FromSummaryReports, runAsync);
            processExcludeList(netExcludeTables, reportControlId, PRIVARA.Common.ExcludeVolumesEnum.GrossVolumeFromSummary, runAsync);
        }

        /// <summary>
        /// Builds one batch for a single exclusion type: detail-table merges first, then
        /// total-table merges, each only for tables with at least one column. When LoadCases
        /// returns no ids, nothing is built or run.
        /// </summary>
        private void processExcludeList(List<VolumeExcludeTable> excludeTables, int reportControlId, PRIVARA.Common.ExcludeVolumesEnum excludeType, bool runAsync)
        {
            List<StringBuilder> excludesQueryList = new List<StringBuilder>();
            StringBuilder sb;
            string caseIds = LoadCases(reportControlId, excludeType);
            if (caseIds != null && caseIds != String.Empty)
            {
                for (int ind = 0; ind < excludeTables.Count; ind++)
                {
                    if (excludeTables[ind].colNames.Count > 0)
                    {
                        sb = new StringBuilder();
                        // Only the first queued statement carries the creation of #caseIds.
                        // The later statements reuse that temp table, which works because
                        // SetExculdes sends them all in one batch.
                        if (excludesQueryList.Count == 0)
                        {
                            BuildSummaryMerge(sb, excludeTables[ind], reportControlId, true);
                        }
                        else
                        {
                            BuildSummaryMerge(sb, excludeTables[ind], reportControlId, false);
                        }
                        excludesQueryList.Add(sb);
                    }
                }
                // Total merges come after all detail merges, so #caseIds already exists when they
                // run. The create goes with the first table that has columns, so a skipped first
                // table does not lose it.
                for (int ind = 0; ind < excludeTables.Count; ind++)
                {
                    if (excludeTables[ind].colNames.Count > 0)
                    {
                        sb = new StringBuilder();
                        BuildSummaryMergeTotal(sb, excludeTables[ind], reportControlId);
                        excludesQueryList.Add(sb);
                    }
                }
            }
            if (excludesQueryList.Count > 0)
            {
                SetExculdes(excludesQueryList, caseIds, runAsync);
            }
        }

        /// <summary>
        /// Appends a MERGE that subtracts, from each summary row of the detail table, the summed
        /// values of its excluded member cases for the same EcoDate. The source reads that table's
        /// per-case rows, maps each case to its SumCaseId through ReportSummaries_N and keeps only
        /// cases listed in #caseIds. The row updated is the one whose ReportRunCaseId equals that
        /// SumCaseId.
        /// </summary>
        private void BuildSummaryMerge(StringBuilder sb, VolumeExcludeTable excludeTables, int reportControlId, bool addtable, string appendTotal = "")
        {
            if (addtable)
            {
                // dbo.DelimitedSplit turns the @inCaseIds list, such as 101,205, into one row per
                // id, and the primary key rejects a duplicate id.
                sb.Append(@"create table #caseIds(caseId int not null primary key);
          insert into #caseIds (caseId)
          select ds.Item
          from dbo.DelimitedSplit(@inCaseIds, ',') ds;  ");
            }
            sb.Append(" merge phdRpt." + excludeTables.tableName + appendTotal + "_" + reportControlId.ToString() + " as target using ");
            sb.Append("(select rs.SumCaseId, t_0.ecoDate, ");
            for (int ind = 0; ind < excludeTables.colNames.Count; ind++)
            {
                // Example: columns Prod and Water give sum(Prod) [Prod],sum(Water) [Water] here,
                // and later target.Prod -= source.Prod,target.Water -= source.Water.
                sb.Append("sum(" + excludeTables.colNames[ind] + ") [" + excludeTables.colNames[ind] + "]");
                if (ind != excludeTables.colNames.Count - 1)
                {
                    sb.Append(",");
                }
            }
            sb.Append("from phdRpt." + excludeTables.tableName + appendTotal + "_" + reportControlId.ToString() + " t_0" +
                " inner join phdrpt.ReportSummaries_" + reportControlId.ToString() + " rs on " +
                "   rs.caseid = t_0.ReportRunCaseId\r\n" +
                "                    inner join #caseIds c on \r\n                      c.CaseId = t_0.reportrunCaseid\r\n" +
                "                    group by rs.SumCaseId, t_0.EcoDate" +
                ") as source " +
                @"on  target.reportruncaseid = source.sumcaseid and
                        target.ecodate = source.ecodate
                    when matched then 
                    update set ");
            // Only matched rows are updated; a SumCaseId and EcoDate pair with no summary row is
            // ignored.
            for (int ind = 0; ind < excludeTables.colNames.Count; ind++)
            {
                sb.Append("target." + excludeTables.colNames[ind] + " -= source." + excludeTables.colNames[ind]);
                if (ind != excludeTables.colNames.Count - 1)
                {
                    sb.Append(",");
                }
            }
            sb.Append(";");
        }

        /// <summary>
        /// Total-table counterpart: it groups only by SumCaseId and matches on it alone, so the max
        /// EcoDate in the source plays no part in the match. It uses #caseIds without creating it
        /// and depends on a detail merge earlier in the same batch.
        /// </summary>
        private void BuildSummaryMergeTotal(StringBuilder sb, VolumeExcludeTable excludeTables, int reportControlId)
        {
            sb.Append(" merge phdRpt." + excludeTables.tableName + "Tot_" + reportControlId.ToString() + " as target using ");
            sb.Append("(select rs.SumCaseId, max(t_0.ecoDate) EcoDate, ");
            for (int ind = 0; ind < excludeTables.colNames.Count; ind++)
            {
                sb.Append("sum(" + excludeTables.colNames[ind] + ") [" + excludeTables.colNames[ind] + "]");
                if (ind != excludeTables.colNames.Count - 1)
                {
                    sb.Append(",");
                }
            }
            sb.Append("from phdRpt." + excludeTables.tableName + "Tot_" + reportControlId.ToString() + " t_0" +
                " inner join phdrpt.ReportSummaries_" + reportControlId.ToString() + " rs on " +
                "   rs.caseid = t_0.ReportRunCaseId\r\n" +
                "                    inner join #caseIds c on \r\n                      c.CaseId = t_0.reportrunCaseid\r\n" +
                "                    group by rs.SumCaseId" +
                ") as source " +
                @"on  target.reportruncaseid = source.sumcaseid
                    when matched then 
                    update set ");
            for (int ind = 0; ind < excludeTables.colNames.Count; ind++)
            {
                sb.Append("target." + excludeTables.colNames[ind] + " -= source." + excludeTables.colNames[ind]);
                if (ind != excludeTables.colNames.Count - 1)
                {
                    sb.Append(",");
                }
            }
            sb.Append(";");
        }

        /// <summary>
        /// Sends all statements as one command text separated by spaces, with the id list bound as
        /// inCaseIds, so the #caseIds temp table created by the first statement is visible to the
        /// rest. The whole batch runs in one transaction that this method opens and ends.
        /// </summary>
        private void SetExculdes(List<StringBuilder> excludeQueryList, string caseIds, bool runAsync)
        {
            ado.CmdType = CommandType.Text;
            ado.clearParameters();
            ado.AddInputParameter<string>("inCaseIds", caseIds);
            ado.CmdText = "";
            try
            {
                ado.openConnection();
                ado.BeginTransaction();
                for (int ind = 0; ind < excludeQueryList.Count; ind++)
                {
                    ado.CmdText = ado.CmdText + excludeQueryList[ind].ToString() + " ";
                }
                runQuery(runAsync);
            }
            catch (Exception ex)
            {
                // A failure flags the transaction before the finally block ends it; the message
                // says the summaries still include the volumes.
                ado.TransactionError = true;
                throw new Exception("Processing the excluded volumes for the report failed.  Summaries will contain the volumes.", ex);
            }
            finally
            {
                // EndTransaction and closing are skipped when the connection is already closed.
                if (ado.State != ConnectionState.Closed)
                {
                    ado.EndTransaction();
                    ado.closeConnection();
                }
            }
        }

        /// <summary>
        /// Returns a comma-separated list of the ReportRunCaseIds of this report's cases whose
        /// scenario report entry has ExcludeVol equal to excludeType, for the current user's
        /// scenario, such as 101,205,309. Returns an empty string when no rows match.
        /// </summary>
        private string LoadCases(int reportControlId, PRIVARA.Common.ExcludeVolumesEnum excludeType)
        {
            StringBuilder caseIdList = new StringBuilder();
            PhdSqlConnStrCl connStr;
            connStr = phdSqlDalCl.GetDefaultConnStr();

            ado.CmdType = CommandType.Text;
            // #dbName# becomes the default database label and #rptId# the report control id, so
            // the query joins the cases database to this report's ReportCaseList_N.
            ado.CmdText = @"select rcl.ReportRunCaseId
          from #dbName#.Cases.ScenarioSettings cs
          inner join #dbName#.Cases.ScenarioReport sr on
            sr.ScenarioId = cs.CorpScenarioId and
            sr.CaseId = cs.CaseCaseId
          inner join phdreports.PhdRpt.ReportCaseList_#rptId# rcl on 
            rcl.CaseCaseId = cs.CaseCaseId
          inner join #dbName#.cases.scenario s on 
            cs.CorpScenarioId = s.corpScenarioId and 
            cs.CaseCaseId = rcl.casecaseid and 
            s.Deleted = 0
          where cs.CorpScenarioId = @inScenId and 
                cs.CaseCaseId = s.casecaseid and 
                s.Deleted = 0 and 
                sr.ExcludeVol = @inTypeExclude; ".Replace("#dbName#", connStr.DataBaseLabel).Replace("#rptId#",reportControlId.ToString());
            ado.clearParameters();
            ado.AddInputParameter<int>("inProjId", PRIVARA.Common.CurrentUserClass.Instance.ProjectId);
            ado.AddInputParameter<int>("inScenId", PRIVARA.Common.CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter<int>("inTypeExclude", (int)excludeType);
            ado.openConnection();
            ado.ExecuteReader();
            while (ado.Read())
            {
                // A comma goes before every id except the first.
                if (caseIdList.Length > 0)
                {
                    caseIdList.Append(",");
                }
                caseIdList.Append(ado.GetInt32(0).ToString());
            }
            ado.closeConnection();
            return caseIdList.ToString();
        }

        /// <summary>
        /// Multi-scenario counterpart of BuildUpdateQuery. The statement goes to
        /// multiScenarioQueryList.
        /// </summary>
        public void BuildUpdateQueryMultiScen(int reportControlId, string tName, EconOutTables outTable, bool isTotalTable, PRIVARA.Constants.ScenarioGroupOption scenGrpOption = ScenarioGroupOption.Separate)
        {
            StringBuilder from = new StringBuilder(@" from phdrpt.ReportSummaries_## rs
          inner join #tableName# #prefix# on 
            #prefix#.ReportRunCaseId = rs.CaseId
          inner join phdrpt.ReportCaseList_## rcl on 
            rcl.ReportRunCaseId = rs.CaseId ");
            string groupBy = @"group by rs.SumCaseId, #prefix#.Scenario";
            string groupBy1 = @"group by rs.SumCaseId, #prefix#.EcoDate, #prefix#.Scenario, #prefix#.FiscalYears ";
            string prefixValue = string.Empty;
            StringBuilder sb = new StringBuilder();
            prefixValue = "t_" + tableCount.ToString();
            tableCount++;
            // Same template and grouping as BuildUpdateQuery, except that @rptType comes from the
            // reportNameId field set in the constructor rather than from a parameter.
            sb.Append("declare @rptType char(60);  select @rptType = rn.ReportType  from RptMeta.ReportNames rn where rn.ReportNamesId = " + reportNameId.ToString() + "; ");
            sb.Append("insert into " + tName + "(ReportRunCaseId, ReportId, EcoDate, BaseIncr, Scenario, FiscalYears, ");
            sb.Append(BuildInsertColumns(outTable));
            sb.Append(BuildSelectColumns(outTable, tName, prefixValue, reportControlId, isTotalTable));
            if (isTotalTable)
            {
                from.Append(groupBy);
            }
            else
            {
                from.Append(groupBy1);
            }
            sb.Append(" ");
            sb.Append(from.Replace("##", reportControlId.ToString()).Replace("#tableName#", tName).Replace("#prefix#", prefixValue));
            multiScenarioQueryList.Add(sb);
        }

        /// <summary>
        /// This function creates the list of columns to be inserted into the reports.
        /// </summary>
        /// <param name="outTable"></param>
        /// <returns></returns>
        public string BuildInsertColumns(EconOutTables outTable)
        {
            StringBuilder sb = new StringBuilder();
            for (int ind = 0; ind < outTable.columns.Count; ind++)
            {
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                sb.Append(outTable.columns[ind].ColLabel);
            }
            // Closes the column list the caller opened, so the fixed columns are followed by
            // something like Prod, Water).
            sb.Append(") ");
            return sb.ToString();
        }

        /// <summary>
        /// Same list with Scenario added at the end, matching selects that put the scenario value
        /// last.
        /// </summary>
        public string BuildInsertColumns(EconOutTables outTable, int scenId)
        {
            StringBuilder sb = new StringBuilder();
            for (int ind = 0; ind < outTable.columns.Count; ind++)
            {
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                sb.Append(outTable.columns[ind].ColLabel);
            }
            sb.Append(", Scenario ");
            sb.Append(") ");
            return sb.ToString();
        }

        /// <summary>
        /// This function constructs the select clause that calculates the columns
        /// for the summaries.
        /// </summary>
        /// <param name="outTable"></param>
        /// <returns></returns>
        public string BuildSelectColumns(EconOutTables outTable, string tName, string tPrefix, int reportId, bool isTotalTable, int colAggFunc = 1)
        {

            StringBuilder sb = new StringBuilder();
            if (isTotalTable)
            {
                sb.Append(" select rs.SumCaseId, " + reportId.ToString() + ", max(" + tPrefix + ".EcoDate), 0, " + tPrefix + ".Scenario, max(" + tPrefix + ".fiscalYears) ");
            }
            else
            {
                sb.Append(" select rs.SumCaseId, " + reportId.ToString() + ", " +
                  tPrefix + ".EcoDate, 0, " + tPrefix + ".Scenario, " + tPrefix + ".fiscalYears ");
            }

            for (int ind = 0; ind < outTable.columns.Count; ind++)
            {
                // sb already holds the fixed select columns, so each data column is preceded by a
                // comma.
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                // colAggFunc 0 copies the column and 1 sums it. Example: alias t_0 and column Prod
                // give sum(t_0.Prod), or for a running-total column CASE WHEN @rptType = 'CSV'
                // then 0 else sum(t_0.Prod) end.
                switch (colAggFunc)
                {
                    case 0:  // just column name no sums
                        sb.Append(FormatColumn(tPrefix, outTable.columns[ind].ColLabel));
                        break;
                    case 1:  // sum the columns
                        if (outTable.columns[ind].RunningTotal)
                        {
                            sb.Append(FormatSumColumnCond(tPrefix, outTable.columns[ind].ColLabel));
                        }
                        else
                        {
                            sb.Append(FormatSumColumn(tPrefix, outTable.columns[ind].ColLabel));
                        }
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds the select for BuildInsertQueryMulti. When isTotalTable is false it emits
        /// row-level values with no aggregation, and each data column is passed through
        /// addMultiplierToQuery.
        /// </summary>
        public string BuildSelectColumnsMulti(EconOutTables outTable, string tName, string tPrefix, int reportId, bool isTotalTable, double multiplier, int colAggFunc = 1)
        {
            StringBuilder sb = new StringBuilder();
            sumMaxColumns = productTypeList.fillList(outTable.tableName);
            if (isTotalTable)
            {
                sb.Append(" select rcl.reportRunCaseId, " + reportId.ToString() + ", max(" + tPrefix + ".EcoDate), 0, max(" + tPrefix + ".fiscalYears), ");
            }
            else
            {
                sb.Append(" select rcl.reportRunCaseId, " + reportId.ToString() + ", " + tPrefix + ".EcoDate, " + tPrefix + ".BaseIncr, fiscalYears ");
            }

            for (int ind = 0; ind < outTable.columns.Count; ind++)
            {
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                string addString = addMultiplierToQuery(outTable, ind, multiplier, tPrefix);
                sb.Append(addString);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Formats one data column for BuildSelectColumnsMulti. The column's rule is found by
        /// BinarySearch on a probe holding only the label, so the list from productTypeList must be
        /// ordered by the comparison sumMaxByType uses. ApplyMultiplier 1 with multiplier 1.5 gives
        /// t_2.Prod * 1.5, other values give t_2.Prod, and a label not in the list gives an empty
        /// string.
        /// </summary>
        private string addMultiplierToQuery(EconOutTables outTable, int listIndex, double multiplier, string prefix)
        {
            string rtn = "";
            sumMaxByType stuStruc = new sumMaxByType();
            string columnLabel;
            columnLabel = string.Empty;
            sumMaxColumns = productTypeList.fillList(outTable.tableName);
            stuStruc.Label = outTable.columns[listIndex].ColLabel;
            int indexValue = sumMaxColumns.BinarySearch(stuStruc);
            if (indexValue >= 0)
            {
                if (sumMaxColumns[indexValue].ApplyMultiplier == 1)
                {
                    rtn = prefix + "." + outTable.columns[listIndex].ColLabel.Trim() + " * " + multiplier.ToString();
                }
                else
                {
                    rtn = prefix + "." + outTable.columns[listIndex].ColLabel.Trim();
                }
            }
            else
            {
                rtn = "";
            }
            return rtn;
        }

        /// <summary>
        /// This function formats a column in the table.
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        private string FormatColumn(string prefix, string s)
        {
            return (prefix + "." + s);
        }

        /// <summary>
        /// This functions formats a column into a sum quasi array function
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        private string FormatSumColumn(string prefix, string s)
        {
            return ("sum(" + prefix + "." + s + ")");
        }

        private string FormatSumColumnCond(string prefix, string s)
        {
            return ("CASE WHEN @rptType = 'CSV' then 0 else sum(" + prefix + "." + s + ") end");
        }
        /// <summary>
        /// This function runs the series of queries for populating the summaries.
        /// </summary>
        /// <param name="runAsync"></param>
        private void runQuery(bool runAsync)
        {
            if (runAsync == false)
            {
                ado.ExecuteNonQuery();
                return;
            }
            // The async path waits on the handle before calling EndQueryAsync, so both paths
            // return only after the statement has finished.
            IAsyncResult asres = ado.BeginNonQueryAsync();
            asres.AsyncWaitHandle.WaitOne();
            ado.EndQueryAsync(asres);
        }

        private bool DoesTableExist()
        {
            return (false);
        }
    }
}
