/*
 * Holds one command title and value; instances order by cmdTitle, compared without regard to case.
 */
using System;

namespace PRIVARA.Common
{
    public class CmdArguments : IComparable<CmdArguments>
    {
        public string cmdTitle { get; set; }

        public string cmdValue { get; set; }

        public int CompareTo(CmdArguments ca)
        { 
            return string.Compare(cmdTitle, ca.cmdTitle, true);
        }
    }
}
