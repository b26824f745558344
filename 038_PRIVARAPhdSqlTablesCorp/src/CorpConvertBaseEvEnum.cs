/*
 * Event values for convert-base list additions, changes and deletions, numbered 0, 1 and 2.
 */
namespace PRIVARA.PhdSql.Tables.Corp
{
    using PRIVARA.EventManager;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;


    public enum CorpConvertBaseEvEnum
    {
        CorpConvertBaseListAdded,
        CorpConvertBaseListChanged,
        CorpConvertBaseListDeleted
    }
}
