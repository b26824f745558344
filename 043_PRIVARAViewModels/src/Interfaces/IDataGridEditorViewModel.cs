/*
 * Extends the basic grid editor contract with adding and deleting rows and with clipboard handling
 * for an Infragistics data presenter. For copying, FilterCopiedData and DataCopiedToClipboard
 * receive the clipboard data. FilterPasteData builds filtered paste data from the clipboard
 * contents, the sorted selected rows and an optional insert position. AssignInsertPasteAction
 * registers an action that takes such an optional position.
 */
using Infragistics.Windows.DataPresenter;
using System;
using System.Collections.Generic;
using PRIVARA.GlobalEditor;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels.Interfaces
{
    public interface IDataGridEditorViewModel : IBasicDataGridEditorViewModel
    {
        GridOptions GridEditorType { get; }
        bool AddRow(Int32 rowIndex, GridAddRowPositionEnum addRowPosition);
        bool DeleteRow(DataPresenterBase presenter, List<object> rowsToDelete, Boolean showPrompt);
        void AssignInsertPasteAction(Action<GridAddRowPositionEnum?> action);
        void FilterCopiedData(DataGridClipboardData clipboardData, Boolean includeHeaders);
        FilteredPasteData FilterPasteData(DataGridClipboardData clipboardData, SortedRowData selectedRows, GridAddRowPositionEnum? addRowPosition);
        void DataCopiedToClipboard(DataGridClipboardData clipboardData, DataPresenterBase dataPresenter);
    }
}
