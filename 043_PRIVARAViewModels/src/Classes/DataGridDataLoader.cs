using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.ViewModels.GridEditor;

namespace PRIVARA.ViewModels.Classes
{
    /// <summary>
    /// DataGridDataLoader manages on-demand loading of data into an Infragistics DataGrid.
    /// It handles loading data in chunks, synchronizing multiple associated grids,
    /// and managing the DataGrid's data source and scroll behavior.
    /// </summary>
    public class DataGridDataLoader
    {
        // ---
        public DataGridDataLoader(PRIVARA.GlobalEditor.GridOptions editorType, LoadAction loadMethod, LoadCompletedAction loadCompletedMethod, GetPageSizeFunction getPageSizeMethod, IsProductColumnFunction isProductColumnMethod, DataChangedAction dataChangedMethod, HasAddRowFunction hasAddRow)
        {
            EditorType = editorType;
            _loadData = loadMethod;
            _onDataLoaded = loadCompletedMethod;
            _getPageSize = getPageSizeMethod;
            _isProductColumn = isProductColumnMethod;
            _onDataChanged = dataChangedMethod;
            _hasAddRow = hasAddRow;
        }

        /// <summary>
        /// Loads data into the associated data grids. When clearData is set, loaded data is reset and loading starts with the first set.
        /// </summary>
        public void LoadData(bool clearData, DataPresenterBase? dataGrid = null, bool clearStatusCache = true)
        {
            // The status cache is cleared by default; pass false to keep statuses across a reload.
            if (clearStatusCache) CachedRowStatusItems.Clear();

            // Only the first associated data grid is allowed to clear the data
            if (clearData && dataGrid != null && AssociativeDataGrids.Any() && AssociativeDataGrids.First() != dataGrid)
                clearData = false;

            AddDataGrid(dataGrid);
            if (clearData)
            {
                Clear();
                LoadedData = null;
                LoadState = DataState.LoadFirstSet;
            }
            else
                _dataGridRowCount = dataGrid == null ? 0 : dataGrid.Records.Count;

            BuildDataTable();
        }

        /// <summary>
        /// Reapplies cached row statuses to the model rows of the monthly editor.
        /// </summary>
        public void UpdateCachedRowStatusItems()
        {
            // Only the monthly editor keeps cached statuses; other editor types leave the cache
            // unused.
            if (EditorType != PRIVARA.GlobalEditor.GridOptions.MonthlyHist || !CachedRowStatusItems.Any() || ModelData == null) return;

            var statusColumns = GetStatusRows();
            if (statusColumns == null || !statusColumns.Any()) return;

            // The old LoadingData value is restored so a load already in progress keeps its flag,
            // and these writes are not seen as user edits or stored again.
            var loadingData = LoadingData;
            LoadingData = true;
            try
            {
                foreach (var item in CachedRowStatusItems)
                {
                    var rowIndex = CurrentCaseClass.CurrentCaseClassInstance.DoesMonthlyDateExist(item.Key);
                    // Index 0 is skipped along with indexes outside the model rows.
                    if (rowIndex <= 0 || rowIndex >= ModelData.Rows.Count) continue;

                    foreach (var columnIndex in statusColumns)
                    {
                        // Only positive integer statuses are written, and only at column indexes
                        // present in both the cached array and the model row.
                        if (columnIndex < item.Value.Length && columnIndex < ModelData.Rows[rowIndex].ItemArray.Length && item.Value[columnIndex] is int status && status > 0)
                            ModelData.Rows[rowIndex].SetField(columnIndex, status);
                    }
                }
            }
            finally
            {
                LoadingData = loadingData;
            }
        }

        // Returns the indices of all status columns in the model data
        private List<int>? GetStatusRows()
        {
            if (ModelData == null) return null;

            var result = new List<int>();
            for (var i = 0; i < ModelData.Columns.Count; i++)
                if (ModelData.Columns[i].ColumnName.Contains("Status"))
                    result.Add(i);
            return result;
        }

        // A delegate for the method that loads data
        public delegate DataTable LoadAction(int loadCount, out int totalCount, bool forceReload);

        // A delegate for the method that's called after data is loaded. This allows subscribers to 
        // sync cached items (e.g. ModelHeader/AllProdMode/ModelProduct/PctPeakHead) after the grid 
        // view has been refreshed. State is the state we finished (might be FirstSetLoaded or AllDataLoaded).
        public delegate void LoadCompletedAction(DataState state);

        // A delegate for the method that returns the page size
        public delegate int GetPageSizeFunction();

        // A delegate for the method that checks whether the data is a DataColumn that changes the Product Values.
        // DataGrid states: 1) No data set and no data grid, 2) First set loaded (up to page size, page size can be changed whenever data grid updates), 3) All data loaded
        public delegate bool IsProductColumnFunction(string columnName);

        // A delegate for the method that is called when the data table is modified. It might be called with empty or nulled data table.
        public delegate void DataChangedAction(DataColumnChangeEventArgs args, bool validateBeforeChanged);

        // A delegate for the method that returns whether the data grid has an add new row
        public delegate bool HasAddRowFunction();

        public enum DataState
        {
            NoDataLoaded = 0,
            LoadFirstSet,
            FirstSetLoaded,
            AllDataLoaded
        }

        // Each editor might have different requirements that loading algorithms (e.g. sync data between different grids) must have consideration to.
        public PRIVARA.GlobalEditor.GridOptions EditorType { get; }

