using System;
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

        public string SrvLabel { get => _srvLabel; set { _srvLabel = value; OnPropertyChanged("SrvLabel"); } }
        public string DataBaseLabel { get => _dataBaseLabel; set { _dataBaseLabel = value; OnPropertyChanged("DataBaseLabel"); } }
        public bool IntegratedSecurity { get => _integratedSecurity; set { _integratedSecurity = value; OnPropertyChanged("IntegratedSecurity"); } }
        public string UserName { get => _userName; set { _userName = value; OnPropertyChanged("UserName"); } }
        public string PassW { get => _passW; set { _passW = value; OnPropertyChanged("PassW"); } }
    }
}
