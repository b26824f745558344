/*
 * Pairs eleven static position fields with eleven constant column labels of the same stem. The
 * position fields have no initializer, so each reads 0 until something assigns it.
 */
namespace PRIVARA.PhdSql.Tables
{
    public static class CaseCompletionConst
    {
        internal static int cCompletionIdPos;
        internal static int cCaseIdPos;
        internal static int cWellboreIdPos;
        internal static int cCompletionAPIPos;
        internal static int cCompletionDatePos;
        internal static int cLowerPerfPos;
        internal static int cUppererfPos;
        internal static int cTubingDiameterPos;
        internal static int cFracProppantPos;
        internal static int wWellboreIdPos;
        internal static int wWellnumberPos;

        internal const string cCompletionIdLbl = "CompletionId";
        internal const string cCaseIdLbl = "CaseId";
        internal const string cWellboreIdLbl = "WellboreId";
        internal const string cCompletionAPILbl = "CompletionAPI";
        internal const string cCompletionDateLbl = "CompletionDate";
        internal const string cLowerPerfLbl = "LowerPerf";
        /// <summary>
        /// The text is "UpperPerf", so code that looks up that column by this constant must use the
        /// name cUppererfLbl.
        /// </summary>
        internal const string cUppererfLbl = "UpperPerf";
        internal const string cTubingDiameterLbl = "TubingDiameter";
        internal const string cFracProppantLbl = "FracProppant";
        /// <summary>
        /// These two labels carry a w_ prefix in their text, unlike the nine labels above them.
        /// </summary>
        internal const string wWellboreIdLbl = "w_WellboreId";
        internal const string wWellnumberLbl = "w_Wellnumber";
    }
}
