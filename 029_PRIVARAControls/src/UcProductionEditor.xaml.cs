using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;
using PRIVARA.Behaviors;
using PRIVARA.Behaviors.IGGrid;
using PRIVARA.Common;
using PRIVARA.Controls.Controls.Production_Editor;
using PRIVARA.Controls.Custom_Controls;
using PRIVARA.EventManager;
using PRIVARA.PHD.EcoEngine;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.ViewModels;
using PRIVARA.ViewModels.Classes;
using Res = PRIVARA.Resources.Properties.UIResources;

namespace PRIVARA.Controls
{
	// The Production Editor manages data for the existing Daily, Monthly, and Test Data user controls.
	// While those controls are separate instances, their Xaml and C# code is identical,
	// and the only difference is which ViewModel Instance they use.
	public partial class UcProductionEditor : ISearchableFormComponent
	{
		#region Private Fields

		/// Status mask bit that marks an analysis update in the ECL event data.
		private const uint EclAnalysisMask = 2;

		/// Events the Production Editor control subscribes to.
		/// These are cached to allow the control to unsubscribe on disposal.
		private Func<object, PhdEventArgs<string>, bool> _onCaseChanged;

		private Func<object, PhdEventArgs<string>, bool> _onCaseSaved;
		private Func<object, PhdEventArgs<string>, bool> _onDailyDataChanged;
		private Func<object, PhdEventArgs<string>, bool> _onTestDataChanged;
		private Func<object, PhdEventArgs<string>, bool> _onMonthlyDataChanged;
		private static Func<object, PhdEventArgs<EcoStatusStruct>, bool> _onEclChanged;

		/// Localized event object this production Editor subscribes to.
		private localEventCl _lclEvent;

		/// Cached case ID value for detecting when the current case has been changed.
		private int _cachedCaseId = -1;

		/// The type enum for this ProductionEditor user control instance.
		private ProductionEditorTypeEnum _editorType;

		/// Whether the control has already been populated with data.
		/// This could change to false if a user un-docks the converter form, closes it, and re-opens it.
		private bool _dataIsLoaded = false;

		/// Saves per-case user settings such as user-specified column widths.
		private ProductionEditorPersistenceProvider _persistenceProvider = null;

		#endregion Private Fields

		#region Constructor

		/// <summary>
		/// In design mode the constructor returns before the editor type is set and before any data
		/// is loaded.
		/// </summary>
		protected UcProductionEditor(ProductionEditorTypeEnum editorType)
		{
			InitializeComponent();

			if (DesignerProperties.GetIsInDesignMode(this))
				return;

			_editorType = editorType;

			// If the control is already in the tree, load now. Otherwise wait for the first Loaded
			// event.
			if (IsLoaded)
				LoadInitialData();
			else
				Loaded += OnProductionEditorLoaded;

			// This will help manage layout of lists containing larger amounts of products, e.g. Test Data.
			ProductsList.ItemTemplate = TryFindResource(editorType == ProductionEditorTypeEnum.Test
																				? "TestProductTemplate"
																				: "QualifiedProductTemplate") as DataTemplate;
		}

		private void OnProductionEditorLoaded(object sender, RoutedEventArgs e)
		{
			// Unhooking first means a later Loaded (for example, after re-docking) cannot load
			// again and subscribe twice.
			Loaded -= OnProductionEditorLoaded;
			LoadInitialData();
		}

		/// Binds the editor data grid to the current case's data.
		/// Initializes UI event hooks.  Subscribes to other event responses like database
		/// updates and case changes.
		private void LoadInitialData()
		{
			// Set first, so Dispose knows events, behaviors and menus need tearing down.
			_dataIsLoaded = true;

			UpdateDataContext(true);
			InitializeContextualMenuItems();
			InitializeEvents();
			InitializeBehaviors();
		}

		/// The ViewModel object providing data for this control.
		public ProductionEditorViewModel ViewModel
		{
			get => DataContext as ProductionEditorViewModel;
			set => DataContext = value;
		}

