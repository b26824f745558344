/*
 * Declares a seven-member bitmap column enum, numbered 0 to 6 by position, and three bitmap-list
 * event values for added, changed and deleted entries.
 */
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
    internal enum CorpBitmapsColId
    {
        corpBitMapId,
        label,
        numberBytes,
        image,
        align,
        typeOf,
        defaultOutPath
    }

    public enum CorpBitmapsEvEnum
    {
        CorpBitmapsListAdded,
        CorpBitmapsListChanged,
        CorpBitmapsListDeleted
    }
}
