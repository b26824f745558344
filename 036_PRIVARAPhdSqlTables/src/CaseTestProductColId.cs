/*
 * Numbers five test product fields 0 to 4; ZoneLabel is 4.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum CaseTestProductColId
    {
        caseTestProductId,
        corpProductId,
        caseZoneId,
        ProductLabel,
        ZoneLabel
    }
}
