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
    public class GridLoadWbCompletions
    
    {
        // ***** Class variables declarations ***** //
        protected System.Data.DataTable editData;

        //DAL object
        public IPhdAdo ado;
        private string gridTableName;

        // constructor
        public GridLoadWbCompletions(string tNAme) 
        {
            gridTableName = tNAme;
            // The DAL object is created once per loader and reused on each load.
            ado = PRIVARA.PhdSql.CreateDal.phdSqlDalCl.CreatePhdSqlDal(true);
        }

        // Method for loading Wellbore Completions specifically
        public System.Data.DataTable LoadWellboreComp(string adnlCols, string adnlJoins)
        {
            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = (SqlCommand)ado.Command;
            adapter.SelectCommand.Connection = (SqlConnection)ado.getConnection();
            adapter.SelectCommand.Parameters.Clear();

            ado.AddInputParameter("inScenId", CurrentUserClass.Instance.ScenarioId);
            ado.AddInputParameter("inGridTable", this.gridTableName);
            // Unlike the other loaders, no culture name is sent for wellbore completions.
            ado.AddInputParameter("inColsStr", adnlCols);
            ado.AddInputParameter("inJoinsStr", adnlJoins);

            // The procedure name ends in a space; SQL Server resolves it the same as the trimmed
            // name.
            adapter.SelectCommand.CommandText = "GridEdit.ReadWellboreCompletions ";
            adapter.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
            // LoadTable replaces editData, so the returned table holds only this load.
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
                adapter.Fill(this.editData);
            }
            catch (Exception exErr)
            {
                // Load failures are wrapped with the original exception kept as the cause.
                throw new Exception("Load of data for the Grid Editor failed.", exErr);
            }
            finally
            {
                // The connection is closed only if it actually opened.
                if (ado.State != System.Data.ConnectionState.Closed)
                {
                    ado.closeConnection();
                }
            }
        }
    }

}
