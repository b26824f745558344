/*
 * Declares one model deck row keyed by ModelDeckId. It holds product, deck type, qualifier type
 * and stream ids, a Deck_ActionsEnum action with a cap value, and a unit, a second unit and a
 * currency, each as an id plus a label. It also holds a start link date. Its segments come through
 * ModelDeckSegmentListInterface, a getter-only list of IModelDeckSegment rows that each carry a
 * ModelDeckId. IModelDeckEditor declares a narrower set of the same fields.
 */
using System;
using System.Collections.Generic;

namespace PRIVARA.Common.Interfaces
{
  /// <summary>
  /// Defines the class ModelDeck
  /// </summary>
  public interface IModelDeck
  {
    #region Properties
    int   ModelDeckId                     { get; set; }        

    /// <summary>
    /// CorpDeckTypesId and CorpDeckTypeId are two distinct int members of this interface, so an
    /// implementer must supply both.
    /// </summary>
    int   CorpDeckTypesId                 { get; set; }     
                                                          
    bool  IsPublished                     { get; set; }    
                                                           
    string Label                          { get; set; }    
                                                           
    int   CorpProductId                   { get; set; }     
                                                          
    int   CorpDeckTypeId                  { get; set; }     
                                                          
    int   Sequence                        { get; set; }                                                  
    
    Deck_ActionsEnum Action               { get; set; }     
                                                          
    double CapValue                       { get; set; } 
                                                              
    int   CaseProductStreamId             { get; set; }
                                                          
    int   ProdStreamId                    { get; set; }
                                                          
    /// <summary>
    /// The int CorpQualfierTypesId and the enum-typed CorpQualifierTypeId are separate members.
    /// </summary>
    int  CorpQualfierTypesId              { get; set; }
                                                          
    bool FixedEscalation                  { get; set; }
                                                          
    bool UntilMajorCap                    { get; set; }
                                                          
    string UnitLabel                      { get; set; }
                                                          
    int UnitId                            { get; set; }
                                                          
    string DUnitLabel                     { get; set; }
                                                          
    int DUnitId                           { get; set; }
                                                          
    string CurrencyLabel                  { get; set; }    
                                                           
    int CurrencyId                        { get; set; }
                                                          
    string ProductLabel                   { get; set; }    
                                                           
    string DeckTypeLabel                  { get; set; }     
                                                          
    bool DoNotApplyCap                    { get; set; }   
                                                            
    CorpQualifierTypeEnum CorpQualifierTypeId { get; set; }           
    
    IList<IModelDeckSegment> ModelDeckSegmentListInterface { get; }

    /// <summary>
    /// This id is settable here while StartDateInterface is getter-only; IModelDeckEditor declares
    /// LinkDateId with a getter only.
    /// </summary>
    int LinkDateId                        { get; set; }  

    ILinkDate StartDateInterface          { get; }  

    RecordStatus Status                   { get; set; }
    #endregion
  }
}
