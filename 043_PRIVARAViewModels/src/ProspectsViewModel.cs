/*
 * Backs a form for creating prospect series: a lazily created single instance holds the editable
 * Prospects rows, a project list headed by a "<Create New Project>" entry with id -1, and the
 * label and start date for a new project. Initialize loads projects through a ProjectManager and
 * adds a default series; Cancel resets the form the same way, but only after Initialize has run.
 * Cases dragged from a case list go through CanDropCases and DropCases, which hit-test the grid
 * under the cursor to fill a row's success or dry hole case. Finish calls Save, which sets Saving
 * and queues saveMethod on the UI dispatcher. saveMethod checks the rows with dialogs, creates the
 * project when the -1 entry is chosen, creates each series through ProspectsClass, fires case-list
 * events and reloads both project lists.
 */
using Caliburn.Micro;
using Infragistics.Controls.Editors;
using System.Data;
using System.Runtime.InteropServices;
using PRIVARA.ViewModels.CaseList;
using PRIVARA.ProjectsProspects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIVARA.Core;
using PRIVARA.ViewModels.Classes;
using System.Windows.Input;
using PRIVARA.EventManager;
using System.Windows;
using System.Collections.ObjectModel;
using System.Runtime.Remoting.Messaging;
using System.Windows.Media;
using Infragistics.Windows.DataPresenter;
using PRIVARA.Common;
using PRIVARA.Constants;
using PRIVARA.Utilities.Extensions;
using PRIVARA.PhdSql.Tables.CurrentCase;
using VmExpressions = System.Linq.Expressions;
using Color = System.Windows.Media.Color;
using System.Windows.Documents;
using Point = System.Windows.Point;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Threading;
using PRIVARA.PhdSql.CaseList.ReportGroups;
using PRIVARA.PhdSql.Tables;

namespace PRIVARA.ViewModels
{
    public class ProspectsViewModel : ViewModelMember
    {
        /// <summary>
        /// Holds the one instance handed out by Instance; Clear resets it to null so the next
        /// access builds a fresh view model with empty state.
        /// </summary>
        private static ProspectsViewModel _instance = null;
        public static ProspectsViewModel Instance
        {
            get
            {
                return _instance ?? (_instance = new ProspectsViewModel());
            }
        }

        /// <summary>
        /// Disposes and drops the current instance, if there is one. A caller that kept the old
        /// reference still holds a view model whose _prospectsClass is null.
        /// </summary>
        public static void Clear()
        {
            if (_instance != null)
            {
                _instance.Dispose();
                _instance = null;
            }
        }

        /// <summary>
        /// Only drops the _prospectsClass reference; _projectManager, the Prospects rows and the
        /// project list are left as they are.
        /// </summary>
        public void Dispose()
        {
            _prospectsClass = null;
        }

        /// <summary>
        /// Owns the projects DataTable that InitializeProjects fills, GetUniqueProjectLabel
        /// searches and saveMethod adds new projects to.
        /// </summary>
        private ProjectManager _projectManager;
        /// <summary>
        /// Used to insert a new project record in saveMethod and to look up a case's normalization
        /// method when a success case is dropped. Series themselves are created through a separate
        /// ProspectsClass instance.
        /// </summary>
        private ProspectsClass _prospectsClass;

        /// <summary>
        /// Private so that every caller shares the instance returned by Instance. The commands are
        /// built here, before anything can set Saving, because the Saving setter calls
        /// SaveCommand.RaiseCanExecuteChanged.
        /// </summary>
        private ProspectsViewModel()
        {
            _projectManager = new ProjectManager();
            _prospectsClass = new ProspectsClass();

            Prospects = new SortableObservableCollection<ProspectsCl>();

            // ProspectsChanged casts its sender to ProspectsCl and compares it against this
            // collection, so it only works for row objects held in Prospects.
            Prospects.AddPropertyHandler(ProspectsChanged);

            DeleteSeriesCommand = new DelegateCommand<ProspectsCl>(DeleteSeries);
            SaveCommand = new DelegateCommand(Save, CanSave);
            CancelCommand = new DelegateCommand(Cancel);
            NewSeriesCommand = new DelegateCommand(CreateSeries);
            DropCasesCommand = new DelegateCommand<DropCommandParameterNew>(DropCases, CanDropCases);
        }

        /// <summary>
        /// This handler reacts only to Label edits. The edited row is marked dirty before the
        /// duplicate check and is skipped by it, so it does not match itself. Every other row
        /// counts as a clash, and the comparison is trimmed and ignores case.
        /// </summary>
        private void ProspectsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Label")
            {
                ((ProspectsCl)sender).IsDirty = true;

                // Example: with a row labelled "Pad A", typing " pad a" into another row counts as
                // a clash, because both sides trim to "PAD A".
                if (Prospects.Any(x => x.Label.Trim().ToUpper() == ((ProspectsCl)sender).Label.Trim().ToUpper() && !ReferenceEquals(x, sender)))
                {
                    // The clashing label gets a "_{0}"-style suffix, capped at 60, and IsDirty is then
                    // cleared.
                    string initLabel = ((ProspectsCl)sender).Label;
                    ((ProspectsCl)sender).Label = initLabel.GetUniqueLabel(Prospects.Select(p => p.Label), "_{0}", 60);
                    ((ProspectsCl)sender).IsDirty = false;
                }

            }
        }

