/*
 * Adapts the shared segment grid editing behavior to a deck editor whose DataContext is a
 * DeckSegmentEditorViewModel. Adds, deletes and pastes from the grid are routed to that view
 * model's commands and methods, so the view model changes the rows instead of the grid. A new
 * row's date editor is seeded from the view model. After a paste, the rows reported as changed
 * become the grid selection. Each hook does nothing when the DataContext is some other type.
 */
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PRIVARA.Core;
using PRIVARA.Utilities;

namespace PRIVARA.Graphics.Projections
{
    public class GraphDeckSegmentBehavior : SegmentDataGridEditingBehavior 
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public GraphDeckSegmentBehavior()
        {
            // The command's availability follows CanPaste, so it is enabled only while the
            // clipboard holds data that the base class judges relevant.
            this.PasteCommand = new DelegateCommand(ExecutePaste, CanPaste);
        }

        protected override string GetPivotalCellName()
        {
            return "ScaledDeckValue";
        }
        protected override void AddRecord()
        {
            DeckSegmentEditorViewModel editor = (AssociatedObject.DataContext as DeckSegmentEditorViewModel);
            if (editor == null || editor.InsertDeckItemCommand == null)
            {
                return;
            }

            if (editor.InsertDeckItemCommand.CanExecute(null))
            {
                editor.InsertDeckItemCommand.Execute(null);
            }
        }

        protected override void OnEditModeStarting(EditModeStartingEventArgs e)
        {
            base.OnEditModeStarting(e);

            // Only the template add row gets a default; editing an existing record leaves the
            // editor's value alone.
            if (e.Cell.Record == null || !e.Cell.Record.IsAddRecord)
            {
                return;
            }

            XamDateTimeEditor editor = e.Editor as XamDateTimeEditor;
            DeckSegmentEditorViewModel deckSegEditor = this.AssociatedObject.DataContext as DeckSegmentEditorViewModel;
            if (editor == null || deckSegEditor == null)
            {
                return;
            }

            // Only reached when the cell's editor is a XamDateTimeEditor, so other columns of the
            // add row keep their values.
            editor.Value = deckSegEditor.GetUpdatedEndDate();
        }

        protected override void OnDeleteSelectedDataRecords(Infragistics.Windows.Controls.Events.ExecutingCommandEventArgs e)
        {
            base.OnDeleteSelectedDataRecords(e);

            DeckSegmentEditorViewModel editor = (AssociatedObject.DataContext as DeckSegmentEditorViewModel);
            if (editor == null || editor.DeleteDeckItemCommand == null)
            {
                return;
            }

            if (editor.DeleteDeckItemCommand.CanExecute(null))
            {
                editor.DeleteDeckItemCommand.Execute(null);
            }

            // Cancelling and handling the event keeps the grid from removing rows itself. If the
            // view model or its delete command is missing, the early return above leaves the
            // grid's own delete to go ahead.
            e.Cancel = true;
            e.Handled = true;
        }

        #region Paste Actions

        private bool CanPaste()
        {
            return ClipboardHasRelevantData();
        }

        /// <summary>
        /// Command Action from ContextMenu
        /// </summary>
        private void ExecutePaste()
        {
            this.OnPasteAction();
        }

        protected override void OnPasteAction()
        {
            DeckSegmentEditorViewModel editor = this.AssociatedObject.DataContext as DeckSegmentEditorViewModel;
            if (editor == null || !CanPaste())
            {
                return;
            }

            // The parsed clipboard rows are written starting at the first selected record. A null
            // result leaves the current selection untouched.
            List<int> updatedIndexes = editor.PasteValues(ClipboardHelper.ParseClipboardData(), this.GetFirstSelectedRecord());
            if (updatedIndexes != null)
            {
                this.AssociatedObject.SelectedItems.Cells.Clear();
                this.AssociatedObject.SelectedItems.Records.Clear();
                List<Record> recordsToActivate = new List<Record>();
                foreach (var updatedIndex in updatedIndexes)
                {
                    // Indexes at or past the record count are skipped: with 5 records and indexes
                    // 2, 3 and 7, only records 2 and 3 are selected.
                    if (updatedIndex < this.AssociatedObject.Records.Count)
                    {
                        recordsToActivate.Add(this.AssociatedObject.Records[updatedIndex]);
                    }
                }

                if (recordsToActivate.Any())
                {
                    this.AssociatedObject.SelectedItems.Records.AddRange(recordsToActivate.ToArray());
                }
            }
        }
        #endregion
    }
}
