/*
 * Four members valued 0 to 3, and phdUsers is the default value.
 */
using System;
namespace PRIVARA.Common
{
  [Serializable]
  public enum supportDbEnum : int
  {
    phdUsers = 0,
    phdRules = 1,
    phdDefaults = 2,
    phdReports = 3
  }
}
