/*
 * Holds, in a lazily created shared instance, the state behind a forms list: the group currently
 * searched, a label, and the help-button properties. Each setter stores its value and raises a
 * property change so bound views refresh, without comparing against the old value or validating
 * it. The how-it-works command is one static object shared by every instance.
 */
using PRIVARA.Common;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;
using System.Windows;

namespace PRIVARA.ViewModels
{
    public class FormsListViewModel : PhdBaseViewModel, IHowItWorks
    {
        private static FormsListViewModel _instance;
        private ISearchableViewModel _currentGroup;
        private string _label;

        /// <summary>
        /// Built on first read and reused after that; the constructor stays public, so other
        /// instances can still be created separately.
        /// </summary>
        public static FormsListViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new FormsListViewModel();
                return _instance;
            }
        }

        public ISearchableViewModel CurrentGroup
        {
            get { return _currentGroup; }
            set
            {
                _currentGroup = value;
                OnPropertyChanged(nameof(CurrentGroup));
            }
        }

        public string Label
        {
            get { return _label; }
            set
            {
                _label = value;
                OnPropertyChanged(nameof(Label));
            }
        }
        #region Help Button Methods/Properties

        private static HowItWorksCommand _howItWorksCommand = new HowItWorksCommand();

        public HowItWorksCommand HowItWorksCommand
        {
            get { return _howItWorksCommand; }
        }

        /// <summary>
        /// Starts as a plain object rather than null and is typed object, so any value can be bound
        /// to it.
        /// </summary>
        private object _hiwVisibility = new object();

        public object HiwVisibility
        {
            get { return _hiwVisibility; }
            set
            {
                _hiwVisibility = value;
                OnPropertyChanged(nameof(HiwVisibility));
            }
        }


        private string _hiwGridName = string.Empty;

        public string HiwGridName
        {
            get { return _hiwGridName; }
            set
            {
                _hiwGridName = value;
                OnPropertyChanged(nameof(HiwGridName));
            }
        }

        #endregion Help Button Methods/Properties   
    }
}
