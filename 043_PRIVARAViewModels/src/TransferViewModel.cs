using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.ManageDatabase;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Transfers a database out to a file (from the logged-in database) or in from a file (from
    /// the login dialog, with the server details given there).
    /// </summary>
    public class TransferViewModel : PhdBaseViewModel
    {
        private readonly MsConnectData _connectData;
        private bool _transferActionInProcess;

        /// <summary>Called when a transfer has ended, on the transfer's thread.</summary>
        public static Action<object, PhdEventArgs<string>> TransferComplete { get; set; }

        /// <summary>Reads the database names of the connection's server into its SelectedServer.</summary>
        public static Action<MsConnectData> ReadDatabaseNames { get; set; }

        /// <summary>For a transfer out of the database logged in to.</summary>
        public TransferViewModel()
        {
            var connStr = phdSqlDalCl.GetDefaultConnStr();
            _connectData = new MsConnectData
            {
                SrvLabel = connStr?.SrvLabel,
                DataBaseLabel = connStr?.DataBaseLabel,
                IntegratedSecurity = connStr?.IntegratedSecurity ?? true,
                UserName = connStr?.UserName,
                PassW = connStr?.PassW
            };
            TransferCommand = new DelegateCommand(StartTransfer, () => !TransferActionInProcess);
        }

        /// <summary>For a transfer in to the server given.</summary>
        public TransferViewModel(bool integratedSecurity, string serverName, string userName, string password)
        {
            _connectData = new MsConnectData
            {
                SrvLabel = serverName,
                IntegratedSecurity = integratedSecurity,
                UserName = userName,
                PassW = password
            };
            TransferCommand = new DelegateCommand(StartTransfer, () => !TransferActionInProcess);
        }

        public bool IsTransferOut { get; set; }
        public bool Showdialog { get; set; }

        public TextBox FolderTextbox { get; set; }
        public TextBox FileTextBox { get; set; }
        public TextBox DatabaseTextBox { get; set; }

        /// <summary>Password of the transfer file.</summary>
        public string Password { get; set; }

        /// <summary>Full name of the transfer file.</summary>
        public string InFileName { get; private set; }

        /// <summary>True from the start of a transfer; stays true when it succeeds.</summary>
        public bool TransferActionInProcess
        {
            get => _transferActionInProcess;
            private set { _transferActionInProcess = value; OnPropertyChanged(nameof(TransferActionInProcess)); }
        }

        public ObservableCollection<string> DatabaseNames { get; } = new ObservableCollection<string>();

        public ICommand TransferCommand { get; }

        public void LoadDatabasesInBackground()
        {
            Task.Run(() => ReadDatabaseNames?.Invoke(_connectData)).ContinueWith(t =>
            {
                if (t.IsFaulted) return;
                Dispatcher.Invoke(() =>
                {
                    DatabaseNames.Clear();
                    foreach (var database in _connectData.SelectedServer.Databases)
                        DatabaseNames.Add(database.Label);
                });
            });
        }

        private void StartTransfer()
        {
            var folder = FolderTextbox?.Text ?? string.Empty;
            var file = FileTextBox?.Text ?? string.Empty;
            var database = IsTransferOut ? _connectData.DataBaseLabel : DatabaseTextBox?.Text;
            var workDir = Path.GetTempPath();
            InFileName = Path.Combine(folder, file);
            TransferActionInProcess = true;

            Task.Run(() =>
            {
                var transfer = new TransferDb();
                bool ok;
                var user = _connectData.IntegratedSecurity ? string.Empty : _connectData.UserName;
                var userPassword = _connectData.IntegratedSecurity ? string.Empty : _connectData.PassW;
                if (IsTransferOut)
                    ok = transfer.TransferDatabaseOut(_connectData.SrvLabel, database, user, userPassword, folder, file, workDir, Password ?? string.Empty);
                else
                    ok = transfer.TransferDatabaseIn(_connectData.SrvLabel, database, user, userPassword, InFileName, workDir, Password ?? string.Empty);
                return ok ? null : transfer.ErrorMessage;
            }).ContinueWith(t =>
            {
                var error = t.IsFaulted ? t.Exception?.GetBaseException().Message : t.Result;
                if (error != null)
                {
                    TransferActionInProcess = false;
                    Dispatcher.Invoke(() => DialogService.Instance.ShowMessage(error, "Transfer"));
                }
                TransferComplete?.Invoke(this, new PhdEventArgs<string>("Transfer Completed", error ?? string.Empty));
            });
        }

        public static void ShowTransferResults(bool isOut, string fileName, string transferName)
        {
            var message = isOut
                ? "The database was transferred out to " + fileName + "."
                : "The database " + transferName + " was transferred in from " + fileName + ".";
            DialogService.Instance.ShowMessage(message, "Transfer");
        }
    }
}
