using System;
using System.Windows.Input;
using PRIVARA.Core;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.ViewModels.Dialog
{
    /// <summary>
    /// A message shown through InteractionService with an OK and, unless ShowCancelButton is off, a
    /// Cancel button. OkCommand sets Result to true, CancelCommand to false; either then hands the
    /// model to ResultCallback. With CanSaveResponse the view offers "do not show again".
    /// </summary>
    public class ConfirmInteractionViewModel : NotifyPropertyChangedBase, IInteractionViewModel
    {
        private string _message;
        private bool? _result;
        private bool _doNotShowAgain;

        public ConfirmInteractionViewModel()
        {
            OkCommand = new DelegateCommand(() => SetResult(true));
            CancelCommand = new DelegateCommand(() => SetResult(false));
        }

        public string Title { get; set; }

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        public object OkButtonContent { get; set; } = UIResources.OKButtonText;

        public object CancelButtonContent { get; set; } = UIResources.CancelButtonText;

        public bool ShowCancelButton { get; set; } = true;

        public bool CanSaveResponse { get; set; }

        public Boolean CanResize { get; set; }

        public Boolean DoNotShowAgain
        {
            get { return _doNotShowAgain; }
            set
            {
                _doNotShowAgain = value;
                OnPropertyChanged(nameof(DoNotShowAgain));
            }
        }

        public bool? Result
        {
            get { return _result; }
            private set
            {
                _result = value;
                OnPropertyChanged(nameof(Result));
            }
        }

        public ICommand OkCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public Action<IInteractionViewModel> ResultCallback { get; set; }

        private void SetResult(bool result)
        {
            Result = result;
            ResultCallback?.Invoke(this);
        }
    }
}
