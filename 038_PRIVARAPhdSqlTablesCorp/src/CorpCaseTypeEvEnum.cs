/*
 * Event values for case-type list additions, changes and deletions, taking 0, 1 and 2.
 */
namespace PRIVARA.PhdSql.Tables.Corp
{
    using PRIVARA.EventManager;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;


    public enum CorpCaseTypeEvEnum
    {
        CorpCaseTypeListAdded,
        CorpCaseTypeListChanged,
        CorpCaseTypeListDeleted
    }
}
