/*
 * Holds 35 column ordinals and 35 matching names for model data that combines deck types (mdt_),
 * decks (md_), ma_ columns, link dates (ld_), deck segments (mds_), and cp_ and mm_ columns. Each
 * …Pos field is a public static int with no initializer, so it reads 0 until assigned and is
 * shared by every caller; each …Lbl constant gives the column name for the field of the same stem.
 */
using System.Linq;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Column positions and labels of the models data returned from server side
    /// </summary>
    public static class ModelsOrdinals
    {
        #region positions
        public static int mdt_DeckTypeIdPos;
        public static int mdt_ModelDeckLabelPos;
        /// <summary>
        /// md_ModelDeckIdPos, mds_ModelDeckIdPos and mm_ModelDeckIdPos are three ordinals for three
        /// differently prefixed columns, so the three deck-id columns are read separately.
        /// </summary>
        public static int md_ModelDeckIdPos;
        public static int md_ActionPos;
        public static int md_CapValuePos;
        public static int ma_ProductIdPos;
        /// <summary>
        /// ma_DeckTypeIdPos and mdt_DeckTypeIdPos likewise point at separate columns, named
        /// "ma_DeckTypeId" and "mdt_DeckTypeId".
        /// </summary>
        public static int ma_DeckTypeIdPos;
        public static int md_DoNotApplyCapPos;
        public static int md_IsPublishedPos;
        public static int ma_LabelPos;
        public static int md_LinkDateIdPos;
        public static int md_FixedEscalationPos;
        public static int md_UntilMajorCapPos;
        public static int ma_CurrencyIdPos;
        public static int md_UnitIdPos;
        /// <summary>
        /// The D-prefixed unit fields (md_DUnitIdPos, md_DUnitLabelPos) are a second unit id and
        /// label pair, distinct from md_UnitIdPos and md_UnitLabelPos.
        /// </summary>
        public static int md_DUnitIdPos;
        public static int md_UnitLabelPos;
        public static int md_DUnitLabelPos;
        public static int ld_LinkDateIdPos;
        public static int ld_LinkDatePos;
        public static int ld_CaseCaseIdPos;
        public static int ld_CumValPos;
        public static int ld_LinkSegmentPos;
        /// <summary>
        /// ld_LinkTimePos has no counterpart among the link-date fields of ModelModelsOrdinals or
        /// CaseOverStaticConst.
        /// </summary>
        public static int ld_LinkTimePos;
        public static int ld_LinkTypePos;
        public static int ld_OffsetPos;
        public static int ld_ProductIdPos;
        public static int mds_ModelDeckSegmentIdPos;
        public static int mds_ModelDeckIdPos;
        public static int mds_LengthPos;
        public static int mds_SegmentValuePos;
        public static int mds_SequencePos;
        public static int cp_LabelPos;
        public static int md_IsEnergyPos;
        public static int mm_ModelDeckIdPos;
        #endregion

        #region Labels
        public const string mdt_DeckTypeIdLbl = "mdt_DeckTypeId";
        public const string mdt_ModelDeckLabelLbl = "mdt_ModelDeckLabel";
        public const string md_ModelDeckIdLbl = "md_ModelDeckId";
        public const string md_ActionLbl = "md_Action";
        public const string md_CapValueLbl = "md_CapValue";
        public const string ma_ProductIdLbl = "ma_ProductId";
        public const string ma_DeckTypeIdLbl = "ma_DeckTypeId";
        public const string md_DoNotApplyCapLbl = "md_DoNotApplyCap";
        public const string md_IsPublishedLbl = "md_IsPublished";
        public const string ma_LabelLbl = "ma_Label";
        public const string md_LinkDateIdLbl = "md_LinkDateId";
        public const string md_FixedEscalationLbl = "md_FixedEscalation";
        public const string md_UntilMajorCapLbl = "md_UntilMajorCap";
        public const string ma_CurrencyIdLbl = "ma_CurrencyId";
        public const string md_UnitIdLbl = "md_UnitId";
        public const string md_DUnitIdLbl = "md_DUnitId";
        public const string md_UnitLabelLbl = "md_UnitLabel";
        public const string md_DUnitLabelLbl = "md_DUnitLabel";
        public const string ld_LinkDateIdLbl = "ld_LinkDateId";
        public const string ld_LinkDateLbl = "ld_LinkDate";
        public const string ld_CaseCaseIdLbl = "ld_CaseCaseId";
        public const string ld_CumValLbl = "ld_CumVal";
        public const string ld_LinkSegmentLbl = "ld_LinkSegment";
        public const string ld_LinkTimeLbl = "ld_LinkTime";
        public const string ld_LinkTypeLbl = "ld_LinkType";
        public const string ld_OffsetLbl = "ld_Offset";
        public const string ld_ProductIdLbl = "ld_ProductId";
        public const string mds_ModelDeckSegmentIdLbl = "mds_ModelDeckSegmentId";
        public const string mds_ModelDeckIdLbl = "mds_ModelDeckId";
        public const string mds_LengthLbl = "mds_Length";
        public const string mds_SegmentValueLbl = "mds_SegmentValue";
        public const string mds_SequenceLbl = "mds_Sequence";
        /// <summary>
        /// cp_LabelLbl keeps the cp_ prefix in its value, matching ModelModelsOrdinals.cp_LabelLbl.
        /// </summary>
        public const string cp_LabelLbl = "cp_Label";
        /// <summary>
        /// Unlike its neighbours, md_IsEnergyLbl carries no prefix: the column is named "IsEnergy",
        /// the same name used by ModelModelsOrdinals.IsEnergyLbl and ConstantsCaseProd.IsEnergyLbl.
        /// </summary>
        public const string md_IsEnergyLbl = "IsEnergy";
        public const string mm_ModelDeckIdLbl = "mm_ModelDeckId";
        #endregion
    }
}
