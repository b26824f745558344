/*
 * Defines three list event codes, numbered 0 to 2: added, changed, deleted.
 */
namespace PRIVARA.PhdSql.Tables
{
    public enum CaseGeneralPurposeEvEnum
    {
        CaseGeneralPurposeListAdded,
        CaseGeneralPurposeListChanged,
        CaseGeneralPurposeListDeleted
    }
}
