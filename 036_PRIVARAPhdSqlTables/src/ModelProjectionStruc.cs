using System;
using System.Collections;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.PhdSql.Tables
{
   /// constructor weirdness: http://msdn.microsoft.com/en-us/library/k285e05z.aspx
   /// structs cannot have non-default constructors
    /// value type: implicit constructor
   public struct ModelProjectionStruc : System.IEquatable<ModelProjectionStruc>, System.Collections.Generic.IComparer<ModelProjectionStruc>, System.IComparable<ModelProjectionStruc>  {

        /// <summary>
        /// Clear, Equals and Compare leave this list alone.
        /// </summary>
        public phdBaseListCl<ModelProjSegmentStruc> ProjSegmentList;

      #region members
       
      private int modelProjectionId;
      /// <summary>
      /// Gets or sets the MODEL_PROJECTION_ID value.
      /// Record Id value
      /// Type: int
      /// </summary>
      public int ModelProjectionId {
         get {return this.modelProjectionId;}
         set {this.modelProjectionId = value;}
      }
       
      private int cumXProductId;
      /// <summary>
      /// Gets or sets the CUM_X_PRODUCT_ID value.
      /// foreign key: CUM_X_PRODUCT(CUM_X_PRODUCT_ID)
      /// Type: int
      /// </summary>
      public int CumXProductId {
         get {return this.cumXProductId;}
         set {this.cumXProductId = value;}
      }

        private bool isPublished;
        /// <summary>
        /// Gets or sets the IS_PUBLISHED value.
        /// Type: BIT
        /// </summary>
        public bool IsPublished
        {
            get { return this.isPublished; }
            set { this.isPublished = value; }
        }

        private string label;
        /// <summary>
        /// Gets or sets the label value.
        /// Type: VARCHAR(maxlen=50)
        /// </summary>
        public string Label
        {
            get { return this.label; }
            set { this.label = value; }
        }

        private CorpLinkDateStruc startDate;
        /// <summary>
        /// Gets or sets the start_date value.
        /// Type: LINKED_DATE
        /// </summary>
        public CorpLinkDateStruc StartDate
        {
            get { return this.startDate; }
            set { this.startDate = value; }
        }
       
      private double beginCum;
      /// <summary>
      /// Gets or sets the BEGIN_CUM value.
      /// Type: float
      /// </summary>
      public double BeginCum {
         get {return this.beginCum;}
         set {this.beginCum = value;}
      }
       
      private int caseProductId;
      /// <summary>
      /// Gets or sets the CASE_PRODUCT_ID value.
      /// foreign key: CASE_PRODUCT(CASE_PRODUCT_ID)
      /// Type: int
      /// </summary>
      public int CaseProductId {
         get {return this.caseProductId;}
         set {this.caseProductId = value;}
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
      /// <summary>ModelProjectionStruc.Clear() Method</summary>
      /// <remarks>This method is called clear all data members in the structure.</remarks>
      public void Clear()
      {
         // Clear sets the id to -1, not the default 0, so a cleared record and a freshly defaulted
         // one differ both in Equals and in ordering.
         this.ModelProjectionId = -1;
         this.CumXProductId = 0;
         this.IsPublished = default(bool);
         this.Label = string.Empty;
         this.StartDate.Clear();
         this.BeginCum = 0;
          this.NextInsertedId = 0;
         this.Status = RecordStatus.Clean;
      }

      public override bool Equals(Object struc)
      {
         // A null or non-ModelProjectionStruc argument is never equal.
         if (!(struc is ModelProjectionStruc)) return false;
         return this.Equals((ModelProjectionStruc)struc);
      }

      public static bool operator == (ModelProjectionStruc leftSide, ModelProjectionStruc rightSide)
      { return leftSide.Equals(rightSide);}

      public static bool operator != (ModelProjectionStruc leftSide, ModelProjectionStruc rightSide)
      { return !leftSide.Equals(rightSide);}

      public override string ToString()
      {
         return "";
      }

      public override int GetHashCode()
      {
         unchecked
         {
            int hc = this.ModelProjectionId;
            hc = hc * 31 + this.CumXProductId;
            hc = hc * 31 + this.IsPublished.GetHashCode();
            hc = hc * 31 + (this.Label == null ? 0 : this.Label.GetHashCode());
            return hc;
         }
      }

      /// <summary>
      /// Equality checks ModelProjectionId, CumXProductId, IsPublished, Label, StartDate and
      /// BeginCum only. CaseProductId, Status, NextInsertedId and ProjSegmentList never affect the
      /// result.
      /// </summary>
      public bool Equals(ModelProjectionStruc struc)
      {
         bool retVal = true;

          if (this.ModelProjectionId != struc.ModelProjectionId) return false;
         if (this.CumXProductId != struc.CumXProductId) return false;
         if (this.IsPublished != struc.IsPublished) return false;
         // String inequality is ordinal and null differs from empty, so a cleared record (Label
         // empty) never equals a default one (Label null).
         if (this.Label != struc.Label) return false;
         // Dates are matched by CompareTo returning 0, not by an equality call.
         if (this.StartDate.CompareTo( struc.StartDate) != 0) return false; 
         // This is an exact double comparison, so a NaN BeginCum makes a record unequal even to
         // itself.
         if (this.BeginCum != struc.BeginCum) return false;

    return retVal;
      }

      // default comparison is by Id values.
      public int CompareTo(ModelProjectionStruc ls)
      {
         return this.Compare(this, ls);
      }

      /// <summary>
      /// Ordering looks at ModelProjectionId alone, so two records with id 5 and different labels
      /// compare as 0 here while not being Equal. int.CompareTo cannot overflow the way subtracting
      /// the ids could.
      /// </summary>
      public int Compare(ModelProjectionStruc ls, ModelProjectionStruc rs) { return ls.ModelProjectionId.CompareTo(rs.ModelProjectionId); }
   }  // ModelProjectionStruc
}
