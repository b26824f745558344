using System;
using System.Collections.Generic;

using PRIVARA.Common;
using PRIVARA.Common.Interfaces;

namespace PRIVARA.PhdSql.Tables.Corp {
    /// <summary>
    /// This structure is used to read/write the table Corp.LinkDate. Any changes in the underlying 
    /// table structure will break software based on this structure.
    /// </summary>
    public class CorpLinkDateStruc : IEquatable<CorpLinkDateStruc>, IComparer<CorpLinkDateStruc>, IComparable<CorpLinkDateStruc>,
        ILinkDate {
        public int LinkDateId { get; set; }
        public int CaseCaseId { get; set; }
        public DateTime LinkDate { get; set; }
        public Link_DatesEnum LinkType { get; set; }
        public int Offset { get; set; }
        public int ProductId { get; set; }
        public int LinkSegment { get; set; }
        public double CumVal { get; set; }
        public bool Invalid { get; set; }
        /// <summary>
        /// TypeOf is a byte here but is sent as an int parameter when saved.
        /// </summary>
        public byte TypeOf { get; set; }
        public string ProductLabel { get; set; }
        public string TypeLabel { get; set; }

        /// <summary>
        /// Indicator that this entry is new, changed or unchanged.
        /// </summary>
        public RecordStatus Status { get; set; }

        /// <summary>
        /// Begin the Constructor Methods for this struct
        /// </summary>
        public CorpLinkDateStruc() {
            this.Clear();
        }

        /// <summary>
        /// Resets all of the variables defined for this struct to 
        /// a "blank" state.
        /// </summary>
        public void Clear() {
            // -1 marks a record that has not been saved yet. Upsert_LinkDate returns the real id
            // when it is inserted.
            this.LinkDateId = -1;
            this.CaseCaseId = 0;
            this.LinkDate = CurrentUserClass.DefaultDate;
            // -1 means no link type has been chosen and may match no named enum member.
            this.LinkType = (Link_DatesEnum)(-1);
            this.Offset = 0;
            this.ProductId = 0;
            this.LinkSegment = 0;
            this.CumVal = 0.0;
            this.NextInsertedId = 0;
            this.TypeOf = 0;
            this.Status = RecordStatus.Clean;
        }

        /// <summary>
        /// Begin the Equals operator and related functions.
        /// </summary>
        /// <param Name="struc"></param>
        /// <returns></returns>
        public override bool Equals(Object struc) {
            // The cast throws when the argument is some other type, and a null argument fails in
            // the typed Equals.
            return this.Equals((CorpLinkDateStruc)struc);
        }

        public static bool operator ==(CorpLinkDateStruc leftSide, CorpLinkDateStruc rightSide) {
            // If both are null, or both are same instance, return true.
            if (Object.ReferenceEquals(leftSide, rightSide)) {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)leftSide == null) || ((object)rightSide == null)) {
                return false;
            }

            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(CorpLinkDateStruc leftSide, CorpLinkDateStruc rightSide) {
            return !(leftSide == rightSide);
        }

        public CorpLinkDateStruc ShallowClone() {
            // MemberwiseClone copies the fields; the string references are shared between the
            // copies.
            return (CorpLinkDateStruc)this.MemberwiseClone();
        }

        public override String ToString() {
            return "";
        }

        public override int GetHashCode() {
            // The hash is per instance and inconsistent with Equals, so do not use this type as a
            // key.
            return base.GetHashCode();
        }
        public bool Equals(CorpLinkDateStruc struc) {
            bool f = true;

            // ProductLabel, TypeLabel, TypeOf, Invalid and Status take no part in equality.
            if (LinkDateId != struc.LinkDateId)
                return false;
            if (CaseCaseId != struc.CaseCaseId)
                return false;
            if (LinkDate.CompareTo(struc.LinkDate) != 0)
                return false;
            if (LinkType != struc.LinkType)
                return false;
            if (Offset != struc.Offset)
                return false;
            if (ProductId != struc.ProductId)
                return false;
            if (LinkSegment != struc.LinkSegment)
                return false;
            if (CumVal != struc.CumVal)
                return false;

            return f;
        }

        public int CompareTo(CorpLinkDateStruc ls) {
            return Compare(this, ls);
        }

        public int Compare(CorpLinkDateStruc ls, CorpLinkDateStruc rs) {
            // Ordering uses LinkDateId alone, so unsaved rows at -1 all compare as equal.
            return ls.LinkDateId.CompareTo(rs.LinkDateId);
        }

        /// <summary>
        /// These definitions used to assist with the tables in the Phd.dll
        /// ListView objects into which these tables are loaded. 
        /// </summary>
        private int nextInsertedId;

        /// <summary>
        /// Allows the ListView to identity any new entries loaded into
        /// the List view. This is always decrementing below 0.
        /// </summary>
        /// <value>Integer to decrement to get the next Temporary Id. </value>
        public int NextInsertedId {
            get { return nextInsertedId; }
            set { nextInsertedId = value; }
        }
    }

}
