/*
 * Describes one segment of a projection for graphing: its curve type, start and end rates, decline
 * values, dates and cumulative volumes. It also owns two child lists, scheduled-volume entries and
 * deck projections, which IGraphInfo callers read by count and index. Equality and hashing use
 * SegId only, while sorting orders segments by SegNdx. Clear resets the curve values and empties
 * or creates both child lists, so both counts read zero until entries are added again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Projects;


namespace PRIVARA.PhdSql.Tables
{
    public class GraphSegmentInfoStruc : System.IEquatable<GraphSegmentInfoStruc>, IComparer<GraphSegmentInfoStruc>, IComparable<GraphSegmentInfoStruc>, PRIVARA.Common.Interfaces.IGraphInfo
    {
        public int SegId { get; set; } // Projection ID If reserve 

        public int ModelProjectionId { get; set; }

        public int SegNdx { get; set; }

        public Projection_TypesEnum TypeCurve { get; set; }

        public Int64 SegmentLength { get; set; }
    
        public double segmentCum { get; set; }

        public double Q_Beg { get; set; }

        public double Q_End { get; set; }

        public double Decline { get; set; }

        public double BFactor { get; set; }

        public double DeclMin { get; set; }

        public int SolveFor { get; set; }

        public PRIVARA.Common.DeclineDisplayFormatEnum DeclineType { get; set; }

        public bool LockScheduledVolume { get; set; }

        public phdBaseListCl<GraphSchedSegmentInfoStruc> SchedSegList { get; set; }
         
        public phdBaseListCl<GraphSegmentDeckStruc> DeckProjectionList { get; set; }

        /// <summary>
        /// Returns 0 when the list is null, so callers can test the count before Clear has created
        /// the list.
        /// </summary>
        public int ScheduledSegmentCount 
        { 
            get 
            {
                if (this.SchedSegList != null)
                    return this.SchedSegList.Count; 
                else
                    return 0; 
            } 
        }

        /// <summary>
        /// Indexes the list directly with no null or range check, so index must stay below
        /// ScheduledSegmentCount.
        /// </summary>
        public IGraphSchedSegmentInfo GetScheduledSegment(int index)
        {
            return this.SchedSegList[index];
        }

        public int DeckProjectionCount 
        { 
            get 
            { 
                if (this.DeckProjectionList != null)
                    return this.DeckProjectionList.Count; 
                else
                    return 0;
            } 
        }

        /// <summary>
        /// Like GetScheduledSegment, there is no check here: the list must exist and index must be
        /// below DeckProjectionCount.
        /// </summary>
        public IGraphSegmentDeck GetDeckProjection(int index)
        {
            return DeckProjectionList[index];
        }

        public PRIVARA.Common.RecordStatus Status { get; set; }

        public string Label { get; set; }   // from Phd.Projection.Label

        public bool IsPublished { get; set; }  // from Select Published from Phd.PhdModel

        public int CumXProductId { get; set; }

        public DateTime SegmentDate { get; set; }

        public DateTime SegmentEnd { get; set; }

        public CorpLinkDateStruc linkDate { get; set; }
        /// <summary>
        /// Exposes linkDate through the ILinkDate interface; it is null whenever linkDate is.
        /// </summary>
        public ILinkDate LinkDateInterface
        {
            get { return linkDate; }
        }
        public double BegCum { get; set; }

        public double EndCum { get; set; }

        public double SegAi { get; set; }

        public DateTime DMinDate { get; set; }

        public double SegDMinAi { get; set; }

        public double SegDMinQi { get; set; }

        public bool IsInList { get; set; }

        public bool UserGridList { get; set; }

        //Is set when a scheduled volume is added or deleted from the Scheduled Volumes section.
        public bool ProjSchedListisDirty { get; set; }

        public int CaseProjectionQualifierId { get; set; }
        public int CseQualifierProductId { get; set; }
        public int CorpProductId { get; set; }
        public int CorpQualifierId { get; set; }

        /// <summary>
        /// Only code in the same assembly can set this; outside callers can only read it.
        /// </summary>
        public bool IsRecompletion { get; internal set; }

        /// <summary>
        /// Leaves Label, IsPublished, the product and qualifier ids, linkDate, SegmentLength,
        /// segmentCum and the other flags not listed below unchanged.
        /// </summary>
        public void Clear()
        {
            this.SegNdx = -1;
            this.TypeCurve = Projection_TypesEnum.None;
            this.SegmentDate = CurrentUser.DefaultDate;
            this.SegmentEnd = CurrentUser.DefaultDate;
            this.Q_Beg = 0.0;
            this.Q_End = 0.0;
            this.Decline = 0.0;
            this.DeclMin = 0.0;
            this.BegCum = 0.0;
            this.EndCum = 0.0;
            this.BFactor = 0.0;
            this.SegAi = 0.0;
            this.DMinDate = CurrentUser.DefaultDate;
            this.SegDMinAi = 0.0;
            this.SegDMinQi = 0.0;
            this.SolveFor = 0;
            this.ModelProjectionId = -1;
            this.SegId = -1;
            this.UserGridList = false;
            this.ProjSchedListisDirty = false;
            // Sets DeclineType to the enum's zero value.
            this.DeclineType = 0;
            this.LockScheduledVolume = false;
          
            // Existing lists are emptied rather than replaced, so anyone holding a reference to
            // either list sees it cleared. A null list is created, so the counts and indexed
            // getters work afterwards.
            if (this.SchedSegList == null)
            {
                this.SchedSegList = new phdBaseListCl<GraphSchedSegmentInfoStruc>();
            }
            else
            {
                this.SchedSegList.Clear();
            }

            if (this.DeckProjectionList == null)
            {
                this.DeckProjectionList = new phdBaseListCl<GraphSegmentDeckStruc>();
            }
            else
            {
                this.DeckProjectionList.Clear();
            }

            this.Status = RecordStatus.Clean;
        }

        public override bool Equals(object struc)
        {
            return Equals(struc as GraphSegmentInfoStruc);
        }

        public static bool operator == (GraphSegmentInfoStruc leftSide, GraphSegmentInfoStruc rightSide)
        {
            // Casting to object compares references without recursing into this operator; two
            // nulls are equal.
            if ((object)leftSide == null)
                return (object)rightSide == null;
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(GraphSegmentInfoStruc leftSide, GraphSegmentInfoStruc rightSide)
        {
            return !(leftSide == rightSide);
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// This hashes SegId, which Equals compares. Two instances with the same SegId therefore
        /// hash alike in a dictionary or set.
        /// </summary>
        public override int GetHashCode()
        {
            return this.SegId.GetHashCode();
        }


        public bool Equals(GraphSegmentInfoStruc struc)
        {
            bool ret = true;

            if ((object)struc == null)
            {
                return false;
            }

            // Only SegId decides equality, so segments with different indexes or curve values but
            // the same SegId are equal.
            if (this.SegId != struc.SegId)
            {
                return false;
            }

            return ret;
        }

        public int CompareTo(GraphSegmentInfoStruc ls)
        {
            return Compare(this, ls);
        }

        /// <summary>
        /// Orders by SegNdx alone. For example, SegNdx 0 against 2 returns -1, and a cleared
        /// segment with -1 sorts before index 0. Segments with equal SegNdx compare as 0 even when
        /// their SegId differs, and a null argument throws.
        /// </summary>
        public int Compare(GraphSegmentInfoStruc ls, GraphSegmentInfoStruc rs)
        {
            return ls.SegNdx.CompareTo(rs.SegNdx);
        }
    }
}
