using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.CaseList.OutputTables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Rpt;

namespace PRIVARA.ViewModels.Reports
{
    /// <summary>
    /// Encapsulates access to report tables data and exposes high level functionality 
    /// for retrieving and manipulating this data.
    /// </summary>
    public class ReportTablesData
    {
        /// <summary>
        /// Default label for new columns.
        /// </summary>
        private const string NewColumnDefaultLabel = "New_Column";

        /// <summary>
        /// Label format that is used to create a new label when the default
        /// new column label is already in use.
        /// </summary>
        private const string NewColumnIncrementedLabel = "New_Column_{0}";

        /// <summary>
        /// The internal table name of the Blinds table.
        /// </summary>
        public const string TablesTableName = "Blinds";

        /// <summary>
        /// The internal table name of the Columns table.
        /// </summary>
        public const string ColumnsTableName = "Columns";

        /// <summary>
        /// The internal relation name of the TablesToColumns relation.
        /// </summary>
        public const string TablesToColumnsRelationName = "GroupToCases";

        /// <summary>
        /// The index of the column protection column.
        /// </summary>
        private const int ColumnProtectionColumnIndex = 7;

        /// <summary>
        /// The index of the column ownership column.
        /// </summary>
        private const int ColumnOwnershipIdColumnIndex = 6;

        /// <summary>
        /// The index of the column product column.
        /// </summary>
        private const int ColumnProductIdColumnIndex = 3;

        /// <summary>
        /// The index of the column stream column.
        /// </summary>
        private const int ColumnStreamIdColumnindex = 2;

        /// <summary>
        /// The index of the column order column.
        /// </summary>
        public const int ColumnOrderColumnIndex = 4;

        /// <summary>
        /// The label of the column label column.
        /// </summary>
        public const string ColumnLabelColumnLabel = "ColumnLabel";

        /// <summary>
        /// The label of the column status column.
        /// </summary>
        public const string ColumnStatusColumnLabel = "Status";

        /// <summary>
        /// The index of the column table id column.
        /// </summary>
        public const int ColumnTableIdColumnIndex = 0;

        /// <summary>
        /// The index of the table id column.
        /// </summary>
        private const int TableIdColumnIndex = 0;

        /// <summary>
        /// The index of the table user id column.
        /// </summary>
        private const int TableUserIdColumnIndex = 3;

        /// <summary>
        /// The index of the table protection column.
        /// </summary>
        public const int TableProtectionColumnIndex = 4;

        /// <summary>
        /// The index of the table DnD column.
        /// </summary>
        public const int TableDnDColumnIndex = 2;

        /// <summary>
        /// The label of the table label column.
        /// </summary>
        public const string TableLabelColumnLabel = "Label";

        #region protection values
        /// <summary>
        /// The value to save a table as if it is available to all.
        /// </summary>
        public const int TableProtectionAllValue = 0;

        /// <summary>
        /// The value to save a table as if it is public.
        /// </summary>
        public const int TableProtectionPublicValue = 1;

        /// <summary>
        /// The value to save a table as if it is private.
        /// </summary>
        public const int TableProtectionPrivateValue = 2;

        /// <summary>
        /// The value to save a table as if it is protected.
        /// </summary>
        public const int TableProtectionProtectedValue = 3;
        #endregion

        /// <summary>
        /// Io2 output tables data object.
        /// </summary>
        private readonly OutPutTablesUi _data;

        /// <summary>
        /// Indexes of the table protection values sorted in order of
        /// visual display.
        /// </summary>
        private readonly List<int> _tableProtectionOrder;

        /// <summary>
        /// Holds the current list of tables that can be queried.
        /// Will be refreshed any time tables are retrieved or
        /// a table is added or deleted.
        /// </summary>
        private IList<DataRow> _queryableTables;

        /// <summary>
        /// Holds the current list of product options for the currently selected columns.
        /// Will update each time a new table is selected.
        /// </summary>
        private IList<KeyValuePair<int, string>> _productOptions;

        /// <summary>
        /// Holds the current list of ownership options for the currently selected columns.
        /// Will update each time a new table is selected.
        /// </summary>
        private IList<KeyValuePair<int, string>> _ownershipOptions;

