/*
 * Declares the same segment fields as IModelDeckSegment, minus EventsOff. The two interfaces are
 * unrelated types, so neither can be passed where the other is expected.
 */
namespace PRIVARA.Common.Interfaces
{
  /// <summary>
  /// Defines the model_deckSegments properties
  /// </summary>
  public interface IModelDeckSegmentEditor
  {
    #region properties
    int ModelDeckSegmentId  { get; set; }           

    int ModelDeckId         { get; set; }      

    int Sequence            { get; set; }         

    int Length              { get; set; }       

    double SegmentValue     { get; set; }    

    RecordStatus Status     { get; set; }
    #endregion
  }
}
