/*
 * Loads the ownership grid for the current scenario into a caller-supplied DataTable using the
 * gridEdit.ReadOwnership stored procedure, then overlays adjusted interests. The ownership ids of
 * the loaded rows are sent to GridEdit.ReadAdjustedOwnership. Each returned WI, RI, NRI and Roy
 * value overwrites the matching product column of its case and ownership row. A primary key on
 * Case ID, Ownership Id and Sequence exists only while the table is being adjusted. Helpers for
 * inserting adjustment rows, reading product labels and adding per-product columns share the same
 * table and data-access object.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;

namespace PRIVARA.GridEditor
{
    public class GridLoadOwnership
    {
        private const int adjCaseIdPos = 0;
        private const int adjProdLabel = 1;
        private const int adjOwnershipIdPos = 2;
        private const int adjOwnerAdjIdPos = 3;
        /// <summary>
        /// AddForAdjustments reads this ordinal as a short and treats rows below a found row with a
        /// negative value here as part of that row's block.
        /// </summary>
        private const int adjSequencePos = 5;
        private const int adjWIPos = 9;
        private const int adjRIPos = 10;
        private const int adjNRIPos = 11;
        private const int adjORRIPos = 12;

        
        
        protected DataTable editData;
        protected IPhdAdo ado;
        protected string gridTableName;

        /// <summary>
        /// Exposes the same table that LoadOwnership fills and returns.
        /// </summary>
        public DataTable DataForEdit { get { return editData; } }

        
       
        public GridLoadOwnership(string tName)
        {
            
            gridTableName = tName;

            ado =  phdSqlDalCl.CreatePhdSqlDal(true, "");
        }

       
        /// <summary>
        /// numOfAddlCols counts the commas: "a,b" gives 1 and ",a,b" gives 2. It shifts the ordinal
        /// at which LoadOwnershipAdj reads the ownership id to 4 plus that count.
        /// </summary>
        public DataTable LoadOwnership(DataTable dt, string addnlCols, string addnlJoins)
        {
            
            
            SqlDataAdapter adapter = new SqlDataAdapter();
            editData = dt;
            
            int numOfAddlCols = string.IsNullOrEmpty(addnlCols) ? 0 : addnlCols.Split(',').Length - 1;
            SetupTableAdapter(adapter,addnlCols, addnlJoins);
            
            LoadTable(adapter);

            // The key is set before the adjustment pass and is needed by any lookup through
            // Rows.Find; setting it throws if two loaded rows share the same Case ID, Ownership Id
            // and Sequence.
            AddOwnershipPK();
            LoadOwnershipAdj(numOfAddlCols);
            // Clearing the key also drops its uniqueness constraint, so the caller receives the
            // table without one.
            DataForEdit.PrimaryKey = null;
                  
            return editData;
        }

        private void SetupTableAdapter(SqlDataAdapter adapter, string addnlCols, string addnlJoins)
        {

            // The adapter reuses the command and connection of the data-access object, so old
            // parameters are cleared before this call's values are added.
            adapter.SelectCommand = (SqlCommand)ado.Command;
            adapter.SelectCommand.Connection = (SqlConnection)ado.getConnection();
            adapter.SelectCommand.Parameters.Clear();
            adapter.SelectCommand.Parameters.AddWithValue("@inScenId", CurrentUserClass.Instance.ScenarioId);
            adapter.SelectCommand.Parameters.AddWithValue("@inTableName", gridTableName);
            ado.AddInputParameter<string>(@"inCountryLabel", CultureInfo.CurrentCulture.Name);
            adapter.SelectCommand.Parameters.AddWithValue("@inAddnlCols", addnlCols);
            adapter.SelectCommand.Parameters.AddWithValue("@inAddnlJoins", addnlJoins);
 
            adapter.SelectCommand.CommandText = "gridEdit.ReadOwnership";
            adapter.SelectCommand.CommandType = CommandType.StoredProcedure;
        }

        protected void LoadTable(SqlDataAdapter adapter)
        {
            // Only the rows are cleared; columns already on the caller's table are kept for the
            // fill.
            editData.Rows.Clear();

            try
            {
                ado.openConnection();
                adapter.Fill(editData);

            }

            catch (Exception ex)
            {
                throw new Exception(@"Load of data for the Grid Editor failed.", ex);
            }

            finally
            {
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();

            }
        }

        //*****************************************************************************************
        private void LoadOwnershipAdj(int adnlColCnt = 0)
        {
            
            // Builds a comma-separated id list from every loaded row, such as "12, 15, 20"; with
            // no rows, the procedure gets an empty string.
            StringBuilder ownerIdsStr = new StringBuilder();

            for (int rowPos = 0; rowPos < DataForEdit.Rows.Count; rowPos++)
            {
                if (ownerIdsStr.Length > 0)
                    ownerIdsStr.Append(", ");
                // The ownership id sits at ordinal 4 when no extra columns were requested, and
                // moves right by one for each extra column counted in LoadOwnership.
                ownerIdsStr.Append(DataForEdit.Rows[rowPos].Field<int>(4 + adnlColCnt).ToString());
                
            }

            //Load the Adjusted Interests

            ado.openConnection();
            ado.clearParameters();
            ado.AddInputParameter<string>(@"inOwnerIds", ownerIdsStr.ToString());
            ado.CmdType = CommandType.StoredProcedure;
            ado.CmdText = @"GridEdit.ReadAdjustedOwnership";
            ado.ExecuteReader();          

            //******************************************
            //*** Fill with Adjustments, starting with 
            //*** Working Interest
            //******************************************
            while (ado.Read())
            {
                // Each result row gives a case, an ownership row and an adjustment label, followed
                // by the four adjusted interests.
                int caseId = ado.GetInt32(0);
                int ownId = ado.GetInt32(1);
                string adjLabel = ado.GetString(2).Trim();
                double adjWi = ado.GetDouble(3);
                double adjRi = ado.GetDouble(4);
                double adjNri = ado.GetDouble(5);
                double adjRoy = ado.GetDouble(6);


                //*** find row 
                DataRow[] dr = DataForEdit.Select("[Case ID] = " + caseId.ToString() + " and [Ownership Id] = " + ownId.ToString());
                // Columns are found by label plus suffix; a label of Gas gives Gas WI, Gas RI, Gas
                // NRI and Gas Roy, the names AddProductColumns creates. A missing column gives -1
                // and a missing row leaves dr empty, and either makes the write throw. When
                // several sequences match, only the first row returned is updated.
                int colPos = DataForEdit.Columns.IndexOf(adjLabel + " WI");
                
                dr[0].SetField<double>(colPos, adjWi);  //overwrite the WI value with adjusted value
                
                colPos = DataForEdit.Columns.IndexOf(adjLabel + " RI");
                dr[0].SetField<double>(colPos, adjRi); 
               
                colPos = DataForEdit.Columns.IndexOf(adjLabel + " NRI");
                dr[0].SetField<double>(colPos, adjNri); 

                colPos = DataForEdit.Columns.IndexOf(adjLabel + " Roy");
                dr[0].SetField<double>(colPos, adjRoy);
                
               
            }

            ado.closeConnection();
        }
        //****************************************************************************************/
        private void AddOwnershipRow(DataRow dr, int caseId, int ownershipId, int seq)
        {

            // Find returns null when no row has the key, and IndexOf then returns -1, so the new
            // row is added only when its owning row exists.
            int rowPos = findOwnershipRow(caseId, ownershipId, seq);

            if (rowPos >= 0)
            {
                AddForAdjustments(dr, rowPos);
            }

        }

        private void AddForAdjustments(DataRow dr, int rowIndex)
        {
            int begInsert = rowIndex;
            int dataCnt = DataForEdit.Rows.Count;
            if (begInsert == dataCnt)
            {
                DataForEdit.Rows.Add(dr);
                return;
            }

            // Scans past the rows directly below that have a negative Sequence, and inserts before
            // the first row with a Sequence of 0 or more, or appends when none remains. Example:
            // for a row found at 3 with rows 4 and 5 negative and row 6 at 2, the new row goes in
            // at index 6.
            for (++rowIndex; rowIndex < dataCnt; rowIndex++)
                if (DataForEdit.Rows[rowIndex].Field<short>(adjSequencePos) >= 0)
                    break;

            if (rowIndex == dataCnt)
            {
                DataForEdit.Rows.Add(dr);
                return;
            }

            DataForEdit.Rows.InsertAt(dr, rowIndex);

        }

        private int findOwnershipRow(int caseId, int ownershipId, int seq)
        {
            // Values must follow the key order Case ID, Ownership Id, Sequence, and Find needs the
            // key set by AddOwnershipPK.
            object[] values = { caseId, ownershipId, seq };

            DataRow row = DataForEdit.Rows.Find(values);

            return DataForEdit.Rows.IndexOf(row);

        }

        private void AddOwnershipPK()
        {
            DataColumn[] cols = new DataColumn[3];

            cols[0] = DataForEdit.Columns[@"Case ID"];
            cols[1] = DataForEdit.Columns[@"Ownership Id"];
            cols[2] = DataForEdit.Columns[@"Sequence"];

            DataForEdit.PrimaryKey = cols;
        }

   
        private List<string> findAdjustedProducts()
        {
            List<string> prodLabels = new List<string>();
            ado.clearParameters();
            ado.CmdType = CommandType.Text;

            // Returns the label of each product joined from Cases.AdjOwnership, ordered by product
            // id.
            ado.CmdText = @"select cp.CorpProductId, cp.Label
          from Cases.AdjOwnership cao 
          inner join Corp.product cp on 
            cp.CorpProductId = cao.CorpProductId
          order by cp.CorpProductId";

            try
            {
                // The connection is opened only if it is not already open, and the finally block
                // closes it in either case.
                if (ado.State != ConnectionState.Open)
                    ado.openConnection();

                ado.ExecuteReader();

                while (ado.Read())
                    prodLabels.Add(ado.GetString(1).Trim());
             

            }

            catch (Exception ex)
            {
                throw new Exception(@"Unable to load the adjusted products.", ex);
            }

            finally
            {
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();

            }

        

            return prodLabels;
            

        }

        /// <summary>
        /// Adds four Double columns per product label, each defaulting to 0.0 and named with the
        /// WI, RI, NRI and Roy suffixes that LoadOwnershipAdj looks up; adding a name that already
        /// exists throws.
        /// </summary>
        private void AddProductColumns(List<string> products)
        {
            DataColumn dc;

            for(int pos = 0; pos < products.Count; pos ++)
            {
                dc = new DataColumn(products[pos] + @" WI", Type.GetType("System.Double"));
                dc.DefaultValue = 0.0;
                DataForEdit.Columns.Add(dc);
                dc = new DataColumn(products[pos] + @" RI", Type.GetType("System.Double"));
                dc.DefaultValue = 0.0;
                DataForEdit.Columns.Add(dc);
                dc = new DataColumn(products[pos] + @" NRI", Type.GetType("System.Double"));
                dc.DefaultValue = 0.0;
                DataForEdit.Columns.Add(dc);
                dc = new DataColumn(products[pos] + @" Roy", Type.GetType("System.Double"));
                dc.DefaultValue = 0.0;
                DataForEdit.Columns.Add(dc);
            }
        }

    }
}
