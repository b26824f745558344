// Stands in for the Infragistics WPF v21.2 DataPresenter library: editing and the commands of the grid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;

namespace Infragistics.Windows.DataPresenter
{
    public abstract partial class DataPresenterBase
    {
        #region Editing

        /// <summary>Puts the active cell in edit mode through its presenter's editor (the presenter is made when none is shown); once laid out, the editor's focus site takes the keyboard.</summary>
        private bool StartEditMode(Cell cell)
        {
            if (cell == null) return false;
            if (ActiveCell != cell) ActiveCell = cell;
            if (ActiveCell != cell) return false;
            if (IsInEditMode) return true;
            if (!cell.Field.AllowEditResolved || cell.Field.BindingType == BindingType.PassThru) return false;
            CellValuePresenter presenter = GetCellPresenter(cell) ?? new CellValuePresenter { Cell = cell };
            ValueEditor editor = presenter.Editor;
            if (Raise(new EditModeStartingEventArgs(cell, editor), EditModeStartingEvent).Cancel) return false;
            editor.Value = cell.Value;
            editor.ValueChanged += OnActiveEditorValueChanged;
            if (!editor.StartEditMode())
            {
                editor.ValueChanged -= OnActiveEditorValueChanged;
                return false;
            }
            IsInEditMode = true;
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() =>
            {
                if (editor.IsInEditMode) (editor.Template?.FindName("PART_FocusSite", editor) as UIElement)?.Focus();
            }));
            Raise(new EditModeStartedEventArgs(cell, editor), EditModeStartedEvent);
            return true;
        }

        /// <summary>Commits a value picked in a cell's editor outside edit mode as an edit of the cell: edit mode starts at the cell's value (EditModeStarting may refuse), takes the pick and ends accepting it; a refused edit shows the cell's value again.</summary>
        internal void CommitPick(Cell cell, ValueEditor editor)
        {
            object picked = editor.Value;
            if (Equals(cell.Value, picked)) return;
            if (!StartEditMode(cell))
            {
                editor.Value = cell.Value;
                return;
            }
            editor.Value = picked;
            EndEditMode(true, false);
        }

        private void OnActiveEditorValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (IsInEditMode && activeCell != null)
                Raise(new CellChangedEventArgs(activeCell, sender as ValueEditor), CellChangedEvent);
        }

        /// <summary>Leaves edit mode; with <paramref name="acceptChanges"/> the editor's value is written to the cell.</summary>
        private bool EndEditMode(bool acceptChanges, bool force)
        {
            Cell cell = activeCell;
            if (!IsInEditMode || cell == null) return false;
            CellValuePresenter presenter = GetCellPresenter(cell);
            ValueEditor editor = presenter?.Editor;
            var ending = Raise(new EditModeEndingEventArgs(cell, editor, acceptChanges, force), EditModeEndingEvent);
            if (ending.Cancel && !force) return false;
            bool accept = ending.AcceptChanges;
            if (editor != null)
            {
                editor.ValueChanged -= OnActiveEditorValueChanged;
                editor.EndEditMode(accept, true);
                if (accept && editor.IsValueValid && !Equals(cell.Value, editor.Value) && !cell.Record.SetCellValue(cell.Field, editor.Value))
                    editor.Value = cell.Value;
            }
            IsInEditMode = false;
            if (presenter != null && presenter.Parent == null && presenter.IsTransient)
                presenter.Cell = null;
            Raise(new EditModeEndedEventArgs(cell, editor, accept), EditModeEndedEvent);
            return true;
        }

        #endregion

        #region Commands

        private bool CanExecuteCommand(RoutedCommand command)
        {
            if (command == DataPresenterCommands.StartEditMode) return activeCell != null && !IsInEditMode;
            if (command == DataPresenterCommands.EndEditModeAndAcceptChanges || command == DataPresenterCommands.EndEditModeAndDiscardChanges || command == DataPresenterCommands.EndEditModeAndCommitRecord) return IsInEditMode;
            if (command == DataPresenterCommands.DeleteSelectedDataRecords) return SelectedItems.Records.OfType<DataRecord>().Any();
            return true;
        }

        public bool ExecuteCommand(RoutedCommand command) => ExecuteCommand(command, null);

        /// <summary>Runs one of the DataPresenterCommands, raising ExecutingCommand (which may cancel) and ExecutedCommand.</summary>
        public bool ExecuteCommand(RoutedCommand command, object commandParameter)
        {
            if (command == null) throw new ArgumentNullException(nameof(command));
            if (Raise(new ExecutingCommandEventArgs(command, commandParameter), ExecutingCommandEvent).Cancel) return false;
            bool done = ExecuteCommandCore(command, commandParameter);
            if (done) Raise(new ExecutedCommandEventArgs(command, commandParameter), ExecutedCommandEvent);
            return done;
        }

        private bool ExecuteCommandCore(RoutedCommand command, object parameter)
        {
            Record[] view = GetRecordsShown();
            Record current = activeRecord;
            int index = current == null ? -1 : Array.IndexOf(view, current);

            if (command == DataPresenterCommands.StartEditMode) return StartEditMode(parameter as Cell ?? activeCell);
            if (command == DataPresenterCommands.EndEditModeAndAcceptChanges) return EndEditMode(true, false);
            if (command == DataPresenterCommands.EndEditModeAndDiscardChanges) return EndEditMode(false, true);
            if (command == DataPresenterCommands.EndEditModeAndCommitRecord)
            {
                bool ended = !IsInEditMode || EndEditMode(true, false);
                return (activeRecord as DataRecord)?.Update() == true && ended;
            }
            if (command == DataPresenterCommands.CommitChangesToActiveRecord) return (activeRecord as DataRecord)?.Update() == true;
            if (command == DataPresenterCommands.ClearAllSelected) { SelectedItems.Clear(); return true; }
            if (command == DataPresenterCommands.DeleteSelectedDataRecords) return DeleteSelectedDataRecords();
            if (command == DataPresenterCommands.ExpandRecord) return SetExpanded(parameter as Record ?? current, true);
            if (command == DataPresenterCommands.CollapseRecord) return SetExpanded(parameter as Record ?? current, false);
            if (command == DataPresenterCommands.ToggleRecordIsExpanded)
            {
                Record record = parameter as Record ?? current;
                return record != null && SetExpanded(record, !record.IsExpanded);
            }
            if (command == DataPresenterCommands.Copy) return CopySelection();
            if (command == DataPresenterCommands.Paste) return Paste();

            int page = Math.Max(1, (int)panel.ViewportHeight);
            int firstShown = Math.Min((int)panel.VerticalOffset, Math.Max(0, view.Length - 1));
            if (command == DataPresenterCommands.RecordFirstOverall) return ActivateRecordAt(view, 0);
            if (command == DataPresenterCommands.RecordLastOverall) return ActivateRecordAt(view, view.Length - 1);
            if (command == DataPresenterCommands.RecordFirstDisplayed) return ActivateRecordAt(view, firstShown);
            if (command == DataPresenterCommands.RecordLastDisplayed) return ActivateRecordAt(view, Math.Min(view.Length - 1, firstShown + page - 1));
            if (command == DataPresenterCommands.RecordNext) return ActivateRecordAt(view, index + 1);
            if (command == DataPresenterCommands.RecordPrevious) return ActivateRecordAt(view, index - 1);
            if (command == DataPresenterCommands.RecordPageBelow) return ActivateRecordAt(view, Math.Min(view.Length - 1, index + page));
            if (command == DataPresenterCommands.RecordPageAbove) return ActivateRecordAt(view, Math.Max(0, index - page));

            if (command == DataPresenterCommands.CellAbove) return MoveCellVertically(view, index, -1);
            if (command == DataPresenterCommands.CellBelow) return MoveCellVertically(view, index, 1);
            if (command == DataPresenterCommands.CellLeft || command == DataPresenterCommands.CellPreviousByTab) return MoveCellHorizontally(view, index, -1, command == DataPresenterCommands.CellPreviousByTab);
            if (command == DataPresenterCommands.CellRight || command == DataPresenterCommands.CellNextByTab) return MoveCellHorizontally(view, index, 1, command == DataPresenterCommands.CellNextByTab);
            if (command == DataPresenterCommands.CellFirstOverall)
            {
                DataRecord first = view.OfType<DataRecord>().FirstOrDefault();
                Field field = first == null ? null : VisibleFields(first).FirstOrDefault();
                if (field == null) return false;
                ActiveCell = first.Cells[field];
                return ActiveCell == first.Cells[field];
            }
            return false;
        }

        private static List<Field> VisibleFields(DataRecord record) => VisibleFields(record.FieldLayout);

        /// <summary>The fields shown as cells: visible ones that are not expandable (those show as child records).</summary>
        private static List<Field> VisibleFields(FieldLayout layout) => layout?.Fields.Where(f => f.Visibility == Visibility.Visible && !f.IsExpandableResolved).ToList() ?? new List<Field>();

        private bool SetExpanded(Record record, bool expanded)
        {
            if (record == null) return false;
            record.IsExpanded = expanded;
            return record.IsExpanded == expanded;
        }

        private bool ActivateRecordAt(Record[] view, int index)
        {
            if (index < 0 || index >= view.Length) return false;
            Record target = view[index];
            if (activeCell != null && target is DataRecord dr && dr.FieldLayout == activeCell.Record.FieldLayout)
                ActiveCell = dr.Cells[activeCell.Field];
            else
                ActiveRecord = target;
            BringRecordIntoView(target);
            return activeRecord == target;
        }

        private bool MoveCellVertically(Record[] view, int index, int step)
        {
            if (activeCell == null) return ActivateRecordAt(view, index + step);
            for (int i = index + step; i >= 0 && i < view.Length; i += step)
            {
                if (view[i] is DataRecord dr && dr.FieldLayout == activeCell.Record.FieldLayout)
                {
                    Cell target = dr.Cells[activeCell.Field];
                    ActiveCell = target;
                    BringRecordIntoView(dr);
                    return activeCell == target;
                }
            }
            return false;
        }

        private bool MoveCellHorizontally(Record[] view, int index, int step, bool wrap)
        {
            if (activeCell == null) return false;
            DataRecord record = activeCell.Record;
            List<Field> fields = VisibleFields(record);
            int fieldIndex = fields.IndexOf(activeCell.Field) + step;
            if (fieldIndex >= 0 && fieldIndex < fields.Count)
            {
                Cell target = record.Cells[fields[fieldIndex]];
                ActiveCell = target;
                return activeCell == target;
            }
            if (!wrap) return false;
            for (int i = index + step; i >= 0 && i < view.Length; i += step)
            {
                if (view[i] is DataRecord dr)
                {
                    List<Field> next = VisibleFields(dr);
                    if (next.Count == 0) continue;
                    Cell target = dr.Cells[step > 0 ? next[0] : next[next.Count - 1]];
                    ActiveCell = target;
                    BringRecordIntoView(dr);
                    return activeCell == target;
                }
            }
            return false;
        }

        /// <summary>Removes the selected data records' items from the data source (an IList), after RecordsDeleting; items no longer in the source (a handler reloaded it) are skipped.</summary>
        private bool DeleteSelectedDataRecords()
        {
            List<DataRecord> records = SelectedItems.Records.OfType<DataRecord>().Where(r => r.FieldLayout == null || r.FieldLayout.AllowDeleteResolved).ToList();
            if (records.Count == 0) return false;
            var deleting = Raise(new RecordsDeletingEventArgs(records), RecordsDeletingEvent);
            if (deleting.Cancel) return false;
            if (deleting.DisplayPromptMessage && MessageBox.Show("Delete the selected records?", "Delete", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                return false;
            SelectedItems.Records.Clear();
            foreach (DataRecord record in records)
            {
                if (record.ParentCollection?.SourceItems is IList list && !list.IsReadOnly && !list.IsFixedSize && list.Contains(record.DataItem))
                    list.Remove(record.DataItem);
            }
            foreach (RecordCollection collection in records.Select(r => r.ParentCollection).OfType<RecordCollection>().Distinct())
                if (!(collection.SourceItems is INotifyCollectionChanged))
                    collection.Rebuild();
            Raise(new RecordsDeletedEventArgs(), RecordsDeletedEvent);
            return true;
        }

        /// <summary>Copies the selected cells (or the selected records' visible cells) as tab separated text.</summary>
        private bool CopySelection()
        {
            List<Record> records;
            List<Field> fields;
            if (SelectedItems.Cells.Count > 0)
            {
                records = SelectedItems.Cells.Select(c => (Record)c.Record).Distinct().ToList();
                fields = SelectedItems.Cells.Select(c => c.Field).Distinct().ToList();
            }
            else
            {
                records = SelectedItems.Records.OfType<DataRecord>().Cast<Record>().ToList();
                fields = records.Cast<DataRecord>().SelectMany(VisibleFields).Distinct().ToList();
            }
            if (records.Count == 0 || fields.Count == 0) return false;
            var values = new CellValueHolder[records.Count, fields.Count];
            for (int r = 0; r < records.Count; r++)
                for (int f = 0; f < fields.Count; f++)
                    values[r, f] = new CellValueHolder(((DataRecord)records[r]).FieldLayout.Fields.Contains(fields[f]) ? ((DataRecord)records[r]).GetCellValue(fields[f]) : null, false);
            if (Raise(new ClipboardCopyingEventArgs(records, fields, values), ClipboardCopyingEvent).Cancel) return false;
            var text = new System.Text.StringBuilder();
            for (int r = 0; r < records.Count; r++)
            {
                for (int f = 0; f < fields.Count; f++)
                {
                    if (f > 0) text.Append('\t');
                    text.Append(Convert.ToString(values[r, f]?.Value, System.Globalization.CultureInfo.CurrentCulture));
                }
                text.AppendLine();
            }
            Clipboard.SetText(text.ToString());
            return true;
        }

        /// <summary>Pastes tab separated text from the clipboard into the cells from the active cell on.</summary>
        private bool Paste()
        {
            if (activeCell == null || !Clipboard.ContainsText()) return false;
            Record[] view = GetRecordsShown();
            int rowIndex = Array.IndexOf(view, activeCell.Record);
            List<Field> fields = VisibleFields(activeCell.Record);
            int firstField = fields.IndexOf(activeCell.Field);
            string[] lines = Clipboard.GetText().Replace("\r\n", "\n").TrimEnd('\n').Split('\n');
            foreach (string line in lines)
            {
                if (rowIndex < 0 || rowIndex >= view.Length) break;
                if (view[rowIndex] is DataRecord record)
                {
                    string[] parts = line.Split('\t');
                    for (int p = 0; p < parts.Length && firstField + p < fields.Count; p++)
                    {
                        Field field = fields[firstField + p];
                        try
                        {
                            if (!field.AllowEditResolved || !record.SetCellValue(field, parts[p]))
                                throw new InvalidOperationException("The cell cannot be changed.");
                        }
                        catch (Exception ex)
                        {
                            var error = Raise(new ClipboardOperationErrorEventArgs(ClipboardOperation.Paste, record.Cells[field], ex.Message, ex), ClipboardOperationErrorEvent);
                            if (error.DisplayErrorMessage) MessageBox.Show(error.Message);
                            // Revert stops here exactly as Stop does, and ClearCellAndContinue
                            // goes on as Continue does. Cells already pasted keep their new
                            // values, and the failed cell is not cleared. In the library, Revert
                            // undoes the changes the paste already made, and ClearCellAndContinue
                            // clears the failed cell before going on.
                            if (error.Action == ClipboardErrorAction.Stop || error.Action == ClipboardErrorAction.Revert) return false;
                        }
                    }
                }
                rowIndex++;
            }
            return true;
        }

        #endregion
    }

    /// <summary>The commands a grid runs through ExecuteCommand (and its command bindings).</summary>
    public static class DataPresenterCommands
    {
        private static RoutedCommand Make(string name) => new RoutedCommand(name, typeof(DataPresenterCommands));

        public static readonly RoutedCommand StartEditMode = Make("StartEditMode");
        public static readonly RoutedCommand EndEditModeAndAcceptChanges = Make("EndEditModeAndAcceptChanges");
        public static readonly RoutedCommand EndEditModeAndDiscardChanges = Make("EndEditModeAndDiscardChanges");
        public static readonly RoutedCommand EndEditModeAndCommitRecord = Make("EndEditModeAndCommitRecord");
        public static readonly RoutedCommand CommitChangesToActiveRecord = Make("CommitChangesToActiveRecord");
        public static readonly RoutedCommand ClearAllSelected = Make("ClearAllSelected");
        public static readonly RoutedCommand DeleteSelectedDataRecords = Make("DeleteSelectedDataRecords");
        public static readonly RoutedCommand ExpandRecord = Make("ExpandRecord");
        public static readonly RoutedCommand CollapseRecord = Make("CollapseRecord");
        public static readonly RoutedCommand ToggleRecordIsExpanded = Make("ToggleRecordIsExpanded");
        public static readonly RoutedCommand Copy = Make("Copy");
        public static readonly RoutedCommand Paste = Make("Paste");
        public static readonly RoutedCommand RecordFirstOverall = Make("RecordFirstOverall");
        public static readonly RoutedCommand RecordLastOverall = Make("RecordLastOverall");
        public static readonly RoutedCommand RecordFirstDisplayed = Make("RecordFirstDisplayed");
        public static readonly RoutedCommand RecordLastDisplayed = Make("RecordLastDisplayed");
        public static readonly RoutedCommand RecordNext = Make("RecordNext");
        public static readonly RoutedCommand RecordPrevious = Make("RecordPrevious");
        public static readonly RoutedCommand RecordPageAbove = Make("RecordPageAbove");
        public static readonly RoutedCommand RecordPageBelow = Make("RecordPageBelow");
        public static readonly RoutedCommand CellAbove = Make("CellAbove");
        public static readonly RoutedCommand CellBelow = Make("CellBelow");
        public static readonly RoutedCommand CellLeft = Make("CellLeft");
        public static readonly RoutedCommand CellRight = Make("CellRight");
        public static readonly RoutedCommand CellNextByTab = Make("CellNextByTab");
        public static readonly RoutedCommand CellPreviousByTab = Make("CellPreviousByTab");
        public static readonly RoutedCommand CellFirstOverall = Make("CellFirstOverall");

        /// <summary>
        /// Only the commands this stub implements are listed. The library's DataPresenterCommands
        /// class defines more, such as Undo and Redo, and none of those exist here.
        /// </summary>
        internal static IEnumerable<RoutedCommand> All => new[]
        {
            StartEditMode, EndEditModeAndAcceptChanges, EndEditModeAndDiscardChanges, EndEditModeAndCommitRecord, CommitChangesToActiveRecord,
            ClearAllSelected, DeleteSelectedDataRecords, ExpandRecord, CollapseRecord, ToggleRecordIsExpanded, Copy, Paste,
            RecordFirstOverall, RecordLastOverall, RecordFirstDisplayed, RecordLastDisplayed, RecordNext, RecordPrevious, RecordPageAbove, RecordPageBelow,
            CellAbove, CellBelow, CellLeft, CellRight, CellNextByTab, CellPreviousByTab, CellFirstOverall,
        };
    }
}
