/*
 * Lets the user pick a SQL Server and database as the merge source, enter credentials and move to
 * the next wizard step. Init reads saved settings from the registry, with keys prefixed "Merge"
 * because _isMerge is set, then fills the server and database drop-downs with up to four recent
 * entries. The IDataErrorInfo indexer validates fields and records failures in UIErrorList, and
 * that dictionary decides whether LoginCommand can run. Login stores the choice as the newest
 * recent entry, hands the connection-string object to the wizard, saves settings and advances.
 * MakeConnection connects the DAL on a background worker and reports through Login_Success or
 * Login_Failed events.
 */
using System;
using System.Data.Sql;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using System.Windows.Input;
using System.Security;
using System.Security.Permissions;
using System.ComponentModel;
using System.Windows;
using System.Data.SqlClient;
using System.Xml.Serialization;

using System.Management;


using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Resources.Properties;
using PRIVARA.EventManager;
using PRIVARA.Common.Utilities;
using PRIVARA.Common;
using PRIVARA.Core;

using PRIVARA.Utilities.Extensions;
using PRIVARA.Constants;

using Infragistics.Windows.Controls; 

using EcoIface;

using PRIVARA.PHD.EcoEngine;

using PRIVARA.PhdSql.CreateDal;

namespace PRIVARA.ViewModels.MergeWizard
{
    /// <summary>
    /// Wizard and IsStepDone are inherited from the step base class. Validation state is shared
    /// between the indexer, which fills UIErrorList, and the login command, which reads it.
    /// </summary>
    public class MergeLoginStepViewModelMVVM : MergeWizardStepViewModelBase, IDataErrorInfo, System.ComponentModel.INotifyPropertyChanged
    {

        #region start static data
        private enum StartupState { Unknown, Disabled, Enabled, Error, Refused };
        #endregion start static data

        #region start members

        /// <summary>
        /// When false, a DAL load that succeeds in ConnectDalBackgroundCompleted is reported as
        /// Login_Success at once. When true, which the constructor sets, an EcoEngine session must
        /// also open first.
        /// </summary>
        public bool UseEcoEngine { get; set; }

        /// <summary>
        /// Chooses the "Merge" prefix on every registry key that
        /// GetConnectionStringDataFromRegistry and Save read or write. It starts true and is not
        /// reassigned in this class, so Save skips the PHD user name and the MakeConnection call
        /// here.
        /// </summary>
        private bool _isMerge = true;
        private string _ServerLabel;
        private string _DatabaseLabel;
        private bool _IntegratedSecurity;
        private string _UserName;
        private string _PassW;
        private string _PhdPassW;
        /// <summary>
        /// When true, the password is read back with SecureGetValue on load and written with
        /// SecureSetValue on save. When false, Save writes an empty string into that slot.
        /// </summary>
        private bool _StorePassW;
        private bool _BackUpBefore;

        /// <summary>
        /// Cached connection-string object reused by MergeSourcePhdSqlConnStr. It is reset to null
        /// whenever the server or database label is blank.
        /// </summary>
        private PhdSqlConnStrCl _ConnStr;

        /// <summary>
        /// Both lists are edited in place by LoadRecentServersAndDBs and the enumeration callbacks,
        /// so bound drop-downs update through the collection's own change notifications.
        /// </summary>
        private ObservableCollection<string> _sqlServers = new ObservableCollection<string>();
        private ObservableCollection<string> _dataBases = new ObservableCollection<string>();

        private bool _IsServerDropDownOpen;
        private bool _IsDBDropDownOpen;


        /// <summary>
        /// Maps a property name to its current validation message. The indexer removes and re-adds
        /// entries, and CanLoginCommandExecute allows login only while the dictionary is empty. The
        /// 20 is only an initial capacity.
        /// </summary>
        private Dictionary<string, string> UIErrorList = new Dictionary<string, string>(20);

        private int _SelectedServerIndex = 0;
        private int _SelectedDBIndex = 0;

        private ICommand _LoadServersCommand;
        private ICommand _BackupDataBaseCommand;
        private ICommand _LoadDataBasesCommand;
        private ICommand _LoginCommand;
        private ICommand _CancelLoginCommand;
        #endregion start members

