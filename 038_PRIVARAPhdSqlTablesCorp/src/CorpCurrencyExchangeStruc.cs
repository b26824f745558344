using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Corp
{
   /// <summary>
   /// Structure for Corp.CurrencyExchange class
   /// </summary>
   public class CorpCurrencyExchangeStruc : IEquatable<CorpCurrencyExchangeStruc>, IComparer<CorpCurrencyExchangeStruc>, IComparable<CorpCurrencyExchangeStruc>
   {
     /// <summary>
     /// Stored in the struct but not used by the code in this class.
     /// </summary>
     private int nextInsertedId; 
     
     /// <summary>
     /// CorpCurrencyExchangeId getter/setter
     /// </summary>
     public int CorpCurrencyExchangeId { get; set; }

     /// <summary>
     /// CorpCurrencyId getter/setter
     /// </summary>
     public int CorpCurrencyId { get; set; }

     /// <summary>
     /// Sequence getter/setter
     /// </summary>
     public int Sequence { get; set; }
     
     /// <summary>
     /// NumberOfMonths getter/setter
     /// </summary>
     public int NumberOfMonths { get; set; }
     
     /// <summary>
     /// ExchangeRate getter/setter
     /// </summary>
     public double ExchangeRate { get; set; }
     
     
     /// <summary>
     /// CorpCurrencyCode getter/setter.
     /// </summary>
     public string CorpCurrencyCode { get; set; }

     /// <summary>
     /// Status getter/setter.
     /// </summary>
     public RecordStatus Status { get; set; }
     
     /// <summary>
     /// Used to keep track of the next CorpCurrencyExchangeId that should be given out
     /// </summary>
     public int NextInsertedId
     {
       get { return nextInsertedId; }
       set { nextInsertedId = value; }
     }

     /// <summary>
     /// Used to Clear the CorpCurrencyExchangeStruc
     /// </summary>
     public void Clear()
     {
       // -1 marks a row with no database key yet; saved rows get their key from the upsert
       // procedure.
       CorpCurrencyExchangeId = -1;
       CorpCurrencyId = 0;
       Sequence = 0;
       NumberOfMonths = 0;
       ExchangeRate = 0.0;
       NextInsertedId = 0;
       Status = RecordStatus.Clean;
     }



    /// <summary>
    /// Used to compare a CorpCurrencyExchangeStruc to an object
    /// </summary>
    /// <param name="struc"></param>
    /// <returns></returns>
     public override bool Equals(object struc)
     {
       // The cast throws InvalidCastException on another type. A null argument throws
       // NullReferenceException inside Equals, because the cast yields null.
       return Equals((CorpCurrencyExchangeStruc)struc);
     }

    /// <summary>
    /// Overloaded operator == to handle CorpCurrencyExchange compares
    /// </summary>
    /// <param name="leftSide">left side struc</param>
    /// <param name="rightSide">right side struc</param>
    /// <returns>bool indicating they are equal</returns>
    public static bool operator == (CorpCurrencyExchangeStruc leftSide, CorpCurrencyExchangeStruc rightSide)
    {
      if (ReferenceEquals(leftSide, rightSide)) { return true; }

      // The casts to object keep these checks from calling this operator again.
      if (((object)leftSide == null) || ((object)rightSide == null)) { return false; }

      return leftSide.Equals(rightSide);
    }//End of operator ==---------------------------------------


    /// <summary>
    /// Overloaded operator != to handle CorpCurrencyExchange compares
    /// </summary>
    /// <param name="leftSide">left side struc</param>
    /// <param name="rightSide">right side struc</param>
    /// <returns>bool indicating they are not equal</returns>
    public static bool operator !=(CorpCurrencyExchangeStruc leftSide, CorpCurrencyExchangeStruc rightSide)
    {
      return !(leftSide == rightSide);
    }//End of operator !=---------------------------------------

    /// <summary>
    /// Create a shallow clone of this structure
    /// </summary>
    /// <returns>CorpCurrencyExchangeStruc</returns>
    public CorpCurrencyExchangeStruc ShallowClone()
     {
       return (CorpCurrencyExchangeStruc)this.MemberwiseClone();
    }

    /// <summary>
    /// Handles conversion to a string
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      // Always returns an empty string, so lists and logs show no row details.
      return "";
    }

    /// <summary>
    /// Get HashCode for CorpCurrencyExchangeStruc
    /// </summary>
    /// <returns></returns>
    public override int GetHashCode()
    {
      // Combines the same fields that Equals compares, so equal structs hash alike.
      unchecked
      {
        int hash = 17;
        hash = hash * 31 + CorpCurrencyExchangeId;
        hash = hash * 31 + CorpCurrencyId;
        hash = hash * 31 + Sequence;
        hash = hash * 31 + NumberOfMonths;
        hash = hash * 31 + ExchangeRate.GetHashCode();
        return hash;
      }
    }


    /// <summary>
    /// Equals for CorpCurrencyExchangeStruc
    /// </summary>
    /// <param name="struc"></param>
    /// <returns></returns>
    public bool Equals(CorpCurrencyExchangeStruc struc)
    {
      bool retStatus = true;

      //All columns in the struc need to be compared.
      if (this.CorpCurrencyExchangeId != struc.CorpCurrencyExchangeId)
      {
        return false;
      }
      if (this.CorpCurrencyId != struc.CorpCurrencyId)
      {
        return false;
      }
      if (this.Sequence != struc.Sequence)
      {
        return false;
      }
      if (this.NumberOfMonths != struc.NumberOfMonths) 
      {
        return false;
      }
      // ExchangeRate is compared exactly, so rates that differ only by floating-point rounding
      // count as unequal.
      if (this.ExchangeRate != struc.ExchangeRate)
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
    public int CompareTo(CorpCurrencyExchangeStruc ls)
    {
      return (Compare(this, ls));
    }

    /// <summary>
    /// Handles IComparer compares
    /// </summary>
    /// <param name="ls"></param>
    /// <param name="rs"></param>
    /// <returns></returns>
    public int Compare(CorpCurrencyExchangeStruc ls, CorpCurrencyExchangeStruc rs)
    {
      // Orders by database key first and Sequence only on ties. Unsaved rows at -1 therefore sort
      // ahead of saved rows and among themselves by Sequence.
      int retValue = ls.CorpCurrencyExchangeId.CompareTo(rs.CorpCurrencyExchangeId);
      if (retValue == 0)
      {
        retValue = ls.Sequence.CompareTo(rs.Sequence);
      }
      return (retValue);
    }

   }//end: public class CorpCurrencyExchangeStruc
}//end: namespace PRIVARA.PhdSql.Tables.Corp
