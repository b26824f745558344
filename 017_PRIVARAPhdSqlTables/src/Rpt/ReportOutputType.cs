/*
 * Pairs a report output id with its label, and has no behavior of its own.
 */
namespace PRIVARA.PhdSql.Tables.Rpt
{
  public class ReportOutputType
  {
    public int ReportOutId { get; set; }
    public string Label { get; set; }
  }
}
