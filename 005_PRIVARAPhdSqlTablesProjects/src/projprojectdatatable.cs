using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Projects {
  /// <summary>
  /// Enumerated handle to make accessing the columns based on ordinal position more readable.
  /// </summary>
  internal enum ProjProjectColId {
    /// <summary>
    /// Only the id, label and ten rate columns have handles here; pwa sits at position 2 and pwj at
    /// 11.
    /// </summary>
    projProjectId,
    label,
    pwa,
    pwb,
    pwc,
    pwd,
    pwe,
    pwf,
    pwg,
    pwh,
    pwi,
    pwj
  }//ProjProjectColId
  public enum ProjProjectEvEnum {
    ProjProjectListAdded,
    ProjProjectListChanged,
    ProjProjectListDeleted,
  }//ProjProjectEvEnum

}//PRIVARA.PhdSql.Tables.Projects
