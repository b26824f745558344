/*
 * Groups a scenario id, a DataTable, selected case ids and a ReloadAfterEconomics value together.
 */
using System.Collections.Generic;
using System.Data;

namespace PRIVARA.PhdSql.CaseList {
    internal class multScenData {
        internal int ScenarioId;
        internal DataTable printTable;
        internal List<int> selectedCases;
        internal ReloadAfterEconomics resortCaseList;
    }
}
