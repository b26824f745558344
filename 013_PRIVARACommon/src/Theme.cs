/*
 * Default is 0, so a Theme field that was never set reads as Default.
 */
using System;
namespace PRIVARA.Common
{
  [Serializable]
  public enum Theme : int
  {
     Default     = 0,
     Blue        = 1,
     Gamer       = 2,
     HighContrast= 3,
     Custom      = 4
  }
}
