/*
 * Declares one tranche segment: a threshold and value pair with a Sequence number, under a
 * ModelTrancheId that IModelTraunche also declares.
 */
namespace PRIVARA.Common.Interfaces
{
  public interface IModelTrancheSegment
  {

    #region properties      


    int ModelTrancheSegmentId     { get; set; }          

    int ModelTrancheId            { get; set; }          

    double Threshold              { get; set; }      

    double Value                  { get; set; }      

    int Sequence                  { get; set; }        

    RecordStatus Status           { get; set; }
    #endregion
  }
}
