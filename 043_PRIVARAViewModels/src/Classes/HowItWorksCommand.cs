using System;
using System.Windows.Input;

namespace PRIVARA.ViewModels.Classes
{
    /// <summary>
    /// Shows the how-it-works help of the view model passed as parameter: a null HiwVisibility
    /// tells its help grid to show.
    /// </summary>
    public class HowItWorksCommand : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return parameter is IHowItWorks;
        }

        public void Execute(object parameter)
        {
            if (parameter is IHowItWorks howItWorks) howItWorks.HiwVisibility = null;
        }
    }
}
