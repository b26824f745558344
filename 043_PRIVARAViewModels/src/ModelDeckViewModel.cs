/*
 * Holds one shared list of ModelDeckCl records for the views. The first read of Instance creates
 * the view model, loads the list through WorkStruct and moves to the first record before
 * publishing it. Clear disposes it so the next read rebuilds and reloads. The indexer finds
 * records by ModelDeckId.
 */
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Constants;
using PRIVARA.PhdSql.Tables.Projects;

namespace PRIVARA.ViewModels
{
    public class ModelDeckViewModel:PhdBaseViewModel<ModelDeckCl>
    {
        /// <summary>
        /// Double-checked locking: volatile makes the published reference visible to every thread,
        /// and the second null check inside the lock stops two threads that both saw null from each
        /// building one.
        /// </summary>
        private static volatile ModelDeckViewModel _csVm;
        private static readonly object StopLock = new object();

        public static ModelDeckViewModel Instance
        {
            get
            {
                if (_csVm == null)
                {
                    lock (StopLock)
                    {
                        if (_csVm == null)
                        {
                            var vm = new ModelDeckViewModel();
                            vm.Load();
                            vm.WorkList.MoveCurrentToFirst();
                            // Publishing only after Load and MoveCurrentToFirst means no reader of
                            // Instance ever gets a list that is still loading.
                            _csVm = vm;
                        }
                    }
                }
                return _csVm;
            }
        }

        public static void Clear()
        {
            // After this, the next Instance read builds a fresh view model and reloads from the
            // table.
            _csVm?.Dispose(true);
            _csVm = null;
        }

        /// <summary>
        /// True when any record has a status other than Clean; an empty list gives false.
        /// </summary>
        public bool ListDirty => WorkList.Where(o => o.Dirty != Common.RecordStatus.Clean).Any();

        public ModelDeckViewModel()
        {
            // WorkStruct acts as the loader that Load uses to fill _workList.
            WorkStruct = new ModelDeckCl(false);
            ViewModelName = "ModelDeck";
        }

        public override void Load()
        {
            WorkStruct.LoadList(_workList);
        }

        public override ModelDeckCl this[ModelDeckCl index]
        {
            get
            {
                // A miss returns this new blank record rather than null; index must not be null.
                ModelDeckCl val = new ModelDeckCl(false);
                using (IEnumerator<ModelDeckCl> enumerator = _workList.Where(t => t.ModelDeckId == index.ModelDeckId).GetEnumerator())
                {
                    if (enumerator.MoveNext())
                    {
                        ModelDeckCl current = enumerator.Current;
                        val = current;
                    }
                }
                return val;
            }
            set
            {
                // With no match FirstOrDefault yields null, IndexOf gives -1, and nothing is
                // replaced.
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.ModelDeckId == index.ModelDeckId));
                if (pos >= 0) _workList[pos] = value;
            }
        }
    }
}
