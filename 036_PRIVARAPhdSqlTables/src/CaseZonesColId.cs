/*
 * Numbers nine zone fields 0 to 8; lPref is 4 and uPref 5.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum CaseZonesColId
    {
        caseZoneId,
        corpZoneId,
        caseCaseId,
        apiCode,
        lPref,
        uPref,
        zoneLabel,
        zoneAbbr,
        hasHistory
    }
}
