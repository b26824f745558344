/*
 * Numbers seven note fields 0 to 6; note, the last, is 6.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum CaseNotesColId
    {
        caseNotesId,
        caseCaseId,
        userId,
        noteDate,
        protectionLevel,
        noteType,
        note
    }
}
