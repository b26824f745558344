/*
 * Holds one DeckTypes row as a mutable value type: an id, a display label, a label, a
 * CorpQualifierTypeId, a DoNotDelete flag, a RecordStatus and a NextInsertedId. Clear sets a blank
 * state. Equals and the == and != operators compare the id, both labels, the qualifier type and
 * the flag. Compare and CompareTo order records by NextInsertedId and then by id. Being a struct,
 * it is copied whole on assignment, so an edit to a copy leaves the source untouched.
 */
using System;
using System.Collections;
using System.Collections.Generic;


using System.Windows;

using PRIVARA;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.EventManager;
using EcoIface.DeclineModel;

namespace PRIVARA.PhdSql.Tables
{
  public struct DeckTypesStruc : IEquatable<DeckTypesStruc>, IComparer<DeckTypesStruc>, IComparable<DeckTypesStruc>
  {

    private int deckTypesId;
    private string displayLabel;
    private string label;
    private int corpQualifierTypeId;
    private bool doNotDelete;
    private RecordStatus status;

    private int nextInsertedId;

    #region ALL_PUBLIC_PROPERTIES
    public int DeckTypesId
    {
      get { return deckTypesId; }
      set { deckTypesId = value; }
    }

    public string DisplayLabel
    {
      get { return displayLabel; }
      set { displayLabel = value; }
    }

    public string Label
    {
      get { return label; }
      set { label = value; }
    }

    public int CorpQualifierTypeId
    {
      get { return corpQualifierTypeId; }
      set { corpQualifierTypeId = value; }
    }

    public bool DoNotDelete
    {
      get { return doNotDelete; }
      set { doNotDelete = value; }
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
      // The id becomes -1 and both labels become String.Empty. A default-constructed struct holds
      // 0 and null instead, so the two do not compare equal.
      DeckTypesId = -1;
      DisplayLabel = String.Empty;
      Label = String.Empty;
      CorpQualifierTypeId = 0;
      DoNotDelete = false;
      NextInsertedId = 0;
      Status = RecordStatus.Clean;
    }


    public override bool Equals(Object struc)
    {
        return Equals((DeckTypesStruc)struc);
    }

    /// <summary>
    /// Both operators call the typed Equals, so they follow the same field list and ignore Status.
    /// </summary>
    public static bool operator ==(DeckTypesStruc leftSide, DeckTypesStruc rightSide)
    {
        return leftSide.Equals(rightSide);
    }

    public static bool operator !=(DeckTypesStruc leftSide, DeckTypesStruc rightSide)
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


    /// <summary>
    /// Status and NextInsertedId are not compared, so a record whose status has changed still
    /// equals its earlier copy.
    /// </summary>
    public bool Equals(DeckTypesStruc struc)
    {
        // Then compare each critical field
        Boolean test_Result = true;

        if (this.DeckTypesId != struc.DeckTypesId)
        {
            return false;
        }

        if (this.DisplayLabel != struc.DisplayLabel)
        {
            return false;
        }

        if (this.Label != struc.Label)
        {
            return false;
        }

        if (this.CorpQualifierTypeId != struc.CorpQualifierTypeId)
        {
            return false;
        }

        if (this.DoNotDelete != struc.DoNotDelete)
        {
            return false;
        }

        return test_Result;
    }

    public int CompareTo(DeckTypesStruc ls)
    {
      return Compare(this, ls);
    }


    /// <summary>
    /// Sort order uses NextInsertedId and DeckTypesId, while equality uses the labels, qualifier
    /// and flag. Two records can therefore be equal yet compare nonzero, or compare 0 yet be
    /// unequal.
    /// </summary>
    public int Compare(DeckTypesStruc ls, DeckTypesStruc rs)
    {
      int result = 0;
      result = ls.NextInsertedId.CompareTo(rs.NextInsertedId);
      if (result == 0)
      {
        result = ls.DeckTypesId.CompareTo(rs.DeckTypesId);
      } // if (result == 0)

      return result;
    }



    #endregion // PUBLIC_METHODS


  }
}
