using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using Infragistics.Windows.DataPresenter;
using System.Windows.Interactivity;
using PRIVARA.GlobalEditor;
using PRIVARA.ViewModels.GridEditor;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.Behaviors.IGGrid
{
    /// <summary>
    /// Base for grid-editing behaviours: it resolves the view models from the grid's DataContext on
    /// load and forwards record collection changes to subclasses.
    /// </summary>
    public abstract class GridEditBaseBehavior : Behavior<XamDataGrid>
    {
        #region Behavior Events

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Loaded += OnDataGridLoaded;
            AssociatedObject.Unloaded += OnDataGridUnloaded;

            // When attached to a grid that is already loaded, the Loaded event will not fire
            // again, so the load logic runs directly.
            if (AssociatedObject.IsLoaded)
                OnDataGridLoaded();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.Loaded -= OnDataGridLoaded;
            AssociatedObject.Unloaded -= OnDataGridUnloaded;

            if (AssociatedObject.Records != null)
                AssociatedObject.Records.CollectionChanged -= OnDataGridRecordsChanged;
        }

        private void OnDataGridLoaded(object sender, RoutedEventArgs e)
        {
            OnDataGridLoaded();
        }

        /// <summary>
        /// The DataContext is read again on every load, so a grid that is reloaded with a new
        /// DataContext picks up the new view models.
        /// </summary>
        protected virtual void OnDataGridLoaded()
        {
            // Either cast may give null when the DataContext does not implement that interface,
            // and members that depend on it fall back to defaults.
            ViewModel = AssociatedObject.DataContext as IDataGridEditorViewModel;
            BaseViewModel = AssociatedObject.DataContext as IBasicDataGridEditorViewModel;

            // The handler is added on each load and removed on unload, so load and unload must
            // alternate or the handler is attached more than once.
            if (AssociatedObject.Records != null)
                AssociatedObject.Records.CollectionChanged += OnDataGridRecordsChanged;
        }

        private void OnDataGridUnloaded(object sender, RoutedEventArgs e)
        {
            OnDataGridUnloaded();
        }

        protected virtual void OnDataGridUnloaded()
        {
            // AssociatedObject is checked here because unload can still arrive after the behaviour
            // has been detached.
            if (AssociatedObject != null && AssociatedObject.Records != null)
                AssociatedObject.Records.CollectionChanged -= OnDataGridRecordsChanged;

            ViewModel = null;
            BaseViewModel = null;
        }

        private void OnDataGridRecordsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnDataGridRecordsCollectionChanged(e);
        }

        /// <summary>
        /// Does nothing by default. Subclasses override it to react to records being added, removed
        /// or reset.
        /// </summary>
        protected virtual void OnDataGridRecordsCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
        }

        #endregion // Behavior Events

        #region Properties

        public IDataGridEditorViewModel ViewModel { get; protected set; }

        public IBasicDataGridEditorViewModel BaseViewModel { get; protected set; }

        public bool IsReadOnly { get; set; }

        /// <summary>
        /// NotSet is returned while no editor view model is available.
        /// </summary>
        public GridOptions GridEditorType => ViewModel?.GridEditorType ?? GridOptions.None;
        
        /// <summary>
        /// Reads false and ignores writes while no basic view model is available.
        /// </summary>
        public bool MultiCellEditAction
        {
            get => BaseViewModel?.MultiCellEditAction ?? false;
            set
            {
                if (BaseViewModel != null)
                    BaseViewModel.MultiCellEditAction = value;
            }
        }

        #endregion // Properties

        #region Shared Methods

        /// <summary>
        /// Gets the number of visible columns in the grid
        /// </summary>
        protected int GetVisibleColumnCount()
        {
            return GridEditorDataHelper.GetVisibleColumnCount(AssociatedObject);
        }

        /// <summary>
        /// Selects the rows and columns in the grid
        /// </summary>
        /// <param name="rows">Row indexes</param>
        /// <param name="columns">Column indexes</param>
        protected void SelectCells(SortedSet<int> rows, SortedSet<int> columns)
        {
            GridEditorDataHelper.SelectCells(AssociatedObject, rows, columns);
        }

        /// <summary>
        /// Selects the cells in the grid
        /// </summary>
        /// <param name="cells">Cells to select</param>
        protected void SelectCells(Cell[] cells)
        {
            GridEditorDataHelper.SelectCells(AssociatedObject, cells);
        }

        /// <summary>
        /// Selects the rows in the grid
        /// </summary>
        /// <param name="rows">Row indexes</param>
        protected void SelectRecords(SortedSet<int> rows)
        {
            // The final false and true flags passed to the helper are the only difference between
            // the two SelectRecords overloads.
            GridEditorDataHelper.SelectRecords(AssociatedObject, rows, false);
        }

        /// <summary>
        /// Selects the records in the grid
        /// </summary>
        /// <param name="records">Records to select</param>
        protected void SelectRecords(Record[] records)
        {
            GridEditorDataHelper.SelectRecords(AssociatedObject, records, true);
        }

        /// <summary>
        /// Sets the active cell to the first selected cell
        /// </summary>
        protected void SetActiveCell()
        {
            GridEditorDataHelper.SetActiveCell(AssociatedObject);
        }

        /// <summary>
        /// Gets the cell at the provided row and column
        /// </summary>
        /// <param name="rowIndex">The row index of the cell</param>
        /// <param name="columnIndex">The column index of the cell</param>
        protected Cell GetCell(int rowIndex, int columnIndex)
        {
            return GridEditorDataHelper.GetCell(AssociatedObject, rowIndex, columnIndex);
        }

        /// <summary>
        /// Scrolls the grid to the provided row and column index
        /// </summary>
        /// <param name="rowIndex">The row index of the cell</param>
        /// <param name="columnIndex">The column index of the cell</param>
        protected void ShowCell(int rowIndex, int columnIndex)
        {
            GridEditorDataHelper.ShowCell(AssociatedObject, rowIndex, columnIndex);
        }

        #endregion // Shared Methods
    }
}
