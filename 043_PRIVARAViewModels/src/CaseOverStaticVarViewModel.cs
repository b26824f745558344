/*
 * Holds the list of CaseOverStaticVarCl rows for one view: Load fills it through the row type's
 * LoadList, and the indexer matches rows by CaseOverModelId. FillList builds a row collection from
 * a list of stored records, converting each one with the explicit cast.
 */
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.ViewModels
{
    public class CaseOverStaticVarViewModel : PhdBaseViewModel<CaseOverStaticVarCl>
    {
        #region Fields

        private bool _expanded;

        #endregion

        #region Properties

        /// <summary>
        /// Raises a notification on every set, even when the value is unchanged.
        /// </summary>
        public bool Expanded
        {
            get => _expanded;
            set
            {
                _expanded = value;
                RaisePropertyChanged(nameof(Expanded));
            }
        }

        #endregion

        public CaseOverStaticVarViewModel()
        {
            WorkStruct = new CaseOverStaticVarCl();
            ViewModelName = "CaseOverStaticVar";
        }

        public override void Load()
        {
            WorkStruct.LoadList(_workList);
            RaisePropertyChanged("CaseOverStaticVar");
        }

        /// <summary>
        /// The getter returns a new empty row when no CaseOverModelId matches, and the setter does
        /// nothing in that case.
        /// </summary>
        public override CaseOverStaticVarCl this[CaseOverStaticVarCl index]
        {
            get
            {
                var nWorkStruct = new CaseOverStaticVarCl();
                for (var i = 0; i < _workList.Count; i++)
                {
                    if (_workList[i].CaseOverModelId == index.CaseOverModelId)
                    {
                        nWorkStruct = _workList[i];
                        break;
                    }
                }

                return nWorkStruct;
            }
            set
            {
                for (var i = 0; i < _workList.Count; i++)
                {
                    if (_workList[i].CaseOverModelId == index.CaseOverModelId)
                    {
                        _workList[i] = value;
                        return;
                    }
                }
            }
        }

        public static SortableObservableCollection<CaseOverStaticVarCl> FillList(phdBaseListCl<CaseOverStaticVarStruc> caseOverrides)
        {
            var retList = new SortableObservableCollection<CaseOverStaticVarCl>();
            // A null input gives an empty collection rather than null.
            if (caseOverrides == null)
            {
                return retList;
            }

            caseOverrides.ForEach(x => retList.Add((CaseOverStaticVarCl)x));
            return retList;
        }
    }
}
