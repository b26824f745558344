/*
 * Holds one interest-type record (an id, a label and a description) together with an edit status.
 * Equality and hashing use the id, label and description, while sorting uses the label alone.
 * Clear puts the record back to an id of -1, empty strings and the Clean status.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;
using PRIVARA.PhdSql.Framework.Dal;
using PRIVARA.PhdSql.Tables.Base;

namespace PRIVARA.PhdSql.Tables.Rpt
{
  public class LabelStreamInterestTypeStruc : IEquatable<LabelStreamInterestTypeStruc>, IComparer<LabelStreamInterestTypeStruc>, IComparable<LabelStreamInterestTypeStruc>
  {
    public int InterestTypeId { get; set; }
    public string Label { get; set; }
    public string Description { get; set; }
    /// <summary>
    /// Status plays no part in Equals or GetHashCode, so a record still equals its earlier self
    /// after only its status changes.
    /// </summary>
    public RecordStatus Status { get; set; }

    public void Clear()
    {
      InterestTypeId = -1;
      Label = string.Empty;
      Description = string.Empty;
      // Because the status is reset to Clean, a cleared record carries no pending insert, change
      // or delete.
      Status = RecordStatus.Clean;
    }

    #region Interface Implementation: IEquatable, IComparer, IComparable

    public override bool Equals(object struc)
    {
      return Equals((LabelStreamInterestTypeStruc)struc);
    }

    public static bool operator ==(LabelStreamInterestTypeStruc leftSide, LabelStreamInterestTypeStruc rightSide)
    {
      // The reference check comes first, so two nulls compare equal; if only one side is null the
      // result is false and Equals is never called.
      if ((object)leftSide == (object)rightSide) return true;
      if ((object)leftSide == null || (object)rightSide == null) return false;

      return (leftSide.Equals(rightSide));
    }
    public static bool operator !=(LabelStreamInterestTypeStruc leftSide, LabelStreamInterestTypeStruc rightSide)
    {
      return !(leftSide == rightSide);
    }

    public override string ToString()
    {
      return "";
    }

    public override int GetHashCode()
    {
      // Combines the same fields that Equals compares.
      unchecked
      {
        // The hash starts from the id and folds in each string times 31; for example, id 2 with
        // both strings null gives (2*31+0)*31+0 = 1922.
        int hash = InterestTypeId;
        hash = hash * 31 + (Label == null ? 0 : Label.GetHashCode());
        hash = hash * 31 + (Description == null ? 0 : Description.GetHashCode());
        return hash;
      }
    }

    // IEquatable<LabelStreamInterestTypeStruc> Member
    public bool Equals(LabelStreamInterestTypeStruc struc)
    {
      bool rtnbool = true;
      if (this.InterestTypeId != struc.InterestTypeId) return false;
      // String != compares by value, so two separate string objects holding the same characters
      // still match.
      if (this.Label != struc.Label) return false;
      if (this.Description != struc.Description) return false;
      return rtnbool;
    }

    // IComparable<LabelStreamInterestTypeStruc> Member
    public int CompareTo(LabelStreamInterestTypeStruc ls)
    {
      return Compare(this, ls);
    }

    // IComparer<LabelStreamInterestTypeStruc> Member
    public int Compare(LabelStreamInterestTypeStruc ls, LabelStreamInterestTypeStruc rs)
    {
      // Records that share a label compare as 0 here even when their ids differ, because only
      // Label decides the order.
      return ls.Label.CompareTo(rs.Label);
    }
    #endregion
  }
}
