/*
 * Exposes case-list commands through IPetroToPhdWinAPIInterface: each call runs synchronously on
 * the WPF UI thread, returns false while a dialog is open or loading is in progress, and otherwise
 * forwards to the shared CaseListViewModel instance and returns true. Small data classes for group
 * selection, reload requests and saved layout follow.
 */
using System.Collections.Generic;
using System.Windows;
using PRIVARA.Common.Interfaces;

namespace PRIVARA.ViewModels.CaseList
{
    public class PetroToPhdWinAPI : IPetroToPhdWinAPIInterface
    {
        public bool ActivateCase(int caseId)
        {
            if (caseId == 0) return false;
            // Invoke blocks the caller until the lambda has run on the UI thread, so the returned
            // bool tells whether the command was forwarded; the busy check is read on that same
            // thread.
            return Application.Current.Dispatcher.Invoke(() =>
            {
                if (!ValidateAbleToProcess()) return false;
                CaseListViewModel.Instance.SelectCaseById(caseId, true);
                return true;
            });
        }

        public bool BookmarkCases(IList<int> caseIds)
        {
            // An empty list returns false without dispatching anything.
            if (caseIds?.Count == 0) return false;
            return Application.Current.Dispatcher.Invoke(() =>
            {
                if (!ValidateAbleToProcess()) return false;
                CaseListViewModel.Instance.BookmarkCases(caseIds);
                return true;
            });
        }

        public bool SelectCases(IList<int> caseIds)
        {
            if (caseIds?.Count == 0) return false;
            return Application.Current.Dispatcher.Invoke(() =>
            {
                if (!ValidateAbleToProcess()) return false;
                CaseListViewModel.Instance.SelectCases(caseIds);
                return true;
            });
        }

        /// <summary>
        /// True only when no dialog is open and loading is false.
        /// </summary>
        private bool ValidateAbleToProcess()
        {
            return !Classes.DialogService.Instance.DialogOpen() &&
                   !LoadingViewModel.Instance.Loading;
        }
    }

    public class SelectGroupParameter
    {
        public GroupSelectionType SelectionType { get; set; }
        public System.Data.DataRowView BlindRowView { get; set; }
    }

    public class ReloadRequest
    {
        public int SortId { get; set; }
        public int FilterId { get; set; }
    }

    /// <summary>
    /// Data Structure for remembering case list layout in the application settings
    /// </summary>
    public class CaseListCustomizations
    {
        public CaseListCustomizations()
        {
            // Starts every instance with an empty dictionary, not null, before any widths are
            // stored.
            ColumnWidths = new Dictionary<string, double>();
        }

        public int SortId { get; set; }

        /// <summary>
        /// Dictionary remembers each column's width by column name
        /// </summary>
        public Dictionary<string, double> ColumnWidths { get; set; }
    }
}
