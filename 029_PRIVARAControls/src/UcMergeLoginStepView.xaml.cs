/*
 * Code-behind for the merge wizard's login step. The constructor builds an MsConnectData that
 * calls back into this control through IAttemptLogin, binds it to the layout root and to
 * ConnectionComponent, and forwards its login command's CanExecuteChanged to the wizard's Next
 * command. On load, the step installs LoginToDatabase and CanLoginToDatabase on the
 * MergeLoginStepViewModel. On unload it removes them, disposes the connection data and clears both
 * the connection data and the DataContext, so the next load rebuilds the connection data. Static
 * helpers test a connection and show errors on the UI thread, and a WMI query reads a service's
 * start mode.
 */
namespace PRIVARA.Controls
{
    using System;
    using System.ComponentModel;
    using System.Management;
    using System.Security;
    using System.Security.Permissions;
    using System.Windows;
    using PRIVARA.Common;
    using PRIVARA.Constants;
    using PRIVARA.Core;
    using PRIVARA.PhdSql.CreateDal;
    using PRIVARA.PhdSql.Tables.Users;
    using PRIVARA.ViewModels;
    using PRIVARA.ViewModels.Classes;
    using PRIVARA.PhdSql.Framework.Dal;

    /// <summary>
    ///	Login Screen for MERGE Utility
    ///	</summary>
    public partial class UcMergeLoginStepView : INotifyPropertyChanged, IAttemptLogin
    {
        private const bool UseEco = true;
        #region "data items"

        /// <summary>
        /// Cached copy of the dependency property value, filled on the first getter read; the
        /// setter writes only the dependency property, so this cache must be nulled for a new value
        /// to be seen.
        /// </summary>
        private MsConnectData _connectionData;
        private bool _creating;
        /// <summary>
        /// Limits the work after the first WindowLoaded call to that first load only; later loads
        /// still rebuild connection data and re-register the callbacks.
        /// </summary>
        private bool _firstTime = true;

        public static readonly DependencyProperty ConnectionDataProperty = DependencyProperty.Register(
           "ConnectionData",
           typeof(MsConnectData),
           typeof(UcMergeLoginStepView),
           new PropertyMetadata(null));

        #endregion // data items

        #region "Constructors"

        /// <SUMMARY>
        ///	Constructor for the dialog.
        ///	</SUMMARY>
        public UcMergeLoginStepView()
        {
            try
            {
                // Created before InitializeComponent so the connection data exists when XAML
                // bindings first resolve; AttemptLogin = this lets the connection data call back
                // into this control.
                ConnectionData = new(true, ConnectionType.Merge)
                {
                    AttemptLogin = this
                };
                InitializeComponent();

                // Only the layout root binds to the connection data; the control's own DataContext
                // stays free for the MergeLoginStepViewModel that ViewModel reads.
                LayoutRoot.DataContext = ConnectionData;

                ConnectionComponent.Initialize(ConnectionData, ConnectionType.Merge);

                // Lets the wizard's Next button re-query its state whenever the login command's
                // enablement changes.
                ConnectionData.LoginCommand.CanExecuteChanged += OnLoginCommandCanExecuteChanged;
            }
            catch (Exception exc)
            {
                // The error is shown and the constructor still returns, leaving a control whose
                // later steps may find ConnectionData or the component only partly set up.
                DialogService.Instance.ShowDetailedError("Exception on start of the merge." + Environment.NewLine + exc.Message + Environment.NewLine + "If this continues please contact technical support. ", "Failed to start.", "Close", "Failed to start the merge.");
            }
        }


        #endregion // constructor

        public bool Creating
        {
            get { return _creating; }
            set
            {
                _creating = value;
                OnPropertyChanged(nameof(Creating));
            }
        }

        public MsConnectData ConnectionData
        {
            get
            {
                // Reads the dependency property once and caches it; a null result is cached too,
                // so the next read checks the property again.
                return _connectionData ?? (_connectionData = (MsConnectData)GetValue(ConnectionDataProperty));
            }
            set
            {
                SetValue(ConnectionDataProperty, value);
            }
        }
        public string SelectedServer
        {
            get
            {
                return ConnectionData.SrvLabel;
            }
            set
            {
                // Null assignments, which a binding can send while a list is cleared, are ignored
                // so the saved server label survives.
                if (value == null) return;
                ConnectionData.SrvLabel = value;
                OnPropertyChanged("SelectedServer");
            }
        }

