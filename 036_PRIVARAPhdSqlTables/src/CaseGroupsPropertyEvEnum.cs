/*
 * Three codes numbered 0 to 2, whose names begin GroupCaseProperty rather than the enum's name.
 */
namespace PRIVARA.PhdSql.Tables
{
    public enum CaseGroupsPropertyEvEnum
    {
        GroupCasePropertyListAdded,
        GroupCasePropertyListChanged,
        GroupCasePropertyListDeleted
    }
}
