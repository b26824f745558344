/*
 * Editor window that builds UPDATE statements from a grid. Each row of the DataTable DT holds a
 * target column, a new value, a WHERE column and up to three match values. update_dg normalises
 * the rows and is rerun from nearly every grid event; GenerateSQL then turns the rows into SQL
 * text in QueryTypeTexBox. Run and Save both regenerate first and then either execute each
 * ';'-separated statement through the main interface's data manager or write the text to a file,
 * so hand edits in the SQL box are overwritten.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VisualQueryBuilder.Enums;
using VisualQueryBuilder.Entities;
using VisualQueryBuilder.Managers;
using VisualQueryBuilder.Windows;
using Microsoft.Win32;

namespace VisualQueryBuilder
{
    /// <summary>
    /// Interaction logic for UpdateTypeWindow.xaml
    /// </summary>
    public partial class UpdateTypeWindow : Window
    {
        private string SQLbuilder = string.Empty;
        /// <summary>
        /// Never assigned in this class, so it keeps its default 0 and the constructor reads
        /// DSManager[0].
        /// </summary>
        int currIndex;
        private string _SQL;
        private string _selTable;
        private DataTable DT = new DataTable();

        public UpdateTypeWindow(string SQL, string selTable)
        {
            InitializeComponent();
            _SQL = SQL;
            _selTable = selTable;
            // All seven columns are strings, and update_dg and GenerateSQL address them by these
            // names, so a rename here must be matched in both.
            DT.Columns.Add("FieldListID", typeof(string));
            DT.Columns.Add("TableName", typeof(string));
            DT.Columns.Add("UpdateTo", typeof(string));
            DT.Columns.Add("Where", typeof(string));
            DT.Columns.Add("Criteria", typeof(string));
            DT.Columns.Add("Or1", typeof(string));
            DT.Columns.Add("Or2", typeof(string));
          
            this.DataContext = new ViewModelModeler();
            List<string> ListCollection = new List<string>();
            ListCollection.Add(string.Empty);
            foreach (ColumnEntity entity in GlobalAccess.MainUserInterface.DSManager[currIndex].Columns)
            {
                // Columns whose name contains '*' are left out. Every other column becomes a
                // quoted table.column pair with its own double quotes stripped first, e.g. table
                // Orders and column Qty give "Orders"."Qty".
                if (!entity.Name.Contains("*"))
                ListCollection.Add("\"" + entity.Table.Name.Replace("\"", "") + "\".\"" + entity.Name.Replace("\"", "") + "\"");
            }
            (this.DataContext as ViewModelModeler).ConvertToFieldListing(ListCollection);
            // The grid binds to DT's default view, so cell edits land directly in the DT rows that
            // update_dg and GenerateSQL read.
            dg.ItemsSource = DT.DefaultView;           
            QueryTypeTexBox.CurrentHighlighter = SyntaxHighlightBox.HighlighterManager.Instance.Highlighters["VHDL"];
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            bool answer = MessagesManager.Create(MessageType.Ask, "Are you sure you want to close this window ?");
            if (answer)
                Close();
            else
                btnCancel.IsCancel = false;
        }

        /// <summary>
        /// Writes the current text box contents, not a fresh generation, to the chosen file and
        /// replaces any existing file; I/O and access errors become warnings instead of
        /// propagating.
        /// </summary>
        public void SaveScript()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.FileName = "script1";
            saveFileDialog.Filter = "Sql files (*.sql)|*.sql|All files (*.*)|*.*|Text documents (*.txt)|*.txt";
            saveFileDialog.DefaultExt = "*.sql";
            if ((bool)saveFileDialog.ShowDialog(this))
            {
                StreamWriter sw = null;
                try
                {
                    sw = new StreamWriter(saveFileDialog.FileName, false);
                    sw.Write(QueryTypeTexBox.Text);
                    sw.Close();
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    if (sw != null)
                    {
                        sw.Close();
                    }
                    MessagesManager.Create(MessageType.Warning, ex.Message.ToString());
                }
            }

        }

        /// <summary>
        /// Needs at least one grid row, then splits the text on ';' and runs each piece separately.
        /// For example "A;\nB;\n" is trimmed to "A;\nB", split into "A" and "\nB", and the newline
        /// is removed to give "B". A failed or empty piece clears success but later pieces still
        /// run, and the window only closes if every piece succeeded.
        /// </summary>
        private void btnRun_Click(object sender, RoutedEventArgs e)
        {
            GenerateSQL();
            string cmdText = null;
            bool success = true;
            if ( DT.Rows.Count > 0)
            {
                foreach (string SQL in QueryTypeTexBox.Text.TrimEnd().TrimEnd(';').Split(';'))
                {
                    cmdText = SQL.ToString().Replace("\n", "");
                    if (!string.IsNullOrEmpty(cmdText))
                    {
                        try
                        {
                            GlobalAccess.MainUserInterface._dataManager.ExecuteQuery(cmdText);
                        }
                        catch (Exception ex)
                        {
                            MessagesManager.Create(MessageType.Warning, ex.Message.ToString());
                            success = false;
                        }
                    }
                    else
                    {
                        // Reached when GenerateSQL produced no text, because "" splits into one
                        // empty string.
                        MessagesManager.Create(MessageType.Warning, "There's nothing to update");
                        success = false;
                    }
                }
                if (success)
                {
                    MessagesManager.Create(MessageType.Congratulation, "Update was successful");
                    Close();
                }
            }
            else
                MessagesManager.Create(MessageType.Warning, "The list of fields is empty");
        }

        /// <summary>
        /// Normalises each row in place using the conventions GenerateSQL relies on: '-' in Or1/Or2
        /// means no alternative, empty Criteria means no WHERE, and TableName is the text before
        /// the first '.' of FieldListID, e.g. "Orders"."Qty" gives "Orders" with its quotes kept.
        /// </summary>
        void update_dg()
        {
            for (int counter = 0; counter < DT.Rows.Count; counter++)
            { 
                DT.Rows[counter]["TableName"] = DT.Rows[counter]["FieldListID"].ToString().Split('.')[0];

                // By operator precedence this reads Criteria == "-" OR (Criteria empty AND Where
                // set); either case gets the placeholder and both alternatives reset to '-'.
                if (DT.Rows[counter]["Criteria"].ToString() == "-" || string.IsNullOrEmpty(DT.Rows[counter]["Criteria"].ToString()) && !string.IsNullOrEmpty(DT.Rows[counter]["Where"].ToString()))
                { 
                    DT.Rows[counter]["Criteria"] = "Enter criteria here...";
                    DT.Rows[counter]["Or1"] = "-";
                    DT.Rows[counter]["Or2"] = "-";
                }
                // This and the next three checks replace a cell holding exactly one character of
                // code 8 with that column's empty marker. UpdateTo is checked only when TableName
                // is set, the other three only when Where is set.
                if (DT.Rows[counter]["UpdateTo"].ToString().Length == 1 &&  !string.IsNullOrEmpty(DT.Rows[counter]["TableName"].ToString()) && Convert.ToChar(DT.Rows[counter]["UpdateTo"].ToString()) == 8)
                    DT.Rows[counter]["UpdateTo"] = string.Empty;
                if (DT.Rows[counter]["Criteria"].ToString().Length == 1  &&  !string.IsNullOrEmpty(DT.Rows[counter]["Where"].ToString()) &&  Convert.ToChar(DT.Rows[counter]["Criteria"].ToString()) == 8)
                    DT.Rows[counter]["Criteria"] = "Enter criteria here...";
                if (DT.Rows[counter]["Or1"].ToString().Length == 1 &&  !string.IsNullOrEmpty(DT.Rows[counter]["Where"].ToString()) &&  Convert.ToChar(DT.Rows[counter]["Or1"].ToString()) == 8)
                    DT.Rows[counter]["Or1"] = "-";
                if (DT.Rows[counter]["Or2"].ToString().Length == 1 &&  !string.IsNullOrEmpty(DT.Rows[counter]["Where"].ToString()) &&  Convert.ToChar(DT.Rows[counter]["Or2"].ToString()) == 8)
                    DT.Rows[counter]["Or2"] = "-";

                // Blank alternatives become the '-' sentinel that GenerateSQL tests for.
                if (string.IsNullOrEmpty(DT.Rows[counter]["Or1"].ToString()))
                    DT.Rows[counter]["Or1"] = "-";
                if (string.IsNullOrEmpty(DT.Rows[counter]["Or2"].ToString()))
                    DT.Rows[counter]["Or2"] = "-";
                // Runs last, so a row with no Where column loses any criteria or placeholder set
                // above and cannot produce a WHERE clause.
                if (string.IsNullOrEmpty(DT.Rows[counter]["Where"].ToString()))
                {
                    DT.Rows[counter]["Criteria"] = string.Empty ;
                    DT.Rows[counter]["Or1"] = "-";
                    DT.Rows[counter]["Or2"] = "-";
                }
            }
        }

        /// <summary>
        /// This handler and all those below rerun update_dg, so the sentinels and derived TableName
        /// are refreshed on edits, focus changes, key presses and mouse movement.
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

        /// <summary>
        /// Rebuilds the whole script from DT on every call. A '*' row yields a bare UPDATE of its
        /// table. Other rows need a TableName and take one of four shapes, chosen by whether
        /// Criteria is empty and which of Or1 and Or2 differ from '-'. Other combinations, such as
        /// empty Criteria with Or1 set, or Or2 set while Or1 is '-', add nothing.
        /// </summary>
        private void GenerateSQL()
        {
            update_dg();
            SQLbuilder = string.Empty;
            for (int counter = 0; counter < DT.Rows.Count; counter++)
            {
                if (DT.Rows[counter]["FieldListID"].ToString().Contains("*"))
                {
                   SQLbuilder += "UPDATE " + DT.Rows[counter]["TableName"].ToString() + ";\n";
                }
                else
                {
                    // A row with an empty FieldListID derives an empty TableName and is skipped.
                    if (!string.IsNullOrEmpty(DT.Rows[counter]["TableName"].ToString()))
                    { 
                        // Values go in single quotes with embedded quotes doubled, e.g. O'Brien
                        // becomes 'O''Brien'. The column names from FieldListID and Where are
                        // inserted unchanged.
                        if (string.IsNullOrEmpty(DT.Rows[counter]["Criteria"].ToString()) && DT.Rows[counter]["Or1"].ToString() == "-" && DT.Rows[counter]["Or2"].ToString() == "-")
                            SQLbuilder +=  "UPDATE " + DT.Rows[counter]["TableName"].ToString() + " SET " + DT.Rows[counter]["FieldListID"]?.ToString()  + " = '" + DT.Rows[counter]["UpdateTo"]?.ToString().Replace("'", "''") + "';\n";
                        // Example: FieldListID "Orders"."Qty", UpdateTo 5, Where "Orders"."Id" and
                        // Criteria 3 give UPDATE "Orders" SET "Orders"."Qty" = '5' WHERE
                        // "Orders"."Id" = '3';.
                        if (!string.IsNullOrEmpty(DT.Rows[counter]["Criteria"].ToString()) && DT.Rows[counter]["Or1"].ToString() == "-" && DT.Rows[counter]["Or2"].ToString() == "-")
                            SQLbuilder +=  "UPDATE " + DT.Rows[counter]["TableName"].ToString() + " SET " + DT.Rows[counter]["FieldListID"]?.ToString() + " = '" + DT.Rows[counter]["UpdateTo"]?.ToString().Replace("'", "''") + "'" +
                                        "\n WHERE " +  DT.Rows[counter]["Where"]?.ToString() + " = '" + DT.Rows[counter]["Criteria"]?.ToString().Replace("'", "''") + "';\n" ;
                        // Each alternative other than '-' adds an OR on the same Where column, so
                        // Or1 alone gives two match values and Or1 with Or2 gives three.
                        if (!string.IsNullOrEmpty(DT.Rows[counter]["Criteria"].ToString()) && DT.Rows[counter]["Or1"].ToString() != "-" && DT.Rows[counter]["Or2"].ToString() == "-")
                            SQLbuilder +=  "UPDATE " + DT.Rows[counter]["TableName"].ToString() + " SET " + DT.Rows[counter]["FieldListID"]?.ToString()  + " = '" + DT.Rows[counter]["UpdateTo"]?.ToString().Replace("'", "''") + "'" +
                                        "\n WHERE " +  DT.Rows[counter]["Where"]?.ToString() + " = '" + DT.Rows[counter]["Criteria"]?.ToString().Replace("'", "''") + "'" + 
                                        "\n OR " +     DT.Rows[counter]["Where"]?.ToString() + " = '" + DT.Rows[counter]["Or1"]?.ToString().Replace("'", "''") + "';\n";
                        if (!string.IsNullOrEmpty(DT.Rows[counter]["Criteria"].ToString()) && DT.Rows[counter]["Or1"].ToString() != "-" && DT.Rows[counter]["Or2"].ToString() != "-")
                            SQLbuilder +=  "UPDATE " + DT.Rows[counter]["TableName"].ToString() + " SET " + DT.Rows[counter]["FieldListID"]?.ToString() + " = '" + DT.Rows[counter]["UpdateTo"]?.ToString().Replace("'", "''") + "'" +
                                        "\n WHERE " + DT.Rows[counter]["Where"]?.ToString() + " = '" + DT.Rows[counter]["Criteria"]?.ToString().Replace("'", "''") + "'" + 
                                        "\n OR " + DT.Rows[counter]["Where"]?.ToString() + " = '" + DT.Rows[counter]["Or1"]?.ToString().Replace("'", "''") + "'" + 
                                        "\n OR " + DT.Rows[counter]["Where"]?.ToString() + " = '" + DT.Rows[counter]["Or2"]?.ToString().Replace("'", "''") + "';\n";   
                    }
                }
            }
            QueryTypeTexBox.Text = SQLbuilder;
            // Oracle and MySQL output drops every double quote, so "Orders" becomes Orders.
            if (UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.Oracle || UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.MySQL)
            {
                // The second Replace then turns any " ." left over into a single space.
                QueryTypeTexBox.Text = QueryTypeTexBox.Text.Replace("\"", "").Replace(" .", " ");
            }
        }

        /// <summary>
        /// Selecting the SQL tab regenerates the text so that it matches the grid.
        /// </summary>
        private void tabSQL_Selected(object sender, RoutedEventArgs e)
        {
                update_dg();
                GenerateSQL();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Regenerating before saving makes the file match the grid rather than any hand edits
            // in the SQL box.
            update_dg();
            GenerateSQL();
            SaveScript();
        }
    }
}	
