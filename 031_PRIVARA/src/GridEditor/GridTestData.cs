/*
 * Saves edited test production from the grid. The grid holds one row per case and time, with one
 * column per product. FillDataTable turns each product cell into its own row in insertTable, which
 * makeDataTable must build first. Those rows are bulk-copied into a SQL work table, and the stored
 * procedure GridEdit.UpdateTestProduction merges them, using the grid guid to identify them.
 * Failures go to UpdateException, and the work table is dropped afterwards if one was set.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using PRIVARA.Constants;
using PRIVARA.Common;
using System.ComponentModel;
using static PRIVARA.Constants.Extensions;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.GridEditor
{
    class GridTestData : GridEditSetCl
    {
        /// <summary>
        /// Rows built from the grid, one per product cell; this table, not DataForEdit, is what
        /// gets bulk-copied.
        /// </summary>
        DataTable insertTable;
        WorkTableCl userTable;
        int userId;
        int scenId;

        public GridTestData(Guid g) : base(g)
        {
        }

        public override void SetData(int projectId, int scenId, int userId, DataTable gridTable)
        {

            DataForEdit = gridTable;
            this.userId = userId;
            this.scenId = scenId;
            base.SetData(projectId, scenId, userId, gridTable);

            WriteTheData();

            // Raised after the write even when it has recorded an exception.
            RunWorkerCompletedEventArgs updateComplete =
                new RunWorkerCompletedEventArgs(null, new Exception(""), false);

            UpdateComplete(this, updateComplete);

        }

        protected override void WriteTheData()
        {

            string tName = GridGuid.ToString().Replace("-", "");

            try
            {
                makeDataTable();
                FillDataTable();
                // The work table is created only after insertTable is filled, so a failure while
                // building rows happens before any table is made.
                CreateUserTable(tName);
                BulkInsertEdit(tName);
                MergeGridData();
            }
            catch (Exception ex)
            {
                UpdateException(ex.ExceptionInfo(true));
            }
            finally
            {
                userTable?.DropTable();
            }

        }



        private void MergeGridData()
        {

            ado.clearParameters();

            // Only the grid guid, the user id and the application id are sent; the work table name
            // itself is not passed.
            ado.AddInputParameter("@inGuid", GridGuid);
            ado.AddInputParameter("inUserId", userId);
            ado.AddInputParameter("@inAppId", TableIdCl.AppId);

            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "GridEdit.UpdateTestProduction";

            try
            {
                ado.openConnection();
                ado.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The original error is kept as the inner exception for WriteTheData to report.
                throw new Exception("Unable to update Test Data from the Grid Editor.", ex);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed) ado.closeConnection();
            }

        }

        private void CreateUserTable(string s)
        {
            userTable = new WorkTableCl(ado, "glbEdit.TestProduction" + s);

            userTable.AddColumn("SysId", "int", true);
            userTable.AddColumn("caseId", "int", false);
            userTable.AddColumn("completionId", "int", false);
            userTable.AddColumn("product", "nchar", 60, false);
            userTable.AddNullableColumn("ProductionDate", "date");
            userTable.AddNullableColumn("ProductionTime", "Time");
            userTable.AddNullableColumn("ProductionAmount", "float");
            // workTable is the column set WorkTableCl keeps; when it contains ProductionAmount,
            // that column defaults to 0.
            DataColumn dCol = userTable.workTable.Columns["ProductionAmount"];
            if (dCol != null) dCol.DefaultValue = 0d;
            userTable.AddColumn("RecordStatus", "int", false);

            userTable.CreateTable();


        }
        private void BulkInsertEdit(string s)
        {
            // Copies insertTable, not DataForEdit, and makes no check for an empty table.
            ado.bulkInsert("glbEdit.TestProduction" + s, insertTable, false);

        }

        private void FillDataTable()
        {
            DataRow iRow, gRow;
            int statusPos, startPos;

            int caseIdIdx;
            caseIdIdx = 0;
            // Product columns are the ones after Time, up to but not including RecordStatus. When
            // none lie between them, the inner loop adds no rows.
            statusPos = DataForEdit.Columns["RecordStatus"].Ordinal;
            startPos = DataForEdit.Columns["Time"].Ordinal + 1;

            for (int i = 0; i < DataForEdit.Rows.Count; i++)
            {
                gRow = DataForEdit.Rows[i];
                int edtStatus = (int)gRow[statusPos];
                for (int j = startPos; j < statusPos; j++)
                {
                    iRow = insertTable.NewRow();
                    // caseIdIdx is 0, so the case id goes from grid column 0 to insertTable column
                    // 1. Completion comes from grid column 4, date from column 5 and time from
                    // column 6.
                    iRow[caseIdIdx + 1] = gRow[caseIdIdx];
                    iRow[2] = gRow[4];
                    // The product name is the column header, trimmed, with spaces turned to
                    // underscores and slashes to '#'. Example: "Oil Rate" becomes "Oil_Rate" and
                    // "Gas/Oil" becomes "Gas#Oil".
                    string s1 = DataForEdit.Columns[j].ColumnName.Trim().Replace(' ', '_').Replace('/', '#');


                    iRow[3] = s1;
                    iRow[4] = gRow[5];
                    iRow[5] = gRow[6];
                    // An empty cell is stored as 0 with status Clean, so only filled cells carry
                    // the row's edit status.
                    if (gRow[j] == DBNull.Value)
                    {
                        iRow[6] = 0;
                        iRow[7] = (int)RecordStatus.Clean;
                    }
                    else
                    {
                        iRow[6] = gRow[j];
                        iRow[7] = edtStatus;
                    }
                    insertTable.Rows.Add(iRow);

                }
            }
        }

        private void makeDataTable()
        {
            insertTable = new DataTable();

            // SysId auto-increments, so each new row gets a number without FillDataTable setting
            // one.
            DataColumn myDataColumn = new DataColumn("SysId", System.Type.GetType("System.Int32"));
            myDataColumn.AllowDBNull = false;
            myDataColumn.AutoIncrement = true;
            insertTable.Columns.Add(myDataColumn);

            myDataColumn = new DataColumn("CaseId", System.Type.GetType("System.Int32"));
            myDataColumn.AllowDBNull = true;
            insertTable.Columns.Add(myDataColumn);

            myDataColumn = new DataColumn("CompletionId", System.Type.GetType("System.Int32"));
            myDataColumn.AllowDBNull = true;
            insertTable.Columns.Add(myDataColumn);

            myDataColumn = new DataColumn("Product", System.Type.GetType("System.String"));
            myDataColumn.AllowDBNull = true;
            insertTable.Columns.Add(myDataColumn);

            myDataColumn = new DataColumn("ProductionDate",System.Type.GetType("System.DateTime"));
            myDataColumn.AllowDBNull = true;
            insertTable.Columns.Add(myDataColumn);

            myDataColumn = new DataColumn("ProductionTime", System.Type.GetType("System.TimeSpan"));
            myDataColumn.AllowDBNull = true;
            insertTable.Columns.Add(myDataColumn);

            myDataColumn = new DataColumn("ProductionValue", System.Type.GetType("System.Double"));
            myDataColumn.AllowDBNull = true;
            insertTable.Columns.Add(myDataColumn);

            myDataColumn = new DataColumn("RecordStatus", System.Type.GetType("System.Int32"));
            myDataColumn.AllowDBNull = true;
            insertTable.Columns.Add(myDataColumn);
        }


    }
}
