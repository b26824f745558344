/*
 * Declares the data for one graph segment, plus two child contracts. IGraphInfo carries rate,
 * decline and cumulative doubles, start and end dates, product, qualifier and projection ids, and
 * a link date as an ILinkDate. Its child rows are reached by index: ScheduledSegmentCount with
 * GetScheduledSegment returns IGraphSchedSegmentInfo rows, and DeckProjectionCount with
 * GetDeckProjection returns IGraphSegmentDeck rows. Both child types carry ProjectionSegId,
 * ProjectionId, Segment and MonthOffset, and each has a RecordStatus as the parent does.
 */
using System;

namespace PRIVARA.Common.Interfaces
{
  public interface IGraphInfo
  {
    #region Properties

    int SegNdx              { get; set; }      

    string Label            { get; set; }                         

    bool IsPublished        { get; set; }              

    int CumXProductId       { get; set; }                      

    Projection_TypesEnum TypeCurve { get; set; }     

    DateTime SegmentDate    { get; set; }      

    DateTime SegmentEnd     { get; set; }                        

    ILinkDate LinkDateInterface        { get; }        

    double Q_Beg            { get; set; }       
                         
    double Q_End            { get; set; }   
                             
    double Decline          { get; set; }       
                           
    double DeclMin          { get; set; }   
                               
    double BegCum           { get; set; }                 
                                                   
    double EndCum          { get; set; }         
                                       
    double BFactor          { get; set; }       
                             
    double SegAi            { get; set; }                       
                           
    DateTime DMinDate       { get; set; }                         
                          
    double SegDMinAi        { get; set; }                      
                          
    double SegDMinQi        { get; set; }                      
                          
    int SolveFor            { get; set; }                
                                         
    int ModelProjectionId   { get; set; }                          
                         
    int SegId               { get; set; } 

    long SegmentLength      { get; set; }

    bool IsInList           {get;set;}

    double segmentCum       { get; set; }

    /// <summary>
    /// Children are exposed as a count plus an indexed getter rather than as a list, so callers
    /// cannot add or remove them through this interface. Which indexes are valid is left to the
    /// implementation.
    /// </summary>
    int ScheduledSegmentCount { get; }

    IGraphSchedSegmentInfo GetScheduledSegment(int index);
    int DeckProjectionCount { get; }
    IGraphSegmentDeck GetDeckProjection(int index);
    

    RecordStatus Status { get; set; }

    bool        UserGridList  { get; set; }

    bool       ProjSchedListisDirty { get; set; }

    DeclineDisplayFormatEnum DeclineType { get; set; }

    bool LockScheduledVolume { get; set; }

    int CaseProjectionQualifierId { get; set; }

    int CseQualifierProductId { get; set; }

    int CorpProductId { get; set; }

    int CorpQualifierId { get; set; }

    /// <summary>
    /// This has only a getter, so it cannot be set through this interface.
    /// </summary>
    bool IsRecompletion { get; }

    #endregion
  } 

  /// <summary>
  /// Declares one scheduled value for a segment, placed by MonthOffset and ProdDate and holding a
  /// double ProductValue.
  /// </summary>
  public interface IGraphSchedSegmentInfo
  {
    int ProjectionSegId     { get; set; }             

    int SchedSegId          { get; set; }             

    int MonthOffset         { get; set; }                       
  

    double ProductValue     { get; set; }                        

    int ProjectionId        { get; set; }                  

    int Segment             { get; set; }               

    DateTime ProdDate       { get; set; }            

    RecordStatus Status     { get; set; }
  }

  /// <summary>
  /// Declares one deck value for a segment, placed by MonthOffset; unlike the scheduled row, it
  /// carries no date.
  /// </summary>
  public interface IGraphSegmentDeck
  {
    int DeckSegId             { get; set; }               

    int ProjectionSegId       { get; set; }                 

    int Segment               { get; set; }               

    int MonthOffset           { get; set; }                

    int ProjectionId          { get; set; }               

    double DeckValue          { get; set; }                       

    RecordStatus Status       { get; set; }
  }
}
