/*
 * Represents a labeled day-count filter and defines equality, hashing and ordering over it. Equals
 * and the == operator compare Label and NumberOfDays but ignore Status. Ordering compares Label
 * only, ignoring case, so two filters can sort as equal yet not be Equal. GetHashCode mixes the
 * same two fields that Equals uses, which keeps hashed collections consistent.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework;
using PRIVARA.PhdSql.Framework.Dal;

namespace PRIVARA.PhdSql.Tables {
   public class FilterDayAndTestStruc : IEquatable<FilterDayAndTestStruc>, IComparer<FilterDayAndTestStruc>, IComparable<FilterDayAndTestStruc> {
      public string           Label { get; set; }
      public int              NumberOfDays { get; set; }
      public RecordStatus     Status { get; set; }

      /// <summary>
      /// Resets to the state of a blank filter: empty label, zero days, and Status back to
      /// RecordStatus.Clean.
      /// </summary>
      public void Clear () {
         Label          = string.Empty;
         NumberOfDays   = 0;
         Status         = RecordStatus.Clean;
      }

      public override bool Equals( object struc ) {
         return Equals( struc as FilterDayAndTestStruc );
      }

      public static bool operator == (FilterDayAndTestStruc leftSide, FilterDayAndTestStruc rightSide) {
         // Check for the same reference.
         if ( Object.ReferenceEquals( leftSide, rightSide ) ) {
            return true;
         }

         // Check for null on either side.

         if ( Object.ReferenceEquals( leftSide, null ) || Object.ReferenceEquals( rightSide, null ) ) {
            return false;
         }

         // Both sides are non-null at this point, so delegating to the typed Equals cannot throw.
         return leftSide.Equals( rightSide );
      }

      public static bool operator != ( FilterDayAndTestStruc leftSide, FilterDayAndTestStruc rightSide ) {
         return !( leftSide == rightSide );
      }

      public override string ToString() {
         return "";
      }

      // need to override this because equality is overloaded
      public override int GetHashCode() {
         unchecked {
            // Multiplying the label hash by 397 spreads it before the XOR with NumberOfDays, and
            // unchecked makes the product wrap on overflow instead of throwing. A null Label
            // hashes as 0.
            return ( ( Label == null ? 0 : Label.GetHashCode() ) * 397 ) ^ NumberOfDays;
         }
      }

      public bool Equals( FilterDayAndTestStruc struc ) {
         bool all = true;

         if ( Object.ReferenceEquals( struc, null ) ) {
            return false;
         }

         if ( Label != struc.Label ) {
            return false;
         }

         if ( NumberOfDays != struc.NumberOfDays ) {
            return false;
         }

         return all;
      }

      public int CompareTo( FilterDayAndTestStruc ls ) {
         return Compare( this, ls );
      }

      //
      // IComparer<FilterDayAndTestStruc> implementation
      //
      public int Compare( FilterDayAndTestStruc ls, FilterDayAndTestStruc rs ) {
         // The comparison ignores case and NumberOfDays, so "Week" and "week" compare as 0. A null
         // Label sorts first, but a null argument throws.
         return string.Compare( ls.Label, rs.Label, true );
      }
   }
}
