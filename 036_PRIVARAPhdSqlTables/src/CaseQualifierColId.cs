/*
 * Numbers five fields 0 to 4; qualifierHasData is 4.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum CaseQualifierColId
    {
        caseQualifierId,
        corpScenarioId,
        caseCaseId,
        corpQualifierTypeId,
        qualifierHasData
    }
}
