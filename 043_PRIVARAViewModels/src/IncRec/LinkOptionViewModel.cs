/*
 * Holds one link option whose nullable checked state steps through a configurable list of allowed
 * states each time ChangeStateCommand runs. The constructor stores the identifier, creates an
 * empty AllowedStates list and binds the command to ChangeState. Changing Text raises a
 * notification only when the value differs, while IsChecked and IsEditable raise one on every set.
 */
#region

using System.Collections.Generic;
using System.Windows.Input;
using PRIVARA.Core;

#endregion

namespace PRIVARA.ViewModels.IncRec
{
    public class LinkOptionViewModel: PhdBaseViewModel
    {
        #region private

        bool? _isChecked;
        string _text;
        bool _isEditable;

        #endregion

        #region constructor

        public LinkOptionViewModel(string identifier)
        {
            Identifier = identifier;
            InitializeViewModel();
            InitializeCommands();
        }

        #endregion

        #region public properties
        public string Identifier { get; }
        public ICommand ChangeStateCommand { get; private set; }

        public int Id { get; set; }

        public LinkOptionType OptionType { get; set; }

        /// <summary>
        /// Starts empty and must be filled before the command runs, because ChangeState reads
        /// element 0.
        /// </summary>
        public List<bool?> AllowedStates { get; set; }

        public string ExclusivityGroup { get; set; }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                if (_text == value)
                    return;

                _text = value;
                OnPropertyChanged("Text");
            }
        }

        public bool? IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        public bool IsEditable
        {
            get
            {
                return _isEditable;
            }
            set
            {
                _isEditable = value;
                OnPropertyChanged("IsEditable");
            }
        }

        #endregion

        #region private methods
        void ChangeState()
        {
            // Steps to the state after the current one and wraps at the end. With [null, true,
            // false], true moves to false, false wraps to null, and a value not in the list resets
            // to the first entry. The new state is set through IsChecked, so the view is notified.
            var index = AllowedStates.IndexOf(_isChecked);
            if (index == -1)
            {
                IsChecked = AllowedStates[0];
                return;
            }
            IsChecked = index == AllowedStates.Count - 1 ? AllowedStates[0] : AllowedStates[index + 1];
        }

        void InitializeViewModel()
        {
            AllowedStates = new List<bool?>();
        }

        void InitializeCommands()
        {
            ChangeStateCommand = new DelegateCommand(ChangeState);
        }
        #endregion
    }
}
