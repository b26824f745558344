/*
 * None is 0, and Active, Inactive and P_A take 1 to 3.
 */
using System;
namespace PRIVARA.Common
{
  [Serializable]
  public enum WellboreStatusEnum : int
  {
     None = 0,
     Active = 1,
     Inactive = 2,
     P_A = 3
  }
}
