using System.Collections.Generic;

namespace PRIVARA.Common.Interfaces
{
  /// <summary>
  /// Defines the Interface to PhdWin form PetroViewer The input/Output methods shared
  /// </summary>
  public interface IPetroToPhdWinAPIInterface
  {
    /// <summary>
    /// Select Cases in the PetroViewer Case Explorers
    /// </summary>
    /// <param name="caseIds">IList of CaseIds</param>
    bool SelectCases(IList<int> caseIds);

    /// <summary>
    /// Add Case Bookmarks in the PetroViewer Case Explorer
    /// </summary>
    /// <param name="caseIds">IList of CaseIds</param>
    bool BookmarkCases(IList<int> caseIds);

    /// <summary>
    /// Make the Bookmarked Case ReadOnly and the Selection Grid Read/Write;
    /// </summary>
    /// <param name="caseId">Case Id</param>
    bool ActivateCase(int caseId);
  }
}
