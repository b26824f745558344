/*
 * Declares the added, changed and deleted list events for the purpose investment list. It also
 * declares column-name string constants, each paired with a static int field that stays zero until
 * some code assigns it.
 */
using PRIVARA.Common.Interfaces;

namespace PRIVARA.PhdSql.Tables.Tbm
{
  public enum PurposeInvestmentEvEnum
  {
    PurposeInvestmentListAdded,
    PurposeInvestmentListChanged,
    PurposeInvestmentListDeleted
  };

  public static class CorpPurposeInvestmentConst
  {
    internal static int PurposeInvestmentIdPos,
      ModelCashTemplateIdPos,
      InvestmentCatIdPos;
    internal const string PurposeInvestmentIdLbl = "PurposeInvestmentId",
      ModelCashTemplateIdLbl = "ModelCashTemplateId",
      InvestmentCatIdLbl = "InvestmentCatId";
  }
}
