/*
 * Holds one special-table entry tied to a report by ReportNamesId, with flags for whether it is
 * assigned and required. Equality and the hash both use the id, ReportNamesId and Label, so equal
 * records hash alike. The == and != operators route through the typed Equals, and sorting compares
 * Label.
 */
using System;
using System.Collections.Generic;

namespace PRIVARA.PhdSql.Tables.Rpt
{
    public class ReportSpecialTablesStruc : IEquatable<ReportSpecialTablesStruc>, IComparer<ReportSpecialTablesStruc>, IComparable<ReportSpecialTablesStruc>
    {
        public int ReportSpecialTablesId { get; set; }
        public int ReportNamesId { get; set; }
        public string Label { get; set; }
        public bool IsAssigned { get; set; }
        public bool IsRequired { get; set; }
        public Common.RecordStatus Status { get; set; }

        /// <summary>
        /// Clear leaves IsAssigned and IsRequired unchanged, and no constructor calls it, so a new
        /// instance starts with an id of 0 and the default Status.
        /// </summary>
        public void Clear()
        {
            ReportSpecialTablesId = -1;
            ReportNamesId = 0;
            Label = string.Empty;
            Status = Common.RecordStatus.Insert;
        }

        /// <summary>
        /// The direct cast throws for other types, and a null argument reaches the typed Equals,
        /// which dereferences it.
        /// </summary>
        public override bool Equals(object struc) { return Equals((ReportSpecialTablesStruc)struc); }

        public static bool operator ==(ReportSpecialTablesStruc leftSide, ReportSpecialTablesStruc rightSide)
        {
            if (ReferenceEquals(leftSide, rightSide)) { return true; }
            if (((object)leftSide == null) || ((object)rightSide == null)) { return false; }
            return leftSide.Equals(rightSide);
        }
        public static bool operator !=(ReportSpecialTablesStruc leftSide, ReportSpecialTablesStruc rightSide)
        {
            return !(leftSide == rightSide);
        }

        public override string ToString()
        {
            return "";
        }
        /// <summary>
        /// For example, id 1, ReportNamesId 2 and a null Label give 17*31+1=528, then
        /// 528*31+2=16370, then 16370*31+0=507470.
        /// </summary>
        public override int GetHashCode()
        {
            // unchecked lets the multiply-add wrap on overflow instead of throwing under checked
            // arithmetic.
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + ReportSpecialTablesId;
                hash = hash * 31 + ReportNamesId;
                hash = hash * 31 + (Label == null ? 0 : Label.GetHashCode());
                return hash;
            }
        }

        public bool Equals(ReportSpecialTablesStruc struc)
        {
            bool isEqual = true;
            if (ReportSpecialTablesId != struc.ReportSpecialTablesId) { return false; }
            if (ReportNamesId != struc.ReportNamesId) { return false; }
            // The Label comparison is ordinal and case-sensitive, unlike the culture-aware
            // ordering in Compare.
            if (Label != struc.Label) { return false; }
            return isEqual;
        }
        public int CompareTo(ReportSpecialTablesStruc ls) { return Compare(this, ls); }

        public int Compare(ReportSpecialTablesStruc ls, ReportSpecialTablesStruc rs)
        {
            // The comparison is culture-sensitive and case-aware. A null Label on the left side
            // throws, while a null on the right sorts first.
            return ls.Label.CompareTo(rs.Label);
        }
    }
}
