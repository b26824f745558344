/*
 * Numbers five deck type fields 0 to 4; doNotDelete is 4.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum DeckTypesColId
    {
        deckTypesId,
        displayLabel,
        label,
        corpQualifierTypeId,
        doNotDelete
    }
}
