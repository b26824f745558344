using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using Infragistics.Windows.DataPresenter;
using PRIVARA.GlobalEditor;
using PRIVARA.Utilities;

namespace PRIVARA.ViewModels.Classes {
    /// <summary>
    /// Object contains a structural layout of the data being copied
    /// </summary>
    public class DataGridClipboardData {
        /// <summary>
        /// Object used in serializations, must remain constant
        /// </summary>
        public const string DataGridClipboardDataType = "DataGridClipboardData";

        /// <summary>
        /// Rows keep insertion order until Sort is called. Rows may hold different numbers of
        /// cells.
        /// </summary>
        public List<DataGridClipboardRowData> RowData;
        public int RowCount {
            get { return this.RowData.Count; }
        }
        public int CellCount {
            // The count is summed over all rows, so ragged rows are counted exactly.
            get { return this.RowData.Sum(r => r.CellData.Count); }
        }
        public bool OnlyCellsCopied { get; set; }
        public GridOptions EditorType { get; set; }

        #region Constructor Methods
        public DataGridClipboardData() {
            this.EditorType = GridOptions.None;
            this.RowData = new List<DataGridClipboardRowData>();
        }

        /// <summary>
        /// Overload constructor used to take the result of a pasted bit of clipboard data and create a DataGridCopyManager obj
        /// </summary>
        /// <param name="cellDataList">Each item in the list represents a row, with the string value in the list being the data in the row broken out into individual columns
        /// NOTE:: Cell Indexes are not copied to the DataGridClipboardData objects</param>
        public DataGridClipboardData(List<string[]> cellDataList, int maxColumnCount) {
            // A null list yields empty data rather than an exception. Values past maxColumnCount
            // are dropped; for example, with maxColumnCount 3, the row "a,b,c,d" keeps only a, b
            // and c.
            this.EditorType = GridOptions.None;
            this.RowData = new List<DataGridClipboardRowData>();
            if(cellDataList == null) {
                return;
            }

            for(int i = 0; i < cellDataList.Count; i++) {
                string[] arr = cellDataList[i];

                // Row indexes here are positions in the pasted text, not grid record indexes.
                DataGridClipboardRowData rowData = new DataGridClipboardRowData(i);
                for(int j = 0; j < arr.Length && j < maxColumnCount; j++) {
                    rowData.CellData.Add(new DataGridClipboardCellData(j, arr[j]));
                }
                this.RowData.Add(rowData);
            }
        }
        #endregion

        #region General Use Methods
        /// <summary>
        /// Creates a DataGridClipboardRowData row with the passed record and adds it to the RowData list
        /// </summary>
        /// <param name="dataRecord">Record set into the RowData obj</param>
        /// <returns>DataGridClipboardRowData returned after being added to the RowData list</returns>
        public DataGridClipboardRowData AddRow(DataRecord dataRecord) {
            DataGridClipboardRowData row = new DataGridClipboardRowData(dataRecord);
            RowData.Add(row);
            return row;
        }

        /// <summary>
        /// Adds a data row that matches the index passed - will return the existing data row if it exists
        /// </summary>
        /// <param name="rowIndex">Index to look for</param>
        /// <returns>DataGridClipboardRowData</returns>
        public DataGridClipboardRowData AddRow(int rowIndex) {
            // Row indexes stay unique. A repeated index returns the existing row, so the search is
            // linear in the number of rows on every call.
            if(RowData.Any(r => r.RowIndex == rowIndex)) {
                return RowData.First(r => r.RowIndex == rowIndex);
            }
            DataGridClipboardRowData row = new DataGridClipboardRowData(rowIndex);
            RowData.Add(row);
            return row;
        }

        /// <summary>
        /// Adds the passed cell data to the associated DataGridClipboardRowData
        /// </summary>
        /// <param name="cell">Cell data to add to the DataGridClipboardRowData</param>
        public void AddCell(Cell cell) {
            if(cell == null) { return; }
            // Cells are grouped by their record index, so cells from one record always share one
            // row.
            this.AddRow(cell.Record.Index).AddCell(cell);
        }

        /// <summary>
        /// Sorts data based off the RowIndex
        /// </summary>
        /// <param name="reverse">If true RowData will be reverse sorted</param>
        public void Sort(bool reverse = false) {
            // The list is replaced by a new sorted list rather than sorted in place.
            this.RowData = reverse ? this.RowData.OrderByDescending(r => r.RowIndex).ToList() : this.RowData.OrderBy(r => r.RowIndex).ToList();
            for(int i = 0; i < this.RowData.Count; i++) {
                DataGridClipboardRowData row = this.RowData[i];
                row.Sort();
                // Writing the row back keeps its sorted cells, whether the row type is a value
                // type or a reference type.
                this.RowData[i] = row;
            }
        }

