/*
 * Gathers the column positions and column names for several report tables. These cover report
 * names, report graphs (rg_ prefix), special report tables, output tables and output columns. Each
 * Pos field is a settable static int that starts at 0. Each Lbl constant holds the column name,
 * which usually matches the stem of its Pos field. Two public prefixes for schema and database
 * names also live here.
 */
namespace PRIVARA.PhdSql.Tables.Rpt {
	static class ReportsConst {
		internal static int ReportNamesIdPos;
		internal static int ReportNamePos;
		internal static int GroupLabelPos;
		internal static int LabelPos;
		internal static int ReportsXmlPos;
		internal static int ReportTypePos;
		internal static int ecoOutputPos;
		internal static int numberYearsPos;
		internal static int numberMonthsPos;
		/// <summary>
		/// DoNotDeletePos has a label of its own, DoNotDeleteLbl, which is declared further down
		/// among the rg_ labels.
		/// </summary>
		internal static int DoNotDeletePos;
		internal static int hashCodePos;
		internal static int InTestModePos;

		internal static int ShowGraphsPos;
		internal static int AllowGraphsPos;
		internal static int AllowMultiScenarioPos;

		internal static int rg_ReportNamesIdPos;
		internal static int rg_ReportPositionPos;
		internal static int rg_GraphNamePos;
		internal static int rg_SlotNumberPos;

		internal static int ReportSpecialNamesIdPos;
		internal static int RptSpecialNamesIdPos;
		internal static int RptSpecialLabelPos;

		internal const string ReportNamesIdLbl = "ReportNamesId";
		internal const string ReportNameLbl = "ReportName";
		internal const string GroupLabelLbl = "GroupLabel";
		internal const string LabelLbl = "Label";
		internal const string ReportsXmlLbl = "ReportsXml";
		internal const string ReportTypeLbl = "ReportType";
		internal const string EcoOutputLbl = "EcoOutput";
		internal const string hashCodeLbl = "hashCode";
		internal const string numberYearsLbl = "NumberYears";
		internal const string numberMonthsLbl = "NumberMonths";
		internal const string InTestModeLbl = "InTestMode";

		internal const string ShowGraphsLbl = "ShowGraphs";
		internal const string AllowGraphsLbl = "AllowGraphs";
		internal const string AllowMultiScenarioLbl = "AllowMultiScenario";

		internal const string rg_ReportNamesIdLbl = "rg_ReportNamesId";
		internal const string rg_ReportPositionLbl = "rg_ReportPosition";
		/// <summary>
		/// The graph name column is "rg_Name", not "rg_GraphName".
		/// </summary>
		internal const string rg_GraphNameLbl = "rg_Name";
		internal const string rg_SlotNumberLbl = "rg_slotNumber";
		internal const string DoNotDeleteLbl = "DoNotDelete";

		internal const string ReportSpecialNamesIdLbl = "ReportSpecialTablesId";
		/// <summary>
		/// This holds the same string as ReportNamesIdLbl, so looking up either name finds the same
		/// column.
		/// </summary>
		internal const string RptSpecialNamesIdLbl = "ReportNamesId";
		internal const string RptSpecialLabelLbl = "RptSpecialLabel";

		/// <summary>
		/// Both prefixes end in a dot so they can be joined straight onto a name. For example,
		/// RptDataBaseLabel + RptDataSchemaLabel + "X" gives "PhdReports.RptData.X".
		/// </summary>
		public const string RptDataSchemaLabel = "RptData.";
		public const string RptDataBaseLabel = "PhdReports.";

		internal static int OutputTablesIdPos;
		internal static int OutputLabelPos;
		internal static int OutputProtectionPos;
		internal static int UserIdPos;

		internal const string OutputTablesIdLbl = "OutputTablesId";
		/// <summary>
		/// This holds the same string as LabelLbl, so a column lookup by name cannot tell the
		/// output table label from the report label.
		/// </summary>
		internal const string OutputLabelLbl =  "Label";
		/// <summary>
		/// The column name contains a space, so any SQL that uses it as an identifier has to quote
		/// it.
		/// </summary>
		internal const string OutputProtectionLbl = "Table Protection";
		internal const string UserIdLbl = "UserId";

		internal static int OutputColsIdPos;
		internal static int ColtOutputTablesIdPos;
		internal static int ColumnOrderPos;
		internal static int ColLabelPos;
		internal static int InterestTypePos;
		internal static int ProtectionPos;
		internal static int RunningTotalPos;
		internal static int ProductLabelPos;
		internal static int StreamLabelPos;

		internal const string OutputColsIdLbl = "OutputColsId";
		/// <summary>
		/// This label pairs with ColtOutputTablesIdPos, but its text is "ColTableId".
		/// </summary>
		internal const string ColTableIdLbl = "ColTableId";
		internal const string ColumnOrderLbl = "ColumnOrder";
		internal const string ColumnLabelLbl = "ColumnLabel";
		internal const string InterestTypeLbl = "InterestType";
		/// <summary>
		/// "Protection" belongs to the output columns. BatchReportsConst uses "ProtectionLevel" for
		/// its own ProtectionLbl.
		/// </summary>
		internal const string ProtectionLbl = "Protection";
		internal const string RunningTotalLbl = "RunningTotal";
		internal const string ProductLabelLbl = "ProductLabel";
		internal const string StreamLabelLbl = "StreamLabel";
	}
}
