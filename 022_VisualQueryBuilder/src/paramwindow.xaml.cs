/*
 * Builds a parameterised SELECT from a grid and hands it to the main interface's query text box.
 * Each grid row picks a "table"."column" field from the main interface's selected columns, whether
 * it is shown, a parameter name with up to two OR alternatives, and a sort direction. GenerateSQL
 * keeps the FROM and JOIN part of the query passed to the constructor and drops any WHERE from it.
 * It then adds a new column list, a WHERE of '[name]' placeholders and an ORDER BY. Every grid
 * event runs update_dg, which normalizes the cells and copies the current text to the main
 * interface.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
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
	public partial class ParamWindow : Window
    {
        /// <summary>
        /// The grid's data source with seven string columns. update_dg and GenerateSQL read them by
        /// name.
        /// </summary>
        DataTable DT = new DataTable();

        /// <summary>
        /// The query from the constructor. GenerateSQL takes its FROM part from this text.
        /// </summary>
        string _SQL;
        string _selTable;
       
        public ParamWindow(string SQL, string selTable)
        {
            InitializeComponent();
            _SQL = SQL;
            _selTable = selTable;

            DT.Columns.Add("FieldListID", typeof(string));
            DT.Columns.Add("TableName", typeof(string));
            DT.Columns.Add("Show", typeof(string));
            DT.Columns.Add("Criteria", typeof(string));
            DT.Columns.Add("Or1", typeof(string));
            DT.Columns.Add("Or2", typeof(string));
            DT.Columns.Add("Sort", typeof(string));


            // For menu-item listings
            this.DataContext = new ViewModelModeler();
            List<string> words = new List<string>();
            int currIndex = 0;
            // The first entry is empty, so the field list offers a blank choice. A row set to it
            // has an empty TableName and adds nothing to the SELECT or WHERE.
            words.Add(string.Empty);
            foreach (ColumnEntity column in GlobalAccess.MainUserInterface.DSManager[currIndex].SelectedColumns)
            {
                // Star columns are left out. A table alias is used when one is set, so table
                // Orders with alias o and column Id gives "o"."Id".
                if (column.Name.Contains("*") == false)
                {
                    if (string.IsNullOrEmpty(column.Table.TableAlias))
                    {
                        words.Add("\"" + column.Table.Name.Replace("\"", "") + "\".\"" + column.Name.Replace("\"", "") + "\"");
                    }
                    else
                    {
                        words.Add("\"" + column.Table.TableAlias.Replace("\"", "") + "\".\"" + column.Name.Replace("\"", "") + "\"");
                    }
                }
            }
            (this.DataContext as ViewModelModeler).ConvertToFieldListing(words);

            // GenerateSQL matches these with Contains("ASC") and Contains("DESC"), so "(Not
            // Sorted)" adds no ORDER BY entry.
            List<string> Sortxws = new List<string>();
            Sortxws.Add("(Not Sorted)");
            Sortxws.Add("ASC");
            Sortxws.Add("DESC");
            (this.DataContext as ViewModelModeler).ConvertToSortListing(Sortxws);

            //Binding the view's data to dt table's data.
            dg.ItemsSource = DT.DefaultView;

            QueryTypeTexBox.CurrentHighlighter = HighlighterManager.Instance.Highlighters["VHDL"];
		}

        /// <summary>
        /// After confirmation, the main interface regenerates its SQL before this window closes. If
        /// the user refuses, IsCancel is cleared.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (MessagesManager.Create(MessageType.Ask, "Are you sure you want to close this window ?") == true)
            {
                GlobalAccess.MainUserInterface.GenerateSQL();
                this.Close();
            }
            else
            {
                btnCancel.IsCancel = false;
            }
        }

		/// <summary>
		/// Writes the current text and overwrites an existing file. An IOException or
		/// UnauthorizedAccessException is shown as a warning instead of being thrown.
		/// </summary>
		public void SaveScript()
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();

			saveFileDialog.FileName = "script1";
			saveFileDialog.Filter = "Sql files (*.sql)|*.sql|All files (*.*)|*.*|Text documents (*.txt)|*.txt";
			saveFileDialog.DefaultExt = "*.sql";


			if (saveFileDialog.ShowDialog(this).Value)
			{
				StreamWriter streamWriter = null;

				try
				{
					streamWriter = new StreamWriter(saveFileDialog.FileName, false);
					streamWriter.Write(QueryTypeTexBox.Text);
					streamWriter.Close();
				}
				catch (IOException ex)
				{
					if (streamWriter != null)
					{
						streamWriter.Close();
					}

					MessagesManager.Create(MessageType.Warning, ex.Message.ToString());
				}
				catch (UnauthorizedAccessException ex)
				{
					MessagesManager.Create(MessageType.Warning, ex.Message.ToString());
				}
			}
		}

        /// <summary>
        /// Nothing runs against the database here. The text is regenerated, copied into the main
        /// interface's query box, and the window closes. The text stays empty when no row is shown
        /// or the source query has no "\n FROM ".
        /// </summary>
        private void btnRun_Click(object sender, RoutedEventArgs e)
        {
            GenerateSQL();
            string _query = QueryTypeTexBox.Text;

            if (DT.Rows.Count > 0)
            {
                if (!string.IsNullOrEmpty(_query))
                {
                    GlobalAccess.MainUserInterface.queryText.Text = QueryTypeTexBox.Text;
                    this.Close();
                }
                else
                {
                    MessagesManager.Create(MessageType.Warning, "There's no parametric query to run");
                }
            }
            else
            {
                MessagesManager.Create(MessageType.Warning, "The list of fields is empty");
            }
        }

        /// <summary>
        /// Same normalization as the delete window, but keyed on FieldListID, with "[enter
        /// parameter]" as the placeholder and no star branch, because star columns are never
        /// offered.
        /// </summary>
        private void update_dg()
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                DT.Rows[i]["TableName"] = DT.Rows[i]["FieldListID"].ToString().Split('.')[0];

                if (DT.Rows[i]["Criteria"].ToString() == "-" || (string.IsNullOrEmpty(DT.Rows[i]["Criteria"].ToString()) && !string.IsNullOrEmpty(DT.Rows[i]["FieldListID"].ToString())))
                {
                    DT.Rows[i]["Criteria"] = "[enter parameter]";
                    DT.Rows[i]["Or1"] = "-";
                    DT.Rows[i]["Or2"] = "-";
                }
                if (DT.Rows[i]["Criteria"].ToString().Length == 1 && !string.IsNullOrEmpty(DT.Rows[i]["FieldListID"].ToString()))
                {
                    if (Convert.ToChar(DT.Rows[i]["Criteria"].ToString()) == '\b')
                    {
                        DT.Rows[i]["Criteria"] = "[enter parameter]";
                    }
                }
                if (DT.Rows[i]["Or1"].ToString().Length == 1 && !string.IsNullOrEmpty(DT.Rows[i]["FieldListID"].ToString()))
                {
                    if (Convert.ToChar(DT.Rows[i]["Or1"].ToString()) == '\b')
                    {
                        DT.Rows[i]["Or1"] = "-";
                    }
                }
                if (DT.Rows[i]["Or2"].ToString().Length == 1 && !string.IsNullOrEmpty(DT.Rows[i]["FieldListID"].ToString()))
                {
                    if (Convert.ToChar(DT.Rows[i]["Or2"].ToString()) == '\b')
                    {
                        DT.Rows[i]["Or2"] = "-";
                    }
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
            // Copies the text as GenerateSQL last left it, since this method does not regenerate.
            // GenerateSQL calls update_dg before writing new text, which is why btnRun_Click
            // copies again afterwards.
            GlobalAccess.MainUserInterface.queryText.Text = QueryTypeTexBox.Text;
        }

        /// <summary>
        /// This and each grid handler below only re-run update_dg.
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
        /// Clears the text and rebuilds it from the FROM part of _SQL plus the grid rows. If _SQL
        /// has no "\n FROM ", the text stays empty.
        /// </summary>
        private void GenerateSQL()
        {
            update_dg();
            QueryTypeTexBox.Text = string.Empty;
            string SQLSelect = string.Empty; ;
            string SQLWhere = "\nWHERE";
            string SQLOrderBy = string.Empty;


            string _SQL2 = string.Empty;
            if (_SQL.IndexOf("\n FROM ") != -1)
            {
                string _selFullNameTable = _SQL.Substring(_SQL.IndexOf("\n FROM "));

                // Newlines are removed and each join is then placed on its own line. For example
                // "\n FROM A INNER JOIN B ON x" becomes " FROM A\n INNER JOIN B ON x".
                _SQL2 = _selFullNameTable.Replace("\n", "").Replace(" INNER JOIN ", "\n INNER JOIN ").Replace(" FULL JOIN ", "\n FULL JOIN ").Replace(" LEFT JOIN ", "\n LEFT JOIN ").Replace(" RIGHT JOIN ", "\n RIGHT JOIN ");

                //Where
                if (_SQL2.ToUpper().Contains(" WHERE "))
                {
                    // Cuts at the first " WHERE " regardless of case, which also drops anything
                    // after it, such as an existing ORDER BY.
                    _SQL2 = _SQL2.Substring(0, _SQL2.IndexOf(" WHERE ", StringComparison.OrdinalIgnoreCase));
                }

                for (int a = 0; a < DT.Rows.Count; a++)
                {
                    if (!string.IsNullOrEmpty(DT.Rows[a]["TableName"].ToString()))
                    {
                        // A row is listed when Show is empty or contains "True". Fields are
                        // uppercased, so "o"."Id" becomes "O"."ID".
                        if (string.IsNullOrEmpty(DT.Rows[a]["Show"].ToString()) || DT.Rows[a]["Show"].ToString().Contains("True"))
                        {
                            SQLSelect = SQLSelect + DT.Rows[a]["FieldListID"].ToString().ToUpper() + ",";
                        }
                    }
                }
                if (!string.IsNullOrEmpty(SQLSelect))
                {
                    // Removes the trailing comma and adds the SELECT keyword.
                    SQLSelect = "  SELECT " + SQLSelect.Substring(0, SQLSelect.Length - 1) + "\n";
                }

                for (int a = 0; a < DT.Rows.Count; a++)
                {
                    if (!string.IsNullOrEmpty(DT.Rows[a]["TableName"].ToString()))
                    {
                        // Rows still holding the placeholder are skipped. Spaces in names become
                        // underscores, so "order id" gives '[order_id]'. The OR forms are wrapped
                        // in parentheses so each stays one AND term.
                        if (!string.IsNullOrEmpty(DT.Rows[a]["Criteria"].ToString()) && !DT.Rows[a]["Criteria"].ToString().Contains("[enter parameter]") && (DT.Rows[a]["Or1"].ToString() == "-") && (DT.Rows[a]["Or2"].ToString() == "-"))
                        {
                            SQLWhere = SQLWhere + "\n  AND " + DT.Rows[a]["FieldListID"] + " = '[" + DT.Rows[a]["Criteria"].ToString().Replace(" ", "_") + "]'";
                        }
                        if (!string.IsNullOrEmpty(DT.Rows[a]["Criteria"].ToString()) && !DT.Rows[a]["Criteria"].ToString().Contains("[enter parameter]") && !(DT.Rows[a]["Or1"].ToString() == "-") && (DT.Rows[a]["Or2"].ToString() == "-"))
                        {
                            SQLWhere = SQLWhere + "\n  AND (" + DT.Rows[a]["FieldListID"] + " = '[" + DT.Rows[a]["Criteria"].ToString().Replace(" ", "_") + "]'" +
                                                        "\n  OR " + DT.Rows[a]["FieldListID"] + " = '[" + DT.Rows[a]["Or1"].ToString().Replace(" ", "_") + "]')";
                        }
                        if (!string.IsNullOrEmpty(DT.Rows[a]["Criteria"].ToString()) && !DT.Rows[a]["Criteria"].ToString().Contains("[enter parameter]") && !(DT.Rows[a]["Or1"].ToString() == "-") && !(DT.Rows[a]["Or2"].ToString() == "-"))
                        {
                            SQLWhere = SQLWhere + "\n  AND (" + DT.Rows[a]["FieldListID"] + " = '[" + DT.Rows[a]["Criteria"].ToString().Replace(" ", "_") + "]'" +
                                                        "\n  OR " + DT.Rows[a]["FieldListID"] + " = '[" + DT.Rows[a]["Or1"].ToString().Replace(" ", "_") + "]'" +
                                                        "\n  OR " + DT.Rows[a]["FieldListID"] + " = '[" + DT.Rows[a]["Or2"].ToString().Replace(" ", "_") + "]')";
                        }
                    }

                    // This sits outside the TableName check; any row with a field whose Sort text
                    // contains ASC or DESC adds an ORDER BY entry.
                    if (!string.IsNullOrEmpty(DT.Rows[a]["FieldListID"].ToString()) && DT.Rows[a]["Sort"].ToString().Contains("ASC"))
                    {
                        SQLOrderBy = SQLOrderBy + DT.Rows[a]["FieldListID"] + " ASC, ";
                    }
                    else if (!string.IsNullOrEmpty(DT.Rows[a]["FieldListID"].ToString()) && DT.Rows[a]["Sort"].ToString().Contains("DESC"))
                    {
                        SQLOrderBy = SQLOrderBy + DT.Rows[a]["FieldListID"] + " DESC, ";
                    }
                }
                
                if (!string.IsNullOrEmpty(SQLOrderBy))
                {
                    // Removes the trailing ", ", so "X ASC, Y DESC, " becomes "\n  ORDER BY X ASC,
                    // Y DESC".
                    SQLOrderBy = "\n  ORDER BY " + SQLOrderBy.Substring(0, SQLOrderBy.Length - 2);
                }
                
                // Without criteria the WHERE is dropped. Otherwise the first AND becomes WHERE:
                // "\nWHERE\n  AND a = '[p]'" becomes "\n  WHERE a = '[p]'". Doubled brackets are
                // collapsed so a name typed as [p] gives '[p]'.
                if (SQLWhere == "\nWHERE")
                {
                    SQLWhere = string.Empty;
                }
                else
                {
                    SQLWhere = SQLWhere.Replace("WHERE\n  AND ", "  WHERE ").Replace("[[","[").Replace("]]","]");
                }

                // Text is set only when there is both a column list and a FROM part. Otherwise the
                // box stays empty.
                if (!string.IsNullOrEmpty(SQLSelect) && !string.IsNullOrEmpty(_SQL2))
                {
                    QueryTypeTexBox.Text = SQLSelect + " " + _SQL2 + SQLWhere + SQLOrderBy;
                }
                // For Oracle and MySQL, quotes are stripped the same way as in the delete window.
                if (UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.Oracle || UcVisualQueryBuilder.Connection.ConnectionType == ConnectionType.MySQL)
                {
                    QueryTypeTexBox.Text = QueryTypeTexBox.Text.Replace("\"", "").Replace(" .", " ");
                }
            }

        }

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
