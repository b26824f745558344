/*
 * None is 0 and is the default; the three directions take 1 to 3.
 */
using System;
namespace PRIVARA.Common
{
  [Serializable]
  public enum WellHoleDirectionEnum : int
  {
     None = 0,
     Vertical = 1,
     Directional = 2,
     Horizontal = 3
  }
}
