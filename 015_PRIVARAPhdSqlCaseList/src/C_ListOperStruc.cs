/*
 * Holds one comparison operator: its id, its display label and the operator text.
 */
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.CaseList
{
    public class C_ListOperStruc
    {
        public int OperId { get; internal set; }

        public string Label { get; internal set; }

        public string ActualOper { get; internal set; }
    }
}
