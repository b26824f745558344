/*
 * Holds a newly created case: its id, its name, and the caseType passed in as CaseAttributes. The
 * constructor starts the case at major phase 0, not incremental and not bookmarked.
 */
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.CaseList
{
    class newCaseCl
    {
        internal int CaseId;
        internal bool bookMark;
        internal int MajorPhaseId;
        internal bool isIncremental;
        internal int CaseAttributes;

        internal string Label;
        
        /// <summary>
        /// Create a CaseId structure.
        /// </summary>
        internal newCaseCl(int newCaseId, string newCaseName, int caseType)
        {
            CaseId = newCaseId;
            Label = newCaseName;
            CaseAttributes = caseType;
            MajorPhaseId = 0;
            isIncremental = false;
            bookMark = false;
        }
    }
}
