/*
 * Backs a dialog that edits one table of case data in a grid. The table is loaded from and saved
 * through the shared GridEditorDataHelper instance. The constructor loads the table, sizes the
 * dialog and picks a date mask from the editor type; flags derived from that type then steer row
 * insertion, pasting, deletion and the command can-execute checks. Paste requests enter through
 * FilterPasteData, which builds FilteredPasteData items and binds each one to an existing row, a
 * newly inserted row or a row found by production date. Deck-segment and static-variable grids
 * also get sequence and date propagation after inserts and edits. Applying runs the save on a
 * BackgroundWorker, whose completion handler reloads, reselects or clears the current case by
 * firing events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.GlobalEditor;
using PRIVARA.GridEditor;
using PRIVARA.Resources.Properties;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.ViewModels.GridEditor {
  /// <summary>
  /// Implements both grid-editor interfaces, so the view can drive selection text, sorting,
  /// pasting, row insertion and deletion through this one object; every row operation ends up
  /// acting on the DataTable exposed as ModelDataTable and viewed through TableData.
  /// </summary>
  public class GridEditorDialogViewModel : DialogViewModel, IDataGridEditorViewModel, IBasicDataGridEditorViewModel {
    /// <summary>
    /// Captured once from the singleton; loading, inserting, deleting and saving rows all go
    /// through it, and GridColumnsList and EditorType are read live from it.
    /// </summary>
    private readonly GridEditorDataHelper _dataHelper;
    private DataView _tableDataView;
    /// <summary>
    /// Case ids gathered by DeleteDataRow while editing the general-info grid. After a save they
    /// decide whether the current case was deleted, which case to select next, and they travel in
    /// the delete event. The same id can be added more than once.
    /// </summary>
    private List<int> DeletedGeneralInfoCases { get; } = new List<int>();
    /// <summary>
    /// Pairs a row with a column name; SelectRowOnInsertion sets it on general-info inserts so the
    /// view can open that row's case-name cell.
    /// </summary>
    private KeyValuePair<object, string> _itemToEdit;
    private string _selectionCountString;
    private string _clipboardString;
    private string _deleteCellsString;
    private string _deleteRowsString;
    private string _deleteRowsGestureString;
    private bool _showDeleteEditCell;
    private bool _showDeleteCells;
    private bool _showDeleteRows;
    private bool _editDateMonthsOnly;
    private bool _multiCellEditAction;
    private Dictionary<DataRow, DataRow> _sortRowsMap = new Dictionary<DataRow, DataRow>();
    /// <summary>
    /// Filler rows that have already received paste data; IsFillerRow reports false for them so
    /// later paste items don't land in the same row. Created lazily on the first filled row.
    /// </summary>
    private List<DataRow> _filledFillerRows;

    /// <summary>
    /// Everything below, including the commands, the title and the date mask, is set only when the
    /// helper has a selected table; otherwise the view model stays empty.
    /// </summary>
    public GridEditorDialogViewModel() {
      _dataHelper = GridEditorDataHelper.Instance;
      if (_dataHelper.SelectedTable != null) {
        LoadDataFromGridEditor();

        // Fallback size, kept when there is no main window or reading its bounds throws (the error
        // is logged). Otherwise the dialog is 200 smaller in each direction than the main window's
        // screen bounds, so a 1920 by 1080 window gives 1720 by 880.
        DefaultWidth = 1038;
        DefaultHeight = 600;
        try {
          if (Application.Current.MainWindow != null) {
            var bounds = Application.Current.MainWindow.GetWindowScreenBounds();
            DefaultWidth = bounds.Width - 200;
            DefaultHeight = bounds.Height - 200;
          }
        }
        catch (Exception ex) {
          LogCl.Instance.GuiLogError(ex, true, LogSubsysEnum.GUI, LogLevelEnum.Error);
        }

        MinimumHeight = 240;
        MinimumWidth = 478;
        CanResize = true;

        DialogTitle = UIResources.GridEditorDialogTitle;
        // Right-hand title comes from the first column's group label, trimmed, with one trailing
        // period dropped; a label of "Monthly History. " would show as "Monthly History". With no
        // columns or no label the title is empty.
        DialogRightTitle = GridColumnsList.Any() && !string.IsNullOrEmpty(GridColumnsList[0].GroupLabel) ? GridColumnsList[0].GroupLabel.Trim() : string.Empty;
        if (DialogRightTitle.EndsWith(".")) DialogRightTitle = DialogRightTitle.Remove(DialogRightTitle.Length - 1);

        InitializeCommands();

        GridEditorType = _dataHelper.EditorType;
        // Daily, ownership, investments, test, general-info and wellbore-completion grids edit
        // full dates in the current culture's format; every other editor type uses a month/year
        // mask and sets EditDateMonthsOnly.
        switch (GridEditorType) {
          case GridOptions.DailyData:
          case GridOptions.Ownership:
          case GridOptions.Investments:
          case GridOptions.TestData:
          case GridOptions.GeneralInfo:
          case GridOptions.WellboreCompletions:
            DateMask = DateMask.GetCurrentCultureFormat();
            break;
          default:
            DateMask = "mm/yyyy";
            EditDateMonthsOnly = true;
            break;
        }
      }
    }

    /// <summary>
    /// Drops both table references; only TableData raises a change notification.
    /// </summary>
    public void Clear() {
      TableData = null;
      ModelDataTable = null;
    }

    /// <summary>
    /// TableData is the table's DefaultView, so the sort and row filters set later change what the
    /// grid shows and the order of view enumeration, but not the table's own row order, which the
    /// index-based helpers use. The row-state filter is applied only when the view has rows.
    /// </summary>
    private void LoadDataFromGridEditor() {
      ModelDataTable = _dataHelper.LoadDataToEdit();
      TableData = ModelDataTable.DefaultView;
      if (TableData != null && TableData.Count > 0) {
        TableData.RowStateFilter = DataViewRowState.CurrentRows;
      }
      OnPropertyChanged(nameof(TableData));
    }

    public GridOptions GridEditorType { get; }
    public DataTable ModelDataTable { get; private set; }

    public DataView TableData {
      get => _tableDataView;
      private set {
        _tableDataView = value;
        OnPropertyChanged(nameof(TableData));
      }
    }

    public List<GridUserDisplay> GridColumnsList => _dataHelper.GridColumnsList;

    public KeyValuePair<object, string> ItemToEdit {
      get => _itemToEdit;
      set {
        _itemToEdit = value;
        OnPropertyChanged(nameof(ItemToEdit));
      }
    }

    public string DateMask { get; private set; }

    /// <summary>
    /// Ignores repeated values. Only the change from true to false on a deck grid does work: the
    /// segment resequencing is queued on the dispatcher at Loaded priority, so it runs after the
    /// multi-cell edit has written its values.
    /// </summary>
    public bool MultiCellEditAction {
      get => _multiCellEditAction;
      set {
        if (_multiCellEditAction == value) {
          return;
        }

        _multiCellEditAction = value;
        if (_multiCellEditAction || !CanInsertDeckSegment) {
          return;
        }

        // Update the deck segment sequence for all records that changed.
        // Use BeginInvoke at a low priority to ensure it happens after the process that caused the change.
#pragma warning disable U2U1021 // Anonymous method, rewrite as named method.
        Dispatcher.BeginInvoke(DispatcherPriority.Loaded, () => UpdateDeckSegmentSequencesOnInsert());
#pragma warning restore U2U1021 // Anonymous method, rewrite as named method.
      }
    }

    /// <summary>
    /// Set from the view; UpdateDeckSegmentSequencesOnInsert reads it and does nothing while it is
    /// null.
    /// </summary>
    public SelectedRecordCollection PresenterSelectedRecords { get; set; }

    /// <summary>
    /// Supplied by the view through AssignInsertPasteAction. While it is null both
    /// insert-copied-cells commands stay disabled. ExecutingInsertPasteAction is true only for the
    /// duration of that call and is reset in a finally block even if the action throws.
    /// </summary>
    public Action<GridAddRowPositionEnum?> InsertPasteAction { get; private set; }
    public bool ExecutingInsertPasteAction { get; private set; }

    public ICommand ApplyCommand { get; private set; }
    public ICommand CancelCommand { get; private set; }
    public DelegateCommand<DataPresenterBase> InsertRowAboveCommand { get; private set; }
    public DelegateCommand<DataPresenterBase> InsertRowBelowCommand { get; private set; }
    public DelegateCommand<DataPresenterBase> DeleteRowsCommand { get; private set; }

    public DelegateCommand<DataPresenterBase> DeleteCellsCommand { get; private set; }

    public DelegateCommand<DataPresenterBase> InsertCopiedCellsAboveCommand { get; private set; }
    public DelegateCommand<DataPresenterBase> InsertCopiedCellsBelowCommand { get; private set; }

    /// <summary>
    /// Inserting above is withheld for investments and ownership grids (IsInvestmentsGrid covers
    /// both), static variables and general info.
    /// </summary>
    public bool InsertRowsAbove => !IsInvestmentsGrid && !IsStaticVariablesGrid && !IsGeneralInfoGrid && SupportsAddingDeletingRows;

    public bool InsertRowsBelow => SupportsAddingDeletingRows;

    public bool InsertRowsSeparatorIsVisible => InsertRowsBelow && InsertRowsAbove;

    /// <summary>
    /// Monthly history labels say beginning or end of case because insertion there targets the
    /// case's first or last row, not the selected row (see GetSelectedInsertionRow and
    /// GetInsertionRows).
    /// </summary>
    public string CopyAboveString =>
      $"{UIResources.GridEditorInsertCopiedRows} {(_dataHelper.EditorType == GridOptions.MonthlyHist ? UIResources.GridEditorBeginOfCase : UIResources.GridEditorAbove)}";

    public string CopyBelowString =>
      IsGeneralInfoGrid ? "Paste New Case" : $"{UIResources.GridEditorInsertCopiedRows} {(_dataHelper.EditorType == GridOptions.MonthlyHist ? UIResources.GridEditorEndOfCase : UIResources.GridEditorBelow)}";

    public string AddAboveString => $"{UIResources.GridEditorInsertRow} {(_dataHelper.EditorType == GridOptions.MonthlyHist ? UIResources.GridEditorBeginOfCase : UIResources.GridEditorAbove)}";

    public string AddBelowString => IsGeneralInfoGrid ? "Insert New Case" : $"{UIResources.GridEditorInsertRow} {(_dataHelper.EditorType == GridOptions.MonthlyHist ? UIResources.GridEditorEndOfCase : UIResources.GridEditorBelow)}";

    /// <summary>
    /// Both this setter and ClipboardString's notify ShowCountSeparator, since the separator
    /// appears only when both strings are non-empty.
    /// </summary>
    public string SelectionCountString {
      get => _selectionCountString;
      set {
        _selectionCountString = value;
        OnPropertyChanged(nameof(SelectionCountString));
        OnPropertyChanged(nameof(ShowCountSeparator));
      }
    }

    public string ClipboardString {
      get => _clipboardString;
      set {
        _clipboardString = value;
        OnPropertyChanged(nameof(ClipboardString));
        OnPropertyChanged(nameof(ShowCountSeparator));
      }
    }

    public bool ShowCountSeparator => !string.IsNullOrEmpty(SelectionCountString) && !string.IsNullOrEmpty(ClipboardString);

    public string DeleteCellsString {
      get => _deleteCellsString;
      set {
        _deleteCellsString = value;
        OnPropertyChanged(nameof(DeleteCellsString));
      }
    }

    public string DeleteRowsString {
      get => _deleteRowsString;
      set {
        _deleteRowsString = value;
        OnPropertyChanged(nameof(DeleteRowsString));
      }
    }

    public string DeleteRowsGestureString {
      get => _deleteRowsGestureString;
      set {
        _deleteRowsGestureString = value;
        OnPropertyChanged(nameof(DeleteRowsGestureString));
      }
    }

    public bool ShowDeleteEditCell {
      get => _showDeleteEditCell;
      set {
        _showDeleteEditCell = value;
        OnPropertyChanged(nameof(ShowDeleteEditCell));
      }
    }

    public bool ShowDeleteCells {
      get => _showDeleteCells;
      set {
        _showDeleteCells = value;
        OnPropertyChanged(nameof(ShowDeleteCells));
      }
    }

    public bool ShowDeleteRows {
      get => _showDeleteRows;
      set {
        _showDeleteRows = value;
        OnPropertyChanged(nameof(ShowDeleteRows));
      }
    }

    public bool EditDateMonthsOnly {
      get => _editDateMonthsOnly;
      set {
        _editDateMonthsOnly = value;
        OnPropertyChanged(nameof(EditDateMonthsOnly));
      }
    }

    public string CurrentSort { get; private set; }

    /// <summary>
    /// True only for the revenue, shrinkage and expenses grids, the three IsDeckEditorGrid accepts.
    /// </summary>
    public bool CanInsertDeckSegment => IsDeckEditorGrid;

    /// <summary>
    /// Daily, monthly-history and test grids: their paste items carry a date, dates are stripped or
    /// defaulted on inserted rows, and FilterPasteData may place pasted rows by production date.
    /// </summary>
    private bool IsProductionEditorPaste {
      get {
        switch (GridEditorType) {
          case GridOptions.DailyData:
          case GridOptions.MonthlyHist:
          case GridOptions.TestData:
            return true;
        }

        return false;
      }
    }

    private bool IsDeckEditorGrid {
      get {
        switch (GridEditorType) {
          case GridOptions.Revenue:
          case GridOptions.Shrinkage:
          case GridOptions.Expenses:
            return true;
        }

        return false;
      }
    }

    private bool IsStaticVariablesGrid => GridEditorType == GridOptions.StaticVariables;

    private bool IsOwnershipGrid => GridEditorType == GridOptions.Ownership;

    /// <summary>
    /// Also true for ownership grids; code that must act on investments alone compares
    /// GridEditorType with Investments directly.
    /// </summary>
    private bool IsInvestmentsGrid {
      get {
        switch (GridEditorType) {
          case GridOptions.Ownership:
          case GridOptions.Investments:
            return true;
        }

        return false;
      }
    }

    private bool IsGeneralInfoGrid => GridEditorType == GridOptions.GeneralInfo;

    /// <summary>
    /// Only general info forbids inserting and deleting rows through the row commands.
    /// </summary>
    private bool SupportsAddingDeletingRows => GridEditorType != GridOptions.GeneralInfo;

    /// <summary>
    /// Written on the save worker by CheckIfCurrentCaseIsModified before Save runs, and read by
    /// OnTaskDoWorkCompleted to pick between unloading, reloading or doing nothing.
    /// </summary>
    private RecordStatus CurrentCaseIsModified { get; set; }

    /// <summary>
    /// Builds a DataView sort expression from the requested columns in order, skipping names the
    /// table lacks; [("Date", Descending), ("Oil", Ascending)] gives "Date DESC, Oil". The early
    /// return avoids rewriting the sort when nothing was sorted and nothing is requested. A null
    /// table clears CurrentSort but leaves the view untouched.
    /// </summary>
    public void Sort( List<Tuple<string, ListSortDirection>> sortColumns ) {
      if (string.IsNullOrEmpty(CurrentSort) && !sortColumns.Any()) {
        return;
      }

      CurrentSort = string.Empty;
      if (ModelDataTable == null) {
        return;
      }

      for (var x = 0; x < sortColumns.Count; x++) {
        var columnName = sortColumns[x].Item1;
        if (!ModelDataTable.Columns.Contains(columnName)) {
          continue;
        }

        if (CurrentSort.Length > 0) CurrentSort += ", ";
        CurrentSort += columnName;
        if (sortColumns[x].Item2 == ListSortDirection.Descending)
          CurrentSort += " DESC";
      }

      TableData.Sort = CurrentSort;
    }

    /// <summary>
    /// Linear scan for the first table row whose values equal the given row's values element by
    /// element (object.Equals per cell); identical rows resolve to the first one, and no match
    /// gives null.
    /// </summary>
    private DataRow GetOriginalRowFromClone( DataRow row ) {
      var cloneItemArray = row.ItemArray;

      foreach (var originalRow in ModelDataTable.Rows) {
        if (((DataRow)originalRow).ItemArray.SequenceEqual(cloneItemArray))
          return (DataRow)originalRow;
      }

      return null;
    }

    /// <summary>
    /// Only clipboard data copied from the same editor type is counted; anything else, or a zero
    /// count, clears the text. Cell counts are used when only cells were copied, row counts
    /// otherwise, with singular or plural resource text, so three rows read as the clipboard label,
    /// 3 and the plural row word.
    /// </summary>
    public void DataCopiedToClipboard( DataGridClipboardData clipboardData, DataPresenterBase dataPresenter ) {
      string str = null;
      if (clipboardData != null && clipboardData.EditorType == GridEditorDataHelper.Instance.EditorType) {
        if (clipboardData.OnlyCellsCopied) {
          var count = clipboardData.CellCount;
          if (count > 0)
            str = $"{UIResources.GridEditorClipboard}: {count} {(count == 1 ? UIResources.GridEditorCell : UIResources.GridEditorCells)}";
        }
        else {
          var count = clipboardData.RowCount;
          if (count > 0)
            str = $"{UIResources.GridEditorClipboard}: {count} {(count == 1 ? UIResources.GridEditorRow : UIResources.GridEditorRows)}";
        }
      }
      ClipboardString = string.IsNullOrEmpty(str) ? string.Empty : str;
    }

    public void FilterCopiedData( DataGridClipboardData clipboardData, bool includeHeaders ) {
    }

    /// <summary>
    /// Turns raw clipboard rows into paste items bound to target rows, or returns null to refuse
    /// the paste. Order matters: explicit above/below insertion first, then placement by production
    /// date for production grids whose data has both case ids and dates, and only then overlaying
    /// onto the selected rows.
    /// </summary>
    public FilteredPasteData FilterPasteData( DataGridClipboardData clipboardData, SortedRowData selectedRows, GridAddRowPositionEnum? addRowPosition ) {
      if (clipboardData == null || selectedRows == null) {
        return null;
      }

      var filteredData = CreateFilteredPasteData(clipboardData, !selectedRows.HasCellData, out var containsCaseIds, out var containsDates);
      if (filteredData == null) {
        return null;
      }

      // Data carrying both case ids and dates is treated as whole rows, so a cell selection is
      // dropped and the paste acts on rows.
      if (containsCaseIds && containsDates && selectedRows.HasCellData) {
        selectedRows.ClearAllCells();
      }

      if (addRowPosition.HasValue) {
        return AddRowsAboveBelow(filteredData, selectedRows, addRowPosition.Value, IsProductionEditorPaste);
      }

      // Placement by date is tried first; if it places nothing, the paste falls back to overlaying
      // the selection.
      if (IsProductionEditorPaste && containsCaseIds && containsDates) {
        FilteredPasteData byDateFilteredData = InsertRowsByProductionDate(filteredData);
        if (byDateFilteredData != null && byDateFilteredData.HasData) {
          return byDateFilteredData;
        }
      }

      filteredData = InsertRowsIntoSelectedRows(filteredData, selectedRows);

      // can't paste partial row values to complete rows, so return null
      return selectedRows.HasCellData && !containsCaseIds ? null : filteredData;
    }

    /// <summary>
    /// Builds one item per non-empty clipboard row and reports through the out flags whether any
    /// item has a positive case id or, on production grids, a date. GetDataRowIndex is handed to
    /// each item so it can look up an existing row for its case and date. Returns null when no row
    /// yields an item.
    /// </summary>
    private FilteredPasteData CreateFilteredPasteData( DataGridClipboardData clipboardData, bool selectionHasFullRows, out bool dataContainsCaseIds, out bool dataContainsDates ) {
      dataContainsCaseIds = false;
      dataContainsDates = false;
      var filteredData = new FilteredPasteData();
      foreach (var rowData in clipboardData.RowData) {
        if (!rowData.CellData.Any()) {
          continue;
        }

        var item = new FilteredPasteDataItem(GridEditorType, rowData, GetDataRowIndex) { DateValidator = { AlsoIncrementDecrementTime = false } };
        item.SetPasteCellId(GridStaticText.COLUMN_CASEID, GridStaticText.COLUMN_CASEIDALT, selectionHasFullRows);
        if (item.CaseId > 0) {
          dataContainsCaseIds = true;
        }

        if (IsProductionEditorPaste) {
          item.SetPasteDate(GridStaticText.COLUMN_DATE, GridEditorType == GridOptions.TestData, GridStaticText.COLUMN_TIME);
          if (item.Date.HasValue) {
            dataContainsDates = true;
          }
        }

        filteredData.Add(item);
      }

      return filteredData.HasData ? filteredData : null;
    }

    /// <summary>
    /// Makes fresh items per insertion target so each target gets its own case id, date and target
    /// row. For Above each later item goes to the front, so A, B, C becomes C, B, A: C is inserted
    /// next to the anchor with the nearest date, B above C, A above B, and the clipboard order
    /// survives in the grid.
    /// </summary>
    private List<FilteredPasteDataItem> ReplicatePasteData( FilteredPasteData pasteData, GridAddRowPositionEnum addRowPosition ) {
      List<FilteredPasteDataItem> newList = new List<FilteredPasteDataItem>();
      for (var x = 0; x < pasteData.DataItems.Count; x++) {
        var newItem = new FilteredPasteDataItem(GridEditorType, pasteData.DataItems[x].ColumnData, GetDataRowIndex) { DateValidator = { AlsoIncrementDecrementTime = false }, CaseId = pasteData.DataItems[x].CaseId };
        if (addRowPosition == GridAddRowPositionEnum.Below || !newList.Any()) {
          newList.Add(newItem);
        }
        else {
          newList.Insert(0, newItem);
        }
      }

      return newList;
    }

    /// <summary>
    /// For every insertion target, replicates the paste items, forces the target's case id onto
    /// them, steps their dates from the target's date, then fills a filler row, reuses an ownership
    /// row or inserts a new row. Key columns are stripped so pasting does not overwrite them.
    /// Returns null when no target row can be found.
    /// </summary>
    private FilteredPasteData AddRowsAboveBelow( FilteredPasteData pasteData, SortedRowData selectedRows, GridAddRowPositionEnum addRowPosition, bool includeDate ) {
      var insertionRows = GetInsertionRows(selectedRows, addRowPosition, includeDate);
      if (insertionRows == null || !insertionRows.Any()) {
        return null;
      }

      var userPasteData = pasteData;
      pasteData = new FilteredPasteData();
      var newRows = new List<DataRow>();
      foreach (var info in insertionRows) {
        var rowIndex = info.RowIndex;
        if (rowIndex < 0) {
          continue;
        }

        var addPosition = addRowPosition;
        var first = true;
        DataRow firstRow = null;
        var replicatedData = ReplicatePasteData(userPasteData, addPosition);
        foreach (var newItem in replicatedData) {
          // Deck grids: an item whose stream, deck type and product already exist for the case is
          // skipped, unless it matches the target's own case-specific segment and no new segment
          // has been handled yet for this target. A new segment moves the anchor to the last row
          // of the target's segment chain so inserts land after it.
          if (IsDeckEditorGrid) {
            if (newItem.CaseId != info.CaseId) {
              newItem.CaseId = info.CaseId;
            }

            if (PasteItemIsDuplicateDeckEditorRow(info.CaseId, newItem)) {
              if (!IsMatchingCaseSpecificDeckSegmentRow(info.Row, newItem) || !first) {
                continue;
              }
            }
            else {
              first = false;
              var altRow = GetFirstOrLastDeckSegmentRow(info.Row, false);
              if (altRow != null && altRow != info.Row) {
                info.Row = altRow;
                rowIndex = info.RowIndex;
              }
            }
          }
          else if (IsOwnershipGrid) {
            firstRow = PasteItemIsDuplicateInitialOwnershipRow(info.CaseId, newItem);
            if (firstRow != null && newItem.CaseId == info.CaseId) {
              continue;
            }
          }

          if (newItem.CaseId != info.CaseId) {
            newItem.CaseId = info.CaseId;
          }

          // Each item's date is stepped from the previous one with DecrementDate or IncrementDate,
          // and info.Date keeps the result, so successive items move one step further from the
          // anchor row's date.
          if (info.Date.HasValue) {
            newItem.Date = info.Date;
            switch (addRowPosition) {
              case GridAddRowPositionEnum.Above:
              newItem.DateValidator.DecrementDate();
              break;
              case GridAddRowPositionEnum.Below:
              newItem.DateValidator.IncrementDate();
              break;
            }
            info.Date = newItem.Date;
          }

          DataRow newRow;
          // A filler row is filled in place and recorded, so it isn't offered again; it keeps its
          // own case id and name.
          if (IsFillerRow(info.Row)) {
            newRow = info.Row;
            FillerRowIsFilled(newRow);
          }
          else {
            if (IsOwnershipGrid && firstRow != null) {
              newRow = firstRow;
            }
            else {
              // New rows go beside rowIndex, which is then moved to the new row, so the next item
              // is inserted next to the one just added rather than next to the original anchor.
              newRow = AddNewRow(rowIndex, addRowPosition);
            }
            if (newRow == null) {
              continue;
            }

            CopyPasteInvestmentsName(newRow, newItem);
            rowIndex = DataGridHelper.GetRowIndex(newRow);
            // General-info rows are keyed by case name, so the target's name is made unique
            // against the original case-name column; other grids take the target's case id and
            // name.
            if (IsGeneralInfoGrid) {
              if (!string.IsNullOrEmpty(info.CaseName)) {
                string caseName = info.CaseName;
                caseName = DataGridHelper.GetUniqueName(newRow, GridStaticText.COLUMN_ORIGCASENAME, caseName, caseName);
                DataGridHelper.SetCaseName(newRow, caseName);
              }
            }
            else {
              DataGridHelper.SetCaseId(newRow, info.CaseId);
              if (!string.IsNullOrEmpty(info.CaseName)) {
                DataGridHelper.SetCaseName(newRow, info.CaseName);
              }
            }
          }

          // Rows get the stepped target date; without one, production grids default to today (and
          // a zero time on test data), so no inserted production row is left without a date.
          if (info.Date.HasValue) {
            DataGridHelper.SetDate(newRow, info.Date.Value, GridStaticText.COLUMN_DATE);
          }
          else if (IsProductionEditorPaste) {
            DataGridHelper.SetDate(newRow, DateTime.Today, GridStaticText.COLUMN_DATE);
            if (GridEditorType == GridOptions.TestData) {
              DataGridHelper.SetTime(newRow, new TimeSpan(), GridStaticText.COLUMN_TIME);
            }
          }

          // Removes case id and name, and the date on production grids, from the item so the paste
          // does not overwrite the keys just written.
          StripColumns(newItem, includeDate, false, newRow);
          pasteData.Add(newItem);
          newRows.Add(newRow);
        }
      }

      // Items and rows were added to their lists together, so position x pairs each item with the
      // row it fills.
      for (var x = 0; x < newRows.Count && x < pasteData.DataItems.Count; x++) {
        pasteData.DataItems[x].TargetData = newRows[x];
      }

      pasteData.Sort();
      return pasteData;
    }

    /// <summary>
    /// True only for a case-specific row with non-empty stream, deck type and product where every
    /// model, stream, deck-type or product cell in the item holds a string equal to the row's
    /// value. Other columns are ignored, so an item with none of these four columns matches.
    /// </summary>
    private bool IsMatchingCaseSpecificDeckSegmentRow( DataRow row, FilteredPasteDataItem pasteItem ) {
      if (row == null) {
        return false;
      }

      if (!IsDeckEditorGrid) {
        return false;
      }

      var model = DataGridHelper.GetRowData<string>(row, GridStaticText.COLUMN_MODEL);
      if (string.IsNullOrEmpty(model) || model != GridStaticText.MODEL_CASESPECIFIC) {
        return false;
      }

      var stream = DataGridHelper.GetRowData<string>(row, GridStaticText.COLUMN_STREAM);
      if (string.IsNullOrEmpty(stream)) {
        return false;
      }

      var deckType = DataGridHelper.GetRowData<string>(row, GridStaticText.COLUMN_DECKTYPE);
      if (string.IsNullOrEmpty(deckType)) {
        return false;
      }

      var product = DataGridHelper.GetRowData<string>(row, GridStaticText.COLUMN_PRODUCT);
      if (string.IsNullOrEmpty(product)) {
        return false;
      }

      foreach (var cellData in pasteItem.ColumnData.CellData) {
        string matchValue;
        switch (cellData.ColumnName) {
          case GridStaticText.COLUMN_MODEL:
          matchValue = model;
          break;
          case GridStaticText.COLUMN_STREAM:
          matchValue = stream;
          break;
          case GridStaticText.COLUMN_DECKTYPE:
          matchValue = deckType;
          break;
          case GridStaticText.COLUMN_PRODUCT:
          matchValue = product;
          break;
          default:
          continue;
        }

        if (cellData.CellValue is string && (string)cellData.CellValue == matchValue) {
          continue;
        }

        return false;
      }

      return true;
    }

    /// <summary>
    /// A deck item is a duplicate when the case already has a row with the same stream, deck type
    /// and product strings; an item missing any of the three is never a duplicate.
    /// </summary>
    private bool PasteItemIsDuplicateDeckEditorRow( int caseId, FilteredPasteDataItem pasteItem ) {
      if (!IsDeckEditorGrid) {
        return false;
      }

      string[] columnNames = { GridStaticText.COLUMN_STREAM, GridStaticText.COLUMN_DECKTYPE, GridStaticText.COLUMN_PRODUCT };
      return DataRowHasMatchingPasteData(caseId, pasteItem, columnNames) != null;
    }

    /// <summary>
    /// Only items whose "Reversion Type" cell holds the Initial value are checked; the result is
    /// the case's existing row with that same reversion type, or null.
    /// </summary>
    private DataRow PasteItemIsDuplicateInitialOwnershipRow( int caseId, FilteredPasteDataItem pasteItem ) {
      if (!IsOwnershipGrid) {
        return null;
      }

      // Only Initial ownerships are allowed to be changed via a grid editor.
      string[] columnNames = { "Reversion Type" };
      var initialReversion = false;
      foreach (var cellData in pasteItem.ColumnData.CellData) {
        if (cellData.ColumnName != columnNames[0]) {
          continue;
        }

        if (cellData.CellValue is string && (string)cellData.CellValue == GridStaticText.REVERSION_INITIAL) {
          initialReversion = true;
        }

        break;
      }

      if (!initialReversion) {
        return null;
      }

      var matchingDataRow = DataRowHasMatchingPasteData(caseId, pasteItem, columnNames);
      return matchingDataRow?.Row;
    }

    /// <summary>
    /// Collects the item's string value for each named column and gives up if any is missing, not a
    /// string or blank. Column ordinals come from the first case row's table. Case rows are then
    /// tried in row-index order, and the first whose cells equal every value with an exact,
    /// case-sensitive comparison is returned. Non-string cells never match, and any exception
    /// yields null.
    /// </summary>
    private DataRowInfo DataRowHasMatchingPasteData( int caseId, FilteredPasteDataItem pasteItem, string[] columnNames ) {
      if (pasteItem == null || !pasteItem.ColumnData.CellData.Any()) {
        return null;
      }

      if (columnNames == null || !columnNames.Any()) {
        return null;
      }

      try {
        var caseRows = GetRowsWithMatchingCaseId(caseId);
        if (caseRows == null || caseRows.IsEmpty()) {
          return null;
        }

        var matchingValues = new List<string>();
        var ordinals = new List<int>();
        for (var x = 0; x < columnNames.Length; x++) {
          matchingValues.Add(null);
          ordinals.Add(-1);
        }

        for (var x = 0; x < columnNames.Length; x++) {
          foreach (var cellData in pasteItem.ColumnData.CellData) {
            if (cellData.ColumnName != columnNames[x]) {
              continue;
            }

            if (!(cellData.CellValue is string)) {
              break;
            }

            matchingValues[x] = (string)cellData.CellValue;
            break;
          }
        }
        if (matchingValues.Any(m => string.IsNullOrWhiteSpace(m))) {
          return null;
        }

        var first = caseRows.DataRows.First();
        if (first.Value == null || first.Value.Row == null) {
          return null;
        }

        for (var x = 0; x < columnNames.Length; x++) {
          ordinals[x] = DataGridHelper.GetColumnIndex(first.Value.Row.Table, columnNames[x]);
        }
        if (ordinals.Any(c => c < 0)) {
          return null;
        }

        foreach (var item in caseRows.DataRows) {
          if (item.Value == null || item.Value.Row == null) {
            continue;
          }

          var success = true;
          for (var x = 0; x < columnNames.Length; x++) {
            var value = item.Value.Row.ItemArray[ordinals[x]];
            if (value == null || value == DBNull.Value || !(value is string)) {
              success = false;
              break;
            }

            if ((string)value != matchingValues[x]) {
              success = false;
              break;
            }
          }

          if (success) {
            return item.Value;
          }
        }
      }
      catch {
      }

      return null;
    }

    /// <summary>
    /// Places each dated item with a positive case id into the case's rows by date: into the first
    /// filler or undated row, into an exact-date row in place, or into a new row inserted next to
    /// the closest row. Case rows are fetched once per case and cached, and are re-indexed after
    /// each insert so later items see the new row.
    /// </summary>
    private FilteredPasteData InsertRowsByProductionDate( FilteredPasteData pasteData ) {
      var newRows = new List<DataRow>();
      var allCaseRows = new Dictionary<int, SortedDataRows>();
      var loadedCaseIds = _dataHelper == null ? null : _dataHelper.GetLoadedCaseIds();
      var originalPasteData = pasteData;
      pasteData = new FilteredPasteData();
      foreach (var itemcs in originalPasteData.DataItems) {
        var caseId = itemcs.CaseId.GetValueOrDefault();
        if (caseId <= 0)
          continue;

        // Items for cases that aren't loaded are moved to the first loaded case; data copied from
        // case 12 while only case 7 is loaded all goes into case 7. Nothing is remapped when the
        // helper reports no loaded cases.
        if (loadedCaseIds != null && loadedCaseIds.Any() && !loadedCaseIds.Contains(caseId)) {
          caseId = loadedCaseIds.First();
          itemcs.CaseId = caseId;
        }

        if (!itemcs.Date.HasValue)
          continue;

        SortedDataRows rows;
        if (allCaseRows.ContainsKey(caseId)) {
          rows = allCaseRows[caseId];
        }
        else {
          rows = GetRowsWithMatchingCaseId(caseId);
          if (rows == null || rows.IsEmpty())
            continue;
          allCaseRows.Add(caseId, rows);
        }

        // Find the row that matches the date, or the best match.
        var bestRow = (DataRowInfo)null;
        // Rows are visited in row-index order and their stale positions are cleared. A null
        // position from DateMatches means the item's date is this row's, so the row is used in
        // place. Above stops the search at that row. Below keeps scanning, so the last Below row
        // wins, unless an Above row follows it, in which case the Below row is kept.
        foreach (var row in rows.DataRows) {
          row.Value.Position = null;
          // A filler or undated row ends the search at once and is marked filled, even if an
          // earlier row had already been picked as Below.
          if (IsFillerRow(row.Value.Row) || (itemcs.Date.HasValue && !DataGridHelper.GetDate(row.Value.Row, GridStaticText.COLUMN_DATE).HasValue)) {
            bestRow = row.Value;
            FillerRowIsFilled(bestRow.Row);
            break;
          }

          GridAddRowPositionEnum? dateMatch;
          if (!DataGridHelper.DateMatches(row.Value.Row, itemcs.Date.Value, itemcs.Time, GridEditorType == GridOptions.MonthlyHist, out dateMatch))
            continue;

          if (bestRow != null && bestRow.Position == GridAddRowPositionEnum.Below && dateMatch == GridAddRowPositionEnum.Above)
            break;
          bestRow = row.Value;
          bestRow.Position = dateMatch;
          if (!bestRow.Position.HasValue)
            break;

          if (bestRow.Position.Value == GridAddRowPositionEnum.Above)
            break;
        }

        if (bestRow == null)
          continue;

        var newRowAdded = false;
        // Only a row picked with a position gets a new neighbour; the case name is read before the
        // insert and copied over, and rows.Insert rebuilds the sorted list because the insert
        // shifts later row indexes.
        if (bestRow.Position.HasValue) {
          var rowIndex = bestRow.RowIndex;
          if (rowIndex < 0)
            continue;
          var caseName = DataGridHelper.GetCaseName(bestRow.Row, GridEditorType == GridOptions.GeneralInfo);
          var position = bestRow.Position.Value;
          var newRow = AddNewRow(rowIndex, position);
          if (newRow == null)
            continue;

          CopyPasteInvestmentsName(newRow, itemcs);

          newRowAdded = true;
          bestRow = rows.Insert(newRow);
          DataGridHelper.SetCaseId(newRow, caseId);
          if (!string.IsNullOrEmpty(caseName)) {
            DataGridHelper.SetCaseName(newRow, caseName);
          }
        }

        // The item is rebuilt from the original cells, and its date and time columns are stripped
        // only when both the item and the target row have them, checked after CopyDate has written
        // the date.
        CopyDate(itemcs, bestRow.Row, newRowAdded);
        var newItem = new FilteredPasteDataItem(GridEditorType, itemcs.ColumnData, GetDataRowIndex) { DateValidator = { AlsoIncrementDecrementTime = false } };
        StripColumns(newItem, (itemcs.Date.HasValue && DataGridHelper.GetDate(bestRow.Row, GridStaticText.COLUMN_DATE).HasValue), (itemcs.Time.HasValue && DataGridHelper.GetTime(bestRow.Row, GridStaticText.COLUMN_TIME).HasValue));
        pasteData.Add(newItem);
        newRows.Add(bestRow.Row);
      }

      for (var x = 0; x < newRows.Count && x < pasteData.DataItems.Count; x++) {
        pasteData.DataItems[x].TargetData = newRows[x];
      }

      return pasteData;
    }

    /// <summary>
    /// On test grids a pasted time always overwrites the row's time; without one, a row that has no
    /// time gets a zero TimeSpan, so 08:30 pasted gives 08:30 and no time on an empty row gives
    /// 00:00.
    /// </summary>
    private void CopyDate( FilteredPasteDataItem itemcs, DataRow row, bool isNew ) {
      // only replace a data-less row's date;otherwise, leave the existing date
      if (itemcs.Date.HasValue && (isNew || !DataGridHelper.GetDate(row, GridStaticText.COLUMN_DATE).HasValue)) {
        DataGridHelper.SetDate(row, itemcs.Date.Value, GridStaticText.COLUMN_DATE);
      }
      if (GridEditorType == GridOptions.TestData) {
        // production - force to be at least a zero timespan
        if (itemcs.Time.HasValue) {
          DataGridHelper.SetTime(row, itemcs.Time.Value, GridStaticText.COLUMN_TIME);
        }
        else if (!DataGridHelper.GetTime(row, GridStaticText.COLUMN_TIME).HasValue) {
          DataGridHelper.SetTime(row, new TimeSpan(), GridStaticText.COLUMN_TIME);
        }
      }
    }

    /// <summary>
    /// Overlays items onto the selected rows in order, wrapping round, then sends any items left
    /// over into the rows that follow. Two items on five rows give A, B, A, B, A. Five items on two
    /// rows put A and B on the selection and C, D, E into the next rows of the view, or into new
    /// rows below when the view has no more rows.
    /// </summary>
    private FilteredPasteData InsertRowsIntoSelectedRows( FilteredPasteData pasteData, SortedRowData selectedRows ) {
      if (selectedRows == null || !selectedRows.Any()) {
        return null;
      }

      var pasteIndex = 0;
      var pasteDataCount = pasteData.DataItems.Count;
      var dataRowCount = selectedRows.Count;
      // Recomputed whenever a selection entry has no row, so only real rows count against the item
      // total.
      var injectNewRows = pasteDataCount > dataRowCount;
      var newPasteData = new FilteredPasteData();
      DataRow currentRow = null;
      foreach (var sortedDataItem in selectedRows) {
        var dataRow = sortedDataItem.DataRow;
        if (dataRow == null && sortedDataItem.DataItem is DataRowView) {
          dataRow = ((DataRowView)sortedDataItem.DataItem).Row;
        }

        if (dataRow == null) {
          dataRowCount--;
          injectNewRows = pasteDataCount > dataRowCount;
          continue;
        }

        currentRow = dataRow;
        var item = new FilteredPasteDataItem(GridEditorType, pasteData.DataItems[pasteIndex].ColumnData, null);
        StripColumns(item, false, false, dataRow);
        item.TargetData = dataRow;
        newPasteData.Add(item);
        pasteIndex++;
        if (pasteIndex >= pasteDataCount) {
          pasteIndex = 0;
        }
      }

      if (currentRow == null)
        return null;

      // Remaining items exist only when there were more items than rows; the index never wraps in
      // that case, so it points at the first unused item.
      if (injectNewRows && pasteIndex < pasteDataCount) {
        int? prevCaseId = null;
        string caseName = null;
        for (var x = pasteIndex; x < pasteDataCount; x++) {
          var item = new FilteredPasteDataItem(GridEditorType, pasteData.DataItems[x].ColumnData, null);
          // Existing rows come in view order from GetNextDataRow. When a new row is needed, the
          // case id and name of the current row are captured once and reused for every added row;
          // a missing or non-positive case id stops adding altogether.
          var newRow = GetNextDataRow(currentRow);
          if (newRow != null) {
            currentRow = newRow;
          }
          else {
            newRow = AddNewRow(DataGridHelper.GetRowIndex(currentRow), GridAddRowPositionEnum.Below);
            if (newRow == null)
              continue;

            CopyPasteInvestmentsName(newRow, item);

            if (prevCaseId == null) {
              prevCaseId = DataGridHelper.GetCaseId(currentRow);
              if (prevCaseId == null || prevCaseId <= 0)
                break;

              caseName = DataGridHelper.GetCaseName(currentRow, GridEditorType == GridOptions.GeneralInfo);
            }

            DataGridHelper.SetCaseId(newRow, prevCaseId.Value);
            if (!string.IsNullOrEmpty(caseName)) {
              DataGridHelper.SetCaseName(newRow, caseName);
            }
          }
          StripColumns(item, false, false, newRow);
          item.TargetData = newRow;
          newPasteData.Add(item);
        }
      }
      return newPasteData;
    }

    /// <summary>
    /// Refreshes the status and menu state after a selection change: it re-reads the clipboard
    /// using the table's column count (20 without a table), sets which delete options show, builds
    /// the selection text, sets the delete labels and requeries the commands. A row count wins over
    /// a cell count, so no rows and four cells read as the selected label, 4 and the plural cell
    /// word.
    /// </summary>
    public void UpdateSelectionString( int rowCount, int cellCount, bool isInEditMode ) {
      var colCount = 20;
      if (TableData != null) {
        colCount = TableData.Table.Columns.Count;
      }
      var data = DataGridClipboardData.GetClipboardData(colCount);
      DataCopiedToClipboard(data, null);
      ShowDeleteEditCell = isInEditMode;
      ShowDeleteCells = (cellCount > 0) && !isInEditMode;
      ShowDeleteRows = !isInEditMode && SupportsAddingDeletingRows;

      string str = null;
      if (rowCount == 1)
        str = $"{UIResources.GridEditorSelected}: 1 {UIResources.GridEditorRow}";
      else if (rowCount > 1)
        str = $"{UIResources.GridEditorSelected}: {rowCount} {UIResources.GridEditorRows}";
      else if (cellCount == 1)
        str = $"{UIResources.GridEditorSelected}: 1 {UIResources.GridEditorCell}";
      else if (cellCount > 1)
        str = $"{UIResources.GridEditorSelected}: {cellCount} {UIResources.GridEditorCells}";

      SelectionCountString = string.IsNullOrEmpty(str) ? string.Empty : str;

      // The delete key gesture is shown only when deleting rows is the sole delete option on
      // offer.
      DeleteRowsGestureString = ShowDeleteRows && !ShowDeleteCells && !ShowDeleteEditCell ? UIResources.Delete : string.Empty;

      if (IsGeneralInfoGrid) {
        DeleteRowsString = "Delete Selected Case";
        // "Delete Selected Case" gets an "s" for more than one row.
        if (rowCount > 1) DeleteRowsString += "s";
      }
      else {
        DeleteRowsString = $"{UIResources.GridEditorDeleteSelected} {(rowCount == 1 ? UIResources.GridEditorRow : UIResources.GridEditorRows)}";
      }
      DeleteCellsString = $"{UIResources.GridEditorDeleteSelected} {(cellCount == 1 ? UIResources.GridEditorCell : UIResources.GridEditorCells)}";
      NotifySelectionChanged();
    }

    /// <summary>
    /// On deck grids only the primary-date and months columns of case-specific rows push dates
    /// forward to the following segments.
    /// </summary>
    public void OnFieldChanged( DataRow row, string columnName ) {
      if (!IsDeckEditorGrid || row == null || string.IsNullOrEmpty(columnName)) {
        return;
      }

      if (columnName != "Pri. Date" && columnName != "# of Months")
        return;

      // This change also affects subsequent segments
      if (DataGridHelper.GetRowData<string>(row, GridStaticText.COLUMN_MODEL) != GridStaticText.MODEL_CASESPECIFIC) return;
      UpdateSubsequentSegmentDates(row);
    }

    /// <summary>
    /// Removes key columns from a paste item so they are never written: case id, alternate case id
    /// and case name always, date and time on request. Static variables also lose type, name,
    /// sequence and months. An investments name is first applied to currentRow as a unique name.
    /// Removal runs from the highest index down so the collected indexes stay valid.
    /// </summary>
    private void StripColumns( FilteredPasteDataItem item, bool includeDate = false, bool includeTime = false, DataRow currentRow = null ) {
      var indexList = new List<int>();
      for (var x = 0; x < item.ColumnData.CellData.Count; x++) {
        var cellData = item.ColumnData.CellData[x];
        if (cellData.ColumnName.Equals(GridStaticText.COLUMN_CASEID, StringComparison.OrdinalIgnoreCase)
            || cellData.ColumnName.Equals(GridStaticText.COLUMN_CASEIDALT, StringComparison.OrdinalIgnoreCase)
            || cellData.ColumnName.Equals(GridStaticText.COLUMN_CASENAME, StringComparison.OrdinalIgnoreCase)
            || (includeDate && cellData.ColumnName.Equals(GridStaticText.COLUMN_DATE, StringComparison.OrdinalIgnoreCase))
            || (includeTime && cellData.ColumnName.Equals(GridStaticText.COLUMN_TIME, StringComparison.OrdinalIgnoreCase))) {
          indexList.Add(x);
        }

        if (IsStaticVariablesGrid) {
          if (cellData.ColumnName.Equals(GridStaticText.COLUMN_VARTYPE, StringComparison.OrdinalIgnoreCase)
              || cellData.ColumnName.Equals(GridStaticText.COLUMN_VARNAME, StringComparison.OrdinalIgnoreCase)
              || cellData.ColumnName.Equals(GridStaticText.COLUMN_SEQUENCE, StringComparison.OrdinalIgnoreCase)
              || cellData.ColumnName.Equals(GridStaticText.COLUMN_MONTHS, StringComparison.OrdinalIgnoreCase)) {
            indexList.Add(x);
          }
        }

        if (GridEditorType == GridOptions.Investments && cellData.ColumnName.Equals(GridStaticText.COLUMN_INVNAME, StringComparison.OrdinalIgnoreCase)) {
          if (currentRow != null)
            CopyPasteInvestmentsName(currentRow, item);
          indexList.Add(x);
        }
      }

      for (var x = indexList.Count - 1; x >= 0; x--) {
        item.ColumnData.CellData.RemoveAt(indexList[x]);
      }
    }

    /// <summary>
    /// Scans the underlying table, not the filtered view, so rows hidden by the delete filter are
    /// included; keys are row indexes. Returns an empty collection when nothing matches and null
    /// only without a table.
    /// </summary>
    private SortedDataRows GetRowsWithMatchingCaseId( int caseIdToMatch ) {
      if (TableData == null) {
        return null;
      }

      var rows = new SortedDataRows();
      for (var x = 0; x < TableData.Table.Rows.Count; x++) {
        var row = TableData.Table.Rows[x];
        var caseId = DataGridHelper.GetCaseId(row);
        if (!caseId.HasValue || caseId.Value != caseIdToMatch)
          continue;

        rows.Add(row);
      }

      return rows;
    }

    /// <summary>
    /// Trimmed type and name are compared exactly with the values passed in; rows with no record
    /// status or a Delete status are left out.
    /// </summary>
    private SortedDataRows GetRowsWithMatchingStaticVariable( int caseIdToMatch, string varTypeToMatch, string varNameToMatch ) {
      if (TableData == null) {
        return null;
      }

      var rows = new SortedDataRows();
      for (var x = 0; x < TableData.Table.Rows.Count; x++) {
        var row = TableData.Table.Rows[x];
        var caseId = DataGridHelper.GetCaseId(row);
        if (!caseId.HasValue)
          continue;

        var varType = DataGridHelper.GetRowData<string>(row, GridStaticText.COLUMN_VARTYPE);
        if (string.IsNullOrEmpty(varType))
          continue;

        var varName = DataGridHelper.GetRowData<string>(row, GridStaticText.COLUMN_VARNAME);
        if (string.IsNullOrEmpty(varName))
          continue;

        if (caseId.Value != caseIdToMatch || varType.Trim() != varTypeToMatch || varName.Trim() != varNameToMatch)
          continue;

        var recState = DataGridHelper.GetRecordStatus(row);
        if (!recState.HasValue || recState.Value == RecordStatus.Delete)
          continue;

        rows.Add(row);
      }

      return rows;
    }
    /// <summary>
    /// Returns the row after currentRow in the view's current sort and filter order, or null when
    /// it is last or not in the view.
    /// </summary>
    private DataRow GetNextDataRow( DataRow currentRow ) {
      DataRow row = null;
      var found = false;
      foreach (DataRowView item in TableData) {
        if (found) {
          row = item.Row;
          break;
        }
        if (item.Row == currentRow)
          found = true;
      }

      return row;
    }

    /// <summary>
    /// Returns the row index of the case row whose date matches the validator at the editor's
    /// granularity, or -1. Monthly history compares year and month, so 2020-03-15 matches a row
    /// dated 2020-03-01. Daily data compares the whole date. Test data also compares time when both
    /// sides have one. Other editor types, errors and missing date or case id give -1.
    /// </summary>
    public int GetDataRowIndex(ProductionDateValidator validator) {
      if (!validator.Date.HasValue || !validator.CaseId.HasValue || validator.CaseId.Value <= 0)
        return -1;

      var currentDate = validator.Date.Value;
      try {
        var caseRows = GetRowsWithMatchingCaseId(validator.CaseId.Value);
        if (caseRows == null)
          return -1;
        foreach (var item in caseRows.DataRows) {
          var rowDate = DataGridHelper.GetDate(item.Value.Row, GridStaticText.COLUMN_DATE);
          if (!rowDate.HasValue)
            continue;

          switch (validator.EditorType) {
            case GridOptions.MonthlyHist:
            if (rowDate.Value.Year == currentDate.Year && rowDate.Value.Month == currentDate.Month) {
              return item.Key;
            }
            break;
            case GridOptions.DailyData:
            if (rowDate.Value.Year == currentDate.Year && rowDate.Value.Month == currentDate.Month && rowDate.Value.Day == currentDate.Day) {
              return item.Key;
            }
            break;
            case GridOptions.TestData:
            if (rowDate.Value.Year == currentDate.Year && rowDate.Value.Month == currentDate.Month && rowDate.Value.Day == currentDate.Day) {
              if (validator.Time.HasValue) {
                var rowTime = DataGridHelper.GetTime(item.Value.Row, GridStaticText.COLUMN_TIME);
                if (rowTime.HasValue) {
                  if (rowTime.Value != validator.Time.Value)
                    continue;
                }
              }

              return item.Key;
            }
            break;
          }
        }
      }
      catch {
      }

      return -1;
    }

    /// <summary>
    /// True when another row of the same case has the same year and month, and the same day when
    /// checkDay is set. The row itself is skipped, and two null case ids count as the same case.
    /// Errors are logged and give false.
    /// </summary>
    public bool TableHasDate( DataRow rowToSkip, DateTime date, bool checkDay ) {
      try {
        if (TableData == null)
          return false;

        var caseId = DataGridHelper.GetCaseId(rowToSkip);
        foreach (var r in TableData.Table.Rows) {
          var row = (DataRow)r;
          if (row == rowToSkip)
            continue;

          if (DataGridHelper.GetCaseId(row) != caseId)
            continue;

          DateTime? itemDate = DataGridHelper.GetDate(row, GridStaticText.COLUMN_DATE);
          if (!itemDate.HasValue)
            continue;

          if (itemDate.Value.Year != date.Year || itemDate.Value.Month != date.Month || (checkDay && (itemDate.Value.Day != date.Day)))
            continue;

          return true;
        }
      }
      catch (Exception ex) {
        LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "GridEditorDataHelper.GetCellData", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
      }

      return false;
    }

    /// <summary>
    /// The delete-cells command has no can-execute check and is always enabled; the others are
    /// re-evaluated through NotifySelectionChanged after each selection update.
    /// </summary>
    private void InitializeCommands() {
      ApplyCommand = new DelegateCommand(ApplyChanges, CanApplyChanges);
      CancelCommand = new DelegateCommand(CancelChanges);
      InsertRowAboveCommand = new DelegateCommand<DataPresenterBase>(OnInsertRowAbove, CanInsertRowAbove);
      InsertRowBelowCommand = new DelegateCommand<DataPresenterBase>(OnInsertRowBelow, CanInsertRowBelow);
      DeleteRowsCommand = new DelegateCommand<DataPresenterBase>(OnDeleteRows, CanDeleteRows);
      DeleteCellsCommand = new DelegateCommand<DataPresenterBase>(OnDeleteCells);
      InsertCopiedCellsAboveCommand = new DelegateCommand<DataPresenterBase>(InsertCopiedCellsAbove, CanInsertCopiedCellsAbove);
      InsertCopiedCellsBelowCommand = new DelegateCommand<DataPresenterBase>(InsertCopiedCellsBelow, CanInsertCopiedCellsBelow);
    }

    private void NotifySelectionChanged() {
      InsertRowAboveCommand.RaiseCanExecuteChanged();
      InsertRowBelowCommand.RaiseCanExecuteChanged();
      DeleteRowsCommand.RaiseCanExecuteChanged();
      InsertCopiedCellsAboveCommand.RaiseCanExecuteChanged();
      InsertCopiedCellsBelowCommand.RaiseCanExecuteChanged();
    }

    private void CancelChanges() {
      DialogResult = PrivaraDialogResults.Cancel;
      DialogService.Instance.CloseDialogByViewModel(this);
    }

    /// <summary>
    /// Enabled when any row's RowState is not Unchanged or the helper has marked a row as edited;
    /// rows on which AcceptChanges was called count only through the helper's mark.
    /// </summary>
    private bool CanApplyChanges() {
      return TableData != null && TableData.Table.AsEnumerable().Any(row => row.RowState != DataRowState.Unchanged || GridEditorDataHelper.Instance.IsRowMarkedAsEdited(row));
    }

    /// <summary>
    /// Deck grids first raise the sequence of every changed row below 1 to 1. When other users are
    /// logged in, the save waits for a confirmation dialog listing them; otherwise it starts at
    /// once. Either way the dialog closes without waiting for the worker.
    /// </summary>
    private void ApplyChanges() {
      if (IsDeckEditorGrid && TableData != null) {
        var index = TableData.Table.Columns.IndexOf(GridStaticText.COLUMN_SEQUENCE);
        if (index >= 0) {
          for (var i = 0; i < TableData.Table.Rows.Count; i++) {
            var row = TableData.Table.Rows[i];
            if (row.RowState == DataRowState.Unchanged || row.Field<int>(index) >= 1)
              continue;

            row.SetField(index, 1);
          }
        }
      }

      var users = new LoggedInUser().getLoggedInUsers();
      if (users != null && users.Count > 0) {
        var model = new GridEditorBroadcastChangesDialogViewModel(users.Select(u => u.UserName).ToList()) {
          OnDialogClosed = result => {
            // Declining sets the Cancel result and starts no save.
            if (result != PrivaraDialogResults.Yes) {
              DialogResult = PrivaraDialogResults.Cancel;
              return;
            }

            LoadingViewModel.Instance.StartLoading(this, "Grid Editor Updating");

            var worker = new BackgroundWorker { WorkerSupportsCancellation = false };
            worker.DoWork += OnTaskDoWork;
            worker.RunWorkerCompleted += OnTaskDoWorkCompleted;
            worker.RunWorkerAsync();

            DialogResult = PrivaraDialogResults.Yes;
            DialogService.Instance.CloseDialogByViewModel(this);
          }
        };

        DialogService.Instance.Show(model);
        return;
      }

      LoadingViewModel.Instance.StartLoading(this, "Grid Editor Updating");

      var saveWorker = new BackgroundWorker { WorkerSupportsCancellation = false };
      saveWorker.DoWork += OnTaskDoWork;
      saveWorker.RunWorkerCompleted += OnTaskDoWorkCompleted;
      saveWorker.RunWorkerAsync();

      DialogResult = PrivaraDialogResults.Yes;
      DialogService.Instance.CloseDialogByViewModel(this);
    }

    /// <summary>
    /// Yields Delete when the general-info grid deleted the loaded case, Change when any of its
    /// rows has a record status other than Clean, and Clean otherwise. It runs before Save, while
    /// the statuses still show the edits.
    /// </summary>
    private void CheckIfCurrentCaseIsModified() {
      CurrentCaseIsModified = RecordStatus.Clean;

      if (IsGeneralInfoGrid && DeletedGeneralInfoCases.Contains(CurrentCaseCl.Instance.CaseId)) {
        CurrentCaseIsModified = RecordStatus.Delete;
        return;
      }

      var rows = GetRowsWithMatchingCaseId(CurrentCaseCl.Instance.CaseId);

      if (rows is null || rows.IsEmpty())
        return;

      foreach (var row in rows.DataRows) {
        var rowState = DataGridHelper.GetRecordStatus(row.Value.Row);
        if (!rowState.HasValue || rowState.Value == RecordStatus.Clean)
          continue;

        CurrentCaseIsModified = RecordStatus.Change;
        break;
      }
    }

#pragma warning disable U2U1012 // EventHandler wrapper methods must be named after the event.
    /// <summary>
    /// Any failure is turned into a message string in e.Result, taking the inner exception's
    /// message when there is one; an empty result means success.
    /// </summary>
    private void OnTaskDoWork( object sender, DoWorkEventArgs e ) {
      try {
        CheckIfCurrentCaseIsModified();

        _dataHelper.Save();
      }
      catch (Exception ex) {
        // An inner exception's message is reported when there is one; otherwise the exception's
        // own message is reported.
        e.Result = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
      }
    }
#pragma warning restore U2U1012 // EventHandler wrapper methods must be named after the event.

#pragma warning disable U2U1012 // EventHandler wrapper methods must be named after the event.
    /// <summary>
    /// Always stops the loading indicator. An error string is shown as a warning through the
    /// dispatcher and ends the handler. Only when the loaded case changed does it unload and
    /// reselect the case on deletion or force a reload otherwise, and then fire the matching
    /// history event for daily, test or monthly grids.
    /// </summary>
    private void OnTaskDoWorkCompleted( object sender, RunWorkerCompletedEventArgs e ) {
      LoadingViewModel.Instance.StopLoading(this, null, 10);
      if (e != null && e.Result != null && !string.IsNullOrEmpty(e.Result.ToString())) {
        Dispatcher.BeginInvoke((Action)(() => DialogService.Instance.ShowMessage(e.Result.ToString(), "Grid Editor Error", false, mode: PrivaraMessageBoxModes.Warning)));
        return;
      }

      try {
        if (CurrentCaseIsModified != RecordStatus.Clean) {
          // Delete/Clear the loaded case, if it was deleted.
          if (CurrentCaseIsModified == RecordStatus.Delete) {
            // Unload the current case and fire deleted case event for any cases deleted from the general info grid editor.
            CurrentCaseCl.Instance.EventMgr.Fire("CaseList_Delete", this, new PhdEventArgs<string>(GridStaticText.COLUMN_DELETEDCASES, DeletedGeneralInfoCases));

            // Find the first case that wasn't deleted.
            int? nextCaseId = null;
            // Picks the first case in the case list that has an id and was not deleted; with cases
            // 5, 8, 9 and case 5 deleted it selects 8. With none left the current case is cleared.
            var i = 0;
            var allCases = CaseListDataUtilities.Instance.GetAllCases();
            while (!nextCaseId.HasValue && i < allCases.Count) {
              nextCaseId = DataGridHelper.GetCaseId(allCases[i]);
              if (nextCaseId.HasValue && IsGeneralInfoGrid && DeletedGeneralInfoCases.Contains(nextCaseId.Value)) {
                nextCaseId = null;
              }
              ++i;
            }

            if (nextCaseId.HasValue) {
              CaseListViewModel.Instance.SelectCaseById(nextCaseId.Value, true);
            }
            else {
              CurrentCaseCl.Instance.ClearCurrentCase();
            }
          }
          else {
            // Refresh the grids, only if the loaded case has forecast data changes.
            var loadedCaseId = CurrentCaseCl.Instance.CaseId;
            CurrentCaseCl.Instance.ForceRefresh = true;
            CurrentCaseCl.Instance.EventMgr.Fire("VM_LoadCase", this, new PhdEventArgs<string>("Case Changing", loadedCaseId));
          }

          // Fire an event so that all histories are refreshed, if they have changed.
          switch (GridEditorType) {
            case GridOptions.DailyData:
            EventMgr.Fire("Case_DailyHistoryChanged", this, new PhdEventArgs<string>());
            break;
            case GridOptions.TestData:
            EventMgr.Fire("Case_TestHistoryChanged", this, new PhdEventArgs<string>());
            break;
            case GridOptions.MonthlyHist:
            EventMgr.Fire("Case_MonthlyHistoryChanged", this, new PhdEventArgs<string>());
            break;
          }
        }
      }
      catch (Exception ex) {
        LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "GridEditorCompleted", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
      }
    }
#pragma warning restore U2U1012 // EventHandler wrapper methods must be named after the event.

    /// <summary>
    /// Monthly history anchors on the case of the first (Above) or last (Below) selected row and
    /// returns that case's first or last row, so inserts go to the start or end of the case. Other
    /// grids map the helper's active record index to a table row, giving null when it is out of
    /// range.
    /// </summary>
    private DataRow GetSelectedInsertionRow( DataPresenterBase presenter, GridAddRowPositionEnum aboveOrBelow ) {
      if (GridEditorType == GridOptions.MonthlyHist) {
        var dataRows = GridEditorDataHelper.GetSelectedRows(presenter);
        if (dataRows is null || !dataRows.Any())
          return null;

        var firstDataRow = aboveOrBelow == GridAddRowPositionEnum.Above ? dataRows.First() : dataRows.Last();
        var caseId = DataGridHelper.GetCaseId(firstDataRow);
        if (!caseId.HasValue)
          return null;

        var rows = GetRowsWithMatchingCaseId(caseId.Value);
        if (rows is null || rows.IsEmpty())
          return null;

        var rowInfo = aboveOrBelow == GridAddRowPositionEnum.Above ? rows.DataRows.First() : rows.DataRows.Last();
        return rowInfo.Value.Row;
      }

      var index = GridEditorDataHelper.GetActiveRecordIndexFromDataTable(presenter, aboveOrBelow == GridAddRowPositionEnum.Below);
      return index >= 0 && TableData != null && index < TableData.Table.Rows.Count ? TableData.Table.Rows[index] : null;
    }

    /// <summary>
    /// General-info rows are put in edit on the case-name cell instead of being selected.
    /// </summary>
    private void SelectRowOnInsertion( DataPresenterBase presenter, DataRow newRow ) {
      if (newRow == null)
        return;

      if (GridEditorType == GridOptions.GeneralInfo) {
        // General Info can use the case name edit cell for the new row, since the case name is used as the key
        ItemToEdit = new KeyValuePair<object, string>(newRow, GridStaticText.COLUMN_CASENAME);
        return;
      }

      // Select the new row
      GridEditorDataHelper.SelectRow(presenter, newRow);
    }

    /// <summary>
    /// Deck grids read the selected row's segment-months value before the helper inserts and write
    /// it back afterwards, so the selected row keeps its months whatever the insert does to that
    /// cell.
    /// </summary>
    private DataRow OnInsertNewRow( DataRow selectedRow, GridAddRowPositionEnum position ) {
      if (selectedRow == null) {
        return null;
      }

      var rowIndex = DataGridHelper.GetRowIndex(selectedRow);
      if (rowIndex < 0) {
        return null;
      }

      string monthsValue = null;
      if (IsDeckEditorGrid) {
        monthsValue = DataGridHelper.GetRowData<string>(selectedRow, GridStaticText.COLUMN_SEGMENTMONTHS);
      }
      var newRow = _dataHelper.InsertNewRow(rowIndex, position);
      if (IsDeckEditorGrid && !string.IsNullOrEmpty(monthsValue)) {
        DataGridHelper.SetRowData(selectedRow, GridStaticText.COLUMN_SEGMENTMONTHS, monthsValue);
      }

      return newRow;
    }

    /// <summary>
    /// Succeeds only for a case-specific row. It inserts a segment below it, copies case id and
    /// name, then the segment rule values, renumbers and redates the chain, and selects the new
    /// row. False lets the caller fall back to a plain insert.
    /// </summary>
    private bool InsertDeckSegment( DataPresenterBase presenter, DataRow selectedRow ) {
      if (selectedRow == null || !CanInsertDeckSegment) {
        return false;
      }

      var selectedRowIndex = DataGridHelper.GetRowIndex(selectedRow);
      selectedRow = GetModelRowAtIndex(selectedRowIndex, GridAddRowPositionEnum.Below);
      if (selectedRow == null) {
        return false;
      }

      var model = DataGridHelper.GetRowData<string>(selectedRow, GridStaticText.COLUMN_MODEL);
      if (model != GridStaticText.MODEL_CASESPECIFIC) {
        return false;
      }

      var newRow = OnInsertNewRow(selectedRow, GridAddRowPositionEnum.Below);
      if (newRow == null) {
        return false;
      }

      CopyEssentialDataToNewRow(newRow, selectedRow);
      UpdateDeckEditorRow(newRow, selectedRow);
      SelectRowOnInsertion(presenter, newRow);

      return true;
    }

    /// <summary>
    /// On deck grids inserting above row n is tried as a segment insert below row n-1, so a segment
    /// lands between the two when the row above is case-specific; otherwise a plain row is inserted
    /// above.
    /// </summary>
    private void OnInsertRowAbove( DataPresenterBase presenter ) {
      var selectedRow = GetSelectedInsertionRow(presenter, GridAddRowPositionEnum.Above);

      var selectedRowIndex = DataGridHelper.GetRowIndex(selectedRow);
      if (selectedRowIndex > 0 && CanInsertDeckSegment) {
        var rowAbove = selectedRow.Table.Rows[selectedRowIndex - 1];
        // Insert after the previous row to add between the 2 rows.  Detects Case Specific rules.
        if (InsertDeckSegment(presenter, rowAbove)) {
          return;
        }
      }

      var newRow = InsertRowAboveExecuted(selectedRow);
      SelectRowOnInsertion(presenter, newRow);
    }

    /// <summary>
    /// Without a selection this fails on every grid that allows adding rows; in all other cases the
    /// active record must map to a table index.
    /// </summary>
    private bool CanInsertRowAbove( DataPresenterBase presenter ) {
      if (!DataGridHasSelection(presenter) && SupportsAddingDeletingRows)
        return false;

      return GridEditorDataHelper.GetActiveRecordIndexFromDataTable(presenter, false) >= 0;
    }

    private void OnInsertRowBelow( DataPresenterBase presenter ) {
      var selectedRow = GetSelectedInsertionRow(presenter, GridAddRowPositionEnum.Below);

      // Insert after the current row to add after the ECL row and multi-segment row. Detects Case Specific rules.
      if (InsertDeckSegment(presenter, selectedRow)) {
        return;
      }

      var newRow = InsertRowBelowExecuted(selectedRow);
      SelectRowOnInsertion(presenter, newRow);
    }

    /// <summary>
    /// Only static-variables grids are restricted, and there the selection decides.
    /// </summary>
    private bool CanInsertRowBelow( DataPresenterBase presenter ) {
      if (!IsStaticVariablesGrid || !SupportsAddingDeletingRows) {
        return true;
      }

      return CanInsertOnSelectedStaticVariables(presenter);
    }

    /// <summary>
    /// True only when every selected data record is a multi-segment-only variable; one record of
    /// another type, or no data records, gives false. Non-data records are ignored.
    /// </summary>
    private bool CanInsertOnSelectedStaticVariables( DataPresenterBase presenter ) {
      if (presenter == null) {
        return false;
      }

      var canInsert = false;
      foreach (Record record in presenter.SelectedItems.Records) {
        if (record.RecordType != RecordType.DataRecord)
          continue;

        if (!(record is DataRecord dataRecord) || !(dataRecord.DataItem is DataRowView dataRowView))
          continue;

        var varType = GridEditorDataHelper.GetVariableType(dataRowView);
        if (!string.IsNullOrEmpty(varType) && varType == GridStaticText.VARTYPE_MULTISEGONLY) {
          canInsert = true;
          continue;
        }

        canInsert = false;
        break;
      }

      return canInsert;
    }

    /// <summary>
    /// Deletes the selected rows after a confirmation prompt.
    /// </summary>
    private void OnDeleteRows( DataPresenterBase presenter ) {
      DeleteRow(presenter, DataGridHelper.GetSelectedRowData(presenter), true);
    }

    private void OnDeleteCells( DataPresenterBase presenter ) {
      DataGridHelper.ClearSelectedCells(presenter);
    }

    private bool CanDeleteRows( DataPresenterBase presenter ) {
      return DataGridHasSelection(presenter) && SupportsAddingDeletingRows;
    }

    public void AssignInsertPasteAction( Action<GridAddRowPositionEnum?> action ) {
      InsertPasteAction = action;
    }

    private void InsertCopiedCellsAbove( DataPresenterBase presenter ) {
      InsertPaste(presenter, GridAddRowPositionEnum.Above);
    }

    /// <summary>
    /// Needs the view's paste action, usable clipboard data, a selection mapping to a table row,
    /// and a grid that allows adding rows.
    /// </summary>
    private bool CanInsertCopiedCellsAbove( DataPresenterBase presenter ) {
      return InsertPasteAction != null && ClipboardHasRelevantData() && DataGridHasSelection(presenter) && GridEditorDataHelper.GetActiveRecordIndexFromDataTable(presenter, false) >= 0 && SupportsAddingDeletingRows;
    }

    private void InsertCopiedCellsBelow( DataPresenterBase presenter ) {
      InsertPaste(presenter, GridAddRowPositionEnum.Below);
    }

    /// <summary>
    /// Static-variables grids use the multi-segment selection rule instead of the general row rule.
    /// </summary>
    private bool CanInsertCopiedCellsBelow( DataPresenterBase presenter ) {
      var canInsert = InsertPasteAction != null && ClipboardHasRelevantData();
      if (canInsert && IsStaticVariablesGrid) {
        return CanInsertOnSelectedStaticVariables(presenter);
      }

      return canInsert && SupportsAddingDeletingRows;
    }

    private void InsertPaste( DataPresenterBase presenter, GridAddRowPositionEnum position ) {
      if (InsertPasteAction == null)
        return;

      try {
        ExecutingInsertPasteAction = true;
        InsertPasteAction(position);
      }
      finally {
        ExecutingInsertPasteAction = false;
      }
    }

    /// <summary>
    /// Inserts beside the given row through AddNewRow, so the new row inherits the row's case data.
    /// </summary>
    public DataRow InsertRowAboveExecuted( DataRow row ) {
      var index = DataGridHelper.GetRowIndex(row);
      return AddNewRow(index, GridAddRowPositionEnum.Above);
    }

    public DataRow InsertRowBelowExecuted( DataRow row ) {
      var index = DataGridHelper.GetRowIndex(row);
      return AddNewRow(index, GridAddRowPositionEnum.Below);
    }

    public bool AddRow( int rowIndex, GridAddRowPositionEnum addRowPosition ) {
      return AddNewRow(rowIndex, addRowPosition) != null;
    }

    /// <summary>
    /// Always returns true, also when there is nothing to delete or the prompt is declined.
    /// Afterwards the view filter hides rows whose RecordStatus column holds the Delete value,
    /// which keeps rows the helper marks but doesn't remove out of sight.
    /// </summary>
    public bool DeleteRow( DataPresenterBase presenter, List<object> rowsToDelete, bool showPrompt ) {
      if (rowsToDelete == null || !rowsToDelete.Any())
        return true;

      if (showPrompt) {
        var result = DialogService.Instance.ShowMessage($"Are you sure you want to delete {rowsToDelete.Count} {(rowsToDelete.Count == 1 ? "row" : "rows")}?",
          "Grid Editor", true, mode: PrivaraMessageBoxModes.Warning);
        if (!result)
          return true;
      }

      // deletions can cause extra presenter selection changed events and can cause cell changes, so clear the selected rows
      presenter.SelectedItems.Records.Clear();
      foreach (var row in rowsToDelete) {
        DeleteRow(row);
      }

      if (TableData != null) {
        TableData.RowFilter = $"RecordStatus <> {(int)RecordStatus.Delete}";
      }

      return true;
    }

    /// <summary>
    /// Accepts a DataRowView or a DataRow and ignores anything else.
    /// </summary>
    private void DeleteRow( object rowData ) {
      DataRow row;
      if (rowData is DataRowView) {
        row = ((DataRowView)rowData).Row;
      }
      else if (rowData is DataRow) {
        row = (DataRow)rowData;
      }
      else {
        return;
      }

      var modelRow = GetModelRow(row);
      if (modelRow != row) {
        DeleteDataRow(row);
      }

      DeleteDataRow(modelRow);
    }

    /// <summary>
    /// General info records the case id first. Rows whose record status is Insert are removed from
    /// the table outright; all others go to the helper's DeleteThisRow. Exceptions are swallowed
    /// and the result reports whether a removal step completed.
    /// </summary>
    private bool DeleteDataRow( DataRow row ) {
      var result = false;

      try {
        if (IsGeneralInfoGrid) {
          var caseId = DataGridHelper.GetCaseId(row);
          if (caseId.HasValue) {
            DeletedGeneralInfoCases.Add(caseId.Value);
          }
        }

        var recordStatus = DataGridHelper.GetRecordStatus(row);
        if (recordStatus.HasValue && recordStatus.Value == RecordStatus.Insert) {
          var rowIndex = row.Table.Rows.IndexOf(row);
          if (rowIndex >= 0) {
            row.Table.Rows.RemoveAt(rowIndex);
            result = true;
          }
        }

        if (!result) {
          _dataHelper.DeleteThisRow(row);
          result = true;
        }
      }
      catch {
      }

      return result;
    }

    /// <summary>
    /// Resolves the anchor by table index (out-of-range indexes are clamped by GetModelRowAtIndex),
    /// inserts through the helper, then by default copies the anchor's case data and renumbers
    /// static variables. Failures are logged, reported in an error dialog, and give null.
    /// </summary>
    private DataRow AddNewRow( int dataGridRowIndex, GridAddRowPositionEnum addRowPosition, bool copyRowData = true ) {
      var selectedRow = GetModelRowAtIndex(dataGridRowIndex, addRowPosition);
      try {
        var newRow = OnInsertNewRow(selectedRow, addRowPosition);
        if (newRow == null) {
          return null;
        }

        // default the new row's data to values from the selected row
        if (copyRowData && selectedRow != null) {
          CopyEssentialDataToNewRow(newRow, selectedRow);
          UpdateStaticVariableSequence(newRow);
        }

        return newRow;
      }
      catch (Exception ex) {
        LogCl.Instance.GuiLogMsg(ex.ExceptionInfo(), false, LogSubsysEnum.GUI);
        DialogService.Instance.Error("There was an error adding a new row. See log file for more details.","Error");
      }

      return null;
    }

    private DataRow GetDataRow( int index ) {
      return DataGridHelper.GetDataRow(TableData.Table, index);
    }

    /// <summary>
    /// General info fills name, field, reservoir and spud date defaults; other grids copy case id
    /// and name, renumber static variables and copy investment values. Errors are logged, not
    /// raised.
    /// </summary>
    private void CopyEssentialDataToNewRow( DataRow targetRow, DataRow sourceRow ) {
      if (targetRow == null || sourceRow == null) {
        return;
      }

      // Case Name is often times the key or unique field in the grid.
      // Since there can be more than one row with the same caseId, if we don't have a unique field like case name then the key field should be copied as well.

      if (IsGeneralInfoGrid) {
        CopyGeneralInfoData(targetRow, sourceRow);
        return;
      }

      // Copy case id
      try {
        var caseId = DataGridHelper.GetCaseId(sourceRow);
        if (caseId.HasValue) {
          DataGridHelper.SetCaseId(targetRow, caseId.Value);
        }

        {
          // Copy case name
          var caseName = DataGridHelper.GetCaseName(sourceRow, GridEditorType == GridOptions.GeneralInfo);
          if (caseName != null) {
            DataGridHelper.SetCaseName(targetRow, caseName);
          }
        }

        UpdateStaticVariableSequence(targetRow);
        CopyInvestmentsData(targetRow, sourceRow);
      }
      catch (Exception ex) {
        LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Error, 0, 0, "GridEditorDataHelper.CopyEssentialDataToNewRow", new System.Diagnostics.StackFrame(0, true).GetFileLineNumber(), ex.ExceptionInfo());
      }
    }

    /// <summary>
    /// The case name falls back to a new name from the case list and is made unique against the
    /// original case-name column. Field and reservoir default to the generic unknown value, and the
    /// spud date to the user's default date.
    /// </summary>
    private void CopyGeneralInfoData( DataRow targetRow, DataRow sourceRow ) {
      // copy case name
      string caseName = null;
      if (sourceRow != null) {
        caseName = DataGridHelper.GetCaseName(sourceRow, GridEditorType == GridOptions.GeneralInfo);
      }
      if (string.IsNullOrEmpty(caseName)) {
        caseName = CaseListCl.Instance.NewCaseName();
      }
      caseName = DataGridHelper.GetUniqueName(targetRow, GridStaticText.COLUMN_ORIGCASENAME, caseName, caseName);
      if (!string.IsNullOrEmpty(caseName)) {
        DataGridHelper.SetCaseName(targetRow, caseName);
      }

      // copy field and reservoir
      string field = null, reservoir = null;
      DateTime? spudDate = null;
      if (sourceRow != null) {
        field = DataGridHelper.GetRowData<string>(sourceRow, GridStaticText.COLUMN_FIELD);
        reservoir = DataGridHelper.GetRowData<string>(sourceRow, GridStaticText.COLUMN_RESERVOIR);
        spudDate = DataGridHelper.GetRowValue<DateTime>(sourceRow, GridStaticText.COLUMN_SPUDDATE);
      }
      if (string.IsNullOrEmpty(field)) {
        field = GridStaticText.UNKNOWN_GENERIC;
      }
      if (string.IsNullOrEmpty(reservoir)) {
        reservoir = GridStaticText.UNKNOWN_GENERIC;
      }
      if (!spudDate.HasValue) {
        spudDate = CurrentUser.DefaultDate;
      }
      DataGridHelper.SetRowData(targetRow, GridStaticText.COLUMN_FIELD, field);
      DataGridHelper.SetRowData(targetRow, GridStaticText.COLUMN_RESERVOIR, reservoir);
      DataGridHelper.SetRowValue(targetRow, GridStaticText.COLUMN_SPUDDATE, spudDate.Value);
    }

    /// <summary>
    /// Only when the pasted cells include the investment name is that first value used as the base
    /// for a unique name on the new row.
    /// </summary>
    private void CopyPasteInvestmentsName( DataRow newRow, FilteredPasteDataItem pasteDataItem ) {
      if (GridEditorType != GridOptions.Investments)
        return;

      // Paste a different name if one was in the pasted data to avoid duplicating the investment
      if (pasteDataItem.ColumnData.CellData.Any(c => c.ColumnName == GridStaticText.COLUMN_INVNAME)) {
        var item = pasteDataItem.ColumnData.CellData.FirstOrDefault(c => c.ColumnName == GridStaticText.COLUMN_INVNAME);
        CopyInvestmentsData(newRow, null, item.CellValue as string);
      }
    }

    /// <summary>
    /// Copies each listed investment column from the source row by ordinal (source and target share
    /// the table), skipping null and DBNull values. The name is copyName, else the source's name,
    /// made unique with "New Investment" as the fallback. AcceptChanges then sets the target's
    /// RowState to Unchanged.
    /// </summary>
    private void CopyInvestmentsData( DataRow targetRow, DataRow sourceRow = null, string copyName = null ) {
      if (GridEditorType != GridOptions.Investments || targetRow == null)
        return;

      // copy intangible and tangible amounts
      string[] investmentsColumns = {
        GridStaticText.COLUMN_INVCATEGORY,
        GridStaticText.COLUMN_INVNAME,
        GridStaticText.COLUMN_INTAMOUNT,
        GridStaticText.COLUMN_TANAMOUNT,
        GridStaticText.COLUMN_INVMULTIPLIER,
        GridStaticText.COLUMN_CUSTOMIZE_INVESTMENTS,
        GridStaticText.COLUMN_CUSTOMVALUE_INVESTMENTS,
        GridStaticText.COLUMN_INVDATE,
        GridStaticText.COLUMN_INSERVICEDATE
      };
      // Can copy the values from the sourceRow even if the name is also being copied
      if (sourceRow != null) {
        foreach (var colName in investmentsColumns) {
          var columnIndex = DataGridHelper.GetColumnIndex(targetRow.Table, colName);
          if (columnIndex < 0)
            continue;

          var value = sourceRow.ItemArray[columnIndex];
          if (value == null || value == DBNull.Value)
            continue;

          targetRow.SetField(colName, value);
        }
      }

      // Change the name of the new row
      var newName = copyName;
      if (string.IsNullOrWhiteSpace(newName) && sourceRow != null)
        newName = DataGridHelper.GetRowData<string>(sourceRow, GridStaticText.COLUMN_INVNAME);
      newName = DataGridHelper.GetUniqueName(targetRow, GridStaticText.COLUMN_INVNAME, newName, "New Investment", true);
      if (!string.IsNullOrEmpty(newName)) {
        DataGridHelper.SetRowData(targetRow, GridStaticText.COLUMN_INVNAME, newName);
        targetRow.AcceptChanges();
      }
    }

    /// <summary>
    /// Only case-specific source rows carry rules forward: model, product, unit, stream and deck
    /// type, segment months (12 when missing, written to both rows), segment and cap values. The
    /// source's chain is then renumbered and redated. Exceptions are swallowed.
    /// </summary>
    private void UpdateDeckEditorRow( DataRow targetRow, DataRow sourceRow ) {
      if (!IsDeckEditorGrid || targetRow == null || sourceRow == null) {
        return;
      }
      try {
        var model = DataGridHelper.GetRowData<string>(sourceRow, GridStaticText.COLUMN_MODEL);
        // Only carry forward the rule values for Case Specific rows
        if (model == GridStaticText.MODEL_CASESPECIFIC) {
          DataGridHelper.SetRowData(targetRow, GridStaticText.COLUMN_MODEL, model);

          var product = DataGridHelper.GetRowData<string>(sourceRow, GridStaticText.COLUMN_PRODUCT);
          if (!string.IsNullOrEmpty(product)) {
            DataGridHelper.SetRowData(targetRow, GridStaticText.COLUMN_PRODUCT, product);
          }

          var unit = DataGridHelper.GetRowData<string>(sourceRow, GridStaticText.COLUMN_UNITNAME);
          if (!string.IsNullOrEmpty(unit)) {
            DataGridHelper.SetRowData(targetRow, GridStaticText.COLUMN_UNITNAME, unit);
          }

          var stream = DataGridHelper.GetRowData<string>(sourceRow, GridStaticText.COLUMN_STREAM);
          if (!string.IsNullOrEmpty(stream)) {
            DataGridHelper.SetRowData(targetRow, GridStaticText.COLUMN_STREAM, stream);
          }

          var deckType = DataGridHelper.GetRowData<string>(sourceRow, GridStaticText.COLUMN_DECKTYPE);
          if (!string.IsNullOrEmpty(deckType)) {
            DataGridHelper.SetRowData(targetRow, GridStaticText.COLUMN_DECKTYPE, deckType);
          }

          var months = GetSegmentMonths(sourceRow);
          if (!months.HasValue) {
            months = 12; // default to 1 year
          }
          DataGridHelper.SetRowData(sourceRow, GridStaticText.COLUMN_SEGMENTMONTHS, months.Value.ToString());
          DataGridHelper.SetRowData(targetRow, GridStaticText.COLUMN_SEGMENTMONTHS, months.Value.ToString());

          var segmentValue = DataGridHelper.GetRowValue<double>(sourceRow, GridStaticText.COLUMN_SEGMENTVALUE);
          if (segmentValue.HasValue) {
            DataGridHelper.SetRowValue<double>(targetRow, GridStaticText.COLUMN_SEGMENTVALUE, segmentValue.Value);
          }

          var capValue = DataGridHelper.GetRowValue<double>(sourceRow, GridStaticText.COLUMN_CAPVALUE);
          if (capValue.HasValue) {
            DataGridHelper.SetRowValue<double>(targetRow, GridStaticText.COLUMN_CAPVALUE, capValue.Value);
          }

          UpdateSubsequentSegmentSequences(sourceRow);
          UpdateSubsequentSegmentDates(sourceRow);
        }
      }
      catch {
        // GetRowData with missing columns throws exceptions - unhandled, probably null
      }
    }

    /// <summary>
    /// Collects the selected case-specific rows, re-read from the table by index, and renumbers
    /// their segment chains.
    /// </summary>
    private void UpdateDeckSegmentSequencesOnInsert() {
      if (PresenterSelectedRecords == null) {
        return;
      }

      // Update each case specific segment that has been selected.
      var caseSpecificSegments = new List<DataRow>();
      foreach (Record record in PresenterSelectedRecords) {
        if (record.RecordType != RecordType.DataRecord)
          continue;

        if (!(record is DataRecord dataRecord) || !(dataRecord.DataItem is DataRowView dataRowView))
          continue;

        var row = dataRowView.Row;

        var rows = row.Table.Rows;
        var index = DataGridHelper.GetRowIndex(row);
        if (index < 0 || index >= rows.Count) {
          continue;
        }

        row = rows[index];
        if (DataGridHelper.GetRowData<string>(row, GridStaticText.COLUMN_MODEL) == GridStaticText.MODEL_CASESPECIFIC) {
          caseSpecificSegments.Add(row);
        }
      }

      if (caseSpecificSegments.Any()) {
        UpdateDeckSegmentSequences(caseSpecificSegments);
      }
    }

    /// <summary>
    /// Deduplicates by case, stream, deck type and product so each chain is processed once. Each
    /// chain is walked back to its first row, renumbered from 1 and redated.
    /// </summary>
    private void UpdateDeckSegmentSequences( List<DataRow> rows ) {
      // Keep track of what deck segments have been updated so they don't get done more than
      // once.
      var updatedGroups = new List<Tuple<int, string, string, string, DataRow>>();

      foreach (var row in rows) {
        var caseId = DataGridHelper.GetCaseId(row);
        var stream = DataGridHelper.GetRowData<string>(row, GridStaticText.COLUMN_STREAM);
        var deckType = DataGridHelper.GetRowData<string>(row, GridStaticText.COLUMN_DECKTYPE);
        var product = DataGridHelper.GetRowData<string>(row, GridStaticText.COLUMN_PRODUCT);
        if (!caseId.HasValue || string.IsNullOrEmpty(stream) || string.IsNullOrEmpty(deckType) || string.IsNullOrEmpty(product)
            || updatedGroups.Any(r => r.Item1 == caseId.Value && r.Item2 == stream && r.Item3 == deckType && r.Item4 == product)) {
          continue;
        }

        updatedGroups.Add(new Tuple<int, string, string, string, DataRow>(caseId.Value, stream, deckType, product, row));
      }

      foreach (var updatedGroup in updatedGroups) {
        var firstRow = GetFirstOrLastDeckSegmentRow(updatedGroup.Item1, updatedGroup.Item2, updatedGroup.Item3, updatedGroup.Item4, updatedGroup.Item5, true /*getFirst*/);
        if (firstRow == null) {
          continue;
        }

        UpdateSubsequentSegmentSequences(firstRow, true /*reset*/);
        UpdateSubsequentSegmentDates(firstRow);
      }
    }

    /// <summary>
    /// Needs a case id and non-empty stream, deck type, product and model; anything missing or
    /// failing gives null.
    /// </summary>
    private DataRow GetFirstOrLastDeckSegmentRow( DataRow row, bool getFirst ) {
      try {
        var rowCaseId = DataGridHelper.GetCaseId(row);
        var rowStream = DataGridHelper.GetRowData<string>(row, GridStaticText.COLUMN_STREAM);
        var rowDeckType = DataGridHelper.GetRowData<string>(row, GridStaticText.COLUMN_DECKTYPE);
        var rowProduct = DataGridHelper.GetRowData<string>(row, GridStaticText.COLUMN_PRODUCT);
        var rowModel = DataGridHelper.GetRowData<string>(row, GridStaticText.COLUMN_MODEL);
        if (rowCaseId.HasValue && !string.IsNullOrEmpty(rowStream) && !string.IsNullOrEmpty(rowDeckType) && !string.IsNullOrEmpty(rowProduct) && !string.IsNullOrEmpty(rowModel)) {
          return GetFirstOrLastDeckSegmentRow(rowCaseId.Value, rowStream, rowDeckType, rowProduct, row, getFirst);
        }
      }
      catch {
      }

      return null;
    }

    /// <summary>
    /// Steps one row toward the start (getFirst) or end and recurses while the neighbour has the
    /// same case, stream, deck type and product and is case-specific; the last row that qualified
    /// is returned. With rows 4, 5, 6 in one chain, starting at 5 with getFirst returns 4.
    /// </summary>
    private DataRow GetFirstOrLastDeckSegmentRow( int rowCaseId, string rowStream, string rowDeckType, string rowProduct, DataRow row, bool getFirst ) {
      try {
        var index = DataGridHelper.GetRowIndex(row);
        if (index < 0) {
          return null;
        }

        if (getFirst) {
          --index;
        }
        else {
          ++index;
        }

        if (index >= 0 && index < row.Table.Rows.Count) {
          var nextRow = row.Table.Rows[index];
          var caseId = DataGridHelper.GetCaseId(nextRow);
          var stream = DataGridHelper.GetRowData<string>(nextRow, GridStaticText.COLUMN_STREAM);
          var deckType = DataGridHelper.GetRowData<string>(nextRow, GridStaticText.COLUMN_DECKTYPE);
          var product = DataGridHelper.GetRowData<string>(nextRow, GridStaticText.COLUMN_PRODUCT);
          var model = DataGridHelper.GetRowData<string>(nextRow, GridStaticText.COLUMN_MODEL);
          if (caseId.HasValue && !string.IsNullOrEmpty(stream) && !string.IsNullOrEmpty(deckType) && !string.IsNullOrEmpty(product) && !string.IsNullOrEmpty(model)) {
            if (caseId.Value == rowCaseId && stream == rowStream && deckType == rowDeckType && product == rowProduct && model == GridStaticText.MODEL_CASESPECIFIC) {
              return GetFirstOrLastDeckSegmentRow(rowCaseId, rowStream, rowDeckType, rowProduct, nextRow, getFirst);
            }
          }
        }
      }
      catch {
      }

      return row;
    }

    /// <summary>
    /// With reset the start row becomes 1; otherwise numbering continues from its existing
    /// sequence, and there is nothing to do when it has none. Following rows matching the start row
    /// get consecutive numbers, so a start at 3 gives 4 and 5 to the next two. AcceptChanges
    /// follows each write.
    /// </summary>
    private void UpdateSubsequentSegmentSequences( DataRow startRow, bool reset = false ) {
      var rowIndex = DataGridHelper.GetRowIndex(startRow);
      if (rowIndex < 0) {
        return;
      }

      var currentSequence = 1;
      var firstSeqValue = DataGridHelper.GetRowValue<int>(startRow, GridStaticText.COLUMN_SEQUENCE);
      if (reset) {
        if (!firstSeqValue.HasValue || firstSeqValue.Value != 1) {
          DataGridHelper.SetRowValue(startRow, GridStaticText.COLUMN_SEQUENCE, currentSequence);
          startRow.AcceptChanges();
        }
      }
      else {
        if (!firstSeqValue.HasValue) {
          return;
        }

        currentSequence = firstSeqValue.Value;
      }

      for (var i = rowIndex + 1; i < startRow.Table.Rows.Count; ++i) {
        ++currentSequence;
        var nextRow = startRow.Table.Rows[i];

        if (!RowIsNextSegment(nextRow, startRow)) {
          break;
        }

        DataGridHelper.SetRowValue(nextRow, GridStaticText.COLUMN_SEQUENCE, currentSequence);
        nextRow.AcceptChanges();
      }
    }

    // Update later dated segments to reflect any change from this segment
    private void UpdateSubsequentSegmentDates( DataRow startRow ) {
      // Each following segment's date is the previous date plus the previous segment's months, so
      // 01/2020 with 12 months gives 01/2021, and 6 months there gives 07/2021. Missing months
      // become 12. An unparseable first date is copied unchanged down the chain, and the row
      // before the first non-matching row gets the cumulative-limit marker as its months.
      var rowIndex = DataGridHelper.GetRowIndex(startRow);
      if (rowIndex < 0)
        return;

      // All subsequest segments up to one with ECL use the same segment months as the start row
      var firstDate = DataGridHelper.GetRowData<string>(startRow, GridStaticText.COLUMN_SEGMENTDATE);
      if (string.IsNullOrEmpty(firstDate)) {
        return;
      }

      var hasFirstDate = false;
      DateTime currentDate;
      if (DateTime.TryParse(firstDate, out currentDate)) {
        hasFirstDate = true;
      }

      var prevRow = startRow;
      var rows = startRow.Table.Rows;
      for (var i = rowIndex + 1; i < rows.Count; ++i) {
        var nextRow = rows[i];

        if (!RowIsNextSegment(nextRow, prevRow)) {
          DataGridHelper.SetRowData(prevRow, GridStaticText.COLUMN_SEGMENTMONTHS, GridStaticText.MODEL_EXPCUMLIMIT);
          return;
        }

        var months = GetSegmentMonths(prevRow);
        if (!months.HasValue) {
          months = 12;
          DataGridHelper.SetRowData(prevRow, GridStaticText.COLUMN_SEGMENTMONTHS, "12");
        }

        if (hasFirstDate) {
          currentDate = currentDate.AddMonths(months.Value);
          DataGridHelper.SetRowData(nextRow, GridStaticText.COLUMN_SEGMENTDATE, currentDate.ToString("MM/yyyy"));
        }
        else {
          DataGridHelper.SetRowData(nextRow, GridStaticText.COLUMN_SEGMENTDATE, firstDate);
        }

        prevRow = nextRow;
      }
    }

    /// <summary>
    /// Null for an empty value, the cumulative-limit marker, or text that isn't an integer.
    /// </summary>
    private int? GetSegmentMonths( DataRow row ) {
      var monthsString = DataGridHelper.GetRowData<string>(row, GridStaticText.COLUMN_SEGMENTMONTHS);
      int num;
      if (!string.IsNullOrEmpty(monthsString) && monthsString != GridStaticText.MODEL_EXPCUMLIMIT && int.TryParse(monthsString, out num)) {
        return num;
      }

      return null;
    }

    /// <summary>
    /// Case name, model and product must be non-empty and equal; unit, stream and deck type treat
    /// empty as equal. A lookup that throws leaves the rows counted as the same chain.
    /// </summary>
    private bool RowIsNextSegment( DataRow nextRow, DataRow currentRow ) {
      if (!IsDeckEditorGrid || nextRow == null || currentRow == null) {
        return false;
      }

      try {
        // Defined: Case Name (exact), Model (exact), Product (exact), Unit, Stream, Deck (empty treated as equal)
        var first = DataGridHelper.GetRowData<string>(nextRow, GridStaticText.COLUMN_CASENAME);
        var second = DataGridHelper.GetRowData<string>(currentRow, GridStaticText.COLUMN_CASENAME);
        if (string.IsNullOrEmpty(first) || first != second) {
          return false;
        }

        first = DataGridHelper.GetRowData<string>(nextRow, GridStaticText.COLUMN_MODEL);
        second = DataGridHelper.GetRowData<string>(currentRow, GridStaticText.COLUMN_MODEL);
        if (string.IsNullOrEmpty(first) || first != second) {
          return false;
        }

        first = DataGridHelper.GetRowData<string>(nextRow, GridStaticText.COLUMN_PRODUCT);
        second = DataGridHelper.GetRowData<string>(currentRow, GridStaticText.COLUMN_PRODUCT);
        if (string.IsNullOrEmpty(first) || first != second) {
          return false;
        }

        first = DataGridHelper.GetRowData<string>(nextRow, GridStaticText.COLUMN_UNITNAME);
        second = DataGridHelper.GetRowData<string>(currentRow, GridStaticText.COLUMN_UNITNAME);
        if (string.IsNullOrEmpty(first)) {
          first = "";
        }
        if (string.IsNullOrEmpty(second)) {
          second = "";
        }
        if (first != second) {
          return false;
        }

        first = DataGridHelper.GetRowData<string>(nextRow, GridStaticText.COLUMN_STREAM);
        second = DataGridHelper.GetRowData<string>(currentRow, GridStaticText.COLUMN_STREAM);
        if (string.IsNullOrEmpty(first)) {
          first = "";
        }
        if (string.IsNullOrEmpty(second)) {
          second = "";
        }
        if (first != second) {
          return false;
        }

        first = DataGridHelper.GetRowData<string>(nextRow, GridStaticText.COLUMN_DECKTYPE);
        second = DataGridHelper.GetRowData<string>(currentRow, GridStaticText.COLUMN_DECKTYPE);
        if (string.IsNullOrEmpty(first)) {
          first = "";
        }
        if (string.IsNullOrEmpty(second)) {
          second = "";
        }
        if (first != second) {
          return false;
        }
      }
      catch {
        // GetRowData with missing columns throws exceptions - unhandled, probably null
      }

      return true;
    }

    /// <summary>
    /// Renumbers the multi-segment static variable this row belongs to, if it has a name and case
    /// id.
    /// </summary>
    private void UpdateStaticVariableSequence( DataRow targetRow ) {
      if (!IsStaticVariablesGrid || targetRow == null) {
        return;
      }

      var varName = DataGridHelper.GetMultiSegStaticVariableRowName(targetRow);
      if (string.IsNullOrEmpty(varName)) {
        return;
      }

      var caseId = DataGridHelper.GetCaseId(targetRow);
      if (!caseId.HasValue) {
        return;
      }

      UpdateStaticVariableSequence(caseId.Value, varName);
    }

    /// <summary>
    /// Renumbers the variable's rows 1..n in row order. The first parseable date anchors the chain
    /// and each later row's date is the previous date plus the previous row's months, so 01/15/2020
    /// with 6 months, then 3 months, gives 07/15/2020 and 10/15/2020. The last row gets the
    /// cumulative-limit marker; invalid months elsewhere get the default.
    /// </summary>
    private void UpdateStaticVariableSequence( int caseId, string varName ) {
      if (caseId <= 0 || string.IsNullOrEmpty(varName)) {
        return;
      }

      var rows = GetRowsWithMatchingStaticVariable(caseId, GridStaticText.MODELTYPE_MULTISEG, varName.Trim());
      if (rows is null || !rows.DataRows.Any()) {
        return;
      }

      var rowsToResequence = new List<DataRow>();
      foreach (var item in rows.DataRows) {
        var row = item.Value.Row;
        if (row == null)
          continue;

        RecordStatus? rs = DataGridHelper.GetRecordStatus(row);
        if (rs == null || rs.Value == RecordStatus.Delete)
          continue;

        rowsToResequence.Add(row);
      }

      if (!rowsToResequence.Any()) {
        return;
      }

      var seqNo = 1;
      DateTime? currentDate = null;
      var monthsPerSeg = 0;
      var totalRows = rowsToResequence.Count;
      foreach (var row in rowsToResequence) {
        DataGridHelper.SetRowValue(row, GridStaticText.COLUMN_SEQUENCE, seqNo);

        if (!currentDate.HasValue) {
          var dateValueString = DataGridHelper.GetRowData<string>(row, GridStaticText.COLUMN_DATE);
          if (!string.IsNullOrEmpty(dateValueString) && DateTime.TryParse(dateValueString, out var pDate)) {
            currentDate = pDate;
          }
        }
        else if (monthsPerSeg > 0) {
          currentDate = currentDate.Value.AddMonths(monthsPerSeg);
          DataGridHelper.SetRowData(row, GridStaticText.COLUMN_DATE, currentDate.Value.ToString("MM/dd/yyyy"));
        }

        var monthsValueString = DataGridHelper.GetRowData<string>(row, GridStaticText.COLUMN_MONTHS);
        if (seqNo == totalRows) {
          DataGridHelper.SetRowData(row, GridStaticText.COLUMN_MONTHS, GridStaticText.MODEL_EXPCUMLIMIT);
        }
        else {
          var valid = false;
          if (!string.IsNullOrEmpty(monthsValueString) && int.TryParse(monthsValueString, out var months)) {
            valid = true;
            monthsPerSeg = months;
          }

          if (!valid) {
            monthsValueString = GridStaticText.MONTHSPERSECVALUE_DEFAULT;
            monthsPerSeg = GridStaticText.MONTHSPERSECVALUE_DEFAULT_INT;
          }

          DataGridHelper.SetRowData(row, GridStaticText.COLUMN_MONTHS, monthsValueString);
        }

        ++seqNo;
      }
    }

    /// <summary>
    /// Any selected cell or record, or an active cell or record, counts as a selection.
    /// </summary>
    private static bool DataGridHasSelection( DataPresenterBase presenter ) {
      return presenter != null
             && (presenter.SelectedItems.Cells.Count > 0
                 || presenter.SelectedItems.Records.Count > 0
                 || presenter.ActiveCell != null
                 || presenter.ActiveRecord != null);
    }

    /// <summary>
    /// Accepts the grid's own clipboard format, plain text or CSV.
    /// </summary>
    private static bool ClipboardHasRelevantData() {
      return Clipboard.ContainsData(DataGridClipboardData.DataGridClipboardDataType)
             || Clipboard.ContainsData(DataFormats.Text)
             || Clipboard.ContainsData(DataFormats.CommaSeparatedValue);
    }

    /// <summary>
    /// Returns the row it is given, so callers comparing the result with their row see them as
    /// equal.
    /// </summary>
    private DataRow GetModelRow( DataRow dataRow ) {
      return dataRow;
    }

    /// <summary>
    /// Clamps an out-of-range index: with 10 rows, -1 for Above gives row 0, -1 for Below gives row
    /// 9, and 15 either way gives row 9. No table, no rows or an error give null.
    /// </summary>
    private DataRow GetModelRowAtIndex( int dataGridRowIndex, GridAddRowPositionEnum position ) {
      try {
        if (TableData == null || TableData.Table.Rows.Count == 0) {
          return null;
        }

        if (dataGridRowIndex < 0 || dataGridRowIndex >= TableData.Table.Rows.Count) {
          // If there is no selected row then select the first or last row
          if (dataGridRowIndex < 0 && position == GridAddRowPositionEnum.Above) {
            dataGridRowIndex = 0;
          }
          else {
            dataGridRowIndex = TableData.Table.Rows.Count - 1;
          }
        }

        return GetModelRow(TableData.Table.Rows[dataGridRowIndex]);
      }
      catch {
      }

      return null;
    }

    /// <summary>
    /// Builds one target per selected row with a positive case id, holding its case name and, if
    /// requested, its date. An empty selection defaults to the top row for Above or the bottom row
    /// for Below. The record's index is preferred when it differs from the table index. Monthly
    /// history keeps one target per case, moved to the case's first or last contiguous row; deck
    /// grids keep the first or last target per case.
    /// </summary>
    private List<DataRowInfo> GetInsertionRows( SortedRowData selectedRows, GridAddRowPositionEnum position, bool includeDate ) {
      if ((selectedRows == null || !selectedRows.Any()) && TableData.Table.Rows.Count > 0) {
        // if no rows are selected, default to the top or last row
        selectedRows.AddRowData(TableData.Table.Rows[position == GridAddRowPositionEnum.Above ? 0 : TableData.Table.Rows.Count - 1]);
      }

      var list = new List<DataRowInfo>();
      foreach (var item in selectedRows) {
        var row = item.DataRow;
        if (row == null && item.DataItem is DataRowView) {
          row = ((DataRowView)item.DataItem).Row;
        }

        if (row == null)
          continue;
        var rowIndex = DataGridHelper.GetRowIndex(row);
        if (item.Record != null && item.Record.Index != rowIndex)
          rowIndex = item.Record.Index;

        var caseId = DataGridHelper.GetCaseId(row);
        if (!caseId.HasValue || caseId.Value <= 0)
          continue;

        if (GridEditorType == GridOptions.MonthlyHist) {
          if (list.Any(r => r.CaseId == caseId))
            continue;

          var rowCaseId = caseId.Value;
          switch (position) {
            case GridAddRowPositionEnum.Above:
            for (var x = rowIndex - 1; x >= 0; x--) {
              var itemRow = GetDataRow(x);
              var rowCaseId1 = DataGridHelper.GetCaseId(itemRow);
              if (!rowCaseId1.HasValue || rowCaseId1.Value != rowCaseId)
                break;

              row = itemRow;
            }

            break;
            case GridAddRowPositionEnum.Below:
            for (var x = rowIndex + 1; x < TableData.Table.Rows.Count; x++) {
              var itemRow = GetDataRow(x);
              var rowCaseId1 = DataGridHelper.GetCaseId(itemRow);
              if (!rowCaseId1.HasValue || rowCaseId1.Value != rowCaseId)
                break;

              row = itemRow;
            }

            break;
          }
        }

        if (row == null)
          continue;
        {
          var caseName = DataGridHelper.GetCaseName(row, GridEditorType == GridOptions.GeneralInfo);
          var rowDate = includeDate ? DataGridHelper.GetDate(row, GridStaticText.COLUMN_DATE) : null;
          list.Add(new DataRowInfo(row, caseId.Value, caseName, rowDate));
        }
      }

      if (IsDeckEditorGrid && list.Count > 1) {
        // The deck editor only supports one row per case since deck segments
        // don't have a spot for the model name.
        list = list.GroupBy(r => r.CaseId).Select(g => position == GridAddRowPositionEnum.Above ? g.First() : g.Last()).ToList();
      }
      return list;
    }

    /// <summary>
    /// Rows already filled by a paste stop counting as filler rows.
    /// </summary>
    public bool IsFillerRow( DataRow row ) {
      if (_filledFillerRows != null && _filledFillerRows.Contains(row))
        return false;

      return DataGridHelper.IsFillerRow(row);
    }

    /// <summary>
    /// Adds the row once; repeated calls for the same row change nothing.
    /// </summary>
    public void FillerRowIsFilled( DataRow row ) {
      if (_filledFillerRows == null) {
        _filledFillerRows = new List<DataRow> { row };
        return;
      }

      if (!_filledFillerRows.Any(r => r == row))
        _filledFillerRows.Add(row);
    }

    /// <summary>
    /// Carries a target row with its case data for paste placement. RowIndex is recomputed on every
    /// read, so it stays correct after inserts move the row; Position is used only while matching
    /// dates.
    /// </summary>
    public class DataRowInfo {
      public DataRowInfo( DataRow row, int caseId = -1, string caseName = null, DateTime? date = null ) {
        Row = row;
        CaseId = caseId;
        CaseName = caseName;
        Date = date;
      }

      public DataRow Row { get; set; }
      public int RowIndex => DataGridHelper.GetRowIndex(Row);

      public int CaseId { get; set; }

      public string CaseName { get; set; }

      public DateTime? Date { get; set; }

      public GridAddRowPositionEnum? Position { get; set; }
    }

    /// <summary>
    /// Case rows keyed by row index in ascending order. SortedList.Add throws on a duplicate key,
    /// so each row is added once.
    /// </summary>
    public class SortedDataRows {
      public SortedDataRows() {
        DataRows = new SortedList<int, DataRowInfo>();
      }

      public void Add( DataRow row ) {
        var info = new DataRowInfo(row);
        DataRows.Add(info.RowIndex, info);
      }

      /// <summary>
      /// Rebuilds the list because an insert shifts later row indexes: with rows at 3, 4 and 5, a
      /// row inserted at 4 moves the old 4 and 5 to 5 and 6, and every key is recomputed. Stored
      /// positions are cleared.
      /// </summary>
      public DataRowInfo Insert( DataRow row ) {
        var sourceList = DataRows.Values.ToList();
        var info = new DataRowInfo(row);
        sourceList.Add(info);
        DataRows.Clear();
        foreach (var item in sourceList) {
          item.Position = null;
          DataRows.Add(item.RowIndex, item);
        }

        return info;
      }

      public bool IsEmpty() {
        return !DataRows.Any();
      }

      public SortedList<int, DataRowInfo> DataRows { get; }
    }
  }
}
