/*
 * Numbers eleven fields 0 to 10; latitude is 1 here but 19 in CaseCasesColId.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum CaseGeneralPurposeColId
    {
        caseCaseId,
        latitude,
        longitude,
        location,
        gradient,
        tubingInnerDiameter,
        totalDepth,
        azimuth,
        gasGather,
        oilGather,
        area
    }
}
