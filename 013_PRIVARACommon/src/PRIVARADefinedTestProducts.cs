/*
 * Names only the values 25 and 33, so ints between them cast to unnamed values.
 */
using System;
namespace PRIVARA.Common
{
  [Serializable]
  public enum PRIVARADefinedTestProducts : int
  {
     First = 25,
     Last  = 33
  }
}
