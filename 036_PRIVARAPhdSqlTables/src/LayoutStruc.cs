/*
 * Holds a layout, with its id and label, the custom maps that belong to it and a RecordStatus
 * flag. Clear resets the fields and empties the map list in place, creating the list only when it
 * is absent. Equality and the hash use the id and label only. Ordering goes by label.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using PRIVARA.Common;

using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
    public class LayoutStruc : IEquatable<LayoutStruc>, IComparer<LayoutStruc>, IComparable<LayoutStruc>
    {
        public Int32 LayoutId { set; get; }
        public String Label { set; get; }

        public phdBaseListCl<CustomMapStruc> CustomMaps;
        public RecordStatus Status { set; get; }
        public void Clear()
        {
            this.LayoutId = -1;
            this.Label = String.Empty;

            // Emptying the existing list keeps the same instance, so any other holder of this
            // reference sees it emptied too.
            if (this.CustomMaps != null)
            {
                this.CustomMaps.Clear();
            }
            else
            {
                this.CustomMaps = new phdBaseListCl<CustomMapStruc>();
            }

            this.Status = RecordStatus.Clean;
        }

        public override bool Equals(Object struc)
        {
            LayoutStruc other = struc as LayoutStruc;
            // The as cast turns a null or foreign argument into false rather than an exception.
            return (object)other != null && this.Equals(other);
        }
        public static bool operator ==(LayoutStruc leftSide, LayoutStruc rightSide)
        {
            // The same instance, or two nulls, is equal. A single null returns false.
            if (object.ReferenceEquals(leftSide, rightSide)) return true;
            if ((object)leftSide == null || (object)rightSide == null) return false;

            return (leftSide.Equals(rightSide));
        }
        public static bool operator !=(LayoutStruc leftSide, LayoutStruc rightSide)
        {
            return !(leftSide == rightSide);
        }
        public override string ToString()
        {
            return "";
        }

        public override int GetHashCode()
        {
            // The id's hash is its own value, XORed with the label's hash. Example: id 4 with a
            // null Label hashes to 4.
            return this.LayoutId.GetHashCode() ^ (this.Label == null ? 0 : this.Label.GetHashCode());
        }

        public bool Equals(LayoutStruc struc)
        {
            Boolean ret = true;

            // The argument must not be null. CustomMaps is not compared, so two layouts with
            // different maps can be equal.
            if (this.LayoutId != struc.LayoutId) return false;
            if (this.Label != struc.Label) return false;

            return ret;
        }

        public int CompareTo(LayoutStruc ls)
        {
            return Compare(this, ls);
        }

        public int Compare(LayoutStruc ls, LayoutStruc rs)
        {
            // Culture-sensitive comparison. The left Label must be non-null, and a null right
            // Label sorts first.
            return ls.Label.CompareTo(rs.Label);
        }
    }
}
