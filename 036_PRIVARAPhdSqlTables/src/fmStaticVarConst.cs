/*
 * Caches column positions for a result set so rows can be read by index instead of by name. Each
 * public Pos field starts at 0 and is filled by a PrimeOrdinals method, which asks the IPhdAdo for
 * the ordinal of the matching Lbl constant. The fields are static, so each prime overwrites the
 * positions any earlier reader set up for every caller in the process. Callers must prime against
 * the current result set before reading through any Pos field.
 */
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables {
	/// <summary>
	/// The Pos fields and Lbl constants pair by name: each xxxPos holds the ordinal of the column
	/// named by xxxLbl.
	/// </summary>
	public static  class fmStaticVarConst
	{
		#region statics
		/// <summary>
		/// These five positions are always looked up by PrimeOrdinals, whatever noDecks is.
		/// </summary>
		public static  int ModelCashTemplateIdPos = 0;
		public static  int csv_CorpStaticVariableIdPos = 0;
		public static  int csv_LabelPos = 0;
		public static  int csv_TypeOfPos = 0;
		public static  int csv_IsCashFormulaPos = 0;

		/// <summary>
		/// From here through ld_CumValPos the fields are set only when PrimeOrdinals runs with
		/// noDecks false; otherwise they keep their earlier value, which is 0 if never primed.
		/// </summary>
		public static  int md_ModelDeckIdPos = 0;
		public static  int ma_LabelPos = 0;
		public static  int md_ActionPos = 0;
		public static  int md_CapValuePos = 0;
		public static  int md_DoNotApplyCapPos = 0;
		public static  int md_LinkDateIdPos = 0;
		public static  int mds_ModelDeckSegmentIdPos = 0;
		public static  int mds_SequencePos = 0;
		public static  int mds_LengthPos = 0;
		public static  int mds_SegmentValuePos = 0;

		public static  int ld_LinkDateIdPos = 0;
		public static  int ld_CaseCaseIdPos = 0;
		public static  int ld_LinkDatePos = 0;
		public static  int ld_LinkTypePos = 0;
		public static  int ld_OffsetPos = 0;
		public static  int ld_ProductIdPos = 0;
		public static  int cp_LabelPos = 0;
		public static  int ld_LinkSegmentPos = 0;
		public static  int ld_CumValPos = 0;
		/// <summary>
		/// The mt_ fields and treePathPos are set only by PrimeOrdinalsWithStaticVars, never by
		/// PrimeOrdinals alone.
		/// </summary>
		public static  int mt_ParentIdPos = 0;
		public static  int mt_LabelPos = 0;
		public static  int mt_lvlPos = 0;
		public static  int mt_depthPos = 0;
		public static  int mt_NotesPos = 0;

		public static  int mt_AbbrPos = 0;
		public static  int mt_DoNotDeletePos = 0;
		public static  int treePathPos = 0;

		#region labels
		/// <summary>
		/// ModelCashTemplateId
		/// </summary>
		public const string ModelCashTemplateIdLbl = "ModelCashTemplateId";
		/// <summary>
		/// csv_CorpStaticVariableId
		/// </summary>
		public const string csv_CorpStaticVariableIdLbl = "csv_CorpStaticVariableId";
		/// <summary>
		/// csv_Label
		/// </summary>
		public const string csv_LabelLbl = "csv_Label";
		/// <summary>
		/// csv_TypeOf
		/// </summary>
		public const string csv_TypeOfLbl = "csv_TypeOf";
		/// <summary>
		/// csv_IsCashFormula
		/// </summary>
		public const string csv_IsCashFormulaLbl = "csv_IsCashFormula";

		/// <summary>
		/// md_ModelDeckId
		/// </summary>
		public const string md_ModelDeckIdLbl = "md_ModelDeckId";
		/// <summary>
		/// ma_Label
		/// </summary>
		public const string ma_LabelLbl = "ma_Label";
		/// <summary>
		/// md_Action
		/// </summary>
		public const string md_ActionLbl = "md_Action";
		/// <summary>
		/// md_CapValue
		/// </summary>
		public const string md_CapValueLbl = "md_CapValue";
		/// <summary>
		/// md_DoNotApplyCap
		/// </summary>
		public const string md_DoNotApplyCapLbl = "md_DoNotApplyCap";
		/// <summary>
		/// md_LinkDateId
		/// </summary>
		public const string md_LinkDateIdLbl = "md_LinkDateId";
		/// <summary>
		/// mds_ModelDeckSegmentId
		/// </summary>
		public const string mds_ModelDeckSegmentIdLbl = "mds_ModelDeckSegmentId";
		/// <summary>
		/// mds_Sequence
		/// </summary>
		public const string mds_SequenceLbl = "mds_Sequence";
		/// <summary>
		/// mds_Length
		/// </summary>
		public const string mds_LengthLbl = "mds_Length";
		/// <summary>
		/// mds_SegmentValue
		/// </summary>
		public const string mds_SegmentValueLbl = "mds_SegmentValue";


		/// <summary>
		/// ld_LinkDateId
		/// </summary>
		public const string ld_LinkDateIdLbl = "ld_LinkDateId";
		/// <summary>
		/// ld_CaseCaseId
		/// </summary>
		public const string ld_CaseCaseIdLbl = "ld_CaseCaseId";
		/// <summary>
		/// ld_LinkDate
		/// </summary>
		public const string ld_LinkDateLbl = "ld_LinkDate";
		/// <summary>
		/// ld_LinkType
		/// </summary>
		public const string ld_LinkTypeLbl = "ld_LinkType";
		/// <summary>
		/// ld_Offset
		/// </summary>
		public const string ld_OffsetLbl = "ld_Offset";
		/// <summary>
		/// ld_ProductId
		/// </summary>
		public const string ld_ProductIdLbl = "ld_ProductId";
		/// <summary>
		/// cp_Label
		/// </summary>
		public const string cp_LabelLbl = "cp_Label";
		/// <summary>
		/// ld_LinkSegment
		/// </summary>
		public const string ld_LinkSegmentLbl = "ld_LinkSegment";
		/// <summary>
		/// ld_CumVal
		/// </summary>
		public const string ld_CumValLbl = "ld_CumVal";
		/// <summary>
		/// mt_ParentId
		/// </summary>
		public const string mt_ParentIdLbl = "mt_ParentId";
		/// <summary>
		/// mt_Label
		/// </summary>
		public const string mt_LabelLbl = "mt_Label";
		/// <summary>
		/// mt_lvl
		/// </summary>
		public const string mt_lvlLbl = "mt_lvl";
		/// <summary>
		/// mt_depth
		/// </summary>
		public const string mt_depthLbl = "mt_depth";
		/// <summary>
		/// mt_Notes
		/// </summary>
		public const string mt_NotesLbl = "mt_Notes";

		/// <summary>
		/// mt_Abbr
		/// </summary>
		public const string mt_AbbrLbl = "mt_Abbr";
		/// <summary>
		/// mt_DoNotDelete
		/// </summary>
		public const string mt_DoNotDeleteLbl = "mt_DoNotDelete";
		/// <summary>
		/// treePath
		/// </summary>
		public const string treePathLbl = "treePath";
		#endregion labels
		#endregion statics

		#region methods
		/// <summary>
		/// Fills the Pos fields from the current result set by calling ado.GetOrdinal once per
		/// label. The noDecks flag lets a caller whose query has no deck, segment or link-date
		/// columns skip those lookups.
		/// </summary>
		public static  void PrimeOrdinals(IPhdAdo ado, bool noDecks = false) {
			ModelCashTemplateIdPos = ado.GetOrdinal(ModelCashTemplateIdLbl);
			csv_CorpStaticVariableIdPos = ado.GetOrdinal(csv_CorpStaticVariableIdLbl);
			csv_LabelPos = ado.GetOrdinal(csv_LabelLbl);
			csv_TypeOfPos = ado.GetOrdinal(csv_TypeOfLbl);
			csv_IsCashFormulaPos = ado.GetOrdinal(csv_IsCashFormulaLbl);
			// When noDecks is true the deck, segment and link-date fields are not touched. They
			// keep whatever the last prime stored, or 0, which is itself a valid column index. For
			// example, a noDecks prime after a full prime leaves md_ActionPos pointing at the
			// older result set's column.
			if (!noDecks) {
				md_ModelDeckIdPos = ado.GetOrdinal(md_ModelDeckIdLbl);
				ma_LabelPos = ado.GetOrdinal(ma_LabelLbl);
				md_ActionPos = ado.GetOrdinal(md_ActionLbl);
				md_CapValuePos = ado.GetOrdinal(md_CapValueLbl);
				md_DoNotApplyCapPos = ado.GetOrdinal(md_DoNotApplyCapLbl);
				md_LinkDateIdPos = ado.GetOrdinal(md_LinkDateIdLbl);
				mds_ModelDeckSegmentIdPos = ado.GetOrdinal(mds_ModelDeckSegmentIdLbl);
				mds_SequencePos = ado.GetOrdinal(mds_SequenceLbl);
				mds_LengthPos = ado.GetOrdinal(mds_LengthLbl);
				mds_SegmentValuePos = ado.GetOrdinal(mds_SegmentValueLbl);
				ld_LinkDateIdPos = ado.GetOrdinal(ld_LinkDateIdLbl);
				ld_CaseCaseIdPos = ado.GetOrdinal(ld_CaseCaseIdLbl);
				ld_LinkDatePos = ado.GetOrdinal(ld_LinkDateLbl);
				ld_LinkTypePos = ado.GetOrdinal(ld_LinkTypeLbl);
				ld_OffsetPos = ado.GetOrdinal(ld_OffsetLbl);
				ld_ProductIdPos = ado.GetOrdinal(ld_ProductIdLbl);
				cp_LabelPos = ado.GetOrdinal(cp_LabelLbl);
				ld_LinkSegmentPos = ado.GetOrdinal(ld_LinkSegmentLbl);
				ld_CumValPos = ado.GetOrdinal(ld_CumValLbl);
			}
		}
		/// <summary>
		/// Primes every position the result set needs, including the deck columns and the
		/// model-tree and treePath columns. The result set must therefore carry all of those
		/// columns.
		/// </summary>
		public static  void PrimeOrdinalsWithStaticVars(IPhdAdo ado) {
			// Passing false forces the deck, segment and link-date lookups, so this path never
			// skips them.
			PrimeOrdinals(ado, false);
			mt_ParentIdPos = ado.GetOrdinal(mt_ParentIdLbl);
			mt_LabelPos = ado.GetOrdinal(mt_LabelLbl);
			mt_lvlPos = ado.GetOrdinal(mt_lvlLbl);
			mt_depthPos = ado.GetOrdinal(mt_depthLbl);
			mt_NotesPos = ado.GetOrdinal(mt_NotesLbl);
			// mt_AbbrPos is assigned 0 directly, so reads through it use the first column whatever
			// the result set holds.
			mt_AbbrPos = 0;
			mt_DoNotDeletePos = ado.GetOrdinal(mt_DoNotDeleteLbl);

			// treePath is looked up last, after the mt_ columns. Its field is set only here.
			treePathPos = ado.GetOrdinal(treePathLbl);
		}
		#endregion methods
	}
}
