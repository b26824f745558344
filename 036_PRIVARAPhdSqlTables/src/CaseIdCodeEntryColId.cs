/*
 * Numbers ten fields 0 to 9; dateValue, doubleValue and stringValue are 3, 4 and 5.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum CaseIdCodeEntryColId
    {
        caseIdCodeEntryId,
        caseCaseId,
        corpIdCodeId,
        dateValue,
        doubleValue,
        stringValue,
        hasValue,
        corpIdCodeType,
        corpIdCodeLabel,
        groupLabel
    }
}
