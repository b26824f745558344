/*
 * Event values for qualifier list additions, changes and deletions, numbered 0, 1 and 2.
 */
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
    public enum CorpQualifierEvEnum
    {
        CorpQualifierListAdded,
        CorpQualifierListChanged,
        CorpQualifierListDeleted
    }
}
