/*
 * Supports pasting into the production data grids. ProductionDateValidator moves a row's date, or
 * for daily data its hour, forward or backward until the date is free. A date counts as taken when
 * the grid, asked through a caller-supplied row-index callback, or the pending paste data already
 * holds it. SortedRowData groups grid cells by record into SortedDataItem entries, each keeping
 * its cells keyed and ordered by column position. SortedDataItem turns those cells, or else the
 * whole record or its DataRow, into column names and values. UpdateClipboardColumnNames then uses
 * DataMatches to give unnamed clipboard cells the name of a column whose value type fits.
 */
using Infragistics.Windows.DataPresenter;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;

using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.GlobalEditor;
using PRIVARA.Resources;

namespace PRIVARA.ViewModels.Classes {
    /* ---------------------------------------------------------------------------------------------------
    The full date/time must be unique for Header15Day's Production Data (GlobalEditor: GridOptions.DailyData)
    Use-Case: From the cell containing the date (either a part of the paste data or entered by the user in the grid),
              validate whether the full date/time is unique.
              If 1/1/24 12:00 AM is taken but not 1/1/24 01:00 AM, then put 1/1/24 01:00 AM value in the cell.
    The date part of the date/time must be unique for Header1Day's Production Data (GlobalEditor: GridOptions.DailyData)
    The date part of the date/time must be unique for Header1Month's Production Data (GlobalEditor: GridOptions.MonthlyHist)
    Use-Case: From the cell containing the date (either a part of the paste data or entered by the user in the grid),
              validate whether the date part of the date/time is unique.
              If jan 24, 2024 is taken but not jan 25, 2024, then put jan 25, 2024 value in the cell.
    All other types of Production Data aren't unique so do nothing (they require Case, Schedule (Schedule only for Forecast Original), Phase, Section, Entity).
    --------------------------------------------------------------------------------------------------- */
    public class ProductionDateValidator {
        /// <summary>
        /// The callback receives this validator and returns the grid row index holding the same
        /// date; Validate treats any result of zero or more as a taken date.
        /// </summary>
        public ProductionDateValidator(GridOptions editor, Func<ProductionDateValidator, int> getRowIndexAction) {
            EditorType = editor;
            GetDataRowIndex = getRowIndexAction;
        }

        /* ------------------------------------------------
        PROPERTIES
        ------------------------------------------------ */
        public GridOptions EditorType { get; }
        public Func<ProductionDateValidator, int> GetDataRowIndex { get; }
        public int? CaseId { get; set; }
        public DateTime? Date { get; set; }
        public TimeSpan? Time { get; set; }
        /// <summary>
        /// Only consulted for DailyData; when true, each step moves the date by one hour instead of
        /// one day.
        /// </summary>
        public bool AlsoIncrementDecrementTime { get; set; } = false;


        /* ------------------------------------------------
        PUBLIC METHODS - Validate
        ------------------------------------------------ */
        public void Validate(bool incrementBeforeValidating, bool decrementDuplicateDate, FilteredPasteData includePasteData = null, FilteredPasteDataItem ignoreThisItem = null) {
            // Date can't be null or less than 01/01/1900
            if (!Date.HasValue || Date.Value <= CurrentUser.DefaultDate) {
                // Falling back to today gives the increment and decrement steps below a Date to
                // move; both return unchanged when Date is null.
                Date = DateTime.Today;
            }

            // Time can't be null
            if (EditorType == GridOptions.DailyData) {
                if (!Time.HasValue) {
                    // Midnight is the default hour because DailyData comparisons need both a date
                    // and a time to match.
                    Time = TimeSpan.Zero;
                }
            }

            // Date unique
            bool uniqueDate = true;
            // Despite its name, uniqueDate is true while the date is taken: a grid row index of
            // zero or more, or a match in the paste data. With incrementBeforeValidating the check
            // is skipped, so the loop below always steps the date at least once.
            if (!incrementBeforeValidating) {
                uniqueDate = IsDateInUse() >= 0;
                // A date missing from the grid still counts as taken when a paste item already
                // uses it; ignoreThisItem stops that scan at the item being validated.
                if (!uniqueDate && DateIsInPasteData(includePasteData, ignoreThisItem)) {
                    uniqueDate = true;
                }
            }

            int max = 0;
            // Caps the search at 1001 steps; after the cap, Date keeps its last value whether or
            // not it is still taken.
            int dontCrash = 1000;
            // Example with daily data, no hour stepping and decrementDuplicateDate false: 1/1 is
            // taken and 1/2 is free, so one step moves to 1/2, the check finds no row and the loop
            // ends.
            while (uniqueDate) {
                if (decrementDuplicateDate) {
                    DecrementDate();
                } else {
                    IncrementDate();
                }
                uniqueDate = IsDateInUse() >= 0;
                if (!uniqueDate && DateIsInPasteData(includePasteData, ignoreThisItem)) {
                    uniqueDate = true;
                }
                max++;
                if (max > dontCrash) {
                    break;
                }
            }
        }

