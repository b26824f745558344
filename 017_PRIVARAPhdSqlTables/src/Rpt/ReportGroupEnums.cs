/*
 * Sets column ids for report groups and events for changes to the group list.
 */
using PRIVARA.PhdSql.Tables.Base;
namespace PRIVARA.PhdSql.Tables.Rpt {
	internal enum ReportGroupColId { reportGroupId, label };
	public enum ReportGroupEvEnum { ReportGroupListAdded, ReportGroupListChanged, ReportGroupListDeleted };
}
