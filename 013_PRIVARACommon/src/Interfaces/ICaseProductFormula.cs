namespace PRIVARA.Common.Interfaces
{
  /// <summary>
  /// Defines the class that creates the interface to a Product Formula 
  /// </summary>
  public interface ICaseProductFormula
  {
    #region properties
    /// <summary>
    /// Key of one case product formula.
    /// </summary>
    int      CaseProductFormulaId            { get; set; }        
    int      CaseProductId                   { get; set; }                
    /// <summary>
    /// The same formula is held as XML text in XMLForm and as bytes in BinForm.
    /// </summary>
    string   XMLForm                         { get; set;}     
    byte[]   BinForm                         { get; set;}     

    RecordStatus Status {get;set;}
    /// <summary>
    /// Carries the id assigned when the row is inserted.
    /// </summary>
    int NextInsertedId                       { get; set;}     
    #endregion
  }
}
