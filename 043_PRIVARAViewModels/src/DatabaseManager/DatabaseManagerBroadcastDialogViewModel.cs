/*
 * Sets up the inherited broadcast-changes dialog for a database delete or restore by filling its
 * title, messages and button text from resource templates, the operation name and the database
 * name. The list of recipients is copied into the collection the dialog shows.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Dialog;

namespace PRIVARA.ViewModels.DatabaseManager
{
    public class DatabaseManagerBroadcastDialogViewModel : BroadcastChangesDialogViewModel
    {
        public DatabaseManagerBroadcastDialogViewModel(List<string> broadcastList, DatabaseManagerBroadcastOperation operation, string dbName)
        {
            DialogTitle = UIResources.DatabaseManagerSingleUserTitle;
            BroadcastChangesDialogMessage = string.Format(UIResources.DatabaseManagerBroadcastDialogMessage, operation.ToString(), dbName);
            BroadcastChangesDialogConfirmMessage = string.Format(UIResources.DatabaseManagerBroadcastDialogConfirmMsg, operation.ToString());
            BroadcastChangesDialogApplyButtonText = operation.ToString();
            // Only Delete is worded as "Deleted"; every other operation value reads as "Restored".
            BroadcastChangesDialogBeingAppliedMessage = string.Format(UIResources.DatabaseManagerBroadcastBeingAppliedMsg, dbName, operation == DatabaseManagerBroadcastOperation.Delete ? "Deleted": "Restored");
            // The collection is built from a copy of the caller's list, so later changes to that
            // list do not reach the dialog.
            BroadcastList = new ObservableCollection<string>(broadcastList);
        }
    }
}
