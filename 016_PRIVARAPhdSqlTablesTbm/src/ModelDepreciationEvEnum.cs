/*
 * Declares the depreciation list events and an internal column enum of seven members, numbered
 * from zero in the order they are written.
 */
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Tbm
{
  public enum ModelDepreciationEvEnum
  {
    ModelDepreciationListAdded, 
    ModelDepreciationListChanged, 
    ModelDepreciationListDeleted
  };

  internal enum ModelDepreciationColId
  {
    modelsDepreciationId,
    modelDepreciationMethodsId,
    label,
    convention,
    recoveryPeriod,
    annualPercent,
    doNotDelete
  }
}