        /// <summary>
        /// This method combines all clipboard values (including skipped cell indexes) for each row, using a comma as a delimiter
        /// This means it could be a CSV
        /// </summary>
        /// <param name="addQuotationsAroundStrings">If true, adds quotations around string values</param> 
        public string GetCommaSeparatedString(bool addQuotationsAroundStrings, bool addHeaders = false) {
            return GetCharacterDelimitedString(',', addQuotationsAroundStrings, addHeaders);
        }

        /// <summary>
        /// This method combines all clipboard values (including skipped cell indexes) for each row, using a tab as a delimiter
        /// </summary>
        /// <param name="addQuotationsAroundStrings">If true, adds quotations around string values</param>
        public string GetTabSeparatedString(bool addQuotationsAroundStrings, bool addHeaders = false) {
            return GetCharacterDelimitedString('\t', addQuotationsAroundStrings, addHeaders);
        }

        /// <summary>
        /// This method combines all clipboard values (including skipped cell indexes) for each row, using the delimeter passed as an indicator.
        /// Each value will be combined into a string - column headers will be added in the first row.
        /// </summary>
        /// <param name="delimiter">Character to use as a delimiter</param>
        /// <param name="addQuotationsAroundStrings">If true, adds quotations around string values</param>
        /// <param name="addHeaders">If true, adds column headers in the first row</param>
        public string GetCharacterDelimitedString(char delimiter, bool addQuotationsAroundStrings, bool addHeaders) {
            StringBuilder clipboardText = new StringBuilder();
            bool firstValueInRow;
            // Headers come only from the first row's cells, with the label preferred over the
            // name. The header line is omitted entirely when no cell in that row has either.
            if(addHeaders && this.RowData.Count > 0) {
                DataGridClipboardRowData firstDataRow = this.RowData[0];
                if(firstDataRow.CellData.Any(c => !string.IsNullOrEmpty(c.ColumnLabel) || !string.IsNullOrEmpty(c.ColumnName))) {
                    firstValueInRow = true;
                    foreach(DataGridClipboardCellData cellData in firstDataRow.CellData) {
                        if(firstValueInRow) {
                            firstValueInRow = false;
                        } else {
                            clipboardText.Append(delimiter);
                        }
                        string headerVal = cellData.ColumnLabel;
                        if(string.IsNullOrEmpty(headerVal)) {
                            headerVal = cellData.ColumnName;
                        }
                        // A cell with neither a label nor a name still gets its delimiter, so the
                        // header columns stay aligned with the data.
                        if(!string.IsNullOrEmpty(headerVal)) {
                            if(addQuotationsAroundStrings) {
                                clipboardText.Append("\"");
                            }
                            clipboardText.Append(headerVal);
                            if(addQuotationsAroundStrings) {
                                clipboardText.Append("\"");
                            }
                        }
                    }
                    clipboardText.Append(Environment.NewLine);
                }
            }
            foreach(DataGridClipboardRowData rowData in this.RowData) {
                firstValueInRow = true;
                foreach(DataGridClipboardCellData cellData in rowData.CellData) {
                    if(firstValueInRow) {
                        firstValueInRow = false;
                    } else {
                        clipboardText.Append(delimiter);
                    }
                    // Whitespace-only values are written as nothing and are never quoted. Other
                    // values are trimmed, so "  abc " is written as "abc".
                    bool hasValue = cellData.CellValue != null && !string.IsNullOrWhiteSpace(cellData.CellValue.ToString());
                    // Only values recorded as String are quoted; numbers and dates are never
                    // quoted.
                    bool wrapValueInQuotes = addQuotationsAroundStrings && hasValue && cellData.DataType == TypeCode.String;
                    if(wrapValueInQuotes) {
                        clipboardText.Append("\"");
                    }
                    if(hasValue) {
                        clipboardText.Append(cellData.CellValue.ToString().Trim());
                    }
                    if(wrapValueInQuotes) {
                        clipboardText.Append("\"");
                    }
                }
                // Every row, including the last, ends with a newline.
                clipboardText.Append(Environment.NewLine);
            }
            return clipboardText.ToString();
        }
        #endregion

