using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.Resources.Properties;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Reports;

namespace PRIVARA.PHDWin
{
    /// <summary>
    /// The report tables dialog: the report output tables and the columns of the chosen table,
    /// read when the dialog opens, edited, added, deleted and reordered here, and saved with its
    /// Save button.
    /// </summary>
    public class UcReportTables : UserControl
    {
        /// <summary>
        /// The single shared dialog, created on first use by Instance.
        /// </summary>
        private static UcReportTables _instance;
        private ReportTablesData _data;
        /// <summary>
        /// Users cannot add or delete rows in the grid itself. Rows come and go only through the
        /// buttons, which go through _data.
        /// </summary>
        private readonly DataGrid _tables = new DataGrid { AutoGenerateColumns = true, CanUserAddRows = false, CanUserDeleteRows = false, Margin = new Thickness(0, 0, 0, 6) };
        private readonly DataGrid _columns = new DataGrid { AutoGenerateColumns = true, CanUserAddRows = false, CanUserDeleteRows = false, Margin = new Thickness(0, 0, 0, 6) };

        private UcReportTables()
        {
            var save = new Button { Content = "Save", Width = 75, HorizontalAlignment = HorizontalAlignment.Right };
            save.Click += (s, e) => Save();
            var tableButtons = new StackPanel { Orientation = Orientation.Horizontal };
            tableButtons.Children.Add(NewButton(UIResources.ReportTablesAddTableButtonLabel, AddTable));
            tableButtons.Children.Add(NewButton(UIResources.ReportTablesDeleteTableButtonLabel, DeleteTable));
            var columnButtons = new StackPanel { Orientation = Orientation.Horizontal };
            columnButtons.Children.Add(NewButton(UIResources.ReportTablesAddColumnButtonLabel, AddColumn));
            columnButtons.Children.Add(NewButton(UIResources.ReportTablesDeleteColumnButtonLabel, DeleteColumn));
            columnButtons.Children.Add(NewButton("Up", () => MoveColumn(-1)));
            columnButtons.Children.Add(NewButton("Down", () => MoveColumn(1)));

            var panel = new Grid { Margin = new Thickness(6) };
            UIElement[] rows = { tableButtons, _tables, columnButtons, _columns, save };
            for (var i = 0; i < rows.Length; i++)
            {
                // Both grids get star rows and split the leftover height equally. The button rows
                // take only their content's height.
                var sized = rows[i] is DataGrid;
                panel.RowDefinitions.Add(new RowDefinition { Height = sized ? new GridLength(1, GridUnitType.Star) : GridLength.Auto });
                Grid.SetRow(rows[i], i);
                panel.Children.Add(rows[i]);
            }
            Content = panel;

            _tables.SelectionChanged += (s, e) => ShowColumns();
            _tables.CellEditEnding += TablesCellEditEnding;
            // Protected columns cannot enter edit mode at all, matching DeleteColumn's refusal to
            // remove them.
            _columns.BeginningEdit += (s, e) => e.Cancel = _data.IsColumnProtected((e.Row.Item as DataRowView)?.Row);
            _columns.CellEditEnding += ColumnsCellEditEnding;
            // The order changes only through the Up and Down buttons, which keep the orders unique.
            _columns.AutoGeneratingColumn += (s, e) => e.Column.IsReadOnly = e.PropertyName == "ColumnOrder";
            // Loaded fires each time the dialog is shown again, and Reload replaces _data, so
            // unsaved edits are dropped on reopening.
            Loaded += (s, e) => Reload();
        }

        public static UcReportTables Instance => _instance ?? (_instance = new UcReportTables());

        private static Button NewButton(string text, Action action)
        {
            var button = new Button { Content = text };
            button.Click += (s, e) => action();
            return button;
        }

        private DataRow SelectedTable => (_tables.SelectedItem as DataRowView)?.Row;

        private DataRow SelectedColumn => (_columns.SelectedItem as DataRowView)?.Row;

