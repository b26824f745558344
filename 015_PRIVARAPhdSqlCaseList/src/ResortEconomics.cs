/*
 * Declares a delegate type that takes no arguments and returns nothing.
 */
namespace PRIVARA.PhdSql.CaseList
{
    public delegate void ResortEconomics();
}
