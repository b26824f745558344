/*
 * Numbers five view fields 0 to 4; editorXml is 4.
 */
namespace PRIVARA.PhdSql.Tables
{
    enum CustomViewColId
    {
        customViewId,
        layoutId,
        label,
        queryStr,
        editorXml
    }
}
