using System;
using System.Collections.Generic;
using System.Linq;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// This is a report category record. Equality compares the id and Label, while sorting uses
    /// Label only and ignores case.
    /// </summary>
    public class ReportCategoryStruc : IEquatable<ReportCategoryStruc>, IComparer<ReportCategoryStruc>, IComparable<ReportCategoryStruc>
    {
        //snake Class: ReportCategoryStruc

        /// <summary>
        /// Gets and sets the ReportCategoryId property
        /// </summary>
        public Int32 ReportCategoryId { get; set; }
        /// <summary>
        /// Gets and sets the Label property
        /// </summary>
        public string Label { get; set; }
        /// <summary>
        /// Gets the InUse property - this property is not a part of the dbImg. 
        /// </summary>
        public bool InUse { get; internal set; } // only used where load in project
        /// <summary>
        /// Gets and sets the Status property. This property is not a part of dbImg but is readily avaialble in the ActiveWindow. It is used 
        /// to store the value of the structure record while inside the active window only. This property is set from the value from the
        /// active window when creating the list of records from the active window data.
        /// </summary>
        public RecordStatus Status { get; set; }

        #region Methods

        public void Clear()
        {
            // InUse is not reset because its setter is internal and it is not a stored field.
            ReportCategoryId = -1;
            Label = string.Empty;
            Status = RecordStatus.Clean;
        }
        #endregion

        #region Comparison, Compare & Equals

        public override bool Equals(object struc)
        {
            return this.Equals((ReportCategoryStruc)struc);
        }

        public static bool operator ==(ReportCategoryStruc leftSide, ReportCategoryStruc rightSide)
        {
            //Per the instructions in CA1062 help page, always check leftSide for NULL before calling the .Equals method so that 
            // the second check for NULL happens. Otherwise, a run-time error will occur (Microsoft documentation asserts 
            // -2147467261 == 0x80004003 == E_POINTER == "The pointer is invalid." within the CLR 4.0 This Error - which is a bug).
            if (ReferenceEquals(leftSide, rightSide)) return true;
            if (((object)leftSide == null) || ((object)rightSide == null)) return false;
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(ReportCategoryStruc leftSide, ReportCategoryStruc rightSide)
        {
            return !(leftSide == rightSide);
        }

        public override string ToString()
        {
            return String.Format("");
        }

        public override int GetHashCode()
        {
            return ReportCategoryId.GetHashCode() ^ (Label == null ? 0 : Label.GetHashCode());
        }

        public bool Equals(ReportCategoryStruc struc)
        {
            bool rtn = true;
            // InUse is not compared, so two categories that differ only in being in use count as
            // equal.
            if (this.ReportCategoryId != struc.ReportCategoryId) { return false; }
            if (this.Label != struc.Label) { return false; }
            return rtn;
        }

        public int CompareTo(ReportCategoryStruc ls)
        {
            return Compare(this, ls);
        }

        public int Compare(ReportCategoryStruc ls, ReportCategoryStruc rs)
        {
            // String.Compare treats a null Label as less than any other label, so a null Label
            // does not throw here.
            return (String.Compare(ls.Label, rs.Label, true));
        }

        /// <summary>
        /// MemberwiseClone copies the fields, and every field here is a value type or an immutable
        /// string. The clone therefore shares no mutable state with the original.
        /// </summary>
        public ReportCategoryStruc ShallowClone()
        {
            return (ReportCategoryStruc)this.MemberwiseClone();
        }
        #endregion Comparison, Compare and Equals

    }
}
