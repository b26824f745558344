/*
 * Names matching the Blinds table and its id column in OutPutTablesUi.
 */
namespace PRIVARA.PhdSql.CaseList.Output_Tables {
  public static class OutputTablesUiConst {
    public const string BlindTableName = "Blinds";
    public const string OutputTablesId = "OutputTablesId";
  }
}
