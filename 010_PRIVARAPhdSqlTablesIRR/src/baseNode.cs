/*
 * Pairs a case id with its parent case id, ordered by parent first and then by case id.
 */
using System;

namespace PRIVARA.PhdSql.Tables.IRR
{
    public class baseNode : IComparable<baseNode>
    {
        public Int32 parentCaseId { get; set; }
        public Int32 caseId { get; set; }
        public int CompareTo(baseNode struc)
        {
            // For example, (parent 1, case 9) sorts before (parent 2, case 3).
            int ret = this.parentCaseId.CompareTo(struc.parentCaseId);
            if (ret == 0)
            {
                ret = this.caseId.CompareTo(struc.caseId);
            }
            return ret;
        }
    }

}
