/*
 * Moves to the nearest bookmarked case before the open case in case list order, mapping each
 * bookmark row's first-column case id to its list index.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Input;
using PRIVARA.Common;

namespace PRIVARA.ViewModels.CaseList
{
    /// <summary>
    /// Opens the last bookmarked case above the open case in the case list.
    /// </summary>
    public class PreviousBookmarkCommand : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Enabled whenever any bookmark exists, even when none lies above the open case.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return CaseListDataUtilities.Instance.GetBookmarks().Count > 0;
        }

        public void Execute(object parameter)
        {
            var utilities = CaseListDataUtilities.Instance;
            int current = utilities.GetCaseIndexById(CurrentUser.CurrentCaseId);
            // With the open case at index 4 and bookmarks at 1, 2 and 7, this picks 2, the largest
            // index below 4. Indexes below zero are never chosen, and with none left nothing
            // moves.
            var previous = utilities.GetBookmarks()
                .Select(row => row.Field<int>(0))
                .Select(id => new { id, index = utilities.GetCaseIndexById(id) })
                .Where(b => b.index >= 0 && b.index < current)
                .OrderByDescending(b => b.index)
                .FirstOrDefault();
            if (previous != null) CurrentCaseCl.Instance.MoveToCaseById(previous.id);
        }
    }
}
