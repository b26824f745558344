/*
 * Declares one deck segment row with a sequence, a length and a value under its ModelDeckId.
 * Unlike IModelDeckSegmentEditor, it also carries an EventsOff flag.
 */
namespace PRIVARA.Common.Interfaces
{
  /// <summary>
  /// Defines the model_deckSegments properties
  /// </summary>
  public interface IModelDeckSegment
  {
    #region properties    

    bool EventsOff          { get; set; }

    int ModelDeckSegmentId  { get; set; }           

    int ModelDeckId         { get; set; }      

    int Sequence            { get; set; }         

    int Length              { get; set; }       

    double SegmentValue     { get; set; }    

    RecordStatus Status     { get; set; }
    #endregion
  }
}
