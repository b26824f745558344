using System;
using System.Collections.Generic;
using System.Dynamic;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Orders AvailableFieldsCl entries by treeSortFld, with null sorting before any non-null
    /// entry.
    /// </summary>
    public class AvaliableFieldsComparer : IComparer<AvailableFieldsCl>
    {
        public int Compare(AvailableFieldsCl x, AvailableFieldsCl y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    // If x is null and y is null, they're equal.
                    return 0;
                }
                // If x is null and y is not null, y is greater.
                return -1;
            }
            // If x is not null...
            if (y == null)
            // ...and y is null, x is greater.
                return 1;
            return x.treeSortFld.CompareTo(y.treeSortFld);
        }
    }
}
