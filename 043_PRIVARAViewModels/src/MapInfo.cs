/*
 * Defines the data objects an import-mapping screen works with. Project, Scenario, Units and
 * IdCode are id and label pairs. ImportConnectionInfo holds server, database and credential
 * settings and raises change notifications as they are edited. MappingInfo bundles the chosen
 * import settings with a connection. UnitIdCodeObject carries the lists of choices that
 * SelectedImportSettings picks single items from, under matching property names.
 */
namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Until an id is assigned, ProjectId is int.MinValue and the label is empty, so the default is
    /// a value no real row id is likely to take.
    /// </summary>
    public class Project
    {
        #region Constructor

        public Project()
        {
            ProjectId = int.MinValue;
            ProjectLabel = string.Empty;
        }

        #endregion

        #region Custom Properties

        public int ProjectId { get; set; }
        public string ProjectLabel { get; set; }

        #endregion
    }

    /// <summary>
    /// Same id and label shape and defaults as Project: int.MinValue and an empty label until
    /// assigned.
    /// </summary>
    public class Scenario
    {
        #region Constructor

        public Scenario()
        {
            ScenarioId = int.MinValue;
            ScenarioLabel = string.Empty;
        }

        #endregion

        #region Custom Properties

        public int ScenarioId { get; set; }
        public string ScenarioLabel { get; set; }

        #endregion
    }

    public class Units
    {
        #region Constructor

        public Units()
        {
            UnitsId = int.MinValue;
            UnitsLabel = string.Empty;
        }

        #endregion
    
        #region Custom Properties

        public int UnitsId { get; set; }
        public string UnitsLabel { get; set; }

        #endregion
    }

    /// <summary>
    /// Also used as the item type for the date, number, encoding, separator and header-row choice
    /// lists, not only for id codes.
    /// </summary>
    public class IdCode
    {
        #region Constructor

        public IdCode()
        {
            IdCodeId = int.MinValue;
            IdCodeLabel = string.Empty;
        }

        #endregion

        #region Custom Properties
        public int IdCodeId { get; set; }
        public string IdCodeLabel { get; set; }

        #endregion
    }

    /// <summary>
    /// Setters for the server, database and credential fields skip unchanged values, then notify
    /// and call RaiseCanExecuteChanged on MapCommand, so a bound map button can re-check whether it
    /// may run.
    /// </summary>
    public class ImportConnectionInfo : BaseImportCenterPropertyChangedClass
    {
        #region Fields

        private System.Collections.Generic.List<string> _servers;
        private System.Collections.Generic.List<string> _databases;
        private string _serverName;
        private string _databaseName;
        private string _userName;
        private string _password;
        private string _filename;
        private bool _accessfile;

        /// <summary>
        /// This initializer is overwritten at once: the constructor sets IntegratedSecurity to
        /// false, so a new instance starts with it off.
        /// </summary>
        private bool _integratedSecurity = true;
        #endregion

        #region Constructor
        /// <summary>
        /// MapCommand is still null here, so the ?. calls in the setters do nothing during
        /// construction. Setting Servers to a new list also assigns an empty DatabaseName, which
        /// matches the value already set and returns early.
        /// </summary>
        public ImportConnectionInfo()
        {
            FileName = string.Empty;
            AccessFile = false;
            ServerName = string.Empty;
            DatabaseName = string.Empty;
            IntegratedSecurity = false;
            UserName = string.Empty;
            Password = string.Empty;
            Servers = new System.Collections.Generic.List<string>();
            Databases = new System.Collections.Generic.List<string>();
        }
        #endregion

        #region Properties
        public PRIVARA.Core.DelegateCommand MapCommand { get; set; }

        /// <summary>
        /// FileName and AccessFile are plain fields: changing them raises no notification and does
        /// not refresh MapCommand.
        /// </summary>
        public string FileName
        {
            get { return _filename; }
            set { _filename = value; }
        }

        public bool AccessFile
        {
            get { return _accessfile; }
            set { _accessfile = value; }
        }

        public string ServerName
        {
            get { return _serverName; }
            set
            {
                if(_serverName == value) return;
                _serverName = value;
                OnPropertyChanged();
                MapCommand?.RaiseCanExecuteChanged();
            }
        }

        public string DatabaseName
        {
            get { return _databaseName; }
            set
            {
                if(_databaseName == value) return;
                _databaseName = value;
                OnPropertyChanged();
                MapCommand?.RaiseCanExecuteChanged();
            }
        }

        public bool IntegratedSecurity
        {
            get { return _integratedSecurity; }
            set
            {
                if(_integratedSecurity == value) return;
                _integratedSecurity = value;
                OnPropertyChanged();
                MapCommand?.RaiseCanExecuteChanged();
            }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                if(_userName == value) return;
                _userName = value;
                OnPropertyChanged();
                MapCommand?.RaiseCanExecuteChanged();
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                if(_password == value) return;
                _password = value;
                OnPropertyChanged();
                MapCommand?.RaiseCanExecuteChanged();
            }
        }

        public string QueryString { get; set; }

        public string XmlString { get; set; }

        public bool SavedQueryString { get; set; }

        /// <summary>
        /// Comparison is by reference, so assigning the same list object again is ignored, while
        /// any new list, even with equal contents, counts as a change.
        /// </summary>
        public System.Collections.Generic.List<string> Servers
        {
            get { return _servers; }
            set
            {
                if(_servers != value)
                {
                    _servers = value;
                    OnPropertyChanged("Servers");
                    // A new server list makes the current database choice stale, so it is reset
                    // through the property, which in turn notifies and refreshes MapCommand.
                    DatabaseName = "";
                }

            }
        }

        /// <summary>
        /// Unlike Servers, replacing the database list leaves DatabaseName as it is.
        /// </summary>
        public System.Collections.Generic.List<string> Databases
        {
            get { return _databases; }
            set
            {
                if(_databases == value) return;
                _databases = value;
                OnPropertyChanged("Databases");
            }
        }
        #endregion
    }

    /// <summary>
    /// The constructor gives every instance an empty connection and settings object with a null
    /// parent. ConnectionData and AutoOpts keep their default values until assigned.
    /// </summary>
    public class MappingInfo
    {
        #region Constructor
        public MappingInfo()
        {
            SelectedImportSettings = new SelectedImportSettings(null);
            ImportConnectionInfo = new ImportConnectionInfo();
        }
        #endregion

        #region Custom Properties

        public SelectedImportSettings SelectedImportSettings { get; set; }

        public ImportConnectionInfo ImportConnectionInfo { get; set; }

        public PRIVARA.ViewModels.Classes.MsConnectData ConnectionData { get; set; }
        public PRIVARA.PHD.EcoEngine.AutofitOptionsStruct AutoOpts { get; set; }
        #endregion
    }


    /// <summary>
    /// None of these lists is created here, so each is null until a caller assigns it.
    /// </summary>
    public class UnitIdCodeObject
    {
        #region Custom Properties
        public System.Collections.Generic.List<Units> UnitsList { get; set; }

        public System.Collections.Generic.List<IdCode> IdCodeList { get; set; }

        public System.Collections.Generic.List<IdCode> DateFormList { get; set; }

        public System.Collections.Generic.List<IdCode> NumFormList { get; set; }

        public System.Collections.Generic.List<IdCode> EncFormList { get; set; }

        public System.Collections.Generic.List<IdCode> SeperatorList { get; set; }

        public System.Collections.Generic.List<IdCode> HeaderRowsList { get; set; }
        #endregion
    }
}
