/*
 * Shows scenario links as a two-level tree of parent links (LinkViewModel), each holding child
 * links (ChildLinkViewModel), next to a filterable list of scenarios. ChildLinkViewModel writes
 * label and sync flags straight into its model struct and marks the record changed. LinksViewModel
 * wraps Data.Links in a CollectionMonitor, so list and item changes update LinksEmpty,
 * HasChildSyncSettings and its own dirty state. Drag-and-drop, indent, unindent and delete
 * commands hand each structural change to Data, then fire ScenarioLinked or ScenarioUnlinked with
 * scenario ids. The container drop, parent drop and add-scenario commands are enabled only for
 * power users in single-user mode.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.ScenarioManager;
using PRIVARA.Resources.Properties;
using PRIVARA.PhdSql.Tables.Corp;

namespace PRIVARA.ViewModels.ScenarioManager
{
    /// <summary>
    /// Wraps one ChildLinkedScenariosStruc. Most setters return early when the value is unchanged,
    /// write through to Model, call SetDirty and raise the change.
    /// </summary>
    public class ChildLinkViewModel : PhdBaseViewModel
    {
        /// <summary>
        /// Held only in this view model, not in Model, so it is not written into the struct like
        /// the other sync flags.
        /// </summary>
        bool _syncRiskTree;

        /// <summary>
        /// scenarioId is stored apart from the model; it is the id sent with ScenarioUnlinked when
        /// this child is unlinked or deleted.
        /// </summary>
        public ChildLinkViewModel(ChildLinkedScenariosStruc model, int scenarioId)
        {
            Model = model;
            ScenarioId = scenarioId;
        }

        public ChildLinkedScenariosStruc Model { get; set; }
        public int ScenarioId { get; set; }
        public string Label
        {
            get => Model.LinkedScenarioLabel;
            set
            {
                if (Model.LinkedScenarioLabel == value) return;
                Model.LinkedScenarioLabel = value;
                SetDirty();
                OnPropertyChanged("Label");
            }
        }
        public bool SyncSettings
        {
            get => Model.SyncScenarioSettings;
            set
            {
                if (Model.SyncScenarioSettings == value) return;
                Model.SyncScenarioSettings = value;
                SetDirty();
                OnPropertyChanged("SyncSettings");
            }
        }
        public bool SyncIncrementals
        {
            get => Model.SyncIncrementals;
            set
            {
                if (Model.SyncIncrementals == value) return;
                Model.SyncIncrementals = value;
                SetDirty();
                OnPropertyChanged("SyncIncrementals");
            }
        }
        public bool SyncRecompletions
        {
            get => Model.SyncRecompletions;
            set
            {
                if (Model.SyncRecompletions == value) return;
                Model.SyncRecompletions = value;
                SetDirty();
                OnPropertyChanged("SyncRecompletions");
            }
        }
        /// <summary>
        /// Unlike the other flags there is no equality check, so assigning the current value still
        /// marks the record dirty and raises the change.
        /// </summary>
        public bool SyncRiskTree
        {
            get => _syncRiskTree;
            set
            {
                _syncRiskTree = value;
                SetDirty();
                OnPropertyChanged("SyncRiskTree");
            }
        }
        public bool SyncGroupCases
        {
            get => Model.SyncGroups;
            set
            {
                if (Model.SyncGroups == value) return;
                Model.SyncGroups = value;
                SetDirty();
                OnPropertyChanged("SyncGroupCases");
            }
        }

        /// <summary>
        /// Moves a Clean model to Change and sets IsDirty. It returns early only when already dirty
        /// and the status is not Clean. Example: IsDirty true, Status Change returns at once;
        /// IsDirty true but Status Clean falls through and sets Change again. A status other than
        /// Clean is left as it is, while IsDirty is still set.
        /// </summary>
        protected override void SetDirty()
        {
            if (IsDirty && Model.Status != RecordStatus.Clean) return;
            if (Model.Status == RecordStatus.Clean)
            {
                Model.Status = RecordStatus.Change;
            }
            IsDirty = true;
        }
    }

    /// <summary>
    /// Content page for editing links. It holds the filtered views, the expanded and selected rows,
    /// and the command handlers that change the link tree through Data.
    /// </summary>
    public class LinksViewModel : ScenarioManagerContentViewModel
    {
        /// <summary>
        /// Set to observe item property changes as well, so OnLinkPropertyChanged sees IsDirty and
        /// SyncSettings changes on each link. LinkedScenarios reads its collection from here.
        /// </summary>
        readonly CollectionMonitor<ObservableCollection<LinkViewModel>> _linksCollectionMonitor;
        ObservableCollection<object> _expandedLinks;
        /// <summary>
        /// Typed as object because it can hold both parent and child link rows, as
        /// DeleteSelectedLinksExecute expects.
        /// </summary>
        ObservableCollection<object> _selectedLinks;
        ListCollectionView _scenariosView;
        ListCollectionView _linksView;

        string _scenarioFilterText;
        string _linksFilterText;

        bool _allExpanded;
        bool _scenariosPinned;
        /// <summary>
        /// null means no explicit state; a non-null value is also copied into AllExpanded by the
        /// AllExpandedState setter.
        /// </summary>
        bool? _allExpandedState;

        public LinksViewModel()
        {
            // Both handlers are attached before LoadData assigns the monitored collection.
            _linksCollectionMonitor = new CollectionMonitor<ObservableCollection<LinkViewModel>>
            {
                MonitorPropertyChanged = true
            };
            _linksCollectionMonitor.CollectionChanged += OnLinkCollectionChanged;
            _linksCollectionMonitor.PropertyChanged += OnLinkPropertyChanged;

            _selectedLinks = new ObservableCollection<object>();
            _expandedLinks = new ObservableCollection<object>();

            Title = UIResources.ScenarioManagerLinksLabel;
            HeaderLabel = UIResources.ScenarioManagerLinksHeaderLabel;
            DeleteToolTip = UIResources.ScenarioManagerDeleteLinkToolTip;

            ScenariosPinned = true;

            LoadData();
            InitializeCommands();
        }

        /// <summary>
        /// Points the monitor at Data.Links again and refreshes the links view so FilterLinks runs
        /// over the items again. It also notifies bindings on LinkedScenarios.
        /// </summary>
        bool OnRefreshLinks(object arg1, PhdEventArgs<string> arg2)
        {
            _linksCollectionMonitor.Collection = Data.Links;
            LinksView?.Refresh();
            OnPropertyChanged("LinkedScenarios");
            return false; // don't cancel the event
        }
        /// <summary>
        /// Detaches both handlers from the monitor before disposing it, so this instance no longer
        /// receives its events.
        /// </summary>
        protected override void Dispose(bool native)
        {
            base.Dispose(native);
            LclEvent.Dispose();
            _linksCollectionMonitor.CollectionChanged -= OnLinkCollectionChanged;
            _linksCollectionMonitor.PropertyChanged -= OnLinkPropertyChanged;
            _linksCollectionMonitor.Dispose();
        }

        #region Properties

        public ICommand ToggleAllExpandedCommand { get; private set; }
        public ICommand AddScenarioCommand { get; private set; }
        public ICommand DeleteSelectedLinksCommand { get; private set; }

        #region Drag and Drop

        public ICommand DropOnContainerCommand { get; private set; }
        public ICommand DropOnParentCommand { get; private set; }
        public ICommand DropOnChildCommand { get; private set; }

        #endregion

        public ICommand IndentCommand { get; private set; }
        public ICommand UnindentCommand { get; private set; }
        public ObservableCollection<LinkViewModel> LinkedScenarios => _linksCollectionMonitor.Collection;
        /// <summary>
        /// Moves FilterLinks from the old view to the new one, so a replaced view keeps no
        /// reference to this filter.
        /// </summary>
        public ListCollectionView LinksView
        {
            get => _linksView;
            set
            {
                if (_linksView != null) _linksView.Filter = null;
                if (value != null) value.Filter = FilterLinks;
                _linksView = value;
                OnPropertyChanged("LinksView");
            }
        }
        /// <summary>
        /// Same swap as LinksView, using FilterScenarios.
        /// </summary>
        public ListCollectionView ScenariosView
        {
            get => _scenariosView;
            set
            {
                if (_scenariosView != null) _scenariosView.Filter = null;
                if (value != null) value.Filter = FilterScenarios;
                _scenariosView = value;
                OnPropertyChanged("ScenariosView");
            }
        }
        public ObservableCollection<object> ExpandedLinks
        {
            get => _expandedLinks;
            set
            {
                _expandedLinks = value;
                OnPropertyChanged("ExpandedLinks");
            }
        }
        public ObservableCollection<object> SelectedLinks
        {
            get => _selectedLinks;
            set
            {
                _selectedLinks = value;
                OnPropertyChanged("SelectedLinks");
            }
        }
        /// <summary>
        /// Refresh runs FilterScenarios again over every scenario; it is skipped while
        /// ScenariosView is null.
        /// </summary>
        public string ScenarioFilterText
        {
            get => _scenarioFilterText;
            set
            {
                if (_scenarioFilterText == value) return;
                _scenarioFilterText = value;
                OnPropertyChanged("ScenarioFilterText");
                ScenariosView?.Refresh();
            }
        }
        /// <summary>
        /// Refresh makes FilterLinks run again, which also pushes the new text into each link's
        /// child filter.
        /// </summary>
        public string LinksFilterText
        {
            get => _linksFilterText;
            set
            {
                if (_linksFilterText == value) return;
                _linksFilterText = value;
                OnPropertyChanged("LinksFilterText");
                LinksView?.Refresh();
            }
        }
        public bool AllExpanded
        {
            get => _allExpanded;
            set
            {
                _allExpanded = value; 
                OnPropertyChanged("AllExpanded");
            }
        }
        /// <summary>
        /// A null value leaves AllExpanded unchanged and only records the indeterminate state.
        /// </summary>
        public bool? AllExpandedState
        {
            get => _allExpandedState;
            set
            {
                if (value.HasValue)
                {
                    AllExpanded = value.Value;
                }
                _allExpandedState = value;
                OnPropertyChanged("AllExpandedState");
            }
        }
        public bool ScenariosPinned
        {
            get => _scenariosPinned;
            set
            {
                if (_scenariosPinned == value) return;
                _scenariosPinned = value;
                OnPropertyChanged("ScenariosPinned");
            }
        }
        /// <summary>
        /// Re-raised from OnLinkCollectionChanged whenever the monitored collection changes.
        /// </summary>
        public bool LinksEmpty => LinkedScenarios == null || LinkedScenarios.Count == 0;
        /// <summary>
        /// True when any parent link has SyncSettings other than false; re-raised when a link
        /// reports a SyncSettings change.
        /// </summary>
        public bool HasChildSyncSettings =>
            LinkedScenarios.Any(s => s.SyncSettings != false);
        #endregion

        #region Command Methods

        void ToggleAllExpandedExecute(bool allExpanded)
        {
            AllExpandedState = allExpanded;
        }
        /// <summary>
        /// Expanding or collapsing everything is disabled when there are no links.
        /// </summary>
        bool ToggleAllExpandedCanExecute(bool allExpanded)
        {
            return LinkedScenarios != null && LinkedScenarios.Count > 0;
        }
        /// <summary>
        /// A scenario dropped from the list becomes a new parent link. A dropped child link is
        /// promoted to a parent, and its scenario id is announced as unlinked.
        /// </summary>
        void DropOnContainerExecute(Classes.DropCommandParameterNew parameter)
        {
            if (parameter.Data is ScenarioViewModel scenario)
            {
                Data.AddParentLink(scenario);
            }
            else if (parameter.Data is ChildLinkViewModel childLink)
            {
                Data.MoveChildLinkToParent(childLink);
                EventMgr.Fire("ScenarioUnlinked", this, new PhdEventArgs<string>("ScenarioUnlinked", childLink.ScenarioId));
            }
        }
        /// <summary>
        /// Besides the user and mode check: a scenario is accepted only if not already in links.
        /// Parent links are refused because they are already at the top level. Child links are
        /// always accepted.
        /// </summary>
        bool DropOnContainerCanExecute(Classes.DropCommandParameterNew parameter)
        {
            if (!CurrentUserClass.Instance.IsPowerUser || !PhdSql.Framework.Dal.PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
            {
                return false;
            }
            if (LinkedScenarios == null) return false;
            if (parameter.Data is ScenarioViewModel scenario)
            {
                return !scenario.IsInLinks;
            }
            if (parameter.Data is LinkViewModel)
            {
                return false;
            }
            if (parameter.Data is ChildLinkViewModel)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The drop target must be a parent link. Dropping a scenario or a parent link under it
        /// fires ScenarioLinked with {target id, dropped id}; for example, scenario 7 dropped on
        /// the link for scenario 3 sends {3, 7}. Moving an existing child between parents fires no
        /// event.
        /// </summary>
        void DropOnParentExecute(Classes.DropCommandParameterNew parameter)
        {
            if (!(parameter.TargetObject is LinkViewModel linkVM)) return;
            if (parameter.Data is ScenarioViewModel scenario)
            {
                Data.AddChildLink(scenario, linkVM);

                ExpandItem(linkVM);
                int[] ids = { linkVM.ScenarioId, scenario.Id };
                EventMgr.Fire("ScenarioLinked", this, new PhdEventArgs<string>("ScenarioLinked", ids));
            }
            else if (parameter.Data is LinkViewModel link)
            {
                Data.MoveParentLinkToNewParent(link, linkVM);

                ExpandItem(linkVM);
                int[] ids = { linkVM.ScenarioId, link.ScenarioId };
                EventMgr.Fire("ScenarioLinked", this, new PhdEventArgs<string>("ScenarioLinked", ids));
            }
            else if (parameter.Data is ChildLinkViewModel childLink)
            {
                Data.MoveChildLinkToNewParent(childLink, linkVM);
                ExpandItem(linkVM);
            }
        }
        /// <summary>
        /// Scenario: not the target's own scenario, not already linked and not the default. Child
        /// link: not already under this target. Parent link: not the target itself, and its
        /// scenario is not the default; a scenario missing from Data.Scenarios is allowed.
        /// </summary>
        bool DropOnParentCanExecute(Classes.DropCommandParameterNew parameter)
        {
            if (!CurrentUserClass.Instance.IsPowerUser || !PhdSql.Framework.Dal.PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
            {
                return false;
            }
            if (LinkedScenarios == null)
                return false;
            if (!(parameter.TargetObject is LinkViewModel linkVM))
                return false;
            if (parameter.Data is ScenarioViewModel scenario)
            {
                return scenario != null && scenario.Id != linkVM.ScenarioId && !scenario.IsInLinks && !scenario.IsDefault;
            }
            if (parameter.Data is ChildLinkViewModel childLink)
            {
                return !linkVM.ChildLinks.Contains(childLink);
            }
            if (parameter.Data is LinkViewModel link)
            {
                if (link != linkVM)
                {
                    ScenarioViewModel dScenario = Data.Scenarios.FirstOrDefault(s => s.Id == link.ScenarioId);
                    return dScenario == null || !dScenario.IsDefault;
                }
                return false;
            }
            return false;
        }
        void DropOnChildExecute(Classes.DropCommandParameterNew parameter)
        {
        }
        /// <summary>
        /// Child rows never accept drops, so DropOnChildExecute is never reached through the
        /// command.
        /// </summary>
        bool DropOnChildCanExecute(Classes.DropCommandParameterNew parameter)
        {
            return false;
        }
        /// <summary>
        /// Checks IndentCanExecute again because the method can be called without going through the
        /// command's can-execute check.
        /// </summary>
        void IndentExecute(LinkViewModel parentLink)
        {
            if (parentLink == null || !IndentCanExecute(parentLink)) return;
            Data.IndentParentLink(parentLink);
        }
        bool IndentCanExecute(LinkViewModel parentLink)
        {
            if (parentLink == null) return false;
            return Data.CanIndentParentLink(parentLink);
        }
        /// <summary>
        /// Same effect as dropping a child on the container. The command has no can-execute, so it
        /// is always enabled.
        /// </summary>
        void UnindentExecute(ChildLinkViewModel childLink)
        {
            if (childLink == null) return;

            Data.MoveChildLinkToParent(childLink);
            EventMgr.Fire("ScenarioUnlinked", this, new PhdEventArgs<string>("ScenarioUnlinked", childLink.ScenarioId));
        }
        /// <summary>
        /// For a parent link, its children are deleted first. The loop runs from the end so the
        /// indexes stay valid if a deletion removes a child from ChildLinks. Each child fires
        /// ScenarioUnlinked before the parent's status is removed and it leaves LinkedScenarios.
        /// </summary>
        void DeleteExecute(object viewModel)
        {
            if (viewModel is LinkViewModel link)
            {
                for (int i = link.ChildLinks.Count - 1; i >= 0; i--)
                {
                    ChildLinkViewModel childLink = link.ChildLinks[i];
                    Data.DeleteChildLink(childLink, null, true);
                    EventMgr.Fire("ScenarioUnlinked", this, new PhdEventArgs<string>("ScenarioUnlinked", childLink.ScenarioId));
                }
                Data.RemoveLinkStatus(link);
                LinkedScenarios.Remove(link);
            }
            else if (viewModel is ChildLinkViewModel child)
            {
                Data.DeleteChildLink(child, null, true);
                EventMgr.Fire("ScenarioUnlinked", this, new PhdEventArgs<string>("ScenarioUnlinked", child.ScenarioId));
            }
        }
        void AddScenarioExecute(ScenarioViewModel viewModel)
        {
            if (viewModel == null) return;
            Data.AddParentLink(viewModel);
        }
        /// <summary>
        /// Same user and mode check as the drop commands; a scenario already in links cannot be
        /// added twice.
        /// </summary>
        bool AddScenarioCanExecute(ScenarioViewModel viewModel)
        {
            if (!CurrentUserClass.Instance.IsPowerUser || !PhdSql.Framework.Dal.PSUMode.InSingleUserMode(CurrentUser.DatabaseName))
            {
                return false;
            }
            if (viewModel == null) return false;
            return !viewModel.IsInLinks;
        }
        /// <summary>
        /// Walks the selection from the end so the indexes stay valid if deletions shrink it.
        /// Unlike DeleteExecute, it fires no ScenarioUnlinked events and removes parents through
        /// DeleteParentLink.
        /// </summary>
        void DeleteSelectedLinksExecute()
        {
            if (SelectedLinks == null || SelectedLinks.Count == 0)
                return;

            for (int i = SelectedLinks.Count - 1; i >= 0; i--)
            {
                object link = SelectedLinks[i];
                if (link is LinkViewModel linkVM)
                {
                    Data.DeleteParentLink(linkVM, true);
                }
                else if (link is ChildLinkViewModel childVM)
                {
                    Data.DeleteChildLink(childVM, null, true);
                }
            }
        }

        #endregion

        #region Event Handlers

        void OnLinkCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("LinksEmpty");
        }

        /// <summary>
        /// An IsDirty change on any link marks this page dirty. A SyncSettings change makes
        /// HasChildSyncSettings be evaluated again.
        /// </summary>
        void OnLinkPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == IsDirtyPropertyName)
            {
                SetDirty();
            }
            else if (e.PropertyName == "SyncSettings")
            {
                OnPropertyChanged("HasChildSyncSettings");
            }
        }

        #endregion

        #region Private Methods

        void InitializeCommands()
        {
            ToggleAllExpandedCommand = new DelegateCommand<bool>(ToggleAllExpandedExecute, ToggleAllExpandedCanExecute);
            DropOnContainerCommand = new DelegateCommand<Classes.DropCommandParameterNew>(DropOnContainerExecute, DropOnContainerCanExecute);
            DropOnParentCommand = new DelegateCommand<Classes.DropCommandParameterNew>(DropOnParentExecute, DropOnParentCanExecute);
            DropOnChildCommand = new DelegateCommand<Classes.DropCommandParameterNew>(DropOnChildExecute, DropOnChildCanExecute);
            IndentCommand = new DelegateCommand<LinkViewModel>(IndentExecute, IndentCanExecute);
            UnindentCommand = new DelegateCommand<ChildLinkViewModel>(UnindentExecute);
            AddScenarioCommand = new DelegateCommand<ScenarioViewModel>(AddScenarioExecute, AddScenarioCanExecute);

            // DeleteCommand is declared outside this class; here it is bound to DeleteExecute,
            // with no can-execute.
            DeleteCommand = new DelegateCommand<object>(DeleteExecute);
            DeleteSelectedLinksCommand = new DelegateCommand(DeleteSelectedLinksExecute);
        }

        /// <summary>
        /// Views are set to null before the filter texts are reset, so the setters' Refresh calls
        /// are skipped. The new views then attach their filters and start from an empty filter.
        /// </summary>
        void LoadData()
        {
            _linksCollectionMonitor.Collection = Data.Links;
            LinksView = null;
            LinksFilterText = string.Empty;
            LinksView = new ListCollectionView(_linksCollectionMonitor.Collection);

            ScenariosView = null;
            ScenarioFilterText = string.Empty;
            ScenariosView = new ListCollectionView(Data.Scenarios);
        }
        /// <summary>
        /// Case-insensitive substring match on Label. A blank filter keeps every item, and with a
        /// filter non-scenario items are dropped. Example: "base" keeps "Baseline Case".
        /// </summary>
        bool FilterScenarios(object item)
        {
            if (string.IsNullOrWhiteSpace(ScenarioFilterText))
            {
                return true;
            }
            ScenarioViewModel sc = item as ScenarioViewModel;
            if (sc == null)
            {
                return false;
            }
            string filter = ScenarioFilterText.ToLower();
            return sc.Label.ToLower().Contains(filter);
        }
        /// <summary>
        /// Non-link items are always hidden. The text is first pushed into the link so its
        /// ChildLinksView filters the children. A parent stays visible if any child passes, even
        /// when its own label does not match. Example: filter "gas" keeps parent "Field A" if it
        /// has a child "Gas Well".
        /// </summary>
        bool FilterLinks(object item)
        {
            if (!(item is LinkViewModel lk))
            {
                return false;
            }

            lk.ChildLinkFilterText = LinksFilterText;

            // if child links are found, include this one too
            if (lk.ChildLinksView.Count > 0)
            {
                return true;
            }

            if (string.IsNullOrWhiteSpace(LinksFilterText))
            {
                return true;
            }
            string filter = LinksFilterText.ToLower();
            return lk.Label.ToLower().Contains(filter);
        }

        #endregion

        /// <summary>
        /// Skips links already expanded, so ExpandedLinks never holds duplicates.
        /// </summary>
        void ExpandItem(LinkViewModel viewModel)
        {
            if (viewModel == null || ExpandedLinks.Contains(viewModel)) return;
            ExpandedLinks.Add(viewModel);
        }
    }
}
