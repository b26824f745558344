/*
 * Exposes a list of CaseGeneralPurposeCl rows under the name "CaseGeneralPurpose", filled through
 * the LoadList of the WorkStruct object and indexed by CaseCaseId.
 */
using PRIVARA.Constants;

namespace PRIVARA.ViewModels
{
    public class CaseGeneralPurposeViewModel : PhdBaseViewModel<CaseGeneralPurposeCl>
    {
        /// <summary>
        /// The constructor does not load, so Load must be called to fill _workList.
        /// </summary>
        public CaseGeneralPurposeViewModel()
        {
            WorkStruct = new CaseGeneralPurposeCl();
            ViewModelName = "CaseGeneralPurpose";
        }

        public override void Load()
        {
            WorkStruct.LoadList(_workList);
        }

        public override CaseGeneralPurposeCl this[CaseGeneralPurposeCl index]
        {
            get
            {
                // A miss returns this new empty object rather than null, and the first row with a
                // matching CaseCaseId wins.
                CaseGeneralPurposeCl pv = new CaseGeneralPurposeCl();
                for (int i = 0; i < _workList.Count; i++)
                {
                    if (_workList[i].CaseCaseId == index.CaseCaseId)
                    {
                        pv = _workList[i];
                        break;
                    }
                }

                return pv;

            }
            set
            {
                // Replaces only the first row with a matching id; when there is no match nothing
                // is stored.
                for (int i = 0; i < _workList.Count; i++)
                {
                    if (_workList[i].CaseCaseId == index.CaseCaseId)
                    {
                        _workList[i] = value;
                        break;
                    }
                }
            }
        }
    }
}
