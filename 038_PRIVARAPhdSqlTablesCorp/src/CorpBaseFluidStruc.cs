using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp
   {
   /// <summary>
   /// Phd Base Fluid - Base Temp and Base Pressure conditions of the BCcf BCoil and BSg values on a CASE.
   /// </summary>
   public class CorpBaseFluidStruc : IEquatable<CorpBaseFluidStruc>, IComparer<CorpBaseFluidStruc>, IComparable<CorpBaseFluidStruc>
      {
      public int BaseFluidId {
         get;
         set;
         }
      public string Label {
         get;
         set;
         }
      public double BaseTemp {
         get;
         set;
         }
      public double BasePressure {
         get;
         set;
         }
      public RecordStatus Status {
         get;
         set;
         }
      /// <summary>
      /// Blanks out a structure
      /// </summary>
      public void Clear()
         {
         // Resets every field, including Status, so a cleared record starts as Clean.
         BaseFluidId = -1;
         Label = string.Empty;
         BaseTemp = 0.0D;
         BasePressure = 0.0D;
         Status = RecordStatus.Clean;
         }
      /// <summary>
      /// Object.Equals override
      ///</summary>
      /// <param name="struc">the object the this gets compared to</param>
      /// <returns>true if they are equal</returns>
      public override bool Equals(object struc)
         {
         return (Equals((CorpBaseFluidStruc)struc));
         }
      public static bool operator ==(CorpBaseFluidStruc leftSide, CorpBaseFluidStruc rightSide)
         {
         // Reference-equal instances, including two nulls, are equal. Exactly one null is never
         // equal.
         if (object.ReferenceEquals(leftSide, rightSide)){return true;}
         if ((object)leftSide == null || (object)rightSide == null) { return false; }
         return leftSide.Equals(rightSide);
         }
      public static bool operator !=(CorpBaseFluidStruc leftSide, CorpBaseFluidStruc rightSide)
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
         return base.GetHashCode();
         }
      /// <summary>
      /// does an equals on the individual member variables of the Struc.
      /// </summary>
      /// <param name="struc">the Struc to compare against</param>
      /// <returns>true if they are equal</returns>
      public bool Equals(CorpBaseFluidStruc struc)
         {
         bool retVal = true;
         // Status is not compared, so records that differ only in Status are equal. BaseTemp and
         // BasePressure compare exactly, so 60.0 and 60.0000001 are different.
         if (BaseFluidId != struc.BaseFluidId ){return false;}
         if (Label != struc.Label){return false;}
         if (BaseTemp != struc.BaseTemp){return false;}
         if (BasePressure != struc.BasePressure) { return false; }
         return retVal;
         }
      /// <summary>
      /// Compares this structure tos the passed in structure
      /// </summary>
      /// <param name="ls">the structure to compare agains</param>
      /// <returns>1 if this > ls, 0 if this = ls, -1 if this < ls</returns>
      public int CompareTo(CorpBaseFluidStruc ls)
         {
         return (Compare(this, ls));
         }
      /// <summary>
      /// Compares 2 structures
      /// </summary>
      /// <param name="ls">leftside structure</param>
      /// <param name="rs">rightside structure</param>
      /// <returns>1 if ls>rs, 0 if ls=rs, -1 if ls<rs</returns>
      public int Compare(CorpBaseFluidStruc ls, CorpBaseFluidStruc rs)
         {
         // Orders by Label only, case-sensitively under the current culture, and the left record's
         // Label must not be null. Two records with the same Label but different ids compare 0
         // while Equals is false.
         return (ls.Label.CompareTo(rs.Label));
         }
      }
   }
