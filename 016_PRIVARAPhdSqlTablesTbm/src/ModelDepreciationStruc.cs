#region Using Directives

using System;
using System.Collections.Generic;


using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;

#endregion

namespace PRIVARA.PhdSql.Tables.Tbm
{
   /// <summary>
   /// This class defines the structure for a ModelDepreciationStruc record.
   /// </summary>
   public class ModelDepreciationStruc : IEquatable<ModelDepreciationStruc>,
                                         IComparer<ModelDepreciationStruc>,
                                         IComparable<ModelDepreciationStruc>
   {
      /// <summary>
      /// ModelsDepreciation Id (Model Depreciation Schedule) (integer identity)
      /// </summary>
      public int ModelsDepreciationId { get; set; }
      /// <summary>
      /// Model Depreciation Methods Id (associated depreciation method to use in
      /// projection)
      /// </summary>
      public int ModelDepreciationMethodsId { get; set; }
      /// <summary>
      /// Label for this schedule (not used in projection (yet))
      /// </summary>
      public string Label { get; set; }
      /// <summary>
      /// Switch Years based on 0=start year, 1=1/2yr, 2=mid-year (may need more options)
      /// </summary>
      public int Convention { get; set; }
      /// <summary>
      /// Recovery Period (in years)
      /// </summary>
      public int RecoveryPeriod { get; set; }
      /// <summary>
      /// Not used in the projection (yet)
      /// </summary>
      public double AnnualPercent { get; set; }
      /// <summary>
      /// Not used in the projection (yet)
      /// </summary>
      public bool DoNotDelete { get; set; }

      /// <summary>
      /// The Model Depreciation Methods Label (from label in the associated record)
      /// </summary>
      public string ModelDepreciationMethodsLabel { get; set; }
      /// <summary>
      /// The underlying 'upcoming' calc will be based on the actual depr method, 
      /// this switches calc to straight line and should be replace when you 
      /// convert.
      /// </summary>
      public bool ConvertToStraightLine { get; set; }

      /// <summary>
      /// Status of the table row (inserted, changed, etc.)
      /// </summary>
      public RecordStatus Status { get; set; }
      /// <summary>
      /// The ModelDepreciation segment sub list of data (DB has it's own separate table)
      /// </summary>
      public phdBaseListCl<ModelDepreciationSegmentStruc> segmentList;
      
      /// <summary>
      /// Set structure members back to their associated default values.
      /// </summary>
      public void Clear()
      {
         // -1 marks a schedule not yet written to the database.
         ModelsDepreciationId = -1;
         ModelDepreciationMethodsId = 0;
         Label = string.Empty;
         Convention = 0;
         RecoveryPeriod = 0;
         AnnualPercent = 0.0;
         DoNotDelete = false;
         // The existing list is emptied rather than replaced, so anyone holding the segment list
         // sees it empty after Clear.
         if (segmentList == null)
         {
            this.segmentList = new phdBaseListCl<ModelDepreciationSegmentStruc>();
         }
         else
         {
            this.segmentList.Clear();
         }
      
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
         // A null argument returns false; an argument of another type throws InvalidCastException.
         return Equals((ModelDepreciationStruc) struc);
      }

      public static bool operator ==(ModelDepreciationStruc leftSide, 
                                     ModelDepreciationStruc rightSide)
      {
         if (object.ReferenceEquals(leftSide, rightSide))
         {
            return true;
         }
         // Casting to object avoids calling this operator again from inside itself.
         if ((object) leftSide    == null ||
             (object) rightSide  == null)
         {
            return false;
         }

         return leftSide.Equals(rightSide);
      }

      public static bool operator !=(ModelDepreciationStruc leftSide,
                                     ModelDepreciationStruc rightSide)
      {
         return !(leftSide == rightSide);
      }

      /// <summary>
      /// Returns the ModelDepreciationStruc (ModelDepreciation table) 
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
         // Reference-based hash while Equals compares fields, so value-equal schedules can land in
         // different hash buckets.
         return base.GetHashCode();
      }

      /// <summary>
      /// The segment list, ConvertToStraightLine and the methods label are not compared, so two
      /// schedules with different segments count as equal.
      /// </summary>
      public bool Equals(ModelDepreciationStruc struc)
      {
         bool isEqual = true;

         if ((object) struc == null)
         {
            return false;
         }
         if (this.ModelsDepreciationId != struc.ModelsDepreciationId)
         {
            return false;
         }
         if (this.ModelDepreciationMethodsId != struc.ModelDepreciationMethodsId)
         {
            return false;
         }
         if (this.Label != struc.Label)
         {
            return false;
         }
         if (this.Convention != struc.Convention)
         {
            return false;
         }
         if (this.RecoveryPeriod != struc.RecoveryPeriod)
         {
            return false;
         }
         if (this.AnnualPercent != struc.AnnualPercent)
         {
            return false;
         }
         if (this.DoNotDelete != struc.DoNotDelete)
         {
            return false;
         }
         return isEqual;
      }

      public int CompareTo(ModelDepreciationStruc ls)
      {
         return Compare(this, ls);
      }

      /// <summary>
      /// Schedules sort and search by Label alone; a null Label on the left throws
      /// NullReferenceException, and two schedules with the same label compare as 0.
      /// </summary>
      public int Compare(ModelDepreciationStruc ls, ModelDepreciationStruc rs)
      {
         return (ls.Label.CompareTo(rs.Label));
      }

      /// <summary>
      /// Clone this class ala the shallow clone process in the base class object.
      /// </summary>
      /// <returns></returns>
      public ModelDepreciationStruc ShallowClone()
      {
         // Used for tracking changes 
         var clone = (ModelDepreciationStruc)this.MemberwiseClone();
         // The segment list gets its own container so adding or removing segments on the clone
         // leaves the source list unchanged, while the segment rows themselves are built from the
         // source list.
         clone.segmentList = new phdBaseListCl<ModelDepreciationSegmentStruc>(segmentList);
         return clone;
      }

   }


}
