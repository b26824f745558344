/*
 * Declares the depreciation groups list events and an internal two-member column enum numbered
 * zero and one.
 */
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Tbm
{
  public enum ModelDepreciationGroupsEvEnum
  {
    ModelDepreciationGroupsListAdded,
    ModelDepreciationGroupsListChanged,
    ModelDepreciationGroupsListDeleted
  };
  
  internal enum ModelDepreciationGroupsColId
  {
    modelDepreciationGroupsId, 
    label
  }
}
