/*
 * Provides the shared state and commands for a depreciation content page: filter text, expanded
 * and selected items, add and delete commands, and a delete confirmation dialog. Derived pages
 * override the virtual Execute, CanExecute, ValidateName and FilterData hooks and the abstract
 * LoadData, while this class keeps the plumbing. Setting FilterText calls FilterData, and the
 * navigation pair saves the filter on leaving and reapplies it after LoadData on return.
 * ConfirmDelete sends every delete decision through a single callback, whether or not a dialog is
 * shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PRIVARA.Core;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels.Depreciation
{
	public abstract class DepreciationContentViewModel : PhdBaseViewModel
	{
		public const string LabelPropertyName = "Label";
		private readonly DialogUtility _dialogUtility;
		/// <summary>
		/// Items the view shows as expanded; ExpandItem and CollapseItem keep it free of nulls and
		/// duplicates.
		/// </summary>
		private ObservableCollection<object> _expandedItems;
		private ObservableCollection<object> _selectedItems;
		private ObservableCollection<MenuItemViewModel> _addMenuItems;
		private KeyValuePair<object, string> _itemToEdit;
		private string _title;
		private string _headerLabel;
		private string _filterText;
		private string _deleteToolTip;
		private string _addToolTip;
		/// <summary>
		/// Holds FilterText between NavigatingFrom and NavigatedTo, so the filter can be put back
		/// after LoadData reloads the data.
		/// </summary>
		private string _filterTextCache;
		private bool _showGrouping;
		private bool _showExpansion;
		private bool _allExpanded;
		private bool _isGrouped;
		private bool _showComplexAdd;
		private bool? _dataAllExpandedState;
		/// <summary>
		/// Set when the confirmation dialog opens and cleared by its close handler, so a second
		/// close notification cannot run the delete callback again.
		/// </summary>
		private bool _dialogOpen;
		private string _filterLabel;

		protected abstract void LoadData();

		protected DepreciationContentViewModel()
		{
			_dialogUtility = new DialogUtility();
			ShowDeleteConfirmation = true;

			ExpandedItems = new ObservableCollection<object>();
			SelectedItems = new ObservableCollection<object>();

			// Points at the virtual ValidateName, so an override in a derived class is what the
			// view calls.
			ValidateNameCallback = ValidateName;

			// Runs last, so the commands are built after the collections they check, such as
			// SelectedItems, already exist.
			InitializeCommands();
		}

		public ICommand ToggleAllExpandedCommand { get; private set; }

		public ICommand AddCommand { get; private set; }

		public ICommand DeleteCommand { get; private set; }

		public ICommand DeleteSelectedCommand { get; private set; }

		public bool ShowDeleteConfirmation { get; set; }

		public ObservableCollection<MenuItemViewModel> AddMenuItems
		{
			get { return _addMenuItems; }
			set
			{
				_addMenuItems = value;
				OnPropertyChanged(nameof(AddMenuItems));
			}
		}

		public Func<object, string, string, string> ValidateNameCallback { get; private set; }

		public ObservableCollection<object> ExpandedItems
		{
			get { return _expandedItems; }
			set
			{
				_expandedItems = value;
				OnPropertyChanged(nameof(ExpandedItems));
			}
		}

		public ObservableCollection<object> SelectedItems
		{
			get { return _selectedItems; }
			set
			{
				_selectedItems = value;
				OnPropertyChanged(nameof(SelectedItems));
			}
		}

		public KeyValuePair<object, string> ItemToEdit
		{
			get { return _itemToEdit; }
			set
			{
				_itemToEdit = value;
				OnPropertyChanged(nameof(ItemToEdit));
			}
		}

		public string Title
		{
			get { return _title; }
			set
			{
				if (_title == value) { return; }
				_title = value;
				OnPropertyChanged(nameof(Title));
			}
		}

		public string HeaderLabel
		{
			get { return _headerLabel; }
			set
			{
				if (_headerLabel == value) { return; }
				_headerLabel = value;
				OnPropertyChanged(nameof(HeaderLabel));
			}
		}

		public string FilterLabel
		{
			get { return _filterLabel; }
			set
			{
				_filterLabel = value;
				OnPropertyChanged(nameof(FilterLabel));
			}
		}

		public bool ShowGrouping
		{
			get { return _showGrouping; }
			set
			{
				if (_showGrouping == value) { return; }

				_showGrouping = value;
				OnPropertyChanged(nameof(ShowGrouping));
			}
		}

		public bool ShowExpansion
		{
			get { return _showExpansion; }
			set
			{
				if (_showExpansion == value) { return; }

				_showExpansion = value;
				OnPropertyChanged(nameof(ShowExpansion));
			}
		}

		public bool AllExpanded
		{
			get { return _allExpanded; }
			set
			{
				_allExpanded = value;
				OnPropertyChanged(nameof(AllExpanded));
			}
		}

		/// <summary>
		/// A null value leaves AllExpanded as it was, while true or false also sets AllExpanded;
		/// the change is raised even when the value is unchanged.
		/// </summary>
		public bool? DataAllExpandedState
		{
			get { return _dataAllExpandedState; }
			set
			{
				if (value.HasValue)
				{
					AllExpanded = value.Value;
				}

				_dataAllExpandedState = value;
				OnPropertyChanged(nameof(DataAllExpandedState));
			}
		}

		public string FilterText
		{
			get { return _filterText; }
			set
			{
				// An unchanged value returns before FilterData, so setting the same text twice
				// filters only once.
				if (_filterText == value) { return; }
				_filterText = value;
				OnPropertyChanged(nameof(FilterText));
				FilterData();
			}
		}

		public string AddToolTip
		{
			get { return _addToolTip; }
			set
			{
				if (_addToolTip == value) { return; }
				_addToolTip = value;
				OnPropertyChanged(nameof(AddToolTip));
			}
		}

		public string DeleteToolTip
		{
			get { return _deleteToolTip; }
			set
			{
				if (_deleteToolTip == value) { return; }
				_deleteToolTip = value;
				OnPropertyChanged(nameof(DeleteToolTip));
			}
		}

		public virtual bool IsGrouped
		{
			get { return _isGrouped; }
			set
			{
				if (_isGrouped == value) { return; }

				_isGrouped = value;
				OnPropertyChanged(nameof(IsGrouped));
			}
		}

		public bool ShowComplexAdd
		{
			get { return _showComplexAdd; }
			set
			{
				if (_showComplexAdd == value) { return; }
				_showComplexAdd = value;
				OnPropertyChanged(nameof(ShowComplexAdd));
			}
		}

		public virtual void NavigatingFrom()
		{
			_filterTextCache = _filterText;
		}

		public virtual void NavigatedTo()
		{
			// LoadData runs first and may reset FilterText; the cached text is then set again,
			// which differs from the reset value and so triggers FilterData on the fresh data.
			LoadData();
			FilterText = _filterTextCache;
		}

		private void ToggleAllExpandedExecute(bool allExpanded)
		{
			// The bool command parameter becomes a non-null DataAllExpandedState, which also sets
			// AllExpanded.
			DataAllExpandedState = allExpanded;
		}

		protected virtual bool ToggleAllExpandedCanExecute(bool allExpanded)
		{
			return true;
		}

		protected virtual void AddExecute(object parameter)
		{
		}

		protected virtual bool AddCanExecute(object parameter)
		{
			return true;
		}

		protected virtual void DeleteExecute(object parameter)
		{
		}

		protected virtual bool DeleteCanExecute(object parameter)
		{
			return true;
		}

		protected virtual void DeleteSelectedExecute()
		{
		}

		protected virtual bool DeleteSelectedCanExecute()
		{
			// The command is enabled only while at least one item is selected.
			return SelectedItems != null && SelectedItems.Count > 0;
		}

		protected virtual string ValidateName(object dataItem, string oldValue, string newValue)
		{
			// The base accepts every name by returning string.Empty; a derived page supplies real
			// checks.
			return string.Empty;
		}

		protected virtual void FilterData()
		{
			
		}

		protected void SelectItem(object item)
		{
			// Skips items already selected, so the collection never holds the same item twice.
			if (SelectedItems.Contains(item)) { return; }
			SelectedItems.Add(item);
		}

		protected void DeselectItem(object item)
		{
			if (!SelectedItems.Contains(item)) { return; }
			SelectedItems.Remove(item);
		}

		protected void ConfirmDelete(string message, Action<bool> callback)
		{
			// The callback is the only way the caller learns the decision, so a null one is
			// rejected before any dialog opens.
			if (callback == null)
			{
				throw new ArgumentNullException(nameof(callback));
			}

			// With confirmation turned off, the callback runs at once and synchronously with true,
			// so the delete proceeds with no dialog.
			if (!ShowDeleteConfirmation)
			{
				callback(true);
				return;
			}

			_dialogOpen = true;
			
			var vm = new ConfirmViewModel
			{
				Message = message,
				MessageBoxButtons = PrivaraMessageBoxButtons.YesNo,
				Mode = PrivaraMessageBoxModes.Error,
				DialogTitle = UIResources.DialogConfirmationTitle,
				CanSaveResponse = ShowDeleteConfirmation
			};
			vm.OnDialogClosed = result =>
			{
				// Ignores a close that arrives after the first one has already been handled.
				if (!_dialogOpen) { return; }
				_dialogOpen = false;
				// Only a Yes result counts as confirmation; any other result passes false.
				var confirm = result == PrivaraDialogResults.Yes;
				if (confirm)
				{
					// Only a confirmed delete stores the "do not show again" choice; once set,
					// later calls take the no-dialog path above. A No answer leaves the setting as
					// it was.
					ShowDeleteConfirmation = !vm.DoNotShowAgain;
				}

				callback(confirm);
			};
			DialogService.Instance.Show(vm, null, false);
		}

		protected void ExpandItem(object item)
		{
			// Ignores a null item or collection and any item already expanded.
			if (item == null || ExpandedItems == null || ExpandedItems.Contains(item)) { return; }
			ExpandedItems.Add(item);
		}

		protected void CollapseItem(object item)
		{
			if (item == null || ExpandedItems == null || !ExpandedItems.Contains(item)) { return; }
			ExpandedItems.Remove(item);
		}

		protected void CollapseAll()
		{
			ExpandedItems.Clear();	
		}

		private void InitializeCommands()
		{
			// The toggle command takes a bool parameter, which becomes the expansion state
			// requested for all items.
			ToggleAllExpandedCommand = new DelegateCommand<bool>(ToggleAllExpandedExecute, ToggleAllExpandedCanExecute);
			AddCommand = new DelegateCommand<object>(AddExecute, AddCanExecute);
			DeleteCommand = new DelegateCommand<object>(DeleteExecute, DeleteCanExecute);
			DeleteSelectedCommand = new DelegateCommand(DeleteSelectedExecute, DeleteSelectedCanExecute);
		}
	}
}
