/*
 * On load, marks the CaseOwnershipCl in DataContext as reversion type "Cum". For a record being
 * inserted, it also expands the editor and preselects the first entry of its product list in the
 * product combo box.
 */
using System.Windows;
using PRIVARA.Common;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls.Controls.CaseEdit
{
    /// <summary>
    /// Interaction logic for UcOwnershipCum.xaml
    /// </summary>
    public partial class UcOwnershipCum
    {
        public UcOwnershipCum()
        {
            InitializeComponent();
            Loaded += UcOwnershipCumLoaded;
        }

        private void UcOwnershipCumLoaded(object sender, RoutedEventArgs e)
        {
            CaseOwnershipCl owner = DataContext as CaseOwnershipCl;
            if (owner == null)
                return;

            owner.SelectedReversionType = "Cum";

            if (owner.Dirty != RecordStatus.Insert)
                return;

            OwnExp.IsExpanded = true;
            // On an empty product list CurrentObject is null, so nothing is preselected.
            owner.ProductList.MoveCurrentToFirst();
            QualifiedProductCl item = (QualifiedProductCl)owner.ProductList.CurrentObject;

            if (item == null)
                return;

            cbProduct.SelectedValue = item.CorpProductId;
        }
    }
}
