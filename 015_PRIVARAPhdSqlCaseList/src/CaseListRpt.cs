/*
 * Prepares a report's data in the database from a case list, then either exports it to CSV files
 * or starts a report executable. A thread entry point receives the instance as its object argument
 * and calls WriteReportSummaries, which builds indexes, writes summary queries and runs a series
 * of stored procedures that prune summary and case rows. When the case list needs a resort, the
 * entry point rebuilds a report id table and writes fresh sort numbers. Then, depending on the
 * report type, it writes CSV output or launches the executable with a command line built by a
 * stored procedure. Every database step shares one data-access object. Only the full constructor
 * sets caseList and brt, which all of this work relies on.
 */
#region using directives

using System;
using System.IO;
using System.Data;
using System.Text;
using System.Windows;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;

using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables.Rpt;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables.ReportOutTables;

#endregion

namespace PRIVARA.PhdSql.CaseList {

    /// <summary>
    /// Public fields carry the run settings from the full constructor. summariesActive is cleared
    /// whenever updateSummaries deletes all summary rows.
    /// </summary>
    public class CaseListRpt  {
        /// <summary>
        /// Filled by ThreadEntry from the report names record that reportNamesId points to.
        /// </summary>
        public string ReportType { get; set; }
        #region public variables

        /// <summary>
        /// When true, runQuery starts each stored procedure asynchronously and blocks until it
        /// finishes. The value is also passed to WriteSummayQueries.
        /// </summary>
        public bool runAsync = false;
        /// <summary>
        /// Every database method here clears and then resets the parameters and command text on
        /// this one object, so the methods depend on running one after another.
        /// </summary>
        private IPhdAdo ado;
        /// <summary>
        /// Builds summary queries and indexes for this report. The full constructor creates it and
        /// fills it from the case list's own builder.
        /// </summary>
        private BuildReportTables brt;
        /// <summary>
        /// Starts true. It is set to false when every summary row is deleted, either because of the
        /// single-case threshold or because of GrandTotalOnly.
        /// </summary>
        private bool summariesActive = true;
        public int reportNamesId = 0;
        public int reportId = 0;
        /// <summary>
        /// Chooses which stored procedure, if any, deletes rows near the end of updateSummaries.
        /// </summary>
        public ReportCaseSums reportCaseSums = ReportCaseSums.CasesAndSummaries;
        /// <summary>
        /// Decides the CSV export path and whether the report data is deleted after export.
        /// ReadXmlCmdLine also passes its name to the report.
        /// </summary>
        public ReportDetinations reportDestination = ReportDetinations.Preview;
        public int currentScenarioId = 0;
        public int CaseId = 0;
        public bool CurrentCase = false;
        public bool CurrentCaseStarted = false;
        public CaseListCl caseList = null;
        /// <summary>
        /// Passed to FillReportIdTable whenever the report id table is rebuilt after a resort.
        /// </summary>
        private int BreakPointValue = 0;        
        private string rptTheme = "";
        /// <summary>
        /// Holds copies of the selected rows only while ThreadEntry performs a resort. It is
        /// cleared and reset to null afterwards.
        /// </summary>
        public DataTable printTable = null;
        /// <summary>
        /// Read by ThreadEntryA without a null check, so it has to be assigned before that entry
        /// point runs.
        /// </summary>
        internal multScenData scenarioCaseData = null;
        /// <summary>
        /// Database label of the default connection, passed to CaseListClCsvOut when a CSV work
        /// table is created.
        /// </summary>
        string databaseName;
        #endregion

        #region constructors

