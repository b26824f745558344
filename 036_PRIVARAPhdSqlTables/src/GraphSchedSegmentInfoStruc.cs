/*
 * Holds one scheduled-volume entry of a projection segment: a month offset with a product value
 * and date, exposed through IGraphSchedSegmentInfo. Equality and hashing use SchedSegId alone.
 * Ordering sorts by ProjectionSegId, then SchedSegId, then MonthOffset, so it reads more fields
 * than Equals does. Clear resets both ids to -1, the numbers to zero and Status to Clean.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using PRIVARA.Common;
using PRIVARA.Common.Interfaces;

namespace PRIVARA.PhdSql.Tables
{
    public class GraphSchedSegmentInfoStruc : System.IEquatable<GraphSchedSegmentInfoStruc>, IComparer<GraphSchedSegmentInfoStruc>, IComparable<GraphSchedSegmentInfoStruc>, IGraphSchedSegmentInfo
    {
        public int ProjectionSegId { get; set; }

        public int SchedSegId { get; set; }

        public int MonthOffset { get; set; }

        public double ProductValue { get; set; }

        public int ProjectionId { get; set; }

        public int Segment { get; set; }

        public DateTime ProdDate { get; set; }

        public RecordStatus Status { get; set; }

        public void Clear()
        {
            // Both ids are reset to -1 rather than 0; ProdDate is not changed by this method.
            this.SchedSegId = -1;
            this.ProjectionSegId = -1;
            this.MonthOffset = 0;
            this.ProductValue = 0.0;
            this.Segment = 0;
            this.ProjectionId = 0;
            this.Status = RecordStatus.Clean;
        }

        public override bool Equals(object struc)
        {
            // The as-cast gives null for a null argument or an object of any other type, which the
            // typed Equals turns into false.
            return Equals(struc as GraphSchedSegmentInfoStruc);
        }

        public static bool operator ==(GraphSchedSegmentInfoStruc leftSide, GraphSchedSegmentInfoStruc rightSide)
        {
            // Casting to object compares references without calling this operator again; two nulls
            // are equal, and a null and a non-null are not.
            if ((object)leftSide == null)
                return (object)rightSide == null;
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(GraphSchedSegmentInfoStruc leftSide, GraphSchedSegmentInfoStruc rightSide)
        {
            return !(leftSide == rightSide);
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// This hashes SchedSegId, the same field that Equals compares, so equal entries hash
        /// alike.
        /// </summary>
        public override int GetHashCode()
        {
            return this.SchedSegId.GetHashCode();
        }

        public bool Equals(GraphSchedSegmentInfoStruc struc)
        {
            bool ret = true;

            if ((object)struc == null)
            {
                return false;
            }

            // Only SchedSegId decides equality, so two entries with different months or values but
            // the same SchedSegId are equal.
            if (this.SchedSegId != struc.SchedSegId)
            {
                return false;
            }

            return ret;
        }


        public int CompareTo(GraphSchedSegmentInfoStruc ls)
        {
            return Compare(this, ls);
        }

        /// <summary>
        /// Returns negative, zero or positive from the first key that differs. For example,
        /// (ProjectionSegId 5, SchedSegId 2, MonthOffset 3) against (5, 2, 7) ties twice and
        /// returns -1 on MonthOffset. A null argument throws NullReferenceException.
        /// </summary>
        public int Compare(GraphSchedSegmentInfoStruc ls, GraphSchedSegmentInfoStruc rs)
        {
            int ret = 0;

            ret = ls.ProjectionSegId.CompareTo(rs.ProjectionSegId);

            if (ret == 0)
            {
                ret = ls.SchedSegId.CompareTo(rs.SchedSegId);

                if (ret == 0)
                {
                    ret = ls.MonthOffset.CompareTo(rs.MonthOffset);
                }
            }
            return ret;
        }
    }
}
