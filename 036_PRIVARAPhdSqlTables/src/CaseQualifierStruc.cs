/*
 * Holds one case qualifier row as a value type with a record status. Equals and GetHashCode use
 * the same five integer columns, so equal rows get the same hash. Ordering looks only at
 * CaseQualifierId.
 */
using System;
using System.Data.SqlClient;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

using PRIVARA;
using PRIVARA.Common;
using PRIVARA.Constants;

namespace PRIVARA.PhdSql.Tables {
    /// <summary>
    /// <para>
    /// Structure for Case Qualifiers
    /// </para>
    /// </summary>
    public struct CaseQualifierStruc : IEquatable<CaseQualifierStruc>, System.Collections.Generic.IComparer<CaseQualifierStruc>, IComparable<CaseQualifierStruc> {
        public int CaseQualifierId { get; set; }
        public int CorpScenarioId { get; set; }
        public int CaseCaseId { get; set; }
        public int CorpQualifierTypeId { get; set; }
        public int QualifierHasData { get; set; }
        public RecordStatus Status { get; set; }

        /// <summary>
        /// Resets every declared property: the id to -1, the other integers to zero and Status to
        /// Clean.
        /// </summary>
        public void Clear() {
            // NOTE! This method is not overriden as it is a structure
            CaseQualifierId = -1;
            CorpScenarioId = 0;
            CaseCaseId = 0;
            CorpQualifierTypeId = 0;
            QualifierHasData = 0;
            Status = RecordStatus.Clean;
        }

        /// <summary>
        /// Convenient override for the <see cref="Equals"/> method.
        /// </summary>
        public override bool Equals(object struc) {
            // Unboxes without a type check, so null throws NullReferenceException and any other
            // type throws InvalidCastException.
            return Equals((CaseQualifierStruc)struc);
        }

        /// <summary>
        /// The outcome is decided by Equals(CaseQualifierStruc), the same test that != negates.
        /// </summary>
        public static bool operator ==(CaseQualifierStruc leftSide, CaseQualifierStruc rightSide) {
            if ((Object)leftSide == (Object)rightSide) return true;
            if ((Object)leftSide == null || (Object)rightSide == null) return false;
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(CaseQualifierStruc leftSide, CaseQualifierStruc rightSide) {
            return !(leftSide.Equals(rightSide));
        }

        public override string ToString() {
            return ("");
        }

        public override int GetHashCode() {
            // Each column is folded in with a multiplier of 31, and overflow wraps because of
            // unchecked. For ids 1, 2, 3, 4, 5 the steps give 33, 1026, 31810, then 986115.
            return unchecked((((CaseQualifierId * 31 + CorpScenarioId) * 31 + CaseCaseId) * 31 + CorpQualifierTypeId) * 31 + QualifierHasData);
        }

        /// <summary>
        /// Status is not compared, so two rows that differ only in status count as equal.
        /// </summary>
        public bool Equals(CaseQualifierStruc struc) {
            bool bRetVal = true;

            if (CaseQualifierId != struc.CaseQualifierId) { return (false); }
            if (CorpScenarioId != struc.CorpScenarioId) { return (false); }
            if (CaseCaseId != struc.CaseCaseId) { return (false); }
            if (CorpQualifierTypeId != struc.CorpQualifierTypeId) { return (false); }

            if (QualifierHasData != struc.QualifierHasData) { return (false); }

            return (bRetVal);
        }

        public int CompareTo(CaseQualifierStruc ls) {
            return Compare(this, ls);
        }

        /// <summary>
        /// Sorts by CaseQualifierId alone, so a cleared row with -1 comes before a row with id 4.
        /// Rows that share an id tie even when their other columns differ.
        /// </summary>
        public int Compare(CaseQualifierStruc ls, CaseQualifierStruc rs) {
            int iRetval = 0;

            if (iRetval == 0) {
                iRetval = ls.CaseQualifierId.CompareTo(rs.CaseQualifierId);
            }

            return iRetval;
        }
    }
}
