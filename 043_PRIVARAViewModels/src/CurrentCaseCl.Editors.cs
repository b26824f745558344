using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// What the case edit controls read from the current case: the daily production editor, the
    /// case phase, well types, investment categories, and the adding of volume multipliers and
    /// cutoffs.
    /// </summary>
    public partial class CurrentCaseCl
    {
        private ProductionEditorViewModel _dailyProduction;
        private List<CorpProductStruc> _volumeMultiProductList, _cutOffProductList;
        private int _volumeMultiProductsCaseId = -1, _cutOffProductsCaseId = -1;
        private ICommand _addAdjVolumeCommand, _addCutOffCommand, _clearIdCodeValueCommand, _setForecastPrimQualCommand;

        /// <summary>Copies the forecast qualifier to primary after saving; the parameter (SetPrimQualEnum) says where to go next.</summary>
        public ICommand SetForecastPrimQualCommand => _setForecastPrimQualCommand ?? (_setForecastPrimQualCommand = new DelegateCommand<SetPrimQualEnum>(SetForecastPrimQualExecute));

        public ProductionEditorViewModel DailyProduction =>
            _dailyProduction ?? (_dailyProduction = new ProductionEditorViewModel(ProductionEditorTypeEnum.Daily));

        /// <summary>Whether forecasts take precedence over history where both exist; a change is written on the next save.</summary>
        public bool ProjectionHasPrecedence
        {
            get => _workCl.ProjectionHasPrecedence;
            set
            {
                if (_workCl.ProjectionHasPrecedence == value) return;
                _workCl.ProjectionHasPrecedence = value;
                if (IsLoading <= 0) Dirty = RecordStatus.Change;
                RaisePropertyChanged(nameof(ProjectionHasPrecedence));
            }
        }

        /// <summary>Label of the case's major phase; setting it picks the phase product of that label.</summary>
        public string CasePhaseLabel
        {
            get => _workStruc.MajorPhaseLabel;
            set
            {
                if (value == null || value == _workStruc.MajorPhaseLabel) return;
                _workStruc.MajorPhaseLabel = value;
                CaseEdited(nameof(CasePhaseLabel));
                RaisePropertyChanged(nameof(MajorPhase));
                RaisePropertyChanged(nameof(MajorPhaseLabel));
            }
        }

        /// <summary>The corporate well types; read once until the lists are cleared.</summary>
        public CorpWellTypeViewModel WellTypeList
        {
            get
            {
                if (_wellTypeList == null)
                {
                    _wellTypeList = new CorpWellTypeViewModel();
                    _wellTypeList.Load();
                }
                return _wellTypeList;
            }
        }

        public CorpInvestmentCatViewModel InvestmentCategories => CorpInvestmentCatViewModel.Instance;

        /// <summary>Products a volume multiplier can be added for, read once per case.</summary>
        public List<CorpProductStruc> VolumeMultiProducts
        {
            get
            {
                if (_volumeMultiProductList == null || _volumeMultiProductsCaseId != CaseId)
                {
                    _volumeMultiProductList = CorpProductClass.CorpProductClassInstance.readVolumeMultiProducts();
                    _volumeMultiProductsCaseId = CaseId;
                }
                return _volumeMultiProductList;
            }
        }

        /// <summary>Products a cutoff can be added for, read once per case.</summary>
        public List<CorpProductStruc> CutOffProducts
        {
            get
            {
                if (_cutOffProductList == null || _cutOffProductsCaseId != CaseId)
                {
                    _cutOffProductList = CorpProductClass.CorpProductClassInstance.readCutoffProducts();
                    _cutOffProductsCaseId = CaseId;
                }
                return _cutOffProductList;
            }
        }

        /// <summary>Adds a volume multiplier of 1 for the product given (a CorpProductStruc).</summary>
        public ICommand AddAdjVolumeCommand => _addAdjVolumeCommand ?? (_addAdjVolumeCommand = new DelegateCommand<CorpProductStruc>(AddAdjVolume));

        /// <summary>Adds an enabled cutoff for the product given (a CorpProductStruc).</summary>
        public ICommand AddCutOffCommand => _addCutOffCommand ?? (_addCutOffCommand = new DelegateCommand<CorpProductStruc>(AddCutOff));

        /// <summary>Empties the value of the identification code row given.</summary>
        public ICommand ClearIdCodeValueCommand => _clearIdCodeValueCommand ?? (_clearIdCodeValueCommand =
            new DelegateCommand<CaseIdCodeEntryCl>(ClearIdCodeValue, row => row != null && row.HasValue));

        private void AddAdjVolume(CorpProductStruc product)
        {
            var list = _workCl.VolumeMultiplierList;
            if (product.CorpProductId == 0 || list == null) return;
            var scenarioId = CurrentUserClass.Instance.ScenarioId;
            if (list.Any(v => v.ProductId == product.CorpProductId && v.ScenarioId == scenarioId && v.Status != RecordStatus.Delete)) return;

            list.Add(new caseVolumeMultiStruc
            {
                CaseId = CaseId,
                ScenarioId = scenarioId,
                ProductId = product.CorpProductId,
                ProductLabel = product.Label,
                MultiplierValue = 1,
                Status = RecordStatus.Insert
            });
            list.ListDirty = true;
            Dirty = RecordStatus.Change;
        }

        private void AddCutOff(CorpProductStruc product)
        {
            var list = _workCl.CaseCutoffList;
            if (product.CorpProductId == 0 || list == null) return;
            var scenarioId = CurrentUserClass.Instance.ScenarioId;
            if (list.Any(c => c.ProductId == product.CorpProductId && c.ScenarioId == scenarioId && c.Status != RecordStatus.Delete)) return;

            list.Add(new CaseCutOffsStruc
            {
                CaseId = CaseId,
                ScenarioId = scenarioId,
                ProductId = product.CorpProductId,
                ProductLabel = product.Label,
                CutOffEnabled = true,
                Status = RecordStatus.Insert
            });
            list.ListDirty = true;
            Dirty = RecordStatus.Change;
        }

        private void ClearIdCodeValue(CaseIdCodeEntryCl row)
        {
            if (row == null) return;
            row.EditValue = null;
            Dirty = RecordStatus.Change;
        }
    }
}
