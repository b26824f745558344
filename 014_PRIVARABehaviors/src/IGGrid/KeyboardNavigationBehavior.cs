/*
 * Keeps keyboard focus in a XamDataGrid on activatable (by default editable) cells, and falls back
 * to activating a whole record when a record has none to offer. CellActivated records the last
 * active cell. CellActivating inspects each new target: it switches to record navigation for
 * records without activatable cells or for Up/Down onto an unusable column. For a non-activatable
 * target reached with Tab or Left/Right, it cancels the activation and queues ActivateNextItem to
 * walk onward from the last active cell. PreviewKeyDown handles Tab and Shift+Tab while a record,
 * not a cell, is active. The Get*Record helpers walk the record hierarchy depth-first and step
 * over expandable field records whose headers are not displayed.
 */
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace PRIVARA.Behaviors.IGGrid
{
    public class KeyboardNavigationBehavior : Behavior<XamDataGrid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewKeyDown += AssociatedObjectPreviewKeyDown;
            AssociatedObject.CellActivating += AssociatedObjectCellActivating;
            AssociatedObject.CellActivated += AssociatedObjectCellActivated;
        }
        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewKeyDown -= AssociatedObjectPreviewKeyDown;
            AssociatedObject.CellActivating -= AssociatedObjectCellActivating;
            AssociatedObject.CellActivated -= AssociatedObjectCellActivated;
        }

        /// <summary>
        /// Determines whether the specified <see cref="Cell"/>, is activatable. 
        /// </summary>
        protected virtual bool CellIsActivatable(Cell cell)
        {
            return cell.Field.AllowEditResolved;
        }

        /// <summary>
        /// Determines whether the specified <see cref="Cell"/> is activatable when transitioning to the previous column.
        /// </summary>
        protected virtual bool CellIsShiftActivatable(Cell cell)
        {
            return CellIsActivatable(cell);
        }

        private void AssociatedObjectCellActivating(object sender, CellActivatingEventArgs e)
        {
            // Until a cell has been activated there is no starting point for the stepping logic,
            // so the first activation is never altered.
            if (_lastActiveCell == null)
                return;

            bool cellIsShiftActivatable = CellIsShiftActivatable(e.Cell);
            bool cellIsActivatable = CellIsActivatable(e.Cell);
            bool isShiftDownState = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;

            bool transitionToRecordNavigation = false;

            // A record with no usable cell, e.g. a group or expandable field record that is not a
            // DataRecord, is activated as a whole whatever key caused the move.
            if (!RecordHasActivatableCells(e.Cell.Record))
            {
                transitionToRecordNavigation = true;
            }
            else if (Keyboard.IsKeyDown(Key.Up) || Keyboard.IsKeyDown(Key.Down))
            {
                // Up/Down keep the column, so a non-activatable target means the record is
                // activated instead of searching sideways for another cell.
                if (isShiftDownState && !cellIsShiftActivatable)
                    transitionToRecordNavigation = true;
                else if (!isShiftDownState && !cellIsActivatable)
                    transitionToRecordNavigation = true;
            }

            if (transitionToRecordNavigation)
            {
                e.Cancel = true;
                TransitionToRecordNavigation(e.Cell.Record);
                return;
            }

            // The target is acceptable under the rule for the current Shift state, so the
            // activation proceeds unchanged.
            if (cellIsActivatable || (isShiftDownState && cellIsShiftActivatable))
                return;

            // Without Tab or Left/Right held (for instance a mouse click), no direction is known
            // and the non-activatable cell is allowed to become active.
            NavigationDirection? direction = GetNavigationDirectionFromKeys();
            if (!direction.HasValue)
                return;

            e.Cancel = true;
            // The search runs from _lastActiveCell, because the cancelled target never became
            // active; BeginInvoke defers it until after this activating event has finished.
            Dispatcher.BeginInvoke(new Action(() => ActivateNextItem(_lastActiveCell, direction.Value)));
        }

        private void AssociatedObjectCellActivated(object sender, CellActivatedEventArgs e)
        {
            _lastActiveCell = e.Cell;
        }

        private void AssociatedObjectPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only record mode is handled here: an active record with no active cell. Once a cell
            // is active, Tab goes through CellActivating instead.
            if (AssociatedObject.ActiveRecord == null || AssociatedObject.ActiveCell != null)
                return;

            // Any modifier state other than exactly Shift counts as forward Tab, so Ctrl+Tab also
            // enters the record's first activatable cell.
            if ((e.Key == Key.Tab) && (Keyboard.Modifiers != ModifierKeys.Shift) && RecordHasActivatableCells(AssociatedObject.ActiveRecord))
            {
                Cell activatableCell = GetFirstActivatableCellInRecord(AssociatedObject.ActiveRecord);
                if (activatableCell == null)
                    return;

                e.Handled = true;
                TransitionToCellNavigation(activatableCell);
            }
            else if ((e.Key == Key.Tab) && (Keyboard.Modifiers == ModifierKeys.Shift))
            {
                // Shift+Tab is consumed even on the first record, where GetPreviousRecord returns
                // null and nothing moves.
                e.Handled = true;

                Record prevRecord = GetPreviousRecord(AssociatedObject.ActiveRecord);
                if (prevRecord == null)
                    return;

                ActivateRecord(prevRecord);
            }
        }

        private void TransitionToCellNavigation(Cell cell)
        {
            if (cell == null)
                throw new ArgumentNullException("cell");

            // Selection is cleared first so that a previously selected record or field does not
            // remain selected alongside the newly active cell.
            ClearGridSelection();
            ActivateCell(cell);
        }
        private void TransitionToRecordNavigation(Record record)
        {
            if (record == null)
                throw new ArgumentNullException("record");

            // Clearing ActiveCell puts the grid into record mode, which is the state
            // AssociatedObjectPreviewKeyDown checks before handling Tab.
            AssociatedObject.ActiveCell = null;
            ClearGridSelection();
            ActivateRecord(record);
        }
        private void ActivateCell(Cell cell)
        {
            if (cell == null)
                throw new ArgumentNullException("cell");

            AssociatedObject.ActiveCell = cell;
            // When the layout disallows cell selection, only the active cell changes: nothing is
            // selected and edit mode is not started.
            if (cell.Record.FieldLayout.Settings.SelectionTypeCell == SelectionType.None)
                return;

            AssociatedObject.SelectedItems.Cells.Clear();
            cell.IsSelected = true;
            // Edit mode is requested only after the cell is both active and the sole selected
            // cell.
            AssociatedObject.ExecuteCommand(DataPresenterCommands.StartEditMode);
        }
        private void ActivateRecord(Record record)
        {
            if (record == null)
                throw new ArgumentNullException("record");

            AssociatedObject.ActiveRecord = record;
            if (record.FieldLayout.Settings.SelectionTypeRecord == SelectionType.None)
                return;

            AssociatedObject.SelectedItems.Records.Clear();
            record.IsSelected = true;
        }
        /// <summary>
        /// Steps one cell at a time until it finds an activatable cell or a record with none.
        /// Example: columns A (editable), B (read-only), C (editable), Tab pressed on A. B is
        /// cancelled, then the loop goes from A to B, which is not activatable so fromCell becomes
        /// B, and then to C, which is activated.
        /// </summary>
        private void ActivateNextItem(Cell fromCell, NavigationDirection direction)
        {
            Cell cellToActivate = null;
            Record recordToActivate = null;

            while (cellToActivate == null && recordToActivate == null)
            {
                object nextItem;
                if (direction == NavigationDirection.Left)
                    nextItem = GetPreviousCellOrNonActivatableRecord(fromCell);
                else
                    nextItem = GetNextCellOrNonActivatableRecord(fromCell);

                // At the start or end of the grid, the previously active cell is restored so focus
                // does not drift off the grid.
                if (nextItem == null)
                {
                    ActivateCell(_lastActiveCell);
                    return;
                }
                Cell nextCell = nextItem as Cell;
                if (nextCell != null)
                {
                    if (CellIsActivatable(nextCell))
                        cellToActivate = nextCell;
                    // Advancing fromCell even past a rejected cell is what makes each iteration
                    // move further along.
                    fromCell = nextCell;
                }
                else
                {
                    // A record returned here has no activatable cells, so the loop ends and record
                    // navigation takes over.
                    Record nextRecord = nextItem as Record;
                    if (nextRecord != null)
                        recordToActivate = nextRecord;
                }
            }

            if (cellToActivate != null)
            {
                ActivateCell(cellToActivate);
            }
            if (recordToActivate != null)
            {
                TransitionToRecordNavigation(recordToActivate);
            }
        }
        private bool RecordHasActivatableCells(Record record)
        {
            DataRecord dataRecord = record as DataRecord;
            if (dataRecord == null)
                return false;

            // The Shift state selects the predicate, so a record can count as navigable backward
            // but not forward when the two virtual rules differ.
            bool isShiftDownState = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
            if (isShiftDownState)
                return dataRecord.Cells.Any(CellIsShiftActivatable);

            return dataRecord.Cells.Any(CellIsActivatable);
        }
        private Cell GetFirstActivatableCellInRecord(Record record, NavigationDirection direction = NavigationDirection.Right)
        {
            DataRecord dataRecord = record as DataRecord;
            if (dataRecord == null)
                return null;

            // Cells are ordered by on-screen column. Left uses descending order, so the first
            // match is the rightmost activatable cell, which is where backward movement into a
            // record should land.
            IOrderedEnumerable<Cell> sortedCells;
            if (direction == NavigationDirection.Left)
                sortedCells = dataRecord.Cells.OrderByDescending(cell => cell.Field.ActualPosition.Column);
            else
                sortedCells = dataRecord.Cells.OrderBy(cell => cell.Field.ActualPosition.Column);

            // Returns null when the record has no activatable cell under the forward rule.
            return sortedCells.FirstOrDefault(CellIsActivatable);
        }
        private object GetNextCellOrNonActivatableRecord(Cell fromCell)
        {
            if (fromCell == null)
                throw new ArgumentNullException("fromCell");

            // The cells are re-sorted on every call. For example, with four cells and fromCell at
            // index 3 (the last column), the walk moves on to the next record instead of to a
            // neighbouring cell.
            List<Cell> cells = fromCell.Record.Cells.OrderBy(cell => cell.Field.ActualPosition.Column).ToList();
            int totalCells = cells.Count;
            int currentIndex = cells.IndexOf(fromCell);

            if (currentIndex != (totalCells - 1))
            {
                //get the next cell in the same record
                return cells[currentIndex + 1];
            }

            // Crossing a record boundary goes straight to that record's first activatable cell, so
            // the caller's loop receives a usable cell or a record with none.
            Record nextRecord = GetNextRecord(fromCell.Record);
            if (nextRecord == null)
                return null;

            if (RecordHasActivatableCells(nextRecord))
                return GetFirstActivatableCellInRecord(nextRecord);

            //the next record has no activatable cells, activate the whole record and wait for more transitions
            return nextRecord;
        }
        private object GetPreviousCellOrNonActivatableRecord(Cell fromCell)
        {
            if (fromCell == null)
                throw new ArgumentNullException("fromCell");

            // The mirror of GetNextCellOrNonActivatableRecord: index 0 means the walk leaves the
            // record, and it enters the previous record from its right side.
            List<Cell> cells = fromCell.Record.Cells.OrderBy(cell => cell.Field.ActualPosition.Column).ToList();
            int currentIndex = cells.IndexOf(fromCell);

            if (currentIndex != 0)
            {
                //get the next cell in the same record, but further to the left
                return cells[currentIndex - 1];
            }

            Record prevRecord = GetPreviousRecord(fromCell.Record);
            if (prevRecord == null)
                return null;

            if (RecordHasActivatableCells(prevRecord))
                return GetFirstActivatableCellInRecord(prevRecord, NavigationDirection.Left);

            return prevRecord;
        }
        private Record GetNextRecord(Record fromRecord, bool includeChildren = true)
        {
            if (fromRecord == null)
                return null;

            // An expandable field record with a hidden header is not itself a stop. The walk
            // continues after its parent and does not descend into the parent's children again.
            if ((fromRecord is ExpandableFieldRecord) && !ExpandableFieldRecordIsDisplayed(fromRecord))
                return GetNextRecord(fromRecord.ParentRecord, includeChildren: false);

            // Depth-first order: an expanded record leads to its first viewable child. If that
            // child is an expanded expandable field record with a hidden header, its own first
            // child is taken instead.
            if (includeChildren && fromRecord.HasChildren && fromRecord.IsExpanded)
            {
                //there are child records, take the first one
                Record childRecord = fromRecord.ViewableChildRecords[0];
                if ((childRecord is ExpandableFieldRecord) && childRecord.IsExpanded && !ExpandableFieldRecordIsDisplayed(childRecord))
                    childRecord = childRecord.ViewableChildRecords[0];
                return childRecord;
            }

            // Otherwise the next sibling is used. After the last sibling the walk climbs, e.g.
            // from the last child of R to R's next sibling, through a recursive call that does not
            // re-enter R's children.
            int currentIndex = fromRecord.ParentCollection.IndexOf(fromRecord);
            if (currentIndex != (fromRecord.ParentCollection.Count - 1))
            {
                return fromRecord.ParentCollection[currentIndex + 1];
            }

            return GetNextRecord(fromRecord.ParentRecord, includeChildren: false);
        }
        private Record GetPreviousRecord(Record fromRecord, bool includeChildren = true)
        {
            if (fromRecord == null)
                return null;

            // Hidden-header expandable field records are skipped by restarting from their parent.
            if ((fromRecord is ExpandableFieldRecord) && !ExpandableFieldRecordIsDisplayed(fromRecord))
                return GetPreviousRecord(fromRecord.ParentRecord, includeChildren);

            int currentIndex = fromRecord.ParentCollection.IndexOf(fromRecord);
            // The first child steps back to its parent, or to the grandparent when the parent is a
            // hidden-header expandable field record.
            if (currentIndex == 0)
            {
                Record parent = fromRecord.ParentRecord;
                if (parent is ExpandableFieldRecord && !ExpandableFieldRecordIsDisplayed(parent))
                    parent = parent.ParentRecord;
                return parent;
            }

            Record prevRecord = fromRecord.ParentCollection[currentIndex - 1];
            // Stepping back onto an expanded sibling lands on the deepest last visible descendant,
            // the row displayed directly above.
            if (includeChildren && prevRecord.HasChildren && prevRecord.IsExpanded)
            {
                return GetLastChildRecord(prevRecord);
            }

            return prevRecord;
        }
        private Record GetLastChildRecord(Record fromRecord)
        {
            // Returns null for a record that is not expanded or has no children; otherwise it
            // descends through last viewable children while they stay expanded.
            if (fromRecord == null || !fromRecord.HasChildren || !fromRecord.IsExpanded)
                return null;

            Record lastChild = fromRecord.ViewableChildRecords[fromRecord.ViewableChildRecords.Count - 1];
            if (lastChild.HasChildren && lastChild.IsExpanded)
            {
                return GetLastChildRecord(lastChild);
            }

            return lastChild;
        }
        private NavigationDirection? GetNavigationDirectionFromKeys()
        {
            // Only Tab and the horizontal arrows give a direction: Tab with no modifiers or Right
            // goes right, Shift+Tab or Left goes left. Up/Down yield null, because CellActivating
            // has already dealt with them.
            if ((Keyboard.IsKeyDown(Key.Tab) && Keyboard.Modifiers == ModifierKeys.None) || Keyboard.IsKeyDown(Key.Right))
                return NavigationDirection.Right;
            if ((Keyboard.IsKeyDown(Key.Tab) && Keyboard.Modifiers == ModifierKeys.Shift) || Keyboard.IsKeyDown(Key.Left))
                return NavigationDirection.Left;

            return null;
        }
        private void ClearGridSelection()
        {
            AssociatedObject.SelectedItems.Cells.Clear();
            AssociatedObject.SelectedItems.Records.Clear();
            AssociatedObject.SelectedItems.Fields.Clear();
        }
        /// <summary>
        /// True only for an expandable field record whose header is shown by both the field
        /// layout's and the grid's field settings; NeverDisplayHeader in either one hides it.
        /// </summary>
        private bool ExpandableFieldRecordIsDisplayed(Record record)
        {
            if (!(record is ExpandableFieldRecord))
                return false;

            return (record.FieldLayout.FieldSettings.ExpandableFieldRecordHeaderDisplayMode != ExpandableFieldRecordHeaderDisplayMode.NeverDisplayHeader) && 
                   (record.DataPresenter.FieldSettings.ExpandableFieldRecordHeaderDisplayMode != ExpandableFieldRecordHeaderDisplayMode.NeverDisplayHeader);
        }

        /// <summary>
        /// Updated on every CellActivated event. It serves as the starting point and the fallback
        /// target for ActivateNextItem.
        /// </summary>
        private Cell _lastActiveCell;
    }
}
