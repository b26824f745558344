// Stands in for the Infragistics WPF v21.2 DataPresenter library: event arguments.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.Editors;

namespace Infragistics.Windows.DataPresenter
{
    public enum ClipboardOperation { Copy, Cut, Paste, ClearContents, Undo, Redo }
    public enum ClipboardErrorAction { Continue, Stop, Revert, ClearCellAndContinue }
    public enum FieldPositionChangeReason { Moved, Fixed, Unfixed, Hidden, Displayed }

    /// <summary>One past value of a cell, as kept for DataValueChanged.</summary>
    public class DataValueInfo
    {
        public DataValueInfo(object value, DateTime timeStamp)
        {
            Value = value;
            TimeStamp = timeStamp;
        }

        public object Value { get; }
        public DateTime TimeStamp { get; }
    }

    /// <summary>A value being copied to the clipboard; may be replaced by a display text.</summary>
    public class CellValueHolder
    {
        public CellValueHolder(object value, bool isDisplayText)
        {
            Value = value;
            IsDisplayText = isDisplayText;
        }

        public object Value { get; set; }
        public bool IsDisplayText { get; set; }
    }

    /// <summary>The field chooser: a list of the fields of a grid whose visibility the user toggles.</summary>
    public class FieldChooser : System.Windows.Controls.Control
    {
        static FieldChooser()
        {
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(FieldChooser), new System.Windows.Input.CommandBinding(
                FieldChooserCommands.ToggleVisibility,
                (s, e) => { if (e.Parameter is FieldChooserEntry entry) entry.ToggleVisibility(); },
                (s, e) => e.CanExecute = e.Parameter is FieldChooserEntry entry && entry.Field != null));
        }

        public DataPresenterBase DataPresenter { get; internal set; }

        /// <summary>One entry per field of the grid's layouts.</summary>
        public IEnumerable<FieldChooserEntry> Entries
        {
            // The stub lists the fields of every field layout at once, hidden ones included, and
            // builds fresh entries on each read. The library's field chooser shows the fields of
            // one current field layout at a time.
            get
            {
                if (DataPresenter == null) yield break;
                foreach (FieldLayout layout in DataPresenter.FieldLayouts)
                    foreach (Field item in layout.Fields)
                        yield return new FieldChooserEntry(item);
            }
        }
    }

    /// <summary>A field as listed in the field chooser.</summary>
    public class FieldChooserEntry
    {
        public FieldChooserEntry(FieldItem field) { Field = field; }

        public FieldItem Field { get; }

        public bool IsVisible => Field?.Visibility == Visibility.Visible;

        internal void ToggleVisibility() => Field.Visibility = IsVisible ? Visibility.Collapsed : Visibility.Visible;
    }

    public static class FieldChooserCommands
    {
        public static readonly System.Windows.Input.RoutedCommand ToggleVisibility = new System.Windows.Input.RoutedCommand("ToggleVisibility", typeof(FieldChooserCommands));
    }
}

namespace Infragistics.Windows.DataPresenter.Events
{
    public class EditModeStartingEventArgs : CancelableRoutedEventArgs
    {
        public EditModeStartingEventArgs(Cell cell, ValueEditor editor) { Cell = cell; Editor = editor; }
        public Cell Cell { get; }
        public ValueEditor Editor { get; }
    }

    public class EditModeStartedEventArgs : RoutedEventArgs
    {
        public EditModeStartedEventArgs(Cell cell, ValueEditor editor) { Cell = cell; Editor = editor; }
        public Cell Cell { get; }
        public ValueEditor Editor { get; }
    }

    public class EditModeEndingEventArgs : CancelableRoutedEventArgs
    {
        public EditModeEndingEventArgs(Cell cell, ValueEditor editor, bool acceptChanges, bool force) { Cell = cell; Editor = editor; AcceptChanges = acceptChanges; Force = force; Reason = acceptChanges ? EditModeEndingReason.UserAccept : EditModeEndingReason.UserCancel; }
        public EditModeEndingReason Reason { get; }
        public Cell Cell { get; }
        public ValueEditor Editor { get; }
        public bool AcceptChanges { get; set; }
        public bool Force { get; }
    }

    public class EditModeEndedEventArgs : RoutedEventArgs
    {
        public EditModeEndedEventArgs(Cell cell, ValueEditor editor, bool changesAccepted) { Cell = cell; Editor = editor; ChangesAccepted = changesAccepted; }
        public Cell Cell { get; }
        public ValueEditor Editor { get; }
        public bool ChangesAccepted { get; }
    }

