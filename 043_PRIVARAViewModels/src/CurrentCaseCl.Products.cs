using System.Linq;
using PRIVARA.PhdSql.Tables.CurrentCase;

namespace PRIVARA.ViewModels
{
    public partial class CurrentCaseCl
    {
        /// <summary>
        /// The products of the case's phase configuration; read on first use and released when
        /// the case changes.
        /// </summary>
        public SortableObservableCollection<CasePhaseProductsCl> CaseProductList
        {
            get
            {
                if (!(_caseProductList is SortableObservableCollection<CasePhaseProductsCl> list))
                {
                    list = new SortableObservableCollection<CasePhaseProductsCl>();
                    foreach (var struc in CurrentCaseClass.CurrentCaseClassInstance.CasePhaseProducts())
                    {
                        list.Add((CasePhaseProductsCl)struc);
                    }
                    _caseProductList = list;
                }
                return list;
            }
        }

        /// <summary>
        /// The conventions were reloaded: bound views re-read the case's convention.
        /// </summary>
        public void UpdateConventionProperties()
        {
            RaisePropertyChanged(nameof(CorpConventionId));
        }
    }
}
