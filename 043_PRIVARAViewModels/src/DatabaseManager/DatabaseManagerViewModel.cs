/*
 * Lists the program's databases and the server's backup files for a dialog, and runs backup,
 * restore and delete actions on them through the database manager classes. The constructor builds
 * the two collections and four commands, then calls Load, so the lists are filled as soon as the
 * dialog is created. Each action reads the current user's server, database and login when it runs,
 * and uses the TrustedConnection flag to choose between a trusted connection and a user name with
 * password. The delete actions remove an entry from its list only after the manager reports
 * success. Backup and restore leave the lists unchanged and only report that they started.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.PhdSql.ManageDatabase.BkupRestore;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;

namespace PRIVARA.ViewModels.DatabaseManager
{
    /// <summary>
    /// The Database Manager dialog: the program's databases on the current server and the backup
    /// files in the server's backup folder, with commands to back up, restore and delete them.
    /// </summary>
    public class DatabaseManagerViewModel : DialogViewModel
    {
        public DatabaseManagerViewModel()
        {
            DialogTitle = Resources.Properties.UIResources.DatabaseManagerTitle;
            CanResize = true;
            Databases = new ObservableCollection<DatabaseViewModel>();
            Backups = new ObservableCollection<BackupViewModel>();
            // Each command can run only with a selected item, so a null parameter keeps its button
            // disabled.
            BackupCommand = new DelegateCommand<DatabaseViewModel>(BackupExecute, database => database != null);
            DeleteDatabaseCommand = new DelegateCommand<DatabaseViewModel>(DeleteDatabaseExecute, database => database != null);
            RestoreCommand = new DelegateCommand<BackupViewModel>(RestoreExecute, backup => backup != null);
            DeleteBackupCommand = new DelegateCommand<BackupViewModel>(DeleteBackupExecute, backup => backup != null);
            // Load runs last, after both collections exist, because it clears and then fills them.
            Load();
        }

        public ObservableCollection<DatabaseViewModel> Databases { get; }

        public ObservableCollection<BackupViewModel> Backups { get; }

        public DelegateCommand<DatabaseViewModel> BackupCommand { get; }

        public DelegateCommand<DatabaseViewModel> DeleteDatabaseCommand { get; }

        public DelegateCommand<BackupViewModel> RestoreCommand { get; }

        public DelegateCommand<BackupViewModel> DeleteBackupCommand { get; }

        public string DatabasesTabHeaderText =>
            string.Format(Resources.Properties.UIResources.DatabaseManagerDBTabTitle, CurrentUserClass.Instance.ServerName);

        /// <summary>
        /// All trailing backslashes are cut, so a server name ending in a backslash is passed
        /// without it; a null server name stays null.
        /// </summary>
        private static string ServerName => CurrentUserClass.Instance.ServerName?.TrimEnd('\\');

        /// <summary>
        /// The current user's login on the current database, as the manager classes take it.
        /// </summary>
        private static dbMgrBase CreateManager()
        {
            var user = CurrentUserClass.Instance;
            // Backup and restore make the same TrustedConnection test below; when it is false, the
            // stored user name and password go to the manager.
            return user.TrustedConnection
                       ? new dbMgrBase(ServerName, user.DatabaseName)
                       : new dbMgrBase(ServerName, user.DatabaseName, user.DdUserName, user.DdPassword);
        }

        /// <summary>
        /// Reads the program's databases and the backup files of the server's backup folder.
        /// </summary>
        public void Load()
        {
            // Clearing first lets Load be called again to refresh the lists without every entry
            // appearing twice.
            Databases.Clear();
            Backups.Clear();

            // Databases are read before backups, so if reading the backups fails, the databases
            // already added stay listed.
            try
            {
                var manager = CreateManager();
                foreach (var database in manager.getDatabaseNames())
                {
                    Databases.Add(new DatabaseViewModel
                    {
                        DatabaseName = database.DisplayName,
                        FullName = database.FullName,
                        Owner = database.Owner,
                        DateCreated = database.CreationDate
                    });
                }

                foreach (var file in manager.getBackupFiles())
                {
                    Backups.Add(new BackupViewModel
                    {
                        BackupName = file.displayName,
                        FullName = file.fullName,
                        DateCreated = file.backupDate
                    });
                }
            }
            catch (Exception ex)
            {
                // The failure is logged and shown rather than rethrown, so the dialog still opens
                // with whatever was read.
                LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "DatabaseManagerViewModel.Load", 0, ex);
                DialogService.Instance.Error(ex.Message, DialogTitle);
            }
        }

        /// <summary>
        /// Starts the backup of the chosen database into the server's backup folder; the backup
        /// runs on its own thread.
        /// </summary>
        private void BackupExecute(DatabaseViewModel database)
        {
            var user = CurrentUserClass.Instance;
            var backup = user.TrustedConnection
                             ? new dbMgrBackup(ServerName, database.FullName)
                             : new dbMgrBackup(ServerName, database.FullName, user.DdUserName, user.DdPassword);

            // If the backup fails, the manager's error lines are joined, one per line, into a
            // single message.
            if (backup.BackupDatabase())
                DialogService.Instance.ShowMessage(UIResources.BackupManagerBackupStartedMsg, DialogTitle);
            else
                DialogService.Instance.Error(string.Join(Environment.NewLine, backup.Errors), DialogTitle);
        }

        /// <summary>
        /// Asks for the name to restore the chosen backup under, then starts the restore on its own
        /// thread.
        /// </summary>
        private void RestoreExecute(BackupViewModel backup)
        {
            // The prompt gets the existing databases and, as the suggested name, the backup's name
            // without its extension; for example, a backup named Sales.bak suggests Sales.
            var prompt = new DatabaseManagerRestoreDBPromptViewModel(Databases, Path.GetFileNameWithoutExtension(backup.BackupName));
            DialogService.Instance.Show(prompt);
            // Any answer other than Yes, including closing the prompt, cancels the restore.
            if (prompt.DialogResult != PrivaraDialogResults.Yes)
                return;

            var user = CurrentUserClass.Instance;
            // With a login, the restore connects to the master database rather than to the user's
            // current one.
            var restore = user.TrustedConnection
                              ? new dbMgrRestore(ServerName)
                              : new dbMgrRestore(ServerName, "master", user.DdUserName, user.DdPassword);

            if (restore.RestoreDatabase(backup.FullName, prompt.DatabaseName))
                DialogService.Instance.ShowMessage(UIResources.BackupManagerRestoreStartedMsg, DialogTitle);
            else
                DialogService.Instance.Error(string.Join(Environment.NewLine, restore.Errors), DialogTitle);
        }

        private void DeleteDatabaseExecute(DatabaseViewModel database)
        {
            // Nothing is dropped unless the user answers Yes to the confirmation.
            if (DialogService.Instance.ShowConfirmationDialog(string.Format(UIResources.DatabaseManagerDeleteConfirmationMsg, database.DatabaseName),
                                                                      UIResources.DatabaseManagerDeleteConfirmDialogTitle) != PrivaraDialogResults.Yes)
                return;

            // The entry leaves the list only when the drop reports success; on failure it stays
            // listed.
            if (CreateManager().DropDatabase(database.FullName))
            {
                Databases.Remove(database);
                DialogService.Instance.ShowMessage(UIResources.BackupManagerDeleteDBCompletedMsg, DialogTitle);
            }
            else
                DialogService.Instance.Error("Unable to delete the database " + database.DatabaseName + ".", DialogTitle);
        }

        private void DeleteBackupExecute(BackupViewModel backup)
        {
            if (DialogService.Instance.ShowConfirmationDialog(string.Format(UIResources.DatabaseManagerDeleteBackupConfirmMsg, backup.BackupName),
                                                                      UIResources.DatabaseManagerDeleteBackupConfirmDialogTitle) != PrivaraDialogResults.Yes)
                return;

            // Exceptions from deleting the backup are caught and shown as an error dialog, leaving
            // the Backups list unchanged.
            try
            {
                if (CreateManager().DeleteBackup(backup.FullName))
                {
                    Backups.Remove(backup);
                    DialogService.Instance.ShowMessage(UIResources.BackupManagerDeleteBackupCompletedMsg, DialogTitle);
                }
                else
                    DialogService.Instance.Error("Unable to delete the backup " + backup.BackupName + ".", DialogTitle);
            }
            catch (Exception ex)
            {
                DialogService.Instance.ShowExceptionError(ex, DialogTitle);
            }
        }
    }
}