        public void IncrementDate() {
            if (!Date.HasValue) {
                return;
            }
            // Example: 1/1 at 23:00 plus one hour gives a TimeSpan of one day; Days rises from 0
            // to 1, so Date becomes 1/2 and Time returns to 00:00.
            if (AlsoIncrementDecrementTime && EditorType == GridOptions.DailyData) {
                TimeSpan timeSpan = Time ?? TimeSpan.Zero;
                int oldDateDays = timeSpan.Days;
                Time = timeSpan.Add(TimeSpan.FromHours(1));
                if (Time.Value.Days > oldDateDays) {
                    Date = Date.Value.AddDays(1);
                    Time = Time.Value.Subtract(TimeSpan.FromDays(1));
                }
            } else if (EditorType == GridOptions.MonthlyHist) {
                // Snapping to the first keeps monthly entries on day one: Jan 31 plus a month
                // gives Feb 29 in 2024, which is reset to Feb 1.
                Date = Date.Value.AddMonths(1);
                if (Date.Value.Day != 1) {
                    Date = new DateTime(Date.Value.Year, Date.Value.Month, 1);
                }
            } else {
                // Daily data without hour stepping, and every other editor, advance one calendar
                // day.
                Date = Date.Value.AddDays(1);
            }
        }

        public void DecrementDate() {
            if (!Date.HasValue) {
                return;
            }
            if (AlsoIncrementDecrementTime && EditorType == GridOptions.DailyData) {
                TimeSpan timeSpan = Time ?? TimeSpan.Zero;
                // Hours reads only the hour part, so both 00:00 and 00:45 wrap to 23:00 on the
                // previous day; other times lose one hour, so 05:30 becomes 04:30.
                if (timeSpan.Hours == 0) {
                    Date = Date.Value.AddDays(-1);
                    Time = new TimeSpan(23, 0, 0);
                } else {
                    Time = timeSpan.Subtract(TimeSpan.FromHours(1));
                }
            } else if (EditorType == GridOptions.MonthlyHist) {
                // Example: Mar 15 goes to Feb 15 and is then reset to Feb 1; Mar 1 goes straight
                // to Feb 1.
                Date = Date.Value.AddMonths(-1);
                if (Date.Value.Day != 1) {
                    Date = new DateTime(Date.Value.Year, Date.Value.Month, 1);
                }
            } else {
                Date = Date.Value.AddDays(-1);
            }
        }

        /// <summary>
        /// Returns the callback's row index for the current date, or -1 with no callback, so
        /// without a callback only paste data can make a date count as taken.
        /// </summary>
        public int IsDateInUse() {
            if (GetDataRowIndex != null) {
                return GetDataRowIndex(this);
            }
            return -1;
        }