        /// <summary>
        /// Reads the tables into a new data object each time, so a second read does not add the
        /// loaded rows again. Tables and columns marked for deletion are not shown.
        /// </summary>
        private void Reload()
        {
            try
            {
                _data = new ReportTablesData();
                var tables = _data.GetReportTables();
                // Read for the defaults AddColumn gives a new column.
                _data.GetOwnershipOptions();
                _data.GetProductOptions();
                _data.GetStreamOptions();
                // The columns grid is cleared first so it does not keep showing child rows of the
                // previous data object.
                _columns.ItemsSource = null;
                // Rows whose Status is Delete stay in the table until saved but are hidden here.
                _tables.ItemsSource = new DataView(tables.Table) { RowFilter = "Status <> " + (int)RecordStatus.Delete };
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        private void ShowColumns()
        {
            var table = _tables.SelectedItem as DataRowView;
            // With no table selected, or a table whose row is detached from its DataTable, the
            // columns grid is left empty.
            if (table == null || table.Row.RowState == DataRowState.Detached)
            {
                _columns.ItemsSource = null;
                return;
            }

            var columns = table.CreateChildView(ReportTablesData.TablesToColumnsRelationName);
            // Sorted by ColumnOrder, so a column's index in the grid follows its order, which
            // MoveColumn relies on.
            columns.Sort = "ColumnOrder";
            columns.RowFilter = "Status <> " + (int)RecordStatus.Delete;
            _columns.ItemsSource = columns;
        }

        private void AddTable()
        {
            var table = _data.AddTable();
            // Selecting the new row raises SelectionChanged, which shows its columns.
            SelectRow(_tables, table);
        }

        private void DeleteTable()
        {
            var table = SelectedTable;
            if (table == null) return;
            _data.DeleteTable(table);
        }

        private void AddColumn()
        {
            var table = SelectedTable;
            if (table == null) return;
            SelectRow(_columns, _data.AddColumn(table));
        }

        private void DeleteColumn()
        {
            var column = SelectedColumn;
            if (column == null || _data.IsColumnProtected(column)) return;
            _data.DeleteColumn(column);
        }

        /// <summary>
        /// Moves the chosen column one place up (-1) or down (1) among the shown columns.
        /// </summary>
        private void MoveColumn(int step)
        {
            var column = SelectedColumn;
            // The index is in the sorted, filtered view, so hidden deleted columns are skipped.
            // For example, index 0 with step -1 gives -1, so the move does nothing.
            var target = _columns.SelectedIndex + step;
            if (column == null || target < 0 || target >= _columns.Items.Count) return;

            var targetColumn = ((DataRowView)_columns.Items[target]).Row;
            // Moving up places the column to the left of (before) the target, and moving down
            // places it to the right of (after) it.
            _data.ReorderColumns(column, targetColumn, step < 0 ? DropLocation.Left : DropLocation.Right);
            _data.ReorderVisibleTableColumns(_data.GetColumnTable(column));
            // The column is reselected because the re-sorted view may have moved it to a new
            // index.
            SelectRow(_columns, column);
        }

        private static void SelectRow(DataGrid grid, DataRow row)
        {
            // The search is linear. If the row is not in the view, for example because it is
            // filtered out, the selection is left unchanged.
            foreach (var item in grid.Items)
            {
                if (item is DataRowView view && view.Row == row)
                {
                    grid.SelectedItem = item;
                    grid.ScrollIntoView(item);
                    return;
                }
            }
        }

        private void TablesCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction != DataGridEditAction.Commit || (string)e.Column.Header != ReportTablesData.TableLabelColumnLabel) return;
            var name = (e.EditingElement as TextBox)?.Text;
            var current = (e.Row.Item as DataRowView)?.Row[ReportTablesData.TableLabelColumnLabel].ToString();
            // Keeping the current name passes, even though that name already exists.
            if (name == current || !_data.TableNameExists(name)) return;
            // Cancelling keeps the cell in edit mode with the typed text, so the user can correct
            // it.
            e.Cancel = true;
            DialogService.Instance.ShowMessage(UIResources.ReportTablesTableNameExistsError, UIResources.ReportRibbonTablesButtonLabel);
        }

        private void ColumnsCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction != DataGridEditAction.Commit || (string)e.Column.Header != ReportTablesData.ColumnLabelColumnLabel) return;
            var name = (e.EditingElement as TextBox)?.Text;
            var column = (e.Row.Item as DataRowView)?.Row;
            // A duplicate label counts only within the same table. Unchanged names and rows
            // without a DataRow pass.
            if (column == null || name == column[ReportTablesData.ColumnLabelColumnLabel].ToString() || !_data.ColumnExistsInTable(column, name)) return;
            e.Cancel = true;
            DialogService.Instance.ShowMessage(UIResources.ReportTablesColumnNameExistsError, UIResources.ReportRibbonTablesButtonLabel);
        }

        private void Save()
        {
            try
            {
                _data.SaveReportTables();
                // Reloading after a save re-reads everything, which clears both grids' selections.
                Reload();
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }
    }
}
