using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using PRIVARA.Core;
using PRIVARA.PhdSql.Tables.Corp;
using PRIVARA.Resources.Properties;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels.ScenarioManager
{
    /// <summary>
    /// View Model for the Scenario Manger Qualifiers Tab
    /// </summary>
    public class QualifiersViewModel : ScenarioManagerContentViewModel
    {
        private readonly CollectionMonitor<ObservableCollection<QualifierViewModel>> _qualifiersMonitor;
        private readonly CollectionMonitor<ObservableCollection<ScenarioQualifierViewModel>> _scenarioQualifiersMonitor;
        private ObservableCollection<object> _expandedScenarioQualifiers;
        private ObservableCollection<object> _selectedQualifierTypes;
        private ObservableCollection<KeyValuePair<string, bool>> _groupedScenarioQualifiers;
        private ListCollectionView _scenarioQualifiersView;
        private KeyValuePair<object, string> _qualifierToEdit;
        private string _qualifierFilterText;
        private string _scenarioQualifiersFilterText;
        private bool _allExpanded;
        private bool _qualifiersPinned;
        private bool _scenarioQualifiersGrouped;
        private bool? _allExpandedState;
        private int _scenarioQualifiersCount;

        /// <summary>
        /// Default constructor
        /// Loads the data for the corporation
        /// Initializes commands
        /// </summary>
        public QualifiersViewModel()
        {
            // Both monitors relay PropertyChanged from their items, which is how a qualifier edit
            // reaches OnQualifiersPropertyChanged and marks this tab dirty.
            _qualifiersMonitor = new CollectionMonitor<ObservableCollection<QualifierViewModel>>
            {
                MonitorPropertyChanged = true
            };
            _qualifiersMonitor.CollectionChanged += OnQualifiersCollectionChanged;
            _qualifiersMonitor.PropertyChanged += OnQualifiersPropertyChanged;

            _scenarioQualifiersMonitor = new CollectionMonitor<ObservableCollection<ScenarioQualifierViewModel>>
            {
                MonitorPropertyChanged = true
            };
            _scenarioQualifiersMonitor.CollectionChanged += OnScenarioQualifiersCollectionChanged;
            _scenarioQualifiersMonitor.PropertyChanged += OnScenarioQualifiersPropertyChanged;

            _selectedQualifierTypes = new ObservableCollection<object>();
            _expandedScenarioQualifiers = new ObservableCollection<object>();
            _groupedScenarioQualifiers = new ObservableCollection<KeyValuePair<string, bool>> ();

            Title = UIResources.ScenarioManagerQualifiersLabel;
            HeaderLabel = UIResources.ScenarioManagerQualifiersHeaderLabel;
            DeleteToolTip = UIResources.ScenarioManagerDeleteQualifierToolTip;

            // Setting these through the properties runs their setters; ScenarioQualifiersGrouped =
            // true adds the "ScenarioLabel" group, so the grid starts out grouped.
            QualifiersPinned = true;
            ScenarioQualifiersGrouped = true;

            // LoadData must run before InitializeCommands and before any filter text is set,
            // because ScenarioQualifiersFilterText calls Refresh on ScenarioQualifiersView, which
            // LoadData creates.
            LoadData();
            InitializeCommands();
        }

        /// <summary>
        /// Executes before Object is disposed
        /// </summary>
        /// <param name="native"></param>
        protected override void Dispose(bool native)
        {
            // Handlers are detached before the monitors are disposed, so that no monitor event can
            // reach this view model after disposal.
            base.Dispose(native);

            _qualifiersMonitor.CollectionChanged -= OnQualifiersCollectionChanged;
            _qualifiersMonitor.PropertyChanged -= OnQualifiersPropertyChanged;
            _qualifiersMonitor.Dispose();

            _scenarioQualifiersMonitor.CollectionChanged -= OnScenarioQualifiersCollectionChanged;
            _scenarioQualifiersMonitor.PropertyChanged -= OnScenarioQualifiersPropertyChanged;
            _scenarioQualifiersMonitor.Dispose();
        }

        /// <summary>
        /// Toggles all of the groups on the scenario qualifiers grid to either be expanded or collapsed
        /// </summary>
        public ICommand ToggleAllExpandedCommand { get; private set; }

        /// <summary>
        /// Deletes the specified qualifier from every Scenario.
        /// </summary>
        public ICommand DeleteScenarioQualifierCommand { get; private set; }

        /// <summary>
        /// Removes the specified Scenario Qualifier
        /// </summary>
        public ICommand RemoveScenarioQualifierCommand { get; private set; }

        /// <summary>
        /// Removes all but the default qualifier from the specified Scenario Qualifier
        /// </summary>
        public ICommand ResetScenarioQualifiersCommand { get; private set; }

        /// <summary>
        /// Moves the specified qualifier to the from it's current position to where it's dropping to, based on it's 'Sequence'
        /// </summary>
        public ICommand ReorderScenarioQualifierCommand { get; private set; }

        /// <summary>
        /// Adds the qualifier to the specified Scenario Qualifier
        /// </summary>
        public ICommand DropQualifierCommand { get; private set; }

        /// <summary>
        /// Adds a new Qualifier
        /// </summary>
        public ICommand AddQualifierCommand { get; private set; }

        /// <summary>
        /// Deletes the specified Qualifier
        /// </summary>
        public ICommand DeleteQualifierCommand { get; private set; }

        /// <summary>
        /// Deletes the selected Qualifier
        /// </summary>
        public ICommand DeleteSelectedQualifiersCommand { get; private set; }

        /// <summary>
        /// It's either Delete Case or Qualifiers depending on how many items have been selected.
        /// </summary>
        public string DeleteQualifiersText
        {
            get
            {
                // A count of zero also gives the singular text.
                var count = SelectedQualifiers.Count();
                return count <= 1 ? "Delete Qualifier" : "Delete Qualifiers";
            }
        }

        /// <summary>
        /// Collection of all of the Scenario Qualifier View Models
        /// </summary>
        public ListCollectionView ScenarioQualifiersView
        {
            get { return _scenarioQualifiersView; }
            set
            {
                // The filter is removed from the outgoing view so that it no longer calls back
                // into this instance.
                if (_scenarioQualifiersView != null)
                    _scenarioQualifiersView.Filter = null;
                if (value != null)
                    value.Filter = FilterScenarioQualifiers;
                _scenarioQualifiersView = value;
                OnPropertyChanged("ScenarioQualifiersView");
            }
        }

        /// <summary>
        /// Collection of all of the Qualifier View Models
        /// </summary>
        public ObservableCollection<QualifierViewModel> Qualifiers
        {
            get { return _qualifiersMonitor.Collection; }
            set
            {
                _qualifiersMonitor.Collection = value;
                OnPropertyChanged("Qualifiers");
            }
        }

        /// <summary>
        /// Set this to set the selected item of the data grid to the desired record
        /// </summary>
        public KeyValuePair<object, string> QualifierToEdit
        {
            get { return _qualifierToEdit; }
            set
            {
                _qualifierToEdit = value;
                OnPropertyChanged("QualifierToEdit");
            }
        }

        /// <summary>
        /// Collection of selected items on the Qualifiers list box
        /// </summary>
        public ObservableCollection<object> SelectedQualifiers
        {
            get { return _selectedQualifierTypes; }
            set
            {
                _selectedQualifierTypes = value;
                OnPropertyChanged("SelectedQualifiers");
            }
        }

        /// <summary>
        /// Collection of currently expanded groups within the scenario qualifier data grid
        /// </summary>
        public ObservableCollection<object> ExpandedScenarioQualifiers
        {
            get { return _expandedScenarioQualifiers; }
            set
            {
                _expandedScenarioQualifiers = value;
                OnPropertyChanged("ExpandedScenarioQualifiers");
            }
        }

        /// <summary>
        /// Dynamically generated collection of the scenario qualifier groups that are currently grouped on the scenario qualifier data grid.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, bool>> GroupedScenarioQualifiers
        {
            get { return _groupedScenarioQualifiers; }
            set
            {
                _groupedScenarioQualifiers = value;
                OnPropertyChanged("GroupedScenarioQualifiers");
            }
        }

        public int ScenarioQualifiersCount
        {
            get { return _scenarioQualifiersCount; }
            set
            {
                // Returning early on an equal value avoids raising PropertyChanged when a recount
                // gives the same number.
                if (_scenarioQualifiersCount == value) return;
                _scenarioQualifiersCount = value;
                OnPropertyChanged("ScenarioQualifiersCount");
            }
        }

        /// <summary>
        /// Text that the Qualifiers data should be filtered on when the Filter function is being called by the ListCollectionView
        /// </summary>
        public string QualifierFilterText
        {
            get { return _qualifierFilterText; }
            set
            {
                if (_qualifierFilterText == value) return;
                _qualifierFilterText = value;
                OnPropertyChanged("QualifierFilterText");
            }
        }


        /// <summary>
        /// Text that the scenario qualifier data should be filtered on when the Filter function is being called by the ListCollectionView
        /// </summary>
        public string ScenarioQualifiersFilterText
        {
            get { return _scenarioQualifiersFilterText; }
            set
            {
                if (_scenarioQualifiersFilterText == value) return;
                _scenarioQualifiersFilterText = value;
                OnPropertyChanged("ScenarioQualifiersFilterText");
                // The view filters only when Refresh is called, so each change to the text re-runs
                // FilterScenarioQualifiers over every item.
                ScenarioQualifiersView.Refresh();
            }
        }

        /// <summary>
        /// Toggles whether or not the Qualifiers are expanded or collapsed
        /// </summary>
        public bool AllExpanded
        {
            get { return _allExpanded; }
            set
            {
                _allExpanded = value;
                OnPropertyChanged("AllExpanded");
            }
        }

        /// <summary>
        /// Only used to push updates from the AllExpanded Command to the behaviors.
        /// Property setter sets AllExpanded to the value if not null, to ensure that the Behaviors don't get dupped.
        /// </summary>
        public bool? AllExpandedState
        {
            get { return _allExpandedState; }
            set
            {
                // A null value leaves AllExpanded unchanged and only resets the pushed state. For
                // example, true followed by null keeps AllExpanded true.
                if (value.HasValue) AllExpanded = value.Value;
                _allExpandedState = value;
                OnPropertyChanged("AllExpandedState");
            }
        }

        /// <summary>
        /// Toggles whether or not the Qualifiers are grouped in the DataGrid
        /// </summary>
        public bool ScenarioQualifiersGrouped
        {
            get { return _scenarioQualifiersGrouped; }
            set
            {
                if (_scenarioQualifiersGrouped == value) return;
                _scenarioQualifiersGrouped = value;
                OnPropertyChanged("ScenarioQualifiersGrouped");
                // Expanded group keys belong to the grouping that was just replaced, so they are
                // cleared before the groups are rebuilt.
                ExpandedScenarioQualifiers.Clear();
                UpdateScenarioQualifierGroups();
            }
        }

        /// <summary>
        /// Toggles whether or not the Qualifiers Grid should be Pinned or not
        /// </summary>
        public bool QualifiersPinned
        {
            get { return _qualifiersPinned; }
            set
            {
                if (_qualifiersPinned == value) return;
                _qualifiersPinned = value;
                OnPropertyChanged("QualifiersPinned");
            }
        }

        /// <summary>
        /// Validates that item is not a duplicate and isn't empty
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        /// <returns></returns>
        protected override string ValidateName(object dataItem, string oldValue, string newValue)
        {
            // Uniqueness is checked against every qualifier label in the collection, including the
            // qualifier that is being renamed.
            var qualifiers = _qualifiersMonitor.Collection.Select(qualifier => qualifier.Label);
            return Data.ValidateNameString(qualifiers, oldValue, newValue, UIResources.ScenarioManagerQualifierNameEmptyError,
                UIResources.ScenarioManagerQualifierNameExistsError);
        }

        /// <summary>
        /// Toggles all of the Scenario Qualifier groups to either be expanded or collapsed
        /// </summary>
        private void ToggleAllExpandedExecute(bool allExpanded)
        {
            AllExpandedState = allExpanded;
        }

        /// <summary>
        /// Returns true if there are items in the scenario qualifiers collection and the data is grouped.
        /// </summary>
        /// <returns></returns>
        private bool ToggleAllExpandedCanExecute(bool allExpanded)
        {
            // Expanding or collapsing has nothing to act on unless the grid has rows and is
            // grouped.
            return _scenarioQualifiersMonitor.Collection != null && _scenarioQualifiersMonitor.Collection.Count > 0 && ScenarioQualifiersGrouped;
        }

        /// <summary>
        /// Deletes the specified qualifier from every Scenario.
        /// </summary>
        /// <param name="qualifier"></param>
        private void DeleteScenarioQualifierExecute(QualifierViewModel qualifier)
        {
            if (qualifier == null)
                return;

            Data.DeleteQualifierFromScenario(qualifier);
            UpdateAppliedQualifiersCount();
        }

        /// <summary>
        /// Removes this qualifier from Scenario Qualifiers
        /// </summary>
        /// <param name="qualifier"></param>
        private void RemoveQualifierExecute(ScenarioQualifierViewModel qualifier)
        {
            if (qualifier == null)
                return;

            // Only the first qualifier of the row is passed on, so the row must hold at least one
            // qualifier.
            Data.DeleteQualifierFromScenario(qualifier.Qualifiers[0]);
            UpdateAppliedQualifiersCount();
        }

        /// <summary>
        /// Removes all but the default qualifier from the specified Scenario Qualifier
        /// </summary>
        /// <param name="scenarioQualifier"></param>
        private void ResetScenarioQualifiersExecute(ScenarioQualifierViewModel scenarioQualifier)
        {
            if (scenarioQualifier == null)
                return;
            
            Data.ResetScenarioQualifiers(scenarioQualifier);
            UpdateAppliedQualifiersCount();
        }

        /// <summary>
        /// Returns true if there is more than one qualifier selected
        /// </summary>
        /// <param name="scenarioQualifier"></param>
        /// <returns></returns>
        private bool ResetScenarioQualifiersCanExecute(ScenarioQualifierViewModel scenarioQualifier)
        {
            // Placeholders are not counted. A row with Default plus one placeholder cannot be
            // reset, while a row with two real qualifiers can.
            if (scenarioQualifier == null || scenarioQualifier.Qualifiers == null || scenarioQualifier.Qualifiers.Count <= 1)
                return false;
            return scenarioQualifier.Qualifiers.Count(qualifier => !qualifier.IsPlaceholder) > 1;
        }

        /// <summary>
        /// Moves the specified qualifier to the from it's current position to where it's dropping to, based on it's 'Sequence'
        /// </summary>
        /// <param name="parameter"></param>
        private void ReorderScenarioQualifierExecute(DropCommandParameterNew parameter)
        {
            var droppedQualifier = parameter.Data as QualifierViewModel;
            if (droppedQualifier == null) return;
            // Both the dragged item and the target must be qualifiers; anything else is ignored.
            var dropTarget = parameter.TargetObject as QualifierViewModel; ;
            if (dropTarget == null) return;
            Data.ReorderQualifiers(droppedQualifier, dropTarget);
        }

        /// <summary>
        /// Returns true if the Dragged item is not the same as the DropTarget and the DragItem's Parent is the same as the DropTarget's parent
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool ReorderScenarioQualifierCanExecute(DropCommandParameterNew parameter)
        {
            var relocateQualifier = parameter.Data as QualifierViewModel;
            if (relocateQualifier == null) return false;
            var dropTarget = parameter.TargetObject as QualifierViewModel;
            if (dropTarget == null) return false;
            // Nothing can be dropped onto the default qualifier, and an item cannot be dropped
            // onto itself.
            if (relocateQualifier == dropTarget || dropTarget.IsDefault)
                return false;
            var draggedParent = Data.GetQualifierParent(relocateQualifier);
            if (draggedParent == null) return false;
            var dropTargetParent = Data.GetQualifierParent(dropTarget);
            if (dropTargetParent == null) return false;
            // Reordering is allowed only among qualifiers that share a parent, and the parents are
            // compared by reference.
            return dropTargetParent == draggedParent;
        }

        /// <summary>
        /// Retrieves Qualifiers By GroupName. GroupName will
        /// be either "ScenarioLabel" or a scenario area name
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        private List<ScenarioQualifierViewModel> GetQualifiersByGroupName(string groupName)
        {
            if (string.IsNullOrEmpty(groupName))
            {
                return null;
            }
            else
            {
                // Scenario labels are matched without regard to case. An unknown name gives an
                // empty list, not null.
                return _scenarioQualifiersMonitor.Collection.Where(item => string.Equals(item.ScenarioLabel, groupName, StringComparison.OrdinalIgnoreCase)).ToList();
            }
        }

        /// <summary>
        /// Adds the qualifier to the Scenario Qualifier
        /// </summary>
        /// <param name="parameter"></param>
        private void DropQualifierExecute(DropCommandParameterNew parameter)
        {
            var draggedQualifiers = parameter.Data as IList<object>;
            if (draggedQualifiers == null || draggedQualifiers.Count == 0) return;
            // Only the first dragged item is applied, even when several qualifiers are being
            // dragged.
            var droppedQualifier = draggedQualifiers[0] as QualifierViewModel;
            if (droppedQualifier == null) return;
            var scenarioQualifierTarget = parameter.TargetObject as ScenarioQualifierViewModel;

            if (scenarioQualifierTarget == null)
            {
                // A target that is not a row is treated as a group header, and its name selects
                // every row with that scenario label.
                var scenarioQualifierList = GetQualifiersByGroupName(parameter.TargetObject as string);
                if (scenarioQualifierList == null || !scenarioQualifierList.Any())
                    return;
                foreach(var item in scenarioQualifierList)
                    Data.AddQualifierToScenario(item, droppedQualifier);
                UpdateAppliedQualifiersCount();
                return;
            }
            Data.AddQualifierToScenario(scenarioQualifierTarget, droppedQualifier);
            UpdateAppliedQualifiersCount();
        }

        /// <summary>
        /// Returns true if the dragged qualifier is not the same as any of the replaced qualifiers.
        /// Returns true if the qualifier being dragged has not been added to the ScenarioQualifier already
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool DropQualifierCanExecute(DropCommandParameterNew parameter)
        {
            var draggedQualifiers = parameter.Data as IList<object>;
            if (draggedQualifiers == null || draggedQualifiers.Count == 0) return false;
            var droppedQualifier = draggedQualifiers[0] as QualifierViewModel;
            if (droppedQualifier == null) return false;
            // The default qualifier can never be dropped onto a scenario.
            if (droppedQualifier.IsDefault)
                return false;

            var scenarioQualifier = parameter.TargetObject as ScenarioQualifierViewModel;

            if (scenarioQualifier == null)
            {
                var scenarioQualifierList = GetQualifiersByGroupName(parameter.TargetObject as string);

                if (scenarioQualifierList == null || !scenarioQualifierList.Any())
                    return false;

                var dragQualifierLabel = droppedQualifier.Label;

                foreach (var item in scenarioQualifierList)
                {
                    // A group drop is refused if any row in the group already has the label.
                    // Labels are compared without regard to case.
                    if (item.Qualifiers.Any(q => string.Equals(q.Label, dragQualifierLabel, StringComparison.OrdinalIgnoreCase)))
                        return false;
                }

                return true;
            }

            // A drop onto a single row compares labels with ordinal, case-sensitive equality, so
            // "Base" and "base" count as different labels. The group path does ignore case.
            return !scenarioQualifier.Qualifiers.Any(qualifier => qualifier.Label == droppedQualifier.Label);
        }

        /// <summary>
        /// Adds a new Qual with a blank label. It'll automatically set it so that the new Qual's label is in edit mode.
        /// </summary>
        private void AddQualifierExecute()
        {
            var newQual = Data.AddQualifier();
            if (newQual == null)
                return;
            // Setting this pair places the grid's Label cell for the new qualifier into edit mode.
            QualifierToEdit = new KeyValuePair<object, string>(newQual, QualifierViewModel.LabelPropertyName);
        }

        /// <summary>
        /// Deletes the specified qualifier
        /// </summary>
        /// <param name="qualifier"></param>
        private void DeleteQualifierExecute(QualifierViewModel qualifier)
        {
            if (qualifier == null)
                return;
            Data.DeleteQualifier(qualifier);
        }

        /// <summary>
        /// Returns true if the delete qualifier hasn't been applied to a scenario and if DoNotDelete is false
        /// </summary>
        /// <param name="qualifier"></param>
        /// <returns></returns>
        private bool DeleteQualifierCanExecute(QualifierViewModel qualifier)
        {
            // A qualifier that is in use or flagged DoNotDelete cannot be deleted through this
            // command.
            return qualifier != null && !qualifier.InUse && !qualifier.DoNotDelete;
        }

        /// <summary>
        /// Deletes all of the selected QualifierViewModels
        /// </summary>
        private void DeleteSelectedQualifiersExecute()
        {
            // Items that are not QualifierViewModel are dropped, and the list is copied so that a
            // change to the selection during deletion cannot affect the loop.
            var removeQuals = SelectedQualifiers.OfType<QualifierViewModel>().ToList();
            Data.DeleteQualifiers(removeQuals);
        }

        /// <summary>
        /// Returns true if more than selection has been made.
        /// </summary>
        /// <returns></returns>
        private bool DeleteSelectedQualifiersCanExecute()
        {
            return SelectedQualifiers != null && SelectedQualifiers.Count > 0;
        }

        private void OnQualifiersPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var qualifier = sender as QualifierViewModel;

            if (qualifier == null)
                return;

            // Only a change to true counts, so clearing an item's dirty flag never clears the
            // tab's flag.
            if (e.PropertyName == IsDirtyPropertyName && qualifier.IsDirty)
            {
                IsDirty = true;
            }
            else if (e.PropertyName == QualifierViewModel.LabelPropertyName)
            {
                // Empty labels are not pushed to the scenario rows, which keep the last non-empty
                // label.
                if (string.IsNullOrEmpty(qualifier.Label))
                    return;
                Data.UpdateQualifierLabels(qualifier.Id, qualifier.Label);
            }
        }

        private void OnQualifiersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove, move or reset of the collection marks the tab as having unsaved
            // changes.
            IsDirty = true;
        }

        private void OnScenarioQualifiersPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var qualifier = sender as ScenarioQualifierViewModel;

            if (qualifier == null)
                return;
            if (e.PropertyName == IsDirtyPropertyName && qualifier.IsDirty)
                IsDirty = true;
        }

        private void OnScenarioQualifiersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IsDirty = true;
        }

        /// <summary>
        /// Hook up the generic command to the specific viewModel function.
        /// </summary>
        private void InitializeCommands()
        {
            ToggleAllExpandedCommand = new DelegateCommand<bool>(ToggleAllExpandedExecute, ToggleAllExpandedCanExecute);
            DeleteScenarioQualifierCommand = new DelegateCommand<QualifierViewModel>(DeleteScenarioQualifierExecute);
            RemoveScenarioQualifierCommand = new DelegateCommand<ScenarioQualifierViewModel>(RemoveQualifierExecute);
            ResetScenarioQualifiersCommand = new DelegateCommand<ScenarioQualifierViewModel>(ResetScenarioQualifiersExecute, ResetScenarioQualifiersCanExecute);
            ReorderScenarioQualifierCommand = new DelegateCommand<DropCommandParameterNew>(ReorderScenarioQualifierExecute, ReorderScenarioQualifierCanExecute);
            DropQualifierCommand = new DelegateCommand<DropCommandParameterNew>(DropQualifierExecute, DropQualifierCanExecute);
            AddQualifierCommand = new DelegateCommand(AddQualifierExecute);
            DeleteQualifierCommand = new DelegateCommand<QualifierViewModel>(DeleteQualifierExecute, DeleteQualifierCanExecute);
            DeleteSelectedQualifiersCommand = new DelegateCommand(DeleteSelectedQualifiersExecute, DeleteSelectedQualifiersCanExecute);

        }

        /// <summary>
        /// Initially loads the data
        /// </summary>
        private void LoadData()
        {
            Qualifiers = Data.Qualifiers;
            _scenarioQualifiersMonitor.Collection = Data.ScenarioQualifiers;
            // The view wraps the monitor's collection, and the property setter attaches the filter
            // to it.
            ScenarioQualifiersView = new ListCollectionView(_scenarioQualifiersMonitor.Collection);
            UpdateAppliedQualifiersCount();
        }

        /// <summary>
        /// Updates the number of applied qualifiers by calling a method from the Data Class
        /// </summary>
        private void UpdateAppliedQualifiersCount()
        {
            ScenarioQualifiersCount = Data.GetValidQualifierCount();
        }

        /// <summary>
        /// If ScenarioQualifiersGrouped is true and the qualifier grouping hasn't been added to the grid then the it gets added.
        /// If ScenarioQualifiersGrouped is false and the qualifier grouping has been added to the grid, then it gets removed.
        /// </summary>
        private void UpdateScenarioQualifierGroups()
        {
            var foundGroup = GroupedScenarioQualifiers.FirstOrDefault(pair => pair.Key == "ScenarioLabel");

            // FirstOrDefault returns a pair with a null Key when nothing matches, so comparing the
            // Key to the default tells whether the "ScenarioLabel" group is present.
            if (ScenarioQualifiersGrouped && foundGroup.Key == default(KeyValuePair<string, bool>).Key)
                GroupedScenarioQualifiers.Add(new KeyValuePair<string, bool>("ScenarioLabel", true));
            else if (!ScenarioQualifiersGrouped && foundGroup.Key != default(KeyValuePair<string, bool>).Key)
                GroupedScenarioQualifiers.Remove(foundGroup);
        }

        private bool FilterScenarioQualifiers(object item)
        {
            // Blank or whitespace filter text shows every row.
            if (string.IsNullOrWhiteSpace(ScenarioQualifiersFilterText))
                return true;

            var sqItem = item as ScenarioQualifierViewModel;
            if (sqItem == null)
                return false;

            // Matching ignores case because both sides are lowered with the current culture.
            var filter = ScenarioQualifiersFilterText.ToLower();

            if (sqItem.ScenarioLabel.ToLower().Contains(filter))
                return true;

            if (sqItem.QualifierLabel.ToLower().Contains(filter))
                return true;

            // Any of the qualifiers that contain the filter text should be returned
            return sqItem.Qualifiers.Any(qualifier => !string.IsNullOrWhiteSpace(qualifier.Label) && qualifier.Label.ToLower().Contains(filter));
        }
    }

    /// <summary>
    /// Singe Qualifier View Model
    /// </summary>
    public class QualifierViewModel : PhdBaseViewModel
    {
        public const string LabelPropertyName = "Label";

        private bool _isPlaceholder;

        public QualifierViewModel(CorpQualifierStruc model)
        {
            Model = model;
        }

        public CorpQualifierStruc Model { get; private set; }
        public bool InUse { get; set; }
        public bool CanReorder { get; set; }

        /// <summary>
        /// Qualifier's ID
        /// </summary>
        public int Id
        {
            get { return Model.CorpQualifierId; }
        }

        /// <summary>
        /// Returns true if Qualifier is default
        /// </summary>
        public bool IsDefault
        {
            // A qualifier counts as the default when its label exactly equals the localized
            // Default text.
            get { return Label == UIResources.Default; }
        }

        /// <summary>
        /// Returns whether or not the record can be deleted.
        /// </summary>
        public bool DoNotDelete
        {
            get { return Model.DoNotDelete; }
        }

        /// <summary>
        /// Qualifier's description
        /// </summary>
        public string Label
        {
            get
            {
                return Model.Label;
            }
            set
            {
                // Labels are stored trimmed, and a value that differs only in surrounding spaces
                // does not count as a change. A null value throws.
                if (Model.Label == value.Trim())
                    return;
                Model.Label = value.Trim();
                SetDirty();
                OnPropertyChanged(LabelPropertyName);
                // CanClear depends on Label through IsDefault, so its binding must be told to
                // update.
                OnPropertyChanged("CanClear");
            }
        }

        /// <summary>
        /// Qualifier's abbreviation;
        /// </summary>
        public string Abbreviation
        {
            get
            {
                return Model.Abbr;
            }
            set
            {
                if (Model.Abbr == value)
                    return;
                Model.Abbr = value;
                SetDirty();
                OnPropertyChanged("Abbreviation");
            }
        }

        /// <summary>
        /// the Sequence number of the qualifier. 
        /// </summary>
        public int Sequence
        {
            get
            {
                return Model.Sequence;
            }
            set
            {
                if (Model.Sequence == value)
                    return;
                Model.Sequence = value;
                SetDirty();
                OnPropertyChanged("Sequence");
            }
        }

        /// <summary>
        /// Returns true if Qualifier is placeholder
        /// </summary>
        public bool IsPlaceholder
        {
            get { return _isPlaceholder; }
            set
            {
                if (_isPlaceholder == value)
                    return;
                _isPlaceholder = value;
                OnPropertyChanged("IsPlaceholder");
                OnPropertyChanged("CanClear");
            }
        }

        /// <summary>
        /// Returns true if neither placeholder nor Default
        /// </summary>
        public bool CanClear
        {
            get { return !IsPlaceholder && !IsDefault; }
        }

        protected override void SetDirty()
        {
            // Only the first change moves a Persisted record to Dirty; other statuses are left
            // unchanged.
            if (IsDirty)
                return;
            if (Model.Status == PRIVARA.Common.RecordStatus.Clean)
            {
                Model.Status = PRIVARA.Common.RecordStatus.Change;
            }
            IsDirty = true;
        }

        public override string ToString()
        {
            return !string.IsNullOrWhiteSpace(Label) ? Label : string.Empty;
        }
    }
}
