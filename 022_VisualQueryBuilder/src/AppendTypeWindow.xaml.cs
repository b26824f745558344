/*
 * Builds and runs an INSERT ... SELECT append query. The grid table DT has one row per source
 * field, with the target column (AppendTo), an optional filter column with up to three equality
 * values, and a sort order. update_dg normalises those rows on nearly every grid event.
 * GenerateSQL combines them with the FROM/JOIN part of the query passed in as _SQL and the target
 * table _selTable, writing the result into QueryTypeTexBox. btnRun executes that text statement by
 * statement and SaveScript writes it to a file, and Run, Save and the SQL tab regenerate it first,
 * replacing the box text whenever the grid yields a complete statement.
 */
namespace VisualQueryBuilder
{
    using System;
    using System.Data;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using VisualQueryBuilder.Entities;
    using VisualQueryBuilder.Enums;
    using VisualQueryBuilder.Managers;
    using VisualQueryBuilder.Windows;
    using Microsoft.Win32;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for AppendTypeWindow.xaml
    /// </summary>
    public partial class AppendTypeWindow : Window
    {
        /// <summary>
        /// Index into DSManager for the field list; nothing in this class assigns it, so the
        /// constructor reads entry 0.
        /// </summary>
        private int currIndex;
        /// <summary>
        /// Query text from the caller; GenerateSQL uses only its part from "\n FROM " onward, minus
        /// any WHERE.
        /// </summary>
        private string _SQL;
        /// <summary>
        /// Target table of the INSERT: its columns fill the AppendTo choices and its name opens the
        /// generated statement.
        /// </summary>
        private string _selTable;
        private string SQLbuilder = string.Empty;

        /// <summary>
        /// Every column holds strings, and these column names are the keys that update_dg and
        /// GenerateSQL index rows by.
        /// </summary>
        private DataTable DT = new DataTable();

        public AppendTypeWindow(string SQL, string selTable)
        {
            this.InitializeComponent();
            this._SQL = SQL;
            this._selTable = selTable;

            this.DT.Columns.Add("FieldListID", typeof(string));
            this.DT.Columns.Add("TableName", typeof(string));
            this.DT.Columns.Add("AppendTo", typeof(string));
            this.DT.Columns.Add("Where", typeof(string));
            this.DT.Columns.Add("Criteria", typeof(string));
            this.DT.Columns.Add("Or1", typeof(string));
            this.DT.Columns.Add("Or2", typeof(string));
            this.DT.Columns.Add("Sort", typeof(string));

            this.DataContext = new ViewModelModeler();

            var fieldListItems = new System.Collections.Generic.List<string>();
            // The leading empty entry lets a row's field cell be left blank.
            fieldListItems.Add(string.Empty);

            foreach (var column in GlobalAccess.MainUserInterface.DSManager[this.currIndex].Columns)
            {
                if (!column.Name.Contains("*"))
                {
                    // Entries take the form "Table"."Column" with embedded double quotes removed
                    // from both names; update_dg later recovers the table from the text before the
                    // first dot.
                    fieldListItems.Add("\"" + column.Table.Name.Replace("\"", string.Empty) + "\".\"" + column.Name.Replace("\"", string.Empty) + "\"");
                }
            }

            (this.DataContext as ViewModelModeler).ConvertToFieldListing(fieldListItems);

            var sortListItems = new System.Collections.Generic.List<string>();
            // Only entries containing ASC or DESC affect GenerateSQL; "(Not Sorted)" contains
            // neither, and "DESC" does not contain "ASC", so the checks cannot mix up.
            sortListItems.Add("(Not Sorted)");
            sortListItems.Add("ASC");
            sortListItems.Add("DESC");

            (this.DataContext as ViewModelModeler).ConvertToSortListing(sortListItems);

            var tableNames = new System.Collections.Generic.List<string>();
            tableNames.Add(string.Empty);

            foreach (TableEntity table in GlobalAccess.MainUserInterface._currentDataBase.Tables)
            {
                foreach (ColumnEntity columns in table.Columns)
                {
                    // Only columns of the target table are offered as AppendTo values, skipping
                    // names containing "*"; here only the table name has its quotes stripped.
                    if (selTable == table.Name)
                    {
                        if (!columns.Name.Contains("*"))
                        {
                            tableNames.Add("\"" + table.Name.Replace("\"", string.Empty) + "\".\"" + columns.Name + "\"");
                        }
                    }
                }
            }

            (this.DataContext as ViewModelModeler).ConvertToTableListing(tableNames);

            //! Select highlighter.
            this.QueryTypeTexBox.CurrentHighlighter = SyntaxHighlightBox.HighlighterManager.Instance.Highlighters["VHDL"];

            // Binding to DefaultView makes grid edits land directly in DT rows, which update_dg
            // and GenerateSQL then read.
            this.dg.ItemsSource = this.DT.DefaultView;
        }

