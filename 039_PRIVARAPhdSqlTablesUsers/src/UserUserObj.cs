/*
 * Defines the in-memory user record: ids, names, access level, chosen case, server, database and
 * scenario, view choices, display flags and record status. A column-index enum and list-change
 * event names go with it. Equality compares a fixed subset of the fields, while ordering looks
 * only at Label, ignoring case. Clear sets UserId, SortId and FilterId to -1 rather than zero, and
 * leaves the record Clean.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.CreateDal;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.Tables.Users {
   /// <summary>
   /// userId and label are pinned to 0 and 1, and each later member counts up by one, so
   /// userFirstName is 2 and userLevel is 16. Inserting a member shifts every member after it.
   /// </summary>
   internal enum UserUserColId {
      userId = 0,
      label = 1,
      userFirstName,
      userLastName,
      userAccessLevel,
      caseCaseId,
      serverLabel,
      databaseLabel,
      corpScenarioId,
      viewLabelsId,
      viewHomeId,
      showGraphTitle,
      userProperty,
      sortId,
      filterId,
      showGraphAnnotations,
      userLevel
   }


   public delegate void UpdateShowTitles( object sender, object data );
   public enum UserUserEvEnum {
      UserUserListAdded, UserUserListChanged, UserUserListDeleted
   }

   public class UserUserStruc : IEquatable<UserUserStruc>, IComparer<UserUserStruc>, IComparable<UserUserStruc> {
      public int UserId { get; set; }
      public string Label { get; set; }
      public string UserFirstName { get; set; }
      public string UserLastName { get; set; }
      public int UserAccessLevel { get; set; }
      public int ProjProjectId { get; set; }
      public int CaseCaseId { get; set; }
      public string ServerLabel { get; set; }
      public string DatabaseLabel { get; set; }
      public int CorpScenarioId { get; set; }
      public int ViewLabelsId { get; set; }
      public int ViewHomeId { get; set; }
      public bool ShowGraphTitle { get; set; }
      public string UserProperty { get; set; }
      public int SortId { get; set; }
      public int FilterId { get; set; }
      public bool ShowGraphAnnotations { get; set; }
      public string ScenarioLabel { get; set; }
      public bool IsAdmin { get; set; }
      public UserLevelEnum UserLevel { get; set; }
      public RecordStatus Status { get; set; }

      private int DefaultQualifierId() {
         return CorpQualifierClass.CorpQualifierClassInstance.getDefaultQualifierId(); }


      /// <summary>
      /// -1 marks UserId, SortId and FilterId as unset. The other ids and the access level fall to
      /// 0, and the strings become empty rather than null.
      /// </summary>
      public void Clear() {
         UserId = -1; Label = string.Empty; UserFirstName = string.Empty;
         UserLastName = string.Empty; UserAccessLevel = 0;
         ProjProjectId = 0; CaseCaseId = 0; ServerLabel = string.Empty;
         DatabaseLabel = string.Empty; CorpScenarioId = 0;
         ShowGraphTitle = false; UserProperty = string.Empty;
         SortId = -1; FilterId = -1; ShowGraphAnnotations = false;
         Status = RecordStatus.Clean;
      }

      public override bool Equals( object struc ) {
         return Equals( ( UserUserStruc )struc ); }

      public static bool operator ==( UserUserStruc leftSide, UserUserStruc rightSide ) {
         if ( object.ReferenceEquals( leftSide, rightSide ) ) { return true; }
         // As in the other record types: the same reference is equal, exactly one null is not, and
         // otherwise the typed Equals decides.
         if ( ( (object)leftSide == null ) || ( (object)rightSide == null ) ) { return false; }
         return leftSide.Equals( rightSide );
      }
      public static bool operator !=( UserUserStruc leftSide, UserUserStruc rightSide ) {
         return ( leftSide == rightSide ) == false;
      }

      /// <summary>
      /// Copies every field into a new object. Setting a property on the copy leaves the original
      /// untouched, but any reference-typed value is shared between the two.
      /// </summary>
      public UserUserStruc ShallowClone() {
         return ( UserUserStruc )MemberwiseClone(); }

      public override string ToString() {
         return "";
      }

      public override int GetHashCode() {
         return base.GetHashCode(); }

      /// <summary>
      /// Compares UserId through FilterId, except ViewLabelsId and ViewHomeId.
      /// ShowGraphAnnotations, ScenarioLabel, IsAdmin, UserLevel and Status are not compared, so
      /// two records that differ only in those are equal. String fields compare ordinally and
      /// case-sensitively.
      /// </summary>
      public bool Equals( UserUserStruc struc ) {
         bool Temp = true;
         if ( UserId != struc.UserId ) { return false; }
         if ( Label != struc.Label ) { return false; }
         if ( UserFirstName != struc.UserFirstName ) { return false; }
         if ( UserLastName != struc.UserLastName ) { return false; }
         if ( UserAccessLevel != struc.UserAccessLevel ) { return false; }
         if ( ProjProjectId != struc.ProjProjectId ) { return false; }
         if ( CaseCaseId != struc.CaseCaseId ) { return false; }
         if ( ServerLabel != struc.ServerLabel ) { return false; }
         if ( DatabaseLabel != struc.DatabaseLabel ) { return false; }
         if ( CorpScenarioId != struc.CorpScenarioId ) { return false; }
         if ( ShowGraphTitle != struc.ShowGraphTitle ) { return false; }
         if ( UserProperty != struc.UserProperty ) { return false; }
         if ( SortId != struc.SortId ) { return false; }
         if ( FilterId != struc.FilterId ) { return false; }
         return Temp;
      }

      public int CompareTo( UserUserStruc ls ) {
         return Compare( this, ls ); }

      /// <summary>
      /// Because case is ignored, "smith" and "Smith" compare as 0. Their relative order after a
      /// List.Sort is therefore not fixed, since that sort is unstable.
      /// </summary>
      public int Compare( UserUserStruc ls, UserUserStruc rs ) {
         return string.Compare( ls.Label, rs.Label, true ); 
      }
   }
}
