/*
 * Switches the control between a query designer tab and a database model tab, and sends edits made
 * on the model tab to the database as SQL Server statements. Selecting the model tab records a
 * snapshot of the current tables and columns in _originalTables and _originalColumns and empties
 * the four change lists. SyncDB compares the live model against that snapshot and those lists and
 * runs one statement per change. When a statement fails, SyncDB reports the error, reverts that
 * item in the model and rebuilds the explorer tree. Table and column renames are also copied into
 * the designer's table visuals. SyncDB finishes by calling refreshDBClone, so the next sync
 * compares against the state after this one.
 */
using Microsoft.Win32;
using SyntaxHighlightBox;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using VisualQueryBuilder.Controls;
using VisualQueryBuilder.DesignerItems;
using VisualQueryBuilder.Entities;
using VisualQueryBuilder.Enums;
using VisualQueryBuilder.Interfaces;
using VisualQueryBuilder.Managers;
using VisualQueryBuilder.Wpf.Controls;

namespace VisualQueryBuilder.Windows
{
    public partial class UcVisualQueryBuilder : UserControl,INotifyPropertyChanged
    {
        /// <summary>
        /// Reconfigures the layout for the selected tab. Index 0 shows the query designer and binds
        /// its keyboard shortcuts. Index 1 shows the database model grid, snapshots the model for
        /// SyncDB, and removes the designer shortcuts. Any other index, including -1 when nothing
        /// is selected, changes nothing.
        /// </summary>
        private void tc_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is System.Windows.Controls.TabControl tabControl_local)
            {
                if (tabControl_local.SelectedIndex > -1)
                {
                    if(tabControl_local.SelectedIndex == 0)
                    {
                        dg_DBModel.Visibility = Visibility.Hidden;
                        dbmodel_params.Visibility = Visibility.Hidden;
                        // The SQL editor row is given 150 pixels with a 50 pixel floor; the model
                        // tab collapses the same row to 0.
                        row_sql_editor.MinHeight = 50;
                        row_sql_editor.Height = new GridLength(150);
                        IsQueryVisible = true;
                        SelectedFields.Visibility = Visibility.Visible;
                        SQLquery.Visibility = Visibility.Visible;
                        queryText.Text = "Write SQL here...";
                        GenerateSQL();
                        // Each shortcut is bound by adding a KeyGesture to the command's
                        // InputGestures collection, and the model tab clears these same
                        // collections, so both branches must name the same commands. F5 and F1
                        // take no modifier key.
                        DesignerCanvas.SelectAll.InputGestures.Add(new KeyGesture(Key.A, ModifierKeys.Control));
                        DesignerCanvas.ResetWorkspace.InputGestures.Add(new KeyGesture(Key.D, ModifierKeys.Control));
                        DesignerCanvas.NewConnection.InputGestures.Add(new KeyGesture(Key.N, ModifierKeys.Control));
                        DesignerCanvas.Metadata.InputGestures.Add(new KeyGesture(Key.M, ModifierKeys.Control));
                        DesignerCanvas.OpenScript.InputGestures.Add(new KeyGesture(Key.O, ModifierKeys.Control));
                        DesignerCanvas.SaveScript.InputGestures.Add(new KeyGesture(Key.S, ModifierKeys.Control));
                        DesignerCanvas.RunScript.InputGestures.Add(new KeyGesture(Key.F5, ModifierKeys.None));
                        DesignerCanvas.SwitchBuilder.InputGestures.Add(new KeyGesture(Key.B, ModifierKeys.Control));
                        DesignerCanvas.SwitchOutput.InputGestures.Add(new KeyGesture(Key.R, ModifierKeys.Control));
                        DesignerCanvas.SQLEditor.InputGestures.Add(new KeyGesture(Key.Q, ModifierKeys.Control));
                        DesignerCanvas.Help.InputGestures.Add(new KeyGesture(Key.F1, ModifierKeys.None));
                        DesignerCanvas.Windows.InputGestures.Add(new KeyGesture(Key.W, ModifierKeys.Control));
                    }
                    else if (tabControl_local.SelectedIndex == 1)
                    {
                        // The snapshot built here is the baseline SyncDB diffs against, so it is
                        // rebuilt and the change lists emptied on every switch to this tab;
                        // refreshDBClone repeats the same steps and must keep the same key format.
                        bSync = true;
                        // Clone of the current database
                        _originalTables.Clear();
                        _originalColumns.Clear();
                        ListAdddedTables.Clear();
                        ListDeletedTables.Clear();
                        ListAddedColumns.Clear();
                        ListDeletedColumns.Clear();
                        foreach (TableEntity table in _currentDataBase.Tables)
                        {
                            // Tables are keyed by their name at snapshot time, and a later rename
                            // changes only Value.Name, which is how SyncDB detects it.
                            // Dictionary.Add throws if two tables share a name.
                            _originalTables.Add(table.Name, table);
                            if (table.Columns != null)
                            {
                                foreach (var column in table.Columns)
                                {
                                    // The key packs every property SyncDB compares in a fixed
                                    // order (table, name, type, primary key, description,
                                    // constraint), so a split on '|' returns the old values by
                                    // position. For example, table Orders, column Id of type int,
                                    // a key column with no description and constraint PK_Orders
                                    // gives Orders|Id|int|True||PK_Orders.
                                    var key = table.Name + "|" + column.Name + "|" + column.DataType + "|" + column.IsPrimaryKey.ToString()+"|"+column.Column_Desc+"|"+column.Constraint_Name;
                                    _originalColumns.Add(key, column);
                                }
                            }
                        }
                        SQLquery.Visibility = Visibility.Hidden;
                        dg_DBModel.Visibility = Visibility.Visible;
                        dbmodel_params.Visibility = Visibility.Visible;
                        // MinHeight is lowered as well; otherwise the 50 pixel floor set on the
                        // designer tab would keep the row open.
                        row_sql_editor.MinHeight = 0;
                        row_sql_editor.Height = new GridLength(0);
                        IsQueryVisible = false;
                        tabControl.Visibility = Visibility.Hidden;
                        SelectedFields.Visibility = Visibility.Hidden;
                        Output.Visibility = Visibility.Hidden;

                        //hidden commands associated to Keyboard combination Designer editor
                        DesignerCanvas.SelectAll.InputGestures.Clear();
                        DesignerCanvas.ResetWorkspace.InputGestures.Clear();
                        DesignerCanvas.NewConnection.InputGestures.Clear();
                        DesignerCanvas.Metadata.InputGestures.Clear();
                        DesignerCanvas.OpenScript.InputGestures.Clear();
                        DesignerCanvas.SaveScript.InputGestures.Clear();
                        DesignerCanvas.RunScript.InputGestures.Clear();
                        DesignerCanvas.SwitchBuilder.InputGestures.Clear();
                        DesignerCanvas.SwitchOutput.InputGestures.Clear();
                        DesignerCanvas.SQLEditor.InputGestures.Clear();
                        DesignerCanvas.Help.InputGestures.Clear();
                        DesignerCanvas.Windows.InputGestures.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Doubles every double quote so a name can sit inside a "..." quoted identifier. For
        /// example, a"b becomes a""b. Null is returned unchanged.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name == null ? null : name.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Doubles every single quote so a value can sit inside a '...' string literal. For
        /// example, O'Brien becomes O''Brien. Null is returned unchanged.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Applies the model edits in a fixed order: drop deleted tables and views, create added
        /// tables, rename tables, drop deleted columns, add columns, then for each snapshot column
        /// rename it, change its type, rebuild the primary key and set its description. Table
        /// renames run before any column work, so later statements can use the table's current
        /// name. Each change has its own try block, so a failure reports the error and reverts only
        /// that item, and the loop moves on to the next item.
        /// </summary>
        private void SyncDB()
        {
            #region remove tables
            //remove deleted tables
            foreach (TableEntity table in ListDeletedTables)
            {
                // A TableType of BASE TABLE selects DROP TABLE; any other value is dropped as a
                // view.
                if (table.TableType == "BASE TABLE")
                {
                    try
                    {
                        _dataManager.ExecuteQuery("DROP TABLE \"" + EscapeIdentifier(table.Name) + "\"");
                    }
                    catch (Exception e)
                    {
                        MessagesManager.Create(MessageType.Error, "Dropping the table '" + table.Name + "' failed - please verify the syntax - the change on this particular item will be reverted\n\n\n" + e.Message, String.Empty);
                        // Putting the table back into the model and assigning a new one-element
                        // array to ItemsSource rebuilds the explorer tree, after which the root
                        // node is expanded again.
                        _currentDataBase.Tables.Add(table);
                        dataBaseExplorer.ItemsSource = new[] { _currentDataBase };
                        TreeViewItem item = (TreeViewItem)dataBaseExplorer.ItemContainerGenerator.ContainerFromItem(dataBaseExplorer.Items[0]);
                        item.IsExpanded = true;
                    }
                }
                else
                {
                    try
                    {
                        _dataManager.ExecuteQuery("DROP VIEW \"" + EscapeIdentifier(table.Name) + "\"");
                    }
                    catch (Exception e)
                    {
                        MessagesManager.Create(MessageType.Error, "Dropping the view '" + table.Name + "' failed - please verify the syntax - the change on this particular item will be reverted\n\n\n" + e.Message, String.Empty);
                        _currentDataBase.Tables.Add(table);
                        dataBaseExplorer.ItemsSource = new[] { _currentDataBase };
                        TreeViewItem item = (TreeViewItem)dataBaseExplorer.ItemContainerGenerator.ContainerFromItem(dataBaseExplorer.Items[0]);
                        item.IsExpanded = true;
                    }
                }
            }
            #endregion
            #region add new tables
            //add new tables
            foreach (TableEntity table in ListAdddedTables)
            {
                try
                {
                    // strColumns starts as null so the first column gets no leading comma.
                    // strConstraint stays null when no column is a key, which selects the branch
                    // below.
                    string strColumns = null;
                    string strConstraint = null;
                    string value = " NOT NULL";

                    foreach (var column in table.Columns)
                    {
                        string dt = column.DataType;
                        // Any type containing char gets a fixed length of 255, so nvarchar becomes
                        // nvarchar(255). The test is case sensitive.
                        if (column.DataType.Contains("char"))
                        {
                            dt += "(255)";
                        }
                        value = column.IsNullable ? string.Empty : " NOT NULL";
                        strColumns += (strColumns == null ? "" : ",") + "\"" + EscapeIdentifier(column.Name) + "\" " + dt + value;
                        if (column.IsPrimaryKey)
                        {
                            strConstraint += "\"" + EscapeIdentifier(column.Name) + "\",";
                        }
                    }
                    // The column list is left with a trailing comma, which either leads into the
                    // CONSTRAINT clause or is removed when there is no key. For example, a
                    // non-null Id int and a nullable Name varchar give CREATE TABLE "T" ("Id" int
                    // NOT NULL,"Name" varchar(255),
                    string query = @"CREATE TABLE """ + EscapeIdentifier(table.Name) + @""" (" + strColumns + @",";
                    query = query.Replace(",,", " ");
                    if (strConstraint != null)
                    {
                        // The constraint is named after the first key column, and the extra ")"
                        // also closes the CREATE TABLE list. For example, with key columns Id and
                        // Code, strConstraint "\"Id\",\"Code\"," becomes CONSTRAINT "PK_Id"
                        // PRIMARY KEY ("Id","Code")).
                        strConstraint = "CONSTRAINT \"PK_" + strConstraint.Split(',')[0].Substring(1) + " PRIMARY KEY (" + (strConstraint + ")").Replace(",)", "))");
                    }
                    else
                    {
                        // Without a key, the trailing comma is dropped and the list is closed, so
                        // ",)" becomes ")".
                        query = (query + ")").Replace(",)", ")");
                    }
                    _dataManager.ExecuteQuery(query + strConstraint);
                    // The table description is stored as the MS_Description extended property
                    // under the table's own schema. This statement runs only after CREATE TABLE
                    // has succeeded.
                    string str = "EXEC sys.sp_addextendedproperty @name = N'MS_Description', @value = N'" + EscapeLiteral(table.TableDescription) + "',@level0type = N'SCHEMA', @level0name = \"" + EscapeIdentifier(table.TableSchema) + "\", @level1type = N'TABLE',  @level1name = \"" + EscapeIdentifier(table.Name) + "\"";
                    _dataManager.ExecuteQuery(str);
                }
                catch (Exception e)
                {
                    MessagesManager.Create(MessageType.Error, "Creating the table '" + table.Name + "' failed - please verify the syntax - the change on this particular item will be reverted\n\n\n" + e.Message, String.Empty);
                    // An exception from either statement removes the table from the model, so the
                    // explorer no longer lists it.
                    _currentDataBase.Tables.Remove(table);
                    dataBaseExplorer.ItemsSource = new[] { _currentDataBase };
                    TreeViewItem item = (TreeViewItem)dataBaseExplorer.ItemContainerGenerator.ContainerFromItem(dataBaseExplorer.Items[0]);
                    item.IsExpanded = true;
                }
            }
            #endregion
            #region update tables, columns
            //update tables and columns
            foreach (KeyValuePair<string, TableEntity> originalTable in _originalTables)
            {
                // A snapshot key that differs from the table's current Name means the table was
                // renamed in the grid.
                if (originalTable.Key != originalTable.Value.Name)
                {
                    try
                    {
                        // sp_rename takes the old and new names as string literals, which is why
                        // EscapeLiteral is used here rather than EscapeIdentifier.
                        _dataManager.ExecuteQuery("SP_RENAME '" + EscapeLiteral(originalTable.Key)+"','" + EscapeLiteral(originalTable.Value.Name) + "'");
                        for (int k = 0; k < _dc.Count(); k++)
                        {
                            var dataContext = _dc[k];
                            // i counts positions in Children alongside the foreach, so Children[i]
                            // is the same element as item. It advances for every child, whether or
                            // not the child is a designer item.
                            int i = 0;
                            if (dataContext != null)
                            {
                                foreach (var item in dataContext.Children)
                                {
                                    if (item is DesignerItem designerItem)
                                    {
                                        // Only visuals whose TableEntity still carries the old
                                        // name are changed, and that entity's Name is set to the
                                        // new name as well.
                                        if (designerItem.Content is TableVisual tableVisual &&
                                            (tableVisual.DataContext as TableEntity).Name == originalTable.Key)
                                        {
                                            if (((TableVisual)((DesignerItem)dataContext.Children[i]).Content).TableName.Text.IndexOf(" (") == -1)
                                            {
                                                //If name has not been updated, update it
                                                ((TableVisual) ((DesignerItem) dataContext.Children[i]).Content)
                                                    .TableName.Text = originalTable.Value.Name;
                                                (tableVisual.DataContext as TableEntity).Name = originalTable.Value.Name;
                                            }
                                            else
                                            {
                                                //If the name has the (viewname) as a suffix - keep the suffix and put the new name before it
                                                string tableName = ((TableVisual) ((DesignerItem) dataContext.Children[i])
                                                    .Content).TableName.Text;
                                                ((TableVisual) ((DesignerItem) dataContext.Children[i])
                                                    .Content).TableName.Text =
                                                    originalTable.Value.Name +
                                                    tableName.Substring(tableName.IndexOf(" ("));
                                                (tableVisual.DataContext as TableEntity).Name = originalTable.Value.Name;
                                            }
                                        }
                                    }

                                    i++;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        MessagesManager.Create(MessageType.Error, "Could not update '" + originalTable.Key + "' on the database - please verify the syntax, the change on this particular item will be reverted\n\n\n" + e.Message, String.Empty);
                        // Setting Name back to the snapshot key undoes the rename in the model.
                        originalTable.Value.Name = originalTable.Key;
                        dataBaseExplorer.ItemsSource = new[] { _currentDataBase };
                        TreeViewItem item = (TreeViewItem)dataBaseExplorer.ItemContainerGenerator.ContainerFromItem(dataBaseExplorer.Items[0]);
                        item.IsExpanded = true;
                    }
                }
            }
            #endregion
            #region update, add and remove columns
            //remove columns no longer in existence
            foreach (ColumnEntity column in ListDeletedColumns)
            {
                try
                {
                    string deleteColumn =
                        @"ALTER TABLE """ + EscapeIdentifier(column.Table.Name) + @""" DROP COLUMN """ + EscapeIdentifier(column.Name) + @"""";
                    _dataManager.ExecuteQuery(deleteColumn);
                }
                catch (Exception e)
                {
                    MessagesManager.Create(MessageType.Error, "Dropping the existing column on table '" + column.Table.Name + "' failed. The change on this particular item will be reverted\n\n\n" + e.Message, String.Empty);
                    // Only the column whose drop failed is added back to its table.
                    foreach (var delCol in ListDeletedColumns.Where(dc => dc == column))
                        _currentDataBase.Tables.Where(t => t.Name == delCol.Table.Name).ToList().ForEach(t => t.Columns.Add(delCol));
                    dataBaseExplorer.ItemsSource = new[] { _currentDataBase };
                    TreeViewItem item = (TreeViewItem)dataBaseExplorer.ItemContainerGenerator.ContainerFromItem(dataBaseExplorer.Items[0]);
                    item.IsExpanded = true;
                }
            }

            // Add new Columns
            foreach (var addedCol in ListAddedColumns)
            {
                try
                {
                    string dt = addedCol.DataType;
                    // A non-empty CharLength is appended to the type of the added column, so
                    // varchar with CharLength 50 gives varchar(50). CharLength is reset to null at
                    // the end of each pass of this loop, so only the first added column in a sync
                    // can receive it.
                    if (!string.IsNullOrEmpty(CharLength))
                    {
                        dt = dt + "(" + CharLength + ")";
                    }

                    // Nullable columns get no suffix and all others get NOT NULL. For example:
                    // ALTER TABLE "T" ADD "Code" int NOT NULL.
                    string nulablility = null;
                    if (addedCol.IsNullable)
                    {
                        nulablility = "";
                    }
                    else
                    {
                        nulablility = "NOT NULL";
                    }
                    string alterTables = @"ALTER TABLE """ + EscapeIdentifier(addedCol.Table.Name) + @""" ADD " + "\"" + EscapeIdentifier(addedCol.Name) + "\" " + dt + " " + nulablility + @"";
                    _dataManager.ExecuteQuery(alterTables);
                }
                catch (Exception e)
                {
                    MessagesManager.Create(MessageType.Error, "Adding a new column on table '" + addedCol.Table.Name + "' failed. The change on this particular item will be reverted\n\n\n" + e.Message, String.Empty);
                    // Only the column that failed is removed from the model.
                    foreach (var addedCol1 in ListAddedColumns.Where(ac => ac == addedCol))
                        _currentDataBase.Tables.Where(t => t.Name == addedCol1.Table.Name).ToList().ForEach(t => t.Columns.Remove(addedCol1));
                }
                // The explorer is rebound after every added column, whether or not it failed, and
                // the root is expanded only if its container exists.
                dataBaseExplorer.ItemsSource = new[] { _currentDataBase };
                TreeViewItem expandedItem = (TreeViewItem)dataBaseExplorer.ItemContainerGenerator.ContainerFromItem(dataBaseExplorer.Items[0]);
                if (expandedItem != null) expandedItem.IsExpanded = true;
                this.CharLength = null;
            }

            // Update Coumns
            foreach (KeyValuePair<string, ColumnEntity> col in _originalColumns)
            {
                // colg holds the snapshot values in key order: [0] table, [1] name, [2] type, [3]
                // primary key as True or False, [4] description, [5] constraint. Each comparison
                // below against the live column detects one kind of edit, and one column can pass
                // through several of them.
                string[] colg = col.Key.Split('|');
                if (colg[1] != col.Value.Name)
                {
                    try
                    {
                        // The old name comes from the snapshot and the table name from the live
                        // model, which the table renames above have already updated. For example:
                        // EXEC sp_rename @objname = 'Orders.Id', @newname = 'OrderId', @objtype =
                        // 'COLUMN'.
                        _dataManager.ExecuteQuery("EXEC sp_rename @objname = '" + EscapeLiteral(col.Value.Table.Name) + "." + EscapeLiteral(colg[1]) + "', @newname = '" + EscapeLiteral(col.Value.Name) + "', @objtype = 'COLUMN'");
                        for (int k = 0; k < _dc.Count(); k++)
                        {
                            var dataContext = _dc[k];
                            if (dataContext != null)
                            {
                                foreach (var t in dataContext.Children)
                                {
                                    if (t is DesignerItem)
                                    {
                                        // Rows of each table visual are scanned from index 1,
                                        // leaving row 0 untouched. A row whose FieldName shows the
                                        // old name, on a visual bound to the same table, is given
                                        // the new name.
                                        int tp = (((DesignerItem)t).Content as TableVisual).row_list.Items.Count;
                                        for (var index = 1; index < tp; index++)
                                        {
                                            // Any exception while looking up a row's container,
                                            // presenter or FieldName is ignored, so the remaining
                                            // rows are still checked.
                                            try
                                            {
                                                ListBoxItem item = (ListBoxItem)(((DesignerItem)t).Content as TableVisual).row_list.ItemContainerGenerator.ContainerFromItem((((DesignerItem)t).Content as TableVisual).row_list.Items[index]);
                                                System.Windows.Controls.ContentPresenter myContentPresenter = FindVisualChild<System.Windows.Controls.ContentPresenter>(item);
                                                DataTemplate myDataTemplate = myContentPresenter.ContentTemplate;
                                                if (((TextBlock)myDataTemplate.FindName("FieldName", myContentPresenter)).Text == colg[1] && ((((DesignerItem)t).Content as TableVisual).DataContext as TableEntity).Name == col.Value.Table.Name)
                                                {
                                                    ((TextBlock)myDataTemplate.FindName("FieldName", myContentPresenter)).Text = col.Value.Name;
                                                }
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        MessagesManager.Create(MessageType.Error, "Renaming the column '" + colg[1] + "' failed on '" + col.Value.Table.Name + "' - please verify the syntax. The change on this particular item will be reverted\n\n\n" + e.Message, String.Empty);
                        // On failure, the model name goes back to the snapshot name.
                        col.Value.Name = colg[1];
                    }
                    dataBaseExplorer.ItemsSource = new[] { _currentDataBase };
                    TreeViewItem expandedItem = (TreeViewItem)dataBaseExplorer.ItemContainerGenerator.ContainerFromItem(dataBaseExplorer.Items[0]);
                    if (expandedItem != null) expandedItem.IsExpanded = true;
                }

                // The type is changed with ALTER COLUMN and the nullability is restated, as in
                // ALTER TABLE "T" ALTER COLUMN "Name" nvarchar(100) NOT NULL. A column named * is
                // skipped.
                if (colg[2] != col.Value.DataType && col.Value.Name!= "*")
                {
                    try
                    {
                        string nulablility = " NOT NULL";
                        if (col.Value.IsNullable)
                        {
                            nulablility = "";
                        }
                        else
                        {
                            nulablility = " NOT NULL";
                        }
                        string alterTables2 = "ALTER TABLE \"" + EscapeIdentifier(col.Value.Table.Name) + "\" ALTER COLUMN \"" + EscapeIdentifier(col.Value.Name) + "\" " + col.Value.DataType + nulablility;
                        _dataManager.ExecuteQuery(alterTables2);
                    }
                    catch (Exception e)
                    {
                        MessagesManager.Create(MessageType.Error, "Updating the field type on '" + colg[1] + "' failed (from '" + colg[2] + "' to '" + col.Value.DataType + "'). The change on this particular item will be reverted\n\n\n" + e.Message, String.Empty);
                        col.Value.DataType = colg[2];
                        dataBaseExplorer.ItemsSource = new[] { _currentDataBase };
                        TreeViewItem item = (TreeViewItem)dataBaseExplorer.ItemContainerGenerator.ContainerFromItem(dataBaseExplorer.Items[0]);
                        item.IsExpanded = true;
                    }
                }
                // A changed key flag rebuilds the table's whole primary key from the grid rows:
                // the old constraint is dropped, then a new one is added over every row marked as
                // a key. This runs once for each column whose flag changed, so editing two flags
                // drops and re-creates the key twice.
                if (colg[3] != col.Value.IsPrimaryKey.ToString())
                {
                    string cnstQuery = null;
                    string cnstQueryAdd = null;
                    // cnstQueryRestore is set only after the drop succeeds, so the outer handler
                    // re-adds an old key only when one was actually removed.
                    string cnstQueryRestore = null;
                    try
                    {
                        //Primarykey string decoded from Columns marked in the view(concattenated string with comas)
                        string strPk = null;
                        // strPk lists every row flagged as a key in DBmodeler, each name quoted
                        // and followed by a comma, for example "Id","Line",. It stays null when no
                        // row is flagged.
                        foreach (var cnst in ((DataContext as ViewModelDBModeler).DBmodeler))
                        {
                            if (Convert.ToBoolean(cnst.IsPrimaryKey)) strPk += "\"" + EscapeIdentifier(Convert.ToString(cnst.FieldName)) + "\",";
                        }
                        
                        //Step1 drop current PK
                        try
                        {
                            String Combinedconstname = null;

                            // The constraint to drop is the last non-empty Constraint_Name among
                            // the live table's columns. That name is replaced by the constraint of
                            // a snapshot column of the same table named in strPk, if that column
                            // has one.
                            foreach (TableEntity table in _currentDataBase.Tables.Where(ct => ct.Name == col.Value.Table.Name).ToList())
                            {
                                foreach (var column in table.Columns)
                                {
                                    if (!string.IsNullOrEmpty(column.Constraint_Name))
                                        Combinedconstname = column.Constraint_Name;
                                }

                            }
                            if (!string.IsNullOrEmpty(strPk))
                            {
                                foreach (KeyValuePair<string, ColumnEntity> col1 in _originalColumns)
                                {
                                    foreach (string chng in strPk.Split(','))
                                    {
                                        if (col1.Value.Table.Name == col.Value.Table.Name && col1.Value.Name == chng.Replace("\"", "") && !string.IsNullOrEmpty(col1.Value.Constraint_Name))
                                        {
                                            Combinedconstname = col1.Value.Constraint_Name;
                                        }
                                    }
                                }
                            }

                            // When no constraint name is found, nothing is dropped and no restore
                            // statement is built. The restore statement re-creates the old key
                            // over the table's snapshot columns whose key field is True.
                            if ((!string.IsNullOrEmpty(Combinedconstname)))
                            {
                                cnstQuery = "ALTER TABLE \"" + EscapeIdentifier(col.Value.Table.Name) + "\" DROP CONSTRAINT \"" + EscapeIdentifier(Combinedconstname) + "\""; 
                                _dataManager.ExecuteQuery(cnstQuery);
                                cnstQueryRestore = "ALTER TABLE \"" + EscapeIdentifier(col.Value.Table.Name) + "\" ADD CONSTRAINT \"" + EscapeIdentifier(Combinedconstname) + "\" PRIMARY KEY (" + string.Join(",", _originalColumns.Where(o => o.Value.Table.Name == col.Value.Table.Name && o.Key.Split('|')[3] == "True").Select(o => "\"" + EscapeIdentifier(o.Value.Name) + "\"")) + ")";
                            }
                        }
                        catch (Exception e)
                        {
                            // A message containing "is not a constraint." is passed over silently.
                            // Any other failure is reported, and the snapshot columns named in
                            // strPk are flagged as keys in the model.
                            if (!(e.Message.ToString().Contains("is not a constraint.")))
                            {
                                MessagesManager.Create(MessageType.Error, "Could not drop current primary key (for re-creation). The field " + colg[1] + "'s primary key set to '" + col.Value.IsPrimaryKey.ToString() + "' failed\n\n\n" + e.Message, String.Empty);
                                foreach (KeyValuePair<string, ColumnEntity> col1 in _originalColumns)
                                {
                                    foreach (string chng in strPk.Split(','))
                                    {
                                        if (col1.Value.Table.Name == col.Value.Table.Name && col1.Value.Name == chng.Replace("\"", "")) col1.Value.IsPrimaryKey = true;
                                    }
                                }
                            }
                        }

                        //Step 2 Add New Primary Key
                        if (!string.IsNullOrEmpty(strPk))
                        {
                            // For table Order Lines with strPk "Id","Line", this builds ALTER
                            // TABLE "Order Lines" ADD CONSTRAINT "PK_Order_Lines" PRIMARY KEY
                            // ("Id","Line"). Spaces in the table name become underscores in the
                            // constraint name. An empty strPk skips this step and leaves the table
                            // without a primary key.
                            cnstQueryAdd = "ALTER TABLE \"" + EscapeIdentifier(col.Value.Table.Name) + "\" ADD CONSTRAINT \"PK_" + EscapeIdentifier(col.Value.Table.Name.Replace(" ", "_")) + "\" PRIMARY KEY (" + strPk + ")";
                            cnstQueryAdd = cnstQueryAdd.Replace(",)", ")");
                            _dataManager.ExecuteQuery(cnstQueryAdd);

                            // The new constraint name and key flag are written into the snapshot's
                            // column objects, which are the model's own columns, so the next key
                            // change finds this constraint to drop.
                            foreach (KeyValuePair<string, ColumnEntity> col1 in _originalColumns)
                            {
                                foreach (string chng in strPk.Split(','))
                                {
                                    if (col1.Value.Table.Name == col.Value.Table.Name && col1.Value.Name == chng.Replace("\"", ""))
                                    {
                                        col1.Value.Constraint_Name = "PK_" + col.Value.Table.Name.Replace(" ", "_");
                                        col1.Value.IsPrimaryKey = true;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Messages carrying the null reference text are not shown, but the restore
                        // and revert below still run.
                        if (!(e.Message.ToString().Contains("Object reference not set to an instance of an object")))
                        {
                            MessagesManager.Create(MessageType.Error, cnstQueryAdd + "     "+"Updating the field " + colg[1] + "'s primary key to '" + col.Value.IsPrimaryKey.ToString() + "' failed. The change on this particular item will be reverted\n\n\n" + e.Message, String.Empty);
                        }
                        // If the old key was dropped, it is re-added from the snapshot, and a
                        // failure of that step is reported on its own.
                        if (cnstQueryRestore != null)
                        {
                            try
                            {
                                _dataManager.ExecuteQuery(cnstQueryRestore);
                            }
                            catch (Exception restoreError)
                            {
                                MessagesManager.Create(MessageType.Error, "Restoring the previous primary key on table '" + col.Value.Table.Name + "' failed\n\n\n" + restoreError.Message, String.Empty);
                            }
                        }
                        // Every snapshot column, in every table, gets its key flag back from field
                        // 3 of its key.
                        foreach (KeyValuePair<string, ColumnEntity> col1 in _originalColumns)
                        {
                            string[] colp = col1.Key.Split('|');
                            col1.Value.IsPrimaryKey = Convert.ToBoolean(colp[3]);
                        }
                        dataBaseExplorer.ItemsSource = new[] { _currentDataBase };
                        TreeViewItem item = (TreeViewItem)dataBaseExplorer.ItemContainerGenerator.ContainerFromItem(dataBaseExplorer.Items[0]);
                        item.IsExpanded = true;
                    }
                }
                // A description is written only when it changed and is not null. With no earlier
                // description the MS_Description property is added; otherwise it is updated. The
                // schema here is fixed to dbo, whereas table descriptions use the table's
                // TableSchema.
                if (colg[4] != col.Value.Column_Desc && col.Value.Column_Desc != null)
                {
                    try
                    {
                        if (string.IsNullOrEmpty(colg[4]))
                        {
                            string elem = @"EXEC sys.sp_addextendedproperty @name=N'MS_Description' ,@value=N'" + EscapeLiteral(col.Value.Column_Desc) + @"',@level0type=N'SCHEMA' ,@level0name=N'dbo',@level1type=N'TABLE' ,@level1name=N'" + EscapeLiteral(col.Value.Table.Name) + @"' ,@level2type=N'COLUMN',@level2name=N'" + EscapeLiteral(col.Value.Name) + "'";
                            _dataManager.ExecuteQuery(elem);
                        }
                        else
                        {
                            string elem = @"EXEC sys.sp_updateextendedproperty @name=N'MS_Description' ,@value=N'" + EscapeLiteral(col.Value.Column_Desc) + @"',@level0type=N'SCHEMA' ,@level0name=N'dbo',@level1type=N'TABLE' ,@level1name=N'" + EscapeLiteral(col.Value.Table.Name) + @"' ,@level2type=N'COLUMN',@level2name=N'" + EscapeLiteral(col.Value.Name) + "'";
                            _dataManager.ExecuteQuery(elem);
                        }
                    }
                    catch (Exception e)
                    {
                        MessagesManager.Create(MessageType.Error, "Updating the description '" + col.Value.Column_Desc + "' failed  on table '" + col.Value.Table.Name + "'. The change on this particular item will be reverted\n\n\n" + e.Message, String.Empty);
                        // The model description returns to the snapshot value, which is empty when
                        // there was none.
                        col.Value.Column_Desc = colg[4];
                        dataBaseExplorer.ItemsSource = new[] { _currentDataBase };
                        TreeViewItem item = (TreeViewItem)dataBaseExplorer.ItemContainerGenerator.ContainerFromItem(dataBaseExplorer.Items[0]);
                        item.IsExpanded = true;
                    }
                }
            }
            #endregion
            //refresh Databaseclone
            refreshDBClone();
        }

        /// <summary>
        /// Rebuilds the baseline in the same way as selecting the model tab. It empties the change
        /// lists and records every table and column of _currentDataBase under the same key format,
        /// which SyncDB's '|' splits rely on.
        /// </summary>
        private void refreshDBClone()
        {
            _originalTables.Clear();
            _originalColumns.Clear();
            ListAdddedTables.Clear();
            ListDeletedTables.Clear();
            ListAddedColumns.Clear();
            ListDeletedColumns.Clear();
            foreach (TableEntity table in _currentDataBase.Tables)
            {
                _originalTables.Add(table.Name, table);
                if (table.Columns != null)
                {
                    foreach (var column in table.Columns)
                    {
                        var key = table.Name + "|" + column.Name + "|" + column.DataType + "|" + column.IsPrimaryKey.ToString() + "|" + column.Column_Desc + "|" + column.Constraint_Name;
                        _originalColumns.Add(key, column);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the visual tree depth first and returns the first descendant of type childItem.
        /// Each child is tested before its own subtree is searched and before its next sibling; obj
        /// itself is never tested. Null comes back when nothing matches. For example, if a
        /// ListBoxItem's only child is a Border holding a ContentPresenter, the presenter is
        /// returned.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj)
           where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;

                childItem childOfChild = FindVisualChild<childItem>(child);
                if (childOfChild != null)
                    return childOfChild;
            }

            return null;
        }
    }
}
