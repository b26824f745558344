/*
 * Holds one reserve class row, its classification's sort number and label, and a list of reserve
 * category rows. Equality and the hash cover the id, abbreviation, label and both sort numbers, so
 * equal rows hash alike. Ordering groups rows by ClassSortNumber and then by RsvClassSortNumber
 * within each group.
 */
using System;
using System.Collections.Generic;


using PRIVARA.Common;

using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
   public class CorpRsvClassStruc : IEquatable<CorpRsvClassStruc>, IComparer<CorpRsvClassStruc>, IComparable<CorpRsvClassStruc> {

      public int RsvClassId { get; set; }
      /// <summary>
      /// Sort position of the owning classification. Compare uses it as the primary key.
      /// </summary>
      public int ClassSortNumber { get; set; }
      public string Abbr { get; set; }
      public string Label { get; set; }
      public int RsvClassSortNumber { get; set; }
      public bool InUse { get; internal set; }
      public string ClassificationLabel { get; set; }
      public phdBaseListCl<CorpRsvCategoryStruc> SubCategories { get; set; }
      public RecordStatus Status { get; set; }

      public void Clear() {

         RsvClassId = -1;
         ClassSortNumber = -1;
         Abbr = String.Empty;
         Label = String.Empty;
         RsvClassSortNumber = 0;
         InUse = false;
         ClassificationLabel = String.Empty;
         // The list is reused when present and created only when null, so SubCategories is not
         // null after Clear.
         if (this.SubCategories == null) {
            SubCategories = new phdBaseListCl<CorpRsvCategoryStruc>();
         }
         else {
            this.SubCategories.Clear();
         }
         Status = RecordStatus.Clean;
      }

      public override bool Equals(Object struc) {
         return Equals((CorpRsvClassStruc)struc);
      }

      public static bool operator == (CorpRsvClassStruc leftSide, CorpRsvClassStruc rightSide) {
         if (object.ReferenceEquals(leftSide, rightSide)) {
            return true;
         }

         if (((object)leftSide == null) || ((object)rightSide == null)) {
            return false;
         }

         return leftSide.Equals(rightSide);

      }

      public static bool operator != (CorpRsvClassStruc leftSide, CorpRsvClassStruc rightSide) {
         return !(leftSide == rightSide);
      }
		
		/// <summary>
		/// MemberwiseClone copies the SubCategories reference, so the clone and the original share
		/// one list, and an addition to either shows in both.
		/// </summary>
		public CorpRsvClassStruc ShallowClone() {
         return (CorpRsvClassStruc)this.MemberwiseClone();
      }

      public override string ToString() {
         string strOut = "";

         return strOut;
      }

      public override int GetHashCode() {
         int ivarCheck = -1;
         // Hash over the fields compared by Equals.
         unchecked {
            // The seed 17 and the factor 31 fold in each compared field in turn. The unchecked
            // block lets the products wrap rather than throw.
            ivarCheck = 17;
            ivarCheck = ivarCheck * 31 + RsvClassId;
            ivarCheck = ivarCheck * 31 + (Abbr == null ? 0 : Abbr.GetHashCode());
            ivarCheck = ivarCheck * 31 + (Label == null ? 0 : Label.GetHashCode());
            ivarCheck = ivarCheck * 31 + RsvClassSortNumber;
            ivarCheck = ivarCheck * 31 + ClassSortNumber;
         }
        
         return ivarCheck;
      }

      /// <summary>
      /// InUse, ClassificationLabel, SubCategories and Status are not compared.
      /// </summary>
      public bool Equals(CorpRsvClassStruc struc) {

         bool retVal = true;

         if (RsvClassId != struc.RsvClassId) {
            return false;
         }

         if (Abbr != struc.Abbr) {
            return false;
         }

         if (Label != struc.Label) {
            return false;
         }

         if (RsvClassSortNumber != struc.RsvClassSortNumber) {
            return false;
         }

         if (ClassSortNumber != struc.ClassSortNumber) {
            return false;
         }

         return retVal;
      }

      public int CompareTo(CorpRsvClassStruc ls) {
         return Compare(this, ls);
      }

      public int Compare(CorpRsvClassStruc ls, CorpRsvClassStruc rs) {

         int retVal = 0;

         // (ClassSortNumber 1, RsvClassSortNumber 5) comes before (2, 0) because the first key
         // differs. Against (1, 3), the first key ties, so the second key decides and (1, 5) comes
         // after.
         retVal = ls.ClassSortNumber.CompareTo(rs.ClassSortNumber);

         if (retVal == 0) {
            retVal = ls.RsvClassSortNumber.CompareTo(rs.RsvClassSortNumber);
         }
         return retVal;

      }


   }
}
