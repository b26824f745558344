/*
 * Defines events for changes to the output tables list, and the column positions and names for
 * report control rows. The Pos fields are settable statics that start at 0, and the Lbl constants
 * hold the exact column names.
 */
namespace PRIVARA.PhdSql.Tables.Rpt {
	public enum OutputTablesEvEnum { OutputTablesListAdded, OutputTablesListChanged, OutputTablesListDeleted, };



	public static class ReportControlConst {
		/// <summary>
		/// None of these fields has an initializer, so each reads 0 until it is assigned.
		/// </summary>
		public static int ReportControlIdPos;
		public static int ReportNamesIdPos;
		public static int UserIdPos;
		public static int ReportNamePos;
		public static int ProjectIdPos;
		public static int CorpScenarioIdPos;
		public static int OrigDatabasePos;
		public const string ReportControlIdLbl = "ReportControlId";
		public const string ReportNamesIdLbl = "ReportNamesId";
		public const string UserIdLbl = "UserId";
		public const string ReportNameLbl = "ReportName";
		public const string ProjectIdLbl = "ProjectId";
		public const string CorpScenarioIdLbl = "CorpScenarioId";
		public const string OrigDatabaseLbl = "OrigDatabase";
	}
}