        // Load state refers to initial load or all loaded - we load data in blocks; initial block must be filled in as fast as possible (e.g. avoid wait cursors during sharing), whereas subsequent blocks 
        // might take longer and be less synchronized.
        public DataState LoadState { get; private set; } = DataState.NoDataLoaded;

        /// <summary>
        /// LoadingData returns true if we're loading new data into the data table. This allows data table changed events to distinguish between user-initiated changes and data loading.
        /// </summary>
        public bool LoadingData { get; private set; } = false;

        // Provide a read-only access to the total # of records in the model tree
        public int TotalModelDataRowCount
        {
            get
            {
                if (ModelData != null)
                {
                    // The largest row count seen is kept, so a smaller filtered table never lowers
                    // the total.
                    int cnt = ModelData.Rows.Count;      // this is actual table size as reported by DB, we cache it to store real value not the filtered size
                    if (_totalCount < cnt) _totalCount = cnt;
                }
                return _totalCount;
            }
        }

        // CachedRowStatusItems are items which were validated but model for changed dates hasn't been loaded yet. Until the user visits those months, they can be validated multiple times,
        // which is potentially a lengthy process. In our case, we cache statuses so we can reapply them to the loaded rows when user visits. In case of our monthly editor, those rows
        // come as LoadMore in even months: e.g. Aug 2019(.), Oct 2019 (.), Dec 2019 (.), Feb (.), etc. - this can really save lots of validation time.
        public Dictionary<DateTime, object[]> CachedRowStatusItems { get; } = new();

        private int GetCopiedDataCount()
        {
            // Computes # of records in loaded table, excludes the add new row
            if (LoadedData != null)
            {
                int cnt = LoadedData.Rows.Count;
                if (_hasAddRow()) cnt--;
                // The copied count only ever goes up here; Clear is the only place that resets it
                // to zero.
                if (_copiedSetCount < cnt) _copiedSetCount = cnt;
            }

            return _copiedSetCount;
        }

        public void AddDataGrid(DataPresenterBase dataGrid)
        {
            if (dataGrid == null || AssociativeDataGrids.Any(p => p == dataGrid)) return;
            AssociativeDataGrids.Add(dataGrid);
        }

        public void RemoveDataGrid(DataPresenterBase dataGrid)
        {
            AssociativeDataGrids.Remove(dataGrid);
            // Handlers are detached only when scroll loading is on; when it is off they are
            // already detached.
            if (_scrollEventsAttached) UpdateScrollEvents(dataGrid, false);
        }

        // Associative data grids are other Infragistics data grids (with data same as in LoadedData) managed by this loader. We'll usually have more than one data presenter bound to the same data 
        // source (e.g. FP-capable DSM Input and FPCE Editor).
        public List<DataPresenterBase> AssociativeDataGrids { get; } = new();

        // Provides access to the loaded DataTable.
        public DataTable? LoadedData
        {
            get { return _loadedData; }
            set
            {
                // Assigning the same table does nothing, so its handlers are never attached twice.
                if (_loadedData == value) return;
                if (_loadedData != null)
                {
                    _loadedData.ColumnChanging -= OnLoadedDataColumnChanging;
                    _loadedData.ColumnChanged -= OnLoadedDataColumnChanged;
                }

                _loadedData = value;
                if (_loadedData != null)
                {
                    _loadedData.ColumnChanging += OnLoadedDataColumnChanging;
                    _loadedData.ColumnChanged += OnLoadedDataColumnChanged;
                }

                UpdateDataGridDataSource();
            }
        }

        // Updates the DataSource property of all associated Infragistics DataPresenters to the LoadedData DataTable.
        private void UpdateDataGridDataSource()
        {
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            // Binding must run on the UI thread; on any other thread the grids keep their old
            // binding.
            if (Thread.CurrentThread != dispatcher?.Thread) return;       // Must be in Main dispatcher to do the binding

            foreach (var dataGrid in AssociativeDataGrids)
            {
                if (dataGrid != null)
                    try
                    {
                        if (LoadedData == null)
                            BindingOperations.ClearBinding(dataGrid, DataPresenterBase.DataSourceProperty);
                        else
                            dataGrid.SetBinding(DataPresenterBase.DataSourceProperty, new Binding("LoadedData") { Source = this });
                    }
                    catch (Exception x)
                    {
                        LogCl.Instance.GuiLogError(x);
                    }
            }
        }

        // Get dynamic # of loaded rows in the LoadedData table; exclude the add new row (to mimic the same count as HasAddRow)
        public int LoadedDataCount
        {
            get
            {
                var loadedData = LoadedData;
                if (loadedData == null) return 0;
                var cnt = loadedData.Rows.Count;
                if (_hasAddRow()) cnt -= 1;
                return cnt;
            }
        }

        public DataTable? ModelData
        {
            get { return _modelData; }
            set
            {
                // Handlers move to the new table so changes to an old model table stop reaching
                // the loaded data.
                if (_modelData != null) _modelData.ColumnChanged -= OnModelDataChanged;
                _modelData = value;
                if (_modelData != null) _modelData.ColumnChanged += OnModelDataChanged;
            }
        }

        // Get dynamic # of model rows 
        public int ModelDataCount
        {
            get
            {
                if (ModelData == null) return 0;
                return ModelData.Rows.Count;
            }
        }

        // Sets the scroll offset for all associated data grids. Passing something less than 0 will scroll data grid to bottom.
        public int ScrollOffset
        {
            set
            {
                foreach (var dataGrid in AssociativeDataGrids)
                    SetScrollOffset(dataGrid, value);
            }
        }

