/*
 * Defines columns for incremental property settings and property labels. Two static classes pair
 * writable int positions with label strings, enums number the label and stream-property columns
 * from 0, and enums name the added, changed and deleted list events. Positions are internal and
 * start at 0 until assigned.
 */
namespace PRIVARA.PhdSql.Tables
{
	// ========================================================================
	//      private variables holding IncrProbLabel column position numbers
	// ========================================================================
	public static class IncrPropLabelConst
	{
		/// <summary>
		/// The twelve fields after the two ids each pair with a label of the same name.
		/// </summary>
		internal static int CorpScenarioIdPos;
		internal static int CaseIdPos;
		internal static int DailyDataPos;
		internal static int InvestmentsPos;
		internal static int MonthlyHistoryPos;
		internal static int OwnershipPos;
		internal static int ProjectionsAllPos;
		internal static int FiscalModelsPos;
		internal static int EcoOptionsPos;
		internal static int GeneralInfoPos;
		internal static int TestDataPos;
		internal static int RevenuePos;
		internal static int ExpensePos;
		internal static int ShrinkagePos;

		internal const string CorpScenarioIdLbl = "CorpScenarioId";
		internal const string CaseIdLbl = "CaseId";
		internal const string DailyDataLbl = "DailyData";
		internal const string InvestmentsLbl = "Investments";
		internal const string MonthlyHistoryLbl = "MonthlyHistory";
		internal const string OwnershipLbl = "Ownership";
		internal const string ProjectionsAllLbl = "ProjectionsAll";
		internal const string FiscalModelsLbl = "FiscalModels";
		internal const string EcoOptionsLbl = "EcoOptions";
		internal const string GeneralInfoLbl = "GeneralInfo";
		internal const string TestDataLbl = "TestData";
		internal const string RevenueLbl = "Revenue";
		/// <summary>
		/// The text is "Expenses", plural, unlike the field name ExpensePos.
		/// </summary>
		internal const string ExpenseLbl = "Expenses";
		internal const string ShrinkageLbl = "Shrinkage";
	}
	// ========================================================================
	//      private variables holding IncrProbLabel column position numbers
	// ========================================================================
	public static class IncrPropLblConst
	{
		/// <summary>
		/// Separate from IncrPropLabelConst: this holds positions for the property label list
		/// itself, only an id and a label.
		/// </summary>
		internal static int IncrPropertyLabelIdPos;
		internal static int LabelPos;

		internal const string IncrPropertyLabelIdLbl = "IncrPropertyLabelId";
		internal const string LabelLbl = "Label";
	}

	/// <summary>enumeration containing event names for IncrPropertyLabels</summary>
	public enum IncrPropertyLabelsEvEnum
	{
		/// <summary>IncrPropertyLabels added event name</summary>
		IncrPropertyLabelsListAdded,
		/// <summary>IncrPropertyLabels changed event name</summary>
		IncrPropertyLabelsListChanged,
		/// <summary>IncrPropertyLabels deleted event name</summary>
		IncrPropertyLabelsListDeleted,
	}
	/// <summary>
	/// incrPropertyLabelId is 0 and label is 1.
	/// </summary>
	enum IncrPropertyLabelsColId
	{
		incrPropertyLabelId,
		label
	}
	/// <summary>
	/// Values run from corpScenarioId 0 to useParent 3.
	/// </summary>
	enum IncrementalStreamPropertiesColId
	{
		corpScenarioId,
		caseId,
		streamCategoryId,
		useParent
	}
	/// <summary>enumeration containing event names for incremental properties</summary>
	public enum IncrmentalPropertiesEvEnum
	{
		/// <summary>Increment Properties added event name</summary>
		IncrmentalPropertiesListAdded,
		/// <summary>Increment Properties changed event name</summary>
		IncrmentalPropertiesListChanged,
		/// <summary>Increment Properties deleted event name</summary>
		IncrmentalPropertiesListDeleted,
	}
}
