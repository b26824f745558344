/*
 * Backs a project manager screen as a single shared view model. It mirrors the project manager's
 * Projects DataTable into a list of ProjectSelection items, and shows the selected project's cases
 * through a filtered DataView over the shared ProjectCases table. Changing the selection can
 * prompt to save or discard edits to a dirty project, then reloads that project's cases and clamps
 * their offsets. Commands create, save, cancel and delete projects, remove or drop cases, and
 * activate a case; case-bus events reload the data. A per-project cache of case IDs is rebuilt on
 * each full reload and is used to reject dropped cases that already belong to another project.
 * Callers must reach the object through Instance and then call InitializeViewModel, which loads
 * the projects and registers the event handlers that Dispose later removes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Core;
using PRIVARA.EventManager;
using PRIVARA.PhdSql.Tables.CurrentCase;
using PRIVARA.ProjectsProspects;
using PRIVARA.Resources.Properties;
using PRIVARA.Utilities.Extensions;
using PRIVARA.ViewModels.Classes;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.ViewModels.Dialog;
using PRIVARA.ViewModels.GridEditor;
using Point = System.Windows.Point;
using ContextMenu = System.Windows.Controls.ContextMenu;
using DataTableExtensions = System.Data.DataTableExtensions;
using DataRowExtensions = System.Data.DataRowExtensions;
using Application = System.Windows.Application;
using PRIVARA.PhdSql.CaseList.ReportGroups;
using PRIVARA.PhdSql.CaseList;

namespace PRIVARA.ViewModels
{
    /// <summary>
    /// Holds the selected project, its snapshot for undo, the matching DataRow and the case view,
    /// and keeps the record status on both the ProjectSelection objects and the DataRows in step so
    /// Save and Cancel know what to write.
    /// </summary>
    public class ProjectsViewModel : NotifiableDataViewModel
    {
        #region Instance

        /// <summary>
        /// Stays null until Instance is first read or after Clear; several handlers check it and do
        /// nothing while it is null.
        /// </summary>
        private static ProjectsViewModel _instance;
        /// <summary>
        /// Lets callers test for an existing object without creating one, since reading Instance
        /// builds a new one on demand.
        /// </summary>
        public static bool HasInstance => _instance != null;

        /// <summary>
        ///     The public static instance property - Singleton Pattern
        /// </summary>
        /// <remarks>
        ///     Maintains one instance of the ViewModel per AppDomain
        /// </remarks>
        public static ProjectsViewModel Instance => _instance ?? (_instance = new ProjectsViewModel());

        /// <summary>
        /// Drops the event subscriptions and the object itself, so the next read of Instance builds
        /// a fresh ProjectManager and empty collections; InitializeViewModel has to be called again
        /// before anything is loaded.
        /// </summary>
        public static void Clear()
        {
            _instance?.Dispose();
            _instance = null;
        }

        #endregion

        #region Constructor / Dispose

        /// <summary>
        ///     Constructor.  As this is a Singleton pattern instance, it is private.
        /// </summary>
        private ProjectsViewModel()
        {
            // The ProjectManager owns the Projects and ProjectCases DataTables that every method
            // here reads, edits and saves through.
            _projectManager = new ProjectManager();
            Projects = new SortableObservableCollection<ProjectSelection>();
            // ProjectsChanged receives item property changes and expects a ProjectSelection as
            // sender; it pushes label, start date and note edits into the selected project's
            // DataRow.
            Projects.AddPropertyHandler(ProjectsChanged);
            Prospects = new ObservableCollection<ProspectsCl>();

            DeleteAllCasesCommand = new DelegateCommand(RemoveAllCases);
            DeleteCaseCommand = new DelegateCommand<DataRowView>(RemoveCase);
            DeleteProjectCommand = new DelegateCommand<ProjectSelection>(DeleteProject);
            // Save and Cancel can run only while SelectedProjectIsDirty returns true, so setting
            // the project status back to Clean disables both.
            SaveCommand = new DelegateCommand(Save, SelectedProjectIsDirty);
            CancelCommand = new DelegateCommand(Cancel, SelectedProjectIsDirty);
            NewProjectCommand = new DelegateCommand(CreateProject);

            // A drop is allowed only when CanDropCases finds at least one dropped case that the
            // selected project does not already hold.
            DropCasesCommand = new DelegateCommand<DropCommandParameterNew>(DropCases, CanDropCases);
            ActivateCaseCommand = new DelegateCommand<DataRowView>(ActivateCaseExecuted);
        }

        /// <summary>
        /// Unlike Clear, this keeps _instance, so Instance keeps returning the same object, which
        /// then has no event handlers until InitializeViewModel runs again.
        /// </summary>
        public static void InstanceDispose()
        {
            _instance?.Dispose();
        }

        /// <summary>
        /// Setting _lclEvent to null after tearing it down turns a second call, or the finalizer
        /// afterwards, into a no-op.
        /// </summary>
        public void Dispose()
        {
            if (_lclEvent != null)
            {
                _lclEvent.removeEventHandlers();
                _lclEvent.Dispose();
                _lclEvent = null;
            }
        }

        /// <summary>
        /// Loads the projects with delayed selection, so the first project is selected on the
        /// dispatcher at Loaded priority and not inside this call. InitializeProjects returns early
        /// while _instance is null, so this must be called on the object returned by Instance.
        /// </summary>
        public void InitializeViewModel()
        {
            InitializeProjects(null, true);
            _lclEvent = new localEventCl();

            // Seeds the highlighted case from the current case, so the grid shows it before any
            // Case_Changed event arrives.
            ActiveCaseId = CurrentCaseCl.Instance.CaseId;

            // CaseList_Delete is registered as an Action, while the other four handlers are Funcs
            // that return a bool to the event manager.
            _lclEvent.addEventItem("CaseList_Delete", new Action<object, PhdEventArgs<string>>(OnCaseListDeleted));
            _lclEvent.addEventItem("Scenario_Changed", new Func<object, PhdEventArgs<string>, bool>(OnScenarioChanged));
            _lclEvent.addEventItem("Case_Changed", new Func<object, PhdEventArgs<string>, bool>(OnCaseChanged));
            _lclEvent.addEventItem("RefreshProjects", new Func<object, PhdEventArgs<string>, bool>(OnRefreshProjectCases));
            _lclEvent.addEventItem("CaseList_SortOrderLoaded", new Func<object, PhdEventArgs<SortFieldViewModelCollection>, bool>(OnSortChanged));
        }

        /// <summary>
        /// Repeats the Dispose cleanup, so handlers are removed even if Dispose was never called.
        /// </summary>
        ~ProjectsViewModel()
        {
            _oldProjectValues = null;
            _selectedProject = null;

            if (_lclEvent != null)
            {
                _lclEvent.removeEventHandlers();
                _lclEvent.Dispose();
                _lclEvent = null;
            }
        }

        // Public Properties
        public int ActiveCaseId
        {
            // Raises ActiveCaseId only when the value actually changes, so repeated assignments of
            // the same case ID do not refresh the view.
            get => _activeCaseId;
            set
            {
                if (_activeCaseId == value)
                {
                    return;
                }
                _activeCaseId = value;
                OnPropertyChanged("ActiveCaseId");
            }
        }

        #endregion

        #region Field Names

        /// <summary>
        /// These strings are the column names of the Projects and ProjectCases tables, spaces
        /// included; rows are indexed by them throughout, so they must match the columns
        /// ProjectManager loads.
        /// </summary>
        public const string CaseIdFieldName = "CaseId";
        public const string CaseNameFieldName = "Case Name";
        public const string StatusFieldName = "Status";
        public const string ProjectIdFieldName = "ProjectId";
        public const string ProjectLabelFieldName = "Project Name";
        public const string ProjectNoteFieldName = "Note";
        public const string ProjectStartDateFieldName = "Start Date";
        public const string LinkedToProjStartFieldName = "Linked_to_Project_Start";
        public const string CaseEcoStartFieldName = "Case Eco Start";
        public const string CaseDateOffsetFieldName = "Offset from Project Date";

        #endregion

        #region Interaction Request keys

        public const string DeleteProjectInteractionKey = "ProjectDeleteConfirmation";
        public const string SaveProjectInteractionKey = "SaveProjectConfirmation";

        #endregion

        #region Private properties

        private ProjectManager _projectManager;
        /// <summary>
        /// _selectedProject is the raw backing value; the SelectedProject getter hides it once it
        /// is no longer in Projects.
        /// </summary>
        private ProjectSelection _selectedProject;
        /// <summary>
        /// Snapshot taken each time a project is selected; the No branch of the save prompt
        /// restores label, start date and note from it.
        /// </summary>
        private ProjectSelection _oldProjectValues;
        /// <summary>
        /// The row in _projectManager.Projects whose ProjectId equals the selected project's; it is
        /// null until SetSelectedRow finds it, and many methods call SetSelectedRow lazily before
        /// using it.
        /// </summary>
        private DataRow _selectedProjectDataRow;
        private DataView _projectCases;
        /// <summary>
        /// True while ResetProjectSelectionAction runs, so the SelectedProject setter ignores the
        /// selection the view pushes back during that reset.
        /// </summary>
        private bool _updatingProjectVisual;
        private int _activeCaseId;

        private string _newProjectLabel = UIResources.ProjectManagerNewProjectName;
        /// <summary>
        /// Defaults to the first day of the current month; a day in mid-month becomes day 1 of that
        /// same month.
        /// </summary>
        private DateTime _projectStartDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        private bool _addProject = true;

        #endregion

        #region Events

        private localEventCl _lclEvent;

        /// <summary>
        /// A sort order change reloads every project and reselects the current one by label; the
        /// false return is passed back to the event manager unchanged.
        /// </summary>
        private bool OnSortChanged(object sender, PhdEventArgs<SortFieldViewModelCollection> e)
        {
            if (_instance == null)
            {
                return false;
            }

            InitializeProjects();
            return false;
        }

        /// <summary>
        /// ea.Data is cast to a list of case IDs, so any other payload throws. For each ID the view
        /// is walked from its end, because deleting a DataRowView removes it from the view and
        /// shifts the indexes after it. These rows are deleted in the DataTable itself; their
        /// Status column is not set.
        /// </summary>
        public void OnCaseListDeleted(object sender, PhdEventArgs<string> ea)
        {
            // When cases are deleted they are removed from the cases of the selected project.
            if (_instance == null)
            {
                return;
            }

            var casesToDelete = (List<int>)ea.Data;

            foreach (var caseId in casesToDelete)
            {
                if (Instance.ProjectCases.Count <= 0)
                {
                    continue;
                }

                for (var i = Instance.ProjectCases.Count - 1; i >= 0; i--)
                {
                    if ((int)Instance.ProjectCases[i].Row[CaseIdFieldName] == caseId)
                    {
                        Instance.ProjectCases[i].Delete();
                    }
                }
            }
        }

        #endregion

        #region Model

        /// <summary>
        /// Does nothing for a read-only current case. Otherwise it flags the project as changed so
        /// Save turns on, then walks the table backwards because rows are removed during the loop.
        /// A row still marked Insert was never stored, so it is simply removed; any other row is
        /// marked Delete and passed to ProjectManager.DeleteCase. For example, rows with Insert,
        /// Clean and Change leave two rows marked Delete.
        /// </summary>
        private void RemoveAllCases()
        {
            if (CurrentCaseCl.Instance.IsReadOnly)
            {
                return;
            }

            if (SelectedProject?.Status == RecordStatus.Clean)
            {
                SelectedProject.Status = RecordStatus.Change;
            }

            for (var i = _projectManager.ProjectCases.Rows.Count - 1; i >= 0; i--)
            {
                var row = _projectManager.ProjectCases.Rows[i];
                var caseId = DataRowExtensions.Field<int>(row, CaseIdFieldName);

                if ((int)row[StatusFieldName] == (int)RecordStatus.Insert)
                {
                    _projectManager.ProjectCases.Rows.Remove(row);
                }
                else
                {
                    row[StatusFieldName] = (int)RecordStatus.Delete;
                    _projectManager.DeleteCase(row);
                }

                // If the removed case is the application's current case, the link flags are set so
                // Save reloads that case.
                CheckCurrentCaseRemoved(caseId);
            }

            UpdateCasesProperties();
        }

        /// <summary>
        /// Same rules as RemoveAllCases for one grid row, except that the row is always marked
        /// Delete, even when it was never saved.
        /// </summary>
        private void RemoveCase(DataRowView obj)
        {
            if (CurrentCaseCl.Instance.IsReadOnly)
            {
                return;
            }

            if (SelectedProject?.Status == RecordStatus.Clean)
            {
                SelectedProject.Status = RecordStatus.Change;
            }

            obj.Row[StatusFieldName] = (int)RecordStatus.Delete;
            var caseId = DataRowExtensions.Field<int>(obj.Row, CaseIdFieldName);
            _projectManager.DeleteCase(obj.Row);

            CheckCurrentCaseRemoved(caseId);

            UpdateCasesProperties();
        }

        /// <summary>
        /// Only the application's current case matters here; the flags make Save reload it and
        /// leave it shown as unlinked.
        /// </summary>
        private void CheckCurrentCaseRemoved(int id)
        {
            if (id != CurrentCaseCl.Instance.CaseId)
            {
                return;
            }

            CurrentCaseLinkChanged = true;
            CurrentCaseIsLinked = false;
        }

        /// <summary>
        /// True when any project has unsaved changes or a negative ProjectId, which marks it as
        /// never stored; false when there is no instance or no list.
        /// </summary>
        public static bool CanSave()
        {
            return _instance != null && _instance.Projects != null && _instance.Projects.Any(x => x.Status != RecordStatus.Clean || x.ProjectId < 0);
        }

        /// <summary>
        ///     Determines if the SelectedProject has any changes that have not been applied to the database
        /// </summary>
        /// <returns>true if any changes found; otherwise false</returns>
        private bool SelectedProjectIsDirty()
        {
            // Because && binds tighter than ||, a negative ProjectId counts as dirty whatever its
            // status; otherwise any status other than Clean or Delete counts as dirty.
            return _selectedProject != null && (_selectedProject.ProjectId < 0 || _selectedProject.Status != RecordStatus.Clean && _selectedProject.Status != RecordStatus.Delete);
        }

        #region View Model

        /// <summary>
        /// Reset to empty by Cancel; nothing in this class adds to it.
        /// </summary>
        public ObservableCollection<ProspectsCl> Prospects { get; }

        /// <summary>
        /// Cancel resets this label to the default new-project name.
        /// </summary>
        public string NewProjectLabel
        {
            get => _newProjectLabel;
            set
            {
                _newProjectLabel = value;
                OnPropertyChanged("NewProjectLabel");
            }
        }

        /// <summary>
        /// Cancel resets this date to the first day of the current month.
        /// </summary>
        public DateTime ProjectStartDate
        {
            get => _projectStartDate;
            set
            {
                _projectStartDate = value;
                OnPropertyChanged("ProjectStartDate");
            }
        }

        public ICommand CancelCommand { get; }
        public ICommand DropCasesCommand { get; }
        public ICommand NewProjectCommand { get; }
        public ICommand DeleteProjectCommand { get; }
        public ICommand DeleteAllCasesCommand { get; }
        public ICommand DeleteCaseCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand ActivateCaseCommand { get; }

        /// <summary>
        /// Raises SelectedProject, ShowProjects and ShowProjectProperties but not AddProject
        /// itself, because those three bindings all depend on this flag.
        /// </summary>
        public bool AddProject
        {
            get => _addProject;
            set
            {
                _addProject = value;
                OnPropertyChanged("SelectedProject");
                OnPropertyChanged("ShowProjects");
                OnPropertyChanged("ShowProjectProperties");
            }
        }

        /// <summary>
        /// Item property changes flow to ProjectsChanged through the handler attached in the
        /// constructor.
        /// </summary>
        public SortableObservableCollection<ProjectSelection> Projects { get; }

        // This property is a convenience for the caller to get the selected DataRow's status
        // and determine if the case needs to be saved or not.
        public RecordStatus SelectedRowStatus
        {
            // Returns Clean when no project row is selected; otherwise the Status column is cast
            // to RecordStatus, which expects an integer value in that column.
            get
            {
                // Return if no row
                if (_selectedProjectDataRow == null)
                {
                    return RecordStatus.Clean;
                }

                return (RecordStatus)_selectedProjectDataRow[StatusFieldName];
            }
            set
            {
                // With no selected row the assignment is silently dropped.
                if (_selectedProjectDataRow != null)
                {
                    _selectedProjectDataRow[StatusFieldName] = (int)value;
                }
            }
        }

        private DataRowView _selectedCase;

        /// <summary>
        ///     The case selected in the Project Cases grid used for the full case details.
        /// </summary>
        public DataRowView SelectedCase
        {
            // The linked column can hold an int or a bool depending on how the table was filled:
            // the int 1 means linked, and a value of any other type leaves SelectedCaseIsLinked as
            // it was. A null case or a table without the column also leaves the flag unchanged.
            get => _selectedCase;
            set
            {
                _selectedCase = value;
                OnPropertyChanged("SelectedCase");

                if (_selectedCase == null)
                {
                    return;
                }

                if (!_selectedCase.Row.Table.Columns.Contains(LinkedToProjStartFieldName))
                {
                    return;
                }

                var isLinked = _selectedCase[LinkedToProjStartFieldName];
                if (isLinked is int)
                {
                    SelectedCaseIsLinked = (int)isLinked == 1;
                }

                if (isLinked is bool)
                {
                    SelectedCaseIsLinked = (bool)isLinked;
                }
            }
        }

        public ProjectSelection SelectedProject
        {
            get
            {
                // Returns null once _selectedProject has left Projects, for example after
                // Projects.Clear during a reload or after the project was removed.
                return Projects.Contains(_selectedProject) ? _selectedProject : null;
            }

            set
            {
                try
                {
                    // Ignores the view's bounce-back while the visual reset runs, any null value
                    // (clearing the selection is done by assigning _selectedProject directly),
                    // reselecting the same object, and the case where the current project's row
                    // has already been removed from its table.
                    if (_updatingProjectVisual || value == null || _selectedProject == value || _selectedProjectDataRow?.RowState == DataRowState.Detached)
                    {
                        return;
                    }
                    // See if the current selection needs to be saved before changing to the new project.
                    if (SelectedProjectIsDirty())
                    {
                        var confirm = new ConfirmViewModel
                        {
                            Message = UIResources.ProjectManagerSaveChangesPrompt,
                            DialogTitle = UIResources.ProjectManagerSaveChangesTitle,
                            CanSaveResponse = true,
                            MessageBoxButtons = PrivaraMessageBoxButtons.YesNo,
                            Mode = PrivaraMessageBoxModes.Question
                        };

                        DialogService.Instance.Show(confirm);
                        // Yes saves a pending project before the switch; any other result takes
                        // the discard branch below.
                        if (confirm.DialogResult == PrivaraDialogResults.Yes)
                        {
                            // If every project is Clean, the method returns before the selection
                            // changes, so the old project stays selected.
                            if (Projects.All(x => x.Status == RecordStatus.Clean))
                            {
                                // Nothing has changed kill any new projects will already be cleared in cancel method!
                                return;
                            }

                            // The project saved is the first one, other than the target, whose
                            // status is not Clean; _selectedProject is pointed at it so the code
                            // below writes that project.
                            _selectedProject = Projects.First(x => x.ProjectId != value.ProjectId && x.Status != RecordStatus.Clean);

                            // Save new projects
                            if (_selectedProject.Status == RecordStatus.Insert || _selectedProject.ProjectId < 0)
                            {
                                if (_selectedProject.Status != RecordStatus.Insert)
                                {
                                    _selectedProject.Status = RecordStatus.Insert;
                                }

                                // Add in the database
                                var row = _projectManager.addProject(_selectedProject.ProjectLabel, _selectedProject.StartDate);
                                var pmStruc = new PMStruc
                                {
                                    ProjectId = _selectedProject.ProjectId,
                                    ProjectNote = _selectedProject.ProjectNote,
                                    Status = _selectedProject.Status
                                };
                                _projectManager.SetRow(row, pmStruc);
                                _projectManager.SaveProjectsCases(row);

                                _selectedProject.ProjectId = (int)row[0];
                                _selectedProject.Status = RecordStatus.Clean;
                            }
                            else
                            {
                                // An existing project copies its edited fields into its row
                                // through SetRow, then saves the project and its cases.
                                if (_selectedProjectDataRow == null)
                                {
                                    SetSelectedRow();
                                }

                                if (_selectedProjectDataRow != null)
                                {
                                    var pmStruc = new PMStruc
                                    {
                                        ProjectLabel = _selectedProject.ProjectLabel,
                                        StartDate = _selectedProject.StartDate,
                                        ProjectNote = _selectedProject.ProjectNote,
                                        Status = _selectedProject.Status
                                    };
                                    _projectManager.SetRow(_selectedProjectDataRow, pmStruc);
                                    _projectManager.SaveProjectsCases(_selectedProjectDataRow);
                                }
                            }

                            SelectedProject.Status = RecordStatus.Clean; // To hide the Save Button
                        }
                        else
                        {
                            // Cancel the current changes
                            // Newly added projects need to be deleted not just canceled
                            if (SelectedProject.Status == RecordStatus.Insert || (_selectedProject.ProjectId < 0))
                            {
                                DeleteProject(SelectedProject, true);
                            }

                            // check grid for deleted rows and set (because of selection enforcement error in grid)
                            if (_selectedProjectDataRow != null && _selectedProjectDataRow.RowState != DataRowState.Detached)
                            {
                                // Restores the snapshot taken when the project was selected, which
                                // drops the unsaved label, date and note edits.
                                SelectedProject.ProjectLabel = _oldProjectValues.ProjectLabel;
                                SelectedProject.StartDate = _oldProjectValues.StartDate;
                                SelectedProject.ProjectNote = _oldProjectValues.ProjectNote;

                                // Only stored projects go back to Clean; an unsaved one keeps its
                                // status.
                                if (SelectedProject.ProjectId > 0)
                                {
                                    SelectedProject.Status = RecordStatus.Clean; // To hide the Save Button
                                }
                            }
                        }
                    }

                    // The new selection is taken only after the old project has been saved or
                    // reverted. Trimming the snapshot strings means a later restore writes them
                    // without surrounding spaces.
                    _selectedProject = value;

                    if (_selectedProject != null)
                    {
                        _oldProjectValues = new ProjectSelection
                        {
                            ProjectLabel = _selectedProject.ProjectLabel?.Trim(),
                            ProjectId = _selectedProject.ProjectId,
                            ProjectNote = _selectedProject.ProjectNote?.Trim(),
                            StartDate = _selectedProject.StartDate,
                            Status = _selectedProject.Status
                        };
                    }

                    SetSelectedRow();

                    OnPropertyChanged("SelectedProject");
                    OnPropertyChanged("ShowProjectProperties");

                    // The shared case table is emptied and refilled only for projects with a
                    // positive ID; a new project starts with no cases.
                    _projectManager.ProjectCases.Clear();
                    if (_selectedProject?.ProjectId > 0)
                    {
                        _projectManager.LoadCases(_selectedProject.ProjectId);
                    }

                    // Rebuilding the view reapplies the Status filter to the freshly loaded table
                    // before the view is told to refresh.
                    UpdateProjectCasesDataView();
                    OnPropertyChanged("ProjectCases");

                    ValidateOffsets();

                    UpdateCasesProperties();

                    ResetSelectedProjectVisual();
                }
                catch (Exception ex)
                {
                    LogCl.Instance.GuiLogError("Error in Project Manager. " + Environment.NewLine + ex.ExceptionInfo(true), true);
                }
            }
        }

        /// <summary>
        /// Clamps the offset of every editable row to zero or more; for example -2 becomes 0, while
        /// 5 and a missing value are left alone. AcceptChanges stops the clamp from counting as a
        /// pending DataRow edit, and any exception is swallowed.
        /// </summary>
        public void ValidateOffsets()
        {
            try
            {
                if (_selectedProject == null || ProjectCases == null)
                {
                    return;
                }

                // Walks the underlying table, not the filtered view, so rows hidden by the Status
                // filter are checked too, unless RowIsEditable skips them.
                foreach (var row in ProjectCases.Table.AsEnumerable())
                {
                    if (!RowIsEditable(row))
                    {
                        continue;
                    }

                    var updated = false;
                    var offset = DataGridHelper.GetRowValue<int>(row, CaseDateOffsetFieldName);

                    if (offset.HasValue && offset < 0)
                    {
                        row[CaseDateOffsetFieldName] = 0;
                        updated = true;
                    }

                    if (updated)
                    {
                        row.AcceptChanges();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Does nothing without a selected project or for a row that is detached, deleted or marked
        /// Delete. CaseListViewModel refuses linking for recompletion and incremental cases, and
        /// they stay unlinked; unlinking is always allowed.
        /// </summary>
        public void ValidateLinkProjectStart(DataRow row, bool link)
        {
            if (_selectedProject == null || !RowIsEditable(row))
            {
                return;
            }

            if (link)
            {
                var caseId = (int)row[CaseIdFieldName];
                if (CaseListViewModel.Instance.IsRecompletionOrIncrementalCase(caseId))
                {
                    return;
                }
            }

            // A missing or null link value counts as unlinked, so setting the link to false on
            // such a row changes nothing in the row.
            var originalState = DataGridHelper.GetRowValue<bool>(row, LinkedToProjStartFieldName) ?? false;
            if (originalState != link)
            {
                // When a row becomes linked, its eco start is recomputed from the project's start
                // date and the row's offset, and ValidateEcoStartDate then writes both the date
                // and the matching offset.
                row[LinkedToProjStartFieldName] = link;
                if (link)
                {
                    var offset = DataGridHelper.GetRowValue<int>(row, CaseDateOffsetFieldName) ?? 0;
                    DateTime startDate;
                    {
                        var selectedProjectDate = _selectedProject.StartDate;
                        startDate = selectedProjectDate.Date.AddMonths(offset);
                        ValidateEcoStartDate(row, startDate);
                    }
                }
            }

            // Every path ends by marking the row and the project as changed through
            // OnCaseRowChanged, so Save becomes available.
            ValidateOffsets();
            OnCaseRowChanged(row);
            SelectedCaseIsLinked = originalState;
        }

        /// <summary>
        /// Applies only to rows linked to the project start. A date before the project start is not
        /// written, but the row is still marked changed. Otherwise the date is stored, and the
        /// offset becomes the whole-day difference clamped at zero: a project starting on day 1 and
        /// a new start on day 15 of the same month gives 14.
        /// </summary>
        public void ValidateEcoStartDate(DataRow row, DateTime newStartDate)
        {
            if (_selectedProject == null || !RowIsEditable(row))
            {
                return;
            }

            if (!(DataGridHelper.GetRowValue<bool>(row, LinkedToProjStartFieldName) ?? false))
            {
                return;
            }

            var startDate = _selectedProject.StartDate;
            if (newStartDate < startDate)
            {
                OnCaseRowChanged(row);
                return;
            }

            // Writes only differing values; a missing original value always counts as different.
            var origStartDate = DataGridHelper.GetRowValue<DateTime>(row, CaseEcoStartFieldName);
            if (!origStartDate.HasValue || origStartDate.Value != newStartDate)
            {
                row[CaseEcoStartFieldName] = newStartDate;
            }

            var origOffset = DataGridHelper.GetRowValue<int>(row, CaseDateOffsetFieldName);
            var newOffset = Math.Max(newStartDate.Subtract(startDate).Days, 0);
            if (!origOffset.HasValue || origOffset.Value != newOffset)
            {
                row[CaseDateOffsetFieldName] = newOffset;
            }

            OnCaseRowChanged(row);
        }

        /// <summary>
        /// Applies only to linked rows. A negative offset is stored as 0 and accepted, and the eco
        /// start date is left as it was. Otherwise the eco start becomes the project start plus
        /// that many days: an offset of 30 from day 1 of a 31-day month lands on day 31.
        /// </summary>
        public void ValidateCaseStartDateOffset(DataRow row, int newOffset)
        {
            if (_selectedProject == null || !RowIsEditable(row))
            {
                return;
            }

            if (!(DataGridHelper.GetRowValue<bool>(row, LinkedToProjStartFieldName) ?? false))
            {
                return;
            }

            if (newOffset < 0)
            {
                row[CaseDateOffsetFieldName] = 0;
                row.AcceptChanges();
                return;
            }

            var origOffset = DataGridHelper.GetRowValue<int>(row, CaseDateOffsetFieldName);
            if (!origOffset.HasValue || origOffset.Value != newOffset)
            {
                row[CaseDateOffsetFieldName] = newOffset;
            }

            var newStartDate = _selectedProject.StartDate.AddDays(newOffset);
            var origStartDate = DataGridHelper.GetRowValue<DateTime>(row, CaseEcoStartFieldName);
            if (!origStartDate.HasValue || origStartDate.Value != newStartDate)
            {
                row[CaseEcoStartFieldName] = newStartDate;
            }

            OnCaseRowChanged(row);
        }

        /// <summary>
        /// Moves a Clean row to Change and a Clean project to Change, so the Status columns carry
        /// the edit to ProjectManager and Save turns on. AcceptChanges then clears the DataRow's
        /// own modified state, so only the Status column records the change.
        /// </summary>
        private void OnCaseRowChanged(DataRow row)
        {
            if ((int)row[StatusFieldName] == (int)RecordStatus.Clean)
            {
                row[StatusFieldName] = RecordStatus.Change;
            }

            if (_selectedProject != null && _selectedProject.Status == RecordStatus.Clean)
            {
                _selectedProject.Status = RecordStatus.Change;
            }

            row.AcceptChanges();
        }


        /// <summary>
        /// Asks the view to redraw the selected project. The call is posted at Send priority, so it
        /// runs after the current work, and SelectedProject is read when it runs, not when it is
        /// posted. The flag stops the setter from reacting, and exceptions from the view callback
        /// are swallowed.
        /// </summary>
        private void ResetSelectedProjectVisual()
        {
            // Called on save to reset the binding argument in selection.
            if (ResetProjectSelectionAction == null)
            {
                return;
            }

            var callback = new DispatcherOperationCallback(delegate
            {
                if (ResetProjectSelectionAction != null && SelectedProject != null)
                {
                    try
                    {
                        _updatingProjectVisual = true;
                        ResetProjectSelectionAction(SelectedProject);
                    }
                    catch { }
                    finally
                    {
                        _updatingProjectVisual = false;
                    }
                }

                return null;
            });

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, callback, null);
        }

        /// <summary>
        /// A linear search of the Projects table by ProjectId. It leaves null when nothing matches
        /// or when SelectedProject is null, including the case where the selected object is no
        /// longer in Projects.
        /// </summary>
        private void SetSelectedRow()
        {
            _selectedProjectDataRow = null;
            if (SelectedProject == null)
            {
                return;
            }

            if (SelectedProject != null)
            {
                foreach (DataRow row in _projectManager.Projects.Rows)
                {
                    if ((int)row[ProjectIdFieldName] != SelectedProject.ProjectId)
                    {
                        continue;
                    }

                    _selectedProjectDataRow = row;
                    break;
                }
            }
        }

        /// <summary>
        /// The link controls are shown only in a linked scenario.
        /// </summary>
        public Visibility IsLinkedVisibility => CurrentCaseClass.CurrentCaseClassInstance.IsLinkedScenario()
            ? Visibility.Visible
            : Visibility.Collapsed;

        /// <summary>
        /// The drop hint is shown only when a project is selected, the scenario is not linked, and
        /// the project has no visible cases.
        /// </summary>
        public Visibility ShowCaseDropText
        {
            get
            {
                if (_selectedProject == null || CurrentCaseClass.CurrentCaseClassInstance.IsLinkedScenario())
                {
                    return Visibility.Collapsed;
                }

                return CasesAreAvailable ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// The inverse of the drop hint: linking is possible only when cases exist and the scenario
        /// is not linked.
        /// </summary>
        public bool CanLinkCases
        {
            get
            {
                if (_selectedProject == null || CurrentCaseClass.CurrentCaseClassInstance.IsLinkedScenario())
                {
                    return false;
                }

                return CasesAreAvailable;
            }
        }

        /// <summary>
        /// Counts a row as available unless it is deleted in the DataTable or marked Delete.
        /// RowState is tested first because reading a column of a deleted DataRow throws, and ||
        /// skips that read.
        /// </summary>
        public bool CasesAreAvailable
        {
            get
            {
                var casesAvailable = false;
                for (var i = 0; i < _projectManager.ProjectCases.Rows.Count; i++)
                {
                    var row = _projectManager.ProjectCases.Rows[i];
                    if (row.RowState == DataRowState.Deleted || (int)row[StatusFieldName] == (int)RecordStatus.Delete)
                    {
                        continue;
                    }

                    casesAvailable = true;
                    break;
                }

                return casesAvailable;
            }
        }

        // Reference back to the control to refresh the DataGridControl
        public Action OnCasesChangedAction { get; set; }

        // Reference back to the control to reset the SelectProject binding/visual.
        public Action<object> ResetProjectSelectionAction { get; set; }

        /// <summary>
        /// This is the table's DefaultView, so the filter applies to every user of DefaultView;
        /// methods that go through DefaultView.Table still see every row. Rows whose Status column
        /// equals 3 are hidden.
        /// </summary>
        private void UpdateProjectCasesDataView()
        {
            _projectCases = _projectManager.ProjectCases.DefaultView;
            _projectCases.RowFilter = "Status <> 3";
        }

        /// <summary>
        /// Built lazily; InitializeProjects sets the field back to null so the next read builds the
        /// view again.
        /// </summary>
        public DataView ProjectCases
        {
            get
            {
                if (_projectCases == null)
                {
                    UpdateProjectCasesDataView();
                }

                return _projectCases;
            }
        }

        /// <summary>
        /// The project list is visible whenever AddProject is true.
        /// </summary>
        public Visibility ShowProjects => _addProject
                    ? Visibility.Visible
                    : Visibility.Collapsed;

        /// <summary>
        /// The properties panel appears only for a project whose ProjectId is exactly -1, and only
        /// while AddProject is true.
        /// </summary>
        public Visibility ShowProjectProperties => _addProject && _selectedProject?.ProjectId == -1
                    ? Visibility.Visible
                    : Visibility.Collapsed;

        private string _filterString = string.Empty;

        /// <summary>
        ///     The current string to filter cases on.
        /// </summary>
        public string FilterString
        {
            get => _filterString;
            set
            {
                _filterString = value;
                OnPropertyChanged("FilterString");
            }
        }

        /// <summary>
        ///     Flag to indicate if the current case state in the project window has changed.
        /// </summary>
        public bool CurrentCaseLinkChanged { get; set; }

        /// <summary>
        ///     Flag to indicate if the current case should be linked in the project window.
        /// </summary>
        public bool CurrentCaseIsLinked { get; set; }

        /// <summary>
        ///     Property for the case link panel in the project case window for binding.
        /// </summary>
        private bool _selectedCaseIsLinked;
        /// <summary>
        /// Raises a change only when the value actually changes.
        /// </summary>
        public bool SelectedCaseIsLinked
        {
            get => _selectedCaseIsLinked;
            set
            {
                if (value == _selectedCaseIsLinked)
                {
                    return;
                }

                _selectedCaseIsLinked = value;
                OnPropertyChanged("SelectedCaseIsLinked");
            }
        }

        /// <summary>
        /// Command handler that asks for confirmation. Only an explicit No cancels, so any other
        /// dialog result goes ahead. Nothing happens for a read-only case or a linked scenario. The
        /// project's cached case IDs are dropped, its row is marked Delete, saved and removed from
        /// the table, and then the first remaining project, if any, is selected.
        /// </summary>
        private void DeleteProject(ProjectSelection pProj)
        {
            try
            {
                if (CurrentCaseCl.Instance.IsReadOnly || CurrentCaseClass.CurrentCaseClassInstance.IsLinkedScenario())
                {
                    return;
                }
                // The interpolation builds the format text first; string.Format then places the
                // trimmed project label into any placeholder in that resource text.
                var message = string.Format($"{UIResources.ProjectDeleteConfirmationText}  {Environment.NewLine}{UIResources.CaseListCannotBeUndoneText}", pProj.ProjectLabel.Trim());
                var request = new ConfirmViewModel
                {
                    Message = message,
                    DialogTitle = "Delete Project?",
                    CanSaveResponse = true,
                    MessageBoxButtons = PrivaraMessageBoxButtons.YesNo,
                    Mode = PrivaraMessageBoxModes.Question
                };
                DialogService.Instance.Show(request);
                if (request.DialogResult == PrivaraDialogResults.No)
                {
                    return;
                }

                ClearCache(pProj.ProjectId);
                pProj.Status = RecordStatus.Delete;

                if (_selectedProjectDataRow == null)
                {
                    // Rechecks the selected row only when it is null, and the lines below replace
                    // it when another project is the one being deleted.
                    SetSelectedRow();
                }

                // The project chosen for deletion need not be the selected one; its own row is the one written and removed.
                if (pProj != SelectedProject)
                {
                    _selectedProjectDataRow = _projectManager.Projects.AsEnumerable().FirstOrDefault(r => (int)r[ProjectIdFieldName] == pProj.ProjectId);
                }

                if (_selectedProjectDataRow != null)
                {
                    _selectedProjectDataRow[StatusFieldName] = (int)RecordStatus.Delete;
                    _projectManager.SaveProjectsCases(_selectedProjectDataRow);
                    _projectManager.Projects.Rows.Remove(_selectedProjectDataRow);
                }

                // Prospects are reloaded before the project leaves the list so they drop their
                // references to it.
                ProspectsViewModel.Instance.InitializeProjects(); // They need to be reinitialized to remove any reference.
                Projects.Remove(pProj);

                // Cleared so the selection below does not reuse the removed row.
                _selectedProjectDataRow = null;

                if (Projects.Count > 0)
                {
                    // Goes through the setter, so the first project's cases are loaded; with no
                    // projects left, the field is cleared directly because the setter ignores
                    // null.
                    SelectedProject = Projects.FirstOrDefault();
                }
                else
                {
                    _selectedProject = null;
                }

                UpdateCasesProperties();
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError("Error in Project Manager. " + Environment.NewLine + ex.ExceptionInfo(true), true);
            }
        }

        /// <summary>
        /// Called only from the SelectedProject setter, for the project being discarded, so
        /// _selectedProjectDataRow is that project's row. The store is written only for a positive
        /// ProjectId; an unsaved row is only removed from the table. The noDialog value is not
        /// read, and this method does not choose a new selection.
        /// </summary>
        private void DeleteProject(ProjectSelection pProj, bool noDialog = false) // this version will not prompt the user to confirm the delete on a project created in error that is not in the DB
        {
            try
            {
                pProj.Status = RecordStatus.Delete;

                if (_selectedProjectDataRow == null)
                {
                    SetSelectedRow();
                }

                if (_selectedProjectDataRow != null)
                {
                    if (pProj.ProjectId > 0)
                    {
                        var pmStruc = new PMStruc
                        {
                            Status = RecordStatus.Delete
                        };
                        _projectManager.SetRow(_selectedProjectDataRow, pmStruc);
                        _projectManager.SaveProjectsCases(_selectedProjectDataRow);
                    }

                    _projectManager.Projects.Rows.Remove(_selectedProjectDataRow);
                }

                Projects.Remove(pProj);

                UpdateCasesProperties();
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError("Error in Project Manager. " + Environment.NewLine + ex.ExceptionInfo(true), true);
            }
        }

        /// <summary>
        /// Gives the new project a unique default label and the first day of the current month,
        /// takes its ID from the first column of the row that addProject returns, and marks it
        /// Insert. Assigning it to SelectedProject runs the full selection logic, so a dirty
        /// previous project triggers the save prompt first.
        /// </summary>
        private void CreateProject()
        {
            var newLabel = UIResources.ProjectManagerNewProjectName;

            newLabel = GetUniqueProjectLabel(newLabel);

            var row = _projectManager.addProject(newLabel, new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1));
            var proj = new ProjectSelection { ProjectId = (int)row.ItemArray[0], ProjectLabel = newLabel };

            proj.StartDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            proj.Status = RecordStatus.Insert;

            Projects.Add(proj);

            SelectedProject = proj;

            UpdateCasesProperties();

        }

        /// <summary>
        /// Discards all unsaved work by reloading every project from the store and reselecting the
        /// current one by label. InitializeProjects clears _selectedProject first, so the setter
        /// sees nothing dirty and no prompt appears. Passing true to CacheCaseIds reuses the cases
        /// just loaded for the selected project instead of loading them again.
        /// </summary>
        private void Cancel()
        {
            NewProjectLabel = UIResources.ProjectManagerNewProjectName;
            ProjectStartDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

            InitializeProjects(null, false);

            CurrentCaseLinkChanged = false;

            Prospects.Clear();
            UpdateCasesProperties();

            ResetSelectedProjectVisual();

            if (SelectedProject != null)
            {
                CacheCaseIds(SelectedProject.ProjectId, true);
            }
        }

        /// <summary>
        ///     Called when the save button is clicked to save the current states of the
        ///     given project and its cases.
        /// </summary>
        public void Save()
        {
            // Nothing is saved without a selected project. Delete statuses are handled by
            // DeleteProject, so this only writes the selected project and its cases, then reloads
            // everything so IDs assigned by the store show up.
            if (SelectedProject == null)
            {
                return;
            }

            // Delete can be handled in the DeleteProject at top of grid
            if (_selectedProjectDataRow == null)
            {
                SetSelectedRow();
            }

            if (_selectedProjectDataRow != null)
            {
                try
                {
                    // Save any changes made to the current row first
                    var pmStruc = new PMStruc
                    {
                        ProjectLabel = _selectedProject.ProjectLabel,
                        StartDate = _selectedProject.StartDate,
                        ProjectNote = SelectedProject.ProjectNote,
                        Status = SelectedProject.Status
                    };
                    // set the label if it is new;
                    if (SelectedProject.Status == RecordStatus.Insert && (string)_selectedProjectDataRow[1] != _selectedProject.ProjectLabel)
                    {
                        _selectedProjectDataRow[1] = _selectedProject.ProjectLabel;
                    }

                    if (SelectedProject.Status == RecordStatus.Insert && (RecordStatus)_selectedProjectDataRow[4] != RecordStatus.Insert)
                    {
                        _selectedProjectDataRow[4] = RecordStatus.Insert;
                    }

                    var selectedResponse = SaveActions.Save;

                    // Asks about the current case only when its link changed and it has unsaved
                    // edits. Yes, or any unexpected answer, saves; No skips that save; Cancel
                    // leaves the whole method with nothing written.
                    if (CurrentCaseLinkChanged && CurrentCaseCl.Instance.Dirty != RecordStatus.Clean)
                    {
                        var message = UIResources.ProjectsCaseSaveConfirmation;

                        var response = DialogService.Instance.ShowConfirmationDialog(message, UIResources.DialogConfirmationTitle, PrivaraMessageBoxButtons.YesNoCancel, PrivaraMessageBoxModes.Question);
                        switch (response)
                        {
                            case PrivaraDialogResults.Yes:
                                selectedResponse = SaveActions.Save;
                                break;

                            case PrivaraDialogResults.No:
                                selectedResponse = SaveActions.No;
                                break;

                            case PrivaraDialogResults.Cancel:
                                selectedResponse = SaveActions.Cancel;
                                break;

                            default:
                                selectedResponse = SaveActions.Save;
                                break;
                        }
                    }

                    if (selectedResponse == SaveActions.Cancel)
                    {
                        return;
                    }

                    var isInProjectManager = false;

                    if (CurrentCaseLinkChanged && CurrentCaseCl.Instance.Dirty != RecordStatus.Clean && selectedResponse == SaveActions.Save)
                    {
                        // Indicate that we do not want to save to the PHD database first, so we do not have to remove the concurrency protection.
                        isInProjectManager = true;
                        CurrentCaseCl.Instance.Save(false, false, true);
                    }

                    // SetRow copies the edited fields into the row, then SaveProjectsCases writes
                    // the project and its cases.
                    _projectManager.SetRow(_selectedProjectDataRow, pmStruc);

                    _projectManager.SaveProjectsCases(_selectedProjectDataRow);

                    // Forces a reload of the application's current case so a changed link is
                    // visible outside this screen.
                    if (CurrentCaseLinkChanged)
                    {
                        // Make sure the current case in the application is updated as well.
                        CurrentCaseCl.Instance.ForceRefresh = true;
                        CurrentCaseCl.Instance.Load(CurrentUser.CurrentCaseId, false, true);

                        if (!isInProjectManager && CurrentCaseIsLinked)
                        {
                            // We had to save to the PHD database to relink the case.
                            // Send an event that the case has been saved as well.

                            PhdEventMgrCl.EventManager.Fire("Case_Saved", this, new PhdEventArgs<string>("Case Saved", CurrentCaseCl.Instance.CaseId));
                        }

                        // Clearing both flags stops the next save from reloading the case again.
                        CurrentCaseIsLinked = false;
                        CurrentCaseLinkChanged = false;
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and shown, and the reload below still runs.
                    LogCl.Instance.GuiLogError("Error saving the projects. " + Environment.NewLine + ex.ExceptionInfo(true), true);
                    DialogService.Instance.ShowMessage("There was an error while saving the projects", "Error", false, null, null, PrivaraMessageBoxModes.Warning, null);
                }
            }

            // Clears the dirty settings. NotDirty -> no databinding changes
            SelectedProject.Status = RecordStatus.Clean;
            // Reloads all projects and reselects by the trimmed label, then tells prospects which
            // project label to select.
            InitializeProjects(); // They need to be reinitialized to reflect any new data.
            ProspectsViewModel.Instance.InitializeProjects(SelectedProject.ProjectLabel);
            SetSelectedRow(); // knowing the project will not reset the selected row!

            UpdateCasesProperties();

            ResetSelectedProjectVisual();

            if (SelectedProject != null)
            {
                CacheCaseIds(SelectedProject.ProjectId, true);
            }
        }

        /// <summary>
        /// Selects by ID: when pProj is positive and matches, that project is chosen, otherwise the
        /// first one, or null when the list is empty. Unlike the DataRow overload, it copies Status
        /// from each row and does not clear the case-ID cache or the case view.
        /// </summary>
        public void InitializeProjects(int pProj)
        {
            SelectedProject = null;

            Projects.Clear();

            _projectManager.LoadProjectsCases();
            ProjectSelection projToSelect = null;

            foreach (DataRow row in _projectManager.Projects.Rows)
            {
                if (row == null)
                {
                    continue;
                }

                var proj = new ProjectSelection
                {
                    ProjectId = DataRowExtensions.Field<int>(row, ProjectIdFieldName),
                    ProjectLabel = DataRowExtensions.Field<string>(row, ProjectLabelFieldName),
                    StartDate = DataRowExtensions.Field<DateTime>(row, ProjectStartDateFieldName),
                    Status = (RecordStatus)DataRowExtensions.Field<int>(row, StatusFieldName),
                    ProjectNote = DataRowExtensions.Field<string>(row, ProjectNoteFieldName)
                };

                Projects.Add(proj);

                if (pProj > 0)
                {
                    if (proj.ProjectId == pProj)
                    {
                        projToSelect = proj;
                    }
                }
            }

            if (projToSelect == null)
            {
                projToSelect = Projects.FirstOrDefault();
            }

            SelectedProject = projToSelect;
        }

        /// <summary>
        /// Full reload. It does nothing without an instance. The project to reselect is found by
        /// the label of pProj when that row is still attached, else by the current selection's
        /// trimmed label. Everything is then cleared (list, cache, view and Projects table),
        /// reloaded, and each project's case IDs are cached. Matching is by exact trimmed label,
        /// falling back to the first project.
        /// </summary>
        public void InitializeProjects(DataRow pProj = null, bool delaySelection = false)
        {
            if (_instance == null)
            {
                return;
            }

            string projToSelectLabel = null;
            if (pProj != null && pProj.RowState != DataRowState.Detached)
            {
                projToSelectLabel = pProj.GetRowData<string>(ProjectLabelFieldName);
            }

            if ( string.IsNullOrEmpty(projToSelectLabel) && SelectedProject != null && SelectedProject.ProjectLabel != null )
            {
                projToSelectLabel = SelectedProject.ProjectLabel.Trim();
            }

            _selectedProjectDataRow = null;
            // Setting the field directly means the selection below starts clean and cannot raise
            // the save prompt.
            _selectedProject = null;

            Projects.Clear();
            ClearCache();

            _projectCases = null;
            _projectManager.Projects.Clear();

            _projectManager.LoadProjectsCases();
            ProjectSelection projectToSelect = null;

            foreach (DataRow row in _projectManager.Projects.Rows)
            {
                if (row == null)
                {
                    continue;
                }

                var proj = new ProjectSelection
                {
                    ProjectId = DataRowExtensions.Field<int>(row, ProjectIdFieldName),
                    ProjectLabel = DataRowExtensions.Field<string>(row, ProjectLabelFieldName),
                    StartDate = DataRowExtensions.Field<DateTime>(row, ProjectStartDateFieldName),
                    ProjectNote = DataRowExtensions.Field<string>(row, ProjectNoteFieldName)
                };

                Projects.Add(proj);
                // Each call loads that project's cases into the shared ProjectCases table to read
                // their IDs; the SelectedProject setter later clears and reloads the table for the
                // project actually chosen.
                CacheCaseIds(proj.ProjectId);
                if (!string.IsNullOrEmpty(projToSelectLabel) && proj.ProjectLabel.Trim() == projToSelectLabel)
                {
                    projectToSelect = proj;
                }
            }

            if (projectToSelect == null)
            {
                projectToSelect = Projects.FirstOrDefault();
            }

            // With delaySelection the selection is posted at Loaded priority, so it runs after the
            // view has refreshed its bindings.
            if (delaySelection)
            {
                // Called after an import to ensure the project is selected after the UI is refreshed.
                var callback = new DispatcherOperationCallback(delegate
                {
                    SelectedProject = projectToSelect;
                    return null;
                });

                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, callback, null);
            }
            else
            {
                SelectedProject = projectToSelect;
            }
        }

        /// <summary>
        /// Reacts only to label, start date and note changes. A label that matches another
        /// project's label, ignoring case and surrounding spaces, is replaced with a unique one;
        /// for example a second "Alpha" becomes "Alpha 2". The sender's fields are then copied into
        /// the selected project's row at column indexes 1 to 4.
        /// </summary>
        private void ProjectsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "ProjectLabel" && e.PropertyName != "StartDate" && e.PropertyName != "ProjectNote")
            {
                return;
            }

            if (sender is ProjectSelection selectedProject)
            {
                var selectedProjectLabel = selectedProject.ProjectLabel ?? string.Empty;
                selectedProjectLabel = selectedProjectLabel.Trim();

                if (e.PropertyName == "ProjectLabel" && Projects.Any(x => !string.IsNullOrEmpty(x.ProjectLabel) && x.ProjectLabel.Trim().ToUpper() == selectedProjectLabel.ToUpper() && x.ProjectId != selectedProject.ProjectId))
                {
                    selectedProject.ProjectLabel = GetUniqueProjectLabel(selectedProjectLabel);
                }

                if (_selectedProjectDataRow != null)
                {
                    _selectedProjectDataRow[1] = selectedProjectLabel;
                    _selectedProjectDataRow[2] = selectedProject.StartDate;
                    _selectedProjectDataRow[3] = selectedProject.ProjectNote;
                    _selectedProjectDataRow[4] = selectedProject.Status;
                }
            }

            // Only a start date change moves the eco start of linked cases, and only when a
            // project row is selected.
            if (_selectedProjectDataRow == null || e.PropertyName != "StartDate")
            {
                return;
            }

            // Each visible case linked to the project start gets the project start plus its offset
            // in days: moving the start to day 1 with an offset of 10 puts the eco start on day
            // 11. If the stored start is not a DateTime, CurrentUser.DefaultDate is used, and a
            // non-integer offset counts as 0.
            foreach (DataRowView row in ProjectCases)
            {
                if (!IsLinkedToProjectStart(row.Row))
                {
                    continue;
                }

                var offset = row.Row[CaseDateOffsetFieldName] is int ? (int)row.Row[CaseDateOffsetFieldName] : 0;
                var startDate = _selectedProjectDataRow[2] is DateTime ? (DateTime)_selectedProjectDataRow[2] : CurrentUser.DefaultDate;
                startDate = startDate.AddDays(offset);
                row.Row[CaseEcoStartFieldName] = startDate;

                row.Row.AcceptChanges(); // Reset some states, so the underlying datagrid does not become sluggish to respond.
                OnCaseRowChanged(row.Row);

                var rowCaseId = row.Row[CaseIdFieldName] is int ? (int)row.Row[CaseIdFieldName] : 0;
                // If the application's current case moved, the flag makes Save reload that case.
                if (rowCaseId == CurrentUser.CurrentCaseId)
                {
                    CurrentCaseLinkChanged = true;
                }
            }
        }

        /// <summary>
        /// A table without the link column counts as unlinked; otherwise the column is cast to
        /// bool, so it must hold a bool value.
        /// </summary>
        private bool IsLinkedToProjectStart(DataRow data)
        {
            if (!data.Table.Columns.Contains(LinkedToProjStartFieldName))
            {
                return false;
            }

            return (bool)data[LinkedToProjStartFieldName];
        }

        /// <summary>
        /// Compares labels without regard to case or surrounding spaces and appends " 2", " 3" and
        /// so on to the trimmed base until the label is free: with "Plan" and "Plan 2" taken,
        /// "Plan" becomes "Plan 3". A label that is already free comes back as passed, without
        /// trimming.
        /// </summary>
        private string GetUniqueProjectLabel(string pProjectLabel)
        {

            // Check the name
            var oldLabel = pProjectLabel.Trim();

            var nameIndex = 2;
            while (true)
            {
                if (!Projects.Any(x => x.ProjectLabel.Trim().ToUpper() == pProjectLabel.Trim().ToUpper()))
                {
                    break;
                }
                pProjectLabel = oldLabel + " " + nameIndex;
                nameIndex++;
            }

            return pProjectLabel;
        }

        /// <summary>
        ///     Iterates the element's visual tree until it finds a CellValuePresenter or the root
        ///     element.
        /// </summary>
        /// <param name="element">Element to start the search from.</param>
        /// <returns>Found CellValuePresenter element or null.</returns>
        private static DependencyObject GetActualElement(DependencyObject element)
        {
            // Exit clause
            if (element == null)
            {
                // Reaching the root gives a null parent, which ends the recursion with null.
                return null;
            }

            // Handle Adorner.
            if (element is Adorner)
            {
                // An adorner is not part of the cell's visual ancestry, so the search continues
                // from the element it adorns.
                element = ((Adorner)element).AdornedElement;
            }

            // Found it
            if (element is CellValuePresenter)
            {
                return element;
            }

            // Else recurse up the tree
            return GetActualElement(VisualTreeHelper.GetParent(element));
        }

        /// <summary>
        /// Drives whether the drop is accepted. It refuses read-only cases, linked scenarios, a
        /// missing selection and incomplete parameters. A single DataRow or DataRowView is expanded
        /// through CaseListDataUtilities.GetCasesByBlind; a list is read as DataRows or
        /// DataRowViews according to its first item. The drop is allowed as soon as one row's first
        /// column holds a case ID the project lacks.
        /// </summary>
        private bool CanDropCases(DropCommandParameterNew parameter)
        {
            if (CurrentCaseCl.Instance.IsReadOnly || CurrentCaseClass.CurrentCaseClassInstance.IsLinkedScenario())
            {
                return false;
            }

            if (SelectedProject == null)
            {
                return false;
            }

            if (parameter == null || parameter.Data == null || parameter.TargetObject == null)
            {
                return false;
            }

            List<DataRow> droppedItems = null;

            if (parameter.Data is DataRow)
            {
                var data = parameter.Data as DataRow;
                droppedItems = CaseListDataUtilities.Instance.GetCasesByBlind(data);
            }
            else if (parameter.Data is DataRowView)
            {
                var data = parameter.Data as DataRowView;
                droppedItems = CaseListDataUtilities.Instance.GetCasesByBlind(data.Row);
            }
            else if (parameter.Data is IEnumerable<object>)
            {
                var list = (parameter.Data as IEnumerable<object>).ToList();

                if (list.Count == 0)
                {
                    return false;
                }

                if (list.First() is DataRow)
                {
                    droppedItems = list.Cast<DataRow>().ToList();
                }
                else if (list.First() is DataRowView)
                {
                    droppedItems = list.Cast<DataRowView>().Select(view => view.Row).ToList();
                }
            }

            if (droppedItems == null)
            {
                return false;
            }

            // Check if any cases are new, if so allow the drop!
            foreach (var dataRow in droppedItems)
            {
                // For example, dropping three cases of which two are already in the project still
                // allows the drop, because of the third one.
                if (!CurrentProjectContainsCase((int)dataRow[0]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Rows without a Status value are treated as not deleted.
        /// </summary>
        private bool RowIsDeleted(DataRow row)
        {
            var status = DataGridHelper.GetRowValue<int>(row, StatusFieldName);
            return status.HasValue && status.Value == (int)RecordStatus.Delete;
        }

        /// <summary>
        /// A null row is not editable, so callers may pass the result of FirstOrDefault directly.
        /// </summary>
        private bool RowIsEditable(DataRow row)
        {
            return row != null && row.RowState != DataRowState.Detached && row.RowState != DataRowState.Deleted && !RowIsDeleted(row);
        }

        /// <summary>
        /// Searches the whole table, not the filtered view, and ignores rows marked Delete, so a
        /// case removed earlier may be dropped again.
        /// </summary>
        private bool CurrentProjectContainsCase(int caseId)
        {
            return ProjectCases.Table.AsEnumerable().Any(s => {
                var rowCaseId = DataGridHelper.GetRowValue<int>(s, CaseIdFieldName);
                return rowCaseId == caseId && !RowIsDeleted(s);
            });
        }

        /// <summary>
        /// Returns any duplicated case ids that are in the selected project and another project.
        /// </summary>
        /// <param name="caseIds">Case Ids for checking purposes</param>
        /// <returns>The duplicated IDs</returns>
        private List<int> NonCurrentProjectContainsCase(List<int> caseIds)
        {
            // Looks only in the cache built by CacheCaseIds, so a project with no cache entry
            // never matches. A case is added once for each other project that holds it, so a case
            // found in two other projects appears twice and counts twice.
            var duplicateIds = new List<int>();

            if (SelectedProject != null)
            {
                // Get list of non selected projects IDs
                var nonSelectedProjectIds = Projects.Where(p => p.ProjectId != SelectedProject.ProjectId).Select(s => s.ProjectId).ToList();

                if (nonSelectedProjectIds.Any())
                {
                    foreach (var caseId in caseIds)
                    {
                        foreach (var id in nonSelectedProjectIds)
                        {
                            if (ProjectHasCachedCaseId(id, caseId))
                            {
                                duplicateIds.Add(caseId);
                            }
                        }
                    }
                }
            }

            return duplicateIds;
        }

        /// <summary>
        /// Hit-tests the cursor over the target XamDataGrid to find the cell under it, adds the
        /// dropped cases, and, if the cell belongs to a ProspectsCl record, fills that record's
        /// success or dry-hole case from the first dropped row. The finally block refreshes the
        /// case properties even after the early returns inside the try.
        /// </summary>
        private void DropCases(DropCommandParameterNew parameter)
        {
            if (parameter == null || parameter.Data == null || parameter.TargetObject == null)
            {
                return;
            }

            try
            {
                CellValuePresenter dropCell = null;
                if (parameter.Arguments != null)
                {
                    if (parameter.Arguments is XamDataGrid grid)
                    {
                        // The cursor position is in screen coordinates, so it is converted into
                        // the grid's own coordinates before the hit test.
                        var cursorPos = System.Windows.Forms.Cursor.Position;
                        var p = new Point(cursorPos.X, cursorPos.Y);
                        p = grid.PointFromScreen(p);
                        var position = p;

                        var result = VisualTreeHelper.HitTest(grid, position);
                        if (result?.VisualHit != null)
                        {
                            var ctl = GetActualElement(result.VisualHit);
                            if (ctl != null)
                            {
                                dropCell = ctl as CellValuePresenter;
                            }
                        }
                    }
                }

                List<DataRow> droppedItems = null;

                if (parameter.Data is DataRow)
                {
                    var data = parameter.Data as DataRow;
                    droppedItems = CaseListDataUtilities.Instance.GetCasesByBlind(data);
                }
                else if (parameter.Data is DataRowView)
                {
                    var data = parameter.Data as DataRowView;
                    droppedItems = CaseListDataUtilities.Instance.GetCasesByBlind(data.Row);
                }
                else if (parameter.Data is IEnumerable<object>)
                {
                    var list = (parameter.Data as IEnumerable<object>).ToList();

                    if (list.Count == 0)
                    {
                        return;
                    }

                    if (list.First() is DataRow)
                    {
                        droppedItems = list.Cast<DataRow>().ToList();
                    }
                    else if (list.First() is DataRowView)
                    {
                        droppedItems = list.Cast<DataRowView>().Select(view => view.Row).ToList();
                    }
                }

                if (droppedItems == null)
                {
                    return;
                }
                
                AddCases(droppedItems);

                if (dropCell != null)
                {
                    var rec = dropCell.Record.DataItem as ProspectsCl;

                    if (rec != null)
                    {
                        var dropped = droppedItems[0];

                        // A drop on a success or dry-hole cell sets that field; a drop on any
                        // other cell fills the success case first, then the dry hole, and changes
                        // nothing when both are already set.
                        if (dropCell.Field.Name == "SuccessCase" || dropCell.Field.Name == "SuccessCaseLabel")
                        {
                            rec.SuccessCase = Convert.ToInt32(dropped["CaseCaseId"]);
                            rec.SuccessCaseLabel = Convert.ToString(dropped[CaseNameFieldName]).Trim();
                        }
                        else if (dropCell.Field.Name == "DryHole" || dropCell.Field.Name == "DryHoleLabel")
                        {
                            rec.DryHole = Convert.ToInt32(dropped["CaseCaseId"]);
                            rec.DryHoleLabel = Convert.ToString(dropped[CaseNameFieldName]).Trim();
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(rec.SuccessCaseLabel))
                            {
                                rec.SuccessCase = Convert.ToInt32(dropped["CaseCaseId"]);
                                rec.SuccessCaseLabel = Convert.ToString(dropped[CaseNameFieldName]).Trim();
                            }
                            else if (string.IsNullOrEmpty(rec.DryHoleLabel))
                            {
                                rec.DryHole = Convert.ToInt32(dropped["CaseCaseId"]);
                                rec.DryHoleLabel = Convert.ToString(dropped[CaseNameFieldName]).Trim();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogCl.Instance.GuiLogError("Error in Project Manager. " + Environment.NewLine + ex.ExceptionInfo(true), true);
            }
            finally
            {
                UpdateCasesProperties();
            }
        }

        /// <summary>
        ///     Handles the Drop event of the grid to add the cases, or refresh with the unit cases.
        /// </summary>
        /// <param name="droppedItems">The set of cases that were dropped</param>
        /// <remarks>
        ///     If there are duplicates, this method will add the ones that are not.
        ///     If duplicates are present, it will give a user warning if there are more than one.
        /// </remarks>
        private void AddCases(List<DataRow> droppedItems)
        {
            // Does nothing without a selected project; otherwise the project becomes Changed so
            // Save turns on. Each dropped row is sorted into a candidate list: a row already in
            // the project and marked Delete is revived, a case that is new to the project gets a
            // fresh row, and a case already present and not deleted is skipped. Candidates found
            // in other projects are reported and dropped, and the rest are written.
            if (SelectedProject == null)
            {
                return;
            }

            if (SelectedProject.Status == RecordStatus.Clean)
            {
                SelectedProject.Status = RecordStatus.Change;
            }

            // Start dates are fetched for every dropped row in one call instead of one call per
            // case.
            var startDates = _projectManager.getStartDates(droppedItems.ToArray());
            var duplicates = new List<(int caseId, string caseName, DataRow row, bool isDeleted)>();
            var caseIdIndex = ProjectCases.Table.GetColumnIndex(CaseIdFieldName);

            // If it failed to find the index - set it to the value it was before moving to standardized methods - probably a failure somewhere, but this gives a hard way to stop it from crashing Project Manager when adding cases.
            if (caseIdIndex < 0)
            {
                caseIdIndex = 1;
            }

            // To minimize database hits we get the duplicates, but go ahead and process the non-duplicates.
            foreach (var dropCase in droppedItems)
            {
                var caseId = dropCase.GetCaseId();
                var caseName = dropCase.GetCaseName(false);

                // Check if we have already found this case to be a duplicate
                if (string.IsNullOrEmpty(caseName) || !caseId.HasValue || duplicates.Any(r => r.caseId == caseId.Value))
                {
                    continue;
                }

                caseName = caseName.Trim();

                var duplicateRow = ProjectCases.Table.AsEnumerable().FirstOrDefault(s => ((int)s[caseIdIndex]) == caseId);

                if (duplicateRow != null)
                {
                    // An existing row that is not marked Delete is already in the project, so it
                    // does not become a candidate.
                    if (RowIsDeleted(duplicateRow))
                    {
                        duplicates.Add((caseId.Value, caseName, duplicateRow, true));
                    }
                }
                else
                {
                    // Default to the case's start date
                    var caseCaseIdIndex = ProjectCases.Table.GetColumnIndex("CaseCaseId");
                    DateTime? startDate = null;
                    if (caseCaseIdIndex >= 0)
                    {
                        var dates = startDates.Where(d => d.caseId == (int)dropCase[caseCaseIdIndex]);
                        if (dates.Any())
                        {
                            startDate = dates.First().startDate;
                        }
                    }

                    // The row is built from the table's schema but is not added to the table here;
                    // ProjectManager.AddCases receives it. It starts unlinked with offset 0 and
                    // status Insert, and its eco start is the case's own start date found by
                    // CaseCaseId, or DBNull when there is none.
                    var row = ProjectCases.Table.NewRow();
                    row[caseIdIndex] = caseId;
                    row[CaseDateOffsetFieldName] = 0;
                    row[CaseNameFieldName] = caseName;
                    row[ProjectIdFieldName] = SelectedProject.ProjectId;
                    row[LinkedToProjStartFieldName] = false;
                    row[StatusFieldName] = (int)RecordStatus.Insert;
                    row[CaseEcoStartFieldName] = startDate ?? (object)DBNull.Value;

                    duplicates.Add((caseId.Value, caseName, row, false));
                }
            }

            var duplicateProjectCaseIds = NonCurrentProjectContainsCase(duplicates.Select(s => s.caseId).ToList());

            if (duplicateProjectCaseIds.Any())
            {
                string message;
                // One duplicate is named, two to seven are listed, and eight or more are reported
                // as a count against the number of candidates; for example 9 of 10.
                var duplicateCount = duplicateProjectCaseIds.Count;
                if (duplicateCount == 1)
                {
                    var duplicateCaseId = duplicateProjectCaseIds.First();
                    string caseIdentifier;
                    if (duplicates.Any(d => d.caseId == duplicateCaseId))
                    {
                        var duplicate = duplicates.First(d => d.caseId == duplicateCaseId);
                        caseIdentifier = $"{duplicate.caseName} ({duplicate.caseId})";
                    }
                    else
                    {
                        caseIdentifier = duplicateCaseId.ToString();
                    }
                    message = string.Format(UIResources.ProjectManagerCaseAlreadyAddedError, caseIdentifier) + System.Environment.NewLine +
                        UIResources.ProjectManagerOneCasePerScenarioMessage + System.Environment.NewLine + System.Environment.NewLine +
                        string.Format(UIResources.ProjectManagerWillNotAddCaseMessage, caseIdentifier);
                }
                else if (duplicateCount < 8)
                {
                    var duplicateCaseIdentifiers = new StringBuilder();
                    foreach (var duplicate in duplicates.Where(r => duplicateProjectCaseIds.Contains(r.caseId)).ToList())
                    {
                        duplicateCaseIdentifiers.AppendLine($"{duplicate.caseName} ({duplicate.caseId})");
                    }
                    message = UIResources.ProjectManagerCasesAlreadyAddedError + System.Environment.NewLine +
                        duplicateCaseIdentifiers.ToString() +
                        UIResources.ProjectManagerMultipleCasesPerScenarioMessage + System.Environment.NewLine +
                        System.Environment.NewLine + UIResources.ProjectManagerWillNotAddCasesMessage;
                }
                else
                {
                    message = string.Format(UIResources.ProjectManagerNumberOfCasesAlreadyAddedError, duplicateCount, duplicates.Count) + System.Environment.NewLine +
                        UIResources.ProjectManagerMultipleCasesPerScenarioMessage + System.Environment.NewLine + System.Environment.NewLine +
                        UIResources.ProjectManagerWillNotAddCasesMessage;
                }

                DialogService.Instance.ShowMessage(message, UIResources.ProjectManagerCannotAddDuplicateCasesError, false, null, null, PrivaraMessageBoxModes.Warning, null);
            }

            var nonDuplicates = duplicates.Where(r => !duplicateProjectCaseIds.Contains(r.caseId)).ToList();
            var duplicateNonDeleted = nonDuplicates.Where(r => !r.isDeleted).ToList();
            var duplicateDeleted = nonDuplicates.Where(r => r.isDeleted).ToList();

            // Reviving a deleted row only sets its status back to Insert, so it keeps its earlier
            // offset and link values.
            foreach (var row in duplicateDeleted)
            {
                var existing = ProjectCases.Table.AsEnumerable().FirstOrDefault(s => ((int)s[caseIdIndex]) == row.Item1);
                if (existing != null)
                {
                    existing[StatusFieldName] = (int)RecordStatus.Insert;
                }
            }

            // Get Ids for new cases
            var caseIds = duplicateNonDeleted.Where(s => !s.isDeleted).Select(s =>s.row).ToArray();
            // Add new cases to project
            if (caseIds.Any())
            {
                _projectManager.AddCases(SelectedProject.ProjectId, caseIds);
            }

            // Check if any cases are units, and if they are give the user the option to expand it.
            var matchingCases = GetMatchingProjectCaseRows(nonDuplicates.Select(s =>s.caseId).ToList());

            // The prompt to add child cases appears only when some of the added rows are unit
            // cases, and the children are added only when the user agrees and a project row is
            // selected.
            if (matchingCases.Any() && _projectManager.dropContainsUnitCases(matchingCases))
            {
                if (DialogService.Instance.ShowMessage(UIResources.ProjectManagerAddChildCasesPrompt, UIResources.ProjectManagerAddChildCasesPromptTitle, true, UIResources.DialogYesButtonLabel, UIResources.DialogNoButtonLabel, PrivaraMessageBoxModes.Question, null) && _selectedProjectDataRow != null)
                {
                    // add dependent cases
                    _projectManager.addChildCasesToProject(_selectedProjectDataRow);
                }
            }
        }

        #endregion

        #endregion

        #region Event Methods

        /// <summary>
        /// A scenario change reloads the projects and refreshes the link visibility, since
        /// IsLinkedScenario may now give a different answer.
        /// </summary>
        private bool OnScenarioChanged(object sender, PhdEventArgs<string> ea)
        {
            if (_instance == null)
            {
                return false;
            }

            InitializeProjects();

            // Update whether you can use the link or not
            OnPropertyChanged("IsLinkedVisibility");

            return true;
        }

        /// <summary>
        /// ea.Data is cast to an int case ID. While the case list is loading, the highlight is
        /// updated and false is returned; otherwise it returns true only when the active case
        /// actually changed.
        /// </summary>
        private bool OnCaseChanged(object sender, PhdEventArgs<string> ea)
        {
            var id = (int)ea.Data;
            // if caselist is loading load the highlight in again!
            if (CaseListViewModel.Instance.Loading)
            {
                if (ActiveCaseId != id)
                {
                    ActiveCaseId = id;
                }
                return false;
            }

            if (ActiveCaseId == id)
            {
                return false;
            }

            ActiveCaseId = id;
            return true;
        }

        /// <summary>
        /// Repeats the case reload part of the SelectedProject setter for the current project,
        /// without touching the selection or the snapshot.
        /// </summary>
        private bool OnRefreshProjectCases(object sender, PhdEventArgs<string> ea)
        {
            _projectManager.ProjectCases.Clear();
            if (_selectedProject?.ProjectId > 0)
            {
                _projectManager.LoadCases(_selectedProject.ProjectId);
            }

            // Update the underlying DataView on changes
            UpdateProjectCasesDataView();

            // Notify the view to refresh
            OnPropertyChanged("ProjectCases");

            ValidateOffsets();

            UpdateCasesProperties();
            return true;
        }

        /// <summary>
        /// Refreshes the two case-dependent bindings and lets the view refresh its grid through
        /// OnCasesChangedAction when one is set.
        /// </summary>
        private void UpdateCasesProperties()
        {
            OnPropertyChanged("ShowCaseDropText");
            OnPropertyChanged("CanLinkCases");

            if (OnCasesChangedAction != null)
            {
                OnCasesChangedAction();
            }
        }

        #endregion

        /// <summary>
        /// Takes, for each ID, the first row in the whole table that is not marked Delete; IDs
        /// without such a row are left out because RowIsEditable rejects null.
        /// </summary>
        private DataRow[] GetMatchingProjectCaseRows(List<int> caseIds)
        {
            var matchedRows = new List<DataRow>();

            var rows = _projectManager.ProjectCases.DefaultView.Table.AsEnumerable();
            foreach (var caseId in caseIds)
            {
                var matchedRow = rows.FirstOrDefault(s => {
                    var rowCaseId = DataGridHelper.GetRowValue<int>(s, CaseIdFieldName);
                    return rowCaseId == caseId && !RowIsDeleted(s);
                });
                if (RowIsEditable(matchedRow))
                {
                    matchedRows.Add(matchedRow);
                }
            }

            return matchedRows.ToArray();
        }

        /// <summary>
        /// A project without a cache entry reports false for every case.
        /// </summary>
        private bool ProjectHasCachedCaseId(int projectId, int caseId)
        {
            return _cachedCaseIds.ContainsKey(projectId) && _cachedCaseIds[projectId].Contains(caseId);
        }

        /// <summary>
        /// With isCurrent false, the project's cases are loaded into the shared table first; with
        /// true, whatever the table already holds is used, so it must already contain that
        /// project's cases. The entry is removed first because Dictionary.Add throws on an existing
        /// key.
        /// </summary>
        private void CacheCaseIds(int projectId, bool isCurrent = false)
        {
            ClearCache(projectId);
            if (!isCurrent)
            {
                _projectManager.LoadCases(projectId);
            }

            var rows = _projectManager.ProjectCases.DefaultView.Table.AsEnumerable();
            var caseIds = new List<int>();
            foreach (var row in rows)
            {
                if (RowIsEditable(row))
                {
                    var id = DataGridHelper.GetRowValue<int>(row, CaseIdFieldName);
                    if (id.HasValue)
                    {
                        caseIds.Add(id.Value);
                    }
                }
            }

            _cachedCaseIds.Add(projectId, caseIds);
        }

        // Used to store all case IDs for all projects.
        // Partitioned with ProjectId as the key and a list of cached IDs for each project.
        private Dictionary<int, List<int>> _cachedCaseIds = new Dictionary<int, List<int>>();

        /// <summary>
        /// Removing a missing project is a no-op.
        /// </summary>
        private void ClearCache(int projectId)
        {
            if (_cachedCaseIds.ContainsKey(projectId))
            {
                _cachedCaseIds.Remove(projectId);
            }
        }

        /// <summary>
        /// Called only during a full reload, which rebuilds the cache one project at a time.
        /// </summary>
        private void ClearCache()
        {
            _cachedCaseIds.Clear();
        }

        #region Activate Current Case

        /// <summary>
        ///     Makes the case of the given row the current case.
        /// </summary>
        /// <param name="caseRowView">DataRowView associated with the case.</param>
        private void ActivateCaseExecuted(DataRowView caseRowView)
        {

            // Syncs the highlight with the application's current case, then asks CaseUtilities to
            // switch cases unless the row has no case ID column or already holds the current case.
            if (caseRowView == null)
            {
                return;
            }

            if (ActiveCaseId != CurrentCaseCl.Instance.CaseId)
            {
                ActiveCaseId = CurrentCaseCl.Instance.CaseId;
            }

            if (!caseRowView.Row.Table.Columns.Contains(CaseIdFieldName) )
            {
                return;
            }

            var caseId = (int)caseRowView.Row[CaseIdFieldName];
            if(CurrentCaseCl.Instance.CaseId == caseId )
            {
                return;
            }

            CaseUtilities.Instance.ChangeCurrentCase(caseId);
        }

        #endregion
    }
}