        /// <summary>
        /// Handles the Click event of the Button Control.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event data.</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // If the user answers no, IsCancel is cleared so the Esc key no longer triggers this
            // button.
            if (MessagesManager.Create(MessageType.Ask, "Are you sure you want to close this window ?"))
            {
                this.Close();
            }
            else
            {
                this.btnCancel.IsCancel = false;
            }
        }

        public void SaveScript()
        {
            SaveFileDialog dialog = new SaveFileDialog()
            {
                FileName = "script1",
                Filter = "Sql files (*.sql)|*.sql|All files (*.*)|*.*|Text documents (*.txt)|*.txt",
                DefaultExt = "*.sql",
            };

            // ShowDialog returns bool?, so a dismissed dialog saves nothing; the StreamWriter
            // opens with append false, overwriting an existing file.
            if (dialog.ShowDialog(this) == true)
            {
                StreamWriter writer = null;
                try
                {
                    writer = new StreamWriter(dialog.FileName, false);
                    writer.Write(this.QueryTypeTexBox.Text);
                    writer.Close();
                }
                catch (Exception i) when (i is IOException || i is UnauthorizedAccessException)
                {
                    if (writer != null)
                    {
                        writer.Close();
                    }

                    MessagesManager.Create(MessageType.Warning, i.Message.ToString());
                }
            }
        }

        private void btnRun_Click(object sender, RoutedEventArgs e)
        {
            // Regenerates first, so what runs is the grid's statement when GenerateSQL produces
            // one, otherwise the text already in the box.
            this.GenerateSQL();

            string[] finalQueries;
            string finalQuery = this.QueryTypeTexBox.Text;
            // Stays true only while every piece ran without error and none was empty; only then is
            // success reported and the window closed.
            bool errorDetected = true;

            // An empty grid stops here with a warning and executes nothing.
            if (this.DT.Rows.Count > 0)
            {
                // Each piece between semicolons runs separately with newlines removed; generated
                // fragments put a space after each "\n", so words stay apart. A trailing ';'
                // leaves an empty last piece, which raises the "nothing to append" warning.
                finalQueries = this.QueryTypeTexBox.Text.Split(';');

                foreach (string query in finalQueries)
                {
                    finalQuery = query.ToString().Replace("\n", string.Empty).Trim();
                    if (!string.IsNullOrEmpty(finalQuery))
                    {
                        try
                        {
                            // A failing piece is reported and the loop continues with the next
                            // one; pieces that already ran are not undone here.
                            GlobalAccess.MainUserInterface._dataManager.ExecuteQuery(finalQuery);
                        }
                        catch (Exception ex)
                        {
                            MessagesManager.Create(MessageType.Warning, ex.Message.ToString());
                            errorDetected = false;
                        }
                    }
                    else
                    {
                        MessagesManager.Create(MessageType.Warning, "There's nothing to append");
                        errorDetected = false;
                    }
                }

                if (errorDetected)
                {
                    MessagesManager.Create(MessageType.Congratulation, "Appending was successful");
                    this.Close();
                }
            }
            else
            {
                MessagesManager.Create(MessageType.Warning, "The list of fields is empty");
            }
        }

