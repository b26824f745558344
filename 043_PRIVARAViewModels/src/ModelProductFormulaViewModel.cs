/*
 * Keeps a work list of model product formula records, loaded through a ModelProductFormulaCl
 * instance. It reports whether any record has unsaved changes and lets records be read or replaced
 * by their ModelProductFormulaId.
 */
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Core.Extensions;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.ViewModels
{
    public class ModelProductFormulaViewModel : PhdBaseViewModel<ModelProductFormulaCl> 
    {
        /// <summary>
        /// True when at least one record's Dirty status is anything other than Clean; false for an
        /// empty list.
        /// </summary>
        public bool ListDirty => WorkList.Where(o => o.Dirty != RecordStatus.Clean).Any();

        public ModelProductFormulaViewModel()
        {
            WorkStruct = new ModelProductFormulaCl();        
            ViewModelName = "ModelProductFormula";
        }

        public override void Load()
        {
            WorkStruct.LoadList(_workList);            
        }

        protected override void Dispose(bool native)
        {
            // Each record is disposed before the base disposal and LclEvent.
            _workList.ForEach(p => p.Dispose());

            base.Dispose(native);
            LclEvent.Dispose();
        }

        public override ModelProductFormulaCl this[ModelProductFormulaCl index]
        {
            get
            {
                // When no record has the given id, a new empty ModelProductFormulaCl is returned
                // rather than null.
                var returnThis = new ModelProductFormulaCl();

                foreach (var item in _workList.Where(t => t.ModelProductFormulaId == index.ModelProductFormulaId))
                {
                    returnThis = item;                    
                    break;
                }
                return returnThis;
            }
            set
            {
                // Replaces the first record with a matching id. When none matches, pos is -1 and
                // the list is left unchanged.
                var pos = _workList.IndexOf(_workList.FirstOrDefault(t => t.ModelProductFormulaId == index.ModelProductFormulaId));
                if (pos >= 0) _workList[pos] = value;
            }
        }        
    }
}
