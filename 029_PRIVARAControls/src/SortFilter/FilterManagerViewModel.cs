using PRIVARA.Resources.Properties;
using PRIVARA.EventManager;
using System.Collections.Generic;
using PRIVARA.ViewModels.Preferences;
using System;
using PRIVARA.ViewModels.SortFilter.Data;
using PRIVARA.ViewModels.ViewModels;

namespace PRIVARA.ViewModels.SortFilter
{
	/// <summary>
	/// Lazily created singleton for case list filters; it is not thread-safe and is meant for use on
	/// the UI thread.
	/// </summary>
	public class FilterManagerViewModel : SortFilterManagerViewModel
	{
		#region Private member Data

		private static FilterManagerViewModel _instance;
		private string _filtersDropDownTitle;
		private string _editFiltersTitle;
		private string _newFilterHotKey;
		private bool _hotKeysInitialized;

		#endregion Private member Data

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the FilterManagerViewModel class.
		/// </summary>
		public static FilterManagerViewModel Instance
		{
			get
			{
				// Created on first access, so the FilterData backing store exists only once
				// something asks for filters.
				return _instance ?? (_instance = new FilterManagerViewModel());
			}
		}

		/// <summary>
		/// Initializes the new instance.
		/// </summary>
		private FilterManagerViewModel()
			: base(new FilterData())
		{

		}
		#endregion Constructors

		#region Overridden members
		/// <summary>
		/// Fires a CaseListFilter_Changing which will filter the case list.
		/// </summary>
		/// <param name="id">The id for the active filter</param>
		protected override void NotifySelectionChange(int id)
		{
			// Listeners re-filter the case list when they receive the filter id.
			var args = new PhdEventArgs<string>("Filter Changing", id);
			EventMgr.Fire("CaseListFilter_Changing", this, args);
		}

		/// <summary>
		/// Sets container by setting the type name and updates title and tooltips for this filter.
		/// </summary>
		/// <param name="container">The container.</param>
		/// <exception cref="ArgumentNullException">container</exception>
		protected override void ConfigureContainer(SortFilterContainerViewModel container)
		{
			if (container == null)
			{
				throw new ArgumentNullException(nameof(container));
			}
			container.FormIdQualifier = "Filter";
			container.DefaultHeight = 560;
			container.DefaultWidth = 970;
			container.MinimumHeight = 380;
			container.MinimumWidth = 830;
			container.CanResize = true;
			container.DialogTitle = UIResources.SortFilterFilterTitle;
			container.DeleteSavedItemToolTip = UIResources.SortFilterDeleteFilterToolTip;
			container.SavedItemHeaderLabel = UIResources.SortFilterSavedFiltersHeader;
			container.WatermarkString = "Search Filters...";
		}

		public override void InitializeHotKeys()
		{
			if (!_hotKeysInitialized)
			{
				// The handlers are registered only once; otherwise every reload would add another
				// set.
				_hotKeysInitialized = true; // don't run this process more than once
				CustomizeKeysViewModel.AddDynamicHotKeysHandlers("Filters", GetFilters, AssignHotKeys, OnHotKeyAction);
			}
			
			// Runs on every call because the item texts may have changed since the last run.
			AssignHotKeys(CustomizeKeysViewModel.GetDynamicHotKeys("Filters")); // items may have changed since last time this ran
		}
		#endregion Overridden members

		#region Public methods

		/// <summary>
		/// The three fixed actions come first and are told apart by Id; each saved filter is then
		/// added as its text.
		/// </summary>
		private List<object> GetFilters() // each filter is listed
		{ 
			var result = new List<object>
			{
				new DynamicHotKey { Id = "OpenFiltersMenuAction" },
				new DynamicHotKey { Id = "AddNewFilterAction", Label = UIResources.FilterDialogNewFilterString, Description = UIResources.FilterDialogNewFilterStringDesc },
				new DynamicHotKey { Id = "EditFiltersAction", Label = UIResources.FilterDialogTitle, Description = UIResources.FilterCasesTitleDesc}, // separate by Id because these will share the same label
			};

			foreach (OptionViewModel item in Items)
			{
				// Entries whose text matches the new-filter or dialog-title strings are left out so
				// they do not clash with the fixed actions.
				if (item.Text != UIResources.FilterDialogNewFilterString && item.Text != UIResources.SortFilterFilterTitle)
				{
					result.Add(item.Text);
				}
			}
			return result;
		}

