using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Editors;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.GlobalEditor;
using PRIVARA.GridEditor;
using PRIVARA.PhdSql.CaseList.ReportGroups;
using PRIVARA.ViewModels.Reports;
using PRIVARA.ViewModels.ViewModels.GridEditor;

using static PRIVARA.Utilities.Extensions.LogClExtension;

namespace PRIVARA.ViewModels.GridEditor;

/// <summary>
/// A single shared helper wraps one grid editor, which holds the current table, options and case
/// list. Its static members work on Infragistics grid selection. Clear drops the instance so the
/// next access builds a fresh editor.
/// </summary>
public class GridEditorDataHelper {
    /// <summary>
    /// Global instance property for accessing the grid editor functionality.
    /// </summary>
    public static GridEditorDataHelper Instance => _instance ?? ( _instance = new GridEditorDataHelper() );
    
    /// <summary>The name of the RecordStatus field/column.</summary>
    public const string RecordStatusFieldName = "RecordStatus";
    
    /// <summary>Column name that uniquely identifies each case. </summary>
    public const string CaseIdFieldName = "CaseId";
    
    /// <summary>Alternate name for the CaseId field/column  </summary>
    public const string AltCaseIdFieldName = "Case ID";
    
    /// <summary>Another alternate for the CaseId field/column</summary>
    public const string AltCaseIdFieldName2 = "Case Id";

    /// <summary>Another alternate for the CaseId field/column</summary>
    public const string AltCaseIdFieldName3 = "CaseCaseId";

    /// <summary>Column (or views must alias as such) to identify the case name. </summary>
    public const string CaseNameFieldName = "Case Name";

    /// <summary>Values of base table data isn't transforming into the GUI  </summary>
    public const string OrigCaseNameFieldName = "OrigCaseName";
    
    /// <summary>The name of the FillerRow field/column.</summary>
    public const string FillerRowFieldName = "FillerRow";
    
    /// <summary>The name of the IsLinked field/column.</summary>
    public const string IsLinkedFieldName = "IsLinked";

    /// <summary>The name of the isLinkedToProject field/column.</summary>
    public const string IsLinkedToProjectFieldName = "isLinkedToProject";
    
    /// <summary>The name of the Model field/column.</summary>
    public const string ModelFieldName = "Model";

    /// <summary>Column that identifies a revenditure type. </summary>
    public const string ReversionTypeName = "Reversion Type";
    public const string RevDateName = "Rev. Date";
    public const string ProductName = "Product";
    public const string UnitName = "Unit";
    public const string StreamName = "Stream";
    public const string DeckTypeName = "Deck Type";
    public const string SegmentValueName = "Segment Value";
    public const string CapValueName = "Cap Value";
    public const string PriDateName = "Pri. Date";
    public const string RevInterestTypeName = "Interest Type";
    public const string TimeName = "Time";
    public const string DateName = "Date";
    public const string StartDateName = "Start Date";
    public const string SequenceName = "Sequence";
    public const string DaysOnName = "Days On";
    public const string NotApplicable = "N/A";
    public const string NumberOfMonths = "# of Months";
    
    /// <summary>Column that identifies a Variable Type. </summary>
    public const string VariableType = "Type";

    /// <summary>Column that identifies the variable name. </summary>
    public const string VariableName = "Variable";

    /// <summary>Column that contains saved monthly values associated with an algo. </summary>
    public const string MonthsName = "Months";
    public const string FieldName = "Field";
    public const string ReservoirName = "Reservoir";
    public const string SpudDateName = "Spud Date";
    public const string InvestmentsName = "Investment Name";
    public const string InvestmentsCategory = "Investment Category";
    public const string StaticVariableValueName = "Value";
    public const string StaticVariableMultiSegName = "MultiSeg";
    public const string StaticVariableDateName = "Date";
    public const string InvestmentMultiplier = "Investment Multiplier";
    public const string CaseSpecific = "Case Specific";
    
    public const string Ecl = "ECL";
    public const string Classification = "Classification";
    public const string Category = "Category";
    public const string Subcategory = "Subcategory";
    // For class attributes we want to sort in the same order as the OWL which is 
    // ECL, RI, Royalty, Roy, NRI, WI
    public const string RevenueInterest = "RI";
    public const string RoyaltyInterest = "Royalty";
    public const string ProductRoyaltyInterest = "Roy";
    public const string LeaseNRI = "NRI";
    public const string WorkingInterest = "WI";
    private const int InvalidCaseId = -1;
    
    private DataView _casesView;
    private readonly PRIVARA.GridEditor.GridEditor _gridEditor;
    private IDCodeOptionViewModel _selectedIdCodeOption1;
    private IDCodeOptionViewModel _selectedIdCodeOption2;
    private IDCodeOptionViewModel _selectedIdCodeOption3;
    
    /// <summary>The index of the first production class attribute column </summary>
    private int _firstProdIndex;
    
    /// <summary>The index of the last production class attribute column </summary>
    private int _lastProdIndex;
    
    private int _adjRecordStatusIdx = -1;

    private static GridEditorDataHelper _instance;

    /// <summary>
    /// Constructs and initializes the GridEditorDataHelper object.
    /// </summary>
    private GridEditorDataHelper() {
        _gridEditor = new PRIVARA.GridEditor.GridEditor();
    }

    public static void Clear() {
        _instance = null;
        // The visibility cache is static and outlives the instance, so it is cleared here as well.
        // Otherwise a new helper would inherit column overrides from the previous session.
        _cachedColumnsVisibility.Clear();
    }

    #region Methods
    /// <summary>
    /// Saves data to the database.
    /// </summary>
    public void Save() {
        _gridEditor.SetData();
    }
    
    public void LoadCases() {
        _gridEditor.LoadCases(false);
    }
    
    /// <summary>
    /// Inserts a new row at the specified index.
    /// </summary>
    /// <param name="indexInsertAt">The index where the new row will be inserted.</param>
    /// <param name="position">Above or below position for new row</param>
    public DataRow InsertNewRow(int indexInsertAt, GridAddRowPositionEnum position) {
        return _gridEditor.InsertRow(_gridEditor.currentOption, indexInsertAt, position);
    }

