/*
 * Numbers three fields 0 to 2; idCodeValue is 2.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum CorpIdCodeEntryColId
    {
        corpIdCodeEntryId,
        corpIdCodeId,
        idCodeValue
    }
}
