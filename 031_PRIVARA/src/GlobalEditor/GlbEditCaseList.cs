using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.CaseList.ReportGroups;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.GlobalEditor
{
    /// <summary>
    /// The cases picked for a global or grid edit. They are kept in a work table of their own
    /// (GblEditorTable), written through the insert and delete procedures with a table parameter of
    /// type GlbEditCaseListType, and read back with the user's case list sort into CaseListTable,
    /// whose first four columns are ProjectId, CorpScenarioId, Case Id and Case Name.
    /// </summary>
    public class GlbEditCaseList : GroupHeadersCl
    {
        /// <summary>
        /// Case id positions: in rows dragged from the case list, in rows of a report group's case
        /// table, and in CaseListTable.
        /// </summary>
        const int CaseListIdPos = 0;
        const int RptGroupCaseIdPos = 2;
        internal const int CaseIdPos = 2;

        /// <summary>
        /// Used for the work table and the insert and delete procedures; the case select runs on
        /// phdAdo.
        /// </summary>
        protected IPhdAdo ado;
        private DataTable editCases;
        internal WorkTableCl GblEditorTable;
        internal string InsertSpLabel;
        internal string DeleteSpLabel;
        internal string GlbEditCaseListType;

        public string GblEditorTableName { get; internal set; }

        public DataTable CaseListTable
        {
            get { return CasesDt; }
        }

        public int NumberOfCases
        {
            get { return CasesDt == null ? 0 : CasesDt.Rows.Count; }
        }

        /// <summary>
        /// A derived editor sets the procedure labels and its data access object, then calls
        /// FillGroupSelects and MakeGlbEditDataTable itself.
        /// </summary>
        public GlbEditCaseList() : base()
        {
        }

        internal GlbEditCaseList(string insertSp, string deleteSp, string listType) : this()
        {
            InsertSpLabel = insertSp;
            DeleteSpLabel = deleteSp;
            GlbEditCaseListType = listType;
            FillGroupSelects(1);
            ado = phdSqlDalCl.CreatePhdSqlDal(true, "GlbEditCaseList");
            MakeGlbEditDataTable();
        }

        /// <summary>
        /// Builds the table parameter rows and the case table, then creates the work table.
        /// </summary>
        internal void MakeGlbEditDataTable()
        {
            editCases = new DataTable("GlbEditCases");
            editCases.Columns.Add("ProjectId", typeof(int));
            editCases.Columns.Add("CorpScenarioId", typeof(int));
            editCases.Columns.Add("CaseId", typeof(int));

            CasesDt = new DataTable("GlbEditCaseList");
            CasesDt.Columns.Add("ProjectId", typeof(int));
            CasesDt.Columns.Add("CorpScenarioId", typeof(int));
            CasesDt.Columns.Add("Case Id", typeof(int));
            CasesDt.Columns.Add("Case Name", typeof(string));

            CreateGlbTable();
        }

        /// <summary>
        /// The global editor's work table has the grid editor's columns, as both are filled by the
        /// same procedures; its name carries a new Guid so no two editors share it.
        /// </summary>
        internal virtual void CreateGlbTable()
        {
            GblEditorTableName = "GlbEdit.GlobalEdit_" + Guid.NewGuid().ToString().Replace("-", "");
            GblEditorTable = new WorkTableCl(ado, GblEditorTableName);
            GblEditorTable.AddColumn("ProjectId", "int", false);
            GblEditorTable.AddColumn("CorpScenarioId", "int", false);
            GblEditorTable.AddColumn("CaseId", "int", false);
            GblEditorTable.AddColumn("ParentId", "int", false);
            GblEditorTable.AddNullableColumn("IsLocked", "bit");
            GblEditorTable.workTable.Columns[4].DefaultValue = 0;
            GblEditorTable.AddNullableColumn("IsLinked", "bit");
            GblEditorTable.workTable.Columns[5].DefaultValue = 0;
            GblEditorTable.AddNullableColumn("QualifierId", "int");
            GblEditorTable.AddColumn("PhaseProduct", "int", false);
            GblEditorTable.workTable.Columns[7].DefaultValue = -1;
            GblEditorTable.AddColumn("CaseName", "nchar", 60, false);
            GblEditorTable.AddColumn("Seq", "int", false);
            GblEditorTable.AddPkColumn("ProjectId", "");
            GblEditorTable.AddPkColumn("CorpScenarioId", "");
            GblEditorTable.AddPkColumn("CaseId", "");
            GblEditorTable.CreateTable(0, GblEditorTableName);
        }

        /// <summary>
        /// Reads the cases of the work table with the user's sort columns. A changed sort, filter or
        /// attribute rebuilds the select even when the sort id is unchanged.
        /// </summary>
        public void LoadCases(bool currSortFilterAttChanged)
        {
            if (currSortFilterAttChanged)
            {
                SortId = -1;
            }
            if (CreateCaseListInstance())
            {
                adapter.SelectCommand = (SqlCommand)phdAdo.Command;
                queryBuilder.buildGroupCasesSqlStatement(adapter.SelectCommand, string.Empty);
            }
            adapter.SelectCommand.CommandType = CommandType.Text;
            adapter.SelectCommand.CommandText = queryBuilder.getSelectStatementGlbEdit();
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inProjectId", currentUser.ProjectId);
            phdAdo.AddInputParameter<int>("inScenId_1", currentUser.ScenarioId);
            for (int i = 0; i < queryBuilder.sortParamsList.Count; i++)
            {
                phdAdo.AddInputParameter<int>(queryBuilder.sortParamsList[i].pLabel,
                             Convert.ToInt32(queryBuilder.sortParamsList[i].pValue));
            }
            CasesDt.Rows.Clear();
            adapter.Fill(CasesDt);
        }

        protected override void CaseSpecificSql(C_ListQueryBuilder queryBuilder)
        {
            queryBuilder.selectStr = new StringBuilder();
            queryBuilder.selectStr.Append(@"select gl.ProjectId, gl.CorpScenarioId, gl.CaseId [Case Id],
                 case when (clm.lblMsg is not null) then rtrim(cc.label) + ' ' + clm.lblMsg else cc.label end [Case Name]");
            if (caseList.SortOrder.sortFields.Count > 1)
            {
                queryBuilder.selectStr.Append(",");
            }
            queryBuilder.AddRptSelectColumns();
            queryBuilder.selectStr.Append(
            @" from #tableName# gl
            inner join Cases.Cases cc on
              cc.CaseCaseId = gl.CaseId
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
            left outer join cases.caselevelMsgs(@inScenId_1) clm on
              clm.caseId = cc.caseCaseId")
                .Replace("#tableName#", GblEditorTableName);
        }

        /// <summary>
        /// Rows dragged from the case list carry the case id in column 0 unless caseIdPos says
        /// otherwise.
        /// </summary>
        public void AddCases(DataRow[] rows, int caseIdPos = CaseListIdPos)
        {
            WriteCases(InsertSpLabel, rows, caseIdPos);
        }

        public void AddCasesFromRptGroup(DataRow[] rows)
        {
            WriteCases(InsertSpLabel, rows, RptGroupCaseIdPos);
        }

        public void AddCaseFromRptGroup(int reportGroupId)
        {
            RptGroupInsDrop ids = new RptGroupInsDrop();
            ids.InsertGlbEditCase(currentUser.ProjectId, currentUser.ScenarioId, reportGroupId, GblEditorTableName);
        }

        /// <summary>
        /// A blind (group header) row of the case list stands for the Length case rows that start
        /// at the first row carrying its BlindId, or the next higher one.
        /// </summary>
        public void AddCasesFromBlind(DataRow blindRow)
        {
            DataTable caseTable = caseList.CaseListTable;
            long blindId = blindRow.Field<long>(0);
            int length = blindRow.Field<int>(2);
            DataRow[] found;
            do
            {
                found = caseTable.Select("BlindId = " + blindId.ToString());
                blindId++;
            } while (found.Length == 0);

            int first = caseTable.Rows.IndexOf(found[0]);
            DataRow[] rows = new DataRow[length];
            for (int i = 0; i < length; i++)
            {
                rows[i] = caseTable.Rows[first + i];
            }
            AddCases(rows);
        }

        public void DeleteCase(DataRow row)
        {
            DeleteCases(new DataRow[] { row });
        }

        /// <summary>
        /// The rows come from CaseListTable.
        /// </summary>
        public void DeleteCases(DataRow[] rows)
        {
            WriteCases(DeleteSpLabel, rows, CaseIdPos);
        }

        /// <summary>
        /// Sends the current project and scenario with each case id to the procedure, in one
        /// transaction; rows already deleted or detached are skipped.
        /// </summary>
        private void WriteCases(string spLabel, DataRow[] rows, int caseIdPos)
        {
            editCases.Rows.Clear();
            foreach (DataRow row in rows)
            {
                if (row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Detached)
                {
                    continue;
                }
                editCases.Rows.Add(currentUser.ProjectId, currentUser.ScenarioId, row.Field<int>(caseIdPos));
            }

            ado.clearParameters();
            ado.AddTableParameterByType("inTable", GlbEditCaseListType, editCases);
            ado.AddInputParameter<string>("inEditorTableName", GblEditorTableName);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = spLabel;
            try
            {
                ado.openConnection();
                ado.BeginTransaction();
                ado.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                ado.TransactionError = true;
                throw new Exception("Unable to update the cases of the editor.", e);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                {
                    ado.EndTransaction();
                    ado.closeConnection();
                }
            }
        }
    }
}
