/*
 * Keeps an in-memory case list for one sort order, filter and scenario, builds grouping tables
 * over it, and turns it into report input in a reports database. Both constructors run Setup,
 * which loads the sort order and filter and prepares a C_ListDataTable. ReadPage then reads rows
 * and rebuilds TotalBlind, Blinds, SubTotals and the sorted CaseIdList that lookups binary-search.
 * Report methods create a report-control record, bulk-insert break-point, subtotal, case-list,
 * blind-label and summary tables named with the report id, and queue a CaseListRpt that a
 * WriteReportSummaries method later runs inline or on a background thread. Multi-scenario reports
 * use a second instance held in rptCl, which is refreshed per scenario and writes one report per
 * scenario plus a combined report whose id is last in multiScenRptIdList.
 */
using System;
using System.Collections.Generic;
using System.Data;

using System.Text;

using System.Data.SqlClient;

using System.Threading;

using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.ManageDatabase;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

using PRIVARA.PhdSql.Tables.Rpt;
using PRIVARA.PhdSql.Tables.ReportOutTables;

using PRIVARA.PhdSql.CreateDal;
using PRIVARA.Constants;
using PRIVARA.EventManager;

using PRIVARA.PHD.EcoEngine;
using EcoIface;

using System.Windows;
using Microsoft.Win32;

using System.Diagnostics;

using System.Threading.Tasks;

using PRIVARA.Resources.Properties;


namespace PRIVARA.PhdSql.CaseList
{
    /// <summary>
    /// The private constructor backs the static Instance, and the internal constructor makes
    /// separate instances for report runs. Each instance owns its own data-access object, grouping
    /// tables and scenario state, so a report instance can be refreshed to another scenario without
    /// changing the shared list.
    /// </summary>
    public class CaseListCl
    {
        /// <summary>
        /// Per-instance lock taken by the batch entry points WriteReportIds(BatchReportStruc, ...)
        /// and WriteReportSummariesBatch. The other public methods read and change the same fields
        /// without taking it.
        /// </summary>
        private readonly object clLock = new object();

        #region variable Declarations
       
       /// <summary>
       /// Base for subtotal report-run case ids. AddSubTotalRow stores this plus the new row's
       /// 1-based SubTotals id in column 7, so the first subtotal row gets 6000001 and the third
       /// gets 6000003.
       /// </summary>
       private static int startSubTotalCaseId = 6000000;
       /// <summary>
       /// First sum case id handed out by FillBreakPointIdTable. The grand-total break point gets
       /// this value and each Blinds row after it gets the previous value plus
       /// CaseListConst.BrkSeperation.
       /// </summary>
       private static int startSumCaseId = 5000000;
       /// <summary>
       /// Added by FillBreakPointIdTable to the next free sum case id before returning it, so
       /// BreakPointValue sits this far past the last id given to a break point.
       /// </summary>
       private static int caseIncrement = 20; // 20 is an arbitary number.  

       /// <summary>
       /// Created during type initialization, so the first use of the class runs the private
       /// constructor, and with it Setup's database reads of the user's sort order and filter.
       /// </summary>
       private static readonly CaseListCl instance = new CaseListCl();

        /// <summary>
        /// Set only on instances made for batch reports. BuildTable checks it and then leaves
        /// currentScenarioId at the batch scenario instead of replacing it with the user's
        /// scenario.
        /// </summary>
        private bool isBatchReport;
        /// <summary>
        /// Case ids that have settings in the scenarios being printed, filled by
        /// loadGraphPrintCaseIds. That method appends, so the public report entry points clear or
        /// create the list before loading it.
        /// </summary>
        public List<int> multiScenCaseIds;
        /// <summary>
        /// True when WriteSelectedReport got exactly one case id. It is passed to AddReportToRun as
        /// the report's SingleCase flag.
        /// </summary>
        public bool singleCase;
        /// <summary>
        /// True for reports built from chosen case ids, false for whole-list reports.
        /// </summary>
        public bool selectedReport;
        /// <summary>
        /// Next free sum case id after all break points, as returned by FillBreakPointIdTable in
        /// ProcessReport or ProcessReportMulti. Each queued CaseListRpt receives the value current
        /// when it was queued.
        /// </summary>
        public int BreakPointValue;
        /// <summary>
        /// Rows being printed. WriteSelectedReport sets it to the filtered copy from
        /// BuildPrintTable, and ProcessReport points it at the live case list table when no input
        /// table is given.
        /// </summary>
        public DataTable printTable;
        private bool withCaseList;
        /// <summary>
        /// Report id of the combined multi-scenario report. ProcessReportMulti compares each report
        /// id with it to choose between building combined tables and writing a per-scenario case
        /// list.
        /// </summary>
        private int multiScenRptId;
        private ScenarioGroupOption scenarioGrpOption;
        /// <summary>
        /// Scenario label written into column 9 (Scenario) of every report-id row.
        /// FillReportIdTable uses currentScenarioLabel, or the user's label when that is null or
        /// empty.
        /// </summary>
        public string rptScenLabel;
        /// <summary>
        /// Report ids of a multi-scenario run in scenario order, with the combined report's id
        /// appended last. Loops that handle per-scenario reports stop at Count - 1 so they skip
        /// that last id.
        /// </summary>
        public List<int> multiScenRptIdList;
        /// <summary>
        /// Marks a multi-scenario run in progress. While it is set, ChangeSortAndFilter leaves
        /// currentScenarioId alone, and BuildTable keeps a positive scenario id instead of using
        /// the user's.
        /// </summary>
        public bool multiScenReportActive;
        /// <summary>
        /// Copies of the scenario entries of the last multi-scenario run, the combined entry
        /// (ScenarioId -1) included. WriteReportSummariesMulti clears it when it finishes.
        /// </summary>
        public List<ScenarioRpt> scenarios;
        /// <summary>
        /// Report instance created by the report entry points, built with this list's or the
        /// batch's sort and filter. WriteReportSummariesMulti reaches its queued jobs and
        /// multi-scenario state through this field.
        /// </summary>
        internal CaseListCl rptCl;
        /// <summary>
        /// Scenario the user was on when a multi-scenario run started. makeCsvTables receives it
        /// after the per-scenario refreshes have moved currentScenarioId.
        /// </summary>
        internal int saveScenarioId;
        internal string saveScenarioLabel;
        /// <summary>
        /// Case ids that BuildPrintTable filters the list by. WriteReportIds (whole list) sets it
        /// to null, and WriteSelectedReport replaces it with a copy of its ids.
        /// </summary>
        internal List<int> selectedCases;
        /// <summary>
        /// Which mix of case rows and summaries the report wants. CheckGtToTop treats SummariesOnly
        /// as a reason to add a grand total.
        /// </summary>
        private ReportCaseSums reportCaseSums;
        /// <summary>
        /// Lookup list of reservoir-class labels and sort ids, loaded on first use by
        /// BuildCatsubcat and ordered by label so BinarySearch can find a label.
        /// </summary>
        private List<CatsubCatStruc> rsvClassSortIdList;
        /// <summary>
        /// Lookup list of reservoir-category labels and sort ids, loaded once per instance by
        /// BuildCatsubcat, like the class list above.
        /// </summary>
        private List<CatsubCatStruc> rsvCatSortIdList;
        private const string LastColumnLabel = "Column1";
        /// <summary>
        /// Resolves subtotal list-table names. fillGrandTotalSubTotalRows creates and loads it each
        /// time, and AddSubTotalRow reads it, so it must be loaded before any subtotal row is
        /// added.
        /// </summary>
        private SubTotalTablesList tablesList;
        /// <summary>
        /// One label entry per Blinds row, built by fillBrkPointLabels. FillBreakPointIdTable reads
        /// it by the same row number, so it must have one entry per Blinds row whenever it is not
        /// empty.
        /// </summary>
        private List<RptBrkPointLabels> BrkPointLabels;
        private SequenceGenerator _seqGen;
        /// <summary>
        /// Shared event manager. ReadPage fires readPageComplete through it after each reload.
        /// </summary>
        private PhdEventMgrCl evMgr;
        /// <summary>
        /// Static mutex that KillReports releases and clears when it is set.
        /// </summary>
        private static phdMutexCl deleteMutex;
        public string currentScenarioLabel;
        /// <summary>
        /// Report jobs waiting to be run. AddReportToList appends, and the WriteReportSummaries
        /// methods find a job by report id and remove it before running it.
        /// </summary>
        internal List<CaseListRpt> caseListReports;
        /// <summary>
        /// Table builder for the last report processed, replaced by each BuildReportClTable or
        /// BuildReportClMultiTable call. buildTotalQueries throws when it is still null.
        /// </summary>
        public BuildReportTables brt;
        /// <summary>
        /// Guid of the latest report started through StartReports, shared by all instances.
        /// </summary>
        internal static Guid reportGuid;
        /// <summary>
        /// Prefix for bulk-insert table names, set by GetRptDatabaseName to the reports database
        /// name plus a dot. It must be set before ProcessReport's inserts.
        /// </summary>
        private string RptDabaseName;
        /// <summary>
        /// Case membership per break point for the current report, rebuilt by FillReportIdTable and
        /// bulk-inserted by writeSummariesTable.
        /// </summary>
        private DataTable summaryTable;
        /// <summary>
        /// Break-point rows for the current report, built by FillBreakPointIdTable from Blinds. The
        /// row-building helpers look up run case ids and case counts in it by BreakPointId.
        /// </summary>
        private DataTable breakPointTable;
        private DataTable subTotalTable;
        /// <summary>
        /// Staging table whose schema is made in BuildBlinds. SaveBlindLabels fills it,
        /// bulk-inserts it and clears its rows again.
        /// </summary>
        private DataTable BlindLabels;
        private ReportDetinations reportDestination;
        /// <summary>
        /// Set during FillReportIdTable when the grand total or any group has sums. After a
        /// selected-case report, WriteSelectedReport then cleans summaries for the selected cases.
        /// </summary>
        private bool summariesActive;
        /// <summary>
        /// Cases added through NewCaseToBottom. ReadPage re-fetches them with reloadNewCases so
        /// they stay in the list after a re-read, and ChangeFilter clears them.
        /// </summary>
        private List<newCaseCl> newCases;
        /// <summary>
        /// readId through countIndex below are per-level working arrays for FillBlindTable's
        /// control-break pass. PrimeIndexes sizes them to GroupCount - 1 levels.
        /// </summary>
        private int[] readId;
        private int[] breakId;
        private int[] labelOffset;
        private int[] ctrlBreakIndex;
        private int[] countIndex;
        /// <summary>
        /// Per-level parent ids used while grouping rows for three or more levels.
        /// setParentBlindIds recomputes the parents afterwards from labels.
        /// </summary>
        private int[] parentIndex;
        /// <summary>
        /// Id of the last top-level Blinds row added, used as the parent for the next level.
        /// </summary>
        private int parIndex;
        /// <summary>
        /// Next Blinds id to hand out. FillBlindTable resets it to 1 before each grouping pass.
        /// </summary>
        private int index;
        /// <summary>
        /// Pairs of case id and CaseListTable row index, sorted by case id in BuildCaseIdList.
        /// Lookups binary-search it, so it must be rebuilt whenever rows are added, removed or
        /// reordered.
        /// </summary>
        public List<CaseIdIndexCl> CaseIdList;
        /// <summary>
        /// Data-access object shared by almost every database call on this instance. Its connection
        /// is opened and closed around each call, so calls on one instance must not overlap.
        /// </summary>
        private IPhdAdo ado;
        private CurrentUserClass currentUser;
        private bool loadSubTotals;
        /// <summary>
        /// Wrapper around the case list DataTable, its subtotal tables and the count table that
        /// FillBlindTable reads. ForceRefresh(int, bool) sets it to null so BuildTable creates a
        /// new one.
        /// </summary>
        public C_ListDataTable caseListTable;
        /// <summary>
        /// One-row grand-total table. Column 0 holds its id, 1 the case count, 2 the label, 3 the
        /// location text, 4 IsSum and 5 HasSubTotals.
        /// </summary>
        public DataTable TotalBlind;
        /// <summary>
        /// Group rows: id, parent id, case count, label, location text, IsSum, HasSubTotals,
        /// selection flags and NumberNodes, followed by the Label0.. columns that AddBlindColumns
        /// adds for each fill.
        /// </summary>
        public DataTable Blinds;
        /// <summary>
        /// Subtotal rows built by fillGrandTotalSubTotalRows and fillChildSubtotalsA. Other code
        /// reads and writes its columns by position.
        /// </summary>
        public DataTable SubTotals;
        /// <summary>
        /// Copy of SubTotals taken by FillDisplayTables when the sort order hides subtotals.
        /// SubTotals is then emptied for display, and report writing reads this copy instead.
        /// </summary>
        public DataTable hiddenSubTotals;
        /// <summary>
        /// DataSet holding the four tables and the relations between them. ClearDataSet empties it
        /// and setupDataSet adds the tables back, in that order, during ReadPage.
        /// </summary>
        public DataSet CaseListTables;
        /// <summary>
        /// Loaded sort order. Its sortFields list drives the grouping, the subtotal levels and the
        /// placement of totals, and much code reads sortFields[0] without checking that it exists.
        /// </summary>
        internal SortOrderStruc sortOrder;
        private FilterStruc filter;
        private C_ListJoinList joins;
        public C_ListSelections selections;
        /// <summary>
        /// True for a current-case-only report. CheckGtToTop, CheckBlindRowToTop and
        /// CheckBlindRowToBottom then add no totals, and WriteSelectedReport removes all sums once
        /// the job is queued.
        /// </summary>
        private bool currentCaseOnly;

       /// <summary>
       /// Backs the singleton. No ids are passed, so Setup picks the user's saved sort and filter,
       /// or 1.
       /// </summary>
       private CaseListCl()
       {
           this.Setup();
           this.evMgr = PhdEventMgrCl.EventManager;
       }

       

       /// <summary>
       /// Sets the ids before Setup so that Setup keeps them instead of falling back to the user's
       /// values. The multi-scenario flag is set first too, because Setup's BuildTable checks it
       /// when choosing the scenario.
       /// </summary>
       internal CaseListCl(int soId,int filterId,  bool multiScenRpt, bool buildIt = true)
       {
           CurrentSortOrderId = soId;
           CurrentFilterId = filterId;
           this.multiScenReportActive = multiScenRpt;
           this.Setup();
           this.evMgr = PhdEventMgrCl.EventManager;
       }

        /// <summary>
        /// Any sort or filter id still at or below zero becomes the user's saved id, or 1 when that
        /// is unset too. For example, soId 0 with a user SortId of 7 gives 7, and with a user
        /// SortId of 0 gives 1. The data layer is then created, the data set and join list are
        /// made, and LoadSortAndFilter builds the table structure.
        /// </summary>
        private void Setup()
        {
            currentUser = CurrentUserClass.Instance;
            //Initialize the sort and filter Indexes the caller did not pass to the user's, or to 1
            if (this.CurrentSortOrderId <= 0 && currentUser.SortId > 0)
                this.CurrentSortOrderId = CurrentUser.SortId;
            else if (this.CurrentSortOrderId <= 0)
                this.CurrentSortOrderId = 1;

            if (this.CurrentFilterId <= 0 && currentUser.FilterId > 0)
                this.CurrentFilterId = CurrentUser.FilterId;
            else if (this.CurrentFilterId <= 0)
                this.CurrentFilterId = 1;

            selections = C_ListSelections.Instance;
            _seqGen = new SequenceGenerator(1, 1);

            // Creates this instance's data-access object. Each later query, procedure call and
            // table build on this instance goes through it.
            ado = phdSqlDalCl.CreatePhdSqlDal(true, "CaseListCl");
            TableIdCl.LoadTableId(ado);
            
            // Created empty here. ReadPage's setupDataSet adds TotalBlind, Blinds, SubTotals and
            // the case list table once rows have been read.
            CaseListTables = new DataSet("CaseListDataSet");

            this.joins = new C_ListJoinList(this.ado);
            
            this.LoadSubTotals = true;

            // Needs ado to exist first, because it opens the connection, reads the sort order and
            // filter, and builds the data set and column layout.
            this.LoadSortAndFilter();

            this.newCases = new List<newCaseCl>();
        }

        /// <summary>
        /// Shared instance used by the application's case list. Report runs use separate instances
        /// held in rptCl.
        /// </summary>
        public static CaseListCl Instance
        {
            get { return instance; }
        }

        


        
        public int currentScenarioId { get; set; }
        public int CurrentSortOrderId { get; internal set; }
        public int CurrentFilterId { get; internal set; }

        /// <summary>
        /// Number of grouping levels reported by the case list table. FillBlindTable and
        /// PrimeIndexes work on GroupCount - 1 label levels.
        /// </summary>
        public int GroupCount
        {
            get { return caseListTable.GroupCount; }
        }

        /// <summary>
        /// Set by checkForGrandTotal when exactly one grouping level counts.
        /// </summary>
        public bool GrandTotalOnly { get; internal set; }
        public bool SortHasNoGroups { get; set; }

        public bool LoadSubTotals
        {
            get { return this.loadSubTotals; }
            set
            {
                this.loadSubTotals = value;
            }
        }

        /// <summary>
        /// Passed to C_ListDataTable in BuildTable on every rebuild.
        /// </summary>
        public bool CaseIdOnlyList { get; set; }

        private const string newCaseLabel = "New Case";

        // this is used when sorting on an ECO column.
        public ReloadAfterEconomics resortCaseList;
        #endregion

        #region Report Methods

        /// <summary>
        /// Runs one batch report under clLock. It builds a fresh report instance for the batch's
        /// sort, filter and scenario, reads its list, and writes either every row or just the batch
        /// report group's cases. It returns the report id, or -1 when nothing qualifies, and hands
        /// the report instance back through cl so the caller can run its queued job.
        /// </summary>
        public int WriteReportIds(BatchReportStruc brs, int reportNamesId, string rptDest, int conventionId, int currencyId, string currencyPrefix,
                                  out CaseListCl cl, ReportCaseSums rcs = ReportCaseSums.CasesAndSummaries, string theme = "PRIVARA.Default",
                                  string rptName = "", int currentCaseId = 0)
        {
            int ret = -1;

            lock (clLock)
            {
                // isBatchReport has to be set before ForceRefresh below, so that BuildTable keeps
                // the batch scenario instead of the user's.
                rptCl = new CaseListCl(brs.SortId, brs.FilterId, false, true);
                rptCl.isBatchReport = true;
                rptCl.CurrentSortOrderId = brs.SortId;
                rptCl.CurrentFilterId = brs.FilterId;
                rptCl.withCaseList = true;
                rptCl.currentScenarioId = brs.ScenarioId;
                rptCl.currentScenarioLabel = brs.ScenarioLabel;
                rptCl.multiScenCaseIds = new List<int>();
                // Loads the ids of cases with settings in the batch scenario into the report
                // instance's multiScenCaseIds.
                rptCl.loadGraphPrintCaseIds(brs.ScenarioId);
                cl = rptCl;

                // Rebuilds the case list table for the batch scenario. ReadPage then fills the
                // rows, group tables and CaseIdList that WriteReport and WriteSelectedReport
                // depend on.
                rptCl.ForceRefresh(rptCl.currentScenarioId, false);
                rptCl.ReadPage();

                ReportDetinations dest = rptCl.GetDestination(rptDest);
                // AllCases writes every row of the refreshed list. Any other group id writes only
                // the group's case ids, and BuildPrintTable drops those not present in the list.
                if (brs.ReportGroupId == (int)batchRptGroup.AllCases)
                {
                    ret = rptCl.WriteReport(reportNamesId, dest, conventionId, currencyId, currencyPrefix, false, rcs, theme, rptName);
                }
                else
                {
                    // Reads the group's case ids through this instance's data-access object, not
                    // the report instance's.
                    List<int> groupCaseIds = loadReportGroupCaseIds(brs.ReportGroupId);
                    ret = rptCl.WriteSelectedReport(groupCaseIds, brs.ScenarioId, reportNamesId, dest, conventionId, currencyId,
                                                    currencyPrefix, false, false, rcs, rptName);
                }
            }

            return ret;
        }//  end WriteReportIds

        /// <summary>
        /// Runs the queued report with the given id while holding clLock, after first invoking a
        /// pending resort callback. The job is removed from caseListReports before it runs, so each
        /// report id can run once, and an unknown id throws.
        /// </summary>
        public void WriteReportSummariesBatch(int reportNamesId = 0, int reportId = 0, string theme = "PRIVARADefault", bool runAsync = false)
        {
            lock (clLock)
            {
                if (IsResortRequired && resortCaseList != null)
                    resortCaseList.Invoke();

                CaseListRpt rpt;
                int ndx = findReportInstance(reportId);
                if (ndx < 0)
                    throw new Exception("Invalid Report Id was used.");

                rpt = caseListReports[ndx];
                rpt.runAsync = runAsync;
                caseListReports.RemoveAt(ndx);

                if (!rpt.runAsync)
                {
                    // Without runAsync the report runs on the caller's thread while the lock is
                    // still held.
                    rpt.ThreadEntry(rpt);
                    return;
                }

                // A background thread does not keep the process alive, and the lock is released as
                // soon as the thread has started, not when the report finishes.
                Thread rptThread = new Thread(new ParameterizedThreadStart(rpt.ThreadEntry));
                rptThread.IsBackground = true;
                rptThread.Start(rpt);
            }
        }//  end WriteReportSummariesBatch

