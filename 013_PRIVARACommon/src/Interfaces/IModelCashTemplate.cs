/*
 * Declares one cash template node: parentId, NodeLevel and TreePath place it, and
 * FormulaListInterface exposes its IModelCashFormula rows through a getter only. It keeps two
 * separately settable RecordStatus values, FolderStatus and Status, plus an EventsOff flag.
 */
using System.Collections.Generic;

namespace PRIVARA.Common.Interfaces
{
  /// <summary>
  /// Defines the model_cash_template properties
  /// </summary>
  public interface IModelCashTemplate
  {
    #region properties
    int ModelCashTemplateId             { get; set; }                 

    int parentId                        { get; set; }       

    string Label                        { get; set; }         

    string TreePath                     { get; set; }         

    string Abbr                         { get; set; }     
                      
    bool IsPublished                    { get; set; }                

    bool DoNotDelete                    { get; set; }                

    string Notes                        { get; set; }      

    int NodeLevel                       { get; set; }      

    IList<IModelCashFormula> FormulaListInterface { get; }

    bool EventsOff                      { get; set; }
    
    RecordStatus FolderStatus { get; set; }

    RecordStatus Status { get; set; }
    #endregion
  }
}
