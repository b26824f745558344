using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.Preferences;
using PRIVARA.ViewModels.Reports;
using PRIVARA.ViewModels.SortFilter.Contracts;
using PRIVARA.ViewModels.SortFilter.Data;
using PRIVARA.ViewModels.ViewModels;

namespace PRIVARA.ViewModels.SortFilter
{
	/// <summary>
	/// Base for the sort and filter selectors: holds the saved items for one type, tracks the
	/// selected one and opens the edit dialog. Subclasses supply the change notification, dialog
	/// layout and hot keys.
	/// </summary>
	public abstract class SortFilterManagerViewModel : PhdBaseViewModel
	{
		readonly ISortFilterData _data;

		#region base class variables

		SortFilterDataProvider _dataProvider;
		OptionViewModel _selectedItem;
		bool _initialized;
		bool _refreshSelectedItem;
		bool _itemsReload = false;
		bool _promptUserOnSelectionChange = true;
		#endregion

		#region abstract methods

		protected abstract void NotifySelectionChange(int id);
		protected abstract void ConfigureContainer(SortFilterContainerViewModel container);

		public abstract void InitializeHotKeys();
		#endregion

		/// <summary>
		/// Initializes a new instance of the SortFilterManagerViewModel class.
		/// </summary>
		protected SortFilterManagerViewModel(ISortFilterData data)
		{
			Items = new ObservableCollection<OptionViewModel>();
			if (data == null)
			{
				throw new ArgumentNullException(nameof(data));
			}
			_data = data;
			InitializeCommands();
		}

		/// <summary>
		/// Load sort/filter items and initialize the selectors.
		/// </summary>
		/// <returns></returns>
		public bool Initialize()
		{
			// Selection prompts stay off while the list is rebuilt so setting the initial item
			// never asks the user to confirm.
			_promptUserOnSelectionChange = false;
			try
			{
				_dataProvider = new SortFilterDataProvider(_data, new GroupData());
				_dataProvider.Load();

				LoadItems();

				int itemId = _data.GetCurrentItemId();
				OptionViewModel selectedItem = Items.FirstOrDefault(item => item.Value == itemId);

				// When the stored id has no match, or matches the placeholder with value 0 and no
				// text, fall back to the second item, because index 0 is the placeholder.
				if (selectedItem == null || (selectedItem.Value == 0 && selectedItem.Text == null))
				{
					if (Items.Count > 1)
					{
						_selectedItem = Items[1];//assign first item in case list. if nothing is selected.(first item is null item.)
					}
					else if (Items.Count > 0)
					{
						_selectedItem = Items[0];//assign first item in case list. if nothing is selected.(first item is null item.)
					}
					else
					{
						_selectedItem = null;
					}

				}
				else
				{
					_selectedItem = selectedItem;
				}
			}
			finally
			{
				// Runs even if loading throws, so the commands become usable and the view is told
				// about whatever selection was set.
				_initialized = true;
				_promptUserOnSelectionChange = true;
				// Only the field was assigned above, so the view has to be notified here; going
				// through the setter would fire NotifySelectionChange.
				OnPropertyChanged(nameof(SelectedItem));
			}
		  
			return true;
		}

		#region ICommands

		/// <summary>
		/// Gets the ManageItems command.
		/// </summary>
		public ICommand ManageItemsCommand { get; private set; }

		/// <summary>
		/// Gets the AddNewSortFilter command.
		/// </summary>
		public ICommand AddNewSortFilterCommand { get; private set; }
		#endregion

		#region Properties

		/// <summary>
		/// Gets and sets the items for the current sort/filter type.
		/// </summary>
		public ObservableCollection<OptionViewModel> Items { get; }

		/// <summary>
		/// Gets and sets the sort or filter that is currently selected. 
		/// </summary>
		public OptionViewModel SelectedItem
		{
			get => _selectedItem;

			set
			{
				// A null value, or any value set before Initialize has run, is stored without
				// saving grouping, prompting or notifying.
				if (value != null && _initialized)
				{
					var oldValue = _selectedItem;
					// After the dialog has saved data, _refreshSelectedItem forces a full change
					// even when the id has not changed.
					bool changed = _refreshSelectedItem;
					if (!changed && (oldValue == null || oldValue.Value != value.Value))
					{
						//if user selects a sort or filter, save report grouping. Don't save for non user actions like admin deletes a group.
						ReportViewModel.Instance.SaveGroupSelection(false);
						changed = true;
					}
					if (changed)
					{
						if (_promptUserOnSelectionChange)
						{
							// When the subclass rejects the change, the selection is cleared first
							// and the old item is put back on a later Render pass, so the view
							// redraws the old item instead of keeping the rejected one.
							if (!VerifySelectionChange())
							{
								_selectedItem = null;
								OnPropertyChanged(nameof(SelectedItem));

								//PhdApp-243, refresh selected sort/filter view after view had chance to render selection correctly.
								Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render,
									new Action(() =>
										{
											_selectedItem = oldValue;
											OnPropertyChanged(nameof(SelectedItem));
										}));
								return;
							}
						}
						_selectedItem = value;
						OnPropertyChanged(nameof(SelectedItem));
						// The new id is stored before listeners are notified, so handlers that
						// read the current id get the new one.
						_data.SetCurrentItemId(_selectedItem.Value);
						NotifySelectionChange(_selectedItem.Value);
					}
				}
				else
				{
					_selectedItem = value;
					OnPropertyChanged(nameof(SelectedItem));
				}
			}
		}

