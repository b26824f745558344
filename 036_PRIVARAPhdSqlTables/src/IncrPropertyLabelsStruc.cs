/*
 * Holds a label for an incremental property, with its id, its property type and a RecordStatus
 * flag. Equality and the hash both use only the id and the label, so two records that differ only
 * in PropertyType are equal and hash alike. Ordering uses the id.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
    public class IncrPropertyLabelsStruc : IEquatable<IncrPropertyLabelsStruc>, IComparer<IncrPropertyLabelsStruc>, IComparable<IncrPropertyLabelsStruc>
    {
        public Int32 IncrPropertyLabelId { set; get; }
        public String Label { set; get; }
        /// <summary>
        /// Only code in the same assembly can assign PropertyType. Other code can only read it.
        /// </summary>
        public IncrementalPropertyEnum PropertyType { internal set; get; }
        public RecordStatus Status { set; get; }
        public void Clear()
        {
            this.IncrPropertyLabelId = -1;
            this.Label = String.Empty;
            // A cleared record has id -1, an empty label and property type None.
            this.PropertyType = IncrementalPropertyEnum.None;

            this.Status = RecordStatus.Clean;
        }

        public override bool Equals(Object struc)
        {
            // The argument must be a non-null IncrPropertyLabelsStruc, because the cast throws for
            // other types.
            return this.Equals((IncrPropertyLabelsStruc)struc);
        }
        public static bool operator ==(IncrPropertyLabelsStruc leftSide, IncrPropertyLabelsStruc rightSide)
        {
            // The reference test first treats two nulls as equal. A single null returns false.
            if (object.ReferenceEquals(leftSide, rightSide)) return true;
            if ((object)leftSide == null || (object)rightSide == null) return false;

            return (leftSide.Equals(rightSide));
        }
        public static bool operator !=(IncrPropertyLabelsStruc leftSide, IncrPropertyLabelsStruc rightSide)
        {
            return !(leftSide == rightSide);
        }
        public override string ToString()
        {
            return "";
        }

        public override int GetHashCode()
        {
            // Int32.GetHashCode returns the value itself, which is XORed with the label's hash.
            // Example: id 5 with a null Label hashes to 5.
            return this.IncrPropertyLabelId.GetHashCode() ^ (this.Label == null ? 0 : this.Label.GetHashCode());
        }

        public bool Equals(IncrPropertyLabelsStruc struc)
        {
            Boolean ret = true;

            // The argument must not be null. Label compares by ordinal value and case.
            if (this.IncrPropertyLabelId != struc.IncrPropertyLabelId) return false;
            if (this.Label != struc.Label) return false;

            return ret;
        }

        public int CompareTo(IncrPropertyLabelsStruc ls)
        {
            return Compare(this, ls);
        }

        public int Compare(IncrPropertyLabelsStruc ls, IncrPropertyLabelsStruc rs)
        {
            Int32 result = 0;

            if (result == 0)
            {
                // Example: id 3 sorts before id 10. The label does not affect the order.
                result = ls.IncrPropertyLabelId.CompareTo(rs.IncrPropertyLabelId);
            }

            return result;
        }
    }
}
