/*
 * On load, marks the ownership as reversion type "Payout", picks its cash flow option from the
 * discount rate, and expands the editor for records being inserted.
 */
using System.Windows;
using PRIVARA.Common;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls.Controls.CaseEdit
{
    /// <summary>
    /// Interaction logic for UcOwnershipPayout.xaml
    /// </summary>
    public partial class UcOwnershipPayout
    {
        public UcOwnershipPayout()
        {
            InitializeComponent();
            Loaded += UcOwnershipPayoutLoaded;
        }

        private void UcOwnershipPayoutLoaded(object sender, RoutedEventArgs e)
        {
            var owner = DataContext as CaseOwnershipCl;
            if (owner == null)
                return;
            // Both assignments are made between IncrementLoading and DecrementLoading.
            PhdBaseCl<CaseOwnershipCl>.IncrementLoading();
            owner.SelectedReversionType = "Payout";

            // A rate of 0.05 gives "Discounted"; a rate of zero or below gives "Non Discounted".
            owner.CashFlowOptionSelected = owner.DiscountRate > 0 ? "Discounted" : "Non Discounted";

            PhdBaseCl<CaseOwnershipCl>.DecrementLoading();

            if (owner.Dirty != RecordStatus.Insert)
                return;
            OwnExp.IsExpanded = true;

        }
    }
}
