/*
 * Gives each of 27 model deck columns a public static ordinal (…Pos) and a name constant (…Lbl),
 * paired by stem. The ordinals carry no initializer, so all read 0 until assigned, and one
 * assignment is visible to every caller in the process. The columns span the deck itself, its link
 * date and its segments.
 */
using System;
using System.Linq;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Column positions and labels of the model deck data returned from server side
    /// </summary>
    public static class ModelModelsOrdinals
    {
        #region positions
        public static int ModelDeckIdPos;
        public static int CurrencyIdPos;
        public static int UnitIdPos;
        public static int LabelPos;
        public static int DeckTypeIdPos;
        public static int CorpProductIdPos;
        public static int ActionPos;
        public static int CapValuePos;
        public static int DoNotApplyCapPos;
        /// <summary>
        /// LinkDateIdPos through CumValPos cover the link-date columns; among their labels only
        /// ProductIdLbl carries the ld_ prefix.
        /// </summary>
        public static int LinkDateIdPos;
        public static int CaseCaseIdPos;
        public static int LinkDatePos;
        public static int LinkTypePos;
        public static int OffsetPos;
        public static int ProductIdPos;
        public static int LinkSegmentPos;
        public static int CumValPos;
        public static int TypeOfPos;
        public static int FixedEscalationPos;
        public static int UntilMajorCapPos;
        public static int ModelDeckSegmentIdPos;
        public static int SequencePos;
        public static int LengthPos;
        public static int SegmentValuePos;
        public static int cp_LabelPos;
        public static int MM_LinkIdPos;
        public static int IsEnergyPos;
        #endregion

        #region Labels
        public const string ModelDeckIdLbl = "ModelDeckId";
        public const string CurrencyIdLbl = "CurrencyId";
        public const string UnitIdLbl = "UnitId";
        public const string LabelLbl = "Label";
        public const string DeckTypeIdLbl = "DeckTypeId";
        /// <summary>
        /// CorpProductIdLbl names "ProductId" while ProductIdLbl names "ld_ProductId", so the two
        /// identifiers address different columns despite their similar names.
        /// </summary>
        public const string CorpProductIdLbl = "ProductId";
        public const string ActionLbl = "Action";
        public const string CapValueLbl = "CapValue";
        public const string DoNotApplyCapLbl = "DoNotApplyCap";
        public const string LinkDateIdLbl = "LinkDateId";
        public const string CaseCaseIdLbl = "CaseCaseId";
        public const string LinkDateLbl = "LinkDate";
        public const string LinkTypeLbl = "LinkType";
        public const string OffsetLbl = "Offset";
        public const string ProductIdLbl = "ld_ProductId";
        public const string LinkSegmentLbl = "LinkSegment";
        public const string CumValLbl = "CumVal";
        public const string TypeOfLbl = "TypeOf";
        public const string FixedEscalationLbl = "FixedEscalation";
        public const string UntilMajorCapLbl = "UntilMajorCap";
        public const string ModelDeckSegmentIdLbl = "ModelDeckSegmentId";
        public const string SequenceLbl = "Sequence";
        public const string LengthLbl = "Length";
        public const string SegmentValueLbl = "SegmentValue";
        /// <summary>
        /// The names cp_Label and IsEnergy are also used in ModelsOrdinals, whose cp_LabelPos and
        /// md_IsEnergyPos are separate fields, so assigning one class's ordinal leaves the other's
        /// unchanged.
        /// </summary>
        public const string cp_LabelLbl = "cp_Label";
        public const string MM_LinkIdLbl = "MM_LinkId";
        public const string IsEnergyLbl = "IsEnergy";
        #endregion
    }
}
