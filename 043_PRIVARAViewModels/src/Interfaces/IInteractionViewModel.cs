/*
 * State for a user interaction: a title, a nullable result, a cancel command, resize and
 * do-not-show-again flags, and a callback that receives the view model itself.
 */
using System;
using System.Windows.Input;

namespace PRIVARA.ViewModels.Interfaces
{
    public interface IInteractionViewModel
    {
        string Title { get; set; }
        bool? Result { get; }
        ICommand CancelCommand { get; set; }
        Action<IInteractionViewModel> ResultCallback { get; set; }
        Boolean CanResize { get; set; }
        Boolean DoNotShowAgain { get; set; }
    }
}
