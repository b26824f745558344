/*
 * Five values numbered 0 to 4 in declaration order; the default 0 is classesRoot.
 */
namespace PRIVARA.PhdSql.Tables.Base
{
    public enum regEnum
    {
        classesRoot = 0,
        currentUser,
        localMacine,
        users,
        currentConfig
    };
}
