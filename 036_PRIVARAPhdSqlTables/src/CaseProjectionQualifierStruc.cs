/*
 * Holds one case projection qualifier row as a value type, with its record status and a list of
 * product projections. Clear resets the row with id -1. Equals and the operators judge sameness
 * from five stored columns, while Compare and CompareTo order rows by case and corp qualifier, so
 * sorting and equality look at different fields.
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
    /// Structure for Case Projection Qualifiers
    /// </para>
    /// </summary>
    public struct CaseProjectionQualifierStruc : IEquatable<CaseProjectionQualifierStruc>,
        System.Collections.Generic.IComparer<CaseProjectionQualifierStruc>, IComparable<CaseProjectionQualifierStruc> {
        public int CaseProjectionQualifierId { get; set; }
        public int CaseCaseId { get; set; }
        public int CorpQualifierId { get; set; }
        public bool ProjectionHasPrecedence { get; set; }
        public int RecompletionOffset { get; set; }
        public DateTime ParentEcl { get; set; }
        public int lookupCaseId { get; set; }
        internal int HasData { get; set; }
        public int ModelPhaseConfigurationId { get; set; }

        public PRIVARA.PhdSql.Tables.Base.phdBaseListCl<CaseProductProjectionStruc> productProjectionList;

        public RecordStatus Status { get; set; }

        public int NextInsertedId { get; set; }

        /// <summary>
        /// Sets the id to -1, the other five listed columns to zero or false, and Status to Clean.
        /// ParentEcl, lookupCaseId, HasData, ModelPhaseConfigurationId and productProjectionList
        /// keep their values.
        /// </summary>
        public void Clear() {
            // NOTE! This method is not overriden as it is a structure
            CaseProjectionQualifierId = -1;
            CaseCaseId = 0;
            CorpQualifierId = 0;
            ProjectionHasPrecedence = false;
            RecompletionOffset = 0;
            NextInsertedId = 0;

            Status = RecordStatus.Clean;
        }

        public override bool Equals(object struc) {
            // Unboxes without a type check, so a null argument throws NullReferenceException and
            // any other type throws InvalidCastException.
            return Equals((CaseProjectionQualifierStruc)struc);
        }

        public static bool operator ==(CaseProjectionQualifierStruc leftSide, CaseProjectionQualifierStruc rightSide) {
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(CaseProjectionQualifierStruc leftSide, CaseProjectionQualifierStruc rightSide) {
            return !(leftSide.Equals(rightSide));
        }

        public override string ToString() {
            return ("");
        }

        public override int GetHashCode() {
            return (base.GetHashCode());
        }

        /// <summary>
        /// Stops at the first differing column among id, case, corp qualifier, precedence flag and
        /// recompletion offset. Status, NextInsertedId and the list are not compared.
        /// </summary>
        public bool Equals(CaseProjectionQualifierStruc struc) {
            bool bRetVal = true;

            if (CaseProjectionQualifierId != struc.CaseProjectionQualifierId) { return (false); }
            if (CaseCaseId != struc.CaseCaseId) { return (false); }
            if (CorpQualifierId != struc.CorpQualifierId) { return (false); }
            if (ProjectionHasPrecedence != struc.ProjectionHasPrecedence) { return (false); }
            if (RecompletionOffset != struc.RecompletionOffset) { return (false); }
            return (bRetVal);
        }

        public int CompareTo(CaseProjectionQualifierStruc ls) {
            return Compare(this, ls);
        }

        /// <summary>
        /// Orders by CaseCaseId, then CorpQualifierId: case 7 with qualifier 3 sorts before case 7
        /// with qualifier 5, and both sort before case 8 with qualifier 1. Rows with the same case
        /// and qualifier but different ids return 0 here, though Equals calls them different.
        /// </summary>
        public int Compare(CaseProjectionQualifierStruc ls, CaseProjectionQualifierStruc rs) {
            int iRetval = 0;

            iRetval = ls.CaseCaseId.CompareTo(rs.CaseCaseId);
            if (iRetval == 0) {
                iRetval = ls.CorpQualifierId.CompareTo(rs.CorpQualifierId);
            }

            return iRetval;
        }
    }
}
