/*
 * Holds one link row that pairs a ClassificationId with a RsvClassId, plus a record status.
 * Equality, the hash and the ordering use only the two ids, ClassificationId first. A pair
 * therefore compares and hashes the same whatever its status.
 */
using System;
using System.Collections.Generic;

using PRIVARA.Common;

using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp
{
   public class MM_ClassToCategoryStruc : IEquatable<MM_ClassToCategoryStruc>, IComparer<MM_ClassToCategoryStruc>, IComparable<MM_ClassToCategoryStruc> {
       public int ClassificationId { get; set; }
       public int RsvClassId { get; set; }
       public RecordStatus Status { get; set; }

       public void Clear() {

          ClassificationId = -1;
          RsvClassId = -1;
          Status = RecordStatus.Clean;
      }

      public override bool Equals(Object struc) {
         // Null or another type is never equal.
         MM_ClassToCategoryStruc other = struc as MM_ClassToCategoryStruc;
         if ((object)other == null) {
            return false;
         }
         return Equals(other);
      }

      public static bool operator == (MM_ClassToCategoryStruc leftSide, MM_ClassToCategoryStruc rightSide) {
         if (object.ReferenceEquals(leftSide, rightSide)) {
            return true;
         }

         if (((object)leftSide == null) || ((object)rightSide == null)) {
            return false;
         }

         return leftSide.Equals(rightSide);

      }

      public static bool operator != (MM_ClassToCategoryStruc leftSide, MM_ClassToCategoryStruc rightSide) {
         return !(leftSide == rightSide);
      }

      public override string ToString() {
         string strOut = "";

         return strOut;
      }

      public override int GetHashCode() {
         int ivarCheck = -1;
         // Hash over the same ids that Equals compares.
         ivarCheck = unchecked(ClassificationId * 397) ^ RsvClassId;
        
         // ClassificationId 2 and RsvClassId 5 give (2 * 397) ^ 5 = 794 ^ 5 = 799.
         return ivarCheck;
      }

      /// <summary>
      /// Status is not compared, so a row pending Delete equals the Clean row with the same ids and
      /// is matched by its key alone.
      /// </summary>
      public bool Equals(MM_ClassToCategoryStruc struc) {

         bool retVal = true;

         if (ClassificationId != struc.ClassificationId) {
            return false;
         }

         if (RsvClassId != struc.RsvClassId) {
            return false;
         }

         return retVal;
      }

       public int CompareTo(MM_ClassToCategoryStruc ls) {
         return Compare(this, ls);
      }

       /// <summary>
       /// ClassificationId decides first, and RsvClassId is consulted only on a tie, so (1, 9)
       /// sorts before (2, 0).
       /// </summary>
       public int Compare(MM_ClassToCategoryStruc ls, MM_ClassToCategoryStruc rs) {

           int retVal = 0;

           if (retVal == 0) {
               retVal = ls.ClassificationId.CompareTo(rs.ClassificationId);
               if (retVal == 0) {
                   retVal = ls.RsvClassId.CompareTo(rs.RsvClassId);
               }
           }
           return retVal;

       }
		
		/// <summary>
		/// Every member is a value, so the copy can be edited without touching the original.
		/// </summary>
		public MM_ClassToCategoryStruc ShallowClone() {
         return (MM_ClassToCategoryStruc)this.MemberwiseClone();
      }

   }
}
