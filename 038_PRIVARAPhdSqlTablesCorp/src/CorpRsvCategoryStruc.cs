/*
 * Holds one reserve category row: id, label, abbreviation, sort number, flags and record status.
 * Equality and the hash both use the id, label, abbreviation and sort number, so equal rows hash
 * alike in hashed collections. Ordering uses the sort number alone.
 */
using System;
using System.Collections.Generic;

using PRIVARA.Common;

using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Corp 
{
   public class CorpRsvCategoryStruc : IEquatable<CorpRsvCategoryStruc>, IComparer<CorpRsvCategoryStruc>, IComparable<CorpRsvCategoryStruc> {
       public int RsvCategoryId { get; set; }
       public string Label { get; set; }
       public string Abbr { get; set; }
       public int RsvCatSortNumber { get; set; }
       /// <summary>
       /// InUse and ScenarioId can be set only inside this assembly.
       /// </summary>
       public bool InUse { get; internal set; }
       public int ScenarioId { get; internal set; }
       public bool ShutIn { get; set; }
       public bool ActiveHurdle { get; set; }
       public RecordStatus Status { get; set; }

       /// <summary>
       /// Resets only the id, text, sort number, InUse and status. ScenarioId, ShutIn and
       /// ActiveHurdle keep their values.
       /// </summary>
       public void Clear() {

          RsvCategoryId = -1;
          Label = String.Empty;
          Abbr = String.Empty;
          RsvCatSortNumber = 0;
          InUse = false;
          Status = RecordStatus.Clean;
      }

      public override bool Equals(Object struc) {
         return Equals((CorpRsvCategoryStruc)struc);
      }

      public static bool operator == (CorpRsvCategoryStruc leftSide, CorpRsvCategoryStruc rightSide) {
         if (object.ReferenceEquals(leftSide, rightSide)) {
            return true;
         }

         if (((object)leftSide == null) || ((object)rightSide == null)) {
            return false;
         }

         return leftSide.Equals(rightSide);

      }

      public static bool operator != (CorpRsvCategoryStruc leftSide, CorpRsvCategoryStruc rightSide) {
         return !(leftSide == rightSide);
      }
		
		public CorpRsvCategoryStruc ShallowClone() {
         return (CorpRsvCategoryStruc)this.MemberwiseClone();
      }

      public override string ToString() {
         string strOut = "";

         return strOut;
      }

      public override int GetHashCode() {
         int ivarCheck = -1;
         // Hash over the same fields that Equals compares.
         unchecked {
            // The unchecked block lets the multiply-and-add wrap on overflow instead of throwing.
            // A null string adds 0, so a row with a null Label still hashes.
            ivarCheck = RsvCategoryId;
            ivarCheck = ivarCheck * 31 + (Label == null ? 0 : Label.GetHashCode());
            ivarCheck = ivarCheck * 31 + (Abbr == null ? 0 : Abbr.GetHashCode());
            ivarCheck = ivarCheck * 31 + RsvCatSortNumber;
         }
        
         return ivarCheck;
      }

      /// <summary>
      /// ShutIn, ActiveHurdle, InUse, ScenarioId and Status do not take part.
      /// </summary>
      public bool Equals(CorpRsvCategoryStruc struc) {

         bool retVal = true;

         if (RsvCategoryId != struc.RsvCategoryId) {
            return false;
         }

         if (Label != struc.Label) {
            return false;
         }

         if (Abbr != struc.Abbr) {
            return false;
         }

         if (RsvCatSortNumber != struc.RsvCatSortNumber) {
            return false;
         }

         return retVal;
      }

      public int CompareTo(CorpRsvCategoryStruc ls) {
         return Compare(this, ls);
      }

      /// <summary>
      /// Sort numbers 2 and 5 give a negative result, which places the first row earlier in an
      /// ascending sort.
      /// </summary>
      public int Compare(CorpRsvCategoryStruc ls, CorpRsvCategoryStruc rs) {

         return ls.RsvCatSortNumber.CompareTo(rs.RsvCatSortNumber);
      }

   }
}
