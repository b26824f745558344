/*
 * Lists the scenarios of the shared Data collection and edits them through Data: add, copy and
 * delete commands act on the current selection and mark the tab dirty. The constructor hooks
 * PropertyChanged on each scenario already present, and the collection handler keeps those hooks
 * in step as scenarios come and go. Any scenario that turns dirty then turns the tab dirty too,
 * and nothing here turns it clean again.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using PRIVARA.Core;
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

            // Scenarios already in the collection are hooked here; later ones are hooked by
            // OnScenariosCollectionChanged, which is attached only after this loop.
            foreach (var scenario in Scenarios)
                scenario.PropertyChanged += OnScenarioPropertyChanged;
            Scenarios.CollectionChanged += OnScenariosCollectionChanged;

            AddScenarioCommand = new DelegateCommand(AddScenarioExecute);
            CopySelectedScenariosCommand = new DelegateCommand(CopySelectedScenariosExecute, SelectedScenariosCanExecute);
            DeleteSelectedScenariosCommand = new DelegateCommand(DeleteSelectedScenariosExecute, SelectedScenariosCanExecute);
            // The inherited DeleteCommand is the same instance, so both run the same delete and
            // the same enablement check.
            DeleteCommand = DeleteSelectedScenariosCommand;
        }

        public ObservableCollection<ScenarioViewModel> Scenarios => Data.Scenarios;

        public ObservableCollection<object> SelectedScenarios { get; } = new ObservableCollection<object>();

        public ICommand AddScenarioCommand { get; private set; }

        public ICommand CopySelectedScenariosCommand { get; private set; }

        public ICommand DeleteSelectedScenariosCommand { get; private set; }

        // Added, copied and deleted scenarios wait for the save, so each marks the tab dirty.
        private void AddScenarioExecute()
        {
            Data.AddScenario("New Scenario");
            IsDirty = true;
        }

        private void CopySelectedScenariosExecute()
        {
            // The selection is copied to a list first, so the loop does not enumerate
            // SelectedScenarios while the calls it makes may change the collections.
            foreach (var scenario in SelectedScenarios.OfType<ScenarioViewModel>().ToList())
                Data.CopyScenario(scenario);
            IsDirty = true;
        }

        /// <summary>The default scenario is never deleted.</summary>
        private void DeleteSelectedScenariosExecute()
        {
            // With only the default scenario selected nothing is deleted, yet the tab is still
            // marked dirty below.
            foreach (var scenario in SelectedScenarios.OfType<ScenarioViewModel>().Where(s => !s.IsDefault).ToList())
                Data.DeleteScenario(scenario);
            IsDirty = true;
        }

        private bool SelectedScenariosCanExecute()
        {
            // Only the count matters, so a selection holding just the default scenario still
            // enables delete.
            return SelectedScenarios.Count > 0;
        }

        protected override string ValidateName(object dataItem, string oldValue, string newValue)
        {
            // The labels of all scenarios, including the one being renamed, go to the shared check
            // with the two error texts for an empty or a taken name.
            return Data.ValidateNameString(Scenarios.Select(scenario => scenario.Label), oldValue, newValue,
                UIResources.ScenarioManagerScenarioNameEmptyError, UIResources.ScenarioManagerScenarioNameExistsError);
        }

        private void OnScenariosCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // On a Reset both lists are null, so this handler hooks and unhooks nothing.
            if (e.OldItems != null)
                foreach (ScenarioViewModel scenario in e.OldItems)
                    scenario.PropertyChanged -= OnScenarioPropertyChanged;
            if (e.NewItems != null)
                foreach (ScenarioViewModel scenario in e.NewItems)
                    scenario.PropertyChanged += OnScenarioPropertyChanged;
        }

        private void OnScenarioPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to dirty is passed on; a scenario turning clean leaves the tab as it
            // is.
            if (e.PropertyName == IsDirtyPropertyName && ((ScenarioViewModel)sender).IsDirty)
                IsDirty = true;
        }
    }
}
