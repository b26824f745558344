using System.Collections.ObjectModel;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.ViewModels.ScenarioManager;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// The main window's status bar: the qualifiers of the selected type for the current case,
    /// and the one of them on display.
    /// </summary>
    public class AppStatusBarViewModel : PhdBaseViewModel
    {
        private static AppStatusBarViewModel _instance;

        private CorpQualifierTypeEnum _selectedQualifierType = CorpQualifierTypeEnum.Default;

        private QualifierStatusBarCl _displayedQualifier;

        public static AppStatusBarViewModel AppStatusBarViewModelInstance => _instance ?? (_instance = new AppStatusBarViewModel());

        public ObservableCollection<QualifierStatusBarCl> Qualifiers { get; } = new ObservableCollection<QualifierStatusBarCl>();

        public QualifierStatusBarCl DisplayedQualifier
        {
            get => _displayedQualifier;
            set
            {
                _displayedQualifier = value;
                OnPropertyChanged(nameof(DisplayedQualifier));
            }
        }

        /// <summary>
        /// Setting a type reads that type's qualifiers for the current case.
        /// </summary>
        public CorpQualifierTypeEnum SelectedQualifierType
        {
            get => _selectedQualifierType;
            set
            {
                _selectedQualifierType = value;
                OnPropertyChanged(nameof(SelectedQualifierType));
                ReconnectQualifiers();
            }
        }

        /// <summary>
        /// Re-reads the qualifiers of the selected type and shows the first (the primary one).
        /// </summary>
        public void ReconnectQualifiers()
        {
            Qualifiers.Clear();
            if (_selectedQualifierType != CorpQualifierTypeEnum.Default)
            {
                foreach (qualifierStatusBarStruc struc in new QualifierStatusBar().readQualifierStatus(_selectedQualifierType.GetDescription()))
                {
                    Qualifiers.Add(new QualifierStatusBarCl(struc, _selectedQualifierType));
                }
            }
            DisplayedQualifier = Qualifiers.FirstOrDefault();
        }

        /// <summary>
        /// No case is open: no qualifiers to show.
        /// </summary>
        public void ClearCurrentCase()
        {
            Qualifiers.Clear();
            DisplayedQualifier = null;
        }

        /// <summary>
        /// The group economics type changed: the status bar's group economics button re-reads its state.
        /// </summary>
        public void UpdateShowGroupEcoButton()
        {
            OnPropertyChanged("ShowGroupEcoButton");
        }
    }
}
