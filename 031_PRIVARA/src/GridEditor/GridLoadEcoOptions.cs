/*
 * Loads the economic-options grid for a temp grid table: gridEdit.ReadEcoOptions fills a new
 * DataTable, then two more stored procedures write volume multipliers and case cutoffs into that
 * table. Cells are found by the row whose Case ID matches and by a column name built from a label
 * the procedure returns plus the product code. Values with no matching column are skipped. The DAL
 * is created in the constructor and reused for every call.
 */
using System;
using System.Data;
using EcoIface;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CaseList;
using System.Data.SqlClient;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.GridEditor
{
    /// <summary>
    /// Initialize generic variables for adding data to GEG 
    /// </summary>
    public class GridLoadEcoOptions 
    
    {
        // ***** Class variables declarations ***** //
        protected System.Data.DataTable editData;

        //DAL object
        public IPhdAdo ado;
        /// <summary>
        /// Temp grid table name passed to all three procedures.
        /// </summary>
        private string gridTableName;

        // constructor
        public GridLoadEcoOptions(string tName) 
        {
            this.gridTableName = tName;
            ado = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(true);
        }

        // Method for loading Economic Options
        public System.Data.DataTable LoadEcoOptions(System.Data.DataTable dt, string adnlCols, string adnlJoins)
        {
            // The adapter is given ado's command object and connection, and the procedure's
            // parameters are then added through ado.
            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = (SqlCommand)ado.Command;
            adapter.SelectCommand.Connection = (SqlConnection)ado.getConnection();

            ado.clearParameters();
            ado.AddInputParameter("inScenId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter("inGridTable", this.gridTableName);
            ado.AddInputParameter("inCountryLabel", System.Globalization.CultureInfo.CurrentCulture.Name);
            ado.AddInputParameter("inColsStr", adnlCols);
            ado.AddInputParameter("inJoinsStr", adnlJoins);

            adapter.SelectCommand.CommandText = "gridEdit.ReadEcoOptions";
            adapter.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
            // LoadTable must run first, since both add methods look up rows and columns in the
            // editData it replaces.
            LoadTable(adapter);
            this.addVolumeMultipliers();
            this.addCaseCutoffs();
            return this.editData;
        }

        /// <summary>
        /// Reads glbEdit.readVolumeMultipliers: the first result set gives a column label, and the
        /// second gives rows of case id, multiplier and product code. With label "M" and code "P",
        /// the value goes to column "M P" of the row whose Case ID matches.
        /// </summary>
        private void addVolumeMultipliers()
        {
            int intCaseId;
            string strProductCode;
            double dblMultVal;
            System.Data.DataRow[] selectedDataRow;
            int gridColNdx;
            string volMultStr = string.Empty;

            // Open SQL reader and load it into the grid data
            ado.openConnection();
            ado.clearParameters();
            ado.AddInputParameter("inScenarioId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter("inTableName", this.gridTableName);

            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.readVolumeMultipliers";
            ado.ExecuteReader();

            if (ado.Read())
            {
                volMultStr = ado.GetString(0).Trim();
            }

            if (ado.NextResultSet())
            {
                while (ado.Read())
                {
                    intCaseId = ado.GetInt32(0);
                    dblMultVal = ado.GetDouble(1);
                    strProductCode = ado.GetString(2).Trim();

                    // Identify the case and field to place the identified value
                    selectedDataRow = editData.Select("[Case ID] = " + intCaseId.ToString());
                    // IndexOf returns -1 for a missing column, so multipliers for products without
                    // a grid column are dropped.
                    gridColNdx = editData.Columns.IndexOf(volMultStr + " " + strProductCode);
                    if (gridColNdx >= 0)
                    {
                        // Expects the grid to hold a row for every case returned; the first
                        // matching row is used.
                        selectedDataRow[0].SetField(gridColNdx, dblMultVal);
                    }

                }
            }

            ado.closeConnection();
        }

        /// <summary>
        /// Same pattern for glbEdit.readCaseCutoffs, whose first row gives a value label and a
        /// calendar-truncation suffix. Each data row writes the cutoff to "label code" and the
        /// calendar-days flag to that name plus the suffix.
        /// </summary>
        private void addCaseCutoffs()
        {
            int intCaseId;
            string strProductCode;
            double dblCutOffValue;
            bool blnCalendarDaysTrunc;
            System.Data.DataRow[] selectedDataRow;
            int valueNdx;
            int CalendarTruncationNdx;
            string valueStr = string.Empty;
            string CalendarTruncStr = string.Empty;


            // Open SQL reader and load it into the grid data
            ado.openConnection();
            ado.clearParameters();
            ado.AddInputParameter("inScenarioId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter("inTableName", this.gridTableName);

            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = "glbEdit.readCaseCutoffs";
            ado.ExecuteReader();

            if (ado.Read())
            {
                valueStr = ado.GetString(0).Trim();
                CalendarTruncStr = ado.GetString(1).Trim();
            }

            if (ado.NextResultSet())
            {
                while (ado.Read())
                {
                    intCaseId = ado.GetInt32(0);
                    dblCutOffValue = ado.GetDouble(1);
                    strProductCode = ado.GetString(2).Trim();
                    blnCalendarDaysTrunc = ado.GetBoolean(3);

                    // Identify the case and field to place the identified value
                    selectedDataRow = editData.Select("[Case ID] = " + intCaseId.ToString());
                    valueNdx = editData.Columns.IndexOf(valueStr + " " + strProductCode);
                    CalendarTruncationNdx = editData.Columns.IndexOf(valueStr + " " + strProductCode + " " + CalendarTruncStr);
                    // The flag is written together with the value, and only when the value column
                    // exists.
                    if (valueNdx >= 0)
                    {
                        selectedDataRow[0].SetField(valueNdx, dblCutOffValue);
                        selectedDataRow[0].SetField(CalendarTruncationNdx, blnCalendarDaysTrunc);
                    }

                }
            }


            ado.closeConnection();
        }




        /// <summary>
        /// Fill the grid data table using the specified adapter.
        /// </summary>
        /// <param name="adapter">Adapter with the stored procedure to read the data.</param>
        public void LoadTable(System.Data.SqlClient.SqlDataAdapter adapter)
        {
            // Clear out the data table in the case this is a refresh.
            this.editData = new System.Data.DataTable();
            this.editData.Rows.Clear();

            try
            {
                // Because the connection is opened first, Fill leaves it open, and the finally
                // block closes it after success or failure.
                ado.openConnection();
                adapter.Fill(this.editData);
            }
            catch (Exception exErr)
            {
                throw new Exception("Load of data for the Grid Editor failed.", exErr);
            }
            finally
            {
                if (ado.State != System.Data.ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }
        }
    }

}
