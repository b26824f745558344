/*
 * Holds one action-item row with a RecordStatus flag, and gives it value equality, hashing and an
 * ordering so instances can be matched and sorted in collections. Clear restores the field
 * defaults and marks the record Clean. Equality and the hash use the same six data fields and
 * leave Status out, so a record stays equal to its copy whatever its status. Sorting goes by
 * ActType and then by Label, ignoring case.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
    public class ActionItemStruc : IEquatable<ActionItemStruc>, IComparer<ActionItemStruc>, IComparable<ActionItemStruc>
    {
        public Int32 ActionItemId { set; get; }
        public String Label { set; get; }
        public Int32 CodeId { set; get; }
        public String Description { set; get; }
        public Int32 ActType { set; get; }
        public Boolean CannedOnly { set; get; }
        public RecordStatus Status { set; get; }
        public void Clear()
        {
            // A cleared item gets -1 as its id, while the other numbers go to 0.
            this.ActionItemId = -1;
            this.Label = String.Empty;
            this.CodeId = 0;
            this.Description = String.Empty;
            this.ActType = 0;
            this.CannedOnly = false;

            this.Status = RecordStatus.Clean;
        }

        public override bool Equals(Object struc)
        {
            ActionItemStruc other = struc as ActionItemStruc;
            // The as cast yields null for a null argument or for any other type, so both cases
            // return false instead of throwing.
            return (object)other != null && this.Equals(other);
        }
        public static bool operator ==(ActionItemStruc leftSide, ActionItemStruc rightSide)
        {
            // ReferenceEquals makes two nulls, or one instance on both sides, equal before any
            // member is read. The next check keeps a single null from reaching Equals.
            if (object.ReferenceEquals(leftSide, rightSide)) return true;
            if ((object)leftSide == null || (object)rightSide == null) return false;

            return (leftSide.Equals(rightSide));
        }
        public static bool operator !=(ActionItemStruc leftSide, ActionItemStruc rightSide)
        {
            // Defined as the negation of ==, so the two operators cannot disagree.
            return !(leftSide == rightSide);
        }
        public override string ToString()
        {
            return "";
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Starts at 17 and multiplies by 31 for each field, and unchecked lets the product
                // wrap on overflow. Example: ActionItemId 1 gives 17*31+1 = 528 before Label is
                // mixed in.
                int hash = 17;
                hash = hash * 31 + this.ActionItemId;
                hash = hash * 31 + (this.Label == null ? 0 : this.Label.GetHashCode());
                hash = hash * 31 + this.CodeId;
                hash = hash * 31 + (this.Description == null ? 0 : this.Description.GetHashCode());
                hash = hash * 31 + this.ActType;
                hash = hash * 31 + this.CannedOnly.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// The argument must not be null. Strings compare by ordinal value and case, so the Labels
        /// "Call" and "call" are unequal here, though Compare ranks them as tied.
        /// </summary>
        public bool Equals(ActionItemStruc struc)
        {
            Boolean ret = true;
            if (this.ActionItemId != struc.ActionItemId) return false;
            if (this.Label != struc.Label) return false;
            if (this.CodeId != struc.CodeId) return false;
            if (this.Description != struc.Description) return false;
            if (this.ActType != struc.ActType) return false;
            if (this.CannedOnly != struc.CannedOnly) return false;

            return ret;
        }

        public int CompareTo(ActionItemStruc ls)
        {
            return Compare(this, ls);
        }

        public int Compare(ActionItemStruc ls, ActionItemStruc rs)
        {
            // Example: ActType 2 sorts before ActType 3. With equal ActType, "close" sorts before
            // "Open" because the Label test ignores case. Both arguments must be non-null.
            Int32 result = ls.ActType.CompareTo(rs.ActType);
            if (result == 0)
            {
                result = String.Compare(ls.Label, rs.Label, true);
            }

            return result;
        }
    }
}
