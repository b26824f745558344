/*
 * Searches a collection of case data rows for text in one chosen column or in all columns,
 * returning each matching row once, in Data order. GetSearchParameters turns the column selection
 * into the list of column names that Search then reads from each row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Flyout;
using PRIVARA.ViewModels.ViewModels.Flyout;

namespace PRIVARA.ViewModels.Classes
{
  public class DataRowSearchViewModel<T> : CaseSearchViewModel<ObservableCollection<T>, List<T>, IList<string>>
    where T : CaseDataRowViewModel
  {
    public DataRowSearchViewModel(Func<object, int> caseIdLocator, Action nextCaseCallback) : base(caseIdLocator, nextCaseCallback)
    {
    }

    protected override IList<string> GetSearchParameters()
    {
      var columns = new List<string>();

      // A key of -1 is the all-columns choice; that choice's own label is excluded so only real
      // column names are searched.
      if (SelectedSearchColumn.Key == -1)
      {
        columns.AddRange(SearchColumns
            .Where(column => column.Value != UIResources.CaseSearchAllColumnsLabel)
            .Select(column => column.Value));
      }
      else
      {
        columns.Add(SelectedSearchColumn.Value);
      }
      return columns;
    }

    protected override List<T> Search()
    {
      var rowMatches = new List<T>();

      if (Data == null || Data.Count == 0 || string.IsNullOrWhiteSpace(SearchString))
        return rowMatches;

      // When the search is not case sensitive, both the search text and each cell's text are
      // lowercased so Contains compares them alike.
      var caseSearchString = CaseSensitive ? SearchString : SearchString.ToLower();

      foreach (var row in Data)
      {
        foreach (var column in SearchParameters)
        {
          var rowString = row.Row[column].ToString();
          if (!CaseSensitive)
            rowString = rowString.ToLower();

          // The plain Contains test runs first, so the whole-word regex only runs on cells that
          // already contain the text. The escaped search string keeps regex characters literal.
          if (rowString.Contains(caseSearchString))
          {
            var isMatch = true;

            if (MatchWholeWord)
            {
              var expression = string.Format(MatchWholeWordExpression, Regex.Escape(caseSearchString));
              // match whole word
              if (!Regex.IsMatch(rowString, expression))
              {
                // Whole words being used but whole word didn't match
                isMatch = false;
              }
            }

            // A row that matches in several columns is added only once.
            if (isMatch && !rowMatches.Contains(row))
            {
              rowMatches.Add(row);
            }
          }
        }
      }
      return rowMatches;
    }
  }
}
