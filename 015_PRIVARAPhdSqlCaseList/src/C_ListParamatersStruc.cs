/*
 * Holds one list parameter row tied to a sort order, with a label and a type. Clear sets both ids
 * to -1 and empties both strings.
 */
using System;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.CaseList
{
    class C_ListParamatersStruc
    {
        internal int C_ListParametersId;

        internal int C_ListSortOrderId;

        internal string ParamLabel;
        internal string ParamType;

        public void Clear()
        {
            this.C_ListParametersId = -1;
            this.C_ListSortOrderId = -1;
            this.ParamLabel = String.Empty;
            this.ParamType = string.Empty;
        }
    }
}
