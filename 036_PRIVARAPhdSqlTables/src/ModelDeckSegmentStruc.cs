using System;
using System.Collections.Generic;
using PRIVARA.EventManager;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;

namespace PRIVARA.PhdSql.Tables
{
    #region ModelDeckSegmentStruc class
    /// <summary>This data structure holds the fields and properties for each model deck segment.</summary>
    public class ModelDeckSegmentStruc : IEquatable<ModelDeckSegmentStruc>, IComparer<ModelDeckSegmentStruc>, IComparable<ModelDeckSegmentStruc>, IModelDeckSegment
    {
        /// <summary>The event manager.</summary>
        private PhdEventMgrCl evMgr = PhdEventMgrCl.EventManager;

        /// <summary>The status.</summary>
        private RecordStatus status;

        /// <summary>The next inserted identifier.</summary>
        private Int32 nextInsertedId;

        /// <summary>Gets or sets a value indicating whether the events are off.  Used when Clearing the details, and in specific situations where changes to the details list can be controlled.</summary>
        public Boolean EventsOff { get; set; }

        /// <summary>Gets or sets the model deck segment identifier.</summary>
        public Int32 ModelDeckSegmentId { get; set; }

        /// <summary>Gets or sets the model deck identifier.</summary>
        public Int32 ModelDeckId { get; set; }

        /// <summary>Gets or sets the segment sequence within the model deck.</summary>
        public Int32 Sequence { get; set; }

        /// <summary>Gets or sets the length, in months, of the segment.</summary>
        public Int32 Length { get; set; }

        /// <summary>Gets or sets the segment value.</summary>
        public Double SegmentValue { get; set; }

        /// <summary>Gets or sets the status.</summary>
        public RecordStatus Status
        {
            get { return status; }
            set
            {
                // While EventsOff is true the assignment is dropped completely, so the status
                // stays what it was.
                if (EventsOff == false)
                {
                    // An Added record stays Added on later changes until it is reset to Original;
                    // for example Added then Changed still reads Added, but the event still fires.
                    if (value == RecordStatus.Clean)
                        status = value;
                    else if (status != RecordStatus.Insert)
                        status = value;
                    
                    // Only Changed raises ModelDeckSegmentListChanged; the check uses the incoming
                    // value, not the stored status.
                    if (value == RecordStatus.Change)
                    {
                        PhdDbEventArgs<ModelDeckSegmentStruc> ea = new PhdDbEventArgs<ModelDeckSegmentStruc>(this, "Changed Model Deck");
                        evMgr.Fire("ModelDeckSegmentListChanged", this, ea);
                    }
                }
                
            }
        }

        /// <summary>Gets or sets the next inserted identifier.</summary>
        public Int32 NextInsertedId
        {
            get { return nextInsertedId; }
            set { nextInsertedId = value; }
        }

        /// <summary>Clears this instance.  Resets all properties to their base value, setting event status to off.</summary>
        public void Clear()
        {
            ModelDeckSegmentId = -1;
            ModelDeckId = 0;
            Sequence = 0;
            Length = 0;
            SegmentValue = 0;
            NextInsertedId = 0;
            // With EventsOff already true, Clear leaves the previous status in place.
            Status = RecordStatus.Clean;
        }

        public override Boolean Equals(object struc)
        {
            return struc is ModelDeckSegmentStruc && Equals((ModelDeckSegmentStruc)struc);
        }
        public static bool operator ==(ModelDeckSegmentStruc leftSide, ModelDeckSegmentStruc rightSide)
        {
            if (ReferenceEquals(leftSide, rightSide))
                return true;
            else if ((object)leftSide == null || (object)rightSide == null)
                return false;

            return leftSide.Equals(rightSide);
        }
        public static bool operator !=(ModelDeckSegmentStruc leftSide, ModelDeckSegmentStruc rightSide)
        {
            if (ReferenceEquals(leftSide, rightSide))
                return false;
            else if ((object)leftSide == null || (object)rightSide == null)
                return true;

            return !leftSide.Equals(rightSide);
        }

        public override String ToString()
        {
            return String.Empty;
        }
        public override Int32 GetHashCode()
        {
            return base.GetHashCode();
        }

        public Boolean Equals(ModelDeckSegmentStruc struc)
        {
            Boolean returnVal = true;

            if (ModelDeckSegmentId != struc.ModelDeckSegmentId)
                return false;
            if (ModelDeckId != struc.ModelDeckId)
                return false;
            if (Sequence != struc.Sequence)
                return false;
            if (Length != struc.Length)
                return false;
            // Double values are compared exactly, so results of different arithmetic that differ
            // only slightly are unequal.
            if (SegmentValue != struc.SegmentValue)
                return false;
            
            return returnVal;
        }


        /** IComparable<ModelDeckSegmentStruc> member. */
        public Int32 CompareTo(ModelDeckSegmentStruc ls)
        {
            return Compare(this, ls);
        }


        /** IComparer<ModelDeckSegmentStruc> members. */
        public Int32 Compare(ModelDeckSegmentStruc ls, ModelDeckSegmentStruc rs)
        {
            // Segments sort by identifier alone, not by Sequence.
            return ls.ModelDeckSegmentId.CompareTo(rs.ModelDeckSegmentId);
        }

    }
        #endregion
}
