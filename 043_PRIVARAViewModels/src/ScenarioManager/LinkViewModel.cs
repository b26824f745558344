/*
 * Presents one linked-scenario group as a parent row over a list of child links, and keeps five
 * tri-state sync flags on the parent in step with the children. Children are wrapped in a
 * monitored collection, so both list changes and child property changes reach this class. A child
 * edit is copied into the matching link of the default version, then the parent flags are
 * recounted. A parent toggle is pushed down to every child. Two guard flags stop these two
 * directions from feeding back into each other. Any change marks the model dirty.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.PhdSql.ScenarioManager;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.ViewModels.ScenarioManager
{
    public class LinkViewModel : ScenarioManagerContentViewModel
    {
        #region Fields

        /// <summary>
        /// Set to relay both collection changes and property changes of the items; the two handlers
        /// wired in the constructor depend on both kinds.
        /// </summary>
        private readonly CollectionMonitor<ObservableCollection<ChildLinkViewModel>> _childLinksMonitor;

        private ListCollectionView _childLinksView;

        /// <summary>
        /// Each parent flag is true when every child has the option on, false when none has it, and
        /// null when the children are mixed.
        /// </summary>
        private bool? _syncSettings;
        private bool? _syncIncrementals;
        private bool? _syncRecompletions;
        private bool? _syncRiskTree;
        private bool? _syncGroupCases;

        // Reentrancy flags – prevent infinite loops when syncing states
        private bool _updatingSyncStatesFromChild; // Guard while syncing parent states from child links
        private bool _updatingSyncStatesFromParent; // Guard while syncing child collections from parent toggles

        // Filter text for child links list
        private string _childLinkFilterText;

        #endregion

        #region Constructors

        public LinkViewModel(LinkedScenarioStruc model, int scenarioId)
        {
            // Any exception during setup is passed on to the caller, so the monitor and the view
            // are always set. Members that read them assume construction succeeded.
            try
            {
                Model = model;
                ScenarioId = scenarioId;
                // All children are added before the handlers are attached, so building the list
                // neither marks the model dirty nor triggers a recount. The single recount at the
                // end then sets the initial parent flags.
                _childLinksMonitor = new CollectionMonitor<ObservableCollection<ChildLinkViewModel>>
                {
                    MonitorPropertyChanged = true,
                    Collection = new ObservableCollection<ChildLinkViewModel>()
                };
                foreach (var linkedScenario in model.linkedScenarios)
                {
                    var linkViewModel = new ChildLinkViewModel(linkedScenario, scenarioId);
                    _childLinksMonitor.Collection.Add(linkViewModel);
                }
                ChildLinksView = new ListCollectionView(_childLinksMonitor.Collection);
                _childLinksMonitor.CollectionChanged += OnLinkedScenariosCollectionChanged;
                _childLinksMonitor.PropertyChanged += OnLinkedScenarioPropertyChanged;
                UpdateSyncStatesFromChild();
            }
            catch (System.Exception) { throw; }
        }

        #endregion

        #region Properties

        public LinkedScenarioStruc Model { get; set; }

        public int ScenarioId { get; private set; }

        public ObservableCollection<ChildLinkViewModel> ChildLinks => _childLinksMonitor.Collection;

        public ListCollectionView ChildLinksView
        {
            get { return _childLinksView; }
            set
            {
                // The old view's filter is cleared so it stops calling back into this instance,
                // and the new view gets the text filter.
                if (_childLinksView != null)
                {
                    _childLinksView.Filter = null;
                }
                if (value != null)
                {
                    value.Filter = new System.Predicate<object>(FilterChildLinks);
                }
                _childLinksView = value;
                OnPropertyChanged(nameof(ChildLinksView));
            }
        }

        public string ChildLinkFilterText
        {
            get { return _childLinkFilterText; }
            set
            {
                if (_childLinkFilterText == value)
                {
                    return;
                }
                _childLinkFilterText = value;
                // The view has no change event for the text, so Refresh re-runs FilterChildLinks
                // over every child.
                ChildLinksView.Refresh();
            }
        }

        public string Label
        {
            get { return Model.Label; }
            set
            {
                if (Model.Label == value) return;
                Model.Label = value;
                SetDirty();
                OnPropertyChanged(nameof(Label));
            }
        }

        public bool? SyncSettings
        {
            get { return _syncSettings; }
            set
            {
                if (_syncSettings == value) return;
                // The field is written before UpdateSyncStatesFromParent runs because that method
                // reads the property values; a null value leaves the children's matching option
                // untouched.
                _syncSettings = value;
                SetDirty();
                UpdateSyncStatesFromParent();
                OnPropertyChanged(nameof(SyncSettings));
            }
        }

        public bool? SyncIncrementals
        {
            get { return _syncIncrementals; }
            set
            {
                if (_syncIncrementals == value) return;
                _syncIncrementals = value;
                SetDirty();
                UpdateSyncStatesFromParent();
                OnPropertyChanged(nameof(SyncIncrementals));
            }
        }

        public bool? SyncRecompletions
        {
            get { return _syncRecompletions; }
            set
            {
                if (_syncRecompletions == value) return;
                _syncRecompletions = value;
                SetDirty();
                UpdateSyncStatesFromParent();
                OnPropertyChanged(nameof(SyncRecompletions));
            }
        }

        public bool? SyncRiskTree
        {
            get { return _syncRiskTree; }
            set
            {
                if (_syncRiskTree == value) return;
                _syncRiskTree = value;
                SetDirty();
                UpdateSyncStatesFromParent();
                OnPropertyChanged(nameof(SyncRiskTree));
            }
        }

        public bool? SyncGroupCases
        {
            get { return _syncGroupCases; }
            set
            {
                if (_syncGroupCases == value) return;
                _syncGroupCases = value;
                SetDirty();
                UpdateSyncStatesFromParent();
                OnPropertyChanged(nameof(SyncGroupCases));
            }
        }

        /// <summary>
        /// Computed on each read and never raised through OnPropertyChanged, so bindings see a
        /// change only when they read it again.
        /// </summary>
        public bool HasChildren => _childLinksMonitor.Collection != null && _childLinksMonitor.Collection.Count > 0;

        #endregion

        #region Methods

        /// <summary>
        /// Only a Clean record moves to Change; any other status is kept. Once IsDirty is set,
        /// later calls return at once.
        /// </summary>
        protected override void SetDirty()
        {
            if (IsDirty) return;
            if (Model.Status == RecordStatus.Clean)
            {
                Model.Status = RecordStatus.Change;
            }
            IsDirty = true;
        }

        private void OnLinkedScenarioPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A child that became dirty marks the parent dirty and returns without a recount,
            // because no sync option changed.
            if (e.PropertyName == IsDirtyPropertyName)
            {
                SetDirty();
                return;
            }
            else if (e.PropertyName == nameof(ChildLinkViewModel.SyncGroupCases) ||
                     e.PropertyName == nameof(ChildLinkViewModel.SyncRecompletions) ||
                     e.PropertyName == nameof(ChildLinkViewModel.SyncIncrementals) ||
                     e.PropertyName == nameof(ChildLinkViewModel.SyncSettings))
            {
                // Labels are compared with every " (Default)" removed, so "Base (Default)" matches
                // "Base". SyncRiskTree is not in this check, so its changes skip the
                // reconciliation and go straight to the recount below.
                var defaultVersion = Data.Links.FirstOrDefault(x => x.Label.Replace(" (Default)", string.Empty) == Label.Replace(" (Default)", string.Empty));
                if (defaultVersion != null)
                {
                    if (sender is ChildLinkViewModel senderViewModel)
                    {
                        var childLink = defaultVersion.ChildLinks.FirstOrDefault(y => y.Label.Replace(" (Default)", string.Empty) == senderViewModel.Label.Replace(" (Default)", string.Empty));
                        if (childLink != null)
                        {
                            // When the sender and the default-version link hold different model
                            // objects, the sender takes the default link's id and the default link
                            // takes the sender's status and sync values. The sender then switches
                            // to the default link's model, so both rows share one instance.
                            if (senderViewModel.Model != childLink.Model)
                            {
                                senderViewModel.Model.LinkedScenariosId = childLink.Model.LinkedScenariosId;
                                childLink.Model.Status = senderViewModel.Model.Status;
                                childLink.Model.SyncGroups = senderViewModel.Model.SyncGroups;
                                childLink.Model.SyncIncrementals = senderViewModel.Model.SyncIncrementals;
                                childLink.Model.SyncRecompletions = senderViewModel.Model.SyncRecompletions;
                                childLink.Model.SyncScenarioSettings = senderViewModel.Model.SyncScenarioSettings;
                                senderViewModel.Model = childLink.Model;
                            }
                        }
                        // Runs whenever a default version is found, even if no child label
                        // matched.
                        Data.UpdateLinks(defaultVersion);
                    }
                }
            }
            UpdateSyncStatesFromChild();
        }

        /// <summary>
        /// Adding, removing or replacing a child always marks the model dirty and recounts the
        /// parent flags.
        /// </summary>
        private void OnLinkedScenariosCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            SetDirty();
            UpdateSyncStatesFromChild();
        }

        // Refresh parent sync states based on individual child links
        private void UpdateSyncStatesFromChild()
        {
            // Returns at once while a parent push is running, so the partly updated children are
            // not counted midway.
            var links = _childLinksMonitor.Collection;
            if (links == null || _updatingSyncStatesFromParent) return;

            _updatingSyncStatesFromChild = true;

            int totalCount = links.Count;
            int onCount = links.Count(link => link.SyncSettings);
            // Writes the backing fields directly instead of the properties, so a recount neither
            // marks the model dirty nor pushes values back down to the children.
            _syncSettings = GetState(totalCount, onCount);

            int incOnCount = links.Count(link => link.SyncIncrementals);
            _syncIncrementals = GetState(totalCount, incOnCount);

            int recOnCount = links.Count(link => link.SyncRecompletions);
            _syncRecompletions = GetState(totalCount, recOnCount);

            int riskOnCount = links.Count(link => link.SyncRiskTree);
            _syncRiskTree = GetState(totalCount, riskOnCount);

            int groupOnCount = links.Count(link => link.SyncGroupCases);
            _syncGroupCases = GetState(totalCount, groupOnCount);

            // All five notifications are raised even when a value did not change.
            OnPropertyChanged(nameof(SyncSettings));
            OnPropertyChanged(nameof(SyncIncrementals));
            OnPropertyChanged(nameof(SyncRecompletions));
            OnPropertyChanged(nameof(SyncRiskTree));
            OnPropertyChanged(nameof(SyncGroupCases));

            _updatingSyncStatesFromChild = false;
        }

        // When parent toggle changes, propagate to children (one-way)
        private void UpdateSyncStatesFromParent()
        {
            // Skipped during a recount, so changing a parent value from the child side never flows
            // back down.
            var links = _childLinksMonitor.Collection;
            if (links == null || _updatingSyncStatesFromChild) return;
            _updatingSyncStatesFromParent = true;

            foreach (var child in links)
            {
                // Each child is also given the parent's ScenarioId before its options are set.
                if (child.ScenarioId != this.ScenarioId)
                {
                    child.ScenarioId = this.ScenarioId;
                }
                if (SyncSettings.HasValue)
                    child.SyncSettings = SyncSettings.Value;
                if (SyncIncrementals.HasValue)
                    child.SyncIncrementals = SyncIncrementals.Value;
                if (SyncRecompletions.HasValue)
                    child.SyncRecompletions = SyncRecompletions.Value;
                if (SyncRiskTree.HasValue)
                    child.SyncRiskTree = SyncRiskTree.Value;
                if (SyncGroupCases.HasValue)
                    child.SyncGroupCases = SyncGroupCases.Value;
            }

            // The parent flags are not recounted after the push; with a non-null parent value
            // every child now matches it.
            _updatingSyncStatesFromParent = false;
        }
        /// <summary>
        /// Example: 3 of 5 children on gives null, 5 of 5 gives true, 0 of 5 gives false. An empty
        /// list has match 0 and total 0; the zero check comes first, so it gives false, not true.
        /// </summary>
        private bool? GetState(int collectionCount, int matchCount)
        {
            if (matchCount == 0)
                return false;
            else if (matchCount == collectionCount)
                return true;
            else
                return null;
        }
        private bool FilterChildLinks(object item)
        {
            // An empty or whitespace filter shows every item. Any item that is not a
            // ChildLinkViewModel is hidden.
            if (string.IsNullOrWhiteSpace(ChildLinkFilterText)) return true;
            if (!(item is ChildLinkViewModel viewModel)) return false;
            // Both sides are lowered, so "base" matches "Base (Default)".
            var lowerFilter = ChildLinkFilterText.ToLower();
            return viewModel.Label.ToLower().Contains(lowerFilter);
        }

        #endregion
    }
}
