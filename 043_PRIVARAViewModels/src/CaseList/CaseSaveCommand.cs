using System;
using System.Windows.Input;
using PRIVARA.Common;

namespace PRIVARA.ViewModels.CaseList
{
    /// <summary>
    /// Saves the open case; enabled while it has changes and may be edited.
    /// </summary>
    public class CaseSaveCommand : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return CurrentCaseCl.Instance.Dirty != RecordStatus.Clean && !CurrentCaseCl.Instance.IsReadOnly;
        }

        public void Execute(object parameter)
        {
            CurrentCaseCl.Instance.Save();
        }
    }
}
