/*
 * Declares the added, changed and deleted events for the purpose tangibles list. It also declares
 * four column-name string constants, each matched by a static int field of the same stem that is
 * zero until assigned.
 */
namespace PRIVARA.PhdSql.Tables.Tbm
{
  public enum PurposeTangiblesEvEnum
  {
    PurposeTangiblesListAdded,
    PurposeTangiblesListChanged,
    PurposeTangiblesListDeleted
  };

  public static class CorpPurposeTangiblesConst
  {
    internal static int PurposeInvestmentIdPos,
      PurposeModelIdPos,
      TangModelDepreciationIdPos,
      InTangModelDepreciationIdPos;
    internal const string PurposeInvestmentIdLbl = "PurposeInvestmentId",
      PurposeModelIdLbl = "PurposeModelId",
      TangModelDepreciationIdLbl = "TangModelDepreciationId",
      InTangModelDepreciationIdLbl = "InTangModelDepreciationId";
  }
}
