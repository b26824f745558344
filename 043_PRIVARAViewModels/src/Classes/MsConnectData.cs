using System;
using System.Data;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;

namespace PRIVARA.ViewModels.Classes
{
    /// <summary>
    /// Login details of a SQL Server connection: server, database and credentials.
    /// </summary>
    public class MsConnectData : PhdBaseViewModel
    {
        private string _srvLabel, _dataBaseLabel, _userName, _passW;
        private bool _integratedSecurity;
        private PhdServerCl _selectedServer;

        public MsConnectData()
        {
            LoginCommand = new DelegateCommand(() => AttemptLogin?.AttemptLogin(), () => GetErrorCount() == 0);
        }

        /// <summary>Starts from the last login kept in the registry.</summary>
        public MsConnectData(bool useEco, ConnectionType connectionType) : this()
        {
            UseEco = useEco;
            ConnectionType = connectionType;
            _srvLabel = phdSqlRegistryCl.SeverName;
            _dataBaseLabel = phdSqlRegistryCl.DatabaseName;
            var user = phdSqlRegistryCl.UserName;
            _integratedSecurity = string.IsNullOrEmpty(user) || user == phdSqlRegistryCl.DefaultUserName;
            _userName = _integratedSecurity ? string.Empty : user;
        }

        public bool UseEco { get; }
        public ConnectionType ConnectionType { get; }

        /// <summary>The view that runs the login when LoginCommand executes.</summary>
        public IAttemptLogin AttemptLogin { get; set; }

        public ICommand LoginCommand { get; }

        public string SrvLabel { get => _srvLabel; set { _srvLabel = value; OnPropertyChanged("SrvLabel"); } }
        public string DataBaseLabel { get => _dataBaseLabel; set { _dataBaseLabel = value; OnPropertyChanged("DataBaseLabel"); } }
        public bool IntegratedSecurity { get => _integratedSecurity; set { _integratedSecurity = value; OnPropertyChanged("IntegratedSecurity"); } }
        public string UserName { get => _userName; set { _userName = value; OnPropertyChanged("UserName"); } }
        public string PassW { get => _passW; set { _passW = value; OnPropertyChanged("PassW"); } }

        /// <summary>The server of these details; its Databases are filled by reading the server's database names.</summary>
        public PhdServerCl SelectedServer
        {
            get
            {
                if (_selectedServer == null || _selectedServer.Label != SrvLabel)
                    _selectedServer = new PhdServerCl { Label = SrvLabel };
                _selectedServer.IntegratedSecurity = IntegratedSecurity;
                _selectedServer.UserId = UserName ?? string.Empty;
                _selectedServer.Password = PassW ?? string.Empty;
                return _selectedServer;
            }
        }

        /// <summary>The databases read for the selected server, one row each, in a Name column.</summary>
        public DataTable DataBases
        {
            get
            {
                var table = new DataTable("DataBases");
                table.Columns.Add("Name", typeof(string));
                if (_selectedServer != null)
                    foreach (var database in _selectedServer.Databases)
                        table.Rows.Add(database.Label);
                return table;
            }
        }

        public PhdSqlConnStrCl ConnStr => IntegratedSecurity
            ? new PhdSqlConnStrCl(SrvLabel, DataBaseLabel)
            : new PhdSqlConnStrCl(SrvLabel, DataBaseLabel, UserName, PassW);

        /// <summary>Number of missing entries: server, and the user name when SQL Server authentication is used.</summary>
        public int GetErrorCount()
        {
            int count = 0;
            if (string.IsNullOrWhiteSpace(SrvLabel)) count++;
            if (!IntegratedSecurity && string.IsNullOrWhiteSpace(UserName)) count++;
            return count;
        }

        /// <summary>Keeps these details as the last login in the registry (never the password).</summary>
        public void Save()
        {
            phdSqlRegistryCl.SeverName = SrvLabel ?? string.Empty;
            phdSqlRegistryCl.DatabaseName = DataBaseLabel ?? string.Empty;
            phdSqlRegistryCl.UserName = IntegratedSecurity ? phdSqlRegistryCl.DefaultUserName : UserName ?? string.Empty;
        }

        /// <summary>The program's version, as major.minor.build.</summary>
        public static string GetVersion()
        {
            var version = typeof(MsConnectData).Assembly.GetName().Version;
            return version.Major + "." + version.Minor + "." + version.Build;
        }

        /// <summary>How a database version (major.minor.build...) differs from the program's version.</summary>
        public static VersionDiff CompareVersion(string databaseVersion)
        {
            if (!Version.TryParse(databaseVersion ?? string.Empty, out var db))
                return VersionDiff.IsNewerOrIncompatible;
            var program = typeof(MsConnectData).Assembly.GetName().Version;

            VersionDiff diff = VersionDiff.IsEqual;
            if (db.Major != program.Major) diff |= VersionDiff.MajorVersionHasChanged;
            else if (db.Minor != program.Minor) diff |= VersionDiff.MinorVersionHasChanged;
            else if (Math.Max(db.Build, 0) != program.Build) diff |= VersionDiff.BuildNumberHasChanged;
            if (diff != VersionDiff.IsEqual)
                diff |= new Version(db.Major, db.Minor, Math.Max(db.Build, 0)) < new Version(program.Major, program.Minor, program.Build)
                    ? VersionDiff.IsOlder : VersionDiff.IsNewerOrIncompatible;
            return diff;
        }
    }
}
