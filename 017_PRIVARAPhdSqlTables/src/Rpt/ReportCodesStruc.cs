/*
 * Holds one stored report code record (ids, a file name and its raw bytes) and orders records by
 * file name, ignoring case, either as a comparer or through CompareTo.
 */
using System;
using System.Collections.Generic;

namespace PRIVARA.PhdSql.Tables.Rpt
{
    public class ReportCodesStruc : IComparer<ReportCodesStruc>, IComparable<ReportCodesStruc>
    {
        public int ReportCodesId;
        public int ReportNamesId;
        public string fileName;
        public byte[] reportCode;

        public string DevelopmentPath { get; set; }

        /// <summary>
        /// Both arguments are dereferenced, so a null record throws; a null file name sorts before
        /// any non-null one.
        /// </summary>
        public int Compare(ReportCodesStruc ls, ReportCodesStruc rs)
        {
            return string.Compare(ls.fileName, rs.fileName, true);
        }
        public int CompareTo(ReportCodesStruc struc)
        {
            return string.Compare(fileName, struc.fileName, true);
        }
    }
}
