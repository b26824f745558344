/*
 * Names the columns of three row shapes, marked by the prefixes pc_, pct_ and ps_. Each Lbl string
 * is paired with an int Pos field for that column's ordinal. The Lbl values are compile-time
 * constants. Nothing here sets the Pos fields, so they start at zero, the int default, until
 * assigned.
 */
using System.Data.SqlClient;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql;

namespace PRIVARA.PhdSql.Tables.Users {
   #region case
   public static class PersistenceContainersClassConst {
      public static int pc_ViewIdPos;
      public static int pc_FormIdPos;

      public static int pct_ViewIdPos;
      public static int pct_FormIdPos;
      public static int pct_PersistenceControlIdPos;
      public static int pct_SortIdPos;
      public static int pct_ControlMapPos;
      public static int pct_ControlTypePos;

      /// <summary>
      /// The ps_ names use the spelling Persistance, while the pct_ ones use Persistence. A lookup
      /// must use each string exactly as it is written.
      /// </summary>
      public static int ps_PersistanceControlIdPos;
      public static int ps_IdPos;
      public static int ps_PropertyInfoPos;
      public static int ps_ValuePos;
      public static int ps_ProviderTypePos;

      public const string pc_ViewIdLbl = "pc_ViewId";
      public const string pc_FormIdLbl = "pc_FormId";

      public const string pct_ViewIdLbl = "pct_ViewId";
      public const string pct_FormIdLbl = "pct_FormId";
      public const string pct_PersistenceControlIdLbl = "pct_PersistenceControlId";
      public const string pct_SortIdLbl = "pct_SortId";
      public const string pct_ControlMapLbl = "pct_ControlMap";
      public const string pct_ControlTypeLbl = "pct_ControlType";

      public const string ps_PersistanceControlIdLbl = "ps_PersistanceControlId";
      public const string ps_IdLbl = "ps_Id";
      public const string ps_PropertyInfoLbl = "ps_PropertyInfo";
      public const string ps_ValueLbl = "ps_Value";
      public const string ps_ProviderTypeLbl = "ps_ProviderType";

   }


   #endregion
}
