/*
 * Column label strings for a case-type table, each paired with a static position slot; the Pos
 * fields start at 0 and hold one process-wide value until some code assigns them.
 */
using System;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
    public static class CaseTypeConst
    {
        internal const String CorpCaseTypeIdLbl = "CorpCaseTypeId";
        internal const String LabelLbl = "Label";
        internal const String DoNotDeleteLbl = "DoNotDelete";
        internal const String IsDefaultLbl = "IsDefault";
        internal static int CorpCaseTypeIdPos;
        internal static int LabelPos;
        internal static int DoNotDeletePos;
        internal static int IsDefaultPos;
    }
}
