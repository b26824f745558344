/*
 * Numbers twenty-three case scenario fields 0 to 22 in declaration order; lifeOption is 13 and
 * EclDate 14, and the three parent members close the list at 20 to 22.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum CaseScenarioColId
    {
        caseScenarioId, 
        projProjectId,
        corpScenarioId,
        caseCaseId,
        deleted,
        modelPhaseConfigurationId,
        excludeSum,
        excludeVol,
        excludeCash,
        caseDiscountFactor,
        maxEcoYears,
        ecoStatus,
        caseAttributes,
        lifeOption,
        EclDate,
        killDateLinkId,
        startDateLinkId,
        ufdMaxEcoYears,
        ufdDiscountFactor,
        reportDate,
        parentCaseId,
        parentEclDate,
        parentEclStatus
    }
}
