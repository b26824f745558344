using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables.Corp
{
    /// <summary>
    /// Used to sort a list by product label.
    /// </summary>
    public class SortProductByLabel : IComparer<CorpProductStruc>
    {
        public int Compare(CorpProductStruc ls, CorpProductStruc rs)
        {
            // Case-sensitive and culture-aware, unlike the case-insensitive label comparers used
            // for units and product types.
            return String.Compare(ls.Label, rs.Label, false);
        }
    }
}
