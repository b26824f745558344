/*
 * Holds one row that joins qualifier-type, deck-type, model-deck and segment values with a
 * RecordStatus flag, and supplies equality operators and an ordering. Sorting goes only by
 * CorpQualifierTypeId, so rows that share a qualifier type tie with each other whatever their
 * other fields hold.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
    public class CorpModelsStruc : IEquatable<CorpModelsStruc>, IComparer<CorpModelsStruc>, IComparable<CorpModelsStruc>
    {
        public Int32 CorpQualifierTypeId { set; get; }
        public String QtLabel { set; get; }
        public Boolean DoNotDelete { set; get; }
        public Int32 CorpDeckTypesId { set; get; }
        public String DtLabel { set; get; }
        public String Abbr { set; get; }
        public Int32 ModelDeckId { set; get; }
        public String MdLabel { set; get; }
        public Double CapValue { set; get; }
        public Boolean DoNotApplyCap { set; get; }
        public Int32 ModelDeckSegmentId { set; get; }
        public Int32 Sequence { set; get; }
        public Double SegmentValue { set; get; }
        public Double CustomInterest { set; get; }
        public Int32 Length { set; get; }
        public DateTime StartDate { set; get; }
        public RecordStatus Status { set; get; }
        public void Clear()
        {
            Status = RecordStatus.Clean;
        }

        public override bool Equals(Object struc)
        {
            // The direct cast throws InvalidCastException when the argument is of another type.
            return this.Equals((CorpModelsStruc)struc);
        }
        public static bool operator ==(CorpModelsStruc leftSide, CorpModelsStruc rightSide)
        {
            // The same instance, or two nulls, counts as equal. A single null makes the result
            // false without calling Equals.
            if (object.ReferenceEquals(leftSide, rightSide)) return true;
            if ((object)leftSide == null || (object)rightSide == null) return false;

            return (leftSide.Equals(rightSide));
        }
        public static bool operator !=(CorpModelsStruc leftSide, CorpModelsStruc rightSide)
        {
            // Defined as the negation of ==, so the two operators always agree.
            return !(leftSide == rightSide);
        }
        public override string ToString()
        {
            return "";
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public bool Equals(CorpModelsStruc struc)
        {
            Boolean ret = true;
            return ret;
        }

        public int CompareTo(CorpModelsStruc ls)
        {
            return Compare(this, ls);
        }

        public int Compare(CorpModelsStruc ls, CorpModelsStruc rs)
        {
            // Both arguments must be non-null. Example: a row with CorpQualifierTypeId 4 sorts
            // before one with 7, and two rows with 4 compare as 0.
            return ls.CorpQualifierTypeId.CompareTo(rs.CorpQualifierTypeId);
        }
    }
}