		public void Dispose()
		{
			if (_persistenceProvider != null)
			{
				// Column widths are saved before the provider is released, and only once per
				// dispose.
				_persistenceProvider.Save();
				_persistenceProvider = null;
			}

			// The control needs to clean up after itself in the reverse order that it setup so that
			// nothing internal to the ViewModel attempts use after dispose.
			// All editors contained in the data grid need to be ended before updating the dialog and calling on to the ViewModel.
			EditorDataGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndCommitRecord);
			// Edit mode is committed first, so no open cell editor is still live when behaviors
			// and styles are detached.
			DialogWindow.DetachBehaviors(EditorDataGrid);
			DialogWindow.RemoveCustomCellValuePresenterStyles(EditorDataGrid);

			// If the control was never loaded, nothing was subscribed or bound. The only hook to
			// undo is the pending Loaded handler.
			if (_dataIsLoaded)
			{
				DeinitializeEvents();
				DeinitializeBehaviors();
				DeinitializeContextualMenuItems();

				ViewModel?.OnViewClosed(EditorDataGrid);
			}
			else
			{
				Loaded -= OnProductionEditorLoaded;
			}

			// DataContext is dropped last, because the teardown steps above still reach the
			// ViewModel through it.
			ViewModel = null;
		}

		public bool ActivateSearch() => SearchDateBox.ActivateSearch();
		#endregion Constructor

		#region Event Hooks and Control Behaviors

		private void InitializeEvents()
		{
			_lclEvent = new localEventCl();

			_onCaseChanged = OnCaseChanged;
			_lclEvent.addEventItem("Case_Changed", _onCaseChanged);

			_onCaseSaved = OnCaseSaved;
			_lclEvent.addEventItem("Case_Saved", _onCaseSaved);

			_onDailyDataChanged = OnDailyDataChanged;
			_lclEvent.addEventItem("Case_DailyHistoryChanged", _onDailyDataChanged);

			_onTestDataChanged = OnTestDataChanged;
			_lclEvent.addEventItem("Case_TestHistoryChanged", _onTestDataChanged);

			_onMonthlyDataChanged = OnMonthlyDataChanged;
			_lclEvent.addEventItem("Case_MonthlyHistoryChanged", _onMonthlyDataChanged);

			// Only the monthly editor listens for ECL updates.
			if (_editorType == ProductionEditorTypeEnum.Monthly)
			{
				_onEclChanged = OnEclChanged;
				_lclEvent.addEventItem("NewECL", _onEclChanged);
			}
		}

		private void DeinitializeEvents()
		{
			if (_lclEvent != null)
			{
				_lclEvent.removeEventHandler(_onCaseChanged);
				_onCaseChanged = null;

				_lclEvent.removeEventHandler(_onCaseSaved);
				_onCaseSaved = null;

				_lclEvent.removeEventHandler(_onDailyDataChanged);
				_onDailyDataChanged = null;

				_lclEvent.removeEventHandler(_onTestDataChanged);
				_onTestDataChanged = null;

				_lclEvent.removeEventHandler(_onMonthlyDataChanged);
				_onMonthlyDataChanged = null;

				_lclEvent.removeEventHandler(_onEclChanged);
				_onEclChanged = null;

				_lclEvent.Dispose();
				_lclEvent = null;
			}
		}

		private void InitializeBehaviors()
		{
			// With no view model (for example, case 0), the behavior stays unbound.
			if (ViewModel == null)
				return;

			// The bindings are one-way, so the behavior follows the view model but never writes
			// back to it.
			BindingOperations.SetBinding(EditorDataBehavior, ProductionEditorDataBehavior.ShowTimeColumnProperty, new Binding(nameof(ViewModel.DisplayTime)) { Source = ViewModel, Mode = BindingMode.OneWay });
			BindingOperations.SetBinding(EditorDataBehavior, ProductionEditorDataBehavior.EditorIsReadOnlyProperty, new Binding(nameof(ViewModel.EditorIsReadOnly)) { Source = ViewModel, Mode = BindingMode.OneWay });
			BindingOperations.SetBinding(EditorDataBehavior, ProductionEditorDataBehavior.SelectedProductsProperty, new Binding(nameof(ViewModel.SelectedProducts)) { Source = ViewModel, Mode = BindingMode.OneWay });

			EditorDataBehavior.GetColumnDetails = ViewModel.GetColumnDetailsAction;
			// The view model calls back into this control to show the well number picker dialog.
			ViewModel.SelectWellNumberAction = SelectWellNumber;
		}