    public class EditModeValidationErrorEventArgs : RoutedEventArgs
    {
        public EditModeValidationErrorEventArgs(Cell cell, ValueEditor editor, Exception exception, string errorMessage) { Cell = cell; Editor = editor; Exception = exception; ErrorMessage = errorMessage; }
        public Cell Cell { get; }
        public ValueEditor Editor { get; }
        public Exception Exception { get; }
        public string ErrorMessage { get; set; }
        public InvalidValueBehavior InvalidValueBehavior { get; set; }
    }

    public class CellChangedEventArgs : RoutedEventArgs
    {
        public CellChangedEventArgs(Cell cell, ValueEditor editor) { Cell = cell; Editor = editor; }
        public Cell Cell { get; }
        public ValueEditor Editor { get; }
    }

    public class CellActivatingEventArgs : CancelableRoutedEventArgs
    {
        public CellActivatingEventArgs(Cell cell) { Cell = cell; }
        public Cell Cell { get; }
    }

    public class CellActivatedEventArgs : RoutedEventArgs
    {
        public CellActivatedEventArgs(Cell cell) { Cell = cell; }
        public Cell Cell { get; }
    }

    public class CellDeactivatingEventArgs : CancelableRoutedEventArgs
    {
        public CellDeactivatingEventArgs(Cell cell) { Cell = cell; }
        public Cell Cell { get; }
    }

    public class RecordActivatingEventArgs : CancelableRoutedEventArgs
    {
        public RecordActivatingEventArgs(Record record) { Record = record; }
        public Record Record { get; }
    }

    public class RecordActivatedEventArgs : RoutedEventArgs
    {
        public RecordActivatedEventArgs(Record record) { Record = record; }
        public Record Record { get; }
    }

    public class InitializeRecordEventArgs : RoutedEventArgs
    {
        public InitializeRecordEventArgs(Record record, bool reInitialize) { Record = record; ReInitialize = reInitialize; }
        public Record Record { get; }
        public bool ReInitialize { get; }
    }

    public class InitializeCellValuePresenterEventArgs : RoutedEventArgs
    {
        public InitializeCellValuePresenterEventArgs(CellValuePresenter cellValuePresenter, bool reInitialize) { CellValuePresenter = cellValuePresenter; ReInitialize = reInitialize; }
        public CellValuePresenter CellValuePresenter { get; }
        public bool ReInitialize { get; }
    }

    public class AssigningFieldLayoutToItemEventArgs : RoutedEventArgs
    {
        public AssigningFieldLayoutToItemEventArgs(object item, IEnumerable<FieldLayout> availableFieldLayouts, ExpandableFieldRecord parentExpandableFieldRecord, FieldLayout fieldLayout)
        {
            Item = item;
            AvailableFieldLayouts = availableFieldLayouts;
            ParentExpandableFieldRecord = parentExpandableFieldRecord;
            FieldLayout = fieldLayout;
        }

        public object Item { get; }
        public IEnumerable<FieldLayout> AvailableFieldLayouts { get; }
        public ExpandableFieldRecord ParentExpandableFieldRecord { get; }
        public FieldLayout FieldLayout { get; set; }
    }

    public class FieldLayoutInitializingEventArgs : RoutedEventArgs
    {
        public FieldLayoutInitializingEventArgs(FieldLayout fieldLayout) { FieldLayout = fieldLayout; }
        public FieldLayout FieldLayout { get; }
    }

    public class FieldLayoutInitializedEventArgs : RoutedEventArgs
    {
        public FieldLayoutInitializedEventArgs(FieldLayout fieldLayout) { FieldLayout = fieldLayout; }
        public FieldLayout FieldLayout { get; }
    }

    public class RecordExpandingEventArgs : CancelableRoutedEventArgs
    {
        public RecordExpandingEventArgs(Record record) { Record = record; }
        public Record Record { get; }
    }

    public class RecordExpandedEventArgs : RoutedEventArgs
    {
        public RecordExpandedEventArgs(Record record) { Record = record; }
        public Record Record { get; }
    }

    public class RecordCollapsingEventArgs : CancelableRoutedEventArgs
    {
        public RecordCollapsingEventArgs(Record record) { Record = record; }
        public Record Record { get; }
    }

