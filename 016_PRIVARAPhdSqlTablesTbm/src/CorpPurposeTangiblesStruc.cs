/*
 * Holds one purpose-tangibles record that ties a purpose investment and a purpose model to a
 * tangible and an intangible depreciation id, with a RecordStatus. Equals compares all four ids,
 * and GetHashCode mixes the same four, so equal records hash alike. CompareTo and Compare order by
 * PurposeInvestmentId and then PurposeModelId, so the depreciation ids affect equality but not
 * order.
 */
using System;
using System.Collections.Generic;

using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Tbm
{
  public struct CorpPurposeTangiblesStruc : IEquatable<CorpPurposeTangiblesStruc>, IComparer<CorpPurposeTangiblesStruc>, IComparable<CorpPurposeTangiblesStruc>
  {

    public int PurposeInvestmentId { get; set; }
    public int PurposeModelId { get; set; }

    public int TangModelDepreciationId { get; set; }
    public int InTangModelDepreciationId { get; set; }

    public RecordStatus Status { get; set; }

    //===============================================================
    public void Clear()
    {
      // Cleared key ids are -1, while the two depreciation ids are cleared to 0.
      PurposeInvestmentId = -1;
      PurposeModelId = -1;

      TangModelDepreciationId = 0;
      InTangModelDepreciationId = 0;

      Status = RecordStatus.Clean;
    }
    //===============================================================
    public override bool Equals(object struc)
    {
      return Equals((CorpPurposeTangiblesStruc)struc);
    }

    //===============================================================
    public static bool operator ==(CorpPurposeTangiblesStruc leftSide, CorpPurposeTangiblesStruc rightSide)
    {
      if ((Object)leftSide == (Object)rightSide)
        return true;

      if ((Object)leftSide == null || (Object)rightSide == null)
        return false;

      return leftSide.Equals(rightSide);
    }
    //===============================================================
    public static bool operator !=(CorpPurposeTangiblesStruc leftSide, CorpPurposeTangiblesStruc rightSide)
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
      unchecked
      {
        // Starts at 17, then for each id multiplies by 31 and adds the id; unchecked lets the
        // products wrap instead of throwing. Example: ids 1, 2, 0, 0 give 528, then 16370, then
        // 507470, and finally 15731570.
        int hash = 17;
        hash = hash * 31 + PurposeInvestmentId;
        hash = hash * 31 + PurposeModelId;
        hash = hash * 31 + TangModelDepreciationId;
        hash = hash * 31 + InTangModelDepreciationId;
        return hash;
      }
    }

    //===============================================================
    public bool Equals(CorpPurposeTangiblesStruc struc)
    {
      // Stops at the first of the four ids that differs. Status is ignored here, as it is in
      // GetHashCode, so equal records always share a hash code.
      bool Same = true;

      if (PurposeInvestmentId != struc.PurposeInvestmentId)
      { return false; }

      if (PurposeModelId != struc.PurposeModelId)
      { return false; }

      if (TangModelDepreciationId != struc.TangModelDepreciationId)
      { return false; }

      if (InTangModelDepreciationId != struc.InTangModelDepreciationId)
      { return false; }

      return Same;
    }

    public int CompareTo(CorpPurposeTangiblesStruc ls)
    { return Compare(this, ls); }

    public int Compare(CorpPurposeTangiblesStruc ls, CorpPurposeTangiblesStruc rs)
    {
      // PurposeModelId only breaks ties on PurposeInvestmentId: (1, 9) sorts before (2, 0), and
      // (2, 3) sorts before (2, 5). The depreciation ids never change the order.
      int retVal = 0;

      if (retVal == 0)
      { 
        retVal = ls.PurposeInvestmentId.CompareTo(rs.PurposeInvestmentId);
        if (retVal == 0)
        {
          retVal = ls.PurposeModelId.CompareTo(rs.PurposeModelId);
        }
      }

      return retVal;
    }
    //===============================================================
  }
}
