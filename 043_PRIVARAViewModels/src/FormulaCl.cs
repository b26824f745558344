using System;
using System.Windows;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Base of the formula records: validation state and the error of the last validation, which
    /// the formula editor shows. The record types override the texts they store.
    /// </summary>
    public abstract class FormulaCl<T> : PhdBaseCl<T>, IFormula where T : FormulaCl<T>
    {
        private bool _validated;
        private string _lastError = string.Empty;
        private int _errorPosition = -1;
        private ValidateFormulaCommand _validateCommand;

        public virtual FormulaType Type => FormulaType.Cash;

        public virtual bool IsCorpData { get; set; }

        public bool Validated
        {
            get { return _validated; }
            set
            {
                if (_validated == value) return;
                _validated = value;
                RaisePropertyChanged(nameof(Validated));
                RaisePropertyChanged(nameof(ValidString));
            }
        }

        /// <summary>
        /// Text of the validate button.
        /// </summary>
        public string ValidString => Validated ? "Validated" : "Validate";

        public string LastError
        {
            get { return _lastError; }
            set
            {
                _lastError = value ?? string.Empty;
                RaisePropertyChanged(nameof(LastError));
                RaisePropertyChanged(nameof(ErrorVisible));
            }
        }

        /// <summary>
        /// Position of the error in the formula text; -1 when there is none.
        /// </summary>
        public int ErrorPosition
        {
            get { return _errorPosition; }
            set { _errorPosition = value; }
        }

        public Visibility ErrorVisible => string.IsNullOrEmpty(_lastError) ? Visibility.Collapsed : Visibility.Visible;

        public ValidateFormulaCommand ValidateCommand => _validateCommand ?? (_validateCommand = new ValidateFormulaCommand(this));

        public virtual string XmlForm { get; set; }

        public virtual byte[] BinForm { get; set; }

        public virtual string Formula { get; set; }

        public virtual string EditorDescription { get; set; }

        public virtual int Validate()
        {
            return -1;
        }

        public void Invalidate()
        {
            Validated = false;
        }

        public void ResetErrorVisible()
        {
            LastError = string.Empty;
        }

        /// <summary>
        /// Holds the error of the last validation; the formula is then not valid.
        /// </summary>
        public void SetRecordDataError(string error, bool raiseNotification = false)
        {
            Validated = false;
            LastError = error;
        }
    }
}
