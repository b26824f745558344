/*
 * Writes edited static variables from the grid back to the database. WriteTheData first cleans the
 * in-memory grid: cases flagged as incrementally linked are logged and removed, rows get sequence
 * numbers per case and deck, and record statuses are raised so that a whole variable group is
 * rewritten when any row in it was edited or reset. The grid then goes to a SQL work table by bulk
 * copy, and the stored procedure GridEdit.ProcessStaticVars merges it. Failures are reported
 * through UpdateException.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.ComponentModel;
using PRIVARA.Common;
using static PRIVARA.Constants.Extensions;

using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.GridEditor
{
    public class GridStaticVars : GridEditSetCl
    {
        WorkTableCl userTable;
        int userId;
        /// <summary>
        /// Sorted ids of the cases whose rows are removed before saving; validateStaticVars fills
        /// it through AddDeleteCase.
        /// </summary>
        private List<int> deleteCases;

        private const int GridGuidPos = 0;
        private const int projectIdPos = 1;
        private const int scenIdPos = 2;
        private const int userIdPos = 3;
        private const int defaultCols = 4;
        private const int caseGuidPos = 6;

        int scenId;

        private SequenceGenerator sg = new SequenceGenerator(-1, -1);

        public GridStaticVars(Guid g) : base(g)
        {

        }

        /// <summary>
        /// Stores the grid and ids, writes the grid, then raises UpdateComplete, which fires even
        /// when the write has recorded an exception.
        /// </summary>
        public override void SetData(int ProjectId, int scenId, int userId, DataTable gridTable)
        {
            DataForEdit = gridTable;
            this.userId = userId;
            this.scenId = scenId;
#pragma warning disable CS0618
            base.SetData(1, scenId, userId, gridTable);
#pragma warning restore CS0618

            WriteTheData();

            RunWorkerCompletedEventArgs updateComplete =
                new RunWorkerCompletedEventArgs(null, new Exception(""), false);

            UpdateComplete(this, updateComplete);
        }

        protected override void WriteTheData()
        {
            CurrentUserClass CurrentUser = CurrentUserClass.Instance;
            //  place data in table...

            string tName = GridGuid.ToString().Replace("-", "");

            try
            {
                // validateStaticVars must run first, because it deletes linked cases before
                // sequences and statuses are computed. setSequenceValues then replaces deleteCases
                // with a new list, after that list has been used. Only once the grid is final is
                // the work table created from its columns and filled.
                validateStaticVars();
                setSequenceValues();
                updateStatusFlag();

                StringsToLinkDates(PRIVARA.GlobalEditor.GridOptions.StaticVariables);

                CreateUserTable(tName);
                BulkInsertEdit(tName);
                MergeGridData("glbEdit.staticVars" + tName);
            }
            catch (Exception ex)
            {
                UpdateException(ex.ExceptionInfo(true));
            }
            finally
            {
                // userTable is only set inside CreateUserTable, so it is null after a failure in
                // the earlier steps.
                userTable?.DropTable();
            }
        }

        /// <summary>
        /// Numbers each case and ModelDeckId group 1..n in the order Select returns it. A group is
        /// renumbered whenever the case or ModelDeckId changes between adjacent rows. Example: rows with deck
        /// ids 7,7,9 give sequences 1,2 and then 1.
        /// </summary>
        private void setSequenceValues()
        {
            // org and orgCase hold the previous row's deck and case; starting them at -1 makes the
            // first row open a group.
            int org = -1;
            int orgCase = -1;
            int caseId;
            int modelDeckId;
            DataRow[] dRows;

            int seqCol;
            int idCol;
            idCol = DataForEdit.Columns.IndexOf("ModelDeckId");
            seqCol = DataForEdit.Columns.IndexOf("Sequence");

            deleteCases = new List<int>();

            for (int row = 0; row < DataForEdit.Rows.Count; row++)
            {
                // Column 0 holds the case id, the same value the Select filters as [Case ID].
                caseId = DataForEdit.Rows[row].Field<int>(0);
                modelDeckId = DataForEdit.Rows[row].Field<int>(idCol);
                if (modelDeckId != org || caseId != orgCase)
                {  // new variable

                    //      find all rows of this variable in this well
                    dRows = DataForEdit.Select("[Case ID] = " + caseId + " and ModelDeckId = " + modelDeckId);

                    if (dRows.Length != 0)
                    {
                        // Select returns every matching row in the table, not only adjacent ones.
                        // A group split by other rows is therefore numbered again each time it
                        // reappears, with the same result.
                        for (int i = 0; i < dRows.Length; i++) dRows[i].SetField<int>(seqCol, i + 1);
                    }

                    org = modelDeckId;
                    orgCase = caseId;
                }

            }
            // AcceptChanges marks the new sequence values as unchanged.
            DataForEdit.AcceptChanges();
        }

        /// <summary>
        /// For each case and variable group, decides which rows are sent as inserts. Variables are
        /// trimmed and compared with the previous row ignoring case, and the Select escapes single
        /// quotes by doubling them. Example: a group with rows Clean, Change and Clean, all with
        /// IsOverride 0, ends with the Change row marked IsOverride 1 and both Clean rows set to
        /// Insert.
        /// </summary>
        private void updateStatusFlag()
        {
            Boolean editOverride = false;
            int caseId;
            DataRow[] dRows;
            int recStatus, isOverr;
            var org = -1;
            string variable;
            string orgS = String.Empty;
            recStatus = DataForEdit.Columns.IndexOf("RecordStatus");
            isOverr = DataForEdit.Columns.IndexOf("IsOverride");
            var variabCol = DataForEdit.Columns.IndexOf("Variable");

            for (int row = 0; row < DataForEdit.Rows.Count; row++)
            {
                caseId = DataForEdit.Rows[row].Field<int>(0);
                variable = DataForEdit.Rows[row].Field<string>(variabCol).Trim();
                // The lookup runs for every row, but its result is used only when the row starts a
                // new group.
                dRows = DataForEdit.Select("[Case ID] = " + caseId + " and Variable = '" + variable.Replace("'", "''") + "'");

                if (caseId != org || string.Compare(variable, orgS, true) != 0)
                {  // new variable
                    org = caseId;
                    orgS = variable;

                    if (dRows.Length != 0)
                    {
                        for (int i = 0; i < dRows.Length; i++)
                        {
                            // Change rows are marked as overrides. Reset rows become inserts
                            // unless they are already overrides. Clean rows and any other status
                            // are left alone here. Either of the first two cases sets
                            // editOverride.
                            switch (dRows[i].Field<int>(recStatus))
                            {
                                case (int)RecordStatus.Clean:
                                    continue;
                                case (int)RecordStatus.Change:
                                    if (dRows[i].Field<int>(recStatus) == (int)RecordStatus.Change)
                                    {
                                        editOverride = true;
                                        dRows[i].SetField<int>(isOverr, 1);
                                        break;
                                    }
                                    else continue;
                                case (int)RecordStatus.Reset:
                                    if (dRows[i].Field<int>(isOverr) == 0) // don't override set attributes
                                    {
                                        dRows[i].SetField<int>(recStatus, (int)RecordStatus.Insert);
                                        editOverride = true;
                                    }
                                    break;
                                default:
                                    continue;
                            }

                        }
                        // When the group had an edit or a reset, its Clean non-override rows are
                        // inserted too, so the group is written as a whole. editOverride is
                        // cleared before the next group.
                        if (editOverride)
                        {  // only edited rows have the highest priority
                            for (int i = 0; i < dRows.Length; i++)
                            {
                                if (dRows[i].Field<int>(recStatus) == (int)RecordStatus.Clean && dRows[i].Field<int>(isOverr) == 0)
                                {
                                    dRows[i].SetField<int>(recStatus, (int)RecordStatus.Insert);
                                }
                            }
                        }
                        editOverride = false;
                    }
                }
            }
        }

        /// <summary>
        /// Checks the first row of each new run of a case with checkIncremental, then deletes every
        /// row of the collected cases. Example: if case 12 is linked, all its rows are removed,
        /// wherever they sit in the grid.
        /// </summary>
        private void validateStaticVars()
        {
            int caseId;

            DataRow[] dRows;
            int org = -1;

            deleteCases = new List<int>();

            for (int row = 0; row < DataForEdit.Rows.Count; row++)
            {
                caseId = DataForEdit.Rows[row].Field<int>(0);
                if (caseId != org)
                {  // new case

                    //      find all rows of this well
                    dRows = DataForEdit.Select("[Case ID] = " + caseId);
                    // dRows holds at least the current row, so index 0 exists.
                    checkIncremental(dRows[0]);

                    org = caseId;
                }

            }

            if (deleteCases.Count > 0)
            {
                for (int i = 0; i < deleteCases.Count; i++)
                {
                    dRows = DataForEdit.Select("[Case ID] = " + deleteCases[i]);
                    // Rows are deleted from the end of the array; the AcceptChanges that follows
                    // removes the deleted rows from the table.
                    for (int row = dRows.Length - 1; row >= 0; row--)
                    {
                        dRows[row].Delete();
                    }
                }
            }

            DataForEdit.AcceptChanges();
        }


        private void MergeGridData(string tname)
        {

            ado.clearParameters();

            // Scenario and qualifier come from the current-user singleton, not from the scenId
            // field. The procedure receives both the grid's base table name, built from the guid,
            // and the work table name.
            ado.AddInputParameter("inScenId", CurrentUserClass.Instance.ScenarioId); 
            ado.AddInputParameter("inQualifierId", CurrentUserClass.Instance.FiscalModelsQualifierId);
            ado.AddInputParameter("inBaseTableName", "glbEdit.gridEdit_" + GridGuid.ToString().Replace("-",""));
            ado.AddInputParameter("tname", tname);
            ado.AddInputParameter("inUserId", userId);
            ado.AddInputParameter("inAppId", TableIdCl.AppId);

            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "GridEdit.ProcessStaticVars";  

            try
            {
                ado.openConnection();
                ado.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The original error is kept as the inner exception; WriteTheData catches it and
                // reports it.
                throw new Exception("Unable to update Static Variables from the Grid Editor.", ex);
            }
            finally
            {
                // Closes the connection whether or not the call succeeded, and skips the close
                // when the connection is already closed.
                if (ado.State != ConnectionState.Closed) ado.closeConnection();
            }

        }

        private void CreateUserTable(string s)
        {

            userTable = new WorkTableCl(ado, "glbEdit.StaticVars" + s);

            DataColumnCollection dataCols = DataForEdit.Columns;
            for (int i0 = 0; i0 < dataCols.Count; i0++)
            {

                // Int32 columns are added through AddColumn with false, except those whose name
                // contains "perf", which are nullable. Strings are nullable nchar(60), doubles are
                // nullable float, Booleans go through AddColumn as nchar(5), and DateTime is
                // nullable date. Any other type gets no work table column.
                switch (dataCols[i0].DataType.ToString())
                {
                    case "System.Int32":
                        if (dataCols[i0].ColumnName.ToLower().Contains("perf"))  // hold performance records through generate (matching on the empty keys)
                        {
                            userTable.AddNullableColumn("[" + dataCols[i0].ColumnName.Trim() + "]", "int");
                            // DefaultValue on the grid column applies only to rows added to
                            // DataForEdit later, not to rows already present.
                            dataCols[i0].DefaultValue = 0;
                            break;
                        }
                        else
                        {
                            userTable.AddColumn("[" + dataCols[i0].ColumnName.Trim() + "]", "int", false);
                            dataCols[i0].DefaultValue = 0;
                            break;
                        }
                    case "System.String":
                        userTable.AddNullableColumn("[" + dataCols[i0].ColumnName.Trim() + "]", "nchar", 60);
                        dataCols[i0].DefaultValue = "";
                        break;
                    case "System.Double":
                        userTable.AddNullableColumn("[" + dataCols[i0].ColumnName.Trim() + "]", "float");
                        dataCols[i0].DefaultValue = 0d; 
                        break;
                    case "System.Boolean":
                        userTable.AddColumn("[" + dataCols[i0].ColumnName.Trim() + "]", "nchar", 5, false);
                        dataCols[i0].DefaultValue = false; 
                        break;
                    case "System.DateTime":
                        userTable.AddNullableColumn("[" + dataCols[i0].ColumnName.Trim() + "]", "Date");
                        break;
                    default:
                        break;
                }

            }

            // SysId follows the grid columns and serves as the primary key.
            userTable.AddColumn("SysId", "int", true);
            userTable.AddPkColumn("SysId", "");

            userTable.CreateTable();

        }
        private void BulkInsertEdit(string s)
        {
            // An empty grid leaves the work table empty.
            if (DataForEdit.Rows.Count > 0)
            {
                ado.bulkInsert("glbEdit.StaticVars" + s, DataForEdit, false);
            }
        }
        /// <summary>
        /// A case whose IsLinked column equals YesNoEnum.Yes is logged and queued for deletion, and
        /// false is returned; otherwise the result is true.
        /// </summary>
        private bool checkIncremental(DataRow row)
        {

            Boolean keepRow = true;

            int isLink = DataForEdit.Columns.IndexOf("IsLinked");
            if (row.Field<int>(isLink) == (int)YesNoCl.YesNoEnum.Yes)
            {
                AddErrorLog("The Case is an incremental linked by Fiscal Models, edits for this case will be ignored.", row.Field<int>(0));
                AddDeleteCase(row.Field<int>(0));
                keepRow = false;
            }

            return keepRow;
        }

        private void AddDeleteCase(int caseId)
        {
            // When the id is missing, BinarySearch returns the bitwise complement of the insertion
            // point, which keeps the list sorted and free of duplicates. Example: with [3, 8],
            // adding 5 returns -2, and ~(-2) is 1, giving [3, 5, 8]. Adding 5 again finds index 1
            // and changes nothing.
            int index = deleteCases.BinarySearch(caseId);
            if (index < 0) deleteCases.Insert(~index, caseId);
        }
    }
}