        /// <summary>
        /// Reads the case ids of a batch report group through a stored procedure, in the order the
        /// reader returns them. An unknown group gives an empty list.
        /// </summary>
        public List<int> loadReportGroupCaseIds(int rptGroupId)
        {
            List<int> caseIds = new List<int>();

            ado.clearParameters();
            ado.AddInputParameter<int>("rptGroupId", rptGroupId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "batchPrint.loadRptGroupIds";

            ado.openConnection();
            ado.ExecuteReader();
            while (ado.Read())
            {
                caseIds.Add(ado.GetInt32(0));
            }//  end while
            ado.closeConnection();

            return caseIds;
        }//  end loadReportGroupCaseIds

        public bool WithCaseList
        {
            get { return withCaseList; }
        }

        /// <summary>
        /// Counterpart of WriteReportSummariesBatch without the lock. When multiScenRptIdList has
        /// entries, it delegates to WriteReportSummariesMulti, and runAsync has no effect on that
        /// path.
        /// </summary>
        public void WriteReportSummaries(int reportNamesId = 0, int reportId = 0, string theme = "PRIVARADefault", bool runAsync = false)
        {
            if (multiScenRptIdList != null && multiScenRptIdList.Count > 0)
            {
                WriteReportSummariesMulti(reportNamesId, reportId, theme);
                // The resort callback runs after a multi-scenario report, whereas the batch method
                // runs it before its report.
                if (IsResortRequired && resortCaseList != null)
                    resortCaseList.Invoke();
                return;
            }

            CaseListRpt rpt;
            int ndx = findReportInstance(reportId);
            if (ndx < 0)
                throw new Exception("Invalid Report Id was used.");

            rpt = caseListReports[ndx];
            rpt.runAsync = runAsync;
            caseListReports.RemoveAt(ndx);

            if (!rpt.runAsync)
            {
                rpt.ThreadEntry(rpt);
                return;
            }

            Thread rptThread = new Thread(new ParameterizedThreadStart(rpt.ThreadEntry));
            rptThread.IsBackground = true;
            rptThread.Start(rpt);
        }//  end WriteReportSummaries

        /// <summary>
        /// Finishes a multi-scenario report prepared through rptCl. Each per-scenario job runs via
        /// ThreadEntryA, then the combined report's summary and static tables are written.
        /// Depending on the report type it then either writes tabular output or starts the report
        /// executable. rptCl's multi-scenario state is cleared at the end, and also on the tabular
        /// Preview and Data_Only paths.
        /// </summary>
        public void WriteReportSummariesMulti(int reportNamesId = 0, int reportId = 0, string theme = "PRIVARADefault")
        {
            int saveReportId;
            CaseListRpt rpt = null;
            int ndx;
            ReportNamesStruc rns;
            string rptPath;
            ReportNamesClass rnc = ReportNamesClass.ReportNamesClassInstance;
            bool runEcon;
            int totalRptId;

            // Stops before the last id, which is the combined report. rpt ends as the last
            // per-scenario job found, and its report names id and destination drive the rest; if
            // no job is found, rpt stays null.
            for (int i = 0; i < multiScenRptIdList.Count - 1; i++)
            {
                ndx = rptCl.findReportInstance(multiScenRptIdList[i]);
                if (ndx >= 0)
                {
                    rpt = rptCl.caseListReports[ndx];
                    rpt.ThreadEntryA(rpt);
                }//  end if
            }//  end for

            // Whether economics run is decided from the last scenario job's report names id.
            runEcon = rptCl.brt.CheckRunEcon(rpt.reportNamesId);
            totalRptId = rptCl.multiScenRptIdList[multiScenRptIdList.Count - 1];
            // Runs the collected summary queries and the static-table procedure for the combined
            // report, then may delete the per-scenario control rows depending on a registry
            // setting.
            rptCl.outputEconomicTables(totalRptId, rptCl.scenarios, runEcon);

            rns = rnc.getById(rpt.reportNamesId);
            switch (rns.ReportType.Trim())
            {
                case "CSV":
                case "Excel":
                    // Points the job at the combined report id so the tabular output is built for
                    // the combined report.
                    rpt.reportId = rptCl.multiScenRptIdList[multiScenRptIdList.Count - 1];
                    // For the spreadsheet-style types, destinations other than Preview and
                    // Data_Only return here, before the multi-scenario state is cleared.
                    if (rpt.reportDestination != ReportDetinations.Preview && rpt.reportDestination != ReportDetinations.Data_Only)
                        return;

                    if (rns.EcoOutput)
                        rpt.makeCsvTables(rns, rpt.reportDestination, rptCl.scenarios, rptCl.saveScenarioId);

                    if (rptCl.multiScenRptIdList != null && rptCl.multiScenRptIdList.Count > 0)
                    {
                        rptCl.multiScenRptIdList.Clear();
                        rptCl.multiScenReportActive = false;
                    }//  end if

                    if (rptCl.scenarios != null)
                        rptCl.scenarios.Clear();
                    return;

                // For this report type, the Data_Only check reads this instance's
                // reportDestination, not the job's. Other destinations, and any type not listed,
                // go on to start an executable.
                case "Dev Express":
                    if (reportDestination == ReportDetinations.Data_Only)
                        return;
                    break;
            }//  end switch

            // Loads the list of report executables already on disk, but only when that list is
            // still empty.
            if (ReportsOnDisk.rptCodes.Count <= 0)
                ReportsOnDisk.FillList();

            // The executable path is the working directory's reports folder plus the trimmed
            // report name and .exe, so the name "Summary " becomes reports\Summary.exe.
            rptPath = System.IO.Directory.GetCurrentDirectory() + "\\reports\\" + rns.ReportName.Trim() + ".exe";
            // The job points at the combined report id only while the executable starts. Its own
            // id is restored in every branch afterwards.
            saveReportId = rpt.reportId;
            rpt.reportId = rptCl.multiScenRptIdList[multiScenRptIdList.Count - 1];

            // An executable on disk whose hash matches is started as it is. Otherwise it is
            // written out from stored data, recorded and started, and if that write fails the
            // report data is deleted instead.
            if (ReportsOnDisk.currentFileOnDisk(rptPath, rns.hashCode))
            {
                rpt.StartReport(rptPath);
                rpt.reportId = saveReportId;
            }
            else if (rnc.WriteFileToDisk(rns, rptPath))
            {
                ReportsOnDisk.addFile(rns.hashCode, rns.ReportName.Trim() + ".exe");
                rpt.StartReport(rptPath);
                rpt.reportId = saveReportId;
            }
            else
            {
                rpt.reportId = saveReportId;
                rpt.deleteRptData(reportId);
            }//  end else

            Trace.WriteLine("WriteReportSummariesMulti, before set multi-scenario active to false, thread Id " + Thread.CurrentThread.ManagedThreadId.ToString());

            if (rptCl.multiScenReportActive)
            {
                rptCl.multiScenReportActive = false;
                if (rptCl.multiScenRptIdList != null)
                    rptCl.multiScenRptIdList.Clear();
            }//  end if

            if (rptCl.scenarios != null)
                rptCl.scenarios.Clear();
        }//  end WriteReportSummariesMulti

        /// <summary>
        /// Runs the combined report's output queries, then deletes the per-scenario control rows
        /// unless the user's deleteTables registry value is something other than 1 (a missing value
        /// counts as 1).
        /// </summary>
        private void outputEconomicTables(int totalRptId, List<ScenarioRpt> scens, bool runEcon)
        {
            PHDRegistryCurrentUser reg = new PHDRegistryCurrentUser(Phd_WinEnum.Reports);

            executeOutputQueries(scens, runEcon);

            reg.openKey(Phd_WinEnum.Reports);
            if (reg.GetValue("deleteTables", 1) == 1)
                deleteMultiInputs();
        }//  end outputEconomicTables

        /// <summary>
        /// Deletes the report-control data of every per-scenario report in one procedure call,
        /// passing the ids as a comma-separated string. For example, ids [41, 42, 50] send "41,
        /// 42", skipping the combined id 50. Errors are swallowed and only show up as a false
        /// return.
        /// </summary>
        private bool deleteMultiInputs()
        {
            bool ret = true;
            StringBuilder rptIds = new StringBuilder();

            for (int i = 0; i < multiScenRptIdList.Count - 1; i++)
            {
                if (rptIds.Length > 0)
                    rptIds.Append(", ");
                rptIds.Append(multiScenRptIdList[i].ToString());
            }//  end for

            ado.clearParameters();
            ado.AddInputParameter<string>("@inRptIds", rptIds.ToString());

            try
            {
                ado.openConnection();
                ado.CmdType = CommandType.StoredProcedure;
                ado.CmdText = "phdReports.PhdRpt.DeleteReportControlByIds";
                ado.ExecuteNonQuery();
            }//  end try
            catch (Exception)
            {
                ret = false;
            }//  end catch
            finally
            {
                // Closes the connection whether it was opened here or earlier.
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }//  end finally

            return ret;
        }//  end deleteMultiInputs

        /// <summary>
        /// Linear search of the queued jobs by report id. It returns the first matching index or
        /// -1, and caseListReports must already exist.
        /// </summary>
        private int findReportInstance(int reportId)
        {
            int ret = -1;

            for (int i = 0; i < caseListReports.Count; i++)
            {
                if (caseListReports[i].reportId == reportId)
                {
                    ret = i;
                    break;
                }//  end if
            }//  end for

            return ret;
        }//  end findReportInstance

        /// <summary>
        /// Runs the named procedure with the report id to remove summary data. It opens the
        /// connection only when it is not open and closes only a connection it opened itself, so it
        /// can run inside a caller's open connection.
        /// </summary>
        private void DeleteAllSummaries(int rptId, string spName)
        {
            bool closeIt = false;

            ado.clearParameters();
            ado.AddInputParameter<int>("inRptId", rptId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = spName;

            try
            {
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                    closeIt = true;
                }//  end if

                ado.ExecuteNonQuery();
            }//  end try
            catch (Exception e)
            {
                // Failures come back wrapped, with the database error kept as the inner exception.
                throw new Exception("Unable to remove Report Summary data.", e);
            }//  end catch
            finally
            {
                if (closeIt && ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }//  end finally
        }//  end DeleteAllSummaries

        /// <summary>
        /// Writes a selected-case report for the user's current scenario on this instance itself,
        /// without a separate report instance. It returns the report id, or -1 when no given case
        /// qualifies.
        /// </summary>
        public int WriteSelectedReportIds(List<int> caseIds, int reportNamesId, string rptDest, int conventionId, int currencyId, string currencyPrefix,
                                          bool currentCase = false, ReportCaseSums rcs = ReportCaseSums.CasesAndSummaries, string rptName = "", bool withCaseList = true)
        {
            selectedReport = true;
            currentScenarioId = currentUser.ScenarioId;
            this.withCaseList = withCaseList;

            ReportDetinations dest = GetDestination(rptDest);

            return WriteSelectedReport(caseIds, currentUser.ScenarioId, reportNamesId, dest, conventionId, currencyId, currencyPrefix,
                                       false, currentCase, rcs, rptName);
        }//  end WriteSelectedReportIds

        /// <summary>
        /// Starts a multi-scenario selected-case report. It gathers case ids for all scenarios,
        /// builds a fresh report instance with this list's sort and filter, and lets that instance
        /// write one report per scenario plus the combined report. The id list is also kept here,
        /// so a later WriteReportSummaries call takes the multi-scenario path.
        /// </summary>
        public List<int> WriteSelectedReportIds(List<int> caseIds, List<ScenarioRpt> scenarios, int reportNamesId, string rptDest, int conventionId,
                                                int currencyId, string currencyPrefix, bool currentCase = false, ReportCaseSums rcs = ReportCaseSums.CasesAndSummaries,
                                                string rptName = "", bool withCaseList = true, ScenarioGroupOption scenGrpOption = ScenarioGroupOption.Separate)
        {
            if (multiScenCaseIds == null)
                multiScenCaseIds = new List<int>();
            else
                multiScenCaseIds.Clear();

            // Fills this instance's multiScenCaseIds after it was cleared above, so it holds only
            // the ids for this call's scenarios.
            loadGraphPrintCaseIds(scenarios);

            rptCl = new CaseListCl(sortOrder.C_ListSortOrderId, filter.FilterId, true, true);
            rptCl.selectedReport = true;
            rptCl.multiScenReportActive = true;
            rptCl.currentScenarioId = currentUser.ScenarioId;
            rptCl.saveScenarioId = currentUser.ScenarioId;

            multiScenRptIdList = rptCl.WriteSelectedReportIdsMultiple(caseIds, scenarios, reportNamesId, rptDest, conventionId, currencyId,
                                                                      currencyPrefix, currentCase, rcs, rptName, withCaseList, scenGrpOption);
            return multiScenRptIdList;
        }//  end WriteSelectedReportIds

        /// <summary>
        /// For each scenario it refreshes to that scenario, keeps the requested cases present in
        /// the refreshed list, and writes a selected report. It then writes the combined report,
        /// appends an entry for it to the caller's list, copies all entries into this.scenarios,
        /// and builds total queries for each scenario report. It returns null when no scenarios are
        /// given.
        /// </summary>
        internal List<int> WriteSelectedReportIdsMultiple(List<int> caseIds, List<ScenarioRpt> scenarios, int reportNamesId, string rptDest, int conventionId,
                                                          int currencyId, string currencyPrefix, bool currentCase = false, ReportCaseSums rcs = ReportCaseSums.CasesAndSummaries,
                                                          string rptName = "", bool withCaseList = true, ScenarioGroupOption scenGrpOption = ScenarioGroupOption.Separate)
        {
            ScenarioRpt scenRpt = default(ScenarioRpt);
            ReportDetinations dest;
            List<int> scenCaseIds = new List<int>();
            CaseIdIndexCl searchKey;
            CorpScenarioClass corpScen = CorpScenarioClass.CorpScenarioClassInstance;

            if (scenarios == null || scenarios.Count <= 0)
                return null;

            scenarioGrpOption = scenGrpOption;

            if (multiScenRptIdList == null)
                multiScenRptIdList = new List<int>();

            // One search key reused for every lookup. CaseIdList is sorted by case id, so
            // BinarySearch tells whether a case is in this scenario's list.
            searchKey = new CaseIdIndexCl(1, 0);
            this.withCaseList = withCaseList;
            dest = GetDestination(rptDest);

            for (int i = 0; i < scenarios.Count; i++)
            {
                currentScenarioId = scenarios[i].ScenarioId;
                currentScenarioLabel = corpScen.getSingleLabel(scenarios[i].ScenarioId);
                ForceRefresh(currentScenarioId, false);
                ReadPage();

                scenCaseIds.Clear();
                // Example: requested ids [5, 9, 12] with a refreshed list holding 5 and 12 give
                // scenCaseIds [5, 12].
                for (int j = 0; j < caseIds.Count; j++)
                {
                    searchKey.caseId = caseIds[j];
                    if (CaseIdList.BinarySearch(searchKey) >= 0)
                        scenCaseIds.Add(caseIds[j]);
                }//  end for

                scenRpt = scenarios[i];
                // When no requested case remains, WriteSelectedReport returns -1, and that -1 is
                // recorded as the scenario's report id.
                scenRpt.ReportId = WriteSelectedReport(scenCaseIds, scenarios[i].ScenarioId, reportNamesId, dest, conventionId, currencyId,
                                                       currencyPrefix, true, currentCase, rcs, rptName);
                multiScenRptIdList.Add(scenRpt.ReportId);
                scenarios[i] = scenRpt;
            }//  end for

            // The combined report is written from the last scenario's refreshed list with scenario
            // id 0, which makes WriteReportMulti take it as multiScenRptId and build combined
            // tables.
            multiScenRptId = WriteReportMulti(reportNamesId, dest, conventionId, currencyId, currencyPrefix, 0, rcs, rptName, rptName);
            multiScenRptIdList.Add(multiScenRptId);

            // scenRpt still holds the last scenario's values. ScenarioId -1 and multiplier 0 mark
            // it as the combined entry.
            scenRpt.ReportId = multiScenRptId;
            scenRpt.Multiplier = 0d;
            scenRpt.ScenarioId = -1;
            scenarios.Add(scenRpt);

            // this.scenarios gets value copies of every entry, the combined one included, and is
            // appended to rather than reset. WriteReportSummariesMulti clears it at the end.
            if (this.scenarios == null)
                this.scenarios = new List<ScenarioRpt>();

            for (int i = 0; i < scenarios.Count; i++)
            {
                scenRpt = default(ScenarioRpt);
                scenRpt.ScenarioId = scenarios[i].ScenarioId;
                scenRpt.ReportId = scenarios[i].ReportId;
                scenRpt.Multiplier = scenarios[i].Multiplier;
                this.scenarios.Add(scenRpt);
            }//  end for

            // Pairs list index i with scenarios[i]. They line up because both were filled in the
            // same scenario order, and the combined entry is last in both.
            for (int i = 0; i < multiScenRptIdList.Count - 1; i++)
            {
                buildTotalQueries(multiScenRptIdList[i], multiScenRptId, reportNamesId, scenGrpOption, scenarios[i].ScenarioId, scenarios[i].Multiplier);
            }//  end for

            return multiScenRptIdList;
        }//  end WriteSelectedReportIdsMultiple

        /// <summary>
        /// Writes a report of every row in this instance's current list for the user's scenario.
        /// selectedCases is nulled so that nothing later filters by an earlier selection.
        /// </summary>
        public int WriteReportIds(int reportNamesId, string rptDest, int conventionId, int currencyId, string currencyPrefix,
                                  ReportCaseSums rcs = ReportCaseSums.CasesAndSummaries, string rptName = "", bool withCaseList = true)
        {
            selectedReport = false;
            singleCase = false;

            if (multiScenCaseIds == null)
                multiScenCaseIds = new List<int>();
            else
                multiScenCaseIds.Clear();

            currentScenarioId = currentUser.ScenarioId;
            loadGraphPrintCaseIds(currentScenarioId);
            this.withCaseList = withCaseList;

            ReportDetinations dest = GetDestination(rptDest);
            selectedCases = null;

            return WriteReport(reportNamesId, dest, conventionId, currencyId, currencyPrefix, false, rcs, rptName, rptName);
        }//  end WriteReportIds

        /// <summary>
        /// Multi-scenario version for the whole list. The report instance receives this list's
        /// CaseIdList, and the case ids in it are stored with each scenario job as that job's
        /// selected cases.
        /// </summary>
        public List<int> WriteReportIds(int reportNamesId, List<ScenarioRpt> scenarios, string rptDest, int conventionId, int currencyId,
                                        string currencyPrefix, ReportCaseSums rcs = ReportCaseSums.CasesAndSummaries, string rptName = "",
                                        bool withCaseList = true, ScenarioGroupOption scenGrpOption = ScenarioGroupOption.Separate)
        {
            selectedReport = false;

            if (multiScenCaseIds == null)
                multiScenCaseIds = new List<int>();
            else
                multiScenCaseIds.Clear();

            loadGraphPrintCaseIds(scenarios);

            rptCl = new CaseListCl(sortOrder.C_ListSortOrderId, filter.FilterId, true, true);
            rptCl.currentScenarioId = currentUser.ScenarioId;

            multiScenRptIdList = rptCl.WriteReportIdsMultiple(reportNamesId, scenarios, rptDest, conventionId, currencyId, currencyPrefix,
                                                              CaseIdList, rcs, rptName, withCaseList, scenGrpOption);
            return multiScenRptIdList;
        }//  end WriteReportIds

        /// <summary>
        /// Writes a whole-list report for each scenario after refreshing to it, then the combined
        /// report, and builds total queries for each scenario report. At least two scenarios are
        /// needed, otherwise it returns null.
        /// </summary>
        internal List<int> WriteReportIdsMultiple(int reportNamesId, List<ScenarioRpt> scenarios, string rptDest, int conventionId, int currencyId,
                                                  string currencyPrefix, List<CaseIdIndexCl> rows, ReportCaseSums rcs = ReportCaseSums.CasesAndSummaries,
                                                  string rptName = "", bool withCaseList = true, ScenarioGroupOption scenGrpOption = ScenarioGroupOption.Separate)
        {
            ReportDetinations dest;
            ScenarioRpt scenRpt;
            CorpScenarioClass corpScen = CorpScenarioClass.CorpScenarioClassInstance;

            multiScenRptIdList = new List<int>();

            // The job list is reset, so jobs queued earlier on this instance are dropped.
            if (caseListReports == null)
                caseListReports = new List<CaseListRpt>();
            else
                caseListReports.Clear();

            // The check comes after the job list has already been cleared, so a too-short scenario
            // list still empties it.
            if (scenarios == null || scenarios.Count <= 1)
                return null;

            selectedCases = new List<int>();
            // These ids are copied into each multi-scenario job by AddReportToList.
            for (int i = 0; i < rows.Count; i++)
            {
                selectedCases.Add(rows[i].caseId);
            }//  end for

            scenarioGrpOption = scenGrpOption;
            this.withCaseList = withCaseList;
            dest = GetDestination(rptDest);

            // The user's scenario is saved before the loop moves currentScenarioId through each
            // scenario. The tabular output path later uses saveScenarioId.
            saveScenarioId = currentUser.ScenarioId;
            saveScenarioLabel = currentUser.ScenarioLabel;
            // Turns user events off while the scenarios are being switched, and turns them back on
            // after the total queries are built.
            currentUser.EventsOff = true;

            for (int i = 0; i < scenarios.Count; i++)
            {
                scenRpt = scenarios[i];
                currentScenarioId = scenRpt.ScenarioId;
                currentScenarioLabel = corpScen.getSingleLabel(scenRpt.ScenarioId);
                ForceRefresh(currentScenarioId, false);
                ReadPage();

                scenRpt.ReportId = WriteReport(reportNamesId, dest, conventionId, currencyId, currencyPrefix, true, rcs, rptName, rptName);
                multiScenRptIdList.Add(scenRpt.ReportId);
                scenarios[i] = scenRpt;
            }//  end for

            // Starts the combined entry from default values, unlike
            // WriteSelectedReportIdsMultiple, which reuses the last scenario's values.
            scenRpt = default(ScenarioRpt);
            multiScenRptId = WriteReportMulti(reportNamesId, dest, conventionId, currencyId, currencyPrefix, 0, rcs, rptName, rptName);
            scenRpt.ReportId = multiScenRptId;
            scenRpt.Multiplier = 0d;
            scenRpt.ScenarioId = -1;
            scenarios.Add(scenRpt);
            multiScenRptIdList.Add(multiScenRptId);

            if (this.scenarios == null)
                this.scenarios = new List<ScenarioRpt>();

            for (int i = 0; i < scenarios.Count; i++)
            {
                scenRpt = default(ScenarioRpt);
                scenRpt.ScenarioId = scenarios[i].ScenarioId;
                scenRpt.ReportId = scenarios[i].ReportId;
                scenRpt.Multiplier = scenarios[i].Multiplier;
                this.scenarios.Add(scenRpt);
            }//  end for

            for (int i = 0; i < multiScenRptIdList.Count - 1; i++)
            {
                buildTotalQueries(multiScenRptIdList[i], multiScenRptId, reportNamesId, scenGrpOption, scenarios[i].ScenarioId, scenarios[i].Multiplier);
            }//  end for

            currentUser.EventsOff = false;

            return multiScenRptIdList;
        }//  end WriteReportIdsMultiple

        /// <summary>
        /// Wraps one scenario id in a list for the list overload.
        /// </summary>
        private void loadGraphPrintCaseIds(int scenId)
        {
            List<ScenarioRpt> scens = new List<ScenarioRpt>();
            ScenarioRpt scen = default(ScenarioRpt);

            scen.ScenarioId = scenId;
            scens.Add(scen);

            loadGraphPrintCaseIds(scens);
        }//  end loadGraphPrintCaseIds

        /// <summary>
        /// Appends to multiScenCaseIds the distinct case ids that have settings in any listed
        /// scenario, in ascending order. The ids are joined with commas into the IN list, so
        /// scenarios 3 and 8 give "in (3,8)". Callers clear the list first when they want only this
        /// call's ids.
        /// </summary>
        private void loadGraphPrintCaseIds(List<ScenarioRpt> scenarios)
        {
            StringBuilder scenIds = new StringBuilder();

            for (int i = 0; i < scenarios.Count; i++)
            {
                if (scenIds.Length > 0)
                    scenIds.Append(",");
                scenIds.Append(scenarios[i].ScenarioId);
            }//  end for

            ado.clearParameters();
            ado.AddInputParameter<string>("scenIds", scenIds.ToString());
            ado.CmdType = CommandType.Text;
            ado.CmdText = "select ss.CaseCaseId\r\n" +
                          "          from cases.ScenarioSettings ss\r\n" +
                          "          where ss.CorpScenarioId in (" + scenIds.ToString() + ")  group by ss.CaseCaseId\r\n" +
                          "          order by ss.CaseCaseId;";

            if (multiScenCaseIds == null)
                multiScenCaseIds = new List<int>();

            ado.openConnection();
            ado.ExecuteReader();
            while (ado.Read())
            {
                multiScenCaseIds.Add(ado.GetInt32(0));
            }//  end while
            ado.closeConnection();
        }//  end loadGraphPrintCaseIds

        /// <summary>
        /// Opens one connection for the combined report's summary queries and static tables. A
        /// failure is rethrown wrapped, and the connection is closed in finally.
        /// </summary>
        private void executeOutputQueries(List<ScenarioRpt> scens, bool runEcon)
        {
            ado.clearParameters();
            ado.AddInputParameter<int>("dummy", 0);
            ado.CmdType = CommandType.Text;

            try
            {
                ado.openConnection();
                // The summary queries run before the static tables, on the same open connection.
                writeSummaryQueries();
                writeConstSpecialTables(scens, runEcon);
            }//  end try
            catch (Exception e)
            {
                throw new Exception("Processing the summary queries for the Multiple Scenario report failed.", e);
            }//  end catch
            finally
            {
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }//  end finally
        }//  end executeOutputQueries

        /// <summary>
        /// Runs, in order, each multi-scenario query that brt's summary builder collected during
        /// buildTotalQueries. It depends on executeOutputQueries having opened the connection.
        /// </summary>
        private void writeSummaryQueries()
        {
            for (int i = 0; i < brt.buildSummaryQuery.multiScenarioQueryList.Count; i++)
            {
                ado.CmdText = brt.buildSummaryQuery.multiScenarioQueryList[i].ToString();
                ado.ExecuteNonQuery();
                ado.CloseReader();
            }//  end for
        }//  end writeSummaryQueries

        /// <summary>
        /// Sends the per-scenario report ids and multipliers as parallel comma-separated strings,
        /// together with the combined id, the grouping option as an int and the economics flag. For
        /// example, ids [41, 42, 50] with multipliers [1, 0.5, 0] send "41, 42" and "1, 0.5".
        /// </summary>
        private void writeConstSpecialTables(List<ScenarioRpt> scens, bool runEcon)
        {
            StringBuilder rptIds = primeReportIdParameter();
            StringBuilder multipliers = primeMultiplierParameter(scens);

            ado.clearParameters();
            ado.AddInputParameter<string>("inRptIds", rptIds.ToString());
            ado.AddInputParameter<int>("inMultirptId", multiScenRptId);
            ado.AddInputParameter<int>("inGroupOption", (int)scenarioGrpOption);
            ado.AddInputParameter<string>("inMultipliers", multipliers.ToString());
            ado.AddInputParameter<bool>("inRunEcon", runEcon);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "phdReports.rptDataMulti.writeStaticTables";

            ado.ExecuteNonQuery();
            ado.CloseReader();
            ado.clearParameters();
        }//  end writeConstSpecialTables

        /// <summary>
        /// Joins every report id except the last (combined) one with ", ".
        /// </summary>
        private StringBuilder primeReportIdParameter()
        {
            StringBuilder rptIds = new StringBuilder();

            for (int i = 0; i < multiScenRptIdList.Count - 1; i++)
            {
                if (rptIds.Length > 0)
                    rptIds.Append(", ");
                rptIds.Append(multiScenRptIdList[i].ToString());
            }//  end for

            return rptIds;
        }//  end primeReportIdParameter

        /// <summary>
        /// Joins every multiplier except the last entry's. This assumes scens ends with the
        /// combined entry, as the multi-scenario writers arrange.
        /// </summary>
        private StringBuilder primeMultiplierParameter(List<ScenarioRpt> scens)
        {
            StringBuilder multipliers = new StringBuilder();

            for (int i = 0; i < scens.Count - 1; i++)
            {
                if (multipliers.Length > 0)
                    multipliers.Append(", ");
                multipliers.Append(scens[i].Multiplier.ToString());
            }//  end for

            return multipliers;
        }//  end primeMultiplierParameter

        /// <summary>
        /// Writes a report limited to caseIds. It copies them to selectedCases, builds printTable
        /// from the matching rows, creates the control record and report tables, then queues the
        /// job. It returns -1 for null or empty ids, or when no matching row has ExcludeSum = 0 and
        /// this is not a current-case report; it throws when the control record cannot be created.
        /// </summary>
        internal int WriteSelectedReport(List<int> caseIds, int scenarioId, int rptNamesId, ReportDetinations rptDestination, int conventionId,
                                         int currencyId, string currencyPrefix, bool isMultiScen, bool currentCase = false,
                                         ReportCaseSums rcs = ReportCaseSums.CasesAndSummaries, string rptName = "")
        {
            int reportId;

            if (caseIds == null || caseIds.Count <= 0)
                return -1;

            // Example: one id gives a single-case report, and two or more ids do not.
            if (caseIds.Count == 1)
                singleCase = true;
            else
                singleCase = false;

            selectedCases = new List<int>();
            for (int i = 0; i < caseIds.Count; i++)
            {
                selectedCases.Add(caseIds[i]);
            }//  end for

            reportDestination = rptDestination;
            // Keeps only current-list rows whose CaseCaseId is among the ids, so ids that are not
            // in the list are dropped without notice.
            printTable = BuildPrintTable(0);

            // A current-case report goes ahead even when every matching row is excluded from sums.
            if (!currentCase && printTable.Select("ExcludeSum = 0").Length == 0)
                return -1;

            currentCaseOnly = currentCase;

            reportId = AddReportToRun(rptNamesId, singleCase, currencyId, conventionId, currencyPrefix, rptName, scenarioId);
            if (reportId <= 0)
                throw new Exception("Unable to create Report Control record.");

            reportCaseSums = rcs;
            // Passes printTable explicitly so that the report tables cover only the selected rows.
            ProcessReport(rptNamesId, reportId, rptDestination, printTable);

            // When any total had sums, the selected ids are sent to rptData.ClearSelectedSummaries
            // for this report.
            if (summariesActive && !currentCaseOnly)
                CleanSelectedSummaries(caseIds, reportId);

            if (caseListReports == null)
                caseListReports = new List<CaseListRpt>();

            AddReportToList(rptDestination, reportId, rptNamesId, currentCase, rcs, true, isMultiScen);

            // Current-case reports have all their sums removed on the server, and only after the
            // job has been queued.
            if (currentCaseOnly)
                removeAllSums(reportId);

            return reportId;
        }//  end WriteSelectedReport

        /// <summary>
        /// Removes all sum rows of a report. Failures go only to Trace, and the connection is
        /// closed in finally even when a caller had opened it.
        /// </summary>
        private void removeAllSums(int reportId)
        {
            ado.clearParameters();
            ado.AddInputParameter<int>("inRptId", reportId);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "phdReports.rptData.removeAllSums";

            try
            {
                if (ado.State != ConnectionState.Open)
                    ado.openConnection();

                ado.ExecuteNonQuery();
            }//  end try
            catch (Exception e)
            {
                Trace.WriteLine("Phdwin report error " + e.Message);
            }//  end catch
            finally
            {
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }//  end finally
        }//  end removeAllSums

        /// <summary>
        /// Writes a report for every row of the current list. It returns -1 when no row has
        /// ExcludeSum = 0 and throws when the control record cannot be created.
        /// </summary>
        internal int WriteReport(int rptNamesId, ReportDetinations rptDestination, int conventionId, int currencyId, string currencyPrefix,
                                 bool isMultiScen, ReportCaseSums rcs = ReportCaseSums.CasesAndSummaries, string theme = "PRIVARA.Default", string rptName = "")
        {
            bool oneCase = true;

            selectedReport = false;

            if (caseListTable.CaseListTable.Select("ExcludeSum = 0").Length == 0)
                return -1;

            reportDestination = rptDestination;

            if (caseListTable.CaseListTable.Rows.Count <= 0)
                return 0;

            // oneCase stays true only for a list with exactly one row.
            if (caseListTable.CaseListTable.Rows.Count > 1)
                oneCase = false;

            currentCaseOnly = false;
            reportCaseSums = rcs;

            int reportId = AddReportToRun(rptNamesId, oneCase, currencyId, conventionId, currencyPrefix, rptName, currentScenarioId);
            if (reportId <= 0)
                throw new Exception("Unable to create Report Control record.");

            ProcessReport(rptNamesId, reportId, rptDestination, null);

            if (caseListReports == null)
                caseListReports = new List<CaseListRpt>();

            AddReportToList(rptDestination, reportId, rptNamesId, false, rcs, false, isMultiScen);

            return reportId;
        }//  end WriteReport

        /// <summary>
        /// Same steps as WriteReport, used for multi-scenario writes. A scenarioId of zero or below
        /// marks the report as multiScenRptId before ProcessReportMulti, which needs that id to
        /// build the combined tables instead of a case list. multiScenReportActive is set even when
        /// the method returns early.
        /// </summary>
        internal int WriteReportMulti(int rptNamesId, ReportDetinations rptDestination, int conventionId, int currencyId, string currencyPrefix,
                                      int scenarioId, ReportCaseSums rcs = ReportCaseSums.CasesAndSummaries, string theme = "PRIVARA.Default", string rptName = "")
        {
            bool oneCase = true;

            multiScenReportActive = true;

            if (caseListTable.CaseListTable.Select("ExcludeSum = 0").Length == 0)
                return -1;

            reportDestination = rptDestination;

            if (caseListTable.CaseListTable.Rows.Count <= 0)
                return 0;

            if (caseListTable.CaseListTable.Rows.Count > 1)
                oneCase = false;

            currentCaseOnly = false;
            reportCaseSums = rcs;

            int reportId = AddReportToRun(rptNamesId, oneCase, currencyId, conventionId, currencyPrefix, rptName, scenarioId);
            if (reportId <= 0)
                throw new Exception("Unable to create Report Control record.");

            if (scenarioId <= 0)
                multiScenRptId = reportId;

            ProcessReportMulti(rptNamesId, reportId, rptDestination, null);

            if (caseListReports == null)
                caseListReports = new List<CaseListRpt>();

            AddReportToList(rptDestination, reportId, rptNamesId, false, rcs, false, true);

            return reportId;
        }//  end WriteReportMulti

        /// <summary>
        /// Queues a CaseListRpt carrying this instance, the report settings, and the current
        /// BreakPointValue and summariesActive. For multi-scenario runs it also snapshots the
        /// scenario id, a copy of printTable and a copy of selectedCases, because the next scenario
        /// overwrites those fields before the job runs.
        /// </summary>
        private void AddReportToList(ReportDetinations rptDestination, int reportId, int rptNamesId, bool currentCase, ReportCaseSums rcs,
                                     bool selectedRpt, bool isMultiScen)
        {
            if (caseListReports == null)
                caseListReports = new List<CaseListRpt>();

            CaseListRpt rpt = new CaseListRpt(this, rcs, rptDestination, reportId, rptNamesId, currentScenarioId, 0, summariesActive,
                                              "PRIVARA.Default", currentCase, BreakPointValue, selectedRpt);

            if (isMultiScen)
            {
                rpt.scenarioCaseData = new multScenData();
                rpt.scenarioCaseData.ScenarioId = currentScenarioId;
                // printTable has been set by ProcessReport or ProcessReportMulti on each path that
                // reaches here.
                rpt.scenarioCaseData.printTable = printTable.Copy();
                rpt.scenarioCaseData.selectedCases = new List<int>();
                if (selectedCases != null)
                {
                    for (int i = 0; i < selectedCases.Count; i++)
                    {
                        rpt.scenarioCaseData.selectedCases.Add(selectedCases[i]);
                    }//  end for
                }//  end if
                // Jobs get the shared instance's reload callback, not this instance's.
                rpt.scenarioCaseData.resortCaseList = instance.SetReload;
            }//  end if

            caseListReports.Add(rpt);
        }//  end AddReportToList

        /// <summary>
        /// Writes this report's tables in the reports database, each named with the report id, for
        /// example ReportBreakPoints_41. The case list goes through BuildReportClTable, followed by
        /// break points, subtotals, case rows, blind labels, summaries, subtotal summaries and
        /// conventions. FillBreakPointIdTable must run before FillReportIdTable, which looks up
        /// break-point rows and rebuilds the summaryTable that writeSummariesTable inserts.
        /// </summary>
        private void ProcessReport(int rptNamesId, int reportId, ReportDetinations rptDestination, DataTable inputTable = null)
        {
            ReportNamesClass rnc = ReportNamesClass.ReportNamesClassInstance;
            IPhdAdo rptAdo;
            DataTable reportIdTable;
            int brkPointCaseId;

            // Whole-list reports pass no table and print the live list. Selected reports pass
            // their filtered copy.
            if (inputTable == null)
                printTable = caseListTable.CaseListTable;
            else
                printTable = inputTable;

            GetRptDatabaseName();
            reportDestination = rptDestination;

            reportIdTable = CreateReportIdTable();
            // A separate data-access object does the bulk inserts, apart from this instance's ado.
            rptAdo = phdSqlDalCl.CreatePhdSqlDal(false, "");

            // Builds brt for this report. reportIdTable has no rows yet; it is filled and inserted
            // further down.
            BuildReportClTable(reportId, reportIdTable, rptNamesId);

            breakPointTable = CreateBreakPointIdTable();
            brkPointCaseId = FillBreakPointIdTable(ref breakPointTable);
            rptAdo.bulkInsert(RptDabaseName + "phdRpt.ReportBreakPoints_" + reportId.ToString(), breakPointTable, false);

            subTotalTable = CreateSubTotalIdTable();
            // When subtotals are hidden, FillDisplayTables has emptied SubTotals, so the copy in
            // hiddenSubTotals is what gets written.
            if (sortOrder.NoSubTotals)
            {
                formatUnknown.removeUnknown(ref hiddenSubTotals);
                rptAdo.bulkInsert(RptDabaseName + "phdRpt.ReportSubTotals_" + reportId.ToString(), hiddenSubTotals, false);
            }
            else
            {
                formatUnknown.removeUnknown(ref SubTotals);
                rptAdo.bulkInsert(RptDabaseName + "phdRpt.ReportSubTotals_" + reportId.ToString(), SubTotals, false);
            }//  end else

            // Must be set before AddReportToList, which hands the value to the queued job.
            BreakPointValue = brkPointCaseId;
            FillReportIdTable(ref reportIdTable, reportId, brkPointCaseId, printTable);
            rptAdo.bulkInsert(RptDabaseName + "phdRpt.ReportCaseList_" + reportId.ToString(), reportIdTable, false);

            SaveBlindLabels(rptAdo, reportId);
            writeSummariesTable(reportId, ref summaryTable, rptAdo);
            writeSubTotalSummaries(reportId);

            subTotalTable.Rows.Clear();
            fillConventionsAndUnits(reportId);

            // Graph rows are added only when the report definition shows graphs.
            if (rnc.getById(rptNamesId).ShowGraphs)
                insertRptPrintGraph(rptNamesId, reportId, currentScenarioId);
        }//  end ProcessReport

        private void removeUnknown(DataTable dt)
        {
            int ndx = dt.Columns.IndexOf("ActualValue");

            for (int i = 0; i < SubTotals.Rows.Count; i++)
            {
                if (SubTotals.Rows[i].Field<string>(ndx) == "'Unknown'")
                    SubTotals.Rows[i].SetField<string>(ndx, "''");
            }//  end for
        }//  end removeUnknown

        /// <summary>
        /// Multi-scenario version of ProcessReport. For the combined report id it builds combined
        /// tables through BuildReportClMultiTable and inserts no case list; for other ids it
        /// inserts the case list only. Break points are computed because FillReportIdTable reads
        /// them, but they are not inserted here, and graph rows are added only for the Separate and
        /// SummedSeparate grouping options.
        /// </summary>
        private void ProcessReportMulti(int rptNamesId, int reportId, ReportDetinations rptDestination, DataTable inputTable = null)
        {
            IPhdAdo rptAdo;
            DataTable reportIdTable;
            ReportNamesClass rnc = ReportNamesClass.ReportNamesClassInstance;
            int brkPointCaseId;

            if (inputTable == null)
                printTable = caseListTable.CaseListTable;
            else
                printTable = inputTable;

            GetRptDatabaseName();
            reportDestination = rptDestination;

            reportIdTable = CreateReportIdTable();
            rptAdo = phdSqlDalCl.CreatePhdSqlDal(false, "");

            // The combined report is recognised by comparing its id with multiScenRptId, which
            // WriteReportMulti has set beforehand.
            if (reportId == multiScenRptId)
                BuildReportClMultiTable(reportId, rptNamesId, scenarioGrpOption, multiScenRptIdList);
            else
                BuildReportClTable(reportId, reportIdTable, rptNamesId);

            breakPointTable = CreateBreakPointIdTable();
            brkPointCaseId = FillBreakPointIdTable(ref breakPointTable);
            subTotalTable = CreateSubTotalIdTable();

            BreakPointValue = brkPointCaseId;
            // Also resets summariesActive and rebuilds summaryTable, even though this path does
            // not insert the summaries.
            FillReportIdTable(ref reportIdTable, reportId, brkPointCaseId, printTable);

            if (multiScenRptId != reportId)
                rptAdo.bulkInsert(RptDabaseName + "phdRpt.ReportCaseList_" + reportId.ToString(), reportIdTable, false);

            subTotalTable.Rows.Clear();
            fillConventionsAndUnits(reportId);

            if (scenarioGrpOption == ScenarioGroupOption.Separate || scenarioGrpOption == ScenarioGroupOption.SummedSeparate)
            {
                if (rnc.getById(rptNamesId).ShowGraphs)
                    insertRptPrintGraph(rptNamesId, reportId, currentScenarioId);
            }//  end if
        }//  end ProcessReportMulti

        /// <summary>
        /// Registers the report's graphs for a scenario. The label is currentScenarioLabel, or the
        /// user's label when that is null. The connection is opened only when needed, and a failure
        /// is rethrown with the server message appended to the text, with no inner exception.
        /// </summary>
        private void insertRptPrintGraph(int reportNamesId, int rptId, int scenarioId)
        {
            bool closeIt = false;

            ado.clearParameters();
            ado.AddInputParameter<int>("inScenId", scenarioId);
            if (currentScenarioLabel == null)
                ado.AddInputParameter<string>("inScenLabel", currentUser.ScenarioLabel);
            else
                ado.AddInputParameter<string>("inScenLabel", currentScenarioLabel);
            ado.AddInputParameter<int>("inReportNamesId", reportNamesId);
            ado.AddInputParameter<int>("inRptId", rptId);
            ado.AddInputParameter<string>("inDbname", phdSqlDalCl.GetDefaultConnStr().DataBaseLabel);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "phdReports.rptMeta.insert_graphPrint";

            try
            {
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                    closeIt = true;
                }//  end if

                ado.ExecuteNonQuery();
            }//  end try
            catch (Exception e)
            {
                throw new Exception("updating the list of graphs to be printed failed.  Server Error -> " + e.Message);
            }//  end catch
            finally
            {
                if (closeIt && ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }//  end finally
        }//  end insertRptPrintGraph

        /// <summary>
        /// Asks the server to build the conventions-and-units table for the report; the id is sent
        /// as a string. It opens the connection only when needed and wraps failures.
        /// </summary>
        private void fillConventionsAndUnits(int rptId)
        {
            bool closeIt = false;

            ado.clearParameters();
            ado.AddInputParameter<string>("inRptId", rptId.ToString());
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "phdReports.rptMeta.fillConventionsUnits";

            try
            {
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                    closeIt = true;
                }//  end if

                ado.ExecuteNonQuery();
            }//  end try
            catch (Exception e)
            {
                throw new Exception("Creating the Convention and Units table failed.", e);
            }//  end catch
            finally
            {
                if (closeIt && ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }//  end finally
        }//  end fillConventionsAndUnits

        /// <summary>
        /// Sends the selected case ids as a table-valued parameter of type RptData.CaseIdType, with
        /// one int column and one row per id in the order given, so that the selected summaries are
        /// cleared for the report.
        /// </summary>
        private void CleanSelectedSummaries(List<int> idList, int rptId)
        {
            bool closeIt = false;
            DataTable idTable = new DataTable();
            DataColumn dc = new DataColumn("caseId", System.Type.GetType("System.Int32"));
            idTable.Columns.Add(dc);

            DataRow dr;
            for (int i = 0; i < idList.Count; i++)
            {
                dr = idTable.NewRow();
                dr[0] = idList[i];
                idTable.Rows.Add(dr);
            }//  end for

            ado.clearParameters();
            ado.AddInputParameter<string>("inRptId", rptId.ToString());
            ado.AddTableParameterByType("@inTable", "RptData.CaseIdType", idTable);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "rptData.ClearSelectedSummaries";

            try
            {
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                    closeIt = true;
                }//  end if

                ado.ExecuteNonQuery();
            }//  end try
            catch (Exception e)
            {
                throw new Exception("Unable to Clean Selected Summaries from the report.", e);
            }//  end catch
            finally
            {
                if (closeIt && ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }//  end finally
        }//  end CleanSelectedSummaries

        /// <summary>
        /// Fills and bulk-inserts the blind labels. The first row is the grand total (id 0, parent
        /// -1, with count and label from TotalBlind), followed by one row per Blinds row. Every row
        /// is marked suppressed when TotalThreshold &gt; 0, and NumberOfNodes is -1 unless
        /// suppression is on, in which case it comes from the Blinds NumberNodes column.
        /// </summary>
        private void SaveBlindLabels(IPhdAdo ado, int rptId)
        {
            DataRow dr;
            bool suppress = false;

            if (sortOrder.TotalThreshold > 0)
                suppress = true;

            dr = BlindLabels.NewRow();
            dr[0] = 0;
            dr[1] = -1;
            dr[2] = TotalBlind.Rows[0].Field<int>(1);
            dr[3] = TotalBlind.Rows[0].Field<string>(2);
            dr[4] = TotalBlind.Rows[0].Field<bool>(5);
            dr[5] = suppress;
            dr[6] = -1;
            BlindLabels.Rows.Add(dr);

            for (int i = 0; i < Blinds.Rows.Count; i++)
            {
                dr = BlindLabels.NewRow();
                dr[0] = Blinds.Rows[i].Field<long>(0);
                dr[1] = Blinds.Rows[i].Field<long>(1);
                dr[2] = Blinds.Rows[i].Field<int>(2);
                dr[3] = Blinds.Rows[i].Field<string>(3);
                dr[4] = Blinds.Rows[i].Field<bool>(7);
                dr[5] = suppress;
                if (!suppress)
                    dr[6] = -1;
                else
                    dr[6] = Blinds.Rows[i].Field<int>(9);
                BlindLabels.Rows.Add(dr);
            }//  end for

            if (BlindLabels.Rows.Count > 0)
                ado.bulkInsert(RptDabaseName + "phdRpt.BlindLabels_" + rptId.ToString(), BlindLabels, false);

            // Clears the rows so that the next report on this instance starts with an empty
            // staging table.
            BlindLabels.Rows.Clear();
        }//  end SaveBlindLabels

        /// <summary>
        /// Returns a detached table with the list's schema, holding the current list's rows whose
        /// CaseCaseId is in selectedCases. Rows come in the order DataTable.Select returns them,
        /// which need not follow selectedCases.
        /// </summary>
        internal DataTable BuildPrintTable(int ndx = 0)
        {
            DataRow[] selRows;
            StringBuilder ids = new StringBuilder();
            int colCount;
            DataTable dt;
            DataRow dr;

            for (int i = 0; i < selectedCases.Count; i++)
            {
                if (ids.Length > 0)
                    ids.Append(", ");
                ids.Append(selectedCases[i].ToString());
            }//  end for

            dt = caseListTable.CaseListTable.Clone();
            colCount = dt.Columns.Count;

            // Values are copied column by column into new rows, because a DataRow can belong to
            // only one table.
            selRows = caseListTable.CaseListTable.Select("CaseCaseId in (" + ids.ToString() + ")");
            for (int i = 0; i < selRows.Length; i++)
            {
                dr = dt.NewRow();
                for (int j = 0; j < colCount; j++)
                {
                    dr[j] = selRows[i][j];
                }//  end for
                dt.Rows.Add(dr);
            }//  end for

            return dt;
        }//  end BuildPrintTable

        /// <summary>
        /// For each subtotal adapter it inserts an into-clause naming
        /// phdRpt.TempSubTotals_&lt;index&gt;_&lt;reportId&gt; before "from", and an extra
        /// cc.caseCaseid column before "order by". It throws when either keyword is missing or sits
        /// at the very start of the text.
        /// </summary>
        private void WriteSubTotalCases(int reportId)
        {
            int pos;
            string intoClause;
            SqlDataAdapter[] adapters = caseListTable.SubTotalAdapters;
            DataTable[] tables = caseListTable.SubTotalTables;
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < tables.Length; i++)
            {
                sb.Append(adapters[i].SelectCommand);
                pos = sb.ToString().IndexOf("from");
                if (pos <= 0)
                    throw new Exception("Badly formatted Select statement the report will not contain Sub-Totals.");

                intoClause = ", cc.caseCaseid into phdRpt.TempSubTotals_" + i.ToString() + "_" + reportId.ToString() + " ";
                sb.Insert(pos, intoClause);

                pos = sb.ToString().IndexOf("order by");
                if (pos <= 0)
                    throw new Exception("Badly formatted Select statement the report will not contain Sub-Totals.");

                sb.Insert(pos, ", cc.caseCaseid ");
            }//  end for
        }//  end WriteSubTotalCases

        /// <summary>
        /// Stores the report's guid in the static reportGuid and restarts the dependency helper.
        /// Each call makes a new run guid.
        /// </summary>
        public static void StartReports(int rptId, int rptNamesId, Guid rptGuid)
        {
            string runGuid = Guid.NewGuid().ToString();
            reportGuid = rptGuid;
            StartPhdReports(0, 0, rptGuid.ToString(), runGuid);
        }//  end StartReports

        /// <summary>
        /// Reads CaseDeleteOn from the current user's registry, defaulting to 1. When it is 1 and
        /// the database has a usable Service Broker, startDepend becomes 0. The helper process is
        /// then killed, and started again only if startDepend is still 1. For example, a stored 0
        /// kills the helper and does not restart it.
        /// </summary>
        private static void StartPhdReports(int reportNamesId, int reportId, string rptGuid, string runGuid)
        {
            int startDepend = 1;
            DbPermissions perms;
            PhdSqlConnStrCl connStr = phdSqlDalCl.GetDefaultConnStr();

            object regValue = Registry.GetValue("HKEY_CURRENT_USER\\Software\\PRIVARA Consultants\\PHD", "CaseDeleteOn", 1);
            // A missing value falls back to 1. A value that does not parse as an int makes
            // int.Parse throw.
            startDepend = int.Parse((regValue ?? 1).ToString());

            if (startDepend == 1)
            {
                // Permissions are checked with Windows authentication, or with the connection's
                // SQL credentials when integrated security is off.
                if (connStr.IntegratedSecurity)
                    perms = new DbPermissions(connStr.SrvLabel, connStr.DataBaseLabel);
                else
                    perms = new DbPermissions(connStr.SrvLabel, connStr.DataBaseLabel, connStr.UserName, connStr.PassW);

                if (perms.IsBrokerEnabled() == ServiceBrokerEnum.IsEnabled && perms.CheckServiceBroker() != ServiceBrokerEnum.AttemptFailed)
                    startDepend = 0;
            }//  end if

            SqlDependCtrl.KillSqlDepend();

            if (startDepend == 1)
                SqlDependCtrl.startSql_Depend(connStr);
        }//  end StartPhdReports

        /// <summary>
        /// Starts the helper process with the given connection settings.
        /// </summary>
        private static void startSql_Depend(PhdSqlConnStrCl cstr)
        {
            SqlDependCtrl.startSql_Depend(cstr);
        }//  end startSql_Depend

        /// <summary>
        /// Kills the first process found with the helper's name, if there is one; any further
        /// matches keep running.
        /// </summary>
        public static void KillSqlDepend()
        {
            Process[] procs = Process.GetProcessesByName("sql_depend");
            if (procs.Length != 0)
                procs[0].Kill();
        }//  end KillSqlDepend

        /// <summary>
        /// Releases the static mutex once and clears it, so a second call does nothing.
        /// </summary>
        public void KillReports()
        {
            if (deleteMutex != null)
            {
                deleteMutex.release(true);
                deleteMutex = null;
            }//  end if
        }//  end KillReports

        /// <summary>
        /// Inserts a report-control record and returns its new id; callers treat anything at or
        /// below zero as failure. ReportType is 1 for Data_Only and otherwise stays at the struct
        /// default. It reads reportDestination, which each caller in this class sets first.
        /// </summary>
        private int AddReportToRun(int reportNamesId, bool singleCase, int CurrencyId, int ConventionId, string currencyPrefix, string rptName, int scenarioId)
        {
            PhdSqlConnStrCl connStr = phdSqlDalCl.GetDefaultConnStr();
            ReportControlStruc rcs = new ReportControlStruc();
            ReportControlClass rcc = new ReportControlClass("PhdReports", "PhdReports");

            rcs.ReportNamesId = reportNamesId;
            rcs.ReportControlId = -1;
            rcs.UserId = currentUser.CurrentUserId;
            rcs.ReportName = rptName;
            rcs.CorpScenarioId = scenarioId;
            rcs.Status = RecordStatus.Clean;
            rcs.SingleCase = singleCase;
            rcs.OriginalDatabase = connStr.DataBaseLabel;
            rcs.CurrencyId = CurrencyId;
            rcs.ConventionId = ConventionId;
            rcs.CurrencyPrefix = currencyPrefix;

            if (reportDestination == ReportDetinations.Data_Only)
                rcs.ReportType = 1;

            rcs.ReportControlId = rcc.AddReport(rcs);
            int ret = rcs.ReportControlId;

            GetReportDestination("tables");

            return ret;
        }//  end AddReportToRun

        /// <summary>
        /// Fills dt with the report's rows in print order and rebuilds summaryTable. The grand
        /// total and its subtotals may come first. Then, for each Blinds row, come its group row,
        /// its subtotals, its summary membership and its cases, and the grand total may come last.
        /// sortId is a running number passed by ref, so every helper numbers its rows after the
        /// previous ones: a top grand total with one subtotal, then a group with two cases, gives
        /// sortIds 1 to 5.
        /// </summary>
        public void FillReportIdTable(ref DataTable dt, int reportId, int brkPointCaseId, DataTable pTable = null)
        {
            int sortId = 1;
            long blindId;
            DataRow[] caseRows;
            DataTable sourceTable;
            int grandTotalId;
            bool onTop;

            if (pTable == null)
                sourceTable = caseListTable.CaseListTable;
            else
                sourceTable = pTable;

            // An empty or null scenario label falls back to the user's current label.
            if (currentScenarioLabel == null || currentScenarioLabel == string.Empty)
                rptScenLabel = CurrentUserClass.Instance.ScenarioLabel;
            else
                rptScenLabel = currentScenarioLabel;

            // Reset here, then set again by CheckGtToTop, by any group with IsSum and by
            // CheckBlindRowToBottom.
            summariesActive = false;
            summaryTable = CreateSummaryIdTable();

            AddGrandTotal gtPlace = CheckGtToTop();
            if (gtPlace == AddGrandTotal.addToTop)
            {
                // Returns 0 or 1, the break-point id it used, so that AddToSummaryTable looks up
                // the same row.
                grandTotalId = AddGrandTotalToReportId(ref dt, reportId, sortId, true, brkPointCaseId);
                sortId++;
                AddSubTotalRowToOutput(reportId, ref sortId, 0L, ref dt, true);
                AddToSummaryTable(grandTotalId);
            }//  end if

            blindId = 0L;
            for (int i = 0; i < Blinds.Rows.Count; i++)
            {
                blindId = Blinds.Rows[i].Field<long>(0);
                // Column 5 of Blinds is IsSum. Any group with sums turns summary output on.
                if (Blinds.Rows[i].Field<bool>(5))
                    summariesActive = true;

                onTop = true;
                // A group's totals go below it only when it has sums and its location text lacks
                // "Top". Current-case reports always keep the default here.
                if (CheckBlindRowToBottom(i))
                    onTop = false;

                AddBlindRowToOutput(reportId, ref sortId, blindId, ref dt, onTop);
                AddSubTotalRowToOutput(reportId, ref sortId, blindId, ref dt, onTop);
                AddParentBlindCasesToSummary(blindId);

                // Case rows come from sourceTable, so selected reports include only their selected
                // cases under each group.
                caseRows = sourceTable.Select("BlindId = " + blindId.ToString());
                for (int j = 0; j < caseRows.Length; j++)
                {
                    AddCaseToOutput(ref dt, reportId, ref sortId, j, caseRows);
                }//  end for
            }//  end for

            if (gtPlace == AddGrandTotal.addToBottom)
            {
                grandTotalId = AddGrandTotalToReportId(ref dt, reportId, sortId, true, brkPointCaseId);
                AddSubTotalRowToOutput(reportId, ref sortId, blindId, ref dt, true);
                AddToSummaryTable(grandTotalId);
            }//  end if
        }//  end FillReportIdTable

        /// <summary>
        /// Adds one case row: the case id goes into both CaseId and ReportRunCaseId, TotalOnTop is
        /// false and NumberCases is 1. The break point is 0 when the list has a single Blinds row,
        /// otherwise the case's BlindId. sortId then moves on by one.
        /// </summary>
        private void AddCaseToOutput(ref DataTable dt, int reportId, ref int sortId, int ndx, DataRow[] caseRows)
        {
            DataRow dr;
            bool noBlinds = false;

            if (Blinds.Rows.Count == 1)
                noBlinds = true;

            dr = dt.NewRow();
            dr.SetField<int>(0, reportId);
            dr.SetField<int>(1, sortId);
            dr.SetField<int>(2, caseRows[ndx].Field<int>(0));
            dr.SetField<int>(3, caseRows[ndx].Field<int>(0));
            if (noBlinds)
                dr.SetField<long>(4, 0L);
            else
                dr.SetField<long>(4, caseRows[ndx].Field<long>(caseListTable.BlindIdColumnPos));
            dr.SetField<bool>(5, false);
            dr.SetField<int>(6, 1);
            dr.SetField<string>(9, rptScenLabel);

            sortId = sortId + 1;
            dt.Rows.Add(dr);
        }//  end AddCaseToOutput

        /// <summary>
        /// Adds one row for each subtotal whose BreakPointId equals blindId, taken from
        /// hiddenSubTotals when subtotals are hidden. Each row uses the subtotal's ReportRunCaseId
        /// (column 7) for both case ids and carries the group's case count: TotalBlind's for
        /// blindId 0, otherwise that Blinds row's Total.
        /// </summary>
        private void AddSubTotalRowToOutput(int reportId, ref int sortId, long blindId, ref DataTable dt, bool onTop)
        {
            DataRow[] subRows;
            DataRow dr;
            int runCaseId;
            int numberCases = -1;

            if (blindId == 0L)
                numberCases = TotalBlind.Rows[0].Field<int>(1);
            else
                numberCases = Blinds.Select("BlindId = " + blindId.ToString())[0].Field<int>(2);

            if (sortOrder.NoSubTotals)
                subRows = hiddenSubTotals.Select("BreakPointId = " + blindId.ToString());
            else
                subRows = SubTotals.Select("BreakPointId = " + blindId.ToString());

            for (int i = 0; i < subRows.Length; i++)
            {
                dr = dt.NewRow();
                runCaseId = subRows[i].Field<int>(7);
                dr.SetField<int>(0, reportId);
                dr.SetField<int>(1, sortId);
                dr.SetField<int>(2, runCaseId);
                dr.SetField<int>(3, runCaseId);
                // Column 6 of SubTotals holds the break point, and column 3 holds the label copied
                // into the Label column.
                dr.SetField<long>(4, subRows[i].Field<long>(6));
                dr.SetField<bool>(5, onTop);
                dr.SetField<int>(6, numberCases);
                dr.SetField<long>(7, blindId);
                dr.SetField<string>(8, subRows[i].Field<string>(3));
                dr.SetField<string>(9, rptScenLabel);

                sortId = sortId + 1;
                dt.Rows.Add(dr);
            }//  end for
        }//  end AddSubTotalRowToOutput

        /// <summary>
        /// Adds the group row for blindId. Nothing is added when the break-point table has no such
        /// id, for example the single ungrouped Blinds row after FillBreakPointIdTable returned
        /// early. Column 1 of the break point is used as the run case id and column 3 as the case
        /// count, and deleteBlindId is -1.
        /// </summary>
        private void AddBlindRowToOutput(int reportId, ref int sortId, long blindId, ref DataTable dt, bool onTop)
        {
            DataRow[] brkRows = breakPointTable.Select("BreakPointId = " + blindId.ToString());
            if (brkRows.Length == 0)
                return;

            DataRow dr;
            int runCaseId = brkRows[0].Field<int>(1);

            dr = dt.NewRow();
            dr.SetField<int>(0, reportId);
            dr.SetField<int>(1, sortId);
            dr.SetField<int>(2, runCaseId);
            dr.SetField<int>(3, runCaseId);
            dr.SetField<long>(4, blindId);
            dr.SetField<bool>(5, onTop);
            dr.SetField<int>(6, brkRows[0].Field<int>(3));
            dr.SetField<long>(7, -1L);
            dr.SetField<string>(9, rptScenLabel);

            sortId = sortId + 1;
            dt.Rows.Add(dr);
        }//  end AddBlindRowToOutput

        /// <summary>
        /// Adds summary rows (break point, its sum case id, case id) for each case under blindId.
        /// When the group has children, collection starts at its first child and takes the
        /// following Blinds rows until one has a smaller parent id than that child's, so deeper
        /// descendants are included too. Without children, only the group's own cases are used.
        /// </summary>
        private void AddParentBlindCasesToSummary(long blindId)
        {
            List<long> blindIds = new List<long>();
            DataRow[] childBlinds, cases;
            long childBlindId;
            DataRow dr;
            DataRow[] brkRows = breakPointTable.Select("BreakPointId = " + blindId.ToString());

            if (brkRows.Length == 0)
                return;

            // The sum case id is the break point's column 1, the value FillBreakPointIdTable gave
            // this group.
            long sumCaseId = brkRows[0].Field<int>(1);

            childBlinds = Blinds.Select("ParentBlindId = " + blindId.ToString());
            if (childBlinds.Length != 0)
            {
                blindIds.Add(childBlinds[0].Field<long>(0));
                long parentId = childBlinds[0].Field<long>(1);
                // Example: group 2 whose children 3 and 4 are followed by grandchild 6 (parent 4)
                // and then group 5 (parent 1) collects groups 3, 4 and 6 and stops at 5. This
                // depends on Blinds rows being in tree order.
                for (int i = Blinds.Rows.IndexOf(childBlinds[0]) + 1; i < Blinds.Rows.Count; i++)
                {
                    if (parentId > Blinds.Rows[i].Field<long>(1))
                        break;
                    blindIds.Add(Blinds.Rows[i].Field<long>(0));
                }//  end for
            }
            else
                blindIds.Add(blindId);

            for (int i = 0; i < blindIds.Count; i++)
            {
                childBlindId = blindIds[i];
                // Cases are read from the live case list table, not from the print table.
                cases = caseListTable.CaseListTable.Select("BlindId = " + childBlindId.ToString());
                for (int j = 0; j < cases.Length; j++)
                {
                    dr = summaryTable.NewRow();
                    dr[0] = blindId;
                    dr[1] = sumCaseId;
                    dr[2] = cases[j].Field<int>(0);
                    summaryTable.Rows.Add(dr);
                }//  end for
            }//  end for
        }//  end AddParentBlindCasesToSummary

        /// <summary>
        /// Returns at once when the subtotal table in use (hiddenSubTotals when subtotals are
        /// hidden) has no rows.
        /// </summary>
        private void AddSubtotalCasesToSummary(long blindId)
        {
            List<long> blindIds = new List<long>();

            if (sortOrder.NoSubTotals)
            {
                if (hiddenSubTotals == null || hiddenSubTotals.Rows.Count <= 0)
                    return;
            }
            else if (SubTotals.Rows.Count <= 0)
                return;

            DataRow[] subRows, cases;
            long childBlindId;
            DataRow dr;
            long sumCaseId = breakPointTable.Select("BreakPointId = " + blindId.ToString())[0].Field<int>(1);

            if (sortOrder.NoSubTotals)
                subRows = hiddenSubTotals.Select("BreakPointId = " + blindId.ToString());
            else
                subRows = SubTotals.Select("BreakPointId = " + blindId.ToString());

            if (subRows.Length != 0)
            {
                blindIds.Add(subRows[0].Field<long>(6));
                long parentSubId = subRows[0].Field<int>(2);
                int start;
                if (sortOrder.NoSubTotals)
                    start = hiddenSubTotals.Rows.IndexOf(subRows[0]);
                else
                    start = SubTotals.Rows.IndexOf(subRows[0]);

                for (int i = start + 1; i < Blinds.Rows.Count; i++)
                {
                    if (parentSubId < Blinds.Rows[i].Field<int>(2))
                        break;
                    blindIds.Add(Blinds.Rows[i].Field<long>(6));
                }//  end for
            }
            else
                blindIds.Add(blindId);

            for (int i = 0; i < blindIds.Count; i++)
            {
                childBlindId = blindIds[i];
                cases = caseListTable.CaseListTable.Select("BlindId = " + childBlindId.ToString());
                for (int j = 0; j < cases.Length; j++)
                {
                    dr = summaryTable.NewRow();
                    dr[0] = blindId;
                    dr[1] = sumCaseId;
                    dr[2] = cases[j].Field<int>(0);
                    summaryTable.Rows.Add(dr);
                }//  end for
            }//  end for
        }//  end AddSubtotalCasesToSummary

        /// <summary>
        /// Column 6 of Blinds is HasSubTotals.
        /// </summary>
        private bool CheckSubTotalsOn(int index)
        {
            bool ret = false;

            if (Blinds.Rows[index].Field<bool>(6))
                ret = true;

            return ret;
        }//  end CheckSubTotalsOn

        /// <summary>
        /// True when the group has sums and its location text does not contain "Bottom"; false for
        /// current-case reports. It sets summariesActive as a side effect whenever the group has
        /// sums.
        /// </summary>
        private bool CheckBlindRowToTop(int ndx)
        {
            bool ret = false;

            if (currentCaseOnly)
                return false;

            if (!Blinds.Rows[ndx].Field<bool>(5))
                ret = false;
            else
            {
                summariesActive = true;
                if (Blinds.Rows[ndx].Field<string>(4).Contains("Bottom"))
                    ret = false;
                else
                    ret = true;
            }//  end else

            return ret;
        }//  end CheckBlindRowToTop

        /// <summary>
        /// Mirror of CheckBlindRowToTop: true when the group has sums and its location text does
        /// not contain "Top". Example: "Totals on Bottom" gives true, and an empty location gives
        /// true when IsSum is set.
        /// </summary>
        private bool CheckBlindRowToBottom(int ndx)
        {
            bool ret = false;

            if (currentCaseOnly)
                return false;

            if (!Blinds.Rows[ndx].Field<bool>(5))
                ret = false;
            else
            {
                summariesActive = true;
                if (Blinds.Rows[ndx].Field<string>(4).Contains("Top"))
                    ret = false;
                else
                    ret = true;
            }//  end else

            return ret;
        }//  end CheckBlindRowToBottom

        /// <summary>
        /// Adds the grand-total row using break point 0's run case id, or break point 1's when 0 is
        /// missing, and returns the id it used. It throws when neither exists.
        /// </summary>
        private int AddGrandTotalToReportId(ref DataTable dt, int reportId, int sortId, bool onTop, int brkPointCaseId)
        {
            int ret = 0;
            DataRow dr;
            DataRow[] brkRows;
            int runCaseId = 0;

            brkRows = breakPointTable.Select("BreakPointId = 0");
            if (brkRows.Length == 0)
            {
                brkRows = breakPointTable.Select("BreakPointId = 1");
                ret = 1;
            }//  end if

            runCaseId = brkRows[0].Field<int>(1);

            dr = dt.NewRow();
            dr.SetField<int>(0, reportId);
            dr.SetField<int>(1, sortId);
            dr.SetField<int>(2, runCaseId);
            dr.SetField<int>(3, runCaseId);
            // A list with a single Blinds row is ungrouped, so the grand total uses break point 0;
            // otherwise it uses TotalBlind's own id.
            if (Blinds.Rows.Count == 1)
                dr.SetField<long>(4, 0L);
            else
                dr.SetField<long>(4, TotalBlind.Rows[0].Field<long>(0));
            dr.SetField<bool>(5, onTop);
            dr.SetField<int>(6, TotalBlind.Rows[0].Field<int>(1));
            dr.SetField<int>(7, -1);
            dr.SetField<string>(9, rptScenLabel);
            dt.Rows.Add(dr);

            return ret;
        }//  end AddGrandTotalToReportId

        /// <summary>
        /// Adds one summary row for each row of the live case list under the given break point,
        /// with its sum case id and label. SuppressTotals is true only when TotalThreshold is 1 and
        /// the break point's column 10 flag is set.
        /// </summary>
        private void AddToSummaryTable(long brkPointId)
        {
            DataRow[] brkRows = breakPointTable.Select("BreakPointId = " + brkPointId.ToString());
            DataRow dr;
            int sumCaseId = brkRows[0].Field<int>(1);

            for (int i = 0; i < caseListTable.CaseListTable.Rows.Count; i++)
            {
                dr = summaryTable.NewRow();
                dr[0] = brkPointId;
                dr[1] = sumCaseId;
                dr[2] = caseListTable.CaseListTable.Rows[i].Field<int>(0);
                dr[3] = brkRows[0].Field<string>(4);
                if (sortOrder.TotalThreshold == 1 && brkRows[0].Field<bool>(10))
                    dr[4] = true;
                else
                    dr[4] = false;
                summaryTable.Rows.Add(dr);
            }//  end for
        }//  end AddToSummaryTable

        /// <summary>
        /// Chooses where the grand total goes. Current-case reports get none. When the first sort
        /// field groups or only summaries are wanted, the total goes on top by default, and at the
        /// bottom when sums or first-level subtotals exist and TotalBlind's location text contains
        /// "Bottom". Otherwise no grand total row is added. summariesActive is set whenever
        /// TotalBlind IsSum is on, whatever the placement.
        /// </summary>
        private AddGrandTotal CheckGtToTop()
        {
            AddGrandTotal ret = AddGrandTotal.doNotAdd;

            if (currentCaseOnly)
                return ret;

            if (sortOrder.sortFields[0].GroupField || reportCaseSums == ReportCaseSums.SummariesOnly)
            {
                ret = AddGrandTotal.addToTop;
                if (TotalBlind.Rows[0].Field<bool>(4) || sortOrder.sortFields[0].SubTotalFields.Count > 0)
                {
                    if (TotalBlind.Rows[0].Field<string>(3).Contains("Bottom"))
                        ret = AddGrandTotal.addToBottom;
                    else
                        ret = AddGrandTotal.addToTop;
                }//  end if
            }//  end if

            if (TotalBlind.Rows[0].Field<bool>(4))
                summariesActive = true;

            return ret;
        }//  end CheckGtToTop

        /// <summary>
        /// True when the grand total has sums and its location text contains "Bottom"; false for
        /// current-case reports. It sets summariesActive when sums are on.
        /// </summary>
        private bool CheckGtToBottom()
        {
            if (currentCaseOnly)
                return false;

            bool ret;
            if (!TotalBlind.Rows[0].Field<bool>(4))
                ret = false;
            else
            {
                summariesActive = true;
                if (TotalBlind.Rows[0].Field<string>(3).Contains("Bottom"))
                    ret = true;
                else
                    ret = false;
            }//  end else

            return ret;
        }//  end CheckGtToBottom

        /// <summary>
        /// Schema comes from the report metadata rows for ReportSubTotals (see BuildIdTable).
        /// </summary>
        private DataTable CreateSubTotalIdTable()
        {
            return BuildIdTable("ReportSubTotals");
        }

        /// <summary>
        /// Column order matters. The row builders set fields by index (0 ReportId through 9
        /// Scenario), and the bulk insert maps these columns to the report's case-list table.
        /// </summary>
        public DataTable CreateReportIdTable()
        {
            DataTable dt = new DataTable();

            DataColumn dc = new DataColumn("ReportId", typeof(int));
            dt.Columns.Add(dc);
            dc = new DataColumn("SortId", typeof(int));
            dt.Columns.Add(dc);
            dc = new DataColumn("CaseId", typeof(int));
            dt.Columns.Add(dc);
            dc = new DataColumn("ReportRunCaseId", typeof(int));
            dt.Columns.Add(dc);
            dc = new DataColumn("BreakPointId", typeof(long));
            dt.Columns.Add(dc);
            dc = new DataColumn("TotalOnTop", typeof(bool));
            dt.Columns.Add(dc);
            dc = new DataColumn("NumberCases", typeof(int));
            dt.Columns.Add(dc);
            dc = new DataColumn("deleteBlindId", typeof(long));
            dt.Columns.Add(dc);
            dc = new DataColumn("Label", typeof(string));
            dt.Columns.Add(dc);
            dc = new DataColumn("Scenario", typeof(string));
            dt.Columns.Add(dc);

            return dt;
        }//  end CreateReportIdTable

        /// <summary>
        /// Schema comes from the report metadata rows for ReportBreakPoint. The CaseListConst
        /// positions below index into it.
        /// </summary>
        private DataTable CreateBreakPointIdTable()
        {
            return BuildIdTable("ReportBreakPoint");
        }

        private DataTable CreateConventionAndUnitsTable()
        {
            return BuildIdTable("ConventionAndUnits");
        }

        /// <summary>
        /// Fills the break-point table. The grand total gets startSumCaseId, and each Blinds row
        /// gets the next id, spaced by CaseListConst.BrkSeperation. With a spacing of s and two
        /// groups, the ids are 5000000, 5000000+s and 5000000+2s, and the method returns
        /// 5000000+3s+20. For an ungrouped list only the grand total is written, and the method
        /// returns 5000000+s without caseIncrement.
        /// </summary>
        private int FillBreakPointIdTable(ref DataTable dt)
        {
            DataRow dr;
            DataRowCollection rows = Blinds.Rows;
            int sumCaseId = startSumCaseId;

            FillGrandTotalBreakPoint(ref dt, sumCaseId);
            sumCaseId += CaseListConst.BrkSeperation;

            // A single Blinds row with an empty label is the row ProcessNoGroups makes, so no
            // group break points are written.
            if (rows.Count == 1 && rows[0].Field<string>(3) == "")
                return sumCaseId;

            for (int i = 0; i < rows.Count; i++)
            {
                dr = dt.NewRow();
                dr.SetField<long>(CaseListConst.RptBreakPointIdPos, rows[i].Field<long>(0));
                dr.SetField<int>(CaseListConst.RptCaseIdPos, sumCaseId);
                dr.SetField<long>(CaseListConst.RptParentBreakPointIdPos, rows[i].Field<long>(1));
                dr.SetField<int>(CaseListConst.RptTotal_CasesPos, rows[i].Field<int>(2));

                // Totals are suppressed for a group with at most one case when TotalThreshold is
                // 1.
                if (rows[i].Field<int>(2) <= 1 && sortOrder.TotalThreshold == 1)
                    dr.SetField<bool>(CaseListConst.RptSuppressTotalsPos, true);
                else
                    dr.SetField<bool>(CaseListConst.RptSuppressTotalsPos, false);

                dr.SetField<string>(CaseListConst.RptLabelPos, rows[i].Field<string>(3));
                dr.SetField<bool>(CaseListConst.RptHasSumsPos, rows[i].Field<bool>(5));

                // Only the exact texts "Totals on Top" and "Totals on Bottom" map to 1 and 2. A
                // blank or any other text gives 0.
                switch (rows[i].Field<string>(4).Trim())
                {
                    case "":
                        dr.SetField<int>(CaseListConst.RptSumsPositionPos, 0);
                        break;
                    case "Totals on Top":
                        dr.SetField<int>(CaseListConst.RptSumsPositionPos, 1);
                        break;
                    case "Totals on Bottom":
                        dr.SetField<int>(CaseListConst.RptSumsPositionPos, 2);
                        break;
                    default:
                        dr.SetField<int>(CaseListConst.RptSumsPositionPos, 0);
                        break;
                }//  end switch

                if (DBNull.Value.Equals(rows[i].Field<bool>(6)))
                    dr.SetField<bool>(CaseListConst.RptHasSubTotalsPos, false);
                else
                    dr.SetField<bool>(CaseListConst.RptHasSubTotalsPos, rows[i].Field<bool>(6));

                // Labels are read by the same row index as Blinds, so BrkPointLabels must line up
                // with Blinds row for row.
                if (BrkPointLabels.Count > 0)
                {
                    dr.SetField<string>(CaseListConst.RptHasSubTotalsPos + 1, BrkPointLabels[i].BrkPointLabel);
                    dr.SetField<string>(CaseListConst.RptHasSubTotalsPos + 2, BrkPointLabels[i].ColumnLabel);
                }
                else
                {
                    dr.SetField<string>(CaseListConst.RptHasSubTotalsPos + 1, "");
                    dr.SetField<string>(CaseListConst.RptHasSubTotalsPos + 2, "");
                }//  end else

                dt.Rows.Add(dr);
                sumCaseId += CaseListConst.BrkSeperation;
            }//  end for

            return sumCaseId + caseIncrement;
        }//  end FillBreakPointIdTable

        /// <summary>
        /// Writes the grand-total break point: id 0 for an ungrouped list, otherwise TotalBlind's
        /// id, with parent -1 and the count and label from TotalBlind.
        /// </summary>
        private void FillGrandTotalBreakPoint(ref DataTable dt, int brkCaseId)
        {
            DataRow dr = dt.NewRow();
            DataRow total = TotalBlind.Rows[0];

            if (Blinds.Rows.Count == 1)
                dr.SetField<long>(CaseListConst.RptBreakPointIdPos, 0L);
            else
                dr.SetField<long>(CaseListConst.RptBreakPointIdPos, total.Field<long>(0));

            dr.SetField<int>(CaseListConst.RptCaseIdPos, brkCaseId);
            dr.SetField<long>(CaseListConst.RptParentBreakPointIdPos, -1L);
            dr.SetField<int>(CaseListConst.RptTotal_CasesPos, total.Field<int>(1));

            // Totals are suppressed for a list with at most one case when TotalThreshold is 1, and
            // also when the first sort field has totals off.
            if (total.Field<int>(1) <= 1 && sortOrder.TotalThreshold == 1)
                dr.SetField<bool>(CaseListConst.RptSuppressTotalsPos, true);
            else if (!sortOrder.sortFields[0].Totals)
                dr.SetField<bool>(CaseListConst.RptSuppressTotalsPos, true);
            else
                dr.SetField<bool>(CaseListConst.RptSuppressTotalsPos, false);

            dr.SetField<string>(CaseListConst.RptLabelPos, total.Field<string>(2));
            dr.SetField<bool>(CaseListConst.RptHasSumsPos, total.Field<bool>(4));
            dr.SetField<bool>(CaseListConst.RptHasSubTotalsPos, total.Field<bool>(5));

            switch (total.Field<string>(3).Trim())
            {
                case "":
                    dr.SetField<int>(CaseListConst.RptSumsPositionPos, 0);
                    break;
                case "Totals on Top":
                    dr.SetField<int>(CaseListConst.RptSumsPositionPos, 1);
                    break;
                case "Totals on Bottom":
                    dr.SetField<int>(CaseListConst.RptSumsPositionPos, 2);
                    break;
                default:
                    dr.SetField<int>(CaseListConst.RptSumsPositionPos, 0);
                    break;
            }//  end switch

            dt.Rows.Add(dr);
        }//  end FillGrandTotalBreakPoint

        /// <summary>
        /// AddToSummaryTable fills all five columns. AddParentBlindCasesToSummary fills only the
        /// first three and leaves the label and suppression flag empty.
        /// </summary>
        private DataTable CreateSummaryIdTable()
        {
            DataTable dt = new DataTable();

            DataColumn dc = new DataColumn("BreakPointId", typeof(long));
            dt.Columns.Add(dc);
            dc = new DataColumn("SumCaseId", typeof(int));
            dt.Columns.Add(dc);
            dc = new DataColumn("CaseId", typeof(long));
            dt.Columns.Add(dc);
            dc = new DataColumn("BreakPointLabel", typeof(string));
            dt.Columns.Add(dc);
            dc = new DataColumn("SuppressTotals", typeof(bool));
            dt.Columns.Add(dc);

            return dt;
        }//  end CreateSummaryIdTable

        /// <summary>
        /// Bulk-inserts the summary rows into reportSummaries_&lt;reportId&gt; in the reports
        /// database.
        /// </summary>
        private void writeSummariesTable(int reportId, ref DataTable summaryTable, IPhdAdo rptAdo)
        {
            rptAdo.bulkInsert(RptDabaseName + "phdRpt.reportSummaries_" + reportId.ToString(), summaryTable, true);
        }

        /// <summary>
        /// Builds the join text for subtotal columns, then runs two procedures in order: one adds
        /// subtotals to the summaries, the next adjusts the subtotal breaks. When this method opens
        /// the connection it also begins a transaction covering both, flags TransactionError on
        /// failure, and ends the transaction in finally.
        /// </summary>
        private void writeSubTotalSummaries(int reportId)
        {
            StringBuilder funcJoins = new StringBuilder();
            bool closeIt = false;
            StringBuilder idCodeJoins = new StringBuilder();

            // The sort field's id-code join comes first, then the per-subtotal id-code joins,
            // separated by a space.
            idCodeJoins.Append(addIdCodeSubtotalJoins());
            idCodeJoins.Append(" " + additionalIdCodeSubtotalJoins());
            funcJoins.Append(addTableFuncJoins());

            ado.clearParameters();
            ado.AddInputParameter<int>("inReportId", reportId);
            ado.AddInputParameter<string>("inMainDbName", phdSqlDalCl.GetDefaultConnStr().DataBaseLabel);
            ado.AddInputParameter<string>("inIdCodeJoin", idCodeJoins.ToString());
            ado.AddInputParameter<string>("inTableFuncJoins", funcJoins.ToString());
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "phdReports.rptMeta.AddSubtotalToSummaries";

            try
            {
                if (ado.State != ConnectionState.Open)
                {
                    closeIt = true;
                    ado.openConnection();
                    ado.BeginTransaction();
                }//  end if

                ado.ExecuteNonQuery();
                ado.CloseReader();

                ado.clearParameters();
                ado.AddInputParameter<int>("inReportId", reportId);
                ado.AddInputParameter<string>("inMainDbName", phdSqlDalCl.GetDefaultConnStr().DataBaseLabel);
                ado.CmdText = "phdReports.rptMeta.AdjustSubtotalBreaks";
                ado.ExecuteNonQuery();
            }//  end try
            catch (Exception e)
            {
                ado.TransactionError = true;
                throw new Exception("Saving the subtotal data failed.", e);
            }//  end catch
            finally
            {
                if (closeIt && ado.State != ConnectionState.Closed)
                {
                    ado.EndTransaction();
                    ado.closeConnection();
                }//  end if
            }//  end finally
        }//  end writeSubTotalSummaries

        /// <summary>
        /// Builds one inner join to cases.idCodeEntry for each id code used by a subtotal field,
        /// aliased as the field's select alias plus the id code. #mainDbName# is left in the text
        /// as a placeholder.
        /// </summary>
        private string additionalIdCodeSubtotalJoins()
        {
            StringBuilder joinText = new StringBuilder();
            string alias;
            string usedIds = string.Empty;

            for (int i = 0; i < sortOrder.sortFields.Count; i++)
            {
                if (sortOrder.sortFields[i].SubTotalFields.Count > 0)
                {
                    for (int j = 0; j < sortOrder.sortFields[i].SubTotalFields.Count; j++)
                    {
                        SubTotalStruc sts = sortOrder.sortFields[i].SubTotalFields[j];
                        if (sts.IdCodeId > 0 && !usedIds.Contains(sts.IdCodeId.ToString()))
                        {
                            usedIds += sts.IdCodeId.ToString();
                            alias = sts.SelectTableAlias + sts.IdCodeId.ToString();
                            joinText.Append(" inner join #mainDbName#.cases.idCodeEntry " + alias + " on " + alias + ".CaseCaseId = cc.caseCaseId and "
                                            + alias + ".CorpIdCodeId = " + sts.IdCodeId.ToString());
                        }//  end if
                    }//  end for
                }//  end if
            }//  end for

            return joinText.ToString();
        }//  end additionalIdCodeSubtotalJoins

        /// <summary>
        /// Returns addJoins' text when any sort field has subtotal fields, otherwise an empty
        /// string.
        /// </summary>
        private string addTableFuncJoins()
        {
            StringBuilder joinText = new StringBuilder();

            for (int i = 0; i < sortOrder.sortFields.Count; i++)
            {
                if (sortOrder.sortFields[i].SubTotalFields.Count > 0)
                    joinText = addJoins();
            }//  end for

            return joinText.ToString();
        }//  end addTableFuncJoins

        /// <summary>
        /// Adds the qualifier table-function join once, when any subtotal field's sort alias
        /// contains "pqwl". The #mainDbName# and #scenId# placeholders stay in the text.
        /// </summary>
        private StringBuilder addJoins()
        {
            StringBuilder joinText = new StringBuilder();
            bool added = false;

            for (int i = 0; i < sortOrder.sortFields.Count; i++)
            {
                if (sortOrder.sortFields[i].SubTotalFields.Count > 0)
                {
                    for (int j = 0; j < sortOrder.sortFields[i].SubTotalFields.Count; j++)
                    {
                        if (sortOrder.sortFields[i].SubTotalFields[j].SortTableAlias.Contains("pqwl") && !added)
                        {
                            joinText.Append(" inner join #mainDbName#.cases.prmsQualifiersWithLabels(#scenId#, 11) pqwl on pqwl.CaseId = cc.casecaseid ");
                            added = true;
                        }//  end if
                    }//  end for
                }//  end if
            }//  end for

            return joinText;
        }//  end addJoins

        /// <summary>
        /// Returns the id-code join of the last sort field that has both an id code and subtotal
        /// fields, since each later match overwrites the earlier one; with no match it returns an
        /// empty string.
        /// </summary>
        private string addIdCodeSubtotalJoins()
        {
            string ret = string.Empty;
            string alias;

            for (int i = 0; i < sortOrder.sortFields.Count; i++)
            {
                if (sortOrder.sortFields[i].IdCodeId > 0 && sortOrder.sortFields[i].SubTotalFields.Count > 0)
                {
                    alias = sortOrder.sortFields[i].SelectTableAlias;
                    ret = " inner join #mainDbName#.cases.idCodeEntry " + alias + " on " + alias + ".CaseCaseId = cc.caseCaseId and "
                          + alias + ".CorpIdCodeId = " + sortOrder.sortFields[i].IdCodeId.ToString();
                }//  end if
            }//  end for

            return ret;
        }//  end addIdCodeSubtotalJoins

        /// <summary>
        /// Adds total queries for one scenario report to brt, by grouping option. brt must already
        /// have been built by BuildReportClTable or BuildReportClMultiTable, and an option not
        /// listed adds nothing.
        /// </summary>
        private void buildTotalQueries(int rptId, int multiScenRptId, int reportNamesId, ScenarioGroupOption scenGrpOption, int scenId, double multiplier)
        {
            if (brt == null)
                throw new SystemException("Report sequence was not followed. Build Report object has not been initialized.");

            switch (scenGrpOption)
            {
                case ScenarioGroupOption.Separate:
                    brt.buildSeparateQueries(rptId, multiScenRptId, reportNamesId, scenId, ScenarioGroupOption.Separate, multiplier);
                    break;
                case ScenarioGroupOption.Summed:
                    brt.buildSummedQueries(rptId, multiScenRptId, reportNamesId, scenId, ScenarioGroupOption.Summed, multiplier);
                    break;
                case ScenarioGroupOption.SummedSeparate:
                    brt.buildSummedSeparateQueries(rptId, multiScenRptId, reportNamesId, scenId, ScenarioGroupOption.SummedSeparate, multiplier);
                    break;
                default:
                    break;
            }//  end switch
        }//  end buildTotalQueries

        /// <summary>
        /// Builds the combined report's builder, its case-list table in multi mode, and its
        /// economics tables across every report id in the list.
        /// </summary>
        private void BuildReportClMultiTable(int rptId, int reportNamesId, ScenarioGroupOption scenGrpOption, List<int> scenIdList)
        {
            phdSqlDalCl.CreatePhdSqlDal(false, "");
            brt = new BuildReportTables(rptId, reportNamesId);
            brt.BuildCaseListTable(true);
            brt.BuildRptCaseEco(multiScenRptId, scenGrpOption, scenIdList);
        }//  end BuildReportClMultiTable

        /// <summary>
        /// Builds this report's builder and case-list table, inserts dt into it, then builds the
        /// economics tables.
        /// </summary>
        private void BuildReportClTable(int rptId, DataTable dt, int reportNamesId)
        {
            IPhdAdo rptAdo = phdSqlDalCl.CreatePhdSqlDal(false, "");
            brt = new BuildReportTables(rptId, reportNamesId);
            brt.BuildCaseListTable(false);
            rptAdo.bulkInsert(brt.rptCaseListTableName, dt, false);
            brt.BuildRptCaseEco();
        }//  end BuildReportClTable

        /// <summary>
        /// Maps a destination name to its enum value. Any name not listed, null included, becomes
        /// Preview.
        /// </summary>
        private ReportDetinations GetDestination(string rptDest)
        {
            ReportDetinations ret;

            switch (rptDest)
            {
                case "Data Only":
                    ret = ReportDetinations.Data_Only;
                    break;
                case "Excel Xlsx":
                    ret = ReportDetinations.ExcelXlsx;
                    break;
                case "Excel Xls":
                    ret = ReportDetinations.ExcelXls;
                    break;
                case "PDF":
                    ret = ReportDetinations.PDF;
                    break;
                case "Printer":
                    ret = ReportDetinations.Printer;
                    break;
                default:
                    ret = ReportDetinations.Preview;
                    break;
            }//  end switch

            return ret;
        }//  end GetDestination

        /// <summary>
        /// Sets the prefix used in every bulk-insert table name of ProcessReport and
        /// ProcessReportMulti.
        /// </summary>
        private void GetRptDatabaseName()
        {
            RptDabaseName = "PhdReports.";
        }

        private void GetReportDestination(string destLabel)
        {
        }

        #endregion

        #region Class Instance Properties




        /// <summary>
        /// The underlying DataTable of the current list, whose rows ReadPage replaces on each read.
        /// </summary>
        public DataTable CaseListTable
        {
            get
            {
                return caseListTable.CaseListTable;
            }
        }

        public DataTable CLCurrentCaseTable
        {
            get
            {
                return caseListTable.ClCurrentCaseTable;
            }
        }

        public SqlDataAdapter CaseListDataAdapter
        {
            get
            {
                return caseListTable.caseListDataAdapter;
            }
        }

        /// <summary>
        /// Read by the report-summary methods to decide whether to invoke resortCaseList.
        /// </summary>
        public bool IsResortRequired
        {
            get { return sortOrder.resortRequired; }

        }

        public SortOrderStruc SortOrder
        {
            get { return sortOrder; }
        }

        public FilterStruc Filter
        {
            get { return filter; }
        }

        /// <summary>
        /// The setter wraps the given delegate only while no callback is set. Later assignments are
        /// ignored.
        /// </summary>
        public ReloadAfterEconomics SetReload
        {
            get { return this.resortCaseList; }
            set
            {
                if (resortCaseList == null) this.resortCaseList = new ReloadAfterEconomics(value);
            }
        }

        #endregion

        #region Class Instance Methods

        // New Case Functions	

        private DataTable makeIdInsertTable()
        {
            // Two int columns, the original and the new case id. fillIdTable leaves the new id at
            // 0.
            DataTable idTable = new DataTable();

            DataColumn origCaseId = new DataColumn("origCaseId", System.Type.GetType("System.Int32"));
            idTable.Columns.Add(origCaseId);

            DataColumn newCaseId = new DataColumn("newCaseId", System.Type.GetType("System.Int32"));
            idTable.Columns.Add(newCaseId);

            return idTable;
        }//  end makeIdInsertTable

        /// <summary>
        /// Adds one row per remembered new case, in the order the cases were added.
        /// </summary>
        private void fillIdTable(DataTable dt)
        {
            DataRow dr;
            for (int i = 0; i < newCases.Count; i++)
            {
                dr = dt.NewRow();
                dr[0] = newCases[i].CaseId;
                dr[1] = 0;
                dt.Rows.Add(dr);
            }
        }//  end fillIdTable

        /// <summary>
        /// Prepares cases.loadNewCases with the user's scenario and user id and the ids as a
        /// cases.cppidsType table parameter. The caller opens the connection and runs the reader.
        /// </summary>
        private void setupLoadNewCases(DataTable dt)
        {
            ado.clearParameters();
            ado.AddInputParameter("inScenId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter("inuserId", CurrentUserClass.Instance.CurrentUserId);

            ado.AddTableParameterByType("inTable", "cases.cppidsType", dt);

            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "cases.loadNewCases";
        }//  end setupLoadNewCases

        /// <summary>
        /// Appends a case-list row for each returned case id not already in CaseIdList, under
        /// BlindId 1. CaseIdList must be current, which ReadPage ensures by building it first. The
        /// rows appended here are not added to CaseIdList.
        /// </summary>
        private void doTheRead()
        {
            DataRow dr;
            CaseIdIndexCl row;
            int ndxCaseName = this.CaseListTable.Columns.IndexOf("Case Name");
            int ndxBlind = this.CaseListTable.Columns.IndexOf("BlindId");

            this.ado.ExecuteReader();
            while (this.ado.Read())
            {
                row = new CaseIdIndexCl(this.ado.GetInt32(0), 0);

                if (this.CaseIdList.BinarySearch(row) < 0)
                {
                    dr = this.CaseListTable.NewRow();
                    dr[0] = row.caseId;
                    dr.SetField<bool>(1, this.ado.GetBoolean(1));
                    dr.SetField<int>(2, this.ado.GetInt32(2));
                    dr.SetField<bool>(2, false);
                    dr.SetField<bool>(4, false);
                    dr.SetField<bool>(7, false);
                    dr.SetField<int>(4, this.ado.GetInt32(4));
                    dr.SetField<string>(ndxCaseName, this.ado.GetString(5).Trim());
                    dr.SetField<long>(ndxBlind, 1);
                    this.CaseListTable.Rows.Add(dr);
                }  // end if
            }//  end while
        }//  end doTheRead

        /// <summary>
        /// Builds the id table, prepares the command and reads the new cases. The connection is
        /// opened only when it is closed, and closed only if it was opened here.
        /// </summary>
        private void reloadNewCases()
        {
            DataTable idTable;
            bool loadIt = false;

            // create DB table from new Cases
            idTable = makeIdInsertTable();

            // load new Case Ids into DB table
            fillIdTable(idTable);


            setupLoadNewCases(idTable);

            if (ado.State != ConnectionState.Open)
            {
                ado.openConnection();
                loadIt = true;
            }

            doTheRead();

            if ((loadIt) && (ado.State != ConnectionState.Closed))
                ado.closeConnection();


            idTable.Rows.Clear();
            idTable = null;
        }//  end reloadNewCases

        public String NewCaseName()
        {
            return newCaseLabel;
        }//  end NewCaseName 

        public void ClearNewCasesList()
        {
            newCases.Clear();
        }//  end ClearNewCasesList

        /// <summary>
        /// Adds a new case row at the end without re-reading the database, remembers it in newCases
        /// so that ReadPage brings it back, and appends an entry for it to CaseIdList. Only
        /// BuildCaseIdList re-sorts that list.
        /// </summary>
        public DataRow NewCaseToBottom(int newCaseId, string newCaseName, GroupTypesEnum caseType)
        {
            DataRow dr = PrimeNewCaseColumns(newCaseId, newCaseName, caseType);

            AddNewCaseList(newCaseId, newCaseName, caseType);
            // we do not re-read from the DB so I need to fill the table myself		
            CaseListTable.Rows.Add(dr);
            this.CaseIdList.Add( new CaseIdIndexCl(newCaseId, CaseListTable.Rows.Count));
            return dr;
        }//  end NewCaseToBottom

        /// <summary>
        /// Fills the leading columns by position and places the case under TotalBlind's id. Column
        /// 4 gets the group type.
        /// </summary>
        private DataRow PrimeNewCaseColumns(int newCaseId, string newCaseName, GroupTypesEnum caseType)
        {
            int ndxCaseName, ndxBlindId;
            DataRow dr = CaseListTable.NewRow();

            ndxCaseName = this.CaseListTable.Columns.IndexOf("Case Name");
            ndxBlindId = this.CaseListTable.Columns.IndexOf("BlindId");
            
            dr[0] = newCaseId;
            dr[1] = 0; // false
            dr[2] = 1; // true
            dr[3] = 0;  // false
            dr[4] = caseType;
            dr[5] = 0; // false
            dr[ndxCaseName] = newCaseName;
            dr.SetField<long>(ndxBlindId, this.TotalBlind.Rows[0].Field<Int64>(0));
            return dr;
        }//  end PrimeNewCaseColumns

        /// <summary>
        /// Remembers the id, name and group type, which ReadPage later uses to re-fetch the case.
        /// </summary>
        private void AddNewCaseList(int newCaseId, string newCaseName, GroupTypesEnum caseType)
        {
            newCaseCl nc = new newCaseCl(newCaseId, newCaseName, (int)caseType);
            newCases.Add(nc);
        }//  end AddNewCaseList

        #endregion // new case functions


        /// <summary>
        /// Loads the current Sort Order and Filter.
        /// </summary>
        private void LoadSortAndFilter(bool buildIt=true)
        {
            // Both ids must be positive, otherwise it throws before touching the database.
            bool closeIt = false;

            // Exceptions thrown here are not caught at this level for the gui to display.
            if (this.CurrentSortOrderId <= 0)
                throw new Exception("Attempt to read Sorts without setting the Sort ID.");

            if (this.CurrentFilterId <= 0)
                throw new Exception("Attempt to read Filter without setting the Filter ID.");

            C_ListSortOrder sort = new C_ListSortOrder();
            C_ListFilter filter = new C_ListFilter();

            try
            {
                if (ado.State != ConnectionState.Open)
                {
                    this.ado.openConnection();
                    closeIt = true;
                }


                // A missing sort order or filter is replaced by a cleared empty struct, so loading
                // continues with no sort fields or filter conditions.
                this.sortOrder = sort.getSortOrder(CurrentSortOrderId);
                if (this.sortOrder == null)
                {
                    this.sortOrder = new SortOrderStruc();
                    this.sortOrder.Clear();
                }


                this.filter = filter.getFilter(CurrentFilterId);
                if (this.filter == null)
                {
                    this.filter = new FilterStruc();
                    this.filter.Clear();
                }

            }//  end try
            finally
            {
                // Closes only a connection opened here, so a caller's open connection stays open.
                if (closeIt)
                    this.ado.closeConnection();
            }

            // Clears the reader helpers, then builds the data set and the case list table for the
            // loaded sort order and filter.
            if (this.sortOrder != null && this.filter != null)
            {
                sort.Clear();
                filter.Clear();
                this.BuildTable(buildIt);
            }
            else
                throw new Exception("Unable to locate the requested Sort Order.");
        }

        /// <summary>
        /// Changes the active Sort Order for the calling connection and forces a new Case List.
        /// </summary>
        /// <param name="soId">Integer corresponding to the new SortId.</param>
        public Boolean ChangeSortOrder(int soId)
        {
            // Reloads only when the id differs, and returns whether it did.
            Boolean ret = false;
            if (soId != CurrentSortOrderId)
            {
                CurrentSortOrderId = soId;
                this.LoadSortAndFilter(true);
                ret = true;
            }
            
            return ret;
        }

        /// <summary>
        /// Changing the filter also drops the remembered new cases, so they are not re-fetched into
        /// the new list.
        /// </summary>
        public Boolean ChangeFilter(int filterId)
        {
            Boolean ret = false;
            if (filterId != CurrentFilterId)
            {
                this.newCases.Clear();
                this.CurrentFilterId = filterId;
                this.LoadSortAndFilter(true);
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Outside a multi-scenario run, currentScenarioId follows the user's scenario.
        /// forceRefresh reloads regardless of the ids; otherwise it reloads when either id changed.
        /// In both cases it returns false.
        /// </summary>
        public Boolean ChangeSortAndFilter(int sortId, int filterId, bool forceRefresh=false)
        {
            Boolean ret = false;

            if (!this.multiScenReportActive)
                this.currentScenarioId = currentUser.ScenarioId;

            if (forceRefresh)
            {
                this.ForceRefresh(false);
                return ret;
            }

            if (sortId != CurrentSortOrderId || filterId != CurrentFilterId )
            {
                CurrentSortOrderId = sortId;
                CurrentFilterId = filterId;
                this.LoadSortAndFilter(true);
            }
            return ret;
        }

        /// <summary>
        /// Like the other overload, but the caller chooses the scenario, and nothing resets it to
        /// the user's.
        /// </summary>
        public Boolean ChangeSortAndFilter(int scenarioId, int sortId, int filterId, bool forceRefresh = false)
        {
            Boolean ret = false;

            this.currentScenarioId = scenarioId;

            if (forceRefresh)
            {
                this.ForceRefresh(false);
                return ret;
            }

            if (sortId != CurrentSortOrderId || filterId != CurrentFilterId)
            {
                CurrentSortOrderId = sortId;
                CurrentFilterId = filterId;
                this.LoadSortAndFilter(true);
            }
            return ret;
        }

        /// <summary>
        /// Forces a refresh of the case list because in most cases the load generates a new subset of data.
        /// </summary>
        public void ForceRefresh(bool clearNewCases = false)
        {
            // Zeroes the ids so that ChangeSortAndFilter sees a change and reloads with the saved
            // ids. currentScenarioId is zeroed too, and it is then taken from the user's scenario
            // again.
            int sort = CurrentSortOrderId, filter = CurrentFilterId;
            CurrentSortOrderId = 0;
            CurrentFilterId = 0;
            this.currentScenarioId = 0;
            if (clearNewCases == true)
            {
                this.ClearNewCasesList();
            }
            this.ChangeSortAndFilter(sort, filter, false);
        }//  end ForceRefresh

        /// <summary>
        /// Also drops caseListTable, so BuildTable creates a new C_ListDataTable bound to the given
        /// scenario instead of reusing the old one.
        /// </summary>
        public void ForceRefresh(int scenarioId, bool clearNewCases = false)
        {
            int sort = CurrentSortOrderId, filter = CurrentFilterId;
            CurrentSortOrderId = 0;
            CurrentFilterId = 0;
            if (clearNewCases == true)
            {
                this.ClearNewCasesList();
            }
            this.caseListTable = null;
            this.ChangeSortAndFilter(scenarioId, sort, filter, false);
        }//  end ForceRefresh

        /// <summary>
        /// Reads the page of data from the database and fills the tables.
        /// </summary>
        public void ReadPage()
        {
            // Re-reads the list and rebuilds the state derived from it, in order: clear selections
            // and rows, read, set the grand-total count, clear old group rows and data-set tables,
            // rebuild the group tables when rows exist, rebuild CaseIdList, tidy column names,
            // restore new cases, re-add the tables to the data set, refresh incremental case
            // names, and fire readPageComplete.
            System.Diagnostics.Stopwatch sw1 = new System.Diagnostics.Stopwatch();
            System.Diagnostics.Stopwatch sw2 = new System.Diagnostics.Stopwatch();

            sw1.Start();
            C_ListSelections.Instance.clearLists();

            if (this.CaseListTable.Rows.Count > 0)
                this.CaseListTable.Rows.Clear();

            if (this.caseListTable.SubTotalTables != null)
            {
                for (int i = 0; i < this.caseListTable.SubTotalTables.Length; i++)
                    if (this.caseListTable.SubTotalTables[i] != null)
                        this.caseListTable.SubTotalTables[i].Rows.Clear();
            }
            
            try
            {
                // Load mode pauses notifications and constraint checks while the read fills the
                // table.
                this.CaseListTable.BeginLoadData();
                this.caseListTable.Read();
                this.CaseListTable.EndLoadData();
            }//  end try
            catch (Exception e)
            {
                throw new Exception("Case List Read Failed.", e);
            }//  end catch

            try
            {
                // The grand-total row's count becomes the number of rows just read.
                TotalBlind.Rows[0].SetField<int>(1, caseListTable.CaseListTable.Rows.Count);
            }
            catch (Exception)
            {
                TotalBlind.Rows[0].SetField<int>(1, 0);
            }

            // Also empties the DataSet of tables and relations, which setupDataSet and
            // CreateRelations later put back.
            CleanupOldRows();

            if (this.caseListTable.CaseListTable.Rows.Count > 0)
            {
                // Removes the Label columns of the previous fill so that FillBlindTable can add a
                // set matching the current grouping.
                this.RemoveBlindColumns();
                sw2.Start();
                FillDisplayTables();
                sw2.Stop();
            }

            // build list indexed by caseId
            BuildCaseIdList();

            // Renames every column except the last, trimming and replacing underscores with
            // spaces, so "Case_Name " becomes "Case Name". Code that looks up "Case Name" or
            // "BlindId" by name relies on this step.
            for (int i = 0; i < caseListTable.CaseListTable.Columns.Count - 1; i++)
                caseListTable.CaseListTable.Columns[i].ColumnName = caseListTable.CaseListTable.Columns[i].ColumnName.Trim().Replace("_"," ");

            // Runs after BuildCaseIdList, because doTheRead checks CaseIdList to skip cases the
            // read already returned.
            if (newCases.Count > 0)
                this.reloadNewCases();

            this.setupDataSet();

            this.updateCaseNames();

            this.evMgr.Fire<PhdEventArgs<int>>("readPageComplete", this, new PhdEventArgs<int>("sortId", this.CurrentSortOrderId));

            sw1.Stop();
        }//  end ReadPage

        /// <summary>
        /// Reads incremental names for the user's scenario and applies them to the list through
        /// CaseIdList.
        /// </summary>
        private void updateCaseNames()
        {
            Trace.WriteLine("Begin Call Read Incr names Case List " + Thread.CurrentThread.ManagedThreadId);
            IncrCaseNames.readIncrNames(CurrentUserClass.Instance.ScenarioId);
            IncrCaseNames.updateCaseNames(this.CaseListTable, this.CaseIdList);
            Trace.WriteLine("End Call Read Incr names Case List " + Thread.CurrentThread.ManagedThreadId);
        }//  end updateCaseNames

        /// <summary>
        /// Does nothing unless the current-case table has an incremental row.
        /// </summary>
        private void updateCaseNameCurrCase()
        {
            if (this.CLCurrentCaseTable.Select("IsIncremental = 1").Length == 0)
                return;

            IncrCaseNames.readIncrNames(CurrentUserClass.Instance.ScenarioId);
            IncrCaseNames.updateCaseNames(this.CLCurrentCaseTable, "CaseCaseId");
        }

        /// <summary>
        /// Counts grouping levels. The first sort field counts only when it groups and has subtotal
        /// fields; later fields count whenever they group. Exactly one level sets GrandTotalOnly
        /// and none sets SortHasNoGroups. For example, fields [group with subtotals, group, not
        /// grouped] count 2, so both flags are false.
        /// </summary>
        private void checkForGrandTotal()
        {
            int groupCount = 0;
            
            if (sortOrder.sortFields[0].GroupField && sortOrder.sortFields[0].SubTotalFields.Count > 0)
                groupCount++;
            for (int i = 1; i < sortOrder.sortFields.Count; i++)
            {
                if(sortOrder.sortFields[i].GroupField )
                {
                    groupCount++;
                }
            }

            if (groupCount == 1)
                GrandTotalOnly = true;
            else
                GrandTotalOnly = false;

            if (groupCount == 0)
                SortHasNoGroups = true;
            else
                SortHasNoGroups = false;
        }

        /// <summary>
        /// Binary-searches the sorted CaseIdList. It throws when the list has not been built.
        /// </summary>
        public Boolean CaseInCaseList(int caseId)
        {
            CaseIdIndexCl cc;
            Boolean ret = false;

            if (CaseIdList == null)
                throw new Exception("Attempt to lookup a Case in the Case List when the Case List has not been loaded.");

            cc = new CaseIdIndexCl(caseId, 0);

            if( this.CaseIdList.BinarySearch( cc ) >=0 )
                ret = true;

            return ret;
        }

        /// <summary>
        /// Throws when CaseIdList has not been built, and returns -1 when the case id is not found.
        /// </summary>
        public int ReadCaseAttribute(int caseId)
        {
            CaseIdIndexCl cc;
            int ret = -1;

            if (CaseIdList == null)
                throw new Exception("Attempt to lookup a Case in the Case List when the Case List has not been loaded.");

            cc = new CaseIdIndexCl(caseId, 0);

            int ndx = CaseIdList.BinarySearch(cc);

            if (ndx >= 0 && ndx < caseListTable.CaseListTable.Rows.Count)
                ret = caseListTable.CaseListTable.Rows[ndx].Field<int>(3);

            return ret;
        }

        /// <summary>
        /// Maps each id to its row through ReadCaseIndex and skips ids that are not found. An empty
        /// table or id list gives an empty result.
        /// </summary>
        public List< DataRow > findCaseListDataRows(List<int> caseIds)
        {
            int ndx;
            DataTable dt;
            DataRowCollection drc;
            List<DataRow> dataRows = new List<DataRow>();

            dt = this.caseListTable.CaseListTable;
            drc = dt.Rows;

            if ( drc.Count > 0)
            {
                for (int i = 0; i < caseIds.Count; i++)
                {
                    ndx = ReadCaseIndex(caseIds[i]);
                    if (ndx >= 0 && ndx < drc.Count)
                        dataRows.Add(drc[ndx]);
                }//  end for
            }//  end if

             return dataRows;
        }//  end findCaseListDataRows

        /// <summary>
        /// Returns the DataTable row index stored with the case id, or -1 when it is absent. The
        /// stored index is correct only since the last BuildCaseIdList.
        /// </summary>
        public int ReadCaseIndex(int caseId)
        {
            CaseIdIndexCl cc;
            int ret = -1;

            if (CaseIdList == null)
                throw new Exception("Attempt to lookup a Case in the Case List when the Case List has not been loaded.");

            cc = new CaseIdIndexCl(caseId, 0);

            int ndx = CaseIdList.BinarySearch(cc);

            if (ndx >= 0 && ndx < CaseIdList.Count)
                ret = CaseIdList[ndx].index;

            return ret;
        }

        /// <summary>
        /// Loads one case's data into the current-case table, applies incremental names, and wraps
        /// any failure.
        /// </summary>
        public async Task<DataTable> ReadOneCase(int caseId)
        {
            try
            {
               await this.caseListTable.ReadOneCase(caseId);

                updateCaseNameCurrCase();

                return caseListTable.ClCurrentCaseTable;
            }
            catch( Exception e)
            {
                throw new Exception("Read of case data failed", e);
            }
        }

        /// <summary>
        /// Walks forward from the row after curCaseId and returns the first row index whose case's
        /// primary qualifier has no data, making one server call per row, or -1 when there is none.
        /// If curCaseId is not found, ReadCaseIndex gives -1, the start becomes 0, and the nextNdx
        /// &gt; 0 test ends the loop at once, so the result is -1.
        /// </summary>
        public int findNextCaseHasDataQualNotPrimary(int curCaseId)
        {
            int nextNdx, caseId;
            bool hasIt = false;

            nextNdx = ReadCaseIndex(curCaseId);
            nextNdx++;

            while (nextNdx < this.CaseIdList.Count && (nextNdx > 0 && hasIt == false))
            {
                caseId = this.caseListTable.CaseListTable.Rows[nextNdx].Field<int>(0); // Caseid is pos 0
                hasIt = !IsPrimQualTheHasDataQualifier(caseId);
                if (!hasIt)
                    nextNdx++;
            }

            if (hasIt == true)
                return nextNdx;
            else
                return -1;
        }//  end findNextCaseHasDataQualNotPrimary

        /// <summary>
        /// Calls the server function with the case id and the user's scenario written into the SQL
        /// text. It opens and closes the shared connection on each call and wraps failures.
        /// </summary>
        private bool IsPrimQualTheHasDataQualifier(int caseId)
        {
            bool ret = false;
            string cmdtxt;

            try
            {
                this.ado.openConnection();
                cmdtxt = "SELECT Cases.PrimaryQualifierHasData(" + caseId.ToString() + ", " + currentUser.ScenarioId.ToString() + ");";

                ret = ado.ExecuterScalar<bool>(cmdtxt,CommandType.Text);

            }//  end try
            catch (Exception e)
            {
                throw new Exception("Could not check if the primary qualifier has data.", e);
            }//  end catch
            finally
            {
                if (this.ado.State != System.Data.ConnectionState.Closed)
                {
                    this.ado.closeConnection();
                }//  end if
            }//  end finally

            return ret;
        }//  end IsPrimQualTheHasDataQualifier

        /// <summary>
        /// Pairs each row's case id (column 0) with its row index and sorts the pairs by case id,
        /// so that BinarySearch with a CaseIdIndexCl key works. For example, rows [12, 5, 9] give
        /// [(5,1), (9,2), (12,0)].
        /// </summary>
        private void BuildCaseIdList()
        {
            if (this.CaseIdList == null)
                this.CaseIdList = new List<CaseIdIndexCl>();
            else
                CaseIdList.Clear();

            DataRow dr;
            DataTable dt = caseListTable.CaseListTable;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dr = dt.Rows[i];
                CaseIdList.Add(new CaseIdIndexCl(dr.Field<int>(0), i)); // Caseid is pos 0    
            }//  end for

            CaseIdList.Sort();
        }

       

        // Fill Tables  ======================================
        private void FillDisplayTables()
        {
            // Order matters: grand-total subtotals first, then Blinds, which adds the Label
            // columns, then the child subtotals that select groups by those labels, then
            // break-point labels read from the same columns.
            this.fillGrandTotalSubTotalRows(0);
            this.FillBlindTable();
            this.FillSubtotals();
            this.fillBrkPointLabels();

            // With subtotals hidden, the rows are moved to hiddenSubTotals so that the display
            // shows none while reports still get them.
            if (this.sortOrder.NoSubTotals)
            {
                hiddenSubTotals = this.SubTotals.Copy();
                this.SubTotals.Rows.Clear();
            }//  end if
        }//  end FillDisplayTables

        /// <summary>
        /// For each Blinds row, joins its label values other than "A" with trailing commas, writes
        /// "Unknown" for "Missing", and takes the column label of the sort field whose index is the
        /// number of labels used. For example, labels [North, Missing, A] give "North,Unknown,"
        /// with sortFields[2].ColumnLabel. It returns with an empty list when Blinds has no Label0
        /// column.
        /// </summary>
        private void fillBrkPointLabels()
        {
            int ndx, lc, lastLabelNdx;
            DataColumn col;
            DataRow dr;
            StringBuilder sb = new StringBuilder();
            if ( this.BrkPointLabels == null)
                BrkPointLabels = new List<RptBrkPointLabels>();
            else
                BrkPointLabels.Clear();

            col = this.Blinds.Columns["Label0"];
            if (col == null)
                return;
            
            ndx = col.Ordinal;

            lastLabelNdx = this.Blinds.Columns.Count - 1;

            for (int i = 0; i < Blinds.Rows.Count; i++)
            {
                dr = Blinds.Rows[i];
                lc = 0;
                for (int j = ndx; j <= lastLabelNdx; j++)
                {
                    if ((dr.Field<string>(j)) != "A")
                    {
                        lc++;
                        if (dr.Field<string>(j) != "Missing")
                            sb.Append(dr.Field<string>(j).Trim() + ",");
                        else
                            sb.Append("Unknown,");
                    }//  end if
                }//  end for
                RptBrkPointLabels rbpl = new RptBrkPointLabels();
                rbpl.ColumnLabel = this.sortOrder.sortFields[lc].ColumnLabel;
                rbpl.BrkPointLabel = sb.ToString();
                this.BrkPointLabels.Add(rbpl);

                sb.Remove(0, sb.Length);
            }//  end for
        }//  end fillBrkPointLabels

        /// <summary>
        /// Empties Blinds and SubTotals and strips the DataSet, ready for ReadPage's refill.
        /// </summary>
        private void CleanupOldRows()
        {
            if (Blinds.Rows.Count > 0)
                Blinds.Rows.Clear();

            if (SubTotals.Rows.Count > 0)
                SubTotals.Rows.Clear();

            this.ClearDataSet();
        }

        private void ClearSubTotalArray()
        {
            if (this.caseListTable.SubTotalTables != null)
            {
                for (int i = 0; i < caseListTable.SubTotalTables.Length; i++)
                {
                    caseListTable.SubTotalTables[i].Clear();
                }//  end for
            }//  end if
        }//  end ClearSubTotalArray

        /// <summary>
        /// Recreates or clears the grid tables, picks the scenario, then creates or updates the
        /// C_ListDataTable with the sort order and filter. Batch instances keep their scenario,
        /// multi-scenario instances keep a positive one, and all other instances use the user's
        /// scenario.
        /// </summary>
        private void BuildTable(bool buildIt=true)
        {
            this.BuildDataSet();

            if (!this.isBatchReport)
            {
                if (this.multiScenReportActive == false)//  not a multi report
                    this.currentScenarioId = CurrentUserClass.Instance.ScenarioId;
                else if (this.currentScenarioId <= 0) // multi report but scenario id not set
                    this.currentScenarioId = CurrentUserClass.Instance.ScenarioId;
            }
            

            if (caseListTable == null)
            {
                caseListTable = new C_ListDataTable(this.ado, this.CaseIdOnlyList, this.currentScenarioId);
            }
            else
            {
                caseListTable.CaseIdOnlyList = this.CaseIdOnlyList;
                caseListTable.scenarioId = this.currentScenarioId;
            }

            caseListTable.setSortFilter(sortOrder, filter);

            // Adds the scenario's columns to the table only when buildIt is true.
            if (buildIt)
                caseListTable.AddColumnsToTable(this.currentScenarioId); 
        }


        // BookMarking functions

        public void BookMark(DataRow row)
        {
            caseListTable.BookMark(row);
        }

        public void RemoveBookMark(DataRow row)
        {
            caseListTable.RemoveBookMark(row);
        }

        public void BookMark(int rowIndex)
        {
            caseListTable.BookMark(rowIndex);
        }


        public void RemoveBookMark(int rowIndex)
        {
            caseListTable.RemoveBookMark(rowIndex);
        }

        public void RemoveBookMark(System.Data.DataRowCollection rows)
        {
            caseListTable.RemoveBookMark(rows);
        }

        /// <summary>
        /// An empty list does nothing, one index goes to the single-row overload, and more go to
        /// the list overload.
        /// </summary>
        public void RemoveBookMark(List<int> rowIndex)
        {
            StringBuilder delMsg = new StringBuilder();

            if (rowIndex.Count <= 0)
                return;
            else if (rowIndex.Count == 1)
                caseListTable.RemoveBookMark(rowIndex[0]);
            else
                caseListTable.RemoveBookMark(rowIndex);
        }

        /// <summary>
        /// Returns the trimmed Case Name of a case id, or an empty string when the id is not in
        /// CaseIdList.
        /// </summary>
        public string readIncrNameTitles(int caseId)
        {
            string ret = string.Empty;
            CaseIdIndexCl seachKey = new CaseIdIndexCl(caseId, 0);
            int ndxCaseName, ndx;

            ndxCaseName = caseListTable.CaseListTable.Columns.IndexOf("Case Name");

            ndx = CaseIdList.BinarySearch(seachKey);

            if (ndx < 0)
                return ret;

            ndx = CaseIdList[ndx].index;


            if (ndx >= 0 && ndx < caseListTable.CaseListTable.Rows.Count)
                ret = caseListTable.CaseListTable.Rows[ndx].Field<string>(ndxCaseName).Trim();

            return ret;
        }

        /// <summary>
        /// Removes one case from the display and adjusts the group counts. When deleteTable is set,
        /// it first deletes the case through DeleteCases, then deletes and accepts the row and
        /// rebuilds CaseIdList. UpdateBlindTotals then takes one off the case's group and each
        /// ancestor, deleting any that reach zero, and lowers the grand total. With no Blinds rows,
        /// blindTotal stays -1 and no counts change.
        /// </summary>
        public void DeleteRow(System.Data.DataRow dr, bool deleteTable = true)
        {
            DataRow blindRow = null;
            int blindTotal = -1;

            this.caseListTable.CaseIdFromRow( dr);

            if (this.Blinds.Rows.Count > 0)
            {
                blindRow = LocateBlindFromCase(dr);
                blindTotal = ReadBlindTotal(blindRow);
            }

            if (blindTotal > 1)
            {
                if (deleteTable)
                {
                    this.DeleteOneRow(dr);
                    dr.Delete();
                    this.caseListTable.CaseListTable.AcceptChanges();
                    BuildCaseIdList();
                }//  end if
                UpdateBlindTotals(blindRow, blindTotal);
                Blinds.AcceptChanges();
                TotalBlind.AcceptChanges();
            }
            else
            {
                if (deleteTable)
                {
                    DeleteOneRow(dr);
                    dr.Delete();
                    this.caseListTable.CaseListTable.AcceptChanges();
                    BuildCaseIdList();
                }//  end if
                if (blindRow != null)
                {
                    UpdateBlindTotals(blindRow, blindTotal);
                    Blinds.AcceptChanges();
                    TotalBlind.AcceptChanges();
                }

            }
        }//  end DeleteRow
       

        /// <summary>
        /// Count-based version used by the collection DeleteRow: it does not delete the DataRow,
        /// accept changes or rebuild CaseIdList. With more than one case in the group it subtracts
        /// numberOfCases along the group chain, with exactly one it subtracts one, and with zero or
        /// no group row it changes nothing.
        /// </summary>
        public void DeleteRow(System.Data.DataRow dr, int numberOfCases, bool deleteTable = true)
        {
            DataRow blindRow;
            int blindTotal;

            caseListTable.CaseIdFromRow(dr);

            blindRow = this.LocateBlindFromCase(dr);

            if ( blindRow == null)
            {
                blindTotal = 0;
            }
            else
                blindTotal = ReadBlindTotal(blindRow);

           
            if (blindTotal > 1)
            {
                if (deleteTable)
                {
                    this.DeleteOneRow(dr);
                }//  end if
                UpdateBlindTotals(blindRow, blindTotal, numberOfCases);
            }
            else
            {
                if (blindTotal == 1)
                {
                    if (deleteTable)
                    {
                        this.DeleteOneRow(dr);
                    }//  end if
                    this.UpdateBlindTotals(blindRow, blindTotal);
                }//  end if
            }
        }//  end DeleteRow


        /// <summary>
        /// Builds a one-row deletion table holding the row's case id and hands it to DeleteCases.
        /// </summary>
        protected void DeleteOneRow(System.Data.DataRow dr)
        {
            DataTable dt = this.makeDeltionTable();

            DataRow dr1 = dt.NewRow();
            
            dr1.SetField<int>(0, dr.Field<int>(0));

            dt.Rows.Add(dr1);

            caseListTable.DeleteCases(dt);
        }//  end DeleteOneRow

        /// <summary>
        /// Copies the case id (column 0) of each row into a deletion table and deletes them all in
        /// one call.
        /// </summary>
        public void DeleteRows(System.Data.DataTable dt)
        {
            DataTable dt1 = this.makeDeltionTable();

            DataRow dr;

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dr = dt1.NewRow();
                dr.SetField<int>(0, dt.Rows[i].Field<int>(0));
                dt1.Rows.Add(dr);
            }//  end for

            caseListTable.DeleteCases(dt1);
        }//  end DeleteRows

        /// <summary>
        /// Same as the DataTable overload, for an array of rows.
        /// </summary>
        public void DeleteRows(System.Data.DataRow[] dRows)
        {
            DataTable dt1 = this.makeDeltionTable();

            DataRow dr;

            for (int i = 0; i < dRows.Length; i++)
            {
                dr = dt1.NewRow();
                dr.SetField<int>(0, dRows[i].Field<int>(0));
                dt1.Rows.Add(dr);
            }//  end for

            caseListTable.DeleteCases(dt1);
        }//  end DeleteRows
     
      
        /// <summary>
        /// Adjusts the counts for each row, one case at a time, without deleting rows one by one.
        /// It then accepts the changes, rebuilds CaseIdList and deletes all the cases in one
        /// DeleteCases call. It reads dr[0], so an empty collection throws.
        /// </summary>
        public void DeleteRow(System.Data.DataRowCollection dr)
        {
            DataTable dt = StoreCaseId(dr);

            DataRow dc = dr[0];

            int blindCol = caseListTable.CaseListTable.Columns.IndexOf("BlindId");
   
            Int64 idValue = dc.Field<Int64>(blindCol);

            this.Blinds.BeginLoadData();
            this.TotalBlind.BeginLoadData();

            for (int i = 0; i < dr.Count; i++)
            {
                this.DeleteRow(dr[i], 1, false);
                idValue = dc.Field<Int64>(blindCol);
            }//  end for

            this.Blinds.EndLoadData();
            this.TotalBlind.EndLoadData();

            Blinds.AcceptChanges();
            TotalBlind.AcceptChanges();

            this.caseListTable.CaseListTable.AcceptChanges();
            this.BuildCaseIdList();

            caseListTable.DeleteCases(dt);
        }

        /// <summary>
        /// Deletes a whole group. Rows not from the Blinds table return an empty array. For a group
        /// with cases, it collects the covered case rows, subtracts the group's total from the
        /// group, its ancestors and the grand total, and deletes those cases. An empty group row is
        /// simply deleted. The result is the collected rows, or null for an empty group.
        /// </summary>
        public DataRow[] DeleteBlind(System.Data.DataRow dr)
        {
            DataRow[] rows = null ;

            if (String.Compare(dr.Table.TableName.Trim(), "Blinds", true) != 0 ) // If it is not the Blinds Table then return
                return  new DataRow[0] ;

            Blinds.BeginLoadData();
            TotalBlind.BeginLoadData();
            CaseListTable.BeginLoadData();
            int blindTotal = ReadBlindTotal( dr);
            
            if ( blindTotal > 0)
            {// Since Blinds contains duplicate values, we need to delete the rows from the other tables first 
                this.caseListTable.CaseListTable.AcceptChanges();
                // Constraint checks are switched off before rows are removed from tables that
                // relations link.
                this.CaseListTables.EnforceConstraints = false;
                rows = selectCases(dr);
                DataRow[] blindRows = selectBlinds(dr, rows);

                long currBlindId = dr.Field<long>("blindId");
                long blindId = dr.Field<long>(1);


                long blind = dr.Field<long>(1);
                int pTotal;

                if ((int)blindId > 0)
                {
                    pTotal = blindTotal;
                    UpdateBlindTotals(dr, pTotal, blindTotal);
                }

                else
                {
                    pTotal = blindTotal;
                    UpdateBlindTotals(dr, pTotal, blindTotal);
                }

                DeleteRows(rows);
            }
            else
            {
                dr.Delete();
            }
            
                
                Blinds.AcceptChanges();
                TotalBlind.AcceptChanges();
                CaseListTables.AcceptChanges();
                CaseListTable.AcceptChanges();

                Blinds.EndLoadData();
                TotalBlind.EndLoadData();
                CaseListTable.EndLoadData();
                this.BuildCaseIdList();

            return rows;
        }

        /// <summary>
        /// Selects the Blinds rows whose ids run from this group's id up to the BlindId of the last
        /// case collected, which covers the group and the subgroups numbered after it.
        /// </summary>
        private DataRow[] selectBlinds(DataRow dr, DataRow[] deletionRows)
        {
            // Find number of nodes and delete nodes
            long blindId = dr.Field<long>(0);    
            long endblindId;
            int ndx;

            if (deletionRows.Length >= 1)
            {
                ndx = deletionRows.Length - 1;
                endblindId = deletionRows[ndx].Field<long>(2);
            }
            else
                endblindId = blindId;

            return Blinds.Select("BlindId >= " + blindId.ToString()
                                  + " and BlindId <= " + endblindId.ToString());
        }

        /// <summary>
        /// Builds a table of CaseId, Case Name and BlindId for a group's cases. It finds the first
        /// case row whose BlindId is the group id, or the next higher id when the group has no
        /// direct cases, then takes Total consecutive rows from there. This relies on cases being
        /// ordered by group, with subgroups numbered after their parents.
        /// </summary>
        private DataRow[] selectCases(DataRow blindRow)
        {
            DataTable dt = new DataTable();
            DataColumn cId = new DataColumn("CaseId", Type.GetType("System.Int32"));
            dt.Columns.Add(cId);

            cId = new DataColumn("Case Name", Type.GetType("System.String"));
            dt.Columns.Add(cId);

            cId = new DataColumn("BlindId", Type.GetType("System.Int64"));
            dt.Columns.Add(cId);

            DataRow dr;

            long blindId = blindRow.Field<long>(0);
            DataRow[] dataRow;

            int blindNdx, cNdx, totalCases;
            totalCases = blindRow.Field<int>(2);
            if (totalCases > 0)
            {

                while (true)
                {
                    dataRow = CaseListTable.Select("BlindId = " + blindId.ToString());
                    if (dataRow.Length == 0)
                    {
                        blindId++;

                            continue;
                    }
                    else
                        break;
                }
                cNdx = CaseListTable.Rows.IndexOf(dataRow[0]);
                blindNdx = CaseListTable.Columns.IndexOf("Case Name");
                int blindIdNdx = CaseListTable.Columns.IndexOf("BlindId");

                for (int i = cNdx + totalCases, j = cNdx; j < i; j++)
                {
                    dr = dt.NewRow();
                    dr[0] = CaseListTable.Rows[j].Field<int>(0);
                    dr[1] = CaseListTable.Rows[j].Field<string>(blindNdx);
                    dr[2] = CaseListTable.Rows[j].Field<long>(blindIdNdx);
                    dt.Rows.Add(dr);
                }//  end for
            }//  end if

            return dt.Select();
        }

        /// <summary>
        /// Takes one off the group and each ancestor, following ParentBlindId until 0, deletes any
        /// that reach zero, and lowers the grand total by one. Ancestors are walked only when
        /// Blinds has more than one row. For example, a case in group 5 (total 2) under group 2
        /// (total 7) leaves 1 and 6.
        /// </summary>
        private void UpdateBlindTotals(DataRow dr, int blindTotal)
        {
            DataRow dataRow;
            dr.SetField<int>(2,blindTotal - 1);
            int parentIndex = (int)dr.Field<long>(1);
            if (blindTotal - 1 == 0)
            {
                dr.Delete();
            }
            if (Blinds.Rows.Count > 1)
            {
                while (parentIndex != 0)
                {
                    dataRow = SelectBlindRow(parentIndex);
                    blindTotal = dataRow.Field<int>(2);
                    dataRow.SetField<int>(2,blindTotal - 1);
                    parentIndex = (int)dataRow.Field<long>(1);
                    if (blindTotal - 1 == 0)
                    {
                        dataRow.Delete();
                    }
                }//  end while
            }//  end if
            SubGrandTotal(1);
        }

        /// <summary>
        /// Subtracts blindTotal from the group and each ancestor up to parent 0, deleting any that
        /// reach zero, then from the grand total. For example, deleting group 5 with 3 cases under
        /// group 2 with 7 deletes group 5, leaves group 2 at 4, and lowers the grand total by 3.
        /// </summary>
        private void UpdateBlindTotals(DataRow dr, int parentTotal, int blindTotal)
        {
            DataRow dataRow;
            dr.SetField<int>(2,parentTotal - blindTotal);

            int parentIndex = (int)dr.Field<long>(1);

            if (parentTotal - blindTotal == 0)
            {
                dr.Delete();
            }
            while (parentIndex != 0)
            {
                dataRow = SelectBlindRow(parentIndex);
                parentTotal = dataRow.Field<int>(2);
                dataRow.SetField<int>(2,parentTotal - blindTotal);
                parentIndex = (int)dataRow.Field<long>(1);
                if (parentTotal - blindTotal == 0)
                {
                    dataRow.Delete();
                }
            }//  end while

            SubGrandTotal(blindTotal);
        }//  end UpdateBlindTotals

        /// <summary>
        /// The grand-total row must exist, because this reads and writes row 0.
        /// </summary>
        private void SubGrandTotal(int subAmount)
        {
            int grandTotal = this.TotalBlind.Rows[0].Field<int>(1);
            this.TotalBlind.Rows[0].SetField<int>(1,grandTotal - subAmount);
        }

        /// <summary>
        /// Finds the case's group by its BlindId, narrowed to int, and returns null when no Blinds
        /// row has that id.
        /// </summary>
        private DataRow LocateBlindFromCase(System.Data.DataRow dr)
        {
            int blindId = ReadCaseBlindId(dr);
                                    
            return SelectBlindRow( blindId);           
        }

        private int ReadBlindTotal(DataRow dr)
        {
            return dr.Field<int>(2);
        }

        /// <summary>
        /// Returns the first Blinds row with the id, or null.
        /// </summary>
        private DataRow SelectBlindRow( int idValue)
        {
            DataRow[] blindRows = Blinds.Select("blindId = " + idValue.ToString());

            if (blindRows.Length == 0)
                return null;

            return blindRows[0];
        }

        private int ReadCaseBlindId(DataRow dr)
        {
            return (int)dr.Field<Int64>(caseListTable.BlindIdColumnPos);
        }

        /// <summary>
        /// Copies each row's case id into a deletion table before the rows are changed.
        /// </summary>
        private DataTable StoreCaseId(System.Data.DataRowCollection dr)
        {
            DataTable dt1 = makeDeltionTable();

            DataRow r1;

            for (int i = 0; i < dr.Count; i++)
            {
                r1 = dt1.NewRow();
                r1.SetField<int>(0,dr[i].Field<int>(0));
                dt1.Rows.Add(r1);
            }//  end for

            return dt1;
        }//  end StoreCaseId

        /// <summary>
        /// One int column, CaseId, which is the shape DeleteCases receives from every delete path.
        /// </summary>
        private DataTable makeDeltionTable()
        {
            DataTable dt1 = new DataTable();

            DataColumn dc1 = new DataColumn("CaseId", System.Type.GetType("System.Int32"));
            dt1.Columns.Add(dc1);

            return dt1;
        }//  end makeDelationTable

       
        
       
        
        // Dataset Functions

        private void ClearDataSet()
        {
            // Removes the relations and constraints before the tables, leaving the set empty for
            // setupDataSet to refill. Constraint enforcement stays off.
            this.CaseListTables.EnforceConstraints = false;

            CaseListTables.Relations.Clear();

            for (int i = 0; i < CaseListTables.Tables.Count; i++)
            {
                CaseListTables.Tables[i].Constraints.Clear();
            }

            CaseListTables.Tables.Clear();
        }

        /// <summary>
        /// Adds the four tables only when the set is empty, in the order TotalBlind, Blinds,
        /// SubTotals, case list.
        /// </summary>
        public void setupDataSet(bool addTables=true)
        {
            if (addTables)
            {
                if (this.CaseListTables.Tables.Count <= 0)
                {
                    this.CaseListTables.Tables.Add(TotalBlind);

                    this.CaseListTables.Tables.Add(Blinds);

                    this.CaseListTables.Tables.Add(SubTotals);
                    this.CaseListTables.Tables.Add(caseListTable.CaseListTable);
                }
            }
        }

        /// <summary>
        /// Rebuilds the relations that link the tables into a tree. With groups: total to subtotal,
        /// total to group, group to group, group to subtotal, group to case, and subtotal to
        /// subtotal, with the total id set to 0 to match top-level parent ids of 0. Without groups:
        /// total to subtotal and total to case, with the total id set to 1, the id ProcessNoGroups
        /// gives the single group.
        /// </summary>
        public void CreateRelations()
        {
            checkForGrandTotal();

            CaseListTables.Relations.Clear();
            if (!SortHasNoGroups)
            {
                AddTotalToSubTotal();
                AddTotalToBlind();
                AddBlindToBlind();
                AddBlindToSub();
                AddBlindToCase();
                AddSubtoSub();
                TotalBlind.Rows[0].SetField<long>(0, 0);
            }
            else
            {
                AddTotalToSubTotal();
                this.TotalBlindToCase();
                TotalBlind.Rows[0].SetField<long>(0, 1);
            }
        }

        /// <summary>
        /// Links the grand total's id to the BlindId column of the table named CaseList.
        /// </summary>
        public void TotalBlindToCase()
        {
            DataColumn tb = TotalBlind.Columns[0];
            DataColumn caseId = CaseListTables.Tables["CaseList"].Columns["BlindId"];
            CaseListTables.Relations.Add("TotalBlind_To_Case", tb, caseId);
        }

        /// <summary>
        /// Removes the subtotal self-relation together with its constraints, and the group
        /// self-relation, when a subtotal self-relation with a parent key constraint exists.
        /// </summary>
        internal void RemoveSubTotSub()
        {
            DataRelation r1;
            string name;
            if (CaseListTables.Relations.Count > 0)
            {
                r1 = CaseListTables.Relations["SubTotals To SubTotals"];
                if (r1 != null)
                {
                    UniqueConstraint uc = r1.ParentKeyConstraint;
                    if (uc != null)
                    {
                        name = uc.ConstraintName;
                        CaseListTables.Relations.Remove("SubTotals To SubTotals");
                        SubTotals.Constraints.Remove("SubTotals To SubTotals");
                        SubTotals.Constraints.Remove(name);
                        CaseListTables.Relations.Remove("Blind_To_Blind");
                    }
                }

            }
        }

        /// <summary>
        /// Links the grand total's id to each group's ParentBlindId, so top-level groups (parent 0)
        /// hang under it.
        /// </summary>
        internal void AddTotalToBlind()
        {
            DataColumn tb = TotalBlind.Columns[0];
            DataColumn blind = Blinds.Columns[1];
            DataRelation r = new DataRelation("TotalBlind_To_Blind", tb, blind);
            CaseListTables.Relations.Add(r);
        }

        /// <summary>
        /// Links the grand total's id to the subtotals' BlindId column, which holds the group id
        /// for root subtotal rows.
        /// </summary>
        public void AddTotalToSubTotal()
        {
            DataColumn tb = TotalBlind.Columns[0];
            DataColumn sTotal = SubTotals.Columns[1];
            CaseListTables.Relations.Add("TotalBlind_To_SubTotal", tb, sTotal);
        }

        /// <summary>
        /// Links each group to its root subtotal rows through SubTotals.BlindId.
        /// </summary>
        internal void AddBlindToSub()
        {
            DataColumn blind = Blinds.Columns[0];
            DataColumn subTotal = SubTotals.Columns[1];
            DataRelation r = new DataRelation("Blind_To_SubTotals", blind, subTotal);
            CaseListTables.Relations.Add(r);
        }

        /// <summary>
        /// Links SubTotalId to ParentSubTotalId, so child subtotals hang under their parent.
        /// </summary>
        internal void AddSubtoSub()
        {
            DataColumn pSubTotal = SubTotals.Columns[0];
            DataColumn subTotal = SubTotals.Columns[2];
            CaseListTables.Relations.Add("SubTotals To SubTotals", pSubTotal, subTotal);
        }

        /// <summary>
        /// Links BlindId to ParentBlindId, making each group the parent of its subgroups.
        /// </summary>
        internal void AddBlindToBlind()
        {
            DataColumn pBlind = Blinds.Columns[0];
            DataColumn blind = Blinds.Columns[1];
            CaseListTables.Relations.Add("Blind_To_Blind", pBlind, blind);
        }

        /// <summary>
        /// Links each group to its cases through the case list's BlindId column, whose position the
        /// case list table reports.
        /// </summary>
        internal void AddBlindToCase()
        {
            DataColumn blind, caseId;
            DataRelation r;
            int blindIdPos = caseListTable.BlindIdColumnPos;

            blind = Blinds.Columns[0];
            caseId = this.caseListTable.CaseListTable.Columns[blindIdPos];

            r = new DataRelation("Blind_To_Case", blind, caseId);
            CaseListTables.Relations.Add(r);
        }
        
        
        /// <summary>
        /// TotalBlind is filled from the sort order, so sortOrder must be loaded first, as
        /// LoadSortAndFilter ensures.
        /// </summary>
        private void BuildDataSet()
        {
            this.BuildTotalBlind();

            this.FillDefaultTotalBlind();

            this.BuildBlinds();

            this.BuildSubTotals();
        }
        
        /// <summary>
        /// Created once per instance, with BlindId unique. Later calls only clear the rows, so the
        /// same table object, which may already be in the DataSet, is reused.
        /// </summary>
        private void BuildTotalBlind()
        {
            if (TotalBlind != null)
            {
                TotalBlind.Rows.Clear();
                return;
            }

            TotalBlind = new DataTable("TotalBlind");

            DataColumn dc = new DataColumn("BlindId", System.Type.GetType("System.Int64"));
            dc.Unique = true;
            TotalBlind.Columns.Add(dc);
            dc = new DataColumn("Total", System.Type.GetType("System.Int32"));
            TotalBlind.Columns.Add(dc);
            dc = new DataColumn("Value", System.Type.GetType("System.String"));
            TotalBlind.Columns.Add(dc);
            dc = new DataColumn("TotalLocation", System.Type.GetType("System.String"));
            TotalBlind.Columns.Add(dc);
            dc = new DataColumn("IsSum", System.Type.GetType("System.Boolean"));
            TotalBlind.Columns.Add(dc);
            dc = new DataColumn("HasSubTotals", System.Type.GetType("System.Boolean"));
            TotalBlind.Columns.Add(dc);
            dc = new DataColumn("IsSelected", System.Type.GetType("System.Boolean"));
            dc.DefaultValue = false;
            TotalBlind.Columns.Add(dc);
            dc = new DataColumn("IsExpanded", System.Type.GetType("System.Boolean"));
            dc.DefaultValue = false;
            TotalBlind.Columns.Add(dc);
            dc = new DataColumn("SumOnTop", System.Type.GetType("System.Boolean"));
            TotalBlind.Columns.Add(dc);
        }

        /// <summary>
        /// Adds the single grand-total row from the first sort field. When totals are on, the
        /// location text and SumOnTop follow Place, and IsSum mirrors Totals. HasSubTotals finally
        /// reflects whether the first field has subtotal fields. For example, Totals on with Place
        /// false gives the bottom text and SumOnTop false. sortFields[0] is read without a check.
        /// </summary>
        private void FillDefaultTotalBlind()
        {
            DataRow dr = TotalBlind.NewRow();
            TotalBlind.Rows.Add(dr);
            TotalBlind.Rows[0].SetField<int>(0,0);
            if (sortOrder.sortFields != null && sortOrder.sortFields.Count > 0)
                TotalBlind.Rows[0].SetField<string>(2,sortOrder.sortFields[0].ColumnLabel);
            else
                TotalBlind.Rows[0].SetField<string>(2,"None");
            TotalBlind.Rows[0].SetField<bool>(5, sortOrder.sortFields[0].Totals);
            if (sortOrder.sortFields != null && sortOrder.sortFields.Count > 0)
            {
                if (sortOrder.sortFields[0].Totals)
                {
                    if (TotalBlind.Rows[0].Field<bool>(5))
                    {
                        if (!sortOrder.sortFields[0].Place)
                        {
                            TotalBlind.Rows[0].SetField<string>(3,UIResources.SumPlacementBottomText);
                            TotalBlind.Rows[0].SetField<bool>(8,false);
                        }//  end if
                        else
                        {
                            TotalBlind.Rows[0].SetField<string>(3,UIResources.SumPlacementTopText);
                            TotalBlind.Rows[0].SetField<bool>(8,true);
                        }//  end else
                    }//  end if
                }//  end if
                else
                    TotalBlind.Rows[0].SetField<string>(3, string.Empty);
            }//  end if
            if (sortOrder.sortFields != null && sortOrder.sortFields.Count > 0)
            {
                if (sortOrder.sortFields[0].Totals)
                    TotalBlind.Rows[0].SetField<bool>(4,true);
                else
                    TotalBlind.Rows[0].SetField<bool>(4,false);
            }
            else
                TotalBlind.Rows[0].SetField<bool>(4,false);

            if (sortOrder.sortFields != null && sortOrder.sortFields[0].SubTotalFields.Count > 0)
                TotalBlind.Rows[0].SetField<bool>(5,true);
            else
                TotalBlind.Rows[0].SetField<bool>(5,false);
        }//  end FillDefaultTotalBlind

        /// <summary>
        /// Creates the table once per instance and only clears its rows later. The Label columns
        /// come and go with each fill, through AddBlindColumns and RemoveBlindColumns.
        /// </summary>
        private void BuildBlinds()
        {
            DataColumn dc;

            if (Blinds != null)
            {
                Blinds.Rows.Clear();
            }
            else
            {

                Blinds = new DataTable("Blinds");
                dc = new DataColumn("BlindId", System.Type.GetType("System.Int64"));
                Blinds.Columns.Add(dc);
                dc = new DataColumn("ParentBlindId", System.Type.GetType("System.Int64"));
                Blinds.Columns.Add(dc);
                dc = new DataColumn("Total", System.Type.GetType("System.Int32"));
                Blinds.Columns.Add(dc);
                dc = new DataColumn("Value", System.Type.GetType("System.String"));
                Blinds.Columns.Add(dc);
                dc = new DataColumn("TotalLocation", System.Type.GetType("System.String"));
                Blinds.Columns.Add(dc);
                dc = new DataColumn("IsSum", System.Type.GetType("System.Boolean"));
                Blinds.Columns.Add(dc);
                dc = new DataColumn("HasSubTotals", System.Type.GetType("System.Boolean"));
                dc.DefaultValue = false;
                Blinds.Columns.Add(dc);
                dc = new DataColumn("IsSelected", System.Type.GetType("System.Boolean"));
                dc.DefaultValue = false;
                Blinds.Columns.Add(dc);
                dc = new DataColumn("IsExpanded", System.Type.GetType("System.Boolean"));
                dc.DefaultValue = false;
                Blinds.Columns.Add(dc);
                dc = new DataColumn("NumberNodes", System.Type.GetType("System.Int32"));
                dc.DefaultValue = 0;
                Blinds.Columns.Add(dc);
            }

            // BlindLabels gets the same create-once, clear-later handling. Its columns match what
            // SaveBlindLabels writes by position.
            if (BlindLabels != null)
            {
                BlindLabels.Rows.Clear();
            }
            else
            {

                BlindLabels = new DataTable("BlindLabels");
                dc = new DataColumn("BlindId", System.Type.GetType("System.Int64"));
                BlindLabels.Columns.Add(dc);

                dc = new DataColumn("ParentBlindId", System.Type.GetType("System.Int64"));
                BlindLabels.Columns.Add(dc);
                dc = new DataColumn("NumberOfCases", System.Type.GetType("System.Int32"));
                BlindLabels.Columns.Add(dc);

                dc = new DataColumn("Label", System.Type.GetType("System.String"));
                BlindLabels.Columns.Add(dc);
                dc = new DataColumn("HasSubtotals", System.Type.GetType("System.Boolean"));
                BlindLabels.Columns.Add(dc);
                dc = new DataColumn("SuppressTotals", System.Type.GetType("System.Boolean"));
                BlindLabels.Columns.Add(dc);
                dc = new DataColumn("NumberOfNodes", System.Type.GetType("System.Int32"));
                BlindLabels.Columns.Add(dc);
            }
        }

        // Create Table fill in routines
        private void BuildSubTotals()
        {
            // Other code reads and writes these columns by position (AddSubTotalRow,
            // AddSubTotalRowToOutput, the relations), so their order must stay the same.
            if (SubTotals != null)
            {
                SubTotals.Rows.Clear();
                return;
            }

            SubTotals = new DataTable("SubTotals");
            DataColumn dc = new DataColumn("SubTotalId", System.Type.GetType("System.Int32"));
            SubTotals.Columns.Add(dc);

            dc = new DataColumn("BlindId", System.Type.GetType("System.Int64"));
            SubTotals.Columns.Add(dc);
            dc = new DataColumn("ParentSubTotalId", System.Type.GetType("System.Int32"));
            SubTotals.Columns.Add(dc);
            dc = new DataColumn("Value", System.Type.GetType("System.String"));
            SubTotals.Columns.Add(dc);
            dc = new DataColumn("IsSelected", System.Type.GetType("System.Boolean"));
            dc.DefaultValue = false;
            SubTotals.Columns.Add(dc);
            dc = new DataColumn("IsExpanded", System.Type.GetType("System.Boolean"));
            dc.DefaultValue = false;
            SubTotals.Columns.Add(dc);
            dc = new DataColumn("BreakPointId", System.Type.GetType("System.Int64"));
            dc.DefaultValue = 0;
            dc.AllowDBNull = true;
            SubTotals.Columns.Add(dc);
            dc = new DataColumn("ReportRunCaseId", System.Type.GetType("System.Int32"));
            dc.DefaultValue = 0;
            dc.AllowDBNull = true;
            SubTotals.Columns.Add(dc);
            dc = new DataColumn("selectCol", System.Type.GetType("System.String"));
            dc.DefaultValue = "";
            dc.AllowDBNull = true;
            SubTotals.Columns.Add(dc);
            dc = new DataColumn("ActualValue", System.Type.GetType("System.String"));
            dc.DefaultValue = "-1";
            dc.AllowDBNull = true;
            SubTotals.Columns.Add(dc);
            dc = new DataColumn("TableName", System.Type.GetType("System.String"));
            dc.DefaultValue = "";
            dc.AllowDBNull = true;
            SubTotals.Columns.Add(dc);
            dc = new DataColumn("ActualType", System.Type.GetType("System.String"));
            dc.DefaultValue = "";
            dc.AllowDBNull = true;
            SubTotals.Columns.Add(dc);
            dc = new DataColumn("CatSubCat", System.Type.GetType("System.String"));
            dc.DefaultValue = null;
            dc.AllowDBNull = true;
            SubTotals.Columns.Add(dc);
            dc = new DataColumn("deleteBlindId", System.Type.GetType("System.Int64"));
            dc.DefaultValue = null;
            dc.AllowDBNull = true;
            SubTotals.Columns.Add(dc);
            dc = new DataColumn("removeSubtotal", System.Type.GetType("System.Int32"));
            dc.DefaultValue = null;
            dc.AllowDBNull = true;
            SubTotals.Columns.Add(dc);
            dc = new DataColumn("idQuery", System.Type.GetType("System.Int32"));
            dc.DefaultValue = 0;
            SubTotals.Columns.Add(dc);
            dc = new DataColumn("SubTotalGroup", System.Type.GetType("System.String"));
            dc.DefaultValue = "";
            SubTotals.Columns.Add(dc);
        }

        /// <summary>
        /// Builds Blinds from the grouped count table in one control-break pass. For each count
        /// row, a group row is added at each level whose break value changed, with ids counting up
        /// from 1 and parents taken from the enclosing level. With one grouping level or none, a
        /// single row comes from ProcessNoGroups. With three or more levels, setParentBlindIds then
        /// recomputes the parents from labels, and ProcessThreshold fills in the node counts.
        /// </summary>
        private void FillBlindTable()
        {
            System.Diagnostics.Stopwatch sw1 = new System.Diagnostics.Stopwatch();
            int actualCount = 0;


            if (GroupCount <= 1)
            {
                ProcessNoGroups();
            }
            else
            {
                index = 1;
                parIndex = 0;

                actualCount = this.PrimeIndexes();

                AddBlindColumns();
                int endIter;

                if (actualCount == 1)
                {
                    // Example with one level: count rows whose break ids are 3, 3, 8 give groups 1
                    // and 2, both with parent 0.
                    for (int i = 0; i < this.caseListTable.countTable.Rows.Count; i++)
                        ProcessBreakPoint(0, i, this.labelOffset[0], countIndex[0]);
                }//  end if
                else if (actualCount == 2)
                {
                    sw1.Start();
                    for (int i = 0; i < this.caseListTable.countTable.Rows.Count; i++)
                    {
                       
                        ProcessBreakPoint(0, i, this.labelOffset[0], countIndex[0]);
                        // Each second-level group takes the most recent top-level group as its
                        // parent (parIndex), because the top level is processed first for the same
                        // row.
                        ProcessLastBreakPoint(actualCount - 1, parIndex, i, this.labelOffset[actualCount - 1], countIndex[actualCount - 1]);
                    }
                    sw1.Stop();
                    sw1.Reset();
                }//  end else
                else
                {
                    endIter = actualCount - 2;
                    for (int i = 0; i < this.caseListTable.countTable.Rows.Count; i++)
                    {

                       ProcessBreakPoint(0, i, this.labelOffset[0], countIndex[0]);
                        // Middle levels start from the top-level parent of this row.
                        parentIndex[1] = parIndex;
                        for (int j = 1; j <= endIter; j++)
                        {
                            ProcessMiddleBreakPoint(j, i, this.labelOffset[j], countIndex[j]);
                        }//  end for
                        ProcessLastBreakPoint(actualCount - 1, parentIndex[actualCount - 1], i, this.labelOffset[actualCount - 1], countIndex[actualCount - 1]);

                    }//  end for
                    setParentBlindIds(actualCount);

                }//  end else

            }//  end else

            sw1.Start();

            this.ProcessThreshold();

            sw1.Stop();
        }//  end FillBlindTable

        /// <summary>
        /// Runs only when TotalThreshold &gt; 0 and some grouping field has totals at the bottom
        /// (Place false). It sets each group's NumberNodes to its number of direct subgroups, or to
        /// its case count when it has none. For example, a group with two subgroups gets 2, and a
        /// leaf group with 5 cases gets 5.
        /// </summary>
        private void ProcessThreshold()
        {
            bool passCheck = false;
            if (this.sortOrder.TotalThreshold <= 0)
                return;

            // If the suppression checkbox is not updated only do this for Numeric Totals
            for (int i = 0; i < sortOrder.sortFields.Count; i++)
            {
                if ( sortOrder.sortFields[i].Totals==true && sortOrder.sortFields[i].Place == false 
                        && sortOrder.sortFields[i].GroupField == true )
                {
                    passCheck = true;
                    break;
                }
            }

            if (passCheck == false)
                return;

            // Find the number of cases for each blind.
            Int64 blindId;
            DataRow[] rows;
            int numOfNodes;
            for (int i = 0; i < this.Blinds.Rows.Count; i++)
            {
                blindId = Blinds.Rows[i].Field<long>(0);
                rows = Blinds.Select("ParentBlindId = " + blindId.ToString());
                if (rows.Length > 0)
                    Blinds.Rows[i].SetField<int>(9,rows.Length);
                else
                {
                    numOfNodes = this.Blinds.Rows[i].Field<int>(2);
                    Blinds.Rows[i].SetField<int>(9,numOfNodes);
                }
            }//  end for
        }//  end ProcessThreshold

        /// <summary>
        /// Recomputes ParentBlindId from labels. Walking Blinds in order, the first label level
        /// that differs from the last labels seen is the row's level. Its parent is the id held for
        /// that level, and the row's own id becomes the parent for the next level down. For
        /// example, [North, A, A] as group 1 gets parent 0, and a following [North, Gas, A] gets
        /// parent 1.
        /// </summary>
        private void setParentBlindIds(int actualCount)
        {
            string[] lblsBreak = new string[actualCount];
            string[] lblRead = new string[actualCount];
            long[] parentBlindIds = new long[actualCount + 1];
            int ndx;

            DataRow dr;
            int labelOffset = Blinds.Columns.IndexOf("Label0");
            // Prime blindLabelFill
            for (int k = 0; k < actualCount; k++)
            {
                lblsBreak[k] = string.Empty;
                parentBlindIds[k] = k;
            }// for

            parentBlindIds[actualCount] = 0;

            // fill blind id
            for (int i = 0; i < this.Blinds.Rows.Count; i++)
            {
                lblRead = ReadBlindRow(i, labelOffset, actualCount);

                ndx = CompareLabels(lblRead, lblsBreak);
                if (ndx >= 0)
                {
                    lblsBreak[ndx] = lblRead[ndx];
                    ClearFrom(ndx, lblsBreak);
                    dr = this.Blinds.Rows[i];
                    dr.SetField<long>(1,parentBlindIds[ndx]);
                    parentBlindIds[ndx + 1] = (int)dr.Field<long>(0);
                }//  end if

            }//  end for
        }//  end setParentBlindIds

        /// <summary>
        /// Blanks every level deeper than ndx, so those levels break on the next row.
        /// </summary>
        private void ClearFrom(int ndx, string[] lblsBreak)
        {
            for (int i = ndx + 1; i < lblsBreak.Length; i++)
            {
                lblsBreak[i] = string.Empty;
            }
        }

        /// <summary>
        /// Reads actualCount consecutive label values starting at column pos.
        /// </summary>
        private string [] ReadBlindRow(int rowIndex, int pos, int actualCount)
        {
            DataRow dr;
            string[] lblsRead = new string[actualCount];

            dr = this.Blinds.Rows[rowIndex];
            for (int i = 0; i < actualCount; i++)
            {
                lblsRead[i] = dr.Field<string>(pos + i);
            }

            return lblsRead;
        }

        /// <summary>
        /// Returns the first level whose trimmed labels differ, ignoring case, or -1 when all
        /// match.
        /// </summary>
        private int CompareLabels( string[] lblRead,string [] lblsBreak)
        {
            int ret = -1;

            for (int i = 0; i < lblRead.Length; i++)
            {
                if (String.Compare(lblRead[ i].Trim(), lblsBreak[ i].Trim(), true) != 0)
                {
                    ret = i;
                    break;
                }//  end if
            }//  end for

            return ret;
        }//  end CompareLabels

        /// <summary>
        /// Sizes the working arrays to GroupCount - 1 levels and sets the count-table column
        /// positions. With two groups: break id in column 1, count in 2, label in 3. Otherwise
        /// level i uses break column i+1, count column i+n+1 and label column (columns - n + i),
        /// where n is the number of levels; for n = 3 and 10 columns that is breaks 1-3, counts 4-6
        /// and labels 7-9.
        /// </summary>
        private int PrimeIndexes()
        {
            int actualCount = (GroupCount - 1);

            readId = new int[actualCount];
            breakId = new int[actualCount];
            countIndex = new int[actualCount];
            ctrlBreakIndex = new int[actualCount];
            parentIndex = new int[actualCount];
            labelOffset = new int[actualCount];

            if (GroupCount == 2)
            {
                readId[0] = 0;
                breakId[0] = 0;
                parentIndex[0] = 0;
            

                countIndex[0] = 2;
                ctrlBreakIndex[0] = 1;
                this.labelOffset[0] = 3;
            }
            else
            {

                for (int i = 0; i < actualCount; i++)
                {
                    readId[i] = 0;
                    breakId[i] = 0;
                    parentIndex[i] = 0;
                 

                    countIndex[i] = i + actualCount + 1;
                    ctrlBreakIndex[i] = i + 1;
                }//  end for

                for (int i = 0; i < actualCount; i++)
                {
                    this.labelOffset[i] = (this.caseListTable.countTable.Columns.Count - actualCount) + i ;
                }//  end for
            }//  end else

            return actualCount;
        }//  end PrimeIndexes

        /// <summary>
        /// Makes one group, id 1 with parent 0, that holds every case, with empty label and
        /// location and no sums. The grand total keeps id 0.
        /// </summary>
        private void ProcessNoGroups()
        {
            DataRow dr;

            dr = Blinds.NewRow();

            dr.SetField<long>(0,1);
            dr.SetField<long>(1,0);
            dr.SetField<int>(2,caseListTable.CaseListTable.Rows.Count);
            dr.SetField<string>(3,"");
            dr.SetField<string>(4,"");
            dr.SetField<bool>(5,false);
            Blinds.Rows.Add(dr);
            TotalBlind.Rows[0].SetField<int>(0,0);
        }//  end ProcessNoGroups

        /// <summary>
        /// Top level: when the row's break id differs from the last one seen, it adds a group with
        /// parent 0 and records its id in parIndex for the next level. breakId starts at 0, so a
        /// first row whose break id is 0 adds no group.
        /// </summary>
        private bool ProcessBreakPoint(int procBrkPoint, int k, int labelOffset, int countIndex)
        {
            bool ret = false;
            readId[procBrkPoint] = (int)this.caseListTable.countTable.Rows[k].Field<Int64>(ctrlBreakIndex[procBrkPoint]);
            if (readId[procBrkPoint] != breakId[procBrkPoint])
            {
                PrimeAddRow(index, 0, k, labelOffset, countIndex, ctrlBreakIndex[procBrkPoint]);
                parIndex = index;
                index++;
                breakId[procBrkPoint] = readId[procBrkPoint];
            }//  end if

            return ret;
        }//  end ProcessBreakPoint

        /// <summary>
        /// Adds a group under the parent held for this level when the break id changes, then
        /// records the new id as the parent for its own slot and the next level.
        /// </summary>
        private void ProcessMiddleBreakPoint(int procBrkPoint, int k, int labelOffset, int countIndex)
        {
            readId[procBrkPoint] = (int)caseListTable.countTable.Rows[k].Field<Int64>(ctrlBreakIndex[procBrkPoint]);
            if (readId[procBrkPoint] != breakId[procBrkPoint])
            {
                PrimeAddRow(index, parentIndex[procBrkPoint], k, labelOffset, countIndex, ctrlBreakIndex[procBrkPoint]);

                parentIndex[procBrkPoint] = index;
                parentIndex[procBrkPoint + 1] = index;
                index++;
                breakId[procBrkPoint] = readId[procBrkPoint];
            }//  end if
        }//  end ProcessMiddleBreakPoint

        /// <summary>
        /// Adds a group under realPIndex when the break id changes, and returns true only when it
        /// added one.
        /// </summary>
        private bool ProcessLastBreakPoint(int procBrkPoint, int realPIndex, int k, int labelOffset, int countIndex)
        {
            bool ret = false;
            readId[procBrkPoint] = (int)caseListTable.countTable.Rows[k].Field<Int64>(ctrlBreakIndex[procBrkPoint]);
            if (readId[procBrkPoint] != breakId[procBrkPoint])
            {
                ret = true;
                PrimeAddRow(index, realPIndex, k, labelOffset, countIndex, ctrlBreakIndex[procBrkPoint]);
                index++;
                breakId[procBrkPoint] = readId[procBrkPoint];
            }//  end if

            return ret;
        }//  end ProcessLastBreakPoint

        /// <summary>
        /// Builds one Blinds row: id, parent, case count from the count column, trimmed label
        /// (empty for null), and placement text, IsSum and HasSubTotals from the sort field at
        /// procBrkIndex. It then copies the count table's Label0.. values for the levels before
        /// procBrkIndex, writing "Missing" for blank ones. For example, procBrkIndex 2 copies
        /// Label0 and Label1.
        /// </summary>
        private void PrimeAddRow(int index, int realPIndex, int k, int labelIndex, int countIndex, int procBrkIndex)
        {
            DataRow dr;
            int ndx1, ndx2;
            ndx1 = caseListTable.countTable.Columns.IndexOf("Label0");
            ndx2 = Blinds.Columns.IndexOf("Label0");

            dr = Blinds.NewRow();
            dr.SetField<long>(0,index);
            dr.SetField<long>(1,realPIndex);
            dr.SetField<int>(2,caseListTable.countTable.Rows[k].Field<int>(countIndex));
            dr.SetField<string>(3,caseListTable.countTable.Rows[k].Field<object>(labelIndex) == null ? "" : caseListTable.countTable.Rows[k].Field<object>(labelIndex).ToString().Trim());
            if (sortOrder.sortFields[procBrkIndex].Totals == true)
            {
                if (sortOrder.sortFields[procBrkIndex].Place)
                    dr.SetField<string>(4,UIResources.SumPlacementTopText);
                else
                    dr.SetField<string>(4,UIResources.SumPlacementBottomText);
            }//  end if
            else
                dr.SetField<string>(4,string.Empty);

            dr.SetField<bool>(5,sortOrder.sortFields[procBrkIndex].Totals);
            if (sortOrder.sortFields[procBrkIndex].SubTotalFields.Count > 0)
                dr.SetField<bool>(6,true);
            else
                dr.SetField<bool>(6,false);
            for (int j = 0; j < procBrkIndex; j++)
            {
                if ((caseListTable.countTable.Rows[k].Field<object>(ndx1 + j) == null ? "" : caseListTable.countTable.Rows[k].Field<object>(ndx1 + j).ToString()).Trim() == "")
                {
                    dr.SetField<string>(ndx2 + j,"Missing");
                }
                else
                {
                    if (caseListTable.countTable.Rows[k].Field<object>(ndx1 + j) != null)
                        caseListTable.countTable.Rows[k].Field<object>(ndx1 + j).ToString();
                    dr.SetField<object>(ndx2 + j,caseListTable.countTable.Rows[k].Field<object>(ndx1 + j));
                }
            }//  end for
            Blinds.Rows.Add(dr);
        }

        /// <summary>
        /// Adds subtotal rows under the grand total from subtotal table subtotalIndex. Each row is
        /// read one subtotal field at a time, and a SubTotals row is added at the level where the
        /// labels first change, with its parent taken from brkIndexes. For example, rows (Oil,
        /// Active), (Oil, Shut), (Gas, Active) give Oil, Active under Oil, Shut under Oil, Gas, and
        /// Active under Gas. It returns when no subtotal table exists, and supports up to four
        /// levels.
        /// </summary>
        private void fillGrandTotalSubTotalRows(int subtotalIndex)
        {
            string[] labelsRead = new string[5];
            string[] labelsBreak = new string[5];

            int[] brkIndexes = new int[5];

            StringBuilder extraQuery = new StringBuilder();
            int actualType;
            int iterations;
            StringBuilder commentFilter = new StringBuilder();

            DataTable dt = caseListTable.GetSubTotalTable(subtotalIndex);

            if (dt == null)
                return;

            int numFields = sortOrder.sortFields[subtotalIndex].SubTotalFields.Count;
            int len = dt.Columns.Count - 1;

            tablesList = new SubTotalTablesList();
            tablesList.LoadTables();
            string rowLabel, comValue;

            bool useQuotes;

            for (int j = len; j >= 0; j--)
            {
                isColumnSpecial(dt.Columns[j]);
            }//  end for

            for (int j = 0; j < 5; j++)
            {
                labelsRead[j] = string.Empty;
                labelsBreak[j] = string.Empty;
                brkIndexes[j] = 0;
            }//  end for

            // The sort field's id is passed to AddSubTotalRow as the sort field id.
            actualType = sortOrder.sortFields[subtotalIndex].C_ListSortFieldsId;

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                iterations = 0;
                useQuotes = false;
                for (int j = 0; j < numFields; j++, iterations++)
                {
                    if (sortOrder.sortFields[subtotalIndex].SubTotalFields[j].ActualColumnType == "System.String")
                    {
                        useQuotes = true;
                    }//  end if

                    // The value is read from the field's own column. For one of the special id
                    // columns, the label comes from the next column instead.
                    comValue = dt.Rows[i].Field<string>(iterations).Trim();

                    if (isColumnSpecial(dt.Columns[iterations]))
                    {
                        useQuotes = false;
                        iterations++;
                    }//  end if

                    rowLabel = dt.Rows[i].Field<string>(iterations).Trim();

                    labelsRead[j] = rowLabel;

                    // totals is 0 when the field shows totals and 1 otherwise, and is stored in
                    // SubTotals column 14.
                    int totals;
                    if (sortOrder.sortFields[subtotalIndex].Totals == true)
                        totals = 0;
                    else
                        totals = 1;

                    switch ( this.checkBreakPoint(labelsRead, labelsBreak))
                    {
                        case 0:

                            brkIndexes[1] = AddSubTotalRow(0, 0, rowLabel, actualType, sortOrder.sortFields[subtotalIndex].
                                                            SubTotalFields[j], comValue, "", commentFilter, totals, useQuotes);
                            break;
                        case 1:
                            brkIndexes[2] = AddSubTotalRow(brkIndexes[1], 0, rowLabel, actualType, sortOrder.sortFields[subtotalIndex].
                                                            SubTotalFields[j], comValue, "", commentFilter, totals, useQuotes);
                            break;
                        case 2:
                            brkIndexes[3] = AddSubTotalRow(brkIndexes[2], 0, rowLabel, actualType, sortOrder.sortFields[subtotalIndex].
                                                            SubTotalFields[j], comValue, "", commentFilter, totals, useQuotes);
                            break;
                        case 3:
                            brkIndexes[4] = AddSubTotalRow(brkIndexes[3], 0, rowLabel, actualType, sortOrder.sortFields[subtotalIndex].
                                                            SubTotalFields[j], comValue, "", commentFilter, totals, useQuotes);
                            break;
                        case 4:
                            break;
                         
                    }//  end switch

                   
                }//  end for
            }//  end for
        }//  end fillGrandTotalSubTotalRows


        /// <summary>
        /// For each grouping field after the first, up to the first field that does not group, it
        /// loads the status and label lookup lists on first use and fills that level's subtotal
        /// rows. groupIndex equals j along this run of grouping fields, so both arguments name the
        /// same level.
        /// </summary>
        private void FillSubtotals()
        {
            int groupIndex = 0;
            string[] labelsOfInterest;

            int ndx;
            bool hasSpecialNode = false;

            for (int j = 1; j < sortOrder.sortFields.Count; j++)
            {
                if (sortOrder.sortFields[j].GroupField == false )
                {
                    break;
                }
                groupIndex++;

                // Is there a better place to do this.
                if (CommStatusList.values.Count <= 0)
                    CommStatusList.getStatusLabels(this.ado);
                if (CommStatusList.classificationValues.Count <= 0)
                    CommStatusList.getClassificationLabels(this.ado);
                if (CommStatusList.categoryValues.Count <= 0)
                    CommStatusList.getCategoryLabels(this.ado);
                if (CommStatusList.subcategoryValues.Count <= 0)
                    CommStatusList.getSubCategoryLabels(this.ado);

                if (sortOrder.sortFields[j].SubTotalFields.Count > 0)
                {
                    fillChildSubtotalsA(groupIndex, sortOrder.sortFields[j].SubTotalFields.Count, j);
                }
            }//  end for

            // find Special Nodes
            for (int i = 0; i < sortOrder.sortFields.Count; i++)
            {
                CaseListSpecial cls = sortOrder.sortFields[i].SpecialCase;
                if (cls == CaseListSpecial.PrmsTypes ||
                     cls == CaseListSpecial.RsvCategory || cls == CaseListSpecial.RsvClass)
                {
                    hasSpecialNode = true;
                    continue;
                }//  end if
            }//  end for

            if (hasSpecialNode)
            {
                labelsOfInterest = new string[1];

                ndx = SubTotals.Columns.IndexOf("actualType");
                for (int i = 0; i < SubTotals.Rows.Count; i++)
                {
                    labelsOfInterest = SubTotals.Rows[i].Field<string>(ndx).Split(new string[] { " and " }, StringSplitOptions.None);
                }//  end for
            }//  end if
        }//  end FillSubtotals

        private void ProcessSubTotalExtensions( )
        {
            if (!HasSpecialCasesNodes())
                return;

            string[] labelsOfInterest = new string[1];
            int ndx;

            ndx = SubTotals.Columns.IndexOf("actualType");
            for (int i = 0; i < SubTotals.Rows.Count; i++)
            {
                labelsOfInterest = SubTotals.Rows[i].Field<string>(ndx).Split(new string[] { " and " }, StringSplitOptions.None);
            }//  end for
        }//  end ProcessSubTotalExtensions

        /// <summary>
        /// True when any sort field is one of the three special node types.
        /// </summary>
        private bool HasSpecialCasesNodes()
        {
            bool ret = false;

            for (int i = 0; i < sortOrder.sortFields.Count; i++)
            {
                CaseListSpecial cls = sortOrder.sortFields[i].SpecialCase;
                if (cls == CaseListSpecial.PrmsTypes ||
                     cls == CaseListSpecial.RsvCategory || cls == CaseListSpecial.RsvClass)
                {
                    ret = true;
                    continue;
                }//  end if
            }//  end for

            return ret;
        }//  end HasSpecialCasesNodes


    
        /// <summary>
        /// Adds subtotal rows under each group for one grouping level. For each row of the level's
        /// subtotal table it builds a Blinds filter from the leading label columns, skips rows
        /// without a matching group, and resets the break state when the group changes. The filter
        /// is rewritten into a column condition stored with each subtotal row, and rows are added
        /// where the subtotal labels first change, linked to parents as in
        /// fillGrandTotalSubTotalRows.
        /// </summary>
        private void fillChildSubtotalsA(int subtotalIndex, int subTotalCount, int sortFldIndex)
        {
            DataRow[] drSel;
            string selColumn,  labelVal, comValue;
            string[] labelsRead = new string[5];
            string[] labelsBreak = new string[5];
            
            int[] brkIndexes = new int[5];
            int actualColumnType;
            
            bool useQuotes;
            commercialStatusValues commStatus = new commercialStatusValues();
            int ndx;
            long blindVal, currentBlind;
            currentBlind = 0;
            StringBuilder dataSetLabel = new StringBuilder();
            StringBuilder extraQuery = new StringBuilder();
            DataTable dt = caseListTable.GetSubTotalTable(subtotalIndex);

            if (dt == null)
                return;

            int st = sortOrder.sortFields[subtotalIndex].C_ListSortFieldsId;

            // Helper columns go first so that the remaining value columns sit at the positions
            // used below.
            removeSpecialCaseColumns(dt);

            for (int j = 0; j < dt.Rows.Count; j++)
            {
                // Example: subtotalIndex 2 with leading values North and blank gives "Label0 =
                // 'North' and Label1 = 'Missing'".
                selColumn = BuildBlindFilter(subtotalIndex, dt.Rows[j], out comValue);

                drSel = Blinds.Select(selColumn);

                if (drSel.Length <= 0)
                    continue;

                blindVal = drSel[0].Field<long>(0);
                drSel[0].Field<string>(3);
                // A new group starts fresh break labels and parent ids, so subtotals never link
                // across groups.
                if (blindVal != currentBlind)
                {
                    for (int k = 0; k < 5; k++)
                    {
                        labelsRead[k] = string.Empty;
                        labelsBreak[k] = string.Empty;
                        brkIndexes[k] = 0;
                    }//  end for

                    currentBlind = blindVal;
                    brkIndexes[0] = 0;

                    dataSetLabel.Remove(0, dataSetLabel.Length);
                }// end if

                extraQuery.Remove(0, extraQuery.Length);
                extraQuery.Append(selColumn);
                // Rewrites each LabelN term into the grouping field's alias.column, pairing LabelN
                // with sortFields[N+1]. For example, "Label0 = 'North'" becomes alias.column =
                // 'North' for the second sort field.
                for (int j1 = 1; j1 < sortOrder.sortFields.Count; j1++)
                {
                    if (sortOrder.sortFields[j1].GroupField == false )
                        break;

                    if (sortOrder.sortFields[j1].SpecialCase == CaseListSpecial.CommercialStatus)
                    {
                        // For commercial status, the label is looked up in the sorted status list,
                        // and the quoted label is replaced by its id on the status column.
                        commStatus.Label = comValue;
                        ndx = CommStatusList.values.BinarySearch(commStatus);
                        if (ndx >= 0)
                        {
                            extraQuery.Replace("Label" + (j1 - 1).ToString(), "ees.EcoStatus");
                            extraQuery.Replace("'" + CommStatusList.values[ndx].Label + "'", CommStatusList.values[ndx].Id.ToString());
                        }//  end if
                    }//  end if
                    else
                    {
                        extraQuery.Replace("Label" + (j1 - 1).ToString(),
                        sortOrder.sortFields[j1].SelectTableAlias + "." + sortOrder.sortFields[j1].ActualSortColumn);
                    }//  end else
                    if (sortOrder.sortFields[j1].SpecialCase == CaseListSpecial.RsvClassCategory)
                    {
                        extraQuery = new StringBuilder(buldSubTotalExtraQuery(extraQuery.ToString(), sortOrder.sortFields[j1]));
                    }//  end if
                }//  end for

                // Subtotal value columns follow the subtotalIndex label columns, and the reservoir
                // class/category case reads three columns further on.
                actualColumnType = subtotalIndex;
                useQuotes = false;
                for (int i = 0; i < subTotalCount; actualColumnType++, i++)
                {
                    if (sortOrder.sortFields[subtotalIndex].SubTotalFields[i].ActualColumnType == "System.String")
                    {
                        useQuotes = true;
                    }//  end if

                    switch (sortOrder.sortFields[subtotalIndex].SpecialCase)
                    {
                        case CaseListSpecial.RsvClassCategory:
                            comValue = Convert.ToString (dt.Rows[j][actualColumnType + 3]);
                            break;

                        case CaseListSpecial.PrmsTypes:
                        case CaseListSpecial.RsvCategory:
                        case CaseListSpecial.RsvClass:
                        case CaseListSpecial.CommercialStatus:
                            comValue = Convert.ToString( dt.Rows[j][actualColumnType]);
                            break;

                        default:
                            comValue = Convert.ToString( dt.Rows[j][actualColumnType]);
                            break;
                    }//  end switch
                    

                    if (isColumnSpecial(dt.Columns[actualColumnType]))
                    {
                        useQuotes = false;
                        actualColumnType++;
                    }//  end if

                    switch (sortOrder.sortFields[subtotalIndex].SpecialCase)
                    {
                        case CaseListSpecial.RsvClassCategory:
                            labelVal = Convert.ToString( dt.Rows[j][actualColumnType + 3]);
                            break;

                        case CaseListSpecial.PrmsTypes:
                        case CaseListSpecial.RsvCategory:
                        case CaseListSpecial.RsvClass:
                        case CaseListSpecial.CommercialStatus:
                            labelVal = Convert.ToString( dt.Rows[j][actualColumnType]);
                            break;

                        default:
                            labelVal = Convert.ToString( dt.Rows[j][actualColumnType]);
                            break;
                    }//  end switch


                    labelsRead[i] = labelVal;

                    int totals;
                    if (sortOrder.sortFields[subtotalIndex].Totals)
                        totals = 0;
                    else
                        totals = 1;

                    switch (this.checkBreakPoint(labelsRead, labelsBreak))
                    {
                        case 0:
                            brkIndexes[1] = AddSubTotalRow(brkIndexes[0], currentBlind, labelVal, st
                                , sortOrder.sortFields[subtotalIndex].SubTotalFields[i], comValue.Trim(), extraQuery.ToString(), dataSetLabel, totals, useQuotes);
                            break;
                        case 1:
                            brkIndexes[2] = AddSubTotalRow(brkIndexes[1], currentBlind, labelVal, st,
                                sortOrder.sortFields[subtotalIndex].SubTotalFields[i], comValue.Trim(), extraQuery.ToString(), dataSetLabel, totals, useQuotes);
                            break;
                        case 2:
                            brkIndexes[3] = AddSubTotalRow(brkIndexes[2], currentBlind, labelVal, st,
                                sortOrder.sortFields[subtotalIndex].SubTotalFields[i], comValue.Trim(), extraQuery.ToString(), dataSetLabel, totals, useQuotes);
                            break;
                        case 3:
                            brkIndexes[4] = AddSubTotalRow(brkIndexes[3], currentBlind, labelVal, st,
                                sortOrder.sortFields[subtotalIndex].SubTotalFields[i], comValue.Trim(), extraQuery.ToString(), dataSetLabel, totals, useQuotes);
                            break;
                        case 4:
                            break;
                        case -1:
                            break;
                    }//  end switch
                }//  end for
            }//  end for
        }//  end fillChildSubtotalsA

        /// <summary>
        /// Drops the four helper columns by name when present, so the column positions used later
        /// line up.
        /// </summary>
        private void removeSpecialCaseColumns( DataTable dt)
        {
            int ndx;

            ndx = dt.Columns.IndexOf("#commStatus#");
            if ( ndx >= 0)
            {
                dt.Columns.RemoveAt(ndx);
            }//  end if

            ndx = dt.Columns.IndexOf("#Class#");
            if (ndx >= 0)
            {
                dt.Columns.RemoveAt(ndx);
            }//  end if

            ndx = dt.Columns.IndexOf("#rsvC#");
            if (ndx >= 0)
            {
                dt.Columns.RemoveAt(ndx);
            }//  end if

            ndx = dt.Columns.IndexOf("#rsvCat#");
            if (ndx >= 0)
            {
                dt.Columns.RemoveAt(ndx);
            }//  end if
        }//  removeSpecialCaseColumns

        /// <summary>
        /// Splits the condition on "and". For a term whose value holds commas, it fills the field's
        /// SpecialCaseQuery placeholders #class#, #rclass# and #rcat# with the first three values,
        /// unquoted and trimmed, and joins the pieces with " and ". Other terms are appended as
        /// they are. A comma term with fewer than three values throws.
        /// </summary>
        private string buldSubTotalExtraQuery(string tempQuery, SortFieldsStruc struc)
        {
            string[] labels, vals;
            string newQuery = "";
            labels = tempQuery.Split(new string[] { "and" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < labels.Length; i++)
            {
                if (labels[i].Contains(","))
                {
                    if (struc.SpecialCase == CaseListSpecial.RsvClassCategory)
                    {
                        vals = labels[i].Substring(labels[i].IndexOf("=") + 1).Split(new char[] { ',' });
                        for (int j = 0; j < vals.Length; j++)
                            vals[j] = vals[j].Replace("'", "");
                        struc.SpecialCaseQuery = struc.SpecialCaseQuery.Replace("#class#", "'" + vals[0].Trim() + "'");
                        struc.SpecialCaseQuery = struc.SpecialCaseQuery.Replace("#rclass#", "'" + vals[1].Trim() + "'");
                        struc.SpecialCaseQuery = struc.SpecialCaseQuery.Replace("#rcat#", "'" + vals[2].Trim() + "'");
                        if (newQuery.Length > 0)
                            newQuery = newQuery.Trim() + " and " + struc.SpecialCaseQuery;
                        else
                            newQuery = struc.SpecialCaseQuery;
                    }//  end if
                }//  end if
                else
                    newQuery = newQuery.Trim() + labels[i];
            }//  end for

            return newQuery;
        }//  end buldSubTotalExtraQuery

        /// <summary>
        /// Builds a Blinds.Select filter over Label0 to Label(tableIndex-1) from the row's leading
        /// columns, turning null or blank values into "Missing", as PrimeAddRow stores them.
        /// comValue returns the last non-null value read. For tableIndex 1 it adds "Label1 = 'A'"
        /// when that subtotal table has a Label1 column, so that only groups with an unused second
        /// level match.
        /// </summary>
        private string BuildBlindFilter(int tableIndex, DataRow dr,
                                        out string comValue)
        {
            StringBuilder sb = new StringBuilder();
            string tempBlind;
            string lblRoot = "Label";
            string a = "Label1 = 'A'";
            comValue = "";
            for (int i = 0; i < tableIndex; i++)
            {
                if (sb.Length > 0)
                    sb.Append(" and ");

                sb.Append(lblRoot + i.ToString() + " = '");
                if (dr[i] == DBNull.Value)
                    tempBlind = "Missing";
                else
                {
                    tempBlind = dr.Field<string>(i).Trim();
                    comValue = tempBlind;

                    if (tempBlind.Trim() == string.Empty)
                        tempBlind = "Missing";
                }//  end else
                sb.Append(tempBlind + "'");
            }//  end for


            if (tableIndex == 1)
            {
                if (caseListTable.SubTotalTables[tableIndex].Columns.IndexOf("Label1") >= 0)
                    sb.Append(" and " + a);
            }//  end if

            return sb.ToString();
        }

        /// <summary>
        /// True only for the three PRMS id column names listed, whose label sits in the following
        /// column.
        /// </summary>
        private bool isColumnSpecial(System.Data.DataColumn col)
        {
            bool ret = false;

            switch (col.ColumnName)
            {
                case "stPRMS - ClassificationId":
                case "stPRMS - CategoryId":
                case "stPRMS - SubcategoryId":
                    ret = true;
                    break;
            }

            

            return ret;
        }

        /// <summary>
        /// Appends a SubTotals row and returns its id, the row count after adding. Root rows
        /// (parentId 0) put blindId in column 1, while child rows put -1 there and link through
        /// ParentSubTotalId. Column 7 is startSubTotalCaseId plus the id, column 8 the alias.column
        /// to select, column 9 the value (quoted for strings), column 10 the list table, column 11
        /// the group condition or "None", and column 15 marks plain (0), id-code (1) or Unknown
        /// id-code (2) rows.
        /// </summary>
        private int AddSubTotalRow(int parentId, long blindId, string colLabel, int sortFldId, SubTotalStruc sts, string saveValue,
                                    string extraQuery, StringBuilder stExtra, int totals, bool useQuotes = false)
        {
            int ret;
            string test;
            DataRow dr = SubTotals.NewRow();
            dr.SetField<int>(0,SubTotals.Rows.Count + 1);
            ret = SubTotals.Rows.Count + 1;
            dr.SetField<long>(6,blindId);

            if (parentId != 0)
            {
                dr.SetField<long>(1,-1);
            }//  end if
            else
            {
                dr.SetField<long>(1,blindId);
            }//  end else
            dr.SetField<int>(2,parentId);

            dr.SetField<string>(3,colLabel.Trim());
            SubTotals.Rows.Add(dr);

            dr.SetField<int>(7,startSubTotalCaseId + ret);

            if (sts.IdCodeId > 0)
            {
                dr.SetField<string>(8,sts.SortTableAlias + sts.IdCodeId.ToString() + "." + sts.ActualSortColumn);
                dr.SetField<int>(15, 1);//  indicator this is an idCode
            }// end if
            else
            {
                dr.SetField<string>(8,sts.SortTableAlias + "." + sts.ActualSortColumn);
                dr.SetField<int>(15, 0);
            }// end else

            if (useQuotes == true)
            {
                dr.SetField<string>(9,"'" + saveValue.Trim() + "'");
            }
            else
                dr.SetField<string>(9,saveValue);

            dr.SetField<string>(10,tablesList.getTableName(sts.ActualListTablesId, sts.IdCodeId));

            if (extraQuery.Length > 0)
            {
                test = reformatExtraQuery(extraQuery);
                if (stExtra.Length > 0)
                    dr.SetField<string>(11,test + " " + stExtra.ToString());
                else
                    dr.SetField<string>(11,test);

                // An Unknown id-code value is matched as empty or null, so column 9 holds that
                // test instead of a value.
                if ((sts.IdCodeId > 0) && (colLabel.Trim().Contains("Unknown")))
                {
                    test = "((" + sts.SelectTableAlias + sts.IdCodeId.ToString() + "."  + sts.ActualSortColumn + " = '') " +
                            "or (" + sts.SelectTableAlias + sts.IdCodeId.ToString() + "." + sts.ActualSortColumn + " is null)) ";

                    dr.SetField<string>(9,test);
                    dr.SetField<int>(15, 2);

                }//  end if

            }//  end if
            else
            {
                if ( (sts.IdCodeId > 0) && (colLabel.Trim().Contains("Unknown")) )
                {
                    test = "((" + sts.SelectTableAlias + sts.IdCodeId.ToString() + "." + sts.ActualSortColumn + " = '') " +
                            "or (" + sts.SelectTableAlias + sts.IdCodeId.ToString() + "." + sts.ActualSortColumn + " is null)) ";

                    dr.SetField<string>(9, test);
                    dr.SetField<string>(11,"None");
                    dr.SetField<int>(15, 2);
                }
                else
                    dr.SetField<string>(11,"None");
            }//  end else

            if (sts.C_ListColumnsId == 176) // catsubcat
                dr.SetField<string>(12,BuildCatsubcat(saveValue));

            // Column 13 (deleteBlindId) records the owning group, and column 14 the totals flag.
            dr.SetField<long>(13,blindId);
            dr.SetField<int>(14,totals);
            dr.SetField<string>(16,sts.ColumnLabel);

            return ret;
        }//  end AddSubTotalRow

        /// <summary>
        /// Renames the aliases cla, rClass and rCat to cc, then checks each "name = value" term.
        /// Class, reservoir-class and reservoir-category sort numbers are swapped from label to id
        /// through the sorted lookup lists, and Unknown values of fields other than Reservoir,
        /// Field and Zone become name = '' tests. When nothing converts, the renamed query comes
        /// back whole; otherwise only the converted pieces are joined with " and ".
        /// </summary>
        private string reformatExtraQuery(string extraQuery)
        {
            string ret = "";
            string[] token1, token2;
            int pos = -1;
            commercialStatusValues cs = new commercialStatusValues();

            StringBuilder sbQFmly = new StringBuilder();
            StringBuilder sbClass = new StringBuilder();
            StringBuilder sbRsvC = new StringBuilder();
            StringBuilder sbRsvCat = new StringBuilder();
            StringBuilder blnkNames = new StringBuilder();

            extraQuery = extraQuery.Replace("cla", "cc").Replace("rClass", "cc").Replace("rCat", "cc");

            token1 = extraQuery.Split(new string[] { " and " }, StringSplitOptions.None);
            if (token1.Length == 0)
                return ret;
            ret = extraQuery;

            for (int i = 0; i < token1.Length; i++)
            {
                token2 = token1[i].Split(new char[] { '=' });
                for (int j = 0; j < token2.Length; j++)
                {
                    cs.Label = token2[1].Replace("'", "").Trim();
                    if (String.Compare(token2[0], "ClassSortNumber", true) == 0)
                    {

                        pos = CommStatusList.classificationValues.BinarySearch(cs);
                        if (pos >= 0)
                        {
                            token2[1] = CommStatusList.classificationValues[pos].Id.ToString();
                            sbClass.Append(token2[0] + " = " + token2[1]);
                        }//  end if
                    }//  end if

                    if (token2[0].Contains("RsvClassSortNumber"))
                    {
                        pos = CommStatusList.categoryValues.BinarySearch(cs);
                        if (pos >= 0)
                        {
                            token2[1] = CommStatusList.categoryValues[pos].Id.ToString();
                            sbRsvC.Append(token2[0] + " = " + token2[1]);
                        }//  end if
                    }//  end if

                    if (token2[0].Contains("RsvCatSortNumber"))
                    {
                        pos = CommStatusList.subcategoryValues.BinarySearch(cs);
                        if (pos >= 0)
                        {
                            token2[1] = CommStatusList.subcategoryValues[pos].Id.ToString();
                            sbRsvCat.Append(token2[0] + " = " + token2[1]);
                        }//  end if
                    }//  end if

                    if (j == 1 && token2[1].Contains("Unknown") && (!token2[0].Contains("Reservoir")) && (!token2[0].Contains("Field")) && (!token2[0].Contains("Zone")))
                    {
                        if (blnkNames.Length > 0)
                            blnkNames.Append(" and ");
                        blnkNames.Append(token2[0] + " = '' ");
                    }//  end if
                }//  end for
            }//  end for
            if ((sbClass.Length <= 0) && (sbRsvC.Length <= 0) && (sbRsvCat.Length <= 0) && (blnkNames.Length <= 0))
                sbQFmly.Append(ret);
            else
            {
                if (sbClass.Length > 0)
                {
                    if (sbQFmly.Length > 0)
                        sbQFmly.Append(" and ");
                    sbQFmly.Append(sbClass.ToString());
                }//  end if

                if (sbRsvC.Length > 0)
                {
                    if (sbQFmly.Length > 0)
                        sbQFmly.Append(" and ");
                    sbQFmly.Append(sbRsvC.ToString());
                }//  end if

                if (sbRsvCat.Length > 0)
                {
                    if (sbQFmly.Length > 0)
                        sbQFmly.Append(" and ");
                    sbQFmly.Append(sbRsvCat.ToString());
                }//  end if

                if (blnkNames.Length > 0)
                    sbQFmly.Append(blnkNames.ToString());
            }//  end else

            return sbQFmly.ToString();
        }//  end reformatExtraQuery

        /// <summary>
        /// Turns a "class, category" label pair into a condition on both sort numbers, loading the
        /// lookup lists on first use. For example, labels found at sort ids n and m give
        /// "(cc.RsvClassSortNumber = n and cc.RsvCatSortNumber = m) ". A label that is not found
        /// gives a negative BinarySearch result, and the indexer then throws.
        /// </summary>
        private string BuildCatsubcat(string colValue) {
            CatsubCatStruc csc = new CatsubCatStruc();
            
            string ret = string.Empty;
            if (rsvClassSortIdList == null) {
                rsvClassSortIdList = new List<CatsubCatStruc>();
                FillClassList();
            }

            if (rsvCatSortIdList == null) {
                rsvCatSortIdList = new List<CatsubCatStruc>();
                FillCatList();
            }

            string[] val = colValue.Split(new char[] { ',' });
            csc.Label = val[0];
            int res;

            try {
                res = rsvClassSortIdList.BinarySearch(csc);
            }
            catch( Exception e)
            {
                throw new Exception(e.Message);
            }
            StringBuilder ts = new StringBuilder("(cc.RsvClassSortNumber = "
                + rsvClassSortIdList[res].SortId.ToString());
            csc.Label = val[1].Trim();
            res = rsvCatSortIdList.BinarySearch(csc);

            return ts.ToString().Trim() + " and cc.RsvCatSortNumber = " + rsvCatSortIdList[res].SortId.ToString() + ") ";
        }

        /// <summary>
        /// Loads reservoir classes ordered by label, the order BuildCatsubcat's BinarySearch relies
        /// on. The connection is closed only if it was opened here.
        /// </summary>
        private void FillClassList()
        {
            bool closeIt = false;

            this.ado.clearParameters();
            this.ado.CmdType = System.Data.CommandType.Text;
            this.ado.CmdText = "select rc.RsvClassSortNumber, rc.Label\r\n" + 
                                    "         from corp.RsvClass rc\r\n" + 
                                  "         order by rc.Label";

            if (this.ado.State != ConnectionState.Open)
            {
                this.ado.openConnection();
                closeIt = true;
            }//  end if

            this.ado.ExecuteReader();
            while (this.ado.Read())
            {
                CatsubCatStruc csc = new CatsubCatStruc();
                csc.SortId = this.ado.GetInt32(0);
                csc.Label = this.ado.GetString(1).Trim();

                this.rsvClassSortIdList.Add(csc);
            }//  end while
            if(closeIt == true)
                this.ado.closeConnection();
        }

        /// <summary>
        /// Loads reservoir categories ordered by label for the same binary search, with the same
        /// connection handling.
        /// </summary>
        private void FillCatList()
        {
            bool closeIt = false;

            this.ado.clearParameters();
            this.ado.CmdType = System.Data.CommandType.Text;
            this.ado.CmdText = "select rc.RsvCatSortNumber, rc.Label\r\n" +
                                    "         from corp.RsvCategory rc\r\n" +
                                  "         order by rc.Label";

            if (this.ado.State != ConnectionState.Open)
            {
                this.ado.openConnection();
                closeIt = true;
            }//  end if

            this.ado.ExecuteReader();
            while (this.ado.Read())
            {
                CatsubCatStruc csc = new CatsubCatStruc();
                csc.SortId = this.ado.GetInt32(0);
                csc.Label = this.ado.GetString(1).Trim();

                this.rsvCatSortIdList.Add(csc);
            }//  end while

           
            if (closeIt == true)
                this.ado.closeConnection();
        }

        /// <summary>
        /// Returns the first level whose label changed, or -1, updates that level and blanks every
        /// deeper one so they break next time. The comparison is case-sensitive. For example, read
        /// [Oil, Shut] against break [Oil, Active] returns 1 and leaves break as [Oil, Shut].
        /// </summary>
        private int checkBreakPoint(string[] readLabels, string[] breakLabels)
        {
            int ret = -1;
            for (int i = 0; i < readLabels.Length; i++)
            {
                if(readLabels[i] != breakLabels[i])
                {
                    breakLabels[i] = readLabels[i];
                    ret = i;
                    for (int j = ret + 1; j < readLabels.Length; j++)
                    {
                        breakLabels[j] = string.Empty;
                    }//  end for
                    break;
                }
            }//  end for
            return ret;
        }//  end checkBreakPoints

        /// <summary>
        /// Adds Label0 to Label(GroupCount-2), defaulting to "A", which the label readers treat as
        /// an unused level.
        /// </summary>
        private void AddBlindColumns()
        {
            DataColumn dc;
            DataColumn[] pk = new DataColumn[GroupCount];

            for (int i = 0; i < GroupCount - 1; i++)
            {
                dc = new DataColumn("Label" + i.ToString(), System.Type.GetType("System.String"));
                dc.DefaultValue = "A";
                Blinds.Columns.Add(dc);
                pk[i] = dc;
            }//  end for
        }

        /// <summary>
        /// Removes Label0 and every column after it. When there is no Label0, IndexOf gives -1 and
        /// nothing is removed.
        /// </summary>
        private void RemoveBlindColumns()
        {
            Blinds.PrimaryKey = null;
            int start = Blinds.Columns.IndexOf("Label0");
            if (start > 0)
            {
                for (int i = Blinds.Columns.Count - 1; i >= start; i--)
                {
                    Blinds.Columns.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Finds the group id whose labels match SubReadId up to depth. Single quotes are doubled
        /// for the filter, and blank entries become "Missing" in the caller's array as well. It
        /// throws when no group matches.
        /// </summary>
        private int FindBlindId(string[] SubReadId, int depth)
        {
            StringBuilder sb = new StringBuilder();
            
            StringBuilder selectLabel = new StringBuilder();

            for (int i = 0; i <= depth; i++)
            {
                if(i>0)
                    sb.Append( " and ");

                if (SubReadId[i].Contains("'"))
                {
                    sb.Append("Label" + i.ToString() + " = '" + SubReadId[i].Trim().Replace("'","''") + "'");
                }//  end if
                else
                {
                    if (SubReadId[i].Trim() == string.Empty)
                        SubReadId[i] = "Missing";
                    sb.Append("Label" + i.ToString() + " = '" + SubReadId[i].Trim() + "'");
                }//  end else
            }//  end for

            DataRow[] drSel = Blinds.Select(sb.ToString());

            return (int)drSel[0].Field<long>(0);
        }

        /// <summary>
        /// Builds an empty table whose columns come from the report metadata for tName, in
        /// ColumnSequence order: bigint becomes Int64, int becomes Int32, bit becomes Boolean
        /// defaulting to false, and anything else becomes String. Failures are wrapped, and the
        /// connection is closed only if it was opened here.
        /// </summary>
        private DataTable BuildIdTable(string tName)
        {
            bool closeIt = false;

            DataTable dt = new DataTable();

            this.ado.clearParameters();
            this.ado.AddInputParameter("inTableName", tName);

            this.ado.CmdType = System.Data.CommandType.Text;
            this.ado.CmdText = "select rd.ColumnLabel, rd.ColumnType, rd.IsPkField, rd.MaxSize\r\n" +
                                "          from PhdReports.RptMeta.ReportDefinitions rd\r\n" +
                                "          where rd.Label = @inTableName\r\n" +
                                "          order by rd.ColumnSequence";
            try
            {
                if (this.ado.State != ConnectionState.Open)
                {
                    this.ado.openConnection();
                    closeIt = true;
                }//  end if

                this.ado.ExecuteReader();
                string name, tempLit;

                while (this.ado.Read())
                {
                    DataColumn dc;
                    name = this.ado.GetString(0).Trim();

                    tempLit = this.ado.GetString(1).Trim();
                    switch (tempLit)
                    {
                        case "bigint":
                            dc = new DataColumn(name, typeof(System.Int64));
                            dt.Columns.Add(dc);
                            break;
                        case "int":
                            dc = new DataColumn(name, typeof(System.Int32));
                            dt.Columns.Add(dc);
                            break;
                        case "bit":
                            dc = new DataColumn(name, typeof(System.Boolean));
                            dc.DefaultValue = false;
                            dt.Columns.Add(dc);
                            break;
                        case "varchar":
                            dc = new DataColumn(name, typeof(System.String));
                            dt.Columns.Add(dc);
                            break;
                        default:
                            dc = new DataColumn(name, typeof(System.String));
                            dt.Columns.Add(dc);
                            break;
                    }//  end switch
                }//  end while
            }//  end try
            catch( Exception e)
            {
                throw new Exception("Cannot create the break point summary table.", e);
            }//  end catch
            finally
            {
                if(closeIt== true && this.ado.State != ConnectionState.Closed )
                    this.ado.closeConnection();
            }//  end finally

            return dt;
        }//  end BuildIdTable

        /// <summary>
        /// Copies each row's case inside one serializable transaction, reusing one parameter set
        /// and changing only the original id for each call. It returns the new id of the first
        /// copy, or -1 for an empty array. On failure it flags the transaction and rethrows, and
        /// the transaction is ended in finally.
        /// </summary>
        public int CopyCases(int scenId, System.Data.DataRow[] rows)
        {
            int retVar;
            int ret = -1;

            this.ado.clearParameters();

            this.ado.CmdType = System.Data.CommandType.StoredProcedure;
            this.ado.CmdText = "cases.CopyCase";

            this.ado.AddInputParameter<int>("inScenId", scenId);
            this.ado.AddInputParameter<int>("inOrigCaseId", 0);
            this.ado.AddInputParameter<bool>("inCopyIncr", false);
            this.ado.AddInputParameter<bool>("inIsDuplicate", true);
            this.ado.AddOutputParameter<int>("outCaseId");

            try
            {
                this.ado.openConnection();
                this.ado.BeginTransaction(IsolationLevel.Serializable);

                for (int i = 0; i < rows.Length; i++)
                {
                    this.ado.SetInputParameter<int>("inOrigCaseId", rows[i].Field<int>(0));

                    // The output value is read from the last parameter, the outCaseId added above.
                    retVar = this.ado.ExecuteNonQueryOut("cases.CopyCase",
                       System.Data.CommandType.StoredProcedure, this.ado.Command.Parameters.Count - 1);

                    if (i == 0)
                    {
                        ret = retVar;
                    }//  end if
                }//  end for
            }//  end try
            catch (Exception e)
            {
                this.ado.TransactionError = true;
                ret = 0;
                throw new Exception("Copying cases failed.", e);
            }//  end catch
            finally
            {
                if (this.ado.State != System.Data.ConnectionState.Closed)
                {
                    this.ado.EndTransaction();
                    this.ado.closeConnection();
                }//  end if
            }//  end finally
            return ret;
        }

        /// <summary>
        /// Creates an incremental for each row's case in one serializable transaction, changing
        /// only the parent id between calls. On failure it flags the transaction and rethrows.
        /// </summary>
        public void CopyIncremental(int scenId, System.Data.DataRow[] rows)
        {
            this.ado.clearParameters();

            this.ado.CmdType = System.Data.CommandType.StoredProcedure;
            this.ado.CmdText = "cases.CreateIncremental";

            this.ado.AddInputParameter<int>("inScenId", scenId);
            this.ado.AddInputParameter<int>("inParentId", 0);  

            try
            {
                this.ado.openConnection();
                this.ado.BeginTransaction(IsolationLevel.Serializable);

                for (int i = 0; i < rows.Length; i++)
                {
                    this.ado.SetInputParameter<int>("inParentId", rows[i].Field<int>(0));

                    this.ado.ExecuteNonQuery();
                }//  end for
            }//  end try
            catch (Exception e)
            {
                this.ado.TransactionError = true;
                throw new Exception("Copying cases failed.", e);
            }//  end catch
            finally
            {
                if (this.ado.State != System.Data.ConnectionState.Closed)
                {
                    this.ado.EndTransaction();
                    this.ado.closeConnection();
                }//  end if
            }//  end finally
        }//  end CopyIncremental

        /// <summary>
        /// Returns the list rows of a group's direct children. Children not in the current list are
        /// left out.
        /// </summary>
        public List<DataRow> findGroupChildren(int parentCaseId)
        {
            List<int> caseIds;
            List<DataRow> dataRows;

            caseIds = this.readGroupChildIds(parentCaseId);

            if (caseIds.Count <= 0)
                dataRows = new List<DataRow>();
            else
                dataRows = this.findCaseListDataRows(caseIds);

            return dataRows;
        }//  end findGroupChildren

        /// <summary>
        /// Reads child ids through a separate named data-access object, created and destroyed per
        /// call, so the shared ado's parameters and command stay as they were.
        /// </summary>
        private List<int> readGroupChildIds(int pCaseId)
        {
            IPhdAdo ldAdo2;

            ldAdo2 = phdSqlDalCl.CreatePhdSqlDal("worker",phdSqlDalCl.GetDefaultConnStr());
            
            ldAdo2.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
            ldAdo2.AddInputParameter<int>("inCaseId", pCaseId);
            ldAdo2.AddInputParameter<int>("inParentLevel", 2);

            ldAdo2.CmdType = CommandType.StoredProcedure;
            ldAdo2.CmdText = "groups.GetChildOneLevel";
            ldAdo2.openConnection();

            ldAdo2.ExecuteReader();
            List<int> caseIds = new List<int>();
            while (ldAdo2.Read())
            {
                caseIds.Add(ldAdo2.GetInt32(0));
            }//  end while

            ldAdo2.closeConnection();
            
            phdSqlDalCl.DestroyPhdSqlDal("worker");

            return caseIds;
        }//  end readGroupChildIds

        /// <summary>
        /// True when any queued report job is for the current case only. caseListReports must
        /// already exist.
        /// </summary>
        public bool IsCurrentCaseActive()
        {
            bool ret = false;
            for (int i = 0; i < this.caseListReports.Count; i++)
            {
                if (caseListReports[i].CurrentCase == true)
                {
                    ret = true;
                    break;
                }//  end if
            }//  end for

            return ret;
        }//  end IsCurrentCaseActive
    }//  end CaseListCl
}//  end PRIVARA.PhdSql.CaseList
