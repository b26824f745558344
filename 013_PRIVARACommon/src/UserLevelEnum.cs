/*
 * Standard is 0, so a UserLevelEnum field that was never set reads as Standard.
 */
using System;
namespace PRIVARA.Common
{
  [Serializable]
  public enum UserLevelEnum : int
  {
     Standard = 0,
     Elevated = 1
  }
}
