/*
 * Holds a graph type as a label and a GraphStyle value with a RecordStatus flag. Equality compares
 * the label and the style, and ordering goes by label.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
    public class GraphTypeStruc : IEquatable<GraphTypeStruc>, IComparer<GraphTypeStruc>, IComparable<GraphTypeStruc>
    {
        public String Label { set; get; }
        public GraphStyleEnum GraphStyle { set; get; }
        public RecordStatus Status { set; get; }
        public void Clear()
        {
            this.Label = String.Empty;
            // A cleared record takes rateTime as its style.
            this.GraphStyle = GraphStyleEnum.rateTime;

            this.Status = RecordStatus.Clean;
        }

        public override bool Equals(Object struc)
        {
            // The argument must be a non-null GraphTypeStruc, because the direct cast throws
            // otherwise.
            return this.Equals((GraphTypeStruc)struc);
        }
        public static bool operator ==(GraphTypeStruc leftSide, GraphTypeStruc rightSide)
        {
            // Two nulls, or one instance, are equal. A single null gives false.
            if (object.ReferenceEquals(leftSide, rightSide)) return true;
            if ((object)leftSide == null || (object)rightSide == null) return false;

            return (leftSide.Equals(rightSide));
        }
        public static bool operator !=(GraphTypeStruc leftSide, GraphTypeStruc rightSide)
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

        public bool Equals(GraphTypeStruc struc)
        {
            Boolean ret = true;

            // The argument must not be null. Label compares by ordinal value and case, and Status
            // is ignored.
            if (this.Label != struc.Label) return false;

            if (this.GraphStyle != struc.GraphStyle) return false;

            return ret;
        }

        public int CompareTo(GraphTypeStruc ls)
        {
            return Compare(this, ls);
        }

        public int Compare(GraphTypeStruc ls, GraphTypeStruc rs)
        {
            Int32 result = 0;

            if (result == 0)
            {
                // Culture-sensitive CompareTo, for example "Bar" before "Line". The left Label
                // must be non-null.
                result = ls.Label.CompareTo(rs.Label);
            }

            return result;
        }
    }
}
