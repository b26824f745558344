/*
 * Defines a per-user record for an external program entry: an executable, its arguments, a
 * run-time folder, notes and an icon, plus a record status. ThirdPartyIntegrationCols supplies the
 * column labels. ThirdPartyIntegrationOrdinals holds the matching positions, which are zero until
 * assigned. The record type gives value equality over its data fields and a hash built from the
 * two ids. It sorts by label, ignoring case.
 */
using System;
using System.Collections.Generic;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql;
using PRIVARA.Common;
using System.Data.SqlClient;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.CreateDal;

namespace PRIVARA.PhdSql.Tables.Users {
#region constants
   public static class ThirdPartyIntegrationCols {
      public const string IntegrationIdLbl = "IntegrationId";
      public const string UserIdLbl = "UserId";
      public const string LabelLbl = "Label";
      public const string ExecutableLbl = "Executable";
      public const string CmdArgsLbl = "CmdArgs";
      public const string RunTimeFolderLbl = "RunTimeFolder";
      public const string NotesLbl = "Notes";
      public const string IconLbl = "Icon";
   }

   public static class ThirdPartyIntegrationOrdinals {
      public static int IntegrationIdPos;
      public static int UserIdPos;
      public static int LabelPos;
      public static int ExecutablePos;
      public static int CmdArgsPos;
      public static int RunTimeFolderPos;
      public static int NotesPos;
      public static int IconPos;

   }
#endregion
   public class UserThirdPartyIntegrationStruc : IEquatable<UserThirdPartyIntegrationStruc>, IComparer<UserThirdPartyIntegrationStruc>, IComparable<UserThirdPartyIntegrationStruc> {
      public int IntegrationId { get; set; }
      public int UserId { get; set; }
      public string Label { get; set; }
      public string Executable { get; set; }
      public string CmdArgs { get; set; }
      public string RunTimeFolder { get; set; }
      public string Notes { get; set; }
      public string Icon { get; set; }
      public RecordStatus Status { get; set; }

      /// <summary>
      /// Sets both ids to zero, most text fields to empty strings and Status to Clean.
      /// </summary>
      public void Clear() {
         IntegrationId = 0; UserId = 0; Label = string.Empty;
         CmdArgs = string.Empty; RunTimeFolder = string.Empty;
         Notes = string.Empty; Icon = string.Empty; Status = RecordStatus.Clean;
      }

      /// <summary>
      /// The hash uses IntegrationId and UserId, which Equals also compares, so two equal records
      /// hash alike in a dictionary or set.
      /// </summary>
      public override int GetHashCode() {
         // Shifting UserId left 16 bits before the XOR keeps mirrored pairs apart. For example,
         // ids 1/2 give 1 ^ 131072 = 131073, while ids 2/1 give 2 ^ 65536 = 65538.
         return IntegrationId ^ ( UserId << 16 ); }
      /// <summary>
      /// A null argument, or one of another type, returns false.
      /// </summary>
      public override bool Equals( object struc ) {
         return ( struc is UserThirdPartyIntegrationStruc ) && Equals( (UserThirdPartyIntegrationStruc)struc ); }

      /// <summary>
      /// The comparison covers IntegrationId, UserId, Label, Executable, CmdArgs, RunTimeFolder,
      /// Notes and Icon. Status is not compared.
      /// </summary>
      public bool Equals( UserThirdPartyIntegrationStruc struc ) {
         // Temp lets a UserId mismatch fall through the remaining checks, but the result is still
         // false, as it is for any other differing field. A null argument throws on the first
         // field access. Strings compare with ==, which is ordinal and case-sensitive.
         bool Temp = true;
         if ( IntegrationId != struc.IntegrationId ) { return false; }
         if ( UserId != struc.UserId ) { Temp = false; }
         if ( Label != struc.Label ) { return false; }
         if ( Executable != struc.Executable ) { return false; }
         if ( CmdArgs != struc.CmdArgs ) { return false; }
         if ( RunTimeFolder != struc.RunTimeFolder ) { return false; }
         if ( Notes != struc.Notes ) { return false; }
         if ( Icon != struc.Icon ) { return false; }
         return Temp;
      }

      public static bool operator ==( UserThirdPartyIntegrationStruc leftSide, UserThirdPartyIntegrationStruc rightSide ) {
         // Two references to the same object, or two nulls, are equal, and exactly one null is
         // not. Otherwise the field-by-field Equals decides. The casts to object keep the null
         // tests from calling this operator again.
         if ( object.ReferenceEquals( leftSide, rightSide ) ) { return true; }
         if ( ( (object)leftSide == null ) || ( (object)rightSide == null ) ) { return false; }
         return leftSide.Equals( rightSide );
      }

      public static bool operator !=( UserThirdPartyIntegrationStruc leftSide, UserThirdPartyIntegrationStruc rightSide ) {
         // Defined as the negation of ==, so the two operators always give opposite answers.
         return ( leftSide == rightSide ) == false;
      }

      public int CompareTo( UserThirdPartyIntegrationStruc ls ) {
         return Compare( this, ls ); }

      public int Compare( UserThirdPartyIntegrationStruc ls, UserThirdPartyIntegrationStruc rs ) {
         // Label is the only field compared, and case is ignored. Two records whose labels differ
         // only in case compare as 0 even when their ids differ. CompareTo calls this with the
         // current instance on the left.
         return string.Compare( ls.Label, rs.Label, true ); }
   }
}
