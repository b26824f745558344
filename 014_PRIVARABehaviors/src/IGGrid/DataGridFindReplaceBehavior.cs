/*
 * Lets a view search and edit the text of a XamDataGrid's cells through two commands.
 * FindNextCommand puts the cells of each DataRecord in Records into one list. Starting just after
 * the active cell, it activates and scrolls to the first cell whose text holds FindText, ignoring
 * case. ReplaceNextCommand first rewrites every match in the active cell with ReplaceText, then
 * runs the same search. Both commands can run only once DataGrid is set and FindText is not empty,
 * so the search code never sees a null grid or an empty pattern.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using Infragistics.Windows.DataPresenter;

namespace PRIVARA.Behaviors.IGGrid
{
    /// <summary>
    /// Find and replace over the cells of a grid, for a search bar: FindNext activates the next
    /// cell after the active one (row by row, wrapping round) whose text holds FindText, ignoring
    /// case; ReplaceNext replaces FindText in the active cell when it holds it, then finds the next.
    /// </summary>
    public class DataGridFindReplaceBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty FindTextProperty = DependencyProperty.Register(
            nameof(FindText), typeof(string), typeof(DataGridFindReplaceBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty ReplaceTextProperty = DependencyProperty.Register(
            nameof(ReplaceText), typeof(string), typeof(DataGridFindReplaceBehavior), new PropertyMetadata(null));

        public DataGridFindReplaceBehavior()
        {
            // FindNext returns a bool, so it is wrapped in a lambda to fit the Action the command
            // takes.
            FindNextCommand = new Command(() => FindNext(), () => DataGrid != null && !string.IsNullOrEmpty(FindText));
            ReplaceNextCommand = new Command(ReplaceNext, () => DataGrid != null && !string.IsNullOrEmpty(FindText));
        }

        public XamDataGrid DataGrid { get; set; }

        public string FindText
        {
            get => (string)GetValue(FindTextProperty);
            set => SetValue(FindTextProperty, value);
        }

        public string ReplaceText
        {
            get => (string)GetValue(ReplaceTextProperty);
            set => SetValue(ReplaceTextProperty, value);
        }

        public Command FindNextCommand { get; }

        public Command ReplaceNextCommand { get; }

        /// <summary>
        /// True when a matching cell was found and made active.
        /// </summary>
        private bool FindNext()
        {
            List<Cell> cells = DataGrid.Records.OfType<DataRecord>().SelectMany(r => r.Cells).ToList();
            // IndexOf gives -1 when no cell is active, so the scan then starts at the first cell.
            int start = cells.IndexOf(DataGrid.ActiveCell);
            // i runs up to Count, so the active cell itself is checked last: with 5 cells and
            // index 2 active, the order is 3, 4, 0, 1, 2. An empty grid skips the loop and returns
            // false.
            for (int i = 1; i <= cells.Count; i++)
            {
                Cell cell = cells[(start + i + cells.Count) % cells.Count];
                if (Matches(cell))
                {
                    DataGrid.ActiveCell = cell;
                    DataGrid.BringCellIntoView(cell);
                    return true;
                }
            }
            return false;
        }

        private void ReplaceNext()
        {
            Cell cell = DataGrid.ActiveCell;
            if (cell != null && Matches(cell))
                cell.Value = ReplaceIgnoringCase(Convert.ToString(cell.Value, CultureInfo.CurrentCulture), FindText, ReplaceText ?? string.Empty);
            // The search runs whether or not a replacement was made, so an active cell without a
            // match just moves on to the next matching cell.
            FindNext();
        }

        private bool Matches(Cell cell)
        {
            string text = Convert.ToString(cell.Value, CultureInfo.CurrentCulture);
            return text != null && text.IndexOf(FindText, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        private static string ReplaceIgnoringCase(string text, string find, string replace)
        {
            int index;
            int from = 0;
            while ((index = text.IndexOf(find, from, StringComparison.CurrentCultureIgnoreCase)) >= 0)
            {
                text = text.Substring(0, index) + replace + text.Substring(index + find.Length);
                // Searching resumes after the inserted text, so a replacement that holds FindText
                // is not matched again. For "Abcab" with "ab" to "x": "xcab" searched from 1, then
                // "xcx" from 3, then no match.
                from = index + replace.Length;
            }
            return text;
        }

        /// <summary>
        /// A command that the view runs from its key handlers without a parameter.
        /// </summary>
        public class Command : ICommand
        {
            private readonly Action _execute;
            private readonly Func<bool> _canExecute;

            public Command(Action execute, Func<bool> canExecute)
            {
                _execute = execute;
                _canExecute = canExecute;
            }

            public event EventHandler CanExecuteChanged
            {
                // Tied to RequerySuggested, so WPF re-checks CanExecute when it requeries
                // commands, such as after input, and picks up a newly set DataGrid or FindText.
                add => CommandManager.RequerySuggested += value;
                remove => CommandManager.RequerySuggested -= value;
            }

            public bool CanExecute() => _canExecute();

            public void Execute() => _execute();

            /// <summary>
            /// The parameter is ignored.
            /// </summary>
            bool ICommand.CanExecute(object parameter) => CanExecute();

            void ICommand.Execute(object parameter) => Execute();
        }
    }
}
