/*
 * Names four investment-cat columns as enum members, numbered 0 to 3 in declaration order.
 */
namespace PRIVARA.PhdSql.Tables.Corp
{
    using PRIVARA.EventManager;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;

    internal enum CorpInvestmentCatColId
    {
        investmentCatId, 
        label, 
        doNotDelete, 
        runAfterEcl
    }
}
