/*
 * Extends IRRBaseStruct with an offset, an abbreviation and a scenario id.
 */
namespace PRIVARA.PhdSql.Tables.IRR
{
  public class RecompletionStruct : IRRBaseStruct
  {
    public int Offset { get; set; }
    public string Abbr { get; set; }
    public int ScenarioId { get; set; }

   
  }
}
