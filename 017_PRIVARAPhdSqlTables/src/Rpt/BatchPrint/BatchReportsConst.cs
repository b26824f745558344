/*
 * Holds column positions and column names for batch report rows, used to read or build batch
 * report tables by index. The Pos fields are settable static ints that all start at 0, so they
 * carry no real positions until something assigns them. The Lbl constants are fixed column names.
 * The table-prefixed fields give each column of the stored batch table its own starting ordinal,
 * from 0 to 9. Because every field is static, one assignment changes the value for every user of
 * the class in the process.
 */
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Rpt.BatchPrint {
	internal static class BatchReportsConst {
		/// <summary>
		/// Every Pos field in this group has no initializer, so each starts at 0; reading one
		/// before it is assigned points at the first column.
		/// </summary>
		public static int BatchReportsIdPos;
		public static int BatchNamePos;
		public static int ReportNamePos;
		public static int ReportLabelPos;
		public static int ScenarioIdPos;
		public static int ScenarioLabelPos;
		public static int SortIdPos;
		public static int SortLabelPos;
		public static int SortProtectionPos;
		public static int FilterIdPos;
		public static int FilterLabelPos;
		public static int FilterProtectionPos;
		public static int ReportGroupIdPos;
		public static int ReportGroupLabelPos;
		public static int ReportGroupProtectionPos;
		public static int ProtectionPos;
		public static int ordinalposPos;
		public static int reportIdPos;
		/// <summary>
		/// Each label below pairs with the Pos field of the same stem, and the string is the exact
		/// column name.
		/// </summary>
		public const string BatchReportsIdLbl = "BatchReportsId";
		public const string BatchNameLbl = "BatchName";
		public const string ReportNameLbl = "ReportName";
		public const string ReportLabelLbl = "ReportLabel";
		public const string ScenarioIdLbl = "ScenarioId";
		public const string ScenarioLabelLbl = "ScenarioLabel";
		public const string SortIdLbl = "SortId";
		public const string SortLabelLbl = "SortLabel";
		public const string SortProtectionLbl = "SortProtection";
		public const string FilterIdLbl = "FilterId";
		public const string FilterLabelLbl = "FilterLabel";
		public const string FilterProtectionLbl = "FilterProtection";
		public const string ReportGroupIdLbl = "ReportGroupId";
		/// <summary>
		/// The constant is named without "Label" but holds "ReportGroupLabel", so it pairs with
		/// ReportGroupLabelPos.
		/// </summary>
		public const string ReportGroupLbl = "ReportGroupLabel";
		public const string ReportGroupProtectionLbl = "ReportGroupProtection";
		/// <summary>
		/// The value is "ProtectionLevel" rather than "Protection", and it pairs with
		/// ProtectionPos.
		/// </summary>
		public const string ProtectionLbl = "ProtectionLevel";
		public const string ordinalposLbl = "OrdinalPos";
		public const string reportIdLbl = "reportId";
		/// <summary>
		/// These ordinals run in sequence from 0 to 9, one per column of the stored batch table.
		/// They are not constants, so if they are reassigned while the table layout stays the same,
		/// reads land on the wrong column.
		/// </summary>
		public static int tableBatchNamesIdPos = 0;
		public static int tableBatchNamePos = 1;
		public static int tableReportNamePos = 2;
		public static int tableScenarioIdPos = 3;
		public static int tableReportGroupIdPos = 4;
		public static int tableSortIdPos = 5;
		public static int tableFilterIdPos = 6;
		public static int tableOrdinalPos = 7;
		public static int tableReportIdPos = 8;
		/// <summary>
		/// The status column has no matching label constant or unprefixed Pos field here.
		/// </summary>
		public static int tableStatusPos = 9;
	}
}