        public string SelectedDatabase
        {
            get
            {
                // The database label is passed through DatabasePrefix.RemovePhdFromName for
                // display; the setter stores the value unchanged.
                return PRIVARA.Constants.DatabasePrefix.RemovePhdFromName(ConnectionData.DataBaseLabel);
            }
            set
            {
                ConnectionData.DataBaseLabel = value;
                OnPropertyChanged("SelectedDatabase");
            }
        }

        private PRIVARA.ViewModels.MergeWizard.MergeLoginStepViewModel ViewModel
        {
            get
            {
                // Null whenever DataContext is unset or of another type, so callers not using "?."
                // will throw then.
                return (DataContext as PRIVARA.ViewModels.MergeWizard.MergeLoginStepViewModel);
            }
        }

        public void CancelLogin()
        {
            ViewModel.CloseWizard();
        }

        /// <summary>
        /// Called through IAttemptLogin; it returns early, without touching the cursor, when the
        /// connection data reports validation errors. A successful connection moves the wizard on
        /// through CompleteLoginStep, and the settings are saved whether or not it connected.
        /// </summary>
        public void AttemptLogin()
        {
            if (ConnectionData.GetErrorCount() != 0)
            {
                return;
            }

            ViewModel.Wizard.mergeVM.MergeSourcePhdSqlConnStrCl = ConnectionData.ConnStr;
            ViewModel.MergeSourcePhdSqlConnStr = ConnectionData.ConnStr;
            ViewModel.Wizard.mergeVM.MergeConnectionDialog();
            if (ViewModel.Wizard.mergeVM.IsConnected)
                ViewModel.CompleteLoginStep();

            ConnectionData.Save();
            PRIVARA.Common.MouseManager.SetCursor(false);
        }

        /// <summary>
        /// Installed as ViewModel.LoginFunction. Besides connecting, it sets the wizard's
        /// connection string. Only when the connection succeeds does it then dispose the
        /// connection data and detach the component and set it to null.
        /// </summary>
        bool LoginToDatabase()
        {
            if (ConnectionData.GetErrorCount() != 0)
            {
                return false;
            }

            bool retVal = false;
            ViewModel.Wizard.mergeVM.MergeSourcePhdSqlConnStrCl = ConnectionData.ConnStr;
            ViewModel.MergeSourcePhdSqlConnStr = ConnectionData.ConnStr;
            // Unlike AttemptLogin, this also writes the wizard's own connection string, so later
            // wizard steps see the chosen source.
            ViewModel.Wizard.MergeSourcePhdSqlConnStr = ConnectionData.ConnStr;
            ViewModel.Wizard.mergeVM.MergeConnectionDialog();
            if (ViewModel.Wizard.mergeVM.IsConnected)
                retVal = true;

            ConnectionData.Save();
            if (retVal)
            {
                ConnectionData.Dispose();
                ConnectionComponent?.DeInitialize();
                ConnectionComponent = null;
            }
            PRIVARA.Common.MouseManager.SetCursor(false);
            return retVal;
        }

        /// <summary>
        /// Login is allowed only when the component has at least one database listed and the
        /// connection data has no errors; with a null component, list or connection data the lifted
        /// comparison is false.
        /// </summary>
        bool CanLoginToDatabase()
        {
            // check to see if there is a one database drop down selected
            return ConnectionComponent?.DatabaseList?.Count > 0 && ConnectionData?.GetErrorCount() == 0;
        }

        private void OnLoginCommandCanExecuteChanged(object sender, EventArgs e)
        {
            (ViewModel?.Wizard?.GoToNextStepCommand as DelegateCommand)?.RaiseCanExecuteChanged();
        }

        #region "Test Connection"

        //Test the connection
        public static bool TestConnectionSuccess(PhdSqlConnStrCl connectionInfo)
        {
            bool result = true;
            // The DAL is registered under the fixed name "TestConnDal" and destroyed by the same
            // name once the test finishes; if creation returns null, nothing is destroyed and no
            // message is shown.
            IPhdAdo ado = phdSqlDalCl.CreatePhdSqlDal("TestConnDal", connectionInfo);
            if (ado == null) {
                return false;
            }
            if (!TestConnectionSuccess(ado))
                result = false;
            phdSqlDalCl.DestroyPhdSqlDal("TestConnDal");
            return result;
        }

