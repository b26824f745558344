using System;
using System.Collections;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables
{
   /// constructor weirdness: http://msdn.microsoft.com/en-us/library/k285e05z.aspx
   /// structs cannot have non-default constructors
    /// value type: implicit constructor
   public struct ModelProjSchedSegmentStruc : System.IEquatable<ModelProjSchedSegmentStruc>, System.Collections.Generic.IComparer<ModelProjSchedSegmentStruc>, System.IComparable<ModelProjSchedSegmentStruc>  {

      #region members
       
      private int modelProjSchedSegmentId;
      /// <summary>
      /// Gets or sets the MODEL_PROJ_SCHED_SEGMENT_ID value.
      /// Record Id value
      /// Type: int
      /// </summary>
      public int ModelProjSchedSegmentId {
         get {return this.modelProjSchedSegmentId;}
         set {this.modelProjSchedSegmentId = value;}
      }
       
      private int modelProjSegmentId;
      /// <summary>
      /// Gets or sets the MODEL_PROJ_SEGMENT_ID value.
      /// foreign key: MODEL_PROJ_SEGMENT(MODEL_PROJ_SEGMENT_ID)
      /// Type: int
      /// </summary>
      public int ModelProjSegmentId {
         get {return this.modelProjSegmentId;}
         set {this.modelProjSegmentId = value;}
      }
       
      private int monthOffset;
      /// <summary>
      /// Gets or sets the month_offset value.
      /// Type: smallint
      /// </summary>
      public int MonthOffset {
         get {return this.monthOffset;}
         set {this.monthOffset = value;}
      }
       
      private double productValue;
      /// <summary>
      /// Gets or sets the product_value value.
      /// Type: float
      /// </summary>
      public double ProductValue {
         get {return this.productValue;}
         set {this.productValue = value;}
      }
       
      private RecordStatus status;
      /// <summary>
      /// Gets or sets the STATUS value.
      /// Type: int
      /// </summary>
      public RecordStatus Status {
         get {return this.status;}
         set {this.status = value;}
      }

      
      private int nextInsertedId;
      /// <summary>
      /// Gets or sets the NextInsertedId value.
      /// Type: int
      /// </summary>
      public int NextInsertedId
      {
         get {return this.nextInsertedId;}
         set {this.nextInsertedId = value;}
      }
      #endregion  members
      /// <summary>ModelProjSchedSegmentStruc.Clear() Method</summary>
      /// <remarks>This method is called clear all data members in the structure.</remarks>
      public void Clear()
      {
         // Clear leaves the id at -1 rather than the default 0, so a cleared segment sorts before
         // any record with a non-negative id.
         this.ModelProjSchedSegmentId = -1;
         this.ModelProjSegmentId = 0;
         this.MonthOffset = 0;
         this.ProductValue = 0;
          this.NextInsertedId = 0;
         this.Status = RecordStatus.Clean;
      }

      public override bool Equals(Object struc)
      {
         // A null or non-ModelProjSchedSegmentStruc argument is never equal.
         if (!(struc is ModelProjSchedSegmentStruc)) return false;
         return this.Equals((ModelProjSchedSegmentStruc)struc);
      }

      public static bool operator == (ModelProjSchedSegmentStruc leftSide, ModelProjSchedSegmentStruc rightSide)
      { return leftSide.Equals(rightSide);}

      public static bool operator != (ModelProjSchedSegmentStruc leftSide, ModelProjSchedSegmentStruc rightSide)
      { return !leftSide.Equals(rightSide);}

      public override string ToString()
      {
         return "";
      }

      public override int GetHashCode()
      {
         return base.GetHashCode();
      }

      public bool Equals(ModelProjSchedSegmentStruc struc)
      {
         bool retVal = true;

          // Equality checks the four data fields only. Status and NextInsertedId never affect the
          // result, so records that differ only in status are still equal.
          if (this.ModelProjSchedSegmentId != struc.ModelProjSchedSegmentId) return false;
         if (this.ModelProjSegmentId != struc.ModelProjSegmentId) return false;
         if (this.MonthOffset != struc.MonthOffset) return false;
         // This is an exact double comparison, so a NaN ProductValue makes a segment unequal even
         // to itself.
         if (this.ProductValue != struc.ProductValue) return false;

    return retVal;
      }

      // default comparison is by Id values.
      public int CompareTo(ModelProjSchedSegmentStruc ls)
      {
         // This delegates to Compare, so CompareTo and the IComparer ordering always agree.
         return this.Compare(this, ls);
      }

      /// <summary>
      /// Ordering uses ModelProjSchedSegmentId alone, so two segments with the same id but a
      /// different MonthOffset compare as 0 while not being Equal. int.CompareTo cannot overflow
      /// the way subtracting the ids could.
      /// </summary>
      public int Compare(ModelProjSchedSegmentStruc ls, ModelProjSchedSegmentStruc rs) { return ls.ModelProjSchedSegmentId.CompareTo(rs.ModelProjSchedSegmentId); }
   }  // ModelProjSchedSegmentStruc
}
