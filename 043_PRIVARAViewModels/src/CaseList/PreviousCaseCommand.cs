using System;
using System.Windows.Input;
using PRIVARA.Common;

namespace PRIVARA.ViewModels.CaseList
{
    /// <summary>
    /// Opens the previous case of the case list; with AutoSave the open case is saved first when it
    /// has changes.
    /// </summary>
    public class PreviousCaseCommand : ICommand
    {
        public bool AutoSave { get; set; }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return CurrentUser.CurrentCaseId > 0;
        }

        public void Execute(object parameter)
        {
            if (AutoSave && CurrentCaseCl.Instance.Dirty != RecordStatus.Clean && !CurrentCaseCl.Instance.IsReadOnly)
            {
                CurrentCaseCl.Instance.Save();
            }
            CurrentCaseCl.Instance.MovePrevCase(CurrentUser.CurrentCaseId);
        }
    }
}
