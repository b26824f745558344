/*
 * Pairs a category id with a label; sorting and binary search order categories by label, ignoring
 * case.
 */
using System;

namespace gridEditUpdate
{
    public class InvestCategory : IComparable<InvestCategory>
    {
        public int CatId { get; set; }
        public string label { get; set; }

        public int CompareTo(InvestCategory struc)
        {
            return string.Compare(label, struc.label, true);
        }

    }
}
