using System;
using System.Windows.Input;

namespace PRIVARA.Core
{
    /// <summary>
    /// Command that runs the given action; CanExecute asks the given test, or is always true.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers join both the WPF requery and a private event, so RaiseCanExecuteChanged
            // can requery this command alone.
            add { CommandManager.RequerySuggested += value; _canExecuteChanged += value; }
            remove { CommandManager.RequerySuggested -= value; _canExecuteChanged -= value; }
        }

        private event EventHandler _canExecuteChanged;

        public bool CanExecute(object parameter = null)
        {
            // With no test the command can always run.
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter = null)
        {
            // A null action makes Execute do nothing.
            _execute?.Invoke();
        }

        public void RaiseCanExecuteChanged()
        {
            _canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Command whose action and test take the command parameter as T; a parameter of another
    /// type is passed as T's default.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers join both the WPF requery and a private event, so RaiseCanExecuteChanged
            // can requery this command alone.
            add { CommandManager.RequerySuggested += value; _canExecuteChanged += value; }
            remove { CommandManager.RequerySuggested -= value; _canExecuteChanged -= value; }
        }

        private event EventHandler _canExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(Cast(parameter));
        }

        public void Execute(object parameter)
        {
            _execute?.Invoke(Cast(parameter));
        }

        public void RaiseCanExecuteChanged()
        {
            _canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        private static T Cast(object parameter)
        {
            // A null parameter or one of another type becomes default(T), e.g. 0 for int, so both
            // the test and the action must accept that value.
            return parameter is T value ? value : default(T);
        }
    }
}
