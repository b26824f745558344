using System;
using System.Collections.ObjectModel;
using PRIVARA.Core;

namespace PRIVARA.ViewModels.ScenarioManager
{
    /// <summary>
    /// The qualifiers of one qualifier type in one scenario, in sequence order.
    /// </summary>
    public class ScenarioQualifierViewModel : PhdBaseViewModel
    {
        public ScenarioQualifierViewModel(int scenarioId, string scenarioLabel, int qualifierTypeId, string qualifierLabel)
        {
            ScenarioId = scenarioId;
            ScenarioLabel = scenarioLabel;
            QualifierTypeId = qualifierTypeId;
            QualifierLabel = qualifierLabel;
            Qualifiers = new ObservableCollection<QualifierViewModel>();
        }

        public int ScenarioId { get; }
        public string ScenarioLabel { get; set; }
        public int QualifierTypeId { get; }
        /// <summary>Label of the qualifier type.</summary>
        public string QualifierLabel { get; }
        public ObservableCollection<QualifierViewModel> Qualifiers { get; }
    }
}