        /// <summary>
        /// Gets or sets a list of current scroll offsets for all associated data grids. Assigning a list of offsets corresponding to each grid allows persisting offsets across different model date sets.
        /// </summary>
        public List<int> ScrollOffsets
        {
            get
            {
                var result = new List<int>();
                foreach (var dataGrid in AssociativeDataGrids)
                    result.Add(GetScrollOffset(dataGrid));
                return result;
            }
            set
            {
                if (value == null) return;
                for (int i = 0; i < AssociativeDataGrids.Count; i++)
                {
                    // Extra grids with no matching offset are left where they are.
                    if (i >= value.Count)
                        break;

                    SetScrollOffset(AssociativeDataGrids[i], value[i]);
                }
            }
        }

        /// <summary>
        /// Gets the current scroll offset of dataGrid.
        /// </summary>
        /// <returns>The vertical scroll offset of the specified data grid.</returns>
        public int GetScrollOffset(DataPresenterBase dataGrid)
        {
            if (dataGrid == null || dataGrid.ScrollInfo == null || dataGrid.ScrollInfo.ScrollOwner == null) return 0;
            return (int)dataGrid.ScrollInfo.VerticalOffset;
        }

        /// <summary>
        /// Sets the scroll offset for dataGrid. Passing a negative value will scroll to the bottom.
        /// </summary>
        public void SetScrollOffset(DataPresenterBase dataGrid, int newOffset)
        {
            if (dataGrid == null || dataGrid.ScrollInfo == null || dataGrid.ScrollInfo.ScrollOwner == null)
                return;
            if (newOffset < 0)
            {
                // newOffset < 0 means scroll to the bottom
                dataGrid.ScrollInfo.ScrollOwner.ScrollToBottom();
            }
            else
            {
                // rows not yet present in the grid are skipped
                var rowIndex = AdjustRowIndex(newOffset, dataGrid.Records.Count);
                if (rowIndex >= 0) dataGrid.ScrollInfo.SetVerticalOffset(rowIndex);
            }
        }

        /// <summary>
        /// Gets the number of records to load based on the current page size or state.
        /// </summary>
        private int GetLoadCount
        {
            get
            {
                // The page size is never taken below 100, even when the callback returns zero or a
                // negative value.
                var pageSize = Math.Max(100, _getPageSize());
                
                // A pending row selection needs all rows up to that row
                if (_loadRowIndex >= 0 && _loadRowIndex < _totalCount - _copiedSetCount)
                {
                    // How many records are not copied yet
                    var loadedCount = _totalCount - _copiedSetCount;

                    if (_loadRowIndex < loadedCount)
                        return Math.Max(pageSize, loadedCount - _loadRowIndex);
                }

                // After the first block, later blocks grow with the table: a sixteenth of the
                // total, no less than the page size and no more than 1600. Example: 8000 rows with
                // page size 100 gives 500 per load; 40000 rows gives 1600.
                if (LoadState == DataState.FirstSetLoaded && _totalCount > pageSize)
                    return Math.Max(pageSize, Math.Min(1600, _totalCount / 16));
                return pageSize;
            }
        }

        /// <summary>
        /// Determines whether existing DataGrid records should be reused. This can prevent grid from jumping to beginning.
        /// </summary>
        private bool ReuseDataGridRecords
        {
            get
            {
                // Reuse happens only when the grid already shows exactly the full model row count,
                // so rows can be written in place.
                return _dataGridRowCount > 0 && _dataGridRowCount == TotalModelDataRowCount;
            }
        }

