/*
 * On load, marks the ownership in DataContext as reversion type "Date" and refreshes the link date
 * text; only records being inserted get their editor expanded.
 */
using System.Windows;
using PRIVARA.Common;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls.Controls.CaseEdit
{
    /// <summary>
    /// Interaction logic for UcOwnershipDate.xaml
    /// </summary>
    public partial class UcOwnershipDate
    {
        public UcOwnershipDate()
        {
            InitializeComponent();
            Loaded += UcOwnershipDateLoaded;
        }

        private void UcOwnershipDateLoaded(object sender, RoutedEventArgs e)
        {
            CaseOwnershipCl owner = DataContext as CaseOwnershipCl;
            if (owner == null)
                return;

            owner.SelectedReversionType = "Date";

            // The refresh runs before the Insert check, so existing records get it too.
            OwnershipLinkDateButton.LinkDate.UpdateText();

            if (owner.Dirty != RecordStatus.Insert)
                return;

            OwnExp.IsExpanded = true;
        }
    }
}
