/*
 * Wraps each Case.Cases row in a CaseCasesCl and keeps one lazily loaded CaseCasesViewModel shared
 * by all callers. GetById searches its WorkList, and Clear drops it so the next Instance access
 * reads the table again.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// One case (Case.Cases row), by id and label.
    /// </summary>
    public class CaseCasesCl : PhdBaseCl<CaseCasesCl>, IComparer<CaseCasesCl>
    {
        private readonly CaseCasesStruc _workStruc;

        /// <summary>
        /// Serves as the view model's WorkStruct, whose LoadList fills the list; this object holds
        /// no row of its own.
        /// </summary>
        public CaseCasesCl() { }

        public CaseCasesCl(CaseCasesStruc struc)
        {
            _workStruc = struc;
        }

        public int CaseCaseId => _workStruc.CaseCaseId;

        public string Label => _workStruc.Label ?? string.Empty;

        public int Compare(CaseCasesCl x, CaseCasesCl y)
        {
            // The ordinal comparison is case-sensitive and ignores culture, so "Zeta" sorts before
            // "alpha" because uppercase code points are lower. A null record or label sorts first.
            return string.Compare(x?.Label, y?.Label, StringComparison.Ordinal);
        }

        public override void LoadList(SortableObservableCollection<CaseCasesCl> pList)
        {
            // Clears first, so a reload replaces the list rather than adding to it.
            pList.Clear();
            foreach (CaseCasesStruc struc in CaseCasesClass.CaseCasesClassInstance.getAll())
            {
                pList.Add(new CaseCasesCl(struc));
            }
        }
    }

    /// <summary>
    /// The cases of the database, loaded once and shared.
    /// </summary>
    public class CaseCasesViewModel : PhdBaseViewModel<CaseCasesCl>
    {
        private static volatile CaseCasesViewModel _instance;
        private static readonly object StopLock = new object();

        public CaseCasesViewModel()
        {
            WorkStruct = new CaseCasesCl();
            ViewModelName = "CaseCases";
        }

        public static CaseCasesViewModel Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test keeps two threads that both saw null from loading twice.
                if (_instance == null)
                {
                    lock (StopLock)
                    {
                        if (_instance == null)
                        {
                            var vm = new CaseCasesViewModel();
                            vm.Load();
                            // Assigned only after Load, so a thread reading the volatile field
                            // never gets an unloaded list.
                            _instance = vm;
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Drops the shared list; the next Instance access reloads it.
        /// </summary>
        public static void Clear()
        {
            _instance?.Dispose(true);
            _instance = null;
        }

        /// <summary>
        /// The case with the id, or an empty one (blank label) when there is none.
        /// </summary>
        public static CaseCasesCl GetById(int caseCaseId)
        {
            // The first call loads the list through Instance; the search is linear and returns the
            // first record whose id matches.
            foreach (CaseCasesCl item in Instance.WorkList)
            {
                if (item.CaseCaseId == caseCaseId)
                {
                    return item;
                }
            }
            return new CaseCasesCl();
        }
    }
}
