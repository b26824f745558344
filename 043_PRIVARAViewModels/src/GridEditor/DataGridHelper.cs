/*
 * Extension helpers that link an Infragistics data grid (its records, cells, cell editors and
 * selection) to the System.Data rows bound behind it. Grid-side methods gather the data items a
 * user has selected, clear cell contents through whichever editor is hosting them, and move
 * through nested records in display order. Row-side methods read and write columns by name, and
 * failures there become null, false or -1 instead of exceptions. They also find the case id
 * column, build unique names, and flag rows as changed through a RecordStatus column. Most row
 * getters go through GetColumnIndex plus ItemArray, so a value comes back only when its boxed type
 * matches exactly.
 */
using Infragistics.Windows.DataPresenter;

using Infragistics.Windows.Editors;

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;

using PRIVARA.Common;
using PRIVARA.Constants;

using PRIVARA.GlobalEditor;

using PRIVARA.Utilities.Extensions;




namespace PRIVARA.ViewModels.GridEditor
{
    /// <summary>
    /// Stateless apart from the public CaseIdNames array, which every case id lookup reads.
    /// </summary>
    public static class DataGridHelper
    {
        /// <summary>
        /// Returns the distinct bound items behind the current selection, in this order: selected
        /// records, then the active record, then rows of selected cells, then the active cell's
        /// row. Items are compared by reference, so a row reached through several selected cells is
        /// added once. The active record or cell counts even when it is not selected, but only if
        /// nothing else was collected. So with no selection and the caret in one cell, that cell's
        /// row alone is returned.
        /// </summary>
        public static List<object> GetSelectedRowData(this DataPresenterBase presenter)
        {
            List<object> dataItems = new List<object>();

            // Get selected Rows
            foreach (var record in presenter.SelectedItems.Records)
            {
                // Group-by and expandable field records carry no row of their own, so they are
                // skipped.
                if (record.RecordType != RecordType.DataRecord)
                    continue;

                var dataRec = record as DataRecord;
                if (dataRec is null || dataRec.DataItem is null)
                    continue;

                // The list is searched linearly, so the cost grows with the square of the
                // selection size. That is fine for typical selections.
                if (dataItems.All(r => r != dataRec.DataItem))
                    dataItems.Add(dataRec.DataItem);
            }

            if (!(presenter.ActiveRecord is null) && presenter.ActiveRecord.RecordType == RecordType.DataRecord)
            {
                var dataRec = presenter.ActiveRecord as DataRecord;

                if (dataRec is not null && dataRec.DataItem is not null)
                {
                    // The active record is added if it is selected and not yet listed, or as a
                    // fallback when the list is still empty.
                    if ((dataRec.IsSelected && dataItems.All(r => r != dataRec.DataItem)) ||
                        !dataItems.Any())
                    {
                        dataItems.Add(dataRec.DataItem);
                    }
                }
            }

            // Get Selected Cells
            foreach (var cell in presenter.SelectedItems.Cells)
            {
                if (cell.Record.RecordType != RecordType.DataRecord)
                    continue;

                var dataRec = cell.Record as DataRecord;
                if (dataRec is null || dataRec.DataItem is null)
                    continue;

                if (dataItems.All(r => r != dataRec.DataItem))
                    dataItems.Add(dataRec.DataItem);
            }

            if (!(presenter.ActiveCell is null))
            {

                if (!(presenter.ActiveCell.Record is null) && presenter.ActiveCell.Record.RecordType == RecordType.DataRecord)
                {
                    var dataRec = presenter.ActiveCell.Record as DataRecord;

                    if (dataRec is not null && dataRec.DataItem is not null)
                    {
                        // Taken together with the check below, this adds the row if it is not yet
                        // listed and either the list is empty or the active cell is itself
                        // selected.
                        if ((dataItems.All(r => r != dataRec.DataItem) &&
                            dataItems.Any()) ||
                            !dataItems.Any())
                        {
                            if (!dataItems.Any() || presenter.ActiveCell.IsSelected)
                                dataItems.Add(dataRec.DataItem);
                        }
                    }
                }
            }

            return dataItems;
        }

