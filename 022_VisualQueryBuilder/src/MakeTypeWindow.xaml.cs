/*
 * Lets the user pick columns from the current data source, set criteria, OR values, sort order and
 * visibility in a grid, and turns that into a SELECT ... INTO statement that creates the table
 * named by selTable. The grid is bound to the DataTable DT, and update_dg tidies its cells
 * whenever the grid is touched. GenerateSQL reads DT together with the FROM part of the SQL passed
 * in and writes the statement into QueryTypeTexBox. btnRun_Click drops any existing table of that
 * name, runs the text piece by piece and then adds a matching TableEntity to the current database
 * so the explorer tree shows it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data;
using System.Data.SqlClient;
using VisualQueryBuilder.Entities;
using VisualQueryBuilder.Windows;
using VisualQueryBuilder.Managers;
using VisualQueryBuilder.Enums;
using VisualQueryBuilder.Controls;
using SyntaxHighlightBox;
using System.Data.Odbc;

namespace VisualQueryBuilder
{
    public partial class MakeTypeWindow : Window
    {
        /// <summary>
        /// Selects which DSManager entry supplies the columns, both for the drop-down here and for
        /// the data-type lookup in btnRun_Click.
        /// </summary>
        int currIndex;
        string _SQL, _selTable;
        /// <summary>
        /// _SQL is the query whose FROM part is reused; _selTable is the name of the table to
        /// create.
        /// </summary>
        string SQLbuilder = string.Empty;
        /// <summary>
        /// Backing store for the grid. FieldListID holds a quoted "Table"."Column" id, TableName is
        /// derived from it by update_dg, Show is matched on the text "True", and Criteria/Or1/Or2
        /// use "-" to mean unset.
        /// </summary>
        DataTable DT = new DataTable();
        TableEntity TE = new TableEntity();
        
        public MakeTypeWindow(string SQL, string selTable)
        {
            InitializeComponent();
            _SQL = SQL;
            _selTable = selTable;
            TE.Name = selTable;
            TE.TableType = "TABLE";
            TE.Id = Guid.NewGuid();
            TE.DataBase = GlobalAccess.MainUserInterface._currentDataBase;
            DT.Columns.Add("FieldListID", typeof(string));
            DT.Columns.Add("TableName", typeof(string));
            DT.Columns.Add("Show", typeof(string));
            DT.Columns.Add("Criteria", typeof(string));
            DT.Columns.Add("Or1", typeof(string));
            DT.Columns.Add("Or2", typeof(string));
            DT.Columns.Add("Sort", typeof(string));
            DataContext = new ViewModelModeler();
            // insert data into the Field Listing drop down
            List<string> fieldList = new List<string>();
            // The empty first entry lets a row have no field; such rows get an empty TableName and
            // are skipped when the SQL is built.
            fieldList.Add(string.Empty); // creates an empty line to select
            foreach (var item in GlobalAccess.MainUserInterface.DSManager[currIndex].Columns)
            {  // goes through each of the columns
                // Wildcard entries are left out, so only real columns can be picked.
                if (item.Name.Contains("*") == false) // if the field name doesn't contain *
                {
                    // Existing double quotes are stripped before the name is re-quoted, so table
                    // Orders and column Id always become "Orders"."Id", the form the dot-splitting
                    // in update_dg and btnRun_Click expects.
                    fieldList.Add("\"" + item.Table.Name.Replace("\"", "") + "\"" + "." + "\"" + item.Name.Replace("\"", "") + "\""); // add the field to the list
                }
            }
            (DataContext as ViewModelModeler).ConvertToFieldListing(fieldList);
            // insert data into the Sort drop down
            List<string> fieldSortList = new List<string>();
            // The sort text is matched with Contains("ASC") / Contains("DESC") in GenerateSQL;
            // "(Not Sorted)" matches neither.
            fieldSortList.Add("(Not Sorted)");
            fieldSortList.Add("ASC");
            fieldSortList.Add("DESC");
            (DataContext as ViewModelModeler).ConvertToSortListing(fieldSortList);
            dg.ItemsSource = DT.DefaultView; // loads the data of the DataTable to the Grid
            // Picks the highlighter registered under the key "VHDL" for the SQL text box.
            this.QueryTypeTexBox.CurrentHighlighter = HighlighterManager.Instance.Highlighters["VHDL"];
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // If the user declines, IsCancel is turned off, so Escape no longer triggers this
            // button.
            if (MessagesManager.Create(MessageType.Ask, "Are you sure you want to close this window ?"))
                this.Close();
            else btnCancel.IsCancel = false;
        }

        /// <summary>
        /// Writes the current editor text, not a fresh build, so callers regenerate first, as
        /// btnSave_Click does. The file is overwritten, not appended.
        /// </summary>
        public void SaveScript()
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.FileName = "script1";
            saveFileDialog.Filter = "Sql files (*.sql)|*.sql|All files (*.*)|*.*|Text documents (*.txt)|*.txt";
            saveFileDialog.DefaultExt = "*.sql";
            if (saveFileDialog.ShowDialog(this) == true)
            {
                StreamWriter textWriter = null;
                try
                {
                    textWriter = new StreamWriter(saveFileDialog.FileName, false);
                    textWriter.Write(this.QueryTypeTexBox.Text);
                    textWriter.Close();
                }
                catch (Exception IOex) when (IOex is IOException || IOex is UnauthorizedAccessException)
                {

                    if (textWriter != null) textWriter.Close();
                    MessagesManager.Create(MessageType.Warning, IOex.Message.ToString());
                }
            }
        }

        private void btnRun_Click(object sender, RoutedEventArgs e)
        {
            // Rebuilds the text from the grid first, so edits made directly in the SQL tab are
            // replaced before running.
            GenerateSQL();
            string singleSQLQueryToExecute = this.QueryTypeTexBox.Text;
            bool exe = true;
            try
            {
                // Drops an existing table of the same name so SELECT INTO can create it again.
                // Failures are ignored, for example when no such table exists yet.
                if (DT.Rows.Count > 0 && !string.IsNullOrWhiteSpace(singleSQLQueryToExecute))
                    GlobalAccess.MainUserInterface._dataManager.ExecuteQuery("DROP TABLE " + _selTable);
            }
            catch (Exception) { }
            if (DT.Rows.Count > 0)
            {
                // Each ';'-separated piece runs as its own command. A trailing semicolon leaves an
                // empty last piece, which takes the "no table to make" branch and suppresses the
                // success message.
                string[] SQLQueryList = this.QueryTypeTexBox.Text.Split(';');
                for (int i = 0; i < SQLQueryList.Length; i++)
                {
                    singleSQLQueryToExecute = SQLQueryList[i].ToString().Replace("\n", "").Trim();
                    if (!string.IsNullOrEmpty(singleSQLQueryToExecute))
                    {
                        try
                        {
                            GlobalAccess.MainUserInterface._dataManager.ExecuteQuery(singleSQLQueryToExecute);
                            try
                            {
                                // Re-setting ItemsSource makes the explorer tree rebuild from the
                                // current database.
                                GlobalAccess.MainUserInterface.dataBaseExplorer.ItemsSource = new DataBaseEntity[] { GlobalAccess.MainUserInterface._currentDataBase };

                                TableEntity tbNew = new TableEntity();
                                tbNew.Name = _selTable;
                                tbNew.TableCatalog = GlobalAccess.MainUserInterface.Tag.ToString();
                                tbNew.TableType = "BASE TABLE";
                                tbNew.DataBase = GlobalAccess.MainUserInterface._currentDataBase;
                                tbNew.DataBase.Tables = GlobalAccess.MainUserInterface._currentDataBase.Tables;
                                if (GlobalAccess.MainUserInterface._currentDataBase.Tables.Where(t => t.Name == tbNew.Name).Count() >= 1)
                                    GlobalAccess.MainUserInterface._currentDataBase.Tables.Remove(tbNew);
                                else
                                {
                                    GlobalAccess.MainUserInterface._currentDataBase.Tables.Add(tbNew);
                                    // This is the entry just added, that is tbNew, which gets a
                                    // column list built from the grid.
                                    TableEntity x = GlobalAccess.MainUserInterface._currentDataBase.Tables[GlobalAccess.MainUserInterface._currentDataBase.Tables.Count - 1];

                                    x.Columns = new List<ColumnEntity>();
                                    // Only rows that have a field and are shown in the SELECT
                                    // become columns, the same rule GenerateSQL uses for the
                                    // select list.
                                    for (int j = 0; j < DT.Rows.Count; j++)
                                        if (!string.IsNullOrEmpty(DT.Rows[j]["TableName"].ToString()))
                                            if (string.IsNullOrEmpty(DT.Rows[j]["Show"].ToString()) || DT.Rows[j]["Show"].ToString().Contains("True"))
                                            {
                                                ColumnEntity newCol = new ColumnEntity();
                                                // Takes the part after the dot, without quotes:
                                                // "Orders"."Id" gives Id.
                                                newCol.Name = DT.Rows[j]["FieldListID"].ToString().Split('.')[1].Replace("\"", ""); ;
                                                // The data type is copied from the source column
                                                // with the same table and column name. First()
                                                // throws if none matches, which ends in the catch
                                                // below and returns without the success message.
                                                newCol.DataType = GlobalAccess.MainUserInterface.DSManager[currIndex].Columns.Where(col => col.Name == newCol.Name &&
                                                    col.Table.Name == DT.Rows[j]["FieldListID"].ToString().Split('.')[0].Replace("\"", "")).First().DataType;
                                                newCol.Id = Guid.NewGuid();
                                                newCol.IsForeignKey = false;
                                                newCol.IsNullable = false;
                                                newCol.IsPrimaryKey = false;
                                                newCol.Table = tbNew;
                                                x.Columns.Add(newCol);
                                            }
                                }
                            }
                            catch (Exception)
                            {
                                MessageWindow msgWnd = new MessageWindow(MessageType.Error);
                                msgWnd.MessageTextBlock.Text = "The table could not be added to the table tree - you may want to reload the tree";
                                msgWnd.ShowDialog();
                                // Returning here stops the remaining pieces, and the window stays
                                // open.
                                return;
                            }
                        }
                        catch (Exception Ex)
                        {
                            MessagesManager.Create(MessageType.Warning, Ex.Message.ToString());
                            // A failed piece is reported, but the loop goes on with the next one;
                            // exe only blocks the success message and the close.
                            exe = false;
                        }
                    }
                    else
                    {
                        MessagesManager.Create(MessageType.Warning, "There's no table to make");
                        exe = false;
                    }
                }
                // can execute message only if there's some sql to execute
                if (exe)
                {
                    MessagesManager.Create(MessageType.Congratulation, "Making of table was successful");
                    this.Close();
                }
            }
            else
                MessagesManager.Create(MessageType.Warning, "The list of fields is empty");

        }



        #region Update DataGrid empty properties

        /// <summary>
        /// Normalises every row in place: TableName is refilled from FieldListID, and empty or
        /// reset cells get the placeholder text "Enter criteria here..." or "-". Running it again
        /// on a tidied row changes nothing, so the many grid events below can all call it.
        /// </summary>
        private void update_dg()
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                // Keeps the quotes: "Orders"."Id" gives "Orders". With no field chosen the value
                // is empty, which marks the row as unused.
                DT.Rows[i]["TableName"] = DT.Rows[i]["FieldListID"].ToString().Split('.')[0];
                // && binds tighter than ||, so a Criteria of "-" is reset even when no field is
                // chosen, while an empty Criteria is reset only when a field is set. Both cases
                // also reset the two OR cells.
                if (DT.Rows[i]["Criteria"].ToString() == "-" || string.IsNullOrEmpty(DT.Rows[i]["Criteria"].ToString()) && !string.IsNullOrEmpty(DT.Rows[i]["FieldListID"].ToString()))
                {
                    DT.Rows[i]["Criteria"] = "Enter criteria here...";
                    DT.Rows[i]["Or1"] = "-";
                    DT.Rows[i]["Or2"] = "-";
                }
                // A cell holding only the character with code 8 is treated as cleared and gets its
                // placeholder back.
                if (DT.Rows[i]["Criteria"].ToString().Length == 1 && !string.IsNullOrEmpty(DT.Rows[i]["FieldListID"].ToString()))
                {
                    if (Convert.ToChar(DT.Rows[i]["Criteria"].ToString()) == (char)8) 
                        DT.Rows[i]["Criteria"] = "Enter criteria here...";
                }
                if (DT.Rows[i]["Or1"].ToString().Length == 1 && !string.IsNullOrEmpty(DT.Rows[i]["FieldListID"].ToString()))
                {
                    if (Convert.ToChar(DT.Rows[i]["Or1"].ToString()) == (char)8) 
                        DT.Rows[i]["Or1"] = "-";
                }
                if (DT.Rows[i]["Or2"].ToString().Length == 1 && !string.IsNullOrEmpty(DT.Rows[i]["FieldListID"].ToString()))
                {
                    if (Convert.ToChar(DT.Rows[i]["Or2"].ToString()) == (char)8) 
                        DT.Rows[i]["Or2"] = "-";
                }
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
        /// Each of these grid events re-tidies the whole table, so placeholders and TableName stay
        /// current however the user edits.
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
        /// Builds "SELECT fields INTO "table" FROM ... WHERE ... ORDER BY ...". If _SQL has no "\n
        /// FROM ", the text box is left empty.
        /// </summary>
        private void GenerateSQL()
        {
            update_dg();
            this.QueryTypeTexBox.Text = string.Empty;
            string strFrom = string.Empty, strWhere = "\nWHERE", strOrderBy = string.Empty;
            string fromClause = String.Empty;
            if (_SQL.IndexOf("\n FROM ") != -1)
            {
                string subSQL = _SQL.Substring(_SQL.IndexOf("\n FROM "));
                // Newlines are removed and one is put back before each JOIN, so each join starts
                // on its own line.
                string SQL = subSQL.Replace("\n", "").Replace(" INNER JOIN ", "\n INNER JOIN ").Replace(" FULL JOIN ", "\n FULL JOIN ").Replace(" LEFT JOIN ", "\n LEFT JOIN ").Replace(" RIGHT JOIN ", "\n RIGHT JOIN ");
                // The match and the cut are both case-insensitive, so a lowercase " where " is
                // cut as well.
                if (SQL.ToUpper().Contains(" WHERE ")) SQL = SQL.Substring(0, SQL.ToUpper().IndexOf(" WHERE "));
                for (int i = 0; i < DT.Rows.Count; i++)
                    if (!string.IsNullOrEmpty(DT.Rows[i]["TableName"].ToString()))
                        if (string.IsNullOrEmpty(DT.Rows[i]["Show"].ToString()) || DT.Rows[i]["Show"].ToString().Contains("True"))
                            strFrom += DT.Rows[i]["FieldListID"].ToString().ToUpper() + ",";
                if (!string.IsNullOrEmpty(strFrom)) strFrom = "  SELECT " + strFrom.Substring(0, strFrom.Length - 1) + "\n";
                // Each row with a real criterion adds an AND term. Or1 and Or2 add grouped OR
                // terms on the same field, and Or2 counts only when Or1 is filled as well. Single
                // quotes are doubled, so O'Neil is written as 'O''Neil'.
                for (int i = 0; i < DT.Rows.Count; i++)
                {
                    if (!string.IsNullOrEmpty(DT.Rows[i]["TableName"].ToString()))
                    {

                        //skrivanie kriterii
                        if (!string.IsNullOrEmpty(DT.Rows[i]["Criteria"].ToString()) &&
                            !DT.Rows[i]["Criteria"].ToString().Contains("Enter criteria here...") &&
                            DT.Rows[i]["Or1"].ToString() == "-" && DT.Rows[i]["Or2"].ToString() == "-")
                        {
                            strWhere += "\n  AND " + DT.Rows[i]["FieldListID"] + " = '" + DT.Rows[i]["Criteria"].ToString().Replace("'", "''") + "'";
                        }
                        if (!string.IsNullOrEmpty(DT.Rows[i]["Criteria"].ToString()) &&
                            !DT.Rows[i]["Criteria"].ToString().Contains("Enter criteria here...") &&
                            DT.Rows[i]["Or1"].ToString() != "-" && DT.Rows[i]["Or2"].ToString() == "-")
                        {
                            // The OR terms are grouped in parentheses with the criterion of the
                            // same row, so they do not mix with other rows.
                            strWhere += "\n  AND (" + DT.Rows[i]["FieldListID"] + " = '" + DT.Rows[i]["Criteria"].ToString().Replace("'", "''") + "'";
                            strWhere += "\n  OR " + DT.Rows[i]["FieldListID"] + " = '" + DT.Rows[i]["Or1"].ToString().Replace("'", "''") + "')";
                        }
                        if (!string.IsNullOrEmpty(DT.Rows[i]["Criteria"].ToString()) &&
                            !DT.Rows[i]["Criteria"].ToString().Contains("Enter criteria here...") &&
                            DT.Rows[i]["Or1"].ToString() != "-" && DT.Rows[i]["Or2"].ToString() != "-")
                        {
                            strWhere += "\n  AND (" + DT.Rows[i]["FieldListID"] + " = '" + DT.Rows[i]["Criteria"].ToString().Replace("'", "''") + "'";
                            strWhere += "\n  OR " + DT.Rows[i]["FieldListID"] + " = '" + DT.Rows[i]["Or1"].ToString().Replace("'", "''") + "'";
                            strWhere += "\n  OR " + DT.Rows[i]["FieldListID"] + " = '" + DT.Rows[i]["Or2"].ToString().Replace("'", "''") + "')";
                        }
                    }
                    // skrivanie sortovania
                    if (DT.Rows[i]["Sort"].ToString().Contains("ASC"))
                        strOrderBy += DT.Rows[i]["FieldListID"] + " ASC, ";
                    else if (DT.Rows[i]["Sort"].ToString().Contains("DESC"))
                        strOrderBy += DT.Rows[i]["FieldListID"] + " DESC, ";
                }

                if (!string.IsNullOrEmpty(strOrderBy))
                    strOrderBy = "\n  ORDER BY " + strOrderBy.Substring(0, strOrderBy.Length - 2);

                // strWhere starts as "\nWHERE" and each term begins with "\n  AND ", so "\nWHERE\n
                // AND x = '1'" becomes "\n  WHERE x = '1'". If no term was added, the clause is
                // dropped.
                if (strWhere == "\nWHERE")
                    strWhere = "";
                else strWhere = strWhere.Replace("WHERE\n  AND ", "  WHERE ");
                if (!string.IsNullOrEmpty(strFrom) && !string.IsNullOrEmpty(SQL))
                    this.QueryTypeTexBox.Text = strFrom + "  INTO " + "\"" + _selTable + "\"" + "\n " + SQL + strWhere + strOrderBy;
                // For Oracle and MySQL all double quotes are removed and " ." is replaced with a
                // space.
                if (UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.Oracle || UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.MySQL)
                    this.QueryTypeTexBox.Text = this.QueryTypeTexBox.Text.Replace("\"", "").Replace(" .", " ");
            }
        }

        #endregion

        private void tabSQL_Selected(object sender, RoutedEventArgs e)
        {
            // GenerateSQL also calls update_dg, so the SQL tab always shows text built from the
            // tidied grid.
            update_dg();
            GenerateSQL();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            update_dg();
            // Regenerates first so the saved file matches the grid.
            GenerateSQL();
            SaveScript();
        }

    }

}
