/*
 * Fills a caller-supplied DataTable with an expense, price or shrinkage deck read by a stored
 * procedure, then rewrites its date strings. Dates that parse as en-US are rewritten in en-US
 * short form. After each qualifying hard-linked step, the following steps of the same case get
 * dates computed by adding the previous step's month count. LoadDecks loads the rows first and
 * then calls AdjustHardDates, which works on them in the order returned.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Common;
using PRIVARA.Constants;

namespace PRIVARA.GridEditor
{
    public class GridLoadDecks
    {
        /// <summary>
        /// This is the table the caller passed in; it is filled in place, so the caller sees the
        /// loaded rows without any return value.
        /// </summary>
        protected DataTable editData;
        public IPhdAdo ado;
        private string gridTableName;

        public GridLoadDecks(DataTable dt, string tName)
        {
            editData = dt;
            gridTableName = tName;
            ado = phdSqlDalCl.CreatePhdSqlDal(true, "");
        }

        /// <summary>
        /// deckType must be exactly Expense, Price or Shrinkage, because the switch compares
        /// strings case-sensitively; colsStr and joinsStr are passed unchanged to the procedure.
        /// </summary>
        public void LoadDecks(string deckType, string colsStr, string joinsStr)
        {
            SqlDataAdapter adapter = new SqlDataAdapter();
            adapter.SelectCommand = (SqlCommand)ado.Command;
            adapter.SelectCommand.Parameters.Clear();
            adapter.SelectCommand.Parameters.AddWithValue("@inScenId", CurrentUserClass.Instance.ScenarioId);
            adapter.SelectCommand.Parameters.AddWithValue("@inTableName", gridTableName);
            adapter.SelectCommand.Parameters.AddWithValue("@inColsStr", colsStr);
            adapter.SelectCommand.Parameters.AddWithValue("@inJoinsStr", joinsStr);
            adapter.SelectCommand.Connection = (SqlConnection)ado.getConnection();
            switch (deckType)
            {
                case "Expense":
                    adapter.SelectCommand.CommandText = "glbEdit.ReadExpenses";
                    break;
                case "Price":
                    adapter.SelectCommand.CommandText = "glbEdit.ReadPrices";
                    break;
                case "Shrinkage":
                    adapter.SelectCommand.CommandText = "glbEdit.ReadShrinkage";
                    break;
            }
            adapter.SelectCommand.CommandType = CommandType.StoredProcedure;

            // Loading must finish before the date adjustment, which walks the loaded rows by
            // index.
            LoadTable(adapter);
            
            AdjustHardDates(deckType);
        }

        /*******************************************************************************************
            Adjust Dates calculated and not input
        ********************************************************************************************/
        private void AdjustHardDates(string deckType)
        {
            // Computed dates and parsed entered dates are both written in en-US short format.
            // A step count "ecl" in lowercase is still treated
            // as numeric here.
            DateTimeFormatInfo dateF = CultureInfo.CreateSpecificCulture("en-US").DateTimeFormat;
            
            DateTime tmpDate;
            int count = 0;
            int stepBack;

            // dateCol stays 0 when deckType matches none of the three names, so the first column
            // would then be read as the date.
            int linkTypeCol, monthsCol, recordStatusCol , dateCol = 0;
            

            linkTypeCol = editData.Columns.IndexOf(@"ld_LinkType");
            monthsCol = editData.Columns.IndexOf(@"# of Months");
            recordStatusCol = editData.Columns.IndexOf(@"FillerRow");

            switch (deckType)
            {
                case "Price":
                    dateCol = editData.Columns.IndexOf(@"Pri. Date");
                    break;
                case "Expense":
                    dateCol = editData.Columns.IndexOf(@"Exp. Date");
                    break;
                case "Shrinkage":
                    dateCol = editData.Columns.IndexOf(@"Shr. Date");
                    break;

            }

            int sequenceCol = editData.Columns.IndexOf(@"Sequence");
            // count advances inside the body, and the inner loop below may consume several rows of
            // one case before control returns here.
            while (count <= editData.Rows.Count - 1)
            {
                // A date that does not parse as en-US is left as entered and its row is skipped;
                // one that parses is rewritten, for example 2020-01-15 becomes 1/15/2020.
                if (!DateTime.TryParse(editData.Rows[count].Field<string>(dateCol), new CultureInfo("en-us"), DateTimeStyles.None, out tmpDate))
                {
                    count++;
                    continue;   //Will refresh loop
                }
                else
                    editData.Rows[count].SetField<string>(dateCol, tmpDate.ToString("d", dateF));

                // The FillerRow value is compared with RecordStatus.Clean; rows with any other
                // value get no recalculation.
                if (editData.Rows[count].Field<int>(recordStatusCol) != (int)RecordStatus.Clean)
                {
                    count++;
                    continue;
                }

                //***********************************************************************
                //*** Only auto calc if the deck record start is not link defined
                //***********************************************************************
                if (editData.Rows[count].Field<int>(linkTypeCol) != (int)Link_DatesEnum.Link_Hard)
                {
                    count++;
                    continue;
                }
                //***********************************************************************
                //*** Detect if an end-of-case , ECL step is a link defined step
                //***********************************************************************
                if (editData.Rows[count].Field<string>(monthsCol).ToLower() == @"ecl")
                {
                    count++;
                    continue;
                }
                //***********************************************************************
                //*** Adjust remaining start dates for case, based on previous step end
                //***********************************************************************
                stepBack = Convert.ToInt32(editData.Rows[count].Field<string>(monthsCol));
                count++;
                //When start step is one row, next row will be past end of grid or limit of that case data
                if (count > editData.Rows.Count - 1)
                    continue;

                // Continues over the following rows while Sequence is above 1, which keeps the
                // walk inside the current case. A row with Sequence 1 or less ends the walk
                // without advancing count, so the outer loop handles it next. Example: a start of
                // 1/15/2020 with 3 months, followed by steps of 6 and 2 months, gives 4/15/2020
                // and then 10/15/2020.
                while (editData.Rows[count].Field<int>(sequenceCol) > 1)
                {
                    // A step marked ECL in upper case keeps its date and leaves stepBack
                    // unchanged, so the next numeric step is offset from the last computed date by
                    // the earlier count.
                    if (editData.Rows[count].Field<string>(monthsCol) != "ECL")
                    {
                        tmpDate = tmpDate.AddMonths(stepBack);
                        editData.Rows[count].SetField<string>(dateCol, tmpDate.ToString("d", dateF));

                        //Skip hard link dates
                        if (editData.Rows[count].Field<string>(monthsCol).ToLower() != @"ecl")
                            stepBack = Convert.ToInt32(editData.Rows[count].Field<string>(monthsCol));
                    }

                    count++;
                    if (count > editData.Rows.Count - 1)
                        break;
                }
            }
        }



        public void LoadTable(SqlDataAdapter adapter)
        {
            // Only the rows are cleared; columns from an earlier fill are kept.
            editData.Rows.Clear();
            
            try
            {
                ado.openConnection();
                adapter.Fill(editData);

            }

            catch (Exception ex)
            {
                // Any failure while opening or filling is rethrown with a grid-load message,
                // keeping the original as the inner exception.
                throw new Exception(@"Load of data for the Grid Editor failed.", ex);
            }

            finally
            {
                if (ado.State != ConnectionState.Closed)
                    ado.closeConnection();

            }
        }

    }

}
