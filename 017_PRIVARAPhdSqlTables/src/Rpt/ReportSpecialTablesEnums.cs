/*
 * Sets column ids for special report tables and events for changes to their list.
 */
namespace PRIVARA.PhdSql.Tables.Rpt {
	internal enum ReportSpecialTablesColId { reportSpecialTablesId, reportNamesId, label };
	public enum ReportSpecialTablesEvEnum { ReportSpecialTablesListAdded, ReportSpecialTablesListChanged, ReportSpecialTablesListDeleted };
}
