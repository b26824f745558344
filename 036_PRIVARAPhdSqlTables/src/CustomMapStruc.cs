/*
 * Holds one custom-map entry that ties a position in a layout to a source table and column, an
 * action item, a replace flag and a default value, plus a RecordStatus flag. Clear resets every
 * data field and marks the record Clean. Equality checks all nine data fields and ignores Status.
 * Ordering groups entries by LayoutId and then by Sequence within a layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
    public class CustomMapStruc : IEquatable<CustomMapStruc>, IComparer<CustomMapStruc>, IComparable<CustomMapStruc>
    {
        public Int32 CustomMapId { set; get; }
        public Int32 LayoutId { set; get; }
        public Int32 Sequence { set; get; }
        public String Label { set; get; }
        public String SrcTable { set; get; }
        public String SrcColumn { set; get; }
        public Int32 ActionItemId { set; get; }
        public Boolean Replace { set; get; }
        public Double DefaultValue { set; get; }
        public RecordStatus Status { set; get; }
        public void Clear()
        {
            // The map's own id clears to -1, while LayoutId and ActionItemId clear to 0.
            this.CustomMapId = -1;
            this.LayoutId = 0;
            this.Sequence = 0;
            this.Label = String.Empty;
            this.SrcTable = String.Empty;
            this.SrcColumn = String.Empty;
            this.ActionItemId = 0;
            this.Replace = false;
            this.DefaultValue = 0.0;

            this.Status = RecordStatus.Clean;
        }

        public override bool Equals(Object struc)
        {
            // The argument must be a non-null CustomMapStruc, because the direct cast throws for
            // any other type.
            return this.Equals((CustomMapStruc)struc);
        }
        public static bool operator ==(CustomMapStruc leftSide, CustomMapStruc rightSide)
        {
            // Reference check first, so two nulls are equal. A single null returns false before
            // Equals is reached.
            if (object.ReferenceEquals(leftSide, rightSide)) return true;
            if ((object)leftSide == null || (object)rightSide == null) return false;

            return (leftSide.Equals(rightSide));
        }
        public static bool operator !=(CustomMapStruc leftSide, CustomMapStruc rightSide)
        {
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

        public bool Equals(CustomMapStruc struc)
        {
            Boolean ret = true;

            // The argument must not be null. Fields are tested in declaration order, and the first
            // difference returns false. Label, SrcTable and SrcColumn compare by ordinal value and
            // case.
            if (this.CustomMapId != struc.CustomMapId) return false;
            if (this.LayoutId != struc.LayoutId) return false;
            if (this.Sequence != struc.Sequence) return false;
            if (this.Label != struc.Label) return false;
            if (this.SrcTable != struc.SrcTable) return false;
            if (this.SrcColumn != struc.SrcColumn) return false;
            if (this.ActionItemId != struc.ActionItemId) return false;
            if (this.Replace != struc.Replace) return false;
            if (this.DefaultValue != struc.DefaultValue) return false;

            return ret;
        }

        public int CompareTo(CustomMapStruc ls)
        {
            return Compare(this, ls);
        }

        public int Compare(CustomMapStruc ls, CustomMapStruc rs)
        {
            // result starts at 0, so the LayoutId test below always runs.
            Int32 result = 0;

            if (result == 0)
            {
                result = ls.LayoutId.CompareTo(rs.LayoutId);

                if (result == 0)
                {
                    // Example: (LayoutId 1, Sequence 5) sorts after (1, 3) but before (2, 0). Both
                    // arguments must be non-null.
                    result = ls.Sequence.CompareTo(rs.Sequence);
                }
            }

            return result;
        }
    }
}
