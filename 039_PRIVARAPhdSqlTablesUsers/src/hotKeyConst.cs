/*
 * Holds column positions and labels for two row shapes, key tips (kt_) and hot keys (hk_). Their
 * positions are fixed initial values counting up from 0 in column order. A second set of
 * unprefixed Pos fields is paired with Lbl column names. Those fields start at zero and stay there
 * until assigned.
 */
using System.Data.SqlClient;
using System.Windows;

using PRIVARA.EventManager;
using PRIVARA.PhdSql;

namespace PRIVARA.PhdSql.Tables.Users {
   #region case
   public static class hotKeyConst {
      public static int kt_UserIdPos = 0;
      public static int kt_ElementIdPos = 1;
      public static int kt_KeyTipPos = 2;
      public static int kt_StatusPos = 3;

      /// <summary>
      /// The hot-key row runs: user id at 0, then action, parent, three keys, the Control and Shift
      /// flags, and status at 8.
      /// </summary>
      public static int hk_userIdPos = 0;
      public static int hk_ActionIdPos = 1;
      public static int hk_ParentIdPos = 2;
      public static int hk_Key1Pos = 3;
      public static int hk_Key2Pos = 4;
      public static int hk_Key3Pos = 5;
      public static int hk_ControlPos = 6;
      public static int hk_ShiftPos = 7;
      public static int hk_StatusPos = 8;

      /// <summary>
      /// These start at 0 like any int field, not at the hk_ values. Reading them before they are
      /// assigned points every lookup at the first column.
      /// </summary>
      public static int ActionIdPos;
      public static int ParentIdPos;
      public static int Key1Pos;
      public static int Key2Pos;
      public static int Key3Pos;
      public static int ControlPos;
      public static int ShiftPos;
      public const string ActionIdLbl = "ActionId";
      public const string ParentIdLbl = "ParentId";
      public const string Key1Lbl = "Key1";
      public const string Key2Lbl = "Key2";
      public const string Key3Lbl = "Key3";
      public const string ControlLbl = "Control";
      public const string ShiftLbl = "Shift";

      public const string ElementIdLbl = "ElementId";
      public static int ElementIdPos;
      public const string KeyTipLbl = "KeyTip";
      public static int KeyTipPos;
   }
}
#endregion
