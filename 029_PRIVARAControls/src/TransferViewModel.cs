using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.ManageDatabase;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Moves a database out to a transfer file, or in from one: the transfer runs in the background
    /// with the values typed into the transfer form, and TransferComplete is called when it ends.
    /// </summary>
    public class TransferViewModel : IDisposable
    {
        /// <summary>Called, off the UI thread, when a transfer has ended.</summary>
        public static Action<object, PhdEventArgs<string>> TransferComplete { get; set; }

        /// <summary>Reads the names of the databases on the connection's server.</summary>
        public static Action<MsConnectData> ReadDatabaseNames { get; set; }

        private MsConnectData _connectData;

        /// <summary>
        /// Transfer of the logged-in user's database.
        /// </summary>
        public TransferViewModel()
        {
            var user = CurrentUserClass.Instance;
            _connectData = new MsConnectData(false, ConnectionType.Transfer)
            {
                SrvLabel = user.ServerName,
                DataBaseLabel = user.DatabaseName,
                IntegratedSecurity = user.TrustedConnection,
                UserName = user.DdUserName,
                PassW = user.DdPassword
            };
            TransferCommand = new DelegateCommand(StartTransfer, () => !TransferActionInProcess);
        }

        /// <summary>
        /// Transfer on the server given at login.
        /// </summary>
        public TransferViewModel(bool integratedSecurity, string serverName, string userName, string password) : this()
        {
            _connectData.IntegratedSecurity = integratedSecurity;
            _connectData.SrvLabel = serverName;
            _connectData.UserName = userName;
            _connectData.PassW = password;
        }

        public bool IsTransferOut { get; set; }

        public TextBox FolderTextbox { get; set; }

        public TextBox FileTextBox { get; set; }

        public TextBox DatabaseTextBox { get; set; }

        /// <summary>The work folder typed on the dialog; the system's temporary folder when empty.</summary>
        public TextBox TempFolderTextbox { get; set; }

        public bool Showdialog { get; set; }

        /// <summary>The password the transfer file is encrypted with.</summary>
        public string Password { get; set; }

        /// <summary>Set when a transfer starts; still set after it ends only when it succeeded.</summary>
        public bool TransferActionInProcess { get; private set; }

        /// <summary>The transfer file read by a transfer in.</summary>
        public string InFileName { get; private set; }

        public ICommand TransferCommand { get; }

        public void LoadDatabasesInBackground()
        {
            MsConnectData connectData = _connectData;
            Task.Run(() => ReadDatabaseNames?.Invoke(connectData));
        }

        /// <summary>
        /// Tells the user where the transferred database or file now is.
        /// </summary>
        public static void ShowTransferResults(bool isOut, string fileName, string transferName)
        {
            string title = isOut ? UIResources.TransferOutDialogTitle : UIResources.TransferInDialogTitle;
            string target = isOut ? fileName : transferName;
            MessageBox.Show(string.Format("{0}: {1}", title, target), title, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public void Dispose()
        {
            FolderTextbox = null;
            FileTextBox = null;
            DatabaseTextBox = null;
            TempFolderTextbox = null;
            _connectData = null;
        }

        private void StartTransfer()
        {
            string folder = FolderTextbox?.Text?.Trim() ?? string.Empty;
            string file = FileTextBox?.Text?.Trim() ?? string.Empty;
            string database = DatabaseTextBox?.Text?.Trim();
            string tempFolder = TempFolderTextbox?.Text?.Trim();
            MsConnectData connectData = _connectData;
            if (connectData == null || string.IsNullOrEmpty(file))
            {
                return;
            }

            if (string.IsNullOrEmpty(database))
            {
                database = connectData.DataBaseLabel;
            }

            bool isOut = IsTransferOut;
            string password = Password ?? string.Empty;
            TransferActionInProcess = true;
            InFileName = isOut ? null : Path.Combine(folder, file);

            Task.Run(() =>
            {
                bool success = false;
                try
                {
                    string workDir = string.IsNullOrEmpty(tempFolder) ? Path.Combine(Path.GetTempPath(), "transfer") : tempFolder;
                    if (isOut)
                    {
                        var transferOut = connectData.IntegratedSecurity
                            ? new transferDatabaseOut(connectData.SrvLabel, database, file, folder, workDir, password)
                            : new transferDatabaseOut(connectData.SrvLabel, database, connectData.UserName, connectData.PassW, file, folder, workDir, password);
                        success = transferOut.TransferOut();
                    }
                    else
                    {
                        var transferIn = connectData.IntegratedSecurity
                            ? new transferDatabaseIn(connectData.SrvLabel, database, InFileName, workDir, password)
                            : new transferDatabaseIn(connectData.SrvLabel, database, connectData.UserName, connectData.PassW, InFileName, workDir, password);
                        success = transferIn.TransferIn();
                    }
                }
                catch (Exception ex)
                {
                    LogCl.Instance.LogMsg(LogSubsysEnum.GUI, LogLevelEnum.Info, 0, 0, "TransferViewModel.StartTransfer", 0, ex.ExceptionInfo());
                }

                TransferActionInProcess = success;
                TransferComplete?.Invoke(this, new PhdEventArgs<string>("Transfer", success));
            });
        }
    }
}
