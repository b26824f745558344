using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp
{
   public struct CorpWellTypeStruc : IEquatable<CorpWellTypeStruc>, IComparer<CorpWellTypeStruc>, IComparable<CorpWellTypeStruc>
      {
      public int CorpWellTypeId {
         get;
         set;
         }
      public string Label {
         get;
         set;
         }
      public int DoNotDelete {
         get;
         set;
         }
      public bool IsDefault {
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
         // IsDefault keeps its previous value. This is a struct, so the reset applies only to the
         // copy it is called on.
         CorpWellTypeId = -1;
         Label = string.Empty;
         DoNotDelete = 0;
         Status = RecordStatus.Clean; // this record
         }
      /// <summary>
      /// Object.Equals override
      ///</summary>
      /// <param name="struc">the object the this gets compared to</param>
      /// <returns>true if they are equal</returns>
      public override bool Equals(object struc)
         {
         // The argument must be a boxed CorpWellTypeStruc. Null or any other type is not equal.
         if (!(struc is CorpWellTypeStruc)) { return false; }
         return (Equals((CorpWellTypeStruc)struc));
         }
      public static bool operator ==(CorpWellTypeStruc leftSide, CorpWellTypeStruc rightSide)
         {
         if (object.ReferenceEquals(leftSide, rightSide)){return true;}
         if ((object)leftSide == null || (object)rightSide == null) { return false; }
         return leftSide.Equals(rightSide);
         }
      public static bool operator !=(CorpWellTypeStruc leftSide, CorpWellTypeStruc rightSide)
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
      public bool Equals(CorpWellTypeStruc struc)
         {
         bool retVal = true;
         // IsDefault and Status are not compared.
         if (CorpWellTypeId != struc.CorpWellTypeId ){return false;}
         // Label equality is ordinal and case-sensitive, unlike the ordering in Compare.
         if (Label != struc.Label){return false;}
         if (DoNotDelete != struc.DoNotDelete){return false;}
         return retVal;
         }
      /// <summary>
      /// Compares this structure tos the passed in structure
      /// </summary>
      /// <param name="ls">the structure to compare agains</param>
      /// <returns>1 if this > ls, 0 if this = ls, -1 if this < ls</returns>
      public int CompareTo(CorpWellTypeStruc ls)
         {
         return (Compare(this, ls));
         }
      /// <summary>
      /// Compares 2 structures
      /// </summary>
      /// <param name="ls">leftside structure</param>
      /// <param name="rs">rightside structure</param>
      /// <returns>1 if ls>rs, 0 if ls=rs, -1 if ls<rs</returns>
      public int Compare(CorpWellTypeStruc ls, CorpWellTypeStruc rs)
         {
         // Orders by Label only, ignoring case. A null Label sorts before any text.
         return (string.Compare(ls.Label, rs.Label, true));
         }
      }
   }
