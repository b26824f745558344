/*
 * Pairs a sort id with a label, and instances order by label with case ignored.
 */
using System;

namespace PRIVARA.PhdSql.CaseList
{
    public class CatsubCatStruc : IComparable<CatsubCatStruc>
    {
        public int SortId { get; internal set; }

        public string Label { get; internal set; }

        public int CompareTo(CatsubCatStruc struc)
        {
            return String.Compare(Label, struc.Label, true);
        }
    }
}
