/*
 * Prepares a TextBox that edits a data grid cell. After focusing it, a deferred step checks
 * whether the parent cell matches PrivaraDataGrid.LastKeyEditCell, either by being that cell or by
 * sharing its DataContext. On a match the caret goes to the end of the text; otherwise all text is
 * selected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace PRIVARA.Controls.Behaviors {
  public class DataGridCellEditBoxBehavior : Behavior<TextBox> {
    protected override void OnAttached() {
      base.OnAttached();
      if (AssociatedObject == null) {
        return;
      }
      // Focus is taken now, and again inside the dispatcher callback, which runs after work
      // already queued.
      Keyboard.Focus(AssociatedObject);
      Dispatcher.BeginInvoke(new Action(() => {
        Keyboard.Focus(AssociatedObject);
        if (VisualTreeHelper.GetParent(AssociatedObject) is DataGridCell cell) {
          if (PrivaraDataGrid.LastKeyEditCell != null) {
            if (cell == PrivaraDataGrid.LastKeyEditCell || cell.DataContext == PrivaraDataGrid.LastKeyEditCell.DataContext) {
              AssociatedObject.Select(AssociatedObject.Text.Length, 0);
              AssociatedObject.CaretIndex = AssociatedObject.Text.Length;
              // Clearing the marker makes the caret-at-end rule apply to one edit only; the next
              // edit box selects all.
              PrivaraDataGrid.LastKeyEditCell = null;
              return;
            }
          }
        }
        AssociatedObject.SelectAll();
        return;
      }));
    }
  }
}
