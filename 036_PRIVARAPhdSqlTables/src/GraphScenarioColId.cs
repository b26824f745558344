/*
 * GraphScenarioListClass.fillWorkStruct reads Load_Scenarios columns by these numbers, 0 to 11, so
 * the order must match that result set.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum GraphScenarioColId
    {
        graphScenarioId,
        caseCaseId,
        graphId,
        corpScenarioId,
        corpQualifierId,
        isBaseCaseProj,
        currentScenarioId,
        label,
        abbr,
        qLabel,
        qAbbr,
        hasData
    }
}
