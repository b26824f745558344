using System;

namespace PRIVARA.PhdSql.CaseList.ReportGroups
{
    /// <summary>
    /// Sorting orders the elements by index only; the id and label play no part.
    /// </summary>
    public class RptGroupSortElement : IComparable<RptGroupSortElement>
    {
        public int ReportGroupId { get; set; }
		public string Label { get; set; }
		public int index; // used for sort replacement in element index.  Use temperary value.

		public int CompareTo(RptGroupSortElement struc)
		{
			 return this.index.CompareTo(struc.index);
		}
    }
}
