/*
 * Holds one flagged case: its group type, case id and icon value.
 */
using PRIVARA.Common;

namespace PRIVARA.PhdSql.CaseList.ReportGroups
{
    public class FlaggedCases
    {
        public Incr_RecomEnum grptype;
        public int caseId;
        public int iconValue;
    }

}