        #region start c'tor
        /// <summary>
        /// Commands are created here so bindings find them straight away. Reading the saved
        /// settings waits until the wizard calls Init.
        /// </summary>
        public MergeLoginStepViewModelMVVM()
        {
            InitilizeCommands();
            UseEcoEngine = true;

        }
        #endregion end c'tor

        #region start overrides
        /// <summary>
        /// The order matters: LoadRecentServersAndDBs ends by inserting the current ServerLabel and
        /// DatabaseLabel at the top of the lists, so the saved values must already be in those
        /// labels.
        /// </summary>
        protected internal override void Init()
        {
            GetConnectionStringDataFromRegistry();
            LoadRecentServersAndDBs();
        }
        #endregion end overrides

        /// <summary>
        /// Only LoginCommand gets a CanExecute predicate, and that predicate is tied to the
        /// recorded validation errors.
        /// </summary>
        private void InitilizeCommands()
        {
            LoadServersCommand = new DelegateCommand(LoadServersCommandExecute);
            BackupDataBaseCommand = new DelegateCommand(BackupDataBaseCommandExecute);
            LoadDataBasesCommand = new DelegateCommand(LoadDataBasesCommandExecute);
            LoginCommand = new DelegateCommand(LoginCommandExecute, CanLoginCommandExecute);
            CancelLoginCommand = new DelegateCommand(CancelLoginCommandExecute);
        }

        /// <summary>
        /// Marks the wizard's merge view model as disconnected before calling its own CleanUp.
        /// </summary>
        private void CleanUp()
        {
            Wizard.mergeVM.IsConnected = false;
            Wizard.mergeVM.CleanUp();
        }

        #region start public members
        public override bool IsBackButtonVisible
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Null or empty input is stored as an empty string and other input is trimmed, so once set
        /// the getter never returns null. For example, "  SRV01 " is stored as "SRV01".
        /// DatabaseLabel and UserName follow the same rule.
        /// </summary>
        public string ServerLabel
        {
            get
            {
                return _ServerLabel;
            }
            set
            {

                if (string.IsNullOrEmpty(value))
                {
                    _ServerLabel = string.Empty;
                }
                else
                {
                    _ServerLabel = value.Trim();
                }

                OnPropertyChanged("ServerLabel");

            }
        }


        public string DatabaseLabel
        {
            get
            {
                return _DatabaseLabel;
            }
            set
            {

                if (string.IsNullOrEmpty(value))
                {
                    _DatabaseLabel = string.Empty;
                }
                else
                {
                    _DatabaseLabel = value.Trim();
                }

                OnPropertyChanged("DatabaseLabel");

            }
        }


        public bool IntegratedSecurity
        {
            get
            {
                return _IntegratedSecurity;
            }
            set
            {


                _IntegratedSecurity = value;
                OnPropertyChanged("IntegratedSecurity");

            }
        }

        public string UserName
        {
            get
            {
                return _UserName;
            }
            set
            {

                if (string.IsNullOrEmpty(value))
                {
                    _UserName = string.Empty;
                }
                else
                {
                    _UserName = value.Trim();
                }

                OnPropertyChanged("UserName");
            }
        }

        /// <summary>
        /// Trimmed like the other text fields, so spaces at either end of the typed password are
        /// dropped before it is stored, saved or put into the connection string.
        /// </summary>
        public string PassW
        {
            get
            {
                return _PassW;
            }
            set
            {


                if (string.IsNullOrEmpty(value))
                {
                    _PassW = string.Empty;
                }
                else
                {
                    _PassW = value.Trim();
                }

                OnPropertyChanged("PassW");

            }
        }

        public string PhdUserName
        {
            get
            {
                return Environment.UserDomainName + "\\" + Environment.UserName;
            }
        }

        public string PhdPassW
        {
            get
            {
                return _PhdPassW;
            }
            set
            {

                _PhdPassW = value;
                OnPropertyChanged("PhdPassW");
            }
        }

        public bool StorePassW
        {
            get
            {
                return _StorePassW;
            }
            set
            {

                _StorePassW = value;
                OnPropertyChanged("StorePassW");
            }
        }

        public bool BackUpBefore
        {
            get
            {
                return _BackUpBefore;
            }
            set
            {

                _BackUpBefore = value;
                OnPropertyChanged("BackUpBefore");
            }
        }


