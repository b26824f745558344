/*
 * Keeps a bindable list of CaseOwnershipCl items. Load empties the working list and lets the
 * WorkStruct prototype refill it, and the indexer looks items up by CaseOwnershipId. The handler
 * constructor builds the prototype and the list and attaches the given property handler to the
 * list.
 */
using System.ComponentModel;
using System.Linq;

namespace PRIVARA.ViewModels
{
    public class CaseOwnershipViewModel : PhdBaseViewModel<CaseOwnershipCl>
    {
        public CaseOwnershipViewModel()
        {
            ViewModelName = "CaseOwnership";
        }

        public override void Load()
        {
            if (_workList != null) _workList.Clear();
            WorkStruct.LoadList(_workList);
        }

        /// <summary>
        /// The getter returns the first item with a matching CaseOwnershipId, or a new, unlisted
        /// CaseOwnershipCl when none matches. The setter writes at the position IndexOf gives for
        /// that result and does nothing when the position is negative.
        /// </summary>
        public override CaseOwnershipCl this[CaseOwnershipCl index]
        {
            get
            {
                var rList = new CaseOwnershipCl();
                foreach (var oi in _workList.Where(t => t.CaseOwnershipId == index.CaseOwnershipId))
                {
                    rList = oi;
                    break;
                }
                return rList;
            }

            set
            {
                var pos = _workList.IndexOf(this[index]);
                if (pos >= 0) _workList[pos] = value;
            }
        }

        public CaseOwnershipViewModel(PropertyChangedEventHandler pHandler)
        {
            WorkStruct = new CaseOwnershipCl();
            ViewModelName = "CaseOwnership";
            _workList = new SortableObservableCollection<CaseOwnershipCl>();
            _workList.AddPropertyHandler(pHandler);
        }
    }
}
