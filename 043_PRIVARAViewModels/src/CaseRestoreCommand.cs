/*
 * Reverts the current case to its stored state as a WPF command by firing a Case_Refreshed event,
 * then force-reloading the user's current case.
 */
using System;
using System.Windows.Input;
using PRIVARA.Common;

namespace PRIVARA.ViewModels
{
	public class CaseRestoreCommand : ICommand
	{
		public bool CanExecute(object parameter)
		{
			// Enabled only for a loaded case (id above zero) with unsaved changes that isn't
			// read-only.
			return CurrentCaseCl.Instance.CaseId > 0 && CurrentCaseCl.Instance.Dirty != RecordStatus.Clean && !CurrentCaseCl.Instance.IsReadOnly;
		}

		public event EventHandler CanExecuteChanged
		{
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public void Execute(object parameter)
		{
			CurrentCaseCl.Instance.EventMgr.Fire("Case_Refreshed", this, new EventManager.PhdEventArgs<string>("Case Refreshed", CurrentUserClass.Instance.CurrentCaseId));
			CurrentCaseCl.Instance.ForceRefresh = true;
			CurrentCaseCl.Instance.Load(CurrentUserClass.Instance.CurrentCaseId,false,false);
		}
	}
}
