/*
 * Orders PurposeInvestment records by ModelCashTemplateId and then by InvestmentCatId, and treats
 * two records as the same row when both fields match.
 */
#region Using Directives

using System.Collections.Generic;
using PRIVARA.PhdSql.Tables.Tbm;

#endregion //Using Directives

namespace PRIVARA.Merge
{
        public class CorpPurposeInvestmentMergeComparer : IComparer<CorpPurposeInvestmentStruc>
    {
        #region IComparer methods

    /// <summary>
    /// Example: (template 3, category 5) against (3, 9) gives -1; (3, 5) against (3, 5) gives 0.
    /// </summary>
    int IComparer<CorpPurposeInvestmentStruc>.Compare(CorpPurposeInvestmentStruc sourceStruc, CorpPurposeInvestmentStruc targetStruc)
    {
        if (sourceStruc.ModelCashTemplateId < targetStruc.ModelCashTemplateId)
        {
            return (-1);
        }
        if (sourceStruc.ModelCashTemplateId > targetStruc.ModelCashTemplateId)
        {
            return (1);
        }
        
        if (sourceStruc.InvestmentCatId < targetStruc.InvestmentCatId)
        {
            return (-1);
        }
        if (sourceStruc.InvestmentCatId > targetStruc.InvestmentCatId)
        {
            return (1);
        }

        return (0);
    }
    #endregion //IComparer methods     

    }
}
