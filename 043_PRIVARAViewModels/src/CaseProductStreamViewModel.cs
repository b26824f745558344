/*
 * Holds the CaseProductStreamCl items of a case: a prototype's LoadList fills the working list,
 * ListDirty reports whether any item is not Clean, and the indexer finds items by
 * CaseProductStreamId.
 */
using System.Linq;

namespace PRIVARA.ViewModels
{
    public class CaseProductStreamViewModel : PhdBaseViewModel<CaseProductStreamCl>
    {
        public bool ListDirty
        {
            get { return WorkList.Where(o => o.Dirty != Common.RecordStatus.Clean).Any(); }
        }

        public CaseProductStreamViewModel()
        {
            WorkStruct = new CaseProductStreamCl();
            ViewModelName = "CaseProductStream";
        }

        public override void Load()
        {
            // No Clear here, because LoadList empties the list before refilling it.
            WorkStruct.LoadList(_workList);
        }

        /// <summary>
        /// The getter returns the first match, or a new, unlisted item when none matches. The
        /// setter replaces only an existing match found by id and ignores unknown ids.
        /// </summary>
        public override CaseProductStreamCl this[CaseProductStreamCl index]
        {
            get
            {
                var rList = new CaseProductStreamCl();
                foreach (var oi in _workList.Where(t => t.CaseProductStreamId == index.CaseProductStreamId))
                {
                    rList = oi;
                    break;
                }
                return rList;
            }

            set
            {
                var existing = _workList.FirstOrDefault(t => t.CaseProductStreamId == index.CaseProductStreamId);
                if (existing != null)
                    _workList[_workList.IndexOf(existing)] = value;
            }
        }

    }
}
