/*
 * Holds the list of case ID-code entries for a view and fills it through a CaseIdCodeEntryCl kept
 * as WorkStruct. Depending on the constructor, the list is left for Load to fetch from the shared
 * store, filled from rows handed in, or left empty, and a property-changed handler may be attached
 * through AddHandler. The indexer finds entries by CaseIdCodeEntryId.
 */
using System.Linq;
using System.ComponentModel;
using PRIVARA.PhdSql.Tables;
using PRIVARA.EventManager;
using PRIVARA.Common;
using Caliburn.Micro;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.ViewModels
{
    public partial class CaseIdCodeEntryViewModel : PhdBaseViewModel<CaseIdCodeEntryCl>
    {
        public CaseIdCodeEntryViewModel()
        {
            WorkStruct = new CaseIdCodeEntryCl();
            ViewModelName = "CaseIdCodeEntry";

        }

        public override void Load()
        {
            WorkStruct.LoadList(_workList);

        }

        /// <summary>
        /// Returns the first entry with the same CaseIdCodeEntryId, or a new blank entry when none
        /// matches.
        /// </summary>
        public override CaseIdCodeEntryCl this[CaseIdCodeEntryCl index]
        {
            get
            {
                var x = new CaseIdCodeEntryCl();


                foreach (var item in _workList.Where(t => t.CaseIdCodeEntryId == index.CaseIdCodeEntryId))
                {
                    x = item;
                    break;
                }


                return x;
            }

            // The setter reuses the getter. A blank entry is never in the list, so IndexOf gives
            // -1 and nothing is replaced when no id matches.
            set
            {
                var pos = _workList.IndexOf(this[index]);
                if (pos >= 0)
                {
                    _workList[pos] = value;
                }
            }

        }

        public CaseIdCodeEntryViewModel(PropertyChangedEventHandler pHandler)
        {
            ViewModelName = "CaseIdCodeEntry";

            _workList = new SortableObservableCollection<CaseIdCodeEntryCl>();

            _workList.AddHandler(pHandler);

        }

        /// <summary>
        /// The list is loaded from pIdCodes.
        /// </summary>
        public CaseIdCodeEntryViewModel(phdBaseListCl<PRIVARA.PhdSql.Tables.CaseIdCodeEntryStruc> pIdCodes)
        {
            WorkStruct = new CaseIdCodeEntryCl();

            ViewModelName = "CaseIdCodeEntry";

            _workList = new SortableObservableCollection<CaseIdCodeEntryCl>();

            // Loads from the given rows, using the case-insensitive read-only rule of that
            // LoadList overload.
            WorkStruct.LoadList(_workList, pIdCodes);
        }

        public CaseIdCodeEntryViewModel(PropertyChangedEventHandler pHandler, phdBaseListCl<PRIVARA.PhdSql.Tables.CaseIdCodeEntryStruc> pIdCodes)
        {
            WorkStruct = new CaseIdCodeEntryCl();

            ViewModelName = "CaseIdCodeEntry";

            _workList = new SortableObservableCollection<CaseIdCodeEntryCl>();

            WorkStruct.LoadList(_workList, pIdCodes);

            _workList.AddHandler(pHandler);

        }
    }
}
