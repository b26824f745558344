/*
 * Declares one static variable row keyed by CorpStaticVariableId, with its label, its type as a
 * StaticVarTypeEnum, a deck id, and a RecordStatus. InUse is getter-only. IStaticVarDeck pairs
 * this with an IModelDeckEditor.
 */
namespace PRIVARA.Common.Interfaces
{
  /// <summary>
  /// Defines the Static Variable interface
  /// </summary>
  public interface ICorpStaticVariable
  {
    #region properties
    
    int CorpStaticVariableId  { get; set; }              

    bool IsCaseOverride       { get; set; }           

    string Label              { get; set; }         

    string xmal               { get; set; }       

    StaticVarTypeEnum TypeOf  { get; set; }

    bool IsCashFormula        { get; set; }               

    bool InUse                { get; }        

    int ModelDeckId           { get; set; }            

    RecordStatus Status       { get; set; }
    #endregion
  }
}
