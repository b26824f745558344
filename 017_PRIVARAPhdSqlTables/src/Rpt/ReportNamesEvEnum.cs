/*
 * Lists the events raised when report name entries are added, changed or deleted.
 */
namespace PRIVARA.PhdSql.Tables.Rpt {
	public enum ReportNamesEvEnum { ReportNamesListAdded, ReportNamesListChanged, ReportNamesListDeleted };
}
