/*
 * Numbers five fields 0 to 4; recompletionOffset is 4.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum CaseProjectionQualifierColId
    {
        caseProjectionQualifierId,
        caseCaseId,
        corpQualifierId,
        projectionHasPrecedence,
        recompletionOffset
    }
}
