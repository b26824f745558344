/*
 * Singleton-style view model over case-scenario rows. Its indexer finds a row in _workList by
 * CaseScenarioId and can replace that row in place.
 */
using System.Linq;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables;
using  PRIVARA.Common;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels
{
    public partial class CaseScenarioViewModel : PhdBaseViewModel<CaseScenarioCl>
    {
        #region ViewModel

        public CaseScenarioViewModel()
        {
            WorkStruct = new CaseScenarioCl();
            ViewModelName = "CaseScenario";
        }

        public override void Load()
        {
            WorkStruct.LoadList(_workList);
        }

        public override CaseScenarioCl this[CaseScenarioCl index]
        {
            get
            {
                // When no row matches, the getter returns a new empty row rather than null.
                var returnData = new CaseScenarioCl();
                foreach (var caseScenarioCl in _workList.Where(t => t.CaseScenarioId == index.CaseScenarioId))
                {
                    returnData = caseScenarioCl;
                    break;
                }

                return returnData;
            }
            set
            {
                // When no row has that CaseScenarioId the setter does nothing. When one does, it
                // is replaced at the same position in the list.
                var existing = _workList.FirstOrDefault(t => t.CaseScenarioId == index.CaseScenarioId);
                if (existing != null)
                {
                    _workList[_workList.IndexOf(existing)] = value;
                }
            }
        }
        #endregion
    }
}
