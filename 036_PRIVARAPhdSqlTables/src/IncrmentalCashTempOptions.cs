/*
 * Pairs a ModelCashTemplateId and Label with a UseParent flag, all set by its one constructor.
 */
namespace PRIVARA.PhdSql.Tables
{
  public class IncrmentalCashTempOptions
  {
    public bool UseParent { get; set; }
    public int ModelCashTemplateId;
    public string Label;
    public IncrmentalCashTempOptions(int id, string lbl, bool onOff)
    {
      ModelCashTemplateId = id;
      Label = lbl;
      UseParent = onOff;
    }
  }
}
