/*
 * Builds and reads the case list's ADO.NET tables. setSortFilter must run first, since laying out
 * the columns reads the sort it stores. AddColumnsToTable(int) then builds the columns and the
 * list, current-case, count and subtotal adapters, and Read or ReadOneCase fill the tables through
 * them. A shown column name differs from its select alias when the alias has '_' or spaces at its
 * ends, so the list and current-case adapters both get the same alias-to-name column mappings.
 * Book marks and case deletes run as commands on ado, opening the connection only when it is not
 * open and closing only what they opened.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text;
using System.Threading.Tasks;
using PRIVARA.Common;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.CaseList
{
    /// <summary>
    /// Holds the case list's data tables and the adapters that read them: the case list itself,
    /// the one-case table, the group count table (one row per case with the rank, count and label
    /// of each group level) and a subtotal table for each group level that has subtotal fields.
    /// The SQL comes from the C_ListQueryBuilder for the current sort and filter.
    /// </summary>
    public class C_ListDataTable
    {
        private const string CaseListTableName = "CaseList";

        private IPhdAdo ado;
        private IPhdAdo currentCaseAdo;
        private C_ListQueryBuilder queryBuilder;
        private SortOrderStruc sortOrder;
        /// <summary>
        /// Null when no count query was built; Read then leaves countTable empty.
        /// </summary>
        private SqlDataAdapter countAdapter;
        private SqlDataAdapter currentCaseAdapter;
        // select alias -> column name, where the case list shows a name other than the alias.
        private List<KeyValuePair<string, string>> columnMappings;

        public SqlDataAdapter caseListDataAdapter;
        public DataTable countTable;
        public int scenarioId;

        /// <summary>
        /// Copied into the query builder by AddColumnsToTable(int); when true the table gets only
        /// the fixed columns and no count or subtotal queries are built.
        /// </summary>
        public bool CaseIdOnlyList { get; set; }
        public DataTable CaseListTable { get; private set; }
        public DataTable ClCurrentCaseTable { get; private set; }
        public DataTable[] SubTotalTables { get; private set; }
        public SqlDataAdapter[] SubTotalAdapters { get; private set; }

        /// <summary>
        /// The number of leading group fields of the sort, counting the first field.
        /// </summary>
        public int GroupCount
        {
            get { return queryBuilder.groupCount; }
        }

        public int BlindIdColumnPos
        {
            // -1 until AddColumnsToTable(int) has built the columns, since the constructor's table
            // has none.
            get { return CaseListTable.Columns.IndexOf(CaseListConst.caseBlindIdLabel); }
        }

        public C_ListDataTable(IPhdAdo ado, bool caseIdOnlyList, int scenarioId)
        {
            this.ado = ado;
            this.CaseIdOnlyList = caseIdOnlyList;
            this.scenarioId = scenarioId;
            // One-case reads go through this separate DAL object rather than ado.
            currentCaseAdo = phdSqlDalCl.CreatePhdSqlDal(true, "C_ListCurrentCase");
            queryBuilder = new C_ListQueryBuilder(scenarioId, null, null, ado);
            CaseListTable = new DataTable(CaseListTableName);
            // Clone copies the schema only, so the current-case table always has the list's
            // columns and no rows.
            ClCurrentCaseTable = CaseListTable.Clone();
            countTable = new DataTable("CountTable");
        }

        public void setSortFilter(SortOrderStruc sort, FilterStruc filter)
        {
            // Stored here because MakeCaseListTable, BuildSubTotalQueries and
            // AddColumnsToTable(DataTable) all read sortOrder.sortFields; calling them before this
            // fails on the null sort.
            sortOrder = sort;
            queryBuilder.setSortFilter(sort, filter);
        }

        #region Columns and SQL

        /// <summary>
        /// Builds the case list SQL for the scenario, the tables' columns in the order the select
        /// returns them, and the count and subtotal queries.
        /// </summary>
        public void AddColumnsToTable(int scenarioId)
        {
            this.scenarioId = scenarioId;
            queryBuilder.CaseIdOnlyList = CaseIdOnlyList;
            queryBuilder.scenaroId = scenarioId;
            queryBuilder.parentScenarioId = scenarioId;

            SqlConnection conn = (SqlConnection)ado.getConnection();
            caseListDataAdapter = new SqlDataAdapter(new SqlCommand(string.Empty, conn));
            queryBuilder.buildSqlStatement(caseListDataAdapter.SelectCommand);
            caseListDataAdapter.SelectCommand.CommandText = queryBuilder.getSelectStatement();

            // Reset before MakeCaseListTable refills it, so mappings from an earlier sort do not
            // reach the new adapters.
            columnMappings = new List<KeyValuePair<string, string>>();
            CaseListTable = MakeCaseListTable();
            ClCurrentCaseTable = CaseListTable.Clone();
            SetMappings(caseListDataAdapter);

            // The current-case query takes the builder's parameters plus the case id, whose value
            // ReadOneCase sets for each read.
            SqlCommand cmd = new SqlCommand(queryBuilder.getClCurrentCaseSelectStmt(), (SqlConnection)currentCaseAdo.getConnection());
            queryBuilder.addParameters(cmd);
            cmd.Parameters.Add("@inCurrentCaseId", SqlDbType.Int);
            currentCaseAdapter = new SqlDataAdapter(cmd);
            // Runs after MakeCaseListTable so columnMappings is already complete.
            SetMappings(currentCaseAdapter);

            countTable = new DataTable("CountTable");
            countAdapter = null;
            // The count query exists only with at least two group levels; with GroupCount 1 or a
            // case-id-only list countAdapter stays null.
            if (!CaseIdOnlyList && GroupCount > 1)
            {
                countAdapter = new SqlDataAdapter(new SqlCommand(string.Empty, conn));
                countAdapter.SelectCommand.CommandText = queryBuilder.BuildCountSelect(countAdapter.SelectCommand);
            }

            BuildSubTotalQueries(conn);
        }

        /// <summary>
        /// Adds the sort's report columns (at most three, the case name left out) to a report
        /// group's case table.
        /// </summary>
        public void AddColumnsToTable(DataTable dt)
        {
            int c = 0;
            // Starts at 1, skipping the first sort field; a field whose C_ListColumnsId is 7 is
            // skipped without counting. Example: fields 0 to 5 with field 2 being 7 give columns
            // from fields 1, 3 and 4, then the limit of three stops the loop.
            for (int i = 1; i < sortOrder.sortFields.Count && c < 3; i++)
            {
                if (sortOrder.sortFields[i].C_ListColumnsId == 7)
                    continue;
                c++;
                // A column already present still counts toward the three.
                if (!dt.Columns.Contains(sortOrder.sortFields[i].ColumnLabel))
                    dt.Columns.Add(sortOrder.sortFields[i].ColumnLabel, ColumnType(sortOrder.sortFields[i]));
            }
        }

        /// <summary>
        /// Adds the sort's columns to the project manager's case table, as AddProspectsColumns
        /// selects them.
        /// </summary>
        public void AddColumnsToTableProjectMgr(DataTable dt)
        {
            AddColumnsToTable(dt);
        }

        private DataTable MakeCaseListTable()
        {
            DataTable dt = new DataTable(CaseListTableName);
            // CaseIdFromRow reads the case id at CaseListConst.CaseCaseIdPos, so this leading
            // column order has to agree with that position.
            AddColumn(dt, "CaseCaseId", typeof(int));
            AddColumn(dt, "BookMark", typeof(bool));
            AddColumn(dt, "MajorPhaseId", typeof(int));
            AddColumn(dt, "IsIncremental", typeof(bool));
            AddColumn(dt, "Flags", typeof(int));
            AddColumn(dt, "ExcludeSum", typeof(int));
            // Added directly, not through AddColumn, so they get no mapping; rows the fill adds
            // start with false.
            dt.Columns.Add("IsSelected", typeof(bool)).DefaultValue = false;
            dt.Columns.Add("IsExpanded", typeof(bool)).DefaultValue = false;

            // A case-id-only list or a sort of one field gets just Case Id and the case name;
            // otherwise the columns follow the sort fields after the first.
            if (CaseIdOnlyList || sortOrder.sortFields.Count <= 1)
            {
                AddColumn(dt, "Case Id", typeof(int));
                AddColumn(dt, CaseListConst.caseNameLabel, typeof(string));
            }
            else
            {
                // When a later sort field has C_ListColumnsId 7, the case name column goes at that
                // field's place; otherwise it goes before the sort columns. Example: sort [A, B,
                // 7, C] gives B, case name, C; sort [A, B] gives case name, B.
                bool isCaseName = false;
                for (int i = 1; i < sortOrder.sortFields.Count; i++)
                    isCaseName |= sortOrder.sortFields[i].C_ListColumnsId == 7;
                if (!isCaseName)
                    AddColumn(dt, CaseListConst.caseNameLabel, typeof(string));
                for (int i = 1; i < sortOrder.sortFields.Count; i++)
                {
                    if (sortOrder.sortFields[i].C_ListColumnsId == 7)
                        AddColumn(dt, CaseListConst.caseNameLabel, typeof(string));
                    else
                        AddColumn(dt, sortOrder.sortFields[i].ColumnLabel, ColumnType(sortOrder.sortFields[i]));
                }
            }
            // Always last; BlindIdColumnPos looks it up by name.
            AddColumn(dt, CaseListConst.caseBlindIdLabel, typeof(long));
            return dt;
        }

        /// <summary>
        /// Adds a column under the name the case list shows (trimmed, '_' as ' '), mapped from
        /// the select's alias when the two differ. A repeated alias is left to the adapter.
        /// </summary>
        private void AddColumn(DataTable dt, string alias, Type type)
        {
            // Example: alias " Well_Name " becomes column "Well Name" with a mapping from "
            // Well_Name ".
            string name = alias.Trim().Replace("_", " ");
            if (dt.Columns.Contains(name))
                return;
            dt.Columns.Add(name, type);
            if (name != alias)
                columnMappings.Add(new KeyValuePair<string, string>(alias, name));
        }

        private void SetMappings(SqlDataAdapter adapter)
        {
            // "Table" is the source name Fill uses for the first result set, so the rows land in
            // the columns of the table named CaseList, the name both target tables carry.
            DataTableMapping map = adapter.TableMappings.Add("Table", CaseListTableName);
            foreach (KeyValuePair<string, string> m in columnMappings)
                map.ColumnMappings.Add(m.Key, m.Value);
        }

        private static Type ColumnType(SortFieldsStruc fld)
        {
            // Otherwise ActualColumnType is resolved as a .NET type name, e.g. "System.Int32"
            // gives int; null or an unknown name falls back to string.
            if (fld.C_ListColumnsId == 7 || fld.SpecialCase == CaseListSpecial.AllTypes)
                return typeof(string);
            return Type.GetType(fld.ActualColumnType ?? string.Empty) ?? typeof(string);
        }

        /// <summary>
        /// One subtotal query for the grand total (index 0) and for each leading group field with
        /// subtotal fields. Its columns are the labels of the group levels down to this one
        /// (Label0, Label1, ...) followed by the subtotal fields; a PRMS type, reserve class or
        /// reserve category field is read as its id column followed by its label. All columns are
        /// read as text.
        /// </summary>
        private void BuildSubTotalQueries(SqlConnection conn)
        {
            int count = sortOrder.sortFields.Count;
            // Sized to the whole sort and indexed by group level; slots stay null for levels
            // without subtotals, and all stay null for a case-id-only list.
            SubTotalTables = new DataTable[count];
            SubTotalAdapters = new SqlDataAdapter[count];
            if (CaseIdOnlyList)
                return;

            for (int k = 0; k < count; k++)
            {
                SortFieldsStruc fld = sortOrder.sortFields[k];
                // Index 0 is always considered; the first non-group field after it ends the group
                // levels.
                if (k > 0 && !fld.GroupField)
                    break;
                if (fld.SubTotalFields == null || fld.SubTotalFields.Count <= 0)
                    continue;

                StringBuilder sb = new StringBuilder("select ");
                StringBuilder selCols = new StringBuilder();
                StringBuilder groupBy = new StringBuilder();
                StringBuilder stJoins = new StringBuilder();
                DataTable dt = new DataTable("SubTotals_" + k.ToString());

                // Level k gets a label column for each level 1 to k, named from 0, and groups on
                // each level's sort column. Example: k = 2 gives Label0 from field 1 and Label1
                // from field 2.
                for (int i = 1; i <= k; i++)
                {
                    AddSubTotalColumn(selCols, groupBy, dt, queryBuilder.LabelColumn(i), "Label" + (i - 1).ToString());
                    CaseListConst.AppendComma(ref groupBy);
                    groupBy.Append(sortOrder.sortFields[i].SortTableAlias + "." + sortOrder.sortFields[i].ActualSortColumn);
                }

                foreach (SubTotalStruc st in fld.SubTotalFields)
                {
                    string alias = st.SortTableAlias;
                    // An id code subtotal reads Cases.IdCodeEntry under an alias ending in its id;
                    // the Contains and Exists checks keep two subtotals on the same id code from
                    // adding the join or the parameter twice.
                    if (st.IdCodeId > 0)
                    {
                        alias = st.SortTableAlias + st.IdCodeId.ToString();
                        string param = "@inStCidc_" + st.IdCodeId.ToString();
                        if (!stJoins.ToString().Contains(" " + alias + " on "))
                            stJoins.Append(" left outer join Cases.IdCodeEntry " + alias + " on " + alias +
                                ".CaseCaseId = cc.CaseCaseId and " + alias + ".CorpIdCodeId = " + param + " ");
                        if (!queryBuilder.sortParamsList.Exists(p => p.pLabel == param))
                            queryBuilder.sortParamsList.Add(new SortParams(param, st.IdCodeId, DbType.Int32));
                    }
                    string sortCol = alias + "." + st.ActualSortColumn;

                    string idLabel = null;
                    switch (st.SpecialCase)
                    {
                        case CaseListSpecial.PrmsTypes: idLabel = CaseListConst.StPrmsTypeIdLabel; break;
                        case CaseListSpecial.RsvClass: idLabel = CaseListConst.StRsvClassIdLabel; break;
                        case CaseListSpecial.RsvCategory: idLabel = CaseListConst.StRsvCategoryIdLabel; break;
                    }
                    // The id column of these special cases is selected and grouped on; other
                    // subtotal fields are grouped on their sort column without selecting it.
                    if (idLabel != null)
                        AddSubTotalColumn(selCols, groupBy, dt, sortCol, idLabel);
                    else
                    {
                        CaseListConst.AppendComma(ref groupBy);
                        groupBy.Append(sortCol);
                    }

                    // Null id code values read as 'Unknown' followed by the trimmed column label.
                    if (st.IdCodeId > 0)
                        AddSubTotalColumn(selCols, groupBy, dt, "isnull(cast(" + sortCol + " as varchar(max)), 'Unknown " +
                            st.ColumnLabel.Trim() + "')", st.ColumnLabel);
                    else
                        AddSubTotalColumn(selCols, groupBy, dt, formatUnknown.formatForUnknown(st.SelectTableAlias,
                            st.ActualSelectColumn, st.ActualColumnType, ""), st.ColumnLabel);
                }

                sb.Append(selCols.ToString());
                SqlCommand cmd = new SqlCommand(string.Empty, conn);
                queryBuilder.getSelectStatementSubTotal(ref sb, ref groupBy, ref stJoins, cmd, k);
                cmd.CommandText = sb.ToString();
                SubTotalAdapters[k] = new SqlDataAdapter(cmd);
                SubTotalTables[k] = dt;
            }
        }

        private static void AddSubTotalColumn(StringBuilder selCols, StringBuilder groupBy, DataTable dt, string expression, string label)
        {
            // The same trimmed expression goes into the select, under the bracketed label, and
            // into the group by, so every selected subtotal column is also grouped on.
            CaseListConst.AppendComma(ref selCols);
            selCols.Append(expression.Trim() + " [" + label + "]");
            CaseListConst.AppendComma(ref groupBy);
            groupBy.Append(expression.Trim());
            if (!dt.Columns.Contains(label))
                dt.Columns.Add(label, typeof(string));
        }

        /// <summary>
        /// The subtotal table of a group level, or null when the level has no subtotals.
        /// </summary>
        public DataTable GetSubTotalTable(int index)
        {
            // Also null before AddColumnsToTable(int) has run, and for an index outside the sort's
            // fields.
            if (SubTotalTables == null || index < 0 || index >= SubTotalTables.Length)
                return null;
            return SubTotalTables[index];
        }

        #endregion

        #region Reads

        /// <summary>
        /// Reads the case list, and with groups the count table and the subtotal tables.
        /// </summary>
        public void Read()
        {
            // Needs AddColumnsToTable(int) first, since the list adapter and SubTotalAdapters are
            // only created there.
            caseListDataAdapter.Fill(CaseListTable);

            // Cleared before refilling so a repeated Read does not keep the earlier counts; the
            // subtotal tables are cleared the same way.
            countTable.Rows.Clear();
            if (countAdapter != null)
                countAdapter.Fill(countTable);

            for (int i = 0; i < SubTotalAdapters.Length; i++)
            {
                if (SubTotalAdapters[i] == null)
                    continue;
                SubTotalTables[i].Rows.Clear();
                SubTotalAdapters[i].Fill(SubTotalTables[i]);
            }
        }

        /// <summary>
        /// Reads one case, with the case list's columns, into ClCurrentCaseTable.
        /// </summary>
        public async Task ReadOneCase(int caseId)
        {
            // The parameter exists only on the adapter AddColumnsToTable(int) builds, so that call
            // must come first.
            currentCaseAdapter.SelectCommand.Parameters["@inCurrentCaseId"].Value = caseId;
            ClCurrentCaseTable.Rows.Clear();
            // Rows are cleared on the caller's thread; only the Fill runs on a thread-pool thread.
            await Task.Run(() => currentCaseAdapter.Fill(ClCurrentCaseTable));
        }

        public int CaseIdFromRow(DataRow row)
        {
            // Field<int> throws when the cell holds DBNull.
            return row.Field<int>(CaseListConst.CaseCaseIdPos);
        }

        #endregion

        #region Book marks and deletes

        public void BookMark(DataRow row)
        {
            // The row's BookMark flag is set only after the insert succeeds.
            WriteBookMark(row, "insert into cases.BookMarks(UserId, CaseId, bitFlag) values(@inUserId, @inCaseId, 1);", true);
        }

        public void BookMark(int rowIndex)
        {
            BookMark(CaseListTable.Rows[rowIndex]);
        }

        public void RemoveBookMark(DataRow row)
        {
            WriteBookMark(row, "delete from cases.BookMarks where UserId = @inUserId and CaseId = @inCaseId;", false);
        }

        public void RemoveBookMark(int rowIndex)
        {
            RemoveBookMark(CaseListTable.Rows[rowIndex]);
        }

        public void RemoveBookMark(DataRowCollection rows)
        {
            foreach (DataRow row in rows)
                RemoveBookMark(row);
        }

        public void RemoveBookMark(List<int> rowIndex)
        {
            // Each entry indexes CaseListTable.Rows and runs its own delete command.
            foreach (int ndx in rowIndex)
                RemoveBookMark(ndx);
        }

        private void WriteBookMark(DataRow row, string sqlCode, bool on)
        {
            // Tracks whether this call opened the connection; one already open is left open for
            // the caller.
            bool closeIt = false;
            ado.clearParameters();
            ado.AddInputParameter<int>("inUserId", CurrentUserClass.Instance.CurrentUserId);
            ado.AddInputParameter<int>("inCaseId", CaseIdFromRow(row));
            ado.CmdType = CommandType.Text;
            ado.CmdText = sqlCode;
            try
            {
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                    closeIt = true;
                }
                ado.ExecuteNonQuery();
            }
            finally
            {
                if (closeIt && ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }
            // Reached only when the command did not throw, so a failed write leaves the row's flag
            // as it was.
            row.SetField<bool>("BookMark", on);
        }

        /// <summary>
        /// Deletes the cases (one id a row) from the list's scenario, through the same procedure
        /// and row layout the scenario list uses.
        /// </summary>
        public void DeleteCases(DataTable caseIds)
        {
            bool closeIt = false;
            // The row layout passed as the table parameter inTable to cases.Delete_CaseScenario.
            DataTable dt = new DataTable("DeleteCases");
            dt.Columns.Add("ProjProjectId", typeof(int));
            dt.Columns.Add("CorpScenarioId", typeof(int));
            dt.Columns.Add("CaseId", typeof(int));
            dt.Columns.Add("RowAction", typeof(int));
            foreach (DataRow row in caseIds.Rows)
                dt.Rows.Add(CurrentUserClass.Instance.ProjectId, scenarioId, row.Field<int>(0), (int)RecordStatus.Insert);
            // With no rows, nothing is sent and the connection is not touched.
            if (dt.Rows.Count <= 0)
                return;

            try
            {
                if (ado.State != ConnectionState.Open)
                {
                    ado.openConnection();
                    closeIt = true;
                }
                ado.IUD_Table("cases.Delete_CaseScenario", "inTable", dt, false);
            }
            finally
            {
                if (closeIt && ado.State != ConnectionState.Closed)
                    ado.closeConnection();
            }
        }

        #endregion
    }
}