        /// <summary>
        /// Holds the current list of stream options for the currently selected columns.
        /// Will update each time a new table is selected.
        /// </summary>
        private IList<KeyValuePair<int, string>> _streamOptions;

        /// <summary>
        /// True if row changed and status is being updated, otherwise False.
        /// </summary>
        private bool _updatingStatus;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportTablesData"/> class.
        /// </summary>
        public ReportTablesData()
        {
            _data = new OutPutTablesUi();
            _queryableTables = new List<DataRow>();
            // The order in which protection is cycled by ToggleTableProtection; protected is not
            // part of the cycle.
            _tableProtectionOrder = new List<int>
            {
                TableProtectionPrivateValue,
                TableProtectionPublicValue,
                TableProtectionAllValue
            };
        }

        #region Getter and setter methods
        /// <summary>
        /// Simple get method for the report tables data set that first
        /// nulls all events on the tables, and then re-registers listed events.
        /// </summary>
        public DataView GetReportTables()
        {
            // Events are detached before loading so that filling the tables does not run the
            // status handler and mark loaded rows as edited or new.
            UnregisterTableEvents();

            _data.LoadOutputTables();

            // The cached list is rebuilt from the freshly loaded rows; name checks and
            // HasNewAllTable read only this list.
            _queryableTables = _data.RptGroupBlindTable.AsEnumerable().ToList();

            RegisterTableEvents();

            return _data.RptGroupBlindTable.DefaultView;
        }

        /// <summary>
        /// Saves the current state of the report tables and report table columns.
        /// </summary>
        public void SaveReportTables()
        {
            // Events stay detached after saving; GetReportTables must be called again to reattach
            // them.
            UnregisterTableEvents();

            _data.setAll();
        }

        #endregion

        /// <summary>
        /// Marks report table for deletion and any corresponding columns.
        /// </summary>
        public void DeleteTable(DataRow tableRow)
        {
            // The table is marked first, then each of its columns, and finally it is taken out of
            // the list used for name checks and the new "All" check.
            _data.MarkOutTableForUpdate(tableRow, RecordStatus.Delete);

            int tableId = GetTableId(tableRow);
            // Columns are matched by table id through the columns table's default view, so any row
            // filter on that view limits which columns are deleted.
            foreach (var column in tableRow.Table.DataSet.Tables[ColumnsTableName].DefaultView.Cast<DataRowView>()
                .Where(view => (int)view[TableIdColumnIndex] == tableId))
            {
                DeleteColumn(column.Row);
            }

            // Removes the row only from the cached list; the row itself stays in the data table
            // with its deleted status so the save can act on it.
            _queryableTables.Remove(tableRow);
        }

        /// <summary>
        /// Marks report column for deletion.
        /// </summary>
        /// <remarks>
        /// Additionally removes and reorders columns when a column was not saved.
        /// </remarks> 
        public void DeleteColumn(DataRow columnRow)
        {
            // if the column was added and not saved, remove it from the cache
            if (columnRow.RowState == DataRowState.Added)
            {
                // A column that was never saved has no stored record, so it is dropped from the
                // table instead of being marked for deletion.
                _data.RptColumnsTable.Rows.Remove(columnRow);
            }
            else
            {
                _data.MarkOutColumnForUpdate(columnRow, RecordStatus.Delete);
                // trying to save label as null will break Web because of a CHECK constraint
                columnRow[ColumnLabelColumnLabel] = string.Empty;
                // -1 marks the column as out of the visible order; the reordering methods skip or
                // sort it ahead of live columns.
                columnRow[ColumnOrderColumnIndex] = -1;
            }
        }

        #region Add Methods
        /// <summary>
        /// Adds new table to cache.
        /// </summary>
        public DataRow AddTable()
        {
            var tableRow = _data.AddHeaderTable();

            // The list is rebuilt so the new table is included in name checks and the new "All"
            // check.
            _queryableTables = _data.RptGroupBlindTable.AsEnumerable().ToList();

            return tableRow;
        }

