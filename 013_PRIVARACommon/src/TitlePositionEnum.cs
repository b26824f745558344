/*
 * Two members, Left 0 and Right 1, so the default value is Left.
 */
using System;
namespace PRIVARA.Common
{
  [Serializable]
  public enum TitlePositionEnum : int
  {
     Left  = 0,
     Right = 1
  }
}
