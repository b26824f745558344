/*
 * Drives a global editor panel where the user gathers cases by drag and drop and builds attribute
 * categories with actions, then applies those edits to every gathered case at once. One shared
 * instance is reached through Instance. _dataUtilities holds the case table and the selected
 * groups and fields, while Attributes mirrors the selected categories as view models, and most
 * edit methods update both and then recompute IsDirty. InitializeViewModel creates the utilities,
 * the Attributes collection and the event hooks, so it must run before the commands touch
 * _dataUtilities. Run validates the selections, listens for "GlobalEditorComplete" and starts the
 * data run, and RunGlobalEditorCompleted clears the selections and reloads the current case and
 * the case list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.GlobalEditor;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.Flyout;
using Infragistics.Windows.DataPresenter;
using System.Collections.Specialized;
using PRIVARA.Common;
using PRIVARA.Resources.Properties;
using System.Windows.Controls;
using PRIVARA.ViewModels.GridEditor;
using PRIVARA.Constants;
using PRIVARA.Utilities.Extensions;

namespace PRIVARA.ViewModels.GlobalEditor
{
    /// <summary>
    /// Case-table flyout whose CaseData, IsDirty, Dispatcher, LclEvent and most command properties
    /// come from the base class; this class adds the attribute selection, the field tree and its
    /// text filter.
    /// </summary>
    public class GlobalEditorViewModel : CaseTableFlyoutViewModel
    {
        #region Singleton

        private static GlobalEditorViewModel _instance;
        /// <summary>
        /// Built lazily on first access; Kill sets the field back to null, so the next access
        /// builds a fresh instance that must be initialized again.
        /// </summary>
        public static GlobalEditorViewModel Instance => _instance ?? (_instance = new GlobalEditorViewModel());

        /// <summary>
        /// Clears the current instance's case and selection data without discarding the instance;
        /// the shared GlobalEditors state is reset even when no instance exists yet.
        /// </summary>
        public static void Reset()
        {
            if (_instance != null)
                _instance.Clear();

            GlobalEditors.Reset();
        }
        /// <summary>
        /// The completion handler is added to the static action here and removed in Kill, so each
        /// live instance contributes one handler.
        /// </summary>
        private GlobalEditorViewModel()
        {
            ToggleAllExpandedCommand = new DelegateCommand<bool>(ToggleAllExpandedExecute);
            RunGlobalEditorCompletedAction += RunGlobalEditorCompleted;
        }
        private void Clear()
        {
            _dataUtilities?.Clear();
        }

        #endregion

        #region Properties

        private ObservableCollection<CategoryViewModel> _attributes;
        private GlobalEditorUtilities _utilities;
        private GlobalEditorDataUtilities _dataUtilities;
        private TreeItemsViewModel _availableFields;
        /// <summary>
        /// Static so that the exact same delegate passed to addEventListner in Run can later be
        /// handed to removeEventListener in the completion handler.
        /// </summary>
        private static Action<object, PhdEventArgs<string>> RunGlobalEditorCompletedAction;

        public ICommand DropFieldCommand { get; private set; }
        public ICommand AddFieldCommand { get; private set; }
        public ICommand DeleteActionCommand { get; private set; }
        public ICommand DeleteCategoryCommand { get; private set; }
        public ICommand DeleteAllCategoriesCommand { get; private set; }

        public ObservableCollection<CategoryViewModel> Attributes
        {
            get { return _attributes; }
            private set
            {
                _attributes = value;
                OnPropertyChanged("Attributes");
            }
        }

        public TreeItemsViewModel AvailableFields
        {
            get { return _availableFields; }
            set
            {
                _availableFields = value;
                OnPropertyChanged("AvailableFields");
            }
        }
        
        /// <summary>
        /// Replaced wholesale by LoadAvailableFields; ItemsFilter reads the child collections of
        /// its items through the matching internal field on ItemViewModel.
        /// </summary>
        internal SortableObservableCollection<ItemViewModel> _items;

        /// <summary>
        /// View over the top-level field groups; its Filter is set to ItemsFilter after loading,
        /// and FilterString refreshes it on every change.
        /// </summary>
        public CollectionView Items
        {
            get
            {
                if (_items == null)
                {
                    _items = new SortableObservableCollection<ItemViewModel>();
                }

                return _items.CollectionView;
            }
        }

        public int CaseCount
        {
            get
            {
                if (CaseData != null)
                {
                    return CaseData.Count;
                }

                return 0;
            }
        }

        /// <summary>
        /// Raised again by AttributesCollectionChanged whenever categories are added or removed, so
        /// bindings stay current.
        /// </summary>
        public bool EmptyAttributes => Attributes == null || Attributes.Count == 0;

        public string FieldsHeaderLabel
        {
            get { return UIResources.GlobalEditorFieldsHeaderLabel.ToUpper(); }
        }

        public string ActionHeaderLabel
        {
            get { return UIResources.GlobalEditorActionHeaderLabel.ToUpper(); }
        }

        #endregion

        #region Run

        /// <summary>
        /// CheckForSave asks about unsaved work first: Yes saves the current case and continues,
        /// Cancel stops here, and any other answer continues without saving.
        /// </summary>
        private void Run()
        {
            CaseUtilities.Instance.CheckForSave(result =>
                {
                    if (result == PrivaraDialogResults.Yes)
                    {
                        CurrentCaseCl.Instance.Save(false, false, true);
                    }
                    else if (result == PrivaraDialogResults.Cancel)
                        return;

                    var errorMessage = string.Empty;
                    if (CaseData != null && CaseData.Count > 0 &&
                        Attributes != null && Attributes.Count > 0)
                    {
                        // Starts true and can only be turned false by a missing action or an empty
                        // editor, so one incomplete action anywhere blocks the run.
                        var allFilled = true;
                        foreach (var category in Attributes)
                        {
                            foreach (var action in category.Actions)
                            {
                                // The break only leaves the inner loop over this category's
                                // actions; the outer loop still visits the remaining categories,
                                // and allFilled stays false because nothing below sets it back.
                                if (action.SelectedAction == null)
                                {
                                    allFilled = false;
                                    break;
                                }

                                if (action.Editors.Count > 0)
                                {
                                    var filledBefore = allFilled;
                                    // Plain editors are judged by Value, drop lists by Text and
                                    // link dates by LinkDateValue; for example a drop-list editor
                                    // with an empty Text fails even when its Value is set.
                                    if (action.Editors.Any(ed => string.IsNullOrEmpty(ed.Value) && ed.StepType != ActionStepTypeEnum.DropList && ed.StepType != ActionStepTypeEnum.LinkDate))
                                    {
                                        allFilled = false;
                                    }
                                    var comboBoxEditors = action.Editors.Where(ed => ed.StepType == ActionStepTypeEnum.DropList);
                                    if (comboBoxEditors.Any(ed => string.IsNullOrEmpty(ed.Text)))
                                    {
                                        allFilled = false;
                                    }
                                    var linkDateEditors = action.Editors.Where(ed => ed.StepType == ActionStepTypeEnum.LinkDate);
                                    if (linkDateEditors.Any(ed => ed.LinkDateValue == null))
                                    {
                                        allFilled = false;
                                    }

                                    // The test reads Attributes[0], the first category in the
                                    // list, not the category currently being looped over.
                                    if (Attributes.Count > 0 && Attributes[0].CategoryId == 45 
                                                             && action.Editors[0].Value == "All")
                                    {
                                        // Only this action's own checks are overridden; a false
                                        // set by an earlier action is kept.
                                        allFilled = filledBefore;
                                    }
                                }
                            }
                        }

                        // The message is only set here; showing it and skipping the run happen
                        // further down in one place.
                        if (!allFilled)
                        {
                            errorMessage = "Please complete all selections for the attributes.";
                        }
                    }
                    else
                    {
                        // Case selection is reported before attribute selection, so with neither
                        // present the user sees the cases message first.
                        if (CaseData == null || CaseData.Count <= 0)
                        {
                            errorMessage = "Please select one or more cases.";
                        }
                        else
                        {
                            errorMessage = "Please select one or more attributes.";
                        }
                    }
                    
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        var utility = new DialogUtility();
                        utility.ShowError(errorMessage);
                    }
                    else
                    {
                        // The listener is added before the data run starts, so a completion event
                        // raised during the run still reaches the handler.
                        LoadingViewModel.Instance.StartLoading(this, "Running");
                        PhdEventMgrCl.EventManager.addEventListner("GlobalEditorComplete", RunGlobalEditorCompletedAction);
                        _dataUtilities.Run();
                    }
                }, true);
        }

        /// <summary>
        /// Checks only that cases and categories exist and that no case deletion is running;
        /// whether each action is complete is left to Run.
        /// </summary>
        private bool CanRun()
        {
            if (DeleteCasesWaitHandle.IsDeleteCasesRunning())
                return false;
            return CaseData != null && CaseData.Count > 0 && Attributes != null && Attributes.Count > 0;
        }

        /// <summary>
        /// Work is sent through Dispatcher.Invoke so the toast, the loading indicator and the bound
        /// collections are touched on the dispatcher thread.
        /// </summary>
        private void RunGlobalEditorCompleted(object sender, PhdEventArgs<string> e)
        {
            Dispatcher.Invoke(new Action(() =>
                {
                    NotificationManager.ShowToastMessage("Global Editor Completed", 10);

                    LoadingViewModel.Instance.StopLoading(this, null);
                    // Removing the listener here lets the next Run add it again without piling up
                    // duplicate subscriptions.
                    PhdEventMgrCl.EventManager.removeEventListener("GlobalEditorComplete", RunGlobalEditorCompletedAction);
                    DeleteAllCategories();
                    IsDirty = false;
                    // ForceRefresh is set before VM_LoadCase fires so the current case is reloaded
                    // even though its id has not changed.
                    CurrentCaseCl.Instance.ForceRefresh = true;
                    EventMgr.Fire("VM_LoadCase", this, new PhdEventArgs<String>("Case Changing", CurrentCaseCl.Instance.CaseId));
                    EventMgr.Fire("RefreshCaselist", this, new PhdEventArgs<String>("RefreshCaselist", CurrentCaseCl.Instance.CaseId));

                    // A non-empty string in the event data is an error text from the run and is
                    // shown after the screen has been reset.
                    if (!string.IsNullOrEmpty(e.Data as string))
                    {
                        var dialog = new DialogUtility();
                        dialog.ShowError(e.Data as string);
                    }
                }));
        }

        /// <summary>
        /// Detached rows are ignored because they no longer belong to a table. IsDirty is true only
        /// while at least one case and one category remain, the same rule used after every edit
        /// below.
        /// </summary>
        private void DeleteCase(object parameter)
        {
            var view = parameter as DataRowView;
            if (view == null || view.Row.RowState == DataRowState.Detached)
            {
                return;
            }
            _dataUtilities.DeleteCase(view.Row);
            IsDirty = CaseData != null && CaseData.Count > 0 && Attributes != null && Attributes.Count > 0;
        }

        private void DeleteAllCases()
        {
            _dataUtilities.DeleteAllCases();
            IsDirty = false;
        }

        private bool CanDeleteAllCases()
        {
            return CaseData != null && CaseData.Count > 0;
        }

        /// <summary>
        /// Removes the action from every category that holds it and from the data utilities, then
        /// drops any category left with no actions.
        /// </summary>
        private void DeleteAction(object parameter)
        {
			var actionViewModel = parameter as ActionViewModel;
			if (actionViewModel == null)
			{
			    return;
			}

			foreach (var category in Attributes)
			{
				if (category.Actions.Contains(actionViewModel))
				{
					category.Actions.Remove(actionViewModel);
					_dataUtilities.DeleteAction(category.Model, actionViewModel.Model);
				}
			}
			CleanCategories();
			IsDirty = CaseData != null && CaseData.Count > 0 && Attributes != null && Attributes.Count > 0;
        }

        private void DeleteCategory(object parameter)
        {
            var category = parameter as CategoryViewModel;
            if (category == null)	{ return; }

            Attributes.Remove(category);
			_dataUtilities.DeleteCategory(category.Model);
			IsDirty = CaseData != null && CaseData.Count > 0 && Attributes != null && Attributes.Count > 0;
        }

        /// <summary>
        /// Also called by the completion handler, so a finished run leaves no categories selected.
        /// </summary>
        private void DeleteAllCategories()
        {
            Attributes.Clear();
			_dataUtilities.DeleteAllCategories();
			IsDirty = false;
		}

        private bool CanDeleteAllCategories()
        {
            return Attributes != null && Attributes.Count > 0;
        }

		/// <summary>
		/// Accepts a single DataRow or DataRowView, or a non-empty sequence whose first element
		/// decides the type; every element is then cast to that type. A sequence of anything else
		/// leaves multiData null and the drop is ignored.
		/// </summary>
		private void DropCases(DropCommandParameterNew parameter)
		{
		    var singleData = false;
            DataRow row = null;
		    if (parameter == null || parameter.Data == null || parameter.TargetObject == null)
		    {
		        return;
		    }
            
		    List<DataRow> multiData = null;
            if (parameter.Data is DataRow)
            {
                row = parameter.Data as DataRow;
                singleData = true;
            }
            else if (parameter.Data is DataRowView)
            {
				row = (parameter.Data as DataRowView).Row;
                singleData = true;
            }
            else if (parameter.Data is IEnumerable<object>)
            {
				var test = (parameter.Data as IEnumerable<object>).ToList();
		        if (test.Count == 0)
		        {
		            return;
		        }
				var first = test.First();
                if (first is DataRow)
                {
                    multiData = test.Cast<DataRow>().ToList();
                }
                else if (first is DataRowView)
                {
                    multiData = test.Cast<DataRowView>().Select(view => view.Row).ToList();
                }
            }

		    if (multiData == null && !singleData)
		    {
		        return;
		    }

            if (!singleData)
            {
                // Keeps only dropped rows whose case id is not already present, comparing ids from
                // the two utilities; for example, dropping cases 5 and 7 onto a table that holds 5
                // adds only 7.
                var newCaseIds = multiData.Where(view => CaseData.Cast<DataRowView>().All(caseView => _dataUtilities.GetCaseId(caseView) != CaseListDataUtilities.Instance.GetCaseIdByRow(view))).ToList();
                if (newCaseIds.Count > 0)
                {
                    _dataUtilities.AddCases(newCaseIds);
                }
            }
            else if (singleData)
            {
                // A single dropped row is handed on as is, without the duplicate check used for
                // multiple rows.
                _dataUtilities.AddCasesFromBlind(row);
            }

            OnPropertyChanged("ActiveCaseId");

            IsDirty = CaseData != null && CaseData.Count > 0 && Attributes != null && Attributes.Count > 0;
		}

		/// <summary>
		/// Takes a field view model directly or one wrapped in a grid DataRecord. The exclusive
		/// 3030/3031 rule is not checked here; it lives in CanDropField, the command's can-execute
		/// predicate.
		/// </summary>
		private void DropField(DropCommandParameterNew parameter)
        {
            if (parameter == null
                || parameter.Data == null
                || parameter.TargetObject == null)
            {
                return;
            }
            var data = parameter.Data as GlobalEditorFieldViewModel;
            if (data == null)
            {
                var dataRecord = parameter.Data as DataRecord;
                if(dataRecord != null)
                    data = dataRecord.DataItem as GlobalEditorFieldViewModel;
                if (data == null)
                {
                    return;
                }
            }

            var categoryId = data.CategoryId;
            
            var group = _dataUtilities.GetGroup(categoryId);
            var field = _dataUtilities.GetField(group, data.Value);
		    
			// AddSelection returns the category model as Item1 and the new action model as Item2;
			// an existing category view model with the same id is reused, so each category id
			// appears once in Attributes.
			var selection = _dataUtilities.AddSelection(group, field);
			var categoryViewModel = Attributes.FirstOrDefault(cat => cat.CategoryId == categoryId);
            var actionViewModel = new ActionViewModel(selection.Item2);
            if (categoryViewModel == null)
            {
                categoryViewModel = new CategoryViewModel(selection.Item1);
                Attributes.Add(categoryViewModel);
            }
            
            categoryViewModel.Actions.Add(actionViewModel);
            categoryViewModel.IsExpanded = true;

			IsDirty = CaseData != null && CaseData.Count > 0 && Attributes != null && Attributes.Count > 0;
        }

		/// <summary>
		/// Tree-based counterpart of DropField that enforces the 3030/3031 rule itself and returns
		/// silently when the other field is already chosen.
		/// </summary>
		public void AddField(TreeItemViewModel field)
        {
	        if (field == null)
	        {
		        return;
	        }
	        var data = field as GlobalEditorFieldViewModel;
            if(data == null)
                return;
			var categoryId = data.CategoryId;

			var group = _dataUtilities.GetGroup(categoryId);
			var optionField = _dataUtilities.GetField(group, data.Value);

			// Add restriction to check to only allow 3031 or 3030 to be in the attributes but not both
			if( (optionField.OptionFieldId == 3030) || (optionField.OptionFieldId == 3031) )
			{
				// No selected group yet means nothing can conflict, so the field is added.
				var currGroup = PRIVARA.GlobalEditor.GlobalEditors.Instance.SelectedOptions.FirstOrDefault(g => g.GroupOptionId == group.GroupOptionId);
				if (currGroup != null)
				{
					switch(optionField.OptionFieldId)
					{
						case 3030:
							if (currGroup.FieldList.Any(f=>f.OptionFieldId == 3031))
								return;
							break;
						case 3031:
							if (currGroup.FieldList.Any(f => f.OptionFieldId == 3030))
								return;
							break;
					}
				}
			}

			var selection = _dataUtilities.AddSelection(group, optionField);
			var categoryViewModel = Attributes.FirstOrDefault(cat => cat.CategoryId == categoryId);
			var actionViewModel = new ActionViewModel(selection.Item2);
			if (categoryViewModel == null)
			{
				categoryViewModel = new CategoryViewModel(selection.Item1);
				Attributes.Add(categoryViewModel);
			}

			categoryViewModel.Actions.Add(actionViewModel);
			categoryViewModel.IsExpanded = true;
			IsDirty = CaseData != null && CaseData.Count > 0 && Attributes != null && Attributes.Count > 0;
		}

		/// <summary>
		/// Allows a drop only for an activatable field whose target is this view model; fields 3030
		/// and 3031 are refused while the other one is already in the same selected group.
		/// </summary>
		private bool CanDropField(DropCommandParameterNew parameter)
		{
			if (parameter == null
				|| parameter.Data == null
				|| parameter.TargetObject == null)
			{
				return false;
			}
			var data = parameter.Data as GlobalEditorFieldViewModel;
			if (data == null)
			{
				var dataRecord = parameter.Data as DataRecord;
				if (dataRecord != null)
					data = dataRecord.DataItem as GlobalEditorFieldViewModel;
				if (data == null)
				{
					return false;
				}
			}
			if (!data.IsActivatable)
			{
				return false;
			}

			var categoryId = data.CategoryId;
			var group = _dataUtilities.GetGroup(categoryId);
			var optionField = _dataUtilities.GetField(group, data.Value);
			// Add restriction to check to only allow 3031 or 3030 to be in the attributes but not both
			if ((optionField.OptionFieldId == 3030) || (optionField.OptionFieldId == 3031))
			{
				var currGroup = PRIVARA.GlobalEditor.GlobalEditors.Instance.SelectedOptions.FirstOrDefault(g => g.GroupOptionId == group.GroupOptionId);
				if (currGroup != null)
				{
					switch (optionField.OptionFieldId)
					{
						case 3030:
							if (parameter.TargetObject is GlobalEditorViewModel)
								return (!currGroup.FieldList.Any(f => f.OptionFieldId == 3031));
							else
								return false;
						case 3031:
							if (parameter.TargetObject is GlobalEditorViewModel)
								return (!currGroup.FieldList.Any(f => f.OptionFieldId == 3030));
							else
								return false;
					}
				}
			}
			return parameter.TargetObject is GlobalEditorViewModel;
		}

		/// <summary>
		/// A scenario change empties the gathered cases but leaves the selected categories as they
		/// are.
		/// </summary>
		private bool OnScenarioChanged(object sender, PhdEventArgs<string> ea)
        {
            _dataUtilities.DeleteAllCases();
            return false;
        }

        #endregion

        #region Load Cases
	    
		private void AttributesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("EmptyAttributes");
        }

        #endregion

        #region Available Fields

        /// <summary>
        /// The tree and the flat Items list are built from the same group options; Filter is
        /// assigned after _items is replaced because Items returns the view of the new collection.
        /// </summary>
        private void LoadAvailableFields()
        {
            var allOptions = _dataUtilities.GetGroupOptions();
            AvailableFields = _utilities.CreateTreeItemsViewModel(allOptions);
            _items = _utilities.CreateItemsViewModel(allOptions);
            Items.Filter = ItemsFilter;
            OnPropertyChanged("Items");
        }

        /// <summary>
        /// Makes sure each group's child view is filtered by this method and refreshes it so
        /// children follow the current text. A group stays visible when the filter is empty, when
        /// any direct child's text contains it or when its own text does, ignoring case; for
        /// example, the filter "dat" keeps a group with a child "Start Date". Other tree items stay
        /// visible only when their own text matches.
        /// </summary>
        public static bool ItemsFilter(object item)
        {
            var root = item as ItemViewModel;
            if (root != null)
            {
                // Delegates made from the same static method compare equal, so the filter is
                // installed once and later calls only refresh.
                if (root.Items.Filter != new Predicate<object>(ItemsFilter))
                {
                    root.Items.Filter = ItemsFilter;
                }
                root?.Items.Refresh();

                if (string.IsNullOrEmpty(Instance._filterString))
                {
                    return true;
                }
                if (root._items.Any(x => x.Text.ToUpper().Contains(Instance._filterString.ToUpper())))
                {
                    return true;
                }

                if (root.Text.ToUpper().Contains(Instance._filterString.ToUpper()))
                {
                    return true;
                }
            }

            if (string.IsNullOrEmpty(Instance._filterString))
            {
                return true;
            }
            var treeItemsViewModel = item as TreeItemViewModel;
            if (treeItemsViewModel != null && treeItemsViewModel.Text.ToUpper().Contains(Instance._filterString.ToUpper()))
            {
                return true;
            }
            
            return false;
        }

        #endregion

	    #region Utility

	    /// <summary>
	    /// Only removes empty categories from the view collection; DeleteAction has already removed
	    /// the action from the data utilities.
	    /// </summary>
	    private void CleanCategories()
	    {
		    var empty = Attributes.Where(category => category.Actions.Count == 0).ToList();
		    foreach (var category in empty)
		    {
			    Attributes.Remove(category);
		    }
	    }

        #endregion
	    
	    #region Overrides
        
        /// <summary>
        /// Any old Attributes collection loses its handler before it is replaced, so a second
        /// initialization does not leave the handler on a collection no longer shown.
        /// </summary>
        protected override void InitializeViewModel()
        {
            _dataUtilities = new GlobalEditorDataUtilities();
            _utilities = new GlobalEditorUtilities();
            base.InitializeViewModel();
            if (Attributes != null)
            {
                Attributes.CollectionChanged -= AttributesCollectionChanged;
            }
            Attributes = new ObservableCollection<CategoryViewModel>();
            Attributes.CollectionChanged += AttributesCollectionChanged;

            LclEvent.addEventItem("Scenario_Changed", new Func<object, PhdEventArgs<string>, bool>(OnScenarioChanged));
            LclEvent.addEventItem("CaseListFilter_Changing", new Func<object, PhdEventArgs<string>, bool>(OnFilterChanged));
            LclEvent.addEventItem("CaseList_Delete", new Action<object, PhdEventArgs<string>>(OnCaseListDeleted));

            // A failure while loading fields is logged and swallowed, so the flyout still opens
            // with whatever fields were set before the error.
            try
            {
                LoadAvailableFields();
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError(ex);
            }
        }

        /// <summary>
        /// ToggleAllExpandedCommand is created in the constructor instead, because it has no
        /// setter.
        /// </summary>
        protected override void InitializeCommands()
        {
            base.InitializeCommands();
            ApplyCommand = new DelegateCommand(Run, CanRun);
            DeleteCaseCommand = new DelegateCommand<object>(DeleteCase);
            DeleteAllCasesCommand = new DelegateCommand(DeleteAllCases, CanDeleteAllCases);
	        DeleteActionCommand = new DelegateCommand<object>(DeleteAction);
            DeleteCategoryCommand = new DelegateCommand<object>(DeleteCategory);
            DeleteAllCategoriesCommand = new DelegateCommand(DeleteAllCategories, CanDeleteAllCategories);
            DropCasesCommand = new DelegateCommand<DropCommandParameterNew>(DropCases);
            DropFieldCommand = new DelegateCommand<DropCommandParameterNew>(DropField, CanDropField);
            AddFieldCommand = new DelegateCommand<TreeItemViewModel>(AddField);
        }

        /// <summary>
        /// CaseCount reads CaseData.Count, so it must be re-announced whenever the case list
        /// changes.
        /// </summary>
        protected override void CaseDataListChanged(object sender, ListChangedEventArgs e)
        {
            base.CaseDataListChanged(sender, e);
            OnPropertyChanged("CaseCount");
        }

        /// <summary>
        /// Clears the gathered cases only when the event data is positive; the handler returns true
        /// in both cases.
        /// </summary>
        public bool OnFilterChanged(object sender, PhdEventArgs<string> ea)
        {
            if ((int)ea.Data <= 0)
            {
                return true;
            }
            _dataUtilities.DeleteAllCases();
            return true;
        }

        protected override void OnSortChanged(SortFieldViewModelCollection fields)
        {
            base.OnSortChanged(fields);
        }

        protected override SortFieldViewModelCollection ProcessSortFields(SortFieldViewModelCollection sortFields)
        {
            return sortFields.Reduce(3);
        }
        
        /// <summary>
        /// Swaps in fresh data for the active case: the old row is found by its "Case Id" value,
        /// removed through DeleteCase, and the new row is added. An update for another case or a
        /// case not in the table is ignored.
        /// </summary>
        protected override void OnCurrentCaseDataUpdated(object sender, PhdEventArgs<DataRow> e)
        {
            var newData = e.Data as DataRow;
            if (newData == null)
            {
                return;
            }

            int caseId = newData.Field<int>("CaseCaseId");
            if (ActiveCaseId != caseId)
            {
                return;
            }
            var oldDataArray = CaseData.Table.Select("[Case Id] = '" + caseId + "'");
            if (oldDataArray.Length == 0)
            {
                return;
            }

            var oldData = oldDataArray[0];
            var index = CaseData.Table.Rows.IndexOf(oldData);
            var view = CaseData.Table.DefaultView[index];
            DeleteCase(view);

            var cases = new List<DataRow>();
            cases.Add(newData);
            _dataUtilities.AddCases(cases);
        }

        /// <summary>
        /// Returns -1 for anything that is not a DataRowView.
        /// </summary>
        protected override int GetCaseId(object dataItem)
        {
            var rowView = dataItem as DataRowView;
            if (rowView == null)
            {
                return -1;
            }
            return _dataUtilities.GetCaseId(rowView);
        }

        public override string InteractionKey => "";

        protected override DataView LoadCases()
        {
            return _dataUtilities.GetCasesTable(_currSortFilterAttChanged);
        }

        public void RemoveSelectedCases(List<DataRow> casesToRemove)
        {
            _dataUtilities.DeleteCases(casesToRemove);
        }

        /// <summary>
        /// Reference-counted teardown: each Kill lowers Initialized. The completion handler is
        /// dropped, event subscriptions are disposed and the singleton released only when the count
        /// reaches zero.
        /// </summary>
        public void Kill()
        {
            Initialized--;

            if (Initialized > 0)
                return;
	        RunGlobalEditorCompletedAction -= RunGlobalEditorCompleted;

			LclEvent.Dispose();

			_instance = null;
        }

	    /// <summary>
	    /// Copies the view rows into an array before joining, then joins them with the deleted ids
	    /// on the case column; for example, ids 3 and 9 against rows for cases 3 and 4 remove only
	    /// the row for case 3. Ids with no matching row are dropped by the join.
	    /// </summary>
	    private void OnCaseListDeleted(object sender, PhdEventArgs<string> ea)
        {
            var caseIds = ea.Data as List<int>;
            if (caseIds == null ||
                caseIds.Count == 0)
            {
                return;
            }

            var caseData = CaseData;
            // ReSharper disable once UnusedVariable
            // Don't remove, it is what holds the 
            // lock on current viewport before 
            // CaseData is populated.
            var test = caseData.Table;
            if (caseData.Count == 0)            
            {
                return;
            }

            var viewArray = new DataRowView[caseData.Count];
            caseData.CopyTo(viewArray, 0);

            var rows = viewArray.Select(rowView => rowView.Row)
                                  .ToArray()
                                  .Join(
                                      caseIds,
                                      r => (int)r[DataGridHelper.GetCaseColumnName(r.Table)],
                                      id => id,
                                      (row, i) => row).ToList();
            RemoveSelectedCases(rows);
        }

        public override void AddInitialCases()
        {
        }

        #endregion

	    #region Filter GE Fields

        private string _filterString;

        /// <summary>
        /// Refreshing Items runs ItemsFilter over the groups again, and that refreshes each group's
        /// children too.
        /// </summary>
        public string FilterString
        {
            get { return _filterString; }
            set
            {
                _filterString = value;
                OnPropertyChanged("FilterString");
                Items.Refresh();
            }
        }
        
		#endregion

        #region Expand/Collapse All GE Fields

        public ICommand ToggleAllExpandedCommand { get; }

        /// <summary>
        /// Goes through ExpansionState so that AllExpanded follows the chosen value.
        /// </summary>
        private void ToggleAllExpandedExecute(bool expand)
        {
            ExpansionState = expand;
        }

        private bool _allExpanded;

        public bool AllExpanded
        {
            get { return _allExpanded; }
            set
            {
                _allExpanded = value;
                OnPropertyChanged("AllExpanded");
            }
        }

        private bool? _expansionState;

        /// <summary>
        /// A null value leaves AllExpanded unchanged; true or false is copied into AllExpanded
        /// before the state itself is stored.
        /// </summary>
        public bool? ExpansionState
        {
            get { return _expansionState; }
            set
            {
                if (value != null)
                {
                    AllExpanded = (bool)value;
                }
                _expansionState = value;
                OnPropertyChanged("ExpansionState");
            }
        }

        private ObservableCollection<object> _expandedItems;
        public ObservableCollection<object> ExpandedItems
        {
            get
            {
                return _expandedItems;
            }
            set
            {
                _expandedItems = value;
                OnPropertyChanged("ExpandedItems");
            }
        }

        /// <summary>
        /// Rejects every item it is given.
        /// </summary>
        public static bool FieldFilter(object item)
        {
            return false;
        }

        #endregion
    }

    /// <summary>
    /// Tree node with its own sortable children; ChildCount counts the children's CollectionView,
    /// which holds only the items the current filter lets through, so HasChildren turns false when
    /// the filter hides every child.
    /// </summary>
    public class ItemViewModel : TreeItemViewModel
    {
        internal SortableObservableCollection<TreeItemViewModel> _items; 

		public int ChildCount => Items.Count;

	    public bool HasChildren => ChildCount > 0;

        public CollectionView Items => _items.CollectionView;
    }
}
