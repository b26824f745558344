/*
 * Holds one fiscal model CSV row and orders rows by modelCashTemplateId. CompareFmFormula applies
 * the same ordering to ModelCashFormulaStruc values, for example when a list of them is sorted.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// This is where we keep Csv stuff
    /// </summary>
    public class FiscalModelCsv : IComparable<FiscalModelCsv>  
    {

        public Int32 modelCashTemplateId;
        public Int32 staticVariabelId;
        public String staticVarLabel;
        public StaticVarTypeEnum typeOf;
        public Boolean IsCashFormula;
        public Boolean CanOverride;

        public FiscalModelCsv()
        {

        }

        /// <summary>
        /// Only the template id decides the order, so 3 against 7 gives a negative result and rows
        /// with equal ids compare as 0.
        /// </summary>
        public Int32 CompareTo(FiscalModelCsv struc)
        {
            return modelCashTemplateId.CompareTo(struc.modelCashTemplateId);
        }
    }

    public class CompareFmFormula : IComparer<ModelCashFormulaStruc>
    {        
        public Int32 Compare(ModelCashFormulaStruc ls, ModelCashFormulaStruc rs)
        {
            return (ls.ModelCashTemplateId.CompareTo(rs.ModelCashTemplateId));
        }
    }
}