        /// <summary>
        /// Use this method to get the DataGridCopyManager stored in the clipboard object
        /// </summary>
        /// <returns>DataGridCopyManager or Null if the clipboard doesn't contain a DataGridCopyManager object</returns>
        public static DataGridClipboardData GetClipboardData(int maxColumnCount) {
            // A non-positive column limit returns null without reading the clipboard.
            if(maxColumnCount <= 0) { return null; }
            DataGridClipboardData gridClipboardData = null;
            try {
                // The private format takes priority over plain text. maxColumnCount is not applied
                // to data restored from it.
                if(Clipboard.ContainsData(DataGridClipboardData.DataGridClipboardDataType)) {
                    gridClipboardData = new DataGridClipboardData((SerializableDataGridClipboardData)Clipboard.GetData(DataGridClipboardDataType));
                }
                if(gridClipboardData == null) {
                    // Plain clipboard text is parsed only when the private format is absent.
                    List<string[]> cellDataList = ClipboardHelper.ParseClipboardData();
                    if(cellDataList != null) {
                        gridClipboardData = new DataGridClipboardData(cellDataList, maxColumnCount);
                    }
                }
            } catch(COMException) {
                //This occurs when the clipboard is locked, ignore it
                gridClipboardData = null;
            } catch(Exception) {
                //Ignore these, just return null
                gridClipboardData = null;
            }
            return gridClipboardData;
        }

        /// <summary>
        /// Copies this DataGridClipboard object to the clipboard as a DataGridClipboardObj.
        /// This object can be recreated at any time by the user in the system
        /// </summary>
        public bool CopyToClipboard() {
            // With no cells, nothing is placed on the clipboard.
            int totalCellCount = this.CellCount;
            if(totalCellCount == 0) {
                return false;
            }
            try {
                //Create a Clipboard Object
                SerializableDataGridClipboardData clipboardStruct = new SerializableDataGridClipboardData(this);
                // A single cell is offered as plain text alongside the private format. An empty
                // single cell leaves the clipboard unchanged and returns false.
                if(totalCellCount == 1) {
                    if(this.RowData.First().CellData.First().IsEmpty()) {
                        return false;
                    } else {
                        DataObject dataObject = new DataObject();
                        var cellValue = this.RowData.First().CellData.First().CellValue.ToString();
                        dataObject.SetData(DataFormats.Text, cellValue);
                        dataObject.SetData(DataGridClipboardDataType, clipboardStruct);
                        Clipboard.SetDataObject(dataObject);
                    }
                } else {
                    DataObject dataObject = new DataObject();
                    // Multiple cells are offered as quoted CSV and the private format, with no
                    // plain text format. Headers are added only while ShiftKeyIsDown is true.
                    string cellValues = this.GetCommaSeparatedString(addQuotationsAroundStrings: true, addHeaders: PHDWinWPFHelper.ShiftKeyIsDown);
                    dataObject.SetData(DataGridClipboardDataType, clipboardStruct);
                    dataObject.SetData(DataFormats.CommaSeparatedValue, cellValues);
                    Clipboard.SetDataObject(dataObject);
                }
                // Success is judged by whether the private format can be read back.
                return Clipboard.ContainsData(DataGridClipboardDataType);
            } catch(COMException) {
                return false;
            } catch(Exception) {
                return false;
            }
        }

        #region Deserialization Constructor Method
        /// <summary>
        /// This method creates DataGridClipboardData object from a serializable object
        /// </summary>
        public DataGridClipboardData(SerializableDataGridClipboardData data) {
            // GridOptions values must stay within 0 to 255 to survive the byte round-trip.
            this.EditorType = (GridOptions)data.EditorType;
            this.OnlyCellsCopied = data.OnlyCellsCopied;
            this.RowData = new List<DataGridClipboardRowData>();
            foreach(var srRow in data.RowData) {
                this.RowData.Add(new DataGridClipboardRowData(srRow));
            }
        }
        #endregion
    }

    /// <summary>
    /// Serializable structure for DataGridClipboardData
    /// </summary>
    [Serializable]
    public struct SerializableDataGridClipboardData {
        public byte EditorType;
        public bool OnlyCellsCopied;
        public List<SerializableDataGridClipboardRowData> RowData;

        #region Constructor Method
        public SerializableDataGridClipboardData(DataGridClipboardData data) {
            // The byte cast truncates any GridOptions value above 255.
            this.EditorType = (byte)data.EditorType;
            this.OnlyCellsCopied = data.OnlyCellsCopied;
            this.RowData = new List<SerializableDataGridClipboardRowData>();
            foreach(var dgcRow in data.RowData) {
                this.RowData.Add(new SerializableDataGridClipboardRowData(dgcRow));
            }
        }
        #endregion
    }
}
