/*
 * Holds, per scenario and case, an on/off flag for a subcategory label and its rsvCatSortNumber.
 */
namespace PRIVARA.PhdSql.Tables
{
  public class CaseGroupAllocationStruc
  {
    public int scenarioId { get; set; }
    public int caseId { get; set; }
    public int rsvCatSortNumber { get; set; }
    public string subcatLabel { get; set; }
    public bool isOn { get; set; }
  }
}
