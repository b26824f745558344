/*
 * Declares one cash formula row keyed by ModelCashFormulaId, with a ModelCashTemplateId matching
 * the one on IModelCashTemplate, whose FormulaListInterface lists these rows. The formula is
 * carried in three settable forms, XMLForm, BinForm and the Formula string, and nothing here ties
 * them together. The rest are flags and integer codes for interest, currency, reporting and
 * summing.
 */
namespace PRIVARA.Common.Interfaces
{
  /// <summary>
  /// Defines the model_cash_formula properties
  /// </summary>
  public interface IModelCashFormula
  {
    #region properties

    int      ModelCashFormulaId     { get; set; }     
                             
    int      ModelCashTemplateId    { get; set; }       
                           
    string   Label                  { get; set; }     
                           
    int      CorpProductId          { get; set; }       
                          
    string   XMLForm                { get; set; }     
    /// <summary>
    /// This binary form sits beside XMLForm, the same pair of members that ICaseProductFormula
    /// declares.
    /// </summary>
    byte[] BinForm                  { get; set; }   
                             
    bool     IsDisabled             { get; set; }        
                          
    int      InterestType           { get; set; }       
                          
    bool     ConvertCurrency        { get; set; }   
    bool     SumAcrossCases         { get; set; }    
                          
    bool     AnnualSum              { get; set; }     
                            
    int      ReportProduct          { get; set; }       
                          
    int      ReportStream           { get; set; }     
    string   ProdcutLabel           { get; set; }    
    string   Formula                { get; set; }     
                              
    bool     AffectEcl              { get; set; }       
                            
    string   Description            { get; set; }       

    RecordStatus Status { get; set; }
    #endregion

  }
}
