/*
 * Hosts the forms list, binding it to the shared FormsListViewModel and pointing that view model
 * at the searchable view's SearchableFormsViewModel as its current group. Loading applies the
 * group settings and binds form-builder commands to the window, and unloading clears those
 * commands. Changing the group list selection reapplies the settings, except when a selection is
 * cleared with nothing to replace it. In that case the removed item is reselected, so the list
 * never ends up with nothing selected.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Controls.Commands;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
  /// <summary>
  /// Interaction logic for UcFormsList.xaml
  /// </summary>
  public partial class UcFormsList
  {
    public UcFormsList()
    {
      InitializeComponent();

      DataContext = ViewModel;
    }

    public FormsListViewModel ViewModel => FormsListViewModel.Instance;

    public UcSearchableView SearchableView => FormsListView;

    /// <summary>
    /// This is null when the searchable view's DataContext is not a SearchableFormsViewModel, and
    /// that null is then stored as CurrentGroup.
    /// </summary>
    public SearchableFormsViewModel SearchableViewModel => SearchableView.DataContext as SearchableFormsViewModel;

    private void OnFormsListLoaded(object sender, RoutedEventArgs e)
    {
      InitializeGroupSettings(FormsGroupList != null && FormsGroupList.SelectedIndex == 1);

      FormBuilderCommands.BindCommandsToWindow(this);
    }

    private void OnFormsListUnloaded(object sender, RoutedEventArgs e)
    {
      FormBuilderCommands.ClearBoundCommandsinWindow(this);
    }

    private void InitializeGroupSettings(bool isFiscalGroup)
    {
      ViewModel.Label = UIResources.StandardFormsHeader;
      ViewModel.HiwGridName = "FormsHiw";
      ViewModel.CurrentGroup = SearchableViewModel;
    }

    private void OnFormsGroupSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (FormsGroupList == null)
      {
        return;
      }

      if (FormsGroupList.SelectedIndex == -1 && FormsGroupList.Items.Count > 0 && e.RemovedItems != null && e.RemovedItems.Count > 0)
      {
        // An official non-empty (and non-null) selection for the group list was removed, but nothing else in the group list was selected..
        // Reset the selection to what was removed.
        object selectedItem = e.RemovedItems[0];
        FormsGroupList.SelectedItem = selectedItem;

        return;
      }

      InitializeGroupSettings(FormsGroupList.SelectedIndex == 1);
    }
  }
}
