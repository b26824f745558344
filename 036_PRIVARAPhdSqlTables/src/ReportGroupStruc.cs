using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// This is a report group record. Equality compares the id and Label, while sorting uses Label
    /// only.
    /// </summary>
    public class ReportGroupStruc : IEquatable<ReportGroupStruc>, IComparer<ReportGroupStruc>, IComparable<ReportGroupStruc>
    {
        //snake Class: ReportGroupStruc

        /// <summary>
        /// Gets and sets the ReportGroupId property
        /// </summary>
        public Int32 ReportGroupId { get; set; }
        /// <summary>
        /// Gets and sets the ProjectId property
        /// </summary>
        public Int32 ProjectId { get; set; }
        /// <summary>
        /// Get and sets the Label property
        /// </summary>
        public string Label { get; set; }
        /// <summary>
        /// Gets and sets the Status property. This property is not a part of the dbImg but is readily availale in the ActiveWindow.
        /// During creation of a list of records from the image collections, this property will be set to the value of the current image
        /// and is therefore not a permanent properly. If value is "Deleted" the row is effectively cleared. The record is changed
        /// only through the active window.
        /// </summary>
        public RecordStatus Status { get; set; }

        #region Methods

        /// <summary>
        /// ProjectId is not reset and keeps the project it belonged to.
        /// </summary>
        public void Clear()
        {
            ReportGroupId = -1;
            Label = string.Empty;
            Status = RecordStatus.Clean;
        }
        #endregion

        #region Comparison, Compare & Equals

        public override bool Equals(object struc)
        {
            return this.Equals((ReportGroupStruc)struc);
        }

        public static bool operator ==(ReportGroupStruc leftSide, ReportGroupStruc rightSide)
        {
            //Per the instructions in CA1062 help page, always check leftSide for NULL before calling the .Equals method so that 
            // the second check for NULL happens. Otherwise, a run-time error will occur (Microsoft documentation asserts 
            // -2147467261 == 0x80004003 == E_POINTER == "The pointer is invalid." within the CLR 4.0 This Error - which is a bug).
            if (ReferenceEquals(leftSide, rightSide)) return true;
            if (((object)leftSide == null) || ((object)rightSide == null)) return false;
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(ReportGroupStruc leftSide, ReportGroupStruc rightSide)
        {
            return !(leftSide == rightSide);
        }

        public override string ToString()
        {
            return String.Format("");
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (ReportGroupId.GetHashCode() * 397) ^ (Label == null ? 0 : Label.GetHashCode());
            }
        }

        public bool Equals(ReportGroupStruc struc)
        {
            bool rtn = true;
            // ProjectId is not compared, so groups with the same id and label in different
            // projects count as equal.
            if (this.ReportGroupId != struc.ReportGroupId) { return false; }
            if (this.Label != struc.Label) { return false; }
            return rtn;
        }

        public int CompareTo(ReportGroupStruc ls)
        {
            return Compare(this, ls);
        }

        public int Compare(ReportGroupStruc ls, ReportGroupStruc rs)
        {
            // The comparison is culture-sensitive and case-sensitive, unlike ReportCategoryStruc,
            // which ignores case. A null Label on the left throws NullReferenceException.
            return (ls.Label.CompareTo(rs.Label));
        }

        #endregion Comparison, Compare and Equals

    }
}
