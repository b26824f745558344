using System;

namespace PRIVARA.PhdSql.Tables
{
    /// <summary>
    /// Key of one graph's scenario list: the case id, then the graph id.
    /// </summary>
    public struct CaseGraphId : IComparable<CaseGraphId>
    {
        public int CaseId;
        public int graphId;

        public CaseGraphId(int caseId, int graphId)
        {
            CaseId = caseId;
            this.graphId = graphId;
        }

        public int CompareTo(CaseGraphId other)
        {
            int d = CaseId.CompareTo(other.CaseId);
            return d != 0 ? d : graphId.CompareTo(other.graphId);
        }
    }
}