        /// <summary>
        /// Returns null if either the server or the database label is empty. Otherwise it copies
        /// the current fields into the cached _ConnStr on every read. A caller holding the returned
        /// object, such as the wizard after login, therefore sees later edits to these fields only
        /// after this property is read again.
        /// </summary>
        public PhdSqlConnStrCl MergeSourcePhdSqlConnStr
        {
            get
            {
                if (string.IsNullOrEmpty(ServerLabel) || string.IsNullOrEmpty(DatabaseLabel))
                {
                    _ConnStr = null;
                }
                else
                {
                    if (_ConnStr == null)
                    {
                        _ConnStr = new PhdSqlConnStrCl();
                    }

                    _ConnStr.SrvLabel = ServerLabel;
                    _ConnStr.DataBaseLabel = DatabaseLabel;
                    _ConnStr.IntegratedSecurity = IntegratedSecurity;
                    _ConnStr.PassW = PassW;
                    _ConnStr.UserName = UserName;
                }

                return _ConnStr;
            }
        }

        /// <summary>
        /// Assigning a new collection raises SqlServers so that bindings switch to the new
        /// instance. DataBases works the same way.
        /// </summary>
        public ObservableCollection<string> SqlServers
        {
            get
            {
                return _sqlServers;
            }
            set
            {

                _sqlServers = value;
                OnPropertyChanged("SqlServers");
            }
        }


        public ObservableCollection<string> DataBases
        {
            get
            {
                return _dataBases;
            }
            set
            {

                _dataBases = value;
                OnPropertyChanged("DataBases");
            }
        }

        /// <summary>
        /// Set to true after server enumeration completes, so the combo box opens on the refreshed
        /// list.
        /// </summary>
        public bool IsServerDropDownOpen
        {
            get
            {
                return _IsServerDropDownOpen;
            }
            set
            {
                _IsServerDropDownOpen = value;
                OnPropertyChanged("IsServerDropDownOpen");
            }
        }

        public bool IsDBDropDownOpen
        {
            get
            {
                return _IsDBDropDownOpen;
            }
            set
            {
                _IsDBDropDownOpen = value;
                OnPropertyChanged("IsDBDropDownOpen");
            }
        }

        public int SelectedServerIndex
        {
            get
            {
                return _SelectedServerIndex;
            }
            set
            {
                _SelectedServerIndex = value;
                OnPropertyChanged("SelectedServerIndex");
            }
        }

        /// <summary>
        /// Set by the database enumeration callback to the position of DatabaseLabel in the list,
        /// or to 0 when the label is not listed.
        /// </summary>
        public int SelectedDBIndex
        {
            get
            {
                return _SelectedDBIndex;
            }
            set
            {
                _SelectedDBIndex = value;
                OnPropertyChanged("SelectedDBIndex");
            }
        }

        public override string StepName
        {
            get
            {
                return UIResources.MergeWizardLoginStepName;
            }
        }

        public override string HeadingText
        {
            get
            {
                return UIResources.MergeWizardLoginStepViewHeadingText;
            }
        }

        #endregion end public members

        #region start commands
        /// <summary>
        /// Command setters are protected and raise change notification, so a derived class can
        /// replace a command and the view rebinds to it.
        /// </summary>
        public ICommand LoadServersCommand
        {
            get
            {
                return _LoadServersCommand;
            }
            protected set
            {
                _LoadServersCommand = value;
                OnPropertyChanged("LoadServersCommand");
            }
        }

        public ICommand BackupDataBaseCommand
        {
            get
            {
                return _BackupDataBaseCommand;
            }
            protected set
            {
                _BackupDataBaseCommand = value;
                OnPropertyChanged("BackupDataBaseCommand");
            }
        }

        public ICommand LoadDataBasesCommand
        {
            get
            {
                return _LoadDataBasesCommand;
            }
            protected set
            {
                _LoadDataBasesCommand = value;
                OnPropertyChanged("LoadDataBasesCommand");
            }
        }

        public ICommand LoginCommand
        {
            get
            {
                return _LoginCommand;
            }
            protected set
            {
                _LoginCommand = value;
                OnPropertyChanged("LoginCommand");
            }
        }

