/*
 * Pairs a depreciation convention id with its label, and the constructor sets both.
 */
namespace PRIVARA.PhdSql.Tables.Tbm
{
  public class LabelDeprConvention
  {
    public int DeprConvetionId { get; set; }
    public string Label { get; set; }

    public LabelDeprConvention(int id, string lbl)
    {
      DeprConvetionId = id;
      Label = lbl;
    }
  }
}
