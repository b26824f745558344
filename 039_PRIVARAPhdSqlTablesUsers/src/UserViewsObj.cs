/*
 * Defines a saved view record: id, group, label, protection level, XAML text, selected and active
 * form numbers, and a list of content rows. Each content row links a view id to a form id, with a
 * form type and a control id. A column-index enum and list-change event names go with the record.
 * Views sort by group label and then label. They compare equal on id, protection, group, label and
 * XAML only.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql;

using PRIVARA.EventManager;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Users {
   /// <summary>
   /// The explicit values 0 through 12 fix each column index, so reordering the members would not
   /// change any index.
   /// </summary>
   internal enum UserViewsColId {
       viewsXamlId = 0
      ,groupLabel  = 1
      ,label       = 2
      ,protection  = 3
      ,userId      = 4
      ,viewXaml    = 5
      ,selectedForm = 6
      ,activeForm = 7
      ,viewContentId = 8
      ,contentViewsXamlId = 9
      ,contentFormsXmalId = 10
      ,formType = 11
      ,controlId = 12
      };

   public enum UserViewsEvEnum {
      UserViewsListAdded
      , UserViewsListChanged
      , UserViewsListDeleted
   }
   public class UserViewsStruc : IEquatable<UserViewsStruc>, IComparer<UserViewsStruc>, IComparable<UserViewsStruc> {
      public int ViewsXamlId { get; set; }
      public string GroupLabel { get; set; }
      public string Label { get; set; }
      public ProtectionLevels Protection { get; set; }
      public string ViewXaml { get; set; }
      public int SelectedForm { get; set; }
      public int ActiveForm { get; set; }
      public bool DoNotDelete { get; set; }
      public int UserId { get; internal set; }
      public RecordStatus Status { get; set; }
      public phdBaseListCl<ViewContentStruc> ViewContent { get; set; }

      /// <summary>
      /// An existing ViewContent list is emptied in place rather than replaced, so any other holder
      /// of that list also sees it go empty. A null list is created first. Clear also sets the id
      /// to -1 and the protection to PRIVARA.
      /// </summary>
      public void Clear() {
         ViewsXamlId = -1; Protection = ProtectionLevels.PRIVARA;
         Label = string.Empty; ViewXaml = string.Empty; DoNotDelete = false;
         if ( ViewContent == null ){
            ViewContent = new PRIVARA.PhdSql.Tables.Base.phdBaseListCl<ViewContentStruc>();
         } else {
            ViewContent.Clear();
         }
         Status = RecordStatus.Clean;
      }

      public override bool Equals( object struc ) {
         return Equals( ( UserViewsStruc )struc );
      }

      public static bool operator ==( UserViewsStruc leftSide, UserViewsStruc rightSide ) {
         if ( object.ReferenceEquals( leftSide, rightSide ) ) { return true; }
         if ( ( (object)leftSide == null ) || ( (object)rightSide == null ) ) { return false; }
         return leftSide.Equals( rightSide );
      }
      public static bool operator !=( UserViewsStruc leftSide, UserViewsStruc rightSide ) {
         return ( leftSide == rightSide ) == false;
      }

      public override string ToString() {
         return "";
      }

      public override int GetHashCode() {
         return base.GetHashCode();
      }

      /// <summary>
      /// ViewContent, SelectedForm, ActiveForm, DoNotDelete, UserId and Status are not compared.
      /// Two views with different content rows can therefore be equal.
      /// </summary>
      public bool Equals( UserViewsStruc struc ) {
         bool Temp = true;
         if ( ViewsXamlId != struc.ViewsXamlId ) { return false; }
         if ( Protection != struc.Protection ) { return false; }
         if ( GroupLabel != struc.GroupLabel ) { return false; }
         if ( Label != struc.Label ) { return false; }
         if ( ViewXaml != struc.ViewXaml ) { return false; }
         return Temp;
      }

      public int CompareTo( UserViewsStruc ls ) {
         return Compare( this, ls );
      }

      /// <summary>
      /// Uses culture-sensitive string CompareTo, group label first. Groups "A" and "B" are ordered
      /// by group alone, and the labels only matter when the groups tie. A null GroupLabel or Label
      /// on the left side throws.
      /// </summary>
      public int Compare( UserViewsStruc ls, UserViewsStruc rs ) {
         int Temp = ls.GroupLabel.CompareTo( rs.GroupLabel );
         if ( Temp == 0 ) {
            Temp = ls.Label.CompareTo( rs.Label );
         }
         return Temp;
      }
   }

   /// <summary>
   /// Plain data holder for one content row. Its properties default to 0, or to the enums' zero
   /// value, until they are set.
   /// </summary>
   public class ViewContentStruc {
      public int ViewContentId { get; set; }
      public int ViewsXmalId { get; set; }
      public int FormsXmalId { get; set; }

      public FormTypeEnum FormType { get; set; }
      public int ControlId { get; set; }
      public RecordStatus Status { get; set; }
      public ViewContentStruc() {
      }
   }
}
