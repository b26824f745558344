/*
 * Declares one balance pool row: its id, a label, months per period, a period count, a
 * ModelCashTemplateId and a RecordStatus.
 */
namespace PRIVARA.Common.Interfaces
{
  public interface IModelBalancePool
  {
    #region properties

    int ModelBalancePoolId      { get; set; }    
                            
    string Label                { get; set; }          
                          
    int MonthsPerPeriod         { get; set; }        
                            
    int NumberOfPeriods         { get; set; }        
                              
    int ModelCashTemplateId     { get; set; } 

    RecordStatus Status         { get; set; }
    #endregion
  }
}