        private void BuildDataTable()
        {
            //  If LoadState is LoadFirstSet, a new initial subset is loaded from the loader function. Resulting model data is used to initialize LoadedData.
            //  If LoadState is FirstSetLoaded, the next subset of model rows is prepended to LoadedData.

            object? loadedRows = null;      // loaded rows * not table *; rows can't be inserted until after the model data is changed and correct index is locked
            DataState currentState;

            try
            {
                MouseManager.SetCursor(true);
                
                LoadingData = true;
                // A forced reload is requested only for the first block; later calls ask the
                // loader for more rows of the same data. The out parameter overwrites the total
                // count on every call.
                ModelData = _loadData(GetLoadCount, out _totalCount, LoadState == DataState.LoadFirstSet);
                if (ModelData == null)
                {
                    LoadingData = false;
                    MouseManager.SetCursor(false);
                    return;
                }

                // The first GetCopiedDataCount-sized part of the model rows is what is new here,
                // because the model table is loaded with the oldest rows first and the copied rows
                // sit at its end.
                if (ReuseDataGridRecords || LoadState == DataState.FirstSetLoaded)
                {
                    var copyCount = ModelDataCount;
                    // When the model holds no more rows than are already copied, nothing is staged
                    // and the method ends without calling the completed callback.
                    if (copyCount > _copiedSetCount)
                    {
                        // This is a case where we don't have to recreate view, only copy ItemArray for non-existing records of ModelData
                        var newRowCount = copyCount - _copiedSetCount;
                        var list = new List<object[]>(newRowCount);
                        for (int i = 0; i < newRowCount; i++)
                            list.Add((object[])ModelData.Rows[i].ItemArray.Clone());

                        loadedRows = list;      // Load it only after model data is changed
                    }
                }
                else if (LoadState == DataState.LoadFirstSet)
                {
                    // Copy() takes both schema and rows, so LoadedData becomes its own table,
                    // separate from ModelData.
                    loadedRows = ModelData.Copy();          // just copy whatever rows are available
                }
            }
            catch (Exception x)
            {
                // This one exception is dropped without logging; any failure clears ModelData and
                // the total count, so the next step either returns early or clears the loader.
                if (x.Message != "An entry with the same key already exists.") LogCl.Instance.GuiLogError(x);       // SkipNavSteps in grid editor with no child CIF leads here
                ModelData = null;
                _totalCount = 0;
            }

            if (loadedRows == null)
            {
                LoadingData = false;
                MouseManager.SetCursor(false);
                return; // NB: we just failed to load more of the data (e.g. data unchanged, up to date); there's nothing to do
            }

            // Cache LoadState now; we'll use it to calculate _copySetCount. LoadState might change to AllDataLoaded in InitializeDataSource or LoadNextDataSet methods, but we need its 
            // original value to calc copy count properly.
            currentState = LoadState;
            try
            {
                if (ModelData == null)
                {
                    Clear();
                    // Clear is called from inside the try, so the finally below still reports the
                    // captured state.
                    return;
                }

                switch (LoadState)
                {
                    case DataState.LoadFirstSet:
                        if (ReuseDataGridRecords)
                        {
                            // We don't have to assign new model data (e.g. avoid resorting); reuse existing data records. AssignNewModelData is done when we just refreshed ModelData either in main PHD data grid
                            // (filter-based) or in Incrementals grid (regeneration - rows order might have change in that case too)
                            if (!InitializeExistingRecords(loadedRows))
                            {
                                Clear();
                                return;
                            }
                        }
                        else
                        {
                            // This is a new ModelData (i.e. a new ComponentList or different Incrementals Bin) and we have to redo the rows and data table
                            if (!InitializeDataSource(loadedRows))
                            {
                                Clear();
                                return;
                            }
                        }
                        break;
                    case DataState.FirstSetLoaded:
                        LoadNextDataSet(loadedRows);
                        break;
                }

                // A pending row from SelectRow is selected only once rows are in place, and it is
                // reset first so it cannot trigger again.
                if (_loadRowIndex >= 0)
                {
                    var rowIndex = _loadRowIndex;
                    _loadRowIndex = -1;
                    SelectAndScrollToRow(rowIndex);
                }

                // Scroll loading stays on only while some model rows have not been copied; once
                // all are copied it is turned off so scrolling to the top does nothing more.
                if (_totalCount > _copiedSetCount)              // ModelData has already been built above - we just need to keep looking from it and copying rows as we scroll
                {
                    LoadState = DataState.FirstSetLoaded;       // we need this flag because at this point loaded count will be page size and so equal to LoadedData.Rows.Count
                    ScrollEvents = true;
                }
                else
                {
                    LoadState = DataState.AllDataLoaded;
                    ScrollEvents = false;
                }

            }
            catch (Exception x)
            {
                LogCl.Instance.GuiLogError(x);
            }
            finally
            {
                LoadingData = false;
                MouseManager.SetCursor(false);
                // The callback runs in finally, so subscribers are told even when the second stage
                // throws, but not when the method returned early above.
                _onDataLoaded(currentState);
            }
        }

        // InitializeDataSource creates LoadedDataTable from the specified data (of the type DataTable)
        private bool InitializeDataSource(object? data)
        {
            if (data is DataTable dataTable)
            {
                LoadedData = dataTable;
                _copiedSetCount = dataTable.Rows.Count;
                return true;
            }
            return false;
        }

        // InitializeExistingRecords assigns item rows to existing LoadedData records based on _copiedSetCount and _dataGridRowCount offsets (# of records in data grid)
        private bool InitializeExistingRecords(object? data)
        {
            var dataTable = LoadedData;
            if (!(data is List<object[]> loadedRows) || dataTable == null) return false;

            // If we've loaded more of the records (up to page size count), data grid view will have more records than ModelData.Rows.Count; we can reuse existing 
            // records by just replacing their ItemArray, which is faster and provides better user experience
            var rowNum = _dataGridRowCount - 1;
            var copiedNum = loadedRows.Count - 1;
            while (copiedNum >= 0 && rowNum >= 0)
            {
                dataTable.Rows[rowNum--].ItemArray = loadedRows[copiedNum];
                _copiedSetCount++;
                copiedNum--;
            }

            // Leftover records above the written rows belong to an earlier, larger data set; they
            // are disabled, not removed, so the grid keeps its record count and scroll position.
            // LoadNextDataSet enables them again when their rows arrive.
            while (rowNum >= 0)
            {
                foreach (var dataGrid in AssociativeDataGrids)
                    dataGrid.Records[rowNum].IsEnabled = false;        // extra/stale records off screen from previous Associative bins get disabled by index
                rowNum--;
            }

            return true;
        }

