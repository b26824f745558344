/*
 * Declares the purpose model list events and two column-name constants, each paired with a static
 * int field that defaults to zero.
 */
namespace PRIVARA.PhdSql.Tables.Tbm
{
  public enum PurposeModelEvEnum
  {
    PurposeModelListAdded,
    PurposeModelListChanged,
    PurposeModelListDeleted
  };

  public static class CorpPurposeModelConst
  {
    internal static int PurposeModelIdPos, LabelPos;
    internal const string PurposeModelIdLbl = "PurposeModelId",
      LabelLbl = "Label";
  }
}
