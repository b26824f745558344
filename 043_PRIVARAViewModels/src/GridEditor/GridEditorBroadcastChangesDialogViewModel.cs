/*
 * Sets up the inherited broadcast-changes dialog with grid-editor texts from UIResources. These
 * are the title, the message, the confirmation, the in-progress text, the apply button and the
 * sent notice. The constructor assigns every text before it fills BroadcastList.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PRIVARA.ViewModels.Dialog;

namespace PRIVARA.ViewModels.GridEditor
{
    public class GridEditorBroadcastChangesDialogViewModel : BroadcastChangesDialogViewModel
    {
        #region Constructor
        public GridEditorBroadcastChangesDialogViewModel(List<string> broadcastList)
        {
            DialogTitle = Resources.Properties.UIResources.GridEditorBroadcastChangesDialogTitle;
            BroadcastChangesDialogMessage = Resources.Properties.UIResources.GridEditorBroadcastChangesDialogMessage;
            BroadcastChangesDialogConfirmMessage = Resources.Properties.UIResources.GridEditorBroadcastChangesDialogConfirmMessage;
            BroadcastChangesDialogBeingAppliedMessage = Resources.Properties.UIResources.GridEditorBroadcastChangesDialogBeingAppliedMessage;
            BroadcastChangesDialogApplyButtonText = Resources.Properties.UIResources.GridEditorBroadcastChangesDialogApplyButtonText;
            BroadcastChangesDialogSentMessage = Resources.Properties.UIResources.GridEditorBroadcastChangesDialogSentMessage;

            // Copies the caller's list into a new ObservableCollection, so later changes to that
            // list are not reflected here; a null list throws at this point.
            this.BroadcastList = new ObservableCollection<string>(broadcastList);
        }
        #endregion
    }
}