		private void DeinitializeBehaviors()
		{
			BindingOperations.ClearBinding(EditorDataBehavior, ProductionEditorDataBehavior.ShowTimeColumnProperty);
			BindingOperations.ClearBinding(EditorDataBehavior, ProductionEditorDataBehavior.EditorIsReadOnlyProperty);
			BindingOperations.ClearBinding(EditorDataBehavior, ProductionEditorDataBehavior.SelectedProductsProperty);

			EditorDataBehavior.GetColumnDetails = null;

			if (ViewModel != null)
				ViewModel.SelectWellNumberAction = null;
		}

		private void InitializeContextualMenuItems()
		{
			// The clipboard and select-all items run the editing behavior's commands, so they take
			// it as their DataContext.
			CutMenuItem.DataContext = EditingBehavior;
			CopyMenuItem.DataContext = EditingBehavior;
			PasteMenuItem.DataContext = EditingBehavior;
			SelectAllMenuItem.DataContext = EditingBehavior;

			InsertRowAboveMenu.DataContext = ViewModel;
			// The grid is passed as the parameter, so row commands act on this grid's records.
			InsertRowAboveMenu.CommandParameter = EditorDataGrid;

			InsertRowBelowKeyMenu.DataContext = ViewModel;
			InsertRowBelowKeyMenu.CommandParameter = EditorDataGrid;

			DeleteRowMenuSeparator.DataContext = ViewModel;
			DeleteRowMenuItem.DataContext = ViewModel;
			DeleteRowMenuItem.CommandParameter = EditorDataGrid;

			InsertRowAboveKeyBinding.CommandParameter = EditorDataGrid;
			InsertRowBelowKeyBinding.CommandParameter = EditorDataGrid;
		}

		private void DeinitializeContextualMenuItems()
		{
			CutMenuItem.DataContext = null;
			CopyMenuItem.DataContext = null;
			PasteMenuItem.DataContext = null;
			SelectAllMenuItem.DataContext = null;

			InsertRowAboveMenu.DataContext = null;
			InsertRowAboveMenu.CommandParameter = null;

			InsertRowBelowKeyMenu.DataContext = null;
			InsertRowBelowKeyMenu.CommandParameter = null;

			DeleteRowMenuSeparator.DataContext = null;
			DeleteRowMenuItem.DataContext = null;
			DeleteRowMenuItem.CommandParameter = null;

			InsertRowAboveKeyBinding.CommandParameter = null;
			InsertRowBelowKeyBinding.CommandParameter = null;
		}
		#endregion Event Hooks and Control Behaviors

		#region Event Handlers

		// With the event coming from EcoLog GetEclInformation, re-building the viewmodel fails to update the
		// graph because the case has yet to have its forecasts saved.
		// As a result, we need to forcefully setup wait until the background Send events have finished
		// before getting the new forecasts or graph the projected data.
		private bool OnEclChanged(object sender, PhdEventArgs<EcoStatusStruct> ea)
		{
			// A rebuild is needed only when all of these hold: the analysis bit (2) is set in the
			// mask, the event names at least one product, the monthly forecast is shown, and at
			// least one selected product's Item1 is among the event's products.
			if (ea.Data is EcoStatusStruct eclData &&
				 ((eclData.mask & EclAnalysisMask) == EclAnalysisMask) &&
				 eclData.products.Count > 0 &&
				 ViewModel != null &&
				 ViewModel.DisplayMonthlyForecast &&
				 ViewModel.SelectedProducts.Any(p => eclData.products.Contains(p.Item1)))
			{
				// The rebuild is queued on the UI dispatcher at Send priority, not run inline, so
				// it happens after the background events that save the forecasts have finished.
				// The handler itself returns false straight away.
				Application.Current.Dispatcher.BeginInvoke(new Action(() =>
				{
					ViewModel.RebuildData(true);
				}), System.Windows.Threading.DispatcherPriority.Send);
			}

			return false;
		}

		private bool OnCaseSaved(object sender, PhdEventArgs<string> ea)
		{
			return false;
		}

