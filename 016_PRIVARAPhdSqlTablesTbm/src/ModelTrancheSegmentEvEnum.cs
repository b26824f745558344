/*
 * Declares the tranche segment list events that ModelTrancheSegmentClass fires from its handlers,
 * and an internal five-member column enum numbered from zero.
 */
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Tbm
{
  public enum ModelTrancheSegmentEvEnum
  {
    ModelTrancheSegmentListAdded,
    ModelTrancheSegmentListChanged,
    ModelTrancheSegmentListDeleted
  };

  internal enum ModelTrancheSegmentColId
  {
    modelTrancheSegmentId,
    modelTrancheId,
    threshold,
    value,
    sequence
  }
}
