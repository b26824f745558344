/*
 * Holds one purpose-investment record as three integer ids plus a RecordStatus, and gives it value
 * equality and an ordering. Equals checks PurposeInvestmentId, ModelCashTemplateId and
 * InvestmentCatId in turn and stops at the first difference. CompareTo and Compare order records
 * by PurposeInvestmentId alone, so the ordering is coarser than equality.
 */
using System;
using System.Collections.Generic;

using PRIVARA.Common;

namespace PRIVARA.PhdSql.Tables.Tbm
{
  // Model Cash Template is renamed Purpose Investment in Corporate
  public struct CorpPurposeInvestmentStruc : IEquatable<CorpPurposeInvestmentStruc>, IComparer<CorpPurposeInvestmentStruc>, IComparable<CorpPurposeInvestmentStruc>
  {

    public int PurposeInvestmentId { get; set; }
    public int ModelCashTemplateId { get; set; }

    public int InvestmentCatId { get; set; }
    public RecordStatus Status { get; set; }

    //===============================================================
    public void Clear()
    {
      // Clear sets the key to -1 rather than 0, so a cleared record is not equal under Equals to
      // one whose ids are all 0.
      PurposeInvestmentId = -1;
      ModelCashTemplateId = 0;
      InvestmentCatId = 0;

      Status = RecordStatus.Clean;
    }
    //===============================================================
    public override bool Equals(object struc)
    {
      return Equals((CorpPurposeInvestmentStruc)struc);
    }

    //===============================================================
    public static bool operator ==(CorpPurposeInvestmentStruc leftSide, CorpPurposeInvestmentStruc rightSide)
    {
      if ((Object)leftSide == (Object)rightSide)
        return true;

      if ((Object)leftSide == null || (Object)rightSide == null)
        return false;

      return leftSide.Equals(rightSide);
    }
    //===============================================================
    public static bool operator !=(CorpPurposeInvestmentStruc leftSide, CorpPurposeInvestmentStruc rightSide)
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
      return base.GetHashCode();
    }

    //===============================================================
    public bool Equals(CorpPurposeInvestmentStruc struc)
    {
      // Status plays no part here, so two records with the same three ids are equal even when
      // their Status values differ.
      bool Same = true;

      if (PurposeInvestmentId != struc.PurposeInvestmentId)
      { return false; }

      if (ModelCashTemplateId != struc.ModelCashTemplateId)
      { return false; }

      if (InvestmentCatId != struc.InvestmentCatId)
      { return false; }

      return Same;
    }

    public int CompareTo(CorpPurposeInvestmentStruc ls)
    { return Compare(this, ls); }

    public int Compare(CorpPurposeInvestmentStruc ls, CorpPurposeInvestmentStruc rs)
    {
      // Only PurposeInvestmentId is compared. Records with ids 3 and 7 give a negative result, and
      // two records that both have id 3 give 0 even when their other ids differ.
      int retVal = 0;

      if (retVal == 0)
      { retVal = ls.PurposeInvestmentId.CompareTo(rs.PurposeInvestmentId); }

      return retVal;
    }
    //===============================================================
  }
}
