/*
 * Holds one scenario row of the scenario tree and its qualifier children. IsSelectedScenario is
 * tri-state as ScenarioTreeListCl and the tree control set it: true when every child qualifier is
 * selected, false when none is, and null when only some are.
 */
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables;
using PRIVARA.ViewModels;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.ScenarioManager;

// This class supports a ScenarioTreeListCl class
namespace PRIVARA.Graphics
{
    public class ScenarioTreeCl : NotifiableDataViewModel
    {
        public int CorpScenarioId { get; set; }
        public string ScenarioDisplay { get; set; } // Display name of Scenario - Name(Abbr)

        public string ScenarioName { get; set; }
        public string ScenarioAbbr { get; set; }

        public bool IsDefault { get; set; }

        private bool? _isSelectedScenario;
        public bool? IsSelectedScenario
        {
            get { return _isSelectedScenario; }

            set
            {
                // Notifies only on a real change; null counts as its own value, so moving between
                // null and false still raises the event.
                if (_isSelectedScenario != value)
                {
                    _isSelectedScenario = value;
                    RaisePropertyChanged("IsSelectedScenario");
                }
            }
        }

        public SortableObservableCollection<QualifierTreeCl> QualifierList { get; set; } //0..n as list of Qualifier data
    }
}
