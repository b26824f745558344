/*
 * Numbers seven projection fields 0 to 6; qi is 3 and ZoneLabel 6.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum CaseProductProjectionColId
    {
        caseProductProjectionId,
        cseQualifierProductId,
        startDate,
        qi,
        beginCum,
        ProductLabel,
        ZoneLabel
    }
}
