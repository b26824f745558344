using System;
using System.Data.SqlClient;
using System.Data.Common;
using System.Xml.Serialization;

using PRIVARA;
using PRIVARA.Common;
using PRIVARA.Constants;

namespace PRIVARA.PhdSql.Tables {
    /// <summary>
    /// <para>
    /// Structure for Case Prior Histories Information
    /// </para>
    /// </summary>
    public struct CasePriorHistoryStruc : IEquatable<CasePriorHistoryStruc>, System.Collections.Generic.IComparer<CasePriorHistoryStruc>, IComparable<CasePriorHistoryStruc> {
        /// <summary>
        /// Retrieve the unique identifier for this <see cref="CasePriorHistory"/> record.
        /// </summary>
        public int CasePriorHistoryId { get; set; }

        /// <summary>
        /// Retrieve the identifier of the <see cref="CaseProduct"/> to which this <see cref="CasePriorHistory"/> record belongs.
        /// </summary>
        public int CaseProductId { get; set; }

        /// <summary>
        /// Retrieve the value of the <see cref="CasePriorHistory"/> for the current <see cref="CaseProduct"/>.
        /// </summary>
        public double PriorValue { get; set; }

        /// <summary>
        /// Determine or retrieve the record status of this <see cref="CasePriorHistory"/> record for auditing purposes.
        /// </summary>
        public RecordStatus Status { get; set; }

        public int NextInsertedId { get; set; }

        /// <summary>
        /// Resets to the cleared state. The id becomes -1 rather than the 0 of a default struct, so
        /// a cleared record can be told from an unset one.
        /// </summary>
        public void Clear() {
            // NOTE! This method is not overriden as it is a structure
            CasePriorHistoryId = -1;
            CaseProductId = 0;
            PriorValue = 0;
            NextInsertedId = 0;
            Status = RecordStatus.Clean;
        }

        /// <summary>
        /// A null argument or a value of another type throws on the cast.
        /// </summary>
        public override bool Equals(object struc) {
            return Equals((CasePriorHistoryStruc)struc);
        }

        public static bool operator ==(CasePriorHistoryStruc leftSide, CasePriorHistoryStruc rightSide) {
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(CasePriorHistoryStruc leftSide, CasePriorHistoryStruc rightSide) {
            return !(leftSide.Equals(rightSide));
        }

        public override string ToString() {
            return ("");
        }

        public override int GetHashCode() {
            // Hashes the id fields only, so records that compare equal always share a hash code.
            unchecked {
                return (CasePriorHistoryId * 397) ^ CaseProductId;
            }
        }

        /// <summary>
        /// Only data fields are compared; Status and NextInsertedId are ignored, so a record equals
        /// its copy whatever its save status.
        /// </summary>
        public bool Equals(CasePriorHistoryStruc struc) {
            bool bRetVal = true;

            if (CasePriorHistoryId != struc.CasePriorHistoryId) { return (false); }
            if (CaseProductId != struc.CaseProductId) { return (false); }
            // Exact double comparison: 0.1 + 0.2 does not equal 0.3, and NaN never equals itself.
            if (PriorValue != struc.PriorValue) { return (false); }

            return (bRetVal);
        }

        public int CompareTo(CasePriorHistoryStruc ls) {
            return Compare(this, ls);
        }

        public int Compare(CasePriorHistoryStruc ls, CasePriorHistoryStruc rs) {
            int iRetval = 0;

            // Orders by NextInsertedId, then id; records sharing a NextInsertedId, such as 0 after
            // Clear, fall back to id order.
            iRetval = ls.NextInsertedId.CompareTo(rs.NextInsertedId);
            if (iRetval == 0) {
                iRetval = ls.CasePriorHistoryId.CompareTo(rs.CasePriorHistoryId);
            }

            return iRetval;
        }
    }
}
