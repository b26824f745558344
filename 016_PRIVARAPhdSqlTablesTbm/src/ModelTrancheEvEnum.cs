/*
 * Declares the tranche list events and an internal three-member column enum numbered from zero.
 */
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Tbm
{
  public enum ModelTrancheEvEnum
  {
    ModelTrancheListAdded,
    ModelTrancheListChanged,
    ModelTrancheListDeleted
  };

  internal enum ModelTrancheColId
  {
    modelTrancheId,
    label,
    modelCashTemplateId
  }
}
