/*
 * Named command-line value ordered by node name only, ignoring case, so a probe holding just a
 * name finds it by binary search.
 */
using System;

namespace PRIVARA.ReportUtility
{
  public class cmdLineElement : IComparable<cmdLineElement> 
  {
    public string node { get; set; }
    public nodeTypeEnum nodeType { get; set; }
    public string nodeValue { get; set; }

    public int CompareTo(cmdLineElement struc)
    {
      return string.Compare(this.node, struc.node, true);
    }
  }
}
