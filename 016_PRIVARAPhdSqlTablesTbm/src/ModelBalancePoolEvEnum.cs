/*
 * Declares the balance pool list events and an internal column enum whose members take ordinals
 * zero to four in declaration order.
 */
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Tbm
{
  public enum ModelBalancePoolEvEnum
  {
    ModelBalancePoolListAdded,
    ModelBalancePoolListChanged,
    ModelBalancePoolListDeleted
  };

  internal enum ModelBalancePoolColId
  {
    modelBalancePoolId,
    label,
    monthsPerPeriod,
    numberOfPeriods,
    modelCashTemplateId,
  }
}
