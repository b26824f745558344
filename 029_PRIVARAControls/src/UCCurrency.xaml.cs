/*
 * Shows the corporate currency view bound to the shared CorpCurrencyViewModel singleton and lets a
 * power user switch into single-user input mode. The constructor clears the view model's filter,
 * attaches a dialog lock tied to the user's InSingleUser property, and hides the single-user
 * prompt when it does not apply. The button handler offers to save a dirty case before switching,
 * and Dispose removes the data context and the behaviors attached to the control and its grid.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.PhdSql.Framework.Dal;
using PrivaraResource = PRIVARA.Resources.Properties;

namespace PRIVARA.Controls
{
  /// <summary>
  /// Interaction logic for UcCurrency.xaml
  /// </summary>
  public partial class UcCurrency : IDisposableComponent
  {
    #region Command Definitions

    public static RoutedUICommand InsertItems = new RoutedUICommand("Insert", "InsertItems", typeof(UcCurrency));
    public static RoutedUICommand DeleteItems = new RoutedUICommand("Delete", "DeleteItems", typeof(UcCurrency));

    #endregion Command Definitions

    public UcCurrency()
    {
      InitializeComponent();
      // In the designer the constructor stops here, so no singleton view model or user state is
      // touched.
      if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
        return;

      DataContext = CorpCurrencyViewModel.Instance;
      CorpCurrencyViewModel.Instance.FilterText = string.Empty;

      // Set dialog lock override in case only power users can make changes and they are already in single user mode.
      if (!(CurrentUserClass.Instance.IsPowerUser && PSUMode.InSingleUserMode(CurrentUser.DatabaseName)))
      {
        DialogLockBehavior.AttachToElement(this, nameof(CurrentUserClass.Instance.InSingleUser), CurrentUserClass.Instance);
      }

      // The prompt stays visible only for a power user who is not yet in single-user mode.
      if (!CurrentUserClass.Instance.IsPowerUser || PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
      {
        SingleUserText.Visibility = Visibility.Collapsed;
        SingleUserButton.Visibility = Visibility.Collapsed;
      }
    }

    public void Dispose()
    {
      DataContext = null;
      DialogLockBehavior.DetachFromElement(this);
      DialogWindow.DetachBehaviors(CurrencyGrid);
    }

    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
      var goSingle = true;
      if (CurrentCaseCl.Instance.Dirty != RecordStatus.Clean)
        CaseUtilities.Instance.CheckForSave(result =>
        {
          if (CurrentCaseCl.Instance.Dirty != RecordStatus.Clean)
            switch (result)
            {
              case PrivaraDialogResults.Yes:
                CurrentCaseCl.Instance.Save();
                break;
              case PrivaraDialogResults.No:
                goSingle = false;
                break;
            }
        });

      if (goSingle)
      {
        // The visibility changes and the mode switch run between a start and end call on
        // MouseManager, and the two calls must stay paired.
        MouseManager.StartTransaction();
        SingleUserText.Visibility = Visibility.Collapsed;
        SingleUserButton.Visibility = Visibility.Collapsed;

        if (!ViewManager.InDatabaseMode)
          ViewManager.EnterSingleUserInputMode();

        MouseManager.EndTransaction();
      }
    }
  }
}
