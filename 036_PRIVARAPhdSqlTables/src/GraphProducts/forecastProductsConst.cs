/*
 * Adds nineteen int position fields and nineteen label constants to forecastProductsConst, pairing
 * each field with the label of the same stem. The ints are writable statics that start at zero,
 * and the labels are fixed text.
 */
using System;

namespace PRIVARA.PhdSql.Tables.GraphProducts {
    #region Constants
    public static partial class forecastProductsConst {
        internal static int
            CaseIdPos,
            CaseProjectionQualifierIdPos,
            QualifierIdPos,
            CaseProductProjectionIdPos,
            ProductIdPos,
            ProductTypeIdPos,
            ModelProjectionIdPos,
            StartDatePos,
            ld_CaseCaseIdPos,
            ld_LinkTypePos,
            ld_OffsetPos,
            ld_ProductIdPos,
            ld_LinkSegmentPos,
            ld_CumValPos,
            LockMajEURPos,
            CumXProdPos,
            ProjHasPrecedencePos,
            HistoryBasisPos,
            ProjectionBasisPos;
        internal const String CaseIdLbl = "CaseId";
        internal const String CaseProjectionQualifierIdLbl = "CaseProjectionQualifierId";
        internal const String QualifierIdLbl = "QualifierId";
        internal const String CaseProductProjectionIdLbl = "CaseProductProjectionId";
        internal const String ProductIdLbl = "ProductId";
        internal const String ProductTypeIdLbl = "ProductTypeId";
        /// <summary>
        /// This shares its text with seg_ModelProjectionIdLbl in the segment half of the class.
        /// </summary>
        internal const String ModelProjectionIdLbl = "ModelProjectionId";
        internal const String StartDateLbl = "StartDate";
        /// <summary>
        /// The ld_ labels keep their prefix inside the text itself, unlike most other labels in
        /// this class.
        /// </summary>
        internal const String ld_CaseCaseIdLbl = "ld_CaseCaseId";
        internal const String ld_LinkTypeLbl = "ld_LinkType";
        internal const String ld_OffsetLbl = "ld_Offset";
        internal const String ld_ProductIdLbl = "ld_ProductId";
        internal const String ld_LinkSegmentLbl = "ld_LinkSegment";
        internal const String ld_CumValLbl = "ld_CumVal";
        /// <summary>
        /// The text differs from the stem here: LockMajEUR maps to "LockMajorEUR" and CumXProd maps
        /// to "CumXProductId", so search by the label text rather than the field name.
        /// </summary>
        internal const String LockMajEURLbl = "LockMajorEUR";
        internal const String CumXProdLbl = "CumXProductId";
        internal const String ProjHasPrecedenceLbl = "ProjectionHasPrecedence";
        internal const String HistoryBasisLbl = "HistoryBasis";
        internal const String ProjectionBasisLbl = "ProjectionBasis";
    }
    #endregion
}
