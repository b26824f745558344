/*
 * Lists cash-flow formula wrappers for a view. Load refills the inherited work list through the
 * item type's LoadList, and the indexer finds or replaces entries by ModelCashFormulaId.
 */
using System.Linq;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.ViewModels
{
    public class ModelCashFormulaViewModel : PhdBaseViewModel<ModelCashFormulaCl>
    {
        public ModelCashFormulaViewModel()
        {
            WorkStruct = new ModelCashFormulaCl();
            ViewModelName = "ModelCashFormula";
        }

        public override void Load()
        {
            // The list is cleared first so LoadList does not append to stale entries.
            _workList?.Clear();
            WorkStruct.LoadList(_workList);
        }

        #region Operator & Index Overrides

        /// <summary>
        /// Lookup is a linear scan by id. When nothing matches, a new empty instance is returned
        /// rather than null.
        /// </summary>
        public override ModelCashFormulaCl this[ModelCashFormulaCl index]
        {
            get { var result = new ModelCashFormulaCl();
                foreach(var modelcashform in _workList)
                {
                    if(modelcashform.ModelCashFormulaId == index.ModelCashFormulaId)
                    {
                        result = modelcashform;
                        break;
                    }
                }
                return result;
            }

            set
            {
                // When no entry has the id, FirstOrDefault yields null, the index is -1, and
                // nothing is written.
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.ModelCashFormulaId == index.ModelCashFormulaId));
                if (pos >= 0) _workList[pos] = value;
            }
        }
        #endregion
    }
}
