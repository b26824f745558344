/*
 * Builds the in-memory Fields table shape: FieldId int as key, then Label and Description strings.
 */
#region using


#endregion

namespace PRIVARA.PhdSql.Tables.Corp
{
  public partial class FieldsClass
  {
    protected void buildTableSchema()
    {
      createDataTable("Fields");
      buildTableSchema("FieldId", "int", true); 
      buildTableSchema("Label", "string");
      buildTableSchema("Description", "string");
    }
  }
}
