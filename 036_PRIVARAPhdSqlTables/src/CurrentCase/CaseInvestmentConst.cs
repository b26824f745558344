using System.Linq;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    /// <summary>
    /// How Investments come from the contructor using case data
    /// </summary>
    static class CaseInvestmentConst
    {
        //male sure the output statements match the order and columns from the calculation itself
        // Must be public so that I can check it with the ResultClassOk method
        /// <summary>
        /// column position of caseInvestmentId
        /// </summary>
        internal static int CaseInvestmentIdPos;
        /// <summary>
        /// column position of CaseId field
        /// </summary>
        internal static int ci_CaseCaseIdPos;
        /// <summary>
        /// Column position of corp qualifier id
        /// </summary>
        internal static int CorpQualifierIdPos;       
        /// <summary>
        /// column position of DepreciationCatId field
        /// </summary>
        internal static int DepreciationCatIdPos;
        /// <summary>
        /// column position of ci_CorpLinkDateId field
        /// </summary>
        internal static int ci_CorpLinkDateIdPos;        
        /// <summary>
        /// column position of label field
        /// </summary>
        internal static int LabelPos;        
        /// <summary>
        /// column position of EcoIndicators field
        /// </summary>
        internal static int EcoIndicatorsPos;        
        /// <summary>
        /// column position of InService field
        /// </summary>
        internal static int InServicePos;        
        /// <summary>
        /// column position of InTangible field
        /// </summary>
        internal static int InTangiblePos;        
        /// <summary>
        /// column position of Tangible field
        /// </summary>
        internal static int TangiblePos;        
        /// <summary>
        /// column position of CustomWorkingInterest field
        /// </summary>
        internal static int CustomWorkingInterestPos;       
        /// <summary>
        /// column position of InvestmentMultiplier field
        /// </summary>
        internal static int InvestmentMultiplierPos;
        /// <summary>
        /// column position of InvestmentCategory Label
        /// </summary>
        internal static int InvestmentCatLabelPos;

    

        /// <summary>
        /// column position of QualWithDataId field
        /// </summary>
        internal static int QualWithDataIdPos;
        #region Labels

        /// <summary>
        /// Names here must match the server columns exactly, including the spaces in the tangible
        /// value columns.
        /// </summary>
        internal const string CaseInvestmentIdLbl       = "CaseInvestmentId";
        internal const string ci_CaseCaseIdLbl          = "ci_CaseCaseId";
        internal const string CorpQualifierIdLbl        = "CorpQualifierId";        
        internal const string ci_CorpLinkDateIdLbl      = "ci_CorpLinkDateId";
        internal const string DepreciationCatIdLbl      = "DepreciationCatId";        
        internal const string LabelLbl                  = "Label";
        internal const string EcoIndicatorsLbl          = "EcoIndicators";
        internal const string InvestmentCatLabelLbl     = "InvestmentCatLabel";
        internal const string InServiceLbl              = "InService";
        internal const string QualWithDataIdLbl         = "QualWithDataId";
        /// <summary>
        /// These two column names hold a space, so lookup must use these exact strings.
        /// </summary>
        internal const string InTangibleLbl             = "Intangible Value";
        internal const string TangibleLbl               = "Tangible Value";
        internal const string CustomWorkingInterestLbl  = "CustomWorkingInterest";
        internal const string InvestmentMultiplierLbl   = "InvestmentMultiplier";
        #endregion
    }
}
