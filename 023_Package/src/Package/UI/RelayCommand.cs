using System;
using System.Windows.Input;

namespace Package.UI
{
    /// <summary>
    /// A command whose sole purpose is to relay its functionality to other objects by invoking delegates. The default return value for the CanExecute method is 'true'. 
    /// </summary>
    public class RelayCommand : ICommand
    {
        #region Fields

        private readonly Action m_Execute;
        private readonly Func<bool> m_CanExecute;

        #endregion

        /// <summary>
        /// Creates a new command.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The execution status logic.</param>
        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            m_Execute = execute;
            m_CanExecute = canExecute;
        }

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // Without a canExecute delegate the command is always enabled.
            return m_CanExecute == null || m_CanExecute();
        }

        /// <summary>
        /// WPF re-queries CanExecute on its own input events, so a handler is never raised directly
        /// here.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            m_Execute();
        }
    }
}
