/*
 * Drives the database explorer tab of the query builder. Selecting a table node in the tree stores
 * it in DbmCurrentTable, fills the view model's column grid, and runs the SQL Server metadata
 * query for the active properties tab. Each Execute_* method writes its query into queryText and
 * then calls ExecQuery with its own tag, and every tab-selection handler reruns one of them for
 * DbmCurrentTable. Row edits in dg_DBModel are written back into the matching columns of
 * _currentDataBase, and the tree is then rebound and re-expanded. Table positions are always found
 * through the container of the tree's first root item.
 */
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows.Input;
using System;
using VisualQueryBuilder.Entities;
using VisualQueryBuilder.Interfaces;
using VisualQueryBuilder.Enums;
using VisualQueryBuilder.Managers;
using PRIVARA.Constants;
using PRIVARA.Common;
using System.IO.Packaging;
using System.Windows.Markup;
using SyntaxHighlightBox;

namespace VisualQueryBuilder.Windows
{
    /// <summary>
    /// Interaction logic for UcVisualQueryBuilder.xaml
    /// </summary>
    public partial class UcVisualQueryBuilder : UserControl, INotifyPropertyChanged
    {
        #region ########################## Database Explorer #############################################

        /// <summary>
        /// Does nothing unless tc is on index 1. Selecting the database node clears the grid by
        /// passing null. Selecting any other node stores it as DbmCurrentTable, reloads the data
        /// types and columns into the view model, and runs the query for the current tcProperties
        /// tab. Every exception is caught and dropped, so a failed lookup leaves the previous grid
        /// and query text unchanged.
        /// </summary>
        private void dataBaseExplorer_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {

            // Information is shown only when the explorer databases screen is shown
            try
            {
                if (tc.SelectedIndex == 1)
                {
                    // The comparison uses the exact runtime type, so a subclass of DataBaseEntity
                    // takes the table branch. A null SelectedItem throws here, and the catch below
                    // swallows it.
                    if ((this.dataBaseExplorer.SelectedItem).GetType() == typeof(DataBaseEntity))
                    {
                        ((ViewModelDBModeler)this.DataContext).ConvertToDBModeler(null);

                    }
                    else
                    {

                        EntityModel item = this.dataBaseExplorer.SelectedItem as EntityModel;
                        // The database node is Items[0], and its generated container holds the
                        // table nodes. If that container has not been generated yet, treeItem is
                        // null and the next line throws.
                        TreeViewItem treeItem = this.dataBaseExplorer.ItemContainerGenerator.ContainerFromItem(this.dataBaseExplorer.Items[0]) as TreeViewItem;
                        // IndexOf returns -1 when the selected item is not a direct child of the
                        // root container. Indexing with -1 then throws and the handler exits
                        // silently.
                        int idx = treeItem.Items.IndexOf(item);

                        // The table is read back from the container's own Items, so
                        // DbmCurrentTable is always an entry of the root node.
                        DbmCurrentTable = treeItem.Items[idx] as EntityModel;

                        ((ViewModelDBModeler)this.DataContext).ConvertToDataType(_dataManager.GetDataTypes());
                        ((ViewModelDBModeler)this.DataContext).ConvertToDBModeler(DbmCurrentTable as TableEntity);

                        // Tab indexes 0 to 5 map to the six Execute methods. Any other index runs
                        // no query, but the grid is still refreshed.
                        if (tcProperties.SelectedIndex == 0)
                        {
                            // 0 - table properties
                            Execute_DBTable();
                        }
                        else if (tcProperties.SelectedIndex == 1)
                        {
                            // 1 - column described
                            Execute_DBColumn();
                        }
                        else if (tcProperties.SelectedIndex == 2)
                        {
                            // 2 - indexes
                            Execute_DBIndex();
                        }
                        else if (tcProperties.SelectedIndex == 3)
                        {
                            // 3 - constrains
                            Execute_DBConstraints();
                        }
                        else if (tcProperties.SelectedIndex == 4)
                        {
                            // 4 - Foreign keys
                            Execute_DBForeignKeys();
                        }
                        else if (tcProperties.SelectedIndex == 5)
                        {
                            // 5 - Data 100 primeros
                            Execute_Data100();
                        }
                    }
                    
                }

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The six tab handlers each rerun one query against whatever DbmCurrentTable holds. If no
        /// table has been stored, the failure is swallowed inside the Execute method.
        /// </summary>
        private void tabItem_Data100Selected(object sender, RoutedEventArgs e)
        {
            Execute_Data100();
        }

        private void tabItem_ColumnSelected(object sender, RoutedEventArgs e)
        {
            Execute_DBColumn();
        }

        private void tabItem_ConstraintsSelected(object sender, RoutedEventArgs e)
        {
            Execute_DBConstraints();
        }

        private void tabItem_FKSelected(object sender, RoutedEventArgs e)
        {
            Execute_DBForeignKeys();
        }

        private void tabItem_IndexSelected(object sender, RoutedEventArgs e)
        {
            Execute_DBIndex();
        }

        private void tabItem_TableSelected(object sender, RoutedEventArgs e)
        {
            Execute_DBTable();
        }

        /// <summary>
        /// Doubles single quotes so that the name can sit inside a '...' literal. For example,
        /// Order's becomes 'Order''s'. A null value stays null, and concatenating null adds nothing
        /// to the query.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Doubles double quotes for a quoted identifier. For example, My"Tab becomes "My""Tab".
        /// </summary>
        private static string EscapeSqlIdentifier(string value)
        {
            return value == null ? null : value.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Builds a T-SQL TOP query and adds a schema prefix only when TableSchema has text. For
        /// schema dbo and table Orders, the query is SELECT TOP 100 * FROM "dbo"."Orders". The cast
        /// to TableEntity throws for any other EntityModel type, and that exception is swallowed.
        /// </summary>
        private void Execute_Data100()
        {

            try
            {
                string lNameSchema;

                if (string.IsNullOrEmpty(((TableEntity)DbmCurrentTable).TableSchema))
                {
                    lNameSchema = string.Empty;
                }
                else
                {
                    lNameSchema = "\"" + EscapeSqlIdentifier(((TableEntity)DbmCurrentTable).TableSchema) + "\".";
                }

                this.queryText.Text = "SELECT TOP 100 * FROM " + lNameSchema + "\"" + EscapeSqlIdentifier(DbmCurrentTable.Name) + "\"";
                // queryText must be assigned before ExecQuery is called, and the tag passed here
                // differs for each Execute method.
                ExecQuery("DATA100");
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Lists foreign keys where the current table is the referenced parent (rkeyid). Each row
        /// gives the child table, the constraint name and a column pair, so a two-column key yields
        /// two rows. The match is on table name alone.
        /// </summary>
        private void Execute_DBForeignKeys()
        {
            try
            {
                this.queryText.Text = @"SELECT 
												object_name(rkeyid) AS 'Parent Table',
												object_name(fkeyid) AS 'Child Table',
												object_name(constid) AS 'Foreign Key Name',
												c1.name AS 'Foreign Key Column',
												c2.name AS 'Reference Key Column'
												FROM
												sys.sysforeignkeys s
												INNER JOIN sys.syscolumns c1
												ON ( s.fkeyid = c1.id And s.fkey = c1.colid )
												INNER JOIN syscolumns c2
												ON ( s.rkeyid = c2.id And s.rkey = c2.colid )
												WHERE object_name(rkeyid) = '" + EscapeSqlLiteral(DbmCurrentTable.Name) + "'";
                // The name was escaped with EscapeSqlLiteral because it is compared inside a
                // quoted string literal, not used as an identifier.
                ExecQuery("FK");
            }
            catch (Exception ex)
            {
            }
            
        }

        /// <summary>
        /// Returns the objects whose type_desc ends in CONSTRAINT and whose parent object has the
        /// current table's name, with the schema of each constraint.
        /// </summary>
        private void Execute_DBConstraints()
        {
            try
            {
                this.queryText.Text = @"SELECT OBJECT_NAME(OBJECT_ID) AS 'Constraint Name',
												 SCHEMA_NAME(schema_id) AS 'Schema Name',
												 OBJECT_NAME(parent_object_id) AS 'Table Name',
												 type_desc AS 'Constraint Type'
												 FROM sys.objects
												 WHERE type_desc LIKE '%CONSTRAINT'
												 AND OBJECT_NAME(parent_object_id) = '" + EscapeSqlLiteral(DbmCurrentTable.Name) + "'";
                ExecQuery("CONSTRAINTS");
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Lists nonclustered indexes (type 2) on user tables ('U') that are neither unique nor
        /// primary keys. Each index gives one row per column, with its key_ordinal and whether it
        /// is only an included column.
        /// </summary>
        private void Execute_DBIndex()
        {
            try
            {
                this.queryText.Text = @"SELECT  
											i.name as 'Index Name',  
											o.name as 'Table Name',  
											ic.key_ordinal as 'Column Order', 
											ic.is_included_column as 'Is Included',  
											co.name as 'Column Name' 
											FROM sys.indexes i  
											JOIN sys.objects o on i.object_id = o.object_id 
											JOIN sys.index_columns ic on ic.object_id = i.object_id  
												and ic.index_id = i.index_id 
											JOIN sys.columns co on co.object_id = i.object_id  
												and co.column_id = ic.column_id 
											WHERE i.type = 2  
											AND i.is_unique = 0  
											AND i.is_primary_key = 0 
											AND o.type = 'U' 
											AND o.name = '" + EscapeSqlLiteral(DbmCurrentTable.Name) + "'";
                ExecQuery("INDEX");
            }
            catch(Exception ex)
            {
            }

        }

        /// <summary>
        /// Returns one row per column of the table, with its data type and nullability. The LEFT
        /// JOIN to KEY_COLUMN_USAGE gives NULL for a column with no key constraint and one row per
        /// constraint otherwise, so a column in two constraints appears twice. Table and column
        /// descriptions come from MS_Description extended properties.
        /// </summary>
        private void Execute_DBColumn()
        {
            try
            {
                this.queryText.Text = @"SELECT T.TABLE_NAME AS 'Table Name', 
												C.COLUMN_NAME AS 'Column Name', 
												C.DATA_TYPE AS 'Data Type',
												C.IS_NULLABLE AS 'Nullable',
												U.CONSTRAINT_NAME AS 'Constraint Name',
												A.table_desc AS 'Table Description',
												A.column_desc AS 'Column Description'
												FROM INFORMATION_SCHEMA.TABLES T JOIN INFORMATION_SCHEMA.COLUMNS C 
												ON T.TABLE_NAME = C.TABLE_NAME
												LEFT JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE U
												ON C.TABLE_CATALOG = U.TABLE_CATALOG
												  AND C.TABLE_SCHEMA = U.TABLE_SCHEMA
												  AND C.TABLE_NAME = U.TABLE_NAME
												  AND C.COLUMN_NAME = U.COLUMN_NAME
												LEFT JOIN  (SELECT  T.NAME AS _TableName, 
															TD.VALUE AS Table_Desc, 
															C.NAME AS _ColumnName, 
															CD.VALUE AS Column_Desc 
															FROM SYSOBJECTS T 
															INNER JOIN  SYSUSERS U 
																ON U.UID = T.UID 
															LEFT OUTER JOIN SYS.EXTENDED_PROPERTIES TD
																ON TD.MAJOR_ID = T.ID
																AND TD.MINOR_ID = 0 
																AND TD.NAME = 'MS_Description' 
															INNER JOIN  SYSCOLUMNS C
																ON C.ID = T.ID
															LEFT OUTER JOIN SYS.EXTENDED_PROPERTIES CD 
																ON CD.MAJOR_ID = C.ID
																AND CD.MINOR_ID = C.COLID 
																AND CD.NAME = 'MS_Description' 
															WHERE T.TYPE = 'u') A
															ON T.TABLE_NAME = A._TableName
															AND C.COLUMN_NAME = A._ColumnName
												WHERE T.TABLE_NAME NOT LIKE 'sys%'
												AND T.TABLE_NAME <> 'dtproperties'
												AND T.TABLE_SCHEMA <> 'INFORMATION_SCHEMA'
												AND T.TABLE_NAME = '" + EscapeSqlLiteral(DbmCurrentTable.Name) + "'";
                ExecQuery("COLUMN");
            }
            catch(Exception ex)
            {
            }
            
        }

        /// <summary>
        /// Returns the table's MS_Description, its create and modify dates, catalog, schema, type
        /// and highest column id used. DISTINCT folds the duplicate rows that the joins can
        /// produce.
        /// </summary>
        private void Execute_DBTable()
        {
            try
            {
                this.queryText.Text = @"SELECT DISTINCT DTA.NAME AS 'Table Name',
																			DTA.TableDescription AS 'Table Description',
																			S1.CREATE_DATE AS 'Creation Date',
																			S1.MODIFY_DATE AS 'Modification Date',
																			T1.TABLE_CATALOG AS 'Table Catalog',
																			T1.TABLE_SCHEMA AS 'Table Schema',
																			S1.TYPE_DESC AS 'Table Type',
																			S1.MAX_COLUMN_ID_USED AS 'Max Column ID Used'										                       						
																			FROM  (SELECT DISTINCT td.value AS 'TableDescription',
																			T.NAME
																			FROM            sysobjects t 
																			INNER JOIN  sysusers u 
																				ON          u.uid = t.uid 
																			LEFT OUTER JOIN sys.extended_properties td 
																				ON          td.major_id = t.id 
																				AND         td.minor_id = 0 
																				AND         td.name = 'MS_Description' 
																			WHERE t.type = 'u') AS DTA,
																			INFORMATION_SCHEMA.TABLES T1
																			INNER JOIN SYS.TABLES S1 ON T1.TABLE_NAME = S1.NAME
																			WHERE T1.TABLE_NAME NOT LIKE 'sys%'
																			AND T1.TABLE_NAME <> 'dtproperties'
																			AND T1.TABLE_SCHEMA <> 'INFORMATION_SCHEMA'
																			AND T1.TABLE_NAME = DTA.NAME
																			AND T1.TABLE_NAME = '" + EscapeSqlLiteral(DbmCurrentTable.Name) + "'";
                ExecQuery("TABLE");
            }
            catch(Exception ex)
            {
            }
        }


        /// <summary>
        /// Only the new-item placeholder row gets an immediate layout pass when it loads.
        /// </summary>
        private void dg_DBModel_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            if (e.Row.Item == CollectionView.NewItemPlaceholder)
            {
                e.Row.UpdateLayout();
            }
        }

        /// <summary>
        /// Every row being edited gets a layout pass before editing starts.
        /// </summary>
        private void dg_DBModel_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            e.Row.UpdateLayout();

        }

        // Se usa para actualizar informaci vez que se cambia el contenido de alguna celda
        private void dg_DBModel_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            // The edited row is found by the grid's SelectedIndex, and nothing is saved when it is
            // -1. ID holds the column name before the edit and is matched against colDB.Name
            // below.
            try
            {
                if (dg_DBModel.SelectedIndex != -1)
                {
                    string lID = ((ViewModelDBModeler)this.DataContext).DBmodeler[dg_DBModel.SelectedIndex].ID;
                    string lFieldName = ((ViewModelDBModeler)this.DataContext).DBmodeler[dg_DBModel.SelectedIndex].FieldName;
                    string lDataType = ((ViewModelDBModeler)this.DataContext).DBmodeler[dg_DBModel.SelectedIndex].DataTypeID;
                    string lPK = ((ViewModelDBModeler)this.DataContext).DBmodeler[dg_DBModel.SelectedIndex].IsPrimaryKey;
                    string lDesc = ((ViewModelDBModeler)this.DataContext).DBmodeler[dg_DBModel.SelectedIndex].Description;

                    EntityModel item = this.dataBaseExplorer.SelectedItem as EntityModel;
                    TreeViewItem treeItem = this.dataBaseExplorer.ItemContainerGenerator.ContainerFromItem(this.dataBaseExplorer.Items[0]) as TreeViewItem;
                    // The table index comes from the root container, the same way as in the
                    // selection handler. Tables[idx] is assumed to follow the same order as the
                    // tree's children.
                    int idx = treeItem.Items.IndexOf(item);
                    

                    // Validar que no se repita el nuevo nombre asignado
                    if (((ViewModelDBModeler)this.DataContext).DBmodeler.Where(t => t.FieldName.Replace("|", "_") == lFieldName.Replace("|", "_")).Count() > 1)
                    {
                        MessagesManager.Create(MessageType.Warning, "The column name '" + lFieldName + "' cannot be renamed, the name already exists or you have selected the same name");
                        // On a clash, the name is still saved but with a "__" prefix, so Price
                        // becomes __Price. This branch does not reselect the table, call SyncDB or
                        // show the update message.
                        lFieldName = "__" + lFieldName;

                        // ToList is used only to reach ForEach, and the column objects themselves
                        // are changed. Convert.ToBoolean accepts "True" or "False" in any case and
                        // gives false for null. Other text throws, and the catch reports it.
                        _currentDataBase.Tables[idx].Columns.ToList().ForEach(colDB =>
                        {
                            if (colDB.Name == lID)
                            {
                                colDB.Name = lFieldName;
                                colDB.DataType = lDataType;
                                colDB.IsPrimaryKey = Convert.ToBoolean(lPK);
                                colDB.Column_Desc = lDesc;
                            }
                        });

                        // A new ItemsSource array rebuilds the tree. UpdateLayout generates the
                        // root container so that ContainerFromItem can return it for expanding.
                        this.dataBaseExplorer.ItemsSource = new DataBaseEntity[] { _currentDataBase };
                        
                        this.dataBaseExplorer.UpdateLayout();
                        TreeViewItem tvi = this.dataBaseExplorer.ItemContainerGenerator.ContainerFromItem(this.dataBaseExplorer.Items[0]) as TreeViewItem;
                        tvi.IsExpanded = true;

                    }
                    else
                    {

                        // Same write-back as the clash branch, but with the name the user typed.
                        _currentDataBase.Tables[idx].Columns.ToList().ForEach(colDB =>
                        {
                            if (colDB.Name == lID)
                            {
                                colDB.Name = lFieldName;
                                colDB.DataType = lDataType;
                                colDB.IsPrimaryKey = Convert.ToBoolean(lPK);
                                colDB.Column_Desc = lDesc;
                            }
                        });

                        this.dataBaseExplorer.ItemsSource = new DataBaseEntity[] { _currentDataBase };

                        this.dataBaseExplorer.UpdateLayout();
                        TreeViewItem tvi = this.dataBaseExplorer.ItemContainerGenerator.ContainerFromItem(this.dataBaseExplorer.Items[0]) as TreeViewItem;
                        tvi.IsExpanded = true;

                        // The success message is shown only after the model and the tree have both
                        // been updated.
                        MessagesManager.Create(MessageType.Informal, "The table '" + DbmCurrentTable.Name + "' was updated");
                        // The table is reselected by name after the tree is rebuilt, and only then
                        // does SyncDB run.
                        dataBaseExplorer_selectTable(DbmCurrentTable.Name);
                        SyncDB();
                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure above, including a bad boolean or a missing container, is shown to
                // the user and not rethrown.
                MessagesManager.Create(MessageType.Warning, "The changes could not be saved: " + ex.Message);
            }


            // This runs even when the update above throws, because the catch block handles every
            // exception.
            e.Row.HeaderTemplate = null;
        }

        private void dg_DBModel_CurrentCellChanged(object sender, EventArgs e)
        {
        }


        private void dg_DBModel_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
        }

        private void dg_DBModel_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// A right-click on a table node opens the rename dialog modally. When it closes, the grid
        /// is cleared and SyncDB runs. idx stays -1 when nothing is selected, when the database
        /// node is selected, or when the root container is missing, and the user is then prompted
        /// to pick a table.
        /// </summary>
        private void dataBaseExplorer_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Incluir la validacin para mostrar la ventana solo en el explorador de base de datos
            if (tc.SelectedIndex == 1)
            {
                int idx = -1;
                EntityModel item = this.dataBaseExplorer.SelectedItem as EntityModel;
                TreeViewItem treeItem = this.dataBaseExplorer.ItemContainerGenerator.ContainerFromItem(this.dataBaseExplorer.Items[0]) as TreeViewItem;
                if ((item != null) && (treeItem != null))
                {
                    idx = treeItem.Items.IndexOf(item);
                }

                if (idx > -1)
                {
                    RenTableWindow renTable = new RenTableWindow();
                    renTable.ShowDialog();

                    ((ViewModelDBModeler)this.DataContext).ConvertToDBModeler(null);
                    SyncDB();
                }
                else
                {
                    MessagesManager.Create(MessageType.Informal, "Please select the table that you want to rename");
                }
            }
        }

        /// <summary>
        /// A null Text is read back as an empty string.
        /// </summary>
        private string SelectedFieldsHeader
        {
            get
            {
                return (SelectedFieldsHeaderText.Text == null) ? string.Empty : SelectedFieldsHeaderText.Text;
            }
            set
            {
                SelectedFieldsHeaderText.Text = value;
            }
        }

        #endregion

        /// <summary>
        /// Strips TextToIgnore from the selected tab's header text and parses what is left. For
        /// example, the header "Query 3" with TextToIgnore "Query" leaves "3", which gives 3. The
        /// method returns -1 when there are no tabs, no selection or no header. Leftover text that
        /// is not a number, or is above 32767, throws from Convert.ToInt16. A header that is not a
        /// TextBlock throws on the cast. Neither exception is caught here.
        /// </summary>
        public int GetSelectedTabItemIndex(string TextToIgnore)
        {
            int idx = -1;

            if (this.tabControl.Items.Count > 0)
            {
                if (this.tabControl.SelectedItem != null)
                {
                    if (((VisualQueryBuilder.Wpf.Controls.TabItem)this.tabControl.SelectedItem).Header != null)
                    {
                        VisualQueryBuilder.Wpf.Controls.TabItem selectedTabItem = ((VisualQueryBuilder.Wpf.Controls.TabItem)this.tabControl.SelectedItem);
                        if (selectedTabItem != null)
                        {
                            if (selectedTabItem.Header != null)
                            {
                                idx = Convert.ToInt16(((TextBlock)(selectedTabItem.Header)).Text.Replace(TextToIgnore, "").Trim());
                            }
                        }
                    }
                }
            }

            return idx;
        }

    }
}