        /// <summary>
        /// Clears every selected cell and then the active cell. The active cell is skipped when it
        /// is already among the selected cells, so no cell is cleared twice.
        /// </summary>
        public static void ClearSelectedCells(this DataPresenterBase presenter)
        {
            if (presenter == null)
                return;

            // Get Selected Cells
            foreach (var cell in presenter.SelectedItems.Cells)
            {
                ClearData(cell);
            }

            if (presenter.ActiveCell != null &&
                presenter.SelectedItems.Cells.Cast<Cell>().All(c => c != presenter.ActiveCell))
            {
                ClearData(presenter.ActiveCell);
            }
        }

        /// <summary>
        /// Clears one cell through the editor that currently presents it. A cell that is scrolled
        /// out of view has no CellValuePresenter and is left as is. Every exception is swallowed,
        /// so callers get no sign of failure.
        /// </summary>
        public static void ClearData(this Cell? cell)
        {
            if (cell is null)
                return;

            try
            {
                CellValuePresenter? cellValuePresenter = CellValuePresenter.FromCell(cell);

                // Don't bother modifying read only cells.
                if (cellValuePresenter is null || cellValuePresenter.Editor is null || cellValuePresenter.Editor.IsReadOnly)
                    return;

                // With a text or combo editor in edit mode and some text highlighted, only that
                // span is removed. For example, "abcdef" with SelectionStart 2 and SelectionLength
                // 2 becomes "abef".
                if (cellValuePresenter.Editor is XamTextEditor)
                {
                    XamTextEditor textEditor = (XamTextEditor)cellValuePresenter.Editor;

                    // If text is highlighted, remove it.
                    if (textEditor.IsInEditMode &&
                        !string.IsNullOrEmpty(textEditor.SelectedText))
                    {
                        textEditor.Text = textEditor.Text.Remove(textEditor.SelectionStart, textEditor.SelectionLength);
                    }
                    else // Clear the whole text.
                    {
                        textEditor.Text = String.Empty;
                    }
                }
                else if (cellValuePresenter.Editor is XamComboEditor)
                {
                    XamComboEditor comboEditor = (XamComboEditor)cellValuePresenter.Editor;

                    // A combo that only allows picking from its list is left untouched.
                    if (!comboEditor.IsEditable)
                        return;

                    // If text is highlighted, remove it.
                    if (comboEditor.IsInEditMode && !String.IsNullOrEmpty(comboEditor.SelectedText))
                    {
                        comboEditor.Text = comboEditor.Text.Remove(comboEditor.SelectionStart, comboEditor.SelectionLength);
                    }
                    else // Clear the whole text.
                    {
                        comboEditor.Text = String.Empty;
                    }
                }
                else if (cellValuePresenter.Editor is XamMaskedEditor)
                {
                    // This should capture XamNumericEditors and XamDateTimeEditors, BarPercentMaskedEditor, UsefulLifeMaskedEditor, PercentageMaskedEditor, ZeroMaskedEditor
                    XamMaskedEditor editor = (XamMaskedEditor)cellValuePresenter.Editor;

                    // In edit mode the editor's own Delete handles the caret or selection. Outside
                    // edit mode the bound value is reset, to 0 for int or double values and to an
                    // empty string otherwise.
                    if (editor.IsInEditMode)
                    {
                        editor.Delete();
                    }
                    else if (cell.Value is int || cell.Value is double)
                    {
                        cell.Value = 0;
                    }
                    else
                    {
                        cell.Value = string.Empty;
                    }
                }
                else if (cellValuePresenter.Editor is XamNumericEditor)
                {
                    XamNumericEditor editor = (XamNumericEditor)cellValuePresenter.Editor;

                    if (editor.IsInEditMode)
                        editor.Delete();
                    else
                        cell.Value = 0;
                }
                else if (cellValuePresenter.Editor is XamDateTimeEditor)
                {
                    var editor = (XamDateTimeEditor)cellValuePresenter.Editor;

                    if (editor.IsInEditMode)
                        editor.Delete();
                }

            }
            catch (System.Runtime.InteropServices.COMException ex) //The parameter is incorrect. (Exception from HRESULT: 0x80070057 (E_INVALIDARG))
            {
                return;
            }
            catch (Exception ex)
            {
                return;
            }


        }

