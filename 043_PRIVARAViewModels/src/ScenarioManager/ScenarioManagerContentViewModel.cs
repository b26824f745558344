/*
 * Base class for the Scenario Manager tab view models. Each instance takes its Data object from
 * the static ScenarioManagerViewModel.ScenariosData when it is constructed. It also publishes
 * ValidateNameCallback, a delegate bound to the virtual ValidateName, so derived tabs supply their
 * own name checks; the base version returns an empty string for every input. Title, HeaderLabel
 * and IsBusy raise PropertyChanged only when the assigned value differs from the stored one.
 */
using System;
using System.Windows.Input;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.ViewModels.ScenarioManager
{
    public abstract class ScenarioManagerContentViewModel : PhdBaseViewModel
    {
        protected readonly ScenarioManagerData Data;

        private string _title;
        private string _headerLabel;

        protected ScenarioManagerContentViewModel()
        {
            // Data is readonly and read only here, so a tab keeps the instance it got at
            // construction even if ScenariosData is later reassigned.
            Data = ScenarioManagerViewModel.ScenariosData;
            // A delegate made from a virtual method dispatches to the override, so the callback
            // runs the derived check, e.g. QualifiersViewModel's duplicate-label validation.
            ValidateNameCallback = ValidateName;
        }

        public ICommand ClearFilterCommand { get; private set; }

        public ICommand DeleteCommand { get; protected set; }

        public Func<object, string, string, string> ValidateNameCallback { get; private set; }

        public string DeleteToolTip { get; protected set; }

        private bool _isBusy;

        /// <summary>
        /// Set while the tab is reading or writing cases; the dialog stays open and its buttons off.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value) return;
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                if (_title == value) return;
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public string HeaderLabel
        {
            get { return _headerLabel; }
            set
            {
                if (_headerLabel == value) return;
                _headerLabel = value;
                OnPropertyChanged("HeaderLabel");
            }
        }

        /// <summary>
        /// Validate that the name is unique
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        /// <returns></returns>
        protected virtual string ValidateName(object dataItem, string oldValue, string newValue)
        {
            // Returns an empty string for any name, so tabs that do not override this add no name
            // validation.
            return string.Empty;
        }
    }
}