		private void AssignHotKeys(List<DynamicHotKey> hotKeys)
		{
			// start with New Filter because it's not in the Items list
			NewFilterHotKey = CustomizeKeysViewModel.HotKeyHasMatch(hotKeys, "AddNewFilterAction", true);
			// next the drop down title
			var label = UIResources.Filters; // "Filters"
			var keys = CustomizeKeysViewModel.HotKeyHasMatch(hotKeys, "OpenFiltersMenuAction", true);

			if (!string.IsNullOrEmpty(keys))
			{
				// The keys are appended to the title when bound, for example "Filters (Ctrl+S)".
				label = label + " (" + keys + ")";
			}
			FiltersDropDownTitle = label;
			// last the Edit Filters title
			label = UIResources.SortFilterFilterTitle; // "Filter Cases"
			keys = CustomizeKeysViewModel.HotKeyHasMatch(hotKeys, "EditFiltersAction", true);

			if (!string.IsNullOrEmpty(keys))
			{
				label = label + " (" + keys + ")";
			}
			EditFiltersTitle = label;

			foreach (OptionViewModel item in Items)
			{
				// Saved filters are matched by text, so two filters with the same text get the same
				// key.
				item.HotKey = CustomizeKeysViewModel.HotKeyHasMatch(hotKeys, item.Text, false);
			}
		}

		private bool OnHotKeyAction(DynamicHotKey filterHotKey)
		{
			if (filterHotKey == null)
			{
				return false;
			}
			if (filterHotKey.Id == "OpenFiltersMenuAction")
			{
				ShowFiltersSelector();
				return true;
			}
			if (filterHotKey.Id == "AddNewFilterAction")
			{
				if (AddNewSortFilterCommand.CanExecute(null))
				{
					AddNewSortFilterCommand.Execute(null);
				}
				return true;
			}
			if (filterHotKey.Id == "EditFiltersAction")
			{
				if (ManageItemsCommand.CanExecute(null))
				{
					ManageItemsCommand.Execute(null);
				}
				return true;
			}
			// Anything that is not one of the fixed actions is a saved filter, matched by its label
			// against the item text.
			if (Items.Count == 0)
			{
				return false;
			}
			// by exclusion of handling all specific actions above, the a generic action can now be assumed.

			foreach (OptionViewModel item in Items)
			{
				if (item.Text == filterHotKey.Label)
				{
					// Goes through the setter, so the usual save and verify steps run.
					SelectedItem = item;
					return true;
				}
			}
			return false;
		}
		public void ShowFiltersSelector()
		{
			if ((Items == null ? 0: Items.Count) <= 0)
			{ // does not apply if list is empty
				return;
			}

			// Row 0, the New Filter entry, is left out of the checkbox logic.
			var rowsToIgnore = new List<int> { 0 }; // first row is the New Filter option. It should not have a checkbox bc it's not selectable
			// Row 1 is the "-" separator and is passed as already checked.
			var checkedRows = new List<int>{ 1 }; // the second row is a blank line. It should not have a checkbox either. Only 'real' filters should.

			var rows = new List<OptionViewModel> // the item list for the dialog's body
			{
				new OptionViewModel {Text = UIResources.FilterDialogNewFilterString}, // do not change the contained string here or code below will fail to make the match
				new OptionViewModel {Text = "-"} // for now, this is the method by which the warning actualy surfaces.
			};
			foreach (OptionViewModel item in Items)
			{
				rows.Add(item);
			}
			var result = CustomizeKeysViewModel.ShowSelectorDialog(UIResources.Filters, rows, SelectedItem, "Text", checkedRows, rowsToIgnore); // Dialog's title
			if (result is OptionViewModel)
			{
				var selection = (OptionViewModel)result;
				// Choosing the separator does nothing.
				if (selection.Text == "-")
				{
					return;
				}
				// The New Filter row is identified by Value 0 together with the resource text, so
				// the text above must stay equal to that resource.
				if (selection.Value == 0 && selection.Text == UIResources.FilterDialogNewFilterString)
				{
					//new filter option. No error has to be honored for this choice.
					if (AddNewSortFilterCommand.CanExecute(null))
					{
						AddNewSortFilterCommand.Execute(null);
						return;
					}
				}
				else
				{
					SelectedItem = selection;
				}
			}
		}
		#endregion Public methods

		#region Public properties

		public string FiltersDropDownTitle
		{
			get
			{
				// Falls back to the plain title until AssignHotKeys has run.
				if (string.IsNullOrEmpty(_filtersDropDownTitle))
				{
					_filtersDropDownTitle = UIResources.Filters;
				}
				return _filtersDropDownTitle;
			}
			private set
			{
				_filtersDropDownTitle = value;
				OnPropertyChanged(nameof(FiltersDropDownTitle));
			}
		}

		public string EditFiltersTitle
		{
			get
			{
				if (string.IsNullOrEmpty(_editFiltersTitle))
				{
					_editFiltersTitle = UIResources.SortFilterFilterTitle;
				}
				return _editFiltersTitle;
			}
			private set
			{
				_editFiltersTitle = value;
				OnPropertyChanged(nameof(EditFiltersTitle));
			}
		}

		public string NewFilterHotKey
		{
			get
			{
				// Never returns null, so bindings always get a string.
				return _newFilterHotKey ?? string.Empty;
			}
			private set
			{
				_newFilterHotKey = value;
				OnPropertyChanged(nameof(NewFilterHotKey));
			}
		}
		#endregion Public properties
	}
}
