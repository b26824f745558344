/*
 * Pairs a named DataTable and a SqlDataAdapter with a report group id, and sorts instances by
 * label ignoring case.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace PRIVARA.PhdSql.CaseList.ReportGroups
{
    public class RptGrpDataTable : IComparable<RptGrpDataTable>
    {
        public int ReportGroupId;
        public string label { get; set; }
        public DataTable dt;
        internal SqlDataAdapter adapter;
        /// <summary>
        /// Leaves dt and adapter null.
        /// </summary>
        public RptGrpDataTable() { }
        public RptGrpDataTable(int rptGrpId, string label) 
        {
            ReportGroupId = rptGrpId; 
            this.label = label;
            dt = new DataTable(label);
            adapter = new SqlDataAdapter();
        }
        
        /// <summary>
        /// ReportGroupId stays 0 here.
        /// </summary>
        public RptGrpDataTable( string label)
        {
            this.label = label;
            dt = new DataTable(label);
            adapter = new SqlDataAdapter();
        }
        public int CompareTo(RptGrpDataTable rgt)
        {
            return string.Compare(this.label, rgt.label, true); //true ignores case.
        }
    }
}
