namespace PRIVARA.ViewModels.Flyout
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Data;
	using System.Linq;
	using System.Collections.Specialized;

	using Classes;
	using EventManager;
	using CaseList;

	/// <summary>
	/// Base for flyouts that show a table of cases from the main case list, reload it when that
	/// list or its sorting changes, and step through search matches.
	/// </summary>
	public abstract class CaseTableFlyoutViewModel : CaseFlyoutViewModel
	{
		#region Private Properties
		private readonly localEventCl _lclEvent = new localEventCl();

		// Note this could and should be a CaseListViewModelBase if anything outside of the CaseList is ever used.
		// But at the time of development, only the CaseList could be used
		private DataView _caseData;
		private ObservableCollection<DataRowView> _selectedCases;
		private TableSearchViewModel _searchProvider;
		private DataRowView _bringCaseIntoView;

		private bool _allCases;
		protected bool _currSortFilterAttChanged;
		private Action<object, PhdEventArgs<DataRow>> _currentCaseDataUpdated;

		// This flags to not mark the view-model dirty when something other than user usage changes it
		protected bool _ignoreDirty;
		#endregion

		#region Public Properties
		/// <inheritdoc />
		public abstract override string InteractionKey { get; }

		/// <summary>
		/// The observable collection of cases to display
		/// </summary>
		public DataView CaseData
		{
			get { return _caseData; }
			set
			{
				if (_caseData != null)
				{
					// Unhook from the old view and from every default view of its DataSet, so a
					// replaced view no longer raises events here.
					_caseData.ListChanged -= CaseDataListChanged;

					if (_caseData.Table.DataSet != null)
					{
						foreach (var t in _caseData.Table.DataSet.Tables)
						{
							((DataTable)t).DefaultView.ListChanged -= CaseDataListChanged;
						}
					}
				}

				if (value != null)
				{
					value.ListChanged += CaseDataListChanged;

					if (value.Table.DataSet != null)
					{
						// Every default view in the DataSet is hooked, so changes in related
						// tables also refresh this flyout and can mark it dirty.
						foreach (var t in value.Table.DataSet.Tables)
						{
							((DataTable)t).DefaultView.ListChanged += CaseDataListChanged;
						}
					}
				}

				// set
				_caseData = value;
				OnPropertyChanged("CaseData");
				OnPropertyChanged("EmptyCases");
				OnPropertyChanged("AllCases");
				OnPropertyChanged("ActiveCaseId");
			}
		}

		/// <summary>
		/// The collection of selected cases in the table
		/// </summary>
		public ObservableCollection<DataRowView> SelectedCases
		{
			get { return _selectedCases; }
			set
			{
				if (_selectedCases != null)
				{
					_selectedCases.CollectionChanged -= SelectedCasesCollectionChanged;
				}

				if (value != null)
				{
					value.CollectionChanged += SelectedCasesCollectionChanged;
				}

				_selectedCases = value;
				OnPropertyChanged("SelectedCases");
			}
		}

		/// <summary>
		/// View Model to handle all search functionalities
		/// </summary>
		public TableSearchViewModel SearchProvider
		{
			get { return _searchProvider; }
			set
			{
				_searchProvider = value;
				OnPropertyChanged("SearchProvider");
			}
		}

		/// <summary>
		/// Variable created solely for grids to make sure grid scrolls to visualize selected case in view
		/// </summary>
		public DataRowView BringCaseIntoView
		{
			get { return _bringCaseIntoView; }
			set
			{
				_bringCaseIntoView = value;
				OnPropertyChanged("BringCaseIntoView");
			}
		}

		/// <inheritdoc />
		public override bool EmptyCases
		{
			get { return CaseData == null || CaseData.Count == 0; }
		}

		/// <inheritdoc />
		public override bool AllCases
		{
			get { return _allCases; }
			set
			{
				_allCases = value;
				OnPropertyChanged("AllCases");
			}
		}

		public ICollection<int> CaseIdsToAddOnLoad { get; set; }
		#endregion

		#region Protected Methods
		protected abstract override int GetCaseId(object dataItem);

		protected abstract DataView LoadCases();

		public abstract void AddInitialCases();

		/// <summary>
		/// Raised by the case view and by every default view in its DataSet. EmptyCases is always
		/// refreshed, but an empty or non-DataView sender stops before the flyout is marked dirty.
		/// </summary>
		protected virtual void CaseDataListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
		{
			var data = sender as DataView;

			OnPropertyChanged("EmptyCases");

			if (data == null || data.Count == 0)
			{
				return;
			}

			// Reloads and other programmatic changes set _ignoreDirty so they do not count as user
			// edits.
			if (!_ignoreDirty)
			{
				IsDirty = true;
			}

			OnPropertyChanged("CaseData");
			OnPropertyChanged("AllCases");
			OnPropertyChanged("ActiveCaseId");
		}

		protected virtual void SelectedCasesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) { }
        #endregion

        #region Private Methods
        private void SearchProviderPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// If the searching changed
			if (e.PropertyName != "Results") return;

			// On every new result set the first match is selected and scrolled into view.
			if (SearchProvider.ResultCount > 0 && SelectedCases != null)
			{
				SelectAndView(SearchProvider.Results[0]);
			}
		}

		protected override void OnSortChanged(SortFieldViewModelCollection fields)
		{
			base.OnSortChanged(fields);

			// Update the page
			UpdateOnSortChanged();
		}

		protected override void InitializeViewModel()
		{
			base.InitializeViewModel();

			// Register events
			RegisterEventHandlers();

			// Set the observable collection of selected cases from the grid
			SelectedCases = new ObservableCollection<DataRowView>();

			// Initialize the search
			SearchProvider = new TableSearchViewModel(GetCaseId, GoToNextCase);
			// Subscribed after SearchProvider is assigned, so the reload below already raises
			// Results through this handler.
			SearchProvider.PropertyChanged += SearchProviderPropertyChanged;

			_currentCaseDataUpdated = OnCurrentCaseDataUpdated;
			// The delegate is kept in a field so Dispose can remove this same handler.
			LclEvent.addEventItem("CaseList_CurrentCaseListDataUpdated", _currentCaseDataUpdated);

			// Update the page on load
			UpdateOnSortChanged();
		}

		protected override void Dispose(bool native)
		{
			base.Dispose(native);

			if (_searchProvider != null)
			{
				_searchProvider.PropertyChanged -= SearchProviderPropertyChanged;
			}

			// Setting these to null runs the setters, which unhook the list and collection
			// handlers.
			CaseData = null;
			SelectedCases = null;

			LclEvent.removeEventHandler(_currentCaseDataUpdated);
		}

		protected virtual DataView GetCaseSearchData()
		{
			return CaseData;
		}

		private bool OnCaseListLoaded(object sender, PhdEventArgs<String> ea)
		{
			// One-shot handler: it removes itself, so only the next CaseList_Loaded triggers a
			// reload.
			_lclEvent.removeEventHandler(_onCasListLoaded);

			// Is this view also waiting on CaseList to reload cases?
			if (_waitingOnCaseList)
			{
				ReloadCases();
			}

			_waitingOnCaseList = false;
			return false;
		}

		/// <summary>
		/// Fills the case data with the cases from the case list
		/// </summary>
		protected void ReloadCases()
		{
			// Is the MainCaseList done loading its data?
			if (CaseListViewModel.Instance.Loading)
			{
				_waitingOnCaseList = true;
				_onCasListLoaded = OnCaseListLoaded;
				// Removing before adding keeps repeated calls during one load from registering the
				// handler twice.
				_lclEvent.removeEventHandler(_onCasListLoaded);
				_lclEvent.addEventItem("CaseList_Loaded", _onCasListLoaded);
				return;
			}
			_waitingOnCaseList = false;

			// Return case data to initial state
			CaseData = null;

			CaseData = LoadCases();

			// Connect the data
			SearchProvider.Data = GetCaseSearchData();
			_currSortFilterAttChanged = false;
		}

		// Respond to when the Main Case List gets new cases
		protected virtual void OnCurrentCaseDataUpdated(object sender, PhdEventArgs<DataRow> e)
		{
			// Events without a DataRow payload are ignored.
			if (!(e.Data is DataRow)) return;

			_currSortFilterAttChanged = true;
			ReloadCases();
		}

		private void UpdateOnSortChanged()
		{
			// Null until InitializeViewModel has set it, so sort changes before initialization do
			// nothing.
			if (SearchProvider == null) return;

			// Update Search Provider
			SearchProvider.UpdateSearchColumns(SortFields);

			// Update grid
			_currSortFilterAttChanged = true;
			ReloadCases();

			// Reset the columns selected by the case list page
			SearchProvider.ResetSelectedColumn();

			// We just loaded for the first time
			IsDirty = false;
		}

		private void SelectAndView(DataRowView dataItem)
		{
			SelectedCases.Clear();
			SelectedCases.Add(dataItem);
			BringCaseIntoView = dataItem;
		}

		protected CaseTableFlyoutViewModel() : base(false) {}
		#endregion

		private Func<object, PhdEventArgs<String>, bool> _onCasListLoaded;
		private bool _waitingOnCaseList;

		/// <summary>
		/// Selects the match after the last selected case, wrapping to the first match. When the
		/// last selection is not itself a match, the search walks forward through the full data
		/// from that row. Example: data rows 0-4, matches at 1 and 3, last selected row 2: row 3 is
		/// chosen. Last selected row 4: wraps to match 1.
		/// </summary>
		private void GoToNextCase()
		{
			if (SearchProvider == null || SearchProvider.Results == null || SearchProvider.Results.Count == 0)
			{
				return;
			}

			DataRowView nextItem = null;
			if (SelectedCases.Count == 0)
			{
				nextItem = SearchProvider.Results[0];
			}
			else if (SearchProvider.Results.Contains(SelectedCases[SelectedCases.Count - 1]))
			{
				// Index of last item in selection
				int indexOfLast = SearchProvider.Results.IndexOf(SelectedCases[SelectedCases.Count - 1]);
				nextItem = indexOfLast == SearchProvider.ResultCount - 1 ? SearchProvider.Results[0] : SearchProvider.Results[indexOfLast + 1];
			}
			else
			{
				var last = SelectedCases[SelectedCases.Count - 1];
				var idx = SearchProvider.Data.Cast<DataRowView>().ToList().IndexOf(last);

				// The selected row is not in the searched data, so the selection stays unchanged.
				if (idx < 0)
				{
					return;
				}

				int dataLastIdx = SearchProvider.Data.Count - 1;

				if (idx == dataLastIdx)
				{
					nextItem = SearchProvider.Results[0];
				}
				else
				{
					for (int i = SearchProvider.Data.Count, j = idx + 1; j < i; j++)
					{
						var o = SearchProvider.Data[j];
						if (SearchProvider.Results.Contains(o))
						{
							nextItem = o;
							break;
						}

						// Reached only when no match follows the selection, so the search wraps to
						// the first match.
						if (j == dataLastIdx)
						{
							nextItem = SearchProvider.Results[0];
						}
					}
				}
			}

			if (nextItem == null) return;

			SelectAndView(nextItem);
		}
	}
}
