using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Core;

namespace PRIVARA.Behaviors.IGGrid
{
    /// <summary>
    /// Spreadsheet-like editing of a grid: clipboard and select-all commands that views bind to
    /// their menus and keys, run on the grid while it is editable, and Enter and Tab moving on to
    /// the next cell.
    /// </summary>
    public class DataGridEditingBehavior : GridEditBaseBehavior
    {
        public DataGridEditingBehavior()
        {
            CutCommand = new DelegateCommand(() => ApplicationCommands.Cut.Execute(null, AssociatedObject), () => CanEdit && ApplicationCommands.Cut.CanExecute(null, AssociatedObject));
            CopyCommand = new DelegateCommand(() => ApplicationCommands.Copy.Execute(null, AssociatedObject), () => AssociatedObject != null && ApplicationCommands.Copy.CanExecute(null, AssociatedObject));
            PasteCommand = new DelegateCommand(() => ApplicationCommands.Paste.Execute(null, AssociatedObject), () => CanEdit && ApplicationCommands.Paste.CanExecute(null, AssociatedObject));
            SelectAllCommand = new DelegateCommand(() => ApplicationCommands.SelectAll.Execute(null, AssociatedObject), () => AssociatedObject != null);
        }

        public ICommand CutCommand { get; }

        public ICommand CopyCommand { get; }

        public ICommand PasteCommand { get; }

        public ICommand SelectAllCommand { get; }

        private bool CanEdit => AssociatedObject != null && !IsReadOnly;

        /// <summary>
        /// Enter moves to the cell below and Tab to the next cell, as in a spreadsheet; with
        /// acceptEdit the cell being edited keeps its new value first. True when the key was used.
        /// </summary>
        public static bool OnExcelLikeKeyAction(XamDataGrid dataGrid, Key key, bool acceptEdit)
        {
            if (dataGrid == null || dataGrid.ActiveCell == null)
                return false;

            RoutedCommand move;
            if (key == Key.Enter)
                move = DataPresenterCommands.CellBelow;
            else if (key == Key.Tab)
                move = DataPresenterCommands.CellNextByTab;
            else
                return false;

            if (acceptEdit && dataGrid.ActiveCell.IsInEditMode)
                dataGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndAcceptChanges);
            return dataGrid.ExecuteCommand(move);
        }
    }
}