        /// <summary>
        /// Adds a new column to the cache.
        /// </summary>
        public DataRow AddColumn(DataRow tableRow)
        {
            int tableId = (int)tableRow[TableIdColumnIndex];
            var columnRow = _data.AddColumn(tableId);

            #region Set default ownership for new column
            // Ownership, product and stream defaults are applied only after the matching
            // Get...Options method has been called; until then these fields keep whatever
            // AddColumn in the data object gave them.
            if (_ownershipOptions != null && _ownershipOptions.Count > 0)
            {
                // Check to see if the "Gross" option exists. If it does, use that.
                var kvp = _ownershipOptions.FirstOrDefault(x => x.Value == "Gross");
                // A default KeyValuePair has a null Value, so an empty Value here means no "Gross"
                // option was found and the first option, in label order, is used.
                columnRow[ColumnOwnershipIdColumnIndex] = !string.IsNullOrEmpty(kvp.Value)
                    ? kvp.Key
                    : _ownershipOptions[0].Key;
            }
            #endregion

            #region Set default product for new column
            if (_productOptions != null && _productOptions.Count > 0)
            {
                // The product field is given the option label, not its id.
                columnRow[ColumnProductIdColumnIndex] = _productOptions[0].Value;
            }
            #endregion

            #region Set default stream for new column
            if (_streamOptions != null && _streamOptions.Any())
            {
                // Prefers the stream whose id is 0. If there is none, or its label is empty, the
                // first stream in label order is used, again by label.
                var streams = _streamOptions.Where(b => b.Key == 0)
                    .Select(b => b.Value)
                    .ToList();

                if (streams.Any() && !string.IsNullOrEmpty(streams[0]))
                {
                    columnRow[ColumnStreamIdColumnindex] = streams[0];
                }
                else
                {
                    columnRow[ColumnStreamIdColumnindex] = _streamOptions[0].Value;
                }
            }
            #endregion

            // Set the column order to the last one in the grid by default
            int maxOrder = GetLastColumnOrder(tableRow);
            columnRow[ColumnOrderColumnIndex] = maxOrder + 1;

            // The label is chosen after the row is added, so the uniqueness check also sees the
            // new row's own current label.
            columnRow[ColumnLabelColumnLabel] = GetNewColumnLabel();

            return columnRow;
        }
        #endregion

        #region Column Ordering     

        public void ReorderVisibleTableColumns(DataRow tableRow)
        {
            if (tableRow == null) return;

            // Retrieve the child rows and sort
            var columnDataRows = tableRow
                .GetChildRows(TablesToColumnsRelationName)
                .OrderBy(childRow => childRow[ColumnOrderColumnIndex])
                .ToList();

            // Assign new order values
            int order = 1;
            foreach (var columnDataRow in columnDataRows)
            {
                // skip over unavailble column order
                if ((int)columnDataRow[ColumnOrderColumnIndex] != -1)
                {
                    // update order
                    columnDataRow[ColumnOrderColumnIndex] = order;

                    // increment to next order value
                    order++;
                }
            }
        }

        public void ProcessColumnOrderChange(DataRow sourceColumn)
        {
            if (sourceColumn == null) return;

            // Get the new order value from the sourceColumn
            int columnOrder = (int)sourceColumn[ColumnOrderColumnIndex];
            // Orders start at 1, so a typed zero or negative value is treated as the first
            // position.
            if (columnOrder < 1)
            {
                columnOrder = 1;
            }

            // Get the table from the given column
            var table = GetColumnTable(sourceColumn);
            if (table == null) return;

            // Get all columns of the table, sorted by order
            var columns = table
                .GetChildRows(TablesToColumnsRelationName)
                .OrderBy(childRow => childRow[ColumnOrderColumnIndex])
                .ToList();

            // Make sure the given order within bounds
            if (columnOrder > columns.Count)
            {
                // Values past the end become one past the last column, so the edited column is
                // placed after all the others.
                columnOrder = columns.Count + 1;
            }

            // Update the order of the appropriate columns
            var columnsToUpdate = columns
                .Where(childRow => childRow != sourceColumn && (int)childRow[ColumnOrderColumnIndex] >= columnOrder)
                .ToList();
            if (columnsToUpdate.Count > 0)
            {
                foreach (var column in columnsToUpdate)
                {
                    int orderValue = (int)column[ColumnOrderColumnIndex] + 1;
                    column.SetField(ColumnOrderColumnIndex, orderValue);
                }
            }

            // Compacts orders back to 1..n for the columns still in use.
            ReorderVisibleTableColumns(table);
        }

