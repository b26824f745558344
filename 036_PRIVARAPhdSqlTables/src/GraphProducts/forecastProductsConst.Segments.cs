/*
 * Adds three groups of names to forecastProductsConst, pairing each static int position field with
 * a string label constant of the same stem. The int fields can be written and start at zero, so
 * every position reads as the first slot until it is assigned. The labels are fixed text.
 */
using System;

namespace PRIVARA.PhdSql.Tables.GraphProducts {
    #region Constants
    public static partial class forecastProductsConst {
        /// <summary>
        /// There are fourteen positions for the segment group, and each matches one of the fourteen
        /// labels below by stem.
        /// </summary>
        internal static int
            SegIdPos,
            seg_ModelProjectionIdPos,
            SegNdxPos,
            TypeCurvePos,
            SegmentLengthPos,
            Q_BegPos,
            Q_EndPos,
            DeclinePos,
            BFactorPos,
            DeclMinPos,
            SolveForPos,
            DeclineTypePos,
            LockScheduledVolumePos,
            mi_productIdPos;
        internal const String SegIdLbl = "ModelProjSegmentId";
        /// <summary>
        /// This has the same text as ModelProjectionIdLbl in the other half of this class, so a
        /// lookup by text alone cannot tell the two apart.
        /// </summary>
        internal const String seg_ModelProjectionIdLbl = "ModelProjectionId";
        internal const String SegNdxLbl = "Segment";
        internal const String TypeCurveLbl = "ProjectionType";
        internal const String SegmentLengthLbl = "SegmentLength";
        internal const String Q_BegLbl = "Qi";
        internal const String Q_EndLbl = "Qf";
        internal const String DeclineLbl = "Decline";
        internal const String BFactorLbl = "BFactor";
        internal const String DeclMinLbl = "DMin";
        internal const String SolveForLbl = "SolveFor";
        internal const String DeclineTypeLbl = "DeclineType";
        internal const String LockScheduledVolumeLbl = "LockScheduledVolume";
        /// <summary>
        /// The first letter is lower case, unlike "ProductId" in ProductIdLbl, so a case-sensitive
        /// comparison treats them as different labels.
        /// </summary>
        internal const String mi_productIdLbl = "productId";

        internal static int
            ModelProjSchedSegmentIdPos,
            mpss_ModelProjSegmentIdPos,
            mpss_MonthOffsetPos,
            mpss_ProductValuePos;
        internal const String ModelProjSchedSegmentIdLbl = "ModelProjSchedSegmentId";
        internal const String mpss_ModelProjSegmentIdLbl = "mpss_ModelProjSegmentId";
        /// <summary>
        /// This has the same text as mpds_MonthOffsetLbl, and ProductValue repeats the same way, so
        /// only the prefixed id labels tell the two groups apart.
        /// </summary>
        internal const String mpss_MonthOffsetLbl = "MonthOffset";
        internal const String mpss_ProductValueLbl = "ProductValue";

        internal static int
            ModelProjDeckSegmentIdPos,
            mpds_ModelProjSegmentIdPos,
            SequencePos,
            mpds_MonthOffsetPos,
            mpds_ProductValuePos;
        internal const String ModelProjDeckSegmentIdLbl = "ModelProjDeckSegmentId";
        internal const String mpds_ModelProjSegmentIdLbl = "mpds_ModelProjSegmentId";
        internal const String SequenceLbl = "Sequence";
        internal const String mpds_MonthOffsetLbl = "MonthOffset";
        internal const String mpds_ProductValueLbl = "ProductValue";
    }
    #endregion
}