    /// <summary>
    /// Deletes the specified row from the DataTable.
    /// </summary>
    /// <param name="indexOfRowClicked">The index of the row to delete.</param>
    public void DeleteThisRow(int indexOfRowClicked) {
        _gridEditor.DeleteRow(indexOfRowClicked);
    }
    
    /// <summary>
    /// Deletes the specified row from the DataTable.
    /// </summary>
    /// <param name="row">The row to delete.</param>
    public void DeleteThisRow(DataRow row) {
        _gridEditor.DeleteRow(row);
    }

    /// <summary>
    /// Loads the list of available tables into the observable collections.
    /// </summary>
    public void LoadAvailableTables() {
        ObservableCollection<AvailableTable> tables = new ObservableCollection<AvailableTable>();
        foreach (GridOptionTypesStruc gridOption in _gridEditor.GridOptionsList) {
            AvailableTable availableTable = new AvailableTable() {
                Description = gridOption.Description,
                Label = gridOption.Label,
                OptionId = gridOption.OptionId,
                QueryId = gridOption.QueryId,
                ShowIdCodes = gridOption.ShowIdCodes
            };
            tables.Add(availableTable);
        }
        AvailableTables = tables;       
    }
    
    public void LoadIdCodeOptions() {
        ObservableCollection<IDCodeOptionViewModel> idCodes = new ObservableCollection<IDCodeOptionViewModel>();
        foreach (PRIVARA.GlobalEditor.GridEditor.IDCodeOptionStruc idCodeOptionStruc in _gridEditor.IdCodeOptionsList) {
            IDCodeOptionViewModel idCodeViewModel = new IDCodeOptionViewModel() {
                BaseColumnId = idCodeOptionStruc.BaseColumnId,
                Label = idCodeOptionStruc.DisplayLabel,
            };
            idCodes.Add(idCodeViewModel);
        }
        IdCodeOptions = idCodes;
    }
    
    /// <summary>
    /// A collection of available tables.
    /// </summary>
    public ObservableCollection<AvailableTable> AvailableTables { get; private set; }

    /// <summary>
    /// The selected available table.
    /// </summary>
    public AvailableTable SelectedTable { get; set; }
    
    public ObservableCollection<IDCodeOptionViewModel> IdCodeOptions { get; private set; }
    
    /// <summary>
    /// The returns the selected filter label.
    /// </summary>
    public IDCodeOptionViewModel SelectedIdCodeOption1 {
        get => _selectedIdCodeOption1;
        set {
            _selectedIdCodeOption1 = value;
            // The view model's selection is mirrored into the grid editor by BaseColumnId.
            // Assigning null, or an ID that is not in the work list, sets the editor's
            // selection to null.
            _gridEditor.selectedIdCodeOption1 = _gridEditor.idCodeOptions.WorkList.FirstOrDefault(st => st.BaseColumnId == _selectedIdCodeOption1?.BaseColumnId);
        }
    }
    
    /// <summary>
    /// The returns the selected filter label.
    /// </summary>
    public IDCodeOptionViewModel SelectedIdCodeOption2 {
        get => _selectedIdCodeOption2;
        set {
            _selectedIdCodeOption2 = value;
            _gridEditor.selectedIdCodeOption2 = _gridEditor.idCodeOptions.WorkList.FirstOrDefault(st => st.BaseColumnId == _selectedIdCodeOption2?.BaseColumnId);
        }
    }

    /// <summary>
    /// The returns the selected filter label.
    /// </summary>
    public IDCodeOptionViewModel SelectedIdCodeOption3 {
        get => _selectedIdCodeOption3;
        set {
            _selectedIdCodeOption3 = value; 
            _gridEditor.selectedIdCodeOption3 = _gridEditor.idCodeOptions.WorkList.FirstOrDefault(st => st.BaseColumnId == _selectedIdCodeOption3?.BaseColumnId);
        }
    }

    public int FirstProdIndex { get { return _firstProdIndex; } } 
    public int LastProdIndex { get { return _lastProdIndex; } } 
    public int AdjRecordStatusIndex { get { return _adjRecordStatusIdx; } } 
    /// <summary>
    /// The range is only non-empty when FirstProdIndex is below LastProdIndex. When both indices
    /// are still 0 (not an adjustment grid), this is false. If "isLinked" is missing, IndexOf
    /// returns -1 and the first index becomes 0.
    /// </summary>
    public bool HasAdjProdOwnershipColumns { get {return FirstProdIndex < LastProdIndex; } }

    public DataTable LoadDataToEdit() {
        // The selected table is matched to its grid option by position. This relies on
        // AvailableTables being built in the same order as GridOptionsList by LoadAvailableTables.
        // A null or unknown SelectedTable gives IndexOf -1, and the list lookup then throws.
        GridOptionTypesStruc gridOptionToEdit = _gridEditor.GridOptionsList[AvailableTables.IndexOf(SelectedTable)];
        _gridEditor.GetData(gridOptionToEdit);
        DataToEdit = _gridEditor.DataValues;
        GridColumnsList = _gridEditor.UserDisplayList;
        if (EditorType == GridOptions.Ownership) {
            // The production class attribute columns sit between "isLinked" and RecordStatus. The
            // first index is the column after "isLinked" and the last is the column before
            // RecordStatus. For example, isLinked at 4 and RecordStatus at 10 give the range 5..9.
            _firstProdIndex = DataToEdit.Columns.IndexOf("isLinked")+1;
            _lastProdIndex = DataToEdit.Columns.IndexOf(RecordStatusFieldName)-1;
            // The index is captured so the column can still be read. Its lookup returns -1 when
            // the column is absent, which matches the field's initial value.
            _adjRecordStatusIdx = DataToEdit.Columns.IndexOf("AdjRecordStatus"); //Purposely left this value in the query, but hiding the column.
        }
        
        return DataToEdit;
    }
    
