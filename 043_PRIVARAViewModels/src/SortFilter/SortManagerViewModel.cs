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
	/// Lazily created singleton for case list sorts; it is not thread-safe and is meant for use on
	/// the UI thread.
	/// </summary>
	public class SortManagerViewModel : SortFilterManagerViewModel
	{
		#region Private member Data

		private static SortManagerViewModel _instance;
		private string _sortsDropDownTitle;
		private string _editSortsTitle;
		private string _newSortHotKey;
		private bool _hotKeysInitialized;

		#endregion Private member Data

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the SortManagerViewModel class.
		/// </summary>
		public static SortManagerViewModel Instance
		{
			get
			{
				// Created on first access, so the SortData backing store exists only once
				// something asks for sorts.
				return _instance ?? (_instance = new SortManagerViewModel());
			}
		}

		/// <summary>
		/// Initializes the new instance.
		/// </summary>
		private SortManagerViewModel()
			: base(new SortData())
		{

		}
		#endregion Constructors

		#region Overridden members
		/// <summary>
		/// Fires a CaseListSort_Changing which will Sort the case list and update the panel column headers.
		/// </summary>
		/// <param name="id">The id for the active sort</param>
		protected override void NotifySelectionChange(int id)
		{
			// Listeners re-sort the case list when they receive the sort id.
			var args = new PhdEventArgs<string>("Sort Changing", id);
			EventMgr.Fire("CaseListSort_Changing", this, args);
		}

		/// <summary>
		/// Sets container by setting the type name and updates title and tooltips for this sort.
		/// </summary>
		/// <param name="container">The container.</param>
		/// <exception cref="ArgumentNullException">container</exception>
		protected override void ConfigureContainer(SortFilterContainerViewModel container)
		{
			if (container == null)
			{
				throw new ArgumentNullException(nameof(container));
			}
			container.FormIdQualifier = "Sort";
			container.DefaultHeight = 560;
			container.DefaultWidth = 970;
			container.MinimumHeight = 380;
			container.MinimumWidth = 830;
			container.CanResize = true;
			container.DialogTitle = UIResources.SortFilterSortTitle;
			container.DeleteSavedItemToolTip = UIResources.SortFilterDeleteSortToolTip;
			container.SavedItemHeaderLabel = UIResources.SortFilterSavedSortsHeader;
			container.WatermarkString = "Search Sorts...";
		}

		public override void InitializeHotKeys()
		{
			if (!_hotKeysInitialized)
			{
				// The handlers are registered only once; otherwise every reload would add another
				// set.
				_hotKeysInitialized = true; // don't run this process more than once
				CustomizeKeysViewModel.AddDynamicHotKeysHandlers("Sorts", GetSorts, AssignHotKeys, OnHotKeyAction);
			}
			
			// Runs on every call because the item texts may have changed since the last run.
			AssignHotKeys(CustomizeKeysViewModel.GetDynamicHotKeys("Sorts")); // items may have changed since last time this ran
		}
		#endregion Overridden members

		#region Public methods

		/// <summary>
		/// The three fixed actions come first and are told apart by Id; each saved sort is then
		/// added as its text.
		/// </summary>
		private List<object> GetSorts() // each sort is listed
		{ 
			var result = new List<object>
			{
				new DynamicHotKey { Id = "OpenSortsMenuAction" },
				new DynamicHotKey { Id = "AddNewSortAction", Label = UIResources.SortDialogNewSortString, Description = UIResources.SortDialogNewSortStringDesc },
				new DynamicHotKey { Id = "EditSortsAction", Label = UIResources.SortDialogTitle, Description = UIResources.SortCasesTitleDesc}, // separate by Id because these will share the same label
			};

			foreach (OptionViewModel item in Items)
			{
				// Entries whose text matches the new-sort or dialog-title strings are left out so
				// they do not clash with the fixed actions.
				if (item.Text != UIResources.SortDialogNewSortString && item.Text != UIResources.SortFilterSortTitle)
				{
					result.Add(item.Text);
				}
			}
			return result;
		}

		private void AssignHotKeys(List<DynamicHotKey> hotKeys)
		{
			// start with New Sort because it's not in the Items list
			NewSortHotKey = CustomizeKeysViewModel.HotKeyHasMatch(hotKeys, "AddNewSortAction", true);
			// next the drop down title
			var label = UIResources.Sorts; // "Sorts"
			var keys = CustomizeKeysViewModel.HotKeyHasMatch(hotKeys, "OpenSortsMenuAction", true);

			if (!string.IsNullOrEmpty(keys))
			{
				// The keys are appended to the title when bound, for example "Sorts (Ctrl+S)".
				label = label + " (" + keys + ")";
			}
			SortsDropDownTitle = label;
			// last the Edit Sorts title
			label = UIResources.SortFilterSortTitle; // "Sort Cases"
			keys = CustomizeKeysViewModel.HotKeyHasMatch(hotKeys, "EditSortsAction", true);

			if (!string.IsNullOrEmpty(keys))
			{
				label = label + " (" + keys + ")";
			}
			EditSortsTitle = label;

			foreach (OptionViewModel item in Items)
			{
				// Saved sorts are matched by text, so two sorts with the same text get the same
				// key.
				item.HotKey = CustomizeKeysViewModel.HotKeyHasMatch(hotKeys, item.Text, false);
			}
		}

		private bool OnHotKeyAction(DynamicHotKey sortHotKey)
		{
			if (sortHotKey == null)
			{
				return false;
			}
			if (sortHotKey.Id == "OpenSortsMenuAction")
			{
				ShowSortsSelector();
				return true;
			}
			if (sortHotKey.Id == "AddNewSortAction")
			{
				if (AddNewSortFilterCommand.CanExecute(null))
				{
					AddNewSortFilterCommand.Execute(null);
				}
				return true;
			}
			if (sortHotKey.Id == "EditSortsAction")
			{
				if (ManageItemsCommand.CanExecute(null))
				{
					ManageItemsCommand.Execute(null);
				}
				return true;
			}
			// Anything that is not one of the fixed actions is a saved sort, matched by its label
			// against the item text.
			if (Items.Count == 0)
			{
				return false;
			}
			// by exclusion of handling all specific actions above, the a generic action can now be assumed.

			foreach (OptionViewModel item in Items)
			{
				if (item.Text == sortHotKey.Label)
				{
					// Goes through the setter, so the usual save and verify steps run.
					SelectedItem = item;
					return true;
				}
			}
			return false;
		}
		public void ShowSortsSelector()
		{
			if ((Items == null ? 0: Items.Count) <= 0)
			{ // does not apply if list is empty
				return;
			}

			// Row 0, the New Sort entry, is left out of the checkbox logic.
			var rowsToIgnore = new List<int> { 0 }; // first row is the New Sort option. It should not have a checkbox bc it's not selectable
			// Row 1 is the "-" separator and is passed as already checked.
			var checkedRows = new List<int>{ 1 }; // the second row is a blank line. It should not have a checkbox either. Only 'real' sorts should.

			var rows = new List<OptionViewModel> // the item list for the dialog's body
			{
				new OptionViewModel {Text = UIResources.SortDialogNewSortString}, // do not change the contained string here or code below will fail to make the match
				new OptionViewModel {Text = "-"} // for now, this is the method by which the warning actualy surfaces.
			};
			foreach (OptionViewModel item in Items)
			{
				rows.Add(item);
			}
			var result = CustomizeKeysViewModel.ShowSelectorDialog(UIResources.Sorts, rows, SelectedItem, "Text", checkedRows, rowsToIgnore); // Dialog's title
			if (result is OptionViewModel)
			{
				var selection = (OptionViewModel)result;
				// Choosing the separator does nothing.
				if (selection.Text == "-")
				{
					return;
				}
				// The New Sort row is identified by Value 0 together with the resource text, so
				// the text above must stay equal to that resource.
				if (selection.Value == 0 && selection.Text == UIResources.SortDialogNewSortString)
				{
					//new sort option. No error has to be honored for this choice.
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

		public string SortsDropDownTitle
		{
			get
			{
				// Falls back to the plain title until AssignHotKeys has run.
				if (string.IsNullOrEmpty(_sortsDropDownTitle))
				{
					_sortsDropDownTitle = UIResources.Sorts;
				}
				return _sortsDropDownTitle;
			}
			private set
			{
				_sortsDropDownTitle = value;
				OnPropertyChanged(nameof(SortsDropDownTitle));
			}
		}

		public string EditSortsTitle
		{
			get
			{
				if (string.IsNullOrEmpty(_editSortsTitle))
				{
					_editSortsTitle = UIResources.SortFilterSortTitle;
				}
				return _editSortsTitle;
			}
			private set
			{
				_editSortsTitle = value;
				OnPropertyChanged(nameof(EditSortsTitle));
			}
		}

		public string NewSortHotKey
		{
			get
			{
				// Never returns null, so bindings always get a string.
				return _newSortHotKey ?? string.Empty;
			}
			private set
			{
				_newSortHotKey = value;
				OnPropertyChanged(nameof(NewSortHotKey));
			}
		}
		#endregion Public properties
	}
}
