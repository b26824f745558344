using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using PRIVARA.Core;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Depreciation.Data;
using Properties = PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels.Depreciation
{
	/// <summary>
	/// The view model for the depreciation window
	/// </summary>
	public class DepreciationViewModel : Dialog.DialogViewModel
	{
		#region Fields

		private ObservableCollection<DepreciationContentViewModel> _content;
		private DepreciationContentViewModel _selectedContent;

		#endregion

		#region Constructors
		/// <summary>
		/// A public constructor for the depreciation window
		/// </summary>
		public DepreciationViewModel()
		{
			// Initialize the shared datastores
			ReportCategoriesData = new ReportCategoriesData();
			InvestmentCategoriesData = new InvestmentCategoriesData();
			DepreciationModelsData = new DepreciationModelsData();
			PurposesData = new PurposesData();

			// Set up the dialog
			DialogTitle = Properties.UIResources.DepreciationWindowTitle;
			CanResize = true;

			// Set up the window sizes
			DefaultHeight = 460;
			DefaultWidth = 778;
			MinimumHeight = 330;
			MinimumWidth = 778;

			// Initialize our commands
			InitializeCommands();

			// Load the content
			Content = LoadContent();

			// Selecting the first tab runs its NavigatedTo, which is where that tab restores its
			// selection.
			if (Content == null || Content.Count == 0) { return; }
			// Make the selected the first tab
			SelectedContent = Content[0];
		}

		#endregion

		#region Test Utilities
		private void ContentSwitchCallback(object state)
		{
		}

		#endregion
		#region Properties

		/// <summary>
		/// The data store for the report categories
		/// </summary>
		public static ReportCategoriesData ReportCategoriesData { get; private set; }

		/// <summary>
		/// The data store for the investment categories
		/// </summary>
		public static InvestmentCategoriesData InvestmentCategoriesData { get; private set; }

		/// <summary>
		/// The data store for the depreciation models
		/// </summary>
		public static DepreciationModelsData DepreciationModelsData { get; private set; }

		/// <summary>
		/// The data store for the depreciation purposes
		/// </summary>
		public static PurposesData PurposesData { get; private set; }

		/// <summary>
		/// The command invoked when the user selects the Close button
		/// </summary>
		public ICommand CloseCommand { get; private set; }

		/// <summary>
		/// The content contained in the window
		/// </summary>
		public ObservableCollection<DepreciationContentViewModel> Content
		{
			get { return _content; }
			set
			{
				if (_content == value) { return; }
				_content = value;
				OnPropertyChanged("Content");
			}
		}

		/// <summary>
		/// The selected content
		/// </summary>
		public DepreciationContentViewModel SelectedContent
		{
			get { return _selectedContent; }
			set
			{
				if (_selectedContent == value) { return; }
				if(_selectedContent != null)
				{
					// The old tab is told first so it can cache its selection before the new tab
					// restores its own.
					_selectedContent.NavigatingFrom();
				}
				_selectedContent = value;
				OnPropertyChanged("SelectedContent");
				if (_selectedContent != null)
				{
					_selectedContent.NavigatedTo();
				}
			}
		}

		#endregion

		#region Overrides
		/// <summary>
		/// Disposes the object
		/// </summary>
		/// <param name="native">Whether or not this is called directly from Dispose or by the gc. true if called from Dispose, else false.</param>
		protected override void Dispose(bool native)
		{
			base.Dispose(native);
			foreach (var content in Content)
			{
				content.Dispose();
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Executed when the close command is invoked
		/// </summary>
		private void CloseExecute()
		{
			if (CumulativeValuesAreInvalid()) { return; }// don't allow the window to close

			DialogService.Instance.CloseDialogByViewModel(this);
		}

		/// <summary>
		/// Checks to see if the cumulative values are valid
		/// </summary>
		/// <returns>true if invalid, false otherwise</returns>
		private bool CumulativeValuesAreInvalid()
		{
			// Get the depreciation models viewmodel, if it's not there, then return false
			if (Content == null || Content.Count < 3) { return false; }
			// The models tab is found by position, so LoadContent must keep it third in the list.
			var depModels = Content[2] as DepreciationModelsViewModel;
			if (depModels?.Models == null) { return false; }

			// For all the models, if the value is greater than 1, switch to the view, select
			// the item, enter edit mode, and show an error
			foreach (var model in depModels.Models)
			{
				if (model.Segments == null || model.Segments.Count == 0){ continue; }
				var lastSegment = model.Segments[model.Segments.Count -1];
				// Only the last segment is checked because it holds the table's running total; 1
				// stands for 100%.
				if (lastSegment.Cumulative > 1)
				{
					// Switches to the models tab, expands the model and opens its last factor for
					// editing before the error shows.
					SelectedContent = depModels;
					depModels.ExpandedItems.Clear();
					depModels.ExpandedItems.Add(model);
					depModels.SelectedItems.Clear();
					depModels.SelectedItems.Add(lastSegment);
					depModels.ItemToEdit = new KeyValuePair<object, string>(lastSegment, "Factor");
					var dialogService = new DialogUtility();
					dialogService.ShowError(string.Format(Properties.UIResources.DepreciationCumulativeError, model.Label));
					// Stops at the first failing model, so later ones are reported on the next
					// close attempt.
					return true;
				}
			}

			// otherwise
			return false;
			
		}

		/// <summary>
		/// Setup the window's commands
		/// </summary>
		private void InitializeCommands()
		{
			CloseCommand = new DelegateCommand(CloseExecute);
		}

		/// <summary>
		/// Load the content in the window
		/// </summary>
		private ObservableCollection<DepreciationContentViewModel> LoadContent()
		{
			// Create a report categories view model
			var reportCategories = new ReportCategoriesViewModel();

			// Create a investment categories view model
			var investmentCategories = new InvestmentCategoriesViewModel();

			// Create a model depreciation view model
			var depreciationModels = new DepreciationModelsViewModel();

			// Create a purposes view model
			var purposes = new PurposesViewModel();

			// The order here is the tab order, and CumulativeValuesAreInvalid reads index 2 as the
			// models tab.
			var content = new ObservableCollection<DepreciationContentViewModel>
			{
				reportCategories,
				investmentCategories,
				depreciationModels,
				purposes
			};

			return content;
		}

		#endregion
	}
}
