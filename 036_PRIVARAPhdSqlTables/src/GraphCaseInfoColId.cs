/*
 * Numbers thirty-six graph case fields 0 to 35 in declaration order: caseCaseId is 0, uPerf 27,
 * lPerf 28 and pDPCat 35. Inserting a member renumbers every member that follows it.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum GraphCaseInfoColId
    {
        caseCaseId,
        location,
        county,
        baseCaseId,
        caseType,
        caseTypeLabel,
        recompletionDate,
        label,
        operatorName,
        country,
        stateCC,
        field,
        reservoir,
        rsvClassLabel,
        rsvCatLabel,
        well,
        wellType,
        projectLabel,
        totalDepth,
        oilGather,
        gasGather,
        excludeSum,
        startDate,
        majorPhase,
        minorPhase,
        majorLabel,
        minorLabel,
        uPerf,
        lPerf,
        reportMDollarFactor,
        groupLinkStr,
        currencyCode,
        symbol,
        prefix,
        factor,
        pDPCat
    }
}
