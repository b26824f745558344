/*
 * Holds one subcategory row under a category, with ids, label, abbreviation, sort number, default
 * and shut-in flags, and a record status. Equality compares every value except the status.
 * Ordering uses SubCategoryId rather than the sort number, unlike the sibling row types.
 */
using System;
using System.Collections.Generic;

using PRIVARA.Common;

using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
   public class SubCategoriesStruc : IEquatable<SubCategoriesStruc>, IComparer<SubCategoriesStruc>, IComparable<SubCategoriesStruc> {

      public int SubCategoryId { get; set; }

      public int CategoriesId { get; set; }

      public string Label { get; set; }

      public string Abbr { get; set; }

      public int SubCatSortNumber { get; set; }

      public bool DefaultSubCategory { get; set; }

      public bool ShutIn { get; set; }

      public PRIVARA.Common.RecordStatus Status { get; set; }

      public void Clear() {

         SubCategoryId = -1;
         CategoriesId = -1;
         Label = String.Empty;
         Abbr = String.Empty;
         SubCatSortNumber = 0;
         DefaultSubCategory = false;
         ShutIn = false;
         Status = RecordStatus.Clean;
      }

      public override bool Equals(Object struc) {
         return Equals((SubCategoriesStruc)struc);
      }

      public static bool operator ==(SubCategoriesStruc leftSide, SubCategoriesStruc rightSide) {
         // The reference check covers both sides being null. A single null side gives false
         // without calling Equals, so this operator never passes null to Equals.
         if (object.ReferenceEquals(leftSide, rightSide)) {
            return true;
         }

         if (((object)leftSide == null) || ((object)rightSide == null)) {
            return false;
         }

         return leftSide.Equals(rightSide);

      }

      public static bool operator !=(SubCategoriesStruc leftSide, SubCategoriesStruc rightSide) {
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
      /// Seven values are checked in turn, and the first difference returns false. Status is
      /// ignored, so a row edited only in status still equals the stored one.
      /// </summary>
      public bool Equals(SubCategoriesStruc struc) {

         bool retVal = true;

         if (SubCategoryId != struc.SubCategoryId) {
            return false;
         }

         if (CategoriesId != struc.CategoriesId) {
            return false;
         }

         if (Label != struc.Label) {
            return false;
         }

         if (Abbr != struc.Abbr) {
            return false;
         }

         if (SubCatSortNumber != struc.SubCatSortNumber) {
            return false;
         }

         if (DefaultSubCategory != struc.DefaultSubCategory) {
            return false;
         }

         if (ShutIn != struc.ShutIn) {
            return false;
         }

         return retVal;
      }

      public int CompareTo(SubCategoriesStruc ls) {
         return Compare(this, ls);
      }

      /// <summary>
      /// SubCategoryId 4 against 9 gives a negative result regardless of SubCatSortNumber, so a
      /// sort with this comparer follows id order.
      /// </summary>
      public int Compare(SubCategoriesStruc ls, SubCategoriesStruc rs) {

         int retVal = 0;

         if (retVal == 0) {
            retVal = ls.SubCategoryId.CompareTo(rs.SubCategoryId);
         }
         return retVal;

      }
   }
}