		/// Updates all data elements when the current case is updated.
		/// Editor UI elements will be enabled if the case is valid.
		private bool OnCaseChanged(object sender, PhdEventArgs<string> ea)
		{
			// With no view model while the case is still 0, there is nothing to refresh.
			if (ViewModel == null && CurrentUserClass.Instance.CurrentCaseId == 0)
				return false;

			UpdateDataContext();

			// NOTE: The drag fill feature is reset at this point to clear event hooks.
			// Otherwise, the subsequent loading of the editor data grid causes a new hook to be added,
			// triggering a memory leak of this object since it never gets removed by the XamGrid.
			if (EditorDataGrid.IsLoaded)
				DragFillBehavior.Reset();

			return false;
		}

		private bool OnDailyDataChanged(object sender, PhdEventArgs<string> ea)
		{
			// Each editor rebuilds only for its own kind of data. It skips the rebuild while the
			// view model is itself updating the graph, which would otherwise re-trigger it.
			if (_editorType == ProductionEditorTypeEnum.Daily &&
				 ViewModel != null &&
				 !ViewModel.EditorUpdatingGraph)
			{
				ViewModel.RebuildData();
			}

			return false;
		}

		private bool OnTestDataChanged(object sender, PhdEventArgs<string> ea)
		{
			if (_editorType == ProductionEditorTypeEnum.Test &&
				 ViewModel != null &&
				 !ViewModel.EditorUpdatingGraph)
			{
				ViewModel.RebuildData();
			}

			return false;
		}

		private bool OnMonthlyDataChanged(object sender, PhdEventArgs<string> ea)
		{
			// Note: we need to update Monthly Production data even if the Monthly tab is hidden
			// in the details user control, since settings off that tab interact with the
			// algorithms in other calculation engines.
			if (_editorType == ProductionEditorTypeEnum.Monthly &&
				 ViewModel != null &&
				 !ViewModel.EditorUpdatingGraph)
			{
				ViewModel.RebuildData();
			}

			return false;
		}

