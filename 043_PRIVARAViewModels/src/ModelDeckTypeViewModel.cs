/*
 * Manages a list of deck-type wrappers: Load fills the inherited work list through
 * ModelDeckTypeCl.LoadList, ListDirty reports whether any entry is unsaved, and the indexer finds
 * entries by CorpDeckTypesId.
 */
using System.Linq;
using PRIVARA.Constants;

namespace PRIVARA.ViewModels
{
    public class ModelDeckTypeViewModel : PhdBaseViewModel<ModelDeckTypeCl>
    {
        public bool ListDirty => WorkList.Any(o => o.Dirty != PRIVARA.Common.RecordStatus.Clean);

        public ModelDeckTypeViewModel()
        {
            WorkStruct = new ModelDeckTypeCl();
            ViewModelName = "ModelDeckType";
        }

        public override void Load()
        {
            WorkStruct.LoadList(_workList);
        }

        /// <summary>
        /// The getter returns the first entry with a matching id, or a new empty wrapper if none
        /// matches; the setter replaces the matching entry and otherwise changes nothing.
        /// </summary>
        public override ModelDeckTypeCl this[ModelDeckTypeCl index]
        {
            get 
            {
                ModelDeckTypeCl ii = new ModelDeckTypeCl();
                foreach (var x in _workList.Where(t => t.CorpDeckTypesId == index.CorpDeckTypesId))
                {
                    ii = x;
                    break;
                }
                
                return ii;
            }
            set
            {
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.CorpDeckTypesId == index.CorpDeckTypesId));
                if (pos >= 0) _workList[pos] = value;
            }
        }
    }
}
