/*
 * Pairs a static variable with a deck editor, both getter-only, plus an import flag and a status.
 */
namespace PRIVARA.Common.Interfaces
{
  public interface IStaticVarDeck
  {
    #region properties

    ICorpStaticVariable CorpStaticVariableInterface { get; }

    IModelDeckEditor ModelDeckInterface { get; }

    bool FromImport { get; set; }

    RecordStatus Status { get; set; }

    #endregion
  }
}
