/*
 * Collects left outer joins to Cases.IdCodeEntry, one per sort id code, and adds the matching SQL
 * parameter to the caller's list. Each join gets its own table alias and parameter name, built
 * from the join marker and the number of joins already stored.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace PRIVARA.PhdSql.CaseList
{
    class C_ListIdCodeJoins
    {
        private List<StringBuilder> idCodeJoins;
        private string joinMarker;

        internal C_ListIdCodeJoins(string joinMarker)
        {
            idCodeJoins = new List<StringBuilder>();
            this.joinMarker = joinMarker;
        }

        internal void Clear()
        {
            idCodeJoins.Clear();
        }

        internal void AddSortIdCodeJoin(int idCodeId, ref List<SortParams> paramsList)
        {
            // Example: with marker s and two joins already stored, the alias is cdics_2 and the
            // parameter is @inCidcs_2. Clear restarts the numbering at 0.
            string indexTable = "cdic" + joinMarker + "_" + idCodeJoins.Count.ToString();
            string sqlParam = "@inCidc" + joinMarker + "_" + idCodeJoins.Count.ToString();
            StringBuilder joinIdCode = new StringBuilder();

            joinIdCode.Append("left outer join Cases.IdCodeEntry " + indexTable +
                              " on " + indexTable + ".CaseCaseId = cc.CaseCaseId and " +
                                 indexTable + ".CorpIdCodeId = " + sqlParam);

            paramsList.Add(new SortParams(sqlParam, idCodeId, DbType.String));

            idCodeJoins.Add(joinIdCode);
        }
    }
}
