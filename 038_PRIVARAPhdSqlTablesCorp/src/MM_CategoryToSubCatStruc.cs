/*
 * Holds one link row that joins a classification id, a reserve class id and a reserve category id,
 * with a record status. Equality, the hash and the ordering all use the three ids in that order.
 * The same triple therefore compares equal and hashes alike whatever its status.
 */
using System;
using System.Collections.Generic;

using PRIVARA.Common;

using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
   public class MM_CategoryToSubCatStruc : IEquatable<MM_CategoryToSubCatStruc>, IComparer<MM_CategoryToSubCatStruc>, IComparable<MM_CategoryToSubCatStruc> {
       public int ClassificationId { get; set; }
       public int RsvClassId { get; set; }
       public int RsvCategoryId { get; set; }
       public RecordStatus Status { get; set; }

       public void Clear() {

          ClassificationId = -1;
          RsvClassId = -1;
          RsvCategoryId = -1;
          Status = RecordStatus.Clean;
      }

      public override bool Equals(Object struc) {
         // Null or another type is never equal.
         MM_CategoryToSubCatStruc other = struc as MM_CategoryToSubCatStruc;
         if ((object)other == null) {
            return false;
         }
         return Equals(other);
      }

      public static bool operator == (MM_CategoryToSubCatStruc leftSide, MM_CategoryToSubCatStruc rightSide) {
         if (object.ReferenceEquals(leftSide, rightSide)) {
            return true;
         }

         if (((object)leftSide == null) || ((object)rightSide == null)) {
            return false;
         }

         return leftSide.Equals(rightSide);

      }

      public static bool operator != (MM_CategoryToSubCatStruc leftSide, MM_CategoryToSubCatStruc rightSide) {
         return !(leftSide == rightSide);
      }

      public override string ToString() {
         string strOut = "";

         return strOut;
      }

      public override int GetHashCode() {
         int ivarCheck = -1;
         // Hash from the three ids, matching Equals.
         unchecked {
            // With ids 1, 2 and 3: (397 ^ 2) = 399, then 399 * 397 = 158403, and 158403 ^ 3 =
            // 158400. The unchecked block lets large ids wrap instead of throwing.
            ivarCheck = ((ClassificationId * 397) ^ RsvClassId) * 397 ^ RsvCategoryId;
         }
        
         return ivarCheck;
      }

      /// <summary>
      /// Status does not take part, so a row marked Delete still equals its Clean twin.
      /// </summary>
      public bool Equals(MM_CategoryToSubCatStruc struc) {

         bool retVal = true;

         if (ClassificationId != struc.ClassificationId) {
            return false;
         }

         if (RsvClassId != struc.RsvClassId) {
            return false;
         }

         if (RsvCategoryId != struc.RsvCategoryId) {
            return false;
         }

         return retVal;
      }

      public int CompareTo(MM_CategoryToSubCatStruc ls) {
         return Compare(this, ls);
      }

      /// <summary>
      /// Each id is consulted only while the earlier ones tie. (1, 2, 9) sorts before (1, 3, 0)
      /// because RsvClassId 2 &lt; 3 decides before the category id is looked at.
      /// </summary>
      public int Compare(MM_CategoryToSubCatStruc ls, MM_CategoryToSubCatStruc rs) {

         int retVal = 0;

         if (retVal == 0) {
            retVal = ls.ClassificationId.CompareTo(rs.ClassificationId);
         if (retVal == 0) {
            retVal = ls.RsvClassId.CompareTo(rs.RsvClassId);
         if (retVal == 0) {
            retVal = ls.RsvCategoryId.CompareTo(rs.RsvCategoryId);
                  }
               }
         }
         return retVal;

      }
		
		/// <summary>
		/// Every member is a value type or the status enum, so the shallow copy can be changed
		/// without touching the original.
		/// </summary>
		public MM_CategoryToSubCatStruc ShallowClone() {
         return (MM_CategoryToSubCatStruc)this.MemberwiseClone();
      }

   }
}