		// Note: This field is being used to correct CTL+A select all function 0f Production Editor for
		// the services in design and due to customized ControlledWindow in ControlHolder,
		// it's not desired to use PreviewKeyDown event in the form's xaml
		// unless the control is used any other where, which requires further testing.
		private bool ControlKeyDown => (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;

		private void OnFormPreviewKeyDown(object sender, KeyEventArgs e)
		{
			// The mask test means Ctrl with other modifiers held, such as Ctrl+Shift+A, also
			// matches.
			if (e.Key == Key.A && ControlKeyDown && EditingBehavior.SelectAllCommand != null)
			{
				// Check for focus within text inputs
				if (e.OriginalSource is TextBox || // e.g. Search Date
					 e.OriginalSource is ValueEditor || // e.g. Edit operation
					 e.OriginalSource is SectionsList) // e.g. Date/Time field
					return;

				// The event is marked handled so the focused element does not also process Ctrl+A.
				EditingBehavior.SelectAllCommand.Execute(null);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Because we have a context menu for the editor data grid, we need to
		/// update the state of that menu when the selection changes.
		/// This is important for the Cut/Copy/Paste commands that need to become
		/// disabled on transition to an empty selection.
/// See PRIVARA.Behaviors.IGGrid.DataGridEditingBehavior.
/// </summary>
/// <param name="sender">The grid view object.</param>
/// <param name="e">Selection changed event arguments.</param>
private void OnDataGridSelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
{
	// The cast is needed to read Count from the selected records collection.
	var selectedCount = ((SelectedItemCollectionBase)EditorDataGrid.SelectedItems.Records).Count;
	if (ViewModel == null)
		return;
	ViewModel.NotifySelectionChanged(selectedCount);
	// Delete or Clear is offered only while at least one record is selected.
	ViewModel.DeleteRowCommandIsAvailable = selectedCount > 0;

	// Set the right-click menu item header based on the type of editor.
	// This will be overridden when multiple records are selected.
	if (ViewModel.EditorType == ProductionEditorTypeEnum.Monthly)
		DeleteRowMenuItem.Header = selectedCount == 1 ? "Clear Selected Row" : "Clear Selected Rows";
	else
		DeleteRowMenuItem.Header = selectedCount == 1 ? "Delete Selected Row" : "Delete Selected Rows";
}


/// The data grid hooks this event to take a look at the item being edited
/// and disables editing if the item is not properly configured.
private void OnDataGridEditModeStarted(object sender, EditModeStartedEventArgs e)
{
	// When the editor item is a combo box of sorts, allow editing unless the
	// combobox is non-editable.
	var allowEdit = true;

	// A combo box that cannot be typed into leaves Cut hidden.
	if (e.Editor is XamComboEditor editor && !editor.IsEditable)
		allowEdit = false;

	if (allowEdit)
		CutMenuItem.Visibility = Visibility.Visible;
}


private void OnDataGridEditModeEnding(object sender, EditModeEndingEventArgs e)
{
	// Cut is shown only while a cell is in edit mode.
	CutMenuItem.Visibility = Visibility.Collapsed;
}


/// <summary>
/// Called when an error occurs during data table population of the clipboard text.
/// See PRIVARA.Behaviors.IGGrid.DataGridEditingBehavior.
/// </summary>
/// <param name="sender">The grid view object.</param>
/// <param name="e">Argument object containing the exception object and error message string.</param>
private void OnDataGridClipboardOperationError(object sender, ClipboardOperationErrorEventArgs e)
{
	// Revert undoes the whole failed paste. The handled message replaces the default error text.
	e.Message = "Error occurred while pasting data: The data is not in the right format.";
	e.Handled = true;
	e.Action = ClipboardErrorAction.Revert;
}

/// <summary>
/// Updates the current case of the model, will be disabled if the case is 0.
/// </summary>
private void UpdateDataContext(bool firstLoad = false)
{
	// The id is cached even when it is 0.
	_cachedCaseId = CurrentUserClass.Instance.CurrentCaseId;

	if (_cachedCaseId == 0)
	{
		// A Case_Changed event can light off while a user is in the middle of editing
		// DP data.  Clear the DataContext here to stop any more UI events from getting
		// through while the current case is NULL.  We do this to avoid an exception later on.
		// Case in point, while typing in the Prod Editor.
		IsEnabled = false;
		// The control stays disabled with no view model until a case with a non-zero id arrives.
		ViewModel = null;
		return;
	}

	IsEnabled = true;

	ProductionEditorViewModel editorViewModel = null;
	// An editor type not listed here leaves the view model null, and the return below keeps the
	// previous view model.
	switch (_editorType)
	{
		case ProductionEditorTypeEnum.Daily:
			editorViewModel = CurrentCaseCl.Instance.DailyProduction;
			break;
		case ProductionEditorTypeEnum.Test:
			editorViewModel = CurrentCaseCl.Instance.TestProduction;
			break;
		case ProductionEditorTypeEnum.Monthly:
			editorViewModel = CurrentCaseCl.Instance.MonthlyProduction;
			break;
	}

	if (editorViewModel == null)
		return;

	// If this is the first population of the data, create a persistence provider object (Restore)
	// Pass the editorViewModel in case the mapping of field names to column keys has been setup.
	if (firstLoad)
	{
		// Presets are reset, and the width provider created, only on the first load. Later case
		// changes reuse the same provider.
		editorViewModel.ResetPresets();

		// Note: we have a persistence provider for monthly production that only loads/saves
		// user widths for the primary volumetric columns.  The user can show/hide all the other columns.
		// If they hid the main group of columns, we disallow their width changes.
		// So, at times, this provider effectively sits on its butt...
		_persistenceProvider = new ProductionEditorPersistenceProvider(this, editorViewModel);
	}

	ViewModel = editorViewModel;

	// Clears the selection if the current data being looked at is not for the first time
	EditorDataGrid.SelectedItems.Cells.Clear();
	EditorDataGrid.SelectedItems.Records.Clear();

	ViewModel.LoadData(EditorDataGrid);
}

public void OnFormDeactivated()
{
	// Commits any open cell edit so a pending value is not lost when the form loses focus.
	EditorDataGrid.ExecuteCommand(DataPresenterCommands.EndEditModeAndCommitRecord);
}

private void ItemLayoutMouseDown(object sender, MouseButtonEventArgs e)
{
	if (ViewModel == null)
		return;

	// Clicking toggles a product or a completion depending on the item's DataContext. Any other
	// kind of item is ignored.
	if (!(sender is FrameworkElement element))
		return;

	if (element.DataContext is ProductionEditorProduct product)
		ViewModel.ToggleProduct(product);

	else if (element.DataContext is WellboreCompletionCl completion)
		ViewModel.ToggleCompletion(completion);
}

/// <summary>
/// Hooked DataGrid's Sorting event. Takes no action.
/// </summary>
private void OnDataGridSorting(object sender, SortingEventArgs e)
{
}

/// <summary>
/// Calls the interactive select completion modal.
/// </summary>
/// <param name="wellNumbersList">The list entrys</param>
/// <param name="isCopy">Is the item going to be copied</param>
/// <returns>The wellbore to apply to the copy of the item</returns>
private WellboreCompletionCl SelectWellNumber(List<WellboreCompletionCl> wellNumbersList, bool isCopy)
{
	var dlgSelectWellNumber = new UcSelectWellNumber(wellNumbersList, isCopy);
	DialogService.Instance.Show(dlgSelectWellNumber, Res.ProductionEditorSelectWellNumber, 260, 280, false, 250, 200);
	// The dialog's selection is read after Show returns.
	return dlgSelectWellNumber.SelectedWellNumber;
}

private void OnEditorFieldPositionChanging(object sender, FieldPositionChangingEventArgs e)
{
	var viewModel = ViewModel;
	// Only user drags (Moved) are handled. Other position changes pass through unchanged.
	if (viewModel == null || e.ChangeReason != FieldPositionChangeReason.Moved)
		return;

	// Only product columns may be dragged to a new position. Any other column move is cancelled.
	if (!viewModel.IsProductColumn(e.Field.Name))
	{
		e.Cancel = true;
		e.Handled = true;
	}
}

private void OnEditorFieldPositionChanged(object sender, FieldPositionChangedEventArgs e)
{
	var viewModel = ViewModel;
	if (viewModel == null || e.ChangeReason != FieldPositionChangeReason.Moved)
		return;

	// The view model gets the product column names in their visual order. For example, fields at
	// columns 3, 1 and 2 come out as the names at columns 1, 2 and 3. Non-product columns are
	// filtered out before sorting.
	viewModel.OnProductColumnPositioned(EditorDataGrid.DefaultFieldLayout.Fields
															.Where(f => viewModel.IsProductColumn(f.Name))
															.OrderBy(f => f.ActualPosition.Column)
															.Select(f => f.Name)
															.ToList(),
													  fieldsAreOrdered: true);
}

private void OnEditMenuOpened(object sender, RoutedEventArgs e)
{
	// The menu can open before load or after the view model is cleared. Both cases do nothing.
	if (!IsLoaded)
		return;

	var viewModel = ViewModel;
	if (viewModel == null)
		return;

	viewModel.UpdateEditMenuStates(EditorDataGrid);
}

private void OnItemContextMenuOpened(object sender, RoutedEventArgs e)
{
	if (!IsLoaded)
		return;

	if (!(sender is ContextMenu menu))
		return;

	var viewModel = ViewModel;
	if (viewModel == null)
		return;

	foreach (var item in menu.Items)
	{
		if (!(item is MenuItem menuItem))
			continue;

		// Items inside a DataTemplate have no generated fields, so their commands are wired here
		// by Name each time the menu opens. These names must match the x:Name values in the XAML
		// templates.
		switch (menuItem.Name)
		{
			case "SelectOneCompletionCommand":
				menuItem.Command = viewModel.SelectOneCompletionCommand;
				break;
			case "SelectAllCompletionsCommand":
				menuItem.Command = viewModel.SelectAllCompletionsCommand;
				break;
			case "SelectOneProductCommand":
				menuItem.Command = viewModel.SelectOneProductCommand;
				break;
			case "SelectAllProductsCommand":
				menuItem.Command = viewModel.SelectAllProductsCommand;
				break;
		}
	}
}
		#endregion Event Handlers
	}
}
