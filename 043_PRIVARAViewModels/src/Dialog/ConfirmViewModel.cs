using System.Windows.Input;
using PRIVARA.Core;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels.Dialog
{
    /// <summary>
    /// A message with answer buttons. AnswerCommand takes the answer, closes the dialog and leaves
    /// the answer in DialogResult. With CanSaveResponse the view offers "do not ask again", kept in
    /// SaveResponse.
    /// </summary>
    public class ConfirmViewModel : DialogViewModel
    {
        private string _message;

        public ConfirmViewModel()
        {
            AnswerCommand = new DelegateCommand<PrivaraDialogResults>(Answer);
        }

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        public PrivaraMessageBoxButtons MessageBoxButtons { get; set; } = PrivaraMessageBoxButtons.Ok;

        public PrivaraMessageBoxModes Mode { get; set; } = PrivaraMessageBoxModes.Information;

        /// <summary>
        /// Texts replacing those of the first and second button; null keeps the usual text.
        /// </summary>
        public string YesButtonText { get; set; }

        public string NoButtonText { get; set; }

        public bool CanSaveResponse { get; set; }

        public bool SaveResponse { get; set; }

        /// <summary>
        /// The "do not show again" box: the saved response.
        /// </summary>
        public bool DoNotShowAgain => SaveResponse;

        public ICommand AnswerCommand { get; }

        private void Answer(PrivaraDialogResults result)
        {
            DialogResult = result;
            DialogService.Instance.CloseDialogByViewModel(this);
        }
    }
}
