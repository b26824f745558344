/*
 * Declares a four-member currency-prefix column enum, numbered 0 to 3, and three event values for
 * currency-prefix list additions, changes and deletions.
 */
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
    internal enum CorpCurrencyPrefixColId
    {
        prefix,
        factor,
        doNotDelete,
        currentDefault
    }

    public enum CorpCurrencyPrefixEvEnum
    {
        CorpCurrencyPrefixListAdded,
        CorpCurrencyPrefixListChanged,
        CorpCurrencyPrefixListDeleted
    }
}
