/*
 * Builds one editable row for each hurdle of each scenario held by the shared CorpScenarioUIClass
 * instance, and sets the tab's IsDirty once any row reports a change. Each HurdleViewModel writes
 * edits straight into its HurdlesStruc, moves a Clean record to Change so the save includes it,
 * and sets its own IsDirty, which the tab hears through PropertyChanged. Rows are built once, in
 * the constructor.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.ScenarioManager;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels.ScenarioManager
{
    /// <summary>
    /// The hurdles tab of the scenario manager: the hurdles of each scenario, which the save writes
    /// once marked changed.
    /// </summary>
    public class HurdlesTabViewModel : ScenarioManagerContentViewModel
    {
        public HurdlesTabViewModel()
        {
            Title = UIResources.ScenarioManagerHurdlesLabel;
            HeaderLabel = UIResources.ScenarioManagerHurdlesHeaderLabel;
            DeleteToolTip = UIResources.ScenarioManagerDeleteHurdleToolTip;

            // HurdlesList is read from the shared singleton here; the rows are not rebuilt if that
            // list changes later.
            foreach (var scenario in HurdlesList)
            {
                foreach (var hurdle in scenario.Hurdles)
                {
                    var hurdleViewModel = new HurdleViewModel(scenario, hurdle);
                    // Subscribing here is what lets an edit in any row mark the whole tab dirty.
                    hurdleViewModel.PropertyChanged += OnHurdlePropertyChanged;
                    Hurdles.Add(hurdleViewModel);
                }
            }
        }

        public phdBaseListCl<HurdleScenarioStruc> HurdlesList => CorpScenarioUIClass.CorpScenarioUIClassInstance.HurdlesList;

        public List<HurdlesOption> HurdleOptionsList => CorpScenarioUIClass.CorpScenarioUIClassInstance.HurdleOptionsList;

        /// <summary>One row for each hurdle of each scenario in HurdlesList.</summary>
        public ObservableCollection<HurdleViewModel> Hurdles { get; } = new ObservableCollection<HurdleViewModel>();

        private void OnHurdlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a row becoming dirty counts; a row turning clean never resets the tab's
            // IsDirty.
            if (e.PropertyName == IsDirtyPropertyName && ((HurdleViewModel)sender).IsDirty)
                IsDirty = true;
        }
    }

    /// <summary>
    /// One hurdle of a scenario; an edit marks it changed so the save writes it.
    /// </summary>
    public class HurdleViewModel : PhdBaseViewModel
    {
        private readonly HurdleScenarioStruc _scenario;

        public HurdleViewModel(HurdleScenarioStruc scenario, HurdlesStruc model)
        {
            _scenario = scenario;
            Model = model;
        }

        public HurdlesStruc Model { get; private set; }

        public string ScenarioLabel => _scenario.Label;

        public HurdleTypeEnum HurdleType
        {
            get => Model.HurdleType;
            set
            {
                // The equality check keeps a re-set of the same value from marking the record
                // changed.
                if (Model.HurdleType == value) return;
                Model.HurdleType = value;
                SetDirty();
                OnPropertyChanged("HurdleType");
            }
        }

        public double Value
        {
            get => Model.Value;
            set
            {
                // Exact double comparison: any difference, however small, counts as an edit and
                // marks the record.
                if (Model.Value == value) return;
                Model.Value = value;
                SetDirty();
                OnPropertyChanged("Value");
            }
        }

        protected override void SetDirty()
        {
            // Only Clean moves to Change; an Insert or Delete status is kept, so a new hurdle is
            // still saved as an insert.
            if (Model.Status == RecordStatus.Clean)
                Model.Status = RecordStatus.Change;
            IsDirty = true;
        }
    }
}
