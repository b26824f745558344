/*
 * Pairs six static position fields, each 0 until assigned because none has an initializer, with
 * six constant column labels. CaseCaseIdLbl and CorpProductIdLbl have no matching member in
 * CaseMonthlyProductionColId, which has caseProductId instead.
 */
namespace PRIVARA.PhdSql.Tables
{
    public static class CaseMonthlyProductionConst
    {
        internal static int CaseMonthlyProductionIdPos;
        internal static int CaseCaseIdPos;
        internal static int CorpProductIdPos;
        internal static int CorpScenarioIdPos;
        internal static int ProductionMonthPos;
        internal static int ProductionAmountPos;

        internal const string CaseMonthlyProductionIdLbl = "CaseMonthlyProductionId";
        internal const string CaseCaseIdLbl = "CaseCaseId";
        internal const string CorpProductIdLbl = "CorpProductId";
        internal const string CorpScenarioIdLbl = "CorpScenarioId";
        internal const string ProductionMonthLbl = "ProductionMonth";
        internal const string ProductionAmountLbl = "ProductionAmount";
    }
}
