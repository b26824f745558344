using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// One corporate well type.
    /// </summary>
    public class CorpWellTypeCl : PhdBaseCl<CorpWellTypeCl>
    {
        private readonly CorpWellTypeStruc _workStruc;

        public CorpWellTypeCl(CorpWellTypeStruc struc)
        {
            _workStruc = struc;
        }

        public int CorpWellTypeId => _workStruc.CorpWellTypeId;

        public string Label => _workStruc.Label;

        public bool IsDefault => _workStruc.IsDefault;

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
        public CorpWellTypeViewModel()
        {
            WorkStruct = new CorpWellTypeCl(new CorpWellTypeStruc());
        }
    }
}
