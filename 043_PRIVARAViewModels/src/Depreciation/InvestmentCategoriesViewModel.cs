using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using PRIVARA.Core;
using PRIVARA.ViewModels.Depreciation.Data;
using Properties = PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels.Depreciation
{
	/// <summary>
	/// The view model for the Investment Categories
	/// </summary>
	public class InvestmentCategoriesViewModel : DepreciationContentViewModel
	{
		#region Fields

		/// <summary>
		/// Holds category ids rather than view models, so the selection survives a reload that
		/// creates new view model instances.
		/// </summary>
		private readonly IList<int> _selectedCategoryCache;
		private readonly CollectionMonitor<ObservableCollection<InvestmentCategoryViewModel>> _categoryMonitor;
		private ObservableCollection<ReportCategoryViewModel> _reportCategories;
		#endregion

		#region Constructor
		/// <summary>
		/// The constructor for a <see cref="PRIVARA.ViewModels.Depreciation.InvestmentCategoriesViewModel"/>
		/// </summary>
		public InvestmentCategoriesViewModel()
		{
			_selectedCategoryCache = new List<int>();
			_categoryMonitor = new CollectionMonitor<ObservableCollection<InvestmentCategoryViewModel>>
			{
				MonitorPropertyChanged = true
			};
			// Each category saves itself as soon as it turns dirty, so there is no separate save
			// step.
			_categoryMonitor.PropertyChanged += OnCategoryPropertyChanged;
			_categoryMonitor.CollectionChanged += OnCategoryCollectionChanged;

			// Initialize the public properties
			Title = Properties.UIResources.DepreciationInvestmentCategoriesLabel;
			HeaderLabel = Properties.UIResources.DepreciationInvestmentCategoriesHeader;
			FilterLabel = Properties.UIResources.DepreciationInvestmentCategoriesFilterLabel;
			DeleteToolTip = Properties.UIResources.DepreciationInvestmentCategoryDeleteToolTip;
		}
		#endregion

		#region Properties

		/// <summary>
		/// A list of the investment categories
		/// </summary>
		public ObservableCollection<InvestmentCategoryViewModel> InvestmentCategories
		{
			get { return _categoryMonitor.Collection; }
			set
			{
				_categoryMonitor.Collection = value;
				OnPropertyChanged("InvestmentCategories");
			}
		}

		/// <summary>
		/// A list of the report categories
		/// </summary>
		public ObservableCollection<ReportCategoryViewModel> ReportCategories
		{
			get { return _reportCategories; }
			set
			{
				_reportCategories = value;
				OnPropertyChanged("ReportCategories");
			}
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Executed when our add command is invoked
		/// </summary>
		protected override void AddExecute(object parameter)
		{
			var newItem = DepreciationViewModel.InvestmentCategoriesData.AddInvestmentCategory(this);
			ItemToEdit = new KeyValuePair<object, string>(newItem, LabelPropertyName);
		}

		/// <summary>
		/// Executed when our delete command is invoked
		/// </summary>
		/// <param name="parameter">The parameter passed in with this command</param>
		protected override void DeleteExecute(object parameter)
		{
			if (parameter == null) { return; }
			var viewModel = parameter as InvestmentCategoryViewModel;
			if (viewModel == null) { return; }

			// Delete the category
			var message = GetSingleDeleteMessage(viewModel);
			ConfirmDelete(message, response =>
			{
				if (!response) { return; }
				// Delete this item
				DeselectItem(viewModel);
				DepreciationViewModel.InvestmentCategoriesData.DeleteInvestmentCategory(this, viewModel);
			});
		}

		/// <summary>
		/// Called to determine if delete can execute
		/// </summary>
		/// <param name="parameter">The parameter passed in with the command</param>
		/// <returns></returns>
		protected override bool DeleteCanExecute(object parameter)
		{
			// Make sure this investment category isn't in use
			var category = parameter as InvestmentCategoryViewModel;
			// well, if we're being called, then delete should work on the category
			if (category == null) { return true; }

			return !category.IsInUse;
		}

		/// <summary>
		/// Executed when our delete selected command is invoked
		/// </summary>
		protected override void DeleteSelectedExecute()
		{
			if (SelectedItems == null || SelectedItems.Count == 0) { return; }
			string message = null;
			if (SelectedItems.Count == 1)
			{
				var viewModel = SelectedItems[0] as InvestmentCategoryViewModel;
				if (viewModel != null)
				{
					message = GetSingleDeleteMessage(viewModel);
				}
			}
			else
			{
				message = string.Format(Properties.UIResources.DepreciationMultiDeleteConfirmation,
					Properties.UIResources.DepreciationMultiConfirmationInvestmentCategory);
			}
			if (message == null) { return; }
			ConfirmDelete(message, response =>
			{
				if (!response) { return; }
				// iterate throuh the selected items in reverse order
				for (var i = SelectedItems.Count - 1; i >= 0; i--)
				{
					var obj = SelectedItems[i];

					var viewModel = obj as InvestmentCategoryViewModel;
					// Returns rather than skips, so the first item that is not a category ends the
					// loop and leaves the items before it in place.
					if (viewModel == null) { return; }
					DeselectItem(viewModel);
					DepreciationViewModel.InvestmentCategoriesData.DeleteInvestmentCategory(this, viewModel);
				}
			});
		}

		protected override string ValidateName(object dataItem, string oldValue, string newValue)
		{
			return DepreciationDataUtility.ValidateNameString(
				InvestmentCategories.Select(category => category.Label),
				oldValue, 
				newValue,
				Properties.UIResources.DepreciationInvestmentCategoryEmptyError,
				Properties.UIResources.DepreciationInvestmentCategoryExistsError);
		}

		/// <summary>
		/// Disposes the object
		/// </summary>
		/// <param name="native">Whether or not this is called directly from Dispose or by the gc. true if called from Dispose, else false.</param>
		protected override void Dispose(bool native)
		{
			base.Dispose(native);
			if (InvestmentCategories != null)
			{
				foreach (var category in InvestmentCategories)
				{
					category.Dispose();
				}
			}
			if (ReportCategories != null)
			{
				foreach (var category in ReportCategories)
				{
					category.Dispose();
				}
			}
			_categoryMonitor.PropertyChanged -= OnCategoryPropertyChanged;
			_categoryMonitor.CollectionChanged -= OnCategoryCollectionChanged;
			_categoryMonitor.Dispose();
		}
		#endregion

		#region Methods

		/// <inheritdoc />
		public override void NavigatingFrom()
		{
			base.NavigatingFrom();
			CacheSelectedItems();
		}

		/// <inheritdoc />
		public override void NavigatedTo()
		{
			base.NavigatedTo();
			RestoreSelectedItems();
		}

		private void OnCategoryPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName != IsDirtyPropertyName) { return; }
			var category = sender as InvestmentCategoryViewModel;
			// Reacts only when a category becomes dirty, not when it is cleared again.
			if (category == null || !category.IsDirty) { return; }
			
			DepreciationViewModel.InvestmentCategoriesData.SaveInvestmentCategory(category);
		}

		private void OnCategoryCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
			{
				// Removed items are saved as well, which hands the deletion on to the data store.
				foreach (var category in e.OldItems.Cast<InvestmentCategoryViewModel>())
				{
					DepreciationViewModel.InvestmentCategoriesData.SaveInvestmentCategory(category);
				}
			}
			else if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
			{
				foreach (var category in e.NewItems.Cast<InvestmentCategoryViewModel>())
				{
					DepreciationViewModel.InvestmentCategoriesData.SaveInvestmentCategory(category);
				}
			}
		}

		/// <summary>
		/// Gets the message for a single delete confirmation
		/// </summary>
		/// <param name="viewModel"></param>
		private string GetSingleDeleteMessage(InvestmentCategoryViewModel viewModel)
		{
			return string.Format(Properties.UIResources.DepreciationDeleteConfirmation,
				viewModel.Label, Properties.UIResources.DepreciationConfirmationInvestmentCategory);
		}

		/// <summary>
		/// Caches the current selected investment categories
		/// </summary>
		private void CacheSelectedItems()
		{
			_selectedCategoryCache.Clear();
			if (SelectedItems == null || SelectedItems.Count == 0) { return; }

			// The cast throws if SelectedItems holds anything other than an investment category.
			var selectedIds = SelectedItems.Cast<InvestmentCategoryViewModel>().Select(category => category.Model.InvestmentCatId);
			foreach (var id in selectedIds)
			{
				_selectedCategoryCache.Add(id);
			}
		}

		/// <summary>
		/// Given the id's in the cache, select the items in the Investment Categories List
		/// </summary>
		private void RestoreSelectedItems()
		{
			if (_selectedCategoryCache == null || _selectedCategoryCache.Count == 0 ||
				InvestmentCategories == null || InvestmentCategories.Count == 0) { return; }

			foreach (var id in _selectedCategoryCache)
			{
				var existing = InvestmentCategories.FirstOrDefault(category => category.Model.InvestmentCatId == id);
				if (existing == null) { continue; }

				// We need to invoke this to guarantee that the Index has been set
				Dispatcher.BeginInvoke(new Action(() =>
				{
					SelectedItems.Add(existing);
				}));

			}
		}

		/// <summary>
		/// Load in the report and investment categories
		/// </summary>
		protected override void LoadData()
		{
			// Load in the report categories
			var reportCategories = DepreciationViewModel.ReportCategoriesData.LoadReportCategories();

			// Load in the investment categories
			var investmentCategories = DepreciationViewModel.InvestmentCategoriesData.LoadInvestmentCategories();
			
			// Update the items source for the report categories combo
			ReportCategories = new ObservableCollection<ReportCategoryViewModel>(reportCategories);

			InvestmentCategories = new ObservableCollection<InvestmentCategoryViewModel>(investmentCategories);
			
		}
		#endregion
	}
}