        /* ------------------------------------------------
        PUBLIC METHODS - DateEquals
        ------------------------------------------------ */
        public bool DateEquals(ProductionDateValidator t) {
            // A missing date on either side, or a null validator, never compares equal.
            if (!Date.HasValue || t == null || !t.Date.HasValue) {
                return false;
            }
            // Daily data compares the calendar day and the exact time, so 1/1 01:00 and 1/1 02:00
            // differ. Other editors ignore Time and compare year, month and day, so monthly
            // entries on different days of one month also differ.
            if (EditorType == GridOptions.DailyData) {
                if (!Time.HasValue || !t.Time.HasValue) {
                    return false;
                }
                return t.Date.Value.Day == Date.Value.Day && t.Date.Value.Month == Date.Value.Month
                        && t.Date.Value.Year == Date.Value.Year && t.Time.Value == Time.Value;
            } else {
                return t.Date.Value.Day == Date.Value.Day && t.Date.Value.Month == Date.Value.Month && t.Date.Value.Year == Date.Value.Year;
            }
        }

        /* ------------------------------------------------
        PUBLIC METHODS - DateIsInPasteData & GetMatchingDateIndex
        ------------------------------------------------ */
        public bool DateIsInPasteData(FilteredPasteData pasteData, FilteredPasteDataItem ignoreThisItem = null) {
            return GetMatchingDateIndex(pasteData, ignoreThisItem) >= 0;
        }

