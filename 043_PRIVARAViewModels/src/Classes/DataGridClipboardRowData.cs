using Infragistics.Windows.DataPresenter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;

namespace PRIVARA.ViewModels.Classes
{

    /// <summary>
    /// Contains the Data from a row in a Data Grid
    /// </summary>
    public struct DataGridClipboardRowData
    {
        /// <summary>
        /// The Row Index, designates owner of DataItem
        /// </summary>
        public int RowIndex;
        /// <summary>
        /// List of Cell Data from this row
        /// </summary>
        public List<DataGridClipboardCellData> CellData;
        /// <summary>
        /// The DataItem object, usually a object from the Model ListView
        /// </summary>
        public object DataItem;

        /// <summary>
        /// Constructor to use when building an empty row
        /// </summary>
        /// <param name="row"></param>
        public DataGridClipboardRowData(int row)
        {
            // A blank row has no DataItem and an empty cell list that callers fill through
            // AddCell.
            RowIndex = row;
            DataItem = null;
            CellData = new List<DataGridClipboardCellData>();
        }

        /// <summary>
        /// Constructor to use when extracting data from a Data Grid
        /// </summary>
        /// <param name="dataRecord"></param>
        public DataGridClipboardRowData(DataRecord dataRecord)
        {
            // RowIndex is the record's index in its grid, and DataItem keeps a reference to the
            // bound object.
            RowIndex = dataRecord.Index;

            DataItem = dataRecord.DataItem;

            CellData = new List<DataGridClipboardCellData>();

            // Only visible, copyable cells are captured, in the record's cell order rather than
            // screen order.
            foreach (var c in dataRecord.Cells.Where(c => DataGridClipboardHelper.IsValidCell(c)))
            {
                AddCell(c);
            }
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="row"></param>
        public DataGridClipboardRowData(DataGridClipboardRowData row)
        {
            // The copy never carries DataItem across, and each cell is deep-copied so changes do
            // not reach the source row.
            RowIndex = row.RowIndex;

            DataItem = null;

            CellData = new List<DataGridClipboardCellData>();

            foreach (var c in row.CellData)
            {
                CellData.Add(new DataGridClipboardCellData(c));
            }
        }

        /// <summary>
        /// Stores a cell from a Data Grid
        /// </summary>
        /// <param name="cell"></param>
        public void AddCell(Cell cell)
        {
            CellData.Add(new DataGridClipboardCellData(cell));
        }

        /// <summary>
        /// Adds cell data from a custom source
        /// </summary>
        /// <param name="value"></param>
        /// <param name="index"></param>
        /// <param name="dataType"></param>
        /// <param name="columnName"></param>
        public void AddCell<T>(T value, int index, TypeCode dataType, string columnName = null)
        {
            CellData.Add(new DataGridClipboardCellData(index, columnName, value) { DataType = dataType });
        }

        /// <summary>
        /// Sort this row by Column Index (not offset by column name)
        /// </summary>
        public void Sort()
        {
            // Sorting reassigns CellData. Because this is a struct, the change applies only to the
            // copy this is called on.
            CellData = CellData.OrderBy(c => c.ColumnDisplayIndex).ToList();
        }

        /// <summary>
        /// Overwrites the cell data in this record with data copied to clipboard
        /// </summary>
        /// <param name="record"></param>
        public bool OverwriteRecord(DataRecord record, bool overwriteReadOnlyCells, bool clearCellToNull, bool matchColumnNames, List<string> skipCells = null)
        {
            bool dataChanged = false;

            // First try matching by column name. This needs every copied cell to have a name, and
            // it ends here only if something actually changed.
            if (matchColumnNames)
            {
                // Verify we have column names to match against
                if (CellData.All(c => !string.IsNullOrEmpty(c.ColumnName)))
                {
                    foreach (var col in CellData)
                    {
                        // Skip cells that we don't want data to be pasted to
                        if (skipCells != null && skipCells.Contains(col.ColumnName))
                        {
                            continue;
                        }

                        Cell cell = record.Cells.FirstOrDefault(c => c.Field.Name == col.ColumnName && DataGridClipboardHelper.IsValidCell(c));

                        // Only an IsEnabled value of exactly false is skipped. True and null are
                        // both allowed.
                        if (cell != null && cell.IsEnabled != false)
                        {
                            if (col.OverwriteCell(cell, overwriteReadOnlyCells, clearCellToNull) == true)
                            {
                                dataChanged = true;
                            }
                        }
                    }

                    // We found a match by column name, finish here
                    if (dataChanged)
                    {
                        return true;
                    }
                }
            }

            // No exact column name match, just paste in order: Left to Right
            int index = 0;
            foreach (var cell in record.Cells.Where(c => DataGridClipboardHelper.IsValidCell(c)).OrderBy(c => c.Field.ActualPosition.Column).ToList())
            {
                // Skip cells that we don't want data to be pasted to
                if (skipCells != null && skipCells.Contains(cell.Field.Name))
                {
                    // A skipped target still uses up one copied cell, so the columns after it stay
                    // aligned.
                    index++;
                    continue;
                }

                if (index >= CellData.Count)
                {
                    // we are done, no more cells to paste data into
                    break;
                }

                TypeCode? pasteFieldDataType = DataGridClipboardHelper.GetCellDataType(cell.Field);

                if (pasteFieldDataType != null)
                {
                    // A date column accepts only a DateTime value, a DateTime stored as an Object,
                    // or a string that DateTime.TryParse accepts. Anything else leaves the target
                    // unchanged.
                    if (DataGridClipboardHelper.IsDateTimeType(pasteFieldDataType.Value))
                    {
                        // We expect a valid date, verify the copied data is....if it is
                        if (CellData[index].DataType != TypeCode.DateTime)
                        {
                            bool validDateCell = false;

                            switch (CellData[index].DataType)
                            {
                                case TypeCode.Object:
                                    // Date is stored as an object, check if it is a date object
                                    if (CellData[index].CellValue is DateTime)
                                    {
                                        validDateCell = true;
                                    }
                                    break;
                                case TypeCode.String:
                                    // Date is stored as text, check if we can convert it back into a date object
                                    DateTime str_convert;
                                    if (CellData[index].CellValue is string && DateTime.TryParse( (string)CellData[index].CellValue, out str_convert))
                                    {
                                        validDateCell = true;
                                    }
                                    break;
                            }

                            // Not a compatible column, don't paste anything here
                            if (!validDateCell)
                            {
                                // Unlike a skipped cell, index is not advanced here. The same
                                // copied value is tried against the next target column.
                                continue;
                            }
                        }
                    }
                }

                // In the positional pass, read-only cells are never overwritten, whatever
                // overwriteReadOnlyCells says.
                bool? result = CellData[index].OverwriteCell(cell, false, clearCellToNull);

                // A null result means the cell was not used, so the copied value is offered to the
                // next target.
                if (result != null)
                {
                    if (result == true)
                    {
                        dataChanged = true;
                    }

                    index++;
                }
            }

            return dataChanged;
        }

        /// <summary>
        /// Retrieves a DateTime value from within this paste data and removes that cell from the cell data if found.
        /// </summary>
        /// <returns></returns>
        public DateTime? GetDateFromPasteData()
        {
            DateTime? date = null;

            for (int index = 0; index < CellData.Count; index++)
            {
                // Only cells typed as DateTime are looked at. The first one that yields a date is
                // removed so it is not pasted as ordinary data.
                if (DataGridClipboardHelper.IsDateTimeType(CellData[index].DataType))
                {
                    date = DataGridClipboardCellData.GetDateFromCell(CellData[index].CellValue);

                    if (date != null)
                    {
                        CellData.RemoveAt(index);

                        break;
                    }
                }
            }

            return date;
        }

        /// <summary>
        /// Retrieves a TimeSpan value from within this paste data and removes that cell from the cell data if found.
        /// </summary>
        /// <returns></returns>
        public TimeSpan? GetTimeFromPasteData()
        {
            TimeSpan? time = null;

            for (int index = 0; index < CellData.Count; index++)
            {
                // Every cell is tried regardless of DataType. The first value GetTimeFromCell
                // turns into a TimeSpan is taken and removed.
                time = DataGridClipboardCellData.GetTimeFromCell(CellData[index].CellValue);

                if (time != null)
                {
                    CellData.RemoveAt(index);

                    break;
                }
            }

            return time;
        }

        /// <summary>
        /// Constructor from SerializableDataGridClipboardRowData
        /// </summary>
        /// <param name="data"></param>
        public DataGridClipboardRowData(SerializableDataGridClipboardRowData data)
        {
            // Rebuilt from clipboard data, so there is never a DataItem.
            RowIndex = data.RowIndex;

            CellData = new List<DataGridClipboardCellData>();

            DataItem = null;

            foreach (var c in data.CellData)
            {
                CellData.Add(new DataGridClipboardCellData(c));
            }
        }     
    }

    /// <summary>
    /// The serializable form keeps only the row offset and the cells, so it can go on the clipboard
    /// without the bound data object.
    /// </summary>
    [Serializable()]
    public struct SerializableDataGridClipboardRowData
    {
        /// <summary>
        /// The Row Index, designates owner of DataItem (for clipboard data, designates row OFFSET number from first row to be copied)
        /// </summary>
        public int RowIndex;
        /// <summary>
        /// List of Cell Data from this row
        /// </summary>
        public List<SerializableDataGridClipboardCellData> CellData;        

        /// <summary>
        /// Constructor to use when extracting data from Clipboard or just any data grid.
        /// </summary>
        /// <param name="data"></param>
        public SerializableDataGridClipboardRowData(DataGridClipboardRowData data)
        {
            // Any DataItem is dropped here, and the cells are converted one by one to their
            // serializable form.
            RowIndex = data.RowIndex;

            CellData = new List<SerializableDataGridClipboardCellData>();

            foreach (var c in data.CellData)
            {
                CellData.Add(new SerializableDataGridClipboardCellData(c));
            }
        }      
    }
}
