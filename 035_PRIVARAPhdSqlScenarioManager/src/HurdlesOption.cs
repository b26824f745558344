using System;

using PRIVARA.Common;
using PRIVARA.PhdSql.CaseList.ReportGroups;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.ScenarioManager
{
    /// <summary>
    /// class used to display options for create scenario hurdles
    /// </summary>
    public class HurdlesOption
    {
        /// <summary>
        /// identifying id
        /// </summary>
        public HurdleTypeEnum TypeId { get; internal set; }
        /// <summary>
        /// String label for UI display
        /// </summary>
        public string Label { get; internal set; }
        /// <summary>
        /// Whether hurdle is default
        /// </summary>
        public bool IsDefault { get; internal set; }
    }
}
