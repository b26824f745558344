/*
 * Holds one purpose-model record, an integer id and a label with a RecordStatus, and gives it
 * value equality, an ordering and a copy method. Equals compares PurposeModelId and then Label.
 * CompareTo and Compare order by PurposeModelId only. ShallowClone returns a field-by-field copy.
 */
using System;
using System.Collections.Generic;

using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Tbm
{
  public struct CorpPurposeModelStruc : IEquatable<CorpPurposeModelStruc>, IComparer<CorpPurposeModelStruc>, IComparable<CorpPurposeModelStruc>
  {

    public int PurposeModelId { get; set; }
    public string Label { get; set; }

    public RecordStatus Status { get; set; }



    //===============================================================
    public void Clear()
    {
      // After Clear, any two records are equal under Equals, since both compared fields get fixed
      // values and Status is not compared.
      PurposeModelId = -1;
      Label = string.Empty;

      Status = RecordStatus.Clean;
    }
    //===============================================================
    public override bool Equals(object struc)
    {
      // Null or an object of another type is not equal.
      return struc is CorpPurposeModelStruc && Equals((CorpPurposeModelStruc)struc);
    }

    //===============================================================
    public static bool operator ==(CorpPurposeModelStruc leftSide, CorpPurposeModelStruc rightSide)
    {
      if ((Object)leftSide == (Object)rightSide)
        return true;

      if ((Object)leftSide == null || (Object)rightSide == null)
        return false;

      return leftSide.Equals(rightSide);
    }
    //===============================================================
    public static bool operator !=(CorpPurposeModelStruc leftSide, CorpPurposeModelStruc rightSide)
    {
      return !(leftSide.Equals(rightSide));
    }

    //===============================================================
    //===============================================================
    public override string ToString()
    { return string.Empty; }

    //===============================================================
    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    //===============================================================
    public bool Equals(CorpPurposeModelStruc struc)
    {
      bool Same = true;

      if (PurposeModelId != struc.PurposeModelId)
      { return false; }

      // Label is compared with the string != operator, which is ordinal and case-sensitive, so
      // "Tax" and "tax" count as different labels.
      if (Label != struc.Label)
      { return false; }

      return Same;
    }

    public int CompareTo(CorpPurposeModelStruc ls)
    { return Compare(this, ls); }

    public int Compare(CorpPurposeModelStruc ls, CorpPurposeModelStruc rs)
    {
      // Order depends on PurposeModelId only, so two records with the same id but different labels
      // compare as 0 even though Equals says they differ.
      int retVal = 0;


      if (retVal == 0)
      { retVal = ls.PurposeModelId.CompareTo(rs.PurposeModelId); }

      return retVal;
    }
    //===============================================================
    public CorpPurposeModelStruc ShallowClone()
    { return (CorpPurposeModelStruc)this.MemberwiseClone(); }
  }
}