        // Next set of data (e.g. more historical data, previous bins) gets inserted while keeping scroll offset (zero in our case after the load generally)
        private void LoadNextDataSet(object? data)
        {
            var dataTable = LoadedData;
            if (!(data is List<object[]> loadedData) || dataTable == null) return;

            var scrollOffsets = ScrollOffsets;
            var reuseExisting = ReuseDataGridRecords;
            // When records are reused, the rows are written upward from the record just above the
            // copied rows, which sit at the end of the grid records.
            var dataIndex = _dataGridRowCount - _copiedSetCount - 1;     // index where existing rows are in the grid

            // Rows are walked from last to first, so inserting each one at position 0 keeps the
            // model order in the table.
            for (var i = loadedData.Count - 1; i >= 0; i--)
            {
                if (reuseExisting)
                {
                    // A negative index stops writing; the remaining staged rows are dropped.
                    if (dataIndex < 0) break;       // this shouldn't happen but can be invoked by rapid scrolling in QaRecords
                    dataTable.Rows[dataIndex].ItemArray = loadedData[i];        // these rows come from cached, unmodified data so we don't need table change suspension
                    foreach (var dataGrid in AssociativeDataGrids)
                        dataGrid.Records[dataIndex].IsEnabled = true;           // records disabled earlier get re-enabled by index
                    dataIndex--;
                }
                else
                {
                    var drNewRow = dataTable.NewRow();
                    drNewRow.ItemArray = loadedData[i];
                    dataTable.Rows.InsertAt(drNewRow, 0);
                }
            }

            // Avoid jumping up by one row when we add more; scroll > 0 && scroll < 20 will jump to single row up. Usually set in storage so BuildDataTable in called in 
            // constructor - then scroll is 0, so this doesn't hurt, but when we scroll with scroll bar and hit max value, record gets so far from the top that it jumps up 
            // (probably a 3.9.2.14 bug)
            if (TotalModelDataRowCount > _copiedSetCount)
            {
                for (var i = 0; i < scrollOffsets.Count; i++)
                    if (scrollOffsets[i] < 20)
                        scrollOffsets[i] = 20;
            }

            ScrollOffsets = scrollOffsets;
            // The copied count is raised only after the loop, using the list size, even when the
            // reuse branch stopped early.
            _copiedSetCount += loadedData.Count;
        }

        // Clear() resets all resources and data before unloading it; we don't want to use "table = null or dispose" because BuildDataTable generally reassigns new values 
        // so we have all references destroyed first
        public void Clear()
        {
            // LoadedData and the bound grids are kept, so the view stays until the next load
            // replaces the table.
            LoadState = DataState.NoDataLoaded;
            _copiedSetCount = 0;
            ModelData = null;
            _totalCount = 0;
            _dataGridRowCount = 0;
            ScrollEvents = false;
            _loadRowIndex = -1;
        }

        // Adding or removing ScrollEvents fires scroll loading as soon as events are attached, which can lead to performance hit
        private bool ScrollEvents
        {
            set
            {
                if (value == _scrollEventsAttached) return;
                _scrollEventsAttached = value;
                foreach (var dataGrid in AssociativeDataGrids)
                    UpdateScrollEvents(dataGrid, _scrollEventsAttached);
            }
        }

        private void UpdateScrollEvents(DataPresenterBase? dataGrid, bool attach)
        {
            if (dataGrid == null || dataGrid.ScrollInfo == null || dataGrid.ScrollInfo.ScrollOwner == null) return;
            if (attach)
                dataGrid.ScrollInfo.ScrollOwner.ScrollChanged += OnDataScrollChanged;
            else
                dataGrid.ScrollInfo.ScrollOwner.ScrollChanged -= OnDataScrollChanged;
        }

        // Handle grid scroll events; we'll load the next data set if we scrolled to the top and we have unloaded data left
        private void OnDataScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // BuildDataTable changes the scroll position, and the changes it raises must not start
            // a second, nested load.
            if (_dataScrolling) return;     // block recursion during BuildDataTable operations
            if (LoadState == DataState.FirstSetLoaded && e.VerticalChange < 0)
            {
                // (ScrollChangedEventArgs.VerticalChange.CompareTo(0)) < 0: VerticalChange is Negative when scrolling up
                // Added to prevent adding new data set when scrolled down to around halfway up the first loaded data set.
                double loadCount = GetLoadCount / (float)2;             // float/double doesn't matter

                // When user scrolled beyond the top of a loaded data set (see Load above)
                if (e.VerticalOffset < loadCount)
                {
                    // Raise flags while loading the next data set. Scroll events interfere with data loading sometimes. I.e. when ScrollToBottom in 
                    // another grid, XamDataGrid resets its scroll offset without raising a events, which we use to load more data → leads to exception in 
                    // LoadfAssociatedRows. Since we deal with loading more data already, we remove scroll changed events and re-add them afterwards.
                    try
                    {
                        _dataScrolling = true;
                        ScrollEvents = false;

                        BuildDataTable();

                        //   If we are not done loading, and the data grid's current vertical offset is zero but the control has
                        //   more data available to scroll to, then scroll down a bit.
                        if (LoadState != DataState.AllDataLoaded && e.VerticalOffset <= 0 && sender is ScrollViewer scrollViewer)
                            scrollViewer.ScrollToVerticalOffset(8); // Scroll down by a constant amount
                    }
                    finally
                    {
                        if (LoadState == DataState.FirstSetLoaded) ScrollEvents = true;
                        _dataScrolling = false;
                    }
                }
            }
        }

