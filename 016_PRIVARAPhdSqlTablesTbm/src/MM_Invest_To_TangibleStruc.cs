/*
 * Holds one link between a purpose model and a purpose investment as two ids and a RecordStatus,
 * with value equality, a hash code and an ordering. Equals, GetHashCode and Compare all use just
 * the two ids, so records that Equals calls equal also hash alike and compare as 0.
 */
using System;
using System.Collections.Generic;
using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Tbm
{  
  public struct MM_Invest_To_TangibleStruc : IEquatable<MM_Invest_To_TangibleStruc>, IComparer<MM_Invest_To_TangibleStruc>, IComparable<MM_Invest_To_TangibleStruc>
  {
    public int PurposeModelId { get; set; }
    public int PurposeInvetmentId { get; set; }

    public RecordStatus Status { get; set; }

    //===============================================================
    public void Clear()
    {
      PurposeModelId = -1;
      PurposeInvetmentId = -1;

      Status = RecordStatus.Clean;
    }
    //===============================================================
    public override bool Equals(object struc)
    {
      return Equals((MM_Invest_To_TangibleStruc)struc);
    }

    //===============================================================
    public static bool operator ==(MM_Invest_To_TangibleStruc leftSide, MM_Invest_To_TangibleStruc rightSide)
    {
      if ((Object)leftSide == (Object)rightSide)
        return true;

      if ((Object)leftSide == null || (Object)rightSide == null)
        return false;

      return leftSide.Equals(rightSide);
    }
    //===============================================================
    public static bool operator !=(MM_Invest_To_TangibleStruc leftSide, MM_Invest_To_TangibleStruc rightSide)
    {
      return !(leftSide.Equals(rightSide));
    }

    //===============================================================
    //===============================================================
    public override string ToString()
    {
      return string.Empty;
    }

    //===============================================================
    public override int GetHashCode()
    {
      // Multiplies PurposeModelId by 397 and XORs in PurposeInvetmentId, and unchecked lets the
      // result wrap on overflow. For ids 2 and 5 this gives 794 ^ 5 = 799.
      return unchecked((PurposeModelId * 397) ^ PurposeInvetmentId);
    }

    //===============================================================
    public bool Equals(MM_Invest_To_TangibleStruc struc)
    {
      // Status is not compared, so a record equals its copy whatever their Status values are.
      bool Same = true;

      if (PurposeModelId != struc.PurposeModelId)
      { return false; }

      if (PurposeInvetmentId != struc.PurposeInvetmentId)
      { return false; }

      return Same;
    }

    public int CompareTo(MM_Invest_To_TangibleStruc ls)
    { return Compare(this, ls); }

    public int Compare(MM_Invest_To_TangibleStruc ls, MM_Invest_To_TangibleStruc rs)
    {
      // Orders by PurposeModelId first and uses PurposeInvetmentId only on a tie, so (1, 8) comes
      // before (2, 1), and (2, 1) comes before (2, 4).
      int retVal = 0;


      if (retVal == 0)
      {
        retVal = ls.PurposeModelId.CompareTo(rs.PurposeModelId);
        if (retVal == 0)
        {
          retVal = ls.PurposeInvetmentId.CompareTo(rs.PurposeInvetmentId);
        }
      }


      return retVal;
    }
    //===============================================================
  }
}
