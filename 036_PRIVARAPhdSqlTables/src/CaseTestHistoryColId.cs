/*
 * Numbers seven test history fields 0 to 6; testDate is 3.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum CaseTestHistoryColId
    {
        caseTestHistoryId,
        caseTestProductId,
        sourceCaseId,
        testDate,
        testValue,
        ProductLabel,
        ZoneLabel
    }
}
