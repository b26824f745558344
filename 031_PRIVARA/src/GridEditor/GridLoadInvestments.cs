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
    public class GridLoadInvestments
    
    {
        // ***** Class variables declarations ***** //
        protected System.Data.DataTable editData;

        //DAL object
        public IPhdAdo ado;
        private string gridTableName;

        // constructor
        public GridLoadInvestments(string tNAme) 
        {
            gridTableName = tNAme;
            // Each loader builds its own DAL instance, so its parameters and connection are not
            // shared with other loaders.
            ado = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(true);
        }

        // Method for loading Investments specifically
        public System.Data.DataTable LoadInvestments(string adnlCols, string adnlJoins)
        {
            SqlDataAdapter adapter = new SqlDataAdapter();
            // Parameters added through ado land on this command because the adapter uses the same
            // command object.
            adapter.SelectCommand = (SqlCommand)ado.Command;
            adapter.SelectCommand.Connection = (SqlConnection)ado.getConnection();

            ado.clearParameters();
            ado.AddInputParameter("inScenId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter("inGridTable", this.gridTableName);
            // The current culture name lets the procedure localise its labels.
            ado.AddInputParameter("inCountryLabel", System.Globalization.CultureInfo.CurrentCulture.Name);
            ado.AddInputParameter("inColsStr", adnlCols);
            ado.AddInputParameter("inJoinsStr", adnlJoins);

            adapter.SelectCommand.CommandText = "gridEdit.ReadInvestments";
            adapter.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
            // The returned table is the same instance held in editData, so callers and later loads
            // share it until LoadTable replaces it.
            LoadTable(adapter);
            return this.editData;
        }

        /// <summary>
        /// Fill the grid data table using the specified adapter.
        /// </summary>
        /// <param name="adapter">Adapter with the stored procedure to read the data.</param>
        public void LoadTable(System.Data.SqlClient.SqlDataAdapter adapter)
        {
            // Clear out the data table in the case this is a refresh.
            this.editData = new System.Data.DataTable();
            // The table was just created, so this never removes data from an earlier load.
            this.editData.Rows.Clear();

            try
            {
                ado.openConnection();
                // Fill builds the columns from the result set, so the grid layout depends only on
                // the procedure and the extra column and join strings.
                adapter.Fill(this.editData);
            }
            catch (Exception exErr)
            {
                // Failures surface as one generic exception with the original as the inner
                // exception.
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
