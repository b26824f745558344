/*
 * Two comparers put NoSkipInfoStruct values in ascending order, one by endDate, one by endCum;
 * equal keys give 0.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Collections.Generic;

namespace PRIVARA.Graphics
{
    #region NoSkip Comparers
    class NoSkipDateComparer : IComparer<NoSkipInfoStruct>
    {
        /// <summary>
        /// Explicit implementation: Compare is reachable only through an
        /// IComparer&lt;NoSkipInfoStruct&gt; reference.
        /// </summary>
        int IComparer<NoSkipInfoStruct>.Compare(NoSkipInfoStruct nsis1, NoSkipInfoStruct nsis2)
        {
            if (nsis1.endDate > nsis2.endDate) return 1;
            if (nsis1.endDate < nsis2.endDate) return -1;
            else return 0;
        }
    }

    class NoSkipComparerCums : IComparer<NoSkipInfoStruct>
    {
        int IComparer<NoSkipInfoStruct>.Compare(NoSkipInfoStruct nsis1, NoSkipInfoStruct nsis2)
        {
            // Larger endCum returns 1, so larger values sort later.
            if (nsis1.endCum > nsis2.endCum) return 1;
            if (nsis1.endCum < nsis2.endCum) return -1;
            else return 0;
        }
    }
    #endregion
}
