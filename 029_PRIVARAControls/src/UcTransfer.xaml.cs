/*
 * Runs a database transfer dialog over a TransferViewModel. The parameterless constructor sets up
 * a transfer out; the login-dialog constructor sets up a transfer in with explicit credentials.
 * Each constructor registers this control's completion and database-listing handlers as static
 * callbacks on TransferViewModel, builds the XAML, then hands the view model the text boxes it
 * uses. On completion the control fires LoginTransferCompleted, disposes itself on the UI thread
 * and shows results if a transfer was in process.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.Controls.Windows;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.ManageDatabase;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.Controls
{
    ///<summary>
    /// Interaction logic for UcTransfer.xaml
    ///</summary>
    public partial class UcTransfer
    {
        #region Private Members

        /// <summary>
        /// Event manager used to announce that the transfer has completed.
        /// </summary>
        public PhdEventMgrCl EvMgr;
        #endregion

        /// <summary>
        /// Stored as the DataContext, so setting it to null in Dispose also removes the source of
        /// the bindings.
        /// </summary>
        public TransferViewModel ViewModel
        {
            get => DataContext as TransferViewModel;
            set => DataContext = value;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public UcTransfer()
        {
            EvMgr = PhdEventMgrCl.EventManager;
            // These callbacks are static, so the most recently constructed control is the one that
            // receives them.
            TransferViewModel.TransferComplete = OnTransferCompleted;
            TransferViewModel.ReadDatabaseNames = OnReadDatabaseNames;
            // The text boxes exist only after InitializeComponent, so they are handed over after it.
            InitializeComponent();
            ViewModel = new TransferViewModel { IsTransferOut = true, FolderTextbox = FolderTextbox, FileTextBox = FileTextBox, DatabaseTextBox = DatabaseTextBox, TempFolderTextbox = TempFolderTextbox };
            ViewModel.LoadDatabasesInBackground();
            // Set focus on the first editable textbox
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { FolderTextbox.Focus(); }));
        }

        #region Constructor to be used from the login dialog

        /// <summary>
        /// Used for transfers in. The view model gets the server and credentials directly, and
        /// LoadDatabasesInBackground is not called here.
        /// </summary>
        public UcTransfer(bool integratedSecurity, string serverName, string userName, string password, bool showDialog = false)
        {
            EvMgr = PhdEventMgrCl.EventManager;
            TransferViewModel.TransferComplete = OnTransferCompleted;
            TransferViewModel.ReadDatabaseNames = OnReadDatabaseNames;
            InitializeComponent();
            ViewModel = new TransferViewModel(integratedSecurity, serverName, userName, password)
            {
                IsTransferOut = false,
                FolderTextbox = FolderTextbox,
                FileTextBox = FileTextBox,
                DatabaseTextBox = DatabaseTextBox,
                TempFolderTextbox = TempFolderTextbox,
                Showdialog = showDialog
            };
            // Set focus on the first editable textbox
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { FolderTextbox.Focus(); }));
        }
        #endregion

        #region Events

        public void OnTansferClosed(object sender, EventArgs e)
        {
            var dialogHost = sender as IDialogHostControl;
            // Disposes only when the host was closed through its close button.
            if (dialogHost != null && dialogHost.CloseButtonPressed)
            {
                Dispose();
            }
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            Dispose();
            DialogService.Instance.CloseDialogView(this);
        }

        private void OnTransferCompleted(object sender, PhdEventArgs<string> e)
        {
            // The event is fired on the calling thread before the UI work is marshalled to the
            // dispatcher.
            EvMgr.Fire(Events.EventNames.LoginTransferCompleted, this, new PhdEventArgs<string>(Events.EventNames.LoginTransferCompleted, 0));
            Dispatcher.Invoke(() =>
            {
                var success = false;
                var isOut = false;
                string fileName = null;
                //Capture the transfer name
                var transferName = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\PRIVARA Consultants\PHD", "transferName", "");
                // Values are copied out before Dispose sets ViewModel to null. If ViewModel is
                // already null, success stays false and no results are shown.
                if (ViewModel != null)
                {
                    success = ViewModel.TransferActionInProcess;
                    isOut = ViewModel.IsTransferOut;
                    fileName = ViewModel.InFileName;
                }
                Dispose();

                if (success)
                {
                    TransferViewModel.ShowTransferResults(isOut, fileName, transferName);
                }
            });
        }

        private void OnReadDatabaseNames(MsConnectData connectionData)
        {
            if (connectionData == null) return;
            // The database list is read on the calling thread; only the combo box update runs on
            // the UI thread.
            var server = UcConnectionComponent.ReadDatabaseNames(connectionData);
            Dispatcher.Invoke(() =>
            {
                DataBaseComboBox.ItemsSource = server.Databases.Select(d => d.Label).ToList();
                // Preselects the database named in the connection data.
                DataBaseComboBox.SelectedItem = connectionData.DataBaseLabel;
            });
        }

        // Updates the view model password when the password in the PasswordBox is changed
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                // PasswordBox.Password is not a dependency property, so it is copied to the view
                // model by hand.
                ViewModel.Password = PasswordTextbox.Password;
            }
        }
        #endregion

        #region Public Methods

        private void Dispose()
        {
            // ViewModel may already be null from an earlier call, so the dispose call is
            // null-conditional.
            ViewModel?.Dispose();
            ViewModel = null;
            DialogWindow.DetachBehaviors(this);
            //Remove the combobox from the database grid.
            DatabaseGrid.Children.Remove(DataBaseComboBox);
        }
        #endregion

        #region PreviewTextInput ValidationRule
        private void UcTransfer_OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void FileNameTextbox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks typed text containing any character outside the allowed class of letters,
            // digits, whitespace and the listed punctuation. For example, 'a' passes while '.' or
            // '/' is rejected.
            var regex = new Regex("[^a-zA-Z0-9-_\\s]");
            if (regex.IsMatch(e.Text))
            {
                e.Handled = true;
            }
        }
        #endregion

        private void OnExpanderClick(object sender, MouseButtonEventArgs e)
        {
            // Flips the toggle: false becomes true, while true or null becomes false.
            OptionsExpander.IsChecked = OptionsExpander.IsChecked == false;
        }

    }
}
