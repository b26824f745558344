/*
 * Declares one tranche with a label and a ModelCashTemplateId, exposing its IModelTrancheSegment
 * rows through a getter-only list that cannot be replaced through this interface.
 */
using System.Collections.Generic;

namespace PRIVARA.Common.Interfaces
{
  /// <summary>
  /// Defines the model_tranche properties
  /// </summary>
  public interface IModelTraunche
  {
    #region properties
    
    int ModelTrancheId            { get; set; }                         

    string Label                  { get; set; }       

    int ModelCashTemplateId       { get; set; }

    IList<IModelTrancheSegment> TrancheSegmentsInterface
                                  { get; }

    RecordStatus Status           { get; set; }
    #endregion
  }
}
