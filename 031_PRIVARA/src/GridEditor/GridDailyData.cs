/*
 * Writes edited daily production values from the grid back to the database. SetData stores the
 * grid and ids, then WriteTheData unpivots each changed grid row into one row per product cell. It
 * then creates a work table for this grid, bulk-copies those rows into it, calls a stored
 * procedure to merge them and drops the work table. On failure the work table is dropped if it was
 * created and the error goes to UpdateException. UpdateComplete is raised afterwards in both
 * cases.
 */
using System;
using System.ComponentModel;
using System.Data;

using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.Constants;

namespace PRIVARA.GridEditor
{
    public class GridDailyData : GridEditSetCl
    {
        
        /// <summary>
        /// Unpivoted rows holding case, product, day, amount and status, in the same column order
        /// as the work table. FillDataTable fills it and BulkInsertEdit copies it unchanged.
        /// </summary>
        private DataTable insertTable;
        private WorkTableCl userTable;
        private int userId;
        private int scenId;


        public GridDailyData(Guid g) : base(g)
        {
            
        }

        public override void SetData(int projectId, int scenId, int userId, DataTable gridTable)
        {
            DataForEdit = gridTable;
            this.userId = userId;
            this.scenId = scenId;
            try
            {
                base.SetData(projectId, scenId, userId, gridTable);
                WriteTheData();
            }
            catch (Exception e)
            {
                if (userTable != null)
                {
                    userTable.DropTable();
                }
                UpdateException(e.ExceptionInfo(true)); 
            }
            RunWorkerCompletedEventArgs args = new RunWorkerCompletedEventArgs(null, new Exception(""), false);
            UpdateComplete(this, args);
        }

        protected override void WriteTheData()
        {
            // The grid GUID without dashes becomes the work-table name suffix, so each grid gets
            // its own table. The table must exist before the bulk insert, and the merge reads it,
            // hence this order. The drop here runs only on success; the catch in SetData drops the
            // table after a failure.
            string gs = GridGuid.ToString().Replace("-","");
            makeDataTable();
            FillDataTable();
            CreateUserTable(gs);
            BulkInsertEdit(gs);
            MergeGridData();
            userTable.DropTable();
        }

        /// <summary>
        /// Passes the grid's table name, the schema-qualified work table and inMonthly false to the
        /// procedure. The connection is closed in finally, and failures are rethrown wrapped.
        /// </summary>
        private void MergeGridData()
        {
            ado.clearParameters();
            ado.AddInputParameter<string>("ListTableName", DataForEdit.TableName);
            ado.AddInputParameter<string>("tName", "glbEdit."+userTable.TableName);
            ado.AddInputParameter<int>("inUserId", userId);
            ado.AddInputParameter<Guid>("inAppId", PRIVARA.PhdSql.Framework.Dal.TableIdCl.AppId);
            ado.AddInputParameter<bool>("inMonthly", false);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "gridEdit.ProcessProduction";
            try
            {
                ado.openConnection();
                ado.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                throw new Exception("Unable to update Daily Production from Grid Editor.", e);
            }
            finally
            {
                if (ado.State != ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }
        }

        /// <summary>
        /// The primary key on case, product and day allows one row per product cell of each case
        /// and day.
        /// </summary>
        private void CreateUserTable(string s)
        {
            userTable = new WorkTableCl(ado, "glbEdit.DayProduction" + s);
            userTable.AddColumn("caseid", "int", false);
            userTable.AddColumn("product", "nchar", 60, false);
            userTable.AddColumn("ProductionDay", "date", false);
            userTable.AddColumn("ProductionAmount", "float", false);
            userTable.AddColumn("RecordStatus", "int", false);
            userTable.AddPkColumn("caseid", "");
            userTable.AddPkColumn("product", "");
            userTable.AddPkColumn("productionDay", "");
            userTable.CreateTable();
        }

        private void BulkInsertEdit(string s)
        {
            ado.bulkInsert("glbEdit.DayProduction" + s, insertTable, false);
        }

        /// <summary>
        /// Only rows whose RecordStatus is not Clean are unpivoted. Product cells are the columns
        /// strictly between Date and RecordStatus: with Date at 3 and RecordStatus at 7, columns 4
        /// to 6 are read. Empty cells are skipped.
        /// </summary>
        private void FillDataTable()
        {
            DataRow row;
            DataRow newRow;
            int dateCol;
            int statusCol = DataForEdit.Columns["RecordStatus"].Ordinal;
            dateCol = DataForEdit.Columns["Date"].Ordinal + 1;
            int recordStatus;
            double? val;
            for (int r = 0; r < DataForEdit.Rows.Count; r++)
            {
                row = DataForEdit.Rows[r];
                recordStatus = (int)row[statusCol];
                if (recordStatus != (int)RecordStatus.Clean)
                {
                    for (int i = dateCol; i < statusCol; i++)
                    {
                        if (DataForEdit.Rows[r].ItemArray[i] != DBNull.Value)
                        {
                            val = row.Field<double>(i);
                            // A value of zero or less marks the output row Delete, whatever the
                            // grid row's status; any other value keeps the grid row's own status.
                            // So a non-Clean row with cells 5.0 and 0 yields one row with the
                            // row's status and one with Delete.
                            if (val.HasValue && val <= 0) 
                            {
                                recordStatus = (int)RecordStatus.Delete;
                            }
                            else
                            {
                                recordStatus = (int)row[statusCol];
                            }
                            newRow = insertTable.NewRow();
                            newRow[0] = row[0];        // CaseId
                            // The product name is the grid column header with spaces turned into
                            // underscores, so "Oil Rate" becomes "Oil_Rate".
                            newRow[1] = DataForEdit.Columns[i].ColumnName.Replace(' ', '_');
                            newRow[2] = row[3];        // Day
                            newRow[3] = val;           // ProductionAmount
                            newRow[4] = recordStatus;
                            insertTable.Rows.Add(newRow);
                        }
                    }
                }
            }
        }

        private void makeDataTable()
        {
            insertTable = new DataTable();
            DataColumn dc = new DataColumn("CaseId", Type.GetType("System.Int32"));
            insertTable.Columns.Add(dc);
            dc = new System.Data.DataColumn("Product", Type.GetType("System.String"));
            insertTable.Columns.Add(dc);
            dc = new DataColumn("ProductionMonth", Type.GetType("System.DateTime"));
            insertTable.Columns.Add(dc);
            dc = new DataColumn("ProductionAmount", Type.GetType("System.Double"));
            // This default applies only when a row is added without the amount being set.
            dc.DefaultValue = 0;
            insertTable.Columns.Add(dc);
            dc = new DataColumn("RecordStatus", Type.GetType("System.Int32"));
            insertTable.Columns.Add(dc);
        }

    }
}
