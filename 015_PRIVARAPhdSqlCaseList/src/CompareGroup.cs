/*
 * Two comparers that order sort orders and filters by group label, trimmed of surrounding
 * whitespace first. A null GroupLabel throws.
 */
using System;
using System.Collections.Generic;

namespace PRIVARA.PhdSql.CaseList
{
    class CompareGroup : IComparer<SortOrderStruc>
    {
        public int Compare(SortOrderStruc ls, SortOrderStruc rs)
        {
            return (ls.GroupLabel.Trim().CompareTo(rs.GroupLabel.Trim()));
        }
    }

    class FilterCompareGroup : IComparer<FilterStruc>
    {
        public int Compare(FilterStruc ls, FilterStruc rs)
        {
            return (ls.GroupLabel.Trim().CompareTo(rs.GroupLabel.Trim()));
        }
    }
}
