/*
 * Shows projects and their scenarios as a two-level grid for a properties editor. It keeps the
 * selected project and scenario being edited apart from the active project and scenario, which are
 * written to CurrentUser and announced through EventMgr. Load fills the grid from
 * ProjectPropertiesClass's WorkList and tags the user's current project and scenario "Active".
 * Selecting a grid node loads that project's ten discount rates and a ProjectEditViewModel.
 * CheckListChanges copies edited rates back before another project is loaded and before Apply
 * saves everything through setAll.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PRIVARA.Common;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.Base;
using PRIVARA.PhdSql.Tables.Projects;
using PRIVARA.PhdSql.Tables.Users;
using PRIVARA.ViewModels.Classes;

namespace PRIVARA.ViewModels.ViewModels
{
    public class ProjectPropertiesViewModel : PhdBaseViewModel
    {
        #region Constructors      
        /// <summary>
        /// Single shared instance, created lazily by Instance with double-checked locking; volatile
        /// so other threads see a fully built object.
        /// </summary>
        private static volatile ProjectPropertiesViewModel _csVm;

        /// <summary>
        /// Guards creation of the shared instance only; other members take no lock.
        /// </summary>
        private static readonly object StopLock = new object();

        /// <summary>
        /// ProjectProperties stays null here, so Refresh must run before any grid selection,
        /// because the SelectedGridItem setter reads ProjectProperties.WorkList.
        /// </summary>
        private ProjectPropertiesViewModel()
        {
            SelectedProject = null;
            SelectedScenario = null;
            ApplyCommand = new DelegateCommand(Apply);
        }
        #endregion

        #region Commands
        public ICommand ApplyCommand { get; private set; }
        #endregion Commands

        #region Properties      
        /// <summary>
        /// Title shown by SelectedScenarioDisplay when no scenario is selected.
        /// </summary>
        private const string ScenarioPropertiesLabel = " Scenario Properties";

        /// <summary>
        /// Set true around bulk rebuilds in Load, LoadProjectDetails and CheckListChanges, and
        /// false once they finish.
        /// </summary>
        private bool _loading;

        /// <summary>
        /// Project node of the grid last chosen, directly or through one of its scenarios;
        /// UpdateProjectLabel writes to it.
        /// </summary>
        private PropertiesGridItem _selectedProjectItem;

        private PropertiesGridItem _selectedGridItem;

        /// <summary>
        /// The "selected" fields track what is being edited in the grid, while the "active" fields
        /// track the project and scenario the user works in.
        /// </summary>
        private PropertiesGridItem _activeProjectItem;

        private ProjectPropertiesStruc _selectedProject;

        private ProjectPropertiesStruc _activeProject;

        private ProjPropScenClass _selectedScenario;

        private ProjPropScenClass _activeScenario;

        private string _selectedDiscounting;

        private string _selectedEconomicBasis;

        private string _selectedCashAccrual;

        public static ProjectPropertiesViewModel Instance
        {
            get
            {
                if (_csVm == null)
                {
                    lock (StopLock)
                    {
                        if (_csVm == null)
                        {
                            _csVm = new ProjectPropertiesViewModel();
                        }
                    }
                }

                return _csVm;
            }
        }

        /// <summary>
        /// Disposes the current instance through the base class's Dispose(true) and drops it, so
        /// the next Instance call builds a new view model that needs Refresh again.
        /// </summary>
        public static void Clear()
        {
            _csVm?.Dispose(true);
            _csVm = null;
        }

        private ProjectPropertiesClass ProjectProperties { get; set; }

        public bool Loading
        {
            get
            {
                return _loading;
            }

            set
            {
                _loading = value;
                OnPropertyChanged("Loading");
            }
        }

        public ProjectEditViewModel ProjectEdit { get; set; }

        private ObservableCollection<PropertiesGridItem> _projects = new ObservableCollection<PropertiesGridItem>();

        public ObservableCollection<PropertiesGridItem> Projects
        {
            get
            {
                return _projects;
            }

            set
            {
                _projects = value;
            }
        }

        /// <summary>
        /// Accepts either a project node or a scenario node; a null value is stored and nothing
        /// else happens.
        /// </summary>
        public PropertiesGridItem SelectedGridItem
        {
            get
            {
                return _selectedGridItem;
            }

            set
            {
                _selectedGridItem = value;

                if (_selectedGridItem == null)
                {
                    return;
                }

                // A project node stands in for its scenarios: after loading the project, the
                // selection moves to one of its scenario children.
                if (value.Display == PropertiesGridType.Project)
                {
                    _selectedProjectItem = value;

                    // Pending discount-rate edits belong to the previously selected project, so
                    // they are copied into it before SelectedProject is replaced.
                    CheckListChanges();

                    SelectedProject = ProjectProperties.WorkList.FirstOrDefault(p => p.ProjProjectId == value.ProjectId);
                    LoadProjectDetails();

                    if (SelectedProject == null)
                    {
                        return;
                    }

                    // Prefers the user's current scenario; for example, with
                    // CurrentUser.ScenarioId 7 and children 3 and 7, scenario 7 is selected, and
                    // with children 3 and 5 the first child, 3, is selected.
                    var scenario = value.Children.FirstOrDefault(p => p.CorpScenarioId == CurrentUser.ScenarioId);

                    if (scenario != null)
                    {
                        SelectedScenario = SelectedProject.ScenariosList.FirstOrDefault(p => p.CorpScenarioId == CurrentUser.ScenarioId);
                        // Only the backing field changes, so the setter does not run again, and
                        // the notification below tells the grid the selection moved to the child
                        // node.
                        _selectedGridItem = value.Children.FirstOrDefault(p => p.CorpScenarioId == CurrentUser.ScenarioId);
                    }
                    else
                    {
                        SelectedScenario = SelectedProject.ScenariosList.FirstOrDefault();
                        _selectedGridItem = value.Children.FirstOrDefault();
                    }

                    OnPropertyChanged("SelectedGridItem");
                }
                else
                {
                    // Choosing another scenario of the same project keeps the loaded details and
                    // rates; the project is reloaded only when the project id differs.
                    if (SelectedProject == null || SelectedProject.ProjProjectId != value.ProjectId)
                    {
                        CheckListChanges();
                        SelectedProject = ProjectProperties.WorkList.FirstOrDefault(p => p.ProjProjectId == value.ProjectId);
                        LoadProjectDetails();
                    }

                    _selectedProjectItem = Projects.FirstOrDefault(x => x.ProjectId == SelectedProject.ProjProjectId);

                    if (SelectedProject == null)
                    {
                        return;
                    }

                    SelectedScenario = SelectedProject.ScenariosList.FirstOrDefault(s => s.CorpScenarioId == value.CorpScenarioId);
                }

                OnPropertyChanged("SelectedGridItem");
            }
        }

        /// <summary>
        /// Requires that a project node has been selected; before that _selectedProjectItem is
        /// null.
        /// </summary>
        public void UpdateProjectLabel(string pLabel)
        {
            _selectedProjectItem.Label = pLabel;
        }

        /// <summary>
        /// Writes the chosen project to CurrentUser. When the project id changes, it looks up the
        /// project, clears the active scenario and fires ScenarioListChanged with the project id.
        /// Setting the same project again fires nothing.
        /// </summary>
        public PropertiesGridItem ActiveProjectItem
        {
            get
            {
                return _activeProjectItem;
            }

            set
            {
                _activeProjectItem = value;

                if (_activeProjectItem == null)
                {
                    return;
                }

                CurrentUser.ProjectId = _activeProjectItem.ProjectId;
                CurrentUser.ProjectLabel = _activeProjectItem.Label;

                if (_activeProject == null || _activeProject.ProjProjectId != value.ProjectId)
                {
                    _activeProject = ProjectProperties.WorkList.FirstOrDefault(p => p.ProjProjectId == value.ProjectId);
                    _activeScenario = null;

                    if (_activeProject != null)
                    {
                        EventMgr.Fire("ScenarioListChanged", this, new PhdEventArgs<string>("Project Changed", _activeProject.ProjProjectId));
                    }
                }

                OnPropertyChanged("ActiveProjectItem");
            }
        }

        /// <summary>
        /// Plain notifying property; details and rates are reloaded by the SelectedGridItem setter,
        /// not here.
        /// </summary>
        public ProjectPropertiesStruc SelectedProject
        {
            get
            {
                return _selectedProject;
            }

            set
            {
                _selectedProject = value;
                OnPropertyChanged("SelectedProject");
            }
        }

        /// <summary>
        /// Keeps ActiveProjectItem pointing at the grid node of the same project, writes the
        /// project id and label to CurrentUser and fires Project_Changed.
        /// </summary>
        public ProjectPropertiesStruc ActiveProject
        {
            get
            {
                return _activeProject;
            }

            set
            {
                _activeProject = value;
                OnPropertyChanged("ActiveProject");

                if (_activeProject == null)
                {
                    return;
                }

                if (_activeProjectItem == null || _activeProject.ProjProjectId != _activeProjectItem.ProjectId)
                {
                    _activeProjectItem = Projects.FirstOrDefault(p => p.ProjectId == _activeProject.ProjProjectId);
                    OnPropertyChanged("ActiveProjectItem");
                }

                CurrentUser.ProjectId = _activeProject.ProjProjectId;
                CurrentUser.ProjectLabel = _activeProject.Label;

                if (_activeProject != null)
                {
                    EventMgr.Fire("Project_Changed", this, new PhdEventArgs<string>("Project Changed", _activeProject.ProjProjectId));
                }

                // If CurrentUserClass.Instance still reports another project, the user's scenario
                // becomes the first scenario of this project; First throws when the project has no
                // scenarios.
                if (PRIVARA.Common.CurrentUserClass.Instance.ProjectId != _activeProject.ProjProjectId)
                {
                    CurrentUser.ScenarioId = _activeProject.ScenariosList.First().CorpScenarioId;
                }
            }
        }

        public ProjPropScenClass SelectedScenario
        {
            get
            {
                return _selectedScenario;
            }

            set
            {
                _selectedScenario = value;
                OnPropertyChanged("SelectedScenario");
                OnPropertyChanged("ScenarioIsSelected");
                OnPropertyChanged("SelectedScenarioDisplay");
            }
        }

        /// <summary>
        /// The getter has a side effect: it copies the active scenario's label into
        /// CurrentUserClass.Instance when the two differ.
        /// </summary>
        public ProjPropScenClass ActiveScenario
        {
            get
            {
                if (_activeScenario != null && _activeScenario.Label != PRIVARA.Common.CurrentUserClass.Instance.ScenarioLabel)
                {
                    PRIVARA.Common.CurrentUserClass.Instance.ScenarioLabel = _activeScenario.Label;
                }

                return _activeScenario;
            }

            set
            {
                // Without an active project the value is only stored: CurrentUser is not updated
                // and no event fires.
                _activeScenario = value;
                OnPropertyChanged("ActiveScenario");
                if (_activeProject == null || _activeScenario == null)
                {
                    return;
                }

                PRIVARA.Common.CurrentUserClass.Instance.ScenarioId = _activeScenario.CorpScenarioId;
                PRIVARA.Common.CurrentUserClass.Instance.ScenarioLabel = _activeScenario.Label;
                EventMgr.Fire("Scenario_Changed", this, new PhdEventArgs<string>("Scenario Changed", _activeScenario.CorpScenarioId));

                // No need to set the logged in user, if we are in single user mode.
                if (PRIVARA.Common.CurrentUserClass.Instance.InSingleUser)
                {
                    return;
                }

                // Outside single-user mode the logged-in user record is refreshed after every
                // scenario change.
                LoggedInUser user = new LoggedInUser();
                user.setLoggedInUser();
            }
        }

        /// <summary>
        /// For example, with no selected scenario this returns " Scenario Properties", leading
        /// space included.
        /// </summary>
        public string SelectedScenarioDisplay
        {
            get
            {
                if (SelectedScenario == null)
                {
                    return ProjectPropertiesViewModel.ScenarioPropertiesLabel;
                }

                return SelectedScenario.Label;
            }
        }

        /// <summary>
        /// Raised together with SelectedScenario, so bindings follow every scenario change.
        /// </summary>
        public bool ScenarioIsSelected
        {
            get
            {
                return SelectedScenario != null;
            }
        }

        /// <summary>
        /// A SortableObservableCollection exposed through the base type; LoadProjectDetails
        /// rebuilds it in place so the same instance stays bound.
        /// </summary>
        private ObservableCollection<AnnualDiscountRates> _discountRates = new SortableObservableCollection<AnnualDiscountRates>();

        public ObservableCollection<AnnualDiscountRates> DiscountRates
        {
            get
            {
                return _discountRates;
            }

            set
            {
                _discountRates = value;
            }
        }

        #region Enum items Discounting, EconomicBasis, CashAccural
        /// <summary>
        /// Display text maps to an enum name by turning spaces into underscores, so "n Times a
        /// Year" parses as n_Times_a_Year. Text that names no member makes Enum.Parse throw, and
        /// any non-null value needs a SelectedProject.
        /// </summary>
        public string SelectedDiscounting
        {
            get
            {
                return _selectedDiscounting;
            }

            set
            {
                _selectedDiscounting = value;
                OnPropertyChanged("SelectedDiscounting");
                if (value == null)
                {
                    return;
                }

                DiscountingTypeEnum selectedEnum = (DiscountingTypeEnum)Enum.Parse(typeof(DiscountingTypeEnum), value.Replace(" ", "_"));

                // The project is marked changed only when the value really differs, so the initial
                // assignment in LoadProjectDetails leaves it Clean.
                if (selectedEnum != SelectedProject.Discounting)
                {
                    SelectedProject.Discounting = selectedEnum;
                    SelectedProject.Status = RecordStatus.Change;
                }

                OnPropertyChanged("ShowDiscountingNtimes");
            }
        }

        /// <summary>
        /// Each read builds a new list through EnumSupport.
        /// </summary>
        public List<EnumsForBinding<DiscountingTypeEnum>> DiscountingList
        {
            get
            {
                return EnumSupport.GetEnumForBinding<DiscountingTypeEnum>();
            }
        }

        /// <summary>
        /// Unlike the other two selections, null is ignored completely: the previous value is kept
        /// and no notification is raised.
        /// </summary>
        public string SelectedEconomicBasis
        {
            get
            {
                return _selectedEconomicBasis;
            }

            set
            {
                if (value == null)
                {
                    return;
                }

                _selectedEconomicBasis = value;
                OnPropertyChanged("SelectedEconomicBasis");

                EconomicBasisEnum selectedEnum = (EconomicBasisEnum)Enum.Parse(typeof(EconomicBasisEnum), value.Replace(" ", "_"));

                if (selectedEnum == SelectedProject.EconomicBasis)
                {
                    return;
                }

                SelectedProject.EconomicBasis = selectedEnum;
                SelectedProject.Status = RecordStatus.Change;
            }
        }

        public List<EnumsForBinding<EconomicBasisEnum>> EconomicBasisList
        {
            get
            {
                return EnumSupport.GetEnumForBinding<EconomicBasisEnum>();
            }
        }

        /// <summary>
        /// Same mapping as SelectedDiscounting; the project property is spelled CashAccural.
        /// </summary>
        public string SelectedCashAccrual
        {
            get
            {
                return _selectedCashAccrual;
            }

            set
            {
                _selectedCashAccrual = value;
                OnPropertyChanged("SelectedCashAccrual");
                if (value == null)
                {
                    return;
                }

                CashAccrualEnum selectedEnum = (CashAccrualEnum)Enum.Parse(typeof(CashAccrualEnum), value.Replace(" ", "_"));

                if (selectedEnum == SelectedProject.CashAccural)
                {
                    return;
                }

                SelectedProject.CashAccural = selectedEnum;
                SelectedProject.Status = RecordStatus.Change;
            }
        }

        public List<EnumsForBinding<CashAccrualEnum>> CashAccrualList
        {
            get
            {
                return EnumSupport.GetEnumForBinding<CashAccrualEnum>();
            }
        }
        #endregion

        /// <summary>
        /// Compares against the display text, so only "n Times a Year" shows the extra field;
        /// Hidden keeps its layout space.
        /// </summary>
        public Visibility ShowDiscountingNtimes
        {
            get
            {
                if (SelectedDiscounting == "n Times a Year")
                {
                    return Visibility.Visible;
                }

                return Visibility.Hidden;
            }
        }
        #endregion

        /// <summary>
        /// Rates are copied first so that setAll also saves rate edits made since the last project
        /// switch.
        /// </summary>
        public void Apply()
        {
            CheckListChanges();
            ProjectProperties.setAll();
        }

        /// <summary>
        /// Does nothing unless at least one rate row is marked Change; then all ten rows are copied
        /// by their letter A to J into the matching Pw field, and the project is marked Change. The
        /// rows' own status is not reset here.
        /// </summary>
        private void CheckListChanges()
        {
            if (SelectedProject == null)
            {
                return; // Nothing to parse, yet.
            }

            if (DiscountRates.Any(r => r.Status == RecordStatus.Change))
            {
                Loading = true;

                foreach (AnnualDiscountRates rate in DiscountRates)
                {
                    if (rate.Pw == 'A')
                    {
                        SelectedProject.Pwa = rate.Value;
                    }

                    if (rate.Pw == 'B')
                    {
                        SelectedProject.Pwb = rate.Value;
                    }

                    if (rate.Pw == 'C')
                    {
                        SelectedProject.Pwc = rate.Value;
                    }

                    if (rate.Pw == 'D')
                    {
                        SelectedProject.Pwd = rate.Value;
                    }

                    if (rate.Pw == 'E')
                    {
                        SelectedProject.Pwe = rate.Value;
                    }

                    if (rate.Pw == 'F')
                    {
                        SelectedProject.Pwf = rate.Value;
                    }

                    if (rate.Pw == 'G')
                    {
                        SelectedProject.Pwg = rate.Value;
                    }

                    if (rate.Pw == 'H')
                    {
                        SelectedProject.Pwh = rate.Value;
                    }

                    if (rate.Pw == 'I')
                    {
                        SelectedProject.Pwi = rate.Value;
                    }

                    if (rate.Pw == 'J')
                    {
                        SelectedProject.Pwj = rate.Value;
                    }
                }

                Loading = false;
                SelectedProject.Status = RecordStatus.Change;
            }
        }

        /// <summary>
        /// Rebuilds the grid from scratch: clears the selection, reloads ProjectProperties through
        /// getAll and adds one project node per WorkList entry with one child per scenario.
        /// </summary>
        private void Load()
        {
            Loading = true;

            Projects.Clear();
            SelectedProject = null;
            SelectedScenario = null;

            this.ProjectProperties = ProjectPropertiesClass.ProjectPropertiesClassInstance;
            ProjectProperties.Clear();
            ProjectProperties.getAll();

            // Captured once before the loop, so the tags compare every node against the same
            // project and scenario.
            int currentProjId = CurrentUser.ProjectId;
            int csrProjScenId = CurrentUser.ScenarioId;

            foreach (ProjectPropertiesStruc prop in ProjectProperties.WorkList)
            {
                PropertiesGridItem temp = new PropertiesGridItem();

                // Setup level 1.
                temp.Label = prop.Label;
                temp.ProjectId = prop.ProjProjectId;
                temp.Display = PropertiesGridType.Project;

                if (currentProjId == prop.ProjProjectId)
                {
                    temp.Tag = "Active";
                }
                else
                {
                    temp.Tag = "";
                }

                foreach (ProjPropScenClass scenario in prop.ScenariosList)
                {
                    // Setup level 2.
                    temp.Children.Add(new PropertiesGridItem()
                    {
                        Label = scenario.Label,
                        ProjectId = prop.ProjProjectId,
                        ScenarioId = scenario.ProjectScenarioId,
                        CorpScenarioId = scenario.CorpScenarioId,
                        Display = PropertiesGridType.Scenario,
                        Tag = (temp.Tag == "Active" && csrProjScenId == scenario.CorpScenarioId) ? "Active" : ""
                    });

                    if (temp.Tag == "Active" && csrProjScenId == scenario.CorpScenarioId)
                    {
                        // Fields are assigned directly here, so no change events fire and
                        // CurrentUser is not written while loading.
                        _activeScenario = scenario;
                    }
                }

                Projects.Add(temp);

                if (temp.Tag == "Active")
                {
                    _activeProject = prop;
                    _activeProjectItem = temp;
                }
            }

            // An empty WorkList is treated as a fatal state; Loading stays true because the
            // exception is thrown first.
            if (!Projects.Any())
            {
                throw new Exception("There is a problem with the database, no Project was loaded.");
            }

            Loading = false;
            // Goes through the SelectedGridItem setter, which loads details and selects a
            // scenario; if the current project id is not in the grid, null is passed and nothing
            // is loaded.
            SelectedGridItem = Projects.FirstOrDefault(p => p.ProjectId == currentProjId);
        }

        /// <summary>
        /// Rebuilds the ten rate rows as Clean, so CheckListChanges sees no change until a row is
        /// edited. ProjectEdit receives the same DiscountRates collection, not a copy.
        /// </summary>
        private void LoadProjectDetails()
        {
            if (SelectedProject == null)
            {
                return;
            }

            Loading = true;

            DiscountRates.Clear();

            DiscountRates.Add(new AnnualDiscountRates(this) { Pw = 'A', Value = SelectedProject.Pwa, Status = RecordStatus.Clean });
            DiscountRates.Add(new AnnualDiscountRates(this) { Pw = 'B', Value = SelectedProject.Pwb, Status = RecordStatus.Clean });
            DiscountRates.Add(new AnnualDiscountRates(this) { Pw = 'C', Value = SelectedProject.Pwc, Status = RecordStatus.Clean });
            DiscountRates.Add(new AnnualDiscountRates(this) { Pw = 'D', Value = SelectedProject.Pwd, Status = RecordStatus.Clean });
            DiscountRates.Add(new AnnualDiscountRates(this) { Pw = 'E', Value = SelectedProject.Pwe, Status = RecordStatus.Clean });
            DiscountRates.Add(new AnnualDiscountRates(this) { Pw = 'F', Value = SelectedProject.Pwf, Status = RecordStatus.Clean });
            DiscountRates.Add(new AnnualDiscountRates(this) { Pw = 'G', Value = SelectedProject.Pwg, Status = RecordStatus.Clean });
            DiscountRates.Add(new AnnualDiscountRates(this) { Pw = 'H', Value = SelectedProject.Pwh, Status = RecordStatus.Clean });
            DiscountRates.Add(new AnnualDiscountRates(this) { Pw = 'I', Value = SelectedProject.Pwi, Status = RecordStatus.Clean });
            DiscountRates.Add(new AnnualDiscountRates(this) { Pw = 'J', Value = SelectedProject.Pwj, Status = RecordStatus.Clean });

            ProjectEdit = new ProjectEditViewModel(this)
            {
                CashAccural = SelectedProject.CashAccural,
                Discounting = SelectedProject.Discounting,
                EconomicBasis = SelectedProject.EconomicBasis,
                Label = SelectedProject.Label,
                MaxEcoYears = SelectedProject.MaxEcoYears,
                NumberOfDiscounts = SelectedProject.NumberOfDiscounts,
                PrimaryDiscountFactor = SelectedProject.PrimaryDiscountFactor,
                ProjectNote = SelectedProject.ProjectNote,
                ProjectReportNote = SelectedProject.ProjectReportNote,
                DiscountRates = DiscountRates
            };

            // Turns the enum back into display text, for example n_Times_a_Year into "n Times a
            // Year". The values match the project, so these setters do not mark it changed.
            SelectedDiscounting = SelectedProject.Discounting.ToString().Replace("_", " ");
            SelectedCashAccrual = SelectedProject.CashAccural.ToString().Replace("_", " ");
            SelectedEconomicBasis = SelectedProject.EconomicBasis.ToString().Replace("_", " ");

            OnPropertyChanged("ProjectEdit");
            Loading = false;
        }

        /// <summary>
        /// Goes through the ActiveProjectItem setter, so CurrentUser and the ScenarioListChanged
        /// event follow.
        /// </summary>
        public void SetActiveProject(int projectId)
        {
            ActiveProjectItem = GetById(projectId);
        }

        /// <summary>
        /// Falls back to the first project when the id is unknown; First throws when the grid is
        /// empty.
        /// </summary>
        public PropertiesGridItem GetById(int projectId)
        {
            return Projects.FirstOrDefault(x => x.ProjectId == projectId) ?? Projects.First();
        }

        /// <summary>
        /// Set the active scenario.
        /// </summary>
        /// <param name="scenarioId"></param>
        /// <param name="resetSelectedScenario"></param>
        /// <param name="showCancel"></param>
        /// <returns>true = the Active Scenario was changed, otherwise false.</returns>
        public bool SetActiveScenario(int scenarioId, bool resetSelectedScenario = true, bool showCancel = true)
        {
            // Asking for the scenario that is already active returns false without any save
            // prompt.
            if (ActiveScenario != null && ActiveScenario.CorpScenarioId == scenarioId)
            {
                return false;
            }

            bool scenarioChanged = false;

            // The callback sets scenarioChanged, but the flag is read right after CheckForSave
            // returns, so it reflects the callback only if the callback has already run.
            CaseUtilities.Instance.CheckForSave((PrivaraDialogResults result) =>
            {
                // On cancel the selection goes back to the active scenario, and ActiveScenario is
                // raised again so bound controls show the unchanged value.
                if (result == PrivaraDialogResults.Cancel)
                {
                    if (resetSelectedScenario)
                    {
                        SelectedScenario = ActiveScenario;
                    }

                    OnPropertyChanged("ActiveScenario");

                    return;
                }

                // Yes saves the current case before switching; any other non-cancel result
                // switches without saving here.
                if (result == PrivaraDialogResults.Yes)
                {
                    CurrentCaseCl.Instance.Save(false, false, true);
                }

                ActiveScenario = GetScenarioById(scenarioId);
                // True only when the requested id exists, because GetScenarioById can return a
                // fallback scenario.
                scenarioChanged = (ActiveScenario.CorpScenarioId == scenarioId);
            },
                showCancel,
                "Apply changes to the Current Case before setting the Active Scenario? If no, pending changes will be cancelled.");

            return scenarioChanged;
        }

        /// <summary>
        /// Requires ActiveProject. For example, id 9 with scenarios 3 and 5 returns scenario 3, an
        /// unknown id in an empty list returns a new empty ProjPropScenClass, and a found id
        /// returns that scenario.
        /// </summary>
        public ProjPropScenClass GetScenarioById(int scenarioId)
        {
            ProjPropScenClass retVal = ActiveProject.ScenariosList.FirstOrDefault(x => x.CorpScenarioId == scenarioId);

            if (retVal == null && !ActiveProject.ScenariosList.Any())
            {
                // We should never get here.
                return new ProjPropScenClass();
            }

            return retVal ?? ActiveProject.ScenariosList.FirstOrDefault();
        }

        /// <summary>
        /// Public entry point to Load, which must run before the grid can be used.
        /// </summary>
        public void Refresh()
        {
            Load();
        }
    }

    /// <summary>
    /// Wraps a ProjPropScenClass for display; the explicit conversions in both directions pass the
    /// same instance through and throw InvalidOperationException on null.
    /// </summary>
    public class ScenarioItem
    {
        #region Constructor
        public ScenarioItem()
        {
            _workStruc = new ProjPropScenClass();
        }
        #endregion

        #region Public properties
        public string Label
        {
            // Underscores become spaces for display; a null scenario label makes this throw.
            get { return _workStruc.Label.Replace("_", " "); }
        }

        public int Id
        {
            get { return _workStruc.CorpScenarioId; }
        }

        public ProjPropScenClass ScenarioStruc
        {
            get { return _workStruc; }
        }
        #endregion

        ProjPropScenClass _workStruc;
        public static explicit operator ScenarioItem(ProjPropScenClass x)
        {
            if (x == null)
            {
                throw new InvalidOperationException();
            }

            return new ScenarioItem { _workStruc = x };
        }
        public static explicit operator ProjPropScenClass(ScenarioItem x)
        {
            if (x == null)
            {
                throw new InvalidOperationException();
            }

            return x._workStruc;
        }
    }

    /// <summary>
    /// Node of the projects grid: Display tells project nodes from scenario nodes, and Tag is
    /// "Active" on the current project and scenario and empty elsewhere. ScenarioId holds the
    /// project scenario id, while lookups in the view model match on CorpScenarioId.
    /// </summary>
    public class PropertiesGridItem : PhdBaseViewModel
    {
        private string _label;

        /// <summary>
        /// Starts with empty text, zero ids and an empty child list, so scenario nodes built by
        /// Load have no children.
        /// </summary>
        public PropertiesGridItem()
        {
            Label = string.Empty;
            ProjectId = 0;
            ScenarioId = 0;
            CorpScenarioId = 0;
            Children = new ObservableCollection<PropertiesGridItem>();
        }

        public string Label
        {
            get
            {
                return _label;
            }

            set
            {
                _label = value;
                OnPropertyChanged("Label");
            }
        }

        public int ProjectId { get; set; }

        public int ScenarioId { get; set; }

        public int CorpScenarioId { get; set; }

        public PropertiesGridType Display { get; set; }

        /// <summary>
        /// Filled only for project nodes; SelectedGridItem looks up a project's scenario nodes
        /// here.
        /// </summary>
        public ObservableCollection<PropertiesGridItem> Children { get; set; }

        public string Tag { get; set; }
    }
}
