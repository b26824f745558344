/*
 * A user control that creates its own NetworkUsersViewModel as its data context and exposes a
 * NetworkUsers string that raises change notification when set.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.ViewModels.Registration;


namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcNetworkUsers.xaml
    /// </summary>
    public partial class UcNetworkUsers : UserControl, INotifyPropertyChanged
    {
         #region UX Binding Properties
        public string NetworkUsers {
            get { return _networkUsers; }
            // Every set raises PropertyChanged under the name NetworkUsers through
            // CallerMemberName, even when the value is unchanged.
            set { _networkUsers = value; OnPropertyChanged(); }}
        private string _networkUsers = string.Empty;
        #endregion

        #region Private members

        private readonly NetworkUsersViewModel _dc;
        #endregion

        public UcNetworkUsers()
        {
            _dc = new NetworkUsersViewModel();
            // DataContext is assigned before InitializeComponent, so bindings declared in the XAML
            // resolve against this view model as soon as they are built.
            DataContext = _dc;
            InitializeComponent();
        }

        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Checks for subscribers first, because invoking the event with none attached would
            // throw a NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
