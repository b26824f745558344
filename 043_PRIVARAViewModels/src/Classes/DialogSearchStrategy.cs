/*
 * Filter predicate for tree items: search text that is not a string lets every item pass, and an
 * item matches when any of its lowercased search options contains the text.
 */
using System;
using System.Linq;

namespace PRIVARA.ViewModels.Classes
{
  public class DialogSearchStrategy : ISearchStrategy
  {
    public bool SearchExpression(object searchText, object dataItem)
    {
      var searchString = searchText as string;
      var dialogVm = dataItem as TreeItemViewModel;

      if (searchString == null) return true;
      if (dialogVm == null) return false;
      if (dialogVm.SearchOptions.Count == 0) return false;

      return dialogVm.SearchOptions.Any(option => option.ToLower().Contains(searchString));
    }
  }
}
