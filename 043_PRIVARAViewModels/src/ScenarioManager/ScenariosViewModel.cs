using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels.ScenarioManager
{
    /// <summary>
    /// The scenarios tab of the scenario manager: the scenarios of the shared data, and the tab
    /// turns dirty once any scenario is edited.
    /// </summary>
    public class ScenariosViewModel : ScenarioManagerContentViewModel
    {
        public ScenariosViewModel()
        {
            Title = UIResources.ScenarioManagerScenariosLabel;
            HeaderLabel = UIResources.ScenarioManagerHeaderLabel;
            DeleteToolTip = UIResources.ScenarioManagerDeleteScenarioToolTip;

            foreach (var scenario in Scenarios)
                scenario.PropertyChanged += OnScenarioPropertyChanged;
            Scenarios.CollectionChanged += OnScenariosCollectionChanged;
        }

        public ObservableCollection<ScenarioViewModel> Scenarios => Data.Scenarios;

        protected override string ValidateName(object dataItem, string oldValue, string newValue)
        {
            return Data.ValidateNameString(Scenarios.Select(scenario => scenario.Label), oldValue, newValue,
                UIResources.ScenarioManagerScenarioNameEmptyError, UIResources.ScenarioManagerScenarioNameExistsError);
        }

        private void OnScenariosCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (ScenarioViewModel scenario in e.OldItems)
                    scenario.PropertyChanged -= OnScenarioPropertyChanged;
            if (e.NewItems != null)
                foreach (ScenarioViewModel scenario in e.NewItems)
                    scenario.PropertyChanged += OnScenarioPropertyChanged;
        }

        private void OnScenarioPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == IsDirtyPropertyName && ((ScenarioViewModel)sender).IsDirty)
                IsDirty = true;
        }
    }
}
