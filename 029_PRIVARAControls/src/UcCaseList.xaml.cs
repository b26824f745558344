/*
 * Hosts the case list grid and its find panel: the grid binds to the shared CaseListViewModel
 * singleton, while the find panel binds to this control's own search properties. Typing into
 * SearchText only clears earlier matches. A search runs through OnCaseTextSearch when F3 finds no
 * current matches, when the column, whole-word or case option changes, or when the event manager
 * raises RefreshSearchCount. DoSearch turns the column choice into data-table ordinals and awaits
 * the view model's FindCases, and the FoundCases summary then follows the view model's
 * SearchCount. Dispose detaches the view-model subscription and the IsParentRecord delegate that
 * the constructor installed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Controls.Controls;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.ViewModels.CaseList;

// ReSharper disable once CheckNamespace
namespace PRIVARA.Controls;

public partial class UcCaseList : IFormBuilderComponent, IDisposableComponent, IPhdComponent, System.ComponentModel.INotifyPropertyChanged
{
    public static RoutedCommand SelectAll = new();
    public static RoutedCommand FindNext = new();
    public static RoutedCommand BookmarkCase = new();
    private readonly Action<object, PhdEventArgs<string>> _onRefreshRequested;
    private readonly Action<object, PhdEventArgs<string>> _onIsInterActiveChanged;
    private Func<object, PhdEventArgs<SortFieldViewModelCollection>, bool> _sortChangedHandler;
    private string _searchText;
    /// <summary>
    /// True until a search finishes for the current text; while it is true, FoundCases shows
    /// nothing.
    /// </summary>
    private bool newSearch = true;
    private bool _inSearchMode;
    /// <summary>
    /// -1 selects the "All Columns" entry that LoadColumns puts first; any other value is a
    /// data-table column ordinal.
    /// </summary>
    private int _selectedColumn;
    private bool _wholeWord;
    private bool _caseSensitive;

    public UcCaseList()
    {
        InitializeComponent();

        // Ctrl+A is routed to the view model's select-all command rather than to a handler here.
        CommandBindings.Add(new CommandBinding(SelectAll, CaseListViewModel.Instance.CaseSelectAllCommand));
        SelectAll.InputGestures.Add(new KeyGesture(Key.A, ModifierKeys.Control));

        // FindCase only opens or focuses the find panel; it does not search by itself.
        FindCase = new DelegateCommand(OnFindCase);
        CommandBindings.Add(new CommandBinding(FindNext, FindNextExecuted));
        FindNext.InputGestures.Add(new KeyGesture(Key.F3));
        CommandBindings.Add(new CommandBinding(BookmarkCase, BookmarkCaseExecuted, CanExecute));
        BookmarkCase.InputGestures.Add(new KeyGesture(Key.B, ModifierKeys.Control));

        ClearSearchCmd = new DelegateCommand(ClearSearch, CanClearSearch);
        CloseSearchCmd = new DelegateCommand(CloseSearch);

        // The grid binds to the shared view model, but the find panel's bindings resolve against
        // this control's search properties.
        DataContext = CaseListViewModel.Instance;
        CaseFind.DataContext = this;

        LclEvent = new localEventCl();
        _onRefreshRequested = OnRefreshRequested;
        LclEvent.addEventItem("RefreshSearchCount", _onRefreshRequested);
        _onIsInterActiveChanged = OnIsInterActiveChanged;
        LclEvent.addEventItem("CurrentCaseIsInteractiveChanged", _onIsInterActiveChanged);
        _sortChangedHandler = OnSortChanged;
        LclEvent.addEventItem("CaseList_SortOrderLoaded", _sortChangedHandler);

        // Removing before adding keeps this instance from being subscribed twice to the singleton.
        CaseListViewModel.Instance.PropertyChanged -= CaseListViewModel_PropertyChanged;
        CaseListViewModel.Instance.PropertyChanged += CaseListViewModel_PropertyChanged;

        // Set the optimized delegate for IsParentRecord
        CaseListViewModel.Instance.OptimizedIsParentRecord = CaseListGrid.IsParentRecord;
    }

    /// <summary>
    /// Undoes the constructor's hookups on the singleton; otherwise the singleton keeps referencing
    /// this control through its PropertyChanged subscription.
    /// </summary>
    public void Dispose()
    {
        LclEvent?.Dispose();

        CaseListViewModel.Instance.PropertyChanged -= CaseListViewModel_PropertyChanged;

        // clears out the optimized delegate for IsParentRecord when disposing
        CaseListViewModel.Instance.OptimizedIsParentRecord = null;
    }

    ~UcCaseList()
    {
        LclEvent?.Dispose();

        // Dispose of the event callback.
        CaseListViewModel.Instance.PropertyChanged -= CaseListViewModel_PropertyChanged;
    }

    protected override void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);
        CaseListGrid.SetIsMainWindowCasesList();
    }

    protected localEventCl LclEvent { get; set; }

    public ICommand FindCase { get; }

    public ICommand ClearSearchCmd { get; }

    public ICommand CloseSearchCmd { get; }

    public string SearchText
    {
        get => _searchText;
        set
        {
            // Unless the search is case-sensitive, the comparison ignores case, so changing "abc" to
            // "ABC" does nothing and keeps the found cases. Setting the text does not search; it only
            // clears found cases.
            if (!string.IsNullOrEmpty(_searchText) &&
                string.Compare(_searchText, value, !_caseSensitive) == 0)
            {
                return;
            }

            // Marking a new search blanks FoundCases until DoSearch completes for this text.
            _searchText = value;

            newSearch = true;
            CaseListViewModel.Instance.ClearFoundCases();

            OnPropertyChanged(nameof(SearchText));
        }
    }

    public bool InSearchMode
    {
        get => _inSearchMode;
        set
        {
            _inSearchMode = value;
            OnPropertyChanged(nameof(InSearchMode));
        }
    }

    public int SelectedColumn
    {
        get => _selectedColumn;
        set
        {
            // A real change reruns the search at once, but only when the search text is not blank.
            if (_selectedColumn != value)
            {
                _selectedColumn = value;
                OnCaseTextSearch();
            }
        }
    }

    public bool WholeWord
    {
        get => _wholeWord;
        set
        {
            if (_wholeWord != value)
            {
                _wholeWord = value;
                OnCaseTextSearch();
            }
        }
    }

    public bool CaseSensitive
    {
        get => _caseSensitive;
        set
        {
            // The new mode also decides whether a later SearchText that differs only in case
            // counts as a change.
            if (_caseSensitive != value)
            {
                _caseSensitive = value;
                OnCaseTextSearch();
            }
        }
    }

    public bool SearchUp { get; set; }

    /// <summary>
    /// This is empty while the text is blank or no search has finished for it. Otherwise a
    /// SearchCount of 1 gives "1 Case Found." and 3 gives "3 Cases Found."
    /// </summary>
    public string FoundCases =>
        string.IsNullOrWhiteSpace(_searchText) | newSearch
            ? string.Empty
            : CaseListViewModel.Instance.SearchCount + (CaseListViewModel.Instance.SearchCount == 1
                ? " Case Found."
                : " Cases Found.");

    /// <summary>
    /// Discards the old matches and reruns the current search without moving the selection to a
    /// found case.
    /// </summary>
    private void OnRefreshRequested(object sender, PhdEventArgs<string> ea)
    {
        CaseListViewModel.Instance.ClearFoundCases();
        OnCaseTextSearch(false);
        OnPropertyChanged(nameof(OnRefreshRequested));
    }

    /// <summary>
    /// Rebuilds the find panel's column list from the grid's current field layout whenever a sort
    /// order is loaded.
    /// </summary>
    private bool OnSortChanged(object sender, PhdEventArgs<SortFieldViewModelCollection> e)
    {
        LoadColumns();
        return false;
    }

    private void OnIsInterActiveChanged(object sender, PhdEventArgs<string> ea)
    {
        // The update is posted to the application dispatcher, so it runs later on the UI thread
        // whichever thread raised the event.
        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                CaseListGrid.UpdateInterActiveInGrids(CaseListGrid.ActiveItem);
            })
        );
    }
    
    private void CaseListViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Relays SearchCount changes so that bindings on FoundCases refresh.
        if (e.PropertyName == nameof(CaseListViewModel.SearchCount))
        {
            OnPropertyChanged("FoundCases");
        }
    }

    public void OnFormDeactivated() { }

    public void SetKeyboardFocus()
    {
        CaseListGrid.SetPrimaryCaseListKeyboardFocus();
    }

    public void ClearSearch() => SearchText = string.Empty;

    public void CloseSearch() => CaseFind.Visibility = Visibility.Collapsed;

    private bool CanClearSearch() => InSearchMode;

    private void OnCaseTextSearch(bool selectCase = true)
    {
        // Search mode follows whether the text has anything besides whitespace; it also gates
        // ClearSearchCmd.
        InSearchMode = !string.IsNullOrWhiteSpace(_searchText);

        if (InSearchMode)
        {
            // Not awaited: the caller returns while FindCases is still running.
            _ = DoSearch(selectCase);
        }
    }

    private async Task DoSearch(bool selectCase = true)
    {
        var columns = new List<int>();
        // For example, with panel columns [All Columns -1, Name 0, Date 3] and "All Columns"
        // chosen, the search covers ordinals 0 and 3.
        if (SelectedColumn == -1)
        {
            columns.AddRange(from c in CaseFind.Columns
                where c.Column >= 0
                select c.Column);
        }
        else
        {
            columns.Add(SelectedColumn);
        }

        await CaseListViewModel.Instance.FindCases(_searchText, columns, CaseSensitive, WholeWord, selectCase);

        // Cleared only after FindCases finishes, so FoundCases reports the count for this text.
        newSearch = false;

        OnPropertyChanged(nameof(FoundCases));
    }

    private void CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = CaseListViewModel.Instance.SearchCount > 0;
    }

    private void SearchCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = true;
    }

    private void BookmarkCaseExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        CaseListViewModel.Instance.BookmarkFoundCases();
    }

    private void FindNextExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        // F3 steps to the next match when there are matches; otherwise it starts a search with the
        // current settings.
        if (CaseListViewModel.Instance.SearchCount > 0)
        {
            CaseListViewModel.Instance.FindNextCase();
        }
        else
        {
            OnCaseTextSearch();
        }
    }

    private void OnFindCase()
    {
        if (CaseFind.Visibility == Visibility.Collapsed)
        {
            // The column list is reloaded each time the panel opens, so it reflects the grid's
            // current layout.
            LoadColumns();
            CaseFind.Visibility = Visibility.Visible;

            // Focus is deferred to Loaded priority so that the newly visible panel has been laid
            // out before the search box takes focus.
            CaseFind.Dispatcher.BeginInvoke(new Action(() =>
                {
                    CaseFind.SearchBox.Focus();
                    CaseFind.SearchBox.SelectAll();
                }), System.Windows.Threading.DispatcherPriority.Loaded
            );
        }
        else
        {
            CaseFind.SearchBox.Focus();
            CaseFind.SearchBox.SelectAll();
        }
    }

    /// <summary>
    /// Builds the column choices from the grid's primary field layout, replacing each field's grid
    /// column with the ordinal of the same-named column in the table data, because DoSearch passes
    /// those ordinals to FindCases. It does nothing while either the layout or the table data is
    /// missing.
    /// </summary>
    private void LoadColumns()
    {
        if (CaseListGrid.PrimaryCaseFieldLayout is null || CaseListViewModel.Instance.ClTableData is null)
        {
            return;
        }

        var columns = CaseListGrid.PrimaryCaseFieldLayout.Fields.Select(field =>
            new ColumnStruc
            {
                Name = field.Name,
                Column = field.Column
            }).ToList();

        foreach (var column in columns)
        {
            column.Column = CaseListViewModel.Instance.ClTableData.Columns[column.Name].Ordinal;
        }

        // DoSearch treats this leading -1 entry as a search over every listed column.
        columns.Insert(0, new ColumnStruc
        {
            Name = "All Columns",
            Column = -1
        });
        CaseFind.Columns = columns;
    }
    
    /// <summary>
    /// Moves keyboard focus to the control that raised the selection change, if that sender is a
    /// Control.
    /// </summary>
    private void CaseListGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        (sender as Control)?.Focus();
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the calling property's name when none is passed.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Forwards the interface's Template to the control's own Template property.
    /// </summary>
    ControlTemplate IFormBuilderComponent.Template
    {
        get => Template;
        set => Template = value;
    }
}
