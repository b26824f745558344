using System.Collections.ObjectModel;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// One corporate reserve classification with its reserve classes (categories).
    /// </summary>
    public class ClassificationCl : PhdBaseCl<ClassificationCl>
    {
        private readonly ClassificationStruc _workStruc;

        public ClassificationCl(ClassificationStruc struc)
        {
            _workStruc = struc ?? new ClassificationStruc();
            Categories = new ObservableCollection<CorpRsvClassCl>();
            if (_workStruc.Categories != null)
            {
                foreach (CorpRsvClassStruc category in _workStruc.Categories)
                {
                    Categories.Add((CorpRsvClassCl)category);
                }
            }
        }

        public int ClassificationId => _workStruc.ClassificationId;

        public int ClassSortNumber => _workStruc.ClassSortNumber;

        public string Label => _workStruc.Label;

        public string Abbr => _workStruc.Abbr;

        public ObservableCollection<CorpRsvClassCl> Categories { get; }

        public override void LoadList(SortableObservableCollection<ClassificationCl> pList)
        {
            pList.Clear();
            foreach (ClassificationStruc struc in ClassificationClass.ClassificationClassInstance.getAll())
            {
                pList.Add(new ClassificationCl(struc));
            }
        }
    }

    /// <summary>
    /// The corporate classifications list the current case chooses from.
    /// </summary>
    public class ClassificationViewModel : PhdBaseViewModel<ClassificationCl>
    {
        private static ClassificationViewModel _instance;

        public static ClassificationViewModel Instance => _instance ?? (_instance = new ClassificationViewModel());

        /// <summary>Drops the shared list, so the next use reads it again.</summary>
        public static void Clear()
        {
            _instance?.Dispose(true);
            _instance = null;
        }

        public ClassificationViewModel()
        {
            WorkStruct = new ClassificationCl(null);
        }

        /// <summary>
        /// Loads the list into the shared instance, creating it when needed.
        /// </summary>
        public static void SafeInstanceLoadData()
        {
            Instance.Load();
        }
    }
}
