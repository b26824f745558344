/*
 * Lets form rows in a data grid be dragged onto the extended dock manager, where each drop opens
 * the form in a new pane. The view passes in the dock manager, the grid and the drag-template
 * element through three commands. Record presenters are made draggable through the static methods,
 * and their drag events all go to the most recently constructed instance. During a drag the
 * handlers pass pointer moves to the dock manager so it can show docking indicators, clear those
 * indicators on cancel or end, and on drop build a FormDragView for the dropped item.
 */
using System;
using System.Windows;
using Infragistics.DragDrop;
using Infragistics.Windows.DataPresenter;
using PRIVARA.ViewModels;

namespace PRIVARA.UiCore.Classes
{
    public class FormDragViewModel : NotifiableDataViewModel
    {
        /// <summary>
        /// Every constructor overwrites this, so the static MakeDraggable wires drag events to
        /// whichever view model was created last.
        /// </summary>
        private static FormDragViewModel _instance;

        private XamDockManagerEx _dockManager;
        private DataTemplate _dragTemplate;
        private DataTemplate _dragCursorTemplate;
        /// <summary>
        /// The item being dragged, stored at drag start so the drag template's root element can
        /// take it as its DataContext.
        /// </summary>
        private object _data;

        private XamDataGrid _dataGrid;

        public FormDragViewModel()
        {
            _instance = this;
            InitializeCommands();
        }

        private void InitializeCommands()
        {
            LoadDockManagerCommand = new RelayCommand<XamDockManagerEx>(OnLoadDockManager);
            LoadDataGridCommand = new RelayCommand<XamDataGrid>(OnLoadDataGrid);
            LoadDragTemplateCommand = new RelayCommand<FrameworkElement>(OnLoadDragTemplate);
        }

        #region [+] LoadDockManagerCommand
        /// <summary>
        /// Gets or sets the LoadDockManagerCommand command.
        /// </summary>
        public System.Windows.Input.ICommand LoadDockManagerCommand { get; set; }

        private void OnLoadDockManager(XamDockManagerEx dockManager)
        {
            if (dockManager == null)
                return;

            _dockManager = dockManager;
            // Resource lookup starts at the dock manager and walks up its element tree; a missing
            // key leaves the cursor template null.
            _dragCursorTemplate = _dockManager.TryFindResource("MoveCursorDataTemplate") as DataTemplate;
        }
        #endregion

        #region [+] LoadDataGridCommand
        /// <summary>
        /// Gets or sets the LoadDataGridCommand command.
        /// </summary>
        public System.Windows.Input.ICommand LoadDataGridCommand { get; set; }

        private void OnLoadDataGrid(XamDataGrid dataGrid)
        {
            if (dataGrid == null)
                return;

            _dataGrid = dataGrid;
            // Looked up through _dockManager, so LoadDockManagerCommand must already have run with
            // a non-null dock manager before this command fires.
            _dragTemplate = _dockManager.TryFindResource("FormDragDataTemplate") as DataTemplate;
        }
        #endregion

        #region [+] LoadDragTemplateCommand
        /// <summary>
        /// Gets or sets the LoadDragTemplateCommand command.
        /// </summary>
        public System.Windows.Input.ICommand LoadDragTemplateCommand { get; set; }

        private void OnLoadDragTemplate(FrameworkElement element)
        {
            if (element == null)
                return;

            // Binds the element to the item captured in OnDraggableItemDragStart, so it relies on
            // that handler having run for the current drag.
            element.DataContext = _data;
        }
        #endregion

        #region [+] AddDragSourceToRecord(DataRecordPresenter recordPresenter)
        public static void AddDragSourceToRecord(DataRecordPresenter recordPresenter)
        {
            if (recordPresenter == null)
                return;

            // A presenter that already has a drag source is left alone, so calling this again
            // never attaches a second source or a second set of handlers.
            if (DragDropManager.GetDragSource(recordPresenter) != null)
                return;

            MakeDraggable(recordPresenter, recordPresenter.DataRecord.DataItem);
        }
        #endregion

        #region [+] MakeDraggable(DependencyObject element, object data)
        public static void MakeDraggable(DependencyObject element, object data)
        {
            var dragSource = new DragSource
            {
                DataObject = data,
                IsDraggable = true
            };

            // Each source's handlers belong to _instance, so a view model must be constructed
            // before any element is made draggable.
            dragSource.Drop += _instance.OnDraggableItemDrop;
            dragSource.DragStart += _instance.OnDraggableItemDragStart;
            dragSource.DragOver += _instance.OnDraggableItemDragOver;
            dragSource.DragCancel += _instance.OnDraggableItemDragCancel;
            dragSource.DragEnd += _instance.OnDraggableItemDragEnd;

            DragDropManager.SetDragSource(element, dragSource);
        }
        #endregion

        #region [+] OnDraggableItemDragStart(object sender, DragDropStartEventArgs e)
        private void OnDraggableItemDragStart(object sender, DragDropStartEventArgs e)
        {
            // The move and copy cursors share one template; both templates come from fields filled
            // by the load commands.
            _data = e.Data;
            e.DragTemplate = _dragTemplate;
            e.MoveCursorTemplate = _instance._dragCursorTemplate;
            e.CopyCursorTemplate = _instance._dragCursorTemplate;
        }
        #endregion

        #region [+] OnDraggableItemDragOver(object sender, DragDropMoveEventArgs e)
        private void OnDraggableItemDragOver(object sender, DragDropMoveEventArgs e)
        {
            // Called on every pointer move, so the indicator window follows the pane currently
            // under the pointer.
            _dockManager.DragWithinDockManager(e);
        }
        #endregion

        #region [+] OnDraggableItemDragCancel(object sender, DragDropEventArgs e)
        private void OnDraggableItemDragCancel(object sender, DragDropEventArgs e)
        {
            // Cancel and end both remove the indicator window and the highlight, so nothing stays
            // on screen once a drag finishes.
            _dockManager.ClearDockIndicators();
        }
        #endregion

        #region [+] OnDraggableItemDragEnd(object sender, DragDropEventArgs e)
        private void OnDraggableItemDragEnd(object sender, DragDropEventArgs e)
        {
            _dockManager.ClearDockIndicators();
        }
        #endregion

        #region [+] OnDraggableItemDrop(object sender, DropEventArgs e)
        private void OnDraggableItemDrop(object sender, DropEventArgs e)
        {
            // Data that is not a ViewFormsCl becomes null here, and CreateDocument then ignores
            // the drop.
            CreateDocument(e.Data as ViewFormsCl, e);
        }
        #endregion

        #region [+] CreateDocument(ViewFormsCl data, DropEventArgs e)
        private void CreateDocument(ViewFormsCl data, DropEventArgs e)
        {
            if (_dockManager == null || data == null)
                return;

            // Each pane is named "NewPane_" plus the current tick count; the discarded out value
            // is the created ContentPane, or null for a floating pane.
            _dockManager.CreateDocumentFromDrag(data.Label, "NewPane_" + DateTime.Now.Ticks.ToString(), new FormDragView { DataContext = data }, e, out _);
        }
        #endregion
    }
}
