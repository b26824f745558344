/*
 * Builds a pivot (crosstab) SQL statement from a grid. In each grid row the user picks a field, a
 * crosstab role, an aggregate, a sort direction and up to two criteria. The constructor fills the
 * grid's drop-down lists from the designer tables at DSManager[currIndex] and binds the grid to
 * the DataTable DT. Each dg_ event handler calls update_dg, which keeps derived cells in DT
 * consistent. GenerateSQL reads DT and the source query _SQL and writes a distinct-values helper
 * query plus the pivot query into crosstabTexBox. btnRun_Click checks the roles before generating
 * and copying the text to the main query box, and saving regenerates the text before writing it to
 * a file.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using VisualQueryBuilder.Enums;
using VisualQueryBuilder.Managers;
using SyntaxHighlightBox;
using VisualQueryBuilder.Windows;
using Microsoft.Win32;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace VisualQueryBuilder
{
    public partial class CrosstabWindow : Window
    {
        /// <summary>
        /// Index into DSManager that the constructor and update_dg use to find the designer tables
        /// whose columns feed the field list.
        /// </summary>
        int currIndex;
        /// <summary>
        /// Set to true only when the user confirms the cancel prompt, so code reading it after the
        /// window closes can tell a cancel from a run.
        /// </summary>
        public bool isCancelled;
        /// <summary>
        /// Source query; everything from its first " FROM " onward becomes the FROM clause of the
        /// pivot's inner subquery.
        /// </summary>
        string _SQL;
        /// <summary>
        /// Holds the pivot statement built by GenerateSQL; btnRun_Click closes the window only once
        /// this is non-empty.
        /// </summary>
        string SQLbuilder = string.Empty;
        /// <summary>
        /// Holds the SELECT DISTINCT helper query that lists each column-header value as a
        /// "[value]," string; it is written above the pivot query.
        /// </summary>
        string SQLpivot = string.Empty;
        /// <summary>
        /// One row per grid line. Every column is a string, including Total and Sort, so all checks
        /// in this class compare text.
        /// </summary>
        DataTable DT = new DataTable();
        /// <summary>
        /// Shared by btnRun_Click and GenerateSQL: GenerateSQL clears it on a bad Value or Column
        /// Header assignment, and that keeps btnRun_Click from closing the window.
        /// </summary>
        bool bSuccess = true;

        public CrosstabWindow(string SQL)
        {
            InitializeComponent();
            // Placeholder text. btnRun_Click generates only when this box holds something besides
            // newlines, so the placeholder also lets the first run go ahead.
            crosstabTexBox.Text = "Enter crosstab query here...";

            _SQL = SQL;

            // These column names are the keys that update_dg and GenerateSQL use for every read
            // and write. One check reads "OR", which DataTable resolves to "Or" because its column
            // lookup falls back to case-insensitive matching.
            DT.Columns.Add("FieldListID", typeof(string));
            DT.Columns.Add("TableName", typeof(string));
            DT.Columns.Add("Crosstab", typeof(string));            
            DT.Columns.Add("Total", typeof(string));
            DT.Columns.Add("Sort", typeof(string));
            DT.Columns.Add("Criteria", typeof(string));
            DT.Columns.Add("Or", typeof(string));

            DataContext = new ViewModelModeler();
           
            // The leading empty entry lets a row have no field. Rows with an empty FieldListID are
            // skipped by the role counts and by GenerateSQL.
            List<string> FieldListingItems = new List<string>()
            {
                string.Empty,
            };

            foreach (var table in GlobalAccess.MainUserInterface.DSManager[currIndex].Tables)
            {
                foreach (var column in table.Columns)
                {
                    // Star columns are left out because they name no single field that could be a
                    // header or value.
                    if (!(column.Name.Contains("*")))
                    {

                        // Entries take the form "table"."column", using the alias when there is
                        // one, with embedded quotes stripped. For example, alias o and column Qty
                        // give "o"."Qty". Later code splits on '.' and uses element [1] as the
                        // bare column.
                        if (string.IsNullOrEmpty(table.TableAlias))
                            FieldListingItems.Add("\""+ table.Name.Replace("\"", "") + "\".\"" + column.Name.Replace("\"", "")+"\"");
                        else
                            FieldListingItems.Add("\"" + table.TableAlias.Replace("\"", "") + "\".\"" + column.Name.Replace("\"", "") + "\"");
                    }
                }
            }

            (DataContext as ViewModelModeler).ConvertToFieldListing(FieldListingItems);

            // "(Not Sorted)" contains neither "ASC" nor "DESC", so GenerateSQL adds no ORDER BY
            // term for it.
            List<string> SortingItems = new List<string>() 
            {
                "(Not Sorted)",
                "ASC",
                "DESC"
            };

            (DataContext as ViewModelModeler).ConvertToSortListing(SortingItems);

            // GenerateSQL upper-cases the chosen total to form the aggregate call. Sum on
            // "o"."Qty" becomes SUM("QTY").
            List<string> TotalItems = new List<string>() 
            {
                "Sum",
                "Avg",
                "Min",
                "Max",
                "Count",
                "First",
                "Last"
            };

            (DataContext as ViewModelModeler).ConvertToTotalListing(TotalItems);

            // These role strings are matched with Contains in btnRun_Click and GenerateSQL, so
            // their wording must stay as written.
            List<string> CrosstabItems = new List<string>()
            {
                "Row Header",
                "Column Header",
                "Value"
            };

            (DataContext as ViewModelModeler).ConvertToCrosstabListing(CrosstabItems);
            
            crosstabTexBox.CurrentHighlighter = HighlighterManager.Instance.Highlighters["VHDL"];

            // Binding to DefaultView makes grid edits write straight into DT, which is what
            // update_dg and GenerateSQL read.
            dg.ItemsSource = DT.DefaultView;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Only a confirmed prompt closes the window and marks it cancelled.
            if (MessagesManager.Create(MessageType.Ask, "Are you sure you want to close this window ?"))
            {
                isCancelled = true;
                Close();
            }
            else
            {
                // Once the user declines, the button no longer acts as the Escape-key button, so a
                // later Escape does not bring the prompt back.
                btnCancel.IsCancel = false;
            }
        }

        /// <summary>
        /// Writes crosstabTexBox exactly as it stands; btnSave_Click regenerates the text first so
        /// the file matches the grid.
        /// </summary>
        public void SaveScript()
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.FileName = "script1";
            sfd.Filter = "Sql files (*.sql)|*.sql|All files (*.*)|*.*|Text documents (*.txt)|*.txt";
            sfd.DefaultExt = "*.sql";

            // ShowDialog returns a nullable bool whose Value is false when the dialog is
            // dismissed, and in that case nothing is written.
            if (sfd.ShowDialog(this).Value)
            {
                StreamWriter streamWriter = null;

                try
                {
                    // The false argument overwrites any existing file instead of appending to it.
                    streamWriter = new StreamWriter(sfd.FileName, false);
                    streamWriter.Write(crosstabTexBox.Text);
                    streamWriter.Close();
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    // The writer is closed here when opening succeeded but writing failed. Only IO
                    // and access errors are caught and shown as a warning.
                    if (streamWriter != null)
                        streamWriter.Close();
                    MessagesManager.Create(MessageType.Warning, ex.Message.ToString());
                }
            }
        }

        private void btnRun_Click(object sender, RoutedEventArgs e)
        {
            string sMsg = string.Empty;
            // Reset on every run so that a failure from an earlier click does not carry over.
            bSuccess = true;
            int CountValue = 0;
            int CountRowHeader = 0;
            int CountColumnHeader = 0;
            
            // Counts roles only on rows that have a field. A Value row also needs a Total to be
            // counted.
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                if (DT.Rows[i]["Crosstab"].ToString().Contains("Column Header") && !(string.IsNullOrEmpty(DT.Rows[i]["FieldListID"].ToString())))
                    CountColumnHeader++;

                if (DT.Rows[i]["Crosstab"].ToString().Contains("Row Header") && !(string.IsNullOrEmpty(DT.Rows[i]["FieldListID"].ToString())))
                    CountRowHeader++;

                if (DT.Rows[i]["Crosstab"].ToString().Contains("Value") && !(string.IsNullOrEmpty(DT.Rows[i]["FieldListID"].ToString())) && !(string.IsNullOrEmpty(DT.Rows[i]["Total"].ToString())))
                    CountValue++;

            }

            // A valid crosstab has exactly one Value, exactly one Column Header and at least one
            // Row Header. For example, two row headers, one column header and one value pass all
            // three checks.
            if (DT.Rows.Count>0)
            {
                if (CountValue != 1)
                {
                    sMsg = "- Please have one 'Value' (incl. aggregate)\n";
                    bSuccess = false;
                }

                if (CountColumnHeader != 1)
                {
                    sMsg += "- Please have one 'Column Header'\n";
                    bSuccess = false;
                }

                if (CountRowHeader < 1) 
                {
                    sMsg += "- Please add any amount of 'Row Headers'\n";
                    bSuccess = false;
                }

                // Generation needs all three checks to pass and a text box that holds more than
                // newlines. The result is copied into the main window's query box.
                if (!string.IsNullOrEmpty(crosstabTexBox.Text.Replace("\n", "")) && bSuccess)
                {
                    GenerateSQL();
                    GlobalAccess.MainUserInterface.queryText.Text = crosstabTexBox.Text;
                }

                // GenerateSQL may have cleared bSuccess, so this second test stops the window from
                // closing on an assignment error it reported.
                if (bSuccess && !string.IsNullOrEmpty(SQLbuilder))
                    this.Close();
            }
            else
            {
                MessagesManager.Create(MessageType.Warning, "The crosstab list is empty");
            }

            // Problems are collected into one message. bSuccess is then set back to true for the
            // next run.
            if (!string.IsNullOrEmpty(sMsg))
            {
                MessagesManager.Create(MessageType.Warning, "Your crosstab query is not complete: \n\n" + sMsg);
                bSuccess = true;
            }
            
        }

        /// <summary>
        /// Fills each row's TableName from its field and restores placeholders in Criteria and Or,
        /// so GenerateSQL can tell blank criteria from real ones.
        /// </summary>
        private void update_dg()
        {
            int i = 0;
            while (i < DT.Rows.Count)
            {
                string sFrom = string.Empty;

                try
                {
                    // Takes the text before the first '.' and looks for a table with that alias,
                    // then one with that name. When no table matches, .Name on the null result
                    // throws, and the catch uses the raw prefix instead. With "\"o\".\"Qty\"" the
                    // prefix is "\"o\"", quotes included.
                    sFrom = GlobalAccess.MainUserInterface.DSManager[currIndex].Tables.FirstOrDefault(t => t.TableAlias == DT.Rows[i]["FieldListID"].ToString().Split('.')[0]).Name;

                    if (string.IsNullOrEmpty(sFrom))
                        sFrom = GlobalAccess.MainUserInterface.DSManager[currIndex].Tables.FirstOrDefault(t => t.Name == DT.Rows[i]["FieldListID"].ToString().Split('.')[0]).Name;
                }
                catch (Exception ex)
                {
                    sFrom = DT.Rows[i]["FieldListID"].ToString().Split('.')[0];
                }

                DT.Rows[i]["TableName"] = sFrom;

                // Blank or "-" criteria get the placeholder, and Or goes back to "-", which
                // GenerateSQL reads as "no second condition".
                if (DT.Rows[i]["Criteria"].ToString() == "-" || string.IsNullOrEmpty(DT.Rows[i]["Criteria"].ToString()))
                {
                    DT.Rows[i]["Criteria"] = "Enter criteria here...";
                    DT.Rows[i]["Or"] = "-";
                }

                // A cell that holds only character code 8 (backspace) is treated as cleared. The
                // same rule resets Criteria and Or below.
                if (DT.Rows[i]["Crosstab"].ToString().Length == 1 && !string.IsNullOrEmpty(DT.Rows[i]["TableName"].ToString()) && Convert.ToChar(DT.Rows[i]["Crosstab"].ToString()) == 8)
                    DT.Rows[i]["Crosstab"] = string.Empty;

                // Criteria
                if (DT.Rows[i]["Criteria"].ToString().Length == 1 && !string.IsNullOrEmpty(DT.Rows[i]["TableName"].ToString()) && Convert.ToChar(DT.Rows[i]["Criteria"].ToString()) == 8)
                    DT.Rows[i]["Criteria"] = "Enter criteria here...";

                if (DT.Rows[i]["Or"].ToString().Length == 1 && Convert.ToChar(DT.Rows[i]["Or"].ToString()) == 8)
                    DT.Rows[i]["Or"] = "-";

                if (string.IsNullOrEmpty(DT.Rows[i]["Or"].ToString()))
                    DT.Rows[i]["Or"] = "-";

                i++;
            }
        }

        /// <summary>
        /// This handler and every dg_ handler below only call update_dg, so the derived cells are
        /// refreshed on nearly any interaction with the grid.
        /// </summary>
        private void dg_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            update_dg();
        }

        private void dg_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            update_dg();
        }

        private void dg_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            update_dg();
        }

        private void dg_CurrentCellChanged(object sender, EventArgs e)
        {
            update_dg();
        }

        private void dg_DragEnter(object sender, DragEventArgs e)
        {
            update_dg();
        }

        private void dg_GotFocus(object sender, RoutedEventArgs e)
        {
            update_dg();
        }

        private void dg_KeyDown(object sender, KeyEventArgs e)
        {
            update_dg();
        }

        private void dg_LostFocus(object sender, RoutedEventArgs e)
        {
            update_dg();
        }

        private void dg_MouseEnter(object sender, MouseEventArgs e)
        {
            update_dg();
        }

        private void dg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            update_dg();
        }

        private void dg_MouseLeave(object sender, MouseEventArgs e)
        {
            update_dg();
        }

        private void GenerateSQL()
        {
            // Refreshes TableName and the placeholders first, because the WHERE loop skips rows
            // with an empty TableName and ignores placeholder criteria.
            update_dg();
            
            // With no rows SQLbuilder is not reset, so it keeps whatever an earlier call built.
            if (DT.Rows.Count > 0)
                SQLbuilder = "SELECT * \nFROM (SELECT ";
            /* **************************************************
             *  Row Header
             ************************************************** */
            string strRH = string.Empty;
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                // Row headers are upper-cased and end in a comma, so "o"."Region" becomes
                // "O"."REGION", in the inner select list.
                if (DT.Rows[i]["Crosstab"].ToString().Contains("Row Header") && !(string.IsNullOrEmpty(DT.Rows[i]["FieldListID"].ToString())))
                    strRH = strRH + DT.Rows[i]["FieldListID"].ToString().ToUpper() + ",";
            }

            SQLbuilder = SQLbuilder + strRH;

            /* **************************************************
             *  Value
             ************************************************** */
            string strVal = string.Empty;
            string strAlias = string.Empty;
            string strAggr = string.Empty;

            for (int i = 0; i < DT.Rows.Count; i++)
            {
                // The first Value row that has a field and a non-Group-By total sets strVal and
                // strAggr. A later Value row, or a Value row with no field, triggers the warning
                // instead.
                if (DT.Rows[i]["Crosstab"].ToString().Contains("Value"))
                {
                    if (string.IsNullOrEmpty(strVal) && !string.IsNullOrEmpty(DT.Rows[i]["FieldListID"].ToString()))
                    {
                        if (!DT.Rows[i]["Total"].ToString().Contains("Group By") && !string.IsNullOrEmpty(DT.Rows[i]["Total"].ToString()))
                        {
                            strVal = DT.Rows[i]["FieldListID"].ToString().ToUpper() + ",";
                            // The aggregate uses only the column part after the first '.'. Sum
                            // with "o"."Qty" gives SUM("QTY"), and a field with no '.' would make
                            // index [1] throw.
                            strAggr = DT.Rows[i]["Total"].ToString().ToUpper() + "(" + DT.Rows[i]["FieldListID"].ToString().ToUpper().Split('.')[1] + ")";
                        }
                        else
                        {
                            MessagesManager.Create(MessageType.Warning, "Please assign an aggregate (sum, avg, etc) for your 'Value'");
                            bSuccess = false;
                        }
                    }
                    else
                    {
                        MessagesManager.Create(MessageType.Warning, "Please assign one 'Value', one 'Column Header', and as many 'Row Headers' as needed");
                        bSuccess = false;
                    }
                }
            }

            // strVal ends in a comma, so the column header appended next completes the inner
            // select list.
            SQLbuilder = SQLbuilder + strVal;

            /* **************************************************
             *  Pivot Header
             ************************************************** */
            string strPivot = string.Empty;
            
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                if (DT.Rows[i]["Crosstab"].ToString().Contains("Column Header"))
                {
                    if (string.IsNullOrEmpty(strPivot) && !string.IsNullOrEmpty(DT.Rows[i]["FieldListID"].ToString()))
                    {
                        // The first Column Header row wins. The helper query becomes SELECT
                        // DISTINCT ('[' + CAST("REGION" AS VARCHAR) + '],') AS P FROM followed by
                        // that row's TableName from update_dg.
                        strPivot = DT.Rows[i]["FieldListID"].ToString().ToUpper();
                        SQLpivot = "SELECT DISTINCT ('[' + CAST("+ strPivot.Split('.')[1] + " AS VARCHAR) + '],') AS P FROM "+ DT.Rows[i]["TableName"] + ";";
                    }
                    else
                    {
                        MessagesManager.Create(MessageType.Warning, "Please assign one 'Value', one 'Column Header', and as many 'Row Headers' as needed");
                        bSuccess = false;
                    }
                }
            }

            // Everything from the first " FROM " of the source query onward becomes the inner FROM
            // clause, with newlines turned into spaces. With "SELECT a\nFROM \"T\"\nWHERE b=1" that yields "
            // FROM \"T\" WHERE b=1". If the source has no " FROM ", IndexOf returns -1 and
            // Substring throws. The IN list is left as the literal "[-pivot marker-]" placeholder.
            if (DT.Rows.Count>0 && !string.IsNullOrEmpty(strPivot))
                SQLbuilder = SQLbuilder + strPivot + _SQL.Replace("\n", " ").Substring(_SQL.Replace("\n", " ").IndexOf(" FROM ")).Replace("\n", "") + ") AS _A\nPIVOT (" +  strAggr.Replace(",", "") + " FOR "+ strPivot.Split('.')[1] + " IN ([-pivot marker-])) AS _B\n";

            // Filters and sorts use the bare column name, so they refer to columns of the pivoted
            // result _B rather than the source tables.
            string strWhere = string.Empty;
            string strOrder = string.Empty;
            for (int i = 0; i < DT.Rows.Count; i++)
            {

                if (!string.IsNullOrEmpty(DT.Rows[i]["TableName"].ToString()))
                {
                    // An Or of "-" means a single equality test. Single quotes are doubled, so
                    // O'Brien becomes = 'O''Brien'.
                    if (!string.IsNullOrEmpty(DT.Rows[i]["Criteria"].ToString()) && !DT.Rows[i]["Criteria"].ToString().Contains("Enter criteria here...") && DT.Rows[i]["Or"].ToString() == "-")
                    {
                        if (DT.Rows[i]["Crosstab"].ToString().Contains("Row Header"))
                            strWhere = strWhere + " AND " + DT.Rows[i]["FieldListID"].ToString().Split('.')[1] + " = '" + DT.Rows[i]["Criteria"].ToString().Replace("'", "''") + "'\n";
                        else
                        {
                            MessagesManager.Create(MessageType.Warning, "Please note that filter conditions only apply to Row Headers, this condition will be discarded:\n\n" + DT.Rows[i]["FieldListID"].ToString().Split('.')[1] + " = '" + DT.Rows[i]["Criteria"] + "'");
                            bSuccess = true;
                        }
                    }

                    // When both Criteria and Or hold values, the row adds one parenthesised pair
                    // of equality tests joined by OR.
                    if (!string.IsNullOrEmpty(DT.Rows[i]["Criteria"].ToString()) && !DT.Rows[i]["Criteria"].ToString().Contains("Enter criteria here...") && !string.IsNullOrEmpty(DT.Rows[i]["OR"].ToString()) && !(DT.Rows[i]["Or"].ToString() == "-"))
                    {
                        if (DT.Rows[i]["Crosstab"].ToString().Contains("Row Header"))
                            strWhere = strWhere + " AND (" + DT.Rows[i]["FieldListID"].ToString().Split('.')[1] + " = '" + DT.Rows[i]["Criteria"].ToString().Replace("'", "''") + "'\nOR " + DT.Rows[i]["FieldListID"].ToString().Split('.')[1] + " = '" + DT.Rows[i]["Or"].ToString().Replace("'", "''") + "')\n";
                        else
                        {
                            MessagesManager.Create(MessageType.Warning, "Please note that filter conditions only apply to Row Headers, this condition will be discarded:\n\n" + DT.Rows[i]["FieldListID"].ToString().Split('.')[1] + " = '" + DT.Rows[i]["Criteria"] + "'\nOR " + DT.Rows[i]["FieldListID"].ToString().Split('.')[1] + " = '" + DT.Rows[i]["Or"] + "'");
                            bSuccess = true;
                        }
                    }
                }

                // "ASC" is tested first, and "DESC" does not contain it, so each row adds at most
                // one direction. Sorting counts only for row headers.
                if (DT.Rows[i]["Sort"].ToString().Contains("ASC"))
                {
                    if (DT.Rows[i]["Crosstab"].ToString().Contains("Row Header"))
                        strOrder = strOrder + DT.Rows[i]["FieldListID"].ToString().Split('.')[1] + " ASC, ";
                    else
                        MessagesManager.Create(MessageType.Warning, "Please note that the sorting criteria only apply to Row Headers, this sorting will be disregarded:\n\n" + DT.Rows[i]["FieldListID"] + " ASC");
                }
                else
                {
                    if (DT.Rows[i]["Sort"].ToString().Contains("DESC"))
                    {
                        if (DT.Rows[i]["Crosstab"].ToString().Contains("Row Header"))
                            strOrder = strOrder + DT.Rows[i]["FieldListID"].ToString().Split('.')[1] + " DESC, ";
                        else
                            MessagesManager.Create(MessageType.Warning, "Please note that the sorting criteria only apply to Row Headers, this sorting will be disregarded:\n\n" + DT.Rows[i]["FieldListID"] + " DESC");
                    }
                }
            }

            // Every term starts with " AND ". The Replace drops the first one, so " AND X = '1'\n"
            // becomes "WHERE X = '1'\n".
            if (!string.IsNullOrEmpty(strWhere))
                SQLbuilder = SQLbuilder + ("WHERE " + strWhere).Replace("WHERE  AND ", "WHERE ");

            // Removes the trailing ", " left by the last sort term.
            if (!string.IsNullOrEmpty(strOrder))
                strOrder = "ORDER BY " + strOrder.Substring(0, strOrder.Length - 2);
            
            // The text box gets the helper query, a newline, the pivot statement and then any
            // ORDER BY.
            crosstabTexBox.Text = SQLpivot + "\n" + SQLbuilder + strOrder;

            /* **************************************************
             *  Remove double quotes/bad " ." for Oracle/MySQL
             ************************************************** */

            if (UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.Oracle || UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.MySQL)
                crosstabTexBox.Text = crosstabTexBox.Text.Replace("\"", "").Replace(" .", " ");
            
        }

        /// <summary>
        /// Switching to the SQL tab rebuilds the text so it reflects the current grid.
        /// </summary>
        private void TabSQL_Selected(object sender, RoutedEventArgs e)
        {
            update_dg();
            GenerateSQL();
        }
        
        /// <summary>
        /// Regenerates before saving so the file holds SQL built from the grid as it is now, not an
        /// older version of the text.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            update_dg();
            GenerateSQL();
            SaveScript();
        }
    }
}
