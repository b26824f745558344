/*
 * Numbers eight fields 0 to 7; ProjectionBasis and HistoryBasis are 6 and 7.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum CseQualifierProductColId
    {
        cseQualifierProductId,
        caseProjectionQualifierId,
        caseProductId,
        caseBasisId,
        evaluationOrder,
        lockMajorEUR,
        ProjectionBasis,
        HistoryBasis
    }
}
