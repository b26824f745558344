/*
 * Holds one test history entry as a value type with auto-properties and gives it equality and
 * ordering. Clear fills in reset values and takes the date from CurrentUser.DefaultDate. A
 * default-constructed struct has every field zero or null until Clear is called. Equality looks
 * only at the ids, date and value, and ordering runs by date, then by history id.
 */
namespace PRIVARA.PhdSql.Tables {
    using System;
    using System.Collections.Generic;
    using PRIVARA.Common;

    public struct CaseTestHistoryStruc : IEquatable<CaseTestHistoryStruc>, IComparer<CaseTestHistoryStruc>, IComparable<CaseTestHistoryStruc> {

        public int CaseTestHistoryId { get; set; }
        public int CaseTestProductId { get; set; }
        public int SourceCaseId { get; set; }
        public DateTime TestDate { get; set; }
        public TimeSpan TestTime { get; set; }

        public double TestValue { get; set; }
        public string ProductLabel { get; set; }
        public string ZoneLabel { get; set; }
        public RecordStatus Status { get; set; }

        public void Clear() {
            CaseTestHistoryId = -1;
            CaseTestProductId = 0;
            SourceCaseId = 0;
            TestDate = CurrentUser.DefaultDate;
            TestValue = 0.0;
            ProductLabel = String.Empty;
            ZoneLabel = String.Empty;
            Status = RecordStatus.Clean;
        }

        public override Boolean Equals(Object struc) {
            // Unboxing throws NullReferenceException for null and InvalidCastException for any
            // other type.
            return Equals((CaseTestHistoryStruc)struc);
        }

        public static Boolean operator ==(
            CaseTestHistoryStruc leftSide,
            CaseTestHistoryStruc rightSide) {

            // Both operators only forward to the typed Equals, since a struct operand can never be
            // null.
            return leftSide.Equals(rightSide);
        }

        public static Boolean operator !=(
            CaseTestHistoryStruc leftSide,
            CaseTestHistoryStruc rightSide) {

            return !leftSide.Equals(rightSide);
        }

        public override String ToString() {
            return String.Empty;
        }

        public override Int32 GetHashCode() {
            return base.GetHashCode();
        }

        public Boolean Equals(CaseTestHistoryStruc struc) {
            Boolean returnValue = true;
            // TestTime, ProductLabel, ZoneLabel and Status are not compared, so entries that
            // differ only in those are equal.
            if (CaseTestHistoryId != struc.CaseTestHistoryId) {
                return false;
            }
            if (CaseTestProductId != struc.CaseTestProductId) {
                return false;
            }
            if (SourceCaseId != struc.SourceCaseId) {
                return false;
            }
            if (TestDate != struc.TestDate) {
                return false;
            }
            if (TestValue != struc.TestValue) {
                return false;
            }

            return returnValue;
        }

        public int CompareTo(CaseTestHistoryStruc ls) {
            return Compare(this, ls);
        }

        public int Compare(
            CaseTestHistoryStruc ls,
            CaseTestHistoryStruc rs) {

            Int32 returnValue = 0;

            // Dates decide first, and the history id only settles equal dates. For the same date
            // with ids 5 and 9 the result is -1, while a later left date returns 1 whatever the
            // ids are.
            if (ls.TestDate > rs.TestDate) {
                return 1;
            }

            if (returnValue == 0) {
                returnValue = ls.CaseTestHistoryId.CompareTo(rs.CaseTestHistoryId);
            }

            if (ls.TestDate < rs.TestDate) {
                return -1;
            }
            return returnValue;
        }

    }

}
