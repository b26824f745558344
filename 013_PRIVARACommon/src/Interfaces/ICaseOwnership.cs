/*
 * Declares one case ownership row keyed by CaseOwnershipId and tied to its case, qualifier and
 * product by integer ids. Besides its own share and rate doubles, it carries a list of
 * ICaseAdjOwnership rows, each with a CaseOwnershipId of its own. Its link date is held both as
 * LinkDateId and as an ILinkDate object. EventsOff is a settable flag that is also declared on
 * IModelCashTemplate and IModelDeckSegment.
 */
using System;

namespace PRIVARA.Common.Interfaces
{
  /// <summary>
  /// Defines the Owrership properties
  /// </summary>
  public interface ICaseOwnership
  {
    #region properties
    
    bool    EventsOff               { get; set; }       
    int     CaseOwnershipId         { get; set; }                    
    int     CaseCaseId              { get; set; }                  
    int     CorpQualifierId         { get; set; }                  
    /// <summary>
    /// This is declared as short, so its values must stay within -32768 to 32767.
    /// </summary>
    short   Sequence                { get; set; }                
    int     ReversionType           { get; set; }               
    double  InitialBalance          { get; set; }                         
    double  Wi                      { get; set; }        
    double  Ri                      { get; set; }      
    double  Nri                     { get; set; }        
    double  Npi                     { get; set; }      
    double  DiscountRate            { get; set; }                       
    double  InterestRate            { get; set; }                       
    bool    IncludeInvestments      { get; set; }                    
    double  ReversionValue          { get; set; }                          
    int     InterestType            { get; set; }                 
    int     CorpProductId           { get; set; }                
    double  ORRI                    { get; set; }       
    bool    NPIAdjNetVolume         { get; set; }                     
    int     Action                  { get; set; }            
    string  ProductLabel            { get; set; }                          

    /// <summary>
    /// This has only a getter, so no other list can be assigned through this interface; whether
    /// items can be added depends on the list the implementation returns.
    /// </summary>
    System.Collections.Generic.IList<ICaseAdjOwnership> adjOwnershipInterface { get; }

    int     LinkDateId              { get; set; }  

    ILinkDate LinkDateInterface     { get; }  

    RecordStatus Status             {get;set;}
    #endregion
  }
}
