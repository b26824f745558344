/*
 * Builds DELETE statements from a grid whose rows each pick a quoted "table"."column" field and up
 * to three values to match, shows them in a highlighted text box, and runs them or saves them to a
 * file. The DataTable DT is the state shared by the grid, update_dg and GenerateSQL. Every grid
 * event runs update_dg, which derives TableName from the chosen field and fills the Criteria, Or1
 * and Or2 cells with a placeholder or "-". GenerateSQL reads those markers to choose each
 * statement's form. Run and Save both regenerate the text before using it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SyntaxHighlightBox;
using VisualQueryBuilder.Enums;
using VisualQueryBuilder.Managers;
using VisualQueryBuilder.Entities;
using VisualQueryBuilder.Windows;

namespace VisualQueryBuilder
{
	/// <summary>
	/// Interaction logic for DeleteTypeWindow.xaml
	/// </summary>
	public partial class DeleteTypeWindow : Window
    {
        /// <summary>
        /// The grid's data source. Its columns are read by name in update_dg and GenerateSQL, so
        /// renaming one means changing all of those places.
        /// </summary>
        DataTable DT = new DataTable();

        string _SQL;
        string _selTable;

        /// <summary>
        /// Collects the generated statements. GenerateSQL empties it on every call, so repeated
        /// calls do not duplicate output.
        /// </summary>
        string SQLbuilder = string.Empty;

        public DeleteTypeWindow(string SQL, string selTable)
        {
            InitializeComponent();
            _SQL = SQL;
            _selTable = selTable;

            // The column order matters for the positional DT.Rows.Add in the star loop below:
            // FieldListID, TableName, Criteria, Or1, Or2.
            DT.Columns.Add("FieldListID", typeof(string));
            DT.Columns.Add("TableName", typeof(string));
            DT.Columns.Add("Criteria", typeof(string));
            DT.Columns.Add("Or1", typeof(string));
            DT.Columns.Add("Or2", typeof(string));
            // For menu-item listings
            this.DataContext = new ViewModelModeler();
            // Each column of data-source entry 0 is formatted as "table"."column". Embedded double
            // quotes are stripped first so the added quotes are not doubled; table Orders with
            // column Id gives "Orders"."Id".
            List<string> words = new List<string>();
            int currIndex = 0;
            // All Columns are read, including star columns, which the loop further down depends
            // on.
            foreach (ColumnEntity column in GlobalAccess.MainUserInterface.DSManager[currIndex].Columns)
            {
                words.Add("\"" + column.Table.Name.Replace("\"", "") + "\".\"" + column.Name.Replace("\"", "") + "\"");
            }
            (this.DataContext as ViewModelModeler).ConvertToFieldListing(words);

            //Binding the view's data to dt table's data.
            dg.ItemsSource = DT.DefaultView;

            // Each star entry pre-adds an empty row for its table. The star field itself, which makes
            // GenerateSQL emit an unconditional DELETE for its table, is only used when picked.
            foreach (var _tabstars in words.Where(c => c.ToString().Contains("*")))
            {
                // The values are an empty field, the table part before the first dot, and "-" for
                // Criteria, Or1 and Or2.
                DT.Rows.Add(string.Empty, _tabstars.ToString().Split('.')[0], "-", "-", "-");
            } 

            // Selects the highlighter that HighlighterManager holds under the key "VHDL".
            QueryTypeTexBox.CurrentHighlighter = HighlighterManager.Instance.Highlighters["VHDL"];
		}
        /// <summary>
        /// Closes only after the user confirms. If they refuse, IsCancel is cleared so the button
        /// stops acting as the window's cancel button.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (MessagesManager.Create(MessageType.Ask, "Are you sure you want to close this window ?") == true)
            {
                this.Close();
            }
            else
            {
                btnCancel.IsCancel = false;
            }
        }

        /// <summary>
        /// Writes whatever QueryTypeTexBox currently holds, so callers regenerate the text first.
        /// Passing false to StreamWriter overwrites an existing file.
        /// </summary>
        public void SaveScript()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            saveFileDialog.FileName = "script1";
            saveFileDialog.Filter = "Sql files (*.sql)|*.sql|All files (*.*)|*.*|Text documents (*.txt)|*.txt";
            saveFileDialog.DefaultExt = "*.sql";


            // Only a confirmed dialog leads to a write.
            if (saveFileDialog.ShowDialog(this).Value)
            {
                StreamWriter streamWriter = null;

                try
                {
                    streamWriter = new StreamWriter(saveFileDialog.FileName, false);
                    streamWriter.Write(QueryTypeTexBox.Text);
                    streamWriter.Close();
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    // Closes the writer if it was opened before the failure, then reports the
                    // error as a warning instead of throwing.
                    if (streamWriter != null)
                    {
                        streamWriter.Close();
                    }

                    MessagesManager.Create(MessageType.Warning, ex.Message.ToString());
                }
            }
        }

        /// <summary>
        /// Regenerates the statements from the grid, then executes them through the main
        /// interface's data manager without using the grid rows directly.
        /// </summary>
        private void btnRun_Click(object sender, RoutedEventArgs e)
        {
            GenerateSQL();
            string[] _SQLs;
            string _query = null;

            bool noErrors = true;

            // Star rows count here as well. Only a table with no rows at all gets the "list of
            // fields is empty" warning.
            if (DT.Rows.Count > 0)
            {
                // Statements are split on ';', stripped of newlines and run one by one. Trailing
                // whitespace and ';' are trimmed first, and an empty piece raises the "nothing to delete"
                // warning and blocks the success message.
                _SQLs = QueryTypeTexBox.Text.TrimEnd().TrimEnd(';').Split(';');

                // The loop variable hides the _SQL field inside the loop.
                foreach (string _SQL in _SQLs)
                {
                    // Newlines are removed so multi-line OR statements run as one line. For
                    // example "...= '5'\n OR ..." becomes "...= '5' OR ...". If no row produced a
                    // statement, the text is "" and Split yields one empty piece, which takes the
                    // warning branch.
                    _query = _SQL.ToString().Replace("\n","");

                    if (!string.IsNullOrEmpty(_query))
                    {
                        try
                        {
                            // Each statement runs on its own. A failure shows its message and
                            // clears noErrors, but the loop goes on with the remaining statements.
                            GlobalAccess.MainUserInterface._dataManager.ExecuteQuery(_query);
                        }
                        catch (Exception ex)
                        {
                            MessagesManager.Create(MessageType.Warning, ex.Message.ToString());
                            noErrors = false;                         
                        }
                    }
                    else
                    {
                        MessagesManager.Create(MessageType.Warning, "There's nothing to delete");
                        noErrors = false;
                    }
                }

                // The window closes only when every piece ran without an exception or an
                // empty-piece warning.
                if (noErrors)
                {
                    MessagesManager.Create(MessageType.Congratulation, "Deletion was successful");
                    this.Close();                    
                }
            }
            else
            {
                MessagesManager.Create(MessageType.Warning, "The list of fields is empty");
            }
        }

        /// <summary>
        /// Normalizes every row in place. TableName becomes the text before the first dot of
        /// FieldListID, so "Orders"."Id" gives "Orders". A row whose field is still empty, such as
        /// a pre-added star row, gets an empty TableName and is skipped by GenerateSQL.
        /// </summary>
        private void update_dg()
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                DT.Rows[i]["TableName"] = DT.Rows[i]["FieldListID"].ToString().Split('.')[0];

                // A star field takes no criteria, so all three value cells are forced to "-".
                if (DT.Rows[i]["FieldListID"].ToString().Contains("*"))
                {
                    DT.Rows[i]["Criteria"] = "-";
                    DT.Rows[i]["Or1"] = "-";
                    DT.Rows[i]["Or2"] = "-";
                }
                else if (DT.Rows[i]["Criteria"].ToString() == "-" || (string.IsNullOrEmpty(DT.Rows[i]["Criteria"].ToString()) &&
                    !string.IsNullOrEmpty(DT.Rows[i]["TableName"].ToString())))
                {
                    // A "-" Criteria, or an empty one on a row that has a table, gets the
                    // placeholder text and both alternatives reset to "-".
                    DT.Rows[i]["Criteria"] = "Enter criteria here...";
                    DT.Rows[i]["Or1"] = "-";
                    DT.Rows[i]["Or2"] = "-";
                }
                // A cell holding only a backspace character is reset. Criteria gets the
                // placeholder again, and Or1 and Or2 get "-".
                if (DT.Rows[i]["Criteria"].ToString().Length == 1 && !string.IsNullOrEmpty(DT.Rows[i]["TableName"].ToString()))
                {
                    if (Convert.ToChar(DT.Rows[i]["Criteria"].ToString()) == '\b')
                    {
                        DT.Rows[i]["Criteria"] = "Enter criteria here...";
                    }
                }
                if (DT.Rows[i]["Or1"].ToString().Length == 1 && !string.IsNullOrEmpty(DT.Rows[i]["TableName"].ToString()))
                {
                    if (Convert.ToChar(DT.Rows[i]["Or1"].ToString()) == '\b')
                    {
                        DT.Rows[i]["Or1"] = "-";
                    }
                }
                if (DT.Rows[i]["Or2"].ToString().Length == 1 && !string.IsNullOrEmpty(DT.Rows[i]["TableName"].ToString()))
                {
                    if (Convert.ToChar(DT.Rows[i]["Or2"].ToString()) == '\b')
                    {
                        DT.Rows[i]["Or2"] = "-";
                    }
                }
                // Empty alternatives become "-", which GenerateSQL reads as "no alternative".
                if (string.IsNullOrEmpty(DT.Rows[i]["Or1"].ToString()))
                {
                    DT.Rows[i]["Or1"] = "-";
                }
                if (string.IsNullOrEmpty(DT.Rows[i]["Or2"].ToString()))
                {
                    DT.Rows[i]["Or2"] = "-";
                }

            }
        }

        /// <summary>
        /// This and each grid handler below only re-run update_dg, so the cells are normalized
        /// after almost any interaction with the grid.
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
        /// Rebuilds all statements from DT, one per row that has a table. The form depends on which
        /// of Or1 and Or2 are "-". For example, Criteria 5, Or1 7 and Or2 "-" give DELETE FROM
        /// "Orders" WHERE "Orders"."Id" = '5'\n OR "Orders"."Id" = '7';\n.
        /// </summary>
        private void GenerateSQL()
        {
            update_dg();

            SQLbuilder = string.Empty;

            for (int a = 0; a < DT.Rows.Count; a++)
            {
                // A star field always produces an unconditional DELETE, and its value cells are
                // ignored.
                if (DT.Rows[a]["FieldListID"].ToString().Contains("*"))                
                {
                    SQLbuilder = SQLbuilder + "DELETE FROM " + DT.Rows[a]["TableName"].ToString() + ";\n";
                }
                else if (!string.IsNullOrEmpty(DT.Rows[a]["TableName"].ToString()))
                {
                    // The three conditions exclude each other. A row with Or1 "-" but Or2 set
                    // matches none of them and emits nothing.
                    if (!string.IsNullOrEmpty(DT.Rows[a]["Criteria"].ToString()) && (DT.Rows[a]["Or1"].ToString() == "-") && (DT.Rows[a]["Or2"].ToString() == "-"))
                    {
                        // Single quotes in values are doubled, so O'Brien is written as
                        // 'O''Brien'.
                        SQLbuilder = SQLbuilder + "DELETE FROM " + DT.Rows[a]["TableName"].ToString() + " WHERE " + DT.Rows[a]["FieldListID"] + " = '" + DT.Rows[a]["Criteria"].ToString().Replace("'", "''") + "';\n";
                    }
                    if (!string.IsNullOrEmpty(DT.Rows[a]["Criteria"].ToString()) && !(DT.Rows[a]["Or1"].ToString() == "-") && (DT.Rows[a]["Or2"].ToString() == "-"))
                    {
                        SQLbuilder = SQLbuilder + "DELETE FROM " + DT.Rows[a]["TableName"].ToString() + " WHERE " + DT.Rows[a]["FieldListID"] + " = '" + DT.Rows[a]["Criteria"].ToString().Replace("'", "''") + "'\n OR " +
                                                                DT.Rows[a]["FieldListID"] + " = '" + DT.Rows[a]["Or1"].ToString().Replace("'", "''") + "';\n";
                    }
                    if (!string.IsNullOrEmpty(DT.Rows[a]["Criteria"].ToString()) && !(DT.Rows[a]["Or1"].ToString() == "-") && !(DT.Rows[a]["Or2"].ToString() == "-"))
                    {
                        SQLbuilder = SQLbuilder + "DELETE FROM " + DT.Rows[a]["TableName"].ToString() + " WHERE " + DT.Rows[a]["FieldListID"] + " = '" + DT.Rows[a]["Criteria"].ToString().Replace("'", "''") + "'\n OR " +
                                                                DT.Rows[a]["FieldListID"] + " = '" + DT.Rows[a]["Or1"].ToString().Replace("'", "''") + "'\n OR " +
                                                                DT.Rows[a]["FieldListID"] + " = '" + DT.Rows[a]["Or2"].ToString().Replace("'", "''") + "';\n";
                    }
                }
            }

            // The box is overwritten on every call, so hand edits in the SQL tab are lost the next
            // time GenerateSQL runs.
            QueryTypeTexBox.Text = SQLbuilder;

            // For Oracle and MySQL all double quotes are removed and " ." collapses to " ". For
            // example "Orders"."Id" becomes Orders.Id.
            if (UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.Oracle || UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.MySQL)
            {
                QueryTypeTexBox.Text = QueryTypeTexBox.Text.Replace("\"", "").Replace(" .", " ");
            }
        }

        /// <summary>
        /// GenerateSQL calls update_dg itself, so the first call here repeats that work.
        /// </summary>
        private void tabSQL_Selected(object sender, RoutedEventArgs e)
        {
            update_dg();
            GenerateSQL();
        }
        /// <summary>
        /// Regenerating before saving makes the written file match the grid.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            update_dg();
            GenerateSQL();
            SaveScript();
        }
    }
}
