/*
 * Exposes CorpLinkDate rows through one shared view model. The constructor gives it an
 * insert-status work record, Load has that record fill the work list, and the indexer looks rows
 * up or replaces them by LinkDateId. The first read of Instance builds, loads and positions the
 * single instance under a lock.
 */
using System;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.ViewModels
{
    public class CorpLinkDateViewModel : PhdBaseViewModel<CorpLinkDateCl>
    {
        public CorpLinkDateViewModel()
        {
            WorkStruct = new CorpLinkDateCl { Dirty = RecordStatus.Insert };
            ViewModelName = "CorpLinkDate";
        }
        public override void Load()
        {
            WorkStruct.LoadList(_workList);
        }

        public override CorpLinkDateCl this[CorpLinkDateCl index]
        {
            get
            {
                // When no row matches, the caller gets this fresh insert-status record rather than
                // null.
                var retval = new CorpLinkDateCl { Dirty = RecordStatus.Insert };
                foreach (var item in _workList.Where(t => t.LinkDateId == index.LinkDateId))
                {
                    retval = item;
                    break;
                }
                return retval;
            }

            set
            {
                // With no match, FirstOrDefault gives null and IndexOf then returns -1 unless the
                // list holds a null, so nothing is replaced.
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.LinkDateId == index.LinkDateId));
                if (pos >= 0) _workList[pos] = value;
            }
        }

        private static readonly object StopLock = new Object();
        private static volatile CorpLinkDateViewModel _csVm;
        public static CorpLinkDateViewModel Instance
        {
            get
            {
                if (_csVm == null)
                {
                    lock (StopLock)
                    {
                        // This is checked again inside the lock, so two threads that both pass the
                        // first check still build only one instance.
                        if (_csVm == null)
                        {
                            var lVm = new CorpLinkDateViewModel();
                            lVm.Load();
                            lVm.WorkList.MoveCurrentToFirst();
                            // The field is assigned only after loading and positioning, so readers
                            // of the volatile field see a ready view model.
                            _csVm = lVm;
                        }
                    }
                }
                return _csVm;
            }
        }
    }
}
