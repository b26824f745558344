/*
 * Adapts the shared segment grid editing behavior to a scheduled editor whose DataContext is a
 * ScheduledSegmentEditorViewModel. Adds, deletes and pastes are routed to that view model's
 * commands and methods instead of the grid changing rows itself. When the template add row starts
 * editing, its value is set to zero and an empty date gets a suggestion one month after the last
 * scheduled entry. After a paste, the rows the view model reports as changed become the grid
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System.Windows;
using PRIVARA.Core;
using PRIVARA.Utilities;

namespace PRIVARA.Graphics.Projections
{
    public class GraphSchedSegmentBehavior : SegmentDataGridEditingBehavior
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public GraphSchedSegmentBehavior()
        {
            this.PasteCommand = new DelegateCommand(ExecutePaste, CanPaste);
        }

        protected override string GetPivotalCellName()
        {
            return "ScaledProductValue";
        }

        protected override void AddRecord()
        {
            ScheduledSegmentEditorViewModel editor = (AssociatedObject.DataContext as ScheduledSegmentEditorViewModel);
            if (editor == null || editor.ProjSchedInsertCommand == null)
            {
                return;
            }

            if (editor.ProjSchedInsertCommand.CanExecute(null))
            {
                editor.ProjSchedInsertCommand.Execute(null);
            }
        }

        protected override void OnEditModeStarting(EditModeStartingEventArgs e)
        {
            base.OnEditModeStarting(e);

            // Only the add row's ProductValue and ProductDate fields are touched; existing rows
            // and any other field keep their values.
            if (e.Cell.Record.IsAddRecord && e.Cell.Field.Name == "ProductValue")
            {
                // Give it a default value
                e.Cell.Value = 0d;
            }
            else if (e.Cell.Record.IsAddRecord && e.Cell.Field.Name == "ProductDate")
            {
                // A cell value that is not a DateTime counts as MinValue, meaning unset, so a date
                // the user has already entered is never overwritten.
                DateTime cellDateTime = DateTime.MinValue;
                if (e.Cell.Value is DateTime)
                {
                    cellDateTime = (DateTime)e.Cell.Value;
                }
                if (cellDateTime == DateTime.MinValue)
                {
                    ScheduledSegmentEditorViewModel editor = this.AssociatedObject.DataContext as ScheduledSegmentEditorViewModel;
                    // With one entry or none, no date is suggested. Otherwise the date comes from
                    // the entry at Count - 1, and GraphUtil.DateIsValid must accept it.
                    if (editor != null && editor.SchedSegments.Count > 1)
                    {
                        DateTime secondToLastEditorDateTime = editor.SchedSegments[editor.SchedSegments.Count - 1].ProductDate;
                        if (GraphUtil.DateIsValid(secondToLastEditorDateTime))
                        {
                            // Set the date of the last item we were editing
                            e.Cell.Value = secondToLastEditorDateTime.AddMonths(1);
                        }
                    }
                }
            }
        }

        protected override void OnDeleteSelectedDataRecords(Infragistics.Windows.Controls.Events.ExecutingCommandEventArgs e)
        {
            base.OnDeleteSelectedDataRecords(e);

            ScheduledSegmentEditorViewModel editor = (AssociatedObject.DataContext as ScheduledSegmentEditorViewModel);
            if (editor == null || editor.ProjSchedDeleteCommand == null)
            {
                return;
            }

            if (editor.ProjSchedDeleteCommand.CanExecute(null))
            {
                editor.ProjSchedDeleteCommand.Execute(null);
            }

            // Cancelling and handling stops the grid's own delete because the view model's command
            // does the removal. The early return above skips this, so without a view model or
            // command the grid deletes normally.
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
            ScheduledSegmentEditorViewModel editor = this.AssociatedObject.DataContext as ScheduledSegmentEditorViewModel;
            if (editor == null || !CanPaste())
            {
                return;
            }

            // Parsed clipboard rows are pasted from the first selected record onward. A null
            // result keeps the selection as it was.
            List<int> updatedIndexes = editor.PasteValues(ClipboardHelper.ParseClipboardData(), this.GetFirstSelectedRecord());
            if (updatedIndexes != null)
            {
                this.AssociatedObject.SelectedItems.Cells.Clear();
                this.AssociatedObject.SelectedItems.Records.Clear();
                List<Record> recordsToActivate = new List<Record>();
                foreach (var updatedIndex in updatedIndexes)
                {
                    // Indexes beyond the grid are dropped: with 4 records and indexes 1 and 6,
                    // only record 1 ends up selected.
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
