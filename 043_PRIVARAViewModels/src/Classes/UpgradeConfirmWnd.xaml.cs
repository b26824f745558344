/*
 * Modal confirmation window for an upgrade that lists logged-in users and reports the user's
 * choice through DialogResult. It binds to itself, so OkButtonText and HasBackupPermission reach
 * the view through PropertyChanged.
 */
using Infragistics.Windows.DataPresenter;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using PRIVARA.PhdSql.ManageDatabase;

namespace PRIVARA.ViewModels.Classes
{
  public partial class UpgradeConfirmWnd : Window, INotifyPropertyChanged
  {
    private const string _hasBackupPermissionOkButtonText = "Upgrade";
    private const string _noBackupPermissionOkButtonText = "Upgrade without backups";
    private bool _hasBackupPermission;
    private List<loggedInUser> _users;

    public UpgradeConfirmWnd()
    {
      InitializeComponent();
      // The owner comes from the main window, which must implement IMainWindow or this cast
      // throws.
      Owner = ((PRIVARA.Common.IMainWindow)System.Windows.Application.Current.MainWindow).LoginScreen;

      DataContext = this;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public List<loggedInUser> Users
    {
      get => _users;
      set
      {
        _users = value;
        // An empty list shows the NoUsers element, and any other list collapses it; the grid is
        // given the same list instance.
        NoUsers.Visibility = _users.Count <= 0 ? Visibility.Visible : Visibility.Collapsed;
        UsersGrid.DataSource = _users;
      }
    }

    public bool HasBackupPermission
    {
      get => _hasBackupPermission;
      set
      {
        if (_hasBackupPermission == value) return;
        _hasBackupPermission = value;
        OnPropertyChanged("HasBackupPermission");
        // OkButtonText is derived from this flag, so its change is announced too, letting the
        // button caption refresh.
        OnPropertyChanged("OkButtonText");
      }
    }

    public string OkButtonText => HasBackupPermission ? _hasBackupPermissionOkButtonText : _noBackupPermissionOkButtonText;

    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void OnCloseButtonClick(object sender, RoutedEventArgs e)
    {
      DialogResult = false;
      Close();
    }

    private void OnOkButtonClick(object sender, RoutedEventArgs e)
    {
      DialogResult = true;
      Close();
    }
  }
}
