/*
 * Declares a six-member currency-exchange column enum, numbered 0 to 5 in declaration order, and
 * three event values for currency-exchange list additions, changes and deletions.
 */
namespace PRIVARA.PhdSql.Tables.Corp
{
    using PRIVARA.EventManager;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;

    internal enum CorpCurrencyExchangeColId
    {
        corpCurrencyExchangeId, 
        corpCurrencyId, 
        sequence, 
        numberOfMonths, 
        exchangeRate, 
        corpCurrencyCode
    }

    public enum CorpCurrencyExchangeEvEnum
    {
        CorpCurrencyExchangeListAdded,
        CorpCurrencyExchangeListChanged,
        CorpCurrencyExchangeListDeleted
    }
}
