/*
 * Turns Enter inside an editing cell into a vertical move: the grid moves to the cell below, or to
 * the cell above when Shift is held, and edit mode is started on the new cell. Keys other than
 * Enter, and Enter outside edit mode, are left to the grid.
 */
using Infragistics.Windows.DataPresenter;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace PRIVARA.Behaviors.IGGrid
{
    public class NavigateDownOnEnterBehavior : Behavior<XamDataGrid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewKeyDown += AssociatedObjectPreviewKeyDown;
        }
        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewKeyDown -= AssociatedObjectPreviewKeyDown;
        }

        private void AssociatedObjectPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && AssociatedObject.ActiveCell != null && AssociatedObject.ActiveCell.IsInEditMode)
            {
                if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    AssociatedObject.ExecuteCommand(DataPresenterCommands.CellAbove);
                }
                else
                {
                    AssociatedObject.ExecuteCommand(DataPresenterCommands.CellBelow);
                }
                // The move commands alone would leave the new cell out of edit mode. The key event
                // is not marked handled, so Enter continues routing afterwards.
                AssociatedObject.ExecuteCommand(DataPresenterCommands.StartEditMode);
            }
        }
    }
}
