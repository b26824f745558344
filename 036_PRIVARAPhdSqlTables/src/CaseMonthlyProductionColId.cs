/*
 * Numbers five fields 0 to 4; productionMonth is 3 here, not 0.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum CaseMonthlyProductionColId
    {
        caseMonthlyProductionId,
        caseProductId,
        corpScenarioId,
        productionMonth,
        productionAmount
    }
}
