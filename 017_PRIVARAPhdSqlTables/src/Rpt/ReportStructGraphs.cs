/*
 * Holds one graph entry of a report and, acting as its own comparer, orders entries by
 * reportPosition ascending.
 */
using System;
using System.Collections.Generic;

using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Rpt
{
    public class ReportStructGraphs : IComparer<ReportStructGraphs>
    {
        public int ReportNamesId { get; set; }
        public int reportPosition { get; set; }
        public int SlotNumber { get; set; }
        public string GraphName { get; set; }
        public RecordStatus Status { get; set; }

        /// <summary>
        /// For positions 3 and 1 it returns a positive value, so position 1 sorts first.
        /// </summary>
        public int Compare(ReportStructGraphs ls, ReportStructGraphs rs)
        {
            return ls.reportPosition.CompareTo(rs.reportPosition);
        }
    }
}
