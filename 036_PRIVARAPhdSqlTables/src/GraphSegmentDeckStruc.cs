/*
 * Each instance holds one deck value for a projection segment, with its ids, month offset and edit
 * status. Identity and ordering use different keys: Equals and GetHashCode use only DeckSegId,
 * while CompareTo and Compare sort by ProjectionSegId and then Segment. So two records can compare
 * as 0 and still be unequal, or be equal and still sort apart.
 */
using PRIVARA.Common.Interfaces;

namespace PRIVARA.PhdSql.Tables
{
    using System;
    using System.Collections.Generic;
    using PRIVARA.Common;


    public class GraphSegmentDeckStruc : IEquatable<GraphSegmentDeckStruc>, IComparer<GraphSegmentDeckStruc>, IComparable<GraphSegmentDeckStruc>, IGraphSegmentDeck
    {
        public int DeckSegId { get; set; }
        public int ProjectionSegId { get; set; }
        public int Segment { get; set; }
        public int MonthOffset { get; set; }
        public int ProjectionId { get; set; }
        public double DeckValue { get; set; }
        public RecordStatus Status { get; set; }

        /// <summary>
        /// Sets both ids to -1, the month offset, value and projection id to zero, and the status
        /// to Clean; Segment keeps its value.
        /// </summary>
        public void Clear()
        {
            DeckSegId = -1;
            ProjectionSegId = -1;
            MonthOffset = 0;
            DeckValue = 0f;
            ProjectionId = 0;
            Status = RecordStatus.Clean;
        }
    
        /// <summary>
        /// Casts the argument and hands it to the typed Equals, so an object of any other type
        /// throws InvalidCastException.
        /// </summary>
        public override bool Equals(object struc)
        {
            return this.Equals((GraphSegmentDeckStruc)struc);
        }   // Equals


        public static bool operator ==(GraphSegmentDeckStruc leftSide, GraphSegmentDeckStruc rightSide)
        {
            // Two nulls are equal; a single null side is unequal.
            if (ReferenceEquals(leftSide, rightSide))
            {
                return true;
            }
            if (ReferenceEquals(leftSide, null) || ReferenceEquals(rightSide, null))
            {
                return false;
            }
            return leftSide.Equals(rightSide);
        }   // ==

        public static bool operator !=(GraphSegmentDeckStruc leftSide, GraphSegmentDeckStruc rightSide)
        {
            return !(leftSide == rightSide);
        }   // !=


        /// <summary>
        /// Returns an empty string for every instance.
        /// </summary>
        public override string ToString()
        {
            return "";
        }   // ToString


        public override int GetHashCode()
        {
            // Hashes on DeckSegId, the only field that Equals compares.
            return DeckSegId.GetHashCode();
        }   // GetHashCode


        /// <summary>
        /// Only DeckSegId is compared; for example, two records with DeckSegId 5 but different
        /// DeckValue or Segment are equal.
        /// </summary>
        public bool Equals(GraphSegmentDeckStruc struc)
        {
            bool rtnValue = true;

            if (DeckSegId != struc.DeckSegId)
            {
                return false;
            }

            return rtnValue;
        }   // Equals


        /// <summary>
        /// Uses the same ordering as Compare, with this instance as the left side.
        /// </summary>
        public int CompareTo(GraphSegmentDeckStruc ls)
        {
            return Compare(this, ls);
        }

        /// <summary>
        /// Orders by ProjectionSegId and breaks ties on Segment; for example, (3,2) sorts before
        /// (3,7), and (3,7) before (4,0). DeckSegId, MonthOffset and DeckValue play no part.
        /// </summary>
        public int Compare(GraphSegmentDeckStruc ls, GraphSegmentDeckStruc rs)
        {
            int rtnValue = 0;

            rtnValue = ls.ProjectionSegId.CompareTo(rs.ProjectionSegId);
            if(rtnValue == 0)
            {
                rtnValue = ls.Segment.CompareTo(rs.Segment);
            }

            return rtnValue;
        }
    }   // GraphSegmentDeckStruc
}   // PRIVARA.PhdSql.Tables
