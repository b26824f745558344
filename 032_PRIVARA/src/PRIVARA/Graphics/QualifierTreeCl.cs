/*
 * Holds one projection qualifier row of the scenario tree: ids, labels, default and base-case
 * flags, and a selection flag bound to a checkbox.
 */
using System;
using PRIVARA.ViewModels;

// This class supports a ScenarioTreeListCl class
namespace PRIVARA.Graphics
{
    public class QualifierTreeCl : NotifiableDataViewModel
    {
        public int CorpQualifierId { get; set; }

        public string QualifierName { get; set; }
        public string QualifierAbbr { get; set; }
        public string QualifierDisplay { get; set; } // Display name of Qualifier - Name(Abbr)
        public bool IsBaseCaseProjection { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }

            set
            {
                // Raises the change event only when the value differs, so assigning the same state
                // again stays silent.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public bool IsDefault{ get; set; }
        public bool HasData { get; set; }
        public DateTime MinProjDate { get; set; }
    }
}
