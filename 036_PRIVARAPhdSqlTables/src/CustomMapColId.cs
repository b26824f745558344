/*
 * Numbers nine fields 0 to 8; sequnece is 2 and defaultValue 8.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum CustomMapColId
    {
        customMapId,
        layoutId,
        sequnece,
        label,
        srcTable,
        srcColumn,
        actionItemId,
        replace,
        defaultValue
    }
}
