/*
 * Declares the depreciation pool list events and an internal column enum of five members, numbered
 * from zero in declaration order.
 */
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Tbm
{
  public enum ModelDepreciationPoolEvEnum
  {
    ModelDepreciationPoolListAdded,
    ModelDepreciationPoolListChanged,
    ModelDepreciationPoolListDeleted
  };

  internal enum ModelDepreciationPoolColId
  {
    modelDepreciationPoolId,
    modelDepreciationId,
    label,
    allowCarryForward,
    modelCashTemplateId
  }
}
