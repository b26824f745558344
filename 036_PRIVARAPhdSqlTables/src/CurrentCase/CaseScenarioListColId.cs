using System;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.Tables.CurrentCase
{
    /// <summary>
    /// Organization of data returned by api regarding the case list
    /// </summary>
    public enum CaseScenarioListColId
    {
        /// <summary>
        ///  Column position of the struct containing cave Scenario ID and Case ID
        /// </summary>
        caseScenarioId = 0,
        /// <summary>
        /// Column position of project id
        /// </summary>
        projProjectId = 1,
        /// <summary>
        ///  Column position of Scenario Type ID
        /// </summary>
        corpScenarioId = 2,
        /// <summary>
        ///  Column position of Case ID
        /// </summary>
        caseCaseId = 3,
        /// <summary>
        ///  Column position of label
        /// </summary>
        projLabel = 4,
        /// <summary>
        ///  Column position of Scenario Label
        /// </summary>
        scenLabel = 5,
        /// <summary>
        /// Column position of abbreviation
        /// </summary>
        scenAbbr = 6,
        /// <summary>
        /// column position of Minimum of the beginning projection date
        /// </summary>
        minProjectionDate = 7
    }

}
