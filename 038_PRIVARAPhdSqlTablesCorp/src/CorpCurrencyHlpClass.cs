namespace PRIVARA.PhdSql.Tables.Corp
{
    using PRIVARA.EventManager;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;
    using PRIVARA.PhdSql.TableSearchClasses;

    /// <summary>
    /// Column ids of the company currency table.
    /// </summary>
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

    /// <summary>
    /// Change event kinds for the currency list.
    /// </summary>
    public enum CorpCurrencyEvEnum
    {
        CorpCurrencyListAdded,
        CorpCurrencyListChanged,
        CorpCurrencyListDeleted
    }
}
