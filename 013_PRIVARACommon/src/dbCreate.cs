/*
 * Four explicit states, from Missing 0 through DoNotCreate 3; Missing is the default value.
 */
using System;
namespace PRIVARA.Common
{
  [Serializable]
  public enum dbCreate : int
  {
     Missing = 0,
     Partial = 1,
     Present = 2,
     DoNotCreate = 3
  }
}
