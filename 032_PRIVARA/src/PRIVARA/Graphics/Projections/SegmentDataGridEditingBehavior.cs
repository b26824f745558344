/*
 * Adds spreadsheet-style editing to an Infragistics XamDataGrid as an attachable behavior that
 * subclasses complete. On attach it listens for grid commands, edit-mode starts and key presses,
 * and detaching removes the same three handlers. Paste and record deletion are intercepted and
 * cancelled, and subclass hooks decide what happens instead. Enter moves up or down a column and
 * wraps at the ends, and digits start editing. Select-all and the first-selected-record lookup
 * work on the grid's DataRecord rows only.
 */
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PRIVARA.Core;
using PRIVARA.ViewModels.GridEditor;

namespace PRIVARA.Graphics.Projections
{
	public abstract class SegmentDataGridEditingBehavior : System.Windows.Interactivity.Behavior<XamDataGrid>
	{
		public SegmentDataGridEditingBehavior() : base()
		{
			// The command is enabled only while the grid holds at least one DataRecord; records of
			// any other type are ignored by both the check and the selection.
			SelectAllCommand = new DelegateCommand(SelectAllRows, CanSelectAllRows);
		}

		private bool CanSelectAllRows()
		{
			if (AssociatedObject != null)
				return AssociatedObject.Records.Any(r => r is DataRecord);

			return false;
		}

		private void SelectAllRows()
		{
			if (AssociatedObject == null)
				return;

			// The grid is focused first, so keys pressed after select-all go to the grid.
			FocusManager.SetFocusedElement(AssociatedObject, AssociatedObject);
			AssociatedObject.Focus();
			var validRecords = AssociatedObject.Records.Where(r => r is DataRecord).ToList();

			if (!validRecords.Any())
				return;

			// The first cell overall is activated before the selection is replaced, so the active
			// position sits at the top when every data record becomes selected.
			AssociatedObject.ExecuteCommand(DataPresenterCommands.CellFirstOverall);

			// Cells and fields are cleared too, so the result is a selection of records alone.
			AssociatedObject.SelectedItems.Cells.Clear();
			AssociatedObject.SelectedItems.Fields.Clear();
			AssociatedObject.SelectedItems.Records.Clear();
			AssociatedObject.SelectedItems.Records.AddRange(validRecords.ToArray());
			AssociatedObject.Focus();
		}

		/// <summary>
		/// Registered read-only: outside code can read and bind the command, but only this class
		/// and its subclasses can set it through the key.
		/// </summary>
		private static DependencyPropertyKey PasteCommandPropertyKey = DependencyProperty.RegisterReadOnly("PasteCommand", typeof(ICommand), typeof(SegmentDataGridEditingBehavior), new PropertyMetadata(null));
		public static DependencyProperty PasteCommandProperty = PasteCommandPropertyKey.DependencyProperty;

		public ICommand PasteCommand
		{
			get => (ICommand)GetValue(PasteCommandProperty);
			protected set => SetValue(PasteCommandPropertyKey, value);
		}

		private static DependencyPropertyKey SelectAllCommandPropertyKey = DependencyProperty.RegisterReadOnly("SelectAllCommand", typeof(ICommand), typeof(SegmentDataGridEditingBehavior), new PropertyMetadata(null));
		public static DependencyProperty SelectAllCommandProperty = SelectAllCommandPropertyKey.DependencyProperty;

		public ICommand SelectAllCommand
		{
			get => (ICommand)GetValue(SelectAllCommandProperty);
			protected set => SetValue(SelectAllCommandPropertyKey, value);
		}

		protected override void OnAttached()
		{
			base.OnAttached();

			// Each handler added here is removed in OnDetaching, so any new subscription needs a
			// matching removal there.
			AssociatedObject.ExecutingCommand += OnDataGridExecutingCommand;
			AssociatedObject.EditModeStarting += OnDataGridEditModeStarting;
			AssociatedObject.PreviewKeyDown += OnDataGridPreviewKeyDown;
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();

			AssociatedObject.ExecutingCommand -= OnDataGridExecutingCommand;
			AssociatedObject.EditModeStarting -= OnDataGridEditModeStarting;
			AssociatedObject.PreviewKeyDown -= OnDataGridPreviewKeyDown;

		}


		private void OnDataGridEditModeStarting(object sender, EditModeStartingEventArgs e)
		{
			OnEditModeStarting(e);
		}

		private void OnDataGridExecutingCommand(object sender, ExecutingCommandEventArgs e)
		{
			// Only Paste and DeleteSelectedDataRecords are intercepted, and every other command
			// runs unchanged.
			if (e.Command == DataPresenterCommands.Paste)
			{
				OnPaste(e);
			}
			else if (e.Command == DataPresenterCommands.DeleteSelectedDataRecords)
			{
				OnDeleteSelectedDataRecords(e);
			}
		}
		protected virtual void OnDeleteSelectedDataRecords(ExecutingCommandEventArgs e)
		{
			// By default the grid's built-in record deletion is cancelled; an override decides
			// whether and how records are removed.
			e.Cancel = true;
			e.Handled = true;
		}

