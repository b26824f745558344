/*
 * Exposes a command for WPF bindings that opens the Database Manager with its help id and disposes
 * the view model afterwards. The command is created on first access and shared by every binding
 * after that.
 */
using System.Windows.Input;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.Core;
using PRIVARA.ViewModels.DatabaseManager;

namespace PRIVARA.ViewModels.DatabaseManager
{
    /// <summary>
    /// Contains commands that can be bound to WPF Controls
    /// </summary>
    public static class DatabaseManagerRibbonCommand
    {
        private static ICommand _showDatabaseManagerCommand;
        /// <summary>
        /// Show the Database Manager window
        /// </summary>
        public static ICommand ShowDatabaseManagerCommand
        {
            get {
                // The command is built on first read and the same instance is returned on later
                // reads.
                if (_showDatabaseManagerCommand == null)
                {
                    _showDatabaseManagerCommand = new DelegateCommand(ShowDatabaseManagerExecute);
                }
                return _showDatabaseManagerCommand;
            }
        }
        private static void ShowDatabaseManagerExecute()
        {
            var vm = new DatabaseManagerViewModel();
            DialogService.Instance.Show(vm, PRIVARA.Common.HelpId.Database_Manager);
            // A fresh view model is created for each opening and disposed once Show returns.
            vm.Dispose();
        }

    }
}
