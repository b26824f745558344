/*
 * Declares the column ordinals of a project scenario row in order, plus the added, changed and
 * deleted event names for project scenario lists.
 */
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Projects {
  internal enum ProjectScenarioColId {
    projectScenarioId,
    projProjectId,
    corpScenarioId,
    reportDate,
    allCases
  }//ProjectScenarioColId
  public enum ProjectScenarioEvEnum {
    ProjectScenarioListAdded,
    ProjectScenarioListChanged,
    ProjectScenarioListDeleted
  }

}//PRIVARA.PhdSql.Tables.Projects
