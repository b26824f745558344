/*
 * Presents the convention-unit rows to the UI. A blank CorpConventionUnitCl acts as WorkStruct,
 * and its LoadList fills _workList. ListDirty reports whether any row is not Clean, and the
 * indexer looks rows up by CorpConventionUnitId.
 */
using System.Linq;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.ViewModels
{
    public class CorpConventionUnitViewModel : PhdBaseViewModel<CorpConventionUnitCl>
    {
        public CorpConventionUnitViewModel()
        {
            WorkStruct = new CorpConventionUnitCl();
            ViewModelName = "CorpConventionUnit";
        }

        public bool ListDirty => WorkList.Where(o => o.Dirty != RecordStatus.Clean).Any(o => true);

        public override void Load() => WorkStruct.LoadList(_workList);

        /// <summary>
        /// The getter returns the first row whose CorpConventionUnitId matches the probe. It never
        /// returns null: when nothing matches, it returns a new blank row that is not in the list.
        /// </summary>
        public override CorpConventionUnitCl this[CorpConventionUnitCl index]
        {
            get
            {
                var pItem = new CorpConventionUnitCl();
                foreach (var t in _workList.Where(t =>
                    t.CorpConventionUnitId == index.CorpConventionUnitId))
                {
                    pItem = t;
                    break;
                }
                return pItem;
            }
            // This setter replaces the loaded row whose id matches; an unmatched id changes nothing.
            set
            {
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t =>
                    t.CorpConventionUnitId == index.CorpConventionUnitId));
                if (pos >= 0) _workList[pos] = value;
            }
        }
    }
}
