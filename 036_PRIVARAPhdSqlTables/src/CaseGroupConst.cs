/*
 * Pairs sixteen static position fields with sixteen constant column labels of matching stem, all
 * internal to the assembly. The position fields have no initializer, so each reads 0 until
 * something assigns it, and any code that reads a column through them gets column 0 before that.
 */
namespace PRIVARA.PhdSql.Tables
{
    internal static class CaseGroupConst
    {
        internal static int projectIdPos;
        internal static int corpScenarioIdPos;
        internal static int caseIdPos;
        internal static int sumPlotPos;
        internal static int volumeInterestPos;
        internal static int volumeGatherPos;
        internal static int includeTestDataPos;
        internal static int economicLifePos;
        internal static int caseLifePos;
        internal static int debugModePos;
        internal static int NormalizeOnPos;
        internal static int BeginNormalizationPos;
        internal static int UseBlendedOwnershipPos;
        internal static int CasesCanDieBeforeTheGELPos;
        internal static int SumDailyPos;
        internal static int BoeAllocationsPos;

        /// <summary>
        /// The name is spelled projjectIdLbl, while its text is "ProjectId".
        /// </summary>
        internal const string projjectIdLbl = "ProjectId";
        internal const string corpScenarioIdLbl = "CorpScenarioId";
        /// <summary>
        /// Its text starts with a lowercase letter, while the other fifteen labels here start
        /// uppercase, so code that matches on these strings must use this exact text.
        /// </summary>
        internal const string caseIdLbl = "caseId";
        internal const string sumPlotLbl = "SumPlot";
        internal const string volumeInterestLbl = "VolumeInterest";
        internal const string volumeGatherLbl = "VolumeGather";
        internal const string includeTestDataLbl = "IncludeTestData";
        internal const string economicLifeLbl = "EconomicLife";
        internal const string caseLifeLbl = "CaseLife";
        internal const string debugModeLbl = "DebugMode";
        internal const string NormalizeOnLbl = "NormalizeOn";
        internal const string BeginNormalizationLbl = "BeginNormalization";
        internal const string UseBlendedOwnershipLbl = "UseBlendedOwnership";
        internal const string CasesCanDieBeforeTheGELLbl = "CasesCanDieBeforeTheGEL";
        internal const string SumDailyLbl = "SumDaily";
        internal const string BoeAllocationsLbl = "BoeAllocations";
    }
}
