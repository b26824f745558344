/*
 * Declares the four column ordinals of an id-code entry row, in declaration order, plus the added,
 * changed and deleted list event names.
 */
using PRIVARA.Common;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables.Projects {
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