        /// <summary>
        /// Returns the index of the first paste item on the same calendar day, ignoring time even
        /// for daily data; -1 when Date or the paste data is missing.
        /// </summary>
        public int GetMatchingDateIndex(FilteredPasteData pasteData, FilteredPasteDataItem ignoreThisItem = null) {
            if (!Date.HasValue || pasteData == null) {
                return -1;
            }

            for (int i = 0; i < pasteData.DataItems.Count; i++) {
                FilteredPasteDataItem d = pasteData.DataItems[i];
                // Reaching the ignored item ends the scan, so only items listed before it are
                // compared; that item and any later ones are never matched.
                if (ignoreThisItem != null && d == ignoreThisItem) {
                    return -1;
                }
                if (d.Date.HasValue) {
                    if (d.Date.Value.Day == Date.Value.Day && d.Date.Value.Month == Date.Value.Month && d.Date.Value.Year == Date.Value.Year) {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns the index of the first item, in list order, whose date is later than Date, or -1
        /// if there is none; items without a date are skipped. When the items are in ascending
        /// order, this is where Date would be inserted.
        /// </summary>
        public int GetFirstHigherDateIndex(FilteredPasteData pasteData) {
            if (!Date.HasValue || pasteData == null) {
                return -1;
            }

            for (int i = 0; i < pasteData.DataItems.Count; i++) {
                FilteredPasteDataItem d = pasteData.DataItems[i];
                if (d.Date.HasValue) {
                    // Compares year, then month, then day; an item on an earlier date fails every
                    // test and the scan moves on.
                    if (Date.Value.Year < d.Date.Value.Year) {
                        return i;
                    }
                    if (Date.Value.Year == d.Date.Value.Year) {
                        if (Date.Value.Month < d.Date.Value.Month) {
                            return i;
                        }
                        if (Date.Value.Month == d.Date.Value.Month) {
                            if (Date.Value.Day < d.Date.Value.Day) {
                                return i;
                            }
                            // On the same day only daily data looks at the hour, treating a
                            // missing time as midnight and an equal time as higher: Date 1/1 06:00
                            // against an item at 1/1 06:00 returns that item's index. Other
                            // editors never count the same day as higher.
                            if (Date.Value.Day == d.Date.Value.Day && EditorType == GridOptions.DailyData) {
                                TimeSpan tsCaller = Time ?? TimeSpan.Zero;
                                TimeSpan tsPasteData = d.Time ?? TimeSpan.Zero;
                                if (tsCaller <= tsPasteData) {
                                    return i;
                                }
                            }
                        }
                    }
                }
            }

            return -1;
        }
    }


    /* ---------------------------------------------------------------------------------------------------
    SortedDataItem
    --------------------------------------------------------------------------------------------------- */
    public class SortedDataItem {
        /// <summary>
        /// Resolves DataRow from the data object first, taking a DataRow or a DataRowView's Row,
        /// and falls back to the record's own DataItem only when the data is neither. RowView is
        /// set only from a DataRowView; with an unrecognised object and no record, both stay null.
        /// </summary>
        public SortedDataItem(DataRecord record, object data) {
            this.Record = record;
            this.DataItem = data;

            if (DataItem is DataRow) {
                DataRow = (DataRow)DataItem;
            } else if (DataItem is DataRowView) {
                RowView = (DataRowView)DataItem;
                DataRow = RowView.Row;
            } else if (Record != null) {
                if (Record.DataItem is DataRow) {
                    DataRow = (DataRow)Record.DataItem;
                } else if (Record.DataItem is DataRowView) {
                    RowView = (DataRowView)Record.DataItem;
                    DataRow = RowView.Row;
                }
            }
        }

        /* ------------------------------------------------
        PUBLIC METHODS - AddCell & Cells
        ------------------------------------------------ */
        public void AddCell(Cell cell) {
            // The list is created with the first cell, so a null SortedCells means no cells were
            // added; Cells and GetCellCount rely on that.
            if (SortedCells == null) {
                SortedCells = new SortedList<int, Cell>();
            }

            // Sort by column so cell paste order matches UI column order.
            int column = cell.Field.ActualPosition.Column;
            // A second cell at the same column position is ignored, so the first one added wins.
            if (!SortedCells.ContainsKey(column)) {
                SortedCells.Add(column, cell);
            }
        }

        public DataRecord Record { get; }
        public object DataItem { get; }
        public DataRow DataRow { get; }
        public DataRowView RowView { get; }

        /// <summary>
        /// Each get builds a new list from the sorted values in ascending column order; it is null,
        /// not empty, before any cell is added or after clearing.
        /// </summary>
        public List<Cell> Cells {
            get {
                if (SortedCells == null) {
                    return null;
                }
                return SortedCells.Values.ToList();
            }
        }

        /* ------------------------------------------------
        PUBLIC METHODS - GetCellCount & GetTotalCellCount & ClearCells
        ------------------------------------------------ */
        public int GetCellCount() {
            if (SortedCells == null) {
                return 0;
            }
            return SortedCells.Count;
        }
        /// <summary>
        /// Counts the fields in the record's layout that the helper accepts, whatever cells were
        /// added; 0 without a record.
        /// </summary>
        public int GetTotalCellCount() {
            if (Record == null) {
                return 0;
            }
            return Record.FieldLayout.Fields.Where(DataGridClipboardHelper.IsValidField).Count();
        }
        public void ClearCells() {
            SortedCells = null;
        }

        /* ------------------------------------------------
        PUBLIC METHODS - GetColumnNames
        ------------------------------------------------ */
        public List<string> GetColumnNames(bool addRemainingCellsFromRow = false) {
            // Tries three sources in turn: the added cells, then every valid column of the record,
            // then the DataTable's columns. Any exception is swallowed and null returned, as when
            // no source is available.
            try {
                if (Cells != null && Cells.Any()) {
                    // Sort by column so header matches pasted cell order.
                    List<string> names = Cells.Where(DataGridClipboardHelper.IsValidCell)
                                              .OrderBy(c => c.Field.ActualPosition.Column)
                                              .Select(c => c.Field.Name)
                                              .ToList();
                    // Extends the names past the last added cell to the end of its row. Example:
                    // cells in columns 2 and 4 of a row whose valid cells span 0 to 6 give names
                    // for 2, 4, 5 and 6. Nothing is appended if the last cell is not among the
                    // row's valid cells.
                    if (addRemainingCellsFromRow) {
                        // The last cell comes from the unfiltered Cells, so it is the highest
                        // column added even if it failed IsValidCell.
                        Cell lastCell = Cells.Last();
                        List<Cell> rowCells = DataGridClipboardHelper.GetValidCells(lastCell.Record);
                        int i = rowCells.IndexOf(lastCell);
                        if (i >= 0) {
                            for (int j = i + 1; j < rowCells.Count; j++) {
                                names.Add(rowCells[j].Field.Name);
                            }
                        }
                    }
                    return names;
                } else if (Record != null) {
                    return DataGridClipboardHelper.GetColumnNames(Record);
                } else if (DataRow != null && DataRow.Table != null && DataRow.Table.Columns.Count > 0) {
                    List<string> names = new List<string>();
                    foreach (DataColumn column in DataRow.Table.Columns) {
                        names.Add(column.ColumnName);
                    }
                    return names;
                }
            } catch {
                // This may not always succeed
            }
            return null;
        }

        /* ------------------------------------------------
        PUBLIC METHODS - GetValidCells & AddRemainingCellsFromRow
        ------------------------------------------------ */
        public List<Cell> GetValidCells() {
            // Returns the added cells that pass IsValidCell in column order, else all valid cells
            // of the record, else null.
            List<Cell> cells = null;
            if (Cells != null && Cells.Any()) {
                // Sort by column so pasted values stay aligned with clipboard column names.
                cells = Cells.Where(DataGridClipboardHelper.IsValidCell).OrderBy(c => c.Field.ActualPosition.Column).ToList();
            } else if (Record != null) {
                cells = DataGridClipboardHelper.GetValidCells(Record);
            }
            return cells;
        }
        /// <summary>
        /// Appends to the given list, in place, the valid cells that follow its last cell within
        /// that cell's row, and returns true only if at least one was appended; a null or empty
        /// list is left untouched.
        /// </summary>
        public bool AddRemainingCellsFromRow(List<Cell> cells) {
            bool rv = false;
            if (cells != null && cells.Any()) {
                Cell lastCell = cells.Last();
                List<Cell> rowCells = DataGridClipboardHelper.GetValidCells(lastCell.Record);
                int i = rowCells.IndexOf(lastCell);
                if (i >= 0) {
                    for (int j = i + 1; j < rowCells.Count; j++) {
                        cells.Add(rowCells[j]);
                        rv = true;
                    }
                }
            }
            return rv;
        }

        /* ------------------------------------------------
        PUBLIC METHODS - GetValidCellNames
        ------------------------------------------------ */
        public List<string> GetValidCellNames() {
            // A null from GetValidCells passes through as null rather than an empty list.
            List<Cell> cells = GetValidCells();
            if (cells != null) {
                return cells.Select(c => c.Field.Name).ToList();
            }
            return null;
        }

        /* ------------------------------------------------
        PUBLIC METHODS - UpdateClipboardColumnNames
        ------------------------------------------------ */
        public void UpdateClipboardColumnNames(DataGridClipboardRowData rowData, GridOptions editorType) {
            // Pairs clipboard cells with grid values by position and fills in a missing column
            // name only when the value types fit; clipboard cells that already have a name keep
            // it. Exceptions are swallowed, leaving the row data as far as it got.
            try {
                List<Cell> validCells = GetValidCells();
                // The return value is not needed; the list is extended in place so clipboard cells
                // past the selection also get candidates.
                AddRemainingCellsFromRow(validCells);

                List<Tuple<object, Type, string>> validCellData = new List<Tuple<object, Type, string>>();
                if (validCells != null) {
                    foreach (Cell cell in validCells) {
                        // Cells without a field name are skipped, so each later entry moves up one
                        // position and pairs with the preceding clipboard cell.
                        if (!String.IsNullOrEmpty(cell.Field.Name)) {
                            validCellData.Add(new Tuple<object, Type, string>(cell.Value, cell.Field.DataType, cell.Field.Name));
                        }
                    }
                } else if (DataRow != null && DataRow.Table != null && DataRow.ItemArray != null) {
                    // With no cells, the DataRow's values are used in column order; the type is
                    // left null so DataMatches takes each value's runtime type.
                    for (int i = 0; i < DataRow.ItemArray.Length && i < DataRow.Table.Columns.Count; i++) {
                        string columnName = DataRow.Table.Columns[i].ColumnName;
                        if (!String.IsNullOrEmpty(columnName)) {
                            validCellData.Add(new Tuple<object, Type, string>(DataRow.ItemArray[i], null, columnName));
                        }
                    }
                }

                // With nothing to pair against, the clipboard row stays unchanged.
                if (!validCellData.Any()) {
                    return;
                }

                // Pairing stops at the shorter list. Example: clipboard cell 0 holds the string
                // "12.5" with no name and entry 0 is a double column named Rate; the double parse
                // succeeds, so the cell is named Rate.
                for (int i = 0; i < rowData.CellData.Count && i < validCellData.Count; i++) {
                    Tuple<object, Type, string> tData = validCellData[i];
                    DataGridClipboardCellData cData = rowData.CellData[i];
                    if (String.IsNullOrEmpty(cData.ColumnName) && DataMatches(cData.CellValue, tData.Item1, tData.Item2, tData.Item3, editorType)) {
                        cData.ColumnName = tData.Item3;
                        rowData.CellData[i] = cData;
                    }
                }
            } catch {
                // This may not always succeed
            }
        }

        /// <summary>
        /// Decides whether a clipboard value can go into a target column. A null target never
        /// matches, even for a null source; otherwise a null source always matches. The rules below
        /// are checked in order and the first that applies decides.
        /// </summary>
        public static bool DataMatches(object sourceData, object targetData, Type requiredType, string targetColumnName, GridOptions editorType = (GridOptions)(-1)) {
            if (targetData == null) {
                return false;
            }
            if (sourceData == null) {
                return true;
            }
            if (requiredType == null) {
                // With no declared type, the target value's runtime type is the requirement.
                requiredType = targetData.GetType();
            }
            Type sourceType = sourceData.GetType();
            if (sourceType == requiredType) {
                return true;
            }

            TypeCode sourceTypeCode = DataGridClipboardHelper.TypeToTypeCode(sourceType);
            TypeCode targetTypeCode = DataGridClipboardHelper.TypeToTypeCode(requiredType);
            bool sourceIsNumber = DataGridClipboardHelper.IsNumberType(sourceTypeCode);
            bool targetIsNumber = DataGridClipboardHelper.IsNumberType(targetTypeCode);
            bool sourceIsString = DataGridClipboardHelper.IsStringType(sourceTypeCode);
            bool targetIsString = DataGridClipboardHelper.IsStringType(targetTypeCode);

            // 1. If source & target are numbers, then OK
            if (targetIsNumber && sourceIsNumber) {
                return true;
            }
            // 2. If target is a string and the source is a number, then OK, unless target = Well Number in the daily editor
            if (targetIsString && sourceIsNumber) {
                // Numbers are refused for the daily editor's "Well Number" column even though it
                // is a string column.
                if (editorType == GridOptions.DailyData && targetColumnName == "Well Number") {
                    return false;
                }
                return true;
            }
            // 3 If source & target are strings, then OK
            if (targetIsString && sourceIsString) {
                return true;
            }
            // String sources are checked against numeric and date targets; any other source that
            // reaches here returns false.
            if (sourceIsString && sourceData is string strSource) {
                // 4. If target is a number and source is a string number, then OK
                if (targetIsNumber) {
                    int intVal;
                    // A string counts as numeric if it parses as Int32 or as Double: "12.5" fails
                    // the integer parse but passes the double one, so it matches, while "abc"
                    // fails both and returns false.
                    if (Int32.TryParse(strSource, out intVal)) {
                        sourceIsNumber = true;
                    }
                    double doubleVal;
                    if (Double.TryParse(strSource, out doubleVal)) {
                        sourceIsNumber = true;
                    }
                    if (targetIsNumber && sourceIsNumber) {
                        return true;
                    }
                    return false;
                }
                // 5. If target is a DateTime and source is a string parseable date, then OK
                DateTime dateVal;
                // A string that does not parse as a date, or any other target type, falls through
                // to false.
                if (targetTypeCode == TypeCode.DateTime && DateTime.TryParse(strSource, out dateVal)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The public setter lets SortedRowData clear a row's cells by setting it to null.
        /// </summary>
        public SortedList<int, Cell> SortedCells { get; set; }
    }


    /* ---------------------------------------------------------------------------------------------------
    SortedRowData
    --------------------------------------------------------------------------------------------------- */
    public class SortedRowData : IEnumerable<SortedDataItem> {
        /// <summary>
        /// Entries in the order each record or data item was first seen; every lookup scans this
        /// list linearly.
        /// </summary>
        private List<SortedDataItem> _data = new List<SortedDataItem>();

        public int Count {
            get {
                return _data.Count;
            }
        }

        public IEnumerator<SortedDataItem> GetEnumerator() {
            return _data.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        /// <summary>
        /// Walks the enumerator to the requested position, giving the same entry as _data[index];
        /// an out-of-range index returns null instead of throwing.
        /// </summary>
        public SortedDataItem this[int index] {
            get {
                if (index >= 0 && index < Count) {
                    int i = 0;
                    foreach (SortedDataItem data in this) {
                        if (index == i) {
                            return data;
                        }
                        i++;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Adds an entry unless one with the same record reference already exists, so adding a row
        /// twice has no further effect.
        /// </summary>
        public void AddRow(DataRecord record) {
            if (record == null) {
                return;
            }
            GetMatchingRecord(record, true);
        }

        /// <summary>
        /// Matches on DataItem with object ==, a reference comparison, and adds an entry without a
        /// record when none is found.
        /// </summary>
        public void AddRowData(object data) {
            if (data == null) {
                return;
            }
            GetMatchingRowData(data, true);
        }

        /// <summary>
        /// Looks up by record reference; with addIfNotFound the entry is built from the record and
        /// its DataItem, otherwise an unknown record gives null.
        /// </summary>
        private SortedDataItem GetMatchingRecord(DataRecord record, bool addIfNotFound) {
            SortedDataItem data = _data.FirstOrDefault(d => ReferenceEquals(d.Record, record));

            if (data == null&addIfNotFound) {
                data = new SortedDataItem(record, record.DataItem);
                _data.Add(data);
            }
            return data;
        }

        private SortedDataItem GetMatchingRowData(object data, bool addIfNotFound) {
            SortedDataItem item = _data.FirstOrDefault(d => d.DataItem == data);

            if (item == null&addIfNotFound) {
                item = new SortedDataItem(null, data);
                _data.Add(item);
            }
            return item;
        }

        /// <summary>
        /// Null or invalid cells are dropped; a cell from an untracked row creates that row's
        /// entry, so cells can be added without calling AddRow first.
        /// </summary>
        public void AddCell(Cell cell) {
            if (cell == null) {
                return;
            }

            if (!DataGridClipboardHelper.IsValidCell(cell)) {
                return;
            }

            SortedDataItem data = GetMatchingRecord(cell.Record, true);
            if (data != null) {
                data.AddCell(cell);
            }
        }

        /// <summary>
        /// Null means the record is not tracked, unlike 0 for a tracked row with no cells; the
        /// lookup never adds an entry.
        /// </summary>
        public int? GetCellCount(DataRecord record) {
            if (record == null) {
                return null;
            }
            SortedDataItem data = GetMatchingRecord(record, false);
            if (data == null) {
                return null;
            }
            return data.GetCellCount();
        }

        /// <summary>
        /// Null both when the record is untracked and when its entry has no cells.
        /// </summary>
        public List<Cell> GetCells(DataRecord record) {
            if (record == null) {
                return null;
            }
            SortedDataItem data = GetMatchingRecord(record, false);
            if (data == null) {
                return null;
            }
            return data.Cells;
        }

        /// <summary>
        /// Works whether or not the record is tracked, counting valid fields the same way as
        /// SortedDataItem.GetTotalCellCount.
        /// </summary>
        public int GetTotalCellCount(DataRecord record) {
            if (record == null) {
                return 0;
            }
            return record.FieldLayout.Fields.Where(DataGridClipboardHelper.IsValidField).Count();
        }

        /// <summary>
        /// Drops the row's cells but keeps its entry, so the row stays in Count and can take new
        /// cells.
        /// </summary>
        public void ClearCells(DataRecord record) {
            if (record == null) {
                return;
            }
            SortedDataItem data = GetMatchingRecord(record, false);
            if (data == null || data.SortedCells == null) {
                return;
            }
            data.SortedCells = null;
        }

        public void ClearAllCells() {
            foreach (SortedDataItem data in _data) {
                data.SortedCells = null;
            }
        }

        /// <summary>
        /// True once any tracked row holds at least one cell; cleared rows have a null SortedCells
        /// and are skipped.
        /// </summary>
        public bool HasCellData {
            get {
                foreach (SortedDataItem data in _data) {
                    if (data.SortedCells != null && data.SortedCells.Any()) {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