    public class RecordCollapsedEventArgs : RoutedEventArgs
    {
        public RecordCollapsedEventArgs(Record record) { Record = record; }
        public Record Record { get; }
    }

    public class RecordsInViewChangedEventArgs : RoutedEventArgs
    {
    }

    public class RecordsDeletingEventArgs : CancelableRoutedEventArgs
    {
        public RecordsDeletingEventArgs(IList<DataRecord> records) { Records = new ReadOnlyCollection<DataRecord>(records); }
        public ReadOnlyCollection<DataRecord> Records { get; }
        public bool DisplayPromptMessage { get; set; } = true;
    }

    public class RecordsDeletedEventArgs : RoutedEventArgs
    {
    }

    public class SelectedItemsChangingEventArgs : CancelableRoutedEventArgs
    {
        public SelectedItemsChangingEventArgs(Type type, SelectedItemHolder newSelection) { Type = type; NewSelection = newSelection; }
        public Type Type { get; }
        public SelectedItemHolder NewSelection { get; }
    }

    public class SelectedItemsChangedEventArgs : RoutedEventArgs
    {
        public SelectedItemsChangedEventArgs(Type type) { Type = type; }
        public Type Type { get; }
    }

    public class SortingEventArgs : CancelableRoutedEventArgs
    {
        public SortingEventArgs(Field field, bool clearExistingSortOrder) { Field = field; ClearExistingSortOrder = clearExistingSortOrder; }
        public Field Field { get; }
        public bool ClearExistingSortOrder { get; }
    }

    public class SortedEventArgs : RoutedEventArgs
    {
        public SortedEventArgs(Field field) { Field = field; }
        public Field Field { get; }
    }

    public class FieldPositionChangingEventArgs : CancelableRoutedEventArgs
    {
        public FieldPositionChangingEventArgs(Field field, FieldPositionChangeReason changeReason) { Field = field; ChangeReason = changeReason; }
        public Field Field { get; }
        public FieldPositionChangeReason ChangeReason { get; }
    }

    public class FieldPositionChangedEventArgs : RoutedEventArgs
    {
        public FieldPositionChangedEventArgs(Field field, FieldPositionChangeReason changeReason) { Field = field; ChangeReason = changeReason; }
        public Field Field { get; }
        public FieldPositionChangeReason ChangeReason { get; }
    }

    public class FieldChooserOpeningEventArgs : RoutedEventArgs
    {
        public FieldChooserOpeningEventArgs(FieldChooser fieldChooser, Infragistics.Windows.Controls.ToolWindow toolWindow) { FieldChooser = fieldChooser; ToolWindow = toolWindow; }
        public FieldChooser FieldChooser { get; }
        public Infragistics.Windows.Controls.ToolWindow ToolWindow { get; }
    }

    public class DataValueChangedEventArgs : RoutedEventArgs
    {
        public DataValueChangedEventArgs(DataRecord record, Field field, IList<DataValueInfo> valueHistory) { Record = record; Field = field; ValueHistory = valueHistory; }
        public DataRecord Record { get; }
        public Field Field { get; }
        public Cell Cell => Record.Cells[Field];
        public IList<DataValueInfo> ValueHistory { get; }
    }

    public class ClipboardCopyingEventArgs : CancelableRoutedEventArgs
    {
        private readonly IList<Record> records;
        private readonly IList<Field> fields;

        public ClipboardCopyingEventArgs(IList<Record> records, IList<Field> fields, CellValueHolder[,] values)
        {
            this.records = records;
            this.fields = fields;
            Values = values;
        }

        public CellValueHolder[,] Values { get; }
        public int RecordCount => records.Count;
        public int FieldCount => fields.Count;
        public DataRecord GetSourceRecord(int index) => records[index] as DataRecord;
        public int GetSourceFieldIndex(Field field) => fields.IndexOf(field);
    }

    public class ClipboardOperationErrorEventArgs : RoutedEventArgs
    {
        public ClipboardOperationErrorEventArgs(ClipboardOperation operation, Cell cell, string message, Exception exception)
        {
            Operation = operation;
            Cell = cell;
            Message = message;
            Exception = exception;
        }

        public ClipboardOperation Operation { get; }
        public Cell Cell { get; }
        public string Message { get; set; }
        public Exception Exception { get; }
        public ClipboardErrorAction Action { get; set; } = ClipboardErrorAction.Stop;
        public bool DisplayErrorMessage { get; set; } = true;
    }
}
