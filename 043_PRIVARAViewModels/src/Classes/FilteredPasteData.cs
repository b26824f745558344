using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.GlobalEditor;

namespace PRIVARA.ViewModels.Classes
{
    /// <summary>
    /// Used by global paste methods to validate and verify pasting to each major editor table
    /// </summary>
    public class FilteredPasteData
    {
        public FilteredPasteData()
        {
            // DataItems must contain the column data we copied to clipboard
            DataItems = new List<FilteredPasteDataItem>();
        }

        public void Add(FilteredPasteDataItem item)
        {
            DataItems.Add(item);
        }

        /// <summary>
        /// Unsorted set of data, indexed by column
        /// </summary>
        public List<FilteredPasteDataItem> DataItems { get; private set; }
        /// <summary>
        /// Determine if we have any data to paste
        /// </summary>
        public bool HasData => DataItems.Any();
        /// <summary>
        /// If true, skip pasting data
        /// </summary>
        public bool CancelPaste { get; set; }

        /// <summary>
        /// Rows are sorted only when every item has a target row. If even one is null, the order is
        /// left as it was added.
        /// </summary>
        public void Sort()
        {
            // Sort the data we plan on pasting by Target Row Index
            if (DataItems.All(r => r.TargetRowIndex != null))
            {
                DataItems = DataItems.OrderBy(r => r.TargetRowIndex.Value).ToList();
            }
        }
    }

    /// <summary>
    /// Contains validation data for major table editors when pasting to the middle of the table.
    /// 
    /// </summary>
    public class FilteredPasteDataItem
    {
        /// <summary>
        /// Required fields: Editor Type, ColumnData
        /// </summary>
        /// <param name="editor"></param>
        /// <param name="columnData"></param>
        public FilteredPasteDataItem(GridOptions editor, DataGridClipboardRowData columnData, Func<ProductionDateValidator, int> getRowIndexAction = null)
        {            
            // Deep-copies the row, so removing case, date and time cells later does not affect the
            // caller's data.
            ColumnData = new DataGridClipboardRowData(columnData);
            EditorType = editor;
            // The optional delegate is handed to the validator, which uses it to work out the row
            // index.
            DateValidator = new ProductionDateValidator(editor, getRowIndexAction);
            TargetRowIndex = null;
        }

        /// <summary>
        /// What grid we are copying from
        /// </summary>
        public GridOptions EditorType { get; }
        /// <summary>
        /// Copied clipboard data
        /// </summary>
        public DataGridClipboardRowData ColumnData { get; }

        /// <summary>
        /// Validator holding the case, date and time of the row we should paste to
        /// </summary>
        public ProductionDateValidator DateValidator { get; set; }
        /// <summary>
        /// Calculated target row index we should paste to
        /// </summary>
        public int? TargetRowIndex { get; set; }

        /// <summary>
        /// Any custom data we can pass along, for certain grid editors
        /// </summary>
        public object TargetData { get; set; }        

        // These are helper items that forward data from DateValidator,
        // Used by the main methods that work on all of the grid types

        public int? CaseId
        {
            // CaseId, Date and Time keep no state of their own and read and write through
            // DateValidator, so replacing DateValidator changes them too.
            get
            {
                return DateValidator.CaseId;
            }
            set
            {
                DateValidator.CaseId = value;
            }
        }

        public DateTime? Date
        {
            get
            {
                return DateValidator.Date;
            }
            set
            {
                DateValidator.Date = value;
            }
        }

        public TimeSpan? Time
        {
            get
            {
                return DateValidator.Time;
            }
            set
            {
                DateValidator.Time = value;
            }
        }

        public WellboreCompletionCl WellboreCompletion { get; set; } = null;
        #region DataGrid Validators
        /// <summary>
        /// Once the EditorType is determined, check the header of the data we are trying to paste 
        /// to see if it has CaseID
        /// </summary>
        public void SetPasteCellId(string caseIdName, string altCaseIdName, bool selectionHasFullRows)
        {
            if (!ColumnData.CellData.Any())
            {
                // No column data
                return;
            }

            int foundIndex = -1;

            for (int i = 0; i < ColumnData.CellData.Count; i++)
            {
               if(ColumnData.CellData[i].ColumnName == caseIdName || ColumnData.CellData[i].ColumnName == altCaseIdName)
                {
                    foundIndex = i;

                    break;
                }
            }

            // With full-row selections and no named case column, the first copied cell is taken as
            // the case ID.
            if (selectionHasFullRows && foundIndex < 0)
            {
                foundIndex = 0;
            }

            if (foundIndex >= 0)
            {

                object caseIdValue = ColumnData.CellData[foundIndex].CellValue;

                int caseId = 0;
                // Extract the Case ID value....usually stored as an integer or a string
                if (caseIdValue is int)
                {
                    caseId = (int)caseIdValue;
                }
                else if (caseIdValue is string)
                {
                    // If the text fails to parse, caseId stays 0, and the cell is then left in
                    // place.
                    int.TryParse((string)caseIdValue, out caseId);
                }

                // Only a positive case ID is taken and its cell removed. Zero, a negative value or
                // an unsupported type leaves the paste data unchanged.
                if (caseId > 0)
                {
                    // Update CaseID under DateValidator
                    CaseId = caseId;

                    // Remove from the Paste Data
                    ColumnData.CellData.RemoveAt(foundIndex);
                }
            }            
        }

        public void SetPasteDate(string dateColumnName, bool displayTime, string timeColumnName)
        {
            if (!ColumnData.CellData.Any())
            {
                // No column data
                return;
            }

            int foundIndex = -1;
            // Extract and remove any production date value
            for (int i = 0; i < ColumnData.CellData.Count; i++)
            {
                if (ColumnData.CellData[i].ColumnName == dateColumnName)
                {
                    foundIndex = i;

                    break;
                }
            }

            if (foundIndex >= 0)
            {
                // The named date cell is removed even when no date can be read from it, leaving
                // Date null.
                Date = DataGridClipboardCellData.GetDateFromCell(ColumnData.CellData[foundIndex].CellValue);

                // Remove from the Paste Data
                ColumnData.CellData.RemoveAt(foundIndex);
            }
            else
            {
                // No ColumnName
                Date = ColumnData.GetDateFromPasteData();
            }

            // Forecast dates are moved to the first of the month. For example, 17 March becomes 1
            // March.
            if (EditorType == GridOptions.MonthlyHist)
            {
                if (Date.HasValue)
                {
                    // Force date to be the first of the month: Only valid for Forecast Tables
                    if (Date.Value.Day != 1)
                    {
                        Date = new DateTime(Date.Value.Year, Date.Value.Month, 1);
                    }
                }
            }
            else if (EditorType == GridOptions.DailyData)
            {
                // Daily Tables: extract and remove any production time value
                foundIndex = -1;
                for (int i = 0; i < ColumnData.CellData.Count; i++)
                {
                    if (ColumnData.CellData[i].ColumnName == timeColumnName)
                    {
                        foundIndex = i;

                        break;
                    }
                }

                if (foundIndex >= 0)
                {
                    Time = DataGridClipboardCellData.GetTimeFromCell(ColumnData.CellData[foundIndex].CellValue);

                    // Remove from the Paste Data
                    ColumnData.CellData.RemoveAt(foundIndex);
                }
                else
                {
                    // Without a named time column, guessing from values happens only when
                    // displayTime is set. Otherwise any time-like value stays in the paste data.
                    if (displayTime)
                    {
                        // No ColumnName, check for TimeSpan value
                        Time = ColumnData.GetTimeFromPasteData();
                    }
                }
            }
        }        
        #endregion
    }
}
