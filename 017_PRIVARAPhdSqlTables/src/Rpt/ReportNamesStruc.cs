/*
 * Holds one report definition with its labels, XML bytes, output options and graph list, plus a
 * Status that starts as Insert. Clear sets the defaults, and the constructor calls it. Equality
 * compares a subset of fields, and the == and != operators route through it. Sorting runs by
 * GroupLabel, then Label, without regard to case.
 */
using System;
using System.Collections.Generic;

namespace PRIVARA.PhdSql.Tables.Rpt
{
    public class ReportNamesStruc : IEquatable<ReportNamesStruc>, IComparer<ReportNamesStruc>, IComparable<ReportNamesStruc>
    {
        /// <summary>
        /// These are backing fields because the NumberMonths setter checks its value against
        /// NumberYears.
        /// </summary>
        private int numberYears;
        private int numberMonths;

        public int ReportNamesId { get; set; }
        public string GroupLabel { get; set; }
        public string Label { get; set; }
        public string ReportName { get; set; }
        public byte[] ReportsXml { get; set; }
        public string ReportType { get; set; }
        public bool EcoOutput { get; set; }
        public int NumberYears { get { return numberYears; } set { numberYears = value; } }
        public int NumberMonths
        {
            get { return numberMonths; }
            set
            {
                // The check applies only while NumberYears is positive, so set NumberYears first.
                // For example, with 3 years a value of 5 months throws, but with 0 years any value
                // is accepted.
                if (value > NumberYears && NumberYears > 0) { throw new Exception("The number of years to print monthly data cannot be larger than the the number of years to print."); }
                numberMonths = value;
            }
        }
        public string hashCode { get; set; }
        public bool DoNotDelete { get; set; }
        public bool InTestMode { get; set; }
        public bool ShowGraphs { get; set; }
        public bool AllowGraphs { get; set; }
        public int AllowMultiScenario { get; set; }
        public List<ReportStructGraphs> ReportGraphs;
        public Common.RecordStatus Status { get; set; }

        /// <summary>
        /// Running Clear here gives every new instance an id of -1, Insert status and a non-null
        /// ReportGraphs list.
        /// </summary>
        public ReportNamesStruc()
        {
            Clear();
        }

        /// <summary>
        /// Clear does not reset ReportName, NumberYears, NumberMonths or InTestMode, so those keep
        /// their earlier values.
        /// </summary>
        public void Clear()
        {
            ReportNamesId = -1;
            GroupLabel = string.Empty;
            Label = string.Empty;
            ReportsXml = null;
            ReportType = string.Empty;
            EcoOutput = false;
            DoNotDelete = false;
            hashCode = string.Empty;
            ShowGraphs = false;
            AllowGraphs = false;
            AllowMultiScenario = 0;
            // The existing list is emptied rather than replaced, so code that holds a reference to
            // it sees the list cleared.
            if (ReportGraphs == null) { ReportGraphs = new List<ReportStructGraphs>(); }
            else { ReportGraphs.Clear(); }

            Status = Common.RecordStatus.Insert;
        }

        /// <summary>
        /// A null argument, or an object of any other type, yields false without reaching the typed
        /// Equals.
        /// </summary>
        public override bool Equals(object struc) { ReportNamesStruc other = struc as ReportNamesStruc; return (object)other != null && Equals(other); }

        /// <summary>
        /// Two nulls, or the same instance, count as equal; a single null never does.
        /// </summary>
        public static bool operator ==(ReportNamesStruc leftSide, ReportNamesStruc rightSide)
        {
            if (ReferenceEquals(leftSide, rightSide)) { return true; }
            if (((object)leftSide == null) || ((object)rightSide == null)) { return false; }
            return leftSide.Equals(rightSide);
        }
        public static bool operator !=(ReportNamesStruc leftSide, ReportNamesStruc rightSide)
        {
            return !(leftSide == rightSide);
        }

        public override string ToString()
        {
            return "";
        }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Only the id, the two labels, ReportsXml, DoNotDelete and hashCode are compared. Labels
        /// use ordinal, case-sensitive ==, and ReportsXml is compared by array reference, not by
        /// byte content.
        /// </summary>
        public bool Equals(ReportNamesStruc struc)
        {
            bool isEqual = true;
            if (ReportNamesId != struc.ReportNamesId) {return false;}
            if (GroupLabel != struc.GroupLabel) { return false; }
            if (Label != struc.Label) { return false; }
            if (ReportsXml != struc.ReportsXml) { return false; }
            if (DoNotDelete != struc.DoNotDelete) { return false; }
            // hashCode alone is compared without regard to case, so "ab" and "AB" match.
            if (string.Compare(hashCode, struc.hashCode, true) != 0) { return false; }
            return isEqual;
        }
        public int CompareTo(ReportNamesStruc ls) {return Compare(this, ls);}

        /// <summary>
        /// Label only breaks ties within the same GroupLabel: ("A","z") sorts before ("b","a")
        /// because "A" precedes "b" ignoring case.
        /// </summary>
        public int Compare(ReportNamesStruc ls, ReportNamesStruc rs)
        {
            int retval = string.Compare(ls.GroupLabel, rs.GroupLabel, true);
            if (retval == 0) { retval = string.Compare(ls.Label, rs.Label, true); }
            return retval;
        }
    }
}
