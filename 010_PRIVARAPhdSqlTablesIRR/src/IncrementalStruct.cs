/*
 * Extends IRRBaseStruct with twelve independent boolean flags, one per data area such as daily
 * data, forecasts, revenue and shrinkage, each false until set.
 */
namespace PRIVARA.PhdSql.Tables.IRR
{
  public class IncrementalStruct : IRRBaseStruct  
  {
    public bool FiscalModels { get; set; }
    public bool DailyData { get; set; }
    public bool Investments { get; set; }
    public bool Monthlyhistory { get; set; }
    public bool Ownership { get; set; }
    public bool Forecasts { get; set; }
    public bool EcoOptions { get; set; }
    public bool GeneralInfo { get; set; }
    public bool TestData { get; set; }
    public bool Revenue { get; set; }
    public bool Expenses { get; set; }
    public bool Shrinkage { get; set; }

  }
}
