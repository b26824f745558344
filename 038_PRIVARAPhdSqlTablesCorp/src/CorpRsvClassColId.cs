/*
 * Names seven rsv-class columns as enum members, numbered 0 to 6 in declaration order.
 */
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
    internal enum CorpRsvClassColId
    {
        rsvClassId,
        classificationId,
        abbr,
        label,
        rsvClassSortNumber,
        defaultType,
        classificationLabel
    }
}
