/*
 * Manages report groups and their case membership for the current project. It uses a DataSet
 * holding one header row, the group rows in BlindDt and the case rows in CasesDt. LoadReportGroups
 * rebuilds the tables and fills the header and group rows from three select statements prepared in
 * FillGroupSelects. LoadCase then fills the case rows with the SQL built in CaseSpecificSql.
 * Changes to group rows reach RowChanged, which sends them to the group upsert procedure with a
 * row action. Case membership changes go to the case upsert procedure as one table parameter. A
 * "RefreshCaselist" event reloads everything.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;
using EcoIface;
using PRIVARA.EventManager;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.PhdSql.CaseList.ReportGroups
{

    /// <summary>
    /// Shared column positions, table and relation names, column labels and stored procedure names
    /// for report group screens.
    /// </summary>
    public static class ReportGroupUiConst
    {

        internal const int ProjectSelect = 0;
        internal const int ProjectScenSelect = 1;
        /// <summary>
        /// These are indexes into grpSelectStatments. LoadHeaders runs the statements in this
        /// order.
        /// </summary>
        internal const int GrpTitle = 0;        // Title of report group with no cases
        internal const int GrpAllCurrent = 1;   // All cases ReportGroupId=-1
        internal const int GrpWithCases = 2;    // All other report groups but only when they have cases

        public const int RptGrpIdPos = 0;
        public const string RptHdrTableName = "Header";
        /// <summary>
        /// RptHdrTableName must stay "Header", because BuildDataSet checks GroupDs.Tables["Header"]
        /// to decide whether the DataSet is already built.
        /// </summary>
        public static string RptGrpTableName = "Report Groups Table";
        public static string RptCasesTableName = "Cases";
        public const string HeaderToGroupRelationName = "MainHeaderToBlind";
        public static string GroupToCasesRelationName = "GroupToCases";

        internal const int RptGrpCaseIdPos = 1;
        internal const int RptGrpRowActionPos = 2;

        internal static string CaseIdColLbl = "CaseId";
        public static string ReportGroupIdColLbl = "ReportGroupId";
        public static string ReportGroupLabelColLbl = "Report Group";
        internal static string CaseNameColLbl = "Case Name";
        public static string IsIncrementalColLbl = "IsIncremental";
        public static string HasCasesColLbl = "Has Cases";
        
        /// <summary>
        /// tableParamLabel names the table parameter sent with caseTableSpLabel in
        /// WriteRptGrpCasesTable. groupTableSpLabel is called by the add, edit and delete methods
        /// for groups.
        /// </summary>
        internal static string tableParamLabel = "inTable";
        internal static string caseTableSpLabel = "phdRpt.Upsert_ReportGroupCase";
        internal static string groupTableSpLabel = "phdRpt.Upsert_ReportGroupGrp";

        /// <summary>
        /// Stays the same as the ReportCaseIdPos value that MakeCaseTable sets.
        /// </summary>
        internal const int CaseTableCaseIdPos = 2;
    }

    public class ReportGroupUi : GroupHeadersCl
    {
        /// <summary>
        /// Makes RowChanged calls run one at a time.
        /// </summary>
        private object lockObj;
        /// <summary>
        /// Equals the number of statement indexes: GrpTitle, GrpAllCurrent and GrpWithCases.
        /// </summary>
        private const int NumberGroupSelects = 3;
        /// <summary>
        /// Column positions in a group row, read by SetupParameters and DeleteReportGroup.
        /// EditReportGroup and DeleteReportGroup also overwrite column 2 with the record status
        /// before the procedure call.
        /// </summary>
        private const int ReportGroupIdPos = 0;
        private const int ReportGroupLabelPos = 1;
        private const int ReportGroupGpPos = 2;
     
        /// <summary>
        /// Static, so it is shared by every instance. It is 0 until MakeCaseTable builds a new
        /// CasesDt and sets it to 2. FillRptGrpCasesTable reads the case id of delete rows from
        /// this position.
        /// </summary>
        internal static int ReportCaseIdPos;
        protected DataTable  MainGroupHeader;
        protected SqlDataAdapter caseAdapter;
        private readonly localEventCl _lclEvent;
        /// <summary>
        /// Kept in a field so the same delegate instance stays registered under "RefreshCaselist"
        /// for the object's lifetime.
        /// </summary>
        private readonly Func<object, PhdEventArgs<string>, bool> _onRefreshCaselist;


        #region Object Properties

        /// <summary>
        /// When true, LoadCase ignores its group id and AddParametersCases passes a list of group
        /// ids instead of a single id.
        /// </summary>
        public bool ReadAllCases
        {
            get { return readAllCases; }
            set { readAllCases = value; }
        } 


        public DataTable RptGroupBlindTable
        {
            get
            {
                return BlindDt;
            }
        }

        public DataTable RptGroupCaseTable
        {
            get
            {
                return CasesDt;
            }
        }

        public DataTable  RptMainGroupTable
        {
            get
            {
                return MainGroupHeader;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Prepares the three group select statements before ReadAllCases is set, so they do not
        /// depend on that flag.
        /// </summary>
        public ReportGroupUi( bool allCases = false)
        {
            _lclEvent = new localEventCl();
            _onRefreshCaselist = OnRefreshCaselist;
            _lclEvent.addEventItem("RefreshCaselist", _onRefreshCaselist);

            FillGroupSelects(NumberGroupSelects);
            ReadAllCases = allCases;
            this.lockObj = new object();
        }

        /// <summary>
        /// Disposes the local event object when the finalizer runs.
        /// </summary>
        ~ReportGroupUi()
        {
            _lclEvent.Dispose();
        }

        /// <summary>
        /// Returns LoadReportGroups' result, which is false when no project or scenario is
        /// selected.
        /// </summary>
        private bool OnRefreshCaselist(object arg1, PhdEventArgs<string> arg2)
        {
            return LoadReportGroups();
        }
        #endregion

        #region Report Group database maintenance

        /// <summary>
        /// Saves phdAdo's command text and type, sets Insert parameters and runs the group upsert.
        /// A returned key above 0 is written to column 0, a detached row is added to BlindDt, and
        /// the changes are accepted. A key of 0 or less leaves the row as it was. The finally block
        /// puts the saved text and type back on both phdAdo and the adapter's select command, so
        /// later adapter fills run the earlier query, and it closes the connection.
        /// </summary>
        public virtual void AddReportGroup(DataRow dr)
        {
            int outKey;
            var qryCmd = phdAdo.CmdText;
            var qryType = phdAdo.CmdType;

            try
            {
                SetupParameters(dr, RecordStatus.Insert);

                phdAdo.openConnection();
                outKey = phdAdo.ExecuteNonQueryOut(ReportGroupUiConst.groupTableSpLabel, CommandType.StoredProcedure, 4);
               if (outKey > 0)
                {
                    dr[0] = outKey;
                    if (dr.RowState == DataRowState.Detached)
                        RptGroupBlindTable.Rows.Add(dr);
                    RptGroupBlindTable.AcceptChanges();
                } 
            }
            catch (PhdDbException exc)
            {
                throw new PhdDbException(exc);
            }
            catch (System.Exception exc)
            {
                throw new System.Exception("Not A Phd. Exception ", exc);
            }
            finally
            {
                phdAdo.CmdText = qryCmd;
                phdAdo.CmdType = qryType;
                adapter.SelectCommand.CommandText = qryCmd;
                adapter.SelectCommand.CommandType = qryType;

                if (phdAdo.State != ConnectionState.Closed)
                {
                    phdAdo.closeConnection();
                }
            }
        }

        /// <summary>
        /// Marks column 2 with the Change status and sends the row through the group upsert. A
        /// failure is rethrown as a new exception that carries only the original message.
        /// </summary>
        public void EditReportGroup(DataRow dr)
        {
            string cmdText = phdAdo.CmdText;
            CommandType cmdType = phdAdo.CmdType;

            try
            {
                dr[2] = (int)RecordStatus.Change;

                SetupParameters(dr, RecordStatus.Change);

                phdAdo.openConnection();
                phdAdo.ExecuteNonQueryOut(ReportGroupUiConst.groupTableSpLabel, CommandType.StoredProcedure, 3);
            }
            catch (System.Exception exc)
            {
                throw new System.Exception(exc.Message);
            }
            finally
            {

                phdAdo.CmdText = cmdText;
                phdAdo.CmdType = cmdType;
                adapter.SelectCommand.CommandText = cmdText;
                adapter.SelectCommand.CommandType = cmdType;

                if (phdAdo.State != ConnectionState.Closed)
                {
                    phdAdo.closeConnection();
                }
            }
        }


        /// <summary>
        /// Opens the connection only if it is not already open, and closes it only if it was opened
        /// here. After the procedure runs, the group's case rows are found with a filter
        /// expression, for example "ReportGroupId = 7" for group 7. They are removed locally with
        /// the private DeleteCases, with no database write of their own, and then the group row is
        /// deleted and BlindDt accepts the change.
        /// </summary>
        public void DeleteReportGroup(DataRow dr)
        {
            DataRow[] drs;
            int reportGrpId;
            bool opened = false;

            try
            {
                dr[2] = (int)RecordStatus.Delete;

                SetupParameters(dr, RecordStatus.Delete);

                if (phdAdo.State != ConnectionState.Open)
                {
                    phdAdo.openConnection();
                    opened = true;
                }

                phdAdo.ExecuteNonQueryOut(ReportGroupUiConst.groupTableSpLabel, CommandType.StoredProcedure, 4);

                reportGrpId = dr.Field<int>(ReportGroupIdPos);

                drs = CasesDt.Select(ReportGroupUiConst.ReportGroupIdColLbl + " = " + reportGrpId.ToString());
                DeleteCases(drs);

                dr.Delete();
                BlindDt.AcceptChanges();
            }
            catch (System.Exception exc)
            {
                throw new System.Exception("Deletion of the Report Group failed.", exc);
            }
            finally
            {
                if (opened)
                    if (phdAdo.State != ConnectionState.Closed)
                    {
                        phdAdo.closeConnection();
                    }
            }
        }

        /// <summary>
        /// Local only: the rows are marked deleted and AcceptChanges removes them from CasesDt.
        /// Nothing is written to the database.
        /// </summary>
        private void DeleteCases(DataRow[] rows)
        {
            int i;

            for (i = 0; i < rows.Length; i++)
            {
                rows[i].Delete();
            }

            CasesDt.AcceptChanges();
        }


        /// <summary>
        /// Clears all parameters, then adds the group id from column 0, the project id, the label
        /// from column 1, the row action and the output key "outAutoId". Column 0 must hold a
        /// value, because Field&lt;int&gt; throws on DBNull.
        /// </summary>
        private void SetupParameters(DataRow dr, RecordStatus action)
        {
            phdAdo.clearParameters();

            phdAdo.AddInputParameter<int>("inReportGroupId", dr.Field<int>(ReportGroupIdPos));
            phdAdo.AddInputParameter<int>("inProjectId", currentUser.ProjectId);
            phdAdo.AddInputParameter<string>("inLabel", dr.Field<string>(ReportGroupLabelPos));
            phdAdo.AddInputParameter<int>("inRowAction", (int) action);
            phdAdo.AddOutputParameter<int>("outAutoId");
        }

        public void RemoveEventHandlers()
        {
            if (BlindDt != null)
            {
                BlindDt.RowChanged -= new DataRowChangeEventHandler(RowChanged);
            }

        }

        #endregion

        #region Database Methods

        public bool LoadReportGroups()
        {
            // A project id or scenario id of 0 or less skips the whole reload and returns false.
            if (currentUser.ProjectId <= 0 || currentUser.ScenarioId <= 0 )
            {
                return false;
            }

            // The handler is removed before MakeTables, so rebuilding the tables does not trigger
            // saves.
            if (BlindDt != null)
            {
              BlindDt.RowChanged -= new DataRowChangeEventHandler(RowChanged);
            }

            MakeTables();
            LoadHeaders();
            return true;

        }
        protected override void CaseSpecificSql(C_ListQueryBuilder queryBuilder)
        {
            queryBuilder.selectStr = new StringBuilder();
            queryBuilder.selectStr.Append(@"declare @inScenId_1 int = dbo.getDefaultScenarioId();
        select rg.ReportGroupId, rg.Label [Report Group], rgc.CaseId [CaseId], 
                         cc.Label [Case Name] ");

            // A separating comma is added when more than one sort field is defined.
            if (caseList.SortOrder.sortFields.Count > 1)
            {
                queryBuilder.selectStr.Append(",");
            }

            if (queryBuilder.selectStr.ToString().Trim().EndsWith(","))
            {
                queryBuilder.selectStr.ToString().Trim().Remove(queryBuilder.selectStr.Length - 1);
            }

            queryBuilder.AddRptSelectColumns();

            queryBuilder.selectStr.Append(@" from phdRpt.ReportGroup rg
                  left outer join phdRpt.ReportGroupCases rgc on 
                    rg.ReportGroupId = rgc.ReportGroupId  
                  left outer join Cases.Scenario cs on 
                    cs.ProjProjectId = @inProjectId and
                    cs.CorpScenarioId = @inScenId_1 and
                    cs.CaseCaseId = rgc.CaseId and 
                    cs.Deleted = 0
                 left outer join cases.scenarioSettings ss on 
                   ss.corpScenarioId = cs.corpScenarioId and
                   ss.casecaseId = cs.caseCaseId
                 inner join cases.ScenarioReport sr on
                   sr.ScenarioId = cs.corpScenarioId and
                   sr.CaseId = cs.caseCaseId                   
                  inner join Cases.Cases cc on 
                    cc.CaseCaseId = rgc.CaseId ");
        }

        /// <summary>
        /// Writes a trace line with the calling thread id, then uses the base setup unchanged.
        /// </summary>
        public override void SetupLoadCases()
        {
            Trace.WriteLine("Set up load cases (virtual) report group UI object calling base, thread Id " + Thread.CurrentThread.ManagedThreadId.ToString());

            base.SetupLoadCases();
        }
         
        /// <summary>
        /// The order matters. The setup runs first, AddParametersCases adds inRptGroupId as 0, the
        /// rows are cleared, and only then is the real group id set before Fill. Example:
        /// LoadCase(5) with ReadAllCases false queries group 5. With ReadAllCases true, rptGrpId is
        /// ignored.
        /// </summary>
        public void LoadCase(int rptGrpId)
        {
            Trace.WriteLine("Load case Report Group, thread Id " + Thread.CurrentThread.ManagedThreadId.ToString());

            SetupLoadCases();
            AddParametersCases();

            CasesDt.Rows.Clear();

            if (! ReadAllCases)
            {
                phdAdo.SetInputParameter<int>("inRptGroupId", rptGrpId);
            }

            adapter.Fill(CasesDt);
        }

        /// <summary>
        /// Clears all parameters and adds the project id. With ReadAllCases, it collects the ids of
        /// group rows whose column 2 is -1 into a comma-separated string: ids 3 and 8 give "3, 8".
        /// If no row matches, an empty string is passed. Sort parameters are added only when the
        /// query builder has any.
        /// </summary>
        private void AddParametersCases()
        {
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inProjectId", currentUser.ProjectId );

            if (! ReadAllCases)
            {
                phdAdo.AddInputParameter<int>("inRptGroupId", 0 );
            }
            else
            {
                var sb = new StringBuilder();

            for (var i = 0; i < BlindDt.Rows.Count; i++)
                {
                    if (BlindDt.Rows[i].Field<int>(2) == -1)
                    {
                        if( sb.Length > 0)
                        {
                            sb.Append(", ");
                        }
                        
                        sb.Append(BlindDt.Rows[i].Field<int>(0).ToString());
                    }
                }

               phdAdo.AddInputParameter<string>("inRptGroupIds", sb.ToString());
            }

            if (queryBuilder.sortParamsList.Count > 0)
            { 
                queryBuilder.addParameters((SqlCommand)phdAdo.Command, false);
            }

        }

        /// <summary>
        /// Order: the header table first, then the base tables, then the case table, and the
        /// DataSet is built last from all of them.
        /// </summary>
        protected override void MakeTables()
        {
            MakeHeaderTable();

            base.MakeTables();

            MakeCaseTable();

            BuildDataSet();
        }


        /// <summary>
        /// Runs its body only when GroupDs has no "Header" table yet. It adds the header table,
        /// lets the base add its tables, and relates header column 0 to BlindDt column 4.
        /// </summary>
        protected override void BuildDataSet()
        {
            DataColumn colParent;
            DataColumn colChild;
            DataRelation relHdrToblind;

            if (GroupDs.Tables["Header"] == null)
            {
                GroupDs.Tables.Add(MainGroupHeader);
                base.BuildDataSet();

                // Make Report group Header  to Blind Bandit Relation
                colParent = MainGroupHeader.Columns[0];
                colChild = BlindDt.Columns[4];
                relHdrToblind = new DataRelation("MainHeaderToBlind", colParent, colChild);
                GroupDs.Relations.Add(relHdrToblind);

                // The relation adds a foreign key constraint. With enforcement off, group rows
                // whose column 4 has no matching header id are still accepted.
                GroupDs.EnforceConstraints = false;

            }
        }

        /// <summary>
        /// Creates a new header table with three columns and one default row ("All Case Groups",
        /// CaseId 0). LoadHeaders clears that row before filling.
        /// </summary>
        private void MakeHeaderTable()
        {
            DataColumn col;
            DataRow row;

            MainGroupHeader = new DataTable(ReportGroupUiConst.RptHdrTableName);

            col = new DataColumn("ReportGroupId", System.Type.GetType("System.Int32"));
            MainGroupHeader.Columns.Add(col);

            col = new DataColumn("Report Group", System.Type.GetType("System.String"));
            col.DefaultValue = "All Case Groups";
            MainGroupHeader.Columns.Add(col);

            col = new DataColumn("CaseId", System.Type.GetType("System.Int32"));
            col.DefaultValue = 0;
            MainGroupHeader.Columns.Add(col);

            row = MainGroupHeader.NewRow();
            MainGroupHeader.Rows.Add(row);
        }


        /// <summary>
        /// The four fixed columns are created only the first time. On later calls the rows are
        /// cleared and columns are removed from the end down to index 5, so the indexes of the
        /// remaining columns stay valid. Example: with 8 columns, indexes 7, 6 and 5 are removed
        /// and 5 columns remain.
        /// </summary>
        private void MakeCaseTable()
        {
            DataColumn col;

            if (CasesDt == null)
            {
                CasesDt = new DataTable(ReportGroupUiConst.RptCasesTableName);

                col = new DataColumn(ReportGroupUiConst.ReportGroupIdColLbl, System.Type.GetType("System.Int32"));
                CasesDt.Columns.Add(col);

                col = new DataColumn(ReportGroupUiConst.ReportGroupLabelColLbl, System.Type.GetType("System.String"));
                CasesDt.Columns.Add(col);

                col = new DataColumn(ReportGroupUiConst.CaseIdColLbl, System.Type.GetType("System.Int32"));
                col.DefaultValue = 0;
                CasesDt.Columns.Add(col);
                ReportCaseIdPos = 2;

                col = new DataColumn(ReportGroupUiConst.CaseNameColLbl, System.Type.GetType("System.String"));
                col.DefaultValue = string.Empty;
                CasesDt.Columns.Add(col);

            }
            else
            {
                CasesDt.Rows.Clear();

                for (int i = CasesDt.Columns.Count - 1; i > 4; i--)
                {
                    col = CasesDt.Columns[i];
                    CasesDt.Columns.Remove(col);
                }
            }
        }

        /// <summary>
        /// The rows are case list rows. For an Insert, FillRptGrpCasesTable reads the case id from
        /// column 0.
        /// </summary>
        public void AddCases(int reportGrpId, DataRow[] rows)
        {
            DataTable dtAdd;

            dtAdd = CreateRptGrpCasesTable();

            FillRptGrpCasesTable(reportGrpId,  rows, dtAdd, RecordStatus.Insert);

            WriteRptGrpCasesTable(dtAdd);
        }

        /// <summary>
        /// The rows are CasesDt rows, and their case id is read at ReportCaseIdPos. The database
        /// delete runs before the local removal, so if the write throws, the local rows stay in
        /// place.
        /// </summary>
        public void DeleteCases(int reportGrpId, DataRow[] rows)
        {
            DataTable dtDelete;

            dtDelete = CreateRptGrpCasesTable();

            FillRptGrpCasesTable(reportGrpId, rows, dtDelete,  RecordStatus.Delete);

            WriteRptGrpCasesTable(dtDelete);
            DeleteCases(rows);
         }

        /// <summary>
        /// Sends the whole table in one IUD_Table call as the table parameter. The finally block
        /// always empties dt, restores phdAdo's command text and type, and closes the connection.
        /// </summary>
        private void WriteRptGrpCasesTable(DataTable dt)
        {
            CommandType cmdType = CommandType.Text;
            string cmdText = string.Empty;

            try
            {
                cmdText = phdAdo.CmdText;
                cmdType = phdAdo.CmdType;

                phdAdo.openConnection();
                phdAdo.IUD_Table(ReportGroupUiConst.caseTableSpLabel, ReportGroupUiConst.tableParamLabel, dt, true);

            }
            catch (System.Exception exc)
            {
                throw new System.Exception("Update of Report Group Cases failed.", exc);
            }
            finally
            {
                dt.Rows.Clear();

                phdAdo.CmdText = cmdText;
                phdAdo.CmdType = cmdType;

                if (phdAdo.State != ConnectionState.Closed)
                {
                    phdAdo.closeConnection();
                }
            }
        }

        /// <summary>
        /// Builds a table with the columns ReportGroupId, CaseId and RowAction, at the positions
        /// given by RptGrpIdPos, RptGrpCaseIdPos and RptGrpRowActionPos.
        /// </summary>
        private DataTable CreateRptGrpCasesTable ()
        {
            DataTable dt;
            DataColumn col;

            dt = new DataTable();

            col = new DataColumn("ReportGroupId", System.Type.GetType("System.Int32"));
            dt.Columns.Add(col);

            col = new DataColumn("CaseId", System.Type.GetType("System.Int32"));
            dt.Columns.Add(col);

            col = new DataColumn("RowAction", System.Type.GetType("System.Int32"));
            dt.Columns.Add(col);

            return dt;
        }

        /// <summary>
        /// Skips rows that are Deleted or Detached. Every other row becomes one line of the form
        /// (group id, case id, status). Example: a Delete for group 4 with a CasesDt row for case
        /// 17 gives (4, 17, (int)RecordStatus.Delete).
        /// </summary>
        private void FillRptGrpCasesTable(int rptGrpId, DataRow[] rows, DataTable dt, RecordStatus stat)
        {
            int i;
            DataRow row;

            for (i = 0; i < rows.Length; i++)
            {
                if (rows[i].RowState != DataRowState.Deleted &&
                    rows[i].RowState != DataRowState.Detached )
                {
 
                    row = dt.NewRow();

                    row[0] = rptGrpId;
                    if (stat == RecordStatus.Insert)
                    {
                        row[1] = rows[i].Field<int>(0);
                    }
                    else
                    {
                        row[1] = rows[i].Field<int>(ReportCaseIdPos);
                    }
                    row[2] = (int)stat;

                    dt.Rows.Add(row);
                }
            }
        }
        protected override void LoadHeaders()
        {
            // Each query text is written to logs\reportGrpQuery.log under the current directory,
            // and the file is overwritten on each call.
            var path = Directory.GetCurrentDirectory();
            if (!Directory.Exists(path + "\\logs"))
            {
                Directory.CreateDirectory(path + "\\logs");
            }

            StreamWriter writer = new StreamWriter(path + "\\logs\\reportGrpQuery.log", false);

            Trace.WriteLine("Load headers Report Group, thread Id " + Thread.CurrentThread.ManagedThreadId.ToString());

            phdAdo.clearParameters();
            phdAdo.CmdType = CommandType.Text;

            if (MainGroupHeader.Rows.Count > 0)
            {
                MainGroupHeader.Rows.Clear();
            }

            // The adapter is pointed at phdAdo.Command, so each following CmdText assignment
            // decides what the next Fill runs.
            adapter.SelectCommand = (SqlCommand)phdAdo.Command;

            phdAdo.CmdText = grpSelectStatments[ReportGroupUiConst.GrpTitle].ToString();
            writer.WriteLine(phdAdo.CmdText);
            // This Fill runs before openConnection. SqlDataAdapter.Fill opens and closes a closed
            // connection by itself.
            adapter.Fill(MainGroupHeader);

            phdAdo.CmdText = grpSelectStatments[ReportGroupUiConst.GrpAllCurrent].ToString();
            writer.WriteLine("");
            writer.WriteLine(phdAdo.CmdText);

            try
            {
                phdAdo.openConnection();

                // Groups 1 and 2 are loaded first, ordered by id, and the groups above 2 follow
                // ordered by label. The fixed groups therefore always come first in BlindDt.
                adapter.Fill(BlindDt);

                // These parameters are added only after the first group fill and are present for
                // the third query.
                phdAdo.AddInputParameter<int>("inProjectId", currentUser.ProjectId);
                phdAdo.AddInputParameter<int>("inScenId", currentUser.ScenarioId);

                phdAdo.CmdText = grpSelectStatments[ReportGroupUiConst.GrpWithCases].ToString();
                writer.WriteLine("");
                writer.WriteLine(phdAdo.CmdText);

                adapter.Fill(BlindDt);

                SetupLoadCases();
            }
            catch (System.Exception exc)
            {
                throw new System.Exception("Loading Report Group Titles failed.", exc);
            }
            finally
            {
                writer.Close();

                if (phdAdo.State != ConnectionState.Closed)
                {
                    phdAdo.closeConnection();
                }
            }
        }

        /// <summary>
        /// Title query: group 0 with "Has Cases" set to -4. Current query: groups 1 and 2 with -3
        /// and an empty case name. The last query: groups above 2 with 1, ordered by label.
        /// </summary>
        protected override void FillGroupSelects(int numberOfElements)
        {
            base.FillGroupSelects(numberOfElements);

            grpSelectStatments[ReportGroupUiConst.GrpTitle] = new StringBuilder();

            grpSelectStatments[ReportGroupUiConst.GrpTitle].Append(
               "select rg.ReportGroupId, rg.Label [Report Group], -4 [" +
                ReportGroupUiConst.HasCasesColLbl + @"]  from phdRpt.ReportGroup rg
                  where (rg.ReportGroupId = 0);");

            grpSelectStatments[ReportGroupUiConst.GrpAllCurrent] = new StringBuilder();

            grpSelectStatments[ReportGroupUiConst.GrpAllCurrent].Append(
            "select rg.ReportGroupId, rg.Label [Report Group], -3 [" +
                ReportGroupUiConst.HasCasesColLbl + @"], '' [Case Name]  from phdRpt.ReportGroup rg
                  where (rg.ReportGroupId > 0 and rg.ReportGroupId <= 2)
                  order by rg.ReportGroupId;");


            grpSelectStatments[ReportGroupUiConst.GrpWithCases] = new StringBuilder();

            grpSelectStatments[ReportGroupUiConst.GrpWithCases].Append(
              "select rg.ReportGroupId, rg.Label [" + ReportGroupUiConst.ReportGroupLabelColLbl + "], 1 [" +
                    ReportGroupUiConst.HasCasesColLbl + @"], '' [Case Name]  from phdRpt.ReportGroup rg
        where (rg.ReportGroupId > 2) 
        order by rg.label;");

       }

         /// <summary>
         /// Holds lockObj and detaches itself first, so the AcceptChanges and row writes inside the
         /// handlers do not call it again. Add, Change and Delete each save the row and then accept
         /// the BlindDt changes. Any other action, such as the Commit raised by AcceptChanges, does
         /// nothing.
         /// </summary>
         private void RowChanged(object sender, DataRowChangeEventArgs args)
        {
            lock (this.lockObj)
            {
                AddEvents(true);

                try
                {
                DataRow row = args.Row;

                switch (args.Action)
                {
                    case DataRowAction.Add:
                        AddReportGroup(row);
                        BlindDt.AcceptChanges();
                        break;

                    case DataRowAction.Change:
                        EditReportGroup(row);
                        BlindDt.AcceptChanges();
                        break;

                    case DataRowAction.Delete:
                        DeleteReportGroup(row);
                        BlindDt.AcceptChanges();
                        break;

                }
                }
                finally
                {
                    // Reattached on every exit, including when a save throws.
                    AddEvents();
                }
            }
        }

        /// <summary>
        /// Removal uses a new delegate for the same method and instance, and .NET treats that as
        /// equal to the one attached, so it is removed.
        /// </summary>
        private void AddEvents(bool removeEv = false)
        {
            if (removeEv)
            {
                BlindDt.RowChanged -= new DataRowChangeEventHandler(RowChanged);
                return;
            }

            BlindDt.RowChanged += new DataRowChangeEventHandler(RowChanged);
        }

        #endregion
    }
}
