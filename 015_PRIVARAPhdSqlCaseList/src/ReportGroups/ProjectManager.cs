/*
 * Keeps an in-memory table of projects and a table of their member cases, loads them from the
 * database, records edits as a status value in each row, and saves one project at a time. Project
 * rows come from a stored procedure. Case rows come from a select statement built by the query
 * builder, and its extra sort columns are rebuilt whenever the user's sort id changes. Removing a
 * case only marks its row Delete, and SaveProjectsCases sends a project with all its case rows,
 * statuses included, as table-valued parameters. Every query goes through phdAdo and first clears
 * its parameters, since the adapter fills share its command.
 */
using System;
using System.Data;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.CaseList.ReportGroups
{
    public class ProjectManager : GroupHeadersCl
    {
        /// <summary>
        /// Column positions in the project header table, matching the order in which
        /// MakeHeaderTable adds its columns; ReadRow, SetRow, addProject and the save code index
        /// project rows by these.
        /// </summary>
        private static int projectIdPos = 0;
        private static int projectNamePos = 1;
        private static int projectStartDatePos = 2;
        private static int projectNotePos = 3;
        private static int projectStatusPos = 4;
        /// <summary>
        /// Supplies ids for projects created by addProject before they are saved; SaveProjectsCases
        /// later swaps them for the server's id.
        /// </summary>
        private SequenceGenerator sq;

        /// <summary>
        /// Builds both tables and the data set through MakeTables, then starts the id sequence used
        /// for new projects.
        /// </summary>
        public ProjectManager() : base()
        {
            MakeTables();
            sq = new SequenceGenerator(-1, -1);
        }

        /// <summary>
        /// The project header table; each row holds id, name, start date, note and status at the
        /// positions given by the fields above.
        /// </summary>
        public DataTable Projects
        {
            get { return BlindDt; }
        }

        /// <summary>
        /// The member cases of the project last passed to LoadCases, plus any cases added or marked
        /// since then.
        /// </summary>
        public DataTable ProjectCases
        {
            get { return CasesDt; }
        }

        /// <summary>
        /// SortId is set to -1 after the tables are built, so the first buildCaseListInstance call
        /// finds it differs from the user's sort id and adds the sort columns, unless the user's
        /// sort id is also -1.
        /// </summary>
        protected override void MakeTables()
        {
            MakeHeaderTable();
            MakeCaseTable();
            this.BuildDataSet();
            this.GroupDs.DataSetName = "ProjectsProspects";
            this.SortId = -1;
        }

        private void MakeHeaderTable()
        {
            // Column order here must match projectIdPos through projectStatusPos, because rows are
            // read and written by position.
            this.BlindDt = new System.Data.DataTable("ProjectHeader");

            System.Data.DataColumn pkCol;
            pkCol = new System.Data.DataColumn("ProjectId", System.Type.GetType("System.Int32"));

            BlindDt.Columns.Add(pkCol);
            pkCol = new System.Data.DataColumn("Project Name", System.Type.GetType("System.String"));
            BlindDt.Columns.Add(pkCol);

            pkCol = new System.Data.DataColumn("Start Date", System.Type.GetType("System.DateTime"));
            BlindDt.Columns.Add(pkCol);

            pkCol = new System.Data.DataColumn("Note", System.Type.GetType("System.String"));
            BlindDt.Columns.Add(pkCol);

            pkCol = new System.Data.DataColumn("Status", System.Type.GetType("System.Int32"));
            // Rows that get no Status value of their own start as Clean.
            pkCol.DefaultValue = RecordStatus.Clean;
            BlindDt.Columns.Add(pkCol);
        }

        private void MakeCaseTable()
        {
            // The table is created only once; a second call keeps the existing table and any sort
            // columns already appended to it.
            if (this.CasesDt == null)
            {
                CasesDt = new System.Data.DataTable("Cases");

                System.Data.DataColumn pkCol;
                pkCol = new System.Data.DataColumn("ProjectId", System.Type.GetType("System.Int32"));

                CasesDt.Columns.Add(pkCol);
                pkCol = new System.Data.DataColumn("CaseId", System.Type.GetType("System.Int32"));
                CasesDt.Columns.Add(pkCol);
                pkCol = new System.Data.DataColumn("Case Name", System.Type.GetType("System.String"));
                CasesDt.Columns.Add(pkCol);

                // Columns 0 to 2 are read by position elsewhere (project id, case id, name), and
                // the rest are found by name. Status must stay last of these base columns, because
                // buildCaseListInstance drops every column after it.
                pkCol = new System.Data.DataColumn("Linked_to_Project_Start", System.Type.GetType("System.Boolean"));
                CasesDt.Columns.Add(pkCol);
                pkCol = new System.Data.DataColumn("Case Eco Start", System.Type.GetType("System.DateTime"));
                CasesDt.Columns.Add(pkCol);
                pkCol = new System.Data.DataColumn("Offset from Project Date", System.Type.GetType("System.Int32"));
                // Cases added by AddCases or addChildCasesToProject get offset 0, and
                // fillDataTables sends this value with each case.
                pkCol.DefaultValue = 0;
                CasesDt.Columns.Add(pkCol);

                pkCol = new System.Data.DataColumn("Status", System.Type.GetType("System.Int32"));
                pkCol.DefaultValue = RecordStatus.Clean;
                CasesDt.Columns.Add(pkCol);
            }
        }

        /// <summary>
        /// Loads only the project rows; the case rows are loaded per project through LoadCases.
        /// </summary>
        public void LoadProjectsCases()
        {
            loadProjects();
        }

        /// <summary>
        /// Returns the start date for all cases tthat have a project.
        /// </summary>
        /// <param name="rows"></param>
        /// <returns></returns>
        public List<projCaseStartDates> getStartDates(DataRow[] rows)
        {
            // An empty array returns an empty list without touching the database.
            List<projCaseStartDates> output = new List<projCaseStartDates>();

            if (rows.Length > 0)
            {
                projCaseStartDates pcsd;
                // The table-valued parameter holds one (scenario id, case id) row per input row.
                DataTable dt = makeStartDateTable();
                fillStartDateTable(rows, dt);

                phdAdo.clearParameters();
                phdAdo.AddTableParameterByType("@inTable", "cases.CppIdsType", dt);
                phdAdo.CmdType = CommandType.StoredProcedure;
                phdAdo.CmdText = "cases.StartDatesForProjectCases";
                try
                {
                    phdAdo.openConnection();
                    phdAdo.ExecuteReader();

                    while (phdAdo.Read())
                    {
                        pcsd = new projCaseStartDates();
                        pcsd.caseId = phdAdo.GetInt32(0);
                        // Each result row is read as the case id in column 0 and the start date in
                        // column 1.
                        pcsd.startDate = phdAdo.GetDateTime(1);
                        output.Add(pcsd);
                    }
                }
                catch (Exception ex)
                {
                    // Only the server message text is carried into the new exception's message.
                    throw new Exception("Unable to read the start dates for the selected cases. Server Error -> " + ex.Message);
                }
                finally
                {
                    if (phdAdo.State > 0)
                        phdAdo.closeConnection();
                }
            }

            return output;
        }

        /// <summary>
        /// Takes the case id from column 0 of each source row, so callers must pass rows with the
        /// case id first; in the Cases table column 0 is the project id instead. Every row carries
        /// the current user's scenario id.
        /// </summary>
        private void fillStartDateTable(DataRow[] rows, DataTable dt)
        {
            for (int i = 0; i < rows.Length; i++)
            {
                DataRow newRow = dt.NewRow();
                newRow[0] = CurrentUserClass.Instance.ScenarioId;
                newRow[1] = rows[i].Field<int>(0);
                dt.Rows.Add(newRow);
            }
        }

        /// <summary>
        /// Column order is scenario id, then case id; a table-valued parameter is matched to its
        /// server table type by column position.
        /// </summary>
        private DataTable makeStartDateTable()
        {
            DataTable output = new DataTable();
            System.Data.DataColumn pkCol;

            pkCol = new System.Data.DataColumn("scenId", System.Type.GetType("System.Int32"));
            output.Columns.Add(pkCol);

            pkCol = new System.Data.DataColumn("caseId", System.Type.GetType("System.Int32"));
            output.Columns.Add(pkCol);
            return output;
        }

        /// <summary>
        /// inScenId is added through phdAdo while the procedure name is set on
        /// adapter.SelectCommand, so this depends on both referring to the same command object, as
        /// SetupLoadCases makes them by assignment. Fill appends to BlindDt, and the table is not
        /// cleared here.
        /// </summary>
        private void loadProjects()
        {
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
            adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
            adapter.SelectCommand.CommandText = "prospects.loadProjectsMgr";

            adapter.Fill(BlindDt);
        }

        public void LoadCases(DataRow projRow)
        {
            // A row that is not in Projects gives index -1, and GetProjectId then throws on
            // Rows[-1].
            int projectId = GetProjectId(projRow);
            LoadCases(projectId);
        }

        /// <summary>
        /// The order of steps matters. SetupLoadCases clears all parameters and adds inProjectId as
        /// 0, so the real project id can only be set after it returns. The rows are cleared first
        /// because Fill appends.
        /// </summary>
        public void LoadCases(int projectId)
        {
            //	Clear the DataTable. 
            this.CasesDt.Rows.Clear();

            //	Invoke the derived class method to setup an adapter for the query.
            this.SetupLoadCases();

            // Populate the cases datatable with case info.  
            phdAdo.SetInputParameter<Int32>("inProjectId", projectId);

            // Runs the select prepared in SetupLoadCases and maps the result columns to CasesDt
            // columns by name.
            adapter.Fill(CasesDt);
        }

        /// <summary>
        /// Prepares adapter.SelectCommand for LoadCases: rebuilds the column set if the sort
        /// changed and sets the select text. It then resets the parameters to the scenario id, a
        /// placeholder project id of 0, and one integer parameter per sort parameter.
        /// </summary>
        public override void SetupLoadCases()
        {
            //  we may not have to rebuild the instance
            //  get rid of column sort and filter instances.
            buildCaseListInstance();

            //  create input parameters for sorting
            this.adapter.SelectCommand = (System.Data.SqlClient.SqlCommand)phdAdo.Command;
            // The where clause limits rows to one project in the current scenario and ties each
            // membership to its case.
            queryBuilder.buildGroupCasesSqlStatement(adapter.SelectCommand,
                                                " where (m.projectId = @inProjectId " +
                                                     "and m.ScenarioId = @inScenId " +
                                                     "and cc.caseCaseId = m.caseId)");
            this.adapter.SelectCommand.CommandType = System.Data.CommandType.Text;
            this.adapter.SelectCommand.CommandText = this.queryBuilder.getSelectStatementProspects();
            // Clearing here drops parameters left over from earlier calls, since the adapter now
            // shares phdAdo's command.
            this.phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inScenId", this.currentUser.ScenarioId);

            // This is only a placeholder; LoadCases sets the real id right after this method
            // returns.
            this.phdAdo.AddInputParameter<int>("inProjectId", 0);

            for (int i = 0; i < this.queryBuilder.sortParamsList.Count; i++)
            {
                // Each sort value is converted to int, so a sort parameter whose value is not
                // numeric throws here.
                phdAdo.AddInputParameter<int>(queryBuilder.sortParamsList[i].pLabel, Convert.ToInt32(queryBuilder.sortParamsList[i].pValue));
            }
        }

        /// <summary>
        /// Returns true only when the user's sort id differs from the one the columns were last
        /// built for. A change of filter id alone does not trigger a rebuild; FilterId is only
        /// copied along with a sort change.
        /// </summary>
        protected bool buildCaseListInstance()
        {
            Int32 tIdentPosition;
            // we may not have to rebuild the instance
            bool bChanged = false;
            if (currentUser.SortId != this.SortId)
            {
                SortId = currentUser.SortId;
                bChanged = true;
            }

            if (bChanged)
            {
                // The rows are removed first because the column set is about to change.
                CasesDt.Rows.Clear();

                //  get rid of column sort and filter instances.
                tIdentPosition = CasesDt.Columns.IndexOf("Status");
                // Counts the columns after Status, which are the sort and filter columns added on
                // the last rebuild. For example, with Status at index 6 and 10 columns in all, 10
                // - 7 = 3 columns are removed from the end.
                int cCount = CasesDt.Columns.Count - (tIdentPosition + 1);
                for (int i = 1; i <= cCount; i++)
                {
                    CasesDt.Columns.RemoveAt(CasesDt.Columns.Count - 1);
                }

                SortId = currentUser.SortId;
                FilterId = currentUser.FilterId;

                //	sets up the statement and builds filter columns then builds filter statement
                queryBuilder.setSortFilter(caseList.SortOrder, caseList.Filter);
                queryBuilder.selectStr = new System.Text.StringBuilder();
                // Builds the select list and joins; the case list table then appends the matching
                // columns to CasesDt.
                CaseSpecificSql(queryBuilder);

                this.caseList.caseListTable.AddColumnsToTableProjectMgr(CasesDt);
            }

            return bChanged;
        }

        /// <summary>
        /// Writes the whole select text into queryBuilder.selectStr, starting from a fresh builder.
        /// </summary>
        protected override void CaseSpecificSql(C_ListQueryBuilder queryBuilder)
        {
            queryBuilder.selectStr = new System.Text.StringBuilder();
            queryBuilder.selectStr.Append("select m.ProjectId, m.CaseId, rTrim(cc.Label) [Case Name]");
            // A comma follows the case name only when the sort order has more than one field, and
            // it comes before the columns that AddProspectsColumns appends.
            if (this.caseList.SortOrder.sortFields.Count > 1)
            {
                queryBuilder.selectStr.Append(",");
            }
            queryBuilder.AddProspectsColumns();
            // Case Eco Start is the project start plus ld.Offset days when the case is linked, and
            // otherwise the link date itself; with Offset 30, a linked case starts 30 days after
            // its project. Status comes back as 0 for every loaded row. All joins are inner, so a
            // member case that is deleted in the scenario, or has no settings, qualifier,
            // projection qualifier, phase configuration or link date, is left out.
            queryBuilder.selectStr.Append(@", m.LinkedToProject [Linked_to_Project_Start], 
                                    case when (m.LinkedToProject = 1) 
                                    then dateAdd(day, ld.Offset, sp.StartDate)
                                    else ld.linkdate end [Case Eco Start], 
                                    ld.Offset [Offset from Project Date], 0 [Status] 
          from Prospects.Membership m
          inner join prospects.ScenarioProjects sp on 
            sp.ProjectId = m.ProjectId and 
            sp.ScenarioId = m.scenarioId
          inner join Prospects.Projects p on 
            p.ProjectId = sp.ProjectId
          inner join cases.cases cc on 
            cc.CaseCaseId = m.CaseId  
          inner join cases.scenario cs on 
            cs.CorpScenarioId = @inScenId and 
            cs.CaseCaseId = cc.CaseCaseId and 
            cs.deleted = 0
          inner join cases.ScenarioSettings ss on 
            ss.CorpScenarioId = @inScenId and 
            ss.CaseCaseId = cc.CaseCaseId
           inner join Cases.Qualifier cq on 
             cq.CorpScenarioId = cs.CorpScenarioId and 
             cq.CaseCaseId = cs.CaseCaseId and 
             cq.CorpQualifierTypeId = 1 -- dbo.GetQualifierTypeIdByLabel('Projections')
           inner join Cases.ProjectionQualifier cpq on 
             cpq.CaseCaseId = cs.CaseCaseId and 
             cpq.CorpQualifierId = cq.QualifierHasData
           inner join Model.PhaseConfiguration mpc on
             mpc.ModelPhaseConfigurationId = cpq.ModelPhaseConfigurationId
          inner join corp.LinkDate ld on 
            ld.LinkDateId = ss.StartDateLinkId ");
        }

        /// <summary>
        /// Adds an unsaved project with its id from sq, status Insert and the note left empty. The
        /// row is added to Projects and returned so the caller can select or edit it.
        /// </summary>
        public DataRow addProject(string label, DateTime startDate)
        {
            DataRow output = this.Projects.NewRow();

            output[projectIdPos] = this.sq.NextValue;
            output[projectNamePos] = label;
            output[projectStartDatePos] = startDate;
            output[projectStatusPos] = RecordStatus.Insert;

            Projects.Rows.Add(output);
            return output;
        }

        /// <summary>
        /// Finds the row by position; a row from another table gives -1, and the indexer then
        /// throws.
        /// </summary>
        public int GetProjectId(DataRow dr)
        {
            int rowIndex = Projects.Rows.IndexOf(dr);
            return GetProjectId(rowIndex);
        }

        /// <summary>
        /// rowIndex must lie within Projects.Rows.
        /// </summary>
        public int GetProjectId(int rowIndex)
        {
            return Projects.Rows[rowIndex].Field<int>(projectIdPos);
        }

        /// <summary>
        /// Returns an empty PMStruc (id 0, null label and note) instead of throwing when the row is
        /// null or not in Projects.
        /// </summary>
        public PMStruc ReadRow(DataRow dr)
        {
            // caller failed to provide the row instance
            if (dr == null)
                return new PMStruc();

            // project row was not found in the table
            int index = Projects.Rows.IndexOf(dr);
            if (index < 0)
                return new PMStruc();

            return ReadRow(index);
        }

        /// <summary>
        /// An index outside the table also returns the empty struc. Field&lt;DateTime&gt; throws if
        /// the start date cell is null, while a null name or note comes back as null.
        /// </summary>
        public PMStruc ReadRow(int index)
        {  // initialize the return struc
            PMStruc output = new PMStruc();

            if ((index < 0) || (index > (Projects.Rows.Count - 1)))
                return output;

            output.ProjectId = Projects.Rows[index].Field<int>(projectIdPos);
            output.ProjectLabel = Projects.Rows[index].Field<string>(projectNamePos);
            output.StartDate = Projects.Rows[index].Field<DateTime>(projectStartDatePos);
            output.ProjectNote = Projects.Rows[index].Field<string>(projectNotePos);
            output.Status = (RecordStatus)Projects.Rows[index].Field<int>(projectStatusPos);

            return output;
        }

        /// <summary>
        /// Does nothing for a null row or for a row not in Projects, matching ReadRow.
        /// </summary>
        public void SetRow(DataRow dr, PMStruc struc)
        {
            // caller failed to provide the row instance
            if (dr == null)
                return;

            // project row was not found in the table
            int index = Projects.Rows.IndexOf(dr);
            if (index < 0)
                return;

            SetRow(index, struc);
        }

        /// <summary>
        /// Writes all five fields, ProjectId included; an out-of-range index or a null struc leaves
        /// the row untouched.
        /// </summary>
        public void SetRow(int index, PMStruc struc)
        {
            if ((index < 0) || (index > (Projects.Rows.Count - 1)))
                return;

            if (struc == null)
                return;

            Projects.Rows[index].SetField<int>(projectIdPos, struc.ProjectId);
            Projects.Rows[index].SetField<string>(projectNamePos, struc.ProjectLabel);
            Projects.Rows[index].SetField<DateTime>(projectStartDatePos, struc.StartDate);
            Projects.Rows[index].SetField<string>(projectNotePos, struc.ProjectNote);
            Projects.Rows[index].SetField<int>(projectStatusPos, (int)struc.Status);
        }

        /// <summary>
        /// Adds the case to a project or cases to the selected project in Project Manager.
        /// </summary>
        /// <param name="projectId">The project to add the cases.</param>
        /// <param name="row">The case row to be added to the project.</param>
        public void AddCase(int projectId, DataRow row)
        {
            // Wraps the single row in an array so both paths share AddCases.
            DataRow[] rowList = new DataRow[1];
            rowList[0] = row;
            AddCases(projectId, rowList);
        }

        /// <summary>
        /// Adds the case to a project or cases to the selected project in Project Manager.
        /// </summary>
        /// <param name="projectId">The project to add the cases.</param>
        /// <param name="rows">List of rows to be added to a project. </param>
        public void AddCases(int projectId, DataRow[] rows)
        {
            DataRow dr;
            // Status and the link flag are located by name; columns 0 to 2 are fixed and are used
            // by position.
            int statusIdx = this.CasesDt.Columns.IndexOf("Status");
            int linkIdx = CasesDt.Columns.IndexOf("Linked_to_Project_Start");

            // Each source row must have the case id at 1, the name at 2, and the link flag at the
            // same index it has in CasesDt, as rows taken from CasesDt do. Eco start stays empty
            // and offset takes its default of 0.
            for (int i = 0; i < rows.Length; i++)
            {
                dr = CasesDt.NewRow();
                dr[0] = projectId;
                dr[1] = rows[i].Field<int>(1);                // case id
                dr[2] = rows[i].Field<string>(2);             // case name
                dr[linkIdx] = rows[i].Field<bool>(linkIdx);   // linked to project start
                // The row is marked Insert, and after a successful save SaveProjectsCases turns it
                // to Clean.
                dr[statusIdx] = RecordStatus.Insert;
                CasesDt.Rows.Add(dr);
            }
        }

        /// <summary>
        /// Marks the row Delete instead of removing it, so the save still sends the row with its
        /// delete status. A row not in CasesDt gives index -1 and throws.
        /// </summary>
        public void DeleteCase(DataRow dr)
        {
            int statusIdx = this.CasesDt.Columns.IndexOf("Status");
            int rowIdx = CasesDt.Rows.IndexOf(dr);
            CasesDt.Rows[rowIdx].SetField<int>(statusIdx, (int)RecordStatus.Delete);
        }

        /// <summary>
        /// Delete the passed in cases rows.
        /// </summary>
        /// <param name="rows"></param>
        public void DeleteCases(DataRow[] rows)
        {
            // Applies the same marking as DeleteCase to each row in turn; a row missing from
            // CasesDt throws at that point, after the earlier rows are already marked.
            int statusIdx = this.CasesDt.Columns.IndexOf("Status");
            int rowIdx;
            for (int i = 0; i < rows.Length; i++)
            {
                rowIdx = CasesDt.Rows.IndexOf(rows[i]);
                CasesDt.Rows[rowIdx].SetField<int>(statusIdx, (int)RecordStatus.Delete);
            }
        }

        /// <summary>
        /// True when any of the case rows (Cases layout: case id at 1) is a unit case.
        /// </summary>
        public bool dropContainsUnitCases(DataRow[] rows)
        {
            // Runs one query over all the rows; a null or empty array gives false without any
            // query.
            return getUnitCaseIds(rows).Count > 0;
        }

        /// <summary>
        /// Adds to the project the child cases of its unit cases that it does not hold yet, each
        /// as a new row linked to the project start like its unit case.
        /// </summary>
        public void addChildCasesToProject(DataRow projectRow)
        {
            int projectId = GetProjectId(projectRow);
            int statusIdx = CasesDt.Columns.IndexOf("Status");
            int linkIdx = CasesDt.Columns.IndexOf("Linked_to_Project_Start");
            List<DataRow> projectRows = new List<DataRow>();
            HashSet<int> present = new HashSet<int>();
            // Rows of other projects and rows marked Delete are skipped; the rest form projectRows
            // and seed the set of case ids already present.
            foreach (DataRow row in CasesDt.Rows)
            {
                if (row.Field<int>(0) != projectId || row.Field<int>(statusIdx) == (int)RecordStatus.Delete)
                    continue;
                projectRows.Add(row);
                present.Add(row.Field<int>(1));
            }

            // One query finds which of the collected cases are unit cases; a project with no live
            // cases makes no query.
            List<int> unitIds = getUnitCaseIds(projectRows.ToArray());
            // Loops over the snapshot rather than CasesDt.Rows, because rows are added to CasesDt
            // inside the loop and that would break enumeration of its row collection. Child rows
            // added here are not expanded further.
            foreach (DataRow unitRow in projectRows)
            {
                if (!unitIds.Contains(unitRow.Field<int>(1)))
                    continue;
                foreach (KeyValuePair<int, string> child in readChildCases(unitRow.Field<int>(1)))
                {
                    // HashSet.Add returns false for an id already held, so a child already in the
                    // project, or shared by two unit cases, is added only once.
                    if (!present.Add(child.Key))
                        continue;
                    DataRow dr = CasesDt.NewRow();
                    dr[0] = projectId;
                    dr[1] = child.Key;
                    dr[2] = child.Value;
                    // The child copies its unit case's link flag, and its offset takes the column
                    // default of 0.
                    dr[linkIdx] = unitRow[linkIdx];
                    dr[statusIdx] = RecordStatus.Insert;
                    CasesDt.Rows.Add(dr);
                }
            }
        }

        /// <summary>
        /// The ids of the unit cases (case type 1) among the case rows.
        /// </summary>
        private List<int> getUnitCaseIds(DataRow[] rows)
        {
            // Null or empty input returns an empty list without any query.
            List<int> output = new List<int>();
            if (rows == null || rows.Length == 0)
                return output;

            phdAdo.clearParameters();
            System.Text.StringBuilder ids = new System.Text.StringBuilder();
            for (int i = 0; i < rows.Length; i++)
            {
                // Builds one named parameter per row, so three rows give @inCaseId0, @inCaseId1,
                // @inCaseId2; the case ids are taken from column 1.
                ids.Append(i == 0 ? "@inCaseId" : ", @inCaseId").Append(i);
                phdAdo.AddInputParameter<int>("inCaseId" + i, rows[i].Field<int>(1));
            }
            phdAdo.CmdType = CommandType.Text;
            // Returns the ids whose CaseType is 1; a case id given twice still comes back once,
            // since the in list only filters.
            phdAdo.CmdText = "select cc.CaseCaseId from Cases.Cases cc where cc.CaseType = 1 and cc.CaseCaseId in (" + ids + ");";
            try
            {
                phdAdo.openConnection();
                phdAdo.ExecuteReader();
                while (phdAdo.Read())
                    output.Add(phdAdo.GetInt32(0));
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception.
                throw new Exception("Unable to read the case types of the selected cases.", ex);
            }
            finally
            {
                if (phdAdo.State > 0)
                    phdAdo.closeConnection();
            }
            return output;
        }

        /// <summary>
        /// The child cases, id and name, one level below the unit case in the current scenario.
        /// </summary>
        private List<KeyValuePair<int, string>> readChildCases(int unitCaseId)
        {
            // Returns the children in the order the procedure gives them, one entry per id, with a
            // separate name query for each child.
            List<int> childIds = new List<int>();
            List<KeyValuePair<int, string>> output = new List<KeyValuePair<int, string>>();
            try
            {
                phdAdo.clearParameters();
                phdAdo.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
                phdAdo.AddInputParameter<int>("inCaseId", unitCaseId);
                phdAdo.CmdType = CommandType.StoredProcedure;
                phdAdo.CmdText = "Groups.GetChildOneLevel";
                phdAdo.openConnection();
                phdAdo.ExecuteReader();
                while (phdAdo.Read())
                    childIds.Add(phdAdo.GetInt32(0));
                // The reader is closed before the name queries below, because a command cannot run
                // on a connection while a reader on it is open unless multiple active result sets
                // are enabled.
                phdAdo.CloseReader();

                foreach (int childId in childIds)
                {
                    phdAdo.clearParameters();
                    phdAdo.AddInputParameter<int>("inCaseId", childId);
                    string name = phdAdo.ExecuterScalar<string>("select rTrim(cc.Label) from Cases.Cases cc where cc.CaseCaseId = @inCaseId;", CommandType.Text);
                    output.Add(new KeyValuePair<int, string>(childId, name));
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to read the child cases of the unit case.", ex);
            }
            finally
            {
                if (phdAdo.State > 0)
                    phdAdo.closeConnection();
            }
            return output;
        }

        #region save/delete
        /// <summary>
        /// Deletes on the server at once and outside any transaction, and leaves the local row as
        /// it is.
        /// </summary>
        private void DeleteProject(int projectId)
        {
            phdAdo.clearParameters();
            phdAdo.AddInputParameter<Int32>("inProjectId", projectId);
            phdAdo.CmdType = CommandType.StoredProcedure;
            phdAdo.CmdText = "prospects.delete_Project";
            try
            {
                phdAdo.openConnection();
                phdAdo.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw new Exception("Deletion of the project failed.", ex);
            }
            finally
            {
                if (phdAdo.State > 0)
                    phdAdo.closeConnection();
            }
        }

        /// <summary>
        /// Saves one project row and all its case rows in a single stored procedure call inside a
        /// transaction. It then gives the row the server's id and marks the row and its inserted
        /// cases Clean. A project marked Delete is instead deleted through DeleteProject, and
        /// nothing else happens.
        /// </summary>
        public void SaveProjectsCases(DataRow projectRow)
        {
            DataTable projTable;
            DataTable casesTable;
            int pid;
            string projLabel = string.Empty;

            string projlableSQL =
          @"select p.ProjectId
          from Prospects.Projects p
          where p.Label = @inLabel; ";

            projTable = makeProjectType();
            casesTable = makeCaseType();

            // False means the project was deleted, so there is nothing to update.
            if (!this.fillDataTables(ref projTable, ref projectRow, ref casesTable))
                return;

            phdAdo.clearParameters();
            phdAdo.AddInputParameter<int>("inScenId", CurrentUserClass.Instance.ScenarioId);
            // Both tables travel as table-valued parameters of the named server types, which are
            // matched by column position.
            phdAdo.AddTableParameterByType("@inProjTable", "prospects.ProjectsType", projTable);
            phdAdo.AddTableParameterByType("@inCasesTable", "prospects.membershipType", casesTable);
            phdAdo.CmdType = CommandType.StoredProcedure;
            phdAdo.CmdText = "prospects.update_projectsandCases";
            try
            {
                phdAdo.openConnection();
                phdAdo.BeginTransaction();
                phdAdo.ExecuteNonQuery();
                phdAdo.CloseReader();
                // The label is read from the copy in projTable, whose column 1 matches
                // projectNamePos.
                projLabel = projTable.Rows[0].Field<string>(projectNamePos);

                //  add the project id
                phdAdo.clearParameters();
                phdAdo.AddInputParameter<string>("inLabel", projLabel);
                // After the save, looks up the server id by label to replace a temporary negative
                // id. This assumes labels are unique, and a result of 0 or less leaves the id
                // unchanged.
                int oldPid = projectRow.Field<int>(projectIdPos);
                pid = phdAdo.ExecuterScalar<int>(projlableSQL, CommandType.Text);
                if (pid > 0)
                    projectRow.SetField<int>(projectIdPos, pid);
                // The project row is marked Clean even when no id was found.
                projectRow.SetField<int>(projectStatusPos, (int)RecordStatus.Clean);
                int caseStatusPos = CasesDt.Columns.IndexOf("Status");
                // oldPid was read before the id was replaced, so this filter still finds the case
                // rows under their earlier id. Rows marked Delete keep that status and stay in
                // CasesDt.
                foreach (DataRow caseRow in ProjectCases.Select("ProjectId = " + oldPid.ToString()))
                {
                    if (pid > 0)
                        caseRow.SetField<int>(0, pid);
                    if (caseRow.Field<int>(caseStatusPos) == (int)RecordStatus.Insert)
                        caseRow.SetField<int>(caseStatusPos, (int)RecordStatus.Clean);
                }
            }
            catch (Exception ex)
            {
                // Flags the failure for the EndTransaction call in the finally block.
                this.phdAdo.TransactionError = true;
                throw new Exception("Unable to update the Projects and Cases.", ex);
            }
            finally
            {
                // Runs on success and failure alike, and the connection is closed after it.
                phdAdo.EndTransaction();
                if (phdAdo.State > 0)
                    phdAdo.closeConnection();
            }
        }

        /// <summary>
        /// Returns false after deleting a project marked Delete. Otherwise it adds one project row,
        /// plus one row for each case of that project whatever its status, with each row's status
        /// carried as rowAction.
        /// </summary>
        private bool fillDataTables(ref DataTable projDt, ref DataRow projRow, ref DataTable casesDt)
        {
            bool output = true;
            if (projRow.Field<int>(projectStatusPos) == (int)RecordStatus.Delete)
            {
                DeleteProject(projRow.Field<int>(projectIdPos));
                output = false;
            }
            else
            {
                DataRow[] rows;

                DataRow dr = projDt.NewRow();
                dr[0] = projRow.Field<int>(projectIdPos);                        // project id
                dr[1] = projRow.Field<string>(projectNamePos);                   // project name
                dr[2] = projRow.Field<System.DateTime>(projectStartDatePos);     // project start date
                dr[3] = projRow.Field<string>(projectNotePos);                   // note
                dr[4] = projRow.Field<int>(projectStatusPos);                    // official name for rowAction
                projDt.Rows.Add(dr);

                // The filter uses the project's current id, including an unsaved one, since the
                // case rows carry the same id.
                rows = ProjectCases.Select("ProjectId = " + projRow.Field<int>(projectIdPos).ToString());

                int statusPos = CasesDt.Columns.IndexOf("Status");
                int linkPos = CasesDt.Columns.IndexOf("Linked_to_Project_Start");
                int offsetPos = CasesDt.Columns.IndexOf("Offset from Project Date");

                for (int i = 0; i < rows.Length; i++)
                {
                    dr = casesDt.NewRow();
                    dr[0] = projRow.Field<int>(projectIdPos);            // projectId
                    dr[1] = projRow.Field<string>(projectNamePos);       // project label
                    dr[2] = rows[i].Field<int>(1);                       // case Id
                    // Each case row needs a link flag, because Field<bool> throws on a null cell.
                    dr[3] = rows[i].Field<bool>(linkPos);                // linked to project
                    dr[4] = rows[i].Field<int>(offsetPos);               // offset from project date
                    dr[5] = rows[i].Field<int>(statusPos);               // official name for rowAction
                    casesDt.Rows.Add(dr);
                }
            }

            return output;
        }

        /// <summary>
        /// Column order must match the server type prospects.ProjectsType, since table-valued
        /// parameters are matched by position; fillDataTables writes indexes 0 to 4.
        /// </summary>
        private DataTable makeProjectType()
        {
            DataTable dt = new DataTable("ProjectHeader");

            System.Data.DataColumn pkCol;
            pkCol = new System.Data.DataColumn("ProjectId", System.Type.GetType("System.Int32"));
            dt.Columns.Add(pkCol);

            pkCol = new System.Data.DataColumn("Project Name", System.Type.GetType("System.String"));
            dt.Columns.Add(pkCol);

            pkCol = new System.Data.DataColumn("Start Date", System.Type.GetType("System.DateTime"));
            dt.Columns.Add(pkCol);

            pkCol = new System.Data.DataColumn("Note", System.Type.GetType("System.String"));
            dt.Columns.Add(pkCol);

            pkCol = new System.Data.DataColumn("rowAction", System.Type.GetType("System.Int32"));
            dt.Columns.Add(pkCol);

            return dt;
        }

        /// <summary>
        /// Column order matches the indexes 0 to 5 that fillDataTables writes: project id, name,
        /// case id, link flag, offset and rowAction.
        /// </summary>
        private DataTable makeCaseType()
        {
            DataTable dt = new DataTable("CasesType");

            System.Data.DataColumn pkCol;

            pkCol = new System.Data.DataColumn("ProjectId", System.Type.GetType("System.Int32"));

            dt.Columns.Add(pkCol);
            pkCol = new System.Data.DataColumn("ProjectName", System.Type.GetType("System.String"));
            dt.Columns.Add(pkCol);

            pkCol = new System.Data.DataColumn("CaseId", System.Type.GetType("System.Int32"));
            dt.Columns.Add(pkCol);

            pkCol = new System.Data.DataColumn("LinkedToProject", System.Type.GetType("System.Boolean"));
            dt.Columns.Add(pkCol);
            pkCol = new System.Data.DataColumn("Offset", System.Type.GetType("System.Int32"));
            dt.Columns.Add(pkCol);

            pkCol = new System.Data.DataColumn("rowAction", System.Type.GetType("System.Int32"));
            dt.Columns.Add(pkCol);

            return dt;
        }
        #endregion
    }

    /// <summary>
    /// A case id and start date pair returned by getStartDates, one for each result row.
    /// </summary>
    public class projCaseStartDates
    {
        public int caseId { get; set; }
        public DateTime startDate { get; set; }
    }
}
