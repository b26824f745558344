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
    /// Structure representing Project Product.
    /// </para>
    /// </summary>
    public struct CaseProductProjectionStruc : IEquatable<CaseProductProjectionStruc>, System.Collections.Generic.IComparer<CaseProductProjectionStruc>, IComparable<CaseProductProjectionStruc> {
        public int CaseProductProjectionId { get; set; }
        public int CaseProjectionQualifierId { get; set; }
        public int ProductId { get; set; }
        public bool LockMajorEUR { get; set; }

        /// <summary>
        /// Retrieve the <see cref="ProjectionBasisEnum"/> for current <see cref="CaseProductProjection"/> record.
        /// </summary>
        public PRIVARA.Common.ProjectionBasisEnum ProjectionBasis { get; set; }

        /// <summary>
        /// Retrieve the <see cref="History_BasisEnum"/> for current <see cref="CaseProductProjection"/> record.
        /// </summary>
        public PRIVARA.Common.History_BasisEnum HistoryBasis { get; set; }

        /// <summary>
        /// The number of <see cref="RiasDateTime"/> ticks to offset the major phase from the product's start date for the <see cref="ModelProjection"/>.
        /// If this field is 0 it is not used during the generation of the <see cref="ForecastMajorPhase"/> and <see cref="ForecastMajorPhaseSeg"/> table records.
        /// </summary>
        public long StartDateOffset { get; set; }

        /// <summary>
        /// The Expression in cases we are adding or subtracting initial production
        /// Default (0) is produce all the production as history or equal to Qi
        /// Option (-1) will subtract Qi out of the calculation Eqn(Qi - Qi_Offset)
        /// Option (1,2, etc.) will add percentage Qi out of the calculation Eqn(Qi + (Qi * Qi_Offset/100))
        /// </summary>
        public double QiOffset { get; set; }

        /// <summary>
        /// The Expression in cases we are subtracting cumulative from cumulative production
        /// Default (0) is to calculate the remaining
        /// Else will subtract the offset out of the calculation Expr(Cum - Cum_Offset)
        /// </summary>
        public double BeginCumOffset { get; set; }

        /// <summary>
        /// The <see cref="ModelProjection"/> records belonging to this product projection.
        /// </summary>
        public PRIVARA.PhdSql.Tables.Base.phdBaseListCl<ModelProjectionStruc> modelProjections { get; internal set; }

        public int ModelProjectionIndex { get; set; }

        public RecordStatus Status { get; set; }

        public int NextInsertedId { get; set; }

        /// <summary>
        /// Resets to the cleared state with id -1. ProjectionBasis, HistoryBasis, modelProjections
        /// and ModelProjectionIndex are not touched and keep their current values.
        /// </summary>
        public void Clear() {
            // NOTE! This method is not overriden as it is a structure
            CaseProductProjectionId = -1;
            CaseProjectionQualifierId = 0;
            // 0, so a cleared record carries no start offset; by the StartDateOffset
            // description, 0 leaves it out of major phase generation.
            StartDateOffset = 0;
            QiOffset = 0.0;
            BeginCumOffset = 0.0;
            NextInsertedId = 0;

            ProductId = 0;
            LockMajorEUR = false;

            // Status field restoration
            Status = RecordStatus.Clean;
        }

        /// <summary>
        /// A null argument or a value of another type throws on the cast.
        /// </summary>
        public override bool Equals(object struc) {
            return Equals((CaseProductProjectionStruc)struc);
        }

        public static bool operator ==(CaseProductProjectionStruc leftSide, CaseProductProjectionStruc rightSide) {
            return leftSide.Equals(rightSide);
        }

        public static bool operator !=(CaseProductProjectionStruc leftSide, CaseProductProjectionStruc rightSide) {
            return !(leftSide.Equals(rightSide));
        }

        public override string ToString() {
            return ("");
        }

        public override int GetHashCode() {
            return (base.GetHashCode());
        }

        /// <summary>
        /// Ignores CaseProjectionQualifierId, LockMajorEUR, modelProjections, ModelProjectionIndex,
        /// Status and NextInsertedId, so changing only these leaves two records equal.
        /// </summary>
        public bool Equals(CaseProductProjectionStruc struc) {
            bool bRetVal = true;

            if (CaseProductProjectionId != struc.CaseProductProjectionId) { return (false); }
            if (ProductId != struc.ProductId) { return (false); }
            if (ProjectionBasis != struc.ProjectionBasis) { return (false); }
            if (HistoryBasis != struc.HistoryBasis) { return (false); }
            if (StartDateOffset != struc.StartDateOffset) { return (false); }
            // The offsets are doubles compared exactly, so a value that differs only by rounding
            // counts as changed.
            if (QiOffset != struc.QiOffset) { return (false); }
            if (BeginCumOffset != struc.BeginCumOffset) { return (false); }

            return (bRetVal);
        }

        public int CompareTo(CaseProductProjectionStruc ls) {
            return Compare(this, ls);
        }

        /// <summary>
        /// Sorts by qualifier, then product; the record id is not used, so two records for the same
        /// qualifier and product return 0 here even when Equals says they differ.
        /// </summary>
        public int Compare(CaseProductProjectionStruc ls, CaseProductProjectionStruc rs) {
            int iRetval = 0;

            iRetval = ls.CaseProjectionQualifierId.CompareTo(rs.CaseProjectionQualifierId);
            if (iRetval == 0) {
                iRetval = ls.ProductId.CompareTo(rs.ProductId);
            }

            return iRetval;
        }
    }
}
