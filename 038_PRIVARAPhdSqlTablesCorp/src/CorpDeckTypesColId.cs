/*
 * Names eight deck-type columns as enum members numbered 0 to 7 in declaration order, so a new
 * member added at the end keeps the existing numbers.
 */
namespace PRIVARA.PhdSql.Tables.Corp
{
    using PRIVARA.Common;
    using PRIVARA.EventManager;
    using PRIVARA.PhdSql.Framework.Dal;
    using PRIVARA.PhdSql.Tables.Base;

    internal enum CorpDeckTypesColId
    {
        deckTypesId, 
        corpQualifierTypeId, 
        displayLabel, 
        abbr, 
        label, 
        doNotDelete, 
        ProductLabel, 
        ZoneLabel
    }
}
