/*
 * Holds one classification row, the list of class rows under it, and a record status that decides
 * how the row is saved. The Status setter keeps a pending insert from becoming a change. Clear
 * resets the row and empties or creates the list. Ordering follows ClassSortNumber.
 */
using System;
using System.Collections.Generic;

using PRIVARA.Common;

using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
   public class ClassificationStruc : IEquatable<ClassificationStruc> , IComparer<ClassificationStruc>, IComparable<ClassificationStruc> {

      public int ClassificationId { get; set; }

      public int ClassSortNumber { get; set; }

      public string Label { get; set; }

      public string Abbr { get; set; }

      public bool InUse { get; internal set; }

      RecordStatus status;
      public RecordStatus Status { 
         get { return status; } 
         set {
             // A row that has not been inserted yet stays Insert when edited, so it is still saved
             // as an insert rather than as a change to a row that is not stored. Every other
             // assignment, including Insert to Delete, is taken as given.
             if (this.status == RecordStatus.Insert  &&  value == RecordStatus.Change) {
                 this.status = RecordStatus.Insert;
             }
             else {
                 this.status = value;
             }
         }
      }

      public phdBaseListCl<CorpRsvClassStruc> Categories;


      public void Clear() {

         ClassificationId = -1;
         ClassSortNumber = -1;
         Label = String.Empty;
         Abbr = String.Empty;
         // The list is reused when present, so anything holding the same reference sees it
         // emptied.
         if (this.Categories == null) {
            Categories = new phdBaseListCl<CorpRsvClassStruc>();
         }
         else {
            this.Categories.Clear();
         }

         Status = RecordStatus.Clean;
      }

      public override bool Equals(Object struc) {
         return Equals((ClassificationStruc)struc);
      }

      public static bool operator == (ClassificationStruc leftSide, ClassificationStruc rightSide) {
         if (object.ReferenceEquals(leftSide, rightSide)) {
            return true;
         }

         if (((object)leftSide == null) || ((object)rightSide == null)) {
            return false;
         }

         return leftSide.Equals(rightSide);

      }

      public static bool operator != (ClassificationStruc leftSide, ClassificationStruc rightSide) {
         return !(leftSide == rightSide);
      }

      public override string ToString() {
         string strOut = "";

         return strOut;
      }

      public override int GetHashCode() {
         int ivarCheck = -1;
         ivarCheck = base.GetHashCode();
        
         return ivarCheck;
      }

      /// <summary>
      /// ClassificationId and Categories are not compared. Two rows with equal sort number, label
      /// and abbreviation are equal even when their ids differ.
      /// </summary>
      public bool Equals(ClassificationStruc struc) {

         bool retVal = true;

         if (ClassSortNumber != struc.ClassSortNumber) {
            return false;
         }

         if (Label != struc.Label) {
            return false;
         }

         if (Abbr != struc.Abbr) {
            return false;
         }

         return retVal;
      }
	  
	  public int CompareTo(ClassificationStruc ls) {
         return Compare(this, ls);
      }

      public int Compare(ClassificationStruc ls, ClassificationStruc rs) {

         return ls.ClassSortNumber.CompareTo(rs.ClassSortNumber);
      }

      /// <summary>
      /// The copy shares the Categories list with the original, since MemberwiseClone copies the
      /// reference.
      /// </summary>
      public ClassificationStruc ShallowClone() {
         return (ClassificationStruc)this.MemberwiseClone();
      }
  }

}
