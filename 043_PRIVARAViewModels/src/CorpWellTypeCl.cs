using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// One corporate well type.
    /// </summary>
    public class CorpWellTypeCl : PhdBaseCl<CorpWellTypeCl>, IComparer<CorpWellTypeCl>
    {
        private CorpWellTypeStruc _workStruc;

        public CorpWellTypeCl() : this(new CorpWellTypeStruc()) { }

        public CorpWellTypeCl(CorpWellTypeStruc struc)
        {
            _workStruc = struc;
        }

        public int CorpWellTypeId
        {
            get => _workStruc.CorpWellTypeId;
            set => _workStruc.CorpWellTypeId = value;
        }

        public string Label => _workStruc.Label;

        public bool IsDefault => _workStruc.IsDefault;

        /// <summary>
        /// Orders well types by id.
        /// </summary>
        public int Compare(CorpWellTypeCl x, CorpWellTypeCl y)
        {
            if (x == null) return y == null ? 0 : -1;
            return y == null ? 1 : x.CorpWellTypeId.CompareTo(y.CorpWellTypeId);
        }

        public override void LoadList(SortableObservableCollection<CorpWellTypeCl> pList)
        {
            pList.Clear();
            foreach (CorpWellTypeStruc struc in CorpWellTypeClass.CorpWellTypeClassInstance.getAll())
            {
                pList.Add(new CorpWellTypeCl(struc));
            }
        }
    }

    /// <summary>
    /// The corporate well types list the current case chooses from.
    /// </summary>
    public class CorpWellTypeViewModel : PhdBaseViewModel<CorpWellTypeCl>
    {
        private static CorpWellTypeViewModel _instance;

        /// <summary>
        /// The shared list, loaded on first use.
        /// </summary>
        public static CorpWellTypeViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CorpWellTypeViewModel();
                    _instance.Load();
                }
                return _instance;
            }
        }

        /// <summary>Drops the shared list, so the next use reads it again.</summary>
        public static void Clear()
        {
            _instance?.Dispose(true);
            _instance = null;
        }

        public CorpWellTypeViewModel()
        {
            WorkStruct = new CorpWellTypeCl(new CorpWellTypeStruc());
        }
    }
}
