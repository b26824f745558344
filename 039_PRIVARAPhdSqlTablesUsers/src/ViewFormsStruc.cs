/*
 * Defines a saved form record: id, group, label, description, XAML text, form type, a
 * do-not-delete flag and record status. A column-index enum and list-change event names go with
 * it. Clear puts the record into a blank, Clean, NonGraph state with id -1. Equality looks at id,
 * group, label and XAML only. Sorting goes by group and then label.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

using PRIVARA.PhdSql.Tables.Base;

using PRIVARA.EventManager;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Users {
   /// <summary>
   /// No explicit values are given, so the indexes run from 0 in declaration order. formXamlId is 0
   /// and doNotDelete is 6.
   /// </summary>
   internal enum ViewFormsColId {
       formXamlId   // unique id of the record
      ,groupLabel   // grouping of views
      ,label        // name of the view
      ,description  // description of the view
      ,formXaml     // actual xaml of the view
      ,formType
      ,doNotDelete
      };
   public enum ViewFormsEvEnum {
      ViewFormsListAdded
      , ViewFormsListChanged
      , ViewFormsListDeleted
   }
   public class ViewFormsStruc : IEquatable<ViewFormsStruc>, IComparer<ViewFormsStruc>, IComparable<ViewFormsStruc> {
      public int FormsXamlId { get; set; }
      public string GroupLabel { get; set; }
      public string Label { get; set; }
      public int ModelCashTemplateId { get; set; }
      private string _description;
      public string Description {
         get { return _description; }
         set { _description = value; }
      }
      public string FormXaml { get; set; }
      public FormTypeEnum FormType { get; set; }
      public bool DoNotDelete { get; set; }
      public RecordStatus Status { get; set; }

      /// <summary>
      /// -1 marks the id as unassigned. The strings become empty rather than null, so Compare can
      /// call CompareTo on the labels of a cleared record without a null check.
      /// </summary>
      public void Clear() {
         FormsXamlId = -1; 
         GroupLabel = string.Empty; 
         Label = string.Empty; 
         FormXaml = string.Empty;
         Description = string.Empty;
         DoNotDelete = false; 
         FormType = FormTypeEnum.NonGraph;
         Status = RecordStatus.Clean;
      }
      public override bool Equals( object struc ) {
         return Equals( (ViewFormsStruc)struc );
      }

      public static bool operator ==( ViewFormsStruc leftSide, ViewFormsStruc rightSide ) {
         if ( object.ReferenceEquals( leftSide, rightSide ) ) { return true; }
         if ( ( (object)leftSide == null ) || ( (object)rightSide == null ) ) { return false; }
         return leftSide.Equals( rightSide );
      }
      public static bool operator !=( ViewFormsStruc leftSide, ViewFormsStruc rightSide ) {
         return ( leftSide == rightSide ) == false;
      }
      public override string ToString() {
         return "";
      }
      public override int GetHashCode() {
         return base.GetHashCode();
      }
      /// <summary>
      /// Description, ModelCashTemplateId, FormType, DoNotDelete and Status are not compared. A
      /// record whose description alone was edited still equals its earlier copy.
      /// </summary>
      public bool Equals( ViewFormsStruc struc ) {
         bool Temp = true;
         if ( FormsXamlId != struc.FormsXamlId ) { return false; }
         if ( GroupLabel != struc.GroupLabel ) { return false; }
         if ( Label != struc.Label ) { return false; }
         if ( FormXaml != struc.FormXaml ) { return false; }
         return Temp;
      }
      public int CompareTo( ViewFormsStruc ls ) {
         return Compare( this, ls );
      }
      /// <summary>
      /// Culture-sensitive comparison, group first. For example, ("Charts","B") sorts before
      /// ("Charts","C") and after ("Bars","Z").
      /// </summary>
      public int Compare( ViewFormsStruc ls, ViewFormsStruc rs ) {
         int Temp = ls.GroupLabel.CompareTo( rs.GroupLabel ); 
         if ( Temp == 0 ) {
            Temp = ls.Label.CompareTo( rs.Label );
         }
         return Temp ;
      }

   }
}
