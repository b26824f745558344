/*
 * Matches sys.databases recovery_model codes: 1 full, 2 bulk-logged, 3 simple.
 */
namespace PRIVARA.PhdSql.ManageDatabase
{
  public enum revoveryModelEnum
  {
    full = 1,
    bulk = 2,
    simple = 3
  } 

}
