/*
 * Record type for one Model.BalancePool row, carrying its five column values and a Status kept by
 * the RecordStatusClass base. Equality compares all five values, while ordering uses only
 * ModelCashTemplateId and then Label, which is the key that ModelBalancePoolClass sorts and
 * binary-searches on. Clear sets the marker values that getByLabel returns for a record it cannot
 * find.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;


namespace PRIVARA.PhdSql.Tables.Tbm {

   public class ModelBalancePoolStruc : RecordStatusClass<ModelBalancePoolStruc>, IEquatable<ModelBalancePoolStruc>, IComparer<ModelBalancePoolStruc>,
                                                                                      IComparable<ModelBalancePoolStruc>, IModelBalancePool {
      #region Accessor Methods

      public int ModelBalancePoolId { get; set; }

      public string Label { get; set; }

      public int MonthsPerPeriod { get; set; }

      public int NumberOfPeriods { get; set; }

      public int ModelCashTemplateId { get; set; }

      public RecordStatus Status {
         get { return (status); }
         // The setter goes through SetStatus in the base class instead of writing status directly.
         set { SetStatus(this, value); }
      }

      #endregion

      #region  "Methods"

      public void Clear() {
         // -1 and -5 mark a cleared record; Status becomes Clean, so setAll writes nothing for a
         // cleared record.
         ModelBalancePoolId = -1;
         Label = String.Empty;
         MonthsPerPeriod = 0;
         NumberOfPeriods = 0;
         ModelCashTemplateId = -5;
         Status = RecordStatus.Clean;
      }


      public override bool Equals(System.Object struc) {
         return (Equals((ModelBalancePoolStruc)struc));
      }


      // The recommendation is to override the == and != operators whenever Equals is overridden
      public static bool operator == (ModelBalancePoolStruc leftSide, ModelBalancePoolStruc rightSide) {
         // The same reference, including both sides null, is equal; exactly one null side is not;
         // otherwise Equals compares the fields.
         if ((object)leftSide == (object)rightSide) return true;
         if ((object)leftSide == null || (object)rightSide == null) return false;

         return leftSide.Equals(rightSide);
      }

      public static bool operator != (ModelBalancePoolStruc leftSide, ModelBalancePoolStruc rightSide) {
         return !(leftSide == rightSide);
      }


      public override string ToString() {
         return ("");
      }


      // GetHashCode must be overriden if Equals is overriden
      public override int GetHashCode() {
         // Combines the same fields that Equals compares, so equal records hash the same.
         unchecked {
            int hash = 17;
            hash = hash * 31 + ModelBalancePoolId;
            hash = hash * 31 + (Label == null ? 0 : Label.GetHashCode());
            hash = hash * 31 + MonthsPerPeriod;
            hash = hash * 31 + NumberOfPeriods;
            hash = hash * 31 + ModelCashTemplateId;
            return (hash);
         }
      }


      public bool Equals(ModelBalancePoolStruc struc) {
         bool result = true;

         // This comparison goes through the operator above, so a null argument returns false.
         if (struc == default(ModelBalancePoolStruc))
            return false;

         if (this.ModelBalancePoolId != struc.ModelBalancePoolId)
            return false;

         // Label is compared with string ==, which is ordinal, unlike the comparison in Compare.
         if (this.Label != struc.Label)
            return false;

         if (this.MonthsPerPeriod != struc.MonthsPerPeriod)
            return false;

         if (this.NumberOfPeriods != struc.NumberOfPeriods)
            return false;

         if (this.ModelCashTemplateId != struc.ModelCashTemplateId)
            return false;

         return (result);
      }



      // The next two methods are required by the IComparable and IComparer interfaces
      public int CompareTo(ModelBalancePoolStruc ls) {
         return (Compare(this, ls));
      }



      public int Compare(ModelBalancePoolStruc ls, ModelBalancePoolStruc rs) {
         // Orders by ModelCashTemplateId and then by case-sensitive Label; e.g. (2, "B") sorts
         // before (3, "A"), and (3, "A") before (3, "B"). Two records equal here can still differ
         // under Equals in id or period fields.
         int result = ls.ModelCashTemplateId.CompareTo(rs.ModelCashTemplateId);
         if (result == 0) {
            result = String.Compare(ls.Label, rs.Label, false);
         }

         return (result);
      }


      public ModelBalancePoolStruc ShallowClone() {
         // MemberwiseClone copies the five values and the status; Label refers to the same
         // immutable string.
         return ((ModelBalancePoolStruc)this.MemberwiseClone());
      }
      #endregion

   } // End of ModelBalancePoolStruc
}
