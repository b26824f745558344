/*
 * Runs a modal dialog that collects a server and database for a merge connection, tests it, and
 * hands the result back through MergeConnectData. ConnectionData is built in the constructor and
 * bound to the layout, and the two combo boxes write the user's choices into it. Recent servers
 * and their databases are read from RegFunc at start-up into _servers and _databases and written
 * back after a successful login. Background workers fill the lists; _loading makes the selection
 * handlers ignore item changes while a list is being rebuilt. AttemptLogin validates the input,
 * opens and closes a test connection, saves, sets MergeConnectData and closes the window.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using PRIVARA.Common;
using PRIVARA.Common.Utilities;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.Constants;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Controls.Windows
{
    /// <summary>
    /// Interaction logic for LoginMerge.xaml
    /// </summary>
    public partial class LoginMerge : Window, INotifyPropertyChanged, IDisposable, IAttemptLogin
    {
        /// <summary>
        /// Raises PropertyChanged with the name given here, so bindings to Creating refresh on each
        /// set.
        /// </summary>
        public bool Creating 
        { 
            get { return _creating; } 
            set
            {
                _creating = value;
                OnPropertyChanged("Creating");
            }
        }
        public static readonly DependencyProperty ConnectionDataProperty = 
            DependencyProperty.Register(
            "ConnectionData", typeof(MsConnectData), typeof(LoginMerge), 
            new PropertyMetadata(null));

        public MsConnectData ConnectionData
        {
            // The first read caches the dependency property value in _connectionData. Later
            // SetValue calls through the setter do not change what this getter returns. The
            // constructor sets the value before any read, so the cache holds that instance.
            get { return _connectionData ?? (_connectionData = (MsConnectData)GetValue(ConnectionDataProperty)); }
            set { SetValue(ConnectionDataProperty, value); }
        }
        /// <summary>
        /// The dialog's result: null after Cancel or blank input, and the tested ConnectionData
        /// after a successful AttemptLogin.
        /// </summary>
        public MsConnectData MergeConnectData;

        private MsConnectData _connectionData;
        private bool _firstTime = true;
        private bool _creating;
        private bool _loading;
        /// <summary>
        /// Distinct recent server names in the order they were read, used both to fill the server
        /// list and to write the recent entries back.
        /// </summary>
        readonly List<string> _servers = new List<string>();
        /// <summary>
        /// Maps a recent server name to the database last used with it, so choosing that server can
        /// refill the database list.
        /// </summary>
        readonly Dictionary<string, string> _databases = new Dictionary<string, string>();
        readonly bool _useEco = true;

        public LoginMerge()
        {
            // Created before InitializeComponent so the layout can bind to it. AttemptLogin = this
            // lets the connection data call back into this window through IAttemptLogin.
            ConnectionData = new MsConnectData(_useEco, ConnectionType.Merge) { AttemptLogin = this };

            InitializeComponent();
            LayoutRoot.DataContext = ConnectionData;
            // Placeholder entries that select the current labels. LoadRecentServers then clears
            // the server list and replaces this one with the recent names.
            ServerComboBox.Items.Add(ConnectionData.SrvLabel);
            ServerComboBox.SelectedItem = ServerComboBox.Items.GetItemAt(0);
            DataBaseComboBox.Items.Add(new ComboBoxItem { Content = ConnectionData.DataBaseLabel });
            DataBaseComboBox.SelectedItem = DataBaseComboBox.Items.GetItemAt(0);

            // Handlers are attached only after the initial selections, so those selections do not
            // write back into ConnectionData.
            ServerComboBox.SelectionChanged += ServerComboBoxSelectionChanged;
            DataBaseComboBox.SelectionChanged += DataBaseComboBoxSelectionChanged;
            LoadRecentServers();
        }
        ~LoginMerge()
        {
            Dispose();
        }

        private void LoadServersClick(object sender, RoutedEventArgs e)
        {
            // Stays true until the completed handler runs, so selection changes while the list is
            // loading are ignored.
            _loading = true;
            MouseManager.SetCursor(true);
            var tempWorker = new BackgroundWorker();
            tempWorker.DoWork += BackgroundWorkerEnumSqlServers;
            tempWorker.RunWorkerCompleted += BackgroundWorkerEnumSqlServersCompleted;
            // The argument reaches the DoWork handler as e.Argument.
            tempWorker.RunWorkerAsync(5000);
        }
        private void LoadDatabasesClick(object sender, RoutedEventArgs e)
        {
            MouseManager.SetCursor(true);
            if (DataBaseComboBox.ItemsSource != null || DataBaseComboBox.Items.Count <= 0)
            {
                DataBaseComboBox.ItemsSource = null;
            }
            var tempWorker = new BackgroundWorker();
            tempWorker.DoWork += BackgroundWorkerEnumSqlDatabases;
            tempWorker.RunWorkerCompleted += BackgroundWorkerEnumSqlDatabasesCompleted;
            tempWorker.RunWorkerAsync(5000);
        }
        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            MergeConnectData = null;
            Close();
        }
        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            AttemptLogin();
        }
        private void ServerComboBoxSelectionChanged(object sender, RoutedEventArgs e)
        {
            if (_loading)
                return;
            if (ServerComboBox.SelectedValue != null)
            {
                // Items can be DataRowView rows (server in column 0), ContentControl items, or
                // plain strings added from the recent-server list.
                object itemObj = ServerComboBox.Items.GetItemAt(ServerComboBox.SelectedIndex);
                if (itemObj is DataRowView)
                {
                    ConnectionData.SrvLabel = (string)((DataRowView)itemObj).Row.ItemArray[0];
                }
                else if (itemObj is ContentControl)
                {
                    ConnectionData.SrvLabel = (string)((ContentControl)itemObj).Content;
                }
                else if (itemObj is string)
                {
                    ConnectionData.SrvLabel = (string)itemObj;
                    var be = ServerComboBox.EditableTextBox.GetBindingExpression(TextBox.TextProperty);
                    // The index is compared with the number of remembered databases. For example,
                    // with three recent servers and two stored databases, selecting index 2
                    // returns here and leaves the database list as it is.
                    if (ServerComboBox.SelectedIndex >= _databases.Count) return;
                    DataBaseComboBox.ItemsSource = null;
                    // Removes from the end so the remaining indexes stay valid. A removal that
                    // throws is skipped and the loop goes on.
                    for (int i = DataBaseComboBox.Items.Count - 1; i >= 0; i--)
                    {
                        try
                        {
                            DataBaseComboBox.Items.RemoveAt(i);
                        }
                        catch (System.InvalidOperationException ex)
                        {
                        }
                    }
                    string outDb;
                    // Refills the database list with only the database remembered for this server,
                    // if there is one, and selects it.
                    if (_databases.TryGetValue(ConnectionData.SrvLabel, out outDb))
                    {
                        DataBaseComboBox.Items.Add(outDb);
                    }
                    if (DataBaseComboBox.Items.Count > 0)
                    {
                        DataBaseComboBox.SelectedItem = DataBaseComboBox.Items[0];
                    }
                }
            }
            else if (ServerComboBox.EditableTextBox != null)
            {
                // Removing before adding keeps exactly one subscription, however often this branch
                // runs.
                ServerComboBox.EditableTextBox.TextChanged -= ServerComboBoxEditableTextBoxTextChanged;
                ServerComboBox.EditableTextBox.TextChanged += ServerComboBoxEditableTextBoxTextChanged;
            }
        }
        private void ServerComboBoxEditableTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
        }
        private void DataBaseComboBoxSelectionChanged(object sender, RoutedEventArgs e)
        {
            if (_loading)
                return;
            if (DataBaseComboBox.SelectedValue != null)
            {
                // Bound database rows hold the name in column 1, the same column the database
                // loader matches against.
                object itemObj = DataBaseComboBox.Items.GetItemAt(DataBaseComboBox.SelectedIndex);
                if (itemObj is DataRowView)
                {
                    ConnectionData.DataBaseLabel = (string)((DataRowView)itemObj).Row.ItemArray[1];
                }
                else if (itemObj is ContentControl)
                {
                    ConnectionData.DataBaseLabel = (string)((ContentControl)itemObj).Content;
                }
            }
            else if (DataBaseComboBox.EditableTextBox != null)
            {
                DataBaseComboBox.EditableTextBox.TextChanged -= EditableTextBoxTextChanged;
                DataBaseComboBox.EditableTextBox.TextChanged += EditableTextBoxTextChanged;
            }
        }
        private void EditableTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
        }
        private void LayoutRootSizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        #region IAttemptLogin
        public void CancelLogin()
        {
            // do nothing
        }
        public void AttemptLogin()
        {
            // Returns without a message when the connection data reports validation errors.
            if (ConnectionData.GetErrorCount() != 0)
            {
                return;
            }
            if (string.IsNullOrEmpty(ConnectionData.DataBaseLabel) || string.IsNullOrEmpty(ConnectionData.SrvLabel))
            {
                ShowErrorMsg("Server and database name may not be blank.");
                ServerComboBox.Focus();
                MergeConnectData = null;
                return;
            }
            // Each path after this point resets the cursor with SetCursor(false).
            MouseManager.SetCursor(true);
            if (TestConnectionSuccess(ConnectionData.ConnStr))
            {
                // Settings and recent servers are saved only after the test connection has opened
                // and closed.
                ConnectionData.Save();
                SaveRecentServers();
                MouseManager.SetCursor(false);
                MergeConnectData = ConnectionData;
                Close();
                return;
            }
            MouseManager.SetCursor(false);
        }
        #endregion IAttemptLogin

        public static bool TestConnectionSuccess(PhdSqlConnStrCl connectionInfo)
        {
            bool success = true;
            // The DAL is registered under the fixed name "TestConnDal" and destroyed by that name
            // once the test is done.
            IPhdAdo testDal = phdSqlDalCl.CreatePhdSqlDal("TestConnDal", connectionInfo);
            // A DAL that could not be created fails here too; the test shows the error for it.
            if (!TestConnectionSuccess(testDal))
            {
                success = false;
            }
            if (testDal != null)
            {
                phdSqlDalCl.DestroyPhdSqlDal("TestConnDal");
            }
            return success;
        }

        /// <summary>
        /// Succeeds only when openConnection returns and closeConnection has then run. On failure
        /// the error dialog text gets the exception message after two spaces, as in "Error
        /// connecting to SQL database.  Login failed".
        /// </summary>
        public static bool TestConnectionSuccess(IPhdAdo ado)
        {
            bool success = false;
            string errorMsg = "Error connecting to SQL database.";
            if (ado == null)
            {
                ShowErrorMsg(errorMsg);
                return success;
            }
            bool opened = false;
            try
            {
                ado.openConnection();
                opened = true;
            }
            catch (Exception ex)
            {
                if (ex.Message != null)
                {
                    errorMsg = errorMsg + "  " + ex.Message;
                }
                ShowErrorMsg(errorMsg);
            }
            finally
            {
                // Closes only a connection that was opened. success is set after the close, so an
                // exception from closeConnection leaves it false.
                if (opened)
                {
                    ado.closeConnection();
                    success = true;
                }
            }
            return success;
        }

        public static void ShowErrorMsg(string pMsg)
        {
            // BeginInvoke posts the dialog to the application dispatcher and returns at once. This
            // lets the method be called from any thread, and the dialog appears after the current
            // handler finishes.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(arg =>
            {
                DialogService.Instance.Error(pMsg, "Error");
                return null;
            }), null);
        }

        private void LoadRecentServers()
        {
            _servers.Clear();
            ServerComboBox.Items.Clear();
            // Reads recent slots MergeSrv1 to MergeSrv4 together with the matching MergeDB slots.
            // Blank slots are skipped, and a server name already read with the same spelling is
            // ignored along with its database.
            for (int i = 1; i <= 4; i++)
            {
                String regItem = "MergeSrv" + i.ToString(System.Globalization.CultureInfo.InvariantCulture).Trim();
                String sv = RegFunc.GetValue(regItem);
                if (sv != null && !string.IsNullOrEmpty(sv.Trim()))
                {
                    bool fg = false;
                    if (!_servers.Contains(sv))
                    {
                        _servers.Add(sv);
                        fg = true;
                        String db = RegFunc.GetValue("MergeDB" + i.ToString(System.Globalization.CultureInfo.InvariantCulture).Trim());
                        if (db != null && !string.IsNullOrEmpty(db.Trim()))
                        {
                            string outDb;
                            if (_databases.TryGetValue(sv, out outDb))
                            {
                                _databases[sv] = db;
                            }
                            else
                            {
                                _databases.Add(sv, db);
                            }
                        }
                    }
                    // A second check against the list ignores case, so "srv" is not added when
                    // "SRV" is already there. The cast to String holds because the list was
                    // cleared above and only strings are added.
                    if (fg &&
                        !ServerComboBox.Items.Cast<object>().Any(sv1 => ((String) sv1).ToUpper() == sv.ToUpper()))
                    {
                        ServerComboBox.Items.Add(sv);
                    }
                }
            }
        }
        private void SaveRecentServers()
        {
            if (ConnectionData != null && ConnectionData.SrvLabel != null && !string.IsNullOrEmpty(ConnectionData.SrvLabel) && !string.IsNullOrWhiteSpace(ConnectionData.SrvLabel))
            {
                // The server just used always goes to slot 1, and its database goes to MergeDB1.
                RegFunc.SetValue("MergeSrv1", ConnectionData.SrvLabel);
            }
            if (ConnectionData != null && ConnectionData.DataBaseLabel != null && !string.IsNullOrEmpty(ConnectionData.DataBaseLabel) && !string.IsNullOrWhiteSpace(ConnectionData.DataBaseLabel))
            {
                RegFunc.SetValue("MergeDB1", ConnectionData.DataBaseLabel);
            }
            // Earlier servers follow from slot 2. The loop stops when cnt reaches 4, so at most
            // two of them are written, to slots 2 and 3, each with its remembered database.
            int cnt = 2;
            foreach (string sv in _servers)
            {
                if (!string.IsNullOrEmpty(sv) && !string.IsNullOrWhiteSpace(sv))
                {
                    RegFunc.SetValue("MergeSrv" + cnt.ToString(System.Globalization.CultureInfo.InvariantCulture).Trim(), sv);
                    string outDb;
                    if (_databases.ContainsKey(sv))
                    {
                        if (_databases.TryGetValue(sv,out outDb))
                        {
                            RegFunc.SetValue("MergeDB" + cnt.ToString(System.Globalization.CultureInfo.InvariantCulture).Trim(),
                            outDb);
                        }
                    }
                    cnt++;
                    if (cnt >= 4)
                        break;
                }
            }
        }

        #region Server Action

        private void BackgroundWorkerEnumSqlServers(object sender, DoWorkEventArgs e)
        {
        }

        private void BackgroundWorkerEnumSqlServersCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Clears the flag set by LoadServersClick and opens the drop-down so the user sees the
            // list.
            _loading = false;
            MouseManager.SetCursor(false);
            ServerComboBox.IsDropDownOpen = true;
            var dd = (sender as BackgroundWorker);
            if (dd != null)
            {
                // Detaches both handlers so the worker keeps no reference to this window.
                dd.DoWork -= BackgroundWorkerEnumSqlServers;
                dd.RunWorkerCompleted -= BackgroundWorkerEnumSqlServersCompleted;
            }
        }
        private StartupState CheckServiceState(string servicenameStr)
        {
            // Stays Unknown when no service matches. If several match, the last one read decides
            // the result.
            var result = StartupState.Unknown;
            try
            {
                var securityPermission = new PermissionSet(PermissionState.Unrestricted);
                // Demanding unrestricted permissions throws SecurityException when they are not
                // granted, which maps to Refused. Any other failure maps to Error.
                securityPermission.Demand();
                // Backslashes and single quotes are escaped before the name is put inside the
                // quoted WQL string. A null name becomes an empty string.
                string escapedName = (servicenameStr ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
                var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Service WHERE Name='" + escapedName + "'");
                foreach (ManagementBaseObject baseObject in searcher.Get())
                {
                    // Reports the start mode, not whether the service is running. Only "Disabled"
                    // maps to Disabled.
                    result = ((ManagementObject)baseObject)["StartMode"].ToString() == "Disabled" ? StartupState.Disabled : StartupState.Enabled;
                }
                return result;
            }
            catch (SecurityException )
            {
                return StartupState.Refused;
            }
            catch (Exception )
            {
                return StartupState.Error;
            }
        }
        #endregion Server Action

        #region Database Action

        private void BackgroundWorkerEnumSqlDatabases(object sender, DoWorkEventArgs e)
        {
        }

        private void BackgroundWorkerEnumSqlDatabasesCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Set for the whole rebuild so the selection handlers ignore the item changes below.
            _loading = true;
            // The list is rebuilt only when the worker finished without cancellation or error and
            // returned at least one row.
            if (!e.Cancelled && e.Error == null && ConnectionData.DataBases.Rows.Count > 0)
            {
                // The current label is upper-cased and trimmed once and compared ordinally below.
                // For example, " mydb" becomes "MYDB" and matches a row named "MyDb".
                string currentDBName = ConnectionData.DataBaseLabel.ToUpper().Trim();

                // Items added directly are cleared only while no ItemsSource is set, because an
                // ItemsControl rejects direct changes to Items while it is bound.
                if (DataBaseComboBox.ItemsSource == null && DataBaseComboBox.Items.Count > 0)
                {
                    DataBaseComboBox.Items.Clear();
                }
                else
                {
                    DataBaseComboBox.ItemsSource = null;
                }
                DataBaseComboBox.DataContext = ConnectionData.DataBases;
                var binding = new Binding
                {
                    Source = new CollectionViewSource
                    {
                        Source = ConnectionData.DataBases
                    }
                };
                DataBaseComboBox.SetBinding(ItemsControl.ItemsSourceProperty, binding);
                // Rows are shown by their "Name" column, while matching uses column 1.
                DataBaseComboBox.SetValue(ItemsControl.DisplayMemberPathProperty, "Name");

                for (int i = 0; i < DataBaseComboBox.Items.Count; ++i)
                {
                    if (string.CompareOrdinal(
                                    ((DataRowView)DataBaseComboBox.Items.GetItemAt(i)).Row.ItemArray[1].ToString()
                                    .ToUpper().Trim(),
                                    currentDBName) == 0)
                    {
                        DataBaseComboBox.SelectedIndex = i;
                        break;
                    }
                }
            }
            _loading = false;
            MouseManager.SetCursor(false);
            // The drop-down opens whether or not the list was rebuilt.
            DataBaseComboBox.IsDropDownOpen = true;
            var dd = (sender as BackgroundWorker);
            if (dd != null)
            {
                dd.DoWork -= BackgroundWorkerEnumSqlDatabases;
                dd.RunWorkerCompleted -= BackgroundWorkerEnumSqlDatabasesCompleted;
            }
        }
        #endregion Database Action

        public void Dispose()
        {
            // do nothing
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when no name is passed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again, for example after the window is re-parented, so the bindings
            // and the centering run only once.
            if (!_firstTime)
                return;
            _firstTime = false;

            // There was a problem using the ServerComboBox.DataContext = ConnectionData;
            // - it would cause the lost focus on ServerComboBox to clear the Server Name text box.
            // - choosing from the drop down list works.
            // So instead, the binding is explicitly added here.
            if ((ServerComboBox.EditableTextBox != null) &&
                (ServerComboBox.EditableTextBox.GetBindingExpression(TextBox.TextProperty) == null))
            {
                var sb = new Binding("SrvLabel");
                sb.Source = ConnectionData;
                // ValidatesOnDataErrors surfaces the errors reported by ConnectionData. The
                // PropertyChanged trigger pushes each keystroke, so SrvLabel is current when OK is
                // clicked.
                sb.ValidatesOnDataErrors = true;
                sb.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                ServerComboBox.EditableTextBox.SetBinding(TextBox.TextProperty, sb);
                ServerComboBox.EditableTextBox.TextChanged += ServerComboBoxEditableTextBoxTextChanged;
            }
            // same as above
            if (DataBaseComboBox.EditableTextBox != null &&
                DataBaseComboBox.EditableTextBox.GetBindingExpression(TextBox.TextProperty) == null)
            {
                var sb = new Binding("DataBaseLabel");
                sb.Source = ConnectionData;
                sb.ValidatesOnDataErrors = true;
                sb.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                DataBaseComboBox.EditableTextBox.SetBinding(TextBox.TextProperty, sb);
                DataBaseComboBox.EditableTextBox.TextChanged += EditableTextBoxTextChanged;
            }
            var window = Application.Current.MainWindow;
            // The position is read before the maximized case below resets the main window, and the
            // centering uses these values.
            var aleft = window.Left;
            var atop = window.Top;

            if (window.WindowState == WindowState.Minimized)
            {
                //do not move the sucker if the main window is minimized
                return;
            }
            if (window.WindowState == WindowState.Maximized)
            {
                window.Top = 0;
                window.Left = 0;
          }
            // Centers on the main window using its Width and Height. For example, Left 100, Width
            // 1000 and a dialog ActualWidth of 400 give Left = 100 + (1000 - 400) / 2 = 400.
            Left = aleft + (window.Width - ActualWidth) / 2;
            Top = atop + (window.Height - ActualHeight) / 2; 
        }
    }
}
