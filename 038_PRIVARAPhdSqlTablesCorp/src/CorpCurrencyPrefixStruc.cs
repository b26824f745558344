using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp
{
   /// <summary>
   /// Structure for Corp.CurrencyPrefix class
   /// </summary>
   public class CorpCurrencyPrefixStruc : IEquatable<CorpCurrencyPrefixStruc>, IComparer<CorpCurrencyPrefixStruc>, IComparable<CorpCurrencyPrefixStruc>
  {
     /// <summary>
     /// Not used by any code in this class, and Clear does not reset it.
     /// </summary>
     private int nextInsertedId; 
     
     /// <summary>
     /// Prefix getter/setter
     /// </summary>
     public string Prefix { get; set; }

     /// <summary>
     /// Factor getter/setter
     /// </summary>
     public int Factor { get; set; }

     /// <summary>
     /// DoNotDelete getter/setter
     /// </summary>
     public int DoNotDelete { get; set; }
     
     /// <summary>
     /// CurrentDefault getter/setter
     /// </summary>
     public int CurrentDefault { get; set; }


     /// <summary>
     /// Status getter/setter.
     /// </summary>
     public RecordStatus Status { get; set; }
     
     /// <summary>
     /// Used to keep track of the next Id that should be given out
     /// </summary>
     public int NextInsertedId
     {
       get { return nextInsertedId; }
       set { nextInsertedId = value; }
     }

     /// <summary>
     /// Used to Clear the CorpCurrencyPrefixStruc
     /// </summary>
     public void Clear()
     {
       Prefix = string.Empty;
       Factor = 0;
       DoNotDelete = 0;
       CurrentDefault = 0;
       Status = RecordStatus.Clean;
     }



    /// <summary>
    /// Used to compare a CorpCurrencyPrefixStruc to an object
    /// </summary>
    /// <param name="struc"></param>
    /// <returns></returns>
     public override bool Equals(object struc)
     {
       // The cast throws on a non-matching type; a null argument fails inside Equals.
       return Equals((CorpCurrencyPrefixStruc)struc);
     }

    /// <summary>
    /// Overloaded operator == to handle CorpCurrencyPrefix compares
    /// </summary>
    /// <param name="leftSide">left side struc</param>
    /// <param name="rightSide">right side struc</param>
    /// <returns>bool indicating they are equal</returns>
    public static bool operator == (CorpCurrencyPrefixStruc leftSide, CorpCurrencyPrefixStruc rightSide)
    {
      if (ReferenceEquals(leftSide, rightSide)) { return true; }

      if (((object)leftSide == null) || ((object)rightSide == null)) { return false; }

      return leftSide.Equals(rightSide);
    }//End of operator ==---------------------------------------


    /// <summary>
    /// Overloaded operator != to handle CorpCurrencyPrefix compares
    /// </summary>
    /// <param name="leftSide">left side struc</param>
    /// <param name="rightSide">right side struc</param>
    /// <returns>bool indicating they are not equal</returns>
    public static bool operator !=(CorpCurrencyPrefixStruc leftSide, CorpCurrencyPrefixStruc rightSide)
    {
      return !(leftSide == rightSide);
    }//End of operator !=---------------------------------------

    /// <summary>
    /// Create a shallow clone of this structure
    /// </summary>
    /// <returns>CorpCurrencyPrefixStruc</returns>
    public CorpCurrencyPrefixStruc ShallowClone()
     {
       return (CorpCurrencyPrefixStruc)this.MemberwiseClone();
    }

    /// <summary>
    /// Handles conversion to a string
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      return "";
    }

    /// <summary>
    /// Get HashCode for CorpCurrencyPrefixStruc
    /// </summary>
    /// <returns></returns>
    public override int GetHashCode()
    {
      // Identity hash while Equals compares values, so equal prefixes can hash differently.
      return base.GetHashCode();
    }


    /// <summary>
    /// Equals for CorpCurrencyPrefixStruc
    /// </summary>
    /// <param name="struc"></param>
    /// <returns></returns>
    public bool Equals(CorpCurrencyPrefixStruc struc)
    {
      bool retStatus = true;

      //All columns in the struc need to be compared.
      if (this.Prefix != struc.Prefix)
      {
        return false;
      }
      if (this.Factor != struc.Factor)
      {
        return false;
      }
      if (this.DoNotDelete != struc.DoNotDelete)
      {
        return false;
      }
      if (this.CurrentDefault != struc.CurrentDefault) 
      {
        return false;
      }

      
      return retStatus;
    }


    /// <summary>
    /// Handles IComparer methods
    /// </summary>
    /// <param name="ls"></param>
    /// <returns></returns>
    public int CompareTo(CorpCurrencyPrefixStruc ls)
    {
      return (Compare(this, ls));
    }

    /// <summary>
    /// Handles IComparer compares
    /// </summary>
    /// <param name="ls"></param>
    /// <param name="rs"></param>
    /// <returns></returns>
    public int Compare(CorpCurrencyPrefixStruc ls, CorpCurrencyPrefixStruc rs)
    {
      // Uses culture-sensitive string comparison, which can order differently from the database's
      // order by. A null Prefix on the left throws NullReferenceException.
      return (ls.Prefix.CompareTo(rs.Prefix));
    }
  }
}
