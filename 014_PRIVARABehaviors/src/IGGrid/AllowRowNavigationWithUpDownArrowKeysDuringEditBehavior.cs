using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Editors;
using PRIVARA.Utilities;
using PRIVARA.ViewModels.GridEditor;

namespace PRIVARA.Behaviors.IGGrid
{
    /// <summary>
    /// Lets the arrow keys move between cells while a cell is being edited, while still leaving the
    /// keys to editors that need them, such as combo boxes, multi-line text, date editors and
    /// masked editors.
    /// </summary>
    public class AllowRowNavigationWithUpDownArrowKeysDuringEditBehavior : Behavior<DataPresenterBase>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            // PreviewKeyDown is used so the grid sees the key before the cell's editor handles it.
            AssociatedObject.PreviewKeyDown += AssociatedObject_KeyDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewKeyDown -= AssociatedObject_KeyDown;
        }

        private void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
        {
            if (AssociatedObject.ActiveCell == null)
            {
                return;
            }

            if (e.Key != Key.Up && e.Key != Key.Down && e.Key != Key.Left && e.Key != Key.Right)
            {
                return;  //get out if this isn't one of the keys we are interested in
            }

            #region KeyBoardInEditMode

            var allow = true;
            ValueEditor editor = null; //find out if this cell has an Infragistics value editor

            var valuePresenter = CellValuePresenter.FromCell(AssociatedObject.ActiveCell);
            if (valuePresenter != null)
            {
                if (valuePresenter.Editor != null)
                {
                    editor = valuePresenter.Editor;
                    // Read-only editors skip the edit-mode rules below and go straight to moving
                    // between cells.
                    if (editor.IsReadOnly) //ignore read only editors
                    {
                        allow = false;
                    }
                }
            }

            if (allow && AssociatedObject.ActiveCell.IsInEditMode)
            {
                switch (e.Key)
                {
                    case Key.Left:
                    case Key.Right:
                        //if in edit mode, don't allow left & right commands. These are for text editors and so on
                        return;

                    case Key.Up:
                    case Key.Down:
                        // Up and Down step through the combo's items and open its list, rather
                        // than leaving the cell. Once the list is open, the keys are left to the
                        // list.
                        if (editor is XamComboEditor ed)
                        {
                            if (ed.IsDropDownOpen) {
                                return;
                            }

                            //open drop down list so user can select a new value & immediately move to the next value
                            if (ed.ItemsSource == null)
                            {
                                break;
                            }

                            // ItemsSource is a plain IEnumerable, so the items are counted by
                            // enumerating them; an empty source falls through to moving between
                            // cells.
                            var count = 0;
                            foreach (var _ in ed.ItemsSource)
                            {
                                count++;
                            }

                            if (count <= 0)
                            {
                                break;
                            }

                            switch (e.Key)
                            {
                                case Key.Up:
                                    if (ed.SelectedIndex > 0)
                                    {
                                        ed.SelectedIndex -= 1; //move up to another item
                                    }
                                    else
                                    {
                                        // At the first item, or with nothing selected (-1), Up
                                        // selects the first item.
                                        ed.SelectedIndex = 0; 
                                    }
                                    break;

                                case Key.Down:
                                    if (ed.SelectedIndex < count - 1)
                                    {
                                        ed.SelectedIndex += 1;
                                    }
                                    break;
                            }

                            ed.IsDropDownOpen = true;
                            e.Handled = true;
                            return;
                        }
                        else if (editor is XamTextEditor xamTextEditor)
                        {
                            //if no text or not multi-line, change to next cell. Otherwise just move up or down one line in the memo.
                            var ed2 = xamTextEditor;

                            // Only multi-line text that already contains a line break keeps Up and
                            // Down for moving between lines.
                            if (ed2.AcceptsReturn && !string.IsNullOrEmpty(ed2.Text) && ed2.Text.Contains("\r"))
                            {
                                return; //just allow normal memo editing
                            }
                        }
                        else
                        {
                            // Without Ctrl, Up and Down change the date part; with Ctrl held,
                            // navigation falls through to the Ctrl check below, which leaves the
                            // key alone.
                            if (editor is XamDateTimeEditor && !editor.IsReadOnly && !PHDWinWPFHelper.ControlKeyIsDown)
                            {
                                //allow normal date editing up & down for day,month or year. If control key is down after editing date, we do allow change in grid
                                return;
                            }

                            // With Ctrl held, the masked editor spins its value and the key is
                            // consumed.
                            if (editor is XamMaskedEditor xamMaskedEditor && PHDWinWPFHelper.ControlKeyIsDown)
                            {
                                //allow normal time editing and allow change in grid when control key pressed
                                var ed2 = xamMaskedEditor;

                                switch (e.Key)
                                {
                                    case Key.Up:
                                        ed2.ExecuteCommand(MaskedEditorCommands.SpinUp);
                                        break;

                                    case Key.Down:
                                        ed2.ExecuteCommand(MaskedEditorCommands.SpinDown);
                                        break;
                                }

                                e.Handled = true;
                                return;
                            }
                        }
                        break;
                }
            }

            #endregion KeyBoardInEditMode

            // Ctrl plus an arrow key is left to the grid's own handling.
            if (PHDWinWPFHelper.ControlKeyIsDown)
            {
                return; //get out if control key down as it's used for fast scrolling
            }

            // Checked again because the edit-mode handling above may have changed the active cell.
            if (AssociatedObject.ActiveCell == null)
            {
                return;
            }

            var shiftKeyDown = PHDWinWPFHelper.ShiftKeyIsDown;
            if (shiftKeyDown)
            {
                // Shift keeps the current cell in the selection so a range can grow.
                AssociatedObject.ActiveCell.IsSelected = true;
            }

            switch (e.Key)
            {
                case Key.Up:
                case Key.Down:
                    var goingDown = e.Key == Key.Down;
                    // Moves to the cell above or below in the same column through the helper; the
                    // grid commands are used only when the helper finds no cell.
                    var nextCell = GridEditorDataHelper.GetNextVerticalCell(AssociatedObject.ActiveCell, goingDown);
                    if (nextCell != null)
                    {
                        AssociatedObject.ActiveCell = nextCell;

                        if (!shiftKeyDown)    //only clear others is shift key not down, as it's used for multi select if down
                        {
                            AssociatedObject.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
                        }

                        nextCell.IsSelected = true;
                        e.Handled = true;
                    }
                    else
                    {
                        if (goingDown)
                        {
                            //for some reason 'command below' goes to another col then last one, so I calculate position manually above
                            e.Handled = AssociatedObject.ExecuteCommand(DataPresenterCommands.CellBelow);
                        }
                        else
                        {
                            e.Handled = AssociatedObject.ExecuteCommand(DataPresenterCommands.CellAbove);
                        }
                    }
                    break;

                case Key.Left:
                    e.Handled = AssociatedObject.ExecuteCommand(DataPresenterCommands.CellLeft);
                    break;

                case Key.Right:
                    e.Handled = AssociatedObject.ExecuteCommand(DataPresenterCommands.CellRight);
                    break;
            }

            // After a move without Shift, the new cell goes straight into edit mode so typing can
            // continue.
            if (!shiftKeyDown && e.Handled)
            {
                AssociatedObject.ExecuteCommand(DataPresenterCommands.StartEditMode);
            }
        }
    }
}
