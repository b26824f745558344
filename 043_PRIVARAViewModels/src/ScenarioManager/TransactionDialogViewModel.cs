/*
 * Sets up the inherited broadcast-changes dialog to confirm a list of pending changes held as
 * string key/value pairs. The constructor sets the dialog texts and puts an empty list in place of
 * null. It stores the list through Transactions so a change notification is raised, and sets the
 * width to 600.
 */
#region Using Directives

using System.Collections.Generic;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Dialog;

#endregion

namespace PRIVARA.ViewModels.ScenarioManager
{
    /// <summary>
    /// This represents the broadcasting confirmation window.
    /// </summary>
    public class TransactionDialogViewModel : BroadcastChangesDialogViewModel
    {
        public TransactionDialogViewModel(IList<KeyValuePair<string,string>> transactions)
        {
            DialogTitle = UIResources.ScenarioManagerChangeConfirmationTitle;
            // These three messages reuse the single-user dialog's texts; only the title and the
            // button label differ.
            BroadcastChangesDialogMessage =
                UIResources.ScenarioManagerSingleUserConfirmation;
            BroadcastChangesDialogConfirmMessage =
                UIResources.ScenarioManagerSingleUserApplyConfirmation;
            BroadcastChangesDialogBeingAppliedMessage =
                UIResources.ScenarioManagerSingleUserDefaultBroadcast;
            BroadcastChangesDialogApplyButtonText =
                UIResources.ScenarioManagerApplyChangesButtonLabel;

            if (transactions == null)
            {
                transactions = new List<KeyValuePair<string, string>>();
            }

            Transactions = transactions;

            DefaultWidth = 600;
        }


        private IList<KeyValuePair<string, string>> _transactions;

        public IList<KeyValuePair<string, string>> Transactions
        {
            get { return _transactions; }
            set
            {
                _transactions = value;
                // The literal must match the property name, or bound views will not refresh.
                OnPropertyChanged("Transactions");
            }
        }
    }
}
