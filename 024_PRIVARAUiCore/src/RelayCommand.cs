using System;
using System.Windows.Input;

namespace PRIVARA.UiCore
{
    /// <summary>
    /// A command whose sole purpose is to 
    /// relay its functionality to other
    /// objects by invoking delegates. The
    /// default return value for the CanExecute
    /// method is 'true'.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Predicate<T> canExecute;

        private readonly Action<T> execute;

        /// <summary>
        /// Only commands with a predicate subscribe to RequerySuggested. Without one, the command
        /// can always execute and never needs requerying.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (canExecute != null)
                {
                    CommandManager.RequerySuggested += value;
                }
            }
            remove
            {
                if (canExecute != null)
                {
                    CommandManager.RequerySuggested -= value;
                }
            }
        }

        /// <summary>
        /// Creates a new command that can always execute.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        public RelayCommand(Action<T> execute)
           : this(execute, null)
        {
        }

        /// <summary>
        /// Creates a new command.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The execution status logic.</param>
        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// With a predicate, a null parameter returns false without calling it. Any other parameter
        /// is cast to T, and a mismatched type throws InvalidCastException.
        /// </summary>
        public bool CanExecute(object parameter) => this.canExecute == null || parameter != null && this.canExecute((T)parameter);

        public void Execute(object parameter)
        {
            // Does not consult CanExecute itself.
            this.execute((T)parameter);
        }
    }
}