        public ICommand CancelLoginCommand
        {
            get
            {
                return _CancelLoginCommand;
            }
            protected set
            {
                _CancelLoginCommand = value;
                OnPropertyChanged("CancelLoginCommand");
            }
        }


        /// <summary>
        /// Cancelling closes the whole wizard instead of going back a step.
        /// </summary>
        private void CancelLoginCommandExecute()
        {
            Wizard.CloseWizard();
        }

        /// <summary>
        /// Only errors the indexer has already recorded count here. A field that binding has not
        /// yet validated adds nothing.
        /// </summary>
        private bool CanLoginCommandExecute()
        {
            return UIErrorList.Count == 0;
        }

        /// <summary>
        /// Writes the chosen server and database to slot 1 of the recent list that
        /// LoadRecentServersAndDBs reads. It then hands the connection string to the wizard,
        /// persists the settings and advances.
        /// </summary>
        private void LoginCommandExecute()
        {

            if (!string.IsNullOrEmpty(ServerLabel) && !string.IsNullOrWhiteSpace(ServerLabel))
            {
                RegFunc.SetValue("MergeSrv1", ServerLabel);
            }

            if (!string.IsNullOrEmpty(DatabaseLabel) && !string.IsNullOrWhiteSpace(DatabaseLabel))
            {

                RegFunc.SetValue("MergeDB1", DatabaseLabel);
            }

            // The wizard receives the same cached object, or null if either label is blank.
            Wizard.MergeSourcePhdSqlConnStr = MergeSourcePhdSqlConnStr;
            Save();
            IsStepDone = true;
            Wizard.GoToNextStep();
        }

        private void BackupDataBaseCommandExecute()
        {
        }
        /// <summary>
        /// Rebuilds the server list in this order: the current label, then recent registry servers
        /// not yet listed, then an empty entry, with enumeration results appended later. For
        /// example, label "A" with MergeSrv1 "A" and MergeSrv2 "B" gives [A, B, ""].
        /// </summary>
        private void LoadServersCommandExecute()
        {
            // The busy cursor set here is restored in the completion handler.
            MouseManager.SetCursor(true);
            SqlServers.Clear();
            DataBases.Clear();

            if (!string.IsNullOrEmpty(ServerLabel))
            {
                SqlServers.Add(ServerLabel);
            }


            LoadRecentServersAndDBs();

            SqlServers.Add(string.Empty);

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += BackgroundWorkerEnumSqlServers;
            worker.RunWorkerCompleted += BackgroundWorkerEnumSqlServersCompleted;
            // The 5000 argument reaches the DoWork handler as e.Argument.
            worker.RunWorkerAsync(5000);
        }

        private void BackgroundWorkerEnumSqlServers(object sender, DoWorkEventArgs e)
        {



        }

        /// <summary>
        /// BackgroundWorker raises this on the thread that started it when that thread has a
        /// synchronization context, as the WPF UI thread does, so it may change bound collections.
        /// A null or non-List result adds no items. The cursor is restored whether or not the work
        /// succeeded.
        /// </summary>
        private void BackgroundWorkerEnumSqlServersCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //if it completed, add the list

            if (!e.Cancelled && e.Error == null)
            {
                (e.Result as List<string> ?? new List<string>()).ForEach(s => { SqlServers.Add(s); });
                // Clearing both labels after the list arrives forces a fresh pick. The indexer
                // reports both fields as blank until the user chooses a value.
                ServerLabel = "";
                IsServerDropDownOpen = true;
                DatabaseLabel = "";
            }

            MouseManager.SetCursor(false); //not to forget to restore the cursor!
        }

