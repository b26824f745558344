/*
 * Shows one production history of the current case (monthly, daily or well test) in a XamDataGrid
 * and writes grid edits back through CurrentCaseClass. LoadData and RebuildData go through
 * ReadTable, which fetches the history from the case, rebuilds the product list and hands the
 * DataTable to SetTable. SetTable binds the grid and moves the table's ColumnChanged subscription.
 * OnTableColumnChanged, InsertRow and DeleteRows write to the case data with _writingCell raised,
 * so table changes arising from those writes are not written again. Each then calls
 * OnHistoryChanged, which marks the case changed and fires the history event. Product and
 * completion choices are kept in the per-type ProductionEditorSettings, and GetColumnData serves
 * graph columns from the same table.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Common;
using PRIVARA.Common.Interfaces;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables;
using PRIVARA.PhdSql.Tables.CurrentCase;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// The rows of one production history (monthly, daily or well test) of the current case, as
    /// edited in the production editor and read for the graphs. Cell edits are written into the
    /// case's production tables, which the case save stores.
    /// </summary>
    public class ProductionEditorViewModel : PhdBaseViewModel
    {
        /// <summary>
        /// LoadCompletions and SelectedCompletionIds cast this without a check. For the well test
        /// editor, GetSettings must therefore return a ProductionEditorTestSettings.
        /// </summary>
        private readonly ProductionEditorSettings _settings;
        /// <summary>
        /// LoadData sets this and OnViewClosed clears it. RebuildData reads the table again only
        /// while a grid is set.
        /// </summary>
        private XamDataGrid _grid;
        private DataTable _table;
        /// <summary>
        /// _writingCell is true while this class itself is writing to the case data, and
        /// OnTableColumnChanged ignores table changes during that time. _displayTime starts true
        /// only for the well test editor.
        /// </summary>
        private bool _displayTime, _deleteRowCommandIsAvailable, _writingCell;
        /// <summary>
        /// This is the number of records the view last reported as selected. The delete command's
        /// availability depends on it.
        /// </summary>
        private int _selectedCount;

        public ProductionEditorViewModel(ProductionEditorTypeEnum editorType)
        {
            EditorType = editorType;
            _settings = ProductionEditorSettings.GetSettings(editorType);
            _displayTime = editorType == ProductionEditorTypeEnum.Test;
            Products = new ObservableCollection<ProductionEditorProduct>();
            Completions = new ObservableCollection<WellboreCompletionCl>();
            GetColumnDetailsAction = GetColumnDetails;

            // Both insert commands are disabled while the history is read-only. Delete also needs
            // at least one selected record, as last reported through NotifySelectionChanged or
            // UpdateEditMenuStates.
            InsertRowAboveCommand = new DelegateCommand<XamDataGrid>(g => InsertRow(g, false), g => !EditorIsReadOnly);
            InsertRowBelowCommand = new DelegateCommand<XamDataGrid>(g => InsertRow(g, true), g => !EditorIsReadOnly);
            DeleteRowCommand = new DelegateCommand<XamDataGrid>(DeleteRows, g => !EditorIsReadOnly && _selectedCount > 0);
            SelectOneProductCommand = new DelegateCommand<ProductionEditorProduct>(SelectOneProduct);
            SelectAllProductsCommand = new DelegateCommand(SelectAllProducts);
            SelectOneCompletionCommand = new DelegateCommand<WellboreCompletionCl>(SelectOneCompletion);
            SelectAllCompletionsCommand = new DelegateCommand(SelectAllCompletions);
        }

        /// <summary>
        /// This reads the shared instance on every use, so it always follows the instance that is
        /// current at the time.
        /// </summary>
        private static CurrentCaseClass CaseData => CurrentCaseClass.CurrentCaseClassInstance;

        public ProductionEditorTypeEnum EditorType { get; }

        /// <summary>Set by the editor while it is shown.</summary>
        public bool FormIsOpen { get; set; }

        /// <summary>
        /// Raised when the editor's rows must be read again; the argument says whether the
        /// forecasts are read again too.
        /// </summary>
        public event EventHandler<bool> DataRebuilding;

        #region Properties

        public ObservableCollection<ProductionEditorProduct> Products { get; }

        /// <summary>The case's completions; only the well test editor lists them.</summary>
        public ObservableCollection<WellboreCompletionCl> Completions { get; }

        /// <summary>The products whose columns are shown, as product id and column name.</summary>
        public ObservableCollection<Tuple<int, string>> SelectedProducts
        {
            get
            {
                // When the settings have no list yet, ResetSelectedProducts is called before the
                // list is returned.
                if (_settings.SelectedProducts == null)
                    _settings.ResetSelectedProducts();
                return _settings.SelectedProducts;
            }
        }

        public bool DisplayTime
        {
            get => _displayTime;
            set { _displayTime = value; OnPropertyChanged(nameof(DisplayTime)); }
        }

        /// <summary>Monthly history read with the forecast months after the last history month.</summary>
        public bool DisplayMonthlyForecast
        {
            // This is always false outside the monthly editor, whatever Option holds.
            get => EditorType == ProductionEditorTypeEnum.Monthly && _settings.Option;
            set
            {
                // The setter ignores other editors and unchanged values, so repeated sets cause no
                // extra read. A real change reads the history again with forecasts reloaded.
                if (EditorType != ProductionEditorTypeEnum.Monthly || _settings.Option == value) return;
                _settings.Option = value;
                OnPropertyChanged(nameof(DisplayMonthlyForecast));
                RebuildData(true);
            }
        }

        /// <summary>History linked from an incremental base case is shown but not edited here.</summary>
        public bool EditorIsReadOnly
        {
            get
            {
                // With no case loaded (id 0 or below), every editor is read-only, which stops all
                // insert, delete and cell writes.
                if (CurrentCaseCl.Instance.CaseId <= 0) return true;
                switch (EditorType)
                {
                    case ProductionEditorTypeEnum.Monthly: return CaseData.MonthlyHistoryIsIncremental;
                    case ProductionEditorTypeEnum.Daily: return CaseData.DailyHistoryIsIncremental;
                    default: return CaseData.TestDataIsIncremental;
                }
            }
        }

        /// <summary>True while this editor's own change is being passed to the graphs.</summary>
        public bool EditorUpdatingGraph { get; private set; }

        /// <summary>
        /// Menus can bind to this flag. UpdateEditMenuStates sets it by the same rule the delete
        /// command uses.
        /// </summary>
        public bool DeleteRowCommandIsAvailable
        {
            get => _deleteRowCommandIsAvailable;
            set { _deleteRowCommandIsAvailable = value; OnPropertyChanged(nameof(DeleteRowCommandIsAvailable)); }
        }

        public Func<ObservableCollection<ProductionColumns>> GetColumnDetailsAction { get; }

        /// <summary>Asks the user for the completion of a new well test row (the list, and whether a row is copied).</summary>
        public Func<List<WellboreCompletionCl>, bool, WellboreCompletionCl> SelectWellNumberAction { get; set; }

        public ICommand InsertRowAboveCommand { get; }
        public ICommand InsertRowBelowCommand { get; }
        public ICommand DeleteRowCommand { get; }
        public ICommand SelectOneProductCommand { get; }
        public ICommand SelectAllProductsCommand { get; }
        public ICommand SelectOneCompletionCommand { get; }
        public ICommand SelectAllCompletionsCommand { get; }

        /// <summary>Rows read into the table (0 when nothing is read).</summary>
        public int TableDataCount => _table?.Rows.Count ?? 0;

        private List<ProductionColumns> DisplayList
        {
            get
            {
                // These are the case's column descriptions for this history. The list can be null:
                // LoadProducts, GetColumnDetails and IsProductColumn check for that, while
                // DeleteRows and GetColumnData do not.
                switch (EditorType)
                {
                    case ProductionEditorTypeEnum.Monthly: return CaseData.MonthlyDataDisplayList;
                    case ProductionEditorTypeEnum.Daily: return CaseData.DailyDataDisplayList;
                    default: return CaseData.TestDataDisplayList;
                }
            }
        }

        #endregion

        #region Loading

        /// <summary>The default product selection is applied again on the next load.</summary>
        public void ResetPresets()
        {
            // After this, the next LoadProducts clears the product selection and selects the
            // columns the case marks as displayed.
            _settings.IsInitialized = false;
        }

        /// <summary>Reads the current case's rows and shows them in the grid.</summary>
        public void LoadData(XamDataGrid grid)
        {
            _grid = grid;
            FormIsOpen = true;
            // The first read forces the case data to clear, so the editor opens with a fresh
            // table.
            ReadTable(true, false);
        }

        public void RebuildData(bool reloadForecasts = false)
        {
            // Listeners are told before the read, even when no grid is attached, so they hear of
            // the rebuild whether or not this editor reads the history itself.
            DataRebuilding?.Invoke(this, reloadForecasts);
            if (_grid != null)
                ReadTable(true, reloadForecasts);
        }

        public void OnViewClosed(XamDataGrid grid)
        {
            FormIsOpen = false;
            // The held grid is forgotten only if it is the grid being closed, so closing another
            // view does not detach the current one. The closed grid's data source is emptied in
            // either case.
            if (_grid == grid)
                _grid = null;
            if (grid != null)
                grid.DataSource = null;
        }

        /// <summary>Drops the rows read, so the next read goes to the database.</summary>
        public void ClearData()
        {
            // This also drops the ColumnChanged subscription and empties any attached grid.
            SetTable(null);
        }

        private void ReadTable(bool forceClear, bool reloadForecasts)
        {
            // With no case, the table is dropped and the grid emptied rather than read.
            if (CurrentCaseCl.Instance.CaseId <= 0)
            {
                SetTable(null);
                return;
            }

            DataTable table;
            switch (EditorType)
            {
                case ProductionEditorTypeEnum.Monthly:
                    // The monthly read also passes the forecast choice and clears its data when
                    // either a forced clear or a forecast reload is asked for. The daily and test
                    // reads pass forceClear alone.
                    table = CaseData.GetMonthlyHistory(DisplayMonthlyForecast, forceClear || reloadForecasts);
                    break;
                case ProductionEditorTypeEnum.Daily:
                    table = CaseData.GetDailyHistory(0, forceClear);
                    break;
                default:
                    // The test history is filtered by the selected completion ids, so
                    // LoadCompletions must run first to fill Completions and give the selection
                    // its default.
                    LoadCompletions();
                    table = CaseData.GetTestHistory(SelectedCompletionIds(), 0, forceClear);
                    break;
            }

            LoadProducts();
            SetTable(table);
        }

        private void SetTable(DataTable table)
        {
            // The old table is unhooked first, so edits to a table no longer shown are not written
            // to the case.
            if (_table != null)
                _table.ColumnChanged -= OnTableColumnChanged;
            _table = table;
            if (_table != null)
                _table.ColumnChanged += OnTableColumnChanged;

            if (_grid != null)
                _grid.DataSource = _table?.DefaultView;
        }

        private void LoadProducts()
        {
            // Only product columns are listed, and a missing DisplayList gives an empty list.
            var columns = DisplayList?.Where(c => c.IsProduct).ToList() ?? new List<ProductionColumns>();
            // On first use the products the case shows by default are selected.
            if (!_settings.IsInitialized)
            {
                SelectedProducts.Clear();
                foreach (var column in columns.Where(c => c.IsDisplayed))
                    _settings.AddProduct(column.ProductId, column.ColumnLabel);
            }

            // The list is rebuilt on every load. Each product's IsSelected comes from the
            // settings, matched on both product id and column label.
            Products.Clear();
            foreach (var column in columns)
                Products.Add(new ProductionEditorProduct(column) { IsSelected = _settings.HasProduct(column.ProductId, column.ColumnLabel) });
        }

        private void LoadCompletions()
        {
            Completions.Clear();
            // The completions screen is not available while the case loads.
            var completions = CurrentCaseCl.Instance.WellboreCompletions?.WorkList;
            if (completions != null)
                foreach (var completion in completions)
                    Completions.Add(completion);

            // With no completion chosen yet every completion is shown.
            var settings = (ProductionEditorTestSettings)_settings;
            // An empty selection is filled with every completion. For example, when
            // ToggleCompletion removes the last selected completion, RebuildData reads again (with
            // a grid attached) and this step selects them all again.
            if (settings.SelectedCompletions == null || !settings.SelectedCompletions.Any())
                foreach (var completion in Completions)
                    settings.AddCompletion(completion.CompletionId);
        }

        private List<int> SelectedCompletionIds()
        {
            var settings = (ProductionEditorTestSettings)_settings;
            // The ids follow the order of Completions. Selected ids that match no completion of
            // the case are left out.
            return Completions.Where(c => settings.HasCompletion(c.CompletionId)).Select(c => c.CompletionId).ToList();
        }

        /// <summary>The grid's columns: the fixed columns in table order, then the products in the user's order.</summary>
        private ObservableCollection<ProductionColumns> GetColumnDetails()
        {
            var list = DisplayList;
            if (list == null) return null;

            // The fixed columns keep DisplayList order. The products are sorted by their index in
            // OrderedProducts, and labels missing from it get int.MaxValue and go last. For
            // example, an order of [Gas, Oil] with products Oil, Water, Gas gives Gas, Oil, Water.
            var result = new ObservableCollection<ProductionColumns>(list.Where(c => !c.IsProduct));
            var products = list.Where(c => c.IsProduct).ToList();
            var order = _settings.OrderedProducts;
            if (order != null && order.Any())
                products = products.OrderBy(c => order.IndexOf(c.ColumnLabel) < 0 ? int.MaxValue : order.IndexOf(c.ColumnLabel)).ToList();
            foreach (var column in products)
                result.Add(column);
            return result;
        }

        #endregion

        #region Products and completions

        public bool IsProductColumn(string columnName)
        {
            // Comparing with true turns a null DisplayList into false.
            return DisplayList?.Any(c => c.IsProduct && c.ColumnLabel == columnName) == true;
        }

        /// <summary>Keeps the order the user dragged the product columns into.</summary>
        public void OnProductColumnPositioned(List<string> columnNames, bool fieldsAreOrdered)
        {
            if (columnNames == null) return;
            // Non-product names are dropped. When the names arrive unordered, they are sorted by
            // the stored order, where unknown names get -1 and go first. For example, a stored
            // order of [Oil, Gas] with incoming [Gas, Water, Oil] gives Water, Oil, Gas, and that
            // list replaces the stored one.
            var names = columnNames.Where(IsProductColumn).ToList();
            if (!fieldsAreOrdered && _settings.OrderedProducts != null)
                names = names.OrderBy(n => _settings.OrderedProducts.IndexOf(n)).ToList();
            _settings.OrderedProducts = names;
        }

        public void ToggleProduct(ProductionEditorProduct product)
        {
            if (product == null) return;
            // The flag is flipped first, and then the settings are brought into line with it. No
            // data is read again, since RebuildData is not called here.
            product.IsSelected = !product.IsSelected;
            if (product.IsSelected)
                _settings.AddProduct(product.ProductId, product.ColumnName);
            else
                _settings.RemoveProduct(product.ProductId, product.ColumnName);
        }

        public void ToggleCompletion(WellboreCompletionCl completion)
        {
            // This does nothing for editors whose settings are not the well test kind.
            if (completion == null || !(_settings is ProductionEditorTestSettings settings)) return;
            if (settings.HasCompletion(completion.CompletionId))
                settings.RemoveCompletion(completion.CompletionId);
            else
                settings.AddCompletion(completion.CompletionId);
            // The completion choice filters which rows ReadTable fetches, so the history is read
            // again.
            RebuildData();
        }

        private void SelectOneProduct(ProductionEditorProduct product)
        {
            if (product == null) return;
            // Every other selected product is deselected, and then the given product is selected
            // if it is not already. This leaves exactly one product selected, each change going
            // through ToggleProduct to the settings.
            foreach (var item in Products.Where(p => p != product && p.IsSelected))
                ToggleProduct(item);
            if (!product.IsSelected)
                ToggleProduct(product);
        }

        private void SelectAllProducts()
        {
            foreach (var item in Products.Where(p => !p.IsSelected))
                ToggleProduct(item);
        }

        private void SelectOneCompletion(WellboreCompletionCl completion)
        {
            if (completion == null || !(_settings is ProductionEditorTestSettings settings)) return;
            // The selection is cleared before the one id is added, so only that completion remains
            // and the rows are read again.
            settings.ClearCompletions();
            settings.AddCompletion(completion.CompletionId);
            RebuildData();
        }

        private void SelectAllCompletions()
        {
            if (!(_settings is ProductionEditorTestSettings settings)) return;
            foreach (var completion in Completions)
                settings.AddCompletion(completion.CompletionId);
            RebuildData();
        }

        #endregion

        #region Editing

        public void NotifySelectionChanged(int selectedCount)
        {
            _selectedCount = selectedCount;
            // This asks WPF to query the commands' CanExecute again, so the delete command follows
            // the new count.
            CommandManager.InvalidateRequerySuggested();
        }

        public void UpdateEditMenuStates(XamDataGrid grid)
        {
            // The records collection is cast to SelectedItemCollectionBase to read its count, and
            // a null grid counts as nothing selected.
            NotifySelectionChanged(grid == null ? 0 : ((SelectedItemCollectionBase)grid.SelectedItems.Records).Count);
            DeleteRowCommandIsAvailable = !EditorIsReadOnly && _selectedCount > 0;
        }

        private static DataRow RowOf(Record record)
        {
            // This gives null for records that are not DataRecords or are not bound to a
            // DataRowView.
            return ((record as DataRecord)?.DataItem as DataRowView)?.Row;
        }

        /// <summary>Adds a row one period before or after the active row (or after the last row).</summary>
        private void InsertRow(XamDataGrid grid, bool below)
        {
            if (_table == null || EditorIsReadOnly) return;
            // The new row is placed next to the active row, or next to the last row when none is
            // active. Without a row, or without a DateTime in Date, today is used. Below on a
            // monthly row adds a row one month after its date, and above adds one a month before.
            var row = RowOf(grid?.ActiveRecord) ?? (_table.Rows.Count > 0 ? _table.Rows[_table.Rows.Count - 1] : null);
            var date = row?["Date"] is DateTime d ? d : DateTime.Today;
            var step = below ? 1 : -1;

            // While this flag is raised, any ColumnChanged the table raises while the case adds
            // the row is ignored by OnTableColumnChanged.
            _writingCell = true;
            try
            {
                switch (EditorType)
                {
                    case ProductionEditorTypeEnum.Monthly:
                        CaseData.MonthlyNewRow(date.AddMonths(step));
                        break;
                    case ProductionEditorTypeEnum.Daily:
                        CaseData.DailyNewRow(date.AddDays(step));
                        break;
                    default:
                        // A case with one completion uses it without asking. Otherwise the user is
                        // asked, passing false because no row is copied. A null answer, or no
                        // action set, inserts nothing, and that early return skips
                        // OnHistoryChanged while the finally block still lowers the flag.
                        var completion = Completions.Count == 1 ? Completions[0] : SelectWellNumberAction?.Invoke(Completions.ToList(), false);
                        if (completion == null) return;
                        // The new test row takes the base row's time, or zero when there is no row
                        // or its Time is not a TimeSpan.
                        var time = row != null && row["Time"] is TimeSpan t ? t : TimeSpan.Zero;
                        CaseData.NewRow(completion.WellNumber, completion.CompletionId, date.AddDays(step), time);
                        break;
                }
            }
            finally
            {
                _writingCell = false;
            }
            OnHistoryChanged();
        }

        /// <summary>Clears the product values of the selected rows; well test rows are deleted.</summary>
        private void DeleteRows(XamDataGrid grid)
        {
            if (_table == null || grid == null || EditorIsReadOnly) return;
            // Records that are not rows of this table are skipped. The indexes run from high to
            // low, so deleting well test rows by index leaves the lower indexes still pointing at
            // the same rows.
            var indexes = grid.SelectedItems.Records.Cast<Record>().Select(RowOf).Where(r => r != null)
                .Select(r => _table.Rows.IndexOf(r)).Where(i => i >= 0).OrderByDescending(i => i).ToList();
            // Unlike in LoadProducts, DisplayList is used here without a null check.
            var products = DisplayList.Where(c => c.IsProduct).ToList();

            _writingCell = true;
            try
            {
                foreach (var index in indexes)
                {
                    switch (EditorType)
                    {
                        case ProductionEditorTypeEnum.Monthly:
                            // Monthly rows stay in place. Only products with a value in that row
                            // are passed, each as a cell with case, product, month, row index and
                            // column, so empty cells are not deleted twice.
                            CaseData.DeleteProductValues(products.Where(c => _table.Rows[index][c.ColumnLabel] != DBNull.Value)
                                .Select(c => (IMonthProduction)new MonthlyProductionCellData
                                {
                                    CaseId = CurrentCaseCl.Instance.CaseId,
                                    CorpProductId = c.ProductId,
                                    ProductionMonth = (DateTime)_table.Rows[index]["Date"],
                                    RowIndex = index,
                                    ColumnName = c.ColumnLabel
                                }).ToList());
                            break;
                        case ProductionEditorTypeEnum.Daily:
                            // Daily rows also stay in place. Every product column of the row is
                            // cleared by index and label.
                            foreach (var column in products)
                                CaseData.DeleteDailyProduct(index, column.ColumnLabel);
                            break;
                        default:
                            CaseData.DeleteTestHistoryDate(index);
                            break;
                    }
                }
            }
            finally
            {
                _writingCell = false;
            }
            OnHistoryChanged();
        }

        /// <summary>A cell edited in the grid is written through the case's production table, which marks it for saving.</summary>
        private void OnTableColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            // Edits arising from this class's own writes, and any edit while read-only, are not
            // written to the case. A row no longer found in the table (index -1) is skipped.
            if (_writingCell || EditorIsReadOnly) return;
            var index = _table.Rows.IndexOf(e.Row);
            if (index < 0) return;
            var name = e.Column.ColumnName;
            var value = e.Row[e.Column];

            _writingCell = true;
            try
            {
                if (IsProductColumn(name))
                {
                    // A numeric product cell is written by type. A non-number, such as DBNull
                    // after clearing, deletes the value for daily and test rows, while a monthly
                    // cell cleared this way passes nothing to the case data.
                    if (value is double amount)
                    {
                        switch (EditorType)
                        {
                            case ProductionEditorTypeEnum.Monthly: CaseData.CaseMonthly.SetProductValue(index, name, amount); break;
                            case ProductionEditorTypeEnum.Daily: CaseData.SetDailyProductValue(index, name, amount); break;
                            default: CaseData.SetProductValue(index, name, amount); break;
                        }
                    }
                    else if (EditorType == ProductionEditorTypeEnum.Daily)
                        CaseData.DeleteDailyProduct(index, name);
                    else if (EditorType == ProductionEditorTypeEnum.Test)
                        CaseData.DeleteTestProduct(index, name);
                }
                else if (name == "Date" && value is DateTime date)
                {
                    switch (EditorType)
                    {
                        case ProductionEditorTypeEnum.Monthly: CaseData.SetMonthlyProductValue(index, name, date); break;
                        case ProductionEditorTypeEnum.Daily: CaseData.SetDailyProductValue(index, name, date); break;
                        default: CaseData.SetTestProductValue(index, name, date); break;
                    }
                }
                else if (name == "Time" && value is TimeSpan time && EditorType == ProductionEditorTypeEnum.Test)
                    CaseData.SetTestProductValue(index, name, time);
                else if ((name == "Note" || name == "Well Number") && EditorType == ProductionEditorTypeEnum.Test)
                    CaseData.SetProductValue(index, name, value as string ?? string.Empty);
                else
                    return;
            }
            finally
            {
                _writingCell = false;
            }
            OnHistoryChanged();
        }

        /// <summary>Marks the case changed and tells the graphs, without this editor reading its rows again.</summary>
        private void OnHistoryChanged()
        {
            // Only a Clean case is moved to Change, and any other status is left as it is.
            if (CurrentCaseCl.Instance.Dirty == RecordStatus.Clean)
                CurrentCaseCl.Instance.Dirty = RecordStatus.Change;

            // Handlers of the event fired below can read this flag to tell that the change came
            // from this editor. The finally block lowers it even if a handler throws.
            EditorUpdatingGraph = true;
            try
            {
                switch (EditorType)
                {
                    case ProductionEditorTypeEnum.Monthly: EventMgr.Fire("Case_MonthlyHistoryChanged", this, new PhdEventArgs<string>()); break;
                    case ProductionEditorTypeEnum.Daily: EventMgr.Fire("Case_DailyHistoryChanged", this, new PhdEventArgs<string>()); break;
                    default: EventMgr.Fire("Case_TestHistoryChanged", this, new PhdEventArgs<string>()); break;
                }
            }
            finally
            {
                EditorUpdatingGraph = false;
            }
        }

        #endregion

        #region Graph data

        /// <summary>
        /// Fills each column's values from this history (the last numMonths months when given);
        /// the rows are read first when asked or when none are read. False when nothing can be read.
        /// </summary>
        public bool GetColumnData(List<ProductionColumnValues> columns, int? numMonths, bool reload)
        {
            if (columns == null || CurrentCaseCl.Instance.CaseId <= 0) return false;
            // A reload forces a cleared read. Otherwise an already loaded table is reused.
            // ReadTable also rebinds any attached grid and rebuilds the product list.
            if (reload || _table == null)
                ReadTable(reload, false);
            if (_table == null) return false;

            // Rows whose Date is not a DateTime are left out, both from the values and from the
            // latest-date search.
            var rows = _table.Rows.Cast<DataRow>().Where(r => r["Date"] is DateTime).ToList();
            DateTime? fromDate = null;
            if (numMonths.HasValue && rows.Any())
                fromDate = rows.Max(r => (DateTime)r["Date"]).AddMonths(-numMonths.Value);

            foreach (var column in columns)
            {
                // The values are cleared even when the product has no display column, so such a
                // column ends empty but still marked Loaded.
                column.ProductionValues.Clear();
                var display = DisplayList.FirstOrDefault(c => c.IsProduct && c.ProductId == column.CorpProductId);
                if (display != null)
                {
                    foreach (var row in rows)
                    {
                        var date = (DateTime)row["Date"];
                        if (fromDate.HasValue && date < fromDate.Value) continue;
                        // For a column tied to a completion, rows whose CompletionId is not an int
                        // equal to it are skipped.
                        if (column.TestCompletionId.HasValue && !(row["CompletionId"] is int id && id == column.TestCompletionId.Value)) continue;
                        if (column.FilteredStartDate.HasValue && date < column.FilteredStartDate.Value) continue;
                        if (column.FilteredEndDate.HasValue && date > column.FilteredEndDate.Value) continue;
                        // Only numeric cells become values, so empty cells leave gaps in the
                        // series rather than zeros.
                        if (row[display.ColumnLabel] is double amount)
                            column.ProductionValues.Add(new ProductionValue(column.CorpProductId, date, amount));
                    }
                }
                column.Loaded = true;
            }
            return true;
        }

        #endregion
    }
}