        /// <summary>
        /// Column names in _projectManager.Projects, read by InitializeProjects,
        /// GetUniqueProjectLabel and saveMethod; they must match the table exactly or
        /// Field&lt;T&gt; throws.
        /// </summary>
        const string _projectLabelFieldName = "Project Name";
        const string _projectIdFieldName = "ProjectId";
        const string _startDateFieldName = "Start Date";

        /// <summary>
        /// Keeps Finish disabled while a save is queued or running. The Saving setter raises
        /// CanExecuteChanged so the button state refreshes.
        /// </summary>
        private bool CanSave()
        {
            return !Saving;
        }

        /// <summary>
        /// The grid's series rows. Rows are added by CreateSeries and removed by DeleteSeries, and
        /// drops write case ids and labels into them. saveMethod turns each row into one series.
        /// </summary>
        public SortableObservableCollection<ProspectsCl> Prospects { get; set; }

        string _newProjectLabel = "New Project";
        /// <summary>
        /// Only a changed value is passed through GetUniqueProjectLabel; a value equal to the
        /// current one is kept as it is. Change notification is raised in both cases. For example,
        /// setting "New Project" while a project of that name exists stores "New Project 2".
        /// </summary>
        public string NewProjectLabel
        {
            get { return _newProjectLabel; }
            set
            {
                if (_newProjectLabel != value)
                {
                    _newProjectLabel = GetUniqueProjectLabel(value);
                }

                NotifyOfPropertyChange(() => NewProjectLabel);
            }
        }

        /// <summary>
        /// Defaults to the first day of the current month; Cancel resets it to the same value.
        /// </summary>
        DateTime _projectStartDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        /// <summary>
        /// New series take this as their SeriesStartDate when CreateSeries runs, so changing it
        /// later does not move rows that already exist.
        /// </summary>
        public DateTime ProjectStartDate
        {
            get { return _projectStartDate; }
            set
            {
                _projectStartDate = value;
                NotifyOfPropertyChange(() => ProjectStartDate);
            }
        }

