/*
 * Holds one report-control row as read from the database and shown in a UI list. Most setters are
 * internal, so rows are filled by ReportControlUI. Description and Status can also be set from
 * outside.
 */
using System;

using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.RptControl
{
    public class ReportContolUIStruc
    {
        #region Properties
        
        public int ReportControlId { get; internal set; }

        public int ReportNamesId { get; internal set; }

        public int UserId { get; internal set; }

        public string UserName { get; internal set; }

        public string ReportName { get; internal set; }

        /// <summary>
        /// Never empty after a load: when the stored description is blank, ReportControlUI copies
        /// ReportName into it.
        /// </summary>
        public string Description { get; set; }

        public int CorpScenarioId { get; internal set; }

        public string CorpScenarioLabel { get; internal set; }

        public string OriginalDatabase { get; internal set; }

        public DateTime DateRun { get; internal set; }

        public TimeSpan TimeRun { get; internal set; }

        public string RptCtrlType { get; internal set; }

        /// <summary>
        /// Setting this to RecordStatus.Delete marks the row, and ReportControlUI.DeleteFromList
        /// then deletes it.
        /// </summary>
        public RecordStatus Status { get; set; }
        #endregion
    }
}
