/*
 * Hosts the depreciation view and offers power users a button to switch into single-user input
 * mode. The prompt is hidden up front when the user is not a power user or the database is already
 * in single-user mode. The button first asks to save a dirty case, then hides the prompt and
 * enters single-user input mode. Dispose disposes a DepreciationViewModel DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Depreciation;
using System;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Interaction logic for UcDepreciation.xaml
    /// </summary>
    public partial class UcDepreciation : IDisposable
    {
        public UcDepreciation()
        {
            InitializeComponent();

            // The prompt stays visible only for a power user whose database is not yet in
            // single-user mode.
            if (!CurrentUserClass.Instance.IsPowerUser || PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
            {
                SingleUserText.Visibility = Visibility.Collapsed;
                SingleUserButton.Visibility = Visibility.Collapsed;
            }
        }

        public void Dispose()
        {
            // Only a DepreciationViewModel DataContext is disposed and cleared; any other
            // DataContext is left in place.
            var vm = DataContext as DepreciationViewModel;

            if (vm == null)
            {
                return;
            }

            vm.Dispose();
            DataContext = null;
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Only a No answer to the save prompt clears this. It is read after CheckForSave
            // returns, so only a callback that has run by then affects it.
            var goSingle = true;

            if (CurrentCaseCl.Instance.Dirty != RecordStatus.Clean)
            {
                CaseUtilities.Instance.CheckForSave(
                    result =>
                    {
                        // Checks dirtiness again inside the callback; if the case is clean by
                        // then, nothing is saved and goSingle stays true.
                        if (CurrentCaseCl.Instance.Dirty != RecordStatus.Clean)
                        {
                            switch (result)
                            {
                                case PrivaraDialogResults.Yes:
                                    {
                                        CurrentCaseCl.Instance.Save(false, false, true);
                                        break;
                                    }
                                case PrivaraDialogResults.No:
                                    {
                                        goSingle = false;
                                        break;
                                    }
                                // Any other result leaves goSingle true.
                                default:
                                    return;
                            }
                        }
                    }, true, null);
            }

            if (goSingle)
            {
                MouseManager.StartTransaction();
                // Hides the prompt so this control does not offer the switch again.
                SingleUserText.Visibility = Visibility.Collapsed;
                SingleUserButton.Visibility = Visibility.Collapsed;

                // Single-user input mode is entered only when ViewManager is not in database mode.
                if (!ViewManager.InDatabaseMode)
                {
                    ViewManager.EnterSingleUserInputMode();
                }

                MouseManager.EndTransaction(true);
            }
        }

        private void UcDepreciation_OnUnloaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