		#endregion

		#region Command Handlers

		/// <summary>
		/// Boolean predicate used to determine if AddNewSortFilter command can execute.
		/// </summary>
		/// <returns></returns>
		private bool CanAddNewSortFilter()
		{
			// Blocked while the list is being reloaded after the dialog, so the command cannot run
			// again while Items is in a partial state.
			return _initialized && !_itemsReload;
		}

		/// <summary>
		/// Determines if rows have been changed and prompts user to save if so, then opens the sort/filter dialog.
		/// </summary>
		private void AddNewSortFilter()
		{
			ManageItems(true);
		}

		/// <summary>
		/// Boolean predicate used to determine if ManageItems command can execute.
		/// </summary>
		/// <returns></returns>
		private bool ManageItemsCanExecute()
		{
			return _initialized && !_itemsReload;
		}

		/// <summary>
		/// Determines if rows have been changed and prompts user to save if so, then opens the sort/filter dialog.
		/// </summary>
		private void ManageItemsExecute()
		{
			ManageItems();
		}

		#endregion

		/// <summary>
		/// Determines if any rows have been changed in the case list, prompts user to save if so, then opens the sort/filter dialog.
		/// </summary>
		private bool ManageItems(bool addNew = false)
		{
			// The container is built before the save prompt because the prompt text uses its
			// FormIdQualifier.
			SortFilterContainerViewModel viewModel = InstantiateAndConfigureContainer(addNew);

			// Check PhdApp-214 criteria #1. Only if container was successfully updated, check for case list updates and re-run this report.
			var saveResult = CurrentCaseCl.Instance.PromptToSaveCurrentCase(string.Format(UIResources.SaveCurrentCaseBeforeSortFilterChange, viewModel.FormIdQualifier));
			if (saveResult != SaveActions.Cancel)
			{
				ShowDialog(viewModel);
			}
			// Returns true only when the user cancelled the save prompt and the dialog was not
			// shown.
			return saveResult == SaveActions.Cancel;
		}

		#region Helper methods

		/// <summary>
		/// Initialization for DelegateCommands.
		/// </summary>
		private void InitializeCommands()
		{
			ManageItemsCommand = new DelegateCommand(ManageItemsExecute, ManageItemsCanExecute);
			AddNewSortFilterCommand = new DelegateCommand(AddNewSortFilter, CanAddNewSortFilter);
		}

		/// <summary>
		/// Load sort/filter list items
		/// </summary>
		private void LoadItems()
		{
			var options = _data.GetItemOptions();
			// The list is rebuilt in the order the data source returns; initialization code relies
			// on index 0 being the placeholder entry.
			Items.Clear();
			foreach (var option in options)
			{
				Items.Add(new OptionViewModel { Value = option.Key, Text = option.Value });
			}
			// Run after every reload so hot keys are matched against the current item texts.
			InitializeHotKeys();
		}

		/// <summary>
		/// Shows a sort/filter dialog
		/// </summary>
		private void ShowDialog(SortFilterContainerViewModel viewModel)
		{
			// The id is captured before the dialog opens so the selection can go back to it if the
			// active item is deleted.
			int selId = viewModel.ActiveItemId;
			//For AutomationTagging requirement
			viewModel.AutomationId = viewModel.DialogTitle.Contains("Sort") ? "SortCasesDialog" : "FilterCasesDialog";
			DialogService.Instance.Show(viewModel, null, false);
			
			if (viewModel.Editor != null)
			{
				viewModel.Editor.ValidateAttributes();
			}
			
			int id = viewModel.ActiveItemId;
			_data.Load();
			_data.LoadLabels();

			// Commands report that they cannot execute while Items is cleared and refilled.
			_itemsReload = true;
			LoadItems();
			_itemsReload = false;

			//no need for update the report for some cases if user has saved changes or an item has been deleted on dialog (PhdApp-494). 
			_refreshSelectedItem = viewModel.SavedData;

			var selectedItem = Items.FirstOrDefault(item => item.Value == id);
			if (selectedItem == null)
			{
				//if item has been deleted then use item before deletion. (PhdApp-494). else null will be assigned(not SelectedItem).
				selectedItem = Items.FirstOrDefault(item => item.Value == selId);
			}
			// May be null when neither id still exists; in that case the setter stores it without
			// prompting or notifying.
			SelectedItem = selectedItem;
			_refreshSelectedItem = false;
			viewModel.Dispose();
		}

		/// <summary>
		/// Creates and initializes a sort/filter view model and configures it for the sort/filter type.
		/// </summary>
		private SortFilterContainerViewModel InstantiateAndConfigureContainer(bool addNew = false)
		{
			_data.Load();
			_data.LoadLabels();

			// With nothing selected the dialog opens with no active item.
			var viewModel = new SortFilterContainerViewModel(_dataProvider, SelectedItem?.Value ?? 0, addNew);
			ConfigureContainer(viewModel);
			return viewModel;
		}

		/// <summary>
		/// Subclasses override this to cancel a user's selection change; returning false puts the
		/// previous item back.
		/// </summary>
		protected virtual bool VerifySelectionChange()
		{
			return true;
		}

		#endregion
	}
}
