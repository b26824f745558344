using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Constants;
using PRIVARA.Utilities;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Interfaces;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Extension of the DataGrid that hands paste, new, cut and delete commands
    /// to delegates supplied by the owner.
    /// </summary>
    public class PrivaraDataGrid : DataGrid
    {
        #region Actions
        /// <summary>
        /// Delegates the grid calls to hand its commands to the owning screen; a command whose
        /// delegate is unset does nothing.
        /// </summary>
        public delegate void _pasteDelegate(List<string[]> pValues, int pRow, int pColumn);
        public delegate void _newDelegate();
        public delegate void _deleteDelegate(List<object> selectedObjects);
        public delegate void _cutDelegate(List<object> selectedObjects);
        #endregion

        #region Delegates
        /// <summary>
        /// Method to be called when paste is executed.
        /// </summary>
        public _pasteDelegate PasteDelegate;
        public _newDelegate NewDelegate;
        public _deleteDelegate DeleteDelegate;
        /// <summary>
        /// CutDelegate is typed as _deleteDelegate, not _cutDelegate; both take a list of objects,
        /// so either fits here.
        /// </summary>
        public _deleteDelegate CutDelegate;
        #endregion

        #region Dependency Properties


        public bool ShowFooter
        {
            get { return (bool)GetValue(ShowFooterProperty); }
            set { SetValue(ShowFooterProperty, value); }
        }

        public static readonly DependencyProperty ShowFooterProperty =
            DependencyProperty.Register(
                nameof(ShowFooter),
                typeof(bool), typeof(PrivaraDataGrid),
                new FrameworkPropertyMetadata(false));
        #endregion

        #region Fields

        /// <summary>
        /// The grid neither reads nor writes this dictionary; the owner sets and uses it.
        /// </summary>
        Dictionary<string, bool> _expanded = new Dictionary<string, bool>();

        public Dictionary<string, bool> Expanded
        {
            get { return _expanded; }
            set { _expanded = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The bindings are registered once per class, so every instance routes Paste, New, Delete
        /// and Cut to the static handlers below.
        /// </summary>
        static PrivaraDataGrid()
        {
            CommandManager.RegisterClassCommandBinding(typeof(PrivaraDataGrid),
                new CommandBinding(ApplicationCommands.Paste, OnExecutedPaste, OnCanExecutePaste));

            CommandManager.RegisterClassCommandBinding(typeof(PrivaraDataGrid),
                new CommandBinding(ApplicationCommands.New, OnExecutedNew, OnCanExecuteNew));

            CommandManager.RegisterClassCommandBinding(typeof(PrivaraDataGrid),
                new CommandBinding(ApplicationCommands.Delete, OnExecutedDelete, OnCanExecuteDelete));

            CommandManager.RegisterClassCommandBinding(typeof(PrivaraDataGrid),
                new CommandBinding(ApplicationCommands.Cut, OnExecutedCut, OnCanExecuteCut));

            // The handler is registered on XamDataGrid, not on this class, so it fires for those
            // grids as well; the sender check below makes it ignore any sender that is not a
            // PrivaraDataGrid.
            System.Windows.EventManager.RegisterClassHandler(typeof(XamDataGrid),
                ContextMenuOpeningEvent,
                new ContextMenuEventHandler(OnAssociatedObjectContextMenuOpening));
        }

        private static void OnAssociatedObjectContextMenuOpening(object sender, ContextMenuEventArgs args)
        {
            
            if (!(sender is PrivaraDataGrid)) return;
            ((PrivaraDataGrid)sender).OnAssociatedObjectContextMenuOpening();
        }
        
        private void OnAssociatedObjectContextMenuOpening()
        {
            // Taking focus when the context menu opens means the menu's commands find this grid as
            // their target, and their CanExecute checks see its selection.
            this.Focus();
        }

        /// <summary>
        /// Determines whether the new action can be performed.
        /// </summary>
        /// <returns>Whether or not an item can be added.</returns>
        public bool CanExecuteNewCommand()
        {
            return NewDelegate != null;
        }

        /// <summary>
        /// Performs the new action.
        /// </summary>
        public void ExecuteNewCommand()
        {
            if (!CanExecuteNewCommand()) return;

            NewDelegate();
        }

        /// <summary>
        /// Provides a method for Commands to determine if the new command can execute.
        /// </summary>
        /// <param name="target">Target object.</param>
        /// <param name="args">Event arguments.</param>
        private static void OnCanExecuteNew(object target, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = ((PrivaraDataGrid)target).CanExecuteNewCommand();
            args.Handled = true;
        }

        /// <summary>
        /// Provides a method for Commands to attach to the Executed event of a New command.
        /// </summary>
        /// <param name="target">Target object.</param>
        /// <param name="args">Event arguments.</param>
        protected static void OnExecutedNew(object target, ExecutedRoutedEventArgs args)
        {
            ((PrivaraDataGrid)target).OnExecutedNew(args);
        }

        /// <summary>
        /// Method to be called when a New command is to be executed.
        /// </summary>
        /// <param name="args">Event arguments, may be inspected to determine the source of the new command.</param>
        protected virtual void OnExecutedNew(ExecutedRoutedEventArgs args)
        {
            ExecuteNewCommand();
            args.Handled = true;
        }

        /// <summary>
        /// Determines whether the paste action can be performed.
        /// </summary>
        /// <returns>Whether or not the control can paste from the clipboard.</returns>
        public bool CanPasteFromClipboard()
        {
            // Paste stays disabled unless an owner has supplied a delegate and the clipboard holds
            // text.
            return PasteDelegate != null && Clipboard.ContainsText();
        }

        /// <summary>
        /// Executes pasting from the Clipboard into the DataGrid.
        /// </summary>
        public void PasteFromClipboard()
        {
            // The check is repeated because this method is public and can be called without first
            // asking whether the command can run.
            if (!CanPasteFromClipboard()) return;

            // Can we can get data from here?
            var data = ClipboardHelper.ParseClipboardData();

            // A null parse result means the clipboard text could not be used, so nothing is
            // pasted.
            if (data == null) return;

            #region Paste Position

            // Determine the user's selection (if any) for the paste.

            int rowIndex = 0;
            // The paste anchor is the top-left of the selection: the smallest display index and
            // the smallest item index among the selected cells. For example, cells at (row 3, col
            // 2) and (row 1, col 4) give row 1, col 2.
            int columnIndex = 0;
            var selectedRow = false;
            var selectedColumn = false;

            if (SelectedCells != null)
            {
                foreach (var cell in SelectedCells)
                {
                    if (!selectedColumn)
                    {
                        selectedColumn = true;
                        columnIndex = cell.Column.DisplayIndex;
                    }
                    else if (cell.Column.DisplayIndex < columnIndex)
                    {
                        columnIndex = cell.Column.DisplayIndex;
                    }

                    // Only object[] rows add to the row index; other item types still add to the
                    // column index.
                    if (!(cell.Item is object[])) continue;
                    var row = cell.Item as object[];

                    var theRow = Items.IndexOf(row);
                    // Cells whose item is not in Items are skipped, so they do not count as the
                    // row anchor.
                    if (theRow < 0) continue;

                    if (!selectedRow)
                    {
                        selectedRow = true;
                        rowIndex = theRow;
                    }
                    else if (theRow < rowIndex)
                    {
                        rowIndex = theRow;
                    }
                }
            }

            // With no usable selected row, the current item is used instead; IndexOf returns -1 if
            // that item is missing, and the next check turns that into 0.
            if (!selectedRow && CurrentItem != null)
            {
                rowIndex = Items.IndexOf(CurrentItem);
            }

            if (rowIndex < 0)
            {
                rowIndex = 0;
            }

            if (!selectedColumn)
            {
                // In FullRow selection, or at display index 0, the paste starts at column 0;
                // otherwise it starts at the current column.
                columnIndex = SelectionUnit != DataGridSelectionUnit.FullRow && CurrentColumn != null && CurrentColumn.DisplayIndex > 0
                    ? CurrentColumn.DisplayIndex
                    : 0;
            }

            #endregion

            // Paste the values beginning at the rowIndex, columnIndex
            // position of the top-left of the selection.
            PasteDelegate(data, rowIndex, columnIndex);
        }

        /// <summary>
        /// Provides a method for Commands to determine if the Paste command can execute.
        /// </summary>
        /// <param name="target">Object on which to execute.</param>
        /// <param name="args">Event arguments.</param>
        private static void OnCanExecutePaste(object target, CanExecuteRoutedEventArgs args)
        {
            ((PrivaraDataGrid)target).OnCanExecutePaste(args);
        }

        /// <summary>
        /// Provides a method for derived classes to check if they can execute.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        protected virtual void OnCanExecutePaste(CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = CanPasteFromClipboard();
            args.Handled = true;
        }

        /// <summary>
        /// Provides a method for Commands to attach to the Executed event of a Paste command.
        /// </summary>
        /// <param name="target">Object on which to execute.</param>
        /// <param name="args">Event arguments.</param>
        private static void OnExecutedPaste(object target, ExecutedRoutedEventArgs args)
        {
            ((PrivaraDataGrid)target).OnExecutedPaste(args);
        }

        /// <summary>
        /// Method to be called when a Paste command is to be executed.
        /// </summary>
        /// <param name="args">Event arguments, may be inspected to determine the source of the paste event.</param>
        protected virtual void OnExecutedPaste(ExecutedRoutedEventArgs args)
        {
            PasteFromClipboard();
        }

        private static void OnCanExecuteCut(object target, CanExecuteRoutedEventArgs args)
        {
            ((PrivaraDataGrid)target).OnCanExecuteCut(args);
        }
        
        protected void OnCanExecuteCut(CanExecuteRoutedEventArgs e)
        {
            // Cut is enabled only when the grid has items and at least one cell is selected,
            // whether or not CutDelegate is set.
            e.CanExecute = HasItems && SelectedCells != null && SelectedCells.Any();
            e.Handled = true;
        }

        private static void OnExecutedCut(object target, ExecutedRoutedEventArgs args)
        {
            // The selection is copied to the clipboard first, so it is still there after the owner
            // removes the rows.
            ApplicationCommands.Copy.Execute(null, (PrivaraDataGrid)target);
            ((PrivaraDataGrid)target).OnExecutedCut(args);
        }

        protected void OnExecutedCut(ExecutedRoutedEventArgs args)
        {
            if (SelectedCells != null && CutDelegate != null)
            {
                List<object> selectedObjects = new List<object>();

                foreach (var cell in SelectedCells)
                {
                    if (cell.Item is object[])
                    {
                        var row = cell.Item as object[];
                        // Cut passes the ProductionDay of the first product in each row, not the
                        // product itself. With several cells in one row, that day is added once
                        // for each cell.
                        var obj = row.FirstOrDefault(x => x is IPrivaraDataGridProduct) as IPrivaraDataGridProduct;
                        if (obj != null) selectedObjects.Add(obj.ProductionDay);
                    }

                    if (cell.Item is MatrixDetail)
                    {
                        // A MatrixDetail is read through its Objects array, in the same way as a
                        // plain row.
                        var obj = ((object[])(cell.Item as MatrixDetail).Objects).FirstOrDefault(x => x is IPrivaraDataGridProduct) as IPrivaraDataGridProduct;
                        if (obj != null) selectedObjects.Add(obj.ProductionDay);
                    }
                }

                CutDelegate(selectedObjects);
            }
        }

        private static void OnCanExecuteDelete(object target, CanExecuteRoutedEventArgs args)
        {
            ((PrivaraDataGrid)target).OnCanExecuteDelete(args);

        }

        protected override void OnCanExecuteDelete(CanExecuteRoutedEventArgs e)
        {
            // Delete is always enabled; whether anything happens is decided in OnExecutedDelete.
            e.CanExecute = true;
            e.Handled = true;
        }

        private static void OnExecutedDelete(object target, ExecutedRoutedEventArgs args)
        {
            ((PrivaraDataGrid)target).OnExecutedDelete(args);
        }

        protected override void OnExecutedDelete(ExecutedRoutedEventArgs args)
        {
            if (DeleteDelegate == null) return;
            if (SelectedCells != null)
            {
                List<object> selectedObjects = new List<object>();

                foreach (var cell in SelectedCells)
                {
                    var index = cell.Column.DisplayIndex;

                    if (cell.Item is object[])
                    {
                        var row = cell.Item as object[];
                        // For object[] rows, the cell's display index picks the product directly
                        // in the row array.
                        if (index >= 0 && index < row.Count() && row[index] is IPrivaraDataGridProduct)
                        {
                            selectedObjects.Add((row[index] as IPrivaraDataGridProduct));
                        }
                    }
                    else if (cell.Item is MatrixDetail)
                    {
                        var md = cell.Item as MatrixDetail;
                        // For MatrixDetail items, the Objects array is one column behind the
                        // display, so display column 0 maps to no object and display column 2 maps
                        // to Objects[1].
                        if (index - 1 >= 0)
                        {
                            var obj = ((object[])md.Objects)[index - 1] as IPrivaraDataGridProduct;
                            if (obj != null)
                            {
                                selectedObjects.Add(obj);
                            }
                        }
                    }
                }

                // The delegate is not called when no selected cell maps to a product.
                if (selectedObjects.Any())
                {
                    DeleteDelegate(selectedObjects);
                }
            }
        }

        public static DataGridCell LastKeyEditCell { get; set; }

        protected override void OnPreparingCellForEdit(DataGridPreparingCellForEditEventArgs e)
        {
            // The cell is cleared on every edit and set again only when typing started the edit,
            // so it never points at a cell left over from an earlier edit.
            LastKeyEditCell = null;
            base.OnPreparingCellForEdit(e);
            if (e.EditingEventArgs is TextCompositionEventArgs)
            {
                if (e.Row == null) return;
                var cellsPresenter = PHDWinWPFHelper.FindVisualChild<DataGridCellsPresenter>(e.Row);
                if (cellsPresenter == null) return;
                // The cell container is found by display index inside the row's cells presenter;
                // this stays null if no presenter is found.
                LastKeyEditCell = cellsPresenter.ItemContainerGenerator.ContainerFromIndex(e.Column.DisplayIndex) as DataGridCell;
            }
        }

        protected override void OnExecutedCommitEdit(ExecutedRoutedEventArgs e)
        {
            try
            {
                // An exception thrown while committing is logged rather than passed up, so a
                // failed commit does not end the application.
                base.OnExecutedCommitEdit(e);
            }
            catch (Exception exception)
            {
                LogCl.Instance.GuiLogError(exception, subsys: LogSubsysEnum.GUI);
            }
        }

        #endregion
    }
}
