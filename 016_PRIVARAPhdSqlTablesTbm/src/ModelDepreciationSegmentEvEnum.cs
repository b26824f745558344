/*
 * Declares the depreciation segment list events and an internal column enum of four members,
 * numbered zero to three.
 */
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Tbm
{
  public enum ModelDepreciationSegmentEvEnum
  {
    ModelDepreciationSegmentListAdded, 
    ModelDepreciationSegmentListChanged, 
    ModelDepreciationSegmentListDeleted
  }

  internal enum ModelDepreciationSegmentColId
  {
    modelDepreciationSegmentId,
    modelDepreciationId,
    year,
    value
  }
}
