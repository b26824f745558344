/*
 * Numbers eight base column fields 0 to 7 in declaration order; reordering renumbers them.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum BaseColumnsColId
    {
        baseColumnId,
        baseQueryId,
        baseTableId,
        sequence,
        label,
        displayLabel,
        dataType,
        editStatus
    }
}
