using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp
   {
   /// <summary>
   /// Unlike the history basis record, dbLabel is public here.
   /// </summary>
   public class LabelProjectionBasisStruc : IEquatable<LabelProjectionBasisStruc>, IComparer<LabelProjectionBasisStruc>, IComparable<LabelProjectionBasisStruc>
      {
      public int LabelProjectionBasisId
         {
         get;
         set;
         }
      public string Label
         {
         get;
         set;
         }
      /// <summary>
      /// Public, and compared by Equals.
      /// </summary>
      public string dbLabel
         {
         get;
         set;
         }
      public RecordStatus Status
         {
         get;
         set;
         }
      /// <summary>
      /// Blanks out a structure
      /// </summary>
      public void Clear()
         {
         LabelProjectionBasisId = -1;
         Label = string.Empty;
         dbLabel = string.Empty;
         Status = RecordStatus.Clean; // this record
         }
      /// <summary>
      /// Object.Equals override
      ///</summary>
      /// <param name="struc">the object the this gets compared to</param>
      /// <returns>true if they are equal</returns>
      public override bool Equals(object struc)
         {
         // Null or any other type returns false instead of throwing.
         if (!(struc is LabelProjectionBasisStruc)){return false;}
         return (Equals((LabelProjectionBasisStruc)struc));
         }
      public static bool operator ==(LabelProjectionBasisStruc leftSide, LabelProjectionBasisStruc rightSide)
         {
         if (object.ReferenceEquals(leftSide, rightSide)){return true;}
         if ((object)leftSide == null || (object)rightSide == null) { return false; }
         // Both null checks run first, so Equals never receives null from the operators.
         return leftSide.Equals(rightSide);
         }
      public static bool operator !=(LabelProjectionBasisStruc leftSide, LabelProjectionBasisStruc rightSide)
         {
         return (!(leftSide == rightSide));
         }
      /// <summary>
      /// retrieves an empty string
      /// </summary>
      /// <returns>an empty string</returns>
      public override string ToString()
         {
         return "";
         }
      /// <summary>
      /// retrieves the hashed value of the struc
      /// </summary>
      /// <returns></returns>
      public override int GetHashCode()
         {
         unchecked
            {
            int hash = LabelProjectionBasisId;
            hash = (hash * 31) + (Label == null ? 0 : Label.GetHashCode());
            hash = (hash * 31) + (dbLabel == null ? 0 : dbLabel.GetHashCode());
            return hash;
            }
         }
      /// <summary>
      /// does an equals on the individual member variables of the Struc.
      /// </summary>
      /// <param name="struc">the Struc to compare against</param>
      /// <returns>true if they are equal</returns>
      public bool Equals(LabelProjectionBasisStruc struc)
         {
         bool retVal = true;
         // Status is not compared.
         if (LabelProjectionBasisId != struc.LabelProjectionBasisId) { return false; }
         if (Label != struc.Label) { return false; }
         if (dbLabel != struc.dbLabel) { return false; }
         return retVal;
         }
      /// <summary>
      /// Compares this structure tos the passed in structure
      /// </summary>
      /// <param name="ls">the structure to compare agains</param>
      /// <returns>1 if this > ls, 0 if this = ls, -1 if this < ls</returns>
      public int CompareTo(LabelProjectionBasisStruc ls)
         {
         return (Compare(this, ls));
         }
      /// <summary>
      /// Compares 2 structures
      /// </summary>
      /// <param name="ls">leftside structure</param>
      /// <param name="rs">rightside structure</param>
      /// <returns>1 if ls>rs, 0 if ls=rs, -1 if ls<rs</returns>
      public int Compare(LabelProjectionBasisStruc ls, LabelProjectionBasisStruc rs)
         {
         // Orders by Label ignoring case, and dbLabel plays no part. Two records with the same
         // Label and different dbLabel compare 0 yet are unequal.
         return (string.Compare(ls.Label, rs.Label, true));
         }
      }
   }
