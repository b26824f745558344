/*
 * Moves to the nearest bookmarked case after the open case in case list order. Each bookmark row
 * holds its case id in the first column, and that id is mapped to its list index.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Input;
using PRIVARA.Common;

namespace PRIVARA.ViewModels.CaseList
{
    /// <summary>
    /// Opens the first bookmarked case below the open case in the case list.
    /// </summary>
    public class NextBookmarkCommand : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return CaseListDataUtilities.Instance.GetBookmarks().Count > 0;
        }

        public void Execute(object parameter)
        {
            var utilities = CaseListDataUtilities.Instance;
            int current = utilities.GetCaseIndexById(CurrentUser.CurrentCaseId);
            // With the open case at index 4 and bookmarks at 2, 7 and 9, this picks 7; with none
            // past 4 nothing moves, as there is no wrap to the top.
            var next = utilities.GetBookmarks()
                .Select(row => row.Field<int>(0))
                .Select(id => new { id, index = utilities.GetCaseIndexById(id) })
                .Where(b => b.index > current)
                .OrderBy(b => b.index)
                .FirstOrDefault();
            if (next != null) CurrentCaseCl.Instance.MoveToCaseById(next.id);
        }
    }
}
