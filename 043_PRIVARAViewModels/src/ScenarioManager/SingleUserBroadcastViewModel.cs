/*
 * Sets up the inherited broadcast-changes dialog with single-user wording. The constructor fills
 * the title, confirmation, apply-confirmation and in-progress messages, and the apply button label
 * from UIResources. It adds no behaviour of its own.
 */
#region Using Directives

using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Dialog;

#endregion

namespace PRIVARA.ViewModels.ScenarioManager
{
    /// <summary>
    /// This represents the broadcasting confirmation window only when the single user is
    /// logged in.
    /// </summary>
    public class SingleUserBroadcastViewModel : BroadcastChangesDialogViewModel
    {
        /// <summary>
        /// Takes no arguments, and all wording comes from resource strings, so changing the text
        /// means editing UIResources rather than this class.
        /// </summary>
        public SingleUserBroadcastViewModel()
        {
            DialogTitle = UIResources.ScenarioManagerSingleUserTitle;
            BroadcastChangesDialogMessage =
                UIResources.ScenarioManagerSingleUserConfirmation;
            BroadcastChangesDialogConfirmMessage =
                UIResources.ScenarioManagerSingleUserApplyConfirmation;
            BroadcastChangesDialogBeingAppliedMessage =
                UIResources.ScenarioManagerSingleUserDefaultBroadcast;
            BroadcastChangesDialogApplyButtonText =
                UIResources.ScenarioManagerSingleUserApplyButtonLabel;
        }
    }
}
