using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp
   {
   /// <summary>
   /// Holds a display Label and an internal dbLabel, and both take part in equality.
   /// </summary>
   public class LabelHistoryBasisStruc : IEquatable<LabelHistoryBasisStruc>, IComparer<LabelHistoryBasisStruc>, IComparable<LabelHistoryBasisStruc>
      {
      public int LabelHistoryBasisId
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
      /// Visible only inside this assembly, yet compared by Equals.
      /// </summary>
      internal string dbLabel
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
         LabelHistoryBasisId = -1;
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
         if (!(struc is LabelHistoryBasisStruc)){return false;}
         return (Equals((LabelHistoryBasisStruc)struc));
         }
      public static bool operator ==(LabelHistoryBasisStruc leftSide, LabelHistoryBasisStruc rightSide)
         {
         if (object.ReferenceEquals(leftSide, rightSide)){return true;}
         if ((object)leftSide == null || (object)rightSide == null) { return false; }
         // Both null checks run first, so Equals never receives null from the operators.
         return leftSide.Equals(rightSide);
         }
      public static bool operator !=(LabelHistoryBasisStruc leftSide, LabelHistoryBasisStruc rightSide)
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
            int hash = 17;
            hash = hash * 31 + LabelHistoryBasisId.GetHashCode();
            hash = hash * 31 + (Label == null ? 0 : Label.GetHashCode());
            hash = hash * 31 + (dbLabel == null ? 0 : dbLabel.GetHashCode());
            return hash;
            }
         }
      /// <summary>
      /// does an equals on the individual member variables of the Struc.
      /// </summary>
      /// <param name="struc">the Struc to compare against</param>
      /// <returns>true if they are equal</returns>
      public bool Equals(LabelHistoryBasisStruc struc)
         {
         bool retVal = true;
         // Status is not compared.
         if (LabelHistoryBasisId != struc.LabelHistoryBasisId) { return false; }
         if (Label != struc.Label) { return false; }
         if (dbLabel != struc.dbLabel) { return false; }
         return retVal;
         }
      /// <summary>
      /// Compares this structure tos the passed in structure
      /// </summary>
      /// <param name="ls">the structure to compare agains</param>
      /// <returns>1 if this > ls, 0 if this = ls, -1 if this < ls</returns>
      public int CompareTo(LabelHistoryBasisStruc ls)
         {
         return (Compare(this, ls));
         }
      /// <summary>
      /// Compares 2 structures
      /// </summary>
      /// <param name="ls">leftside structure</param>
      /// <param name="rs">rightside structure</param>
      /// <returns>1 if ls>rs, 0 if ls=rs, -1 if ls<rs</returns>
      public int Compare(LabelHistoryBasisStruc ls, LabelHistoryBasisStruc rs)
         {
         // Orders by Label ignoring case, and dbLabel plays no part. Two records with the same
         // Label and different dbLabel compare 0 yet are unequal.
         return (string.Compare(ls.Label, rs.Label, true));
         }
      }
   }
