/*
 * Holds one custom view for a layout, made of a label, a query string and editor XML, with a
 * RecordStatus flag. Equality covers the id, layout, label and query text. Ordering goes by Label
 * alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
    public class CustomViewStruc : IEquatable<CustomViewStruc>, IComparer<CustomViewStruc>, IComparable<CustomViewStruc>
    {
        public Int32 CustomViewId { set; get; }
        public Int32 LayoutId { set; get; }
        public String Label { set; get; }
        public String QueryStr { set; get; }
        public String EditorXml { set; get; }
        public RecordStatus Status { set; get; }
        public void Clear()
        {
            // EditorXml keeps its value through Clear. Only the other fields are reset.
            this.CustomViewId = -1;
            this.LayoutId = 0;
            this.Label = String.Empty;
            this.QueryStr = String.Empty;

            this.Status = RecordStatus.Clean;
        }

        public override bool Equals(Object struc)
        {
            // The argument must be a non-null CustomViewStruc, because the cast throws for any
            // other type.
            return this.Equals((CustomViewStruc)struc);
        }
        public static bool operator ==(CustomViewStruc leftSide, CustomViewStruc rightSide)
        {
            // Two nulls, or the same instance, are equal. A single null gives false.
            if (object.ReferenceEquals(leftSide, rightSide)) return true;
            if ((object)leftSide == null || (object)rightSide == null) return false;

            return (leftSide.Equals(rightSide));
        }
        public static bool operator !=(CustomViewStruc leftSide, CustomViewStruc rightSide)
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

        public bool Equals(CustomViewStruc struc)
        {
            Boolean ret = true;

            // EditorXml and Status take no part here, so two views that differ only in editor XML
            // are equal.
            if (this.CustomViewId != struc.CustomViewId) return false;
            if (this.LayoutId != struc.LayoutId) return false;
            if (this.Label != struc.Label) return false;
            if (this.QueryStr != struc.QueryStr) return false;

            return ret;
        }

        public int CompareTo(CustomViewStruc ls)
        {
            return Compare(this, ls);
        }

        public int Compare(CustomViewStruc ls, CustomViewStruc rs)
        {
            // String.CompareTo is culture-sensitive. The left Label must not be null, and a null
            // right Label makes the left sort after it.
            return ls.Label.CompareTo(rs.Label);
        }
    }
}
