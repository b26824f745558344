/*
 * Kinds of command-line nodes; parsing and fillFromRegistry both set param.
 */
namespace PRIVARA.ReportUtility
{
  public enum nodeTypeEnum
  {
    root      = 1,
    param     = 2,
    infoOnly  = 3
  }
}
