/*
 * Names eight rsv-category columns as enum members, numbered 0 to 7 in declaration order.
 */
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;


namespace PRIVARA.PhdSql.Tables.Corp
{
    internal enum CorpRsvCategoryColId
    {
        rsvCategoryId,
        categoryId,
        label,
        abbr,
        rsvCatSortNumber,
        doNotDelete,
        defaltSubCategory,
        categoryLabel
    }
}