        /// <summary>
        /// Bounds-checked row lookup: it returns null for a null table or an index outside 0 to
        /// Rows.Count - 1 instead of throwing.
        /// </summary>
        public static DataRow? GetDataRow(this DataTable table, int index)
        {
            if (index < 0 || table == null || index >= table.Rows.Count)
                return null;

            return table.Rows[index];
        }

        /// <summary>
        /// Clamps an index into the table's row range. With 5 rows, maxIndex is 4; -1 becomes 0 for
        /// Above or 4 for any other position, and 9 becomes 4. With an empty table maxIndex is
        /// still 0, so the result can be 0 even though no row exists.
        /// </summary>
        public static int ValidateRowIndex(this DataTable table, int rowIndex, GridAddRowPositionEnum addRowPosition)
        {
            int maxIndex = Math.Max(0, table.Rows.Count - 1);
            if (rowIndex < 0)
                rowIndex = addRowPosition == GridAddRowPositionEnum.Above ? 0 : maxIndex;
            else if (rowIndex > maxIndex)
                rowIndex = maxIndex;
            return rowIndex;
        }

        /// <summary>
        /// Finds the position of a row view within its DataView, which follows the view's sort and
        /// filter rather than the table order. Views are compared by reference with a linear scan.
        /// It returns -1 when the view is missing or the view is not found, and also when
        /// enumeration throws, after logging the error.
        /// </summary>
        public static int GetRowViewIndex(this DataRowView? rowView)
        {
            if (rowView == null || rowView.DataView == null)
                return -1;

            try
            {
                int index = 0;
                foreach (object itemView in rowView.DataView)
                {
                    if (itemView == rowView)
                        return index;
                    index++;
                }

            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }

            return -1;

        }

        /// <summary>
        /// Like the overload above, but it matches on the underlying DataRow, so any DataRowView
        /// wrapping that row counts. A row that the view filters out gives -1.
        /// </summary>
        public static int GetRowViewIndex(this DataView dataView, DataRow row)
        {
            if (row == null || dataView == null)
                return -1;

            try
            {
                int index = 0;
                foreach (object itemView in dataView)
                {
                    if (((DataRowView)itemView).Row == row)
                        return index;

                    index++;
                }

            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }

            return -1;
        }

        public static int GetRowIndex(this DataRow row)
        {
            if (row == null)
                return -1;

            // This is the position in the table's Rows collection, which can differ from the
            // on-screen position shown by a sorted view; GetRowViewIndex gives that one.
            return row.Table.Rows.IndexOf(row);
        }

