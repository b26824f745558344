/*
 * Abstract base for a case search flyout that reruns the subclass's Search whenever the search
 * string, the whole-word or case-sensitivity flag, the selected column or the search parameters
 * change, but only while Enabled is true. SearchCasesCommand only switches Enabled on, so the
 * first results appear on the next such change. CancelSearchCommand switches Enabled off and
 * clears the string. The result list feeds ResultCount, bookmarking through the case-id locator,
 * and the next-case callback. Every command except cancel needs a non-empty Data list, which
 * callers set from outside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using PRIVARA.Core;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels.ViewModels.Flyout
{
  public abstract class CaseSearchViewModel<T1, T2, T3> : PhdBaseViewModel
    where T1 : class, System.Collections.IList
    where T2 : class, System.Collections.IList
  {
    public const string SearchResultsPropertyName = "Results";
    /// <summary>
    /// Format pattern with {0} for the search term; (?-i) turns off case-insensitive matching
    /// inside the pattern, and each \b requires a word boundary.
    /// </summary>
    protected const string MatchWholeWordExpression = @"(?-i)\b{0}\b";
    /// <summary>
    /// Key of the first SearchColumns entry, the all-columns choice, placed before the field
    /// Sequence keys.
    /// </summary>
    private const int AllColumnsValue = -1;

    # region private fields
    /// <summary>
    /// Maps one result item to its case id; if it is null, BookmarkCases returns without doing
    /// anything.
    /// </summary>
    private readonly Func<object, int> _caseIdLocator;
    /// <summary>
    /// Run by NextCaseCommand; if it is null, CanGoToNextCase keeps that command disabled.
    /// </summary>
    private readonly Action _nextCaseCallback;

    private T2 _results;
    private T3 _searchParameters;
    private bool _matchWholeWord;
    private bool _caseSensitive;
    private bool _searchUp;

    private bool _enabled;
    private string _searchString;

    private ICommand _searchCasesCommand;
    private ICommand _cancelSearchCommand;
    private ICommand _nextCaseCommand;
    private ICommand _bookmarkCasesCommand;

    private KeyValuePair<int, string> _selectedSearchColumn;
    private IList<KeyValuePair<int, string>> _searchColumns;
    #endregion

    protected CaseSearchViewModel(Func<object, int> caseIdLocator, Action nextCaseCallback)
    {
      _caseIdLocator = caseIdLocator;
      _nextCaseCallback = nextCaseCallback;
      InitializeCommands();
    }

    public T1 Data { get; set; }

    public bool Enabled
    {
      get { return _enabled; }
      set
      {
        _enabled = value;
        OnPropertyChanged("Enabled");
      }
    }

    /// <summary>
    /// Raises ResultCount too, since that property is derived from Results and has no setter of its
    /// own.
    /// </summary>
    public T2 Results
    {
      get { return _results; }
      set
      {
        _results = value;
        OnPropertyChanged(SearchResultsPropertyName);
        OnPropertyChanged("ResultCount");
      }
    }

    public ICommand SearchCasesCommand
    {
      get { return _searchCasesCommand; }
      set
      {
        _searchCasesCommand = value;
        OnPropertyChanged("SearchCasesCommand");
      }
    }

    public ICommand CancelSearchCommand
    {
      get { return _cancelSearchCommand; }
      set
      {
        _cancelSearchCommand = value;
        OnPropertyChanged("CancelSearchCommand");
      }
    }

    public ICommand NextCaseCommand
    {
      get { return _nextCaseCommand; }
      set
      {
        _nextCaseCommand = value;
        OnPropertyChanged("NextCaseCommand");
      }
    }

    public ICommand BookmarkCasesCommand
    {
      get { return _bookmarkCasesCommand; }
      set
      {
        _bookmarkCasesCommand = value;
        OnPropertyChanged("BookmarkCasesCommand");
      }
    }

    public IList<KeyValuePair<int, string>> SearchColumns
    {
      get { return _searchColumns; }
      set
      {
        _searchColumns = value;
        OnPropertyChanged("SearchColumns");
      }
    }

    /// <summary>
    /// The search parameters are rebuilt from the new column before Update runs, so the search uses
    /// the column just chosen.
    /// </summary>
    public KeyValuePair<int, string> SelectedSearchColumn
    {
      get { return _selectedSearchColumn; }
      set
      {
        _selectedSearchColumn = value;
        OnPropertyChanged("SelectedSearchColumn");
        SearchParameters = GetSearchParameters();
        Update();
      }
    }

    public T3 SearchParameters
    {
      get { return _searchParameters; }
      set
      {
        _searchParameters = value;
        Update();
      }
    }

    public bool MatchWholeWord
    {
      get { return _matchWholeWord; }
      set
      {
        _matchWholeWord = value;
        OnPropertyChanged("MatchWholeWord");
        Update();
      }
    }

    public bool CaseSensitive
    {
      get { return _caseSensitive; }
      set
      {
        _caseSensitive = value;
        OnPropertyChanged("CaseSensitive");
        Update();
      }
    }

    public string SearchString
    {
      get { return _searchString; }
      set
      {
        _searchString = value;
        OnPropertyChanged("SearchString");
        Update();
      }
    }

    /// <summary>
    /// Unlike the other search options, changing direction does not call Update, so results are not
    /// recomputed.
    /// </summary>
    public bool SearchUp
    {
      get { return _searchUp; }
      set
      {
        _searchUp = value;
        OnPropertyChanged("SearchUp");
      }
    }

    public int ResultCount => Results?.Count ?? 0;

    /// <summary>
    /// Builds the column list with the all-columns entry first; for sort fields with Sequence 1 and
    /// 2 the keys become -1, 1, 2. A null argument returns before the assignment, leaving
    /// SearchColumns as it was.
    /// </summary>
    public void UpdateSearchColumns(IEnumerable<SortFieldViewModel> sortFields)
    {
      var searchColumns = new List<KeyValuePair<int, string>>
      {
        new KeyValuePair<int, string>(AllColumnsValue, UIResources.CaseSearchAllColumnsLabel)
      };

      if (sortFields == null) return;
      searchColumns.AddRange(sortFields.Select(field => new KeyValuePair<int, string>(field.Sequence, field.ColumnLabel)));
      SearchColumns = searchColumns;
    }

    /// <summary>
    /// Null or empty SearchColumns make the comparison false, so nothing is selected; otherwise the
    /// first entry, the all-columns one after UpdateSearchColumns, is chosen, and a search follows
    /// if Enabled.
    /// </summary>
    public void ResetSelectedColumn()
    {
      if (!(SearchColumns?.Count > 0)) return;
      SelectedSearchColumn = SearchColumns[0];
    }

    protected abstract T3 GetSearchParameters();

    protected abstract T2 Search();

    /// <summary>
    /// Only enables searching; Search itself runs when a later property change calls Update.
    /// </summary>
    private void SearchCases()
    {
      Enabled = true;
    }

    private bool CanSearchCases()
    {
      return Data != null && Data.Count > 0;
    }

    private void BookmarkCases()
    {
      if (Results == null || _caseIdLocator == null) return;
      // Each result item is passed to the locator, and the resulting id is bookmarked through the
      // shared CaseListDataUtilities instance.
      foreach (var item in Results)
      {
        var caseId = _caseIdLocator(item);
        CaseListDataUtilities.Instance.AddBookmark(caseId);
      }
    }

    private bool CanBookmarkCases()
    {
      return Data != null && Data.Count > 0 && Results != null && Results.Count > 0;
    }

    private void GoToNextCase()
    {
      if (Results == null || Results.Count == 0 || _nextCaseCallback == null) return;
      _nextCaseCallback();
    }

    private bool CanGoToNextCase()
    {
      return _nextCaseCallback != null && Data != null && Data.Count > 0 && Results != null && Results.Count > 0;
    }

    /// <summary>
    /// Enabled is cleared before the string, so clearing SearchString hits the early return in
    /// Update and Results keep their last value.
    /// </summary>
    private void CancelSearch()
    {
      Enabled = false;
      SearchString = string.Empty;
    }

    private bool CanCancelSearch()
    {
      return Enabled;
    }

    private void InitializeCommands()
    {
      SearchCasesCommand = new DelegateCommand(SearchCases, CanSearchCases);
      NextCaseCommand = new DelegateCommand(GoToNextCase, CanGoToNextCase);
      BookmarkCasesCommand = new DelegateCommand(BookmarkCases, CanBookmarkCases);
      CancelSearchCommand = new DelegateCommand(CancelSearch, CanCancelSearch);
    }

    /// <summary>
    /// Single gate for every search trigger; while disabled, Search is not called and Results stay
    /// as they are.
    /// </summary>
    private void Update()
    {
      if (!Enabled) return;
      Results = Search();
    }
  }
}
