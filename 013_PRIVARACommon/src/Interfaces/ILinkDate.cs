/*
 * Declares one link date row keyed by LinkDateId and tied to a case through CaseCaseId. Besides
 * the LinkDate value itself, it holds a Link_DatesEnum type, an integer Offset, a product id, a
 * segment, a cumulative double, an Invalid flag and two display labels.
 */
using System;

namespace PRIVARA.Common.Interfaces
{
  /// <summary>
  /// Defines the Link Date properties
  /// </summary>
  public interface ILinkDate
  {
    #region Properties

   int LinkDateId            { get; set; }            
                                                       
   int CaseCaseId            { get; set; }         
                                                    
   DateTime LinkDate         { get; set; }       
                                                     
   Link_DatesEnum LinkType   { get; set; }        
                                                     
   int Offset                { get; set; }     
                                                         
   int ProductId             { get; set; }      
                                                        
   int LinkSegment           { get; set; }      
                                                        
   double CumVal             { get; set; }       
                                                       
   bool Invalid              { get; set; }       
                                                        
   /// <summary>
   /// This is a byte, so only 0 to 255 fit, and it is separate from the enum-typed LinkType.
   /// </summary>
   byte TypeOf               { get; set; }    
                                                         
   string ProductLabel       { get; set; }     
                                                        
   string TypeLabel          { get; set; }   

   RecordStatus Status       { get; set; }

   /// <summary>
   /// This is also declared on ICaseProductFormula and is settable, like the row's own id.
   /// </summary>
   int NextInsertedId        { get; set; }
                                         
    #endregion
  }
}
