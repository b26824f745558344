/*
 * Specializes the shared incremental and recompletion case UI for the Recompletion purpose by
 * passing that enum value to the base constructor. Deleting cases and moving rows right or left
 * first run the base operation and then save at once through SaveRecompletions. SaveRecompletions
 * opens a connection, saves the cases for the current user's scenario and then sets the UI flags
 * from flaggedCases. A linked child does not save at all. fillCaseWriteTable turns the in-memory
 * case rows into the write-table layout, and AddCase decides whether a case becomes a base case or
 * a child case.
 */
using System.Data;
using PRIVARA.Common;
using PRIVARA.PhdSql.CaseList.ReportGroups;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.CaseList.ReportGroups
{
    public class RecompletionUI : Incremental_RecompleteCasesUi
    {
        /// <summary>
        /// Exposes the base CasesDt table directly, without copying it.
        /// </summary>
        public DataTable RecompletionCasess { get { return CasesDt;  } }
        public RecompletionUI() : base(Incr_RecomEnum.Recompletion)
        {   }


        public override void LoadCases(int caseId)
        {
            base.LoadCases(caseId);
         
        }
        public override void LoadCases()
        {
            base.LoadCases();           
        }
       
        /// <summary>
        /// Returns without writing when IsLinkedChild is set. The value returned by OpenConnection
        /// is passed on to CloseConnection in the finally block, so the connection is closed on
        /// both success and failure.
        /// </summary>
        public void SaveRecompletions()
        {
            bool connectionOpened = false;

            if (IsLinkedChild)
            {
                return;
            }

            try
            {
                connectionOpened = OpenConnection(true);
                
                SaveCases(currentUser.ScenarioId, phdAdo);
                // Runs only after SaveCases returns without throwing.
                setUiFlags(flaggedCases);

            }
            catch (System.Exception except)
            {
                // The shared phdAdo is flagged before the exception is wrapped and rethrown.
                phdAdo.TransactionError = true;
                throw new System.Exception("Unable to save the Recompletion Cases.", except);
            }
            finally
            {
                CloseConnection(connectionOpened, true);
            }
        }

        /// <summary>
        /// Copies each CasesDt row into dt. Column 0 gets a fixed "/1/", column 1 gets the link
        /// level from CasesDt column 1, then the purpose and the scenario id, then CasesDt columns
        /// 2, 5 and 6. Example in one-case mode, with rows at levels base, child, base, child: at i
        /// = 2 the portion writers run and dt is cleared, and the last two rows are handled by the
        /// calls after the loop.
        /// </summary>
        protected override void fillCaseWriteTable(int scenId, DataTable dt)
        {
            dt.Rows.Clear();
            for (int i = 0; i < CasesDt.Rows.Count; i++)
            {
                DataRow row = dt.NewRow();
                DataRow dr = CasesDt.Rows[i];
                // In one-case mode each later base case row (link level 3) starts a new portion:
                // the rows gathered so far are written and the table is emptied first.
                if (OneCase && i > 0)
                {
                    // Column 1 must hold a short, because Field<short> is used to compare the link
                    // level.
                    if (dr.Field<short>(1) == IncrRecompConst.baseCaseLevel)
                    {
                        writePortion(scenId);
                        writeLinkedPortions(scenId);
                        dt.Rows.Clear();
                    }
                }
                row[0] = "/1/";
                row[1] = dr[1];
                row[2] = (int)Incr_RecomEnum.Recompletion;          //  Purpose
                row[3] = scenId;              // Scenario Id
                row[4] = dr[2];
                row[5] = dr[5];
                row[6] = dr[6];
                dt.Rows.Add(row);
            }

            writePortion(scenId);
            writeLinkedPortions(scenId);

        }

        /// <summary>
        /// CheckForLinked always runs first. In one-case mode, a case id (column 0 of caseListRow)
        /// that is already in the tree is reloaded and its existing CasesDt row is returned, so no
        /// duplicate is added. Otherwise a null parentRow makes the row a base case, and any other
        /// value adds it as a child of that parent.
        /// </summary>
        public override DataRow AddCase(DataRow caseListRow, DataRow parentRow)
        {
            CheckForLinked();
            DataRow tableRow;

            if (OneCase)
            {
                var caseId = caseListRow.Field<int>(0);

                if (CaseInTree(caseId))
                {
                    // fromAdd is true only while this reload runs and is reset before the row is
                    // returned.
                    fromAdd = true;
                    LoadCases(caseId);
                    int rowIndex = FindCaseInTree(caseId);
                    fromAdd = false;
                    return CasesDt.Rows[rowIndex];
                }
            }

            if (parentRow == null)
            {
                tableRow = AddBaseCase(caseListRow);
            }
            else
            {
                tableRow = AddChildCase(caseListRow, parentRow );
            }

            return tableRow;
        }

        /// <summary>
        /// Each of these overrides saves straight after the base change. If the save fails, the
        /// local change has already been made.
        /// </summary>
        public override void DeleteCases(DataRow[] rows)
        {
            base.DeleteCases(rows);
            SaveRecompletions();
        }

        public override void MoveRight(DataRow row, bool acceptChanges = true)
        {
            base.MoveRight(row, acceptChanges);
            SaveRecompletions();
        } 

        public override void MoveLeft(DataRow row, bool acceptChanges = true)
        {
            base.MoveLeft(row, acceptChanges);
            SaveRecompletions();
        }
    }
}
