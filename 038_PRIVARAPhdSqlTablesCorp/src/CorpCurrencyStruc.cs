#region using

using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Tables.Base;

#endregion

namespace PRIVARA.PhdSql.Tables.Corp
{
  /// <summary>
  /// single work struc to transfer data between client and database
  /// </summary>
  public class CorpCurrencyStruc : IEquatable<CorpCurrencyStruc>,
    IComparer<CorpCurrencyStruc>, IComparable<CorpCurrencyStruc>
  {
    private int nextInsertedId;
    
    /// <summary>
    /// Exchange records that belong to this currency.
    /// </summary>
    public phdBaseListCl<CorpCurrencyExchangeStruc> ExchList;

    /// <summary>
    /// incoming column map: CorpCurrencyId
    ///                        , Prefix
    ///                        , Label
    ///                        , StartDate
    ///                        , CorpDefault
    ///                        , CurrencyCode
    ///                        , Symbol
    ///                        , InUse
    /// </summary>
    public int CorpCurrencyId { get; set; }

    public string Prefix { get; set; }

    public string Label { get; set; }

    public DateTime StartDate { get; set; }

    public int CorpDefault { get; set; }

    public string CurrencyCode { get; set; }

    public string Symbol { get; set; }

    public bool InUse { get; internal set; }

    /// <summary>
    /// Current record status.
    /// </summary>
    public RecordStatus Status { get; set; }

    /// <summary>
    /// Return what the next inserted record has for an ID; only works for one
    ///  ADO command at a time
    /// </summary>
    public int NextInsertedId {
      get {
        return nextInsertedId;
      }
      set {
        nextInsertedId = value;
      }
    }

    #region support routines

    /// <summary>
    /// clears the struc and sets the fields to their default
    /// call this routine after the struc is created because the values could have been set
    /// </summary>
    public void Clear()
    {
      // An id of -1 marks a record that has no database row yet.
      CorpCurrencyId = -1;
      Prefix = string.Empty;
      Label = string.Empty;
      // This fixed date is the "no start date" default, and Equals treats it as an ordinary value.
      StartDate = new DateTime(1799, 12, 31);
      CorpDefault = 0;
      CurrencyCode = string.Empty;
      Symbol = string.Empty;
      Status = RecordStatus.Clean;
      // ExchList may still be null here, so it is only emptied when it exists.
      if(ExchList != null)
      {
        ExchList.Clear();
      }
    }

    /// <summary>
    /// Determines whether the specified CorpCurrencyStruc is equal to the current CorpCurrencyStruc.
    /// </summary>
    /// <param name="struc">The CorpCurrencyStruc to compare with the current CorpCurrencyStruc.</param>
    /// <returns>true if the specified CorpCurrencyStruc is equal to the current CorpCurrencyStruc; otherwise, false.</returns>
    public override bool Equals(object struc)
    {
      // A non-null argument of another type throws InvalidCastException here instead of returning
      // false; a null argument reaches the typed overload and returns false.
      return Equals((CorpCurrencyStruc)struc);
    }

    /// <summary>
    /// Implements the operator ==
    /// </summary>
    public static bool operator ==(CorpCurrencyStruc leftSide, CorpCurrencyStruc rightSide)
    {
      // The reference check comes first, so two nulls compare equal and null == null never reaches
      // Equals.
      if(ReferenceEquals(leftSide, rightSide))
      {
        return true;
      }
      if(((object)leftSide == null) || ((object)rightSide == null))
      {
        return false;
      }
      //  this is when both sides are not-null
      return leftSide.Equals(rightSide);
    }

    /// <summary>
    /// Implements the operator !=
    /// </summary>
    public static bool operator !=(CorpCurrencyStruc leftSide, CorpCurrencyStruc rightSide)
    {
      return !(leftSide == rightSide);
    }

    /// <summary>
    /// adds an exchange record read from the database, tagged with this currency code
    /// </summary>
    /// <param name="struc"></param>
    public void AddExchangeList(CorpCurrencyExchangeStruc struc)
    {
      // The exchange record takes this currency's code, so CurrencyCode should be set before
      // exchange rows are added.
      struc.CorpCurrencyCode = CurrencyCode;
      ExchList.AddFromRead(struc);
    }

    /// <summary>
    /// Copies the struc; the exchange records are cloned into a new list and marked as new.
    /// </summary>
    /// <returns></returns>
    public CorpCurrencyStruc ShallowClone()
    {
      CorpCurrencyExchangeStruc locStruc = new CorpCurrencyExchangeStruc();

      // MemberwiseClone copies every field, so the new struc would share the source ExchList until
      // it is replaced with a fresh list below.
      CorpCurrencyStruc newStruc = (CorpCurrencyStruc)MemberwiseClone();

      int sequence = 0;
      //  exchange records
      newStruc.ExchList = new phdBaseListCl<CorpCurrencyExchangeStruc>(this.ExchList.Count);
      foreach(CorpCurrencyExchangeStruc lsStruc in ExchList)
      {
        locStruc = lsStruc.ShallowClone();
        // The cloned exchange rows get no ids of their own and are marked New, so a later save
        // inserts them rather than updating the source currency's rows.
        locStruc.CorpCurrencyExchangeId = -1;
        locStruc.CorpCurrencyId = -1;
        locStruc.Status = RecordStatus.Insert;
        // Sequence restarts at 0 in the clone and follows the source list order, so the clone
        // numbers its rows 0, 1, 2 even if the source numbers had gaps.
        locStruc.Sequence = sequence;
        sequence++;
        locStruc.CorpCurrencyCode = this.CurrencyCode;
        newStruc.ExchList.Add(locStruc);
      }
      return newStruc;
    }

    #endregion

    #region equatable and comparable support

    public override string ToString()
    {
      return ("");
    }

    public override int GetHashCode()
    {
      // This is reference-based while Equals compares values, so equal strucs can hash
      // differently; hashed collections will not find an equal copy.
      return base.GetHashCode();
    }

    /// <summary>
    /// Determines whether the specified CorpCurrencyStruc is equal to the current CorpCurrencyStruc.
    /// </summary>
    /// <param name="struc">The CorpCurrencyStruc to compare with the current CorpCurrencyStruc.</param>
    /// <returns>true if the specified CorpCurrencyStruc is equal to the current CorpCurrencyStruc; otherwise, false.</returns>
    public bool Equals(CorpCurrencyStruc struc)
    {
      // InUse, Status and ExchList are not compared, so two strucs with the same column values are
      // equal even when their status or exchange rows differ.
      bool retVal = true;
      if((object)struc == null)
      {
        return false;
      }
      if(CorpCurrencyId != struc.CorpCurrencyId) 
      {
        return false;
      }
      if(Prefix != struc.Prefix) 
      {
        return false;
      }
      if(Label != struc.Label) 
      {
        return false;
      }
      if(StartDate != struc.StartDate) 
      {
        return false;
      }
      if (CorpDefault != struc.CorpDefault)
      {
        return false;
      }
      if (CurrencyCode != struc.CurrencyCode)
      {
        return false;
      }
      if(Symbol != struc.Symbol)
      {
        return false;
      }
      return retVal;
    }

    public int CompareTo(CorpCurrencyStruc ls)
    {
      return this.Compare(this, ls);
    }

    public int Compare(CorpCurrencyStruc ls, CorpCurrencyStruc rs)
    {
      // Ordering is by CorpCurrencyId only; a null argument throws NullReferenceException.
      return ls.CorpCurrencyId.CompareTo(rs.CorpCurrencyId);
    }

    #endregion
  }
}
