/*
 * Saves the Investments grid for a scenario. Edited rows are checked case by case, and a case with
 * any bad row is removed whole. The rows that remain are bulk-copied into a per-save SQL work
 * table and merged by the GridEdit.ProcessCaseInvestments stored procedure. SetData stores the
 * user and scenario, runs WriteTheData synchronously and then raises the completion event.
 * WriteTheData fixes the order: build the work table from the grid's columns, convert link dates,
 * validate, bulk insert, merge. All validation checks add to one shared deleteCases list, and the
 * work table is dropped in a finally block.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Collections.Generic;

using PRIVARA.Common;
using PRIVARA.GlobalEditor;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Users;      
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.EventManager;
using EcoIface.ECaseList;

namespace PRIVARA.GridEditor
{
    //***********************************************************************************************
    //Grid Editor Determine how deck that is being saved and how it should be processed
    //***********************************************************************************************
    public class GridInvestments : GridEditSetCl
    {
        /// <summary>
        /// Work table named glbEdit.CaseInvestment plus the hyphen-free grid Guid, so each save
        /// writes to its own table; it is created in CreateUserTable and dropped at the end of
        /// WriteTheData.
        /// </summary>
        private WorkTableCl userTable;
        /// <summary>
        /// Copied from SetData and passed, with scenId, as parameters of the merge stored
        /// procedure.
        /// </summary>
        private int userId;
        private List<int> deleteCases;
        private const int GridGuidPos = 0;
        private const int projectIdPos = 1;
        private const int scenIdPos = 2;
        private const int userIdPos = 3;
        private const int defaultCols = 4;
        private const int caseGuidPos = 6;
        private int scenId;

        public GridInvestments(Guid g) : base(g)
        {           

        }
 
        /// <summary>
        /// DataForEdit and the ids must be stored before WriteTheData runs, because validation and
        /// the merge read them; the completion event is raised only after the whole save, including
        /// any error reporting, has run.
        /// </summary>
        public override void SetData(int projectId, int scenId, int userId, DataTable gridTable)
        {
            DataForEdit = gridTable;
            this.userId = userId;
            this.scenId = scenId;
            base.SetData(projectId, scenId, userId, gridTable);
            WriteTheData();
            RunWorkerCompletedEventArgs args = new RunWorkerCompletedEventArgs(null, new Exception(""), false);
            UpdateComplete(this, args);
        }

        protected override void WriteTheData()
        {

            CurrentUserClass cu = CurrentUserClass.Instance;
            // Hyphens are removed so the Guid can form part of a SQL table name; the same suffix
            // is used by CreateUserTable, BulkInsertEdit and MergeGridData.
            string s = GridGuid.ToString().Replace("-", "");
            try
            {
                CreateUserTable(s);
                StringsToLinkDates(GridOptions.Investments);
                validateInvestments();
                // Only rows of cases that passed validation are copied, because
                // validateInvestments has already deleted the rejected cases and accepted the
                // changes.
                BulkInsertEdit(s);
                MergeGridData(s);
            }

            catch (Exception ex)
            {
                // A failure in any step is reported through UpdateException instead of being
                // thrown, so SetData still goes on to raise the completion event.
                UpdateException(ex.ExceptionInfo(true));
            }

            finally
            {
                // Runs on success and on failure so the per-save work table does not stay in the
                // database.
                userTable.DropTable();
            }

        }

        /**** Validat the grid ****/
        private void validateInvestments()
        {
            // Case IDs from column 0 are compared with this value; starting at -1 makes the first
            // row begin a new case.
            int prevCaseId = -1;
            deleteCases = new List<int>();
            
            // The checks run once for each run of consecutive rows with the same Case ID, so the
            // grid is expected to be grouped by case; a case whose rows were split would be
            // checked again when its id reappears.
            for (int caseIdx = 0; caseIdx < DataForEdit.Rows.Count; caseIdx++)
            {
               int readCaseId = DataForEdit.Rows[caseIdx].Field<int>(0);

                if (readCaseId != prevCaseId)
                {
                    // Select returns every row of the case, not only the consecutive ones;
                    // arrDr[0] is the first of them and is the only row checkIncremental examines.
                    DataRow[] arrDr = DataForEdit.Select("[Case ID] = " + readCaseId.ToString());
                    checkIncremental(arrDr[0]);
                    checkLinkDates(arrDr);
                    validInvestmentName(arrDr);
                    validInvestmentCategory(arrDr);
                    // Sequence is renumbered even for a case already flagged, because flagged
                    // cases are removed only after this loop ends.
                    UpdateSequence(arrDr);
                    deletedFillerRow(readCaseId);
                    prevCaseId = readCaseId;
                }
            }

            //***** Remove rows with issues *************/
            if (deleteCases.Count > 0)
            {
                // Every row of each flagged case is removed, so one bad row discards all edits for
                // that case, as the error messages say.
                for (int pos = 0; pos < deleteCases.Count; pos++)
                {
                    DataRow[] arrDr = DataForEdit.Select("[Case ID] = " + deleteCases[pos].ToString());
                    for (int rowPos = arrDr.Length - 1; rowPos >= 0; rowPos--)
                        arrDr[rowPos].Delete();

                }

                // Commits the deletions; rows that were loaded unchanged would otherwise stay in
                // the table in the Deleted state and still reach the bulk insert.
                DataForEdit.AcceptChanges();
            }
        }

        /// <summary>
        /// A row whose FillerRow is 1 and whose RecordStatus is Delete gets CaseInvestmentId -1,
        /// and row.AcceptChanges commits that edit at once. A null FillerRow is tested before the
        /// integer read. IndexOf returns -1 for a missing column, so all three columns must exist
        /// in the grid.
        /// </summary>
        private void deletedFillerRow(int readCaseId)
        {
            int fillerRowCol = DataForEdit.Columns.IndexOf(@"FillerRow");
            int recStatusCol = DataForEdit.Columns.IndexOf(@"RecordStatus");
            int capIdCol = DataForEdit.Columns.IndexOf(@"CaseInvestmentId");

            DataRow[] arrDr = DataForEdit.Select("[Case ID] = " + readCaseId.ToString());
            
            //*** Kind of odd, but the way it is setup filler row needs to be check from zero at the bottom of the array
            //on the way to the top ***/
            for (int rowPos = arrDr.Length - 1; rowPos >= 0; rowPos--)
            {
                if (arrDr[rowPos].ItemArray[fillerRowCol] != DBNull.Value && arrDr[rowPos].Field<int>(fillerRowCol) == 1 &&
                    arrDr[rowPos].Field<int>(recStatusCol) == (int)RecordStatus.Delete)
                {
                    arrDr[rowPos].SetField<int>(capIdCol, -1);
                    arrDr[rowPos].AcceptChanges();
                }
                
            }
        }

        /// <summary>
        /// Numbers the case's rows 1, 2, 3 and so on in the order Select returned them; for
        /// example, three rows get 1, 2 and 3 whatever values they held before.
        /// </summary>
        private void UpdateSequence(DataRow[] rows)
        {
            int sequenceCol = DataForEdit.Columns.IndexOf(@"Sequence");
            for (int rowPos = 0; rowPos < rows.Length; rowPos++)
                rows[rowPos].SetField<int>(sequenceCol, rowPos + 1);
        }


        /// <summary>
        /// Rows whose RecordStatus is Delete or Clean are skipped, so only edited or new rows must
        /// carry a listed category. The category list is loaded again for every case. The first
        /// failing row logs one message and flags the whole case, and the break stops further
        /// messages for that case.
        /// </summary>
        private void validInvestmentCategory(DataRow[] rows)
        {
            phdBaseListCl<CorpInvestmentCatStruc> invCatList;
            CorpInvestmentCatStruc searchInvCatStruc = new CorpInvestmentCatStruc();

            invCatList = CorpInvestmentCatClass.CorpInvestmentCatClassInstance.loadGridEditValidation();
            int idxColumn = DataForEdit.Columns.IndexOf(@"Investment Category");
            int idxErrorCol = DataForEdit.Columns.IndexOf(@"RecordStatus");

            for (int rowPos = 0; rowPos < rows.Length; rowPos++)
            {
                if (rows[rowPos].Field<int>(idxErrorCol) != (int)RecordStatus.Delete &&
                    rows[rowPos].Field<int>(idxErrorCol) != (int)RecordStatus.Clean)
                {
                    // A null category is searched as an empty string, so Trim in the message
                    // cannot fail.
                    searchInvCatStruc.Label = rows[rowPos].Field<string>(idxColumn) ?? string.Empty;
                    // A negative BinarySearch result is taken to mean that the label is not in the
                    // list.
                    if (invCatList.BinarySearch(searchInvCatStruc) < 0)
                    {
                        AddErrorLog("The Investment Category entered " + searchInvCatStruc.Label.Trim() + " is not valid, edits for this case will be ignored.", rows[rowPos].Field<int>(0));
                        // The message uses the failing row's Case ID, but the case to drop is
                        // taken from rows[0]; both are the same case because Select filtered on
                        // one Case ID.
                        AddDeleteCase(rows[0].Field<int>(0));
                        break;
                    }
                }
            }
            invCatList.Clear();
            invCatList = null;
        }

        /// <summary>
        /// Uses the same status filter as validInvestmentCategory. Only an exact empty string fails
        /// this check; a null or whitespace-only name passes.
        /// </summary>
        private void validInvestmentName(DataRow[] rows)
        {
            int idxColumn = DataForEdit.Columns.IndexOf(@"Investment Name");
            int idxErrorCol = DataForEdit.Columns.IndexOf(@"RecordStatus");

            for (int rowPos = 0; rowPos < rows.Length; rowPos++)
            {
                if (rows[rowPos].Field<int>(idxErrorCol) != (int)RecordStatus.Delete &&
                    rows[rowPos].Field<int>(idxErrorCol) != (int)RecordStatus.Clean)
                {
                    if (rows[rowPos].Field<string>(idxColumn) == string.Empty)
                    {
                        AddErrorLog("The Investment Name cannot be blank, edits for this case will be ignored.", rows[rowPos].Field<int>(0));
                        AddDeleteCase(rows[0].Field<int>(0));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Only the case's first row is examined; if its IsLinked value equals YesNoEnum.Yes, the
        /// whole case is rejected.
        /// </summary>
        private void checkIncremental(DataRow row)
        {
            int inValidCol = DataForEdit.Columns.IndexOf(@"IsLinked");
            if (row.Field<int>(inValidCol) == (int)YesNoCl.YesNoEnum.Yes)
            {
                AddErrorLog("The Case is an incremental linked by investments, edits for this case will be ignored.", row.Field<int>(0));
                AddDeleteCase(row.Field<int>(0));
            }
        }

        //Deletes are done backwards, so if there is an error in the row, just delete the case
        private void AddDeleteCase(int caseId)
        {
            // deleteCases is kept sorted so BinarySearch can detect duplicates, and a miss returns
            // the complement of the insert position. Example: with [3, 7], adding 5 returns -2;
            // ~(-2) is 1, so the list becomes [3, 5, 7]. Adding 5 again finds index 1 and changes
            // nothing.
            int pos = deleteCases.BinarySearch(caseId);
            if (pos < 0)
            {
                deleteCases.Insert(~pos, caseId);
            }
        }

        /// <summary>
        /// Each row whose ld_inValid value is 1 logs its own message quoting the entered
        /// LinkDateStr text, so one case can log several messages while being flagged only once.
        /// </summary>
        private void checkLinkDates(DataRow[] rows)
        {
            string dateErr;
            int initCnt = 0;
            int invalidITCol = DataForEdit.Columns.IndexOf(@"ld_inValid");
            int linkDateCol = DataForEdit.Columns.IndexOf(@"LinkDateStr");

            for (int rowPos = 0; rowPos < rows.Length; rowPos++)
            {
                if (rows[rowPos].Field<int>(invalidITCol) == 1)
                {
                    dateErr = rows[rowPos].Field<string>(linkDateCol);
                    AddErrorLog("The link date entered, " + dateErr.Trim() + ", for the case is not valid, edits for this case will be ignored.",
                                rows[rowPos].Field<int>(0));
                    AddDeleteCase(rows[0].Field<int>(0));
                }

            }
            if (initCnt > 1)
            {
                AddErrorLog("A Case may have only one initial Reversion, edits for this case will be ignored.", rows[0].Field<int>(0));
                AddDeleteCase(rows[0].Field<int>(0));
            }
        }

        //********************************************************************************************************
        //*** Merge the input data with existing production.  Add, adjust or delete production as needed        ***
        //********************************************************************************************************
        private void MergeGridData(string s)
        {
            // Clears parameters left from earlier commands on the shared ado object before adding
            // this call's four inputs.
            ado.clearParameters();
            ado.AddInputParameter<string>("inTableName", "glbEdit.CaseInvestment" + s);
            ado.AddInputParameter<int>("inScenId", scenId);
            ado.AddInputParameter<int>("inUserId", userId);
            ado.AddInputParameter<Guid>("inAppId", TableIdCl.AppId);
            ado.CmdType = CommandType.StoredProcedure;
            // The procedure receives the name of the work table that BulkInsertEdit has just
            // filled.
            ado.CmdText = "GridEdit.ProcessCaseInvestments";
            try
            {
                ado.openConnection();
                ado.ExecuteNonQuery();
            }

            catch (Exception ex)
            {
                // The error is reported here rather than thrown, so WriteTheData's own catch is
                // not reached for merge failures.
                UpdateException(ex.ExceptionInfo(true));
            }

            finally
            {
                // Closes only when the connection is open, so a failed openConnection does not
                // raise a second error here.
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();

            }


        }
        //*********************************************************************
        //* This routine adjusts the datatable to a Work Table definition     *
        //* a work table has null columns set up by default                   *
        //* An Id column is added to the work table only for allow a PK       *
        //* used when the user has to look at the table.  Otherwise the       *
        //* PK is zero for each row.  Unless they are just deleted            *
        //*********************************************************************
        private void CreateUserTable(string s)
        {
            // One work table column is declared for each grid column according to its .NET type.
            // Int32 becomes nullable int, String becomes nullable nchar(60), Double becomes
            // nullable float and Boolean becomes non-null nchar(5). A column of any other type
            // gets no work table column. Names are trimmed and bracketed because grid names such
            // as Case ID contain spaces.
            userTable = new WorkTableCl(ado, "glbEdit.CaseInvestment" + s);
            DataColumnCollection columns = DataForEdit.Columns;
            int colCount = columns.Count;
            for (int i = 0; i < colCount; i++)
            {
                switch (columns[i].DataType.ToString())
                {
                    case ("System.Int32"):
                        userTable.AddNullableColumn("[" + columns[i].ColumnName.Trim() + "]", "int", 0);
                        // Each matched grid column also gets a DataTable default value, which
                        // fills that column in rows added to the grid afterwards.
                        columns[i].DefaultValue = 0;
                        break;
                    case ("System.String"):
                        userTable.AddNullableColumn("[" + columns[i].ColumnName.Trim() + "]", "nchar", 60);
                        columns[i].DefaultValue = "Fred";
                        break;
                    case ("System.Double"):
                        userTable.AddNullableColumn("[" + columns[i].ColumnName.Trim() + "]", "float");
                        columns[i].DefaultValue = (double)0;
                        break;
                    case ("System.Boolean"):
                        userTable.AddColumn("[" + columns[i].ColumnName.Trim() + "]", "nchar", 5, false);
                        columns[i].DefaultValue = false;
                        break;
                    default:
                        break;
                }
            }

            // SysId is added after all grid columns and becomes the work table's primary key.
            userTable.AddColumn("SysId", "int", true);
            userTable.AddPkColumn("SysId", "");


            userTable.CreateTable();

        }

        private void BulkInsertEdit(string s)
        {
            // Skipped when validation removed every row; MergeGridData still runs afterwards.
            if (DataForEdit.Rows.Count > 0)
                ado.bulkInsert("glbEdit.CaseInvestment" + s, DataForEdit, false);
        }
    }
}