        private void update_dg()
        {
            for (int i = 0; i < this.DT.Rows.Count; i++)
            {
                // TableName is rebuilt on each pass from the text of FieldListID before the first
                // dot, e.g. "Orders"."Id" gives "Orders"; an empty field gives an empty name, and
                // GenerateSQL then skips the row.
                this.DT.Rows[i]["TableName"] = this.DT.Rows[i]["FieldListID"].ToString().Split('.')[0];

                // && binds tighter than ||, so the placeholder is written when Criteria is "-", or
                // when Criteria is empty while a Where column is set; both OR values are reset to
                // "-" as well.
                if (this.DT.Rows[i]["Criteria"].ToString() == "-"
                    || String.IsNullOrEmpty(DT.Rows[i]["Criteria"].ToString()) && !String.IsNullOrEmpty(DT.Rows[i]["Where"].ToString()))
                {
                    this.DT.Rows[i]["Criteria"] = "Enter criteria here...";
                    this.DT.Rows[i]["Or1"] = "-";
                    this.DT.Rows[i]["Or2"] = "-";
                }
                else if (this.DT.Rows[i]["Criteria"].ToString().Length == 1 && !String.IsNullOrEmpty(DT.Rows[i]["Where"].ToString())
                         && Convert.ToChar(this.DT.Rows[i]["Criteria"].ToString()) == 8)
                {
                    this.DT.Rows[i]["Criteria"] = "Enter criteria here...";
                }

                if (this.DT.Rows[i]["Or1"].ToString().Length == 1 && !String.IsNullOrEmpty(DT.Rows[i]["Where"].ToString()) && Convert.ToChar(this.DT.Rows[i]["Or1"].ToString()) == 8)
                {
                    this.DT.Rows[i]["Or1"] = "-";
                }

                if (this.DT.Rows[i]["Or2"].ToString().Length == 1 && !String.IsNullOrEmpty(DT.Rows[i]["Where"].ToString()) && Convert.ToChar(this.DT.Rows[i]["Or2"].ToString()) == 8)
                {
                    this.DT.Rows[i]["Or2"] = "-";
                }

                // "-" marks an unused OR value; GenerateSQL chooses the shape of each filter
                // condition by comparing Or1 and Or2 with it.
                if (string.IsNullOrEmpty(this.DT.Rows[i]["Or1"].ToString()))
                {
                    this.DT.Rows[i]["Or1"] = "-";
                }

                if (string.IsNullOrEmpty(this.DT.Rows[i]["Or2"].ToString()))
                {
                    this.DT.Rows[i]["Or2"] = "-";
                }

                // Without a Where column the row carries no filter, so Criteria is cleared and
                // GenerateSQL adds no condition for it.
                if (string.IsNullOrEmpty(this.DT.Rows[i]["Where"].ToString()))
                {
                    this.DT.Rows[i]["Criteria"] = string.Empty;
                    this.DT.Rows[i]["Or1"] = "-";
                    this.DT.Rows[i]["Or2"] = "-";
                }
            }
        }