        private StartupState CheckServiceState(string servicenameStr)
        {
            StartupState startupModeState = StartupState.Unknown;

            try
            {
                PermissionSet permissionSet = new PermissionSet(PermissionState.Unrestricted);
                permissionSet.Demand();
                string safeServiceName = (servicenameStr ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Service WHERE Name='" + safeServiceName + "'");
                foreach (ManagementObject queryObj in searcher.Get())
                {
                    startupModeState = (queryObj["StartMode"].ToString() == "Disabled") ? StartupState.Disabled : StartupState.Enabled;
                }

                return startupModeState;
            }
            catch (SecurityException)
            {
                return StartupState.Refused;
            }
            catch (Exception)
            {
                return StartupState.Error;
            }
        }

        /// <summary>
        /// Clears only the database list; the server list and both labels are kept. Results arrive
        /// in BackgroundWorkerEnumSqlDatabasesCompleted.
        /// </summary>
        private void LoadDataBasesCommandExecute()
        {
            MouseManager.SetCursor(true);
            DataBases.Clear();

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += BackgroundWorkerEnumSqlDatabases;
            worker.RunWorkerCompleted += BackgroundWorkerEnumSqlDatabasesCompleted;
            worker.RunWorkerAsync(5000);

        }

        private void BackgroundWorkerEnumSqlDatabases(object sender, DoWorkEventArgs e)
        {



        }

        private void BackgroundWorkerEnumSqlDatabasesCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //if it completed, add the list

            if (!e.Cancelled && e.Error == null)
            {
                (e.Result as List<string> ?? new List<string>()).ForEach(s => { DataBases.Add(s); });
                // IndexOf returns -1 for a label that is not listed, and Math.Max turns that into
                // 0. For example, "Sales" at position 2 selects 2, while a missing label selects
                // the first item.
                SelectedDBIndex = Math.Max(0, DataBases.IndexOf(DatabaseLabel));
                MouseManager.SetCursor(false); //not to forget to restore the cursor!
                IsDBDropDownOpen = true;
            }
        }

        /// <summary>
        /// Reads MergeSrv1 through MergeSrv4 in order. Each server not yet listed is added together
        /// with its paired MergeDB value if that database is also new. A database is skipped
        /// entirely when its server was already present.
        /// </summary>
        private void LoadRecentServersAndDBs()
        {
            //Items are added only if not already exists.
            for (int i = 1; i <= 4; i++)
            {
                string srvkeyname = "MergeSrv" + (i).ToString(System.Globalization.CultureInfo.InvariantCulture).Trim();
                string d1 = RegFunc.GetValue(srvkeyname);
                if ((d1 != null) && (!string.IsNullOrEmpty(d1)))
                {
                    if (!SqlServers.Contains(d1))
                    {
                        SqlServers.Add(d1);
                        string dbkeyname = "MergeDB" + (i).ToString(System.Globalization.CultureInfo.InvariantCulture).Trim();
                        string d = RegFunc.GetValue(dbkeyname);
                        if ((d != null) && (!string.IsNullOrEmpty(d)) && (!DataBases.Contains(d)))
                        {
                            DataBases.Add(d);
                        }
                    }
                }
            }

            //Adding recent items only if not already exists.
            if (!SqlServers.Contains(ServerLabel))
            {
                // Insert at index 0 keeps the current selection first. An empty label is also
                // inserted when the list has no empty entry yet.
                SqlServers.Insert(0, ServerLabel);
            }

            if (!DataBases.Contains(DatabaseLabel))
            {
                DataBases.Insert(0, DatabaseLabel);
            }
        }
        /// <summary>
        /// Loads the saved connection settings, treating missing boolean values as "False". Any
        /// exception, such as Convert.ToBoolean on text other than True or False, is logged and
        /// leaves the fields read so far in place.
        /// </summary>
        private void GetConnectionStringDataFromRegistry()
        {
            try
            {
                ServerLabel = RegFunc.GetValue((_isMerge ? "Merge" : "") + "MsServerName");
                DatabaseLabel = RegFunc.GetValue((_isMerge ? "Merge" : "") + "MsDatabaseName");
                string d = RegFunc.GetValue((_isMerge ? "Merge" : "") + "MsTrusted");
                if (string.IsNullOrEmpty(d))
                {
                    d = "False";
                }
                IntegratedSecurity = Convert.ToBoolean(d);
                UserName = RegFunc.GetValue((_isMerge ? "Merge" : "") + "MsUserName");
                UserName = UserName ?? "";

                d = RegFunc.GetValue((_isMerge ? "Merge" : "") + "StorePassword");
                if (string.IsNullOrEmpty(d))
                {
                    d = "False";
                }
                StorePassW = Convert.ToBoolean(d);
                // The password is read only when storing was enabled. Otherwise PassW keeps its
                // current value, and the next line turns null into an empty string.
                if (StorePassW)
                {
                    PassW = RegFunc.SecureGetValue((_isMerge ? "Merge" : "") + "MsPassword");
                }

                PassW = PassW ?? "";

            }
            catch (Exception e)
            {
                LogCl.Instance.GuiLogError(e, true);
            }
        }

