#region Using Directives

using System;
using System.Collections.Generic;


using PRIVARA.Common;

#endregion

namespace PRIVARA.PhdSql.Tables.Tbm
{
   /// <summary>
   /// This class defines the structure for a ModelDepreciationSegmentStruc record.
   /// </summary>
   public class ModelDepreciationSegmentStruc : IEquatable<ModelDepreciationSegmentStruc>,
                                        IComparer<ModelDepreciationSegmentStruc>,
                                        IComparable<ModelDepreciationSegmentStruc>
   {
      /// <summary>
      /// ModelDepreciation Segment Id (integer identity)
      /// </summary>
      public int ModelDepreciationSegmentId { get; set; }
      /// <summary>
      /// ModelDepreciation Id (integer is an identity on ModelDepreciation class)
      /// </summary>
      public int ModelDepreciationId { get; set; }
      /// <summary>
      /// Year of Life at start account (negative is year before start, 0) is 
      /// start year, and conventions can change within a year)
      /// </summary>
      public int Year { get; set; }
      /// <summary>
      /// Value (as percent of basis to be applied at this year of life for this account)
      /// </summary>
      public double Value { get; set; }

      /// <summary>
      /// Status of the table row (inserted, changed, etc.)
      /// </summary>
      public RecordStatus Status { get; set; }

      /// <summary>
      /// Set structure members back to their associated default values.
      /// </summary>
      public void Clear()
      {
         // -1 marks a row with no database identity yet; Compare orders by this id, so cleared
         // rows sort ahead of every stored row.
         ModelDepreciationSegmentId = -1;
         ModelDepreciationId = 0;
         Year = 0;
         Value = 0.0;

         // NotSet means the row is neither inserted, changed nor deleted, so a save pass skips it.
         Status = RecordStatus.Clean;
      }

      /// <summary>
      /// Equals operators compares the incoming object to determine if the 
      /// objects are the same, usually utilized for error checking and 
      /// searching.
      /// </summary>
      /// <param name="struc"> object to compare </param>
      /// <returns></returns>
      public override bool Equals(Object struc)
      {
         // A null argument casts to null and returns false; an argument of another type throws
         // InvalidCastException instead of returning false.
         return Equals((ModelDepreciationSegmentStruc) struc);
      }

      public static bool operator ==(ModelDepreciationSegmentStruc leftSide, 
                                     ModelDepreciationSegmentStruc rightSide)
      {
         // The reference check comes first so two nulls compare equal and a row compares equal to
         // itself without a field compare.
         if (object.ReferenceEquals(leftSide, rightSide))
         {
            return true;
         }
         // The casts to object stop this test from calling the overloaded == again, which would
         // recurse without end.
         if ((object) leftSide    == null ||
             (object) rightSide  == null)
         {
            return false;
         }

         return leftSide.Equals(rightSide);
      }

      public static bool operator !=(ModelDepreciationSegmentStruc leftSide,
                                     ModelDepreciationSegmentStruc rightSide)
      {
         return !(leftSide == rightSide);
      }

      /// <summary>
      /// Returns the ModelDepreciationSegmentStruc (ModelDepreciationSegment table) 
      /// record as a string (currently empty).
      /// </summary>
      /// <returns> empty string </returns>
      public override string ToString()
      {
         return string.Empty;
      }

      /// <summary>
      /// Returns the hash code for the structure.
      /// </summary>
      /// <returns> hash code </returns>
      public override int GetHashCode()
      {
         // The hash is built from the same fields Equals compares, so equal rows hash alike.
         unchecked
         {
            int hash = 17;
            hash = hash * 31 + ModelDepreciationSegmentId;
            hash = hash * 31 + ModelDepreciationId;
            hash = hash * 31 + Year;
            hash = hash * 31 + (Value == 0.0 ? 0.0 : Value).GetHashCode();
            return hash;
         }
      }

      public bool Equals(ModelDepreciationSegmentStruc struc)
      {
         bool isEqual = true;

         if ((object) struc == null)
         {
            return false;
         }
         if (this.ModelDepreciationSegmentId != struc.ModelDepreciationSegmentId)
         {
            return false;
         }
         if (this.ModelDepreciationId != struc.ModelDepreciationId)
         {
            return false;
         }
         if (this.Year != struc.Year)
         {
            return false;
         }
         // Exact double compare: 33.33 and a recomputed 33.330000000000005 count as different.
         if (this.Value != struc.Value)
         {
            return false;
         }
         return isEqual;
      }

      public int CompareTo(ModelDepreciationSegmentStruc ls)
      {
         return Compare(this, ls);
      }

      /// <summary>
      /// Only the segment id orders rows, so Year and Value play no part in Sort or BinarySearch.
      /// </summary>
      public int Compare(ModelDepreciationSegmentStruc ls, ModelDepreciationSegmentStruc rs)
      {
         int value = 0;
         if (value == 0)
         {
            value = ls.ModelDepreciationSegmentId.CompareTo(rs.ModelDepreciationSegmentId);
         }
         return value;
      }

      /// <summary>
      /// Clone this class ala the shallow clone process in the base class object.
      /// </summary>
      /// <returns></returns>
      public ModelDepreciationSegmentStruc ShallowClone()
      {
         // Every member is a value type or enum, so this copy shares nothing with the source.
         return (ModelDepreciationSegmentStruc)this.MemberwiseClone();
      }

   }


}