        /// <summary>
        /// Creates the data-access object and reads the default database label. caseList and brt
        /// remain null here.
        /// </summary>
        public CaseListRpt() {
            ado = phdSqlDalCl.CreatePhdSqlDal(true);
            databaseName = phdSqlDalCl.GetDefaultConnStr().DataBaseLabel;
           
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so ado and databaseName exist before
        /// anything else. brt has to be created before its exclusion values and query list can be
        /// taken from cl.brt.
        /// </summary>
        public CaseListRpt(CaseListCl cl, ReportCaseSums rcs, ReportDetinations rd, int reportId, int reportNamesId, int scenarioId, int caseId, bool summsActive, string theme, bool currentCase, int brkPointValue, bool selectedRpt) : this() {
            caseList = cl;
            this.reportId = reportId;
            this.reportNamesId = reportNamesId;
            this.CaseId = caseId;
            summariesActive = summsActive;
            this.rptTheme = theme;
            this.CurrentCase = currentCase;
            currentScenarioId = scenarioId;
            // A new builder keyed to this report's ids, so the summary queries and indexes it
            // writes target reportId.
            brt = new BuildReportTables(this.reportId, this.reportNamesId);
        
            // Takes the case list builder's two exclusion values, so both builders use the same
            // exclusion settings.
            brt.grossVolumeExcludes = cl.brt.grossVolumeExcludes;
            brt.netGrossVolumeExcludes = cl.brt.netGrossVolumeExcludes;
            // Runs only after caseList and brt are both assigned, because it reads from both.
            CopyQueryList();
            BreakPointValue = brkPointValue;
            this.reportCaseSums = rcs;
            this.reportDestination = rd;
           
        }

        /// <summary>
        /// Appends a new StringBuilder holding the same text for each query in the case list
        /// builder's list. Later edits on either side therefore do not affect the other. Entries
        /// already in brt's list are kept. For example, three queries in the case list make brt's
        /// list grow by three.
        /// </summary>
        private void CopyQueryList() {

            StringBuilder nSb;
            List<StringBuilder> clSb = caseList.brt.buildSummaryQuery.queryList;
            List<StringBuilder> brtSb = brt.buildSummaryQuery.queryList;

            for (int i = 0; i < clSb.Count; i++) {
                nSb = new StringBuilder();
                nSb.Append(clSb[i].ToString());
                brtSb.Add(nSb);
            }
        }
        #endregion


        #region thread entries
        /// <summary>
        /// Scenario variant of ThreadEntry. It writes summaries, resorts the scenario's case list
        /// if needed while keeping the saved selection in display order, writes new sort numbers,
        /// and finally applies the bottom-totals sort adjustment.
        /// </summary>
        public void ThreadEntryA(object clRpt) {
            CorpScenarioClass corp = CorpScenarioClass.CorpScenarioClassInstance;
            CaseListRpt l = (CaseListRpt)clRpt;

            // Summary writing and pruning finish before any resort or sort-number work starts.
            l.WriteReportSummaries(true, this.reportNamesId, this.reportId, rptTheme);

            // A resort happens only when the case list asks for one and the scenario data provides
            // a resort delegate.
            if (caseList.IsResortRequired && l.scenarioCaseData.resortCaseList != null) {
                // Reloads the case list for the scenario, so CaseIdList and the case table reflect
                // that scenario's rows before the selection is mapped onto them.
                l.caseList.ForceRefresh(l.scenarioCaseData.ScenarioId);
                l.caseList.ReadPage();

                if (l.scenarioCaseData.selectedCases != null && l.scenarioCaseData.selectedCases.Count > 0) {
                    List<CaseIdIndexCl> selCases = new List<CaseIdIndexCl>();
                    // One probe object is reused and only its caseId changes. BinarySearch uses
                    // the default comparer of CaseIdIndexCl, so CaseIdList must be sorted in that
                    // same order for the lookups to work.
                    CaseIdIndexCl temp = new CaseIdIndexCl(0, 0);
                    for (int i = 0; i < l.scenarioCaseData.selectedCases.Count; i++) {
                        temp.caseId = l.scenarioCaseData.selectedCases[i];
                        int index = l.caseList.CaseIdList.BinarySearch(temp);
                        // Selected ids that are not found in the refreshed list are dropped. For
                        // example, if ids 10, 20 and 30 were selected and 20 is gone, selCases
                        // holds two entries.
                        if (index >= 0) {
                            selCases.Add(l.caseList.CaseIdList[index]);
                        }

                    }
                    // Sorting by row index puts the selection back into case list order. For
                    // example, id 30 at index 1 and id 10 at index 4 become 30, 10, and
                    // selectedCases is rewritten in that order.
                    selCases.Sort(new sortCaseIdIndexClByIndex());
                    l.scenarioCaseData.selectedCases.Clear();
                    for (int i = 0; i < selCases.Count; i++) l.scenarioCaseData.selectedCases.Add(selCases[i].caseId);                    

                    // Copies the rows at those indexes into the print table that FillReportIdTable
                    // uses below.
                    l.scenarioCaseData.printTable = BuildPrintTable(selCases);
                }
                // The label is set before FillReportIdTable runs. printTable stays null when
                // nothing was selected.
                DataTable rptDt = l.caseList.CreateReportIdTable();
                l.caseList.currentScenarioLabel = corp.getSingleLabel(l.scenarioCaseData.ScenarioId);
                l.caseList.FillReportIdTable(ref rptDt, reportId, BreakPointValue, l.scenarioCaseData.printTable);

                // A separate data-access object registered under a name is used for the
                // sort-number write. It is destroyed by the same name right after.
                IPhdAdo newAdo = phdSqlDalCl.CreatePhdSqlDal("rebuildCaseList", phdSqlDalCl.GetDefaultConnStr());
                resetSortIds(newAdo, rptDt);

                phdSqlDalCl.DestroyPhdSqlDal("rebuildCaseList");
                if (l.scenarioCaseData.printTable != null) {
                    l.scenarioCaseData.printTable.Rows.Clear();
                    l.scenarioCaseData.printTable = null;
                }
                rptDt.Rows.Clear(); rptDt = null;
            }

            // The first sort field with Totals on, Place off and GroupField on triggers one
            // bottom-totals adjustment, and the method returns at that point.
            for (int i = 0; i < l.caseList.sortOrder.sortFields.Count; i++) {
                if (l.caseList.sortOrder.sortFields[i].Totals && !l.caseList.sortOrder.sortFields[i].Place && l.caseList.sortOrder.sortFields[i].GroupField) {
                    UpdateSortIdsBottom();
                    return;
                }
            }
        }

        /// <summary>
        /// Copies the case list rows at each entry's index into a table with the same schema.
        /// Values are copied by column position. An empty list gives an empty table with the same
        /// columns, and an index past the row count throws.
        /// </summary>
        internal DataTable BuildPrintTable(List<CaseIdIndexCl> selectedCases) {
            DataTable dt = new DataTable();
            // Clone copies the columns and constraints of the case list table but none of its
            // rows.
            dt = caseList.caseListTable.CaseListTable.Clone();
            DataRow nrow;
            for (int j = 0; j < selectedCases.Count; j++) {
                nrow = dt.NewRow();
                for (int i = 0; i < caseList.caseListTable.CaseListTable.Columns.Count; i++) {
                    nrow[i] = caseList.caseListTable.CaseListTable.Rows[selectedCases[j].index][i];
                }
                dt.Rows.Add(nrow);
            }
            return dt;
        }

        /// <summary>
        /// Entry Point for Thread call from CaseListCl to do all of the work on a
        /// separate thread.
        /// </summary>
        /// <param name="clRpt"></param>
        public void ThreadEntry(object clRpt) {

            // The argument is cast to the instance whose settings drive this run. Some fields are
            // read through l and others through this.
            CaseListRpt l = (CaseListRpt)clRpt;
            ReportNamesClass rptNames = ReportNamesClass.ReportNamesClassInstance;

  
   
            ReportNamesStruc struc = rptNames.getById(l.reportNamesId);
            ReportType = struc.ReportType;

            // Runs for the current case skip summary writing, resorting and the bottom-totals
            // step, and go straight to the report type dispatch.
            if (!l.CurrentCase) {
                l.WriteReportSummaries(false, reportNamesId, reportId, rptTheme);

                // The case list's own resort delegate reorders its rows before the report id table
                // is rebuilt from them.
                if (caseList.IsResortRequired && caseList.resortCaseList != null) {
                    caseList.resortCaseList();
                    if (l.caseList.selectedCases != null && l.caseList.selectedCases.Count > 0) {
                        printTable = l.caseList.BuildPrintTable(0);
                    }

                    DataTable rptDt = l.caseList.CreateReportIdTable();
                    l.caseList.FillReportIdTable(ref rptDt, reportId, BreakPointValue, printTable);
                    // Same named, temporary data-access object as in ThreadEntryA, destroyed right
                    // after the sort numbers are written.
                    IPhdAdo newAdo = phdSqlDalCl.CreatePhdSqlDal("rebuildCaseList", phdSqlDalCl.GetDefaultConnStr());
                    resetSortIds(newAdo, rptDt);

                    phdSqlDalCl.DestroyPhdSqlDal("rebuildCaseList");
                    if (printTable != null)
                        printTable.Rows.Clear(); printTable = null;
                    rptDt.Rows.Clear(); rptDt = null;

                    // The selection is cleared once the resorted sort numbers are written.
                    if (l.caseList.selectedCases != null)
                        l.caseList.selectedCases.Clear();
                }
            }

            // Same bottom-totals check as in ThreadEntryA, but break is used so the report launch
            // below still runs.
            if (!l.CurrentCase) {
                for (int i = 0; i < l.caseList.sortOrder.sortFields.Count; i++) {
                    if (l.caseList.sortOrder.sortFields[i].Totals && !l.caseList.sortOrder.sortFields[i].Place && l.caseList.sortOrder.sortFields[i].GroupField) {
                        UpdateSortIdsBottom();
                        break;
                    }
                }
            }


            struc = rptNames.getById(l.reportNamesId);
            // Dispatch is on the trimmed type label. CSV and Excel return after export, the third
            // type hands off to RosettaReportCl, and the fourth type and any other label fall
            // through to the executable launch.
            switch (struc.ReportType.Trim()) {
                case "CSV":
                case "Excel":
                    // For the first two labels, only Preview and Data_Only produce output; any
                    // other destination returns with nothing written. Export also requires
                    // EcoOutput on the report and WithCaseList on the case list.
                    if (l.reportDestination != ReportDetinations.Preview && l.reportDestination != ReportDetinations.Data_Only) return;
                    if (struc.EcoOutput & caseList.WithCaseList) {
                        if (l.reportDestination == ReportDetinations.Preview) {
                            makeCsvTables(struc, l.reportDestination);
                        } else {
                            makeCsvTables(struc, l.reportDestination);
                        }
                    }
                    return;
                case "PetroVisual":
                    RosettaReportCl ros = new RosettaReportCl(this.reportId);
                    ros.StartRosetta(true);
                    return;
                case "Dev Express":
                    // For this label, Data_Only returns before any executable is started.
                    if (l.reportDestination == ReportDetinations.Data_Only) return;
                    break;

            } //end switch

            // Loads the list of reports on disk the first time it is needed.
            if (ReportsOnDisk.rptCodes.Count <= 0) ReportsOnDisk.FillList();
            // The path is relative to the current working directory, with the report name trimmed
            // and ".exe" appended.
            string path = Directory.GetCurrentDirectory() + "\\reports\\" + struc.ReportName.Trim() + ".exe";
            // Reuses the executable when the copy on disk matches the stored hash. Otherwise it
            // writes the file from the report names store and records it. If the write fails, the
            // report's data is deleted and nothing is started.
            if (ReportsOnDisk.currentFileOnDisk(path, struc.hashCode)) {
                l.StartReport(path);
            } else {
                
                if (rptNames.WriteFileToDisk(struc, path)) {
                    ReportsOnDisk.addFile(struc.hashCode, struc.ReportName.Trim() + ".exe");
                    l.StartReport(path);
                } else {
                    deleteRptData(this.reportId);
                }
            }
            // Marks a current-case run as started once the launch step has run.
            if (l.CurrentCase) l.CurrentCaseStarted = true;

        }

        /// <summary>
        /// Converts the case table into case id and sort id pairs and writes them to the database
        /// in one stored procedure call.
        /// </summary>
        private void resetSortIds(IPhdAdo ado, DataTable casesDt) {
            
            DataTable dt = makeSortIdTable();
            fillSortIdTable(ref dt, casesDt);
            writeSortIds(ado, dt);
        }
        /// <summary>
        /// The table is passed as a parameter of type RptData.CaseIdSortIdType, so its two columns
        /// must stay in the order case id, then sort id.
        /// </summary>
        private  void writeSortIds(IPhdAdo ado, DataTable idDt) {
            
            ado.clearParameters();
            ado.AddInputParameter<int>("inRptId", reportId);
            ado.AddTableParameterByType("inTable", "RptData.CaseIdSortIdType", idDt);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "rptData.resetSortNumbers";
            ado.openConnection();
            ado.ExecuteNonQuery();
            ado.closeConnection();
        }
        /// <summary>
        /// Copies CaseId and SortId only for rows whose CaseId is below 5000000. For example, rows
        /// (12,1), (5000003,2) and (40,3) give (12,1) and (40,3). Field&lt;int&gt; throws if either
        /// value is DBNull.
        /// </summary>
        private void fillSortIdTable(ref DataTable idDt, DataTable casesDt) {

            DataRow row;
            int ccidCol = casesDt.Columns.IndexOf("CaseId");
            int sortCol = casesDt.Columns.IndexOf("SortId");
            for (int i = 0; i < casesDt.Rows.Count; i++) {
                if (casesDt.Rows[i].Field<int>(ccidCol) < 5000000) {
                    row = idDt.NewRow();
                    row[0] = casesDt.Rows[i].Field<int>(ccidCol);
                    row[1] = casesDt.Rows[i].Field<int>(sortCol);
                    idDt.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// fillSortIdTable writes by position 0 and 1, so the column order here matters.
        /// </summary>
        private  DataTable makeSortIdTable() {
            DataTable dt = new DataTable();
            DataColumn dc = new DataColumn("caseId", Type.GetType("System.Int32"));
            dt.Columns.Add(dc);
            dc = new DataColumn("sortId", Type.GetType("System.Int32"));
            dt.Columns.Add(dc);
            return dt;
        }

        /// <summary>
        /// Builds a uniquely named work table, bulk inserts the case list rows into it, sets their
        /// sort ids from the report case list, exports the output tables to CSV, and lets
        /// ProcessCVSOutput drop the work table.
        /// </summary>
        public void makeCsvTables(ReportNamesStruc rptStruc, ReportDetinations reportDestination) {
            string cId;
            Guid g = Guid.NewGuid();
            // Removing the dashes from a GUID leaves 32 hex digits, giving a table name such as
            // caseListCsv followed by those digits, so concurrent runs use different tables.
            cId = g.ToString().Replace("-", "");
            CaseListClCsvOut csvOut = new CaseListClCsvOut("caseListCsv" + cId, "dbo", caseList.CaseListTable, databaseName);
            csvOut.CsvOutSetup(false);

            ado.bulkInsert((csvOut.SchemaName + "." + csvOut.TableName), csvOut.CasesTable);
            updateCsvSortId("caseListCsv" + cId, reportId);
            ProcessCVSOutput(rptStruc, reportDestination, csvOut);
        }

        /// <summary>
        /// Fills the template by replacing the table name and report id placeholders. The first
        /// statement inserts report case list rows with CaseCaseId of 5000000 or more, along with
        /// their sort ids. The second copies SortId onto the matching work table rows for lower
        /// ids.
        /// </summary>
        private void updateCsvSortId(string tName, int reportId) {

            bool hit = false;
            string ss = @"insert into dbo.#tName#([Case Id], [Case Name], Scenario,SortId)
         select rcl.CaseCaseId, rcl.Label, rcl.Scenario, rcl.SortId
         from phdreports.phdRpt.ReportCaseList_#rptId# rcl
         where rcl.CaseCaseId >= 5000000;         
         
         update dbo.#tName#
           set SortId = rcl.SortId
         from dbo.#tName# clc
         inner join phdreports.PhdRpt.ReportCaseList_#rptId# rcl on 
           rcl.CaseCaseId = clc.[Case Id]
         where rcl.CaseCaseId < 5000000;".Replace("#tName#", tName).Replace("#rptId#", reportId.ToString());
            ado.clearParameters();
            ado.CmdType = CommandType.Text;
            ado.CmdText = ss;

            // The connection is opened only if it was not already open, and closed only if this
            // method opened it, so a caller's open connection stays open.
            try {                
                if (ado.State != ConnectionState.Open) {
                    ado.openConnection();
                    hit = true;
                }
                ado.ExecuteNonQuery();
            } catch (Exception ex) {
                throw new Exception("Updating the case summaries failed. Error -> " + ex.Message);
            } finally {
                if (hit && ado.State != ConnectionState.Closed) ado.closeConnection();
            }
        }

        /// <summary>
        /// Multi-scenario export. Each scenario with an id above 0 refreshes the case list and
        /// appends its rows, labelled with the scenario, to one shared work table. Ids of 0 or
        /// below are skipped. The list must hold at least one entry, because the last entry's
        /// ReportId is read.
        /// </summary>
        public void makeCsvTables(ReportNamesStruc rptStruc, ReportDetinations reportDestination, List<ScenarioRpt> scenarios, int saveScenarioId) {
            
            string cId;
            string scenLabel;
            Guid g = Guid.NewGuid();            
            CorpScenarioClass corp = CorpScenarioClass.CorpScenarioClassInstance;
            
            cId = g.ToString().Replace("-", "");
            CaseListClCsvOut csvOut = new CaseListClCsvOut("caseListCsv" + cId, "dbo", caseList.CaseListTable, databaseName);

            // Events are switched off while the case list is refreshed scenario by scenario, then
            // switched back on after the user's scenario id is restored.
            CurrentUserClass.Instance.EventsOff = true;
            csvOut.CsvOutSetup(true);

            //do the scenario case lists
            for (int i = 0; i < scenarios.Count; i++) {
                currentScenarioId = scenarios[i].ScenarioId;

                if (currentScenarioId > 0) {
                    scenLabel = corp.getSingleLabel(scenarios[i].ScenarioId);

                    caseList.ForceRefresh(currentScenarioId);
                    caseList.ReadPage();

                    // Clears the previous scenario's rows before refilling, so each bulk insert
                    // adds only the current scenario's rows.
                    csvOut.CasesTable.Clear();
                    csvOut.caseListTable = caseList.CaseListTable;
                    csvOut.fillDataTable(scenName: scenLabel);

                    ado.bulkInsert((csvOut.SchemaName + "." + csvOut.TableName), csvOut.CasesTable);
                }
            }
          
            // Sort ids are taken from the report case list of the last scenario's ReportId.
            updateCsvSortId(csvOut.TableName, scenarios[scenarios.Count - 1].ReportId);
            
            CurrentUserClass.Instance.ScenarioId = saveScenarioId;
            CurrentUserClass.Instance.EventsOff = false;
                      
            ProcessCVSOutput(rptStruc, reportDestination, csvOut);
            
        }

        /// <summary>
        /// Builds a select list that starts with [Case Name], then each column from index 8 up to
        /// but not including BlindId. Names containing Case Name are skipped, and each column is
        /// bracketed and prefixed with csv. The list ends with ", ". For example, columns A and B
        /// at 8 and 9 with BlindId at 10 give "[Case Name], csv.[A], csv.[B], ". If BlindId is
        /// missing, IndexOf returns -1 and no columns are added.
        /// </summary>
        private void makeCsvSelect(StringBuilder sb) {
            DataTable dt = caseList.caseListTable.CaseListTable;
            int listStart = 8;  //starting with ScenName
            int notStop = dt.Columns.IndexOf("BlindId");
            sb.Append("[Case Name]");
            for (int i = listStart; i < notStop; i++) {
                if (!(dt.Columns[i].ColumnName.Contains("Case Name"))) {
                    if (sb.Length > 0) sb.Append(", ");
                    sb.Append("csv." + "[" + dt.Columns[i].ColumnName + "]");
                }
            }
            sb.Append(", ");
        }

        /// <summary>
        /// The #rptTableCol# placeholder is left in the text for later replacement.
        /// </summary>
        private void makeCsvJoin(StringBuilder sb, string tName, string schemaName) {
            sb.Append("inner join " + schemaName + "." + tName + " csv on csv.[Case Id] = #rptTableCol# ");
        }

        /// <summary>
        /// Builds a table with an int [Case Id] and a string [Case Name], followed by the same
        /// column range and filter used by makeCsvSelect, keeping each column's data type. The
        /// brackets become part of the column names.
        /// </summary>
        private DataTable createDataTable() {
            DataTable retDt = new DataTable();
            DataColumn dc;
            DataTable dt = caseList.caseListTable.CaseListTable;
            int listStart = 8;  //starting with ScenName
            int notStop = dt.Columns.IndexOf("BlindId");
            dc = new DataColumn("[Case Id]", Type.GetType("System.Int32"));
            retDt.Columns.Add(dc);
            dc = new DataColumn("[Case Name]", Type.GetType("System.String"));
            retDt.Columns.Add(dc);
            for (int i = listStart; i < notStop; i++) {
                if (!(dt.Columns[i].ColumnName.Contains("Case Name"))) {
                    dc = new DataColumn(dt.Columns[i].ColumnName, dt.Columns[i].DataType);
                    retDt.Columns.Add(dc);
                }
            }
            return retDt;
        }

        /// <summary>
        /// Copies row by row. Column 0 comes from the case list's column 0 and column 1 from Case
        /// Name. The remaining columns are copied by position from index 8 with no name filter, so
        /// they line up with createDataTable's columns only when no column in that range contains
        /// Case Name.
        /// </summary>
        private void fillDataTable(DataTable dt) {
            DataRow newRow;
            DataTable capListDt = caseList.caseListTable.CaseListTable;
            int listStart = 8;  //starting with ScenName
            int notStop = capListDt.Columns.IndexOf("BlindId");
            int caseNameCol = capListDt.Columns.IndexOf("Case Name");
            int cur;
            int dtColCount = dt.Columns.Count;
            for (int i = 0; i < capListDt.Rows.Count; i++) {
                cur = 2;
                newRow = dt.NewRow();
                newRow.SetField<int>(0, capListDt.Rows[i].Field<int>(0));
                newRow.SetField<string>(1, capListDt.Rows[i].Field<string>(caseNameCol));
                for (int j = listStart; j < notStop; j++) {
                    newRow[cur] = capListDt.Rows[i].Field<object>(j); cur++;
                    // Stops once every target column is filled. For example, a five-column target
                    // takes at most three values from the range.
                    if (cur >= dtColCount) break;
                }
                dt.Rows.Add(newRow);
            }
        }
        /// <summary>
        /// Defines the work table columns: an int [Case Id], a 60-character nchar [Case Name], and
        /// each column in the filtered range as 60-character nchar. [Case Id] is then set as the
        /// primary key.
        /// </summary>
        private void createCsvTempTable(WorkTableCl wt) {
            DataTable dt = caseList.caseListTable.CaseListTable;
            int listStart = 8;  //starting with ScenName
            int notStop = dt.Columns.IndexOf("BlindId");
            wt.AddColumn("[Case Id]", "int", false);
            wt.AddColumn("[Case Name]", "nchar", 60, false);
            for (int i = listStart; i < notStop; i++) {
                if (!(dt.Columns[i].ColumnName.Contains("Case Name"))) {
                    wt.AddColumn(dt.Columns[i].ColumnName, "nchar", 60, false);
                }
            }
            wt.AddPkColumn("[Case Id]", "");

        }

        private void createCvsCaseListTemp(StringBuilder sb) {
            WorkTableCl workTable = new WorkTableCl("#caseListCvs");
        }

        /// <summary>
        /// Deletes the report's control data through a stored procedure. Failures are rethrown with
        /// the original exception as the inner exception, and the connection is closed if it is not
        /// already closed.
        /// </summary>
        private void deleteCVSReportData() {
            ado.clearParameters();
            ado.AddInputParameter<int>("inRptIds", reportId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "phdReports.PhdRpt.DeleteReportControlByIds";
            try {
                ado.openConnection();
                ado.ExecuteNonQuery();
            } catch (Exception ex) {
                throw new Exception("Unable to delete the report data." , ex);
            } finally {
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }
        }

        /// <summary>
        /// Exports each output table of the report to a CSV file, joined to the work table. With
        /// NumberYears 0 the source is the Tot_ variant. For example, label Prod and report 42 read
        /// PhdRpt.ProdTot_42 into a file named Prod_42. The first failed export deletes the report
        /// data, drops the work table, and throws the exporter's message.
        /// </summary>
        private void ProcessCVSOutput(ReportNamesStruc rptStruc, ReportDetinations dest, CaseListClCsvOut csvOut) {
            bool hit;
            List<string> nmList;
            string outPath;
            CSVTableExport cv = new CSVTableExport(phdSqlDalCl.GetDefaultConnStr().SrvLabel, "phdReports", csvOut.csvJoin, csvOut.csvSelectCols);
            // The output folder is relative to the current working directory.
            outPath = Directory.GetCurrentDirectory() + @"\reports\CSV";
            nmList = readOutTableName(rptStruc.ReportNamesId);
            
            for (int i = 0; i < nmList.Count; i++) {
                if (dest == ReportDetinations.Preview) {
                    if (rptStruc.NumberYears == 0) {
                        hit = cv.CVSExport("PhdRpt", nmList[i] + "Tot_" + reportId.ToString(), outPath, nmList[i] + "_" + reportId.ToString(), reportId);
                    }
                    else {
                        hit = cv.CVSExport("PhdRpt", nmList[i] + "_" + reportId.ToString(), outPath, nmList[i] + "_" + reportId.ToString(), reportId);
                    }
                } else {
                    if (rptStruc.NumberYears == 0) {
                        hit = cv.CVSExport("PhdRpt", nmList[i] + "Tot_" + reportId.ToString(), outPath, nmList[i] + "_" + reportId.ToString().ToString(), reportId);
                    }
                    else {
                        hit = cv.CVSExport("PhdRpt", nmList[i] + "_" + reportId.ToString(), outPath, nmList[i] + "_" + reportId.ToString(), reportId);
                    }
                }
                if (!hit) {
                    deleteCVSReportData();
                    csvOut.DropTable();
                    throw new Exception(cv.ErrorMessage);
                }
                
            }
            // Only Preview deletes the report data after a successful export, so Data_Only keeps
            // it. The work table is dropped in both cases.
            if (dest == ReportDetinations.Preview) deleteCVSReportData();
            csvOut.DropTable();
        }

        /// <summary>
        /// Variant that exports without a work table join. Destinations other than Preview pass
        /// false to CVSExport. The report data is deleted only when an export fails.
        /// </summary>
        private void ProcessCVSOutput(ReportNamesStruc rptStruc, ReportDetinations dest) {
            bool hit;
            List<string> nmList;
            string outPath;
            CSVTableExport cv = new CSVTableExport(phdSqlDalCl.GetDefaultConnStr().SrvLabel, "phdReports");
            outPath = Directory.GetCurrentDirectory() + @"\reports\CSV";
            nmList = readOutTableName(rptStruc.ReportNamesId);

            for (int i = 0; i < nmList.Count; i++) {
                if (dest == ReportDetinations.Preview) {
                    hit = cv.CVSExport("PhdRpt", nmList[i] + "_" + reportId.ToString(), outPath, nmList[i] + "_" + reportId.ToString(),reportId);
                }
                else {
                    hit = cv.CVSExport("PhdRpt", nmList[i] + "_" + reportId.ToString(), outPath, nmList[i] + "_" + reportId.ToString(), false, reportId);
                }
                if (!hit) {
                    deleteCVSReportData();
                    throw new Exception(cv.ErrorMessage);
                }

            }
        }

        /// <summary>
        /// Joins the report names to their output tables through the mapping table and returns the
        /// trimmed labels. When a report has no output tables, the list is empty and the export
        /// loops do nothing.
        /// </summary>
        private List<string> readOutTableName(int reportNamesId) {
            List<string> retStr = new List<string>();
            ado.clearParameters();
            ado.AddInputParameter<int>("inRptNameId", reportNamesId);
            ado.CmdType = CommandType.Text;
            ado.CmdText = @"select ot.Label
          from phdReports.rptmeta.ReportNames rn
          inner join phdReports.RptMeta.MM_RptNameToRptTable mm on 
            mm.ReportNamesId = rn.ReportNamesId
          inner join phdReports.RptMeta.OutputTables ot on 
            ot.OutputTablesId = mm.OutputTabelsId
          where rn.ReportNamesId = @inRptNameId; ";
            ado.openConnection();
            ado.ExecuteReader();

            while (ado.Read()) {
                retStr.Add(ado.GetString(0).Trim());
            }
            ado.closeConnection();
            return retStr;
        }
        /// <summary>
        /// Removes the report's control data. ThreadEntry calls this when the report executable
        /// cannot be written to disk.
        /// </summary>
        public void deleteRptData(int rptId) {
            ado.clearParameters();
            ado.AddInputParameter<int>("inReportControlId", rptId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "PhdReports.PhdRpt.DeleteReportContorl";
            ado.openConnection();
            ado.ExecuteNonQuery();
            ado.closeConnection();
        }
        /// <summary>
        /// Runs the bottom sort-id adjustment for reportId. Unlike the removal helpers, it always
        /// opens a connection and closes it in finally.
        /// </summary>
        private void UpdateSortIdsBottom() {

            
            ado.clearParameters();
            ado.AddInputParameter<int>("inReportId", reportId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "phdReports.rptMeta.AdjustSortIdsBottom";            
            try {
                ado.openConnection();
                ado.ExecuteNonQuery();
            } catch (Exception ex) {
                throw new Exception("Failed to update sort id values.", ex);
            } finally {
                ado.closeConnection();
            }
        }



        /// <summary>
        /// Updates the report summaries for the current report.
        /// </summary>
        /// <param name="selectedRpt"></param>
        public  void WriteReportSummaries(bool selectedRpt, int reportNamesId = 0, int reportId = 0, string theme = "PRIVARADefault") {
            updateSummaries(selectedRpt);
        }



        /// <summary>
        /// This function will query the report summary tabel, if any of the
        /// grouping fields have any subtotal fields the query will perform 
        /// another query to select the summaries for the subtotals. If the
        /// sort order grouping field has the totals checked on then the query
        /// will perform another query to update the summaries.
        /// </summary>
        /// <param name="selectedRpt"></param>
        private void updateSummaries(bool selectedRpt) {
            bool subTotals = false, totals = false;

            // Indexes are built before any summary query is written or any pruning procedure runs.
            brt.BuildIndexes(reportId);

            //see if any of the sort order fields have any sub total fields and
            //totals activated
            for (int i = 0; i < caseList.sortOrder.sortFields.Count; i++) {
                if (caseList.sortOrder.sortFields[i].SubTotalFields.Count > 0) subTotals = true;
                if (caseList.sortOrder.sortFields[i].Totals) totals = true;
            }



            // A single case with a total threshold above 0 deletes every summary and returns
            // early, which also skips pruning, the selected-report step and case exclusions.
            if (caseList.singleCase && caseList.sortOrder.TotalThreshold > 0) {
                summariesActive = false;
                DeleteAllSummaries(reportId, "PhdReports.rptData.RemoveSummariesFromCaseList");
                return;
            }

            
            // Summary queries are written only when some totals or subtotals exist. Redundant
            // summaries are removed only when the threshold is exactly 1 and the report shows more
            // than cases.
            if (totals || subTotals) {
                brt.WriteSummayQueries(reportId, this.runAsync);
                removeUnwantedSummaries(reportId);
                if (caseList.sortOrder.TotalThreshold == 1 && this.reportCaseSums != ReportCaseSums.CasesOnly)

                    removeRedundantSummaries(reportId);
                
          
            } else if(!totals) {
                removeUnwantedSummaries(reportId);
            }

            // Summaries with no cases are removed on every path that reaches this point.
            removeSummariesNoCases(reportId);


            if (caseList.selectedReport) {

                removeCaseListSelectedRpt();
            }

            // GrandTotalOnly removes the summaries and clears summariesActive. CasesOnly and
            // SummariesOnly each call their own removal procedure. CasesAndSummaries keeps every
            // row.
            switch (reportCaseSums) {
                case ReportCaseSums.GrandTotalOnly:

                    summariesActive = false;
                    DeleteAllSummaries(reportId, "PhdReports.rptData.RemoveSummariesFromCaseList");
                    break;
                case ReportCaseSums.CasesOnly:
                    DeleteAllSummaries(reportId, "PhdReports.rptData.RemoveCasesAndSumsFromCaseList");
                    break;
                case ReportCaseSums.SummariesOnly:
                    DeleteAllSummaries(reportId, "PhdReports.rptData.RemoveCasesFromCaseList");                    
                    break;
                case ReportCaseSums.CasesAndSummaries:
                    break;
            }

            // Excluded cases are removed last, after every case and summary choice has been
            // applied.
            removeExcludedCases(reportId);

      }


        /// <summary>
        /// Deletes any rows in the ReportCaseList that were not included in the selected report
        /// </summary>
        private  void removeCaseListSelectedRpt() {

            // Nothing is deleted unless there are at least two sort fields and the second is a
            // group field.
            if (caseList.sortOrder.sortFields.Count == 1) return;


            if (!caseList.sortOrder.sortFields[1].GroupField) return;

            ado.clearParameters();

            ado.CmdType = CommandType.Text;
            // Collects the distinct summary CaseIds into a table variable. It then deletes case
            // list rows that neither match a summary's SumCaseId nor appear in that table, so only
            // rows referenced by some summary remain.
            ado.CmdText = @"declare @worktable table(caseId int not null primary key);
        insert into @worktable (caseId)
        select rs.CaseId
        from phdReports.phdrpt.ReportSummaries_#rptId# rs
        group by rs.caseId
        order by rs.CaseId;
        
        delete from phdReports.PhdRpt.ReportCaseList_#rptId#
        from phdReports.PhdRpt.ReportCaseList_#rptId# rcl
        where not exists (
          select * from phdReports.PhdRpt.ReportSummaries_#rptId# rs where rs.SumCaseId = rcl.ReportRunCaseId) 
          and 
          not exists (select * from @worktable wt where wt.CaseId = rcl.casecaseId);".Replace("#rptId#", this.reportId.ToString());

            try {       
                ado.openConnection();
                ado.ExecuteNonQuery();
            } catch (Exception ex) {
                throw new Exception("Unable to remove summaries for selected report.", ex);
            } finally {
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }
        }


        /// <summary>
        /// Runs the procedure that removes excluded cases, opening the connection only when needed.
        /// The reader is closed after the query runs.
        /// </summary>
        private  void removeExcludedCases(int reportId) {
            bool hit = false;
            ado.clearParameters();
            ado.AddInputParameter<int>("inRptId", reportId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "phdReports.RptData.removeExcludedCases";
            
            try {
                if (ado.State != ConnectionState.Open) {
                    ado.openConnection(); hit = true;
                }
                runQuery(runAsync);
                ado.CloseReader();
            } catch (Exception ex) {
                throw new Exception("Unable to remove Volumes from the Report Summary data.", ex);
            } finally {
                if (hit && ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }
        }

        /// <summary>
        /// Runs the excluded-volumes procedure for rptId, using the same open-if-needed,
        /// close-if-opened pattern.
        /// </summary>
        private  void removeVolumeExcludes(int reportId) {
            bool hit = false;
            ado.clearParameters();
            ado.AddInputParameter<int>("inRptId", reportId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "phdReports.phdRpt.removeExcludedVols";
            
            try {
                if (ado.State != ConnectionState.Open) {
                    ado.openConnection(); hit = true;
                }
                runQuery(runAsync);
                ado.CloseReader();
            } catch (Exception ex) {
                throw new Exception("Unable to remove Volumes from the Report Summary data.", ex);
            } finally {
                if (hit && ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }
        }


        /// <summary>
        /// Same pattern as the other removal helpers, running the subtotal-aware removal procedure
        /// for rptId.
        /// </summary>
        private  void removeUnwantedSummariesWithSubTotals(int rptId) {
            bool hit = false;
            ado.clearParameters();
            ado.AddInputParameter<int>("inRptId", rptId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "phdReports.rptData.removeUnwantedSummariesWithSubTotals";
            try {
                if (ado.State != ConnectionState.Open) {
                    ado.openConnection(); hit = true;
                }

                runQuery(runAsync);
            } catch (Exception ex) {
                throw new Exception("Unable to remove Report Summary data.", ex);
            } finally {
                if (hit && ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }
        }

        /// <summary>
        /// Deletes summary rows that have no cases, opening the connection only when needed.
        /// </summary>
        private  void removeSummariesNoCases(int rptId) {
            bool hit = false;
            ado.clearParameters();
            ado.AddInputParameter<int>("inRptId", rptId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "phdReports.rptData.removeSummariesNoCases";

            try {
                if (ado.State != ConnectionState.Open) {
                    ado.openConnection(); hit = true;
                }
                runQuery(runAsync);
            } catch (Exception ex) {
                throw new Exception("Unable to remove Report Summary data.", ex);
            } finally {
                if (hit && ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }
        }


        /// <summary>
        /// Runs the unwanted-summaries procedure for rptId, which updateSummaries calls on both the
        /// totals and the no-totals paths.
        /// </summary>
        private  void removeUnwantedSummaries(int rptId) {
            bool hit = false;
            ado.clearParameters();
            ado.AddInputParameter<int>("inRptId", rptId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "phdReports.rptData.removeUnwantedSummaries";

            try {
                if (ado.State != ConnectionState.Open) {
                    ado.openConnection(); hit = true;
                }
                runQuery(runAsync);
            } catch (Exception ex) {
                throw new Exception("Unable to remove Report Summary data.", ex);
            } finally {
                if (hit && ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }
        }


        /// <summary>
        /// Runs the single-node redundant removal procedure with the same connection handling.
        /// </summary>
        private void removeSelectedRedundant(int rptId) {
            bool hit = false;
            ado.clearParameters();
            ado.AddInputParameter<int>("inRptId", rptId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "phdReports.rptData.RemoveSingleNodeRedundant";

            try {
                if (ado.State != ConnectionState.Open) {
                    ado.openConnection(); hit = true;
                }
                runQuery(runAsync);
            } catch (Exception ex) {
                throw new Exception("Unable to remove Report Summary data.", ex);
            } finally {
                if (hit && ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }
        }

        /// <summary>
        /// Called only when the total threshold is 1 and the report is not CasesOnly.
        /// </summary>
        private void removeRedundantSummaries(int rptId) {
            bool hit = false;
            ado.clearParameters();
            ado.AddInputParameter<int>("inRptId", rptId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "phdReports.rptData.removeRedundantSummaries";

            try {
                if (ado.State != ConnectionState.Open) {
                    ado.openConnection(); hit = true;
                }
                runQuery(runAsync);
            } catch (Exception ex) {
                throw new Exception("Unable to remove Report Summary data.", ex);
            } finally {
                if (hit && ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }
        }

        /// <summary>
        /// Runs whichever removal procedure spName names, with rptId as its only input.
        /// </summary>
        private  void DeleteAllSummaries(int rptId, string spName) {
            bool hit = false;
            ado.clearParameters();
            ado.AddInputParameter<int>("inRptId", rptId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = spName;

            try {
                if (ado.State != ConnectionState.Open) {
                    ado.openConnection(); hit = true;
                }
                runQuery(runAsync);
            } catch (Exception ex) {
                throw new Exception("Unable to remove Report Summary data.", ex);
            } finally {
                if (hit && ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }
        }

        /// <summary>
        /// If the runAsync variable is true the sp that is set as ado.cmdtext is started
        /// asynchronously and the calling thread blocks until it is complete, so that it
        /// is able to react to any exceptions etc. Otherwise it is run directly.
        /// </summary>
        /// <param name="runAsync"></param>
        private  void runQuery(bool runAsync) {
            if (!runAsync) {
                ado.ExecuteNonQuery();
                return;
            }

            // EndQueryAsync is called only after the wait handle signals, so a failure in the
            // procedure surfaces on this thread.
            IAsyncResult waitHandle = ado.BeginNonQueryAsync();
            waitHandle.AsyncWaitHandle.WaitOne();
            ado.EndQueryAsync(waitHandle);

        }

#endregion

        #region starting process

        /// <summary>
        /// Returns the command line used to start the report.
        /// </summary>
        /// <param name="connStr"></param>
        /// <param name="theme"></param>
        public string ReadXmlCmdLine(PhdSqlConnStrCl connStr, string theme) {
            // Connection details, report ids, the destination name (for example "Preview"), the
            // theme and the application GUID without dashes are passed to a stored procedure that
            // returns the command line, which is then trimmed. With integrated security, the user
            // name and password are passed as empty strings.
            string retStr = String.Empty;
            ado.clearParameters();
            ado.AddReturnValue<string>("outStr", "");
            ado.AddInputParameter<string>("@inSrvName", connStr.SrvLabel);
            ado.AddInputParameter<string>("@inDbName", connStr.DataBaseLabel);
            if (!connStr.IntegratedSecurity) {
                ado.AddInputParameter<string>("@inUserName", connStr.UserName);
                ado.AddInputParameter<string>("@inpw", connStr.PassW);
            }
            else {
                ado.AddInputParameter<string>("@inUserName", String.Empty);
                ado.AddInputParameter<string>("@inpw", String.Empty);
            }
            ado.AddInputParameter<int>("inReportId", reportId);
            ado.AddInputParameter<int>("inReportNamesId", reportNamesId);
            ado.AddInputParameter<int>("inCaseId", CaseId);
            ado.AddInputParameter<string>("@inDestination", reportDestination.ToString());
            ado.AddInputParameter<string>("@inTheme", theme);
            ado.AddInputParameter<string>("@inGuid", TableIdCl.AppId.ToString().Replace("-", ""));
            try {
                retStr = ado.callScalar<string>("phdDefaults.defaults.ParsePhdRptStart").Trim();
            } catch (Exception ex) {
                throw new Exception("Unable to load the command line arguments for the report.", ex);
            }
            return retStr;
        }

        /// <summary>
        /// This function starts the selected report.
        /// </summary>
        /// <param name="filePath"></param>
        public  void StartReport(string filePath) {
            // The command line is read before the try block, so a failure there throws to the
            // caller. A failure to start the process only shows a message box.
            Process process = new Process();
            ProcessStartInfo psi = new ProcessStartInfo();
            string cmdLine = ReadXmlCmdLine(phdSqlDalCl.GetDefaultConnStr(), this.rptTheme);

            psi.FileName = filePath;
            psi.Arguments = cmdLine;
            psi.UseShellExecute = true;
            process.StartInfo = psi;
            try {
                process.Start();
            }
            catch (Exception e) { System.Windows.MessageBox.Show(e.Message, "Error"); }
        }
#endregion

    }

    /// <summary>
    /// Orders case list entries by their row index in the case list.
    /// </summary>
    public class sortCaseIdIndexClByIndex : IComparer<CaseIdIndexCl>
    {
        /// <summary>
        /// Orders entries by row index in ascending order, which restores case list order after
        /// entries are collected in selection order.
        /// </summary>
        public int Compare(CaseIdIndexCl x, CaseIdIndexCl y)
        {
            return x.index.CompareTo(y.index);
        }
    }
}