        /// <summary>
        /// Reorders the given columns when one is dragged onto the other.
        /// </summary>
        /// <param name="sourceColumn">The source column being dragged.</param>
        /// <param name="targetColumn">The target column being dropped over.</param>
        /// <param name="location">The location being dropped over.</param>
        public void ReorderColumns(DataRow sourceColumn, DataRow targetColumn, DropLocation location)
        {
            if (sourceColumn == null || targetColumn == null)
            {
                return;
            }

            var table = GetColumnTable(sourceColumn);
            if (table == null) return;

            int sourceOrder = (int)sourceColumn[ColumnOrderColumnIndex];

            var columns = table
                .GetChildRows(TablesToColumnsRelationName)
                .ToList();

            var targetOrder = (int)targetColumn[ColumnOrderColumnIndex];
            // Dropping on the right side means taking the slot after the target, so the target's
            // own order is kept.
            targetOrder = location == DropLocation.Left ? targetOrder : targetOrder + 1;

            // Dropping a column onto its own position, or just to the right of its left neighbour,
            // changes nothing.
            if (sourceOrder == targetOrder)
            {
                return;
            }

            // Determine if the order value of the source column should decrement other columns or increment them
            int direction = sourceOrder < targetOrder ? -1 : 0;

            // The source takes the target order before the others shift; it is excluded from the
            // increment pass so it keeps that value.
            sourceColumn[ColumnOrderColumnIndex] = targetOrder;

            // First shift other columns down by 1. Doing this avoids ordering column conflicts that would prevent saving
            var columnsToIncrement = columns.Where(row => (int)row[ColumnOrderColumnIndex] >= targetOrder && row != sourceColumn).ToList();
            foreach (var column in columnsToIncrement)
            {
                column.SetField(ColumnOrderColumnIndex, (int)column[ColumnOrderColumnIndex] + 1);
            }

            if (direction == 0)
            {
                return;
            }

            // Now decrement the affected columns by one
            var columnsToDecrement = columns.Where(row => (int)row[ColumnOrderColumnIndex] > sourceOrder).ToList();
            foreach (var column in columnsToDecrement)
            {
                int newOrder = (int)column[ColumnOrderColumnIndex] + direction;
                column.SetField(ColumnOrderColumnIndex, newOrder);
            }
        }
        #endregion

        #region Utility Methods

        /// <summary>
        /// Checks if there exists a table that meets all criteria for a new "All" table.
        /// </summary>
        public bool HasNewAllTable()
        {
            // True when an unsaved table with protection "All" is in the cached list.
            return _queryableTables
                .Any(row => (IsTableAll(row) && IsTableNew(row)));
        }

