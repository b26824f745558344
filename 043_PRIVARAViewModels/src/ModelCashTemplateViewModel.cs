/*
 * Holds a list of ModelCashTemplateCl records for a view. Load fills the inherited _workList
 * through LoadList on a template instance, and an overload also passes a published-only flag. The
 * indexer reads or replaces entries matched by ModelCashTemplateId.
 */
using System.Linq;

namespace PRIVARA.ViewModels
{
    public class ModelCashTemplateViewModel : PhdBaseViewModel<ModelCashTemplateCl>
    {
        public ModelCashTemplateViewModel()
        {
            WorkStruct = new ModelCashTemplateCl();
            ViewModelName = "ModelCashTemplate";
        }

        public override void Load()
        {
            WorkStruct.LoadList(_workList);
        }

        /// <summary>
        /// Load with option to load only published templates
        /// </summary>
        /// <param name="publishedOnly">If true, only loads published templates</param>
        public void Load(bool publishedOnly)
        {
            WorkStruct.LoadList(_workList, publishedOnly);
        }

        #region Public methods 

        public override ModelCashTemplateCl this[ModelCashTemplateCl index]
        {
            get
            {
                // When no entry has the id, the getter returns this new empty instance instead of
                // null. Otherwise it returns the first match in list order.
                ModelCashTemplateCl retVal = new ModelCashTemplateCl();
                foreach (ModelCashTemplateCl el in _workList.Where(t => t.ModelCashTemplateId == index.ModelCashTemplateId))
                {
                    retVal = el;
                    break;
                }

                return retVal;
            }

            set
            {
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.ModelCashTemplateId == index.ModelCashTemplateId));
                // On a miss nothing is written, so the setter only replaces entries and never adds
                // one.
                if (pos >= 0) _workList[pos] = value;
            }
        }
        #endregion

    }
}
