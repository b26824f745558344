/*
 * None is -1, and the other members run from 0 to 4 explicitly.
 */
using System;
namespace PRIVARA.Common
{
  [Serializable]
  public enum StreamTypeEnum : int
  {
     None = -1,
     Base = 0,
     Shr  = 1,
     Rev  = 2,
     Exp  = 3,
     Tax  = 4
  }
}