        /// <summary>
        /// Typed read of a value-type column. It gives null when the row or column is missing, when
        /// the value is DBNull, or when the boxed type differs from T. For example, a long stored
        /// in the column read as int gives null, with no conversion.
        /// </summary>
        public static T? GetRowValue<T>(this DataRow? row, string columnName)
            where T : struct
        {
            if (row == null || !row.HasColumn(columnName))
                return null;

            try
            {
                // GetColumnIndex matches the name case-insensitively, after HasColumn has already
                // confirmed the column exists.
                int index = row.Table.GetColumnIndex(columnName);
                if (index < 0)
                    return null;

                object val = row.ItemArray[index];
                if (val is T)
                    return (T)val;
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Writes through DataRow.SetField, and any exception it raises (a wrong type or a
        /// read-only column, say) is reported as false.
        /// </summary>
        public static bool SetRowValue<T>(this DataRow? row, string columnName, T val)
           where T : struct
        {
            if (row == null || !row.HasColumn(columnName))
                return false;

            try
            {
                row.SetField<T>(columnName, val);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reference-type counterpart of GetRowValue; DBNull or a value of another type gives null.
        /// </summary>
        public static T? GetRowData<T>(this DataRow? row, string columnName)
            where T : class
        {
            if (row == null || !row.HasColumn(columnName))
                return null;

            try
            {
                int index = row.Table.GetColumnIndex(columnName);
                if (index < 0)
                    return null;

                object val = row.ItemArray[index];
                if (val is T)
                    return (T)val;
            }
            catch
            {
            }

            return null;
        }

        public static bool SetRowData<T>(this DataRow? row, string columnName, T val)
           where T : class
        {
            if (row == null || !row.HasColumn(columnName))
                return false;

            try
            {
                row.SetField(columnName, val);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the stored object without a type check, so DBNull comes back as is. Null is
        /// returned only for a missing row or column, or on an exception.
        /// </summary>
        public static object? GetRowRawData(this DataRow? row, string columnName)
        {
            if (row == null || !row.HasColumn(columnName))
                return null;

            try
            {
                int index = row.Table.GetColumnIndex(columnName);
                if (index < 0)
                    return null;

                object val = row.ItemArray[index];
                return val;
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Writes through the row indexer, which lets the column do its own type conversion; any
        /// exception is reported as false.
        /// </summary>
        public static bool SetRowRawData(this DataRow? row, string columnName, object val)
        {
            if (row == null || !row.HasColumn(columnName))
                return false;

            try
            {
                int index = row.Table.GetColumnIndex(columnName);
                if (index < 0)
                    return false;

                row[columnName] = val;
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Candidate names for the case id column, tried in this order. The first one present in a
        /// table wins.
        /// </summary>
        public static string[] CaseIdNames = new string[] { "Case ID", "Case Id", "CaseId", "CaseCaseId" };
        /// <summary>
        /// Returns null when the table has none of the CaseIdNames columns.
        /// </summary>
        public static string GetCaseColumnName(DataTable table)
        {
            foreach (var name in CaseIdNames)
            {
                if (table.Columns.Contains(name))
                    return name;
            }
            return null;
        }

        public static int? GetCaseId(this DataRow? row)
        {
            if (row == null)
                return null;

            string caseIdColName = GetCaseColumnName(row.Table);
            if (string.IsNullOrEmpty(caseIdColName))
                return null;

            // The case id must be stored as a boxed int; any other type reads as null.
            return row.GetRowValue<int>(caseIdColName);
        }

        public static bool SetCaseId(this DataRow? row, int caseId)
        {
            if (row == null)
                return false;


            string caseIdColName = GetCaseColumnName(row.Table);
            if (string.IsNullOrEmpty(caseIdColName))
                return false;

            return row.SetRowValue(caseIdColName, caseId);
        }

        /// <summary>
        /// General-info rows keep the name in OrigCaseName, and other rows keep it in Case Name.
        /// </summary>
        public static string GetCaseName(this DataRow? row, bool isGenInfo)
        {
            if (isGenInfo)
                return row.GetRowData<string>("OrigCaseName");
            else
                return row.GetRowData<string>("Case Name");
        }

        public static bool SetCaseName(this DataRow? row, string name)
        {
            // The result reflects only the Case Name write. OrigCaseName is kept in step whenever
            // that column exists, and the outcome of that write is ignored.
            bool ret = row.SetRowData("Case Name", name);

            if (row.Table.Columns.Contains("OrigCaseName"))
                row.SetRowData("OrigCaseName", name);

            return ret;
        }

        /// <summary>
        /// Needs the column to hold a DateTime; DBNull or another type gives null.
        /// </summary>
        public static DateTime? GetDate(this DataRow? row, string columnName = "Date")
        {
            return row.GetRowValue<DateTime>(columnName);
        }

        public static bool SetDate(this DataRow? row, DateTime time, string columnName = "Date")
        {
            return row.SetRowValue(columnName, time);
        }

        public static TimeSpan? GetTime(this DataRow? row, string columnName = "Time")
        {
            return row.GetRowValue<TimeSpan>(columnName);
        }

        public static bool SetTime(this DataRow? row, TimeSpan time, string columnName = "Time")
        {
            return row.SetRowValue(columnName, time);
        }

        /// <summary>
        /// Accepts either storage form of a flag. A bool column is returned as is, and an int
        /// column counts as set only when it equals 1, so a value of 2 reads as false. A missing
        /// column or DBNull reads as false.
        /// </summary>
        public static bool GetAttribute(this DataRow? row, string columnName)
        {
            // Some attributes are bool, and some are int.

            bool? boolVal = row.GetRowValue<bool>(columnName);
            if (!boolVal.HasValue)
            {
                int? intVal = row.GetRowValue<int>(columnName);
                if (intVal.HasValue)
                    return intVal.Value == 1;
            }

            return boolVal.HasValue && boolVal.Value;
        }

        /// <summary>
        /// Reads the FillerRow column, found case-insensitively, as either int 1 or bool true.
        /// Anything else, including DBNull, means it is not a filler row.
        /// </summary>
        public static bool IsFillerRow(this DataRow? row)
        {
            if (row == null)
                return false;

            int columnIndex = row.Table.GetColumnIndex("FillerRow");
            if (columnIndex < 0)
                return false;

            object val = row.ItemArray[columnIndex];

            if (val is int)
                return (int)val == 1;
            else if (val is bool)
                return (bool)val;

            return false;

        }

        /// <summary>
        /// Compares a target date with the row's Date column. It returns false only when the row or
        /// its date is missing. Otherwise it returns true and sets outPosition to Above when the
        /// target falls before the row, Below when it falls after, and null when they are equal.
        /// </summary>
        public static bool DateMatches(this DataRow? row, DateTime date, TimeSpan? time, bool ignoreDay, out GridAddRowPositionEnum? outPosition)
        {
            outPosition = null;

            if (row == null)
                return false;

            DateTime? rowDate = row.GetDate();
            if (rowDate is null)
                return false;

            int compareValue;

            // In month mode the day is ignored. The same year and month returns early with a null
            // position. Otherwise the target moves to day 1 of its month, with the row's time of
            // day, before the comparison.
            if (ignoreDay)
            {
                // Same year and month counts as a match.
                if (rowDate.Value.Year == date.Year)
                {
                    if (rowDate.Value.Month == date.Month)
                    {
                        return true;
                    }
                }
                // Build a date on the first day of the target month with the original date's time.
                date = new DateTime(date.Year, date.Month, 1, rowDate.Value.Hour, rowDate.Value.Minute, rowDate.Value.Second);
            }
            else
            {
                // The time argument only acts as a switch: when it has a value, the hour, minute
                // and second come from the row's Time column, and otherwise from the row's own
                // date. So the target picks up the row's time of day, and any difference comes
                // from the calendar date alone.
                TimeSpan? rowTime = time.HasValue ? row.GetTime() : null;
                date = new DateTime(date.Year, date.Month, date.Day, rowTime.HasValue ? rowTime.Value.Hours : rowDate.Value.Hour,
                                                                                 rowTime.HasValue ? rowTime.Value.Minutes : rowDate.Value.Minute,
                                                                                 rowTime.HasValue ? rowTime.Value.Seconds : rowDate.Value.Second);
            }

            compareValue = date.CompareTo(rowDate.Value);

            if (compareValue < 0)
                outPosition = GridAddRowPositionEnum.Above;
            else if (compareValue > 0)
                outPosition = GridAddRowPositionEnum.Below;


            return true;

        }

        /// <summary>
        /// Signed month count from dateTwo to dateOne: for March of one year against May of the
        /// year before, it gives 12 * 1 + (3 - 5) = 10.
        /// </summary>
        public static int GetMonthDifference(this DateTime dateOne, DateTime dateTwo)
        {
            int yearDifference = Math.Abs(dateOne.Year - dateTwo.Year);
            int monthDifferenceFromYears = 12 * yearDifference;
            int monthDifference = dateOne.Month - dateTwo.Month;
            return monthDifferenceFromYears + monthDifference;
        }

        /// <summary>
        /// Linear, case-insensitive, ordinal search over the column names. It returns -1 for a null
        /// table or an unknown name.
        /// </summary>
        public static int GetColumnIndex(this DataTable table, string columnName)
        {
            if (table == null)
                return -1;

            for (int i = 0; i < table.Columns.Count; i++)
            {
                if (table.Columns[i].ColumnName.Equals(columnName, StringComparison.OrdinalIgnoreCase))
                    return i;
            }

            return -1;
        }

        public static bool HasColumn(this DataRow? row, string columnName)
        {
            if (row == null)
                return false;

            return row.Table.Columns.Contains(columnName);
        }

        /// <summary>
        /// When no case id column exists, the null name matches no column and the result is -1.
        /// </summary>
        public static int GetCaseIdColumnIndex(this DataTable table)
        {
            return table.GetColumnIndex(GetCaseColumnName(table));
        }

        /// <summary>
        /// Reads a flag through the row view. It is set when the value is int 1 or bool true. A
        /// missing column or any other value is false, and an exception is logged at debug level
        /// and treated as false.
        /// </summary>
        public static bool RowHasSetAttribute(DataRowView rowView, string columnName)
        {
            if (rowView == null)
                return false;

            try
            {
                if (!rowView.Row.Table.Columns.Contains(columnName))
                    return false;

                var rowAttribute = rowView[columnName];

                if (rowAttribute is int)
                {
                    return (int)rowAttribute == 1;
                }
                else if (rowAttribute is bool)
                {
                    return (bool)rowAttribute;
                }
            }
            catch (Exception ex)
            {
                Constants.LogCl.Instance.LogMsg(Constants.LogSubsysEnum.GUI, Constants.LogLevelEnum.Debug, 0, 0, "GridEditorDataHelper.ColumnIsTrue", new StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo(true));
            }

            return false;
        }

        public static bool IsLinkedRow(DataRowView rowView)
        {
            return RowHasSetAttribute(rowView, "IsLinked");
        }

        public static bool IsLinkedToProjectRow(DataRowView rowView)
        {
            return RowHasSetAttribute(rowView, "isLinkedToProject");
        }

        public static bool IsFillerRow(DataRowView rowView)
        {
            return RowHasSetAttribute(rowView, "FillerRow");
        }

        /// <summary>
        /// Adapter so that grid code holding a DataRowView can reach the DataRow overload below.
        /// </summary>
        public static void SetDirty(DataRowView dataRow)
        {
            if (dataRow == null)
                return;

            SetDirty(dataRow.Row);
        }

        /// <summary>
        /// Marks a row as changed in its RecordStatus column. Rows already marked Insert or Delete
        /// keep that status, so a new or deleted row is not reclassified as a plain change. A value
        /// that is neither an int nor a RecordStatus, such as DBNull, is treated as Clean and
        /// becomes Change.
        /// </summary>
        public static void SetDirty(this DataRow dataRow)
        {
            if (dataRow == null)
                return;

            try
            {
                if (!dataRow.Table.Columns.Contains("RecordStatus"))
                    return;

                RecordStatus status = RecordStatus.Clean;

                var statusVal = dataRow["RecordStatus"];

                if (statusVal is int)
                    status = (RecordStatus)(int)statusVal;
                else if (statusVal is RecordStatus)
                    status = (RecordStatus)statusVal;

                if (status == RecordStatus.Insert || status == RecordStatus.Delete)
                    return;

                dataRow["RecordStatus"] = (int)RecordStatus.Change;
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }


        /// <summary>
        /// Only records bound to a DataRowView can be marked. Other data items are ignored.
        /// </summary>
        public static void SetDirty(this DataRecord? record)
        {
            if (record is not null && record.DataItem is DataRowView)
                SetDirty((DataRowView)record.DataItem);
        }

        /// <summary>
        /// Marks the row behind the cell's record, using the DataRecord overload above.
        /// </summary>
        public static void SetDirty(this Cell? cell)
        {
            if (cell is not null)
                cell.Record.SetDirty();
        }

        /// <summary>
        /// Returns null when the row is null, when there is no RecordStatus column, or when the
        /// value is neither an int nor a RecordStatus.
        /// </summary>
        public static RecordStatus? GetRecordStatus(this DataRow? row)
        {
            if (row is not null && row.Table.Columns.IndexOf("RecordStatus") >= 0)
            {
                var statusVal = row["RecordStatus"];

                if (statusVal is int)
                    return (RecordStatus)(int)statusVal;
                else if (statusVal is RecordStatus)
                    return (RecordStatus)statusVal;
            }

            return null;
        }

        /// <summary>
        /// Builds a label for a copied row. A blank copyName falls back to defaultName, which is
        /// passed to GetUniqueLabel along with the names of the table's other rows and the suffix
        /// format "_{0}".
        /// </summary>
        public static string GetUniqueName(this DataRow? row, string columnName, string? copyName, string defaultName, bool limitToOneCase = false)
        {
            if (string.IsNullOrWhiteSpace(copyName))
                copyName = defaultName;

            var names = row.GetNames(columnName, limitToOneCase);

            return copyName.GetUniqueLabel(names, "_{0}", int.MaxValue);
        }

        /// <summary>
        /// Collects the non-blank values of a column from every other row in the table. The source
        /// row itself is skipped, so its own current name never counts as taken.
        /// </summary>
        public static List<string> GetNames(this DataRow sourceRow, string columnName, bool limitToOneCase = false)
        {
            List<string> names = new List<string>();

            if (sourceRow == null)
                return names;

            int? caseId = null;

            if (limitToOneCase)
                caseId = sourceRow.GetCaseId();

            foreach (DataRow currRow in sourceRow.Table.Rows)
            {
                if (currRow == sourceRow)
                    continue;

                // When limited to one case, rows with a different case id are skipped. Rows that
                // have no case id, or any row when the source row has none, are still counted.
                if (limitToOneCase && caseId != null)
                {
                    int? currCaseId = currRow.GetCaseId();
                    if (currCaseId != null && currCaseId.Value != caseId.Value)
                        continue;
                }

                string? currName = currRow.GetRowData<string>(columnName);
                if (string.IsNullOrWhiteSpace(currName))
                    continue;

                names.Add(currName);
            }

            return names;
        }

        /// <summary>
        /// A row is treated as a multi-segment variable row only when Type equals "MultiSeg"
        /// exactly (case-sensitive) and Variable is non-empty. The Variable value is then returned.
        /// </summary>
        public static string? GetMultiSegStaticVariableRowName(this DataRow? row)
        {

            if (row is null)
                return null;

            string? type = row.GetRowData<string>("Type");
            string? variable = row.GetRowData<string>("Variable");
            if (!string.IsNullOrEmpty(type) && !string.IsNullOrEmpty(variable) && type == "MultiSeg")
                return variable;

            return null;

        }

        public static bool IsMultiSegStaticVariableRow(this DataRow? row)
        {
            return !string.IsNullOrEmpty(row.GetMultiSegStaticVariableRowName());
        }

        /// <summary>
        /// Returns the first cell in field order that is visible and has an editor, or null when
        /// there is none.
        /// </summary>
        public static Cell? GetFirstCell(this DataRecord record)
        {
            // check valid fields
            foreach (Cell cell in record.Cells)
            {
                if (cell.Field.VisibilityResolved == System.Windows.Visibility.Visible && cell.Field.EditorTypeResolved != null)
                {
                    // field is visible and has an editor
                    return cell;
                }
            }
            return null;
        }

        public static Record? GetNextSiblingRecord(this Record record)
        {
            return record.GetSiblingRecord();
        }

        /// <summary>
        /// Steps forward in display order, depth first. An expanded record with children goes to
        /// its first child. Otherwise it goes to the next sibling, and when there is none it climbs
        /// the ancestors until one has a next sibling. It returns null after the last record.
        /// </summary>
        public static Record? GetNextRecord(this Record record)
        {
            if (record == null)
                return null;

            Record? retRecord;

            // A record with children that is collapsed is treated as a leaf, so its hidden
            // children are skipped.
            if (!record.HasChildren || !record.IsExpanded)
            {
                retRecord = record.GetSiblingRecord();

                if (retRecord is null)
                {
                    Record? parentRec = record.GetParentRecord();
                    while (retRecord == null && parentRec != null)
                    {
                        retRecord = parentRec.GetSiblingRecord();
                        if (retRecord is null)
                            parentRec = parentRec.GetParentRecord();
                    }
                }
            }
            else
            {
                retRecord = record.GetChildRecord();
            }

            return retRecord;
        }

        /// <summary>
        /// Steps backward in display order. It takes the previous sibling and, if that sibling is
        /// expanded, descends repeatedly into its last child to reach the deepest visible record
        /// above. With no previous sibling, a nested record moves up to its parent.
        /// </summary>
        public static Record? GetPreviousRecord(this Record record)
        {
            if (record == null)
                return null;

            Record? retRecord = record.GetSiblingRecord(true);

            if (retRecord != null && retRecord.HasChildren && retRecord.IsExpanded)
            {
                // The initial non-null value lets the loop start. The loop stops once a level has
                // no child or the current record is collapsed.
                Record? childRecord = retRecord; // Dummy value we get the first time

                while (childRecord != null && retRecord.HasChildren && retRecord.IsExpanded)
                {
                    childRecord = retRecord.GetChildRecord(true);
                    if (childRecord != null)
                        retRecord = childRecord;
                }
            }

            if (retRecord == null && record.NestingDepth > 0)
            {
                retRecord = record.GetParentRecord();
            }

            return retRecord;
        }

        /// <summary>
        /// Returns the first child, or the last one when getLast is set. If that child is an
        /// ExpandableFieldRecord, it goes down one more level so the caller gets a record from that
        /// field's own children. If that level is empty, the result is null.
        /// </summary>
        public static Record? GetChildRecord(this Record parentRecord, bool getLast = false)
        {
            if (parentRecord.HasChildren)
            {
                RecordCollectionBase? children = parentRecord.GetChildRecordCollection();
                if (children != null && children.Any())
                {
                    Record? childRecord = getLast ? children.Last() : children.First();

                    if (childRecord is ExpandableFieldRecord)
                    {
                        children = childRecord.GetChildRecordCollection();
                        if (children != null && children.Any())
                            childRecord = getLast ? children.Last() : children.First();
                        else
                            childRecord = null;
                    }

                    return childRecord;
                }
            }

            return null;
        }

        /// <summary>
        /// Skips an ExpandableFieldRecord parent so that navigation climbs straight to the owning
        /// data record.
        /// </summary>
        public static Record? GetParentRecord(this Record record)
        {
            Record? parentRecord = record.ParentRecord;

            if (parentRecord is ExpandableFieldRecord)
                parentRecord = ((ExpandableFieldRecord)parentRecord).ParentRecord;

            return parentRecord;
        }

        /// <summary>
        /// Only expandable field, group-by and data records expose children here. Any other record
        /// type, or a record without children, gives null.
        /// </summary>
        public static RecordCollectionBase? GetChildRecordCollection(this Record record)
        {
            if (record is ExpandableFieldRecord)
            {
                var expandRecord = (ExpandableFieldRecord)record;
                if (expandRecord != null && expandRecord.HasChildren)
                    return expandRecord.ChildRecords;
            }
            else if (record is GroupByRecord)
            {
                var groupRecord = (GroupByRecord)record;
                if (groupRecord != null && groupRecord.HasChildren)
                    return groupRecord.ChildRecords;
            }
            else if (record is DataRecord)
            {
                var dataRecord = (DataRecord)record;
                if (dataRecord != null && dataRecord.HasChildren)
                    return dataRecord.ChildRecords;
            }

            return null;
        }

        public static RecordCollectionBase? GetParentCollection(this Record record)
        {

            // Top-level records live in the presenter's Records collection. A nested record's
            // collection is owned by its direct parent, which may be an expandable field record.
            if (record.NestingDepth == 0)
                return record.DataPresenter.Records;
            else
                return record.ParentRecord.GetChildRecordCollection();

        }

        /// <summary>
        /// Uses the record's Index within its parent collection, plus or minus one. For example,
        /// Index 0 with getPrevious set gives -1, which is out of range, so the result is null.
        /// </summary>
        public static Record? GetSiblingRecord(this Record record, bool getPrevious = false)
        {
            if (record == null)
                return null;

            int index = record.Index + (getPrevious ? -1 : 1);

            var parentCollection = record.GetParentCollection();

            if ((parentCollection != null) && parentCollection.Count > 0 && (index >= 0) && (index < parentCollection.Count))
            {
                return parentCollection[index];
            }

            return null;
        }

        /// <summary>
        /// Selects the record under this presenter as the only selection. It does nothing if the
        /// record is already selected, or if a selected cell or the active cell belongs to it, so
        /// that an existing cell selection on that row is kept.
        /// </summary>
        public static void SelectDataRecordPresenter(this DataRecordPresenter recordPresenter)
        {
            if (recordPresenter == null)
                return;

            // Skip if it's already selected
            if (recordPresenter.Record.IsSelected)
                return;

            DataPresenterBase? grid = recordPresenter.DataPresenter;

            if (grid == null)
                return;

            if (grid.SelectedItems.Cells.Count > 0)
            {
                foreach (Cell cell in grid.SelectedItems.Cells)
                {
                    if (cell.Record == recordPresenter.Record)
                        return;
                }
            }
            if (grid.ActiveCell != null && grid.ActiveCell.Record == recordPresenter.Record)
            {
                return;
            }

            // The existing selection is cleared first, so that only this record ends up selected.
            grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
            recordPresenter.Record.IsSelected = true;
        }
    }
}
