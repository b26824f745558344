/*
 * Models one saved view as a tree node that always counts as a favourite and carries a public flag
 * whose setter also notifies listeners of the derived IsPrivate value.
 */
using System.Windows;
using PRIVARA.PhdSql.CaseList;
using PRIVARA.PhdSql.Framework;
using PRIVARA.PhdSql.Tables.Users;

namespace PRIVARA.ViewModels.ViewDialog
{
    public class SavedViewViewModel : TreenodeViewModel
    {
        #region TreenodeViewModel overrides
        public override bool IsInFavList
        {
            get { return true; }
            set { }
        }
        #endregion


        private bool _isPublic;

        public bool IsPublic
        {
            get => _isPublic;
            set
            {
                _isPublic = value;
                OnPropertyChanged(nameof(IsPublic));
                OnPropertyChanged(nameof(IsPrivate));
            }
        }
        public bool IsPrivate => !IsPublic;

        /// <summary>
        /// Returns null when nothing is selected or the base class's static selected node is not a
        /// saved view.
        /// </summary>
        public static SavedViewViewModel SelectedItem => TreenodeViewModel._selectedItem as SavedViewViewModel;
    }
}
