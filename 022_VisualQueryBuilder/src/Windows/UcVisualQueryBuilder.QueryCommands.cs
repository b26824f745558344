namespace VisualQueryBuilder.Windows
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Controls;
    using DesignerItems;
    using Entities;
    using Enums;
    using Managers;
    using Microsoft.Win32;
    using Properties;
    using SqlQueryParser;
    using PRIVARA.Constants;
    using ConnectionType = VisualQueryBuilder.Enums.ConnectionType;
    /// <summary>
    /// Interaction logic for UcVisualQueryBuilder.xaml
    /// </summary>
    public partial class UcVisualQueryBuilder
    {
        /// <summary>
        /// Generates an SQL Crosstab statement based on the current selection of fields and group by setting.
        /// </summary>
        private void GenerateCrosstab()
        {
            try
            {
                var currIndex = GetSelectedTabItemIndex("Query Designer");
                if (currIndex == -1) return;
                //if one query is in parsing status then no sql can be generated
                if (!_isCurrentlyParsingSql && !LoadingIsInProgress)
                {
                    // SqlOut keeps its previous value while parsing or loading is in progress, so
                    // the editor is rewritten with the last generated SQL.
                    SqlOut = QueryBuilder.BuildQueryCrosstab(DSManager[currIndex], DSManager[currIndex].QueryFieldRecords, queryText.Text, SelTable);
                }
                queryText.Text = SqlOut;
            }
            catch (Exception)
            {
            }
        }

        private void GenerateDelete()
        {
            try
            {
                var currIndex = GetSelectedTabItemIndex("Query Designer");
                if (currIndex == -1) return;
                //if one query is in parsing status then no sql can be generated
                if (!_isCurrentlyParsingSql && !LoadingIsInProgress)
                {
                    SqlOut = QueryBuilder.BuildQueryDelete(DSManager[currIndex], DSManager[currIndex].QueryFieldRecords, this.groupRecords.IsChecked.Value);
                }
                queryText.Text = SqlOut;
            }
            catch (Exception)
            {
            }
        }
        private void GenerateAppend(string selTable)
        {
            try
            {
                var currIndex = 0;
                if (currIndex == -1) return;
                // The list starts with an empty entry, so the append target box always offers a
                // blank choice.
                List<string> appendList = new List<string>(new string[] { "" });
                foreach (TableEntity table in _currentDataBase.Tables)
                {
                    foreach (ColumnEntity column in table.Columns)
                    {
                            // Only columns of the selected table are offered, and wildcard columns
                            // are left out.
                            if (selTable == table.Name && !column.Name.Contains("*"))
                                appendList.Add("\"" + table.Name.Replace("\"", "") + "\".\"" + column.Name + "\"");
                    }
                }
                ComboBox_AppendTo.ItemsSource = appendList;
                if (!_isCurrentlyParsingSql && !LoadingIsInProgress)
                {
                    SqlOut = QueryBuilder.BuildQueryAppend(DSManager[currIndex], DSManager[currIndex].QueryFieldRecords, queryText.Text, selTable);
                }
                queryText.Text = SqlOut;
            }
            catch (Exception)
            {
            }
        }
        private void GenerateUpdate()
        {
            try
            {
                var currIndex = 0;
                if (currIndex == -1) return;
                //if one query is in parsing status then no sql can be generated
                if (!_isCurrentlyParsingSql && !LoadingIsInProgress)
                {
                    SqlOut = QueryBuilder.BuildQueryUpdate(DSManager[currIndex], DSManager[currIndex].QueryFieldRecords, this.groupRecords.IsChecked.Value);
                }
                queryText.Text = SqlOut;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Generates an SQL statement based on the current selection of the fields.
        /// </summary>
        public void GenerateSQL()
        {
            // The query type is taken from the fields header text, and only the first matching
            // type is generated.
            if (this.SelectedFieldsHeader.Contains("Select Query"))
                GenerateSelect();
            else if (this.SelectedFieldsHeader.Contains("Make Table Query"))
                GenerateMake(SelTable);
            else if (this.SelectedFieldsHeader.Contains("Crosstab Query"))
                GenerateCrosstab();
            else if (this.SelectedFieldsHeader.Contains("Delete Query"))
                GenerateDelete();
            else if (this.SelectedFieldsHeader.Contains("Append Query"))
                GenerateAppend(SelTable);
            else if (this.SelectedFieldsHeader.Contains("Update Query"))
                GenerateUpdate();
            // Every pair of double quotes is removed from the generated text, including empty
            // quoted names left by the builders.
            queryText.Text = queryText.Text.Replace("\"\"", "");
        }

        public void SendQuery(string qq)
        {
            queryText.Text = qq;
        }

        private void ParseSQL()
        {
            if (queryText.Text.Trim() != "")
            {
                var currIndex = 0;
                // This flag stops the Generate methods from rebuilding SQL while the parse result
                // is being applied to the designer.
                _isCurrentlyParsingSql = true;
                // The designer's relations, columns and tables are cleared before parsing, so they
                // are rebuilt from the text alone.
                DSManager[currIndex].Relations.Clear();
                DSManager[currIndex].Columns.Clear();
                DSManager[currIndex].Tables.Clear();
                try 
                {
                    ParserResult fields = QueryParser.ParseSql(queryText.Text, _dataManager.ConnectionModel.ConnectionType, DSManager[currIndex], _currentDataBase);
                    // The parsed fields are stored in the manager and shown in the grid as the
                    // same list.
                    queryFields.ItemsSource = DSManager[currIndex].QueryFieldRecords = fields.Fields;
                    groupRecords.IsChecked = fields.GroupRecords;
                }
                catch (Exception ex)
                {
                    MessagesManager.Create(MessageType.Error, "An error occured while parsing the SQL statement.", ex);
                }
                GC.Collect();
                _isCurrentlyParsingSql = false;
            }
        }
        private void ExecQuery(string outputGrid)
        {
            if (string.IsNullOrEmpty(queryText.Text)) return;
            if (!string.IsNullOrEmpty(QueryBuilder.Error))
            {
                MessagesManager.Create(MessageType.Error, QueryBuilder.Error, string.Empty);
            }
            else
            {
                string query = queryText.Text; 
                // Bracketed parameters are only prompted for outside the pivot pass, because the
                // pivot SQL itself uses brackets for its generated column names.
                if (queryText.Text.Contains('[') && queryText.Text.Contains(']') && outputGrid != "PIVOT")
                {
                    // The two-statement pivot form is recognised by its first statement, which
                    // selects the distinct column headers wrapped in brackets.
                    if (!queryText.Text.Contains(" PIVOT (") && !queryText.Text.Contains("SELECT DISTINCT ('[' + CAST("))
                    {
                        string queryItem = String.Empty;
                        // Splitting on '[' leaves each parameter name at the start of a piece, up
                        // to its ']'. For "a = '[City]' and b = '[Year]'", the pieces after the
                        // first start with "City]" and "Year]".
                        foreach (string ch in queryText.Text.Split('[').ToList())
                        {
                            if (ch.Contains(']'))
                            {
                                queryItem = ch.Substring(0, ch.IndexOf(']'));
                                // Names of two characters or fewer after trimming are passed over
                                // without a prompt. "[ab]" is skipped and "[abc]" is asked for.
                                if (queryItem.Trim().Length > 2)
                                {
                                    ParamEntryWindow pew = new ParamEntryWindow("[" + queryItem + "]");
                                    pew.ShowDialog();
                                    // Only the quoted form '[name]' is replaced, so a bracketed
                                    // name written without quotes stays in the query text as it
                                    // is.
                                    query = query.Replace("'[" + queryItem + "]'", pew._paramSelection + " ");
                                    // The replacement is made before the cancel check, but on
                                    // cancel the method returns before anything runs, so the
                                    // partly filled query is dropped.
                                    if (pew._isCancelled) return;
                                }
                            }
                        }
                    }
                    else if (queryText.Text.Contains("SELECT DISTINCT ('[' + CAST("))
                    {
                        // The full two-statement text is kept in PivotSql. Only the first
                        // statement runs now, and GoToGridPage later builds the second statement
                        // from its result.
                        PivotSql = queryText.Text;
                        queryText.Text = PivotSql.Split(';')[0];
                        ExecQuery("PIVOT");
                        return;
                    }
                }
                // This flag disables the run, print, save-workspace and reset commands through
                // their CanExecute handlers until the finally block in LoadingWorker clears it.
                _queryIsInProgress = true;
                this.Cursor = Cursors.Wait;
                busy_indicator.Visibility = Visibility.Visible;
                // The previous result is cleared before the new query starts, so paging never
                // mixes rows from two runs.
                _currentData.Clear();
                _currentData.Reset();
                if (this.SelectedFieldsHeader.Contains("Select Query") || this.SelectedFieldsHeader.Contains("Crosstab Query"))
                {
                    if (outputGrid == "MAIN")
                    {
                        // For select and crosstab queries the output area is toggled here and
                        // toggled again in the finally block of LoadingWorker.
                        SwitchOutput_Executed(null, null);
                    }
                }
                // The load runs on a background thread, and LoadingWorker marshals its UI work
                // back onto the dispatcher thread through Invoke.
                new Thread(() =>
                {
                    LoadingWorker(outputGrid, query);
                }) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// This rewrites Oracle SELECT statements that contain "table.*" into explicit column lists
        /// taken from the designer's columns. All other connection types only get newlines
        /// flattened and semicolons removed.
        /// </summary>
        private string OracleOLE_adapter(int currIndex, string query)
        {
            // Newlines are turned into spaces so that the " FROM " search below also finds a FROM
            // that starts a new line.
            query = query.Replace('\n', ' ').Replace(";", "").Trim();
            //9i & 11g had a bug whereby asterisk with a table alias didn't work in a sub query
            //this translates the query to expand the asterisk using the source table syntax
            if (Connection.ConnectionType == ConnectionType.Oracle && query.Contains(',') && query.Contains(".*")
                && query.Substring(0, 6).ToUpper().Trim() == "SELECT")
            {
                string fromClause = query.Substring(query.ToUpper().IndexOf(" FROM "));
                // The column list is upper-cased here, so tPrefix is compared in upper case
                // against column.Table.Name.
                string[] columnArray = query.ToUpper().Substring(6, query.ToUpper().IndexOf(" FROM ") - 5).Trim().Split(',');
                query = string.Empty;
                for (int i = 0; i < columnArray.Count(); i++)
                {
                    if (columnArray[i].Contains(".*"))
                    {
                        // The login schema prefix is stripped, so "SCOTT.EMP.*" and "EMP.*" both
                        // match the table name EMP when the login is scott.
                        var tPrefix = columnArray[i].Replace(".*", "").Replace(Connection.Login.ToUpper() + ".", "").Trim();
                        columnArray[i] = string.Empty;
                        DSManager[currIndex].Columns.ToList().ForEach(
                            column => { if (tPrefix == column.Table.Name) columnArray[i] += column.Table.FullName + "." + column.Name + ","; });
                    }
                    else
                    {
                        // A comma is added after each kept item so that the pieces join back
                        // together. The last trailing comma is trimmed below.
                        columnArray[i] += ",";
                    }
                    query += columnArray[i];
                }
                query = "SELECT " + query.TrimEnd(new char[] { ',' }) + fromClause;
            }
            else if (Connection.ConnectionType == ConnectionType.Oracle && query.Contains(".*") && query.ToUpper().Substring(0, 6).Trim() == "SELECT")
            {
                string fromClause = query.Substring(query.ToUpper().IndexOf(" FROM "));
                string tPrefix = query.Substring(6, query.ToUpper().IndexOf(" FROM ") - 5).Replace(".*", "").Replace(Connection.Login.ToUpper() + ".", "").Trim();
                string strArray = string.Empty;
                bool lfound = false;
                 DSManager[currIndex].Columns.ToList().ForEach(
                     column => { if (tPrefix == column.Table.Name) { strArray += column.Table.FullName + "." + column.Name + ","; lfound = true; } });
                 // If no designer column matches the prefix, the query is left unchanged rather
                 // than reduced to an empty column list.
                 if (lfound.Equals(true)) query = "SELECT " + strArray.TrimEnd(new char[] { ',' }) + fromClause;
            }
            return query;
        }

        /// <summary>
        /// Runs the query and fills _currentData. The UI is always restored in the catch or finally
        /// blocks, whatever the outcome.
        /// </summary>
        private void LoadingWorker(string outputGrid, string queryString)
        {
            try
            {
                var currIndex = 0;
                if (currIndex == -1) return;
                string query = String.Empty;
                this.Dispatcher.Invoke(() =>
                {
                    query = OracleOLE_adapter(currIndex, queryString);
                    //hack to stop the returning of byte arrays as this will cause the query results window to freeze
                    DSManager[currIndex].QueryFieldRecords.ToList().ForEach(fr => {
                        if (fr.FieldName.Contains("*") == false && DSManager[currIndex].SelectedColumns.Any(c => c.Name == fr.ColumnName
                                && (c.DataType.Contains("LOB") || c.DataType.Contains("BINARY") || c.DataType.Contains("IMAGE") || c.DataType.Contains("BFILE"))))
                        {
                            // The alias is the part after the last dot. For "dbo.Orders.Photo" it
                            // is "Photo".
                            query = query.Replace(fr.FieldName, "'Byte[] Array' as " + fr.FieldName.Substring(fr.FieldName.LastIndexOf(".") + 1));
                        }
                    });});
                // For SQL Server connections the result of ExecuteQuery is not loaded into
                // _currentData here.
                if(Connection.ConnectionType.Equals(ConnectionType.SqlServer) || Connection.ConnectionType.Equals(ConnectionType.SqlServerDBList))
                    _dataManager.ExecuteQuery(query);
                else
                    _currentData.Load(_dataManager.ExecuteQuery(query));
                // This notifies bindings of CurrentData after the load and before the grid is
                // paged.
                OnPropertyChanged("CurrentData");
                this.Dispatcher.Invoke(() => 
                { 
                    if (this.SelectedFieldsHeader.Contains("Select Query") || this.SelectedFieldsHeader.Contains("Crosstab Query"))
                    {
                        GoToGridPage(1, outputGrid);
                        busy_indicator.Visibility = Visibility.Collapsed;
                        this.Cursor = Cursors.Arrow;
                    }
                    else
                    {
                        busy_indicator.Visibility = Visibility.Collapsed;
                        this.Cursor = Cursors.Arrow;
                        // Non-select queries, such as make-table, append, delete and update, show
                        // a success message instead of a results grid.
                        MessagesManager.Create(MessageType.Congratulation, this.SelectedFieldsHeader + " was executed successfully.", string.Empty);
                    }
                });
            }
            //catches the error where the client's system doesn't have enough memory to handle a massive SQL query
            catch (OutOfMemoryException outEx)
            {
                this.Dispatcher.Invoke(() =>
                {
                    busy_indicator.Visibility = Visibility.Collapsed;
                    this.Cursor = Cursors.Arrow;
                    MessagesManager.Create(MessageType.Error, "It seems your PC doesn't have enough RAM memory to execute this query. Try with a more selective filter and/or with less fields.", outEx);
                });
            }
            catch (Exception ex)
            {
                this.Dispatcher.Invoke(() =>
                {
                    busy_indicator.Visibility = Visibility.Collapsed;
                    this.Cursor = Cursors.Arrow;
                    MessagesManager.Create(MessageType.Warning, "The query did not execute successfully", ex);
                });
            }
            finally
            {
                // The flag is cleared on every path, so the commands become available again even
                // after an error.
                _queryIsInProgress = false;
                this.Dispatcher.Invoke(() =>
                {
                    if (this.SelectedFieldsHeader.Contains("Select Query") || this.SelectedFieldsHeader.Contains("Crosstab Query"))
                    {
                        if (outputGrid == "MAIN")
                        {
                            SwitchOutput_Executed(null, null);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Organizes the data view into pages.
        /// </summary>
        /// <param name="pageNumber">The page number.</param>
        public void GoToGridPage(int pageNumber, string outputGrid)
        {
            if (pageNumber < 1) return;
            // Clone copies the schema only. The rows for the page are imported one by one below.
            var newTable = _currentData.Clone();
            var startIndex = (pageNumber - 1) * PageSize;
            // With a PageSize of 100 and 250 rows, page 3 covers rows 200 to 249. The end index is
            // capped at the row count.
            int endIndex = (startIndex + PageSize >= _currentData.Rows.Count ? _currentData.Rows.Count : (startIndex + PageSize));

            for (int i = startIndex; i < endIndex; i++)
            {
                newTable.ImportRow(_currentData.Rows[i]);
            }
            if (outputGrid == "MAIN")
            {
                dg_queryResults.ItemsSource = newTable.DefaultView;
                tabControl.Visibility = Visibility.Collapsed;
            }
            else if (outputGrid == "PIVOT")
            {
                // For the pivot pass, the first column of every row on this page is joined to form
                // the column list. Only rows on the current page take part.
                dg_queryResults.ItemsSource = newTable.DefaultView;
                String join = String.Empty;
                for (int i = 0; i < dg_queryResults.Items.Count; i++)
                {
                    DataRowView row = (DataRowView)dg_queryResults.Items[i];
                    join += row.Row.ItemArray[0]?.ToString();
                }
                // The joined headers take the place of the marker in the second statement, and the
                // trailing comma this leaves before "))" is removed.
                queryText.Text = PivotSql.Split(';')[1].Replace("[-pivot marker-]", join).Replace(",)) ", ")) ").Trim();
                outputGrid = "MAIN";
                // This runs the completed pivot statement as a normal query. The bracketed headers
                // are not prompted for because the text contains " PIVOT (".
                ExecQuery("MAIN");
            }
            else if (outputGrid == "DBMODEL")
            {
                dg_DBModel.ItemsSource = newTable.DefaultView;
            }
            else if (outputGrid == "DATA100")
            {
                dg_Data100.ItemsSource = newTable.DefaultView;
            }
            else if (outputGrid == "FK")
            {
                dg_FK.ItemsSource = newTable.DefaultView;
            }
            else if (outputGrid == "CONSTRAINTS")
            {
                dg_Constraints.ItemsSource = newTable.DefaultView;
            }
            else if (outputGrid == "INDEX")
            {
                dg_Index.ItemsSource = newTable.DefaultView;
            }
            else if (outputGrid == "COLUMN")
            {
                dg_Columns.ItemsSource = newTable.DefaultView;
            }
            else if (outputGrid == "TABLE")
            {
                dg_Table.ItemsSource = newTable.DefaultView;
            }
            _currentPage = pageNumber;
            tbPage.Text = _currentPage.ToString();
            // Next stays enabled while rows remain past this page. For 250 rows at 100 a page, it
            // is disabled on page 3.
            btnNextPage.IsEnabled = _currentData.Rows.Count > startIndex + PageSize;
            btnPreviousPage.IsEnabled = startIndex != 0;
            btnFirstPage.IsEnabled = !(_currentPage == 1);
            // Last is disabled once the current page equals PageCount.
            btnLastPage.IsEnabled = !(_currentPage == PageCount);
            // The page count text is refreshed by hand because PageCount depends on _currentData
            // without raising a change notice.
            tPageCount.GetBindingExpression(System.Windows.Controls.TextBlock.TextProperty).UpdateTarget();
        }
        /// <summary>
        /// Go to the previous data page.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnPreviousPage_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            GoToGridPage(_currentPage - 1, "MAIN");
        }
        /// <summary>
        /// Go to the next data page.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnNextPage_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            GoToGridPage(_currentPage + 1, "MAIN");
        }

        /// <summary>
        /// Go to the first data page.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnFirstPage_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            GoToGridPage(1, "MAIN");
        }

        /// <summary>
        /// Go to the last data page.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnLastPage_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            GoToGridPage(PageCount, "MAIN");
        }
        /// <summary>
        /// Zooms In Out.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseWheelEventArgs"/> instance containing the event data.</param>
        public void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            Designer_MouseWheel(sender, e);
        }
        /// <summary>
        /// Handles the MouseWheel on the designer canvas event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseWheelEventArgs"/> instance containing the event data.</param>
        private void Designer_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Only the first designer canvas is zoomed.
            var scale = (ScaleTransform)_dc.First().LayoutTransform;
            // Each 120-unit wheel notch scales by 1.1 to the power 1.2, about 1.12. Scrolling the
            // other way divides by the same factor, so zooming in and out cancels.
            scale.ScaleX *= Math.Pow(1.1, (e.Delta / 100.0));
            scale.ScaleY *= Math.Pow(1.1, (e.Delta / 100.0));
        }
        /// <summary>
        /// Handles the Checked event of the groupRecords control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void groupRecords_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Column index 3 of the field grid is shown only while grouping is on.
            queryFields.Columns[3].Visibility = Visibility.Visible;
            return;
        }
        /// <summary>
        /// Handles the Unchecked event of the groupRecords control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void groupRecords_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            queryFields.Columns[3].Visibility = Visibility.Hidden;
            return;
        }

        //document builder
        /// <summary>
        /// Handles the Executed event of the Documenter command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void DocumenterExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (_currentDataBase != null)
            {
                try
                {
                    // The path is relative, so it is resolved against the process's current
                    // directory.
                    Process.Start("Documenter\\Documenter.exe");
                }
                catch (Exception)
                {
                    MessagesManager.Create(MessageType.Error, "The Document Builder could not be started");
                }
            }
        }
        /// <summary>
        /// Handles the CanExecute event of the Documenter command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void DocumenterCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _currentDataBase != null;
        }

        /// <summary>
        /// Handles the Executed event of the Metadata command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void MetadataExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (_currentDataBase != null)
            {
                MetadataWindow _doc = new MetadataWindow(_currentDataBase);
                _doc.ShowDialog();
            }
        }
        /// <summary>
        /// Handles the CanExecute event of the Metadata command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void MetadataCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _currentDataBase != null;
        }

        //export to Excel

        /// <summary>
        /// Handles the Executed event of the Export to Excel command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void ExportToExcelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ExportToExcel();
        }
        /// <summary>
        /// Handles the CanExecute event of the Export to Excel command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void ExportToExcelCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = dg_queryResults.Items.Count > 0;
        }

        /// <summary>
        /// Exports to Excel.
        /// </summary>
        private void ExportToExcel()
        {

        }

        /// <summary>
        /// Releases the Excel objects.
        /// </summary>
        /// <param name="obj">The OBJ.</param>
        private void releaseObject(object obj)
        {
            try
            {
                Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch (Exception ex)
            {
                obj = null;
                System.Windows.MessageBox.Show("Exception Occured while releasing the Excel object \n\n" + ex.ExceptionInfo(true));
            }
            finally
            {
                // This forces a collection so that released COM wrappers are finalized promptly.
                GC.Collect();
            }
        }
        /// <summary>
        /// Handles the PrintExecuted event of the print command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void PrintExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ApplicationCommands.Print.Execute(null, _dc.First());
        }
        /// <summary>
        /// Handles the PrintCanExecute event of the print command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void PrintCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_currentDataBase == null || _queryIsInProgress)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = true;
        }
        //export to XML

        /// <summary>
        /// Handles the Executed event of the Export to XML command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void XMLExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ExportToXML();
        }
        /// <summary>
        /// Handles the CanExecute event of the Export to XML command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void XMLCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = dg_queryResults.Items.Count > 0;
        }
        /// <summary>
        /// Exports to XML.
        /// </summary>
        private void ExportToXML()
        {
            var saveFileDialog = new SaveFileDialog();
            var dataSet = new DataSet();
            // _currentData is added to a temporary DataSet for writing, and it is removed again at
            // the end. A DataTable can belong to only one DataSet at a time.
            dataSet.Tables.Add(_currentData);
            // Spaces are removed from the database name and hyphens become underscores in the
            // suggested file name.
            saveFileDialog.FileName = _currentDataBase.Name.Replace(" ", "").Replace("-", "_");
            saveFileDialog.Filter = "All files (*.*)|*.*|Text documents (*.xml)|*.xml";
            saveFileDialog.DefaultExt = ".XML";
            if (saveFileDialog.ShowDialog().Value)
            {
                try
                {
                    this.Cursor = Cursors.Wait;
                    dataSet.WriteXml(saveFileDialog.FileName);
                    // The schema is written next to the data, as the same file name with ".XSD"
                    // added.
                    dataSet.WriteXmlSchema(saveFileDialog.FileName + ".XSD");
                    this.Cursor = Cursors.Arrow;
                    MessagesManager.Create(MessageType.Informal, "Export finished successfully.");
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    MessagesManager.Create(MessageType.Error, "File opening error", ex);
                }
            }
            // This detaches _currentData whether or not the user saved, so it can be added again
            // on the next export.
            dataSet.Tables.Clear();
        }

        //export to TXT
        /// <summary>
        /// Handles the Executed event of the Export to TXT command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void ExportToTxtExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ExportToTxt();
        }
        /// <summary>
        /// Handles the CanExecute event of the Export to TXT command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void ExportToTxtCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = dg_queryResults.Items.Count > 0;
        }

        /// <summary>
        /// Exports to txt.
        /// </summary>
        private void ExportToTxt()
        {
            var saveFileDialog = new SaveFileDialog();
            saveFileDialog.FileName = _currentDataBase.Name;
            saveFileDialog.Filter = "All files (*.*)|*.*|Text documents (*.txt)|*.txt";
            saveFileDialog.DefaultExt = ".txt";
            if (saveFileDialog.ShowDialog().Value)
            {
                StreamWriter sw = null;
                try
                {
                    this.Cursor = Cursors.Wait;

                    sw = new StreamWriter(saveFileDialog.FileName, false);

                    // Use the Dispatcher to export the rows.
                    this.Dispatcher.Invoke(DispatcherPriority.Background, (object obj) =>
                    {
                        StreamWriter stream = obj as StreamWriter;

                        String strHeader = String.Empty;
                        // Handle the header
                        for (int j = 0; j < dg_queryResults.Columns.Count; j++)
                        {
                            System.Windows.Controls.DataGridColumn col = dg_queryResults.Columns[j];
                            // The header comes from the grid columns, while the rows below come
                            // from _currentData by index. The two line up only while the grid
                            // columns follow the table's column order.
                            strHeader += col.Header?.ToString() + "\t";
                        }
                        if (stream != null)
                        {
                            stream.WriteLine(strHeader);

                            // Handle each row
                            for (int j = 0; j < _currentData.Rows.Count; j++)
                            {
                                String strRow = String.Empty;
                                DataRow row = _currentData.Rows[j];

                                // Only as many fields as there are grid columns are written for
                                // each row. Every field is followed by a tab, including the last
                                // one.
                                for (int k = 0; k < dg_queryResults.Columns.Count; k++)
                                {
                                    strRow += row[k].ToString() + "\t";
                                }
                                stream.WriteLine(strRow);
                                strRow = String.Empty;
                            }
                            // The writer is closed inside the delegate after the last row.
                            stream.Close();
                        }
                    }, sw);
                    this.Cursor = Cursors.Arrow;
                    MessagesManager.Create(MessageType.Informal, "Export finished successfully.");
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    if (sw != null) sw.Close();
                    MessagesManager.Create(MessageType.Error, "File opening error", ex);
                }
            }
        }

        //load script
        /// <summary>
        /// Handles the Executed event of the Open Script command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OpenScriptExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            OpenScript();
        }
        /// <summary>
        /// Handles the CanExecute event of the Open Script command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void OpenScriptCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _currentDataBase != null;
        }
        /// <summary>
        /// Opens the sssript.
        /// </summary>
        private void OpenScript()
        {
            //read the file
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "Sql files (*.sql)|*.sql|All files (*.*)|*.*|Text documents (*.txt)|*.txt",
                DefaultExt = "*.sql"
            };
            if (openFileDialog.ShowDialog().Value)
            {
                StreamReader sr = null;
                try
                {
                    //open the selected file
                    sr = new StreamReader(openFileDialog.FileName);
                    //add the script to the current query
                    queryText.Text = sr.ReadToEnd();
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    MessagesManager.Create(MessageType.Error, "File opening error", ex);
                }
                finally
                {
                    //close the file
                    if (sr != null) sr.Close();
                }
            }
        }

        //save script
        /// <summary>
        /// Handles the Executed event of the Save Script command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void SaveScriptExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SaveScript();
        }
        /// <summary>
        /// Handles the CanExecute event of the Save Script command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void SaveScriptCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(queryText.Text))
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = _currentDataBase != null;
        }
        /// <summary>
        /// Saves the sript.
        /// </summary>
        public void SaveScript()
        {
            var saveFileDialog = new SaveFileDialog();
            saveFileDialog.FileName = "script1";
            saveFileDialog.Filter = "Sql files (*.sql)|*.sql|All files (*.*)|*.*|Text documents (*.txt)|*.txt";
            saveFileDialog.DefaultExt = "*.sql";
            if (saveFileDialog.ShowDialog().Value)
            {
                StreamWriter sw = null;
                try
                {
                    //open the file
                    sw = new StreamWriter(saveFileDialog.FileName, false);
                    //write the current query to the file
                    sw.Write(queryText.Text);
                    //close the file
                    sw.Close();
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    if (sw != null) sw.Close();
                    MessagesManager.Create(MessageType.Error, "File opening error", ex);
                }
            }
        }

        //run the script
        /// <summary>
        /// Handles the Executed event of the Run Script command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void RunScriptExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ExecQuery("MAIN");
        }
        /// <summary>
        /// Handles the CanExecute event of the Run Script command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void RunScriptCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(queryText.Text) || _currentDataBase == null || _queryIsInProgress)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = true;
        }

        //create a new query
        /// <summary>
        /// Handles the Executed event of the New Query command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void NewQueryExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            queryText.Text = string.Empty;
        }

        //load workspace
        /// <summary>
        /// Handles the Executed event of the Load Workspace command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void LoadWorkspaceExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Loading is routed as ApplicationCommands.Open to the first designer canvas, which
            // handles it.
            ApplicationCommands.Open.Execute(null, _dc.First());
        }
        /// <summary>
        /// Handles the CanExecute event of the Load Workspace command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void LoadWorkspaceCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _currentDataBase != null;
        }
        /// <summary>
        /// Loads the workspace.
        /// </summary>
        private void LoadWorkspace()
        {
            //read the file
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "Workspace files (*.ws)|*.ws|All files (*.*)|*.*",
                DefaultExt = "*.ws"
            };
            Nullable<bool> result = openFileDialog.ShowDialog();
            if (result.Value)
            {
                //deserialize the workspace to the UI
                _workspaceManager.DeSerializeObject(openFileDialog.FileName);
            }
        }

        //save workspace
        /// <summary>
        /// Handles the Executed event of the Save Workspace command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void SaveWorkspaceExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Saving is routed as ApplicationCommands.Save to the first designer canvas.
            ApplicationCommands.Save.Execute(null, _dc.First());
        }
        /// <summary>
        /// Handles the CanExecute event of the Save Workspace command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void SaveWorkspaceCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_currentDataBase == null || _queryIsInProgress)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = true;
        }

        //reset workspace
        /// <summary>
        /// Handles the Executed event of the Reset Workspace command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void ResetWorkspaceExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            CleanWorkspace();
        }
        /// <summary>
        /// Handles the CanExecute event of the Reset Workspace command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void ResetWorkspaceCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_currentDataBase == null || _queryIsInProgress)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = true;
        }
        /// <summary>
        /// Handles the Executed event of the Make Script command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void MakeScriptExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The query type is reset to select first, so GenerateSQL below builds a select
            // statement for MakeQuery to use.
            resetToSelectType();
            GenerateSQL();
            MakeQuery();
        }
        /// <summary>
        /// Handles the CanExecute event of the Make Script command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        private void MakeScriptCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Make-table is unavailable for Oracle and MySQL connections, and while the editor
            // still shows the placeholder text.
            if (_currentDataBase == null || _queryIsInProgress || queryText.Text.Contains("Write SQL here") || (Connection.ConnectionType == ConnectionType.Oracle) || (Connection.ConnectionType == ConnectionType.MySQL))
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = true;
        }
        /// <summary>
        /// Handles the Executed event of the Append Script command.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void AppendScriptExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // As with make-table, a select statement is generated first and AppendQuery then works
            // from it.
            resetToSelectType();
            GenerateSQL();
            AppendQuery();
        }
    }
}
