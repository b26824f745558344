/*
 * Declares a subset of the IModelDeck fields, plus QualifierTypeLabel and a DeckTypesEnum
 * DeckType. Here LinkDateId has only a getter and CorpQualifierTypeId is a plain int. IModelDeck,
 * by contrast, lets LinkDateId be set and types CorpQualifierTypeId as CorpQualifierTypeEnum.
 * Segments come as IModelDeckSegmentEditor rows.
 */
using System;
using System.Collections.Generic;

namespace PRIVARA.Common.Interfaces
{
  /// <summary>
  /// Defines the model_deck returned to the gridUserControl
  /// </summary>
  public interface IModelDeckEditor
  {
    #region Properties
    int       ModelDeckId                 { get; set; }                 

    bool      IsPublished                 { get; set; }               

    string    Label                       { get; set; }               

    int       CorpProductId               { get; set; }                

    Deck_ActionsEnum Action               { get; set; }           

    int       LinkDateId                  { get; }                

    ILinkDate StartDateInterface          { get; }

    double    CapValue                    { get; set; }               

    bool      DoNotApplyCap               { get; set; }               

    int       CorpQualifierTypeId         { get; set; }               

    string    ProductLabel                { get; set; }              

    string    QualifierTypeLabel          { get; set; }              

    DeckTypesEnum DeckType                { get; set; }            

    string    DeckTypeLabel               { get; set; }               

    /// <summary>
    /// This has only a getter, so the list itself cannot be replaced through this interface.
    /// </summary>
    IList<IModelDeckSegmentEditor> SegmentsInterface
                                          { get; }


    RecordStatus Status  { get; set; }
    #endregion
  }
}
