/*
 * HasPermission is 0, so a value that was never set reads as HasPermission.
 */
using System;
namespace PRIVARA.Common
{
  [Serializable]
  public enum dbCreateErrorEnum : int
  {
    HasPermission = 0,
    ClrNotEnabled = 1,
    CreateDbPermission = 2,
    AlterDbPermission = 3,
    TableCreate = 4
  }
}
