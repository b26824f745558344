using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.IdentCodes;

namespace PRIVARA.PhdSql.Tables.Projects {
  /// <summary>
  /// Member order gives the ordinal column position, so it must follow the table's column order.
  /// </summary>
  internal enum ProjIdCodeEntryColId {
    projIdCodeEntryId,
    projProjectId,
    corpIdCodeId,
    idCodeValue,
  }//ProjIdCodeEntryColId
  public enum ProjIdCodeEntryEvEnum {
    ProjIdCodeEntryListAdded,
    ProjIdCodeEntryListChanged,
    ProjIdCodeEntryListDeleted
  }
 
}//PRIVARA.PhdSql.Tables.Projects
