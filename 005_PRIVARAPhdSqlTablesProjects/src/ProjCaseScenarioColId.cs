/*
 * Names the columns of a project case scenario row in declaration order, so each member's integer
 * value, counting up from zero, can stand for that column's ordinal position.
 */
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Projects {
  internal enum ProjCaseScenarioColId {
    projCaseScenarioId,
    projProjectCaseId,
    corpScenarioId,
    reportDate,
    excludeSum,
    exclideVol,
    excludeCash,
    corpLinkId,
    eCLDate,
    depletionBasis,
    disableDefaultFedTax,
    allowPercentDepletion,
    allowNegFedTax,
    caseDiscountFactor,
    maxEcoYears,
    killDate,
    investInflationId,
    expenseInflationId
  }//ProjCaseScenarioColId

}//PRIVARA.PhdSql.Tables.Projects