        /// <summary>
        /// Succeeds only if the connection opens; it is closed again at once, and each failure
        /// shows an error dialog, with exception details when opening threw.
        /// </summary>
        public static bool TestConnectionSuccess(IPhdAdo ado)
        {
            bool result = false;
            string errorMsg = "Error connecting to SQL database.";
            if (ado != null)
            {
                bool ok = false;
                try
                {
                    ado.openConnection();
                    ok = true;
                }
                catch (Exception exc)
                {
                    errorMsg = errorMsg + "  " + PRIVARA.Constants.Extensions.ExceptionInfo(exc);
                    ShowErrorMsg(errorMsg);
                }
                finally
                {
                    // Close is attempted only after a successful open, so a failed open never
                    // calls closeConnection.
                    if (ok)
                    {
                        ado.closeConnection();
                        result = true;
                    }
                }
            }
            else
            {
                ShowErrorMsg(errorMsg);
            }
            return result;
        }

        public static void ShowErrorMsg(string pMsg)
        {
            // gets this running on main UI thread
            System.Windows.Application.Current.Dispatcher.BeginInvoke
            (
                System.Windows.Threading.DispatcherPriority.Normal,
            new System.Windows.Threading.DispatcherOperationCallback
            (
                delegate
                {
                    DialogService.Instance.Error(pMsg, "Error");
                    return null;
                }
            ),
                null
            );
        }

        #endregion

        #region "Service"

        /// <summary>
        /// Returns Refused when the unrestricted permission demand fails, Error on any other
        /// exception, Unknown when no service matches, otherwise Disabled or Enabled from the
        /// StartMode property.
        /// </summary>
        private Windows.StartupState CheckServiceState(string servicenameStr)
        {
            // get the state of the service
            Windows.StartupState serviceState = Windows.StartupState.Unknown;

            try
            {
                // this call may fail if permissions don't allow Managed Object Access
                PermissionSet permissionSet = new PermissionSet(PermissionState.Unrestricted);
                permissionSet.Demand();

                // Backslashes and single quotes in the name are escaped for the WQL string
                // literal; a null name becomes an empty name.
                string SearchString = @"SELECT * FROM Win32_Service WHERE Name='" + (servicenameStr ?? string.Empty).Replace(@"\", @"\\").Replace("'", @"\'") + "'";
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(SearchString);
                // Should several objects match, the last one decides the result.
                foreach (ManagementObject mObject in searcher.Get())
                {
                    serviceState = mObject["StartMode"].ToString() == "Disabled" ? Windows.StartupState.Disabled : Windows.StartupState.Enabled;
                }

                return serviceState;
            }
            catch (SecurityException)
            {
                return Windows.StartupState.Refused;
            }
            catch (Exception)
            {
                return Windows.StartupState.Error;
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills the name when a property setter calls this without an argument.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// The connection data is rebuilt on any load that finds it null. The login callbacks are
        /// registered with the view model on every load.
        /// </summary>
        void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // Unloaded clears the connection data, so a control that is unloaded and loaded again
            // rebuilds it here along with the command hookup and component binding.
            if (ConnectionData == null)
            {
                ConnectionData = new(true, ConnectionType.Merge)
                {
                    AttemptLogin = this
                };
                ConnectionData.LoginCommand.CanExecuteChanged += OnLoginCommandCanExecuteChanged;
                ConnectionComponent.Initialize(ConnectionData, ConnectionType.Merge);
            }

            // Set on every load because Unloaded removes these callbacks from the view model.
            if (ViewModel != null)
            {
                ViewModel.LoginFunction = LoginToDatabase;
                ViewModel.CanLoginFunction = CanLoginToDatabase;
            }

            if (!_firstTime)
                return;

            _firstTime = false;

            ConnectionComponent.Visibility = Visibility.Visible;
        }


        public void Dispose()
        {
        }

        private void MergeLoginControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Done first, while DataContext still holds the view model, so the wizard stops
            // calling into this control.
            if (ViewModel != null)
            {
                ViewModel.LoginFunction = null;
                ViewModel.CanLoginFunction = null;
            }

            if (ConnectionData != null && ConnectionData.LoginCommand != null)
            {
                ConnectionData.LoginCommand.CanExecuteChanged -= OnLoginCommandCanExecuteChanged;
                _connectionData.LoginCommand.CanExecuteChanged -= OnLoginCommandCanExecuteChanged;
            }

            ConnectionData?.Dispose();
            _connectionData?.Dispose();

            // Clearing the dependency property and the cache together is what makes the getter
            // return null, which the next WindowLoaded relies on.
            ClearValue(ConnectionDataProperty);
            ConnectionData = null;
            _connectionData = null;

            ConnectionComponent?.DeInitialize();
            // After this, ViewModel returns null until a new DataContext is assigned.
            ClearValue(DataContextProperty);
        }
    }
}
