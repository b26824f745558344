/*
 * Holds one category row with its ids, abbreviation, label, sort number, default flag, record
 * status and a list of subcategory rows. Equality compares the two ids, the abbreviation, the
 * label and the sort number. Ordering uses the sort number alone, so a list sorted with it follows
 * CategoriesSortNumber.
 */
using System;
using System.Collections.Generic;

using PRIVARA.Common;

using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
   public class CategoriesStruc : IEquatable<CategoriesStruc> , IComparer<CategoriesStruc>, IComparable<CategoriesStruc> {

      public int CategoriesId { get; set; }

      public int ClassificationId { get; set; }

      public string Abbr { get; set; }

      public string Label { get; set; }


       public int CategoriesSortNumber { get; set; }

       public bool DefaultCategory { get; set; }

      public PRIVARA.PhdSql.Tables.Base.phdBaseListCl<SubCategoriesStruc> SubCategories;

      public PRIVARA.Common.RecordStatus Status { get; set; }

      /// <summary>
      /// Resets the scalar values to their empty state, with -1 as the id and status Clean. The
      /// SubCategories list is left as it is: it is neither cleared nor created.
      /// </summary>
      public void Clear(){

		 CategoriesId = -1;
          ClassificationId = 0;
          Abbr = String.Empty;
          Label = String.Empty;
          CategoriesSortNumber = 0;
          DefaultCategory = false;
		 Status = RecordStatus.Clean;
      }

      public override bool Equals(Object struc) {
         return Equals((CategoriesStruc)struc);
      }

      public static bool operator == (CategoriesStruc leftSide, CategoriesStruc rightSide) {
         // The same reference, including both sides null, is equal. Exactly one null side is
         // unequal. Otherwise the field-by-field Equals decides.
         if (object.ReferenceEquals(leftSide, rightSide)) {
            return true;
         }

         if (((object)leftSide == null) || ((object)rightSide == null)) {
            return false;
         }

         return leftSide.Equals(rightSide);

      }

      public static bool operator != (CategoriesStruc leftSide, CategoriesStruc rightSide) {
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
      /// DefaultCategory, Status and SubCategories take no part, so two rows that differ only in
      /// those compare equal.
      /// </summary>
      public bool Equals(CategoriesStruc struc) {

         bool retVal = true;

         if (CategoriesId != struc.CategoriesId) {
            return false;
         }

         if (ClassificationId != struc.ClassificationId) {
            return false;
         }

         if (Abbr != struc.Abbr) {
            return false;
         }

         if (Label != struc.Label) {
            return false;
         }

         if (CategoriesSortNumber != struc.CategoriesSortNumber) {
            return false;
         }

         return retVal;
      }

      public int CompareTo(CategoriesStruc ls) {
         return Compare(this, ls);
      }

      /// <summary>
      /// Only CategoriesSortNumber counts. Sort numbers 3 and 7 give a negative result, and two
      /// categories with the same number compare as 0 whatever their ids.
      /// </summary>
      public int Compare(CategoriesStruc ls, CategoriesStruc rs) {

         int retVal = 0;

      if (retVal == 0) {
            retVal = ls.CategoriesSortNumber.CompareTo(rs.CategoriesSortNumber);
         }
         return retVal;

      }
   }
}
