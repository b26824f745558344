/*
 * Holds one CorpIdCodeEntry row as a mutable value type: an entry id, a CorpIdCodeId, the code
 * text, a RecordStatus and a NextInsertedId. Clear sets a blank state. Equals and the == and !=
 * operators judge identity from the two ids and the text. Compare and CompareTo set sort order
 * from NextInsertedId and then the entry id. As a struct it is copied on every assignment, so a
 * change made to a copy does not reach the stored element.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Windows;

using PRIVARA;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.EventManager;

namespace PRIVARA.PhdSql.Tables
{
  public struct CorpIdCodeEntryStruc : IEquatable<CorpIdCodeEntryStruc>, IComparer<CorpIdCodeEntryStruc>, IComparable<CorpIdCodeEntryStruc>
  {

    private int corpIdCodeEntryId;
    private int corpIdCodeId;
    private string idCodeValue;
    private RecordStatus status;

    /// <summary>
    /// NextInsertedId takes no part in equality, but it is the first sort key in Compare.
    /// </summary>
    private int nextInsertedId;

    #region ALL_PUBLIC_PROPERTIES
    public int CorpIdCodeEntryId
    {
      get { return corpIdCodeEntryId; }
      set { corpIdCodeEntryId = value; }
    }

    public int CorpIdCodeId
    {
      get { return corpIdCodeId; }
      set { corpIdCodeId = value; }
    }

    public string IdCodeValue
    {
      get { return idCodeValue; }
      set { idCodeValue = value; }
    }

    public RecordStatus Status
    {
     get { return status; }
     set { status = value; }
    }

    public int NextInsertedId
    {
        get { return nextInsertedId; }
        set { nextInsertedId = value; }
    }


    #endregion // PUBLIC_PROPERTIES
    #region ALL_PUBLIC_METHODS

    public void Clear()
    {
      // The entry id becomes -1 while the other numbers become 0, and the text becomes
      // String.Empty. A default-constructed struct has 0 and null there instead, so it does not
      // equal a cleared one.
      CorpIdCodeEntryId = -1;
      CorpIdCodeId = 0;
      IdCodeValue = String.Empty;
      NextInsertedId = 0;
      Status = RecordStatus.Clean;
    }


    public override bool Equals(Object struc)
    {
        return Equals((CorpIdCodeEntryStruc)struc);
    }

    public static bool operator ==(CorpIdCodeEntryStruc leftSide, CorpIdCodeEntryStruc rightSide)
    {
        return leftSide.Equals(rightSide);
    }

    public static bool operator !=(CorpIdCodeEntryStruc leftSide, CorpIdCodeEntryStruc rightSide)
    {
        return !leftSide.Equals(rightSide);
    }

    public override string ToString()
    {
        return "";
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }


    public bool Equals(CorpIdCodeEntryStruc struc)
    {
        // Then compare each critical field
        Boolean test_Result = true;

        if (this.CorpIdCodeEntryId != struc.CorpIdCodeEntryId)
        {
            return false;
        }

        if (this.CorpIdCodeId != struc.CorpIdCodeId)
        {
            return false;
        }

        // String != is ordinal and case-sensitive, and null and String.Empty count as different.
        if (this.IdCodeValue != struc.IdCodeValue)
        {
            return false;
        }

        return test_Result;
    }

    public int CompareTo(CorpIdCodeEntryStruc ls)
    {
      return Compare(this, ls);
    }


    /// <summary>
    /// For example, NextInsertedId 1 with id 9 sorts before NextInsertedId 2 with id 3. When
    /// NextInsertedId is equal, id 3 comes before id 9.
    /// </summary>
    public int Compare(CorpIdCodeEntryStruc ls, CorpIdCodeEntryStruc rs)
    {
      int result = 0;
      result = ls.NextInsertedId.CompareTo(rs.NextInsertedId);
      if (result == 0)
      {
        result = ls.CorpIdCodeEntryId.CompareTo(rs.CorpIdCodeEntryId);
      } // if (result == 0)

      return result;
    }



    #endregion // PUBLIC_METHODS


  }
}
