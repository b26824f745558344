/*
 * Lets the user review a case list's bookmarks in a dialog, remove some or all of them, and then
 * either commit or discard those removals. Assigning Bookmarks takes a snapshot of the rows as the
 * baseline. Delete and Clear only edit the live collection. Save compares the baseline against
 * what remains, by case id, and deletes the missing bookmarks through the case list data
 * utilities. Cancel closes without touching stored bookmarks, and SelectInCaseList passes the
 * selected rows to a callback supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;

namespace PRIVARA.ViewModels.CaseList
{
    public class ManageBookmarksViewModel : DialogViewModel
    {
        private readonly CaseListDataUtilities _caseListData;
        private IList<DataRow> _initialBookmarks;
        private ObservableCollection<DataRow> _bookmarks;

        public ManageBookmarksViewModel(CaseListDataUtilities caseListData)
        {
            _caseListData = caseListData;
            DialogTitle = Resources.Properties.UIResources.BookmarksManage;
            SelectedBookmarks = new ObservableCollection<DataRow>();
            Bookmarks = new ObservableCollection<DataRow>();
            InitializeCommands();
        }

        public string BookmarkedCases
        {
            // Derived from the live collection, so it must be re-raised after every edit to
            // Bookmarks; for example a count of 1 gives "1 Case Bookmarked." while 0 or 3 use the
            // plural "Cases".
            get { return Bookmarks.Count.ToString() + (Bookmarks.Count == 1 ? " Case Bookmarked." : " Cases Bookmarked."); }
        }

        public ObservableCollection<DataRow> Bookmarks
        {
            get
            {
                return _bookmarks;
            }
            set
            {
                _bookmarks = value;
                // The copy is the baseline that Save compares against; it stays fixed while the
                // live collection is edited, and assigning a new collection resets it.
                _initialBookmarks = new List<DataRow>(value); // create a copy
                OnPropertyChanged("Bookmarks");
                OnPropertyChanged("BookmarkedCases");
            }
        }

        public ObservableCollection<DataRow> SelectedBookmarks { get; set; }

        public IList<SortFieldViewModel> SortedFields { get; set; }
        
        public ICommand SelectInCaseListCommand { get; private set; }

        public ICommand DeleteBookmarksCommand { get; private set; }

        public ICommand ClearBookmarksCommand { get; private set; }

        public ICommand SaveCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }
        
        public Action<IEnumerable<DataRow>> SelectCallback { get; set; }
        
        private void SelectInCaseList()
        {
            SelectCallback?.Invoke(SelectedBookmarks);
        }

        private void Cancel()
        {
            DialogService.Instance.CloseDialogByViewModel(this);
        }

        private void Save()
        {
            // While loading is in progress, Save returns without closing the dialog or deleting
            // anything.
            if (LoadingViewModel.Instance.Loading)
            {
                return;
            }

            MouseManager.SetCursor(true);
            // A baseline row counts as kept if any remaining row has the same case id; for
            // example, a baseline of A, B, C with Bookmarks holding A and C deletes only B.
            foreach (DataRow rec in _initialBookmarks)
            {
                var exists = false;
                foreach (DataRow thisBookmark in Bookmarks)
                {
                    if (_caseListData.GetCaseIdByRow(thisBookmark) == _caseListData.GetCaseIdByRow(rec))
                    {
                        exists = true;
                    }
                }

                if (!exists)
                {
                    _caseListData.DeleteBookmark(rec);
                }
            }

            DialogService.Instance.CloseDialogByViewModel(this);
            MouseManager.SetCursor(false);
        }

        private bool HasSelectedBookmarks()
        {
            return Bookmarks != null
                   && Bookmarks.Count > 0
                   && SelectedBookmarks != null
                   && SelectedBookmarks.Count > 0;
        }

        private void DeleteBookmarks()
        {
            foreach (var member in SelectedBookmarks)
            {
                Bookmarks.Remove(member);
            }

            // The ObservableCollection notifies about its own items but not about BookmarkedCases,
            // so the count text is refreshed here by hand.
            OnPropertyChanged("BookmarkedCases");
        }

        private bool HasBookmarks()
        {
            return Bookmarks != null
                   && Bookmarks.Count > 0;
        }

        private void ClearBookmarks()
        {
            Bookmarks.Clear();
            OnPropertyChanged("BookmarkedCases");
        }

        private void InitializeCommands()
        {
            // Select and Delete are enabled only when rows exist and some are selected, and Clear
            // when any rows exist; Save and Cancel are given no enabling condition.
            SelectInCaseListCommand = new DelegateCommand(SelectInCaseList, HasSelectedBookmarks);
            DeleteBookmarksCommand = new DelegateCommand(DeleteBookmarks, HasSelectedBookmarks);
            ClearBookmarksCommand = new DelegateCommand(ClearBookmarks, HasBookmarks);
            SaveCommand = new DelegateCommand(Save);
            CancelCommand = new DelegateCommand(Cancel);
        }
    }
}