        /// <summary>
        /// Each grid event handler here reruns update_dg, so TableName and the placeholders follow
        /// edits however the user reaches the grid.
        /// </summary>
        private void dg_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            this.update_dg();
        }

        private void dg_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            this.update_dg();
        }

        private void dg_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            this.update_dg();
        }

        private void dg_CurrentCellChanged(object sender, EventArgs e)
        {
            this.update_dg();
        }

        private void dg_DragEnter(object sender, DragEventArgs e)
        {
            this.update_dg();
        }

        private void dg_GotFocus(object sender, RoutedEventArgs e)
        {
            this.update_dg();
        }

        private void dg_KeyDown(object sender, KeyEventArgs e)
        {
            this.update_dg();
        }

        private void dg_LostFocus(object sender, RoutedEventArgs e)
        {
            this.update_dg();
        }

        private void dg_MouseEnter(object sender, MouseEventArgs e)
        {
            this.update_dg();
        }

        private void dg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.update_dg();
        }

        private void dg_MouseLeave(object sender, MouseEventArgs e)
        {
            this.update_dg();
        }

        /// <summary>
        /// Generates the SQL.
        /// </summary>
        private void GenerateSQL()
        {
            // Normalises the rows first so that TableName and the "-" markers are current.
            this.update_dg();

            string AppendTo = string.Empty;
            string FieldToAppend = string.Empty;
            string Where = "\nWHERE";
            string Sort = string.Empty;

            // If _SQL lacks "\n FROM ", nothing is generated and the box keeps its text.
            if (this._SQL.IndexOf("\n FROM ") != -1)
            {
                // Example: "\n FROM "A" INNER JOIN "B" ON x WHERE y" becomes " FROM "A"\n INNER
                // JOIN "B" ON x" once the WHERE part below is cut; the newlines are removed and
                // each join is put on its own line.
                string parseToJoin = this._SQL.Substring(this._SQL.IndexOf("\n FROM "))
                                         .Replace("\n", string.Empty)
                                         .Replace(" INNER JOIN ", "\n INNER JOIN ")
                                         .Replace(" FULL JOIN ", "\n FULL JOIN ")
                                         .Replace(" LEFT JOIN ", "\n LEFT JOIN ")
                                         .Replace(" RIGHT JOIN ", "\n RIGHT JOIN ");

                if (parseToJoin.ToUpper().Contains(" WHERE "))
                {
                    parseToJoin = parseToJoin.Substring(0, parseToJoin.ToUpper().IndexOf(" WHERE "));
                }

                // Both lists grow under the same condition, so source fields and target columns
                // stay paired in grid order.
                for (var l = 0; l < this.DT.Rows.Count; l++)
                {
                    if (!string.IsNullOrEmpty(this.DT.Rows[l]["TableName"].ToString())
                        && !string.IsNullOrEmpty(this.DT.Rows[l]["AppendTo"].ToString()))
                    {
                        // The target column is the text after the first dot of AppendTo,
                        // uppercased like the source field.
                        AppendTo += this.DT.Rows[l]["AppendTo"].ToString().ToUpper().Split('.')[1] + ",";
                        FieldToAppend += this.DT.Rows[l]["FieldListID"].ToString().ToUpper() + ",";
                    }
                }

                // Example: "COL1","COL2", becomes " ("COL1","COL2")" with a leading quote that
                // closes the table name opened after INSERT INTO.
                AppendTo = "\"" + (" (" + AppendTo + ")").Replace(",)", string.Empty) + ")";
                if (!string.IsNullOrEmpty(FieldToAppend))
                {
                    // Drops the trailing comma: "A"."X","B"."Y", becomes "\n SELECT
                    // "A"."X","B"."Y"\n".
                    FieldToAppend = "\n SELECT " + FieldToAppend.Substring(0, FieldToAppend.Length - 1) + "\n";
                }

                // Filter conditions come only from rows that have a table; the shape of each
                // depends on which OR values differ from "-".
                for (var k = 0; k < this.DT.Rows.Count; k++)
                {
                    if (!string.IsNullOrEmpty(this.DT.Rows[k]["TableName"].ToString()))
                    {
                        if (!string.IsNullOrEmpty(this.DT.Rows[k]["Criteria"].ToString())
                            && this.DT.Rows[k]["Or1"].ToString() == "-"
                            && this.DT.Rows[k]["Or2"].ToString() == "-")
                        {
                            // Each condition has the form column = 'value', with single quotes
                            // doubled inside the value; the Where cell is inserted as typed.
                            Where += "\n AND " + this.DT.Rows[k]["Where"]?.ToString() + " = '" + this.DT.Rows[k]["Criteria"]?.ToString().Replace("'", "''") + "'";
                        }

                        if (!string.IsNullOrEmpty(this.DT.Rows[k]["Criteria"].ToString())
                            && this.DT.Rows[k]["Or1"].ToString() != "-"
                            && this.DT.Rows[k]["Or2"].ToString() == "-")
                        {
                            // With Criteria and Or1 set and Or2 "-", both values are OR-ed inside
                            // parentheses so they form a single AND term.
                            Where += "\n AND (" + this.DT.Rows[k]["Where"]?.ToString() + " = '" + this.DT.Rows[k]["Criteria"]?.ToString().Replace("'", "''") + "'" +
                                                  "\n OR " + this.DT.Rows[k]["Where"]?.ToString() + " = '" + this.DT.Rows[k]["Or1"]?.ToString().Replace("'", "''") + "')";
                        }

                        if (!string.IsNullOrEmpty(this.DT.Rows[k]["Criteria"].ToString())
                            && this.DT.Rows[k]["Or1"].ToString() != "-"
                            && this.DT.Rows[k]["Or2"].ToString() != "-")
                        {
                            Where += "\n AND (" + this.DT.Rows[k]["Where"]?.ToString() + " = '" + this.DT.Rows[k]["Criteria"]?.ToString().Replace("'", "''") + "'" +
                                                  "\n OR " + this.DT.Rows[k]["Where"]?.ToString() + " = '" + this.DT.Rows[k]["Or1"]?.ToString().Replace("'", "''") + "'" +
                                                  "\n OR " + this.DT.Rows[k]["Where"]?.ToString() + " = '" + this.DT.Rows[k]["Or2"]?.ToString().Replace("'", "''") + "')";
                        }
                    }

                    // Sort terms come from every row, with or without a table, in grid order.
                    if (this.DT.Rows[k]["Sort"].ToString().Contains("ASC"))
                    {
                        Sort += this.DT.Rows[k]["FieldListID"]?.ToString() + " " + "ASC" + ", ";
                    }
                    else if (this.DT.Rows[k]["Sort"].ToString().Contains("DESC"))
                    {
                        Sort += this.DT.Rows[k]["FieldListID"]?.ToString() + " " + "DESC" + ", ";
                    }
                }

                if (!string.IsNullOrEmpty(Sort))
                {
                    // Removes the trailing ", " before adding the ORDER BY prefix.
                    Sort = "\n ORDER BY " + Sort.Substring(0, Sort.Length - 2);
                }

                // Example: "\nWHERE\n AND "x" = '1'\n AND ..." becomes "\n WHERE "x" = '1'\n AND
                // ...", so only the first AND folds into WHERE; with no condition the clause is
                // dropped.
                if (Where == "\nWHERE")
                {
                    Where = string.Empty;
                }
                else
                {
                    Where = Where.Replace("WHERE\n AND ", " WHERE ");
                }

                if (!string.IsNullOrEmpty(AppendTo) && !string.IsNullOrEmpty(FieldToAppend) && !string.IsNullOrEmpty(parseToJoin))
                {
                    // _selTable sits between the opening quote written here and the quote that
                    // starts AppendTo.
                    this.QueryTypeTexBox.Text = " INSERT INTO " + "\"" + this._selTable + AppendTo + FieldToAppend + parseToJoin + Where + Sort;
                }

                // For Oracle and MySQL connections, every double quote is removed from the box
                // text and " ." becomes " ".
                if (UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.Oracle
                    || UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.MySQL)
                {
                    this.QueryTypeTexBox.Text = this.QueryTypeTexBox.Text.Replace("\"", string.Empty)
                                                                         .Replace(" .", " ");
                }
            }
        }

        /// <summary>
        /// Showing the SQL tab refreshes the preview from the grid.
        /// </summary>
        private void tabSQL_Selected(object sender, RoutedEventArgs e)
        {
            this.update_dg();
            this.GenerateSQL();
        }

        /// <summary>
        /// Regenerates before saving so the file matches the current grid.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            this.update_dg();
            this.GenerateSQL();
            this.SaveScript();
        }
    }
}
