using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp
   {
   /// <summary>
   /// Defines the Corp.Zones.Label and ZoneId fields
   /// </summary>
   public struct CorpZoneLabelStruc : IEquatable<CorpZoneLabelStruc>, IComparer<CorpZoneLabelStruc>, IComparable<CorpZoneLabelStruc>
      {
      public int CorpZoneId {
         get;
         set;
         }
      public string Label {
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
         // Resets both fields and Status. This is a struct, so the reset affects only the copy it
         // is called on.
         CorpZoneId = -1;
         Label = string.Empty;
         Status = RecordStatus.Clean; // this record
         }
      /// <summary>
      /// Object.Equals override
      ///</summary>
      /// <param name="struc">the object the this gets compared to</param>
      /// <returns>true if they are equal</returns>
      public override bool Equals(object struc)
         {
         // The argument must be a boxed CorpZoneLabelStruc. Null or any other type returns
         // false.
         if (!(struc is CorpZoneLabelStruc)) { return false; }
         return (Equals((CorpZoneLabelStruc)struc));
         }
      public static bool operator ==(CorpZoneLabelStruc leftSide, CorpZoneLabelStruc rightSide)
         {
         if (object.ReferenceEquals(leftSide, rightSide)){return true;}
         if ((object)leftSide == null || (object)rightSide == null) { return false; }
         return leftSide.Equals(rightSide);
         }
      public static bool operator !=(CorpZoneLabelStruc leftSide, CorpZoneLabelStruc rightSide)
         {
         return (!(leftSide.Equals(rightSide)));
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
      public bool Equals(CorpZoneLabelStruc struc)
         {
         bool retVal = true;
         // Status is not compared.
         if (CorpZoneId != struc.CorpZoneId ){return false;}
         if (Label != struc.Label){return false;}
         return retVal;
         }
      /// <summary>
      /// Compares this structure tos the passed in structure
      /// </summary>
      /// <param name="ls">the structure to compare agains</param>
      /// <returns>1 if this > ls, 0 if this = ls, -1 if this < ls</returns>
      public int CompareTo(CorpZoneLabelStruc ls)
         {
         return (Compare(this, ls));
         }
      /// <summary>
      /// Compares 2 structures
      /// </summary>
      /// <param name="ls">leftside structure</param>
      /// <param name="rs">rightside structure</param>
      /// <returns>1 if ls>rs, 0 if ls=rs, -1 if ls<rs</returns>
      public int Compare(CorpZoneLabelStruc ls, CorpZoneLabelStruc rs)
         {
         // Case matters here because ignoreCase is false, unlike the other label-ordered records.
         // "zone" and "Zone" compare non-zero, and a null Label sorts first.
         return (string.Compare(ls.Label, rs.Label, false));
         }
      }
   }