    /// <summary>
    /// The selected tables raw data to show and edit. 
    /// </summary>
    public DataTable DataToEdit { get; private set; }
    
    /// <summary>
    /// The selected tables headers and metadata.
    /// </summary>
    public List<GridUserDisplay> GridColumnsList { get; private set; }
    
    /// <summary>
    /// Gets the current option (editor type)
    /// </summary>
    public GridOptions EditorType { get { return _gridEditor.currentOption.OptionId; } }

    public void DeleteCase(DataRowView caseView) {
        // A detached row has already been removed from its table, so there is nothing to delete.
        if (caseView == null || caseView.Row.RowState == DataRowState.Detached) {
            return;
        }
        _gridEditor.DeleteCase(caseView.Row);
        // The case list is reloaded after each delete so the grid editor's case table reflects the
        // removal.
        _gridEditor.LoadCases(false);
    }

    public void DeleteCases(IList<DataRow> caseRows) {
        if (caseRows == null || caseRows.Count == 0) {
            return;
        }
        _gridEditor.DeleteCases(caseRows.ToArray());
        _gridEditor.LoadCases(false);
    }

    public void DeleteAllCases() {
        try {
            if (_casesView == null) {
                return;
            }
            // The rows are copied out first, so deleting cases cannot disturb the enumeration of
            // the live view.
            DataRowView[] views = new DataRowView[_casesView.Count];
            _casesView.CopyTo(views,0);
            DataRow[] rows = views.Select(rowView => rowView.Row).ToArray();
            _gridEditor.DeleteCases(rows);
            _gridEditor.LoadCases(false);
        }
        catch (Exception e) {
            LogCl.Instance.GuiLogError(e, true);
        }
    }

    public void AddCasesFromBlind(DataRow row) {
        _gridEditor.AddCasesFromBlind(row);
    }

    // ReSharper disable once SuggestBaseTypeForParameter
    public void AddCases(IEnumerable<DataRow> rows) {
        // This does nothing until a case view has been loaded by GetCasesTable.
        if (rows == null || _casesView == null) {
            return;
        }
        List<DataRow> justCases = new List<DataRow>();
        List<int> reportGroupIds = new List<int>();
        List<DataRow> reportGroupCases = new List<DataRow>();
        ReportGroupData groupData = new ReportGroupData();
        
        foreach (DataRow row in rows) {
            // Rows are split by source: report group rows contribute a group ID, report group case
            // rows go in as a batch, and everything else is added as a plain case.
            if (row.Table.TableName == ReportGroupUiConst.RptGrpTableName) {
                int groupId = groupData.GetGroupId(row);
                reportGroupIds.Add(groupId);
            }
            else if (row.Table.TableName == ReportGroupUiConst.RptCasesTableName || row.Table.Columns.Contains(ReportGroupUiConst.ReportGroupIdColLbl)) {
                reportGroupCases.Add(row);
            }
            else {
                justCases.Add(row);
            }
        }
        
        if (justCases.Count > 0) {
            _gridEditor.AddCases(justCases.ToArray(), 0);
        }

        if (reportGroupCases.Count > 0) {
            _gridEditor.AddCasesFromRptGroup(reportGroupCases.ToArray());
        }
        
        if (reportGroupIds.Count > 0) {
            foreach (int groupId in reportGroupIds) {
                _gridEditor.AddCaseFromRptGroup(groupId);
            }
        }
    }

