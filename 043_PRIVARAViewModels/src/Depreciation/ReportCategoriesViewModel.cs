/*
 * Shows the depreciation report categories as an editable, selectable list and writes each change
 * back to the shared ReportCategoriesData store. A CollectionMonitor wraps the
 * ObservableCollection and raises both item property changes and collection changes. Dirty items
 * are saved as soon as IsDirty becomes true, and added or removed items are saved when the
 * collection changes. Deletes run inside a confirmation callback, and each item is deselected
 * before the store deletes it. Selection survives navigation: category ids are cached on leaving
 * and matching items are selected again on return.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using PRIVARA.Core;
using PRIVARA.ViewModels.Depreciation.Data;
using PRIVARA.Resources.Properties;

namespace PRIVARA.ViewModels.Depreciation
{
    public class ReportCategoriesViewModel : DepreciationContentViewModel
    {
        private readonly CollectionMonitor<ObservableCollection<ReportCategoryViewModel>> _categoryMonitor;

        public ReportCategoriesViewModel() {
            _selectedCategoryCache = new List<int>();
            // MonitorPropertyChanged must be true for OnCategoryPropertyChanged to receive item
            // changes. Both handlers hooked here are unhooked in Dispose.
            _categoryMonitor = new CollectionMonitor<ObservableCollection<ReportCategoryViewModel>> { MonitorPropertyChanged = true };
            _categoryMonitor.PropertyChanged += OnCategoryPropertyChanged;
            _categoryMonitor.CollectionChanged += OnCategoryCollectionChanged;

            Title = UIResources.DepreciationReportCategoriesLabel;
            HeaderLabel = UIResources.DepreciationReportCategoriesHeader;
            FilterLabel = UIResources.DepreciationReportCategoriesFilterLabel;
            DeleteToolTip = UIResources.DepreciationReportCategoryDeleteToolTip;
        }

        public ObservableCollection<ReportCategoryViewModel> ReportCategories {
            get => _categoryMonitor.Collection;
            set {
                _categoryMonitor.Collection = value;
                OnPropertyChanged(nameof(ReportCategories));
            }
        }

        protected override void AddExecute(Object parameter) {
            var reportCategory = DepreciationViewModel.ReportCategoriesData.AddReportCategory(this);
            ItemToEdit = new KeyValuePair<object, string>(reportCategory, LabelPropertyName);
        }

        protected override void DeleteExecute(Object parameter) {
            var viewModel = parameter as ReportCategoryViewModel;
            if (viewModel == null) return;

            var message = GetSingleDeleteMessage(viewModel);
            ConfirmDelete(message, response => {
                if (!response) return;
                // Deselecting first keeps the selection from holding a category that the store is
                // about to delete.
                DeselectItem(viewModel);
                DepreciationViewModel.ReportCategoriesData.DeleteReportCategory(this, viewModel);
            });
        }

        protected override Boolean DeleteCanExecute(Object parameter) {
            var viewModel = parameter as ReportCategoryViewModel;
            // A null or non-category parameter leaves the command enabled, and DeleteExecute then
            // ignores it. Categories with IsInUse set cannot be deleted.
            if (viewModel == null) return true;
            return !viewModel.IsInUse;
        }

        protected override void DeleteSelectedExecute() {
            if (SelectedItems == null || SelectedItems.Count == 0) return;

            string message = null;
            // With one selected item the message names that category's label. With two or more it
            // uses the generic multi-delete text. If the single item is not a
            // ReportCategoryViewModel, message stays null and the next check returns without
            // asking.
            if (SelectedItems.Count == 1) {
                var viewModel = SelectedItems[0] as ReportCategoryViewModel;
                if (viewModel != null)
                    message = GetSingleDeleteMessage(viewModel);
            }
            else message = String.Format(UIResources.DepreciationMultiDeleteConfirmation, UIResources.DepreciationMultiConfirmationReportCategory);

            if (message == null) return;
            ConfirmDelete(message, response => {
                if (!response) return;
                // Walking from the end keeps lower indices valid if deselecting shrinks
                // SelectedItems. With three selected, i runs 2, 1, 0.
                for (var i = SelectedItems.Count - 1; i >= 0; --i) {
                    var viewModel = SelectedItems[i] as ReportCategoryViewModel;
                    // A non-category entry ends the whole loop, so entries at lower indices are
                    // left undeleted.
                    if (viewModel == null) return;
                    DeselectItem(viewModel);
                    DepreciationViewModel.ReportCategoriesData.DeleteReportCategory(this, viewModel);
                }
            });  
        }

        protected override String ValidateName(Object dataItem, String oldValue, String newValue) {
            // Validation is given every current label plus the old and new values. The two
            // resource strings are the errors for an empty name and for a duplicate name.
            return DepreciationDataUtility.ValidateNameString(ReportCategories.Select(category => category.Label), 
                oldValue, newValue, UIResources.DepreciationReportCategoryEmptyError, UIResources.DepreciationReportCategoryExistsError);
        }

        protected override void Dispose(Boolean native) {
            base.Dispose(native);

            // Each category is disposed before the monitor's handlers are removed and the monitor
            // itself is disposed.
            if (ReportCategories != null)
                foreach (var category in ReportCategories)
                    category.Dispose();

            _categoryMonitor.PropertyChanged -= OnCategoryPropertyChanged;
            _categoryMonitor.CollectionChanged -= OnCategoryCollectionChanged;
            _categoryMonitor.Dispose();
        }

        /// <summary>
        /// Holds the ReportCategoryId of each selected item between NavigatingFrom and NavigatedTo.
        /// </summary>
        private readonly IList<Int32> _selectedCategoryCache;

        public override void NavigatingFrom() {
            base.NavigatingFrom();
            CacheSelectedItems();
        }

        public override void NavigatedTo() {
            base.NavigatedTo();
            RestoreSelectedItems();
        }

        private void OnCategoryPropertyChanged(Object sender, PropertyChangedEventArgs e) {
            // Only IsDirty changes count, and only a change to true triggers a save.
            if (e.PropertyName != IsDirtyPropertyName) return;
            var viewModel = sender as ReportCategoryViewModel;
            if (viewModel == null || !viewModel.IsDirty) return;
            DepreciationViewModel.ReportCategoriesData.SaveReportCategory(viewModel);
        }

        private void OnCategoryCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e) {
            // Removed and added items both go to SaveReportCategory. Other actions, such as
            // Replace, Move or Reset, are ignored.
            if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null) {
                foreach (ReportCategoryViewModel viewModel in e.OldItems)
                    DepreciationViewModel.ReportCategoriesData.SaveReportCategory(viewModel);
            }
            else if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null) {
                foreach (ReportCategoryViewModel viewModel in e.NewItems)
                    DepreciationViewModel.ReportCategoriesData.SaveReportCategory(viewModel);
            }
        }

        private String GetSingleDeleteMessage(ReportCategoryViewModel viewModel) {
            return String.Format(UIResources.DepreciationDeleteConfirmation, viewModel.Label, UIResources.DepreciationConfirmationReportCategory);
        }

        private void CacheSelectedItems() {
            _selectedCategoryCache.Clear();
            if (SelectedItems == null || SelectedItems.Count == 0) return;
            var selectedCategoryIds = SelectedItems
                .Cast<ReportCategoryViewModel>().Select(category => category.ReportCategoryId);
            foreach (var id in selectedCategoryIds)
                _selectedCategoryCache.Add(id);
        }

        private void RestoreSelectedItems() {
            if (_selectedCategoryCache == null || _selectedCategoryCache.Count == 0 ||
                ReportCategories == null || ReportCategories.Count == 0)
                return;
            // An id with no matching category in the current list is skipped. For example, with
            // cached ids 4 and 7 and only 7 present, one add is queued.
            foreach (var id in _selectedCategoryCache) {
                var existing = ReportCategories.FirstOrDefault(category => category.ReportCategoryId == id);
                if (existing != null)
                    Dispatcher.BeginInvoke(new Action(() => SelectedItems.Add(existing)));
            }
        }

        protected override void LoadData() {
            IList<ReportCategoryViewModel> reportCategories = DepreciationViewModel.ReportCategoriesData.LoadReportCategories();
            // Assigning through the property passes the new collection to the monitor and raises
            // the change notification.
            ReportCategories = new ObservableCollection<ReportCategoryViewModel>(reportCategories);
        }
    }
}
