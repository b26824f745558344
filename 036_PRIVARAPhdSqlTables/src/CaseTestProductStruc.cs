/*
 * Holds a case test product row as a value type: its ids, product and zone labels, three unit id
 * and label pairs, a Status and a NextInsertedId. Clear resets the ids and the unit pairs, using
 * -1 for the product and unit ids. A default-constructed struct has them all at 0 until Clear
 * runs. Equality and the operators compare ids only, while ordering uses NextInsertedId and then
 * the product id.
 */
namespace PRIVARA.PhdSql.Tables {
    using System;
    using System.Collections.Generic;
    using PRIVARA.Common;

    public struct CaseTestProductStruc : IEquatable<CaseTestProductStruc>, IComparer<CaseTestProductStruc>, IComparable<CaseTestProductStruc> {

        public Int32 CaseTestProductId { get; set; }
        public Int32 CorpProductId { get; set; }
        public Int32 CompletionId { get; set; }

        public String ProductLabel { get; set; }
        public String ZoneLabel { get; set; }

        public Int32 NUnitId { get; set; }
        public String NUnitLabel { get; set; }

        public Int32 DUnitId { get; set; }
        public String DUnitLabel { get; set; }

        public Int32 BaseUnitId { get; set; }
        public String BaseUnitLabel { get; set; }

        public RecordStatus Status { get; set; }
        public Int32 NextInsertedId { get; set; }

        public void Clear() {
            CaseTestProductId = -1;
            CorpProductId = 0;
            CompletionId = 0;
            NextInsertedId = 0;

            NUnitId = -1;
            NUnitLabel = String.Empty;

            DUnitId = -1;
            DUnitLabel = String.Empty;

            BaseUnitId = -1;
            BaseUnitLabel = String.Empty;

            Status = RecordStatus.Clean;
        }

        public override Boolean Equals(Object struc) {
            // Unboxing throws for null or for a boxed value of another type.
            return Equals((CaseTestProductStruc)struc);
        }

        public static Boolean operator ==(
            CaseTestProductStruc leftSide,
            CaseTestProductStruc rightSide) {

            return leftSide.Equals(rightSide);
        }

        public static Boolean operator !=(
             CaseTestProductStruc leftSide,
             CaseTestProductStruc rightSide) {

            return !leftSide.Equals(rightSide);
        }

        public override String ToString() {
            return String.Empty;
        }

        public override Int32 GetHashCode() {
            return base.GetHashCode();
        }

        public Boolean Equals(CaseTestProductStruc struc) {
            Boolean returnValue = true;
            // Only the three ids decide equality, so labels, unit fields, Status and
            // NextInsertedId may differ between equal values.
            if (CaseTestProductId != struc.CaseTestProductId) {
                return false;
            }
            if (CorpProductId != struc.CorpProductId) {
                return false;
            }
            if (CompletionId != struc.CompletionId) {
                return false;
            }

            return returnValue;
        }

        public int CompareTo(CaseTestProductStruc ls) {
            return Compare(this, ls);
        }

        public int Compare(
            CaseTestProductStruc ls,
            CaseTestProductStruc rs) {

            Int32 returnValue = 0;

            // NextInsertedId orders first and the product id breaks ties. With both NextInsertedId
            // at 0 and ids -1 and 4 the result is -1, so a cleared entry sorts ahead of one with
            // id 4.
            returnValue = ls.NextInsertedId.CompareTo(rs.NextInsertedId);

            if (returnValue == 0) {
                returnValue = ls.CaseTestProductId.CompareTo(rs.CaseTestProductId);
            }
            return returnValue;
        }

    }

}
