/*
 * Lists the events raised when running report entries change.
 */
using PRIVARA.PhdSql.Tables.Base;
namespace PRIVARA.PhdSql.Tables.Rpt {
	public enum ReportsRunningEvEnum { ReportsRunningListAdded, ReportsRunningListChanged, ReportsRunningListDeleted };
}
