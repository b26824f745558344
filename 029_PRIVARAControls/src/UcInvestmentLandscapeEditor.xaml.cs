/*
 * Code-behind for an investment grid editor that connects grid events to keyboard, edit-mode and
 * context-menu behaviour backed by InvestmentLandscapeEditorViewModel. On load it binds the menu
 * items to the editing behaviour or the view model, registers clipboard converters for the label
 * and custom working interest columns, and watches for record resets. Dispose undoes those
 * registrations and clears the data context. The edit-mode start and end handlers work as a pair:
 * they attach and detach a Space-key handler on the custom working interest cell, and show or hide
 * the Cut item. Up and down commands on the category column step the combo selection instead of
 * moving between cells.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;
using PRIVARA.Behaviors;
using PRIVARA.Common;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.Controls
{
	/// <summary>
	/// Interaction logic for UcInvestmentLandscapeEditor.xaml
	/// </summary>
	public partial class UcInvestmentLandscapeEditor : ISearchableFormComponent, IFormBuilderComponent
	{
        #region Constants

        /// <summary>
        /// Field name of the label column, also raised as the changed property name when a pasted
        /// label is applied.
        /// </summary>
        public const string InvestmentLabel = "Label";
        /// <summary>
        /// Field name of the custom working interest column, used to match cells in the edit
        /// handlers and to register its clipboard converter.
        /// </summary>
        public const string CustomWorkingInterestKey = "CustomWorkingInterest";

        #endregion

        #region Constructors

        /// <summary>
        /// The view model is assigned before InitializeComponent, so bindings created from the XAML
        /// already find it as their data context.
        /// </summary>
        public UcInvestmentLandscapeEditor()
		{
			IncrementalLock.SetLockType(this, StaticIncrementalPropertyEnum.Investments);
			DataContext = new InvestmentLandscapeEditorViewModel();
			InitializeComponent();
			SetValue(FiscalFormEx.QualifierTypeIdProperty, 6);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Commits any pending cell edit when the form is deactivated, so a typed but unconfirmed
		/// value is written to its record.
		/// </summary>
		public void OnFormDeactivated()
		{
			InvestmentsGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndCommitRecord);
		}

        public bool ActivateSearch()
        {
            return SearchBox.ActivateSearch();
        }

        /// <summary>
        /// While the active cell is in the category column, Up and Down put the cell in edit mode
        /// and step its combo selection instead of moving to another row.
        /// </summary>
        void OnInvestmentsGridExecutingCommand(object sender, ExecutingCommandEventArgs e)
        {
            var command = e.Command;
            if (command != DataPresenterCommands.CellAbove && command != DataPresenterCommands.CellBelow)
                return;
            var cell = InvestmentsGrid.ActiveCell;
            if (cell == null || cell.Field.Name != "DepreciationInvestmentCatLabel")
                return;
            if (!cell.IsInEditMode)
            {
                InvestmentsGrid.ExecuteCommand(DataPresenterCommands.StartEditMode);
            }
            // Without a presenter or a combo editor the method returns unhandled, and the grid
            // performs its normal move.
            var editor = CellValuePresenter.FromCell(cell);
            if (editor == null)
                return;
            var combo = editor.Editor as XamComboEditor;
            if (combo == null)
                return;
            // The index stays within the item range: at index 0 Up changes nothing, and with 5
            // items Down stops at index 4.
            if (command == DataPresenterCommands.CellAbove && combo.SelectedIndex > 0)
                combo.SelectedIndex--;
            else if (command == DataPresenterCommands.CellBelow && combo.SelectedIndex < combo.ItemsProvider.Items.Count - 1)
                combo.SelectedIndex++;
            // Both flags are set even when the index did not change, so the grid never leaves this
            // column's cell through these commands.
            e.Handled = true;
            e.Cancel = true;
        }

		/// <summary>
		/// Ending and restarting edit mode commits a new category value at once while keeping the
		/// cell editable for further arrow steps.
		/// </summary>
		private void OnCellChanged(object sender, CellChangedEventArgs e)
		{
			if (e.Cell.Field.Name != "DepreciationInvestmentCatLabel")
				return;
			InvestmentsGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndAcceptChanges);
			InvestmentsGrid.ExecuteCommand(DataPresenterCommands.StartEditMode);
		}

        /// <summary>
        /// Cut is shown for every editor except a combo that is not editable.
        /// </summary>
        void OnInvestmentsGridEditModeStarted(object sender, EditModeStartedEventArgs e)
        {
			var forceCanCut = true;
            
			if (e.Editor is XamComboEditor comboEditor)
            {
				if (!comboEditor.IsEditable)
				{
					forceCanCut = false;
                }
            }
			if (forceCanCut)
			{
				CutMenuItem.Visibility = Visibility.Visible;
			}

            if (e.Cell.Field.Name != CustomWorkingInterestKey)
                return;
            var editor = CellValuePresenter.FromCell(e.Cell);
            if (editor == null)
                return;
            // The Space handler exists only during this cell's edit session. The ending handler
            // removes it, so subscriptions do not pile up across sessions.
            editor.PreviewKeyDown += OnCustomWorkingInterestKeyDown;
        }

        /// <summary>
        /// Cut is hidden whenever any edit ends, which balances the show in the start handler.
        /// </summary>
        void OnInvestmentsGridEditModeEnding(object sender, EditModeEndingEventArgs e)
        {
            CutMenuItem.Visibility = Visibility.Collapsed;
            
            if (e.Cell.Field.Name != CustomWorkingInterestKey)
                return;
            var editor = CellValuePresenter.FromCell(e.Cell);
            if (editor == null)
                return;
            editor.PreviewKeyDown -= OnCustomWorkingInterestKeyDown;
        }

		/// <summary>
		/// Space toggles the custom interest flag on the row's investment. When a press switches it
		/// on, the text editor enters edit mode and the key is consumed. When a press switches it
		/// off, the key passes on.
		/// </summary>
		void OnCustomWorkingInterestKeyDown(object sender, KeyEventArgs e)
        {
			if (e.Key != Key.Space)
				return;
            var viewModel = DataContext as InvestmentLandscapeEditorViewModel;
            if (viewModel == null)
                return;
			var editor = sender as CellValuePresenter;
			if (editor == null)
				return;
			var investment = editor.Record.DataItem as CaseInvestmentCl;
			if (investment == null)
				return;
			var input = editor.Editor as TextEditorBase;
			// If custom interest is already on and the input has focus, the press is left to the
			// input instead of switching the flag off.
			if (input == null || (investment.CustomInterestEnabled && input.IsFocusWithin))
				return;
			investment.CustomInterestEnabled = !investment.CustomInterestEnabled;
			if (investment.CustomInterestEnabled)
			{
				input.StartEditMode();
				e.Handled = true;
			}
        }

		/// <summary>
		/// Clipboard items are bound to EditingBehavior, while add and insert items are bound to
		/// the view model. The insert items also receive the grid as their command parameter.
		/// </summary>
		void InitializeContextualMenuItems()
        {
            CutMenuItem.DataContext = EditingBehavior;
            CopyMenuItem.DataContext = EditingBehavior;
            PasteMenuItem.DataContext = EditingBehavior;
            SelectAllMenuItem.DataContext = EditingBehavior;
            AddNewInvestmentMenuItem.DataContext = ViewModel;

            InsertCopiedCellsMenuItem.DataContext = ViewModel;
            InsertCopiedCellsMenuItem.CommandParameter = InvestmentsGrid;

            InsertCopiedCellsAboveMenuItem.DataContext = ViewModel;
            InsertCopiedCellsAboveMenuItem.CommandParameter = InvestmentsGrid;

            InsertCopiedCellsBelowMenuItem.DataContext = ViewModel;
            InsertCopiedCellsBelowMenuItem.CommandParameter = InvestmentsGrid;
        }

        /// <summary>
        /// Reverses InitializeContextualMenuItems item by item and drops the references to the
        /// behaviour, the view model and the grid. It is called from Dispose.
        /// </summary>
        void DeinitializeContextualMenuItems()
        {
            CutMenuItem.DataContext = null;
            CopyMenuItem.DataContext = null;
            PasteMenuItem.DataContext = null;
            SelectAllMenuItem.DataContext = null;
            AddNewInvestmentMenuItem.DataContext = null;

            InsertCopiedCellsMenuItem.DataContext = null;
            InsertCopiedCellsMenuItem.CommandParameter = null;

            InsertCopiedCellsAboveMenuItem.DataContext = null;
            InsertCopiedCellsAboveMenuItem.CommandParameter = null;

            InsertCopiedCellsBelowMenuItem.DataContext = null;
            InsertCopiedCellsBelowMenuItem.CommandParameter = null;
        }

        /// <summary>
        /// If Records is null at load time, resets are not observed, and the insert menu state
        /// updates only on selection changes.
        /// </summary>
        void UcInvestmentLandscapeEditor_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeContextualMenuItems();
            DataGridClipboardHelper.AddCustomCellTypeConverter(InvestmentsGrid, InvestmentLabel, SerializeLabel, DeserializeLabel);
            DataGridClipboardHelper.AddCustomCellTypeConverter(InvestmentsGrid, CustomWorkingInterestKey, SerializeCustomWorkingInterest, DeserializeCustomWorkingInterest);

            if (InvestmentsGrid.Records != null)
            {
                InvestmentsGrid.Records.CollectionChanged += OnDataGridRecordsChanged;
            }
        }

        /// <summary>
        /// Copying a label yields the raw cell value, or null for a null cell.
        /// </summary>
        static object SerializeLabel(Cell cell)
        {
            if (cell == null)
                return null;

            return cell.Value;
        }

        /// <summary>
        /// On paste, a non-string or blank value becomes the default label; for example, "  " gives
        /// "New Investment".
        /// </summary>
        object DeserializeLabel(Cell cell, object newValue)
        {
            if (cell == null || cell.Record == null || !(cell.Record.DataItem is CaseInvestmentCl))
                return null;
            var investment = (CaseInvestmentCl)cell.Record.DataItem;

            string newLabel = null;
            if (newValue is string)
            {
                newLabel = (string)newValue;
            }

            if (string.IsNullOrWhiteSpace(newLabel))
            {
                newLabel = "New Investment";
            }

            // Notification is switched on and the label change is raised before the new label is
            // returned as the cell value.
            investment.IsNotifying = true;
            investment.NotifyOfPropertyChange(InvestmentLabel);

            return newLabel;
        }

        /// <summary>
        /// Copying yields "N/A" when there is no investment row or custom interest is off, and
        /// otherwise the stored interest.
        /// </summary>
        static object SerializeCustomWorkingInterest(Cell cell)
        {
            if (cell == null || cell.Record == null || !(cell.Record.DataItem is CaseInvestmentCl))
                return "N/A";

            var investment = (CaseInvestmentCl)cell.Record.DataItem;

            if (!investment.CustomInterestEnabled)
                return "N/A";

            return investment.CustomWorkingInterest;
        }

        /// <summary>
        /// Paste accepts an int, a double or a string that parses as a double. Anything else,
        /// including an "N/A" from a copy, turns custom interest off and resets the value to 0.
        /// </summary>
        static object DeserializeCustomWorkingInterest(Cell cell, object newValue)
        {
            if (cell == null || cell.Record == null || !(cell.Record.DataItem is CaseInvestmentCl))
                return null;
            var investment = (CaseInvestmentCl)cell.Record.DataItem;

            double? workingInterest = null;
            if (newValue is int)
            {
                workingInterest = (int)newValue;
            }
            else if (newValue is double)
            {
                workingInterest = (double)newValue;
            }
            else
            {
                double temp;
                // Parsing uses the current culture, so the accepted decimal separator depends on
                // the user's settings.
                if (newValue is string && double.TryParse((string)newValue, out temp))
                {
                    workingInterest = temp;
                }
            }

            if (workingInterest.HasValue)
            {
                investment.CustomInterestEnabled = true;
                // The value is limited to 0..1: 1.5 becomes 1, -0.2 becomes 0, and 0.25 is kept.
                investment.CustomWorkingInterest = Math.Min(1, Math.Max(0, workingInterest.Value));
            }
            else
            {
                investment.CustomInterestEnabled = false;
                investment.CustomWorkingInterest = 0;
            }

            investment.IsNotifying = true;
            investment.NotifyOfPropertyChange("LinkDate");

            // The stored, limited value is returned instead of the raw input, so the cell shows
            // what was actually applied.
            return investment.CustomWorkingInterest;
        }

        private void OnDataGridSelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
        {
            UpdateInsertMenuStates();
        }

        /// <summary>
        /// Only a Reset of the records collection refreshes the insert menu; single adds and
        /// removes do not.
        /// </summary>
        private void OnDataGridRecordsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                UpdateInsertMenuStates();
            }
        }

        /// <summary>
        /// With no selected records or cells and no active cell, only the plain insert item is
        /// shown. Otherwise the above and below variants replace it.
        /// </summary>
        private void UpdateInsertMenuStates()
        {
            // Before the control is loaded, the menu items may not be bound yet, so the call does
            // nothing.
            if (!IsLoaded)
            {
                return;
            }
            if (InvestmentsGrid.SelectedItems.Records.Count == 0 && InvestmentsGrid.SelectedItems.Cells.Count == 0 && InvestmentsGrid.ActiveCell == null)
            {
                InsertCopiedCellsMenuItem.Visibility = Visibility.Visible;
                InsertCopiedCellsAboveMenuItem.Visibility = Visibility.Collapsed;
                InsertCopiedCellsBelowMenuItem.Visibility = Visibility.Collapsed;
            }
            else
            {
                InsertCopiedCellsMenuItem.Visibility = Visibility.Collapsed;
                InsertCopiedCellsAboveMenuItem.Visibility = Visibility.Visible;
                InsertCopiedCellsBelowMenuItem.Visibility = Visibility.Visible;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Typed view of DataContext that returns null when the data context is not this view model
        /// type.
        /// </summary>
        public InvestmentLandscapeEditorViewModel ViewModel
		{
			get { return DataContext as InvestmentLandscapeEditorViewModel; }
			set { DataContext = value; }
		}

		/// <summary>
		/// Removes the clipboard converters, the grid behaviours, the records subscription and the
		/// menu bindings, then disposes the investments and clears the data context.
		/// </summary>
		public void Dispose()
		{
            DataGridClipboardHelper.RemoveCustomCellTypeConverters(InvestmentsGrid);
            PRIVARA.Controls.Custom_Controls.DialogWindow.DetachBehaviors(InvestmentsGrid);
			if (InvestmentsGrid.Records != null)
			{
                InvestmentsGrid.Records.CollectionChanged -= OnDataGridRecordsChanged;
			}
            DeinitializeContextualMenuItems();
            // The investments are disposed before DataContext is cleared, while ViewModel can
            // still resolve them.
            ViewModel?.Investments.Dispose();

			DataContext = null;
		}

        /// <summary>
        /// While the grid has no selected item, the item receiving a field layout becomes the
        /// selection, and any exception from that assignment is ignored.
        /// </summary>
        private void InvestmentsGrid_OnAssigningFieldLayoutToItem(object sender, AssigningFieldLayoutToItemEventArgs e)
        {
            if (InvestmentsGrid.SelectedDataItem == null)
            {
                try
                    { InvestmentsGrid.SelectedDataItem = e.Item; } catch { }
            }
        }

        #endregion
    }
}