        #endregion end commands

        #region start event handling
        #endregion end event handling

        #region start private functions

        #region start class functions

        /// <summary>
        /// Starts the DAL connection off the UI thread. The outcome is published only through the
        /// Login_Success and Login_Failed events, not returned to the caller.
        /// </summary>
        public void MakeConnection()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += ConnectDalBackground;
            worker.RunWorkerCompleted += ConnectDalBackgroundCompleted;
            worker.RunWorkerAsync(5000);
        }

        /// <summary>
        /// Runs on the worker thread. Any exception is logged and its message is put in e.Result,
        /// so the completion handler treats it as a failure message rather than as e.Error.
        /// </summary>
        private void ConnectDalBackground(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(MergeSourcePhdSqlConnStr.DataBaseLabel) || string.IsNullOrEmpty(MergeSourcePhdSqlConnStr.SrvLabel))
                {
                    return;
                }

                // Creates a DAL from the merge-source connection string and loads table ids
                // through it. On success e.Result stays null, which the completion handler reads
                // as success.
                TableIdCl.LoadTableId(phdSqlDalCl.CreatePhdSqlDal(MergeSourcePhdSqlConnStr));
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex, false);
                e.Result = ex.Message;
            }
        }

        /// <summary>
        /// Tests cancellation first, then a worker error, then the result. For example, with
        /// UseEcoEngine true and Result "Timeout", the third test is false, the fourth matches, and
        /// Login_Failed fires with "Timeout". Only a null Result with UseEcoEngine true reaches the
        /// EcoEngine branch.
        /// </summary>
        private void ConnectDalBackgroundCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled == true)
            {
                PhdEventArgs<string> eventRtn = new PhdEventArgs<string>(@"Login attempt cancelled");
                PhdEventMgrCl.EventManager.Fire(@"Login_Failed", this, eventRtn);
            }
            else if (e.Error != null)
            {
                PhdEventArgs<string> eventRtn = new PhdEventArgs<string>(@"Login attempt failed: " + e.Error.Message);
                PhdEventMgrCl.EventManager.Fire(@"Login_Failed", this, eventRtn);
            }
            else if (!UseEcoEngine && e.Result == null)
            {
                PhdEventArgs<string> eventRtn = new PhdEventArgs<string>(@"Login attempt succeded", true);
                PhdEventMgrCl.EventManager.Fire(@"Login_Success", this, eventRtn);
            }
            else if (e.Result != null)
            {
                PhdEventArgs<string> eventRtn = new PhdEventArgs<string>(e.Result.ToString().Trim());
                PhdEventMgrCl.EventManager.Fire(@"Login_Failed", this, eventRtn);
            }
            else
            {
                // Server, database and user name come from CurrentUserClass. The merge-source SQL
                // user name and password are passed only when integrated security is off;
                // otherwise empty strings are passed.
                bool isOpen;
                if (MergeSourcePhdSqlConnStr.IntegratedSecurity)
                {
                    isOpen = CaseEco.Instance.Open(CurrentUserClass.Instance.ServerName, CurrentUserClass.Instance.DatabaseName,
                        CurrentUserClass.Instance.CurrentUserName, "", "");
                }
                else
                {
                    isOpen = CaseEco.Instance.Open(CurrentUserClass.Instance.ServerName, CurrentUserClass.Instance.DatabaseName,
                        CurrentUserClass.Instance.CurrentUserName, MergeSourcePhdSqlConnStr.UserName, MergeSourcePhdSqlConnStr.PassW);
                }

                if (!isOpen)
                {
                    PhdEventArgs<string> eventRtn = new PhdEventArgs<string>(@"EcoEngine: " + CaseEco.Instance.LastError);
                    PhdEventMgrCl.EventManager.Fire(@"Login_Failed", this, eventRtn);
                }
                else
                {
                    PhdEventArgs<string> eventRtn = new PhdEventArgs<string>(@"Login attempt succeded", true);
                    PhdEventMgrCl.EventManager.Fire(@"Login_Success", this, eventRtn);
                }
            }
        }

        /// <summary>
        /// Blank server, database and user names are not written, so earlier saved values survive.
        /// The two flags are always written. The password slot is overwritten with an empty string
        /// when StorePassW is false.
        /// </summary>
        public void Save()
        {
            if (!string.IsNullOrEmpty(ServerLabel))
                RegFunc.SetValue((_isMerge ? "Merge" : "") + "MsServerName", ServerLabel);
            if (!string.IsNullOrEmpty(DatabaseLabel))
                RegFunc.SetValue((_isMerge ? "Merge" : "") + "MsDatabaseName", DatabaseLabel);
            RegFunc.SetValue((_isMerge ? "Merge" : "") + "MsTrusted", IntegratedSecurity);
            if (!string.IsNullOrEmpty(UserName))
                RegFunc.SetValue((_isMerge ? "Merge" : "") + "MsUserName", UserName);
            RegFunc.SetValue((_isMerge ? "Merge" : "") + "StorePassword", StorePassW);
            RegFunc.SecureSetValue((_isMerge ? "Merge" : "") + "MsPassword", !StorePassW ? string.Empty : PassW);
            // The PHD user name and the connection attempt happen only outside merge mode.
            if (!_isMerge && !string.IsNullOrEmpty(PhdUserName))
                RegFunc.SetValue("PHDUserName", PhdUserName);
            if (!_isMerge)
                MakeConnection();
        }
        #endregion end class functions

        #region start IDataErrorInfo Functions
        public int GetErrorCount()
        {
            return UIErrorList.Count;
        }

        /// <summary>
        /// The name is taken by ref but is only read.
        /// </summary>
        public bool HasError(ref string columnName)
        {
            if (UIErrorList.ContainsKey(columnName))
            {
                return true;
            }
            return false;
        }

        private void RemoveError(string columnName)
        {

            if (UIErrorList.ContainsKey(columnName))
            {
                UIErrorList.Remove(columnName);
            }

        }
        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so the entry must be removed first. The
        /// indexer does this for the column it checks.
        /// </summary>
        private void AddError(string columnName, string errorstr)
        {
            UIErrorList.Add(columnName, errorstr);
        }
        #endregion end IDataErrorInfo Functions

        /// <summary>
        /// Binding calls this for each validated property. It clears that property's old entry,
        /// checks it again and records any new error, returning null when the value is valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string ret = null;
                RemoveError(columnName);
                switch (columnName)
                {

                    // With integrated security, credentials are optional, so their errors are
                    // dropped. Turning it off raises change notification on UserName and PassW, so
                    // binding queries them again and their blank-field errors come back.
                    case "IntegratedSecurity":
                        if (IntegratedSecurity)
                        {
                            RemoveError("UserName");
                            RemoveError("PassW");
                        }
                        else
                        {
                            OnPropertyChanged("UserName");
                            OnPropertyChanged("PassW");
                        }

                        break;

                    case "ServerLabel":
                        if (string.IsNullOrEmpty(ServerLabel))
                        {
                            ret = UIResources.MergeWizardBlankServerError;
                            AddError("ServerLabel", ret);
                        }

                        break;
                    case "DatabaseLabel":
                        if (string.IsNullOrEmpty(DatabaseLabel))
                        {
                            ret = UIResources.MergeWizardBlankDatabaseError;
                            AddError(columnName, ret);
                        }

                        break;

                    // Credentials are required only without integrated security. For example,
                    // IntegratedSecurity false and UserName "" records
                    // MergeWizardBlankUserNameError under "UserName".
                    case "UserName":
                        if (!IntegratedSecurity && string.IsNullOrEmpty(UserName))
                        {
                            ret = UIResources.MergeWizardBlankUserNameError;
                            AddError(columnName, ret);
                        }

                        break;

                    case "PassW":
                        if (!IntegratedSecurity && string.IsNullOrEmpty(PassW))
                        {
                            ret = UIResources.MergeWizardBlankPasswordError;
                            AddError(columnName, ret);
                        }

                        break;
                }


                return ret;
            }
        }

        /// <summary>
        /// No object-level error is reported; only per-property messages from the indexer are used.
        /// </summary>
        public string Error
        {
            get
            {
                return null;
            }
        }
        #endregion end private functions

    }

}
