/*
 * Lists depreciation models through a filtered ListCollectionView and saves each model through
 * DepreciationViewModel.DepreciationModelsData when one of its properties changes or it is added
 * to or removed from the collection. A CollectionMonitor wraps the Models collection and forwards
 * item property changes and collection changes to this class. Deletes first check whether a model
 * is in use, and warn instead of deleting if so; otherwise they go through ConfirmDelete. On
 * navigation, the selected and expanded items are cached as integer ids and mapped back onto the
 * model objects that LoadData creates on return.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using PRIVARA.Core;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Depreciation.Data;
using PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels.Depreciation
{
	public class DepreciationModelsViewModel : DepreciationContentViewModel
	{
		/// <summary>
		/// Watches the current Models collection, raising PropertyChanged for its items and
		/// CollectionChanged for the collection, and is replaced along with the collection in the
		/// Models setter.
		/// </summary>
		private readonly CollectionMonitor<ObservableCollection<DepreciationModelViewModel>> _modelMonitor;
		/// <summary>
		/// The three caches hold database ids rather than object references, because LoadData
		/// replaces every model object on return.
		/// </summary>
		private readonly IList<int> _selectedModelsCache;
		private readonly IList<int> _selectedSegmentsCache;
		private readonly IList<int> _expandedModelsCache;
		private IList<KeyValuePair<int, string>> _depreciationMethods;
		private IList<KeyValuePair<int, string>> _conventions;
		private System.Windows.Data.ListCollectionView _modelsView;

		public DepreciationModelsViewModel()
		{
			_selectedSegmentsCache = new List<int>();
			_selectedModelsCache = new List<int>();
			_expandedModelsCache = new List<int>();

			_modelMonitor = new CollectionMonitor<ObservableCollection<DepreciationModelViewModel>>
			{
				MonitorPropertyChanged = true
			};
			_modelMonitor.PropertyChanged += OnModelPropertyChanged;
			_modelMonitor.CollectionChanged += OnModelCollectionChanged;

			Title = UIResources.DepreciationModelsLabel;
			HeaderLabel = UIResources.DepreciationModelsHeader;
			FilterLabel = UIResources.DepreciationModelsFilterLabel;
			ShowExpansion = false;
		}

		public System.Windows.Data.ListCollectionView ModelsView
		{
			get { return _modelsView; }
			set
			{
				// Detaches FilterModels from the old view so that view stops calling back into
				// this instance.
				if (_modelsView != null)
				{
					_modelsView.Filter = null;
				}

				if (value != null)
				{
					value.Filter = FilterModels;
				}

				_modelsView = value;
				OnPropertyChanged(nameof(ModelsView));
			}
		}

		public ObservableCollection<DepreciationModelViewModel> Models
		{
			get { return _modelMonitor.Collection; }
			set
			{
				_modelMonitor.Collection = value;
				OnPropertyChanged(nameof(Models));
				// Each new collection gets a new view, so the filter is attached again through the
				// ModelsView setter.
				ModelsView = new System.Windows.Data.ListCollectionView(_modelMonitor.Collection);
			}
		}

		public IList<KeyValuePair<int, string>> DepreciationMethods
		{
			get { return _depreciationMethods; }
			set
			{
				_depreciationMethods = value;
				OnPropertyChanged(nameof(DepreciationMethods));
			}
		}

		public IList<KeyValuePair<int, string>> Conventions
		{
			get { return _conventions; }
			set
			{
				_conventions = value;
				OnPropertyChanged(nameof(Conventions));
			}
		}

		protected override void AddExecute(object parameter)
		{
			var newModel = DepreciationViewModel.DepreciationModelsData.AddDepreciationModel(this);
			// Pairs the new model with LabelPropertyName as the edit target.
			ItemToEdit = new KeyValuePair<object, string>(newModel, LabelPropertyName);
		}

		protected override void DeleteExecute(object parameter)
		{
			if (!(parameter is DepreciationModelViewModel viewModel)) { return; }

			// A model in use for depreciation purposes only produces a warning and is never
			// deleted.
			if (viewModel.IsInUseInDepreciatonPurposes)
			{
				DialogService.Instance.ShowMessage(string.Format(UIResources.DepreciationCannotDeleteMessage, viewModel.Label), UIResources.DepreciationInUseHeader, false, mode: PrivaraMessageBoxModes.Warning);
				return;
			}

			ConfirmDelete(GetSingleDeleteMessage(viewModel), response =>
			{
				if (!response) { return; }
				// Deselects before deleting, so SelectedItems does not keep a removed model.
				DeselectItem(viewModel);
				DepreciationViewModel.DepreciationModelsData.DeleteDepreciationModel(this, viewModel);
			});
		}

		protected override bool DeleteCanExecute(object parameter)
		{
			// A parameter that is not a model leaves the command enabled; a model is enabled only
			// while IsInUse is false.
			if (!(parameter is DepreciationModelViewModel viewModel)) { return true; }
			return !viewModel.IsInUse;
		}

		protected override void DeleteSelectedExecute()
		{
			if (SelectedItems == null || SelectedItems.Count == 0) { return; }

			string message = null;
			bool anyInUse = SelectedItems.Any(s => s is DepreciationModelViewModel model && model.IsInUseInDepreciatonPurposes);

			// The message is chosen by case. One selected model gets the single cannot-delete or
			// single confirmation text. Several items with any in use get the multi cannot-delete
			// text, and several items with none in use get the multi confirmation. A single item
			// that is not a model leaves the message null and stops below.
			if (SelectedItems.Count == 1)
			{
				if (SelectedItems[0] is DepreciationModelViewModel viewModel)
				{
					if (anyInUse)
					{
						message = string.Format(UIResources.DepreciationCannotDeleteMessage, viewModel.Label);
					}
					else
					{
						message = GetSingleDeleteMessage(viewModel);
					}
				}
			}
			else if (anyInUse)
			{
				message = string.Format(UIResources.DepreciationCannotDeleteMultiMessage, UIResources.DepreciationMultiConfirmationModels);
			}
			else
			{
				message = GetMultiDeleteMessage();
			}

			if (message == null) {return;}

			// If any selected model is in use, only a warning is shown and nothing is deleted.
			if (anyInUse)
			{
				DialogService.Instance.ShowMessage(message, UIResources.DepreciationInUseHeader, false, mode: PrivaraMessageBoxModes.Warning);
				return;
			}

			ConfirmDelete(message, response =>
			{
				if (!response) { return; }

				// Iterates from the end because DeselectItem removes each entry from
				// SelectedItems. For example, with three items, indexes 2, 1 and 0 are handled in
				// that order, and each index is still valid.
				for (var index = SelectedItems.Count - 1; index >= 0; index--)
				{
					if (!(SelectedItems[index] is DepreciationModelViewModel viewModel)) { return; }
					DeselectItem(viewModel);
					DepreciationViewModel.DepreciationModelsData.DeleteDepreciationModel(this, viewModel);
				}
			});
		}

		protected override bool DeleteSelectedCanExecute()
		{
			if (SelectedItems == null || SelectedItems.Count == 0) { return false; }
			// Enabled only when every selected item is a model that is not in use, so any selected
			// segment disables the command.
			return SelectedItems.Select(item => item as DepreciationModelViewModel)
				.All(viewModel => viewModel != null && !viewModel.IsInUse);
		}

		protected override string ValidateName(object dataItem, string oldValue, string newValue)
		{
			// Checks the new name against the labels of all models, not only those passing the
			// filter, using the model-specific empty and duplicate error texts.
			return DepreciationDataUtility.ValidateNameString(Models.Select(model => model.Label),
				oldValue, newValue, UIResources.DepreciationModelEmptyError,
				UIResources.DepreciationModelExistsError);
		}

		protected override void FilterData()
		{
			base.FilterData();
			// ModelsView is null until Models is first assigned, and LoadData clears FilterText
			// before that happens, hence the null check.
			ModelsView?.Refresh();
		}

		public override void NavigatingFrom()
		{
			base.NavigatingFrom();
			CacheSelectedItems();
			CacheExpandedItems();
		}

		public override void NavigatedTo()
		{
			// Runs LoadData, which replaces Models, so expansion and selection can only be
			// restored after it.
			base.NavigatedTo();

			RestoreExpandedItems();
			RestoreSelectedItems();
		}

		protected override void Dispose(bool native)
		{
			base.Dispose(native);
			if (Models != null)
			{
				foreach (var model in Models)
				{
					model.Dispose();
				}
			}

			_modelMonitor.PropertyChanged -= OnModelPropertyChanged;
			_modelMonitor.CollectionChanged -= OnModelCollectionChanged;
			_modelMonitor.Dispose();
		}

		private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!(sender is DepreciationModelViewModel viewModel)) { return; }
			switch (e.PropertyName)
			{
				// Mirrors the model's own IsExpanded flag into ExpandedItems.
				case nameof(viewModel.IsExpanded):
					if (viewModel.IsExpanded)
					{
						ExpandItem(viewModel);
					}
					else
					{
						CollapseItem(viewModel);
					}
					break;
				case IsDirtyPropertyName:
					// Saves and commits the view's edit only when the model becomes dirty; a
					// change back to clean does nothing.
					if (viewModel.IsDirty)
					{
						DepreciationViewModel.DepreciationModelsData.SaveDepreciationModel(viewModel);
						ModelsView.CommitEdit();
					}
					break;
				default:
					// Any other property change saves the model straight away.
					DepreciationViewModel.DepreciationModelsData.SaveDepreciationModel(viewModel);
					break;
			}
		}

		private void OnModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Only Remove and Add are handled; other collection actions save nothing.
			if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
			{
				foreach (DepreciationModelViewModel viewModel in e.OldItems)
				{
					CollapseItem(viewModel);
					DepreciationViewModel.DepreciationModelsData.SaveDepreciationModel(viewModel);
				}
			}
			else if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
			{
				foreach (DepreciationModelViewModel viewModel in e.NewItems)
				{
					DepreciationViewModel.DepreciationModelsData.SaveDepreciationModel(viewModel);
				}
			}
		}

		private bool FilterModels(object viewModel)
		{
			// An empty or whitespace filter shows every row, including rows that are not models.
			if (string.IsNullOrWhiteSpace(FilterText)) { return true; }

			if (!(viewModel is DepreciationModelViewModel model)) { return false; }

			var filterText = FilterText.ToLower();
			var label = model.Label;
			var method = DepreciationViewModel.DepreciationModelsData.GetDepreciationMethodById(model.DepreciationMethodId);
			var recoveryPeriod = model.RecoveryPeriods.FirstOrDefault(period => period.Id == model.RecoveryPeriod);
			// Falls back to the numeric RecoveryPeriod when no matching period label exists, so
			// the filter can still match the number.
			var periodStr = recoveryPeriod != null ? recoveryPeriod.Label : model.RecoveryPeriod.ToString(CultureInfo.InvariantCulture);
			var convention = DepreciationViewModel.DepreciationModelsData.GetConventionById(model.ConventionId);
			// Rate is formatted with two decimals in the current culture, for example 7.5 becomes
			// "7.50" where the decimal separator is a point, so a filter of "7.5" matches it. A
			// disabled rate matches the not-applicable label instead.
			var rateStr = model.RateEnabled ? model.Rate.ToString("F2") : UIResources.DisabledNotApplicableCellLabel;
			
			// The match is a case-insensitive substring test, where any one of the five displayed
			// values is enough.
			return label.ToLower().Contains(filterText)
				|| method.Value.ToLower().Contains(filterText)
				|| periodStr.ToLower().Contains(filterText)
				|| convention.Value.ToLower().Contains(filterText)
				|| rateStr.ToLower().Contains(filterText);
		}

		private string GetSingleDeleteMessage(DepreciationModelViewModel viewModel)
		{
			return string.Format(UIResources.DepreciationDeleteConfirmation, viewModel.Label,
				UIResources.DepreciationMultiConfirmationModel);
		}

		private string GetMultiDeleteMessage()
		{
			return string.Format(UIResources.DepreciationMultiDeleteConfirmation,
				UIResources.DepreciationMultiConfirmationModels);
		}

		private void CacheSelectedItems()
		{
			// Both caches are cleared first, so an empty selection leaves no stale ids behind.
			_selectedModelsCache.Clear();
			_selectedSegmentsCache.Clear();

			if (SelectedItems == null || SelectedItems.Count == 0) { return; }

			foreach (var item in SelectedItems)
			{
				if (item is DepreciationModelViewModel model)
				{
					_selectedModelsCache.Add(model.Model.ModelsDepreciationId);
				}
				else if (item is DepreciationModelSegmentViewModel segment)
				{
					_selectedSegmentsCache.Add(segment.Model.ModelDepreciationSegmentId);
				}
			}
		}

		private void CacheExpandedItems()
		{
			_expandedModelsCache.Clear();

			// Assumes every expanded item is a model, since Cast throws on any other type.
			foreach (var id in ExpandedItems.Cast<DepreciationModelViewModel>().Select(model => model.Model.ModelsDepreciationId))
			{
				_expandedModelsCache.Add(id);
			}
		}

		private void RestoreSelectedItems()
		{
			if (Models == null || Models.Count == 0) { return; }
			if (_selectedModelsCache != null && _selectedModelsCache.Count > 0)
			{
				foreach (var id in _selectedModelsCache)
				{
					var existing = Models.FirstOrDefault(model => model.Model.ModelsDepreciationId == id);
					if (existing == null) { continue; }
					// The add is queued on the dispatcher rather than done at once, so selection
					// is restored in a later dispatcher pass after the reload.
					Dispatcher.BeginInvoke(new Action(() =>
					{
						SelectedItems.Add(existing);
					}));

					// Segment ids are only searched for inside restored selected models, so a
					// cached segment whose model was not selected is not restored.
					if (_selectedSegmentsCache != null && _selectedSegmentsCache.Count > 0)
					{
						foreach (var segmentId in _selectedSegmentsCache)
						{
							var existingSegment =
								existing.Segments.FirstOrDefault(
									segment => segment.Model.ModelDepreciationSegmentId == segmentId);

							if (existingSegment == null) { continue; }
							Dispatcher.BeginInvoke(new Action(() =>
							{
								SelectedItems.Add(existingSegment);
							}));
						}
					}
				}
			}
		}

		private void RestoreExpandedItems()
		{
			if (Models == null || Models.Count == 0 ||
				_expandedModelsCache == null || _expandedModelsCache.Count == 0)
			{
				return;
			}

			foreach (var id in _expandedModelsCache)
			{
				var existing = Models.FirstOrDefault(model => model.Model.ModelsDepreciationId == id);
				if (existing != null)
				{
					// Adds the item straight to ExpandedItems without setting the model's
					// IsExpanded.
					ExpandedItems.Add(existing);
				}
			}

		}

		protected override void LoadData()
		{
			// Clears the filter before the reload; NavigatedTo then puts the cached filter back.
			FilterText = string.Empty;
			var loadedModels = DepreciationViewModel.DepreciationModelsData.LoadDepreciationModels(true);
			var loadedMethods = DepreciationViewModel.DepreciationModelsData.LoadDepreciationMethods();
			var loadedConventions = DepreciationViewModel.DepreciationModelsData.LoadConventions();

			Models = new ObservableCollection<DepreciationModelViewModel>(loadedModels);
			DepreciationMethods = loadedMethods;
			Conventions = loadedConventions;

			// Purposes are loaded only if not already present, and in-use flags are updated only
			// if purpose data is then available.
			if (!DepreciationViewModel.PurposesData.HasPurposeData)
			{
				DepreciationViewModel.PurposesData.LoadPurposes(true);
			}

			if (DepreciationViewModel.PurposesData.HasPurposeData)
			{
				foreach (var model in Models)
				{
					DepreciationViewModel.PurposesData.UpdateDepreciationModelInUseFlag(model);
				}
			}
		}
	}
}