        /// <summary>
        /// Normalizes and checks existing Report tables against the given name.
        /// </summary>
        public bool TableNameExists(string name)
        {
            // Only return false when a name is null
            if (name == null) return false;

            // Normalize the new name
            string newName = name.Trim().Replace(" ", "_");

            // Determine if the new name matches an existing table
            foreach (var table in _queryableTables)
            {
                object tableLabel = table[TableLabelColumnLabel];
                // A DBNull label turns into an empty string through ToString, so it only matches a
                // name that is empty after trimming.
                if (tableLabel != null && newName.Equals(tableLabel.ToString().Trim(), StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Normalizes and checks existing Report columns have the given name.
        /// </summary>
        public bool ColumnExistsInTable(DataRow columnRow, string name)
        {
            var tableRow = GetColumnTable(columnRow);
                
            // Only return false when a column or name is null
            if (tableRow == null || name == null) return false;

            // Normalize the new name
            string newName = name.Trim().Replace(" ", "_");

            // Checks only the columns of this column's table, including the column itself, so a
            // caller renaming it to its current label gets true.
            return tableRow.GetChildRows(TablesToColumnsRelationName)
                .Any(row => newName.Equals(row[ColumnLabelColumnLabel].ToString().Trim(), StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Normalizes and checks all existing Report columns against the given name.
        /// </summary>
        public bool ColumnExists(string name)
        {
            // Only return false when a column or name is null
            if (name == null) return false;

            // Normalize the new name
            string newName = name.Trim().Replace(" ", "_");
            // Checks every column row in the cache, including rows marked deleted, whose labels
            // were set to an empty string.
            return _data.RptColumnsTable.AsEnumerable()
                .Select(row => row[ColumnLabelColumnLabel].ToString().Trim())
                .Any(existingLabel => newName.Equals(existingLabel, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Checks row for column protection.
        /// </summary>
        public bool IsColumnProtected(DataRow columnRow)
        {
            if (columnRow == null)
            {
                return false;
            }

            return (bool)columnRow[ColumnProtectionColumnIndex];
        }

        /// <summary>
        /// Compares the given tableRow owner id to the application instance CurrentUserClass user id.
        /// </summary>
        public bool UserOwnsTable(DataRow tableRow)
        {
            if (tableRow == null)
            {
                return false;
            }

            // Ownership is decided only by comparing the stored user id with the current user.
            return (int)tableRow[TableUserIdColumnIndex] == CurrentUserClass.Instance.CurrentUserId;
        }

        /// <summary>
        /// Checks if the given row is a table.
        /// </summary>
        public bool IsRowTable(DataRow row)
        {
            return row.Table.TableName == TablesTableName;
        }

        /// <summary>
        /// Checks if the given table is protected as public.
        /// </summary>
        public bool IsTablePublic(DataRow tableRow)
        {
            if (tableRow == null)
            {
                return false;
            }

            return (int)tableRow[TableProtectionColumnIndex] == TableProtectionPublicValue;
        }

        /// <summary>
        /// Checks if the given table is protected as private.
        /// </summary>
        public bool IsTablePrivate(DataRow tableRow)
        {
            if (tableRow == null)
            {
                return false;
            }

            return (int)tableRow[TableProtectionColumnIndex] == TableProtectionPrivateValue;
        }

        /// <summary>
        /// Checks if the given table is protected as 'Protected'.
        /// </summary>
        public bool IsTableProtected(DataRow tableRow)
        {
            if (tableRow == null)
            {
                return false;
            }

            return (int)tableRow[TableProtectionColumnIndex] == TableProtectionProtectedValue;
        }

        /// <summary>
        /// Checks if the given table can be dragged and dropped.
        /// </summary>
        public bool IsTableDnD(DataRow tableRow)
        {
            if (tableRow == null)
            {
                return false;
            }

            // Read through ItemArray, which copies every field of the row on each call.
            return (bool)tableRow.ItemArray[TableDnDColumnIndex];
        }

        /// <summary>
        /// Checks if the given table has protection as 'All'.
        /// </summary>
        public bool IsTableAll(DataRow tableRow)
        {
            if (tableRow == null)
            {
                return false;
            }

            return (int)tableRow[TableProtectionColumnIndex]
                   == TableProtectionAllValue;
        }

        /// <summary>
        /// Checks if the given table has a new table id.
        /// </summary>
        public bool IsTableNew(DataRow tableRow)
        {
            if (tableRow == null)
            {
                return false;
            }

            // New tables that have not been saved yet carry negative ids.
            return (int)tableRow[TableIdColumnIndex] < 0;
        }

        /// <summary>
        /// Marks the given column row as edited in the cache.
        /// </summary>
        public void SetColumnEdit(DataRow columnRow)
        {
            _data.MarkOutColumnForUpdate(columnRow, RecordStatus.Change);
        }

        /// <summary>
        /// Gets the parent row of the given report column data row.
        /// </summary>
        public DataRow GetColumnTable(DataRow columnRow)
        {
            return columnRow?.GetParentRow(TablesToColumnsRelationName);
        }

        /// <summary>
        /// Retrieves all product options.
        /// </summary>
        public IList<KeyValuePair<int, string>> GetProductOptions()
        {
            // Duplicates are removed by the struct's equality before sorting; the stream and
            // ownership lists are not de-duplicated.
            List<CorpProductStruc> productOptionsList = OutputTablesClass.OutputTablesClassInstance.ProductList.Distinct().ToList();

            _productOptions =
                new List<KeyValuePair<int, string>>(productOptionsList.OrderBy(option => option.Label)
                    .Select(option => new KeyValuePair<int, string>(option.CorpProductId, option.Label.Trim())));

            return _productOptions;
        }

        /// <summary>
        /// Gets all stream options.
        /// </summary>
        public IList<KeyValuePair<int, string>> GetStreamOptions()
        {
            phdBaseListCl<CorpStreamStruc> streamsOptionsList = OutputTablesClass.OutputTablesClassInstance.StreamList;

            _streamOptions =
                new List<KeyValuePair<int, string>>(streamsOptionsList.OrderBy(option => option.Label)
                    .Select(option => new KeyValuePair<int, string>(option.StreamId, option.Label.Trim())));

            return _streamOptions;
        }

        /// <summary>
        /// Gets all ownership options.
        /// </summary>
        public IList<KeyValuePair<int, string>> GetOwnershipOptions()
        {
            phdBaseListCl<LabelStreamInterestTypeStruc> ownershipOptionsList = OutputTablesClass.OutputTablesClassInstance.InterestTypeList;

            _ownershipOptions =
                new List<KeyValuePair<int, string>>(ownershipOptionsList.OrderBy(option => option.Label)
                    .Select(option => new KeyValuePair<int, string>(option.InterestTypeId, option.Label.Trim())));

            return _ownershipOptions;
        }

        /// <summary>
        /// Gets the table Id from the given report table data row.
        /// </summary>
        public int GetTableId(DataRow tableRow)
        {
            // Returns -1 for null or non-table rows, which is also the signal used for "no id".
            if (tableRow == null || tableRow.Table.TableName != TablesTableName)
            {
                return -1;
            }

            return (int)tableRow[TableIdColumnIndex];
        }

        /// <summary>
        /// Gets the protection value for the given report table data row.
        /// </summary>
        public int GetTableProtectionValue(DataRow tableRow)
        {
            if (tableRow == null)
            {
                return -1;
            }

            int value;
            // Any value that does not parse as an integer, such as DBNull, is reported as -1 and
            // makes ToggleTableProtection do nothing.
            return int.TryParse(tableRow.ItemArray[TableProtectionColumnIndex].ToString(), out value) ? value : -1;
        }

        /// <summary>
        /// Toggles the current protection of the given report table data row.
        /// </summary>
        public void ToggleTableProtection(DataRow tableRow, int[] excludedProtections)
        {
            // Get the tables protection value
            int tableProtection = GetTableProtectionValue(tableRow);
            if (tableProtection == -1)
            {
                return;
            }

            // Get the index of the protection value in the order
            int tableOrder = _tableProtectionOrder.IndexOf(tableProtection) + 1;
            if (tableOrder == 0) return;

            // Change the order direction if it would exceed the values
            int tableProtectionOrderLength = _tableProtectionOrder.Count;
            // Wraps from the end of the cycle back to the start: all (index 2, so 3 after +1)
            // returns to private.
            if (tableOrder >= tableProtectionOrderLength)
            {
                tableOrder = 0;
            }

            // Iterate the order until you can get a value that isn't excluded
            int newTableProtection = -1;
            // The loop ends only when it finds a value not in excludedProtections, so the caller
            // must pass a non-null array that leaves at least one of private, public or all.
            while (newTableProtection == -1)
            {
                int possibleNewTableProtection = _tableProtectionOrder[tableOrder];

                if (!excludedProtections.Contains(possibleNewTableProtection))
                {
                    newTableProtection = possibleNewTableProtection;
                }
                else
                {
                    tableOrder++;
                    if (tableOrder == tableProtectionOrderLength)
                    {
                        tableOrder = 0;
                    }

                }
            }

            // Set the protection value
            SetTableProtection(tableRow, newTableProtection);

            // Ensure the row is "edit"ted unless it is a new table
            if (!IsTableNew(tableRow))
            {
                _data.MarkOutTableForUpdate(tableRow, RecordStatus.Change);
            }
        }
        #endregion

        /// <summary>
        /// Updates the status to "edit"ed when a user modifies an existing row.
        /// </summary>
        private void RptColumnsTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            // Marking a row's status writes to the row and raises RowChanged again; this flag
            // stops that nested event from being handled.
            if (_updatingStatus) return;

            _updatingStatus = true;

            // Only change and add actions set a status; deletes, commits and rollbacks are ignored
            // here.
            if (e.Action == DataRowAction.Change)
            {
                SetChangedStatus(e.Row);
            }
            else if (e.Action == DataRowAction.Add)
            {
                SetAddStatus(e.Row);
            }

            _updatingStatus = false;
        }

        #region Event registration helpers
        /// <summary>
        /// Registers events for the report tables.
        /// </summary>
        private void RegisterTableEvents()
        {
            if (_data.RptColumnsTable != null)
            {
                // row has changed event for Reports Column Tab
                _data.RptColumnsTable.RowChanged += RptColumnsTableRowChanged;
            }

            if (_data.RptGroupBlindTable != null)
            {
                // row has changed event for Reports Column Tab
                _data.RptGroupBlindTable.RowChanged += RptColumnsTableRowChanged;
            }
        }

        /// <summary>
        /// Unregister events for the report tables.
        /// </summary>
        private void UnregisterTableEvents()
        {
            if (_data.RptColumnsTable != null)
            {
                // row has changed event for Reports Column Tab
                _data.RptColumnsTable.RowChanged -= RptColumnsTableRowChanged;
            }

            if (_data.RptGroupBlindTable != null)
            {
                // row has changed event for Reports Column Tab
                _data.RptGroupBlindTable.RowChanged -= RptColumnsTableRowChanged;
            }
        }
        #endregion

        #region Private helper methods
        private int GetLastColumnOrder(DataRow tableRow, DataRow ignoreColumnRow = null)
        {
            var columns = tableRow.GetChildRows(TablesToColumnsRelationName).ToList();
            // Passing a row to ignore leaves it out of the maximum; with no column left, Max
            // throws on the empty sequence.
            if (ignoreColumnRow != null && columns.Contains(ignoreColumnRow))
            {
                columns.Remove(ignoreColumnRow);
            }

            // Find the row with the highest order
            return columns.Max(row => (int)row[ColumnOrderColumnIndex]);
        }
        /// <summary>
        /// Gets an incremental default new label based off of the DefaultLabel field.
        /// </summary>
        private string GetNewColumnLabel()
        {
            int querylabelcounter = 1;
            bool exists;
            string label = NewColumnDefaultLabel;
            do
            {
                exists = ColumnExists(label);
                if (exists)
                {
                    // Tries New_Column, then New_Column_1, New_Column_2 and so on until no column
                    // in any table uses that name, ignoring case.
                    label = string.Format(NewColumnIncrementedLabel, querylabelcounter++);
                }
            } while (exists);

            return label;
        }

        /// <summary>
        /// Sets the status of the given data row as "edit" if it is still unchanged.
        /// </summary>
        private void SetChangedStatus(DataRow row)
        {
            // Only unchanged rows become edited, so rows already new or deleted keep that status.
            if ((RecordStatus)row[ColumnStatusColumnLabel] == RecordStatus.Clean)
            {
                if (IsRowTable(row))
                {
                    _data.MarkOutTableForUpdate(row, RecordStatus.Change);
                }
                else
                {
                    _data.MarkOutColumnForUpdate(row, RecordStatus.Change);
                }
            }
        }

        /// <summary>
        /// Sets the status of the given data row as "new".
        /// </summary>
        private void SetAddStatus(DataRow row)
        {
            if (IsRowTable(row))
            {
                _data.MarkOutTableForUpdate(row, RecordStatus.Insert);
            }
            else
            {
                _data.MarkOutColumnForUpdate(row, RecordStatus.Insert);
            }
        }

        /// <summary>
        /// Sets the protection value of the given tableRow.
        /// </summary>
        private void SetTableProtection(
            DataRow tableRow,
            int protectionValue)
        {
            if (tableRow == null || tableRow.Table.TableName != TablesTableName)
            {
                return;
            }

            // Values other than the four protection constants are ignored and leave the row
            // unchanged.
            switch (protectionValue)
            {
                case TableProtectionPrivateValue:
                    tableRow[TableProtectionColumnIndex] = TableProtectionPrivateValue;
                    break;
                case TableProtectionPublicValue:
                    tableRow[TableProtectionColumnIndex] = TableProtectionPublicValue;
                    break;
                case TableProtectionAllValue:
                    tableRow[TableProtectionColumnIndex] = TableProtectionAllValue;
                    break;
                case TableProtectionProtectedValue:
                    tableRow[TableProtectionColumnIndex] = TableProtectionProtectedValue;
                    break;
            }
        }

        #endregion
    }
}
