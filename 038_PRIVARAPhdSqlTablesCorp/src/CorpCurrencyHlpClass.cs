/*
 * Names seven currency columns as enum members, numbered 0 to 6 in declaration order.
 */
namespace PRIVARA.PhdSql.Tables.Corp
{
    using PRIVARA.EventManager;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;

    internal enum CorpCurrencyColId
    {
        corpCurrencyId,
        prefix,
        label,
        startDate,
        corpDefault,
        currencyCode,
        symbol
    }
}