        ICommand _cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand;
            }
            protected set
            {
                _cancelCommand = value;
                NotifyOfPropertyChange(() => CancelCommand);
            }
        }

        ICommand _dropCasesCommand;
        public ICommand DropCasesCommand
        {
            get
            {
                return _dropCasesCommand;
            }
            protected set
            {
                _dropCasesCommand = value;
                NotifyOfPropertyChange(() => DropCasesCommand);
            }
        }

        /// <summary>
        /// Stored through the base class GetValue/SetValue helpers, unlike the other commands,
        /// which use their own backing fields.
        /// </summary>
        public ICommand NewSeriesCommand
        {
            get { return GetValue(() => NewSeriesCommand); }
            set { SetValue(() => NewSeriesCommand, value); }
        }

        DelegateCommand _saveCommand;
        public DelegateCommand SaveCommand
        {
            get
            {
                return _saveCommand;
            }
            protected set
            {
                _saveCommand = value;
                NotifyOfPropertyChange(() => SaveCommand);
            }
        }

        ICommand _deleteSeriesCommand;
        public ICommand DeleteSeriesCommand
        {
            get
            {
                return _deleteSeriesCommand;
            }
            protected set
            {
                _deleteSeriesCommand = value;
                NotifyOfPropertyChange(() => DeleteSeriesCommand);
            }
        }

        /// <summary>
        /// Starts true. When false the project list is hidden and saveMethod creates every series
        /// with project id 0 and no project label. When true, saveMethod needs a positive project
        /// id and stops with a logged error otherwise.
        /// </summary>
        bool _addProject = true;
        public bool AddProject
        {
            get { return _addProject; }
            set
            {
                _addProject = value;
                // Both visibilities depend on this flag, so they are re-raised together with
                // SelectedProject.
                NotifyOfPropertyChange(() => SelectedProject);
                NotifyOfPropertyChange(() => ShowProjects);
                NotifyOfPropertyChange(() => ShowProjectProperties);
            }
        }

        /// <summary>
        /// After InitializeProjects, the first item is the -1 "&lt;Create New Project&gt;" entry,
        /// followed by one entry per row of the projects table.
        /// </summary>
        private ObservableCollection<ProjectSelection> _projects;
        public ObservableCollection<ProjectSelection> Projects
        {
            get { return _projects; }
            set
            {
                _projects = value;
                NotifyOfPropertyChange(() => Projects);
            }
        }

        private ProjectSelection _selectedProject;
        /// <summary>
        /// Setting this re-raises ShowProjectProperties, because the new project fields are shown
        /// only while the -1 entry is selected.
        /// </summary>
        public ProjectSelection SelectedProject
        {
            get { return _selectedProject; }
            set
            {
                _selectedProject = value;
                NotifyOfPropertyChange(() => SelectedProject);
                NotifyOfPropertyChange(() => ShowProjectProperties);
            }
        }

        public Visibility ShowProjects
        {
            get
            {
                if (!_addProject)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Visible only when AddProject is true and the -1 entry is selected. With no selection,
        /// the null-conditional comparison gives null != -1, which is true, so the fields are
        /// collapsed.
        /// </summary>
        public Visibility ShowProjectProperties
        {
            get
            {
                if (!_addProject || SelectedProject?.ProjectId != -1)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Only removes the row from the collection by reference; nothing is written until Finish
        /// is used.
        /// </summary>
        private void DeleteSeries(ProspectsCl pProsp)
        {
            Prospects.Remove(pProsp);
        }

        /// <summary>
        /// Adds one series with fixed defaults (spacing 30, granularity 0, proppant and lateral
        /// length 1) and a label made unique among the current rows.
        /// </summary>
        private void CreateSeries()
        {
            var ProspSeries = new ProspectsCl()
            {
                SeriesStartDate = ProjectStartDate,
                Spacing = 30,
                Granularity = 0,
                Proppant = 1D,
                LateralLength = 1D,
            };

            ProspSeries.Label = ProspSeries.Label.GetUniqueLabel(Prospects.Select(p => p.Label), "_{0}", 60);
            Prospects.Add(ProspSeries);
        }

        /// <summary>
        /// Does nothing before Initialize has set Initialized. After that it restores the default
        /// project label and start date, reloads the project list, and replaces every row with a
        /// single default series.
        /// </summary>
        public void Cancel()
        {
            if (!Initialized)
                return;

            // Goes through the NewProjectLabel setter, so an existing "New Project" turns this
            // into a numbered variant.
            NewProjectLabel = "New Project";
            ProjectStartDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            InitializeProjects();

            Prospects.Clear();
            CreateSeries();
        }

        /// <summary>
        /// True from the moment Save queues the work until saveMethod's finally block. The setter
        /// also swaps the button text between "Saving" and "Finish" and refreshes SaveCommand's
        /// CanExecute.
        /// </summary>
        bool _saving = false;
        public bool Saving
        {
            get { return _saving; }
            set
            {
                _saving = value;
                SaveButtonText = _saving ? "Saving" : "Finish";
                NotifyOfPropertyChange(() => Saving);
                SaveCommand.RaiseCanExecuteChanged();
            }
        }

        string _saveButtonText = "Finish";
        public string SaveButtonText
        {
            get { return _saveButtonText; }
            set
            {
                _saveButtonText = value;
                NotifyOfPropertyChange(() => SaveButtonText);
            }
        }

        /// <summary>
        /// Sets Saving first so the button shows "Saving" and disables itself. It then queues
        /// saveMethod instead of calling it directly. A second call while Saving is true returns at
        /// once.
        /// </summary>
        private void Save()
        {
            if (Saving)
                return;

            Saving = true;

            // ContextIdle runs below Render priority on the WPF dispatcher, so the changed button
            // state can be drawn before saveMethod runs on the UI thread. The returned operation
            // is not waited on; Save returns immediately.
            var backgroundDispatcher = System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new DispatcherOperationCallback(delegate
            {
                saveMethod();
                return null;
            }), null);
        }

        /// <summary>
        /// Runs on the UI dispatcher. It first applies five checks in order, each showing a dialog,
        /// and then creates the project when needed. It creates one series per row, fires the
        /// case-list events, and reloads the project lists. The finally block clears Saving on
        /// every exit, including the early returns inside the try.
        /// </summary>
        private void saveMethod()
        {
            try
            {
                string projectLabel = string.Empty;


                // Blocks when any row has no success case (id 0). The dialog's result is read
                // right after Show returns, and the save stops only when that result equals 0.
                if (Prospects.Any(x => x.SuccessCase == 0))
                {
                    var d = new PRIVARA.ViewModels.Dialog.ConfirmViewModel();
                    d.Message = "You must apply a Success Case to proceed.";
                    d.DialogTitle = "Apply Template";
                    d.CanSaveResponse = true;
                    d.MessageBoxButtons = PrivaraMessageBoxButtons.Ok;
                    d.Mode = PrivaraMessageBoxModes.Question;
                    PRIVARA.ViewModels.Classes.DialogService.Instance.Show(d);

                    if (d.DialogResult == 0)
                    {
                        Saving = false;
                        return;
                    }
                }

                // Blocks when any row uses the same case id for both success and dry hole. A row
                // with neither case set (both 0) also matches this test.
                if (Prospects.Any(x => x.SuccessCase == x.DryHole))
                {
                    var d = new PRIVARA.ViewModels.Dialog.ConfirmViewModel();
                    d.Message = "Success and Dry hole cases can not be the same case.";
                    d.DialogTitle = "Apply Template";
                    d.CanSaveResponse = true;
                    d.MessageBoxButtons = PrivaraMessageBoxButtons.Ok;
                    d.Mode = PrivaraMessageBoxModes.Question;
                    PRIVARA.ViewModels.Classes.DialogService.Instance.Show(d);

                    if (d.DialogResult == 0)
                    {
                        Saving = false;
                        return;
                    }
                }

                // A row with a success case needs a positive TotalCases; rows without a success
                // case are not checked here.
                if (Prospects.Any(x => x.SuccessCase > 0 && !(x.TotalCases > 0)))
                {
                    var d = new PRIVARA.ViewModels.Dialog.ConfirmViewModel();
                    d.Message = "Total Cases should be greater than 0 to create prospects.";
                    d.DialogTitle = "Case Count";
                    d.CanSaveResponse = true;
                    d.MessageBoxButtons = PrivaraMessageBoxButtons.Ok;
                    d.Mode = PrivaraMessageBoxModes.Question;
                    PRIVARA.ViewModels.Classes.DialogService.Instance.Show(d);

                    if (d.DialogResult == 0)
                    {
                        Saving = false;
                        return;
                    }
                }

                // A dry hole case with no positive DryHoleCount triggers a Yes/No question. Only a
                // No answer stops the save; any other result lets it continue.
                if (Prospects.Any(x => x.DryHole > 0 && !(x.DryHoleCount > 0)))
                {
                    var d = new PRIVARA.ViewModels.Dialog.ConfirmViewModel();
                    d.Message = "Dry Hole count will result in all cases being templated from the success case, despite a Dry Hole Case template provided. Do you want to continue?";
                    d.DialogTitle = "Dry Hole Count";
                    d.CanSaveResponse = true;
                    d.MessageBoxButtons = PrivaraMessageBoxButtons.YesNo;
                    d.Mode = PrivaraMessageBoxModes.Question;
                    PRIVARA.ViewModels.Classes.DialogService.Instance.Show(d);

                    if (d.DialogResult == PrivaraDialogResults.No)
                    {
                        Saving = false;
                        return;
                    }
                }

                // The reverse of the previous check: a positive DryHoleCount with no dry hole case
                // chosen stops the save when the dialog result equals 0.
                if (Prospects.Any(x => x.DryHole <= 0 && x.DryHoleCount > 0))
                {
                    var d = new PRIVARA.ViewModels.Dialog.ConfirmViewModel();
                    d.Message = "You must apply a Dry Hole Case to proceed.";
                    d.DialogTitle = "Dry Hole Required";
                    d.CanSaveResponse = true;
                    d.MessageBoxButtons = PrivaraMessageBoxButtons.Ok;
                    d.Mode = PrivaraMessageBoxModes.Question;
                    PRIVARA.ViewModels.Classes.DialogService.Instance.Show(d);

                    if (d.DialogResult == 0)
                    {
                        Saving = false;
                        return;
                    }
                }

                // Stays null unless a new project is created below; the final ProjectsViewModel
                // refresh receives it either way.
                DataRow pRow = null;

                // A negative id means the -1 "<Create New Project>" entry is selected, so a
                // project named NewProjectLabel, starting ProjectStartDate, is created before any
                // series.
                if (AddProject && SelectedProject.ProjectId < 0)
                {
                    pRow = _projectManager.addProject(NewProjectLabel, ProjectStartDate);

                    var pPro = new PRIVARA.ProjectsProspects.ProspectsStruc() { ProjectId = SelectedProject.ProjectId, Status = RecordStatus.Insert, Label = NewProjectLabel, StartDate = ProjectStartDate };
                    // The id returned from the insert overwrites the -1 on the selected entry.
                    // Because of this, the series loop below sees a positive id and attaches every
                    // series to the new project.
                    SelectedProject.ProjectId = _prospectsClass.setById(pPro).ProjectId;

                    ProjectsViewModel.Instance.InitializeProjects(pRow, false);

                    // Without an attached row, projectLabel stays empty and InitializeProjects
                    // below cannot reselect the new project by name.
                    if ((pRow != null) && (pRow.RowState != DataRowState.Detached))
                    {
                        projectLabel = pRow.Field<string>(_projectLabelFieldName).Trim();
                    }

                    // Rebuilds Projects from freshly loaded rows and selects the entry whose
                    // trimmed label equals projectLabel. If none matches, SelectedProject keeps
                    // the object updated above.
                    InitializeProjects(projectLabel);
                }

                // A separate ProspectsClass instance is used for series creation, independent of
                // the _prospectsClass field.
                ProspectsClass ps = new ProspectsClass();
                foreach (ProspectsCl x in Prospects)
                {
                    if (AddProject && SelectedProject.ProjectId > 0)
                    {
                        // A series may not start before its project. For example, a series dated
                        // one month before the project's start date is created starting on the
                        // project's start date.
                        DateTime seriesStart = x.SeriesStartDate;
                        if (seriesStart < SelectedProject.StartDate)
                        {
                            seriesStart = SelectedProject.StartDate;
                        }

                        // Series timing comes from the row's Timing object, not from the Spacing
                        // and Granularity values CreateSeries sets on the row.
                        ps.CreateSeries(
                                    SelectedProject.ProjectId,
                                    SelectedProject.ProjectLabel,
                                    SelectedProject.StartDate,
                                    CurrentUser.ScenarioId,
                                    x.TotalCases,
                                    x.DryHoleCount,
                                    x.SuccessCase,
                                    x.DryHole,
                                    x.Label,
                                    seriesStart,
                                    x.Timing.Granularity,
                                    x.Timing.Spacing,
                                    x.LateralLength,
                                    x.Proppant
                                );
                    }
                    else
                    {
                        // Reached when AddProject is on but the selected id is not positive, for
                        // example 0 or a project insert that left no usable id. The save stops
                        // with a logged error. Series created for earlier rows in this loop are
                        // not undone.
                        if (AddProject)
                        {
                            Saving = false;

                            LogCl.Instance.GuiLogError("Error Selecting Project", true, LogSubsysEnum.Database, LogLevelEnum.Error);

                            return;
                        }

                        // With AddProject off, the series is created with project id 0 and an
                        // empty label, and its own start date is passed for both the project and
                        // series start.
                        ps.CreateSeries(
                                    0,
                                    string.Empty,
                                    x.SeriesStartDate,
                                    CurrentUser.ScenarioId,
                                    x.TotalCases,
                                    x.DryHoleCount,
                                    x.SuccessCase,
                                    x.DryHole,
                                    x.Label,
                                    x.SeriesStartDate,
                                    x.Timing.Granularity,
                                    x.Timing.Spacing,
                                    x.LateralLength,
                                    x.Proppant
                                );
                    }

                    // Both events are fired once per created series, not once per save.
                    CurrentCaseCl.Instance.EventMgr.Fire<PhdEventArgs<string>>("RefreshCaselist", this, new PhdEventArgs<string>("ProspectsRequest", 0));
                    CurrentCaseCl.Instance.EventMgr.Fire<PhdEventArgs<string>>("SelectProjectsTab", this, new PhdEventArgs<string>("ProspectsRequest", 0));
                }

                // Final refresh of both project lists. projectLabel is empty unless a project was
                // created, so for an existing project the current selection is kept.
                ProjectsViewModel.Instance.InitializeProjects(pRow, false);
                InitializeProjects(projectLabel);
            }
            catch (Exception ex)
            {
                // Any exception, including one from a null SelectedProject, ends the save here
                // with a logged error. Series already created stay created.
                LogCl.Instance.GuiLogError("Error Saving Prospect. " + Environment.NewLine + ex.ExceptionInfo(true), true, LogSubsysEnum.Database, LogLevelEnum.Error);
            }
            finally
            {
                Saving = false;
            }
        }

        /// <summary>
        /// Loads the project list and adds a default series only when there are no rows. Calling it
        /// again keeps existing rows. It then sets Initialized, which allows Cancel to run.
        /// </summary>
        public void Initialize()
        {
            InitializeProjects();

            if (Prospects.Count <= 0)
            {
                CreateSeries();
            }

            Initialized = true;
        }

        /// <summary>
        /// Set only by Initialize; Cancel checks it.
        /// </summary>
        public bool Initialized { get; set; } = false;

        public void InitializeProjects()
        {
            string projectLabel = string.Empty;
            InitializeProjects(projectLabel);
        }

        /// <summary>
        /// Rebuilds Projects in place when it already exists, so existing bindings keep the same
        /// collection. The -1 entry is always first. When pProj is given, the entry with that
        /// trimmed, case-sensitive label becomes selected.
        /// </summary>
        public void InitializeProjects(string pProj)
        {
            string projectLabel = string.Empty;

            if (Projects == null)
            {
                Projects = new ObservableCollection<ProjectSelection>() {
                    new ProjectSelection() {  ProjectId = -1, ProjectLabel = "<Create New Project>" }
                };
            }
            else
            {
                Projects.Clear();
                Projects.Add(new ProjectSelection() { ProjectId = -1, ProjectLabel = "<Create New Project>" });
            }

            if (!string.IsNullOrEmpty(pProj)) { projectLabel = pProj.Trim(); }

            // The table is emptied before reloading so no rows from an earlier load are left in
            // it.
            _projectManager.Projects.Clear();
            _projectManager.LoadProjectsCases();

            foreach (DataRow row in _projectManager.Projects.Rows)
            {
                if (row != null)
                {
                    ProjectSelection pSel = new ProjectSelection()
                    {
                        ProjectId = row.Field<int>(_projectIdFieldName),
                        ProjectLabel = row.Field<string>(_projectLabelFieldName),
                        StartDate = row.Field<DateTime>(_startDateFieldName)
                    };

                    Projects.Add(pSel);
                    if (!string.IsNullOrEmpty(projectLabel) && pSel.ProjectLabel.Trim() == projectLabel)
                    {
                        // This check only avoids setting SelectedProject again when it already
                        // holds this object. Each reload creates new ProjectSelection objects, so
                        // a match usually does assign.
                        if (SelectedProject != pSel)
                        {
                            SelectedProject = pSel;
                        }
                    }
                }
            }

            // Recomputed after every load so the suggested name never equals a project that now
            // exists, ignoring case and outer spaces.
            NewProjectLabel = GetUniqueProjectLabel("New Project");

            // With no earlier selection and no label match, the -1 "<Create New Project>" entry
            // becomes selected.
            if (SelectedProject == null)
            {
                SelectedProject = Projects.FirstOrDefault();
            }

            // Raised even when the selection did not change, so bindings re-read it after the list
            // was rebuilt.
            NotifyOfPropertyChange(() => SelectedProject);
        }

        /// <summary>
        /// Compares trimmed, upper-cased labels against the loaded projects table. Suffixes are
        /// appended to the original label, not to the previous attempt. For example, with "New
        /// Project" and "New Project 2" present, "New Project" yields "New Project 3". A label not
        /// found in the table is returned unchanged.
        /// </summary>
        private string GetUniqueProjectLabel(string pProjectLabel)
        {
            string retLabel = pProjectLabel;
            int counter = 2;

            while (_projectManager.Projects.Rows.Cast<DataRow>().Any(x => x.Field<string>(_projectLabelFieldName).Trim().ToUpper() == retLabel.Trim().ToUpper()))
            {
                retLabel = pProjectLabel + " " + counter.ToString();
                counter += 1;
            }

            return retLabel;
        }

        /// <summary>
        /// Walks up the visual tree from a hit element to the grid cell that contains it. An
        /// Adorner is swapped for the element it adorns before the walk continues. The walk returns
        /// null when it reaches the root without finding a CellValuePresenter.
        /// </summary>
        private static DependencyObject GetActualElement(DependencyObject element)
        {
            if (element == null)
                return null;

            if (element is Adorner)
                element = ((Adorner)element).AdornedElement;

            if (element is CellValuePresenter)
                return element;

            return GetActualElement(VisualTreeHelper.GetParent(element));
        }

        /// <summary>
        /// Uses the same steps as DropCases but only decides, without changing anything. First it
        /// finds the grid cell under the cursor, if any. It then turns the dragged data into case
        /// rows. Finally it checks only the first row's CaseCaseId against the target series, so
        /// success and dry hole never get the same case.
        /// </summary>
        private bool CanDropCases(DropCommandParameterNew parameter)
        {
            if (parameter == null || parameter.Data == null || parameter.TargetObject == null)
            {
                return false;
            }
            // No drops are accepted in a linked scenario.
            if (CurrentCaseClass.CurrentCaseClassInstance.IsLinkedScenario()) 
            { 
                return false; 
            }

            CellValuePresenter targetDataPresenter = null;
            List<DataRow> rows = null;

            // Arguments is expected to be the XamDataGrid. With any other value no cell is found,
            // and the list-level rules further down apply instead.
            if (parameter.Arguments != null)
            {
                XamDataGrid grid = parameter.Arguments as XamDataGrid;
                if (grid != null)
                {
                    //because we may have zoomed in, let's just translate the usual screen scaled coordinates by 1
                    Point p = new Point(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y);
                    p = grid.PointFromScreen(p);
                    var hitTestResult = VisualTreeHelper.HitTest(grid, p);
                    if (hitTestResult != null && hitTestResult.VisualHit != null)
                    {
                        DependencyObject ele = GetActualElement(hitTestResult.VisualHit);
                        if (ele != null)
                        {
                            targetDataPresenter = ele as CellValuePresenter;
                        }
                    }
                }
            }

            // A single DataRow or DataRowView is expanded through GetCasesByBlind, while a
            // selection list is taken row by row as given. A list whose first item is neither row
            // type leaves rows null, and the drop is refused.
            if (parameter.Data is DataRow)
            {
                DataRow dataRow = parameter.Data as DataRow;
                rows = CaseListDataUtilities.Instance.GetCasesByBlind(dataRow);
            }
            else if (parameter.Data is DataRowView)
            {
                DataRowView dataRowView = parameter.Data as DataRowView;
                rows = CaseListDataUtilities.Instance.GetCasesByBlind(dataRowView.Row);
            }
            else if (parameter.Data is IEnumerable<object>)
            {
                List<object> selection = (parameter.Data as IEnumerable<object>).ToList();

                if (selection.Count == 0)
                {
                    return false;
                }

                object first = selection.First();

                if (first is DataRow)
                {
                    rows = selection.Cast<DataRow>().ToList();
                }
                else if (first is DataRowView)
                {
                    rows = selection.Cast<DataRowView>().Select(view => view.Row).ToList();
                }
            }

            if (rows == null)
            {
                return false;
            }

            // A drop onto a cell targets that cell's series row. A cell not bound to a ProspectsCl
            // refuses the drop.
            if (targetDataPresenter != null)
            {
                ProspectsCl prospSeries = targetDataPresenter.Record.DataItem as ProspectsCl;
                if (prospSeries != null)
                {
                    DataRow firstRow = rows[0];
                    int caseId = Convert.ToInt32(firstRow["CaseCaseId"]);
                    
                    // Dropping on the success id or label column is refused only when the case is
                    // already that row's dry hole. For example, with DryHole 12, case 12 is
                    // refused and case 7 is accepted.
                    if (targetDataPresenter.Field.Name == "SuccessCase" || targetDataPresenter.Field.Name == "SuccessCaseLabel")
                    {
                        if (prospSeries.DryHole > 0)
                        {
                            if (caseId == prospSeries.DryHole)
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                    else if (targetDataPresenter.Field.Name == "DryHole" || targetDataPresenter.Field.Name == "DryHoleLabel")
                    {
                        if (prospSeries.SuccessCase > 0)
                        {
                            if (caseId == prospSeries.SuccessCase)
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                    else
                    {
                        // Any other column fills the empty slot, success first and then dry hole,
                        // under the same clash rule. Emptiness is judged by the label strings, not
                        // the ids.
                        if (string.IsNullOrEmpty(prospSeries.SuccessCaseLabel))
                        {
                            if (prospSeries.DryHole > 0)
                            {
                                if (caseId == prospSeries.DryHole)
                                {
                                    return false;
                                }
                            }
                            return true;
                        }
                        else if (string.IsNullOrEmpty(prospSeries.DryHoleLabel))
                        {
                            if (prospSeries.SuccessCase > 0)
                            {
                                if (caseId == prospSeries.SuccessCase)
                                {
                                    return false;
                                }
                            }
                            return true;
                        }
                        else
                        {
                            return false; // All cases present already
                        }
                    }
                }

                return false;
            }
            else
            {
                // With no cell under the cursor, the drop goes to the first series that is missing
                // a success or dry hole label. If TargetObject is not this view model or no such
                // series exists, the drop is refused.
                DataRow firstRow = rows[0];
                ProspectsViewModel targetObject = parameter.TargetObject as ProspectsViewModel;
                if (targetObject != null)
                {
                    ProspectsCl prospSeries = targetObject.Prospects.FirstOrDefault(x => string.IsNullOrEmpty(x.SuccessCaseLabel) || string.IsNullOrEmpty(x.DryHoleLabel));
                    if (prospSeries != null)
                    {
                        int caseId = Convert.ToInt32(firstRow["CaseCaseId"]);

                        if (string.IsNullOrEmpty(prospSeries.SuccessCaseLabel))
                        {
                            if (prospSeries.DryHole > 0)
                            {
                                if (caseId == prospSeries.DryHole)
                                {
                                    return false;
                                }
                            }
                            return true;
                        }
                        else if (string.IsNullOrEmpty(prospSeries.DryHoleLabel))
                        {
                            if (prospSeries.SuccessCase > 0)
                            {
                                if (caseId == prospSeries.SuccessCase)
                                {
                                    return false;
                                }
                            }
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Writes the first dropped case into a series row, using the same target and slot choice
        /// as CanDropCases. The clash checks are not repeated here, so it relies on the command's
        /// CanExecute having passed.
        /// </summary>
        private void DropCases(DropCommandParameterNew parameter)
        {
            if (parameter == null || parameter.Data == null || parameter.TargetObject == null)
            {
                return;
            }
            if (CurrentCaseClass.CurrentCaseClassInstance.IsLinkedScenario()) 
            { 
                return; 
            }

            CellValuePresenter targetDataPresenter = null;
            List<DataRow> rows = null;

            if (parameter.Arguments != null)
            {
                XamDataGrid grid = parameter.Arguments as XamDataGrid;
                if (grid != null)
                {
                    //because we may have zoomed in, let's just translate the usual screen scaled coordinates by 1
                    Point p = new Point(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y);
                    p = grid.PointFromScreen(p);
                    var hitTestResult = VisualTreeHelper.HitTest(grid, p);
                    if (hitTestResult != null && hitTestResult.VisualHit != null)
                    {
                        DependencyObject ele = GetActualElement(hitTestResult.VisualHit);
                        if (ele != null)
                        {
                            targetDataPresenter = ele as CellValuePresenter;
                        }
                    }
                }
            }            

            if (parameter.Data is DataRow)
            {
                DataRow dataRow = parameter.Data as DataRow;
                rows = CaseListDataUtilities.Instance.GetCasesByBlind(dataRow);
            }
            else if (parameter.Data is DataRowView)
            {
                DataRowView dataRowView = parameter.Data as DataRowView;
                rows = CaseListDataUtilities.Instance.GetCasesByBlind(dataRowView.Row);
            }
            else if (parameter.Data is IEnumerable<object>)
            {
                List<object> selection = (parameter.Data as IEnumerable<object>).ToList();

                if (selection.Count == 0)
                {
                    return;
                }

                object first = selection.First();

                if (first is DataRow)
                {
                    rows = selection.Cast<DataRow>().ToList();
                }
                else if (first is DataRowView)
                {
                    rows = selection.Cast<DataRowView>().Select(view => view.Row).ToList();
                }
            }

            if (rows == null)
            {
                return;
            }

            if (targetDataPresenter != null)
            {
                ProspectsCl prospSeries = targetDataPresenter.Record.DataItem as ProspectsCl;
                if (prospSeries != null)
                {
                    // Only the first case row is used, even when several were dragged.
                    DataRow row = rows[0];

                    if (targetDataPresenter.Field.Name == "SuccessCase" || targetDataPresenter.Field.Name == "SuccessCaseLabel")
                    {
                        var flagVal = row["Flags"];
                        // Only a case whose Flags value is a boxed int equal to NormalizedCurve
                        // changes the editable flags. Other cases, and normalization methods not
                        // listed in the switch, leave both flags as they were.
                        if (flagVal is int && (int)flagVal == (int)GroupTypesEnum.NormalizedCurve)
                        {
                            // Looks up the case's normalization method and enables at most one of
                            // lateral length or proppant to match it. For TotalWells both are
                            // disabled.
                            var normMethod = _prospectsClass.GetNormalizedOnEnum(Convert.ToInt32(row["CaseCaseId"]), 1);
                            switch (normMethod)
                            {
                                case NormalizedOnEnum.TotalWells:
                                    prospSeries.IsLateralLengthEnabled = false;
                                    prospSeries.IsProppantEnabled = false;
                                    break;
                                case NormalizedOnEnum.Proppant:
                                    prospSeries.IsProppantEnabled = true;
                                    prospSeries.IsLateralLengthEnabled = false;
                                    break;
                                case NormalizedOnEnum.LateralLength:
                                    prospSeries.IsLateralLengthEnabled = true;
                                    prospSeries.IsProppantEnabled = false;
                                    break;
                            }
                        }

                        // Cell drops store the trimmed case name as the label with no suffix.
                        prospSeries.SuccessCase = Convert.ToInt32(row["CaseCaseId"]);
                        prospSeries.SuccessCaseLabel = Convert.ToString(row["Case Name"]).Trim();
                    }
                    else if (targetDataPresenter.Field.Name == "DryHole" || targetDataPresenter.Field.Name == "DryHoleLabel")
                    {
                        prospSeries.DryHole = Convert.ToInt32(row["CaseCaseId"]);
                        prospSeries.DryHoleLabel = Convert.ToString(row["Case Name"]).Trim();
                    }
                    else
                    {
                        // With both slots filled, a drop on another column changes nothing.
                        if (string.IsNullOrEmpty(prospSeries.SuccessCaseLabel))
                        {
                            var flagVal = row["Flags"];
                            if (flagVal is int && (int)flagVal == (int)GroupTypesEnum.NormalizedCurve)
                            {
                                var normMethod = _prospectsClass.GetNormalizedOnEnum(Convert.ToInt32(row["CaseCaseId"]), 1);
                                switch (normMethod)
                                {
                                    case NormalizedOnEnum.TotalWells:
                                        prospSeries.IsLateralLengthEnabled = false;
                                        prospSeries.IsProppantEnabled = false;
                                        break;
                                    case NormalizedOnEnum.Proppant:
                                        prospSeries.IsProppantEnabled = true;
                                        prospSeries.IsLateralLengthEnabled = false;
                                        break;
                                    case NormalizedOnEnum.LateralLength:
                                        prospSeries.IsLateralLengthEnabled = true;
                                        prospSeries.IsProppantEnabled = false;
                                        break;
                                }
                            }
                            prospSeries.SuccessCase = Convert.ToInt32(row["CaseCaseId"]);
                            prospSeries.SuccessCaseLabel = Convert.ToString(row["Case Name"]).Trim();
                        }
                        else if (string.IsNullOrEmpty(prospSeries.DryHoleLabel))
                        {
                            prospSeries.DryHole = Convert.ToInt32(row["CaseCaseId"]);
                            prospSeries.DryHoleLabel = Convert.ToString(row["Case Name"]).Trim();
                        }
                    }
                }
            }
            else
            {
                // A drop outside any cell fills the first series missing a label. Unlike cell
                // drops, the stored label gets a " - Success Case" or " - Dry Hole" suffix.
                DataRow firstRow = rows[0];
                ProspectsViewModel targetObject = parameter.TargetObject as ProspectsViewModel;
                if (targetObject != null)
                {
                    ProspectsCl prospSeries = targetObject.Prospects.FirstOrDefault(x => string.IsNullOrEmpty(x.SuccessCaseLabel) || string.IsNullOrEmpty(x.DryHoleLabel));
                    if (prospSeries != null)
                    {
                        if (string.IsNullOrEmpty(prospSeries.SuccessCaseLabel))
                        {
                            var flagVal = firstRow["Flags"];
                            if (flagVal is int && (int)flagVal == (int)GroupTypesEnum.NormalizedCurve)
                            {
                                var normMethod = _prospectsClass.GetNormalizedOnEnum(Convert.ToInt32(firstRow["CaseCaseId"]), 1);
                                switch (normMethod)
                                {
                                    case NormalizedOnEnum.TotalWells:
                                        prospSeries.IsLateralLengthEnabled = false;
                                        prospSeries.IsProppantEnabled = false;
                                        break;
                                    case NormalizedOnEnum.Proppant:
                                        prospSeries.IsProppantEnabled = true;
                                        prospSeries.IsLateralLengthEnabled = false;
                                        break;
                                    case NormalizedOnEnum.LateralLength:
                                        prospSeries.IsLateralLengthEnabled = true;
                                        prospSeries.IsProppantEnabled = false;
                                        break;
                                }
                            }
                            prospSeries.SuccessCase = Convert.ToInt32(firstRow["CaseCaseId"]);
                            prospSeries.SuccessCaseLabel = Convert.ToString(firstRow["Case Name"]).Trim() + " - Success Case";
                        }
                        else if (string.IsNullOrEmpty(prospSeries.DryHoleLabel))
                        {
                            prospSeries.DryHole = Convert.ToInt32(firstRow["CaseCaseId"]);
                            prospSeries.DryHoleLabel = Convert.ToString(firstRow["Case Name"]).Trim() + " - Dry Hole";
                        }
                    }
                }
            }
        }
    }
}