     public int GetCaseId(DataRowView caseView) {
        if (caseView == null) {
            return InvalidCaseId;
        }
        try {
            // CaseId is checked before "Case ID". A column that holds something other than an int
            // yields -1 rather than falling through to the alternate name.
            if (caseView.Row.Table.Columns.Contains(CaseIdFieldName)) {
                object idObj = caseView[CaseIdFieldName];
                if (idObj is int) {
                    return (int) idObj;
                }
            }
            else if (caseView.Row.Table.Columns.Contains(AltCaseIdFieldName)) {
                object idObj = caseView[AltCaseIdFieldName];
                if (idObj is int) {
                    return (int) idObj;
                }
            }
        }
        catch (Exception e) {
            LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "GridEditorDataHelper.GetCaseId", new StackFrame(0,true).GetFileLineNumber(),
                e.ExceptionInfo());
        }
        return InvalidCaseId;
    }
     
    public string GetCaseName(DataRowView caseView) {
        if (caseView == null) {
            return null;
        }
        try {
            if (caseView.Row.Table.Columns.Contains(CaseNameFieldName)) {
                object idObj = caseView[CaseNameFieldName];
                if (idObj is string) {
                    return (string) idObj;
                }
            }
        }
        catch (Exception e) {
            LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "GridEditorDataHelper.GetCaseName", new StackFrame(0,true).GetFileLineNumber(),
                e.ExceptionInfo());
        }
        return null;
    }
    
    /// <summary>
    /// Gets the Variable Type from the specified DataRowView if found, otherwise null
    /// </summary>
    /// <param name="rowView"></param>
    /// <returns></returns>
    public static string GetVariableType(DataRowView rowView) {
        if (rowView == null) {
            return null;
        }

        // Not every grid currently contains a 'Type' Column 
        if (!rowView.Row.Table.Columns.Contains(VariableType)) {
            return null;
        }
        
        object typeObj = rowView[VariableType];
        return typeObj is string ? (string) typeObj : null;
    }
    
    /// <summary>
    /// Determines whether the specified rowView has a set column. 
    /// Essentially this is a bool field with a value of 1 or true. 
    /// Returns false for all other value types.
    /// </summary>
    /// <param name="rowView">The row view to examine.</param>
    /// <param name="columnName">Name of the column.</param>
    /// <returns></returns>
    public static bool RowHasSetAttribute(DataRowView rowView, string columnName) {
        if (rowView == null) {
            return false;
        }
        try {
            if (!rowView.Row.Table.Columns.Contains(columnName)) {
                return false;
            }
            // Only an int equal to 1 or a bool true count as set. Any other value, including
            // DBNull, counts as not set.
            object linkObj = rowView[columnName];
            if (linkObj is int) {
                return (int) linkObj == 1;
            }
            if (linkObj is bool) {
                return (bool) linkObj;
            }
        }
        catch (Exception e) {
            LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "GridEditorDataHelper.ColumnIsTrue", new StackFrame(0,true).GetFileLineNumber(),
                e.ExceptionInfo());
        }
        return false;
    }
    
    /// <summary>Determines whether the specified rowView is a linked row </summary>
    /// <param name="rowView">The row view to examine.</param>
    /// <returns>true if the row is linked </returns>
    public static bool IsLinkedRow(DataRowView rowView) {
        return RowHasSetAttribute(rowView,IsLinkedFieldName);
    }

    /// <summary>Determines whether the specified row is a FillerRow for the production grid.</summary>
    /// <param name="rowView">The row view.</param>
    /// <returns>
    ///   <c>true</c> if the specified rowView is a filler row; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsFillerRow(DataRowView rowView) {
        return RowHasSetAttribute(rowView,FillerRowFieldName);
    }

    /// <summary>
    /// Sets the specified DataRow's row status to updated if the row has 
    /// not been marked as new or deleted.
    /// </summary>
    /// <param name="dataRow"></param>
    public static void SetRowDirty(DataRowView dataRow) {
        if (dataRow == null) {
            return;
        }
        try {
            if (!dataRow.DataView.Table.Columns.Contains(RecordStatusFieldName)) {
                return;
            }
            // A status that is neither an int nor a RecordStatus, such as DBNull, is treated as
            // UnChanged and becomes Updated.
            RecordStatus recordStatus = RecordStatus.Clean;
            object statusObj = dataRow.Row[RecordStatusFieldName];
            if (statusObj is int) {
                recordStatus = (RecordStatus) (int) statusObj;
            }
            else if (statusObj is RecordStatus) {
                recordStatus = (RecordStatus) statusObj;
            }
            // New and Deleted rows keep their status, so the save process still inserts or removes
            // them instead of updating them. Every other status is written back as the int value
            // of Updated.
            switch (recordStatus) {
                case RecordStatus.Insert:
                case RecordStatus.Delete:
                    break;
                default:
                    dataRow.Row[RecordStatusFieldName] = (int) RecordStatus.Change;
                    break;
            }
        }
        catch (Exception e) {
            LogCl.Instance.GuiLogError(e, true);
        }
    }

    /// <summary>
    /// Sets the specified DataRecord's row status to updated if the row has 
    /// not been marked as new or deleted.
    /// </summary>
    /// <param name="record"></param>
    public static void SetRowDirty(DataRecord record) {
        if (record != null && record.DataItem is DataRowView) {
            SetRowDirty((record.DataItem as DataRowView)!);
        }
    }

    /// <summary>
    /// Sets the specified cell's row status to updated if the row has 
    /// not been marked as new or deleted.
    /// </summary>
    /// <param name="cell"></param>
    public static void SetRowDirty(Cell cell) {
        if (cell == null || cell.Record == null || !(cell.Record.DataItem is DataRowView)) {
            return;
        }
        SetRowDirty(cell.Record.DataItem as DataRowView);
    }

    /// <summary>
    /// Gets the specified cell data.
    /// </summary>
    /// <param name="rowView">The row view</param>
    /// <param name="columnName">Name of the column.</param>
    /// <returns>The cell value as an object or null if not found</returns>
    public object GetCellData(DataRowView rowView, string columnName) {
        if (rowView == null) {
            return null;
        }
        try {
            if (!rowView.Row.Table.Columns.Contains(columnName)) {
                return null;
            }
            return rowView[columnName];
        }
        catch (Exception e) {
            LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "GridEditorDataHelper.GetCellData", new StackFrame(0,true).GetFileLineNumber(),
                e.ExceptionInfo());
        }
        return null;
    }

    /// <summary>
    /// Gets the list of loaded cases.
    /// </summary>
    /// <returns>A DataView of cases</returns>
    public DataView GetCasesTable(bool currSortFilterAttChanged) {
        _gridEditor.LoadCases(currSortFilterAttChanged);
        // When no case table is loaded, an empty view is stored, so later null checks on the view
        // pass.
        _casesView = _gridEditor.CaseListTable != null ? _gridEditor.CaseListTable.AsDataView() : new DataView();
        return _casesView;
    }

    /// <summary>Gets the loaded case ids </summary>
    /// <returns>A list of CaseId</returns>
    public SortedSet<int> GetLoadedCaseIds() {
        if (_casesView == null) {
            return null;
        }
        SortedSet<int> caseIds = new SortedSet<int>();

        foreach (object obj in _casesView) {
            int caseId = GetCaseId(obj as DataRowView);
            // Only positive IDs are kept. This drops the -1 returned for unreadable rows, and it
            // also drops 0. Duplicates collapse in the set.
            if (caseId > 0) {
                caseIds.Add(caseId);
            }
        }
        return caseIds;
    }
    
    /// <summary>
    /// Marks the specified row as "changed status", which will 
    /// allow the save process to add, update, delete this row.
    /// 
    /// The following logic is used to determine how to update the RecordStatus.
    /// * If RecordStatus column is not found, nothing happens.
    /// * If the row is new, deleted, or not meant to be a updated, it is left unchanged.
    /// * If the row is blank and the RecordStatus is New, it will remain unchanged otherwise it will be deleted.
    /// * If the row is not blank:
    ///   * If the RecordStatus is No Change, it is changed to Update
    ///   * If the RecordStatus has been the Updated.  
    /// 
    /// </summary>
    /// <param name="row">The row with a possible changed status.</param>
    public void MarkRowAsEdited(DataRow row) {
        _gridEditor.MarkRowAsEdited(row);
    }
    
    /// <summary>
    /// Marks the specified record as "changed status", which will 
    /// allow the save process to add, update, delete this row.
    /// </summary>
    /// <param name="record">The record with a possible changed status.</param>
    public void MarkRowAsEdited(DataRecord record) {
        if (record == null) {
            return;
        }
        DataRowView view = record.DataItem as DataRowView;
        if (view == null) {
            return;
        }
        MarkRowAsEdited(view.Row);
    }

    /// <summary>
    /// Determines whether the specified row view has marked as added, deleted or changed
    /// </summary>
    /// <param name="dr">the row</param>
    /// <returns>true or false</returns>
    public bool IsRowMarkedAsEdited(DataRow dr) {
       return _gridEditor.RowHasBeenAddedDeletedOrChanged(dr);
    
    }

    /// <summary>
    /// Gets a list of possible selection values for the specified column.
    /// </summary>
    /// <param name="columnName">Name of the column.</param>
    /// <param name="rowIndex">The index of the row in the data table.</param>
    /// <returns>A list of the possible selections for the current table 
    /// or null if a mathcing column could not be found.</returns>
    public List<string> GetColumnValues(string columnName, int rowIndex = 0) {
        // This uses the same positional mapping as LoadDataToEdit, so AvailableTables and
        // GridOptionsList must stay in the same order.
        GridOptionTypesStruc gridOptionToEdit = _gridEditor.GridOptionsList[AvailableTables.IndexOf(SelectedTable)];
        return _gridEditor.getSelections(gridOptionToEdit, columnName, rowIndex);
    }

    /// <summary>
    /// Gets the index of the current row, selected row, or selected row in the datatable.
    /// </summary>
    /// <param name="presenter">The presenter to act on, usually the XamDataGrid.</param>
    /// <param name="getLastFromSelection">If true, gets the last record index (lowest index for reverse-order selections).</param>
    /// <returns>The index of the data row or -1 if not found.</returns>
    public static int GetActiveRecordIndexFromDataTable(DataPresenterBase presenter, bool getLastFromSelection = false) {
        // With getLastFromSelection false, this returns the lowest selected table index, since the
        // list is sorted ascending.
        List<int> selectedRecords = GetSelectedRecordsIndices(presenter, false);
        if (selectedRecords != null && selectedRecords.Any()) {
            return getLastFromSelection ? selectedRecords.Last() : selectedRecords.First();
        }
        return -1;
    }

    /// <summary>
    /// Gets the index of the current row, selected row, or selected row in the datatable.
    /// </summary>
    /// <param name="presenter">The presenter to act on, usually the XamDataGrid.</param>
    /// <param name="inReverseOrder">if true, the list will be sorted in reverse order.</param>
    /// <returns>The index of the data row or -1 if not found.</returns>
    public static List<int> GetSelectedRecordsIndices(DataPresenterBase presenter,bool inReverseOrder) {
        // Precedence is record selection first, then cell selection, then the active record. Only
        // the first source that has entries is used. Null means nothing mapped to a row.
        if (presenter.SelectedItems.Records.Count > 0) {
            // Records that do not map to a table row (index -1) are dropped. The list can
            // therefore be shorter than the selection, but it is never empty at this point unless
            // every record was unmapped.
            IEnumerable<int> selectedRecords = presenter.SelectedItems.Records.Cast<Record>().Select(record=> GetDataIndex(record as DataRecord)).Where(index=>index >= 0);
            return inReverseOrder ? selectedRecords.OrderByDescending(i => i).ToList() : selectedRecords.OrderBy(i => i).ToList(); 
        }
        if (presenter.SelectedItems.Cells.Count > 0) {
            // A SortedSet is used because several selected cells in the same row yield one row
            // index. It also yields ascending order before the optional reverse.
            SortedSet<int> cells = new SortedSet<int>(presenter.SelectedItems.Cells.Cast<Cell>().Select(cell => GetDataIndex(cell.Record)).Where(index => index >= 0));
            return inReverseOrder ? cells.Reverse().ToList() : cells.ToList();
        }
        if (presenter.ActiveRecord != null) {
            int index = GetDataIndex(presenter.ActiveRecord as DataRecord);
            if (index >= 0) {
                return new List<int>() {index};
            }
        }
        return null;
    }

    /// <summary>
    /// Gets the cells in the DataGrid that are somehow selected.
    /// </summary>
    /// <param name="presenter">The presenter to act on, usually the XamDataGrid.</param>
    /// <returns>List of selected cells. </returns>
    public static List<Cell> GetSelectedCells(DataPresenterBase presenter) {
        List<Cell> cells = new List<Cell>();
        foreach (Cell cell in presenter.SelectedItems.Cells) {
            cells.Add(cell);
        }
        // ActiveCell can be null. In that case a null entry is appended unless the selected cells
        // already contain null, so callers must tolerate a null cell.
        if (!cells.Any(c => c == presenter.ActiveCell)) //the active cell will not always create an entry in the selected cells.
        {
            cells.Add(presenter.ActiveCell);
        }
        return cells;
    }
    
    /// <summary>
    /// Gets the rows from the DataGrid that are selected; basically, if they are somehow selected.
    /// </summary>
    /// <param name="presenter">The presenter to act on, usually the XamDataGrid.</param>
    /// <returns>List of selected rows. </returns>
    public static List<DataRow> GetSelectedRows(DataPresenterBase presenter) {
        // Records are gathered from selected records, selected cells, the active record and the
        // active cell. Contains checks prevent the same row from being added twice.
        List<DataRecord> foundRecords = new List<DataRecord>();
        foreach (Record record in presenter.SelectedItems.Records) {
            if (record is DataRecord dataRecord && dataRecord.DataItem is DataRowView) {
                foundRecords.Add(dataRecord);
            }
        }

        foreach (Cell cell in presenter.SelectedItems.Cells) {
            if (cell.Record is {DataItem: DataRowView} && !foundRecords.Contains(cell.Record)) {
                foundRecords.Add(cell.Record);
            }
        }

        if (presenter.ActiveRecord != null) {
            if (presenter.ActiveRecord is DataRecord dataRecord && dataRecord.DataItem is DataRowView && !foundRecords.Contains(dataRecord)) {
                foundRecords.Add(dataRecord);
            }
            
        }

        if (presenter.ActiveCell != null && presenter.ActiveCell.Record != null && presenter.ActiveCell.Record.DataItem is DataRowView && !foundRecords.Contains(presenter.ActiveCell.Record)) {
            foundRecords.Add(presenter.ActiveCell.Record);
        }
        
        // Rows come back in descending grid index, so deleting them in list order does not shift
        // the positions of rows not yet deleted. The result is null, not an empty list, when
        // nothing qualifies.
        return foundRecords.Any() ? foundRecords.OrderByDescending(d=>d.Index).Select(d => (d.DataItem as DataRowView).Row).ToList() : null;
    }

    /// <summary>
    /// Gets the associated Case Row index of the passed in Infragistics DataRecord.
    /// </summary>
    /// <param name="record">The DataRecord in the datagrid row</param>
    /// <returns>Returns the row index or -1 if not found.</returns>
    public static int GetDataIndex(DataRecord record) {
        if (record == null) {
            return -1;
        }
        DataRowView view = record.DataItem as DataRowView;
        if (view == null) {
            return -1;
        }
        // This is the position in the underlying DataTable, not in the grid. It differs from the
        // record index when the view is sorted or filtered, and it is -1 for a detached row.
        return view.Row.Table.Rows.IndexOf(view.Row);
    }

    /// <summary>
    /// Gets the number of visible columns based on the column and field layouts for the specified data grid.
    /// </summary>
    /// <param name="dataGrid">The data grid.</param>
    /// <returns>The number of visible columns</returns>
    public static int GetVisibleColumnCount(DataPresenterBase dataGrid) {
        int maxCount = 0;
        foreach (FieldLayout fieldLayout in dataGrid.FieldLayouts) {
            // Only columns that are both visible and editable are counted. The largest count
            // across all field layouts is returned.
            int count = fieldLayout.Fields.Count(f => f.VisibilityResolved == Visibility.Visible && f.AllowEditResolved);
            if (count > maxCount) {
                maxCount = count;
            }
        }
        return maxCount;
    }

    /// <summary>
    /// Selects the cells in the specified rows and columns.
    /// </summary>
    /// <param name="dataGrid">The data grid.</param>
    /// <param name="rows">The rows.</param>
    /// <param name="columns">The columns.</param>
    public static void SelectCells(DataPresenterBase dataGrid, SortedSet<int> rows, SortedSet<int> columns) {
        // This forms every row and column pair and drops pairs with no cell or a hidden field. For
        // example, 2 rows by 3 columns gives up to 6 cells.
        SelectCells(dataGrid, rows.SelectMany(row => columns, (row, column) => GetCell(dataGrid, row, column)).Where(cell => cell is {Field: {VisibilityResolved: Visibility.Visible}}).ToArray());
    }

    /// <summary>
    /// Selects the specified data grid cell in the Data Presenter.
    /// </summary>
    /// <param name="dataGrid">The data grid.</param>
    /// <param name="cell">The cell.</param>
    public static void SelectCell(DataPresenterBase dataGrid, Cell cell) {
        if (cell == null) {
            return;
        }
        dataGrid.SelectedItems.Cells.Clear();
        dataGrid.SelectedItems.Records.Clear();
        dataGrid.SelectedItems.Cells.Add(cell);
        SetActiveCell(dataGrid);
        dataGrid.BringCellIntoView(cell);
    }
    
    /// <summary>
    /// Selects the specified data grid cell in the Data Presenter.
    /// </summary>
    public static void SelectCells(DataPresenterBase dataGrid, Cell[] cells) {
        // Returning early keeps an empty request from clearing the existing selection.
        if (!cells.Any()) {
            return;
        }

        dataGrid.SelectedItems.Cells.Clear();
        dataGrid.SelectedItems.Records.Clear();
        dataGrid.SelectedItems.Cells.AddRange(cells);
        SetActiveCell(dataGrid);
    }
    
    /// <summary>
    /// Selects a single row in the data grid based on the data source row.
    /// </summary>
    /// <param name="dataGrid">The data grid.</param>
    /// <param name="row">The rows.</param>
    public static void SelectRow(DataPresenterBase dataGrid, DataRow row) {
        int index = DataGridHelper.GetRowIndex(row);
        if (index < 0) {
            return;
        }
        SelectRecords(dataGrid, new SortedSet<int>() {index},true);
    } 

    /// <summary>
    /// Selects the records in the rows specified.
    /// </summary>
    /// <param name="dataGrid">The data grid.</param>
    /// <param name="rows">The rows.</param>
    /// <param name="scrollToNewSelection">if set to <c>true</c> scroll that record into view; to timing may be off trying to scroll back in time.</param>
    /// <returns>List of selected rows. </returns>
    public static void SelectRecords(DataPresenterBase dataGrid, SortedSet<int> rows, bool scrollToNewSelection = false) {
        SelectRecords(dataGrid, dataGrid.Records.Where(r => r is DataRecord && rows.Contains(r.Index)).ToArray(),scrollToNewSelection);
    }
    
    /// <summary>
    /// Selects the records in the rows specified.
    /// </summary>
    public static void SelectRecords(DataPresenterBase dataGrid, Record[] records, bool scrollToNewSelection) {
        if(!records.Any()) {
            return;
        }

        try {
            // The vertical offset is compared against record indices below. This treats the offset
            // as a row position rather than as pixels.
            double currentOffset = (scrollToNewSelection && dataGrid.ScrollInfo != null) ? dataGrid.ScrollInfo.VerticalOffset : 0;
            dataGrid.SelectedItems.Cells.Clear();
            dataGrid.SelectedItems.Records.Clear();
            dataGrid.SelectedItems.Records.AddRange(records);
            if (scrollToNewSelection) {
                Record firstRecord;
                // When the selection starts above the current scroll position, the first record is
                // scrolled into view. Otherwise the view moves to the row after the last selected
                // record so that record ends up fully visible. At the end of the grid, the last
                // record itself is used.
                if (currentOffset > records.First().Index) {
                    firstRecord = records.First();
                }
                else {
                    firstRecord = records.Last();
                    if (firstRecord.Index + 1 < dataGrid.Records.Count) {
                        firstRecord = dataGrid.Records[firstRecord.Index + 1]; //so that the row before this one is visible after it is brought into view. 
                    }
                }
                
                dataGrid.BringRecordIntoView(firstRecord);
            }
        }
        catch {
            //don't care, just a selection
        }
    }

    /// <summary>
    /// Sets the active cell if it isn't already set or if it is no longer within the selected cells.
    /// </summary>
    /// <param name="dataGrid">The data grid that has selection and active cell properties.</param>
    public static void SetActiveCell(DataPresenterBase dataGrid) {
        // The first selected cell becomes active only when no cell is active or the active cell
        // has fallen out of the selection. An active cell that is already inside the selection is
        // left alone.
        if(dataGrid.ActiveCell == null || (dataGrid.ActiveCell != null && !dataGrid.ActiveCell.IsSelected)) {
            if (dataGrid.SelectedItems.Cells.Count > 0) {
                dataGrid.ActiveCell = dataGrid.SelectedItems.Cells[0];
            }
        }
    } 

    /// <summary>
    /// Gets the data grid cell for the index, within the DataPresenter.
    /// </summary>
    /// <param name="dataGrid">The data grid.</param>
    /// <param name="rowIndex">Index of the DataGrid row.</param>
    /// <param name="columnIndex">Index of the column.</param>
    /// <returns>The cell or null if not found</returns>
    public static Cell GetCell(DataPresenterBase dataGrid, int rowIndex, int columnIndex) {
        DataRecord dataRecord = (dataGrid.Records.FirstOrDefault(r => r.Index == rowIndex)) as DataRecord;
        if (dataRecord == null) {
            return null;
        }
        // This matches on Field.Index, the layout position, rather than the cell's position in the
        // collection.
        return dataRecord.Cells.FirstOrDefault(c => c.Field.Index == columnIndex);
    }

    /// <summary>Gets the next vertical cell from a pivot cell </summary>
    /// <param name="pivotCell">The starting data cell</param>
    /// <param name="down">when true, moves down; otherwise, moves up</param>
    /// <returns>The next data cell or null if no sibling rows or column index not valid.</returns>
    public static Cell GetNextVerticalCell(Cell pivotCell, bool down) {
        if (pivotCell == null) {
            return null;
        }

        // The second argument is inverted: moving down asks for the sibling in the non-previous
        // direction.
        DataRecord sibling = DataGridHelper.GetSiblingRecord(pivotCell.Record, !down) as DataRecord;
        if (sibling == null) {
            return null;
        }
        
        //Figure out which cell has the right column index
        int columnIndex = pivotCell.Field.Index;
        // The field index is used as a position in the sibling's cell collection. That assumes
        // both records share the same field layout.
        if (columnIndex >= 0 && columnIndex < sibling.Cells.Count) {
            return sibling.Cells[columnIndex];
        }
        
        return null;
    }
    
    public static void ShowCell(DataPresenterBase dataGrid, int rowIndex, int columnIndex) {
        Cell cell = GetCell(dataGrid, rowIndex, columnIndex);
        if (cell != null) {
            dataGrid.BringCellIntoView(cell);
        }  
    }

    /// <summary>Enters cell edit mode, and selects the row later.</summary>
    /// <param name="dataGrid">The data grid.</param>
    /// <param name="rowindex">The rowindex.</param>
    /// <param name="defaultCellName">Default name of the cell.</param>
    public static void DeferredEnterCellEditMode(XamDataGrid dataGrid, int rowindex, string defaultCellName) {
        // The column is taken now, before dispatching, so the active cell's column wins over the
        // default. The row index is only checked later, when the dispatched action runs.
        string cellName = defaultCellName;
        Cell currentCell = dataGrid.ActiveCell;
        if (currentCell != null) {
            cellName = currentCell.Field.Name;
        }

        try {
            // This runs at Background priority so the grid can first create records and cell
            // presenters for rows that were just inserted. Each step quits silently if that has
            // not happened yet.
            dataGrid.Dispatcher.BeginInvoke(new Action(() => {
                if (rowindex >= dataGrid.Records.Count) {
                    return;
                }
                DataRecord record = dataGrid.Records[rowindex] as DataRecord;
                if (record == null) {
                    return;
                }
                Cell cell = record.Cells[cellName];
                if (cell == null) {
                    return;
                }
                dataGrid.ActiveCell = cell;
                var cvp = CellValuePresenter.FromCell(cell);
                if (cvp == null || cvp.Editor == null) {
                    return;
                }
                cvp.Editor.StartEditMode();
            }), DispatcherPriority.Background, null);

        }
        catch (Exception e) {
            LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "GridEditorDataHelper.DeferredEnterCellEditMode", new StackFrame(0,true).GetFileLineNumber(),
                e.ExceptionInfo());
            //may throw a "The asynchronous operation has been aborted" if we are exiting the control or there is a field which cannot be found.
        }
    }
    
    /// <summary>Enters cell edit mode, and selects the row later.</summary>
    /// <param name="dataGrid">The data grid.</param>
    /// <param name="rowIndex">The rowindex.</param>
    public static void DeferredSelectRow(XamDataGrid dataGrid, int rowIndex) {
        try {
            dataGrid.Dispatcher.BeginInvoke(new Action(() => {
                if (dataGrid.Records.Count == 0) {
                    return;
                }
                
                // The index is clamped into 0..Count-1. For example, 12 with 10 records selects
                // record 9.
                if (rowIndex < 0) {
                    rowIndex = 0;
                }
                
                //correct for last row being removed during insert rows from blind
                if (rowIndex >= dataGrid.Records.Count) {
                    rowIndex = dataGrid.Records.Count - 1;
                }
                
                DataRecord record = dataGrid.Records[rowIndex] as DataRecord;
                if (record == null) {
                    return;
                }

                record.IsActive = true;
                record.IsSelected = true;
            }), DispatcherPriority.Background, null);

        }
        catch (Exception e) {
            LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "GridEditorDataHelper.DeferredSelectRow", new StackFrame(0,true).GetFileLineNumber(),
                e.ExceptionInfo());
            //may throw a "The asynchronous operation has been aborted" if we are exiting the control or there is a field which cannot be found.
        }
    }

    /// <summary>
    /// Copies the cell data for the clipboard.
    /// </summary>
    /// <param name="cell">The cell to copy data from.</param>
    /// <returns></returns>
    public static object CopyCellDataForClipboard(Cell cell) {
        if (cell == null) {
            return null;
        }
        
        //We don't need any more special logic; we can just return the cell.value right now; the XamDataPresenter will figure out how to get the clipboard from there.
        return cell.Value;
    }
    
    /// <summary>
    /// Does extra logic for pasting data into the "Deys On" column; we don't want it to get bigger than the "Date" column value's month days.
    /// </summary>
    /// <param name="cell">The specific cell to possibly paste data into.</param>
    /// <param name="newValue">The new value to use, but not get beyond the bounds of the 'Date' cell.</param>
    /// <returns></returns>
    public static object ValidateDaysOnColumnPaste(Cell cell, object newValue) {
        if (cell == null || cell.Record == null) {
            return null;
        }
        // A value that does not parse as a number keeps the cell's current value instead of
        // pasting.
        if (newValue == null || !double.TryParse(newValue.ToString(), out double newValueAsDouble)) {
            return cell.Value;
        }
        double? maxDaysInMonth = GetMaxDaysOnValue(cell.Record);
        if (!maxDaysInMonth.HasValue) {
            return cell.Value;
        }
        // Values above the number of days in the row's Date month are capped. For example, pasting
        // 31 on a February 2023 row gives 28. A row without a DateTime Date accepts any number.
        if (newValueAsDouble > maxDaysInMonth.Value) {
            return maxDaysInMonth.Value; //Moving the 'Days On' past the date's month days gets trouble so making sure this doesn't happen
        }
        return newValue;
    }

    /// <summary>
    /// Determines whether the specified value change can be change the value.
    /// </summary>
    /// <param name="sender">The numeric editor.</param>
    /// <param name="e">The validation event args.</param>
    public static void OnDaysOnValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
        // Only double values are handled. The != comparison on boxed objects is a reference test,
        // so it does not filter out equal values.
        if (!(sender is XamNumericEditor editor) || !(e.NewValue is double) || e.NewValue == e.OldValue) {
            return;
        }
        if (!(editor.Host is CellValuePresenter cellValuePresenter)) {
            return;
        }
        double? maxDaysInMonth = GetMaxDaysOnValue(cellValuePresenter.Record);
        if (!maxDaysInMonth.HasValue) {
            return;
        }
        double newValue = (double) e.NewValue;
        // The editor value is overwritten with the cap. For example, 31 in an April row becomes
        // 30.
        if (newValue > maxDaysInMonth.Value) {
            newValue = maxDaysInMonth.Value;
            editor.Value = newValue;
            e.Handled = true;
        }
    }
    
    /// <summary>
    /// Gets the maximum days on day from the specified date cell value for the month of the 
    /// passed in data record.
    /// </summary>
    /// <param name="record">The cell that contains the date </param>
    /// <returns>The maximum days or null</returns>
    private static double? GetMaxDaysOnValue(DataRecord record) {
        try {
            if (record == null) {
                return null;
            }
            DataRowView view = record.DataItem as DataRowView;
            if (view == null) {
                return null;
            }
            // This goes through the singleton, which constructs the helper if none exists. Any
            // failure is swallowed and yields null, meaning no limit.
            object value = Instance.GetCellData(view, DateName);
            if (value is DateTime) {
                DateTime date = (DateTime) value;
                return DateTime.DaysInMonth(date.Year, date.Month);
            }
        }
        catch { }
        return null;
    }

    #endregion Methods

    #region CachedColumns

    // Key is the XamGrid and the Value is a list of columns that had their visibility set
    private static readonly Dictionary<GridOptions, List<(string columnName, bool isVisible)>> _cachedColumnsVisibility = new();
    
    /// <summary>
    /// Checks to see if there is a cached setting to override the column visibility.
    /// </summary>
    /// <param name="fieldName">The name of the column whose visibility should be evaluated.</param>
    /// <returns>Null if no columns should not have their visibility overridden, otherwise a bool to override the visibility setting.</returns>
    public static bool? CachedFieldVisibility(string fieldName) {
        // Overrides are keyed by the current editor type, so each table option keeps its own
        // column visibility list. This reads Instance.EditorType, which dereferences the grid
        // editor's current option.
        if (_cachedColumnsVisibility.ContainsKey(Instance.EditorType)) {
            foreach ((string columnName, bool isVisible) in _cachedColumnsVisibility[Instance.EditorType]) {
                if (columnName == fieldName) {
                    return isVisible;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Caches a column's visibility must be restored.
    /// </summary>
    /// <param name="fieldName">The column name</param>
    /// <param name="isVisible">If it was visible</param>
    public static void CacheFieldVisibility(string fieldName, bool isVisible) {
        if (!_cachedColumnsVisibility.ContainsKey(Instance.EditorType)) {
            _cachedColumnsVisibility.Add(Instance.EditorType, new List<(string columnName, bool isVisible)>(){(fieldName, isVisible)});
            return;
        }

        List<(string columnName, bool isVisible)> columnList = _cachedColumnsVisibility[Instance.EditorType];

        // An existing entry with the same value is kept as is, but one with the opposite value is
        // removed rather than flipped. A second toggle therefore clears the override, so
        // CachedFieldVisibility returns null again and the grid falls back to its default
        // visibility.
        for (int i = 0; i < columnList.Count; i++) {
            if (columnList[i].columnName == fieldName) {
                if (columnList[i].isVisible != isVisible) {
                    columnList.RemoveAt(i);
                }
                return;
            }
        }
        columnList.Add((fieldName, isVisible));
    }

    #endregion Cached Columns
}
