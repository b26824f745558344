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
    /// Initialize generic variables for adding data to GEG for static variables.
    /// </summary>
    public class gridLoadStaticVars
    
    {
        // ***** Class variables declarations ***** //
        protected System.Data.DataTable editData;

        //DAL object
        public IPhdAdo ado;
        private string gridTableName;

        // constructor
        public gridLoadStaticVars(string tNAme) 
        {
            gridTableName = tNAme;
            // A dedicated DAL object per loader keeps its parameter list separate from other
            // loaders.
            ado = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(true);
        }

        // Method for loading Static variables Options specifically
        public System.Data.DataTable LoadStaticVariables(string adnlCols, string adnlJoins)
        {
            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = (SqlCommand)ado.Command;
            adapter.SelectCommand.Connection = (SqlConnection)ado.getConnection();

            adapter.SelectCommand.Parameters.Clear();
            ado.AddInputParameter("inScenId", CurrentUserClass.Instance.ScenarioId);
            // Unlike the other loaders, static variables are also filtered by the user's fiscal
            // models qualifier.
            ado.AddInputParameter("inQualifierId", CurrentUserClass.Instance.FiscalModelsQualifierId);
            ado.AddInputParameter("inGridTable", this.gridTableName);
            // The culture name is passed so labels come back in the user's language.
            ado.AddInputParameter("inCountryLabel", System.Globalization.CultureInfo.CurrentCulture.Name);
            ado.AddInputParameter("inColsStr", adnlCols);
            ado.AddInputParameter("inJoinsStr", adnlJoins);

            adapter.SelectCommand.CommandText = "GridEdit.ReadStaticVars";
            adapter.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
            // LoadTable replaces editData, so each call returns a fresh table with no earlier
            // rows.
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
            // The table was just created, so it is already empty.
            this.editData.Rows.Clear();

            try
            {
                ado.openConnection();
                // The columns come from the procedure's result, shaped by adnlCols and adnlJoins.
                adapter.Fill(this.editData);
            }
            catch (Exception exErr)
            {
                // Any load failure is rethrown with this message and the original cause as the
                // inner exception.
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
