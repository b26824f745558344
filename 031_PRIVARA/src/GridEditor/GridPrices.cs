/*
 * Writes an edited grid of prices, expenses or shrinkage back to the database. SetData stores the
 * grid and ids, then WriteTheData creates a temporary SQL work table shaped like the grid's
 * columns, bulk-copies the rows into it and hands its name to an updater chosen by the qualifier
 * label, which processes it. The work table is dropped whether or not these steps succeed, and
 * errors go to UpdateException instead of being thrown. After writing, SetData raises
 * UpdateComplete for listeners.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel;
using PRIVARA.Common;
using static PRIVARA.Constants.Extensions;
using PRIVARA.PhdSql.Tables.Base;

using gridEditUpdate;


namespace PRIVARA.GridEditor
{
    public class GridPrices : GridEditSetCl
    {
        WorkTableCl userTable;
        int userId;

        /// <summary>
        /// Grid option passed to StringsToLinkDates after the work table is created and before the
        /// rows are bulk-copied.
        /// </summary>
        PRIVARA.GlobalEditor.GridOptions gridOptionId;

        private const int GridGuidPos = 0;
        private const int projectIdPos = 1;
        private const int scenIdPos = 2;
        private const int userIdPos = 3;
        private const int defaultCols = 4;
        private const int caseGuidPos = 6;

        int scenId;

        public GridPrices(Guid g, PRIVARA.GlobalEditor.GridOptions go) : base(g)
        {
            this.gridOptionId = go;
        }

        /// <summary>
        /// The fields must be set before WriteTheData runs, because the merge reads scenId and
        /// userId; qualLabel picks both the work table name and the updater.
        /// </summary>
        public void SetData(int projectId,int scenId, int userId, DataTable gridTable, string qualLabel)
        {

            DataForEdit = gridTable;
            this.userId = userId;
            this.scenId = scenId;

            base.SetData(projectId, scenId, userId, gridTable);

            WriteTheData(qualLabel);

            // The completion event is raised even when WriteTheData has recorded an exception.
            RunWorkerCompletedEventArgs updateComplete =
                new RunWorkerCompletedEventArgs(null, new Exception(""), false);

            UpdateComplete(this, updateComplete);
        }

        public void WriteTheData(string qualLabel)
        {
            CurrentUserClass CurrentUser = CurrentUserClass.Instance;
            //  place data in table...

            string tName = GridGuid.ToString().Replace("-", "");

            // The work table name ends with the grid guid's 32 hex digits, with the hyphens
            // removed, so each grid gets its own table. With qualLabel "Prices" the name is
            // "glbEdit.CasePrices" followed by those digits. The steps run in order: the table
            // must exist before the bulk copy, and it must hold the rows before the merge.
            try
            {
                CreateUserTable(tName, qualLabel);
                StringsToLinkDates(gridOptionId);
                BulkInsertEdit(tName, qualLabel);
                MergeGridData(tName, qualLabel);
            }
            catch (Exception ex)
            {
                UpdateException(ex.ExceptionInfo(true));
            }
            finally
            {
                // Dropping the table here keeps it from outliving the call, on success or failure.
                userTable.DropTable();
            }
        }


        private void MergeGridData(string tableName, string qualType)
        {

            gridDeckUpdate gdu = null;
            var defSet = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.GetDefaultConnStr();
            // Only the labels "Prices", "Expenses" and "Shrinkage" pick an updater. Each updater
            // receives the same table name, scenario, user, grid guid and default connection
            // settings.
            switch (qualType)
            {
                case "Prices":
                    gdu = new gridPricesUpdate("glbEdit." + userTable.TableName, scenId, userId, GridGuid,
                        defSet.SrvLabel, defSet.DataBaseLabel, defSet.UserName, defSet.PassW,defSet.IntegratedSecurity);
                    break;
                case "Expenses":
                    gdu = new gridExpensesUpdate("glbEdit." + userTable.TableName, scenId, userId, GridGuid,
                        defSet.SrvLabel, defSet.DataBaseLabel, defSet.UserName, defSet.PassW, defSet.IntegratedSecurity);
                    break;
                case "Shrinkage":
                    gdu = new gridShrinkageUpdate("glbEdit." + userTable.TableName, scenId, userId, GridGuid,
                        defSet.SrvLabel, defSet.DataBaseLabel, defSet.UserName, defSet.PassW, defSet.IntegratedSecurity);
                    break;
            }
            gdu.ProcessTable(qualType);

        }

        /// <summary>
        /// Asks the stored procedure gridEdit.renumberPsd to renumber the work table for the
        /// qualifier, opening and closing the connection around the call.
        /// </summary>
        private void reorderPsd_Sequence(string qualType)
        {
            ado.clearParameters();
            ado.AddInputParameter("qualType", qualType);
            ado.AddInputParameter("tableName", "glbEdit." + userTable.TableName);

            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "gridEdit.renumberPsd"; 

            ado.openConnection();
            ado.ExecuteNonQuery();
            ado.closeConnection();
        }

        private void CreateUserTable(string s, string qualLabel)
        {

            userTable = new WorkTableCl(ado, "glbEdit.Case" + qualLabel + s);

            DataColumnCollection dataCols = DataForEdit.Columns;

            // Maps each grid column to a nullable SQL column with the same bracketed name. Strings
            // become nchar(60), Int32 becomes int, Double becomes float and DateTime becomes date.
            // Boolean and any other type become bit.
            for (int i = 0; i < dataCols.Count; i++)
            {
                switch (dataCols[i].DataType.FullName)
                {
                    case "System.String":
                        userTable.AddNullableColumn("[" + dataCols[i].ColumnName + "]", "nchar", 60);
                        break;
                    case "System.Int32":
                        userTable.AddNullableColumn("[" + dataCols[i].ColumnName + "]", "int");
                        break;
                    case "System.Double":
                        userTable.AddNullableColumn("[" + dataCols[i].ColumnName + "]", "float");
                        break;
                    case "System.DateTime":
                        userTable.AddNullableColumn("[" + dataCols[i].ColumnName + "]", "date");
                        break;
                    case "System.Boolean":
                        userTable.AddNullableColumn("[" + dataCols[i].ColumnName + "]", "bit");
                        break;
                    default:
                        userTable.AddNullableColumn("[" + dataCols[i].ColumnName + "]", "bit");
                        break;
                }
            }
            // SysId is added after the grid columns and made the primary key.
            userTable.AddColumn("SysId", "int", true);
            userTable.AddPkColumn("SysId", "");

            userTable.CreateTable();

        }
        private void BulkInsertEdit(string s, string typeLabel)
        {

            int idCol;

            idCol = DataForEdit.Columns.IndexOf("Published");


            // An empty grid skips the bulk copy and leaves the work table empty for the merge.
            if (DataForEdit.Rows.Count > 0)
            {
                ado.bulkInsert("glbEdit.Case" + typeLabel + s, DataForEdit, false);

            }

        }

    }
}
