/*
 * Lets the user edit the descriptions and aliases of a database's tables and columns in a dialog
 * that can be applied or undone. The constructor binds the database as DataContext and as the only
 * root of the tree, then snapshots every table and column alias that has a value. OK or Return
 * saves metadata through MetadataManager and sets DialogResult true; Cancel or Escape restores
 * aliases from the snapshot and sets it false. In WPF, setting DialogResult on a window opened
 * with ShowDialog closes it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using VisualQueryBuilder.Entities;
using VisualQueryBuilder.Enums;

namespace VisualQueryBuilder.Windows
{
    public partial class MetadataWindow : Window
    {
        /// <summary>
        ///     Contains alias object before any editing.
        /// </summary>
        /// 
        Dictionary<Guid, EntityAlias> _originalAliases;

        /// <summary>
        /// The snapshot is taken before the window is shown, so it holds the aliases as they were
        /// on entry.
        /// </summary>
        public MetadataWindow(DataBaseEntity database)
        {
            InitializeComponent();

            DataContext = database;

            // A one-element array makes the database the tree's only root, which
            // MetadataWindow_Loaded relies on when it reads Items[0].
            dataBaseExplorer.ItemsSource = new DataBaseEntity[] { database };

            // Expansion waits for Loaded because tree item containers are not generated before the
            // window loads.
            Loaded += MetadataWindow_Loaded;

            GetOrignialAliases(database);
        }

        /// <summary>
        ///     Copies aliases of tables objects.
        /// </summary>
        /// <param name="database"></param>
        /// 
        void GetOrignialAliases(DataBaseEntity database)
        {
            // Only aliases whose HasValue is true are stored, keyed by alias Id; RevertAliases
            // treats any alias missing here as having started empty and clears it.
            _originalAliases = new Dictionary<Guid, EntityAlias>();

            foreach (var tableEntity in database.Tables)
            {
                if (tableEntity.Alias.HasValue)
                {
                    // Dictionary.Add throws ArgumentException if two aliases share an Id.
                    _originalAliases.Add(tableEntity.Alias.Id, tableEntity.Alias.Clone() as EntityAlias);
                }

                if (tableEntity.Columns != null)
                {
                    foreach (var columnEntity in tableEntity.Columns)
                    {
                        if (columnEntity.Alias.HasValue)
                        {
                            _originalAliases.Add(columnEntity.Alias.Id, columnEntity.Alias.Clone() as EntityAlias);
                        }
                    }
                }
            }
        }


        /// <summary>
        ///     Reverts all aliases of tables and columns.
        /// </summary>
        /// <param name="database"></param>
        /// 
        void RevertAliases(DataBaseEntity database)
        {
            foreach (var tableEntity in database.Tables)
            {
                // Example: a table whose alias had a value on entry gets that snapshot back
                // through ApplyData; a table whose alias was empty on entry, even if given one in
                // the dialog, gets ClearData.
                if (_originalAliases.ContainsKey(tableEntity.Alias.Id))
                {
                    tableEntity.Alias.ApplyData(_originalAliases[tableEntity.Alias.Id]);
                }
                else
                {
                    tableEntity.Alias.ClearData();
                }

                if (tableEntity.Columns != null)
                {
                    foreach (var columnEntity in tableEntity.Columns)
                    {
                        if (_originalAliases.ContainsKey(columnEntity.Alias.Id))
                        {
                            columnEntity.Alias.ApplyData(_originalAliases[columnEntity.Alias.Id]);
                        }
                        else
                        {
                            columnEntity.Alias.ClearData();
                        }
                    }
                }
            }
        }

        #region Events


        /// <summary>
        ///     Enters ok state.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// 
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            ExecApply();
        }

        /// <summary>
        ///     Enters cancel state.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// 
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ExecCancel();
        }

        /// <summary>
        ///     Closes window and reverts all changes.
        /// </summary>
        /// 
        void ExecCancel()
        {
            //revert ALL changes to Aliases
            RevertAliases(DataContext as DataBaseEntity);

            //application state
            DialogResult = false;
        }

        /// <summary>
        ///     Closes window and saves all metadata.
        /// </summary>
        /// 
        void ExecApply()
        {
            //save metadata
            var metadataManager = new Managers.MetadataManager();
            // If SaveMetadata throws, DialogResult is never set and the dialog stays open.
            metadataManager.SaveMetadata(DataContext as DataBaseEntity);

            //application state
            DialogResult = true;
        }

        private void dataBaseExplorer_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var db = dataBaseExplorer.SelectedItem as EntityModel;

            // Both description boxes become read-only when nothing is selected, when the selection
            // is not an EntityModel, or when it is the database node; tables, columns and other
            // entities stay editable.
            txtDescription.IsReadOnly = txtLongDescription.IsReadOnly = db == null || db.EntityType == EntityType.Database;
        }

        private void MetadataWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Items[0] is the database root set in the constructor; expanding its container shows
            // the tables on open.
            var item = dataBaseExplorer.ItemContainerGenerator.ContainerFromItem(dataBaseExplorer.Items[0]) as System.Windows.Controls.TreeViewItem;

            item.IsExpanded = true;
        }

        
        #endregion

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape cancels and Return applies, mirroring the two buttons.
            if (e.Key == Key.Escape)
            {
                ExecCancel();
            }

            if (e.Key == Key.Return)
            {
                ExecApply();
            }
        }
    }
}