        // Handlers for table column changing/changed events
        private void OnLoadedDataColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            // LoadingData is on while the loader writes rows, so only user edits reach the change
            // callback.
            if (LoadingData) return;                                            // avoids recursive reaction in SumToEnd scenario
            _onDataChanged(e, false);
        }

        private void OnLoadedDataColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
            if (LoadingData) return;                                            // avoids recursive reaction in SumToEnd scenario
            _onDataChanged(e, true);
        }

        // Syncs loaded data with data model, which might be altered by model data engine (calcd values, hints etc.).
        private void OnModelDataChanged(object sender, DataColumnChangeEventArgs e)
        {
            if (LoadingData) return;            // we don't to sync changes made to model when we're applying model changes to the loaded data

            // Must update model too when we load more data (otherwise we can't load more) - in ref to Model in Sql data
            var totalModelCount = TotalModelDataRowCount;

            // Handling changed model values: if column is same, simply copy value to loaded data
            // In case we add more rows to the loaded data, default values are lost; those get reset on load up to the point where we reach the default that was changed - ensure those default values in the model before rows are added. 
            if (e.Column == null || ModelData == null || LoadedData == null || !ModelData.Columns.Contains(e.Column.ColumnName) || !LoadedData.Columns.Contains(e.Column.ColumnName))
                return;

            // In the monthly editor, status changes are not copied to the grid; any positive
            // status is stored under the row's date, replacing an earlier entry, and reapplied
            // later by UpdateCachedRowStatusItems.
            if (EditorType == PRIVARA.GlobalEditor.GridOptions.MonthlyHist && e.Column.ColumnName.Contains("Status") && e.ProposedValue is int && e.Row != null)
            {
                if ((int)e.ProposedValue > 0)   // update changes on throttled loading
                {
                    var date = e.Row.GetDate("Date");
                    if (date.HasValue)
                    {
                        // The row's whole ItemArray is stored, so the cached value array lines up
                        // with model column indexes when it is reapplied.
                        if (CachedRowStatusItems.ContainsKey(date.Value)) CachedRowStatusItems[date.Value] = e.Row.ItemArray;
                        else CachedRowStatusItems.Add(date.Value, e.Row.ItemArray);
                    }
                }

                return;
            }

            // Only changes to product columns are synced to the loaded data
            if (_isProductColumn == null || !_isProductColumn(e.Column.ColumnName)) return;

            // HasAddRow means (has addnew and ... - see callers)
            var loadedDataCount = LoadedData.Rows.Count;
            if (_hasAddRow()) loadedDataCount--;

            // Throttling loading means we're out of sync, so we need to reload data table
            if (totalModelCount != loadedDataCount)         // The cache could be loaded after the first set was finished; no syncing necessary since we allow only 1 model editor (not Host) to load data
            {
                LoadData(false);                            // Reasons for model data table changes: our underlying table can be altered by adding/removing rows or by user input (edit of added row)
                return;
            }

            // Model and loaded rows share indexes here, since the row counts matched just above.
            var idx = ModelData.Rows.IndexOf(e.Row);
            if ((idx >= 0) && (idx < loadedDataCount))          // Skip irrelevant, e.g. user input on 'new row'
            {
                var value = e.Row[e.Column.ColumnName];
                var valIsNum = value is double;                     // also accounts for double.NaN
                var valIsNull = value == null || value == DBNull.Value;

                var loadedValue = LoadedData.Rows[idx][e.Column.ColumnName];
                var loadedValIsNum = loadedValue is double;
                var loadedValIsNull = loadedValue == null || loadedValue == DBNull.Value;

                // Two numbers count as different only beyond a 1e-12 tolerance, so tiny rounding
                // gaps do not cause writes that would feed back into the grid.
                var isDifferent = valIsNum && loadedValIsNum && Utils.NumberNotEquals((double)value, (double)loadedValue, 1e-12);        // double comparison tolerance is an issue e.g. 49.8 vs 49.79999
                if (!isDifferent)
                {
                    // A number that replaces an empty cell, or an empty cell that replaces a
                    // number, always counts as a change. Changes between two non-number values are
                    // never copied.
                    if ((valIsNum && loadedValIsNull) || (valIsNull && loadedValIsNum))         // This is when user enters a valid number on DataGrid. We need to update LoadedData
                        isDifferent = true;
                }

                if (isDifferent)
                {
                    // Loaded data change events must be suspended while syncing; NB: Loaded Data might be a different table
                    try
                    {
                        // The write is marked as loading so the loaded table's change handlers do
                        // not send it back as a user edit.
                        LoadingData = true;
                        LoadedData.Rows[idx][e.Column.ColumnName] = value;      // Copies changed model rows to its observable copy
                    }
                    catch (Exception x)
                    {
                        LogCl.Instance.GuiLogError(x);
                    }
                    finally
                    {
                        LoadingData = false;
                    }
                }
            }
        }

        /// <summary>
        /// Scrolls the data grids to the specified row index and selects it.
        /// </summary>
        public bool? SelectRow(int rowIndex, bool selectInDataPresenter = true)
        {
            // Base level sets scroll offset to the row index specified (rapid switch between tables, skipping steps and such)
            var totalCount = TotalModelDataRowCount;
            if (rowIndex < 0 || rowIndex >= totalCount) return null;

            // The row has not been copied into the grid yet; the row is stored, a load is started,
            // and the selection happens inside BuildDataTable.
            if (rowIndex < totalCount - GetCopiedDataCount())
            {
                _loadRowIndex = rowIndex;
                BuildDataTable();
                return false;     // returns false if we need to wait for finishing current inc cycle to actually select the row, like SkipNavSteps
            }

            if (selectInDataPresenter && AssociativeDataGrids.Any())
            {
                SelectAndScrollToRow(rowIndex);
                return true;
            }
            return null;
        }

        /// <summary>
        /// Sets selection to the specified row indices for all XamDataPresenters. This is extremely fast operation (more than 100x than focus on row) since we update SelectedItems collection without need to lookup loaded data.
        /// </summary>
        public void SelectRows(List<int> rowIndices)
        {
            foreach (var dataGrid in AssociativeDataGrids)
                SelectRows(dataGrid, rowIndices);
        }

        /// <summary>
        /// Sets selection to the specified row indices for XamDataPresenters. This is extremely fast operation (more than 100x than focus on row) since we update SelectedItems collection without need to lookup loaded data.
        /// </summary>
        public void SelectRows(DataPresenterBase dataGrid, List<int> rowIndices)
        {
            if (dataGrid == null) return;
            var records = new List<Record>();
            var recordCount = dataGrid.Records.Count;
            for (var i = 0; i < rowIndices.Count; i++)
            {
                // Model indexes are mapped to grid records; rows not yet loaded are skipped
                // without error.
                var index = AdjustRowIndex(rowIndices[i], recordCount);
                if (index >= 0 && index < recordCount)
                    records.Add(dataGrid.Records[index]);
            }

            if (!records.Any()) return;
            dataGrid.SelectedItems.Cells.Clear();
            dataGrid.SelectedItems.Fields.Clear();
            dataGrid.SelectedItems.Records.Clear();
            dataGrid.SelectedItems.Records.AddRange(records.ToArray());
        }

        // AjustRowIndex returns index as is whenever all records are loaded; otherwise it returns shifted index based on the difference between model and view row count. This is 
        // since loading bins lazily doesn't preserve in-memory data grid records but reloads the same initial set.
        private int AdjustRowIndex(int rowIndex, int rowCount)
        {
            var totalCount = TotalModelDataRowCount;
            if (totalCount > rowCount)              // Must have extra rows, they come in chunks of PageSize
            {
                // Example: total 1000 with 300 grid records means model rows 0 to 699 are not
                // shown yet; row 750 maps to record 50 and row 600 returns -1.
                if (rowIndex < (totalCount - rowCount)) return -1;          // Record isn't visible in the collection yet
                rowIndex -= (totalCount - rowCount);                   // # of new records is totalCount - currentCount, and earlier part should be discarded
            }
            return rowIndex;
        }

        ///  Scrolls the DataGrid to the last record in the collection. Call this once after a data set has been initialized or reinitialized.
        public void InitialScrollToLastRow()
        {
            foreach (var dataGrid in AssociativeDataGrids)
            {
                if (dataGrid.Records.Count == 0 || dataGrid.ScrollInfo == null) continue;
                // A grid that is not loaded yet has no layout to scroll, so it is skipped until
                // this is called again.
                if (!((FrameworkElement)dataGrid).IsLoaded) continue;

                var rowIndex = dataGrid.Records.Count - 1;

                SelectAndScrollToRow(dataGrid, rowIndex);
                ScrollToRow(dataGrid as XamDataGrid, rowIndex);
            }
        }

        /// <summary>
        /// Selects and scrolls all data grids to the specified row index. Use when you need to make sure grids are in sync.
        /// </summary>
        public void SelectAndScrollToRow(int rowIndex)
        {
            // Only XamDataGrids get the selected record; other data presenters are skipped
            foreach (var dataGrid in AssociativeDataGrids)
                SelectAndScrollToRow(dataGrid as XamDataGrid, rowIndex);
            ScrollToRow(rowIndex);      // scroll associative grids - they don't change selected index
        }

        /// <summary>
        /// Selects and scrolls a data grid to the specified row index. If row doesn't exist in the grid, it is scrolled to either the first or last row.
        /// </summary>
        public void SelectAndScrollToRow(DataPresenterBase dataGrid, int rowIndex)
        {
            if (dataGrid == null || dataGrid.Records.Count == 0) return;
            // Keep a row index in range
            if (rowIndex < 0) rowIndex = 0;
            // Indexes out of range are clamped to the first or last record, so a grid always gets
            // a selection.
            if (rowIndex >= dataGrid.Records.Count) rowIndex = dataGrid.Records.Count - 1;

            dataGrid.SelectedItems.Cells.Clear();
            dataGrid.SelectedItems.Fields.Clear();
            dataGrid.SelectedItems.Records.Clear();

            // RecordSelection and RecordActivation must be set together, otherwise row doesn't get colored, but remains active
            dataGrid.Records[rowIndex].IsActive = true;
            dataGrid.Records[rowIndex].IsSelected = true;
        }

        /// <summary>
        /// Scrolls the data grid to the specified row index, keeping the current selection.
        /// </summary>
        public void ScrollToRow(int rowIndex)
        {
            foreach (var dataGrid in AssociativeDataGrids)
                ScrollToRow(dataGrid as XamDataGrid, rowIndex); // Null is fine
        }

        /// <summary>
        /// Scrolls the data grid minimally to fit the specified row indices.
        /// </summary>
        public void ScrollToRows(List<int> rowIndices)
        {
            if (rowIndices == null || !rowIndices.Any()) return;

            var rowIndex = 0;
            int? lastRowIndex = null;
            if (rowIndices.Count > 1)
            {
                // We've got a range of indexes; make sure the whole range fits on the screen
                rowIndex = rowIndices.Min();
                lastRowIndex = rowIndices.Max();
            }
            else
                rowIndex = rowIndices.First();

            foreach (var dataGrid in AssociativeDataGrids)
                if (dataGrid.ScrollInfo != null)
                    ScrollToRow(dataGrid as XamDataGrid, rowIndex, lastRowIndex);
        }

        /// <summary>
        /// Ensures both First and Last rows fit on the screen.
        /// </summary>
        public void ScrollToRow(XamDataGrid? dataGrid, int firstRowIndex, int? lastRowIndex = null)
        {
            if (dataGrid == null || dataGrid.ScrollInfo == null || dataGrid.Records.Count == 0) return;
            // A row that is out of range falls back to the last record.
            if (firstRowIndex < 0 || firstRowIndex >= dataGrid.Records.Count) firstRowIndex = dataGrid.Records.Count - 1;

            var oldOffset = dataGrid.ScrollInfo.VerticalOffset;
            var firstRecord = dataGrid.Records[firstRowIndex];
            Utils.ScrollRecordIntoView(dataGrid, firstRecord);

            var newOffset = dataGrid.ScrollInfo.VerticalOffset;
            // Fitting the last row is tried only after the view moved down; the first record is
            // then brought back so it stays visible.
            if (oldOffset < newOffset && lastRowIndex != null && lastRowIndex >= 0 && lastRowIndex < dataGrid.Records.Count)
            {
                var lastRecord = dataGrid.Records[lastRowIndex.Value];
                Utils.ScrollRecordIntoView(dataGrid, lastRecord);
                Utils.ScrollRecordIntoView(dataGrid, firstRecord);      // Make sure first record remains on the screen
            }
            else
            {
                // We want to try and always keep the last record completely on screen so we can see changes to its dependents,
                // examples are eqLife column and techUnitCost row.  They can go off screen & off the bottom of the grid even when they would fit.
                if (oldOffset < newOffset)
                {
                    // The extra 2 rows past the new offset keep the bottom record fully on screen.
                    dataGrid.ScrollInfo.SetVerticalOffset(newOffset + 2);
                }
            }
        }

        /// <summary>
        /// Convert model index to loaded data index
        /// </summary>
        public int GetDataTableRowIndex(int rowIndex)
        {
            var modelCount = ModelDataCount;
            var loadedCount = LoadedDataCount;
            // Example: 120 loaded and 100 model rows shift row 30 to 10. The -1 check is reached
            // only after that shift.
            if (loadedCount > modelCount)
            {
                rowIndex -= (loadedCount - modelCount);
                if (rowIndex >= modelCount) return -1;
            }

            return rowIndex;
        }

        // All handlers must be removed after this call, not dependent on individual forms implementation
        public void Dispose()
        {
            // Setting null detaches the table events and clears every grid binding before the grid
            // list is emptied.
            LoadedData = null;              // detach binding
            AssociativeDataGrids.Clear();
        }

        /// <summary>
        /// Gets the first DataRow corresponding to the topmost visible record in the DataGrid.
        /// </summary>
        /// <returns>The DataRow of the first visible record, or null if the data grid is unavailable or has no visible records.</returns>
        public DataRow? GetFirstVisibleRow(DataPresenterBase dataGrid)
        {
            // This function fetches consistent results even when LoadedData.Rows.Count is > records on grid
            if (dataGrid == null) return null;
            var row = GetScrollOffset(dataGrid);
            if (row < 0 || row >= dataGrid.Records.Count) return null;
            return (dataGrid.Records[row] as DataRecord)?.DataItem is DataRowView dataRowView ? dataRowView.Row : null;
        }

        /// <summary>
        /// Gets a list of DataRows for all currently selected records in the DataGrid.
        /// </summary>
        /// <returns>A list of selected DataRows, or null if no records are selected or the grid data grid.</returns>
        public List<DataRow>? GetSelectedRows(DataPresenterBase dataGrid)
        {
            if (dataGrid == null) return null;
            // A grid with an active but unselected record still returns that record's row.
            if (dataGrid.SelectedItems.Records.Count == 0 && dataGrid.ActiveRecord == null) return null;        // sometimes selection is empty, but active isn't

            var selectedRows = new List<DataRow>();
            foreach (var rec in dataGrid.SelectedItems.Records)
                if (rec is DataRecord dataRecord && dataRecord.DataItem is DataRowView view)
                    selectedRows.Add(view.Row);

            // We can have focus on a record which isn't selected
            if (!selectedRows.Any() && dataGrid.ActiveRecord != null)
                if (dataGrid.ActiveRecord is DataRecord dataRecord && dataRecord.DataItem is DataRowView view)
                    selectedRows.Add(view.Row);

            return selectedRows;
        }
        private DataTable? _loadedData;                 // Get loaded data from LoadData function
        private DataTable? _modelData;

        private readonly LoadAction _loadData;
        private readonly LoadCompletedAction _onDataLoaded;
        private readonly GetPageSizeFunction _getPageSize;
        private readonly DataChangedAction _onDataChanged;
        private readonly IsProductColumnFunction _isProductColumn;
        private readonly HasAddRowFunction _hasAddRow;          // Pass HasAddRow as a function instead of a value

        private int _loadRowIndex = -1;        // LoadRow functionality is lazy loading - it doesn't do anything until direct refresh is called
        private int _totalCount;               // total count of the records; if equal to _dataGridRowsCount, we'll reuse the view instead of recreating it; this is to hold the view in place on additional data loads (e.g. +100),
        private int _dataGridRowCount;         // cached row count of the collection of dataGrid records

        private int _copiedSetCount;           // how many initial, copied rows we have
        private bool _scrollEventsAttached;
        private bool _dataScrolling;            // true while scrolling loads more rows
    }
}
