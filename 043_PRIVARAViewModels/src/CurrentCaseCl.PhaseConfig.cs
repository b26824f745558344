using System.Collections.ObjectModel;
using System.Linq;
using PRIVARA.PhdSql.Tables.CurrentCase;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// The phase configuration of the current case and the configurations it can switch to.
    /// </summary>
    public partial class CurrentCaseCl
    {
        /// <summary>
        /// Built from the corporate phase configurations on first read; set to null to have it rebuilt.
        /// </summary>
        public ObservableCollection<DisplayPhaseConfig> ModelPhaseConfigurationList
        {
            get => _modelPhaseConfigurationList ?? (_modelPhaseConfigurationList = new ObservableCollection<DisplayPhaseConfig>(
                ModelPhaseConfigurationViewModel.Instance.WorkList.Select(c => new DisplayPhaseConfig(c.Label, c.ModelPhaseConfigurationId, c.MajorPhaseId))));
            set
            {
                _modelPhaseConfigurationList = value;
                RaisePropertyChanged(nameof(ModelPhaseConfigurationList));
            }
        }

        /// <summary>
        /// The case's configuration; choosing another one goes through SetPhaseConfig, which asks
        /// to save a dirty case first.
        /// </summary>
        public DisplayPhaseConfig ModelPhaseConfig
        {
            get
            {
                if (_modelPhaseConfig == null)
                {
                    int id = CurrentCaseClass.CurrentCaseClassInstance.ModelPhaseData?.ModelPhaseConfigurationId ?? 0;
                    _modelPhaseConfig = ModelPhaseConfigurationList.FirstOrDefault(x => x.ModelPhaseConfigurationId == id);
                }
                return _modelPhaseConfig ?? _emptyDisplayPhaseConfig;
            }
            set
            {
                var current = ModelPhaseConfig;
                if (value != null && value.ModelPhaseConfigurationId != current.ModelPhaseConfigurationId)
                {
                    SetPhaseConfig(current, value);
                }
                RaisePropertyChanged(nameof(ModelPhaseConfig));
            }
        }

        public string ModelPhaseConfigLabel => ModelPhaseConfig.Label;

        /// <summary>
        /// Major phase of the case's phase configuration.
        /// </summary>
        public int CasePhaseId => ModelPhaseConfig.MajorPhaseId;
    }
}
