/*
 * Values start at 1, so the default value 0 has no member name.
 */
using System;
namespace PRIVARA.Common
{
  [Serializable]
  public enum VolumeInterestEnum : int
  {
     Net = 1,
     Gross = 2
  }
}
