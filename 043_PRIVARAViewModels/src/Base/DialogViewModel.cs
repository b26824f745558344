using System;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels.Dialog
{
    /// <summary>
    /// Base of the view models shown as dialogs: title, sizes and result that the dialog host
    /// reads.
    /// </summary>
    public class DialogViewModel : PhdBaseViewModel, IDialogViewModel
    {
        private string _dialogTitle;
        private string _dialogRightTitle;

        public string FormIdQualifier { get; set; }

        public string DialogTitle
        {
            get { return _dialogTitle; }
            set
            {
                _dialogTitle = value;
                OnPropertyChanged(nameof(DialogTitle));
            }
        }

        public string DialogRightTitle
        {
            get { return _dialogRightTitle; }
            set
            {
                _dialogRightTitle = value;
                OnPropertyChanged(nameof(DialogRightTitle));
            }
        }

        /// <summary>
        /// Unlike the titles, the sizes and flags here raise no PropertyChanged; a later change is
        /// not announced.
        /// </summary>
        public bool CanResize { get; set; }

        public double DefaultWidth { get; set; }

        public string AutomationId { get; set; }

        public double DefaultHeight { get; set; }

        public double MinimumWidth { get; set; }

        public double MinimumHeight { get; set; }

        /// <summary>
        /// A dialog closed without setting a result counts as cancelled.
        /// </summary>
        public PrivaraDialogResults DialogResult { get; set; } = PrivaraDialogResults.Cancel;

        public Action<PrivaraDialogResults> OnDialogClosed { get; set; }

        public Func<bool, bool> CanCloseDialog { get; set; }

        /// <summary>
        /// Dialogs show the close button unless a subclass overrides this.
        /// </summary>
        public virtual bool HideDialogCloseButton => false;
    }
}
