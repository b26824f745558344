/*
 * Provides the commands that open the add-graph dialog, either without a slot or for a numbered
 * slot. Both are enabled only while a case id above zero has been set through SetCurrentCaseId.
 * The commands and the case id are static and shared by every instance, while Instance gives one
 * lazily built view model carrying the help-button properties. Each constructor call replaces both
 * static commands with new ones.
 */
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.ViewModels;

namespace PRIVARA.ViewModels
{
    public class GraphsListViewModel : PhdBaseViewModel, IHowItWorks
    {
        private static GraphsListViewModel _instance;
        private static int _currentCaseId;

        public GraphsListViewModel()
        {
            HiwGridName = "GraphsHiw";
            ShowAddGraphCommand = new DelegateCommand(ShowAddGraphExecute, CanShowAddGraphExecute);
            AddGraphSlotCommand = new DelegateCommand<int>(AddGraphSlot, CanAddGraphSlot);
        }

        public static GraphsListViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new GraphsListViewModel();
                return _instance;
            }
        }

        #region Help Button Methods/Properties

        private static HowItWorksCommand _howItWorksCommand = new HowItWorksCommand();

        public HowItWorksCommand HowItWorksCommand
        {
            get { return _howItWorksCommand; }
        }

        #endregion

        #region Button Commands

        /// <summary>
        /// These are static but assigned in the instance constructor, so they stay null until the
        /// first GraphsListViewModel is built; SetCurrentCaseId calls them and needs one to exist.
        /// </summary>
        public static DelegateCommand ShowAddGraphCommand { get; private set; }
        public static DelegateCommand<int> AddGraphSlotCommand { get; private set; }

        #endregion 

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

        /// <summary>
        /// Stores the id and makes both commands re-query can-execute, so buttons enable or disable
        /// at once; an id of 0 or below disables both.
        /// </summary>
        public static void SetCurrentCaseId(int caseId)
        {
            _currentCaseId = caseId;
            ShowAddGraphCommand.RaiseCanExecuteChanged();
            AddGraphSlotCommand.RaiseCanExecuteChanged();
        }

        private static bool CanShowAddGraphExecute()
        {
            return _currentCaseId > 0;
        }

        private static void ShowAddGraphExecute()
        {
            var vm = new GraphsDialogViewModel();
            DialogService.Instance.Show(vm, HelpId.Graphs);
        }

        /// <summary>
        /// Negative slots are rejected, so slot 0 and up can open a dialog only while a case is
        /// set.
        /// </summary>
        private static bool CanAddGraphSlot(int slotNumber)
        {
            if (slotNumber < 0)
                return false;

            return CanShowAddGraphExecute();
        }

        private static void AddGraphSlot(int slotNumber)
        {
            // The slot number goes to the dialog, which shows it one-based; no help id is passed
            // here.
            var vm = new GraphsDialogViewModel(slotNumber);
            DialogService.Instance.Show(vm, null, false);
        }
    }
}
