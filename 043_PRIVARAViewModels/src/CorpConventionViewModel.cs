/*
 * Backs the conventions dialog with a single shared view model that loads convention records into
 * WorkList and wraps each one in a ConventionItem held in _conventionsList. Compare1 is a filtered
 * view over those wrappers, and Compare2 is set only while two conventions are compared side by
 * side. The list selection decides which commands are enabled: two selected items allow Compare,
 * and one allows Clone or SetDefault. Edits made in a wrapper come back through the OnUnitChange
 * callback, and SaveChanges writes WorkList to the store and then rebuilds everything through
 * LoadData. The case's active convention id is cached on each rebuild; IsDirty compares against
 * it, and CancelChanges and Remove restore it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.Core.Extensions;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.PHD.EcoEngine;

namespace PRIVARA.ViewModels
{
    public class CorpConventionViewModel : PhdBaseViewModel<CorpConventionCl>, IDialogViewModel
    {
        /// <summary>
        /// Lazily created shared instance. It is volatile so that the double-checked lock in
        /// Instance reads a reference that has been published.
        /// </summary>
        private static volatile CorpConventionViewModel _csVm;
        private static readonly object StopLock = new object();

        /// <summary>
        /// Work structure created with this view model as parent. It loads the full convention list
        /// and is also assigned to WorkStruct, which saves the list.
        /// </summary>
        private readonly CorpConventionCl _workStruc;
        private string _filterText = string.Empty;
        /// <summary>
        /// Highest CorpConventionId seen on any load. It is never lowered, and CloneItem
        /// pre-increments it to give a new convention its id.
        /// </summary>
        private int _lastId;
        private double _parentWidth;
        private bool _comparing;
        private bool _inSingleUserMode;
        /// <summary>
        /// Case's CorpConventionId captured in Initialize. IsDirty compares against it, and
        /// CancelChanges and Remove write it back to the case.
        /// </summary>
        private int _cachedActiveConventionId;
        private bool _dataIsLoading;
        /// <summary>
        /// Outside comparison this is the view over every wrapper. During comparison it is a view
        /// over a one-item list holding the first compared convention.
        /// </summary>
        private ListCollectionView _compare1;
        private SortableObservableCollection<ConventionItem> _compare2;
        private SortableObservableCollection<ConventionItem> _conventionsList;
        /// <summary>
        /// Copy of the current list selection; command availability depends on its Count.
        /// </summary>
        private readonly List<ConventionItem> _selectedItems = new List<ConventionItem>();
        /// <summary>
        /// Pairs an item with the name of the property to edit. Clone sets it to the new wrapper
        /// and "Label".
        /// </summary>
        private KeyValuePair<object, string> _itemToEdit;
        private string _dialogRightTitle;
        private string _automationId;

        public static CorpConventionViewModel Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists, and the inner check
                // stops two threads from each building one. _csVm is assigned only after
                // construction and MoveCurrentToFirst finish.
                if (_csVm == null)
                    lock (StopLock)
                        if (_csVm == null)
                        {
                            var c = new CorpConventionViewModel();
                            c.WorkList.MoveCurrentToFirst();
                            _csVm = c;
                        }
                return _csVm;
            }
        }

        /// <summary>
        /// Clear this instance.
        /// </summary>
        public static void Clear()
        {
            // After this, the next Instance access builds a fresh view model, and its constructor
            // loads CorpUnitViewModel again.
            _csVm?.Dispose(true);
            _csVm = null;
        }

        /// <summary>
        /// Compare Command
        /// </summary>
        public DelegateCommand CompareCommand { get; set; }

        /// <summary>
        /// End Compare Command
        /// </summary>
        public DelegateCommand EndCompareCommand { get; set; }

        /// <summary>
        /// Clone Command
        /// </summary>
        public DelegateCommand CloneCommand { get; set; }

        /// <summary>
        /// Save Command
        /// </summary>
        public DelegateCommand SaveCommand { get; set; }

        /// <summary>
        /// SetDefault Command
        /// </summary>
        public DelegateCommand SetDefaultCommand { get; set; }

        public string AutomationId
        {
            get { return _automationId; }
            set
            {
                _automationId = value;
            }
        }

        #region Public Properties

        /// <summary>
        /// Filter Text
        /// </summary>
        public string FilterText
        {
            get
            {
                return _filterText;
            }

            set
            {
                // Setting the same value does nothing. A new value refreshes the views with the
                // predicates already installed by UpdateFilter; it does not install them.
                if (_filterText == value)
                    return;
                _filterText = value;
                RaisePropertyChanged(nameof(FilterText));
                RefreshFilter();
            }
        }

        /// <summary>
        /// Comparing
        /// </summary>
        public bool Comparing
        {
            get { return _comparing; }
            set
            {
                // There is no equality guard, so every assignment re-raises these notifications.
                // DialogRightTitle and CanEditConvention both read Comparing, and each command's
                // CanExecute depends on it.
                _comparing = value;
                RaisePropertyChanged(nameof(Comparing));
                RaisePropertyChanged(nameof(DialogRightTitle));
                RaisePropertyChanged(nameof(CanEditConvention));

                // Update all command execute states.
                CompareCommand.RaiseCanExecuteChanged();
                EndCompareCommand.RaiseCanExecuteChanged();
                CloneCommand.RaiseCanExecuteChanged();
                _conventionsList.ForEach(x => x.RemoveCommand.RaiseCanExecuteChanged());
                SetDefaultCommand.RaiseCanExecuteChanged();
            }
        }

        public bool InSingleUserMode
        {
            get { return _inSingleUserMode; }
            set 
            { 
                _inSingleUserMode = value;
                RaisePropertyChanged(nameof(InSingleUserMode));
                RaisePropertyChanged(nameof(CanEditConvention));
            }
        }

        public bool CanEditConvention
        {
            // Editing is allowed only outside comparison and only in single-user mode.
            get { return (!Comparing && InSingleUserMode); }
        }


        public bool IsDirty
        {
            get
            {
                // True when the case's active convention differs from the one cached at the last
                // Initialize (for example after Remove changed it), or when any wrapper reports
                // itself dirty.
                return CurrentCaseCl.Instance.CorpConventionId != _cachedActiveConventionId ||
                        _conventionsList.Any(c => c.IsDirty);
            }
        }

        public double ParentWidth
        {
            get { return _parentWidth; }
            set
            {
                _parentWidth = value;
                RaisePropertyChanged(nameof(ParentWidth));
            }
        }

        /// <summary>
        /// Invoked by the Save command after SaveChanges, when it is set.
        /// </summary>
        public Action CloseWindowAction { get; set; }

        public bool DataIsLoading
        {
            get { return _dataIsLoading; }
            set
            {
                _dataIsLoading = value;
                RaisePropertyChanged(nameof(DataIsLoading));
            }
        }

        public ListCollectionView Compare1
        {
            get { return _compare1; }
            set
            {
                _compare1 = value;
                RaisePropertyChanged(nameof(Compare1));
            }
        }

        public SortableObservableCollection<ConventionItem> Compare2
        {
            get { return _compare2; }
            set
            {
                _compare2 = value;
                RaisePropertyChanged(nameof(Compare2));
            }
        }

        public KeyValuePair<object, string> ItemToEdit
        {
            get { return _itemToEdit; }
            set
            {
                _itemToEdit = value;
                RaisePropertyChanged(nameof(ItemToEdit));
            }
        }

        #endregion Public Properties

        #region Constructor
        public CorpConventionViewModel()
        {
            // CorpUnitViewModel is loaded before the work structure is created. WorkList starts
            // empty and is filled only by LoadData.
            CorpUnitViewModel.Instance.Load();
            _workStruc = new CorpConventionCl(this);
            WorkStruct = _workStruc;
            WorkList = new SortableObservableCollection<CorpConventionCl>();
            CompareCommand = new DelegateCommand(Compare, CanCompare);
            EndCompareCommand = new DelegateCommand(EndCompare, CanEndCompare);
            CloneCommand = new DelegateCommand(Clone, CanClone);
            SaveCommand = new DelegateCommand(OnSaveChangesClick);
            SetDefaultCommand = new DelegateCommand(SetDefault, CanSetDefault);

            _conventionsList = new SortableObservableCollection<ConventionItem>();

            // 426 matches the non-comparing width used by UpdateWidthsOnCompare.
            ParentWidth = 426;

            DialogTitle = "Conventions";
            // The setter adds the Default prefix, so even this empty value is stored as
            // "<Default>: ".
            DialogRightTitle = string.Empty;
            CanResize = true;
            DefaultHeight = 500;
            DefaultWidth = 480;
            MinimumHeight = 400;
            MinimumWidth = 480;

            DialogResult = PrivaraDialogResults.Yes;
        }

        #endregion Constructor

        #region Public Functions

        /// <summary>
        /// Cancel Changes
        /// </summary>
        public bool CancelChanges()
        {
            // Returns whether the dialog may close. When nothing is dirty it closes without asking
            // the user.
            var close = true;

            if (IsDirty)
                close = DialogService.Instance.ShowMessage("You have unsaved changes. Close Conventions without Saving?", "Unsaved Changes", true, null, null, PrivaraMessageBoxModes.Warning, null);

            // On close the comparison is ended, the cached active convention is written back to
            // the case if its id is positive, and the list is reloaded. Reloading throws away
            // in-memory edits; it is skipped while a load is already running.
            if (close)
            {
                if (Comparing)
                    EndCompare();

                if (!DataIsLoading)
                {
                    if (_cachedActiveConventionId > 0)
                        CurrentCaseCl.Instance.CorpConventionId = _cachedActiveConventionId;

                    LoadData();
                }
            }

            return close;
        }

        /// <summary>
        /// Loads the Conventions.
        /// </summary>
        public void LoadData()
        {
            // Does nothing while this view model or the base Loading counter shows a load in
            // progress. Loading runs synchronously, and LoadDataWithoutThread clears the flag at
            // its end.
            if (DataIsLoading || Loading > 0) return;
            DataIsLoading = true;

            LoadDataWithoutThread();
        }

        private void LoadDataWithoutThread()
        {
            // The previous list is disposed before it is replaced by the freshly loaded records.
            _workList?.Dispose();

            var convList = new List<CorpConventionCl>();
            _workStruc.Load(convList);

            // The loop below only ever raises _lastId. For example, with ids 1, 3 and 7 and
            // _lastId at 5, it ends at 7.
            WorkList = new SortableObservableCollection<CorpConventionCl>(convList);

            // Find the highest values
            foreach (var uvm in _workList.Where(cvm => cvm.CorpConventionId > _lastId))
                _lastId = uvm.CorpConventionId;

            // Initialize must run after WorkList is replaced because it rebuilds the wrappers from
            // that list. The case then updates its convention properties.
            Initialize();
            CurrentCaseCl.Instance.UpdateConventionProperties();
            DataIsLoading = false;
        }

        /// <summary>
        /// Work handler that loads the records into a new list and hands it back through e.Result
        /// for LoadDataCompleted.
        /// </summary>
        private void LoadDataHandler(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            var convList = new List<CorpConventionCl>();
            _workStruc.Load(convList);
            e.Result = convList;
        }

        /// <summary>
        /// Completion handler that disposes the old records and installs the loaded list, then
        /// finishes the same way as LoadDataWithoutThread.
        /// </summary>
        private void LoadDataCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            WorkList?.ForEach(c => c.Dispose());
            WorkList?.Dispose();

            // An empty list is used when the result is not a List of conventions, the work was
            // cancelled or an error was reported.
            if (!(e.Result is List<CorpConventionCl> convList) || e.Cancelled || (e.Error != null))
            {
                WorkList = new SortableObservableCollection<CorpConventionCl>();
            }
            else
            {
                WorkList = new SortableObservableCollection<CorpConventionCl>(convList);

                // Find the highest values
                foreach (var uvm in _workList.Where(cvm => cvm.CorpConventionId > _lastId))
                    _lastId = uvm.CorpConventionId;
            }

            Initialize();
            CurrentCaseCl.Instance.UpdateConventionProperties();
            DataIsLoading = false;
        }

        /// <summary>
        /// Rebuilds one wrapper per record, each with OnUnitChange as its change callback. It
        /// resets Compare1 to the full filtered view, clears Compare2, caches the active id,
        /// updates the title and mismatch flags, and re-evaluates every command.
        /// </summary>
        private void Initialize()
        {
            _conventionsList?.Dispose();
            _compare2?.Dispose();
            _conventionsList = new SortableObservableCollection<ConventionItem>();
            _compare2 = new SortableObservableCollection<ConventionItem>();

            foreach (var cc in _workList)
            {
                _conventionsList.Add(new ConventionItem(cc, false, OnUnitChange));
            }

            // The full view is installed before UpdateFilter, which returns early while Compare1
            // is null.
            Compare1 = _conventionsList.CollectionView;
            UpdateFilter();

            Compare2 = null;

            // Every reload resets this cache, so IsDirty starts out false apart from dirty
            // wrappers.
            _cachedActiveConventionId = CurrentCaseCl.Instance.CorpConventionId;

            ResetActiveStates();
            ClearMismatchState();

            CompareCommand.RaiseCanExecuteChanged();
            EndCompareCommand.RaiseCanExecuteChanged();
            CloneCommand.RaiseCanExecuteChanged();
            _conventionsList.ForEach(x => x.RemoveCommand.RaiseCanExecuteChanged());
            SetDefaultCommand.RaiseCanExecuteChanged();

            RaisePropertyChanged(nameof(IsDirty));
        }

        /// <summary>
        /// Installs ConventionsFilter on the convention view and on each convention's unit view.
        /// DeferRefresh holds back each view's refresh until its filter is set.
        /// </summary>
        private void UpdateFilter()
        {
            if (Compare1 == null)
                return;

            using (Compare1.DeferRefresh())
            {
                Compare1.Filter = ConventionsFilter;
            }

            // Enumerating Compare1 reaches only the conventions the view currently exposes.
            foreach (ConventionItem cc in Compare1)
            {
                using (cc.UnitListView.DeferRefresh())
                {
                    cc.UnitListView.Filter = ConventionsFilter;
                }
            }
        }

        /// <summary>
        /// Removes the predicates first, so that clearing FilterText afterwards refreshes views
        /// that no longer filter anything.
        /// </summary>
        private void RemoveFilter()
        {
            if (Compare1 == null)
                return;

            Compare1.Filter = null;

            foreach (ConventionItem cc in Compare1)
            {
                cc.UnitListView.Filter = null;
            }

            // Clear the search box too
            FilterText = string.Empty;
        }

        /// <summary>
        /// Re-evaluates the existing predicates on the convention view and on every visible
        /// convention's unit view, without replacing them.
        /// </summary>
        private void RefreshFilter()
        {
            if (Compare1 == null)
                return;

            Compare1.Refresh();

            foreach (ConventionItem cc in Compare1)
            {
                cc.UnitListView.Refresh();
            }
        }

        private bool ConventionsFilter(object item)
        {
            // Blank filter text or a null item shows everything. Matching uses ToUpper on both
            // sides, so it ignores case.
            if (string.IsNullOrWhiteSpace(FilterText) || item == null)
                return true;

            var matched = false;

            // A convention stays visible if its label matches or any of its units matches through
            // this same predicate. For example, text "mg" keeps a convention labelled "Standard"
            // that has a unit whose numerator label is "mg/L".
            if (item is ConventionItem convention)
            {
                if (convention.Label.ToUpper().Contains(FilterText.ToUpper()))
                    matched = true;
                else
                {
                    if (convention.UnitList.Any(ConventionsFilter))
                        matched = true;
                }
            }
            else if (item is ConventionUnitItem unitItem)
            {
                // A unit matches on its product label, its numerator or denominator unit label
                // (when set) or its base unit label. Items of any other type do not match while
                // text is present.
                if (unitItem.ProductLabel.ToUpper().Contains(FilterText.ToUpper()))
                    matched = true;
                else if (unitItem.NUnit != null && unitItem.NUnit.Label.ToUpper().Contains(FilterText.ToUpper()))
                    matched = true;
                else if (unitItem.DUnit != null && unitItem.DUnit.Label.ToUpper().Contains(FilterText.ToUpper()))
                    matched = true;
                else if (unitItem.BaseUnitLabel.ToUpper().Contains(FilterText.ToUpper()))
                    matched = true;
            }

            return matched;
        }

        /// <summary>
        /// Clears the selection.
        /// </summary>
        public void ClearSelection()
        {
            // EndCompareCommand is not refreshed here because its state depends only on Comparing.
            _selectedItems.Clear();
            CloneCommand.RaiseCanExecuteChanged();
            _conventionsList.ForEach(x => x.RemoveCommand.RaiseCanExecuteChanged());
            CompareCommand.RaiseCanExecuteChanged();
            SetDefaultCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Called when the conventions list selection has changed.
        /// </summary>
        /// <param name="selectedItems">The selected items.</param>
        public void OnSelectionChanged(List<ConventionItem> selectedItems)
        {
            // Selection changes are ignored during comparison, so the compared pair stays fixed. A
            // null or empty selection leaves the selection cleared.
            if (Comparing)
                return;

            ClearSelection();

            if (selectedItems == null || !selectedItems.Any())
                return;

            // Items are copied into the private list, so later changes to the caller's list do not
            // affect it.
            foreach (var item in selectedItems)
                _selectedItems.Add(item);

            CloneCommand.RaiseCanExecuteChanged();
            _conventionsList.ForEach(x => x.RemoveCommand.RaiseCanExecuteChanged());
            CompareCommand.RaiseCanExecuteChanged();
            SetDefaultCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Requires exactly two selected conventions and no comparison already running.
        /// </summary>
        private bool CanCompare()
        {
            return !Comparing && _selectedItems.Count == 2;
        }

        private void Compare()
        {
            if (!CanCompare())
                return;

            FilterText = string.Empty;

            // Both items are read before ClearSelection empties the list.
            var item1 = _selectedItems[0];
            var item2 = _selectedItems[1];

            ClearSelection();

            RemoveFilter();

            // Comparing is set before the compare views are installed. Its setter disables the
            // selection-based commands and blanks the dialog's right-hand title.
            Comparing = true;

            // The first convention is shown through a one-item view, and the second through
            // Compare2.
            Compare1 = new ListCollectionView(new List<ConventionItem> { item1 });
            Compare2 = new SortableObservableCollection<ConventionItem> { item2 };

            UpdateMismatchState();

            UpdateWidthsOnCompare();
        }

        private bool CanEndCompare()
        {
            return Comparing;
        }

        /// <summary>
        /// Restores the full view and re-applies the filter. FilterText was emptied when the
        /// comparison began, so every convention is shown.
        /// </summary>
        private void EndCompare()
        {
            if (!CanEndCompare())
                return;

            Comparing = false;

            // Compare1 is reset before ClearMismatchState runs, so that method walks every
            // wrapper, including the two that were compared.
            Compare1 = _conventionsList.CollectionView;
            UpdateFilter();
            Compare2 = null;

            ClearMismatchState();

            UpdateWidthsOnCompare();
        }

        /// <summary>
        /// Clone needs exactly one selection and no comparison running.
        /// </summary>
        private bool CanClone()
        {
            return !Comparing && _selectedItems.Count == 1;
        }

        private void Clone()
        {
            if (!CanClone())
                return;

            var cloneNumber = 1;
            var cloneName = "Cloned " + _selectedItems[0].Label.Trim();

            // Picks the first free name: "Cloned X", then "Cloned X 2", "Cloned X 3" and so on.
            // For example, if "Cloned Base" exists, the clone is named "Cloned Base 2". The
            // comparison is case-sensitive.
            while (_conventionsList.Any(c => c.Label == cloneName))
            {
                cloneName = $"Cloned {_selectedItems[0].Label.Trim()} {++cloneNumber}";
            }


            // clone it
            var currentConvention = _selectedItems[0].Data;

            var clone = new ConventionItem(currentConvention, true, OnUnitChange)
            {
                Label = cloneName
            };

            // CloneItem builds the new record with the next id and appends it to WorkList. The
            // statuses below are then set to Insert before the whole list is saved.
            CloneItem(clone.Label, currentConvention, clone);
            clone.Data.Dirty = RecordStatus.Insert;
            clone.Data.WorkStruc.Status = RecordStatus.Insert;

            // Save the new convention right now because Cloning does not put it in a dirty state, it is not dirty.
            WorkStruct.Save(WorkList);
            WorkList.ForEach(x => x.Dirty = RecordStatus.Clean);

            _conventionsList.Add(clone);
            clone.RemoveCommand.RaiseCanExecuteChanged();

            RaisePropertyChanged(nameof(IsDirty));

            // Reload
            WorkList.ForEach(c => c.Dispose());
            // Records are disposed and removed before LoadData rebuilds WorkList and the wrappers
            // from the store.
            WorkList.Clear();
            LoadData();
            // The clone is found again by label in the rebuilt wrappers, and ItemToEdit then asks
            // the view to start editing its Label.
            var editClone = _conventionsList.FirstOrDefault(x => x.Label == clone.Label);
            RefreshFilter();

            if (editClone != null)
                ItemToEdit = new KeyValuePair<object, string>(editClone, nameof(editClone.Label));
        }

        /// <summary>
        /// Acts only after the user confirms. If the removed convention was active, the case is
        /// moved to the cached convention when it still exists, otherwise to the first one left. If
        /// it was the default, the default passes to the first one left. An empty list gets neither
        /// replacement.
        /// </summary>
        public void Remove(ConventionItem convention)
        {
            if (DialogService.Instance.ShowMessage(string.Format(UIResources.ConventionDeleteConfirmationText, convention.Label), "Delete Convention?", true, null, null, PrivaraMessageBoxModes.Warning, null))
            {
                _conventionsList.Remove(convention);
                if (convention.IsActive)
                {
                    // For example, with cached id 4 still in the list, the case goes back to 4; if
                    // 4 is gone, it takes the id of the first remaining convention.
                    if (_cachedActiveConventionId > 0 && _conventionsList.Any(c => c.Data.CorpConventionId == _cachedActiveConventionId))
                        CurrentCaseCl.Instance.CorpConventionId = _cachedActiveConventionId;
                    else if (_conventionsList.Any())
                        CurrentCaseCl.Instance.CorpConventionId = _conventionsList[0].Data.CorpConventionId;

                    ResetActiveStates();
                }

                if (convention.Data.CorpDefault == 1
                    && _conventionsList.Any())
                {
                    SetDefaultConvention(_conventionsList[0]);
                }

                // The item is also removed from the current view, the record is deleted and the
                // wrapper disposed, and then every record is marked Clean.
                Compare1.Remove(convention);
                RefreshFilter();
                convention.Data.Delete();
                convention.Dispose();
                WorkList.ForEach(x => x.Dirty = RecordStatus.Clean);
                ClearSelection();

                RaisePropertyChanged(nameof(IsDirty));
            }
        }

        /// <summary>
        /// Requires one selection whose CorpDefault is zero or less, so the current default cannot
        /// be set again.
        /// </summary>
        private bool CanSetDefault()
        {
            return !Comparing && _selectedItems.Count == 1 && _selectedItems[0].CorpDefault <= 0;
        }

        private void SetDefault()
        {
            if (!CanSetDefault())
                return;

            if (_selectedItems == null || !_selectedItems.Any())
                return;

            SetDefaultConvention(_selectedItems[0]);
        }

        /// <summary>
        /// Ignores a null item.
        /// </summary>
        private void SetDefaultConvention(ConventionItem item)
        {
            if (item == null)
                return;

            // Clears the default flag on every record and on every wrapper's record before the
            // chosen one is marked.
            WorkList.ForEach(x => x.CorpDefault = 0);
            _conventionsList.ForEach(x => x.Data.CorpDefault = 0);

            _conventionsList.ForEach(x => x.RemoveCommand.RaiseCanExecuteChanged());

            // A label edited in the wrapper but not yet written to its record is saved first.
            if (item.Label != item.Data.Label)
                item.Save();

            item.Data.SetAsDefault();

            // Clear any non selected items that may have been set as default, in case this is the first time selecting one as default.
            foreach (var defaultItem in _conventionsList.Where(x => x.Label != item.Label && x.Data.CorpDefault == 1))
            {
                defaultItem.CorpDefault = 0;
                defaultItem.Data.CorpDefault = 0;
                defaultItem.Save();
            }

            // The command is refreshed because the selected item is now the default, which
            // disables it.
            SetDefaultCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(IsDirty));

            // Update Active states
            ResetActiveStates();
        }

        /// <summary>
        /// Sorts the conventions alphabetically.
        /// </summary>
        public void Sort()
        {
            _conventionsList.Sort(x => x.Label, System.ComponentModel.ListSortDirection.Ascending);
        }

        /// <summary>
        /// The title shows a label only when exactly one wrapper has CorpDefault 1. With none, or
        /// with several, the title becomes just the Default prefix.
        /// </summary>
        public void ResetActiveStates()
        {
            var defaultConventions = _conventionsList.Where(c => c.CorpDefault == 1).Select(c => c.Label).ToList();
            DialogRightTitle = defaultConventions.Count == 1 ? defaultConventions[0] : string.Empty;
        }

        /// <summary>
        /// Updates the widths.
        /// </summary>
        private void UpdateWidthsOnCompare()
        {
            // 756 fits two conventions side by side, and 426 fits one.
            double width = Comparing ? 756 : 426;

            // Only widens while comparing and only narrows after comparing. For example, a width
            // of 900 stays 900 when comparison starts, and becomes 426 when it ends.
            if ((Comparing && ParentWidth < width)
                || !Comparing && ParentWidth > width)
            {
                // Compare has been selected, show two ConventionItems
                // Compare has been cancelled, show only one ConventionItem
                ParentWidth = width;
            }
        }

        /// <summary>
        /// Walks every unit of the first compared convention and checks each against the unit with
        /// the same product in the second convention.
        /// </summary>
        private void UpdateMismatchState()
        {
            foreach (ConventionItem conventionItem in Compare1)
            {
                foreach (ConventionUnitItem unitItem in conventionItem.UnitList)
                {
                    UpdateMismatchState(unitItem);
                }
            }
        }

        private void ClearMismatchState()
        {
            if (Compare1 == null)
                return;

            foreach (ConventionItem conventionItem in Compare1)
            {
                foreach (ConventionUnitItem unitItem in conventionItem.UnitList)
                {
                    unitItem.IsMismatch = false;
                }
            }
        }

        /// <summary>
        /// Outside a comparison, or when either side is empty, only the given item's flag is
        /// cleared.
        /// </summary>
        private void UpdateMismatchState(ConventionUnitItem item)
        {
            if (Comparing && Compare1 != null && Compare1.Count > 0 &&
                Compare2 != null && Compare2.Any())
            {
                // Both sides are searched by CorpProductId. If the product is missing on either
                // side, both flags are left as they were.
                var item1 = (Compare1.SourceCollection as IList<ConventionItem>)?[0].UnitList.FirstOrDefault(x => x.Data.CorpProductId == item.Data.CorpProductId);
                var item2 = Compare2[0].UnitList.FirstOrDefault(x => x.Data.CorpProductId == item.Data.CorpProductId);

                if (item1 != null && item2 != null)
                {
                    // A mismatch is a different numerator unit, or, when both units are ratios, a
                    // different denominator unit. Both sides get the same flag.
                    if (item1.NUnit != item2.NUnit ||
                        (item1.IsRatio && item2.IsRatio && item1.DUnit != item2.DUnit))
                    {
                        item1.IsMismatch = true;
                        item2.IsMismatch = true;
                    }
                    else
                    {
                        item1.IsMismatch = false;
                        item2.IsMismatch = false;
                    }
                }
            }
            else
            {
                item.IsMismatch = false;
            }
        }

        /// <summary>
        /// Raises the Dirty Flag if data is changed.
        /// </summary>
        private bool OnUnitChange(ConventionBaseItem item)
        {
            // Callback passed to every wrapper; its return value tells the wrapper whether the
            // change is accepted.
            var canSave = true;

            // A convention change is rejected, with a warning, when the label is blank or another
            // wrapper already uses the same label (case-sensitive).
            if (item is ConventionItem)
            {
                var convention = ((ConventionItem)item);
                if (string.IsNullOrWhiteSpace(convention.Label))
                {
                    DialogService.Instance.ShowMessage("The Convention Label cannot be blank.", "Convention Name Error", false, null, null, PrivaraMessageBoxModes.Warning, null);
                    canSave = false;
                }
                else if (_conventionsList.Any(c => c != convention && c.Label == convention.Label))
                {
                    DialogService.Instance.ShowMessage($"'{convention.Label}' is already in use. Please select another name.", "Convention Name Error", false, null, null, PrivaraMessageBoxModes.Warning, null);
                    canSave = false;
                }
            }
            else if (item is ConventionUnitItem)
            {
                var convUnitItem = ((ConventionUnitItem)item);
                UpdateMismatchState(convUnitItem);

                // A unit change refreshes the mismatch flags, copies the numerator unit's id and
                // label into the record's work structure, and marks both the record and this view
                // model as changed. NUnit must be set here.
                var s = convUnitItem.Data.WorkStruc;
                s.NUnitId = convUnitItem.NUnit.CorpUnitId;
                s.NUnitLabel = convUnitItem.NUnit.Label;

                convUnitItem.Data.Dirty = RecordStatus.Change;
                Dirty = RecordStatus.Change;
            }

            return canSave;
        }

        /// <summary>
        /// Saves, then closes the window if a close action was supplied.
        /// </summary>
        private void OnSaveChangesClick()
        {
            SaveChanges();
            if (CloseWindowAction != null)
                CloseWindowAction();
        }

        /// <summary>
        /// Ends any comparison and clears selection and filter before saving, so that nothing
        /// hidden is left out.
        /// </summary>
        public void SaveChanges()
        {
            if (Comparing)
                EndCompare();

            ClearSelection();

            RemoveFilter();
            RefreshFilter();

            // The store is written and CaseEco notified only when something is dirty.
            if (IsDirty)
            {
                _workStruc.Save(WorkList);
                CaseEco.Instance.UpdateCorpConventions();
            }
            // The list is reloaded every time. Reloading rebuilds the wrappers and re-caches the
            // active id, so IsDirty is false afterwards.
            WorkList.Clear();
            LoadData();
        }

        /// <summary>
        /// Builds a new record with id _lastId + 1 (for example, 7 becomes 8), not marked as
        /// default and with DoNotDelete 0. Each unit of the source is copied into it.
        /// </summary>
        private void CloneItem(string label, CorpConventionCl itemToClone, ConventionItem item)
        {
            var x = new CorpConventionCl
            {
                Parent = this,
                CorpConventionId = ++_lastId,
                CorpDefault = 0,
                DoNotDelete = 0,
                Label = label,
                UnitList = new SortableObservableCollection<CorpConventionUnitCl>()
            };

            CorpConventionUnitCl[] results = new CorpConventionUnitCl[itemToClone.UnitList.Count];
            itemToClone.UnitList.CopyTo(results, 0);
            foreach (var uvm in itemToClone.UnitList)
            {
                CorpConventionUnitCl convUvm;

                // If there is an item with a valid unit selection in the ConventionItem, use that.Otherwise clone it from the itemToClone.
                var convItem = item.UnitList.FirstOrDefault(
                    p => p.ProductLabel == uvm.ProductLabel);

                // If the wrapper has a unit with the same product label, its current numerator and
                // denominator are used; a missing denominator becomes id 0 and an empty label.
                // Otherwise the source record's stored unit values are copied.
                if (convItem != null)
                {
                    convUvm = new CorpConventionUnitCl(x)
                    {
                        Parent = x,
                        CorpConventionId = x.CorpConventionId,
                        ConvId = x.CorpConventionId,
                        ProductLabel = uvm.ProductLabel,
                        CorpProductId = uvm.CorpProductId,
                        DisplayDecPlaces = uvm.DisplayDecPlaces,
                        NUnitId = convItem.NUnit.CorpUnitId,
                        NBaseUnitId = convItem.NUnit.CorpBaseUnitId,
                        NBaseUnitLabel = convItem.NUnit.BaseLabel,
                        DUnitId = convItem.DUnit?.CorpUnitId ?? 0,
                        DBaseUnitId = convItem.DUnit?.CorpBaseUnitId ?? 0,
                        DBaseUnitLabel = convItem.DUnit?.BaseLabel ?? string.Empty,
                        Dirty = RecordStatus.Insert
                    };
                }
                else
                {
                    convUvm = new CorpConventionUnitCl(x)
                    {
                        Parent = x,
                        CorpConventionId = x.CorpConventionId,
                        ConvId = x.CorpConventionId,
                        ProductLabel = uvm.ProductLabel,
                        CorpProductId = uvm.CorpProductId,
                        DisplayDecPlaces = uvm.DisplayDecPlaces,
                        NUnitId = uvm.NUnitId,
                        NBaseUnitId = uvm.NBaseUnitId,
                        NBaseUnitLabel = uvm.NBaseUnitLabel,
                        DUnitId = uvm.DUnitId,
                        DBaseUnitId = uvm.DBaseUnitId,
                        DBaseUnitLabel = uvm.DBaseUnitLabel,
                        Dirty = RecordStatus.Insert
                    };
                }

                // Each new unit goes into both the record's work structure and its unit list, so
                // that saving can write it as an insert.
                x.WorkStruc.ConventionUnits.Add(convUvm.WorkStruc);
                x.UnitList.Add(convUvm);
            }

            // The record is added only to WorkList. Its wrapper appears after the reload in Clone.
            x.Dirty = RecordStatus.Insert;
            WorkList.Add(x);
        }

        /// <summary>
        /// Returns an empty string when no record has that id. Accessing Instance can create the
        /// view model, whose WorkList stays empty until LoadData runs.
        /// </summary>
        public static string GetLabel(int corpConventionId)
        {
            var c = Instance.WorkList.FirstOrDefault(x => x.CorpConventionId == corpConventionId);
            if (c == null)
                return string.Empty;
            return c.Label;
        }

        /// <summary>
        /// Returns the first record flagged as default, or 1 when no record is flagged.
        /// </summary>
        public static int GetDefaultId()
        {
            var c = Instance.WorkList.FirstOrDefault(x => x.CorpDefault == 1);
            if (c == null)
                return 1; // Default Convention

            return c.CorpConventionId;
        }

        #endregion Public Functions

        #region IDialogViewModel

        public string FormIdQualifier { get; set; }

        public string DialogTitle { get; set; }

        public string DialogRightTitle
        {
            // While comparing, the right-hand title is blank regardless of the stored value.
            get
            {
                if (Comparing)
                {
                    return string.Empty;
                }
                else
                {
                    return _dialogRightTitle;
                }
            }

            set
            {
                // Every value gets the localized Default text and ": " in front of it.
                _dialogRightTitle = $"{UIResources.Default}: {value}";
                RaisePropertyChanged(nameof(DialogRightTitle));
            }
        }

        public bool CanResize { get; set; }

        public double DefaultHeight { get; set; }

        public double DefaultWidth { get; set; }

        public Action<PrivaraDialogResults> OnDialogClosed { get; set; }

        public Func<bool, bool> CanCloseDialog { get; set; }

        public bool HideDialogCloseButton { get { return false; } }

        public double MinimumHeight { get; set; }

        public double MinimumWidth { get; set; }

        public PrivaraDialogResults DialogResult { get; set; }

        /// <summary>
        /// Gets the default convention.
        /// </summary>
        /// <returns>default convention Id, 1 if none</returns>
        public int GetDefault()
        {
            // An empty or missing list triggers Load first. Any exception Load throws is
            // discarded, so a failed load ends with the fallback id 1 whenever the list stays
            // empty.
            if (_workList == null || _workList.Count <= 0)
            {
                if (WorkStruct == null)
                    WorkStruct = new CorpConventionCl();

                try { Load(); } catch { }
            }

            var suvm = _workList.FirstOrDefault(x => x.CorpDefault == 1);

            return suvm != null ? suvm.CorpConventionId : 1;
        }

        /// <summary>
        /// True when any record has a status other than Clean.
        /// </summary>
        public bool ListDirty
        {
            get
            {
                return WorkList.Where(o => o.Dirty != RecordStatus.Clean).Any();
            }
        }
        #endregion IDialogViewModel

        #region Interface

        public override void Load()
        {
            // Disposes the wrappers, the second compare collection and the records before loading.
            _conventionsList?.ForEach(c => c.Dispose());
            _conventionsList?.Dispose();
            _compare2?.ForEach(c => c.Dispose());
            _compare2?.Dispose();
            _workList?.ForEach(c=> c.Dispose());
            _workList?.Dispose();

            // A work structure is created only when none exists and a list is present. Loading is
            // skipped while IsLoading is above zero or when there is still no work structure.
            if (WorkStruct == null && _workList != null)
                WorkStruct = new CorpConventionCl(this);

            if (WorkStruct == null || IsLoading > 0) return;
            WorkStruct.LoadList(_workList);
        }

        /// <summary>
        /// Gets or sets the <see cref="CorpConventionCl"/> with the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        public override CorpConventionCl this[CorpConventionCl index]
        {
            // Returns the first record whose id equals the key's id, or a new empty record when
            // none matches.
            get
            {
                CorpConventionCl suvm = new CorpConventionCl();
                foreach (CorpConventionCl t in _workList.Where(t => t.CorpConventionId == index.CorpConventionId))
                {
                    suvm = t;
                    break;
                }
                return suvm;
            }
            set
            {
                // Replaces the matching record in place; if no record matches, nothing changes.
                var i = _workList.IndexOf(_workList.FirstOrDefault(t => t.CorpConventionId == index.CorpConventionId));
                if (i >= 0)
                    _workList[i] = value;
            }

        }

        #endregion Interface
    }

}
