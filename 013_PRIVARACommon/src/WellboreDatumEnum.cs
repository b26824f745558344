/*
 * None is 0, the value of a field that was never set; the two datums take 1 and 2.
 */
using System;
namespace PRIVARA.Common
{
  [Serializable]
  public enum WellboreDatumEnum : int
  {
     None = 0,
     Ground_Level = 1,
     Kelly_Bushing = 2
  }
}
