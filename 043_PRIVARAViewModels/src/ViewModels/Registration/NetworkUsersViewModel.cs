/*
 * Shows the list of network license users, fetched once from CaseEco.Instance when the object is
 * built; its only command closes the dialog through DialogService.
 */
using System.ComponentModel;
using System.Windows.Input;
using PRIVARA.Core;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels.ViewModels.Registration
{
    public class NetworkUsersViewModel : INotifyPropertyChanged
    {
        private string _networkUsers = string.Empty;

        public string NetworkUsers
        {
            get => _networkUsers;
            set
            {
                _networkUsers = value;
                OnPropertyChanged("NetworkUsers");
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        #endregion

        public NetworkUsersViewModel()
        {
            InitializeCommands();

            string networkUsers;

            // Nothing refreshes this later, so a new instance is needed to see changes.
            CaseEco.Instance.GetNetworkLicenseUsers(out networkUsers);

            // A null or empty answer keeps the empty-string default, so NetworkUsers is not null
            // after construction.
            if (!string.IsNullOrEmpty(networkUsers))
            {
                _networkUsers = networkUsers;
            }

            OnPropertyChanged("NetworkUsers");
        }

        private void InitializeCommands()
        {
        }

        private ICommand _closeCommand;

        /// <summary>
        /// Built on first access and then reused.
        /// </summary>
        public ICommand CloseCommand => _closeCommand ?? (_closeCommand = new DelegateCommand(CloseNetworkUsers));

        internal void CloseNetworkUsers()
        {
            DialogService.Instance.CloseDialogByViewModel(this);
        }

    }
}
