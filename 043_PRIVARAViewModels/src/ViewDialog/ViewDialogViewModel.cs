using System.Collections.Generic;
using PRIVARA.Core;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.PhdSql.CaseList;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// The saved views dialog: the user's saved sorts (views) and how the dialog was closed.
    /// </summary>
    public class ViewDialogViewModel : DialogViewModel
    {
        public static ViewDialogViewModel Instance { get; } = new ViewDialogViewModel();

        private SortOrderStruc _selectedSort;

        /// <summary>
        /// The dialog was opened to make a new view rather than to edit a saved one.
        /// </summary>
        public bool IsNew { get; set; }

        /// <summary>
        /// The saved sorts by their id.
        /// </summary>
        public Dictionary<int, SortOrderStruc> Sorts { get; } = new Dictionary<int, SortOrderStruc>();

        public SortOrderStruc SelectedSort => _selectedSort;

        public void LoadSorts()
        {
            Sorts.Clear();
            foreach (SortOrderStruc sort in new C_ListSortOrder().getAllSorts())
            {
                Sorts[sort.C_ListSortOrderId] = sort;
            }
        }

        public void OnSortChanged(SortOrderStruc sort)
        {
            _selectedSort = sort;
            OnPropertyChanged(nameof(SelectedSort));
        }
    }
}
