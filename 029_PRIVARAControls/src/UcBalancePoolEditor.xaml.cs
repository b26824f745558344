/*
 * Hosts an editable grid of balance pools and wires its keyboard, expansion and deletion
 * behaviour. Deletion goes through a command to the pool's parent view model. Dispose releases the
 * local event object and grid customisations, and deactivation discards any cell edit in progress.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using PRIVARA.Common;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.EventManager;
using PRIVARA.ViewModels;

namespace PRIVARA.Controls
{
    /// <summary>
    /// Сбалансированные пулы
    /// </summary>
    public partial class UcBalancePoolEditor : IFormBuilderComponent, IDisposableComponent, IPhdComponent
    {
        protected localEventCl LclEvent;

        public ICommand DeleteBalancePoolCommand { get; set; }

        #region comands execute
        /// <summary>
        /// A null item is ignored, and removal is left to the item's parent view model.
        /// </summary>
        private void DeleteBalancePoolExecuted(ModelBalancePoolCl mt)
        {
            if (mt == null) return;
            mt.ParentPoolVm.DeleteBalancePool(mt);
        }
        #endregion

        #region Constructors

        public UcBalancePoolEditor()
        {
            LclEvent = new localEventCl();

            // Made before InitializeComponent so the delete button's binding finds it.
            DeleteBalancePoolCommand = new PRIVARA.Core.DelegateCommand<ModelBalancePoolCl>(DeleteBalancePoolExecuted);

            InitializeComponent();
        }
        public void ExpandAll()
        {
            // Records may be null before the grid is bound, in which case nothing happens.
            PoolList.Records?.ExpandAll(true);
        }
        #endregion

        private bool OnOnlyApplied(object sender, PhdEventArgs<string> ea)
        {
            // Returns true when the grid is missing or empty; otherwise it expands every record
            // and returns false.
            if ((PoolList == null) || (PoolList.Records.Count <= 0)) return true;
            PoolList.Records.ExpandAll(true);
            return false;
        }
        public void Dispose()
        {
            LclEvent.Dispose();
            // The behaviours are detached before the custom cell styles are removed.
            DialogWindow.DetachBehaviors(PoolList);
            DialogWindow.RemoveCustomCellValuePresenterStyles(PoolList);
        }

        public void OnFormDeactivated()
        {
            // Uncommitted cell edits are dropped rather than saved when the form loses activation.
            PoolList.ExecuteCommand(DataPresenterCommands.EndEditModeAndDiscardChanges);
        }

        /// <summary>
        /// Переопределяемся на общую клавишу-команду.
        /// В любой случае оставляем рабочей и клавишу "F2"
        /// </summary>
        private void StatVarListPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var grid = (XamDataGrid)sender;

            if (grid.ActiveCell == null) return;
            // Enter while editing moves to the cell below first, so the next line opens that cell
            // for editing.
            if (e.Key == Key.Return && (grid.ActiveCell.IsInEditMode)) grid.ExecuteCommand(DataPresenterCommands.CellBelow);
            // This runs for every key while a cell is active, not only Enter.
            grid.ExecuteCommand(DataPresenterCommands.StartEditMode);
            // F2 is marked handled so the grid's own F2 handling does not also run.
            if (e.Key == Key.F2) e.Handled = true;
        }
        /// <summary>
        /// Обработка событий уровня Грида
        /// </summary>
        private void grid_InitializeRecord(object sender, InitializeRecordEventArgs e)
        {
            // This toggles rather than sets expansion, so each InitializeRecord call flips that
            // record's state.
            PoolList.ExecuteCommand(DataPresenterCommands.ToggleRecordIsExpanded, e.Record);
        }
    }
}
