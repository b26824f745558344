/*
 * Numbers five daily history fields 0 to 4; productionDay is 3.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum CaseDailyHistoryColId
    {
        caseDailyHistoryId,
        caseProductId,
        corpScenarioId,
        productionDay,
        productionValue
    }
}