		protected void OnPaste(ExecutingCommandEventArgs e)
		{
			// The subclass hook runs first, and then the grid's own paste is cancelled whatever
			// the hook did.
			OnPasteAction();

			e.Handled = true;
			e.Cancel = true;
		}

		protected virtual void OnPasteAction() { }
		protected abstract void AddRecord();
		protected abstract string GetPivotalCellName();

		protected static bool ClipboardHasRelevantData()
		{
			// True when the clipboard holds plain text or comma-separated values.
			return Clipboard.ContainsData(DataFormats.Text) || Clipboard.ContainsData(DataFormats.CommaSeparatedValue);
		}

		protected virtual void OnEditModeStarting(EditModeStartingEventArgs e) { }

		private void OnDataGridPreviewKeyDown(object sender, KeyEventArgs e)
		{
			// With no active cell, the cell named by GetPivotalCellName in the active data record
			// is activated, so the key handling below has a cell; if any piece is missing the
			// handler returns and leaves the key unhandled.
			Cell activeCell = AssociatedObject.ActiveCell;
			if (activeCell == null)
			{
				if (AssociatedObject.ActiveRecord == null)
					return;

				DataRecord rec = AssociatedObject.ActiveRecord as DataRecord;
				if (rec == null)
					return;

				string cellName = GetPivotalCellName();

				if (string.IsNullOrEmpty(cellName) || !rec.Cells.Any(c => c.Field.Name == cellName))
					return;
				activeCell = rec.Cells[cellName];

				if (activeCell == null)
					return;

				AssociatedObject.ActiveCell = activeCell;
			}
			if (e.Key == Key.Return)
			{
				bool isForward = !(Keyboard.Modifiers == ModifierKeys.Shift);  // If SHIFT is NOT pressed, navigate forward

				// Navigate vertically (up or down) based on Shift key
				Cell next = GridEditorDataHelper.GetNextVerticalCell(AssociatedObject.ActiveCell, isForward);

				// At the edge of the grid the move wraps within the same field: forward goes to
				// record 0 and backward to the last record. With 5 records, Enter on the last row
				// lands on record 0; grids with one record or none stop here.
				if (next == null)
				{
					if (AssociatedObject.Records == null)
						return;

					int count = AssociatedObject.Records.Count;
					if (count <= 1)
						return;

					int index = (isForward ? 0 : count - 1);
					DataRecord record = AssociatedObject.Records[index] as DataRecord;
					if (record == null)
						return;

					int fieldIndex = AssociatedObject.ActiveCell.Field.Index;
					if (fieldIndex >= record.Cells.Count)
						return;

					next = record.Cells[fieldIndex];
				}


				// Edit mode is entered through the helper, which takes the target's record index
				// and field name.
				GridEditorDataHelper.DeferredEnterCellEditMode(AssociatedObject, next.Record.Index, next.Field.Name);

				// Marking Enter as handled keeps the grid from also running its own Enter
				// handling.
				e.Handled = true;
				return;
			}
			else if (AssociatedObject.ActiveCell != null && !AssociatedObject.ActiveCell.IsInEditMode)
			{
				// Start edit mode when a digit is typed:
				// a top-row digit without modifier keys,
				// or a numeric keypad digit
				if (Keyboard.Modifiers == ModifierKeys.None
				&& (e.Key >= Key.D0 && e.Key <= Key.D9) // D0 - D9
						|| (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)) // NumPad0 - NumPad9
				{
					// The key is left unhandled below, so the typed digit still reaches the grid
					// after edit mode starts.
					AssociatedObject.ExecuteCommand(DataPresenterCommands.StartEditMode);
				}
			}

			e.Handled = false;
		}

		/// <summary>
		/// Returns the lowest index among the selected records. If none are selected, it uses the
		/// lowest record index among the selected cells, then the active record's index, and
		/// finally null. With records 4 and 2 selected, it returns 2.
		/// </summary>
		protected int? GetFirstSelectedRecord()
		{
			int? index = null;
			foreach (Record record in AssociatedObject.SelectedItems.Records)
			{
				if (!index.HasValue || record.Index < index.Value)
					index = record.Index;
			}

			if (!index.HasValue)
			{
				foreach (Cell cell in AssociatedObject.SelectedItems.Cells)
				{
					if (!index.HasValue || cell.Record.Index < index.Value)
						index = cell.Record.Index;
				}
			}

			if (!index.HasValue && AssociatedObject.ActiveRecord != null)
			{
				index = AssociatedObject.ActiveRecord.Index;
			}

			return index;
		}
	}
}
