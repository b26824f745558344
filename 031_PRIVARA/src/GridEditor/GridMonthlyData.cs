/*
 * Saves the monthly production grid. Each grid row gives a case in column 0 and a month in column
 * 3, followed by one column per product, and is unpivoted into one row per case, product and
 * month. The unpivoted rows are bulk-copied into a per-save work table named from the grid Guid.
 * GridEdit.ProcessProduction is then run against that table with the monthly flag set, and the
 * table is dropped in a finally block. SetData runs the whole save synchronously before raising
 * the completion event.
 */
using System;
using System.Data;

using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;

using System.ComponentModel;

namespace PRIVARA.GridEditor
{
    //***********************************************************************************************
    //Grid Editor Determine how deck that is being saved and how it should be processed
    //***********************************************************************************************
    public class GridMonthlyData : GridEditSetCl
    {

        /// <summary>
        /// Holds the unpivoted rows built by makeDataTable and FillDataTable; its six columns
        /// follow the same order as the work table's columns.
        /// </summary>
        private DataTable insertTable;
        private WorkTableCl userTable;
        private int userId;
        private int scenId;
        
        public GridMonthlyData(Guid g) : base (g)
        {           

        }

 
    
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

        /// <summary>
        /// makeDataTable must run before FillDataTable, and the work table must exist before
        /// BulkInsertEdit and MergeGridData use it. Any failure, including the wrapped merge error,
        /// is reported through UpdateException.
        /// </summary>
        protected override void WriteTheData()
        {

            string s = GridGuid.ToString().Replace("-", "");
            try
            {
                makeDataTable();
                FillDataTable();
                CreateUserTable(s);
                BulkInsertEdit(s);
                MergeGridData();
            }

            catch (Exception ex)
            {
                UpdateException(ex.ExceptionInfo(true));
            }

            finally
            {
                // userTable is still null if a step before CreateUserTable fails on the first
                // save.
                if (userTable != null)
                    userTable.DropTable();
            }

        }

        //********************************************************************************************************
        //*** Merge the input data with existing production.  Add, adjust or delete production as needed        ***
        //********************************************************************************************************
        private void MergeGridData()
        {
            ado.clearParameters();
            // Passes the grid table's own name and the schema-qualified name of the work table.
            ado.AddInputParameter<string>(@"ListTableName", DataForEdit.TableName);
            ado.AddInputParameter<string>(@"tName", "glbEdit." + userTable.TableName);
            ado.AddInputParameter<int>(@"inUserId", userId);
            ado.AddInputParameter<Guid>(@"inAppId", TableIdCl.AppId);
            ado.AddInputParameter<bool>(@"inMonthly", true);
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "GridEdit.ProcessProduction";
            try
            {
                ado.openConnection();
                ado.ExecuteNonQuery();
            }

            catch (Exception ex)
            {
                // The error is wrapped and rethrown so that WriteTheData's catch reports it and
                // its finally block drops the work table.
                throw new Exception("Unable to update Monthly Production from Grid Editor.", ex);
            }

            finally
            {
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
            // The composite key on scenId, caseId, product and productionMonth means two grid rows
            // for the same case and month would produce duplicate keys in the work table.
            userTable = new WorkTableCl(ado, "glbEdit.MonthProduction" + s);
            userTable.AddColumn("scenId", "int", false);
            userTable.AddColumn("caseId", "int", false);
            userTable.AddColumn("product", "nchar", 60, false);
            userTable.AddColumn("ProductionMonth", "date", false);
            userTable.AddColumn("ProductionAmount", "float", false);
            
            DataColumn dc = userTable.workTable.Columns["ProductionAmount"];

            if (dc != null)
                dc.DefaultValue = 0.0;

            userTable.AddColumn("RecordStatus", "int", false);
            userTable.AddPkColumn("scenId", "");
            userTable.AddPkColumn("caseId", "");
            userTable.AddPkColumn("product", "");
            userTable.AddPkColumn("productionMonth", "");

            userTable.CreateTable();
         
        }

        private void BulkInsertEdit(string s)
        {
            ado.bulkInsert("glbEdit.MonthProduction" + s, insertTable, false);
        }


        private void FillDataTable()
        {

            DataRow dr, gridRow;
            // This local scenId hides the field and is taken from the current user rather than
            // from the scenId passed to SetData.
            int scenId;
            int stCol;

            int recordStatusPos = DataForEdit.Columns[@"RecordStatus"].Ordinal;
            // Product columns run from the column after Date up to, but not including,
            // RecordStatus.
            stCol = DataForEdit.Columns[@"Date"].Ordinal + 1;

            scenId = CurrentUserClass.Instance.ScenarioId;
            int recStatusVal;
            for (int i = 0; i < DataForEdit.Rows.Count; i++)
            {
                gridRow = DataForEdit.Rows[i];
                recStatusVal = (int)gridRow[recordStatusPos];
                // Each product cell becomes one insert row; a grid with 2 rows and 3 product
                // columns yields 6.
                for (int colpos = stCol; colpos < recordStatusPos; colpos++)
                {
                    dr = insertTable.NewRow();
                    dr[0] = scenId;
                    dr[1] = gridRow[0];
                    // The product name comes from the column header, trimmed and with spaces
                    // turned into underscores, so Sales Gas becomes Sales_Gas.
                    dr[2] = DataForEdit.Columns[colpos].ColumnName.Trim().Replace(' ', '_');
                    dr[3] = gridRow[3];

                    // An empty cell becomes amount 0 with RecordStatus Delete; a filled cell keeps
                    // its value and takes the grid row's status.
                    if (gridRow[colpos] == DBNull.Value)
                    {
                        dr[4] = 0;
                        dr[5] = (int)RecordStatus.Delete;
                    }
                    else
                    {
                        dr[4] = gridRow[colpos];
                        dr[5] = recStatusVal;
                    }

                    insertTable.Rows.Add(dr);
                }

            }


        }

        /// <summary>
        /// Column order and types must match the positional writes in FillDataTable: ScenId,
        /// CaseId, Product, ProductionMonth, ProductionAmount, RecordStatus.
        /// </summary>
        private void makeDataTable()
        {

            insertTable = new DataTable();

            DataColumn dataColumn = new DataColumn("ScenId", System.Type.GetType("System.Int32"));
            insertTable.Columns.Add(dataColumn);

            dataColumn = new DataColumn("CaseId", System.Type.GetType("System.Int32"));
            insertTable.Columns.Add(dataColumn);

            dataColumn = new DataColumn("Product", System.Type.GetType("System.String"));
            insertTable.Columns.Add(dataColumn);

            dataColumn = new DataColumn("ProductionMonth", System.Type.GetType("System.DateTime"));
            insertTable.Columns.Add(dataColumn);

            dataColumn = new DataColumn("ProductionAmount", System.Type.GetType("System.Double"));
            insertTable.Columns.Add(dataColumn);

            dataColumn = new DataColumn("RecordStatus", System.Type.GetType("System.Int32"));
            insertTable.Columns.Add(dataColumn);

        }
    }
}
