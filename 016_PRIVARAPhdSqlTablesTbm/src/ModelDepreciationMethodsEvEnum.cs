/*
 * Declares the depreciation methods list events and an internal two-member column enum numbered
 * zero and one.
 */
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Tbm
{
  public enum ModelDepreciationMethodsEvEnum
  {
    ModelDepreciationMethodsListAdded,
    ModelDepreciationMethodsListChanged,
    ModelDepreciationMethodsListDeleted
  };

  internal enum ModelDepreciationMethodsColId
  {
    modelDepreciationMethodsId,
    label
  }
}
